using UnityEngine;

public class RECT
{
	//a rect in fractions of the screen, in pixels
	static public Rect ini(Rect r)
	{
		return new Rect(r.x*Screen.width, r.y*Screen.height, r.width*Screen.width, r.height*Screen.height);
	}
}
