using System.Linq;

public partial class gameSystem
{
	// Skills 0..303: names and two description lines each.
	public static readonly string[] e_skill_name_tbl = name_tbl_make("skill", 304);
	private readonly string[] e_skill_setumei_tbl = name_tbl_make("skill", 608);

	// Target range words, by skill_data_tbl column 3.
	private readonly string[] e_tag_hani_moji = name_tbl_make("range", 19);

	// Formations 0..13: names and two description lines each.
	public static readonly string[] jinkei_name_tbl = name_tbl_make("jinkei", 14);
	private readonly string[] jinkei_setumei_tbl = name_tbl_make("jinkei", 28);

	// Leader effects of enemy leaders (leader_kouka 0..19).
	public static readonly string[] emy_leader_setumei_tbl = name_tbl_make("leader", 20);

	// Names of the chest monsters 156..161, by monster number - 156.
	private readonly string[] hako_name_tbl = name_tbl_make("hako", 244);

	// Animation clips of the enemy models: 0 waiting (looped), 1 hit, 2 action, with their layers.
	private readonly string[] emy_anime_name_tbl = { "emy_anime_0", "emy_anime_1", "emy_anime_2" };
	private readonly int[] emy_anime_layer_tbl = { 0, 1, 1 };

	// Seven pairs { caller monster, monster it calls }; the called ones fill monster_dat_tbl_uni.
	private readonly short[] emy_nakama_yobu_tbl = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6 };

	// Idle poses of the party members [chr]: { frame count, pose per 5 frames... }.
	private readonly int[][] idling_ptn_tbl = same_row_tbl(8, new int[] { 20, 0, 0, 1, 1 });

	// Growth rank of chr_up_rank to percent of stat_tbl.
	private readonly int[] LevelUpParamTable = { 80, 90, 100, 110, 120, 130, 140, 150, 160, 170 };

	// Starting party [chr]: { level - 1, element, 3 element slots, weapon, armour, hurts, skills
	// 8..14 } (-1 none). Members 0..4 start with a hurts so their jewel grid has a shape.
	private readonly short[][] ini_ply_data = Enumerable.Range(0, 8).Select(i => new short[] {
		0, (short)(i % 3), -1, -1, -1, (short)(90 + i), (short)(198 + i), (short)(i < 5 ? 257 + i : -1),
		(short)i, -1, -1, -1, -1, -1, -1 }).ToArray();

	// Starting element levels [chr][3] at the jTbl blocks.
	private readonly short[][] ini_zoku_data = same_row_tbl(8, new short[3]);
}
