using System.Linq;

public partial class gameSystem
{
	// n rows that all read the same values.
	private static T[][] same_row_tbl<T>(int n, T[] row)
	{
		return Enumerable.Range(0, n).Select(i => (T[])row.Clone()).ToArray();
	}

	// Party characters 0..7: names and two profile lines each.
	public static readonly string[] chr_name_tbl = name_tbl_make("chr", 8);
	public static readonly string[] e_chr_name_tbl = name_tbl_make("chr", 8);
	private readonly string[] chr_profile_tbl = name_tbl_make("profile", 16);
	private readonly string[] e_chr_profile_tbl = name_tbl_make("profile", 16);

	// Weapon types a character can hold; column 0 (0..4) is the character's own type.
	private readonly sbyte[][] chr_soubi_wep_tbl = same_row_tbl(8, new sbyte[] { 0, 1, 2 });

	// Extra face parts of the bust-ups, pattern offsets (-1 = none).
	private readonly short[][] bup_add_parts_ofs_tbl = same_row_tbl(8, new short[] { -1, -1 });

	// Field characters: { pattern set (chrPatternTable row), image slot } per image number 0..94.
	private readonly short[][] chr_ptn_idx_tbl = same_row_tbl(95, new short[] { 0, 0 });

	// Pattern per direction (0..3) and frame (0..3): [set][muki * 4 + frame]; -1 = none.
	private readonly short[][] chrPatternTable = same_row_tbl(96, new short[] { 0, 1, 2, 1, 3, 4, 5, 4, 6, 7, 8, 7, 9, 10, 11, 10 });

	// Six entries per pattern: source x, y, width, height, anchor x, anchor y.
	private readonly short[] ChrPattern = Enumerable.Range(0, 256).SelectMany(i => new short[] { (short)(i % 16 * 32), (short)(i / 16 * 32), 32, 32, 16, 32 }).ToArray();

	// Side to snap to for two seen warp corners [first][second], corners 0 top-left, 1 top-right,
	// 2 bottom-left, 3 bottom-right: 0 right, 1 top, 2 left, 3 bottom.
	private readonly sbyte[][] ChrVerticalCheckTable = {
		new sbyte[] { 0, 1, 2, 0 },
		new sbyte[] { 1, 0, 0, 0 },
		new sbyte[] { 2, 0, 0, 3 },
		new sbyte[] { 0, 0, 3, 0 },
	};
}
