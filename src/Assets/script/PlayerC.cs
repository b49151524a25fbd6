/*
 * Runs the player: it turns touch or Space input into jumps, keeps the body on a flat plane,
 * reacts to tagged trigger colliders, and plays the death and reset sequences. Most state is
 * shared through data.Player: state.at (what the player stands on), jump.times, state.item and
 * option flags such as pause, gameOver and finish. Update, the trigger handlers and the coroutines
 * all read and write it. Jump and push directions come from shadowRad, the player's angle around
 * the world origin, which Update recomputes whenever the player is moving. Both death coroutines
 * set gameOver and deactivate the player, and OnEnable later restores the scene.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class PlayerC : MonoBehaviour {
	[System.NonSerialized]
	public static PlayerC script;
	public Transform myShadow;
	private float shadowRad;
	
	/// <summary>
	/// Touches below the bottom tenth of the screen never start a jump; on a 1920-pixel-tall screen
	/// that is y ≤ 192.
	/// </summary>
	private float maxY { get { return 0.1f*Screen.height; } }
	private bool touchOn;
	private bool onHole;
	private Collider lastTrigger;
	
	public Animation anima;
	public SkinnedMeshRenderer mat;
	public Material norM, helM, wingM;
	private float effectTime;
	/// <summary>
	/// End time of the current jump's thrust. Each new jump overwrites it, so an older jump
	/// coroutine can tell it has been superseded.
	/// </summary>
	private double stopTime;
	public GameObject jumpDust;
	private Vector3 lastVelocity;
	public float downPowR = 0.9F;
	public GameObject iceBreak;
	private float pushPow = 18.0F;
	public GameObject eggBreak;
	public Rigidbody[] shells;
	public GameObject dropInWater;
	
	void  Start (){
		script = (PlayerC)GetComponent("PlayerC");
		transform.position = data.Player.viewPoint.position;
		
		Vector3 tmp = myShadow.position; tmp.z = transform.position.z; myShadow.position = tmp;
		
		anima.Play("idle");
	}
	
	void  OnEnable (){
		Player.reset();
		data.Player.option.editor = false;
		data.Player.transform = transform;
		StartCoroutine(resetScene());
	}
	
	void  Update (){
		// Kept so touchGround can judge the impact direction from the velocity before the trigger
		// changed it.
		lastVelocity = rigidbody.velocity;
		data.Player.state.speed = Vector2.Distance(Vector2.zero , lastVelocity);
		// A stopped player skips the shadow update and all input this frame.
		if (data.Player.state.speed == 0) {
			SceneC.script.fixPlayerPos();
			return;
		}
		
		// Atan2(x, y) measures from the +y axis. At (0,-5) it is PI, so shadowRad is 0. At (5,0)
		// it is PI/2, so the shadow turns 90 degrees.
		shadowRad = Mathf.PI - Mathf.Atan2(transform.position.x , transform.position.y);
		Vector3 tmp = myShadow.eulerAngles; tmp.z = shadowRad*Mathf.Rad2Deg; myShadow.eulerAngles = tmp;
		
		if (!data.Player.option.pause) {
			// Touch takes priority; the keyboard is read only when no finger is down. touchOn
			// marks a held input, which lengthens self jumps.
			if (Input.touchCount != 0) {
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Began && touch.position.y > maxY) {
					touchOn = true;
					jump();
				}
				if (touch.phase == TouchPhase.Ended) touchOn = false;
			} else if (Input.GetKeyDown(KeyCode.Space)) {
				touchOn = true;
				jump();
			} else if (Input.GetKeyUp(KeyCode.Space)) touchOn = false;
		}
	}
	
	void  FixedUpdate (){
		// While physics drives the body, it is pinned to viewPoint's depth and may only rotate
		// about z.
		if (!rigidbody.isKinematic) {
			Vector3 vel = rigidbody.velocity; vel.z = 0; rigidbody.velocity = vel;
			Vector3 euler = transform.eulerAngles; euler.y = 0; transform.eulerAngles = euler;
			euler = transform.eulerAngles; euler.x = 0; transform.eulerAngles = euler;
			Vector3 pos = transform.position; pos.z = data.Player.viewPoint.position.z; transform.position = pos;
		}
	}
	
	void  OnTriggerEnter ( Collider other  ){
		if (!data.Player.option.gameOver) {
			// Remembered so OnTriggerExit can tell whether a platform it leaves was the latest
			// trigger entered.
			lastTrigger = other;
			switch (other.tag) {
			case "Start":
				StartCoroutine(gameStart());
				break;
			case "Finish":
				StartCoroutine(gameFinish());
				break;
			case "Coin":
				StartCoroutine(getCoin(other.gameObject));
				break;
			case "Items":
				StartCoroutine(getItems(other.gameObject));
				break;
			case "Block":
				touchBlock(other.transform);
				break;
			case "Break":
				touchBreak(other.gameObject);
				break;
			case "Spring":
				touchSpring(other.gameObject);
				break;
			case "Buffer":
				touchBuffer(other.gameObject);
				break;
			case "Platform":
				touchPlatform();
				break;
			case "Ground":
				touchGround();
				break;
			}
		}
	}
	
	void  OnTriggerExit ( Collider other  ){
		switch (other.tag) {
		case "Ground":
			data.Player.state.at = null;
			break;
		case "Platform":
			// Clears only if no other trigger was entered after this platform.
			if (lastTrigger == other) data.Player.state.at = null;
			break;
		}
	}
	
	void  OnTriggerStay ( Collider other  ){
		switch (other.tag) {
		case "Hole":
			// Water kills only while standing on ground; a gameOver guard stops repeated starts
			// from repeating the death.
			if(data.Player.state.at == "Ground") StartCoroutine(inWaterDead(other.transform));
			break;
		}
	}
	
	/// <summary>
	/// Self jumps can be lengthened by holding the input. Forced jumps, such as springs, always
	/// spend a jump and run for the full time.
	/// </summary>
	public virtual  void  jump (){ StartCoroutine(jump(168.0F , true)); }
	public virtual  void  jump ( float pow  ){ StartCoroutine(jump(pow , false)); }
	public virtual  IEnumerator  jump ( float pow , bool self  ){
		float angle = shadowRad - data.halfPI;
		Vector3 pushPow = new Vector3(pow*Mathf.Cos(angle) , pow*Mathf.Sin(angle) , 0);
		Vector3 jumpPower = (-pushPow)*data.Player.jump.pow;
	
		// && binds before ||. A jump is spent if one remains and the player stands on something,
		// if the wing is worn, or if the jump is forced. Standing with none left refills to max
		// without spending. Airborne with none left does nothing.
		if(data.Player.jump.times > 0 && !string.IsNullOrEmpty(data.Player.state.at) || data.Player.state.item=="wing" || !self){
			data.Player.jump.times--;
		} else if(!string.IsNullOrEmpty(data.Player.state.at)){
			data.Player.jump.times = data.Player.jump.max;
		}
		else yield break;
		
		// A later jump replaces stopTime. The earlier loop then ends, and the check further down
		// stops it from restoring gravity during the newer jump.
		stopTime = data.Player.jump.time + Time.time;
		double keepStopTime = stopTime;
		
		rigidbody.useGravity = false;
		// Gravity is off during thrust, and the launch replaces the current velocity instead of
		// adding to it.
		rigidbody.velocity = jumpPower*data.jumpFirst;
		
		anima.Play("jump");
		Sounds.script.play("jump" , transform.position);
		if (self) {
			// Ends on release, on timeout, or when a newer jump starts.
			while (touchOn && (keepStopTime == stopTime && Time.time < stopTime)){
				rigidbody.AddForce(jumpPower*Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		} else {
			// Forced jumps ignore touchOn and stop only at their own end time.
			while (Time.time < keepStopTime) {
				rigidbody.AddForce(jumpPower*Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
			
		}
		if (keepStopTime == stopTime) {
			if(!string.IsNullOrEmpty(data.Player.state.item)) anima.Play(data.Player.state.item);
			else anima.Play("idle");
			rigidbody.useGravity = true;
		}
	}
	
	public virtual  IEnumerator  getCoin ( GameObject obj  ){
		// The collider goes first so the coin cannot trigger twice. It is moved under itemsRoot
		// before its old parent is destroyed.
		Destroy(obj.collider);
		Combo.script.StartCoroutine(Combo.script.show(transform.position , myShadow.eulerAngles.z));
		GameObject thisParent = obj.transform.parent.gameObject;
		obj.transform.parent = LM.itemsRoot.transform;
		Destroy(thisParent);
		Sounds.script.play("getCoin" , obj.transform.position);
		// Each frame the coin moves toward scorePos by the factor times, about 0.79 at 60 fps, and
		// shrinks by the same factor. It falls below 0.1 scale in about ten frames.
		while(obj && obj.transform.localScale.x>0.1F){
			float times = 0.8F*(1-Time.deltaTime); 
			obj.transform.position += (data.Player.scorePos.position - obj.transform.position)*times;
			obj.transform.localScale *= times;
			yield return new WaitForEndOfFrame();
		}
		// Scores only if the coin was not destroyed elsewhere during the flight.
		if(obj){
			Destroy(obj);
			if(data.Player.game.score<999999999) data.Player.game.score++;
			// For example, a score of 45 with a scoreSum of 150 gives a rate of 30.
			data.Player.game.rate = 100*data.Player.game.score/data.Player.level.scoreSum;
			SceneC.script.refreshShow(data.Player.game.score.ToString() , data.Player.game.rate.ToString("F0"));
		}
	}
	
	public virtual  IEnumerator  getItems ( GameObject obj  ){
		Sounds.script.play("getCoin" , obj.transform.position);
		anima.Play(obj.name);
		// Clears any earlier item. Yielding the bool just waits one frame.
		yield return resetPlayerState();
		yield return new WaitForEndOfFrame();
		// The effect lasts longer at lower game speeds: speed 4 gives 7 s and speed 7 gives 4 s.
		effectTime = 28/data.Player.game.speed;
		switch (obj.name){
		case "helmet":
			data.Player.state.item = "helmet";
			rigidbody.drag = 1.0F;
			mat.material = helM;
			break;
		case "wing":
			data.Player.state.item = "wing";
			rigidbody.drag = 0.0F;
			mat.material = wingM;
			break;
		}
		Destroy(obj.transform.parent.gameObject);
		// The timer freezes while paused. The loop stops early if anything clears the item, such
		// as another pickup.
		while(effectTime>3){
			yield return new WaitForEndOfFrame();
			if (string.IsNullOrEmpty(data.Player.state.item)) yield break;
			if (!data.Player.option.pause) effectTime -= Time.deltaTime;
		}
		Material lastMat = mat.material;
		while(effectTime>0){
			yield return new WaitForEndOfFrame();
			if (string.IsNullOrEmpty(data.Player.state.item)) yield break;
			if (!data.Player.option.pause) {
				// In the last 3 s, sin((3-t)²·8.8) changes sign faster as t falls: its argument is
				// 8.8 at t=2 and 79.2 at t=0. The blink between norM and the item material
				// therefore speeds up.
				if (mat.material != norM && Mathf.Sin(Mathf.Pow(3-effectTime , 2.0f)*8.8F) > 0){
					mat.material = norM;
				} else if(mat.material != lastMat) {
					mat.material = lastMat;
				}
				effectTime -= Time.deltaTime;
			}
		}
		resetPlayerState();
	}
	
	public virtual  void  touchGround (){
		data.Player.state.at = "Ground";
		data.Player.jump.times = data.Player.jump.max;
		// Compares the pre-impact velocity direction with the shadow's facing, folding the result
		// so values above 180 count from the other side. Below 45 degrees, while onTheWay and
		// faster than dethPow, the landing breaks the egg.
		float playerAngle = Mathf.Abs(myShadow.eulerAngles.z - 180 + Mathf.Atan2(lastVelocity.x , lastVelocity.y)*Mathf.Rad2Deg);
		if(playerAngle > 180) playerAngle = 360-playerAngle;
		if(data.Player.option.onTheWay && playerAngle < 45 && data.Player.state.speed > data.Player.game.dethPow) StartCoroutine(breakDead());
		else {
			Object.Instantiate(jumpDust , transform.position , Quaternion.identity);
			Sounds.script.play("jumpDown" , transform.position);
		}
	}
	
	public virtual  void  touchPlatform (){
		data.Player.state.at = "Platform";
		data.Player.jump.times = data.Player.jump.max;	
	}
	
	public virtual  void  touchBreak ( GameObject obj  ){
		if(data.Player.state.item=="helmet" && obj.name=="iceberg"){
			Object.Instantiate(iceBreak , obj.transform.position , Quaternion.identity);
			Sounds.script.play("iceBreak" , transform.position);
			Destroy(obj);
		} else StartCoroutine(breakDead());
	}
	
	public virtual  void  touchSpring ( GameObject obj  ){
	
		Destroy(obj.collider);
		// The forced spring jump leaves times below zero, which blocks air jumps until the next
		// landing.
		data.Player.jump.times = 0;
		obj.transform.parent.gameObject.animation.Play("start");
		Sounds.script.play(obj.name , obj.transform.position);
		float power = 568;
		// Speed 3 gives a power of 568, speed 5 gives 388, speed 8 gives 118, and anything above 8
		// gives 128.
		if (data.Player.game.speed <= 8) power -= (data.Player.game.speed-3)*90;
		else power = 128;
		jump(power);
	}
	
	public virtual  void  touchBuffer ( GameObject obj  ){
		Destroy(obj.collider);
		// Rescales the planar speed to 1.8. A velocity of (3,4,0), magnitude 5, becomes
		// (1.08,1.44,0).
		rigidbody.velocity *= 1.8F/Vector2.Distance(Vector2.zero , rigidbody.velocity);
		obj.animation.Play("start");
		Sounds.script.play("buffer" , obj.transform.position);
	}
	
	public virtual  void  touchBlock ( Transform obj  ){
		switch (obj.name){
		case "tree":
			Destroy(obj.collider);
			obj.tag = "Untagged";
			Sounds.script.play("treeShack" , transform.position);
			obj.parent.animation.Play();
			break;
		case "frog":
			Destroy(obj.collider);
			obj.animation.Play("explode");
			Sounds.script.play("frogExplode" , transform.position);
			// Pushes along shadowRad, tripled while an item is worn. The sign depends on whether
			// the shadow's z rotation is 0 to 180 degrees ahead of the frog's parent.
			Vector3 pushDir = new Vector3 (pushPow*Mathf.Cos(shadowRad) , pushPow*Mathf.Sin(shadowRad) , 0);
			if(!string.IsNullOrEmpty(data.Player.state.item)) pushDir *= 3;
			float dAngle = myShadow.eulerAngles.z - obj.parent.eulerAngles.z;
			if(dAngle < 180 && dAngle > 0) rigidbody.velocity = pushDir;
			else rigidbody.velocity = -pushDir;
			break;
		}
	}
	
	public virtual  IEnumerator  gameStart (){
		SceneC.script.StartCoroutine(SceneC.script.menuAppear());	
		// Ramps game speed toward the level speed at one unit per second, then snaps it to the
		// exact value.
		if(data.Player.game.speed < data.Player.level.speed){
			while (data.Player.game.speed < data.Player.level.speed) {
				data.Player.game.speed += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		} else {
			while (data.Player.game.speed > data.Player.level.speed) {
				data.Player.game.speed -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		data.Player.game.speed = data.Player.level.speed;
	}
	
	public virtual  IEnumerator  gameFinish (){
		data.script.AdMobShow(true, true);
		// The finish flag makes a pending breakDead bail out.
		data.Player.option.finish = true;
		SceneC.script.StartCoroutine(SceneC.script.menuDisappear());
		yield return new WaitForEndOfFrame();
		data.Player.finishRoot.SetActiveRecursively(true);
	}
	
	public virtual  IEnumerator  resetPlayer (){
		
		transform.position = data.Player.viewPoint.position;
		resetPlayerState();
		
		// If the finish root is active, it is turned off for a frame first so its children
		// re-activate.
		if(data.Player.finishRoot.active){
			data.Player.finishRoot.SetActiveRecursively(false);
			yield return new WaitForEndOfFrame();
		}
		data.Player.finishRoot.SetActiveRecursively(true);
		
		data.Player.jump.times = data.Player.jump.max;
		Sounds.script.play("resetPlayer" , transform.position);
		
		data.script.AdMobShow(true , false);
	}
	
	public virtual  IEnumerator  resetScene (){
		if(data.Player.finishRoot){
			data.Player.finishRoot.SetActiveRecursively(false);
			yield return new WaitForEndOfFrame();
			data.Player.finishRoot.SetActiveRecursively(true);
		}
		
		anima.Play("idle");
		rigidbody.useGravity = true;
		myShadow.gameObject.active = true;
		while (!Combo.script) yield return typeof (WaitForFixedUpdate);
		Combo.script.StartCoroutine(Combo.script.hide());
		
		// Only a break death has shown these objects. The shells are reset, and any children named
		// coin are removed.
		if(eggBreak.active){
			eggBreak.SetActiveRecursively(false);
			eggBreak.transform.position = Vector3.zero;
			eggBreak.transform.eulerAngles = Vector3.zero;
			foreach(Rigidbody rbody in shells) {
				rbody.transform.position = Vector3.zero;
				rbody.transform.eulerAngles = Vector3.zero;
			}
			
			for(int i=0; i<transform.childCount; i++){
				if(transform.GetChild(i).name == "coin") Destroy(transform.GetChild(i).gameObject);
			}
		}		
		
		if(dropInWater.active){
			dropInWater.SetActiveRecursively(false);
			dropInWater.transform.position = Vector3.zero;
			dropInWater.transform.eulerAngles = Vector3.zero;
			// inWaterDead raises the scale to one a frame after activating the splash.
			dropInWater.transform.localScale = Vector3.zero;
		}
	}
	
	public virtual  bool  resetPlayerState (){
		anima.Play("idle");
		mat.material = norM;
		rigidbody.drag = 0.0F;
		data.Player.state.item = null;
		// Returns true only so getItems can yield on it.
		return true;
	}
	
	public virtual  IEnumerator  breakDead (){
		// Waiting a frame lets a finish or water death in the same frame win.
		yield return new WaitForEndOfFrame();
		if (data.Player.option.gameOver || data.Player.option.finish) yield break;
		
		data.Player.option.gameOver = true;		
		Acc.fixNowAcc(transform.position);
		
		Sounds.script.play("eggBreak" , transform.position);
		
		// The two shell halves fly apart in opposite directions along shadowRad at a random speed
		// of up to 8.
		float eggPow = Random.Range(-8.0F , 8.0F);
		Vector3 eggBreakPow = new Vector3(eggPow*Mathf.Cos(shadowRad) , eggPow*Mathf.Sin(shadowRad) , 0);
		shells[0].velocity = eggBreakPow;
		shells[1].velocity = -eggBreakPow;
		
		eggBreak.transform.position = transform.position;
		Vector3 eggEuler = eggBreak.transform.eulerAngles;
		eggEuler.z = myShadow.eulerAngles.z; eggBreak.transform.eulerAngles = eggEuler;
		
		eggBreak.SetActiveRecursively(true);
		// Deactivating the player stops its coroutines; OnEnable runs the reset when it is enabled
		// again.
		gameObject.SetActiveRecursively(false);
	}
	
	public virtual  IEnumerator  inWaterDead ( Transform other  ){
		if (data.Player.option.gameOver) yield break;
		data.Player.option.gameOver = true;
		
		Sounds.script.play("inWater" , transform.position);
		Acc.fixNowAcc(transform.position);
		// The splash is placed 5 units from the origin in the player's direction: with shadowRad 0
		// it is at (0,-5), and with PI/2 at (5,0).
		dropInWater.transform.position = new Vector3(Mathf.Sin(shadowRad)*5 , -Mathf.Cos(shadowRad)*5 , myShadow.position.z);
		Vector3 dropEuler = dropInWater.transform.eulerAngles;
		dropEuler.z = myShadow.eulerAngles.z; dropInWater.transform.eulerAngles = dropEuler;
		dropInWater.SetActiveRecursively(true);
		yield return new WaitForEndOfFrame();
		dropInWater.transform.localScale = Vector3.one;
		myShadow.gameObject.active = false;
		gameObject.SetActiveRecursively(false);
	}
}
