/*
 * Drives eye shader parameters on a skinned mesh while the game is playing. Start gives the
 * renderer its own copy of the eye material. Update then copies the eight public eye floats into
 * that copy every frame, and shows or hides the mesh according to _Enabled. Both methods do
 * nothing in edit mode, and Update does nothing unless Start created the copy.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Components
{
    [ExecuteInEditMode]
    public class HeadAnimationComponent : MonoBehaviour
    {
        public Material m_eyeMaterial;

        private SkinnedMeshRenderer skinned;
        private Material m_internalMaterial;

        public float _RightEyeScale;
        public float _RightEyeOffsetX;
        public float _RightEyeOffsetY;
        public float _RightEyeLid;

        public float _LeftEyeScale;
        public float _LeftEyeOffsetX;
        public float _LeftEyeOffsetY;
        public float _LeftEyeLid;

        public float _Enabled = 1f;

        // Use this for initialization
        private void Start()
        {
            if (m_eyeMaterial && Application.isPlaying)
            {
                // A per-instance copy lets each character carry its own eye values without
                // changing the shared material asset.
                m_internalMaterial = new Material(m_eyeMaterial);
                m_internalMaterial.name += "_internal";
                var origin = GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                for (int i = 0; i < origin.Length; ++i)
                {
                    // Slots are matched by material name, so every slot whose material has the eye
                    // material's name receives the copy.
                    if (origin[i].name == m_eyeMaterial.name)
                    {
                        origin[i] = m_internalMaterial;
                    }
                }

                skinned = GetComponent<SkinnedMeshRenderer>();
                // The edited array is assigned back so the renderer actually uses the replaced
                // slots.
                GetComponent<Renderer>().sharedMaterials = origin;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (m_internalMaterial && Application.isPlaying)
            {
                // Any _Enabled value other than about 1, such as 0 or 0.5, hides the mesh.
                skinned.enabled = Mathf.Approximately(_Enabled, 1);

                m_internalMaterial.SetFloat("_RightEyeScale", _RightEyeScale);
                m_internalMaterial.SetFloat("_RightEyeOffsetX", _RightEyeOffsetX);
                m_internalMaterial.SetFloat("_RightEyeOffsetY", _RightEyeOffsetY);
                m_internalMaterial.SetFloat("_RightEyeLid", _RightEyeLid);

                m_internalMaterial.SetFloat("_LeftEyeScale", _LeftEyeScale);
                m_internalMaterial.SetFloat("_LeftEyeOffsetX", _LeftEyeOffsetX);
                m_internalMaterial.SetFloat("_LeftEyeOffsetY", _LeftEyeOffsetY);
                m_internalMaterial.SetFloat("_LeftEyeLid", _LeftEyeLid);
            }
        }
    }
}
