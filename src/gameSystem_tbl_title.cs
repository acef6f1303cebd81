using System;

public partial class gameSystem
{
	// Notice page shown once before the title: heading, then the body lines.
	private static string[] shokai_msg_str = new string[] {
		"ごあんない",
		"ようこそ。",
		"次の画面でいくつかの設定をおたずねします。",
		"画面をタップして進んでください。",
	};

	// Title clouds: y in pixels, and x speed in 1/65535 pixel steps per frame.
	private static int[] title_bg_y_tbl = new int[] { 40, 100, 160, 220 };
	private static int[] title_bg_spd_tbl = new int[] { 32768, 49152, 65535 };

	// "New" mark of the title screen (pattern 445).
	private static short[] title_new_ptn = cell_ptn_tbl(1, 64, 32, 1);

	// Blink of the destination mark: alpha taken off, ten steps.
	private int[] mark_alpha_tbl = new int[] { 0, 10, 20, 30, 40, 50, 40, 30, 20, 10 };
}
