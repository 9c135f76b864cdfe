/*
 * Clicking the sprite shows its sprite name, minus the first five characters, in the label and
 * fades the label in. It fades out two seconds after the last click.
 */
using UnityEngine;
public class ResourceClick : MonoBehaviour {
	
	public UILabel label;
	
	UISprite sprite;
	 
	void Start()
	{
		sprite = gameObject.GetComponent<UISprite>();
	}
	public void OnClick () {
		
		label.text = sprite.spriteName.Substring(5);
		CancelInvoke("FadeOut");
		TweenAlpha.Begin(label.gameObject,0.2f,1f);
		Invoke("FadeOut",2f);
		
	}
	
	void FadeOut()
	{
		if (label.alpha>0)
			TweenAlpha.Begin(label.gameObject,0.15f,0f);
		
	}
}
