using System;
using Xunit;

// The keyboard on the title: the game reads the iCade letters (a button is pressed by one letter and
// let go by another; select is button 4, Y then T), the arrow keys as the pad and Escape as back.
[Collection("engine")]
public class KeyTests {

	[Fact]
	public void Keys_move_the_title_cursor_confirm_and_go_back() {
		using (GameRun run = new GameRun()) {
			// The first start answers the one-time pages by touch; the second start comes to the
			// title without a touch.
			run.Run();
			string[] frames = run.Run(
				"420 print",
				"430 key DownArrow", "440 key Y", "445 key T", "460 print",	// Help
				"470 key Escape", "490 print",							// back to the title
				"500 key Y", "505 key T", "520 print");					// New Game
			Assert.Contains(frames, f => f.StartsWith("420  gamPha 7:") && f.Contains("New Game   Load Game"));
			Assert.Contains(frames, f => f.StartsWith("460  gamPha 18:"));
			Assert.Contains(frames, f => f.StartsWith("490  gamPha 7:"));
			string next = Array.Find(frames, f => f.StartsWith("520  gamPha 57:"));
			Assert.NotNull(next);
			Assert.Contains("Please select a difficulty.", next);
		}
	}

	// After a touch has been made and lifted, a key's select still counts as a held touch, so
	// sys_key_ctrl does not clear it before it is read.
	[Fact]
	public void Keys_confirm_on_the_title_reached_by_touch() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(
				"200 touch 480 490", "203 release", "260 touch 480 490", "263 release",
				"420 print", "440 key Y", "445 key T", "460 print");
			Assert.Contains(frames, f => f.StartsWith("420  gamPha 7:"));
			Assert.Contains(frames, f => f.StartsWith("460  gamPha 57:"));
		}
	}
}
