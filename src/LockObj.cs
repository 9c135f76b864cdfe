using UnityEngine;

/// <summary>
/// Pins the object to lockPos, in world or local space, on every frame.
/// </summary>
public class LockObj : MonoBehaviour {

	public Vector3 lockPos;
	public bool isLocal;
	// Use this for initialization
	void Start () {

		if (!isLocal)
			gameObject.transform.position = lockPos;
		else
			gameObject.transform.localPosition = lockPos;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (!isLocal)
			gameObject.transform.position = lockPos;
		else
			gameObject.transform.localPosition = lockPos;
	}
}
