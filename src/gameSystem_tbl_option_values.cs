using System;

public partial class gameSystem
{
	// Option names, by option data number (opt_dat_idx).
	private static string[] opt_idx_str = new string[] {
		"BGM音量",
		"SE音量",
		"音量リセット",
		"キー表示",
		"設定",
		"メッセージ速度",
		"戦闘演出",
		"スキル並び",
		"振動",
		"画面表示",
		"オート戦闘",
		"設定リセット",
		"タッチエフェクト",
		"難易度",
		"オプション 14",
		"オプション 15",
	};

	// Value texts of each option, by the value stored in its sys_save slot.
	private static string[][] opt_dat_str = new string[][] {
		new string[] { "" },
		new string[] { "" },
		new string[] { "実行" },
		new string[] { "OFF", "タイプ1", "タイプ2" },
		new string[] { "開く" },
		new string[] { "ふつう", "はやい", "一瞬" },
		new string[] { "OFF", "ON" },
		new string[] { "ふつう", "逆順" },
		new string[] { "OFF", "ON" },
		new string[] { "ふつう", "ワイド", "縮小" },
		new string[] { "OFF", "ON" },
		new string[] { "実行" },
		new string[] { "OFF", "ON" },
		new string[] { "EASY", "NORMAL", "HARD", "HELL" },
		new string[] { "OFF", "ON" },
		new string[] { "OFF", "ON" },
	};

	// sys_save slot of each option, -1 for options that only run something.
	private static sbyte[] systemSaveTable = new sbyte[] { 2, 26, -1, 29, -1, 6, 22, 45, 3, 28, 41, -1, KEY_DIR_SC_UP, 25, -1, -1 };
}
