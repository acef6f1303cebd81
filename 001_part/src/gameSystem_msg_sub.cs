public partial class gameSystem
{
	int[] bup_base_ptn_tbl = { 785, 818, 851, 885, 918 };	// first pattern of each character's portrait, as menu_stat_draw's
	int efe_hen_bmp_st = 0;				// first image and cut number of the loaded effect data
	int efe_hen_cut_st = 0;
	sbyte[] efe_data_buf = null;		// effect data read by readb_efe_data
	int[] efe_data_ofs = new int[0];	// start of each effect in efe_data_buf

	/// <summary>
	/// "\G" in a message: the digits after it pick the screen (scr_hensu[277]) that msg_game_ctrl
	/// sets up, since [276] is 2. The message waits (5) until [276] is back to 1.
	/// </summary>
	void msg_game_set(gameSystem.GameLib app)
	{
		int num = 0;
		while ((app.scr_data[app.scr_msg_idx + 1] & 255) >= 48 && (app.scr_data[app.scr_msg_idx + 1] & 255) <= 57) {
			app.scr_msg_idx++;
			num = num * 10 + (app.scr_data[app.scr_msg_idx] & 255) - 48;
		}
		app.scr_msg_idx++;
		app.scr_hensu[277] = (short)num;
		app.scr_hensu[276] = 2;
	}

	/// <summary>
	/// Clears the window for the next page and resets the once-per-page guards of the % codes, as the
	/// choice answer does. Then it carries out what the page's codes recorded: a %J / %R jump, else a
	/// %j jump to its chosen target, searched for from where the text stopped (on another map: a
	/// warp there); then a %t warp. With no jump a page break reads on and an ended message lets
	/// the script go on. mode 1 is a key press (a read page or a skip), 0 the game's own advance.
	/// </summary>
	void next_msg_set(gameSystem.GameLib app, int mode)
	{
		int start = app.scr_msg_idx != -1 ? app.scr_msg_idx : app.scr_msg_idx_mem;
		int j = app.msg_if_jyoken;
		scr_msg_clr(app);
		app.scr_bgm_req_flg = app.scr_snd_req_flg = 0;
		app.mes_medal_flg = app.mes_gold_flg = app.mes_vib_flg = app.mes_kakin_point_flg = 0;
		app.mes_fuki_bit = app.tefe_set_flg = app.top_msg_set_flg = app.item_clr_flg = app.item_set_flg = 0;
		app.mes_befe_bit = app.mes_hen_bit = app.mes_flg_bit = 0;
		if (app.msg_jmp_flg != 0) {
			msg_jmp_go(app, start, app.msg_jmp_map, app.msg_jmp_lavel, app.msg_jmp_x, app.msg_jmp_y, app.msg_jmp_muki);
		} else if (j != -1) {
			msg_jmp_go(app, start, app.msg_if_jmp_map[j], app.msg_if_jmp_lavel[j], app.msg_if_jmp_x[j], app.msg_if_jmp_y[j], app.msg_if_jmp_muki[j]);
		}
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		mes_worp_chk(app);
	}

	/// <summary>
	/// A jump of next_msg_set: on this map the text goes on at message \label found after start, and
	/// a given tile x, y and facing also place the player; another map is a warp there (to x, y when
	/// given), which %t's warp code carries out, and the message ends.
	/// </summary>
	void msg_jmp_go(gameSystem.GameLib app, int start, int map, int label, int x, int y, int muki)
	{
		if (map != app.scr_hensu[299]) {
			app.scr_msg_idx = -1;
			app.worpMap = map << 2;
			app.worpPosX = x < 0 ? -1 : x * 60;
			app.worpPosY = y * 60;
			app.worpMuki = (sbyte)muki;
			app.worpFlg = 2;
			app.mes_worp_flg = 1;
			return;
		}
		app.scr_msg_idx = start == -1 ? -1 : chk_scr_msg(app, start, label);
		if (x >= 0) {
			chara_worp(app, (short)(x * 60), (short)(y * 60), (sbyte)muki);
		}
	}

	void bup_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.bupNum.Length; i++) {
			app.bupNum[i] = 0;
			app.bupOldNum[i] = -1;
		}
		app.bup_active_num = -1;
		app.cptDrw |= 0x201;
	}

	/// <summary>
	/// Puts bust-up chr in slot 0..2; slot 3 sets all of them. Bust-up n (1 to 5) is character
	/// n - 1's portrait, the one the status screen shows: file set1 n - 1 into image 5 + slot, its
	/// cells at that character's patterns. 0 empties the slot. The window is redrawn.
	/// </summary>
	void bup_set(gameSystem.GameLib app, int chr, int slot)
	{
		short[][] ptn = { BupPattern00, BupPattern01, BupPattern02, BupPattern03, BupPattern04 };
		for (int i = 0; i < app.bupNum.Length; i++) {
			if (slot == 3 || slot == i) {
				app.bupNum[i] = (short)chr;
				app.bupOldNum[i] = (sbyte)chr;
				image_delete(app, 5 + i);
				if (chr > 0 && chr <= ptn.Length) {
					image_ptn_set_name_png(app, "set1", 5 + i, ptn[chr - 1], bup_base_ptn_tbl[chr - 1], chr - 1, KEY_ALL_WORK_IDX);
				}
			}
		}
		app.cptDrw |= 0x201;
	}

	/// <summary>
	/// Opens shop shop_no: scr_hensu[301] holds it while select_shop_item runs each frame.
	/// </summary>
	void shop_menu_make(gameSystem.GameLib app, int shop_no, int mode)
	{
		app.scr_hensu[301] = (short)shop_no;
		app.shop_sel_flg = (sbyte)mode;
		app.selItm = 0;
		app.itemIdx = app.itemIdxSta = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.cptDrw |= 0x201;
	}

	/// <summary>
	/// One frame of the open shop. Back closes it, ends a shop opened by a message (276 to 1)
	/// and a paused one (303 to 0).
	/// </summary>
	void select_shop_item(gameSystem.GameLib app, int shop_no)
	{
		if (shop_no == 0) return;
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub(app, KEY_DIR_10, 1);
			app.scr_hensu[301] = 0;
			app.scr_hensu[303] = 0;
			if (app.scr_hensu[276] == 3 && app.scr_hensu[277] == 1) {
				app.scr_hensu[276] = 1;
			}
			app.sftKeyChg = app.sftKeyChg2 = 0;
			app.map_rewrite_flg = 1;
			app.joyTrg = 0;
		}
	}

	/// <summary>
	/// Draws the screens requested in bak_draw (cptDrw, with the open menu's mnuFlg bits). 1 asks
	/// for the map, 4 the battle's item (phase 8) or skill list, 0x200 the bust-ups, 8 the message
	/// window and text, 0x400 the speaker's name, 32 the menu, 16 its open page (the menu stack's
	/// draw step), 0x4000000 the paid shop, and 65536, 131072, 262144 and 0x20000000 the name entry,
	/// jewel synthesis, arena and quest screens that messages open (\G); those draw over the
	/// message. Every screen is drawn again each frame, so all of bak_draw is done.
	/// </summary>
	int cock_wrt(gameSystem.GameLib app, int bak_draw)
	{
		if ((bak_draw & 1) != 0) {
			app.map_rewrite_flg = 1;
		}
		if ((bak_draw & 4) != 0) {
			if (app.btl_pha == 8) {
				menu_item_draw(app);
			} else {
				menu_skill_draw(app);
			}
		}
		if ((bak_draw & 0x200) != 0) {
			for (int i = 0; i < app.bupNum.Length; i++) {
				int chr = app.bupNum[i] - 1;
				if (chr >= 0 && chr < 5 && shared_data.all_img[5 + i] != -1) {
					msg_bup_draw(app, -128 + i * 320, 172, chr, bup_base_ptn_tbl[chr], app.face_type, app.mouth_type, app.tere_type);
				}
			}
		}
		if ((bak_draw & 8) != 0) {
			// A chest's message is drawn at mid-screen, its text from y 226.
			msg_window_draw(app, -screen_ofx, app.scr_tbox_msg_flg != 0 ? 218 : 465, 0);
			scr_msg_draw(app);
		}
		if ((bak_draw & 0x400) != 0) {
			scr_name_draw(app);
		}
		if ((bak_draw & 32) != 0) {
			menu_main_draw(app, 0, bak_draw);
		}
		// The shop opened from the menu covers it; a save menu opened from the shop is drawn over it.
		if ((bak_draw & 0x4000000) != 0) {
			kakin_menu_draw(app, bak_draw);
		}
		if ((bak_draw & 16) != 0) {
			menu_exec(app, 1);
		}
		if ((bak_draw & 65536) != 0) {
			name_input_draw(app);
		}
		if ((bak_draw & 131072) != 0) {
			jewel_gousei_draw(app);
		}
		if ((bak_draw & 262144) != 0) {
			tougijyou_draw(app);
		}
		if ((bak_draw & 0x20000000) != 0) {
			mission_draw(app, 1);
		}
		return bak_draw;
	}

	/// <summary>
	/// Frees the portraits (the status screen's, image 4, and the message bust-ups) and clears the
	/// bust-up slots.
	/// </summary>
	void ctl_img_free(gameSystem.GameLib app)
	{
		image_delete(app, 4);
		bup_set(app, 0, 3);
		bup_init(app);
	}

	void efe_hen_init(int bmp_st, int cut_st)
	{
		efe_hen_bmp_st = bmp_st;
		efe_hen_cut_st = cut_st;
	}

	void efe_buff_reset()
	{
		for (int i = 0; i < 100; i++) {
			efe_init(i);
		}
		next_control_free = 0;
	}

	/// <summary>
	/// Effect data at ofs: a little-endian count, then that many 4-byte starts relative to ofs.
	/// </summary>
	void readb_efe_data(sbyte[] buf, int ofs, int mode)
	{
		int cnt = (buf[ofs] & 0xff) | (buf[ofs + 1] & 0xff) << 8;
		efe_data_buf = buf;
		efe_data_ofs = new int[cnt];
		for (int i = 0; i < cnt; i++) {
			int p = ofs + 2 + i * 4;
			efe_data_ofs[i] = ofs + ((buf[p] & 0xff) | (buf[p + 1] & 0xff) << 8 | (buf[p + 2] & 0xff) << 16 | (buf[p + 3] & 0xff) << 24);
		}
	}
}
