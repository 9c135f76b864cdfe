/*
 * Turns pointer callbacks on the grid object into grid-indexed event messages fired on its own
 * EventSystem. Each pointer position becomes an Int2DRange of blocks, computed from the
 * GridBuildingVisualization. A press starts the WaitForHold coroutine. If the press outlasts
 * holdTime before a drag, click or release, isHolding is set and GRID_HOLD fires, and later drags
 * are reported as hold drags until release. While two touches are down, the component listens for
 * global PINCH events and re-fires them as GRID_PINCH, and it ignores drags. Scroll steps produce
 * fixed-size pinches.
 */
using UnityEngine;
using System.Collections;

using NEventSystem;
using NUtilities;
using NGridBuildingVisualization;
using NGridBuilding;
using NPinchInput;
using NListeningComponent;
using NImageDragDrop;

namespace NGridInput
{
    class GridInput : ListeningComponent
    {
        /// <summary>
        /// Seconds that WaitForHold waits before treating a press as a hold.
        /// </summary>
        [SerializeField] float holdTime;
        /// <summary>
        /// Supplies the touch count that switches into pinch mode, and the PinchWindow size used
        /// for scroll steps.
        /// </summary>
        [SerializeField] PinchInput pinchInput;

        /// <summary>
        /// Set when WaitForHold completes and cleared on release; OnDrag uses it to choose between
        /// GRID_HOLD_DRAG and GRID_DRAG.
        /// </summary>
        bool isHolding = false;
        /// <summary>
        /// True while OnPinch is subscribed to the global PINCH event; it keeps OnPress from
        /// subscribing twice or unsubscribing when it never subscribed.
        /// </summary>
        bool twoTouches = false;

        /// <summary>
        /// Selection size in blocks; it applies only when CalculateGridSelection is called without
        /// singleBlock, which here means drops.
        /// </summary>
        int selectionWidth = 1;
        int selectionHeight = 1;

        public int SelectionWidth
        {
            get { return selectionWidth; }
            set {
                selectionWidth = value;
                Util.LogDebug(ELogTag.GRID_INPUT, "Grid input setting selection width to {0}", selectionWidth);
            }
        }
        
        public int SelectionHeight
        {
            get { return selectionHeight; }
            set {
                selectionHeight = value;
                Util.LogDebug(ELogTag.GRID_INPUT, "Grid input setting selection height to {0}", selectionHeight);
            }
        }
        
        /// <summary>
        /// Centres a width-by-height block range on the pointer by shifting the hit point back half
        /// the selection size before snapping it to grid lines. For example, with a block width of
        /// 1, width 2 and a local hit x of 3.4, the shifted x is 2.4; if the nearest vertical line
        /// is 2, X runs from 2 to 3. Without a visualization it returns (-1,-1)..(-1,-1), which
        /// IsValidGridSelection rejects.
        /// </summary>
        private Int2DRange CalculateGridSelection(bool singleBlock = false)
        {
            IntVector2 badIndex = new IntVector2(-1, -1);

            GridBuildingVisualization buildingVis = GetComponent<GridBuildingVisualization>();
            if (!buildingVis)
            {
                return new Int2DRange(badIndex, badIndex);
            }
            
            // Get where we pressed on the grid
            Vector3 localHitPos = Util.GetMousePositionOnTransform(gameObject.transform);  
                    
            int width;
            int height;
            if (singleBlock)
            {
                width = 1;
                height = 1;
            }
            
            else
            {
                width = selectionWidth;
                height = selectionHeight;
            }
            
            // Now calculate the selected grid index and available grid selection based on block width
            int gridHitX = buildingVis.GetNearestVerticalGridLine(localHitPos.x - buildingVis.GetBlockWidth() * width / 2.0f);
            int gridHitY = buildingVis.GetNearestHorizontalGridLine(localHitPos.y - buildingVis.GetBlockHeight() * height / 2.0f);
            
            int gridMaxX = gridHitX + width;
            int gridMaxY = gridHitY + height;

            // Stop is inclusive, so a width of 1 gives Start equal to Stop.
            return new Int2DRange(new IntVector2(gridHitX, gridHitY), new IntVector2(gridMaxX - 1, gridMaxY - 1));
        }
        
        /// <summary>
        /// Accepts only ranges lying wholly within 0..Dimensions-1 on both axes, and returns false
        /// when there is no GridBuilding. Only Start is checked against zero and only Stop against
        /// the upper bound, because CalculateGridSelection always builds Start no greater than
        /// Stop.
        /// </summary>
        private bool IsValidGridSelection(Int2DRange selection)
        {
            GridBuilding gridBuilding = GetComponent<GridBuilding>();
            if (!gridBuilding)
            {
                return false;
            }
            
            if (selection.Start.X >= 0 && selection.Start.Y >= 0 &&
                selection.Stop.X < gridBuilding.Dimensions.X && selection.Stop.Y < gridBuilding.Dimensions.Y)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Subscribed only while two touches are down; it passes the pinch delta through unchanged
        /// as GRID_PINCH.
        /// </summary>
        void OnPinch(object sender, EventMessage message)
        {
            PinchInputMessage pinchInputMessage = (PinchInputMessage)message;

            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Fire(this, new GridPinchMessage(pinchInputMessage.Delta));
            }
        }

        /// <summary>
        /// Each scroll step counts as one full PinchWindow, and only the sign of delta matters; a
        /// zero delta fires nothing.
        /// </summary>
        void OnScroll(float delta)
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                if (delta > 0)
                {
                    eventSystem.Fire(this, new GridPinchMessage(pinchInput.PinchWindow));
                }
                else if (delta < 0)
                {
                    eventSystem.Fire(this, new GridPinchMessage(-(pinchInput.PinchWindow)));
                }
            }
        }

        void OnPress(bool isPressed)
        {
            Int2DRange selection = CalculateGridSelection(true);

            // With two touches the press becomes a pinch. The component subscribes once and
            // cancels any pending hold so the pinch cannot turn into one, then returns without
            // firing a press.
            if (pinchInput && pinchInput.TouchCount == 2)
            {
                if (!twoTouches)
                {
                    EventSystem.GlobalListen(EEventType.PINCH, OnPinch);
                    twoTouches = true;
                    // Uses the string form because the coroutine was started by name, and Unity
                    // only stops it that way.
                    StopCoroutine("WaitForHold");
                }                
                
                return;
            }

            else
            {
                // Leaving pinch mode on a later press removes the PINCH subscription before normal
                // handling continues.
                if (twoTouches)
                {
                    EventSystem.GlobalStopListening(EEventType.PINCH, OnPinch);
                    twoTouches = false;
                }
            }

            if (isPressed)
            {
                StartCoroutine("WaitForHold");
            }
            else
            {
                // Releasing ends the hold, so the next drag is reported as a plain drag again.
                isHolding = false;

                StopCoroutine("WaitForHold");
            }

            EventSystem eventSystem = GetComponent<EventSystem>();
            if (!eventSystem)
            {
                return;
            }

            // Releases are always reported, even off the grid, so a press that began on the grid
            // always gets its release; presses are reported only on a valid range.
            if (IsValidGridSelection(selection) || !isPressed)
            {
                eventSystem.Fire(this, new GridPressMessage(selection, isPressed));

                Util.LogDebug(ELogTag.GRID_INPUT, "Press detected at {0}, {1} - {2}, {3}", selection.Start.X, selection.Start.Y, selection.Stop.X, selection.Stop.Y);
            }
        }

        /// <summary>
        /// Fires GRID_HOLD with the one-block range under the pointer at the moment the wait ends,
        /// not where the press began.
        /// </summary>
        IEnumerator WaitForHold()
        {
            yield return new WaitForSeconds(holdTime);

            isHolding = true;
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                Int2DRange selection = CalculateGridSelection(true);
                
                eventSystem.Fire(this, new GridHoldMessage(selection)); 
            }
        }

        /// <summary>
        /// Any drag cancels a pending hold, so a hold needs the pointer to stay still for holdTime;
        /// once a hold has fired, drags continue as hold drags.
        /// </summary>
        void OnDrag()
        {
            if (twoTouches)
            {
                return;
            }

            Int2DRange selection = CalculateGridSelection(true);
            
            StopCoroutine("WaitForHold");
            
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (!eventSystem)
            {
                return;
            }

            if (isHolding)
            {
                eventSystem.Fire(this, new GridHoldDragMessage(selection));
                
                Util.LogDebug(ELogTag.GRID_INPUT, "Hold drag detected at {0}, {1} - {2}, {3}", selection.Start.X, selection.Start.Y, selection.Stop.X, selection.Stop.Y);
            }
            else
            {
                eventSystem.Fire(this, new GridDragMessage(selection));
                
                Util.LogDebug(ELogTag.GRID_INPUT, "Drag detected at {0}, {1} - {2}, {3}", selection.Start.X, selection.Start.Y, selection.Stop.X, selection.Stop.Y);
            }
        }

        /// <summary>
        /// A click cancels the pending hold and reports the one-block range without checking that
        /// it lies inside the building.
        /// </summary>
        void OnClick()
        {
            Int2DRange selection = CalculateGridSelection(true);
            
            StopCoroutine("WaitForHold");
            
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (!eventSystem)
            {
                return;
            }

            eventSystem.Fire(this, new GridClickMessage(selection));
            
            Util.LogDebug(ELogTag.GRID_INPUT, "Click detected at {0}, {1} - {2}, {3}", selection.Start.X, selection.Start.Y, selection.Stop.X, selection.Stop.Y);
        }

        /// <summary>
        /// A drop uses the full SelectionWidth by SelectionHeight range and is fired without a
        /// validity check.
        /// </summary>
        void OnDragDrop(object sender, EventMessage message)
        {
            DragDropMessage dragDropMessage = (DragDropMessage)message;
            Int2DRange selection = CalculateGridSelection();
            
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (!eventSystem)
            {
                return;
            }

            eventSystem.Fire(this, new GridDropMessage(selection, dragDropMessage.DragObject));
        }

        protected override void Listen()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Listen(EEventType.DRAG_DROP, OnDragDrop, false);
            }
        }

        protected override void StopListening()
        {
            EventSystem eventSystem = GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.StopListening(EEventType.DRAG_DROP, OnDragDrop);
            }
        }
    }
}
