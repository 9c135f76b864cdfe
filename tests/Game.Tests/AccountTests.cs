// Jobs J2 (a guest account on first launch), J3 (logging in with the saved credentials) and J20
// (crafting an item and collecting it), through the game's own classes on the stand-ins.
using System.Collections.Generic;
using AgoraGames.Hydra;
using Host;
using NEventSystem;
using NCreateUserInputHandler;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountTests : GameTest
	{
		public AccountTests()
		{
			EngineHost.RegisterScene("Crafting", CraftingScene);
			RegisterCraftingPrefabs();
		}

		/// <summary>Starts the game and runs until the LOGIN event; false if it does not come.</summary>
		bool StartAndLogIn(System.Action onLogin = null)
		{
			bool loggedIn = false;
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			EngineHost.RunFrames(1);
			EventSystem.GlobalListen(EEventType.LOGIN, (sender, message) => loggedIn = true);
			if(onLogin != null)
			{
				onLogin();
			}
			return EngineHost.RunUntil(() => loggedIn);
		}

		[Fact]
		public void J2_FirstLaunchMakesAGuestAccountAndLogsIn()
		{
			HydraServer.SetChannelValue("gamedata", "Settings.StartingCrystals", "250");
			// The first launch shows the store notice; its OK button goes on to make the guest account.
			Assert.True(StartAndLogIn(() => UICamera.Click(GameObject.Find("LoginScreen/StoreNoticeWindow/OkButton"), Vector2.zero)));

			string name = PlayerPrefs.GetString("SavedUsername");
			Assert.StartsWith("Player", name);
			Assert.Equal(name, Client.Instance.MyAccount.Identity.UserName);
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Equal(1, NetworkAccount.Instance.CheckForOpenCraftingSlots());
			Assert.Equal(250, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J3_SavedCredentialsLogInAndAWrongPasswordIsRefused()
		{
			HydraServer.AddPlayer("Player4242", "secret");
			PlayerPrefs.SetInt("FirstLaunchCheck", 1);
			PlayerPrefs.SetString("SavedUsername", "Player4242");
			PlayerPrefs.SetString("SavedPassword", "secret");
			PlayerPrefs.Save();
			Assert.True(StartAndLogIn());
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Equal("Player4242", NetworkAccount.Instance.Username);

			// The next start with a wrong saved password is refused: a message, and Login again in
			// recovery mode with the login button.
			PlayerPrefs.SetString("SavedPassword", "wrong");
			PlayerPrefs.Save();
			Restart();
			Assert.False(StartAndLogIn());
			string refused = LocalizationController.Instance().LocalizedString("LOC_KEY_LoginPasswordError");
			Assert.Equal(refused, BBPopUpManager.Instance.controller.messageText.text);
			Assert.False(NetworkAccount.Instance.InCurrentSession());
			Assert.False(PlayerPrefs.HasKey("RecoveryMode"));
			Assert.True(GameObject.Find("LoginScreen/LoginButton").activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AGuestNameThatClashesFourTimesStillEndsInAnAccount()
		{
			// The names the next four draws give (the bound gains a digit after each clash) are taken.
			Random.InitState(7);
			int bound = 900000;
			for(int clash = 0; clash < 4; clash++, bound *= 10)
			{
				HydraServer.AddPlayer("Player" + NGUITools.RandomRange(100, bound));
			}
			Random.InitState(7);
			CreateUserInputHandler create = null;
			EngineHost.Build(() =>
			{
				new GameObject("User").AddComponent<NetworkAccount>();
				new GameObject("GameManagers").AddComponent<GameDataManager>();
				create = new GameObject("Login").AddComponent<CreateUserInputHandler>();
				EngineHost.Set(create, "usernameInput", Scenes.Add<UIInput>(create.transform, "Username"));
				EngineHost.Set(create, "passwordInput", Scenes.Add<UIInput>(create.transform, "Password"));
				EngineHost.Set(create, "eventSystem", create.gameObject.AddComponent<EventSystem>());
			});
			bool created = false;
			create.CreateUser(() => created = true);
			Assert.True(EngineHost.RunUntil(() => created, 20));
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J20_CraftAnItemAndCollectIt()
		{
			HydraServer.AddPlayer("Crafter", "secret");
			PlayerPrefs.SetInt("FirstLaunchCheck", 1);
			PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
			PlayerPrefs.SetString("SavedUsername", "Crafter");
			PlayerPrefs.SetString("SavedPassword", "secret");
			Assert.True(StartAndLogIn());
			NetworkAccount account = NetworkAccount.Instance;
			bool ready = false;
			account.AddCraftingSlot(() => account.AddBlukCraftingResources(new Dictionary<CraftingResources, int> { { CraftingResources.Stone, 5 } }, () => ready = true));
			Assert.True(EngineHost.RunUntil(() => ready && GameDataManager.Instance().isSynced));
			ItemModel stone = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Stone];

			// The menu's crafting button, through the loading scene.
			GameObject.Find("GameManagers").SendMessage("LoadScene", "Crafting");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Crafting"));
			EngineHost.RunSeconds(4);

			// Stone is shown first; the craft button starts it in the open slot.
			UICamera.Click(GameObject.Find("Crafting/CraftButton"), Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => account.CheckForOpenCraftingSlots() == 0));
			Assert.Equal(0, account.GetCurrentQtyOfCraftingResource(CraftingResources.Stone));

			// Once its crafting time has passed, a tap on the slot moves the items into the inventory.
			EngineHost.RunSeconds(stone.craftingDuration * 60 + 2);
			UICamera.Click(GameObject.Find("Crafting/Slots/Grid").transform.GetChild(0).gameObject, Vector2.zero);
			Assert.True(EngineHost.RunUntil(() => account.GetCurrentQtyOfPlaceableItem(PlaceableItems.Stone) == stone.craftingQuantity));
			Assert.Equal(1, account.CheckForOpenCraftingSlots());
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("Crafting/InventoryCount").GetComponent<UILabel>().text == stone.craftingQuantity.ToString()));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- the crafting screen and its prefabs, as the scene and the prefabs hold them ----

		static void Labels(Component target, params string[] fields)
		{
			foreach(string field in fields)
			{
				EngineHost.Set(target, field, Scenes.Add<UILabel>(target.transform, field));
			}
		}

		static void Objects(Component target, params string[] fields)
		{
			foreach(string field in fields)
			{
				EngineHost.Set(target, field, Scenes.Child(target.transform, field));
			}
		}

		static void RegisterCraftingPrefabs()
		{
			PlaceableItemController item = EngineHost.NewPrefab("PlaceableItemPrefab").AddComponent<PlaceableItemController>();
			item.gameObject.AddComponent<TutorialPointObject>();
			Labels(item, "nameLabel", "craftYeildAmountLabel", "canBePlacedLabel", "userInventoryAmountLabel", "healthLabel", "cooldownLabel", "damageLabel", "healLabel", "defenceLabel");
			Objects(item, "backgroundA", "backgroundB", "health", "cooldown", "damage", "heal", "defence", "highlight");
			item.itemSprite = Scenes.Add<UISprite>(item.transform, "itemSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/PlaceableItemPrefab", item.gameObject);

			CraftingResourceController resource = EngineHost.NewPrefab("CraftingResourceItemPrefab").AddComponent<CraftingResourceController>();
			Labels(resource, "debegResourceNameLabel", "userInventoryAmountLabel");
			resource.iconSprite = Scenes.Add<UISprite>(resource.transform, "iconSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingResourceItemPrefab", resource.gameObject);

			CraftingSlotController slot = EngineHost.NewPrefab("CraftingSlotPrefab").AddComponent<CraftingSlotController>();
			slot.gameObject.AddComponent<BoxCollider>();
			Labels(slot, "debugLabel", "timeRemainingLabel", "quickCompLabel");
			Objects(slot, "normalSprite", "lockSprite", "glowSprite", "quickCompleteButton");
			slot.iconSprite = Scenes.Add<UISprite>(slot.transform, "iconSprite");
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingSlotPrefab", slot.gameObject);
		}

		static UIGrid Grid(Transform parent, string name)
		{
			return Scenes.Add<UIGrid>(Scenes.Add<UIScrollView>(parent, name).transform, "Grid");
		}

		static void CraftingScene()
		{
			new GameObject("LocalNotifications").AddComponent<BBLocalNotification>();
			CraftingManager manager = new GameObject("Crafting").AddComponent<CraftingManager>();
			Transform t = manager.transform;
			manager.placeableItemGrid = Grid(t, "Items");
			manager.craftingResourceGrid = Grid(t, "Resources");
			manager.craftingSlotGrid = Grid(t, "Slots");
			manager.mainItemView = Scenes.Child(t, "MainItem");
			manager.mainItemInvQty = Scenes.Add<UILabel>(t, "InventoryCount");
			manager.mainItemName = Scenes.Add<UILabel>(t, "Name");
			manager.mainItemBuildTime = Scenes.Add<UILabel>(t, "BuildTime");
			manager.mainItemCraftingBtnLabel = Scenes.Add<UILabel>(t, "CraftLabel");
			manager.currenceyLabel = Scenes.Add<UILabel>(t, "Crystals");
			manager.recipeMakesLabel = Scenes.Add<UILabel>(t, "Makes");
			manager.mainItemSprite = Scenes.Add<UISprite>(t, "Sprite");
			manager.mainItemCraftButton = Scenes.Button(t, "CraftButton", manager, "CraftCurrentItem");
			manager.mainItemCraftButton.AddComponent<BoxCollider>();
			manager.mainItemCraftButton.AddComponent<UISprite>();
			Scenes.Add<UILabel>(manager.mainItemCraftButton.transform, "Label");
			manager.mainItemResourcesReq = new List<GameObject>();
			for(int i = 0; i < 3; i++)
			{
				ResourceClick need = Scenes.Add<ResourceClick>(t, "Need" + i);
				need.gameObject.AddComponent<UISprite>();
				need.label = Scenes.Add<UILabel>(need.transform, "Label");
				manager.mainItemResourcesReq.Add(need.gameObject);
			}
			manager.hideDuringStats = new List<GameObject>();
		}
	}
}
