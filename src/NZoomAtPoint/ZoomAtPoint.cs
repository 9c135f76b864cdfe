/*
 * Each frame, measures the horizontal distance between maxZoomX and the object's own x plus its
 * parent's x. Within zoomRange it scales the object uniformly, from 1 at the edge of the range to
 * maxZoom at the point, and sets the panel depth from 6 at the edge to 12 at the point. Outside
 * the range it resets the scale to 1 and the depth to 6. lastDist skips all work while the
 * distance is unchanged.
 */
using UnityEngine;
namespace NZoomAtPoint
{
    /// <summary>
    /// This script allows us to zoom onto a point. In our case, the top of the antenna.
    /// </summary>
    public class ZoomAtPoint : MonoBehaviour
    {
        [SerializeField]
        private float maxZoom;
        [SerializeField]
        private float maxZoomX;
        [SerializeField]
        private float zoomRange;
        /// <summary>
        /// -1 never equals an absolute distance, so the first frame always applies.
        /// </summary>
        private float lastDist = -1;

        private void Update()
        {
            float posX = gameObject.transform.localPosition.x + gameObject.transform.parent.localPosition.x;
            float dist = Mathf.Abs(maxZoomX - posX);
            if (dist != lastDist)
            {
                if (dist < zoomRange)
                {
                    // With zoomRange 100, maxZoom 2 and dist 20: (20 - 100) * (2 - 1) / (0 - 100)
                    // + 1 = 1.8.
                    float scale = NUtilities.Util.ConvertNumberRange(dist, zoomRange, 0, 1, maxZoom);
                    transform.localScale = new Vector3(scale, scale, scale);
                    UIPanel panel = GetComponent<UIPanel>();
                    if (panel)
                    {
                        // With dist 20 and zoomRange 100: 20 * (6 - 12) / 100 + 12 = 10.8, which
                        // rounds to 11.
                        int depth = Mathf.RoundToInt(NUtilities.Util.ConvertNumberRange(dist, 0, zoomRange, 12, 6));
                        if (panel.depth != depth)
                        {
                            panel.depth = depth;
                            NUtilities.Util.Log("Changing depth to {0}", panel.depth);
                        }
                    }

                }
                else
                {
                    transform.localScale = Vector3.one;
                    UIPanel panel = GetComponent<UIPanel>();
                    // The depth is written, and logged, only when it is not already 6.
                    if (panel && panel.depth != 6)
                    {
                        panel.depth = 6;
                        NUtilities.Util.Log("Changing depth to {0}", panel.depth);
                    }
                }
                lastDist = dist;
            }
        }
    }
}
