using System;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// The AnimatorParameterBinding component can update BOOLEAN, FLOAT or TRIGGER
	/// parameters of an Animator controller based on the value of a binded attribute.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public sealed class AnimatorParameterBinding : Binding
	{
		[SerializeField] [UsedImplicitly] private EParameterType _parameterType;
		[SerializeField] [UsedImplicitly] private string _parameterName;
		[SerializeField] [UsedImplicitly] [Tooltip( "Should the boolean value of the bound property be reversed, such that false means active and true means inactive?" )] private bool _inverseBoolean;


		// PRIVATE MEMBERS

		#region Private With Properties

		readonly LazyObject<Animator> _animator;
		readonly LazyObject<int> _parameterHash;

		#endregion

		#region Aux

		private object _targetValue;

		#endregion


		#region Constructors

		/// <summary>
		/// Both lookups are lazy, so GetComponent and the string hash run on first use, not during
		/// construction.
		/// </summary>
		AnimatorParameterBinding()
		{
			_animator      = new LazyObject<Animator>( GetComponent<Animator> );
			_parameterHash = new LazyObject<int>( GetParameterHash );
		}

		#endregion


		// PROTECTED / PRIVATE METHODS

		#region Unity methods

		#region Life cycle methods

		protected override void OnEnable()
		{
			base.OnEnable();

			// A null value is never replayed here; a pending null received while inactive is
			// dropped.
			if( _targetValue != null )
			{
				// The stored value is cleared before SetValue so that, if the object is still
				// inactive, SetValue can store it again instead of losing it.
				var pendingValue = _targetValue;
				_targetValue = null;
				SetValue( pendingValue );
			}
		}

		#endregion

		#endregion

		#region Binding implementation

		/// <summary>
		/// SetValue is invoked when the 'Binder' attribute property is updated.
		/// This method updates the Animator parameter with 'val' as its value.
		/// </summary>
		protected override void SetValue( object val )
		{
			// NOTE: C# Proxies are not allowed to run on inactive structures (gameObject or MonoBehaviours).
			//       So... we will only update if our gameObject is active.
			//       otherwise, save data for later update.

			if( gameObject.activeInHierarchy )
			{
				ApplyValue( val );
			}
			else
			{
				// save value to be updated on later OnEnable
				_targetValue = val;
			}
			base.SetValue( val );
		}

		#endregion

		#region Helper functions

		#region Life cycle methods

		int GetParameterHash()
		{
			return Animator.StringToHash( _parameterName );
		}

		#endregion

		#endregion

		#region Common Behaviour

		void ApplyValue( object val )
		{
			if( _animator.Value == null )
			{
				Debug.LogWarning( "[AnimatorParameterBinding::ApplyValue] No Animator found in gameObject " + gameObject.name, gameObject );
				return;
			}

			switch( _parameterType )
			{
				case EParameterType.Boolean:
					ReceiveBooleanValue( val );
					break;

				case EParameterType.Float:
					ReceiveFloatValue( val );
					break;

				case EParameterType.Integer:
					ReceiveIntValue( val );
					break;

				// Trigger and any other unlisted enum value fall through to the trigger path.
				default:
					ReceiveTriggerValue( val );
					break;
			}
		}

		#endregion

		#region Trigger Behaviours

		void ReceiveBooleanValue( object val )
		{
			// Null counts as false before inversion, so with _inverseBoolean a null value sets the
			// bool to true.
			var boolVal = val != null && Convert.ToBoolean( val );
			if( _inverseBoolean ) boolVal = !boolVal;
			_animator.Value.SetBool( _parameterHash.Value, boolVal );
		}

		void ReceiveFloatValue( object val )
		{
			// Null maps to 0; non-numeric values make Convert throw.
			var floatVal = val == null ? 0f : Convert.ToSingle( val );
			_animator.Value.SetFloat( _parameterHash.Value, floatVal );
		}

		void ReceiveIntValue( object val )
		{
			var intVal = val == null ? 0 : Convert.ToInt32( val );
			_animator.Value.SetInteger( _parameterHash.Value, intVal );
		}

		void ReceiveTriggerValue( object val )
		{
			var boolVal = val != null && Convert.ToBoolean( val );
			if( _inverseBoolean ) boolVal = !boolVal;
			// Only a true result sets the trigger; false never resets it.
			if( boolVal ) _animator.Value.SetTrigger( _parameterHash.Value );
		}

		#endregion


		// NESTED TYPES

		#region EParameterType enum

		[System.Serializable]
		public enum EParameterType
		{
			Trigger,
			Boolean,
			Integer,
			Float
		}

		#endregion
	}
}
