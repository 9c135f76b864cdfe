/*
 * Holds a list of UIToggle buttons and reports the first one that is on, either as the toggle
 * itself or as its index. OnValueChange fires BUTTON_TOGGLE on an EventSystem attached to the same
 * object. While the component is disabled, queries return null or -1 and no event is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using NEventSystem;

namespace NRadioButtonHandler
{
	public class RadioButtonHandler : MonoBehaviour
	{
		[SerializeField]
		public List<UIToggle> buttons;

		public UIToggle GetSelectedButton()
		{
			if (!enabled) {
				return null;
			}

			for (int i = 0; i < buttons.Count; i++) {
				UIToggle button = buttons[i];
				
				if (button.value) {
					return button;
				}
			}

			return null;
		}

		public int GetSelectedButtonIndex()
		{
			if (!enabled) {
				return -1;
			}

			for (int i = 0; i < buttons.Count; i++) {
				UIToggle button = buttons[i];
				
				if (button.value) {
					return i;
				}
			}

			return -1;
		}

		public void OnValueChange(UIToggle button)
		{
			if (!enabled) {
				return;
			}

			EventSystem eventSystem = GetComponent<EventSystem>();
			
			if (eventSystem == null) {
				return;
			}

			// A button that is not in the list gives -1 here, and the event is still fired.
			var buttonId = buttons.IndexOf(button);

			eventSystem.Fire(
				button,
				new NRadioButtonHandler.ButtonToggleMessage(buttonId, button.value)
			);
		}

		public void AddButton(UIToggle button)
		{
			buttons.Add(button);
		}
	}
}
