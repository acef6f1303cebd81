using System;

public partial class gameSystem
{
	// Guild missions (KEY_DIR_8 of them, in ranks of six): target monster, kills needed, and the
	// scr_hensu entry with the value it must reach to unlock the mission. Mission 0 asks for one
	// of monster 30, met in map 0's encounter area.
	private int[,] mission_mon_tbl = new int[,] {
		{ 30, 1, 85, 0 }, { 7, 5, 85, 0 }, { 14, 5, 85, 0 }, { 21, 5, 85, 0 }, { 28, 5, 85, 0 },
		{ 35, 5, 85, 0 }, { 42, 5, 85, 0 }, { 49, 5, 85, 0 }, { 56, 5, 85, 0 }, { 63, 5, 85, 0 },
		{ 70, 5, 85, 0 }, { 77, 5, 85, 0 }, { 84, 5, 85, 0 }, { 91, 5, 85, 0 }, { 98, 5, 85, 0 },
		{ 105, 5, 85, 0 }, { 112, 5, 85, 0 }, { 119, 5, 85, 0 }, { 126, 5, 85, 0 }, { 133, 5, 85, 0 },
	};

	// Preview camera x, y by mission.
	private float[,] mission_cam_tbl = same_rect_tbl<float>(20, 0f, 1.5f);

	// Mission rewards: item number (-1 for gold) and amount.
	private short[,] mission_housyuu_tbl = new short[,] {
		{ -1, 100 }, { -1, 200 }, { -1, 300 }, { -1, 400 }, { -1, 500 },
		{ -1, 600 }, { -1, 700 }, { -1, 800 }, { -1, 900 }, { -1, 1000 },
		{ -1, 1100 }, { -1, 1200 }, { -1, 1300 }, { -1, 1400 }, { -1, 1500 },
		{ -1, 1600 }, { -1, 1700 }, { -1, 1800 }, { -1, 1900 }, { -1, 2000 },
	};

	// Mission rank names, by mission / 6.
	private static string[] mission_lv_tbl = new string[] { "1", "2", "3", "4" };

	private static string[] mission_name_tbl = name_tbl_make("mission", 20);

	// Per mission: place, two description lines, reward, reward while item 429 is held.
	private static string[][] mission_setumei_tbl = name_tbl2_make("mission text", 20, 5);

	// Quest names, by quest number.
	private static string[] quest_name_tbl = name_tbl_make("quest", 120);

	// Quest list order: four ranges 0-57, 58-102, 103-114 and 115 to the end.
	private static short[] quest_narabi_tbl = quest_narabi_rows3(120);

	private static short[] quest_narabi_rows3(int count)
	{
		short[] ret = new short[count];
		for (int i = 0; i < count; i++) {
			ret[i] = (short)i;
		}
		return ret;
	}

	// Per quest: client, place, two description lines, clear condition.
	private static string[][] quest_setumei_tbl = name_tbl2_make("quest text", 120, 5);

	// Play record labels, one per row of the record screen (at most 12).
	private static string[] rireki_str_tbl = name_tbl_make("record", 12);
}
