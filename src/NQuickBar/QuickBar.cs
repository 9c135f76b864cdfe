/*
 * Slides a UI bar and its open button with iTween, in two stages. Close records the bar's local y,
 * moves the bar down by its height plus 10, jumps the button to that spot, then raises the button
 * to the old y after one transitionTime delay. Open does the reverse: the button drops first and
 * the bar returns to the recorded y after the delay. Toggle alternates the two calls and starts
 * from open, so Close always runs before Open reads openPos.
 */
using UnityEngine;

namespace NQuickBar
{
    public class QuickBar : MonoBehaviour
    {
        [SerializeField] float transitionTime;
        [SerializeField] GameObject openButton;
        /// <summary>
        /// The bar's open local y, captured in Close and read back in Open.
        /// </summary>
        float openPos;

        bool isOpen = true;

        public void Open()
        {
            // Anchors update only on enable, so the tweened positions are not overwritten while
            // they animate.
            GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnEnable;
            openButton.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnEnable;
            Vector3 openButtonPos = openButton.transform.localPosition;

            openButtonPos.y -= GetComponent<UIWidget>().height + 10;
            iTween.MoveTo(openButton, iTween.Hash("position", openButtonPos, "islocal", true, "time", transitionTime));

            Vector3 pos = gameObject.transform.localPosition;
            pos.y = openPos;
            // The delay lets the button move away before the bar slides back up.
            iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "time", transitionTime, "delay", transitionTime));
        }

        public void Close()
        {
            GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnEnable;
            openButton.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnEnable;

            // Bar
            openPos = gameObject.transform.localPosition.y;

            Vector3 pos = gameObject.transform.localPosition;
            pos.y -= GetComponent<UIWidget>().height + 10;
            iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "time", transitionTime));

            // Open Arrow
            openButton.transform.localPosition = pos;
            Vector3 arrowPos = pos;
            arrowPos.y = openPos;

            iTween.MoveTo(openButton, iTween.Hash("position", arrowPos, "islocal", true, "time", transitionTime, "delay", transitionTime));
        }

        public void Toggle()
        {
            if (isOpen)
            {
                Close();
                isOpen = false;
            }

            else
            {
                Open();
                isOpen = true;
            }
        }

        
    }
}
