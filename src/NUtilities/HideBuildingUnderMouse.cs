/*
 * Hides the tower background and its grid lines while a touch or the left mouse button has been
 * held for 10 or more frames, and shows them again on release. The grid-line setting is saved when
 * hiding and restored when showing. If the BuildMinimapOff PlayerPrefs key exists, Start hides
 * everything and Update does nothing, so it stays hidden.
 */
using UnityEngine;

using NGridBuildingVisualization;

namespace NUtilities
{
    public class HideBuildingUnderMouse : MonoBehaviour
    {
        [SerializeField] UIWidget towerBackground;
        [SerializeField] NGridBuildingVisualization.GridBuildingVisualization buildingVis;
        [SerializeField] string hideOnPlayerPref;

        bool isVisible = true;
        /// <summary>
        /// The grid-line setting saved at the moment of hiding; showing applies it again.
        /// </summary>
        bool rememberdGridLines = false;

        /// <summary>
        /// Counts the frames during which input is held, and returns to zero on release.
        /// </summary>
        float counter = 0.0f;

        // Use this for initialization
        void Start()
        {
            // Starts visible.
            towerBackground.alpha = 1.0f;

            if (PlayerPrefs.HasKey("BuildMinimapOff"))
            {
                buildingVis.ShowingGridLines = false;
                towerBackground.alpha = 0.0f;
                isVisible = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (PlayerPrefs.HasKey("BuildMinimapOff"))
            {
                return;
            }

            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                isVisible = false;
                ++counter;
            }
            else
            { 
                counter = 0;
                isVisible = true;
                // Restores only after a hide has actually happened, which is also when the saved
                // grid-line state was captured.
                if (towerBackground.alpha <= 0.0f)
                {
                    towerBackground.alpha = 1.0f;
                    if (buildingVis)
                    {
                        buildingVis.ShowingGridLines = rememberdGridLines;
                    }
                }
            }

            if (counter >= 10.0f && !isVisible)
            {
                // The alpha check makes the hide run once per hold, so the already-hidden false
                // grid-line state never overwrites the saved one.
                if (towerBackground.alpha > 0.0f)
                {                
                    towerBackground.alpha = 0.0f;
                    if (buildingVis)
                    {
                        rememberdGridLines = buildingVis.ShowingGridLines;
                        buildingVis.ShowingGridLines = false;
                    }
                }
            }
        }
    }
}
