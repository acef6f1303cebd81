public partial class gameSystem
{
	// Nine help topics: a heading each and the lines of its page (a page shows 14 lines, so each
	// topic has at least that many).
	private readonly string[] help_head = name_tbl_make("help", 9);
	private readonly string[][] help = name_tbl2_make("help", 9, 14);

	// '#nnn' pictures of the help text: { pattern, x, y }.
	private readonly short[][] help_ptn_tbl = {
		new short[] { 1177, 0, 0 }, new short[] { 1178, 0, 0 }, new short[] { 1179, 0, 0 }, new short[] { 1180, 0, 0 },
		new short[] { 1181, 0, 0 }, new short[] { 1182, 0, 0 }, new short[] { 1183, 0, 0 }, new short[] { 1184, 0, 0 },
		new short[] { 1185, 0, 0 }, new short[] { 1186, 0, 0 }, new short[] { 1187, 0, 0 }, new short[] { 1188, 0, 0 },
		new short[] { 1189, 0, 0 }, new short[] { 1190, 0, 0 }, new short[] { 1191, 0, 0 }, new short[] { 1192, 0, 0 },
	};
}
