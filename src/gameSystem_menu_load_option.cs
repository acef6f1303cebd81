public partial class gameSystem
{
	private void menu_save_draw (GameLib app)
	{
		snd_on_off_chk (app);
		name_window_draw (app, 209, 0, 542, 51);
		__setColor (app, 16777215);
		_drawString (app.menu_title, 243, 12);
		// Word 0 of a slot's data is zero for an empty slot, so the play time and gold summary is
		// drawn only for a slot that holds a save.
		if (app.sav_tmp_dat[app.menu_csr][0] != 0) {
			short[] slotData = app.sav_tmp_dat[app.menu_csr];
			// Entries 7 and 6 are joined into one 32-bit value, entry 7 as the high half. Each
			// short is masked with 65535 first so a negative short cannot sign-extend over the
			// other half. For example, entry 7 = 1 and entry 6 = -1 give 65536 | 65535 = 131071.
			time_gold_draw (app, (slotData[7] & 65535) << 16 | slotData[6] & 65535, slotData[113], slotData[2], slotData[3], slotData[4], 0);
		}
		for (int slot = 0; slot < 3; slot++) {
			// The three save rows are spaced 120 apart, so they are drawn at y = 108, 228 and 348.
			save_item_draw (app, slot, 103, 108 + 120 * slot, app.menu_csr);
		}
		int frame, drawFlags;
		if (app.sys_menu_pha == 25) {
			// In phase 25 the return-to-title question is drawn only while genCnt is 1. Otherwise
			// only the slot list shows.
			if (app.genCnt == 1) {
				window_draw (app, -screen_ofx, 207, screen_width, 108, 16);
				__setColor (app, 16777215);
				if (japan) {
					_drawStringWidthCenter ("タイトルに戻りますか？", 480, 220 + app.fonty);
				} else {
					_drawStringWidthCenter ("Return to title?", 480, 220 + app.fonty);
				}
				for (int answer = 0; answer < 2; answer++) {
					frame = SYS_KEY_BUTTON_ON;
					drawFlags = 1;
					__setColor (app, 16777215);
					// The highlight follows genFlg here, whereas the save question below follows
					// selAsk. It is drawn only when sys_save[31] is nonzero.
					if (answer == app.genFlg && app.sys_save[31] != 0) {
						frame = 33024;
						__setColor (app, 16776960);
						setHutiColor (app, 0);
						drawFlags |= 4;
					}
					// The two buttons sit 261 apart, at x = 258 and 519, with labels centred at
					// 349 and 610. Each registers KEY_DIR_4 + answer as its touch key.
					draw_win_cur_area (app, 258 + answer * 261, 260, 183, 51, frame, KEY_DIR_4 + answer);
					string label = japan ? ask_str[answer] : e_ask_str[answer];
					drawString_sub (app, label, 349 + answer * 261, 274, drawFlags);
				}
			}
		} else {
			string message;
			// menu_sel is zero-based, so slot 0 is shown to the player as file 1.
			int fileNumber = app.menu_sel + 1;
			if (app.sys_menu_pha == 26) {
				window_draw (app, -screen_ofx, 207, screen_width, 108, 16);
				__setColor (app, 16777215);
				// An empty target slot gets the plain save question. An occupied slot gets the
				// overwrite wording.
				if (app.sav_tmp_dat[app.menu_csr][0] == 0) {
					message = japan ? string.Format ("DATA.{0}にセーブしますか？", fileNumber) : string.Format ("Save to File {0}?", fileNumber);
				} else {
					message = japan ? string.Format ("DATA.{0}に上書きセーブしますか？", fileNumber) : string.Format ("Overwrite File {0}?", fileNumber);
				}
				_drawStringWidthCenter (message, 480, 220 + app.fonty);
				for (int answer = 0; answer < 2; answer++) {
					frame = SYS_KEY_BUTTON_ON;
					drawFlags = 1;
					__setColor (app, 16777215);
					if (answer == app.selAsk && app.sys_save[31] != 0) {
						frame = 33024;
						__setColor (app, 16776960);
						setHutiColor (app, 0);
						drawFlags |= 4;
					}
					draw_win_cur_area (app, 258 + answer * 261, 260, 183, 51, frame, KEY_DIR_4 + answer);
					string label = japan ? ask_str[answer] : e_ask_str[answer];
					drawString_sub (app, label, 349 + answer * 261, 274, drawFlags);
				}
			} else if (app.sys_menu_pha == 28) {
				window_draw (app, -screen_ofx, 207, screen_width, 108, 2048);
				__setColor (app, 16777215);
				message = japan ? string.Format ("Data.{0}にSAVEできませんでした｡", fileNumber) : string.Format ("Could not save to File {0}.", fileNumber);
				_drawStringWidthCenter (message, 480, 229 + app.fonty);
				if (japan) {
					_drawStringWidthCenter ("空き容量や設定等をご確認ください。", 480, 259 + app.fonty);
				} else {
					_drawStringWidthCenter ("Please check settings and available memory.", 480, 259 + app.fonty);
				}
				// The animation frame cycles 241 to 245 and advances once every 4 ticks of sysTim.
				// For example, sysTim 0–3 gives 241 and sysTim 20 gives 241 again.
				draw_ptn (app, 249, 890, 241 + app.sysTim / 4 % 5);
				// The whole screen is registered as one KEY_DIR_0 area, so any touch dismisses the
				// message.
				sys_key_req (KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
			} else {
				window_draw (app, -screen_ofx, 207, screen_width, 108, 16);
				__setColor (app, 16777215);
				message = japan ? string.Format ("Data.{0}にSAVEしました｡", fileNumber) : string.Format ("Saved to File {0}.", fileNumber);
				_drawStringWidthCenter (message, 480, 249 + app.fonty);
				draw_ptn (app, 249, 890, 241 + app.sysTim / 4 % 5);
				sys_key_req (KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
			}
		}
	}

	private void menu_save_ret (GameLib app)
	{
		if (app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3) {
			// This bit is set on every return while kakin_shop_flg is 2 or 3, before any phase
			// check.
			app.cptDrw |= 67108864;
		}
		if (app.sys_menu_pha == 25) {
			// These lines restore the selection state that was backed up when the menu opened.
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init (app, 2, app.selSys, 6, 3, 1);
			app.sub_cock_draw_cancel_flg = 0;
			if (app.scut_save_flg == 0) {
				app.menu_title = japan ? "システム" : "System";
			}
			// When entered from the kakin shop (flag 2), the shop's own selections are put back
			// into selSys, selGrp and selAsk from selEqu, selUse and selSubMnu. The flag is then
			// lowered to 1 before kakin_sel_ctrl_init rebuilds the shop cursor.
			if (app.kakin_shop_flg == 2) {
				app.kakin_shop_flg = 1;
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				app.map_rewrite_flg = 1;
				app.selSys = app.selEqu;
				app.selGrp = app.selUse;
				app.selAsk = app.selSubMnu;
				kakin_sel_ctrl_init (app, app.selGrp);
			}
			kill_menu ();
		} else if (app.sys_menu_pha == 26) {
			// Backing out of the save question returns to the slot list instead of closing the
			// menu.
			app.sys_menu_pha = 25;
			if (app.clr_save_flg != 0) {
				app.sftKeyChg = 9;
			}
			app.sftKeyChg2 = 0;
		}
	}

	private void menu_load_init (GameLib app)
	{
		// The current selection state is copied to the bk_ fields. menu_load_ret and the
		// title-screen cancel in menu_load_ctrl copy it back.
		app.bk_selNum = app.selNum;
		app.bk_selVec = app.selVec;
		app.bk_selMax = app.selMax;
		app.bk_selXlen = app.selXlen;
		app.bk_selLoopMode = app.selLoopMode;
		// The cursor starts on the slot index stored in sys_save[4].
		app.menu_csr = app.sys_save[4];
		app.menu_idx_start = 0;
		save_item_make (app);
		app.sftKeyChg = 3;
		app.genFlg = 0;
		app.selGrp = 1;
		// From the in-game menu the load screen is pushed as a menu layer with its ctrl, draw and
		// ret delegates. From the title (title_jump set) it instead runs as game phase 21 with no
		// menu layer.
		if (app.title_jump == 0) {
			add_menu (new gameSystem.Delegate (menu_load_ctrl), new gameSystem.Delegate (menu_load_draw), new gameSystem.Delegate (menu_load_ret));
			app.sub_cock_draw_cancel_flg = 1;
		} else {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.gamPha = 21;
			menu_bup_img_set (app);
		}
		app.menu_title = japan ? "ロード" : "Load";
		// Phase 21 is the slot list and phase 22 is the load confirmation.
		app.sys_menu_pha = 21;
	}

	private void menu_load_ctrl (GameLib app)
	{
		int touchedAnswer = 0;
		int handled = 0;
		// All input is ignored while a menu transition is running (menu_act_time) or the title
		// menu is closing.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
			if (app.sys_menu_pha == 21) {
				bool listActive = app.selGrp != 0 || app.title_jump != 0;
				if (app.genCnt == 0 && listActive) {
					// menu_proc returns -1 when no slot was chosen this frame. It is only polled
					// when genCnt is 0 and the list is active.
					app.menu_sel = menu_proc (app, app.menu_one_page_data, 3, 3, -1, -1, 95, 0, -1, app.cur_col, -1, 64, 3);
				} else {
					app.menu_sel = -1;
				}
				// A chosen slot opens the confirmation only if it holds data, so empty slots
				// cannot be loaded. It is also skipped when any joyTrg bit in 768 is set that
				// frame.
				if (listActive && app.menu_sel != -1 && (app.joyTrg & 768L) == 0L && app.sav_tmp_dat[app.menu_sel][0] != 0) {
					app.selAsk = 0;
					sel_ctrl_init (app, 1, app.selAsk, 2);
					app.sys_menu_pha = 22;
					app.sftKeyChg2 = 0;
				}
			} else if (app.sys_menu_pha == 22) {
				if ((app.joyTrg & 196608L) != 0L) {
					// Subtracting 4 lines the touched key up with the KEY_DIR_4 + answer areas
					// registered by menu_load_draw, giving 0 or 1.
					int answer = get_sc_key_idx (app.joyTrg & 196608L) - 4;
					// With keys, a first press on the other answer only moves the highlight with a
					// sound, and a second press on the same answer confirms. In touch mode, a tap
					// confirms at once either way.
					if (app.selAsk != answer) {
						app.selAsk = answer;
						sel_ctrl_init (app, 1, app.selAsk, 2);
						if (touch_mode == 0) {
							snd_req_sub (app, 21, 1);
						} else {
							touchedAnswer = 1;
						}
					} else {
						touchedAnswer = 1;
					}
				} else {
					app.selAsk = UpdateSelection (app);
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
					snd_req_sub (app, 22, 1);
					app.sys_menu_pha = 21;
					handled = 1;
					app.sftKeyChg2 = 0;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touchedAnswer != 0) {
					snd_req_sub (app, 22, 1);
					handled = 1;
					// Answer 1 is the second button, which returns to the list. Answer 0 goes on
					// to load.
					if (app.selAsk == 1) {
						app.sys_menu_pha = 21;
						app.sftKeyChg2 = 0;
					} else {
						app.sync_time = 55;
						// Sound is stopped and image slots 1 to 3 are freed before game_load so
						// the loaded game starts without them.
						snd_stop (app, 0);
						image_delete (app, 1);
						image_delete (app, 2);
						image_delete (app, 3);
						// Before loading, btl_shouhi_agp_num is passed into kakin_hensu through
						// sint_add, saved, and zeroed. Zeroing it means the amount is applied only
						// once.
						if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0) {
							sint_add (app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
							data_idx_save_short (app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
							app.btl_shouhi_agp_num = 0;
						}
						game_load (app, app.menu_sel);
						app.not_flip_cnt = 1;
						// Only the in-game path pushed menu layers, so only that path removes
						// them. The title path leaves gamPha to other code.
						if (app.title_jump == 0) {
							kill_menu_all ();
						}
					}
				}
			}
		}
		// The soft key leaves the title-mode load screen only if the confirmation did not already
		// use that press this frame (handled == 0). Without that check, one press would close both
		// the confirmation and the screen.
		if (app.title_jump != 0 && app.menu_act_time == 0 && handled == 0 && app.sys_menu_pha == 21 && app.genCnt == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
			snd_req_sub (app, 22, 1);
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			// This restores the game phase and music saved before the title screen jumped here.
			// title_jump and title_menu_end_flg are then cleared.
			app.gamPha = app.bk_gamPha;
			bgm_req (app, app.bk_bgm);
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 7;
			sel_ctrl_sub_init (app, 2, app.selSys, 6, 3, 1);
			app.map_rewrite_flg = 1;
			app.title_jump = 0;
			app.title_menu_end_flg = 0;
		}
	}

	private void menu_load_draw (GameLib app)
	{
		snd_on_off_chk (app);
		name_window_draw (app, 209, 0, 542, 51);
		__setColor (app, 16777215);
		_drawString (app.menu_title, 243, 12);
		if (app.sav_tmp_dat[app.menu_csr][0] != 0) {
			short[] slotData = app.sav_tmp_dat[app.menu_csr];
			time_gold_draw (app, (slotData[7] & 65535) << 16 | slotData[6] & 65535, slotData[113], slotData[2], slotData[3], slotData[4], 0);
		}
		for (int slot = 0; slot < 3; slot++) {
			save_item_draw (app, slot, 103, 108 + 120 * slot, app.menu_csr);
		}
		// The confirmation overlay is drawn only in phase 22, over the same slot list that
		// menu_save_draw shows.
		if (app.sys_menu_pha == 22) {
			window_draw (app, -screen_ofx, 207, screen_width, 108, 16);
			__setColor (app, 16777215);
			string prompt = japan ? string.Format ("DATA.{0}をLOADしますか？", app.menu_sel + 1) : string.Format ("Load File {0}?", app.menu_sel + 1);
			_drawStringWidthCenter (prompt, 480, 220 + app.fonty);
			for (int answer = 0; answer < 2; answer++) {
				int frame = SYS_KEY_BUTTON_ON;
				int drawFlags = 1;
				__setColor (app, 16777215);
				if (answer == app.selAsk && app.sys_save[31] != 0) {
					frame = 33024;
					__setColor (app, 16776960);
					setHutiColor (app, 0);
					drawFlags |= 4;
				}
				draw_win_cur_area (app, 258 + answer * 261, 260, 183, 51, frame, KEY_DIR_4 + answer);
				string label = japan ? ask_str[answer] : e_ask_str[answer];
				drawString_sub (app, label, 349 + answer * 261, 274, drawFlags);
			}
		}
	}

	private void menu_load_ret (GameLib app)
	{
		// In phase 21 the whole load screen closes. In phase 22 only the confirmation closes.
		if (app.sys_menu_pha == 21) {
			app.selNum = app.bk_selNum;
			app.selVec = app.bk_selVec;
			app.selMax = app.bk_selMax;
			app.selXlen = app.bk_selXlen;
			app.selLoopMode = app.bk_selLoopMode;
			sel_ctrl_sub_init (app, 2, app.selSys, 6, 3, 1);
			app.title_jump = 0;
			app.sub_cock_draw_cancel_flg = 0;
			app.menu_title = japan ? "システム" : "System";
			kill_menu ();
		} else if (app.sys_menu_pha == 22) {
			app.sys_menu_pha = 21;
		}
	}

	private void menu_option_init (GameLib app)
	{
		// Fourteen option entries are set up, matching itemCount in menu_option_ctrl.
		sel_ctrl_init (app, 0, 0, 14);
		app.selOptSta = 0;
		app.selOpt = 0;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selGrp = 4;
		app.selSubMnu = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selEqu = 0;
		// Clearing the per-slider change flags means a slider release can play a sound only after
		// a value has changed on this screen.
		for (int channel = 0; channel < 3; channel++) {
			app.opt_sound_chg_flg[channel] = 0;
		}
		if (app.title_jump == 0) {
			app.sub_cock_draw_cancel_flg = 1;
			add_menu (new gameSystem.Delegate (menu_option_ctrl), new gameSystem.Delegate (menu_option_draw), new gameSystem.Delegate (menu_option_ret));
		} else {
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			// From the title the option screen runs as game phase 19 instead of a pushed menu
			// layer.
			app.gamPha = 19;
		}
		app.menu_title = japan ? "オプション" : "Option";
	}

	private void menu_option_ctrl (GameLib app)
	{
		int index, position;
		int touchAction = 0;
		int pageItems, lastPageStart, dataIndex, itemCount;
		int value;
		int sliderHandled = 0;
		long[] sliderKeys = new long[] { _KEY_DIR_ANA_ALL2, _KEY_DIR_ANA_ALL3 };
		app.genFlg = 0;
		pageItems = 6;
		itemCount = 14;
		// Options are paged six at a time, and lastPageStart is the first index of the last,
		// partial page. For example, if opt_dat_idx had 14 entries, lastPageStart = 12 and the
		// last page shows 14 % 6 = 2 items.
		lastPageStart = opt_dat_idx.Length / 6 * 6;
		if (app.selOptSta >= lastPageStart) {
			pageItems = opt_dat_idx.Length % 6;
		}
		// When opened from the title, one item is dropped from the count and from the last page,
		// so the final option is not reachable.
		if (app.title_jump == 1) {
			if (app.selOptSta >= lastPageStart) {
				pageItems--;
			}
			itemCount--;
		}
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0)) {
			if (app.vib_time_cnt == 0) {
				// Direct item and touch selection is skipped while any joyCnt bit in 1225 is held.
				if ((app.joyCnt & 1225L) == 0L) {
					if (touch_mode == 0) {
						if (app.selSubMnu == 0) {
							if ((app.joyTrg & 520192L) != 0L) {
								app.selOpt = app.selOptSta + get_sc_key_idx (app.joyTrg & 520192L);
								snd_req_sub (app, 21, 1);
							} else if ((app.joyTrg & 4194304L) != 0L) {
								touchAction = 1;
							}
						} else if (app.selSubMnu == 1) {
							if ((app.joyTrg & 12288L) != 0L) {
								index = get_sc_key_idx (app.joyTrg & 12288L);
								if (index != app.selAsk) {
									snd_req_sub (app, 21, 1);
									app.selAsk = index;
								} else {
									touchAction = 1;
								}
							}
						} else if ((app.joyTrg & _KEY_DIR_6) != 0L) {
							touchAction = 1;
						}
					} else if (app.selSubMnu == 0) {
						// A held slider key takes priority: selOpt jumps to that slider (0 or 1).
						// Other touch input is read only when neither slider is held (index
						// reaches 2).
						for (index = 0; index < 2; index++) {
							if ((app.joy & sliderKeys[index]) != 0L) {
								app.selOpt = index;
								break;
							}
						}
						if (index >= 2) {
							if ((app.joyTrg & 520192L) != 0L) {
								app.selOpt = app.selOptSta + get_sc_key_idx (app.joyTrg & 520192L);
								touchAction = 1;
							} else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L) {
								touchAction = 2;
							} else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L) {
								touchAction = 3;
							}
						}
					} else if (app.selSubMnu == 1) {
						if ((app.joyTrg & 12288L) != 0L) {
							app.selAsk = get_sc_key_idx (app.joyTrg & 12288L);
							touchAction = 1;
						}
					} else if ((app.joyTrg & _KEY_DIR_6) != 0L) {
						touchAction = 1;
					}
				}
				if (app.selSubMnu == 0) {
					if ((app.joyTrg & 8388608L) != 0L) {
						snd_req_sub (app, 22, 1);
						// selEqu toggles between 0 and 1.
						app.selEqu = app.selEqu + 1 & 1;
					} else if ((app.joyCnt & 9L) != 0L) {
						opt_csr_ctrl (app, 6, pageItems);
						app.genCnt = 0;
					} else if (app.selOpt < 2 && (app.joyCnt & 192L) != 0L) {
						index = opt_dat_idx[app.selOpt];
						int slot = systemSaveTable[index];
						app.genCnt++;
						if (app.genCnt >= 20) {
							app.genCnt = 20;
						}
						if ((app.joyCnt & 128L) != 0L) {
							if (app.sys_save[slot] == 0) {
								app.sys_save[slot] = 100;
							} else {
								app.sys_save[slot] -= (sbyte)app.genCnt;
								if (app.sys_save[slot] < 0) {
									app.sys_save[slot] = 0;
								}
							}
						} else if (app.sys_save[slot] == 100) {
							app.sys_save[slot] = 0;
						} else {
							app.sys_save[slot] += (sbyte)app.genCnt;
							if (app.sys_save[slot] > 100) {
								app.sys_save[slot] = 100;
							}
						}
						snd_vol_chg_idx (index, app.sys_save[slot]);
					} else if ((app.joyTrg & 128L) != 0L || touchAction == 2) {
						snd_req_sub (app, 21, 1);
						// Paging back from the first page wraps to lastPageStart. If that start
						// lies at or beyond itemCount, it steps back one more page. For example,
						// 12 entries with itemCount 13 give 12, but with 12 entries and itemCount
						// 12 the start would become 6.
						app.selOptSta -= 6;
						if (app.selOptSta < 0) {
							app.selOptSta = lastPageStart;
							if (app.selOptSta >= itemCount) {
								app.selOptSta -= 6;
							}
						}
						app.selOpt = app.selOptSta;
						app.genCnt = 0;
						app.genFlg = 1;
					} else if ((app.joyTrg & 64L) != 0L || touchAction == 3) {
						snd_req_sub (app, 21, 1);
						app.selOptSta += 6;
						// Paging forward past itemCount wraps to the first page.
						if (app.selOptSta >= itemCount) {
							app.selOptSta = 0;
						}
						app.selOpt = app.selOptSta;
						app.genCnt = 0;
						app.genFlg = 2;
					} else {
						// The acceleration counter resets once no 192 direction is held on a
						// slider.
						if (app.selOpt < 2 && (app.joy & 192L) == 0L) {
							app.genCnt = 0;
						}
						for (index = 0; index < 2; index++) {
							if (sliderHandled != 0) {
								continue;
							}
							int slot = systemSaveTable[index];
							if ((app.joy & sliderKeys[index]) != 0L) {
								position = get_analog_item_bar_cur_pos (app, 472, 374, 1, index + 1);
								// The bar position, 0 to 374, is scaled to 0 to 100 with integer
								// steps. Position 187 gives 187*65535/374 = 32767, then *100/65535
								// = 49, and position 374 gives exactly 100.
								value = position * 65535 / 374 * 100 / 65535;
								int previous = app.sys_save[slot];
								app.sys_save[slot] = (sbyte)value;
								// Volume is pushed only when the stored value really changes. The
								// flag set here makes releasing slider 1 play a confirmation sound
								// once.
								if (previous != app.sys_save[slot]) {
									snd_vol_chg_idx (index, value);
									app.opt_sound_chg_flg[index] = 1;
								}
								sliderHandled = 1;
							} else if (app.opt_sound_chg_flg[index] != 0) {
								if (index == 1) {
									snd_req_sub (app, 21, 1);
								}
								app.opt_sound_chg_flg[index] = 0;
							}
						}
						if (app.selOpt >= 2 && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touchAction != 0)) {
							// Option 13 is inert while btl_jump is set: it plays no sound and its
							// value does not change.
							bool optionEnabled = app.selOpt != 13 || app.btl_jump == 0;
							if (optionEnabled) {
								snd_req_sub (app, 22, 1);
							}
							if (app.selOpt == 4) {
								menu_setting_init (app);
							} else if (app.selOpt == 2 || app.selOpt == 11) {
								app.selSubMnu = 1;
								app.selAsk = 0;
							} else if (optionEnabled) {
								dataIndex = opt_dat_idx[app.selOpt];
								int slot = systemSaveTable[dataIndex];
								if (app.selOpt == 99 && app.sys_save[20] != 0) {
									app.sys_save[20] = 0;
									app.sys_save[slot] = 0;
									app.sys_save[1] = 1;
									shared_data._soundFlg = 1;
								}
								value = app.sys_save[slot];
								// Cycled options step through 0 to opt_idx_cnt − 1 and wrap to 0.
								// Option 8 stores its value at once and calls vib_time_set with 3
								// when advancing or 99 when wrapping.
								if (value < opt_idx_cnt[dataIndex] - 1) {
									value++;
									if (app.selOpt == 8) {
										app.sys_save[slot] = (sbyte)value;
										vib_time_set (app, 3);
									}
								} else {
									value = 0;
									if (app.selOpt == 8) {
										app.sys_save[slot] = (sbyte)value;
										vib_time_set (app, 99);
									}
								}
								if (app.selOpt == 3) {
									ply_next_pos_init (app);
									// For value 2, the key image is scaled to 120 %. If its right
									// or bottom edge would pass 470 or 640, it is moved inside,
									// and the new offsets are saved. For example, width 100 gives
									// 120. With ofsX 400, 14 + 400 + 120 = 534 > 470, so x becomes
									// 456 − 120 = 336.
									if (value == 2) {
										int keyWidth = get_sys_image_size (2, 0) * 120 / 100;
										int keyHeight = get_sys_image_size (2, 1) * 120 / 100;
										if (14 + shared_data.key_disp_ofs[0].ofsX + keyWidth > 470) {
											key_pos_chg (456 - keyWidth, 9999);
										}
										if (370 + shared_data.key_disp_ofs[0].ofsY + keyHeight > 640) {
											key_pos_chg (9999, 270 - keyHeight);
										}
										key_pos_save (app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
									}
									if (value > 0) {
										// sys_save[43] follows option 3 as value − 1 and is left
										// unchanged when value is 0.
										app.sys_save[43] = (sbyte)(value - 1);
									}
								} else if (app.selOpt == 99) {
									app.selSubMnu = 2;
								}
								app.sys_save[slot] = (sbyte)value;
								// Every change is written back at once as the first 256 settings
								// entries.
								data_idx_save (app, app.sys_save, 0, 0, 256);
							}
						}
					}
				} else if (app.selSubMnu == 1) {
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touchAction != 0) {
						snd_req_sub (app, 22, 1);
						app.selSubMnu = 0;
						// Answer 0 resets both volume entries to 50 and pushes the stored slider
						// values back to the sound system. For option 11, further entries and the
						// key position are also reset.
						if (app.selAsk == 0) {
							app.sys_save[2] = 50;
							app.sys_save[26] = 50;
							for (index = 0; index < 2; index++) {
								snd_vol_chg_idx (index, app.sys_save[systemSaveTable[index]]);
							}
							if (app.selOpt == 11) {
								app.sys_save[3] = 1;
								app.sys_save[18] = 0;
								app.sys_save[28] = 0;
								app.sys_save[29] = 0;
								app.sys_save[30] = 0;
								app.sys_save[41] = 0;
								app.sys_save[22] = 1;
								app.sys_save[42] = 100;
								app.sys_save[44] = 1;
								app.sys_save[45] = 0;
								app.sys_save[43] = 0;
								// This clears the 44 entries from 200 to 243.
								for (index = 200; index < 244; index++) {
									app.sys_save[index] = 0;
								}
								key_pos_chg (0, 0);
							}
							data_idx_save (app, app.sys_save, 0, 0, 256);
						}
					} else if ((app.joyCnt & 192L) != 0L) {
						snd_req_sub (app, 21, 1);
						// selAsk alternates between 0 and 1.
						app.selAsk = app.selAsk + 1 & 1;
					}
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touchAction != 0) {
					snd_req_sub (app, 22, 1);
					app.selSubMnu = 0;
				}
			} else {
				// While vib_time_cnt is nonzero, input is ignored and only the timers are stepped.
				// curTim cycles through sysTim % 3.
				app.sysTim--;
				app.curTim = app.sysTim % 3;
			}
		}
		if (app.title_jump != 0 && app.menu_act_time == 0) {
			// In title mode the soft key inside a sub-menu only closes the sub-menu. On the main
			// list it leaves the screen, applying text speed and scr_flg[140] and saving the
			// settings before returning to the title phase.
			if (app.selSubMnu == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
				snd_req_sub (app, 22, 1);
				app.gamPha = app.bk_gamPha;
				bgm_req (app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 7;
				sel_ctrl_sub_init (app, 2, app.selSys, 6, 3, 1);
				vib_time_set (app, 99);
				txt_spd_chg (app);
				app.scr_flg[140] = app.sys_save[25];
				app.title_jump = 0;
				data_idx_save (app, app.sys_save, 0, 0, 256);
				analytics_setting (app);
				app.title_menu_end_flg = 0;
			} else if (app.selSubMnu != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
				snd_req_sub (app, 22, 1);
				app.selSubMnu = 0;
			}
		}
	}
}
