/*
 * Carries the result of a purchase for one character (pieces received, owned and required, plus
 * display messages) and relays reveal and skip requests to subscribers. OnCharacterRevealing and
 * OnSkip raise their events only when at least one handler is attached, so calling them with no
 * listener does nothing.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class StorePurchasedCharacterData
    {
        [CanBeNull]
        public GICharacter Character;
        public string CharacterName;
        public int Rarity;

        public bool HasSpecialReveal;

        public int PiecesReceived;
        public int PiecesOwned;
        public int PiecesRequired;

        public string PiecesRequiredMessage;
        public string UnlockOrActivateMessage;

        public event StorePurchasedCharacterRevealingEventHandler CharacterRevealing;
        public event EventHandler RevealSkipped;

        public void OnCharacterRevealing(Transform lookupTransform)
        {
            if (CharacterRevealing != null)
            {
                // The given Transform travels in the event args; the purchased-character view
                // model uses it as the look-at reference.
                CharacterRevealing(this, new StorePurchasedCharacterRevealingEventArgs(lookupTransform));
            }
        }

        public void OnSkip()
        {
            if (RevealSkipped != null)
            {
                RevealSkipped(this, EventArgs.Empty);
            }
        }
    }

    public class StorePurchasedCharacterRevealingEventArgs : EventArgs
    {
        public readonly Transform LookupTransform;

        public StorePurchasedCharacterRevealingEventArgs(Transform lookupTransform)
        {
            this.LookupTransform = lookupTransform;
        }
    }
}
