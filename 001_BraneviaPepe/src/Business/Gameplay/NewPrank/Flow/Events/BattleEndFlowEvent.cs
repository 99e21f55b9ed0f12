/*
 * Flow event carrying the star count at battle end, stored through an XorEncryptedData wrapper and
 * read back by Stars.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Security;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class BattleEndFlowEvent : BasePrankFlowEvent
	{
		private readonly EncryptedData<int> _starsEncrypted = new XorEncryptedData<int>();

		public int Stars
		{
			get { return _starsEncrypted.Get(); }
			set { _starsEncrypted.Set(value); }
		}
	}
}
