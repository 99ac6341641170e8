// Stand-ins for the game's own classes that its scripts meet: the game is the host program, and
// these hold only what the scripts use of it.
using UnityEngine;

public interface INeedsToStartDisabled
{
}

public interface IClientComponent
{
}

public static class MainCamera
{
	// The camera the game renders with.
	public static Camera mainCamera;
}

public static class Bootstrap
{
	// True when the game started through its bootstrap; false, as in the editor, by default.
	public static bool isPresent;
}

public static class GameManager
{
	public static void Destroy(Component component, float delay)
	{
		Object.Destroy(component.gameObject, delay);
	}
}

public static class CoroutineEx
{
	public static readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
}
