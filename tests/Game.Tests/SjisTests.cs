using Xunit;

// The Shift-JIS table the start reads (game_sys_init: sjis_tbl_set, through sysFile, of
// Resources/sjis.txt) as sjis_to_unicode uses it on the game's script text.
[Collection("engine")]
public class SjisTests {

	static string Text(params int[] bytes) {
		sbyte[] b = new sbyte[bytes.Length];
		for (int i = 0; i < b.Length; i++) b[i] = (sbyte)bytes[i];
		return (string)GameRun.Call("sjis_to_unicode", b, 0, b.Length);
	}

	[Fact]
	public void Shift_JIS_bytes_become_text_after_start() {
		using (GameRun run = new GameRun()) {
			run.Run("30 print");
			// ASCII, half-width kana, hiragana and kanji.
			Assert.Equal("A1ｱあ漢", Text(0x41, 0x31, 0xB1, 0x82, 0xA0, 0x8A, 0xBF));
			// Codes with no entry are dropped: a control byte and an unassigned two-byte code.
			Assert.Equal("AB", Text(0x41, 0x0A, 0x85, 0x40, 0x42));
			// start and length count bytes.
			sbyte[] b = { 0x41, unchecked((sbyte)0x82), unchecked((sbyte)0xA0), 0x42 };
			Assert.Equal("あ", GameRun.Call("sjis_to_unicode", b, 1, 2));
		}
	}
}
