// Does Unity's part for the game and no more: builds the scene's objects, runs the stand-in
// engine's frame loop, feeds the touches and keys of a script, and prints at the frames asked for
// the game phase (on the field also the map, the player's cell, gold, party, items, HP and
// levels) and the text on screen: the glyphs the game drew that frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	// Used when no script file is given: the logo, the one-time notice and analytics question
	// (each answered by a tap on its first button), the logo, the title, and a tap on its
	// "New Game".
	static readonly string[] default_script = {
		"30 print",
		"100 print",
		"200 touch 480 490",
		"203 release",
		"230 print",
		"260 touch 480 490",
		"263 release",
		"300 print",
		"420 print",
		"440 touch 300 440",
		"443 release",
		"460 print",
	};

	public static int Main(string[] args)
	{
		string[] script = args.Length > 0 ? File.ReadAllLines(args[0]) : default_script;

		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		new GameObject("Particle2").AddComponent<ParticleScript2>();
		new GameObject("TouchParticle").AddComponent<TouchParticle>();
		cam.AddComponent<GameMain>();

		foreach (string line in script) {
			string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length < 2 || w[0].StartsWith("#")) continue;
			int frame = int.Parse(w[0]);
			while (Time.frameCount < frame - 1) EngineHost.Step();
			switch (w[1]) {
			case "touch":	// touch x y: a finger down (or moved) at screen pixels, y from the top
				Touch t = new Touch();
				t.position = new Vector2(float.Parse(w[2]), Screen.height - float.Parse(w[3]));
				t.phase = touching ? TouchPhase.Moved : TouchPhase.Began;
				Input.SetTouches(t);
				touching = true;
				last_touch = t;
				EngineHost.Step();
				break;
			case "release":
				last_touch.phase = TouchPhase.Ended;
				Input.SetTouches(last_touch);
				touching = false;
				EngineHost.Step();
				Input.SetTouches();
				break;
			case "key":		// key NAME [N]: held for N frames, one by default (a KeyCode name)
				KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), w[2]);
				Input.SetKey(k, true);
				EngineHost.Run(w.Length > 3 ? int.Parse(w[3]) : 1);
				Input.SetKey(k, false);
				break;
			case "print":
				EngineHost.Step();
				gameSystem.GameLib app = Glb.Wk.game_system.gameLibWork;
				// On the field (phase 13) the screen text shows neither where the player stands nor his
				// gold, party (character numbers), items (number x count) and the members' HP and levels.
				string field = app.gamPha != 13 ? "" : string.Format(" map {0} place {1} cell {2},{3} gold {4} party {5} items {6} hp {7} lv {8}",
					app.scr_hensu[299], app.scr_hensu[300], app.gchr_x[app.plyIdx] / 60, app.gchr_y[app.plyIdx] / 60,
					(app.scr_hensu[308] & 0xffff) + app.scr_hensu[309] * 0x10000,
					string.Join(",", app.scr_hensu.Skip(269).Take(6).Where(c => c >= 0)),
					string.Join(",", Enumerable.Range(0, 379).Where(i => app.scr_flg[590 + i] != 0).Select(i => i + "x" + (app.scr_flg[590 + i] & 255))),
					string.Join(",", app.scr_hensu.Skip(269).Take(6).Where(c => c >= 0).Select(c => (app.scr_hensu[394 + c * 2] & 0xffff) + app.scr_hensu[395 + c * 2] * 0x10000)),
					string.Join(",", app.scr_hensu.Skip(269).Take(6).Where(c => c >= 0).Select(c => app.scr_hensu[770 + c] + 1)));
				Console.WriteLine("frame " + Time.frameCount + "  gamPha " + app.gamPha + ":" + field);
				foreach (string l in screen_text()) Console.WriteLine("    " + l);
				break;
			}
		}
		return 0;
	}

	static bool touching;
	static Touch last_touch;

	// The glyphs in the layer meshes the game drew this frame, as lines from the top, read left
	// to right. A glyph is a quad whose material shows the font's texture; its cell in that
	// texture tells the character. Outline copies (a few pixels off) are read once.
	static List<string> screen_text()
	{
		List<string> lines = new List<string>();
		Font font = Resources.Load("font/ume-pgc5") as Font;
		if (font == null) return lines;
		List<Vector3> glyphs = new List<Vector3>();	// x, y, character
		for (int layer = 1; layer < 8; layer++) {
			GameObject obj = GameObject.Find("mesh " + layer);
			if (obj == null) continue;
			Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
			Material[] mtl = obj.GetComponent<MeshRenderer>().materials;
			for (int sub = 0; sub < mesh.subMeshCount && sub < mtl.Length; sub++) {
				if (mtl[sub].mainTexture != font.material.mainTexture) continue;
				int[] tri = mesh.GetTriangles(sub);
				for (int k = 0; k + 5 < tri.Length; k += 6) {
					int v = tri[k];
					Vector2 uv = new Vector2((mesh.uv[v].x + mesh.uv[v + 2].x) / 2, (mesh.uv[v].y + mesh.uv[v + 2].y) / 2);
					char c = font.CharacterAt(uv);
					Vector3 p = mesh.vertices[v];
					// A glyph clipped away to nothing, or off the screen, is not seen.
					if (mesh.vertices[v + 1].x <= p.x || p.x < 0f || p.x >= Screen.width) continue;
					if (c == '\0' || glyphs.Exists(g => g.z == c && Math.Abs(g.x - p.x) <= 3f && Math.Abs(g.y - p.y) <= 3f)) continue;
					glyphs.Add(new Vector3(p.x, p.y, c));
				}
			}
		}
		glyphs.Sort((a, b) => Math.Abs(a.y - b.y) > 3f ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x));
		float last_x = 0f, last_y = float.MinValue;
		foreach (Vector3 g in glyphs) {
			if (Math.Abs(g.y - last_y) > 3f) {
				lines.Add("");
				last_y = g.y;
			} else if (g.x - last_x > 40f) {
				lines[lines.Count - 1] += "   ";
			}
			lines[lines.Count - 1] += (char)g.z;
			last_x = g.x;
		}
		return lines;
	}
}
