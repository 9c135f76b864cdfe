/*
 * Confirmation dialog for leaving a running match, with its message chosen on enable by whether
 * the match is a friend match. Confirming logs a forfeit analytics event with the elapsed timeline
 * time and connection type. It then ends the match as a loss for the local account, logs a loss
 * event with the same values, cancels matchmaking and leaves through the play screen's back
 * action. Declining, or pressing Escape, just hides the dialog.
 */
using System;
using System.Collections.Generic;
using NNetworkAccount;
using NNetworkMatch;
using NPlayScreen;
using NTimeline;
using UnityEngine;

public class QuitConfirmPopup : MonoBehaviour
{
    public UILabel desc;

    private bool hasBeenPressed;

    void OnEnable ()
    {
        if (NetworkMatch.GetNetworkMatch ().IsFriendMatch ()) {
            desc.text = LocalizationController.Instance ().LocalizedString ("LOC_KEY_Leave1");
        } else {
            desc.text = LocalizationController.Instance ().LocalizedString ("LOC_KEY_Leave2");
        }
    }

    public void YesPressed ()
    {
        // Stops a second press from ending the match and logging events twice; nothing in this
        // class clears the flag, so later presses return at once.
        if (hasBeenPressed) {
            return;
        }

        hasBeenPressed = true;

        // Elapsed time is shown as hours, minutes and seconds, so 75.4 seconds becomes 00:01:15.
        TimeSpan ts = TimeSpan.FromSeconds (Timeline.Instance.CurrentTime);
        string time = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);  

        Dictionary<string, string> eventValues = new Dictionary<string, string> ();
        eventValues.Add ("Time", time);

        // Local network counts as Wifi and carrier data as Cell; anything else, including no
        // connection, is logged as None.
        switch (Application.internetReachability) {
        case NetworkReachability.ReachableViaLocalAreaNetwork:
            eventValues.Add ("ConnectionStatus", "Wifi");
            break;
        case NetworkReachability.ReachableViaCarrierDataNetwork:
            eventValues.Add ("ConnectionStatus", "Cell");
            break;
        default:
            eventValues.Add ("ConnectionStatus", "None");
            break;
        }

        FlurryAnalytics.Instance ().LogEvent ("Forfeit_Game", eventValues, false);

        NetworkMatch.GetNetworkMatch ().EndMatch (NetworkAccount.Instance.Username, false, null);
        FlurryAnalytics.Instance ().LogEvent ("Online_Matches_Lost", eventValues, false);

        NetworkMatch.GetNetworkMatch ().CancelMatchMaking ();
        PlayScreen.Instance.BackButton ();
    }

    public void NoPressed ()
    {
        gameObject.SetActive (false);
    }

    void Update ()
    {
        // Update runs only while the popup is active, so Escape closes it only when it is shown.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            NoPressed ();
        }
    }
}
