using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// In-process: each test turns grass on, and sets its GrassSpawn disabled before it runs frames, so
// that Start's integrity watch never runs.
public class GrassTests : IDisposable
{
	private GrassSpawn spawn;

	public GrassTests()
	{
		MainCamera.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		Mesh blade = new Mesh();
		blade.vertices = new Vector3[] { new Vector3(-0.05f, 0.0f, 0.0f), new Vector3(0.05f, 0.0f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f) };
		blade.triangles = new int[] { 0, 1, 2 };
		this.spawn = new GameObject("Grass").AddComponent<GrassSpawn>();
		this.spawn.Types = new GrassMesh[] { new GrassMesh { Mesh = blade } };
	}

	public void Dispose()
	{
		this.spawn.Remove();
		UnityEngine.Object.Destroy(this.spawn.gameObject);
		UnityEngine.Object.Destroy(MainCamera.mainCamera.gameObject);
	}

	private static GrassPatch[] Patches()
	{
		return UnityEngine.Object.FindObjectsOfType<GrassPatch>();
	}

	// The patches cover the 10 × 10 cells around the camera's cell.
	private static void AssertGrid(int x, int z)
	{
		// Dividing by the 30-unit cell width turns patch corners into cell indices; rounding
		// absorbs float error.
		var cells = GrassTests.Patches().Select(p => (Mathf.RoundToInt(p.transform.position.x / 30), Mathf.RoundToInt(p.transform.position.z / 30)));
		// The grid runs from five cells before the camera's cell to four after, matching first =
		// cell - count / 2.
		Assert.Equal(from i in Enumerable.Range(x - 5, 10) from k in Enumerable.Range(z - 5, 10) select (i, k), cells.OrderBy(c => c));
	}

	// Each patch's grass lies inside its cell and tapers off within the grass area's radius of 150
	// around the camera.
	private static void AssertGrass(IEnumerable<GrassPatch> patches)
	{
		Vector3 camera = MainCamera.mainCamera.transform.position;
		foreach (GrassPatch patch in patches)
		{
			foreach (Vector3 v in patch.GetComponent<MeshFilter>().mesh.vertices)
			{
				// The 0.1 slack allows for a blade's 0.05 half-width reaching past the cell edge.
				Assert.InRange(v.x, -0.1f, 30.1f);
				Assert.InRange(v.z, -0.1f, 30.1f);
				Vector3 d = patch.transform.position + v - camera;
				Assert.True(d.x * d.x + d.z * d.z < 150.1f * 150.1f);
			}
		}
	}

	[Fact]
	public void GrassOnCoversTheCellsAroundTheCameraAndOffFreesThem()
	{
		MainCamera.mainCamera.transform.position = new Vector3(200.0f, 0.0f, -40.0f);
		GrassSpawn.SetEnabled(true);
		// 200 / 30 floors to 6, and -40 / 30 floors to -2.
		GrassTests.AssertGrid(6, -2);
		GrassTests.AssertGrass(GrassTests.Patches());
		Assert.True(GrassTests.Patches().Sum(p => p.GetComponent<MeshFilter>().mesh.vertices.Length) > 100000);
		GrassSpawn.SetEnabled(false);
		Assert.Empty(GrassTests.Patches());
	}

	[Fact]
	public void FramesMoveOneColumnAfterTheCamera()
	{
		GrassSpawn.SetEnabled(true);
		this.spawn.enabled = false;
		GrassPatch[] patches = GrassTests.Patches();
		float[] before = patches.Select(p => p.transform.position.x).ToArray();
		MainCamera.mainCamera.transform.position = new Vector3(30.0f, 0.0f, 0.0f);
		// 0.9 s in all, before OnEnable's refresh at 1 s.
		for (int i = 0; i < 900; i++)
		{
			PlayerLoop.Run(0.001f);
			System.Threading.Thread.Sleep(1);
		}
		GrassTests.AssertGrid(1, 0);
		GrassPatch[] moved = patches.Where((p, i) => p.transform.position.x != before[i]).ToArray();
		Assert.Equal(10, moved.Length);
		// The camera moves from cell 0 to 1, so the grid's first column moves from -5 to -4. The
		// ten patches of old column -5 wrap to cell 5, at 5 × 30 = 150.
		Assert.All(moved, p => Assert.Equal(150.0f, p.transform.position.x));
		GrassTests.AssertGrass(moved);
	}

	[Fact]
	public void OnEnableRefreshesAfterOneSecond()
	{
		GrassSpawn.SetEnabled(true);
		this.spawn.Remove();
		this.spawn.enabled = false;
		// 0.9 s has not yet reached the one-second refresh, and 0.9 + 0.2 passes it.
		PlayerLoop.Run(0.9f);
		Assert.Empty(GrassTests.Patches());
		PlayerLoop.Run(0.2f);
		Assert.Equal(100, GrassTests.Patches().Length);
	}

	[Fact]
	public void TooDenseLogsTheErrorAndSpawnsNoGrass()
	{
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		this.spawn.MeshDensity = 30.0f;
		GrassSpawn.SetEnabled(true);
		Assert.Contains("Grass density too high for the selected patch size!", errors.ToString());
		Assert.Equal(100, GrassTests.Patches().Length);
		// Apply never ran, so no patch got a mesh.
		Assert.All(GrassTests.Patches(), p => Assert.Null(p.GetComponent<MeshFilter>().mesh));
	}
}
