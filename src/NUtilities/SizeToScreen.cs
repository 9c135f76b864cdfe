using UnityEngine;

namespace NUtilities
{
    /// <summary>
    /// This Script will Size a UIWidget to Screen Size
    /// Instead of having to scale it individually to all devices
    /// </summary>
    public class SizeToScreen : MonoBehaviour
    {
        [SerializeField]
        private float screenWidthMultiplier;
        [SerializeField]
        private float screenHeightMultiplier;
        
        /// <summary>
        /// Width and height are set as fractions of the screen in pixels, rounded. A multiplier of
        /// 0.5 on a 1920-wide screen gives 960. This runs once only, so later screen size changes
        /// are not followed.
        /// </summary>
        void Awake()
        {
            UIWidget widget = GetComponent<UIWidget>();
            widget.width = Mathf.RoundToInt(Screen.width * screenWidthMultiplier);
            widget.height = Mathf.RoundToInt(Screen.height * screenHeightMultiplier);
        }
    }
}
