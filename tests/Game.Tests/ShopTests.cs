using System;
using System.IO;
using System.Linq;
using Xunit;

// The shop person of the first map (a message with \G1, shop 1), played with the example's shop
// script (examples/Title/shop.txt): two bought, one sold, one too dear for the gold, then quitting.
[Collection("engine")]
public class ShopTests {

	[Fact]
	public void Shop_buys_two_sells_one_refuses_too_little_gold_and_closes() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("shop.txt"));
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
