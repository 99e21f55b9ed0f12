/*
 * On enable, assigns each listed material in turn to a UI Image and waits for the frame to finish
 * rendering. It then reads this camera's active render texture into a PNG named after that
 * material. The coroutine and the dump share the render texture cached in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace Branevia.Pepe.Misc
{
    [RequireComponent(typeof(Camera))]
    public class SaveMaterialPreview : MonoBehaviour
    {
        [SerializeField]
        private Image _targetToChangeMaterial;
        [SerializeField]
        private List<Material> _materialsToSave = new List<Material>();
        [SerializeField]
        private string _pathToSavePreviews;

        private Camera _camera;
        private RenderTexture _renderTexture;

        private void OnEnable() {
            _camera = GetComponent<Camera>();
            _renderTexture = _camera.activeTexture;
            StartCoroutine(SaveImage());
        }

        private IEnumerator SaveImage() {
            for (int i = 0; i < _materialsToSave.Count; i++) {
                _targetToChangeMaterial.material = _materialsToSave[i];
                // Waiting for end of frame lets the camera render the new material before its
                // pixels are read.
                yield return new WaitForEndOfFrame();
                // The path is the project folder (dataPath with "Assets" removed), then the
                // configured subpath, then the material name, joined without separators, so the
                // subpath must end with its own separator.
                DumpRenderTexture(_renderTexture, Application.dataPath.Replace("Assets", string.Empty) + _pathToSavePreviews + _materialsToSave[i].name + ".png");
            }
        }

        public void DumpRenderTexture(RenderTexture rt, string pngOutPath)
        {
            // The previous active render texture is kept and restored afterwards, because
            // ReadPixels reads from whatever RenderTexture.active holds.
            var oldRT = RenderTexture.active;

            var tex = new Texture2D(rt.width, rt.height);
            RenderTexture.active = rt;
            tex.ReadPixels(new Rect(0f, 0f, rt.width, rt.height), 0, 0);
            tex.Apply();

            File.WriteAllBytes(pngOutPath, tex.EncodeToPNG());
            RenderTexture.active = oldRT;
        }
    }
}
