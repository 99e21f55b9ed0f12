using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace Branevia.Pepe.Common.MVVM
{
	/// <summary>
	/// A Binding used to bind UnityEngine.UI.InputField events to a ViewModel Command
	/// The command should be a method with (string) signature (only if the type of the InputField is a string) and
	/// we'll add it as a listener of the InputField's onValueChanged event.
	/// </summary>
	[RequireComponent(typeof(InputField))]
	public class InputFieldBinding : Binding
	{
		[UsedImplicitly]
		[SerializeField]
		private string _onChangeValue;
		/// <summary>
		/// Player names are capped at 16 characters, and letters, digits and underscore are the
		/// only characters kept.
		/// </summary>
		[UsedImplicitly]
		[SerializeField]
		private const int _playerNameCharacterLimit = 16;
		private string _playerNameRegexPattern = "[^a-zA-Z0-9_]";
		private string _playerNameRegexReplacement = string.Empty;
		private bool _isPlayerNameChanged;
		
		private InputField _input;
		private MethodInfo _methodInfo;

		protected override void Awake()
		{
			_input = GetComponent<InputField>();
			// Set before base.Awake so the limit is in place before any bound value arrives.
			_input.characterLimit = _playerNameCharacterLimit;
			
			base.Awake();

			MethodInfo commandMethodInfo = _viewModel.GetType().GetMethod(_onChangeValue, BindingFlags.Public | BindingFlags.Instance);
			if (commandMethodInfo != null && commandMethodInfo.ReturnType == typeof(void))
			{
				ParameterInfo[] parameters = commandMethodInfo.GetParameters();
				// Only void methods taking nothing or a single string are accepted; otherwise no
				// listener is added.
				if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType == typeof(string)))
				{
					_methodInfo = commandMethodInfo;
					
					_input.onValueChanged.AddListener(ValueChanged);
				}
			}
		}

		public void ValueChanged(string text)
		{
			if (_viewModel != null && _methodInfo != null)
			{
				// A parameterless command gets null arguments, a one-string command gets the new
				// text.
				_methodInfo.Invoke(_viewModel, _methodInfo.GetParameters().Length == 0 ? null : new object[] { text });
				_isPlayerNameChanged = true;
			}
		}

		protected override void SetValue(object obj)
		{
			_input.text = obj != null ? obj.ToString() : string.Empty;
		}
		
		/// <summary>
		/// Filtering waits until LateUpdate rather than changing the text inside the change
		/// callback; e.g. "a b!" becomes "ab".
		/// </summary>
		private void LateUpdate()
		{
			if (!_isPlayerNameChanged)
			{
				return;
			}
			
			_input.text = Regex.Replace(_input.text, _playerNameRegexPattern, _playerNameRegexReplacement);
			_isPlayerNameChanged = false;
		}
	}
}
