using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Misc
{
    /// <summary>
    /// Increases the game speed by a value from a slider.
    /// </summary>
    public class SpeedUpGame : MonoBehaviour
    {
        [SerializeField]
        protected Slider _slider;
        [SerializeField]
        private Text _textDisplay;

        /// <summary>
        /// Wired to the slider; the slider value is used as the time scale directly, so 0 pauses
        /// the game.
        /// </summary>
        public void ValueChanged()
        {
            OnValueChanged(_slider.value);
            _textDisplay.text = _slider.value.ToString();
        }

        protected virtual void OnValueChanged(float newValue)
        {
            Time.timeScale = newValue;
        }
    }
}
