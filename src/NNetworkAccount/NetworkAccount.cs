using System;
using System.Collections.Generic;
using System.Globalization;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using NGridBuilding;
using NUtilities;
using UnityEngine;

namespace NNetworkAccount
{
	/// <summary>
	/// The player's account on the Hydra backend: session, crystals, inventory, crafting slots, tower
	/// saves, progress and friends, all kept in the player's profile under "data.inventory.".
	/// Lives on the GameObject "User", which the start scene keeps for the whole run.
	/// </summary>
	public class NetworkAccount : MonoBehaviour
	{
		public static NetworkAccount Instance;

		// Hydra match template slugs
		public string TwoPlayerRegularMatch = "two-player-regular";
		public string TwoPlayerFriendMatch = "two-player-friend";

		public Match customMatch;
		public MatchPlayerNotificationArgs PendingInviteMatch;
		public List<Friend> friends = new List<Friend>();

		public DateTime currentTime;
		public int blockDestoriesCount;

		public int fbLevel = -1;
		public string fbUsername;
		public Texture2D fbProfilePicture;

		public string Username { get; set; }

		const string Inventory = "data.inventory.";
		const string OpenSlot = "DoNothing";
		const int StartingTowerSaveSlots = 2;

		private bool inSession;
		// Values written but not yet answered by the server, so reads see them at once.
		private Dictionary<string, object> written = new Dictionary<string, object>();
		private int updatesUnanswered;
		private Dictionary<PlaceableItems, int> lastItemsTaken;
		private DateTime clockStart;
		private float clockStartTime;

		void Awake()
		{
			Instance = this;
			clockStart = DateTime.Now;
			clockStartTime = Time.realtimeSinceStartup;
			Client.Instance.Match.Invited += OnInvited;
		}

		#region Session
		public void Login(string username, string pass, Action<bool> callback)
		{
			Client.Instance.Login(username, pass, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Login error: " + request.ErrorMessage);
					inSession = false;
					callback(false);
					return;
				}
				StartSession(callback);
			});
		}

		public void LoginRecovery(string email, string code, Action<bool> callback)
		{
			Client.Instance.LoginRecovery(email, code, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Recovery error: " + request.ErrorMessage);
					callback(false);
					return;
				}
				StartSession(callback);
			});
		}

		/// <summary>
		/// Makes the account, logs in to it and gives it the starting crystals.
		/// </summary>
		public void CreateAccount(string username, string pass, Action<bool> callback)
		{
			Client.Instance.Account.Create(username, pass, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Create account error: " + request.ErrorMessage);
					callback(false);
					return;
				}
				Login(username, pass, (bool loggedIn) => {
					if(!loggedIn)
					{
						callback(false);
						return;
					}
					// The starting crystals are the server data's, which is read at login: it may not be read yet.
					GameDataManager data = GameDataManager.Instance();
					Action give = () => Store(new Commands(), Inventory + "Crystals", data != null ? data.startingCrystals : 0, () => callback(true));
					if(data != null)
					{
						data.GetRemoteGamePlayData(give);
					}
					else
					{
						give();
					}
				});
			});
		}

		/// <summary>
		/// Logs in again with the saved credentials, which every password change also saves.
		/// </summary>
		public void ReLogin(Action<bool> callback)
		{
			Login(PlayerPrefs.GetString("SavedUsername"), PlayerPrefs.GetString("SavedPassword"), callback);
		}

		private void StartSession(Action<bool> callback)
		{
			inSession = true;
			Username = Client.Instance.MyAccount.Identity.UserName;
			UpdateUserData(() => callback(true));
		}

		public bool InCurrentSession()
		{
			return inSession && Client.Instance.MyAccount != null;
		}

		/// <summary>
		/// Reloads the profile from the server and notes the server time.
		/// </summary>
		public void UpdateUserData(Action callback)
		{
			if(Client.Instance.MyProfile == null)
			{
				return;
			}
			Client.Instance.MyProfile.Load((Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Profile load error: " + request.ErrorMessage);
				}
				currentTime = GetServerTime();
				if(callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// When the profile names another device, that device has the account now: this one goes
		/// back to the login screen and waits there (recovery mode) instead of logging in again.
		/// </summary>
		public void MultiDeviceCheck(string deviceId)
		{
			if(deviceId == GameDataManager.Instance().GetUniqueID())
			{
				return;
			}
			Debug.LogError("Account in use on another device");
			inSession = false;
			PlayerPrefs.SetString("RecoveryMode", "true");
			PlayerPrefs.Save();
			Client.Instance.EndSession((Request req) => {
				Client.Instance.Logout();
				NSceneLoader.SceneLoader.Instance.LoadScene("Login");
			});
		}

		/// <summary>
		/// The clock moves with the engine's time from when the account object woke.
		/// </summary>
		public DateTime GetServerTime()
		{
			return clockStart.AddSeconds(Time.realtimeSinceStartup - clockStartTime);
		}

		public float Elo
		{
			get { return GetFloat("matches." + TwoPlayerRegularMatch + ".rank"); }
		}
		#endregion

		#region Profile values
		private string Get(string key)
		{
			object stored;
			if(!written.TryGetValue(key, out stored))
			{
				stored = Client.Instance.MyProfile == null ? null : Client.Instance.MyProfile[key];
			}
			return stored == null ? null : Convert.ToString(stored, CultureInfo.InvariantCulture);
		}

		private int GetInt(string key, int missing = 0)
		{
			return Get(key) == null ? missing : (int)GetFloat(key);
		}

		private float GetFloat(string key)
		{
			float value;
			float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		private Commands Set(Commands commands, string key, object value)
		{
			written[key] = value;
			return commands.SetValue(key, value);
		}

		// An increment on the server, so that changes made elsewhere add up.
		private Commands Change(Commands commands, string key, int amount)
		{
			written[key] = GetInt(key) + amount;
			return commands.IncrementValue(key, amount);
		}

		private void Store(Commands commands, string key, object value, Action callback)
		{
			Set(commands, key, value);
			Store(commands, callback);
		}

		private void Store(Commands commands, Action callback)
		{
			if(Client.Instance.MyProfile == null)
			{
				Debug.LogError("Not logged in: nothing stored");
				written.Clear();
				if(callback != null)
				{
					callback();
				}
				return;
			}
			updatesUnanswered++;
			Client.Instance.MyProfile.Update(commands, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Profile update error: " + request.ErrorMessage);
				}
				// Once every update is answered the profile holds them all.
				if(--updatesUnanswered == 0)
				{
					written.Clear();
				}
				if(callback != null)
				{
					callback();
				}
			});
		}

		private void Add(string key, int amount, Action callback)
		{
			Store(Change(new Commands(), key, amount), callback);
		}
		#endregion

		#region Crystals and inventory
		public int GetCurrenceyBalance()
		{
			return GetInt(Inventory + "Crystals");
		}

		/// <summary>
		/// A negative amount spends.
		/// </summary>
		public void AddCurrencey(int amount, Action callback = null)
		{
			Add(Inventory + "Crystals", amount, callback);
		}

		public void RecordIAP(string title, int amount)
		{
			Add(Inventory + "Purchases." + title, amount, null);
		}

		public int GetCurrentQtyOfCraftingResource(CraftingResources resource)
		{
			return GetInt(Inventory + "Resources." + resource);
		}

		public void AddCraftingResource(CraftingResources resource, int amount)
		{
			Add(Inventory + "Resources." + resource, amount, null);
		}

		public void AddBlukCraftingResources(Dictionary<CraftingResources, int> resources, Action callback)
		{
			AddBulk("Resources.", resources, callback);
		}

		/// <summary>Changes several inventory counts under one key prefix in one store.</summary>
		private void AddBulk<T>(string prefix, Dictionary<T, int> counts, Action callback)
		{
			Commands commands = new Commands();
			foreach(KeyValuePair<T, int> pair in counts)
			{
				Change(commands, Inventory + prefix + pair.Key, pair.Value);
			}
			Store(commands, callback);
		}

		public void ReduceCraftingResourceBluk(Dictionary<CraftingResources, int> resources, Action callback)
		{
			AddBlukCraftingResources(Negated(resources), callback);
		}

		public int GetCurrentQtyOfPlaceableItem(PlaceableItems item)
		{
			return GetInt(Inventory + "Items." + item);
		}

		public void AddPlaceableItemBluk(Dictionary<PlaceableItems, int> items, Action callback)
		{
			AddBulk("Items.", items, callback);
		}

		/// <summary>
		/// The items are remembered so that a cancelled match can give them back.
		/// </summary>
		public void ReducePlaceableItemBluk(Dictionary<PlaceableItems, int> items, Action callback)
		{
			lastItemsTaken = new Dictionary<PlaceableItems, int>(items);
			AddPlaceableItemBluk(Negated(items), callback);
		}

		public void RestoreTowerCraftedItems()
		{
			if(lastItemsTaken != null)
			{
				AddPlaceableItemBluk(lastItemsTaken, null);
				lastItemsTaken = null;
			}
		}

		private static Dictionary<T, int> Negated<T>(Dictionary<T, int> amounts)
		{
			Dictionary<T, int> negated = new Dictionary<T, int>();
			foreach(KeyValuePair<T, int> pair in amounts)
			{
				negated[pair.Key] = -pair.Value;
			}
			return negated;
		}
		#endregion

		#region Crafting
		public List<CraftingSlotModel> GetCurrentCraftingSlots()
		{
			List<CraftingSlotModel> slots = new List<CraftingSlotModel>();
			int count = GetInt(Inventory + "CraftingSlots");
			for(int i = 0; i < count; i++)
			{
				string slot = Inventory + "CraftingSlot" + i;
				slots.Add(CraftingSlotModel.CreateNewItem("CraftingSlot" + i, Get(slot + ".Item"), Get(slot + ".Time")));
			}
			return slots;
		}

		public int CheckForOpenCraftingSlots()
		{
			int open = 0;
			foreach(CraftingSlotModel slot in GetCurrentCraftingSlots())
			{
				if(slot.itemInSlot == PlaceableItems.DoNothing)
				{
					open++;
				}
			}
			return open;
		}

		public void AddCraftingSlot(Action callback)
		{
			int count = GetInt(Inventory + "CraftingSlots");
			Commands commands = new Commands();
			SetSlot(commands, "CraftingSlot" + count, OpenSlot, DateTime.MinValue);
			Store(commands, Inventory + "CraftingSlots", count + 1, callback);
		}

		private void SetSlot(Commands commands, string slotName, string item, DateTime finish)
		{
			Set(commands, Inventory + slotName + ".Item", item);
			Set(commands, Inventory + slotName + ".Time", finish.ToString("o", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Takes the resources the server data asks for and puts the item in the first open slot,
		/// finishing after its crafting duration (minutes).
		/// </summary>
		public void CraftItem(PlaceableItems item, Action callback)
		{
			ItemModel model = GameDataManager.Instance().placeableItemsDictionary[item];
			CraftingSlotModel open = GetCurrentCraftingSlots().Find(s => s.itemInSlot == PlaceableItems.DoNothing);
			foreach(KeyValuePair<CraftingResources, int> need in model.craftingRequirements)
			{
				if(GetCurrentQtyOfCraftingResource(need.Key) < need.Value)
				{
					open = null;
				}
			}
			if(open == null)
			{
				Util.Log("Cannot craft {0}: no open slot or not enough resources", item);
				if(callback != null)
				{
					callback();
				}
				return;
			}
			Commands commands = new Commands();
			foreach(KeyValuePair<CraftingResources, int> need in model.craftingRequirements)
			{
				Change(commands, Inventory + "Resources." + need.Key, -need.Value);
			}
			SetSlot(commands, open.slotName, item.ToString(), GetServerTime().AddMinutes(model.craftingDuration));
			Store(commands, callback);
		}

		/// <summary>
		/// Moves every finished item into the inventory (the recipe's quantity) and opens its slot;
		/// when forced, the given slot's item too, finished or not.
		/// </summary>
		public void ProccessCraftingSlots(CraftingSlotModel slotModel, Action callback, bool force)
		{
			DateTime now = GetServerTime();
			Commands commands = new Commands();
			foreach(CraftingSlotModel slot in GetCurrentCraftingSlots())
			{
				bool forced = force && slotModel != null && slot.slotName == slotModel.slotName;
				if(slot.itemInSlot == PlaceableItems.DoNothing || (slot.completionTime > now && !forced))
				{
					continue;
				}
				int made = GameDataManager.Instance().placeableItemsDictionary[slot.itemInSlot].craftingQuantity;
				Change(commands, Inventory + "Items." + slot.itemInSlot, Math.Max(made, 1));
				SetSlot(commands, slot.slotName, OpenSlot, DateTime.MinValue);
				CountCrafted(slot.itemInSlot, Math.Max(made, 1));
			}
			Store(commands, callback);
		}

		/// <summary>
		/// Collected items count toward the crafting trophies, and the first of each type toward
		/// CraftEachTrophy (PlayerPrefs "CraftGottenTrophy" lists the types, as "LootGottenTrophy"
		/// lists the loot's).
		/// </summary>
		private static void CountCrafted(PlaceableItems item, int count)
		{
			TrophyManager.UpdateProgress(TrophyManager.TrophyType.ItemsCrafted, count);
			string crafted = PlayerPrefs.GetString("CraftGottenTrophy");
			if(Array.IndexOf(crafted.Split(','), item.ToString()) < 0)
			{
				PlayerPrefs.SetString("CraftGottenTrophy", crafted + item + ",");
				TrophyManager.UpdateProgress(TrophyManager.TrophyType.Other, 1, "CraftEachTrophy");
			}
		}
		#endregion

		#region Towers
		/// <summary>
		/// Slot 0 is the autosave.
		/// </summary>
		public void SaveTower(GridBuilding building, int slot, Action callback = null)
		{
			if(building == null)
			{
				if(callback != null)
				{
					callback();
				}
				return;
			}
			Store(new Commands(), Inventory + "Tower" + slot, building.ToString(), callback);
		}

		public int GetNumTowerSaveSlots()
		{
			return GetInt(Inventory + "TowerSaveSlots", StartingTowerSaveSlots);
		}

		public List<string> GetCurrentTowerSaveSlots(int count)
		{
			List<string> towers = new List<string>();
			for(int i = 0; i < count; i++)
			{
				towers.Add(Get(Inventory + "Tower" + i) ?? string.Empty);
			}
			return towers;
		}

		public void AddTowerSaveSlot(Action callback)
		{
			Store(new Commands(), Inventory + "TowerSaveSlots", GetNumTowerSaveSlots() + 1, callback);
		}
		#endregion

		#region Progress
		public void ChangeRank(int experience, Action callback = null)
		{
			Store(new Commands(), Inventory + "PlayerRank", experience, callback);
		}

		public void ChangeTitle(string title, Action callback)
		{
			Store(new Commands(), Inventory + "PlayerTitle", title, callback);
		}

		public void ChangeAchievementPoints(int points)
		{
			Store(new Commands(), Inventory + "AchievementPoints", points, null);
		}

		public void UpdateAchievement(string name, int byAmount)
		{
			Add(Inventory + "Achievements." + name, byAmount, null);
		}

		public void UpdateSpinTime(string time, Action callback)
		{
			Store(new Commands(), Inventory + "SpinTime", time, callback);
		}

		public void AddLostBlocks(int count)
		{
			Add(Inventory + "LostBlocks", count, null);
		}

		public void AddDestroyedBlocks(int count)
		{
			Add(Inventory + "DestroyedBlocks", count, null);
		}
		#endregion

		#region Friends and matches
		public bool IsFriendAlready(string username)
		{
			return friends.Exists(f => f.Identity.UserName == username);
		}

		/// <summary>
		/// Loads the friends, then the players who have added this one: those not added back are
		/// friend requests (PlayerPrefs "FriendRequests", which the friends list shows).
		/// </summary>
		public void RefreshFriendsList(Action callback)
		{
			Client.Instance.Friends.All((List<Friend> list, Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Friends error: " + request.ErrorMessage);
				}
				else
				{
					friends = list;
				}
				Client.Instance.Friends.Followers((List<Friend> followers, Request followersRequest) => {
					if(followersRequest.HasError())
					{
						Debug.LogError("Friend requests error: " + followersRequest.ErrorMessage);
					}
					else
					{
						NoteFriendRequests(followers);
					}
					if(callback != null)
					{
						callback();
					}
				});
			});
		}

		/// <summary>
		/// Each player who adds this one is seen once (PlayerPrefs "FriendRequestsSeen", by id): a
		/// request answered No, or a friend removed, does not come back.
		/// </summary>
		private void NoteFriendRequests(List<Friend> followers)
		{
			string requests = PlayerPrefs.GetString("FriendRequests");
			List<string> seen = new List<string>(PlayerPrefs.GetString("FriendRequestsSeen").Split(','));
			foreach(Friend follower in followers)
			{
				if(seen.Contains(follower.Id))
				{
					continue;
				}
				seen.Add(follower.Id);
				if(!IsFriendAlready(follower.Identity.UserName))
				{
					requests += follower.Identity.UserName + ",";
				}
			}
			PlayerPrefs.SetString("FriendRequests", requests);
			PlayerPrefs.SetString("FriendRequestsSeen", string.Join(",", seen));
			PlayerPrefs.Save();
		}

		public void AddFriend(string username, Action callback)
		{
			Client.Instance.Friends.Add(username, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Add friend error: " + request.ErrorMessage);
				}
				RefreshFriendsList(callback);
			});
		}

		public void RemoveFriend(string username, Action callback)
		{
			Client.Instance.Friends.Remove(username, (Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Remove friend error: " + request.ErrorMessage);
				}
				RefreshFriendsList(callback);
			});
		}

		/// <summary>
		/// Makes a friend match with the user on the backend; it is played from customMatch, in a
		/// Photon room of this side's whose name the match keeps in its data ("room") for the
		/// invited side to join.
		/// </summary>
		public void StartMatchWithUser(string username, Action onFail, Action onCreated)
		{
			lastItemsTaken = null;
			Client.Instance.Match.CreateNew(TwoPlayerFriendMatch, Match.Access.Private, (Match match, Request request) => {
				if(request.HasError())
				{
					Debug.LogError("Friend match error: " + request.ErrorMessage);
					onFail();
					return;
				}
				Client.Instance.Match.Invite(match, username, (Request invite) => {
					if(invite.HasError())
					{
						Debug.LogError("Friend match invite error: " + invite.ErrorMessage);
						onFail();
						return;
					}
					customMatch = match;
					string room = PunsNetworkManager.Instance().CreateNewRoom();
					if(room == null)
					{
						Debug.LogError("Friend match: not in the Photon lobby");
						customMatch = null;
						onFail();
						return;
					}
					match.Update(new Commands().SetValue("data.room", room), (Request update) => {
						if(update.HasError())
						{
							Debug.LogError("Friend match room error: " + update.ErrorMessage);
							onFail();
							return;
						}
						onCreated();
					});
				});
			});
		}

		/// <summary>
		/// A friend's invite: the match waits in customMatch until the player starts it.
		/// </summary>
		private bool OnInvited(MatchPlayerNotificationArgs args)
		{
			PendingInviteMatch = args;
			customMatch = args.Match;
			return true;
		}
		#endregion

		#region Facebook
		public bool IsFacebookLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		/// <summary>
		/// Calls back only once the player is logged in to Facebook; a cancelled login changes nothing.
		/// </summary>
		public void FBlogin(Action callback)
		{
			FB.Login("email", (FBResult result) => {
				if(!FB.IsLoggedIn)
				{
					Util.Log("Facebook login: {0}", result.Error);
					return;
				}
				callback();
			});
		}
		#endregion
	}
}
