/*
 * Forwards a bound string to a sound player as its sound group name, either replacing the current
 * name or appending to it.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.Audio;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.Audio
{
	[BindingTypes( typeof( string ) ), RequireComponent( typeof( BaseSoundPlayer ) )]
	public class SoundGroupNameBinding : Binding
	{
		[SerializeField] bool _append;
		[SerializeField] BaseSoundPlayer _baseSoundPlayer;


		protected override void Awake()
		{
			// Falls back to the sibling component when none is assigned in the inspector.
			if( _baseSoundPlayer == null )
				_baseSoundPlayer = GetComponent<BaseSoundPlayer>();
			base.Awake();
		}

		// ReSharper disable once AssignNullToNotNullAttribute
		protected override void SetValue( [CanBeNull] object obj )
		{
			var groupName = obj as string;
			if( string.IsNullOrEmpty( groupName ) )
			{
				// Null, empty or non-string values are ignored, which leaves the player's current
				// group unchanged.
				return;
			}

			if (_append)
			{
				_baseSoundPlayer.AppendSoundGroupName(groupName);
			}
			else
			{
				_baseSoundPlayer.SetSoundGroupName(groupName);
			}
		}
	}
}
