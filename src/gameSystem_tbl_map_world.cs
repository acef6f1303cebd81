using System;

public partial class gameSystem
{
	// Frame offsets added to the animated sea tiles, one per (sysTim >> 4) & 3 step.
	private int[][] map_sea_ofs_tbl = new int[][] {
		new int[] { 0, 0, 0, 0 },
	};

	// Floor banner and save slot names, by name number. Entry KEY_DIR_26 names an empty save slot.
	public static string[] map_str = map_str_rows3(200);

	private static string[] map_str_rows3(int count)
	{
		string[] ret = name_tbl_make("map", count);
		ret[KEY_DIR_26] = "NO DATA";
		return ret;
	}

	// (stop area, zoom limit) pairs by map number - 1. No pair keeps the default limit.
	private int[][] map_zoom_limit_tbl = same_row_tbl(64, new int[0]);

	// Object types and the stop areas that enable them, by map number - 1: element 0 is the type.
	private short[][] top_obj_make_area_tbl = same_row_tbl(64, new short[] { 0 });

	// Cloud spawns: x offset, pattern (kumo00_ptn starts at 446), x and y speed.
	private int[,] top_obj_make_tbl = new int[,] {
		{ 0, 446, 16384, 0 },
		{ 60, 446, 20480, 0 },
		{ 120, 446, 24576, 0 },
		{ 180, 446, 28672, 0 },
		{ 240, 446, 16384, 0 },
		{ 300, 446, 20480, 0 },
		{ 360, 446, 24576, 0 },
		{ 420, 446, 28672, 0 },
	};

	// Snow areas of the world map: x0, y0, x1, y1 (half-open).
	private int[,] world_snow_area_tbl = new int[0, 4];

	// Mini map images: map number, size index, x, y. Ends with -1.
	private short[][] mini_map_png_data_tbl = new short[][] {
		new short[] { -1, 0, 0, 0 },
	};

	// Mini map image sizes in pixels, by size index.
	private short[] mini_map_png_size_tbl = new short[] { 120, 240, 360 };

	// World map points: x, y, colour type, name shown (1), map page (selEqu).
	private int[][] world_point_tbl = new int[][] {
		new int[] { 40, 40, 0, 1, 0 }, new int[] { 120, 40, 0, 1, 0 }, new int[] { 200, 40, 1, 1, 0 }, new int[] { 280, 40, 1, 1, 0 },
		new int[] { 360, 40, 2, 1, 0 }, new int[] { 440, 40, 2, 1, 0 }, new int[] { 520, 40, 3, 1, 0 }, new int[] { 600, 40, 3, 1, 0 },
		new int[] { 40, 160, 0, 1, 0 }, new int[] { 120, 160, 0, 1, 0 }, new int[] { 200, 160, 1, 1, 0 }, new int[] { 280, 160, 1, 1, 0 },
		new int[] { 360, 160, 2, 1, 0 }, new int[] { 440, 160, 2, 1, 0 }, new int[] { 520, 160, 3, 1, 0 }, new int[] { 600, 160, 3, 1, 0 },
		new int[] { 40, 280, 0, 1, 1 }, new int[] { 120, 280, 0, 1, 1 }, new int[] { 200, 280, 1, 1, 1 }, new int[] { 280, 280, 1, 1, 1 },
		new int[] { 360, 280, 2, 1, 1 }, new int[] { 440, 280, 2, 1, 1 }, new int[] { 520, 280, 3, 1, 1 }, new int[] { 600, 280, 3, 1, 1 },
		new int[] { 40, 400, 0, 1, 1 }, new int[] { 120, 400, 0, 1, 1 }, new int[] { 200, 400, 1, 1, 1 }, new int[] { 280, 400, 1, 1, 1 },
		new int[] { 360, 400, 2, 1, 1 }, new int[] { 440, 400, 2, 1, 1 }, new int[] { 520, 400, 3, 1, 1 }, new int[] { 600, 400, 3, 1, 1 },
	};

	// Name offsets from each world point.
	private int[,] world_point_str_pos_tbl = same_rect_tbl<int>(32, 0, 24);

	// Point sprite by colour type of world_point_tbl.
	private int[] point_col_tb = new int[] { 130, 131, 132, 133 };

	// World point names, by point.
	public static string[] mini_map_str = name_tbl_make("town", 32);

	// Landing tile (x, y) of the ship jump, by world point.
	private int[][] ship_jump_pos_tbl = same_row_tbl(32, new int[] { 2, 2 });

	// Screen shake offsets (x, y), six steps.
	private int[][] shake_pos_tbl = new int[][] {
		new int[] { 0, 0 },
		new int[] { 4, -4 },
		new int[] { -4, 4 },
		new int[] { 4, 4 },
		new int[] { -4, -4 },
		new int[] { 0, 4 },
	};

	// Unit vector per direction: 0 right, 1 up, 2 left, 3 down, 4 right-up, 5 left-up, 6 left-down,
	// 7 right-down.
	private int[][] vect_spd_tbl = new int[][] {
		new int[] { 1, 0 },
		new int[] { 0, -1 },
		new int[] { -1, 0 },
		new int[] { 0, 1 },
		new int[] { 1, -1 },
		new int[] { -1, -1 },
		new int[] { -1, 1 },
		new int[] { 1, 1 },
	};

	// Leading corners tested per direction. Corner 0 is top-left, 1 adds the width, 2 the height,
	// 3 both. Cardinal directions use two, diagonals three.
	private sbyte[][] move_point_tbl = new sbyte[][] {
		new sbyte[] { 1, 3 },
		new sbyte[] { 0, 1 },
		new sbyte[] { 0, 2 },
		new sbyte[] { 2, 3 },
		new sbyte[] { 1, 0, 3 },
		new sbyte[] { 0, 1, 2 },
		new sbyte[] { 2, 0, 3 },
		new sbyte[] { 3, 1, 2 },
	};

	// All four corners per cardinal direction, leading ones first.
	private sbyte[][] move_point_tbl2 = new sbyte[][] {
		new sbyte[] { 1, 3, 0, 2 },
		new sbyte[] { 0, 1, 2, 3 },
		new sbyte[] { 0, 2, 1, 3 },
		new sbyte[] { 2, 3, 0, 1 },
	};

	// Slide checks per direction: rows of (x offset, y offset, new direction). A row with x -1
	// is a marker, and y -1 there ends the scan. Rows 0 and 2 are the starts for fast and normal
	// speed.
	private int[][][] NuruCheckTable = new int[][][] {
		new int[][] { new int[] { 0, 0, 0 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 0 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 1 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 1 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 2 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 2 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 3 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 3 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 4 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 4 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 5 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 5 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 6 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 6 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 0, 7 }, new int[] { -1, -1, 0 }, new int[] { 0, 0, 7 }, new int[] { -1, -1, 0 } },
	};

	// Stopping floor tile by map kind (map_png_name_tbl row), -1 for none.
	private int[] stopFloorTable = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

	// Conveyor floor tiles (first, last) by map kind; a first of -1 means none.
	private int[][] walkFloorTable = same_row_tbl(16, new int[] { -1, -1 });

	// Throw arc: y steps by row (max 4, 5, 6, 7), one entry per count 0..max.
	private sbyte[][] ply_act_ach_tbl = new sbyte[][] {
		new sbyte[] { -8, -4, 0, 4, 8 },
		new sbyte[] { -8, -4, -2, 2, 4, 8 },
		new sbyte[] { -8, -6, -2, 0, 2, 6, 8 },
		new sbyte[] { -8, -6, -4, -2, 2, 4, 6, 8 },
	};

	// Throw range in tiles by weight % 10.
	private int[] ply_act_kyori_tbl = new int[] { 3, 3, 3, 2, 2, 2, 2, 1, 1, 1 };

	// Move type restored for a mechanism, by think value.
	private sbyte[][] mst_think_tbl = same_row_tbl(128, new sbyte[] { 0 });
}
