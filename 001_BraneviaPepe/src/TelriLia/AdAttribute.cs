namespace TelriLia
{
    /// <summary>One named detail of a displayed ad, for the creative report.</summary>
    public class AdAttribute
    {
        public AdAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
