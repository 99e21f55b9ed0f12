/*
 * Shows one of several head GameObjects at a time, chosen by index or by an expression keyword.
 * Several keywords can share one head. An unknown keyword resolves to the current index, so the
 * shown head stays. The component runs in edit mode too, so Start shows head 0 in the editor as
 * well.
 */
using Branevia.Pepe.Common.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Components
{
    [ExecuteInEditMode]
    public class HeadAnimationComponentV2 : MonoBehaviour, ICharacterPrefabComponent
    {
        [SerializeField] private GameObject[] _heads;

        /// <summary>
        /// Stays -1 until a head has been shown.
        /// </summary>
        private int _currentHead = -1;

        private static readonly Dictionary<string,int> _keywords = new Dictionary<string, int>()
        {
            { "default", 0 },
            { "angry", 1 },
            { "sad", 2 },
            { "busted", 2 },
            { "scared", 3 },
            { "surprised", 3}
        };

        private void Start()
        {
            ActivateHeadByIndex(0);
        }

        public void CopyTo(ref UnityEngine.Object copyTarget)
        {
            var target = (HeadAnimationComponentV2)copyTarget;

            // Rebuilds the target's array by finding, for each source head, a direct child of the
            // target's transform with the same name. Null source slots stay null.
            target._heads = new GameObject[_heads.Length];

            for (var i = 0; i < _heads.Length; i++)
            {
                if (_heads[i] == null)
                {
                    continue;
                }

                var source = target.transform.Find(_heads[i].name);

                target._heads[i] = source.gameObject;
            }
        }

        private void ActivateHeadByIndex(int index)
        {
            if (index <= -1 || index >= _heads.Length || _heads[index] == null)
            {
                return;
            }
            
            // Only the previously shown head is hidden. Heads never shown through this method keep
            // their own active state, and passing the current index hides that head and then shows
            // it again.
            if(_currentHead != -1)
            {
                _heads[_currentHead].SetActive(false);
            }

            _currentHead = index;

            _heads[_currentHead].SetActive(true);
        }

        public void SetCharacterHead(string head)
        {
            ActivateHeadByIndex(GetHeadIndex(head));
        }

        private int GetHeadIndex(string head)
        {
            // Keys use the default case-sensitive string comparer, so "Angry" is not found.
            return _keywords.TryGetValue(head, out int index) ? index : _currentHead;
        }
    }
}
