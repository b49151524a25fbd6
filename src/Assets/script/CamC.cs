/// <summary>
/// Places the camera every frame. On enable it hands its camera and view point to data.Player and
/// plays the sun parent's animation; Update rolls the menu by Acc.fixAngle (radians), gives the
/// dock the opposite roll, then snaps the camera to camPossT.
/// </summary>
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

     UnityEngine.Vector3 menuAngles = this.menuT.eulerAngles;
     menuAngles.z = Acc.fixAngle * UnityEngine.Mathf.Rad2Deg;
     this.menuT.eulerAngles = menuAngles;
     UnityEngine.Vector3 dockAngles = this.dockT.eulerAngles;
     dockAngles.z = -this.menuT.eulerAngles.z;
     this.dockT.eulerAngles = dockAngles;

  this.sunEyesT.position = (this.sunEyesT.parent.position * 0.99f) +  (data.Player.transform.position * 0.01f);




this.transform.position = this.camPossT.position;
    // The aim blends 90% view point with 10% player position.
    this.transform.LookAt((data.Player.transform.position * 0.1f) + (this.viewPointT.position*0.9f));
	
}

}
