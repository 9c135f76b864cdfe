/*
 * Handles the login event: connects to Photon, shows a syncing popup and loads remote game data,
 * then compares versions. If the stored game version is behind the server's required version, it
 * shows an update message box, ends the Hydra session and logs out. Otherwise it loads the Build
 * scene. Listen and StopListening attach the handler to the event system component on the same
 * object.
 */
using UnityEngine;
using AgoraGames.Hydra;
using static AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;

namespace NLoginScreen 
{
public class LoginScreen : NListeningComponent.ListeningComponent 
{
	static HydraRequestHandler mq;
	
	//Login the player
	private void OnLogin(object sender, NEventSystem.EventMessage message){

		PunsNetworkManager.Instance().ConnectToPhoton();
		NorraRel.BBPopUpManager.Instance.ShowLoading( LocalizationController.Instance().LocalizedString( "LOC_KEY_Syncing" ) );
		GameDataManager.Instance ().GetRemoteGamePlayData(CompletedDataLoad);
	}
	
	void Done()
	{}
	
	//This is to set the version so players cant overwrite the new version.
	void CompletedDataLoad()
	{
		// Only ever raises the stored version to the app's; for example, stored 3 and app 5 stores
		// 5, while a stored value above the app's is kept.
		if(PlayerPrefs.GetInt("GameVersion") < GameDataManager.Instance().GameVersion)
		{
			PlayerPrefs.SetInt("GameVersion",GameDataManager.Instance().GameVersion);
			PlayerPrefs.Save();
		}
		
		// For example, with app version 5 and server version 6 the update path runs; with server
		// version 5 the Build scene loads.
		int playerGameVersion = PlayerPrefs.GetInt("GameVersion",GameDataManager.Instance().GameVersion);
		
		if (	playerGameVersion < GameDataManager.Instance().ServerGameVersion)
		{
			string urlApp = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
			NativeDialogs.Instance.ShowMessageBox("Update Required"
			                                      , "Fortress Fury has been improved! Update your app to continue playing."
			                                      , new string[]{"Ok"}
			                                      , false
			                                      , delegate(string button) {
				// The message box's Ok button opens the store page.
				Application.OpenURL(urlApp);
			}
			                                      );
			
			
			Client.Instance.EndSession(
				delegate(Request req)
				{
					// Logout runs only inside the EndSession completion delegate, after the
					// session has ended.
					Client.Instance.Logout();
				}
			);
			// The loading popup is hidden only on this path; on the other path it stays up while
			// Build loads.
			NorraRel.BBPopUpManager.Instance.HideLoading();
		}
		else
		{
			NSceneLoader.SceneLoader.Instance.LoadScene( "Build" );
		}
	}

	protected override void Listen()
	{
		NEventSystem.EventSystem eventSystem = GetComponent< NEventSystem.EventSystem >();
		
		// Without an event system on this object the login handler is never attached.
		if( eventSystem != null )
		{
			eventSystem.Listen( NEventSystem.EEventType.LOGIN, OnLogin );
		}
	}
	
	protected override void StopListening()
	{
		NEventSystem.EventSystem eventSystem = GetComponent< NEventSystem.EventSystem >();
		
		if( eventSystem != null )
		{
			eventSystem.StopListening( NEventSystem.EEventType.LOGIN, OnLogin );
		}
	}
}
	
}
