/*
 * Lets a UI event run a view model method chosen by name. When Invoke runs, it searches up the
 * hierarchy at that moment and calls the first method it can resolve, filling the parameters
 * without caller input.
 */
using System.Reflection;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Calls the view model method named by _commandName: on the nearest view model above that has
    /// it, or through a dotted path ("Item.Buy") from it.
    /// </summary>
    public class CommandBinding : MonoBehaviour
    {
        [SerializeField]
        protected string _commandName;

        protected ViewModel _viewModel;

        protected virtual void Awake()
        {
            _viewModel = GetComponentInParent<ViewModel>();
        }

        public void Invoke()
        {
            // Walks from this object upward and checks each ViewModel it finds. The first one that
            // resolves wins, so a nearer view model hides a higher one that has the same command.
            for (Transform current = transform; current != null; current = current.parent)
            {
                ViewModel viewModel = current.GetComponent<ViewModel>();
                if (viewModel == null)
                {
                    continue;
                }

                object target;
                // FindMethod gives both the method and the object to call it on. Both must be
                // non-null for this match to be used.
                MethodInfo method = ViewModel.FindMethod(viewModel.GetType(), viewModel, _commandName, out target);
                if (method != null && target != null)
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] arguments = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        // Parameters that have defaults get them, and all others get null. There
                        // is no way to pass other values.
                        arguments[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
                    }

                    method.Invoke(target, arguments);
                    return;
                }
            }

            // Reached only when no view model on the path resolves the command, and nothing is
            // called.
            Debug.LogWarning("CommandBinding " + name + " found no command '" + _commandName + "'", this);
        }
    }
}
