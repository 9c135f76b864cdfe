/*
 * Runs sign-in at startup. On the first launch only an introductory window appears. On later
 * launches the code logs in with stored credentials, creates a new user when none are stored, or,
 * after a failed login, shows the login and transfer-code buttons. A successful Login stores the
 * credentials, writes this device's unique ID into the profile and fires a LoginMessage. A failed
 * Login sets RecoveryMode and reloads the Login scene, which sends the next Start into the
 * recovery branch.
 */
using NEventSystem;
using NNetworkAccount;
using NUtilities;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using NorraRel;

namespace NLoginInputHandler
{
	public class LoginInputHandler : MonoBehaviour
	{
		[SerializeField]
		private UIInput usernameInput;
		[SerializeField]
		private UIInput passwordInput;
		[SerializeField]
		private UIToggle saveLoginInput;
		[SerializeField]
		private NetworkAccount account;
		[SerializeField]
		private EventSystem eventSystem;

		private bool saveLoginInfo = false;
		/// <summary>
		/// Start clears this flag before it sets the save toggle, so the next SaveLoginInfo call
		/// only sets it back and changes nothing else.
		/// </summary>
		private bool launchState = false;

		[SerializeField]
		private UIInput emailInput;

		[SerializeField]
		private UIInput recoveryCodeInput;

		public GameObject recoveryLoginBtn;

		public GameObject loginBtn;

		public GameObject codeBtn;

		public UILabel TransferCodeLabel;
		public UILabel LoginLabel;

		/// <summary>
		/// Set while the transfer-code fields are open. It makes LoginButtonHandler ask for
		/// confirmation before logging in.
		/// </summary>
		private bool transferOverwrite = false;

		public NCreateUserInputHandler.CreateUserInputHandler createHandler;

		public GameObject droidIAPWindow;

		/// <summary>
		/// Runs Start again once the first-launch window is acknowledged. FirstLaunchCheck is
		/// already 1 by then, so this pass takes the saved-login or create-user branch.
		/// </summary>
		public void IAPok () {
			Start ();
		}

		// Use this for initialization
		void Start () {

			// The first-launch flag is written and saved before anything else, so the window
			// appears only once. Every branch hides the input fields and leaves only the buttons
			// that branch enables.
			account = NetworkAccount.Instance;

			if ( PlayerPrefs.GetInt("FirstLaunchCheck", 0) == 0 ) {
				droidIAPWindow.SetActive(true);
				PlayerPrefs.SetInt("FirstLaunchCheck", 1);
				PlayerPrefs.Save();
				usernameInput.gameObject.SetActive(false);
				passwordInput.gameObject.SetActive(false);
				emailInput.gameObject.SetActive(false);
				recoveryCodeInput.gameObject.SetActive(false);
				loginBtn.SetActive(false);
				recoveryLoginBtn.SetActive(false);
				codeBtn.SetActive(false);

			} else {
				// A failed Login sets RecoveryMode. It is deleted here, so only the next launch
				// shows the login and transfer-code buttons, with stored credentials preloaded
				// into the hidden fields.
				if ( PlayerPrefs.HasKey("RecoveryMode") ) {
					NSceneLoader.SceneLoader.Instance.AnimateOut(0f);
					PlayerPrefs.DeleteKey("RecoveryMode");
					PlayerPrefs.Save();
					usernameInput.gameObject.SetActive(false);
					passwordInput.gameObject.SetActive(false);
					emailInput.gameObject.SetActive(false);
					recoveryCodeInput.gameObject.SetActive(false);
					loginBtn.SetActive(true);
					codeBtn.SetActive(true);
					recoveryLoginBtn.SetActive(false);
					if ( PlayerPrefs.HasKey("SavedUsername") && PlayerPrefs.HasKey("SavedPassword") && PlayerPrefs.GetString("SavedUsername") != string.Empty && PlayerPrefs.GetString("SavedPassword") != string.Empty ) {
						Util.Log("Has Saved user info");
						usernameInput.value = PlayerPrefs.GetString("SavedUsername");
						passwordInput.value = PlayerPrefs.GetString("SavedPassword");
					}
				} else {
					usernameInput.gameObject.SetActive(false);
					passwordInput.gameObject.SetActive(false);
					emailInput.gameObject.SetActive(false);
					recoveryCodeInput.gameObject.SetActive(false);
					loginBtn.SetActive(false);
					recoveryLoginBtn.SetActive(false);
					codeBtn.SetActive(false);
					if ( PlayerPrefs.HasKey("SavedUsername") && PlayerPrefs.HasKey("SavedPassword") && PlayerPrefs.GetString("SavedUsername") != string.Empty && PlayerPrefs.GetString("SavedPassword") != string.Empty ) {
						Util.Log("Has Saved user info");
						// Clearing launchState here means a SaveLoginInfo call caused by the
						// toggle assignment below leaves the stored credentials alone.
						launchState = false;

						if ( saveLoginInput != null ) saveLoginInput.value = true;
						saveLoginInfo = true;
						usernameInput.value = PlayerPrefs.GetString("SavedUsername");
						passwordInput.value = PlayerPrefs.GetString("SavedPassword");

						NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Connecting"));
						Login();
					} else {
						// With no usable stored pair, a new user is created and Login is passed in
						// to run afterwards.
						createHandler.CreateUser(Login);
						NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_New_Player"));

						Util.Log("No Saved user info, creating");
						saveLoginInfo = false;
					}
				}
			}
		}

		/// <summary>
		/// Polls once a second until the client reports it is initialized, then creates a user the
		/// same way as Start's no-credentials branch.
		/// </summary>
		private IEnumerator CheckUserCreation () {
			while ( !AgoraGames.Hydra.Client.Instance.IsInitialized ) {
				yield return new WaitForSeconds(1f);
			}
			createHandler.CreateUser(Login);
			NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_New_Player"));

			Util.Log("No Saved user info, creating");
			saveLoginInfo = false;

		}

		/// <summary>
		/// Toggles whether credentials are kept. Turning it on stores the current field values.
		/// Turning it off blanks both stored keys, which Start treats the same as having no saved
		/// login.
		/// </summary>
		public void SaveLoginInfo () {
			if ( !launchState ) {
				launchState = true;
				return;
			}
			if ( !saveLoginInfo ) {
				saveLoginInfo = true;
				PlayerPrefs.SetString("SavedUsername", usernameInput.value);
				PlayerPrefs.SetString("SavedPassword", passwordInput.value);
				PlayerPrefs.Save();
				Util.Log("User Info Saved");
			} else {
				saveLoginInfo = false;
				PlayerPrefs.SetString("SavedUsername", string.Empty);
				PlayerPrefs.SetString("SavedPassword", string.Empty);
				PlayerPrefs.Save();
				Util.Log("User Info removed");
			}
		}

		/// <summary>
		/// Returns without doing anything when a field or the account reference is missing.
		/// Otherwise the account is replaced with NetworkAccount.Instance before use.
		/// </summary>
		public void Login()
		{
			if((usernameInput == null) || (passwordInput == null) || (account == null))
			{
				return;
			}
			account = NetworkAccount.Instance;
			account.Login(usernameInput.value, passwordInput.value, (bool loginSuccess) =>
		              {
						  
						  if(loginSuccess)
						  {
							  string deviceID = null;
							  // Reading the profile's device ID throws when the ID is absent, and
							  // the local unique ID is used instead.
							  try {
							  string key = "data.deviceID";
							  deviceID = AgoraGames.Hydra.Client.Instance.MyProfile[key].ToString();
							  }catch {
								  NUtilities.Util.Log("No DeviceID - Adding Now");
								  deviceID = GameDataManager.Instance().GetUniqueID();
								  AddDeviceID();
							  }
 
							  // Both branches call AddDeviceID, so after any successful login the
							  // profile's device ID is overwritten with this device's unique ID.
							  if(AgoraGames.Hydra.Client.Instance.MyAccount.Sessions.Count > 1 && !deviceID.Equals( GameDataManager.Instance().GetUniqueID()))
							  {
								  AddDeviceID();
							  }else{
								  AddDeviceID();
							  }

							  Util.LogDebug(ELogTag.LOGIN_INPUT_HANDLER, "Login success");

							  // Credentials are stored on every successful login, whatever the
							  // save toggle says.
							  PlayerPrefs.SetString("SavedUsername", usernameInput.value);
							  PlayerPrefs.SetString("SavedPassword", passwordInput.value);
							  PlayerPrefs.Save();

							  if(eventSystem)
							  {
								  eventSystem.Fire(this.gameObject, new LoginMessage(usernameInput.value.ToLower()));
							  }
								
							  EventSystem.GlobalFire(this.gameObject, new LoginMessage(usernameInput.value.ToLower()));
						  }
						  else
						  {
							  Util.LogDebug(ELogTag.LOGIN_INPUT_HANDLER, "Login failure");
							  // Flags recovery mode, reloads the Login scene and shows the
							  // password error. Start on that scene reads the flag.
							  PlayerPrefs.SetInt("RecoveryMode", 1);
							  PlayerPrefs.Save();

							  NorraRel.BBPopUpManager.Instance.HideLoading();
							  NSceneLoader.SceneLoader.Instance.LoadScene("Login");
						      NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_LoginPasswordError"), Done, null, false, false, null, -1 );
						  }
		});
		}

		/// <summary>
		/// Builds a 12-character password from 62 letters and digits. Bytes 248 to 255 are
		/// discarded and drawn again. Because 248 is 4 times 62, the modulo maps the kept range 0
		/// to 247 evenly, giving each character four byte values.
		/// </summary>
		private static string GenerateTempPassword () {
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			char[] result = new char[12];
			byte[] buffer = new byte[1];
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			int i = 0;
			while ( i < result.Length ) {
				rng.GetBytes(buffer);
				if ( buffer[0] >= 248 ) continue;
				result[i++] = chars[buffer[0] % chars.Length];
			}
			return new string(result);
		}

		/// <summary>
		/// Sends a profile update that sets data.deviceID to the local unique ID. The completion
		/// callback only logs.
		/// </summary>
		private void AddDeviceID () {
			var editCmd = new AgoraGames.Hydra.Commands();
			string key = "data.deviceID";
			editCmd.SetValue(key, GameDataManager.Instance().GetUniqueID());
			AgoraGames.Hydra.Client.Instance.MyProfile.Update(editCmd, (AgoraGames.Hydra.Request request) =>
			                                                  {
				NUtilities.Util.Log("Updated DeviceID Completed");
				return;
			});
		}

		/// <summary>
		/// After a successful recovery login, the password is reset to a generated temporary one.
		/// Only once the server accepts it are the username and temporary password stored,
		/// LoginMessage fired and a message shown. A recovery failure is only logged.
		/// </summary>
		public void LoginRecovery()
		{
			if((emailInput == null) || (recoveryCodeInput == null) || (account == null))
			{
				return;
			}

			this.account.LoginRecovery(emailInput.value, recoveryCodeInput.value, (bool loginSuccess) =>
                                           {
												if(loginSuccess)
												{
													NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Reset"));

												string tempPassword = GenerateTempPassword();
												AgoraGames.Hydra.Client.Instance.MyAccount.SetPassword(tempPassword, (AgoraGames.Hydra.Request request) =>
												                                                 {
													if ( request.HasError() ) {
															NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Pass_Error"), Done, null, false, false, null, -1 );
															NorraRel.BBPopUpManager.Instance.HideLoading();
														}else{
															PlayerPrefs.SetString("SavedUsername", AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName);
															PlayerPrefs.SetString("SavedPassword", tempPassword);
															PlayerPrefs.Save();

															Util.LogDebug(ELogTag.LOGIN_INPUT_HANDLER, "Login success");
															if(eventSystem)
															{
																eventSystem.Fire(this.gameObject, new LoginMessage(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName.ToLower()));
															}

															EventSystem.GlobalFire(this.gameObject, new LoginMessage(AgoraGames.Hydra.Client.Instance.MyAccount.Identity.UserName.ToLower()));
															NorraRel.BBPopUpManager.Instance.HideLoading();

															NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Password_Temp"), Done, null, false, false, null, -1 );
														}
												});
												}
												else
												{
													Util.LogDebug(ELogTag.LOGIN_INPUT_HANDLER, "Login failure");
												}	
		});
		}

		private void Done () {

		}

		/// <summary>
		/// Without the transfer flag this logs in at once. With it set, a native dialog must return
		/// "Confirm" before Login runs, and any other button does nothing.
		/// </summary>
		public void LoginButtonHandler () {
			if ( !transferOverwrite ) {
				NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Connecting"));
				Login();
			} else {
				NativeDialogs.Instance.ShowMessageBox( "IMPORTANT" , LocalizationController.Instance().LocalizedString("LOC_KEY_Message_Transfer_Code_LoginWarning"), new string[] { "Confirm", "Cancel" },
				                                      false, (string button) => 
			                                          {
					if ( button.Equals("Confirm") ) {
						Login();
					} else {

					}
				});
			}
		}

		/// <summary>
		/// The branch depends on whether the password field is visible. Opening shows both fields
		/// with an empty password. Closing hides them and restores the stored password, so a later
		/// Login uses the saved credentials again.
		/// </summary>
		public void ToggleTransferCodeWindow () {
			if ( !passwordInput.gameObject.activeSelf ) {
				usernameInput.gameObject.SetActive(true);
				passwordInput.gameObject.SetActive(true);
				passwordInput.value = string.Empty;
				TransferCodeLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Transfer_Code_Cancel");
				LoginLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Transfer_Code_Confirm");
				transferOverwrite = true;
			} else {
				usernameInput.gameObject.SetActive(false);
				passwordInput.gameObject.SetActive(false);
				passwordInput.value = PlayerPrefs.GetString("SavedPassword");
				TransferCodeLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Transfer_Code");
				LoginLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Login");
				transferOverwrite = false;
			}
		}
	}
}
