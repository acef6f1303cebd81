using System;

public partial class gameSystem
{
	// Arena cups (four, the fifth slot is the exit).
	private static string[] tougijyou_cup_tbl = name_tbl_make("cup", 4);

	// Enemy group names by cup * 12 + rank * 4 + round.
	private string[] tougijyou_emy_grp_name = name_tbl_make("team", 48);

	// Per cup * 3 + rank: level guide and entry fee.
	private int[,] tougijyou_info_tbl = new int[,] {
		{ 10, 100 }, { 20, 200 }, { 30, 300 },
		{ 30, 300 }, { 40, 400 }, { 50, 500 },
		{ 50, 500 }, { 60, 600 }, { 70, 700 },
		{ 70, 700 }, { 80, 800 }, { 90, 900 },
	};

	// Entry conditions, by cup * 3 + rank.
	private static string[] tougijyou_jyouken_list = name_tbl_make("rule", 12);

	// Rank names.
	private static string[] tougijyou_level_tbl = name_tbl_make("rank", 3);

	// Prize icon pattern by cup * 3 + rank, -1 for none.
	private int[] tougijyou_syouhin_icon_tbl = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

	// Prize text (the item the colosseum person's script gives) and the text shown instead while
	// item 429 is held (empty for none).
	private static string[,] tougijyou_syouhin_list = new string[,] {
		{ "item 40", "" }, { "item 41", "" }, { "item 42", "" },
		{ "item 43", "" }, { "item 44", "" }, { "item 45", "" },
		{ "item 46", "" }, { "item 47", "" }, { "item 48", "" },
		{ "item 49", "" }, { "item 50", "" }, { "item 51", "" },
	};
}
