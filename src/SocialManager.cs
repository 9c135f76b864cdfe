/*
 * Shares a match result to Facebook, Twitter or Everyplay and tracks Everyplay recording state.
 * The static finalTime and playerWon carry the result: StopVideoReplay captures the timeline time,
 * and each share path formats it as minutes:seconds with wording chosen by playerWon. Start first
 * removes, then adds, the Everyplay event handlers, so calling Start again does not add duplicate
 * handlers for this instance. A Facebook share without a login runs through login, a profile query
 * and then back into FacebookPressed.
 */
using UnityEngine;
using System;

public class SocialManager : MonoBehaviour {

	bool isRecording = false;
	bool isPaused = false;
	bool isRecordingFinished = false;
	
	/// <summary>
	/// Set only by StopVideoReplay; until then it stays zero, so sharing reports "00:00".
	/// </summary>
	static float finalTime = 0.0f;
	
	/// <summary>
	/// Public and static so other code can record the outcome before sharing; it picks the wording
	/// of every share text and of the video metadata.
	/// </summary>
	public static bool playerWon = false;
	
	
	void Start() {
		
		ClearDependencies();
		
		if (Everyplay.IsRecordingSupported()) {
			Everyplay.UploadDidStart += UploadDidStart;
        	Everyplay.UploadDidProgress += UploadDidProgress;
        	Everyplay.UploadDidComplete += UploadDidComplete;
        
        	Everyplay.RecordingStarted += RecordingStarted;
        	Everyplay.RecordingStopped += RecordingStopped;
		}
		
	}
	
	public void FacebookPressed() {

        if (FB.IsLoggedIn) {
			
			string strShare = string.Empty;
			TimeSpan t = TimeSpan.FromSeconds(finalTime);
			// Only the Minutes and Seconds components are used, so hours are dropped: 3725 seconds
			// gives "02:05".
			string time = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			
			if (playerWon) {
				strShare = "I just defeated an opponent in " + time + " in Fortress Fury!";
			} else {
				strShare = "I was just defeated by an opponent in " + time + " in Fortress Fury!";
			}
			
			
            FB.Feed(
				string.Empty,
                "http://apps.facebook.com/" + FB.AppId,
                strShare,
                "Fortress Fury",
                "Fortress Fury",
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				null,
                ShareCallback
            );
				
        } else {
			// On success, LoginCallback calls OnLoggedIn, whose query callback calls
			// FacebookPressed again, which now takes the posting branch.
			FB.Login("email,publish_actions", LoginCallback);
			
        }
		
    }
	
	private void ShareCallback(FBResult result) {
        if (result.Error == null) {
            // Success and cancellation both lead to no action; only errors are logged.
            if (!result.Text.Contains("cancel")){
				
			}
        } else {
            Debug.Log(result.Text);
        }
    }
	
	
	public void TwitterPressed() {
		
		string strShare = string.Empty;
		TimeSpan t = TimeSpan.FromSeconds(finalTime);
		string time = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			
		if (playerWon) {
			strShare = "I just defeated an opponent in " + time + " in @SampleGame! http://www.game-site.example";
		} else {
			strShare = "I was just defeated by an opponent in " + time + " in @SampleGame! http://www.game-site.example";
		}
		
		// Each value is URL-escaped so spaces, '@' and the embedded link stay inside the single
		// text parameter.
		Application.OpenURL("http://twitter.com/intent/tweet?" + "text=" + WWW.EscapeURL(strShare) + "&" + "lang=" + WWW.EscapeURL("en"));
		
	}
	
	public void EveryplayPressed() {
		Everyplay.ShowSharingModal();
	}
	
	void LoginCallback(FBResult result) {
        if (FB.IsLoggedIn && result.Error == null) {
            OnLoggedIn();
        }
    }
	
	
	public void OnLoggedIn() {
        FB.API(
            "/me?fields=id,first_name,friends.limit(500).fields(first_name,id,installed),apprequests",
            Facebook.HttpMethod.GET,
            APICallback,
            null
        );
    }
	
	private void APICallback(FBResult result) {
        if (result.Error == null) {
			// A failed profile query ends the flow without posting.
			FacebookPressed();
        }
    }
	
	public static void StartVideoReplay() {
		if (Everyplay.IsRecordingSupported()) {
			Everyplay.StartRecording();	
		}	
	}
	
	
	public static void StopVideoReplay() {
		// The time is captured before the support check, so the share texts have a time even where
		// recording is unsupported.
		finalTime = NTimeline.Timeline.Instance.CurrentTime;
		if (Everyplay.IsRecordingSupported()) {
			TimeSpan t = TimeSpan.FromSeconds(finalTime);
			string time = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			Everyplay.SetMetadata("time", time);
			if (playerWon) {
				Everyplay.SetMetadata("won", "just defeated");
			} else {
				Everyplay.SetMetadata("won", "was just defeated by");
			}
			
			Everyplay.StopRecording();	
		}	
	}
	
	
	/// <summary>
	/// Removing a handler that was never added has no effect in C#, so this can run before any
	/// subscription.
	/// </summary>
	public void ClearDependencies() {
		Everyplay.UploadDidStart -= UploadDidStart;
    	Everyplay.UploadDidProgress -= UploadDidProgress;
    	Everyplay.UploadDidComplete -= UploadDidComplete;
    
    	Everyplay.RecordingStarted -= RecordingStarted;
    	Everyplay.RecordingStopped -= RecordingStopped;	
	}
	
	void RecordingStarted () {
        isRecording = true;
        isPaused = false;
        isRecordingFinished = false;
    }

    void RecordingPaused () {
		
        isPaused = true;
        isRecording = false;
    }

    void RecordingStopped () {
		
        isRecording = false;
        isRecordingFinished = true;
    }

    void UploadDidStart (int videoId) {
		
        Debug.Log("Upload " + videoId + " started.");
    }

    void UploadDidProgress (int videoId, float progress) {
		
        // Progress is scaled by 100 and rounded, so 0.456 logs "46% completed".
        Debug.Log("Upload " + videoId + " is " + Mathf.RoundToInt(progress*100.0f) + "% completed.");
    }

    void UploadDidComplete (int videoId) {
		
        Debug.Log("Upload " + videoId + " completed.");
    }
	
	
	
	void Done() {
		
	}

}
