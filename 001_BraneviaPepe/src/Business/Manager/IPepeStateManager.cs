/*
 * Holds the current GameState; RequestStateChange takes optional data and returns a bool, PopData
 * returns an object, and OnStateChange passes two GameState values.
 */
using System;
using Branevia.Pepe.Business.Management;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Business.Manager
{
    public interface IPepeStateManager 
    {
        GameState CurrentState { get; }
        event Action<GameState, GameState> OnStateChange;

        object PopData();
        bool RequestStateChange(GameState targetState, object data = null);
    }
}
