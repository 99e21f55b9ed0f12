using System;
using UnityEngine;
using UnityEngine.Events;

namespace Branevia.Pepe.Common.Events
{
    /// <summary>
    /// Serializable one-argument events, so components can hand a value to listeners set in a
    /// prefab.
    /// </summary>
    [Serializable]
    public class UnityEventBool : UnityEvent<bool>
    {
    }

    [Serializable]
    public class UnityEventString : UnityEvent<string>
    {
    }

    [Serializable]
    public class UnityEventMaterial : UnityEvent<Material>
    {
    }

    [Serializable]
    public class UnityEventTexture : UnityEvent<Texture>
    {
    }
}
