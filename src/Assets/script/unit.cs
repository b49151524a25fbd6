/*
 * Plain serializable records: a unit with its coin count and placed items, one saved result per
 * level, and the month and day entries that data.LevelSuite builds from them.
 */
using UnityEngine;

[System.Serializable]
public class unit
{
	public string name;
	public item[] items;
	public int star;//how many coins
}

[System.Serializable]
public class item
{
	public int pos;
	public int id = -1;//below 0: a marker that LM.createItem skips
	public int rot;
	public float high;
}

[System.Serializable]
public class gameSaveData
{
	public string name;
	public int score;
	public int combo;
	public float rate;
	public int star;
	public int length;
	public int sLen;
}

[System.Serializable]
public class monthInfo
{
	public int month;
	public dayInfo[] days;
	public int score;
	public int star;
	public bool @lock;
}

[System.Serializable]
public class dayInfo
{
	public int day;
	public int id;//index in data.AllLevels
	public gameSaveData info;
	/// <summary>
	/// Set when the previous level has no stars.
	/// </summary>
	public bool @lock;
}
