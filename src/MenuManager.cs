/*
 * Drives a slide-in side menu. Show activates the panel, fades in the shade and tweens the panel
 * to the origin. Hide tweens it off to the left, and Reset later deactivates both the panel and
 * this object. Most button handlers check the isShowing and animating flags, so presses while
 * hidden or mid-tween open nothing. Handlers that open another screen set the static otherMenuOpen
 * flag, which ResetOther clears after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;
using NNetworkAccount;
using NSceneLoader;
using NBuildScreen;

public class MenuManager : MonoBehaviour {

	public GameObject mainPanel;
	public UISprite shade;
	public GameObject settingsPrefab;
	public GameObject friendsPrefab;
	public GameObject trophyPrefab;
	public GameObject storePrefab;
	public GameObject lbPrefab;

	public UILabel playerCount;
	/// <summary>
	/// Seconds since the last player count refresh. Update sets it back to zero once it passes
	/// five.
	/// </summary>
	float timeC = 0.0f;

	private bool isShowing = false;
	private bool animating = false;
	
	/// <summary>
	/// Assigned in Awake so the static ResetOther can reach the live component. A later Awake on
	/// another copy overwrites it.
	/// </summary>
	public static MenuManager instance = null;
	
	/// <summary>
	/// Start and Show clear this flag, and the screen-opening handlers set it.
	/// </summary>
	public static bool otherMenuOpen = false;
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		otherMenuOpen = false;
	}

	void Update()
	{
		// Checked before deltaTime is added, so the label stays empty until timeC first exceeds 5
		// seconds.
		if(timeC>5){
			timeC = 0;
			playerCount.text = "Players Online: " + PunsNetworkManager.Instance().PlayersInLobby;
		}
		timeC += Time.deltaTime;

	}

	public void Show()
	{
		if(!isShowing)
		{
			otherMenuOpen = false;
			isShowing = true;
			mainPanel.SetActive(true);
			animating = true;
			// Clears animating after 0.4 s, just before the 0.5 s slide ends, so Hide and the
			// buttons respond from then on.
			Invoke("Unanimate", 0.4f);			
			TweenAlpha.Begin(shade.gameObject, 0.5f, 1f);
			iTween.MoveTo(mainPanel, iTween.Hash("islocal", true, "position", new Vector3(0f, 0f, 0f), "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	public void Hide()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		if(isShowing && !animating)
		{
			isShowing = false;
			animating = true;
			TweenAlpha.Begin(shade.gameObject, 0.3f, 0f);
			iTween.MoveTo(mainPanel, iTween.Hash("islocal", true, "position", new Vector3(-400f, 0f, 0f), "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo));
			// Runs after the 0.3 s slide so the panel is not switched off mid-tween. It also
			// clears animating, so a later Show can start.
			Invoke("Reset", 0.4f);
		}
	}
	
	private void Reset()
	{
		animating = false;
		mainPanel.SetActive(false);
		// Once this object is inactive, Update stops refreshing the count until the object is
		// reactivated.
		this.gameObject.SetActive(false);
	}
	
	private void Unanimate()
	{
		animating = false;
	}
	

	public void HelpShiftPressed()
	{
		Dictionary<string, object> config = new Dictionary<string, object>();  
		config.Add("presentFullScreenOniPad", "no");
		config.Add("requireEmail", "no");
		config.Add("enableInAppNotification", "yes");
		config.Add("hideNameAndEmail", "yes");
		config.Add("enableFullPrivacy", "yes");
		config.Add("conversationPrefillText", "UserID: "+NetworkAccount.Instance.Username+" - I need help with " );
		
		GameDataManager.Instance().help.setUserIdentifier(NetworkAccount.Instance.Username);
		GameDataManager.Instance().help.showFAQs(config);
		
	}
	
	public void CraftingPressed()
	{
		// Runs before the visibility gate, so the tutorial is notified even when the menu is
		// hidden or animating.
		if(PlayerPrefs.GetInt("TutorialCraftLoadStepFinished", 0) == 2)
			TutorialManager.Instance.Done(0);
		
		if(!animating && isShowing)
		{
			SceneLoader.Instance.LoadScene("Crafting");
		}
	}
	
	public void FriendsPressed()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		
		// With no network reachability the press is ignored silently.
		if(!animating && isShowing && Application.internetReachability != NetworkReachability.NotReachable)
		{
			otherMenuOpen = true;
			GameObject friendsListGO = (GameObject) Instantiate(friendsPrefab);
			// The new screen is made a sibling of this menu, so Reset deactivating this object
			// does not hide it. Scale and position are reset after reparenting.
			friendsListGO.transform.parent = this.transform.parent;
			friendsListGO.SetActive(true);
			friendsListGO.transform.localScale = Vector3.one;
			friendsListGO.transform.localPosition = Vector3.zero;
			friendsListGO.GetComponent<FriendsListController>().Init(null);
		}
	}

	public void LeaderboardPressed()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		
		if(!animating && isShowing)
		{
			otherMenuOpen = true;
			
			FlurryAnalytics.Instance().LogEvent("Leaderboard_Opened");
			LeaderboardManager.Instance.OpenLeaderboards();
		}
	}

	
	public void StorePressed()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}

		if(!animating && isShowing)
		{
			otherMenuOpen = true;
			FFIAPManager.Instance.ShowStore();
		}
	}

	public static void ResetOther()
	{
		if(instance)
		{
			// The delay needs a MonoBehaviour, hence the instance. If instance is null or
			// destroyed, nothing is scheduled and the flag stays set.
			instance.Invoke("ResetOther2", 0.2f);
		}
	}
	
	void ResetOther2()
	{
		otherMenuOpen = false;
	}
	
	/// <summary>
	/// Unlike the other screens, this one neither checks the tutorial lock nor sets otherMenuOpen.
	/// </summary>
	public void CodexPressed()
	{
		if(!animating && isShowing)
		{
			FlurryAnalytics.Instance().LogEvent("News_Opened");
			
			BuildScreen.Instance.newsWindow.SetActive(true);
		}
	}
	
	public void TrophyPressed()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		
		if(!animating && isShowing)
		{
			otherMenuOpen = true;
			GameObject trophyGO = (GameObject) Instantiate(trophyPrefab);
			trophyGO.transform.parent = this.transform.parent;
			trophyGO.SetActive(true);
			trophyGO.transform.localScale = Vector3.one;
			trophyGO.transform.localPosition = Vector3.zero;
			trophyGO.GetComponent<AchievementPanel>().Init();
		}
	}
	
	public void SettingsPressed()
	{
		if(TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		
		if(!animating && isShowing)
		{
			otherMenuOpen = true;
			GameObject settingsGO = (GameObject) Instantiate(settingsPrefab);
			settingsGO.transform.parent = this.transform.parent;
			settingsGO.SetActive(true);
			settingsGO.transform.localScale = Vector3.one;
			settingsGO.transform.localPosition = Vector3.zero;
			settingsGO.GetComponent<SettingsManager>().SettingsPressed();
		}
	}

}
