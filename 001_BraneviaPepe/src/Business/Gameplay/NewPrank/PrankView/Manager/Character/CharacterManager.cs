/*
 * Registers the characters of two teams in the scene, binds each one to a helper object it
 * follows, and marks which characters are the current attacker and defenders. Adding a character
 * spawns a numbered helper ("Attacker1", "Attacker2", ...) from the maestro's attacker or defender
 * spawner. That helper becomes the character's default and target helper, and the character is
 * recorded in the left (attacker) or right (defender) team map. Selecting first resets the
 * previously selected characters, then retargets the new ones to the shared "Attacker" or
 * "Defender" helpers. All maps compare identifiers ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Spawners;
using Branevia.Pepe.Battle.Model;
using Branevia.Util;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Character
{
	public class CharacterManager : ICharacterManager
	{
		/// <summary>
		/// Identifier of the currently selected attacker; null or empty means none is selected.
		/// </summary>
		public string SelectedAttacker { get; private set; }
		/// <summary>
		/// Only its contents change, through SetPrankDefenders; this class assigns the list once,
		/// in the constructor.
		/// </summary>
		public IList<string> SelectedDefenders { get; private set; }
		
		private readonly ISceneView _sceneView;
		
		private readonly Dictionary<string, IHelperComponent> _attackersHelper;
		private readonly Dictionary<string, IHelperComponent> _defendersHelper;

		private readonly Dictionary<string, ISceneObject> _leftTeamCharacters;
		private readonly Dictionary<string, ISceneObject> _rightTeamCharacters;

		/// <summary>
		/// Snapshot of both teams, left team first; rebuilt only when its length no longer matches
		/// the combined team count.
		/// </summary>
		private ISceneObject[] _cachedAllCharacters;

		public CharacterManager(ISceneView sceneView)
		{
			_sceneView = sceneView;
			_leftTeamCharacters = new Dictionary<string, ISceneObject>(StringComparer.OrdinalIgnoreCase);
			_rightTeamCharacters = new Dictionary<string, ISceneObject>(StringComparer.OrdinalIgnoreCase);

			_attackersHelper = new Dictionary<string, IHelperComponent>(StringComparer.OrdinalIgnoreCase);
			_defendersHelper = new Dictionary<string, IHelperComponent>(StringComparer.OrdinalIgnoreCase);

			SelectedDefenders = new List<string>();
		}

		/// <summary>
		/// The left team is checked first, so an identifier present in both maps reports Team1;
		/// unknown identifiers give Undefined.
		/// </summary>
		public EPrankTeam GetCharacterTeam(string sceneId)
		{
			if (_leftTeamCharacters.ContainsKey(sceneId))
			{
				return EPrankTeam.Team1;
			}

			if (_rightTeamCharacters.ContainsKey(sceneId))
			{
				return EPrankTeam.Team2;
			}
			return EPrankTeam.Undefined;
		}
		public ISceneObject[] AllCharacters
		{
			get
			{
				// Characters are only added in this class, never removed, so a length change is
				// enough to detect new entries.
				if (_cachedAllCharacters == null || _cachedAllCharacters.Length != _leftTeamCharacters.Count + _rightTeamCharacters.Count)
				{
					_cachedAllCharacters = _leftTeamCharacters.Values.Concat(_rightTeamCharacters.Values).ToArray();
				}

				return _cachedAllCharacters;
			}
		}

		/// <summary>
		/// Copies the layer of the follower's default helper GameObject onto the given helper, then
		/// makes that helper the follower's target, so the shared helper ends up on the same layer
		/// as the character's own helper.
		/// </summary>
		private void UpdateHelpersLayers(ISceneObject helper, ISceneObject follower)
		{
			var attackerHelper = helper.GetSceneComponentOfType<IHelperComponent>();
			var characterObj = follower.GetSceneComponentOfType<IFollowerComponent>();
			var defaultCharacterHelper = characterObj.GetDefaultHelper();

			var newLayer = defaultCharacterHelper.SceneObject.GameObject.layer;
			attackerHelper.SceneObject.Layer = newLayer;
			characterObj.SetTargetHelper(attackerHelper);
		}

		/// <summary>
		/// Spawns a helper at the given order, names it, registers it in the scene view under that
		/// name, starts it with type Undefined, and saves its spawn transform as its default.
		/// </summary>
		private HelperComponent CreateHelper(int order, string helperName, ISceneObjectSpawner parent)
		{
			var attacker = parent.SpawnObject(order)
				.gameObject;
			attacker.name = helperName;
			var attackerSceneObject = attacker.AddRequiredComponent<BaseSceneObject>();
			_sceneView.AddSceneObject(helperName, attackerSceneObject);

			var component = attacker.AddRequiredComponent<HelperComponent>();
			component.Type = EHelper.Undefined;
			component.StoreTransformAsDefault();
			return component;
		}

		private void AddCharacter(string characterId, IHelperComponent newHelper, ISceneObject characterSceneObject)
		{
			// Both default and target point at the new helper at first; the character is then
			// reparented under the maestro's default parent and registered under its identifier.
			var follower = characterSceneObject.GetSceneComponentOfType<FollowerComponent>();
			follower.SetDefaultHelper(newHelper);
			follower.SetTargetHelper(newHelper);
			characterSceneObject.GameObject.transform.parent = _sceneView.MaestroSceneObject.DefaultParentTransform;
			_sceneView.AddSceneObject(characterId, characterSceneObject);
		}
		/// <summary>
		/// Picks the lowest free positive suffix: with "Attacker1" and "Attacker2" present it
		/// returns "Attacker3"; if only "Attacker2" exists it returns "Attacker1". Lookups ignore
		/// case.
		/// </summary>
		private string GetNextHelperName(string prefix, Dictionary<string, IHelperComponent> helperList)
		{
			var suffixIndex = 1;

			while (helperList.ContainsKey(prefix + suffixIndex))
			{
				suffixIndex++;
			}

			return prefix + suffixIndex;
		}
		public void AddAttacker(int order, string identifier, CharacterData character)
		{
			var nextHelperName = GetNextHelperName(EHelper.Attacker.ToString(), _attackersHelper);
			var newHelper = CreateHelper(order, nextHelperName, _sceneView.MaestroSceneObject.AttackerSpawner);

			// After the new helper is spawned, every earlier attacker helper's current transform
			// is saved again as its default.
			foreach (var item in _attackersHelper.Values)
			{
				item.StoreTransformAsDefault();
			}

			// The helper name is unique by construction, but the team map's Add throws on a
			// repeated identifier (ignoring case), after the helper and character are already
			// registered in the scene view.
			_attackersHelper.Add(nextHelperName, newHelper);
			AddCharacter(identifier, newHelper, character.SceneObject);
			
			_leftTeamCharacters.Add(identifier, character.SceneObject);
		}

		public void AddDefender(int order, string identifier, CharacterData character)
		{
			var nextHelperName = GetNextHelperName(EHelper.Defender.ToString(), _defendersHelper);
			var newHelper = CreateHelper(order, nextHelperName, _sceneView.MaestroSceneObject.DefenderSpawner);

			// Mirrors AddAttacker: earlier defender helpers re-save their current transforms as
			// defaults once the new one is spawned.
			foreach (var item in _defendersHelper.Values)
			{
				item.StoreTransformAsDefault();
			}

			_defendersHelper.Add(nextHelperName, newHelper);
			AddCharacter(identifier, newHelper, character.SceneObject);
			
			_rightTeamCharacters.Add(identifier, character.SceneObject);
		}
		
		/// <summary>
		/// A null or empty identifier, or one no longer found in the scene, is ignored; otherwise
		/// that character's follower is reset to its default.
		/// </summary>
		private void RemoveSelection(string sceneObjectId)
		{
			if (string.IsNullOrEmpty(sceneObjectId))
			{
				return;
			}
			
			var unSelectedSceneObject = _sceneView.GetSceneObject(sceneObjectId);
			if (unSelectedSceneObject == null)
			{
				return;
			}
			var unSelectedFollower = unSelectedSceneObject.GetSceneComponentOfType<IFollowerComponent>();
			unSelectedFollower.ResetToDefault();
		}
		public void SetPrankAttacker(string sceneObjectId)
		{
			// The previous attacker is reset before the field is overwritten, while its identifier
			// is still known.
			RemoveSelection(SelectedAttacker);
			
			SelectedAttacker = sceneObjectId;

			// Null or empty clears the selection and drops the "currentattacker" entry.
			if (string.IsNullOrEmpty(sceneObjectId))
			{
				_sceneView.RemoveSceneObject("currentattacker");
				return;
			}

			const string attackerHelperName = nameof(EHelper.Attacker);
			var playerAtScene = _sceneView.GetSceneObject(sceneObjectId);
			var helpAtScene = _sceneView.GetSceneObject(attackerHelperName, false);

			// If either object is missing, SelectedAttacker still holds the new identifier even
			// though nothing was bound.
			if (helpAtScene == null || playerAtScene == null)
			{
				Debug.LogWarning("Could not selected character object in the scene: " + sceneObjectId);
				return;
			}
		
			_sceneView.AddSubHelpers(playerAtScene, attackerHelperName);
			_sceneView.AddSceneObject("currentattacker", playerAtScene);
			UpdateHelpersLayers(helpAtScene, playerAtScene);
		}

		public void SetPrankDefenders(IList<string> sceneObjectIds)
		{
			// All previous defenders are reset before the list is cleared.
			foreach (var removeId in SelectedDefenders)
			{
				RemoveSelection(removeId);
			}
			
			SelectedDefenders.Clear();

			// Null clears "currentdefender"; an empty list leaves that entry as it was, because
			// the loop below never runs.
			if (sceneObjectIds == null)
			{
				_sceneView.RemoveSceneObject("currentdefender");
				return;
			}	
			
			foreach (var sceneId in sceneObjectIds)
			{
				SelectedDefenders.Add(sceneId);
			}

			const string defenderHelperName = nameof(EHelper.Defender);
			using (var help = PooledList<ISceneObject>.Get())
			{
				_sceneView.GetSceneObjects(defenderHelperName, true, help);
				// The j-th helper found is paired with the j-th identifier, stopping at the
				// shorter list; e.g. 2 helpers and 3 identifiers bind only the first two, though
				// all three stay in SelectedDefenders.
				for(var j = 0; j < help.Count && j < sceneObjectIds.Count; j++)
				{
					var playerAtScene = _sceneView.GetSceneObject(sceneObjectIds[j]);
					_sceneView.AddSubHelpers(playerAtScene, defenderHelperName);
					_sceneView.AddSceneObject("currentdefender", playerAtScene);
					UpdateHelpersLayers(help[j], playerAtScene);
				}
			}
		}
	}
}
