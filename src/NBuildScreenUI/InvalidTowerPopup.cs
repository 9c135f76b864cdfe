/*
 * Shows each failure message in its own label, in order, and hides the leftover labels. Messages
 * beyond the label count are dropped; for example, 2 failures with 3 labels shows labels 0 and 1
 * and hides label 2.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NBuildScreenUI {
	public class InvalidTowerPopup : MonoBehaviour {

		[SerializeField]
		private List<UILabel> failureLabels;

		public void Set( List<string> failures ) {
			if( failureLabels == null ) {
				return;
			}

			int i = 0;
			for( ; i < failures.Count; ++i ) {
				if( failureLabels.Count <= i ) {
					break;
				}

				UILabel label = failureLabels[i];
				label.text = failures[i];
				label.gameObject.SetActive( true );
			}

			for( ; i < failureLabels.Count; ++i ) {
				failureLabels[i].gameObject.SetActive( false );
			}
		}
	}
}
