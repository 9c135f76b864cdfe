/*
 * Forwards a toggle change to the tower's EventSystem as a BUTTON_TOGGLE event carrying this
 * component's valueID. If this object also has a BlockSelection with nothing crafted and both
 * tutorial keys exist, switching the toggle on shows the no-crafted popup instead of firing.
 */
using UnityEngine;
using NRadioButtonHandler;
using NBlockSelection;
using NBuildScreenUI;
using NBuildScreen;
using NEventSystem;

public class OnButtonRadioHandler : MonoBehaviour {
	public int valueID;

	BlockSelection blockSelection;

	void Start() {
		blockSelection = this.gameObject.GetComponent<BlockSelection>();
	}

	public void OnValueChange(UIToggle button) {
		if (blockSelection != null) {
			if (blockSelection.craftedCount == 0 && button.value && PlayerPrefs.HasKey("TutorialBuildDone") && PlayerPrefs.HasKey("TutorialCraftStepDone")) {
				BuildScreenUI.Instance.ShowNoCraftedPopup();
				return;
			}
		}

		EventSystem eventSystem = BuildScreenUI.Instance.Tower.GetComponent<EventSystem>();
		
		if (eventSystem == null) {
			return;
		}

		eventSystem.Fire(
			button,
			new ButtonToggleMessage(valueID, button.value)
		);
	}
}
