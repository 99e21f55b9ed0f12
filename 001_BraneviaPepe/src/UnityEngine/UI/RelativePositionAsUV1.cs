/*
 * Writes each UI vertex's normalized position into uv1. Each axis is measured either within the
 * vertex's own quad or within the bounds of the whole mesh.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/Relative Position As UV1", 16)]
    public class RelativePositionAsUV1 : BaseMeshEffect
    {
        public bool UseGlobalX = false;
        public bool UseGlobalY = true;

        protected RelativePositionAsUV1()
        { }

        public override void ModifyMesh(VertexHelper vh)
        {
            var v = new UIVertex();


            // Global bounds start at zero, so they always include the origin; vertices from 10 to
            // 50 on x give bounds of 0 to 50.
            float gMinX = 0;
            float gMinY = 0;
            float gMaxX = 0;
            float gMaxY = 0;


            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref v, i);
                gMinX = Mathf.Min(gMinX, v.position.x);
                gMinY = Mathf.Min(gMinY, v.position.y);
                gMaxX = Mathf.Max(gMaxX, v.position.x);
                gMaxY = Mathf.Max(gMaxY, v.position.y);
            }


            // Vertices are read in consecutive groups of four, so the mesh must be built as quads.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                float minX = float.PositiveInfinity;
                float minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity;
                float maxY = float.NegativeInfinity;

                for (int j = i; j < i + 4; ++j)
                {
                    vh.PopulateUIVertex(ref v, j);
                    minX = Mathf.Min(minX, v.position.x);
                    minY = Mathf.Min(minY, v.position.y);
                    maxX = Mathf.Max(maxX, v.position.x);
                    maxY = Mathf.Max(maxY, v.position.y);
                }

                // Each axis picks its bounds independently; by default x uses the quad and y uses
                // the whole mesh.
                var useMinX = UseGlobalX ? gMinX : minX;
                var useMinY = UseGlobalY ? gMinY : minY;
                var useMaxX = UseGlobalX ? gMaxX : maxX;
                var useMaxY = UseGlobalY ? gMaxY : maxY;

                for (int j = i; j < i + 4; ++j)
                {
                    vh.PopulateUIVertex(ref v, j);
                    // InverseLerp clamps to 0..1 and gives 0 when min equals max; e.g. x 10 within
                    // global bounds 0 to 50 maps to 0.2.
                    v.uv1 = new Vector2(Mathf.InverseLerp(useMinX, useMaxX, v.position.x),
                        Mathf.InverseLerp(useMinY, useMaxY, v.position.y));
                    vh.SetUIVertex(v, j);
                }
            }
        }
    }
}
