/*
 * Plays a named sound through SoundManager. The name is hashed once in Awake with
 * Animator.StringToHash, and Play passes that integer.
 */
using UnityEngine;


namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class SoundPlayer : MonoBehaviour
    {
        public string SoundName;

        private int _sound;

        private void Awake()
        {
            _sound = Animator.StringToHash(SoundName);
        }

        public void Play()
        {
            SoundManager.Instance.PlaySound(_sound);
        }
    }
}
