/*
 * Holds the player record reached through data.Player. It carries the options, the chosen day's
 * settings, the run counters, the current state, the jump limits, scene references and the saved
 * records. reset clears the counters for a new run. levelSet loads the chosen day's text into
 * level and may raise its length from a saved record.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Player
{
	public optionInfo option = new optionInfo();
	public levelInfo level = new levelInfo();
	public gameInfo game = new gameInfo();
	public stateInfo state = new stateInfo();
	public jumpInfo jump = new jumpInfo();
	
	public Transform transform;
	public Camera camera;
	public Transform viewPoint;
	public GameObject finishRoot;
	public Transform scorePos;
	public Array scores = new Array();//gameSaveData
	
	//a new run
	static public void reset()
	{
		Player p = data.Player;
		p.game.speed = 3;
		p.game.score = 0;
		p.game.rate = 0;
		p.game.combo = 0;
		p.game.maxCombo = 0;
		p.game.star = 0;
		p.state.item = null;
		p.option.gameOver = false;
		p.option.finish = false;
		// Each run starts with every jump available.
		p.jump.times = p.jump.max;
	}
	
	//the chosen day's settings (in the editor's Play level.id is a unit: the first day's settings)
	static public void levelSet()
	{
		levelInfo level = data.Player.level;
		TextAsset day = data.AllLevels[EditorC.on ? 0 : level.id];
		// Each line is a key and a value. Unknown keys are skipped, and keys the file lacks keep
		// the values left from earlier.
		foreach(string line in day.text.Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] v = line.Split(' ');
			switch(v[0])
			{
			case "step": level.step = int.Parse(v[1]); break;
			case "difficult": level.difficult = float.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture); break;
			case "length": level.sLen = int.Parse(v[1]); break;
			case "speed": level.speed = float.Parse(v[1], System.Globalization.CultureInfo.InvariantCulture); break;
			}
		}
		level.length = level.sLen;
		foreach(gameSaveData x in data.Player.scores)
		{
			if(x.name == day.name)
			{
				// Only the first record with the day's name counts. A record of length 40 with 3
				// stars gives 40 + data.LevelPlus, while with 2 stars it gives 40.
				level.length = x.star > 2 ? x.length + data.LevelPlus : x.length;
				break;
			}
		}
		// The day's score total starts again from zero.
		level.scoreSum = 0;
	}
}

[System.Serializable]
public class optionInfo
{
	public bool editor;
	public bool gridSwitch;
	public int gridNum;//ice texture
	public bool pause;
	public bool gameOver;
	public bool music = true;
	public bool onTheWay;
	public bool finish;
}

[System.Serializable]
public class levelInfo
{
	public int id;
	public int step;//unit group, Items.index
	public float difficult;//0 to 1
	public int length;
	public float speed;
	public int scoreSum;
	public int lapLen;
	public int sLen;//the day file's length
}

[System.Serializable]
public class gameInfo
{
	public float speed;
	public int combo;
	public int maxCombo;
	public int score;
	public float rate;
	public int star;
	public float dethPow = 12;//landing speed that breaks the egg
}

[System.Serializable]
public class stateInfo
{
	public float speed;
	public string at;
	public string item;
}

[System.Serializable]
public class jumpInfo
{
	public float pow = 1;
	public int times = 2;
	public int max = 2;
	public float time = 0.3f;
}
