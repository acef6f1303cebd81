using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The README's start for the tests: the example program (examples/Title) builds the scene and runs
// a script, with GAME_DATA_PATH naming a fresh data folder that goes when the test ends.
sealed class GameRun : IDisposable {
	public readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public GameRun() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Data);
	}

	// Runs the script lines (none: the example's default script) from a fresh scene; gives what
	// the printed frames showed, split at "frame ".
	public string[] Run(params string[] script) {
		EngineHost.Reset();
		string file = Data + ".script";
		File.WriteAllLines(file, script);
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			Program.Main(script.Length == 0 ? new string[0] : new[] { file });
		} finally {
			Console.SetOut(console);
			File.Delete(file);
		}
		return output.ToString().Split("frame ");
	}

	// The lines of the example script examples/Title/name up to frame last.
	public static string[] Example(string name, int last = int.MaxValue) {
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "examples/Title", name))) dir = Path.GetDirectoryName(dir);
		return File.ReadAllLines(Path.Combine(dir, "examples/Title", name))
			.Where(l => l.Length > 0 && char.IsDigit(l[0]) && int.Parse(l.Split(' ')[0]) <= last).ToArray();
	}

	public static gameSystem Game { get { return Glb.Wk.game_system; } }

	// A member of the game that has no public path.
	public static object Call(string method, params object[] args) {
		MethodInfo m = typeof(gameSystem).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Single(x => x.Name == method && x.GetParameters().Length == args.Length);
		return m.Invoke(Game, args);
	}

	public static object Get(object obj, string field) {
		return obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(obj);
	}

	// A key held for frames frames, then wait frames with it up.
	public static void Key(KeyCode k, int frames = 1, int wait = 10) {
		Input.SetKey(k, true);
		EngineHost.Run(frames);
		Input.SetKey(k, false);
		EngineHost.Run(wait);
	}

	// A finger down at screen pixels (y from the top) for three frames, then lifted.
	public static void Tap(float x, float y) {
		Touch t = new Touch();
		t.position = new Vector2(x, Screen.height - y);
		t.phase = TouchPhase.Began;
		Input.SetTouches(t);
		EngineHost.Step();
		t.phase = TouchPhase.Moved;
		Input.SetTouches(t);
		EngineHost.Run(2);
		t.phase = TouchPhase.Ended;
		Input.SetTouches(t);
		EngineHost.Step();
		Input.SetTouches();
	}

	public void Dispose() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}
}
