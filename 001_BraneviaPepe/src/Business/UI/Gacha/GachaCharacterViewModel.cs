/*
 * Shows the character for the current gacha region. At Start it asks the facade for a character id
 * for every gacha's region and keeps the first reply for each region. UpdateCharacter, also
 * reached through ShowCharacter, builds that character under _objectParent when the current region
 * has changed and frees the previous object. Built objects arrive through a callback that replaces
 * and frees whatever object was current.
 */
using System.Collections.Generic;

using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
	public class GachaCharacterViewModel : ViewModel
	{
		[SerializeField] private Transform _objectParent;
		/// <summary>
		/// Region id to character id; the first reply for a region wins and later ones are ignored.
		/// </summary>
		private readonly Dictionary<string, string> _regionCharacters = new Dictionary<string, string>();
		/// <summary>
		/// Region whose character was last requested; an equal region skips the rebuild.
		/// </summary>
		private string _currentRegionId;

		private GameObject _currentObject;
		private CharacterObjectFactoryGacha _characterFactory;
		private GachaFacade _gachaFacade;
		public PropertyBinding<bool> CharacterShowBinding;

		public GachaCharacterViewModel() { }

		protected override void Awake()
		{
			base.Awake();
			_gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
			_characterFactory = ServiceFactory.Instance.Resolve<CharacterObjectFactoryGacha>();
			CharacterShowBinding.Value = true;
		}

		protected void Start()
		{
			foreach (GIGacha gacha in _gachaFacade.Gachas)
			{
				_gachaFacade.GetCharacterByRegion(gacha.RegionId, OnGetCharacterId);
			}
		}

		private void OnGetCharacterId(string regionId, string characterId)
		{
			if (!_regionCharacters.ContainsKey(regionId))
			{
				_regionCharacters.Add(regionId, characterId);
			}
		}

		/// <summary>
		/// Its arguments are unused; the call only runs UpdateCharacter.
		/// </summary>
		public void ShowCharacter(Animator parent, AnimatorStateInfo anim, int layer)
		{
			UpdateCharacter();
		}

		public void UpdateCharacter()
		{
			if (_currentRegionId != _gachaFacade.CurrentGacha.RegionId)
			{
				// Does nothing if the character id for this region has not arrived yet, so a later
				// call can still build it.
				string instanceId;
				if (!_regionCharacters.TryGetValue(_gachaFacade.CurrentGacha.RegionId, out instanceId))
				{
					return;
				}
				if (_currentObject != null)
				{
					_characterFactory.FreeCharacter(_currentObject);
					_currentObject = null;
				}
				// Set before the asynchronous build finishes, so further calls for the same region
				// do not start a second build.
				_currentRegionId = _gachaFacade.CurrentGacha.RegionId;
				GachaCharacterObjectInfo data = new GachaCharacterObjectInfo()
				{
					LocalScale = new Vector3(1f, 1f, 1f),
					ObjectParent = _objectParent
				};
				_characterFactory.BuildCharacter(instanceId, OnGetCharacterGameObject, data, false, 0, 0);
			}
		}

		private void OnGetCharacterGameObject(string characterId, GameObject newInstance)
		{
			// Set asynchronously; an instance from an earlier build that arrived first is freed here.
			if (_currentObject != null)
			{
				_characterFactory.FreeCharacter(_currentObject);
			}
			_currentObject = newInstance;
		}
	}
}
