using UnityEngine;
using Xunit;

// TouchParticle: a touch puts a copy of Resources' efe/touch where it is, while the touch-effect
// option (sys_save[KEY_DIR_SC_UP]) is on; ParticleAutoDestroy removes the copy when it has played.
[Collection("engine")]
public class TouchParticleTests {

	[Fact]
	public void A_touch_leaves_an_effect_at_the_point_that_goes_when_played() {
		using (GameRun run = new GameRun()) {
			run.Run("30 print");
			GameRun.Tap(100f, 300f);
			GameObject efe = GameObject.Find("touch(Clone)");
			Assert.NotNull(efe);
			Assert.Equal(new Vector3(100f, 300f, 0f), efe.transform.position);
			Assert.True(efe.GetComponent<ParticleSystem>().isPlaying);
			// On the layer of the frame's last drawing (req_end), which a layer camera draws.
			Assert.InRange(efe.layer, 1, 7);

			// A particle system plays 5 s in the stand-in.
			EngineHost.Run(290);
			Assert.NotNull(GameObject.Find("touch(Clone)"));
			EngineHost.Run(20);
			Assert.Null(GameObject.Find("touch(Clone)"));

			// With the option off a touch leaves nothing.
			GameRun.Game.gameLibWork.sys_save[gameSystem.KEY_DIR_SC_UP] = 0;
			GameRun.Tap(100f, 300f);
			Assert.Null(GameObject.Find("touch(Clone)"));
		}
	}
}
