// Stand-in for NGUI's controls: UIInput (a text value shown on its label), UIToggle (a checkbox
// or, with a group number, a radio button; a change runs its onChange delegates), UIButton (its
// colour and enabled state; a click runs its onClick delegates), UIButtonActivate (a click shows or
// hides its target), UIEventTrigger (a press and a release run their delegates), UIProgressBar and
// UITextList.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (label != null) label.text = mValue;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mIsActive) Set(value);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	/// <summary>A click flips a checkbox and selects a radio button.</summary>
	void OnClick()
	{
		if (enabled) value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group && t.mStarted) t.Set(false);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public GameObject tweenTarget;
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	Color mDefaultColor;
	Color mStartingColor;
	bool mInitDone;

	UIWidget Widget { get { GameObject go = tweenTarget != null ? tweenTarget : gameObject; return go.GetComponent<UIWidget>(); } }

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = Widget;
		mStartingColor = mDefaultColor = w != null ? w.color : Color.white;
	}

	void Awake() { Init(); }

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set
		{
			Init();
			mDefaultColor = value;
			UIWidget w = Widget;
			if (w != null && isEnabled) w.color = value;
		}
	}

	/// <summary>Back to the colour the widget had at start.</summary>
	public void ResetDefaultColor() { defaultColor = mStartingColor; }

	/// <summary>Whether clicks get through (the collider is on and the script enabled).</summary>
	public bool isEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return enabled && (c == null || c.enabled);
		}
		set
		{
			Init();
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value; else enabled = value;
			UIWidget w = Widget;
			if (w != null) w.color = value ? mDefaultColor : disabledColor;
		}
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick() { if (target != null) target.SetActive(state); }
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
}

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	/// <summary>From 0 to 1; shown as the fill of the foreground sprite.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UISprite s = foregroundWidget as UISprite;
			if (s != null) s.fillAmount = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;

	readonly List<string> mParagraphs = new List<string>();

	/// <summary>Adds a paragraph, dropping the oldest past the history, and shows them all.</summary>
	public void Add(string text)
	{
		mParagraphs.Add(text);
		if (mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs);
	}
}
