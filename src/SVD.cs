// Indexes into app.sys_save (the 256 saved system settings) that the code names.
public static class SVD {
	// The cursor highlight: the byte menu_save_draw and the option list test (31, KEY_DIR_19) before
	// drawing the chosen answer in yellow, as draw_end_dialog does with this name.
	public const int s_metu_set = 31;
	// Usage data on or off: the answer of the consent page (0 first option, 1 second), which is
	// kept in sys_save[KEY_DIR_SHARP] and read nowhere else.
	public const int analytics = gameSystem.KEY_DIR_SHARP;
	// Settings only reported by analytics_check_point, in bytes no other code uses (200 to 243 are
	// cleared by the option reset, 101 on are the controller options).
	public const int helpcap = 244;
	public const int kitchen = 245;
	public const int sc_ud = 246;
	public const int sc_du = 247;
}
