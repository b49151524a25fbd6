/*
 * Holds the game's static state: units and daily levels loaded from Resources, plus a Player whose
 * options and records come from the save file. load() fills all of it from the static constructor,
 * so the first touch of the class reads everything. LevelSuite rebuilds a month-by-month view from
 * the level names and those records on every read.
 */
using UnityEngine;
using System.IO;
using System.Linq;

public class data
{
	static public data script = new data();
	
	static public Player Player;
	static public unit[] Units;
	static public TextAsset[] AllLevels;//one a day, named "MM.DD"
	
	public const float halfPI = Mathf.PI / 2;
	public const float jumpFirst = 0.03f;
	public const int LevelPlus = 20;
	public const bool demo = false;
	public const int demoLen = 3;
	public const bool test = false;
	public const string review = "https://pinewood.example/spin-penguin/review";
	public const string appURL = "itms-apps://pinewood.example/spin-penguin";
	public const string apkURL = "https://pinewood.example/spin-penguin.apk";
	public const string web = "https://pinewood.example";
	
	static data()
	{
		load();
	}
	
	//what the game reads at start: the units, the days and the save
	static public void load()
	{
		Units = (unit[])Items.loadAllUnits(loadUnits("Units")).ToBuiltin(typeof(unit));
		AllLevels = loadUnits("Levels");
		Player = new Player();
		// Without a save file, load stops here and leaves the new Player as constructed.
		if(!File.Exists(Game.file)) return;
		foreach(string line in File.ReadAllLines(Game.file))
		{
			// A line is a key and space-separated values: "record x 120 3 0.5 2 40 10" stores name
			// x, score 120, combo 3, rate 0.5, star 2, length 40, sLen 10; other keys are skipped.
			string[] v = line.Split(' ');
			switch(v[0])
			{
			case "music": Player.option.music = bool.Parse(v[1]); break;
			case "gridSwitch": Player.option.gridSwitch = bool.Parse(v[1]); break;
			case "gridNum": Player.option.gridNum = int.Parse(v[1]); break;
			case "record":
				gameSaveData x = new gameSaveData();
				x.name = v[1];
				x.score = int.Parse(v[2]);
				x.combo = int.Parse(v[3]);
				x.rate = float.Parse(v[4]);
				x.star = int.Parse(v[5]);
				x.length = int.Parse(v[6]);
				x.sLen = int.Parse(v[7]);
				Player.scores.Push(x);
				break;
			}
		}
	}
	
	static public TextAsset[] loadUnits(string folder)
	{
		Object[] all = Resources.LoadAll(folder, typeof(TextAsset));
		TextAsset[] files = new TextAsset[all.Length];
		all.CopyTo(files, 0);
		return files;
	}
	
	//the months, made from AllLevels and the records each time they are read
	static public monthInfo[] LevelSuite
	{
		get
		{
			dayInfo[] days = new dayInfo[AllLevels.Length];
			for(int i=0; i<days.Length; i++)
			{
				dayInfo d = days[i] = new dayInfo();
				d.id = i;
				// Characters 3-4 of the name are the day and 0-1 the month below, so a name of
				// another shape throws.
				d.day = int.Parse(AllLevels[i].name.Substring(3,2));
				d.info = new gameSaveData();
				d.info.name = AllLevels[i].name;
				// If several records share a name, the last one in scores wins.
				foreach(gameSaveData x in Player.scores)
					if(x.name == d.info.name) d.info = x;
				// Day 0 is never locked; day i is locked while day i-1 has zero stars, and a day
				// with no record counts as zero because its info is a fresh gameSaveData.
				d.@lock = i > 0 && days[i-1].info.star == 0;
			}
			return days.GroupBy(d => int.Parse(d.info.name.Substring(0,2))).Select(g => {
				monthInfo m = new monthInfo();
				m.month = g.Key;
				m.days = g.ToArray();
				m.score = g.Sum(d => d.info.score);
				m.star = g.Sum(d => d.info.star);
				m.@lock = m.days[0].@lock;
				return m;
			}).ToArray();
		}
	}
	
	//all records go
	public void resetGame()
	{
		Player.scores = new UnityScript.Lang.Array();
	}
	
	public void AdMobShow(bool show, bool center)
	{
		AdMobBinding.showBanner(show, center);
	}
}
