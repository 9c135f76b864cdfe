/*
 * Shows one UIPanel per tab and hides the rest, loading each panel from a Resources prefab the
 * first time it is needed. In scenes whose name contains "Build", Start runs LoadStuff. It
 * instantiates every missing panel a short wait apart, links its block selections to the build
 * screen tower, leaves only index 3 visible, then runs screen adjustments. SetIndex, driven by
 * toggle messages, then activates the chosen panel and its colliders and deactivates the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using NListeningComponent;
using NEventSystem;
using NRadioButtonHandler;

namespace NTabbedRegion
{
	public class TabbedRegion : ListeningComponent 
	{
		/// <summary>
		/// The regions.  The list of regions that we want to select the panels for
		/// </summary>
		public List<UIPanel> regions;
		
		[SerializeField]
		EventSystem eventSystem;
		
		void OnTabSelected(System.Object sender, EventMessage message)
		{
            ButtonToggleMessage msg = (ButtonToggleMessage)message;
			
            if( msg.ButtonValue ) {
                SetIndex( msg.ButtonId );
            }
		}
		
        protected override void Listen() {
            if( eventSystem ) {
                eventSystem.Listen( EEventType.BUTTON_TOGGLE, OnTabSelected, false);
            } 
        }
        protected override void StopListening() {
            if( eventSystem ) {
                eventSystem.StopListening( EEventType.BUTTON_TOGGLE, OnTabSelected );
            }
        }
		
		void Start()
		{
			base.Start();
			
			if (Application.loadedLevelName.Contains("Build"))
			StartCoroutine("LoadStuff");
		}
		
		/// <summary>
		/// Load all the missing lists, and disable all lists that aren't the top.
		/// </summary>
		IEnumerator LoadStuff()
		{
			// Waits past the current frame before creating any panel.
			yield return new WaitForSeconds(0.01f);

			for (int i = 0; i < regions.Count; i++) 
			{
				// Panels already assigned in the Inspector are left as they are, including their
				// visibility.
				if (regions[i] != null)
					continue;

				regions[i] = NGUITools.AddChild(this.gameObject, (GameObject)Resources.Load(PrefabForRegion(i))).GetComponent<UIPanel>();
				// Every loaded panel gets the same local position, so they overlap and only the
				// active one is seen.
				regions[i].gameObject.transform.localPosition = new Vector3(0 ,482 ,0); // y position is -25 less than region size

				//make sure all buildings are set to the tower
				var listOfButtons = regions[i].GetComponentsInChildren<NBlockSelection.BlockSelection>();
				foreach (NBlockSelection.BlockSelection block in listOfButtons)
				{
					block.Building = NBuildScreenUI.BuildScreenUI.Instance.Tower.GetComponent<NGridBuilding.GridBuilding>();
					block.ForceCount();
				}

				//only show the building list.
				if ((i != 3))
				{
					// Every index other than 3, the building list in PrefabForRegion, is hidden,
					// and its BoxColliders are turned off so hidden buttons take no input.
					regions[i].enabled = false;
					regions[i].gameObject.SetActive(false);

					//make sure no colliders are showing
					foreach( BoxCollider col in regions[i].GetComponentsInChildren<BoxCollider>() )
	                    col.enabled = false;

				}
				else
				{
					regions[i].enabled = true;
					regions[i].gameObject.SetActive(true);

					//make sure the colliders are active
					foreach (BoxCollider col in regions[i].GetComponentsInChildren<BoxCollider>() )
	                    col.enabled = true;
				}

				// Spreads panel creation over time, one panel per wait, instead of loading them
				// all in one frame.
				yield return new WaitForSeconds(0.02f);
			}
			
			yield return new WaitForSeconds(0.1f);
			
			// Runs only after the loop has filled every missing panel.
			ResolutionController.instant.RunScreenAdjustments();
		}
		
		/// <summary>
		/// Only the panel at index is shown; a null regions list makes this a no-op, and an index
		/// outside the list hides every loaded panel. A missing panel is loaded first, with its
		/// ImageDragDrop items pointed at the tower.
		/// </summary>
		public void SetIndex(int index)
		{
			if(regions != null)
			{
				for(int i = 0; i < regions.Count; i++)
				{	
					if(index == i)
					{
						if(regions[i] == null)
						{
							// Frees unreferenced assets before another prefab is loaded.
							Resources.UnloadUnusedAssets();
							regions[i] = NGUITools.AddChild(this.gameObject, (GameObject)Resources.Load(PrefabForRegion(i))).GetComponent<UIPanel>();
							regions[i].gameObject.transform.localPosition = new Vector3(0 ,482 ,0); // y position is -25 less than region size
	
							//set all the block selections
							var listOfButtons = regions[i].gameObject.GetComponentsInChildren<NImageDragDrop.ImageDragDrop>();
							foreach (var button in listOfButtons)
							{
								button.DropObject = NBuildScreenUI.BuildScreenUI.Instance.Tower;
							}
                            NBuildScreenUI.BuildScreenUI.Instance.SetTowerHandler();
						}
						
						if (regions[i] != null)
						{
							regions[i].gameObject.SetActive(true);
	
							regions[i].enabled = true;

							var listOfButtons = regions[i].GetComponentsInChildren<NBlockSelection.BlockSelection>();
							foreach (var block in listOfButtons)
							{
								// Blocks already linked keep their building; only unset ones get
								// the tower's GridBuilding.
								if (block.Building == null)
								{
									block.Building = NBuildScreenUI.BuildScreenUI.Instance.Tower.GetComponent<NGridBuilding.GridBuilding>();
								}
								block.ForceCount();
							}

							foreach (BoxCollider col in regions[i].GetComponentsInChildren<BoxCollider>() )
			                    col.enabled = true;

	                        NBuildScreenUI.BuildScreenUI.Instance.SetTowerHandler();
						}
                    }
					else if (regions[i] != null)
					{
						regions[i].gameObject.SetActive(false);
	
						regions[i].enabled = false;

						foreach( BoxCollider col in regions[i].GetComponentsInChildren<BoxCollider>() )
		                    col.enabled = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Any index other than 0 to 3 logs an error and falls back to the building list path.
		/// </summary>
		string PrefabForRegion(int reg)
		{
			if (reg == 0)
				return "Prefabs/UI/BuildScreen/WeaponSelectionList";
			else if (reg == 1)
				return "Prefabs/UI/BuildScreen/SupportSelectionList";
			else if (reg == 2)
				return "Prefabs/UI/BuildScreen/SpecialSelectionList";
			else if (reg == 3)
				return "Prefabs/UI/BuildScreen/BuildingSelectionList";
				
			Debug.LogError ("Range out of index???");
			return "Prefabs/UI/BuildScreen/BuildingSelectionList";
		}
	}
}
