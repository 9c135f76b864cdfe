/*
 * Logs inspector-chosen event types to analytics by listening on the global event system. Types in
 * loggedEvents go to Flurry and, once per detail string, to Google Analytics; the two timed lists
 * start and end Flurry timed events named by the message's ToString. Listening starts at Start and
 * then follows enable and disable through ListeningComponent.
 */
using UnityEngine;
using System.Collections.Generic;
using NListeningComponent;
using NEventSystem;

namespace NFlurry
{
    public class Flurry : ListeningComponent
    {
        public static Flurry Instance
        {
            get { return instance; }
        }

        public string AppKey
        {
            get { return androidAppKey; }
        }

        protected override void Listen()
        {
            if (loggedEvents != null)
            {
                for (int l = 0; l < loggedEvents.Count; l++)
                {
                    EventSystem.GlobalListen(loggedEvents[l], OnLoggedEvent);
                }
            }

            if (timedEventsBegin != null)
            {
                for (int l = 0; l < timedEventsBegin.Count; l++)
                {
                    EventSystem.GlobalListen(timedEventsBegin[l], OnTimedEventBegin);
                }
            }

            if (timedEventsEnd != null)
            {
                for (int l = 0; l < timedEventsEnd.Count; l++)
                {
                    EventSystem.GlobalListen(timedEventsEnd[l], OnTimedEventEnd);
                }
            }
        }

        protected override void StopListening()
        {
            for (int l = 0; l < loggedEvents.Count; l++)
            {
                // GlobalStopListening does nothing when no global system exists.
                EventSystem.GlobalStopListening(loggedEvents[l], OnLoggedEvent);
            }

            for (int l = 0; l < timedEventsBegin.Count; l++)
            {
                EventSystem.GlobalStopListening(timedEventsBegin[l], OnTimedEventBegin);
            }

            for (int l = 0; l < timedEventsEnd.Count; l++)
            {
                EventSystem.GlobalStopListening(timedEventsEnd[l], OnTimedEventEnd);
            }
        }

        private void Awake()
        {
            // The static points to whichever Flurry component woke last.
            instance = this;
        }

        private void OnLoggedEvent(object sender, EventMessage message)
        {
            // Messages marked remote are skipped, so only messages raised on this device are
            // logged.
            if (message.Remote)
            {
                return;
            }

            FlurryAnalytics.Instance().LogEvent(message.ToString());

            // A base EventMessage gives one detail, the current account's username or a
            // placeholder; subclasses can return more, each becoming a separate Google Analytics
            // event with the same name and category.
            string[] details = message.GetDetails();
            for (int i = 0; i < details.Length; i++ ) {
                GoogleAnalytics.LogEvent(message.ToString(), message.GetCategory(), details[i]);
            }
        }

        private void OnTimedEventBegin(object sender, EventMessage message)
        {
            if (message.Remote)
            {
                return;
            }

            FlurryAnalytics.Instance().LogTimedEvent(message.ToString());
        }

        private void OnTimedEventEnd(object sender, EventMessage message)
        {
            if (message.Remote)
            {
                return;
            }

            FlurryAnalytics.Instance().EndTimedEvent(message.ToString());
        }

        [SerializeField]
        private string iosAppKey;
        [SerializeField]
        private string androidAppKey;
        [SerializeField]
        private List<EEventType> loggedEvents;
        [SerializeField]
        private List<EEventType> timedEventsBegin;
        [SerializeField]
        private List<EEventType> timedEventsEnd;

        private static Flurry instance;
    }
}
