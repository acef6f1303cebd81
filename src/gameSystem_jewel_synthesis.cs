/*
 * Draws the guild mission list and runs the jewel synthesis screen, and also prepares state for
 * name entry. jewel_gousei_init builds a list of owned jewels with working counts.
 * jewel_gousei_ctrl then moves selSys through choosing the first jewel (0), choosing the second
 * (1), showing the fee (2), the yes/no confirmation (3) and the result (4), with selEqu holding an
 * error popup. jewel_gousei_draw renders from the same fields every frame. All of it shares state
 * on app: have_item_list, shop_buy_num_list, jewel_gousei_sozai_no, jewel_gousei_no and
 * shop_all_price, and init must run before ctrl and draw use them. jewel_gousei_item looks up what
 * a pair of jewels produces, or -1 if the pair cannot be combined.
 */
using UnityEngine;

//ゲームシステム
public partial class gameSystem {

	//-----------------------------------------------
    // ミッションシーン

	// ミッション一覧の描画
	private void mission_draw(GameLib app, int mode) {
		// A nonzero mode paints the full-screen gradient backdrop; with mode 0 it is skipped, and
		// only mode 0 adds the extra button drawn further down.
		if (mode != 0) {
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 640, 127, 0, 75, 75, 0);
		}
		if (app.have_item_list_max > 0) {
			int idx = app.itemIdx;
			int mission = app.have_item_list[idx];
			// Details appear only when the entry, integer-divided by 6, does not exceed
			// scr_hensu[85] and shop_item_list at the same index is nonzero; e.g. mission 13 gives
			// 13/6 = 2, so it needs scr_hensu[85] >= 2.
			if (app.have_item_list[idx] / 6 <= app.scr_hensu[85] && app.shop_item_list[idx] != 0) {
				__setColor(app, 0xFFFFFF);
				// With genCnt at 0 the object in cobj_data_obj slot 8 is rendered through the
				// current camera; any other value shows the loading text instead.
				if (app.genCnt == 0) {
					draw3d_start(0, 0, 960, 640);
					draw3d_camera2(app._cam, app._rot, app._up, app.field_of_view);
					if (GSYS.cobj_data_obj[8] != null) {
						g3d_req(GSYS.cobj_data_obj[8]);
					}
					draw3d_end();
				} else {
					drawStringCenter("Now Loading...", 792, 239);
				}
			}
			drag_area_set(0, 99, KEY_DIR_23, 540, 488, 0, KEY_DIR_ANA_ALL, 4, 1, 540, 88, 0, 97);
			item_list_draw(app, 99, 85, 540, 88, 0, 97, app.have_item_list, japan ? mission_name_tbl : e_mission_name_tbl, ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 9, -1);
			window_draw(app, -screen_ofx, 498, screen_width, 142, 8);
			if (app.have_item_list[idx] / 6 <= app.scr_hensu[85] && app.shop_item_list[idx] != 0) {
				// ミッション番号と場所
				__setColor(app, 0x00FFFF);
				if (japan) {
					_drawString(string.Format("■ＧＵＩＬＤ　ＭＩＳＳＩＯＮ　{0:D2}", mission + 1), KEY_DIR_24, 508);
					_drawString("■場所　：" + mission_setumei_tbl[mission][0], 492, 508);
				} else {
					_drawString(string.Format("■Guild Mission {0:D2}", mission + 1), KEY_DIR_24, 508);
					_drawString("■Location: " + e_mission_setumei_tbl[mission][0], 492, 508);
				}

				// 報酬
				__setColor(app, 0xFFFF00);
				// The reward line is drawn only when this mission's quest_setumei_tbl row has at
				// least four entries; the text itself comes from mission_setumei_tbl.
				int lines = japan ? quest_setumei_tbl[mission].Length : e_quest_setumei_tbl[mission].Length;
				if (lines >= 4) {
					// Column 4 of the description row is used while at least one of item 429 is
					// owned, otherwise column 3.
					int column = get_have_item_num(app, 429, 1) > 0 ? 4 : 3;
					if (japan) {
						_drawString("■報酬：" + mission_setumei_tbl[mission][column], KEY_DIR_24, 604);
					} else {
						_drawString("■Reward: " + e_mission_setumei_tbl[mission][column], KEY_DIR_24, 604);
					}
				}

				// 説明文
				__setColor(app, 0xFFFFFF);
				for (int line = 0; line < 2; line++) {
					if (japan) {
						_drawString(mission_setumei_tbl[mission][1 + line], 60, 540 + line * KEY_DIR_20);
					} else {
						_drawString(e_mission_setumei_tbl[mission][1 + line], 60, 540 + line * KEY_DIR_20);
					}
				}

				// 討伐対象
				window_draw(app, 684, 326, 230, 82, USER_KEY_BUTTON_MAX);
				if (japan) {
					drawStringCenter("TARGET", 799, 336);
					drawStringCenter(monster_name_tbl[mission_mon_tbl[mission, 0]], 799, 366);
				} else {
					drawStringCenter("Target", 799, 336);
					drawStringCenter(e_monster_name_tbl[mission_mon_tbl[mission, 0]], 799, 366);
				}

				// 遂行中ミッションの討伐数
				int active = app.scr_hensu[98];
				// A negative scr_hensu[98] means no active mission; the count is shown only on the
				// active mission's own entry and only if its target id is non-negative.
				if (active >= 0 && mission == active && mission_mon_tbl[active, 0] >= 0) {
					int need = mission_mon_tbl[active, 1];
					int done = app.scr_hensu[99];
					// A stored count of 99 is displayed as the required count, so need 5 with
					// scr_hensu[99] == 99 prints " 5/ 5".
					if (done == 99) {
						done = need;
					}
					// Single digits get a leading space so the numbers line up, e.g. 7 becomes "
					// 7".
					string doneStr = done < 10 ? " " + done : done.ToString();
					string needStr = need < 10 ? " " + need : need.ToString();
					if (japan) {
						_drawString("討伐数: " + doneStr + "/" + needStr, 750, 604);
					} else {
						_drawString("Enemies defeated: " + doneStr + "/" + needStr, 670, 604);
					}
				}
			}
			// The extra button only appears in mode 0 and only when there are at least two
			// missions; sys_key_req registers its touch area at the same spot as the pattern.
			if (mode == 0 && app.have_item_list_max > 1) {
				draw_ptn(app, 272, 713, 424);
				sys_key_req(KEY_DIR_0, 713, 424, get_ptn_width(app, 272), get_ptn_height(app, 272), 1, 2);
				__setColor(app, 0xFFFFFF);
				setHutiColor(app, 0);
				if (japan) {
					drawString_sub(app, "遂行中検索", 799, 444, 5);
				} else {
					drawString_sub(app, "In progress", 799, 444, 5);
				}
				xplay_btn_act_req(KEY_DIR_17, 1);
			}
		}
		name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
		__setColor(app, 0xFFFFFF);
		if (japan) {
			_drawString("ミッション", 243, KEY_DIR_0);
		} else {
			_drawString("Mission: ", 243, KEY_DIR_0);
		}
		menu_line_draw(app, -screen_ofx, 70, screen_width);
		// The scroll range counts the entries beyond three visible rows, at 97 pixels each; e.g. 5
		// missions give 2 * 97 = 194, with the thumb at itemIdxSta * 97.
		int overflow = app.have_item_list_max - 3;
		if (overflow < 0) {
			overflow = 0;
		}
		draw_item_bar_analog(app, KEY_DIR_12, 85, 400, overflow * 97, 97, app.itemIdxSta * 97);

		// 受注の問い合わせ
		if (app.have_item_list_max > 0 && app.genFlg != 0) {
			window_draw(app, -screen_ofx, 266, screen_width, 108, KEY_DIR_4);
			__setColor(app, 0xFFFFFF);
			if (japan) {
				drawStringCenter("このミッションを受けますか？", 480, 280);
			} else {
				drawStringCenter("Accept this mission?", 480, 280);
			}
			for (int sel = 0; sel < 2; sel++) {
				int button = SYS_KEY_BUTTON_ON;
				int flags = 1;
				__setColor(app, 0xFFFFFF);
				// The chosen answer is highlighted only when sys_save[KEY_DIR_19] is nonzero;
				// otherwise both choices are drawn alike.
				if (sel == app.selAsk && app.sys_save[KEY_DIR_19] != 0) {
					button = 33024;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
					flags |= 4;
				}
				draw_win_cur_area(app, 258 + sel * 261, 319, 183, KEY_DIR_ANA_ALL2, button, KEY_DIR_0 + sel);
				if (japan) {
					drawString_sub(app, ask_str[sel], 348 + sel * 261, 332, flags);
				} else {
					drawString_sub(app, e_ask_str[sel], 348 + sel * 261, 332, flags);
				}
			}
		}
	}


	//-----------------------------------------------
    // ジュエル合成

	// ジュエル合成の初期化
	private void jewel_gousei_init(GameLib app) {
		// Reset the cursor and list state before the list is rebuilt; the same scan is repeated in
		// jewel_gousei_ctrl after each synthesis.
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.have_item_list_max = 0;
		// Item numbers 264 to 378 are scanned, and owned ones whose rank (item_dat_tbl[no][1]) is
		// 1 to 3 are kept. The owned count is copied from scr_flg[590 + no] into
		// shop_buy_num_list, a working copy that selections reduce without touching the inventory
		// until the player confirms.
		for (int no = 264; no < 379; no++) {
			if (get_have_item_num(app, (short)no, 1) > 0 && item_dat_tbl[no][1] > 0 && item_dat_tbl[no][1] < 4) {
				// && binds tighter than ||, so this reads "rank is not 1, or no is none of the six
				// listed ids", which are the same rank-1 ids jewel_gousei_item refuses.
				if (item_dat_tbl[no][1] != 1 || no != 306 && no != 311 && no != 286 && no != 291 && no != 296 && no != 301) {
					app.have_item_list[app.have_item_list_max] = (short)no;
					app.shop_buy_num_list[app.have_item_list_max] = app.scr_flg[590 + no];
					app.have_item_list_max++;
				}
			}
		}
		app.shop_all_price = 0;
		app.selSys = 0;
		app.selEqu = 0;
		// -1 in column 0 marks an empty slot; column 1 later holds how many of that jewel are
		// reserved.
		app.jewel_gousei_sozai_no[0, 0] = -1;
		app.jewel_gousei_sozai_no[1, 0] = -1;
		app.jewel_gousei_no = -1;
		app.sftKeyChg = 3;
		// The drag buttons are laid out as 3 rows of 2 columns, matching the 6-entry page used by
		// the scrolling code in jewel_gousei_ctrl.
		drag_button_init(0, 1, 377, 88, app.have_item_list_max, 3, 2, app.itemIdxSta);
	}

	// ジュエル合成の操作
	private void jewel_gousei_ctrl(GameLib app) {
		int result = 0;
		int decide = 0;
		int reset = 0;
		// Indexed by the result's rank minus one, so a rank-2 result costs 1000 and a rank-3 one 2000.
		int[] price_tbl = new int[] { 1000, 1000, 2000, 4000 };	// 合成費用

		app.cptDrw |= 131072;
		// decide is set only when none of the joyCnt bits in 1225 are held. In state 3 a touch on
		// the other choice selects it, with a sound when touch_mode is 0 and as an immediate
		// confirm otherwise; a touch on the already selected choice always confirms.
		if ((app.joyCnt & 1225L) == 0L) {
			if (app.selSys == 2 && (app.joyTrg & _KEY_DIR_0) != 0L) {
				decide = 1;
			} else if (app.selSys == 3 && (app.joyTrg & 12288L) != 0L) {
				int ask = get_sc_key_idx(app.joyTrg & 12288L);
				if (app.selAsk != ask) {
					app.selAsk = ask;
					if (touch_mode == 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
					} else {
						decide = 1;
					}
				} else {
					decide = 1;
				}
			}
		}

		// Back from state 4 triggers the full reset. From state 3 it drops to 1, and from 1 or 2
		// it steps back one and clears any error popup. Whenever the result is state 0 or 1, that
		// slot's reserved count is added back to its list entry and the slot is emptied.
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			// 戻る
			snd_req_sub(app, KEY_DIR_10, 1);
			if (app.selSys > 0) {
				if (app.selSys == 4) {
					reset = 1;
				} else {
					if (app.selSys == 3) {
						// 3 - 2 = 1, so the second jewel must be chosen again and its reservation
						// is returned just below.
						app.selSys -= 2;
					} else {
						if (app.selEqu != 0) {
							app.selEqu = 0;
						}
						app.selSys--;
					}
					if (app.selSys < 2) {
						for (int i = 0; i < app.have_item_list_max; i++) {
							if (app.have_item_list[i] == app.jewel_gousei_sozai_no[app.selSys, 0]) {
								app.shop_buy_num_list[i] += (sbyte)app.jewel_gousei_sozai_no[app.selSys, 1];
								app.jewel_gousei_sozai_no[app.selSys, 0] = -1;
								break;
							}
						}
					}
				}
			} else {
				// Only at state 0 does Back set scr_hensu[276] to 1, scr_hensu[277] to 0 and
				// not_flip_cnt to 1 instead of stepping selSys.
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
			}
		} else if (app.selSys < 2) {
			// 素材の選択
			if (app.have_item_list_max > 0) {
				if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0) {
					// Analog scrolling moves the page start but keeps the cursor at the same
					// offset within the page, then clamps it to the last entry.
					int offset = app.itemIdx - app.itemIdxSta;
					analog_item_start_idx_move(app, 2, 115, 235, 97, 0, app.have_item_list_max, 6, 2, ref app.itemIdxSta);
					app.itemIdx = app.itemIdxSta + offset;
					if (app.itemIdx >= app.have_item_list_max) {
						app.itemIdx = app.have_item_list_max - 1;
					}
					drag_button_idx_chk(0, app.itemIdxSta);
				} else {
					app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 6, 0);
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) {
						// Short-circuit order matters: in state 0 any entry qualifies and result
						// stays 0; in state 1 the pair must give a result >= 0. Because the first
						// pick already reduced the working count, choosing the same jewel twice
						// needs enough for both picks.
						if (app.selSys == 0 || (result = jewel_gousei_item(app.jewel_gousei_sozai_no[0, 0], app.have_item_list[app.itemIdx])) >= 0 && app.shop_buy_num_list[app.itemIdx] > 0) {
							int rank = item_dat_tbl[app.have_item_list[app.itemIdx]][1] - 1;
							// rank is zero-based, so a rank-1 jewel needs gousei_kosuu[0] copies
							// in the working count before the pick is accepted and reserved.
							if (app.shop_buy_num_list[app.itemIdx] >= gousei_kosuu[rank]) {
								snd_req_sub(app, KEY_DIR_10, 1);
								app.jewel_gousei_sozai_no[app.selSys, 0] = app.have_item_list[app.itemIdx];
								app.jewel_gousei_sozai_no[app.selSys, 1] = gousei_kosuu[rank];
								app.shop_buy_num_list[app.itemIdx] -= (sbyte)gousei_kosuu[rank];
								app.selSys++;
								// Once both slots are filled the result is stored and the fee is
								// taken from its rank, e.g. a rank-3 result reads price_tbl[2] =
								// 2000.
								if (app.selSys == 2) {
									app.jewel_gousei_no = (short)result;
									int resultRank = item_dat_tbl[app.jewel_gousei_no][1] - 1;
									app.shop_all_price = price_tbl[resultRank];
								}
							}
						}
					} else {
						item_csr_ctrl(app, 3, app.have_item_list_max, 2);
						drag_button_idx_chk(0, app.itemIdxSta);
					}
				}
			}
		} else if (app.selSys < 4) {
			// 合成の決定と問い合わせ
			if (app.selEqu == 0) {
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) {
					if (app.selSys == 2) {
						snd_req_sub(app, KEY_DIR_10, 1);
						// If the gold in scr_hensu 308 covers the fee, a result already held 99
						// times opens popup 1; otherwise the flow moves to the confirmation with
						// "yes" preselected. Too little gold opens popup 2.
						if (sint_cmp(app, app.scr_hensu, 308, app.shop_all_price) >= 0) {
							if (get_have_item_num(app, app.jewel_gousei_no, 0) >= 99) {
								app.selEqu = 1;
							} else {
								app.selSys++;
								app.selAsk = 0;
							}
						} else {
							app.selEqu = 2;
						}
					} else if (app.selSys == 3) {
						if (app.selAsk == 0) {
							// item_chk_cnt is assigned each slot's reserved count right before
							// that slot's item_chk call. After both calls the result is added and
							// the fee is subtracted as a negative amount.
							for (int i = 0; i < 2; i++) {
								app.item_chk_cnt = app.jewel_gousei_sozai_no[i, 1];
								item_chk(app, app.jewel_gousei_sozai_no[i, 0], 0);
							}
							item_chk(app, app.jewel_gousei_no, 1);
							hen_gold_add(app, app.shop_all_price * -1);
							app.selSys++;
							snd_req_sub(app, KEY_DIR_1, 1);
						} else {
							snd_req_sub(app, KEY_DIR_10, 1);
							// Answering no goes back to state 1 and clears slot 1, adding its
							// reserved count to the entry under the cursor.
							app.selSys -= 2;
							app.shop_buy_num_list[app.itemIdx] += (sbyte)app.jewel_gousei_sozai_no[app.selSys, 1];
							app.jewel_gousei_sozai_no[app.selSys, 0] = -1;
						}
					}
				} else if (app.selSys == 3 && (app.joyCnt & 192L) != 0L) {
					snd_req_sub(app, KEY_DIR_9, 1);
					// + binds tighter than &, so this toggles selAsk between 0 and 1.
					app.selAsk = app.selAsk + 1 & 1;
				}
			} else if ((app.joyTrg & 5120L) != 0L) {
				snd_req_sub(app, KEY_DIR_10, 1);
				app.selEqu = 0;
				app.selSys--;
				app.shop_buy_num_list[app.itemIdx] += (sbyte)app.jewel_gousei_sozai_no[app.selSys, 1];
				app.jewel_gousei_sozai_no[app.selSys, 0] = -1;
			}
		} else if ((app.joyTrg & 5120L) != 0L) {
			snd_req_sub(app, KEY_DIR_10, 1);
			reset = 1;
		}

		// 合成後のリスト作り直し
		if (reset != 0) {
			app.selSys = 0;
			for (int i = 0; i < 2; i++) {
				app.jewel_gousei_sozai_no[i, 0] = -1;
			}
			app.jewel_gousei_no = -1;
			app.shop_all_price = 0;
			app.have_item_list_max = 0;
			for (int no = 264; no < 379; no++) {
				if (get_have_item_num(app, (short)no, 1) > 0 && item_dat_tbl[no][1] > 0 && item_dat_tbl[no][1] < 4) {
					if (item_dat_tbl[no][1] != 1 || no != 306 && no != 311 && no != 286 && no != 291 && no != 296 && no != 301) {
						app.have_item_list[app.have_item_list_max] = (short)no;
						app.shop_buy_num_list[app.have_item_list_max] = app.scr_flg[590 + no];
						app.have_item_list_max++;
					}
				}
			}
			// Pages hold 6 entries in rows of 2. If the page would run past the end, it starts at
			// the count rounded up to even minus 6; e.g. 9 entries give 10 - 6 = 4, showing
			// entries 4 to 9.
			if (app.have_item_list_max <= 6) {
				app.itemIdxSta = 0;
			} else if (app.itemIdxSta + 6 > app.have_item_list_max) {
				app.itemIdxSta = (app.have_item_list_max + 1) / 2 * 2 - 6;
				if (app.itemIdxSta == app.have_item_list_max) {
					app.itemIdxSta -= 6;
					app.itemIdx--;
				}
			}
			// The cursor is clamped to the shortened list; with an empty list it is left as is.
			if (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
				app.itemIdx = app.have_item_list_max - 1;
			}
			drag_button_init(0, 1, 377, 88, app.have_item_list_max, 3, 2, app.itemIdxSta);
		}
	}

	// ジュエル合成の描画
	private void jewel_gousei_draw(GameLib app) {
		fillRectGradationRGB(-screen_ofx, 0, screen_width, 640, 127, 0, 75, 75, 0);
		name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL3);
		draw_ptn(app, 233, 562, 14);
		// The gold total from scr_hensu 308 is shown at the top right.
		draw_kazu(app, sint_get(app, app.scr_hensu, 308), 1, 710, KEY_DIR_3);
		window_draw(app, -screen_ofx, 562, screen_width, 78, 8);
		__setColor(app, 0xFFFFFF);
		if (japan) {
			_drawString("ジュエル合成", 243, KEY_DIR_0);
		} else {
			_drawString("Jewel synthesis", 243, KEY_DIR_0);
		}
		menu_line_draw(app, -screen_ofx, 72, screen_width);
		menu_line_draw(app, -screen_ofx, 392, screen_width);
		if (app.have_item_list_max > 0 && app.selSys < 2) {
			drag_area_set(0, 95, KEY_DIR_22, 786, 391, 0, KEY_DIR_ANA_ALL, 6, 2, 377, 88, 393, 97);
		}
		// item_list_draw is passed -2 once both jewels are chosen and -1 while still choosing.
		int cursor = app.selSys >= 2 ? -2 : -1;
		item_list_draw(app, 95, 84, 377, 88, 393, 97, app.have_item_list, japan ? item_nam_tbl : e_item_nam_tbl, ref app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, cursor, KEY_DIR_0, -1);
		// With two columns and four entries visible, the range is in rows of 97; e.g. 9 entries
		// give (5 + 1) / 2 = 3 rows, or 291 pixels, with the thumb at itemIdxSta / 2 * 97.
		int overflow = app.have_item_list_max - 4;
		if (overflow < 0) {
			overflow = 0;
		}
		draw_item_bar_analog(app, 922, 85, 295, (overflow + 1) / 2 * 97, 97, app.itemIdxSta / 2 * 97);

		// 合成欄
		window_draw(app, 103, 431, 350, KEY_DIR_29, 1);
		window_draw(app, 504, 431, 350, KEY_DIR_29, 1);
		window_draw(app, 307, 508, 350, KEY_DIR_29, 1);
		__setColor(app, 0xFFFFFF);
		if (japan) {
			_drawString("と", 468, 439);
			_drawString("を合成すると", 408, 477);
			_drawString("合成後は", 204, 517);
			_drawString("になります", 656, 517);
			_drawString("合成費用", 764, 479);
		} else {
			drawStringCenter(" and ", 480, 439);
			drawStringCenter(" synthesized together ", 480, 477);
			_drawString("will create ", 204, 517);
			_drawString(".", 656, 517);
			_drawString("Fee: ", 764, 479);
		}
		if (app.selSys >= 2) {
			draw_kazu(app, app.shop_all_price, 1, 917, 484);
		}
		draw_ptn(app, 238, 934, 483);

		// 説明文
		if (app.have_item_list_max > 0) {
			// Descriptions take two table lines per item at item * 2 + line, so item 300 reads
			// entries 600 and 601. Once both jewels are chosen, the result is described instead of
			// the cursor entry.
			int item = app.have_item_list[app.itemIdx];
			if (app.selSys >= 2) {
				item = app.jewel_gousei_no;
			}
			for (int line = 0; line < 2; line++) {
				if (japan) {
					_drawString(item_setumei_tbl[(item << 1) + line], 96, 572 + line * KEY_DIR_20);
				} else {
					_drawString(e_item_setumei_tbl[(item << 1) + line], 96, 572 + line * KEY_DIR_20);
				}
			}
		} else if (japan) {
			drawStringCenter("合成できるジュエルを持っていません", 480, 211);
		} else {
			drawStringCenter("No jewels to synthesize!", 480, 211);
		}

		// 選択済みの素材
		for (int slot = 0; slot < 2; slot++) {
			// A slot is drawn only after selSys has passed it. Its icon is pattern 400 + rank - 1,
			// shown with the count gousei_kosuu consumes for that rank.
			if (app.selSys > slot) {
				int sozai = app.jewel_gousei_sozai_no[slot, 0];
				if (japan) {
					_drawString(item_nam_tbl[sozai], 132 + slot * 401, 437);
				} else {
					_drawString(e_item_nam_tbl[sozai], 132 + slot * 401, 437);
				}
				draw_ptn_sub(app, 400 + item_dat_tbl[sozai][1] - 1, 401 + slot * 401 - KEY_DIR_18, 438, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
				draw_kazu(app, gousei_kosuu[item_dat_tbl[sozai][1] - 1], 1, 401 + slot * 401 + 7, 443);
			}
		}

		// 合成結果
		if (app.selSys >= 2) {
			__setColor(app, 0xFFFF00);
			if (japan) {
				_drawString(item_nam_tbl[app.jewel_gousei_no], 334, 513);
			} else {
				_drawString(e_item_nam_tbl[app.jewel_gousei_no], 334, 513);
			}
			draw_ptn_sub(app, 400 + item_dat_tbl[app.jewel_gousei_no][1] - 1, 605, 515, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
		}

		// 案内
		__setColor(app, 0xFFFF00);
		if (app.selSys == 0) {
			if (japan) {
				drawStringCenter("合成したい１つ目のジュエルを選択してください", 480, 397);
			} else {
				drawStringCenter("Select 1st jewel to synthesize.", 480, 397);
			}
		} else if (app.selSys == 1) {
			if (japan) {
				drawStringCenter("合成したい２つ目のジュエルを選択してください", 480, 397);
			} else {
				drawStringCenter("Select 2nd jewel to synthesize.", 480, 397);
			}
		}

		// 合成ボタン
		int alpha = 100;
		int flags = 1;
		__setColor(app, 0xFFFFFF);
		// The button is highlighted only in state 2 with no popup, dimmed to grey while jewels are
		// still being chosen, and given a touch area only in the highlighted case.
		if (app.selSys == 2 && app.selEqu == 0 && app.sys_save[KEY_DIR_19] != 0) {
			alpha = icade_col_par_get();
			__setColor(app, 0xFFFF00);
			setHutiColor(app, 0);
			flags |= 4;
		} else if (app.selSys < 2) {
			alpha = KEY_DIR_ANA_ALL;
			__setColor(app, 0xB4B4B4);
		}
		draw_ptn_sub2(app, 273, 0, 484, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
		if (japan) {
			drawString_sub(app, "合成する", 81, 503, flags);
		} else {
			drawString_sub(app, "Synthesize", 81, 503, flags);
		}
		if (app.selSys == 2 && app.selEqu == 0) {
			sys_key_req(KEY_DIR_0, 0, 484, get_ptn_width(app, 273), get_ptn_height(app, 273), 1, 2);
		}

		// 問い合わせ・結果・エラー表示
		if (app.selSys >= 3) {
			window_draw(app, -screen_ofx, 266, screen_width, 108, KEY_DIR_4);
			__setColor(app, 0xFFFFFF);
			if (app.selSys == 4) {
				__setColor(app, 0xFFFFFF);
				string msg;
				if (japan) {
					// The jewel name is wrapped in %C4% and %C0% codes for _code_drawString2.
					msg = string.Format("%C4%{0}%C0%が合成できました！", item_nam_tbl[app.jewel_gousei_no]);
				} else {
					msg = string.Format("%C4%{0}%C0% was synthesized!", e_item_nam_tbl[app.jewel_gousei_no]);
				}
				_code_drawString2(app, msg, 480, 309, 0, 1);
				// The pattern's y offset steps through 5 values, advancing every 4 ticks of
				// sysTim.
				draw_ptn(app, 249, 890, 300 + app.sysTim / 4 % 5);
				sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
			} else {
				if (japan) {
					drawStringCenter("合成しますか？", 480, 280);
				} else {
					drawStringCenter("Synthesize these?", 480, 280);
				}
				for (int sel = 0; sel < 2; sel++) {
					int button = SYS_KEY_BUTTON_ON;
					int askFlags = 1;
					__setColor(app, 0xFFFFFF);
					if (sel == app.selAsk && app.sys_save[KEY_DIR_19] != 0) {
						button = 33024;
						__setColor(app, 0xFFFF00);
						setHutiColor(app, 0);
						askFlags |= 4;
					}
					draw_win_cur_area(app, 258 + sel * 261, 319, 183, KEY_DIR_ANA_ALL2, button, KEY_DIR_0 + sel);
					if (japan) {
						drawString_sub(app, ask_str[sel], 348 + sel * 261, 332, askFlags);
					} else {
						drawString_sub(app, e_ask_str[sel], 348 + sel * 261, 332, askFlags);
					}
				}
			}
		} else if (app.selEqu != 0) {
			window_draw(app, -screen_ofx, 266, screen_width, 108, KEY_DIR_4);
			__setColor(app, 0xFFFFFF);
			if (app.selEqu == 1) {
				if (japan) {
					drawStringCenter("合成後のジュエルが持ち切れません！", 480, 309);
				} else {
					drawStringCenter("Cannot carry jewel to be synthesized!", 480, 309);
				}
			} else if (japan) {
				drawStringCenter("所持GOLDが不足しています！", 480, 309);
			} else {
				drawStringCenter("Insufficient gold!", 480, 309);
			}
			draw_ptn(app, 249, 890, 300 + app.sysTim / 4 % 5);
			sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
		}
	}

	// ２つの素材から合成後のジュエルを求める (-1:合成不可)
	private int jewel_gousei_item(int item_no1, int item_no2) {
		// Rank-1 jewels combine only with an identical jewel outside the six listed ids, giving
		// the next item number, e.g. 287 with 287 gives 288. Ranks 2 and 3 combine with any jewel
		// above rank 1 through jewel_gousei_tbl. Every other pairing returns -1.
		int result = -1;
		int rank = item_dat_tbl[item_no1][1];
		if (rank == 1) {
			if (item_no1 == item_no2 && item_no1 != 286 && item_no1 != 291 && item_no1 != 296 && item_no1 != 301 && item_no1 != 306 && item_no1 != 311) {
				result = item_no1 + 1;
			}
		} else if (rank > 1 && rank <= 3 && item_dat_tbl[item_no2][1] > 1) {
			int row = get_jewel_gousei_tbl_idx(item_no1);
			int col = get_jewel_gousei_tbl_idx(item_no2);
			result = jewel_gousei_tbl[row, col];
		}
		return result;
	}

	// ジュエル合成テーブルの添字を求める
	private int get_jewel_gousei_tbl_idx(int item_no) {
		// This is a linear search; an item missing from jewel_gousei_idx_tbl maps to index 0.
		int found = 0;
		for (int i = 0; i < jewel_gousei_idx_tbl.Length; i++) {
			if (jewel_gousei_idx_tbl[i] == item_no) {
				found = i;
				break;
			}
		}
		return found;
	}


	//-----------------------------------------------
    // 名前入力

	// 名前入力の初期化
	private void name_input_init(GameLib app, int chr) {
		// Cursors and flags are cleared, and sel_ctrl_init is sized by the player count. A chr of
		// -1 leaves selGrp at 0 and skips loading a stored name.
		app.selGrp = 0;
		app.selEqu = 0;
		app.show_chr = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.name_input_on_flg = 0;
		app.name_input_cnt = 0;
		shared_data.key_spr_not_draw = 1;
		app.player_max = (sbyte)player_num_get(app);
		sel_ctrl_init(app, 1, app.selEqu, app.player_max);
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.input_chr_no = (short)chr;
		if (app.input_chr_no != -1) {
			app.show_chr = (sbyte)chr;
			app.selGrp = 1;
			app.name_input_idx = 0;
			for (int pos = 0; pos < 10; pos++) {
				// Each stored name is 10 characters of 2 bytes (20 scr_flg entries) starting at
				// 1042, chosen by scr_hensu[269 + show_chr]. E.g. value 2 gives top 1082, and
				// position 3 reads scr_flg[1088] as the low byte and [1089] as the high byte.
				int top = 1042 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
				// Each byte is masked to 8 bits before the two are combined, so a stored pair of
				// 255, 255 becomes -1 as a short.
				app.input_name[pos] = (short)(app.scr_flg[top + pos * 2] & 255 | (app.scr_flg[top + pos * 2 + 1] & 255) << 8);
				// name_input_idx counts positions that are not -1 or that follow a value of 67 or
				// more.
				if (pos > 0 && app.input_name[pos - 1] >= 67 || app.input_name[pos] != -1) {
					app.name_input_idx++;
				}
			}
			// Japanese mode starts entry in mode 3, otherwise in mode 0.
			if (japan) {
				app.name_input_mode = 3;
			} else {
				app.name_input_mode = 0;
			}
			app.sftKeyChg2 = 10;
		}
	}
}
