namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// Game Items that need localization AND have a name
    /// to localize should implement this interface.
    /// </summary>
    public interface ILocalizableItem
    {
        /// <summary>
        /// Name of the item used when building its localisation keys.
        /// </summary>
        string ItemName { get; }

        string GetLocalizationKey(string keyType);
    }
}
