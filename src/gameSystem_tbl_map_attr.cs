using System.Linq;

public partial class gameSystem
{
	// Files of each map (scr_hensu[299], 0..63): { attribute file, tile file }; the tile file is
	// a map_png_name_tbl name, that of tile set 1 like map_png_tbl.
	private readonly string[][] map_atr_file_table = Enumerable.Range(0, 64).Select(i => new string[] { string.Format("map_atr{0:D3}", i), "map_png1" }).ToArray();

	// Walk-through tiles of maps 1..63 (row map - 1), -1 none.
	private readonly sbyte[][] trwTbl = same_row_tbl(63, new sbyte[] { -1, -1 });

	// World point of each warp list entry (map_bit_tbl row).
	private readonly short[] mini_map_town_point = { 0, 1, 2, 3, 4, 5, 6, 7 };

	// Balance mechanism: rest y of mechanisms 0 and 1 (36 apart, so a weight of KEY_DIR_6 meets
	// them at the middle), and the weight of each weight class 1..9 (gchr_weight % 10).
	private readonly short[] sikake_pos = { 300, 336 };
	private readonly short[] sikake_wit = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
}
