/*
 * Fills one lost-item row with a sprite named by the item type and its count.
 */
using UnityEngine;

public class ItemLostObject : MonoBehaviour {
	
	public UISprite sprite;
	public UILabel countLabel;
	
	public void Init(string type, int count)
	{
		countLabel.text = string.Empty + count;
		sprite.spriteName = type;
	}
}
