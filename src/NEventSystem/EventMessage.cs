using System;
using UnityEngine;
using System.Collections.Generic;
using NUtilities;

namespace NEventSystem
{
    /// <summary>
    /// Base message carried by EventSystem. The event type is fixed at construction; subclasses add
    /// payload and may override the analytics hooks below.
    /// </summary>
    [Serializable]
    public class EventMessage
    {
        public EventMessage(int eventType, bool remote = false)
        {
            this.eventType = eventType;
            this.remote = remote;

            // Leaves the message unnumbered; it takes its number when it is first sent.
            SetNetworkOrder();
        }

        public EventMessage(EEventType eventType, bool remote = false)
        {
            this.eventType = (int)eventType;
            this.remote = remote;

            SetNetworkOrder();
        }

        public int EventType
        {
            get { return eventType; }
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public bool Remote
        {
            get { return remote; }
            set { remote = value; }
        }

        public int EventSystemId
        {
            get { return eventSystemId; }
            set { eventSystemId = value; }
        }

        public int NetworkOrder
        {
            get
            {
                // A message made here takes its number when it is first sent (NetworkMatch reads it then).
                if (networkOrder < 0 && !remote)
                {
                    networkOrder = EventSystem.GetAndIncrementLocalNetworkOrder();
                }
                return networkOrder;
            }
            set { networkOrder = value; }
        }

        /// <summary>
        /// Every message of this game that is relayed gets its own number from the shared counter,
        /// taken when it is sent (see NetworkOrder), so the numbers of sent messages run without gaps.
        /// </summary>
        void SetNetworkOrder()
        {
            networkOrder = -1;
        }

        public override string ToString()
        {
            // Casting to the enum prints the member name when one exists, or the plain number when
            // it does not.
            return String.Format("Event {0}", (EEventType)eventType);
        }

        /// <summary>
        /// Used by Flurry for analytics. Flurry logs one Google Analytics event per entry in this
        /// array.
        /// </summary>
        public virtual string[] GetDetails()
        {
            string[] details = new string[1];

            if (NNetworkAccount.NetworkAccount.Instance != null)
            {
                details[0] = NNetworkAccount.NetworkAccount.Instance.Username;
            }
            else
            {
                details[0] = "Unknown user";
            }

            return details;
        }

        public virtual string GetCategory()
        {
            return "General";
        }

        /// <summary>
        /// The username key is left out entirely when there is no NetworkAccount instance.
        /// </summary>
        public virtual Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            if (NNetworkAccount.NetworkAccount.Instance != null)
            {
                dict["username"] = NNetworkAccount.NetworkAccount.Instance.Username;
            }

            return dict;
        }

        private int eventSystemId;
        private int eventType;
        private bool remote;
        private int networkOrder;
        private string username;
    }
}
