/*
 * An internal step applied to one AnimationClip using a collection of FBX user properties.
 */
using Branevia.Pepe.Common.FbxPropertyCollector;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterPostprocessor
{
    internal interface IFBXPostProcessorStep
    {
        void Process( FBXUserPropertyCollection propertyCollection, AnimationClip clip);
    }
}
