/*
 * Starts and stops Unity coroutines through an interface, returning the Coroutine so it can be
 * stopped later.
 */
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Common.Decoupling
{
	public interface IEventProxy
	{
        Coroutine StartCoroutine(IEnumerator enumerator);
        void StopCoroutine(Coroutine coroutine);
	}
}
