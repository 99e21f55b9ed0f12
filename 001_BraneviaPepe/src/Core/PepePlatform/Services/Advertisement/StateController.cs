using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement
{
	/// <summary>
	/// Holds one state and tells its listeners each time it changes to another value.
	/// </summary>
	public class StateController<T>
	{
		public event Action<T> OnChanged;

		public T State { get; private set; }

		public void ChangeState(T state)
		{
			if (EqualityComparer<T>.Default.Equals(State, state))
			{
				return;
			}

			State = state;
			if (OnChanged != null)
			{
				OnChanged(state);
			}
		}
	}
}
