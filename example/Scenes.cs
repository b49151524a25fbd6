// The example's three scenes, built as code: what the scripts look up, with blank placeholder art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Scenes
{
	// the names Sounds.script.play is called with in src/ (spring plays the piece's own name)
	public static readonly string[] SoundNames = {
		"menuOpen", "menuClose", "lostCombo", "jump", "getCoin", "jumpDown", "iceBreak", "spring", "buffer", "treeShack",
		"frogExplode", "resetPlayer", "eggBreak", "inWater", "combo10", "combo50", "readyGo", "win100", "win", "lose" };

	/// <summary>
	/// these names are what Engine.Start is called with, as in Host.Start("Menu"); each maps to the
	/// builder of that scene
	/// </summary>
	public static void Register()
	{
		Engine.AddScene("Menu", Menu);
		Engine.AddScene("Game", Game);
		Engine.AddScene("Editor", Editor);
	}

	// a scene object: its name, parent, local position and components
	public static GameObject Make(string name, Transform parent, Vector3 pos, params Type[] components)
	{
		var go = new GameObject(name);
		// a null parent leaves the object at the root of the scene
		if (parent != null) go.transform.parent = parent;
		// set after the parent, so pos is relative to it (a world position for a root)
		go.transform.localPosition = pos;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}
	/// <summary>
	/// z defaults to 0, the plane of a menu page
	/// </summary>
	static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);
	/// <summary>
	/// one new material per name, kept in the order given, which becomes the renderer's slot order
	/// once assigned
	/// </summary>
	static Material[] Mats(params string[] names) => Array.ConvertAll(names, n => new Material(n));
	// an object drawn with one material of its own name
	static GameObject Solid(string name, Transform parent, Vector3 pos)
	{
		GameObject g = Make(name, parent, pos, typeof(MeshRenderer));
		// the placeholder material carries the object's name, so each solid is told apart by it
		g.renderer.material = new Material(name);
		return g;
	}
	static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
	{
		var b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}
	static TextMesh Text(string name, Transform parent, Vector3 pos, string text)
	{
		var t = Make(name, parent, pos).AddComponent<TextMesh>();
		t.text = text;
		return t;
	}
	// a menu button: a flat box that the menu's ray can hit
	static GameObject Button(string name, Transform page, float x, float y, float w = 0.5f, float h = 0.22f)
	{
		GameObject b = Solid(name, page, V(x, y));
		// thin in z (0.05) so the box stays on its page; w and h are the full size, centred on (x,
		// y)
		Box(b, V(w, h, 0.05f));
		return b;
	}
	/// <summary>
	/// a text turned by 180 faces away from the camera, so Host.Facing drops it until its parent
	/// turns it round again
	/// </summary>
	static void TurnY(Transform t, float y) { t.localEulerAngles = V(0, y, 0); }

	// Menu: the camera at y 0 looks along +z; Menu.setMenu puts the page shown at (pos, 0, 9.28) and sends the others
	// back to the origin, where the camera's ray starts: no button box may cross the line y = 0 of its page
	public static void Menu()
	{
		GameObject cam = Make("Main Camera", null, Vector3.zero, typeof(Camera), typeof(AudioSource));
		cam.tag = "MainCamera";
		// at 9.28 away a 10 degree field is 2 × 9.28 × tan 5° ≈ 1.62 high
		cam.camera.fieldOfView = 10; // a page 2.2 wide and 1.6 high at its distance
		Transform ct = cam.transform;
		// the mask is nearer the camera than loading (0.5 against 0.6); its slots hold maskClear
		// then maskFull
		var mask = Solid("mask", ct, V(0, 0, 0.5f)).GetComponent<MeshRenderer>();
		Material[] maskMs = Mats("maskClear", "maskFull");
		mask.materials = maskMs;
		var loading = Solid("loading", ct, V(0, 0, 0.6f)).GetComponent<MeshRenderer>();
		// at the pages' depth (9.28), 0.72 below the centre
		GameObject helpRoot = Make("helpRoot", ct, V(0, -0.72f, 9.28f));
		TextMesh helpText = Text("helpText", helpRoot.transform, V(1.28f, 0), "");
		helpText.transform.localScale = Vector3.one * 0.05f; // its measuring collider stays small

		// all four pages start at the origin, where setMenu parks the ones not shown
		Transform main = Make("Main", null, Vector3.zero).transform;
		Transform game = Make("Game", null, Vector3.zero).transform;
		Transform level = Make("Level", null, Vector3.zero).transform;
		Transform option = Make("Option", null, Vector3.zero).transform;

		// Main: logo, sun, Game, Option, More
		Text("title", Button("Logo", main, 0, 0.55f, 0.9f, 0.25f).transform, V(0, 0, -0.03f), "Spin Penguin");
		// a default button is 0.22 high, so at y 0.15 it spans 0.04 to 0.26 and keeps clear of y 0
		Button("Game", main, -0.45f, 0.15f);
		Button("Option", main, 0.45f, 0.15f);
		// 0.18 high at y -0.2, it spans -0.29 to -0.11, below the line
		GameObject more = Button("More", main, 0, -0.2f, 0.4f, 0.18f);
		Transform sun = Solid("sun", Make("sunRoot", main, V(0.8f, 0.6f, 0.1f)).transform, Vector3.zero).transform;
		Transform sunEyes = Solid("sunEyes", sun, V(0, 0, -0.01f)).transform;
		// each of the three sub-pages gets its own Back at the top left, spanning y 0.65 to 0.79
		foreach (Transform page in new[] { game, level, option }) Button("Back", page, -0.9f, 0.72f, 0.25f, 0.14f);

		// Game: the month template, cloned 1.8 apart
		Transform levelRoot = Make("levelRoot", game, Vector3.zero).transform;
		// 0.4 high at y 0.3, the template spans 0.1 to 0.5
		GameObject month = Button("Level", levelRoot, 0, 0.3f, 1.4f, 0.4f);
		Text("month", month.transform, V(-0.45f, 0.08f, -0.03f), "");
		Text("score", month.transform, V(0, -0.08f, -0.03f), "");
		Text("star", month.transform, V(0.45f, -0.08f, -0.03f), "");
		Make("lock", month.transform, V(0, 0, -0.04f), typeof(MeshRenderer)).AddComponent<TextMesh>().text = "locked";
		// arrows, put on the page shown
		GameObject arrowRoot = Make("arrows", null, Vector3.zero);
		// the arrows span y -0.15 to 0.15, across the line parked pages must keep clear of; they
		// belong to no page and start inactive
		GameObject arrowR = Button("R", arrowRoot.transform, 0.95f, 0, 0.15f, 0.3f);
		GameObject arrowL = Button("L", arrowRoot.transform, -0.95f, 0, 0.15f, 0.3f);
		arrowRoot.SetActiveRecursively(false);

		// Level: the day template, 12 to a page (4 x 3, 0.38 apart)
		Transform dayRoot = Make("dayRoot", level, Vector3.zero).transform;
		// at 0.28 high each row keeps clear of y 0: 0.17 spans 0.03 to 0.31 and -0.21 spans -0.35
		// to -0.07
		GameObject day = Button("Day", dayRoot, 0, 0.55f, 0.3f, 0.28f); // rows at 0.55, 0.17, -0.21
		Text("day", day.transform, V(0, 0.05f, -0.03f), "");
		Solid("R", day.transform, V(0, -0.1f, -0.03f)); // the star bar
		Text("Times", day.transform, V(-0.1f, -0.1f, -0.03f), "");
		// behind the day at z +0.03 and turned away, so at most one of front and back faces the
		// camera
		TurnY(Text("back", day.transform, V(0, 0, 0.03f), "locked").transform, 180); // seen when the day is turned

		// Option
		GameObject music = Button("Music", option, -0.45f, 0.35f);
		Transform musicT = Text("musicT", music.transform, V(0, 0, -0.03f), "music on").transform;
		// a child of musicT, so turning musicT by 180 swaps which of "music on" and "music off"
		// faces the camera
		TurnY(Text("off", musicT, V(0, 0, 0.01f), "music off").transform, 180);
		Button("Reset", option, 0.45f, 0.35f);
		Button("Editor", option, -0.45f, -0.2f);
		Button("Help", option, 0.45f, -0.2f);
		// the small buttons are 0.16 high at y -0.45, clear of y 0; Editor and Help at -0.2 span
		// -0.31 to -0.09
		Button("Review", option, -0.6f, -0.45f, 0.35f, 0.16f);
		Button("Feedback", option, 0, -0.45f, 0.35f, 0.16f);
		Button("Mail", option, 0.6f, -0.45f, 0.35f, 0.16f);

		// the penguin walks below the buttons; the logo's ground under it
		GameObject groundGo = Solid("ground", null, V(0, -0.66f, 9.3f));
		Box(groundGo, V(6, 0.05f, 1)); // stands the penguin, out of the menu's ray
		// layer 2 is Unity's Ignore Raycast layer
		groundGo.layer = 2;
		Transform ground = groundGo.transform;
		GameObject penguin = Make("penguin", null, V(0, -0.6f, 9.2f), typeof(CharacterController), typeof(AudioSource), typeof(Animation), typeof(SkinnedMeshRenderer));
		penguin.transform.localScale = Vector3.one * 0.12f;
		// local y 1 under a scale of 0.12 puts pant 0.12 above the penguin's origin
		GameObject pant = Make("pant", penguin.transform, V(0, 1, 0), typeof(Animation));

		// the Menu component gets every object it is handed from here; a field not set stays null
		var m = Make("Menu", null, Vector3.zero).AddComponent<Menu>();
		m.sun = sun; m.sunEyesT = sunEyes; m.ground = ground;
		m.penguin = penguin.GetComponent<CharacterController>();
		m.penguinAnima = penguin.animation; m.pantAnima = pant.animation;
		m.pantS = new AudioClip("pant"); m.touchS = new AudioClip("touch"); m.resetAC = new AudioClip("reset");
		m.cam = cam;
		m.arrowRoot = arrowRoot.transform; m.arrowR = arrowR; m.arrowL = arrowL;
		m.moreGame = more;
		m.musicT = musicT;
		m.UI_main = main; m.UI_game = game; m.UI_level = level; m.UI_option = option;
		m.helpRoot = helpRoot.transform; m.helpText = helpText;
		m.levelRoot = levelRoot; m.level = month;
		m.loading = loading; m.mask = mask; m.maskMs = maskMs;
		m.dayRoot = dayRoot; m.day = day;
	}

	public static void Game() { Course(false); }
	// the Game scene with EditorC on the player in place of PlayerC
	public static void Editor() { Course(true); }

	// a course piece (LM.profabs): a root on the tube's axis, its first child on the floor holding the trigger
	static GameObject Piece(string name, string tag, bool rootAnimation = false, bool childAnimation = false)
	{
		GameObject root = Make(name, null, Vector3.zero);
		if (rootAnimation) root.AddComponent<Animation>();
		// the floor's inner face is at y -5, so a unit box centred at -4.5 spans -5 to -4 and
		// rests on it
		GameObject c = Solid(name, root.transform, V(0, -4.5f, 0));
		c.tag = tag;
		// a trigger, so the player passes through and the touch is reported rather than blocked
		Box(c, Vector3.one, true);
		if (childAnimation) c.AddComponent<Animation>();
		return Engine.Asset(root);
	}
	// a lap gate: its child (at y 0, which LM keeps) covers the whole section of the tube
	static GameObject Gate(string name, string tag, string banner)
	{
		GameObject root = Make(name, null, Vector3.zero);
		GameObject c = Make(name, root.transform, Vector3.zero);
		c.tag = tag;
		// 12 by 12 covers the tube's full 10 across (radius 5), so the gate is crossed wherever
		// the player is in the tube
		Box(c, V(12, 12, 1), true);
		Text("banner", c.transform, V(0, -3, 0), banner);
		return Engine.Asset(root);
	}

	// Game and Editor: the course runs inside a tube of radius 5 around the z axis toward -z; the penguin stays at z 0
	static void Course(bool editor)
	{
		var sounds = Make("Sounds", null, Vector3.zero).AddComponent<Sounds>();
		// one clip per entry of SoundNames, in the same order and named alike
		sounds.clips = Array.ConvertAll(SoundNames, n => new AudioClip(n));

		// camera: CamC puts it at camPoss (which turns with menuT) and looks at the view point
		Transform menuT = Make("menuT", null, Vector3.zero).transform;
		// camPoss turns with menuT about the z axis, swinging the camera round the tube, 2 below
		// and 7 behind the centre
		Transform camPoss = Make("camPoss", menuT, V(0, -2, -7)).transform;
		// 0.5 above the floor's inner face at -5; the player is put here too
		Transform viewPoint = Make("viewPoint", null, V(0, -4.5f, 0)).transform;
		// only the start; CamC moves and aims the camera every frame
		GameObject cam = Make("Main Camera", null, camPoss.position, typeof(Camera), typeof(AudioSource));
		cam.tag = "MainCamera";
		cam.transform.LookAt(viewPoint.position);
		Transform ct = cam.transform;
		Transform dock = Make("dock", ct, Vector3.zero).transform;
		// 5 ahead of the camera on dock, which CamC turns against menuT's z
		TextMesh scoreT = Text("score", dock, V(-2.4f, 2.2f, 5), "0");
		TextMesh rateT = Text("rate", dock, V(2.4f, 2.2f, 5), "0%");
		// CamC pulls sunEyes from the sun toward the player; the eyes start 0.1 in front of it
		Transform sunEyes = Solid("sunEyes", Make("sun", ct, V(3, 2.6f, 9), typeof(Animation)).transform, V(0, 0, -0.1f)).transform;
		var mask = Solid("mask", ct, V(0, 0, 0.5f)).GetComponent<MeshRenderer>();
		Material normalMask = new Material("normalMask"), lightMask = new Material("lightMask");
		// normalMask in slot 0, lightMask in slot 1; SceneC is handed both as well
		mask.materials = new[] { normalMask, lightMask };
		var loading = Solid("loading", ct, V(0, 0, 0.6f)).GetComponent<MeshRenderer>();
		GameObject helpRoot = Make("helpRoot", ct, V(0, 5, 6));
		Text("help", helpRoot.transform, Vector3.zero, "Space or a touch: jump. Tilt: roll.");
		var camC = cam.AddComponent<CamC>();
		camC.menuT = menuT; camC.camPossT = camPoss; camC.viewPointT = viewPoint; camC.dockT = dock; camC.sunEyesT = sunEyes;

		// the finish panel in front of the camera: GameFinish's root is its own object, so that hiding it after "ready go"
		// lets the finish gate's SetActiveRecursively(true) enable it again
		GameObject finishRoot = Make("finishRoot", ct, V(0, 0, 4));
		GameObject finish = Solid("finish", finishRoot.transform, Vector3.zero); // GameFinish's root: the panel that fades
		Transform pt = finish.transform;
		GameObject readyGo = Make("readyGo", pt, V(0, 0.5f, -0.05f), typeof(Animation));
		readyGo.AddComponent<TextMesh>().text = "READY GO";
		GameObject winPad = Make("winPad", pt, Vector3.zero);
		Transform wt = winPad.transform;
		GameObject starLite = Solid("starLite", null, Vector3.zero), starDark = Solid("starDark", null, Vector3.zero);
		starLite.AddComponent<TextMesh>().text = "*";
		starDark.AddComponent<TextMesh>().text = "-";
		var gf = finish.AddComponent<GameFinish>();
		gf.root = finish; gf.winPad = winPad;
		gf.date = Text("date", pt, V(-0.9f, 1.5f, -0.05f), "");
		gf.day = Text("day", pt, V(0.9f, 1.5f, -0.05f), "");
		gf.lapLen = Text("lapLen", pt, V(0, 1.2f, -0.05f), "");
		gf.nowScore = Text("nowScore", wt, V(-0.9f, 0.1f, -0.05f), "");
		gf.highScore = Text("highScore", wt, V(0.9f, 0.1f, -0.05f), "");
		gf.lapNext = Text("lapNext", wt, V(0, -0.7f, -0.05f), "");
		gf.nowStarPos = Make("nowStar", wt, V(-1.2f, -0.3f, -0.05f)).transform;
		gf.highStarPos = Make("highStar", wt, V(0.7f, -0.3f, -0.05f)).transform;
		gf.scoreRate = Solid("scoreRate", wt, V(0, 0.8f, -0.05f)).GetComponent<MeshRenderer>();
		gf.button = new Transform[3];
		string[] names = { "Quit", "Restart", "Next" };
		for (int i = 0; i < 3; i++)
		{
			// Quit, Restart and Next at x -1.2, 0 and 1.2
			gf.button[i] = Solid(names[i], pt, V(-1.2f + 1.2f * i, -1.4f, -0.05f)).transform;
			gf.button[i].gameObject.AddComponent<TextMesh>().text = names[i];
		}
		gf.cam = cam.camera;
		gf.starLite = Engine.Asset(starLite); gf.starDark = Engine.Asset(starDark);
		gf.button3M = new Material("next"); gf.button3MGray = new Material("nextGray");
		gf.highScoreM = new Material("highScore"); gf.passM = new Material("pass"); gf.failedM = new Material("failed");
		gf.readyGoAnima = readyGo.animation;

		var sc = Make("SceneC", null, Vector3.zero).AddComponent<SceneC>();
		sc.BGAudio = cam.audio; sc.scoreT = scoreT; sc.rateT = rateT; sc.finishRoot = finishRoot;
		sc.loading = loading; sc.helpRoot = helpRoot; sc.mask = mask; sc.lightMask = lightMask; sc.normalMask = normalMask;
		// every public GUIStyle field of SceneC gets a style named after the field, so none is
		// left null
		foreach (FieldInfo f in typeof(SceneC).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(GUIStyle)) f.SetValue(sc, new GUIStyle { name = f.Name });

		// the tube: a ring of 36 solid boxes whose inner faces are at radius 5
		Transform tube = Make("tube", null, Vector3.zero).transform;
		var ice = Solid("ice", tube, Vector3.zero).GetComponent<MeshRenderer>();
		// 36 boxes 10 degrees apart make the full ring
		for (int i = 0; i < 36; i++)
		{
			Quaternion q = Quaternion.Euler(0, 0, i * 10);
			// centre at radius 5.15 with half a thickness of 0.15, so the inner face is at radius
			// 5
			GameObject floor = Make("floor", tube, q * V(0, -5.15f, 0));
			floor.transform.localRotation = q;
			floor.layer = 2; // out of the Editor's ray
			// width 0.95 is more than the 2π × 5 / 36 ≈ 0.87 of arc each box covers, so neighbours
			// overlap and the ring has no gaps; 200 long along z
			Box(floor, V(0.95f, 0.3f, 200));
		}
		Make("sky", null, V(0, 0, 60), typeof(MeshRenderer), typeof(UV_anima));

		var lm = Make("LM", null, Vector3.zero).AddComponent<LM>();
		lm.profabRoot = Make("profabRoot", null, Vector3.zero);
		lm.profabs = new[] {
			Piece("coin", "Coin"), Piece("helmet", "Items"), Piece("wing", "Items"), Piece("tree", "Block", rootAnimation: true),
			Piece("frog", "Block", childAnimation: true), Piece("iceberg", "Break"), Piece("spring", "Spring", rootAnimation: true),
			Piece("buffer", "Buffer", childAnimation: true), Piece("platform", "Platform"), Piece("hole", "Hole") };
		lm.lanpsStart = Gate("lapsStart", "Start", "START");
		lm.lanpsEnd = Gate("lapsEnd", "Finish", "FINISH");
		// start is 20 up the course from the penguin, end just past it at -1, del further past at
		// -6
		lm.start = Make("start", null, V(0, 0, 20)).transform;
		lm.end = Make("end", null, V(0, 0, -1)).transform;
		lm.del = Make("del", null, V(0, 0, -6)).transform;
		lm.iceShader = Mats("ice", "grid1", "grid2", "grid3");
		lm.iceMat = ice;

		// the combo sign: comboNowT sits on the object whose material Combo fades
		GameObject comboGo = Make("Combo", null, Vector3.zero);
		GameObject comboRoot = Make("comboRoot", comboGo.transform, V(0, 1, 0), typeof(Animation));
		GameObject comboWord = Solid("combo", comboRoot.transform, Vector3.zero);
		TextMesh comboNowT = comboWord.AddComponent<TextMesh>();
		GameObject bubble = Make("bubble", comboWord.transform, V(0, 0.5f, 0), typeof(Animation));
		var combo = comboGo.AddComponent<Combo>();
		combo.combo = comboWord; combo.comboNowT = comboNowT; combo.root = comboRoot;
		// the back plate is a SkinnedMeshRenderer; Combo fades its material along with the word's
		combo.comboM = Make("comboBack", comboRoot.transform, V(0, 0, 0.05f), typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		combo.R = Make("R", comboRoot.transform, Vector3.zero).transform;
		combo.bubble = bubble; combo.bubbleT = Text("bubbleT", bubble.transform, Vector3.zero, "");

		// the penguin at the view point, its shadow (turned under it, with the floor's one Ground trigger), the broken egg and the splash
		Transform shadow = Make("shadow", null, Vector3.zero).transform;
		// 0.05 above the floor face, so the shadow lies just over the ice
		Solid("shadowMesh", shadow, V(0, -4.95f, 0));
		GameObject ground = Make("ground", shadow, V(0, -5.05f, 0));
		ground.tag = "Ground";
		ground.layer = 2;
		// centred at -5.05 and 0.7 high, it spans -5.4 to -4.7, through the floor face and 0.3
		// above it; layer 2 keeps it out of the Editor's ray
		Box(ground, V(2.75f, 0.7f, 200), true);
		GameObject egg = Make("eggBreak", null, Vector3.zero);
		var shells = new Rigidbody[2];
		for (int i = 0; i < 2; i++)
		{
			// the two shells sit side by side at x -0.1 and 0.1
			GameObject s = Solid("shell", egg.transform, V(i * 0.2f - 0.1f, 0, 0));
			Box(s, V(0.2f, 0.2f, 0.2f));
			shells[i] = s.AddComponent<Rigidbody>();
		}
		// the egg and the splash start inactive; PlayerC is handed both
		egg.SetActiveRecursively(false);
		GameObject water = Solid("dropInWater", null, Vector3.zero);
		water.AddComponent<TextMesh>().text = "splash";
		water.SetActiveRecursively(false);
		// at the view point, y -4.5, the height of the pieces' triggers
		GameObject player = Make("Player", null, viewPoint.position, typeof(Rigidbody), typeof(Animation), typeof(SkinnedMeshRenderer));
		player.tag = "Player";
		Box(player, V(0.5f, 0.5f, 0.5f));
		// the same material object goes to the renderer and to PlayerC.norM
		Material norM = new Material("penguin");
		player.renderer.material = norM;
		// only one of EditorC and PlayerC is added to the player
		if (editor)
		{
			var ec = player.AddComponent<EditorC>();
			ec.selectM = new Material("select"); ec.myShadow = shadow; ec.nullS = new GUIStyle { name = "nullS" };
		}
		else
		{
			var pc = player.AddComponent<PlayerC>();
			pc.myShadow = shadow; pc.anima = player.animation; pc.mat = player.GetComponent<SkinnedMeshRenderer>();
			pc.norM = norM; pc.helM = new Material("penguinHelmet"); pc.wingM = new Material("penguinWing");
			pc.jumpDust = Engine.Asset(Solid("jumpDust", null, Vector3.zero));
			pc.iceBreak = Engine.Asset(Solid("iceBreak", null, Vector3.zero));
			pc.eggBreak = egg; pc.shells = shells; pc.dropInWater = water;
		}
	}
}

// Runs the typed commands: input for the next frames, then frames, then what changed on screen.
// Run returns the lines the host printed (the engine's own lines, sounds and logs, go to the console).
public class Host
{
	public TextWriter Out = Console.Out; // where the host's lines go too
	/// <summary>
	/// run after Start and after each command except wait, show, quit, blank or unknown ones
	/// </summary>
	public float Settle = 1;             // seconds run after each command so its result shows
	public bool Quit { get; private set; }
	/// <summary>
	/// the name and text last reported for each TextMesh, to tell new, changed and gone texts apart
	/// </summary>
	Dictionary<TextMesh, (string name, string text)> seen = new Dictionary<TextMesh, (string, string)>();
	string lastScene, lastState;
	StringBuilder report = new StringBuilder();

	public Host() { Scenes.Register(); }

	// src/Assets, found from the current folder or the program's folder upward
	public static string FindAssets()
	{
		// the current folder is tried first, then the program's; each is walked up to the drive's
		// root
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return Path.Combine(d.FullName, "src", "Assets");
		// this fallback is returned even when it does not exist
		return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets");
	}

	public string Start(string scene = "Menu")
	{
		// cleared first, so what is returned holds only this call's lines
		report.Clear();
		Engine.Start(scene);
		Engine.Run(Settle);
		return Changes();
	}

	public string Run(string line)
	{
		report.Clear();
		line = line.Trim();
		// blank and # lines do nothing: no echo and no frames
		if (line.Length == 0 || line.StartsWith("#")) return "";
		int sp = line.IndexOf(' ');
		// "tap Level 2" gives cmd "tap", arg "Level 2" and a {"Level", "2"}
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Say("> " + line);
		try
		{
			switch (cmd)
			{
			case "tap": Tap(arg); break;
			case "slide":
				{ float dx = F(a, 0); Input.mousePosition = Centre; Input.Press(KeyCode.Mouse0); Engine.Frame();
				Input.mousePosition = Centre + new Vector3(dx, 0, 0); Input.Release(KeyCode.Mouse0); Engine.Frame(); }
				break;
			case "click": Click(arg); break;
			// down and up in separate frames so both are seen
			case "key": { KeyCode k = Key(arg); Input.Press(k); Engine.Frame(); Input.Release(k); Engine.Frame(); break; }
			// press and release hold a key across commands until it is released
			case "press": Input.Press(Key(arg)); break;
			case "release": Input.Release(Key(arg)); break;
			case "drag":
				Input.SetAxis("Mouse X", F(a, 0)); Input.SetAxis("Mouse Y", F(a, 1));
				Input.mousePosition += new Vector3(F(a, 0), F(a, 1), 0);
				Engine.Frame(); break;
			case "tilt":
				// 0 degrees gives (0, -1, 0), gravity straight down; 90 gives (1, 0, 0)
				float r = F(a, 0) * Mathf.Deg2Rad;
				Input.acceleration = new Vector3(Mathf.Sin(r), -Mathf.Cos(r), 0);
				break;
			case "type": GUI.Type(arg); Engine.Frame(); break;
			// runs S seconds in place of Settle
			case "wait": Engine.Run(F(a, 0)); return Changes();
			// show and quit return before any frame runs
			case "show": Say(Show()); return report.ToString();
			case "quit": Quit = true; return report.ToString();
			default: Say("commands: tap [NAME [N] [twice]], slide DX, click TEXT [N], key KEY, press KEY, release KEY, drag DX DY, tilt DEG, type TEXT, wait S, show, quit"); return report.ToString();
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) { Say("bad argument: " + arg); }
		// after a bad argument the settle time still runs
		Engine.Run(Settle);
		return Changes();
	}

	void Say(string s) { report.AppendLine(s); Out.WriteLine(s); Out.Flush(); }
	/// <summary>
	/// invariant culture, so "0.5" parses the same on any system; a missing argument throws
	/// IndexOutOfRangeException, caught in Run
	/// </summary>
	static float F(string[] a, int i) => float.Parse(a[i], System.Globalization.CultureInfo.InvariantCulture);
	/// <summary>
	/// case-insensitive; an unknown name throws ArgumentException, caught in Run
	/// </summary>
	static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);
	static Vector3 Centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
	static string One(string s) => s.Replace("\n", " / ");

	/// <summary>
	/// the first active "Main Camera" holding a camera, or null when there is none
	/// </summary>
	public static Camera MainCamera() =>
		Engine.objects.Find(g => g.activeInHierarchy && g.camera != null && g.name == "Main Camera")?.camera;
	static Vector3 ScreenOf(Component c) => MainCamera().WorldToScreenPoint(c.transform.position);
	/// <summary>
	/// "A/B" matches an object named B whose parent is named A, at any depth; slashes at either end
	/// are ignored
	/// </summary>
	static bool PathIs(GameObject g, string path)
	{
		string[] names = path.Trim('/').Split('/');
		Transform t = g.transform;
		for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != names[i]) return false;
		return true;
	}
	/// <summary>
	/// z over 0.05 keeps points behind or at the camera out; margin is a fraction of the screen,
	/// 0.1 letting 10% past each edge
	/// </summary>
	static bool OnScreen(Vector3 s, float margin) => s.z > 0.05f && s.x >= -margin * Screen.width && s.x <= (1 + margin) * Screen.width
		&& s.y >= -margin * Screen.height && s.y <= (1 + margin) * Screen.height;
	// reading order: rows of 24 pixels from the top, then left to right
	static int Row(Vector3 s) => (int)Mathf.Floor(-s.y / 24);
	static void Sort<T>(List<T> list) where T : Component =>
		list.Sort((x, y) => { Vector3 a = ScreenOf(x), b = ScreenOf(y); return Row(a) != Row(b) ? Row(a).CompareTo(Row(b)) : a.x.CompareTo(b.x); });
	/// <summary>
	/// true when the component's forward points the same way as the camera's; a text turned by 180
	/// gives false
	/// </summary>
	static bool Facing(Component c) => Vector3.Dot(c.transform.rotation * Vector3.forward, MainCamera().transform.rotation * Vector3.forward) > 0;

	// the active objects named NAME (or A/B) on screen, those with a collider if any, in reading order
	public static List<Transform> OnScreenObjects(string path)
	{
		var all = Engine.objects.FindAll(g => g.activeInHierarchy && PathIs(g, path));
		// when any match has a collider only those are kept, so a button wins over a text of the
		// same name
		if (all.Exists(g => g.collider != null)) all = all.FindAll(g => g.collider != null);
		var list = all.ConvertAll(g => g.transform);
		// without a camera the matches come back unfiltered and unsorted
		if (MainCamera() == null) return list;
		list = list.FindAll(t => OnScreen(ScreenOf(t), 0));
		Sort(list);
		return list;
	}

	// tap NAME [N] [twice]: the mouse pressed and released on it (the Nth on screen), twice a double click; tap alone: a touch at the centre
	void Tap(string arg)
	{
		// " twice" is 6 characters
		bool twice = arg.EndsWith(" twice");
		if (twice) arg = arg.Substring(0, arg.Length - 6);
		if (arg.Length == 0)
		{
			Input.SetTouch(Centre, TouchPhase.Began); Engine.Frame();
			Input.SetTouch(Centre, TouchPhase.Ended); Engine.Frame();
			return;
		}
		int n = 1, sp = arg.LastIndexOf(' ');
		// a trailing number is N only when it parses; TryParse leaves n at 0 on failure, hence the
		// reset to 1
		if (sp > 0 && int.TryParse(arg.Substring(sp + 1), out n)) arg = arg.Substring(0, sp); else n = 1;
		var list = OnScreenObjects(arg);
		// N counts from 1
		if (n < 1 || n > list.Count) { Say("no active '" + arg + "' on screen" + (list.Count > 0 ? " (" + list.Count + " there)" : "")); return; }
		Vector3 s = ScreenOf(list[n - 1]);
		Input.mousePosition = new Vector3(s.x, s.y, 0);
		Say("tap at " + Input.mousePosition);
		// twice makes two press and release pairs, four frames in all
		for (int i = twice ? 2 : 1; i > 0; i--)
		{
			Input.Press(KeyCode.Mouse0); Engine.Frame();
			Input.Release(KeyCode.Mouse0); Engine.Frame();
		}
	}

	// click TEXT [N]: the (Nth) GUI control of the last frame with that text or style name
	void Click(string arg)
	{
		var found = GUI.controls.FindAll(c => c.text == arg);
		int n = 1, sp = arg.LastIndexOf(' ');
		// the whole text is tried first, so a control whose text ends in a number is found as it
		// is; only when none matches is the last word read as N
		if (found.Count == 0 && sp > 0 && int.TryParse(arg.Substring(sp + 1), out n)) found = GUI.controls.FindAll(c => c.text == arg.Substring(0, sp));
		else n = 1;
		if (n < 1 || n > found.Count) { Say("no GUI control '" + arg + "'"); return; }
		Rect r = found[n - 1].rect;
		// the centre of the control's rect
		GUI.Click(new Vector2(r.x + r.width / 2, r.y + r.height / 2));
		Engine.Frame();
	}

	// the texts that can be seen: active, not empty, on screen within 40 units, facing the camera, not faded out
	public static List<TextMesh> VisibleTexts()
	{
		var list = new List<TextMesh>();
		if (MainCamera() == null) return list;
		foreach (GameObject g in Engine.objects)
		{
			var t = g.GetComponent<TextMesh>();
			if (t == null || !g.activeInHierarchy || string.IsNullOrEmpty(t.text) || !Facing(t)) continue;
			Vector3 at = ScreenOf(t);
			// at.z is the distance in front of the camera; texts further than 40 are left out
			if (!OnScreen(at, 0.1f) || at.z > 40) continue;
			bool faded = false;
			// the text's own renderer or any ancestor's at alpha 0 or less hides it, so faded
			// panels and signs drop out
			for (Transform p = g.transform; p != null && !faded; p = p.parent)
				faded = p.gameObject.renderer is Renderer r && r.material.GetColor("_Color").a <= 0;
			if (!faded) list.Add(t);
		}
		Sort(list);
		return list;
	}

	static string State()
	{
		Player p = data.Player;
		return "score " + p.game.score + ", rate " + p.game.rate.ToString("F0") + "%, combo " + p.game.combo + ", star " + p.game.star
			+ ", pause " + p.option.pause + ", gameOver " + p.option.gameOver + ", finish " + p.option.finish
			+ (string.IsNullOrEmpty(p.state.item) ? "" : ", item " + p.state.item);
	}

	// what changed since the last report: the scene, the texts seen, the player
	string Changes()
	{
		// a new scene empties seen, so every text in it is reported as new
		if (Engine.scene != lastScene) { Say("scene: " + Engine.scene); lastScene = Engine.scene; seen.Clear(); }
		var now = VisibleTexts();
		var gone = new List<string>();
		foreach (var kv in seen) if (!now.Contains(kv.Key)) gone.Add(kv.Value.name);
		var next = new Dictionary<TextMesh, (string, string)>();
		foreach (TextMesh t in now)
		{
			// reported when new or when its text changed since the last report
			if (!seen.TryGetValue(t, out var old) || old.text != t.text) Say("  " + t.name + ": " + One(t.text));
			next[t] = (t.name, t.text);
		}
		// the gone names follow the new and changed ones
		if (gone.Count > 0) Say("  gone: " + string.Join(", ", gone));
		seen = next;
		// the player line shows only outside the Menu and only when it differs from the last one
		if (Engine.scene != "Menu" && State() != lastState) Say("  player: " + (lastState = State()));
		return report.ToString();
	}

	// the scene, the texts seen (a line a row), the menu's buttons, the GUI controls, the player and the course
	public string Show()
	{
		var sb = new StringBuilder("scene: " + Engine.scene + "\n");
		// int.MinValue marks that no row has been written yet
		int row = int.MinValue;
		foreach (TextMesh t in VisibleTexts())
		{
			int y = Row(ScreenOf(t));
			// the first text opens "texts:", same-row texts follow two spaces apart, each new row
			// starts an indented line
			sb.Append(y == row ? "  " : row == int.MinValue ? "texts: " : "\n       ").Append(t.name + "=" + One(t.text));
			row = y;
		}
		if (row != int.MinValue) sb.Append("\n");
		if (Engine.scene == "Menu" && MainCamera() != null)
		{
			// every active box collider on screen, the back-facing ones marked (back)
			var taps = Engine.objects.FindAll(g => g.activeInHierarchy && g.collider is BoxCollider).ConvertAll(g => g.transform).FindAll(t => OnScreen(ScreenOf(t), 0));
			Sort(taps);
			sb.Append("buttons: " + string.Join(" ", taps.ConvertAll(t => t.name + (Facing(t) ? "" : "(back)"))) + "\n");
		}
		if (GUI.controls.Count > 0) sb.Append("gui: " + string.Join("  ", GUI.controls.ConvertAll(c => "[" + One(c.text) + "] " + c.rect)) + "\n");
		sb.Append("player: " + State() + ", speed " + data.Player.game.speed.ToString("F2") + ", music " + data.Player.option.music + "\n");
		if (Engine.scene != "Menu" && LM.itemsRoot)
		{
			var count = new SortedDictionary<string, int>();
			Transform root = LM.itemsRoot.transform;
			foreach (GameObject g in Engine.objects)
			{
				Transform pa = g.transform.parent;
				// counted: direct children of itemsRoot and children of its "!new make" children;
				// the "!new make" objects themselves are not
				if (pa == null || g.name == "!new make" || pa != root && !(pa.name == "!new make" && pa.parent == root)) continue;
				count.TryGetValue(g.name, out int c);
				count[g.name] = c + 1;
			}
			var parts = new List<string>();
			foreach (var kv in count) parts.Add(kv.Key + " " + kv.Value);
			// "at" is -z of itemsRoot, e.g. a root at z -12.5 reads 12.5
			sb.Append("course: at " + (-root.position.z).ToString("F1") + ", length " + data.Player.level.lapLen + ", pieces: " + string.Join(", ", parts) + "\n");
		}
		return sb.ToString().TrimEnd('\n');
	}
}
