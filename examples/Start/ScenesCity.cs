using Branevia.Pepe.Business.Gameplay.CityBuilding;
using UnityEngine;

namespace Start
{
    /// <summary>What scene_city holds for building in the city: the editing of its buildings, their input, their sounds.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// CityEdit beside the city's CityManager (it requires it), with the prefab of its placement grid indicator;
        /// the city's touch input (taps, drags); the city's sounds, each an AudioSource named as the code asks for it
        /// (the placement's and the construction's), with the music and the ambience.
        /// </summary>
        private static void CityEditing(SceneContent scene, GameObject city)
        {
            var edit = city.AddComponent<CityEdit>();
            GameObject indicator = Resources.Load<GameObject>("blank/City/Indicator");
            scene.Serialized(indicator.GetComponent<MatrixIndicator>() ?? indicator.AddComponent<MatrixIndicator>(), 0);
            edit.Indicator = indicator;
            scene.Root("CityInput", typeof(CityInput));
            GameObject sounds = scene.Root("CitySounds", typeof(SoundManager));
            scene.Child(sounds, "sfx_placement", typeof(AudioSource));
            scene.Child(sounds, "sfx_constructdefault", typeof(AudioSource));
            scene.Set(sounds.GetComponent<SoundManager>(), "_bgmSource", scene.Child(sounds, "Music", typeof(AudioSource)).GetComponent<AudioSource>());
            scene.Set(sounds.GetComponent<SoundManager>(), "_ambienceSoundsTransform", scene.Child(sounds, "Ambience").transform);
        }
    }
}
