/*
 * Runs an in-scene level editor: an IMGUI toolbar picks, loads, saves, renames and deletes level
 * text files under Resources/Units, a prefab palette spawns items through LM, and keyCtr turns
 * keyboard and mouse input into selection, dragging, rotation and snapping each frame. Each level
 * item is a child of LM.itemsRoot whose own child 0 is the rendered, clickable object; the
 * parent's local z is the item's track position and the child's local y is its height. Selection
 * lives in allSL and lastSelect: selected objects show only selectM, and their original materials
 * are kept so they can be restored. Saving serializes the scene through getLevelInfo, then reloads
 * the unit list and rebuilds the level from it.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityScript.Lang;

public class EditorC : MonoBehaviour {

	/// <summary>
	/// Set to true in OnEnable.
	/// </summary>
	public static bool on;
	public static EditorC script;
	
	/// <summary>
	/// Filled from LM.script.getItems in Start; an index into this array is both the id written to
	/// saved files and the argument passed to LM.script.inputItem.
	/// </summary>
	private GameObject[] profabs = new GameObject[0];
	public GUIStyle nullS;
	
	private Rect pauseR { get { return RECT.ini(new Rect(0, 0.9f, 1, 0.1f)); } }
	
	/// <summary>
	/// mapName is the live text field, lastMapName the last name loaded (the Load button ignores an
	/// unchanged name), and openMapName the file currently open, which Replace and delete treat as
	/// the existing file.
	/// </summary>
	private string mapName = "";
	private string lastMapName = "";
	private string openMapName = "";
	private Rect mapNameR { get { return RECT.ini(new Rect(0.44375f, 0.01666667f, 0.20625f, 0.06666667f)); } }
	private Rect NextR { get { return RECT.ini(new Rect(0.76875f, 0.01666667f, 0.1f, 0.06666667f)); } }
	private Rect LastR { get { return RECT.ini(new Rect(0.665625f, 0.01666667f, 0.1f, 0.06666667f)); } }
	private Rect monthLR { get { return RECT.ini(new Rect(0.225f, 0.01666667f, 0.1f, 0.06666667f)); } }
	private Rect monthRR { get { return RECT.ini(new Rect(0.325f, 0.01666667f, 0.1f, 0.06666667f)); } }
	private Rect loadR { get { return RECT.ini(new Rect(0.44375f, 0.09375f, 0.20625f, 0.06666667f)); } }
	private Rect saveR { get { return RECT.ini(new Rect(0.225f, 0.09583333f, 0.20625f, 0.06666667f)); } }
	private Rect changeR { get { return RECT.ini(new Rect(0.665625f, 0.09375f, 0.20625f, 0.06666667f)); } }
	private Rect clearR { get { return RECT.ini(new Rect(0.225f, 0.175f, 0.20625f, 0.06666667f)); } }

	/// <summary>
	/// Palette index last spawned; the End key reuses it, and -1 means nothing has been spawned
	/// yet.
	/// </summary>
	private int lastId = -1;
	public Transform myShadow;
	private bool shiftOn = false;
	private bool ctrlOn = false;
	/// <summary>
	/// Click count of the latest mouse event, captured in OnGUI; touchItems lets a double click
	/// select even right after a drag.
	/// </summary>
	private int clickTime = 0;
	private bool inputMultyItemOn = false;
	
	public Material selectM;
	private GameObject lastSelect;
	/// <summary>
	/// Holds selectItem entries pairing a selected object with its original materials; the last
	/// entry becomes lastSelect when another entry is removed.
	/// </summary>
	private Array allSL = new Array();
	/// <summary>
	/// Cleared by Forward and moveItem during a drag, so the mouse release that ends the drag does
	/// not also raycast-select.
	/// </summary>
	private bool canTouch = true;
	/// <summary>
	/// Cancellation flag for moveCamToSelectPos: a new call clears it, so any earlier loop still
	/// running stops at its next check.
	/// </summary>
	private bool moveCamOn = false;
	private double pushTime;
	private float doubleClick = 0.28f;
	private float beMoveGoto = 10;
	
	public void OnEnable () {
		on = true;
		data.Player.option.editor = true;
		data.Player.option.gridSwitch = true;
		
		data.Player.transform = this.transform;
	}
	
	public IEnumerator Start () {
		script = (EditorC)GetComponent("EditorC");
		this.transform.position = data.Player.viewPoint.position;
		Vector3 myPos = myShadow.position;
		myPos.z = transform.position.z;
		myShadow.position = myPos;
		
		data.Player.finishRoot.SetActiveRecursively(false);
		
		yield return new WaitForEndOfFrame();
		profabs = LM.script.getItems();
		// All three names start equal, so Load stays inactive until the text field is edited.
		openMapName = lastMapName = mapName = data.Units[data.Player.level.id].name;
		while (!LM.script) {
			yield return new WaitForEndOfFrame();
		}
		data.Player.camera.audio.Stop();
		LM.script.changeIceTexTo(1);
	}
	
	public void OnGUI() {
		// With a selection, the label shows the last selected item's track position, its world z
		// rotation and how many items are selected.
		if (lastSelect) {
			GUI.Label(pauseR, "Pos >" + lastSelect.transform.parent.localPosition.z.ToString("F2") + "\nRot >" + lastSelect.transform.eulerAngles.z.ToString("F0") + "\nSum >" + allSL.length, nullS);
		} else {
			GUI.Label(pauseR, (data.Player.option.pause == false) ? "Play" : "Pause", nullS);
		}
		
		if (GUI.Button(LastR, "<")) next(true);
		if (GUI.Button(NextR, ">")) next(false);
		if (GUI.Button(monthLR, "<")) mNext(true);
		if (GUI.Button(monthRR, ">")) mNext(false);
		if (GUI.Button(clearR, "Clear")) clearAll();
		
		mapName = GUI.TextField(mapNameR, mapName, 25);
		
		// loadFile also writes lastMapName; reloading the same name therefore needs next, mNext or
		// a save.
		if (GUI.Button(loadR, "Load") && mapName != lastMapName) {
			lastMapName = mapName;
			loadFile();
			
		}
		if (GUI.Button(saveR, "Save")) {
			saveFile();
		}
		if (GUI.Button(changeR, "Replace")) {
			changeFile();
		}
		
		// Buttons are laid out in array order, so i matches the profabs index that inputItem
		// expects.
		if (LM.itemsRoot.transform.position.z <= 5) {
			int i = 0;
			foreach (GameObject pro in profabs) {
				if (GUILayout.Button(pro.name)) {
					lastId = i;
					if (allSL.length != 0) unSelectAll();
					selectObj(LM.script.inputItem(i));
				} 
				i++;
			}
			
			// OnGUI runs several times per frame while GetKeyDown stays true for the whole frame;
			// limiting it to Repaint acts once. End duplicates the selection, or spawns another
			// copy of the last palette item.
			if (Input.GetKeyDown(KeyCode.End) && Event.current.type == EventType.Repaint) {
				if (allSL.length != 0) StartCoroutine(inputMultyItem());
				else if (lastId >= 0) selectObj(LM.script.inputItem(lastId));
			}
			
		}
		
		Event e = Event.current;
		if (e.isMouse) { clickTime = e.clickCount; }
	}
	
	public IEnumerator play() {
		// saveFile runs in full when reached; yielding its bool makes Unity wait one frame before
		// the Game scene loads.
		yield return saveFile();
		Application.LoadLevel("Game");
	}
	
	/// <summary>
	/// true steps back and false steps forward, wrapping around: with 10 units, id 0 goes back to
	/// 9.
	/// </summary>
	public void next(bool state) {
		if (state == true) {
			data.Player.level.id--;
			if (data.Player.level.id < 0) data.Player.level.id = data.Units.Length - 1;
		} else {
			data.Player.level.id ++;
			if (data.Player.level.id >= data.Units.Length) data.Player.level.id = 0;
		}
		mapName = data.Units[data.Player.level.id].name;
		loadFile();
	}
	
	/// <summary>
	/// mapName must look like "number.suffix", or int.Parse or temp[1] throws. The number cycles
	/// through 1..LevelSuite.Length and the suffix is kept: "5.2" with 5 suites steps forward to
	/// "1.2". If no unit has the new name, level.id keeps its value and loadFile rebuilds nothing.
	/// </summary>
	public void mNext(bool state) {
		
		string[] temp = mapName.Split('.');
		int id = int.Parse(temp[0]);
		string tStr = "." + temp[1];
		
		if (state == true) {
			id--;
			if (id < 1) id = data.LevelSuite.Length;
		} else {
			id++;
			if (id > data.LevelSuite.Length) id = 1 ;
		}
		mapName = id + tStr;
		
		int i = 0;
		foreach (unit ua in data.Units) {
			if (ua.name == mapName) {
				data.Player.level.id = i;
				break;
			}
			i++;
		}
		loadFile();
	}
	
	public void clearAll() {
		allSL = new Array();
		lastSelect = null;
		// Destroy is deferred to the end of the frame, so childCount and the child indices stay
		// stable while this loop runs.
		for (int i = 0; i < LM.itemsRoot.transform.childCount; i++) {
			Destroy(LM.itemsRoot.transform.GetChild(i).gameObject);
		}
	}
	
	
	public void Update() {
		data.Player.state.speed = Vector3.Distance(Vector3.zero, this.rigidbody.velocity);
		if (data.Player.state.speed == 0) SceneC.script.fixPlayerPos();
		Vector3 myRot = myShadow.eulerAngles;
		// Angle is 180° minus atan2(x, y) in degrees: at (0,1) the shadow gets 180°, and at (1,0)
		// it gets 90°.
		myRot.z = (Mathf.PI - Mathf.Atan2(this.transform.position.x, this.transform.position.y)) * Mathf.Rad2Deg;
		myShadow.eulerAngles = myRot;
		keyCtr();
	}
	
	public void FixedUpdate () {
		// Keeps the body in the plane of viewPoint: only z rotation survives, z velocity is zeroed
		// and z is pinned.
		this.transform.eulerAngles = new Vector3(0, 0,	transform.eulerAngles.z);
		
		Vector3 v = this.rigidbody.velocity;
		v.z = 0;
		this.rigidbody.velocity = v;
		
		Vector3 pos = this.transform.position;
		pos.z = data.Player.viewPoint.position.z;
		this.transform.position = pos;
	}
	
	
	public void keyCtr() {
		
		// Recomputed every frame; only the right Control key counts as ctrl.
		shiftOn = ctrlOn = false;
		if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) shiftOn = true;
		
		if (Input.GetKey(KeyCode.RightControl)) ctrlOn = true;
		
		if (Input.GetKeyUp(KeyCode.Mouse0)) {
			// Snapping comes before the selection raycast, so dragged items are rounded even if
			// the click then unselects them.
			fixItemPos();
			StartCoroutine(touchItems());
		}
		// PageUp/PageDown shift every item ahead of the player by 3 units (1 with Shift);
		// Insert/Home rotate them by 30° (5° with Shift).
		if (Input.GetKeyDown(KeyCode.PageUp)) {
			moveItems(1);
		}
		if (Input.GetKeyDown(KeyCode.PageDown)) {
			moveItems(-1);
		}
		if (Input.GetKeyDown(KeyCode.Insert)) {
			roteItems(5);
		}
		if (Input.GetKeyDown(KeyCode.Home)) {
			roteItems(-5);
		}
		
		// While paused with a selection, the first press only clears the selection; the next press
		// unpauses.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.RightControl)) {
			if (data.Player.option.pause) {
				if (allSL.length != 0) unSelectAll();
				else data.Player.option.pause = false;
			} else {
				data.Player.option.pause = true;
			}
		}
		
		// With Left Command: S saves (Shift+S renames through changeFile), Delete removes the open
		// file and W opens the Menu scene.
		if (Input.GetKey(KeyCode.LeftCommand)) {
			if (Input.GetKeyDown(KeyCode.S)) {
				if (!shiftOn) saveFile();
				else changeFile();
			}
			
			if (Input.GetKeyDown(KeyCode.Delete)) {
				deleteFile();
			}
			
			if (Input.GetKeyDown(KeyCode.W)) {
				Application.LoadLevel("Menu");
			}
		}
		
		if (allSL.length != 0) {
			if (Input.GetKeyDown(KeyCode.Delete)) {
				foreach (selectItem sL in allSL) {
					// Destroys the item's parent so the whole item goes, not just the highlighted
					// child.
					Destroy(sL.obj.transform.parent.gameObject);
				}
				allSL = new Array();
			}
			
			if (Input.GetKeyDown(KeyCode.UpArrow)) {
				floatItem(0.5f);
			} else if (Input.GetKeyDown(KeyCode.DownArrow)) {
				floatItem(-0.5f);
			}
			
			if (Input.GetKey(KeyCode.Mouse0)) {
				// The Mouse Y axis is negated, so moving the mouse up raises the track position
				// inside moveItem.
				moveItem(-Input.GetAxis("Mouse Y"));
			}
			if (Input.GetKeyUp(KeyCode.Mouse1)) {
				fixItemPos();
			} else if (Input.GetKey(KeyCode.Mouse1)) {
				rotaItem();
			}
		} else {
			if (Input.GetKey(KeyCode.Mouse0)) {
				// Without a selection, a left drag moves the whole level only when vertical mouse
				// motion outweighs horizontal.
				if (Mathf.Abs(Input.GetAxis("Mouse Y")) <= Mathf.Abs(Input.GetAxis("Mouse X"))) {
				} else {
					Forward(Input.GetAxis("Mouse Y"));
				}
			}
		}
	}
	
	public IEnumerator inputMultyItem() {
		// Guards against a second End press starting another copy before this one has finished.
		if (inputMultyItemOn) yield break;
		inputMultyItemOn = true;
		yield return new WaitForEndOfFrame();
		Array newAllSL = new Array();
		selectItem newItem = null;
		foreach (selectItem sl in allSL) {
			newItem = new selectItem();
			// Clones the whole item at its current pose; the clone's child shows selectM, while
			// sl.mat keeps the original materials for restoring later.
			newItem.obj = (GameObject)Instantiate(sl.obj.transform.parent.gameObject, sl.obj.transform.parent.position, sl.obj.transform.parent.rotation);
			// The clone root takes the selected child's name instead of Instantiate's "(Clone)"
			// name; getLevelInfo identifies items by root name.
			newItem.obj.name = sl.obj.name;
			newItem.obj.transform.parent = LM.itemsRoot.transform;
			newItem.obj = newItem.obj.transform.GetChild(0).gameObject;
			newItem.mat = sl.mat;
			newAllSL.Push(newItem);
		}
		// Restores the originals' materials and clears the list; the clones then become the
		// selection, and the last clone becomes lastSelect.
		yield return unSelectAll();
		lastSelect = newItem.obj;
		allSL = newAllSL;
		inputMultyItemOn = false;
	}
	
	
	public IEnumerator touchItems() {
		// A double click overrides the drag block; otherwise a release after a drag only resets
		// canTouch.
		if (clickTime > 1) canTouch = true;
		if (!canTouch) {
			canTouch = true;
		} else {
			Vector2 mPos = Input.mousePosition;
			RaycastHit hit = new RaycastHit();
			Ray rayW = data.Player.camera.ScreenPointToRay(mPos);
			// Raycasts up to 128 units from the camera through the cursor.
			if (Physics.Raycast(rayW, out hit, 128)) {
				
				selectItem nowSL = new selectItem();
				data.Player.option.pause = true;
				nowSL.obj = hit.transform.gameObject;
				
				Array thisMat = new Array(nowSL.obj.renderer.materials);
				// If the hit object already has selectM as its last material, that entry is
				// dropped from the material list recorded for it.
				if ((Material)thisMat[thisMat.length - 1] == selectM) {
					thisMat.Pop();
				}
				nowSL.mat = (Material[])thisMat.ToBuiltin(typeof(Material));
				
				// unSelectAll leaves lastSelect untouched, so clicking the current sole selection
				// toggles it off. With Shift, selectObj toggles the hit object in or out of the
				// group.
				if (!shiftOn) {
					yield return unSelectAll();
					if (lastSelect != nowSL.obj) {
						yield return selectObj(nowSL);
					} else {
						lastSelect = null;
					}
				} else {
					yield return selectObj(nowSL);
				}
				
				if (lastSelect) {
					StartCoroutine(moveCamToSelectPos());
					Acc.fixNowAcc(lastSelect.transform.position);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Used for newly spawned objects: clears the selection, records the current materials as
	/// originals, and selects the object.
	/// </summary>
	public bool selectObj(GameObject obj) {
		unSelectAll();
		selectItem sl = new selectItem();
		sl.obj = obj;
		sl.mat = obj.renderer.materials;
		return selectObj(sl);
	}
	
	/// <summary>
	/// Toggles membership: an object already in allSL is unselected; otherwise its materials are
	/// replaced by selectM alone and it becomes lastSelect.
	/// </summary>
	public bool selectObj(selectItem obj) {
		if (obj.obj.GetComponent(typeof(Animation))) obj.obj.animation.Stop();
		bool selectMark = true;
		foreach (selectItem sl in allSL) {
			if (sl.obj == obj.obj) {
				selectMark = false;
				break;
			}
		}
		if (selectMark) {
			obj.obj.renderer.materials = new Material[] { selectM };
			allSL.Push(obj);
			lastSelect = obj.obj;
			Acc.fixNowAcc(lastSelect.transform.position);
			return true;
		} else {
			return unSelect(obj);
		}
	}
	
	/// <summary>
	/// Restores and removes the first matching entry; lastSelect falls back to the most recently
	/// added remaining entry, or null.
	/// </summary>
	public bool unSelect(selectItem obj) {
		int i = 0;
		foreach (selectItem sl in allSL) {
			if (sl.obj == obj.obj) {
				sl.obj.renderer.materials = sl.mat;
				allSL.RemoveAt(i);
				break;
			}
			i++;
		}
		if (allSL.length != 0) {
			selectItem ssl = (selectItem)allSL[allSL.length - 1];
			lastSelect = ssl.obj;
		} else {
			lastSelect = null;
		}
		return true;
	}
	
	public bool unSelectAll() {
		foreach (selectItem sl in allSL) {
			sl.obj.renderer.materials = sl.mat;
		}
		allSL = new Array();
		return true;
	}
	
	/// <summary>
	/// Clearing the flag and waiting a frame stops any earlier run first. The target root z is 5
	/// minus the item's local z: root 0 and item 12 give -7, moved at -35 per second for 0.2 s,
	/// then set exactly.
	/// </summary>
	public IEnumerator moveCamToSelectPos() {
		moveCamOn = false;
		yield return new WaitForEndOfFrame();
		moveCamOn = true;
		
		Acc.fixNowAcc(lastSelect.transform.position);
		float gotoZ = 5 - lastSelect.transform.parent.localPosition.z;
		
		float movement = (gotoZ - LM.itemsRoot.transform.position.z) * 5;
		float keepTime = Time.time;
		while (moveCamOn && Time.time - keepTime < 0.2f) {
			Vector3 rootPos = LM.itemsRoot.transform.position;
			rootPos.z = LM.itemsRoot.transform.position.z + movement * Time.deltaTime;
			LM.itemsRoot.transform.position = rootPos;
			yield return new WaitForEndOfFrame();
		}
		Vector3 endPos = LM.itemsRoot.transform.position;
		endPos.z = gotoZ;
		LM.itemsRoot.transform.position = endPos;
		beMoveGoto = LM.itemsRoot.transform.position.z;
		moveCamOn = false;
	}
	
	public void Forward(float movement) {
		if (movement != 0) {
			canTouch = false;
			data.Player.option.pause = true;
			Vector3 rootPos = LM.itemsRoot.transform.position;
			// Moving the mouse up moves the level toward negative z.
			rootPos.z = LM.itemsRoot.transform.position.z - movement;
			LM.itemsRoot.transform.position = rootPos;
		}
	}
	
	/// <summary>
	/// Moves every selected parent along the track, clamped at 0, then refocuses the camera on each
	/// call.
	/// </summary>
	public void moveItem(float movement) {
		if (!shiftOn) {
			canTouch = false;
			if (shiftOn) movement *= 3;
			foreach (selectItem sl in allSL) {
				if (sl != null) {
					Vector3 pos = sl.obj.transform.parent.localPosition;
					pos.z = sl.obj.transform.parent.localPosition.z - movement;
					sl.obj.transform.parent.localPosition = pos;
					if (sl.obj.transform.parent.localPosition.z < 0) {
						Vector3 zeroPos = sl.obj.transform.parent.localPosition;
						zeroPos.z = 0;
						sl.obj.transform.parent.localPosition = zeroPos;
					}
				}
			}
			Acc.fixNowAcc(lastSelect.transform.position);
			StartCoroutine(moveCamToSelectPos());
		}
	}
	
	public void rotaItem() {
		if (!shiftOn) {
			// Delta between Acc.nowAngle in degrees and lastSelect's z rotation, rounded to a
			// multiple of 5 (12→10, 13→15), added to every selected item so the group keeps its
			// relative angles.
			float angle = Mathf.Floor((Acc.nowAngle * Mathf.Rad2Deg - lastSelect.transform.eulerAngles.z + 2.5f) / 5) * 5;
			foreach (selectItem sl in allSL) {
				Vector3 rot = sl.obj.transform.parent.eulerAngles;
				rot.z = sl.obj.transform.parent.eulerAngles.z + angle;
				sl.obj.transform.parent.eulerAngles = rot;
			}
			Acc.fixNowAcc(lastSelect.transform.position);
		}
	}
	
	/// <summary>
	/// Changes the child's local y, the saved height, clamped to [-5, 0]: -4.8 minus 0.5 gives -5.
	/// </summary>
	public void floatItem(float movement) {
		foreach (selectItem sl in allSL) {
			if (sl != null) {
				Vector3 pos = sl.obj.transform.localPosition;
				pos.y = sl.obj.transform.localPosition.y + movement;
				sl.obj.transform.localPosition = pos;
				if (sl.obj.transform.localPosition.y > 0) {
					Vector3 topPos = sl.obj.transform.localPosition;
					topPos.y = 0;
					sl.obj.transform.localPosition = topPos;
				} else if (sl.obj.transform.localPosition.y < -5) {
					Vector3 bottomPos = sl.obj.transform.localPosition;
					bottomPos.y = -5;
					sl.obj.transform.localPosition = bottomPos;
				}
			}
		}
	}
	
	public void fixItemPos() {
		foreach (selectItem sl in allSL) {
			if (sl != null) {
				Vector3 pos = sl.obj.transform.parent.localPosition;
				// Rounds to the nearest whole unit (3.5→4) and clamps at 0; the rotation below
				// snaps to the nearest 5° (47.4→45).
				pos.z = Mathf.Floor(sl.obj.transform.parent.localPosition.z + 0.5f);
				sl.obj.transform.parent.localPosition = pos;
				if (sl.obj.transform.parent.localPosition.z < 0) {
					Vector3 zeroPos = sl.obj.transform.parent.localPosition;
					zeroPos.z = 0;
					sl.obj.transform.parent.localPosition = zeroPos;
				}
				
				float angle = Mathf.Floor((sl.obj.transform.parent.eulerAngles.z + 2.5f) / 5) * 5;
				Vector3 rot = sl.obj.transform.parent.eulerAngles;
				rot.z = angle;
				sl.obj.transform.parent.eulerAngles = rot;
			}
		}
	}
	
	public void moveItems(int movement) {
		if (!shiftOn) movement *= 3;
		
		for (int i = 0; i < LM.itemsRoot.transform.childCount; i++) {
			Transform l = LM.itemsRoot.transform.GetChild(i);
			// Only items whose world z is beyond the player's are shifted or rotated.
			if (l.position.z > transform.position.z) {
				Vector3 pos = l.position;
				pos.z = l.position.z + movement;
				l.position = pos;
				Vector3 roundPos = l.position;
				roundPos.z = Mathf.Floor(l.position.z + 0.5f);
				l.position = roundPos;
			}
		}
	}
	
	public void roteItems(int angle) {
		if (!shiftOn) angle *= 6;
		for (int i = 0; i < LM.itemsRoot.transform.childCount; i++) {
			Transform l = LM.itemsRoot.transform.GetChild(i);
			if (l.position.z > transform.position.z) {
				Vector3 rot = l.eulerAngles;
				rot.z = l.eulerAngles.z + angle;
				l.eulerAngles = rot;
				Vector3 roundRot = l.eulerAngles;
				roundRot.z = Mathf.Floor(l.eulerAngles.z + 0.5f);
				l.eulerAngles = roundRot;
			}
		}
	}
	
	public void loadFile() {
		lastMapName = mapName;
		// The selection is dropped without restoring materials; if no unit is named mapName,
		// nothing is rebuilt and level.id and openMapName keep their values.
		allSL = new Array();
		lastSelect = null;
		int i = 0;
		foreach (unit ua in data.Units) {
			if (ua.name == mapName) {
				allSL = new Array();
				
				data.Player.level.id = i;
				LM.script.makeLevel();
				openMapName = mapName;
				break;
			}
			i++;
		}
	}
	
	public bool saveFile() {
		data.Player.option.pause = true;
		// Spaces are removed from the name to form the file path.
		IOS.save(getLevelInfo(), Application.dataPath + "/Resources/Units/" + mapName.Replace(" ", "") + ".txt");
		Debug.Log("Save file to: " + mapName);
		
		refreshUnits();
		// The level is rebuilt from the refreshed unit list, so the scene reflects what was just
		// written.
		loadFile();
		return true;
	}
	
	public void changeFile() {
		string oldName = Application.dataPath + "/Resources/Units/" + openMapName.Replace(" ", "") + ".txt";
		string nextName = Application.dataPath + "/Resources/Units/" + mapName.Replace(" ", "") + ".txt";
		FileInfo file = new FileInfo(nextName);
		
		// Renames only when the target does not exist: the new file is written, then the old one
		// is deleted. Saving under the open name only logs.
		if (file.Exists == false) {
			IOS.save(getLevelInfo(), nextName);
			IOS.del(oldName);
			Debug.Log("Save file to: " + mapName + ", Delete file" + openMapName);
			openMapName = mapName;
		} else {
			Debug.Log("File already have: " + mapName);
		}
		refreshUnits();
	}
	
	public void deleteFile() {
		string nextName = Application.dataPath + "/Resources/Units/" + openMapName.Replace(" ", "") + ".txt";
		FileInfo file = new FileInfo(nextName);
		
		if (file.Exists) {
			IOS.del(nextName);
		}
		Debug.Log("File deleted: " + mapName);
		
		refreshUnits();
		// After deleting, moves to the previous unit in the refreshed list.
		next(true);
	}
	
	public void refreshUnits() {
		data.Units = (unit[])Items.loadAllUnits(data.loadUnits("Units")).ToBuiltin(typeof(unit));
	}
	
	public string getLevelInfo() {
		Array saveArr = new Array();
		float dayMaxNum = -1;
		// Snaps every root child's z and rotation in place, so calling this changes the scene as
		// well.
		for (int i = 0; i < LM.itemsRoot.transform.childCount; i++) {
			Transform p = LM.itemsRoot.transform.GetChild(i);
			Vector3 pos = p.localPosition;
			pos.z = Mathf.Floor(p.localPosition.z + 0.5f);
			p.localPosition = pos;
			Vector3 rot = p.localEulerAngles;
			// Rotation rounds by floor((z+0.5)/5)*5: 47° gives 45 and 49.6° gives 50.
			rot.z = Mathf.Floor((p.eulerAngles.z + 0.5f) / 5) * 5;
			p.localEulerAngles = rot;
			// Only roots named after a prefab produce a record, with the prefab index as id;
			// "lapsStart" roots are always skipped.
			if (p.name != "lapsStart") {
				for (int j = 0; j < profabs.Length; j++) {
					if (p.name == profabs[j].name) {
						item item = new item();
						item.pos = (int)p.localPosition.z;
						item.rot = (int)p.localEulerAngles.z;
						item.high = p.GetChild(0).localPosition.y;
						item.id = j;
						saveArr.Push(item);
						break;
					}
				}
				if (dayMaxNum >= 0) {
					if (dayMaxNum <= p.localPosition.z) {
						continue;
					}
				}
				dayMaxNum = p.localPosition.z;
			}
		}
		saveArr = Items.sort(saveArr);
		string allData = "";
		foreach (item obj in saveArr) {
			// One line per item, "pos id rot high", with high to one decimal in invariant culture,
			// such as "12 3 45 -1.5".
			allData += obj.pos.ToString("F0") + " " + obj.id.ToString("F0") + " " + obj.rot.ToString("F0") + " " + obj.high.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + "\n";
		}
		return allData;
	}
}
