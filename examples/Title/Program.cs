// Does Unity's part for the game and no more: builds the scene's objects, runs the stand-in
// engine's frame loop, feeds the touches and keys of a script, and prints at the frames asked for
// the game phase and the text the game handed to the font in that frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

static class Program
{
	// Used when no script file is given: the logo, the title, a tap on the title's start.
	static readonly string[] default_script = {
		"120 print",
		"400 print",
		"401 touch 480 420",
		"404 release",
		"460 print",
	};

	static int Main(string[] args)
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
			while (Time.frameCount < frame - 1) step();
			switch (w[1]) {
			case "touch":	// touch x y: a finger down (or moved) at screen pixels, y from the top
				Touch t = new Touch();
				t.position = new Vector2(float.Parse(w[2]), Screen.height - float.Parse(w[3]));
				t.phase = touching ? TouchPhase.Moved : TouchPhase.Began;
				Input.SetTouches(t);
				touching = true;
				last_touch = t;
				step();
				break;
			case "release":
				last_touch.phase = TouchPhase.Ended;
				Input.SetTouches(last_touch);
				touching = false;
				step();
				Input.SetTouches();
				break;
			case "key":		// key NAME: pressed for one frame (a KeyCode name)
				KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), w[2]);
				Input.SetKey(k, true);
				step();
				Input.SetKey(k, false);
				break;
			case "print":
				step();
				Console.WriteLine("frame " + Time.frameCount + "  gamPha " + Glb.Wk.game_system.gameLibWork.gamPha + "  text: " + string.Concat(text));
				break;
			}
		}
		return 0;
	}

	static bool touching;
	static Touch last_touch;
	static List<string> text = new List<string>();

	// One frame; keeps what the game handed to the font during it.
	static void step()
	{
		Font font = Resources.Load("font/ume-pgc5") as Font;
		if (font != null) font.handed.Clear();
		EngineHost.Step();
		text = font != null ? new List<string>(font.handed) : new List<string>();
	}
}
