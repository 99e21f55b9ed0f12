namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll
{
    /// <summary>
    /// Enumerator that specifies the "starting position" of the pooled scrolling component.
    /// </summary>
    public enum EPooledScrollingStartPosition
    {
        /// <summary>
        /// The upper structural point of a vertical pooled scrolling component.
        /// </summary>
        Top,
        /// <summary>
        /// The lower structural point of a vertical pooled scrolling component.
        /// </summary>
        Bottom,
        /// <summary>
        /// The left structural point of a horizontal pooled scrolling component.
        /// </summary>
        Left,
        /// <summary>
        /// The right structural point of a horizontal pooled scrolling component.
        /// </summary>
        Right
    }
}
