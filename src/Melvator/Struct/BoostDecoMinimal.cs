namespace Melvator.Struct
{
	/// <summary>
	/// A boost deco named by its id alone.
	/// </summary>
	public class BoostDecoMinimal
	{
		public string DecoId { get; set; }
	}
}
