/*
 * Each test builds a fresh gameSystem with MakeSystem, puts an effect behaviour on a GameObject
 * carrying a ParticleSystem, then steps the frame loop and checks what the behaviour leaves on
 * that gameSystem and in GSYS. star2 and star3 outlive their play, then destroy their object and
 * set res_unload_req_flg; ParticleAutoDestroy follows end_cam_layer from frame to frame.
 * MakeSystem comes before the effect is built so the behaviours find that gameSystem.
 */
using UnityEngine;
using Xunit;

// The effect behaviours that the game's effect prefabs carry, run through the frame loop with a
// gameSystem as Glb.Wk.game_system. A particle system plays for 5 s in the stand-in.
[Collection("engine")]
public class EffectTests {

	static gameSystem MakeSystem() {
		EngineHost.Reset();
		gameSystem sys = new GameObject("game").AddComponent<gameSystem>();
		Glb.Wk.game_system = sys;
		// GSYS is static, so the flag is cleared here; otherwise a 1 left by an earlier test would
		// satisfy the end-of-effect asserts.
		GSYS.res_unload_req_flg = 0;
		return sys;
	}

	[Fact]
	public void Star2_holds_shake_and_character_while_playing_and_releases_them_at_its_end() {
		gameSystem sys = MakeSystem();
		sys.cam_layer = 1;
		sys.req_efe_idx = 3;
		sys.req_efe_speed = 1f;
		sys.req_efe_size = 1f;
		GameObject actor = new GameObject("ply");
		sys.now_act_ply_obj = actor;

		// An effect whose material marks it as one that hides the acting character, with a
		// "shake" child.
		GameObject efe = new GameObject("efe");
		efe.AddComponent<ParticleSystem>();
		Material mtl = new Material("");
		mtl.name = "efe_28 (Instance)";
		efe.AddComponent<MeshRenderer>().materials = new Material[] { mtl };
		GameObject shake = new GameObject("shake");
		shake.AddComponent<ParticleSystem>();
		shake.transform.parent = efe.transform;
		efe.AddComponent<star2>();

		// One frame is enough for star2 to start the shake, move the actor to layer 20 and set
		// chr_del_flg.
		EngineHost.Step();
		Assert.True(sys.cam_shake_flg);
		Assert.Equal(3, sys.cam_shake_set_id);
		Assert.Equal(20, actor.layer);
		Assert.Equal(1, sys.chr_del_flg);

		// 310 frames run past the play's end, when star2 destroys its object and undoes all it
		// set: the actor returns to cam_layer 1 and req_efe_idx goes from 3 to 2.
		EngineHost.Run(310);
		Assert.True(efe == null);
		Assert.False(sys.cam_shake_flg);
		Assert.Equal(-1, sys.cam_shake_set_id);
		Assert.Equal(1, actor.layer);
		Assert.Equal(0, sys.chr_del_flg);
		Assert.Equal(2, sys.req_efe_idx);
		Assert.Equal(1, GSYS.res_unload_req_flg);
	}

	[Fact]
	public void Star3_is_destroyed_at_its_end_and_asks_for_unloading() {
		MakeSystem();
		GameObject efe = new GameObject("efe");
		efe.AddComponent<ParticleSystem>();
		efe.AddComponent<star3>();

		// 200 frames fall short of the end, so object and flag stay untouched; the next 110 pass
		// it.
		EngineHost.Run(200);
		Assert.False(efe == null);
		Assert.Equal(0, GSYS.res_unload_req_flg);
		EngineHost.Run(110);
		Assert.True(efe == null);
		Assert.Equal(1, GSYS.res_unload_req_flg);
	}

	[Fact]
	public void ParticleAutoDestroy_follows_end_cam_layer_and_goes_at_its_end() {
		gameSystem sys = MakeSystem();
		sys.end_cam_layer = 9;
		GameObject efe = new GameObject("touch");
		efe.AddComponent<ParticleSystem>();
		efe.AddComponent<ParticleAutoDestroy>();

		EngineHost.Step();
		Assert.Equal(9, efe.layer);
		// Changed between steps to show the layer is copied again on later frames, not only at the
		// start.
		sys.end_cam_layer = 10;
		EngineHost.Step();
		Assert.Equal(10, efe.layer);

		EngineHost.Run(310);
		Assert.True(efe == null);
	}
}
