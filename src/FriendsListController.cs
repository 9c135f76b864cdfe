/*
 * Builds the friends list. Every entry point asks the network account to refresh its friends list,
 * with FriendsLoaded as the callback that rebuilds the grid. Pending requests, kept as a
 * comma-separated PlayerPrefs string, come first as request rows, followed by each friend the
 * account holds. Row backgrounds alternate through a counter shared by both groups. The
 * invitePanel flag and playButton are passed to each friend row, so the same list serves both
 * managing friends and picking one to invite.
 */
using UnityEngine;
using System.Collections;
using static AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;
using System.Collections.Generic;

public class FriendsListController : MonoBehaviour 
{
	public UIGrid grid;
	public UIScrollView scrollView;
	public UILabel usernameField;

	public GameObject empty;

	/// <summary>
	/// Forwarded to every friend row; in invite mode a row tap picks the friend instead of
	/// selecting it.
	/// </summary>
	public bool invitePanel = false;
	public NPlayButton.PlayButton playButton;

	/// <summary>
	/// Reloads the list.
	/// </summary>
	public void Init(NPlayButton.PlayButton play = null)
	{
		// usernameField may be unassigned on some panels, hence the null check.
		if(usernameField != null)
		{
			usernameField.text = string.Empty;
		}
		empty.SetActive(false);
		// An earlier playButton is kept when none is passed, so the argument-less Init call from
		// FriendResponse does not clear it.
		if(play != null)
		{
			playButton = play;
		}
		NNetworkAccount.NetworkAccount.Instance.RefreshFriendsList(FriendsLoaded);

	}
	/// <summary>
	/// Delay the init to wait for the friend to be removed.
	/// </summary>
	/// <returns>The init.</returns>
	public IEnumerator DelayInit()
	{
		// Waits 0.2 seconds before refreshing. The caller must start this as a coroutine.
		yield return new WaitForSeconds(0.2f);
		NNetworkAccount.NetworkAccount.Instance.RefreshFriendsList(FriendsLoaded);
	}

	public void ForceReInit()
	{
		NNetworkAccount.NetworkAccount.Instance.RefreshFriendsList(FriendsLoaded);
	}

	void FriendsLoaded()
	{
		// Counts rows across both loops, and even counts get a background. For example, two
		// requests take rows 0 and 1, so the first friend is row 2 and gets a background.
		int cnt = 0;

		empty.SetActive(false);

		//destroy the old list.
		foreach(Transform child in grid.transform)
		{
			Destroy(child.gameObject);
		}

		//load the requested friends first.
			string [] friendRequests = PlayerPrefs.GetString("FriendRequests").Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);

			string prevName = string.Empty;

			foreach (string ubName in friendRequests)
			{
				// Skips names that are already friends, and any name equal to the one just before
				// it. Duplicates are therefore dropped only when adjacent: "a,a,b" gives one "a",
				// but "a,b,a" gives two.
				if(!NNetworkAccount.NetworkAccount.Instance.IsFriendAlready(ubName) && ubName != prevName)
				{
					GameObject g = Instantiate(Resources.Load("Prefabs/UI/FriendEntry")) as GameObject;
					
					g.transform.parent = grid.transform;
					g.transform.localScale = Vector3.one;
					g.transform.position = new Vector3(0,0,0);
					
					g.name = ubName;
					
					// Request rows always show yes/no buttons instead of a status, and are never
					// in invite mode.
					if(cnt%2 == 0)
					{
						//name, bgvisible
						g.GetComponent<FriendController>().Init(ubName, true, false, true, false, null, this);
					}
					else
					{
						g.GetComponent<FriendController>().Init(ubName, false, false, true, false, null, this);
					}
					
					// Asks the grid to lay its children out again.
					grid.repositionNow = true;
					cnt++;
					prevName = ubName;
				}
			}

		foreach(Friend f in NNetworkAccount.NetworkAccount.Instance.friends)
		{

			Debug.Log("FRIEND: " + f.Identity.UserName + " " + f.IsMutualFriend);

				GameObject g = Instantiate(Resources.Load("Prefabs/UI/FriendEntry")) as GameObject;

				g.transform.parent = grid.transform;
				g.transform.localScale = Vector3.one;
				g.transform.position = new Vector3(0,0,0);
				
				bool online = false;
				// The name gets the prefix "a" when online and "z" otherwise, so an alphabetical
				// ordering of rows puts online friends first.
				string nameFormat = "z";

			// A friend shows as online only if the friendship is mutual and the presence is
			// Online; non-mutual friends always show as offline.
			if(f.IsMutualFriend)
			{
				if(f.Presence == Presence.Online)
				{
					online = true;
				}
			}
			else
			{
				Debug.Log("Not mutual");
			}



				if(online)
				{
					nameFormat = "a";
				}
				
				g.name = nameFormat + " " + f.Identity.UserName;
				
				if(cnt%2 == 0)
				{
					//name, bgvisible
					g.GetComponent<FriendController>().Init(f.Identity.UserName, true, online, false, invitePanel, playButton, this);
				}
				else
				{
					g.GetComponent<FriendController>().Init(f.Identity.UserName, false, online, false, invitePanel, playButton, this);
				}
				
				grid.repositionNow = true;
				cnt++;
			}

		if(grid.transform.childCount <= 0)
		{
			empty.SetActive(true);
		}
	}

	public void RefreshPressed()
	{
		NNetworkAccount.NetworkAccount.Instance.RefreshFriendsList(FriendsLoaded);
	}

	public void AddFriendPressed()
	{
		//if there is text in the box then add.
		if(usernameField != null && usernameField.text.Length > 0 && usernameField.text != null)
		{
			NNetworkAccount.NetworkAccount.Instance.AddFriend(usernameField.text, FriendResponse);
		}
	}

	void FriendResponse()
	{
		NorraRel.BBPopUpManager.Instance.ShowMessage(LocalizationController.Instance().LocalizedString("LOC_KEY_Friend_Sent")
		                                            , Done
		                                            , null
		                                            , false
		                                            , false
		                                            , null);


		// Init clears the username field and reloads the list after the request is sent.
		Init();
	}

	void Done()
	{}

	void Update() {
		// Escape closes the panel the same way as the close button.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePressed();
		}
	}

	/// <summary>
	/// Closes the screen out.
	/// </summary>
	public void ClosePressed()
	{
		MenuManager.ResetOther();
		gameObject.SetActive(false);
	}
}
