public partial class gameSystem
{
	// Script block checks by kind (opcodes 6..8): 0 character make (16-byte spawn records, all
	// blocks recorded), 1 event (kind byte, resumed from scr_hensu[2]), 2 message (2-byte address,
	// first passing block).
	private readonly int[] tbl_make_base = { 16, 2, 3 };
	private readonly int[] tbl_make_makFlg = { 1, 2, 0 };
}
