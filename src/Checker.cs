using UnityEngine;

public static class Checker
{
	/// <summary>
	/// Checks the client now rather than at the watch's next pass: Watching runs a whole pass of
	/// each GrassSpawn's checks before its first yield.
	/// </summary>
	public static void Check()
	{
		foreach (GrassSpawn spawn in Object.FindObjectsOfType<GrassSpawn>())
		{
			spawn.Watching().MoveNext();
		}
	}
}
