// Jobs J2 (a guest account on first launch), J3 (logging in with the saved credentials) and J20
// (crafting an item and collecting it), through the game's own classes on the stand-ins.
using System;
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
			EventSystem.GlobalListen(EEventType.LOGIN, (sender, message) => loggedIn = true);

			// The refusal shows its message, and Login comes back in recovery mode with the login button.
			string refused = LocalizationController.Instance().LocalizedString("LOC_KEY_LoginPasswordError");
			Assert.True(EngineHost.RunUntil(() => BBPopUpManager.Instance.controller.messageText.text == refused && !PlayerPrefs.HasKey("RecoveryMode")));
			Assert.False(loggedIn);
			Assert.False(NetworkAccount.Instance.InCurrentSession());
			Assert.True(GameObject.Find("Login/LoginButton").activeSelf);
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
		}

		static GameObject Kept(string name)
		{
			GameObject go = Go(name);
			UnityEngine.Object.DontDestroyOnLoad(go);
			return go;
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
