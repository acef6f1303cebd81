using System.Linq;

public partial class gameSystem
{
	// iCade keys { key code, 0 press / 1 release, button, 0 on key-down / 1 on key-up, type }.
	// The pad sends the letters of codes 0..11 on press and those of 12..23 on release; the
	// arrow keys (24..27) work the directions on down and up. Ends at -1.
	private readonly short[][] icade_key_code_tbl = icade_key_code_make();

	private static short[][] icade_key_code_make()
	{
		var rows = Enumerable.Range(0, 12).SelectMany(b => new short[][] {
			new short[] { (short)b, 0, (short)b, 0, 0 },
			new short[] { (short)(12 + b), 1, (short)b, 0, 0 },
		}).Concat(Enumerable.Range(0, 4).SelectMany(b => new short[][] {
			new short[] { (short)(24 + b), 0, (short)b, 0, 1 },
			new short[] { (short)(24 + b), 1, (short)b, 1, 1 },
		}));
		return rows.Concat(new short[][] { new short[] { -1, 0, 0, 0, 0 } }).ToArray();
	}

	// iCade options: on/off (type 0), then the menu and back buttons (type 1, buttons 4..11).
	private readonly sbyte[] icade_opt_typ_tbl = { 0, 1, 1 };
	private readonly string[] icade_opt_str = name_tbl_make("icade", 3);
	private readonly string[] icade_opt_btn_str = name_tbl_make("button", 8);

	// Joy bit of each touch key number (key n sets bit n; keys 64 and up have none), and the shortcut
	// keys of list rows (touch keys KEY_DIR_0 on).
	private readonly long[] key_idx_flg_tbl = Enumerable.Range(0, KEY_ALL_WORK_IDX).Select(i => i < 64 ? 1L << i : 0L).ToArray();
	private readonly long[] key_def_tbl = Enumerable.Range(KEY_DIR_0, KEY_DIR_MAX - KEY_DIR_0).Select(i => 1L << i).ToArray();
}
