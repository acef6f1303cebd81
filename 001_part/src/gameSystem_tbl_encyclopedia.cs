using System.Linq;

public partial class gameSystem
{
	// Monster book order (monster numbers; values below -1 are headings) and the list index
	// where each heading's section starts.
	private readonly short[] e_mon_zukan_narabi_tbl = Enumerable.Range(0, 400).Select(i => (short)i).ToArray();
	private readonly short[] e_mon_zukan_atama_tbl = { 0 };
}
