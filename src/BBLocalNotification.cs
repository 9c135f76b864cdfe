/*
 * Publishes the most recently awakened instance through a static accessor so other code can reach
 * it without a scene lookup.
 */
using UnityEngine;

public class BBLocalNotification : MonoBehaviour {
	static BBLocalNotification instance;

	public static BBLocalNotification Instance {
		get
		{
			return instance;
		}
	}


	void Awake()
	{
		instance = this;
	}

	void Start () {
		
	}
	
	public void SetLocalNotification(string title , string message, int minituesFromNow)
	{
	}
	
	public void ClearAllLocalNotifications()
	{
	}
}
