// Spin Penguin played by typed commands, one a line (see Host in Scenes.cs); starts at the Menu scene.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Application.dataPath = Host.FindAssets();
		Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spinpenguin");
		// saves go in .spinpenguin under the user's home folder, made here when it doesn't exist
		// yet
		Directory.CreateDirectory(Application.persistentDataPath);
		var host = new Host();
		host.Start("Menu");
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null) host.Run(line);
		return 0;
	}
}
