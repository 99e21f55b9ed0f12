/*
 * Abstract contract for the service that holds game item models. It declares lookups by id, name
 * or type, which either return results or fill caller-supplied collections and can be narrowed by
 * a predicate. It also declares hooks for tutorial models, client-side additions, data-model
 * updates, list refreshes and the reward dictionary. Concrete subclasses supply every behaviour
 * except the match-all predicate and the constructor that passes the parent services to the base.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System;
using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    public abstract class BaseGameItemService : IClientSubService, IGameItemService
    {
        public abstract void GetGameItemsById<T>(IList<T> append, IList<string> gameItemIdList) where T : GIModel;
        public abstract void GetGameItemsByType<T>(IList<T> append, GameItemType giType = GameItemType.Unknown, Predicate<T> filter = null) where T : GIModel;
        public abstract void GetGameItemsByType<T>(Dictionary<string, T> append, GameItemType giType = GameItemType.Unknown, Predicate<T> filter = null) where T : GIModel;
        public abstract List<GIModel> GetGameItemsSourceByType(GameItemType giType = GameItemType.Unknown);
        public abstract T GetGameItemByName<T>(string gameItemName, GameItemType giType = GameItemType.Unknown) where T : GIModel;
        public abstract T GetGameItemById<T>(string gameItemId, GameItemType giType = GameItemType.Unknown) where T : GIModel;
        public abstract IList<T> GetGameItemByName<T>(GameItemType gameItemName) where T : GIModel;
        public abstract bool HasType(GameItemType type);
        public abstract void SetTutorialModels(TutorialModelsContent models);
        public abstract void AddClientSideGameItem(GIModel item);
        public abstract void UpdateDataModel(Action action);
        public abstract void RefreshListModels();
        public abstract Dictionary<string, GIReward> GetRewardDictionary();

        /// <summary>
        /// Returns true for any element, so it can serve as a Predicate&lt;T&gt; that keeps
        /// everything.
        /// </summary>
        public static bool DummyFindPredicate<T>(T element)
        {
            return true;
        }

        protected BaseGameItemService(ClientServices pParent) : base(pParent)
        {
        }
    }
}
