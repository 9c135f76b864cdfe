/*
 * Carries a build's duration through the event system as a BUILD_END message whose detail list
 * holds that time as text.
 */
using NEventSystem;

namespace NBuildScreen
{
    class BuildEndMessage : EventMessage
    {
        private int buildTime;

        public BuildEndMessage(int buildTime) : base((int)EEventType.BUILD_END, false)
        {
            this.buildTime = buildTime;
        }

        public override string ToString()
        {
            return "Build time";
        }

        /// <summary>
        /// A buildTime of 42 yields the one-element array "42".
        /// </summary>
        public override string[] GetDetails()
        {
            return new string[] { string.Format("{0}", buildTime)};
        }
    }
}
