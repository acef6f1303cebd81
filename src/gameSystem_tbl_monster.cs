using System.Linq;

public partial class gameSystem
{
	// Monster think tables (monster data column 19): [0] is the targeting table, then rows of 6
	// { condition, value, action, extra gate, argument, limit }, ended by a row whose condition
	// is -1. The first row that holds picks the action table (btl_mon_act_tbl); none: row 0.
	// 0 always attacks; 1 heals once at half HP, else strikes or attacks; 2 (the boss) heals
	// twice at most at a third of its HP, else casts or attacks.
	private readonly short[][] btl_mon_thk_tbl = btl_mon_thk_rows(256);

	private static short[][] btl_mon_thk_rows(int count)
	{
		short[][] ret = same_row_tbl(count, new short[] { 0, 0, 0, 0, 0, 0, 0, -1, 0, 0, 0, 0, 0 });
		ret[1] = new short[] { 0, 1, 50, 2, 0, 0, 1, 0, 0, 1, 0, 0, 0, -1, 0, 0, 0, 0, 0 };
		ret[2] = new short[] { 1, 1, 33, 2, 0, 0, 2, 0, 0, 3, 0, 0, 0, -1, 0, 0, 0, 0, 0 };
		return ret;
	}

	// Action tables: (percent, action) pairs rolled in order; action 0 attacks, 1 flees, 3 to 7
	// cast skill slot action - 3, any other casts a skill picked at random.
	private readonly short[][] btl_mon_act_tbl = {
		new short[] { 100, 0 },
		new short[] { 50, 3, 100, 0 },
		new short[] { 100, 4 },
		new short[] { 40, 5, 60, 3, 100, 0 },
	};

	// Targeting tables: (threshold, tendency) pairs; the last threshold is over 99. 0 aims at
	// random, 1 at the weakest half of the time.
	private readonly sbyte[][] btl_mon_tag_thk_tbl = {
		new sbyte[] { 100, 0 },
		new sbyte[] { 50, 1, 100, 0 },
	};

	// Tap box of each monster image: width, height.
	private readonly short[] btl_mon_tap_size_tbl = Enumerable.Range(0, 256).SelectMany(i => new short[] { 200, 200 }).ToArray();

	// Monster names (0..399), treasure box names (monsters 156 on) and habitats.
	public static readonly string[] e_monster_name_tbl = name_tbl_make("monster", 400);
	private readonly string[] e_hako_name_tbl = name_tbl_make("hako", 244);
	private readonly string[] e_seisoku_point_name = name_tbl_make("seisoku", 16);
}
