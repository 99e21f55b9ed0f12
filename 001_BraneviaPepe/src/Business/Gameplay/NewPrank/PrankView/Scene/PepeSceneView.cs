/*
 * Keeps a case-insensitive registry of scene objects grouped by identifier, plus a separate map of
 * sub-helper objects, and answers lookups against both. Every lookup and change first passes the
 * identifier through the override table, so a renamed id reaches the list stored under its new
 * name. Lookups search the main registry before the sub-helper map. Defender objects move between
 * index-paired setup and live helper lists, and each moved object's helper type is retagged to
 * match the list it lands in.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Branevia.DataStructures;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene
{
	/// <summary>
	/// Defines how to access SceneObjects at a Scene, that's defined by a MaestroSceneObject
	/// </summary>
	public class PepeSceneView : ISceneView
	{
		/// <summary>
		/// Paired by index with _defenderHelpers: element k of each array names the two lists that
		/// TransferBetweenHelpers moves objects between.
		/// </summary>
		private static readonly EHelper[] _defenderSetupHelpers = new[]
		{
			EHelper.DefenderSetup,
			EHelper.DefenderFrontSetup,
			EHelper.DefenderBackSetup,
			EHelper.DefRefSetup,
			EHelper.DefRef2Setup
		};

		private static readonly EHelper[] _defenderHelpers = new[]
		{
			EHelper.Defender,
			EHelper.DefenderFront,
			EHelper.DefenderBack,
			EHelper.DefRef,
			EHelper.DefRef2
		};

		/// <summary>
		/// Maps an identifier to its replacement, which GetActualIdentifier follows one step only.
		/// </summary>
		private readonly IDictionary<string, string> _idOverrides;
		/// <summary>
		/// Each identifier may hold several objects, but the same instance is never added twice.
		/// </summary>
		private readonly IDictionary<string, IList<ISceneObject>> _sceneObjects;
		/// <summary>
		/// Keys are a main helper name followed directly by a sub-helper key.
		/// </summary>
		private readonly IDictionary<string, IList<ISceneObject>> _subHelpers;

		public PepeSceneView(MaestroSceneObject maestroSceneObject)
		{
			// OrdinalIgnoreCase makes "Foo" and "foo" the same key in all three maps.
			_idOverrides    = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_sceneObjects   = new Dictionary<string, IList<ISceneObject>>(StringComparer.OrdinalIgnoreCase);
			_subHelpers     = new Dictionary<string, IList<ISceneObject>>(StringComparer.OrdinalIgnoreCase);
			this.MaestroSceneObject   = maestroSceneObject;
			// Fetched once here, so the property keeps whatever the maestro object held at
			// construction.
			MaestroCameraComponent = maestroSceneObject.GetComponent<MaestroCameraComponent>();
		}

		public MaestroSceneObject MaestroSceneObject
		{
			get;
			private set;
		}

		public MaestroCameraComponent MaestroCameraComponent
		{
			get;
			private set;
		}

		public IList<ISceneObject> GetAllSceneObjects()
		{
			// Builds a new flat list from the main registry only, so sub-helpers are not included.
			return _sceneObjects.Values.SelectMany(x => x).ToList();
		}

		public IList<T> GetSceneComponentsOfType<T>() where T : ISceneComponent
		{
			var sceneObjects = GetAllSceneObjects();
			var list = new List<T>();
			for (int i = 0, counti = sceneObjects.Count; i < counti; i++)
			{
				var obj = sceneObjects[i];
				// Objects without a game object are skipped before any component query.
				if (obj.GameObject == null)
				{
					continue;
				}

				var comp = obj.GetSceneComponentOfType<T>();
				if (comp != null)
				{
					list.Add(comp);
				}
			}

			return list;
		}

		private void SearchObjects(string identifier, IList<ISceneObject> list)
		{
			identifier = GetActualIdentifier(identifier);

			IList<ISceneObject> inList;
			// A key present in the main registry ends the search even if its list is empty, so the
			// sub-helper map is checked only for identifiers never added to the main registry.
			if (_sceneObjects.TryGetValue(identifier, out inList))
			{
				for (int i = 0, counti = inList.Count; i < counti; i++)
				{
					list.Add(inList[i]);
				}

				return;
			}

			if (_subHelpers.TryGetValue(identifier, out inList))
			{
				for (int i = 0, counti = inList.Count; i < counti; i++)
				{
					list.Add(inList[i]);
				}
			}
		}

		public ISceneObject GetSceneObject(string identifier, bool excludeHelpers)
		{
			// A null id returns null here instead of reaching the dictionaries, which reject null
			// keys.
			if (identifier == null)
			{
				return null;
			}

			using (PooledList<ISceneObject> toReturn = PooledList<ISceneObject>.Get())
			{
				GetSceneObjects(identifier, excludeHelpers, toReturn);
				// The first match is read before the pooled list is disposed at the end of the
				// using block.
				return toReturn.Count > 0 ? toReturn[0] : null;
			}
		}

		public void GetSceneObjects(IList<string> idList, bool excludeHelpers, IList<ISceneObject> list)
		{
			if (idList == null)
			{
				return;
			}

			for (int i = 0, counti = idList.Count; i < counti; i++)
			{
				GetSceneObjects(idList[i], excludeHelpers, list);
			}
		}

		public void GetSceneObjects(string id, bool excludeHelpers, IList<ISceneObject> list)
		{
			using (PooledList<ISceneObject> results = PooledList<ISceneObject>.Get())
			{
				SearchObjects(id, results);
				for (int i = 0, counti = results.Count; i < counti; i++)
				{
					var sceneObject = results[i];
					// With excludeHelpers set, each helper object is swapped for its first
					// follower whose game object carries a CharacterComponent. Non-helpers, nulls
					// and helpers with no such follower are added as they are.
					if (!excludeHelpers || sceneObject == null)
						list.Add(sceneObject);
					else
					{
						var helper = sceneObject.GetSceneComponentOfType<IHelperComponent>();
						if (helper != null)
						{
							// The GetComponent result serves as the predicate through Unity's
							// implicit Object-to-bool conversion, so a missing component counts as
							// false.
							var follower = helper.Followers.FirstOrDefault(x => x.SceneObject.GameObject.GetComponent<CharacterComponent>());
							if (follower != null)
								list.Add(follower.SceneObject);
							else
								list.Add(sceneObject);
						}
						else
						{
							list.Add(sceneObject);
						}
					}
				}
			}
		}

		public void ReplaceSceneObject(string identifier, ISceneObject sceneObject)
		{
			identifier = GetActualIdentifier(identifier);

			IList<ISceneObject> inList;
			// Clearing keeps the existing list instance in place, so AddSceneObject appends to it
			// instead of creating a new entry.
			if (_sceneObjects.TryGetValue(identifier, out inList))
			{
				inList.Clear();
			}

			AddSceneObject(identifier, sceneObject);
		}

		public void OverrideSceneObjectId(string oldIdentifier, string newIdentifier)
		{
			if (oldIdentifier == null || newIdentifier == null)
				throw new PrankViewException("[PepeSceneView::OverrideSceneObject] Null identifier provided.");

			// A later call for the same old id replaces the earlier target.
			_idOverrides[oldIdentifier] = newIdentifier;
		}

		public string GetOverriddenId(string oldIdentifier)
		{
			return GetActualIdentifier(oldIdentifier);
		}

		public void AddSceneObject(string identifier, ISceneObject sceneObject)
		{
			AddSceneObject(identifier, sceneObject, false);
		}

		public void AddSceneObject(string identifier, ISceneObject sceneObject, bool forceChangeIdentifier)
		{
			identifier = GetActualIdentifier(identifier);

			// An object keeps its own identifier unless it has none or the caller forces a change,
			// so it can be stored under a key that differs from its Identifier.
			if (string.IsNullOrEmpty(sceneObject.Identifier) || forceChangeIdentifier)
			{
				sceneObject.Identifier = identifier;
			}

			IList<ISceneObject> inList;
			if (_sceneObjects.TryGetValue(identifier, out inList))
			{
				if(!inList.Contains(sceneObject))
				{
					inList.Add(sceneObject);
				}
			}
			else
			{
				_sceneObjects.Add(identifier, new List<ISceneObject>{sceneObject});
			}
		}

		public void RemoveSceneObject(string identifier)
		{
			identifier = GetActualIdentifier(identifier);
			// Drops every object under the resolved identifier at once.
			if (_sceneObjects.ContainsKey(identifier))
				_sceneObjects.Remove(identifier);
		}

		private void InternalAddSubHelpers(ISceneObject sceneObject, string mainHelper)
		{
			var subHelperContainer = sceneObject.GetSceneComponentOfType<ISubHelperContainerComponent>();

			// A missing container component is an error, while a null SubHelpers collection is
			// simply ignored.
			if (subHelperContainer == null)
			{
				throw new PrankViewException("[PepeSceneView] SceneObject does not contains subhelper component");
			}

			if (subHelperContainer.SubHelpers == null)
				return;

			foreach (var pair in subHelperContainer.SubHelpers)
			{
				// For example, main helper "A" with sub-helper key "B" is stored as "AB".
				string helperName    = mainHelper + pair.Key;
				var    subHelperObj  = pair.Value.SceneObject;
				IList<ISceneObject> inList;
				if (_subHelpers.TryGetValue(helperName, out inList))
				{
					if(!inList.Contains(subHelperObj))
					{
						inList.Add(subHelperObj);
					}
				}
				else
				{
					_subHelpers.Add(helperName, new List<ISceneObject>{subHelperObj});
				}
			}
		}

		public void AddSubHelpers(ISceneObject sceneObject, string helperName)
		{
			InternalAddSubHelpers(sceneObject, helperName);
		}

		public void SetDefenderHelperCount(int count)
		{
			// Only counts from 2 to 4 are acted on, and any other value is ignored.
			if (count < 2 || count > 4)
				return;

			// Runs count - 1 passes, so for count 3 each of the five pairs moves up to two objects
			// from its setup list to its live list.
			for(int i = 0; i < count - 1; ++i)
			{
				for (int k = 0; k < _defenderSetupHelpers.Length; ++k)
				{
					TransferBetweenHelpers(_defenderSetupHelpers[k], _defenderHelpers[k]);
				}
			}
		}

		private void TransferBetweenHelpers(EHelper fromHelper, EHelper toHelper)
		{
			IList<ISceneObject> fromList, toList;
			_sceneObjects.TryGetValue(fromHelper.ToString(), out fromList);
			_sceneObjects.TryGetValue(toHelper.ToString(), out toList);

			// A move needs both lists present and non-empty, so an empty destination list never
			// receives objects.
			if (null == fromList || null == toList || fromList.Count < 1 || toList.Count < 1)
				return;

			// The last object is always the one moved, so repeated moves act like a stack.
			var sceneObject = fromList[fromList.Count - 1];
			fromList.RemoveAt(fromList.Count - 1);
			toList.Add(sceneObject);
			var helperComponent = sceneObject.GetSceneComponentOfType<IHelperComponent>();

			// Retagging keeps the helper's own type in line with the list that now holds it.
			if (helperComponent != null)
				helperComponent.Type = toHelper;
		}

		public void ResetDefenderHelpers()
		{
			IList<ISceneObject> list;
			_sceneObjects.TryGetValue(EHelper.Defender.ToString(), out list);

			// Runs one pass fewer than the Defender count. With three objects under Defender, two
			// passes run, each moving up to one object back per pair.
			int count = null == list ? 0 : list.Count - 1;
			for(int i = 0; i < count; ++i)
			{
				for (int k = 0; k < _defenderSetupHelpers.Length; ++k)
				{
					TransferBetweenHelpers(_defenderHelpers[k], _defenderSetupHelpers[k]);
				}
			}
		}

		public void ClearSubHelpers()
		{
			_subHelpers.Clear();
		}

		private string GetActualIdentifier(string identifier)
		{
			// Guards the dictionary lookup, which does not accept a null key.
			if (identifier == null) return null;
			string newIdentifier;
			// Only one step is followed: with A→B and B→C, looking up A gives B.
			_idOverrides.TryGetValue(identifier, out newIdentifier);
			return newIdentifier ?? identifier;
		}
	}
}
