// The Editor scene's jobs, E1 to E6 (browse, put, select and move, save, play, pause and view), played with typed
// commands; units are saved in the fixture's folder.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test gets a new instance and so a fresh copy of the assets in its own folder, so tests
/// that delete, rename or rewrite unit files such as 1.01 do not affect the next one.
/// </summary>
public class EditorTests : Play
{
	/// <summary>
	/// For example, Unit("1.02") gives the path dir/Resources/Units/1.02.txt.
	/// </summary>
	string Unit(string name) => Path.Combine(dir, "Resources", "Units", name + ".txt");
	/// <summary>
	/// Takes the text after "pieces: " in the show output, up to the end of that line; for example
	/// "pieces: coin 6, tree 1\n..." gives "coin 6, tree 1". If show prints no "pieces: ", indexing
	/// [1] throws.
	/// </summary>
	string Pieces() => Do("show").Split("pieces: ")[1].Split('\n')[0];
	/// <summary>
	/// This is a prefix match, so Shown("Pos &gt;6.00") also accepts a control whose text goes on
	/// with the Rot and Sum lines.
	/// </summary>
	static bool Shown(string text) => GUI.controls.Exists(c => c.text.StartsWith(text));
	static float RootZ => LM.itemsRoot.transform.position.z;

	[Fact]
	public void E1_arrows_browse_units_and_months_and_Load_opens_a_typed_name()
	{
		Start(); OpenEditor();
		Assert.Equal("coin 6", Pieces());
		Do("click >");
		Assert.True(Shown("1.02"));
		Assert.Equal("coin 6, frog 1, helmet 1, tree 1", Pieces());
		Do("click > 2");
		Assert.True(Shown("2.02"));
		Assert.Equal("coin 6, spring 1, wing 1", Pieces());
		// Clicks the name field, types 1.01 into it and loads it, which brings back the first
		// unit's six coins.
		Do("click 2.02", "type 1.01", "click Load");
		Assert.Equal("coin 6", Pieces());
	}

	[Fact]
	public void E1_Load_of_an_empty_or_unknown_name_keeps_the_course()
	{
		Start(); OpenEditor();
		// A "type" with no text leaves the field empty, and Load then keeps the 1.02 pieces. The
		// unknown name 9.99 below is checked the same way.
		Do("click >", "click 1.02", "type", "click Load");
		Assert.Equal("coin 6, frog 1, helmet 1, tree 1", Pieces());
		Do("type 9.99", "click Load");
		Assert.Equal("coin 6, frog 1, helmet 1, tree 1", Pieces());
	}

	[Fact]
	public void E2_a_piece_from_the_list_and_End_puts_it_again()
	{
		Start(); OpenEditor();
		// Escape pauses, as E6 shows. Clear empties the unit, so the single tree counted after
		// this comes only from clicking it in the list.
		Do("wait 3", "key Escape", "click Clear", "click tree");
		Assert.Equal("tree 1", Pieces());
		Do("key End"); // copies the selection
		Assert.Equal("tree 2", Pieces());
		Do("key Escape", "key End"); // nothing selected: the last piece again
		Assert.Equal("tree 3", Pieces());
	}

	[Fact]
	public void E3_click_selects_arrows_raise_drag_moves_and_Delete_removes()
	{
		Start(); OpenEditor();
		Do("wait 3", "key Escape", "tap coin");
		Assert.True(Shown("Pos >6.00"));
		// The coin starts at 6; the drag adds 2.2, giving 8.2, and the assertion expects 8.00, so
		// the position snaps.
		Do("key UpArrow", "press Mouse0", "drag 0 2.2", "release Mouse0");
		Assert.True(Shown("Pos >8.00"), "moved 2.2 and snapped to 8");
		// The coin's local y is -3 after one UpArrow of 0.5, so it stood at -3.5 before.
		Assert.True(Engine.objects.Exists(g => g.name == "coin" && g.transform.localPosition.y == -3f), "raised 0.5");
		Do("key Delete");
		Assert.Equal("coin 5", Pieces());
	}

	[Fact]
	public void E3_the_right_button_turns_the_selection_to_the_tilt_and_a_double_click_selects_another_alone()
	{
		Start(); OpenEditor();
		// The tilt is 33, and the message expects Rot 35, the nearest step of 5.
		Do("wait 3", "key Escape", "tap coin", "tilt 33", "press Mouse1", "release Mouse1");
		Assert.True(Shown("Pos >6.00\nRot >35\nSum >1"), "turned to the tilt in steps of 5");
		Do("tap coin 2");
		Assert.True(Shown("Pos >6.00"), "one click keeps the selection");
		// A double click on the second coin drops the first and selects this coin alone, at 8.00
		// with no rotation.
		Do("tap coin 2 twice");
		Assert.True(Shown("Pos >8.00\nRot >0\nSum >1"));
	}

	[Fact]
	public void E4_save_writes_the_unit_file_in_order_of_position()
	{
		Start(); OpenEditor();
		Do("wait 3", "key Escape", "click tree", "click Save");
		string[] lines = File.ReadAllLines(Unit("1.01"));
		// The first field of each line is the position, and the check below needs these to be in
		// ascending order.
		int[] pos = lines.Select(l => int.Parse(l.Split(' ')[0])).ToArray();
		// Seven lines: the six coins of 1.01 plus the tree that was put.
		Assert.Equal(7, lines.Length);
		Assert.Equal(pos.OrderBy(p => p), pos);
		Assert.Equal("3", lines[0].Split(' ')[1]); // the tree, put last, before the coins
	}

	[Fact]
	public void E4_E5_a_comma_locale_reads_and_writes_the_point_decimals_of_units_and_days()
	{
		CultureInfo keep = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so a parse or format that used the current culture
		// would change "0.4"-style values. The culture is restored in finally even when an
		// assertion fails.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Start(); OpenEditor();
			string one = File.ReadAllText(Unit("1.01"));
			Do("wait 3", "key Escape", "click Save");
			// Loading and then saving unchanged must give back the file byte for byte.
			Assert.Equal(one, File.ReadAllText(Unit("1.01")));
			Do("click Play");
			Assert.Equal(0.4f, P.level.difficult); // day 01.01's "difficult 0.4"
		}
		finally { CultureInfo.CurrentCulture = keep; }
	}

	[Fact]
	public void E4_Replace_refuses_a_name_that_exists_and_else_renames_the_file()
	{
		Start(); OpenEditor();
		string one = File.ReadAllText(Unit("1.01")), two = File.ReadAllText(Unit("1.02"));
		// 1.02 already exists, so both files stay as they were.
		Do("click 1.01", "type 1.02", "click Replace");
		Assert.Equal(two, File.ReadAllText(Unit("1.02")));
		Assert.True(File.Exists(Unit("1.01")));
		// With a free name, the content of 1.01 moves to 1.09.
		Do("type 1.09", "click Replace");
		Assert.Equal(one, File.ReadAllText(Unit("1.09")));
		Assert.False(File.Exists(Unit("1.01")), "the old file is deleted");
	}

	[Fact]
	public void E4_Delete_removes_the_unit_file_and_shows_the_one_before()
	{
		Start(); OpenEditor();
		// Holding Command turns Delete into deleting the unit file; in E3 a plain Delete removes
		// only the selected piece.
		Do("press LeftCommand", "key Delete", "release LeftCommand");
		Assert.False(File.Exists(Unit("1.01")));
		// The test expects 2.03 to be shown after 1.01 is gone.
		Assert.True(Shown("2.03"));
	}

	[Fact]
	public void E5_Play_runs_the_unit_and_Editor_goes_back()
	{
		Start(); OpenEditor();
		Do("click >");
		Assert.Contains("scene: Game", Do("click Play", "wait 2"));
		Assert.Contains("tree", Pieces());
		// Going back to the Editor returns to the unit that was played, 1.02.
		Assert.Contains("scene: Editor", Do("click Editor"));
		Assert.True(Shown("1.02"));
	}

	[Fact]
	public async Task E5_Play_lays_a_unit_whose_pieces_stand_at_the_penguin_s_spot_to_the_day_s_length()
	{
		Start(); OpenEditor();
		// Clear, then two coins are put, with Escape between them, before saving.
		Do("wait 3", "key Escape", "click Clear", "click coin", "key Escape", "click coin", "key Escape", "click Save");
		Assert.All(File.ReadAllLines(Unit("1.01")), l => Assert.StartsWith("-3 ", l));
		// Play runs on a worker task so that a laying loop that never ends can be cut off after 5
		// s, instead of blocking the test forever.
		Task<string> play = Task.Run(() => Do("click Play"));
		if (await Task.WhenAny(play, Task.Delay(5000)) != play) P.level.length = 0; // a hang: ends the laying loop
		await play;
		Assert.Equal(112, P.level.lapLen); // a coin pair every 3 m to day 01.01's 100, and 10 for the gates
	}

	[Fact]
	public void E6_Esc_pauses_and_a_vertical_drag_moves_the_view()
	{
		Start(); OpenEditor();
		Do("key Escape");
		Assert.True(Shown("Pause"));
		// The view's z is recorded while paused, so the wait below must leave it unchanged.
		float z = RootZ;
		Do("wait 1");
		Assert.Equal(z, RootZ);
		Do("press Mouse0", "drag 0 3", "release Mouse0");
		// The third argument compares to 3 decimal places.
		Assert.Equal(z - 3, RootZ, 3);
		Do("key Escape");
		// After resuming, the course moves on past the 3 m that the drag already took it.
		Assert.True(Shown("Play") && RootZ < z - 3.5f);
	}
}
