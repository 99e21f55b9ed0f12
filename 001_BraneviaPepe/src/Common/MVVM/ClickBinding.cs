using System;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Invokes its command when the button beside it is clicked, while this component is enabled, and
    /// tells the click to its listeners (OnClick).
    /// </summary>
    public class ClickBinding : CommandBinding
    {
        public event Action OnClick;

        protected override void Awake()
        {
            base.Awake();

            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(Click);
            }
        }

        private void Click()
        {
            if (enabled)
            {
                Invoke();
                if (OnClick != null)
                {
                    OnClick();
                }
            }
        }
    }
}
