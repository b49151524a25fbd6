/*
 * Builds one text of the music, grid and ice-texture settings followed by one "record" line per
 * saved score, each value space-separated, and passes it with the file path to IOS.save.
 */
using UnityEngine;

public class Game
{
	static public string file { get { return Application.persistentDataPath + "/save.txt"; } }
	
	//music, grid, ice texture and every record, one a line
	static public void save()
	{
		optionInfo o = data.Player.option;
		string text = "music " + o.music + "\ngridSwitch " + o.gridSwitch + "\ngridNum " + o.gridNum + "\n";
		foreach(gameSaveData x in data.Player.scores)
			text += "record " + x.name + " " + x.score + " " + x.combo + " " + x.rate + " " + x.star + " " + x.length + " " + x.sLen + "\n";
		IOS.save(text, file);
	}
}
