/*
 * Fades a group of renderers out and back in. SetTransparent and SetOpaque each choose a fade
 * direction and a time budget, then enable the component. While enabled, Update moves a shared
 * alpha each frame and pushes it to every wrapped renderer, and the end handler snaps the alpha to
 * its limit and disables the component again. Opaque renderers may get a replacement shader before
 * fading out, and they get their shared material back after fading in.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetOverlapperCandidate : MonoBehaviour
{
	public List<Renderer> OpaqueAssetRenderers;
	public List<Renderer> TransparentAssetRenderers;

	public float FadeSpeed;
	public Shader OpaqueReplacementShader;

	float _alphaSpeed;
	float _currentAlpha = 1.0f;
	float _transitionDuration;

	List<AssetRenderer> _allRenderers;

	public class AssetRenderer
	{
		Renderer _targetRenderer;
		Material _originalMaterial;

		string _colorPropertyName;
		Color _color;

		bool _originalOpaque;
		Shader _replacementShader;

		public AssetRenderer(Renderer targetRenderer, string colorProperty, bool originalOpaque, Shader replacementShader)
		{
			_targetRenderer = targetRenderer;
			_originalOpaque = originalOpaque;
			_colorPropertyName = colorProperty;

			// The shared material is kept so that ResetOriginalMaterial can undo the per-renderer
			// instance that .material creates in ReplaceMaterial and SetAlpha.
			_originalMaterial = _targetRenderer.sharedMaterial;
			_replacementShader = replacementShader;

			if (_originalMaterial.HasProperty(_colorPropertyName))
				_color = _originalMaterial.GetColor(_colorPropertyName);
		}

		public void ReplaceMaterial()
		{
			// Only renderers built as opaque are swapped, and only when Shader.Find resolves the
			// current shader's name.
			if (_originalOpaque && Shader.Find(_targetRenderer.material.shader.name))
				_targetRenderer.material.shader = _replacementShader;
		}

		public void SetAlpha(float alpha)
		{
			_color.a = alpha;

			if (_targetRenderer.material.HasProperty(_colorPropertyName))
				_targetRenderer.material.SetColor(_colorPropertyName, _color);
		}

		public void ResetOriginalMaterial()
		{
			_targetRenderer.sharedMaterial = _originalMaterial;
		}
	}

	void Awake()
	{
		_allRenderers = new List<AssetRenderer>();

		for (int i = 0; i < OpaqueAssetRenderers.Count; i++)
		{
			_allRenderers.Add(new AssetRenderer(OpaqueAssetRenderers[i], "_Color", true, OpaqueReplacementShader));
		}

		for (int i = 0; i < TransparentAssetRenderers.Count; i++)
		{
			_allRenderers.Add(new AssetRenderer(TransparentAssetRenderers[i], "_BaseColor", false, null));
		}

		// The component starts disabled so that Update runs only while a fade is in progress.
		enabled = false;
	}

	public void SetTransparent()
	{
		_alphaSpeed = -FadeSpeed;
		// This is the time left to reach alpha 0 from the current alpha; for example, alpha 0.6
		// with FadeSpeed 2 gives 0.3 s. FadeSpeed is expected to be non-zero.
		_transitionDuration = _currentAlpha / FadeSpeed;

		for (int i = 0; i < _allRenderers.Count; i++)
		{
			_allRenderers[i].ReplaceMaterial();
		}

		enabled = true;
	}

	public void SetOpaque()
	{
		_alphaSpeed = FadeSpeed;
		// Only the remaining distance to 1 is timed, so reversing mid-fade takes only the leftover
		// time; for example, alpha 0.25 with FadeSpeed 0.5 gives 1.5 s.
		_transitionDuration = (1 - _currentAlpha) / FadeSpeed;

		enabled = true;
	}

	void ResetOriginalMaterials()
	{
		for (int i = 0; i < _allRenderers.Count; i++)
		{
			_allRenderers[i].ResetOriginalMaterial();
		}
	}

	void Transition()
	{
		for (int i = 0; i < _allRenderers.Count; i++)
		{
			_allRenderers[i].SetAlpha(_currentAlpha);
		}
	}

	void HandleTransitionEnd()
	{
		// A positive speed means the object faded in, so the originals are restored; after fading
		// out, the replacement shader stays at alpha 0.
		if (_alphaSpeed > 0)
		{
			_currentAlpha = 1.0f;
			Transition();
			ResetOriginalMaterials();
		}
		else
		{
			_currentAlpha = 0.0f;
			Transition();
		}

		enabled = false;
	}

	void Update()
	{
		_transitionDuration -= Time.deltaTime;
		// Clamping keeps alpha within 0 to 1 even when a frame overshoots before the duration runs
		// out.
		_currentAlpha = Mathf.Clamp01(_currentAlpha + _alphaSpeed * Time.deltaTime);
		Transition();

		if (_transitionDuration <= 0)
		{
			HandleTransitionEnd();
		}
	}
}
