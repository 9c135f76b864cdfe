/*
 * Drives the tutorial's enemy tower and keeps it alive across scene loads, exposing it through the
 * static Instance. On first play, when the TutorialPlayStepDone key is absent, it shows a fake
 * archer. Otherwise it hides the archer and polls the core block, going back to Build once the
 * core is gone. Fire shoots through the child ProjectileShooter; AiMode repeats it every 7 seconds
 * with random spread, and Update cancels the repeats when the shooter's object is inactive.
 */
using UnityEngine;
using System.Collections;
using NGridBuilding;
using NProjectileShooter;
using NSelfDestructBlock;
using NBlockHealth;
using NSceneLoader;

public class TutorialAITower : MonoBehaviour {

	[SerializeField]
		private ProjectileShooter shooter;
	SelfDestructBlock core;

	public GameObject fakeArcher;

	public float firePower = 720 ;
	public float fireAngle = 20 ;
	bool isAI ;

	int msgCount = 999;
	GameObject coreWatcher;


	private static TutorialAITower instance;

	public static TutorialAITower Instance{
		get{
			return instance;
		}
	}
	
	void Start () {
		
			DontDestroyOnLoad(gameObject);
			instance = this;
      if(!PlayerPrefs.HasKey("TutorialPlayStepDone"))
      {
      fakeArcher.SetActive(true);
      }
      else
      {
      fakeArcher.SetActive(false);
      StartCoroutine("GetAndCheckCore");
      }
	}
	
	/// <summary>
	/// After 5 s, checks every 5 s, including inactive children when searching for the core; once
	/// the core is inactive it waits 8 s more, loads Build and ends the loop.
	/// </summary>
	IEnumerator GetAndCheckCore(){
		yield return new WaitForSeconds(5f);
		int i = 0;
		while(i==0){

			if(coreWatcher==null){
				SelfDestructBlock watchedBlock = GetComponentInChildren<SelfDestructBlock>(true);
				if(watchedBlock!=null)
					coreWatcher = watchedBlock.gameObject;
			}

			if(coreWatcher!=null)
			if(!coreWatcher.activeSelf){
				yield return new WaitForSeconds(8f);
				i=1;
				SceneLoader.Instance.LoadScene("Build");
			}
			yield return new WaitForSeconds(5f);
		}
	} 
	public void SingleShot(){
		Fire();
	}
	
	public void AiMode(){
		isAI = true;
		// First shot after 7 s, then one every 7 s until cancelled in Update.
		InvokeRepeating("Fire",7f,7);
	}
	public void SetCoreHealth(float healthV){
		if(core==null)
			core = GetComponentInChildren<SelfDestructBlock>();
		
		if(core!=null){
			// Writes health directly on the core's BlockHealth.
			core.gameObject.GetComponent<BlockHealth>().health = healthV;
		}
	}
	
	public void CompleteDistruction(){
      fakeArcher.SetActive(false);
      if(core==null)
			core = GetComponentInChildren<SelfDestructBlock>();
      // Any exception here, such as no core or no GridBuilding on its parent, is caught and
      // ignored.
      try{
      core.transform.parent.gameObject.GetComponent<GridBuilding>().ForceDestoryCollapseDisconnectedBlocks();
      }
      catch
      {
        
      }
    }

	void Fire(){
		if(shooter==null)
			shooter = GetComponentInChildren<ProjectileShooter>();
		
		if(shooter!=null){
			float fAng = fireAngle; 
			float fPow = firePower ;
			if(isAI){
				// With the defaults 20 and 720, AI shots use roughly angles from -20 to 60 and
				// powers from 620 to 820.
				fAng = fireAngle+ NGUITools.RandomRange(-40,40);
				fPow = firePower +NGUITools.RandomRange(-100,100) ;
			}
			shooter.LocalFireMessage(fAng,fPow);
			msgCount++;
		}
	}
	
	void Update() {
          

          if(shooter!=null)
          {
          if(!shooter.gameObject.activeSelf)
          {
            CancelInvoke("Fire");
          }
          }
	}
	
}
