/*
 * Makes a throwaway "Player<number>" username and a random password, then checks the name with the
 * Hydra account service and creates the account. On success it saves both to PlayerPrefs and adds
 * a crafting slot before calling back. Each CreateUser call is a numbered run. A 10-second
 * coroutine restarts the sequence if no reply arrives, and a name clash waits one second, then
 * retries with a larger number range. The stored callback fires only once the slot has been added.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;

namespace NCreateUserInputHandler {
	public class CreateUserInputHandler : MonoBehaviour{

		[SerializeField] private UIInput								usernameInput;
		[SerializeField] private UIInput								passwordInput;
		[SerializeField] private NNetworkAccount.NetworkAccount			account;
		[SerializeField] private NEventSystem.EventSystem				eventSystem;

		private Action													creationCallback;
		private int														attempts;
		/// <summary>
		/// This is the upper bound for the username number, and it grows tenfold after each clash.
		/// </summary>
		private int														maxBase = 900000;
		private int														creationRun;

		public void CreateUser(Action callback = null) {

			account = NNetworkAccount.NetworkAccount.Instance;
			// A reply to a run that a later run has replaced (the timeout, a retry) is dropped, so
			// one account is made and saved.
			int run = ++creationRun;
			// After a clash the counter resets and the upper bound gains a digit, so 900000
			// becomes 9000000, up to the largest int.
			if (attempts >= 1 && attempts <= 3) {
				attempts = 0;
				// 900000000 exceeds int.MaxValue / 10 (214748364), so the next step gives
				// int.MaxValue instead of multiplying past the int range.
				maxBase = maxBase > int.MaxValue / 10 ? int.MaxValue : maxBase * 10;
			} else if (attempts > 3) {
				maxBase = int.MaxValue;
			}

			string myNumber = NGUITools.RandomRange(100, maxBase).ToString ();

			string tempUser = "Player" + myNumber;
			// Eight random bytes are read as an unsigned 64-bit number, so the suffix has up to 20
			// decimal digits.
			string tempPass = "Password" + SecureRandomNumber ();

			// Find out who this is going to
			if (callback != null) {
				// Retries pass the stored callback back in, and a null argument keeps the earlier
				// one.
				creationCallback = callback;
			}

			// If no reply stops this watchdog within 10 seconds, the sequence starts over as a new
			// run.
			StartCoroutine ("RetryAccountCreation");
			Debug.LogError ("Starting Create User Sequence");
			AgoraGames.Hydra.Client.Instance.Account.CheckUsername(tempUser,
				(AgoraGames.Hydra.Services.CheckUsernameResponse response, AgoraGames.Hydra.Request request2) => {
					if (run != creationRun) return;

					// Restarting the timer on reply gives CreateAccount its own 10 seconds.
					StopCoroutine ("RetryAccountCreation");
					StartCoroutine ("RetryAccountCreation");
					Debug.Log ("Starting Username Check");

					if (response.Result) {
						Debug.LogError ("Username Check Complete -> Starting Account Creation");

						usernameInput.value = tempUser;
						passwordInput.value = tempPass;

						account.CreateAccount(tempUser, tempPass, createSuccess => {
							Debug.Log ("CreateAccount Returned Result");
							if (run != creationRun) return;

							// If we get the account and everything is A-OK, start the account setup process
							if (createSuccess && eventSystem) {
								StopCoroutine ("RetryAccountCreation");
								PlayerPrefs.SetString ("SavedUsername", tempUser);
								PlayerPrefs.SetString ("SavedPassword", tempPass);
								PlayerPrefs.Save ();
								Debug.LogError ("CreateAccount Returned Success - adding slot");
								NNetworkAccount.NetworkAccount.Instance.AddCraftingSlot (SetupComplete);
							} else {
								StopCoroutine ("RetryAccountCreation");
								CreateUser (creationCallback);
							}
						});
					} else {

						Debug.Log ("User Exisit: " + tempUser + " Retrying new name");
						attempts++;
						// This passes the original argument; a null one still keeps the stored
						// callback because of the check above.
						StartCoroutine (ResetCreateUser (callback));
					}
				});
		}

		private static string SecureRandomNumber() {
			byte[] bytes = new byte[8];
			new RNGCryptoServiceProvider ().GetBytes (bytes);
			return BitConverter.ToUInt64 (bytes, 0).ToString ();
		}

		IEnumerator RetryAccountCreation()
		{
			yield return new WaitForSeconds(10f);
			CreateUser (creationCallback);
		}

		IEnumerator ResetCreateUser(Action callback)
		{
			// Stopping by name halts the watchdog so it cannot start a second run during the
			// one-second wait.
			StopCoroutine ("RetryAccountCreation");
			yield return new WaitForSeconds(1f);
			CreateUser (callback);
		}

		private void SetupComplete() {
			Debug.Log ("Account Setup Complete");
			// This is reached once AddCraftingSlot completes after a successful create.
			if (creationCallback != null) {
				creationCallback.Invoke ();
			}
		}

		private void CallbackFire() {
			creationCallback.Invoke ();
		}
	}
}
