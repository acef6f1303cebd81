public partial class gameSystem
{
	// Cursor grid of the touch keys, [x][y]; dim_key_work_init makes the 10 x 10 rows.
	private int[][] check_key_dim_tbl = new int[10][];
}
