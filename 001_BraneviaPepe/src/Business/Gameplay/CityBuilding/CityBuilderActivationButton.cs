/*
 * Restarts a target object on press by deactivating and reactivating it, which reruns its
 * OnDisable and OnEnable; presses within Cooldown seconds of the last accepted one are ignored.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityBuilderActivationButton : CityBuilderButton
    {
        public GameObject GameObject;
        public float Cooldown;

        private float _lastTime;

        protected override void OnButtonPressed()
        {
            if (Time.time <= _lastTime + Cooldown)
                return;

            _lastTime = Time.time;

            GameObject.SetActive(false);
            GameObject.SetActive(true);
        }
    }
}
