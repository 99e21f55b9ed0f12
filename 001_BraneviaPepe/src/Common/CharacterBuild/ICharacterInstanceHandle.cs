/*
 * A GameObject instance handle that also exposes the character's Animator.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild
{
    public interface ICharacterInstanceHandle : IInstanceHandle<GameObject>
    {
        Animator Animator { get; }
    }
}
