using System;

public partial class gameSystem
{
	// Monster names, by monster number (as many as the English names).
	public static string[] monster_name_tbl = name_tbl_make("monster", 400);

	// Monster data by monster number (317, the range the random summon rolls): model, size (0 plain, 1, 2, 4 wide, 7 special), scale
	// percent, habitat point (-1 none), steal item (-1 none), level, leader effect.
	private short[][] monster_dat_tbl2 = monster_dat_rows3(317);

	private static short[][] monster_dat_rows3(int count)
	{
		short[][] ret = new short[count][];
		for (int i = 0; i < count; i++) {
			// The level climbs by one every four monsters, starting at 1.
			ret[i] = new short[] { (short)i, 0, 100, -1, -1, (short)(1 + i / 4), 0 };
		}
		return ret;
	}

	// Encounter groups. Rows below 120 are random: four candidates rolled 40/26/24/10 percent,
	// the count range (min, max), the capped companion (-1 none) and its cap. Rows from 120 are
	// fixed groups of up to six monsters.
	private short[][] monster_group_tbl = monster_group_rows3();

	private static short[][] monster_group_rows3()
	{
		short[][] ret = new short[160][];
		for (int i = 0; i < 120; i++) {
			// Candidates stay below 150, where the chest and rock numbers start.
			ret[i] = new short[] { (short)(i % 150), (short)((i + 1) % 150), (short)((i + 2) % 150), (short)((i + 3) % 150), 1, 3, -1, -1 };
		}
		for (int i = 120; i < 160; i++) {
			ret[i] = new short[] { (short)(i - 120) };
		}
		return ret;
	}

	// The five skills of each monster skill set, by set number.
	private short[][] monster_skill_tbl = same_row_tbl(317, new short[] { 0, 0, 0, 0, 0 });
}
