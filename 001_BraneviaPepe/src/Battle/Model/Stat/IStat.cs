/*
 * Exposes base and current stat values as floats; the generic form re-declares both with the
 * element type T.
 */
namespace Branevia.Pepe.Battle.Model.Stat
{
    public interface IStat
    {
        float BaseValue { get; }
        float CurrentValue { get; }
    }

	public interface IStat<out T> : IStat
	{
		new T BaseValue { get; }
		new T CurrentValue { get; }
	}
}
