using System.Linq;

public partial class gameSystem
{
	// Option data number of each row of the option menu (14 rows, six to a page).
	private readonly sbyte[] opt_dat_idx = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };

	// Value count of each option (opt_dat_str row length), and the x of its name; its value is
	// drawn 541 to the right.
	private readonly sbyte[] opt_idx_cnt = { 1, 1, 1, 3, 1, 3, 2, 2, 2, 3, 2, 1, 2, 4, 2, 2 };
	private readonly short[] opt_pos_x = Enumerable.Repeat((short)118, 16).ToArray();

	// iCade options (icade_opt_typ_tbl order): value count of each (on/off, one button each)
	// and its sys_save slot (from 101; sys_save[101] is on/off).
	private readonly sbyte[] icade_opt_idx_cnt = { 2, 1, 1 };
	private readonly sbyte[] icade_opt_syssave_idx = { 101, 102, 103 };
}
