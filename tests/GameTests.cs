// The Game scene's jobs, G1 to G10 (course, motion, jump and tilt, start gate, coins, items, obstacles, pause, finish,
// ready go), and the branches of their rules, played with typed commands.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The units of day 01.01 are rewritten for each test through Day, so most courses below hold only
/// the pieces a test places.
/// </summary>
public class GameTests : Play
{
	const string Short = "step 0\ndifficult 1\nlength 1\nspeed 8"; // one unit, then the finish gate

	// day 01.01 with these settings, its course made of these units (files 1.01, 2.01, ...: "pos id rot high" lines)
	void Day(string day, params string[] units)
	{
		string u = Path.Combine(dir, "Resources", "Units");
		// Every existing unit file is deleted first, so only the units given here can make up the
		// course.
		foreach (string f in Directory.GetFiles(u)) File.Delete(f);
		// The i-th unit becomes file "(i+1).01.txt"; for example, three units give 1.01, 2.01 and
		// 3.01.
		for (int i = 0; i < units.Length; i++) File.WriteAllText(Path.Combine(u, (i + 1) + ".01.txt"), units[i]);
		File.WriteAllText(Path.Combine(dir, "Resources", "Levels", "01.01.txt"), day);
	}
	// a fresh start (with this save) into a short day 01.01 of one unit
	string Go(string unit, string save = null)
	{
		Day(Short, unit);
		Start(save);
		return OpenDay();
	}
	// n coins a step apart from pos, on the floor (rot 0) or out of reach on the roof (rot 180)
	static string Coins(int pos, int n, int rot = 0) => string.Concat(Enumerable.Range(pos, n).Select(p => p + " 0 " + rot + " -4.5\n"));
	// waits until the finish gate or a fall ends the run
	string Run()
	{
		string s = "";
		// Waits at most 45 s, one second at a time, and stops early once finish or gameOver is
		// set.
		for (int i = 0; i < 45 && !P.option.finish && !P.option.gameOver; i++) s += Do("wait 1");
		// One more second after the end, so the output that follows the finish or fall is captured
		// too.
		return s + Do("wait 1");
	}
	/// <summary>
	/// Returns null when no visible text has that name, which the tests use to check that something
	/// is hidden.
	/// </summary>
	static string Text(string name) => Host.VisibleTexts().FirstOrDefault(t => t.name == name)?.text;
	/// <summary>
	/// For example, Lit("nowStar") is 3 when three active starLite objects hang under nowStar.
	/// </summary>
	static int Lit(string at) => Engine.objects.Count(g => g.name == "starLite" && g.activeInHierarchy && g.transform.parent?.name == at);
	/// <summary>
	/// Walks up from the parent, not from t itself. It is true once it reaches the items root, and
	/// false when it runs off the top of the hierarchy.
	/// </summary>
	static bool Under(Transform t) { while ((t = t.parent) != null && t != LM.itemsRoot.transform) { } return t != null; }
	static float RootZ => LM.itemsRoot.transform.position.z;
	string Save => File.ReadAllText(Game.file);
	/// <summary>
	/// Counts whole lines after trimming; MenuTests.Count instead counts substrings.
	/// </summary>
	static int Count(string s, string line) => s.Split('\n').Count(l => l.Trim() == line);

	[Fact]
	public void G1_course_is_built_from_the_days_units_between_start_and_finish_gates()
	{
		// months 1 and 2 (step 1) are used, never month 3's hole
		Day("step 1\ndifficult 1\nlength 30\nspeed 8", Coins(0, 2), "0 8 0 -2\n2 0 0 -4.5", "0 9 0 -4.5");
		Start();
		// The menu shows 30, while the course laid below is checked at 40 to 45, which includes
		// the gates.
		Assert.Contains("lapLen: 30", OpenDay());
		var names = new List<string>();
		var coins = new HashSet<GameObject>();
		for (int i = 0; i < 30 && !P.option.finish; i++)
		{
			Do("wait 0.5");
			foreach (GameObject g in Engine.objects.Where(g => Under(g.transform)))
			{
				// Only direct children of the root, or of "!new make", are named, so the parts
				// inside each piece do not show up.
				if (g.transform.parent == LM.itemsRoot.transform || g.transform.parent.name == "!new make") names.Add(g.name);
				// A HashSet, so each coin that is seen across the samples counts once, and the
				// total must equal scoreSum.
				if (g.tag == "Coin") coins.Add(g);
			}
		}
		Assert.True(P.option.finish);
		// Ordinal order sorts the "!" name first.
		Assert.Equal(new[] { "!new make", "coin", "lapsEnd", "lapsStart", "platform" }, names.Distinct().OrderBy(n => n, System.StringComparer.Ordinal));
		Assert.Equal(P.level.scoreSum, coins.Count);
		Assert.InRange(P.level.lapLen, 40, 45);
	}

	[Fact]
	public void G1_each_unit_turns_the_course_by_its_angle_either_way_also_below_zero()
	{
		// One unit turned 30 degrees, over a course long enough to repeat it many times.
		Day("step 0\ndifficult 1\nlength 300\nspeed 8", "0 0 30 -4.5");
		Start();
		OpenDay();
		var rot = new SortedDictionary<float, float>(); // a unit's coin, by its place, at its angle
		for (int i = 0; i < 45 && !P.option.finish; i++)
		{
			Do("wait 1");
			foreach (GameObject g in Engine.objects.Where(g => g.name == "coin" && g.tag != "Coin" && Under(g.transform)))
				rot.TryAdd(g.transform.localPosition.z, g.transform.eulerAngles.z);
		}
		// The turn between neighbouring places is wrapped into 0 to 360 and rounded: 0 then 30
		// gives 30, and 30 then 0 gives Repeat(-30, 360) = 330.
		var turns = rot.Values.Zip(rot.Values.Skip(1), (a, b) => (float)System.Math.Round(Mathf.Repeat(b - a, 360)));
		Assert.Equal(new float[] { 30, 330 }, turns.Distinct().OrderBy(t => t));
	}

	[Fact]
	public void G2_course_moves_toward_the_penguin_pieces_come_and_go_and_the_floor_scrolls()
	{
		Start();
		OpenDay();
		GameObject gate = Engine.objects.Find(g => g.name == "lapsStart");
		// The floor's texture offset must change as the course runs, which shows it scrolls.
		float z = RootZ, floor = LM.script.iceMat.material.GetTextureOffset("_MainTex").y;
		Assert.True(gate.transform.position.z > 0);
		Do("wait 2");
		Assert.True(RootZ < z - 5);
		Assert.NotEqual(floor, LM.script.iceMat.material.GetTextureOffset("_MainTex").y);
		Assert.Contains(Engine.objects, g => g.name == "coin" && g.transform.position.z > 5);
		Do("wait 3");
		// After 5 s in all, the start gate has left the list of objects.
		Assert.DoesNotContain(gate, Engine.objects);
	}

	// Space pressed: did the penguin jump
	bool Jumps()
	{
		host.Settle = 0.1f;
		bool jumped = Do("press Space", "wait 0.2").Contains("sound: jump");
		Do("release Space");
		host.Settle = 1;
		return jumped;
	}

	[Fact]
	public void G2_pieces_that_go_behind_together_go_in_the_same_frame()
	{
		// The coin at 20 keeps the run going after the trees have passed.
		Go("10 3 180 -4.5\n10 3 180 -4.5\n" + Coins(20, 1)); // two trees side by side on the roof
		// With Settle at 0, each 0.03 s wait samples about one frame.
		host.Settle = 0;
		var trees = new List<int>(); // on the course, frame by frame
		for (int i = 0; i < 300 && !P.option.finish; i++)
		{
			Do("wait 0.03");
			trees.Add(Engine.objects.Count(g => g.name == "tree" && g.tag != "Block" && Under(g.transform)));
		}
		Assert.Contains(2, trees);
		// Seeing 2 but never exactly 1 shows that both trees left within the same sample.
		Assert.DoesNotContain(1, trees);
	}

	[Fact]
	public void G3_space_or_a_touch_jumps_from_where_it_rests_in_the_air_only_with_the_wing_and_tilt_turns_gravity()
	{
		Start();
		OpenDay();
		Do("wait 2");
		host.Settle = 0.1f;
		Assert.Contains("sound: jump", Do("press Space", "wait 0.2"));
		Assert.True(P.transform.position.y > -4);
		// A second press while still in the air gives no jump, because no wing is held.
		Assert.DoesNotContain("sound: jump", Do("release Space", "press Space")); // in the air, no wing
		Assert.Contains("sound: jumpDown", Do("release Space", "wait 2"));
		Assert.Contains("sound: jump", Do("tap"));
		Do("wait 2", "tilt 30", "wait 3");
		// The tilt of 30 rolls the penguin sideways, past x = 2.
		Assert.True(P.transform.position.x > 2);
		Assert.InRange(PlayerC.script.myShadow.eulerAngles.z, 15, 45);
		Assert.True((Host.MainCamera().transform.rotation * Vector3.forward).x > 0.01f);
		Assert.True(Jumps(), "from rest, rolled round the tube");

		// The second part starts a new run: id 2 at 0 gives the wing, and the coin at 30 keeps the
		// run alive meanwhile.
		Go("0 2 0 -4.5\n" + Coins(30, 1));
		// Polls every 0.05 s, up to 5 s, until an item is held.
		for (int i = 0; i < 100 && P.state.item == null; i++) Do("wait 0.05");
		Assert.Equal("wing", P.state.item);
		host.Settle = 0.1f;
		Do("press Space", "wait 0.2", "release Space");
		// This press comes while still in the air from the jump before it, and it jumps because
		// the wing is held.
		Assert.Contains("sound: jump", Do("press Space"));
	}

	[Fact]
	public void G4_start_gate_brings_the_days_speed_and_shows_the_race_and_menu_bars()
	{
		Start();
		OpenDay();
		// Before the start gate the speed is 3, and after passing it the speed is 4.
		Assert.Equal(3, P.game.speed);
		Assert.DoesNotContain("raceLineS", Do("show"));
		string shown = Do("wait 4", "show");
		Assert.Equal(4, P.game.speed);
		Assert.Contains("[raceLineS]", shown);
		Assert.Contains("[menuGS]", shown);
		Assert.Contains("[pauseBS]", shown);
	}

	[Fact]
	public void G5_coins_raise_score_and_rate_and_combos_burst_at_each_10_and_50()
	{
		string s = Go(Coins(0, 50));
		// Runs only until 5 coins, checking that no combo text shows before the first 10.
		for (int i = 0; i < 40 && P.game.score < 5; i++) s += Do("wait 0.25");
		Assert.Null(Text("combo"));
		s += Run();
		Assert.Equal("50", SceneC.script.scoreT.text);
		Assert.Equal("100%", SceneC.script.rateT.text);
		Assert.Contains("  combo: 50", s);
		// Five combo10 bursts, at 10, 20, 30, 40 and 50, and one combo50.
		Assert.Equal(5, Count(s, "sound: combo10"));
		Assert.Equal(1, Count(s, "sound: combo50"));
		Assert.Contains("  bubbleT: 50", s);
	}

	[Fact]
	public void G6_helmet_gives_its_power_for_a_while_blinking_before_it_ends()
	{
		// The coin at 60 keeps the run going long enough for the helmet to run out.
		Go("0 1 0 -4.5\n" + Coins(60, 1));
		var mat = P.transform.GetComponent<SkinnedMeshRenderer>();
		var blink = new List<string>();
		for (int i = 0; i < 300 && P.state.item == null; i++) Do("wait 0.05");
		Assert.Equal("helmet", P.state.item);
		Assert.Equal("penguinHelmet", mat.material.name);
		for (int i = 0; i < 300 && P.state.item == "helmet"; i++) { Do("wait 0.05"); blink.Add(mat.material.name); }
		Assert.Null(P.state.item);
		Assert.Equal("penguin", mat.material.name);
		// The plain material turns up before the last three samples while the helmet is still
		// held, which is the blinking.
		Assert.Contains("penguin", blink.Take(blink.Count - 3));
		// More than 40 samples of 0.05 s, so the helmet lasted over 2 s.
		Assert.True(blink.Count > 40);
	}

	[Fact]
	public void G7_tree_shakes_spring_throws_buffer_slows_hole_drops_and_frog_pushes()
	{
		string s = Go("0 3 0 -4.5\n3 6 0 -4.5\n4 7 0 -1\n12 9 0 -4.5") + Run();
		// Coin sounds are left out, and anything heard before treeShack is skipped, so only the
		// order of the obstacles is compared.
		string[] heard = s.Split('\n').Where(l => l.StartsWith("sound: ") && l != "sound: getCoin").ToArray();
		Assert.Equal(new[] { "sound: treeShack", "sound: spring", "sound: jump", "sound: buffer", "sound: jumpDown", "sound: inWater" },
			heard.SkipWhile(l => l != "sound: treeShack").ToArray());
		Assert.Equal("splash", Text("dropInWater"));
		Assert.True(P.option.gameOver);

		// A new run with only a frog at 0; the push has to move the penguin more than 2 off the
		// centre line.
		Assert.Contains("sound: frogExplode", Go("0 4 0 -4.5\n" + Coins(20, 1)) + Do("wait 4"));
		Assert.True(Mathf.Abs(P.transform.position.x) > 2, "pushed: " + P.transform.position);
	}

	[Fact]
	public void G7_the_spring_s_throw_ending_leaves_a_wing_jump_begun_during_it_to_its_own_end()
	{
		Go("0 2 0 -4.5\n6 6 0 -4.5\n" + Coins(30, 1));
		host.Settle = 0;
		// Polls every 0.03 s, at most 200 times, until the spring throws.
		for (int i = 0; i < 200 && !Do("wait 0.03").Contains("sound: spring"); i++) { }
		// The jump begins during the throw; 0.27 s later, gravity must still be off.
		Do("wait 0.1", "press Space", "wait 0.27");
		Assert.Equal("wing", P.state.item);
		Assert.False(PlayerC.script.rigidbody.useGravity, "the wing jump still pushes");
	}

	[Fact]
	public void G8_pause_menu_and_the_running_buttons()
	{
		Start();
		OpenDay();
		Do("wait 3");
		// Each of the three Escape presses in the running game prints Application.Quit once.
		Assert.Equal(3, Count(Do("key Escape", "key Escape", "key Escape"), "Application.Quit"));
		Assert.Contains("sound: menuOpen", Do("click pauseBS"));
		Assert.True(P.option.pause);
		float z = RootZ;
		string menu = Do("wait 1", "show");
		// While paused, the course does not move.
		Assert.Equal(z, RootZ);
		foreach (string b in new[] { "[musicBS]", "[iceTexBS]", "[backToMenuS]", "[restartMenuS]" }) Assert.Contains(b, menu);
		Do("click musicBS");
		Assert.False(P.option.music);
		// The music setting is written to the save right away.
		Assert.Contains("music False", Save);
		Do("click iceTexBS");
		Assert.Equal("grid1", LM.script.iceMat.material.name);
		Do("click returnBS");
		Assert.False(P.option.pause);
		Do("click showGridS");
		// The running bar's grid button switches the floor back from grid1 to ice and saves the
		// choice.
		Assert.Equal("ice", LM.script.iceMat.material.name);
		Assert.Contains("gridSwitch False", Save);
		Do("wait 3", "click restartGameS");
		// Restart puts the course back ahead of the penguin, beyond z 10.
		Assert.True(RootZ > 10);
		Do("wait 3", "click pauseBS", "click backToMenuS", "wait 1");
		Assert.Equal("Menu", Engine.scene);
	}

	[Fact]
	public void G8_back_to_the_menu_while_the_pause_menu_still_slides_in()
	{
		Start();
		OpenDay();
		Do("wait 3");
		host.Settle = 0;
		Do("click pauseBS", "wait 0.03");
		GUI.Click(new Vector2(508, 580)); // the back button's top, the part already on screen
		// A single frame after the click, then 2 s for the scene to change.
		Engine.Frame();
		host.Settle = 1;
		Do("wait 2");
		Assert.Equal("Menu", Engine.scene);
	}

	[Fact]
	public void G9_finish_shows_the_result_saves_the_record_and_offers_quit_restart_next()
	{
		Day(Short, Coins(0, 10));
		// A second day, 01.02, exists so that Next has a day to open.
		File.WriteAllText(Path.Combine(dir, "Resources", "Levels", "01.02.txt"), Short);
		Start();
		OpenDay();
		Run();
		// Each name in the second array is mapped to its visible text and compared in order.
		Assert.Equal(new[] { "01.01", "TUE", "1", "21", "10", "10" }, new[] { "date", "day", "lapLen", "lapNext", "nowScore", "highScore" }.Select(Text));
		Assert.Equal(3, Lit("nowStar"));
		Assert.Contains("record 01.01 10 10 100 3 1 1", Save);
		// Each end button is tapped twice here.
		Do("tap Next", "tap Next");
		Assert.Equal("01.02", Text("date"));
		Do("wait 3");
		// A jump shows that control is back after Next.
		Assert.True(Jumps(), "after Next, as on a fresh start");
		Run();
		Do("tap Restart", "tap Restart");
		Assert.False(P.option.finish);
		Assert.Equal("01.02", Text("date"));
		Do("wait 3");
		Assert.True(Jumps(), "after Restart, as on a fresh start");
		Run();
		Do("tap Quit", "tap Quit", "wait 1");
		Assert.Equal("Menu", Engine.scene);
	}

	[Fact]
	public void G10_a_fresh_start_shows_ready_go_and_fades_the_panel_away()
	{
		Start();
		string s = OpenDay();
		Assert.Contains("sound: readyGo", s);
		Assert.Equal("READY GO", Text("readyGo"));
		Do("wait 3");
		Assert.Null(Text("readyGo"));
		Assert.False(Engine.objects.Find(g => g.name == "finish").activeInHierarchy);
	}

	[Fact]
	public void A_coin_let_by_ends_the_combo()
	{
		// Twelve coins on the floor, one at 14 on the roof out of reach, and one at 17 on the
		// floor.
		string s = Go(Coins(0, 12) + Coins(14, 1, 180) + Coins(17, 1));
		for (int i = 0; i < 40 && P.game.score < 12; i++) s += Do("wait 0.25");
		Assert.Equal(12, P.game.combo);
		s = Run();
		Assert.Contains("sound: lostCombo", s);
		Assert.Equal(13, P.game.score);
		// Missing the coin at 14 ends the combo of 12, and the coin at 17 starts a new one: the
		// score is 13 and the combo 1.
		Assert.Equal(1, P.game.combo);
	}

	[Fact]
	public void Landing_too_fast_breaks_the_egg()
	{
		string s = Go("0 6 0 -4.5\n" + Coins(20, 1)) + Run();
		Assert.Contains("sound: spring", s);
		Assert.Contains("sound: eggBreak", s);
		Assert.True(P.option.gameOver);
		Assert.True(PlayerC.script.eggBreak.activeInHierarchy);
		Assert.False(P.transform.gameObject.activeInHierarchy);
	}

	[Fact]
	public void Helmet_breaks_an_iceberg_and_no_helmet_breaks_the_egg()
	{
		// Helmet at 0, iceberg at 3 and a coin at 6; the second run below leaves out the helmet.
		string s = Go("0 1 0 -4.5\n3 5 0 -4.5\n" + Coins(6, 1)) + Run();
		Assert.Contains("sound: iceBreak", s);
		Assert.True(P.option.finish);
		Assert.False(P.option.gameOver);

		s = Go("3 5 0 -4.5\n" + Coins(6, 1)) + Run();
		Assert.Contains("sound: eggBreak", s);
		Assert.True(P.option.gameOver);
	}

	[Fact]
	public void Stars_at_50_70_and_90_percent()
	{
		// The coins that are not taken are put on the roof, so out of 10: 4 gives 40% and no star,
		// 5 gives 50% and 1 star, 7 gives 70% and 2, and 9 gives 90% and 3.
		foreach (var (got, stars) in new[] { (4, 0), (5, 1), (7, 2), (9, 3) })
		{
			Go(Coins(0, got) + Coins(got, 10 - got, 180));
			Run();
			Assert.Equal(got * 10, P.game.rate);
			Assert.Equal(stars, Lit("nowStar"));
		}
	}

	[Fact]
	public void A_three_star_record_lengthens_the_course()
	{
		// A three-star record for 01.01. The menu then offers 120 m, and the laid course, with its
		// gates, is at least 130.
		Start("record 01.01 30 10 95 3 100 100\n");
		Assert.Contains("lapLen: 120", OpenDay());
		Assert.True(P.level.lapLen >= 130, "a course of 120 between the gates: " + P.level.lapLen);
	}

	[Fact]
	public void A_record_is_only_replaced_by_a_better_score()
	{
		// A saved 20 beats the run's 10 and is kept, while a saved 9 is replaced by 10.
		foreach (var (saved, kept) in new[] { (20, 20), (9, 10) })
		{
			Go(Coins(0, 10), "record 01.01 " + saved + " 0 50 1 1 1\n");
			Run();
			Assert.Equal(kept.ToString(), Text("highScore"));
			Assert.Contains("record 01.01 " + kept + " ", Save);
		}
	}
}
