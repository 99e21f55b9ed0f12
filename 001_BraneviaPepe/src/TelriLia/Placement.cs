namespace TelriLia
{
    /// <summary>
    /// Where in the game an ad is offered; its name keys the placement's toggle, cap and interval
    /// variables ("ads_rewarded_cap_" + name).
    /// </summary>
    public class Placement
    {
        public static readonly Placement NonePlacement = new Placement("none");

        public Placement(string name, string category = null)
        {
            Name = name;
            Category = category;
        }

        public string Name { get; private set; }

        public string Category { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
