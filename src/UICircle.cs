/*
 * Draws a UI ring that fits the smaller side of its rect, built from one quad per subdivision.
 * Thickness is the ring width as a fraction of the outer radius. OnPopulateMesh works out the
 * radii, DrawCircle emits the quads, and ProjectUV maps each vertex to texture coordinates across
 * the rect.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UICircle : Graphic {

	[SerializeField] private float thickness = 0.1f;
	[SerializeField] private int subdivisions = 20;

	public float Thickness {
		get { return thickness; }
		set {
			thickness = value;
		}
	}

	public int Subdivisions {
		get { return subdivisions; }
		set {
			subdivisions = value;
		}
	}

	protected override void OnPopulateMesh (VertexHelper vh)
	{
		vh.Clear ();

		float outerRadius = Mathf.Min(rectTransform.rect.width, rectTransform.rect.height) / 2;

		// Example: a 200 by 100 rect gives an outer radius of 50; a thickness of 0.1 gives an
		// inner radius of 45, and a thickness of 1 gives a solid disc.
		float innerRadius = outerRadius * (1 - thickness);

		DrawCircle(vh, innerRadius, outerRadius, color, color);
	}

	private void DrawCircle(VertexHelper vh, float innerRadius, float outerRadius, Color innerColor, Color outerColor)
	{
		// Degrees per segment, e.g. 20 subdivisions give 18 degrees.
		float step = 360f / subdivisions;

		UIVertex[] quad = new UIVertex[]{
			UIVertex.simpleVert,
			UIVertex.simpleVert, 
			UIVertex.simpleVert, 
			UIVertex.simpleVert
		};

		for (int i = 0; i < subdivisions; i++) {

			// Rotating up about the back axis moves clockwise from the top; segment i spans from i
			// times step to (i + 1) times step.
			Vector2 startDirection = Quaternion.AngleAxis (step * i, Vector3.back) * Vector2.up;
			Vector2 endDirection = Quaternion.AngleAxis (step * (i + 1), Vector3.back) * Vector2.up;

			// Vertices go outer-end, inner-end, inner-start, outer-start around the quad.
			quad [0].position = endDirection * outerRadius;
			quad [0].color = outerColor;
			quad [0].uv0 = ProjectUV (quad [0].position);

			quad [1].position = endDirection * innerRadius;
			quad [1].color = innerColor;
			quad [1].uv0 = ProjectUV (quad [1].position);

			quad [2].position = startDirection * innerRadius;
			quad [2].color = innerColor;
			quad [2].uv0 = ProjectUV (quad [2].position);

			quad [3].position = startDirection * outerRadius;
			quad [3].color = outerColor;
			quad [3].uv0 = ProjectUV (quad [3].position);

			vh.AddUIVertexQuad (quad);
		}
	}

	private Vector2 ProjectUV(Vector3 pos) {
		// The offset from the pivot divided by the rect size, plus the pivot, maps positions to 0
		// to 1 across the rect; e.g. pivot 0.5, width 200 and x 50 give u 0.75.
		return new Vector2 (pos.x / rectTransform.rect.width + rectTransform.pivot.x, pos.y / rectTransform.rect.height + rectTransform.pivot.y);
	}
}
