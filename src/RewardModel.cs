/// <summary>
/// Pairs a reward item type with its quantity.
/// </summary>
public class RewardModel
{
    public RewardItems itemType;
    public int qty;

    public static RewardModel CreateNewItem(RewardItems i, int q)
    {
        RewardModel r = new RewardModel();
        r.itemType = i;
        r.qty = q;
        return r;
    }
}
