/*
 * Base view model that runs the subclass's Initialize once, on whichever of SetData or OnShow
 * comes first, after the base call returns.
 */
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI
{
	public abstract class InitializableViewModel : ViewModel
	{
		private bool _initialized;
		
		protected abstract void Initialize();

		public override void OnShow()
		{
			base.OnShow();
			CheckInitialized();
		}

		public override void SetData(object data)
		{
			base.SetData(data);
			CheckInitialized();
		}

		private void CheckInitialized()
		{
			if (_initialized != true)
			{
				Initialize();
				_initialized = true;
			}	
		}

	}
}
