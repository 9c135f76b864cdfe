/*
 * Opens the erase panel on a double tap or after a press is held for 50 Update calls, which counts
 * frames rather than seconds.
 */
using UnityEngine;

public class EraserHold : MonoBehaviour 
{
	private bool pressing;
	private bool holding;
	private float timer;
	public GameObject erasePanel;
	
	void Start()
	{
		holding = false;
	}
	
	public void DoubleTap()
	{	
		EraseTower();
	}
	
	public void Pressed()
	{
		pressing = true;
	}
	
	public void Released()
	{
		pressing = false;
		holding = false;
	}
	
	void Update () 
	{
		if(pressing)
		{
			if(timer <= 50)
				timer ++;
		}
		else
		{
			timer = 0;
		}
		// holding stops the panel from reopening every frame until Released resets it.
		if(timer >= 50 && holding == false)
		{
			holding = true;
			EraseTower();
		}	
	}
	
	void EraseTower()
	{
		erasePanel.SetActive(true);
	}
}
