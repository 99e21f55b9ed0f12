namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll
{
    /// <summary>
    /// Enumerator that specifies the "facing" of the pooled scrolling component.
    /// </summary>
    public enum EPooledScrollingOrientation
    {
        /// <summary>
        /// Defines a vertically oriented pooled scrolling component.
        /// </summary>
        Vertical,
        /// <summary>
        /// Defines a horizontally oriented pooled scrolling component.
        /// </summary>
        Horizontal
    }
}
