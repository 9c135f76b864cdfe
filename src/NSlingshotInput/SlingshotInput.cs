/*
 * Runs a drag-to-aim slingshot handle that sits under a shooting block (the cannon), which in turn
 * sits under a grid. A block press resets the cannon's launch speed and angle and records how far
 * the touch was from the handle. Each grid drag then takes the aim angle from the pointer's
 * position relative to the fire origin. It maps the pull-back distance beyond that recorded offset
 * onto the launch speed range, moves and recolours the handle, and redraws the trajectory. On
 * release it sends an AimFireMessage and AIMING_STOP through the cannon's event system, then hides
 * itself, but only when the drag raised the speed above its minimum.
 */
#define DEBUG

using NAimingAngle;
using NAimingLaunchSpeed;
using NBlockCharge;
using NBlockInput;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NGridInput;
using NListeningComponent;
using NProjectileShooter;
using NSelectedBlock;
using NSharedVisualization;
using NTimeline;
using NUtilities;
using UnityEngine;

#pragma warning disable 108

namespace NSlingshotInput
{
    /// <summary>
    /// Slingshot input
    /// </summary>
    class SlingshotInput : ListeningComponent
    {
        #region Public inspector variables

        /// <summary>
        /// Slingshot visual
        /// </summary>
        [SerializeField]
        UISprite launchSpeedLine;

        /// <summary>
        /// Max slingshot extension
        /// </summary>
        [SerializeField]
        float maxSlingshotExtension;

        /// <summary>
        /// Aiming look ahead
        /// </summary>
        [SerializeField]
        float aimingLookAhead;

        /// <summary>
        /// Aiming fade amount
        /// </summary>
        [SerializeField]
        float aimingFadeAmount;

        #endregion //Public inspector variables

        /// <summary>
        /// Launch circle
        /// </summary>
        UISprite launchCircle;

        /// <summary>
        /// Slingshot pixel offset
        /// </summary>
        float slingshotOffset;

        /// <summary>
        /// Slingshot touch location
        /// </summary>
        Vector3 slingshotTouchLocation = Vector3.zero;

        /// <summary>
        /// Did drag.  Used to determine whether it should fire or not
        /// </summary>
        bool didDrag;

        /// <summary>
        /// Colours for the handle and speed line, picked in SetLaunchSpeed by rounded distance: up
        /// to 150 is green, 151 to 275 is yellow, above 275 is red.
        /// </summary>
        Color greenAimer = new Color(0.3f, 1f, 0.3f, 1f);
        Color yellowAimer = new Color(1f, 1f, 0.2f, 1f);
        Color redAimer = new Color(1f, 0.23f, 0.23f, 1f);

        /// <summary>
        /// Read by SlingshotVisualization, which places the line at local x 75 right after creating
        /// this handle.
        /// </summary>
        public UISprite LaunchSpeedLine
        {
            get { return launchSpeedLine; }
        }

        /// <summary>
        /// Set by SlingshotVisualization from ProjectileShooter.FireOrigin, or zero when the block
        /// has no shooter; SetAngle subtracts it so the angle is measured from the fire origin
        /// rather than the cannon's pivot.
        /// </summary>
        Vector3 fireOffset;

        public Vector3 FireOffset
        {
            set { fireOffset = value; }
        }

        /// <summary>
        /// Aims opposite the pull: the pointer offset from the fire origin is negated in x and y,
        /// then measured against the x axis; the new angle is stored on the cannon's AimingAngle
        /// and the trajectory is redrawn.
        /// </summary>
        void SetAngle()
        {
            // Fetched lazily from this handle's own object; SetLaunchSpeed colours it without a
            // null check and relies on Drag calling this method first.
            if (launchCircle == null)
            {
                launchCircle = gameObject.GetComponent<UISprite>();
            }

            GameObject cannon = gameObject.transform.parent.gameObject;
            AimingAngle angle = cannon.GetComponent<AimingAngle>();
            if (!angle)
            {
                return;
            }
            // In the practice level, the angle sprites are shown during aiming; SetLaunchSpeed's
            // no-drag branch and Launch hide them again.
            if (Application.loadedLevelName == "Practice")
            {
                if (angle.angle1Sprite)
                    angle.angle1Sprite.gameObject.SetActive(true);

                if (angle.angle2Sprite)
                    angle.angle2Sprite.gameObject.SetActive(true);
            }
            Vector3 point = Util.GetMousePositionOnTransform(cannon.transform) - fireOffset;
            point.x = -point.x;
            point.y = -point.y;
            Vector3 xAxis = Vector3.right;
            // Copies the point's depth into the reference axis so both vectors share the same z.
            xAxis.z = point.z;

            // Vector3.Angle is unsigned (0 to 180), so the sign comes from y: pointer at
            // (-100,-100) gives point (100,100) and +45, pointer at (-100,100) gives (100,-100)
            // and -45.
            float aimAngle = Vector3.Angle(xAxis, point);
            if (point.y < 0)
            {
                aimAngle = -aimAngle;
            }
            angle.Angle = aimAngle;

            SetTrajectory();
        }

        /// <summary>
        /// Turns the pointer's distance, minus the press offset, into a launch speed along the
        /// pull-back direction, then updates the handle position, colour, speed line and block
        /// visualization state to match.
        /// </summary>
        void SetLaunchSpeed()
        {
            AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
            if (!launchSpeed)
            {
                return;
            }

            AimingAngle aimingAngle = gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();
            if (!aimingAngle)
            {
                return;
            }

            float angle = aimingAngle.Angle;
            // Rotating by angle+180 gives the unit pull-back direction; angle 0 yields (-1,0,0).
            Quaternion rotation = Quaternion.AngleAxis(angle + 180, Vector3.forward);

            Vector3 inverseAngleVector = rotation * Vector3.right;
            Vector3 slingshotPosition = Util.GetMousePositionOnTransform(gameObject.transform.parent);
            // A pointer on the aiming side of the cannon, where its dot with the pull-back
            // direction is negative, counts as no pull at all.
            bool isBehindPhone = Vector3.Dot(inverseAngleVector, slingshotPosition) < 0;
            if (isBehindPhone)
            {
                slingshotPosition = Vector3.zero;
            }

            // Reads the speed stored before this call updates it at the assignment below, so
            // didDrag reflects the previous drag step; right after a press it is false because the
            // press reset the speed to its minimum.
            if (launchSpeed.LaunchSpeed > launchSpeed.MinLaunchSpeed)
                this.didDrag = true;
            else
                this.didDrag = false;

            // Only the pointer's distance is kept and laid along the pull-back direction, so the
            // handle always stays on the aim line.
            slingshotPosition = inverseAngleVector * slingshotPosition.magnitude;
            // The press distance counts as zero pull: pressing 40 units from the handle and
            // pulling to 140 along the line gives an extension of 100.
            Vector3 slingshotLocation = slingshotPosition - inverseAngleVector * slingshotOffset;
            bool dragTooSmall = Vector3.Dot(slingshotLocation, inverseAngleVector) < 0;

            // Pulling less than the press offset would put the handle on the aiming side; it is
            // pinned to the cannon origin instead, giving zero extension and the minimum speed.
            if (dragTooSmall)
            {
                slingshotPosition = Vector3.zero + inverseAngleVector * slingshotOffset;
                slingshotLocation = Vector3.zero;
            }
            float slingshotExtension = slingshotLocation.magnitude;

            // Util.ConvertNumberRange converts distance to launch speed
            float newLaunchSpeed = Util.ConvertNumberRange(slingshotExtension, 0f, maxSlingshotExtension,
                                                           launchSpeed.MinLaunchSpeed, launchSpeed.MaxLaunchSpeed);

            launchSpeed.LaunchSpeed = newLaunchSpeed;
            // Verify the launch speed did not change.
            if (launchSpeed.LaunchSpeed != newLaunchSpeed)
            {
                // When the stored speed differs from the value just assigned, the extension is
                // mapped back from the stored speed and the handle is shortened along the same
                // direction, so its position matches the speed that will actually be fired.
                slingshotExtension = Util.ConvertNumberRange(launchSpeed.LaunchSpeed, launchSpeed.MinLaunchSpeed,
                                                         launchSpeed.MaxLaunchSpeed, 0,
                                                         maxSlingshotExtension);
                slingshotLocation = slingshotLocation.normalized * slingshotExtension;
            }

            // Keeps the handle one unit further toward negative z than the computed point; with a
            // zero-depth point this matches the -1 depth of projectileLoc, so the distance below
            // is purely planar.
            slingshotLocation.z = slingshotLocation.z - 1;
            gameObject.transform.localPosition = slingshotLocation;
            // Dragon's fire and ballista blocks shift the measured launch point left by 110 and 85
            // units before the line length is taken; other block types use 0.
            float bulletOffset = 0f;
            if (transform.parent.GetComponent<GridBlock>().BlockType == EBlockType.DRAGONS_FIRE)
            {
                bulletOffset = 110f;
            }
            else if (transform.parent.GetComponent<GridBlock>().BlockType == EBlockType.BALLISTA)
            {
                bulletOffset = 85f;
            }
            else
            {
                bulletOffset = 0f;
            }
            Vector3 launchLoc = new Vector3(slingshotLocation.x - bulletOffset, slingshotLocation.y, slingshotLocation.z);
            Vector3 projectileLoc = -Vector3.forward;
            // Drives both colour and speed line width. A handle at (-200,0,-1) on a ballista gives
            // launchLoc (-285,0,-1), distance 285 and red; on other blocks it gives distance 200
            // and yellow.
            int currentDistance = Mathf.RoundToInt(Vector3.Distance(launchLoc, projectileLoc));
            Vector3 linePointToCannon = projectileLoc - launchLoc;

            // green color
            if (currentDistance <= 150)
            {
                // Colours are written only on a change, and the circle and line are always set
                // together.
                if (launchCircle.color != greenAimer)
                {
                    launchCircle.color = greenAimer;
                    launchSpeedLine.color = greenAimer;
                }
            }
            // yellow color
            else if (currentDistance > 150 && currentDistance <= 275)
            {
                if (launchCircle.color != yellowAimer)
                {
                    launchCircle.color = yellowAimer;
                    launchSpeedLine.color = yellowAimer;
                }
            }
            // red color
            else if (currentDistance > 275)
            {
                if (launchCircle.color != redAimer)
                {
                    launchCircle.color = redAimer;
                    launchSpeedLine.color = redAimer;
                }
            }

            if ((CameraFollow.isVisible == true))
            {
                CameraFollow.isVisible = false;
            }
            // The line is drawn only when the handle lies left of the cannon point; a positive x
            // keeps the Atan division below from dividing by zero and within its -90 to 90 degree
            // range.
            if (didDrag && linePointToCannon.x > 0)
            {
                BlockVisualization attackBlock = gameObject.transform.parent.gameObject.GetComponent<SharedVisualization>().Visualization.GetComponent<BlockVisualization>();
                // The IsLoading check starts the loading state once per pull instead of restarting
                // it on every drag step.
                if (attackBlock && !attackBlock.IsLoading)
                {
                    attackBlock.Loading();
                }
                launchSpeedLine.gameObject.SetActive(true);
                launchSpeedLine.width = currentDistance;
                // For linePointToCannon (100,100), atan(1) gives a 45 degree rotation of the
                // line's parent.
                float tempLaunchAngle = Mathf.Atan(linePointToCannon.y / linePointToCannon.x);
                launchSpeedLine.transform.parent.transform.localRotation = Quaternion.AngleAxis(tempLaunchAngle * Mathf.Rad2Deg, Vector3.forward);
            }
            else
            {
                BlockVisualization attackBlock = gameObject.transform.parent.gameObject.GetComponent<SharedVisualization>().Visualization.GetComponent<BlockVisualization>();
                // Without a real pull, the block returns to idle and the speed line and angle
                // sprites are hidden.
                if (attackBlock && !attackBlock.IsIdling)
                {
                    attackBlock.Idle();
                }
                launchSpeedLine.gameObject.SetActive(false);
                if (aimingAngle.angle1Sprite)
                    aimingAngle.angle1Sprite.gameObject.SetActive(false);

                if (aimingAngle.angle2Sprite)
                    aimingAngle.angle2Sprite.gameObject.SetActive(false);
            }
            SetTrajectory();
        }

        /// <summary>
        /// Redraws the preview only when the cannon has all four components, using the velocity
        /// built from the current angle and speed, the shooter's acceleration, and the inspector
        /// look-ahead and fade values.
        /// </summary>
        void SetTrajectory()
        {
            GameObject cannon = gameObject.transform.parent.gameObject;
            var trajectory = cannon.GetComponent<NTrajectoryVisualization.TrajectoryVisualization>();
            var aimingAngle = cannon.GetComponent<AimingAngle>();
            var aimingLaunchSpeed = cannon.GetComponent<AimingLaunchSpeed>();
            var block = cannon.GetComponent<ProjectileShooter>();

            if (trajectory && aimingAngle && aimingLaunchSpeed && block)
            {
                trajectory.Set(Util.AngleMagnitudeToVector(aimingAngle.Angle, aimingLaunchSpeed.LaunchSpeed),
                    block.Acceleration, aimingLookAhead, aimingFadeAmount);
                trajectory.Show();
            }
        }

        /// <summary>
        /// Starts a new aim unless the block is cooling down or the grid has a block selected. It
        /// hides the line, recentres the handle, and resets speed to minimum and angle to 0. The
        /// message must be a BlockPressMessage, or the cast throws.
        /// </summary>
        void OnBlockPress(object sender, EventMessage message)
        {
            BlockCharge blockCharge = transform.parent.GetComponent<BlockCharge>();
            if (blockCharge && blockCharge.Cooldown > 0)
            {
                return;
            }
            SelectedBlock selectedBlock = transform.parent.parent.GetComponent<SelectedBlock>();
            if (selectedBlock && selectedBlock.Block)
            {
                return;
            }

            BlockPressMessage blockPressMessage = (BlockPressMessage)message;
            AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
            if (!launchSpeed)
            {
                return;
            }

            AimingAngle angle = gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();
            if (!angle)
            {
                return;
            }

            // Resets to Unity's pure green, which differs from greenAimer, so the first drag step
            // always rewrites the colour.
            if (launchCircle != null && launchSpeedLine != null && launchCircle.color != Color.green)
            {
                launchCircle.color = Color.green;
                launchSpeedLine.color = Color.green;
            }

            didDrag = false;
            launchSpeedLine.gameObject.SetActive(false);
            gameObject.transform.localPosition = Vector3.zero;
            launchSpeedLine.width = 0;
            launchSpeed.LaunchSpeed = launchSpeed.MinLaunchSpeed;
            angle.Angle = 0;

            // Uses the location carried by the message when there is one, otherwise the pointer
            // position on this handle's transform.
            if (blockPressMessage.IsPressLocationSpecified)
            {
                slingshotTouchLocation = blockPressMessage.PressLocation;
            }
            else
            {
                slingshotTouchLocation = Util.GetMousePositionOnTransform(gameObject.transform);
            }

            // Pressing at (30,40) from the handle gives an offset of 50, so the first 50 units of
            // pull add no speed.
            slingshotOffset = slingshotTouchLocation.magnitude;
        }

        void OnBlockDrag(object sender, EventMessage message)
        {
            Drag();
        }

        /// <summary>
        /// Drag messages sent to the handle object itself take the same path as grid drags.
        /// </summary>
        void OnDrag()
        {
            Drag();
        }

        /// <summary>
        /// SetAngle must run first: it initialises launchCircle and stores the angle that
        /// SetLaunchSpeed reads.
        /// </summary>
        void Drag()
        {
            SetAngle();
            SetLaunchSpeed();
        }

        /// <summary>
        /// Fires the current angle and speed only after a real pull, marked with the current time
        /// and a time 0.7 later; it also hides the angle sprites and deactivates the handle, which
        /// ends input until it is reactivated.
        /// </summary>
        void Launch()
        {
            AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
            if (!launchSpeed)
            {
                return;
            }

            AimingAngle calcAngle = gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();

            if (!calcAngle)
            {
                return;
            }

            ProjectileShooter shooter = gameObject.transform.parent.gameObject.GetComponent<ProjectileShooter>();
            if (shooter == null)
            {
                return;
            }

            if (!didDrag)
            {
                return;
            }

            if (calcAngle.angle1Sprite)
                calcAngle.angle1Sprite.gameObject.SetActive(false);

            if (calcAngle.angle2Sprite)
                calcAngle.angle2Sprite.gameObject.SetActive(false);

            EventSystem eventSystem = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            AimFireMessage messageData = new AimFireMessage(calcAngle.Angle, launchSpeed.LaunchSpeed,
                                                            Timeline.Instance.CurrentTime + 0.7f, Timeline.Instance.CurrentTime);
            if (eventSystem)
            {
                eventSystem.Fire(this.gameObject, messageData);
                eventSystem.Fire(gameObject.transform.parent.gameObject, EEventType.AIMING_STOP);
            }

            // The handle is deactivated even when the cannon has no event system and nothing was
            // sent.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Like Launch, but fires a caller-given angle and speed instead of the stored ones; it is
        /// still gated on didDrag and leaves the angle sprites as they are.
        /// </summary>
        public void LaunchLocal(float angle, float pow)
        {
            AimingLaunchSpeed launchSpeed = gameObject.transform.parent.gameObject.GetComponent<AimingLaunchSpeed>();
            if (!launchSpeed)
            {
                return;
            }

            AimingAngle calcAngle = gameObject.transform.parent.gameObject.GetComponent<AimingAngle>();

            if (!calcAngle)
            {
                return;
            }

            ProjectileShooter shooter = gameObject.transform.parent.gameObject.GetComponent<ProjectileShooter>();
            if (shooter == null)
            {
                return;
            }

            if (!didDrag)
            {
                return;
            }

            EventSystem eventSystem = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            AimFireMessage messageData = new AimFireMessage(angle, pow,
                                                            Timeline.Instance.CurrentTime + 0.7f, Timeline.Instance.CurrentTime);
            if (eventSystem)
            {
                eventSystem.Fire(this.gameObject, messageData);
                eventSystem.Fire(gameObject.transform.parent.gameObject, EEventType.AIMING_STOP);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Any press or release hides the speed line; only a release launches, and not while a grid
        /// block is selected.
        /// </summary>
        void OnPress(bool isPressed)
        {
            launchSpeedLine.gameObject.SetActive(false);
            if (!isPressed)
            {
                SelectedBlock selectedBlock = transform.parent.parent.GetComponent<SelectedBlock>();
                if (selectedBlock && selectedBlock.Block)
                {
                    return;
                }
                Launch();
            }
        }

        /// <summary>
        /// GRID_PRESS arrives for both press and release; only a release (IsPressed false)
        /// launches. The message must be a GridPressMessage.
        /// </summary>
        void OnBlockRelease(object sender, EventMessage message)
        {
            GridPressMessage gridPressMessage = (GridPressMessage)message;
            if (gridPressMessage.IsPressed)
            {
                return;
            }

            SelectedBlock selectedBlock = transform.parent.parent.GetComponent<SelectedBlock>();
            if (selectedBlock && selectedBlock.Block)
            {
                return;
            }
            Launch();
        }

        /// <summary>
        /// Block presses come from the cannon's event system, while drags and press/release come
        /// from the grid's (the cannon's parent); StopListening removes exactly these handlers.
        /// </summary>
        protected override void Listen()
        {
            EventSystem blockEventSystem = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            if (blockEventSystem)
            {
                blockEventSystem.Listen(EEventType.BLOCK_PRESS, OnBlockPress);
            }

            EventSystem gridEventSystem = gameObject.transform.parent.parent.gameObject.GetComponent<EventSystem>();
            if (gridEventSystem)
            {

                gridEventSystem.Listen(EEventType.GRID_DRAG, OnBlockDrag);
                gridEventSystem.Listen(EEventType.GRID_HOLD_DRAG, OnBlockDrag);
                gridEventSystem.Listen(EEventType.GRID_PRESS, OnBlockRelease);
            }
        }

        protected override void StopListening()
        {
            EventSystem blockEventSystem = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            if (blockEventSystem)
            {
                blockEventSystem.StopListening(EEventType.BLOCK_PRESS, OnBlockPress);
            }

            EventSystem gridEventSystem = gameObject.transform.parent.parent.gameObject.GetComponent<EventSystem>();
            if (gridEventSystem)
            {

                gridEventSystem.StopListening(EEventType.GRID_DRAG, OnBlockDrag);
                gridEventSystem.StopListening(EEventType.GRID_HOLD_DRAG, OnBlockDrag);
                gridEventSystem.StopListening(EEventType.GRID_PRESS, OnBlockRelease);
            }
        }
    }
}
