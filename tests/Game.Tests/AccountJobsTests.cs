// Jobs J4 (recovery and transfer codes), J5 (account settings), J6 (server game data), J7 (pause,
// resume, quit) and J9 (opening the build screen), on the host's scenes.
using System;
using System.Collections.Generic;
using System.IO;
using AgoraGames.Hydra;
using Host;
using NBuildScreen;
using NGridBuilding;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountJobsTests : GameTest
	{
		/// <summary>
		/// Path prefix for the settings window's account tab; it ends with a slash so that each
		/// test can append a child button's name.
		/// </summary>
		const string Account = "BuildScreenUIRoot/Settings(Clone)/Account/";

		/// <summary>Starts as the player past the build tutorial (which holds the back button).</summary>
		static void ToBuildPastTutorial(string user = null)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			StartToBuild(user);
		}

		/// <summary>The account tab of the settings window, opened from the side menu.</summary>
		static SettingsController Settings()
		{
			OpenMenu();
			MenuButton("Settings");
			Click("BuildScreenUIRoot/Settings(Clone)/AccountButton");
			// TrimEnd drops the trailing slash so that Find gets the account object itself rather
			// than a child of it.
			return GameObject.Find(Account.TrimEnd('/')).GetComponent<SettingsController>();
		}

		static string Message()
		{
			return BBPopUpManager.Instance.controller.messageText.text;
		}

		static string Loc(string key)
		{
			return LocalizationController.Instance().LocalizedString(key);
		}

		/// <summary>Waits for the message and clicks its OK, as the player reads it.</summary>
		static bool Shows(string key)
		{
			// RunUntil runs at most 10 / 0.05 = 200 frames and checks before each one. It returns
			// false if the popup never shows the localized text in that time.
			bool ok = EngineHost.RunUntil(() => Message() == Loc(key), 10);
			// OK is clicked whether or not the wait succeeded, so the popup is dismissed before
			// the caller asserts on the result.
			UICamera.Click(BBPopUpManager.Instance.controller.acceptSingleBtn, Vector2.zero);
			return ok;
		}

		[Fact]
		public void J4_ARecoveryCodeAndATransferCodeLogInOnAnotherDevice()
		{
			ToBuildPastTutorial("Owner");
			SettingsController settings = Settings();
			settings.emailLabel.text = "owner@example.com";
			Click(Account + "SetRecoveryEmail");
			Assert.True(Shows("LOC_KEY_Email_Updated"));
			Click(Account + "RecoverAccount");
			Assert.True(Shows("LOC_KEY_Email_Sent"));
			string recovery = HydraServer.RecoveryCode("owner@example.com");
			Assert.NotNull(recovery);

			// The transfer code becomes the account's password.
			NativeDialogs.ChosenButton = "Generate";
			Click(Account + "GenerateCode");
			// "secret" is the password the starting login saves
			// (SettingsRefuseBlankTakenAndUnknownValues asserts that it stays). A change here
			// means the generated code has replaced it.
			Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString("SavedPassword") != "secret"));
			string code = PlayerPrefs.GetString("SavedPassword");
			// The transfer code is ten lowercase letters or digits.
			Assert.Matches("^[a-z0-9]{10}$", code);

			// Another device: a guest, who logs out to the login screen and enters the code.
			Restart();
			PlayerPrefs.DeleteAll();
			ToBuildPastTutorial();
			Settings();
			Click(Account + "LoadLoginHandler");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			// A scene load finishes at the end of a frame, and its scripts' Start runs only in the
			// next frame. These two frames let Start, and then an Update, run on the login screen
			// before any button is clicked.
			EngineHost.RunFrames(2);
			Click("LoginScreen/TransferCodeButton");
			GameObject.Find("LoginScreen/Username").GetComponent<UIInput>().value = "Owner";
			GameObject.Find("LoginScreen/Password").GetComponent<UIInput>().value = code;
			NativeDialogs.ChosenButton = "Confirm";
			Click("LoginScreen/LoginButton");
			ToBuild();
			Assert.Equal("Owner", Client.Instance.MyAccount.Identity.UserName);

			// The recovery code from the e-mail logs in and sets a temporary password.
			Settings();
			Click(Account + "LoadLoginHandler");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			EngineHost.RunFrames(2);
			// No script shows the recovery inputs and button (Start hides them): the scene would.
			Transform login = GameObject.Find("LoginScreen").transform;
			foreach(string field in new[] { "Email", "RecoveryCode", "RecoveryLoginButton" })
			{
				login.Find(field).gameObject.SetActive(true);
			}
			login.Find("Email").GetComponent<UIInput>().value = "owner@example.com";
			login.Find("RecoveryCode").GetComponent<UIInput>().value = recovery;
			Click("LoginScreen/RecoveryLoginButton");
			ToBuild();
			Assert.Equal("Owner", Client.Instance.MyAccount.Identity.UserName);
			// The temporary password is twelve letters or digits, and the next line checks that it
			// is not the literal placeholder text.
			Assert.Matches("^[A-Za-z0-9]{12}$", PlayerPrefs.GetString("SavedPassword"));
			Assert.NotEqual("TempPassword", PlayerPrefs.GetString("SavedPassword"));
			Assert.True(Shows("LOC_KEY_Password_Temp"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J5_PasswordNameAndEmailChangeThenLogOutToLogin()
		{
			ToBuildPastTutorial("Keeper");
			SettingsController settings = Settings();
			Assert.Equal("Keeper", settings.userNameLabel.text);
			settings.passwordLabel.value = "newpass";
			Click(Account + "SetPassword");
			Assert.True(Shows("LOC_KEY_Pass_Updated"));
			Assert.Equal("newpass", PlayerPrefs.GetString("SavedPassword"));

			settings.emailLabel.text = "keeper@example.com";
			Click(Account + "SetRecoveryEmail");
			Assert.True(Shows("LOC_KEY_Email_Updated"));

			// A new name ends the session; the login screen logs in with the new name and password.
			// The recovery e-mail stays.
			settings.userNameLabel.text = "Keeper2";
			Click(Account + "UpdateUsername");
			Assert.True(Shows("LOC_KEY_User_Updated"));
			ToBuild();
			Assert.Equal("Keeper2", Client.Instance.MyAccount.Identity.UserName);
			Assert.Equal("Keeper2", NetworkAccount.Instance.Username);
			Assert.Equal("keeper@example.com", Client.Instance.MyAccount.Identity.Email);

			Settings();

			// Logging out shows the login screen with its login button, without logging in again.
			Click(Account + "LoadLoginHandler");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			// 3 seconds is 60 frames. The scene and the login button are checked after them, so an
			// automatic login during that time would fail the test.
			EngineHost.RunSeconds(3);
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.True(GameObject.Find("LoginScreen/LoginButton").activeSelf);
			Assert.False(PlayerPrefs.HasKey("RecoveryMode"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SettingsRefuseBlankTakenAndUnknownValues()
		{
			HydraServer.AddPlayer("Taken");
			ToBuildPastTutorial("Keeper");
			SettingsController settings = Settings();
			// The password field was left empty, so the first refusal is the blank-password
			// message.
			Click(Account + "SetPassword");
			Assert.True(Shows("LOC_KEY_Pass_Blank"));
			settings.userNameLabel.text = "Taken";
			Click(Account + "UpdateUsername");
			Assert.True(Shows("LOC_KEY_Username_Taken"));
			settings.emailLabel.text = "nobody@example.com";
			Click(Account + "RecoverAccount");
			Assert.True(Shows("LOC_KEY_Email_Error"));
			Click(Account + "GenerateCode");
			// 40 frames with no code dialog answer set; the asserts below show that the name, the
			// password and the scene are all unchanged.
			EngineHost.RunSeconds(2);
			Assert.Equal("Keeper", Client.Instance.MyAccount.Identity.UserName);
			Assert.Equal("secret", PlayerPrefs.GetString("SavedPassword"));
			Assert.Equal("Build", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ACancelledTransferStaysOnLoginAndClosingTheWindowRestoresTheSavedLogin()
		{
			ToBuildPastTutorial("Owner");
			Settings();
			Click(Account + "LoadLoginHandler");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			EngineHost.RunFrames(2);
			Click("LoginScreen/TransferCodeButton");
			UIInput password = GameObject.Find("LoginScreen/Password").GetComponent<UIInput>();
			Assert.Equal("", password.value);
			Assert.Equal(Loc("LOC_KEY_Button_Transfer_Code_Confirm"), GameObject.Find("LoginScreen/LoginButton/Label").GetComponent<UILabel>().text);
			password.value = "not-the-code";
			Click("LoginScreen/LoginButton");
			EngineHost.RunSeconds(3);
			Assert.Equal("Login", Application.loadedLevelName);
			// A wrong transfer code must not produce the ordinary wrong-password message.
			Assert.NotEqual(Loc("LOC_KEY_LoginPasswordError"), Message());

			Click("LoginScreen/TransferCodeButton");
			Assert.False(password.gameObject.activeSelf);
			// Pressing the transfer button a second time hides the password input and puts the
			// saved "secret" back. The login button then logs in as before.
			Assert.Equal("secret", password.value);
			Click("LoginScreen/LoginButton");
			ToBuild();
			Assert.Equal("Owner", Client.Instance.MyAccount.Identity.UserName);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J6_TheServerGameDataIsReadAtLogin()
		{
			StartToBuild();
			GameDataManager data = GameDataManager.Instance();
			Assert.True(data.isSynced);
			// These counts and values are the ones in the test copy of the server's gamedata.json,
			// so changing that file changes these numbers.
			Assert.Equal(19, data.placeableItemsDictionary.Count);
			Assert.Equal(120, data.placeableItemsDictionary[PlaceableItems.Stone].hp);
			Assert.Equal(10, data.craftingResourcesDictionary.Count);
			Assert.Equal("03", data.craftingResourcesDictionary[CraftingResources.Stone].sort);
			// Weights 3, 1 and 5 put 3, 1 and 5 copies of their rewards in the bucket.
			Assert.Equal(9, data.rewardBucket.Count);
			// The bucket holds 3 + 1 + 5 = 9 entries; 4 of them are crystal, so the weights of the
			// crystal rewards add up to 4.
			Assert.Equal(4, data.rewardBucket.FindAll(r => r.itemType == RewardItems.Crystal).Count);
			Assert.Equal(1, data.serverMsgCount);
			Assert.StartsWith("Welcome", data.serverMsg);
			Assert.Equal(new List<int> { 50, 100, 200, 400 }, data.eloDistribution);
			Assert.Equal(10, data.fastCompleteCostPerHour);
			Assert.Equal(100, data.standardBuildingLimit);
			Assert.Equal(1000, data.ServerGameVersion);
			Assert.Equal(4, data.codexDictionary.Count);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFailedDataRequestIsRetriedAndTheLoginGoesOn()
		{
			// The file lives beside the test binaries. Moving it aside makes the data request
			// fail, and the finally block moves it back even if an assert throws, so later tests
			// still find it.
			string file = Path.Combine(AppContext.BaseDirectory, "Hydra", "gamedata.json");
			File.Move(file, file + ".off");
			try
			{
				StartGame("Waiter");
				EngineHost.RunSeconds(3);
				Assert.Equal("Login", Application.loadedLevelName);
				Assert.False(GameDataManager.Instance().isSynced);
			}
			finally
			{
				File.Move(file + ".off", file);
			}
			// After the file is back, the game's own retry has to fetch the data; the test does
			// not start the request again.
			ToBuild();
			Assert.True(GameDataManager.Instance().isSynced);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J7_AResumeAfterTwoMinutesLogsOutToLoginAndQuitEndsTheSession()
		{
			StartToBuild("Sleeper");
			AgoraGames.Hydra.Models.Account before = Client.Instance.MyAccount;
			EngineHost.Pause(true);
			// The player comes back three minutes later.
			EngineHost.Set(GameDataManager.Instance(), "pauseTime", DateTime.UtcNow.AddMinutes(-3));
			EngineHost.Pause(false);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			ToBuild();
			// A new login gives a new account object; NotSame compares references, not contents.
			Assert.NotSame(before, Client.Instance.MyAccount);

			Application.Quit();
			// Frame is called directly because RunFrames and RunUntil stop once QuitRequested is
			// set, while Frame itself does not check it. This one frame lets queued work run after
			// quitting.
			EngineHost.Frame();
			Assert.Null(Client.Instance.MyAccount);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AShortPauseLogsOutOnlyWhenAnotherDeviceHasTheAccount()
		{
			StartToBuild("Sleeper");
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			// 140 frames after a pause and resume in the same instant, while the server still
			// holds this device's ID.
			EngineHost.RunSeconds(7);
			Assert.Equal("Build", Application.loadedLevelName);
			Assert.True(NetworkAccount.Instance.InCurrentSession());

			// With the server's device ID changed, the next resume sees that the account belongs
			// to another device.
			HydraServer.SetValue("Sleeper", "data.deviceID", "another-device");
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
			// It stays there with the login button, rather than taking the account back.
			EngineHost.RunSeconds(3);
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.True(GameObject.Find("LoginScreen/LoginButton").activeSelf);
			Assert.False(NetworkAccount.Instance.InCurrentSession());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J9_TheFirstBuildScreenHasTheStarterTowerMusicAndTheTutorial()
		{
			StartToBuild();
			Assert.Equal(Scenes.StarterTower, GridBuilding.PlayerBuilding.ToString());
			Assert.Equal(1, PlayerPrefs.GetInt("TutorialTowerLoad"));
			// The music plays from an audio source on the GameManagers object. The next asserts
			// check that it started and which clip it holds.
			AudioSource music = GameObject.Find("GameManagers").GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			// The scene's clips follow MusicManager.Themes; the main theme is the first.
			Assert.Same(GameObject.Find("GameManagers").GetComponent<MusicManager>().mxList[(int)MusicManager.Themes.MAIN_THEME], music.clip);
			Assert.True(TutorialManager.Instance.panel.activeSelf);
			Assert.False(BuildScreen.Instance.newsWindow.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AReturningPlayerGetsTheSlotTowerAndTheNewsOnce()
		{
			// Changing one cell of the starter layout makes the slot's tower differ from the
			// starter. The equality check below then shows that the saved tower was loaded rather
			// than the default.
			string tower = Scenes.StarterTower.Replace("0,2,0,1,", "0,2,0,0,");
			HydraServer.AddPlayer("Builder", "secret");
			HydraServer.SetValue("Builder", "data.inventory.Tower0", tower);
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			PlayerPrefs.SetInt("TutorialCraftStepDone", 1);
			StartToBuild("Builder");
			Assert.Equal(tower, GridBuilding.PlayerBuilding.ToString());
			// The news window may open a few frames after the screen loads, so this waits up to
			// 100 frames.
			Assert.True(EngineHost.RunUntil(() => BuildScreen.Instance.newsWindow.activeSelf, 5));
			Assert.False(TutorialManager.Instance.panel.activeSelf);

			// The next start has no news, so the daily spin is offered.
			Restart();
			StartToBuild("Builder");
			// The daily reward controller appears only after the screen is up, so the test waits
			// for it before reading its spin screen.
			Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<DailyRewardController>() != null, 5));
			Assert.True(UnityEngine.Object.FindObjectOfType<DailyRewardController>().spinScreen.activeSelf);
			Assert.False(BuildScreen.Instance.newsWindow.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
