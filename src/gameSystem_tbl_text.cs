using System.Linq;

public partial class gameSystem
{
	// Placeholder text rows: "head 0", "head 1", ... n rows.
	private static string[] name_tbl_make(string head, int n)
	{
		return Enumerable.Range(0, n).Select(i => head + " " + i).ToArray();
	}

	// n rows of m placeholder lines each: "head 0-0", "head 0-1", ...
	private static string[][] name_tbl2_make(string head, int n, int m)
	{
		return Enumerable.Range(0, n).Select(i => Enumerable.Range(0, m).Select(j => head + " " + i + "-" + j).ToArray()).ToArray();
	}

	// Yes / no answers of the two-button dialogs (index 0 and 1).
	public static readonly string[] ask_str = { "はい", "いいえ" };
	public static readonly string[] e_ask_str = { "Yes", "No" };

	// Game clear screen, one line per entry.
	private readonly string[] clear_msg_str = name_tbl_make("clear", 3);
	private readonly string[] e_clear_msg_str = name_tbl_make("clear", 3);

	// Introduction screen: line 0 is the title, the rest are the body.
	private readonly string[] e_shokai_msg_str = name_tbl_make("shokai", 4);

	// Soft-key labels, looked up by index (KEY_DIR_SC_UP entries are scanned for a touched label).
	public static readonly string[] e_sftKeyTbl = name_tbl_make("key", 48);

	// Play history lines.
	private readonly string[] e_rireki_str_tbl = name_tbl_make("rireki", 12);
}
