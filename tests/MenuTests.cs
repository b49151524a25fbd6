// The Menu scene's jobs, M1 to M8 (main page, months, days, play, music, reset, links, editor), played with typed commands.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Menu buttons take two taps: the first shows the help text and the second acts, as M1 checks.
/// </summary>
public class MenuTests : Play
{
	/// <summary>
	/// A record for day 01.01 that M3 reads back as 100 meters, score 30 at 95% and combo 10.
	/// </summary>
	const string Record = "record 01.01 30 10 95 3 100 100\n";
	static float PenguinX => GameObject.Find("penguin").transform.position.x;

	[Fact]
	public void M1_one_tap_shows_help_a_second_enters_and_Back_returns()
	{
		Start();
		// One tap only shows the help, so no option page text such as musicT appears yet.
		string once = Do("tap Option");
		Assert.Contains("helpText: Game Option And Information.", once);
		Assert.DoesNotContain("musicT", once);
		Assert.True(PenguinX > 0.1f, "the penguin walks toward Option");
		Assert.Contains("musicT: music on", Do("tap Option"));
		Assert.Contains("title: Spin Penguin", Do("wait 1", "tap Back"));
	}

	[Fact]
	public void M2_month_list_shows_number_score_stars_lock_and_pages()
	{
		Start(Record);
		string list = Do("tap Game", "tap Game");
		Assert.Contains("month: 1", list);
		Assert.Contains("score: 30", list);
		Assert.Contains("star: 3/9", list);
		Assert.DoesNotContain("lock", list);
		Assert.True(GameObject.Find("arrows/L") && !GameObject.Find("arrows/R"), "more pages to the right only");
		// A slide of -400 turns to the next page, month 2, which has no record and is locked.
		string next = Do("slide -400");
		Assert.Contains("month: 2", next);
		Assert.Contains("lock: locked", next);
		Assert.Contains("star: 0/9", next);
		Assert.True(GameObject.Find("arrows/R") && !GameObject.Find("arrows/L"), "more pages to the left only");
		Assert.Contains("month: 1", Do("slide 400"));
		Assert.Contains("bad argument", Do("slide")); // no distance: nothing held after it
		Assert.Contains("title: Spin Penguin", Do("tap Back"));
	}

	[Fact]
	public void M3_a_month_shows_its_days_and_a_tap_on_a_day_tells_it()
	{
		Start();
		string days = Do("tap Game", "tap Game", "tap Level");
		Assert.Contains("day: 1", days);
		// Without a record, two days show as locked; with Record, only one does.
		Assert.Equal(2, Count(days, "back: locked"));
		Assert.Contains("helpText: Start challenging this level.", Do("tap Day 1"));
		// The constructor of Play sets nowDay to -1, so after tapping day 1 it holds 0, the
		// zero-based index of the first day.
		Assert.Equal(0, Menu.nowDay);
	}

	[Fact]
	public void M3_M4_a_locked_day_refuses_to_start()
	{
		Start();
		Do("tap Game", "tap Game", "tap Level");
		Assert.Contains("helpText: You can not play this level now!", Do("tap Day 2"));
		// Two taps and a wait still leave the locked day unplayed, in the Menu scene.
		Do("tap Day 2", "wait 2");
		Assert.Equal("Menu", Engine.scene);
	}

	[Fact]
	public void M3_M4_a_record_tells_the_day_and_opens_the_next()
	{
		Start(Record);
		string days = Do("tap Game", "tap Game", "tap Level");
		Assert.Contains("day: 2", days);
		Assert.Contains("Times: 1", days);
		Assert.Equal(1, Count(days, "back: locked"));
		Assert.Contains("Total course is 100 meters, score 30(95%), combo 10. Challenge 120 meters again.", Do("tap Day 1"));
		// The record opens day 2, so two taps start it on date 01.02.
		Assert.Contains("date: 01.02", Do("tap Day 2", "tap Day 2", "wait 2"));
	}

	[Fact]
	public void M4_two_taps_on_an_open_day_open_the_game()
	{
		Start();
		string game = OpenDay(1);
		Assert.Contains("scene: Game", game);
		Assert.Contains("date: 01.01", game);
		Assert.Equal("Game", Engine.scene);
	}

	[Fact]
	public void M5_music_off_is_saved_and_kept_at_the_next_start()
	{
		Start();
		Assert.Contains("off: music off", Do("tap Option", "tap Option", "tap Music", "tap Music"));
		Assert.Contains("music False", File.ReadAllText(Game.file));
		// A second Start reads the save, and music must still be off.
		Start();
		Assert.False(P.option.music);
		string s = Do("tap Option", "tap Option");
		Assert.Contains("off: music off", s);
		// No "sound:" line is printed anywhere, whether in the menu, opening the day, or running
		// the game.
		Assert.DoesNotContain("sound:", s + Do("wait 1", "tap Back") + OpenDay() + Do("wait 3", "tap")); // menu and game alike
		Assert.Equal("Game", Engine.scene);
	}

	[Fact]
	public void M6_reset_clears_the_scores_and_saves()
	{
		Start(Record);
		Assert.Contains("Game Data Clear!", Do("tap Option", "tap Option", "tap Reset", "tap Reset"));
		// After the reset, the save holds no record line.
		Assert.DoesNotContain("record", File.ReadAllText(Game.file));
		string list = Do("tap Back", "tap Game", "tap Game");
		Assert.Contains("score: 0", list);
		Assert.Contains("star: 0/9", list);
	}

	[Fact]
	public void M7_links_and_mail_open_through_the_bindings()
	{
		Start();
		string main = Do("tap More", "tap More", "tap Logo", "tap Logo");
		// Each link must be opened exactly once, even though its button is tapped twice.
		Assert.Equal(1, Count(main, "open web: https://pinewood.example/MoreGames"));
		Assert.Equal(1, Count(main, "open web: https://pinewood.example/spin-penguin"));
		string option = Do("tap Option", "tap Option", "tap Review", "tap Review", "tap Feedback", "tap Feedback",
			"tap Mail", "tap Mail", "tap Help", "tap Help");
		Assert.Contains("open url: https://pinewood.example/spin-penguin/review", option);
		Assert.Contains("mail compose: to 'feedback@pinewood.example', subject 'Spin Penguin Feedback'", option);
		Assert.Contains("mail compose: to '', subject 'I have a funny iPhone/Android game for you!'", option);
		Assert.Contains("open web: https://pinewood.example/spin-penguin/tutorial", option);
	}

	[Fact]
	public void M8_two_taps_on_Editor_open_the_Editor()
	{
		Start();
		Assert.Contains("scene: Editor", OpenEditor());
		Assert.Contains(GUI.controls, c => c.text == "1.01");
	}

	/// <summary>
	/// Counts substring matches: Split gives one more piece than there are matches, so "x back:
	/// locked y back: locked" splits into 3 pieces, giving 2.
	/// </summary>
	static int Count(string s, string part) => s.Split(part).Length - 1;
}
