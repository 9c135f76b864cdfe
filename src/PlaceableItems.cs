// The blocks and items a player places and crafts; names equal the server data keys and sprite names.
public enum PlaceableItems
{
	NULL,
	NONE,
	DoNothing,
	Archers,
	Ballista,
	Brass,
	Brick,
	Bronze,
	Catapult,
	Copper,
	DragonsFire,
	Gold,
	Iron,
	Lead,
	LightningStorm,
	MagicCore,
	MysticShield,
	NullMagic,
	Silver,
	SlowTime,
	Stone,
	Wood
}
