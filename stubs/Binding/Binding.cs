using System;
using System.IO;

// Stand-in for the phone plugin: the native Binding of the phone build, which can't be had here.
// It does what a desktop can: a data folder for saves and downloads, the model name and version
// from settings, whether a network is up. News, web pages, contact and analytics are only written
// to the console log and sent nowhere; the billing answers unpaid; the tamper check does not pass;
// there is no controller.
// Settings (environment variables):
//   GAME_DATA_PATH   the data folder (default: the user's local application data folder + "Game")
//   GAME_MODEL_NAME  the model name (default "desktop")
//   GAME_VERSION     the version shown on the title (default "1.0")
public static class Binding {
	public static string sdcard_path;	// downloads (storage_mode 1), set by exe_plugin_init
	public static string mem_path;		// saves and downloads, set by exe_plugin_init

	// Points the last point dialog bought. Nothing sells points here, so nothing sets it.
	private static int point_add;

	// Finds the data folder and makes it if missing. The game adds file names straight to the path,
	// so it ends with a separator.
	public static void exe_plugin_init() {
		string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		if (string.IsNullOrEmpty(path)) {
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
		}
		Directory.CreateDirectory(path);
		path = Path.TrimEndingDirectorySeparator(path) + Path.DirectorySeparatorChar;
		sdcard_path = path;
		mem_path = path;
	}

	// The plugin sessions hold nothing on a desktop.
	public static void exe_plugin_end() {
	}

	public static void priritec_plugin_init() {
	}

	public static void priritec_plugin_reset() {
	}

	public static void priritec_plugin_end() {
	}

	public static string model_name_get() {
		return setting_get("GAME_MODEL_NAME", "desktop");
	}

	public static string ver_str_get() {
		return setting_get("GAME_VERSION", "1.0");
	}

	// Whether a network is up here; no outside address is called.
	public static bool netWorkCheck() {
		return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
	}

	// Opens no page; answers -1, as a closed dialog.
	public static int jump_web_page2(string url, string err_url) {
		Console.WriteLine("Binding: web page " + url + " (else " + err_url + ") not opened");
		return -1;
	}

	public static void otoiawase_req(string app_id) {
		Console.WriteLine("Binding: contact form for " + app_id + " not opened");
	}

	public static void news_req(int x, int y) {
		Console.WriteLine("Binding: news view at " + x + ", " + y + " not opened");
	}

	public static void news_release() {
		Console.WriteLine("Binding: news view released");
	}

	public static void analytics_create() {
		Console.WriteLine("Binding: analytics on (sent nowhere)");
	}

	public static void analytics_destroy() {
		Console.WriteLine("Binding: analytics off");
	}

	public static void analytics_send(string category, string action, string label, long value) {
		Console.WriteLine("Binding: analytics " + category + " / " + action + " / " + label + " / " + value + " (not sent)");
	}

	// Paid points: there is no billing here, so nothing is bought.
	public static void priritec_point_buy() {
		Console.WriteLine("Binding: point purchase asked; no billing here");
	}

	public static void priritec_point_chk() {
		Console.WriteLine("Binding: point check asked; no billing here");
	}

	// -1: the dialog is closed.
	public static int priritec_point_dialog() {
		return -1;
	}

	public static int user_priritec_point_add_get() {
		return point_add;
	}

	// Tamper check guarding paid content: the stand-in does not pass it (nonzero, as a tampered
	// device).
	public static int crack_chk() {
		return 1;
	}

	// No controller: 0 for none connected and no key.
	public static int xplay_chk() {
		return 0;
	}

	public static int xplay_key_chk() {
		return 0;
	}

	private static string setting_get(string name, string def) {
		string val = Environment.GetEnvironmentVariable(name);
		if (string.IsNullOrEmpty(val)) {
			return def;
		}
		return val;
	}
}
