/*
 * Keeps static friend and request name lists shared across scenes, with static friend calls keyed
 * by username that need no instance.
 */
using UnityEngine;
using System.Collections.Generic;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Services;

public class FriendManager : MonoBehaviour {
	public static List<string> friends;
    public static List<string> requests;

    void Start() {
		DontDestroyOnLoad(gameObject);
		GetFriends();
        GetRequests();
    }

    private void GetFriends() {

    }

    private void GetRequests() {

    }

    public static void AddFriend(string username, System.Action callback = null) {
		// The callback body runs only when the request had no error and the response's Result came
		// back true for this username.
		Client.Instance.Account.CheckUsername(username, delegate(CheckUsernameResponse response, Request request) {
			if(!request.HasError() && response.Result) {

			}
		});
    }

    public static void RemoveFriend(string username, System.Action callback = null) {

    }

    public static void GetFriendStatus(string username, System.Action callback = null) {

    }
}
