namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [System.Serializable]
    public abstract class GIModel
    {
        /// <summary>
        /// cached name of item
        /// </summary>
        public string Name;

        /// <summary>
        /// cached id of item
        /// </summary>
        public string Id;

        /// <summary>
        /// cached hash id of item (used for more efficient inventory checking)
        /// </summary>
        public readonly int HashId;

        /// <summary>
        /// type of item
        /// </summary>
        public abstract GameItemType Type { get; }

        public override string ToString()
        {
            return $"[GIModel: Name={Name}, Id={Id}, Type={Type}]";
        }
        
        public abstract void Copy(GIModel newItem);

        protected GIModel(string id, string name)
        {
            Id = id;
            Name = name;
            // A null id throws here; the hash is fixed at construction even if Id is later
            // reassigned.
            HashId = Id.GetHashCode();
        }
    }
}
