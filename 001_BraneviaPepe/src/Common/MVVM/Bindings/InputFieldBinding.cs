/*
 * Keeps a Unity InputField and a bound view-model string in step, and can forward edits to
 * view-model methods. Awake caps the length, resolves the optional method names by reflection and
 * hooks the value-changed and end-edit events. Each edit calls the found method and raises a flag.
 * The next LateUpdate then cleans the text with the regex and whitespace rules and writes it to
 * the string property. SetValue replaces the text from the model, OnValidateInput rejects emoji
 * and symbols as they are typed, and Start can focus the field after a delay.
 */
using System;
using System.Text.RegularExpressions;
using Branevia.Attributes;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(InputField))]
    public class InputFieldBinding : Binding
    {
        [Header("Regex Parameters")]
        
        [Tooltip("Replaces all spaces in the start, end and double spaces in the midle of the string by empty strings. This will NOT remove spaces from the end of the string (otherwise the player will not be able to input 2 words).")]
        [SerializeField]
        private bool _replaceExceededWhiteSpaces;
        
        [SerializeField]
        private bool _autofocus;
        
        /// <summary>
        /// Each run of one or more characters from this class is replaced as a whole by
        /// _textRegexReplacement. With the empty default they are removed, so "a.b!!c" becomes
        /// "abc".
        /// </summary>
        [Tooltip("The regex pattern. All the characters that match this pattern will be REPLACED in the string by the 'Text Regex Replacement' string.")]
        [SerializeField]
        private string _regexPattern = @"[\%\/\\\&\?\,\;\:\!\+\.\""\@\#\$\¨\*\(\)\=\§\¹\²\³\£\¢\¬\¢ºª\]\[\}\{\^\`\´\~\<\>\|°]+";

        [Tooltip("The string replacement. This is the string that will be used to replace the characters that match the '_textRegexPattern'.")]
        [SerializeField]
        private string _textRegexReplacement = string.Empty;

        [Header("Emoji Params")] 
        
        [SerializeField] 
        private bool _replaceAnyEmojiByEmptyString = true;

        
        /// <summary>
        /// The character limit is copied to the InputField once in Awake, so later changes to it do
        /// not reach the field.
        /// </summary>
        [Header("Other Parameters")]
        
        [SerializeField]
        private int _textCharacterLimit = 16;

        [SerializeField][Tooltip("Avoid values minor than 0.5")] 
        private float _timeToAutofocus = 1f;
        
        /// <summary>
        /// Set by ValueChanged and cleared in LateUpdate, so the cleanup and the property write run
        /// at most once per frame, however many edits came in.
        /// </summary>
        private bool _isTextChanged;
        private InputField _input;
        private MethodInfoData _onChangeValueData;
        private MethodInfoData _onEndEditData;

        [UsedImplicitly]
        [SerializeField]
        private string _onChangeValue;
        
        [UsedImplicitly]
        [SerializeField]
        private string _onEndEdit;

        protected override void Awake()
        {
            _input = GetComponent<InputField>();
            _input.characterLimit = _textCharacterLimit;
            base.Awake();
            
            if (!string.IsNullOrEmpty(_onChangeValue))
            {
                _onChangeValueData = FindMethodInViewModel(_viewModel, _onChangeValue);
            }

            if (!string.IsNullOrEmpty(_onEndEdit))
            {
                _onEndEditData = FindMethodInViewModel(_viewModel, _onEndEdit);
            }
            
            // These listeners are added unconditionally. OnEnable adds them again only when a
            // handler was found, removing any existing copy first so each is registered once.
            _input.onValueChanged.AddListener(ValueChanged);
            _input.onEndEdit.AddListener(OnEndEdit);
        }

        protected override void Start()
        {
            if (_autofocus)
            {
                EventProxy.InvokeLater(_timeToAutofocus, Autofocus);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_onChangeValueData != null)
            {
                _input.onValueChanged.RemoveListener(ValueChanged);
                _input.onValueChanged.AddListener(ValueChanged);
            }

            if (_onEndEditData != null)
            {
                _input.onEndEdit.RemoveListener(OnEndEdit);
                _input.onEndEdit.AddListener(OnEndEdit);
            }
            
            // onValidateInput is a plain delegate, so the handler is added on enable and removed
            // on disable to keep one subscription while the component is enabled.
            _input.onValidateInput += OnValidateInput;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_onChangeValueData != null)
            {
                _input.onValueChanged.RemoveListener(ValueChanged);
            }

            if (_onEndEditData != null)
            {
                _input.onEndEdit.RemoveListener(OnEndEdit);
            }
            
            _input.onValidateInput -= OnValidateInput;
        }

        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            // Returning '\0' makes the InputField drop the character. An emoji outside the Basic
            // Multilingual Plane arrives as two surrogate halves, and each half is refused here.
            // Single-character symbols such as © are OtherSymbol and are refused too.
            System.Globalization.UnicodeCategory unicodeCategory = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(addedChar);
            if (_replaceAnyEmojiByEmptyString)
            {
                if (unicodeCategory == System.Globalization.UnicodeCategory.Surrogate ||
                    unicodeCategory == System.Globalization.UnicodeCategory.OtherSymbol)
                {
                    return '\0';
                }
            }

            return addedChar;
        }

        public void ValueChanged(string text)
        {
            if (_onChangeValueData != null)
            {
                // A one-slot Parameters array means the method takes a string, so the text is
                // written into it before the call. A parameterless method gets null.
                if (_onChangeValueData.Parameters.Length == 1)
                {
                    _onChangeValueData.Parameters[0] = text;
                }
                _onChangeValueData.Invoke();
            }

            _isTextChanged = true;
        }
        
        public void OnEndEdit(string text)
        {
            if (_onEndEditData != null)
            {
                if (_onEndEditData.Parameters.Length == 1)
                {
                    _onEndEditData.Parameters[0] = text;
                }
                _onEndEditData.Invoke();
            }
        }
        
        protected override void SetValue(object obj)
        {
            // Null clears the field. Assigning text raises onValueChanged when it differs, so
            // model-supplied text also goes through the LateUpdate cleanup and is written back.
            _input.text = obj != null ? obj.ToString() : string.Empty;
        }

        /// <summary>
        /// Accepts only a public instance method of that exact name on the view model's runtime
        /// type, returning void and taking nothing or a single string; anything else gives null.
        /// GetMethod throws AmbiguousMatchException if the name is overloaded.
        /// </summary>
        private static MethodInfoData FindMethodInViewModel(ViewModel viewModel, string methodName)
        {
            System.Reflection.MethodInfo method = viewModel.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance
                                                                       | System.Reflection.BindingFlags.Public);
            if (method != null && method.ReturnType == typeof(void))
            {
                System.Reflection.ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType == typeof(string)))
                {
                    MethodInfoData methodInfoData = new MethodInfoData
                    {
                        MethodInfo = method,
                        Target = viewModel,
                        Parameters = parameters.Length == 0 ? null : new object[1]
                    };
                    return methodInfoData;
                }
            }

            return null;
        }

        private void Autofocus()
        {
            if (_input == null)
            {
                return;
            }
            
            _input.Select();
            _input.ActivateInputField();
        }
        
        /// <summary>
        /// The regex runs before the whitespace cleanup, so removing characters between spaces
        /// still leaves one space. Example: "  hi . there  " becomes "  hi  there  " after the
        /// regex, then "hi there " after trimming and collapsing; the trailing space survives.
        /// </summary>
        private void LateUpdate()
        {
            if (_isTextChanged)
            {
                if (!string.IsNullOrEmpty(_regexPattern))
                {
                    // Setting text here can raise onValueChanged again and call the view-model
                    // method with the cleaned text. The flag is cleared at the end, so the cleanup
                    // does not repeat next frame.
                    _input.text = Regex.Replace(_input.text, _regexPattern, _textRegexReplacement);
                }
                
                if (_replaceExceededWhiteSpaces)
                {
                    _input.text = _input.text.TrimStart();
                    _input.text = Regex.Replace(_input.text, @"(\s)\s+", "$1");
                }
                BindingInfo bindingInfo = this.GetPropertyBindingByName();
                
                if (bindingInfo != null)
                {
                    // Only a PropertyBinding<string> is written; other property types are left
                    // unchanged.
                    ViewModel.PropertyBinding<string> stringPropertyBinding = bindingInfo.PropertyBindingInstance as ViewModel.PropertyBinding<string>;
                    if (stringPropertyBinding != null)
                    {
                        stringPropertyBinding.Value = _input.text;
                    }
                }
                
                _isTextChanged = false;
            }
        }

        public static string SafeTrim(string inputString)
        {
            return !string.IsNullOrEmpty(inputString) ? inputString.Trim() : string.Empty;
        }

        private class MethodInfoData
        {
            public System.Reflection.MethodInfo MethodInfo;
            public object Target;
            public object[] Parameters;

            public void Invoke()
            {
                MethodInfo.Invoke(Target, Parameters);
            }
        }
    }
}
