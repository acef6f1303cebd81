public partial class gameSystem
{
	// Monster book: headings (list value -2 on) and element names (0..3).
	private readonly string[] e_zukan_kasira_str = name_tbl_make("head", 26);
	private readonly string[] e_zukan_zoku_name_tbl = name_tbl_make("zoku", 8);
}
