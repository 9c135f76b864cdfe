/*
 * Picks each leaderboard row's background from the parity of its rank text: even ranks get scroll
 * A and odd ranks get scroll B.
 */
using UnityEngine;

public class LeaderboardEntryController : MonoBehaviour {

	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UISprite bg;

	void Start () {
		if(int.Parse(rankLabel.text) % 2 == 0){
			bg.spriteName = "Leaderboard_ScrollA";
		}else{
			bg.spriteName = "Leaderboard_ScrollB";
		}
	}
}
