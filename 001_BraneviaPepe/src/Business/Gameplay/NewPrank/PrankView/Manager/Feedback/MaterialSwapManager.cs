/*
 * Changes the shaders and material properties of one target's skinned-mesh materials for blinks,
 * stacked persistent colors and transparency effects. On first use it caches the target's
 * non-"eye" materials together with their original shaders. While an effect is active, it switches
 * them to a cutout shader and animates the _FXColor color or the _CutAmount float in coroutines
 * started through EventProxy. Persistent effects are counted by name in _activeEffectsMap. Colored
 * effects also sit in an ordered stack whose last entry supplies the color shown. The original
 * shaders return once no color and no transparency effect remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Util;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public class MaterialSwapManager
    {
        /// <summary>
        /// Parallel to _defaultShaderList: index i holds a material and its original shader. The
        /// list overload of ChangeMaterialShader restores shaders only when the two counts match.
        /// </summary>
        private readonly List<Material> _materialList;
        private readonly List<Shader> _defaultShaderList;
        /// <summary>
        /// Signed count per effect name, shared by the color, transparency and count-only paths.
        /// BlinkColorRoutine restores the original shaders only when this map is empty.
        /// </summary>
        private readonly Dictionary<string, int> _activeEffectsMap;
        /// <summary>
        /// Stack of colored effects; the last entry is the color currently shown or being blended
        /// to.
        /// </summary>
        private readonly List<EffectSetup> _effectColorSetupList;
        private readonly Shader _cutoutShader;
        /// <summary>
        /// Property ids are looked up once, so per-frame SetColor and SetFloat calls avoid string
        /// lookups.
        /// </summary>
        private readonly int _cutAmountId;
        private readonly int _fxColorId;
        /// <summary>
        /// Holds only color coroutines. Transparency coroutines are not stored, so they can overlap
        /// a color coroutine and are never stopped here.
        /// </summary>
        private Coroutine _runningRoutine;

        /// <summary>
        /// While true, removing the last color keeps the cutout shader, because transparency still
        /// needs it.
        /// </summary>
        private bool _isTransparent;
        private int _transparentEffectCount;

        public MaterialSwapManager()
        {
            _materialList = new List<Material>();
            _defaultShaderList = new List<Shader>();
            _activeEffectsMap = new Dictionary<string, int>();
            _effectColorSetupList = new List<EffectSetup>();

            _cutoutShader = Shader.Find("LooneyTunes/Characters/Body Alpha Cut");
            _cutAmountId = Shader.PropertyToID("_CutAmount");
            _fxColorId = Shader.PropertyToID("_FXColor");
        }

        /// <summary>
        /// A missing name starts from the default 0 that TryGetValue returns. Example: −1 for an
        /// unknown name is stored as −1 and then removed at once below.
        /// </summary>
        public void UpdatePersistentEffectCount(string effectName, ISceneObject target, int changeCount, float transitionDuration)
        {
            if (!_activeEffectsMap.TryGetValue(effectName, out int statusEffectCount))
            {
                statusEffectCount += changeCount;
                _activeEffectsMap.Add(effectName, statusEffectCount);
            }
            else
            {
                statusEffectCount += changeCount;
                _activeEffectsMap[effectName] = statusEffectCount;

                // Find on this struct list returns default(EffectSetup) when nothing matches, and
                // its null EffectName is what the IsNullOrEmpty check below catches.
                EffectSetup effectSetup = _effectColorSetupList.Find(x => x.EffectName == effectName);

                // Moves an effect that is in the stack but not on top to just below the last entry,
                // so the color shown does not change.
                if (!string.IsNullOrEmpty(effectSetup.EffectName)
                    && effectSetup.EffectName != _effectColorSetupList.Last().EffectName
                    && statusEffectCount > 0)
                {
                    _effectColorSetupList.Remove(effectSetup);
                    // Example: with [A, B, C], a positive change to A gives [B, C] after removal,
                    // then [B, A, C] after insertion.
                    _effectColorSetupList.Insert(_effectColorSetupList.Count - 1, effectSetup);
                }
            }

            // The color is removed while the count entry still exists; the entry is deleted
            // afterwards.
            if (statusEffectCount <= 0)
            {
                RemovePersistentEffectColor(transitionDuration, effectName);
                _activeEffectsMap.Remove(effectName);
            }
        }

        /// <summary>
        /// Only the color's alpha is used. The first change for a name fades _CutAmount from 1 to
        /// that alpha; later changes only adjust the count.
        /// </summary>
        private void UpdatePersistentEffectTransparency(string effectName, Color color, int changeCount, float transitionDuration)
        {
            bool hasToLerp = false;
            if (!_activeEffectsMap.TryGetValue(effectName, out int statusEffectCount))
            {
                statusEffectCount += changeCount;
                _activeEffectsMap.Add(effectName, statusEffectCount);
                hasToLerp = true;
            }
            else
            {
                statusEffectCount += changeCount;
                _activeEffectsMap[effectName] = statusEffectCount;
            }

            if (hasToLerp)
            {
                _transparentEffectCount++;
                _isTransparent = true;
                // The cutout shader is switched on here only when no colored effect has already
                // done so.
                if (_effectColorSetupList.Count == 0)
                    ChangeMaterialShader(_cutoutShader, _materialList);

                EventProxy.StartCoroutine(
                    LerpTransparencyRoutine(1f, color.a, _materialList, _defaultShaderList, transitionDuration, false));
            }

            if (statusEffectCount <= 0)
            {
                // The fade back to 1 starts only when the last transparency effect ends. It fades
                // from this effect's alpha, not from whatever value is currently on the material.
                _transparentEffectCount--;
                if (_transparentEffectCount <= 0)
                {
                    _isTransparent = false;
                    EventProxy.StartCoroutine(
                           LerpTransparencyRoutine(color.a, 1f, _materialList, _defaultShaderList, transitionDuration, true));
                }

                _activeEffectsMap.Remove(effectName);
            }
        }

        /// <summary>
        /// Recolors on a name's first change, or when a positive change hits an effect that is not
        /// on top, moving it to the top. Example: with [A, B], +1 on A gives [B, A], and the blend
        /// goes to the color passed in.
        /// </summary>
        private void UpdatePersistentEffectColor(string effectName, Color color, int changeCount, float transitionDuration)
        {
            bool shouldUpdateColor = false;
            if (!_activeEffectsMap.TryGetValue(effectName, out int statusEffectCount))
            {
                statusEffectCount += changeCount;
                _activeEffectsMap.Add(effectName, statusEffectCount);
                shouldUpdateColor = true;
            }
            else
            {
                statusEffectCount += changeCount;
                _activeEffectsMap[effectName] = statusEffectCount;

                EffectSetup effectSetup = _effectColorSetupList.Find(x => x.EffectName == effectName);

                if (effectSetup.EffectName != _effectColorSetupList.Last().EffectName
                    && statusEffectCount > 0)
                {
                    _effectColorSetupList.Remove(effectSetup);
                    _effectColorSetupList.Add(effectSetup);
                    shouldUpdateColor = true;
                }

            }

            // AddPersistentEffectColor adds a stack entry only if the name is missing, so a
            // reordered effect is not duplicated.
            if (shouldUpdateColor)
                AddPersistentEffectColor(color, transitionDuration, effectName);

            if (statusEffectCount <= 0)
            {
                RemovePersistentEffectColor(transitionDuration, effectName);
                _activeEffectsMap.Remove(effectName);
            }
        }

        /// <summary>
        /// Because this is a struct, Find returns a copy, and List.Remove matches entries by
        /// comparing all their fields.
        /// </summary>
        private struct EffectSetup
        {
            public string EffectName;
            public Color EffectColor;

            public override string ToString() => EffectName;
        }

        /// <summary>
        /// Fills the lists only while they are empty, so materials come from the first target
        /// passed and are never refreshed. Renderer.materials returns per-renderer instances, so
        /// changes affect only this object. Materials whose name contains "eye" (in any case) are
        /// never recolored or shader-swapped.
        /// </summary>
        private void SetUpMaterialList(ISceneObject target)
        {
            if (_materialList.Count == 0)
            {
                using (var skinnedMeshColl = PooledList<SkinnedMeshRenderer>.Get())
                {
                    target.GameObject.GetComponentsInChildren(skinnedMeshColl);

                    for (int i = 0; i < skinnedMeshColl.Count; i++)
                    {
                        for (int j = 0; j < skinnedMeshColl[i].materials.Length; j++)
                        {
                            if (skinnedMeshColl[i].materials[j].name.IndexOf("eye", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                continue;
                            }

                            _materialList.Add(skinnedMeshColl[i].materials[j]);
                            _defaultShaderList.Add(skinnedMeshColl[i].materials[j].shader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cutout shader is applied when the stack goes from empty to one entry. Any running
        /// color blend is stopped, and the new one starts from the first material's current
        /// _FXColor, so the transition continues from what is on screen.
        /// </summary>
        private void AddPersistentEffectColor(Color targetColor, float transitionDuration, string effectName)
        {
            if (_effectColorSetupList.Count == 0)
                _effectColorSetupList.Add(new EffectSetup() { EffectName = effectName, EffectColor = targetColor });
            else if (string.IsNullOrEmpty(_effectColorSetupList.Find(x => x.EffectName == effectName).EffectName))
                _effectColorSetupList.Add(new EffectSetup() { EffectName = effectName, EffectColor = targetColor });

            if (_effectColorSetupList.Count == 1)
                ChangeMaterialShader(_cutoutShader, _materialList);

            if (_runningRoutine != null)
                EventProxy.StopCoroutine(_runningRoutine);

            var currentColor = _materialList[0].GetColor(_fxColorId);
            _runningRoutine = EventProxy.StartCoroutine(
                    LerpColorRoutine(currentColor, targetColor, _materialList, _defaultShaderList, transitionDuration, false));
        }

        /// <summary>
        /// Removing an effect that is not on top only drops its entry and leaves the shown color
        /// unchanged.
        /// </summary>
        private void RemovePersistentEffectColor(float transitionDuration, string effectToRemove)
        {
            if (_effectColorSetupList.Count == 0)
                return;

            var effectSetup = _effectColorSetupList.Find(x => x.EffectName == effectToRemove);
            var lastSetup = _effectColorSetupList.Last();

            var hasToChangeMaterialShaderToDefault = false;
            _effectColorSetupList.Remove(effectSetup);
            if (effectSetup.EffectName != lastSetup.EffectName)
                return;

            Color nextColor;
            if (_effectColorSetupList.Count == 0)
            {
                // Gray is the color blended to when the stack empties. The original shaders return
                // at the end of that blend only if no transparency effect is active.
                nextColor = Color.gray;
                if (!_isTransparent)
                    hasToChangeMaterialShaderToDefault = true;
            }
            else
            {
                nextColor = _effectColorSetupList.Last().EffectColor;
            }

            if (_runningRoutine != null)
                EventProxy.StopCoroutine(_runningRoutine);

            var currentColor = _materialList[0].GetColor(_fxColorId);
            _runningRoutine = EventProxy.StartCoroutine(
                    LerpColorRoutine(currentColor, nextColor, _materialList, _defaultShaderList, transitionDuration, hasToChangeMaterialShaderToDefault));
        }

        /// <summary>
        /// The blink is skipped entirely while any color coroutine runs, including persistent-color
        /// blends.
        /// </summary>
        public void BlinkColorOnce(Color endColor, ISceneObject target, float transitionDuration, float waitAmount)
        {
            if (_runningRoutine != null)
                return;

            SetUpMaterialList(target);

            if (_materialList[0].shader != _cutoutShader)
                ChangeMaterialShader(_cutoutShader, _materialList);

            var currentColor = _materialList[0].GetColor(_fxColorId);
            _runningRoutine = EventProxy.StartCoroutine(
                    BlinkColorRoutine(currentColor, endColor, _materialList, _defaultShaderList, transitionDuration, waitAmount));
        }

        private static void ChangeMaterialShader(Shader shader, List<Material> materialList)
        {
            for (int i = 0; i < materialList.Count; i++)
                materialList[i].shader = shader;
        }

        /// <summary>
        /// Does nothing when the lists differ in length, leaving the current shaders in place.
        /// </summary>
        private static void ChangeMaterialShader(List<Shader> shaderList, List<Material> materialList)
        {
            if (shaderList == null || materialList == null || shaderList.Count != materialList.Count)
                return;

            int arrayCount = shaderList.Count;
            for (int i = 0; i < arrayCount; i++)
            {
                materialList[i].shader = shaderList[i];

            }
        }

        /// <summary>
        /// The timer runs from 0 to 1 in steps of deltaTime / duration. Example: at 60 fps with
        /// duration 0.5, each frame adds about 0.033, so the blend takes about 30 frames. A
        /// duration of zero or less jumps to the target in one frame. Color.Lerp clamps t, so an
        /// overshooting last step still lands on the target.
        /// </summary>
        private IEnumerator LerpColorRoutine(Color currentColor,
                                     Color targetColor,
                                     List<Material> materialList,
                                     List<Shader> defaultShaderList,
                                     float duration,
                                     bool revertMaterialShader)
        {
            var timer = 0f;

            while (timer <= 1f)
            {
                if (duration > 0)
                    timer += Time.deltaTime / duration;
                else
                    timer = 1f;

                var lerpedColor = Color.Lerp(currentColor, targetColor, timer);
                for (int i = 0; i < materialList.Count; i++)
                    materialList[i].SetColor(_fxColorId, lerpedColor);

                yield return null;
            }

            if (revertMaterialShader)
            {
                ChangeMaterialShader(defaultShaderList, materialList);
            }

            // Clearing the field lets the next blink run and tells the next color change that no
            // coroutine needs stopping.
            _runningRoutine = null;
        }

        private IEnumerator LerpTransparencyRoutine(float currentTransparency,
                                     float targetTransparency,
                                     List<Material> materialList,
                                     List<Shader> defaultShaderList,
                                     float duration,
                                     bool revertMaterialShader)
        {
            var timer = 0f;

            while (timer <= 1f)
            {
                if (duration > 0)
                    timer += Time.deltaTime / duration;
                else
                    timer = 1f;

                var lerpedValue = Mathf.Lerp(currentTransparency, targetTransparency, timer);

                for (int i = 0; i < materialList.Count; i++)
                    materialList[i].SetFloat(_cutAmountId, lerpedValue);

                yield return null;
            }

            // Checked when the fade ends, so a color added during the fade keeps the cutout
            // shader.
            if (revertMaterialShader && _effectColorSetupList.Count == 0)
                ChangeMaterialShader(defaultShaderList, materialList);
        }

        /// <summary>
        /// Blends to the target color, holds it, then blends back to the color captured at the
        /// start.
        /// </summary>
        private IEnumerator BlinkColorRoutine(Color currentColor,
                                     Color targetColor,
                                     List<Material> materialList,
                                     List<Shader> defaultShaderList,
                                     float duration,
                                     float waitAmount)
        {
            var timer = 0f;

            while (timer <= 1f)
            {
                if (duration > 0)
                    timer += Time.deltaTime / duration;
                else
                    timer = 1f;

                var lerpedColor = Color.Lerp(currentColor, targetColor, timer);
                for (int i = 0; i < materialList.Count; i++)
                    materialList[i].SetColor(_fxColorId, lerpedColor);

                yield return null;
            }

            timer = 0f;
            // The wait advances by fixedDeltaTime once per frame, so its length counts frames, not
            // seconds. Example: with fixedDeltaTime 0.02 and waitAmount 0.1, it lasts about five
            // or six frames at any frame rate.
            while (timer <= waitAmount)
            {
                timer += Time.fixedDeltaTime;
                yield return null;
            }

            timer = 0f;
            while (timer <= 1f)
            {
                if (duration > 0)
                    timer += Time.deltaTime / duration;
                else
                    timer = 1f;

                var lerpedColor = Color.Lerp(targetColor, currentColor, timer);
                for (int i = 0; i < materialList.Count; i++)
                    materialList[i].SetColor(_fxColorId, lerpedColor);

                yield return null;
            }

            // The original shaders return only when no persistent effect is counted, so a blink
            // during a persistent effect leaves the cutout shader on.
            if (_activeEffectsMap.Count == 0)
                ChangeMaterialShader(defaultShaderList, materialList);
            _runningRoutine = null;
        }

        public void UpdatePersistentEffect(string effectName, Color effectColor, ISceneObject target, int changeCount, float transitionDuration)
        {
            SetUpMaterialList(target);

            // An alpha below 1 selects the transparency path. Example: alpha 0.5 fades _CutAmount
            // from 1 to 0.5, while alpha 1 goes to the color stack.
            if (effectColor.a < 1f)
            {
                UpdatePersistentEffectTransparency(effectName, effectColor, changeCount, transitionDuration);
            }
            else
            {
                UpdatePersistentEffectColor(effectName, effectColor, changeCount, transitionDuration);
            }
        }
    }
}
