namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	/// <summary>
	/// Defines what curve a given stat apply to each level in sequence.
	/// </summary>
	public enum EStatCurveType
	{
		None,
		Level,
		Quality,
		Evolution
	}
}
