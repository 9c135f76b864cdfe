/*
 * Tests the game's content download, menu-driven scene changes behind the loading cover, settings,
 * analytics hits, codex layout, the flappy mini-game and the practice debug panel, each starting
 * on the fresh engine and data folder that GameTest sets up. Tests that reach the network start a
 * LocalServer, which binds a free loopback port, names it in GAME_HOSTS as the address of a host
 * name, records every request in Hits and answers from Files. Its answers come on a background
 * thread in real time, so those tests step frames with RunUntilAnswered rather than the engine's
 * own clock. Scenes the host lacks are built here with EngineHost.RegisterScene or
 * EngineHost.Build and the Host.Scenes helpers Child and Add.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NAimingAngle;
using NBlockCharge;
using NBlockCreator;
using NBuildScreen;
using NCodexScreen;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NInGameDebugSettings;
using NMainMenuScreen;
using NNetworkAccount;
using NSceneLoader;
using NUtilities;
using UnityEngine;
using static Host.Scenes;
using Xunit;

namespace Game.Tests
{
	/// <summary>J8, J41, J42, J44, J45, J46, J48: downloads, menus and scene changes, settings,
	/// analytics, the codex, the flappy mini-game and the debug tuning panel.</summary>
	public class OtherJobsTests : GameTest
	{
		/// <summary>An HTTP server on 127.0.0.1 that GAME_HOSTS points a host name at, for the
		/// length of a test: it serves the files given and keeps each request it gets.</summary>
		sealed class LocalServer : IDisposable
		{
			/// <summary>
			/// Started in the constructor and closed in Dispose; closing it makes the blocked
			/// GetContext throw, which ends Serve.
			/// </summary>
			readonly HttpListener listener = new HttpListener();
			/// <summary>
			/// Keyed by absolute request path, such as "/d/music.unity3d". It is concurrent because
			/// a test can remove an entry while Serve reads it.
			/// </summary>
			public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
			/// <summary>
			/// Each entry is the request path, plus "?" and the body when there is one, so a posted
			/// analytics hit reads like a query string that tests can search with Contains.
			/// </summary>
			public readonly ConcurrentQueue<string> Hits = new ConcurrentQueue<string>();

			/// <summary>
			/// Gets a free port by letting the OS assign one to a throwaway TcpListener, stopping
			/// that listener, and reusing the number for the HTTP prefix.
			/// </summary>
			public LocalServer(string host)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				Environment.SetEnvironmentVariable("GAME_HOSTS", host + "=127.0.0.1:" + port);
				// A background thread, so a listener left blocked in GetContext does not keep the
				// test process alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			/// <summary>
			/// Serves one request at a time, in arrival order, until the listener closes.
			/// </summary>
			void Serve()
			{
				while (listener.IsListening)
				{
					HttpListenerContext c;
					try { c = listener.GetContext(); } catch (Exception) { return; }
					// The body is read before anything is answered, so Hits holds complete posted
					// hits.
					string body = new StreamReader(c.Request.InputStream).ReadToEnd();
					Hits.Enqueue(c.Request.Url.AbsolutePath + (body.Length > 0 ? "?" + body : ""));
					byte[] file;
					Files.TryGetValue(c.Request.Url.AbsolutePath, out file);
					// A path with no entry in Files gets 404 and an empty body; the tests rely on
					// this for a missing bundle and a missing list.
					c.Response.StatusCode = file == null ? 404 : 200;
					if (file != null) c.Response.OutputStream.Write(file, 0, file.Length);
					c.Response.Close();
				}
			}

			public void Dispose()
			{
				Environment.SetEnvironmentVariable("GAME_HOSTS", null);
				listener.Close();
			}
		}

		/// <summary>Runs frames, giving real time to answers from the local server.</summary>
		static bool RunUntilAnswered(Func<bool> done, int milliseconds = 10000)
		{
			// The deadline is in real time, 10 s by default. Each pass runs one engine frame, then
			// sleeps 2 ms so the listener thread and the game's requests can move on.
			DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			while (!done() && DateTime.UtcNow < end)
			{
				EngineHost.Frame();
				Thread.Sleep(2);
			}
			// Checks once more after the loop, so a condition met just at the deadline still
			// counts.
			return done();
		}

		/// <summary>
		/// Builds a zip archive with one three-byte entry per name, served as a bundle file.
		/// </summary>
		static byte[] Zip(params string[] names)
		{
			var ms = new MemoryStream();
			// leaveOpen is true so the stream outlives the archive; disposing the archive writes
			// the zip directory, so ToArray must come after the using.
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (string n in names)
					using (Stream s = zip.CreateEntry(n).Open()) s.Write(new byte[] { 1, 2, 3 }, 0, 3);
			return ms.ToArray();
		}

		// ---- J8: extra content from the CDN ----

		AssetBundleManager manager;
		/// <summary>
		/// These fields are filled by DownloadScene's builders only when the scene loads, so they
		/// are read only after LoadScene.
		/// </summary>
		MusicManager music;
		UILabel progressLabel, infoLabel;
		UIProgressBar infoBar;
		UITexture background;

		/// <summary>The first scene holds the download manager, its progress bar and label, the
		/// music manager it adds songs to and a bundled texture that waits for the downloads; the
		/// next one a load-info label.</summary>
		void DownloadScene()
		{
			EngineHost.RegisterScene("StartUp", () =>
			{
				var managers = new GameObject("GameManagers");
				managers.AddComponent<Persistent>();
				managers.AddComponent<SceneLoader>();
				managers.AddComponent<AudioSource>();
				music = managers.AddComponent<MusicManager>();
				music.mxList = new List<AudioClip>();
				manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				manager.musicManager = music;
				// The bar's parent object is what J8 later checks for being hidden once the
				// download is done.
				GameObject bar = Child(manager.transform, "ProgressBar", false);
				manager.progressBar = Child(bar.transform, "Fill").transform;
				manager.progressLabel = progressLabel = Add<UILabel>(bar.transform, "Label");
				background = Add<UITexture>(managers.transform, "Background");
				// Asks for "bg_castle", a texture that exists only in a downloaded bundle; J8
				// checks that it is set after the downloads.
				background.gameObject.AddComponent<AssetBundledTexture>().textureName = "bg_castle";
			});
			EngineHost.RegisterScene("Login", () =>
			{
				AssetBundleLoadInfo info = new GameObject("LoadInfo").AddComponent<AssetBundleLoadInfo>();
				info.infoLabel = infoLabel = Add<UILabel>(info.transform, "Label");
				info.downloadProgressBar = infoBar = Add<UIProgressBar>(info.transform, "Bar");
			});
			// Loading StartUp starts the download flow; callers then wait for Login.
			EngineHost.LoadScene("StartUp");
		}

		[Fact]
		public void J8_BundlesListedOnTheCdnAreDownloadedAndTheirAssetsServed()
		{
			// The list "bg_castle,music," has a trailing comma, yet assetBundleNames holds two
			// names, so the empty entry is dropped. music.unity3d carries bg_castle.png again, yet
			// the keys name bg_castle once. Its two songs go to the build and battle lists by
			// name, and mxList gets both.
			using (var cdn = new LocalServer("cdn.gamecontent.example"))
			{
				cdn.Files["/d/checkVersion.php"] = Encoding.UTF8.GetBytes("3");
				cdn.Files["/d/assetsAvailable.php"] = Encoding.UTF8.GetBytes("bg_castle,music,");
				cdn.Files["/d/bg_castle.unity3d"] = Zip("bg_castle.png");
				cdn.Files["/d/music.unity3d"] = Zip("song_build_1.ogg", "song_battle_1.ogg", "bg_castle.png");
				DownloadScene();
				Assert.True(RunUntilAnswered(() => Application.loadedLevelName == "Login"));

				Assert.True(manager.AssetsDownloaded);
				Assert.Equal(new[] { "bg_castle", "music" }, AssetBundlingConstants.assetBundleNames);
				Assert.Equal(new[] { "bg_castle", "song_build_1", "song_battle_1" }, manager.assets.Keys);
				Assert.Equal(new[] { "song_build_1" }, music.CDNBuildSongs);
				Assert.Equal(new[] { "song_battle_1" }, music.CDNBattleSongs);
				Assert.Equal(2, music.mxList.Count);
				// Load with a resource path returns the downloaded asset named by its last
				// segment; a path with no downloaded asset, the text file, still yields a
				// TextAsset.
				Assert.Same(manager.assets["bg_castle"], AssetBundleManager.Load("Textures/Backgrounds/bg_castle"));
				Assert.IsType<TextAsset>(AssetBundleManager.Load("Txt/masterText_en-US"));
				// Just after the switch to Login, the progress label still shows the loading text.
				Assert.Equal("Loading...", progressLabel.text);
				// A few frames let the bundled texture take its asset and the info label show
				// completion with the manager's percentage.
				EngineHost.RunFrames(4);
				Assert.Same(manager.assets["bg_castle"], background.mainTexture);
				Assert.Equal("Download Complete!", infoLabel.text);
				Assert.Equal(manager.percentDownloaded, infoBar.value);
				// About a second and a half later the progress bar's parent is hidden.
				EngineHost.RunSeconds(1.5f);
				Assert.False(manager.progressBar.parent.gameObject.activeSelf);
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ABundleIsKeptForItsVersionANewVersionClearsTheCacheAndAMissingBundleIsSkipped()
		{
			using (var cdn = new LocalServer("cdn.gamecontent.example"))
			{
				cdn.Files["/d/assetsAvailable.php"] = Encoding.UTF8.GetBytes("bg_castle,gone");
				cdn.Files["/d/bg_castle.unity3d"] = Zip("bg_castle.png");
				// Restart keeps the data folder, so the cache survives between runs. Versions 3,
				// 3, 4 give two downloads of bg_castle: the first run, and the version change that
				// clears the cache. The second run at version 3 uses the cache.
				foreach (string version in new[] { "3", "3", "4" })
				{
					Restart();
					cdn.Files["/d/checkVersion.php"] = Encoding.UTF8.GetBytes(version);
					DownloadScene();
					Assert.True(RunUntilAnswered(() => Application.loadedLevelName == "Login"));
					Assert.Equal(new[] { "bg_castle" }, manager.assets.Keys);
				}
				Assert.Equal(2, cdn.Hits.Count(h => h == "/d/bg_castle.unity3d"));
				// "gone" is listed but answers 404, so it is requested on each of the three runs
				// and skipped each time without stopping the start.
				Assert.Equal(3, cdn.Hits.Count(h => h == "/d/gone.unity3d"));

				// A list that can't be had downloads nothing, and the start goes on to Login.
				cdn.Files.TryRemove("/d/assetsAvailable.php", out _);
				Restart();
				DownloadScene();
				Assert.True(RunUntilAnswered(() => Application.loadedLevelName == "Login"));
				Assert.True(manager.AssetsDownloaded);
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J44: analytics ----

		const string Android = "Android OS 4.4.2 / API-19 (KOT49H)";

		[Fact]
		public void J44_TheStartAndABuildScreenEventReachGoogleAnalyticsAsHits()
		{
			// operatingSystem is a static that other tests read, so it is put back in finally.
			string os = SystemInfo.operatingSystem;
			SystemInfo.operatingSystem = Android;
			try
			{
				using (var ga = new LocalServer("www.google-analytics.com"))
				{
					PlayerPrefs.SetInt("TutorialBuildDone", 1);
					StartToBuild();
					// The start alone sends twelve hits, among them session start, the OS version
					// and the day-0 retention event.
					Assert.True(RunUntilAnswered(() => ga.Hits.Count == 12));
					Assert.Contains(ga.Hits, h => h.Contains("&ec=Session&ea=SessionStart&sc=start"));
					// The label is the text after "Android OS ", form-encoded: spaces as +, the
					// slash as %2F and the brackets as %28 and %29.
					Assert.Contains(ga.Hits, h => h.Contains("&ea=OSVersion&ec=Stats&el=4.4.2+%2F+API-19+%28KOT49H%29"));
					Assert.Contains(ga.Hits, h => h.Contains("&ea=Day0&ec=Retention&el=Launched"));
					// The build screen's start, through the screen's Flurry.
					Assert.Contains(ga.Hits, h => h.Contains("&ea=Build&ec=General&el=Start"));

					// The build time that the build screen sends as the player leaves it for battle.
					GridBuilding.PlayerBuilding.FromString(StarterTower, false);
					UICamera.Click(GameObject.Find("BuildScreenUIRoot/Play"), Vector2.zero);
					// The build time is read after the Play click, once the screen has set its end
					// time, and must appear as the event label.
					int buildTime = BuildScreen.Instance.EndTime - BuildScreen.Instance.StartTime;
					Assert.True(RunUntilAnswered(() => ga.Hits.Count == 13));
					Assert.StartsWith("/collect?v=1&ul=English&t=event&sr=1280x720&an=Tower+Game&tid=UA-1-1&aid=&cid=device-0001&av=1.0"
						+ "&ea=Build+time&ec=General&el=" + buildTime + "&qt=2500&z=", ga.Hits.Last());
					// Pausing the engine counts as leaving the app and sends a fourteenth hit, the
					// session end.
					EngineHost.Pause(true);
					Assert.True(RunUntilAnswered(() => ga.Hits.Count == 14));
					Assert.Contains("&ec=Session&ea=SessionEnd&sc=end", ga.Hits.Last());
				}
			}
			finally { SystemInfo.operatingSystem = os; }
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void RetentionCountsCalendarDaysAndReadsATwelveHourFirstLogin()
		{
			string os = SystemInfo.operatingSystem;
			SystemInfo.operatingSystem = Android;
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			try
			{
				using (var ga = new LocalServer("www.google-analytics.com"))
				{
					// First-login times are written in UTC, one in 24-hour form and two in 12-hour
					// form with AM/PM. Yesterday at 18:00 local must give Day1 even when fewer
					// than 24 hours have passed, so the count is in calendar days; three days back
					// at 06:00 gives Day3, and thirty days back gives Day8andHigher.
					var cases = new Dictionary<string, string>
					{
						{ DateTime.Today.AddDays(-3).AddHours(6).ToUniversalTime().ToString("MM/dd/yyyy HH:mm:ss", culture), "Day3" },
						{ DateTime.Today.AddDays(-1).AddHours(18).ToUniversalTime().ToString("MM/dd/yyyy h:mm:ss tt", culture), "Day1" },
						{ DateTime.Today.AddDays(-30).ToUniversalTime().ToString("MM/dd/yyyy h:mm:ss tt", culture), "Day8andHigher" },
					};
					foreach (KeyValuePair<string, string> c in cases)
					{
						Restart();
						PlayerPrefs.SetString("FirstLogin", c.Key);
						// Only hits sent after this start are searched, so an earlier case's
						// retention hit can't satisfy the check.
						int before = ga.Hits.Count;
						EngineHost.LoadScene("StartUp");
						Assert.True(RunUntilAnswered(() => ga.Hits.Skip(before).Any(h => h.Contains("&ec=Retention"))));
						Assert.Contains(ga.Hits.Skip(before), h => h.Contains("&ea=" + c.Value + "&ec=Retention"));
					}
				}
			}
			finally { SystemInfo.operatingSystem = os; }
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J45: the codex ----

		[Fact]
		public void J45_TheCodexListsTheServerCategoriesAndScrollsToTheOneClicked()
		{
			StartToBuild();
			// Only MainMenu's info button (no script loads MainMenu) loads the codex, through the loading cover.
			GameObject.Find("GameManagers").SendMessage("LoadScene", "Codex");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Codex"));
			EngineHost.RunSeconds(2);
			// After two seconds the loading cover must be down again.
			Assert.False(NorraRel.BBPopUpManager.Instance.controller.loadingWindow.activeSelf);
			GameObject list = GameObject.Find("CodexRoot/Categories");
			CodexBody body = GameObject.Find("CodexRoot/Body").GetComponent<CodexBody>();

			List<Transform> rows = list.transform.Cast<Transform>().ToList();
			Assert.Equal(new[] { "Building", "Weapons", "Support", "Crafting" }, rows.Select(r => r.GetComponent<UILabel>().text));
			// Row backgrounds alternate, 0 1 0 1, giving striped rows.
			Assert.Equal(new[] { 0f, 1f, 0f, 1f }, rows.Select(r => r.GetComponent<CodexCategoryButton>().bg.GetComponent<UISprite>().alpha));
			// Rows are 40 apart starting 10 below the top, so the third row's top anchor is -10 -
			// 80 = -90.
			Assert.Equal(-10 - 2 * 40, rows[2].GetComponent<UIWidget>().topAnchor.absolute);
			List<Transform> sections = body.transform.Cast<Transform>().ToList();
			Assert.Equal(GameDataManager.Instance().codexDictionary.Values, sections.Select(r => r.GetComponent<UILabel>().text));
			// Sections are 105 apart, starting from 305.
			Assert.Equal(new[] { 305f, 200f, 95f, -10f }, sections.Select(r => r.localPosition.y));

			UICamera.Click(rows[2].gameObject, Vector2.zero);
			// Clicking the third category moves the body up 2 × 105 = 210, bringing that section
			// from 95 to 305, where the first one sits.
			Assert.Equal(2 * 105f, body.transform.localPosition.y);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J41: menus and scene changes ----

		/// <summary>The start path as the host runs it, for a player past the tutorials: first
		/// launch up to the build screen.</summary>
		static void PastTheTutorialsToBuild()
		{
			// With every tutorial step marked done, no tutorial screen interrupts the path to
			// Build.
			foreach (string step in new[] { "TutorialBuildDone", "TutorialCraftStepDone", "TutorialPlayStepDone", "TutorialCraftLoadStepDone" })
				PlayerPrefs.SetInt(step, 1);
			StartToBuild();
			EngineHost.RunSeconds(1);
		}

		[Fact]
		public void J41_TheMenuLeadsThroughTheLoadingCoverToAnotherSceneAndBack()
		{
			var scenes = new List<string>();
			// Records each loaded scene name in order; it is unsubscribed at the end because
			// EngineHost is static.
			EngineHost.SceneLoaded += scenes.Add;
			GameObject loadingScreen = null;
			MenuController mainMenu = null;
			EngineHost.RegisterScene("MainMenu", () =>
			{
				new GameObject("MainMenuScreen").AddComponent<MainMenuScreen>();
				mainMenu = new GameObject("MenuController").AddComponent<MenuController>();
				// MainMenu is built here, with its own loading screen starting inactive.
				mainMenu.loadingScreen = loadingScreen = Child(mainMenu.transform, "Loading", false);
			});
			PastTheTutorialsToBuild();
			GameObject cover = NorraRel.BBPopUpManager.Instance.controller.loadingWindow;
			Assert.False(cover.activeSelf);

			MenuManager menu = OpenMenu();
			Assert.True(menu.mainPanel.activeInHierarchy);
			MenuButton("Crafting");
			Assert.True(cover.activeSelf);
			// NextScene is set as soon as the button shows the cover, before the scene changes.
			Assert.Equal("Crafting", GameDataManager.Instance().NextScene);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Crafting", 2));

			EngineHost.LoadScene("MainMenu");
			EngineHost.RunSeconds(2);
			Assert.False(cover.activeSelf);
			// PlayPressed shows both its own loading screen and the shared cover at once.
			mainMenu.PlayPressed();
			Assert.True(loadingScreen.activeSelf && cover.activeSelf);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Build", 2));
			EngineHost.RunSeconds(2);
			Assert.False(cover.activeSelf);
			// Each change away from Build or into Build from a menu scene passes through
			// BuildLoader.
			Assert.Equal(new[] { "StartUp", "Login", "Build", "BuildLoader", "Crafting", "MainMenu", "BuildLoader", "Build" }, scenes);
			EngineHost.SceneLoaded -= scenes.Add;
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J42: settings ----

		static void Click(Component parent, string name) { UICamera.Click(parent.transform.Find(name).gameObject, Vector2.zero); }

		[Fact]
		public void J42_SettingsTogglesAreSavedAndShownAgainAndTheTabsSwitch()
		{
			PastTheTutorialsToBuild();
			MenuManager menu = OpenMenu();
			MenuButton("Settings");
			SettingsManager tabs = menu.transform.parent.GetComponentInChildren<SettingsManager>();
			SettingsWindow toggles = tabs.settingsWindow;
			EngineHost.RunFrames(1);
			// Opening a menu window sets the static otherMenuOpen that GameTest's constructor
			// clears.
			Assert.True(MenuManager.otherMenuOpen);
			Assert.Equal("Settings", tabs.titleLabel.text);
			Assert.True(toggles.gameObject.activeSelf);
			Assert.False(tabs.creditsWindow.gameObject.activeSelf || tabs.eulaWindow.gameObject.activeSelf || tabs.debugButton.activeSelf);
			Assert.Equal("Terms of use", tabs.eulaWindow.label.text);
			Assert.Equal("Button_Toggle_On", toggles.musicSprite.spriteName);
			Assert.Equal("Button_Toggle_Off", toggles.arSprite.spriteName);

			Click(toggles, "MusicPressed");
			Click(toggles, "SoundPressed");
			Click(toggles, "ArFriendPressed");
			Assert.True(PlayerPrefs.HasKey("MusicMute") && PlayerPrefs.HasKey("SoundMute"));
			Assert.Equal(0f, MusicManager.Instance.GetComponent<AudioSource>().volume);
			Assert.False(CSSoundManager.sfxOn);
			// Muting music sets the music source's volume to 0, muting sound turns sfxOn off, and
			// the friend toggle saves FriendAutoReject as 1.
			Assert.Equal(1, PlayerPrefs.GetInt("FriendAutoReject"));

			Click(tabs, "CreditsButton");
			Assert.Equal("Credits", tabs.titleLabel.text);
			Assert.False(toggles.gameObject.activeSelf);
			Assert.Equal("Design, code and art", tabs.creditsWindow.label.text);
			EngineHost.RunFrames(3);
			// The credits scroll 2 a frame from -250, so three frames give -244.
			Assert.Equal(-250 + 6f, tabs.creditsWindow.label.transform.localPosition.y);
			// Past its reset mark (2 a frame up to 1000) the text starts again at the bottom.
			EngineHost.RunFrames(499);
			// After 502 frames the label would be 1004 above its start, past the 1000 mark, and it
			// is back at the bottom plus one step.
			Assert.Equal(-250 + 2f, tabs.creditsWindow.label.transform.localPosition.y);

			Click(tabs, "SettingsButton");
			// Reopening the settings tab shows the saved states: music and sound off, the friend
			// toggle on.
			Assert.Equal(new[] { "Button_Toggle_Off", "Button_Toggle_Off", "Button_Toggle_On" },
				new[] { toggles.musicSprite.spriteName, toggles.soundSprite.spriteName, toggles.arSprite.spriteName });
			Click(toggles, "SoundPressed");
			Assert.True(CSSoundManager.sfxOn);
			Click(tabs, "EulaButton");
			Assert.Equal("http://www.game-site.example/terms", Application.OpenedUrls.Last());

			Click(tabs, "Close");
			// Closing clears otherMenuOpen and reloads Build through BuildLoader, within one and
			// two seconds.
			Assert.False(MenuManager.otherMenuOpen);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "BuildLoader", 1));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Build", 2));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J46: the flappy mini-game ----

		[Fact]
		public void J46_FlappyScoresAPassedObstacleAndPaysTheCrystalsOnACrash()
		{
			// Nothing in this version opens the mini-game: the test builds it on the build screen.
			StartToBuild();
			NetworkAccount account = NetworkAccount.Instance;
			// Crystals are read first so the crash payout can be checked as a difference; the
			// saved best is reset to 0.
			int crystals = account.GetCurrenceyBalance();
			PlayerPrefs.SetInt("FlappyScore", 0);
			FlappyControls bird = null;
			FlappyObstacle obstacle = null;
			// The tags and the crystal's trigger collider are set up here because the test later
			// sends trigger and collision messages with these objects.
			EngineHost.Build(() =>
			{
				Transform game = new GameObject("Flappy").transform;
				obstacle = Add<FlappyObstacle>(game, "Obstacle");
				obstacle.tag = "FlappyObstacle";
				obstacle.changeSprite1 = Add<UISprite>(obstacle.transform, "Top");
				obstacle.changeSprite2 = Add<UISprite>(obstacle.transform, "Bottom");
				obstacle.crystal = Add<FlappyCrystal>(obstacle.transform, "Crystal").gameObject;
				obstacle.crystal.tag = "FlappyCrystal";
				obstacle.crystal.AddComponent<SphereCollider>().isTrigger = true;
				bird = Add<FlappyControls>(game, "Bird");
				bird.JumpPower = 300;
				bird.thisBody = bird.gameObject.AddComponent<Rigidbody>();
				bird.obstacles = new[] { obstacle };
				bird.ScoreLabel = Add<UILabel>(game, "Score");
				bird.BestLabel = Add<UILabel>(game, "Best");
				bird.introLabel = Child(game, "Intro", false);
				bird.resetLabel = Child(game, "Reset", false);
				bird.highLabel = Child(game, "High", false);
				bird.background = Add<UITexture>(game, "Background");
			});
			EngineHost.RunFrames(1);
			// Before the first tap the intro shows and gravity is off.
			Assert.True(bird.introLabel.activeSelf);
			Assert.Equal("BEST: 0", bird.BestLabel.text);
			Assert.False(bird.thisBody.useGravity);

			// A touch is added for one frame and then cleared, so it counts as one tap.
			Input.Touches.Add(new Touch { phase = TouchPhase.Began });
			EngineHost.RunFrames(1);
			Input.Touches.Clear();
			Assert.True(FlappyControls.playing && bird.thisBody.useGravity);
			Assert.False(bird.introLabel.activeSelf);
			// The first tap starts play, turns gravity on and sets upward velocity to JumpPower.
			Assert.Equal(300f, bird.thisBody.velocity.y);
			// The score counts obstacles passed: 1 within one second, 2 within two more.
			Assert.True(EngineHost.RunUntil(() => bird.ScoreLabel.text == "1", 1));
			Assert.True(EngineHost.RunUntil(() => bird.ScoreLabel.text == "2", 2));
			Assert.InRange(obstacle.transform.localPosition.x, -272.5f, -250f);
			Assert.True(bird.background.uvRect.x > 0);

			// Picking up the crystal hides it; the crash then ends play.
			bird.SendMessage("OnTriggerEnter", obstacle.crystal.GetComponent<Collider>());
			Assert.False(obstacle.crystal.activeSelf);
			bird.SendMessage("OnCollisionEnter", new Collision { gameObject = obstacle.gameObject });
			Assert.True(FlappyControls.dead && bird.resetLabel.activeSelf && bird.highLabel.activeSelf);
			Assert.Equal(2, PlayerPrefs.GetInt("FlappyScore"));
			Assert.Equal("BEST: 2", bird.BestLabel.text);
			// The crash pays one crystal, the one picked up.
			Assert.True(EngineHost.RunUntil(() => account.GetCurrenceyBalance() == crystals + 1));
			float x = obstacle.transform.localPosition.x;
			EngineHost.RunFrames(2);
			// After death the obstacle stops moving.
			Assert.Equal(x, obstacle.transform.localPosition.x);

			Input.Touches.Add(new Touch { phase = TouchPhase.Began });
			EngineHost.RunFrames(1);
			Input.Touches.Clear();
			// A tap after death resets everything: neither dead nor playing, score 0, the obstacle
			// back at x 500 and the intro showing.
			Assert.False(FlappyControls.dead || FlappyControls.playing);
			Assert.Equal(0, FlappyControls.score);
			Assert.Equal(500f, obstacle.transform.localPosition.x);
			Assert.True(bird.introLabel.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J48: in-game debug tuning ----

		[Fact]
		public void J48_DebugTuningSetsRechargeAndAnglesOnBothTowersAndSkipsBadInput()
		{
			// In practice the tower of the core (9,0), a shield (10,0) and the catapult (11,1) on
			// wood, with the battle's archer, faces its copy.
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			ToBattle(Tower(9, 0, 2, 10, 0, 5, 11, 0, 0, 11, 1, 1));
			// The enemy tower is built over several frames, so this waits until its blocks exist
			// and the battle's archer is among them.
			Assert.True(EngineHost.RunUntil(() => GridBuilding.EnemyBuilding.Blocks != null && GridBuilding.EnemyBuilding.GetBlocksByType(EBlockType.ARCHER).Count > 0));
			// Base recharge times are taken before tuning, to show later which blocks changed.
			float shield = GridBuilding.EnemyBuilding.GetBlocksByType(EBlockType.MYSTIC_SHIELD)[0].GetComponent<BlockCharge>().BaseRechargeTime;
			float catapult = GridBuilding.EnemyBuilding.GetBlocksByType(EBlockType.CATAPULT)[0].GetComponent<BlockCharge>().BaseRechargeTime;
			Transform panel = GameObject.Find("PracticeUIRoot/DebugSettings").transform;
			// "fast" is not a number, so the catapult recharge stays as it was; the shield has no
			// field and stays too.
			foreach (string[] input in new[] { new[] { "archerRecharge", "2.5" }, new[] { "catapultRecharge", "fast" }, new[] { "coreRecharge", "0.5" },
				new[] { "catapultMinAngle", "10" }, new[] { "catapultMaxAngle", "80" } })
				panel.Find(input[0]).GetComponent<UIInput>().value = input[1];
			Click("PracticeUIRoot/DebugSettings/Apply");

			// Apply changes both towers alike: archer 2.5, core 0.5, and catapult angles 10 to 80.
			foreach (GridBuilding tower in new[] { GridBuilding.PlayerBuilding, GridBuilding.EnemyBuilding })
			{
				Assert.Equal(2.5f, tower.GetBlocksByType(EBlockType.ARCHER)[0].GetComponent<BlockCharge>().BaseRechargeTime);
				Assert.Equal(catapult, tower.GetBlocksByType(EBlockType.CATAPULT)[0].GetComponent<BlockCharge>().BaseRechargeTime);
				Assert.Equal(shield, tower.GetBlocksByType(EBlockType.MYSTIC_SHIELD)[0].GetComponent<BlockCharge>().BaseRechargeTime);
				Assert.Equal(0.5f, tower.GetBlocksByType(EBlockType.CORE)[0].GetComponent<BlockCharge>().BaseRechargeTime);
				AimingAngle angle = tower.GetBlocksByType(EBlockType.CATAPULT)[0].GetComponent<AimingAngle>();
				Assert.Equal(new[] { 10f, 80f }, new[] { angle.MinAngle, angle.MaxAngle });
			}
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
