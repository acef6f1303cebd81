using System;
using Xunit;

// The end dialog of the title: Escape opens it with the cursor on "No"; a tap on the selected
// button answers, a tap on the other one first moves the cursor there.
[Collection("engine")]
public class EndDialogTests {

	[Fact]
	public void No_closes_the_end_dialog_and_yes_quits() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(
				"200 touch 480 490", "203 release", "260 touch 480 490", "263 release",
				"430 key Escape", "440 print",
				"450 touch 610 315", "453 release", "470 print",
				"480 key Escape", "490 touch 349 315", "493 release", "495 print",
				"500 touch 349 315", "503 release", "510 print");
			string open = Array.Find(frames, f => f.StartsWith("440  gamPha 7:"));
			Assert.Contains("End game?", open);
			Assert.Contains("Yes   No", open);
			Assert.DoesNotContain("End game?", Array.Find(frames, f => f.StartsWith("470  gamPha 7:")));
			// Quit comes once, with the second tap on "Yes": after frame 495 was printed.
			string all = string.Join("frame ", frames);
			Assert.Equal(all.IndexOf("Application.Quit"), all.LastIndexOf("Application.Quit"));
			Assert.True(all.IndexOf("Application.Quit") > all.IndexOf("495  gamPha 7:"));
		}
	}
}
