/*
 * Attaches a slingshot handle to a shooting block and switches it on and off. Start creates the
 * handle as a child, passes it the block's fire origin and places its speed line. A press on this
 * block outside build levels activates the handle and announces AIMING_START on both the grid's
 * and the block's event systems. A grid press on any other cell or an empty cell announces
 * AIMING_STOP and deactivates the handle one frame later.
 */
using NorraRel;
using NAimingAngle;
using NBlockCharge;
using NBlockInput;
using NCameraZToScale;
using NEventSystem;
using NGridInput;
using NListeningComponent;
using NProjectileShooter;
using NSelectedBlock;
using NSlingshotInput;
using NUtilities;
using UnityEngine;
using System.Collections;

#pragma warning disable 108

namespace NSlingshotVisualization
{
    /// <summary>
    /// Slingshot visualization Mono
    /// </summary>
    class SlingshotVisualization : ListeningComponent
    {
        #region Public inspector variables

        /// <summary>
        /// Slingshot visualization
        /// </summary>
        [SerializeField]
        GameObject slingshotPrefab;

        #endregion //Public inspector variables

        /// <summary>
        /// Slingshot visualization
        /// </summary>
        GameObject slingshot;

        /// <summary>
        /// Event system shortcut
        /// </summary>
        EventSystem buildingEventSystem;

        /// <summary>
        /// Skipped in any level whose name contains "Build" and while the block is cooling down.
        /// While a grid block is selected, the whole check is retried every 0.1 s until the
        /// selection clears.
        /// </summary>
        void OnBlockPress(object sender, EventMessage message)
        {
            if (Application.loadedLevelName.Contains("Build"))
            {
                return;
            }
            BlockCharge blockCharge = GetComponent<BlockCharge>();
            if (blockCharge && blockCharge.Cooldown > 0)
            {
                return;
            }

            SelectedBlock selectedBlock = transform.parent.GetComponent<SelectedBlock>();
            if (selectedBlock && selectedBlock.Block)
            {
                StartCoroutine(DelaySelect(sender, message));
                return;
            }

            // The handle exists only once Start has run.
            if (slingshot == null)
            {
                return;
            }

            BlockPressMessage blockPressMessage = (BlockPressMessage)message;
            // The handle is rescaled before being shown, when it has a CameraZToScale.
            CameraZToScale cameraZToScale = slingshot.GetComponent<CameraZToScale>();
            if (cameraZToScale)
            {
                cameraZToScale.Scale();
            }

            slingshot.SetActive(true);
            buildingEventSystem.Fire(gameObject, EEventType.AIMING_START);
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(gameObject, EEventType.AIMING_START);
            }

            // Finishes the tutorial step only when the play step is not yet marked done, the
            // finished flag is 1, the level is the practice level and this block sits at local
            // (0,0).
            if (PlayerPrefs.GetInt("TutorialPlayStepDone",0) != 1)
            {
                if (transform.localPosition.x == 0f)
                {
                    if (transform.localPosition.y == 0f && Application.loadedLevelName == "Practice" && PlayerPrefs.GetInt("TutorialPlayStepFinished",0) == 1)
                    {                    
                        BBPopUpManager.Instance.HidePopup(true);
                        StartCoroutine(TutorialManager.Instance.DelayedDone(0.5f));
                    }
                }
            }
        }

        /// <summary>
        /// Re-runs OnBlockPress after 0.1 s with the same sender and message.
        /// </summary>
        private IEnumerator DelaySelect(object sender, EventMessage message)
        {
            yield return new WaitForSeconds(.1f);
            OnBlockPress(sender, message);
        }

        /// <summary>
        /// Looks up the block at the start cell of the grid selection; if there is none, or it is a
        /// different block, this slingshot turns off.
        /// </summary>
        void OnAnyBlockPress(object sender, EventMessage message)
        {
            GridPressMessage gridPressMessage = (GridPressMessage)message;
            NGridBuilding.GridBuilding grid = transform.parent.gameObject.GetComponent<NGridBuilding.GridBuilding>();
            NGridBlocks.GridBlock block = grid.GetBlock(gridPressMessage.Selection.Start.X,
                                              gridPressMessage.Selection.Start.Y);
            if (block == null || block.gameObject != gameObject)
            {
                TurnOff();
            }
        }

        /// <summary>
        /// buildingEventSystem is assigned before base.Start(), and Listen only registers the grid
        /// handler if that field is already set.
        /// </summary>
        protected override void Start()
        {
            buildingEventSystem = transform.parent.gameObject.GetComponent<EventSystem>();
            Util.Assert(buildingEventSystem, string.Empty);

            base.Start();
            Util.Assert(slingshotPrefab, string.Empty);
            // The handle is a fresh instance of the prefab parented to this block through NGUI.
            slingshot = NGUITools.AddChild(gameObject, slingshotPrefab);

            ProjectileShooter pShooter = GetComponent<ProjectileShooter>();
            Vector3 fireOffset;
            if (pShooter == null)
            {
                fireOffset = Vector3.zero;
            }
            else
            {
                fireOffset = pShooter.FireOrigin;
            }
            SlingshotInput slingshotInput = slingshot.GetComponent<SlingshotInput>();
            if (slingshotInput != null && slingshotInput.LaunchSpeedLine != null)
            {
                // The speed line is offset 75 units along local x, and the fire offset is passed
                // on only if the handle has a SlingshotInput and a line.
                slingshotInput.LaunchSpeedLine.transform.localPosition = new Vector3(75, 0, 0);
                slingshotInput.FireOffset = fireOffset;
            }
            Vector3 slingshotPos = slingshot.transform.localPosition;
            // Places the handle root one unit toward negative z in the block's local space.
            slingshotPos.z = -1;
            slingshot.transform.localPosition = slingshotPos;
        }

        protected override void Listen()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Listen(EEventType.BLOCK_PRESS, OnBlockPress);
            }
            if (buildingEventSystem)
            {
                buildingEventSystem.Listen(EEventType.GRID_PRESS, OnAnyBlockPress);
            }
        }

        protected override void StopListening()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.StopListening(EEventType.BLOCK_PRESS, OnBlockPress);
            }
            if (buildingEventSystem)
            {
                buildingEventSystem.StopListening(EEventType.GRID_PRESS, OnAnyBlockPress);
            }
        }

        /// <summary>
        /// Turn off this slingshot.
        /// </summary>
        public void TurnOff()
        {
            // AIMING_STOP is sent right away, while the handle itself is deactivated on the next
            // frame by TurnOffSlingshot.
            StartCoroutine("TurnOffSlingshot");
            buildingEventSystem.Fire(gameObject, EEventType.AIMING_STOP);
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(gameObject, EEventType.AIMING_STOP);
            }
        }

        /// <summary>
        /// Turn off slingshot.
        /// </summary>
        public IEnumerator TurnOffSlingshot()
        {
            // Yielding null waits one frame before the handle is deactivated.
            yield return null;
            slingshot.SetActive(false);
        }
    }
}
