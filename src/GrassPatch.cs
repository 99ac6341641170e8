using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;

public class GrassPatch : MonoBehaviour
{
	private GrassSpawn parent;

	private int x;

	private int z;

	private bool placed;

	private int cellX;

	private int cellZ;

	private MeshFilter filter;

	private MeshRenderer meshRenderer;

	public static GrassPatch Create(GrassSpawn parent, int x, int z)
	{
		GameObject go = new GameObject("GrassPatch");
		GrassPatch patch = go.AddComponent<GrassPatch>();
		patch.parent = parent;
		patch.x = x;
		patch.z = z;
		patch.filter = go.AddComponent<MeshFilter>();
		patch.meshRenderer = go.AddComponent<MeshRenderer>();
		return patch;
	}

	/// <summary>
	/// Moves the patch to its cell of the PatchCount × PatchCount grid centred on the anchor's cell.
	/// The patch keeps its cell while that stays in the grid; one that falls off an edge wraps to
	/// the opposite edge. Returns whether the cell changed.
	/// </summary>
	public bool Shift()
	{
		Vector3 anchor = this.parent.Anchor.position;
		int cellX = this.Cell(anchor.x, this.x);
		int cellZ = this.Cell(anchor.z, this.z);
		if (this.placed && cellX == this.cellX && cellZ == this.cellZ)
		{
			return false;
		}
		this.placed = true;
		this.cellX = cellX;
		this.cellZ = cellZ;
		this.transform.position = new Vector3(cellX * this.parent.PatchSize, 0.0f, cellZ * this.parent.PatchSize);
		return true;
	}

	// Patch index i covers cell first + ((i - first) mod PatchCount) along one axis.
	private int Cell(float anchor, int index)
	{
		int count = this.parent.PatchCount;
		int first = Mathf.FloorToInt(anchor / this.parent.PatchSize) - count / 2;
		return first + ((index - first) % count + count) % count;
	}

	public void Spawn()
	{
		GrassMeshInfo info = this.parent.MainMeshInfo;
		// Without mesh info (settings too dense) the patch stays empty.
		if (info != null)
		{
			this.Build(info)();
			this.Apply(info);
		}
	}

	public IEnumerator SpawnAsync()
	{
		GrassMeshInfo info = this.parent.ThreadMeshInfo;
		Thread thread = new Thread(this.Build(info));
		thread.Start();
		while (thread.IsAlive)
		{
			yield return null;
		}
		this.Apply(info);
	}

	/// <summary>
	/// Reads on the main thread what the grass needs and returns the work that builds it into info.
	/// That work touches no engine object, so it may run on a worker thread. The random choices are
	/// seeded from the cell, so a cell always gets the same grass.
	/// </summary>
	private ThreadStart Build(GrassMeshInfo info)
	{
		GrassSpawn p = this.parent;
		Vector3[][] vertices = p.Types.Select(t => t.Mesh.vertices).ToArray();
		int[][] triangles = p.Types.Select(t => t.Mesh.triangles).ToArray();
		Vector3 offset = this.transform.position - p.Anchor.position;
		int meshCount = p.MeshCount;
		float size = p.PatchSize;
		float scaling = p.MeshScaling;
		float cutoff = p.MeshCutoff;
		float radius = p.PatchCount * p.PatchSize / 2.0f;
		float taperWidth = radius * p.MeshTapering;
		System.Random random = new System.Random(this.cellX * 73856093 ^ this.cellZ * 19349663);
		return delegate
		{
			info.VertexCount = 0;
			info.IndexCount = 0;
			for (int i = 0; i < meshCount; i++)
			{
				Vector3 point = new Vector3((float)random.NextDouble() * size, 0.0f, (float)random.NextDouble() * size);
				int type = random.Next(vertices.Length);
				float scale = 1.0f + scaling * (float)(random.NextDouble() * 2.0 - 1.0);
				Vector3 fromAnchor = point + offset;
				float distance = (float)Math.Sqrt(fromAnchor.x * fromAnchor.x + fromAnchor.z * fromAnchor.z);
				scale *= Mathf.Clamp01((radius - distance) / taperWidth);
				if (scale < cutoff)
				{
					continue;
				}
				int first = info.VertexCount;
				foreach (Vector3 v in vertices[type])
				{
					info.Vertices[info.VertexCount++] = point + v * scale;
				}
				foreach (int t in triangles[type])
				{
					info.Triangles[info.IndexCount++] = first + t;
				}
			}
		};
	}

	private void Apply(GrassMeshInfo info)
	{
		if (this.filter.mesh == null)
		{
			this.filter.mesh = new Mesh();
		}
		this.filter.mesh.vertices = info.Vertices.Take(info.VertexCount).ToArray();
		this.filter.mesh.triangles = info.Triangles.Take(info.IndexCount).ToArray();
		this.meshRenderer.sharedMaterial = this.parent.Material;
		this.meshRenderer.receiveShadows = this.parent.ReceiveShadows;
		this.meshRenderer.castShadows = this.parent.CastShadows;
	}
}
