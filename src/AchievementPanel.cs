// The game's trophy screen: one row a trophy of TrophyManager.achievements, with the points won.
using UnityEngine;

public class AchievementPanel : MonoBehaviour
{
	public UIGrid grid;
	public UIScrollView scrollView;
	public UILabel pointsLabel;

	// A row holds labels for name, description and progress, in that order, and the trophy sprite.
	public GameObject trophyObjectPrefab;

	public void Init()
	{
		foreach(Transform child in grid.transform)
		{
			Destroy(child.gameObject);
		}

		int points = 0;
		if(TrophyManager.achievements != null)
		{
			foreach(Trophy t in TrophyManager.achievements)
			{
				GameObject o = NGUITools.AddChild(grid.gameObject, trophyObjectPrefab);
				o.name = t.ID.ToString("D2");

				UILabel[] labels = o.GetComponentsInChildren<UILabel>(true);
				int count = Mathf.Min(PlayerPrefs.GetInt(t.PPref, 0), t.CountNeeded);
				string[] texts = { t.Name, t.Description, count + "/" + t.CountNeeded };
				for(int i = 0; i < labels.Length && i < texts.Length; i++)
				{
					labels[i].text = texts[i];
				}

				UISprite sprite = o.GetComponentInChildren<UISprite>();
				if(sprite)
				{
					sprite.spriteName = t.spriteName;
					// Trophies not yet won are shown faded.
					sprite.alpha = t.Unlocked ? 1f : 0.4f;
				}

				if(t.Unlocked)
				{
					points += t.Points;
				}
			}
		}

		if(pointsLabel)
		{
			pointsLabel.text = points.ToString();
		}
		grid.repositionNow = true;
		if(scrollView)
		{
			scrollView.ResetPosition();
		}
	}
}
