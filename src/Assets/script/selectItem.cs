/// <summary>
/// Serializable pairing of a game object with an array of materials.
/// </summary>
[System.Serializable]
public class selectItem
{
 public UnityEngine.GameObject obj;
 public UnityEngine.Material[] mat;
 
 }
