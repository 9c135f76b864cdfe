/*
 * Lays out a row of tab buttons and switches the active tab when one is pressed, gating the switch
 * on tutorial progress stored in PlayerPrefs. ButtonPress finds the pressed button's index,
 * updates the tab bar sprite and may trigger a tutorial step. It then either calls SwitchTab or
 * puts the previous sprite back. SwitchTab stores the index, re-runs PlaceButtons so
 * selectedButtonArt replaces the selected button, and fires a ButtonToggleMessage; when a
 * CraftingManager exists it also repopulates that tab's items. Whether Start found a
 * CraftingManager picks between the crafting and build tutorial checks.
 */
using UnityEngine;
using System.Collections.Generic;

using NEventSystem;
using NRadioButtonHandler;

namespace NTabButtons {
    /// <summary>
    /// Provides behaviour of tab buttons.
    /// Requires a UIWidget
    /// </summary>

	public class TabButtons : MonoBehaviour {
		
		/// <summary>
		/// Order matters: a button's list index is the tab index sent in the toggle message and
		/// used by the crafting switch in SwitchTab.
		/// </summary>
		[SerializeField]
        List<UIButton> buttons;

        [SerializeField]
        GameObject selectedButtonArt;

        [SerializeField]
        EventSystem eventSystem;

        /// <summary>
        /// Hidden in the Inspector; only SwitchTab changes it, after its range check.
        /// </summary>
        [SerializeField]
        [HideInInspector]
		int selectedButtonIndex;
		
		public UISprite tabGraphic; //the tab bar from BuildScreen.png
		
		CraftingManager craftManager;

        /// <summary>
        /// Walks left to right from the widget's left edge: the selected tab takes half a slot and
        /// every other tab a full slot, each centred in its share. With width 350, slotWidth is 100
        /// and currX starts at -175; with tab 1 of 3 selected, button 0 lands at -125, the art at
        /// -50 and button 2 at 25. Nothing moves if this object has no UIWidget.
        /// </summary>
        void PlaceButtons() {
            UIWidget widget = gameObject.GetComponent<UIWidget>();
		    
            if( widget ) {
				float slotWidth = widget.width/3.5f; //3.5 accounts for upside down u shaped layout 
                float currX = -(widget.width/2.0f);
                for(int ctr = 0; ctr < buttons.Count; ctr++) {
	                
					Vector3 newPos = buttons[ctr].gameObject.transform.localPosition;
					if( ctr == selectedButtonIndex ) {
						currX += slotWidth/4.0f;
						newPos.x = currX;
						selectedButtonArt.transform.localPosition = newPos;
						// The selected button is hidden because selectedButtonArt is drawn in its
						// place.
						buttons[ctr].gameObject.SetActive( false );
						currX += slotWidth/4.0f;
	                    
					} else {
						currX += slotWidth/2.0f;
						newPos.x = currX;
						buttons[ctr].gameObject.transform.localPosition = newPos;
						buttons[ctr].gameObject.SetActive( true );
						currX += slotWidth/2.0f;
	                }
                }
            }  
        }

        void Start() {
			craftManager = FindObjectOfType(typeof(CraftingManager)) as CraftingManager;
        }
		
		/// <summary>
		/// Assigning the current index does nothing; a new value goes through SwitchTab and its
		/// range check.
		/// </summary>
		public int SelectedButtonIndex {
			get { return selectedButtonIndex; }
			set {
				//update only if a new value is assigned to selectedButtonIndex
	            if( selectedButtonIndex != value )
	                SwitchTab( value );
			}
		}

        public void SwitchTab(int newTab) {
			
			// Out-of-range indexes are ignored, so the stored index, the layout and the listeners
			// stay as they were.
			if ((newTab < 0) || (newTab >= buttons.Count))
                return;
			
            selectedButtonIndex = newTab;

            PlaceButtons();

            eventSystem.Fire(gameObject, new ButtonToggleMessage(newTab, true));
				
			if (craftManager != null)
			{
				// Indexes above 3 leave the crafting list unchanged.
				switch (newTab)
				{
				case 0:
					craftManager.PopulatePlaceableItems("weapon");
					break;
				case 1:
					craftManager.PopulatePlaceableItems("support");
					break;
				case 2:
					craftManager.PopulatePlaceableItems("enhancement");
					break;
				case 3:
					craftManager.PopulatePlaceableItems("building");
					break;
				}
			}
		}

		/// <summary>
		/// This is only for crafting.
		/// </summary>
		void DelayTut()
		{
			// Invoked by name with a 0.5 second delay from ButtonPress, so it runs after the tab
			// switch and its popups.
			TutorialManager.Instance.Done(0);
		}

		/// <summary>
		/// Handles the actual button switch.
		/// Also handles tutorial checks
		/// </summary>
		/// <param name="button">The UIButton Object that was pressed.</param>
		public void ButtonPress(UIButton button)
		{
			// Kept so the tab bar sprite can be restored if the tutorial blocks the switch.
			string oldTab = tabGraphic.spriteName;
			
			// Compares references, so only a button in the list is handled; any other button does
			// nothing.
			for(int ctr=0; ctr < buttons.Count; ctr++) {
	            if( buttons[ctr] == button ) {

					// The branch is chosen by the pressed button's GameObject name, not its index;
					// any name other than the three checked gets the special-tab sprite.
					if (button.name.Equals("BuildingTab"))
					{
						// With no CraftingManager in the scene, only the build tutorial progress
						// is checked on this tab.
						if (craftManager == null)
						if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 10)
							TutorialManager.Instance.Done(0);

						tabGraphic.spriteName = "UI_build_BTN_tab_build";
					} 
					else if (button.name.Equals("SupportTab"))
					{
						if (craftManager == null)
						{
							if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 5)
								TutorialManager.Instance.ShowTutorial(7,"build");
						}
						else if (craftManager != null)
							if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 11)
								Invoke("DelayTut",0.5f); // so that popup shows up last

						tabGraphic.spriteName = "UI_build_BTN_tab_support";
					}
					else if (button.name.Equals("WeaponsTab"))
					{
						if (craftManager == null)
						{
							if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 2)
								TutorialManager.Instance.ShowTutorial(4,"build");
						}
						else if (craftManager != null)
							if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 5)
								Invoke("DelayTut",0.5f); // so that popup shows up last

						tabGraphic.spriteName = "UI_build_BTN_tab_weapon";
					}
					else
					{
						if (craftManager == null)
							if (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 7)
							TutorialManager.Instance.ShowTutorial(9, "build");
						
						tabGraphic.spriteName = "UI_build_BTN_tab_special";
					}

					//tutorialSoCantPressAnything = true means that user wasn't allowed to exit tutorial popup.
					//therefore user wasn't allowed to press anything else, so don't switch the tab.
					if (!TutorialManager.Instance.tutorialSoCantPressAnything ||
						(PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 11 && button.name.Equals("BuildingTab")) ||
						(PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 6 && button.name.Equals("SupportTab")) ||
					    (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 3 && button.name.Equals("WeaponsTab")) ||
					    (PlayerPrefs.GetInt("TutorialBuildStepFinished", 0) == 8 && button.name.Equals("SpecialTab")) ||
						(PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 5 && button.name.Equals("WeaponsTab")) ||
						(PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 11 && button.name.Equals("SupportTab")))
		                SwitchTab( ctr );
					else
						tabGraphic.spriteName = oldTab;
	            }
			}
		}
    }
}
