/*
 * Holds one crafting slot's name, item and finish time, built from server strings; DateTime.Parse
 * throws if the time text cannot be parsed.
 */
using System;
using UnityEngine;

public class CraftingSlotModel {
	public string slotName;
	public PlaceableItems itemInSlot;
	public DateTime completionTime;
	
	public static CraftingSlotModel CreateNewItem(string sName, string itemN, string craftTime)
	{
		return new CraftingSlotModel{slotName = sName, itemInSlot = GameDataManager.GetEnumForResource(itemN), completionTime = DateTime.Parse(craftTime) };
	}
}
