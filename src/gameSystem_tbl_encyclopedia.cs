public partial class gameSystem
{
	// Monster book order in English: a heading (-2 for heading 0 ... -27 for heading 25, one a
	// letter) and then its monsters; from the -26 heading on the list needs item 433. And the list
	// index where each heading's section starts.
	private readonly short[] e_mon_zukan_narabi_tbl = zukan_narabi_tbl_make(26, 317);
	private readonly int[] e_mon_zukan_atama_tbl = zukan_atama_tbl_make(26, 317);
}
