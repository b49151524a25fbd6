/*
 * Plays the first clip in clips whose name matches, at a world point, and plays nothing while the
 * music option is off; other scripts reach it through the static script set on enable.
 */
using UnityEngine;

[System.Serializable]
public class Sounds : MonoBehaviour
{
	static public Sounds script;
	public AudioClip[] clips;
	
	public void OnEnable()
	{
		script = this;
	}
	
	public void play(string name, Vector3 pos)
	{
		if(!data.Player.option.music) return;
		foreach(AudioClip clip in clips)
		{
			if(clip.name == name)
			{
				AudioSource.PlayClipAtPoint(clip, pos);
				break;
			}
		}
	}
	
	public void play(string name, GameObject obj, Vector3 pos)
	{
		play(name, pos);
	}
}
