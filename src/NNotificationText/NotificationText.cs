/*
 * Shows a sliding notification banner. Notify formats text into a NotificationMessage and fires it
 * globally, and OnNotification, registered by Listen, sets the label, activates the banner and
 * tweens it to shownY. WaitAndHide then waits notificationTime seconds and tweens the banner to
 * hiddenY, and DeactivateNotification turns it off once that tween ends.
 */
using UnityEngine;
using System.Collections;
using NEventSystem;
using NListeningComponent;

namespace NNotificationText {

	public class NotificationText : ListeningComponent 
	{
		[SerializeField]
		private GameObject notificationObject;
		
		[SerializeField]
		private UILabel notificationText;
		
		[SerializeField]
		private float notificationTime;
		
		[SerializeField]
		private float transitionSpeed;
		
		[SerializeField]
		private float hiddenY;
		
		[SerializeField]
		private float shownY;

		public static void Notify(GameObject go, string format, params object[] args) {
			EventSystem.GlobalFire(
				go,
				new NotificationMessage(string.Format(format, args))
			);
		}

		private void OnNotification(object sender, EventMessage message) {
			NotificationMessage notificationMessage = message as NotificationMessage;

			notificationText.text = notificationMessage.NotificationText;

			notificationObject.SetActive(true);
			
			Vector3 pos = notificationObject.transform.localPosition;
			
			pos.y = shownY;

			iTween.MoveTo(notificationObject, iTween.Hash("position", pos, "islocal", true, "time", 0.5f));
			
			// Restarting the coroutine by name resets the hide timer. A notification that arrives
			// while one is shown therefore keeps the banner up for a full notificationTime from
			// the newest one.
			StopCoroutine("WaitAndHide");
			
			StartCoroutine("WaitAndHide");
		}
		
		private IEnumerator WaitAndHide() 
		{
			yield return new WaitForSeconds(notificationTime);
			
			Vector3 pos = notificationObject.transform.localPosition;
			pos.y = hiddenY;
			
			// iTween calls DeactivateNotification on this object by name after the 0.5 s slide.
			iTween.MoveTo(notificationObject, iTween.Hash("position", pos, "islocal", true, "time", 0.5f, "onCompleteTarget", gameObject, "onComplete", "DeactivateNotification"));
		}
		
		private void DeactivateNotification() {
			notificationObject.SetActive(false);
		}
		
		protected override void Listen ()
		{
			EventSystem.GlobalListen
			(
				EEventType.NOTIFICATION,
				OnNotification
			);
		}

		protected override void StopListening ()
		{
			EventSystem.GlobalStopListening
			(
				EEventType.NOTIFICATION,
				OnNotification
			);
		}
	}
}
