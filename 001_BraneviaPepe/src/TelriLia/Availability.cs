namespace TelriLia
{
    /// <summary>Whether an ad may be offered now, and if not, why ("placement_capped"...).</summary>
    public class Availability
    {
        public static readonly Availability Yes = new Availability(true, string.Empty);

        public Availability(bool available, string reason)
        {
            Available = available;
            Reason = reason;
        }

        public bool Available { get; private set; }

        public string Reason { get; private set; }
    }
}
