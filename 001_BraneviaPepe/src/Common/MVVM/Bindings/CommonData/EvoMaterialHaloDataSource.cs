/*
 * Looks up material info by key. An int picks from the first source list, and an Indexed2DValue
 * picks list X, entry Y; keys that match neither form give null.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.CommonData
{
    public class IndexedEvoMaterialData : EvoMaterialInfoDataSource
    {
        public EvoMaterialSourceList[] SourcesList;

        public override EvoMaterialInfo GetData(object obj)
        {
            if (obj is int)
            {
                // Int keys are 1-based, and 0 or negatives clamp to entry 0. For example, 3
                // returns SourcesList[0].Sources[2].
                var i = Mathf.Max(0, (int)obj - 1);
                if (SourcesList != null && SourcesList.Length > 0 &&
                                           i < SourcesList[0].Sources.Length && i > -1)
                {
                    return SourcesList[0].Sources[i];
                }
            }

            if (obj is Indexed2DValue)
            {
                var v = (Indexed2DValue)obj;
                // Y is 0-based here, unlike the int key, and a negative Y clamps to 0.
                v.Y = Mathf.Max(0, v.Y);
                if (SourcesList != null && v.X < SourcesList.Length &&
                                           v.Y < SourcesList[v.X].Sources.Length)
                {
                    return SourcesList[v.X].Sources[v.Y];
                }
            }

            return null;
        }
    }

    [System.Serializable]
    public class EvoMaterialSourceList
    {
        public EvoMaterialInfo[] Sources;
    }

    [System.Serializable]
    public class EvoMaterialInfo
    {
        public Material Material;
        public Texture  Texture;
        public Color[]  Colors;
        public Sprite   Source;
        public Material LevelMaterial;
        public Color    LevelColor;
    }
}
