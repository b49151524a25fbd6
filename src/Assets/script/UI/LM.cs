/*
 * Builds a level of item objects under a shared root, scrolls that root toward negative z each
 * frame, and feeds and culls items as they come into and pass out of range. Start calls makeLevel,
 * which rebuilds the root and runs either makeGame or makeEditor. makeGame fills makeList with
 * cloned unit items in increasing pos order, with an empty item at each end. Update moves the root
 * and calls checkItems, which drains makeList in batches into a temporary parent that showItem
 * slides into place. allItems holds the spawned objects for culling, in creation order.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LM : MonoBehaviour
{
	static public LM script;
	
	/// <summary>
	/// Static, so it outlives each rebuild; makeLevel reads its old position before destroying it.
	/// </summary>
	static public GameObject itemsRoot;
	public GameObject profabRoot;
	public GameObject[] profabs; 

	public GameObject lanpsStart, lanpsEnd;
	
	/// <summary>
	/// Objects that checkItems culls once they pass end or del; the order of creation matters
	/// because culling stops at the first item still ahead of end.
	/// </summary>
	UnityScript.Lang.Array allItems = new UnityScript.Lang.Array();
	/// <summary>
	/// Items still to spawn; index 0 mirrors nowMakeItem, and checkItems keeps one entry back, so
	/// the trailing empty item is never built.
	/// </summary>
	UnityScript.Lang.Array makeList = new UnityScript.Lang.Array();
	
	Vector3 lapsPosFix = new Vector3(0, 0, 5);
	
	public Transform start;
	public Transform end;
	public Transform del; //消失したアイテムはここにあるやつから消える
	
	Vector2 movement = Vector2.zero;
	float moveUV;
	item nowMakeItem;
	
	float starPointFix;
	
	public Material[] iceShader; 
	public MeshRenderer iceMat;
	
	public GameObject[] getItems()
	{
		return profabs;
	}
	
	public void Start ()
	{
		script = (LM)GetComponent("LM");
		
		profabRoot.SetActiveRecursively(false);
		
		makeLevel();
		
		if (data.Player.option.gridSwitch == true) changeIceTexTo(data.Player.option.gridNum);
	}
	
	public void makeLevel()
	{
		if(!data.Player.option.editor)
			Player.reset();
		
		allItems.Clear();
		makeList.Clear();
		nowMakeItem = new item();



		//レベル全削除
		Vector3 oldPos=new Vector3();
		if(itemsRoot)
		{
			oldPos = itemsRoot.transform.position;
			Destroy(itemsRoot);
		}
		itemsRoot = new GameObject("items");
		// The root starts lapsPosFix (5 units) behind start, and starPointFix keeps that z for
		// checkItems' spawn threshold.
		itemsRoot.transform.position = start.position - lapsPosFix;
		starPointFix = start.position.z - lapsPosFix.z;
		//レベル生成
		if(data.Player.option.editor)
		{
			// The editor keeps the previous scroll position, unless the root had not existed
			// before or was at the origin.
			if(oldPos != Vector3.zero)
				itemsRoot.transform.position = oldPos;
			makeEditor();
		}
		else 
			makeGame();
	}
	
	public void makeGame()
	{
		Player.levelSet();
		
		createItem(lanpsStart, -lapsPosFix, 0, 0, true);
		makeList.Push(new item());
		
		UnityScript.Lang.Array allCreate = new UnityScript.Lang.Array();
		int ri=0;
		if(EditorC.on==false)
		{
			//最初は狭いから、問題が簡単になります
			for(int k= data.Player.level.step; k>=0; k--)
			{
				int stepStart = Items.index[k].start;
				// Opens a share of step k's unit range by difficulty, rounded; e.g. start 10, end
				// 20, difficult 0.5 gives 10+5+0.5, so opOpen is 15.
				int opOpen = (int)(stepStart + (Items.index[k].end-stepStart)*data.Player.level.difficult + 0.5f);
				if(opOpen>Items.index[k].end) 
					opOpen = Items.index[k].end;
				int easyNum = opOpen - 6;
				if(easyNum < 0)
					easyNum = 0;
				else if(easyNum < stepStart)
					easyNum = stepStart;
				for(int j= stepStart; j<opOpen; j++)
				{
					// On the current step each index above easyNum is pushed j-easyNum times; with
					// easyNum 10, units 11..14 are pushed 1..4 times, which makes the newest units
					// more likely to be drawn.
					if(j>easyNum && k == data.Player.level.step)
					{
						for(ri= j-easyNum; ri>0; ri--)
							allCreate.Push(j);
					}
					else
						allCreate.Push(j);
				}
			}
		}
		else
		{
			allCreate.Push(data.Player.level.id);
		}
		while(allCreate.length > 32) allCreate.Pop();
		// Random pair swaps need two distinct indices, so very small pools are left unshuffled.
		if(allCreate.length > 2)
		{
			for(ri= allCreate.length; ri>0; ri--)
			{
				int ran1 = Random.Range(0, allCreate.length);
				int ran2 = Random.Range(0, allCreate.length);
				while(ran2 == ran1) ran2 = Random.Range(0, allCreate.length);
				int swap = (int)allCreate[ran1];
				allCreate[ran1] = allCreate[ran2];
				allCreate[ran2] = swap;
			}
		}
		// Shuffled snapshot of the pool, used to refill it once it has been drawn down to its last
		// entry.
		int[] randomI = allCreate.ToBuiltin(typeof(int)) as int[];
		
		int pos = 0;
		int rot = (int)(Acc.fixAngle * Mathf.Rad2Deg) ; 


		while(pos < data.Player.level.length)
		{
			int snap = 30; 
			// Rounds to the nearest multiple of 30; 44 gives floor(59/30)*30 = 30, and 46 gives
			// floor(61/30)*30 = 60.
			rot = (int)(Mathf.Floor((rot+snap/2)/(float)snap) *snap);
			ri = Random.Range(0, allCreate.length);
			int createNumber = (int)allCreate[ri];
			if(allCreate.length>1) 
				allCreate.RemoveAt(ri);
			else
				allCreate = (UnityScript.Lang.Array)randomI;
			
			unit u = data.Units[createNumber];
			item newItem = null;
			// Side 1 mirrors each unit's own rotations before adding the running rotation.
			int createSide = Random.Range(0, 2); //右か左か
			

			foreach(item p in u.items)
			{
				newItem = Items.clon(p);
				newItem.pos += pos;
				if(createSide == 0)
					newItem.rot = newItem.rot+rot;
				else 
					newItem.rot = -newItem.rot+rot;
                makeList.Push(newItem);
			}
			for(int k=1; makeList.length >k; k++)
			{
				item lastCreateItem = makeList[makeList.length-k] as item;
				if(newItem.pos - lastCreateItem.pos > 1) //現在地より1ブロック半?はなれたらチェックしない
				{
					break;
				}
			}
			
			// The next unit starts 3 units past the later of the last placed item and the current
			// pos, and it continues the last item's rotation.
			pos = Mathf.Max(newItem.pos, pos) + 3;
			rot = newItem.rot;
			
			data.Player.level.scoreSum += u.star;
			if(data.Player.level.scoreSum > 999999999)
				data.Player.level.scoreSum = 999999999;
		}
		createItem(lanpsEnd, new Vector3(0, 0, pos) + lapsPosFix, 0, 0, false);
		makeList.Push(new item());
		
		// Lap length is the track plus the 5-unit margins at both ends.
		data.Player.level.lapLen = (int)( pos + lapsPosFix.z*2 );
	}
	
	public void makeEditor()
	{
		if(data.Player.level.id >= data.Units.Length || data.Player.level.id < 0)
			data.Player.level.id = 0;
		unit u = data.Units[data.Player.level.id];
		foreach(item p in u.items)
			createItem(p);
	}

	
	public void createItem(item item)
	{
		if(item.id<0 || item.id >= profabs.Length || !profabs[item.id] ) return;
		// Editor items pass false and so never enter allItems or get culled.
		createItem(profabs[item.id], new Vector3(0 , 0, item.pos), item.rot, item.high, false, itemsRoot.transform);
	}
	public void createItem(item item, Transform Parent)
	{
		if(item.id<0 || item.id >= profabs.Length || !profabs[item.id] ) return;
		createItem(profabs[item.id], new Vector3(0 , 0, item.pos), item.rot, item.high, true, Parent);
	}
	public void createItem(int id, int pos, int rot, int high)
	{
		if(id<0 || id >= profabs.Length || !profabs[id] ) return;
		createItem(profabs[id], new Vector3(0 , 0, pos), rot, high, true, itemsRoot.transform);
	}
	public void createItem(GameObject Obj, Vector3 Pos, int Rot, float high, bool putInList)
	{
		createItem(Obj, Pos, Rot, high, putInList, itemsRoot.transform);
	}
	/// <summary>
	/// All overloads end here; Pos is local to Parent, and only the z euler angle is overwritten.
	/// </summary>
	public void createItem(GameObject Obj, Vector3 Pos, int Rot, float high, bool putInList, Transform Parent)
	{
		GameObject newObj= (GameObject)Instantiate(Obj, Vector3.zero, Quaternion.identity);
		newObj.transform.parent = Parent;
		newObj.transform.localPosition = Pos;
		Vector3 angles = newObj.transform.eulerAngles;
		angles.z = Rot;
		newObj.transform.eulerAngles = angles;

		//傾斜
		if(newObj.transform.GetChild(0).localPosition.y < 0)
		{
			Vector3 childPos = newObj.transform.GetChild(0).localPosition;
			childPos.y = high;
			newObj.transform.GetChild(0).localPosition = childPos;
		}

		newObj.name=Obj.name;
		if(putInList)
			allItems.Push(newObj);
	}
	
	//editor at input case
	public GameObject inputItem(int id)
	{
		// z snaps to the nearest whole unit.
		float setZ = Mathf.Floor(data.Player.transform.position.z+0.5f);
		
		// Angle of the player around the track; a player at (0,-1) gives π-π, that is 0°, and one
		// at (1,0) gives 90°, which is then snapped to 30°.
		float rotZ = (Mathf.PI - Mathf.Atan2(data.Player.transform.position.x, data.Player.transform.position.y))*Mathf.Rad2Deg;
		int snap = 30; 
		rotZ = Mathf.Floor((rotZ+snap/2)/snap) *snap;
		
		GameObject newObj = (GameObject)Instantiate(profabs[id],  new Vector3(0, 0, setZ),  Quaternion.identity);
		newObj.transform.eulerAngles = new Vector3(0, 0, Mathf.Floor(rotZ + 0.5f));
		newObj.transform.parent = itemsRoot.transform;
		
		newObj.name = profabs[id].name;
		print(newObj.transform.GetChild(0).gameObject.name); 
		
		return newObj.transform.GetChild(0).gameObject;
	}
	
	/// <summary>
	/// The batch container starts at local z 18 and travels at 50 units/s, about 0.36 s, to z 0.
	/// Its children are then moved to itemsRoot, keeping their world positions, and the container
	/// is destroyed, including when it was empty.
	/// </summary>
	public IEnumerator showItem(GameObject obj)
	{
		if(obj != null && obj.transform.childCount!=0) 
		{
			obj.transform.parent = itemsRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localPosition = 
			new Vector3(obj.transform.localPosition.x, 
						obj.transform.localPosition.y, 
						18) ;
			//子が生成される隙(真ん中の穴より後ろから、全部
			while(obj != null && obj.transform.localPosition.z > 0)
			{
				float speed = 50;
				obj.transform.localPosition = 
					new Vector3(obj.transform.localPosition.x, 
								obj.transform.localPosition.y, 
								obj.transform.localPosition.z-speed*Time.deltaTime) ;
				yield return new WaitForEndOfFrame();
			}
			
			if(obj != null)
			{
				//座標0
				obj.transform.localPosition = 
					new Vector3(obj.transform.localPosition.x, 
								obj.transform.localPosition.y, 
								0);
				//親設定入れたやつの子供を親無しにして
				while(obj.transform.childCount!=0)
					obj.transform.GetChild(0).transform.parent = itemsRoot.transform;
			}
		}
		Destroy(obj);
	}

	public IEnumerator delayDestroy(GameObject obj)
	{
		// Waits until the object's world z passes del, or stops at once if the object has been
		// destroyed.
		while(obj && obj.transform.position.z > del.position.z)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(obj);
	}

	public void Update () 
	{
		//レベル作ったり移動したりの処理
		if(!data.Player.option.pause && !data.Player.option.gameOver)
		{
        	itemsRoot.transform.position =  new Vector3(itemsRoot.transform.position.x, itemsRoot.transform.position.y, 
        	                                       itemsRoot.transform.position.z - Time.deltaTime * data.Player.game.speed); 
			checkItems();
		}
		
		//床移動
		moveUV = - itemsRoot.transform.position.z / 3;//長さ
		moveUV -= Mathf.Floor(moveUV);
		iceMat.material.SetTextureOffset("_MainTex", new Vector2(0, moveUV));
	}
	
	public void checkItems()
	{
		if(makeList.length>1)//何かはいってた場合
		{
			// The threshold grows as the root moves back, so items spawn in pos order while the
			// level scrolls.
			if(nowMakeItem.pos < starPointFix - itemsRoot.transform.position.z)
			{
				GameObject newObj=new GameObject("!new make") ;
				// Items within 2.5 units of the first one in a batch share one container.
				float maxPos = nowMakeItem.pos+2.5f;
				while(makeList.length>1 && nowMakeItem.pos <= maxPos)
				{
					createItem(nowMakeItem, newObj.transform);
					
					makeList.Shift();
					nowMakeItem = makeList[0] as item;
				}
				StartCoroutine( showItem(newObj) );
			}
		}
		
		//位置チェック(切り捨てる用
		int i=0;
		while(i < allItems.length)
		{
			GameObject item = allItems[i] as GameObject;
			if(item) //もしアイテムがある場合
			{
				if(item.transform.position.z <= end.position.z)//終わりオブジェクトの位置より前なら
				{
					string itemName = item.name;//ポン消しするため名前を保存
					// A coin that slips past end breaks any combo, playing a sound above 9, and is
					// destroyed later once it passes del.
					if(itemName == "coin")
					{
						if(item.transform.position.z < end.position.z)
						{
							if(data.Player.game.combo != 0)
							{
								if(data.Player.game.combo > 9)
									Sounds.script.play("lostCombo", data.Player.transform.position);
								
								data.Player.game.combo = 0;
								Combo.script.StartCoroutine( Combo.script.hide() );
							}
							
							StartCoroutine( delayDestroy(item) );
							// RemoveAt(i--) with the i++ below keeps the index on the next
							// element.
							allItems.RemoveAt(i--);//配列削除
						}
					}
					else
					{
						if(item.transform.position.z < del.position.z)
						{
							Destroy(item);
							allItems.RemoveAt(i--);//配列削除
						}
					}
				}
				else
					break;//終わる
			}
			else //もしなかったら
			{
				allItems.RemoveAt(i--);//配列削除
			}
			
			i++;
		}
	}
	
	//床の色切り替え用
	public void changeIceTex()
	{
		//次のアイスへ
		data.Player.option.gridSwitch = true;
		data.Player.option.gridNum ++;
		
		// Cycles through entries 1..Length-1 and skips 0; with 4 materials, 3 wraps to 1.
		if(data.Player.option.gridNum >= iceShader.Length)
			data.Player.option.gridNum = 1;
		iceMat.material = iceShader[data.Player.option.gridNum];
	}
	public void changeIceTexTo(int id)
	{
		data.Player.option.gridSwitch = true;
		data.Player.option.gridNum = id;
		iceMat.material = iceShader[data.Player.option.gridNum];
	}
	
    public void switchGrid(bool state)
    {
        // Off always shows material 0; on restores the saved choice, or 1 if none was saved.
        int grid = 0;
        if (state)
        {
            //以前あるときだけ
            if (data.Player.option.gridNum == 0)
                data.Player.option.gridNum = grid = 1;
            else 
                grid = data.Player.option.gridNum;
        }

        iceMat.material = iceShader[grid];
    }
}
