public partial class gameSystem
{
	// Condition of each scripted battle wait (scr_btl_wait_* slots 0..3): 1 the start of a turn,
	// 9 time up.
	int[] btl_wait_jyoken_typ = new int[4];

	/// <summary>
	/// Scripted battle events (btl_main phase 29): 1 when an armed wait of condition typ has come:
	/// at the start of a turn of battle slot scr_btl_wait_chr (99 any) its count scr_btl_wait_dat
	/// goes up, and when it reaches scr_btl_wait the wait is used up and its message
	/// scr_btl_wait_label goes to btl_eve_jmp_label, for phase 55 to show. The script arms the
	/// waits with %c(SLWAIT=chr,count,label)%.
	/// </summary>
	int btl_wait_jyoken_chk(gameSystem.GameLib app, int typ)
	{
		if (app.scr_btl_wait_idx == -1) return 0;
		for (int i = 0; i < 4; i++) {
			if (app.scr_btl_wait_label[i] < 0 || btl_wait_jyoken_typ[i] != typ) continue;
			if (app.scr_btl_wait_chr[i] != 99 && app.scr_btl_wait_chr[i] != app.btl_act_que_tbl[0]) continue;
			if (++app.scr_btl_wait_dat[i] < app.scr_btl_wait[i]) continue;
			app.btl_eve_jmp_label = app.scr_btl_wait_label[i];
			app.scr_btl_wait_label[i] = -1;
			app.scr_btl_wait_idx = -1;
			for (int j = 0; j < 4; j++) {
				if (app.scr_btl_wait_label[j] >= 0) app.scr_btl_wait_idx = (short)j;
			}
			return 1;
		}
		return 0;
	}

	void btl_wait_jyoken_reset(gameSystem.GameLib app)
	{
		app.scr_btl_wait_idx = -1;
		for (int i = 0; i < 4; i++) {
			app.scr_btl_wait_label[i] = -1;
			btl_wait_jyoken_typ[i] = 0;
		}
	}

	// 連戦ワーク初期化: no event message, target or deferred death; at the end of a battle the
	// waits it did not use go too.
	void btl_eve_work_init(gameSystem.GameLib app)
	{
		app.btl_eve_jmp_label = -1;
		app.btl_eve_target = -1;
		app.btl_dth_chr = -1;
		btl_wait_jyoken_reset(app);
	}

	/// <summary>
	/// The party runs (command slot 6, phase 12; only offered while btl_esc_flg allows it): the
	/// message shows, and the battle leaves through the escape exit, the actor's flag 8: phase 16
	/// fades out once the message has gone and phase 17 ends the battle (phase 47) with nothing won.
	/// </summary>
	void btl_escape_set(gameSystem.GameLib app)
	{
		btl_msg_log_clear(app);
		if (japan) {
			btl_msg_log_set(app, "うまく逃げ切れた！", string.Empty, KEY_DIR_18);
		} else {
			btl_msg_log_set(app, "The party got away!", string.Empty, KEY_DIR_18);
		}
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
		app.btl_pha = 16;
	}

	/// <summary>
	/// The battle's part of cock_wrt: in a battle, 2 asks for the party's status row (the bottom
	/// of the screen) and 2048 for the result window, which replaces the command buttons.
	/// </summary>
	void btl_cock_wrt(gameSystem.GameLib app, int bak_draw)
	{
		if (!GSYS.game_btl_flg) return;
		if ((bak_draw & 2) != 0) {
			ply_stat_one_draw_sub(app, -screen_ofx + scr_size_win_ofs_tbl[screen_type, 0], 547, 1);
		}
		if ((bak_draw & 2048) != 0) {
			btl_result_draw(app);
		}
	}

	/// <summary>
	/// The result window (cptDrw 2048, battle phase 19): what is left to pay of the experience,
	/// gold and skill points, each member's level with its level-ups, the skills learned
	/// (result_phase 4) and the items found (result_phase 2). A tap anywhere is the confirm key.
	/// It also plays the result's animations: a pending level of lvup_cnt is taken into the
	/// member's data when its lvup_ani has run out; a learned skill slides in (lvup_ani row 0 up
	/// to 8) and waits for the confirm; the item window opens in 4 frames (btlaniTime).
	/// </summary>
	void btl_result_draw(gameSystem.GameLib app)
	{
		int i, k, chr, y;
		string s;
		lvup_ani_ctrl(app);
		if ((app.result_phase & 2) != 0 && app.btlaniTime < 4) {
			app.btlaniTime++;
		}
		window_draw(app, 80, 40, 800, 140 + app.btl_ply_max * 56, 8);
		setFont(0, KEY_DIR_14);
		__setColor(app, 16777215);
		if (japan) {
			s = string.Format("経験値 {0}   ゴールド {1}   スキルポイント {2}", app.btl_get_exp + app.btl_get_exp_bonus, app.btl_get_gold + app.btl_get_gold_bonus, app.btl_get_skill_point + app.btl_get_skill_point_bonus);
		} else {
			s = string.Format("Exp {0}   Gold {1}   SP {2}", app.btl_get_exp + app.btl_get_exp_bonus, app.btl_get_gold + app.btl_get_gold_bonus, app.btl_get_skill_point + app.btl_get_skill_point_bonus);
		}
		drawStringCenter(s, 480, 70);
		for (i = 0; i < app.btl_ply_max; i++) {
			chr = app.scr_hensu[269 + i];
			y = 130 + i * 56;
			__setColor(app, 16777215);
			_drawString(get_chr_name(app, chr), 120, y);
			_drawString(string.Format("Lv {0}", app.scr_hensu[770 + chr] + 1), 360, y);
			__setColor(app, 16776960);
			if (app.result_phase == 4) {
				if (app.lvup_ani[0][i] == 8 && app.get_skill_tbl_idx[i] < now_get_skill_max(app, i)) {
					k = app.btl_get_skill[i][app.get_skill_tbl_idx[i]] - 1;
					_drawString(japan ? skill_name_tbl[k] + "を覚えた！" : "Learned " + e_skill_name_tbl[k] + "!", 480, y);
				}
			} else {
				for (k = 0; k < 4; k++) {
					if (app.lvup_ani[k][i] > 0) {
						if ((app.result_phase & 1) != 0) {
							_drawString(japan ? "スキルレベルアップ！" : "Skill level up!", 480, y);
						} else {
							_drawString(japan ? "レベルアップ！" : "Level up!", 480, y);
						}
						break;
					}
				}
			}
		}
		if ((app.result_phase & 2) != 0 && app.btlaniTime >= 4) {
			y = 190 + app.btl_ply_max * 56;
			window_draw(app, 240, y, 480, 20 + get_item_draw_height(app) * 34, 8);
			__setColor(app, 16777215);
			drawStringCenter(japan ? "手に入れたアイテム" : "Items found", 480, y + 10);
			y += 44;
			for (i = 0; i < app.get_item_cnt; i++) {
				for (k = 0; k < i && app.getItem[k] != app.getItem[i]; k++) ;
				if (k < i) continue;
				int cnt = 0;
				for (k = i; k < app.get_item_cnt; k++) {
					if (app.getItem[k] == app.getItem[i]) cnt++;
				}
				drawStringCenter(string.Format("{0} x{1}", japan ? item_nam_tbl[app.getItem[i]] : e_item_nam_tbl[app.getItem[i]], cnt), 480, y);
				y += 34;
			}
		}
		sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
	}

	/// <summary>
	/// One frame of the level-up animations of the result. lvup_cnt holds the levels won and not
	/// yet taken: row 0 the character's level while the experience is paid (result_phase 0), then,
	/// with the skill points (result_phase 1), rows 0..3 the levels of the attributes of the
	/// member's four slots (scr_hensu[864 + chr * 4 + row]). A level is taken when the row's
	/// lvup_ani has run out: the level is written (scr_hensu[770 + chr], its stats by lvup_dat_set;
	/// an attribute's at 896 + chr + attribute * 8, with the skills it teaches) and lvup_ani runs
	/// again. In result_phase 4 row 0 shows the member's next learned skill instead.
	/// </summary>
	void lvup_ani_ctrl(gameSystem.GameLib app)
	{
		int i, k, chr, zoku;
		for (i = 0; i < app.btl_ply_max; i++) {
			chr = app.scr_hensu[269 + i];
			if (app.result_phase == 4) {
				if (app.get_skill_tbl_idx[i] < now_get_skill_max(app, i) && app.lvup_ani[0][i] < 8) {
					app.lvup_ani[0][i]++;
				}
				continue;
			}
			for (k = 0; k < 4; k++) {
				if (app.lvup_ani[k][i] > 0) {
					app.lvup_ani[k][i]--;
				} else if (app.lvup_cnt[k][i] > 0) {
					app.lvup_cnt[k][i]--;
					app.lvup_ani[k][i] = 20;
					if ((app.result_phase & 1) == 0) {
						app.scr_hensu[770 + chr]++;
						lvup_dat_set(app, chr, 1);
					} else {
						zoku = app.scr_hensu[864 + chr * 4 + k];
						app.scr_hensu[896 + chr + zoku * 8]++;
						magic_master_chk(app, i, zoku);
					}
				}
			}
		}
	}

	// 陣形: cells are row * 3 + column of the 3 x 3 grid, one per party slot; formation 0 is free.
	static readonly short[][] jinkei_pos_tbl = {
		new short[] { 0, 1, 2, 3, 4 },
		new short[] { 0, 3, 6, 4, 5 },
		new short[] { 1, 3, 5, 6, 8 },
		new short[] { 1, 4, 7, 3, 5 },
		new short[] { 0, 2, 4, 6, 8 },
		new short[] { 3, 4, 5, 1, 7 },
		new short[] { 0, 1, 2, 4, 7 },
		new short[] { 6, 7, 8, 4, 1 },
		new short[] { 1, 3, 4, 5, 7 },
		new short[] { 0, 4, 8, 3, 7 },
		new short[] { 2, 4, 6, 5, 7 },
		new short[] { 3, 6, 7, 8, 5 },
		new short[] { 0, 1, 3, 4, 8 },
		new short[] { 6, 7, 8, 3, 5 },
	};

	/// <summary>
	/// Keeps party slots 0..4 and their cells, to be put back by reset_back_jinkei_pos.
	/// </summary>
	void back_jinkei_pos(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++) {
			app.jinkei_pos_buf[i][0] = app.scr_hensu[269 + i];
			app.jinkei_pos_buf[i][1] = (short)((app.scr_hensu[269 + i] >= 0) ? app.scr_hensu[554 + app.scr_hensu[269 + i]] : -1);
		}
	}

	void reset_back_jinkei_pos(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++) {
			if (app.jinkei_pos_buf[i][0] >= 0 && app.jinkei_pos_buf[i][1] >= 0) {
				app.scr_hensu[554 + app.jinkei_pos_buf[i][0]] = app.jinkei_pos_buf[i][1];
			}
		}
	}

	/// <summary>
	/// Places the party in formation jinkei; formation 0 puts back the kept layout.
	/// </summary>
	void now_jinkei_pos_chg(gameSystem.GameLib app, int jinkei)
	{
		if (jinkei <= 0 || jinkei >= jinkei_pos_tbl.Length) {
			reset_back_jinkei_pos(app);
			return;
		}
		for (int i = 0; i < 5; i++) {
			if (app.scr_hensu[269 + i] >= 0) {
				app.scr_hensu[554 + app.scr_hensu[269 + i]] = jinkei_pos_tbl[jinkei][i];
			}
		}
	}

	/// <summary>
	/// The formation the current layout matches, or 0.
	/// </summary>
	int now_pos_jinkei_chg(gameSystem.GameLib app)
	{
		int i;
		for (int j = 1; j < jinkei_pos_tbl.Length; j++) {
			for (i = 0; i < 5; i++) {
				if (app.scr_hensu[269 + i] >= 0 && app.scr_hensu[554 + app.scr_hensu[269 + i]] != jinkei_pos_tbl[j][i]) break;
			}
			if (i == 5) return j;
		}
		return 0;
	}
}
