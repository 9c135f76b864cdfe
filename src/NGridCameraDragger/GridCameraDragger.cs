/*
 * Forwards grid press and drag events from the EventSystem on the same GameObject to a
 * CameraDragHandler. A grid press starts a camera drag and each grid drag moves it. Between
 * AIMING_START and AIMING_STOP both are ignored, so aiming does not pan the camera. Listen
 * subscribes all four handlers and StopListening removes the same four.
 */
using UnityEngine;

using NListeningComponent;
using NUtilities;
using NEventSystem;
using NCameraDragHandler;

namespace NGridCameraDragger
{
    public class GridCameraDragger : ListeningComponent
    {
        /// <summary>
        /// Comes from the inspector or the write-only CameraDrag property; while it is null,
        /// presses and drags do nothing.
        /// </summary>
        [SerializeField] CameraDragHandler cameraDrag;

        /// <summary>
        /// Set by AimStart and cleared by AimStop; Drag and DragStart check it before touching the
        /// camera.
        /// </summary>
        bool isAiming = false;

        public CameraDragHandler CameraDrag
        {
            set { cameraDrag = value; }
        }

        private void Drag(object sender, EventMessage message)
        {
            if (!isAiming)
            {
                if (cameraDrag)
                {
                    cameraDrag.DragCamera();
                }
            }
        }

        /// <summary>
        /// Runs on every GRID_PRESS, whatever the message's pressed state, so both a press and a
        /// release call DragCameraStart.
        /// </summary>
        private void DragStart(object sender, EventMessage message)
        {
            if (!isAiming)
            {
                if (cameraDrag)
                {
                    cameraDrag.DragCameraStart();
                }
            }
        }

        private void AimStart(object sender, EventMessage message)
        {
            isAiming = true;
        }

        private void AimStop(object sender, EventMessage message)
        {
            isAiming = false;
        }

        protected override void Listen()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Listen(EEventType.GRID_DRAG, Drag);
                eventSystem.Listen(EEventType.GRID_PRESS, DragStart);
                eventSystem.Listen(EEventType.AIMING_START, AimStart);
                eventSystem.Listen(EEventType.AIMING_STOP, AimStop);
            }
        }

        protected override void StopListening()
		{
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.StopListening(EEventType.GRID_DRAG, Drag);
                eventSystem.StopListening(EEventType.GRID_PRESS, DragStart);
                eventSystem.StopListening(EEventType.AIMING_START, AimStart);
                eventSystem.StopListening(EEventType.AIMING_STOP, AimStop);
            }
		}
    }
}
