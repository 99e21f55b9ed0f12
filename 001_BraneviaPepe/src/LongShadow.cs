/*
 * UI mesh effect that draws a long shadow by appending Iterations copies of the graphic's
 * triangles. Each copy is offset a further fraction of effectDistance and recoloured with
 * effectColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Long Shadow", 14)]
public class LongShadow : Shadow
{
	[Range(1, 16)]
	public int Iterations;

	List<UIVertex> _vertices = new List<UIVertex>();

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
			return;

		vh.GetUIVertexStream(_vertices);

		ApplyShadow(_vertices, effectColor, 0, _vertices.Count, effectDistance.x, effectDistance.y, Iterations);

		vh.Clear();
		vh.AddUIVertexTriangleStream(_vertices);
	}

	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y, int iterations)
	{
		var neededCapacity = verts.Count * (1 + iterations);
		if (verts.Capacity < neededCapacity)
			verts.Capacity = neededCapacity;

		for (int n = 1; n <= iterations; ++n)
		{
			for (int i = start; i < end; ++i)
			{
				var v = verts[i];
				verts.Add(v);
			}
		}

		for (int n = 1; n <= iterations; ++n)
		{
			float t = (float)n / iterations;

			for (int i = start; i < end; ++i)
			{
				// Step n maps to block iterations-n, so the farthest shadow is drawn first and the
				// last block keeps the original graphic on top. For example, 6 vertices and 2
				// iterations give block 1 at half offset, block 0 at full offset and block 2
				// unchanged.
				int index = (end - start) * (iterations - n) + i;
				UIVertex vt = verts[index];
				var v = vt.position;
				v.x += t * x;
				v.y += t * y;
				vt.position = v;

				Color32 newColor = color;
				vt.color = newColor;
				verts[index] = vt;
			}
		}
	}
}
