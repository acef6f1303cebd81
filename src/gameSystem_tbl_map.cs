using System.Linq;

public partial class gameSystem
{
	// Airship landing tile { x, y } of each warp destination.
	private readonly short[][] air_ship_jump_pos_tbl = same_row_tbl(32, new short[] { 1, 1 });

	// Map names and mini map place names; entry KEY_DIR_26 names an empty save slot, as map_str's.
	public static readonly string[] e_map_str = map_str_rows3(200);
	public static readonly string[] e_mini_map_str = name_tbl_make("place", 32);
}
