/*
 * Reads course units from text files and keeps, for each unit group, the range of units that
 * belong to it. loadAllUnits must run first, since it rebuilds index. sort and clon work on single
 * pieces.
 */
using UnityEngine;
using System.Linq;
using UnityScript.Lang;

[System.Serializable]
public class unitIndex
{
	public int start;
	public int end;//one past the last
}

public class Items
{
	//LM.profabs: 0 coin, 1 helmet, 2 wing, 3 tree, 4 frog, 5 iceberg, 6 spring, 7 buffer, 8 platform, 9 hole
	public const int coinId = 0;
	
	static public unitIndex[] index = new unitIndex[0];//group M-1 holds the units "M.NN"
	
	static public Array loadAllUnits(TextAsset[] files)
	{
		Array units = new Array();
		int groups = 0;
		foreach(TextAsset file in files)
		{
			unit u = new unit();
			u.name = file.name;
			Array items = new Array();
			foreach(string line in file.text.Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string[] v = line.Split(' ');
				item p = new item();
				p.pos = int.Parse(v[0]);
				p.id = int.Parse(v[1]);
				p.rot = int.Parse(v[2]);
				p.high = float.Parse(v[3], System.Globalization.CultureInfo.InvariantCulture);
				// A unit's star total is its coin count.
				if(p.id == coinId) u.star++;
				items.Push(p);
			}
			u.items = (item[])items.ToBuiltin(typeof(item));
			units.Push(u);
			// The group number is the name's part before the first dot, so "2.05" belongs to group
			// 2.
			int m = int.Parse(u.name.Split('.')[0]);
			if(m > groups) groups = m;
		}
		
		index = new unitIndex[groups];
		for(int i=0; i<groups; i++) index[i] = new unitIndex();
		// For the files 1.01, 1.02, 2.01 this gives index[0] = 0..2 and index[1] = 2..3. A group
		// with no units keeps 0..0.
		for(int i=0; i<units.length; i++)
		{
			unitIndex g = index[int.Parse(((unit)units[i]).name.Split('.')[0]) - 1];
			// An end of 0 means no unit of this group has been seen yet, so this unit opens the
			// range.
			if(g.end == 0) g.start = i;
			g.end = i + 1;
		}
		return units;
	}
	
	static public Array sort(Array array)
	{
		item[] items = (item[])array.ToBuiltin(typeof(item));
		// OrderBy is stable, so pieces at the same pos keep their file order.
		return new Array(items.OrderBy(p => p.pos).ToArray());
	}
	
	static public item clon(item p)
	{
		item n = new item();
		n.pos = p.pos;
		n.id = p.id;
		n.rot = p.rot;
		n.high = p.high;
		return n;
	}
}
