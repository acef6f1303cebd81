using System;

public partial class gameSystem
{
	// Monster names, by monster number (as many as the English names).
	public static string[] monster_name_tbl = name_tbl_make("monster", 400);

	// Monster data by monster number (317, the range the random summon rolls): model (image in the
	// low byte, colour in the high byte; images from 23 are bosses), size (0 plain, 1, 2, 4 wide,
	// 7 special), scale percent, habitat point (-1 none), steal item (-1 none), level, leader
	// effect. Numbers below 30 are bosses (their HP and SP in set1_023 count in hundreds). The
	// monsters of set1_023: 30 and 31 in the field of map 0, 32 the event battle, 0 the boss.
	private short[][] monster_dat_tbl2 = monster_dat_rows3(317);

	private static short[][] monster_dat_rows3(int count)
	{
		short[][] ret = new short[count][];
		for (int i = 0; i < count; i++) {
			// The level climbs by one every four monsters, starting at 1.
			ret[i] = new short[] { (short)i, 0, 100, -1, -1, (short)(1 + i / 4), 0 };
		}
		ret[0] = new short[] { 23, 0, 120, -1, -1, 5, 0 };
		ret[30] = new short[] { 0, 0, 100, -1, -1, 1, 0 };
		ret[31] = new short[] { 1, 0, 100, -1, -1, 2, 0 };
		ret[32] = new short[] { 0x100, 0, 110, -1, -1, 3, 0 };
		return ret;
	}

	// Encounter groups (scr_hensu[317]). Rows below 120 are random: four candidates rolled
	// 40/26/24/10 percent, the count range (min, max), the capped companion (-1 none) and its cap.
	// Rows from 120 are fixed groups of up to six monsters. Group 0 is map 0's encounter area,
	// 121 the boss, 122 the event battle, 123 to 126 the colosseum's rounds 1 to 4 (120 is special:
	// under scr_flg[KEY_DIR_17] its rates are overridden).
	private short[][] monster_group_tbl = monster_group_rows3();

	private static short[][] monster_group_rows3()
	{
		short[][] ret = new short[160][];
		for (int i = 0; i < 120; i++) {
			ret[i] = new short[] { 30, 31, 30, 31, 1, 3, -1, -1 };
		}
		for (int i = 120; i < 160; i++) {
			ret[i] = new short[] { 30 };
		}
		ret[121] = new short[] { 0 };
		ret[122] = new short[] { 32 };
		return ret;
	}

	// The five skills of each monster skill set, by set number (monster data column 20 minus 1;
	// -120 an empty slot): set 0 a strike and a heal, set 1 a strike, a heal and a fire.
	private short[][] monster_skill_tbl = monster_skill_rows3(317);

	private static short[][] monster_skill_rows3(int count)
	{
		short[][] ret = same_row_tbl(count, new short[] { 0, -120, -120, -120, -120 });
		ret[0] = new short[] { 300, 301, -120, -120, -120 };
		ret[1] = new short[] { 300, 301, 302, -120, -120 };
		return ret;
	}
}
