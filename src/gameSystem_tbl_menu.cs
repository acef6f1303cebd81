using System;

public partial class gameSystem
{
	// Menu stack: ctrl, draw and return handler of each open menu. Rows are made by menu_init.
	private Delegate[][] menu_func_tbl = new Delegate[16][];

	// Touch key bits from key KEY_DIR_0 on.
	private static long[] sc_key_tbl = sc_key_rows3(40);

	private static long[] sc_key_rows3(int count)
	{
		long[] ret = new long[count];
		for (int i = 0; i < count; i++) {
			ret[i] = 1L << (KEY_DIR_0 + i);
		}
		return ret;
	}

	// Top message background colours (0xRRGGBB), by colour number.
	private static int[] top_msg_col_tbl = new int[] { 0x000000, 0x0000ff, 0xff0000, 0x00ff00, 0xffff00, 0x00ffff, 0xff00ff, 0xffffff };

	// Added before cutting the leading digit, to pad a number to keta digits with zeros.
	private static int[] num_keta_tbl = new int[] { 0, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };

	// Party window per screen type: x start, step, width.
	private short[,] scr_size_win_ofs_tbl = new short[,] {
		{ 10, 188, 184 },
		{ 10, 200, 196 },
		{ 10, 214, 210 },
	};

	// Battle positions (x, y, z, rotation x, y, z) by grid cell, nine for battle then nine for
	// the formation screen.
	private float[,] narabi_pos_tbl = narabi_pos_rows3();

	private static float[,] narabi_pos_rows3()
	{
		float[,] ret = new float[18, 6];
		for (int i = 0; i < 18; i++) {
			int c = i % 9;
			ret[i, 0] = -2.5f - c / 3 * 1.0f;
			ret[i, 1] = 0f;
			ret[i, 2] = (c % 3 - 1) * 1.5f;
			ret[i, 4] = 90f;
		}
		return ret;
	}

	// Items that change a character's growth: item number, then the value per character.
	private static int[,] pre_item_para_chg_tbl = new int[,] {
		{ -1, 0, 0, 0, 0, 0, 0, 0, 0 },
	};

	// Shop keeper lines by shop kind: plate, first visit, visit, and later visits.
	private string[,] shop_sel_msg_tbl = shop_sel_msg_rows3(16);

	private static string[,] shop_sel_msg_rows3(int count)
	{
		string[,] ret = new string[count, 4];
		for (int i = 0; i < count; i++) {
			for (int j = 0; j < 4; j++) {
				ret[i, j] = "shop " + i + "-" + j;
			}
		}
		return ret;
	}

	// Shuffled order of choice lines. Rows 0 and 1 also serve two lines, and every row keeps
	// the first three lines among themselves.
	private sbyte[][] rnd_sel_tbl = new sbyte[][] {
		new sbyte[] { 0, 1, 2, 3 },
		new sbyte[] { 1, 0, 2, 3 },
		new sbyte[] { 2, 0, 1, 3 },
		new sbyte[] { 1, 2, 0, 3 },
		new sbyte[] { 0, 2, 1, 3 },
		new sbyte[] { 2, 1, 0, 3 },
		new sbyte[] { 1, 0, 2, 3 },
		new sbyte[] { 0, 2, 1, 3 },
	};
}
