using System;
using UnityEngine;

public static class Program
{
	// Does the host's part: builds the scene as the game would, turns grass on, then runs frames.
	public static void Main()
	{
		MainCamera.mainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		Network.Net.cl.Connect();
		Mesh blade = new Mesh();
		blade.vertices = new Vector3[] { new Vector3(-0.05f, 0.0f, 0.0f), new Vector3(0.05f, 0.0f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f) };
		blade.triangles = new int[] { 0, 1, 2 };
		GrassSpawn grass = new GameObject("Grass").AddComponent<GrassSpawn>();
		grass.Material = new Material();
		grass.Types = new GrassMesh[] { new GrassMesh { Mesh = blade } };
		GrassSpawn.SetEnabled(true);
		Console.WriteLine("grass: " + UnityEngine.Object.FindObjectsOfType<GrassPatch>().Length + " patches of " + grass.MeshCount + " meshes, at most " + grass.VertexCount + " vertices a patch");
		while (true)
		{
			PlayerLoop.Run(1.0f / 60.0f);
		}
	}
}
