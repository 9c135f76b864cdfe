/*
 * Send fires one inspector-set event type on an assigned event system, with this game object as
 * sender.
 */
using UnityEngine;

namespace NEventSystem
{
    public class EventSender : MonoBehaviour
    {
        [SerializeField]
        private EEventType eventType;
        [SerializeField]
        private EventSystem eventSystem;
    
        public void Send()
        {
            eventSystem.Fire(this.gameObject, (int)eventType);
        }
    }
}
