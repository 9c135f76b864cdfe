/*
 * Payload for BUTTON_TOGGLE events: the toggled button's id and its new on/off value.
 * RadioButtonHandler uses the button's list index as the id, while OnButtonRadioHandler uses its
 * own valueID.
 */
using NEventSystem;
using UnityEngine;

namespace NRadioButtonHandler
{
	public class ButtonToggleMessage : EventMessage
	{
		private int buttonId;
		
		private bool buttonValue;

		public ButtonToggleMessage(int buttonId, bool buttonValue)
			:base(EEventType.BUTTON_TOGGLE, false)
		{
			this.buttonId = buttonId;

			this.buttonValue = buttonValue;
		}

		public int ButtonId
		{
			get
			{
				return buttonId;
			}
		}

		public bool ButtonValue
		{
			get
			{
				return buttonValue;
			}
		}
	}
}
