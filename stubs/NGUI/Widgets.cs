// Stand-in for NGUI's drawn widgets: UILabel (text), UISprite (a named sprite of an atlas, with a
// fill amount), UITexture (a texture and its UV rectangle), and UIAtlas (the sprites' names and sizes).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	[SerializeField] protected int mFontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}

public class UISprite : UIWidget
{
	[SerializeField] protected UIAtlas mAtlas;
	[SerializeField] protected string mSpriteName;
	[SerializeField] protected float mFillAmount = 1f;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// <summary>Takes the sprite's own size from the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData d = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (d != null) SetDimensions(d.width, d.height);
	}
}

public class UITexture : UIWidget
{
	[SerializeField] protected Texture mTexture;
	[SerializeField] protected Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	/// <summary>Takes the size of the shown part of the texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null) SetDimensions(Mathf.RoundToInt(mTexture.width * mRect.width), Mathf.RoundToInt(mTexture.height * mRect.height));
	}
}

[Serializable]
public class UISpriteData
{
	public string name;
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value; } }

	public UISpriteData GetSprite(string name) { return mSprites.Find(s => s.name == name); }

	/// <summary>Names that contain the text, in name order.</summary>
	public List<string> GetListOfSprites(string match)
	{
		var list = new List<string>();
		foreach (UISpriteData s in mSprites) if (string.IsNullOrEmpty(match) || s.name.Contains(match)) list.Add(s.name);
		list.Sort(string.CompareOrdinal);
		return list;
	}
}
