// Jobs J2 (a guest account on first launch), J3 (logging in with the saved credentials) and J20
// (crafting an item and collecting it), on the host's scenes.
using System.Collections.Generic;
using AgoraGames.Hydra;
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
			// The first launch shows the store notice; its OK button closes it and goes on to make the guest account.
			Assert.True(StartAndLogIn(() =>
			{
				Click("LoginScreen/StoreNoticeWindow/OkButton");
				Assert.Null(GameObject.Find("LoginScreen/StoreNoticeWindow"));
			}));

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
			// The first launch waits on the store notice; the login screen's handler makes the guest.
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			EngineHost.RunFrames(1);
			Random.InitState(7);
			CreateUserInputHandler create = GameObject.Find("LoginScreen").GetComponent<CreateUserInputHandler>();
			bool created = false;
			create.CreateUser(() => created = true);
			Assert.True(EngineHost.RunUntil(() => created, 20));
			Assert.True(NetworkAccount.Instance.InCurrentSession());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AGuestNameCheckAnsweredAfterTheTimeoutStillMakesOneAccount()
		{
			EngineHost.LoadScene("StartUp");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", 5));
			EngineHost.RunFrames(1);
			CreateUserInputHandler create = GameObject.Find("LoginScreen").GetComponent<CreateUserInputHandler>();
			int created = 0;
			// The first name check is answered after 12 s, when the 10 s timeout has started over.
			HydraServer.Latency = 12;
			create.CreateUser(() => created++);
			HydraServer.Latency = 0;
			EngineHost.RunSeconds(20);
			Assert.Equal(1, created);
			Assert.Equal(PlayerPrefs.GetString("SavedUsername"), NetworkAccount.Instance.Username);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J20_CraftAnItemAndCollectIt()
		{
			// On a low-memory device, whose slots come from their own prefab.
			int memory = SystemInfo.graphicsMemorySize;
			SystemInfo.graphicsMemorySize = 256;
			try
			{
				PlayerPrefs.SetInt("TutorialBuildDone", 1);
				PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
				StartToBuild("Crafter");
				NetworkAccount account = NetworkAccount.Instance;
				bool ready = false;
				account.AddCraftingSlot(() => account.AddBlukCraftingResources(new Dictionary<CraftingResources, int> { { CraftingResources.Stone, 5 } }, () => ready = true));
				Assert.True(EngineHost.RunUntil(() => ready && GameDataManager.Instance().isSynced));
				ItemModel stone = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Stone];

				// The menu's crafting button, through the loading scene.
				OpenMenu();
				MenuButton("Crafting");
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Crafting"));
				EngineHost.RunSeconds(4);

				// Stone is shown first; the craft button starts it in the open slot.
				Click("Crafting/CraftButton");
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
			finally { SystemInfo.graphicsMemorySize = memory; }
		}
	}
}
