// The scenes of the start path as the engine would load them: the objects whose scripts each
// scene runs, with the references those scripts read. The tests build their objects through the
// same registrations.
using System.Collections.Generic;
using NBuildVersion;
using NCreateUserInputHandler;
using NEventSystem;
using NLoginInputHandler;
using NLoginScreen;
using NNetworkAccount;
using NorraRel;
using NSceneLoader;
using NUtilities;
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			EngineHost.RegisterScene("StartUp", StartUp);
			EngineHost.RegisterScene("Login", Login);
			EngineHost.RegisterPrefab("Prefabs/UI/PersistentRoot", PersistentRoot());
		}

		/// <summary>A child object with a component, under a parent.</summary>
		public static T Add<T>(Transform parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		public static GameObject Child(Transform parent, string name, bool active = true)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		/// <summary>A button that runs a method of a script when clicked.</summary>
		public static GameObject Button(Transform parent, string name, MonoBehaviour target, string method)
		{
			UIButton button = Add<UIButton>(parent, name);
			button.onClick.Add(new EventDelegate(target, method));
			return button.gameObject;
		}

		/// <summary>The first scene: the managers that live through every scene, and the loader.</summary>
		public static void StartUp()
		{
			var global = new GameObject("GlobalData");
			global.AddComponent<Persistent>();
			BuildVersion version = global.AddComponent<BuildVersion>();
			EngineHost.Set(version, "majorVersion", 1);
			EngineHost.Set(version, "buildDate", "2026-12-14");

			var managers = new GameObject("GameManagers");
			managers.AddComponent<Persistent>();
			managers.AddComponent<SceneLoader>();
			managers.AddComponent<GameDataManager>();
			managers.AddComponent<PunsNetworkManager>();
			managers.AddComponent<PhotonView>();

			var user = new GameObject("User");
			user.AddComponent<Persistent>();
			user.AddComponent<NetworkAccount>();

			new GameObject("StartUpLoader").AddComponent<StartUpLoader>();
		}

		/// <summary>The login screen: the saved login or a new guest account, then the server data.</summary>
		public static void Login()
		{
			var screen = new GameObject("LoginScreen");
			EventSystem events = screen.AddComponent<EventSystem>();
			screen.AddComponent<LoginScreen>();
			LoginInputHandler login = screen.AddComponent<LoginInputHandler>();
			CreateUserInputHandler create = screen.AddComponent<CreateUserInputHandler>();
			Transform t = screen.transform;

			UIInput username = Add<UIInput>(t, "Username"), password = Add<UIInput>(t, "Password");
			foreach (MonoBehaviour handler in new MonoBehaviour[] { login, create })
			{
				EngineHost.Set(handler, "usernameInput", username);
				EngineHost.Set(handler, "passwordInput", password);
				EngineHost.Set(handler, "eventSystem", events);
			}
			EngineHost.Set(login, "saveLoginInput", Add<UIToggle>(t, "SaveLogin"));
			EngineHost.Set(login, "emailInput", Add<UIInput>(t, "Email"));
			EngineHost.Set(login, "recoveryCodeInput", Add<UIInput>(t, "RecoveryCode"));
			login.loginBtn = Button(t, "LoginButton", login, "LoginButtonHandler");
			login.recoveryLoginBtn = Button(t, "RecoveryLoginButton", login, "LoginRecovery");
			login.codeBtn = Button(t, "TransferCodeButton", login, "ToggleTransferCodeWindow");
			login.TransferCodeLabel = Add<UILabel>(login.codeBtn.transform, "Label");
			login.LoginLabel = Add<UILabel>(login.loginBtn.transform, "Label");
			login.createHandler = create;
			login.droidIAPWindow = Child(t, "StoreNoticeWindow", false);
			Button(login.droidIAPWindow.transform, "OkButton", login, "IAPok");
		}

		/// <summary>The popups and the loading cover that BBPopUpManager loads.</summary>
		public static GameObject PersistentRoot()
		{
			GameObject root = EngineHost.NewPrefab("PersistentRoot");
			BBPopUpUIController popup = Add<BBPopUpUIController>(root.transform, "PopUp");
			Transform t = popup.transform;
			popup.quickMessageWindow = Child(t, "QuickMessage", false);
			popup.messageText = Add<UILabel>(popup.quickMessageWindow.transform, "Message");
			popup.acceptBtn = Button(popup.quickMessageWindow.transform, "Accept", popup, "AcceptPressed");
			popup.declineBtn = Button(popup.quickMessageWindow.transform, "Decline", popup, "DeclinePressed");
			popup.acceptSingleBtn = Button(popup.quickMessageWindow.transform, "Ok", popup, "AcceptPressed");
			popup.loadingWindow = Child(t, "LoadingLeft", false);
			popup.loadingWindow2 = Child(t, "LoadingRight", false);
			popup.loadingLabel = Add<UILabel>(popup.loadingWindow.transform, "LoadingText");
			var blocks = new List<UISprite>();
			for (int i = 0; i < 4; i++) blocks.Add(Add<UISprite>(popup.loadingWindow.transform, "Block" + i));
			popup.loadingBlocks = blocks.ToArray();
			popup.tutorialBacker = Child(t, "TutorialBacker", false);
			popup.trophyWindow = Child(t, "Trophy", false);
			popup.trophyLabel = Add<UILabel>(popup.trophyWindow.transform, "Text");
			popup.trophyTitle = Add<UILabel>(popup.trophyWindow.transform, "Title");
			popup.trophySprite = Add<UISprite>(popup.trophyWindow.transform, "Icon");
			return root;
		}
	}
}
