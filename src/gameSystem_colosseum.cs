public partial class gameSystem{

	/// <summary>
	/// Runs once per frame as the arena menu's input handler, switching on app.selGrp: 0 picks a
	/// cup (selEqu), 1 picks a difficulty (selMnu), 2 (default) is a two-choice confirm (selAsk),
	/// and 3 is the not-enough-gold notice. Groups move forward and back by changing selGrp and
	/// re-running sel_ctrl_init with the new cursor and entry count, and tougijyou_draw renders
	/// whichever group is current.
	/// </summary>
	void tougijyou_ctrl(GameLib app){
		var sel_keep = 0;
		var up = 0;
		// Set when a shortcut bit picks the entry that is already selected, or in touch_mode picks
		// a new one; the confirm test below treats it like a bit-1024 trigger, so one tap both
		// selects and confirms.
		var touch_keep = 0;

		app.cptDrw |= 262144;
		switch(app.selGrp){
			case 0:
				// A shortcut only counts when none of joyCnt bits 0, 3, 6, 7 or 10 are held and
				// one of joyTrg bits 12 to 16 fired; get_sc_key_idx's result is then used directly
				// as the cup index.
				if((app.joyCnt & ( (1 << 10) | (1 << 7) | (1 << 6) | (1 << 3) | (1 << 0) )) == 0 && (app.joyTrg & ( (1 << 12) | (1 << 13) | (1 << 14) | (1 << 15) | (1 << 16) )) != 0){
					sel_keep = get_sc_key_idx(app.joyTrg & ((1 << 12) | (1 << 13) | (1 << 14) | (1 << 15) | (1 << 16)));
					if(app.selEqu != sel_keep){
						app.selEqu = sel_keep;
						sel_ctrl_init(app, 1, app.selEqu, app.selMax);
						if(touch_mode == 0){
							snd_req_sub(app, KEY_DIR_9, 1);
						} else{
							touch_keep = 1;
						}
					} else{
						touch_keep = 1;
					}
				}
				// Bit 256 leaves this menu by writing 99 to scr_hensu[18], 1 and 0 to
				// scr_hensu[276] and [277], and setting not_flip_cnt.
				if((app.joyTrg & 256) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.scr_hensu[18] = 99;
					app.scr_hensu[276] = 1;
					app.scr_hensu[277] = 0;
					app.not_flip_cnt = 1;
				} else if((app.joyTrg & 1024) != 0 || touch_keep != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					// The last cup entry (selMax - 1) is not a cup; confirming it takes the same
					// exit path as bit 256.
					if(app.selEqu == app.selMax - 1){
						app.scr_hensu[18] = 99;
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
						app.not_flip_cnt = 1;
					} else{
						app.selGrp++;
						app.selMnu = 0;
						// Counts the selectable difficulties: the first is always open, and
						// difficulty n (1 or 2) is open while scr_flg[120 + selEqu*3 + n-1] is
						// set. Example: selEqu 2 with flag 126 set and 127 clear gives a = 2.
						var a = 1;
						for(; a < 3; a ++){
							if(app.scr_flg[120 + app.selEqu * 3 + a - 1] == 0){
								break;
							}
						}
						sel_ctrl_init(app, 1, app.selMnu, a);
					}
				} else{
					sel_keep = app.selEqu;
					app.selEqu = UpdateSelection(app);
					// Only a move that lands on a middle entry needs checking, because the first
					// and last entries are never locked.
					if(sel_keep != app.selEqu && app.selEqu != 0 && app.selEqu != app.selMax - 1){
						up = 1;
						// The direction of the skip follows joyCnt bit 7: -1 while it is held,
						// otherwise +1.
						if((app.joyCnt & ( (1 << 7) )) != 0){
							up = -1;
						}
						// Middle entry e is locked while scr_flg[122 + (e-1)*3] is clear (the
						// third-difficulty flag of cup e-1 in the 120 + cup*3 + n layout) or
						// scr_hensu[23] is below 40. The loop keeps stepping until it reaches an
						// open entry or one of the two ends.
						while(app.selEqu != 0 && app.selEqu != app.selMax - 1 && (app.scr_flg[122 + (app.selEqu - 1) * 3] == 0 || app.scr_hensu[23] < 40)){
							app.selEqu += up;
						}
						sel_ctrl_init(app, 1, app.selEqu, app.selMax);
					}
				}
				break;
			case 1:
				// Same shortcut rule as group 0, but with three bits for the three difficulties.
				if((app.joyCnt & ( (1 << 10) | (1 << 7) | (1 << 6) | (1 << 3) | (1 << 0) )) == 0 && (app.joyTrg & ( (1 << 12) | (1 << 13) | (1 << 14) )) != 0){
					sel_keep = get_sc_key_idx(app.joyTrg & ((1 << 12) | (1 << 13) | (1 << 14)));
					if(app.selMnu != sel_keep){
						app.selMnu = sel_keep;
						sel_ctrl_init(app, 1, app.selMnu, app.selMax);
						snd_req_sub(app, KEY_DIR_9, 1);
					} else{
						touch_keep = 1;
					}
				}
				if((app.joyTrg & 256) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selGrp--;
					// Restores the cup row's entry count: 5, or 4 when scr_flg[128] is clear,
					// which matches the count that tougijyou_draw shows.
					var a = 5;
					if(app.scr_flg[128] == 0){
						a = 4;
					}
					sel_ctrl_init(app, 1, app.selEqu, a);
				} else if((app.joyTrg & 1024) != 0 || touch_keep != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selGrp++;
					app.selAsk = 0;
					// Opens the confirm group with the cursor on the first of its two choices.
					sel_ctrl_init(app, 1, app.selAsk, 2);
				} else{
					sel_keep = app.selMnu;
					app.selMnu = UpdateSelection(app);
					if(sel_keep != app.selMnu && app.selMnu != 0){
						up = 1;
						if((app.joyCnt & ( (1 << 7) )) != 0){
							up = -1;
						}
						// Difficulty n > 0 is locked while the flag for difficulty n-1
						// (scr_flg[120 + selEqu*3 + n-1]) is clear, so the loop steps in the move
						// direction past locked entries.
						while(app.selMnu != 0 && app.scr_flg[120 + app.selEqu * 3 + app.selMnu - 1] == 0){
							app.selMnu += up;
						}
						sel_ctrl_init(app, 1, app.selMnu, app.selMax);
					}
				}
				break;
			case 3:
				// The notice closes on joyTrg bit 10 or 12. It restores sftKeyChg to 3, because
				// entering group 3 set it to 0, and recounts open difficulties the same way as
				// group 0.
				if((app.joyTrg & ( (1 << 10) | (1 << 12) )) != 0){
					snd_req_sub(app, KEY_DIR_10, 1);
					app.sftKeyChg = 3;
					app.selGrp = 1;
					var b = 1;
					for(; b < 3; b ++){
						if(app.scr_flg[120 + app.selEqu * 3 + b - 1] == 0){
							break;
						}
					}
					sel_ctrl_init(app, 1, app.selMnu, b);
				}
				break;
			default:
				// Two choices, so only shortcut bits 12 and 13 are read.
				if((app.joyCnt & ( (1 << 10) | (1 << 7) | (1 << 6) | (1 << 3) | (1 << 0) )) == 0 && (app.joyTrg & ( (1 << 12) | (1 << 13) )) != 0){
					sel_keep = get_sc_key_idx(app.joyTrg & ((1 << 12) | (1 << 13)));
					if(app.selAsk != sel_keep){
						app.selAsk = sel_keep;
						sel_ctrl_init(app, 1, app.selAsk, 2);
						if(touch_mode == 0){
							snd_req_sub(app, KEY_DIR_9, 1);
						} else{
							touch_keep = 1;
						}
					} else{
						touch_keep = 1;
					}
				}
				if((app.joyTrg & 256) != 0 || (app.joyTrg & 1024) != 0 || touch_keep != 0){
					if((app.joyTrg & 256) != 0){
						snd_req_sub(app, KEY_DIR_10, 1);
					} else{
						snd_req_sub(app, KEY_DIR_10, 1);
					}
					// Bit 256, or any choice other than the first, goes back to difficulty
					// selection.
					if((app.joyTrg & 256) != 0 || app.selAsk != 0){
						app.selGrp--;
						var a = 1;
						for(; a < 3; a ++){
							if(app.scr_flg[120 + app.selEqu * 3 + a - 1] == 0){
								break;
							}
						}
						sel_ctrl_init(app, 1, app.selMnu, a);
					} else if(sint_get(app, app.scr_hensu, (int)308) >= tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1]){
						// Stores the chosen cup and difficulty in scr_hensu[18] and [19] before
						// the same exit writes used elsewhere.
						app.scr_hensu[18] = (short)app.selEqu;
						app.scr_hensu[19] = (short)app.selMnu;
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
						app.scr_flg[137] = 1;
						app.scr_hensu[28] = 0;
						// The fee is deducted by adding its negative.
						hen_gold_add(app, tougijyou_info_tbl[app.selEqu * 3 + app.selMnu, 1] * -1);
						app.not_flip_cnt = 1;
					} else{
						app.sftKeyChg = 0;
						app.selGrp = 3;
					}
				} else{
					app.selAsk = UpdateSelection(app);
				}
				break;
		}
	}

	/// <summary>
	/// Draws the arena screen for the current selGrp. Group 0 shows the cup row. Every other group
	/// shows the chosen cup's rounds, prize, rules and three difficulty buttons, with the confirm
	/// box (group 2) or gold notice (group 3) drawn over them.
	/// </summary>
	void tougijyou_draw(GameLib app){
		var ofx = 10;
		string temp;
		string[] list = new string[]{"１回戦", "２回戦", "３回戦", "最終戦"};
		string[] e_list = new string[]{"Round 1", "Round 2", "Round 3", "Round 4"};
		int[] cols = new int[]{0x94F4FF, 0x5AEEFF, 0xE4FF, 0xFF0000};
		int[] btn_tbl = new int[]{64, 524288, 128};

		if(app.selGrp == 0){
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 465, 127, 0, 75, 75, 0);
		} else{
			fillRectGradationRGB(-screen_ofx, 0, screen_width, screen_height, 127, 0, 75, 75, 0);
		}
		name_window_draw(app, 209, 0, 542, (int)(KEY_DIR_ANA_ALL2));
		draw_ptn(app, (int)233, (int)562, (int)14);
		// Shows the same gold value that tougijyou_ctrl checks against the fee.
		draw_kazu(app, sint_get(app, app.scr_hensu, (int)308), 1, (int)710, (int)KEY_DIR_3);
		__setColor(app, 0xFFFFFF);
		if(japan){
			_drawString("闘技場", (int)243, (int)KEY_DIR_0);
		} else{
			_drawString("Battle Arena", (int)243, (int)KEY_DIR_0);
		}
		menu_line_draw(app, -screen_ofx, (int)72, screen_width);
		if(app.selGrp == 0){
			var cnt = 5;
			// With only four entries, x shifts by 98, half the 196 pitch, to center the shorter
			// row.
			if(app.scr_flg[128] == 0){
				cnt = 4;
				ofx += (int)98;
			}
			for(var a = 0; a < cnt; a ++){
				var col = 100;
				// The selected entry gets the animated colour only while sys_save[KEY_DIR_19] is
				// nonzero.
				if(a == app.selEqu && app.sys_save[(int)KEY_DIR_19] != 0){
					col = icade_col_par_get();
				}
				var key = KEY_DIR_0 + a;
				if(a < cnt - 1){
					if(a != 0){
						// Uses the same lock rule as the cursor skip in tougijyou_ctrl. A locked
						// cup is drawn with colour KEY_DIR_ANA_ALL and key 0.
						if(app.scr_flg[122 + (a - 1) * 3] == 0 || app.scr_hensu[KEY_DIR_11] < 40){
							col = KEY_DIR_ANA_ALL;
							key = 0;
						}
					}
					draw_menu_icon_button(app, 311 + a, ofx + a * (int)196, (int)176, (int)100, (int)key, (int)col, (int)0, (int)0, (int)0, (int)0);
				} else{
					// The final slot always uses pattern 310, so when cnt drops to 4 the pattern
					// moves with it.
					draw_menu_icon_button(app, 310, ofx + a * (int)196, (int)176, (int)100, (int)key, (int)col, (int)0, (int)0, (int)0, (int)0);
				}
			}
		} else{
			window_draw(app, KEY_DIR_14, 85, 908, 372, 8);
			draw_ptn_sub(app, 311 + app.selEqu, KEY_DIR_26, (int)97, (int)75, (int)75, (int)0);
			draw_ptn_sub(app, 311 + app.selEqu, 806, (int)97, (int)75, (int)75, (int)0);
			setFont(0, KEY_DIR_24);
			__setColor(app, 0xFFFFFF);
			if(japan){
				temp = string.Format("－ {0} CUP －", tougijyou_cup_tbl[app.selEqu]);
			} else{
				temp = string.Format("－ {0} Cup －", e_tougijyou_cup_tbl[app.selEqu]);
			}
			drawStringCenter(temp, 480, 128);
			setFont(0, KEY_DIR_14);
			// Pattern 64 appears when this difficulty's flag is set, and that is the same flag
			// that unlocks the next difficulty in tougijyou_ctrl.
			if(app.scr_flg[120 + app.selEqu * 3 + app.selMnu] != 0){
				draw_ptn(app, (int)64, (int)460, (int)170);
			}
			for(var a = 0; a < 4; a ++){
				__setColor(app, cols[a]);
				if(japan){
					_drawString(list[a], (int)215, 214 + a * (int)KEY_DIR_20);
				} else{
					_drawString(e_list[a], (int)215, 214 + a * (int)KEY_DIR_20);
				}
				__setColor(app, 0xFFFFFF);
				if(japan){
					// Enemy group names run 12 per cup, 4 per difficulty, one per round. Example:
					// selEqu 1, selMnu 2, round 3 gives 12 + 8 + 3 = 23.
					_drawString(tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + a], (int)300, 214 + a * (int)KEY_DIR_20);
					_drawString("チーム戦", (int)708, 214 + a * (int)KEY_DIR_20);
				} else{
					_drawString(e_tougijyou_emy_grp_name[app.selEqu * 4 * 3 + app.selMnu * 4 + a], (int)300, 214 + a * (int)KEY_DIR_20);
					_drawString("Team Battle", (int)708, 214 + a * (int)KEY_DIR_20);
				}
			}
			__setColor(app, 0xFF8C00);
			if(japan){
				drawStringCenter("景　品", (int)249, (int)354);
			} else{
				drawStringCenter("Prize", (int)249, (int)354);
			}
			__setColor(app, 0xFFFFFF);
			int len;
			if(japan){
				len = tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1].Length;
			} else{
				len = e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1].Length;
			}
			// Column 1 of the prize table is shown only when get_have_item_num(429, 1) is positive
			// and that entry is non-empty; otherwise column 0 is shown.
			if(get_have_item_num(app, (int)429, (int)1) > 0 && len > 0){
				if(japan){
					_drawString(tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1], (int)330, (int)354);
				} else{
					_drawString(e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 1], (int)330, (int)354);
				}
			} else{
				if(japan){
					_drawString(tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], (int)330, (int)354);
				} else{
					_drawString(e_tougijyou_syouhin_list[app.selEqu * 3 + app.selMnu, 0], (int)330, (int)354);
				}
			}
			// A value of -1 in the icon table means the prize has no icon.
			if(tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu] != -1){
				draw_ptn_sub(app, tougijyou_syouhin_icon_tbl[app.selEqu * 3 + app.selMnu], (int)299, (int)355, (int)KEY_DIR_ANA_ALL, (int)KEY_DIR_ANA_ALL, (int)0);
			}
			if(japan){
				_drawString("特殊ルール", (int)112, (int)398);
				_drawString(tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], (int)257, (int)398);
			} else{
				_drawString("Rules: ", (int)112, (int)398);
				_drawString(e_tougijyou_jyouken_list[app.selEqu * 3 + app.selMnu], (int)257, (int)398);
			}
			draw_ptn_sub(app, (int)355, (int)234, (int)456, (int)600, (int)100, (int)0);
			__setColor(app, 0xFFFFFF);
			setHutiColor(app, 0);
			if(japan){
				drawString_sub(app, "チャレンジする難易度を選択してください", (int)480, (int)464, (int)5);
			} else{
				drawString_sub(app, "Please select a difficulty.", (int)480, (int)464, (int)5);
			}
			for(var a = 0; a < 3; a ++){
				window_draw(app, 4 + a * 318, (int)495, (int)316, (int)140, (int)8);
				var r = btn_tbl[a];
				// Bit 32768 marks the highlighted button, and only while difficulty selection
				// (group 1) is active.
				if(a == app.selMnu && app.selGrp == 1){
					r |= 32768;
				}
				var col = 0xFFFFFF;
				// A locked difficulty gets bit 65536 and dark text, and no sys_key_req area is
				// registered for it.
				if(a != 0 && app.scr_flg[120 + app.selEqu * 3 + a - 1] == 0){
					r = btn_tbl[a] | 65536;
					col = 0x303030;
				} else{
					sys_key_req(KEY_DIR_0 + a, 66 + a * 318, (int)499, (int)180, (int)KEY_DIR_ANA_ALL2, (int)1, (int)2);
				}
				window_draw(app, 66 + a * 318, (int)499, (int)180, (int)KEY_DIR_ANA_ALL2, r);
				__setColor(app, col);
				setHutiColor(app, 0);
				if(japan){
					drawString_sub(app, tougijyou_level_tbl[a], 66 + a * 318 + 90, (int)SYS_KEY_BUTTON_OFF, (int)5);
					// Column 0 of tougijyou_info_tbl is the level shown, and column 1 is the fee.
					temp = string.Format("LV{0}～相当", tougijyou_info_tbl[app.selEqu * 3 + a, 0]);
				} else{
					drawString_sub(app, e_tougijyou_level_tbl[a], 66 + a * 318 + 90, (int)SYS_KEY_BUTTON_OFF, (int)5);
					temp = string.Format("Level {0}+", tougijyou_info_tbl[app.selEqu * 3 + a, 0]);
				}
				drawStringCenter(temp, 157 + a * 318, (int)556);
				if(japan){
					// {0,5} right-aligns the fee in five characters so the three buttons line up.
					temp = string.Format("参加費 {0,5} GOLD", tougijyou_info_tbl[app.selEqu * 3 + a, 1]);
				} else{
					temp = string.Format("Fee: {0,5} gold", tougijyou_info_tbl[app.selEqu * 3 + a, 1]);
				}
				drawStringCenter(temp, 157 + a * 318, (int)588);
			}
			if(app.selGrp == 2){
				window_draw(app, -screen_ofx, (int)266, screen_width, (int)108, KEY_DIR_4);
				__setColor(app, 0xFFFFFF);
				if(japan){
					drawStringCenter("挑戦しますか？", (int)480, (int)280);
				} else{
					drawStringCenter("Challenge this difficulty?", (int)480, (int)280);
				}
				for(var a = 0; a < 2; a ++){
					var b = 256;
					var fl = 1;
					__setColor(app, 0xFFFFFF);
					if(a == app.selAsk && app.sys_save[(int)KEY_DIR_19] != 0){
						b = 0x8100;
						__setColor(app, 0xFFFF00);
						setHutiColor(app, 0);
						fl |= 4;
					}
					draw_win_cur_area(app, 258 + a * 261, (int)319, (int)183, (int)KEY_DIR_ANA_ALL2, b, KEY_DIR_0 + a);
					if(japan){
						drawString_sub(app, ask_str[a], (int)348 + a * (int)261, (int)332, fl);
					} else{
						drawString_sub(app, e_ask_str[a], (int)348 + a * (int)261, (int)332, fl);
					}
				}
			} else if(app.selGrp == 3){
				window_draw(app, -screen_ofx, (int)266, screen_width, (int)108, (int)2048);
				__setColor(app, 0xFFFFFF);
				if(japan){
					drawStringCenter("GOLDが足りません！", (int)480, (int)308);
				} else{
					drawStringCenter("Not enough money!", (int)480, (int)308);
				}
				// Cycles through five patterns starting at 300, advancing every 4 sysTim ticks;
				// sysTim 23 gives 5 % 5 = 0, which is pattern 300.
				draw_ptn(app, (int)249, (int)890, 300 + app.sysTim / 4 % (int)5);
				// Registers the whole screen as one key area while the notice is up.
				sys_key_req(KEY_DIR_0, -screen_ofx, (int)0, screen_width, (int)640, (int)1, (int)2);
			}
		}
	}

	void msg_rireki_init(GameLib app){
		// Empties all 50 history slots; a name index of -1 marks an ordinary line.
		for(var a = 0; a < 50; a ++){
			app.scr_keep_msg[a] = "";
			app.scr_keep_name_idx[a] = -1;
		}
		app.scr_keep_msg_idx = 0;
	}

	/// <summary>
	/// Appends the current message lines to the history. Lines that are "" or a single space are
	/// skipped, and now_scr_msg is cleared for all four slots either way.
	/// </summary>
	void msg_rireki_set(GameLib app){
		for(var a = 0; a < 4; a ++){
			if(app.save_now_scr_msg[a] != "" && app.save_now_scr_msg[a] != " "){
				// When the history holds KEY_DIR_ANA_ALL lines, every entry shifts down one, the
				// oldest is dropped, and the new line takes the freed last slot.
				if(app.scr_keep_msg_idx == (int)KEY_DIR_ANA_ALL){
					for(var b = 1; b < (int)KEY_DIR_ANA_ALL; b ++){
						app.scr_keep_msg[b - 1] = app.scr_keep_msg[b];
						app.scr_keep_name_idx[b - 1] = app.scr_keep_name_idx[b];
					}
					app.scr_keep_msg_idx --;
				}
				app.scr_keep_msg[app.scr_keep_msg_idx] = app.save_now_scr_msg[a];
				app.scr_keep_name_idx[app.scr_keep_msg_idx] = -1;
				// Slot 0 holds the speaker name. It is flagged with name index 1, which
				// rireki_draw shows in yellow, and it is also kept in keep_scr_name.
				if(a == 0){
					app.scr_keep_name_idx[app.scr_keep_msg_idx] = 1;
					app.keep_scr_name = app.save_now_scr_msg[a];
				}
				app.save_now_scr_msg[a] = "";
				app.scr_keep_msg_idx ++;
			}
			app.now_scr_msg[a] = "";
			key_zero_cnt_time = 0;
		}
	}

	void rireki_init(GameLib app){
		app.itemIdx = 0;
		// itemIdxSta is a pixel offset, KEY_DIR_20 per line, chosen so the last KEY_DIR_5 lines
		// are in view. It is clamped to 0 when there are fewer lines than that.
		app.itemIdxSta = (int)(app.scr_keep_msg_idx - (int)KEY_DIR_5) * (int)KEY_DIR_20;
		if(app.itemIdxSta < 0){
			app.itemIdxSta = 0;
		}
		app.sftKeyChg2 = 0;
		app.rireki_disp_flg = (byte)1;
		// genCnt counts the fade-in frames that rireki_draw runs before the history appears.
		app.genCnt = 10;
	}

	void rireki_draw(GameLib app){
		not_key_zero_cnt_time = 3;
		key_zero_cnt_time = 0;
		scr_msg_draw_cnt_old = scr_msg_draw_cnt = 0;
		shared_data.sys_window_flg &= (int)-2;
		shared_data.sys_window_flg |= (int)KEY_DIR_20;
		// During the fade, the gradient values rise by 7 per frame and reach the steady 70 used
		// below.
		if(app.genCnt > 0){
			app.genCnt --;
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 640, 0, 0, (10 - app.genCnt) * 7, (10 - app.genCnt) * 7, 0);
		} else{
			int a, b, x, y;
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 640, 0, 0, 70, 70, 0);
			name_window_draw(app, 209, 0, 542, (int)(KEY_DIR_ANA_ALL3));
			__setColor(app, 0xFFFFFF);
			if(japan){
				_drawString("会話履歴", (int)243, (int)KEY_DIR_0);
			} else{
				_drawString("Conversation History", (int)243, (int)KEY_DIR_0);
			}
			menu_line_draw(app, -screen_ofx, (int)72, screen_width);
			setClipPush();
			setClip((int)0, (int)88, (int)800, (int)552);
			int scrcnt = app.scr_keep_msg_idx;
			// Splits the scroll offset into the first line and a pixel remainder. An offset of
			// 3*KEY_DIR_20 + 5 gives dcnt 3 and ofy 5, so rows shift up by 5 pixels.
			var dcnt = (app.itemIdxSta + app.itemIdx) / (int)KEY_DIR_20;
			var ofy = (app.itemIdxSta + app.itemIdx) % KEY_DIR_20;
			var i = (int)KEY_DIR_5;
			// A partly scrolled view shows one extra row so the bottom edge is filled.
			if(ofy != 0){
				i ++;
			}
			for(a = 0; a < i; a ++){
				if(a >= scrcnt){
					break;
				}
				__setColor(app, 0xFFFFFF);
				if(app.scr_keep_name_idx[a + dcnt] != -1){
					__setColor(app, 0xFFFF00);
				}
				_drawString(app.scr_keep_msg[a + dcnt], (int)72, 88 + a * (int)KEY_DIR_20 - ofy);
			}
			setClipPop();
			draw_item_bar_analog(app, 922, (int)KEY_ALL_WORK_IDX, (int)382, (int)(app.scr_keep_msg_idx * (int)KEY_DIR_20), (int)544, (int)(app.itemIdxSta + app.itemIdx));
			if(app.scr_keep_msg_idx >= (int)KEY_DIR_5){
				// Dragging is only enabled once there are at least KEY_DIR_5 lines.
				drag_area_set(0, 0, 88, 800, 552, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			app.sftKeyChg = 3;
			if((app.joyTrg & 256) != 0){
				snd_req_sub(app, KEY_DIR_10, 1);
				app.rireki_disp_flg = (byte)0;
				if(Scr_lock_chk(app)){
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 36;
				}
			} else{
				// scrcnt and dcnt have served their purpose and are reused here as out targets.
				// The drag delta b is negated before it becomes itemIdx.
				var fl = drag_ctrl(0, out y, out b, out x, out scrcnt, out dcnt, false);
				if(b != 0){
					b *= -1;
					app.itemIdx = (short)b;
					// A fl of 0 commits the drag into itemIdxSta and clamps it to the range 0 to
					// total height minus 544.
					if(fl == 0){
						app.itemIdxSta += app.itemIdx;
						app.itemIdx = 0;
						if(app.itemIdxSta < 0){
							app.itemIdxSta = 0;
						} else if(app.itemIdxSta + 544 > app.scr_keep_msg_idx * (int)KEY_DIR_20){
							app.itemIdxSta = app.scr_keep_msg_idx * (int)KEY_DIR_20 - 544;
						}
					} else if(fl == 1){
						if(app.itemIdxSta + app.itemIdx < 0){
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							drag_ctrl_start_pos_set(0);
						} else if(app.itemIdxSta + app.itemIdx + 544 > app.scr_keep_msg_idx * KEY_DIR_20){
							app.itemIdxSta = app.scr_keep_msg_idx * (int)KEY_DIR_20 - 544;
							app.itemIdx = 0;
							drag_ctrl_start_pos_set(0);
						}
					}
				} else if((app.joy & _KEY_DIR_ANA_ALL3) != 0){
					// The bar position (0 to 317) is scaled to 0 to 65535, then to the maximum
					// offset. Position 317 gives the last page, and 0 gives the top.
					a = get_analog_item_bar_cur_pos(app, 152, 317, 0, 2);
					x = a * 65535 / 317;
					app.itemIdxSta = ((int)app.scr_keep_msg_idx - (int)KEY_DIR_5) * (int)KEY_DIR_20 * x / 65535;
					if(app.itemIdxSta < 0){
						app.itemIdxSta = 0;
					}
				} else if(app.scr_keep_msg_idx > (int)KEY_DIR_5){
					// Bit 1 scrolls up one line, and at the top it wraps to the last page.
					if((app.joyCnt & 1) != 0){
						if(app.itemIdxSta > 0){
							app.itemIdxSta -= (int)KEY_DIR_20;
							if(app.itemIdxSta < 0){
								app.itemIdxSta = 0;
							}
						} else{
							app.itemIdxSta = ((int)app.scr_keep_msg_idx - (int)KEY_DIR_5) * (int)KEY_DIR_20;
							if(app.itemIdxSta < 0){
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					} else if((app.joyCnt & 8) != 0){
						// Bit 8 scrolls down one line, and at the exact bottom it wraps to the
						// top.
						if(app.itemIdxSta + 544 == app.scr_keep_msg_idx * (int)KEY_DIR_20){
							app.itemIdxSta = 0;
						} else{
							app.itemIdxSta += (int)KEY_DIR_20;
							if(app.itemIdxSta + 544 > app.scr_keep_msg_idx * (int)KEY_DIR_20){
								app.itemIdxSta = app.scr_keep_msg_idx * (int)KEY_DIR_20 - 544;
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}
		cock_waku_draw(app, 0);
	}

	/// <summary>
	/// Starts selection group 0 with 4 entries in Japanese mode and 3 otherwise.
	/// </summary>
	void kakin_sel_ctrl_init(GameLib app, int sel){
		var val = 4;
		if(japan){
			val = 4;
		} else{
			val = 3;
		}
		sel_ctrl_init(app, 0, sel, val);
	}
}
