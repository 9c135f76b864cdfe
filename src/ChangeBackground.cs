/*
 * Applies the equipped shop background to a UI texture at startup, using the bundle name the shop
 * stores under "BG_Equipped".
 */
using UnityEngine;

public class ChangeBackground : MonoBehaviour {

	public UITexture thisTexture;
	public bool ChangeEnabled = true;
	
	// Use this for initialization
	void Start () {
		
		// Nothing changes when no background is equipped or ChangeEnabled is off; the asset must
		// already be downloaded when Start runs, since this check happens once.
		if(PlayerPrefs.GetString("BG_Equipped", string.Empty).Length > 0 && ChangeEnabled)
		{
			ApplyTexture(PlayerPrefs.GetString("BG_Equipped", string.Empty));
		}
	}
	
	private void ApplyTexture(string id)
	{
		if (AssetBundleManager.Instance.AssetsDownloaded && AssetBundleManager.Instance.assets.ContainsKey(id)) {
			Texture tex = (Texture)AssetBundleManager.Instance.assets[id];
			if (tex != null) {
				thisTexture.mainTexture = tex;
				thisTexture.MarkAsChanged();
			} else {
				Debug.LogError("No Texture asset found with name "+id);
			}
		} else {
			Debug.LogError("No asset found with name "+id);
		}
	}
}
