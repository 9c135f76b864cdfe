/*
 * Lets a UI image be dragged onto a drop object as a temporary copy. Pressing records the pointer
 * position and, when no drop object is set, takes the build screen's tower; dragging far enough
 * sideways spawns a copy of the prefab under the drop object, which Update keeps under the
 * pointer. Releasing fires a DragDropMessage carrying the copy on the drop object's event system,
 * then destroys the copy and restores touch input and scrolling.
 */
using UnityEngine;
using NListeningComponent;
using NEventSystem;
using NUtilities;
using NBuildScreenUI;

namespace NImageDragDrop
{
    public class DragDropMessage : EventMessage
    {
        public DragDropMessage(Transform dragObject)
            : base((int)EEventType.DRAG_DROP)
        {
            this.dragObject = dragObject;
        }

        public Transform DragObject
        {
            get { return this.dragObject; }
        }

        private Transform dragObject;
    }

    public class ImageDragDrop : MonoBehaviour
    {
        public GameObject DropObject
        {
            set { this.dropObject = value; }
        }

        void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                if (dropObject == null)
                {
                    dropObject = BuildScreenUI.Instance.Tower;
                }
                
                pressLocation = Input.mousePosition;
            }
            else if (dragObject)
            {
                if (dropObject)
                {
                    EventSystem eventSystem = dropObject.GetComponent<EventSystem>();
                    if (eventSystem)
                    {
                        // The message is fired before the copy is destroyed, so listeners receive
                        // the dragged transform while it is still in place.
                        eventSystem.Fire(gameObject, new DragDropMessage(dragObject));
                    }
                }

                // Reverses the input and scroll settings made when the drag began.
                Input.multiTouchEnabled = true;
                DestroyObject(dragObject.gameObject);
                dragObject = null;

                UIScrollView scrollView = transform.parent.gameObject.GetComponent<UIScrollView>();
                if (scrollView)
                {
                    scrollView.enabled = true;
                }
            }
        }

        void OnDrag()
        {
            Vector3 newLocation = Input.mousePosition;
            // Only horizontal movement counts: with a threshold of 20 and a press at x 100,
            // reaching x 125 starts the drag, while vertical movement never does. The null check
            // on dragObject keeps one drag from spawning several copies.
            if (dragObject == null && Mathf.Abs(newLocation.x - pressLocation.x) > dragThreshold &&
                dragObjectPrefab && dropObject)
            {
                // Single touch is enforced for as long as the drag lasts.
                Input.multiTouchEnabled = false;

                UIToggle toggle = GetComponent<UIToggle>();
                toggle.value = true;

                dragObject = (Transform)Instantiate(dragObjectPrefab);
                dragObject.parent = dropObject.transform;
                dragObject.localPosition = Util.GetMousePositionOnTransform(dropObject.transform);

                dragObject.localScale = new Vector3(1, 1, 1);
                // Raises every widget in the copy by one depth step, the root and inactive ones
                // included; the root's depth is then set to 1 further down.
                UIWidget[] widgets = dragObject.GetComponentsInChildren<UIWidget>(includeInactive: true);
                for (int i = 0; i < widgets.Length; i++)
                {
                    if (widgets[i] != null)
                    {
                        widgets[i].depth++;
                    }
                }
                dragObject.gameObject.SetActive(true);

                UIWidget dragWidget = dragObject.GetComponent<UIWidget>();
                UIScrollView scrollView = transform.parent.gameObject.GetComponent<UIScrollView>();
                if (scrollView)
                {
                    // Turning off the parent scroll view stops the drag from also scrolling the
                    // list.
                    scrollView.enabled = false;
                }

                if (dragWidget)
                {
                    dragWidget.depth = 1;
                }

                if (Application.loadedLevelName.Contains("Build"))
                {
                    CameraFollow.isVisible = true;
                }


                // Like the guarded lookup above, this line only acts when the parent has a
                // UIScrollView.
                if (scrollView)
                {
                    scrollView.ResetPosition();
                }
                BuildScreenUI.Instance.dragObject = dragObject.gameObject;
            }
        }

        void Update()
        {
            if (dragObject && dropObject)
            {
                // Runs each frame while a drag is active, placing the copy at the pointer in the
                // drop object's local space.
                dragObject.localPosition = Util.GetMousePositionOnTransform(dropObject.transform);
            }
        }

        [SerializeField]
        private Transform dragObjectPrefab;
        [SerializeField]
        private float dragThreshold;
        [SerializeField]
        private GameObject dropObject;

        private Vector3 pressLocation;
        private Transform dragObject;
    }
}
