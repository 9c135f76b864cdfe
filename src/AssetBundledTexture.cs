/*
 * Puts a texture from AssetBundleManager's dictionary onto either a material or this object's
 * UITexture. Awake tries once. If bundles aren't downloaded yet, ApplyTexture waits a few frames
 * and calls itself again, repeating until the download finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundledTexture : MonoBehaviour {

    public string textureName;
    public bool pixelPerfect;

    // Can be used to directly grab width/height from the Texture
    // This cannot be on if pixelPerfect is active
    public bool useDimensions;

    UITexture destTexture;

    public Material useOnMaterial;

    private int numFramesBeforeRecheck = 3;

    // Use this for initialization
    void Awake()
    {
        // With a material, the texture is applied only when the material has none, so an existing
        // mainTexture is kept.
        if (useOnMaterial != null)
        {
            if (useOnMaterial.mainTexture == null)
            {
                ApplyTexture();
            }
        }
        else
        {
            destTexture = GetComponent<UITexture>();
            ApplyTexture();
        }
    }

    private IEnumerator WaitCheckForAsset()
    {
        int count = 0;
        // Waits three end-of-frame points, then retries. The retry may start another wait, so
        // polling continues until AssetsDownloaded is set.
        while (count < numFramesBeforeRecheck)
        {
            yield return new WaitForEndOfFrame();
            count++;
        }

        ApplyTexture();
    }

    private void ApplyTexture()
    {
        if (!AssetBundleManager.Instance.AssetsDownloaded)
        {
            StartCoroutine(WaitCheckForAsset());
        }
        else if (AssetBundleManager.Instance.assets.ContainsKey(textureName))
        {
            // The cast requires the named asset to be a Texture. The null check below only catches
            // a null entry.
            Texture texture = (Texture)AssetBundleManager.Instance.assets[textureName];

            if (texture != null)
            {
                if (useOnMaterial != null)
                {
                    useOnMaterial.mainTexture = texture;
                }
                else
                {
                    destTexture.mainTexture = texture;
                    // pixelPerfect takes precedence. useDimensions copies the source texture's
                    // size instead.
                    if (pixelPerfect)
                    {
                        destTexture.MakePixelPerfect();
                    }
                    else if (useDimensions)
                    {
                        destTexture.width = texture.width;
                        destTexture.height = texture.height;
                    }

                    destTexture.MarkAsChanged();
                }
            }
            else
            {
                Debug.LogError("No Texture asset found with name " + textureName);
            }
        }
        else
        {
            Debug.LogError("No asset found with name " + textureName);
        }
    }

	
}
