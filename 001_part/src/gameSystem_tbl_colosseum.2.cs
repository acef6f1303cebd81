public partial class gameSystem
{
	// Arena: four cups of three levels, four rounds each (cup * 12 + level * 4 + round).
	private readonly string[] e_tougijyou_cup_tbl = name_tbl_make("cup", 4);
	private readonly string[] e_tougijyou_level_tbl = name_tbl_make("level", 3);
	private readonly string[] e_tougijyou_jyouken_list = name_tbl_make("jyouken", 12);
	private readonly string[] e_tougijyou_emy_grp_name = name_tbl_make("team", 48);

	// Prize of each cup and level: column 0, and column 1 shown while item 429 is held.
	private readonly string[,] e_tougijyou_syouhin_list = {
		{ "prize 0", "prize 0b" }, { "prize 1", "prize 1b" }, { "prize 2", "prize 2b" },
		{ "prize 3", "prize 3b" }, { "prize 4", "prize 4b" }, { "prize 5", "prize 5b" },
		{ "prize 6", "prize 6b" }, { "prize 7", "prize 7b" }, { "prize 8", "prize 8b" },
		{ "prize 9", "prize 9b" }, { "prize 10", "prize 10b" }, { "prize 11", "prize 11b" },
	};
}
