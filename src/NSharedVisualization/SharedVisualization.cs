/*
 * Keeps a separately held visualization Transform matching this object's local position, rotation
 * and scale while linking is switched on, and leaves it alone otherwise. LinkTransforms and
 * UnlinkTransforms flip the flag. Update calls UpdateTransform every frame, and callers can also
 * call it directly for an immediate sync. Start also advances the build tutorial when bricks and
 * wood blocks appear at fixed positions.
 */
using UnityEngine;

namespace NSharedVisualization
{
    /// <summary>
    /// Shared visualization.
    /// </summary>
    public class SharedVisualization : MonoBehaviour
    {
        /// <summary>
        /// The Transform that follows this object. It can be replaced at runtime through
        /// Visualization, and when it is null UpdateTransform does nothing.
        /// </summary>
        [SerializeField]
        private Transform visualization = null;
        /// <summary>
        /// Off unless set in the Inspector. At runtime, only LinkTransforms and UnlinkTransforms
        /// change it.
        /// </summary>
        [SerializeField]
        private bool areTransformsLinked = false;

        #region Properties
        /// <summary>
        /// Gets or sets the visualization.
        /// </summary>
        /// <value>The visualization.</value>
        public Transform Visualization
        {
            get { return this.visualization; }
            set { this.visualization = value; }
        }
        #endregion Properties
        
        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
			this.UpdateTransform ();
        }

        private void Start()
        {
            // Unlike BlockVisualization, this checks only the scene name and not the
            // TutorialBuildDone preference. Positions are compared with exact float equality.
            if (Application.loadedLevelName.Contains("Build"))
            {
                //if main object is a brick then do a check and signal
                if (gameObject.name.Contains("Brick"))
                {
                    // During brick step 11, each of four positions turns off its own highlight,
                    // and Done(0) fires once all four are inactive in the hierarchy.
                    // activeInHierarchy also reads false when a parent is inactive, so a highlight
                    // hidden that way counts as cleared.
                    if (PlayerPrefs.GetInt("TutorialBuildStepFinished") == 11)
                    {
                        if (this.transform.localPosition.x == -288f && this.transform.localPosition.y == 160f)
                        {
                            TutorialManager.Instance.brickHighlight.SetActive(false);
                        }
                        else if (this.transform.localPosition.x == -288f && this.transform.localPosition.y == 224f)
                        {
                            TutorialManager.Instance.brickHighlight2.SetActive(false);
                        }
                        else if (this.transform.localPosition.x == -352f && this.transform.localPosition.y == 224f)
                        {
                            TutorialManager.Instance.brickHighlight3.SetActive(false);
                        }
                        else if (this.transform.localPosition.x == -352f && this.transform.localPosition.y == 160f)
                        {
                            TutorialManager.Instance.brickHighlight4.SetActive(false);
                        }

                        if ((!TutorialManager.Instance.brickHighlight.activeInHierarchy) && (!TutorialManager.Instance.brickHighlight2.activeInHierarchy)
                            && (!TutorialManager.Instance.brickHighlight3.activeInHierarchy) && (!TutorialManager.Instance.brickHighlight4.activeInHierarchy))
                        {
                            TutorialManager.Instance.Done(0);
                        }
                    }
                }

                //if main object is a wood then do a check and signal
                else if (gameObject.name.Contains("Wood"))
                {
                    // The accepted positions form a 4 by 4 grid spaced 64 apart: x is -352, -288,
                    // -224 or -160, and y is -96, -32, 32 or 96. Each wood block starting on any
                    // of them adds one to the shared counter, even on a position already counted.
                    if (PlayerPrefs.GetInt("TutorialBuildStepFinished") == 14)
                    {
                        if ((this.transform.localPosition.x == -160f && this.transform.localPosition.y == -96f)
                            || (this.transform.localPosition.x == -352f && this.transform.localPosition.y == -96f)
                            || (this.transform.localPosition.x == -224f && this.transform.localPosition.y == -96f)
                            || (this.transform.localPosition.x == -288f && this.transform.localPosition.y == -96f)
                            || (this.transform.localPosition.x == -160f && this.transform.localPosition.y == -32f)
                            || (this.transform.localPosition.x == -352f && this.transform.localPosition.y == -32f)
                            || (this.transform.localPosition.x == -224f && this.transform.localPosition.y == -32f)
                            || (this.transform.localPosition.x == -288f && this.transform.localPosition.y == -32f)
                            || (this.transform.localPosition.x == -160f && this.transform.localPosition.y == 32f)
                            || (this.transform.localPosition.x == -352f && this.transform.localPosition.y == 32f)
                            || (this.transform.localPosition.x == -224f && this.transform.localPosition.y == 32f)
                            || (this.transform.localPosition.x == -288f && this.transform.localPosition.y == 32f)
                            || (this.transform.localPosition.x == -160f && this.transform.localPosition.y == 96f)
                            || (this.transform.localPosition.x == -352f && this.transform.localPosition.y == 96f)
                            || (this.transform.localPosition.x == -224f && this.transform.localPosition.y == 96f)
                            || (this.transform.localPosition.x == -288f && this.transform.localPosition.y == 96f))
                        {
                            TutorialManager.Instance.woodHighlightsDone++;
                        }
                        // The threshold is tested on every wood Start in this step, including
                        // blocks outside the grid. Once the count reaches 16, any later wood block
                        // signals Done again.
                        if (TutorialManager.Instance.woodHighlightsDone >= 16)
                        {
                            TutorialManager.Instance.Done(0);
                        }
                    }
                }
            }
        }

        #region SharedVisualization Implementations

        /// <summary>
        /// Links the transforms.
        /// </summary>
        public void LinkTransforms()
        {
            this.areTransformsLinked = true;
        }

        /// <summary>
        /// Unlinks the transforms.
        /// </summary>
        public void UnlinkTransforms()
        {
            this.areTransformsLinked = false;
        }

        /// <summary>
        /// Updates the transform.
        /// </summary>
        public void UpdateTransform()
        {
            // Copies local values, not world values, so the visualization lines up only when both
            // transforms sit under equivalent parents. Vector3 and Quaternion are copied as
            // values, so later moves of this object appear only on the next call.
            if (this.areTransformsLinked && this.visualization)
            {
                this.visualization.localPosition = gameObject.transform.localPosition;
                this.visualization.localRotation = gameObject.transform.localRotation;
                this.visualization.localScale = gameObject.transform.localScale;
            }
        }
        #endregion SharedVisualization Implementations
    }
}
