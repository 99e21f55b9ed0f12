namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    /// <summary>
    /// A two-part index into a set of visuals: X picks the list (a rarity), Y the entry in it.
    /// </summary>
    public struct Indexed2DValue
    {
        public int X;
        public int Y;

        public Indexed2DValue(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
