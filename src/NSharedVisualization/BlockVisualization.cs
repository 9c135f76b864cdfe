/*
 * Drives a block's sprite layers by toggling GameObjects for a still image, wake images, an idle
 * animation, a fire animation and a loading animation. Callers pick a state through Charging,
 * Idle, Fire, FirePrep and Loading, which set the firing, idling and loading flags. Update then
 * advances those states over time: it returns a firing block to Charging after the fire animation
 * stops and a short hold, and it replays the idle animation at random intervals. Global
 * FREEZE_BLOCKS and WAKE_BLOCKS events, subscribed in Listen, switch between the still and wake
 * images. Start also reports tutorial progress when certain blocks appear at fixed positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NUtilities;
using NGridBuilding;

namespace NSharedVisualization
{
    /// <summary>
    /// Block visualization.
    /// </summary>
	public class BlockVisualization : NListeningComponent.ListeningComponent
    {
        [SerializeField]
        private UISprite stillImage = null;
        /// <summary>
        /// WakeBlock and Update fetch each entry's UISpriteAnimation without a null check. Update
        /// treats the first entry as the one whose end hands over to the idle animation.
        /// </summary>
        [SerializeField]
        private List<UISprite> wakeImages = null;
        [SerializeField]
        private UISprite idleAnim = null;
        [SerializeField]
        private UISprite fireAnim = null;
        [SerializeField]
        private UISprite loadingAnim = null;
        /// <summary>
        /// When set, and the block is neither firing nor idling, Update swaps the first wake image
        /// for the idle animation once that wake animation stops playing.
        /// </summary>
        [SerializeField]
        private bool idleAfterWake = false;

        /// <summary>
        /// These flags record which animated state the last call chose. Update tests firing before
        /// idling, so firing wins if both are set.
        /// </summary>
        private bool firing = false;
        private bool idling = false;
        private bool loading = false;

        /// <summary>
        /// Seconds left before the idle animation is replayed. SetIdleTime refills it with a value
        /// from 2 to 6.
        /// </summary>
        private float idleTime = 0.0f;
        /// <summary>
        /// Seconds the finished fire animation stays on screen before the return to Charging.
        /// Update counts it down and restores it to 0.5 after each use.
        /// </summary>
        private float fireHold = 0.5f;

        /// <summary>
        /// Held for callers through PatternStyle, and -1 until set.
        /// </summary>
        private int patternStyle = -1;

        #region Properties

        public UISprite IdleAnim
        {
            get { return this.idleAnim; }
        }

        public int PatternStyle
        {
            get { return this.patternStyle; }
            set { this.patternStyle = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is idle.
        /// </summary>
        /// <value><c>true</c> if this instance is idle; otherwise, <c>false</c>.</value>
        public bool IsIdling
        {
            get { return this.idling; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loading.
        /// </summary>
        /// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
        public bool IsLoading
        {
            get { return this.loading; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is fireing.
        /// </summary>
        /// <value><c>true</c> if this instance is firing; otherwise, <c>false</c>.</value>
        public bool IsFiring
        {
            get { return this.firing; }
        }
        #endregion Properties

        private void Start()
        {
            base.Start();
            // Tutorial hook. It runs only in scenes whose name contains "Build" while the
            // TutorialBuildDone preference isn't 1. A block that starts at an exact local position
            // during the matching tutorial step signals TutorialManager. Exact float equality
            // means a block at x 64.01 instead of 64 doesn't count. Names are tested in order, so
            // a name containing both "Catapult" and "Shield" takes only the catapult branch.
            if (Application.loadedLevelName.Contains("Build") && PlayerPrefs.GetInt("TutorialBuildDone", 0) != 1)
            {
                //if main object is a catapult then do a check and signal
                if (gameObject.name.Contains("Catapult"))
                {
                    if (PlayerPrefs.GetInt("TutorialBuildStepFinished") == 3)
                    {
                        if (this.transform.localPosition.x == 64f)
                        {
                            if (this.transform.localPosition.y == 0f)
                            {
                                TutorialManager.Instance.Done(0);
                            }
                        }
                    }
                }
                //if main object is a shield then do a check and signal
                else if (gameObject.name.Contains("Shield"))
                {
                    if (PlayerPrefs.GetInt("TutorialBuildStepFinished") == 6)
                    {
                        if (this.transform.localPosition.x == -192f)
                        {
                            if (this.transform.localPosition.y == -320f)
                            {
                                TutorialManager.Instance.Done(0);
                            }
                        }
                    }
                }
                //if main object is a core then do a check and signal
                else if (gameObject.name.Contains("Core"))
                {
                    if (PlayerPrefs.GetInt("TutorialBuildStepFinished") == 8)
                    {
                        if (this.transform.localPosition.x == -320f)
                        {
                            if (this.transform.localPosition.y == -448f)
                            {
                                // The core branch passes 9 to Done, where the catapult and shield
                                // branches pass 0.
                                TutorialManager.Instance.Done(9);
                            }
                        }
                    }
                }
            }
        }
        
        private void OnEnable()
		{
			// The scene name must equal "Build" exactly here, unlike Start's Contains test. A
			// scene such as "BuildTest" therefore passes Start's check but gets the idle sprite.
			if (gameObject.name.Contains ("Core"))
			{
				if (Application.loadedLevelName == "Build") 
				{
					this.stillImage.spriteName = "SPC_core_fire_A01";
				} 
				else 
				{
                    this.stillImage.spriteName = "SPC_core_idle_A001";
				}
			}

			base.OnEnable();
		}

        #region Listeners

        /// <summary>
        /// Shows only the still image. It leaves the fire and loading animations and all flags
        /// unchanged, so a firing block still returns to Charging through Update later.
        /// </summary>
        private void FreezeBlock()
        {
            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(true);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A wake animation that is already playing keeps running, and only a stopped one is
        /// restarted with Reset. Repeated WAKE_BLOCKS events therefore don't restart animations
        /// mid-play. No flags are changed.
        /// </summary>
        private void WakeBlock()
        {
            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(true);

                    if (!this.wakeImages[i].gameObject.GetComponent<UISpriteAnimation>().isPlaying)
                    {
                        this.wakeImages[i].gameObject.GetComponent<UISpriteAnimation>().Reset();
                    }
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(false);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
            }
        }
        #endregion Listeners
        /// <summary>
        /// Global event handlers. The sender and message are ignored.
        /// </summary>
        private void OnFreezeBlock(object sender, NEventSystem.EventMessage message)
        {
            this.FreezeBlock();
        }

        private void OnWakeBlock(object sender, NEventSystem.EventMessage message)
        {
            this.WakeBlock();
        }

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
            if (this.firing)
            {
                // The hold countdown only advances once the fire animation reports it is no longer
                // playing. At 60 frames per second, the default 0.5 s hold lasts about 30 frames.
                if (this.fireAnim && !this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().isPlaying)
                {
                    if (this.fireHold > 0.0F)
                    {
                        this.fireHold -= Time.deltaTime;
                    }
                    else
                    {
                        // firing is cleared before calling Charging because Charging returns at
                        // once while firing is true.
                        this.firing = false;
                        this.Charging();
                        this.fireHold = 0.5F;
                    }
                }
            }
            else if (this.idling)
            {
                // Each time idleTime reaches zero, the idle animation restarts from its first
                // frame and a new random wait is drawn. Separate blocks therefore drift apart
                // rather than replaying together.
                if (this.idleAnim)
                {
                    if (this.idleTime > 0.0f)
                    {
                        this.idleTime -= Time.deltaTime;
                    }
                    else
                    {
                        this.idleAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
                        this.SetIdleTime();
                    }
                }
            }
            else if (this.idleAfterWake)
            {
                // This path never sets idling, so the idle animation isn't replayed on the idle
                // timer afterwards. The other wake images stay active.
                if (this.wakeImages != null)
                {
                    if (this.wakeImages[0].gameObject.activeSelf)
                    {
                        if (!this.wakeImages[0].gameObject.GetComponent<UISpriteAnimation>().isPlaying)
                        {
                            this.wakeImages[0].gameObject.SetActive(false);

                            if (!this.idleAnim.gameObject.activeSelf)
                            {
                                this.idleAnim.gameObject.SetActive(true);
                                this.idleAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
                            }
                        }
                    }
                }
            }
        }

		private void SetIdleTime()
		{
			// Random.Range with float arguments includes both ends.
			this.idleTime = UnityEngine.Random.Range(2.0f, 6.0f);
		}

		/// <summary>
		/// Copies this object's UIWidget width and height to the wake images, still image and idle
		/// animation. The fire and loading animations keep their own sizes. If this object has no
		/// UIWidget nothing happens, and any child without one is skipped.
		/// </summary>
		private void ScaleImages()
		{
			UIWidget parentWidget = this.GetComponent<UIWidget>();

			if (parentWidget)
            {
                UIWidget childWidget;

                if (this.wakeImages != null)
                {
                    for (int i = 0; i < this.wakeImages.Count; i++)
                    {
                        childWidget = this.wakeImages[i].gameObject.GetComponent<UIWidget>();

                        if (childWidget)
                        {
                            childWidget.width = parentWidget.width;
                            childWidget.height = parentWidget.height;
                        }
                    }
                }

                if (this.stillImage)
                {
                    childWidget = this.stillImage.gameObject.GetComponent<UIWidget>();

                    if (childWidget)
                    {
                        childWidget.width = parentWidget.width;
                        childWidget.height = parentWidget.height;
                    }
                }

                if (this.idleAnim)
                {
                    childWidget = this.idleAnim.gameObject.GetComponent<UIWidget>();

                    if (childWidget)
                    {
                        childWidget.width = parentWidget.width;
                        childWidget.height = parentWidget.height;
                    }
                }
			}
		}

        #region Interface Implementations
        /// <summary>
        /// Sizes the images before subscribing. StopListening must remove these same two delegates.
        /// </summary>
        protected override void Listen()
        {
            this.ScaleImages();

            NEventSystem.EventSystem.GlobalListen(NEventSystem.EEventType.FREEZE_BLOCKS, this.OnFreezeBlock);
            NEventSystem.EventSystem.GlobalListen(NEventSystem.EEventType.WAKE_BLOCKS, this.OnWakeBlock);
        }

        protected override void StopListening()
        {
            NEventSystem.EventSystem.GlobalStopListening(NEventSystem.EEventType.FREEZE_BLOCKS, this.OnFreezeBlock);
            NEventSystem.EventSystem.GlobalStopListening(NEventSystem.EEventType.WAKE_BLOCKS, this.OnWakeBlock);
        }

        #endregion Interface Implementations

        #region BlockVisualization Implementations

		/// <summary>
		/// Charging the specified block.
		/// </summary>
        public void Charging()
        {
            // Returns to the still image and clears every flag. A call while firing is ignored, so
            // the fire animation isn't cut short.
            if (this.firing)
            {
                return;
            }

            this.idling = false;

            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(true);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
                this.idling = false;
            }

            if (this.fireAnim)
            {
                this.fireAnim.gameObject.SetActive(false);
                this.firing = false;
            }

            if (this.loadingAnim)
            {
                this.loadingAnim.gameObject.SetActive(false);
                this.loading = false;
            }
        }

        /// <summary>
        /// idling is set even with no idle animation assigned, in which case Update's idling branch
        /// does nothing. Unlike Charging, this method, Fire and Loading take effect regardless of
        /// firing.
        /// </summary>
        public void Idle()
        {
            this.firing = false;
            this.idling = true;

            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(false);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(true);
                this.idleAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
				this.SetIdleTime();
                this.idling = true;
            }

            if (this.fireAnim)
            {
                this.fireAnim.gameObject.SetActive(false);
            }

            if (this.loadingAnim)
            {
                this.loadingAnim.gameObject.SetActive(false);
                this.loading = false;
            }
        }

        /// <summary>
        /// Setting firing hands control to Update. After the fire animation stops and the hold runs
        /// out, the block goes back to Charging.
        /// </summary>
        public void Fire()
        {
            this.firing = true;
            this.idling = false;

            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(false);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
                this.idling = false;
            }

            if (this.fireAnim)
            {
                this.fireAnim.gameObject.SetActive(true);
                this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
            }

            if (this.loadingAnim)
            {
                this.loadingAnim.gameObject.SetActive(false);
                this.loading = false;
            }
        }

        /// <summary>
        /// Only this method sets loading. The other state methods clear it whenever a loading
        /// animation is assigned.
        /// </summary>
        public void Loading()
        {
            this.firing = false;
            this.idling = false;

            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(false);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
                this.idling = false;
            }

            if (this.fireAnim)
            {
                this.fireAnim.gameObject.SetActive(false);
            }

            if (this.loadingAnim)
            {
                // This GridBuilding comparison on the loading animation's parent only decides
                // whether a log line is written.
                if (this.loadingAnim.gameObject.transform.parent.gameObject.GetComponent<GridBuilding>() == GridBuilding.EnemyBuilding)
                {
                    Util.Log("loading anim active");
                }

                this.loadingAnim.gameObject.SetActive(true);
                this.loadingAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
                this.loading = true;
            }
        }

        /// <summary>
        /// Fires the prep.
        /// </summary>
        /// <param name="prepTime">Prep time.</param>
        public void FirePrep(float prepTime)
        {
            // Works like Fire, except the fire animation first plays at one frame per second, and
            // PrepFireSeq restores the original rate after 0.7 s. For example, a 12 fps animation
            // is held at 1 fps for 0.7 s, less than one frame's duration, then restarts at 12.
            this.firing = true;
            this.idling = false;

            if (this.wakeImages != null)
            {
                for (int i = 0; i < this.wakeImages.Count; i++)
                {
                    this.wakeImages[i].gameObject.SetActive(false);
                }
            }

            if (this.stillImage)
            {
                this.stillImage.gameObject.SetActive(false);
            }

            if (this.idleAnim)
            {
                this.idleAnim.gameObject.SetActive(false);
                this.idling = false;
            }

            if (this.fireAnim)
            {
                this.fireAnim.gameObject.SetActive(true);

                // The original rate is read before it is overwritten so the coroutine can restore
                // it.
                int origFPS = this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().framesPerSecond;
                this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().framesPerSecond = 1;
                this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
                StartCoroutine(this.PrepFireSeq(0.7f, origFPS));
            }

            if (this.loadingAnim)
            {
                this.loadingAnim.gameObject.SetActive(false);
                this.loading = false;
            }
        }

        /// <summary>
        /// Waits the delay, then restores the rate and restarts the animation from its first frame.
        /// If the GameObject is deactivated during the wait, Unity stops the coroutine and the
        /// slowed rate remains.
        /// </summary>
        private IEnumerator PrepFireSeq(float delay, int framesPerSecond)
        {
            yield return new WaitForSeconds(delay);

            this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().framesPerSecond = framesPerSecond;
            this.fireAnim.gameObject.GetComponent<UISpriteAnimation>().Reset();
        }
        #endregion BlockVisualization Implementations
    }
}
