/*
 * How store data refreshes: not at all, instantly, or with a fade out.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
    public enum EDataRefreshType
    {
        None,
        Instant,
        FadeOut
    }
}
