public partial class gameSystem
{
	// Arena: four cups of three levels, four rounds each (cup * 12 + level * 4 + round).
	private readonly string[] e_tougijyou_cup_tbl = name_tbl_make("cup", 4);
	private readonly string[] e_tougijyou_level_tbl = name_tbl_make("level", 3);
	private readonly string[] e_tougijyou_jyouken_list = name_tbl_make("jyouken", 12);
	private readonly string[] e_tougijyou_emy_grp_name = name_tbl_make("team", 48);

	// Prize of each cup and level (cup * 3 + level gets item 40 + cup * 3 + level from the
	// colosseum person's script): column 0, and column 1 shown while item 429 is held.
	private readonly string[,] e_tougijyou_syouhin_list = {
		{ "item 40", "prize 0b" }, { "item 41", "prize 1b" }, { "item 42", "prize 2b" },
		{ "item 43", "prize 3b" }, { "item 44", "prize 4b" }, { "item 45", "prize 5b" },
		{ "item 46", "prize 6b" }, { "item 47", "prize 7b" }, { "item 48", "prize 8b" },
		{ "item 49", "prize 9b" }, { "item 50", "prize 10b" }, { "item 51", "prize 11b" },
	};
}
