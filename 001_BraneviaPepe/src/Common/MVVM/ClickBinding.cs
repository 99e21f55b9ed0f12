using System;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Invokes its command when the button beside it is clicked, while this component is enabled.
    /// </summary>
    public class ClickBinding : CommandBinding
    {
        /// <summary>
        /// Raised on each click while this component is enabled, after the command.
        /// </summary>
        public event Action OnClick;

        protected override void Awake()
        {
            base.Awake();

            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(HandleClick);
            }
        }

        private void HandleClick()
        {
            if (enabled)
            {
                Invoke();
                OnClick?.Invoke();
            }
        }
    }
}
