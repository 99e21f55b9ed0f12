/*
 * A serializable named place tied to an item id, with an entrance offset that defaults to (2, 2).
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    [Serializable]
    public class CharacterFavoritePlace
    {
        public string Name;
        public string ItemId;
        public Vector2 EntranceOffset = new Vector2(2, 2);
    }
}
