/*
 * Fills one character tile's bindings from either a CharacterDataInfo or a BaseTownRaidCharAttribs
 * given to SetData. Any other data, or null, leaves both fields null and clears the tile. For a
 * raid character, the matching CharacterDataInfo is looked up by game item id for the name, rarity
 * and skin. Evolution, quality, level and power are then taken from the raid values rather than
 * from the player's item. Locked regular characters show zeroed stats and a quality index of -1.
 * FindCharacter starts a resource search for the pieces a locked character still needs.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.Buttons.Base;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
	public class CharacterTazoViewModel : FSMButtonViewModel
	{
		public PropertyBinding<int> QualityIndex;
		public PropertyBinding<int> Level;
		public PropertyBinding<int> EvoLevel;

		public PropertyBinding<bool> Unlocked;
		public PropertyBinding<bool> HasCharacter;

		public PropertyBinding<GICharacter> CharacterGameItem;
		
		public PropertyBinding<Indexed2DValue> TazoIndex;
		public PropertyBinding<string> GameItemName;
		public PropertyBinding<int> Rarity;
		public PropertyBinding<int> Power;

		public PropertyBinding<CharacterSkinInfo> SkinModel;

		protected CharacterDataInfo _characterDataInfo { get; private set; }
		protected BaseTownRaidCharAttribs _townRaidChar;

		public override void SetData(object data)
		{
			// Both casts are attempted, so the tile works with either data type.
			_characterDataInfo = data as CharacterDataInfo;
			_townRaidChar = data as BaseTownRaidCharAttribs;

			UpdateCharacterDataInfo();
		}

		public override void OnShow()
		{
			base.OnShow();

			// A raid character counts as unlocked whatever its CharacterDataInfo says.
			Unlocked.Value = (_characterDataInfo != null && _characterDataInfo.Unlocked) || _townRaidChar != null;
		}

		public override void OnHide()
		{
			// Clearing both fields means a reused tile never shows data from its last use.
			_characterDataInfo = null;
			_townRaidChar = null;

			base.OnHide();
		}

		private void UpdateCharacterDataInfo()
		{
			var integrationFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();

			if (_characterDataInfo == null && _townRaidChar != null)
			{
				//we don't have a character data info, but we have a town raid char
				//we try to recover the character data info
				_characterDataInfo = integrationFacade.GetCharacterByGameItemId(_townRaidChar.GameItemId);


			}

			if (_characterDataInfo == null)
			{
				//we don't have a character to show. Clean everything
				CharacterGameItem.Value = null;
				// Only these three bindings are reset. Name, rarity, level and the other stats
				// keep their previous values.
				HasCharacter.Value = false;
				SkinModel.Value = null;
				return;
			}
			


			
			// HasCharacter reflects ownership, so a locked character still shows its name and art.
			HasCharacter.Value = _characterDataInfo.Unlocked;

			GameItemName.Value = _characterDataInfo.GameItem.Name;
			Rarity.Value = (int)_characterDataInfo.GameItem.Rarity;
			CharacterGameItem.Value = _characterDataInfo.GameItem;

			// This runs before EvoLevel is set further down, so the skin is picked from the
			// current character's evolution level worked out here.
			SkinModel.Value = new CharacterSkinInfo
			{
				Character = _characterDataInfo.GameItem,
				SkinId = _characterDataInfo.GameItem.RetrieveSkinIndex(_townRaidChar != null ? _townRaidChar.Evolution : (_characterDataInfo.Unlocked ? _characterDataInfo.PlayerItem.EvolutionLevel : 0)),
				IsLocked = !_characterDataInfo.Unlocked
			};

			//only do this in the case of a regular char
			if (_townRaidChar == null)
			{
				// Regular characters get their tazo index from the character data with a second
				// argument of 0. Raid characters use their rarity and evolution instead.
				TazoIndex.Value = integrationFacade.GetTazoIndex(_characterDataInfo, 0);

				if (_characterDataInfo.Unlocked)
				{
					EvoLevel.Value = _characterDataInfo.PlayerItem.EvolutionLevel;
					// Quality is stored from 1, so quality 1 maps to index 0 and quality 3 to
					// index 2. The locked branch uses -1 for no quality.
					QualityIndex.Value = _characterDataInfo.PlayerItem.Quality - 1;
					Level.Value = _characterDataInfo.PlayerItem.Level;
					// Power for an owned character is computed from its data, not read from a
					// stored value.
					Power.Value = new LocalTownRaidCharAttribs(_characterDataInfo).Power;
				}
				else
				{
					EvoLevel.Value = 0;
					QualityIndex.Value = -1;
					Level.Value = 0;
					Power.Value = 0;
				}
			}
			else
			{
				// Stats come straight from the raid snapshot, so they can differ from the player's
				// current character.
				EvoLevel.Value = _townRaidChar.Evolution;
				QualityIndex.Value = _townRaidChar.Quality - 1;
				Level.Value = _townRaidChar.Level;
				TazoIndex.Value = integrationFacade.GetTazoIndex(_townRaidChar.Rarity, _townRaidChar.Evolution);

				Power.Value = _townRaidChar.Power;
			}
			
		}

		public void FindCharacter()
		{
			// Needs data to be set. Owned characters need no search.
			if (_characterDataInfo.Unlocked)
				return;

			// A single entry maps the pieces item id to the count still missing from
			// PiecesToUnlock.
			var piecesToUnlock = new Dictionary<string, int>() { { _characterDataInfo.GICharPieces.Id, _characterDataInfo.PiecesToUnlock() } };
			ServiceFactory.Instance.Resolve<ResourceSearchFacade>().FindResources(piecesToUnlock);
		}
	}
}
