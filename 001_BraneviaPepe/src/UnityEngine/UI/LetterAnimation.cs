/*
 * Offsets each quad of a UI mesh, taken as four consecutive vertices per letter, by the
 * localPosition of the Transform at that letter's index in ListOfTransforms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/LetterAnimation", 16)]
    public class LetterAnimation : BaseMeshEffect
    {
        public List<Transform> ListOfTransforms;

        protected LetterAnimation()
        { }

        public override void ModifyMesh(VertexHelper vh)
        { 
            var vert = new UIVertex();
           
            for (var i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vert, i);
            }

            
            for (int i = 0; i < vh.currentVertCount; i = i +4)
            {
                for (int x = i; x< i+4;x++)
                {
                      vh.PopulateUIVertex(ref vert, x);
                      
                }

                for (int x = i; x < i + 4; x++)
                {
                    vh.PopulateUIVertex(ref vert, x);
                    int persquareindex=x;
                    persquareindex = persquareindex / 4;
                    // Vertex 6 belongs to quad 1, so all four corners of the second letter move by
                    // ListOfTransforms[1].localPosition; quads beyond the list stay put. The
                    // offset is read only when the graphic rebuilds its mesh.
                    if (persquareindex < ListOfTransforms.Count)
                        vert.position +=  ListOfTransforms[persquareindex].localPosition;
                    vh.SetUIVertex(vert, x);
                }
            }
        }
                   
    }
}
