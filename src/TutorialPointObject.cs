// The game's tutorial marker: tags an object that a tutorial step points at.
using UnityEngine;

public class TutorialPointObject : MonoBehaviour
{
	public enum ObjectType
	{
		None,
		BallistaObject,
		SlowTimeObject
	}

	public ObjectType thisType;
}
