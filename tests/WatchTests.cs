using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The watch ends the process, so these run a child process: the start, or this assembly's Main.
public class WatchTests
{
	// The hotkey's child begins behind the watch: its GrassSpawn is disabled, so Start never runs.
	internal static void Main(string[] args)
	{
		Network.Net.cl.Connect();
		GrassSpawn spawn = new GameObject("Grass").AddComponent<GrassSpawn>();
		spawn.enabled = false;
		Input.Hold(KeyCode.Z);
		if (args.Length > 0)
		{
			Input.Press(KeyCode.RightShift);
		}
		spawn.SendMessage("Update");
	}

	// Runs the child while copies of sleep run under the given process names; returns what it printed.
	private static string Run(string dll, string arguments, string running)
	{
		string folder = Directory.CreateTempSubdirectory().FullName;
		Process[] processes = running.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(name =>
		{
			File.Copy("/bin/sleep", Path.Combine(folder, name));
			return Process.Start(Path.Combine(folder, name), "60");
		}).ToArray();
		try
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet", dll + " " + arguments);
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			Process child = Process.Start(info);
			string output = child.StandardOutput.ReadToEnd();
			child.WaitForExit();
			Assert.Equal(0, child.ExitCode);
			return output;
		}
		finally
		{
			foreach (Process process in processes)
			{
				process.Kill();
			}
			Directory.Delete(folder, true);
		}
	}

	private static void AssertSent(bool sent, string output)
	{
		Assert.Equal(sent, output.Contains("to server: dayteban cheat"));
		Assert.Equal(sent, output.Contains("disconnected: ЗА РАЗБАНОМ ПИСАТЬ В ДС ИЛИ ТГ EXAMPLE SERVER"));
	}

	[Theory]
	[InlineData("", false)]
	[InlineData("FenriNix", true)]
	[InlineData("FenriNix x64dbg", false)]
	[InlineData("FenriNix holiday", true)]
	public void StartEndsAtTheWatchsFirstPass(string running, bool sent)
	{
		string output = WatchTests.Run("Example.dll", "", running);
		Assert.StartsWith("grass: 100 patches of 1800 meshes", output);
		WatchTests.AssertSent(sent, output);
	}

	[Theory]
	[InlineData("press", true)]
	[InlineData("", false)]
	public void RightShiftWithZHeldChecksTheClient(string press, bool sent)
	{
		WatchTests.AssertSent(sent, WatchTests.Run("Tests.dll", press, "FenriNix"));
	}
}
