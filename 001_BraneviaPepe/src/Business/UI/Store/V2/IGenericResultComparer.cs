/*
 * Compares itself with another TItem and returns a TResult; TItem is contravariant and TResult
 * covariant, so a comparer fits where a more derived item or a less derived result is expected.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public interface IGenericResultComparer<in TItem, out TResult>
    {
        TResult CompareWith(TItem other);
    }
}
