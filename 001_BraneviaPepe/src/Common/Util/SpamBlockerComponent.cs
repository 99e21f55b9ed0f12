/*
 * Disables the target component while SpamBlocker reports blocking, and enables it again when
 * blocking ends.
 */
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class SpamBlockerComponent : MonoBehaviour
    {
        #region Private data

        [SerializeField]
        [UsedImplicitly]
        private MonoBehaviour _componentToBlock;

        [SerializeField]
        [UsedImplicitly]
        private bool _alwaysCheck;

        #endregion

        #region Unity callbacks

        [UsedImplicitly]
        private void Awake()
        {
            // With _alwaysCheck, the handler stays attached from Awake to OnDestroy, so the target
            // follows blocking even while this component is disabled. Otherwise it is attached
            // only while this component is enabled. Each += has its -= in the paired callback.
            if (_alwaysCheck)
                SpamBlocker.OnBlockingChanged += OnBlockingChanged;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            if (_alwaysCheck)
                SpamBlocker.OnBlockingChanged -= OnBlockingChanged;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            if (!_alwaysCheck)
                SpamBlocker.OnBlockingChanged += OnBlockingChanged;
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            if (!_alwaysCheck)
                SpamBlocker.OnBlockingChanged -= OnBlockingChanged;
        }

        private void OnBlockingChanged(bool isBlocking)
        {
            _componentToBlock.enabled = !isBlocking;
        }

        #endregion
    }
}
