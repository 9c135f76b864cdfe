/*
 * Moves a paint or erase cursor sprite to follow the pointer, sharing its visibility through
 * CameraFollow's static flags. PaintMode and EraseMode pick the sprite and activate the object,
 * and TurnOff deactivates it, so Update only runs while it is active.
 */
using UnityEngine;

public class PaintIndicator : MonoBehaviour {
	
	[SerializeField]
	private string paintImage;
	
	[SerializeField]
	private string eraseImage;

	private bool isOn = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// Two or more touches hide the cursor and clear the flags, and isOn brings them back once
		// fewer touches remain.
		if (Input.touchCount >=2) {
			CameraFollow.isPaintBrush = false; 
			CameraFollow.isVisible = false;
			this.GetComponent<UISprite>().enabled = false;
		}
		else if (isOn) {
			CameraFollow.isPaintBrush = true;
			CameraFollow.isVisible = true;
			this.GetComponent<UISprite>().enabled = true;
		}
		Vector3 mousePos = NUtilities.Util.GetMousePositionOnTransform(this.gameObject.transform.parent.transform);
		this.gameObject.transform.localPosition = mousePos;
	}
	
	public void PaintMode() {
		if (TutorialManager.Instance.tutorialSoCantPressAnything) {
			// While the tutorial blocks input, paint mode is still allowed, but only when the
			// stored build step equals 13 and the build tutorial is not marked done.
			if (PlayerPrefs.GetInt ("TutorialBuildStepFinished", 0) == 13 && PlayerPrefs.GetInt ("TutorialBuildDone", 0) != 1) {
				
			} else {
				return;
			}
		}
		Vector3 mousePos = NUtilities.Util.GetMousePositionOnTransform(this.gameObject.transform.parent.transform);
		this.gameObject.transform.localPosition = mousePos;
		this.GetComponent<UISprite>().spriteName = paintImage;
		this.gameObject.SetActive(true);
		isOn = true;
		if (PlayerPrefs.GetInt ("TutorialBuildStepFinished", 0) == 13) {
			TutorialManager.Instance.Done (0);
		}
	}
	
	public void EraseMode() {
		if (TutorialManager.Instance.tutorialSoCantPressAnything) {
			return;
		}
		Vector3 mousePos = NUtilities.Util.GetMousePositionOnTransform(this.gameObject.transform.parent.transform);
		this.gameObject.transform.localPosition = mousePos;
		this.GetComponent<UISprite>().spriteName = eraseImage;
		this.gameObject.SetActive(true);
		isOn = true;
	}
	
	public void TurnOff() {
		CameraFollow.isPaintBrush = false; 
		CameraFollow.isVisible = false;
		this.gameObject.SetActive(false);
		isOn = false;
	}
}
