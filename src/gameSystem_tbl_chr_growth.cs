using System.Linq;

public partial class gameSystem
{
	// Name colour of the message window speaker, by name_win_idx (0..9; 10 and up share slot 10).
	private readonly int[] chr_name_col = Enumerable.Repeat(0xffffff, 11).ToArray();

	// Party characters 0..7, stats 0..5 of stat_tbl: growth rank (LevelUpParamTable index, 2 is
	// 100 percent) and the fixed offset added after it.
	private readonly sbyte[][] chr_up_rank = same_row_tbl(8, new sbyte[] { 2, 2, 2, 2, 2, 2 });
	private readonly int[][] chr_stat_hosei = same_row_tbl(8, new int[6]);

	// Experience to the next level from level 98, one entry per hundred levels (98..997).
	private readonly int[] ply_next_lv2 = Enumerable.Range(0, 9).Select(i => (i + 1) * 100000).ToArray();
}
