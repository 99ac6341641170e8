using UnityEngine;

/// <summary>
/// The buffers that one patch's grass is built into, made once at their full size; the counts
/// say how much of them the last build filled.
/// </summary>
public class GrassMeshInfo
{
	public Vector3[] Vertices;

	// Three vertex indices a triangle.
	public int[] Triangles;

	public int VertexCount;

	public int IndexCount;

	public GrassMeshInfo(int vertexCount, int triangleCount)
	{
		this.Vertices = new Vector3[vertexCount];
		this.Triangles = new int[triangleCount * 3];
	}
}
