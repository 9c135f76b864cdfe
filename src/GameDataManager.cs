/*
 * Holds server-tuned gameplay settings and item catalogs in a scene singleton, filled from the
 * "gamedata" broadcast channel after login. On the LOGIN event, GetRemoteGamePlayData calls
 * GetRemoteData, which first fetches and stores the channel, then calls itself again to read all
 * messages; a failed channel fetch retries after five seconds through a coroutine. Each message is
 * converted by GetDict into a Dictionary<object,object> and passed to the Initialize* parsers,
 * which fill the public dictionaries, lists and int fields that callers reach through Instance().
 * Once isSynced is set, later requests run the callback without another round trip. It also ends
 * the session on quit or after a long pause, and maps block types to placeable items.
 */
using UnityEngine;
using NUtilities;
using NNetworkAccount;
using NGridBlocks;
using NEventSystem;
using NorraRel;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using NSceneLoader;
using NBuildVersion;
using Helpshift;

/// <summary>
/// Instance() returns null until Awake has run, and a later instance's Awake replaces the stored
/// one.
/// </summary>
public class GameDataManager : MonoBehaviour {

	//Hydra
	private BroadcastChannel gameDataChannel;
	public string NextScene;

	private static Client.HydraRequestHandler mm;

	private static Client.HydraRequestHandler mn;

	//GameData for client calls
	public int GameVersion = 111150;
	/// <summary>
	/// Stays -1 until a Settings block with a GameVersionGooglePlay key has been parsed.
	/// </summary>
	public int ServerGameVersion = -1;

	/// <summary>
	/// These int fields are defaults: InitializeSettingsData overwrites each one whose key appears
	/// in the Settings block, and absent keys leave the default in place.
	/// </summary>
	public int fastCompleteCostPerHour = 1;

	public int craftingSlotUnlockBase = 100;
	public int craftingSlotProgressive = -1;

	public int saveSlotUnlockBase = 100;
	public int saveSlotProgressive = 1;

	public int standardBuildingLimit = 350;

	public int winRandomDropAmount = 50;
	public int lossRandomDropAmount = 20;
	public int smallCrystalLotteryValue = 2;
	public int largeCrystalLotteryValue = 5;

	public int winXPBonus = 50;
	public int loseXPBonus = 25;
	public int startingCrystals = 100;

	public int iAPStoreEnabled = 1;

	// Percent chance that a flappy obstacle carries a crystal.
	public int flappyPercent = 5;

	/// <summary>
	/// Refreshed on every pause; the resume branch measures the time away against it.
	/// </summary>
	private DateTime pauseTime = DateTime.UtcNow;

	private static GameDataManager instance = null;
	
	public static GameDataManager Instance () {
		return instance;
	}

	public bool isLowMemoryDevice;

	private void Awake()
	{
		// The build version replaces the field initializer, so the 111150 written above never
		// outlasts Awake.
		instance = this;
		GameVersion = BuildVersion.GetVersionInt();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// pauseStatus false means the app is resuming.
		if(!pauseStatus)
		{

			// 2 Minutes are Elapsed Reload
			if((DateTime.UtcNow - pauseTime).TotalMinutes > 2)
			{
				// For example, a pause of 121 seconds gives about 2.02 minutes, which exceeds 2,
				// so the player is sent back to login; 119 seconds takes the device check instead.
				Debug.LogError("Reloading Login");
				BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Disconnecting"));
				if (BBPopUpManager.Instance.isPopupVisable()) 
				{
					BBPopUpManager.Instance.HidePopup(true);  
				}

				TutorialManager.Instance.ResetTutorialItems();

				// Logout and the Login scene load happen only inside EndSession's callback, after
				// the server answers.
				Client.Instance.EndSession((Request req) => {
					Client.Instance.Logout();
					SceneLoader.Instance.LoadScene("Login");
				});
			}
			// 2 Minutes Are not Elapsed verfiy only device id
			else
			{
				// Invoke looks the method up by its name string, so renaming CheckForUnquieDevice
				// stops this call without a compile error.
				Invoke("CheckForUnquieDevice", 5);
			}
		}
		else
		{
			pauseTime = System.DateTime.UtcNow;
		}
	}

	public void CheckForUnquieDevice()
	{
		// Outside a session nothing is checked; inside one, UpdateUserData calls VerfiyDevice as
		// its completion callback.
		if(NetworkAccount.Instance.InCurrentSession())
		{
			NetworkAccount.Instance.UpdateUserData(VerfiyDevice);
		}
	}

	private void VerfiyDevice()
	{
		string key = "data.deviceID";
		// Reads the profile after UpdateUserData has refreshed it and hands the stored device id
		// to MultiDeviceCheck.
		string deviceID = Client.Instance.MyProfile[key].ToString();
		NetworkAccount.Instance.MultiDeviceCheck(deviceID);
	}

	private void OnApplicationQuit()
	{
		PunsNetworkManager.Instance().ResetPuns();
		Client.Instance.EndSession((Request req) => {
			Client.Instance.Logout();
		});
	}
	
	/// <summary>
	/// The first call creates a GUID and saves it to PlayerPrefs under "ID"; later calls return
	/// that same value until the prefs are cleared.
	/// </summary>
	public string GetUniqueID()
	{
		//Get and save userid
		string idKey = "ID";
		string id = string.Empty;
		if(PlayerPrefs.HasKey(idKey))
		{
			id = PlayerPrefs.GetString(idKey);
		}
		else
		{
			id = Guid.NewGuid().ToString ();
			PlayerPrefs.SetString(idKey,id);
			PlayerPrefs.Save();
		}
		return id;
	}
	
	
	public bool isSynced = false;
	
	/// <summary>
	/// Once synced, a non-null callback runs immediately and synchronously; a null callback is
	/// allowed on both paths.
	/// </summary>
	public void GetRemoteGamePlayData(Action callback = null)
	{
		if (!isSynced)
		{
			GetRemoteData(callback);
		}
		else
		{
			if (callback != null)
				callback();
		}
	}
	private void GetRemoteData (Action callback = null)
	{
		// Works in two phases: with no channel it fetches one, stores it, and calls itself again;
		// with a channel it reads the messages.
		if (gameDataChannel == null)
		{
			Util.Log("Connecting to Data Channel");
			Client.Instance.BroadcastNotifications.Get("gamedata", 
			                                           (BroadcastChannel channel, Request request) => {
				
				Util.Log("Got Data Channel Response");
				
				// See if the request refused
				if (request.HasError())
				{
					Debug.LogError("Error: " + request.ErrorMessage);
					// gameDataChannel stays null on error, so every retry repeats the channel
					// fetch every five seconds, with no retry limit.
					StartCoroutine(RetryRemoteData(callback));
					return;
				}

				Util.Log("No Error on Channel Response");
				
				// This is our profile data
				gameDataChannel = channel;
				
				try
				{
					Util.Log("Connected to Channel: " + channel.Id);
				}
				catch
				{
					Util.Log("Channel ID Error");
				}
				
				Util.Log("Getting remote data request");
				
				// gameDataChannel is now set, so this call takes the else branch and reads the
				// messages.
				GetRemoteData(callback);		
			});
		}
		else
		{
			Util.Log("Getting Data from current Channel");
			
			// isSynced and the callback are set inside the loop, so two messages invoke the
			// callback twice, and zero messages leave isSynced false and never call it.
			gameDataChannel.AllMessages((List<BroadcastMessage> messages, Request request) =>
			                            {
				Util.Log("Processing to Data Channel Messages: " + messages.Count);
				// look for the ones we want:
				foreach (BroadcastMessage message in messages)
				{
					Util.Log("GameData ID: " + message.Id.ToString());
					//convert message to dictionary
					Dictionary<object,object> data = GetDict<object, object>(message.Data);
					// All seven parsers run on every message, and each expects its own section key
					// to be present in the message data.
					InitializePlaceableItemData(data);
					InitializeCraftingResourcesData(data);
					InitializeDailyRewardData(data);
					InitializeNewsData(data);
					InitializeEloData(data);
					InitializeSettingsData(data);
					InitializeCodexData(data);
					isSynced=true;
					if (callback != null)
						callback();
				}
			});
		}
	}
	
	
	/// <summary>
	/// Runs as a coroutine so the five-second wait does not block the frame.
	/// </summary>
	private IEnumerator RetryRemoteData (Action callback)
	{
		yield return new WaitForSeconds(5);
		GetRemoteData(callback);
	}



	/// <summary>
	/// Null until the first message is parsed; each sync replaces these objects rather than merging
	/// into them.
	/// </summary>
	public Dictionary<PlaceableItems, ItemModel>  placeableItemsDictionary;
	public Dictionary<CraftingResources, ResourceModel>  craftingResourcesDictionary;
	public Dictionary<string, string> codexDictionary;
	public List<RewardModel>  rewardBucket;

	public string serverMsg;
	public int serverMsgCount;

	public int showDebugButton;

	public List<int> eloDistribution;

	// What the last battle lost (item name to count), what resurrecting gives back, and its crystal price.
	public Dictionary<string, int> lostItemsInBattle = new Dictionary<string, int>();
	public Dictionary<PlaceableItems, int> itemsToResurrect = new Dictionary<PlaceableItems, int>();
	public int costForResurrect;

	private void InitializePlaceableItemData(Dictionary<object,object> mainDict){
		//Initialize Placeable Items
		placeableItemsDictionary = new Dictionary<PlaceableItems, ItemModel>();
		Dictionary<object,object> placeableItemsDict = GetSubDictionary(mainDict, "PlaceableItems");
		// The data is nested as PlaceableItems, then category, then item name, then fields. Items
		// are keyed by enum, so a name repeated across categories, or two unknown names that both
		// map to NULL, makes Add throw.
		foreach(string category in placeableItemsDict.Keys){
			//cast this object to a dictionary
			Dictionary<object,object> firstCategory = GetSubDictionary(placeableItemsDict, category);
			foreach(string resourceKey in firstCategory.Keys)
			{
				Dictionary<object,object> resourceDict = GetSubDictionary(firstCategory, resourceKey);
				ItemModel itemModel = ItemModel.CreateNewItem(category, resourceKey, resourceDict);
				
				placeableItemsDictionary.Add (GetEnumForResource(resourceKey), itemModel);
			}
		}
		
		Util.Log ("Done - InitializePlaceableItemData");
	}

	private void InitializeDailyRewardData(Dictionary<object,object> mainDict){
		if(rewardBucket==null)
		{
			rewardBucket = new List<RewardModel> (); 
		}
		else
		{
			rewardBucket.Clear();
		}

		Dictionary<object,object> weightedDict = GetSubDictionary(mainDict, "DailyRewards");
		// Each reward entry is added weight times. For example, a Crystal entry with weight 3 and
		// qty 10 plus a Resource entry with weight 1 and qty 5 yields four bucket items, three of
		// them crystals.
		foreach(string category in weightedDict.Keys){
			//cast this object to a dictionary
			Dictionary<object,object> rewardEntry = GetSubDictionary(weightedDict, category);
			int weighting = 0;
			int qty = 0;
			foreach(string key in rewardEntry.Keys)
			{
				if(key.Equals("weight"))
				{
					// int.Parse throws when the weight text is not an integer.
					weighting = int.Parse(GetValueFromDict(rewardEntry,key));
				}

				if(key.Equals("qty"))
				{
					qty= int.Parse(GetValueFromDict(rewardEntry,key));
				}
			}

			if(qty > 0 && weighting > 0)
			{
				for(int i = 0; i < weighting ; i ++)
				{
					// The match uses Contains, so a category such as "Crystal2" counts as crystal,
					// and a category containing neither name adds nothing even with a valid qty
					// and weight.
					if(category.Contains(RewardItems.Crystal.ToString()))
					{
						rewardBucket.Add(RewardModel.CreateNewItem(RewardItems.Crystal,qty));
					}
					else if(category.Contains(RewardItems.Resource.ToString()))
					{
						rewardBucket.Add(RewardModel.CreateNewItem(RewardItems.Resource,qty));
					}
				}
			}
			else
			{
				Debug.LogError ("Error! Reward does not have qty or weight");
			}
			
		}
		
		Util.Log ("Done - InitializeDailyRewardData");
	}

	/// <summary>
	/// Returns null when the key is absent; the callers here pass only keys taken from the same
	/// dictionary's Keys collection.
	/// </summary>
	string GetValueFromDict(Dictionary<object,object> data, string key)
	{
		object tempObj;
		if (data.TryGetValue (key, out tempObj))
		{
			return tempObj.ToString();
		}
		return null;
	}

	private void InitializeCraftingResourcesData(Dictionary<object,object> mainDict){
		//Initialize Items
		craftingResourcesDictionary = new Dictionary<CraftingResources, ResourceModel>();
		Dictionary<object,object> craftingResourcesDict = GetSubDictionary(mainDict, "CraftingResources");
		foreach(string key in craftingResourcesDict.Keys){
			//cast this object to a dictionary
			Dictionary<object,object> resource = GetSubDictionary(craftingResourcesDict, key);
			// Every resource entry needs both dropChance and sort keys; a sort value of "none"
			// leaves resourceModel.sort unset.
			ResourceModel resourceModel = ResourceModel.CreateNewItem(key, float.Parse(resource["dropChance"].ToString()));
			//Added Crystal Lottery
			if(!resource["sort"].ToString().Equals("none"))
			{
				resourceModel.sort = resource["sort"].ToString();
			}
			//End - Added Crystal Lottery
			
			craftingResourcesDictionary.Add(GetEnumForCraftingResources(key), resourceModel);
		}

		//Added Crystal Lottery
		if(!craftingResourcesDictionary.ContainsKey(CraftingResources.SmallCrystals))
		{
			// These fallbacks guarantee that both crystal keys exist after parsing, even when the
			// server omits them.
			Debug.LogError("No Small Crystals Found");
			ResourceModel smallCrystals = ResourceModel.CreateNewItem("SmallCrystals",.015F);
			craftingResourcesDictionary.Add(CraftingResources.SmallCrystals,smallCrystals);
		}

		if(!craftingResourcesDictionary.ContainsKey(CraftingResources.LargeCrystals))
		{
			Debug.LogError("No Large Crystals Found");
			ResourceModel largeCrystals = ResourceModel.CreateNewItem("LargeCrystals",.005F);
			craftingResourcesDictionary.Add(CraftingResources.LargeCrystals,largeCrystals);
		}
		//End - Added Crystal Lottery

		Util.Log ("Done - InitializeCraftingResourcesData");
	}

	/// <summary>
	/// Exact, case-sensitive name match over the enum values, so "Brick" gives Brick but "brick"
	/// logs an error and returns NULL.
	/// </summary>
	public static PlaceableItems GetEnumForResource(string res){
		foreach(PlaceableItems item in Enum.GetValues(typeof(PlaceableItems))) 
		{
			if (item.ToString().Equals(res))
			{
				return item;
			}
		}
		Debug.LogError("Error: Couldnt Find Placeable Item Enum - " + res);
		return PlaceableItems.NULL;
	}
	
	/// <summary>
	/// Same lookup as GetEnumForResource, for crafting resources, falling back to
	/// CraftingResources.NULL.
	/// </summary>
	public static CraftingResources GetEnumForCraftingResources(string res){
		foreach(CraftingResources item in Enum.GetValues(typeof(CraftingResources))) 
		{
			if (item.ToString().Equals(res))
			{
				return item;
			}
		}
		Debug.LogError("Error: Couldnt Find Crafting Resource Enum - " + res);
		return CraftingResources.NULL;
	}
	

	
	/// ------------------- HELPER FUNCTIONS for CASTING -------------------------

	public static Dictionary<object, object> GetSubDictionary(Dictionary<object,object> temp, string subItem){
		// The indexer throws when subItem is missing, and a value that GetDict cannot convert
		// comes back as null.
		return GetDict<object,object>(temp[subItem]);
	}
	
	/// <summary>
	/// A value already of the target type is returned as is. A non-generic IDictionary is copied
	/// entry by entry, and the result is null if any key or value has the wrong type. A null value
	/// also fails the check, because null is not object. Anything else returns null.
	/// </summary>
	public static Dictionary<TKey, TValue> GetDict<TKey, TValue>(object obj)
	{
		var dict = obj as Dictionary<TKey, TValue>;
		if (dict != null)
			return dict;
		
		var nativeDict = obj as System.Collections.IDictionary;
		if (nativeDict != null)
		{
			dict = new Dictionary<TKey, TValue>();
			foreach (var key in nativeDict.Keys)
			{
				if (!(key is TKey))
					return null;
				
				object value = nativeDict[key];
				if (!(value is TValue))
					return null;
				
				dict.Add((TKey)key, (TValue)value);
			}
			return dict;
		}
		
		Util.Log ("Dict is NULL");
		return null;
	}

	// Use this for initialization
	void Start () {
		// Each LOGIN event requests the data, but once isSynced is true a later login only runs
		// the null callback path.
		EventSystem.GlobalListen((int)EEventType.LOGIN, OnLogin);

		Dictionary<string, string> faqOptions = new Dictionary<string, string>();
		faqOptions.Add("presentFullScreenOniPad", "no");
		faqOptions.Add("requireEmail", "no");
		faqOptions.Add("enableInAppNotification", "yes");
		faqOptions.Add("hideNameAndEmail", "yes");
		faqOptions.Add("enableFullPrivacy", "yes");

		// Installs the Helpshift SDK with the FAQ options built above and keeps the instance in
		// help.
		help = HelpshiftSdk.getInstance();
		help.install("YOUR_HELPSHIFT_API_KEY", 
		             "YOUR_HELPSHIFT_DOMAIN", "YOUR_HELPSHIFT_APP_ID", 
		             faqOptions);
	}
	private void OnLogin(object sender, EventMessage message){
		GetRemoteGamePlayData (null);
	}
	
	public HelpshiftSdk help;
	
	// Update is called once per frame
	void Update () {
	
	}
	


	
	
	
	private void InitializeCodexData(Dictionary<object,object> mainDict){

		codexDictionary = new Dictionary<string, string>();

		Dictionary<object,object> codexDict = GetSubDictionary(mainDict, "Codex");
		foreach(string key in codexDict.Keys){
			// The string cast throws when a codex value is not a string.
			codexDictionary.Add(key, (string)codexDict[key]);
		}
		Util.Log ("Done - InitializeCodexData");
	}

	private void InitializeNewsData(Dictionary<object,object> mainDict){
		//Initialize News
		Dictionary<object,object> newsDict = GetSubDictionary(mainDict, "News");
		// "count" goes to serverMsgCount; every other key overwrites serverMsg, so with several
		// such keys the last one enumerated wins.
		foreach(string key in newsDict.Keys){
			if(key.Equals("count"))
			{
				serverMsgCount = int.Parse((string)newsDict[key]);
			}
			else
			{
				serverMsg = (string)newsDict[key];
			}
		}
		
		Util.Log ("Done - News Data");
	}
	
	private void InitializeEloData(Dictionary<object,object> mainDict){
		//Initialize Elo DIstribution

		Dictionary<object,object> eloDict = GetSubDictionary(mainDict, "Elo");
		// "attempts" sets how many numbered keys are read. For example, "3" reads "1", "2" and "3"
		// into a three-item list, and "0" gives an empty list.
		int eloAttempts = int.Parse((string)eloDict["attempts"]);
		eloDistribution = new List<int>();
		for(int i = 1; i <= eloAttempts; i ++)
		{
			eloDistribution.Add(int.Parse((string)eloDict[i.ToString()]));
		}
		
		Util.Log ("Done - Elo Data");
		
	}

	private void InitializeSettingsData(Dictionary<object,object> mainDict){
		//Initialize Settings
		try
		{
			// Unrecognised keys are ignored. If one value fails to parse, the empty catch stops
			// the loop, so keys already applied keep their new values and later keys keep their
			// old ones.
			Dictionary<object,object> settingsDict = GetSubDictionary(mainDict, "Settings");
			foreach(string key in settingsDict.Keys){
				
				if(key.Equals("FastCompleteCostPerHour"))
				{
					fastCompleteCostPerHour = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("CraftingSlotUnlockBaseCost"))
				{
					craftingSlotUnlockBase = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("CraftingSlotUnlockProgressive"))
				{
					craftingSlotProgressive = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("SaveSlotUnlockBaseCost"))
				{
					saveSlotUnlockBase = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("SaveSlotUnlockProgressive"))
				{
					saveSlotProgressive = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("GameVersionGooglePlay"))
				{
					// The GameVersionGooglePlay key is what fills ServerGameVersion.
					ServerGameVersion = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("StandardBuildingLimit"))
				{
					standardBuildingLimit = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("WinRandomDropAmount"))
				{
					winRandomDropAmount = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("LossRandomDropAmount"))
				{
					lossRandomDropAmount = int.Parse((string)settingsDict[key]);
				}

				//Added Crystal Lottery
				if(key.Equals("SmallCrystalLotteryValue"))
				{
					smallCrystalLotteryValue = int.Parse((string)settingsDict[key]);
				}
				
				if(key.Equals("LargeCrystalLotteryValue"))
				{
					largeCrystalLotteryValue = int.Parse((string)settingsDict[key]);
				}

				//End - Added Crystal Lottery

				if(key.Equals("WinXPBonus"))
				{
					winXPBonus = int.Parse((string)settingsDict[key]);
				}
				if(key.Equals("LoseXPBonus"))
				{
					loseXPBonus = int.Parse((string)settingsDict[key]);
				}
				if(key.Equals("StartingCrystals"))
				{
					startingCrystals = int.Parse((string)settingsDict[key]);
				}

				if(key.Equals("DebugButton"))
				{
					showDebugButton = int.Parse((string)settingsDict[key]);
				}

				if(key.Equals("IAPStoreEnabled"))
				{
					iAPStoreEnabled = int.Parse((string)settingsDict[key]);
				}
			}
			Util.Log ("Done - News Data");
		}
		catch
		{}
		
	}

	/// <summary>
	/// Block types not listed map to PlaceableItems.NONE, which differs from the NULL returned by
	/// the name lookups.
	/// </summary>
	public static PlaceableItems BlockTypeToPlaceableItems(EBlockType blockType)
	{
		switch (blockType)
		{
		case EBlockType.ARCHER:
			return PlaceableItems.Archers;
		case EBlockType.BRICK:
			return PlaceableItems.Brick;
		case EBlockType.CATAPULT:
			return PlaceableItems.Catapult;
		case EBlockType.CORE:
			return PlaceableItems.MagicCore;
		case EBlockType.MYSTIC_SHIELD:
			return PlaceableItems.MysticShield;
		case EBlockType.NULL_MAGIC:
			return PlaceableItems.NullMagic;
		case EBlockType.SLOW_TIME:
			return PlaceableItems.SlowTime;
		case EBlockType.WOOD:
			return PlaceableItems.Wood;
		case EBlockType.STONE:
			return PlaceableItems.Stone;
		case EBlockType.LEAD:
			return PlaceableItems.Lead;
		case EBlockType.IRON:
			return PlaceableItems.Iron;
		case EBlockType.DRAGONS_FIRE:
			return PlaceableItems.DragonsFire;
		case EBlockType.LIGHTNING_STORM:
			return PlaceableItems.LightningStorm;
		case EBlockType.COPPER:
			return PlaceableItems.Copper;
		case EBlockType.BRASS:
			return PlaceableItems.Brass;
		case EBlockType.BRONZE:
			return PlaceableItems.Bronze;
		case EBlockType.BALLISTA:
			return PlaceableItems.Ballista;
		case EBlockType.SILVER:
			return PlaceableItems.Silver;
		case EBlockType.GOLD:
			return PlaceableItems.Gold;
		default:
			return PlaceableItems.NONE;
		}
	}
}
