/// <summary>
/// Define what item type it is.
/// </summary>
public enum ItemType
{
	Basic,
	Currency,
	InGame,
	BeforeGame,
	/// <summary>
	/// AllItemType comes last, so its value, 4, equals the count of real types.
	/// </summary>
	AllItemType
}
