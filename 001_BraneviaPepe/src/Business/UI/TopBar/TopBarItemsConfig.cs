/*
 * Serializable top bar setting whose States string lists comma-separated UI state names; HasState
 * splits it once into the cached _states and looks for the given name.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.TopBar
{
    [Serializable]
    public class TopBarItemsConfig
    {
        public string States;
        public List<ECurrencyType> ItemsToActivate;

        private string[] _states;

        public bool HasState(string state)
        {
            if (string.IsNullOrEmpty(States))
            {
                return false;
            }

            if (_states == null || _states.Length == 0)
            {
                _states = States.Split(',');
            }

            var has = false;

            for (var i = 0; i < _states.Length; i++)
            {
                // Matching is exact and untrimmed: "A, B" splits into "A" and " B".
                if (_states[i] == state)
                {
                    has = true;
                    break;
                }
            }

            return has;
        }
    }
}
