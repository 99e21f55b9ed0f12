/*
 * Keeps a short history of UI view states for each layer, fed by UIManager's
 * OnAfterViewStateChange event. Initialize subscribes to that event and creates an empty list for
 * each layer key from 0 up to the number of distinct values in PossibleStateMap. It also seeds
 * layer 0 with HOME, and History stays null until it runs. Each reported change is appended to its
 * layer, trimmed to the newest five and renumbered, and the lookup methods read the lists newest
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class UiFlowFacade
    {
        public UiStateHelper UiState;

        /// <summary>
        /// Most entries kept per layer; adding a sixth removes the oldest.
        /// </summary>
        private const int _historyBufferSize = 5;

        private UiStateHelper _crateUiState;

        public UiFlowFacade()
        {
        }

        public Dictionary<int, List<UiStateHistory>> History { get; private set; }

        public void Initialize()
        {
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
            int layerCounts = UIManager.Instance.PossibleStateMap
                .Select(state => state.Value)
                .Distinct()
                .Count();

            History = new Dictionary<int, List<UiStateHistory>>();
            for (int i = 0; i < layerCounts; ++i)
            {
                History[i] = new List<UiStateHistory>();
            }

            History[0].Add(new UiStateHistory { State = "HOME", Layer = 0 });
        }

        ~UiFlowFacade()
        {
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
        }

        private void OnAfterViewStateChange(string old, string current, int layer, object context)
        {
            // NONE states and negative layers are not recorded; a layer that Initialize did not
            // create gets its list here.
            if (current == "NONE" || layer < 0)
                return;
            if (History.ContainsKey(layer) == false)
            {
                History[layer] = new List<UiStateHistory>();
            }

            History[layer].Add(new UiStateHistory { State = current, Layer = layer });

            if (History[layer].Count > _historyBufferSize)
            {
                History[layer].RemoveAt(0);
            }

            // Order counts back from the newest entry: with entries A, B, C the orders become 2,
            // 1, 0.
            int order = History[layer].Count - 1;
            for (int i = 0; i < History[layer].Count; i++)
            {
                History[layer][i].Order = order;
                order--;
            }
        }

        /// <summary>
        /// Returns the newest state in the layer whose name does not contain dif, or null if none
        /// matches; the layer must already have a list or the indexer throws.
        /// </summary>
        public string GetLastStateInLayer(int layer, string dif = "")
        {
            UiStateHistory lastState =
                History[layer].LastOrDefault(i => !i.State.Contains(dif));
            if (lastState == null)
                return null;
            return lastState.State;
        }

        public string GetLastHomeWorldState()
        {
            string lastHomeState = "HOME";
            // Searches layer 0 newest first and falls back to HOME when the trimmed history holds
            // neither state.
            UiStateHistory lastItem = History[0].LastOrDefault(item => item.State == "HOME" || item.State == "CITY_BUILDER");
            if (lastItem != null)
            {
                lastHomeState = lastItem.State;
            }

            return lastHomeState;
        }

        /// <summary>
        /// One-shot value: reading returns the stored state and resets it to UiStateHelper.None, so
        /// a second read gets None until it is set again.
        /// </summary>
        public UiStateHelper CrateUiState
        {
            get
            {
                var tempUiState = _crateUiState;
                _crateUiState = UiStateHelper.None;
                return tempUiState;
            }
            set => _crateUiState = value;
        }
    }

    public class UiStateHistory
    {
        public string State;
        public int Layer;
        public int Order;
    }
}
