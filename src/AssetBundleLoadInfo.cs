/*
 * Mirrors AssetBundleManager's download state on the UI every frame. The label shows a completion
 * message once assets are downloaded, and before that either the current package name or a generic
 * message. The progress bar tracks percentDownloaded in both states.
 */
using UnityEngine;

public class AssetBundleLoadInfo : MonoBehaviour {

    public UILabel infoLabel;
    public UIProgressBar downloadProgressBar;

    public bool displayPackageNames;

    public bool  destroyOnComplete;

    public float destroyDelay = 1f;

	// Update is called once per frame
	void Update () {

        if (AssetBundleManager.Instance.AssetsDownloaded)
        {
            if (infoLabel != null)
                infoLabel.text = "Download Complete!";

            // On completion the object is removed destroyDelay seconds later. The Destroy call
            // repeats every frame until then.
            if(destroyOnComplete)
                Destroy(gameObject, destroyDelay);
        }
        else
        {
            if (infoLabel != null)
            {
                string infoString = string.Empty;

                if (displayPackageNames)
                {
                    infoString = string.Format("Downloading Package {0}...", AssetBundleManager.Instance.currentPackage );
                }
                else
                {
                    infoString = "Retrieving Additional Packages...";
                }

                infoLabel.text = infoString;
            }
        }

        if (downloadProgressBar != null)
        {
            downloadProgressBar.value = AssetBundleManager.Instance.percentDownloaded;
        }
	}
}
