using NGridBlocks;
using NEventSystem;
using NListeningComponent;
using NGridBuilding;
using NGridInput;
using NSelectedBlock;
using NTimeline;
using NUtilities;
using UnityEngine;

namespace NTargetingInput
{
    /// <summary>
    /// Firing target message
    /// </summary>
    [System.Serializable]
    class TargetFireMessage : EventMessage
    {
        /// <summary>
        /// Target position
        /// </summary>
        float posX;
        /// <summary>
        /// Target position
        /// </summary>
        float posY;
        /// <summary>
        /// Execution time
        /// </summary>
        float time;

        /// <summary>
        /// Time before execution, kept apart from the execution time.
        /// </summary>
        float prepareTime;

        bool isTargetingLocalBuilding;

        /// <summary>
        /// Constructor only used for local messages.
        /// </summary>
        public TargetFireMessage(Vector3 targetPosition, float time, float prepareTime, bool isTargetingLocalBuilding) :
            base(EEventType.TARGET_FIRE, false)
        {
            posX = targetPosition.x;
            posY = targetPosition.y;
            this.time = time;
            this.prepareTime = prepareTime;
            this.isTargetingLocalBuilding = isTargetingLocalBuilding;
        }

        /// <summary>
        /// Target position
        /// </summary>
        public Vector3 TargetPosition
        {
            get { return new Vector3(posX, posY, 0); }
        }

        /// <summary>
        /// Execution time
        /// </summary>
        public float Time
        {
            get { return time; }
        }

        public float PrepareTime
        {
            get { return prepareTime; }
        }

        public bool IsTargetingLocalBuilding
        {
            // The flag is stored from the sender's side. On a remote copy it flips, because the
            // sender's local building is the receiver's opposing one.
            get { return Remote ? !isTargetingLocalBuilding : isTargetingLocalBuilding; }
        }
    }
}
