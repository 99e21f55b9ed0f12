using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// One side of a crate: the bank it sits in and the characters that defend it.
    /// </summary>
    public class CrateContestantInfo
    {
        public string PlayerBankId;
        public List<string> Defenders = new List<string>();
    }
}
