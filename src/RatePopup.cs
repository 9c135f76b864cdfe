/*
 * Dismisses the rating prompt; Rate first stores a "Rate" flag of 1 and opens the store page.
 */
using UnityEngine;

public class RatePopup : MonoBehaviour {

	public void Okay()
	{
		Destroy(gameObject);
	}
	
	public void Rate()
	{
		PlayerPrefs.SetInt("Rate", 1);
		Application.OpenURL("market://details?id=com.caldano.FortressFury");
		Okay();
	}	
}
