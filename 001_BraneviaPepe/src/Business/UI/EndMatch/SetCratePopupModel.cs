/*
 * Carries a crate model GameObject; when unset, the reference is null.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.EndMatch
{
	public struct SetCratePopupModel
	{
		public GameObject CrateModel;
	}
}
