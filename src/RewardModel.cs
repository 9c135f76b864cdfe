/// <summary>
/// Holds a reward item type and quantity; the factory copies both arguments without checking the
/// quantity.
/// </summary>
public class RewardModel
{
    public RewardItems itemType;
    public int qty;

    public static RewardModel CreateNewItem(RewardItems itemType, int quantity)
    {
        RewardModel reward = new RewardModel();
        reward.itemType = itemType;
        reward.qty = quantity;
        return reward;
    }
}
