/*
 * _requestedGacha names the only wheel whose character may become current; the load callback
 * compares against it, so a late result for an earlier request is parked instead. A new character
 * replaces the old one only inside the callback, which parks the old one at that point. Characters
 * arrive hidden, and OnCharacterLoaded tells the listener it can call ShowCharacter.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Spawners
{
    /// <summary>
    /// Loads the character of a wheel into the character holder, hidden until ShowCharacter; the
    /// previous character stays until the new one is there. A character that loads after another
    /// was asked for is parked in the hidden holder.
    /// </summary>
    public class GachaCharacterSpawner : IDisposable
    {
        public event Action OnCharacterLoaded;

        private readonly IGachaAssetsProvider _assetsProvider;
        private readonly Transform _characterPlaceHolder;
        private readonly Transform _hiddenPlaceHolder;

        private GachaImpl _requestedGacha;
        private GameObject _currentCharacter;

        public GachaCharacterSpawner(IGachaAssetsProvider assetsProvider, Transform characterPlaceHolder, Transform hiddenPlaceHolder)
        {
            _assetsProvider = assetsProvider;
            _characterPlaceHolder = characterPlaceHolder;
            _hiddenPlaceHolder = hiddenPlaceHolder;
        }

        public void LoadGachaCharacter(GachaImpl gachaImpl)
        {
            // Also set when the gacha is null, which cancels any load still in flight because its
            // result will no longer match.
            _requestedGacha = gachaImpl;
            if (gachaImpl != null)
            {
                _assetsProvider.LoadCharacter(gachaImpl, OnCharacterObjectLoaded);
            }
        }

        public void ShowCharacter()
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.SetActive(true);
            }
        }

        public void HideCharacter()
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.SetActive(false);
            }
        }

        public void Dispose()
        {
            // Clearing the request makes loads that finish after Dispose park their character.
            _requestedGacha = null;
            if (_currentCharacter != null)
            {
                Park(_currentCharacter);
                _currentCharacter = null;
            }
        }

        private void OnCharacterObjectLoaded(GachaImpl gachaImpl, GameObject character)
        {
            // A failed load changes nothing, and the previous character stays current.
            if (character == null)
            {
                return;
            }

            if (gachaImpl != _requestedGacha)
            {
                Park(character);
                return;
            }

            // If the same object is delivered again, it is not parked, only reparented.
            if (_currentCharacter != null && _currentCharacter != character)
            {
                Park(_currentCharacter);
            }

            _currentCharacter = character;
            character.transform.SetParent(_characterPlaceHolder, false);
            character.SetActive(false);
            OnCharacterLoaded?.Invoke();
        }

        private void Park(GameObject character)
        {
            // Used alike for stale loads, replaced characters and Dispose.
            character.SetActive(false);
            character.transform.SetParent(_hiddenPlaceHolder, false);
        }
    }
}
