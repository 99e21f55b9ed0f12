namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Orientation for the scroll rect
    /// </summary>
    public enum EScrollRectOrientation
    {
        Horizontal,
        Vertical
    }
}
