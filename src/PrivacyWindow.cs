/*
 * Each time it is enabled, copies the text asset into the label unless the asset is missing or
 * empty.
 */
using UnityEngine;

public class PrivacyWindow : MonoBehaviour
{
    public UILabel label;
    public TextAsset text;

    void OnEnable()
    {
        if (text != null && text.text.Length > 0)
        {
            label.text = text.text;
        }
    }
}
