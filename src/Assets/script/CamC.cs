[System.Serializable]
public class CamC : UnityEngine.MonoBehaviour
{
public UnityEngine.Transform menuT;


public  UnityEngine.Transform camPossT;
public  UnityEngine.Transform viewPointT;


public UnityEngine.Transform dockT;


public UnityEngine.Transform sunEyesT;

public virtual void OnEnable()
{
	
	data.Player.camera = this.camera;
	data.Player.viewPoint = this.viewPointT;



this.sunEyesT.parent.gameObject.animation.Play();

}


 public virtual void Update()
{

     float a = Acc.fixAngle * 57.29578f;
     UnityEngine.Vector3 b = this.menuT.eulerAngles;
	 float d ;
	 UnityEngine.Vector3 e;
	 
	 float g ;
	 UnityEngine.Vector3 h;

	 b.z =g= a;
	 this.menuT.eulerAngles =h= b;
     d = -this.menuT.eulerAngles.z;
     e = this.dockT.eulerAngles;
	 
	 float r;
	 UnityEngine.Vector3 s;

	 e.z = r=d;
	 this.dockT.eulerAngles =s= e;

  this.sunEyesT.position = (this.sunEyesT.parent.position * 0.99f) +  (data.Player.transform.position * 0.01f);




this.transform.position = this.camPossT.position;
    this.transform.LookAt((data.Player.transform.position * 0.1f) + (this.viewPointT.position*0.9f));
	
}

}
