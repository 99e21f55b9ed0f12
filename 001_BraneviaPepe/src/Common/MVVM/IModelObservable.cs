namespace Branevia.Pepe.Common.MVVM
{
	// The model uses this to communicate a change to its subscribed observers
	public interface IModelObservable
	{
		/// <summary>
		/// Subscribed observers receive OnDataChanged when the model changes.
		/// </summary>
		void Subscribe(IModelObserver observer);
		void Unsubscribe(IModelObserver observer);
	}
}
