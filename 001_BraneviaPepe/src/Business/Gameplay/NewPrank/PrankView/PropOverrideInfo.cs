/*
 * Names one prop to load for a skill, with an optional override name that becomes part of its
 * lookup key.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView
{
	public class PropOverrideInfo
	{
		public string Name;
		public string OverrideName;

		public PropOverrideInfo(string name) : this(name, string.Empty)
		{
		}

		public PropOverrideInfo(string name, string overridenName)
		{
			Name = name;
			OverrideName = overridenName;
		}
	}
}
