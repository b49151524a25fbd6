/*
 * Writes text to a file, creating its folders first, or deletes one.
 */
using UnityEngine;
using System.IO;

public class IOS
{
	static public void save(string text, string path)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
	}
	
	static public void del(string path)
	{
		File.Delete(path);
	}
}
