/// <summary>
/// Shows a floating combo counter. Each show call adds one to data.Player.game.combo and, from 10
/// up, places and tints the counter, plays sounds at new multiples of 10 and 50, then waits the
/// start clip's length and calls hide to fade it. activeTime is a token: show and hide each stamp
/// it, and an older coroutine that sees a newer stamp stops.
/// </summary>
[System.Serializable]
public class Combo : UnityEngine.MonoBehaviour
{
 [System.NonSerialized]
 public static  Combo script;
 
 public UnityEngine.GameObject combo;
 public UnityEngine.TextMesh comboNowT;


 public UnityEngine.GameObject root;
 public UnityEngine.SkinnedMeshRenderer comboM;

 public UnityEngine.Transform R;



 public UnityEngine.GameObject bubble;
 public UnityEngine.TextMesh bubbleT;
 


 private UnityEngine.Color setColor = new UnityEngine.Color(1,1,1,1);
 
 private double activeTime;
 
 private  float hideTime;

private int keepCombo10;

private int keepCombo50;


 public virtual void OnEnable()
{


script = ((Combo)( this.GetComponent("Combo") ));
   
   hideTime = root.animation["start"].length;
  

}




 public virtual  System.Collections.IEnumerator show(UnityEngine.Vector3 pos, float rot)
{
		data.Player.game.combo++;
		
		if (data.Player.game.combo <= 9)
		{
		}
		else
		{
			
			this.activeTime = UnityEngine.Time.time;
            double keepTime=this.activeTime;

			if (data.Player.game.maxCombo < data.Player.game.combo)
			{
				// White marks a new best; a repeat below the best is tinted pale yellow.
				this.setColor  = new UnityEngine.Color(1,1,1,1);
				data.Player.game.maxCombo = data.Player.game.combo;
			}
			else
		    {
			   this.setColor  = new UnityEngine.Color(1,1,0.6f,1);
			}
			

			this.comboNowT.text = data.Player.game.combo.ToString();

		

         int tens = data.Player.game.combo/10;

        // Comparing the quotient catches each crossing, e.g. combo 19 to 20 changes tens from 1 to
        // 2; since 50 is a multiple of 10 the fifties check only needs to run here.
        if (tens != this.keepCombo10)
        {
         this.keepCombo10=tens;
          Sounds.script.play("combo10", data.Player.transform.position);
          
        
         
         int fifties = data.Player.game.combo/50;
         if (fifties != this.keepCombo50)
         {
            this.keepCombo50=fifties;
            if (fifties != 0)
            {
            
            this.bubbleT.text=this.comboNowT.text;
            Sounds.script.play("combo50", data.Player.transform.position);
                this.bubble.animation.Play();
            
            }
         
         
         }

        }

         
         this.transform.position = pos;
         UnityEngine.Vector3 angles = this.transform.eulerAngles;
         // Random.Range with ints excludes the maximum, so the tilt adds -30 to 29 degrees.
         angles.z = rot + UnityEngine.Random.Range(-30, 30);
         this.transform.eulerAngles = angles;
         UnityEngine.Vector3 rPos = this.R.localPosition;
         // Offsets scale with digit count: "12" gives R.x 0.72 and root x 0.228 - 0.2736 =
         // -0.0456, shifting the counter left as it widens.
         rPos.x = this.comboNowT.text.Length * 0.36f;
         this.R.localPosition = rPos;
         UnityEngine.Vector3 rootPos = this.root.transform.localPosition;
         rootPos.x = 0.228f - (this.R.localPosition.x*0.38f);
         this.root.transform.localPosition = rootPos;

         
         this.root.animation.Play("start");

		
		
		this.combo.renderer.material.SetColor("_Color",this.setColor);
         
		 this.comboM.material.SetColor("_Color", new UnityEngine.Color(0.5f,0.5f,0.5f,1));
			
yield return new UnityEngine.WaitForSeconds(hideTime);
		
		if (keepTime == this.activeTime)
		{
			this.StartCoroutine_Auto(this.hide());
		}
		
	    }
		
}



 public virtual  System.Collections.IEnumerator hide()
{

  this.activeTime = UnityEngine.Time.time;
  double keepTime=this.activeTime;
  
  setColor = combo.renderer.material.GetColor("_Color");

  while (setColor.a > 0)
  {
      
      if (keepTime != this.activeTime)
      {
          yield break;
      
      }
	  
	  yield return new UnityEngine.WaitForEndOfFrame();

      // Alpha drops by 2 per second, so a fully opaque counter fades out in about half a second.
      setColor.a = setColor.a - ( 2 * UnityEngine.Time.deltaTime);
	  
	  
      this.combo.renderer.material.SetColor("_Color", this.setColor);
      this.comboM.material.SetColor("_Color", new UnityEngine.Color(0.5f,0.5f,0.5f,setColor.a));
  
   }

   	 if (keepTime == this.activeTime)
	 {
	 	
		this.transform.position = UnityEngine.Vector3.zero;
	 }
 
}

}
