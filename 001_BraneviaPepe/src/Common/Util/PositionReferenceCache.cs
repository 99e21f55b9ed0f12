/*
 * Maps string keys to scene Transforms through one shared instance, created on first access, so
 * callers can look up an object's current world position by key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
	public class PositionReferenceCache
	{
		private static PositionReferenceCache _instance;

		Dictionary<string, Transform> _references;

		private PositionReferenceCache ()
		{
			_references = new Dictionary<string, Transform> ();

		}
		public static PositionReferenceCache Instance {
			get {
				if (_instance == null)
					_instance = new PositionReferenceCache ();

				return _instance;
			}
		}

		public void Register(string key, Transform transformReference)
		{
			// Dictionary.Add throws on a key already registered, so call Unregister first to
			// replace an entry.
			_references.Add (key, transformReference);
		}

		public bool Unregister(string key	)
		{
			// Returns false if the key was not registered.
			return _references.Remove (key);
		}

		public Vector3 Get(string key)
		{
			Transform target;
			// Reads the position live on each call; an unknown key returns the fixed vector (5, 5,
			// 5) instead of an error.
			if (_references.TryGetValue (key, out target))
				return target.position;
			else 
				return new Vector3(5.0f, 5.0f, 5.0f);
		}
	}
}
