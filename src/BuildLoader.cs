/*
 * Clears memory before a scene change: it unloads unused assets, waits, forces a garbage
 * collection, waits again and then loads GameDataManager's NextScene.
 */
using UnityEngine;
using System.Collections;

public class BuildLoader : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine("Loader");
	}

	IEnumerator Loader(){
		Resources.UnloadUnusedAssets();

		// Low-memory devices wait 3 seconds here and 2 seconds before loading; other devices wait
		// 0.5 and 0.1 seconds.
		if(GameDataManager.Instance().isLowMemoryDevice){
			yield return new WaitForSeconds(3.0f);
		}else{
			yield return new WaitForSeconds(0.5f);
		}
		MemoryClear();

		if(GameDataManager.Instance().isLowMemoryDevice){
			yield return new WaitForSeconds(2.0f);
		}else{
			yield return new WaitForSeconds(0.1f);
		}

		Application.LoadLevel(GameDataManager.Instance().NextScene);
	}

	void MemoryClear(){

		//clear up memory
		object[] obj = new object[1024];
		for(int i=0;i<1024;i++){
			obj[i] = new byte[1024];
		}
		obj = null;
		System.GC.Collect();     
		
		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
