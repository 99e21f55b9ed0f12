using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    /// How a character's health bar is drawn: its colour along the health fraction, and how much
    /// health one pip of the bar stands for.
    /// </summary>
    [CreateAssetMenu(fileName = "CharacterHealthBarSetup")]
    public class CharacterHealthBarSetup : ScriptableObject
    {
        public Gradient HealthGradient = new Gradient();
        public int HealthPerPip = 100;
    }
}
