/*
 * Shows a connection latency reading, either the local player's or the opponent's, as a
 * millisecond label and as a filled, colored bar. Start schedules the first reading two seconds
 * in. Each GetPing call reads the value from the match, updates the label, redraws the bar through
 * ChangeBar and schedules itself again five seconds later.
 */
using NNetworkMatch;
using UnityEngine;

public class PingManager : MonoBehaviour
{
    public UISprite bar;
    public UILabel pingLabel;
    public bool isOpponentPing;

    private int ping;

    /// <summary>
    /// Fill fractions ordered from worst latency to best: ChangeBar uses index 0 for 800 ms and
    /// above, up to index 7 for under 50 ms.
    /// </summary>
    private float[] pingBarLevels = new float[] {0.25f, 0.34f, 0.42f, 0.50f, 0.58f, 0.66f, 0.74f, 1.0f};

    void Start ()
    {
        Invoke ("GetPing", 2.0f);
    }

    void GetPing ()
    {
        if (isOpponentPing) {
            ping = NetworkMatch.GetNetworkMatch ().GetOpponentPing ();
        } else {
            ping = NetworkMatch.GetNetworkMatch ().GetMyPing ();
        }

        pingLabel.text = ping.ToString () + " ms";

        ChangeBar ();

        Invoke ("GetPing", 5.0f);
    }

    void ChangeBar ()
    {
        // Example: a ping of 350 ms falls in the 300 to 449 band, giving fill 0.50 and, below, a
        // yellow sprite.
        if (ping >= 800) {
            bar.fillAmount = pingBarLevels [0];
        } else if (ping < 800 && ping >= 600) {
            bar.fillAmount = pingBarLevels [1];
        } else if (ping < 600 && ping >= 450) {
            bar.fillAmount = pingBarLevels [2];
        } else if (ping < 450 && ping >= 300) {
            bar.fillAmount = pingBarLevels [3];
        } else if (ping < 300 && ping >= 200) {
            bar.fillAmount = pingBarLevels [4];
        } else if (ping < 200 && ping >= 100) {
            bar.fillAmount = pingBarLevels [5];
        } else if (ping < 100 && ping >= 50) {
            bar.fillAmount = pingBarLevels [6];
        } else if (ping < 50) {
            bar.fillAmount = pingBarLevels [7];
        } 

        // Color uses coarser bands than the fill: red from 600 ms, yellow from 300 ms, green below
        // that.
        if (ping >= 600) {
            if (bar.spriteName != "PingMeter_State_Red") {
                bar.spriteName = "PingMeter_State_Red";
            }
        } else if (ping < 600 && ping >= 300) {
            if (bar.spriteName != "PingMeter_State_Yellow") {
                bar.spriteName = "PingMeter_State_Yellow";
            }
        } else {
            if (bar.spriteName != "PingMeter_State_Green") {
                bar.spriteName = "PingMeter_State_Green";
            }
        }
        // A value of -1 has already passed the under-50 fill branch and the green branch, so the
        // fill is overridden here to show an empty bar.
        if (ping == -1) {
            bar.fillAmount = 0;
        }
    }
}
