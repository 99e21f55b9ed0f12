/*
 * Scene configuration asset holding entries per game state and answering lookups for a state's
 * scene names and post-load delay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Management.Data
{
    public class PepeSceneConfiguration : ScriptableObject
    {
        [SerializeField]
        private List<PepeGameScene> _gameScenes;

        public PepeSceneConfiguration()
        {
            _gameScenes = new List<PepeGameScene>();
        }
        
        public List<string> GetScenesForState(GameState targetState)
        {
            // Find returns the first entry with this state, so later duplicates are ignored; a
            // state with no entry yields null here but a delay of 0 below.
            var gameScene = _gameScenes.Find( e => e.State == targetState );

            if (gameScene != null)
            {
                return gameScene.TargetScenes;
            }

            return null;
        }

        public float GetLoadingDelayForState(GameState targetState)
        {
            var gameScene = _gameScenes.Find(e => e.State == targetState);

            if (gameScene != null)
            {
                return gameScene.DelayAfterLoading;
            }

            return 0;
        }
    }
}
