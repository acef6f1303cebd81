public partial class gameSystem
{
		/// <summary>
		/// Draws the equipment screen for one party member: three slot rows, the list of owned
		/// items that can be equipped, a two-line description, and a stat panel. While an item in
		/// the list is highlighted, it previews stat changes by equipping that item, re-reading the
		/// stats and then putting the old item back.
		/// </summary>
		void menu_soubi_draw(GameLib app)
		{
			int i;
			int a;
			int j;
			int y;
			int q;
			int g;
			int h;
			int r;
			// Each row holds three scr_hensu base offsets, each added to g. Their sum is the value
			// drawn on stat rows 2 to 5, one row per icon in soubi_icon_tbl.
			int[][] bup_tbl = new int[][]{
				new int[]{490, 586, 928},
				new int[]{514, 610, 952},
				new int[]{506, 594, 936},
				new int[]{522, 602, 944}
			};
			int[] soubi_com_tbl = new int[]{327, 328, 329};
			int[] soubi_icon_tbl = new int[]{228, 230, 229, 231};
			// Holds the stats as they are before the preview. Indices 0 to 3 come from bup_tbl, 4
			// is the icon-225 total and 5 is the icon-226 total. The preview pass compares its
			// sums against these values.
			int[] soubi_pow = new int[6];
			
			// g is the value stored for the shown party slot. It is used as an offset into every
			// per-character scr_hensu block below.
			g = app.scr_hensu[269 + app.show_chr];
			name_window_draw_sub(app, 209, 0, 542, KEY_DIR_ANA_ALL2, 1);
			window_draw(app, -screen_ofx, 562, screen_width, 78, 8);
			menu_bup_draw(app, 466, 4, g, 0, 0);
			name_window_draw_sub(app, 209, 0, 542, KEY_DIR_ANA_ALL2, 2);
			// The page arrows and their touch areas appear only when the party has more than one
			// member and the slot rows, not the item list, have focus.
			if (app.player_max > 1 && app.show_equ_sel == 0)
			{
				draw_ptn_sub(app, 374, 452, 2, 75, 75, 0);
				// The touch area is scaled to 75 percent to match the 75 percent drawing, for
				// example a 120 px wide pattern gives a 90 px wide key area.
				sys_key_req(KEY_DIR_3, 452, 2, get_ptn_width(app, 374) * 75 / 100, get_ptn_height(app, 374) * 75 / 100, 1, 2);
				draw_ptn_sub(app, 375, 679, 2, 75, 75, 0);
				sys_key_req(KEY_DIR_4, 679, 2, get_ptn_width(app, 375) * 75 / 100, get_ptn_height(app, 375) * 75 / 100, 1, 2);
			}
			menu_line_draw(app, -screen_ofx, 70, screen_width);
			__setColor(app, 15260331);
			_fillRect(412, 85, 2, 467);
			__setColor(app, 0);
			_fillRect(412, 550, 2, 2);
			__setColor(app, 16777215);
			_drawString(app.menu_title, 243, KEY_DIR_0);
			// The three slot rows are 96 px apart, at y = 85, 181 and 277.
			for (a = 0; a < 3; a++)
			{
				y = 85 + a * 96;
				h = 8;
				q = 0;
				__setColor(app, 16777215);
				// The selected slot gets flags 32776, plus 131072 while the item list has focus.
				// When the 524288 bit of mnuFlg is set, it drops back to the plain 8.
				if (a == app.selEqu)
				{
					h = 32776;
					if (app.show_equ_sel != 0)
					{
						h |= 131072;
					}
					else if ((app.mnuFlg & 524288) != 0)
					{
						h = 8;
					}
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					q |= 4;
				}
				// The slot is only given a touch key while the 524288 bit is clear. While the
				// prompt window is up, the slots cannot be tapped.
				draw_win_cur_area(app, 8, y, 387, 85, h, (app.mnuFlg & 524288) == 0 ? (KEY_DIR_0 + a) : 0);
				draw_ptn_sub2(app,soubi_com_tbl[a], KEY_DIR_15, y + 14, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				// i is the item id in slot a. Ids below 90 are treated as an empty slot.
				i = app.scr_hensu[soubi_idx_tbl[a] + g];
				if (i >= 90)
				{
					if (japan)
					{
						drawString_sub(app, item_nam_tbl[i], 58, y + KEY_DIR_3, q);
					}
					else
					{
						drawString_sub(app, e_item_nam_tbl[i], 58, y + KEY_DIR_3, q);
					}
					// The id range picks the stat that is shown. 90 to 197 use wep_str_tbl[i - 90]
					// with icon 225. 198 to 256 use armorDefenseTable[i - 198] with icon 226. 257
					// and above show the jewel count. For example, id 200 reads
					// armorDefenseTable[2].
					if (i < 198)
					{
						draw_ptn(app, 225, 264, y + KEY_DIR_ANA_ALL2);
						draw_kazu(app, wep_str_tbl[i - 90], 1, 350, y + KEY_DIR_ANA_ALL3);
					}
					else if (i < 257)
					{
						draw_ptn(app, 226, 264, y + KEY_DIR_ANA_ALL2);
						draw_kazu(app, armorDefenseTable[(i - 198)], 1, 350, y + KEY_DIR_ANA_ALL3);
					}
					else
					{
						if (japan)
						{
							drawString_sub(app, "ジュエル装着数", 161, y + KEY_DIR_ANA_ALL, q);
						}
						else
						{
							drawString_sub(app, "Jewels equipped: ", 161, y + KEY_DIR_ANA_ALL, q);
						}
						draw_kazu(app, get_equ_jewel_num(app, g),1, 350, y + KEY_DIR_ANA_ALL3);
					}
				}
				else
				{
					if (japan)
					{
						drawString_sub(app, "未装備", 58, y + KEY_DIR_3, q);
					}
					else
					{
						drawString_sub(app, "Empty", 58, y + KEY_DIR_3, q);
					}
				}
			}
			if (app.have_item_list_max > 0)
			{
				drag_area_set(0, 430, KEY_DIR_23, 387, 580, 0, KEY_DIR_ANA_ALL, 5, 1, 387, 85, 0, 96);
			}
			// r is -2 when the list does not have focus or the prompt is open, and -1 otherwise.
			// item_list_draw receives it as its cursor argument.
			r = -1;
			if (app.show_equ_sel == 0 || (app.mnuFlg & 524288) != 0)
			{
				r = -2;
			}
			if (app.have_item_list_max > 0)
			{
				if (japan)
				{
					item_list_draw(app, 430, 85, 387, 85, 0, 96, app.have_item_list, item_nam_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, r, 6, -1);
				}
				else
				{
					item_list_draw(app, 430, 85, 387, 85, 0, 96, app.have_item_list, e_item_nam_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, r, 6, -1);
				}
			}
			else
			{
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("装備できるアイテムを持っていません。", 663, 300);
				}
				else
				{
					drawStringCenter("Nothing to equip!", 663, 300);
				}
			}
			// The scroll range is the item count minus 4, clamped at 0. With 7 items, a = 3, so
			// the bar spans 288 px and the thumb sits at itemIdxSta * 96.
			a = app.have_item_list_max - 4;
			if (a < 0)
			{
				a = 0;
			}
			draw_item_bar_analog(app, 922, 85, 468, a * 96, 96, app.itemIdxSta * 96);
			// The description follows the focus: the slot's current item while choosing a slot, or
			// the highlighted list entry while choosing from the list.
			if (app.show_equ_sel == 0)
			{
				i = app.scr_hensu[soubi_idx_tbl[app.selEqu] + g];
			}
			else
			{
				i = app.have_item_list[app.itemIdx];
			}
			if (i >= 90)
			{
				__setColor(app, 16777215);
				// Descriptions are stored two lines per item, at i << 1 and (i << 1) + 1. For
				// example, id 100 uses entries 200 and 201. Ids of 435 and above draw no
				// description.
				if (i < 435)
				{
					if (japan)
					{
						_drawString(item_setumei_tbl[i << 1], 96, 572);
						_drawString(item_setumei_tbl[(i << 1) + 1], 96, 604);
					}
					else
					{
						_drawString(e_item_setumei_tbl[i << 1], 96, 572);
						_drawString(e_item_setumei_tbl[(i << 1) + 1], 96, 604);
					}
				}
			}
			else
			{
				__setColor(app, 16777215);
				if (japan)
				{
					_drawString("何も装備されていません。", 96, 588);
				}
				else
				{
					_drawString("Nothing equipped!", 96, 588);
				}
			}
			// Draws the backdrop of the stat panel as a flat fill with gradient strips on its left
			// and right edges.
			fillRectGradationRGB(KEY_DIR_31, 371, KEY_DIR_10, 184, 3370, 3370, 0, 75, 1);
			fillRectRGB(65, 371, 248, 184, -1090515670, 0, 1);
			fillRectGradationRGB(313, 371, KEY_DIR_10, 184, 3370, 3370, 75, 0, 1);
			for (a = 0; a < 4; a++)
			{
				// Icons are right-aligned to x = 101 by subtracting each pattern's width.
				j = 101 - get_ptn_width(app, soubi_icon_tbl[a]);
				draw_ptn(app, soubi_icon_tbl[a], j, 374 + ((a + 2) * KEY_DIR_18));
				// Each stat is the sum of its three per-character entries, capped at 9999 for
				// display.
				q = app.scr_hensu[bup_tbl[a][0] + g] + app.scr_hensu[bup_tbl[a][1] + g] + app.scr_hensu[bup_tbl[a][2] + g];
				if (q > 9999)
				{
					q = 9999;
				}
				soubi_pow[a] = q;
				draw_kazu(app, q, 1, 172, 375 + ((a + 2) * KEY_DIR_18));
			}
			draw_ptn(app, 225, 101 - get_ptn_width(app, 225), 374);
			// The icon-225 total adds a fourth entry at 968 + g. If slot 530 + g holds an id of 90
			// or more, it also adds that weapon's wep_str_tbl value. For example, entries 50 + 10
			// + 5 + 0 with a table value of 30 give 95.
			h = app.scr_hensu[490 + g] + app.scr_hensu[586 + g] + app.scr_hensu[928 + g] + app.scr_hensu[968 + g];
			if (app.scr_hensu[530 + g] >= 90)
			{
				h += wep_str_tbl[app.scr_hensu[530 + g] - 90];
			}
			if (h > 9999)
			{
				h = 9999;
			}
			soubi_pow[4] = h;
			draw_kazu(app, h, 1, 172, 375);
			draw_ptn(app, 226, 101 - get_ptn_width(app, 226), 404);
			// This works like the weapon total, but reads the armor slot at 538 + g, needs an id
			// of at least 198 and looks the value up in armorDefenseTable.
			h = app.scr_hensu[506 + g] + app.scr_hensu[594 + g] + app.scr_hensu[936 + g] + app.scr_hensu[976 + g];
			if (app.scr_hensu[538 + g] >= 198)
			{
				h += armorDefenseTable[app.scr_hensu[538 + g] - 198];
			}
			if (h > 9999)
			{
				h = 9999;
			}
			soubi_pow[5] = h;
			draw_kazu(app, h, 1, 172, 405);
			// Preview pass. i saves the slot's current item before item_soubi swaps in the
			// highlighted one. The restore at the end depends on that saved value; reading it
			// after the swap would put back the previewed item. soubi_list_set then rebuilds the
			// list for the restored state.
			if (app.have_item_list_max > 0 && app.show_equ_sel != 0)
			{
				i = app.scr_hensu[soubi_idx_tbl[app.selEqu] + g];
				item_soubi(app, app.selEqu,app.have_item_list[app.itemIdx],app.scr_hensu[269 + app.show_chr], -1, 1);
				for (a = 0; a < 4; a++)
				{
					q = app.scr_hensu[bup_tbl[a][0] + g] + app.scr_hensu[bup_tbl[a][1] + g] + app.scr_hensu[bup_tbl[a][2] + g];
					if (q > 9999)
					{
						q = 9999;
					}
					// Only stats whose capped value differs from the saved one get an arrow and a
					// new-versus-old number.
					if (q - soubi_pow[a] != 0)
					{
						// The arrow jumps between x = 213 and 218, switching every 4 ticks of
						// sysTim.
						draw_ptn(app, 423,213 + ((app.sysTim / 4 & 1) * 5),376 + ((a + 2) * KEY_DIR_18));
						para_num_draw(app, q, soubi_pow[a], 290, 375 + ((a + 2) * KEY_DIR_18));
					}
				}
				h = app.scr_hensu[490 + g] + app.scr_hensu[586 + g] + app.scr_hensu[928 + g] + app.scr_hensu[968 + g];
				if (app.scr_hensu[530 + g] >= 90)
				{
					h += wep_str_tbl[app.scr_hensu[530 + g] - 90];
				}
				if (h > 9999)
				{
					h = 9999;
				}
				if (h - soubi_pow[4] != 0)
				{
					draw_ptn(app, 423,213 + (app.sysTim / 4 & 1) * 5,376);
					para_num_draw(app, h, soubi_pow[4], 290, 375);
				}
				h = app.scr_hensu[506 + g] + app.scr_hensu[594 + g] + app.scr_hensu[936 + g] + app.scr_hensu[976 + g];
				if (app.scr_hensu[538 + g] >= 198)
				{
					h += armorDefenseTable[app.scr_hensu[538 + g] - 198];
				}
				if (h > 9999)
				{
					h = 9999;
				}
				if (h - soubi_pow[5] != 0)
				{
					draw_ptn(app, 423,213 + (app.sysTim / 4 & 1) * 5,406);
					para_num_draw(app, h, soubi_pow[5], 290, 405);
				}
				// A negative saved value is restored by passing 9999 to item_soubi instead of the
				// raw value.
				if (i >= 0)
				{
					item_soubi(app, app.selEqu,i,app.scr_hensu[269 + app.show_chr], -1, 1);
				}
				else
				{
					item_soubi(app, app.selEqu,9999,app.scr_hensu[269 + app.show_chr], -1, 1);
				}
				soubi_list_set(app, app.scr_hensu[269 + app.show_chr],app.selEqu);
			}
			// While the 524288 bit of mnuFlg is set, a prompt window is drawn over the screen.
			// selAsk 1 asks whose equipment to set, and selAsk 2 shows the result.
			if ((app.mnuFlg & 524288) != 0)
			{
				window_draw(app, -screen_ofx, 267, screen_width, 108, KEY_DIR_4);
				__setColor(app, 16777215);
				if (app.selAsk == 1)
				{
					if (japan)
					{
						drawStringCenter("誰の装備を最強にしますか?", 480, 280);
					}
					else
					{
						drawStringCenter("Equip strongest equipment to who?", 480, 280);
					}
					// There are two choices: index 0 is the shown character's name and index 1 is
					// the whole party. The highlight is drawn only when selOdr matches and
					// sys_save[KEY_DIR_19] is nonzero.
					for (a = 0; a < 2; a++)
					{
						h = SYS_KEY_BUTTON_ON;
						r = 1;
						__setColor(app, 16777215);
						r = 1;
						if (a == app.selOdr && app.sys_save[KEY_DIR_19] != 0)
						{
							h = 33024;
							__setColor(app, 16776960);
							setHutiColor(app, 0);
							r |= 4;
						}
						draw_win_cur_area(app, 258 + a * 261, 320, 183, KEY_DIR_ANA_ALL2, h, KEY_DIR_7 + a);
						if (a == 0)
						{
							drawString_sub(app, get_chr_name(app, app.scr_hensu[269 + app.show_chr]), 348 + a * 261, 333, r);
						}
						else
						{
							if (japan)
							{
								drawString_sub(app, "全\u3000員", 348 + a * 261, 333, r);
							}
							else
							{
								drawString_sub(app, "All", 348 + a * 261, 333, r);
							}
						}
					}
				}
				else if (app.selAsk == 2)
				{
					// selOdr 1 means the whole party was chosen, so the party-wide message is
					// shown.
					if (app.selOdr == 1)
					{
						if (japan)
						{
							drawStringCenter("全員の装備を最強にしました", 480, 312);
						}
						else
						{
							drawStringCenter("The party's strongest equipment was equipped!", 480, 312);
						}
					}
					else
					{
						if (japan)
						{
							drawStringCenter("装備を最強にしました", 480, 312);
						}
						else
						{
							drawStringCenter("Strongest equipment was equipped!", 480, 312);
						}
					}
					// The indicator bobs through five vertical offsets, one per 4 ticks. A
					// full-screen key area lets any tap send KEY_DIR_9.
					draw_ptn(app, 249, 895, 297 + app.sysTim / 4 % 5);
					sys_key_req(KEY_DIR_9, -screen_ofx, 0, screen_width, 640, 1, 2);
				}
				app.clrDrw |= 524288;
			}
		}
		/// <summary>
		/// Back handling works in three tiers. An open prompt is closed first. Otherwise the item
		/// list hands focus back to the slot rows. Otherwise the screen is left: the party cursor
		/// is reset, image 4 is deleted, the title is restored and the menu is removed.
		/// </summary>
		void menu_soubi_ret(GameLib app)
		{
			if ((app.mnuFlg & 524288) != 0)
			{
				// -524289 equals ~524288, so only that one flag bit is cleared.
				app.mnuFlg &= -524289;
				app.sftKeyChg2 = KEY_DIR_9;
			}
			else
			{
				if (app.show_equ_sel != 0)
				{
					app.show_equ_sel = 0;
					// Puts the cursor back on the slot that was being edited, out of 3 slots.
					sel_ctrl_init(app, 0,app.selEqu, 3);
				}
				else
				{
					app.sftKeyChg2 = 0;
					app.show_chr_sel = 1;
					app.genCnt = 0;
					sel_ctrl_sub_init(app, 1,
					app.show_chr, app.player_max, 1, 1);
					image_delete(app, 4);
					app.sub_cock_draw_cancel_flg = 0;
					if (japan)
					{
						app.menu_title = "メニュー";
					}
					else
					{
						app.menu_title = "Menu";
					}
					kill_menu();
				}
			}
		}
		/// <summary>
		/// Sets up the quest top menu. The third option is offered only when scr_hensu[KEY_DIR_9]
		/// &gt;= KEY_DIR_3, the same test menu_memo_draw uses to decide how many buttons to draw.
		/// </summary>
		void menu_memo_init(GameLib app)
		{
			app.sftKeyChg = 3;
			app.selSys = 0;
			if (app.scr_hensu[KEY_DIR_9] >= KEY_DIR_3)
			{
				sel_ctrl_init(app, 1,
				app.selSys, 3);
			}
			else
			{
				sel_ctrl_init(app, 1, app.selSys, 2);
			}
			if (japan)
			{
				app.menu_title = "クエスト";
			}
			else
			{
				app.menu_title = "Quest";
			}
			// Registers the control, draw and back handlers that run while this menu is active.
			add_menu(new Delegate(menu_memo_ctrl), new Delegate(menu_memo_draw), new Delegate(menu_memo_ret));
		}
		void menu_memo_ctrl(GameLib app)
		{
			int i;
			int j = 0;
			// Direct touch is accepted only when no 1225 bits are held and one of the 28672 keys
			// was triggered. Tapping a different option moves the cursor. In touch mode, or when
			// the already-selected option is tapped again, j is set so the option opens at once.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 28672L) != 0L)
			{
				 i = get_sc_key_idx(app.joyTrg & 28672L);
				if (i != app.selSys)
				{
					app.selSys = i;
					if (touch_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						j = 1;
					}
				}
				else
				{
					j = 1;
				}
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || j != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				// Options 0 and 1 open the quest list, and menu_quest_init reads selSys as the
				// main or sub kind. Option 2 opens missions.
				if (app.selSys < 2)
				{
					menu_quest_init(app);
				}
				else
				{
					menu_mission_init(app);
				}
			}
			else
			{
				app.selSys = UpdateSelection(app);
			}
		}
		void menu_memo_draw(GameLib app)
		{
			int i;
			int j;
			int f;
			int g;
			int h;
			int k;
			int[] ptn_key = new int[]{304, 309, 300};
			
			// With two buttons, an offset of 110 centres them at x = 292 and 512. With three,
			// there is no offset and they sit at x = 182, 402 and 622.
			h = 2;
			k = 110;
			if (app.scr_hensu[KEY_DIR_9] >= KEY_DIR_3)
			{
				h = 3;
				k = 0;
			}
			__setColor(app, 16777215);
			_drawString(app.menu_title, 243, KEY_DIR_0);
			for (i = 0; i < h; i++)
			{
				f = 182 + i * 220 + k;
				g = 178;
				j = 100;
				// j is passed as 100 unless this button is selected and sys_save[KEY_DIR_19] is
				// nonzero, in which case it comes from icade_col_par_get.
				if (i == app.selSys && app.sys_save[KEY_DIR_19] != 0)
				{
					j = icade_col_par_get();
				}
				draw_menu_icon_button(app, ptn_key[i],f, g, 100,KEY_DIR_0 + i, j, 0, 0, 0, 0);
			}
		}
		void menu_memo_ret(GameLib app)
		{
			if (japan)
			{
				app.menu_title = "メニュー";
			}
			else
			{
				app.menu_title = "Menu";
			}
			// Restores the top menu's cursor to selMnu before this menu is removed.
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			kill_menu();
		}
		/// <summary>
		/// Opens the quest list. selEqu is reused here as a 0 or 1 area selector, set from
		/// now_world_chk. show_quest is taken from selSys, and the cursor starts on the entry
		/// returned by get_top_quest_no.
		/// </summary>
		void menu_quest_init(GameLib app)
		{
			int i;
			int[] sftKeyChg3 = new int[]{KEY_DIR_22,KEY_DIR_12};
			app.genCnt = 0;
			app.selEqu = 0;
			if (now_world_chk(app) != 0)
			{
				app.selEqu = 1;
			}
			app.show_quest = (sbyte)app.selSys;
			app.sftKeyChg = 3;
			// sftKeyChg3 is indexed by show_quest: 0 gives KEY_DIR_22 and 1 gives KEY_DIR_12. This
			// relies on menu_memo_ctrl only calling here with selSys below 2.
			app.sftKeyChg2 = sftKeyChg3[app.show_quest];
			app.selCurPos = -1;
			set_quest_list(app, (int)app.selSys,app.selEqu);
			app.itemIdxSta = 0;
			app.itemIdx = get_top_quest_no(app);
			// Chooses where the list window starts. If there is no top entry, the cursor goes to
			// 0. If there are more than 4 entries and the index falls in the last four, the start
			// is pinned to max - 4. Otherwise an index of 4 or more starts the window at that
			// index. For example, with 10 entries, index 8 gives start 6, index 5 gives 5 and
			// index 2 gives 0.
			if (app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 4 && app.itemIdx >= app.have_item_list_max - 4)
			{
				app.itemIdxSta = app.have_item_list_max - 4;
			}
			else if (app.itemIdx >= 4)
			{
				app.itemIdxSta = app.itemIdx;
			}
			if (japan)
			{
				app.menu_title = "メインクエスト";
			}
			else
			{
				app.menu_title = "Main Quest";
			}
			if (app.show_quest == 1)
			{
				// genCnt counts the subquests whose scr_flg[400 + id] is exactly 1.
				for (i = 0; i < app.have_item_list_max; i++)
				{
					if (app.scr_flg[400 + app.have_item_list[i]] == 1)
					{
						app.genCnt++;
					}
				}
				if (japan)
				{
					app.menu_title = "サブクエスト";
				}
				else
				{
					app.menu_title = "Subquest";
				}
			}
			app.sub_cock_draw_cancel_flg = 1;
			drag_button_init(0, 1,560, 88, app.have_item_list_max, 4, 1, app.itemIdxSta);
			add_menu(new Delegate(menu_quest_ctrl), new Delegate(menu_quest_draw), new Delegate(menu_quest_ret));
		}

		/// <summary>
		/// Input is checked in order of priority: analog scrolling, then the 512 key toggling
		/// between main and sub lists, then list movement. List movement includes jumping to
		/// another entry and switching the area pair.
		/// </summary>
		void menu_quest_ctrl(GameLib app)
		{
			int i;
			int j;
			int flg = 0;
			int show_quest = app.show_quest;
			i = 0;
			// On-screen buttons: _KEY_DIR_0 requests the jump (i = 1) and _KEY_DIR_1 requests the
			// area switch (i = 2). Both are ignored while any 1225 bit is held.
			if ((app.joyCnt & 1225L) == 0L)
			{
				if ((app.joyTrg & _KEY_DIR_0) != 0L)
				{
					i = 1;
				}
				else if ((app.joyTrg & _KEY_DIR_1) != 0L)
				{
					i = 2;
				}
			}
			if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
			{
				// Analog scrolling moves the window but keeps the cursor at the same row inside
				// it. It saves the offset j and adds it back to the new start.
				j = app.itemIdx - app.itemIdxSta;
				analog_item_start_idx_move(app, 2, 115, 340, 97, 0, app.have_item_list_max, 4, 1, ref app.itemIdxSta);
				app.itemIdx = app.itemIdxSta + j;
				drag_button_idx_chk(0, app.itemIdxSta);
			}
			else if ((app.joyTrg & 512L) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				// (show_quest + 1) & 1 toggles between 0 and 1. The list, cursor, counter, title
				// and soft key are then rebuilt exactly as in menu_quest_init.
				app.show_quest = (sbyte)(app.show_quest + 1 & 1);
				set_quest_list(app, app.show_quest, app.selEqu);
				app.itemIdxSta = 0;
				app.itemIdx = get_top_quest_no(app);
				if (app.itemIdx < 0)
				{
					app.itemIdx = 0;
				}
				else if (app.have_item_list_max > 4 && app.itemIdx >= app.have_item_list_max - 4)
				{
					app.itemIdxSta = app.have_item_list_max - 4;
				}
				else if (app.itemIdx >= 4)
				{
					app.itemIdxSta = app.itemIdx;
				}
				app.genCnt = 0;
				if (japan)
				{
					app.menu_title = "メインクエスト";
				}
				else
				{
					app.menu_title = "Main Quest";
				}
				app.sftKeyChg2 = KEY_DIR_22;
				if (app.show_quest == 1)
				{
					for (j = 0; j < app.have_item_list_max; j++)
					{
						if (app.scr_flg[400 + app.have_item_list[j]] == 1)
						{
							app.genCnt++;
						}
					}
					if (japan)
					{
						app.menu_title = "サブクエスト";
					}
					else
					{
						app.menu_title = "Subquest";
					}
					app.sftKeyChg2 = KEY_DIR_12;
				}
				drag_button_init(0, 1,560, 88, app.have_item_list_max, 4, 1, app.itemIdxSta);
			}
			else
			{
				// flg records the select trigger before item_list_ctrl runs. The area-switch test
				// below uses it.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					flg = 1;
				}
				app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 2, 4,0);
				if ((app.joyTrg & _KEY_DIR_7) != 0L || i == 1)
				{
					if (show_quest == 0 || show_quest == 1)
					{
						// get_quest_no_end_num searches from the current index. A result of 0 or
						// more moves the cursor there, and the window is then adjusted: past start
						// + 3 gives start = idx - 3, and above the start gives 0 for idx < 4,
						// otherwise idx - 3. For example, start 0 and a jump to 6 give start 3.
						j = get_quest_no_end_num(app, 0,app.itemIdx,1);
						if (j >= 0)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							app.itemIdx = j;
							if (app.have_item_list_max > 4)
							{
								if (app.itemIdx > app.itemIdxSta + 3)
								{
									app.itemIdxSta = app.itemIdx - 3;
								}
								else if (app.itemIdx < app.itemIdxSta)
								{
									if (app.itemIdx < 4)
									{
										app.itemIdxSta = 0;
									}
									else
									{
										app.itemIdxSta = app.itemIdx - 3;
									}
								}
							}
							drag_button_idx_chk(0, app.itemIdxSta);
						}
					}
				}
				else if (app.scr_hensu[KEY_DIR_10] >= 5 && (flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L || i == 2))
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selEqu = app.selEqu + 1 & 1;
					set_quest_list(app, app.show_quest, app.selEqu);
					app.itemIdxSta = 0;
					app.itemIdx = get_top_quest_no(app);
					if (app.itemIdx < 0)
					{
						app.itemIdx = 0;
					}
					else if (app.have_item_list_max > 4 && app.itemIdx >= app.have_item_list_max - 4)
					{
						app.itemIdxSta = app.have_item_list_max - 4;
					}
					else if (app.itemIdx >= 4)
					{
						app.itemIdxSta = app.itemIdx;
					}
					drag_button_init(0, 1,560, 88, app.have_item_list_max, 4, 1, app.itemIdxSta);
				}
				else
				{
					item_csr_ctrl(app, 4,app.have_item_list_max, 1);
					drag_button_idx_chk(0, app.itemIdxSta);
				}
			}
		}
		void menu_quest_draw(GameLib app)
		{
			int j;
			int k;
			int h;
			int f;
			int g;
			int i;
			string[] areaStrTbl = new string[]{"中心世界", "アスディバイン", "平行世界", "リヴォルワイグ"};
			string[] e_areaStrTbl = new string[]{"Central World", "Asdivine", "Parallel World", "Reveria"};
			g = app.show_quest;
			name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
			__setColor(app, 16777215);
			_drawString(app.menu_title, 243, KEY_DIR_0);
			window_draw(app, -screen_ofx, 498, screen_width, 142, 8);
			menu_line_draw(app, -screen_ofx, 70, screen_width);
			if (app.have_item_list_max > 0)
			{
				 i = app.itemIdx;
				// k is the quest id under the cursor. Description text is drawn only when
				// scr_flg[400 + k] is nonzero.
				k = app.have_item_list[i];
				drag_area_set(0, 200, KEY_DIR_23, 560, 488, 0, KEY_DIR_ANA_ALL, 4, 1, 560, 88, 0, 97);
				if (japan)
				{
					item_list_draw(app, 200, 85, 560, 88, 0, 97, app.have_item_list, quest_name_tbl, ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 8, -1);
				}
				else
				{
					item_list_draw(app, 200, 85, 560, 88, 0, 97, app.have_item_list, e_quest_name_tbl, ref app.itemIdxSta, 4, app.have_item_list_max, 1, app.itemIdx, -1, 8, -1);
				}
				if (app.scr_flg[400 + k] == 0)
				{
				}
				else
				{
					// Main quests print five lines of description. Subquests print client and
					// location on one row, then a condition line and body lines taken from index 2
					// onward.
					if (g == 0)
					{
						__setColor(app, 16777215);
						for (j = 0; j < 5; j++)
						{
							if (japan)
							{
								_drawString(get_pname_chg(app, quest_setumei_tbl[k][j]), 96, 508 + (j * KEY_DIR_20));
							}
							else
							{
								_drawString(get_pname_chg(app, e_quest_setumei_tbl[k][j]), 96, 508 + (j * KEY_DIR_20));
							}
						}
					}
					else
					{
						__setColor(app, 65535);
						if (japan)
						{
							_drawString("■依頼人：" + quest_setumei_tbl[k][0], KEY_DIR_24, 508);
							_drawString("■場\u3000所：" + quest_setumei_tbl[k][1], 492, 508);
						}
						else
						{
							_drawString("■Client: " + e_quest_setumei_tbl[k][0], KEY_DIR_24, 508);
							_drawString("■Location: " + e_quest_setumei_tbl[k][1], 492, 508);
						}
						__setColor(app, 16776960);
						int l;
						if (japan)
						{
							l = quest_setumei_tbl[k].Length;
						}
						else
						{
							l = e_quest_setumei_tbl[k].Length;
						}
						// m counts body lines from index 2. Japanese entries with five or more
						// strings put index 4 on the condition row and draw 2 body lines. English
						// draws index 4 on its own only if it starts with '('; otherwise it draws
						// 3 body lines, indices 2 to 4. Fewer than five strings give 2 body lines.
						int m = 2;
						if (l >= 5)
						{
							if (japan)
							{
								_drawString("■クリア条件：" + get_pname_chg(app, quest_setumei_tbl[k][4]), KEY_DIR_24, 604);
							}
							else
							{
								if (e_quest_setumei_tbl[k][4].Length > 0 && e_quest_setumei_tbl[k][4][0] == '(')
								{
									_drawString(get_pname_chg(app, e_quest_setumei_tbl[k][4]), 60, 604);
								}
								else
								{
									m = 3;
								}
							}
						}
						__setColor(app, 16777215);
						for (j = 0; j < m; j++)
						{
							if (japan)
							{
								_drawString(get_pname_chg(app, quest_setumei_tbl[k][2 + j]), 60, 540 + (j * KEY_DIR_20));
							}
							else
							{
								_drawString(get_pname_chg(app, e_quest_setumei_tbl[k][2 + j]), 60, 540 + (j * KEY_DIR_20));
							}
						}
					}
					// Rows of sub_quest_mon_cnt are quest id, a flag that must be above 0, a
					// target count, a source selector (0 for scr_flg, otherwise scr_hensu) and a
					// progress index. Remaining = target minus progress, and only the first
					// matching row is drawn.
					for (h = 0; h < sub_quest_mon_cnt.GetLength(0); h++)
					{
						if (k == sub_quest_mon_cnt[h,0] && app.scr_flg[(int)sub_quest_mon_cnt[h,1]] > 0)
						{
							j = sub_quest_mon_cnt[h,2];
							if (sub_quest_mon_cnt[h,3] == 0)
							{
								f = app.scr_flg[(int)sub_quest_mon_cnt[h,4]];
							}
							else
							{
								f = app.scr_hensu[(int)sub_quest_mon_cnt[h,4]];
							}
							__setColor(app, 16776960);
							if (japan)
							{
								_drawString("討伐数：残り" + (j - f) + "体", 95, 577);
							}
							else
							{
								_drawString("Left to kill: " + (j - f), 95, 577);
							}
							break;
						}
					}
				}
				if (app.scr_hensu[KEY_DIR_10] >= 5)
				{
					window_draw(app, 770, 234, 190, 82,KEY_DIR_20);
					sys_key_req(KEY_DIR_1, 770, 234, 190, 82, 1, 2);
					__setColor(app, 16777215);
					for (h = 0; h < 2; h++)
					{
						if (japan)
						{
							// selEqu picks a pair of area names: 0 gives entries 0 and 1, and 1
							// gives entries 2 and 3.
							drawStringCenter(areaStrTbl[(app.selEqu << 1) + h], 864, 246 + (h * KEY_DIR_20));
						}
						else
						{
							drawStringCenter(e_areaStrTbl[(app.selEqu << 1) + h], 864, 246 + (h * KEY_DIR_20));
						}
					}
				}
				// The search button only appears when there is more than one entry to move
				// between. Its label depends on whether main or sub quests are shown.
				if (app.have_item_list_max > 1)
				{
					__setColor(app, 16777215);
					setHutiColor(app, 0);
					if (g == 0)
					{
						draw_ptn(app, 272, 770, 428);
						if (japan)
						{
							drawString_sub(app, "遂行中検索", 856, 448, 5);
						}
						else
						{
							drawString_sub(app, "Current", 856, 448, 5);
						}
						sys_key_req(KEY_DIR_0, 770, 428, get_ptn_width(app, 272),get_ptn_height(app, 272), 1, 2);
					}
					else if (g == 1)
					{
						draw_ptn(app, 272, 770, 428);
						if (japan)
						{
							drawString_sub(app, "未解決検索", 854, 448, 5);
						}
						else
						{
							drawString_sub(app, "Unresolved", 854, 448, 5);
						}
						sys_key_req(KEY_DIR_0, 770, 428, get_ptn_width(app, 272),get_ptn_height(app, 272), 1, 2);
					}
					xplay_btn_act_req(KEY_DIR_17, 1);
				}
			}
			else
			{
				__setColor(app, 16777215);
				if (japan)
				{
					drawStringCenter("受注しているクエストがありません", 480, 305);
				}
				else
				{
					drawStringCenter("No quests accepted!", 480, 305);
				}
			}
			// The scrollbar range is max - 3, clamped at 0. For example, 8 quests give a range of
			// 485 px at 97 px per row.
			h = app.have_item_list_max - 3;
			if (h < 0)
			{
				h = 0;
			}
			draw_item_bar_analog(app, 80, 85, 400, h * 97, 97, app.itemIdxSta * 97);
		}
		void menu_quest_ret(GameLib app)
		{
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.sub_cock_draw_cancel_flg = 0;
			if (japan)
			{
				app.menu_title = "クエスト";
			}
			else
			{
				app.menu_title = "Quest";
			}
			// Copying show_quest back into selSys makes the quest top menu's cursor land on the
			// kind that was last viewed.
			app.selSys = app.show_quest;
			kill_menu();
		}
		/// <summary>
		/// The mission screen passes 0 to each shared mission routine for init, control and draw.
		/// </summary>
		void menu_mission_init(GameLib app)
		{
			mission_init(app, 0);
			add_menu(new Delegate(menu_mission_ctrl), new Delegate(menu_mission_draw), new Delegate(menu_mission_ret));
		}
		void menu_mission_ctrl(GameLib app)
		{
			mission_ctrl(app, 0);
		}
		void menu_mission_draw(GameLib app)
		{
			mission_draw(app, 0);
		}
		void menu_mission_ret(GameLib app)
		{
			if (japan)
			{
				app.menu_title = "メニュー";
			}
			else
			{
				app.menu_title = "Menu";
			}
			app.sub_cock_draw_cancel_flg = 0;
			// Deletes the monster images held under slot 0 before the menu closes.
			zukan_mon_img_del(app, 0);
			kill_menu();
		}
		/// <summary>
		/// Sets the results title and registers its handlers. sub_cock_draw_cancel_flg is set to 1
		/// here, as on the quest list.
		/// </summary>
		void menu_rireki_init(GameLib app)
		{
			if (japan)
			{
				app.menu_title = "成\u3000果";
			}
			else
			{
				app.menu_title = "Result";
			}
			app.sub_cock_draw_cancel_flg = 1;
			add_menu(new Delegate(menu_rireki_ctrl), new Delegate(menu_rireki_draw), new Delegate(menu_rireki_ret));
		}
		void menu_rireki_ctrl(GameLib app)
		{
		}
		void menu_rireki_draw(GameLib app)
		{
			int i;
			int j;
			long k = 0L;
			// Each row pairs a scr_hensu index with a read mode: 0 reads the entry directly, 1
			// uses sint_get and 2 uses slong_get. Row i gives the number for label i, so the label
			// table is read against these 12 rows.
			int[,] var_num_tbl = new int[,]{{1097,1}, {1099,1}, {1085,1}, {1101,1}, {1103,1}, {1011,1}, {1013,0}, {1010,0}, {1006,1}, {1008,1}, {1105,0}, {1070,2}};
			if (japan)
			{
				j = rireki_str_tbl.Length;
			}
			else
			{
				j = e_rireki_str_tbl.Length;
			}
			name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
			__setColor(app, 16777215);
			_drawString(app.menu_title, 243, KEY_DIR_0);
			int h;
			int w;
			// Converts play time from milliseconds to hours, minutes and seconds. For example,
			// 3723000 ms is 3723 s, which gives 1 h, then 123 s left gives 2 min and 3 s.
			long t = now_get_game_time(app);
			t /= 1000L;
			h = (int)(t / 3600L);
			t %= 3600L;
			w = (int)(t / 60L);
			t %= 60L;
			time_gold_draw(app, sint_get(app, app.scr_hensu, 308), app.scr_hensu[255], h, w, (int)t, 0);
			window_draw(app, 60, 85, 840, 544, 4);
			__setColor(app, 16777215);
			for (i = 0; i < j; i++)
			{
				// The last label and its number are replaced by a placeholder until scr_hensu[90]
				// is nonzero.
				if (i < j - 1 || app.scr_hensu[90] != 0)
				{
					if (japan)
					{
						_drawString(rireki_str_tbl[i], 232, 130 + (i * KEY_DIR_24));
					}
					else
					{
						_drawString(e_rireki_str_tbl[i], 232, 130 + (i * KEY_DIR_24));
					}
					if (var_num_tbl[i,1] == 0)
					{
						k = app.scr_hensu[var_num_tbl[i,0]];
					}
					else if (var_num_tbl[i,1] == 1)
					{
						k = sint_get(app, app.scr_hensu, var_num_tbl[i,0]);
					}
					else if (var_num_tbl[i,1] == 2)
					{
						k = slong_get(app, app.scr_hensu, var_num_tbl[i,0]);
					}
					// k is a long so that values read by slong_get are not truncated before
					// drawing.
					draw_kazu_img(app, k, 1, 714, 133 + (i * KEY_DIR_24), 0, 1);
				}
				else
				{
					if (japan)
					{
						_drawString("？？？？？？？？？", 232, 130 + (i * KEY_DIR_24));
					}
					else
					{
						_drawString("???", 232, 130 + (i * KEY_DIR_24));
					}
				}
			}
		}
}
