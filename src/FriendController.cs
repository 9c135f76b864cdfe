using UnityEngine;

/// <summary>
/// A single row in the friends list: either a pending request with yes and no buttons, or a friend
/// with an online status icon.
/// </summary>
public class FriendController : MonoBehaviour 
{
	public UILabel nameLabel;
	public UISprite statusLabel;
	public GameObject bg;
	public GameObject yesButton;
	public GameObject noButton;
	public GameObject removeButton;
	public GameObject selectedSprite;

	bool invitePanel = false;
	public bool selected = false;
	NPlayButton.PlayButton playButton;
	FriendsListController cont;


	/// <summary>
	/// Init the specified.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="bgVisible">If set to <c>true</c> background visible.</param>
	/// <param name="online">If set to <c>true</c> online.</param>
	/// <param name="request">If set to <c>true</c> request.</param>
	/// <param name="invite">If set to <c>true</c> invite.</param>
	/// <param name="play">Play.</param>
	/// <param name="con">Con.</param>
	public void Init(string name, bool bgVisible, bool online = false, bool request = false, bool invite = false, NPlayButton.PlayButton play = null, FriendsListController con = null)
	{
		nameLabel.text = name;
		if(con != null)
		{
			cont = con;
		}

		invitePanel = invite;

		if(play != null)
		{
			playButton = play;
		}

		if(bgVisible == true)
		{
			bg.SetActive(true);
		}
		else
		{
			bg.SetActive(false);
		}



		if(request == true)
		{
			statusLabel.gameObject.SetActive(false);
			yesButton.SetActive(true);
			noButton.SetActive(true);
		}
		else
		{
			statusLabel.gameObject.SetActive(true);
			yesButton.SetActive(false);
			noButton.SetActive(false);
			if(online == true)
			{
				statusLabel.spriteName = "Friends_Online";
			}
			else
			{
				statusLabel.spriteName = "Friends_Offline";
			}
		}
	}

	/// <summary>
	/// Select this instance.
	/// </summary>
	public void Select()
	{
		//remove the selection of other friends.
		foreach(Transform child in transform.parent)
		{
			if(child.GetComponent<FriendController>().selected == true)
			{
				child.GetComponent<FriendController>().Deselect();
			}
		}

		selected = true;
		selectedSprite.SetActive(true);
	}

	/// <summary>
	/// Deselect this instance.
	/// </summary>
	public void Deselect()
	{
		selected = false;
		selectedSprite.SetActive(false);
		removeButton.SetActive(false);
	}

	/// <summary>
	/// Accept the friend request.
	/// </summary>
	public void YesPressed()
	{
		//For PlayerPrefs friending.
		//accept the friend request.
		//move friend from requests to friends
		string [] requests = PlayerPrefs.GetString("FriendRequests").Split(',');
		
		string remainingRequests = string.Empty;
		for(int i = 0; i < requests.Length; i++)
		{	
			if(requests[i] == nameLabel.text)
			{
				requests[i] = string.Empty;
			}
			if(requests[i].Length > 0)
			{
				remainingRequests = remainingRequests + requests[i] + ",";
			}
		}
		
		PlayerPrefs.SetString("FriendRequests", remainingRequests);
		NNetworkAccount.NetworkAccount.Instance.AddFriend(nameLabel.text, ReloadFriends);
	}
	/// <summary>
	/// Reloads the friends.
	/// </summary>
	void ReloadFriends()
	{
		// Reaches the FriendsListController four levels up, so this depends on the FriendEntry
		// prefab sitting at that depth in the hierarchy.
		transform.parent.transform.parent.transform.parent.transform.parent.GetComponent<FriendsListController> ().ForceReInit ();
	}


	/// <summary>
	/// Remove the request.
	/// </summary>
	public void NoPressed()
	{
		string [] requests = PlayerPrefs.GetString("FriendRequests").Split(',');
		
		string remainingRequests = string.Empty;
		for(int i = 0; i < requests.Length; i++)
		{	
			if(requests[i] == nameLabel.text)
			{
				requests[i] = string.Empty;
			}
			if(requests[i].Length > 0)
			{
				remainingRequests = remainingRequests + requests[i] + ",";
			}
		}

		PlayerPrefs.SetString("FriendRequests", remainingRequests);
		//refresh friends

		StartCoroutine(transform.parent.transform.parent.transform.parent.transform.parent.GetComponent<FriendsListController>().DelayInit());
	}

	public void RemovePressed()
	{
		string msg = LocalizationController.Instance().LocalizedString("LOC_KEY_Remove_Friend");
		// Fills the username into the localized text by replacing the "<USERNAME" token.
		msg = msg.Replace("<USERNAME", nameLabel.text);
		NorraRel.BBPopUpManager.Instance.ShowMessage(msg
		                                            , Accept
		                                            , Decline
		                                            , false
		                                            , false
		                                            , null);
	}

	void Accept()
	{
		NNetworkAccount.NetworkAccount.Instance.RemoveFriend(nameLabel.text, Done);
	}

	void Done()
	{
		if(cont != null)
		{
			cont.RefreshPressed();
		}
	}

	void Decline()
	{}

	/// <summary>
	/// Passes the friend to main menu for invites.
	/// </summary>
	public void InvitePressed()
	{
		if(!invitePanel)
		{
			if(!selected)
			{
				Select();
			}
			else
			{
				Deselect();
			}
		}
		else if(invitePanel && statusLabel.spriteName == "Friends_Online")
		{
			playButton.FriendSelected(nameLabel.text);
		}
	}
}
