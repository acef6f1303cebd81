using System;
using System.IO;
using UnityEngine;
using Xunit;

// The battle's objects as the game makes them: effects copied from Resources' efe/efNNN and
// placed by ParticleScript2 on the scene object "Particle2", and the party models and their
// shadows in GSYS's model slots. The models come from placeholder prefabs of the test's own
// resources folder (a copy of the shipped one).
[Collection("engine")]
public class BattleObjectTests {

	static string Resources_with(params string[] prefabs) {
		string res = Path.Combine(Path.GetTempPath(), "game-res-" + Guid.NewGuid().ToString("N"));
		Copy(Path.Combine(AppContext.BaseDirectory, "Resources"), res);
		for (int i = 0; i < prefabs.Length; i += 2) {
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(res, prefabs[i])));
			File.WriteAllText(Path.Combine(res, prefabs[i]), prefabs[i + 1]);
		}
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", res);
		return res;
	}

	static void Copy(string from, string to) {
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	[Fact]
	public void An_effect_is_placed_named_and_played_then_goes_at_its_end() {
		string res = Resources_with("efe/ef001.prefab", "ParticleSystem\nstar2\n");
		try {
			using (GameRun run = new GameRun()) {
				run.Run("30 print");
				gameSystem game = GameRun.Game;
				game.req_efe_idx = 1;
				GameRun.Call("efe_particle_set", 1, 2f, 0.4f, 3f, 90f, 1f, 2f, 0f, Vector3.zero, Vector3.zero, "hit");
				GameObject efe = GameObject.Find("hit");
				Assert.NotNull(efe);
				// z is moved 2 toward the camera; the size scales the model.
				Assert.Equal(new Vector3(2f, 0.4f, 5f), efe.transform.position);
				Assert.Equal(2f, efe.transform.localScale.x, 4);
				Assert.True(efe.GetComponent<ParticleSystem>().isPlaying);

				EngineHost.Run(320);
				Assert.Null(GameObject.Find("hit"));
				Assert.Equal(0, game.req_efe_idx);
			}
		} finally {
			Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
			Directory.Delete(res, true);
		}
	}

	[Fact]
	public void Party_models_are_read_into_their_slots_with_their_shadows() {
		string res = Resources_with("cha/cha00.prefab", "Animation\n", "cha/cha02.prefab", "Animation\n", "cha/shadow.prefab", "MeshRenderer\n");
		try {
			using (GameRun run = new GameRun()) {
				run.Run("30 print");
				gameSystem.GameLib app = GameRun.Game.gameLibWork;
				// GSYS's slots are statics: an earlier test's party may still be in them.
				Array.Clear(GSYS.cobj_data_obj, 0, GSYS.cobj_data_obj.Length);
				for (int i = 0; i < 6; i++) app.scr_hensu[269 + i] = -1;
				app.scr_hensu[269] = 0;
				app.scr_hensu[270] = 2;
				GameRun.Call("btl_chr_fbx_road", app, 0);

				Assert.Equal("cha00(Clone)", GSYS.cobj_data_obj[0].name);
				Assert.Equal("cha02(Clone)", GSYS.cobj_data_obj[2].name);
				Assert.Null(GSYS.cobj_data_obj[1]);
				// The shadow hangs under its character, in the slots from KEY_DIR_24.
				Assert.Equal("shadow", GSYS.cobj_data_obj[gameSystem.KEY_DIR_24 + 2].name);
				Assert.Same(GSYS.cobj_data_obj[2].transform, GSYS.cobj_data_obj[gameSystem.KEY_DIR_24 + 2].transform.parent);

				// Read again, a slot keeps the model it holds.
				GameObject kept = GSYS.cobj_data_obj[0];
				GameRun.Call("btl_chr_fbx_road", app, 0);
				Assert.Same(kept, GSYS.cobj_data_obj[0]);
			}
		} finally {
			Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
			Directory.Delete(res, true);
		}
	}
}
