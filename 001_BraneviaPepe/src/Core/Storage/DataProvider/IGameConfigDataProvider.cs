namespace Branevia.Pepe.Core.Storage.DataProvider
{
    public interface IGameConfigDataProvider : IDataProvider
    {
        /// <summary>
        /// Sets the default language.
        /// </summary>
        /// <param name="defaultLanguage">Default language.</param>
        void SetDefaultLanguage(string defaultLanguage);

        /// <summary>
        /// Gets the en_US,es_ES language for the first launch.
        /// </summary>
        /// <returns>The en us es es.</returns>
        string GetDefaultLanguage();

        /// <summary>
        /// The stored value is an index (see speedIndex), not a speed itself, so map it to an
        /// actual speed where it is used.
        /// </summary>
        int GetBattleSpeed();
        void SetBattleSpeed(int speedIndex);
    }
}
