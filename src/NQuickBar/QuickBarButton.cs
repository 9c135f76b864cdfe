/*
 * Drives one quick-bar button for a single block type. When PLAYER_BUILDING_SET arrives, the
 * button records the tower and listens to its block events. UpdateButtonStatus then recounts that
 * type's blocks and sets the icon, count label, pulse and pressable flag. A press picks the next
 * active block of the type that has no cooldown, round-robin, and fires a BlockPressMessage on it.
 * It also deselects the block this button picked before. Each press broadcasts
 * QUICKBUTTON_PRESSED, and every other button then turns off the slingshot of its own selected
 * block.
 */
using UnityEngine;
using System.Collections.Generic;

using NListeningComponent;
using NUtilities;
using NEventSystem;
using NGridBuilding;
using NBlockInput;
using NGridBlocks;
using NBlockCharge;
using NSlingshotVisualization;
using NSelectApplyInput;

namespace NQuickBar
{
    public class QuickBarButton : ListeningComponent
    {
        /// <summary>
        /// Shared by all buttons; a press sets it and UnselectBool clears it 0.2 seconds later.
        /// </summary>
        public static bool quickBarPressedRecently = false;


        [SerializeField] EBlockType blockType;
        [SerializeField] GameObject selection;
        [SerializeField] GameObject activeIcon;
        [SerializeField] GameObject deactiveIcon;
        [SerializeField] GameObject destroyedIcon;
        [SerializeField] GameObject countBackground;
        [SerializeField] UILabel countLabel;
        [SerializeField] TweenColor pulser;

        /// <summary>
        /// The tower GameObject, taken from the sender of PLAYER_BUILDING_SET; it stays null until
        /// that event arrives.
        /// </summary>
        GameObject tower;

        /// <summary>
        /// Index in the blocks-of-type list where the next press starts its search; it wraps to 0
        /// once it passes the end.
        /// </summary>
        int nextBlock = 0;

        /// <summary>
        /// The block this button last pressed; it is compared on the next press so the previous one
        /// can be deselected.
        /// </summary>
        GameObject selectedBlock = null;

        /// <summary>
        /// True only after a status update that found at least one active block of this type with
        /// no cooldown; OnPress ignores input while it is false.
        /// </summary>
        bool pressable = false;

        void TurnOnPulse()
        {
            if (pulser)
            {
                pulser.style = UITweener.Style.PingPong;
                pulser.enabled = true;
            }
        }

        /// <summary>
        /// Resets the colour to the tween's start value so that stopping does not freeze it
        /// mid-pulse.
        /// </summary>
        void TurnOffPulse()
        {
            if (pulser)
            {
                pulser.value = pulser.from;
                pulser.enabled = false;
            }
        }
        
        /// <summary>
        /// These three icon methods each show exactly one icon and hide the other two, skipping any
        /// that are not assigned.
        /// </summary>
        void ShowActiveIcon()
        {
            if (activeIcon)
            {
                activeIcon.SetActive(true);
            }
            
            if (deactiveIcon)
            {
                deactiveIcon.SetActive(false);
            }
            
            if (destroyedIcon)
            {
                destroyedIcon.SetActive(false);
            }
        }
        
        void ShowDeactiveIcon()
        {
            if (activeIcon)
            {
                activeIcon.SetActive(false);
            }

            if (deactiveIcon)
            {
                deactiveIcon.SetActive(true);
            }

            if (destroyedIcon)
            {
                destroyedIcon.SetActive(false);
            }
        }

        void ShowDestroyedIcon()
        {
            if (activeIcon)
            {
                activeIcon.SetActive(false);
            }

            if (deactiveIcon)
            {
                deactiveIcon.SetActive(false);
            }

            if (destroyedIcon)
            {
                destroyedIcon.SetActive(true);
            }
        }
        
        /// <summary>
        /// Recounts this type's blocks on tower and charge events. For example, 3 blocks with 2
        /// active and 1 of those cooling down give activeCount 2 and chargingCount 1. That shows
        /// the label "2" and the active icon, turns the pulse on and makes the button pressable. If
        /// both active blocks were cooling down, it would show the deactivated icon and no pulse.
        /// </summary>
        void UpdateButtonStatus(object sender, EventMessage message)
        {
            GridBuilding gridBuilding = tower.GetComponent<GridBuilding>();
            if (gridBuilding == null)
            {
                return;
            }

            List<GridBlock> gridBlocksOfType = gridBuilding.GetBlocksByType(blockType);
            
            if (gridBlocksOfType == null || gridBlocksOfType.Count <= 0)
            {
                ShowDestroyedIcon();
                
                return;
            }

            int activeCount = 0;
            int chargingCount = 0;

            for (int i = 0; i < gridBlocksOfType.Count; i++)
            {
                GameObject block = gridBlocksOfType[i].gameObject;

                // Inactive blocks count as neither active nor charging, and blocks without a
                // BlockCharge never count as charging.
                if (block.activeSelf)
                {
                    ++activeCount;

                    BlockCharge charge = block.GetComponent<BlockCharge>();
                    if (charge && charge.Cooldown > 0)
                    {
                        ++chargingCount;
                    }
                }
            }

            if (activeCount > 0)
            {
                // UPDATE LABEL
                if (countBackground != null && countLabel != null)
                {
                    // The count is shown only for two or more active blocks.
                    if (activeCount > 1)
                    {
                        countBackground.SetActive(true);
                        countLabel.text = string.Format("{0}", activeCount);
                    }

                    else
                    {
                        countBackground.SetActive(false);
                    }
                }

                if (chargingCount == activeCount)
                {
                    ShowDeactiveIcon();

                    TurnOffPulse();

                    pressable = false;
                }

                else
                {
                    ShowActiveIcon();

                    TurnOnPulse();

                    pressable = true;
                }

                return;
            }



            // Reached when blocks of the type exist but none is active, so the button shows as
            // destroyed.
            pressable = false;

            // UPDATE LABEL
            if (countBackground != null && countLabel != null)
            {
                countBackground.SetActive(false);
            }

            TurnOffPulse();

            ShowDestroyedIcon();
        }
        
        /// <summary>
        /// The sender is the tower itself. The button subscribes to its block events and then
        /// refreshes at once, so it is correct before any block event fires.
        /// </summary>
        void OnPlayerBuildingSet(object sender, EventMessage message)
        {
            tower = (GameObject)sender;
            
            EventSystem eventSystem = tower.GetComponent<EventSystem>();
            if (eventSystem)
            {
                eventSystem.Listen(EEventType.PLACE_BLOCK, UpdateButtonStatus);
                eventSystem.Listen(EEventType.REMOVE_BLOCK, UpdateButtonStatus);
                eventSystem.Listen(EEventType.POST_DESTROY_BLOCK, UpdateButtonStatus);
                eventSystem.Listen(EEventType.REVIVE_BLOCK, UpdateButtonStatus);
            }

            UpdateButtonStatus(sender, message);
        }

        void UnselectBool()
        {
            quickBarPressedRecently = false;
        }

        void OnPress(bool isPressed)
        {
            if (!pressable)
                return;
            // In the Practice level, until the tutorial is marked done, the catapult button works
            // only at stored step 7 or later. At step 7 it advances the step to 8 and schedules
            // the tutorial's delayed finish; from step 8 on, the press continues normally.
            if (PlayerPrefs.GetInt("TutorialPlayStepDone", 0) != 1 && blockType == EBlockType.CATAPULT && Application.loadedLevelName == "Practice")
            {
                if (PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) == 7)
                {
                    PlayerPrefs.SetInt("TutorialPlayStepFinished", 8);
                    StartCoroutine(TutorialManager.Instance.DelayedDone(0.5f)); 
                }
                else if (PlayerPrefs.GetInt("TutorialPlayStepFinished", 0) >= 8)
                { 
                    // Tutorial is past this step; carry on
                }
                else
                {
                    return;
                }
            }
            if (isPressed)
            {
                if (selection)
                {
                    selection.SetActive(true);
                }

                GridBuilding gridBuilding = tower.GetComponent<GridBuilding>();
                if (!gridBuilding)
                {
                    return;
                }

                // Raised for 0.2 seconds through Invoke of UnselectBool.
                quickBarPressedRecently = true;
                Invoke("UnselectBool", 0.2f);

                List<GridBlock> gridBlocksOfType = gridBuilding.GetBlocksByType(blockType);
                
                if (gridBlocksOfType != null && gridBlocksOfType.Count > 0)
                {
                    EventSystem.GlobalFire(gameObject, EEventType.QUICKBUTTON_PRESSED);

                    GameObject lastBlock = selectedBlock;
                    BlockCharge charge;
                    
                    // Round-robin search from nextBlock. For example, with 3 blocks, nextBlock 1,
                    // block 1 cooling down and block 2 ready, it picks block 2 and leaves
                    // nextBlock at 3, so the next press wraps to 0. The loop ends only when it
                    // finds an active block with no cooldown, and it relies on the pressable check
                    // above to know one existed.
                    do
                    {
                        if (nextBlock >= gridBlocksOfType.Count)
                        {
                            nextBlock = 0;
                        }
                    
                        selectedBlock = gridBlocksOfType[nextBlock].gameObject;
                    
                        charge = selectedBlock.GetComponent<BlockCharge>();
                    
                        ++nextBlock;
                    }
                    while (!selectedBlock.activeSelf || (charge && charge.Cooldown > 0.0f));               
                    
                    // nextBlock has already moved past the choice, so nextBlock - 1 is the
                    // selected index.
                    Util.Log ("Selected blocK: {0}", nextBlock - 1);

                    // When the choice moves to a different block, the old block's slingshot is
                    // turned off and the old block is deselected.
                    if (lastBlock != selectedBlock && lastBlock)
                    {
                        SlingshotVisualization lastSlingshot = lastBlock.GetComponent<SlingshotVisualization>();
                        if (lastSlingshot)
                        {
                            lastSlingshot.TurnOff();
                        }

                        SelectApplyInput selectInput = lastBlock.GetComponent<SelectApplyInput>();
                        if (selectInput)
                        {
                            selectInput.Deselect(true);
                        }
                    }
                    
                    EventSystem eventSystem = selectedBlock.GetComponent<EventSystem>();
                    if (eventSystem)
                    {
                        // The button is the sender, and the press carries a zero position with a
                        // pressed state of true.
                        eventSystem.Fire(gameObject, new BlockPressMessage(selectedBlock.GetComponent<GridBlock>(), Vector3.zero, true));
                    }
                }
            }

            else
            {
                if (selection)
                {
                    selection.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Turns off the selected block's slingshot but keeps selectedBlock, so the next press
        /// still starts from it.
        /// </summary>
        void Unpress()
        {
            if (selectedBlock)
            {
                SlingshotVisualization slingshot = selectedBlock.GetComponent<SlingshotVisualization>();
                if (slingshot)
                {
                    slingshot.TurnOff();
                }
            }
        }

        /// <summary>
        /// Every button receives the broadcast; the sender ignores its own press and all the others
        /// unpress.
        /// </summary>
        void OnQuickButtonPressed(object sender, EventMessage message)
        {
            GameObject pressedButton = (GameObject)sender;
            if (pressedButton == gameObject)
            {
                return;
            }

            Unpress();
        }

        /// <summary>
        /// Only global events are subscribed here; the tower's block events are added in
        /// OnPlayerBuildingSet once the tower is known.
        /// </summary>
        protected override void Listen()
        {
            EventSystem.GlobalListen(EEventType.PLAYER_BUILDING_SET, OnPlayerBuildingSet);
            
            EventSystem.GlobalListen(EEventType.BLOCK_CHARGING, UpdateButtonStatus);
            EventSystem.GlobalListen(EEventType.BLOCK_CHARGED, UpdateButtonStatus);
            
            EventSystem.GlobalListen(EEventType.QUICKBUTTON_PRESSED, OnQuickButtonPressed);
        }
        
        protected override void StopListening()
        {
            EventSystem.GlobalStopListening(EEventType.PLAYER_BUILDING_SET, OnPlayerBuildingSet);
            
            EventSystem.GlobalStopListening(EEventType.BLOCK_CHARGING, UpdateButtonStatus);
            EventSystem.GlobalStopListening(EEventType.BLOCK_CHARGED, UpdateButtonStatus);
            
            EventSystem.GlobalStopListening(EEventType.QUICKBUTTON_PRESSED, OnQuickButtonPressed);
            // Tower subscriptions exist only if PLAYER_BUILDING_SET has arrived, so they are
            // removed only when tower is set.
            if (tower)
            {
                EventSystem eventSystem = tower.GetComponent<EventSystem>();
                if (eventSystem)
                {
                    eventSystem.StopListening(EEventType.PLACE_BLOCK, UpdateButtonStatus);
                    eventSystem.StopListening(EEventType.REMOVE_BLOCK, UpdateButtonStatus);
                    eventSystem.StopListening(EEventType.POST_DESTROY_BLOCK, UpdateButtonStatus);
                    eventSystem.StopListening(EEventType.REVIVE_BLOCK, UpdateButtonStatus);
                }
            }
        }
    }
}
