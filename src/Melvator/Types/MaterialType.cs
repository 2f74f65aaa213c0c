namespace Melvator.Types
{
	/// <summary>
	/// The set of shared materials a batched object draws with: its own, tinted, or see-through.
	/// </summary>
	public enum MaterialType
	{
		None = 0,
		Original = 1,
		Color = 2,
		Translucence = 3,
	}
}
