/*
 * Runs an animated 3D menu scene: it reads a tap or a horizontal swipe from touch or mouse,
 * raycasts taps onto named button objects and routes by name. A first tap on a button shows a
 * scrolling help line, sends the penguin walking to it and pulses its scale. A second tap on the
 * same button runs its action. Menus are root Transforms placed at x positions, and the camera
 * eases toward the chosen one; a stack of menu/position pairs drives Back. Month and day lists are
 * cloned from template objects using data.LevelSuite, scrolled a page at a time, and entries far
 * from the current menu are deactivated. Static month, day and scroll fields outlive a scene load,
 * so Start can rebuild the level menu when the scene loads again.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class Menu : MonoBehaviour
{

	public Transform sun;//ｌｏｇｏ的太阳 logo's sunshine
	public Transform sunEyesT;//player在logo的太阳里留下的ｅｙｅｓ seting in sun by player
	public Transform ground;//ｌｏｇｏ的ｇｒｏｕｎｄ logo's ground
	/// <summary>
	/// Screen position where the current touch or mouse press began; Update compares it with the
	/// release point.
	/// </summary>
	private Vector2 firstPress;
	/// <summary>
	/// A release within 10% of screen width of the press counts as a tap; on a 1024-pixel-wide
	/// screen that is under 102 pixels.
	/// </summary>
	private int touchMin { get { return (int)(Screen.width * 0.1f); } }//触控信息
	/// <summary>
	/// Smoothed tilt from Acc.getToward, after wrapping and clamping in Update; it shifts the
	/// ground sideways.
	/// </summary>
	private float fixAngle;//测试手机角度

	public CharacterController penguin;//penguin 的角色控制器  penguin's controll
	public Animation penguinAnima;//penguin 的动画 penguin's animation
	public Animation pantAnima;//penguin 累了speek的动画 penguin's donetAnimation
	private Transform penguinGoto;//penguin 要走去ｏｂｊ的 give penguin a desti
	/// <summary>
	/// Set by penguinMove's distance bands; the controller only moves while this is true and the
	/// walk clip is playing.
	/// </summary>
	private bool canMove = false;//penguin 能移动的条件 penguin's canMove
	private float speedPenguin = 0.68f;//penguin 的速度 penguin's speed
	/// <summary>
	/// Clip name that playAnima keeps playing; penguinMove, speedTo and touchDay switch it.
	/// </summary>
	private string nowAnima = "walk";//penguin 的状态   penguin's nowstate
	public AudioClip pantS;//ｐｅｎｇｕｉｎ喘气的声音 pant sound
	/// <summary>
	/// Time.time of the last speedTo call while moving; playPant compares it to see whether walking
	/// resumed during its wait.
	/// </summary>
	private double actionTime;//penguin 的状态计时 penguin's nowactiontime
	/// <summary>
	/// Penguin x when the walk or wink clip started; playPant only pants after the penguin has
	/// moved more than 1.28 from here.
	/// </summary>
	private float startPos;//penguin的喘气状态的起始位置 penguin pant state's start position

	public GameObject cam;//Main Camera
	/// <summary>
	/// Target x for the camera, set to the menu's pos in setMenu and approached in cameraMove.
	/// </summary>
	private float camGoto;//镜头的目的 where camera's goto

	/// <summary>
	/// True while moveMenu animates; later swipes are ignored until it clears.
	/// </summary>
	private bool onSlip;//是否在刮 whether slip
	/// <summary>
	/// A swipe pages a list only if it exceeds 30% of screen width (307 pixels at 1024 wide); the L
	/// and R buttons pass the full width, so they always qualify.
	/// </summary>
	private int slipMin { get { return (int)(Screen.width * 0.3f); } }//滑动最少要滑多远 limit slip min

	public Transform arrowRoot;//右方箭头 right arrow root
	public GameObject arrowR;//右箭头 right
	public GameObject arrowL;//左箭头left
	public AudioClip touchS;//按钮音效 touch sound
	/// <summary>
	/// Turned off once a day level is launched, blocking taps, walking and panting until the scene
	/// changes.
	/// </summary>
	bool canTouchOn = true;//能按按钮么  can touch down
	/// <summary>
	/// Button tapped once and awaiting its second tap; whatMenu's pulse loop runs only while this
	/// still refers to that button.
	/// </summary>
	private GameObject selectMenu;//现在选到的按钮 which menu is selecting
	private Color setColor = new Color(1,1,1,1);//设定颜色 set color

	public GameObject moreGame;//more game的物体

	public Transform musicT;//music切换时水平转的那面板 option's music Tranform
    public Transform UI_main;//主菜单 main menu root
    public Transform UI_game;//游戏菜单 game menu root
    public Transform UI_level;//关卡菜单 level menu root
    public Transform UI_option;//选项菜单 option's root
	/// <summary>
	/// Current menu root; slipMenu, penguinMove and hideOutObj depend on its name and position.
	/// </summary>
	private Transform lastUI = null;//上一个菜单ｕｉ等待消失 last menu root
	/// <summary>
	/// Previous menu root, returned to local zero once the camera has moved away from it.
	/// </summary>
	private Transform waitForHideObj;//等待消失的物体 obj for hide
	/// <summary>
	/// Stack of selectUI entries (menu root plus x); the top entry is the menu on screen.
	/// </summary>
	private Array SelectHistory = new Array();//菜单选择历史 menu's select history

	public Transform helpRoot;//help root
	public TextMesh helpText;//help text object
	/// <summary>
	/// Half width of the doubled help text, negated; helpInfo's scroll loop runs while it is below
	/// zero.
	/// </summary>
	private float posX = 1;//help位置 help text position

	public Transform levelRoot;//level root
	public GameObject level;//level object
	/// <summary>
	/// Scroll range of the month list: (month count - 1) * monthdis.
	/// </summary>
	private float levelRootLen;//关卡选单的长度 level menu's length
	private float levelRootStart;//关卡选单的开始位置 level menu's start position
	/// <summary>
	/// Month objects in data order; an object's index is the month index used by touchLevel.
	/// </summary>
	private Array allLevels = new Array();//各个关卡选单 all level menus
	/// <summary>
	/// Spacing of month entries and also the distance one swipe scrolls, so each page is one month.
	/// </summary>
	private float monthdis = 1.8f;//关卡选单的距离 distence between each level menu
	/// <summary>
	/// Month list x saved by touchLevel and restored by makeLevelList(false).
	/// </summary>
	[System.NonSerialized] public static float keepMonthRootX = 0;//是否记录上次ｌｅｖｅｌｌｉｓｔ的ｘ的位置 keep level list's last X position

	public AudioClip resetAC;//reset按钮的音效 resetbutton's sound
	public MeshRenderer loading;//loading模型 loading object when play day level
	public MeshRenderer mask;//全屏遮罩模型 mask object when change scene
	public Material[] maskMs;//遮罩用到的材质clear,full mask material

	public Transform dayRoot;//day root
	public GameObject day;//day object
	private float dayRootLen;//day list's length
	private float dayRootStart = -0.58f;//day list's start position 
	private Array allDays = new Array();//all days's objects
	/// <summary>
	/// Parent of every cloned day, so one Destroy removes all clones while the template day
	/// survives.
	/// </summary>
	private GameObject otherDays;//一个父物体给几乎所有的天数child other day objects
	/// <summary>
	/// Chosen month index, -1 before any choice; static so it outlives a scene load.
	/// </summary>
	[System.NonSerialized] public static int nowMonth = -1;//选到的月  which month already select
	/// <summary>
	/// Chosen day index; Start treats a value of 0 or more as a return from a game.
	/// </summary>
	[System.NonSerialized] public static int nowDay = -1;//选到的天  which day already select
	/// <summary>
	/// makeDayList skips rebuilding when this already equals nowMonth.
	/// </summary>
	private int lastChooseMonth = -1;//上一次选择的月 last select month
	/// <summary>
	/// Grid cell size of the day list; a page is four columns, so one swipe scrolls 4 * 0.38 =
	/// 1.52.
	/// </summary>
	private float daydis = 0.38f;//day之间的距离   distence between each day
	[System.NonSerialized] public static float keepDayRootX = 0;//记录上次日期菜单的位置 keep day list's last X position

	//开始专属function  Start()
	//×××登出   APP Pause...
	//主要专属function  Update()
	//负责penguin的走动  penguin move
	//play各个状态   paly each state
	//镜头移动    camera move
	//音效     sound
	//掌控滑动   Slip Menu
	//菜单换页      move menu
	//切换箭头的可视性   hide if touchObj equal menu
	//隐藏滑出画面的 UI hide if outScreen
	//触控功能  touch menu
	//判断选单功能  which menu
	//音乐切换功能  music switch
	//菜单选关卡  touch level
	//自动选关卡 auto select level
	//制作关卡选单 make level menu
	//设定关卡菜单 set level memu
	//重置游戏     reset game
	//切换关卡天数 touch day
	//选择天数 select day
	//制作天数菜单  make day menu

	//开始专属function  Start()
	public IEnumerator Start()
	{
		// On screens that are not 4:3, the mask is stretched to 1.5 times the aspect ratio; 16:9
		// gives about 2.67, while the 4:3 formula would give 2.
		if((1.0f * Screen.width / Screen.height)!=1.33333334f){
			Vector3 scale = mask.transform.localScale;
			scale.x = 3f*Screen.width/(2f*Screen.height);
			mask.transform.localScale = scale;
		}
		// Defers the rest of Start by one frame.
		yield return typeof(WaitForEndOfFrame);
		loading.gameObject.active = false;
		canTouchOn = true;
		// Applies the saved music option, which also rotates the music panel and saves.
		musicSet(data.Player.option.music);
		Player.reset();
		// Animation loop that runs for this object's lifetime.
		StartCoroutine(playAnima());
		// With no day chosen the scene starts on the main menu, with the month list reset to its
		// start.
		if(nowDay < 0)
		{
			setMenu(UI_main,0);
			makeLevelList(true);
		}else{
            // Returning from a game: the camera is put directly at x = 4 so it does not pan, and
            // history becomes Main, Game, Level so Back goes Level to Game to Main; saveMenu
            // records Game without moving it.
            cam.transform.position = new Vector3(4, 0, 0);
            setMenu(UI_main, 0);
            saveMenu(UI_game, 2);
            setMenu(UI_level, 4);
            makeLevelList(false);
            // Works here because lastChooseMonth starts at -1; the saved scroll positions are
            // restored.
            makeDayList(false);
		}
		// Fades the mask tint from alpha 0.5 to 0 at one unit per second (about half a second),
		// then leaves only the first mask material.
		Color setColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		while(setColor.a > 0){
			setColor.a -= Time.deltaTime;
			mask.materials[1].SetColor("_TintColor",setColor);
            yield return new WaitForEndOfFrame();
		}
		mask.materials = new Material[]{maskMs[0]};
	}
	//×××登出   APP Pause...
	void OnApplicationPause()
	{
		// Restarts the camera's music on pause notifications when the music option is on.
		if(data.Player.option.music) cam.audio.Play();
	}

	//主要专属function  Update()
	void Update()
	{
		// Input, logo animation and camera easing run only while the menu camera is enabled.
		if(cam.camera.enabled)
		{
			// Only the first touch is read; on release a short distance is a tap, otherwise a
			// swipe with signed x travel (positive when the finger moved right).
			if(Input.touchCount > 0){
				var Touch = Input.GetTouch(0); 
				if(Touch.phase == TouchPhase.Began) {
					firstPress = Touch.position;
				}else if(Touch.phase == TouchPhase.Ended){
					if(Vector2.Distance(firstPress,Touch.position) < touchMin)
						touchMenu();
					else
						slipMenu((int)(Touch.position.x - firstPress.x));
				}
			}else{
				// Mouse fallback with the same tap/swipe rule.
				if(Input.GetKeyDown(KeyCode.Mouse0))
				{//for debug
					firstPress = Input.mousePosition;
				}
				if(Input.GetKeyUp(KeyCode.Mouse0)){
					if(Vector2.Distance(firstPress,Input.mousePosition) < touchMin)
						touchMenu();
					else
						slipMenu((int)(Input.mousePosition.x - firstPress.x));
				}
			}
            Vector3 sunPos = sun.localPosition;
            // Sun bobs up and down by up to 0.018 on a sine wave.
            sunPos.y = Mathf.Sin(Time.time * 5) * 0.018f;
            sun.localPosition = sunPos;

            // Eyes sit 1% of the way from their parent toward the penguin, so they lean slightly
            // after it.
            sunEyesT.position = sunEyesT.parent.position*0.99f + penguin.transform.position*0.01f;
            // Tilt above PI is wrapped to negative (3PI/2 becomes -PI/2) and tilt above
            // data.halfPI is clamped; the result is eased at rate 2 per second and scaled by 0.1
            // for the ground's x.
            float toward = Acc.getToward();
            if(toward > Mathf.PI)
                toward -= (Mathf.PI*2);
            else if(toward > (data.halfPI))
                toward = (data.halfPI);
            fixAngle = Mathf.Lerp(fixAngle,(toward),Time.deltaTime*2);
            Vector3 groundPos = ground.transform.position;
            groundPos.x = fixAngle * 0.1f;
            ground.transform.position = groundPos;
			cameraMove();

		}
		// A new penguinMove coroutine starts every frame; each one waits for a menu and then
		// applies a single movement step.
		StartCoroutine(penguinMove());
		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}

	//负责penguin的走动  penguin move
	public IEnumerator penguinMove()
	{
		while(!lastUI) yield return new WaitForEndOfFrame();
		// Slides and Back clear penguinGoto, so the penguin then walks to the current menu root.
		if(!penguinGoto)
			penguinGoto = lastUI;
		float xDis = penguinGoto.position.x - penguin.transform.position.x;
		float xAbs = Mathf.Abs(xDis);
		// Distance bands: over 1.28 walk fast (1.68), over 0.28 normal (0.68), over 0.08 ease
		// toward 0.08, otherwise stop and go idle; under 0.018 nothing runs.
		if(xAbs > 0.018f && canTouchOn)
		{
			if (xAbs > 1.28f)
			{
				speedPenguin = 1.68f;
				speedTo(speedPenguin);
				canMove = true;
			}
			else if (xAbs > 0.28f)
			{
				speedPenguin = 0.68f;
				speedTo(speedPenguin);
				canMove = true;
			}
			else if (xAbs > 0.08f)
				speedTo(0.08f);
			else
			{
				canMove = false;
				nowAnima = "idle";
			}
			// One frame's step, e.g. 0.68 * 1/60 ≈ 0.011 units, signed toward the target.
			var pushPow = speedPenguin*Time.deltaTime;
			if(xDis < 0) pushPow = -pushPow;
			// Moving only during the walk clip keeps the penguin from sliding while idle or
			// winking; the small negative y keeps the controller pressed down.
			if(canMove && penguinAnima.IsPlaying("walk"))
				penguin.Move(new Vector3(pushPow,-Time.deltaTime,0));
		}
	}

	//play各个状态   paly each state
	public void speedTo(float speed)
	{
		// Only while moving: marks walking, stamps actionTime (which cancels a pending pant) and
		// nudges speed by 0.28 per second toward the target.
		if(canMove)
		{
			nowAnima = "walk";
			actionTime = Time.time;
			if(speedPenguin > speed)
			{
				speedPenguin -= 0.28f*Time.deltaTime;
			}else if(speedPenguin < speed){
				speedPenguin += 0.28f*Time.deltaTime;
			}
		}
	}
	public IEnumerator playAnima()
	{
		while(true){
			// While idle, Random.Range(1,100) yields 1 to 99, so about 17 checks in 99 switch to a
			// wink.
			if(nowAnima == "idle" && Random.Range(1,100) < 18)
				nowAnima = "wink";
			// The clip restarts only when it is not already playing; the loop then waits that
			// clip's length.
			if(!penguinAnima.IsPlaying(nowAnima))
			{//判断目前播放的活动不是需要的动画就播放
				penguinAnima.Play(nowAnima);
				switch(nowAnima)
				{
				// Stopping footsteps and checking whether to pant after a walk.
				case "idle":
					penguin.audio.Stop();
					StartCoroutine(playPant());
					break;
				case "wink":
					penguin.audio.Stop();
					startPos = penguin.transform.position.x;
					break;
				// Records where walking began and plays the walk sound if music is on.
				case "walk":
					startPos = penguin.transform.position.x;
					if(data.Player.option.music)
						penguin.audio.Play();
					break;
				}
			}
			yield return new WaitForSeconds(penguinAnima.animation[nowAnima].length);
		}
	}
	public IEnumerator playPant()
	{
		// After 0.28 seconds it pants only if the walk covered more than 1.28 units, no speedTo
		// call has happened since and touch is still allowed.
		var keepTime = actionTime;
		yield return new WaitForSeconds(0.28f);
		if(Mathf.Abs(startPos - penguin.transform.position.x) <= 1.28f)
			yield break;
		if(actionTime == keepTime && canTouchOn)
		{
			pantAnima.Play();
			playSound(pantS);
		}
	}

	//镜头移动    camera move
	public void cameraMove()
	{
		Vector3 camPos = cam.transform.position;
		// Covers 2 * deltaTime of the remaining gap each frame; a gap of 2 at 60 fps first moves
		// about 0.067, slowing as it closes.
		camPos.x = cam.transform.position.x + (camGoto - cam.transform.position.x)*Time.deltaTime*2;
		cam.transform.position = camPos;
	}

	//音效     sound
	public void playSound(AudioClip clip)
	{
		if(data.Player.option.music)
			AudioSource.PlayClipAtPoint(clip,transform.position);
	}

	//掌控滑动   Slip Menu
	public void slipMenu(int dis)
	{
		// Only the Game and Level menus have scrolling lists; slipMenu(0) is used to refresh the
		// arrows without moving.
		switch(lastUI.name)
		{
		case "Game":
			StartCoroutine(moveMenu(levelRoot,dis,levelRootLen,levelRootStart,monthdis,allLevels));
			break;
		case "Level":
			StartCoroutine(moveMenu(dayRoot,dis,dayRootLen,dayRootStart,daydis*4,allDays));
			break;
		}
	}
	//菜单换页      move menu
	public IEnumerator moveMenu(Transform obj , int dis , float length , float pos , float movement , Array allMenuList)
	{
		//移动画面的函数
		if(onSlip) yield break;
		onSlip = true;
		// Root x is kept between imin and pos; with five months and pos 0, imin is -7.2.
		var imin = pos - length;
		// A short swipe only clears onSlip and refreshes the arrows.
		if(Mathf.Abs(dis) > slipMin)
		{
			// Shows the whole list so entries are visible as they slide; hideOutObj hides distant
			// ones afterwards.
			obj.gameObject.SetActiveRecursively(true);
			// If the menu changes during the slide, hideOutObj is skipped for the old list.
			Transform keepUI = lastUI;
			var gotoX = obj.localPosition.x;
			var speed = 2.8f;
			if(dis>0) 
			{
				// Finger moving right pushes the root right toward pos; clearing penguinGoto and
				// selectMenu sends the penguin back to the menu root and stops any pulse.
				if(obj.localPosition.x < pos){
					playSound(touchS);
					penguinGoto = null;
					selectMenu = null;
					//由右到左 move form right to left
					gotoX += movement;
					// Slides at 2.8 units per second, then snaps to gotoX and clamps to pos so the
					// exact comparisons below match.
					while(obj.localPosition.x < gotoX){
						yield return new WaitForEndOfFrame();
						Vector3 x = obj.localPosition;
						x.x = obj.localPosition.x + Time.deltaTime*speed;
						obj.localPosition = x;
					}
					Vector3 g = obj.localPosition;
					g.x = gotoX;
					obj.localPosition = g;
				}
				if(obj.localPosition.x > pos)
				{
					Vector3 h = obj.localPosition;
					h.x = pos;
					obj.localPosition = h;
				}
			}
			else
			{
				// Mirror case toward imin; e.g. from 0 with step 1.8 the root stops at -1.8.
				if(obj.localPosition.x > imin){
					playSound(touchS);
					penguinGoto = null;
					selectMenu = null;
					//由左到右 move from left to right
					gotoX -= movement;
					while(obj.localPosition.x > gotoX){
						yield return new WaitForEndOfFrame();
						Vector3 r = obj.localPosition;
						r.x = obj.localPosition.x - Time.deltaTime*speed;
						obj.localPosition = r;
					}
					Vector3 e = obj.localPosition;
					e.x = gotoX;
					obj.localPosition = e;
				}
				if(obj.localPosition.x < imin)
				{
					Vector3 g = obj.localPosition;
					g.x = imin;
					obj.localPosition = g;
				}
			}
			// hideOutObj clears onSlip itself; otherwise it is cleared here.
			if(keepUI == lastUI) 
				hideOutObj(allMenuList);//这动作完成后才能在操作 finish menu ==> can choose other menu
			else onSlip = false;
		}else onSlip = false;//滑动距离不够动画复原 if move distence not enough let menu restore
		// A list with a single page hides both arrows; at pos the R arrow is hidden and at imin
		// the L arrow.
		if(imin == pos)
			hideArrow(null);
		else{
			var x = obj.localPosition.x;
			if(x == pos) hideArrow("R");
			else if(x == imin) hideArrow("L");
			else hideArrow("None");
		}
	}
	//切换箭头的可视性   hide if touchObj equal menu
	public void hideArrow(string which)
	{
		// Null or empty hides the arrow root; anything else activates it and both arrows, then
		// turns off the named one, so "None" shows both.
		if(!string.IsNullOrEmpty(which))						
			arrowRoot.gameObject.SetActiveRecursively(true);
		else
			arrowRoot.gameObject.SetActiveRecursively(false);
		//当达到最边两端就关闭某箭头
		switch(which)
		{
		case "R":
			arrowR.active = false;
			break;
		case "L":
			arrowL.active = false;
			break;
		}
	}
	//隐藏滑出画面的 UI  hide if outScreen
	public void hideOutObj(Array allMenuList)
	{
		// Entries within 0.8 world units of the current menu root stay active; the loop stops at
		// the first destroyed entry.
		foreach(GameObject obj in allMenuList){
			if(obj)
				if(Mathf.Abs(obj.transform.position.x-lastUI.transform.position.x) <= 0.8f)
				{
					obj.SetActiveRecursively(true);
				}
				else
				{
					obj.SetActiveRecursively(false);
				}
			else 
				break;
		}
		// Preselects the visible month and then lets swipes through again.
		StartCoroutine(autoSelLevel());
		onSlip = false;
	}

	//触控功能  touch menu
	public void touchMenu()
	{
		// The hit object's name decides the action in whatMenu; the ray reaches 128 units.
		if(canTouchOn){
			RaycastHit hit;
			Vector2 xy = Input.mousePosition;
			Ray ray = cam.camera.ScreenPointToRay(xy);
			if(Physics.Raycast(ray,out hit,128))
			{
				StartCoroutine(whatMenu(hit.transform.gameObject));
				playSound(touchS);
			}
		}
	}
	//判断选单功能  which menu
	public IEnumerator whatMenu(GameObject obj)
	{
		var nowSelectMenu = obj;
		double flashTime = 0;
		// A second tap on the pending button runs its action; any other tap shows help and becomes
		// the pending button.
		if(nowSelectMenu == selectMenu)//做两次点击事件 two times to call function
		{
			selectMenu = null;
			switch(obj.name)
			{
			case "Review":
                Application.OpenURL(data.review);
				break;
			case "Feedback":
				ToolBinding.mailCompose("feedback@pinewood.example", "Spin Penguin Feedback", "Pinewood Works:");
				break;
			case "Mail":
				// Builds an HTML message body whose store links come from data.appURL, with the
				// itms-apps scheme swapped for http, and data.apkURL, filling the url placeholder
				// in both href and link text.
				ToolBinding.mailCompose(string.Empty, "I have a funny iPhone/Android game for you!", "Hi." +
				                       "<br>" + "I want share with you a funny iPhone/Android game:" + "<br>" + "<br>" +
									   "Spin Penguin." + "<br>" + "<br>" + "Download link is below." + "<br>" +
				                       ("iTunes: " + "<a href=\"url\">url</a>" + "<br>").Replace("url",data.appURL.Replace("itms-apps","http")) +
				                       ("Google Market: "+"<a href=\"url\">url</a>" + "<br>").Replace("url",data.apkURL));
				break;
			case "Option":
				setMenu(UI_option,-2);
				break;
			case "Game":
                setMenu(UI_game, 2);
                break;
			case "More":
				ToolBinding.openWeb(data.web + "/MoreGames");
				break;
			case "Help":
				ToolBinding.openWeb(data.web + "/spin-penguin/tutorial");
				break;
			case "Logo":
				ToolBinding.openWeb(data.web + "/spin-penguin");
				break;
			case "Reset":
				StartCoroutine(resetGame(obj));
				break;
			case "Level":
				touchLevel(obj);
				break;
			case "Day":
				StartCoroutine(touchDay(obj));
				break;
			case "Music":
				musicSwitch();
				break;
			case "Editor":
				Application.LoadLevel("Editor");
				break;
			}
		}else{
			// L, R and Back act on the first tap and do not become the pending button.
			bool returnOn = false;
			switch(obj.name)
			{
			case "Review":
				StartCoroutine(helpInfo("Do you like me! Please give to me 5 star! >..<"));
				break;
			case "Game":
				StartCoroutine(helpInfo("Start Game, Choose Level!"));
				break;
			case "Option":
				StartCoroutine(helpInfo("Game Option And Information."));
				break;
			case "Logo":
				StartCoroutine(helpInfo("Visit 'Spin Penguin' HomePage!"));
				break;
			case "Feedback":
				StartCoroutine(helpInfo("Email us with any comments or suggestions."));
				break;
			case "Mail":
				StartCoroutine(helpInfo("Send email to your friends, share the game with them!"));
				break;
			// A first tap on a day only shows its info; touchDay on the second tap launches it.
			case "Day":
				selectDay(obj);
				break;
			case "Reset":
				StartCoroutine(helpInfo("Reset Game. Attention: Once reset, the saved game is uncoverable."));
				break;
			case "More":
				StartCoroutine(helpInfo("Visit 'Pinewood Works' for more games"));
				break;
			case "Help":
				StartCoroutine(helpInfo("Game Help. Watch the tutorial videos, easy to learn how to play."));
				break;
			case "Music":
				StartCoroutine(helpInfo("Turn off or turn on Music."));
				break;
			case "L":
				slipMenu(-Screen.width);
				returnOn = true;
				break;
			case "R":
				slipMenu(Screen.width);
				returnOn = true;
				break;
			case "Back":
				backMenu();
				returnOn = true;
				break;
			}
			if(returnOn == true)
				yield break;
			// Level has no help case, but since autoSelLevel preselects the visible month a single
			// tap opens its days.
			penguinGoto = nowSelectMenu.transform;
			selectMenu = nowSelectMenu;
			// Pulses the scale by ±0.06 at sin(8t), a period of about 0.79 s, until another
			// selection replaces it; a destroyed button ends the loop.
			while(nowSelectMenu == selectMenu){//做不选其他按钮而且不是两次按钮时自动闪烁
				yield return new WaitForEndOfFrame();
				flashTime += Time.deltaTime;
				var flashC = 1 + (Mathf.Sin((float)(flashTime * 8)) * 0.06f);
				if(obj)
					obj.transform.localScale = Vector3.one * flashC;
				else
					yield break;
			}
			obj.transform.localScale = Vector3.one;
		}
	}

	//音乐切换功能  music switch
	public void musicSwitch()
	{
		// Toggles from the saved option, not from the panel's rotation.
		if(data.Player.option.music) musicSet(false);
			else musicSet(true);
	}
	//音乐设定  music set
	public void musicSet(bool state)
	{
		// Off stops camera and penguin audio and turns the panel 180 degrees; on plays camera
		// music and turns it back; both save.
		if(!state)
		{
			cam.audio.Stop();
			penguin.audio.Stop();
			data.Player.option.music = false;
			musicT.localEulerAngles = new Vector3(musicT.localEulerAngles.x,180,musicT.localEulerAngles.z);
		}else{
			cam.audio.Play();
			data.Player.option.music = true;
			musicT.localEulerAngles = new Vector3(musicT.localEulerAngles.x,0,musicT.localEulerAngles.z);
		}
		Game.save();
	}

	//切换菜单  set menu
	public void setMenu(Transform trans , int pos)
	{
		// Runs the coroutine version with history recording on.
		StartCoroutine(setMenu(trans,pos,true));
	}
	/// <summary>
	/// backMenu passes false so revisiting an entry does not push it again.
	/// </summary>
	public IEnumerator setMenu(Transform trans , int pos , bool keepHistory)
	{
		if(keepHistory)
		{
			selectUI nowSelectUI = new selectUI();
			nowSelectUI.UI = trans;
			nowSelectUI.pos = pos;
			SelectHistory.Push(nowSelectUI);
		}
		// Menu root goes to x = pos at depth 9.28; the camera and penguin then head there.
		trans.localPosition = new Vector3(pos,0,9.28f);
		if(lastUI) waitForHideObj = lastUI;
		lastUI = trans;
		penguinGoto = trans;
		camGoto = pos;
		switch(lastUI.name)
		{
		case "Game":
			StartCoroutine(helpInfo("Transversely sliding the screen to turn page up/down, click buttons to enter corresponding options."));
			// Arrows follow the list menu; slipMenu(0) sets their visibility for the current
			// scroll position.
			arrowRoot.position = lastUI.position;
			StartCoroutine(autoSelLevel());
			slipMenu(0);
			break;
		case "Level":
			StartCoroutine(helpInfo("Transversely sliding the screen to turn page up/down, click buttons to enter corresponding options."));
			arrowRoot.position = lastUI.position;
			slipMenu(0);
			break;
		case "Option":
			StartCoroutine(helpInfo("Game Option & Help & Information."));
			break;
		case "Main":
			StartCoroutine(helpInfo("Welcome to 'Spin Penguin' world, we do hope you have a really happy time here."));
			break;
		}
		if(waitForHideObj)
		{//上一个菜单离开画面后归位 reset last menu when out of screen
			Transform lastUIis = waitForHideObj;
			// Polls every half second until the camera is 1.5 away from the old root, then resets
			// it; a newer setMenu replacing waitForHideObj ends this wait.
			while(Vector2.Distance(waitForHideObj.position,cam.transform.position) < 1.5f)
			{
				yield return new WaitForSeconds(0.5f);
				if(lastUIis != waitForHideObj) yield break;
			}
			waitForHideObj.localPosition = Vector3.zero;
		}
	}
	//记录菜单  save menu
	public void saveMenu(Transform trans , int pos)
	{
		// Records a menu in history without placing or showing it.
		selectUI nowSelectUI = new selectUI();
		nowSelectUI.UI = trans;
		nowSelectUI.pos = pos;
		SelectHistory.Push(nowSelectUI);
	}
	//返回上一个菜单  back menu
	public void backMenu()
	{
		selectMenu = null;
		// The first entry is never popped; e.g. Main, Game, Level becomes Main, Game and Game is
		// shown at 2.
		if(SelectHistory.length > 1)
		{
			SelectHistory.Pop();
			selectUI lastSelect = (selectUI)SelectHistory[SelectHistory.length - 1];
			StartCoroutine(setMenu(lastSelect.UI,lastSelect.pos,false));
		}
	}

	//帮助信息跑马灯  help info
	public IEnumerator helpInfo(string info)
	{
		// The doubled text lets the scroll loop seamlessly; the collider is removed and re-added a
		// frame later so its bounds fit the new text.
		posX = 1;
		Destroy(helpText.gameObject.collider);
		helpText.transform.localPosition = new Vector3(1.28f,0,0);
		helpText.text = info + "        " + info;
		yield return new WaitForEndOfFrame();
		if(!helpText.gameObject.collider)
		{
			BoxCollider col = (BoxCollider)helpText.gameObject.AddComponent(typeof(BoxCollider));
			// Bound is minus half the box width, which is roughly the width of one copy.
			posX = -col.bounds.extents.x;
			while(posX < 0)
			{
				Vector3 helpPos = helpText.transform.localPosition;
				// Text drifts left at 0.38 per second; once past the bound it jumps right by the
				// half width plus 0.1, e.g. with extents 3 from -3.001 to 0.099, so the second
				// copy takes the first one's place.
				if(helpPos.x < posX)
					helpPos.x = helpPos.x - (posX - 0.1f);
				else
					helpPos.x = helpPos.x - 0.38f*Time.deltaTime;
				helpText.transform.localPosition = helpPos;
				yield return new WaitForEndOfFrame();
			}
		}
	}

	//菜单选关卡  touch level
	public void touchLevel(GameObject obj)
	{
		// nowMonth becomes the tapped object's index in allLevels.
		nowMonth = 0;
		foreach(GameObject ob in allLevels){
			if(obj == ob){
				break;
			}
			nowMonth++;
		}
		// Saved so the list returns to this scroll after a game.
		keepMonthRootX = levelRoot.localPosition.x;//储存重点位置
		makeDayList(true);
		setMenu(UI_level,4);
	}

	//自动选关卡 auto select level
	public IEnumerator autoSelLevel()
	{
		// Only for the Game menu: after a frame it treats the first active month as tapped once.
		if(lastUI.name == "Game"){
			selectMenu = null;
			yield return new WaitForEndOfFrame();
			foreach(GameObject obj in allLevels){
				if(obj.active){
					StartCoroutine(whatMenu(obj));
					break;
				}
			}
		}
	}

	//制作关卡选单 make level menu
	public void makeLevelList(bool hide)
    {
        // E.g. 12 months give 11 * 1.8 = 19.8.
        levelRootLen = (data.LevelSuite.Length - 1) * monthdis;
        if (hide)
            levelRoot.localPosition = new Vector3(levelRootStart, levelRoot.localPosition.y, levelRoot.localPosition.z);//hide to left
        else
            levelRoot.localPosition = new Vector3(keepMonthRootX, levelRoot.localPosition.y, levelRoot.localPosition.z);
        // The first month reuses the template; the others are clones parented to the root and
        // offset by i * monthdis.
        int i = 0;
        foreach (monthInfo Lev in data.LevelSuite)
        {
            GameObject loadLevel = null;
            if (i == 0)
            {
                loadLevel = this.level;
            }
            else
            {
                loadLevel = Instantiate(this.level, this.level.transform.position, this.level.transform.rotation) as GameObject;
                loadLevel.name = this.level.name;
                loadLevel.transform.parent = levelRoot;
                var x = (loadLevel.transform.localPosition.x + i * monthdis);
                loadLevel.transform.localPosition = new Vector3(x, loadLevel.transform.localPosition.y, loadLevel.transform.localPosition.z);
            }
            allLevels.Push(loadLevel);
            // Star text is earned over possible, e.g. "5/30" for ten days at three stars each.
            setMonthInfo(loadLevel, Lev.month.ToString(), Lev.score.ToString(), (Lev.star + "/" + (Lev.days.Length * 3)), Lev.@lock);
            var dis = Mathf.Abs(loadLevel.transform.position.x - UI_game.transform.position.x);
            // Months over 0.8 from the Game root start hidden.
            if (dis > 0.8f)
                loadLevel.SetActiveRecursively(false);
            i++;
        }
    }
	public void setMonthInfo(GameObject obj , string month , string score , string star , bool @lock)
	{
		// Children are matched by name; the lock child is turned to 0 degrees when locked and 180
		// when open.
		for (int i = 0;i < obj.transform.childCount ; i++){
			Transform child = obj.transform.GetChild(i);
			TextMesh text = null;
			switch(child.name)
			{
			case "month":
				text = (TextMesh)child.GetComponent(typeof(TextMesh));
				text.text = month;
				break;
			case "score":
				text = (TextMesh)child.GetComponent(typeof(TextMesh));
				text.text = score;
				break;
			case "star":
				text = (TextMesh)child.GetComponent(typeof(TextMesh));
				text.text = star;
				break;
			case "lock":
				if(@lock) child.localEulerAngles = new Vector3(child.localEulerAngles.x,0,child.localEulerAngles.z);
				else child.localEulerAngles = new Vector3(child.localEulerAngles.x,180,child.localEulerAngles.z);
				break;
			}
		}
	}

	//reset game
	public IEnumerator resetGame(GameObject obj)
    {
        // Removing the collider stops the button from being tapped again.
        Destroy(obj.collider);
        playSound(resetAC);
        // Clones are destroyed and the template kept, then the list is rebuilt from the reset
        // data.
        foreach (GameObject month in allLevels)
        {
            if (month == level)
            {
                month.SetActiveRecursively(true);
            }
            else
            {
                Destroy(month);
            }
        }
        allLevels = new Array();
        data.script.resetGame();
        makeLevelList(true);
        Game.save();
        StartCoroutine(helpInfo("Game Data Clear!"));
        // Forces the day list to rebuild on the next month tap.
        lastChooseMonth = -1;
        // Shrinks at 6 per second (about 1/6 s from scale 1), then destroys the button.
        while (obj.transform.localScale.x > 0)
        {
            obj.transform.localScale -= new Vector3(6, 6, 6) * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        Destroy(obj);
        Transform musicT = GameObject.Find("Option/Music").transform;
        Transform helpT = GameObject.Find("Option/Help").transform;
        // Slides Option/Help up at height * 0.0038 per second (about 3.65 at 960 pixels) into the
        // Music row's y, then snaps.
        var movement = Screen.height * 0.0038f;
        while (helpT.localPosition.y < musicT.localPosition.y)
        {
            Vector3 g = helpT.localPosition;
            g.y = helpT.localPosition.y + movement * Time.deltaTime;
            helpT.localPosition = g;
            yield return new WaitForEndOfFrame();
        }
        Vector3 x = helpT.localPosition;
        x.y = musicT.localPosition.y;
        helpT.localPosition = x;
    }

	//切换关卡天数 touch day
	public IEnumerator touchDay(GameObject obj)
	{
		// A y rotation of 0 marks an unlocked day (set in setDayInfo).
		if(obj.transform.localEulerAngles.y == 0){
			playSound(touchS);
			canTouchOn = false;
			// Idle stops further walking; waiting for the walk clip to end keeps the transition
			// from cutting off a step.
			nowAnima = "idle";//可以走后再去play day game聚集idle state
			keepDayRootX = dayRoot.localPosition.x;//储存重点位置
			while(penguinAnima.IsPlaying("walk"))
				yield return new WaitForEndOfFrame();
			//进入之前的特效
			mask.materials = maskMs;
			loading.gameObject.active = true;
			Color setColor = new Color(1,1,1,0);
			// Fades the mask and loading model in at 3.8 per second (about 0.26 s) before loading
			// the Game scene.
			while(setColor.a < 1){
				setColor.a += 3.8f*Time.deltaTime;
				mask.materials[1].SetColor("_TintColor",setColor);
				loading.material.SetColor("_Color",new Color(0.5f, 0.5f, 0.5f, setColor.a));
				yield return new WaitForEndOfFrame();
			}
			Application.LoadLevel("Game");
		}
	}
	//选择天数 select day
	public void selectDay(GameObject obj)
	{
		// Locked days keep this message and leave nowDay unchanged.
		string info = "You can not play this level now!";
		if(obj.transform.localEulerAngles.y == 0){
			nowDay = 0;
			foreach(GameObject ob in allDays){
				if(obj == ob){
					break;
				}
				nowDay++;
			}
			// Sets the player's level id for the Game scene.
			var dayI = data.LevelSuite[nowMonth].days[nowDay];
			data.Player.level.id = dayI.id;
			if(dayI.info.star > 0)
			{
				//已经玩过的信息
				info = "Total course is [L] meters, score [S]([R]%), combo [C]. Challenge [N] meters again.";
				info = info.Replace("[S]",dayI.info.score.ToString()).Replace("[L]",dayI.info.length.ToString()).Replace("[C]",dayI.info.combo.ToString()).Replace("[R]",dayI.info.rate.ToString());
				if(dayI.info.star > 2) info = info.Replace("[N]",(dayI.info.length + data.LevelPlus).ToString()); else info = info.Replace("[N]",dayI.info.length.ToString());
			}else{
				//没玩过的信息
				info = "Start challenging this level.";
			}
		}
		StartCoroutine(helpInfo(info));
	}
	//制作天数菜单  make day menu
    public void makeDayList(bool newPos)
    {
        // The list is rebuilt only when the month changed; otherwise it keeps its objects and
        // scroll.
        if (lastChooseMonth != nowMonth) lastChooseMonth = nowMonth;
        else return;
        // Scroll range by pages of 12; e.g. 30 days gives 30 / 12 = 2 in integer math, so 2 * 4 *
        // 0.38 = 3.04.
        dayRootLen = Mathf.Ceil(data.LevelSuite[nowMonth].days.Length / 12) * 4 * daydis;
        if (newPos)
            dayRoot.localPosition = new Vector3(dayRootStart, dayRoot.localPosition.y, dayRoot.localPosition.z);//hide to left
        else
            dayRoot.localPosition = new Vector3(keepDayRootX, dayRoot.localPosition.y, dayRoot.localPosition.z);
        // Reactivates the template, which distance hiding may have turned off, and replaces the
        // clones' parent.
        day.SetActiveRecursively(true);
        allDays = new Array();
        Destroy(otherDays);
        otherDays = new GameObject("otherRoot");
        otherDays.transform.parent = dayRoot;
        otherDays.transform.localPosition = Vector3.zero;
        var i = 0;
        var dayList = data.LevelSuite[nowMonth].days;
        // Pages of 12 days as 3 rows by 4 columns; column = j/3 + l and row = k, so day 13 (j 12,
        // k 0, l 1) lands in column 5 at x + 1.9.
        for (var j = 0; j < dayList.Length; j += 12)
        {
            for (var k = 0; k < 3; k++)
            {
                for (var l = 0; l < 4; l++)
                {
                    GameObject loadDay = null;
                    var score = 0;
                    // Break only exits the column loop, but i stays past the end so the remaining
                    // iterations exit too.
                    if (i >= dayList.Length) break;
                    if (i > 0)
                    {
                        loadDay = Instantiate(day, day.transform.position, day.transform.rotation) as GameObject;
                        loadDay.name = day.name;
                        loadDay.transform.parent = otherDays.transform;
                        var x1 = (loadDay.transform.localPosition.x + (j / 3 + l) * daydis);
                        loadDay.transform.localPosition = new Vector3(x1, loadDay.transform.localPosition.y, loadDay.transform.localPosition.z);
                        var y1 = (loadDay.transform.localPosition.y - k * daydis);
                        loadDay.transform.localPosition = new Vector3(loadDay.transform.localPosition.x, y1, loadDay.transform.localPosition.z);
                    }
                    else
                        loadDay = day;
                    if (!dayList[i].@lock && dayList[i].info.star > 0)
                    {
                        // Integer count of extensions played, e.g. (700 - 500) / 100 = 2, plus one
                        // at three stars.
                        score = (dayList[i].info.length - dayList[i].info.sLen) / data.LevelPlus;
                        if (dayList[i].info.star > 2) score++;
                    }
                    // data.test shows every day unlocked.
                    if (data.test)
                        setDayInfo(loadDay, dayList[i].day, dayList[i].info.star, score, false);
                    else
                        setDayInfo(loadDay, dayList[i].day, dayList[i].info.star, score, dayList[i].@lock);
                    allDays.Push(loadDay);
                    var dis = Mathf.Abs(loadDay.transform.position.x - UI_level.transform.position.x);
                    if (dis > 0.8f)
                        loadDay.SetActiveRecursively(false);
                    i++;
                }
            }
        }
        // Refreshes the arrows for the new list length.
        slipMenu(0);
    }
	public void setDayInfo(GameObject obj , int day, int star, int times, bool @lock)
	{
		TextMesh text = null;
		// Locked days are turned 180 degrees and their text is left as is; open days get the day
		// number, the R child shifted by star * 0.0718 (0.2154 at three stars) and an empty Times
		// label when zero.
		if(@lock) obj.transform.localEulerAngles = new Vector3(obj.transform.localEulerAngles.x,180,obj.transform.localEulerAngles.z);
		else{
			obj.transform.localEulerAngles = new Vector3(obj.transform.localEulerAngles.x,0,obj.transform.localEulerAngles.z);
			for (var i = 0;i < obj.transform.childCount ; i++){
				Transform child = obj.transform.GetChild(i);
				switch(child.name)
				{
				case "day":
					text = (TextMesh)child.GetComponent(typeof(TextMesh));
					text.text = day.ToString();
					break;
				case "R":
					var x = star * 0.0718f;
					child.localPosition = new Vector3(x,child.localPosition.y,child.localPosition.z);
					break;
				case "Times":
					text = (TextMesh)child.GetComponent(typeof(TextMesh));
					if(times > 0) text.text = times.ToString();
					else text.text = string.Empty;
					break;
				}
			}
		}
	}
}
