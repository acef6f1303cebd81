public partial class gameSystem
{
	// Sub-quest kill counts { quest, flag that enables the counter, target count, store (0 scr_flg,
	// else scr_hensu), counter index, monster }.
	private readonly short[,] sub_quest_mon_cnt = {
		{ 0, 1990, 10, 0, 1991, 0 },
	};
}
