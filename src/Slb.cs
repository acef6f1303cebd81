using UnityEngine;

// Sound library. SndDrv plays music and sound effects channel by channel, each channel an
// AudioSource on one object made on first use. Clips come from Resources: "snd/bgmNN" for music
// number NN, "snd/seNNN" for effect number NNN.
namespace Slb {
	public static class AudioTable {
		public const int CH_BGM = 0;	// music; the effects play on the others (1 and 3 from the scripts)
		public const int CH_MAX = 4;
	}

	public static class SndDrv {
		private static AudioSource[] src;
		// The number asked for on each channel until snd_drv_ctrl starts it, -1 for none.
		private static int[] req_no = { -1, -1, -1, -1 };
		private static int bgm_now = -1;	// the music playing, -1 for none
		private static float[] vol = { 1f, 1f, 1f };	// music, effects, voice
		// The volume each channel follows: music, effects, voice, effects.
		private static int[] vol_idx_tbl = { 0, 1, 2, 1 };

		// Once a frame: starts what was asked for since the last frame.
		public static void snd_drv_ctrl() {
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				if (req_no[ch] == -1) continue;
				AudioSource a = src_get(ch);
				if (ch == AudioTable.CH_BGM) {
					// The music already playing goes on without a restart.
					if (req_no[ch] != bgm_now || !a.isPlaying) {
						a.clip = Resources.Load(string.Format("snd/bgm{0:D2}", req_no[ch])) as AudioClip;
						a.loop = true;
						a.Play();
						bgm_now = req_no[ch];
					}
				}
				else {
					a.clip = Resources.Load(string.Format("snd/se{0:D3}", req_no[ch])) as AudioClip;
					a.loop = false;
					a.Play();
				}
				req_no[ch] = -1;
			}
		}

		public static void bgm_req(int no) {
			req_no[AudioTable.CH_BGM] = no;
		}

		public static void se_req(int no, int ch) {
			req_no[ch] = no;
		}

		// Stops the channel at once, and drops what was asked for on it.
		public static void se_stop(int ch) {
			src_get(ch).Stop();
			req_no[ch] = -1;
			if (ch == AudioTable.CH_BGM) bgm_now = -1;
		}

		// Volumes 0 to 1 of music, effects and voice; -1 leaves one as it is.
		public static void vol_set(float bgm, float se, float voi) {
			if (bgm >= 0) vol[0] = bgm;
			if (se >= 0) vol[1] = se;
			if (voi >= 0) vol[2] = voi;
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				src_get(ch).volume = vol[vol_idx_tbl[ch]];
			}
		}

		private static AudioSource src_get(int ch) {
			// Made again when the scene that held it is gone.
			if (src == null || src[0] == null) {
				GameObject obj = new GameObject("SndDrv");
				src = new AudioSource[AudioTable.CH_MAX];
				for (int i = 0; i < AudioTable.CH_MAX; i++) {
					src[i] = obj.AddComponent<AudioSource>();
					src[i].volume = vol[vol_idx_tbl[i]];
				}
			}
			return src[ch];
		}
	}
}
