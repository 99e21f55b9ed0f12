/*
 * Request body that registers a login attempt's id with the server.
 */
using Frictionless;

#pragma warning disable 0618

namespace Praxis.Model
{
	public class PreregisterRequest
	{
		public string preregistrationId;
	}
}
