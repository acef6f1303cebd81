/*
 * Provides per-frame helpers for the field display and menus: mini-map markers and frames, the
 * floor-name banner, home-map tracking, animated map tile lookup, vehicle button state, a stack of
 * menu delegate triples, bust portraits, the title-menu backdrop and the save menu state machine.
 * Most methods read and write fields on the GameLib passed in, so call order within a frame
 * matters. mini_map_obj_pos_set sets the marker that mini_map_pos_draw shows, map_floor_num_get
 * must precede map_floor_num_sp_get and map_floor_num_draw, and ship_btn_ctrl feeds
 * select_btn_typ_get. The save menu moves app.sys_menu_pha through 25 (slot choice), 26 (confirm)
 * and 27/28 (result).
 */
using System;

public partial class gameSystem
{
	/// <summary>
	/// Places the object marker on the mini-map from a cell position (mx, my). The marker is hidden
	/// unless the vehicle flag is set, the position is not (0,0) and mapNum appears in the -1
	/// terminated table.
	/// </summary>
	private void mini_map_obj_pos_set(GameLib app, int mapNum, int mx, int my)
	{
		// Cleared first so a map with no table row leaves no stale marker on screen.
		app.mini_map_obj_act = 0;
		if (mx != 0 || my != 0) {
			if (app.scr_flg[37] != 0) {
				for (int i = 0; mini_map_png_data_tbl[i][0] != -1; i++) {
					if (mini_map_png_data_tbl[i][0] == mapNum) {
						int sizeIdx = mini_map_png_data_tbl[i][1];
						// Column 1 selects the image size. Columns 2 and 3 give the image's
						// top-left offset.
						int pngSize = (int)mini_map_png_size_tbl[sizeIdx];
						int baseX = (int)mini_map_png_data_tbl[i][2];
						int baseY = (int)mini_map_png_data_tbl[i][3];
						int mapW = app.map_size_x * 60;
						int mapH = app.map_size_y * 60;
						// Scales cell position into image pixels, multiplying before dividing to
						// keep integer precision. For example, a 10-cell-wide map gives mapW 600,
						// so mx 5 with pngSize 120 gives 5*60*120/600 = 60.
						int ofsX = mx * 60 * pngSize / mapW;
						int ofsY = my * 60 * pngSize / mapH;
						app.mini_map_obj_px = (short)(baseX + ofsX);
						app.mini_map_obj_py = (short)(baseY + ofsY);
						app.mini_map_obj_act = 1;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the blinking player square at the player's pixel position scaled into the mini-map
	/// image, then draws the object marker at the same size if one is active.
	/// </summary>
	private void mini_map_pos_draw(GameLib app, int wx, int wy)
	{
		int texNo = this.shared_data.fill_tex_no;
		int mapW = app.map_size_x * 60;
		int mapH = app.map_size_y * 60;
		// Converts world pixels to mini-map pixels. For example, gchr_x 300 with image size 120 on
		// a 600-pixel-wide map gives 60.
		int w = app.gchr_x[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / mapW;
		int h = app.gchr_y[(int)app.v2_scr_chr] * (int)app.mini_map_png_siz / mapH;
		int x = wx + w + (int)app.mini_map_png_px;
		int y = wy + h + (int)app.mini_map_png_py;
		// Bit 2 of sysTim flips the colour every 4 ticks, which makes the square blink.
		if ((app.sysTim >> 2 & 1) != 0) {
			// fill_tex_no is set to -1 for an untextured fill and restored after the rectangle is
			// drawn, so later fills keep their texture.
			this.shared_data.fill_tex_no = -1;
			this.__setColor(app, 16718311);
		}
		else {
			this.__setColor(app, 0);
			this.shared_data.fill_tex_no = -1;
		}
		// One map cell in mini-map pixels. Squares under 8 pixels are grown to 8 and moved back by
		// half the growth so they stay centred. For example, size 2 gives shift 3 and size 8.
		int size = 60 * (int)app.mini_map_png_siz / mapW;
		if (size < 8) {
			int shift = (8 - size) / 2;
			x -= shift;
			y -= shift;
			size = 8;
		}
		this._fillRect(x, y, size, size);
		this.__setColor(app, 0);
		this.shared_data.fill_tex_no = texNo;
		if (app.mini_map_obj_act != 0) {
			x = wx + (int)app.mini_map_obj_px;
			y = wy + (int)app.mini_map_obj_py;
			this.mini_map_obj_pos_draw(app, x, y, size);
		}
	}

	/// <summary>
	/// Draws three nested squares. Each step shrinks the square by step on every side, and the
	/// colour row cycles every 4 ticks.
	/// </summary>
	private void mini_map_obj_pos_draw(GameLib app, int wx, int wy, int ww)
	{
		int[][] colors = new int[][]
		{
			new int[]
			{
				16711680,
				16777215,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16777215
			},
			new int[]
			{
				16777215,
				16711680,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16711680
			}
		};
		int phase = (app.sysTim >> 2) % 4;
		// A sixth of the outer width, at least 1. For example, ww 8 gives step 1 and squares of 8,
		// 6 and 4 pixels at offsets 0, 1 and 2.
		int step = ww / 3 / 2;
		if (step <= 0) {
			step = 1;
		}
		this.__setColor(app, colors[phase][0]);
		this._fillRect(wx, wy, ww, ww);
		for (int i = 0; i < 2; i++) {
			wx += step;
			wy += step;
			// Clamped to 1 so a tiny marker still draws a pixel instead of a non-positive
			// rectangle.
			ww -= step * 2;
			if (ww <= 0) {
				ww = 1;
			}
			this.__setColor(app, colors[phase][i + 1]);
			this._fillRect(wx, wy, ww, ww);
		}
	}

	/// <summary>
	/// Draws frames outward around the given rectangle. Each table row is a thickness and colour,
	/// and the list ends at -1. Each pass grows the rectangle first, so the second frame sits
	/// outside the first. For example, x 10 and w 100 become x 8, w 104, then x 6, w 108.
	/// </summary>
	private void mini_map_waku_draw(GameLib app, int x, int y, int w, int h)
	{
		int[][] frames = new int[][]
		{
			new int[]
			{
				2,
				8421504
			},
			new int[]
			{
				2,
				16777215
			},
			new int[]
			{
				-1
			}
		};
		for (int i = 0; frames[i][0] != -1; i++) {
			int thick = frames[i][0];
			x -= thick;
			y -= thick;
			w += thick * 2;
			h += thick * 2;
			this.__setColor(app, frames[i][1]);
			this._fillRect(x, y, w, thick);
			this._fillRect(x, y, thick, h);
			this._fillRect(x, y + h - thick, w, thick);
			this._fillRect(x + w - thick, y, thick, h);
		}
	}

	private void scr_go_pause_init(GameLib app)
	{
		this.scr_go_pause_req(app, 0);
	}

	/// <summary>
	/// Mode 2 only raises the kill flag and keeps the current mode, so the running shop step sees
	/// the flag on its next call. Any other mode replaces the mode and clears the flag.
	/// </summary>
	private void scr_go_pause_req(GameLib app, int mode)
	{
		if (mode == 2) {
			app.scr_go_pause_kill = 1;
		}
		else {
			app.scr_go_pause_mode = (short)mode;
			app.scr_go_pause_kill = 0;
		}
	}

	private void scr_go_pause_ctrl(GameLib app)
	{
		short scr_go_pause_mode = app.scr_go_pause_mode;
		if (scr_go_pause_mode == 1) {
			this.scr_go_pause_shop_exec(app);
		}
	}

	private void scr_go_pause_shop_exec(GameLib app)
	{
		// On a kill request this clears the shop selection, drops back to mode 0 and zeroes both
		// key-change flags.
		if (app.scr_go_pause_kill != 0) {
			app.scr_hensu[303] = 0;
			this.scr_go_pause_init(app);
			app.chg_key_flg = (app.chg_key_flgw = 0L);
		}
		else {
			app.sftKeyChg = 3;
			// Runs the shop for the item held in scr_hensu[303]. The pause ends once that value
			// returns to 0.
			this.select_shop_item(app, (int)app.scr_hensu[303]);
			if (app.scr_hensu[303] == 0) {
				this.scr_go_pause_init(app);
			}
		}
	}

	/// <summary>
	/// Decodes mapNum into a table row (bits 2 to 7) and a column (bits 0 to 1). Column 9 of the
	/// row holds the name index. For example, mapNum 22 gives row 5, column 2.
	/// </summary>
	private void map_floor_num_get(GameLib app, int mapNum)
	{
		int floorIdx = mapNum & 3;
		int row = mapNum >> 2 & 63;
		app.map_floor_num_flo = this.map_floor_num_tbl[row][floorIdx];
		app.map_floor_num_nam = this.map_floor_num_tbl[row][9];
		app.map_floor_num_typ = 0;
		app.map_floor_num_idx = 0;
		// Searches the -1 terminated special list. Type and index stay 0 when mapNum is absent.
		for (int i = 0; this.map_floor_num_sp_tbl[i][0] != -1; i++) {
			if ((int)this.map_floor_num_sp_tbl[i][0] == mapNum) {
				app.map_floor_num_typ = (short)this.map_floor_num_sp_tbl[i][1];
				app.map_floor_num_idx = (short)this.map_floor_num_sp_tbl[i][2];
				break;
			}
		}
	}

	/// <summary>
	/// Overrides floor and name for special maps from a data block whose rows end at a first column
	/// of 99. count stays 0 for type 0, so the range check rejects every index and nothing changes.
	/// </summary>
	private void map_floor_num_sp_get(GameLib app)
	{
		int map_floor_num_typ = app.map_floor_num_typ;
		int map_floor_num_idx = app.map_floor_num_idx;
		int idx = -1;
		int count = 0;
		if (map_floor_num_typ != 0 && map_floor_num_idx >= 0) {
			count = 0;
			while (this.map_floor_num_sp_data[map_floor_num_idx][count][0] != 99) {
				count++;
			}
		}
		// Type 1 indexes by scr_stop_idx. Type 2 indexes by the player's height in the direction
		// it faces, using the low 2 bits of gchr_muki.
		switch (map_floor_num_typ) {
		case 1:
			idx = (int)app.scr_stop_idx;
			break;
		case 2:
			idx = (int)app.gchr_height[(int)app.plyIdx][(int)app.gchr_muki[(int)app.plyIdx] & 3];
			break;
		}
		if (idx >= 0 && idx < count) {
			app.map_floor_num_flo = (short)this.map_floor_num_sp_data[map_floor_num_idx][idx][0];
			app.map_floor_num_nam = (short)this.map_floor_num_sp_data[map_floor_num_idx][idx][1];
		}
	}

	/// <summary>
	/// Draws the centred floor banner unless the floor is 0, the message wait is 3, the script is
	/// locked or scr_flg[15] is set.
	/// </summary>
	private void map_floor_num_draw(GameLib app)
	{
		int visible = 1;
		if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || this.Scr_lock_chk(app) || app.scr_flg[15] != 0) {
			visible = 0;
		}
		if (visible > 0) {
			int map_floor_num_flo = app.map_floor_num_flo;
			int map_floor_num_nam = app.map_floor_num_nam;
			string label;
			if (gameSystem.japan) {
				label = gameSystem.map_str[map_floor_num_nam];
			}
			else {
				label = gameSystem.e_map_str[map_floor_num_nam];
			}
			// A positive floor shows as "name : 3F". A negative floor is negated and shown as
			// "name : B2F", so -2 becomes B2.
			if (map_floor_num_flo > 0) {
				string text = label;
				label = string.Concat(new object[]
				{
					text,
					" : ",
					map_floor_num_flo,
					"F"
				});
			}
			else {
				map_floor_num_flo *= -1;
				string text = label;
				label = string.Concat(new object[]
				{
					text,
					" : B",
					map_floor_num_flo,
					"F"
				});
			}
			this.shared_data.sys_2d_ofs_x = 0;
			this.shared_data.sys_2d_ofs_y = 0;
			// The box is 32 pixels wider than the text. map_name_pos_y records its bottom edge.
			int boxW = this.get_str_width(label) + 32;
			int boxH = 40;
			int boxX = (this.screen_width - boxW) / 2;
			int boxY = this.cock_draw_alpha - 100;
			this.map_name_pos_y = boxY + boxH;
			this.fillRectRGB(boxX, boxY, boxW, boxH, -2145378272, -1, 1);
			int srcX = 0;
			int srcY = 0;
			int srcW = 160;
			int srcH = 50;
			// The two 160x50 caps come from source rows 0 and 50 and are centred on the left and
			// right box edges by subtracting half their width.
			this.SprReqSub(this.shared_data.sys_tex_font[2], boxX - srcW / 2, boxY, srcX, srcY, srcW, srcH, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			srcY = srcH;
			this.SprReqSub(this.shared_data.sys_tex_font[2], boxX + boxW - srcW / 2, boxY, srcX, srcY, srcW, srcH, 0, 0, 100, 100, 0, -1, 0, 100, 100);
			this.__setColor(app, 16777215);
			this.drawString_sub(app, label, boxX + boxW / 2, boxY + 4, 1);
		}
	}

	/// <summary>
	/// Records mapNum in scr_hensu[1401] only when the map is listed as a home map and
	/// scr_flg[1410] is clear.
	/// </summary>
	private void home_map_set(GameLib app, int mapNum)
	{
		int homeIdx = this.home_map_idx_get(app, mapNum);
		if (app.scr_flg[1410] == 0 && homeIdx != -1) {
			app.scr_hensu[1401] = (short)mapNum;
		}
	}

	/// <summary>
	/// Linear search of the -1 terminated list. Returns the first matching row index, or -1.
	/// </summary>
	private int home_map_idx_get(GameLib app, int mapNum)
	{
		int result = -1;
		int i = 0;
		while (this.home_map_pos_tbl[i][0] != -1) {
			int mapNo = (int)this.home_map_pos_tbl[i][0];
			if (mapNo == mapNum) {
				result = i;
				break;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Allocates the inner rows of jagged arrays. It must run before any code indexes those rows,
	/// and the outer arrays must already hold at least these many entries.
	/// </summary>
	private void gctrl_mem_init(GameLib app)
	{
		for (int i = 0; i < 115; i++) {
			app.gchr_height[i] = new sbyte[4];
		}
		for (int j = 0; j < 12; j++) {
			app.ply_pos_buf[j] = new short[2];
		}
		for (int k = 0; k < 250; k++) {
			app.map_data[k] = new int[250];
			app.map_data_put[k] = new int[250];
			app.map_atr_cnt[k] = new sbyte[250];
			app.map_dat_height[k] = new sbyte[250];
		}
		for (int l = 0; l < 8; l++) {
			this.spc_key_buff[l] = new long[6];
		}
		for (int n = 0; n < 2; n++) {
			app.hako_nose_chr[n] = new sbyte[9];
		}
	}

	/// <summary>
	/// Reads at most 524288 bytes into the shared any_buff. Returns slot 0 on a positive size and
	/// -1 otherwise.
	/// </summary>
	private int file_cash_set(string fname)
	{
		int idx = -1;
		sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
		int size = this.file_read(fname, any_buff, 0, 524288);
		if (size > 0) {
			idx = 0;
			// This stores a reference to any_buff, so a later read into that buffer changes the
			// cached bytes.
			this.file_cash_buff = any_buff;
			this.file_cash_buff_size[idx] = size;
		}
		return idx;
	}

	private sbyte[] file_cash_buff_get(int fidx)
	{
		return this.file_cash_buff;
	}

	/// <summary>
	/// file_cash_set writes only slot 0.
	/// </summary>
	private int file_cash_size_get(int fidx)
	{
		return this.file_cash_buff_size[fidx];
	}

	/// <summary>
	/// Returns the tile pattern under pixel (x, y). Cells outside the scroll bounds (max exclusive)
	/// give 0. Animated tiles are swapped for their current frame.
	/// </summary>
	private int map_ptn_no_get(GameLib app, int x, int y)
	{
		int animIdx = 9999;
		int minX = app.scr_min_x / 60;
		int maxX = app.scr_max_x / 60;
		int minY = app.scr_min_y / 60;
		int maxY = app.scr_max_y / 60;
		int pngIdx = this.gctrl_map_png_idx_get(app);
		if (pngIdx >= 0 && pngIdx < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[pngIdx][0][0][0] != -1) {
			animIdx = pngIdx;
		}
		int cellX = x / 60;
		int cellY = y / 60;
		int ptn;
		// map_data_put is indexed column first, [cellX][cellY]. Only the low 16 bits hold the
		// pattern.
		if (cellY >= minY && cellY < maxY && cellX >= minX && cellX < maxX) {
			ptn = (int)(app.map_data_put[cellX][cellY] & 65535);
		}
		else {
			ptn = 0;
		}
		if (animIdx != 9999) {
			for (int i = 0; i < this.map_ani_ofs_tbl[animIdx][0].Length; i++) {
				// Each entry is {base, wait, frame...}, so the cycle length is Length - 1 and
				// includes the base. For example, {100, 8, 101, 102} at sysTim 20 gives 20/8 % 3 =
				// 2, which selects 102. Frame 0 keeps the base.
				int frames = this.map_ani_ofs_tbl[animIdx][0][i].Length - 2 + 1;
				int basePtn = (int)this.map_ani_ofs_tbl[animIdx][0][i][0];
				int wait = (int)this.map_ani_ofs_tbl[animIdx][0][i][1];
				if (basePtn == ptn) {
					int frame = app.sysTim / wait % frames;
					if (frame != 0) {
						ptn = (int)this.map_ani_ofs_tbl[animIdx][0][i][2 + frame - 1];
						break;
					}
				}
			}
		}
		return ptn;
	}

	/// <summary>
	/// Finds the pattern group whose names include the current map's file name, taken from column 1
	/// of map_atr_file_table. Returns -1 if no group matches.
	/// </summary>
	private int gctrl_map_png_idx_get(GameLib app)
	{
		int result = -1;
		for (int i = 0; i < this.map_png_name_tbl.Length; i++) {
			for (int j = 0; j < this.map_png_name_tbl[i].Length; j++) {
				if (this.map_atr_file_table[(int)app.scr_hensu[299]][1] == this.map_png_name_tbl[i][j]) {
					result = i;
					// Setting i to Length ends the outer loop once the inner break fires.
					i = this.map_png_name_tbl.Length;
					break;
				}
			}
		}
		return result;
	}

	private void ship_btn_ctrl_init(GameLib app)
	{
		app.ship_btn_ctrl_typ = 0;
	}

	/// <summary>
	/// Off the world map, this sets the button type from the vehicle in the low 8 bits of
	/// scr_flg[37]. On foot, tid 2 maps to 2 and tid 1 to 3. By ship or airship, the type is 1 when
	/// the disembark check passes.
	/// </summary>
	private void ship_btn_ctrl(GameLib app, int tid)
	{
		// On the world map, the type is only reset.
		if (this.world_map_chk((int)app.scr_hensu[299]) == 0) {
			int vehicle = app.scr_flg[37] & 255;
			app.ship_btn_ctrl_typ = 0;
			if (vehicle == 0) {
				if (tid == 2) {
					app.ship_btn_ctrl_typ = 2;
				}
				else if (tid == 1) {
					app.ship_btn_ctrl_typ = 3;
				}
			}
			else if (vehicle == 1) {
				if (this.ship_oriru_chk(app) != 0) {
					app.ship_btn_ctrl_typ = 1;
				}
			}
			else if (vehicle == 2 && this.airship_oriru_chk(app, 2) != 0) {
				app.ship_btn_ctrl_typ = 1;
			}
		}
		else if (app.ship_btn_ctrl_typ != 0) {
			app.ship_btn_ctrl_typ = 0;
		}
	}

	/// <summary>
	/// The base type is 1 when sys_save[16] is set and sys_save[19] is clear. Airship with type 1
	/// gives 5, ship gives 7, and any other vehicle value maps type 2 to 2 and type 3 to 6.
	/// </summary>
	private int select_btn_typ_get(GameLib app)
	{
		int typ = 0;
		if (app.sys_save[16] != 0 && app.sys_save[19] == 0) {
			typ = 1;
		}
		int vehicle = app.scr_flg[37] & 255;
		if (vehicle == 2) {
			if (app.ship_btn_ctrl_typ == 1) {
				typ = 5;
			}
		}
		else if (vehicle == 1) {
			if (app.ship_btn_ctrl_typ == 1) {
				typ = 7;
			}
		}
		else if (app.ship_btn_ctrl_typ == 2) {
			typ = 2;
		}
		else if (app.ship_btn_ctrl_typ == 3) {
			typ = 6;
		}
		return typ;
	}

	/// <summary>
	/// Type 1 uses font texture 1 while joy bit 1024 is held and not_flip_cnt is 0, and texture 0
	/// otherwise. Types 2 to 7 draw texture 0, and 0 draws nothing. btnTyp must lie within 0 to 7.
	/// </summary>
	private void select_btn_draw(GameLib app, int btnTyp, int wx, int wy, int alpha)
	{
		if (btnTyp == 1) {
			int tex;
			if (app.not_flip_cnt == 0 && (app.joy & 1024L) != 0L) {
				tex = this.shared_data.sys_tex_font[1];
			}
			else {
				tex = this.shared_data.sys_tex_font[0];
			}
			this.SprReqSub(tex, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
		}
		else if (btnTyp != 0) {
			int[] texTbl = new int[]
			{
				-1,
				-1,
				0,
				0,
				0,
				0,
				0,
				0
			};
			int tex = texTbl[btnTyp];
			if (tex != -1) {
				this.SprReqSub(this.shared_data.sys_tex_font[0], wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
			}
		}
	}

	/// <summary>
	/// Gives each stack entry three slots: control, draw and return. It also empties the stack.
	/// </summary>
	private void menu_init()
	{
		for (int i = 0; i < this.menu_func_tbl.Length; i++) {
			this.menu_func_tbl[i] = new Delegate[3];
		}
		this.delegate_idx = 0;
		this.menu_ret_snd_cancel_flg = 0;
	}

	private void add_menu(Delegate func_ctrl, Delegate func_draw, Delegate func_ret)
	{
		// Pushes are dropped when the stack is full or the slot is occupied.
		if (this.delegate_idx < this.menu_func_tbl.Length && this.menu_func_tbl[this.delegate_idx][0] == null) {
			this.menu_func_tbl[this.delegate_idx][0] = func_ctrl;
			this.menu_func_tbl[this.delegate_idx][1] = func_draw;
			this.menu_func_tbl[this.delegate_idx][2] = func_ret;
			this.delegate_idx++;
		}
	}

	private void kill_menu()
	{
		if (this.delegate_idx > 0) {
			this.menu_func_tbl[this.delegate_idx - 1][0] = null;
			this.menu_func_tbl[this.delegate_idx - 1][1] = null;
			this.menu_func_tbl[this.delegate_idx - 1][2] = null;
			this.delegate_idx--;
		}
	}

	/// <summary>
	/// Invokes slot idx of the top menu only: 0 is control, 1 is draw, 2 is return.
	/// </summary>
	private void menu_exec(GameLib app, int idx)
	{
		if (this.delegate_idx > 0) {
			this.menu_func_tbl[this.delegate_idx - 1][idx].Invoke(app);
		}
	}

	private void kill_menu_all()
	{
		while (this.delegate_idx > 0) {
			this.kill_menu();
		}
	}

	/// <summary>
	/// The loop ends only when each invoked return handler pops its own entry. It then clears bit
	/// 16 of mnuFlg (-17 is ~16) and requests a map redraw.
	/// </summary>
	private void kill_menu_ret_all(GameLib app)
	{
		while (this.delegate_idx > 0) {
			this.menu_func_tbl[this.delegate_idx - 1][2].Invoke(app);
		}
		app.mnuFlg &= -17;
		app.map_rewrite_flg = 1;
		app.sftKeyChg = 0;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Mode 1 when num is below num2, 2 when above and 0 when equal, so the number can be shown
	/// differently as it falls or rises.
	/// </summary>
	private void para_num_draw(GameLib app, int num, int num2, int x, int y)
	{
		int mode = 0;
		if (num - num2 < 0) {
			mode = 1;
		}
		else if (num - num2 > 0) {
			mode = 2;
		}
		this.draw_kazu_img(app, num, 1, x, y, mode, 0);
	}

	private void menu_bup_draw(GameLib app, int x, int y, int chr, int mode, int hyoujyou)
	{
		this.menu_bup_draw_sub(app, x, y, chr, mode, hyoujyou, 0);
	}

	/// <summary>
	/// chr 0 to 4 selects body and face pattern bases. Returns early when the body image is not
	/// loaded.
	/// </summary>
	private void menu_bup_draw_sub(GameLib app, int x, int y, int chr, int mode, int hyoujyou, int tenmetu)
	{
		int[] bodyPtn = new int[]
		{
			451,
			469,
			487,
			505,
			523
		};
		int[] facePtn = new int[]
		{
			460,
			478,
			496,
			514,
			532
		};
		int[,] faceOfs = new int[,]
		{
			{
				80,
				55,
				109,
				95
			},
			{
				88,
				57,
				115,
				95
			},
			{
				81,
				43,
				103,
				85
			},
			{
				89,
				62,
				118,
				100
			},
			{
				91,
				59,
				122,
				97
			}
		};
		int face1 = -1;
		int face2 = -1;
		int alpha = 100;
		int imgIdx = (int)app.all_idx[bodyPtn[chr]];
		if (this.shared_data.all_img[imgIdx] == -1) {
			return;
		}
		// Modes 9 and 10 draw poses 8 and 7 at half alpha. tenmetu 1 makes alpha follow
		// icade_col_par_get.
		if (mode == 9) {
			mode = 8;
			alpha = 50;
		}
		else if (mode == 10) {
			mode = 7;
			alpha = 50;
		}
		else if (tenmetu == 1) {
			alpha = 50 + (100 - this.icade_col_par_get());
		}
		// all_ptn holds 4 values per pattern. The first two are subtracted to find the body's
		// origin, and the face offsets are measured from that origin.
		int ptnOfs = (bodyPtn[chr] + mode) * 4;
		int baseX = x - (int)app.all_ptn[ptnOfs];
		int baseY = y - (int)app.all_ptn[ptnOfs + 1];
		this.draw_ptn_sub2(app, bodyPtn[chr] + mode, x, y, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
		if (hyoujyou != 0) {
			// Expression n draws face parts n-1 and n+2. For example, 2 gives parts 1 and 4.
			face1 = hyoujyou - 1;
			face2 = 3 + (hyoujyou - 1);
		}
		// For chr above 0, scr_hensu[38+chr] over 80 outside battle and phase 34 shifts the first
		// part by 6. The example above then becomes 7, or 6 when there is no expression.
		if (chr != 0 && app.scr_hensu[39 + chr - 1] > 80 && !app.battle_flg && app.gamPha != 34) {
			if (face1 >= 0) {
				face1 += 6;
			}
			else {
				face1 = 6;
			}
		}
		if (face1 >= 0) {
			this.draw_ptn_sub2(app, facePtn[chr] + face1, baseX + faceOfs[chr, 0], baseY + faceOfs[chr, 1], 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
		}
		if (face2 >= 0) {
			this.draw_ptn_sub2(app, facePtn[chr] + face2, baseX + faceOfs[chr, 2], baseY + faceOfs[chr, 3], 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// menu_act_time moves one step toward 0 per call from either side. Reaching 0 from below with
	/// title_jump set requests key mode 3.
	/// </summary>
	private void title_menu_back(GameLib app)
	{
		if (app.menu_act_time < 0) {
			app.menu_act_time += 1;
			if (app.title_jump != 0 && (int)app.menu_act_time == 0) {
				app.sftKeyChg = 3;
			}
		}
		else if (app.menu_act_time > 0) {
			app.menu_act_time -= 1;
		}
		// The gradient backdrop stays while the timer runs or the menu has not ended.
		if ((int)app.menu_act_time != 0 || (int)app.title_menu_end_flg == 0) {
			this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 640, 127, 0, 75, 75, 0);
		}
	}

	/// <summary>
	/// Draws the title window except in phases 21 and 25. In phase 19 without a submenu it adds a
	/// page counter.
	/// </summary>
	private void title_menu_back_end(GameLib app)
	{
		this.__setColor(app, 16777215);
		if (app.gamPha != 21 && app.gamPha != 25) {
			if ((int)app.menu_act_time != 0 || (int)app.title_menu_end_flg == 0) {
				this.name_window_draw(app, 209, 0, 542, 51);
				this._drawString(app.menu_title, 243, 12);
				if (app.gamPha != 25 && app.gamPha == 19 && (int)app.sub_menu_flg == 0) {
					// Six options per page. For example, selOptSta 12 shows "3/3".
					this.drawStringCenter(string.Empty + (int)(app.selOptSta / 6 + 1) + "/" + 3, 700, 12);
				}
			}
		}
	}

	/// <summary>
	/// Saves the selection state into bk_ fields so cancelling from the title restores it, starts
	/// the cursor at sys_save[4] and builds the slot list.
	/// </summary>
	private void menu_save_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		app.menu_csr = (int)app.sys_save[4];
		app.menu_idx_start = 0;
		this.save_item_make(app);
		// Without title_jump the save menu is pushed onto the menu stack. With title_jump it runs
		// as game phase 25 instead.
		if (app.title_jump == 0) {
			this.add_menu(new Delegate(this.menu_save_ctrl), new Delegate(this.menu_save_draw), new Delegate(this.menu_save_ret));
			app.sub_cock_draw_cancel_flg = 1;
		}
		else {
			app.sftKeyChg2 = 0;
			app.gamPha = 25;
		}
		// Clear saves and trial saves force key mode 9.
		if (app.clr_save_flg != 0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		if (app.taiken_save_flg != 0) {
			app.sftKeyChg = 9;
			app.sftKeyChg2 = 0;
		}
		app.genCnt = 0;
		app.genFlg = 0;
		app.selGrp = 1;
		if (gameSystem.japan) {
			app.menu_title = "セーブ";
		}
		else {
			app.menu_title = "Save";
		}
		app.sys_menu_pha = 25;
	}

	/// <summary>
	/// Runs one frame of the save menu, only while menu_act_time is 0 and the menu is not ending.
	/// The save prompt runs while genCnt is 0. A nonzero genCnt runs a two-choice prompt whose
	/// choice is genFlg.
	/// </summary>
	private void menu_save_ctrl(GameLib app)
	{
		int touched = 0;
		int handled = 0;
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3) {
			app.cptDrw |= 67108864;
		}
		if (app.menu_act_time == 0 && (int)app.title_menu_end_flg == 0) {
			if (app.sys_menu_pha == 25) {
				// menu_proc returns the chosen slot or -1. It is skipped while the prompt is open.
				if (app.genCnt == 0 && ((int)app.selGrp != 0 || app.title_jump != 0)) {
					app.menu_sel = this.menu_proc(app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
				}
				else {
					app.menu_sel = -1;
				}
				if ((int)app.selGrp != 0 || app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0 || app.genCnt != 0) {
					// A slot pick without joyTrg bits 768 opens the yes/no confirm with the cursor
					// on 0.
					if (app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.genCnt == 0) {
						app.selAsk = 0;
						this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
						app.sys_menu_pha = 26;
						app.sftKeyChg = 3;
						app.sftKeyChg2 = 0;
					}
					else if (app.genCnt != 0) {
						// A touched choice key minus 4 gives the choice index. Touching the
						// selected choice, or any choice in touch mode, confirms at once.
						if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 196608L) != 0L) {
							int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 196608L);
							int keyIdx = sc_key_idx - 4;
							if ((int)app.genFlg != keyIdx) {
								app.genFlg = (sbyte)keyIdx;
								if (this.touch_mode == 0) {
									this.snd_req_sub(app, 21, 1);
								}
								else {
									touched = 1;
								}
							}
							else {
								touched = 1;
							}
						}
						// Confirming choice 0 at genCnt 1 sets game phase 5. Any other answer, or
						// the other trigger, steps genCnt down, clamped at 0.
						if ((app.joyTrg & 1280L) != 0L || touched != 0) {
							if ((app.joyTrg & 1024L) != 0L || touched != 0) {
								this.snd_req_sub(app, 22, 1);
								if (app.genCnt == 1 && (int)app.genFlg == 0) {
									app.gamPha = 5;
								}
								else {
									if (app.clr_save_flg == 0) {
										app.sftKeyChg = 3;
									}
									else {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									if (app.taiken_save_flg != 0) {
										app.sftKeyChg = 9;
										app.sftKeyChg2 = 0;
									}
									app.genCnt -= 1;
									if (app.genCnt < 0) {
										app.genCnt = 0;
									}
								}
							}
							else {
								this.snd_req_sub(app, 22, 1);
								if (app.clr_save_flg == 0) {
									app.sftKeyChg = 3;
								}
								else {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								if (app.taiken_save_flg != 0) {
									app.sftKeyChg = 9;
									app.sftKeyChg2 = 0;
								}
								app.genCnt -= 1;
								if (app.genCnt < 0) {
									app.genCnt = 0;
								}
							}
						}
						else if ((app.joyCnt & 192L) != 0L && (int)app.genCnt <= 2) {
							// Bits 192 toggle genFlg between 0 and 1.
							app.genFlg = (sbyte)(app.genFlg + 1 & 1);
							this.snd_req_sub(app, 21, 1);
						}
						// Returning here when genCnt has just dropped to 0 keeps the same press
						// from also reaching the title cancel at the end.
						if ((int)app.genCnt != 1) {
							return;
						}
					}
				}
			}
			else if (app.sys_menu_pha == 26) {
				// The time is read once, so both save writes store the same value.
				long gameTime = this.now_get_game_time(app);
				if ((app.joyTrg & 196608L) != 0L) {
					int sc_key_idx = this.get_sc_key_idx(app.joyTrg & 196608L);
					int keyIdx = sc_key_idx - 4;
					if ((int)app.selAsk != keyIdx) {
						app.selAsk = keyIdx;
						this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
						if (this.touch_mode == 0) {
							this.snd_req_sub(app, 21, 1);
						}
						else {
							touched = 1;
						}
					}
					else {
						touched = 1;
					}
				}
				else {
					app.selAsk = this.UpdateSelection(app);
				}
				// Bit 256 cancels back to slot choice.
				if ((app.joyTrg & 256L) != 0L) {
					this.snd_req_sub(app, 22, 1);
					app.sys_menu_pha = 25;
					handled = 1;
					if (app.clr_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.sftKeyChg2 = 0;
				}
				else if ((app.joyTrg & 1024L) != 0L || touched != 0) {
					app.sys_menu_pha = 25;
					handled = 1;
					this.snd_req_sub(app, 22, 1);
					if (app.clr_save_flg != 0 || app.taiken_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					// Choice 0 saves. For a shop or review jump outside the shop, scr_hensu 7, 276
					// and 277 are overwritten for the write and restored from keep_msg_game
					// afterwards.
					if ((int)app.selAsk == 0) {
						if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
							if (app.kakin_shop_flg == 0) {
								app.scr_hensu[7] = 1;
								app.scr_hensu[276] = 0;
								app.scr_hensu[277] = 0;
							}
						}
						app.startGameTime = currentTimeMillis();
						// Writes the chosen slot, then slot 3. Only the first result picks success
						// (27) or failure (28).
						int result = this.game_save(app, gameTime, (int)app.menu_sel);
						this.game_save(app, gameTime, 3);
						app.sftKeyChg = 0;
						this.save_item_make(app);
						if (result > 0) {
							app.sys_menu_pha = 27;
							this.analytics_item_send(app);
						}
						else {
							app.sys_menu_pha = 28;
						}
						if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
							if (app.kakin_shop_flg == 0) {
								app.scr_hensu[276] = app.keep_msg_game[0];
								app.scr_hensu[277] = app.keep_msg_game[1];
								app.scr_hensu[7] = app.keep_msg_game[2];
							}
							else {
								app.kakin_shop_flg = 3;
							}
						}
					}
				}
			}
			else if (app.sys_menu_pha == 28) {
				// Failure screen: bits 5120 dismiss back to slot choice. In the shop,
				// kakin_shop_flg becomes 2.
				if ((app.joyTrg & 5120L) != 0L) {
					this.snd_req_sub(app, 22, 1);
					if (app.clr_save_flg == 0) {
						app.sftKeyChg = 3;
					}
					else {
						app.sftKeyChg = 9;
					}
					if (app.taiken_save_flg != 0) {
						app.sftKeyChg = 9;
					}
					app.genCnt = 0;
					app.sftKeyChg2 = 0;
					app.sys_menu_pha = 25;
					if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
						if (app.kakin_shop_flg != 0) {
							app.kakin_shop_flg = 2;
						}
					}
				}
			}
			else if ((app.joyTrg & 5120L) != 0L) {
				// Phase 27 and any other value: dismissing returns to slot choice. A shop or
				// review jump also leaves via menu_save_ret and resets the menu groups.
				this.snd_req_sub(app, 22, 1);
				if (app.clr_save_flg == 0) {
					app.sftKeyChg = 3;
				}
				else {
					app.sftKeyChg = 9;
				}
				if (app.taiken_save_flg != 0) {
					app.sftKeyChg = 9;
				}
				app.genCnt = 0;
				app.sftKeyChg2 = 0;
				app.sys_menu_pha = 25;
				if (app.kakin_jump_flg != 0 || app.review_flg != 0) {
					// kakin_req_flg is set to kakin_jump_flg + 5 except for reviews and for jump
					// value 3.
					this.menu_save_ret(app);
					if (app.review_flg == 0 && (int)app.kakin_jump_flg != 3) {
						this.kakin_req_flg = (int)(app.kakin_jump_flg + 5);
						this.back_draw_cnt = 3;
					}
					app.selSys = 0;
					app.selGrp = 0;
					app.kakin_jump_flg = 0;
					if (app.kakin_shop_flg == 0) {
						app.mnuFlg = 0;
						app.cptDrw &= -33;
						app.scr_hensu[7] = 0;
					}
					else {
						app.kakin_shop_flg = 1;
					}
					app.sftKeyChg = 3;
					app.sftKeyChg2 = 0;
					if (app.review_flg != 0) {
						this.review_jump_set(app);
					}
					this.kakin_sel_ctrl_init(app, (int)app.selGrp);
				}
			}
		}
		// Cancel during a title jump. It runs only if no confirm handled this frame and the slot
		// list is idle.
		if (app.title_jump != 0 && app.menu_act_time == 0 && handled == 0 && app.sys_menu_pha == 25 && app.genCnt == 0 && (app.joyTrg & 256L) != 0L) {
			this.snd_req_sub(app, 22, 1);
			// For a normal save, this restores the stored selection, phase and music, and clears
			// the jump.
			if (app.clr_save_flg == 0 && app.taiken_save_flg == 0) {
				app.selNum = app.bk_selNum;
				app.selVec = app.bk_selVec;
				app.selMax = app.bk_selMax;
				app.selXlen = app.bk_selXlen;
				app.selLoopMode = app.bk_selLoopMode;
				app.gamPha = app.bk_gamPha;
				this.bgm_req(app, (int)app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0) {
					app.sftKeyChg2 = 20;
					app.sync_time = 55;
					app.mnuFlg &= -49;
					app.map_rewrite_flg = 1;
					app.scr_hensu[7] = 0;
				}
				this.sel_ctrl_sub_init(app, 2, (int)app.selSys, 6, 3, 1);
				app.title_jump = 0;
			}
			else {
				// Clear and trial saves open the two-choice prompt at step 1 with choice 1
				// selected instead of leaving.
				app.genCnt = 1;
				app.genFlg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
			}
		}
	}
}
