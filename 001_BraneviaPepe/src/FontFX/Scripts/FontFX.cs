/*
 * Text mesh effect that drives its own copy of a shared Resources material for bevel, skew,
 * texture, scroll and distortion, and rewrites each character quad's vertices to match. Update
 * calls UpdateParameters every frame, which clones the base material once, assigns it to the Text,
 * sets shader keywords and floats, and sets flags that ModifyMesh reads later. ModifyMesh walks
 * the vertices in runs of four and writes uv1 as a position inside the character or the whole
 * text. With those flags set it can also apply gradient colours and put a direction taken from uv0
 * into each normal.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.FontFX.Scripts
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("UI/Effects/FontFX", 16)]
    public class FontFX : BaseMeshEffect
    {
        /// <summary>
        /// Largest bevel offset sent to the shader; BevelStrength scales it, so a strength of 0.3
        /// gives 0.045 before the angle is applied.
        /// </summary>
        private const float _maxBevelOffset = 0.15f;
        private static Material _baseMaterialCached = null;

        /// <summary>
        /// Loaded from Resources on first access and shared by every FontFX; a failed load stays
        /// null, so the load is tried again on the next access.
        /// </summary>
        private static Material _baseMaterial
        {
            get
            {
                if (_baseMaterialCached == null)
                    _baseMaterialCached = Resources.Load("FontFX_BaseMaterial") as Material;

                return _baseMaterialCached;
            }
        }

        #region Inspector

        [Range(0, 1)] public float BevelStrength = 0.3f;

        [Range(0, 360)] public float BevelAngle = 135;

        public Color BevelShadowColor = Color.black;

        public Color BevelHighlightColor = Color.white;

        public bool UseBevel;
        public bool UseSkew;
        public float SkewAmount = 40;
        public Direction GradientDirection;
        public CharacterMode GradientMode;
        public Color GradientStartColor = Color.white;
        public Color GradientEndColor = Color.white;

        public bool UseGradient;

        /// <summary>
        /// TextureMode: EachCharacter will match the texture to each individual character,
        /// WholeText will match the texture to the whole text.
        /// </summary>
        public Texture TextureToUse;

        public CharacterMode TextureMode;

        public bool ScrollTexture;
        public Vector2 ScrollSpeed = new Vector2();

        public bool UseTexture;

        [Range(-1000, 1000)]
        public float DistortionAmount;

        public bool UseDistortion;

        #endregion (Inspector)

        #region Variables

        private Text _textCached;
        /// <summary>
        /// Choose per axis whether ModifyMesh normalizes uv1 against the whole text's bounds or the
        /// current quad's; UpdateParameters changes them only while UseTexture is on.
        /// </summary>
        private bool _useGlobalX;
        private bool _useGlobalY = true;
        /// <summary>
        /// When set, ModifyMesh writes a bevel direction into each vertex normal; UpdateParameters
        /// sets it while bevel is enabled.
        /// </summary>
        private bool _generateRightAsNormal = false;
        /// <summary>
        /// Per-component clone of the base material, so values set here do not change other texts
        /// that use the shared asset.
        /// </summary>
        private Material _material;

        /// <summary>
        /// Cached GetComponent; RequireComponent ensures a Text sits on the same object.
        /// </summary>
        private Text _text
        {
            get
            {
                if (_textCached == null)
                    _textCached = GetComponent<Text>();

                return _textCached;
            }
        }

        protected FontFX() { }

        #endregion (Variables)

        #region Methods

        /// <summary>
        /// Copies inspector values into the material; when the base material cannot be loaded it
        /// logs an error and returns before touching the Text's material.
        /// </summary>
        private void UpdateParameters()
        {
            if (_baseMaterial == null)
            {
                Debug.LogError("[FontFX] Could not find FontFX_BaseMaterial!");
                return;
            }

            if (_material == null)
            {
                // Cloned only once; later calls overwrite properties on the same instance.
                _material = Instantiate(_baseMaterial);
            }

            _text.material = _material;

            // Each feature is written both as a float toggle and as a shader keyword, and the two
            // are kept in step.
            _material.SetFloat("_UseBevel", UseBevel ? 1 : 0);

            if (UseBevel)
            {
                _material.EnableKeyword("BEVEL_ON");
                _generateRightAsNormal = true;

                _material.SetColor("_ShadowColor", BevelShadowColor);
                _material.SetColor("_ShineColor", BevelHighlightColor);

                // The offset points opposite the angle: 135 degrees gives about (0.71, -0.71),
                // which at strength 0.3 becomes about (0.032, -0.032).
                var offX = -Mathf.Cos(BevelAngle * Mathf.Deg2Rad);
                var offY = -Mathf.Sin(BevelAngle * Mathf.Deg2Rad);

                _material.SetFloat("_OffsetX", BevelStrength * _maxBevelOffset * offX);
                _material.SetFloat("_OffsetY", BevelStrength * _maxBevelOffset * offY);
            }
            else
            {
                _material.DisableKeyword("BEVEL_ON");
            }

            _material.SetFloat("_UseSkew", UseSkew ? 1 : 0);

            if (UseSkew)
            {
                _material.EnableKeyword("SKEW_ON");
                _material.SetFloat("_SkewFactor", SkewAmount);
            }
            else
            {
                _material.DisableKeyword("SKEW_ON");
            }

            _material.SetFloat("_UseTexture", UseTexture ? 1 : 0);

            if (UseTexture)
            {
                _material.EnableKeyword("TEXTURE_ON");
                _material.SetTexture("_UV1Tex", TextureToUse);

                // Both global flags are set together, so uv1 spans either one quad's box or the
                // whole text's box on both axes.
                if (TextureMode == CharacterMode.EachCharacter)
                {
                    _useGlobalX = false;
                    _useGlobalY = false;
                }
                else
                {
                    _useGlobalX = true;
                    _useGlobalY = true;
                }
            }
            else
            {
                _material.DisableKeyword("TEXTURE_ON");
            }

            // Scrolling counts only when a texture is used as well; ScrollTexture on its own
            // leaves SCROLL_ON off.
            _material.SetFloat("_UseScroll", ((UseTexture && ScrollTexture)) ? 1 : 0);

            if (UseTexture && ScrollTexture)
            {
                _material.EnableKeyword("SCROLL_ON");
                _material.SetFloat("_SpeedX", ScrollSpeed.x);
                _material.SetFloat("_SpeedY", ScrollSpeed.y);
            }
            else
            {
                _material.DisableKeyword("SCROLL_ON");
            }

            // DistortionAmount reaches the shader only while UseDistortion is on; otherwise 0 is
            // sent.
            if(UseDistortion)
            {
                _material.SetFloat("_RandomLerp", DistortionAmount);
            }
            else
            {
                _material.SetFloat("_RandomLerp", 0);
            }
        }

        #endregion (Methods)

        #region BaseMeshEffect Implementation

        public enum CharacterMode
        {
            EachCharacter,
            WholeText
        }

        public enum Direction
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Runs every frame, in edit mode too because of ExecuteInEditMode, so inspector changes
        /// reach the material straight away.
        /// </summary>
        private void Update()
        {
            UpdateParameters();
        }

        /// <summary>
        /// Called when the Text mesh is built; it rewrites existing vertices in place and adds
        /// none.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            UIVertex vertex = new UIVertex();

            #region Global

            // Bounds of all vertices in the text, used by the whole-text texture and gradient
            // modes.
            float matMinX = float.PositiveInfinity, matMinY = float.PositiveInfinity;
            float matMaxX = float.NegativeInfinity, matMaxY = float.NegativeInfinity;

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);

                matMinX = Mathf.Min(matMinX, vertex.position.x);
                matMinY = Mathf.Min(matMinY, vertex.position.y);
                matMaxX = Mathf.Max(matMaxX, vertex.position.x);
                matMaxY = Mathf.Max(matMaxY, vertex.position.y);
            }

            #endregion

            // Treats each run of four vertices as one character quad.
            for (int i = 0; i < vh.currentVertCount; i += 4)
            {
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;

                // Vertical extent of the glyph in the font texture (uv0.y), stored later in
                // normal.z.
                float minV = float.PositiveInfinity, maxV = float.NegativeInfinity;

                for (int j = i; j < i + 4; j++)
                {
                    vh.PopulateUIVertex(ref vertex, j);

                    minX = Mathf.Min(minX, vertex.position.x);
                    minY = Mathf.Min(minY, vertex.position.y);
                    maxX = Mathf.Max(maxX, vertex.position.x);
                    maxY = Mathf.Max(maxY, vertex.position.y);

                    minV = Mathf.Min(minV, vertex.uv0.y);
                    maxV = Mathf.Max(maxV, vertex.uv0.y);
                }

                // Example: a quad spanning x 10..20 inside text spanning 0..100 gives uv1.x
                // 0.1..0.2 with the global flag, or 0..1 without it.
                float fxMinX = _useGlobalX ? matMinX : minX;
                float fxMinY = _useGlobalY ? matMinY : minY;
                float fxMaxX = _useGlobalX ? matMaxX : maxX;
                float fxMaxY = _useGlobalY ? matMaxY : maxY;

                // Receive uv0 of the bottom-left (ignoreY) and bottom-right (ignoreX) corners;
                // they stay zero if no corner matches.
                Vector2 ignoreX = Vector3.zero;
                Vector2 ignoreY = Vector3.zero;

                for (int j = i; j < i + 4; j++)
                {
                    vh.PopulateUIVertex(ref vertex, j);

                    // InverseLerp clamps to 0..1 and returns 0 when a range has zero width.
                    vertex.uv1 = new Vector2(Mathf.InverseLerp(fxMinX, fxMaxX, vertex.position.x), Mathf.InverseLerp(fxMinY, fxMaxY, vertex.position.y));

                    if (_generateRightAsNormal)
                    {
                        // Exact float comparison is used to find the corners because minX and minY
                        // were taken from these same positions.
                        if (vertex.position.x == minX && vertex.position.y == minY)
                        {
                            ignoreY = vertex.uv0;
                        }
                        else if (vertex.position.x == maxX && vertex.position.y == minY)
                        {
                            ignoreX = vertex.uv0;
                        }
                    }

                    #region Gradient

                    // The gradient replaces the vertex colour outright rather than tinting the
                    // Text's colour.
                    if (UseGradient)
                    {
                        float l = 0;

                        // Example: horizontal, each character, a vertex at x 15 in a quad spanning
                        // 10..20 gives l = 0.5, halfway between the start and end colours.
                        switch (GradientDirection)
                        {
                            case Direction.Horizontal:
                                if (GradientMode == CharacterMode.EachCharacter)
                                {
                                    l = Mathf.InverseLerp(minX, maxX, vertex.position.x);

                                }
                                else
                                {
                                    l = Mathf.InverseLerp(matMinX, matMaxX, vertex.position.x);
                                }

                                break;

                            case Direction.Vertical:
                                {
                                    if (GradientMode == CharacterMode.EachCharacter)
                                    {
                                        l = Mathf.InverseLerp(minY, maxY, vertex.position.y);

                                    }
                                    else
                                    {
                                        l = Mathf.InverseLerp(matMinY, matMaxY, vertex.position.y);
                                    }

                                    break;
                                }
                        }

                        vertex.color = Color.Lerp(GradientStartColor, GradientEndColor, l);
                    }

                    #endregion

                    vh.SetUIVertex(vertex, j);
                }

                // Normals need a separate pass because both bottom corners must be found before
                // the direction exists.
                if (_generateRightAsNormal)
                {
                    // Unit direction from bottom-left to bottom-right uv0, the glyph's x axis in
                    // the font texture; a zero difference stays zero after normalizing.
                    var right = (ignoreX - ignoreY).normalized;
                    float verticalDiff = maxV - minV;

                    for (int j = i; j < i + 4; j++)
                    {
                        vh.PopulateUIVertex(ref vertex, j);

                        // All four corners get the same normal: xy holds the direction and z the
                        // quad's uv0 height.
                        vertex.normal = new Vector3(right.x, right.y, verticalDiff);

                        vh.SetUIVertex(vertex, j);
                    }
                }
            }
        }

        #endregion (BaseMeshEffect Implementation)
    }
}
