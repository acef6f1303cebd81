using System.Linq;

public partial class gameSystem
{
	// Monster think tables: [0] is the targeting table, then rows of 6 { condition, value, action,
	// extra gate, argument, limit }, ended by a row whose condition is -1.
	private readonly short[][] btl_mon_thk_tbl = same_row_tbl(256, new short[] { 0, 0, 0, 0, 0, 0, 0, -1, 0, 0, 0, 0, 0 });

	// Action tables: (percent, action) pairs; action 0 attacks.
	private readonly short[][] btl_mon_act_tbl = { new short[] { 100, 0 } };

	// Targeting tables: (threshold, tendency) pairs; the last threshold is over 99.
	private readonly sbyte[][] btl_mon_tag_thk_tbl = { new sbyte[] { 100, 0 } };

	// Tap box of each monster image: width, height.
	private readonly short[] btl_mon_tap_size_tbl = Enumerable.Range(0, 256).SelectMany(i => new short[] { 200, 200 }).ToArray();

	// Monster names (0..399), treasure box names (monsters 156 on) and habitats.
	public static readonly string[] e_monster_name_tbl = name_tbl_make("monster", 400);
	private readonly string[] e_hako_name_tbl = name_tbl_make("hako", 244);
	private readonly string[] e_seisoku_point_name = name_tbl_make("seisoku", 16);
}
