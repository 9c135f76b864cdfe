// Stand-in for NGUI's NGUITools: making a child from a prefab, and whole random numbers.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of the prefab under the parent, keeping the prefab's local placement.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null);
		if (parent != null) go.layer = parent.layer;
		return go;
	}

	/// <summary>A whole number from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		return Random.Range(min, max + 1);
	}
}
