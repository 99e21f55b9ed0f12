/*
 * Debug settings for requesting items, where IsRange chooses between one DesiredAmount and a span
 * from RangeMin to RangeMax, plus three generic item categories.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

namespace Branevia.Pepe.Business.UI
{
    [Serializable]
    public struct DebugGenericItemType
    {
        public GameItemType GameItemType;
        public int DesiredAmount;
        public int RangeMax;
        public int RangeMin;
        public bool IsRange;
        public bool HasCheckbox;
    }

    public enum EGenericItemType
    {
        InboxMessage,
        AllMaterials,
        AllCharacters,
    }
}
