/*
 * Drives a settings panel of on/off toggles stored in PlayerPrefs. OnEnable paints every toggle
 * from the saved prefs. Each Pressed handler flips one setting, repaints it and saves. Music,
 * sound and both minimaps count as on while their key is absent. Friend auto-reject and Everyplay
 * use an int where 1 means on. Sound also updates CSSoundManager.sfxOn, music hands its change to
 * MusicManager, and DebugPress toggles the Photon stats display.
 */
using UnityEngine;

public class SettingsWindow : MonoBehaviour
{
    /// <summary>
    /// Each setting has one sprite and two labels. The label for the current state is drawn at full
    /// alpha, the other at half.
    /// </summary>
    public UILabel supportLabel;
    public UISprite musicSprite;
    public UILabel musicOnLabel;
    public UILabel musicOffLabel;
    public UISprite soundSprite;
    public UILabel soundOnLabel;
    public UILabel soundOffLabel;
    public UISprite buildSprite;
    public UILabel buildOnLabel;
    public UILabel buildOffLabel;
    public UISprite gameSprite;
    public UILabel gameOnLabel;
    public UILabel gameOffLabel;
    public UISprite arSprite;
    public UILabel arOnLabel;
    public UILabel arOffLabel;
    public UISprite evpSprite;
    public UILabel evpOnLabel;
    public UILabel evpOffLabel;
	
    // Use this for initialization
    void OnEnable()
    {
        supportLabel.text = "Support ID: 0";

        // Only the key's presence is checked, never its stored value.
        if (!PlayerPrefs.HasKey("MusicMute"))
        {
            musicSprite.spriteName = "Button_Toggle_On";
            musicOffLabel.alpha = .5f;
            musicOnLabel.alpha = 1f;
        }
        else
        {
            musicSprite.spriteName = "Button_Toggle_Off";
            musicOffLabel.alpha = 1f;
            musicOnLabel.alpha = .5f;
        }

        if (!PlayerPrefs.HasKey("SoundMute"))
        {
            soundSprite.spriteName = "Button_Toggle_On";
            soundOffLabel.alpha = .5f;
            soundOnLabel.alpha = 1f;
        }
        else
        {
            soundSprite.spriteName = "Button_Toggle_Off";
            soundOffLabel.alpha = 1f;
            soundOnLabel.alpha = .5f;
        }

        if (!PlayerPrefs.HasKey("BuildMinimapOff"))
        {
            buildSprite.spriteName = "Button_Toggle_On";
            buildOffLabel.alpha = .5f;
            buildOnLabel.alpha = 1f;
        }
        else
        {
            buildSprite.spriteName = "Button_Toggle_Off";
            buildOffLabel.alpha = 1f;
            buildOnLabel.alpha = .5f;
        }

        if (!PlayerPrefs.HasKey("GameMinimapOff"))
        {
            gameSprite.spriteName = "Button_Toggle_On";
            gameOffLabel.alpha = .5f;
            gameOnLabel.alpha = 1f;
        }
        else
        {
            gameSprite.spriteName = "Button_Toggle_Off";
            gameOffLabel.alpha = 1f;
            gameOnLabel.alpha = .5f;
        }

        // A missing key reads as 0, which is off.
        if (PlayerPrefs.GetInt("FriendAutoReject", 0) == 1)
        {
            arSprite.spriteName = "Button_Toggle_On";
            arOffLabel.alpha = .5f;
            arOnLabel.alpha = 1f;
        }
        else
        {
            arSprite.spriteName = "Button_Toggle_Off";
            arOffLabel.alpha = 1f;
            arOnLabel.alpha = .5f;
        }

        if (PlayerPrefs.GetInt("Everyplay", 0) == 1)
        {
            evpSprite.spriteName = "Button_Toggle_On";
            evpOffLabel.alpha = .5f;
            evpOnLabel.alpha = 1f;
        }
        else
        {
            evpSprite.spriteName = "Button_Toggle_Off";
            evpOffLabel.alpha = 1f;
            evpOnLabel.alpha = .5f;
        }
    }

    /// <summary>
    /// Repaints by flipping the state read from the MusicMute key but stores nothing itself. The
    /// stored change is left to MusicManager.Instance.MuteMusic.
    /// </summary>
    public void MusicPressed()
    {
        if (!PlayerPrefs.HasKey("MusicMute"))
        {
            musicSprite.spriteName = "Button_Toggle_Off";
            musicOffLabel.alpha = 1f;
            musicOnLabel.alpha = .5f;
        }
        else
        {
            musicSprite.spriteName = "Button_Toggle_On";
            musicOffLabel.alpha = .5f;
            musicOnLabel.alpha = 1f;
        }

        // Use the MusicManager.
        MusicManager.Instance.MuteMusic();
    }

    public void SoundPressed()
    {
        if (!PlayerPrefs.HasKey("SoundMute"))
        {
            soundSprite.spriteName = "Button_Toggle_Off";
            soundOffLabel.alpha = 1f;
            soundOnLabel.alpha = .5f;

            // The static flag changes effects right away, and Save writes the prefs to disk
            // immediately.
            PlayerPrefs.SetString("SoundMute", "true");
            CSSoundManager.sfxOn = false;
            PlayerPrefs.Save();
        }
        else
        {
            soundSprite.spriteName = "Button_Toggle_On";
            soundOffLabel.alpha = .5f;
            soundOnLabel.alpha = 1f;

            CSSoundManager.sfxOn = true;
            PlayerPrefs.DeleteKey("SoundMute");
            PlayerPrefs.Save();
        }

    }

    public void GameMinimapPressed()
    {
        if (!PlayerPrefs.HasKey("GameMinimapOff"))
        {
            gameSprite.spriteName = "Button_Toggle_Off";
            gameOffLabel.alpha = 1f;
            gameOnLabel.alpha = .5f;

            // Any value marks the minimap off, since only presence is tested.
            PlayerPrefs.SetString("GameMinimapOff", "true");
            PlayerPrefs.Save();
        }
        else
        {
            gameSprite.spriteName = "Button_Toggle_On";
            gameOffLabel.alpha = .5f;
            gameOnLabel.alpha = 1f;

            PlayerPrefs.DeleteKey("GameMinimapOff");
            PlayerPrefs.Save();
        }
    }

    public void BuildMinimapPressed()
    {
        if (!PlayerPrefs.HasKey("BuildMinimapOff"))
        {
            buildSprite.spriteName = "Button_Toggle_Off";
            buildOffLabel.alpha = 1f;
            buildOnLabel.alpha = .5f;

            PlayerPrefs.SetString("BuildMinimapOff", "true");
            PlayerPrefs.Save();
        }
        else
        {
            buildSprite.spriteName = "Button_Toggle_On";
            buildOffLabel.alpha = .5f;
            buildOnLabel.alpha = 1f;

            PlayerPrefs.DeleteKey("BuildMinimapOff");
            PlayerPrefs.Save();
        }
    }

    public void ArFriendPressed()
    {
        if (PlayerPrefs.GetInt("FriendAutoReject", 0) == 1)
        {
            arSprite.spriteName = "Button_Toggle_Off";
            arOffLabel.alpha = 1f;
            arOnLabel.alpha = .5f;

            // Stored as an int so OnEnable can compare it with 1.
            PlayerPrefs.SetInt("FriendAutoReject", 0);
            PlayerPrefs.Save();
        }
        else
        {
            arSprite.spriteName = "Button_Toggle_On";
            arOffLabel.alpha = .5f;
            arOnLabel.alpha = 1f;

            PlayerPrefs.SetInt("FriendAutoReject", 1);
            PlayerPrefs.Save();
        }
    }

    public void EverplayPressed()
    {
        if (PlayerPrefs.GetInt("Everyplay", 0) == 1)
        {
            evpSprite.spriteName = "Button_Toggle_Off";
            evpOffLabel.alpha = 1f;
            evpOnLabel.alpha = .5f;

            PlayerPrefs.SetInt("Everyplay", 0);
            PlayerPrefs.Save();
        }
        else
        {
            evpSprite.spriteName = "Button_Toggle_On";
            evpOffLabel.alpha = .5f;
            evpOnLabel.alpha = 1f;

            PlayerPrefs.SetInt("Everyplay", 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Inverts showStats on the shared PhotonStatsGui instance, so each press shows or hides the
    /// stats.
    /// </summary>
    public void DebugPress()
    {
        if (!PhotonStatsGui.instance.showStats)
        {
            PhotonStatsGui.instance.showStats = true;
        }
        else
        {
            PhotonStatsGui.instance.showStats = false;
        }
    }
}
