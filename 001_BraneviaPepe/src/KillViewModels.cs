/*
 * On Start, walks the root objects of every loaded scene depth first. On each object that carries
 * a ViewModel, it destroys every MonoBehaviour except the view and configuration types the filter
 * keeps. One static list is reused for the roots of each scene.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base.Config;
using Branevia.UI.View;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KillViewModels : MonoBehaviour
{
	static void FindComponentsRecursive(Transform root)
	{
		if (root.GetComponent<ViewModel>() != null)
		{
			MonoBehaviour[] monosOfView = root.GetComponents<MonoBehaviour>();

			List<MonoBehaviour> monosThatShouldBeRemoved = new List<MonoBehaviour>();

			// The pass repeats until nothing is left to remove: RemoveAll drops the components
			// that are now destroyed, so any that survived are tried again on the next pass.
			do
			{
				foreach (MonoBehaviour mono in monosOfView)
				{
					if (mono is ViewConfiguration || mono is PepeView || mono is UIConfiguration || mono is EmptyView)
						continue;
					else
						monosThatShouldBeRemoved.Add(mono);
				}

				foreach (MonoBehaviour mono in monosThatShouldBeRemoved)
				{
					DestroyImmediate(mono);
				}

				monosThatShouldBeRemoved.RemoveAll(x => x == null);

			} 
			while (monosThatShouldBeRemoved.Count > 0);
		}

		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			FindComponentsRecursive(child);
		}
	}

	void Start()
	{
		for (int i = 0; i < SceneManager.sceneCount; ++i)
		{
			if(SceneManager.GetSceneAt(i).isLoaded)
			{
				TemporaryObjects.Clear();

				SceneManager.GetSceneAt(i).GetRootGameObjects(TemporaryObjects);

				for (int k = 0; k < TemporaryObjects.Count; k++)
				{
					FindComponentsRecursive(TemporaryObjects[k].transform);
				}
			}
		}
	}

	private static readonly List<GameObject> TemporaryObjects = new List<GameObject>();
}
