/*
 * Shows the start and end-of-level panel: a "ready go" intro that fades away, or a results screen
 * with stars, score, best score and lap lengths. OnEnable resets state and starts INI, which fills
 * in the level's date and weekday from the level asset's name, then branches on
 * data.Player.option.finish into the start or finish animation. On the results screen the star
 * count comes from the hit rate, is drawn by setNowStar and setHighScore, and is saved into
 * data.Player.scores. Update snaps the panel's rotation to the device tilt and routes taps to
 * three buttons (quit, restart, next), each of which needs a second tap to confirm.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameFinish : MonoBehaviour {
	public GameObject root;
	public GameObject winPad;
	public TextMesh date;
	public TextMesh day;
	public TextMesh nowScore;
	public TextMesh highScore;
	public TextMesh lapLen;
	public TextMesh lapNext;
	public Transform[] button;
	public Camera cam;
	/// <summary>
	/// Time of the last rotation snap; Update waits 0.38 s after it before snapping again, so tilt
	/// jitter cannot flip the panel every frame.
	/// </summary>
	double angleChangeTime = 0;
	public Transform nowStarPos;
	public Transform highStarPos;
	public GameObject starLite;
	public GameObject starDark;
	public Material button3M;
	public Material button3MGray;
	public MeshRenderer scoreRate;
	public Material highScoreM;
	public Material passM;
	public Material failedM;
	public Animation readyGoAnima;
	/// <summary>
	/// Cleared only by demoQuit when a demo has no further level; nextLevel then refuses to
	/// advance.
	/// </summary>
	bool passOn = true;
	string[] dayS={"SUN","MON","TUE","WED","THU","FRI","SAT"};
	/// <summary>
	/// Tap radius in pixels, 10% of screen width, for example 108 on a 1080-wide screen.
	/// </summary>
	int touchRange { get { return (int)(Screen.width*0.1f); } }
	/// <summary>
	/// Index of the button selected by the first tap, or -1 for none; a second tap on the same
	/// index runs its action.
	/// </summary>
	int lastSelect;
	void OnEnable(){
		angleChangeTime = 0;
		data.Player.finishRoot = transform.parent.gameObject;
		lastSelect = -1;
		resetButtonScale();
		StartCoroutine(INI());
	}
	void Update () {
		// Rounds the tilt to the nearest quarter turn, plus 360: a tilt of 100 degrees gives
		// floor(1.11 + 4.5) = 5, so 450.
		int range = Mathf.FloorToInt(Acc.nowAngle*Mathf.Rad2Deg / 90 +4.5f) *90;
		if(range != transform.eulerAngles.z &&  Time.time - angleChangeTime > 0.38f){
			angleChangeTime = Time.time;
			Vector3 ea = transform.eulerAngles;
			ea.z = range;
			transform.eulerAngles = ea;
		}
		
		if(data.Player.option.finish){
			if(Input.touchCount != 0){
				if(Input.GetTouch(0).phase ==  TouchPhase.Ended){
					checkTouchButton(Input.GetTouch(0).position);
				}
			}
			else{
				if(Input.GetMouseButtonUp(0))
					checkTouchButton(Input.mousePosition);
			}
		}
		
	}
	public IEnumerator INI(){
		// Stars from a previous showing are removed first; the end-of-frame wait below lets the
		// deferred Destroy calls finish before new stars are added.
		for(int i =0 ; i < highStarPos.childCount ; i ++)
		   Destroy(highStarPos.GetChild(i).gameObject);
		for(int i =0 ; i < nowStarPos.childCount ; i ++)
		   Destroy(nowStarPos.GetChild(i).gameObject);
			   
		yield return new WaitForEndOfFrame();
		TextAsset thisLevel = data.AllLevels[data.Player.level.id];
		string levelName = thisLevel.name;
		// The level asset's name holds the month in characters 0-1 and the day in characters 3-4.
		int m = int.Parse(levelName.Substring(0,2));
		int d = int.Parse(levelName.Substring(3,2));
		date.text = levelName;
		day.text = getWeekDay(m,d);
		lapLen.text= data.Player.level.length.ToString("F0");
		
		if(data.Player.option.finish){
			// Rate 90 or more gives three stars, 70 two, 50 one, anything lower none.
			if(data.Player.game.rate >= 90)
				data.Player.game.star = 3;
			else	if(data.Player.game.rate >= 70)
				data.Player.game.star = 2;
			else	if(data.Player.game.rate >= 50)
				data.Player.game.star = 1;
			else
				data.Player.game.star = 0;
				
			setNowStar();
			
			StartCoroutine(finish());
		}
		else
			StartCoroutine(start());
		
		// With three stars the next lap is longer by data.LevelPlus; otherwise it stays at the
		// current length.
		if(data.Player.game.star > 2)
			lapNext.text= (data.Player.level.length + data.LevelPlus).ToString("F0");
		else
			lapNext.text=lapLen.text;
		
		setHighScore(levelName);
	}
	public virtual void setNowStar(){
		nowScore.text = data.Player.game.score.ToString();
		GameObject temp = null;
		for(int i = 0 ; i < 3 ; i ++){
			if(i < data.Player.game.star){
				temp = (GameObject)GameObject.Instantiate(starLite  ,nowStarPos.position,Quaternion.identity);
			}
			else{
				temp = (GameObject)GameObject.Instantiate(starDark  ,nowStarPos.position,Quaternion.identity);
			}
			temp.transform.parent = nowStarPos;
			temp.transform.localScale =Vector3.one;
			temp.transform.localPosition = Vector3.zero;
			Vector3 po = temp.transform.localPosition;
			po.x = i*0.28f;
			temp.transform.localPosition = po;
		}
		// With no stars the next-level button is shown greyed, matching nextLevel, which needs at
		// least one star.
		if(data.Player.game.star < 1)
			button[2].renderer.material = button3MGray;
		else
			button[2].renderer.material = button3M;
	}
	public virtual void setHighScore(string name){
		gameSaveData thisLevel = new gameSaveData();
		thisLevel.name = name;
		bool has = false;
		// Looks up the saved record by level name; if none exists a blank record with score 0 is
		// used.
		foreach(gameSaveData x in data.Player.scores){
			 if(x.name == name){
				 thisLevel = x;
				 has = true;
				 break;
			 }
		}
		if(data.Player.option.finish){
			if(data.Player.game.score > 0){
				// A run replaces the record only if it earned a star and scored at least as much
				// as the stored score.
				if(data.Player.game.star >0 && data.Player.game.score >= thisLevel.score){
					thisLevel.score = data.Player.game.score;
					thisLevel.combo = data.Player.game.maxCombo;
					thisLevel.rate = data.Player.game.rate;
					thisLevel.star = data.Player.game.star;
					thisLevel.length = data.Player.level.length;
					thisLevel.sLen = data.Player.level.sLen;
					scoreRate.material = highScoreM;
				}
				else
					scoreRate.material = passM;
			}
			else
				scoreRate.material = failedM;
			
			// A new record is stored only when the level had none and the record now has a nonzero
			// score.
			if(has == false && thisLevel.score != 0)
				data.Player.scores.Push(thisLevel);
		}
		
		highScore.text = thisLevel.score.ToString();
		GameObject temp = null;
		for(int i = 0 ; i < 3 ; i ++){
			if(i < thisLevel.star){
				temp = (GameObject)GameObject.Instantiate(starLite  ,highStarPos.position,Quaternion.identity);
			}
			else{
				temp = (GameObject)GameObject.Instantiate(starDark  ,highStarPos.position,Quaternion.identity);
			}
			temp.transform.parent = highStarPos;
			// The best-score stars are drawn at 0.6 scale and spaced 0.18 apart, smaller than the
			// current-run stars.
			temp.transform.localScale =Vector3.one * 0.6f;
			temp.transform.localPosition = Vector3.zero;
			Vector3 po = temp.transform.localPosition;
			po.x = i*0.18f;
			temp.transform.localPosition = po;
		}
	}
	public virtual IEnumerator start(){
		Sounds.script.play("readyGo",transform.position);	
		transform.localScale = Vector3.one;
		Color setColor = new Color(0.5f,0.5f,0.5f,1);
		root.renderer.material.SetColor("_Color",setColor);
		foreach(Transform button in this.button)
			button.gameObject.SetActiveRecursively(false);
		winPad.SetActiveRecursively(false);
		yield return new WaitForSeconds(2);
		// Alpha drops by one per second, and the height is multiplied by under 0.48 each frame, so
		// the panel collapses within a few frames while it fades.
		while(setColor.a > 0){
			setColor.a -= Time.deltaTime;
			root.renderer.material.SetColor("_Color",setColor);
			float newY = transform.localScale.y * ((1-Time.deltaTime)*0.48f);
			transform.localScale = new Vector3(transform.localScale.x,newY,transform.localScale.z);
			yield return new WaitForEndOfFrame();
		}
		root.SetActiveRecursively(false);
	}
	public virtual IEnumerator finish(){
		if(data.demo)
			demoQuit();
		
		if(data.Player.game.rate >= 100)
			Sounds.script.play("win100",this.gameObject,transform.position);
		else if(data.Player.game.rate >= 50)
			Sounds.script.play("win",this.gameObject,transform.position);
		else 
			Sounds.script.play("lose",this.gameObject,transform.position);
		cam.audio.Stop();
		readyGoAnima.gameObject.SetActiveRecursively(false);
		Color setColor = new Color(0.5f,0.5f,0.5f,0);
		root.renderer.material.SetColor("_Color",setColor);
		transform.localScale = new Vector3(1,0.1f,1);
		// Alpha rises five per second, so the panel fades in and unfolds vertically in about 0.2
		// s.
		while(setColor.a < 1){
			yield return new WaitForEndOfFrame();
			setColor.a += Time.deltaTime*5;
			root.renderer.material.SetColor("_Color",setColor);
			transform.localScale = new Vector3(transform.localScale.x,setColor.a,transform.localScale.z);
		}
		transform.localScale = Vector3.one;
		Game.save();
	}
	public virtual void demoQuit(){	
		// In a demo, the next-level button is disabled once the next id would reach data.demoLen.
		if(data.Player.level.id  + 1 >= data.demoLen){
			button[2].renderer.material = button3MGray;
			passOn = false;
		}
		else
			passOn = true;
	}
	public virtual string getWeekDay(int m , int d){
		// Uses Zeller's congruence with a fixed year: month 5, day 10 gives (30+7+5-40+15+9) % 7 =
		// 5, FRI. January and February count as months 13 and 14 of the year before.
		int century=20;    //2000年
		int year=30;   //2030年
		if(m<3){
		    m+= 12;
		    year-=1;
		}
		int w = (int)((year+Mathf.Floor(year/4)+Mathf.Floor(century/4)-2*century+Mathf.Floor((26*(m+1))/10) +d-1) % 7);
		if(w<0) w+=7;
		return dayS[w];
	}
	public virtual void checkTouchButton(Vector2 Pos){
		// Buttons are checked in order 0, 1, 2, and a tap acts on the first one within range.
		if(Vector2.Distance(Pos ,cam.WorldToScreenPoint(button[0].position)) < touchRange){
			StartCoroutine(Quit());
			return;
		}
		if(Vector2.Distance(Pos ,cam.WorldToScreenPoint(button[1].position)) < touchRange){
			gameRestart();
			return;
		}
		if(Vector2.Distance(Pos ,cam.WorldToScreenPoint(button[2].position)) < touchRange){
			nextLevel();
			return; 
		}
	}
	public virtual void gameRestart(){
		if(lastSelect != 1){
			lastSelect = 1;
			StartCoroutine(selectButton(lastSelect));
		}
		else
			SceneC.script.StartCoroutine(SceneC.script.gameRestart());
	}
	public virtual void nextLevel(){
		if(lastSelect != 2){
			lastSelect = 2;
			StartCoroutine(selectButton(lastSelect));
		}
		else{
			if(passOn && data.Player.game.star > 0){
				data.Player.level.id += 1 ;
				// Past the last level, play wraps to level 0.
				if(data.Player.level.id >= data.AllLevels.Length)
					data.Player.level.id = 0;	
				SceneC.script.StartCoroutine(SceneC.script.gameRestart());
			}
			
		}
		
	}
	public virtual IEnumerator Quit(){
		if(lastSelect != 0){
			lastSelect = 0;
			StartCoroutine(selectButton(lastSelect));
		}
		else{
			// Yielding the bool result waits one frame after the button scales are reset, before
			// the scene quits.
			yield return resetButtonScale();
			yield return new WaitForEndOfFrame();
			SceneC.script.StartCoroutine(SceneC.script.Quit());
		}
	}
	public virtual IEnumerator selectButton(int x){
		Sounds.script.play("jump",transform.position);
		yield return resetButtonScale();
		button[x].localScale = Vector3.one*1.18f;
	}
	public virtual bool resetButtonScale(){
		foreach(Transform a in button)
			a.localScale = Vector3.one;
		return true;
	}
}
