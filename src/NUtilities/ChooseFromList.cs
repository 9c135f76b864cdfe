using UnityEngine;

namespace NUtilities {
	//attach this to the parent object to cycle through buttons
	//upon a button click, make sure this buttons is compatible with onclick of nGUI
	
	public class ChooseFromList : MonoBehaviour {
		
		[SerializeField]
		UIButton[] buttons;
		
		int choice;
		
		/// <summary>
		/// The first button starts out marked in green, which matches the default choice of 0.
		/// </summary>
		void Start()
		{
			if (buttons.Length > 0)
			buttons[0].defaultColor = Color.green;
		}
		
		/// <summary>
		/// Marks the clicked button green and clears the others; a click on an object not in the
		/// list just clears them all.
		/// </summary>
		public void OnClick(GameObject buttonGO)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				GameObject go = buttons[i].gameObject;
				if (buttonGO == go)
				{
					buttons[i].defaultColor = Color.green;
					choice = i;
				}
				else
					buttons[i].ResetDefaultColor();
			}
		}
		
		public int GetChoice()
		{
			return choice;
		}
	}
}
