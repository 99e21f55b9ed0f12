/*
 * Draws the assigned mesh through this object's CanvasRenderer with one material, a texture and a
 * color, clipped to a parent RectMask2D or to CustomMask. OnEnable forces setup and Update sets up
 * lazily; both then refresh color and clipping, in edit mode too. OnDisable clears the renderer.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
[ExecuteInEditMode]
public class SetMeshMaterialsGlobal : UIBehaviour
{
	public Mesh m_mesh;
	public Material m_material;
	public Texture m_Texture;
	public Color m_Color;

	[FormerlySerializedAs("m_CustomMask")]
	public RectMask2D CustomMask;

	private RectMask2D m_RectMask2D;

	public bool useRectClipping;

	private Rect m_Rect;
	private CanvasRenderer _RenderComponent;


	/// <summary>
	/// Returns true at once once set up, unless forced. It returns false for a missing or empty
	/// mesh, so Update does nothing until a mesh with vertices is assigned. The parent mask is
	/// looked up only here.
	/// </summary>
	public bool Initialize(bool force = false)
  {
		if (_RenderComponent != null && !force)
    {
			return true;
		}

		if (m_mesh == null || m_mesh.vertexCount == 0)
    {
			return false;
		}

		_RenderComponent = GetComponent<CanvasRenderer>();
		_RenderComponent.SetMesh(m_mesh);
		_RenderComponent.materialCount = 1;
		_RenderComponent.SetMaterial(m_material, m_Texture);
		_RenderComponent.SetColor(m_Color);
		m_RectMask2D = GetComponentInParent<RectMask2D>();
		return _RenderComponent != null;
	}

	public void InternalUpdate()
  {
		_RenderComponent.SetColor(m_Color);

		// Without a parent RectMask2D, clipping is left untouched, even when CustomMask is set.
		if (m_RectMask2D == null)
    {
			return;
		}

		// CustomMask wins: when it is set, the else branch disables clipping and the block below
		// re-enables it with CustomMask's rect.
		if (useRectClipping && CustomMask == null)
    {
			_RenderComponent.EnableRectClipping(m_RectMask2D.canvasRect);
		}
    else
    {
			_RenderComponent.DisableRectClipping();
		}

		if (CustomMask != null)
    {
			_RenderComponent.EnableRectClipping(CustomMask.canvasRect);
		}
	}

	protected override void OnEnable()
  {
		base.OnEnable();

		// Forcing re-sends the mesh, material and color that OnDisable cleared, because
		// _RenderComponent stays assigned.
		if (Initialize(true))
    {
			InternalUpdate();
		}
	}

	protected override void OnDisable()
  {
		base.OnDisable();

		if (_RenderComponent != null)
    {
			_RenderComponent.Clear();
		}
	}

	[UsedImplicitly]
	private void Update()
  {
		if (!Initialize())
    {
			return;
		}

		if (_RenderComponent.hasMoved && m_RectMask2D == null)
    {
			_RenderComponent.DisableRectClipping();
			useRectClipping = false;
		}

		InternalUpdate();
	}
}
