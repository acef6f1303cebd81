using System.Linq;

public partial class gameSystem
{
	// Tables by map number (scr_hensu[299], 0..63; those read at map - 1 start at map 1).
	// Map data block of each map (4 places each, low byte only) and its six data files per block.
	private readonly int[] map_dat_tbl = Enumerable.Range(0, 64).Select(i => i * 4).ToArray();
	private readonly string[][] map_ptn_file_tbl = Enumerable.Range(0, 256).Select(i => Enumerable.Range(0, 5).Select(j => string.Format("map{0:D3}_{1}", i, j)).ToArray()).ToArray();
	private readonly int[] map_bgm_tbl = Enumerable.Repeat(1, 64).ToArray();

	// Tile set of each map (column 0, 1..4; world maps pick their fill colour with it), the tile
	// file names of each tile set, its hit limit, its damage tile range (-1 none) and its
	// animated tiles (-1 none; otherwise { base tile, wait, alternate tiles }).
	private readonly short[][] map_png_tbl = same_row_tbl(64, new short[] { 1 });
	private readonly string[][] map_png_name_tbl = Enumerable.Range(0, 8).Select(i => new string[] { "map_png" + i }).ToArray();
	private readonly short[][] map_hit_tbl = same_row_tbl(8, new short[] { 64 });
	private readonly short[,] map_dmg_ptn_tbl = {
		{ -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 }, { -1, -1 },
	};
	private readonly short[][][][] map_ani_ofs_tbl = Enumerable.Range(0, 8).Select(i => new short[][][] { new short[][] { new short[] { -1 } } }).ToArray();

	// Chest counts and moving floor counts of each map's four places.
	private readonly short[][] map_item_max_tbl = same_row_tbl(64, new short[4]);
	private readonly short[][] map_flo_max_tbl = same_row_tbl(64, new short[4]);

	// Floor banner of each map (row map >> 2): floor of places 0..3, then name index in column 9
	// (floor 0 shows none), and the maps whose floor changes (ends at -1; lists end at 99).
	private readonly short[][] map_floor_num_tbl = same_row_tbl(64, new short[10]);
	private readonly short[][] map_floor_num_sp_tbl = { new short[] { -1, 0, 0 } };
	private readonly short[][][] map_floor_num_sp_data = { new short[][] { new short[] { 99, 0 } } };

	// Events of each map [map][entry]: { event, tests... }, a negative event ends the list.
	private readonly short[][][] eve_field_map_tbl = same_row_tbl(64, new short[][] { new short[] { -1 } });

	// Encounter steps of each map { base, least } (encounter_init: a battle after least to base + a
	// few steps), and enemy groups and level limits by encounter area (rows 71..75 are the special
	// areas).
	private readonly short[][] encount_hosuu_tbl = same_row_tbl(64, new short[] { 30, 10 });
	private readonly short[][] map_monster_group_tbl = same_row_tbl(128, new short[] { 0 });
	private readonly short[] map_monster_lv_tbl = Enumerable.Repeat((short)100, 128).ToArray();

	// Monster images placed on each map: { image, move, palette } triples, ends at -1.
	private readonly short[][] map_mon_png_tbl = same_row_tbl(64, new short[] { -1 });

	// Escape targets of each area (scr_hensu[260]): { map, x, y, area } in tiles, a negative map
	// has none and 9999 picks a row of the extra table { index, count }. Area 0, map 0's, leaves
	// by its exit: beside the warp at 2,12, where one comes back from place 1.
	private readonly short[][] map_escape_tbl = map_escape_rows(64);

	private static short[][] map_escape_rows(int n)
	{
		short[][] ret = same_row_tbl(n, new short[] { -1, 0, 0, -1 });
		ret[0] = new short[] { 0, 2, 11, -1 };
		return ret;
	}

	private readonly short[] map_escape_ex_idx_tbl = { -1 };
	private readonly short[][] map_escape_ex_tbl = { new short[] { 0, 0, 0, -1 } };

	// World map position of each world map (1-based), in tiles.
	private readonly short[][] map_pos_tbl = same_row_tbl(64, new short[] { 10, 10 });

	// Towns of the warp list on each world (world points 0..15 and 16..31): two world point bits
	// each (-1 none), and the landing tile of each list entry. Map 0's entry is world point 0,
	// known from the start; it lands at 10,12, the floor below the shop.
	private readonly short[][] map_bit_tbl = { new short[] { 0, -1 } };
	private readonly short[][] map_bit_tbl2 = Enumerable.Range(0, 8).Select(i => new short[] { (short)(16 + i), -1 }).ToArray();
	private readonly short[][] map_jump_pos_tbl = same_row_tbl(8, new short[] { 10, 12 });
	private readonly int[,] e_world_point_str_pos_tbl = world_point_str_pos_make(32);

	// Name offset { x, y } of each of the n world points.
	private static int[,] world_point_str_pos_make(int n)
	{
		int[,] tbl = new int[n, 2];
		for (int i = 0; i < n; i++) {
			tbl[i, 1] = 24;
		}
		return tbl;
	}

	// Home maps { map, x, y }, ends at -1.
	private readonly short[][] home_map_pos_tbl = { new short[] { -1, 0, 0 } };

	// Fall areas { x0, y0, x1, y1, map key, flag } (ends at -1) and, one row more, where each
	// falls to { count, values }; count 0 returns to the start point.
	private readonly short[][] fall_area_tbl = { new short[] { -1, -1, -1, -1, -1, -1 } };
	private readonly int[][] fall_worp_tbl = { new int[] { 0, 0, 0, 0, 0 } };

	// Moving floors { map key, floor, axis, end a, end b, wait, speed, flag (999 none) }, ends at -1.
	private readonly int[][] FloorThinkTable = { new int[] { -1, 0, 0, 0, 0, 0, 0, 999 } };

	// Second corner of a jump check by direction (0 right, 1 up, 2 left, 3 down).
	private readonly short[][] jmp_chk_hosei_tbl = {
		new short[] { 0, 59 }, new short[] { 59, 0 }, new short[] { 0, 59 }, new short[] { 59, 0 },
	};

	// Magic burst bullets { x, y, time, angle, speed }, ends at -1.
	private readonly short[][][] mag_bom_tbl = {
		new short[][] {
			new short[] { 0, 0, 60, 0, 1 }, new short[] { 0, 0, 60, 90, 1 },
			new short[] { 0, 0, 60, 180, 1 }, new short[] { 0, 0, 60, 270, 1 },
			new short[] { -1, 0, 0, 0, 0 },
		},
	};

	// Clouds: colour of each map, and the pulse of control rows 0..15 [row, channel] { start,
	// peak, period } for alpha, height and width.
	private readonly int[] kumo2_col_tbl = Enumerable.Repeat(0xFFFFFF, 64).ToArray();
	private readonly int[,,] kumo2_ctrl_tbl = kumo2_ctrl_make(16);

	private static int[,,] kumo2_ctrl_make(int n)
	{
		int[,,] tbl = new int[n, 3, 3];
		for (int i = 0; i < n; i++) {
			for (int j = 0; j < 3; j++) {
				tbl[i, j, 0] = 80;
				tbl[i, j, 1] = 100;
				tbl[i, j, 2] = 200;
			}
		}
		return tbl;
	}

	// Events whose flags are not recorded.
	private readonly short[] flg_eve_sys_set_cancel_tbl = { -1 };
}
