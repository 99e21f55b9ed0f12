/*
 * Builds a point-filtered mask texture with one column per gacha item, colored from ColorList, and
 * puts it on the renderer's shared material together with MainTexture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    [ExecuteInEditMode, RequireComponent(typeof(Renderer))]
    public class GachaMask : MonoBehaviour
    {
        public Material Material;
        public Texture2D MainTexture;
        public List<Color32> ColorList;
        public bool Debug;

        public void GenerateMask(int[] gachaItems)
        {
            // The width equals the item count and the height is 8; each value in gachaItems must
            // be a valid index into ColorList.
            var tex = new Texture2D(gachaItems.Length, 8, TextureFormat.RGBA32, false, false);

            for (var i = 0; i < gachaItems.Length; i++)
            {
                var color = ColorList[gachaItems[i]];
                for (var j = 0; j < 8; j++)
                    tex.SetPixel(i, j, color);
            }

            tex.Apply(false, false);
            tex.filterMode = FilterMode.Point;

            var rend = GetComponent<Renderer>();
            var material = Material;
            // Because the shared material is assigned, the textures are set on Material itself,
            // and every renderer using that material sees them.
            rend.sharedMaterial = material;
            rend.sharedMaterial.SetTexture("_Mask", tex);
            rend.sharedMaterial.SetTexture("_MainTex", MainTexture);
        }
    }
}
