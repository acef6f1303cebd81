using System;
using System.IO;
using Xunit;

// The README's start: the example's default script run as the program, with a fresh data folder.
[Collection("engine")]
public class StartTests {

	[Fact]
	public void Start_runs_from_logo_to_title_and_a_tap_on_start_goes_on() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run();

			// The logo (phase 4), then the title (phase 7) with its menu, then the difficulty
			// choice (phase 57) that "New Game" opens.
			Assert.Contains(frames, f => f.StartsWith("300  gamPha 4:"));
			string title = Array.Find(frames, f => f.StartsWith("420  gamPha 7:"));
			Assert.NotNull(title);
			Assert.Contains("New Game   Load Game", title);
			Assert.Contains("Help   Option", title);
			string next = Array.Find(frames, f => f.StartsWith("460  gamPha 57:"));
			Assert.NotNull(next);
			Assert.Contains("Please select a difficulty.", next);
			// The first save went into the data folder the setting names.
			Assert.True(File.Exists(Path.Combine(run.Data, "savedata0")));
		}
	}
}
