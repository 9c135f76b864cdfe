/*
 * Keeps a UILabel's text in step with the selected tab. When a ButtonToggleMessage with
 * ButtonValue true arrives, the label shows the localized string for the labels entry at that
 * button id. Ids outside labels leave the text unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

using NListeningComponent;
using NEventSystem;
using NRadioButtonHandler;

namespace NTabLabel
{
	public class TabLabel : ListeningComponent 
	{
		[SerializeField]
		List<string> labels;
		
		[SerializeField]
		EventSystem eventSystem;
		
		void OnTabSelected(System.Object sender, EventMessage message)
		{
            // The cast expects every BUTTON_TOGGLE message to be a ButtonToggleMessage; messages
            // with ButtonValue false are ignored.
            ButtonToggleMessage msg = (ButtonToggleMessage)message;
			
            if( msg.ButtonValue ) {
                SetIndex( msg.ButtonId );
            }
		}
		
        protected override void Listen() {
            if( eventSystem ) {
                // BUTTON_TOGGLE carries the ButtonToggleMessage that TabButtons fires.
                eventSystem.Listen( EEventType.BUTTON_TOGGLE, OnTabSelected, false);
            } 
        }
        protected override void StopListening() {
            if( eventSystem ) {
                eventSystem.StopListening( EEventType.BUTTON_TOGGLE, OnTabSelected );
            }
        }
        
		public void SetIndex(int i)
		{
			if(labels != null && i >= 0 && i < labels.Count) {
				UILabel thisLabel = this.GetComponent<UILabel>();				
				thisLabel.text = LocalizationController.Instance().LocalizedString(labels[i]);
			}
		}	
	}
}
