/*
 * A confirmation popup that spends in-game currency either to finish a crafting slot immediately
 * or to unlock another slot. InitUnlock or Init fills the labels, hides the manager's resource
 * grid and shows the popup. ConfirmButtonPressed refreshes user data, arms two timers and
 * continues in the matching phase callback. That callback checks the balance: with enough funds it
 * deducts the cost, then adds or processes a slot and ends in UpdateGameData; otherwise it opens
 * the store. isProcessing blocks re-entry across the whole chain until an exit path clears it.
 */
using System.Collections.Generic;
using NNetworkAccount;
using UnityEngine;

public class ConfirmationController : MonoBehaviour
{
	private CraftingManager cManager;

	public UILabel costLabel;

	public UILabel purchaseLabel;

	/// <summary>
	/// The cost is compared against the balance and then deducted as a negative amount; for
	/// example, a cost of 50 becomes AddCurrencey(-50).
	/// </summary>
	private int costToComplete;

	/// <summary>
	/// This is set only by Init and read only by ProcessingOfSlotForce; InitUnlock leaves it
	/// unchanged.
	/// </summary>
	private CraftingSlotModel slotModel;

	/// <summary>
	/// This is set on confirm and cleared by NoResponse, by either insufficient-balance branch or
	/// by UpdateGameData; while it is set, both Init methods, confirm and cancel do nothing.
	/// </summary>
	private bool isProcessing;

	/// <summary>
	/// When true, QuickCompletePhase3 (add a slot) runs after the data refresh; when false,
	/// QuickCompletePhase2 (finish slotModel) runs.
	/// </summary>
	private bool isUnlockProcess;

	public void InitUnlock(CraftingManager cm, int cost)
	{
		if (isProcessing)
		{
			return;
		}
		isProcessing = false;
		isUnlockProcess = true;
		costToComplete = cost;
		cManager = cm;
		costLabel.text = cost.ToString();
		purchaseLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_FinishNow");
		cManager.craftingResourceGrid.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
	}

	public void Init(int cost, CraftingSlotModel sm, CraftingManager cm)
	{
		if (!isProcessing)
		{
			costToComplete = cost;
			slotModel = sm;
			cManager = cm;
			isProcessing = false;
			isUnlockProcess = false;
			costLabel.text = cost.ToString();
			cManager.craftingResourceGrid.gameObject.SetActive(false);
			purchaseLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_FinishNow");
			base.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Before purchasing, when the craft tutorial is not marked done, particular saved step values
	/// either finish the tutorial or show its next step.
	/// </summary>
	public void ConfirmButtonPressed()
	{
        if (!isProcessing)
        {
            isProcessing = true;
            if (PlayerPrefs.GetInt("TutorialCraftStepDone", 0) != 1)
            {
                if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 3)
                {
                    TutorialManager.Instance.Done(0);
                }
                else if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 9)
                {
                    TutorialManager.Instance.ShowTutorial(40, "craft");
                }
                else if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 13)
                {
                    TutorialManager.Instance.Done(0);
                }
            }
            // The phase callback runs only when UpdateUserData calls back. The 30-second label
            // change and the 40-second failure fallback stay armed until UpdateGameData or a
            // low-balance branch cancels them.
            if (!isUnlockProcess)
            {
                purchaseLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
                NetworkAccount.Instance.UpdateUserData(QuickCompletePhase2);
                Invoke("NoResponse", 40f);
                Invoke("TimeOutShow", 30f);
            }
            else
            {
                purchaseLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
                NetworkAccount.Instance.UpdateUserData(QuickCompletePhase3);
                Invoke("NoResponse", 40f);
                Invoke("TimeOutShow", 30f);
            }
        }
    }

	/// <summary>
	/// This fallback runs when no completion arrives within 40 seconds. It clears the shared popup
	/// flag, restores the grid, shows an error message and hides the popup.
	/// </summary>
	private void NoResponse()
	{
		Debug.LogError("No response from Hydra within 40 seconds...");
		CraftingManager.otherPopupShowing = false;
		isProcessing = false;
		cManager.craftingResourceGrid.gameObject.SetActive(true);
		NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Error"), Dismiss);
		if (base.gameObject != null)
		{
			base.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// The error message needs a callback, but dismissing it requires no further work.
    /// </summary>
    private void Dismiss()
    {

    }

	private void TimeOutShow()
	{
		purchaseLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Timing_Out");
	}

	/// <summary>
	/// With a balance of 120 and a cost of 100, this logs the event, deducts 100, then adds a slot.
	/// With a balance of 80, it cancels both timers, opens the store and closes the popup.
	/// </summary>
	private void QuickCompletePhase3()
	{
		if (NetworkAccount.Instance.GetCurrenceyBalance() >= (long)costToComplete)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Cost", costToComplete.ToString());
			FlurryAnalytics.Instance().LogEvent("Purchased_Craft_Slot", dictionary);
			NetworkAccount.Instance.AddCurrencey(-costToComplete, ProcessingOfSlotForce2);
			return;
		}
		CancelInvoke("NoResponse");
		CancelInvoke("TimeOutShow");
		isProcessing = false;
		FFIAPManager.Instance.ShowStore();
		cManager.craftingResourceGrid.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}

	public void PurchaseCancelPressed()
	{
		if (!isProcessing)
		{
			CraftingManager.otherPopupShowing = false;
			cManager.craftingResourceGrid.gameObject.SetActive(true);
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// This mirrors QuickCompletePhase3, but the event name depends on whether the tutorial key
	/// exists at all, and the deduction leads to processing slotModel.
	/// </summary>
	private void QuickCompletePhase2()
	{
		if (NetworkAccount.Instance.GetCurrenceyBalance() >= (long)costToComplete)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Cost", costToComplete.ToString());
			if (PlayerPrefs.HasKey("TutorialCraftStepDone"))
			{
				FlurryAnalytics.Instance().LogEvent("Purchased_Craft_Hurry", dictionary);
			}
			else
			{
				FlurryAnalytics.Instance().LogEvent("Purchased_Craft_Hurry-Tutorial", dictionary);
			}
			NetworkAccount.Instance.AddCurrencey(-costToComplete, ProcessingOfSlotForce);
			return;
		}
		CancelInvoke("NoResponse");
		CancelInvoke("TimeOutShow");
		isProcessing = false;
		FFIAPManager.Instance.ShowStore();
		cManager.craftingResourceGrid.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}

	private void ProcessingOfSlotForce2()
	{
		NetworkAccount.Instance.AddCraftingSlot(UpdateGameData);
	}

	private void ProcessingOfSlotForce()
	{
		NetworkAccount.Instance.ProccessCraftingSlots(slotModel, UpdateGameData, true);
	}

	/// <summary>
	/// This is the final step of both purchase chains. Timer cancellation is wrapped so that a
	/// failure is only logged, then the flags are cleared, the popup is hidden and the manager
	/// reloads game data.
	/// </summary>
	private void UpdateGameData()
	{
		try
		{
			CancelInvoke("NoResponse");
			CancelInvoke("TimeOutShow");
		}
		catch
		{
			Debug.LogError("Confirmation Controller Not longer in play");
		}
		CraftingManager.otherPopupShowing = false;
		isProcessing = false;
		if (base.gameObject != null)
		{
			base.gameObject.SetActive(false);
		}
		cManager.GetGameData();
	}
}
