/*
 * Reads static game item definitions from the client game item service and filters them by id,
 * name or type. The service is resolved lazily on first use and then cached. Generic overloads
 * without a type argument find the GameItemType by creating one template instance per model class
 * and keeping it in a static map shared by all facades. GetFeatureUnlockLevel scans the experience
 * rewards to find the level that grants a feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class GameItemFacade
    {
        private IGameItemService _cachedGameItem;
        private static readonly Dictionary<Type, GIModel> _templateInstanceMap = new Dictionary<Type, GIModel>();
        
        /// <summary>
        /// The result is cached only once resolution gives a non-null service; until then each
        /// access resolves again.
        /// </summary>
        private IGameItemService _gameItem => _cachedGameItem ??
            (_cachedGameItem = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>());
        
        public List<GIModel> GetGameItemsById(List<string> itemIds)
        {
            var items = new List<GIModel>();
            _gameItem.GetGameItemsById(items, itemIds);
            return items;
        }

        /// <summary>
        /// These two type lookups return an empty list when no service resolves; the other methods
        /// call the service without that check.
        /// </summary>
        public List<GIModel> GetGameItemsByType(GameItemType type)
        {
            var items = new List<GIModel>();
            if (_gameItem != null)
            {
                _gameItem.GetGameItemsByType(items, type);
            }

            return items;
        }

        public List<T> GetGameItemsByType<T>(GameItemType type)
            where T : GIModel
        {
            var items = new List<T>();
            if (_gameItem != null)
            {
                _gameItem.GetGameItemsByType(items, type);
            }

            return items;
        }

        /// <summary>
        /// Fills the caller's list so a reused buffer avoids allocation; whether the list is
        /// cleared first is up to the service.
        /// </summary>
        public void GetGameItemsByTypeNonAlloc(GameItemType giType, IList<GIModel> list)
        {
            _gameItem.GetGameItemsByType(list, giType);
        }

        public List<T> GetGameItemsByType<T>()
            where T : GIModel, new()
        {
            var items = new List<T>();
            _gameItem.GetGameItemsByType(items, GetType<T>());
            return items;
        }
        
        public void GetGameItemsByTypeNonAlloc<T>(IList<T> list)
            where T : GIModel, new()
            => _gameItem.GetGameItemsByType(list, GetType<T>());

        public GIModel GetFirstOrDefaultItemByType(GameItemType type)
        {
            return GetGameItemsByType(type).FirstOrDefault<GIModel>();
        }

        public T GetFirstOrDefaultItemByType<T>(GameItemType type)
            where T : GIModel
        {
            // Only the first item of the type is cast; if that one is not a T, the result is null
            // even when a later item is a T.
            return GetGameItemsByType(type).FirstOrDefault<GIModel>() as T;
        }
        public T GetFirstOrDefaultItemByType<T>()
            where T : GIModel, new()
        {
            return GetGameItemsByType<T>().FirstOrDefault<T>();
        }

        public T GetGameItemById<T>(string itemId, GameItemType type = GameItemType.Unknown)
            where T : GIModel
        {
            return _gameItem.GetGameItemById<T>(itemId, type);
        }

        public GIBaseItem GetGameItemById(string itemId, GameItemType type = GameItemType.Unknown)
        {
            return _gameItem.GetGameItemById<GIBaseItem>(itemId, type);
        }

        /// <summary>
        /// Retrieves a base game item as a GIBaseItem
        /// </summary>
        public GIBaseItem GetGameItemByName(string itemName, GameItemType type = GameItemType.Unknown)
        {
            return _gameItem.GetGameItemByName<GIBaseItem>(itemName, type);
        }

        public GIModel GetModelById(string modelId, GameItemType type = GameItemType.Unknown)
        {
            return _gameItem.GetGameItemById<GIModel>(modelId, type);
        }

        /// <summary>
        /// Returns the 1-based level whose reward guarantees an item of the given type, or -1 when
        /// there is no experience definition or no match. Example: a match in the reward at index 2
        /// gives level 3. Null rewards are skipped.
        /// </summary>
        public int GetFeatureUnlockLevel(GameItemType featureGameItemType)
        {
            var experience = GetFirstOrDefaultItemByType(GameItemType.Experience) as GIExperience;
            int featureUnlockLevel = -1;
            if (experience == null)
            {
                Debug.LogError("An instance of GIExperience is supposed to exist at this point");
            }
            else
            {

                List<GIReward> rewardPerLevel = experience.RewardPerLevel;
                for (int index = 0; index < rewardPerLevel.Count; index++)
                {
                    GIReward giReward = rewardPerLevel[index];
                    if (giReward == null)
                    {
                        continue;
                    }

                    int guaranteedItemIndex = Array.FindIndex(giReward.GuaranteedItems,
                        r => r.GetGameItem() != null && r.GetGameItem().Type == featureGameItemType);
                    if (guaranteedItemIndex < 0)
                    {
                        continue;
                    }

                    featureUnlockLevel = index + 1;
                    break;
                }

                if (featureUnlockLevel == -1)
                {
                    Debug.LogErrorFormat("No {0} feature game item was found in the ExperienceCurve.", featureGameItemType);
                }
            }

            return featureUnlockLevel;
        }

        /// <summary>
        /// The template is built with the parameterless constructor only to read its Type, and is
        /// then reused for every later call with the same T.
        /// </summary>
        private static GameItemType GetType<T>()
            where T : GIModel, new()
        {
            var type = typeof(T);

            GIModel model;
            if (!_templateInstanceMap.TryGetValue(type, out model))
            {
                model = new T();
                _templateInstanceMap.Add(type, model);
            }

            return model.Type;
        }
        
        public void AddClientSideGameItem(GIModel item)
        {
            _gameItem.AddClientSideGameItem(item);
        }
    }
}
