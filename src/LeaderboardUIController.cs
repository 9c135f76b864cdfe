/*
 * Shows a leaderboard picked by three separate choices: a metric (wins, Elo, XP or AP), a scope
 * (global, you or friends) and a period (all time, this week or this month). Each button handler
 * updates its flags and button alphas, then calls the Show method for the current metric. That
 * method builds the board name from the metric and period and passes the scope to
 * LeaderboardManager as two booleans. The loading flag is set before every request and cleared
 * only by the HideNoRank or HideNoRankError callbacks, so input is ignored while a request is in
 * flight.
 */
using UnityEngine;

public class LeaderboardUIController : MonoBehaviour {

	public UILabel noRankLabel;

	public UILabel playerNameLabel;
	public UILabel playerTitleLabel;
	public UILabel playerRankLabel;
	public UILabel playerValueLabel;
	public UISprite playerAvatar;

	public GameObject tabObject;
	public UILabel tabLabel;

	public UISprite thisMonthButton;
	public UISprite thisWeekButton;
	public UISprite allTimeButton;

	public UISprite globalButton;
	public UISprite youButton;
	public UISprite friendsButton;

	public UISprite topBarSprite;

	/// <summary>
	/// Scope flags: both false means global, and the scope handlers set at most one of them true.
	/// </summary>
	bool friendsLB = false;
	bool youLB = false;

	/// <summary>
	/// Metric flags. Each Show method sets exactly one of them true, and the button handlers read
	/// them to redisplay the same metric after a scope or period change. Wins is the default.
	/// </summary>
	bool apLB = false;
	bool rankLB = false;
	bool eloLB = false;
	bool winLB = true;

	/// <summary>
	/// True from the moment a Show method issues a request until LeaderboardManager calls back.
	/// Every public handler returns early while it is set, so all buttons stay ignored until one of
	/// the callbacks runs.
	/// </summary>
	bool loading = false;

	/// <summary>
	/// Period flags: both false means all time. Weekly is tested first in the Show methods, but the
	/// period handlers never leave both true.
	/// </summary>
	bool weekly = false;
	bool monthly = false;


	// Use this for initialization
	void Start () {
		// Resets every selection to global, all-time wins and shows the matching buttons at full
		// alpha and the others at 0.4. It then requests the first board. Loading must be false at
		// this point, or ShowWinsLeaderboard would return without loading anything.
		friendsLB = false;
		weekly = false;
		monthly = false;
		winLB = true;
		apLB = false;
		rankLB = false;
		eloLB = false;
		loading = false;
		youLB = false;
		allTimeButton.alpha = 1f;
		thisWeekButton.alpha = .4f;
		thisMonthButton.alpha = .4f;
		globalButton.alpha = 1f;
		youButton.alpha = .4f;
		friendsButton.alpha = .4f;


		ShowWinsLeaderboard();

		playerNameLabel.text = AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName;
		// The rank label shows LevelManager's value for index 0. The value label shows the
		// account's Elo rounded to the nearest integer, so 1523.6 becomes 1524. The title falls
		// back to "Recruit" when none is stored.
		playerRankLabel.text = "" + LevelManager.GetLevelValue(0);
		playerTitleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");
		playerValueLabel.text = "" + Mathf.RoundToInt(NNetworkAccount.NetworkAccount.Instance.Elo);
		playerAvatar.spriteName = PlayerPrefs.GetString("PlayerAvatar", "");
	}

	public void CloseButton () {
		MenuManager.ResetOther ();
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Escape closes the panel the same way the close button does.
	/// </summary>
	void Update () {
		if ( Input.GetKeyDown(KeyCode.Escape) ) {
			CloseButton ();
		}
	}

	/// <summary>
	/// Switches to the Elo metric and requests its board. The no-rank label is shown first and
	/// hidden only by a successful load, so it stays visible after an error.
	/// </summary>
	public void ShowEloLeaderboard () {
		if ( this.loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		winLB = false;
		apLB = false;
		rankLB = false;
		eloLB = true;

		// Each metric has its own top bar colour and tab x position (wins -215, AP -75, XP 65, Elo
		// 210), so the tab sits over the selected heading.
		topBarSprite.color = new Color(255f/255f, 216f/255f, 60f/255f);
		tabObject.transform.localPosition = new Vector3(210, 275, 0);
		tabLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Leaderboards_Rank");

		loading = true;

		// The scope picks the two booleans passed to ShowLeaderboard: global passes (false, true),
		// friends (true, false) and you (false, false). The period picks the name suffix. For
		// example, weekly plus friends requests "elo-weekly" with (true, false).
		if ( !friendsLB && !youLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-weekly", HideNoRank, false, HideNoRankError, true);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-monthly", HideNoRank, false, HideNoRankError, true);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("elo", HideNoRank, false, HideNoRankError, true);
			}
		} else if ( friendsLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-weekly", HideNoRank, true, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-monthly", HideNoRank, true, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("elo", HideNoRank, true, HideNoRankError, false);
			}
		} else {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-weekly", HideNoRank, false, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("elo-monthly", HideNoRank, false, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("elo", HideNoRank, false, HideNoRankError, false);
			}
		}
	}

	/// <summary>
	/// Same flow as ShowEloLeaderboard, for the wins boards. This is also the board Start loads
	/// first.
	/// </summary>
	public void ShowWinsLeaderboard () {
		if ( this.loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		winLB = true;
		apLB = false;
		rankLB = false;
		eloLB = false;
		topBarSprite.color = new Color(84f/255f, 145f/255f, 1f);
		tabObject.transform.localPosition = new Vector3(-215, 275, 0);
		tabLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Leaderboards_Wins");

		loading = true;

		if ( !friendsLB && !youLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-weekly", HideNoRank, false, HideNoRankError, true);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-monthly", HideNoRank, false, HideNoRankError, true);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins", HideNoRank, false, HideNoRankError, true);
			}
		} else if ( friendsLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-weekly", HideNoRank, true, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-monthly", HideNoRank, true, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins", HideNoRank, true, HideNoRankError, false);
			}
		} else {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-weekly", HideNoRank, false, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins-monthly", HideNoRank, false, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("overall-wins", HideNoRank, false, HideNoRankError, false);
			}
		}
	}

	/// <summary>
	/// Same flow, for the XP boards named "rank".
	/// </summary>
	public void ShowRankLeaderboard () {
		if ( this.loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		winLB = false;
		apLB = false;
		rankLB = true;
		eloLB = false;
		topBarSprite.color = new Color(255f/255f, 116f/255f, 66f/255f);
		tabObject.transform.localPosition = new Vector3(65, 275, 0);
		tabLabel.text = "XP";

		loading = true;

		if ( !friendsLB && !youLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-weekly", HideNoRank, false, HideNoRankError, true);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-monthly", HideNoRank, false, HideNoRankError, true);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("rank", HideNoRank, false, HideNoRankError, true);
			}
		} else if ( friendsLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-weekly", HideNoRank, true, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-monthly", HideNoRank, true, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("rank", HideNoRank, true, HideNoRankError, false);
			}
		} else {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-weekly", HideNoRank, false, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("rank-monthly", HideNoRank, false, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("rank", HideNoRank, false, HideNoRankError, false);
			}
		}
	}

	/// <summary>
	/// Same flow, for the AP boards. Only the all-time name breaks the pattern: it is
	/// "achievement-points" instead of "ap".
	/// </summary>
	public void ShowAPLeaderboard () {
		if ( this.loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		winLB = false;
		apLB = true;
		rankLB = false;
		eloLB = false;
		topBarSprite.color = new Color(123f/255f, 232f/255f, 87f/255f);
		tabObject.transform.localPosition = new Vector3(-75, 275, 0);
		tabLabel.text = "AP";

		loading = true;

		if ( !friendsLB && !youLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-weekly", HideNoRank, false, HideNoRankError, true);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-monthly", HideNoRank, false, HideNoRankError, true);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("achievement-points", HideNoRank, false, HideNoRankError, true);
			}
		} else if ( friendsLB ) {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-weekly", HideNoRank, true, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-monthly", HideNoRank, true, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("achievement-points", HideNoRank, true, HideNoRankError, false);
			}
		} else {
			if ( weekly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-weekly", HideNoRank, false, HideNoRankError, false);
			} else if ( monthly ) {
				LeaderboardManager.Instance.ShowLeaderboard("ap-monthly", HideNoRank, false, HideNoRankError, false);
			} else {
				LeaderboardManager.Instance.ShowLeaderboard("achievement-points", HideNoRank, false, HideNoRankError, false);
			}
		}
	}

	/// <summary>
	/// Scope handlers set or clear the scope flags, highlight one of the three scope buttons and
	/// reload the current metric. Because exactly one metric flag is true, the final else reaches
	/// ShowRankLeaderboard only when rankLB is set.
	/// </summary>
	public void OverallPressed () {
		if ( loading ) {
			return;
		}

		friendsLB = false;
		youLB = false;
		friendsButton.alpha = .4f;
		youButton.alpha = .4f;
		globalButton.alpha = 1f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	public void YouPressed () {
		if ( loading ) {
			return;
		}

		friendsLB = false;
		youLB = true;
		youButton.alpha = 1f;
		globalButton.alpha = .4f;
		friendsButton.alpha = .4f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	public void FriendsPressed () {
		if ( loading ) {
			return;
		}

		friendsLB = true;
		youLB = false;
		friendsButton.alpha = 1f;
		youButton.alpha = .4f;
		globalButton.alpha = .4f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	/// <summary>
	/// Period handlers work the same way for all time, monthly and weekly, and leave the scope and
	/// metric unchanged.
	/// </summary>
	public void AllTimePressed () {
		if ( loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);


		weekly = false;
		monthly = false;
		allTimeButton.alpha = 1f;
		thisMonthButton.alpha = .4f;
		thisWeekButton.alpha = .4f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	public void MonthlyPressed () {
		if ( loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		weekly = false;
		monthly = true;
		allTimeButton.alpha = .4f;
		thisMonthButton.alpha = 1f;
		thisWeekButton.alpha = .4f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	public void WeeklyPressed () {
		if ( loading ) {
			return;
		}

		noRankLabel.gameObject.SetActive(true);

		weekly = true;
		monthly = false;
		allTimeButton.alpha = .4f;
		thisMonthButton.alpha = .4f;
		thisWeekButton.alpha = 1f;

		if ( winLB ) {
			ShowWinsLeaderboard();
		} else if ( eloLB ) {
			ShowEloLeaderboard();
		} else if ( apLB ) {
			ShowAPLeaderboard();
		} else {
			ShowRankLeaderboard();
		}
	}

	/// <summary>
	/// Error callback: unlocks input but leaves the no-rank label visible.
	/// </summary>
	void HideNoRankError() {
		this.loading = false;
	}

	/// <summary>
	/// Success callback: unlocks input and hides the no-rank label that was shown when the request
	/// began.
	/// </summary>
	void HideNoRank () {
		this.loading = false;
		noRankLabel.gameObject.SetActive(false);
	}
}
