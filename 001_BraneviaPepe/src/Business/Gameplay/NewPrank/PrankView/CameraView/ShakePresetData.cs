using System;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView
{
    /// <summary>
    /// One named camera shake of the battle's camera shake setup.
    /// </summary>
    [Serializable]
    public class ShakePresetData
    {
        public string Name;
    }
}
