using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    /// One icon of a status bar's buff stack; the count shows only for more than one stack.
    /// </summary>
    public class CharacterBuffStackItem : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _count;

        public void Setup(Sprite icon, int count)
        {
            if (_icon != null)
            {
                _icon.sprite = icon;
            }
            if (_count != null)
            {
                _count.text = count > 1 ? count.ToString() : string.Empty;
            }
        }
    }
}
