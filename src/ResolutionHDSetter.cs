/*
 * At start, loads a texture from Resources onto a UI texture when the screen is at least
 * hdResoultion wide and both fields are set, or always in the editor. Otherwise it logs an error.
 */
using UnityEngine;

public class ResolutionHDSetter : MonoBehaviour {

    public UITexture itemToSet;
    public string resourceToLoad;
    public int hdResoultion = 1910;

    // Use this for initialization
    void Start()
    {
        if((Screen.currentResolution.width >= hdResoultion && itemToSet != null && !string.IsNullOrEmpty(resourceToLoad)) || Application.isEditor)
        {
        itemToSet.mainTexture = Resources.Load(resourceToLoad) as Texture;
        }
        else
        {
            Debug.LogError("HD Setter Failed");
        }
    }
}
