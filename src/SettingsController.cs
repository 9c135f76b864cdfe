/*
 * Drives a settings screen whose buttons change the player's password, username or recovery email
 * through the Hydra client, request account recovery, switch to code-entry login, and generate a
 * one-time transfer code. Each action checks its input field first, shows a loading overlay from
 * the popup manager, and sends an asynchronous request. The request's callback then replaces the
 * overlay with a localized result message whose dismiss action is Done. Successful changes are
 * also written to PlayerPrefs so later logins can reuse them. A username change additionally ends
 * the session, logs out and returns to the Login scene.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour {
	public UILabel userNameLabel;
	public UIInput passwordLabel;
	public UILabel emailLabel;

	static AgoraGames.Hydra.Client.HydraRequestHandler ms;
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Refills the name and email fields from the signed-in account each time the screen is shown,
	/// so edits abandoned on an earlier visit are discarded.
	/// </summary>
	void OnEnable () {
		userNameLabel.text = AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName;
		emailLabel.text = AgoraGames.Hydra.Client.Instance.MyAccount.Identity.Email;
	}

	void Update () {
	
	}

	public void SetPassword()
	{
		// Null and empty values are rejected locally, so no request is sent; whitespace-only input
		// still goes to the server.
		if(passwordLabel.value == null || passwordLabel.value == string.Empty)
		{
			NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Blank"), new System.Action(Done));
		}
		else
		{
			NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Updating"));
			AgoraGames.Hydra.Client.Instance.MyAccount.SetPassword(passwordLabel.value, delegate(AgoraGames.Hydra.Request request) {
				if(request.HasError() == true)
				{
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Error"), new System.Action(Done));
				}
				else
				{
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Updated"), new System.Action(Done));
					// The field is read when the callback runs, not when the request was sent, so
					// the saved value is whatever the field holds at that moment.
					PlayerPrefs.SetString("SavedPassword", passwordLabel.value);
					PlayerPrefs.Save();
				}
				
				NorraRel.BBPopUpManager.Instance.HideLoading();
			});
			
		}
	}
	
	public void UpdateUsername()
	{
		if(userNameLabel.text == null || userNameLabel.text == string.Empty)
		{
			NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Username_Blank"), new System.Action(Done));
		}
		else
		{
			// Availability is checked first, and the identity update is only sent once the server
			// answers that the name is free.
			AgoraGames.Hydra.Client.Instance.Account.CheckUsername(userNameLabel.text, 
				new AgoraGames.Hydra.Services.AccountsService.CheckUsernameHandler(delegate(AgoraGames.Hydra.Services.CheckUsernameResponse response, AgoraGames.Hydra.Request request2)  {
				// A null response covers any failure of the check; the request argument is not
				// inspected.
				if(response == null)
				{
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_User_Error"), new System.Action(Done));
				}
				else
				{
					if(response.Result == true)
					{
						NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_User_Updating"));
						// The new identity carries only the typed username, unlike
						// SetRecoveryEmail, which resends the whole current identity.
						AgoraGames.Hydra.Models.Identity id = new AgoraGames.Hydra.Models.Identity(userNameLabel.text);
						AgoraGames.Hydra.Client.Instance.MyAccount.UpdateIdentity(id, delegate(AgoraGames.Hydra.Request request) {
						if(request.HasError() == true)
						{
							Debug.LogError ("Error: " + request.ErrorMessage);
								
							NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_User_Error"), new System.Action(Done));
							NorraRel.BBPopUpManager.Instance.HideLoading();
						}
						else
						{
							PlayerPrefs.SetString("SavedUsername", userNameLabel.text);
							NNetworkAccount.NetworkAccount.Instance.Username = userNameLabel.text;
							PlayerPrefs.Save();
								
							NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Disconnecting"));
							
							// Logout and the scene change wait for the end-session callback, which
							// runs them whether or not that request reports an error.
							AgoraGames.Hydra.Client.Instance.EndSession(new AgoraGames.Hydra.Client.HydraRequestHandler(
								delegate(AgoraGames.Hydra.Request req) 
								{
								AgoraGames.Hydra.Client.Instance.Logout();
								
								NSceneLoader.SceneLoader.Instance.LoadScene("Login");
								NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_User_Updated"), new System.Action(Done));
								
							}));
						}
						}
					);

					}
					else
					{
						NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Username_Taken"), new System.Action(Done));
					}
				}
			}));

		}

	}

	private void LogoutComplete()
	{
		NSceneLoader.SceneLoader.Instance.LoadScene("Login");
		NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_User_Updated"), new System.Action(Done));
	}

	public void SetRecoveryEmail()
	{
		if(emailLabel.text == null || emailLabel.text == string.Empty)
		{
			NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Blank1"), new System.Action(Done));
		}
		else
		{
			// The cached identity is changed before the request and stays changed if the update
			// fails.
			AgoraGames.Hydra.Client.Instance.MyAccount.Identity.Email = emailLabel.text;
			
			NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Updating"));
			
			AgoraGames.Hydra.Client.Instance.MyAccount.UpdateIdentity(AgoraGames.Hydra.Client.Instance.MyAccount.Identity, delegate(AgoraGames.Hydra.Request request) {
				if(request.HasError() == true)
				{
					Debug.LogError ("Error: " + request.ErrorMessage);
					
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Error"), new System.Action(Done));
					
				}
				else
				{
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Updated"), new System.Action(Done));
					
				}
				
				NorraRel.BBPopUpManager.Instance.HideLoading();
			});
		}
	}

	public void RecoverAccount()
	{
		if(emailLabel.text == null || emailLabel.text == string.Empty)
		{
			NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Blank2"), new System.Action(Done));
		}
		else
		{
			NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Recovering"));
			
			// The recovery request goes through the general account service, not MyAccount.
			AgoraGames.Hydra.Client.Instance.Account.RecoverAccount(emailLabel.text, delegate(AgoraGames.Hydra.Request request) {
				if(request.HasError() == true)
				{
					Debug.LogError ("Error: " + request.ErrorMessage);
					
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Error"), new System.Action(Done));
				}
				else
				{
					NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Email_Sent"), new System.Action(Done));
				}
				
				NorraRel.BBPopUpManager.Instance.HideLoading();
			});
		}

		// Logged after the if/else, so the event is recorded even when the email is blank and no
		// request is sent.
		FlurryAnalytics.Instance().LogEvent("Recover_Account_Requested");
	}

	public void LoadLoginHandler()
	{
		// Both flags are saved before the session ends, so they are already stored when the Login
		// scene loads.
		PlayerPrefs.SetString("RecoveryMode", "true");
		PlayerPrefs.SetString("CodeEntry", "true");
		PlayerPrefs.Save();
		
		NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Logging_Out"));

		AgoraGames.Hydra.Client.Instance.EndSession(new AgoraGames.Hydra.Client.HydraRequestHandler(
			delegate(AgoraGames.Hydra.Request req) 
			{
			NSceneLoader.SceneLoader.Instance.LoadScene("Login");
		}));
	}

	public void GenerateCode()
	{
		// The code is made before the dialog opens and is captured by the callbacks, so the code
		// set as the password is the same one shown to the player.
		string code = RandomString(10, "abcdefghijklmnopqrstuvwxyz0123456789");

		NativeDialogs.Instance.ShowMessageBox
			(
			"Attention", 
			LocalizationController.Instance().LocalizedString("LOC_KEY_Message_Code_Gen"),
			new string[]{"Generate", "Cancel"},
			false, 
			delegate(string button) 
			{
				// Only the Generate button does anything; Cancel closes the dialog and leaves the
				// password unchanged.
				if(button.Equals("Generate") == true)
				{
					NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Transfer_Updating"));
					AgoraGames.Hydra.Client.Instance.MyAccount.SetPassword(code, 
					delegate(AgoraGames.Hydra.Request request) 
					{
						if(request.HasError() == true)
						{
							NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Transfer_Error"), new System.Action(Done));
						}
						else
						{
							// The code becomes the saved password, and the dialog shows it once.
							// The later PlayerPrefs.Save stores it to disk.
							PlayerPrefs.SetString("SavedPassword", code);

							NativeDialogs.Instance.ShowMessageBox
								(
									"IMPORTANT", 
									LocalizationController.Instance().LocalizedString("LOC_KEY_Message_Code_Gen_OneTime") + " " + code,
									new string[]{"Ok"},
									false, 
									delegate(string button2) 
									{
								}
								);


							PlayerPrefs.Save();
						}
						
						NorraRel.BBPopUpManager.Instance.HideLoading();
					});;
				}
			}
			);
	}

	/// <summary>
	/// Builds a string by drawing one cryptographic random 32-bit value per character and taking it
	/// modulo the alphabet size. For example, with the default 36 symbols a value of 100 gives
	/// index 28, which is '2'.
	/// </summary>
	private string RandomString(int length, string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789")
	{
		// A negative length or an empty alphabet logs an error and returns null. A length of zero
		// returns an empty string.
		if (length < 0)
		{
			Debug.LogError("length cannot be less than zero.");
			return null;
		}
		if (string.IsNullOrEmpty(allowedChars))
		{
			Debug.LogError("allowedChars may not be empty.");
			return null;
		}
		string refString = string.Empty;
		
		using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
		{
			byte[] buffer = new byte[4];
			while (refString.Length < length)
			{
				rng.GetBytes(buffer);
				uint value = System.BitConverter.ToUInt32(buffer, 0);
				refString += allowedChars[(int)(value % (uint)allowedChars.Length)];
			}
		}
		
		return refString;
	}
	
	public void MuteMusicHandler()
	{
		MusicManager.Instance.MuteMusic();
	}
	
	/// <summary>
	/// Serves as the dismiss callback for every message popup and does nothing, so closing a
	/// message has no further effect.
	/// </summary>
	private void Done() 
	{
	}

}
