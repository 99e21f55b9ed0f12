namespace Branevia.Pepe.Business.UI
{
    using Branevia.Pepe.Common.MVVM;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Shows or hides one shared Reporter log viewer and shows its state on a button label.
    /// </summary>
    public class DebugLogViewerActivator : ViewModel
    {
        [SerializeField, Header("Debug Log Viewer")]
        private GameObject _debugLogViewerPrefab;

        [SerializeField]
        private Text _debugLogViewerButtonText;

        [SerializeField]
        private Button _buttonToDisableAfterClick;

        private const string _debugLogViewerButtonTextStr = "Debug Log Viewer ({0})";

        private Reporter _debugLogViewerReporter;

        private Reporter DebugLogViewerReporter
        {
            get { return _debugLogViewerReporter; }
        }

        private const string _debugLogViewerInstanceName = "_debug_log_viewer_reporter";

        public string _logViewerEnabledOrDisabledStr
        {
            get
            {
                return DebugLogViewerReporter != null && DebugLogViewerReporter.gameObject.activeSelf == true ?
                    "enabled" :
                    "disabled";
            }
        }

        /// <summary>
        /// Reuses Reporter.Instance, or else an object already in the scene under the reserved
        /// name, so that repeated opens never create a second viewer.
        /// </summary>
        private void Start()
        {
            if (_debugLogViewerReporter == null)
            {
                // so from this point on we can reference the same Reporter (child of Canvas) everytime, avoiding messing with the sliders
                _debugLogViewerReporter = Reporter.Instance;
                // if this instance exists, reference it to avoid duplicates because of mouse clicks and hard state clear sequences
                GetInstanceAndAvoidUnityCrash();
            }
            SetButtonText();
        }

        /// <summary>
        /// Disables the configured button so the toggle can only fire once from it.
        /// </summary>
        public void OnDebugLogViewerOnce()
        {
            if (_buttonToDisableAfterClick != null)
            {
                _buttonToDisableAfterClick.interactable = false;
            }
            OnDebugLogViewer();
        }

        public void OnDebugLogViewer()
        {
            if (_debugLogViewerPrefab == null)
            {
                return;
            }

            // Once a reporter exists, later presses only toggle its active state.
            if (DebugLogViewerReporter != null)
            {
                DebugLogViewerReporter.gameObject.SetActive(!DebugLogViewerReporter.gameObject.activeSelf);
            }
            else
            {
                // _debugLogViewerPrefab is a GameObject with the attached Reporter component
                var reportComponent = _debugLogViewerPrefab.GetComponent<Reporter>();
                // prefab contains Reporter component, just set the bool to force a log viewer on instantiation
                reportComponent.ForceDebugLogViewer = true;
                GameObject reporterGameObject = UnityEngine.Object.Instantiate(_debugLogViewerPrefab);
                // This name is what GetInstanceAndAvoidUnityCrash looks up in the scene.
                reporterGameObject.name = _debugLogViewerInstanceName;
                _debugLogViewerReporter = reporterGameObject.GetComponent<Reporter>();
            }

            SetButtonText();
        }

        private void SetButtonText()
        {
            if (_debugLogViewerButtonText != null)
            {
                _debugLogViewerButtonText.text = string.Format(_debugLogViewerButtonTextStr, _logViewerEnabledOrDisabledStr);
            }
        }

        private void GetInstanceAndAvoidUnityCrash()
        {
            if (_debugLogViewerReporter == null)
            {
                // if this instance is valid, a Reporter instance already exists
                GameObject referenceGameObject = GameObject.Find(_debugLogViewerInstanceName);
                if (referenceGameObject == null)
                {
                    return;
                }

                // Also writes the found component back into the Reporter.Instance static.
                _debugLogViewerReporter = Reporter.Instance = referenceGameObject.GetComponent<Reporter>();
            }
        }
    }
}
