using System;

public partial class gameSystem
{
	// Skill data by skill number (304 skills; monster skill numbers from 0x130 up are cut to 0).
	// Columns: 0 SP cost, 1 flags, 2 kind (below 6 a strike, 6 a heal of the own side, 7 a
	// support of the own side, 8 and up not for enemies), 3 target range (0 one target),
	// 4 position shift + 10, 5 wait + 10, 6 level needed, 7 power percent (a heal: percent of
	// magic), 8 and 9 added effects (-1 none), 10 hit effect (efe/efNNN), 11 effect value or heal
	// cap (-1 none), 12 sub kind, 13 raise (a heal: its floor).
	// Skill 0 (character 0's first) heals one member; the monster skills: 300 a strike, 301 a
	// heal, 302 a stronger strike.
	private short[][] skill_data_tbl = skill_data_rows3(304);

	private static short[][] skill_data_rows3(int count)
	{
		short[][] ret = new short[count][];
		for (int i = 0; i < count; i++) {
			// Cost and level climb through each block of 13, so a group learns one skill at a time.
			ret[i] = new short[] { (short)(2 + i % 13), 0, 0, 0, 10, 10, (short)(1 + i % 13 * 3), 100, -1, -1, 2, -1, 0, 0 };
		}
		ret[0] = new short[] { 2, 0, 6, 0, 10, 10, 1, 150, -1, -1, 3, -1, 0, 10 };
		ret[300] = new short[] { 2, 0, 0, 0, 10, 10, 1, 130, -1, -1, 2, -1, 0, 0 };
		ret[301] = new short[] { 4, 0, 6, 0, 10, 10, 1, 150, -1, -1, 3, -1, 0, 10 };
		ret[302] = new short[] { 5, 0, 3, 0, 10, 10, 1, 160, -1, -1, 2, -1, 0, 0 };
		return ret;
	}

	// Skill names, by skill number.
	public static string[] skill_name_tbl = name_tbl_make("skill", 304);

	// Two description lines per skill: skill number * 2 and * 2 + 1.
	private static string[] skill_setumei_tbl = name_tbl_make("skill text", 608);

	// Target range names, by column 3 of skill_data_tbl.
	private string[] tag_hani_moji = name_tbl_make("target", 19);

	// Attribute levels needed (three attributes) for the special skills numbered from 61.
	private short[][] special_skill_lv = special_skill_rows3(23);

	private static short[][] special_skill_rows3(int count)
	{
		short[][] ret = new short[count][];
		for (int i = 0; i < count; i++) {
			short lv = (short)(5 + i * 4);
			ret[i] = new short[] { lv, lv, lv };
		}
		return ret;
	}

	// Points to the next attribute level, by attribute level 0..98.
	private short[] ply_next_skill_lv = next_skill_lv_rows3(99);

	private static short[] next_skill_lv_rows3(int count)
	{
		short[] ret = new short[count];
		for (int i = 0; i < count; i++) {
			ret[i] = (short)(10 + i * 10);
		}
		return ret;
	}
}
