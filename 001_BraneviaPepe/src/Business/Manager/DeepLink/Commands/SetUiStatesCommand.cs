/*
 * Deep link command that maps requested UI state names to UI layers and applies them across every
 * layer. Each name is looked up case-insensitively in the UI manager's state map; known names fill
 * a shared static layer table, layer 0 falls back to HOME, and a loop from layer 0 up to the
 * highest known layer changes each filled layer's state and disables the rest. The city builder
 * state is routed through a transition or a wait for all regions.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;
using System.Linq;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class SetUiStatesCommand : BaseDeepLinkCommand
    {
        /// <summary>
        /// Static, so every instance shares one table; Run clears it first, and it holds one state
        /// per layer, as Dictionary.Add throws when a second state maps to a filled layer.
        /// </summary>
        private static readonly Dictionary<int, string> _updatedUiStates = new Dictionary<int, string>();

        private readonly string _singleState;
        private readonly List<string> _uiStates;
        private readonly object _context;

        public SetUiStatesCommand(List<string> uiStates, IDeepLinkCommand parent = null,
            object pIuContext = null) : base(parent)
        {
            _uiStates = uiStates;
            _context = pIuContext;
            _singleState = null;
        }

        public SetUiStatesCommand(string uiState, IDeepLinkCommand parent = null,
            object pIuContext = null) : base(parent)
        {
            _singleState = uiState;
            _context = pIuContext;
            _uiStates = null;
        }

        private int GetMaxLayers()
        {
            return UIManager.Instance.PossibleStateMap.Values.Max();
        }

        private int GetStateLayers(string state)
        {
            foreach (var layer in UIManager.Instance.PossibleStateMap)
            {
                if (string.Equals(layer.Key, state, System.StringComparison.OrdinalIgnoreCase))
                {
                    return layer.Value;
                }
            }
            // -1 marks a state missing from the map; AddUiState skips such names.
            return -1;
        }

        protected override void Run()
        {
            _updatedUiStates.Clear();

            if (!string.IsNullOrEmpty(_singleState))
            {
                AddUiState(_singleState);
            }
            else
            {
                for (int i = 0; i < _uiStates.Count; i++)
                {
                    AddUiState(_uiStates[i]);
                }
            }

            int maxLayers = GetMaxLayers();

            // Example: requesting only SHOP on layer 1 with layers up to 2 gives HOME on layer 0,
            // SHOP on layer 1, and layer 2 disabled.
            if (!_updatedUiStates.ContainsKey(0))
            {
                _updatedUiStates[0] = "HOME";
            }

            // Loops up to and including the maximum layer number, so the highest layer itself is
            // also changed or disabled here.
            for (int i = 0; i <= maxLayers; i++)
            {
                if (_updatedUiStates.TryGetValue(i, out string uiState))
                {
                    // States are uppercased before the city builder comparison and before being
                    // passed to ChangeState.
                    var state = uiState.ToUpper();

                    bool isCityBuilder = state == "CITY_BUILDER";
                    // Supplying a context object switches on the context flag passed along with it
                    // to the UI manager.
                    bool isContext = _context != null;

                    if (isCityBuilder)
                    {
                        if (CityManager.AllRegionsLoaded)
                        {
                            // When only the home screen UI is shown, the transition state is used
                            // instead of switching straight to the city builder.
                            var finalUiState = UIManagerUtils.IsAtHomeScreenUIStateOnly() ? "HOME_CITY_TRANSITION" : state;
                            UIManager.Instance.ChangeState(finalUiState, isContext, _context);
                        }
                        else
                        {
                            // If regions are still loading, the helper takes over the wait and the
                            // final switch.
                            UIManagerUtils.WaitAllRegionsLoadAndGoToCityBuilder(isContext, _context);
                        }
                    }
                    else
                    {
                        UIManager.Instance.ChangeState(state, isContext, _context);
                    }
                }
                else
                {
                    UIManager.Instance.DisableLayer(i);
                }
            }
        }

        private void AddUiState(string state)
        {
            int layer = GetStateLayers(state);
            if (layer != -1)
            {
                _updatedUiStates.Add(layer, state);
            }
        }
    }
}
