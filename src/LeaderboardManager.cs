/*
 * Builds a leaderboard window and fills it from Hydra leaderboard queries. The window prefab is
 * created the first time either public method runs, and its UIGrid is cached in grid, so later
 * calls reuse that window whichever root they name. Each call first destroys the old rows and
 * hides the grid. ShowLeaderboard then sends one query; when the response arrives it adds one row
 * per entry, shows the grid and resets the scroll view. The static Instance is set in Awake and is
 * null until then.
 */
using UnityEngine;

public class LeaderboardManager : MonoBehaviour {
	
	private static LeaderboardManager instance;

	public GameObject LeaderboardWindowPrefab;
	public GameObject LeaderboardEntryPrefab;

	public static LeaderboardManager Instance{
		get{return instance;}
	}

	/// <summary>
	/// Grid of the cached window: null until a window is created, then shared by both public
	/// methods.
	/// </summary>
	private UIGrid grid;

	void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		
	}

	public void OpenLeaderboards(){
		if(grid == null){
			GameObject UIRoot  = GameObject.Find ("BuildScreenUIRoot");
			if(UIRoot==null){
				return;
			}
			GameObject o = NGUITools.AddChild (UIRoot,LeaderboardWindowPrefab);
			grid = o.GetComponentInChildren<UIGrid>();
		}

		//Clear old entries
		if(grid.transform.childCount > 0){
			// Destroy is deferred to the end of the frame, so removing children while iterating
			// the transform does not disturb the enumeration.
			foreach(Transform child in grid.transform){
				Destroy(child.gameObject);
			}
		}
		grid.gameObject.SetActive(false);
	}

	/// <summary>
	/// The friends flag wins over overall, and with neither set the entries around the player are
	/// fetched; for example friends=false with overall=true fetches the full board through Show.
	/// callback fires only for a non-empty result, and errorCallback fires on a request error or an
	/// empty result.
	/// </summary>
	public void ShowLeaderboard(string slg = "overall-wins", System.Action callback = null, bool friends = false, System.Action errorCallback = null, bool overall = false){
		if(grid == null){
			// Unlike OpenLeaderboards, this creates the window under the object named UIRoot.
			GameObject UIRoot  = GameObject.Find ("UIRoot");
			if(UIRoot==null){
				return;
			}
			GameObject o = NGUITools.AddChild (UIRoot,LeaderboardWindowPrefab);
			grid = o.GetComponentInChildren<UIGrid>();
		}

		//Clear old entries
		if(grid.transform.childCount > 0){
			foreach(Transform child in grid.transform){
				Destroy(child.gameObject);
			}
		}
		grid.gameObject.SetActive(false);

		// Requests the first page of results.
		AgoraGames.Hydra.Models.LeaderboardOptions lbo = new AgoraGames.Hydra.Models.LeaderboardOptions().SetPage(0);

		if(!friends && !overall){
			AgoraGames.Hydra.Client.Instance.Leaderboards.AroundMe(slg, lbo, new AgoraGames.Hydra.Services.LeaderboardsService.LeaderboardEntriesListHandler ((System.Collections.Generic.List<AgoraGames.Hydra.Models.LeaderboardEntry> entries, AgoraGames.Hydra.Request request) => {
				// On error no rows are built; an empty result still shows the grid, just with no
				// rows.
				if(request.HasError()){
					if(errorCallback != null){
						errorCallback();
					}
					return;
				}else{
					if(callback != null && entries.Count > 0){
						callback();
					} else if(entries.Count <= 0 && errorCallback != null){
						errorCallback();
					}
				}

				foreach(AgoraGames.Hydra.Models.LeaderboardEntry e in entries){
					GameObject o = NGUITools.AddChild(grid.gameObject, LeaderboardEntryPrefab);
					LeaderboardEntryController entry = o.GetComponent<LeaderboardEntryController>();
					entry.nameLabel.text = e.Profile.Account.Identity.UserName;
					// The row whose user name equals the signed-in account's name is tinted
					// magenta.
					if(e.Profile.Account.Identity.UserName.Equals(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName)){
						entry.nameLabel.color = Color.magenta;
					}
					// The custom "#" format prints no digit for zero, and "#.##" keeps at most two
					// decimals, e.g. 3.14159 shows as "3.14" and 7.5 as "7.5".
					entry.rankLabel.text = e.Rank.ToString("#");
					entry.scoreLabel.text = e.Score.ToString("#.##");
				}
				grid.gameObject.SetActive(true);		
				// repositionNow makes the grid lay out the new rows on its next update; the grid's
				// parent must carry a UIScrollView.
				grid.repositionNow = true;
				grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			}));
		}else if(friends){
			AgoraGames.Hydra.Client.Instance.Leaderboards.Friends(slg, lbo, new AgoraGames.Hydra.Services.LeaderboardsService.LeaderboardEntriesListHandler ((System.Collections.Generic.List<AgoraGames.Hydra.Models.LeaderboardEntry> entries, AgoraGames.Hydra.Request request) => {
				if(request.HasError()){
					if(errorCallback != null){
						errorCallback();
					}
					return;
				}else{
					if(callback != null && entries.Count > 0){
						callback();
					} else if(entries.Count <= 0 && errorCallback != null){
						errorCallback();
					}
				}

				foreach(AgoraGames.Hydra.Models.LeaderboardEntry e in entries){
					GameObject o = NGUITools.AddChild(grid.gameObject, LeaderboardEntryPrefab);
					LeaderboardEntryController entry = o.GetComponent<LeaderboardEntryController>();
					entry.nameLabel.text = e.Profile.Account.Identity.UserName;
					if(e.Profile.Account.Identity.UserName.Equals(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName)){
						entry.nameLabel.color = Color.magenta;
					}
					entry.rankLabel.text = e.Rank.ToString("#");
					entry.scoreLabel.text = e.Score.ToString("#.##");
				}
				grid.gameObject.SetActive(true);		
				grid.repositionNow = true;
				grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			}));
		}else{
			AgoraGames.Hydra.Client.Instance.Leaderboards.Show(slg, lbo, new AgoraGames.Hydra.Services.LeaderboardsService.LeaderboardEntriesListHandler ((System.Collections.Generic.List<AgoraGames.Hydra.Models.LeaderboardEntry> entries, AgoraGames.Hydra.Request request) => {
				if(request.HasError()){
					if(errorCallback != null){
						errorCallback();
					}
					return;
				}else{
					if(callback != null && entries.Count > 0){
						callback();
					} else if(entries.Count <= 0 && errorCallback != null){
						errorCallback();
					}
				}

				foreach(AgoraGames.Hydra.Models.LeaderboardEntry e in entries){
					GameObject o = NGUITools.AddChild(grid.gameObject, LeaderboardEntryPrefab);
					LeaderboardEntryController entry = o.GetComponent<LeaderboardEntryController>();
					entry.nameLabel.text = e.Profile.Account.Identity.UserName;
					if(e.Profile.Account.Identity.UserName.Equals(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName)){
						entry.nameLabel.color = Color.magenta;
					}
					entry.rankLabel.text = e.Rank.ToString("#");
					entry.scoreLabel.text = e.Score.ToString("#.##");
				}
				grid.gameObject.SetActive(true);		
				grid.repositionNow = true;
				grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			}));
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
