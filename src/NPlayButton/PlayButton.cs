/*
 * Starts a battle from the build screen, using the tower handed over by BuildScreenUI. For solo
 * play, an incoming friend match or a newly created friend match, it saves the tower to slot 0,
 * detaches it and keeps it across the scene load, records the build end time, fires
 * BuildEndMessage and loads nextScene. When enabled while a custom match is pending, it disables
 * and dims both itself and the practice button. Friend matches are created asynchronously, and a
 * flag blocks repeat requests until a callback arrives.
 */
using UnityEngine;
using AgoraGames.Hydra.Models;
using NBuildScreenUI;
using NSceneLoader;
using NNetworkAccount;
using NBuildScreen;
using NEventSystem;
using NGridBuilding;
using NUtilities;

namespace NPlayButton {
	public class PlayButton : MonoBehaviour {

		[SerializeField]
		private string nextScene;

		[SerializeField]
		private UILabel playFriendsLabel;

		[SerializeField]
		private GameObject praticeButton;

		GameObject tower;

		public GameObject Tower {
			get{ return tower; }
			set{ tower = value; }
		}

		void Start() {
		}
		
		void OnEnable() {

			// Any exception thrown while setting up the label and buttons is discarded, leaving
			// them in their current state.
			try {

				if(NetworkAccount.Instance.customMatch != null && playFriendsLabel != null) {
					
					playFriendsLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_PlayFriend") + " (" + NetworkAccount.Instance.PendingInviteMatch.Player.Identity.UserName + ")";
					collider.enabled = false;
					gameObject.GetComponent<UISprite>().alpha = 0.5f;
					praticeButton.collider.enabled = false;
					praticeButton.GetComponent<UISprite>().alpha = 0.5f;
				} else 
				{
					// Only this button's collider is re-enabled here; the practice button is not
					// restored on this path.
					collider.enabled = true;
				}
			}
			catch
			{

			}
		}
		
		public GameObject friendPanel;

		private bool friendSelectedPressed = false;
		
		public void Play() {

			// A ping above 500 ms blocks matchmaking with a message. A ping from 301 to 500 ms
			// shows a warning but continues, so a ping of 350 warns and still plays.
			if (PhotonNetwork.GetPing() > 500)
			{
				NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_PoorNetworkForMatchMaking"), null, null, false, false, null, 8f);
				FlurryAnalytics.Instance().LogEvent( "Elo-MatchMaking_Prevented_Bad_Connection" );
				return;
			}
			else if (PhotonNetwork.GetPing() > 300)
			{
				NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_PoorNetworkWarningForMatchMaking"), null, null, false, false, null, 10f);
				FlurryAnalytics.Instance().LogEvent( "Elo-MatchMaking_Warning_Bad_Connection" );
			}

			//Save the senor cap
			NetworkAccount.Instance.SaveTower( GridBuilding.PlayerBuilding, 0 );

			//Nullify the custom match
			NetworkAccount.Instance.customMatch = null;

			// The tower is detached so that DontDestroyOnLoad, which applies to root objects,
			// keeps it alive into the next scene.
			if( tower ) {
				tower.transform.parent = null;
				DontDestroyOnLoad( tower );
			}
			
			BuildScreen.Instance.EndTime = Util.UnixTime;
			
			EventSystem.GlobalFire( gameObject, new BuildEndMessage( BuildScreen.Instance.EndTime - BuildScreen.Instance.StartTime ) );
			
			SceneLoader.Instance.LoadScene( nextScene );
		}

		/// <summary>
		/// The friend panel is shown in both branches. An existing custom match, meaning a received
		/// game, launches at once. Otherwise the friends list is given this button so that a choice
		/// can reach FriendSelected.
		/// </summary>
		public void PlayFriend() {
			friendPanel.SetActive( true );

			//Check if someone sent us a game
			if(NetworkAccount.Instance.customMatch != null) {
				
				if( tower ) {
					tower.transform.parent = null;
					DontDestroyOnLoad( tower );
				}
				
				BuildScreen.Instance.EndTime = Util.UnixTime;
				
				EventSystem.GlobalFire( gameObject, new BuildEndMessage( BuildScreen.Instance.EndTime - BuildScreen.Instance.StartTime ) );
				
				SceneLoader.Instance.LoadScene( nextScene );
			}
			else {
				friendPanel.GetComponent<FriendsListController>().Init(this);
			}
		}

		/// <summary>
		/// The flag blocks repeat presses until the match is created or fails. If the name is the
		/// player's own, the flag is cleared and the cover removed.
		/// </summary>
		public void FriendSelected( string name ) {
			
			if( friendSelectedPressed ) {
				return;
			}

			friendSelectedPressed = true;

			NorraRel.BBPopUpManager.Instance.controller.ShowFullScreenCover(LocalizationController.Instance().LocalizedString("LOC_KEY_FM_SetupMatch"));
			
			if( name != AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName ) {

				// The tower is saved and preserved before the asynchronous match request. Exactly
				// one of the two callbacks then clears the repeat-press flag.
				NetworkAccount.Instance.SaveTower( GridBuilding.PlayerBuilding, 0 );
				
				if( tower ) {
					tower.transform.parent = null;
					DontDestroyOnLoad( tower );
				}
				
				//Start the match with this guy
				NetworkAccount.Instance.StartMatchWithUser( name, MatchCreationFailed, MatchCreatedLaunch );
			}
			else {
				friendSelectedPressed = false;
				NorraRel.BBPopUpManager.Instance.controller.HideFullScreenCover();
			}
		}

		/// <summary>
		/// This runs once the match exists: it clears the flag, records the build duration and
		/// loads the scene. The full-screen cover is not hidden on this path.
		/// </summary>
		public void MatchCreatedLaunch() {
			
			friendSelectedPressed = false;

			BuildScreen.Instance.EndTime = Util.UnixTime;
			
			EventSystem.GlobalFire( gameObject, new BuildEndMessage( BuildScreen.Instance.EndTime - BuildScreen.Instance.StartTime ) );

			SceneLoader.Instance.LoadScene( nextScene );
		}

		/// <summary>
		/// This undoes the setup state: it clears the flag, removes the cover and shows a username
		/// error whose dismissal callback does nothing.
		/// </summary>
		public void MatchCreationFailed()
		{
			friendSelectedPressed = false;

			NorraRel.BBPopUpManager.Instance.controller.HideFullScreenCover();
			NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Username_Error"), Done);
			
			Debug.LogError("Match Failed Triggered");
		}

		private void Done()
		{
		}
	}
}
