public partial class gameSystem
{
	// Soft-key labels, looked up by index (KEY_DIR_SC_UP entries are scanned for a touched label).
	public static readonly string[] sftKeyTbl = name_tbl_make("key", 48);
}
