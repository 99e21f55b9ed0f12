/*
 * Scene handling: preloads scenes by name or for a target GameState, activates a preloaded scene,
 * reports whether a scene is loaded and how many are, resets the game, and stops downloads while
 * setting a UI state, optionally with an error message.
 */
using UnityEngine;
using Branevia.Pepe.Business.Management;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Business.Manager
{
    public interface IPepeSceneManager
    {
        int LoadedSceneCount { get; }

        bool ActivatePreloadedScene(string sceneName);

        bool IsSceneLoaded(string sceneName);

        bool PreloadScene(string sceneName);

        void PreloadStateScenes(GameState targetState);

        void ResetGame();

        void StopDownloadsAndChangeUIState(string state);

        void StopDownloadsAndChangeUIState(string state, string errorMsg);
    }
}
