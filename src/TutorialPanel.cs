// The game's tutorial panel: the text box of a tutorial step, with the spot its particles start from.
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
	public Transform particleOrigin;
}
