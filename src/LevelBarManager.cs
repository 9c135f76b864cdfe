/*
 * When enabled, fills the level display. In a friend match it shows only a no-XP text. Otherwise
 * it scales the bar's x by progress to the next level and shows the level. Below level 30 it shows
 * the XP as "current / needed"; at 30 or above it shows the max-rank text.
 */
using UnityEngine;
using NNetworkMatch;

public class LevelBarManager : MonoBehaviour
{
	public GameObject bar;
	public UILabel xpLabel;
	public UILabel levelLabel;

	void OnEnable()
	{
		if (NetworkMatch.GetNetworkMatch() != null && NetworkMatch.GetNetworkMatch().IsFriendMatch())
        {
			xpLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_NoXPFriends");
		}
        else
        {
			bar.transform.localScale = new Vector3(LevelManager.GetProgressToNextLevel(), 1f, 1f);
			if (levelLabel != null)
				levelLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Level") + " " + LevelManager.GetLevelValue(0);
			if (LevelManager.GetLevelValue(0) < 30)
			{
				// LevelExp is indexed by the current level, so it needs entries up to index 29.
				xpLabel.text = "XP " + PlayerPrefs.GetInt("PlayerExperience", 0) + " / " + LevelManager.LevelExp[LevelManager.GetLevelValue(0)];
			}
			else{
				xpLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_MaxRank") + "!";
			}
		}
	}
}
