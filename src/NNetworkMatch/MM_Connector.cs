using UnityEngine;
using NEventSystem;

namespace NNetworkMatch {
    /// <summary>
    /// Base for the matchmaking connectors. Subclasses call FlushMessages while joining or leaving
    /// a session.
    /// </summary>
    public class MM_Connector : MonoBehaviour
    {

        /// <summary>
        /// Does nothing here, so any call to it has no effect unless a subclass hides it.
        /// </summary>
        public void FlushMessages() {
            //our connection doesnt care about messages
        }
    }
}
