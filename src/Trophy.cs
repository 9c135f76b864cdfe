// The game's trophy: one entry of Resources/Data/trophies, with the player's progress toward it.
public class Trophy
{
	public int ID;
	public string Name;
	public string Description;
	public string spriteName;
	public string Type;
	public int Points;
	public int CountNeeded;
	// PlayerPrefs key that holds the count made so far.
	public string PPref;
	public int level;
	public float currentProgress;
	public bool Unlocked;
}
