using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
	/// <inheritdoc />
	/// <summary>
	/// Base class for all sound playing client objects.
	/// Defines the sound group name that will be played by this object, and derived classes should define the playing behaviour
	/// </summary>
	public abstract class BaseSoundPlayer : MonoBehaviour
	{
		[SerializeField, UsedImplicitly, Tooltip("The default sound played")]
		protected string _soundName;

		private string _defaultSoundName;
		private bool _defaultNameSet;

		/// <summary>
		/// Patch the sound group name played by the player with another common one
		/// </summary>
		/// <param name="groupName">the new group to use</param>
		public void SetSoundGroupName(string groupName)
		{
			// This does not reset the stored base name, so a later append still builds on the name
			// captured first.
			_soundName = groupName;
		}

		/// <summary>
		/// Appends a string at the end of the default sound played
		/// </summary>
		/// <param name="stringToAppend">the string to append</param>
		public void AppendSoundGroupName(string stringToAppend)
		{
			if (!_defaultNameSet)
			{
				// The first name seen is kept as the base, so repeated appends replace the suffix
				// instead of stacking.
				_defaultSoundName = _soundName;
				_defaultNameSet = true;
			}

			_soundName = _defaultSoundName + stringToAppend;
		}
	}
}
