// Crafting resources; names equal the server data keys. CompletionPopup indexes its labels by value - 1, so Wood is 1.
public enum CraftingResources
{
	NULL,
	Wood,
	Brick,
	Stone,
	Copper,
	Lead,
	Brass,
	Bronze,
	Iron,
	SmallCrystals,
	LargeCrystals,
	NONE,
	random
}
