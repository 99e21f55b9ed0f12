namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	/// <summary>
	/// All is the zero value, so an unset subtype defaults to the include-everything member.
	/// </summary>
	public enum EBuildingSubtype
	{
		/// <summary>
		/// Client-side type to include all building subtypes in a predicate
		/// </summary>
		All,
		Bank,
		House
	}
}
