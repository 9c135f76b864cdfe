/*
 * Builds item definitions from loosely typed key/value data, turning each entry's text into typed
 * stat fields and two resource-count tables. CreateNewItem drives everything: it fetches each key
 * through GetValueFromDict, parses the text with TryParse, and converts nested resource tables
 * through GetEnumForResource. A missing or unparsable entry leaves its field at zero or false, so
 * callers cannot tell an absent stat from an explicit zero. The result is plain public state with
 * no further validation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemModel
{
    public string itemName;
    public string category;

    private int tier;

    public float hp;
    public float buildCost;
    public float effectDuration;
    public int placementLimit;
    public float initialChargeTime;
    public float rechargeTime;
    public bool shields;
    public bool heals;
    public float healAmount;

    public float physicalDamage;
    public float magicDamage;
    public float firingAngleMin;
    public float firingAngleMax;
    public float firingSpeedMin;
    public float firingSpeedMax;
    public int aoe;
    public int xp;

    public int skin;

    public bool isCraftable;
    public int craftingQuantity;
    public float craftingDuration;
    public Dictionary<CraftingResources, int> craftingRequirements;
    public Dictionary<CraftingResources, int> lootDrops;

    /// <summary>
    /// Combined damage: physicalDamage 12 and magicDamage 8 give 20. It is recomputed on each read,
    /// so it follows later edits to either field.
    /// </summary>
    public float damageAmount
    {
        get
        {
            return physicalDamage + magicDamage;
        }
    }

    public static ItemModel CreateNewItem(string c, string n, Dictionary<object, object> data)
    {
        ItemModel IM = new ItemModel();
        IM.itemName = n;
        IM.category = c;

        // Every TryParse here assigns the type's default to its out field on failure, so the empty
        // if bodies are enough. A null from GetValueFromDict for a missing key also fails the
        // parse. Float parsing uses the current culture's number format.
        if (int.TryParse(IM.GetValueFromDict(data, "tier"), out IM.tier)) { }

        if (float.TryParse(IM.GetValueFromDict(data, "hp"), out IM.hp)) { }
        if (float.TryParse(IM.GetValueFromDict(data, "buildCost"), out IM.buildCost)) { }
        if (float.TryParse(IM.GetValueFromDict(data, "effectDuration"), out IM.effectDuration)) { }
        if (int.TryParse(IM.GetValueFromDict(data, "placementLimit"), out IM.placementLimit)) { }
        if (float.TryParse(IM.GetValueFromDict(data, "initialChargeTime"), out IM.initialChargeTime)) { }
        if (float.TryParse(IM.GetValueFromDict(data, "rechargeTime"), out IM.rechargeTime)) { }
        if (bool.TryParse(IM.GetValueFromDict(data, "isCraftable"), out IM.isCraftable)) { }
        else
        {
            IM.isCraftable = false;
        }

        if (int.TryParse(IM.GetValueFromDict(data, "craftingQuantity"), out IM.craftingQuantity)) { }
        if (float.TryParse(IM.GetValueFromDict(data, "craftingDuration"), out IM.craftingDuration)) { }

        if (bool.TryParse(IM.GetValueFromDict(data, "shields"), out IM.shields)) { }
        else
        {
            IM.shields = false;
        }

        // healAmount is read whenever heals parses, even when heals is false; an unparsable heals
        // value forces both fields to their off state.
        if (bool.TryParse(IM.GetValueFromDict(data, "heals"), out IM.heals))
        {
            if (float.TryParse(IM.GetValueFromDict(data, "healAmount"), out IM.healAmount)) { }
        }
        else
        {
            IM.heals = false;
            IM.healAmount = 0;
        }

        if (float.TryParse(IM.GetValueFromDict(data, "physicalDamage"), out IM.physicalDamage)) { }
        else
        {
            IM.physicalDamage = 0;
        }
        if (float.TryParse(IM.GetValueFromDict(data, "magicDamage"), out IM.magicDamage)) { }
        else
        {
            IM.magicDamage = 0;
        }
        if (float.TryParse(IM.GetValueFromDict(data, "firingAngleMin"), out IM.firingAngleMin)) { }
        else
        {
            IM.firingAngleMin = 0;
        }
        if (float.TryParse(IM.GetValueFromDict(data, "firingAngleMax"), out IM.firingAngleMax)) { }
        else
        {
            IM.firingAngleMax = 0;
        }
        if (float.TryParse(IM.GetValueFromDict(data, "firingSpeedMin"), out IM.firingSpeedMin)) { }
        else
        {
            IM.firingSpeedMin = 0;
        }
        if (float.TryParse(IM.GetValueFromDict(data, "firingSpeedMax"), out IM.firingSpeedMax)) { }
        else
        {
            IM.firingSpeedMax = 0;
        }

        if (int.TryParse(IM.GetValueFromDict(data, "skin"), out IM.skin)) { }
        else
        {
            IM.skin = 0;
        }

        if (int.TryParse(IM.GetValueFromDict(data, "aoe"), out IM.aoe)) { }
        if (int.TryParse(IM.GetValueFromDict(data, "xp"), out IM.xp)) { }
        else
        {
            IM.xp = 0;
        }

        // Each key must be a string and each value must print as an integer, otherwise the cast or
        // int.Parse throws. Unknown resource names map to NULL, so two of them in one table make
        // Add throw on the duplicate key.
        IM.craftingRequirements = new Dictionary<CraftingResources, int>();
        Dictionary<object, object> subDict = GameDataManager.GetSubDictionary(data, "craftingRequirements");

        if (subDict.Count > 0)
        {
            foreach (string type in subDict.Keys)
            {
                IM.craftingRequirements.Add(IM.GetEnumForResource(type), int.Parse(subDict[type].ToString()));
            }
        }

        // lootDrops follows the same parsing and duplicate rules as craftingRequirements.
        IM.lootDrops = new Dictionary<CraftingResources, int>();
        Dictionary<object, object> subDictLoot = GameDataManager.GetSubDictionary(data, "lootDrops");

        if (subDictLoot.Count > 0)
        {
            foreach (string type in subDictLoot.Keys)
            {
                IM.lootDrops.Add(IM.GetEnumForResource(type), int.Parse(subDictLoot[type].ToString()));
            }
        }

        return IM;
    }

    /// <summary>
    /// Linear, case-sensitive match against enum member names; anything unmatched, including a name
    /// in different casing, yields NULL.
    /// </summary>
    private CraftingResources GetEnumForResource(string res)
    {
        foreach(CraftingResources val in Enum.GetValues(typeof(CraftingResources)))
        {
            if (val.ToString().Equals(res))
            {
                return val;
            }
        }
        return CraftingResources.NULL;
    }

    /// <summary>
    /// Returns the stored object's text form, or null when the key is absent.
    /// </summary>
    private string GetValueFromDict(Dictionary<object,object> data, string key)
    {
        object value = null;
        if(data.TryGetValue(key, out value))
        {
            return value.ToString();
        }
        return null;
    }
}
