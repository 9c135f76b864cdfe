/*
 * Drives the main menu. Start initializes the Facebook SDK if needed, starts polling for a server
 * news message, and pushes the locally stored experience and title to the account. The Facebook
 * path runs from OnInitComplete to OnLoggedIn to a profile request, whose callback retries once on
 * error. Button handlers open the daily, friends, trophy and settings panels, or hand off to the
 * scene loader, store, leaderboards or purchase restore. The daily and friends panels open only
 * when the device reports some network reachability.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using System.Collections.Generic;

public class MenuController : MonoBehaviour 
{	
	public SettingsManager settingsMenu;
	public GameObject loadingScreen;
	public GameObject dailyScreen;
	public GameObject friendScreen;
	public GameObject trophyScreen;
	/// <summary>
	/// Set on the first failure and never reset, so the profile request is retried at most once for
	/// this component's lifetime.
	/// </summary>
	private bool profileRequestRetried;

	void Start()
	{
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(this.OnInitComplete, this.OnHideUnity);
        }

		StartCoroutine(LoadNews());

		// When nothing is stored these default to 0 experience and the title "Recruit". Neither
		// call passes a callback.
		NNetworkAccount.NetworkAccount.Instance.ChangeRank(PlayerPrefs.GetInt("PlayerExperience", 0), null);
		NNetworkAccount.NetworkAccount.Instance.ChangeTitle(PlayerPrefs.GetString("PlayerTitle", "Recruit"), null);

		if(LevelManager.levelUpThisGame == true)
		{
			LevelManager.levelUpThisGame = false;
		}
	}

	IEnumerator LoadNews()
	{
		// Polls every 2 seconds until a server message arrives. If none arrives, the coroutine
		// keeps waiting while the object is alive.
		while(string.IsNullOrEmpty( GameDataManager.Instance ().serverMsg ) )
		{
			yield return new WaitForSeconds(2f);
		}

		int newsCount = PlayerPrefs.GetInt("NewsCount",0);

		int currentCount = GameDataManager.Instance().serverMsgCount;

		// The message shows only when the server count exceeds the stored count. For example,
		// stored 3 and server 4 shows it once and stores 4; the next time, 4 against 4 shows
		// nothing. The count is saved before the popup appears.
		if(currentCount > newsCount)
		{
			PlayerPrefs.SetInt("NewsCount",currentCount);
			PlayerPrefs.Save();
			NorraRel.BBPopUpManager.Instance.ShowMessage(GameDataManager.Instance ().serverMsg
			                                            , Done
			                                            , null
			                                            , false
			                                            , false
			                                            , null);

		}
	}

	void Done()
	{

	}

	//Latests code for Facebook Callbacks.

	private void OnInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		// A profile request is made only when a user is already logged in; this code starts no
		// login itself.
		if(FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
	}
	
	private void OnLoggedIn()
	{
		// Asks for the user's id and first name, up to 500 friends with their first name, id and
		// installed flag, and app requests.
		FB.API("/me?fields=id,first_name,friends.limit(500).fields(first_name,id,installed),apprequests",
		       Facebook.HttpMethod.GET, APICallback);
	}

	private void OnHideUnity(bool isGameShown)
	{
		// Freezes game time while the Facebook UI hides the game and restores normal speed when it
		// returns.
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}
	
	/// <summary>
	/// An error retries the same request straight away, at most once. A successful
	/// result is ignored.
	/// </summary>
	private void APICallback(FBResult result)
	{
		if (result.Error != null)
		{
			Debug.LogError(result.Text);
			if (profileRequestRetried)
			{
				return;
			}
			profileRequestRetried = true;
			FB.API("/me?fields=id,first_name,friends.limit(500).fields(first_name,id,installed),apprequests",
			       Facebook.HttpMethod.GET, APICallback);
			// Let's just try again
			return;
		}
	}


	/// <summary>
	/// Plays the pressed.
	/// </summary>
	public void PlayPressed()
	{
		// The loading screen is shown before the scene load starts.
		loadingScreen.SetActive (true);
		NSceneLoader.SceneLoader.Instance.LoadScene( "Build" );
	}

	/// <summary>
	/// Crafting the pressed.
	/// </summary>
	public void CraftingPressed()
	{
		loadingScreen.SetActive (true);
		NSceneLoader.SceneLoader.Instance.LoadScene( "Crafting" );
	}

	/// <summary>
	/// Shops the pressed.
	/// </summary>
	public void StorePressed()
	{
		FFIAPManager.Instance.ShowStore();
	}

	public void LeaderboardsPressed()
	{
		LeaderboardManager.Instance.OpenLeaderboards();
	}

	/// <summary>
	/// Settingses the pressed.
	/// </summary>
	public void SettingsPressed()
	{
		// The settings object is activated before SettingsPressed is called on it.
		settingsMenu.gameObject.SetActive(true);
		settingsMenu.SettingsPressed();
	}

	/// <summary>
	/// Only logs the error text; a successful result is ignored.
	/// </summary>
	void LoginCallback(FBResult result)
	{
		if(result.Error != null)
		{
			Debug.Log(result.Text);
		}
	}

	/// <summary>
	/// Settingses the closed.
	/// </summary>
	public void SettingsClosed()
	{
		settingsMenu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Infoes the pressed.
	/// </summary>
	public void InfoPressed()
	{
		NSceneLoader.SceneLoader.Instance.LoadScene( "Codex" );
	}

	/// <summary>
	/// Restores the pressed.
	/// </summary>
	public void RestorePressed()
	{
		Unibiller.restoreTransactions();
	}

	public void DailyPressed()
	{
		// This only checks that some network route exists. When none does, the press does nothing.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The panel is activated before Init so it is visible when Init resets its
			// sub-screens.
			dailyScreen.SetActive (true);
			dailyScreen.GetComponent<DailyRewardController> ().Init ();
		}
	}

	public void FriendsPressed()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			friendScreen.SetActive (true);
			friendScreen.GetComponent<FriendsListController> ().Init ();
		}
	}

	public void TrophyPressed()
	{
		// Unlike the daily and friends panels, this opens without a reachability check.
		trophyScreen.SetActive (true);
		trophyScreen.GetComponent<AchievementPanel> ().Init ();
	}
} 
