/*
 * Renders a character's child renderers through a dedicated camera into a RenderTexture and shows
 * the result on a RawImage. UpdateRTT rescans the renderers, attaches and wires an alpha component
 * to each one, optionally swaps in an eye material, tints the image by lock state and creates a
 * fresh texture. OnDisable clears the image and destroys the texture. At most one texture is owned
 * at a time, held in _currentRT.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{

    public class CharacterEvolutionRTT : MonoBehaviour
    {
        #region Private and Protected Fields

        /// <summary>
        /// The owned texture. It is destroyed before a new one is made and on disable, each time
        /// after detaching it from the camera.
        /// </summary>
        private RenderTexture _currentRT;

        #endregion

        #region Public Fields

        public List<Renderer> CharacterParts;
        public RawImage ImageToAttachRTT;
        public Camera CameraToRTT;
        public bool IsCharacterLocked;
        public bool OverrideRttSize;
        public Vector2 RttSize;

        #endregion
        
        #region Public Features

        public void UpdateRTT(Material mat)
        {
            // Rebuilt from all child renderers on every call, so parts added or removed since the
            // last call are picked up without duplicates.
            CharacterParts.Clear();
            CharacterParts.AddRange(GetComponentsInChildren<Renderer>());
            for (int i = 0; i < CharacterParts.Count; i++)
            {
                GameObject charPartGo = CharacterParts[i].gameObject;
                OnRenderSetAlphaParameter alphaComponent = charPartGo.GetComponent<OnRenderSetAlphaParameter>();
                if (alphaComponent == null)
                {
                    alphaComponent = charPartGo.AddComponent<OnRenderSetAlphaParameter>();
                }
                alphaComponent.rend = CharacterParts[i];
                alphaComponent.TargetCamera = CameraToRTT;
                // sharedMaterials returns a copy of the array, so the edited array must be
                // assigned back below.
                Material[] sharedMaterials = CharacterParts[i].sharedMaterials;
                if (mat != null)
                {
                    for (int j = 0; j < sharedMaterials.Length; j++)
                    {
                        // On each renderer, only the first material whose name contains "eye" is
                        // replaced.
                        if (sharedMaterials[j].name.Contains("eye"))
                        {
                            sharedMaterials[j] = mat;
                            break;
                        }
                    }
                }
                CharacterParts[i].sharedMaterials = sharedMaterials;
            }
            
            // The tint depends only on IsCharacterLocked.
            ImageToAttachRTT.color = IsCharacterLocked ? new Color(1,0.75f,0) : new Color(0,0.5f,0);
            ImageToAttachRTT.texture = CreateRTT();
        }

        #endregion

        #region Private Features

        private void Clear()
        {
            ImageToAttachRTT.color = Color.clear;
            ImageToAttachRTT.texture = null;
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            Clear();

            if (_currentRT != null)
            {
                // The camera is detached before the texture is destroyed, so it does not keep a
                // destroyed object as its target.
                CameraToRTT.targetTexture = null;
                Destroy(_currentRT);
                _currentRT = null;
            }
        }

        private RenderTexture CreateRTT()
        {
            if (_currentRT != null)
            {
                CameraToRTT.targetTexture = null;
                Destroy(_currentRT);
                _currentRT = null;
            }

            // The default size is 256 by 512 with a 16-bit depth buffer. An override size is
            // truncated to int; for example, 300.7 by 600.2 becomes 300 by 600.
            _currentRT = OverrideRttSize ? new RenderTexture((int)RttSize.x, (int)RttSize.y, 16, RenderTextureFormat.ARGB32)
            : new RenderTexture (256, 512, 16, RenderTextureFormat.ARGB32);
            
            CameraToRTT.targetTexture = _currentRT;
            // Renders once right away, so the image has content without waiting for the camera's
            // next frame.
            CameraToRTT.Render();
            return _currentRT;
        }

        #endregion
    }
}
