/*
 * One tower save slot in a list. Update clears the centered flag when the list centers another
 * item. Once the slot's child loader has finished, Update validates the building a single time to
 * choose the usability sprite. A tap goes through LoadPopup, which either shows a missing-blocks
 * message or, for a centered slot, opens the list's LoadConfirmation, whose Yes calls Load.
 */
using UnityEngine;
using System;
using NGridBuilding;
using NUtilities;
using NBuildingSaver;
using NBuildingLoader;
using NSceneLoader;
using NNetworkAccount;

namespace NBuildScreen
{
    public class SaveSlot : MonoBehaviour
    {
        [SerializeField]
        private SaveSlotList saveSlotList;

        [SerializeField]
        private UISprite usibilitySymbol;
        [SerializeField]
        private string usableSprite;
        [SerializeField]
        private string unusableSprite;

        [SerializeField]
        private GameObject missingBlocksCannotCraftOverlay;
        [SerializeField]
        private GameObject missingBlocksCanCraftOverlay;
        /// <summary>
        /// Found among the children in Start and null until then; Update, Load and LoadPopup all
        /// read it.
        /// </summary>
        private BuildingLoader loader;

        /// <summary>
        /// Limits the block validation in Update to a single run per slot.
        /// </summary>
        private bool isValidated = false;

        /// <summary>
        /// OnFinished is the only place here that sets it true, and Update clears it when the list
        /// centers an object with a different name. LoadPopup opens the confirmation only while it
        /// is true.
        /// </summary>
        public bool isCentered = false;

        public SaveSlotList SaveSlotList
        {
            get
            {
                return saveSlotList;
            }
            set
            {
                saveSlotList = value;
            }
        }

        void Start()
        {
            loader = this.GetComponentInChildren<BuildingLoader>();
        }

        void Update()
        {
            // Names are compared, not objects, so a slot that shares its name with the centered
            // object keeps its flag.
            if(saveSlotList && saveSlotList.centerOnChild && saveSlotList.centerOnChild.centeredObject
                && saveSlotList.centerOnChild.centeredObject.name != this.gameObject.name)
            {
                isCentered = false;
            }

            if (loader && loader.IsLoaded && !isValidated)
            {
                GridBuilding building = this.GetComponentInChildren<GridBuilding>();

                if(building)
                {
                    // Any block reported by ValidateBlocksForBuild marks the slot unusable; an
                    // empty result marks it usable.
                    if (building.ValidateBlocksForBuild().Count > 0)
                    {
                        if (usibilitySymbol)
                        {
                            usibilitySymbol.spriteName = unusableSprite;
                        }
                    }
                    else
                    {
                        if (usibilitySymbol)
                        {
                            usibilitySymbol.spriteName = usableSprite;
                        }
                    }
                }

                // Set even when no GridBuilding child is found, so validation is never retried.
                isValidated = true;
            }
        }

        private void OnFinished()
        {
            isCentered = true;
        }

        /// <summary>
        /// The list is told about the child loader before this slot's loader reloads its building
        /// with true as the second argument.
        /// </summary>
        public void Load()
        {
            Util.Log("SaveSlot Load");
            saveSlotList.Load(this.GetComponentInChildren<BuildingLoader>());
            if (loader)
            {
                loader.Load(loader.GetComponent<GridBuilding>(), true, false);
            }
        }

        /// <summary>
        /// Checks run in order. The cannot-craft overlay swallows the tap. The can-craft overlay
        /// shows a message and stops. Only otherwise does a centered slot open the confirmation.
        /// Both overlays are read without null checks, so they must be assigned.
        /// </summary>
        public void LoadPopup()
        {
            if (missingBlocksCannotCraftOverlay.activeSelf)
            {
                return;
            }
            else if (missingBlocksCanCraftOverlay.activeSelf)
            {
                // A craftingCost of -2 shows the invalid-tower message, and -1 shows the
                // missing-block count alone. Any other value offers QuickBuild: 3 missing blocks
                // at a cost of 150 put 3 in place of <MISSING_COUNT> and 150 in place of
                // <CRYSTAL_AMOUNT>.
                if(loader.craftingCost == -2)
                {
                    NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Invalid_Tower"), new Action(this.saveSlotList.SelectNo), null, false, false, null, -1);
                }
                else if(loader.craftingCost != -1)
                {
                    string text = LocalizationController.Instance().LocalizedString("LOC_KEY_Missing_Block1");
                    text = text.Replace("<MISSING_COUNT>", loader.missingBlocks.Count.ToString());
                    text = text.Replace("<CRYSTAL_AMOUNT>", loader.craftingCost.ToString());
                    NorraRel.BBPopUpManager.Instance.ShowMessage(text, new Action(this.saveSlotList.QuickBuild), new Action(this.saveSlotList.SelectNo), false, false, null, -1);
                }
                else
                {
                    string text = LocalizationController.Instance().LocalizedString("LOC_KEY_Missing_Block2");
                    text = text.Replace("<MISSING_COUNT>", loader.missingBlocks.Count.ToString());
                    NorraRel.BBPopUpManager.Instance.ShowMessage(text, new Action(this.saveSlotList.SelectNo), null, false, false, null, -1);
                }
               
                return;
            }
            if (!isCentered)
            {
                return;
            }

            saveSlotList.LoadConfirmation.SaveSlot = this;
            saveSlotList.LoadConfirmation.gameObject.SetActive(true);
        }

        public void UnlockPopup()
        {
            saveSlotList.UnlockPopup();
        }

        /// <summary>
        /// Each overlay is checked for null before it is hidden, so unassigned overlays are allowed
        /// here.
        /// </summary>
        public void TurnOffOverlays()
        {
            if (missingBlocksCannotCraftOverlay)
            {
                missingBlocksCannotCraftOverlay.SetActive(false);
            }
            if (missingBlocksCanCraftOverlay)
            {
                missingBlocksCanCraftOverlay.SetActive(false);
            }

        }
    }
}
