using System.Linq;

public partial class gameSystem
{
	// n patterns of { x, y, w, h }, cut as a row-by-row grid of w x h cells, cols to a row.
	private static short[] cell_ptn_tbl(int n, int w, int h, int cols)
	{
		return Enumerable.Range(0, n).SelectMany(i => new short[] { (short)(i % cols * w), (short)(i / cols * h), (short)w, (short)h }).ToArray();
	}

	// Battle backgrounds, one full-screen pattern each (from pattern 1147).
	private readonly short[] btbg00_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg01_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg02_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg03_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg04_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg05_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg06_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg07_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg08_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg09_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg10_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg11_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg12_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg13_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg14_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg15_ptn = cell_ptn_tbl(1, 960, 640, 1);
	private readonly short[] btbg16_ptn = cell_ptn_tbl(1, 960, 640, 1);

	// Bust-up sheets of the five party members (patterns 785, 818, 851, 885, 918 on).
	private readonly short[] BupPattern00 = cell_ptn_tbl(33, 128, 128, 8);
	private readonly short[] BupPattern01 = cell_ptn_tbl(33, 128, 128, 8);
	private readonly short[] BupPattern02 = cell_ptn_tbl(34, 128, 128, 8);
	private readonly short[] BupPattern03 = cell_ptn_tbl(33, 128, 128, 8);
	private readonly short[] BupPattern04 = cell_ptn_tbl(32, 128, 128, 8);

	// English system sheet, patterns 0 to 129 (sys00_ptn starts at 130).
	private readonly short[] e_sys01_ptn = cell_ptn_tbl(130, 32, 32, 16);

	// Colours picked by text colour codes and screen fills.
	private readonly int[] col_tbl = {
		0xFFFFFF, 0x000000, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0x00FFFF, 0xFF00FF,
		0x808080, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF,
	};
}
