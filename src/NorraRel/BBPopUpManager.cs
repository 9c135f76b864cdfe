/*
 * Persistent singleton front end for the popup UI. It makes sure a root UI object exists, finds
 * the BBPopUpUIController inside it, and forwards message, hide and loading-cover requests to that
 * controller. When the controller refuses a message because another one is in progress,
 * ShowMessage retries every two seconds through DelayLaunch. It also schedules an automatic hide,
 * either after the given time or after four seconds for messages with no callbacks and no tutorial
 * flag. While such a hide is pending, new ShowMessage calls are dropped.
 */
using UnityEngine;
using System.Collections;

namespace NorraRel
{
    public class BBPopUpManager : MonoBehaviour 
    {
        static BBPopUpManager instance;
        public GameObject rootObject;
        public BBPopUpUIController controller;
        
        private bool isShowingAutoHide = false;



        /// <summary>
        /// Looks for an existing manager in the scene before creating one, and a created manager's
        /// object is kept across scene loads. Awake also assigns instance, so the last manager to
        /// wake replaces the cached one.
        /// </summary>
        public static BBPopUpManager Instance 
        {
            get 
            {
                
                if (instance == null) 
                {
                    instance = FindObjectOfType(typeof(BBPopUpManager)) as BBPopUpManager;
                    
                    // If it is still null, create a new instance
                    if (instance == null) 
                    {
                        GameObject manager = new GameObject("BBPopUpManager");
                        instance = manager.AddComponent(typeof(BBPopUpManager)) as BBPopUpManager;
                        GameObject.DontDestroyOnLoad(instance);
                    }

                }
                        return instance;

            }
        }

        /// <summary>
        /// Loads the PersistentRoot prefab from Resources when no root is assigned, activates it
        /// and keeps it across scene loads. The controller must be found here, because every
        /// forwarding method dereferences it.
        /// </summary>
        void Awake()
        {
            instance = this;

            if (rootObject == null)
            {
                rootObject = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PersistentRoot"));
            }

            rootObject.SetActive(true);
            controller = rootObject.GetComponentInChildren<BBPopUpUIController>();
            DontDestroyOnLoad(rootObject);
        }

        // Use this for initialization
        void Start () {
        
        }
    
        // Update is called once per frame
        void Update () {
        
        }

        /// <summary>
        /// Reports the controller object's own active flag, which the controller's Reset clears
        /// when a slide-out finishes.
        /// </summary>
        public bool isPopupVisable()
        {
            return controller.gameObject.activeSelf;

        }

        public void init() {}

        /// <summary>
        /// Called by name through Invoke. It clears the flag first so ShowMessage accepts messages
        /// again, then starts the slide-out.
        /// </summary>
        void AutoHide()
        {
            isShowingAutoHide = false;
            HidePopup();
        }

        /// <summary>
        /// Starts the controller's slide-out. Passing quick shortens it from 0.5 s to 0.25 s.
        /// </summary>
        public void HidePopup(bool quick = false) {
            controller.AnimateQuickMsgOut(quick);
        }

        /// <summary>
        /// Trophy and tutorial arguments reach only the first attempt; DelayLaunch retries as a
        /// plain message. For example, ShowMessage("Saved") with no callbacks sets
        /// isShowingAutoHide and hides after 4 s.
        /// </summary>
        public void ShowMessage(string msg, System.Action accept = null, System.Action decline = null, bool tutorialMessage = false, bool trophyPopup = false, string trophySpriteName = null, float autohideTime = -1) {
            if (isShowingAutoHide)
                return;

            controller.gameObject.SetActive(true);
            if (!controller.ShowMessage(msg, accept, decline, tutorialMessage, trophyPopup, trophySpriteName)) {
                StartCoroutine(DelayLaunch(msg, accept, decline));
            }

            // An autohideTime of 0 or less means no explicit time. In that case the 4 s hide
            // applies only when there are no callbacks and the message is not a tutorial, and
            // otherwise nothing is scheduled.
            if (autohideTime > 0) {
                isShowingAutoHide = true;
                Invoke("AutoHide", autohideTime);
            } else if (accept == null && decline == null && tutorialMessage == false) {
                isShowingAutoHide = true;
                Invoke("AutoHide", 4.0f);
            } else {

            }
        }

        public void ShowLoading(string text) {
            controller.ShowFullScreenCover(text);
        }
        
        public void HideLoading() {
            controller.HideFullScreenCover();
        }

        /// <summary>
        /// Retries without limit, two seconds apart, until the controller accepts the message. Each
        /// retry starts a new coroutine.
        /// </summary>
        IEnumerator DelayLaunch(string msg, System.Action accept = null, System.Action decline = null) {

            yield return new WaitForSeconds(2f);
            controller.gameObject.SetActive(true);
            if (!controller.ShowMessage(msg, accept, decline)) {
                StartCoroutine(DelayLaunch(msg, accept, decline));
            }
        }
    }
}
