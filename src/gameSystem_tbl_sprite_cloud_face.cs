public partial class gameSystem
{
	// Cloud sheets: kumo00 and kumo01 from pattern 446 (3 clouds), kumo02 at 449, kumo03 (title
	// clouds) at 450.
	private readonly short[] kumo00_ptn = cell_ptn_tbl(3, 256, 128, 1);
	private readonly short[] kumo01_ptn = cell_ptn_tbl(3, 256, 128, 1);
	private readonly short[] kumo02_ptn = cell_ptn_tbl(1, 256, 128, 1);
	private readonly short[] kumo03_ptn = cell_ptn_tbl(1, 256, 128, 1);

	// Help pictures from pattern 1177.
	private readonly short[] help03_ptn = cell_ptn_tbl(16, 128, 128, 8);

	// Map extra tiles from pattern 1417.
	private readonly short[] map_ex_ptn = cell_ptn_tbl(64, 60, 60, 16);

	// Bust-up faces of the party members [chr]: face x, y, mouth x, y, extra part 0 x, y, extra
	// part 1 x, y; and the pattern offsets of faces 1..10, blushes 0..10 (from 10) and mouths
	// (from KEY_DIR_9).
	private readonly short[][] face_pos_tbl = same_row_tbl(8, new short[] { 100, 100, 100, 160, 0, 0, 0, 0 });
	private readonly short[] face_ptn_ofs_tbl = {
		1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
		11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21,
		22, 23, 24, 25, 26, 27, 28, 29, 30, 31,
	};
}
