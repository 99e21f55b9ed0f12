/*
 * Defines two PropertyAttribute types that have no drawing logic of their own. The second one
 * stores the name of a property that holds a hash, plus optional prefix and suffix text, for a
 * property drawer to read.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util.Attributes
{
	public class AsCharacterPopupAttribute : PropertyAttribute
	{
	}
	
	public class ElementNameByCharacterHashAttribute : PropertyAttribute
	{
		public string PropertyContainingHash;
		public string Prefix;
		public string Suffix;

		/// <summary>
		/// When no prefix or suffix is given, it is set to an empty string.
		/// </summary>
		public ElementNameByCharacterHashAttribute(string propertyContainingHash) : this(string.Empty, propertyContainingHash, string.Empty)
		{
		}

		public ElementNameByCharacterHashAttribute(string propertyContainingHash, string suffix) : this(string.Empty,
			propertyContainingHash, suffix)
		{
		}

		public ElementNameByCharacterHashAttribute(string prefix, string propertyContainingHash, string suffix)
		{
			Prefix = prefix;
			PropertyContainingHash = propertyContainingHash;
			Suffix = suffix;
		}
	}
}
