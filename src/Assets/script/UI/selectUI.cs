using UnityEngine;

[System.Serializable]
public class selectUI
{
	public Transform UI;
	public int pos;//0=center ,1=right, 2=back, 3=left
}
