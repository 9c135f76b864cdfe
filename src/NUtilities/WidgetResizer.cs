using System.Collections.Generic;
using UnityEngine;

namespace NUtilities
{
    /// <summary>
    /// Add this script to a GameObject to let you easily resize a Widget at runtime.
    /// </summary>
    class WidgetResizer : MonoBehaviour
    {
        /// <summary>
        /// Entry i holds the width and height for level i. SizeUp and SizeDown walk this list in
        /// order.
        /// </summary>
        [SerializeField]
        private List<IntVector2> sizes;
        /// <summary>
        /// The list of positions for each given size. If there is no
        /// position for a size level, the widget keeps its current position.
        /// </summary>
        [SerializeField]
        private List<Vector3> positions;
        [SerializeField]
        private UIWidget targetWidget;

        /// <summary>
        /// The widget keeps its own size until SetSizeLevel is first called, even though the level
        /// reads 0.
        /// </summary>
        private int currentLevel = 0;

        public UIWidget TargetWidget
        {
            set { targetWidget = value; }
            get { return targetWidget; }
        }

        /// <summary>
        /// n turns to the nth size level.
        /// to be safe, use this to set the initial size before SizeUp or SizeDown
        /// are ever called
        /// </summary>
        /// <param name="sizeLevelIndex">The index into the list of sizes that should be used.
        /// This must be greater than or equal to zero and be less than the SizeLevelCount.</param>
        public void SetSizeLevel(int sizeLevelIndex)
        {
            // This check exists only in DEBUG builds. Elsewhere, an index out of range throws from
            // the list indexer instead.
            Util.Assert(sizes != null && sizeLevelIndex >= 0 && sizeLevelIndex < sizes.Count, string.Empty);
            if (targetWidget)
            {
                IntVector2 size = sizes[sizeLevelIndex];
                targetWidget.width = size.X;
                targetWidget.height = size.Y;
                // The level changes only when a widget is set, so without one, SizeUp and SizeDown
                // stay where they are.
                currentLevel = sizeLevelIndex;
                // positions may be shorter than sizes, and levels past its end keep the current
                // position. positions must not be null.
                if (sizeLevelIndex < positions.Count)
                {
                    targetWidget.transform.localPosition = positions[sizeLevelIndex];
                }
            }
            else
            {
                Util.LogError(ELogTag.UTILITIES, "WidgetResizer needs a reference to a widget");
            }
        }
        
        /// <summary>
        /// Increases the size of the widget.
        /// </summary>
        public void SizeUp()
        {
            // Stops at the last level with no wraparound. An empty sizes list does nothing.
            if (currentLevel + 1 < sizes.Count)
            {
                SetSizeLevel(currentLevel + 1);
            }
        }

        /// <summary>
        /// Decreases the size of the widget.
        /// </summary>
        public void SizeDown()
        {
            // Does nothing at level 0.
            if (currentLevel - 1 >= 0)
            {
                SetSizeLevel(currentLevel - 1);
            }
        }

        /// <summary>
        /// Gets the number of SizeLevels that the widget has.
        /// This will be the maximum value that SetSizeLevel can take as input.
        /// </summary>
        /// <returns></returns>
        public int GetMaximumSizeLevel()
        {
            // Returns -1 when sizes is empty.
            return sizes.Count - 1;
        }
    }

}
