// The game's tutorial: shows the build, craft and game steps one panel at a time and keeps the
// progress in the PlayerPrefs Tutorial*Step* keys that the scripts read.
using UnityEngine;
using System;
using System.Collections;

public class TutorialManager : MonoBehaviour
{
	// Steps are numbered across the tutorials; each tutorial lists its own in order. The craft
	// tutorial goes on at 40 after the game steps, and 37-39 take a player from the build screen
	// to crafting.
	private static readonly int[][] steps =
	{
		new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 },
		new int[] { 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 40, 41, 42, 43 },
		new int[] { 28, 29, 30, 31, 32, 33, 34, 35, 36 },
		new int[] { 37, 38, 39 }
	};

	// "Tutorial" + key + "StepFinished" holds how many steps of that tutorial are behind the
	// player; "Tutorial" + key + "StepDone" is set to 1 after its last step (the build tutorial's
	// "TutorialBuildDone" is set when its practice battle starts).
	private static readonly string[] keys = { "Build", "Craft", "Play", "CraftLoad" };

	private const int BrickStep = 11;
	private const int CoreStep = 8;

	private static TutorialManager instance;

	public GameObject panel;
	public GameObject particles;
	public GameObject brickHighlight;
	public GameObject brickHighlight2;
	public GameObject brickHighlight3;
	public GameObject brickHighlight4;
	public GameObject coreGameHighlight;

	// Wood pieces put on the highlighted spots so far.
	public int woodHighlightsDone;

	// While a tutorial runs, only what its current step asks for may be pressed.
	public bool tutorialSoCantPressAnything;

	// Skips the practice battle after the build tutorial.
	public bool NoBattleTutorial;

	public bool debugMode;
	public bool craftDebugMode;
	public bool playDebugMode;

	// The practice opponent's tower, in GridBuilding.ToString form.
	[SerializeField]
	private string oppTower;

	// The step whose panel is up; 0 when none.
	private int current;

	public static TutorialManager Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// One manager serves every scene; a second one is removed.
	/// </summary>
	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		if(!PlayerPrefs.HasKey("TutorialOppTower") && !string.IsNullOrEmpty(oppTower))
		{
			PlayerPrefs.SetString("TutorialOppTower", oppTower);
		}
	}

	public void ShowTutorial(int step, string type)
	{
		int tutorial = TutorialOf(step);
		if(tutorial < 0)
		{
			Debug.LogError("No " + type + " tutorial step " + step);
			return;
		}
		Enter(tutorial, Array.IndexOf(steps[tutorial], step));
	}

	/// <summary>
	/// Finishes the step on the panel and shows the next one; a step above 0 names how many steps
	/// are finished now.
	/// </summary>
	public void Done(int step = 0)
	{
		if(current == 0)
		{
			return;
		}
		int tutorial = TutorialOf(current);
		Enter(tutorial, step > 0 ? step : Array.IndexOf(steps[tutorial], current) + 1);
	}

	public IEnumerator DelayedDone(float delay)
	{
		yield return new WaitForSeconds(delay);
		Done(0);
	}

	public void ResetTutorialItems()
	{
		current = 0;
		tutorialSoCantPressAnything = false;
		woodHighlightsDone = 0;
		SetHighlights(false, false);
		if(panel)
		{
			panel.SetActive(false);
		}
		if(particles)
		{
			particles.SetActive(false);
		}
	}

	private static int TutorialOf(int step)
	{
		for(int i = 0; i < steps.Length; i++)
		{
			if(Array.IndexOf(steps[i], step) >= 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Records that finished steps of the tutorial are behind the player and shows the next step,
	/// or closes the tutorial after its last.
	/// </summary>
	private void Enter(int tutorial, int finished)
	{
		string key = "Tutorial" + keys[tutorial];
		bool newStep = PlayerPrefs.GetInt(key + "StepFinished", 0) != finished || current == 0;
		PlayerPrefs.SetInt(key + "StepFinished", finished);

		if(finished >= steps[tutorial].Length)
		{
			if(tutorial > 0)
			{
				PlayerPrefs.SetInt(key + "StepDone", 1);
			}
			PlayerPrefs.Save();
			ResetTutorialItems();
			return;
		}
		PlayerPrefs.Save();

		current = steps[tutorial][finished];
		tutorialSoCantPressAnything = true;
		if(newStep)
		{
			SetHighlights(tutorial == 0 && finished == BrickStep, tutorial == 2 && finished == CoreStep);
		}

		if(panel)
		{
			panel.SetActive(true);
			UILabel label = panel.GetComponentInChildren<UILabel>();
			if(label)
			{
				label.text = LocalizationController.Instance().LocalizedString("LOC_KEY_Tutorial_" + current);
			}
			TutorialPanel tutorialPanel = panel.GetComponent<TutorialPanel>();
			if(particles && tutorialPanel && tutorialPanel.particleOrigin)
			{
				particles.transform.position = tutorialPanel.particleOrigin.position;
				particles.SetActive(true);
			}
		}
	}

	private void SetHighlights(bool bricks, bool core)
	{
		foreach(GameObject highlight in new GameObject[] { brickHighlight, brickHighlight2, brickHighlight3, brickHighlight4 })
		{
			if(highlight)
			{
				highlight.SetActive(bricks);
			}
		}
		if(coreGameHighlight)
		{
			coreGameHighlight.SetActive(core);
		}
	}
}
