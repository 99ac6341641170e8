/*
 * Spawns grass in a square grid of patches that follow the main camera, and also checks the game's
 * integrity on a timer. Instances are held in a static list while enabled, so SetEnabled,
 * RefreshAll and RemoveAll act on every active spawner at once. InitPatches builds the grid and
 * two shared mesh buffers, then starts UpdateCoroutine, which visits one patch per frame and
 * respawns those whose Shift call returns true. Start hashes a fixed list of managed libraries,
 * then runs Watching every ten seconds to compare running processes and loaded assemblies against
 * it, exiting the game on a mismatch.
 */
using System;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class GrassSpawn : MonoBehaviour, INeedsToStartDisabled, IClientComponent
{
	private Dictionary<string, string> assemblyHashes = new Dictionary<string, string>();

	
	private static bool GrassEnabled = false;
	
	public static List<GrassSpawn> Instances = new List<GrassSpawn>();
	
	public Material Material;
	
	public bool ReceiveShadows = true;
	
	public bool CastShadows = false;
	
	public GrassMesh[] Types;
	
	public int PatchCount = 10;
	
	public int PatchSize = 30;
	
	public float MeshDensity = 2.0f;
	
	public float MeshScaling = 0.5f;
	
	public float MeshCutoff = 0.2f;
	
	public float MeshTapering = 0.2f;
	
	internal Transform Anchor;
	
	internal GrassMeshInfo MainMeshInfo;
	
	internal GrassMeshInfo ThreadMeshInfo;
	
	private GrassPatch[] patches;

	/// <summary>
	/// Removing before refreshing makes the new flag take effect. With the flag off, InitPatches
	/// leaves patches null, so the refresh spawns nothing. With it on, the grid is rebuilt from
	/// scratch.
	/// </summary>
	public static void SetEnabled(bool b)
	{
		GrassEnabled = b;
		GrassSpawn.RemoveAll();
		GrassSpawn.RefreshAll();
	}
	
	public static void RefreshAll(bool force = false)
	{
		foreach (GrassSpawn i in GrassSpawn.Instances)
		{
			i.Refresh(force);
		}
	}
	
	public static void RemoveAll(bool force = false)
	{
		foreach (GrassSpawn i in GrassSpawn.Instances)
		{
			i.Remove(force);
		}
	}
	
	public void Remove(bool force = false)
	{
		this.FreePatches();
	}
	
	public void Refresh(bool force = false)
	{
		this.Anchor = MainCamera.mainCamera.transform;
		if (!this.Anchor)
		{
			return;
		}
		this.InitPatches();
		if (this.patches == null)
		{
			return;
		}
		foreach (GrassPatch patch in this.patches)
		{
			// Shift is called before force is tested, so every patch is shifted even on a forced
			// refresh. Force then makes every patch spawn, not only the ones that moved.
			if (patch.Shift() || force)
			{
				patch.Spawn();
			}
		}
	}
	
	[ContextMenu("Refresh All")]
	private void RefreshAll_ContextMenu()
	{
		GrassSpawn.RemoveAll();
		GrassSpawn.RefreshAll();
	}
	
	[ContextMenu("Refresh")]
	private void Refresh_ContextMenu()
	{
		this.Remove();
		this.Refresh();
	}
	
	public int MeshCount { get; private set; }

	public int VertexCount { get; private set; }

	public int TriangleCount { get; private set; }

	protected void OnEnable()
	{
		GrassSpawn.Instances.Add(this);
		if (!Bootstrap.isPresent)
		{
			// Invoke looks the method up by its name string, so renaming Refresh_ContextMenu
			// silently stops this delayed first refresh.
			base.Invoke("Refresh_ContextMenu", 1.0f);
		}
	}
	
	protected void OnDisable()
	{
		// Patches are not freed here. The spawner just leaves the list, so later RefreshAll and
		// RemoveAll calls skip it.
		GrassSpawn.Instances.Remove(this);
	}
	
	/// <summary>
	/// Returns early if patches already exist, so settings changes only apply after FreePatches,
	/// through Remove or SetEnabled.
	/// </summary>
	private void InitPatches()
	{
		if (this.patches != null)
		{
			return;
		}
		if (!GrassEnabled)
		{
		
			return;
		}
		// Stopping by name only matches a coroutine started by name, which is why StartCoroutine
		// below also uses the string.
		base.StopCoroutine("UpdateCoroutine");
		this.patches = new GrassPatch[this.PatchCount * this.PatchCount];
		for (int j = 0; j < this.PatchCount; j++)
		{
			for (int k = 0; k < this.PatchCount; k++)
			{
				// Patches are stored row by row. With PatchCount 10, j = 2 and k = 3 go to index
				// 23.
				this.patches[j * this.PatchCount + k] = GrassPatch.Create(this, j, k);
			}
		}
		// With the defaults, 2.0 × 30 × 30 gives 1800 meshes per patch.
		this.MeshCount = Mathf.RoundToInt(this.MeshDensity * this.PatchSize * this.PatchSize);
		this.VertexCount = 0;
		this.TriangleCount = 0;
		foreach (GrassMesh i in this.Types)
		{
			// Each patch buffer is sized for the largest mesh type, so it can hold any mix of
			// types.
			this.VertexCount = Mathf.Max(this.VertexCount, i.Vertices);
			this.TriangleCount = Mathf.Max(this.TriangleCount, i.Triangles);
		}
		this.VertexCount *= this.MeshCount;
		this.TriangleCount *= this.MeshCount;
		// With 1800 meshes, a largest type of 36 vertices gives 64800 and passes, while 37 gives
		// 66600 and stops here. In that case patches stays allocated without mesh buffers or the
		// update coroutine, and later calls return at the first check until FreePatches clears it.
		if (this.VertexCount >= 65000)
		{
			Debug.LogError("Grass density too high for the selected patch size!");
			return;
		}
		if (GrassEnabled)
		{
			Debug.LogError("GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG ");
			Debug.LogError("GGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG \tGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGGG");
		}
		// Both buffers get the same worst-case size computed above.
		this.MainMeshInfo = new GrassMeshInfo(this.VertexCount, this.TriangleCount);
		this.ThreadMeshInfo = new GrassMeshInfo(this.VertexCount, this.TriangleCount);
		base.StartCoroutine("UpdateCoroutine");
	}
	
	private void FreePatches()
	{
		if (this.patches == null)
		{
			return;
		}
		base.StopCoroutine("UpdateCoroutine");
		foreach (GrassPatch patch in this.patches)
		{
			// Each patch is destroyed with zero delay, and patches is then cleared so that
			// InitPatches can rebuild the grid.
			GameManager.Destroy(patch, 0.0f);
		}
		this.patches = null;
	}
	
	private IEnumerator UpdateCoroutine()
	{
		// At most one patch is handled per frame, or one per SpawnAsync run when it moved. With
		// 100 patches, a full sweep takes at least 101 frames.
		yield return CoroutineEx.waitForEndOfFrame;
		while (this.patches != null)
		{
			for (int i = 0; i < this.patches.Length; i++)
			{
				GrassPatch patch = this.patches[i];
				if (patch.Shift())
				{
					yield return this.StartCoroutine(patch.SpawnAsync());
				}
				else
				{
					yield return CoroutineEx.waitForEndOfFrame;
				}

				// The array may be freed while this coroutine waits at a yield, so it is checked
				// again before the next index.
				if (this.patches == null)
				{
					break;
				}
			}
			yield return CoroutineEx.waitForEndOfFrame;
		}
	}

	/// <summary>
	/// Returns the MD5 digest as 32 lowercase hex characters, the same form that is stored in Start
	/// and compared in Watching.
	/// </summary>
	private string Hash(byte[] bytes)
	{
		using (MD5 md5 = MD5.Create())
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (var bt in md5.ComputeHash(bytes))
			{
				stringBuilder.Append(bt.ToString("x2"));
			}

			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// When connected, it sends a console command to the server and then disconnects with a
	/// message. The process exits either way.
	/// </summary>
	private void CheatDetected(string name)
	{
		if (Network.Net.cl.IsConnected())
		{
			ConsoleNetwork.ClientRunOnServer("dayteban cheat");
			Network.Net.cl.Disconnect("ЗА РАЗБАНОМ ПИСАТЬ В ДС ИЛИ ТГ EXAMPLE SERVER", true);
		}
		System.Environment.Exit(0);
	}

	private void Start()
	{
		foreach (string assemblyName in new string[]
	{
		"Assembly-CSharp.dll",
		"Assembly-CSharp-firstpass.dll",
		"Assembly-UnityScript-firstpass.dll",
		"Behave.Unity.Assets.dll",
		"Behave.Unity.Runtime.dll",
		"ConvexHull.dll",
		"EasyAntiCheat.Client.dll",
		"EasyAntiCheat.Server.dll",
		"Facepunch.Console.dll",
		"Facepunch.GoogleSheets.dll",
		"Facepunch.Input.dll",
		"Facepunch.Network.dll",
		"Facepunch.Raknet.dll",
		"Facepunch.Rcon.dll",
		"Facepunch.SQLite.dll",
		"Facepunch.System.dll",
		"Facepunch.UnityEngine.dll",
		"I18N.CJK.dll",
		"I18N.dll",
		"I18N.MidEast.dll",
		"I18N.Other.dll",
		"I18N.Rare.dll",
		"I18N.West.dll",
		"Ionic.Zip.Reduced.dll",
		"GlitchAC.dll",
		"LZ4n.dll",
		"Mono.Data.Tds.dll",
		"Mono.Posix.dll",
		"Mono.Security.dll",
		"mscorlib.dll",
		"Newtonsoft.Json.dll",
		"protobuf-net.dll",
		"Rust.Data.dll",
		"Rust.UI.dll",
		"Rust.Xp.dll",
		"RustBuild.dll",
		"System.Configuration.dll",
		"System.Core.dll",
		"System.Data.dll",
		"System.Drawing.dll",
		"System.dll",
		"System.EnterpriseServices.dll",
		"System.Runtime.Serialization.dll",
		"System.Security.dll",
		"System.Transactions.dll",
		"System.Xml.dll",
		"System.Xml.Linq.dll",
		"UnityEngine.dll",
		"UnityEngine.Networking.dll",
		"UnityEngine.UI.dll",
		"websocket-sharp.dll"
	})
		{
			// Paths are built under the Managed folder inside Application.dataPath, and file names
			// act as keys so Watching can look them up with Path.GetFileName.
			var path = Application.dataPath + "\\Managed\\" + assemblyName;
			if (File.Exists(path))
			{
				// Add throws on a duplicate key, so the names in the list must stay unique. A file
				// missing at this point is not recorded, and if it is loaded later it triggers
				// CheatDetected.
				assemblyHashes.Add(assemblyName, Hash(File.ReadAllBytes(path)));
			}

		}
		// StartCoroutine runs Watching at once up to its first yield, so the first scan happens
		// inside Start.
		base.StartCoroutine(Watching());
	}


	internal IEnumerator Watching()
	{
		// This process must be running on every pass, or the game exits at the check after the
		// loop.
		string launcherProcessName = "FenriNix";
		while (true)
		{
			bool processFound = false;
			var cheatProcess = new string[]
			{
				"dnspy",
				"ollydbg",
				"x64dbg",
				"cheatengine",
				"ida",
				"de4dot",
				"processhacker",
				"fiddler",
				"wireshark",
				"debug",
				"visual",
				"macro",
				"microsoft.servicehub.controller",
				"devenv"
			};
			foreach (var process in System.Diagnostics.Process.GetProcesses())
			{
				// Reading a name can throw for some processes. Such a process is skipped, and it
				// cannot count as the required one.
				try
				{
					var processName = process.ProcessName.ToLower();

					// The launcher is matched by exact name, ignoring case. The continue keeps it
					// out of the cheat check below.
					if (processName.Equals(launcherProcessName.ToLower()))
					{
						processFound = true;
						continue;
					}

					// Names are matched whole, so a process whose name merely contains an entry
					// such as "ida" or "visual" does not end the game.
					if (cheatProcess.Any(p => processName.Equals(p.ToLower()))){
						System.Environment.Exit(0);
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					// Each Process object from GetProcesses is disposed, whether it matched or
					// not.
					process.Dispose();
				}
			}

			if (!processFound)
			{
				System.Environment.Exit(0);
			}

			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// A location that starts with "data-" goes to CheatDetected by its short assembly name, with
				// no hash check.
				if (assembly.Location.StartsWith("data-"))
				{
					// CheatDetected exits the process, so no later assembly is checked in this
					// pass.
					CheatDetected(assembly.FullName.Split(',')[0]);

				}

				else if (File.Exists(assembly.Location))
				{
					var name = Path.GetFileName(assembly.Location);
					if (assemblyHashes.ContainsKey(name))
					{
						// Listed files are read and hashed again on every pass, once every ten
						// seconds each.
						var hash = Hash(File.ReadAllBytes(assembly.Location));
						if (assemblyHashes[name] != hash)
						{
							CheatDetected(assembly.Location);
						}
					}

					else
					{
						// Any loaded assembly whose file name was not hashed in Start also goes to
						// CheatDetected. Every library the game loads from disk must therefore be in Start's
						// list and exist when Start runs.
						CheatDetected(assembly.Location);
					}
				}
				else
				{
					// An assembly loaded from bytes has an empty Location, which fails File.Exists
					// and reaches CheatDetected.
					CheatDetected(assembly.Location);
				}
				
			}
			// The interval is scaled game time, so it follows Time.timeScale.
			yield return new WaitForSeconds(10);
		}
	}


	void Update()
    {
		// Fires on the frame Right Shift goes down while Z is already held.
		if (Input.GetKeyDown(KeyCode.RightShift) && Input.GetKey(KeyCode.Z))
        {
			Checker.Check();

		}
    }
}
