/// <summary>
/// Fourteen goodie categories, numbered from zero, with Snacks as the default.
/// </summary>
public enum GoodieType {
	Snacks,
	Drinks,
	Objects,
	Table,
	DungeonMaster,
	FurnitureLeft,
	FurnitureRight,
	Door,
	Floor,
	Rug,
	Window,
	Books,
	Pet,
	Wall
}
