/*
 * Makes linked objects follow this object's active state. Activate, Deactivate and Toggle each do
 * nothing while the tutorial blocks input. Escape closes the panels named PlayPopupPanel or
 * SaveLoadPopup through Deactivate, which also resets MenuManager's other-menu state in Build
 * scenes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NUtilities {
	internal class Activator : MonoBehaviour {
		
		[SerializeField]
		List<GameObject> linkedGameObjects;
		
		void OnEnable() {
			for(int ctr = 0; ctr < linkedGameObjects.Count; ctr++)
				linkedGameObjects[ctr].SetActive(true);
		}
		
		void OnDisable() {
			// The null and activeSelf checks skip linked objects that are already destroyed or
			// hidden.
			for(int ctr = 0; ctr < linkedGameObjects.Count; ctr++)
				if(linkedGameObjects[ctr] && linkedGameObjects[ctr].activeSelf)
					linkedGameObjects[ctr].SetActive(false);
		}
		
		public void Activate()
		{
			if (TutorialManager.Instance.tutorialSoCantPressAnything)
				return;
			
			if ((transform.name == "SaveLoadPopup"))
			{
				MenuManager.otherMenuOpen = true;
			}
			
			gameObject.SetActive(true);
		}
		
		public void Deactivate()
		{
			if (TutorialManager.Instance.tutorialSoCantPressAnything)
				return;

			if (Application.loadedLevelName.Contains("Build"))
			{
				MenuManager.ResetOther();
			}
			
			gameObject.SetActive(false);
		}
		
		public void Toggle()
		{	
			if (TutorialManager.Instance.tutorialSoCantPressAnything)
				return;

			if (gameObject.activeSelf)
				gameObject.SetActive(false);
			else
				gameObject.SetActive(true);
		}
		
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if ((transform.name == "PlayPopupPanel") ||
					(transform.name == "SaveLoadPopup"))
				{
					Deactivate();
				}
			}
		}
	}
}
