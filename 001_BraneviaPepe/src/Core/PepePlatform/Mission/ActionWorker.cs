/*
 * A serializable character id plus the house level it requires, stored as a 16-bit short.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	[Serializable]
	public struct ActionWorker
	{
		public string CharacterId;
		public short  RequiredCharacterHouseLevel;
	}
}
