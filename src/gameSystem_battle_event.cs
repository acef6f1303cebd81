/*
 * Holds battle-event helpers that work on the state in the GameLib arrays passed as app. They set
 * or clear a formation type, step scripted waypoint moves for each battle character, reset
 * per-character offsets, and project a 3D object into screen coordinates.
 */
using UnityEngine;

public partial class gameSystem {
	private void btl_jinkei_chk(GameLib app){
		if (app.player_max >= 5) {
			app.btl_jinkei_type = app.scr_hensu [1000];
			int i;
			for (i = 0; i < app.btl_ply_max; i++) {
				if (app.btl_chr_hp [i] <= 0 || (app.btl_chr_flg [i] & 0x01080000) != 0 || (app.btl_chr_stat [i] & 0x0C00) != 0)
				break;
			}
			// The scan breaks early when a player is at 0 HP or has one of the checked flag or
			// status bits. In that case, with the 173 check at 0, the formation and bit 0x02 are
			// cleared for all players.
			if (i != app.btl_ply_max && (all_chr_wep_chk(app, 173) == 0)) {
				app.btl_jinkei_type = 0;
				for (i = 0; i < app.btl_ply_max; i++)
					app.btl_chr_flg3 [i] &= ~0x02;
			} else {
				if (app.btl_jinkei_type != 0) {
					for (i = 0; i < app.btl_ply_max; i++) {
						if (ace_soubi_chk (app, i, 356) != 0)
						app.btl_chr_flg3 [i] |= 0x02;
					}
				}
			}
		}
	}
	private void RunBattleEventMoves(GameLib app){
		chr_move_set (app);	//動作予約
		for (int i = 0; i < app.btl_chr_max; i++) {
			int j;
			int m;
			/*--- 配置操作 ---*/
			if (i < app.btl_ply_max) {
				// Players take their move slot from scr_hensu[269 + i], where negative means none,
				// plus 210. Enemies use 220 plus their enemy index, so i = btl_ply_max + 2 gives
				// 222.
				m = app.scr_hensu [269 + i];
				if (m < 0)
				continue;
				m += 210;
			} else
			m = 220 + (i - app.btl_ply_max);
			j = move_chr_chk (app, m);	
			// A pending request (slot 0 not -1) blocks new waypoints until it ends.
			if (j < 0 || app.btl_chr_move_req_mode [i] [0] != -1)
			continue;
			if (app.move_wait_time [j] > 0) {
				app.move_wait_time [j]--;
				continue;
			}
			if (app.move_pos_idx [j] < app.move_pos_cnt [j]) {
				int a, b, spd;
				int tx, ty, move_time;
				int unit;
				int chx = app.btl_chr_cen_x [i] + app.btl_chr_move_x [i];
				int chy = app.btl_chr_cen_y [i] + app.btl_chr_move_y [i];
				a = app.move_pos_x [j] [app.move_pos_idx [j]];
				b = app.move_pos_y [j] [app.move_pos_idx [j]];
				spd = app.move_spd [j] [app.move_pos_idx [j]];
				move_time = 1;
				// Walk time is distance divided by speed, with speed kept at least 1. For example,
				// 50 / 8 gives 6 frames, with a minimum of 1.
				if (app.move_jmp [j] [app.move_pos_idx [j]] == 0) {
					tx = sub_dis_get_light(app,a, b, chx, chy);
					if(spd <= 0)
						spd = 1;
					move_time = tx / spd;
					if(move_time <= 0)
						move_time = 1;
				}
				if(chx != a || chy != b)
					chr_move_req(app,i,a,b,0,move_time,0,0);
				app.move_wait_time [j] = app.move_wait [j] [app.move_pos_idx [j]];
				unit = app.move_ptn_num [j] [app.move_pos_idx [j]];
				// -1 keeps the pattern, 0 clears the override, and any other value sets it.
				if(unit != -1) {
					if(unit == 0)
						app.btl_chr_ptn_chg[i] = -1;
					else
						app.btl_chr_ptn_chg [i] = (short)unit;
				}
				app.move_pos_idx [j]++;
				// chx and chy are the pre-request position, so this kill only fires when the
				// character already stood on the last point.
				if (app.move_lop_flg [j] == 0 && app.move_wait_time [j] == 0
					&& app.move_pos_idx [j] >= app.move_pos_cnt [j] && (chx == a && chy == b)) {
					move_chr_kill(app,m);	
				}
			} else {
				if (app.move_lop_flg [j] != 0)
				app.move_pos_idx [j] = 0;
				else
				move_chr_kill (app, m);	
			}
		}
	}
	private void btl_eve_reset(GameLib app){
		for (int i = 0; i < app.btl_chr_max; i++) {
			app.btl_chr_move_x [i] = 0;
			app.btl_chr_move_y [i] = 0;
			app.btl_chr_ptn_chg[i] = -1;
		}
	}
	private void btl_chr_2d_pos_set(GameLib app,int idx,int obj_idx){
		Vector3 pos = new Vector3 (0, 0, 0);
		pos = gcam.camera.WorldToViewportPoint (GSYS.cobj_data_obj [obj_idx].transform.position);
		app.btl_chr_down_x [idx] = (short)(pos.x * screen_width);
		// The viewport y axis points up, so it is flipped. For example, 0.25 at height 480 gives
		// 360.
		app.btl_chr_down_y [idx] = (short)((1f - pos.y) * screen_height);
		app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
		app.btl_chr_cen_y[idx] = (short)(app.btl_chr_down_y [idx] - (app.btl_chr_height [idx] >> 1));
	}
}
