using System;

public partial class gameSystem
{
	// Sprite patterns {x, y, w, h}, each table filling the pattern numbers up to the next one.

	// System sheet 1, patterns 0 to 129.
	private static short[] sys01_ptn = cell_ptn_tbl(130, 32, 32, 32);

	// System sheet 0, patterns 130 to 434.
	private static short[] sys00_ptn = cell_ptn_tbl(305, 32, 32, 32);

	// System sheet 3, patterns 435 to 444.
	private static short[] sys03_ptn = cell_ptn_tbl(10, 64, 64, 10);

	// Menu bust-ups, 18 patterns each from 451, 469, 487, 505 and 523.
	private static short[] st_bup00_ptn = cell_ptn_tbl(18, 128, 128, 6);
	private static short[] st_bup01_ptn = cell_ptn_tbl(18, 128, 128, 6);
	private static short[] st_bup02_ptn = cell_ptn_tbl(18, 128, 128, 6);
	private static short[] st_bup03_ptn = cell_ptn_tbl(18, 128, 128, 6);
	private static short[] st_bup04_ptn = cell_ptn_tbl(18, 128, 128, 6);
}
