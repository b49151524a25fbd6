// Starts the game as the example does, in a folder of its own, and plays it with the example's typed commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	protected Host host = new Host();
	/// <summary>
	/// A new folder per test, so tests that rewrite level and unit files never touch the assets or
	/// each other.
	/// </summary>
	protected string dir = Path.Combine(Path.GetTempPath(), "spinpenguin-" + Guid.NewGuid().ToString("N"));
	StringWriter output = new StringWriter();
	TextWriter console = Console.Out;

	// a fresh start of the program: its assets copied, no save unless a test writes one first
	protected Play()
	{
		foreach (string f in Directory.GetFiles(Path.Combine(Host.FindAssets(), "Resources"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(dir, "Resources", Path.GetRelativePath(Path.Combine(Host.FindAssets(), "Resources"), f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Application.dataPath = dir;
		Application.persistentDataPath = Path.Combine(dir, "save");
		// Statics outlive a test in the same process, so each one starts from the program's start
		// values.
		Menu.nowMonth = Menu.nowDay = -1;
		Menu.keepMonthRootX = Menu.keepDayRootX = 0;
		EditorC.on = false;
		typeof(Acc).GetField("offset", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0f);
		Console.SetOut(output);
		host.Out = output;
	}

	protected void Start(string save = null)
	{
		// The save is written before data.load so the load reads it.
		if (save != null) IOS.save(save, Game.file);
		data.load();
		host.Start("Menu");
	}

	// runs the commands; what the game and the host printed meanwhile
	protected string Do(params string[] commands)
	{
		// Cleared first, so only this call's output is returned.
		output.GetStringBuilder().Clear();
		foreach (string c in commands) host.Run(c);
		return output.ToString();
	}

	// from the Menu into the Game scene on the first open day of month 1 (or the Editor's Game)
	protected string OpenDay(int n = 1) => Do("tap Game", "tap Game", "tap Level", "wait 1", "tap Day " + n, "tap Day " + n);
	protected string OpenEditor() => Do("tap Option", "tap Option", "tap Editor", "tap Editor");

	protected static Player P => data.Player;

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(dir, true);
	}
}
