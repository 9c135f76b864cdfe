/*
 * Moves a projectile along a path computed from its initial position, initial velocity, constant
 * acceleration and elapsed time. Its local position is rewritten whenever any of these changes, or
 * on each frame while it runs. Before firing, it follows aiming-angle and launch-speed events from
 * its parent's EventSystem; the fire event from the grandparent's EventSystem starts the flight.
 * Once elapsed time reaches the expiry, the object is destroyed. OnHit plays a sound and pooled
 * particle effects only while the timeline is not in the past, and plays the effects at most once
 * per firing.
 */
using UnityEngine;
using NEventSystem;
using NAimingAngle;
using NAimingLaunchSpeed;
using NListeningComponent;
using PathologicalGames;
using System.Collections.Generic;

namespace NProjectile
{
    public class Projectile : ListeningComponent
    {
        [SerializeField]
        [HideInInspector]
        private Vector3 initialPosition;

        [SerializeField]
        [HideInInspector]
        private Vector3 initialVelocity = new Vector3(0,0,0);

        [HideInInspector]
        [SerializeField]
        private Vector3 acceleration = new Vector3(0,0,0);

        /// <summary>
        /// Seconds of flight; when set through Time, the position jumps to that point on the path.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private float time = 0;

        [SerializeField]
        private bool isRunning = false;

        [SerializeField]
        private float expiry = 10.0f;

        [SerializeField]
        private CSSoundManager.Sounds hitSound = new CSSoundManager.Sounds();

        [SerializeField]
        public List<ParticleSystem> hitEffect;

        /// <summary>
        /// Set once hit effects have played and reset by OnFire, so effects spawn at most once per
        /// firing.
        /// </summary>
        public bool isDone = false;

        /// <summary>
        /// This setter and the ones for velocity, acceleration and time recompute the position only
        /// when the value actually changes.
        /// </summary>
        public Vector3 InitialPosition
        {
            get
            {
                return initialPosition;
            }
            set
            {
                if (initialPosition != value)
                {
                    initialPosition = value;
                    UpdatePosition();
                }
            }
        }

        public Vector3 InitialVelocity
        {
            get
            {
                return initialVelocity;
            }
            set
            {
                if (initialVelocity != value)
                {
                    initialVelocity = value;
                    UpdatePosition();
                }
            }
        }

        public Vector3 Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                if (acceleration != value)
                {
                    acceleration = value;
                    UpdatePosition();
                }
            }
        }

        public float Time
        {
            get
            {
                return time;
            }
            set
            {
                if (time != value)
                {
                    time = value;
                    UpdatePosition();
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                isRunning = value;
            }
        }

        public float Expiry
        {
            get
            {
                return expiry;
            }
        }

        /// <summary>
        /// Requires a parent and a grandparent that both carry an EventSystem, or nothing is
        /// registered. Firing comes from the grandparent; aiming and speed changes come from the
        /// parent.
        /// </summary>
        protected override void Listen()
        {
            if (!gameObject.transform.parent || !gameObject.transform.parent.parent)
            {
                return;
            }
            EventSystem eventSystem1 = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            if (!eventSystem1)
            {
                return;
            }
            EventSystem eventSystem2 = gameObject.transform.parent.parent.gameObject.GetComponent<EventSystem>();
            if (!eventSystem2)
            {
                return;
            }
            eventSystem2.Listen(EEventType.FIRE_PROJECTILES, new ListenerDelegate(this.OnFire), false);
            eventSystem1.Listen(EEventType.AIMING_ANGLE_CHANGED, new ListenerDelegate(this.OnAngleChange), false);
            eventSystem1.Listen(EEventType.LAUNCH_SPEED_CHANGED, new ListenerDelegate(this.OnLaunchSpeedChange), false);
        }

        /// <summary>
        /// Mirrors Listen with fresh delegates for the same methods and returns early in the same
        /// cases, so a projectile moved out of that hierarchy does not unregister here.
        /// </summary>
        protected override void StopListening()
        {
            if (!gameObject.transform.parent || !gameObject.transform.parent.parent)
            {
                return;
            }
            EventSystem eventSystem1 = gameObject.transform.parent.gameObject.GetComponent<EventSystem>();
            if (!eventSystem1)
            {
                return;
            }
            EventSystem eventSystem2 = gameObject.transform.parent.parent.gameObject.GetComponent<EventSystem>();
            if (!eventSystem2)
            {
                return;
            }
            eventSystem2.StopListening(EEventType.FIRE_PROJECTILES, new ListenerDelegate(this.OnFire));
            eventSystem1.StopListening(EEventType.AIMING_ANGLE_CHANGED, new ListenerDelegate(this.OnAngleChange));
            eventSystem1.StopListening(EEventType.LAUNCH_SPEED_CHANGED, new ListenerDelegate(this.OnLaunchSpeedChange));
        }

        /// <summary>
        /// Starts the flight from the current time value; time is not reset here.
        /// </summary>
        void OnFire(object sender, EventMessage message)
        {
            this.isRunning = true;
            isDone = false;
        }

        void UpdatePosition()
        {
            gameObject.transform.localPosition = NUtilities.Util.GetTrajectoryPosition(
                initialPosition,
                initialVelocity,
                acceleration,
                time);
        }

        /// <summary>
        /// Expiry is checked before time advances, so the object lives through the frame in which
        /// time first reaches or passes it. Example: expiry 10, time 9.99 and deltaTime 0.02 give
        /// 10.01, and the next frame destroys it.
        /// </summary>
        void Update()
        {
            if (isRunning)
            {
                if (time >= expiry)
                {
                    Object.Destroy(this.gameObject);
                    return;
                }

                time += UnityEngine.Time.deltaTime;
                UpdatePosition();
            }
        }

        protected override void Start()
        {
            base.Start();

            // Writes the field, not the property, so the position is not recomputed here; the
            // starting local position becomes the launch point.
            initialPosition = this.gameObject.transform.localPosition;
        }
        
        /// <summary>
        /// Ignored once running. Rotates the x axis by msg.Angle degrees about z and keeps the
        /// current speed, so angle 90 with speed 5 gives velocity (0, 5, 0). A zero velocity stays
        /// zero. The field is written directly, so the shown position changes only at the next
        /// recompute.
        /// </summary>
        void OnAngleChange(object sender, EventMessage message)
        {
            if (isRunning)
            {
                return;
            }
            AimingAngleMessage msg = (AimingAngleMessage) message;
            Vector3 u = Quaternion.AngleAxis(msg.Angle, UnityEngine.Vector3.forward) * Vector3.right;
            initialVelocity = u * initialVelocity.magnitude;
        }

        /// <summary>
        /// Keeps the current direction and replaces the speed; a zero velocity has no direction and
        /// stays zero.
        /// </summary>
        void OnLaunchSpeedChange(object sender, EventMessage message)
        {
            if (isRunning)
            {
                return;
            }
            LaunchSpeedMessage msg = (LaunchSpeedMessage)message;

            initialVelocity = initialVelocity.normalized * msg.LaunchSpeed;
        }

        /// <summary>
        /// Casts four 2D rays of length 1.75 from pos (down, up, left and right) and reports
        /// whether any of them hit a collider.
        /// </summary>
        public bool CheckAreaForCollisions(Vector3 pos)
        {
            float rayLength = 1.75f;
            var hit = Physics2D.Raycast(pos, -Vector2.up, rayLength);
            var hit2 = Physics2D.Raycast(pos, Vector2.up, rayLength);
            var hit3 = Physics2D.Raycast(pos, -Vector2.right, rayLength);
            var hit4 = Physics2D.Raycast(pos, Vector2.right, rayLength);
            
            if(hit || hit2 || hit3 || hit4)
            {
                return true;
            }
            return false;
        }
        public void OnHit()
        {

            // While the timeline is in the past, nothing plays and only a log line is written.
            if (!NTimeline.Timeline.Instance.InPast)
            {
                // The sound does not depend on isDone and plays on every call.
                if (hitSound != CSSoundManager.Sounds.NONE)
                {
                    CSSoundManager.Instance.playSound(hitSound, 0.0f, true);
                }
                if (hitEffect.Count > 0 && !isDone)
                {

                    foreach (ParticleSystem system in hitEffect)
                    {
                        if (system == null)
                            continue;

                        Transform spawn = null;

                        try
                        {
                            // Spawns by the prefab's name first; if that throws, the prefab
                            // transform itself is spawned instead.
                            spawn = PoolManager.Pools["FX"].Spawn(system.transform.name);

                        }
                        catch
                        {
                            spawn = PoolManager.Pools["FX"].Spawn(system.transform);
                        }


                        var hitParticles = spawn.GetComponent<ParticleSystem>();
                        // The point 10 units along negative z in this projectile's space,
                        // converted to world coordinates, becomes the particle's local position.
                        Vector3 PoofPos= gameObject.transform.TransformPoint(new Vector3(0.0f, 0.0f, -10.0f));
                        hitParticles.gameObject.transform.localPosition = PoofPos;
                        hitParticles.renderer.sortingLayerName = "foreground"; 
                        hitParticles.renderer.sortingOrder = 2;
                        // Calling Stop before Play restarts a pooled system that may still be
                        // playing from an earlier spawn.
                        hitParticles.Stop ();
                        hitParticles.Play();
                    }
                    // Set only when at least one effect is listed; with an empty list, effects
                    // never block and isDone stays false.
                    isDone = true;
                    
                }
            }
            else
            {
                NUtilities.Util.Log("Not playing sound because timeline is in past", new object[0]);
            }
        }
    }
}
