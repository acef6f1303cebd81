using System.Linq;
using Xunit;

// The menu example (examples/Title/menu.txt) played through: its results as the example prints them.
[Collection("engine")]
public class MenuExampleTests {

	[Fact]
	public void The_menu_example_plays_its_screens_and_loads_the_save_from_the_title() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("menu.txt"));
			string at(int frame) { return frames.Single(f => f.StartsWith(frame + "  gamPha")).Replace("\r", ""); }
			Assert.Contains("items 3x2,266x1 hp", at(2870));	// two jewels combined
			Assert.Contains("items 3x2,266x1 hp 48,49", at(3022));	// both hurt in the battle
			Assert.Contains("items 3x1,266x1 hp 50,49", at(3098));	// a potion heals member 0
			Assert.Contains("hp 50,50", at(3440));	// the skill heals member 1
			Assert.Contains("items 3x1 hp", at(3950));	// the jewel set
			Assert.Contains("mission 0   1x", at(4174));	// the quest done
			Assert.Contains("monster 7", at(4204));	// the next mission's target model loads
			Assert.Contains("monster 30", at(4483));	// the guide lists the monster beaten
			Assert.Contains("gamPha 7", at(4617));
			Assert.Contains("cell 7,11 gold 1000099 party 0,1 items 3x2 hp", at(4753));
		}
	}
}
