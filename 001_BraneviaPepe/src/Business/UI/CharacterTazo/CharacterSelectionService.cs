/*
 * Runs one character-selection session. SetSelectionContext must run before the other members,
 * because it stores the candidate characters and the minimum count and creates a fixed array of
 * maxSelected slots, where null marks an empty slot. Adding fills the first empty slot and
 * removing clears the slot that holds the character. Each change that actually happens raises
 * OnSelectionUpdate so views can refresh. The query methods count filled and empty slots, sum the
 * power of the selected characters and test the minimum against the filled count.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class CharacterSelectionService
	{
		private readonly List<PlayerItemCharacter> _selectableCharacters = new List<PlayerItemCharacter>();
		/// <summary>
		/// The slot array. Its length is maxSelected and empty slots are null. GetSelection hands
		/// out this same array, so views can read characters by slot position.
		/// </summary>
		private PlayerItemCharacter[] _selectedCharacters;
		private int _minSelected;

		public event Action OnSelectionUpdate;

		public string ContextTitleKey { get; private set; }
		public bool IsContextRegionRelated { get; private set; }

		/// <summary>
		/// If no slot is null, nothing is stored and no update event is raised.
		/// </summary>
		public void AddCharacterToSelection(PlayerItemCharacter playerItemCharacter)
		{
			for (int i = 0; i < _selectedCharacters.Length; i++)
			{
				if (_selectedCharacters[i] == null)
				{
					_selectedCharacters[i] = playerItemCharacter;
					SendUpdateMessage();
					break;
				}
			}
		}

		/// <summary>
		/// Only the first slot that holds this character is cleared. If none does, no event is
		/// raised.
		/// </summary>
		public void RemoveCharacterFromSelection(PlayerItemCharacter playerItemCharacter)
		{
			for (int i = 0; i < _selectedCharacters.Length; i++)
			{
				if (_selectedCharacters[i] == playerItemCharacter)
				{
					_selectedCharacters[i] = null;
					SendUpdateMessage();
					break;
				}
			}
		}

		private void SendUpdateMessage()
		{
			OnSelectionUpdate?.Invoke();
		}

		public void SetSelectionContext(IEnumerable<PlayerItemCharacter> selectableCharacters, int minSelected, int maxSelected, string contextTitleKey, bool isContextRegionRelated)
		{
			_selectableCharacters.Clear();
			_selectableCharacters.AddRange(selectableCharacters);

			_minSelected = minSelected;

			// A fresh array per context drops any earlier selection. For example, maxSelected 3
			// gives three empty slots.
			_selectedCharacters = new PlayerItemCharacter[maxSelected];

			ContextTitleKey = contextTitleKey;

			IsContextRegionRelated = isContextRegionRelated;
		}

		public bool IsCharacterSelectable(PlayerItemCharacter character)
		{
			// With slots [A, null, null], B is selectable when it is a candidate. A is not,
			// because it is already chosen. Once all slots are full, no character is selectable.
			return _selectableCharacters.Contains(character) && !_selectedCharacters.Contains(character) && GetTotalAvailableSlots() > 0;
		}

		public int GetTotalSelected()
		{
			return _selectedCharacters.Count(item => item != null);
		}

		public int GetTotalAvailableSlots()
		{
			return _selectedCharacters.Count(item => item == null);
		}

		public bool AreSelectablesAvailable()
		{
			return _selectableCharacters.Any(IsCharacterSelectable);
		}

		public PlayerItemCharacter[] GetSelection()
		{
			return _selectedCharacters;
		}

		public int GetTeamPower()
		{
			return _selectedCharacters.Where(item => item != null).Sum(item => new Gameplay.TownRaid.LocalTownRaidCharAttribs(item).Power);
		}

		public bool HasMinimumCharactersSelected()
		{
			// With a minimum of 0, this is true even when nothing is selected.
			return GetTotalSelected() >= _minSelected;
		}
	}
}
