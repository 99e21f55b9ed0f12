/*
 * Compares a bound int with a threshold stored as text and uses the result to enable
 * MonoBehaviours or activate GameObjects in a serialized list. A single condition entry holds both
 * the kind of comparison and the threshold text.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    [Serializable]
    public class ConditionalActivatorBindingListEntry
    {
        public ConditionalActivatorBinding.EBehavior Condition;
        /// <summary>
        /// Parsed with int.Parse on every update, so it must hold an integer such as "3".
        /// </summary>
        public string Value;
    }

    public class ConditionalActivatorBinding : Binding
    {
        [SerializeField]
        private ConditionalActivatorBindingListEntry _conditions;

        public enum EBehavior
        {
            Equal,
            NotEqual,
            LessOrEqual,
            LessThan,
            GreaterOrEqual,
            GreaterThan
        }

        [SerializeField]
        private UnityEngine.Object[] _items; 

        protected override void SetValue(object val)
        {
            // A null value is logged and leaves every item unchanged.
            if( val == null )
            {
                Debug.LogWarning("[ConditionalActivatorBinding] Received invalid NULL value", this);
                return;
            }

            var value = Evaluate(val);

            for (int i = 0; i < _items.Length; i++)
            {
                var item = _items[i];
                if (item is MonoBehaviour)
                {
                    ((MonoBehaviour)item).enabled = value;
                }
                else if (item is GameObject)
                {
                    ((GameObject)item).SetActive(value);
                }
                else
                {
                    Debug.LogWarning("ConditionalActivatorBinding: don't know what to do with " + ((object)item != null ? item.GetType().ToString() : "null"));
                }
            }
        }

        /// <summary>
        /// The bound value must be a boxed int, and the test reads as value, operator, threshold.
        /// For example, GreaterOrEqual with Value "3" and a bound 5 gives true, so the items switch
        /// on.
        /// </summary>
        private bool Evaluate(object val)
        {
            switch (_conditions.Condition)
            {
                case EBehavior.Equal:
                    return (int)val == int.Parse(_conditions.Value);
                case EBehavior.NotEqual:
                    return (int)val != int.Parse(_conditions.Value);
                case EBehavior.LessOrEqual:
                    return (int)val <= int.Parse(_conditions.Value);
                case EBehavior.LessThan:
                    return (int)val < int.Parse(_conditions.Value);
                case EBehavior.GreaterOrEqual:
                    return (int)val >= int.Parse(_conditions.Value);
                case EBehavior.GreaterThan:
                    return (int)val > int.Parse(_conditions.Value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
