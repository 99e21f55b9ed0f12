/*
 * A condition exposed as a single boolean Check.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
	public interface IExecutionConstraint
	{
		bool Check();
	}
}
