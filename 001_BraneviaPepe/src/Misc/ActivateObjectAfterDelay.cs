/*
 * Each time this component is enabled, waits _timer seconds of scaled time and then activates the
 * referenced object; it never deactivates it.
 */
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    public class ActivateObjectAfterDelay : MonoBehaviour
    {
        [SerializeField] private GameObject _songLoopReference;
        [SerializeField] private float _timer;

        private void OnEnable()
        {
            this.StartCoroutine(WaitIntro());
        }

        private IEnumerator WaitIntro()
        {
            yield return new WaitForSeconds(_timer);
            _songLoopReference.SetActive(true);
        }
    }
}
