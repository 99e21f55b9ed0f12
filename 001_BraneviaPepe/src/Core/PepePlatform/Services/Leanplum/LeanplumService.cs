/*
 * Serves remote config values by name, reading a server-defined dictionary once the SDK is active
 * and built-in defaults otherwise. A single lazily created instance holds both; the first lookup
 * while the platform reports the SDK active defines the variable group, and later lookups read
 * from it.
 */
using System.Collections.Generic;
using UnityEngine;
using LeanplumSDK;

namespace Branevia.Pepe.Core.PepePlatform.Services.Leanplum
{
	public class LeanplumService
	{
		private readonly string _variableGroup = "PepeClientConfig";

		private readonly Dictionary<string, object> _cache;
		private Var<Dictionary<string, object>> _variables;
		private bool _initialized = false;
		private static LeanplumService _instance;

		public static LeanplumService Instance
		{
			get
			{
				return _instance ?? (_instance = new LeanplumService());
			}
		} 

		private LeanplumService()
		{
			// These defaults seed the remote definition and are the only values returned before
			// definition.
			this._cache = new Dictionary<string, object>
			{
				{ "optimumServerResponseTimeSeconds", 2.0 }, 
				{ "ENABLE_DISCLOSE_SIZE", false }, 
				{ "ENABLE_DISCLOSE_SIZE_ANDROID", false }, 
				{ "ENABLE_DISCLOSE_SIZE_WIFI", false }, 
				{ "ENABLE_DISCLOSE_SIZE_RECURRENCE", false }, 
				{ "ENABLE_REQUEST_QUEUE", true }
			};
		}

		void Initialize()
		{
			if (!_initialized)
			{
				// Runs once per instance, since the flag stops later calls from redefining the
				// group.
				_variables = LeanplumSDK.Var.Define(_variableGroup, _cache);
				_initialized = true;
			}
		}

	    public object GetVariable(string variableName)
	    {

            //We are not initializing lp service when client starts, so we need to do it when is called for first time
	        if (Cymetec.CymetecPlatform.Instance.IsLeanplumActive)
	            Initialize();

	        // The SDK was never active, so an unknown name yields null.
	        if (this._variables == null)
	        {
	            object fallbackValue;
                if (this._cache.TryGetValue(variableName, out fallbackValue))
	                return fallbackValue;

	            return null;
	        }

	        object serviceValue;
            // Once defined, the defaults are no longer consulted here, and a name missing from the
            // server dictionary returns null.
            if (this._variables.Value.TryGetValue(variableName, out serviceValue))
                return serviceValue;

            return null;
	    }

	    public float GetVariableAsNumber(string variableName)
		{
			var variable = this.GetVariable(variableName);
			// Convert.ToSingle turns null into 0, so an unknown name gives 0f, while the default
			// 2.0 double gives 2f.
			return System.Convert.ToSingle(variable);
		}
	}
}
