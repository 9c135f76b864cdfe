/*
 * Copies a text asset into a label when enabled, then scrolls the label upward two units per frame
 * from y −250, restarting once the offset passes yResetCord.
 */
using UnityEngine;

public class CreditsWindow : MonoBehaviour
{
    public UILabel label;
    public TextAsset text;
    float yCord = 0;
    public int yResetCord;
	
	void OnEnable()
	{
        yCord = 0;
        label.transform.localPosition = new Vector3(0, -250, 0);
        if (text != null && text.text.Length > 0)
        {
            label.text = text.text;
        }
    }

    // Update is called once per frame
    void Update()
    {
        yCord += 2;
        label.transform.localPosition = new Vector3(0, -250 + yCord, 0);
        // With yResetCord 100, yCord resets at 102, after 51 frames.
        if (yCord > yResetCord)
        {
            yCord = 0;
        }
    }
}
