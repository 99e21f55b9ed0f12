namespace Branevia.Pepe.Business.UI.GachaInfo
{
    /// <summary>
    /// One reward row of the prize wheel info: the item, its name, and the amount range that the
    /// drops of that item give.
    /// </summary>
    public class GachaInfoItem
    {
        public string ItemId;
        public string Name;
        public int EvoLevel;
        public bool IsCharacter;
        public bool IsSpecialDrop;
        public int Min;
        public int Max;
    }
}
