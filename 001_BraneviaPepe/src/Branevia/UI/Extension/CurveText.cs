/*
 * Bends a Text's mesh onto a circular arc. Each rebuild reads the triangle vertex stream, turns
 * each vertex's x into an angle around a circle of Radius pixels and its y into distance from the
 * centre, then writes the stream back. Text alignment chooses which point sits at the top of the
 * arc, and Offset rotates the whole arc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.UI.Extension
{
	[AddComponentMenu("UI/Effects/Curve Text", 10)]
	[RequireComponent(typeof(Text))]
	[ExecuteInEditMode]
	public class CurveText : BaseMeshEffect
	{
		#region Public Properties

		/// <summary>
		/// Radius in pixels
		/// </summary>
		[Tooltip("Radius in pixels")]
		public float Radius = 100.0f;

		/// <summary>
		/// Offset in Degrees
		/// </summary>
		[Tooltip("Offset in Degrees")]
		public float Offset;

		#endregion Public Properties

		#region Private Fields

		private readonly List<UIVertex> _verts = new List<UIVertex>();

		#endregion Private Fields
		public Text TextComponent;

		#region Private Methods

		private bool Initialize()
		{
			if (TextComponent != null) return true;

			TextComponent = GetComponent<Text>();
			return TextComponent != null;
		}

		#endregion Private Methods

		#region Public Methods

		public override void ModifyMesh(VertexHelper pVertexHelper)
		{
			if (!IsActive()) return;

			if (!Initialize()) return;

			// Get Verts
			_verts.Clear();
			pVertexHelper.GetUIVertexStream(_verts);

			// Translate Verts
			var vertsArray = _verts.Select(item => item.position).ToArray();
			if (vertsArray.Length > 0)
			{
				float offsetPos = 0;
				// offsetPos moves the anchor point to angle π/2, the top of the arc: left
				// alignment uses the x of the fifth stream vertex, right alignment the largest x,
				// and centre alignment keeps local x = 0.
				switch (TextComponent.alignment)
				{
					case TextAnchor.UpperLeft:
					case TextAnchor.MiddleLeft:
					case TextAnchor.LowerLeft:
						offsetPos = -vertsArray[4].x;
						break;

					case TextAnchor.UpperRight:
					case TextAnchor.MiddleRight:
					case TextAnchor.LowerRight:
						for (int i = 0; i < vertsArray.Length; i++)
						{
							if (i == 0 || -offsetPos < vertsArray[i].x)
								offsetPos = -vertsArray[i].x;
						}
						break;

					case TextAnchor.UpperCenter:
					case TextAnchor.MiddleCenter:
					case TextAnchor.LowerCenter:
						break;
						
					default:
						throw new ArgumentOutOfRangeException();
				}

				// Distance divided by the circumference and multiplied by 2π equals
				// distance/Radius radians, so arc length matches the flat distance. Example:
				// Radius 100, centre alignment, Offset 0, vertex (50, 0): angle π/2 − 0.5, so x ≈
				// 47.9 and y ≈ 87.8 − 100 = −12.2.
				var circumference = 2 * Mathf.PI * Radius;

				for (var i = 0; i < vertsArray.Length; ++i)
				{
					// rotate about circle
					vertsArray[i] = new Vector3(Mathf.Cos(((-vertsArray[i].x - offsetPos) / circumference * 2 * Mathf.PI) + Mathf.PI / 2 + Offset * Mathf.Deg2Rad) * (Radius + vertsArray[i].y), Mathf.Sin(((-vertsArray[i].x - offsetPos) / circumference * 2 * Mathf.PI) + (Mathf.PI / 2 + Offset * Mathf.Deg2Rad)) * (Radius + vertsArray[i].y) - Radius, 0);

					// update verts
					_verts[i] = Copy(_verts[i], vertsArray[i]);
				}
			}

			// Update mesh
			pVertexHelper.Clear();
			// The stream came from GetUIVertexStream as a triangle list, so it is added back as
			// triangles to keep the same topology.
			pVertexHelper.AddUIVertexTriangleStream(_verts);
		}

		/// <summary>
		/// Keeps color, normal, tangent, uv0 and uv1 from the original vertex; any other UIVertex
		/// fields take their defaults.
		/// </summary>
		public UIVertex Copy(UIVertex reference, Vector3 pPosition)
		{
			return new UIVertex
			{
				position = pPosition,
				color = reference.color,
				normal = reference.normal,
				tangent = reference.tangent,
				uv0 = reference.uv0,
				uv1 = reference.uv1
			};
		}

		#endregion Public Methods
	}
}
