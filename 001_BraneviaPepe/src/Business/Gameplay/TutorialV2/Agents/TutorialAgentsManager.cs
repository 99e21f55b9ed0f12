/*
 * Builds and shows the 3D tutorial characters. LoadAgents creates one hidden pivot GameObject per
 * distinct agent ID under the first anchor and asks the character factory to build each model into
 * it. It counts started and finished builds on a TutorialAgentLoadingOperation. SetAgent chooses
 * an agent from the behaviour's enum value minus one, hides the previous agent, and moves the
 * chosen pivot to the matching anchor. Release frees build handles and destroys pivots; LoadAgents
 * calls it first whenever a load already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Assets.source.Business.Gameplay.TutorialV2.Agents;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.CharacterBuild;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Agents
{
    public class TutorialAgentLoadingOperation
    {
        public int LoadingsStarted;
        public int LoadingsFinished;

        /// <summary>
        /// Done stays false when nothing was started. Example: 3 started and 2 finished gives
        /// false; the third callback makes it true.
        /// </summary>
        public bool Done => LoadingsStarted > 0 && LoadingsStarted == LoadingsFinished;
    }

    public class TutorialAgentsManager
    {

        private readonly ITutorialAgents _tutorialAgents;
        private readonly ICharacterObjectFactory<Transform> _characterFactory;
        private readonly Dictionary<string, GameObject> _agentGameObjectMap;
        private readonly List<ICharacterInstanceHandle> _characterInstanceHandles;


        private GameObject _activeAgentPivot;
        private TutorialAgentLoadingOperation _agentsLoadingInfo;

        public TutorialAgentsManager(ITutorialAgents tutorialAgents, ICharacterObjectFactory<Transform> characterObjectFactory)
        {
            _tutorialAgents = tutorialAgents;
            _characterFactory = characterObjectFactory;
            _characterInstanceHandles = new List<ICharacterInstanceHandle>(16);
            _agentGameObjectMap = new Dictionary<string, GameObject>(16);

            _activeAgentPivot = null;

            var gameState = ServiceFactory.Instance.Resolve<PepeStateManager>().CurrentState;
            // Agents are preloaded only in CityBuilder; otherwise the first SetAgent loads them.
            // LoadAgents stores its own operation in _agentsLoadingInfo.
            if (gameState == GameState.CityBuilder && _agentsLoadingInfo == null)
                LoadAgents();
        }


        public void SetAgent(ETutorialCharacterBehaviour behaviour)
        {
            if (behaviour == ETutorialCharacterBehaviour.NoCharacter)
                return;

            // Pivots exist as soon as LoadAgents returns, even while models are still building, so
            // the lookup below can succeed at once.
            if(_agentsLoadingInfo == null)
                _agentsLoadingInfo = LoadAgents();

            // Example: enum value 3 gives index 2; values of 1 or less clamp to 0. Only AgentsId
            // length is checked, so AgentsAnchor needs an entry at every valid index.
            var index = Mathf.Max(0, (int)behaviour - 1);
            if (index < _tutorialAgents.AgentsId.Length)
            {
                HideCurrentAgent();
                _activeAgentPivot = _agentGameObjectMap[_tutorialAgents.AgentsId[index]];
                _activeAgentPivot.SetActive(true);
                // worldPositionStays is false, so the pivot keeps its local zero position,
                // identity rotation and unit scale relative to the new anchor.
                _activeAgentPivot.transform.SetParent(_tutorialAgents.AgentsAnchor[index],false);
            }
            else
            {
                Debug.LogErrorFormat("Tutorial character behaviour '{0}' with index [{1}] is out of range or invalid", behaviour.ToString(), index);
            }
        }

        public void HideCurrentAgent()
        {
            if (_activeAgentPivot != null)
            {
                _activeAgentPivot.SetActive(false);
            }
        }

        public TutorialAgentLoadingOperation LoadAgents()
        {
            // A reload frees the earlier build handles and pivots, so every ID is built again
            // below.
            if (_agentsLoadingInfo != null)
                Release();

            var loadingOperation = _agentsLoadingInfo = new TutorialAgentLoadingOperation();
            

            //build agent GameObjects
            var agentsIdToLoad = new List<string>();
            for(int i = 0; i < _tutorialAgents.AgentsId.Length; i++)
            {
                var agent = _tutorialAgents.AgentsId[i];
                // Skips IDs that already have a pivot or are already queued, so duplicate IDs
                // share one pivot. After Release the map is empty and every ID is queued again.
                if (_agentGameObjectMap.TryGetValue(agent, out var oldInstance) || agentsIdToLoad.Contains(agent)) continue;
                agentsIdToLoad.Add(agent);
            }

            // The full count is added before any build starts, so a callback that fires at once
            // cannot make Done true before every build is counted.
            loadingOperation.LoadingsStarted += agentsIdToLoad.Count;
            for(int i = 0; i < agentsIdToLoad.Count; i++)
            {
                var agentId = agentsIdToLoad[i];

                //create "pivot" character object
                var agentPivot = new GameObject("char_base");
                // Every pivot starts inactive under anchor 0; SetAgent later moves and activates
                // the one it needs.
                agentPivot.transform.SetParent(_tutorialAgents.AgentsAnchor[0], false);
                agentPivot.transform.localPosition = Vector3.zero;
                agentPivot.transform.localRotation = Quaternion.identity;
                agentPivot.transform.localScale = Vector3.one;
                agentPivot.SetActive(false);
                _agentGameObjectMap.Add(agentId, agentPivot);

                //build & instantiate 3D character
                Action<ICharacterInstanceHandle> onBuildComplete = (h) => BuildCharacterCallback(h, loadingOperation);
                var buildHandle = _characterFactory.BuildCharacter(agentId, onBuildComplete, agentPivot.transform, _characterFactory.UILayer);
                _characterInstanceHandles.Add(buildHandle);
            }

            return loadingOperation;
        }

        private static void BuildCharacterCallback(ICharacterInstanceHandle characterHandle, TutorialAgentLoadingOperation loadingOp)
        {
            // The built model is switched on at once; whether it shows is controlled by its
            // pivot's active state.
            characterHandle.Instance.SetActive(true);
            loadingOp.LoadingsFinished++;
        }

        private void Release()
        {
            // Cleared first, so the next SetAgent triggers a fresh LoadAgents.
            _agentsLoadingInfo = null;

            for (int i = 0; i < _characterInstanceHandles.Count; i++)
            {
                _characterInstanceHandles[i].Free();
            }

            _characterInstanceHandles.Clear();

            foreach (var pivot in _agentGameObjectMap.Values)
                UnityEngine.Object.Destroy(pivot);
            _agentGameObjectMap.Clear();
            _activeAgentPivot = null;
        }
    }
}
