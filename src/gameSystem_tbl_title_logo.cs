public partial class gameSystem
{
	// Start-up logos: frames each one shows, and the phase that follows it (5 is the title).
	private readonly int[] logo_cnt_tim = { 120 };
	private readonly int[] logo_pha_chg = { 5 };
}
