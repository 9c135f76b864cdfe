/*
 * Runs a daily spin panel. Init resets the flags and shows the spin screen. OkayButton either
 * spins or closes, depending on which screen is up and whether a spin has already happened. Spin
 * picks a random entry from the game data's reward bucket, records the server time locally and on
 * the account, grants the reward and switches to the win screen. Only Init clears hasSpunToday, so
 * another spin needs Init to run again, while Close only hides the panel and restores its spin
 * screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyRewardController : MonoBehaviour 
{
	public GameObject spinScreen;

	public GameObject winScreen;
	public GameObject loseScreen;

	public GameObject bigWin;

	public bool DebugTest = false;

	public UILabel winLabel;
	public UISprite winSprite;

	/// <summary>
	/// Spin checks this, so no spin can happen before Init has set up the sub-screens.
	/// </summary>
	bool isInit = false;

	bool hasSpunToday = false;
	
	DateTime currentTime = new DateTime();
	DateTime lastSpunTime = new DateTime();

	// Use this for initialization
	public void Init () 
	{
		isInit = true;
		
		hasSpunToday = false;
		
		spinScreen.SetActive(true);
		winScreen.SetActive(false);
		loseScreen.SetActive(false);

		winSprite.spriteName = "Alchemist_Normal";
	}

	/// <summary>
	/// On the spin screen the first press spins and any later press closes. After Spin the spin
	/// screen is inactive, so the next press also closes. Reopening without Init still closes,
	/// because hasSpunToday stays true.
	/// </summary>
	public void OkayButton()
	{
		if(spinScreen.activeInHierarchy)
		{
			if(hasSpunToday == true)
			{
				Close();
			}
			else
			{
				Spin();
			}
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// The panel hides itself first, then resets its sub-screens so the next activation starts on
	/// the spin screen.
	/// </summary>
	void Close()
	{
		gameObject.SetActive(false);
		
		spinScreen.SetActive(true);
		winScreen.SetActive(false);
		loseScreen.SetActive(false);
	}

	void Spin()
	{   
		if(!hasSpunToday  && isInit == true)
		{
			//Update timestamp
			hasSpunToday = true;
			// The server time is stored as text in both places. The account update is given no
			// callback.
			PlayerPrefs.SetString("LastSpunTime",NNetworkAccount.NetworkAccount.Instance.GetServerTime().ToString());
			NNetworkAccount.NetworkAccount.Instance.UpdateSpinTime(NNetworkAccount.NetworkAccount.Instance.GetServerTime().ToString(), null);
			
			// This is cleared first so a big win from an earlier spin does not carry into this
			// result.
			bigWin.SetActive(false);

			// Both bounds are included, so the top is the last index. An empty bucket makes the
			// lookup fail.
			int randNum = NGUITools.RandomRange(0,GameDataManager.Instance().rewardBucket.Count - 1);
			
			// Only Resource and Crystal entries set the label and grant anything. For any other
			// type the win screen still opens with whatever text the label already had.
			if(GameDataManager.Instance().rewardBucket[randNum].itemType == RewardItems.Resource)
			{
				winLabel.text = "[555555]" + GameDataManager.Instance().rewardBucket[randNum].qty.ToString() + "[-] of each resource!";
				UpdateResources(GameDataManager.Instance().rewardBucket[randNum].qty);

				// For example, 600 of each resource shows the big win, while exactly 500 does not.
				if(GameDataManager.Instance().rewardBucket[randNum].qty > 500)
				{
					bigWin.SetActive(true);
				}
			}
			else if(GameDataManager.Instance().rewardBucket[randNum].itemType == RewardItems.Crystal)
			{
				winLabel.text = "[555555]" + GameDataManager.Instance().rewardBucket[randNum].qty.ToString() + "[-] crystal!";
				UpdateCrystals(GameDataManager.Instance().rewardBucket[randNum].qty);

				// For example, 6 crystals shows the big win, while 5 does not.
				if(GameDataManager.Instance().rewardBucket[randNum].qty > 5)
				{
					bigWin.SetActive(true);
				}
			}
			
			winScreen.SetActive(true);
			winSprite.spriteName = "Alchemist_Shocked";
			spinScreen.SetActive(false);
		}
	}
	
	/// <summary>
	/// Returns false only when year, month and day all match; DebugTest forces true. For example, a
	/// spin on the 3rd checked on the 4th of the same month gives true.
	/// </summary>
	bool CanSpinAgain()
	{
		if(DebugTest == true)
		{
			return true;
		}
		
		if(lastSpunTime.Year == currentTime.Year)
		{
			if(lastSpunTime.Month == currentTime.Month)
			{
				if(lastSpunTime.Day  == currentTime.Day)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Grants the same amount of each of eight crafting resources in one bulk account call.
	/// </summary>
	void UpdateResources(int num)
	{
		Dictionary<CraftingResources, int> updateResources = new Dictionary<CraftingResources, int>();
		updateResources.Add(CraftingResources.Wood, num);
		updateResources.Add(CraftingResources.Brick, num);
		updateResources.Add(CraftingResources.Stone, num);
		updateResources.Add(CraftingResources.Copper, num);
		updateResources.Add(CraftingResources.Lead, num);
		updateResources.Add(CraftingResources.Brass, num);
		updateResources.Add(CraftingResources.Bronze, num);
		updateResources.Add(CraftingResources.Iron, num);
		
		NNetworkAccount.NetworkAccount.Instance.AddBlukCraftingResources(updateResources, null);
	}
	
	void UpdateCrystals(int num)
	{
		NNetworkAccount.NetworkAccount.Instance.AddCurrencey(num, null);
	}
}
