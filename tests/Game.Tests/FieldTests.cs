using System;
using System.IO;
using System.Linq;
using Xunit;

// A new game on the first map, played with the example's field script (examples/Title/field.txt).
[Collection("engine")]
public class FieldTests {

	[Fact]
	public void Player_walks_is_stopped_by_a_wall_warps_to_place_1_and_back_and_meets_a_battle() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("field.txt", 997));
			Assert.Contains(frames, f => f.StartsWith("500  gamPha 13: map 0 place 0 cell 3,3"));
			Assert.Contains(frames, f => f.StartsWith("560  gamPha 13: map 0 place 0 cell 5,3"));	// the wall at x 6
			Assert.Contains(frames, f => f.StartsWith("620  gamPha 13: map 0 place 0 cell 5,7"));	// the tap
			Assert.Contains(frames, f => f.StartsWith("720  gamPha 13: map 0 place 1 cell 5,5"));
			Assert.Contains(frames, f => f.StartsWith("790  gamPha 13: map 0 place 0 cell 2,11"));
			Assert.Contains(frames, f => f.StartsWith("880  gamPha 13: map 0 place 0 cell 18,11"));
			// Up and down the encounter area until a random battle starts.
			Assert.Contains(frames, f => f.StartsWith("947  gamPha 13:"));
			Assert.DoesNotContain(frames, f => f.StartsWith("997  gamPha 13"));
		}
	}

	// The angle a field character turns and moves by toward a point: one above it keeps its slope
	// (up right, up left), as one below does.
	[Fact]
	public void The_angle_to_a_point_above_keeps_its_slope() {
		using (GameRun run = new GameRun()) {
			run.Run("200 print");
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			Assert.Equal((short)46, GameRun.Call("sub_deg_get", app, 0, 0, 10, -10));
			Assert.Equal((short)134, GameRun.Call("sub_deg_get", app, 0, 0, -10, -10));
			Assert.Equal((short)314, GameRun.Call("sub_deg_get", app, 0, 0, 10, 10));
		}
	}

	// The world map's encounter correction: the strips along its top and bottom share a threshold
	// other than the middle's.
	[Fact]
	public void The_lower_world_map_strip_takes_the_top_strips_encounter_threshold() {
		using (GameRun run = new GameRun()) {
			run.Run(GameRun.Example("field.txt", 500));
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			app.scr_hensu[770 + app.scr_hensu[269]] = 60;
			app.map_data[1][40] = app.map_data[1][100] = app.map_data[1][180] = gameSystem.KEY_DIR_MOVE;
			int[] hosei = new int[3];
			int[] y = { 40, 100, 180 };
			for (int i = 0; i < 3; i++) {
				app.gchr_x[app.plyIdx] = 60;
				app.gchr_y[app.plyIdx] = (short)(y[i] * 60);
				hosei[i] = (int)GameRun.Call("enco_hosei_get", app);
			}
			Assert.NotEqual(hosei[1], hosei[0]);
			Assert.Equal(hosei[0], hosei[2]);
		}
	}

	[Fact]
	public void Japanese_system_language_plays_the_japanese_script() {
		using (GameRun run = new GameRun()) {
			Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Japanese");
			try {
				string[] frames = run.Run(GameRun.Example("field.txt", 500));
				Assert.True(gameSystem.japan);
				Assert.Contains(frames, f => f.StartsWith("500  gamPha 13: map 0 place 0 cell 3,3"));
			} finally {
				Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
			}
		}
	}
}
