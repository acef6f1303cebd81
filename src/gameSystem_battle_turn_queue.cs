public partial class gameSystem{

	/// <summary>
	/// Starts from the base damage in a long and applies a fixed chain of percentage cuts, boosts
	/// and multipliers, then casts the result back to int. Mode 0 uses the str and def buffs, mode
	/// 1 uses the mnd and mdef buffs, and any other mode goes straight to the shared steps. Each
	/// step truncates with integer division, so the order of the steps changes the result.
	/// </summary>
	private int add_para_hosei_dam_get(GameLib app, int use_idx, int target_idx, int damage, int mode)
	{
		long dam = damage;
		if (mode == 0) {
			if (app.btl_chr_add_str [use_idx] + app.btl_chr_add_str2 [use_idx] != 0) {
				if (app.btl_chr_add_str [use_idx] + app.btl_chr_add_str2 [use_idx] > 0) {
					// A positive attacker total counts add_str twice: add_str 10 and add_str2 5
					// give 25%, so 200 becomes 250. A negative total uses the plain sum, so -10
					// turns 200 into 180.
					dam += dam * ((app.btl_chr_add_str [use_idx] << 1) + app.btl_chr_add_str2 [use_idx]) / 100;
				} else {
					dam += dam * (app.btl_chr_add_str [use_idx] + app.btl_chr_add_str2 [use_idx]) / 100;
				}
			}
			if ((app.btl_chr_flg2 [use_idx] & 33554432) != 0) {
				dam /= 2;
			}
			// When skill column 8 is 174, the target's def buffs are ignored unless their total is
			// negative. A negative total is still applied and raises the damage. A def total of 20
			// turns 250 into 200.
			if (skill_data_tbl [app.skillIdxSta] [8] != 174 || app.btl_chr_add_def [target_idx] + app.btl_chr_add_def2 [target_idx] < 0) {
				if (app.btl_chr_add_def [target_idx] + app.btl_chr_add_def2 [target_idx] != 0) {
					dam -= dam * (app.btl_chr_add_def [target_idx] + app.btl_chr_add_def2 [target_idx]) / 100;
				}
			}
			if ((app.btl_chr_flg2 [target_idx] & 33554432) != 0) {
				dam *= 2;
			}
			if (app.btl_jinkei_type == 5) {
				if (target_idx < app.btl_ply_max || use_idx < app.btl_ply_max) {
					dam += dam * 2 / 10;
				}
			}
			// leader_kouka picks at most one adjustment from each pair: 0 and 1 here, 2 and 3 in
			// mode 1, and 4 and 5 in the shared steps. Each one is +25% for an attacker at or
			// above btl_ply_max, or -25% for a target at or above it.
			if (app.leader_kouka == 0 && use_idx >= app.btl_ply_max) {
				dam += dam / 4;
			} else if (app.leader_kouka == 1 && target_idx >= app.btl_ply_max) {
				dam -= dam / 4;
			}
		} else if (mode == 1) {
			if (app.btl_chr_add_mnd [use_idx] + app.btl_chr_add_mnd2 [use_idx] != 0) {
				if (app.btl_chr_add_mnd [use_idx] + app.btl_chr_add_mnd2 [use_idx] > 0) {
					dam += dam * ((app.btl_chr_add_mnd [use_idx] << 1) + app.btl_chr_add_mnd2 [use_idx]) / 100;
				} else {
					dam += dam * (app.btl_chr_add_mnd [use_idx] + app.btl_chr_add_mnd2 [use_idx]) / 100;
				}
			}
			if (app.btl_chr_add_mdef [target_idx] + app.btl_chr_add_mdef2 [target_idx] != 0) {
				// Column 8 equal to 220 ignores a non-negative mdef total. Unlike the attacker
				// side, a negative mdef total counts add_mdef twice: add_mdef -10 with add_mdef2 0
				// gives -20%, so 100 becomes 120.
				if (skill_data_tbl [app.skillIdxSta] [8] != 220 || app.btl_chr_add_mdef [target_idx] + app.btl_chr_add_mdef2 [target_idx] < 0) {
					if (app.btl_chr_add_mdef [target_idx] + app.btl_chr_add_mdef2 [target_idx] < 0) {
						dam -= dam * ((app.btl_chr_add_mdef [target_idx] << 1) + app.btl_chr_add_mdef2 [target_idx]) / 100;
					} else {
						dam -= dam * (app.btl_chr_add_mdef [target_idx] + app.btl_chr_add_mdef2 [target_idx]) / 100;
					}
				}
			}
			if (app.btl_jinkei_type == 7 && target_idx < app.btl_ply_max) {
				dam += dam * 2 / 10;
			}
			if (ace_soubi_chk (app, use_idx, 378) != 0 && (skill_data_tbl [app.skillIdxSta] [1] & 2) != 0) {
				dam *= 3;
			}
			if (app.leader_kouka == 2 && use_idx >= app.btl_ply_max) {
				dam += dam / 4;
			} else if (app.leader_kouka == 3 && target_idx >= app.btl_ply_max) {
				dam -= dam / 4;
			}
		}
		// Subtracting dam >> 1 rounds the halved value up, so 7 becomes 4, while dam /= 2
		// elsewhere rounds down.
		if (target_idx >= app.btl_ply_max && mode == 0 && (app.btl_chr_flg2 [target_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 && (app.btl_chr_flg2 [target_idx] & int.MinValue) == 0) {
			dam -= dam >> 1;
		}
		if ((app.btl_chr_flg2 [target_idx] & 4) != 0) {
			// A target with flag 4 takes more damage from skills whose column 9 is 126, or from
			// skill index 143: double when column KEY_DIR_1 is 99, otherwise +50%. The column-9
			// value 179 percentage scaling applies only to targets without flag 4.
			if (skill_data_tbl [app.skillIdxSta] [9] == 126 || app.skillIdxSta == 143) {
				if (skill_data_tbl [app.skillIdxSta] [gameSystem.KEY_DIR_1] == 99) {
					dam += dam;
				} else {
					dam += dam / 2;
				}
			}
		} else if (skill_data_tbl [app.skillIdxSta] [9] == 179) {
			dam = dam * skill_data_tbl [app.skillIdxSta] [gameSystem.KEY_DIR_0] / 100;
		}
		if (app.leader_kouka == 4 && use_idx >= app.btl_ply_max) {
			dam += dam / 4;
		} else if (app.leader_kouka == 5 && target_idx >= app.btl_ply_max) {
			dam -= dam / 4;
		}
		if ((app.btl_chr_flg2 [use_idx] & 2048) != 0) {
			dam += dam * 30 / 100;
		}
		if ((app.btl_chr_flg2 [use_idx] & SYS_KEY_BUTTON_ON) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg2 [target_idx] & SYS_KEY_BUTTON_ON) != 0) {
			dam += dam;
		}
		if ((app.btl_chr_flg2 [use_idx] & 1048576) != 0) {
			dam += dam * 3;
		}
		if ((app.btl_chr_flg2 [target_idx] & 1048576) != 0) {
			dam += dam * 3;
		}
		if ((app.btl_chr_stat [use_idx] & 32768) != 0) {
			dam += dam * 30 / 100;
		} else if ((app.btl_chr_stat [use_idx] & SYS_KEY_BUTTON_ON) != 0) {
			dam -= dam >> 2;
		}
		if ((app.btl_chr_stat [target_idx] & 32768) != 0) {
			dam += dam * 30 / 100;
		}
		if ((app.btl_chr_flg2 [use_idx] & 8192) != 0) {
			dam *= 3;
		}
		// This runs only when attacker and target are on opposite sides of btl_ply_max. It then
		// doubles damage if the target's btl_chr_vector is non-zero.
		if (target_idx < app.btl_ply_max && use_idx >= app.btl_ply_max || target_idx >= app.btl_ply_max && use_idx < app.btl_ply_max) {
			if (app.btl_chr_vector [target_idx] != 0) {
				dam <<= 1;
			}
		}
		if (app.nakama_kougeki_flg) {
			dam >>= 1;
		}
		if (app.skl_combo_num > 0) {
			// Each full five combo steps add 10%: a combo of 12 gives 12/5 = 2, so +20%, while a
			// combo of 4 adds nothing.
			dam += dam * (app.skl_combo_num / 5) / 10;
		}
		if (app.btl_jinkei_type == 6 && use_idx < app.btl_ply_max && app.btl_chr_pos [use_idx] == 0) {
			dam += dam * 2 / 10;
		} else if (app.btl_jinkei_type == 8 && target_idx < app.btl_ply_max) {
			dam += dam * 2 / 10;
		}
		// Every call takes one branch or the other. A target matching skl_fast_area gets +10%,
		// looked up through btl_chr_area for low indices and through area_emy_idx_get for high
		// ones. Any other target gets -10%.
		if (target_idx < app.btl_ply_max && app.skl_fast_area == app.btl_chr_area [target_idx] || target_idx >= app.btl_ply_max && area_emy_idx_get (app, app.skl_fast_area) == target_idx) {
			dam += dam / 10;
		} else {
			dam -= dam / 10;
		}
		// For btl_com_dat 9 or 2, the three halvings stack, so a target meeting all three
		// conditions takes an eighth.
		if (app.btl_com_dat == 9 || app.btl_com_dat == 2) {
			if ((app.btl_chr_flg2 [target_idx] & 131072) != 0) {
				dam >>= 1;
			}
			if (skill_data_tbl [app.skillIdxSta] [9] == 160 && !app.btl_esc_flg) {
				dam >>= 1;
			}
			if (chr_amr_chk (app, target_idx, 233) != 0) {
				dam >>= 1;
			}
		}
		if (skill_data_tbl [app.skillIdxSta] [8] == 189 || skill_data_tbl [app.skillIdxSta] [9] == 189) {
			if (app.btl_chr_pos [target_idx] != 0) {
				dam >>= 1;
			}
		}
		if ((app.btl_chr_flg [use_idx] & 8388608) != 0 && app.btl_act_que_tbl [0] == use_idx) {
			dam += dam;
		}
		if (chr_wep_chk (app, use_idx, 110) != 0 && app.btl_jinkei_type == 0) {
			dam *= 2;
		}
		if (ace_soubi_chk (app, use_idx, 355) != 0 || ace_soubi_chk (app, target_idx, 355) != 0) {
			dam *= 2;
		}
		if (ace_soubi_chk (app, use_idx, 357) != 0 && target_idx >= app.btl_ply_max && app.btl_mst_zoku [target_idx - app.btl_ply_max] == 1) {
			dam += dam * 5 / 10;
		}
		if (ace_soubi_chk (app, target_idx, 363) != 0 && (app.btl_chr_flg2 [use_idx] & 4) != 0) {
			dam /= 2;
		}
		if (app.bcombo_ply_flg) {
			dam /= 2;
		}
		// dam_req_num lives on app and only grows here, so repeated calls with these skills lose
		// 5% more each time; at dam_req_num 2 the cut is 10%. Skill 214 raises the count on every
		// call, while 197 raises it only when the target equals dam_req_idx.
		if (app.skillIdxSta < 84) {
			if (skill_data_tbl [app.skillIdxSta] [9] == 214) {
				dam -= dam * (5 * app.dam_req_num) / 100;
				app.dam_req_num++;
			} else if (skill_data_tbl [app.skillIdxSta] [9] == 197) {
				dam -= dam * (5 * app.dam_req_num) / 100;
				if (app.dam_req_idx == target_idx) {
					app.dam_req_num++;
				}
			}
		}
		// Working in long keeps products such as dam * 30 and dam * 3 from overflowing int before
		// this cast.
		return (int)dam;
	}
	/// <summary>
	/// Expands name codes one character at a time. "%P" followed by a digit below 5 becomes
	/// ply_name_tbl[digit], and "%I" followed by a digit maps that slot to a character number
	/// before the lookup. If the digit is out of range, only the '%' is kept and the letter and
	/// digit are dropped. After any other letter, pos is stepped back so that letter is copied as
	/// ordinary text. An empty input returns an empty string, so "%P0 wins" becomes the first name
	/// plus " wins".
	/// </summary>
	private string get_pname_chg(GameLib app, string name)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		string result = string.Empty;
		string part;
		int num = -1;
		if (name != string.Empty) {
			int pos;
			int len = name.Length;
			for (pos = 0; pos < len; pos++) {
				part = name.Substring (pos, 1);
				if (part == "%") {
					pos++;
					switch (name [pos]) {
					case 'P':
						pos++;
						num = int.Parse (name.Substring (pos, 1));
						if (num < 5) {
							part = app.ply_name_tbl [num];
						}
						break;
					case 'I':
						pos++;
						num = int.Parse (name.Substring (pos, 1));
						if (num < app.player_max) {
							// scr_hensu[269 + slot] holds the character number for a slot, the
							// same mapping btl_attack_dat_set applies to the head of the action
							// queue.
							num = app.scr_hensu [269 + num];
							part = app.ply_name_tbl [num];
						}
						break;
					default:
						pos--;
						break;
					}
				}
				builder.Append (part);
			}
			result = builder.ToString ();
		}
		return result;
	}
	/// <summary>
	/// Character numbers below 5 read the editable names directly. Other numbers come from the
	/// Japanese or other-language table according to japan, passed through get_pname_chg so
	/// embedded % codes are expanded.
	/// </summary>
	private string get_chr_name(GameLib app, int chr_no)
	{
		if (chr_no < 5) {
			return app.ply_name_tbl [chr_no];
		}
		string chrName;
		if (japan) {
			chrName = get_pname_chg (app, chr_name_tbl [chr_no]);
		} else {
			chrName = get_pname_chg (app, e_chr_name_tbl [chr_no]);
		}
		return chrName;
	}
	/// <summary>
	/// Rebuilds a name from scr_flg, where each character owns 20 entries starting at 1042 + chr_no
	/// * 20, so chr_no 2 starts at 1082. The ten two-entry slots each hold the low and high byte of
	/// a name_str_tbl code. Code -1 marks an empty slot, and codes 67 and above skip the next slot,
	/// because name_data_set gives them two.
	/// </summary>
	private void name_str_set(GameLib app, int chr_no)
	{
		app.ply_name_tbl [chr_no] = string.Empty;
		int slot;
		int baseIdx = 1042 + chr_no * 10 * 2;
		for (slot = 0; slot < 10; slot++) {
			// Masking each byte with 255 undoes sign extension, so a slot cleared to -1, -1 gives
			// 0xFFFF, which the short cast reads back as -1.
			short code = (short)(app.scr_flg [baseIdx + slot * 2] & 255 | (app.scr_flg [baseIdx + slot * 2 + 1] & 255) << 8);
			if (code != -1) {
				app.ply_name_tbl [chr_no] += name_str_tbl [code];
				if (code >= 67) {
					slot++;
				}
			}
		}
	}
	/// <summary>
	/// Inverse of name_str_set: it first clears all ten slots to -1, then stores each character's
	/// name_str_tbl position. Characters not found are skipped. Writing stops after ten slots, and
	/// codes of 67 or more use two slots, so fewer of them fit.
	/// </summary>
	private void name_data_set(GameLib app, string name, int chr_no)
	{
		int pos = 0;
		int code = 0;
		int baseIdx = 1042 + chr_no * 10 * 2;
		for (pos = 0; pos < 10; pos++) {
			app.scr_flg [baseIdx + pos * 2] = -1;
			app.scr_flg [baseIdx + pos * 2 + 1] = -1;
		}
		int len = name.Length;
		int slot = 0;
		for (pos = 0; pos < len && slot < 10; pos++) {
			code = name_str_tbl.IndexOf (name [pos].ToString ());
			if (code >= 0) {
				app.scr_flg [baseIdx + slot * 2] = (sbyte)(code & 255);
				app.scr_flg [baseIdx + slot * 2 + 1] = (sbyte)(code >> 8 & 255);
				slot++;
				if (code >= 67) {
					slot++;
				}
			}
		}
	}
	/// <summary>
	/// Returns the text unchanged.
	/// </summary>
	private string get_quest_setumei_chg(GameLib app, string name)
	{
		return name;
	}
	/// <summary>
	/// Replaces "&amp;P" plus a digit with a name only when title_jump is 0, the digit is at most
	/// scr_hensu[KEY_DIR_19], and the digit is below 5. In every other case it writes full-width
	/// question marks when japan is set and ASCII ones otherwise. After an '&amp;' not followed by
	/// 'P', the next character is consumed and num keeps its last value, starting at 0.
	/// </summary>
	private string get_tut_pname_chg(GameLib app, string name)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		string result = string.Empty;
		string part;
		int num = 0;
		if (name != string.Empty) {
			int pos;
			int len = name.Length;
			for (pos = 0; pos < len; pos++) {
				part = name.Substring (pos, 1);
				if (part == "&") {
					pos++;
					if (name [pos] == 'P') {
						pos++;
						num = int.Parse (name.Substring (pos, 1));
					}
					if (app.title_jump == 0 && num <= app.scr_hensu [gameSystem.KEY_DIR_19]) {
						if (num < 5) {
							part = app.ply_name_tbl [num];
						} else if (japan) {
							part = "？？？";
						} else {
							part = "???";
						}
					} else if (japan) {
						part = "？？？";
					} else {
						part = "???";
					}
				}
				builder.Append (part);
			}
			result = builder.ToString ();
		}
		return result;
	}
	/// <summary>
	/// Has no body, so calls to it change nothing.
	/// </summary>
	private void mini_map_point_set(GameLib app, int x, int y, int size_x, int size_y, int mode)
	{
	}
	/// <summary>
	/// Sets up a plain attack for the character at the head of the action queue. It resets the
	/// skill index to 0, loads the animation timers and wait, sets btl_com_dat to 1 and btl_pha to
	/// 4, sets bit 2 of the actor's btl_chr_flg, and adds 10 to the skill gauge of the actor's
	/// character number.
	/// </summary>
	private void btl_attack_dat_set(GameLib app)
	{
		int weaponAttr = -1;
		int chrNo = app.scr_hensu [269 + app.btl_act_que_tbl [0]];
		if (app.scr_hensu [530 + app.scr_hensu [269 + app.btl_act_que_tbl [0]]] >= 90) {
			weaponAttr = item_dat_tbl [(int)app.scr_hensu [530 + chrNo]] [1];
		}
		app.skillIdxSta = 0;
		sbyte aniTime = (sbyte)gameSystem.KEY_DIR_3;
		app.btlaniTime = aniTime;
		app.startbtlaniTime = aniTime;
		app.atk_btl_wait = 5;
		// Auto mode shortens btlaniTime to 9 and drops the wait, while startbtlaniTime keeps the
		// KEY_DIR_3 value.
		if (app.btl_auto_flg) {
			app.btlaniTime = 9;
			app.atk_btl_wait = 0;
			app.atk_auto_flg = true;
		} else {
			app.atk_auto_flg = false;
		}
		app.selBtl = 0;
		app.btl_com_dat = 1;
		app.btl_effect = gameSystem.KEY_DIR_1;
		app.btl_pha = 4;
		app.btl_chr_flg [(int)app.btl_act_que_tbl [0]] |= 2;
		bskill_gauge_add (app, app.scr_hensu [269 + app.btl_act_que_tbl [0]], 10);
	}
	/// <summary>
	/// Mode 0 advances the turn timers, and any other mode draws the turn bar with its icons and
	/// markers. Ticking happens only while act_chr_flg and kakure_end_flg are both false. Each pass
	/// subtracts every living character's effective speed from its counter until one reaches zero,
	/// after which act_chr_flg marks that someone can act.
	/// </summary>
	private void que_tbl_move_chk(GameLib app, int mode)
	{
		int idx, pos, tagPos, maxTime, loopCount, speed, tag;
		int widen = 0;
		int baseX;
		// The whole bar is shifted up by 7 pixels per step of btl_start_mov_wait.
		int slideY = app.btl_start_mov_wait * 7;
		bool zeroFound = false;
		if (mode != 0) {
			baseX = -screen_ofx + 142;
			// widen works out to screen_ofx, and the bar grows by twice that.
			widen = -screen_ofx * -1;
			fillRectRGB (baseX + 96, 4 - slideY, 576 + widen * 2, 60, 2133344919, 0, 1);
			draw_ptn (app, 343, baseX, 0 - slideY);
			draw_ptn (app, 344, baseX + 96, 0 - slideY);
			// The horizontal scale divides by KEY_DIR_6 before multiplying by 100, so it moves
			// only in whole multiples of 100%.
			draw_ptn_sub (app, 345, baseX + 96 + gameSystem.KEY_DIR_17, 0 - slideY, (574 + widen * 2 - gameSystem.KEY_DIR_17 - gameSystem.KEY_DIR_18 + gameSystem.KEY_DIR_6) / gameSystem.KEY_DIR_6 * 100, 100, 0);
			draw_ptn (app, 346, baseX + 96 + 580 + widen * 2 - gameSystem.KEY_DIR_19, 0 - slideY);
		}
		if (!app.act_chr_flg && !app.kakure_end_flg && mode == 0) {
			loopCount = 0;
			while (true) {
				// If someone is already at zero, this pass does no ticking and only rebuilds the
				// queue.
				zeroFound = act_que_time_cnt_zero_chk (app);
				if (!zeroFound) {
					for (idx = 0; idx < app.btl_chr_max; idx++) {
						if (app.btl_chr_hp [idx] > 0) {
							// Effective speed is agl + agl2 plus agl times the three add
							// percentages: agl 40, agl2 5 and adds of 10 give 49. Equipment 356
							// then gives +30% (63) when flg3 bit 2 is set, or -30% (35) when it is
							// not. Only when 356 is absent does leader_kouka 8 add KEY_DIR_3
							// percent for indices at or above btl_ply_max.
							speed = app.btl_chr_agl [idx] + app.btl_chr_agl2 [idx] + app.btl_chr_agl [idx] * (app.btl_chr_add_agl [idx] + app.btl_chr_add_agl2 [idx] + app.btl_chr_add_agl3 [idx]) / 100;
							if (ace_soubi_chk (app, idx, 356) != 0) {
								if ((app.btl_chr_flg3 [idx] & 2) != 0) {
									speed += speed * 3 / 10;
								} else {
									speed -= speed * 3 / 10;
								}
							} else if (app.leader_kouka == 8 && idx >= app.btl_ply_max) {
								speed += speed * gameSystem.KEY_DIR_3 / 100;
							}
							app.btl_act_que_time_cnt [idx] -= speed;
							// Flag 8192 subtracts the speed a second time, so that character's
							// counter falls twice as fast.
							if ((app.btl_chr_flg2 [idx] & 8192) != 0) {
								app.btl_act_que_time_cnt [idx] -= speed;
							}
							if (app.btl_act_que_time_cnt [idx] <= 0) {
								app.btl_act_que_time_cnt [idx] = 0;
							}
						}
					}
					// Sets act_chr_flg for the first living character that reached zero. The loop
					// then leaves through that flag.
					act_que_time_cnt_zero_chk (app);
				}
				que_tbl_reset (app);
				// Outside auto mode only one pass runs per call. In auto mode passes repeat until
				// someone is ready.
				if (app.act_chr_flg || zeroFound || !app.btl_auto_flg) {
					break;
				}
				loopCount++;
				// After 201 passes with nobody ready, for example when every speed is zero, the
				// flag is forced on so the loop cannot spin forever.
				if (loopCount > 200) {
					app.act_chr_flg = true;
					break;
				}
			}
		}
		if (mode != 0) {
			// maxTime is a full bar. An icon's x offset is barWidth * counter / maxTime, clamped
			// to the bar, so a counter at half of maxTime on a 539-pixel bar lands at 269. Drawing
			// from the back of the queue puts the head icon on top.
			maxTime = app.btl_act_stn_time * gameSystem.KEY_DIR_8;
			for (idx = app.btl_chr_max - 1; idx >= 0; idx--) {
				if (app.btl_chr_hp [(int)app.btl_act_que_tbl [idx]] > 0) {
					pos = (539 + -screen_ofx * -2 - widen) * app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] / maxTime;
					if (pos > 539 + -screen_ofx * -2 - widen) {
						pos = 539 + -screen_ofx * -2 - widen;
					}
					if (app.btl_act_que_tbl [idx] < app.btl_ply_max) {
						draw_ptn (app, 347 + app.scr_hensu [269 + app.btl_act_que_tbl [idx]], pos + (-screen_ofx + 240), 2 - slideY);
						if ((app.btl_chr_flg [(int)app.btl_act_que_tbl [idx]] & 4) != 0 && idx != 0) {
							draw_ptn (app, 421, pos + (-screen_ofx + 240) - 1, 1 - slideY);
						}
					} else {
						// Attribute 0 and attribute 3 share pattern 354.
						short[] zokuPtn = new short[]{354, 352, 353, 354};
						draw_ptn (app, zokuPtn [app.btl_mst_zoku [app.btl_act_que_tbl [idx] - app.btl_ply_max]], pos + (-screen_ofx + 240), gameSystem.KEY_DIR_22 - slideY);
						// For enemy numbers 156 through 161 whose agl is 0, the image one before
						// the usual one is drawn.
						if (app.btl_emy_no [app.btl_act_que_tbl [idx] - app.btl_ply_max] >= 156 && app.btl_emy_no [app.btl_act_que_tbl [idx] - app.btl_ply_max] < 162 && app.btl_chr_agl [(int)app.btl_act_que_tbl [idx]] == 0) {
							draw_ptn (app, 83 + app.btl_chr_img_no [(int)app.btl_act_que_tbl [idx]] - 1, pos + (-screen_ofx + 240), gameSystem.KEY_DIR_22 - slideY);
						} else {
							draw_ptn (app, 83 + app.btl_chr_img_no [(int)app.btl_act_que_tbl [idx]], pos + (-screen_ofx + 240), gameSystem.KEY_DIR_22 - slideY);
						}
						if ((app.btl_chr_flg [(int)app.btl_act_que_tbl [idx]] & 4) != 0 && idx != 0) {
							draw_ptn (app, 421, pos + (-screen_ofx + 240) - 1, gameSystem.KEY_DIR_21 - slideY);
						}
					}
				}
			}
			// In phases 4, 6 and 7, a blinking marker is drawn over each queue entry listed in
			// btl_tag_set_tbl. Only the first btl_chr_max - btl_chr_death queue entries are
			// checked.
			if (app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4) {
				if (app.sysTim % gameSystem.KEY_DIR_0 < 6 && app.Attack_Target != -1) {
					for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++) {
						for (tag = 0; tag < 200; tag++) {
							if (app.btl_act_que_tbl [idx] == app.btl_tag_set_tbl [tag]) {
								break;
							}
						}
						if (tag < 200) {
							tagPos = (539 + -screen_ofx * -2 - widen) * app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] / maxTime;
							if (tagPos > 539 + -screen_ofx * -2 - widen) {
								tagPos = 539 + -screen_ofx * -2 - widen;
							}
							if (app.btl_act_que_tbl [idx] < app.btl_ply_max) {
								draw_ptn (app, 422, tagPos + (-screen_ofx + 240) - 1, 1 - slideY);
							} else {
								draw_ptn (app, 422, tagPos + (-screen_ofx + 240) - 1, gameSystem.KEY_DIR_21 - slideY);
							}
						}
					}
				}
				// Previews where a head character with flag 4 would land after the chosen skill.
				// The delay is (column 4 - 10) tenths of a full bar, minus speed: column 4 of 15
				// with a full bar of 1000 gives 500, and speed 49 leaves 451. Armor 221 zeroes the
				// delay, and equipment 370 takes off 5 tenths but not below 0.
				if (app.btl_act_que_tbl [0] < app.btl_ply_max && (app.btl_chr_flg [(int)app.btl_act_que_tbl [0]] & 4) != 0 && app.btl_pha != 4) {
					speed = app.btl_chr_agl [(int)app.btl_act_que_tbl [0]] + app.btl_chr_agl2 [(int)app.btl_act_que_tbl [0]] + app.btl_chr_agl [(int)app.btl_act_que_tbl [0]] * (app.btl_chr_add_agl [(int)app.btl_act_que_tbl [0]] + app.btl_chr_add_agl2 [(int)app.btl_act_que_tbl [0]] + app.btl_chr_add_agl3 [(int)app.btl_act_que_tbl [0]]) / 100;
					if (ace_soubi_chk (app, app.btl_act_que_tbl [0], 356) != 0) {
						if ((app.btl_chr_flg3 [(int)app.btl_act_que_tbl [0]] & 2) != 0) {
							speed += speed * 3 / 10;
						} else {
							speed -= speed * 3 / 10;
						}
					}
					if (app.skillIdxSta >= 304) {
						pos = 0;
					} else {
						pos = skill_data_tbl [app.skillIdxSta] [4] - 10;
						if (chr_amr_chk (app, app.btl_act_que_tbl [0], 221) != 0) {
							pos = 0;
						} else if (ace_soubi_chk (app, app.btl_act_que_tbl [0], 370) != 0) {
							pos -= 5;
							if (pos < 0) {
								pos = 0;
							}
						}
						pos = pos * (app.btl_act_stn_time * gameSystem.KEY_DIR_8) / 10;
					}
					pos -= speed;
					if (pos < 0) {
						pos = 0;
					}
					pos = (539 + -screen_ofx * -2 - widen) * pos / maxTime;
					if (pos > 539 + -screen_ofx * -2 - widen - 10) {
						pos = 539 + -screen_ofx * -2 - widen - 10;
					}
					if (app.sysTim % gameSystem.KEY_DIR_0 < 6) {
						draw_ptn (app, 420, -screen_ofx + 240 + gameSystem.KEY_DIR_20 + pos, 0 - slideY);
					}
				}
			}
		}
	}
	/// <summary>
	/// Finds the first living character whose counter is at or below zero, sets its counter to 0,
	/// rebuilds the queue, sets act_chr_flg and returns true. It returns false and leaves the flag
	/// as it was when none is ready.
	/// </summary>
	private bool act_que_time_cnt_zero_chk(GameLib app)
	{
		int idx;
		bool found = false;
		for (idx = 0; idx < app.btl_chr_max; idx++) {
			if (app.btl_chr_hp [idx] > 0 && app.btl_act_que_time_cnt [idx] <= 0) {
				app.btl_act_que_time_cnt [idx] = 0;
				que_tbl_reset (app);
				app.act_chr_flg = true;
				found = true;
				break;
			}
		}
		return found;
	}
	/// <summary>
	/// Rebuilds btl_act_que_tbl by insertion sort over living characters, smallest counter first.
	/// Dead characters are not inserted, and entries past the living count keep their old values.
	/// The rebuild is skipped entirely while a tutorial wait is active.
	/// </summary>
	private void que_tbl_reset(GameLib app)
	{
		if (app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0) {
			return;
		}
		int chr, pos;
		int count = 1;
		app.btl_act_que_tbl [0] = -1;
		for (chr = 0; chr < app.btl_chr_max; chr++) {
			if (app.btl_chr_hp [chr] > 0) {
				if (app.btl_act_que_tbl [0] == -1) {
					app.btl_act_que_tbl [0] = (short)chr;
				} else {
					pos = count - 1;
					for (; pos >= 0; pos--) {
						// On a tie, shifting stops, so the later index goes after the equal one.
						// Counters 30, 10, 30 for indices 0, 1, 2 give the order 1, 0, 2.
						if (app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [pos]] == app.btl_act_que_time_cnt [chr]) {
							break;
						}
						if (app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [pos]] > app.btl_act_que_time_cnt [chr]) {
							app.btl_act_que_tbl [pos + 1] = app.btl_act_que_tbl [pos];
						} else {
							break;
						}
					}
					app.btl_act_que_tbl [pos + 1] = (short)chr;
					count++;
				}
			}
		}
		// When both sides have no living characters, the head becomes 0 instead of staying at -1.
		if (living_chr_get (app, 0) + living_chr_get (app, 1) == 0) {
			app.btl_act_que_tbl [0] = 0;
		}
	}
	/// <summary>
	/// Rescales counters so icons start spread along the bar, with W = 539 + 2 * screen_ofx. Each
	/// entry met, in queue order, is multiplied by (W - KEY_DIR_25 * slot) * 100 / W percent,
	/// truncated to a whole percent, with slot counting down from one below the larger side's size.
	/// Modes 0 and 1 scale only low or only high indices. Modes 2 and 3 first set one side
	/// absolutely, with slot counting up from 0, so its first entry in queue order starts at 0,
	/// then scale the other side.
	/// </summary>
	private void act_time_ini(GameLib app, int mode)
	{
		int idx;
		int slot = app.btl_ply_max;
		if (app.btl_ply_max < app.btl_emy_max) {
			slot = app.btl_emy_max;
		}
		slot--;
		if (mode == 0) {
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] < app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] * ((539 + -screen_ofx * -2 - gameSystem.KEY_DIR_25 * slot) * 100 / (539 + -screen_ofx * -2)) / 100;
					slot--;
				}
			}
		} else if (mode == 1) {
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] >= app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] * ((539 + -screen_ofx * -2 - gameSystem.KEY_DIR_25 * slot) * 100 / (539 + -screen_ofx * -2)) / 100;
					slot--;
				}
			}
		} else if (mode == 2) {
			slot = 0;
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] < app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_stn_time * gameSystem.KEY_DIR_8 * (gameSystem.KEY_DIR_25 * slot) / (539 + -screen_ofx * -2);
					slot++;
				}
			}
			slot = app.btl_emy_max - 1;
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] >= app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] * ((539 + -screen_ofx * -2 - gameSystem.KEY_DIR_25 * slot) * 100 / (539 + -screen_ofx * -2)) / 100;
					slot--;
				}
			}
		} else if (mode == 3) {
			slot = 0;
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] >= app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_stn_time * gameSystem.KEY_DIR_8 * (gameSystem.KEY_DIR_25 * slot) / (539 + -screen_ofx * -2);
					slot++;
				}
			}
			slot = app.btl_ply_max - 1;
			for (idx = 0; idx < app.btl_chr_max; idx++) {
				if (app.btl_act_que_tbl [idx] < app.btl_ply_max) {
					app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] = app.btl_act_que_time_cnt [(int)app.btl_act_que_tbl [idx]] * ((539 + -screen_ofx * -2 - gameSystem.KEY_DIR_25 * slot) * 100 / (539 + -screen_ofx * -2)) / 100;
					slot--;
				}
			}
		}
	}
	/// <summary>
	/// Moves chr_idx to the head of the queue by swapping it with the current head. It searches
	/// only the living part of the queue, and nothing changes when chr_idx is already at the head
	/// or is not found.
	/// </summary>
	private void chg_act_que_tbl(GameLib app, int chr_idx)
	{
		int idx;
		int found = 0;
		for (idx = 0; idx < app.btl_chr_max - app.btl_chr_death; idx++) {
			if (app.btl_act_que_tbl [idx] == chr_idx) {
				found = idx;
				break;
			}
		}
		if (found != 0 && idx < app.btl_chr_max - app.btl_chr_death) {
			short first = app.btl_act_que_tbl [0];
			app.btl_act_que_tbl [0] = app.btl_act_que_tbl [found];
			app.btl_act_que_tbl [found] = first;
		}
	}
	/// <summary>
	/// Counts living characters with none of the mask bits set in btl_chr_stat; a nonzero mode adds
	/// 8192 to the mask. A negative chr_idx counts indices 0 to btl_ply_max - 1. A given index
	/// counts only if it is at or above btl_ply_max, so an index below that returns 0.
	/// </summary>
	private int now_action_chr_chk(GameLib app, int chr_idx, int mode)
	{
		int idx, start, end, count;
		int mask = 3072;
		if (mode != 0) {
			mask |= 8192;
		}
		count = 0;
		if (chr_idx < 0) {
			start = 0;
			end = app.btl_ply_max;
		} else {
			start = chr_idx;
			end = start + 1;
		}
		for (idx = start; idx < end; idx++) {
			if (app.btl_chr_hp [idx] > 0 && (app.btl_chr_stat [idx] & mask) == 0 && (chr_idx < 0 || idx >= app.btl_ply_max)) {
				count++;
			}
		}
		return count;
	}
}
