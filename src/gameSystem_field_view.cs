/*
 * Draws the field for one or two views and for a mini map, keeping each view's scroll state in the
 * v2_* arrays on GameLib. A view's values are copied into the single set of scroll fields before
 * it is drawn and copied back afterwards, so each scroll and map routine works on one view at a
 * time. scr_hensu[290] chooses one view (0) or two (nonzero), and scr_hensu[291 + i] holds the
 * character that view i follows. Also resets character, player, projectile, warp and event state,
 * places a character on a 15-dot grid, and queues clipped character sprites through
 * draw_chr_sub_sub. Map cell indices are multiplied or divided by 60 to convert to and from dot
 * coordinates.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Renders a mini map of szx by szy cells, centred on the followed character, at screen
	/// position (x, y), then puts back every scroll field it changed. The current state is saved
	/// into locals first because gctrl_scroll_map and gctrl_scr_map_write read and write those
	/// shared fields; any field left out of the restore at the end would make the main view scroll
	/// from the mini map's position.
	/// </summary>
	private void mini_map_write(gameSystem.GameLib app, int x, int y, int szx, int szy)
	{
		int[] v2_scr_ofs_x = new int[2];
		int[] v2_scr_ofs_y = new int[2];
		// The mini map is drawn only in one-view mode (scr_hensu[290] == 0).
		if (app.scr_hensu[290] != 0)
		{
			return;
		}
		int scr_put_size_x = app.scr_put_size_x;
		int scr_put_size_y = app.scr_put_size_y;
		v2_scr_ofs_x[0] = app.v2_scr_ofs_x[0];
		v2_scr_ofs_y[0] = app.v2_scr_ofs_y[0];
		v2_scr_ofs_x[1] = app.v2_scr_ofs_x[1];
		v2_scr_ofs_y[1] = app.v2_scr_ofs_y[1];
		int next_sroll_init = app.next_sroll_init;
		int view_x = app.view_x;
		int view_y = app.view_y;
		int scr_now_x = app.scr_now_x;
		int scr_now_y = app.scr_now_y;
		int scr_put_dot_size_x = app.scr_put_dot_size_x;
		int scr_put_dot_size_y = app.scr_put_dot_size_y;
		int scr_max_x = app.scr_max_x;
		int scr_max_y = app.scr_max_y;
		int scr_min_x = app.scr_min_x;
		int scr_min_y = app.scr_min_y;
		int add_scr_x = app.add_scr_x;
		int add_scr_y = app.add_scr_y;
		int add_scr_x_work = app.add_scr_x_work;
		int add_scr_y_work = app.add_scr_y_work;
		int scr_x = app.scr_x;
		int scr_y = app.scr_y;
		app.scr_put_size_x = szx;
		app.scr_put_size_y = szy;
		// Dot size is cells times 60, so szx = 9 gives a window 540 dots wide.
		app.scr_put_dot_size_x = szx * 60;
		app.scr_put_dot_size_y = szy * 60;
		// Pending scroll offsets are cleared so none from the main view carry into the mini map
		// position.
		app.add_scr_x = app.add_scr_y = 0;
		app.add_scr_x_work = app.add_scr_y_work = 0;
		// Centres the window on the character: with a 540-dot window and the character at x =
		// 1200, scr_now_x becomes 930.
		app.scr_now_x = app.gchr_x[app.v2_scr_chr] - app.scr_put_dot_size_x / 2;
		app.scr_now_y = app.gchr_y[app.v2_scr_chr] - app.scr_put_dot_size_y / 2;
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		gctrl_scroll_base_pos_get(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
		app.next_sroll_init = 1;
		gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, app.scr_put_size_x * 60, app.scr_put_size_y * 60, 1);
		// Copied again after the call so scr_x/y follow whatever scr_now_x/y the scroll call left.
		app.scr_x = app.scr_now_x;
		app.scr_y = app.scr_now_y;
		// The global 2D offset shifts everything gctrl_scr_map_write emits to the mini map's
		// corner, one dot up and left of (x, y); it is reset to zero right after so later drawing
		// is not shifted.
		shared_data.sys_2d_ofs_x = x - 1;
		shared_data.sys_2d_ofs_y = y - 1;
		gctrl_scr_map_write(app, 0, 0, 999);
		shared_data.sys_2d_ofs_x = 0;
		shared_data.sys_2d_ofs_y = 0;
		// Sorts and transfers the queued sprite requests before the marker rectangle is drawn.
		SprReqSort(0, shared_data.spr_req_cnt);
		SprReqTrans(0, shared_data.spr_req_cnt, 1);
		// The fill texture is saved, set to -1 for the marker, and restored after the rectangle.
		int fill_tex_no = shared_data.fill_tex_no;
		// Scales the character's dot offset inside the window by mini_map_zoom with integer
		// division: an offset of 270 dots at zoom 6 puts the marker 45 pixels from x.
		int mark_x = x + (app.gchr_x[app.v2_scr_chr] - app.scr_x) / app.mini_map_zoom;
		int mark_y = y + (app.gchr_y[app.v2_scr_chr] - app.scr_y) / app.mini_map_zoom;
		// Bit 2 of sysTim flips every 4 ticks, so the marker blinks between colour 16718311 and
		// colour 0.
		if ((app.sysTim >> 2 & 1) != 0)
		{
			shared_data.fill_tex_no = -1;
			__setColor(app, 16718311);
		}
		else
		{
			__setColor(app, 0);
			shared_data.fill_tex_no = -1;
		}
		// Marker size is one cell (60 dots) divided by the zoom, e.g. 10 at zoom 6.
		_fillRect(mark_x, mark_y, 60 / app.mini_map_zoom, 60 / app.mini_map_zoom);
		__setColor(app, 0);
		shared_data.fill_tex_no = fill_tex_no;
		// An extra object marker is drawn only when the current map number equals scr_hensu[1402];
		// its cell position comes from scr_hensu[1403] and scr_hensu[1404].
		if (app.mapNum == app.scr_hensu[1402])
		{
			int obj_x = app.scr_hensu[1403] * 60;
			int obj_y = app.scr_hensu[1404] * 60;
			int rel_x = obj_x - app.scr_x;
			int rel_y = obj_y - app.scr_y;
			// The object is drawn only if it overlaps the window: rel_x + 60 / zoom > 0 and rel_x
			// < scr_put_dot_size_x, and likewise for y.
			if (rel_x + 60 / app.mini_map_zoom > 0 && rel_x < app.scr_put_dot_size_x && rel_y + 60 / app.mini_map_zoom > 0 && rel_y < app.scr_put_dot_size_y)
			{
				mark_x = x + rel_x / app.mini_map_zoom;
				mark_y = y + rel_y / app.mini_map_zoom;
				mini_map_obj_pos_draw(app, mark_x, mark_y, 60 / app.mini_map_zoom);
			}
		}
		app.next_sroll_init = next_sroll_init;
		app.view_x = view_x;
		app.view_y = view_y;
		app.scr_now_x = scr_now_x;
		app.scr_now_y = scr_now_y;
		app.scr_put_dot_size_x = scr_put_dot_size_x;
		app.scr_put_dot_size_y = scr_put_dot_size_y;
		app.scr_max_x = scr_max_x;
		app.scr_max_y = scr_max_y;
		app.scr_min_x = scr_min_x;
		app.scr_min_y = scr_min_y;
		app.add_scr_x = add_scr_x;
		app.add_scr_y = add_scr_y;
		app.add_scr_x_work = add_scr_x_work;
		app.add_scr_y_work = add_scr_y_work;
		app.scr_x = scr_x;
		app.scr_y = scr_y;
		app.v2_scr_ofs_x[0] = v2_scr_ofs_x[0];
		app.v2_scr_ofs_y[0] = v2_scr_ofs_y[0];
		app.v2_scr_ofs_x[1] = v2_scr_ofs_x[1];
		app.v2_scr_ofs_y[1] = v2_scr_ofs_y[1];
		app.scr_put_size_x = scr_put_size_x;
		app.scr_put_size_y = scr_put_size_y;
	}

	/// <summary>
	/// Draws the field for views i = 0 up to scr_hensu[290] inclusive. For each view it loads that
	/// view's state, scrolls toward the followed character, writes map layers 0 and 2, characters,
	/// layer 1, overlays and top objects, transferring sprite requests between stages so the stages
	/// keep their order, then stores the state back. After the loop it draws the divider between
	/// views and the floor number, flushes requests and reinitialises 2D requests with the camera
	/// layer's zoom.
	/// </summary>
	private void gctrl_v2_ctrl_draw(gameSystem.GameLib app)
	{
		top_draw_chr_init(app);
		int i = 0;
		while (i <= app.scr_hensu[290])
		{
			app.v2_scr_idx = i;
			app.v2_scr_chr = (int)app.scr_hensu[291 + i];
			v2_scr_push(app, i);
			// Clipping is off while a view is drawn whenever layer 1 is zoomed or zoom_normal_flg
			// is set; the same test turns it back on after the view.
			if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
			{
				clip_enable_flg = false;
			}
			// One view scrolls a full-screen window; in two-view mode both views scroll a
			// half-width window with the same arguments, and their screen placement comes from
			// v2_scr_ofs_x/y.
			if (app.scr_hensu[290] == 0)
			{
				gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, this.screen_width, this.screen_height, 0);
			}
			else
			{
				gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], screen_width / 2, 0, screen_width / 2, screen_height, 0);
			}
			// mini_map_posi is copied into mini_map_posi_w and set to -1 once the view's drawing
			// pass ends.
			this.mini_map_posi_w = this.mini_map_posi;
			// When scr_flg[59] is set the view is not drawn; only a 1x1 rectangle in colour 0 is
			// filled.
			if (app.scr_flg[59] == 0)
			{
				// Layers 0 and 2 are written and transferred before the characters; layer 1 is
				// written after char_disp so it lies over them.
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[i], (int)app.v2_scr_ofs_y[i], 0);
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[i], (int)app.v2_scr_ofs_y[i], 2);
				this.SprReqSort(0, this.shared_data.spr_req_cnt);
				this.SprReqTrans(0, this.shared_data.spr_req_cnt, 1);
				this.cobweb_draw(app);
				this.char_disp(app);
				gctrl_scr_map_write(app, (int)app.v2_scr_ofs_x[i], (int)app.v2_scr_ofs_y[i], 1);
				this.char_disp_sub(app);
				// Next-destination marker: drawn only with non-negative coordinates and a talk id
				// other than 9999, converted from map dots to screen dots with the scroll position
				// and write offsets.
				if (app.ply_next_pos_disp_x >= 0 && app.ply_next_pos_disp_y >= 0 && app.ply_next_talk_id != 9999)
				{
					int num = app.ply_next_pos_disp_x - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
					int num2 = app.ply_next_pos_disp_y - app.scr_y + app.map_write_ofy;
					// Alpha is 100 minus an entry of mark_alpha_tbl picked by sysTim / 4 % 10, so
					// the cycle repeats every 40 ticks; the marker sits 32 dots below the
					// converted y.
					this.draw_ptn_sub2(app, 67, num, num2 + 32, 100, 100, 0, 100 - this.mark_alpha_tbl[app.sysTim / 4 % 10], 100, 0, 0, 0, 0, 0, 0);
				}
				// sys_flag_3gs is zero during this sort and transfer and restored afterwards;
				// spr_req_cnt is read again after the sort instead of reusing the first value.
				if (this.shared_data.sys_flag_3gs != 0)
				{
					int num3 = this.shared_data.sys_flag_3gs;
					this.shared_data.sys_flag_3gs = 0;
					int num4 = this.shared_data.spr_req_cnt;
					this.SprReqSort(0, num4);
					num4 = this.shared_data.spr_req_cnt;
					this.SprReqTrans(0, num4, 1);
					this.shared_data.sys_flag_3gs = num3;
				}
				this.fukidasi_draw(app);
				this.map_top_obj_chk(app);
				this.map_top_obj_draw(app);
				this.top_draw_chr_disp(app);
				if (this.map_half_poly_chk(app) != 0)
				{
					this.map_half_poly_draw(app);
				}
				int num5 = this.shared_data.spr_req_cnt;
				this.SprReqSort(0, num5);
				num5 = this.shared_data.spr_req_cnt;
				this.SprReqTrans(0, num5, 1);
				this.mini_map_posi = -1;
			}
			else
			{
				this.__setColor(app, 0);
				this._fillRect(0, 0, 1, 1);
			}
			if (this.layer_zoom[1] != 1f || this.zoom_normal_flg != 0)
			{
				this.clip_enable_flg = true;
			}
			v2_scr_pop(app, i);
			i++;
		}
		// In two-view mode a 2-dot-wide strip in colour 16777215 is drawn from one dot left of the
		// second view's x offset, as tall as that view's dot height.
		if (app.scr_hensu[290] != 0)
		{
			this.__setColor(app, 16777215);
			this._fillRect((int)(app.v2_scr_ofs_x[1] - 1), (int)app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
		}
		map_floor_num_sp_get(app);
		if (app.map_floor_num_flo != 0)
		{
			map_floor_num_draw(app);
		}
		req_flush(1);
		this.g2d_req_init(this.layer_zoom[this.cam_layer]);
	}

	/// <summary>
	/// Loads view idx's saved state from the v2_* arrays into the single set of scroll fields.
	/// scr_x/y end up as the view's previous scroll position from v2_old_scr_x/y; the screen
	/// offsets are cast to int.
	/// </summary>
	private void gctrl_v2_scr_push(gameSystem.GameLib app, int idx)
	{
		app.add_scr_x = app.v2_add_scr_x[idx];
		app.add_scr_y = app.v2_add_scr_y[idx];
		app.scr_x = app.scr_y = -1;
		app.scr_now_x = app.v2_scr_x[idx];
		app.scr_now_y = app.v2_scr_y[idx];
		app.scr_x = app.v2_old_scr_x[idx];
		app.scr_y = app.v2_old_scr_y[idx];
		app.scr_min_x = app.v2_scr_min_x[idx];
		app.scr_min_y = app.v2_scr_min_y[idx];
		app.scr_max_x = app.v2_scr_max_x[idx];
		app.scr_max_y = app.v2_scr_max_y[idx];
		app.scr_put_size_x = app.v2_scr_put_size_x[idx];
		app.scr_put_size_y = app.v2_scr_put_size_y[idx];
		app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
		app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
		app.scr_ofs_x = (int)app.v2_scr_ofs_x[idx];
		app.scr_ofs_y = (int)app.v2_scr_ofs_y[idx];
	}

	/// <summary>
	/// Stores the current scroll fields into view idx's v2_* slots. scr_now_x/y goes to both
	/// v2_scr_x/y and v2_scr_now_x/y.
	/// </summary>
	private void gctrl_v2_scr_pop(gameSystem.GameLib app, int idx)
	{
		app.v2_old_scr_x[idx] = app.scr_x;
		app.v2_old_scr_y[idx] = app.scr_y;
		app.v2_scr_x[idx] = app.scr_now_x;
		app.v2_scr_y[idx] = app.scr_now_y;
		app.v2_add_scr_x[idx] = app.add_scr_x;
		app.v2_add_scr_y[idx] = app.add_scr_y;
		app.v2_scr_now_x[idx] = app.scr_now_x;
		app.v2_scr_now_y[idx] = app.scr_now_y;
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
	}

	/// <summary>
	/// Sets view idx's scroll limits in the v2_* arrays; the live scr_min/max fields are not
	/// touched here.
	/// </summary>
	private void gctrl_v2_scr_stop_set(gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y)
	{
		app.v2_scr_min_x[idx] = min_x;
		app.v2_scr_min_y[idx] = min_y;
		app.v2_scr_max_x[idx] = max_x;
		app.v2_scr_max_y[idx] = max_y;
	}

	/// <summary>
	/// Makes view idx follow character chr. The followed character, window size, dot size and
	/// screen offset change only when map_continue_flg is nonzero or bit 2048 of scr_hensu[1394] is
	/// clear; the scroll position is reset to the character's position in every case.
	/// </summary>
	private void gctrl_v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y, int put_dot_x, int put_dot_y)
	{
		if ((int)app.map_continue_flg != 0 || (app.scr_hensu[1394] & 2048) == 0)
		{
			app.scr_hensu[291 + idx] = (short)chr;
			app.v2_scr_put_size_x[idx] = put_x;
			app.v2_scr_put_size_y[idx] = put_y;
			app.v2_scr_put_dot_size_x[idx] = put_dot_x;
			app.v2_scr_put_dot_size_y[idx] = put_dot_y;
			app.v2_scr_ofs_x[idx] = ofs_x;
			app.v2_scr_ofs_y[idx] = ofs_y;
		}
		app.v2_scr_x[idx] = app.gchr_x[chr];
		app.v2_scr_y[idx] = app.gchr_y[chr];
	}

	/// <summary>
	/// Returns 1 only when chr is followed by the second view and not by the first; otherwise 0,
	/// including when neither view follows it. scr_hensu[290] is not checked.
	/// </summary>
	private int gctrl_v2_chr_view_idx_get(gameSystem.GameLib app, int chr)
	{
		int result;
		if ((int)app.scr_hensu[292] == chr && (int)app.scr_hensu[291] != chr)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the first view whose window, widened by 60 dots to the left and top, overlaps the
	/// character's box, or -1 if none. Example: x = 100 with width 30 overlaps a view at v2_scr_x =
	/// 180 because 130 &gt; 120.
	/// </summary>
	private int gctrl_v2_chr_view_idx_area_get(gameSystem.GameLib app, int chr)
	{
		int result = -1;
		int num = (int)app.gchr_x[chr];
		int num2 = (int)app.gchr_y[chr];
		int num3 = (int)app.gchr_atr_size_x[chr];
		int num4 = (int)app.gchr_atr_size_y[chr];
		int i = 0;
		while (i <= (int)app.scr_hensu[290])
		{
			if (num + num3 > (int)app.v2_scr_x[i] - 60 && num < (int)app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i] && num2 + num4 > (int)app.v2_scr_y[i] - 60 && num2 < (int)app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i])
			{
				result = i;
				break;
			}
			i++;
		}
		return result;
	}

	/// <summary>
	/// Re-centres the view following character num: sets map stop limits from its position,
	/// recomputes the base scroll position, and copies scr_now and the min/max limits into that
	/// view's v2_* slots. In two-view mode only the first matching view is updated; if no view
	/// follows num, only the stop limits and next_sroll_init change.
	/// </summary>
	private void gctrl_char_view_change(gameSystem.GameLib app, int num)
	{
		gctrl_map_stop_set(app, (int)app.gchr_x[num], (int)app.gchr_y[num]);
		if (app.scr_hensu[290] == 0)
		{
			gctrl_scroll_base_pos_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num]);
			app.v2_scr_x[0] = app.scr_now_x;
			app.v2_scr_y[0] = app.scr_now_y;
			// In one-view mode view 0 is also set to follow num.
			app.scr_hensu[291] = (short)num;
			gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
		}
		else
		{
			for (int i = 0; i < 2; i++)
			{
				if ((int)app.scr_hensu[291 + i] == num)
				{
					gctrl_scroll_base_pos_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num]);
					app.v2_scr_x[i] = app.scr_now_x;
					app.v2_scr_y[i] = app.scr_now_y;
					gctrl_v2_scr_stop_set(app, i, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
					break;
				}
			}
		}
		// next_sroll_init rises by 5 on every call, whether or not a view was updated.
		app.next_sroll_init += 5;
	}

	/// <summary>
	/// Returns 0 if the first view follows chr, 1 if only the second does in two-view mode
	/// (scr_hensu[290] == 1), else -1. View 0 is tested first, so a character followed by both
	/// views gives 0.
	/// </summary>
	private int gctrl_v2_chr_view_chk(gameSystem.GameLib app, int chr)
	{
		if ((int)app.scr_hensu[291] == chr)
		{
			return 0;
		}
		if (app.scr_hensu[290] == 1 && (int)app.scr_hensu[292] == chr)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// Resets character, player, menu, projectile, warp and event state, mostly to 0 or -1. Some
	/// values carry over: player_walk_end_flg takes its backup, the ply_efe fields are kept when
	/// ply_efe_num is 5, and a pending entry in scr_hensu[1080..1082] is moved into yuka_dam_* and
	/// cleared.
	/// </summary>
	private void gctrl_gchr_init(gameSystem.GameLib app)
	{
		app.move_masu_flg = 0;
		short chr_disp_off_y = (app.chr_disp_off_x = 0);
		app.chr_disp_off_y = chr_disp_off_y;
		app.omori_wit_old = -1;
		app.omori_wit = -1;
		app.not_worp_dialog_flg = 0;
		for (int i = 0; i < 8; i++)
		{
			app.itemDspCnt[i] = 0;
		}
		for (int j = 0; j < 1; j++)
		{
			app.tama_flg[j] = 0;
		}
		ply_efe_draw_clr(app);
		app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = app.sikake_idx_max = 0;
		app.mst_idx_sta = 0;
		app.mst_idx_max = -1;
		app.brk_idx_sta = 0;
		app.brk_idx_max = -1;
		app.flo_idx_max = 0;
		app.flo_ply_sub_flg = 0;
		app.scr_flg[15] = 0;
		app.iniMesFlg = 0;
		app.selSys = (app.selMnu = (app.selItm = (app.selEqu = 0)));
		app.mnuFlg = 0;
		app.plyDth = 0;
		app.magSelFlg = 0;
		app.squ_hit_cnt = 0;
		app.brkChrIdx = -1;
		app.item_chk_cnt = 1;
		for (int k = 0; k < 2; k++)
		{
			app.ply_rep_pos_flg[k] = 0;
		}
		for (int l = 0; l < 115; l++)
		{
			app.gchr_flg[l] = 0;
			app.gchr_flg2[l] = 0;
		}
		app.draw_chr_zoom = 100;
		// Rounds screen height up to a multiple of 60: 700 becomes 720. draw_chr_sub_sub clips
		// sprites at this line.
		app.draw_chr_line = (short)((screen_height + 59) / 60) * 60;
		app.draw_fall_line = 0;
		app.draw_chr_line_fall[0] = (app.draw_chr_line_fall[1] = (short)((screen_height + 59) / 60) * 60);
		app.draw_chr_zoom_fall[0] = (app.draw_chr_zoom_fall[1] = 100);
		app.draw_chr_zoom_idx = (app.draw_chr_zoom_idx_sub = -1);
		app.draw_fall_line_fall[0] = (app.draw_fall_line_fall[1] = 0);
		app.pshChr = (app.pshCnt = -1);
		app.eveChrCnt = 0;
		app.tboxIdx = -1;
		app.mov_vec = (app.mov_joy_old = 0);
		this.move_chr_init(app);
		app.player_walk_end_flg = app.player_walk_end_flg_bk;
		app.player_walk_end_flg_bk = 0;
		// Clears bit 8192 (mask -8193) in every map cell.
		for (int m = 0; m < app.map_size_x; m++)
		{
			for (int n = 0; n < app.map_size_y; n++)
			{
				app.map_data[m][n] &= -8193;
			}
		}
		app.next_sroll_init = 2;
		app.scr_x = (app.scr_y = -9999);
		app.add_scr_x = (app.add_scr_y = 0);
		app.ply_sub_jmp_flg_wait = 0;
		app.ply_chg_flg = (app.ply_sub_srp_flg = (app.ply_srp_flg = (app.ply_ent_flg = (app.ply_sub_jmp_vec = (app.ply_sub_mov_flg = (app.ply_sub_jmp_flg = (sbyte)(app.ply_sub_num = (app.ply_buf_chk = 0))))))));
		app.ply_act_flg = (app.ply_act_num = (app.old_ply_act_num = -1));
		app.ply_efe_dis = 0;
		app.chr_eve_num = (app.chr_eve_num_sub = -1);
		app.ply_jmp_cnt = 0;
		app.ply_hit_mst = 0;
		app.ply_srp_cnt = (app.ply_sub_srp_cnt = (app.ply_wit_cnt = 0));
		app.chr_eve_fal_siz = 0;
		if ((int)app.ply_efe_num != 5)
		{
			app.ply_efe_num = (app.ply_efe_cnt = -1);
			app.ply_efe_vec = (app.ply_efe_level = 0);
		}
		app.mag_atk_cnt = 0;
		app.not_mag_cnt = 0;
		app.worp_chr_idx = -1;
		app.ship_chr_idx = -1;
		app.ship_ori_idx = -1;
		app.bomb_chr_idx = -1;
		app.bom_act_pha = 0;
		// flo_start_idx is looked up from the map position held in scr_hensu[299] and
		// scr_hensu[300].
		app.flo_start_idx = get_map_item_num2(app, (int)app.scr_hensu[299], (int)app.scr_hensu[300], 0);
		app.lif_thw_flg = 0;
		app.mst_eve_cnt = (app.mst_eve_suc = 0);
		for (int num4 = 0; num4 < 20; num4++)
		{
			app.mst_eve_pat[num4] = 0;
		}
		for (int num5 = 0; num5 < 10; num5++)
		{
			app.brk_hit_atr[num5] = (app.brk_hit_cnt[num5] = 0);
		}
		for (int num6 = 0; num6 < 100; num6++)
		{
			app.worp_flg[num6] = 0;
		}
		app.scr_hensu[84] = -1;
		app.bk_talk_id = -1;
		app.now_hit_worp_idx = -1;
		app.now_hit_chr_num = -1;
		app.worpMukiSub = -1;
		app.worpPosXSub = (app.worpPosYSub = -1);
		app.worpPosAddX = (app.worpPosAddY = 0);
		this.ply_npc_init(app);
		app.worp_name_bk = -1;
		app.worp_bit_bk = -1;
		this.ply_next_pos_init(app);
		app.yuka_dam_posx = -1;
		app.yuka_dam_posy = -1;
		app.yuka_dam_ptn = -1;
		if (app.scr_hensu[1080] > 0)
		{
			app.yuka_dam_posx = (short)app.scr_hensu[1081];
			app.yuka_dam_posy = (short)app.scr_hensu[1082];
			app.yuka_dam_ptn = (short)app.scr_hensu[1080];
			app.scr_hensu[1080] = 0;
		}
		// A character left with a talk id gets its talk flag set to -1 and the id cleared.
		if (app.gchr_talk_id != -1)
		{
			app.gchr_talk_flg[app.gchr_talk_id] = -1;
			app.gchr_talk_id = -1;
		}
	}

	/// <summary>
	/// chr_make_pos_typ 0 makes gctrl_play_make use the character's own position.
	/// </summary>
	private void gctrl_game_init(gameSystem.GameLib app)
	{
		app.mst_lok_fall = 0;
		app.map_png_num = -1;
		app.worpMuki2 = 3;
		app.local_map_jmp = 0;
		app.chr_make_pos_typ = 0;
	}

	/// <summary>
	/// Places character num at its own position, or at the warp position when worp_char_make_set
	/// has set chr_make_pos_typ to 1 (reset here), then rounds down to a multiple of 15: x = 97
	/// becomes 90. Every position copy gets the same value, and the fixed-point move position is
	/// the position times 65536.
	/// </summary>
	private void gctrl_play_make(gameSystem.GameLib app, int num)
	{
		int num2 = (int)app.gchr_x[num];
		int num3 = (int)app.gchr_y[num];
		if (app.chr_make_pos_typ == 1)
		{
			num2 = (int)app.worpPosX;
			num3 = (int)app.worpPosY;
		}
		app.chr_make_pos_typ = 0;
		num2 = num2 / 15 * 15;
		num3 = num3 / 15 * 15;
		app.gchr_old_x[num] = (app.gchr_object_x[num] = (app.gchr_x[num] = (app.gchr_make_x[num] = (short)num2)));
		app.gchr_old_y[num] = (app.gchr_object_y[num] = (app.gchr_y[num] = (app.gchr_make_y[num] = (short)num3)));
		// The player character also gets ply_sub_num 114.
		if (num == app.plyIdx)
		{
			app.ply_sub_num = 114;
		}
		app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
		app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
		app.ply_fmov_muki[num] = app.gchr_muki[num];
		// Packs the low 6 bits of scr_hensu[299], shifted left 2, with scr_hensu[300]: 5 and 3
		// give 23. A scr_hensu[300] value above 3 overlaps the shifted bits.
		int num4 = ((int)app.scr_hensu[299] & 63) << 2 | (int)app.scr_hensu[300];
		app.scr_hensu[1424 + num] = (short)num4;
		app.scr_hensu[1426 + num] = app.gchr_x[num];
		app.scr_hensu[1428 + num] = app.gchr_y[num];
	}

	/// <summary>
	/// Syncs the fixed-point move position (times 65536) and height with the dot position, only for
	/// indexes 0 and 1.
	/// </summary>
	private void gctrl_play_pos_set(gameSystem.GameLib app, int num)
	{
		if (num < 2)
		{
			app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
			app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
			this.gchr_hig_get(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num]);
		}
	}

	/// <summary>
	/// Copies the facing into the fixed-point move record, only for indexes 0 and 1.
	/// </summary>
	private void gctrl_play_muki_set(gameSystem.GameLib app, int num)
	{
		if (num < 2)
		{
			app.ply_fmov_muki[num] = app.gchr_muki[num];
		}
	}

	private void worp_char_make_set(gameSystem.GameLib app)
	{
		app.chr_make_pos_typ = 1;
	}

	/// <summary>
	/// Moves pos by size along a direction code. When the low bit of muki equals cod, muki 0 or 3
	/// adds and 1 or 2 subtracts; otherwise, if bit 4 is set, a clear bit 2 subtracts and a set bit
	/// 2 adds; otherwise pos is unchanged.
	/// </summary>
	private short muki_pos_get2(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
	{
		if ((muki & 1) == cod)
		{
			if ((muki + 1 & 2) == 0)
			{
				pos += (short)size;
			}
			else
			{
				pos -= (short)size;
			}
		}
		else if ((muki & 4) != 0)
		{
			if ((muki & 2) == 0)
			{
				pos -= (short)size;
			}
			else
			{
				pos += (short)size;
			}
		}
		return pos;
	}

	/// <summary>
	/// Sum of absolute x and y differences: (1, 2) to (4, 0) gives 5.
	/// </summary>
	private int sub_dis_get2(gameSystem.GameLib app, int x1, int y1, int x2, int y2)
	{
		int num = x1 - x2;
		if (num < 0)
		{
			num *= -1;
		}
		int num2 = y2 - y1;
		if (num2 < 0)
		{
			num2 *= -1;
		}
		return num + num2;
	}

	/// <summary>
	/// Splits speed spd into x and y parts with mulFX on the cosine and sine of deg; y is negated,
	/// so a positive sine gives a negative y speed.
	/// </summary>
	private void chr_spd_set(gameSystem.GameLib app, int num, short deg, int spd)
	{
		app.gchr_spd_x[num] = this.mulFX(app, spd, (int)this.cos_get(deg));
		app.gchr_spd_y[num] = (short)(this.mulFX(app, spd, (int)this.sin_get(deg)) * -1);
	}

	/// <summary>
	/// Same split as chr_spd_set, stored in the projectile slot.
	/// </summary>
	private void tama_spd_set(gameSystem.GameLib app, int num, short deg, int sped)
	{
		app.tama_spd_x[num] = this.mulFX(app, sped, (int)this.cos_get(deg));
		app.tama_spd_y[num] = (short)(this.mulFX(app, sped, (int)this.sin_get(deg)) * -1);
	}

	/// <summary>
	/// Finds a projectile slot with tama_flg 0, resets its fields and marks it used with flag 1.
	/// Only slot 0 is searched, so the result is 0, or -1 when that slot is busy.
	/// </summary>
	private int tama_make(gameSystem.GameLib app)
	{
		int num = -1;
		for (int i = 0; i < 1; i++)
		{
			if (app.tama_flg[i] == 0)
			{
				num = i;
				break;
			}
		}
		if (num != -1)
		{
			app.tama_near_search_cnt[num] = 0;
			app.tama_near_search_deg[num] = -1;
			app.tama_lv[num] = 0;
			app.tama_flg[num] = 1;
			app.tama_next[num] = 0;
			app.tama_tim[num] = 0;
			app.tama_sch[num] = -1;
			app.tama_ofs_chr[num] = -1;
			app.tama_img[num] = 60;
			app.tama_zan_pat[num] = -1;
			app.tama_zan_pat2[num] = -1;
			app.tama_zof_x[num] = 0;
			app.tama_zof_y[num] = 0;
			app.tama_deg_add[num] = 0;
			app.tama_blink[num] = 0;
			app.tama_height[num] = 0;
			app.tama_map_not_hit_cnt[num] = 1;
			app.tama_efe[num] = 99;
			app.tama_img_pat_base[num] = 0;
			app.tama_wait[num] = 0;
			app.tama_life_cnt[num] = 0;
			app.tama_make_chr[num] = 0;
			app.tama_alpha[num] = 100;
			app.tama_zoom[num] = 100;
			app.tama_search_wait[num] = 0;
			app.tama_search_dis[num] = 0;
			app.tama_data[num] = 0;
		}
		return num;
	}

	/// <summary>
	/// Creates a motionless projectile at dot position (posX, posY) lasting tim. The stored
	/// position is scaled by 32, and height is the low 4 bits of the map height at cell (posX / 60,
	/// posY / 60). Flags 2, 16, 32 and flg join the 1 set by tama_make. Returns the slot or -1.
	/// </summary>
	private int time_tama_make(gameSystem.GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg)
	{
		int num = this.tama_make(app);
		if (num != -1)
		{
			app.tama_x[num] = (int)posX * 32;
			app.tama_y[num] = (int)posY * 32;
			app.tama_size_x[num] = sizX;
			app.tama_size_y[num] = sizY;
			app.tama_str[num] = str;
			app.tama_height[num] = (sbyte)((int)app.map_dat_height[(int)(posX / 60)][(int)(posY / 60)] & 15);
			app.tama_spd[num] = (app.tama_spd_x[num] = (app.tama_spd_y[num] = 0));
			app.tama_tim[num] = tim;
			app.tama_flg[num] |= (ushort)(flg | 16 | 2 | 32);
			app.tama_near_search_cnt[num] = 1;
			app.tama_near_search_deg[num] = -1;
		}
		return num;
	}

	/// <summary>
	/// Draws at alpha 100 and zoom 100.
	/// </summary>
	private void draw_chr(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri)
	{
		this.draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
	}

	/// <summary>
	/// ChrPattern holds 4 bytes per pattern, with bytes 2 and 3 doubled giving width and height;
	/// byte 2 = 20 means 40 dots wide, so x moves left by 20 to centre it.
	/// </summary>
	private void draw_chr_center(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
	{
		int num = pat * 4;
		int num2 = (int)(this.ChrPattern[num + 2] & 255) * 2;
		int num3 = (int)(this.ChrPattern[num + 3] & 255) * 2;
		x -= num2 / 2;
		y -= num3 / 2;
		this.draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	private void draw_chr_sub(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
	{
		this.draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
	}

	/// <summary>
	/// Clips a character pattern to the view and queues it as a sprite. ChrPattern stores source x,
	/// y, width and height at half scale, which is why values are doubled here and halved again for
	/// SprReqSub. With zoomFlg 0 the pattern is trimmed at the left, right, top and draw_chr_line
	/// bottom, and skipped when nothing remains.
	/// </summary>
	private void draw_chr_sub_sub(gameSystem.GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
	{
		int num;
		int num2;
		int chr_disp_off_x = (int)app.chr_disp_off_x;
		int chr_disp_off_y = (int)app.chr_disp_off_y;
		int num7;
		int num6 = (int)app.draw_chr_line;
		int num4;
		// Priority below -10000 becomes -1, 0 becomes y so sprites sort by y, positive values gain
		// 9216, and -10000 to -1 pass through.
		if (pri < -10000)
		{
			pri = -1;
		}
		else if (pri >= 0)
		{
			if (pri == 0)
			{
				pri = y;
			}
			else
			{
				pri += 9216;
			}
		}
		pat *= 4;
		num4 = (int)this.ChrPattern[pat + 2] * 2;
		num2 = 0;
		if (zoomFlg == 0)
		{
			// Right clip: a 40-dot pattern at x = 500 in a 520-dot window is cut to 20 dots.
			if (x + num4 > app.scr_put_dot_size_x)
			{
				num4 = app.scr_put_dot_size_x - x;
				if (num4 <= 0)
				{
					return;
				}
			}
			else if (x + num4 <= 0)
			{
				return;
			}
			// Left clip: num2 counts the skipped source dots and x moves to 0.
			if (x < 0)
			{
				num2 = 0 - x;
				x = 0;
			}
		}
		num7 = (int)this.ChrPattern[pat + 3] * 2;
		num = 0;
		if (zoomFlg == 0)
		{
			// Bottom clip uses draw_chr_line rather than the window height.
			if (y + num7 > num6)
			{
				num7 = num6 - y;
				if (num7 <= 0)
				{
					return;
				}
			}
			else if (y + num7 <= 0)
			{
				return;
			}
			if (y < 0)
			{
				num = 0 - y;
				y = 0;
			}
		}
		// The view's screen offset is added after clipping, so clipping works in view coordinates.
		x += (int)app.scr_ofs_x;
		y += app.scr_ofs_y;
		// Below zoom 100 the sprite shifts to stay centred across and anchored at its bottom: a
		// 40-wide, 60-tall pattern at zoom 50 moves 10 dots right and 30 down. Zoom below 1 draws
		// nothing.
		if (zoomX < 100 || zoomY < 100)
		{
			if (zoomX < 1 || zoomY < 1)
			{
				return;
			}
			if (zoomFlg == 0)
			{
				x += num4 / 2 - (num4 / 2 - num2) * zoomX / 100;
				y += num7 - (num7 - num) * zoomY / 100;
			}
		}
		// Queued only when more than 1 dot remains each way and idx has an all_img entry other
		// than -1; source coordinates and size are halved and the zoom doubled for SprReqSub.
		if (num2 >= 0 && num >= 0 && num7 - num > 1 && num4 - num2 > 1 && idx != -1 && this.shared_data.all_img[idx] != -1)
		{
			this.SprReqSub(this.shared_data.all_img[idx], x, y, ((int)this.ChrPattern[pat] * 2 + num2 + chr_disp_off_x) / 2, ((int)this.ChrPattern[pat + 1] * 2 + num + chr_disp_off_y) / 2, (num4 - num2) / 2, (num7 - num) / 2, 0, 0, zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
		}
	}
}
