/*
 * Runs a tabbed settings screen. The settings, credits and account buttons each show their own
 * panel, hide the others, set the title and dim their own button to half alpha. The EULA and
 * privacy buttons open web pages instead. Restore asks the billing library to restore purchases,
 * and closing or Escape returns to the Build scene.
 */
using UnityEngine;

using NSceneLoader;

public class SettingsManager : MonoBehaviour
{
	public SettingsWindow settingsWindow;
	public CreditsWindow creditsWindow;
	public EulaWindow eulaWindow;
    public PrivacyWindow privacyWindow;
	public GameObject accountWindow;

	public UILabel titleLabel;

	public UISprite settingsButton;
	public UISprite creditsButton;
	public UISprite eulaButton;
    public UISprite privacyButton;
	public UISprite accountButton;

    //dbug
    public GameObject debugButton;
	
	/// <summary>
	/// The debug button is shown only when showDebugButton is exactly 1; any other value hides it.
	/// </summary>
	void Start()
	{
        //dbug
        if (GameDataManager.Instance().showDebugButton == 1)
        {
            debugButton.SetActive(true);
        }
        else
        {
            debugButton.SetActive(false);
        }
	}
	
	/// <summary>
	/// Each tab handler sets all five buttons and panels, so the panel chosen last is the only one
	/// left visible.
	/// </summary>
	public void SettingsPressed()
	{
		titleLabel.text = "Settings";

        settingsButton.alpha = 0.5f;
        creditsButton.alpha = 1f;
        eulaButton.alpha = 1f;
        privacyButton.alpha = 1f;
        accountButton.alpha = 1f;

		settingsWindow.gameObject.SetActive(true);
		creditsWindow.gameObject.SetActive(false);
        eulaWindow.gameObject.SetActive(false);
        privacyWindow.gameObject.SetActive(false);
        accountWindow.gameObject.SetActive(false);
	}

	public void AccountPressed()
	{
		titleLabel.text = "Account";

		settingsButton.alpha = 1f;
		creditsButton.alpha = 1f;
		eulaButton.alpha = 1f;
        privacyButton.alpha = 1f;
		accountButton.alpha = 0.5f;

		settingsWindow.gameObject.SetActive(false);
		creditsWindow.gameObject.SetActive(false);
		eulaWindow.gameObject.SetActive(false);
        privacyWindow.gameObject.SetActive(false);
		accountWindow.gameObject.SetActive(true);
	}
	
	public void CreditsPressed()
	{
		titleLabel.text = "Credits";

        settingsButton.alpha = 1f;
        creditsButton.alpha = 0.5f;
        eulaButton.alpha = 1f;
        privacyButton.alpha = 1f;
        accountButton.alpha = 1f;

		settingsWindow.gameObject.SetActive(false);
		// Activating the credits panel runs its OnEnable, which restarts the scroll from the top
		// each time this tab is chosen.
		creditsWindow.gameObject.SetActive(true);
		eulaWindow.gameObject.SetActive(false);
        privacyWindow.gameObject.SetActive(false);
        accountWindow.gameObject.SetActive(false);
	}

	public void RestorePressed()
	{
		// Asks the billing library to restore earlier purchases.
		Unibiller.restoreTransactions();
	}

	public void SettingsClosed()
	{
		// Clears otherMenuOpen before leaving, the same as the practice screen's Back.
		MenuManager.otherMenuOpen = false;
		SceneLoader.Instance.LoadScene("Build");
	}

	void Update()
	{
		// Unlike the practice screen, Escape here has no tutorial guard and always closes.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			SettingsClosed();
		}
	}

	public void EulaPressed()
	{
		// Opens the page in an external browser; eulaWindow is never activated from this handler.
		Application.OpenURL("http://www.game-site.example/terms");
	}

    public void PrivacyPressed()
    {
        Application.OpenURL("http://www.game-site.example/privacy");
    }
}
