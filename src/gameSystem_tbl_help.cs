public partial class gameSystem
{
	// Nine help topics: a heading each and the lines of its page.
	private readonly string[] e_help_head = name_tbl_make("help", 9);
	private readonly string[][] e_help = name_tbl2_make("help", 9, 14);
}
