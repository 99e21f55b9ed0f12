/*
 * Immutable pairing of a raw image display state with an optional texture. Off and Loading are
 * shared instances with no texture.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public class RawImageBindingSetup
    {
        public readonly ERawImageBindingState RawImageBindingState;
        public readonly Texture Texture;

        public static readonly RawImageBindingSetup Off = new RawImageBindingSetup(ERawImageBindingState.Off);
        public static readonly RawImageBindingSetup Loading = new RawImageBindingSetup(ERawImageBindingState.Loading);

        public RawImageBindingSetup(ERawImageBindingState state, Texture texture = null)
        {
            RawImageBindingState = state;
            Texture = texture;
        }
    }
}
