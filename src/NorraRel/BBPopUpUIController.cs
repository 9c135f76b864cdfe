/*
 * Drives the popup window, trophy window and full-screen loading cover with iTween moves and NGUI
 * alpha tweens. ShowMessage sets the text and buttons, slides a window into view, and sets
 * inProgress so later non-tutorial messages are refused until Reset runs. Reset runs only as the
 * oncomplete callback of the slide-out started by AnimateQuickMsgOut, which is called by the
 * accept and decline handlers and by the manager's hide request. The loading cover slides two
 * panels to the centre with a fading label. HideFullScreenCover slides them apart before HideAll
 * deactivates them, and a new ShowFullScreenCover cancels a pending hide.
 */
using UnityEngine;

namespace NorraRel
{
    public class BBPopUpUIController : MonoBehaviour {

        public GameObject acceptBtn;
        public GameObject declineBtn;
        public GameObject acceptSingleBtn;
        public GameObject quickMessageWindow;
        public UILabel messageText;

        public GameObject loadingWindow;
        public GameObject loadingWindow2;
        public UILabel loadingLabel;

        public GameObject tutorialBacker;
        public GameObject trophyWindow;
        public UILabel trophyLabel;
        public UILabel trophyTitle;
        public UISprite trophySprite;
        /// <summary>
        /// Sprites that RandomizeLoad sets to one shared sprite name.
        /// </summary>
        public UISprite[] loadingBlocks;

        /// <summary>
        /// Callbacks stored from the last message that had them. Neither Reset nor a message
        /// without callbacks clears them, so AnimateQuickMsgIn's null check sees earlier values.
        /// </summary>
        System.Action acceptAction;
        System.Action declineAction;
        /// <summary>
        /// Set only by the non-trophy branch of ShowMessage and cleared by Reset. While it is set,
        /// ShowMessage refuses everything except tutorial messages.
        /// </summary>
        private bool inProgress = false;
        /// <summary>
        /// When true, AnimateQuickMsgIn starts no slide-out, so the window stays until a button
        /// press or the manager hides it.
        /// </summary>
        private bool isTutorial = false;
        
        /// <summary>
        /// Stops HideFullScreenCover from restarting while a hide is pending. It is cleared by
        /// HideAll or by a new ShowFullScreenCover.
        /// </summary>
        private bool isAnimating = false;

        /// <summary>
        /// Local Y the windows slide out to. Both branches of ShowMessage set it to 300 before any
        /// animation reads it.
        /// </summary>
        private float yHiddenPos;

        /// <summary>
        /// Returns false without changing anything when a non-tutorial message arrives while one is
        /// in progress, and the manager then retries. Otherwise it returns true.
        /// </summary>
        public bool ShowMessage(string msg, System.Action accept = null, System.Action decline = null, bool tutorialMessage = false, bool trophyPopup = false, string trophySpriteName = null) {
            if (inProgress && !tutorialMessage)
                return false;

            // Normal message: reset the layout, park the window at the hidden Y, then pick buttons
            // from the callbacks given.
            if (!trophyPopup) {
                quickMessageWindow.transform.localScale = Vector3.one;
                messageText.transform.localPosition = new Vector3(-1, -65, 0);
                messageText.fontSize = 30;
                messageText.height = 100;
                yHiddenPos = 300f;
                isTutorial = tutorialMessage;
                
                
                
                tutorialBacker.SetActive(false);
                quickMessageWindow.transform.localPosition = new Vector3(0, yHiddenPos, 0);
                
                gameObject.SetActive(true);
                quickMessageWindow.SetActive(true);
                inProgress = true;

                messageText.text = msg;

                // Both callbacks show accept and decline. Accept alone shows only the single
                // accept button. Decline alone shows only decline. Neither shows no buttons and
                // lowers the text.
                if (accept != null && decline != null) {
                    acceptAction = accept;
                    acceptBtn.SetActive(true);
                } else {
                    acceptBtn.SetActive(false);
                    acceptSingleBtn.SetActive(false);
                }

                if (accept != null && decline == null) {
                    acceptAction = accept;
                    acceptSingleBtn.SetActive(true);
                } else {
                    acceptSingleBtn.SetActive(false);
                }

                if (decline != null) {
                    declineAction = decline;
                    declineBtn.SetActive(true);
                } else
                    declineBtn.SetActive(false);

                if (decline == null && accept == null) {
                    // With no buttons the label moves from y=-65 to y=-101. The later height
                    // assignment of 100 is the one that remains.
                    messageText.transform.localPosition = new Vector3(-1, -101, 0);
                    messageText.height = 172;
                    messageText.fontSize = 30;
                    messageText.height = 100;
                }

                AnimateQuickMsgIn();
            }
            else
            {
                // Trophy popup: shows the trophy window with the text and sprite. It does not set
                // inProgress or isTutorial and leaves the button state as it was. The sprite name
                // "rankup" selects the congratulations title, and any other name selects the
                // trophy-unlocked title.
                yHiddenPos = 300f;
                messageText.transform.localPosition = new Vector3(-1, -65, 0);
                messageText.fontSize = 30;
                messageText.height = 100;

                trophyWindow.SetActive(true);
                trophyLabel.text = msg;
                trophySprite.spriteName = trophySpriteName;

                if (trophySpriteName == "rankup")
                {
                    trophyTitle.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Congrats");
                }
                else
                {
                    trophyTitle.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Trophy_Unlocked");
                }

                AnimateQuickMsgIn(true);
            }
            
            return true;
        }

        /// <summary>
        /// Slides the chosen window to local (0, 30, 0) over 0.5 s with an overshooting ease, then
        /// decides whether to start the slide-out at once. For a trophy call with the trophy window
        /// active, AnimateQuickMsgOut runs immediately, and its 3 s delay keeps the trophy visible
        /// before it leaves.
        /// </summary>
        private void AnimateQuickMsgIn(bool trophyPopup = false) {
            if (!trophyPopup)
            {
                iTween.MoveTo(quickMessageWindow.gameObject, iTween.Hash("position",new Vector3(0, 30, 0), "time", 0.5f, "easetype", "easeOutBack", "islocal", true, "movetopath",  false));
            }
            else
            {
                if (trophyWindow.gameObject.activeInHierarchy)
                {
                    iTween.MoveTo(trophyWindow.gameObject, iTween.Hash("position",new Vector3(0, 30, 0), "time", 0.5f, "easetype", "easeOutBack", "islocal", true, "movetopath",  false));
                }
                else
                {
                    iTween.MoveTo(quickMessageWindow.gameObject, iTween.Hash("position",new Vector3(0, 30, 0), "time", 0.5f, "easetype", "easeOutBack", "islocal", true, "movetopath",  false));
                }
            }
            
            if (isTutorial)
                return;

            if (trophyPopup && trophyWindow.gameObject.activeInHierarchy) {
                AnimateQuickMsgOut();
            } else if (acceptAction == null && declineAction == null && trophyPopup && !isTutorial) {
                AnimateQuickMsgOut(false, true);
            }
        }

        /// <summary>
        /// Slides a window back to yHiddenPos and calls Reset on this object when the tween
        /// finishes. The tween takes 0.5 s, or 0.25 s when quick. If the trophy window is inactive
        /// and autoClose is false, the message window leaves at once. If the trophy window is
        /// active, it leaves after 3 s. Otherwise the message window leaves after 4 s.
        /// </summary>
        public void AnimateQuickMsgOut(bool quick = false, bool autoClose = false) 
        {
            float speed = 0.5f;
            if (quick)
                speed = 0.25f;

            if (!trophyWindow.activeInHierarchy && !autoClose)
            {
                iTween.MoveTo(quickMessageWindow.gameObject, iTween.Hash("position",new Vector3(0, yHiddenPos, 0), "time", speed, "easetype", "easeInBack", "islocal", true, "oncomplete", "Reset", "oncompletetarget", this.gameObject, "movetopath",  false));
            }
            else if (trophyWindow.activeInHierarchy)
            {
                iTween.MoveTo(trophyWindow.gameObject, iTween.Hash("position",new Vector3(0, yHiddenPos, 0), "time", speed, "delay", 3.0f, "easetype", "easeInBack", "islocal", true, "oncomplete", "Reset", "oncompletetarget", this.gameObject, "movetopath",  false));  
            } 
            else 
            {
                iTween.MoveTo(quickMessageWindow.gameObject, iTween.Hash("position",new Vector3(0, yHiddenPos, 0), "time", speed, "delay", 4.0f, "easetype", "easeInBack", "islocal", true, "oncomplete", "Reset", "oncompletetarget", this.gameObject, "movetopath",  false));  
            }
        }

        /// <summary>
        /// Tween completion callback. Clearing inProgress here is what lets the next non-tutorial
        /// message through. Button visibility and stored actions are left for the next ShowMessage
        /// to set.
        /// </summary>
        void Reset()
        {

            inProgress = false;
            isTutorial = false;
            quickMessageWindow.SetActive(false);
            trophyWindow.SetActive(false);
            gameObject.SetActive(false);
            
        }

        /// <summary>
        /// The callback runs in the same frame, before Reset. If it shows another non-tutorial
        /// message, the controller refuses it while inProgress is still set, and the manager
        /// retries two seconds later.
        /// </summary>
        public void AcceptPressed() {
            AnimateQuickMsgOut();
            acceptAction();
        }

        public void DeclinePressed() {
            AnimateQuickMsgOut();
            declineAction();
        }

        /// <summary>
        /// Gives every loading block the same sprite name, chosen by the random index. An index
        /// with no matching case leaves the sprites unchanged.
        /// </summary>
        void RandomizeLoad() {
            int rand = NGUITools.RandomRange(0, 4);

            switch (rand)
            {
                case 0:
                    foreach (var block in loadingBlocks)
                    {
                        block.spriteName = "block_iron_P";
                    }
                    break;
                case 1:
                    foreach (var block in loadingBlocks)
                    {
                        block.spriteName = "block_brass_P";
                    }
                    break;
                case 2:
                    foreach (var block in loadingBlocks)
                    {
                        block.spriteName = "block_gold_P";
                    }
                    break;
                case 3:
                    foreach (var block in loadingBlocks)
                    {
                        block.spriteName = "Block_Wood_CoreCover";
                    }
                    break;
                case 4:
                    foreach (var block in loadingBlocks)
                    {
                        block.spriteName = "block_lead_P";
                    }
                    break;
            }
        }

        /// <summary>
        /// New block sprites are chosen only when the cover was hidden, so re-showing an open cover
        /// keeps its look. Stopping both panels' tweens and cancelling HideAll lets this interrupt
        /// a hide in progress. The panels then return to the local origin in 0.35 s, and the label
        /// fades in over 0.2 s after a 0.4 s delay.
        /// </summary>
        public void ShowFullScreenCover(string text = "") {
            if (!loadingWindow.activeInHierarchy) {
                RandomizeLoad();
            }
            iTween.Stop(loadingWindow);
            iTween.Stop(loadingWindow2);
            CancelInvoke("HideAll");
            isAnimating = false;

            loadingWindow.SetActive(true);
            loadingWindow2.SetActive(true);

            loadingLabel.text = text;
            // When the label's world X is negative, its alpha is zeroed first so the fade starts
            // from transparent. Otherwise it fades from its current alpha.
            if (loadingLabel.transform.position.x < 0) {
                loadingLabel.alpha = 0;
            }

            iTween.MoveTo(loadingWindow, iTween.Hash("islocal", true, "position",Vector3.zero, "time", 0.35f, "easetype", iTween.EaseType.easeOutExpo));
            iTween.MoveTo(loadingWindow2, iTween.Hash("islocal", true, "position",Vector3.zero, "time", 0.35f, "easetype", iTween.EaseType.easeOutExpo));
            TweenAlpha.Begin(loadingLabel.gameObject, 0.2f, 1.0f).delay = 0.4f;
        }

        /// <summary>
        /// Ignored while a hide is already pending. The label fades out from 0.9 s to 1.0 s. The
        /// panels slide to x=-1100 and x=1100 between 1.0 s and 1.4 s. HideAll deactivates them at
        /// 1.5 s, after the slides end.
        /// </summary>
        public void HideFullScreenCover() {
            if (isAnimating)
                return;
            isAnimating = true;

            TweenAlpha.Begin(loadingLabel.gameObject, 0.1f, 0.0f).delay = 0.9f;
            iTween.MoveTo(loadingWindow, iTween.Hash("delay", 1.0f, "islocal", true, "position",new Vector3(-1100,0,0), "time", 0.4f, "easetype", iTween.EaseType.easeInExpo));
            iTween.MoveTo(loadingWindow2, iTween.Hash("delay", 1.0f, "islocal", true, "position",new Vector3(1100,0,0), "time", 0.4f, "easetype", iTween.EaseType.easeInExpo));

            Invoke("HideAll", 1.5f);
        }

        /// <summary>
        /// Called by name through Invoke. Clearing isAnimating lets the next HideFullScreenCover
        /// run.
        /// </summary>
        void HideAll() {
            isAnimating = false;
            loadingWindow.SetActive(false);
            loadingWindow2.SetActive(false);
        }

        // Use this for initialization
        void Start () {
            // Removes the BuildMinimapOff preference whenever this controller starts.
            PlayerPrefs.DeleteKey("BuildMinimapOff");
    
        }
    
        // Update is called once per frame
        void Update () {
    
        }

    }


}
