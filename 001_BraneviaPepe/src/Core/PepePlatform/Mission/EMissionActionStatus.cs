/*
 * Mission action statuses 0 to 3; New, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public enum EMissionActionStatus
	{
		New         = 0,
		Started     = 1,
		Completed   = 2,
		Rewarded    = 3
	}
}
