/*
 * Send fires inspector-set event types on inspector-set event systems, pairing entries by index
 * and reusing the last entry of the shorter list. Example: types [A, B] and systems [S1, S2, S3]
 * fire A on S1, B on S2 and B on S3.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace NEventSystem
{
    public class EventsSender : MonoBehaviour
    {
        [SerializeField]
        private List<EEventType> eventTypes;
        [SerializeField]
        private List<EventSystem> eventSystems;

        public void Send()
        {
            if (eventTypes != null && eventSystems != null &&
                eventTypes.Count > 0 && eventSystems.Count > 0)
            {
                for (int i = 0; i < Math.Max(eventTypes.Count, eventSystems.Count); i++)
                {
                    EventSystem eventSystem = eventSystems[Math.Min(i, eventSystems.Count - 1)];
                    int eventType =
                        (int)eventTypes[Math.Min(i, eventTypes.Count - 1)];

                    eventSystem.Fire(this.gameObject, eventType);
                }
            }
        }        
    }
}
