/*
 * Holds a resource's display data; the factory ignores its data argument and derives the sprite
 * name from the resource name, so "x" gives "vial_x".
 */
using System.Collections.Generic;

public class ResourceModel
{
    public string itemName;
    public string sort;
    public string imageSpriteName;
    public float dropChance;

    public static ResourceModel CreateNewItem(string n, float dc, Dictionary<object, object> data = null)
    {
        ResourceModel r = new ResourceModel();
        r.imageSpriteName = "vial_" + n;
        r.itemName = n;
        r.dropChance = dc;
        return r;
    }

}
