// Kinds of daily reward; names are matched in the server data's reward categories.
public enum RewardItems
{
	Crystal,
	Resource
}
