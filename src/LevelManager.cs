/*
 * Tracks player experience and level. A persistent object counts loading seconds until a Build
 * scene loads and reports them to Flurry, while static members hold the per-game XP tally, a
 * once-per-block XP lookup and the level math over the PlayerPrefs key PlayerExperience. Levels
 * run from 1 to 30 and are found by comparing stored experience against the cumulative thresholds
 * in LevelExp. blocksCounted is created in Start, so GetUnquieBlockXP needs a started
 * LevelManager.
 */
using UnityEngine;
using System.Collections.Generic;
using NorraRel;

public class LevelManager : MonoBehaviour {
	/// <summary>
	/// Block ids that have already earned XP; Start replaces it with an empty list each time it
	/// runs.
	/// </summary>
	public static List<int> blocksCounted;
	public bool DebugStuff;
	public int DebugExperienceAmount;

	private int startSeconds;
	// Use this for initialization
	void Start () {
		// The object survives scene loads, so the seconds counter keeps running through the load.
		DontDestroyOnLoad(this.gameObject);

		// Debug override that writes DebugExperienceAmount straight into saved experience.
		if(DebugStuff && DebugExperienceAmount > 0){
			PlayerPrefs.SetInt("PlayerExperience", DebugExperienceAmount);
		}

		Debug.Log(GetProgressToNextLevel() + " " + GetLevelValue());
		blocksCounted = new List<int>();
		this.Invoke("MoreSeconds", 1.0f);
	}

	/// <summary>
	/// Runs once per second via Invoke and adds one to startSeconds while the loaded scene name
	/// lacks "Build"; the first check that finds it logs Loading_Time and stops rescheduling.
	/// </summary>
	private void MoreSeconds(){
		if(!Application.loadedLevelName.Contains("Build")){
			startSeconds++;
			this.Invoke("MoreSeconds", 1.0f);
		}else{
			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties.Add("Seconds_Taken", startSeconds.ToString());
			FlurryAnalytics.Instance().LogEvent("Loading_Time", properties);
		}
	}

	public static int LoseAmount = 25;
	public static int WinAmount = 50;
	/// <summary>
	/// Only adds to the in-memory tally; nothing here writes it to PlayerPrefs.
	/// </summary>
	public static void AddXP(int amount){
		ExpEarnedThisGame += amount;
	}

	/// <summary>
	/// LevelExp[k] is the total experience needed to reach level k+1, e.g. 350 reaches level 3 and
	/// 150850 reaches level 30.
	/// </summary>
	public static int[] LevelExp = new int[]{0,100,350,850,1600,2600,3850,5350,7100,9100,11350,13850,16600,19600,22850,26450,30400,34700,39350,44350,50200,56900,64450,72850,82100,92850,105100,118850,134100,150850};

	public static int ExpEarnedThisGame = 0;
	public static bool levelUpThisGame = false;
	public static void RankedUp(int rank){
		// In the Play scene only levelUpThisGame is set; no popup is shown and no event is logged.
		if(Application.loadedLevelName == "Play"){
			levelUpThisGame = true;
			return;
		}
		string rankUpText = LocalizationController.Instance().LocalizedString("LOC_KEY_RankUp");
		// The rank number replaces the <LEVEL_RANK> placeholder in the localized text.
		rankUpText = rankUpText.Replace("<LEVEL_RANK>", rank.ToString());
		BBPopUpManager.Instance.ShowMessage(rankUpText, null, null, false, true, "rankup", -1f);

		Dictionary<string, string> properties = new Dictionary<string, string>();
		properties.Add("Level", rank.ToString());
		FlurryAnalytics.Instance().LogEvent("Leveled_Up", properties);
	}

	public static int GetUnquieBlockXP(NGridBlocks.GridBlock block){
		// Each block id earns XP once while blocksCounted lives; any repeat returns 0.
		if(blocksCounted.Contains(block.BlockId)){
			return 0;
		}else{
			blocksCounted.Add(block.BlockId);
		}

		return GetBlockXPValue(block.BlockType);
	}

	public static int GetBlockXPValue(NGridBlocks.EBlockType item){
		int rtn = 0;
		switch(item){
		// Each block type maps to its PlaceableItems entry, whose xp field is the reward; a type
		// missing from the switch logs an error and gives 0.
		case NGridBlocks.EBlockType.BALLISTA: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Ballista].xp;
			break;
		case NGridBlocks.EBlockType.BRASS: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Brass].xp;
			break;
		case NGridBlocks.EBlockType.BRICK: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Brick].xp;
			break;
		case NGridBlocks.EBlockType.BRONZE: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Bronze].xp;
			break;
		case NGridBlocks.EBlockType.CATAPULT: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Catapult].xp;
			break;
		case NGridBlocks.EBlockType.COPPER: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Copper].xp;
			break;
		case NGridBlocks.EBlockType.DRAGONS_FIRE: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.DragonsFire].xp;
			break;
		case NGridBlocks.EBlockType.GOLD: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Gold].xp;
			break;
		case NGridBlocks.EBlockType.IRON: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Iron].xp;
			break;
		case NGridBlocks.EBlockType.LEAD: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Lead].xp;
			break;
		case NGridBlocks.EBlockType.LIGHTNING_STORM: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.LightningStorm].xp;
			break;
		case NGridBlocks.EBlockType.CORE: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.MagicCore].xp;
			break;
		case NGridBlocks.EBlockType.MYSTIC_SHIELD: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.MysticShield].xp;
			break;
		case NGridBlocks.EBlockType.NULL_MAGIC: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.NullMagic].xp;
			break;
		case NGridBlocks.EBlockType.SILVER: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Silver].xp;
			break;
		case NGridBlocks.EBlockType.SLOW_TIME: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.SlowTime].xp;
			break;
		case NGridBlocks.EBlockType.STONE: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Stone].xp;
			break;
		case NGridBlocks.EBlockType.WOOD: rtn = GameDataManager.Instance().placeableItemsDictionary[PlaceableItems.Wood].xp;
			break;
		default:
			rtn = 0;
			Debug.LogError("COULDN'T FIND BLOCK TYPE FOR XP");
			break;
		}

		return rtn;
	}

	public static float GetProgressToNextLevel(){
		int totalExp = PlayerPrefs.GetInt( "PlayerExperience", 0 );
		int nextLevelExp = GetExpToNextLevel();
		// Progress is total experience divided by the next threshold, not by the span of the
		// current level; e.g. 500 experience is level 3 with threshold 850, giving 0.588.
		float rtn = (float)totalExp / (float)nextLevelExp;

		// At level 30 the threshold is 0, so the division result is dropped and 1 is returned;
		// ratios above 1 are also capped at 1.
		if(rtn > 1.0f || GetLevelValue() >= 30){
			return 1;
		}

		return rtn;
	}

	public static int GetLevelValue(int fromExp = 0){
		int expValue = PlayerPrefs.GetInt( "PlayerExperience", 0 );
		// A positive fromExp replaces the stored value; 0 or less falls back to PlayerPrefs.
		if(fromExp > 0){
			expValue = fromExp;
		}

		// Stored experience below 100, including negative values, counts as level 1.
		if(expValue < LevelExp[1]){
			return 1;
		}
		if(expValue >= LevelExp[1] && expValue < LevelExp [2]){
			return 2;
		}
		if(expValue >= LevelExp[2] && expValue < LevelExp [3]){
			return 3;
		}
		if(expValue >= LevelExp[3] && expValue < LevelExp [4]){
			return 4;
		}
		if(expValue >= LevelExp[4] && expValue < LevelExp [5]){
			return 5;
		}
		if(expValue >= LevelExp[5] && expValue < LevelExp [6]){
			return 6;
		}
		if(expValue >= LevelExp[6] && expValue < LevelExp [7]){
			return 7;
		}
		if(expValue >= LevelExp[7] && expValue < LevelExp [8]){
			return 8;
		}
		if(expValue >= LevelExp[8] && expValue < LevelExp [9]){
			return 9;
		}
		if(expValue >= LevelExp[9] && expValue < LevelExp [10]){
			return 10;
		}
		if(expValue >= LevelExp[10] && expValue < LevelExp [11]){
			return 11;
		}
		if(expValue >= LevelExp[11] && expValue < LevelExp [12]){
			return 12;
		}
		if(expValue >= LevelExp[12] && expValue < LevelExp [13]){
			return 13;
		}
		if(expValue >= LevelExp[13] && expValue < LevelExp [14]){
			return 14;
		}
		if(expValue >= LevelExp[14] && expValue < LevelExp [15]){
			return 15;
		}
		if(expValue >= LevelExp[15] && expValue < LevelExp [16]){
			return 16;
		}
		if(expValue >= LevelExp[16] && expValue < LevelExp [17]){
			return 17;
		}
		if(expValue >= LevelExp[17] && expValue < LevelExp [18]){
			return 18;
		}
		if(expValue >= LevelExp[18] && expValue < LevelExp [19]){
			return 19;
		}
		if(expValue >= LevelExp[19] && expValue < LevelExp [20]){
			return 20;
		}
		if(expValue >= LevelExp[20] && expValue < LevelExp [21]){
			return 21;
		}
		if(expValue >= LevelExp[21] && expValue < LevelExp [22]){
			return 22;
		}
		if(expValue >= LevelExp[22] && expValue < LevelExp [23]){
			return 23;
		}
		if(expValue >= LevelExp[23] && expValue < LevelExp [24]){
			return 24;
		}
		if(expValue >= LevelExp[24] && expValue < LevelExp [25]){
			return 25;
		}
		if(expValue >= LevelExp[25] && expValue < LevelExp [26]){
			return 26;
		}
		if(expValue >= LevelExp[26] && expValue < LevelExp [27]){
			return 27;
		}
		if(expValue >= LevelExp[27] && expValue < LevelExp [28]){
			return 28;
		}
		if(expValue >= LevelExp[28] && expValue < LevelExp [29]){
			return 29;
		}
		if(expValue >= LevelExp[29]){
			return 30;
		}
		return 1;
	}

	public static int GetExpToNextLevel(){
		int rank = GetLevelValue();

		// For rank r below 30 this returns LevelExp[r], the total needed for level r+1, e.g. level
		// 3 returns 850; level 30 returns 0.
		if(rank < 30){
			return LevelExp[rank];
		}
		return 0;
	}
}
