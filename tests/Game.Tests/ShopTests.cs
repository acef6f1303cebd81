using System;
using System.IO;
using System.Linq;
using Xunit;

// The shop person of the first map (a message with \G1, shop 1), played with keys after the
// example's field script: two bought, one sold, one too dear for the gold, then quitting.
[Collection("engine")]
public class ShopTests {

	static string[] Field(int last) {
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "examples/Title/field.txt"))) dir = Path.GetDirectoryName(dir);
		return File.ReadAllLines(Path.Combine(dir, "examples/Title/field.txt"))
			.Where(l => l.Length > 0 && char.IsDigit(l[0]) && int.Parse(l.Split(' ')[0]) <= last).ToArray();
	}

	[Fact]
	public void Shop_buys_two_sells_one_refuses_too_little_gold_and_closes() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(Field(500).Concat(new[] {
				// To cell 7,7, a talk to the shop person at 8,7 (a new game has 999999 gold), Buy.
				"510 key DownArrow 32", "550 key RightArrow 16", "575 key UpArrow 16", "600 key RightArrow 2",
				"610 key Y", "612 key T", "620 print", "630 key Y", "632 key T",
				// Two of item 1 at 20 gold, paid.
				"650 key DownArrow", "655 key RightArrow", "660 key RightArrow", "670 print",
				"680 key Y", "682 key T", "700 key Y", "702 key T", "710 print",
				// Back to the top menu, Sell, one of item 1 (10 gold), paid.
				"720 key Escape", "725 key DownArrow", "730 key Y", "732 key T",
				"750 key Y", "752 key T", "760 key Y", "762 key T", "770 print",
				// Buy again: the sword at 2000000 gold is refused. Then out of the shop.
				"780 key Escape", "785 key UpArrow", "790 key Y", "792 key T", "800 key DownArrow",
				"805 key DownArrow", "810 key DownArrow", "815 key DownArrow", "820 key RightArrow", "830 print",
				"840 key Y", "842 key T", "850 key Escape", "855 key Escape", "870 print" }).ToArray());
			Func<int, string> at = n => Array.Find(frames, f => f.StartsWith(n + "  gamPha 13:"));
			Assert.Contains("Buy\n    Sell\n    Quit", at(620).Replace("\r", ""));
			Assert.Contains("－   2   ＋", at(670));
			Assert.Contains("Total   40", at(670));
			Assert.Contains("gold 999959 party 0 items 1x2", at(710));
			Assert.Contains("gold 999969 party 0 items 1x1", at(770));
			Assert.Contains("Not enough money!", at(830));
			Assert.Contains("gold 999969", at(830));
			Assert.DoesNotContain("Shop", at(870));
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			Assert.Equal(0, app.scr_hensu[301]);
			Assert.NotEqual(5, app.scr_msg_wait);	// the message went on past \G1
		}
	}
}
