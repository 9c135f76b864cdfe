/*
 * Writes the account's currency balance into a label, with thousands separators, whenever
 * UpdateLabel is called.
 */
using UnityEngine;
using NNetworkAccount;

public class CrystalUpdate : MonoBehaviour {

	public UILabel thisLabel;

	public void UpdateLabel(){
		thisLabel.text = NetworkAccount.Instance.GetCurrenceyBalance().ToString("N0");
	}
}
