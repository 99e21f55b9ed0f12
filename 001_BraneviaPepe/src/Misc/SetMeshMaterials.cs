/*
 * Draws a serialized mesh with one material, texture and color straight through the UI
 * CanvasRenderer, in play and edit mode, and applies rect clipping from a parent or custom
 * RectMask2D. Initialize pushes mesh, material and texture to the renderer. It is forced on each
 * enable, but otherwise skipped once the renderer is cached, so changes made through the setters
 * appear only after the next enable. Color and clipping are refreshed every Update through
 * InternalUpdate. When a z sorting amount is set, a material copy carries it as a shader float.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Branevia.Pepe.Misc
{
    [RequireComponent(typeof(CanvasRenderer))]
    [ExecuteInEditMode]
    public class SetMeshMaterials : UIBehaviour
    {
        [SerializeField]
        [UsedImplicitly]
        private Mesh m_mesh;

        [SerializeField]
        private Material m_material;

        [SerializeField]
        [UsedImplicitly]
        private Texture m_Texture;

        [SerializeField]
        [UsedImplicitly]
        private Color m_Color;

        [FormerlySerializedAs("m_CustomMask")]
        [SerializeField]
        [UsedImplicitly]
        private RectMask2D CustomMask;

        [SerializeField]
        [UsedImplicitly]
        private bool useRectClipping = false;

        [SerializeField]
        private bool _nullSetsDefaultTexture;

        [SerializeField]
        private float _zSortingAmount;

        private Texture _defaultTexture;

        private RectMask2D m_RectMask2D;

        private CanvasRenderer _renderComponent;

        /// <summary>
        /// Property id of "_ZSorting". It is looked up in Awake only when a sorting amount is set,
        /// which is the same condition under which Initialize uses it.
        /// </summary>
        private int _zSortingParameterId;

        public Material Material { get { return m_material; } }

        public Texture Texture { get { return m_Texture; } }

        protected override void Awake()
        {
            if (_zSortingAmount != 0)
                _zSortingParameterId = Shader.PropertyToID("_ZSorting");
        }

        public void SetMesh(Mesh mesh)
        {
            m_mesh = mesh;
        }

        public void SetMaterial(Material material)
        {
            m_material = material;
        }

        /// <summary>
        /// With _nullSetsDefaultTexture, the first call records the current texture as the default
        /// and any later null restores it; without the flag a null is stored as is.
        /// </summary>
        public void SetTexture(Texture texture)
        {
            if (_nullSetsDefaultTexture)
            {
                if (_defaultTexture == null)
                    _defaultTexture = m_Texture;
                if (texture == null)
                    texture = _defaultTexture;
            }
            m_Texture = texture;
        }

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        /// <summary>
        /// Returns true once the renderer is set up, and false when there is no mesh or it has no
        /// vertices, in which case Update skips all its work.
        /// </summary>
        public bool Initialize(bool force = false)
        {
            if (_renderComponent != null && !force)
                return true;
            if (m_mesh == null || m_mesh.vertexCount == 0)
                return false;	// Stop everything, if there's nothing to render

            if (_renderComponent == null)
                _renderComponent = GetComponent<CanvasRenderer>();

            _renderComponent.SetMesh(m_mesh);
            _renderComponent.materialCount = 1;
            _renderComponent.SetMaterial(m_material, m_Texture);
            _renderComponent.SetColor(m_Color);

            if (m_RectMask2D == null)
                m_RectMask2D = GetComponentInParent<RectMask2D>();

            // Each run with a sorting amount sets the float on a freshly instantiated copy,
            // leaving the serialized material untouched.
            if (_zSortingAmount != 0 && m_material != null)
            {
                var newMaterial = Object.Instantiate(m_material);
                _renderComponent.SetMaterial(newMaterial, m_Texture);
                newMaterial.SetFloat(_zSortingParameterId, _zSortingAmount);
            }

            return true;
        }

        private void InternalUpdate()
        {
            _renderComponent.SetColor(m_Color);
            // Without a parent RectMask2D no clipping call is made, not even for the custom mask.
            if (m_RectMask2D == null)
                return;

            // The parent mask rect is used only when rect clipping is requested and no custom mask
            // is set; otherwise the custom mask takes over just below.
            if (useRectClipping && CustomMask == null)
                _renderComponent.EnableRectClipping(m_RectMask2D.canvasRect);
            else
                _renderComponent.DisableRectClipping();

            if (CustomMask != null)
                _renderComponent.EnableRectClipping(CustomMask.canvasRect);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Forcing re-applies any mesh, material or texture changed through the setters.
            if (Initialize(true))
                InternalUpdate();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_renderComponent != null)
                _renderComponent.Clear();
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!Initialize())
                return;

            // Once the renderer has moved and no parent mask was found, clipping is turned off.
            if (_renderComponent.hasMoved && m_RectMask2D == null)
                _renderComponent.DisableRectClipping();

            InternalUpdate();
        }
    }

}
