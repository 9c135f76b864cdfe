/*
 * Shows the player's currency balance on the store button. It refreshes immediately when the
 * static updateLabel flag is raised, as CloseStore does, and otherwise about every five seconds.
 * It also opens the store unless the tutorial blocks input.
 */
using UnityEngine;

public class StoreButton : MonoBehaviour {
	
	public static bool updateLabel = false;
	public UILabel currenceyLabel;
	float deltaT;
	// Use this for initialization
	void Start () {
		updateLabel = false;
		currenceyLabel.text = NNetworkAccount.NetworkAccount.Instance.GetCurrenceyBalance().ToString("N0");
	}
	
	// Update is called once per frame
	void Update () {
		// Frames are skipped until the account instance exists.
		if (NNetworkAccount.NetworkAccount.Instance == null)
			return;
		if (updateLabel)
		{
			updateLabel = false;
			currenceyLabel.text = NNetworkAccount.NetworkAccount.Instance.GetCurrenceyBalance().ToString("N0");
			deltaT = 0f;
		}
		else if (deltaT > 5f)
		{
			currenceyLabel.text = NNetworkAccount.NetworkAccount.Instance.GetCurrenceyBalance().ToString("N0");
			deltaT = 0f;
		}
		deltaT += Time.deltaTime;
	}
	
	public void OpenStore()
	{
		if (TutorialManager.Instance.tutorialSoCantPressAnything)
			return;
		FFIAPManager.Instance.ShowStore();
	}
}
