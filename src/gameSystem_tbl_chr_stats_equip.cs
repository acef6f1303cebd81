using System;

public partial class gameSystem
{
	// Experience to the next level, by level 0..97.
	private int[] ply_next_lv = next_lv_rows3(98);

	private static int[] next_lv_rows3(int count)
	{
		int[] ret = new int[count];
		for (int i = 0; i < count; i++) {
			ret[i] = (i + 1) * (i + 1) * 10;
		}
		return ret;
	}

	// Base stats by level 0..98: 0 HP, 1 SP and four more, before the growth rank percent.
	// The steps match the per-level steps used past level 99 (50, 7 and 2).
	private int[][] stat_tbl = stat_rows3(99);

	private static int[][] stat_rows3(int count)
	{
		int[][] ret = new int[count][];
		for (int i = 0; i < count; i++) {
			ret[i] = new int[] { 50 + i * 50, 10 + i * 7, 5 + i * 2, 5 + i * 2, 5 + i * 2, 5 + i * 2 };
		}
		return ret;
	}

	// First scr_hensu entry of each equipment slot (weapon, armour, accessory), plus the character.
	private short[] soubi_idx_tbl = new short[] { 530, 538, 546 };

	// item_type_tbl kind of each equipment slot.
	private short[] soubi_type_tbl = new short[] { 1, 2, 3 };

	// item_soubi mode of each equipment slot.
	private short[] soubi_type_tbl2 = new short[] { 0, 1, 2 };

	// Weapon attack, by item number - 90 (items 90 to 197).
	private short[] wep_str_tbl = wep_str_rows3(108);

	private static short[] wep_str_rows3(int count)
	{
		short[] ret = new short[count];
		for (int i = 0; i < count; i++) {
			ret[i] = (short)(5 + i * 3);
		}
		return ret;
	}
}
