/*
 * Drives one crafting slot button. SetItem or SetAsLock configures the slot, and SetItem asks the
 * server for fresh user data; ServerUpdatedCallBack then shows either an empty slot or the crafted
 * item with a countdown. Update ticks a locally held copy of server time once per second, and
 * GetTimeRemaining turns it into a label, a quick-complete price and, at zero, the ready state.
 * OnClick sends a press to one of three paths: collecting a ready item, buying a locked slot, or
 * opening the quick-complete confirm popup. Collection ends in UpdateGameData, which clears the
 * busy flag and asks the manager to reload.
 */
using System;
using UnityEngine;
using NNetworkAccount;

public class CraftingSlotController : MonoBehaviour {
	CraftingManager cManger;
	public CraftingSlotModel slotModel;
	
	public UILabel debugLabel;
	public UILabel timeRemainingLabel;
	public UILabel quickCompLabel;
	public UISprite iconSprite;
	public GameObject normalSprite;
	public GameObject lockSprite;
	public GameObject glowSprite;
	
	public bool inUse;
	
	public GameObject quickCompleteButton;
	/// <summary>
	/// Seconds left until Update next advances now by one second; it is reset to 1 on every tick.
	/// </summary>
	float countdown = 1f;
	
	bool isReady;
	bool isLockButton;
	int costToComplete;
	/// <summary>
	/// Server time captured in ServerUpdatedCallBack, then advanced locally by Update rather than
	/// read again from the server.
	/// </summary>
	DateTime now;
	/// <summary>
	/// Stays false for three seconds after Start, so OnClick ignores presses until CanNowPress
	/// runs.
	/// </summary>
	bool delayOkay;
	
	public void SetItem(CraftingSlotModel sm, CraftingManager m)
	{
		cManger = m;
		slotModel = sm;
		if (glowSprite != null)
			glowSprite.SetActive(false);
		quickCompleteButton.SetActive(false);
		iconSprite.gameObject.SetActive(false);
		timeRemainingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Connecting");
		if (debugLabel != null)
			debugLabel.text = string.Empty;
		// Labels keep the connecting text until this callback fires with the current server time.
		NetworkAccount.Instance.UpdateUserData(ServerUpdatedCallBack);
	}
	
	public void SetAsLock(CraftingManager m)
	{
		name = "Unlock Slot";
		cManger = m;
		if (glowSprite != null)
			glowSprite.SetActive(false);
		lockSprite.SetActive(true);
		iconSprite.gameObject.SetActive(false);
		timeRemainingLabel.gameObject.SetActive(false);
		isLockButton = true;
		quickCompleteButton.SetActive(false);
	}
	
	void ServerUpdatedCallBack()
	{
		now = NetworkAccount.Instance.currentTime;
		if (slotModel.itemInSlot == PlaceableItems.DoNothing)
		{
			if (glowSprite != null)
				glowSprite.SetActive(false);
			iconSprite.spriteName = null;
			if (iconSprite != null)
				iconSprite.gameObject.SetActive(false);
			timeRemainingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Open");
			if (quickCompleteButton!= null)
				quickCompleteButton.SetActive(false);
		}
		else
		{	
			if (PlayerPrefs.GetInt("TutorialCraftStepDone", 0) != 1)
				if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 2)
				{
					PlayerPrefs.SetInt("TutorialCraftStepFinished",3);
					TutorialManager.Instance.ShowTutorial(21, "craft");
				}
			
			inUse = true;
			if (iconSprite != null)
			{
				iconSprite.gameObject.SetActive(true);
				iconSprite.spriteName = slotModel.itemInSlot.ToString();
			}
			if (glowSprite != null)
				glowSprite.SetActive(true);
			if (debugLabel != null)
				debugLabel.text = slotModel.itemInSlot.ToString();
			
			quickCompleteButton.SetActive(true);
			
			TimeSpan ts = slotModel.completionTime.Subtract(now);
			// Whole minutes left plus one, e.g. 1h 30m 20s gives 91, so the notification is
			// scheduled at or after completion.
			int totalTime = ts.Hours*60+ts.Minutes + 1;
			
			if (timeRemainingLabel != null)
				timeRemainingLabel.text = GetTimeRemaining();
			
			BBLocalNotification.Instance.SetLocalNotification("Fortress Fury", "Your "+ slotModel.itemInSlot.ToString() + " is ready to collect!", totalTime);
		}
	}
	
	string GetTimeRemaining()
	{
		TimeSpan ts = slotModel.completionTime.Subtract(now);
		// Reaching zero flips the slot to ready, which also stops Update's countdown, since Update
		// requires !isReady.
		if (ts.Seconds <= 0 && ts.Minutes <= 0 && ts.Hours <= 0)
		{
			inUse = false;
			isReady = true;
			quickCompleteButton.SetActive(false);
			return LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Complete");
		}
		// Price is the per-hour rate times hours, plus a fraction of the rate for minutes, rounded
		// up; seconds are ignored. With rate 10 and 1h 30m left: 10 + 10*0.5 = 15.
		int newCost = Mathf.CeilToInt((ts.Hours * GameDataManager.Instance().fastCompleteCostPerHour + GameDataManager.Instance().fastCompleteCostPerHour * ((float) ts.Minutes/60)));		
		if (costToComplete != newCost)
		{
			costToComplete = newCost;
			quickCompLabel.text = costToComplete.ToString();			
		}
		
		// Under a minute the formula above yields 0, so the price is forced to 1.
		if (ts.Minutes <= 0 && ts.Hours <= 0 && ts.Seconds > 0)
		{
			costToComplete = 1;
			quickCompLabel.text = costToComplete.ToString();
		}
		
		
		return string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
	}
	
	void OnClick()
	{
		if(!delayOkay || CraftingManager.justCrafted)
			return;
		
		if (isReady && !inUse)
		{
			NetworkAccount.Instance.UpdateUserData(ProcessingOfSlot);
			// Marked busy at once so further presses fall through until UpdateGameData clears the
			// flag.
			inUse = true;
			quickCompleteButton.SetActive(false);
			timeRemainingLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Processing");
			if (PlayerPrefs.GetInt("TutorialCraftStepDone", 0) != 1)
				if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 3)
					TutorialManager.Instance.Done();
				else if (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 9)
					TutorialManager.Instance.ShowTutorial(40, "craft");
				else if  (PlayerPrefs.GetInt("TutorialCraftStepFinished", 0) == 13)
					TutorialManager.Instance.Done();
		}
		else if (isLockButton && !inUse)
		{
			if(TutorialManager.Instance.tutorialSoCantPressAnything)
				return;
			
			CraftingManager.otherPopupShowing = true;
			if (GameDataManager.Instance().craftingSlotProgressive > 0)
				cManger.confirmController.InitUnlock(cManger,(transform.parent.childCount-1) * GameDataManager.Instance().craftingSlotProgressive *GameDataManager.Instance().craftingSlotUnlockBase);
			else
				cManger.confirmController.InitUnlock(cManger, GameDataManager.Instance().craftingSlotUnlockBase);
		}
		else if (!inUse && !timeRemainingLabel.text.Equals(LocalizationController.Instance().LocalizedString("LOC_KEY_Crafting_Open")))
		{
			QuickCompleteButton();
		}
	}
		
	void ProcessingOfSlot()
	{
		NetworkAccount.Instance.ProccessCraftingSlots(slotModel, UpdateGameData,false);
	}
	
	public void QuickCompleteButton()
	{
		CraftingManager.otherPopupShowing = true;
		cManger.confirmController.Init(costToComplete, slotModel, cManger);
	}
	
	void QuickCompletePhase2()
	{
		// Deducts costToComplete only when the balance covers it, then processes the slot with the
		// forcing flag; otherwise the slot is reset to unready and the store opens.
		if (NetworkAccount.Instance.GetCurrenceyBalance() >= costToComplete)
		{
			NetworkAccount.Instance.AddCurrencey(-costToComplete, ProcessingOfSlotForce);			
		}
		else
		{
			isReady = false;
			inUse = false;
			quickCompleteButton.SetActive(true);
			FFIAPManager.Instance.ShowStore();
		}
	}
	
	void ProcessingOfSlotForce()
	{
		NetworkAccount.Instance.ProccessCraftingSlots(slotModel, UpdateGameData,true);
	}
	
	/// <summary>
	/// Completion callback shared by normal and forced processing.
	/// </summary>
	void UpdateGameData()
	{
		CraftingManager.otherPopupShowing = false;
		inUse = false;
		cManger.GetGameData();
	}
	
	void Start()
	{
		Invoke("CanNowPress",3);
	}
	
	void CanNowPress()
	{
		delayOkay = true;
	}
	
	void Update()
	{
		if (inUse && !isReady && !isLockButton)
		{
			countdown -= Time.deltaTime;
			if (countdown <= 0)
			{
				countdown = 1f;
				now = now.AddSeconds(1);
				timeRemainingLabel.text = GetTimeRemaining();
			}
		}
		
	}
}
