namespace Branevia.Pepe.Business.UI.GachaInfo
{
    /// <summary>
    /// One item a gacha can drop, as its info list shows it: the amounts it drops in, whether it is
    /// a character's pieces, and whether it is a special drop.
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
