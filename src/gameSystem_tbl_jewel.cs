using System.Linq;

public partial class gameSystem
{
	// Save blocks of the jewel system for characters 0..7 in scr_hensu: the KEY_DIR_0 jewel slots
	// (from 1650, 12 apart) and the 5 x 5 hurts grid (25 cells each, from 1746).
	private readonly int[] hurts_idx_tbl = { 1746, 1771, 1796, 1821, 1846, 1871, 1896, 1921 };
	private readonly int[] jewel_equ_idx_tbl = { 1650, 1662, 1674, 1686, 1698, 1710, 1722, 1734 };

	// Hurts types 0..4: grid width and height, and the 5 x 5 mask (0 open, 1 closed) that opens
	// the top-left width x height cells.
	private readonly short[,] hurts_type_size_tbl = { { 3, 3 }, { 4, 3 }, { 4, 4 }, { 5, 4 }, { 5, 5 } };
	private readonly sbyte[][] hurts_type_tbl = Enumerable.Range(0, 5).Select(t => hurts_mask_make(t)).ToArray();

	private static sbyte[] hurts_mask_make(int t)
	{
		int[,] size = { { 3, 3 }, { 4, 3 }, { 4, 4 }, { 5, 4 }, { 5, 5 } };
		return Enumerable.Range(0, 25).Select(i => (sbyte)(i % 5 < size[t, 0] && i / 5 < size[t, 1] ? 0 : 1)).ToArray();
	}

	// Jewel shapes (item_dat_tbl column 3 >> 8): { width, height, anchor column, mask rows }.
	private readonly short[][] jewel_type_tbl = {
		new short[] { 1, 1, 0, 1 },
		new short[] { 2, 1, 0, 1, 1 },
		new short[] { 1, 2, 0, 1, 1 },
		new short[] { 2, 2, 0, 1, 1, 1, 1 },
	};

	// Effects of jewels 264..378 (row = item - 264). Column 0 is the kind: 0 { 0, type, value }
	// for the pairs 276/277, 278/279, 280/281, 1 stat pairs, 2 none, 3 skill percent pairs.
	private readonly int[][] jewel_efe_tbl = Enumerable.Range(0, 115).Select(i => jewel_efe_make(i)).ToArray();

	private static int[] jewel_efe_make(int i)
	{
		if (i >= 12 && i < 18) return new int[] { 0, (i - 12) / 2, 10 + i % 2 * 10 };
		return new int[] { 2 };
	}

	// Rank icon pattern of each jewel rank.
	private readonly short[] jewel_rank_icon_tbl = { 0, 0, 0, 0 };

	// Jewel combining of ranks 2 and 3: the jewels with a row, and the result of each pair (-1
	// cannot combine). Jewels 264 and 265 (rank 2) give 266 (rank 3).
	private readonly short[] jewel_gousei_idx_tbl = { 264, 265 };
	private readonly int[,] jewel_gousei_tbl = { { -1, 266 }, { 266, -1 } };
}
