/*
 * Fades one mixer parameter to one value when the object is enabled and to another when it is
 * disabled, over _fadeTime. It does so only while the resolved PepeStateManager reports the
 * CityBuilder state; in any other state, enabling or disabling changes nothing.
 */
using UnityEngine;
using Branevia.Pepe.Business.Management;
using Frictionless;

namespace Branevia.Pepe.Core.Audio
{
    public class ChangeAudioMixerParameterOnActive : MonoBehaviour
    {
        [SerializeField]
        [Range(0, 10)]
        private int _fadeTime;

        [SerializeField]
        private EAudioMixerParameter _parameter;

        [SerializeField]
        [Range(-80, 20)]
        private float _onEnableVolume;

        [SerializeField]
        [Range(-80, 20)]
        private float _onDisableVolume;

        private void OnEnable()
        {
            FadeAudio(_onEnableVolume);
        }

        private void OnDisable()
        {
            FadeAudio(_onDisableVolume);
        }

        private void FadeAudio(float volume)
        {
            var pepeStateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            if (pepeStateManager.CurrentState == GameState.CityBuilder)
            {
                AudioMixerController.Instance.FadeParameterToValue(_parameter, volume, _fadeTime);
            }
        } 
    }

}
