/*
 * Exposes a binding's Type and an OnPropertyChanged event carrying an object.
 */
using System;
using Branevia.Pepe.Common.MVVM.Bindings;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    public interface IPropertyBinding
    {
        Type Type { get; }

        event Action<object> OnPropertyChanged;
    }
}
