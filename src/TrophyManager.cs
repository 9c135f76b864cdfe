/*
 * Tracks trophy progress for a Unity game and signs the local user in to Google Play Games. Start
 * loads trophy definitions from a JSON resource into the static achievements list and computes
 * each trophy's progress from its PlayerPrefs counter. Other code then calls UpdateProgress to add
 * to a counter, or UpdateLocalStuff to raise a counter to a known total, and each path calls a
 * refresh for one category. A refresh recomputes progress for its list positions and reports
 * finished trophies to Google Play Games. Then, once per trophy as recorded by a "Shown"
 * PlayerPrefs flag, it runs UnlockTrophy to award points, record the title, log analytics and show
 * a popup. Every static method assumes Start has already filled the list.
 */
using UnityEngine;
using SimpleJSON;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using AgoraGames.Hydra;
using System.Collections.Generic;
using AgoraGames.Hydra.Models;

public class TrophyManager : MonoBehaviour
{
    /// <summary>
    /// Static list of loaded trophies, which the update methods address by fixed position 0–27.
    /// Position N must therefore hold the trophy whose ID is N. The list is null until Start runs,
    /// so any static update made before then throws.
    /// </summary>
    public static List<Trophy> achievements;
    public static List<AwardedAchievement> hydraAchievements;

    /// <summary>
    /// Selects which counter and refresh a call uses. The first five values each map to one
    /// PlayerPrefs key and one block of five positions: Wins 0–4, ResourcesLooted 5–9, ItemsCrafted
    /// 10–14, ProfileLevel 15–19, BlocksDestroyed 20–24. Other defers to the otherTypePPref string
    /// for positions 25–27.
    /// </summary>
    public enum TrophyType
    {
        Wins,
        ResourcesLooted,
        ItemsCrafted,
        ProfileLevel,
        BlocksDestroyed,
        Other
    }

    public int blocksDestoried = 0;

    private static System.Action<bool> EventCallback0;

    void Start()
    {
        // Keeps this object alive across scene loads. Start still assigns a fresh static list each
        // time any instance starts.
        Object.DontDestroyOnLoad(gameObject);
        achievements = new List<Trophy>();
		// Makes Google Play Games the Social platform, so the Social.localUser call below and the
		// later ReportProgress calls go through it.
		PlayGamesPlatform.Activate();
        // authenticate user:
        try
        {
            // Authentication finishes asynchronously; the callback only logs the outcome, and
            // nothing below waits for it. The catch sees only exceptions thrown synchronously by
            // the Authenticate call itself.
            Social.localUser.Authenticate(delegate(bool success)
            {
                if (success)
                {
                    Debug.Log("Authentication successful");
                    string userInfo = "Username: " + Social.localUser.userName +
                        "\nUser ID: " + Social.localUser.id;
                    Debug.Log(userInfo);
                }
                else
                {
                    Debug.Log("Authentication failed");
                }
            });
        }
        catch
        {
            Debug.Log("ERROR WITH GameCENTER");
        }


        // Loads the trophy table from Resources. If the asset is absent, file is null and reading
        // file.text throws, which leaves the list empty.
        TextAsset file = (TextAsset)Resources.Load("Data/trophies", typeof(TextAsset));
        JSONNode trophies = JSON.Parse(file.text);

        // Walks every entry under data.trophies, keeping an entry only when its id equals its
        // position so that list position and ID line up. The fixed indices used by the refresh
        // methods rely on every entry passing this check, since a skipped entry moves each later
        // trophy one position below its ID.
        for (int i = 0; i < trophies["data"]["trophies"].Count; i++)
        {
            if (trophies["data"]["trophies"][i]["id"].AsInt == i)
            {
                var trophy = new Trophy();

                trophy.ID = i;
                // Name and description are localized at load, so titles stored later in
                // UnlockedTitles are in whatever language was active when Start ran.
                trophy.Name = LocalizationController.Instance().LocalizedString(trophies["data"]["trophies"][i]["name"].Value);
                trophy.Description = LocalizationController.Instance().LocalizedString(trophies["data"]["trophies"][i]["desc"].Value);
                trophy.spriteName = trophies["data"]["trophies"][i]["spriteName"].Value;
                trophy.Type = trophies["data"]["trophies"][i]["type"].Value;
                trophy.Points = trophies["data"]["trophies"][i]["points"].AsInt;
                trophy.CountNeeded = trophies["data"]["trophies"][i]["countNeeded"].AsInt;
                // PPref names the PlayerPrefs counter this trophy's progress is read from. The
                // update methods write fixed keys such as "WinsTrophy" or "CraftEachTrophy", so
                // each trophy's playerPref in the JSON has to equal the key its category writes.
                trophy.PPref = trophies["data"]["trophies"][i]["playerPref"].Value;
                trophy.level = trophies["data"]["trophies"][i]["level"].AsInt;
                // Only trophies 0–24 get <AMOUNT> filled in. With CountNeeded 1000 in a culture
                // that groups digits with commas, "N0" gives "1,000".
                if (trophy.ID < 25)
                {
                    trophy.Description = trophy.Description.Replace("<AMOUNT>", trophy.CountNeeded.ToString("N0"));
                }
                // Progress is the stored count divided by the target; 30 of 50 gives 0.6, and 50
                // of 50 gives 1.0. A CountNeeded of 0 yields Infinity for a positive count, which
                // unlocks, and NaN for 0/0, which never passes the check below.
                trophy.currentProgress = (float)PlayerPrefs.GetInt(trophy.PPref, 0) / (float)trophy.CountNeeded;

                // Unlocking here only sets the flag. Reporting to Google Play, points and the
                // popup happen in the refresh methods, the next time their category is updated.
                if (trophy.currentProgress >= 1f)
                {
                    trophy.Unlocked = true;
                }

                achievements.Add(trophy);
            }
        }
    }

    /// <summary>
    /// Raises a counter to an absolute value without ever lowering it: the store happens only when
    /// value exceeds the saved count, so saved 12 with value 10 keeps 12. Unlike UpdateProgress,
    /// nothing is sent to NetworkAccount here.
    /// </summary>
    public static void UpdateLocalStuff(TrophyType type, int value, string otherTypePPref = null)
    {
        switch(type)
        {
            case TrophyType.Wins:
                // The if covers only the SetInt. The refresh on the following line runs on every
                // call, whether or not the count changed.
                if (value > PlayerPrefs.GetInt("WinsTrophy", 0))
                    PlayerPrefs.SetInt("WinsTrophy", value);

                    // Re-running the refresh with an unchanged count repeats the Google Play
                    // report for finished tiers, but each trophy's Shown flag keeps UnlockTrophy
                    // from repeating.
                    UpdateWinTrophy();
                break;
            case TrophyType.ResourcesLooted:
                if (value > PlayerPrefs.GetInt("LootTrophy", 0))
                    PlayerPrefs.SetInt("LootTrophy", value);

                    UpdateLootTrophy();
                break;
            case TrophyType.ItemsCrafted:
                if (value > PlayerPrefs.GetInt("CraftTrophy", 0))
                    PlayerPrefs.SetInt("CraftTrophy", value);

                    UpdateCraftTrophy();
                break;

            case TrophyType.ProfileLevel:
                if (value > PlayerPrefs.GetInt("LevelTrophy", 0))
                    PlayerPrefs.SetInt("LevelTrophy", value);

                    UpdateLevelTrophy();
                break;

            case TrophyType.BlocksDestroyed:
                if (value > PlayerPrefs.GetInt("BlocksTrophy", 0))
                    PlayerPrefs.SetInt("BlocksTrophy", value);

                    UpdateBlocksTrophy();
                break;

            case TrophyType.Other:
                // For Other, the string picks one of three single trophies. A null or unrecognised
                // string falls to default and changes nothing.
                switch (otherTypePPref)
                {
                    case "CraftEachTrophy":
                        if (value > PlayerPrefs.GetInt("CraftEachTrophy", 0))
                            PlayerPrefs.SetInt("CraftEachTrophy", value);
                        // Progress is recomputed from achievements[25].PPref rather than from the
                        // key just written, so the two agree only when that trophy's playerPref is
                        // "CraftEachTrophy".
                        achievements[25].currentProgress = (float)PlayerPrefs.GetInt(achievements[25].PPref, 0) / (float)achievements[25].CountNeeded;
                        if (achievements[25].currentProgress >= 1f)
                        {
							// Reports 100 to Google Play Games on every call once the target is
							// met, not just the first time. The Shown flag below gates only the
							// local unlock steps.
							GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_25", 100, null);
                            achievements[25].Unlocked = true;
                        }
                        // The fixed "CraftEachTrophyShown" flag makes UnlockTrophy run once per
                        // install. The flag is set before the call, so if UnlockTrophy throws, its
                        // points and popup are not retried.
                        if (achievements[25].Unlocked && PlayerPrefs.GetInt("CraftEachTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("CraftEachTrophyShown", 1);
                            UnlockTrophy(25);
                        }
                        break;

                    // Same steps as the crafting case, using position 26 and the
                    // "LootEachTrophyShown" flag.
                    case "LootEachTrophy":
                        if (value > PlayerPrefs.GetInt("LootEachTrophy", 0))
                            PlayerPrefs.SetInt("LootEachTrophy", value);
                        achievements[26].currentProgress = (float)PlayerPrefs.GetInt(achievements[26].PPref, 0) / (float)achievements[26].CountNeeded;
                        if (achievements[26].currentProgress >= 1f)
                        {
							GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_26", 100, null);
                            achievements[26].Unlocked = true;
                        }
                        if (achievements[26].Unlocked && PlayerPrefs.GetInt("LootEachTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("LootEachTrophyShown", 1);
                            UnlockTrophy(26);
                        }
                        break;

                    // Same steps again, using position 27 and the "FlawlessTrophyShown" flag.
                    case "FlawlessTrophy":
                        if (value > PlayerPrefs.GetInt("FlawlessTrophy", 0))
                            PlayerPrefs.SetInt("FlawlessTrophy", value);
                        achievements[27].currentProgress = (float)PlayerPrefs.GetInt(achievements[27].PPref, 0) / (float)achievements[27].CountNeeded;
                        if (achievements[27].currentProgress >= 1f)
                        {
							GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_27", 100, null);
                            achievements[27].Unlocked = true;
                        }
                        if (achievements[27].Unlocked && PlayerPrefs.GetInt("FlawlessTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("FlawlessTrophyShown", 1);
                            UnlockTrophy(27);
                        }
                        break;

                    default:
                        break;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Adds byAmount to a counter. It sends the delta to NetworkAccount under a category name,
    /// stores the saved count plus byAmount locally, then refreshes. A negative byAmount lowers the
    /// count, and in C#'s default unchecked context the sum wraps to a negative number past
    /// int.MaxValue.
    /// </summary>
    public static void UpdateProgress(TrophyType type, int byAmount, string otherTypePPref = null)
    {
        switch (type)
        {
            case TrophyType.Wins:
                // The network call comes before the local write, so if it throws, the local
                // counter and progress stay as they were.
                NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("Wins", byAmount);
                PlayerPrefs.SetInt("WinsTrophy", PlayerPrefs.GetInt("WinsTrophy", 0) + byAmount);
                    UpdateWinTrophy();
                break;
            case TrophyType.ResourcesLooted:
                NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("ResourcesLooted", byAmount);
                PlayerPrefs.SetInt("LootTrophy", PlayerPrefs.GetInt("LootTrophy", 0) + byAmount);
                    UpdateLootTrophy();
                break;
            case TrophyType.ItemsCrafted:
                NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("ItemsCrafted", byAmount);
                PlayerPrefs.SetInt("CraftTrophy", PlayerPrefs.GetInt("CraftTrophy", 0) + byAmount);
                    UpdateCraftTrophy();
                break;

            case TrophyType.ProfileLevel:
                NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("PlayerLevel", byAmount);
                // A missing level key counts as 1 here, while the other counters start at 0. On a
                // fresh install, byAmount 1 therefore stores 2. UpdateLevelTrophy and
                // UpdateLocalStuff read the same key with a default of 0.
                PlayerPrefs.SetInt("LevelTrophy", PlayerPrefs.GetInt("LevelTrophy", 1) + byAmount);
                    UpdateLevelTrophy();
                break;

            case TrophyType.BlocksDestroyed:
                NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("BlocksDestroyed", byAmount);
                PlayerPrefs.SetInt("BlocksTrophy", PlayerPrefs.GetInt("BlocksTrophy", 0) + byAmount);
                    UpdateBlocksTrophy();
                break;

            case TrophyType.Other:
                switch (otherTypePPref)
                {
                    case "CraftEachTrophy":
                        // In the Other cases the local write comes before the network call, the
                        // reverse of the five main categories. The network names used here also
                        // differ from the PlayerPrefs keys.
                        PlayerPrefs.SetInt("CraftEachTrophy", PlayerPrefs.GetInt("CraftEachTrophy", 0) + byAmount);
                        NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("RainbowBuilder", byAmount);
                        achievements[25].currentProgress = (float)PlayerPrefs.GetInt(achievements[25].PPref, 0) / (float)achievements[25].CountNeeded;
                        if (achievements[25].currentProgress >= 1f)
                        {
						    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_25", 100, null);
                            achievements[25].Unlocked = true;
                        }
                        if (achievements[25].Unlocked && PlayerPrefs.GetInt("CraftEachTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("CraftEachTrophyShown", 1);
                            UnlockTrophy(25);
                        }
                        break;

                    case "LootEachTrophy":
                        PlayerPrefs.SetInt("LootEachTrophy", PlayerPrefs.GetInt("LootEachTrophy", 0) + byAmount);
                        NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("RainbowLooter", byAmount);
                        achievements[26].currentProgress = (float)PlayerPrefs.GetInt(achievements[26].PPref, 0) / (float)achievements[26].CountNeeded;
                        if (achievements[26].currentProgress >= 1f)
                        {
						    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_26", 100, null);
                            achievements[26].Unlocked = true;
                        }
                        if (achievements[26].Unlocked && PlayerPrefs.GetInt("LootEachTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("LootEachTrophyShown", 1);
                            UnlockTrophy(26);
                        }
                        break;

                    case "FlawlessTrophy":
                        PlayerPrefs.SetInt("FlawlessTrophy", PlayerPrefs.GetInt("FlawlessTrophy", 0) + byAmount);
                        NNetworkAccount.NetworkAccount.Instance.UpdateAchievement("DemonKing", byAmount);
                        achievements[27].currentProgress = (float)PlayerPrefs.GetInt(achievements[27].PPref, 0) / (float)achievements[27].CountNeeded;
                        if (achievements[27].currentProgress >= 1f)
                        {
						    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_27", 100, null);
                            achievements[27].Unlocked = true;
                        }
                        if (achievements[27].Unlocked && PlayerPrefs.GetInt("FlawlessTrophyShown", 0) != 1)
                        {
                            PlayerPrefs.SetInt("FlawlessTrophyShown", 1);
                            UnlockTrophy(27);
                        }
                        break;

                    default:
                        break;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Performs the one-time rewards for a trophy whose Shown flag was just set. It adds the
    /// trophy's Points, appends its name plus a comma to the UnlockedTitles string, logs a
    /// Trophy_Unlocked analytics event, and shows a popup with its sprite. For example, "A,"
    /// becomes "A,B,". Each caller gates this behind that flag, so it runs at most once per trophy.
    /// </summary>
    private static void UnlockTrophy(int trophyID)
    {
        // Points go first, so the stored and sent totals are updated even if the analytics or
        // popup step later throws.
        UpdateTrophyPoints(achievements[trophyID].Points);
        PlayerPrefs.SetString("UnlockedTitles", PlayerPrefs.GetString("UnlockedTitles", "") + achievements[trophyID].Name + ",");

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("Name", achievements[trophyID].Name);
        dict.Add("Desc", achievements[trophyID].Description);
        // The event carries the localized name and the description with its amount already filled
        // in.
        FlurryAnalytics.Instance().LogEvent("Trophy_Unlocked", dict);

        NorraRel.BBPopUpManager.Instance.ShowMessage(achievements[trophyID].Name, null, null, false, true, achievements[trophyID].spriteName);
    }

    /// <summary>
    /// Adds to the local AchievementPoints total, then sends the new total rather than the delta to
    /// NetworkAccount. For example, 40 saved plus 10 sends 50.
    /// </summary>
    private static void UpdateTrophyPoints(int amount)
    {
        PlayerPrefs.SetInt("AchievementPoints", PlayerPrefs.GetInt("AchievementPoints", 0) + amount);
        NNetworkAccount.NetworkAccount.Instance.ChangeAchievementPoints(PlayerPrefs.GetInt("AchievementPoints", 0));
    }

    public static void UpdateActualAchievements(int trophyID)
    {
        switch(trophyID)
        {
			default:
				break;
		}
    }

	/// <summary>
	/// Refreshes the five win tiers in three passes: recompute all progress, report and mark every
	/// finished tier, then call UnlockTrophy for each finished tier not yet shown. The popups run
	/// in ascending order after all flags are set. A jump that crosses several tiers at once
	/// therefore awards each tier's points and shows one popup per tier, lowest first.
	/// </summary>
	private static void UpdateWinTrophy() {
		
		// Each tier divides the same kind of count by its own CountNeeded from the JSON. A saved
		// 25 against targets of 10 and 50 gives 2.5 and 0.5, so only the first of those tiers
		// unlocks.
		achievements[0].currentProgress = (float)PlayerPrefs.GetInt(achievements[0].PPref, 0) / (float)achievements[0].CountNeeded;
        achievements[1].currentProgress = (float)PlayerPrefs.GetInt(achievements[1].PPref, 0) / (float)achievements[1].CountNeeded;
        achievements[2].currentProgress = (float)PlayerPrefs.GetInt(achievements[2].PPref, 0) / (float)achievements[2].CountNeeded;
        achievements[3].currentProgress = (float)PlayerPrefs.GetInt(achievements[3].PPref, 0) / (float)achievements[3].CountNeeded;
        achievements[4].currentProgress = (float)PlayerPrefs.GetInt(achievements[4].PPref, 0) / (float)achievements[4].CountNeeded;
		
		// ReportProgress with 100 marks the achievement complete on Google Play Games, and the
		// null callback discards the result. This report is sent on every refresh once the tier is
		// met.
		if (achievements[0].currentProgress >= 1f)
        {
			GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_00", 100, null);
            achievements[0].Unlocked = true;
        }
        
		if (achievements[1].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_01", 100, null);
            achievements[1].Unlocked = true;
        }
        
		if (achievements[2].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_02", 100, null);
            achievements[2].Unlocked = true;
        }
        
		if (achievements[3].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_03", 100, null);
            achievements[3].Unlocked = true;
        }
        
		if (achievements[4].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_04", 100, null);
            achievements[4].Unlocked = true;
        }

        // The Shown key is the trophy's PPref, then its index, then "Shown"; with a PPref of "X",
        // tier 3 would use "X3Shown". Adding the index gives the tiers that share one counter
        // separate flags.
        if (achievements[0].Unlocked && PlayerPrefs.GetInt(achievements[0].PPref + 0 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[0].PPref + 0 + "Shown", 1);
            UnlockTrophy(0);
        }

        if (achievements[1].Unlocked && PlayerPrefs.GetInt(achievements[1].PPref + 1 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[1].PPref + 1 + "Shown", 1);
            UnlockTrophy(1);
        }

        if (achievements[2].Unlocked && PlayerPrefs.GetInt(achievements[2].PPref + 2 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[2].PPref + 2 + "Shown", 1);
            UnlockTrophy(2);
        }

        if (achievements[3].Unlocked && PlayerPrefs.GetInt(achievements[3].PPref + 3 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[3].PPref + 3 + "Shown", 1);
            UnlockTrophy(3);
        }

        if (achievements[4].Unlocked && PlayerPrefs.GetInt(achievements[4].PPref + 4 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[4].PPref + 4 + "Shown", 1);
            UnlockTrophy(4);
        }
    }

	/// <summary>
	/// Same three passes as UpdateWinTrophy, covering positions 5–9, which are fed by the loot
	/// counter.
	/// </summary>
	private static void UpdateLootTrophy() {
		
		achievements[5].currentProgress = (float)PlayerPrefs.GetInt(achievements[5].PPref, 0) / (float)achievements[5].CountNeeded;
        achievements[6].currentProgress = (float)PlayerPrefs.GetInt(achievements[6].PPref, 0) / (float)achievements[6].CountNeeded;
        achievements[7].currentProgress = (float)PlayerPrefs.GetInt(achievements[7].PPref, 0) / (float)achievements[7].CountNeeded;
        achievements[8].currentProgress = (float)PlayerPrefs.GetInt(achievements[8].PPref, 0) / (float)achievements[8].CountNeeded;
        achievements[9].currentProgress = (float)PlayerPrefs.GetInt(achievements[9].PPref, 0) / (float)achievements[9].CountNeeded;
		
		if (achievements[5].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_05", 100, null);
            achievements[5].Unlocked = true;
        }
        
		if (achievements[6].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_06", 100, null);
            achievements[6].Unlocked = true;
        }
        
		if (achievements[7].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_07", 100, null);
            achievements[7].Unlocked = true;
        }
        
		if (achievements[8].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_08", 100, null);
            achievements[8].Unlocked = true;
        }
        
		if (achievements[9].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_09", 100, null);
            achievements[9].Unlocked = true;
        }

        // As with the win tiers, the flag is written before UnlockTrophy, so a throw inside it
        // marks the tier shown without its rewards.
        if (achievements[5].Unlocked && PlayerPrefs.GetInt(achievements[5].PPref + 5 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[5].PPref + 5 + "Shown", 1);
            UnlockTrophy(5);
        }

        if (achievements[6].Unlocked && PlayerPrefs.GetInt(achievements[6].PPref + 6 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[6].PPref + 6 + "Shown", 1);
            UnlockTrophy(6);
        }

        if (achievements[7].Unlocked && PlayerPrefs.GetInt(achievements[7].PPref + 7 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[7].PPref + 7 + "Shown", 1);
            UnlockTrophy(7);
        }

        if (achievements[8].Unlocked && PlayerPrefs.GetInt(achievements[8].PPref + 8 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[8].PPref + 8 + "Shown", 1);
            UnlockTrophy(8);
        }

        if (achievements[9].Unlocked && PlayerPrefs.GetInt(achievements[9].PPref + 9 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[9].PPref + 9 + "Shown", 1);
            UnlockTrophy(9);
        }
    }

    /// <summary>
    /// Same three passes for positions 10–14, which are fed by the crafting counter.
    /// </summary>
    private static void UpdateCraftTrophy()
    {
        achievements[10].currentProgress = (float)PlayerPrefs.GetInt(achievements[10].PPref, 0) / (float)achievements[10].CountNeeded;
        achievements[11].currentProgress = (float)PlayerPrefs.GetInt(achievements[11].PPref, 0) / (float)achievements[11].CountNeeded;
        achievements[12].currentProgress = (float)PlayerPrefs.GetInt(achievements[12].PPref, 0) / (float)achievements[12].CountNeeded;
        achievements[13].currentProgress = (float)PlayerPrefs.GetInt(achievements[13].PPref, 0) / (float)achievements[13].CountNeeded;
        achievements[14].currentProgress = (float)PlayerPrefs.GetInt(achievements[14].PPref, 0) / (float)achievements[14].CountNeeded;

        if (achievements[10].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_10", 100, null);
            achievements[10].Unlocked = true;
        }
        
		if (achievements[11].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_11", 100, null);
            achievements[11].Unlocked = true;
        }
        
		if (achievements[12].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_12", 100, null);
            achievements[12].Unlocked = true;
        }
        
		if (achievements[13].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_13", 100, null);
            achievements[13].Unlocked = true;
        }
        
		if (achievements[14].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_14", 100, null);
            achievements[14].Unlocked = true;
        }

        // The index in the key keeps tiers 10–14 from sharing a flag even when they share a PPref.
        if (achievements[10].Unlocked && PlayerPrefs.GetInt(achievements[10].PPref + 10 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[10].PPref + 10 + "Shown", 1);
            UnlockTrophy(10);
        }

        if (achievements[11].Unlocked && PlayerPrefs.GetInt(achievements[11].PPref + 11 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[11].PPref + 11 + "Shown", 1);
            UnlockTrophy(11);
        }

        if (achievements[12].Unlocked && PlayerPrefs.GetInt(achievements[12].PPref + 12 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[12].PPref + 12 + "Shown", 1);
            UnlockTrophy(12);
        }

        if (achievements[13].Unlocked && PlayerPrefs.GetInt(achievements[13].PPref + 13 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[13].PPref + 13 + "Shown", 1);
            UnlockTrophy(13);
        }

        if (achievements[14].Unlocked && PlayerPrefs.GetInt(achievements[14].PPref + 14 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[14].PPref + 14 + "Shown", 1);
            UnlockTrophy(14);
        }
    }

    /// <summary>
    /// Same three passes for positions 15–19. Progress here reads the level key with a default of
    /// 0, whereas UpdateProgress treats a missing key as 1; the two differ only until the key is
    /// first written.
    /// </summary>
    private static void UpdateLevelTrophy()
    {
        achievements[15].currentProgress = (float)PlayerPrefs.GetInt(achievements[15].PPref, 0) / (float)achievements[15].CountNeeded;
        achievements[16].currentProgress = (float)PlayerPrefs.GetInt(achievements[16].PPref, 0) / (float)achievements[16].CountNeeded;
        achievements[17].currentProgress = (float)PlayerPrefs.GetInt(achievements[17].PPref, 0) / (float)achievements[17].CountNeeded;
        achievements[18].currentProgress = (float)PlayerPrefs.GetInt(achievements[18].PPref, 0) / (float)achievements[18].CountNeeded;
        achievements[19].currentProgress = (float)PlayerPrefs.GetInt(achievements[19].PPref, 0) / (float)achievements[19].CountNeeded;

        if (achievements[15].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_15", 100, null);
            achievements[15].Unlocked = true;
        }
        
		if (achievements[16].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_16", 100, null);
            achievements[16].Unlocked = true;
        }
        
		if (achievements[17].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_17", 100, null);
            achievements[17].Unlocked = true;
        }
        
		if (achievements[18].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_18", 100, null);
            achievements[18].Unlocked = true;
        }
        
		if (achievements[19].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_19", 100, null);
            achievements[19].Unlocked = true;
        }

        // Once-only gate for level tiers, keyed by PPref, index and "Shown".
        if (achievements[15].Unlocked && PlayerPrefs.GetInt(achievements[15].PPref + 15 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[15].PPref + 15 + "Shown", 1);
            UnlockTrophy(15);
        }

        if (achievements[16].Unlocked && PlayerPrefs.GetInt(achievements[16].PPref + 16 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[16].PPref + 16 + "Shown", 1);
            UnlockTrophy(16);
        }

        if (achievements[17].Unlocked && PlayerPrefs.GetInt(achievements[17].PPref + 17 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[17].PPref + 17 + "Shown", 1);
            UnlockTrophy(17);
        }

        if (achievements[18].Unlocked && PlayerPrefs.GetInt(achievements[18].PPref + 18 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[18].PPref + 18 + "Shown", 1);
            UnlockTrophy(18);
        }

        if (achievements[19].Unlocked && PlayerPrefs.GetInt(achievements[19].PPref + 19 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[19].PPref + 19 + "Shown", 1);
            UnlockTrophy(19);
        }
    }

    /// <summary>
    /// Same three passes for positions 20–24, which are fed by the blocks counter. This is the last
    /// of the tiered categories; positions 25–27 are handled inline in the Other cases.
    /// </summary>
    private static void UpdateBlocksTrophy()
    {
        achievements[20].currentProgress = (float)PlayerPrefs.GetInt(achievements[20].PPref, 0) / (float)achievements[20].CountNeeded;
        achievements[21].currentProgress = (float)PlayerPrefs.GetInt(achievements[21].PPref, 0) / (float)achievements[21].CountNeeded;
        achievements[22].currentProgress = (float)PlayerPrefs.GetInt(achievements[22].PPref, 0) / (float)achievements[22].CountNeeded;
        achievements[23].currentProgress = (float)PlayerPrefs.GetInt(achievements[23].PPref, 0) / (float)achievements[23].CountNeeded;
        achievements[24].currentProgress = (float)PlayerPrefs.GetInt(achievements[24].PPref, 0) / (float)achievements[24].CountNeeded;

        if (achievements[20].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_20", 100, null);
            achievements[20].Unlocked = true;
        }
        
		if (achievements[21].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_21", 100, null);
            achievements[21].Unlocked = true;
        }
        
		if (achievements[22].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_22", 100, null);
            achievements[22].Unlocked = true;
        }
        
		if (achievements[23].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_23", 100, null);
            achievements[23].Unlocked = true;
        }
        
		if (achievements[24].currentProgress >= 1f)
        {
		    GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_ID_24", 100, null);
            achievements[24].Unlocked = true;
        }

        // Gate for the block tiers. Because flags persist in PlayerPrefs, clearing PlayerPrefs
        // lets each unlock popup and its points fire again.
        if (achievements[20].Unlocked && PlayerPrefs.GetInt(achievements[20].PPref + 20 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[20].PPref + 20 + "Shown", 1);
            UnlockTrophy(20);
        }

        if (achievements[21].Unlocked && PlayerPrefs.GetInt(achievements[21].PPref + 21 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[21].PPref + 21 + "Shown", 1);
            UnlockTrophy(21);
        }

        if (achievements[22].Unlocked && PlayerPrefs.GetInt(achievements[22].PPref + 22 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[22].PPref + 22 + "Shown", 1);
            UnlockTrophy(22);
        }

        if (achievements[23].Unlocked && PlayerPrefs.GetInt(achievements[23].PPref + 23 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[23].PPref + 23 + "Shown", 1);
            UnlockTrophy(23);
        }

        if (achievements[24].Unlocked && PlayerPrefs.GetInt(achievements[24].PPref + 24 + "Shown", 0) != 1)
        {
            PlayerPrefs.SetInt(achievements[24].PPref + 24 + "Shown", 1);
            UnlockTrophy(24);
        }
	}

    private int GetTrophyIndex(TrophyType type, string otherTypeName = null)
    {
        return 0;
    }

}
