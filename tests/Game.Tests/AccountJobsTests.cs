// Jobs J4 (recovery and transfer codes), J5 (account settings), J6 (server game data), J7 (pause,
// resume, quit) and J9 (opening the build screen), run from the start path of host/Scenes.cs.
using System;
using System.IO;
using AgoraGames.Hydra;
using Host;
using NBuildScreen;
using NGridBuilding;
using NLoginInputHandler;
using NNetworkAccount;
using NorraRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AccountJobsTests : GameTest
	{
		public AccountJobsTests()
		{
			RegisterBuildLoader();
		}

		/// <summary>The scene between two others (the host has none); it goes on to NextScene.</summary>
		static void RegisterBuildLoader()
		{
			EngineHost.RegisterScene("BuildLoader", () => new GameObject("BuildLoader").AddComponent<BuildLoader>());
		}

		/// <summary>Starts the game as the host does and runs to the build screen: a saved login
		/// (made here when a user is named) logs in, none makes a guest after the store notice.</summary>
		void StartToBuild(string user = null)
		{
			if(user != null)
			{
				HydraServer.AddPlayer(user, "secret");
				HydraServer.SetOnline(user, false);
				PlayerPrefs.SetInt("FirstLaunchCheck", 1);
				PlayerPrefs.SetString("SavedUsername", user);
				PlayerPrefs.SetString("SavedPassword", "secret");
			}
			EngineHost.LoadScene("StartUp");
			ToBuild();
		}

		static void ToBuild()
		{
			bool clicked = false;
			Assert.True(EngineHost.RunUntil(() =>
			{
				GameObject ok = GameObject.Find("LoginScreen/StoreNoticeWindow/OkButton");
				if(ok != null && ok.transform.parent.gameObject.activeSelf && !clicked)
				{
					clicked = true;
					UICamera.Click(ok, Vector2.zero);
				}
				return Application.loadedLevelName == "Build";
			}, 20));
			EngineHost.RunSeconds(2);
		}

		/// <summary>The menu's settings panel with its labels and buttons, opened.</summary>
		static SettingsController Settings()
		{
			if(GameObject.Find("UI Root") == null) throw new Exception("DEBUG " + Application.loadedLevelName + string.Join(" | ", EngineHost.Exceptions));
			GameObject panel = Scenes.Child(GameObject.Find("UI Root").transform, "Settings", false);
			SettingsController s = panel.AddComponent<SettingsController>();
			s.userNameLabel = Scenes.Add<UILabel>(panel.transform, "Username");
			s.passwordLabel = Scenes.Add<UIInput>(panel.transform, "Password");
			s.emailLabel = Scenes.Add<UILabel>(panel.transform, "Email");
			foreach(string method in new[] { "SetPassword", "UpdateUsername", "SetRecoveryEmail", "RecoverAccount", "LoadLoginHandler", "GenerateCode" })
			{
				Scenes.Button(panel.transform, method, s, method);
			}
			panel.SetActive(true);
			return s;
		}

		static void Click(string path)
		{
			UICamera.Click(GameObject.Find(path), Vector2.zero);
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
			bool ok = EngineHost.RunUntil(() => Message() == Loc(key), 10);
			if(!ok) throw new Exception("DEBUG " + key + "=" + Loc(key) + " shown: " + Message() + " | " + string.Join(" | ", EngineHost.Exceptions));
			UICamera.Click(BBPopUpManager.Instance.controller.acceptSingleBtn, Vector2.zero);
			return ok;
		}

		[Fact]
		public void J4_ARecoveryCodeAndATransferCodeLogInOnAnotherDevice()
		{
			StartToBuild("Owner");
			SettingsController settings = Settings();
			settings.emailLabel.text = "owner@example.com";
			Click("UI Root/Settings/SetRecoveryEmail");
			Assert.True(Shows("LOC_KEY_Email_Updated"));
			Click("UI Root/Settings/RecoverAccount");
			Assert.True(Shows("LOC_KEY_Email_Sent"));
			string recovery = HydraServer.RecoveryCode("owner@example.com");
			Assert.NotNull(recovery);

			// The transfer code becomes the account's password.
			NativeDialogs.ChosenButton = "Generate";
			Click("UI Root/Settings/GenerateCode");
			Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString("SavedPassword") != "secret"));
			string code = PlayerPrefs.GetString("SavedPassword");
			Assert.Matches("^[a-z0-9]{10}$", code);

			// Another device: a guest, who logs out to the login screen and enters the code.
			Restart();
			RegisterBuildLoader();
			PlayerPrefs.DeleteAll();
			StartToBuild();
			Settings();
			Click("UI Root/Settings/LoadLoginHandler");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login"));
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
			Click("UI Root/Settings/LoadLoginHandler");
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
			Assert.Equal("TempPassword", PlayerPrefs.GetString("SavedPassword"));
			Assert.True(Shows("LOC_KEY_Password_Temp"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
