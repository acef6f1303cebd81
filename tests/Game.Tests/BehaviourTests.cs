using UnityEngine;
using Xunit;

// The engine stand-in is static: every test that runs frames joins this collection, which runs
// on its own.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection {
}

// The effect behaviours of the first commit, run through EngineHost's frame loop. Frames are
// 0.25 s long so the times add up exactly.
[Collection("engine")]
public class BehaviourTests {

	[Fact]
	public void Move_carries_object_from_trigger_to_target_after_wait() {
		EngineHost.Reset();
		EngineHost.DeltaTime = 0.25f;
		Move fwd = new GameObject("fwd").AddComponent<Move>();
		Move back = new GameObject("back").AddComponent<Move>();
		foreach (Move m in new Move[] { fwd, back }) {
			m.wait = 0.5f;
			m.moveTime = 1f;
			m.trigger = new Vector3(2f, 0f, 0f);
			m.target = new Vector3(6f, -4f, 8f);
		}
		back.drainFlg = 1;

		// Frame 1: Start puts each at its start; the wait is not over.
		EngineHost.Step();
		AssertAt(2f, 0f, 0f, fwd);
		AssertAt(6f, -4f, 8f, back);

		// Frame 3: a quarter of moveTime after the wait.
		EngineHost.Run(2);
		AssertAt(3f, -1f, 2f, fwd);
		AssertAt(5f, -3f, 6f, back);

		// Frame 6 reaches the end, and later frames stay there.
		EngineHost.Run(5);
		AssertAt(6f, -4f, 8f, fwd);
		AssertAt(2f, 0f, 0f, back);
	}

	static void AssertAt(float x, float y, float z, Move m) {
		Vector3 p = m.transform.position;
		Assert.Equal(x, p.x, 4);
		Assert.Equal(y, p.y, 4);
		Assert.Equal(z, p.z, 4);
	}

	[Fact]
	public void PataAni_steps_texture_offset_and_holds_or_loops() {
		EngineHost.Reset();
		EngineHost.DeltaTime = 0.25f;
		PataAni hold = MakePataAni(0);
		PataAni loop = MakePataAni(1);

		// Frame 3: the second frame of the sheet (one column right).
		EngineHost.Run(3);
		AssertOffset(0.25f, 0f, hold);

		// Frame 11: the last frame, 5, is column 1 of row 1.
		EngineHost.Run(8);
		AssertOffset(0.25f, -0.5f, hold);
		AssertOffset(0.25f, -0.5f, loop);

		// Frame 13: past the end, loop_type 0 holds the last frame and 1 starts over.
		EngineHost.Run(2);
		AssertOffset(0.25f, -0.5f, hold);
		AssertOffset(0f, 0f, loop);

		EngineHost.Run(2);
		AssertOffset(0.25f, -0.5f, hold);
		AssertOffset(0.25f, 0f, loop);
	}

	// Six frames on a sheet of 4 by 2, each shown for 0.5 s, on two materials.
	static PataAni MakePataAni(int loop_type) {
		GameObject obj = new GameObject("pata");
		MeshRenderer ren = obj.AddComponent<MeshRenderer>();
		ren.materials = new Material[] { new Material(""), new Material("") };
		PataAni p = obj.AddComponent<PataAni>();
		p.all_koma = 6;
		p.yoko_koma = 4;
		p.tate_koma = 2;
		p.change_koma = 0.5f;
		p.loop_type = loop_type;
		p.ren = new Renderer[] { ren };
		return p;
	}

	static void AssertOffset(float x, float y, PataAni p) {
		foreach (Material m in p.ren[0].materials) {
			Assert.Equal(x, m.mainTextureOffset.x);
			Assert.Equal(y, m.mainTextureOffset.y);
		}
	}

	[Fact]
	public void SeWait_starts_each_child_sound_with_its_delay_in_samples() {
		EngineHost.Reset();
		GameObject obj = new GameObject("se");
		AudioSource a = AddSound(obj, 44100);
		new GameObject("quiet").transform.parent = obj.transform;
		AudioSource b = AddSound(obj, 32000);
		SeWait se = obj.AddComponent<SeWait>();
		se.wait = new float[] { 0.5f, 0.25f };
		se.pro_wait = 1f;

		// Start: (wait + pro_wait) seconds at each clip's rate, then pro_wait goes back to 99.
		EngineHost.Step();
		Assert.True(a.isPlaying);
		Assert.True(b.isPlaying);
		Assert.Equal(66150UL, a.lastDelay);
		Assert.Equal(40000UL, b.lastDelay);
		Assert.Equal(99f, se.pro_wait);

		// Idle at 99: nothing starts again.
		a.Stop();
		b.Stop();
		EngineHost.Step();
		Assert.False(a.isPlaying);
		Assert.False(b.isPlaying);

		// A new pro_wait set later is taken up by Update.
		se.pro_wait = 0f;
		EngineHost.Step();
		Assert.True(a.isPlaying);
		Assert.Equal(22050UL, a.lastDelay);
		Assert.Equal(8000UL, b.lastDelay);
		Assert.Equal(99f, se.pro_wait);
	}

	static AudioSource AddSound(GameObject parent, int frequency) {
		GameObject child = new GameObject("snd");
		child.transform.parent = parent.transform;
		AudioSource a = child.AddComponent<AudioSource>();
		a.clip = AudioClip.Create("se", frequency, 1, frequency, false);
		return a;
	}
}
