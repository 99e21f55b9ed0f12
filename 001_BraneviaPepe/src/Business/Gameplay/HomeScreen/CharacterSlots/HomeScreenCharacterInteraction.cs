using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.CharacterSlots
{
    /// <summary>
    /// Makes a character standing on the home screen tappable: a tap raises OnClick and plays the
    /// character's special idle. Id is the character's game item id.
    /// </summary>
    public class HomeScreenCharacterInteraction : MonoBehaviour, IHomeScreenInteractable
    {
        private const string _animSpecialIdle = "specialIdle";

        public string Id;

        public event Action OnClick;

        public bool IsFocused { get; private set; }

        public void NotifyFocus()
        {
            IsFocused = true;
        }

        public void NotifyLostFocus()
        {
            IsFocused = false;
        }

        public void NotifyClick()
        {
            IsFocused = false;
            if (OnClick != null)
            {
                OnClick();
            }

            var animator = GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetTrigger(_animSpecialIdle);
            }
        }
    }
}
