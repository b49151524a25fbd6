/*
 * Runs the play scene: on start it fades in the screen mask, applies the saved music option and
 * slides in the help panel, and every physics step it tilts gravity by the angle from
 * Acc.getToward. Its IMGUI layer draws a race progress bar and a slide-in menu whose buttons
 * pause, toggle music, change the ice texture, switch the grid, restart or return to the menu.
 * Coroutines animate the menuDockR and ruleDockR rects frame by frame, and pauseAnimaOn lets only
 * one pause or unpause animation run at a time, which Quit waits on. Shared state lives in the
 * data.Player.option flags (pause, music, onTheWay, gridSwitch, editor), which these methods both
 * read and set.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SceneC : MonoBehaviour
{
    [System.NonSerialized]
    public static SceneC script;
    public AudioSource BGAudio;
    public TextMesh scoreT;
    public TextMesh rateT;
    public GameObject finishRoot;
    private float keyV;
    public MeshRenderer loading;
    private bool quitOn;
    private float keepItemsZ;
    
    private float racePointSpeed;
    
    private float graPower = -9.81f;
    private float fps;
    /// <summary>
    /// The rect properties below build a new Rect through RECT.ini on every read; the fields
    /// without getters hold rects that coroutines move and later snap back.
    /// </summary>
    private Rect fpsR { get { return RECT.ini(new Rect(0, 0.8f, 0.1f, 0.1f)); } }
    private Rect UseAccRec { get { return RECT.ini(new Rect(0, 0.9f, 1, 0.1f)); } }
    private Rect keyVRect { get { return RECT.ini(new Rect(0, 0.9f, 1, 0.1f)); } }
    private GUIStyle nullS = new GUIStyle();
    private Rect menuDockR;
    private Rect menuHideR { get { return RECT.ini(new Rect(0, 0.8875f, 1, 1)); } }
    private Rect ruleDockR;
    private Rect ruleShowR { get { return RECT.ini(new Rect(0, 0, 1, 0.1666666f)); } }
    private bool showMenuGUI;
    private Rect editorR { get { return RECT.ini(new Rect(0.665625f, 0.175f, 0.20625f, 0.06666667f)); } }
    private Rect penguinR { get { return RECT.ini(new Rect(0.040625f, 0, 0.921875f, 0.1f)); } }
    public GUIStyle raceLineS;
    private Rect raceLineR { get { return RECT.ini(new Rect(0.05f, 0.0125f, 0.9f, 0.1f)); } }
    private Rect racePointR;
    public GUIStyle racePointS;
    private float racePointX;
    private float raceLineWidth;
    /// <summary>
    /// Menu slide speed of twice the screen height per second, added to or subtracted from
    /// menuDockR.y each frame.
    /// </summary>
    private int menuSpeed { get { return Screen.height * 2; } }
    private Rect menuShowR { get { return RECT.ini(new Rect(0, 0.698f, 1, 1)); } }
    public GUIStyle pauseBS;
    private Rect pauseBR { get { return RECT.ini(new Rect(0.4f, 0f, 0.2f, 0.1333333f)); } }
    public GUIStyle returnBS;
    public GUIStyle musicBS;
    private Rect musicBR;
    public GUIStyle iceTexBS;
    private Rect iceTexBR;
    public GUIStyle backToMenuS;
    private Rect backToMenuR { get { return RECT.ini(new Rect(0.56f, 0.168f, 0.15f, 0.1f)); } }
    public GUIStyle restartMenuS;
    private Rect restartMenuR { get { return RECT.ini(new Rect(0.828125f, 0.168f, 0.15f, 0.1f)); } }
    public GUIStyle musicOffBS;
    public GUIStyle menuGS;
    private Rect menuGR { get { return RECT.ini(new Rect(0, 0.08333334f, 1, 0.225f)); } }
    public GUIStyle restartGameS;
    private Rect restartGameR { get { return RECT.ini(new Rect(0.048f, 0.038f, 0.08125f, 0.05416667f)); } }
    public GUIStyle showGridS;
    private Rect showGridR { get { return RECT.ini(new Rect(0.884375f, 0.038f, 0.08125f, 0.05416667f)); } }
    public GUIStyle showGridOffS;
    public GameObject helpRoot;
    public MeshRenderer mask;
    public Material lightMask;
    public Material normalMask;
    //Use For Restart
    private double restartTime;
    private Vector3 keepUserVelocity;
    private bool pauseAnimaOn;
    private bool setMusicOn;
    private bool changeIceTexOn;

    /// <summary>
    /// Writes both text meshes; the rate gets a percent sign, so "75" shows as "75%".
    /// </summary>
    public virtual void refreshShow(string score, string rate)
    {
        scoreT.text = score;
        rateT.text = rate + "%";
    }
    
    public virtual void OnEnable()
    {
        // Gives data.Player the finish root and the score text transform; OnEnable runs before
        // Start, so they are set before the first frame.
        data.Player.finishRoot = finishRoot;
        data.Player.scorePos = scoreT.transform;
    }
    
    public virtual IEnumerator Start()
    {
        racePointR = RECT.ini(new Rect(0.838f, 0.028f, 0.1f, 0.06666666f));
        musicBR = RECT.ini(new Rect(0.06f, 0.168f, 0.15f, 0.1f));
        iceTexBR = RECT.ini(new Rect(0.3f, 0.168f, 0.15f, 0.1f));
        // Screens other than 4:3 widen the mask: scale.x = 3 * width / height, so 4:3 keeps 4 and
        // 16:9 gives about 5.33.
        if (1f * Screen.width / Screen.height != 1.3333334f)
        {
            Vector3 scale = mask.transform.localScale;
            scale.x = 6f * Screen.width / (2f * Screen.height);
            mask.transform.localScale = scale;
        }
        // Keeps the marker's starting x and the usable bar width (85.6% of the rule line) for
        // showRule and menuAppear.
        racePointX = racePointR.x;
        raceLineWidth = raceLineR.width * 0.856f;
        loading.gameObject.active = false;
        if (data.Player.option.music == false) BGAudio.Stop(); else BGAudio.Play();
        StartCoroutine_Auto(helpShow(true));
        data.Player.option.pause = false;
        script = ((SceneC)GetComponent("SceneC"));
        StartCoroutine_Auto(sceneStartSetup());
        // Fades the second mask material's tint alpha from 0.5 to 0 at 0.68 per second, about 0.74
        // s; the mask must start with at least two materials.
        Color setColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        while (setColor.a > 0)
        {
            setColor.a = setColor.a - 0.68f * Time.deltaTime;
            mask.materials[1].SetColor("_TintColor", setColor);
            yield return new WaitForEndOfFrame();
        }
        // Once faded out, only the base mask material is left.
        mask.materials = new Material[]{normalMask};
    }
    
    public virtual IEnumerator Quit()
    {
        // quitOn blocks a second quit while one is in progress.
        if (quitOn == true) yield break;
        quitOn = true;
        loading.gameObject.active = true;
        while (pauseAnimaOn == true) yield return new WaitForEndOfFrame();
        // Forcing pause to true makes pauseGame take its closing branch whatever the menu state;
        // the next loop waits until that closing animation clears the flag.
        data.Player.option.pause = true;
        pauseGame();
        while (data.Player.option.pause == true) yield return new WaitForEndOfFrame();
        showMenuGUI = false;
        mask.materials = new Material[]{normalMask, lightMask};
        Color setColor = new Color(1, 1, 1, 0);
        // Fades the light mask and the loading image in together at 3.8 alpha per second, about
        // 0.26 s, before loading the Menu scene.
        while (setColor.a < 1)
        {
            setColor.a = setColor.a + 3.8f * Time.deltaTime;
            mask.materials[1].SetColor("_TintColor", setColor);
            loading.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, setColor.a));
            yield return new WaitForEndOfFrame();
        }
        Application.LoadLevel("Menu");
        quitOn = false;
    }
    
    public virtual IEnumerator sceneStartSetup()
    {
        menuDockR = menuHideR;
        // Copies Acc.nowAngle into Acc.fixAngle before play begins.
        Acc.fixAngle = Acc.nowAngle;
        data.Player.option.pause = false;
        // The saved grid setting is applied at the end of the first frame rather than at once.
        yield return new WaitForEndOfFrame();
        LM.script.switchGrid(data.Player.option.gridSwitch);
    }
    
    public virtual void OnApplicationPause()
    {
        // Restarts the background music if it is enabled outside the editor, and opens the pause
        // menu when a run is in progress.
        if (data.Player.option.music == true & data.Player.option.editor == false) BGAudio.Play();
        if (data.Player.option.onTheWay == true) StartCoroutine_Auto(pauseGame(true));
    }
    
    public virtual void FixedUpdate()
    {
        float toward = Acc.getToward();
        // Rotates gravity by the angle toward: at 0 it is (0, -9.81, 0), at π/2 it becomes (9.81,
        // 0, 0), so tilting the device changes the fall direction.
        Physics.gravity = new Vector3(-Mathf.Sin(toward) * graPower, Mathf.Cos(toward) * graPower, 0);
    }
    
    public virtual void Update()
    {
        // The Escape key quits the application.
        if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
    }
    
    public virtual void OnGUI()
    {
        if (showMenuGUI == true)
        {
            // Windows 0 and 1 draw the rule bar and the menu at their animated dock rects; nullS
            // draws no window frame.
            GUI.Window(0, ruleDockR, id => showRule(), "", nullS);
            GUI.Window(1, menuDockR, id => showMenu(), "", nullS);
        }
        // The else below belongs to the inner check: while EditorC.on is true, the play scene
        // shows an "Editor" button and the editor shows a "Play" button.
        if (EditorC.on == true) if (data.Player.option.editor == false)
        {
            if (GUI.Button(editorR, "Editor"))
            {
                data.Player.option.gameOver = false;
                Application.LoadLevel("Editor");
            }
        }
    else if (GUI.Button(editorR, "Play")) EditorC.script.StartCoroutine_Auto(EditorC.script.play());
    }
    
    public virtual void showRule()
    {
        GUI.Box(raceLineR, "", raceLineS);
        GUI.Box(racePointR, "", racePointS);
        // Moves the marker by the distance itemsRoot has travelled in z since keepItemsZ; with
        // lapLen 100 and a bar 500 wide, each unit of travel moves it 5 along.
        if (LM.itemsRoot != null && data.Player.option.onTheWay == true) racePointR.x = racePointX + (LM.itemsRoot.transform.position.z - keepItemsZ) * racePointSpeed;
    }
    
    public virtual void showMenu()
    {
        GUI.Box(menuGR, "", menuGS);
        // The same button pauses or resumes, and its style switches with the pause state.
        if (GUI.Button(pauseBR, "", data.Player.option.pause == false ? pauseBS : returnBS)) pauseGame();
        // Paused shows music, ice texture, back-to-menu and restart; during play only restart and
        // the grid toggle are shown.
        if (data.Player.option.pause == true)
        {
            if (GUI.Button(musicBR, "", data.Player.option.music == false ? musicOffBS : musicBS)) StartCoroutine_Auto(setMusic());
            if (GUI.Button(iceTexBR, "", iceTexBS)) StartCoroutine_Auto(changeIceTex());
            if (GUI.Button(backToMenuR, "", backToMenuS)) StartCoroutine_Auto(Quit());
            if (GUI.Button(restartMenuR, "", restartMenuS)) StartCoroutine_Auto(gameRestart());
        }
    else
        {
            if (GUI.Button(restartGameR, "", restartGameS)) StartCoroutine_Auto(gameRestart());
            if (GUI.Button(showGridR, "", data.Player.option.gridSwitch == false ? showGridOffS : showGridS)) switchGrid();
        }
    }
    
    public virtual IEnumerator menuAppear()
    {
        StartCoroutine_Auto(helpShow(false));
        showMenuGUI = data.Player.option.onTheWay = true;
        // Marker speed is bar width per lap length, so one full lap moves the marker across the
        // whole bar; a lapLen of zero would make it infinite.
        racePointSpeed = 1f / data.Player.level.lapLen * raceLineWidth;
        keepItemsZ = LM.itemsRoot.transform.position.z;
        var speed = Screen.height * 0.3f;
        // Both rects start 0.2 screen heights away from their docked places and slide toward them
        // at 0.3 screen heights per second, about 0.67 s, then snap exactly into place.
        ruleDockR = ruleShowR;
        ruleDockR.y = ruleDockR.y - 0.2f * Screen.height;
        menuDockR = menuHideR;
        menuDockR.y = menuDockR.y + 0.2f * Screen.height;
        while (ruleDockR.y < 0)
        {
            yield return new WaitForEndOfFrame();
            var movespeed = speed * Time.deltaTime;
            ruleDockR.y = ruleDockR.y + movespeed;
            menuDockR.y = menuDockR.y - movespeed;
        }
        ruleDockR = ruleShowR;
        menuDockR = menuHideR;
        data.script.AdMobShow(false, false);
    }
    
    public virtual IEnumerator menuDisappear()
    {
        // Clears onTheWay first, which stops showRule from moving the marker and tells the pending
        // help hide in helpShow to leave the panel alone.
        data.script.AdMobShow(true, false);
        data.Player.option.onTheWay = false;
        var speed = Screen.height * 0.3f;
        var hideY = -0.2f * Screen.height;
        // Slides the rule bar up and the menu down until the rule reaches -0.2 screen heights,
        // then stops drawing both windows.
        while (ruleDockR.y > hideY)
        {
            var movespeed = speed * Time.deltaTime;
            ruleDockR.y = ruleDockR.y - movespeed;
            menuDockR.y = menuDockR.y + movespeed;
            yield return new WaitForEndOfFrame();
        }
        showMenuGUI = false;
    }
    
    public virtual IEnumerator helpShow(bool show)
    {
        var movement = Screen.height * 0.0168f;
        if (show == false)
        {
            // The help panel stays for 2 seconds and is only hidden if a run is still on the way,
            // so a restart within that time keeps it visible.
            yield return new WaitForSeconds(2);
            if (data.Player.option.onTheWay == true)
            {
                // Rises until its local y reaches 5, then snaps to exactly 5 and is deactivated.
                while (helpRoot.transform.localPosition.y < 5)
                {
                    yield return new WaitForEndOfFrame();
                    Vector3 pos = helpRoot.transform.localPosition;
                    pos.y = helpRoot.transform.localPosition.y + movement * Time.deltaTime;
                    helpRoot.transform.localPosition = pos;
                }
                Vector3 hidden = helpRoot.transform.localPosition;
                hidden.y = 5;
                helpRoot.transform.localPosition = hidden;
                helpRoot.SetActiveRecursively(false);
            }
        }
    else
        {
            // Turning the panel off and on again reactivates it and all its children before it
            // slides down to y 0.
            helpRoot.SetActiveRecursively(false);
            helpRoot.SetActiveRecursively(true);
            while (helpRoot.transform.localPosition.y > 0)
            {
                yield return new WaitForEndOfFrame();
                Vector3 pos = helpRoot.transform.localPosition;
                pos.y = helpRoot.transform.localPosition.y - movement * Time.deltaTime;
                helpRoot.transform.localPosition = pos;
            }
            Vector3 shown = helpRoot.transform.localPosition;
            shown.y = 0;
            helpRoot.transform.localPosition = shown;
        }
    }
    
    public virtual IEnumerator gameRestart()
    {
        if (data.Player.option.music == true) BGAudio.Play();
        StartCoroutine_Auto(helpShow(true));
        data.Player.option.onTheWay = false;
        // Each call stamps restartTime; an older fade sees the stamp change and quits, so only the
        // latest restart's fade finishes.
        restartTime = Time.time;
        var callTime = restartTime;
        showMenuGUI = false;
        racePointR.x = racePointX;
        refreshShow("0", "0");
        // Rebuilds the level, closes the menu, reactivates the player and resets it before the
        // flash plays.
        LM.script.makeLevel();
        StartCoroutine_Auto(pauseGame(false));
        data.Player.transform.gameObject.SetActiveRecursively(true);
        PlayerC.script.StartCoroutine_Auto(PlayerC.script.resetPlayer());
        mask.materials = new Material[]{normalMask, lightMask};
        Color setColor = new Color(0.5f, 0.5f, 0.5f, 0);
        // Flashes the light mask up to 0.58 alpha and back to 0 at 3.8 per second, about 0.15 s
        // each way.
        while (setColor.a < 0.58f)
        {
            if (callTime != restartTime) yield break;
            setColor.a = setColor.a + 3.8f * Time.deltaTime;
            mask.materials[1].SetColor("_TintColor", setColor);
            yield return new WaitForEndOfFrame();
        }
        while (setColor.a > 0)
        {
            if (callTime != restartTime) yield break;
            setColor.a = setColor.a - 3.8f * Time.deltaTime;
            mask.materials[1].SetColor("_TintColor", setColor);
            yield return new WaitForEndOfFrame();
        }
        mask.materials = new Material[]{normalMask};
    }
    
    public virtual void pauseGame()
    {
        if (data.Player.option.pause == true)
        {
            // Plays the close or open sound and starts the matching animation; the state flips
            // only through pauseGame(bool).
            Sounds.script.play("menuClose", transform.position);
            StartCoroutine_Auto(pauseGame(false));
        }
    else
        {
            Sounds.script.play("menuOpen", transform.position);
            StartCoroutine_Auto(pauseGame(true));
        }
    }
    
    public virtual IEnumerator pauseGame(bool state)
    {
        // Ignored while another pause animation runs, so repeated presses during a slide have no
        // effect.
        if (pauseAnimaOn == true) yield break;
        pauseAnimaOn = true;
        if (state == true)
        {
            data.script.AdMobShow(true, false);
            // Opening sets pause at the start, saves the player's velocity and makes the body
            // kinematic to freeze it.
            data.Player.option.pause = state;
            keepUserVelocity = data.Player.transform.rigidbody.velocity;
            data.Player.transform.rigidbody.isKinematic = true;
            // The slide stops early if pause is cleared, then the rect snaps to its shown place.
            while (data.Player.option.pause == true && menuDockR.y > menuShowR.y)
            {
                yield return new WaitForEndOfFrame();
                menuDockR.y = menuDockR.y - menuSpeed * Time.deltaTime;
            }
            menuDockR = menuShowR;
        }
    else
        {
            while (menuDockR.y < menuHideR.y)
            {
                menuDockR.y = menuDockR.y + menuSpeed * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            data.script.AdMobShow(false, false);
            menuDockR = menuHideR;
            // Closing restores physics and the saved velocity only after the menu is hidden, and
            // clears pause last, which is what Quit waits for.
            data.Player.transform.rigidbody.isKinematic = false;
            data.Player.transform.rigidbody.velocity = keepUserVelocity;
            data.Player.option.pause = state;
        }
        pauseAnimaOn = false;
    }
    
    public virtual IEnumerator setMusic()
    {
        // setMusicOn keeps presses from overlapping; the button dips 0.05 screen heights at one
        // screen height per second and rises back before the option flips and is saved.
        if (setMusicOn == false)
        {
            setMusicOn = true;
            var keepRect = musicBR;
            var downY = keepRect.y - 0.05f * Screen.height;
            while (musicBR.y > downY)
            {
                musicBR.y = musicBR.y - Time.deltaTime * Screen.height;
                yield return new WaitForEndOfFrame();
            }
            while (musicBR.y < keepRect.y)
            {
                yield return new WaitForEndOfFrame();
                musicBR.y = musicBR.y + Time.deltaTime * Screen.height;
            }
            musicBR = keepRect;
            if (data.Player.option.music == true)
            {
                data.Player.option.music = false;
                BGAudio.Stop();
            }
        else
            {
                data.Player.option.music = true;
                BGAudio.Play();
            }
            setMusicOn = false;
            Game.save();
        }
    }
    
    public virtual void switchGrid()
    {
        // Flips the grid flag, passes it to LM.script.switchGrid and saves the options.
        if (data.Player.option.gridSwitch == true)
        {
            data.Player.option.gridSwitch = false;
        }
    else
        {
            data.Player.option.gridSwitch = true;
        }
        LM.script.switchGrid(data.Player.option.gridSwitch);
        Game.save();
    }
    
    public virtual IEnumerator changeIceTex()
    {
        // Works like setMusic: the same guard and the same button dip before
        // LM.script.changeIceTex runs and the options are saved.
        if (changeIceTexOn == false)
        {
            changeIceTexOn = true;
            var keepRect = iceTexBR;
            var downY = keepRect.y - 0.05f * Screen.height;
            while (iceTexBR.y > downY)
            {
                iceTexBR.y = iceTexBR.y - Time.deltaTime * Screen.height;
                yield return new WaitForEndOfFrame();
            }
            while (iceTexBR.y < keepRect.y)
            {
                yield return new WaitForEndOfFrame();
                iceTexBR.y = iceTexBR.y + Time.deltaTime * Screen.height;
            }
            iceTexBR = keepRect;
            LM.script.changeIceTex();
            changeIceTexOn = false;
            Game.save();
        }
    }
    
    public virtual void fixPlayerPos()
    {
        // Adds a force equal to the negated current gravity vector to the player's rigidbody.
        data.Player.transform.rigidbody.AddForce(-Physics.gravity);
    }
}
