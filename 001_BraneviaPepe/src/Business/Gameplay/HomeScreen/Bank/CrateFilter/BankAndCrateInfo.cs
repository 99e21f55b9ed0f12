/*
 * Pairs a bank with an optional crate and formats both names into one string.
 */
using System.Text;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank.CrateFilter
{
    public sealed class BankAndCrateInfo
    {
        public BankDataInfo Bank;
        public CrateDataInfo Crate;

        /// <summary>
        /// Bank must be set, since its Name is read directly; a null Crate appends nothing after
        /// its label.
        /// </summary>
        public override string ToString()
        {
            return new StringBuilder("BankAndCrateInfo [")
                .Append("Bank: ").Append(this.Bank.Name)
                .Append("Crate: ").Append(Crate?.Name)
                .Append("]")
                .ToString();
        }
    }
}
