/*
 * Keeps, for each scene object identifier, a map from state names to animation clip lists, plus a
 * default state for each identifier, and turns state requests into clip lists for the animation
 * view. Playing by identifier resolves every matching scene object through the scene view. For
 * each object, the main state's clips and any extra states' clips are joined and passed to the
 * view in one call. Unknown identifiers or states yield no clips, so states must be registered
 * before they are played. ResetToDefault replays the stored defaults through the same path.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation
{
	public class AnimationManager : IAnimationManager
	{
		private readonly IAnimationView _animationView;
		private readonly ISceneView _sceneView;
	
		/// <summary>
		/// Outer keys (scene object identifiers) compare ignoring case; inner state keys use
		/// whatever comparer the caller built into the registered dictionary.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, IList<AnimationClip>>> _animationDictionary;
		/// <summary>
		/// Maps an identifier to its default state name; only ResetToDefault reads it.
		/// </summary>
		private readonly Dictionary<string, string> _defaultState;

		public AnimationManager(IAnimationView animationView, ISceneView sceneView)
		{
			_animationView = animationView;
			_sceneView = sceneView;

			_animationDictionary = new Dictionary<string, Dictionary<string, IList<AnimationClip>>>(
				StringComparer.OrdinalIgnoreCase);

			_defaultState = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Replaces any earlier map for this identifier outright; the caller's dictionary is stored
		/// by reference, so later changes to it are seen here.
		/// </summary>
		public void RegisterAnimationStates(string sceneObjectId, Dictionary<string, IList<AnimationClip>> animationStates)
		{
			_animationDictionary[sceneObjectId] = animationStates;
		}

		public void RemoveAnimations(string sceneObjectId)
		{
			if (_animationDictionary.ContainsKey(sceneObjectId))
			{
				_animationDictionary.Remove(sceneObjectId);
			}
		}
		
		/// <summary>
		/// Returns null rather than an empty list when either the identifier or the state is
		/// unknown, and both PlayAnimation overloads test for that null.
		/// </summary>
		public IList<AnimationClip> GetAnimation(string sceneObjectId, string state)
		{
			if (_animationDictionary.TryGetValue(sceneObjectId, out var sceneObjectStates) &&
			    sceneObjectStates.TryGetValue(state, out var animations))
			{
				return animations;
			}

			return null;
		}

		public void PlayAnimation(ISceneObject sceneObject, string state, bool useBlend, bool needToWait, params string[] extraStates)
		{
			var animationsList = PooledList<AnimationClip>.Get();
			
			var componentAnimation = sceneObject.GetSceneComponentOfType<IAnimationComponent>();
			
			// Objects without an animation component are skipped without playing anything.
			if (componentAnimation == null)
			{
				return;
			}

			animationsList.Clear();

			// Main state clips go first, then each extra state's clips in argument order; e.g.
			// "idle" with 2 clips plus extra "blink" with 1 clip gives 3 clips in that order,
			// while missing states add nothing.
			var mainAnimation = GetAnimation(sceneObject.Identifier, state);

			if (mainAnimation != null)
			{
				animationsList.AddRange(mainAnimation);
			}

			if (extraStates != null)
			{
				for (var i = 0; i < extraStates.Length; i++)
				{
					var extraAnimationFrames = GetAnimation(sceneObject.Identifier, extraStates[i]);
					if (extraAnimationFrames != null)
					{
						animationsList.AddRange(extraAnimationFrames);
					}
				}
			}

			// The view is called only when at least one clip was found, so an unregistered state
			// leaves the object's current animation untouched.
			if (animationsList.Count > 0)
			{
				_animationView.PlaySceneObjectAnimation(componentAnimation, animationsList, useBlend, needToWait);
			}
			
			animationsList.Dispose();
		}
		
		public void PlayAnimation(string sceneObjectId, string state, bool useBlend, bool needToWait, params string[] extraStates)
		{
			using (var sceneObjectsPooled = PooledList<ISceneObject>.Get())
			{
				// Every scene object the scene view returns for this identifier gets the same
				// states and flags.
				_sceneView.GetSceneObjects(sceneObjectId, true, sceneObjectsPooled);

				for (var i = 0; i < sceneObjectsPooled.Count; i++)
				{
					PlayAnimation(sceneObjectsPooled[i], state, useBlend, needToWait, extraStates);
				}
			}
		}
		
		public void SetDefaultAnim(string identifier, string defaultState)
		{
			_defaultState[identifier] = defaultState;
		}
		
		/// <summary>
		/// Each default is replayed with blending on and without waiting; entries stored as null or
		/// empty are skipped, so SetDefaultAnim(id, null) leaves that identifier out of resets.
		/// </summary>
		public void ResetToDefault()
		{
			foreach (var kvp in _defaultState)
			{
				if (!string.IsNullOrEmpty(kvp.Value))
				{
					PlayAnimation(kvp.Key, kvp.Value, true, false);
				}
			}
		}
		
		public void ForceEndClip()
		{
			_animationView.ForceEndClip();
		}
	}
}
