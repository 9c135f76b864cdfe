/*
 * Inventory categories: None at zero, then currencies, items, energy, boosts and bundles.
 */
namespace TelraNex
{
    public enum GeneralInventoryCategory
    {
        None,
        HardCurrency,
        SoftCurrency,
        DualCurrency,
        Items,
        Energy,
        Boosts,
        Bundles
    }
}
