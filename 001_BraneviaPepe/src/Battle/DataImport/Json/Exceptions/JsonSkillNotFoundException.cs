/*
 * Exception raised for a skill id that cannot be found, with the id quoted in its message.
 */
using System;

namespace Branevia.Pepe.Battle.DataImport.Json.Exceptions
{
	public class JsonSkillNotFoundException : Exception
	{
		private const string _message = "Skill not found: '{0}'";

		public JsonSkillNotFoundException(string skillId) : base(string.Format(_message, skillId)) {}
	}
}
