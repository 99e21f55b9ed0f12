/*
 * Receives a model change as an untyped object passed to OnDataChanged.
 */
namespace Branevia.Pepe.Common.MVVM
{
	public interface IModelObserver
	{
		void OnDataChanged(object data);
	}
}
