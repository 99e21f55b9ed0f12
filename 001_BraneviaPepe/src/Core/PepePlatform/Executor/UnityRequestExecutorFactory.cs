/*
 * Creates request executors as components on new GameObjects, picking the component type from the
 * ExecutorType chosen at construction. The container object and the name counter are static, so
 * executors from every factory instance share one parent and get unique names. The container is
 * made on the first CreateExecutor call and survives scene loads, which keeps its child executors
 * alive with it.
 */
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Executor.Factory;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Executor {
	public class UnityRequestExecutorFactory : IRequestExecutorFactory {
		public const string ThriftMediaType = "application/x-thrift";

		private static int _executorCount 			= 0;
		private static GameObject _executorContainer= null;

		private readonly ExecutorType _executorType;

		public enum ExecutorType {
			WWWExecutor,
			UnityWebRequestExecutor,
			WebClientExecutor,
			EditorExecutor
		}

		public UnityRequestExecutorFactory(ExecutorType targetExecutorType) {
			_executorType = targetExecutorType;
		}

		#region IRequestExecutorFactory implementation

		/// <summary>
		/// CreateExecutor Method
		/// </summary>
		/// <returns>The created executor</returns>
		public IRequestExecutor CreateExecutor() {
			// Build container game object if needed
			if (_executorContainer == null) {
				// Unity's == treats a destroyed object as null, so a container destroyed elsewhere
				// is rebuilt here.
				_executorContainer = new GameObject ("RequestExecutorContainer");
				_executorContainer.AddComponent<Container>();
			}

			// Build executor
			switch (_executorType) {
				case ExecutorType.WWWExecutor:
					return CreateExecutor<WWWRequestExecutor> ("WWWRequestExecutor");
				case ExecutorType.UnityWebRequestExecutor:
					return CreateExecutor<UnityRequestExecutor> ("UnityRequestExecutor");
				case ExecutorType.WebClientExecutor:
					return CreateExecutor<HttpWebClientExecutor> ("HttpWebClientExecutor");
				case ExecutorType.EditorExecutor:
					return CreateExecutor<EditorW3RequestExecutor> ("EditorW3RequestExecutor");
				default:
					// Unlisted values fall back to the WWW executor.
					return CreateExecutor<WWWRequestExecutor> ("WWWRequestExecutor");

			}

		}

		#endregion

		private IRequestExecutor CreateExecutor<T>(string executorName) where T : Component, IRequestExecutor{
			// The counter spans all types: a WWW executor followed by a web client one become
			// WWWRequestExecutor_0 and HttpWebClientExecutor_1.
			var executorGameObject = new GameObject (executorName + "_" + _executorCount); _executorCount++;
			executorGameObject.transform.parent = _executorContainer.transform;
			return executorGameObject.AddComponent<T>();
		}

		private class Container : MonoBehaviour {
			void Start () {
				DontDestroyOnLoad(this);
			}
			}
		

	}
}
