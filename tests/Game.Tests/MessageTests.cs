using System.Linq;
using Xunit;

// Messages, the choice and the jumps of the map-0 script, and the menu, drawn by cock_wrt.
[Collection("engine")]
public class MessageTests {

	// The example's start of a new game (examples/Title/field.txt), then the lines given.
	static string[] NewGame(params string[] then) {
		return new[] { "200 touch 480 490", "203 release", "260 touch 480 490", "263 release",
			"440 touch 300 440", "443 release", "470 key Y", "472 key T" }.Concat(then).ToArray();
	}

	[Fact]
	public void Talking_to_a_person_shows_his_message() {
		using (GameRun run = new GameRun()) {
			// From 3,3 to 1,4, facing the person at 1,5; select.
			string[] frames = run.Run(NewGame("510 key LeftArrow 8", "530 key DownArrow 4", "545 key DownArrow 2",
				"570 key Y", "572 key T", "620 print"));
			Assert.Contains("Take these with you.", frames.Single(f => f.StartsWith("620 ")));
		}
	}

	[Fact]
	public void The_menu_button_opens_the_menu_and_select_its_item_page() {
		using (GameRun run = new GameRun()) {
			// It takes a second select to open the items page.
			string[] frames = run.Run(NewGame("510 touch 30 30", "513 release", "540 print",
				"570 key Y", "572 key T", "620 key Y", "622 key T", "650 print"));
			Assert.Contains("chr 0", frames.Single(f => f.StartsWith("540 ")));	// the party's window
			Assert.Contains("Nothing in inventory!", frames.Single(f => f.StartsWith("650 ")));
		}
	}

	[Fact]
	public void A_choice_answered_yes_goes_on_at_its_answer() {
		using (GameRun run = new GameRun()) {
			// From 3,3 to 1,2, facing the person at 1,1; select; read the question; Yes.
			string[] frames = run.Run(NewGame("510 key LeftArrow 8", "530 key UpArrow 4", "545 key UpArrow 2",
				"570 key Y", "572 key T", "620 key Y", "622 key T", "650 print", "660 key Y", "662 key T", "720 print"));
			Assert.Contains("Yes", frames.Single(f => f.StartsWith("650 ")));
			Assert.Contains("Thank you! I will come with you.", frames.Single(f => f.StartsWith("720 ")));
		}
	}

	[Fact]
	public void The_inn_jumps_by_the_gold_held() {
		using (GameRun run = new GameRun()) {
			// From 3,3 to 4,2, facing the innkeeper at 4,1; the royal suite: %j takes \4102.
			string[] frames = run.Run(NewGame("510 key RightArrow 6", "530 key UpArrow 4", "545 key UpArrow 2",
				"570 key Y", "572 key T", "620 key Y", "622 key T", "650 key DownArrow", "660 key Y", "662 key T", "740 print"));
			Assert.Contains("You can't pay for that.", frames.Single(f => f.StartsWith("740 ")));
		}
	}
}
