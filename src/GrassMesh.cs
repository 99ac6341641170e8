using System;
using UnityEngine;

[Serializable]
public class GrassMesh
{
	public Mesh Mesh;

	public int Vertices
	{
		get
		{
			// Throws while Mesh is unset.
			return this.Mesh.vertices.Length;
		}
	}

	public int Triangles
	{
		get
		{
			// Every three indices make one triangle, so six indices give two.
			return this.Mesh.triangles.Length / 3;
		}
	}
}
