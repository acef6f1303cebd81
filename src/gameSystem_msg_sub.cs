public partial class gameSystem
{
	int[] bup_base_ptn_tbl = { 785, 818, 851, 885, 918 };	// first pattern of each character's portrait, as menu_stat_draw's
	int efe_hen_bmp_st = 0;				// first image and cut number of the loaded effect data
	int efe_hen_cut_st = 0;
	sbyte[] efe_data_buf = null;		// effect data read by readb_efe_data
	int[] efe_data_ofs = new int[0];	// start of each effect in efe_data_buf

	/// <summary>
	/// "\G" in a message: the digits after it pick the screen (scr_hensu[277]) that msg_game_ctrl
	/// sets up, since [276] is 2. The message waits (5) until [276] is back to 1.
	/// </summary>
	void msg_game_set(gameSystem.GameLib app)
	{
		int num = 0;
		while ((app.scr_data[app.scr_msg_idx + 1] & 255) >= 48 && (app.scr_data[app.scr_msg_idx + 1] & 255) <= 57) {
			app.scr_msg_idx++;
			num = num * 10 + (app.scr_data[app.scr_msg_idx] & 255) - 48;
		}
		app.scr_msg_idx++;
		app.scr_hensu[277] = (short)num;
		app.scr_hensu[276] = 2;
	}

	/// <summary>
	/// Clears the window for the next page and resets the once-per-page guards of the % codes, as the
	/// choice answer does. Then it carries out what the page's codes recorded: a %J / %R jump, else a
	/// %j jump to its chosen target, searched for from where the text stopped (on another map: a
	/// warp there); then a %t warp. With no jump a page break reads on and an ended message lets
	/// the script go on. mode 1 is a key press (a read page or a skip), 0 the game's own advance.
	/// </summary>
	void next_msg_set(gameSystem.GameLib app, int mode)
	{
		int start = app.scr_msg_idx != -1 ? app.scr_msg_idx : app.scr_msg_idx_mem;
		int j = app.msg_if_jyoken;
		scr_msg_clr(app);
		app.scr_bgm_req_flg = app.scr_snd_req_flg = 0;
		app.mes_medal_flg = app.mes_gold_flg = app.mes_vib_flg = app.mes_kakin_point_flg = 0;
		app.mes_fuki_bit = app.tefe_set_flg = app.top_msg_set_flg = app.item_clr_flg = app.item_set_flg = 0;
		app.mes_befe_bit = app.mes_hen_bit = app.mes_flg_bit = 0;
		if (app.msg_jmp_flg != 0) {
			msg_jmp_go(app, start, app.msg_jmp_map, app.msg_jmp_lavel, app.msg_jmp_x, app.msg_jmp_y, app.msg_jmp_muki);
		} else if (j != -1) {
			msg_jmp_go(app, start, app.msg_if_jmp_map[j], app.msg_if_jmp_lavel[j], app.msg_if_jmp_x[j], app.msg_if_jmp_y[j], app.msg_if_jmp_muki[j]);
		}
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		mes_worp_chk(app);
	}

	/// <summary>
	/// A jump of next_msg_set: on this map the text goes on at message \label found after start, and
	/// a given tile x, y and facing also place the player; another map is a warp there (to x, y when
	/// given), which %t's warp code carries out, and the message ends.
	/// </summary>
	void msg_jmp_go(gameSystem.GameLib app, int start, int map, int label, int x, int y, int muki)
	{
		if (map != app.scr_hensu[299]) {
			app.scr_msg_idx = -1;
			app.worpMap = map << 2;
			app.worpPosX = x < 0 ? -1 : x * 60;
			app.worpPosY = y * 60;
			app.worpMuki = (sbyte)muki;
			app.worpFlg = 2;
			app.mes_worp_flg = 1;
			return;
		}
		app.scr_msg_idx = start == -1 ? -1 : chk_scr_msg(app, start, label);
		if (x >= 0) {
			chara_worp(app, (short)(x * 60), (short)(y * 60), (sbyte)muki);
		}
	}

	void bup_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < app.bupNum.Length; i++) {
			app.bupNum[i] = 0;
			app.bupOldNum[i] = -1;
		}
		app.bup_active_num = -1;
		app.cptDrw |= 0x201;
	}

	/// <summary>
	/// Puts bust-up chr in slot 0..2; slot 3 sets all of them. Bust-up n (1 to 5) is character
	/// n - 1's portrait, the one the status screen shows: file set1 n - 1 into image 5 + slot, its
	/// cells at that character's patterns. 0 empties the slot. The window is redrawn.
	/// </summary>
	void bup_set(gameSystem.GameLib app, int chr, int slot)
	{
		short[][] ptn = { BupPattern00, BupPattern01, BupPattern02, BupPattern03, BupPattern04 };
		for (int i = 0; i < app.bupNum.Length; i++) {
			if (slot == 3 || slot == i) {
				app.bupNum[i] = (short)chr;
				app.bupOldNum[i] = (sbyte)chr;
				image_delete(app, 5 + i);
				if (chr > 0 && chr <= ptn.Length) {
					image_ptn_set_name_png(app, "set1", 5 + i, ptn[chr - 1], bup_base_ptn_tbl[chr - 1], chr - 1, KEY_ALL_WORK_IDX);
				}
			}
		}
		app.cptDrw |= 0x201;
	}

	/// <summary>
	/// Opens shop shop_no on its top menu (buy / sell / quit) with the goods to buy: greeting row
	/// scr_hensu[250], the shop in scr_hensu[301] while select_shop_item runs it. mode is the money
	/// of a field shop: 0 gold, 4 scr_hensu[255]. The paid shop 9 takes paid points (shop_mode 8),
	/// opens on its list and is run by kakin_chk_ctrl at its screens 2 to 4, so 301 stays free.
	/// </summary>
	void shop_menu_make(gameSystem.GameLib app, int shop_no, int mode)
	{
		if (shop_no != 9) {
			app.scr_hensu[301] = (short)shop_no;
			app.selAsk = 0;
		}
		app.scr_hensu[250] = (short)shop_no;
		app.shop_mode = (sbyte)(shop_no == 9 ? 8 : mode);
		app.shop_sel_flg = (sbyte)(shop_no == 9 ? 1 : 0);
		app.itemIdx = app.itemIdxSta = 0;
		shop_list_make(app, shop_no);
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
	}

	/// <summary>
	/// Fills the rows item_list_draw's type 10 shows: shop_item_list the item, shop_price_list its
	/// price, menu_one_page_data its name, have_item_list how many may be held (the paid shop's
	/// limit). Buying: the goods of shop_no at item_price_tbl; selling (shop_mode 1): the items
	/// held, at half price, -1 for those no shop takes. Counts and total start at 0.
	/// </summary>
	void shop_list_make(gameSystem.GameLib app, int shop_no)
	{
		int max = 0;
		if (app.shop_mode == 1) {
			for (int no = 0; no < 379; no++) {
				if (app.scr_flg[590 + no] > 0) {
					app.shop_item_list[max++] = (short)no;
				}
			}
		} else {
			foreach (short no in shop_goods_tbl[shop_no]) {
				app.shop_item_list[max++] = no;
			}
		}
		for (int i = 0; i < max; i++) {
			int no = app.shop_item_list[i];
			app.shop_price_list[i] = item_price_tbl[no];
			if (app.shop_mode == 1) {
				app.shop_price_list[i] = item_price_tbl[no] > 0 ? item_price_tbl[no] / 2 : -1;
			}
			app.menu_one_page_data[i] = japan ? item_nam_tbl[no] : e_item_nam_tbl[no];
			app.have_item_list[i] = (short)(no >= 379 ? 1 : 99);
			app.shop_buy_num_list[i] = 0;
		}
		app.have_item_list_max = (short)max;
		app.shop_all_price = 0;
		if (app.itemIdx >= max) {
			app.itemIdx = app.itemIdxSta = 0;
		}
		drag_button_init(0, 1, 377, 88, max, 4, 1, app.itemIdxSta);
	}

	/// <summary>
	/// One frame of the open shop: its input, then its drawing. While a dialog is up only the
	/// drawing runs (dialog redraws the shop behind it). shop_sel_flg: 0 the top menu, 1 the list
	/// (right or + one more, left or - one less, select or the buy/sell key pays), 2 the yes/no of
	/// the total, 11 the short-of-money message. Quitting closes the shop and ends the \G1 screen
	/// that opened it (276 to 1); Back on the paid shop's list goes to kakin_chk_ctrl's menu.
	/// </summary>
	void select_shop_item(gameSystem.GameLib app, int shop_no)
	{
		if (shop_no == 0) return;
		int money = sint_get(app, app.scr_hensu, 308);
		int icon = 238;
		if (app.shop_mode == 4) {
			money = app.scr_hensu[255];
			icon = 430;
		} else if (app.shop_mode == 8) {
			money = sint_get(app, app.kakin_hensu, 0);
			icon = 434;
		}
		int max = app.shop_mode == 4 ? 2 : 3;
		int idx = app.itemIdx;
		int no = app.shop_item_list[idx];
		int decide = 0;
		if (app.dialogFlg == 0) {
			if (app.shop_sel_flg == 0) {
				// Keys 15 to 17: the field's cockpit keeps 14 for its menu while a shop opened by
				// scr_hensu[301] runs.
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 229376L) != 0L) {
					int a = get_sc_key_idx(app.joyTrg & 229376L) - 3;
					if (app.selAsk != a) {
						app.selAsk = a;
						snd_req_sub(app, KEY_DIR_9, 1);
					} else {
						decide = 1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L || ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) && app.selAsk == max - 1) {
					snd_req_sub(app, KEY_DIR_10, 1);
					app.scr_hensu[301] = 0;
					// A shop run from scr_go_pause_ctrl ends when 303 is 0.
					app.scr_hensu[303] = 0;
					if (app.scr_hensu[276] == 3 && app.scr_hensu[277] == 1) {
						app.scr_hensu[276] = 1;
						app.scr_hensu[277] = 0;
					}
					app.not_flip_cnt = 1;
					app.sftKeyChg = app.sftKeyChg2 = 0;
					app.map_rewrite_flg = 1;
					return;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					if (app.selAsk == 1) {
						app.shop_mode = 1;
					} else if (app.shop_mode == 1) {
						app.shop_mode = 0;
					}
					app.itemIdx = app.itemIdxSta = 0;
					shop_list_make(app, shop_no);
					app.shop_sel_flg = 1;
				} else if ((app.joyCnt & 9L) != 0L) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk = (app.selAsk + ((app.joyCnt & 1L) != 0L ? max - 1 : 1)) % max;
				}
			} else if (app.shop_sel_flg == 1) {
				app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 0, 0);
				idx = app.itemIdx;
				no = app.shop_item_list[idx];
				int price = app.shop_price_list[idx];
				int add = 0;
				int pay = 0;
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
					snd_req_sub(app, KEY_DIR_10, 1);
					shop_list_make(app, shop_no);
					app.selAsk = app.shop_mode == 1 ? 1 : 0;
					if (app.shop_mode == 8) {
						app.selItm = 1;
					} else {
						app.shop_sel_flg = 0;
					}
				} else if (app.have_item_list_max == 0) {
				} else if ((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_3)) != 0L) {
					// With nothing counted yet, one of the row under the cursor is taken.
					pay = 1;
					if (app.shop_all_price == 0) {
						add = 1;
					}
				} else if ((app.joyTrg & (0x80L | _KEY_DIR_0)) != 0L) {
					if (app.shop_buy_num_list[idx] > 0) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.shop_buy_num_list[idx]--;
						app.shop_all_price -= price;
					}
				} else if ((app.joyTrg & (0x40L | _KEY_DIR_1)) != 0L) {
					add = 1;
				} else {
					item_csr_ctrl(app, 4, app.have_item_list_max, 1);
					drag_button_idx_chk(0, app.itemIdxSta);
				}
				if (add != 0 && price >= 0) {
					// The same limits as item_list_draw's greyed rows: the money, 99 held (the
					// paid shop: have_item_list), and what is held when selling.
					if (app.shop_mode != 1 && money < app.shop_all_price + price) {
						snd_req_sub(app, KEY_DIR_10, 1);
						app.shop_sel_flg = 11;
						app.sftKeyChg = 0;
						pay = 0;
					} else if (app.shop_mode == 1 ? app.shop_buy_num_list[idx] < get_have_item_num(app, (short)no, 1) :
						get_have_item_num(app, (short)no, 0) + app.shop_buy_num_list[idx] < (app.shop_mode == 8 ? app.have_item_list[idx] : 99)) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.shop_buy_num_list[idx]++;
						app.shop_all_price += price;
					}
				}
				if (pay != 0 && app.shop_all_price > 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					app.shop_sel_flg = 2;
					app.selAsk = 0;
				}
			} else if (app.shop_sel_flg == 2) {
				if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L) {
					int a = get_sc_key_idx(app.joyTrg & 12288L);
					if (app.selAsk != a) {
						app.selAsk = a;
						snd_req_sub(app, KEY_DIR_9, 1);
					} else {
						decide = 1;
					}
				}
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L || ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) && app.selAsk != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					app.shop_sel_flg = 1;
				} else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0) {
					// Bought: the money goes and the items come; sold: the items go and gold comes.
					for (int i = 0; i < app.have_item_list_max; i++) {
						if (app.shop_buy_num_list[i] > 0) {
							app.item_chk_cnt = app.shop_buy_num_list[i];
							item_chk(app, app.shop_item_list[i], app.shop_mode == 1 ? 0 : 1);
						}
					}
					if (app.shop_mode == 1) {
						hen_gold_add(app, app.shop_all_price);
					} else if (app.shop_mode == 4) {
						app.scr_hensu[255] -= (short)app.shop_all_price;
					} else if (app.shop_mode == 8) {
						kakin_point_add(app, -app.shop_all_price);
					} else {
						hen_gold_add(app, -app.shop_all_price);
					}
					snd_req_sub(app, KEY_DIR_1, 1);
					shop_list_make(app, shop_no);
					app.shop_sel_flg = 1;
				} else if ((app.joyCnt & 201L) != 0L) {
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selAsk = app.selAsk + 1 & 1;
				}
			} else if ((app.joyTrg & (_KEY_DIR_SELECT | _KEY_DIR_SOFT1 | _KEY_DIR_0)) != 0L) {
				snd_req_sub(app, KEY_DIR_10, 1);
				app.shop_sel_flg = 1;
				app.sftKeyChg = 3;
			}
			idx = app.itemIdx;
			no = app.shop_item_list[idx];
		}

		if (app.shop_mode != 8) {
			// The paid shop's background and balance are kakin_menu_draw's.
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 465, 127, 0, 75, 75, 0);
			name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
			__setColor(app, 0xFFFFFF);
			_drawString(japan ? "ショップ" : "Shop", 243, KEY_DIR_0);
			draw_ptn(app, app.shop_mode == 4 ? 234 : 233, 562, 14);
			draw_kazu(app, money, 1, 710, KEY_DIR_3);
		}
		msg_window_draw(app, -screen_ofx, 465, 0);
		__setColor(app, 0xFFFFFF);
		// Greeting row: 1 buying, 2 selling, 3 the top menu.
		int msg = app.shop_sel_flg == 0 ? 3 : app.shop_mode == 1 ? 2 : 1;
		_drawString(japan ? shop_sel_msg_tbl[app.scr_hensu[250], msg] : e_shop_sel_msg_tbl[app.scr_hensu[250], msg], 40, 477);
		if (app.shop_sel_flg == 0) {
			string[] u = { "買う", "売る", "やめる" };
			string[] x = { "Buy", "Sell", "Quit" };
			for (int a = 0; a < max; a++) {
				int f = 32;
				int b = 1;
				__setColor(app, 0xFFFFFF);
				if (a == app.selAsk) {
					f = 32800;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
					b |= 4;
				}
				int row = a == max - 1 ? 2 : a;
				draw_win_cur_area(app, 138, 120 + a * 90, 684, 80, f, 15 + a);
				drawString_sub(app, japan ? u[row] : x[row], 480, 148 + a * 90, b);
			}
			return;
		}
		if (app.have_item_list_max == 0) {
			if (app.shop_mode == 1) {
				drawStringCenter(japan ? "売れる物を持っていません" : "Nothing to sell!", 480, 235);
			}
			return;
		}
		for (int i = 0; i < 2; i++) {
			_drawString(japan ? item_setumei_tbl[(no << 1) + i] : e_item_setumei_tbl[(no << 1) + i], 40, 525 + i * 48);
		}
		drag_area_set(0, 95, 34, 377, 438, 0, KEY_DIR_ANA_ALL, 4, 1, 377, 88, 0, 97);
		item_list_draw(app, 95, 84, 377, 88, 0, 97, app.shop_item_list, app.menu_one_page_data, ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, app.shop_sel_flg == 1 ? -1 : -2, 10, -1);
		window_draw(app, 500, 84, 400, 379, 8);
		__setColor(app, 0xFFFFFF);
		_drawString(japan ? "個数" : "Quantity", 530, 100);
		draw_win_cur_area(app, 530, 150, 100, 64, 32, 12);
		drawString_sub(app, "－", 580, 166, 1);
		drawStringCenter(app.shop_buy_num_list[idx].ToString(), 700, 166);
		draw_win_cur_area(app, 770, 150, 100, 64, 32, 13);
		drawString_sub(app, "＋", 820, 166, 1);
		_drawString(japan ? "合計" : "Total", 530, 250);
		drawStringCenter(app.shop_all_price.ToString(), 760, 250);
		draw_ptn(app, icon, 850, 252);
		draw_win_cur_area(app, 530, 330, 340, 80, 32, 15);
		drawString_sub(app, app.shop_mode == 1 ? (japan ? "売る" : "Sell") : (japan ? "買う" : "Buy"), 700, 358, 1);
		if (app.shop_sel_flg == 2) {
			window_draw(app, -screen_ofx, 266, screen_width, 108, KEY_DIR_4);
			__setColor(app, 0xFFFFFF);
			if (app.shop_mode == 1) {
				drawStringCenter(string.Format(japan ? "{0} で引き取ります。よろしいですか？" : "I can give you {0} for that. All right?", app.shop_all_price), 480, 280);
			} else {
				drawStringCenter(string.Format(japan ? "合計 {0} です。よろしいですか？" : "That comes to {0}. All right?", app.shop_all_price), 480, 280);
			}
			for (int a = 0; a < 2; a++) {
				int b = 256;
				int fl = 1;
				__setColor(app, 0xFFFFFF);
				if (a == app.selAsk && app.sys_save[KEY_DIR_19] != 0) {
					b = 0x8100;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
					fl |= 4;
				}
				draw_win_cur_area(app, 258 + a * 261, 319, 183, KEY_DIR_ANA_ALL2, b, KEY_DIR_0 + a);
				drawString_sub(app, japan ? ask_str[a] : e_ask_str[a], 348 + a * 261, 332, fl);
			}
		} else if (app.shop_sel_flg == 11) {
			window_draw(app, -screen_ofx, 266, screen_width, 108, 2048);
			__setColor(app, 0xFFFFFF);
			if (app.shop_mode == 8) {
				drawStringCenter(japan ? "AHPが足りません！" : "Not enough AHP!", 480, 308);
			} else {
				drawStringCenter(japan ? "GOLDが足りません！" : "Not enough money!", 480, 308);
			}
			draw_ptn(app, 249, 890, 300 + app.sysTim / 4 % 5);
			sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
		}
	}

	/// <summary>
	/// Draws the screens requested in bak_draw (cptDrw, with the open menu's mnuFlg bits). 1 asks
	/// for the map, 4 the battle's item (phase 8) or skill list, 2 and 2048 the battle's party
	/// status row and result window (btl_cock_wrt), 0x200 the bust-ups, 8 the message window and
	/// text, 0x400 the speaker's name, 32 the menu, 16 its open page (the menu stack's draw step),
	/// 0x4000000 the paid shop, and 65536, 131072, 262144 and 0x20000000 the name entry, jewel
	/// synthesis, arena and quest screens that messages open (\G); those draw over the message.
	/// Every screen is drawn again each frame, so all of bak_draw is done.
	/// </summary>
	int cock_wrt(gameSystem.GameLib app, int bak_draw)
	{
		if ((bak_draw & 1) != 0) {
			app.map_rewrite_flg = 1;
		}
		if ((bak_draw & 4) != 0) {
			if (app.btl_pha == 8) {
				menu_item_draw(app);
			} else {
				menu_skill_draw(app);
			}
		}
		btl_cock_wrt(app, bak_draw);
		if ((bak_draw & 0x200) != 0) {
			for (int i = 0; i < app.bupNum.Length; i++) {
				int chr = app.bupNum[i] - 1;
				if (chr >= 0 && chr < 5 && shared_data.all_img[5 + i] != -1) {
					msg_bup_draw(app, -128 + i * 320, 172, chr, bup_base_ptn_tbl[chr], app.face_type, app.mouth_type, app.tere_type);
				}
			}
		}
		if ((bak_draw & 8) != 0) {
			// A chest's message is drawn at mid-screen, its text from y 226.
			msg_window_draw(app, -screen_ofx, app.scr_tbox_msg_flg != 0 ? 218 : 465, 0);
			scr_msg_draw(app);
		}
		if ((bak_draw & 0x400) != 0) {
			scr_name_draw(app);
		}
		if ((bak_draw & 32) != 0) {
			menu_main_draw(app, 0, bak_draw);
		}
		// The shop opened from the menu covers it; a save menu opened from the shop is drawn over it.
		if ((bak_draw & 0x4000000) != 0) {
			kakin_menu_draw(app, bak_draw);
		}
		if ((bak_draw & 16) != 0) {
			menu_exec(app, 1);
		}
		if ((bak_draw & 65536) != 0) {
			name_input_draw(app);
		}
		if ((bak_draw & 131072) != 0) {
			jewel_gousei_draw(app);
		}
		if ((bak_draw & 262144) != 0) {
			tougijyou_draw(app);
		}
		if ((bak_draw & 0x20000000) != 0) {
			mission_draw(app, 1);
		}
		return bak_draw;
	}

	/// <summary>
	/// Frees the portraits (the status screen's, image 4, and the message bust-ups) and clears the
	/// bust-up slots.
	/// </summary>
	void ctl_img_free(gameSystem.GameLib app)
	{
		image_delete(app, 4);
		bup_set(app, 0, 3);
		bup_init(app);
	}

	void efe_hen_init(int bmp_st, int cut_st)
	{
		efe_hen_bmp_st = bmp_st;
		efe_hen_cut_st = cut_st;
	}

	void efe_buff_reset()
	{
		for (int i = 0; i < 100; i++) {
			efe_init(i);
		}
		next_control_free = 0;
	}

	/// <summary>
	/// Effect data at ofs: a little-endian count, then that many 4-byte starts relative to ofs.
	/// </summary>
	void readb_efe_data(sbyte[] buf, int ofs, int mode)
	{
		int cnt = (buf[ofs] & 0xff) | (buf[ofs + 1] & 0xff) << 8;
		efe_data_buf = buf;
		efe_data_ofs = new int[cnt];
		for (int i = 0; i < cnt; i++) {
			int p = ofs + 2 + i * 4;
			efe_data_ofs[i] = ofs + ((buf[p] & 0xff) | (buf[p + 1] & 0xff) << 8 | (buf[p + 2] & 0xff) << 16 | (buf[p + 3] & 0xff) << 24);
		}
	}
}
