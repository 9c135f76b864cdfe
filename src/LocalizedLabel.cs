/*
 * Replaces the attached UILabel's text with its localized string once on Start. It uses the
 * label's current text as the key when enteredTextIsKey is set, and StringKey otherwise.
 */
using UnityEngine;
using System.Collections;

public class LocalizedLabel : MonoBehaviour {

	public string StringKey;
	public bool enteredTextIsKey;

	void Start () {

		if(enteredTextIsKey){
			GetComponent<UILabel>().text = GetLocalizedString(GetComponent<UILabel>().text);
		}else{
			GetComponent<UILabel>().text = GetLocalizedString(StringKey);      
		}

	}

	public string GetLocalizedString(string StringKey){
		return LocalizationController.Instance().LocalizedString(StringKey);
	}

	/// <summary>
	/// Repeats the Start lookup after a 0.2-second wait when run as a coroutine.
	/// </summary>
	IEnumerator DelayedLocalize(){
		yield return new WaitForSeconds(.2f);

		if(enteredTextIsKey){
			GetComponent<UILabel>().text = GetLocalizedString(GetComponent<UILabel>().text);
		}else{
			GetComponent<UILabel>().text = GetLocalizedString(StringKey);      
		}
	}
}
