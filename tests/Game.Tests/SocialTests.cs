/*
 * Drives the build screen as a new guest player past the build tutorial. OnBuild runs first in
 * every test and stores the UI root, the side menu and the guest's name in fields that the later
 * helpers read. Server-side players, friendships, invites and stats are set through HydraServer
 * around that start. The outcome is read from the UI: Rows and Board flatten lists to strings, and
 * EngineHost.RunUntil polls until they match. Panels that the scene does not hold are assembled
 * with the Host.Scenes helpers before use. Each test ends by expecting no engine exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AgoraGames.Hydra;
using NBuildScreen;
using NEventSystem;
using NGridBuilding;
using NNetworkAccount;
using NNetworkMatch;
using NorraRel;
using NPlayButton;
using UnityEngine;
using static Host.Scenes;
using Xunit;

namespace Game.Tests
{
	/// <summary>J22-J26, J28, J29, J32: a new player on the host's build screen uses the menus, shops and friends.</summary>
	public class SocialTests : GameTest
	{
		/// <summary>
		/// Set by OnBuild. Any helper that reads root, menu or me needs OnBuild to have run earlier
		/// in the same test.
		/// </summary>
		Transform root;
		MenuManager menu;
		string me;

		/// <summary>The start path as a new player past the build tutorial takes it, up to the build screen.</summary>
		void OnBuild(int crystals = 0)
		{
			PlayerPrefs.SetInt("TutorialBuildDone", 1);
			// No user is named, so there is no saved login and the start path makes a guest after
			// the store notice. me below is that guest's name.
			StartToBuild();
			root = GameObject.Find("BuildScreenUIRoot").transform;
			menu = BuildScreen.Instance.mManager;
			me = NetworkAccount.Instance.Username;
			// With crystals 20 and a balance of 0, this adds 20. The difference is passed as it
			// stands, so a balance above the target gives a negative amount. The wait then holds
			// until the balance equals the target exactly.
			if (crystals > 0)
			{
				NetworkAccount.Instance.AddCurrencey(crystals - NetworkAccount.Instance.GetCurrenceyBalance());
				Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.GetCurrenceyBalance() == crystals));
			}
		}

		/// <summary>
		/// Hides the base class's Click by path with one that takes the object and then runs one
		/// frame of engine time.
		/// </summary>
		static void Click(GameObject button) { UICamera.Click(button, Vector2.zero); EngineHost.RunFrames(1); }

		/// <summary>Waits for the popup whose message holds the text, and clicks its accept button.</summary>
		static void Accept(string text)
		{
			// The controller is read once. The wait needs both the quick message window and the
			// text, so a popup showing some other message does not satisfy it.
			BBPopUpUIController popup = BBPopUpManager.Instance.controller;
			Assert.True(EngineHost.RunUntil(() => popup.quickMessageWindow.activeInHierarchy && popup.messageText.text.Contains(text)));
			// Popups show either a two-button accept or a single accept, and whichever is active
			// is clicked.
			Click(popup.acceptBtn.activeSelf ? popup.acceptBtn : popup.acceptSingleBtn);
			EngineHost.RunSeconds(1);
		}

		// ---- J22 ----

		[Fact]
		public void J22_CrystalsWinBackTheItemsLostInBattle()
		{
			OnBuild(20);
			// The item-lost panel and its row prefab are put together here with the scene helpers.
			// Each row carries an icon sprite and a count label, and the panel gets a scroll view,
			// a grid, a cost label and a Resurrect button.
			GameObject row = EngineHost.NewPrefab("ItemLostEntry");
			ItemLostObject lost = row.AddComponent<ItemLostObject>();
			lost.sprite = Add<UISprite>(row.transform, "Icon");
			lost.countLabel = Add<UILabel>(row.transform, "Count");
			ItemLostPanel panel = Child(root, "ItemLost", false).AddComponent<ItemLostPanel>();
			panel.itemPrefab = row;
			panel.scrollView = Add<UIScrollView>(panel.transform, "Scroll");
			panel.grid = Add<UIGrid>(panel.scrollView.transform, "Grid");
			panel.crystalCount = Add<UILabel>(panel.transform, "Cost");
			GameObject resurrect = Button(panel.transform, "Resurrect", panel, "Resurrect");
			// What the end of a battle leaves for the panel (nothing in the scripts fills it yet).
			GameDataManager data = GameDataManager.Instance();
			// The rows are checked against the names and counts of the first dictionary. The
			// inventory after Resurrect is checked against the counts of the second.
			data.lostItemsInBattle = new Dictionary<string, int> { { "Brick", 3 }, { "Ballista", 1 } };
			data.itemsToResurrect = new Dictionary<PlaceableItems, int> { { PlaceableItems.Brick, 3 }, { PlaceableItems.Ballista, 1 } };
			data.costForResurrect = 15;

			// The rows are read straight after activation, with no frame run. They are expected in
			// the dictionary's order, with the cost shown as the plain number.
			panel.gameObject.SetActive(true);
			ItemLostObject[] rows = panel.grid.GetComponentsInChildren<ItemLostObject>();
			Assert.Equal(new[] { "Brick:3", "Ballista:1" }, rows.Select(r => r.sprite.spriteName + ":" + r.countLabel.text));
			Assert.Equal("15", panel.crystalCount.text);

			// Resurrect should take 15 of the 20 crystals, leaving 5, and add 3 bricks and 1
			// ballista. It should also empty the lost list, zero the cost and go through
			// BuildLoader with Build named as the next scene.
			Click(resurrect);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "BuildLoader"));
			Assert.Equal("Build", GameDataManager.Instance().NextScene);
			Assert.Equal(5, NetworkAccount.Instance.GetCurrenceyBalance());
			Assert.Equal(3, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Brick));
			Assert.Equal(1, NetworkAccount.Instance.GetCurrentQtyOfPlaceableItem(PlaceableItems.Ballista));
			Assert.Empty(data.lostItemsInBattle);
			Assert.Equal(0, data.costForResurrect);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- J23 ----

		/// <summary>The build screen's background once the screen has loaded again (it is read at the start).</summary>
		static UITexture BackgroundOfANewBuildScreen()
		{
			// The load is asked of the game managers by message. BuildLoader comes first, then
			// Build, and two more frames let the new screen read its background.
			GameObject.Find("GameManagers").SendMessage("LoadScene", "Build");
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "BuildLoader"));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Build"));
			EngineHost.RunFrames(2);
			return GameObject.Find("BuildScreenUIRoot/Background").GetComponent<UITexture>();
		}

		/// <summary>The background shop, opened by its button.</summary>
		BackgroundCellObject[] OpenShop()
		{
			// The root is looked up afresh here instead of using the field. After
			// BackgroundOfANewBuildScreen, Build is a new scene, and the field still holds the
			// first scene's objects.
			Transform screen = GameObject.Find("BuildScreenUIRoot").transform;
			Click(screen.Find("BackgroundsButton").gameObject);
			BackgroundSelector shop = screen.Find("Backgrounds").GetComponent<BackgroundSelector>();
			return shop.grid.GetComponentsInChildren<BackgroundCellObject>();
		}

		[Fact]
		public void J23_ABackgroundIsBoughtEquippedAndShownBehindTheScreen()
		{
			// Only this texture object is placed in the bundle manager's assets, marked as already
			// downloaded. That lets the preview and the build screen background be compared to it
			// with Assert.Same.
			Texture2D snow = new Texture2D(4, 4) { name = "bg_snow" };
			EngineHost.Build(() =>
			{
				AssetBundleManager bundles = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				bundles.AssetsDownloaded = true;
				bundles.assets["bg_snow"] = snow;
			});
			// The bundle names are a static shared by every test. They are swapped for two
			// backgrounds here and put back in finally, even when an assertion fails.
			string[] names = AssetBundlingConstants.assetBundleNames;
			AssetBundlingConstants.assetBundleNames = new[] { "bg_forest", "bg_snow" };
			try
			{
				// Starts with 15 crystals. Buying snow at 10 leaves 5, and the later forest buy
				// leaves the forest cell unbought and the balance unchanged at 5.
				OnBuild(15);
				BackgroundCellObject[] cells = OpenShop();
				BackgroundSelector shop = cells[0].GetComponentInParent<BackgroundSelector>();
				Assert.Equal(new[] { "bg_forest", "bg_snow" }, cells.Select(c => c.titleLabel.text));
				Assert.Equal("10", cells[1].costLabel.text);
				Assert.Equal("15", shop.currencyLabel.text);

				Click(cells[1].buyButton);
				Assert.True(EngineHost.RunUntil(() => cells[1].equipButton.activeSelf));
				Assert.False(cells[1].buyButton.activeSelf);
				Assert.Equal("5", shop.currencyLabel.text);
				Click(cells[0].buyButton);
				EngineHost.RunSeconds(1);
				Assert.True(cells[0].buyButton.activeSelf);
				Assert.Equal(5, NetworkAccount.Instance.GetCurrenceyBalance());

				// Equipping marks only the snow cell. Its preview then shows this same texture,
				// and so does a reloaded build screen.
				Click(cells[1].equipButton);
				Assert.True(cells[1].equipped.activeSelf && cells[1].unequipButton.activeSelf);
				Assert.False(cells[0].equipped.activeSelf);
				Click(cells[1].bgPreview.gameObject);
				Assert.Same(snow, shop.previewTexture.mainTexture);
				Assert.True(shop.previewPanel.activeSelf);
				Assert.Same(snow, BackgroundOfANewBuildScreen().mainTexture);

				// The shop is opened again on the new screen before unequipping. After that, a
				// reloaded build screen has no background texture.
				Click(OpenShop()[1].unequipButton);
				Assert.Null(BackgroundOfANewBuildScreen().mainTexture);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				AssetBundlingConstants.assetBundleNames = names;
			}
		}

		// ---- J24 ----

		[Fact]
		public void J24_ATrophyTitleChosenFromTheListSetsTheTitleAndAvatar()
		{
			OnBuild();
			Trophy trophy = TrophyManager.achievements[1];
			// A comma-separated list holding an X and an empty entry. The list is expected to show
			// only Recruit, Veteran and the trophy's name, in that order.
			PlayerPrefs.SetString("UnlockedTitles", "Recruit,X,,Veteran," + trophy.Name);
			OpenMenu();
			TitleSelectController select = menu.GetComponentInChildren<TitleSelectController>();
			Assert.Equal("Recruit", select.titleLabel.text);
			Assert.False(select.panelShow.activeSelf);

			Click(select.arrowButton.gameObject);
			TitleObject[] rows = select.grid.GetComponentsInChildren<TitleObject>(true);
			Assert.Equal(new[] { "Recruit", "Veteran", trophy.Name }, rows.Select(r => r.label.text));
			Assert.Equal(new[] { true, true, false }, rows.Select(r => r.bg.activeSelf));

			// Picking the trophy's row sets the title label and the avatar sprite from that trophy
			// and closes the list.
			Click(rows[2].gameObject);
			Assert.Equal(trophy.Name, select.titleLabel.text);
			Assert.Equal(trophy.spriteName, select.avatar.spriteName);
			Assert.False(select.panelShow.activeSelf);

			// After Veteran is picked, the saved title is Veteran but the saved avatar is still
			// the trophy's sprite.
			Click(select.arrowButton.gameObject);
			Click(rows[1].gameObject);
			Assert.Equal("Veteran", PlayerPrefs.GetString("PlayerTitle"));
			Assert.Equal(trophy.spriteName, PlayerPrefs.GetString("PlayerAvatar"));
			Assert.Empty(EngineHost.Exceptions);
		}
		// ---- J25, J32 ----

		static string Rows(FriendsListController list)
		{
			// Each row becomes its name plus a mark, in grid order. The mark is ? while the row's
			// yes button shows, + for the Friends_Online status sprite, and - otherwise, giving
			// for example carol?,dave?,bob-.
			return string.Join(",", list.grid.GetComponentsInChildren<FriendController>().Select(f =>
				f.nameLabel.text + (f.yesButton.activeSelf ? "?" : f.statusLabel.spriteName == "Friends_Online" ? "+" : "-")));
		}

		static FriendController Row(FriendsListController list, string name)
		{
			// First throws when no row has the name, so a missing row fails the test at this call.
			return list.grid.GetComponentsInChildren<FriendController>().First(f => f.nameLabel.text == name);
		}

		[Fact]
		public void J25_FriendsAreAddedAcceptedDeclinedAndRemoved()
		{
			foreach (string name in new[] { "bob", "carol", "dave" }) HydraServer.AddPlayer(name);
			OnBuild();
			// Players who add this one on the server are its friend requests.
			HydraServer.Befriend("carol", me);
			HydraServer.Befriend("dave", me);
			OpenMenu();
			MenuButton("Friends");
			FriendsListController list = root.GetComponentInChildren<FriendsListController>();
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "carol?,dave?"));

			// Adding bob gives a row ending in -, and the username field is cleared. Only after
			// bob befriends this player on the server and Refresh is pressed does his row end in
			// +.
			list.usernameField.text = "bob";
			Click(list.transform.Find("Panel/AddFriend").gameObject);
			Accept("sent");
			Assert.Equal("carol?,dave?,bob-", Rows(list));
			Assert.Equal("", list.usernameField.text);
			HydraServer.Befriend("bob", me);
			Click(list.transform.Find("Panel/Refresh").gameObject);
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "carol?,dave?,bob+"));

			// Accepting carol moves her to the end with a +. Declining dave removes his row, and
			// once both are answered the FriendRequests preference is empty.
			Click(Row(list, "carol").yesButton);
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "dave?,bob+,carol+"));
			Click(Row(list, "dave").noButton);
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "bob+,carol+"));
			Assert.Equal("", PlayerPrefs.GetString("FriendRequests"));

			// Removing asks for confirmation in a popup whose message names bob. Afterwards the
			// account no longer counts him as a friend.
			Click(Row(list, "bob").removeButton);
			Accept("bob");
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "carol+"));
			Assert.False(NetworkAccount.Instance.IsFriendAlready("bob"));
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The play popup, as the build screen's play button opens it for a player past the
		/// tutorials whose tower has a core.</summary>
		void OpenPlayPopup()
		{
			GridBuilding.PlayerBuilding.FromString(StarterTower, false);
			Click(root.Find("Play").gameObject);
			// Checked at once, with no frame run after the click.
			Assert.True(root.Find("PlayPopup").gameObject.activeSelf);
		}

		[Fact]
		public void J32_AnOnlineFriendPickedFromTheInviteListGetsAMatch()
		{
			HydraServer.AddPlayer("bob");
			HydraServer.AddPlayer("carol");
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			PlayerPrefs.SetInt("TutorialCraftLoadStepDone", 1);
			OnBuild();
			// Each friendship is made in both directions on the server. Carol is then set offline,
			// so the invite list should read bob+,carol-.
			foreach (string name in new[] { "bob", "carol" })
			{
				HydraServer.Befriend(name, me);
				HydraServer.Befriend(me, name);
			}
			HydraServer.SetOnline("carol", false);
			OpenPlayPopup();

			Click(root.Find("PlayPopup/PlayFriend").gameObject);
			FriendsListController list = root.Find("InviteFriends").GetComponent<FriendsListController>();
			Assert.True(EngineHost.RunUntil(() => Rows(list) == "bob+,carol-"));
			// Picking offline carol creates no custom match, even after a second of engine time.
			Click(Row(list, "carol").gameObject);
			EngineHost.RunSeconds(1);
			Assert.Null(NetworkAccount.Instance.customMatch);

			// Picking online bob shows the loading window at once. It then loads Play with a
			// custom match of the two-player-friend template.
			Click(Row(list, "bob").gameObject);
			Assert.True(BBPopUpManager.Instance.controller.loadingWindow.activeSelf);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Play"));
			Assert.Equal("two-player-friend", NetworkAccount.Instance.customMatch.Template.Slug);

			// Bob joins the match and the Photon room that its data names, and pings.
			string id = NetworkAccount.Instance.customMatch.Id;
			HydraServer.JoinMatch("bob", id);
			Assert.True(EngineHost.RunUntil(() => PhotonNetwork.inRoom));
			// The room the game joined must be the one named by the match's data.room value. Bob
			// is then added to that room and sends a ping as his first relayed message, order 0.
			Assert.Equal(PhotonNetwork.room.name, HydraServer.MatchValue(id, "data.room"));
			PhotonServer.RaiseEvent(PhotonServer.AddPlayer("bob"), 0, Relayed("bob", new PingMessage(EEventType.PING, "bob"), 0));
			Assert.True(EngineHost.RunUntil(() => NetworkMatch.GetNetworkMatch().matchStarted, 20));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFriendsInviteLeavesOnlyTheFriendButtonAndItStartsThatMatch()
		{
			HydraServer.AddPlayer("bob");
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			PlayerPrefs.SetInt("TutorialCraftLoadStepDone", 1);
			OnBuild();
			string id = HydraServer.Invite("bob", "two-player-friend");
			// Bob waits in his Photon room, which his match names.
			Room room = PhotonServer.HostRoom("bob", new RoomOptions { maxPlayers = 2 }, null);
			HydraServer.SetMatchValue(id, "data.room", room.name);
			// The invite is made on the server side. The test waits until the account holds it as
			// its custom match before opening the popup.
			Assert.True(EngineHost.RunUntil(() => NetworkAccount.Instance.customMatch != null));
			OpenPlayPopup();
			// With that invite held, the friend button's label ends with bob's name in brackets.
			// The battle and practice buttons have their colliders off, so the friend match is the
			// only one to start.
			Assert.EndsWith(" (bob)", root.Find("PlayPopup/PlayFriend/Label").GetComponent<UILabel>().text);
			Assert.False(root.Find("PlayPopup/Battle").GetComponent<BoxCollider>().enabled || root.Find("PlayPopup/Practice").GetComponent<BoxCollider>().enabled);

			Click(root.Find("PlayPopup/PlayFriend").gameObject);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Play"));
			Assert.Equal(id, NetworkAccount.Instance.customMatch.Id);
			// The match's Play screen joins bob's room and pings; bob answers.
			Assert.True(EngineHost.RunUntil(() => PhotonNetwork.room == room));
			// A ping reply, with order 0 as bob's first relayed message.
			PhotonServer.RaiseEvent(room.Players[0], 0, Relayed("bob", new PingMessage(EEventType.PING_REPLY, "bob"), 0));
			Assert.True(EngineHost.RunUntil(() => NetworkMatch.GetNetworkMatch().matchStarted, 20));
			Assert.Empty(EngineHost.Exceptions);
		}
		// ---- J26 ----

		static string Board(LeaderboardUIController ui)
		{
			// Each entry becomes rank, name, score and the last character of its background sprite
			// name, or ? when the sprite name is null. Entries are joined with commas, so an empty
			// board gives the empty string.
			return string.Join(",", ui.GetComponentsInChildren<LeaderboardEntryController>().Select(e =>
				e.rankLabel.text + " " + e.nameLabel.text + " " + e.scoreLabel.text + " " + (e.bg.spriteName ?? "?").Substring((e.bg.spriteName ?? "?").Length - 1)));
		}

		/// <summary>The menu's leaderboard button, as the build screen holds the window's root.</summary>
		LeaderboardUIController OpenBoard()
		{
			OpenMenu();
			MenuButton("Leaderboard");
			LeaderboardUIController ui = null;
			// Waits until the controller exists under the root and has at least one entry, then
			// runs one more frame.
			Assert.True(EngineHost.RunUntil(() => (ui = root.GetComponentInChildren<LeaderboardUIController>()) != null && Board(ui).Length > 0));
			EngineHost.RunFrames(1);
			return ui;
		}

		[Fact]
		public void J26_TheLeaderboardRanksThePlayersAndMarksThePlayer()
		{
			HydraServer.AddPlayer("bob");
			HydraServer.AddPlayer("carol");
			OnBuild();
			HydraServer.SetValue(me, "stats.wins", 5);
			HydraServer.SetValue("bob", "stats.wins", 3);
			// Carol's 0 wins show as an empty score, which gives the double space in "3 carol  B".
			HydraServer.SetValue("carol", "stats.wins", 0);
			// Only this player and bob are friends, which is why the friends board lists just
			// those two.
			HydraServer.Befriend(me, "bob");

			LeaderboardUIController ui = OpenBoard();
			Assert.Equal("1 " + me + " 5 B,2 bob 3 A,3 carol  B", Board(ui));
			// The first entry, the player's own, has its name coloured magenta.
			Assert.Equal(Color.magenta, ui.GetComponentInChildren<LeaderboardEntryController>().nameLabel.color);
			Assert.Equal(me, ui.playerNameLabel.text);
			Assert.Equal("Recruit", ui.playerTitleLabel.text);
			Assert.False(ui.noRankLabel.gameObject.activeSelf);

			Click(ui.friendsButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => Board(ui) == "1 " + me + " 5 B,2 bob 3 A"));

			// The achievement-points board and its weekly one rank the points the game writes.
			NetworkAccount.Instance.ChangeAchievementPoints(40);
			// The player's points are set through the account and bob's on the server. Both boards
			// then rank the stored points.
			HydraServer.SetValue("bob", "data.inventory.AchievementPoints", 60);
			EngineHost.RunFrames(1);
			Click(ui.transform.Find("AP").gameObject);
			Assert.True(EngineHost.RunUntil(() => Board(ui) == "1 bob 60 B,2 " + me + " 40 A"));
			EngineHost.RunFrames(1);
			NetworkAccount.Instance.ChangeAchievementPoints(90);
			// After the player's points change to 90, the weekly board puts the player above bob's
			// 60.
			Click(ui.thisWeekButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => Board(ui) == "1 " + me + " 90 B,2 bob 60 A"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ABoardWithoutThePlayerKeepsTheNoRankLabelAndStaysUsable()
		{
			HydraServer.AddPlayer("bob");
			OnBuild();
			HydraServer.SetValue("bob", "stats.wins", 3);
			LeaderboardUIController ui = OpenBoard();
			Assert.Equal("1 bob 3 B", Board(ui));

			// The player has no wins, so the player-centred board comes back empty. After a second
			// the no-rank label shows, and the global board still loads bob.
			Click(ui.youButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => Board(ui) == ""));
			EngineHost.RunSeconds(1);
			Assert.True(ui.noRankLabel.gameObject.activeSelf);

			Click(ui.globalButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => Board(ui) == "1 bob 3 B"));
			Assert.Empty(EngineHost.Exceptions);
		}
		// ---- J28, J29 ----

		[Fact]
		public void J28_ACancelledFacebookLoginChangesNothingAndSharingOpensTwitter()
		{
			PlayerPrefs.SetInt("TutorialPlayStepDone", 1);
			PlayerPrefs.SetInt("TutorialCraftLoadStepDone", 1);
			OnBuild();
			OpenMenu();
			MenuButton("Settings");
			// The settings window is an instance under the root, found by its clone name.
			Click("BuildScreenUIRoot/Settings(Clone)/AccountButton");
			// The login does not go through here. The scene stays Build and the UnlinkFacebook
			// preference stays 0.
			Click(root.GetComponentInChildren<BBFacebookLogin>().loginBtn);
			EngineHost.RunSeconds(3);
			Assert.Equal("Build", Application.loadedLevelName);
			Assert.Equal(0, PlayerPrefs.GetInt("UnlinkFacebook"));

			// Sharing sits with the end of a match, in Play's completion popup.
			OpenPlayPopup();
			Click(root.Find("PlayPopup/Battle").gameObject);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Play"));
			// The completion popup is searched with inactive objects included.
			SocialManager social = GameObject.Find("PlayUIRoot/CompletionPopup").GetComponentInChildren<SocialManager>(true);
			social.FacebookPressed();
			EngineHost.RunSeconds(3);
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.False(BBPopUpManager.Instance.controller.loadingWindow.activeSelf);

			// playerWon is a static that picks the tweet text. It is set before each press, and
			// the last opened URL is then checked.
			SocialManager.playerWon = true;
			social.TwitterPressed();
			Assert.StartsWith("http://twitter.com/intent/tweet?text=I+just+defeated+an+opponent+in+", Application.OpenedUrls.Last());
			Assert.EndsWith("&lang=en", Application.OpenedUrls.Last());
			SocialManager.playerWon = false;
			social.TwitterPressed();
			Assert.StartsWith("http://twitter.com/intent/tweet?text=I+was+just+defeated+by+", Application.OpenedUrls.Last());
			social.EveryplayPressed();
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void J29_HelpOpensTheFaqForThePlayerAndRatingOpensTheStorePage()
		{
			OnBuild();
			OpenMenu();
			// Console output is captured only while the button is pressed and is restored in
			// finally. A failure therefore cannot leave later tests writing into this log.
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try { MenuButton("HelpShift"); }
			finally { Console.SetOut(console); }
			Assert.Contains("[Helpshift] setUserIdentifier " + me, log.ToString());
			Assert.Contains("[Helpshift] showFAQs", log.ToString());

			// The rate popup is built here on the root. Pressing Rate is expected to store 1 under
			// Rate, open a market URL and destroy the popup, which Unity's overloaded == then
			// reports as null.
			RatePopup rate = Add<RatePopup>(root, "RatePopup");
			Click(Button(rate.transform, "Rate", rate, "Rate"));
			Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
			Assert.StartsWith("market://details?id=", Application.OpenedUrls.Last());
			Assert.True(rate == null);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
