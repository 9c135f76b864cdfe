/*
 * Drives a Facebook account panel that shows the profile picture, name and a logout label when
 * logged in, or a login label and a warning otherwise. One button does both jobs. Logging out sets
 * a saved unlink flag and ends the session. Logging in passes LoginComplete as the callback, which
 * refreshes the panel and then either links the Facebook token to the account or ends the session.
 * Every session end logs the client out and loads the Login scene.
 */
using UnityEngine;
using AgoraGames.Hydra;
using NNetworkAccount;
using NSceneLoader;

public class BBFacebookLogin : MonoBehaviour {

    public UITexture playerImage;
    public UILabel connectedLabel;
    public UILabel loginBtnLabel;
    public GameObject loginBtn;
    public UILabel fbWarningLabel;
    static Client.HydraRequestHandler handler;

    void OnEnable()
    {
        Debug.LogError("FB is Disabled");
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently breaks the delayed refresh. The
    /// button stays active in both states, and only its label changes.
    /// </summary>
    void UpdateFacebookItems()
    {
        if (NetworkAccount.Instance.IsFacebookLoggedIn())
        {
            playerImage.mainTexture = NetworkAccount.Instance.fbProfilePicture;
            connectedLabel.text = NetworkAccount.Instance.fbUsername + " " + LocalizationController.Instance().LocalizedString("LOC_KEY_FBConnected");
            loginBtn.SetActive(true);
            loginBtnLabel.text = LocalizationController.Instance ().LocalizedString ("LOC_KEY_Button_Logout");
            connectedLabel.gameObject.SetActive(true);
            playerImage.gameObject.SetActive(true);
            fbWarningLabel.gameObject.SetActive(false);
        }
        else
        {
            connectedLabel.gameObject.SetActive(false);
            loginBtn.SetActive(true);
            playerImage.gameObject.SetActive(false);
            loginBtnLabel.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Button_Login");
            fbWarningLabel.gameObject.SetActive(true);
        }

    }


    public void BtnLogin()
    {
        // The current login state decides whether this press logs out or logs in.
        if (NetworkAccount.Instance.IsFacebookLoggedIn())
        {
            NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Logging_Out"));
            UnlinkLogin();
        }
        else
        {
            NetworkAccount.Instance.FBlogin(LoginComplete);
        }
    }

    void UnlinkLogin()
    {
        // Saved at once so the flag is on disk before the session ends and the scene changes.
        PlayerPrefs.SetInt("UnlinkFacebook", 1);
        PlayerPrefs.Save();

        CompleteFBLogin();
    }

    public void LoginComplete()
    {
        // The refresh runs one second later, while linking starts right away. A successful link
        // also refreshes the panel.
        Invoke("UpdateFacebookItems", 1f);
        LoadLoginHandler();
    }

    void LoadLoginHandler() {
        NorraRel.BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Logging_Out"));
        // if there is no facebook level then its a brand new account and doesnt need to be linked or anything so continue
        if (NetworkAccount.Instance.fbLevel == -1)
        {
            // Linking uses the current access token. On error the loading popup is hidden and the
            // message is shown with a callback that does nothing.
            Client.Instance.MyAccount.Link(new FacebookAuth(FB.AccessToken), delegate (Request startupRequest)
            {
                if (startupRequest.HasError())
                {
                    NorraRel.BBPopUpManager.Instance.HideLoading();
                    NorraRel.BBPopUpManager.Instance.ShowMessage("Facebook: " + startupRequest.ErrorMessage, NoAction, null,false, false);
                    Debug.LogError("Facebook Auth Linking Error Occured");
                    
                }
                else
                {
                    NorraRel.BBPopUpManager.Instance.HideLoading();
                    UpdateFacebookItems();
                }
            });
            
        }
        else
        {
            CompleteFBLogin();
        }
    }

    void OverwriteAccount()
    {
    }

    void NoAction() { }
    
	void CompleteFBLogin()
	{
		// Logout and the scene load wait for the EndSession reply. They run whatever that reply
		// holds, since req is never checked.
		Client.Instance.EndSession ((Request req) => {
			Client.Instance.Logout ();
			SceneLoader.Instance.LoadScene ("Login");
		});

    }
}
