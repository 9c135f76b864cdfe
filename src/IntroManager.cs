/*
 * Runs a timed pre-match countdown. Init fills in the two player names, and StartIntro stores a
 * callback and schedules CountdownChange. CountdownChange then reschedules itself each second
 * until OutAnimation runs the callback and destroys this object.
 */
using UnityEngine;

public class IntroManager : MonoBehaviour
{

	public UILabel playerOneLabel;
	public UILabel playerOneRankLabel;
	public UILabel playerOneTitleLabel;

	public UILabel playerTwoLabel;
	public UILabel playerTwoRankLabel;
	public UILabel playerTwoTitleLabel;

	public UILabel countdownLabel;

	public UISprite playerOneBanner;
	public UISprite playerTwoBanner;

	int count = 3;
	System.Action endCall;

	void Start ()
	{

	}

	public void StartIntro(System.Action callback)
	{
		endCall = callback;
		// Reset so that a repeated call to StartIntro counts from 3 again.
		count = 3;
		if(Application.loadedLevelName == "Play")
		{
			NCompletionPopup.CompletionPopup.flawlessGood = true;
			NCompletionPopup.CompletionPopup.isVisible = false;
		}


		// The first tick comes after 4 seconds: at 4s the label shows 2, at 5s it shows 1, and at
		// 6s the count reaches 0 and the intro ends.
		Invoke("CountdownChange", 4);
	}

	public void Init(string playerOne, string playerTwo)
	{
		playerOneLabel.text = playerOne;
		playerTwoLabel.text = playerTwo;
	}
	
	void CountdownChange()
	{
		count--;
		if(count<= 0)
		{
			OutAnimation();
		}
		else
		{
			countdownLabel.text = count.ToString();
			iTween.PunchScale(countdownLabel.gameObject, new Vector3(1,1,1), 0.2f);
			Invoke("CountdownChange", 1);
		}
	}


	void OutAnimation()
	{
		if(endCall != null)
		{
			// The callback runs before Destroy, which Unity defers to the end of the frame.
			endCall();
		}
		Destroy(gameObject);
	}

}
