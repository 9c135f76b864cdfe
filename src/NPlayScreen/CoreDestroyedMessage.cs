/*
 * Event message of type CORE_DESTROYED carrying whether the game was won; the flag is fixed at
 * construction and read-only.
 */
using System;
using NEventSystem;

namespace NPlayScreen
{
    [Serializable]
    public class CoreDestroyedMessage : EventMessage
    {
        private bool isVictory;

        public CoreDestroyedMessage(bool isVictory)
            : base(EEventType.CORE_DESTROYED, false)
        {
            this.isVictory = isVictory;
        }

        public bool IsVictory
        {
            get { return isVictory; }
        }
    }
}
