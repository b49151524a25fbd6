/// <summary>
/// Scrolls the _MainTex offset of UV's materials by move units per second while enabled. OnEnable
/// picks singleLayer for a one-material renderer or multiLayer otherwise, and also starts
/// resetMovement; all three coroutines share movement and stop once OnDisable clears UVOn.
/// </summary>
[System.Serializable]
public class UV_anima : UnityEngine.MonoBehaviour
{
 public UnityEngine.GameObject UV;

 /// <summary>
 /// In multiLayer, any negative value scrolls every material, 0 or above scrolls only that index,
 /// and an index past the last material destroys this component.
 /// </summary>
 public int layer = -1;


 public UnityEngine.Vector2 move = new UnityEngine.Vector2(1,1);

 private UnityEngine.Vector2 movement;

 

 private  bool UVOn;
 public virtual void OnDisable()
{
    UVOn = false;

}

 public virtual void OnEnable()
{
    UVOn = true;

    movement = new UnityEngine.Vector2(0,0);


    if(UV == null)
	{
		// With no UV set, the script animates its own object.
		UV = this.gameObject;
	
	}

    if (this.UV.renderer.materials.Length > 1)
    {
        this.StartCoroutine_Auto(this.multiLayer());
    }
    else
    {
        this.StartCoroutine_Auto(this.singleLayer());

     }
    
  this.StartCoroutine_Auto(this.resetMovement());
}

 public virtual  System.Collections.IEnumerator multiLayer()
{
  int materialCount = this.UV.renderer.materials.Length;

  if (this.layer >= materialCount)
  {
     UnityEngine.Object.Destroy(this);
  }
  else if (this.layer >= 0)
  {
     while (this.UVOn)
     {
        this.movement = (this.movement + (this.move * UnityEngine.Time.deltaTime));

        this.UV.renderer.materials[layer].SetTextureOffset("_MainTex",movement);

        yield return new UnityEngine.WaitForEndOfFrame();
     }
  }
  else
  {
     while (this.UVOn)
     {
        this.movement = (this.movement + (this.move * UnityEngine.Time.deltaTime));

        int i = 0;
        UnityEngine.Material[] materials = this.UV.renderer.materials;
        int count=(materials.Length);

        while (i < count)
        {
           materials[i].SetTextureOffset("_MainTex",movement);
           i++;
        }

        yield return new UnityEngine.WaitForEndOfFrame();
     }
  }
}



 public virtual  System.Collections.IEnumerator singleLayer()
{
  while (this.UVOn)
    {
        this.movement = (this.movement + (this.move * UnityEngine.Time.deltaTime));

        this.UV.renderer.material.SetTextureOffset("_MainTex",movement);
  
     yield return new UnityEngine.WaitForEndOfFrame();

    }
}


 
 
 public virtual  System.Collections.IEnumerator resetMovement()
{
    float howFar = 100;

    while (this.UVOn)
    {
		// Shifting by whole 100s leaves a repeating texture looking the same while keeping the
		// offset from growing without bound; it is checked every 3 seconds.
		if (movement.x > howFar)
		{
			movement.x = movement.x - howFar;
		}
		else
		if (movement.x <  -howFar)
		{
		 movement.x = movement.x + howFar;
		}

		if (movement.y > howFar)
		{
			movement.y = movement.y - howFar;
		}
		else
		if (movement.y <  -howFar)
		{
		 movement.y = movement.y + howFar;
		}

    yield return new UnityEngine.WaitForSeconds(3);

    }
}

 
 
}
