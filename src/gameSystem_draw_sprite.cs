/*
 * Draws the tile map layers, the one or two scrolling views, single sprite patterns and digit
 * strings. The map drawers turn the scroll position into a range of visible cells and step the
 * pixel position one cell at a time. They queue tiles between tex_req_start and tex_req_end, with
 * the texture offset set to 0.5 during the pass and back to 0 after. v2_ctrl_draw draws views from
 * index scr_hensu[290] down to 0, wrapping each one in gctrl_v2_scr_push and gctrl_v2_scr_pop.
 * Pattern drawers read four all_ptn entries per pattern (source x, y, width, height) and use
 * img_type_tbl to choose the sprite path (1) or the 3D texture path (2); trans_mode selects the
 * rotation and flip.
 */
using UnityEngine;

/// <summary>
/// 描画処理（ダウン）
/// </summary>
public partial class gameSystem {
	/// <summary>
	/// マップの書き込み描画
	/// </summary>
	private void map_write(GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy)	// ボード(セル)描画処理
	{
		int x;
		int y;
		int y_ofs;
		int png_idx;
		int[] ti = new int[3];
		int draw_map_color;
		int[] col_table = { 236, 240, 114, 92 };

		// A zero map width means there is nothing to draw, so the method returns before any
		// texture or sprite request is opened.
		if (app.map_size_x == 0)
		{
			return;
		}
		// Cells whose value is 255 are drawn with draw_map_color: -1 on ordinary maps, and on
		// world maps an entry of col_table picked by map_png_tbl, so that table value must be 1 to
		// 4.
		draw_map_color = -1;
		if (world_map_chk(app.scr_hensu[299]) > 0)
		{
			draw_map_color = col_table[map_png_tbl[app.scr_hensu[299]][0] - 1];
		}

		// One extra column and row are drawn unless the view already touches the right or bottom
		// map edge, because sub-cell scrolling exposes part of a further cell. Example: map width
		// 40, put size 15, sx 10 < 25 gives 16 columns.
		if (sx < app.map_size_x - app.scr_put_size_x)
		{
			sizex++;
		}
		if (sy < app.map_size_y - app.scr_put_size_y)
		{
			sizey++;
		}

		int ex = sx + sizex;
		int ey = sy + sizey;

		// The start position moves back by the sub-cell scroll remainder. Example: scr_x 70 with
		// 32-pixel cells gives a remainder of 6, so the first column starts 6 pixels left of the
		// view offset.
		x = (app.scr_ofs_x - (app.scr_x % app.map_cel_size)) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		y = (app.scr_ofs_y - (app.scr_y % app.map_cel_size)) + app.map_write_ofy;
		y_ofs = y;
		__setColor(app, 0);
		// Animation phases from the frame counter. The sea phase cycles 0..3, moving on every 16
		// ticks; for example sysTim 48 gives 3.
		int swa_sea_ofs = (app.sysTim >> 4) & 3;
		int swa_land_ofs = ((app.sysTim >> 3) & 2) >> 1;
		int swa_world_ofs = (((app.sysTim / 3) & 1));

		png_idx = map_png_tbl[app.scr_hensu[299]][0];
		// The texture number is stored with bit 15 cleared and passed to spr_req_font_set with bit
		// 15 set.
		shared_data.map_write_texture = (shared_data.all_img[KEY_DIR_30] & 32767);
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		set_tex_pofs(0.5f);
		tex_req_start(shared_data.map_write_texture);
		// Tiles are queued only when the write buffer opens; drawAtPointMapBuff_Write_id_end
		// closes it inside the same branch.
		if (drawAtPointMapBuff_Write_id_init())
		{
			for (int cX = sx; cX < ex; cX++)
			{
				// The loop runs column by column, so y returns to the top edge for each new
				// column.
				y = y_ofs;
				for (int cY = sy; cY < ey; cY++)
				{
					// Only the low byte of a cell is a tile number; 255 marks a cell painted with
					// draw_map_color.
					int data = (app.map_data[cX][cY] & 0xFF);
					int p1;
					int p4;
					if (data < 255)
					{
						if (world_map_chk(app.scr_hensu[299]) == 0)
						{
							// On non-world maps, tiles from KEY_DIR_25 to KEY_DIR_SHARP are
							// shifted by the current sea phase through map_sea_ofs_tbl[0], which
							// animates them.
							if ((data >= KEY_DIR_25) && (data <= KEY_DIR_SHARP))
							{
								id_drawImageNum(app, (data+ map_sea_ofs_tbl[0][swa_sea_ofs]), x + ofx, y + ofy);
							}
							else
							{
								id_drawImageNum(app, data, x + ofx, y + ofy);
							}
						}
						else
						{
							if (ti[0] != -1)
							{
								p1 = 0;
								p4 = 0;
								if (p4 == 0)
								{
									id_drawImageNum(app, data, x + ofx, y + ofy);
								}
							}
							else
							{
								id_drawImageNum(app, data, x + ofx, y + ofy);
							}
						}
					}
					else
					{
						id_drawImageNum(app, draw_map_color, x + ofx, y + ofy);
					}
					y += app.map_cel_size;
				}
				x += app.map_cel_size;
			}
			drawAtPointMapBuff_Write_id_end();
		}

		// The request block is closed and the offset reset even when the buffer failed to open,
		// which keeps start and end paired.
		tex_req_end();
		set_tex_pofs(0f);

		// Queued sprite requests 0..spr_req_cnt are sorted first, then transferred.
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 0);

	}
	// 拡張レイヤーマップ上書き
	private void map_write_ex(GameLib app) // ボード(セル)描画処理
	{
		int y;
		// bx and by are the top-left visible cell, found from the pixel scroll.
		int bx = app.scr_x / app.map_cel_size;
		int by = app.scr_y / app.map_cel_size;
		int sx = app.scr_put_size_x;
		int sy = app.scr_put_size_y;
		int pos;
		int yureX;
		int yureY;

		int ex;
		int ey;

		// 画面シェイク
		yureX = 0;
		yureY = 0;
		// trap用画面揺れは、efe_draw_flg == 7
		if (app.efe_draw_flg == 7 && 1 < app.efe_draw_time)
		{
			pos = (app.efe_draw_st_time - app.efe_draw_time) % 6;
			yureX = shake_pos_tbl[pos][0];
			yureY = shake_pos_tbl[pos][1];
		}
		else if (shared_data.back_shake != 0)
		{
			pos = (int)app.sysTim % 6;
			yureX = shake_pos_tbl[pos][0];
			yureY = shake_pos_tbl[pos][1];

		}

		if (app.map_size_x == 0)
		{
			return;
		}

		// Extra column and row, with the same edge rule as map_write.
		if (bx < (app.map_size_x - app.scr_put_size_x))
		{
			sx++;
		}
		if (by < (app.map_size_y - app.scr_put_size_y))
		{
			sy++;
		}

		ex = bx + sx;
		ey = by + sy;

		int pofs_x = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		int dofs_x = (app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy );

		y = dofs_x;

		int maptileNum_32x32 = 5670;
		int parts_offset32x32 = app.all_ptn[maptileNum_32x32] & 0x0000FFFF;
		int parts_offset32x32_2 = app.all_ptn[maptileNum_32x32 + 1] & 0x0000FFFF;

		int tablenum;

		shared_data.map_write_texture = shared_data.all_img[KEY_DIR_17] & 32767;
		spr_req_font_set(shared_data.map_write_texture | 0x8000);
		set_tex_pofs(0.5f);
		tex_req_start(shared_data.map_write_texture);

		for (int cX = bx; cX < ex; cX++)
		{
			y = dofs_x;

			int scrX = parts_offset32x32;
			if (pofs_x - app.scr_ofs_x + parts_offset32x32 > app.scr_put_dot_size_x)
			{
				scrX = app.scr_put_dot_size_x - (pofs_x - app.scr_ofs_x);
			}


			for (int cY = by; cY < ey; cY++)
			{
				int ti;
				// A low byte of 0xFF marks an empty cell in the extension layer. Otherwise the low
				// 6 bits pick one of 64 patterns starting at 1417; for example 0x45 gives 5, so
				// pattern 1422 with all_ptn base 5688.
				if ((app.map_ex_data[cX][cY] & 0xFF) != 0xFF)
				{
					ti = (1417 + (app.map_ex_data[cX][cY] & 0x3F));
					tablenum = ti * 4;
					// A tile is drawn only when its pattern's image index is below 60. The shake
					// offset is added to every tile.
					if (app.all_idx[ti] < 60)
					{
						drawAtPointMapBuff_Write(shared_data.map_write_texture, pofs_x + yureX, y + yureY, app.all_ptn[tablenum] & 0x0000FFFF,
							app.all_ptn[tablenum + 1] & 0x0000FFFF,
							app.all_ptn[tablenum + 2] & 0x0000FFFF,
							app.all_ptn[tablenum + 3] & 0x0000FFFF, 1);
					}
				}
				y += app.map_cel_size;
			}
			pofs_x += app.map_cel_size;
		}
		tex_req_end();
		set_tex_pofs(0f);
	}
	/// <summary>
	/// Draws every active view. For each view it loads the view's scroll state, narrows the width
	/// when map_stop_err_flg is set, and draws map layer 0, then the characters, then map layer 1,
	/// then the speech balloons. It restores the width and saves the state back. The loop runs from
	/// the highest index down, so view 0 is drawn last.
	/// </summary>
	private void v2_ctrl_draw(gameSystem.GameLib app) {
		int i;
		int org_x;
		int org_width;


		for (i = app.scr_hensu[290]; i >= 0; i--) {
			app.v2_scr_idx = i;
			app.v2_scr_chr = app.scr_hensu[291 + i];
			gctrl_v2_scr_push(app, i);

			// ノライサス
			org_width = app.map_put_size_x;
			// The narrowed width stays in effect only for this view's draw; org_width is used
			// further down to restore it.
			if (app.map_stop_err_flg != 0) {
				app.map_put_size_x = app.map_stop_err_sizex;
				app.scr_put_size_x = app.map_stop_err_sizex;
				app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
			}

			// マップ再描画フラグが立っていたら、
			org_x = app.scr_x;
			// When a rewrite is flagged, scr_tobi_flg 0 calls gctrl_scroll_map with the view
			// character's position. scr_tobi_flg 2 skips that call once and clears the flag.
			if (app.map_rewrite_flg != 0) {
				if (app.scr_tobi_flg == 0) {
					gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, screen_width, screen_height, 0);
				}
				else if (app.scr_tobi_flg == 2) {
					app.scr_tobi_flg = 0;
				}
			}

			// Layer 0 is drawn before char_disp and layer 1 after it, so the characters sit
			// between the two map layers.
			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 0);

			// キャラ前面描画処理
			char_disp(app);

			gctrl_scr_map_write(app, app.v2_scr_ofs_x[i], app.v2_scr_ofs_y[i], 1);

			//吹き出し
			fukidasi_draw(app);

			// マップ停止部分描画処理
			if ((world_map_chk(app.scr_hensu[299]) > 0) && (app.scr_stop_cnt > 0)) {
				__setColor(app, 0);
				int psX;
				int psY;
				if ((app.scr_x + app.scr_put_dot_size_x) >= app.scr_max_x) {
					psX = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
					psY = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy;
					_fillRect(psX, psY, 960 - psX, 640);
				}
				if (app.scr_x <= app.scr_min_x) {
					psX = app.scr_ofs_x - (app.scr_x % app.map_cel_size) + app.map_write_ofx + app.map_stop_err_ofx;
					psY = app.scr_ofs_y - (app.scr_y % app.map_cel_size) + app.map_write_ofy;
					if (psX > 0) {
						_fillRect(0, psY, psX, 640);
					}
				}
			}

			if (app.map_stop_err_flg == 1) {
				__setColor(app, 0);
			}
			else if (app.map_stop_err_flg == 2) {
				__setColor(app, 0);
			}

			// ノライサス
			if (app.map_stop_err_flg != 0) {
				app.map_put_size_x = (short)org_width;
				app.scr_put_size_x = org_width;
				app.scr_put_dot_size_x = org_width * app.map_cel_size;
			}

			gctrl_v2_scr_pop(app, i);

		}
		// ２画面目間に線を引く
		if (app.scr_hensu[290] != 0) {
			__setColor(app, 16777215);
			_fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
	}
	/// <summary>
	/// Keeps only the low bit, so the stored highest view index is 0 or 1; for example 3 becomes 1.
	/// </summary>
	private void v2_scr_cnt_set(gameSystem.GameLib app, int cnt) {
		app.scr_hensu[290] = (short)((cnt & 0x01));
	}
	/// <summary>
	/// Copies view idx's saved scroll, bound, size and mini-map fields into the active scr_* fields
	/// that the map drawers read. v2_scr_pop copies the same fields back, so anything changed in
	/// between is kept for that view.
	/// </summary>
	private void v2_scr_push(gameSystem.GameLib app, int idx) {
		app.scr_x = app.v2_scr_x[idx];
		app.scr_y = app.v2_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = app.v2_scr_ofs_y[idx];
		app.mini_scr_x = app.v2_mini_scr_x[idx];
		app.mini_scr_y = app.v2_mini_scr_y[idx];
		app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
		app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
		app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
		app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
	}
	private void v2_scr_pop(gameSystem.GameLib app, int idx) {
		app.v2_scr_x[idx] = app.scr_x;
		app.v2_scr_y[idx] = app.scr_y;
		app.v2_scr_min_x[idx] = app.scr_min_x;
		app.v2_scr_min_y[idx] = app.scr_min_y;
		app.v2_scr_max_x[idx] = app.scr_max_x;
		app.v2_scr_max_y[idx] = app.scr_max_y;
		app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
		app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
		app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
		app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
		app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
		app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
		app.v2_mini_scr_x[idx] = app.mini_scr_x;
		app.v2_mini_scr_y[idx] = app.mini_scr_y;
		app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
	}
	/// <summary>
	/// The stop fields are global rather than per view and are cleared first. When any bound is set
	/// and the horizontal span is narrower than the full map width, flag 2 is set (1 if min_x is
	/// nonzero). The width becomes ceil(screen_width / 60) cells, and half the leftover becomes the
	/// offset. Example: 16 cells of 60 pixels and a span of 600 give an offset of 180.
	/// </summary>
	private void v2_scr_stop_set(gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
		app.map_stop_err_flg = 0;
		app.map_stop_err_ofx = 0;
		if (((min_x != 0) || (max_x != 0)) || ((min_y != 0) || (max_y != 0))) {
			if ((max_x - min_x) < (app.map_put_size_x * app.map_cel_size)) {
				app.map_stop_err_flg = 2;
				app.map_stop_err_sizex = (short)(((screen_width + 60) - 1) / 60);
				app.map_stop_err_ofx = (short)(((app.map_put_size_x * app.map_cel_size) - (max_x - min_x)) / 2);
				if (min_x != 0) {
					app.map_stop_err_flg = 1;
				}
			}
		}
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}
	/// <summary>
	/// Binds character chr to view idx through scr_hensu[291 + idx] and starts that view's scroll
	/// at the character's position. Pixel sizes are the cell counts times map_cel_size; the
	/// mini-map sizes come from mini_map_put_size.
	/// </summary>
	private void v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y) {
		app.scr_hensu[291 + idx] = (short)chr;
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
		app.v2_scr_put_size_x[idx] = put_x;
		app.v2_scr_put_size_y[idx] = put_y;
		app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
		app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
		app.v2_scr_ofs_x[idx] = ofs_x;
		app.v2_scr_ofs_y[idx] = ofs_y;
		app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
		app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
		app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
		app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
		app.v2_mini_scr_put_dot_size_x[idx] = app.mini_map_put_size_x * app.map_cel_size;
		app.v2_mini_scr_put_dot_size_y[idx] = app.mini_map_put_size_y * app.map_cel_size;
	}
	/// <summary>
	/// Returns the first view whose area overlaps the character's box, or -1 if none does. Each
	/// view's area is widened by one cell on the left and top. Example: a view at x 100 also
	/// catches a character at x 50 that is 20 wide with 32-pixel cells, because 70 &gt; 68.
	/// </summary>
	private int v2_chr_view_idx_area_get(gameSystem.GameLib app, int chr) {
		int i;
		int sx;
		int sy;
		int size_x;
		int size_y;

		sx = app.gchr_x[chr];
		sy = app.gchr_y[chr];
		size_x = app.gchr_atr_size_x[chr];
		size_y = app.gchr_atr_size_y[chr];

		for (i = 0; i <= app.scr_hensu[290]; i++) {
			if ((((sx + size_x) > (app.v2_scr_x[i] - app.map_cel_size)) && (sx < (app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i]))) && (((sy + size_y) > (app.v2_scr_y[i] - app.map_cel_size)) && (sy < (app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i])))) {
				return i;
			}
		}

		return -1;
	}
	private void char_view_change(gameSystem.GameLib app, int num) {
		gctrl_char_view_change(app, num);
	}
	/// <summary>
	/// Returns 0 for view 0's character and 1 only when the second view is active and bound to chr;
	/// otherwise -1. View 0 is checked first, so a character bound to both views gives 0.
	/// </summary>
	private int v2_chr_view_chk(gameSystem.GameLib app, int chr) {
		if (app.scr_hensu[291] == chr) {
			return 0;
		}
		if ((app.scr_hensu[290] == 1) && (app.scr_hensu[292] == chr)) {
			return 1;
		}

		return -1;
	}
	private void image_ptn_set(gameSystem.GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
	}
	private void image_ptn_set_name(gameSystem.GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		// The file name is the name plus a zero-padded three-digit number, such as name_007.
		// cut_cen_data_flg selects the final argument 1 or 0. Type 1 then routes the image to the
		// sprite path.
		string fileName = string.Format("{0}_{1:D3}", name, num);

		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file(app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else {
			java_image_ptn_set_file(app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}
	private void image_ptn_set_name_pngE(gameSystem.GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		string buff;
		// Non-Japanese builds load the same name with an "e" prefix.
		if (japan) {
			buff = name;
		}
		else {
			buff = "e" + name;
		}
		image_ptn_set_name_png(app, buff, imgIdx, ptnTbl, ptnIdx, num, pal);
	}
	private void image_ptn_set_name_png(gameSystem.GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
		string fileName = string.Format("{0}_{1:D3}", name, num);

		if (app.cut_cen_data_flg) {
			java_image_ptn_set_file_png(app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 1);
		}
		else {
			java_image_ptn_set_file_png(app, fileName, imgIdx, ptnTbl, ptnIdx, pal, 0);
		}
		app.img_type_tbl[imgIdx] = 1;
	}
	private int image_set(gameSystem.GameLib app, sbyte[] buf, int imgIdx, int size) {
		int ret;
		ret = java_image_set(buf, imgIdx, size);
		// The sprite type is marked only when loading did not return -1.
		if (ret != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return ret;
	}
	private int image_set_png(gameSystem.GameLib app, string name, int imgIdx) {
		java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
		// Success is read from all_img, which holds -1 when nothing was loaded; that value is also
		// what the method returns.
		if (shared_data.all_img[imgIdx] != -1) {
			app.img_type_tbl[imgIdx] = 1;
		}
		return shared_data.all_img[imgIdx];
	}
	private void image_delete(gameSystem.GameLib app, int imgIdx) {
		Iimage_free(imgIdx);
		// Type 0 makes the type-checking pattern drawers skip this image.
		app.img_type_tbl[imgIdx] = 0;
	}
	private int get_image_size(gameSystem.GameLib app, int imgIdx, int get_size_flg) {
		int size = 0;
		// 0 asks for the width; any other value asks for the height.
		if (get_size_flg == 0) {
			size = Iget_image_width(shared_data.all_img[imgIdx]);

		}
		else {

			size = Iget_image_height(shared_data.all_img[imgIdx]);
		}
		return size;
	}
	private int chk_use_image(gameSystem.GameLib app, int imgIdx) {
		int ret = 0;
		if (shared_data.all_img[imgIdx] != -1) {
			ret = 1;
		}
		return ret;
	}

	private int tex_image_set(gameSystem.GameLib app, sbyte[] buff, int texIdx, int size) {
		return 0;
	}
	private void draw_ptn_sub_old(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom) {
		int ptn_offw;
		int ofs_x, ofs_y, ofs_w, ofs_h;

		if (shared_data.all_img[img] != -1) {
			ptn_offw = ptn * 4;
			ofs_x = app.all_ptn[ptn_offw + 0];
			ofs_y = app.all_ptn[ptn_offw + 1];
			ofs_w = app.all_ptn[ptn_offw + 2];
			ofs_h = app.all_ptn[ptn_offw + 3];

			SprReq(shared_data.all_img[img], x, y, ofs_x, ofs_y, ofs_w, ofs_h, 0, 0, zoom, zoom, 0, -1, 0);
		}
	}
	private void draw_ptn(gameSystem.GameLib app, int ptn, int x, int y) {
		draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
	}
	/// <summary>
	/// Type 1 images are drawn as sprites and type 2 through drawTex3D_img; any other type draws
	/// nothing. trans_mode 1, 2 and 3 rotate by 90, 180 and 270 degrees, 4 flips only, and 5, 6 and
	/// 7 flip and rotate. The flip flag is cleared right after the request so it does not affect
	/// later draws.
	/// </summary>
	private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg) {
		int ptn_offw;
		int rot = 0;
		int blend = 0;
		int alpha = 100;

		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			ptn_offw = ptn * 4;
			switch (app.trans_mode) {
			case 5:
				shared_data.sprite_hanten_flg = 1;
				rot = 90; // 回転
				break;
			case 1:
				rot = 90; // 回転
				break;
			case 6:
				shared_data.sprite_hanten_flg = 1;
				rot = 180; // 回転
				break;
			case 2:
				rot = 180; // 回転
				break;
			case 7:
				shared_data.sprite_hanten_flg = 1;
				rot = 270; // 回転
				break;
			case 3:
				rot = 270; // 回転
				break;
			case 4:
				shared_data.sprite_hanten_flg = 1;
				break; // 左右反転
			}

			// alpha_flg 2 and 4 set blend bits 12 and 13; 1 and 5 change only the alpha value; any
			// other value draws opaque.
			if (alpha_flg == 2) {
				// 半透明にする
				blend = 1 << 12;
			}
			else if (alpha_flg == 1) {
				// 半透明にする（広範囲回避率）
				alpha = KEY_DIR_ANA_ALL;
			}
			else if (alpha_flg == 4) {
				// スペシャル
				blend = 1 << 13;
			}
			else if (alpha_flg == 5) {
				// 半透明にする
				alpha = app.draw_req_alpha;
			}

			SprReqSub(shared_data.all_img[app.all_idx[ptn]], x, y,
				app.all_ptn[ptn_offw + 0],
				app.all_ptn[ptn_offw + 1],
				app.all_ptn[ptn_offw + 2],
				app.all_ptn[ptn_offw + 3],
				0, 0,	// 上位下位値
				scalex, scaley, rot, -1,
				blend, alpha, 100);
			shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			// The texture path receives alpha_flg itself and a scale of 100, so scalex and scaley
			// are not used here.
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
		}
	}

	private void draw_ptn_clip(gameSystem.GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht) {
		int ptn_offw;

		ptn_offw = ptn * 4;

		// The clip rectangle is cut to the pattern's rectangle. Example: x 100, width 50, cx 90,
		// cwh 40 gives cx 100 and cwh 30.
		if (cx < x) {
			cwh -= x - cx;
			cx = x;
		}
		if (cy < y) {
			cht -= y - cy;
			cy = y;
		}
		if (cx + cwh > x + (app.all_ptn[ptn_offw + 2] & 0xFFFF)) {
			cwh -= (cx + cwh) - (x + (app.all_ptn[ptn_offw + 2] & 0xFFFF));
		}
		if (cy + cht > y + (app.all_ptn[ptn_offw + 3] & 0xFFFF)) {
			cht -= (cy + cht) - (y + (app.all_ptn[ptn_offw + 3] & 0xFFFF));
		}

		if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
		}
		else {
			IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[ptn_offw + 0], app.all_ptn[ptn_offw + 1], cwh, cht);
		}
	}
	private void draw_ptn_center(gameSystem.GameLib app, int ptn, int x, int y) {
		int ptn_offw = 0;

		ptn_offw = ptn * 4;

		// Shifts left by half the pattern width; for example width 64 at x 200 starts at 168.
		x -= (app.all_ptn[ptn_offw + 2] & 0x0000FFFF) / 2;
		draw_ptn(app, ptn, x, y);
	}
	private void draw_ptn_trans(gameSystem.GameLib app, int ptn, int x, int y, int flg, int alpha) {
		int ptn_offw;

		if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
			ptn_offw = ptn * 4;
			IdrawImageNumCut(app.all_idx[ptn], x, y, app.all_ptn[ptn_offw + 0], app.all_ptn[ptn_offw + 1], app.all_ptn[ptn_offw + 2], app.all_ptn[ptn_offw + 3]);
		}
		else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
			// Single-bit flags 1 to 64 become trans_modes 1 to 7, and any other value gives 0.
			// trans_mode is reset after the draw. The sprite branch ignores both flg and alpha.
			switch (flg) {
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
			app.trans_mode = 0;
		}
	}
	private void draw_chr_delete(gameSystem.GameLib app, int ptn, int x, int y, int img, int scale, int y2, int c_sizY) {
		int ofs_w;
		int ofs_off;
		int ptn_offw = ptn * 4;

		ofs_w = app.all_ptn[ptn_offw + 3] & 0xFFFF;

		// キャラの地面より下がったら
		app.draw_chr_line = y2 + c_sizY;
		app.draw_chr_line -= (c_sizY / 5) * (5 - app.btldeathTime);

		if (app.btldeathTime <= 0) {
			app.draw_chr_line = 0;
		}

		// The source height is cropped at the cut line; nothing is drawn once no rows remain.
		if ((y + ofs_w) > app.draw_chr_line) {
			ofs_w -= (y + ofs_w) - app.draw_chr_line;
			if (ofs_w <= 0) {
				return;
			}
		}

		if (img < 0) {
			img = app.all_idx[ptn];
		}
		// The scale is held in draw_tex_scale during the request and restored to 100 afterwards.
		// cut_cancel_flg is set but not cleared here.
		app.draw_tex_scale = scale;

		app.cut_cancel_flg = 1;

		ofs_off = 0;
		switch (app.trans_mode) {
		case 5:
			shared_data.sprite_hanten_flg = 1;
			ofs_off = 90;
			break;
		case 1: ofs_off = 90; break;
		case 6:
			shared_data.sprite_hanten_flg = 1;
			ofs_off = 180;
			break;
		case 2: ofs_off = 180; break;
		case 7:
			shared_data.sprite_hanten_flg = 1;
			ofs_off = 270;
			break;
		case 3: ofs_off = 270; break;
		case 4:
			shared_data.sprite_hanten_flg = 1;
			break; // 左右反転
		}

		// The cropped height is doubled and then capped at the full pattern height.
		ofs_w *= 2;
		if (ofs_w > app.all_ptn[ptn_offw + 3]) {
			ofs_w = app.all_ptn[ptn_offw + 3];
		}

		// モンスター描画
		set_tex_pofs(0.3f);
		SprReqSub(shared_data.all_img[img], x, y, //   DESTINATION X,Y
				app.all_ptn[ptn_offw + 0],//    SOURCE RECT ORIGIN X,Y
				app.all_ptn[ptn_offw + 1],
				app.all_ptn[ptn_offw + 2],
				ofs_w,//                                SOURCE RECT W,H
				0, 0, // 上位下位値
				app.draw_tex_scale, app.draw_tex_scale,  // 拡大縮小% (0-100:縮小 100:原寸 101-:拡大)
				ofs_off, //                                回転角度
				-1,
				0,
				100, 100);
		set_tex_pofs(0f);
		shared_data.sprite_hanten_flg = 0;
		app.draw_tex_scale = 100;
	}
	private void draw_kage_delete(gameSystem.GameLib app, int x, int y, int c_sizY, int idx) {
	}
	private void draw_parts_delete(gameSystem.GameLib app, int ptn, int x, int y, int y2, int c_sizY) {
		int ptn_offw= ptn * 4;

		int ofs_w = app.all_ptn[ptn_offw + 3] & 0xFFFF;
		int tmp_w = app.all_ptn[ptn_offw + 2] & 0xFFFF;
		int tmp_h = app.all_ptn[ptn_offw + 3] & 0xFFFF;
		int tmp_swap;
		int tmpX;
		int tmpY;

		// Modes 1, 3, 5 and 7 turn the pattern by 90 or 270 degrees, so the width entry serves as
		// the visible height.
		if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
			ofs_w = app.all_ptn[ptn_offw + 2] & 0xFFFF;
		}

		// キャラの地面より下がったら
		app.draw_chr_line = y2 + c_sizY;
		app.draw_chr_line -= (c_sizY / 5) * (5 - app.btldeathTime);

		if (app.btldeathTime <= 0) {
			app.draw_chr_line = 0;
		}

		if ((y + ofs_w) > app.draw_chr_line) {
			ofs_w -= (y + ofs_w) - app.draw_chr_line;
			if (ofs_w <= 0) {
				return;
			}
		}
		tmpX = x;
		tmpY = y;
		// Negative positions shrink tmp_w and tmp_h, but the request still uses the unclamped tmpX
		// and tmpY.
		if (x < 0) {
			tmp_w += (x);
			x = 0;
		}
		if (y < 0) {
			tmp_h += y;
			y = 0;
		}

		if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7) {
			tmp_swap = tmp_w;
			tmp_w = tmp_h;
			tmp_h = tmp_swap;
		}


		int angle = 0;
		switch (app.trans_mode) {
		case 5:
			shared_data.sprite_hanten_flg = 1;
			angle = 90;
			break;
		case 1: angle = 90; break;
		case 6:
			shared_data.sprite_hanten_flg = 1;
			angle = 180;
			break;
		case 2: angle = 180; break;
		case 7:
			shared_data.sprite_hanten_flg = 1;
			angle = 270;
			break;
		case 3: angle = 270; break;
		case 4:
			shared_data.sprite_hanten_flg = 1;
			break; // 左右反転
		}
		SprReqSub(shared_data.all_img[app.all_idx[ptn]], tmpX, tmpY,
			app.all_ptn[(ptn_offw + 0)],
			app.all_ptn[(ptn_offw + 1)],
			tmp_w,
			ofs_w,
			0, 0,	// 上位下位値
			100, 100,
			angle, -1,
			0,
			100, 100);
		shared_data.sprite_hanten_flg = 0;
		// The queued request is flushed right after it is made.
		i3d_flush(app);
	}
	private void draw_ptn_img(gameSystem.GameLib app, int ptn, int x, int y, int img) {
		// Draws with an explicit image index instead of the pattern's own all_idx entry.
		if (app.img_type_tbl[img] == 1) {
			int ptn_offw = ptn * 4;
			IdrawImageNumCut(img, x, y, app.all_ptn[ptn_offw + 0], app.all_ptn[ptn_offw + 1], app.all_ptn[ptn_offw + 2], app.all_ptn[ptn_offw + 3]);
		}
		else if (app.img_type_tbl[img] == 2) {
			drawTex3D_img(app, img, ptn, x, y, 0, 0, 100);
		}
	}
	private void draw_ptn_img_scale(gameSystem.GameLib app, int ptn, int x, int y, int img, int scale, int flg) {
		int ptn_offw;
		int rot;
		int blend = 0;

		if (app.img_type_tbl[img] == 1) {
			ptn_offw = ptn * 4;

			rot = 0;
			switch (app.trans_mode) {
			case 5:
				shared_data.sprite_hanten_flg = 1;
				rot = 90; // 回転
				break;
			case 1:
				rot = 90; // 回転
				break;
			case 6:
				shared_data.sprite_hanten_flg = 1;
				rot = 180; // 回転
				break;
			case 2:
				rot = 180; // 回転
				break;
			case 7:
				shared_data.sprite_hanten_flg = 1;
				rot = 270; // 回転
				break;
			case 3:
				rot = 270; // 回転
				break;
			case 4:
				shared_data.sprite_hanten_flg = 1;
				break; // 左右反転
			}

			// Only flg 2 and 4 set blend bits on the sprite path; the texture path receives flg
			// unchanged.
			if (flg == 2) {
				// 半透明にする
				blend = 1 << 12;
			}
			else if (flg == 4) {
				// スペシャル
				blend = 1 << 13;
			}

			SprReqSub(shared_data.all_img[img], x, y,
				app.all_ptn[(ptn_offw + 0)],
				app.all_ptn[(ptn_offw + 1)],
				app.all_ptn[(ptn_offw + 2)],
				app.all_ptn[(ptn_offw + 3)],
				0, 0,	// 上位下位値
				scale, scale, rot, -1,
				blend,
				100, 100);
			shared_data.sprite_hanten_flg = 0;
		}
		else if (app.img_type_tbl[img] == 2) {
			drawTex3D_img(app, img, ptn, x, y, 0, flg, scale);
		}
	}

	private void draw_kazu(gameSystem.GameLib app, long data, int zketa, int psX, int psY) {
		draw_kazu_img(app, data, zketa, psX, psY, 0, 0);
	}
	/// <summary>
	/// Digits are drawn right to left from psX, and at least one is always drawn. zketa is a
	/// minimum digit count padded with zeros; for example 7 with zketa 3 draws 007. The pattern for
	/// a digit is numAddW[col] plus the digit. With w_size 0, posTbl supplies the scale and step;
	/// otherwise scalex, scaley and w_size do.
	/// </summary>
	private void draw_kazu_img_sub(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int scalex, int scaley, int col, int img_no, int w_size) {
		int wk_data;
		int minus_img_flg = 0;
		int[] numAddW = { 131, 146, 161, 176, 191, 206 };// 数値画像のオフセット(n:b:k:m:j:z)
		int[,] posTbl = {	// n   dst_pos
						{ 50, 11 },	// 0:NEW
						{ 40, 11 }, 	// 1:実景
						{ 81, 19 }, 	// ノーマルカード(HPAPカードの幅は20)
						{ 100, 22 }	// ホログラムカード(HPAPカードの幅は20
						};
		// The minus sign is a separate pattern, drawn left of the last digit and only when this
		// index is not negative.
		int sl_col = 144 + col * KEY_DIR_3;

		if (data < 0) {
			minus_img_flg = 1;
			data *= -1;
		}
		do {
			wk_data = (int)(data % 10);
			data /= 10;
			if (w_size == 0) {
				draw_ptn_sub(app, numAddW[col] + wk_data, psX, psY, posTbl[img_no, 0], posTbl[img_no, 0], 0);
				psX -= posTbl[img_no, 1];
			}
			else {
				draw_ptn_sub(app, numAddW[col] + wk_data, psX, psY, scalex, scaley, 0);
				psX -= w_size;
			}

			if (zketa != 0) {
				zketa--;
			}
		} while ((data != 0) || (zketa != 0));

		if ((minus_img_flg != 0) && (sl_col >= 0)) {
			draw_ptn_sub(app, sl_col, psX, psY, posTbl[img_no, 0], posTbl[img_no, 0], 0);// "-"マーク
		}
	}
	private void draw_kazu_img(gameSystem.GameLib app, long data, int zketa, int psX, int psY, int col, int img_no) {
		draw_kazu_img_sub(app, data, zketa, psX, psY, 100, 100, col, img_no, 0);
	}
	private void draw_btl_kazu_img(gameSystem.GameLib app, int data, int zketa, int psX, int psY, int col, int img_no, int ofs_size) {
		int wk_data;
		int[] numAddW = { 131, 146, 161, 176, 191 };// 数値画像のオフセット(n:b:k:m:j)
		int[,] posTbl = { { 100, 30 }, 	// 0:カード難易度戦闘画面
						  { 80, 20 }	// 0:カード難易度戦闘画面
						};

		// The start moves right to roughly center the number. Example: three digits, img_no 0,
		// ofs_size 0 gives +30 - 15 = +15. It is then clamped to 10 pixels inside the screen. Each
		// digit steps left by the base step times (1 + ofs_size), and no minus sign is drawn.
		psX += ((posTbl[img_no, 1] * (kazu_keta_get(app, data) - 1)) >> 1) - (posTbl[img_no, 1] >> 1) - ((ofs_size * posTbl[img_no, 1]) / 2) + ((ofs_size * posTbl[img_no, 1] / 2) * (kazu_keta_get(app, data) - 1));
		if (psX >= screen_width - 10) {
			psX = screen_width - 10;
		}

		do {
			wk_data = data % 10;
			data /= 10;
			draw_ptn_sub(app, numAddW[col] + wk_data, psX, psY, posTbl[img_no, 0] + ofs_size, posTbl[img_no, 0] + ofs_size, 0);
			psX -= posTbl[img_no, 1] + (ofs_size * posTbl[img_no, 1]);
			if (zketa != 0) {
				zketa--;
			}
		} while ((data != 0) || (zketa != 0));

	}
	private void draw_kazu_str(gameSystem.GameLib app, int data, int zketa, int psX, int psY) {
		int wk_data;
		int minus_img_flg = 0;
		int kurai_size;

		if (data < 0) {
			minus_img_flg = 1;
			data *= -1;
		}

		// Every digit advances by the width of "1", so this assumes digits of equal width.
		kurai_size = get_str_width("1");
		do {
			wk_data = data % 10;
			data /= 10;
			_drawString("" + wk_data, psX, psY);
			psX -= kurai_size;
			if (zketa != 0) {
				zketa--;
			}
		} while ((data != 0) || (zketa != 0));

		if (minus_img_flg != 0) {
			_drawString("-", psX, psY);	// "-"マーク
		}
	}
}
