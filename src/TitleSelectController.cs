/*
 * Drives a dropdown for choosing the player's title. Start fills the grid from the comma-separated
 * UnlockedTitles pref, and OnEnable resets the list to closed and shows the saved title and
 * avatar. A row press saves the title, sends it to the network account, closes the list and sets
 * the avatar.
 */
using UnityEngine;

public class TitleSelectController : MonoBehaviour {

	public UIGrid grid;
	public UIScrollView scrollView;
	public GameObject panelShow;
	public UISprite arrowButton;
	public UILabel titleLabel;
	public UISprite avatar;

	public GameObject titleObjectPrefab;


	bool closed=true;

	void Start () {


		PopulateTitles();
	}

	void OnEnable(){
		closed=true;
		arrowButton.spriteName = "BattlePopup_DropdownUp";
		titleLabel.text = PlayerPrefs.GetString("PlayerTitle", "Recruit");
		avatar.spriteName = PlayerPrefs.GetString("PlayerAvatar", "");
		panelShow.SetActive(false);
		scrollView.ResetPosition();
	}

	public void ArrowButtonPressed(){

		if(closed){
			closed = false;
			arrowButton.spriteName = "BattlePopup_DropdownDown";
			panelShow.SetActive(true);
		}else{
			closed=true;
			arrowButton.spriteName = "BattlePopup_DropdownUp";
			panelShow.SetActive(false);
		}
	}

	private void PopulateTitles(){

		foreach(Transform child in grid.transform){
			Destroy(child.gameObject);
		}

		string[] titles = PlayerPrefs.GetString("UnlockedTitles", "").Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
		// One-character titles are skipped but keep their index, so striping follows the original
		// position; e.g. "Recruit,,Knight" splits into two titles at indexes 0 and 1.
		for(int i=0; i<titles.Length; i++){
			if(titles[i].Length>1){
				GameObject o  = (GameObject) Instantiate(titleObjectPrefab);
				o.transform.parent = grid.transform;
				o.transform.localScale = Vector3.one;
				o.transform.name = titles[i];
				o.GetComponent<TitleObject>().Init(titles[i], i, this);
			}

			grid.repositionNow = true;
		}
	}

	public void TitleSelected(string title){
		titleLabel.text = title;
		PlayerPrefs.SetString("PlayerTitle", title);
		NNetworkAccount.NetworkAccount.Instance.ChangeTitle(PlayerPrefs.GetString("PlayerTitle", "Recruit"), null);
		// This toggles rather than closes, so it assumes the list is open.
		ArrowButtonPressed();

		foreach(Trophy t in TrophyManager.achievements){
			// The first trophy whose Name matches supplies the avatar; with no match the avatar
			// stays as it was.
			if(t.Name == title){
				avatar.spriteName = t.spriteName;
				PlayerPrefs.SetString("PlayerAvatar", t.spriteName.ToString());
				break;
			}
		}
	}
}
