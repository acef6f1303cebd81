using System.Linq;

public partial class gameSystem
{
	// Item numbers: 0..89 consumables, 90..197 weapons, 198..256 armour, 257..263 hurts (jewel
	// frames), 264..378 jewels, 379 on key items (KEY_DIR_MAX of them), 450 rows in all.
	// item_base_tbl gives the first number of each kind 0..4 and the end.
	private readonly short[] item_base_tbl = { 0, 90, 198, 257, 379, 450 };

	// Equipment kind (soubi_type_tbl 1..3: weapon, armour, hurts) to its item_dat_tbl column 0
	// bit; kind 3 (4) is the one with a jewel grid.
	private readonly int[] item_type_tbl = { 0, 1, 2, 4 };

	// Per item { flags, kind, type, chr mask | jewel shape << 8 }.
	// flags: 1 weapon, 2 armour, 4 hurts (item_type_tbl), 0x100 jewel, 16 usable on the field, 32 owned stock,
	// 64 used up when used (stock without it is kept), 128 usable in battle. kind: weapon kind,
	// hurts type (hurts_type_size_tbl) or jewel rank. type: use type of a consumable (1..8 HP,
	// 9..13 MP, 14..17 HP and MP, 58..60 skill gauge, 38 the escape from the map, 41 the warp).
	private readonly int[][] item_dat_tbl = Enumerable.Range(0, 450).Select(i => item_dat_make(i)).ToArray();

	private static int[] item_dat_make(int i)
	{
		if (i == 20 || i == 21) return new int[] { 64 | 32 | 16, 0, item_use_type_make(i), 255 };
		if (i < 90) return new int[] { 128 | 64 | 32 | 16, 0, item_use_type_make(i), 255 };
		if (i < 198) return new int[] { 32 | 1, 0, 0, 255 };
		if (i < 257) return new int[] { 32 | 2, 0, 0, 255 };
		if (i < 264) return new int[] { 32 | 4, (i - 257) % 5, 0, 255 };
		if (i < 379) return new int[] { 0x100 | 32, i == 266 ? 3 : 2, 0, (i - 264) % 4 << 8 };
		return new int[] { 0, 0, 0, 0 };
	}

	// Consumables 0..19 cover the heal types in order, 20 is the warp and 21 the escape (field
	// only); the rest heal HP like item 0.
	private static int item_use_type_make(int i)
	{
		int[] type = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 58, 59, 60, 41, 38 };
		return i < type.Length ? type[i] : 1;
	}

	// Battle use of each item { effect, target, flags, value, skill, damage }. Flags 1 heals HP,
	// 2 MP (both: item_heal_hmp_add_tbl). An effect of -1 means no battle use.
	private readonly int[][] item_effect_no_tbl = Enumerable.Range(0, 450).Select(i => item_effect_make(i)).ToArray();

	private static int[] item_effect_make(int i)
	{
		if (i >= 90 || i == 20 || i == 21) return new int[] { -1, 0, 0, 0, 0, 0 };
		int type = item_use_type_make(i);
		int flg = 0;
		if (type <= 8) flg = 1;
		else if (type <= 13) flg = 2;
		else if (type <= 17) flg = 3;
		return new int[] { 0, 0, flg, 0, 0, 0 };
	}

	// Heal amounts by use type: HP types 1..8, MP types 9..13, HP and MP types 14..17 (row 0 HP,
	// row 1 MP).
	private readonly short[] item_heal_hp_add_tbl = { 50, 100, 200, 500, 999, 50, 100, 200 };
	private readonly short[] item_heal_mp_add_tbl = { 20, 50, 100, 200, 999 };
	private readonly short[][] item_heal_hmp_add_tbl = {
		new short[] { 100, 200, 500, 999 },
		new short[] { 50, 100, 200, 999 },
	};

	// Skill gauge gain (gauge max 900): types 58..60 read entries 0..2, and the id-based types
	// read the item number minus KEY_DIR_1, so every consumable has an entry.
	private readonly short[] item_skill_gage_add_tbl = Enumerable.Range(0, 90).Select(i => (short)(i < 3 ? 300 * (i + 1) : 300)).ToArray();

	// Percent bonuses of equipment 90..378 to the eight skill stats.
	private readonly short[][] equ_up_stat_tbl = same_row_tbl(289, new short[8]);

	// Item names and two description lines per item.
	public static readonly string[] item_nam_tbl = name_tbl_make("item", 450);
	public static readonly string[] item_setumei_tbl = name_tbl_make("setumei", 900);
}
