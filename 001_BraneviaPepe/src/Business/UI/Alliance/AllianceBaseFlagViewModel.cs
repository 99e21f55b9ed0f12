using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.UI.Common;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance
{
	/// <summary>
	/// A generic flag ViewModel that consumes a <see cref="T"/> data type, which the current flag type is managing.
	/// </summary>
	/// <typeparam name="T">The type of data that the current flag is representing.</typeparam>
	public abstract class AllianceBaseFlagViewModel<T> : ToggleItemViewModel where T : class
	{
		public PropertyBinding<Texture2D> ButtonTexture;

		protected T _data;

		/// <summary>
		/// If data is not a T, _data stays null and only an error is logged, so subclasses must
		/// handle a null _data.
		/// </summary>
		public override void SetData(object data)
		{
			base.SetData(data);

			_data = data as T;
			if (_data == null)
			{
				Debug.LogErrorFormat("[AllianceBaseFlagViewModel<T>.SetData()] data is not a valid {0}", typeof(T).Name);
			}
		}

		/// <param name="buttonTexture2D">The texture2d that will be display in the flag toggle item.</param>
		/// <param name="isDefault">If the current flag is the default one, make it toggled.</param>
		public void OnShow(Texture2D buttonTexture2D, bool isDefault)
		{
			base.OnShow();
			ButtonTexture.Value = buttonTexture2D;

			// Only one flag per list should be passed isDefault = true, since selecting it toggles
			// it on.
			if (isDefault)
			{
				OnSelect();
			}
			else
			{
				Deselect();
			}
		}
	}
}
