using Xunit;

// Game methods the build added for gaps in the first commit, that the touch and map jobs rest on.
[Collection("engine")]
public class GapMethodTests {

	[Fact]
	public void Distance_and_angle_between_points() {
		using (GameRun run = new GameRun()) {
			run.Run("200 print");
			Assert.Equal(5, GameRun.Call("get_distance", 1, 1, -2, -3));
			// 4096ths of a turn from the first point, screen y down: right, down, and up (a
			// negative angle, brought into 0..4095).
			Assert.Equal(0, GameRun.Call("search_deg4096", 10, 10, 20, 10));
			Assert.Equal(1024, GameRun.Call("search_deg4096", 10, 10, 10, 20));
			Assert.Equal(3072, GameRun.Call("search_deg4096", 10, 10, 10, 0));
		}
	}
}
