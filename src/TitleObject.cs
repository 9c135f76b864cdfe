/*
 * One row of the title list: Init sets its text, hides the background on odd indexes, and stores
 * the controller that Pressed reports to.
 */
using UnityEngine;

public class TitleObject : MonoBehaviour {

	public UILabel label;
	public GameObject bg;

	private TitleSelectController con;
	public void Init(string title, int count, TitleSelectController cont){
		if(count%2 != 0){
			bg.SetActive(false);
		}
		label.text = title;
		con = cont;
	}

	public void Pressed(){
		con.TitleSelected(label.text);
	}


}
