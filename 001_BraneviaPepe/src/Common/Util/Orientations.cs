namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Enumaration designed to inform in which orientation,
    /// specified directions, in space, relies (none, up, down, left and riGht)
    /// </summary>
    public enum Orientations
    {
        None,

        Bottom,
        Top,

        Left,
        Right,

        TopLeft,
        TopRight,

        BottomLeft,
        BottomRight
    }
}
