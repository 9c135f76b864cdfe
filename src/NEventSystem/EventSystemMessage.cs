namespace NEventSystem
{
    /// <summary>
    /// Message to let the GlobalEventSystem know that a new EventSystem has been added.
    /// </summary>
    internal class EventSystemMessage : EventMessage
    {
        public EventSystemMessage(EventSystem eventSystem) : base((int)EEventType.NEW_EVENT_SYSTEM)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem EventSystem
        {
            get { return eventSystem; }
            set { eventSystem = value; }
        }

        private EventSystem eventSystem;
    }

    /// <summary>
    /// Message to let the GlobalEventSystem know that an evenysystem has been destroyed.
    /// </summary>
    internal class EventSystemDestroyMessage : EventMessage
    {
        public EventSystemDestroyMessage(EventSystem eventSystem) : base((int)EEventType.DESTROY_EVENT_SYSTEM)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem EventSystem
        {
            get { return eventSystem; }
            set { eventSystem = value; }
        }

        private EventSystem eventSystem;
    }
}
