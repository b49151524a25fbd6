using UnityEngine;

public class Acc
{
	static public float fixAngle;
	static public float nowAngle;
	static float offset;
	
	//the device's gravity angle in [0, 2PI): 0 is down, as PlayerC's shadowRad
	static float deviceAngle()
	{
		Vector3 a = Input.acceleration;
		return Mathf.Atan2(a.x, 0 - a.y);//0 - y: a still (0,0,0) reads 0, not PI
	}
	
	static public float getToward()
	{
		nowAngle = Mathf.Repeat(deviceAngle() + offset, Mathf.PI*2);
		return nowAngle;
	}
	
	//from now on gravity points at pos
	static public void fixNowAcc(Vector3 pos)
	{
		nowAngle = Mathf.Repeat(Mathf.PI - Mathf.Atan2(pos.x, pos.y), Mathf.PI*2);
		offset = nowAngle - deviceAngle();
	}
}
