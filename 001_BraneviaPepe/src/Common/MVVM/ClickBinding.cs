using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Invokes its command when the button beside it is clicked, while this component is enabled.
    /// </summary>
    public class ClickBinding : CommandBinding
    {
        protected override void Awake()
        {
            base.Awake();

            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(OnClick);
            }
        }

        private void OnClick()
        {
            if (enabled)
            {
                Invoke();
            }
        }
    }
}
