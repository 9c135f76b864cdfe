/*
 * Keeps listener lists indexed by integer event type and calls the matching delegates when a
 * message is fired, either at once or after a delay through a coroutine. Static dictionaries map
 * local and remote ids to live instances: the id setters and Start register an instance, and
 * OnDestroy removes it only while the entry still points to it. One instance, found by name or
 * created on demand, serves as the global system, and instances with a positive local id announce
 * their creation and destruction there. A shared static counter hands out the network order
 * numbers messages take when first read.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using NUtilities;

namespace NEventSystem
{
    public class EventSystem : MonoBehaviour
    {
        public int LocalId
        {
            get { return localId; }
            set 
            {
                localId = value;
                // Registering in the setter overwrites any system already stored under that id.
                // The setter also raises nextLocalId past the id.
                localEventSystems[localId] = this;
                // Only the counter update skips -1; the store above runs for -1 too, so an
                // unassigned id still gets an entry. Example: with nextLocalId 3, setting id 5
                // makes it 6.
                if (localId != -1 && nextLocalId <= localId)
                {
                    nextLocalId = localId + 1;
                }
            }
        }

        public int RemoteId
        {
            get { return remoteId; }
            set 
            {
                remoteId = value;
                // Unlike the local setter and Start, this stores or replaces the entry without
                // raising nextRemoteId.
                remoteEventSystems[remoteId] = this;
            }
        }

        public static EventSystem GlobalEventSystem
        {
            get 
            {
                if (instance == null)
                {
                    // AddComponent runs Awake at once, so the listener lists exist before the ids
                    // are set; setting both ids to 0 registers this system under 0 in each
                    // dictionary and lifts nextLocalId to at least 1.
                    GameObject gameObject = new GameObject();
                    gameObject.name = "GlobalEventSystem";
                    gameObject.AddComponent<EventSystem>();
                    instance = gameObject.GetComponent<EventSystem>();
                    instance.LocalId = 0;
                    instance.RemoteId = 0;
                }

                return instance;
            }
        }

        public static int NextLocalId
        {
            get { return nextLocalId; }
        }

        public static int NextRemoteId
        {
            get { return nextRemoteId; }
        }

        public static Dictionary<int, EventSystem> LocalEventSystems
        {
            get { return localEventSystems; }
        }

        public static EventSystem GetByLocalId(int id)
        {
            // The dictionary indexer throws KeyNotFoundException for an id never registered or
            // already removed.
            return localEventSystems[id];
        }

        public static EventSystem GetByRemoteId(int id)
        {
            return remoteEventSystems[id];
        }

        public static void GlobalListen(int eventType, ListenerDelegate listener)
        {
            // Goes through the property, so listening before any global system exists creates one.
            GlobalEventSystem.Listen(eventType, listener);
        }

        public static void GlobalListen(EEventType eventType, ListenerDelegate listener)
        {
            GlobalListen((int)eventType, listener);
        }

        public static void GlobalStopListening(int eventType, ListenerDelegate listener)
        {
            // Checks the field rather than the property, so this never creates a global system.
            if (instance)
            {
                instance.StopListening(eventType, listener);
            }
        }

        public static void GlobalStopListening(EEventType eventType, ListenerDelegate listener)
        {
            GlobalStopListening((int)eventType, listener);
        }

        public static void GlobalFire(object sender, EventMessage message, float delay)
        {
            // As in GlobalStopListening, no global system is created here; a message fired before
            // one exists is dropped.
            if (instance)
            {
                GlobalEventSystem.Fire(sender, message, delay);
            }
        }

        public static void GlobalFire(object sender, EventMessage message)
        {
            if (instance)
            {
                GlobalEventSystem.Fire(sender, message);
            }
        }

        public static void GlobalFire(object sender, EEventType eventType)
        {
            GlobalFire(sender, new EventMessage(eventType));
        }

        public static void Reset()
        {
            // Restarts only the network order counter; ids and registered systems are kept.
            localNetworkOrder = 0;
        }

        public static int GetAndIncrementLocalNetworkOrder()
        {
            // Post-increment returns the current value and then raises it: with the counter at 0
            // this caller gets 0 and the next one 1. EventMessage.NetworkOrder calls this the
            // first time a local, unnumbered message's order is read.
            return localNetworkOrder++;
        }

        public static int GetLocalNetworkOrder()
        {
            return localNetworkOrder;
        }

        private void Awake()
        {
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            // The listener lists exist only from Awake on; Fire checks for null, so a message
            // fired earlier is dropped.
            listenersByType = new List<List<ListenerDelegate>>();
        }

        private void Start()
        {
            // Every instance, not only the global one, points the shared static at the object
            // named GlobalEventSystem when the scene has one.
            GameObject global = GameObject.Find("GlobalEventSystem");
            if (global != null)
            {
                instance = global.GetComponent<EventSystem>();
            }

            // Unlike the setters, Start never replaces an entry another system already holds and
            // skips -1; this is how inspector-set ids get registered.
            if (localId != -1 && !localEventSystems.ContainsKey(localId))
            {
                localEventSystems[localId] = this;
                if (nextLocalId <= localId)
                {
                    nextLocalId = localId + 1;
                }
            }

            if (remoteId != -1 && !remoteEventSystems.ContainsKey(remoteId))
            {
                remoteEventSystems[remoteId] = this;
                if (nextRemoteId <= remoteId)
                {
                    nextRemoteId = remoteId + 1;
                }
            }

            // Not every event system Is added in the global
            // event system.
            if (localId > 0)
            {
                // Reaches the global system through the property, so it is created here if
                // missing.
                GlobalEventSystem.Fire(gameObject, new EventSystemMessage(this));
            }
        }

        private void OnDestroy()
        {
            // Don't announce destruction of GlobalEventSystem
            // or if the GlobalEventSystem doesn't exist.
            if (localId != 0 && instance != null)
            {
                GlobalEventSystem.Fire(gameObject, new EventSystemDestroyMessage(this));
            }

            // Removes the entry only when it points to this instance, so destroying a system whose
            // id was taken by another leaves the other registered.
            if (localEventSystems.ContainsKey(localId) && localEventSystems[localId] == this)
            {
                localEventSystems.Remove(localId);
            }

            if (remoteEventSystems.ContainsKey(remoteId) && remoteEventSystems[remoteId] == this)
            {
                remoteEventSystems.Remove(remoteId);
            }
        }

        [Conditional("DEBUG")]
        public void SetFiringEvents(bool firing)
        {
            // Because of the Conditional attribute, calls compile only in DEBUG builds; elsewhere
            // the flag stays false.
            isFiringEvents = firing;
        }

        public void Listen(int eventType, ListenerDelegate listener, bool isNetworkMatch = false)
        {
            Util.Assert(eventType >= 0);
            // Index eventType of listenersByType holds the delegates for that type; a delegate
            // equal to one already listed (same method and target) is not added twice.
            if (listenersByType.Count > eventType)
            {

                // Make sure you're not already listening to this event.
                for (int l = 0; l < listenersByType[eventType].Count; l++)
                {
                    if (listenersByType[eventType][l] == listener)
                    {
                        return;
                    }
                }
            }

            // Pads with empty lists up to the requested type: with 2 lists and eventType 4, lists
            // for 2, 3 and 4 are added.
            while (listenersByType.Count <= eventType)
            {
                listenersByType.Add(new List<ListenerDelegate>());
            }

            listenersByType[eventType].Add(listener);
 
        }

        public void Listen(EEventType eventType, ListenerDelegate listener, bool isNetworkMatch = false)
        {
            Listen((int)eventType, listener, isNetworkMatch);
        }

        public void StopListening(int eventType, ListenerDelegate listener)
        {
            Util.Assert(eventType >= 0);
            Util.Assert(!isFiringEvents, "Attempt to stop listening to event while in process of firing events");
            if (listenersByType.Count <= eventType)
            {
                return;
            }

            for (int l = 0; l < listenersByType[eventType].Count; l++)
            {
                if (listenersByType[eventType][l] == listener)
                {
                    // Clearing the slot rather than removing it keeps every other listener at its
                    // index, so a Fire loop over this list neither skips nor repeats one; Fire
                    // ignores null slots.
                    listenersByType[eventType][l] = null;
                }
            }
        }

        public void StopListening(EEventType eventType, ListenerDelegate listener)
        {
            StopListening((int)eventType, listener);
        }

        public void Fire(object sender, EventMessage message, float delay)
        {
            // The coroutine runs on this component, so it ends if the component is destroyed
            // before the delay passes; after the wait the immediate Fire does the delivery.
            StartCoroutine(DelaySend(sender, message, delay));
        }

        IEnumerator DelaySend(object sender, EventMessage message, float delay)
        {
            yield return new WaitForSeconds(delay);
            Fire(sender, message);
        }

        public void Fire(object sender, EventMessage message)
        {
            if (listenersByType == null)
            {
                return;
            }

            // A type no one has listened to on this system has no list, so the message goes
            // nowhere.
            if (message.EventType >= listenersByType.Count)
            {
                return;
            }

            List<ListenerDelegate> listeners = listenersByType[message.EventType];
            if (listeners == null)
            {
                return;
            }

            // Stamps the system that delivered the message; a message fired on several systems
            // keeps the id of the last one.
            message.EventSystemId = LocalId;

            // Count is read on each pass, so a listener added to this type during firing is called
            // in the same pass.
            for (int l = 0; l < listeners.Count; l++)
            {
                ListenerDelegate theListener = listeners[l];
                if (theListener != null)
                {
                    theListener(sender, message);
                }
            }
        }

        public void Fire(object sender, int eventType)
        {
            Fire(sender, new EventMessage(eventType));
        }

        public void Fire(object sender, EEventType eventType)
        {
            Fire(sender, (int)eventType);
        }

        /// <summary>
        /// -1 marks an id set neither in the inspector nor by code; Start registers only ids other
        /// than -1.
        /// </summary>
        [SerializeField]
        private int localId = -1;
        [SerializeField]
        private int remoteId = -1;

        private static EventSystem instance;
        /// <summary>
        /// Statics are shared by every instance and outlive scene loads; entries change only
        /// through the id setters, Start and OnDestroy.
        /// </summary>
        private static Dictionary<int, EventSystem> localEventSystems = new Dictionary<int, EventSystem>();
        private static Dictionary<int, EventSystem> remoteEventSystems = new Dictionary<int, EventSystem>();
        private static int nextLocalId = 0;
        private static int nextRemoteId = 0;
        /// <summary>
        /// The next network order number to hand out; Reset sets it back to 0.
        /// </summary>
        private static int localNetworkOrder = 0;

        // First index is the event type, second is the index of the associated
        // delegate
        private List<List<ListenerDelegate>> listenersByType;

        private bool isFiringEvents;
    }
}
