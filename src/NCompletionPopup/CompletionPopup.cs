/*
 * Ends a match. It watches block losses on both towers and global core-destroyed events to decide
 * victory or defeat, then runs a delayed coroutine that stops play, grants loot, XP, rank,
 * trophies and rating, and shows the matching banner and popup. Listen and StopListening register
 * and remove every handler with the same delegates. OnPlayerBuilding moves the player-tower hook
 * when the building changes. The fields isEnding, isShowing and coreDestructionConfirmation are
 * shared by the handlers to keep the ending from running more than once. Finish clears match state
 * and loads the "Build" scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorraRel;
using GooglePlayGames;
using NEventSystem;
using NGridBlocks;
using NGridBuilding;
using NListeningComponent;
using NNetworkAccount;
using NNetworkMatch;
using NPlayScreen;
using NSceneLoader;
using NTimeline;
using NUtilities;

namespace NCompletionPopup {
    /// <summary>
    /// Derives from ListeningComponent and supplies its Listen and StopListening overrides; the
    /// static isVisible and flawlessGood flags can be read or set by other code without an
    /// instance.
    /// </summary>
    public class CompletionPopup : ListeningComponent {
        [SerializeField] GameObject completionBackground; // Object that are responsible for showing dark background for popup.
        [SerializeField] GameObject completionScreen; // Object that are responsible for showing popup.
        [SerializeField] GameObject victoryBanner; // Object that are responsible for showing victory banner.
        [SerializeField] GameObject defeatBanner; // Object that are responsible for showing defeat banner.
        /// <summary>
        /// Show activates one of these two popups and deactivates the other, in the same way as the
        /// banners.
        /// </summary>
        [SerializeField] GameObject victoryPopup;
        [SerializeField] GameObject defeatPopup;
        [SerializeField] UILabel opponentNameLabel; // Label that display name of opponent player.
        [SerializeField] GameObject playerTower; // Reference to player gameobject.
        [SerializeField] GameObject opponentTower; // Reference to opponent gameobject.
        /// <summary>
        /// Seconds both popup coroutines wait; the victory path stops the timeline before this
        /// wait, while the defeat path only sets isShowing first.
        /// </summary>
        [SerializeField] float startDelay;
        [SerializeField] UILabel ratingPointLabel; // Label that display rate point received (or lost) by net result of battle.
        [SerializeField] UILabel ratingPointValue ; // Label that display rating value at the end of battle.
        /// <summary>
        /// Indexed by CraftingResourceToInt, so element i must be the label for the resource whose
        /// enum value is i + 1.
        /// </summary>
        [SerializeField] UILabel[] resourcesCollected;
        [SerializeField] GameObject crystalLotteryArt;
        [SerializeField] float crystalLotteryArtY;
        /// <summary>
        /// Shown or hidden in OnCoreDestroyed depending on whether the "Everyplay" pref equals 1.
        /// </summary>
        public GameObject evButton;
        /// <summary>
        /// Set only from remote ping messages and copied to opponentNameLabel in Show.
        /// </summary>
        string opponentName;
        /// <summary>
        /// One-way latch set by either end check; once true, later block losses no longer test the
        /// towers.
        /// </summary>
        bool isEnding;
		/// <summary>
		/// Incremented on every CORE_DESTROYED event and never reset here; OnCoreDestroyed uses it
		/// to ignore the first event when more than one player is in the match.
		/// </summary>
		int coreDestructionConfirmation = 0;
		/// <summary>
		/// Set at the start of either popup coroutine, so later core events cannot start a second
		/// one.
		/// </summary>
		bool isShowing;
		/// <summary>
		/// Set true once a popup coroutine gets past its completion-screen check; nothing here sets
		/// it back to false.
		/// </summary>
		public static bool isVisible = false;
        /// <summary>
        /// Read only on victory, where it grants progress toward the trophy named "FlawlessTrophy".
        /// </summary>
        public static bool flawlessGood = true;
		
		
        /// <summary>
        /// Check if player's building is destroyed.
        /// </summary>
        bool IsBuildingDefeated(GridBuilding building) {
            // A missing building counts as not defeated, so a null tower never ends the game.
            if (building) {
                List<GridBlock> activeWeapons = building.GetActiveBlocksByCategory(EBlockCategory.WEAPON);
                List<GridBlock> activeCores = building.GetActiveBlocksByType(EBlockType.CORE);

                // A tower is beaten when it has no active weapon or no active core; for example,
                // three cores with zero weapons still counts as defeated.
                if (activeWeapons == null || activeWeapons.Count == 0 || activeCores == null || activeCores.Count == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check whether player lost or not.
        /// </summary>
        void CheckPlayerEndGame(object sender, EventMessage message) {
            if (isEnding) {
                return;
            }

            // Setting isEnding before starting the routine keeps the next destroyed block from
            // starting it again.
            if (IsBuildingDefeated(playerTower.GetComponent<GridBuilding>())) {
                isEnding = true;
                StartCoroutine("Defeat");    
            }
        }
        
        /// <summary>
        /// Check whether player won or not.
        /// </summary>
        void CheckOpponentEndGame(object sender, EventMessage message) {
            if (isEnding) {
                return;
            }

            if (IsBuildingDefeated(opponentTower.GetComponent<GridBuilding>())) {
                isEnding = true;
                StartCoroutine("Victory");
            }
        }

        void StoreGame() {
        	Debug.LogError("Not Storing data, Disabling");
        }
        
        #region Loot
        /// <summary>
        /// Adds amount to the running total for drop. Each call also reports amount as
        /// ResourcesLooted trophy progress and records the resource in the loot pref. For example,
        /// calls with 3 and then 5 of one resource leave 8 in loot and report 3 and then 5.
        /// </summary>
        void AddToLoot(CraftingResources drop, ref Dictionary<CraftingResources, int> loot, int amount) {
            if (loot.ContainsKey(drop)) {
                loot[drop] += amount;
            } 
            else {
                loot[drop] = amount;
            }

            TrophyManager.UpdateProgress(TrophyManager.TrophyType.ResourcesLooted, amount);
            UpdateLootPref(drop);
            Util.LogDebug(ELogTag.COMPLETION_POPUP, "Adding {0} {1} to loot", amount, drop);
        }

        void UpdateLootPref(CraftingResources drop)
        {
            // The pref holds a comma-separated list of resource names already looted, such as
            // "A,B,"; when the key is unset, GetString returns an empty string.
            string resoures = PlayerPrefs.GetString("LootGottenTrophy");
            // RemoveEmptyEntries drops the empty piece after the trailing comma, so "A,B," splits
            // into two names.
            string[] latestloots = resoures.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries);
            bool isFound = false;
            foreach (string eachLoot in latestloots)
            {
                if(eachLoot== drop.ToString())
                {
                    isFound=true;
                    break;
                }
            }
            // Only the first time a resource is looted is it appended with a trailing comma and
            // one unit of "LootEachTrophy" progress granted.
            if(!isFound)
            {
                resoures+=string.Empty+drop.ToString()+",";
                PlayerPrefs.SetString("LootGottenTrophy",resoures);
                TrophyManager.UpdateProgress(TrophyManager.TrophyType.Other,1,"LootEachTrophy");
            }
        }
        /// <summary>
        /// Builds the loot from blocks destroyed on the enemy building, credits it to the account,
        /// fills the resource labels, turns crystals into lottery currency and logs an analytics
        /// event. The isLoss flag changes how the core is counted and which random amount applies.
        /// </summary>
        void CollectLoot(bool isLoss=false) {
            // local game does not have loot
            if(NetworkMatch.GetNetworkMatch().IsFriendMatch()) {
                return;                
            }
            Dictionary<CraftingResources, int> loot = new Dictionary<CraftingResources, int>();
            
            // Calculate the total drop weight.
            float totalDropWeight = 0f;
            // The sum of all drop chances is the range for the weighted roll below; if every
            // chance is zero, the roll is 0, no bucket matches and the pick stays NONE.
            foreach (var pair in GameDataManager.Instance().craftingResourcesDictionary) {
                totalDropWeight += pair.Value.dropChance;
            }
            
            // Every block type is checked against the enemy building, on a loss as well as a win.
            foreach (EBlockType type in Enum.GetValues(typeof(EBlockType))) {
                int numBlocksDestroyed = GridBuilding.EnemyBuilding.GetDestroyedBlocksByType(type).Count;
                if (numBlocksDestroyed == 0) {
                    // On a loss, a core with zero destroyed is treated as one, so the losing
                    // player still receives one core's drops, with random rolls using
                    // lossRandomDropAmount.
                    if (isLoss && type == EBlockType.CORE) {
                        numBlocksDestroyed = 1; // the core is the last one we have to do this for
                    }
                    else {
                        continue;
                    }
                }
                
                Util.LogDebug(ELogTag.COMPLETION_POPUP, "Destroyed {0} {1}", numBlocksDestroyed, type);
                // The dictionary indexer throws KeyNotFoundException if the block type's item has
                // no entry in placeableItemsDictionary.
                foreach (KeyValuePair<CraftingResources, int> drop in GameDataManager.Instance().placeableItemsDictionary[GameDataManager.BlockTypeToPlaceableItems(type)].lootDrops) {
                    Util.Log("dropped item: {0}", drop.Key.ToString());
                    // For the random entry, the value is the number of rolls per destroyed block;
                    // a value of 2 with 3 blocks destroyed gives 6 rolls.
                    if (drop.Key == CraftingResources.random) {
                        int amountToDrop = drop.Value;
                        // Loop through for each destroyed block
                        for (int j = 0; j < numBlocksDestroyed; j++) {
                           
                            // Loop through the number of times we have to drop the random resource.
                            for (int i = 0; i < amountToDrop; i++) {
                                // Determine which resource we will get from the random drop
                                float dropResourceNumber = UnityEngine.Random.RandomRange(0f, totalDropWeight);
                                Util.Log("Resource number {0} out of a total weight of {1}", dropResourceNumber, totalDropWeight);
                                // Cumulative weighted pick in dictionary enumeration order. With
                                // weights 1 and 3 (total 4), a roll of 2.5 fails the first bucket
                                // (2.5 < 1 is false) and matches the second (2.5 < 4).
                                float iterWeight = 0;
                                CraftingResources dropResource = CraftingResources.NONE;
                                foreach (var pair in GameDataManager.Instance().craftingResourcesDictionary) {
                                    iterWeight += pair.Value.dropChance;
                                    Util.Log("resource {0} drop chance: {1}", pair.Key, pair.Value.dropChance);
                                    
                                    if (dropResourceNumber < iterWeight) {
                                        dropResource = pair.Key;
                                        Util.Log("Resource {0} chosen as a random drop", dropResource.ToString());
                                        break;
                                    }
                                }
                                
                                // If the resource is a crystal, it is a lottery ticket and only count for 1.
                                if (dropResource == CraftingResources.SmallCrystals || dropResource == CraftingResources.LargeCrystals) {
                                    AddToLoot(dropResource, ref loot, 1);
                                }
                                else if (isLoss && type == EBlockType.CORE) {
                                    AddToLoot(dropResource, ref loot, GameDataManager.Instance().lossRandomDropAmount);
                                }
                                else {
                                    AddToLoot(dropResource, ref loot, GameDataManager.Instance().winRandomDropAmount);
                                }
                                
                                Util.Log("Random drop: {0}", dropResource.ToString());
                            }
                        }
                    }
                    else {
                        // Fixed drops scale with the count; 2 per block with 4 blocks destroyed
                        // adds 8.
                        AddToLoot(drop.Key, ref loot, drop.Value * numBlocksDestroyed);
                    }
                }
            }
            
            // store the drops and update the UI
            Dictionary<string, string> lootCollected = new Dictionary<string, string>();
            int lotteryTicketCount = 0;
            // The keys come from the loot dictionary, so each resource appears once and the Add
            // calls below cannot hit a duplicate key.
            foreach (KeyValuePair<CraftingResources, int> drop in loot) {
                Util.LogDebug(ELogTag.COMPLETION_POPUP, "Collecting {0} {1}", drop.Value, drop.Key);
                // Crystals are credited to the account in their raw amount as well as being
                // converted to tickets below.
                NetworkAccount.Instance.AddCraftingResource(drop.Key, drop.Value);
                int ResourceId = CraftingResourceToInt(drop.Key);
                Util.Log("resourceId: {0} loot: {1}", ResourceId, drop.Key.ToString());
                
                if (drop.Key == CraftingResources.SmallCrystals) {
                    Util.Log("Small crystal loot");
                    // For example, a smallCrystalLotteryValue of 5 with 3 small crystals adds 15
                    // tickets.
                    lotteryTicketCount += GameDataManager.Instance().smallCrystalLotteryValue*drop.Value;
                }
                else if (drop.Key == CraftingResources.LargeCrystals) {
                    Util.Log("Large crystal loot");
                    lotteryTicketCount += GameDataManager.Instance().largeCrystalLotteryValue*drop.Value;
                }
                else {
                    // The array index throws IndexOutOfRangeException if a resource's enum value
                    // exceeds the number of labels.
                    UILabel resourceLabel = resourcesCollected[ResourceId];
                    resourceLabel.text = drop.Value.ToString();
                    lootCollected.Add(drop.Key.ToString(), drop.Value.ToString());
                }
            }
            
            // The tickets are added to the account as currency and reported through a localized
            // message with <WIN_AMOUNT> replaced by the count.
            if (lotteryTicketCount > 0) {
                string CrystalsMessage = LocalizationController.Instance().LocalizedString("LOC_KEY_Reward_Crystals2");
                
                CrystalsMessage = CrystalsMessage.Replace("<WIN_AMOUNT>", lotteryTicketCount.ToString());
                
                BBPopUpManager.Instance.ShowMessage(CrystalsMessage, NoAction, null, false, crystalLotteryArt != null);
                NetworkAccount.Instance.AddCurrencey(lotteryTicketCount);
            }
          
            if(AgoraGames.Hydra.Client.Instance!=null){
	            lootCollected.Add("Player", AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName);
	        }
            
            // The analytics event name tells wins and losses apart, and the payload is the same
            // resource-to-amount map.
            if(isLoss){
            	FlurryAnalytics.Instance().LogEvent("Online_Match_Ended_Loot-Loss", lootCollected);
            }else{
            	FlurryAnalytics.Instance().LogEvent("Online_Match_Ended_Loot", lootCollected);
            }
        }
        
        int CraftingResourceToInt(CraftingResources resource) {
            // Subtracts one from the enum value to get the label index; for example, value 3 maps
            // to label 2.
            return (int)resource - 1;
        }
        #endregion
          

        void OnCoreDestroyed(object sender, EventMessage message) {
            

			// A core event during matchmaking restarts matchmaking and skips all end-of-match
			// handling.
			if(NetworkMatch.inMatchmaking){
				Debug.LogError("Ghost Match - Restarting");
				NetworkMatch.GetNetworkMatch().RestartMatchMaking();
				return;
			}

			// The counter rises before the check. With more than one player, the first event is
			// ignored and the second and later ones continue. With a single player, the first
			// event continues, because 1 < 1 is false.
			coreDestructionConfirmation += 1;
			if(coreDestructionConfirmation < 2){
				if(NetworkMatch.GetNetworkMatch().GetNumPlayers() > 1 || coreDestructionConfirmation < 1){
					return;
				}
			}
			
			
            CoreDestroyedMessage coreMessage = (CoreDestroyedMessage)message;
            // The result depends on both flags: a remote message saying the sender lost, or a
            // local message saying this side won, both mean the local player won.
            bool isVictory = (coreMessage.Remote && ! coreMessage.IsVictory) || (!coreMessage.Remote && coreMessage.IsVictory);
            if(PlayerPrefs.GetInt("Everyplay",0)==1)
            {
                evButton.SetActive(true);
            }else
            {
                evButton.SetActive(false);
            }
			// Later core events still run the counter and evButton code above, but isShowing stops
			// them from starting another popup coroutine.
			if(!isShowing){
				if (isVictory) {
					StartCoroutine("WaitVictoryPopup");
				}
				else {
					StartCoroutine("WaitDefeatPopup");
				}
			}
        }

        /// <summary>
        /// Sets isShowing immediately. The whole body is skipped if the completion screen is
        /// already active.
        /// </summary>
        IEnumerator WaitVictoryPopup() { 
        	isShowing=true;
			if(!completionScreen.activeSelf){
				isVisible = true;
				// The timeline stops before the delay, so gameplay is frozen while the popup
				// waits.
				Timeline.Instance.Running = false;
				yield return new WaitForSeconds(startDelay);

				MusicManager.Instance.StopAudio();
                MusicManager.Instance.playMusic(MusicManager.Themes.VICTORY, false, 0);

				PlayScreen.Instance.EndGame(true);
				CollectLoot(false);
				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){

				}else{
					// rankBefore and rankAfter are read on either side of the PlayerExperience
					// write. A positive difference is reported as ProfileLevel progress; for
					// example, going from 4 to 6 adds 2.
					LevelManager.AddXP(GameDataManager.Instance().winXPBonus);
					int rankBefore = LevelManager.GetLevelValue(0);
					PlayerPrefs.SetInt("PlayerExperience", PlayerPrefs.GetInt("PlayerExperience", 0) + LevelManager.ExpEarnedThisGame);
					int rankAfter = LevelManager.GetLevelValue(0);

					if(rankBefore < rankAfter) {
						TrophyManager.UpdateProgress(TrophyManager.TrophyType.ProfileLevel, rankAfter-rankBefore);
						LevelManager.RankedUp(rankAfter);
					}

					NetworkAccount.Instance.ChangeRank(PlayerPrefs.GetInt("PlayerExperience", 0));


				}
				
				GridBuilding building = GridBuilding.PlayerBuilding;
				Dictionary<PlaceableItems, ItemModel> itemData= GameDataManager.Instance ().placeableItemsDictionary;
				Dictionary<PlaceableItems, int> itemsToAdd = new Dictionary<PlaceableItems, int>();
				
				// Get the items that remain for crafting.
				foreach (KeyValuePair<int, GridBlock> idBlockPair in building.Blocks) {
					GridBlock gridBlock = idBlockPair.Value;
					if (!gridBlock.gameObject.activeSelf || gridBlock.GetComponent<Rigidbody2D>() != null) {
						continue;
					}
					
					PlaceableItems itemType = GameDataManager.BlockTypeToPlaceableItems(gridBlock.BlockType);
                    ItemModel item= itemData[itemType];
                    if(item.isCraftable){
                        if (itemsToAdd.ContainsKey(itemType)) {
                            itemsToAdd[itemType]++;
                        } 
                        else {
                            itemsToAdd.Add(itemType, 1);
                        }
                    }
				}
	            
				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){
					Debug.LogError("Friend Match Dont Add items");
				}else{
   					// The bulk add calls UpdateUserData back to push the account data.
   					NetworkAccount.Instance.AddPlaceableItemBluk(itemsToAdd, UpdateUserData);
				}
				
				StoreGame();
				
				
				// Friend matches call UpdateElo directly, which shows "0 XP". Other matches end
				// through the network with UpdateElo as the callback.
				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){
					Debug.LogError("Friend Match Dont Add Elo or other stuff");
					UpdateElo(0,0);
				}else{
					NetworkMatch.GetNetworkMatch().EndMatch(NetworkAccount.Instance.Username, true, UpdateElo);

					if(ratingPointValue != null) {
						// Shows the XP earned this game; in a friend match, UpdateElo overwrites
						// this text with "0 XP".
						ratingPointValue.text = "+" + LevelManager.ExpEarnedThisGame + "XP";
					}

					// trophy data
					if(flawlessGood)
					{
						TrophyManager.UpdateProgress(TrophyManager.TrophyType.Other,1,"FlawlessTrophy");
					}
					TrophyManager.UpdateProgress(TrophyManager.TrophyType.Wins, 1);
					TrophyManager.UpdateProgress(TrophyManager.TrophyType.BlocksDestroyed, NetworkAccount.Instance.blockDestoriesCount);
				}
                
				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){
					
				}else{
					//Update Achievement
					PlayGamesPlatform.Instance.ReportScore(PlayerPrefs.GetInt("WinsTrophy", 0), "YOUR_WINS_LEADERBOARD_ID", null);
					// The Elo value is converted to long for score reporting.
					PlayGamesPlatform.Instance.ReportScore(Convert.ToInt64(NetworkAccount.Instance.Elo), "YOUR_ELO_LEADERBOARD_ID", null);
				}
			
				// Show rankup message
				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){

				}else{
					SocialManager.playerWon=true;
					if(LevelManager.levelUpThisGame) {
						string message = LocalizationController.Instance().LocalizedString("LOC_KEY_RankUp");
						message = message.Replace("<LEVEL_RANK>", LevelManager.GetLevelValue(0).ToString());
						BBPopUpManager.Instance.ShowMessage(message, null, null, false, true, "rankup");
					}
				}


				// Shown last, after all rewards and messages have been queued.
				Show(true);
			}
        }

        /// <summary>
        /// Waits before checking the completion screen, and unlike the victory path it never stops
        /// the timeline.
        /// </summary>
        IEnumerator WaitDefeatPopup() {
        	isShowing=true;
            yield return new WaitForSeconds(startDelay);

            if(!completionScreen.activeSelf){
            	isVisible = true;
				MusicManager.Instance.StopAudio();
                MusicManager.Instance.playMusic(MusicManager.Themes.DEFEAT, false, 0);

				PlayScreen.Instance.EndGame(false);
				// On a loss the core is counted as destroyed; friend matches return inside
				// CollectLoot without any loot.
				CollectLoot(true);
				StoreGame();

				if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){
					UpdateElo(0,0);
				}else{
					// Here EndMatch is called before XP is added, the reverse of the victory path.
					NetworkMatch.GetNetworkMatch().EndMatch(NetworkAccount.Instance.Username, false, UpdateElo);
					LevelManager.AddXP(GameDataManager.Instance().loseXPBonus);
					TrophyManager.UpdateProgress(TrophyManager.TrophyType.BlocksDestroyed, NetworkAccount.Instance.blockDestoriesCount);

					int rankBefore = LevelManager.GetLevelValue(0);
					PlayerPrefs.SetInt("PlayerExperience", PlayerPrefs.GetInt("PlayerExperience", 0) + LevelManager.ExpEarnedThisGame);
					int rankAfter = LevelManager.GetLevelValue(0);

					if(rankBefore < rankAfter) {
						TrophyManager.UpdateProgress(TrophyManager.TrophyType.ProfileLevel, rankAfter-rankBefore);
						LevelManager.RankedUp(rankAfter);
					}
					NetworkAccount.Instance.ChangeRank(PlayerPrefs.GetInt("PlayerExperience", 0));
					// Pushes account data directly, since the defeat path does no bulk item add
					// with a callback.
					NetworkAccount.Instance.UpdateUserData(null);
					SocialManager.playerWon=false;

					if(ratingPointValue != null) {
						ratingPointValue.text = "+" + LevelManager.ExpEarnedThisGame + "XP";
					}
				}
				// Show rankup message
				if(LevelManager.levelUpThisGame) {
					string message = LocalizationController.Instance().LocalizedString("LOC_KEY_RankUp");
					message = message.Replace("<LEVEL_RANK>", LevelManager.GetLevelValue(0).ToString());
					BBPopUpManager.Instance.ShowMessage(message, null, null, false, true, "rankup");
				}

				Show(false);
			}
        }
        /// <summary>
        /// Callback passed to AddPlaceableItemBluk in the victory path.
        /// </summary>
        void UpdateUserData(){
        	NetworkAccount.Instance.UpdateUserData(null);
        }
        
        #region Debug functions
        /// <summary>
        /// Starts a loop that fires a victory core event every five seconds.
        /// </summary>
        void Victory() {
            StartCoroutine(RepeatVictoryMessage());
        }
        
        void Defeat() {
            StartCoroutine(RepeatDefeatMessage());
        }
        
        IEnumerator RepeatVictoryMessage() {
            // Runs until the coroutine is stopped or the object is disabled. Each fire goes
            // through OnCoreDestroyed, so the counter keeps rising, but isShowing prevents a
            // second popup.
            while (true) {
                EventSystem.GlobalFire(this.gameObject, new CoreDestroyedMessage(true));
                yield return new WaitForSeconds(5);
            }
        }
        
        IEnumerator RepeatDefeatMessage() {
            while (true) {
                EventSystem.GlobalFire(this.gameObject, new CoreDestroyedMessage(false));
                yield return new WaitForSeconds(5);
            }
        }
        #endregion
        
        void OnPing(object sender, EventMessage message) {
            // Only the opponent's pings set the name; this client's own pings are ignored.
            if (!message.Remote) {
                return;
            }
        
            PingMessage pingMessage = (PingMessage)message;
            opponentName = pingMessage.Username;
        }
        
        /// <summary>
        /// The old tower is unhooked before being replaced, so no handler is left on the previous
        /// tower and the new one is not hooked twice.
        /// </summary>
        void OnPlayerBuilding(object sender, EventMessage message) {
            StopListeningToTower();
            playerTower = (GameObject)sender;
            ListenToTower();
        }
        
        void OnDestroyPlayerBlock(object sender, EventMessage message) {
            // The lost block is counted before the defeat check, so the final block is included in
            // the tally.
            NetworkAccount.Instance.AddLostBlocks(1);
            CheckPlayerEndGame(sender, message);
        }
        
        void OnDestroyOpponentBlock(object sender, EventMessage message) {
            NetworkAccount.Instance.AddDestroyedBlocks(1);
            CheckOpponentEndGame(sender, message);
        }
        
        /// <summary>
        /// Hooks the player tower's block destruction; StopListeningToTower must pass the same
        /// delegate to remove it.
        /// </summary>
        void ListenToTower() {
            if (playerTower) {
                EventSystem eventSystem = playerTower.GetComponent<EventSystem>();
                if (eventSystem) {
                    eventSystem.Listen(EEventType.POST_DESTROY_BLOCK, OnDestroyPlayerBlock);
                }
            }
        }
        
        void StopListeningToTower() {
            if (playerTower) {
                EventSystem eventSystem = playerTower.GetComponent<EventSystem>();
                if (eventSystem) {
                    eventSystem.StopListening(EEventType.POST_DESTROY_BLOCK, OnDestroyPlayerBlock);
                }
            }
        }
        
        /// <summary>
        /// Shows the rating change when a match ends. Friend matches set ratingPointValue to "0 XP"
        /// and leave ratingPointLabel unchanged.
        /// </summary>
        void UpdateElo(float oldElo, float newElo) {
            
            if(NetworkMatch.GetNetworkMatch().IsFriendMatch()){
                            
            if (ratingPointValue != null) {
                ratingPointValue.text = "0 XP";
            }            	
            	return;
            }
            // Update the UI for elo score.
            // Use 1200 as a buffer for when the player is at 0 elo.
            if (oldElo == 0) {
                oldElo = 1200f;
            }
            
            int oldEloInt = Mathf.RoundToInt(oldElo);
            int newEloInt = Mathf.RoundToInt(newElo);
            
            int delta = newEloInt - oldEloInt;
            
            if (ratingPointLabel != null) {
                // A delta of zero counts as a gain and reads "You gained 0 points".
                if (delta >= 0) {
                    ratingPointLabel.text = string.Format("You gained {0} points", delta);
                }
                else if (delta < 0) {
                    // The negation makes a drop from 1200 to 1190 read "You lost 10 points".
                    ratingPointLabel.text = string.Format("You lost {0} points", -delta); // multiply by -1 to make positive
                }
            }
        }
        
        /// <summary>
        /// Hooks the player tower, the opponent tower and the global events. PING and PING_REPLY
        /// share OnPing, so either kind can supply the opponent name.
        /// </summary>
        protected override void Listen() { 
            ListenToTower();

            // Listen for the post destroy block event of the opponent.
            if (opponentTower) {
                EventSystem eventSystem = opponentTower.GetComponent<EventSystem>();
                if (eventSystem) {
                    eventSystem.Listen(EEventType.POST_DESTROY_BLOCK, OnDestroyOpponentBlock);
                }
            }
            
            EventSystem.GlobalListen(EEventType.PING, OnPing);
            EventSystem.GlobalListen(EEventType.PING_REPLY, OnPing);
            EventSystem.GlobalListen(EEventType.PLAYER_BUILDING_SET, OnPlayerBuilding);    
            EventSystem.GlobalListen(EEventType.CORE_DESTROYED, OnCoreDestroyed);

        }
        
        /// <summary>
        /// Mirrors Listen with the same delegates so that each subscription is removed.
        /// </summary>
        protected override void StopListening() { 
            StopListeningToTower();
            
            // Stop listening for the post destroy block event of the opponent.
            if (opponentTower) {
                EventSystem eventSystem = opponentTower.GetComponent<EventSystem>();
                if (eventSystem) {
                    eventSystem.StopListening(EEventType.POST_DESTROY_BLOCK, OnDestroyOpponentBlock);
                }
            }            
            
            EventSystem.GlobalStopListening(EEventType.PING, OnPing);
            EventSystem.GlobalStopListening(EEventType.PING_REPLY, OnPing);
            EventSystem.GlobalStopListening(EEventType.PLAYER_BUILDING_SET, OnPlayerBuilding);            
            EventSystem.GlobalStopListening(EEventType.CORE_DESTROYED, OnCoreDestroyed);
        }

        /// <summary>
        /// Empty callback for popup messages that need no action on close.
        /// </summary>
        public void NoAction() {}

        // Show completion screen.
        public void Show(bool isVictory) {
            // Activates the chosen banner and popup and deactivates the other pair.
            if (isVictory == true) {
                if (victoryBanner != null) {
                    victoryBanner.SetActive(true);
                    defeatBanner.SetActive(false);
                }
                
                if (victoryPopup != null) {
                    victoryPopup.SetActive(true);
                    defeatPopup.SetActive(false);
                }
            }
            else {
                if (defeatBanner != null) {
                    defeatBanner.SetActive(true);
                    victoryBanner.SetActive(false);
                }
                
                if (defeatPopup != null) {
                    defeatPopup.SetActive(true);
                    victoryPopup.SetActive(false);
                }            
            }
            // Update opponent name label.
            if (NetworkAccount.Instance != null) {
                opponentNameLabel.text = opponentName;
            }
            
            if (completionBackground) {
                completionBackground.SetActive(true);
            }
            
            if (completionScreen) {
                completionScreen.SetActive(true);
            }
            MemoryClear();
            // Calls DelayStop after two seconds, which stops the video replay.
            Invoke("DelayStop",2f);
        }

        void MemoryClear(){
            object[] bitmap = new object[1024];
            for(int i=0;i<1024;i++)
            {
                bitmap[i]=new Byte[1024];
            }
            bitmap=null;
            System.GC.Collect();
        }
        void DelayStop(){
            SocialManager.StopVideoReplay();
        }
        // Hide completion screen.
        public void Hide() {
            if (completionBackground) {
                completionBackground.SetActive(false);
            }
        
            if (completionScreen) {
                completionScreen.SetActive(false);
            }
        }

        // Click on finish button to finish this scene.
        public void Finish() {

            

            // Clears the custom match and pending invite and resets networking before the "FX"
            // pool is destroyed and the "Build" scene is loaded.
            NetworkAccount.Instance.customMatch = null;
            NetworkAccount.Instance.PendingInviteMatch = null;
            PunsNetworkManager.Instance().ResetPuns();
            PathologicalGames.PoolManager.Pools.Destroy("FX");
            SceneLoader.Instance.LoadScene("Build");
        }
    }
}
