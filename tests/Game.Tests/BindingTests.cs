using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The phone plugin stand-in as the game uses it: game_exec's first frames take the tamper check,
// and its paid point requests (kakin_req_flg 6: plugin init and point buy, then 8: the dialog
// poll) add what the plugin reports bought to the point balance (kakin_hensu 0-1, saved as
// record 6).
[Collection("engine")]
public class BindingTests {

	static readonly FieldInfo point_add = typeof(Binding).GetField("point_add", BindingFlags.Static | BindingFlags.NonPublic);

	[Fact]
	public void Tamper_check_fails_and_points_are_added_only_when_bought() {
		using (GameRun run = new GameRun()) {
			run.Run("30 print");
			gameSystem game = GameRun.Game;
			Assert.NotEqual(0, GameRun.Get(GameRun.Get(game, "shared_data"), "crack_flg"));

			// Unpaid: the request runs to its end and adds nothing.
			game.kakin_req_flg = 6;
			EngineHost.Step();
			Assert.Equal(8, game.kakin_req_flg);
			EngineHost.Step();
			Assert.Equal(0, game.kakin_req_flg);
			Assert.Equal(0, Balance(game));
			Assert.False(File.Exists(Path.Combine(run.Data, "savedata6")));

			try {
				// Paid (set only here): the points are added and saved, up to 99999.
				point_add.SetValue(null, 500);
				game.kakin_req_flg = 6;
				EngineHost.Run(2);
				Assert.Equal(500, Balance(game));
				byte[] saved = File.ReadAllBytes(Path.Combine(run.Data, "savedata6"));
				Assert.Equal(500, saved[0] | saved[1] << 8);

				point_add.SetValue(null, 99900);
				game.kakin_req_flg = 6;
				EngineHost.Run(2);
				Assert.Equal(99999, Balance(game));
			} finally {
				point_add.SetValue(null, 0);
			}
		}
	}

	static int Balance(gameSystem game) {
		short[] k = game.gameLibWork.kakin_hensu;
		return (k[0] & 0xffff) + k[1] * 0x10000;
	}
}
