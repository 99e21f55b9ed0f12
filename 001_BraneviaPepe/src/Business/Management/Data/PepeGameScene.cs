/*
 * Serializable entry linking a game state to the scenes it loads and a delay after loading;
 * TargetScenes returns a fresh copy on each call, so callers cannot change the serialized list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Management.Data
{
    [Serializable]
    public class PepeGameScene
    {
        [SerializeField] 
        private GameState _state;
        
        [SerializeField]
        private List<string> _targetScenes;

        [SerializeField] private float _delayAfterLoading;
        
        public GameState State => _state;

        public List<string> TargetScenes => new List<string>(_targetScenes);

        public float DelayAfterLoading => _delayAfterLoading;
    }
}
