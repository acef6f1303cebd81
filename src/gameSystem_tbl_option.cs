public partial class gameSystem
{
	// Option names and the value names of each option ([option][value]).
	private readonly string[] e_opt_idx_str = name_tbl_make("option", 16);
	private readonly string[][] e_opt_dat_str = new string[][] {
		new string[] { "" },
		new string[] { "" },
		new string[] { "Run" },
		new string[] { "OFF", "Type 1", "Type 2" },
		new string[] { "Open" },
		new string[] { "Normal", "Fast", "Instant" },
		new string[] { "OFF", "ON" },
		new string[] { "Normal", "Reverse" },
		new string[] { "OFF", "ON" },
		new string[] { "Normal", "Wide", "Small" },
		new string[] { "OFF", "ON" },
		new string[] { "Run" },
		new string[] { "OFF", "ON" },
		new string[] { "Easy", "Normal", "Hard", "Expert" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
	};

	// iCade setup: the three items and the names of buttons 4..11.
	private readonly string[] e_icade_opt_str = name_tbl_make("icade", 3);
	private readonly string[] e_icade_opt_btn_str = name_tbl_make("button", 8);
}
