/*
 * Moves and rescales UI for screens under six inches diagonal. Start applies the crafting layout
 * in any scene other than Build or BuildLowMem. The Build layout is applied only when
 * RunScreenAdjustments is called in one of those two scenes. The static instant field holds the
 * most recently awoken instance so other code can reach it.
 */
using UnityEngine;

public class ResolutionController : MonoBehaviour 
{
	public UITexture bg;
	public UIWidget rtAnchor;
	public NTabbedRegion.TabbedRegion tabRegions;
	public GameObject playButton;
	public UIWidget topPanel;
	public UISprite currencyButton;
    public UIWidget craftingView;
    public UIWidget slotView;

    public static ResolutionController instant;

	void Awake() 
	{
        instant = this;
    }

    void Start()
	{
		if (isSmallScreen())
		{
			if(Application.loadedLevelName != "Build" && Application.loadedLevelName != "BuildLowMem")
            {
				CraftScreen();
			}
		}
    }

	public void RunScreenAdjustments()
	{
		if (isSmallScreen())
		{
			if(Application.loadedLevelName == "Build" || Application.loadedLevelName == "BuildLowMem")
			{
				BuildScreen();
			}
		}
	}

	void CraftScreen()
	{
		bg.leftAnchor.absolute = -300;
		bg.topAnchor.absolute = 900;

		rtAnchor.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
		rtAnchor.transform.localPosition = new Vector3(-9f,-146f,0f);

		currencyButton.leftAnchor.absolute = -305;
		topPanel.leftAnchor.absolute = -280;
		topPanel.bottomAnchor.absolute = 30;

        craftingView.rightAnchor.absolute = -310;
        slotView.rightAnchor.absolute = -330;
    }

	void BuildScreen()
	{
		// Only bg is null-checked here; the other fields must be assigned in Build scenes.
		if (bg != null)
		{
			bg.leftAnchor.absolute = -280;
			bg.bottomAnchor.absolute = -500;
		}

		rtAnchor.transform.localScale = new Vector3(1.25f,1.25f,1.25f);
		rtAnchor.leftAnchor.absolute = -265;
		rtAnchor.topAnchor.absolute = -140;

		foreach(UIPanel p in tabRegions.regions)
		{
			// Null regions are skipped; the rest get the same clip region.
			if(p != null)
			{
				p.baseClipRegion = new Vector4(0f,-367f,490f,934f);
			}
		}

		playButton.transform.localPosition = new Vector3(0f,865f,0f);
		topPanel.rightAnchor.absolute = -280;
	}

	private bool isSmallScreen()
	{
		try {
			// For example, a screen 1200 px wide at 400 dpi and 1600 px high at 400 dpi gives 3 by
			// 4 inches, a 5 inch diagonal, so it counts as small.
			float widthInches = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.XDPI;
			float heightInches = DisplayMetricsAndroid.HeightPixels / DisplayMetricsAndroid.YDPI;
			
			double diagonalInches = Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));
			
			if (diagonalInches >= 6.0)
			{
				return false;
			}
			else
			{
				return true;
			}
		} catch
		{
			// If the display metrics throw, the screen is treated as large and no layout change is
			// made.
			Debug.LogError("FAILED SCREEN SIZE");
			return false;
		}
	}
}
