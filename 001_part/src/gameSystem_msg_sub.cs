public partial class gameSystem
{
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
	/// Clears the window for the next page. mode 1 (skip) also forgets where the text stopped.
	/// </summary>
	void next_msg_set(gameSystem.GameLib app, int mode)
	{
		scr_msg_clr(app);
		if (mode != 0) {
			app.scr_msg_idx_mem = -1;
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
	/// Puts bust-up chr in slot 0..2; slot 3 sets all of them. The window is redrawn.
	/// </summary>
	void bup_set(gameSystem.GameLib app, int chr, int slot)
	{
		for (int i = 0; i < app.bupNum.Length; i++) {
			if (slot == 3 || slot == i) {
				app.bupNum[i] = (short)chr;
				app.bupOldNum[i] = (sbyte)chr;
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
	/// Redraws the field cockpit parts requested in bak_draw and returns the bits handled:
	/// 1 the map, 0x200 the bust-up window, and the battle's (btl_cock_wrt).
	/// </summary>
	int cock_wrt(gameSystem.GameLib app, int bak_draw)
	{
		int chg = btl_cock_wrt(app, bak_draw);
		if ((bak_draw & 1) != 0) {
			app.map_rewrite_flg = 1;
			chg |= 1;
		}
		if ((bak_draw & 0x200) != 0) {
			for (int i = 0; i < app.bupNum.Length; i++) {
				app.bupOldNum[i] = (sbyte)app.bupNum[i];
			}
			chg |= 0x200;
		}
		return chg;
	}

	/// <summary>
	/// Frees the message bust-up image (slot 4) and clears the bust-up slots.
	/// </summary>
	void ctl_img_free(gameSystem.GameLib app)
	{
		image_delete(app, 4);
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
