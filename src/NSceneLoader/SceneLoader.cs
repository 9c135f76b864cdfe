/*
 * Moves between scenes. From Login or StartUp, LoadScene loads the target directly. From any other
 * scene it goes through LoadSceneWithBuffer, which shows a loading cover, stores the target in
 * GameDataManager NextScene and loads BuildLoader after 0.4 s. Both paths reset the event system,
 * clear both health records and switch the analytics timed event to Showing_ plus the new scene
 * name. AnimateOut hides the cover, with a special sequence for Practice.
 */
using UnityEngine;
using System.Collections;
using NBuildScreenUI;
using NBuildScreen;
using NorraRel;
using NBlockHealth;
using NEventSystem;

namespace NSceneLoader {
	
	internal class SceneLoader : MonoBehaviour {
		AsyncOperation async;
		string sceneName;
		/// <summary>
		/// Set in Start rather than Awake, so Instance is null until this object's Start has run.
		/// </summary>
		static SceneLoader instance;

		public static SceneLoader Instance {
			get{return instance;}
		}

		void Start() {

			instance = this;

		}

		void Reload()
		{

			TutorialManager.Instance.ResetTutorialItems();

			BuildScreenUI.Instance.ValidateTower();
			
		}

		public void LoadScene(string sceneN) {

			sceneName = sceneN;

			// Compares against the scene being left, not the target scene.
			if(!Application.loadedLevelName.Equals("Login") && !Application.loadedLevelName.Equals("StartUp")){
				LoadSceneWithBuffer(sceneName);
			}
			else
			{
				EventSystem.Reset();
				PlayerHealthRecord.LocalPlayerHealthRecord.Clear();
				PlayerHealthRecord.RemotePlayerHealthRecord.Clear();
				string oldSceneName = "Showing_" + Application.loadedLevelName;
				string newSceneName = "Showing_" + sceneName;
				
				FlurryAnalytics.Instance ().LogTimedEvent (newSceneName);
				FlurryAnalytics.Instance ().EndTimedEvent (oldSceneName);

				// Returning to Login from any scene other than StartUp waits 0.4 s before loading.
				if(sceneName == "Login" && Application.loadedLevelName != "StartUp"){
					Invoke ("DelayLoadNonBuffer", 0.4f);
				}
				else
				{
					Application.LoadLevel(sceneName);
				}
			}

		}
		
		void DelayLoadNonBuffer()
		{
			Application.LoadLevel(sceneName);
		}
		void DelayLoad()
		{

			Application.LoadLevel("BuildLoader");

		}
		
		IEnumerator DelaySceneFromBuffer(string sceneNameInQuestion)
		{
			AnimateIn();

			yield return new WaitForSeconds(.3f);
			async = Application.LoadLevelAsync(sceneNameInQuestion);
			yield return async;
			AnimateOut(0);
		}

		public void LoadSceneWithBuffer(string sceneN) {
			sceneName = sceneN;

			EventSystem.Reset();
			PlayerHealthRecord.LocalPlayerHealthRecord.Clear();
			PlayerHealthRecord.RemotePlayerHealthRecord.Clear();

			string oldSceneName = "Showing_" + Application.loadedLevelName;
			string newSceneName = "Showing_" + sceneName;

			FlurryAnalytics.Instance ().LogTimedEvent (newSceneName);
			FlurryAnalytics.Instance ().EndTimedEvent (oldSceneName);
			
			GameDataManager.Instance ().NextScene = sceneName;

			AnimateIn();

			Invoke ("DelayLoad", 0.4f);

		}
		
		void AnimateIn()
		{
			BBPopUpManager.Instance.controller.ShowFullScreenCover (LocalizationController.Instance().LocalizedString("LOC_KEY_Loading"));
		}

		public void AnimateOut(float delay = 0f)
		{
			// The ReloadPractice key tracks visits to Practice. When it is absent, the first
			// arrival stores 1 and loads Build; at 1, the next arrival stores 2 and schedules
			// resets; at 2, the cover is hidden as usual.
			if (sceneName.Equals ("Practice") && !PlayerPrefs.HasKey ("ReloadPractice")) {
				TutorialManager.Instance.ResetTutorialItems ();
				PlayerPrefs.SetInt ("ReloadPractice", 1);
				PlayerPrefs.Save ();
				Application.LoadLevel("Build");
			} else if (sceneName.Equals ("Practice") && PlayerPrefs.HasKey ("ReloadPractice") && PlayerPrefs.GetInt ("ReloadPractice") == 1) {
				TutorialManager.Instance.ResetTutorialItems ();
				PlayerPrefs.SetInt ("ReloadPractice", 2);
				PlayerPrefs.Save ();

				// Tutorial items are reset every 0.5 s up to 4.5 s, and Reload runs ValidateTower
				// after 5 s. This path does not hide the cover.
				Invoke("Reload", 5f);
				Invoke ("HideTutorial", 0.5f);
				Invoke ("HideTutorial", 1f);
				Invoke ("HideTutorial", 1.5f);
				Invoke ("HideTutorial", 2f);
				Invoke ("HideTutorial", 2.5f);
				Invoke ("HideTutorial", 3f);
				Invoke ("HideTutorial", 3.5f);
				Invoke ("HideTutorial", 4f);
				Invoke ("HideTutorial", 4.5f);
			}
			else
			{
				if(delay > 0)
					Invoke ("DelayOut", delay);
				else
					BBPopUpManager.Instance.controller.HideFullScreenCover ();
			}
		}
		void HideTutorial()
		{
			TutorialManager.Instance.ResetTutorialItems ();
		}
		
		void DelayOut()
		{
			BBPopUpManager.Instance.controller.HideFullScreenCover ();
		}

	}
}
