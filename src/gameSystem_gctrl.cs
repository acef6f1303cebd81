public partial class gameSystem
{
	void gctrl_map_png_set(gameSystem.GameLib app, int map_num, int map_pal)
	{
		map_png_set(app, map_num, map_pal);
	}

	/// <summary>
	/// Main map, file type 0: width and height as in map_ex_ptn_tbl_get, then two bytes per cell
	/// (low byte first), row by row. The low 12 bits are the cell code, its low byte the tile;
	/// the top 4 bits are the height that gctrl_map_height_get reads.
	/// </summary>
	void gctrl_map_ptn_tbl_get(gameSystem.GameLib app, int map_num, int pla_num)
	{
		int i, j, ret = 0, p = 0, rp = 4;
		int sx = 0, sy = 0;
		for ( ; ret == 0 && p < KEY_DIR_ANA_ALL ; ) {
			ret = map_data_read(app, 0, map_idx_get(app, map_num, pla_num), app.any_buff);
			if (ret > 0) {
				sx = (app.any_buff[0] & 0xff) + (app.any_buff[1] & 0xff) * SYS_KEY_BUTTON_ON;
				sy = (app.any_buff[2] & 0xff) + (app.any_buff[3] & 0xff) * SYS_KEY_BUTTON_ON;
			}
			else {
				p++;
			}
		}
		app.map_size_x = (short)sx;
		app.map_size_y = (short)sy;
		for (j = 0; j < sy; j++) {
			for (i = 0; i < sx; i++) {
				app.map_data_put[i][j] = (app.any_buff[rp] & 0xff) | (app.any_buff[rp + 1] & 0xff) << 8;
				app.map_data[i][j] = app.map_data_put[i][j] & 0x0fff;
				rp += 2;
			}
		}
		app.map_rewrite_flg = 1;
		map_atr_get(app, map_num);
	}

	/// <summary>
	/// The hit code limits of the map, from the file map_atr_file_table[map][0] names: 1801
	/// little-endian 16-bit values, atrWlkStiStart, then atrWlk, atrWlkCnt and chgWlk, 600 each.
	/// </summary>
	void map_atr_get(gameSystem.GameLib app, int map_num)
	{
		if (file_read(map_atr_file_table[map_num][0], app.any_buff, 0, 3602) < 3602) return;
		app.atrWlkStiStart = (short)((app.any_buff[0] & 0xff) | app.any_buff[1] << 8);
		for (int i = 0; i < 600; i++) {
			app.atrWlk[i] = (short)((app.any_buff[2 + i * 2] & 0xff) | app.any_buff[3 + i * 2] << 8);
			app.atrWlkCnt[i] = (short)((app.any_buff[1202 + i * 2] & 0xff) | app.any_buff[1203 + i * 2] << 8);
			app.chgWlk[i] = (short)((app.any_buff[2402 + i * 2] & 0xff) | app.any_buff[2403 + i * 2] << 8);
		}
	}

	/// <summary>
	/// Cell heights: the top 4 bits of each file type 0 cell (type 4 is the enemy table that
	/// map_emy_tbl_get reads).
	/// </summary>
	void gctrl_map_height_get(gameSystem.GameLib app, int map_num, int pla_num)
	{
		int i, j, rp = 5;
		int ret = map_data_read(app, 0, map_idx_get(app, map_num, pla_num), app.any_buff);
		for (j = 0; j < app.map_size_y; j++) {
			for (i = 0; i < app.map_size_x; i++) {
				app.map_dat_height[i][j] = (sbyte)((ret > 4) ? ((app.any_buff[rp] & 0xff) >> 4) : 0);
				rp += 2;
			}
		}
	}

	void gctrl_map_stop_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		map_stop_get(app, map_no, pla_no);
	}

	void gctrl_map_stop_set(gameSystem.GameLib app, int x, int y)
	{
		map_stop_set(app, (short)x, (short)y);
	}

	void gctrl_map_worp_get(gameSystem.GameLib app, int map_no, int pla_no)
	{
		map_worp_get(app, map_no, pla_no);
	}

	void gctrl_scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos)
	{
		scroll_base_pos_get(app, xpos, ypos);
	}

	/// <summary>
	/// Scrolls the view drawn at ofs_x,ofs_y (size put_w x put_h) to follow xpos,ypos. mode 1, or a
	/// call while the next_sroll_init count is left (one used per call), jumps to the centred
	/// position; otherwise scroll_map's dead zone applies.
	/// </summary>
	void gctrl_scroll_map(gameSystem.GameLib app, int xpos, int ypos, int ofs_x, int ofs_y, int put_w, int put_h, int mode)
	{
		app.scr_ofs_x = ofs_x;
		app.scr_ofs_y = ofs_y;
		if (mode != 0 || app.next_sroll_init != 0) {
			app.scr_x = scroll_base_x_get(app, xpos - put_w / 2 + app.scr_put_dot_size_x / 2, 0);
			app.scr_y = scroll_base_y_get(app, ypos - put_h / 2 + app.scr_put_dot_size_y / 2, 0);
			if (app.next_sroll_init > 0) app.next_sroll_init--;
			app.map_rewrite_flg = 1;
		}
		else {
			scroll_map(app, xpos, ypos);
		}
		app.scr_now_x = app.scr_x;
		app.scr_now_y = app.scr_y;
	}

	/// <summary>
	/// Layer 0 is the tile map, 1 the overlay drawn over characters, 999 both at once.
	/// </summary>
	void gctrl_scr_map_write(gameSystem.GameLib app, int ofs_x, int ofs_y, int layer)
	{
		app.scr_ofs_x = ofs_x;
		app.scr_ofs_y = ofs_y;
		if (layer == 0 || layer == 999) {
			scr_map_write(app);
		}
		if (layer == 1 || layer == 999) {
			map_write_ex(app);
		}
	}

	int gchr_think(gameSystem.GameLib app, int num, int flg)
	{
		return gctrl_gchr_think(app, num, flg);
	}

	int gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
	{
		return gctrl_gchr_move(app, num, code, movesize, flg, speed, chrSiz);
	}

	/// <summary>
	/// Hit value of the cell size dots from x,y towards muki, with bit 8192 where a character
	/// stands. The tested point is left in hitX, hitY.
	/// </summary>
	int hit_chk(gameSystem.GameLib app, short x, short y, sbyte muki, int size)
	{
		app.hitX = muki_pos_get(app, 0, x, muki, size);
		app.hitY = muki_pos_get(app, 1, y, muki, size);
		int mx = app.hitX / 60;
		int my = app.hitY / 60;
		if (app.hitX < 0 || app.hitY < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			return app.atrWlk[1];
		}
		return map_data_get(app, mx, my) | (app.map_data[mx][my] & 8192);
	}

	/// <summary>
	/// Tile number (low byte) of the cell, 255 outside the map.
	/// </summary>
	int hit_chk2(gameSystem.GameLib app, short x, short y, sbyte muki, int size)
	{
		int px = muki_pos_get(app, 0, x, muki, size);
		int py = muki_pos_get(app, 1, y, muki, size);
		int mx = px / 60;
		int my = py / 60;
		if (px < 0 || py < 0 || mx >= app.map_size_x || my >= app.map_size_y) {
			return 255;
		}
		return app.map_data[mx][my] & 0xff;
	}

	/// <summary>
	/// Marks (on) or frees the cells under a character box. map_atr_cnt counts the characters per
	/// cell; bit 8192 goes once the count is back to 0.
	/// </summary>
	void set_hit_atr(gameSystem.GameLib app, int x, int y, int size_x, int size_y, bool on)
	{
		int sx = x / 60, sy = y / 60;
		int ex = (x + size_x - 1) / 60, ey = (y + size_y - 1) / 60;
		for (int i = sx; i <= ex; i++) {
			for (int j = sy; j <= ey; j++) {
				if (i < 0 || j < 0 || i >= app.map_size_x || j >= app.map_size_y) continue;
				if (on) {
					app.map_data[i][j] |= 8192;
					if (app.map_atr_cnt[i][j] < 127) app.map_atr_cnt[i][j]++;
				}
				else {
					if (app.map_atr_cnt[i][j] > 0) app.map_atr_cnt[i][j]--;
					if (app.map_atr_cnt[i][j] == 0) app.map_data[i][j] &= ~8192;
				}
			}
		}
	}

	/// <summary>
	/// One script frame, or the shop the script paused on.
	/// </summary>
	void scr_go(gameSystem.GameLib app, int mode)
	{
		if (app.scr_go_pause_mode != 0) {
			scr_go_pause_ctrl(app);
			return;
		}
		scr_go_sub(app, mode);
	}
}
