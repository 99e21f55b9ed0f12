using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView
{
    /// <summary>
    /// The camera shakes the battle's "camerashake NAME" commands can play, by name.
    /// </summary>
    public class PrankCameraShakeSetup : ScriptableObject
    {
        public List<ShakePresetData> Presets = new List<ShakePresetData>();

        /// <summary>
        /// Null when no preset has the name.
        /// </summary>
        public ShakePresetData GetPresetData(string presetName)
        {
            return Presets.Find(x => string.Equals(x.Name, presetName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
