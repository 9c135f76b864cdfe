// Jobs J2 (a guest account on first launch), J3 (logging in with the saved credentials) and J20
// (crafting an item and collecting it), through the game's own classes on the stand-ins.
using System;
using System.Collections.Generic;
using AgoraGames.Hydra;
using NCreateUserInputHandler;
using NEventSystem;
using NLoginInputHandler;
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
			RegisterPopUpRoot();
			EngineHost.Build(KeptObjects);
			EngineHost.RegisterScene("Login", LoginScene);
			EngineHost.RegisterScene("BuildLoader", () => Go("BuildLoader").AddComponent<BuildLoader>());
			EngineHost.RegisterScene("Crafting", CraftingScene);
			RegisterCraftingPrefabs();
		}

		[Fact]
		public void J2_FirstLaunchMakesAGuestAccountAndLogsIn()
		{
			bool loggedIn = false;
			EngineHost.LoadScene("Login");
			EngineHost.RunFrames(1);
			EventSystem.GlobalListen(EEventType.LOGIN, (sender, message) => loggedIn = true);

			// The first launch shows the store notice; its OK button goes on to make the guest account.
			UICamera.Click(GameObject.Find("Login/IAPWindow/OK"), Vector2.zero);

			Assert.True(EngineHost.RunUntil(() => loggedIn));
			string name = PlayerPrefs.GetString("SavedUsername");
			Assert.StartsWith("Player", name);
			Assert.Equal(name, Client.Instance.MyAccount.Identity.UserName);
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Equal(1, NetworkAccount.Instance.CheckForOpenCraftingSlots());
			Assert.Equal(GameDataManager.Instance().startingCrystals, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J3_SavedCredentialsLogInAndAWrongPasswordIsRefused()
		{
			HydraServer.AddPlayer("Player4242", "secret");
			PlayerPrefs.SetInt("FirstLaunchCheck", 1);
			PlayerPrefs.SetString("SavedUsername", "Player4242");
			PlayerPrefs.SetString("SavedPassword", "secret");
			bool loggedIn = false;
			EngineHost.LoadScene("Login");
			EventSystem.GlobalListen(EEventType.LOGIN, (sender, message) => loggedIn = true);

			Assert.True(EngineHost.RunUntil(() => loggedIn));
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Equal("Player4242", NetworkAccount.Instance.Username);

			// Next launch with a wrong saved password: refused, back to Login in recovery mode.
			PlayerPrefs.SetString("SavedPassword", "wrong");
			loggedIn = false;
			EngineHost.LoadScene("Login");

			// The refusal shows its message, and Login comes back in recovery mode with the login button.
			string refused = LocalizationController.Instance().LocalizedString("LOC_KEY_LoginPasswordError");
			Assert.True(EngineHost.RunUntil(() => BBPopUpManager.Instance.controller.messageText.text == refused && !PlayerPrefs.HasKey("RecoveryMode")));
			Assert.False(loggedIn);
			Assert.False(NetworkAccount.Instance.InCurrentSession());
			Assert.True(GameObject.Find("Login/LoginButton").activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J20_CraftAnItemAndCollectIt()
		{
			NetworkAccount account = NetworkAccount.Instance;
			bool ready = false;
			account.CreateAccount("Crafter", "secret", ok => account.AddCraftingSlot(() =>
				account.AddBlukCraftingResources(new Dictionary<CraftingResources, int> { { CraftingResources.Stone, 5 } }, () =>
					GameDataManager.Instance().GetRemoteGamePlayData(() => ready = true))));
			Assert.True(EngineHost.RunUntil(() => ready));
			PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
			ItemModel stone = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Stone];

			// The menu's crafting button, through the loading scene.
			GameObject.Find("SceneLoader").SendMessage("LoadScene", "Crafting");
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

		// ---- the objects of the Login scene and the popups' root, as the scene and prefab hold them ----

		static GameObject Go(string name, GameObject parent = null)
		{
			GameObject go = new GameObject(name);
			if(parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go;
		}

		static T Add<T>(string name, GameObject parent) where T : Component
		{
			return Go(name, parent).AddComponent<T>();
		}

		static void RegisterPopUpRoot()
		{
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			BBPopUpUIController popups = Add<BBPopUpUIController>("PopUps", root);
			foreach(string window in new[] { "acceptBtn", "declineBtn", "acceptSingleBtn", "quickMessageWindow", "loadingWindow", "loadingWindow2", "tutorialBacker", "trophyWindow" })
			{
				EngineHost.Set(popups, window, Go(window, popups.gameObject));
			}
			foreach(string label in new[] { "messageText", "loadingLabel", "trophyLabel", "trophyTitle" })
			{
				EngineHost.Set(popups, label, Add<UILabel>(label, popups.gameObject));
			}
			EngineHost.Set(popups, "trophySprite", Add<UISprite>("trophySprite", popups.gameObject));
			EngineHost.Set(popups, "loadingBlocks", new[] { Add<UISprite>("block", popups.gameObject) });
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", root);
		}

		// What the start scene leaves for the whole run: the scene loader, the game data and the account.
		static void KeptObjects()
		{
			Kept("SceneLoader").AddComponent(Type.GetType("NSceneLoader.SceneLoader, Game"));
			Kept("GameData").AddComponent<GameDataManager>();
			Kept("User").AddComponent<NetworkAccount>();
			Kept("Tutorial").AddComponent<TutorialManager>();
			Kept("Notifications").AddComponent<BBLocalNotification>();
		}

		static GameObject Kept(string name)
		{
			GameObject go = Go(name);
			UnityEngine.Object.DontDestroyOnLoad(go);
			return go;
		}

		static void Labels(Component target, params string[] fields)
		{
			foreach(string field in fields)
			{
				EngineHost.Set(target, field, Add<UILabel>(field, target.gameObject));
			}
		}

		static void Objects(Component target, params string[] fields)
		{
			foreach(string field in fields)
			{
				EngineHost.Set(target, field, Go(field, target.gameObject));
			}
		}

		static void RegisterCraftingPrefabs()
		{
			GameObject item = EngineHost.NewPrefab("PlaceableItemPrefab");
			PlaceableItemController itemController = item.AddComponent<PlaceableItemController>();
			item.AddComponent<TutorialPointObject>();
			Labels(itemController, "nameLabel", "craftYeildAmountLabel", "canBePlacedLabel", "userInventoryAmountLabel", "healthLabel", "cooldownLabel", "damageLabel", "healLabel", "defenceLabel");
			Objects(itemController, "backgroundA", "backgroundB", "health", "cooldown", "damage", "heal", "defence", "highlight");
			itemController.itemSprite = Add<UISprite>("itemSprite", item);
			EngineHost.RegisterPrefab("Prefabs/Crafting/PlaceableItemPrefab", item);

			GameObject resource = EngineHost.NewPrefab("CraftingResourceItemPrefab");
			CraftingResourceController resourceController = resource.AddComponent<CraftingResourceController>();
			Labels(resourceController, "debegResourceNameLabel", "userInventoryAmountLabel");
			resourceController.iconSprite = Add<UISprite>("iconSprite", resource);
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingResourceItemPrefab", resource);

			GameObject slot = EngineHost.NewPrefab("CraftingSlotPrefab");
			CraftingSlotController slotController = slot.AddComponent<CraftingSlotController>();
			slot.AddComponent<BoxCollider>();
			Labels(slotController, "debugLabel", "timeRemainingLabel", "quickCompLabel");
			Objects(slotController, "normalSprite", "lockSprite", "glowSprite", "quickCompleteButton");
			slotController.iconSprite = Add<UISprite>("iconSprite", slot);
			EngineHost.RegisterPrefab("Prefabs/Crafting/CraftingSlotPrefab", slot);
		}

		static UIGrid Grid(string name, GameObject parent)
		{
			GameObject view = Go(name, parent);
			view.AddComponent<UIScrollView>();
			return Add<UIGrid>("Grid", view);
		}

		static void CraftingScene()
		{
			GameObject crafting = Go("Crafting");
			CraftingManager manager = crafting.AddComponent<CraftingManager>();
			manager.placeableItemGrid = Grid("Items", crafting);
			manager.craftingResourceGrid = Grid("Resources", crafting);
			manager.craftingSlotGrid = Grid("Slots", crafting);
			manager.mainItemView = Go("MainItem", crafting);
			manager.mainItemInvQty = Add<UILabel>("InventoryCount", crafting);
			manager.mainItemName = Add<UILabel>("Name", crafting);
			manager.mainItemBuildTime = Add<UILabel>("BuildTime", crafting);
			manager.mainItemCraftingBtnLabel = Add<UILabel>("CraftLabel", crafting);
			manager.currenceyLabel = Add<UILabel>("Crystals", crafting);
			manager.recipeMakesLabel = Add<UILabel>("Makes", crafting);
			manager.mainItemSprite = Add<UISprite>("Sprite", crafting);
			manager.mainItemCraftButton = Go("CraftButton", crafting);
			manager.mainItemCraftButton.AddComponent<BoxCollider>();
			manager.mainItemCraftButton.AddComponent<UISprite>();
			manager.mainItemCraftButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(manager, "CraftCurrentItem"));
			Add<UILabel>("Label", manager.mainItemCraftButton);
			manager.mainItemResourcesReq = new List<GameObject>();
			for(int i = 0; i < 3; i++)
			{
				GameObject need = Go("Need" + i, crafting);
				need.AddComponent<UISprite>();
				need.AddComponent<ResourceClick>().label = Add<UILabel>("Label", need);
				manager.mainItemResourcesReq.Add(need);
			}
			manager.hideDuringStats = new List<GameObject>();
		}

		static void LoginScene()
		{
			NetworkAccount account = NetworkAccount.Instance;
			GameObject login = Go("Login");
			EventSystem events = login.AddComponent<EventSystem>();
			CreateUserInputHandler create = login.AddComponent<CreateUserInputHandler>();
			LoginInputHandler handler = login.AddComponent<LoginInputHandler>();
			UIInput username = Add<UIInput>("Username", login);
			UIInput password = Add<UIInput>("Password", login);
			foreach(Component c in new Component[] { create, handler })
			{
				EngineHost.Set(c, "usernameInput", username);
				EngineHost.Set(c, "passwordInput", password);
				EngineHost.Set(c, "account", account);
				EngineHost.Set(c, "eventSystem", events);
			}
			EngineHost.Set(handler, "saveLoginInput", Add<UIToggle>("SaveLogin", login));
			EngineHost.Set(handler, "emailInput", Add<UIInput>("Email", login));
			EngineHost.Set(handler, "recoveryCodeInput", Add<UIInput>("RecoveryCode", login));
			handler.recoveryLoginBtn = Go("RecoveryLoginButton", login);
			handler.loginBtn = Go("LoginButton", login);
			handler.codeBtn = Go("CodeButton", login);
			handler.TransferCodeLabel = Add<UILabel>("TransferCodeLabel", login);
			handler.LoginLabel = Add<UILabel>("LoginLabel", login);
			handler.createHandler = create;
			handler.droidIAPWindow = Go("IAPWindow", login);
			handler.droidIAPWindow.SetActive(false);
			UIButton ok = Add<UIButton>("OK", handler.droidIAPWindow);
			ok.onClick.Add(new EventDelegate(handler, "IAPok"));
		}
	}
}
