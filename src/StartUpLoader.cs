using UnityEngine;
using NSceneLoader;

/// <summary>
/// First scene entry. It clears the recovery flag, marks devices with under 451 MB of graphics
/// memory as low memory, then goes to Login.
/// </summary>
public class StartUpLoader : MonoBehaviour {

	// Use this for initialization
	void Start () {
		PlayerPrefs.DeleteKey ("RecoveryMode");
		PlayerPrefs.Save ();

		if (SystemInfo.graphicsMemorySize < 451)
		{
			GameDataManager.Instance().isLowMemoryDevice = true;
		}

		// cache uniqueID on game start
		GameDataManager.Instance().GetUniqueID();

		SceneLoader.Instance.LoadScene("Login");
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
