public partial class gameSystem {
	/// <summary>
	/// Runs one frame of the jewel menu for the character shown on screen, choosing its work by
	/// app.selEqu: 0 picks from the owned jewel list, 1 and 2 place a jewel on the hurts grid (1
	/// adds a new one, 2 moves an equipped one), 3 browses the equipped jewel list, and 10 and 11
	/// are timed transitions that hand control between these states.
	/// </summary>
	private void menu_jewel_ctrl(GameLib app)
	{
		// The one-letter locals are scratch values reused with different meanings in each branch;
		// i keeps the value read just below, except in the selEqu 3 analog branch, where it is
		// overwritten with a row offset and not read again as an index into the tables.
		int m, i, r, u, v, w, x, y, z;
		int d_pos_new, d_pos_x, d_pos_y, s_pos_x, s_pos_y;
		// click_stat records which touch target was hit this frame (0 means none), and later tests
		// check it alongside the button bits so that touch and buttons share one path.
		int ret, click_stat = 0;

		m = 0;
		// r carries a side-button choice (selGrp 1 or 2) from the confirm test down to the rotate
		// and remove steps of the same frame.
		r = 0;
	
		/* 画面内表示キャラクタのシステム番号取得 */
		i = app.scr_hensu[269 + app.show_chr];
		
		if (app.selEqu == 0) {
			/* デフォルト */
			
			if ((app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk(0) == 0) {
				/* アナログキー操作（右スティック）でスクロールバーを上下する */
				x = app.itemIdx - app.itemIdxSta;
				// x keeps the cursor's row within the visible window so that the next line can put
				// the cursor back on the same row after the scroll; for example, itemIdx 7 with
				// itemIdxSta 5 gives x = 2, and if the start moves to 8 the cursor becomes 10.
				analog_item_start_idx_move(app, 2, 168, 309, 96, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);
				app.itemIdx = app.itemIdxSta + x;
				drag_button_idx_chk(0, app.itemIdxSta);
			} else {
				// Touch and shortcut targets are only read while none of the bits in this
				// held-input mask are set.
				if ((app.joyCnt & 1225L) == 0) {
					if ((app.joyTrg & _KEY_DIR_0) != 0) {
						click_stat = 2;	/* 「＜」ボタン */
					} else if ((app.joyTrg & _KEY_DIR_1) != 0) {
						click_stat = 3;	/* 「＞」ボタン */
					} else if ((app.joyTrg & 549755797504L) != 0) {
						// get_idx_equ_jewel returns a negative value when the touched spot holds
						// no equipped jewel; in that case an empty socket (mnuMax > 0) or the list
						// area decides click_stat.
						x = get_sc_key_idx(app.joyTrg & 549755797504L) - 2;
						x = get_idx_equ_jewel(app, i, x);
						if (x >= 0) {
							click_stat = 1;	/* 装備してるジュエルの素材部 */
							
							app.menu_csr = x;
							// Rebuilds a four-row window that contains the cursor; for example,
							// with mnuMax 6 and cursor 5 the start becomes 5, and then it is
							// pulled back to 6 - 4 = 2, so rows 2 to 5 are shown.
							app.menu_idx_start = 0;
							
							if (app.menu_csr >= app.menu_idx_start + 4) {
								app.menu_idx_start = app.menu_csr;
								if (app.menu_idx_start + 4 >= app.mnuMax) {
									app.menu_idx_start = app.mnuMax - 4;
								}
							}
						} else if (app.mnuMax > 0) {
							click_stat = 4;	/* 空いたジュエルソケット */
						} else {
							click_stat = 5;	/* 装備してるアイテムリストのタッチ */
						}
					}
				}
				
				// mnuMax > 0 is needed so that menu_csr indexes a filled entry of shop_item_list.
				if (((app.joyTrg & 512L) != 0 || click_stat == 1 || click_stat == 4) && app.mnuMax > 0) {
					/* 画面切り替え（ジュエルの付け替え画面へ） */
					snd_req_sub(app, KEY_DIR_10, 1);
					// Each equipped entry packs the grid cell in its low 6 bits and the jewel
					// number in the next 7 bits; the orientation field is read with a shift by
					// KEY_DIR_1 and reduced by one before it is passed on.
					app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
					app.jewel_sel_pos = (short)(app.shop_item_list[app.menu_csr] & 63);
					jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
					app.sftKeyChg2 = 0;
					// State 10 with selOpt 0 ends in state 3, or in state 2 when selOptSta is set
					// below.
					app.selEqu = 10;
					app.genCnt = 0;
					app.selOpt = 0;
					app.genFlg = 0;
					app.selSys = 0;
					app.list_camera_cancel = 1;
					
					// selOptSta makes the transition end directly in state 2 with the touched
					// jewel lifted off the grid by del_jewel.
					if (click_stat == 1) {
						app.selOptSta = 1;
					}
				} else if ((app.joyCnt & 192L) != 0 || click_stat == 2 || click_stat == 3) {
					if (app.player_max > 1) {
						/* 画面内表示キャラクタ切り替え */
						x = app.show_chr;
						if ((app.joyCnt & 128L) != 0 || click_stat == 2) {
							// Steps the shown character backwards, wrapping from 0 to player_max -
							// 1, and skips any character whose value at soubi_idx_tbl[2] is below
							// 257.
							do {
								app.show_chr--;
								if (app.show_chr < 0) {
									app.show_chr = (sbyte)(app.player_max - 1);
								}
							} while (app.scr_hensu[soubi_idx_tbl[2] + app.scr_hensu[269 + app.show_chr]] < 257);
						} else {
							do {
								app.show_chr++;
								if (app.show_chr >= app.player_max) {
									app.show_chr = 0;
								}
							} while (app.scr_hensu[soubi_idx_tbl[2] + app.scr_hensu[269 + app.show_chr]] < 257);
						}
						// Everything is reset and rebuilt only when the character actually
						// changed, so the owned list, the drag bar and the grid size match the new
						// character.
						if (x != app.show_chr) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.show_equ_sel = 0;
							app.selAsk = 0;
							app.genCnt = 0;
							app.genFlg = 0;
							app.selSys = 0;
							app.selOpt = 0;
							app.selGrp = 0;
							jewel_list_set(app, app.scr_hensu[269 + app.show_chr]);
							drag_button_init(0, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
							app.sftKeyChg2 = 0;
							if (app.mnuMax > 0) {
								app.sftKeyChg2 = KEY_DIR_25;
							}
							app.jewel_drag_flg = 0;
							// The grid size comes from the type stored in column 1 of item_dat_tbl
							// for the item in that character's slot at offset 546.
							x = item_dat_tbl[app.scr_hensu[546 + app.scr_hensu[269 + app.show_chr]]][1];
							app.hurts_size_x = hurts_type_size_tbl[x, 0];
							app.hurts_size_y = hurts_type_size_tbl[x, 1];
						}
					}
				} else if (click_stat != 5) {
					app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);	/* 所持ジュエルリスト */
					
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
						if (app.have_item_list_max > 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							
							/* 選択したジュエルを装備可能か返す */
							x = chk_jewel_set(app, i, app.have_item_list[app.itemIdx] + 264, 1);
							
							/* 選択したジュエルのサイズが装備してるハーツのサイズを超えているか返す */
							y = jewel_size_chk(app, i, app.have_item_list[app.itemIdx] + 264);
							
							/* 選択したジュエルが装備可能なモノならアイテム情報から重複の数を取得 */
							ret = item_dat_tbl[app.have_item_list[app.itemIdx] + 264][2];
							// ret is column 2 of item_dat_tbl and is used as the limit for this
							// jewel; the value 3 switches x to the party-wide check.
							if (ret == 3) {
								/* 「Altjewel」の場合同キャラで被っているか否か（初期値 0：なし 1：あり）に置き換える */
								x = chk_jewel_all(app, app.have_item_list[app.itemIdx] + 264);
							}
							
							// x is compared against the limit; for example, a limit of 2 with x =
							// 2 shows the dialog, while x = 1 goes on to the size check, and a
							// limit of 0 never blocks.
							if (x != 0 && ret != 0 && (ret <= x || (ret == 3 && x >= 1))) {
								/* 選択したジュエルが超過しているならダイアログを表示 */
								app.dialogFlg = 2;
								if (ret != 3) {
									if (japan) {
										dialog(app, "これ以上、選択したジュエルは装備できません！");
									} else {
										dialog(app, "No more jewels can be equipped!");
									}
								} else {
									if (japan) {
										dialog(app, "選択したジュエルはパーティに一人しか装備できません！");
									} else {
										dialog(app, "Only one jewel of this kind can be selected for the party!");
									}
								}
							} else {
								if (y != 0) {
									/* 選択したジュエルが装備してるハーツのサイズを超過してるならダイアログを表示 */
									app.dialogFlg = 2;
									if (japan) {
										dialog(app, "選択したジュエルが装備しているハーツのサイズを超えています！");
									} else {
										dialog(app, "The selected jewel is too big for the rubix!");
									}
								} else {
									/* ジュエルの移動チェック */
									y = jewel_set_chk(app, app.have_item_list[app.itemIdx]);
									// y is a bitmask of the four orientations in which the jewel
									// can be placed; the loop picks the lowest set bit, so y =
									// 0b0100 gives orientation 2, and a nonzero y always leaves x
									// below 4.
									if (y != 0) {
										for (x = 0; x < 4; x++) {
											if ((y & 1 << x) != 0) {
												break;
											}
										}
										// Starts the state 10 slide: genCnt frames in which selSys
										// grows by selOpt from the item's row offset. For example,
										// row 1 gives genCnt 4, selOpt (473 - 184) / 4 = 72 and
										// selSys 96. For rows 0 to 4 selOpt is never 0, so the
										// slide ends in state 1.
										app.selEqu = 10;
										app.jewel_sel_no = (short)app.have_item_list[app.itemIdx];
										app.jewel_sel_pos = 0;
										
										/* ジュエルタイプエリアの設定をセット */
										jewel_type_area_set(app, app.jewel_sel_no, x);
										
										app.sftKeyChg2 = 0;
										
										/* ジュエルの出現インデックス数 */
										app.genCnt = 5 - (app.itemIdx - app.itemIdxSta);
										
										/* 次画面の選択アイテムの移動 */
										app.selOpt = (473 - (88 + (app.itemIdx - app.itemIdxSta) * 96)) / app.genCnt;
										
										app.genFlg = 0;
										
										/* カーソル位置のセット */
										app.selSys = (app.itemIdx - app.itemIdxSta) * 96;
										
										// list_camera_cancel stays set through the transition and
										// is cleared when state 10 or 11 finishes.
										app.list_camera_cancel = 1;
									} else {
										/* ○○ジュエルスロットが空きありません */
										
										app.dialogFlg = 2;
										// Reached when the orientation mask is 0, meaning no
										// orientation of the jewel fits anywhere.
										if (japan) {
											dialog(app, "選択したジュエルが装備しているハーツのサイズを超えています！");
										} else {
											dialog(app, "The selected jewel is too big for the rubix!");
										}
									}
								}
							}
						}
					} else {
						jewel_csr_ctrl(app, 5, app.have_item_list_max, 1);
						
						/* 各リストのカーソルとスクロールバー位置の調整 */
						drag_button_idx_chk(0, app.itemIdxSta);
					}
				}
			}
		} else if (app.selEqu == 1 || app.selEqu == 2) {
			/* ハーツの塗りつぶし動作（ジュエルの付け替え時） */
			
			u = app.jewel_type_sizex - 1;
			// u and v are the jewel's width and height minus one, so ex + u and ey + v are its far
			// column and far row.
			v = app.jewel_type_sizey - 1;
			int p = 0;
			int k, drag_x, drag_y;
			// The grid is addressed as row * 5 + column; for example, position 13 gives ex 3 and
			// ey 2.
			int ex = app.jewel_sel_pos % 5;
			int ey = app.jewel_sel_pos / 5;
			
			// A result of 6 goes to the drop path below; drag_x of -1 means there is no pointer to
			// follow.
			p = drag_ctrl(1, out w, out x, out z, out drag_x, out drag_y, false);
			
			if (p != 6 && drag_x != -1) {
				// w is the grabbed cell: the jewel's top-left cell plus the offset of the cell
				// that was pressed.
				w = app.jewel_sel_pos + app.jewel_drag_pos_ofs;

				// The pointer is converted to a cell by taking it relative to KEY_DIR_18, clamping
				// it to 0 to 384 and using 77 units per cell; for example, an offset of (160, 80)
				// gives column 2 and row 1, which is cell 7.
				d_pos_x = drag_x - KEY_DIR_18;
				if (d_pos_x < 0) {
					d_pos_x = 0;
				} else if (d_pos_x >= (77 * 5)) {
					d_pos_x = (77 * 5) - 1;
				}
				
				d_pos_y = drag_y - KEY_DIR_18;
				if (d_pos_y < 0) {
					d_pos_y = 0;
				} else if (d_pos_y >= (77 * 5)) {
					d_pos_y = (77 * 5) - 1;
				}
				d_pos_new = (d_pos_y / 77) * 5 + (d_pos_x / 77);
				
				// jewel_drag_flg is only set once a press lands on the jewel's own cells, further
				// down.
				if (app.jewel_drag_flg != 0) {
					s_pos_x = d_pos_new % 5;
					s_pos_y = d_pos_new / 5;
					
					d_pos_x = w % 5;
					d_pos_y = w / 5;
					
					// x and y are the column and row steps from the grabbed cell to the cell under
					// the pointer.
					x = s_pos_x - d_pos_x;
					y = s_pos_y - d_pos_y;
					
					m = 0;
					k = 0;
					
					// If the whole step on an axis would leave the hurts grid, that axis is
					// dropped and its own flag (k for x, m for y) is set, so only its loop stops.
					if (ex + x < 0 || ex + u + x >= app.hurts_size_x) {
						x = 0;
						k = 1;
					}
					if (ey + y < 0 || ey + v + y >= app.hurts_size_y) {
						y = 0;
						m = 1;
					}
					
					// Applies the row step one row at a time, recomputing ey after each row and
					// stopping at the grid edge.
					while (m == 0 && y != 0) {
						if (y < 0) {
							if (ey > 0) {
								app.jewel_sel_pos -= 5;
							} else {
								m = 1;
							}
							y++;
						} else if (y > 0) {
							if (ey + v < app.hurts_size_y - 1) {
								app.jewel_sel_pos += 5;
							} else {
								m = 1;
							}
							y--;
						}
						ey = app.jewel_sel_pos / 5;
					}
					
					// Applies the column step in the same way, recomputing ex after each column.
					while (k == 0 && x != 0) {
						if (x < 0) {
							if (ex > 0) {
								app.jewel_sel_pos--;
							} else {
								k = 1;
							}
							x++;
						} else if (x > 0) {
							if (ex + u < app.hurts_size_x - 1) {
								app.jewel_sel_pos++;
							} else {
								k = 1;
							}
							x--;
						}
						ex = app.jewel_sel_pos % 5;
					}
					
					// When an axis was blocked, the jewel no longer follows the pointer exactly,
					// so the grab offset is looked up again as the jewel cell now under the
					// pointer; if no cell of the jewel is under it, the old offset is kept.
					if (m != 0 || k != 0) {
						m = 0;
						while (m < app.jewel_type_sizey) {
							u = 0;
							while (u < app.jewel_type_sizex) {
								if (app.jewel_sel_pos + m * 5 + u == d_pos_new) {
									app.jewel_drag_pos_ofs = (short)(m * 5 + u);
									// Setting m to the height together with break leaves both
									// loops at once.
									m = app.jewel_type_sizey;
									break;
								}
								u++;
							}
							m++;
						}
					}
					
					// Dragging returns focus from the side buttons to the grid.
					if (app.selGrp != 0) {
						app.selGrp = 0;
					}
				} else {
					// At the start of a press, looks for the cell of the jewel that is under the
					// pointer; for example, a 2x2 jewel at 6 covers cells 6, 7, 11 and 12, and a
					// press on 12 gives offset 6. A press outside these cells starts no drag.
					app.jewel_drag_pos_ofs = -1;
					m = 0;
					while (m < app.jewel_type_sizey) {
						u = 0;
						while (u < app.jewel_type_sizex) {
							if (app.jewel_sel_pos + m * 5 + u == d_pos_new) {
								app.jewel_drag_pos_ofs = (short)(m * 5 + u);
								m = app.jewel_type_sizey;
								break;
							}
							u++;
						}
						m++;
					}
					if (app.jewel_drag_pos_ofs >= 0) {
						app.jewel_drag_flg = 1;
					}
				}
			} else {
				app.jewel_drag_flg = 0;

				// A release counts as a drop only when it lands on one of the jewel's cells;
				// otherwise p is cleared and the frame is handled like normal input.
				if (p == 6) {
					d_pos_x = drag_x - KEY_DIR_18;
					if (d_pos_x < 0) {
						d_pos_x = 0;
					} else if (d_pos_x >= (77 * 5)) {
						d_pos_x = (77 * 5) - 1;
					}
					
					d_pos_y = drag_y - KEY_DIR_18;
					if (d_pos_y < 0) {
						d_pos_y = 0;
					} else if (d_pos_y >= (77 * 5)) {
						d_pos_y = (77 * 5) - 1;
					}
					d_pos_new = (d_pos_y / 77) * 5 + (d_pos_x / 77);
					
					ret = 0;
					m = 0;
					while (m < app.jewel_type_sizey) {
						k = 0;
						while (k < app.jewel_type_sizex) {
							if (app.jewel_sel_pos + m * 5 + k == d_pos_new) {
								ret = 1;
								m = app.jewel_type_sizey;
								break;
							}
							k++;
						}
						m++;
					}
					
					if (ret == 0) {
						p = 0;
					}
				}
				
				r = 0;
				
				if ((app.joyTrg & (_KEY_DIR_9 | _KEY_DIR_SELECT)) != 0 || p == 6) {
					// While a side button has focus, SELECT acts on that button through r instead
					// of placing the jewel.
					if (p == 6 || (app.joyTrg & _KEY_DIR_9) != 0 || app.selGrp == 0) {
						// When chk_jewel_set_area returns 0 nothing changes and the jewel stays in
						// placement mode.
						if (chk_jewel_set_area(app, i, app.jewel_sel_pos) != 0) {
							snd_req_sub(app, KEY_DIR_10, 1);
							if (app.selEqu == 1) {
								/* 新規追加 */
								/* ジュエルの移動 */
								set_jewel(app, i, app.jewel_sel_pos, app.jewel_sel_no);
								
								// Appends the new entry and increases mnuMax; the orientation goes
								// above bit 13, the jewel number at bit 6 and the cell in the low
								// bits.
								app.shop_item_list[app.mnuMax++] = (short)((app.jewel_type_rotate << 13) | (app.jewel_sel_no << 6) | app.jewel_sel_pos);
								
								item_chk(app, app.jewel_sel_no + 264, 0);
								
								jewel_list_reset(app);
								
								app.selEqu = 3;
								app.selSys = 0;
								
								// Mirrors the list into this character's KEY_DIR_0 slots of
								// scr_hensu at jewel_equ_idx_tbl[i], writing -1 into slots past
								// mnuMax.
								for (x = 0; x < KEY_DIR_0; x++) {
									if (x < app.mnuMax) {
										app.scr_hensu[jewel_equ_idx_tbl[i] + x] = app.shop_item_list[x];
									} else {
										app.scr_hensu[jewel_equ_idx_tbl[i] + x] = -1;
									}
								}
								
								jewel_efe_set(app, i, app.jewel_sel_no, 0);
								
								/* カーソル位置の設定 */
								app.menu_csr = app.mnuMax - 1;
								// Puts the cursor on the newest entry with it on the last row of a
								// four-row window; for example, mnuMax 6 gives cursor 5 and start
								// 2, and mnuMax 2 gives start 0.
								app.menu_idx_start = app.mnuMax - 4;
								if (app.menu_idx_start < 0) {
									app.menu_idx_start = 0;
								}
								drag_button_init(0, 1, 358, 85, app.mnuMax, 4, 1, app.menu_idx_start);
							} else {
								/* 移動 */
								/* ジュエルの移動 */
								set_jewel(app, i, app.jewel_sel_pos, app.jewel_sel_no);

								// A moved jewel rewrites its existing entry in place, so mnuMax
								// does not change.
								app.shop_item_list[app.menu_csr] = (short)((app.jewel_type_rotate << 13) | (app.jewel_sel_no << 6) | app.jewel_sel_pos);
								
								for (x = 0; x < KEY_DIR_0; x++) {
									if (x < app.mnuMax) {
										app.scr_hensu[jewel_equ_idx_tbl[i] + x] = app.shop_item_list[x];
									} else {
										app.scr_hensu[jewel_equ_idx_tbl[i] + x] = -1;
									}
								}
								app.selEqu = 3;
							}
						}
					} else if (app.selGrp >= 1) {
						r = app.selGrp;
					}
				} else if (app.selGrp == 0) {
					// Direction keys move the jewel's top-left cell only while the whole jewel
					// stays inside the grid; right at the right edge moves focus to side button 1
					// instead.
					if ((app.joyCnt & 1L) != 0) {
						/* ↑ボタン */
						if (ey > 0) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.jewel_sel_pos -= 5;
						}
					} else if ((app.joyCnt & 8L) != 0) {
						/* ↓ボタン */
						if (ey + v < app.hurts_size_y - 1) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.jewel_sel_pos += 5;
						}
					} else if ((app.joyCnt & 128L) != 0) {
						/* ←ボタン */
						if (ex > 0) {
							snd_req_sub(app, KEY_DIR_9, 1);
							app.jewel_sel_pos--;
						}
					} else if ((app.joyCnt & 64L) != 0) {
						/* →ボタン */
						snd_req_sub(app, KEY_DIR_9, 1);
						if (ex + u < app.hurts_size_x - 1) {
							app.jewel_sel_pos++;
						} else {
							app.selGrp = 1;
						}
					}
				} else if ((app.joyCnt & 1L) != 0) {
					/* ↑ボタン */
					if (app.selGrp > 1) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selGrp = 1;
					}
				} else if (app.selEqu == 2 && (app.joyCnt & 8L) != 0) {
					/* ↓ボタン */
					if (app.selGrp < 2) {
						snd_req_sub(app, KEY_DIR_9, 1);
						app.selGrp = 2;
					}
				} else if ((app.joyCnt & 128L) != 0) {
					/* ←ボタン */
					snd_req_sub(app, KEY_DIR_9, 1);
					app.selGrp = 0;
				}
				
				if ((app.joyTrg & _KEY_DIR_7) != 0 || r == 1) {
					/* ジュエルを回転 */
					x = app.jewel_type_rotate - 1;
					x = (x + 1) & 3;

					/* 移動カーソルで示しているジュエルがどこに設置できるか返す */
					y = jewel_set_chk(app, app.jewel_sel_no);

					u = x;
					v = 0;
					while (v < 4) {
						if ((y & 1 << u) != 0) {
							x = u;
							break;
						}
						u = (u + 1) & 3;
						v++;
					}
					
					if (v < 4) {
						snd_req_sub(app, KEY_DIR_10, 1);

						/* 右に回転させるジュエルのポジションが存在するか判定する（はみ出していないかどうか） */
						jewel_type_area_set(app, app.jewel_sel_no, x);
						
						u = app.jewel_type_sizex - 1;
						v = app.jewel_type_sizey - 1;
						
						/* ジュエルの向きで画面右端からはみ出しているなら、ジュエルの位置を補正する */
						if (ex + u >= app.hurts_size_x) {
							// Pulls the jewel left by the columns it overhangs. For example, with a
							// width of 5, cell 3 with u = 2 moves back 3 + 2 + 1 - 5 = 1, to cell 2.
							app.jewel_sel_pos -= (short)(ex + u + 1 - app.hurts_size_x);
						}
						/* ジュエルの向きで画面下端からはみ出しているなら、ジュエルの位置を補正する */
						if (ey + v >= app.hurts_size_y) {
							// Pulls the jewel up by the rows it overhangs; for example, a height
							// of 4 with ey 2 and v 2 puts the bottom on row 4, so it moves 4 + 1 -
							// 4 = 1 row, which is 5 cells.
							app.jewel_sel_pos -= (short)(((((app.jewel_sel_pos + v * 5) / 5) + 1) - app.hurts_size_y) * 5);
						}
					}
				} else if (app.selEqu == 2) {
					if ((app.joyTrg & _KEY_DIR_8) != 0 || r == 2) {
						/* 取り外し */
						/* ジュエルの外し動作、現在セットしているピックアップ状態をリセットする */
						snd_req_sub(app, KEY_DIR_10, 1);
						app.selGrp = 0;
						
						// The entry is marked -1 before jewel_soubi_list_set(app, i, 1) rebuilds
						// the list and the scr_hensu copy below.
						app.shop_item_list[app.menu_csr] = -1;
						
						jewel_soubi_list_set(app, i, 1);
						
						for (x = 0; x < KEY_DIR_0; x++) {
							if (x < app.mnuMax) {
								app.scr_hensu[jewel_equ_idx_tbl[i] + x] = app.shop_item_list[x];
							} else {
								app.scr_hensu[jewel_equ_idx_tbl[i] + x] = -1;
							}
						}

						jewel_efe_set(app, i, app.jewel_sel_no, 1);
						
						item_chk(app, app.jewel_sel_no + 264, 1);
						
						jewel_list_reset(app);
						
						// With no jewels left, state 11 counts genFlg down from 10 before going
						// back to state 0; otherwise the entry now at menu_csr is reloaded for
						// browsing in state 3.
						if (app.mnuMax <= 0) {
							app.selEqu = 11;
							app.genCnt = 0;
							app.genFlg = 10;
							app.selSys = 0;
							app.list_camera_cancel = 1;
						} else {
							app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
							app.jewel_sel_pos = (sbyte)(app.shop_item_list[app.menu_csr] & 63);
							jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
							app.selEqu = 3;
						}
						drag_button_init(0, 1, 358, 85, app.mnuMax, 4, 1, app.menu_idx_start);
					}
				}
			}
		} else if (app.selEqu == 3) {
			/* 装備ジュエルリスト */
			if ((app.joy & (long)(_KEY_DIR_ANA_ALL3)) != 0 && (drag_button_stat_chk(0) == 0)) {
				/* アナログキー操作（右スティック）でスクロールバーを上下する */
				x = app.menu_csr;
				
				/* サブウィンドウのドラッグバーの操作を button_state で判定するため、app.itemIdx と app.menu_csr を一旦入れ替える */
				y = app.itemIdx;
				u = app.itemIdxSta;
				app.itemIdx = app.menu_csr;
				app.itemIdxSta = app.menu_idx_start;
				
				i = app.itemIdx - app.itemIdxSta;
				analog_item_start_idx_move(app, 2, 168, 309, 96, 0, app.mnuMax, 4, 1, ref app.itemIdxSta);
				
				app.itemIdx = app.itemIdxSta + i;
				
				drag_button_idx_chk(0, app.itemIdxSta);
				
				app.menu_csr = app.itemIdx;
				app.menu_idx_start = app.itemIdxSta;
				
				app.itemIdx = y;
				app.itemIdxSta = u;
				
				// The selection is reloaded only when the scroll moved the cursor to a different
				// entry.
				if (x != app.menu_csr) {
					app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
					app.jewel_sel_pos = (sbyte)(app.shop_item_list[app.menu_csr] & 63);
					jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
				}
			} else {
				if ((app.joyCnt & 1225L) == 0) {
					if ((app.joyTrg & 549755797504L) != 0) {
						x = get_sc_key_idx(app.joyTrg & 549755797504L) - 2;
						y = app.menu_csr;
						x = get_idx_equ_jewel(app, i, x);
						if (x >= 0) {
							click_stat = 1;	/* 装備してるジュエルの素材部 */
							
							app.menu_csr = x;
							app.menu_idx_start = 0;
							
							if (app.menu_csr >= app.menu_idx_start + 4) {
								app.menu_idx_start = app.menu_csr;
								if (app.menu_idx_start + 4 >= app.mnuMax) {
									app.menu_idx_start = app.mnuMax - 4;
								}
							}
							
							// Reloads the selection only when the touch picked a different entry.
							if (y != app.menu_csr) {
								app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
								app.jewel_sel_pos = (sbyte)(app.shop_item_list[app.menu_csr] & 63);
								jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
							}
							
							drag_button_idx_chk(0, app.menu_idx_start);
						}
					}
				}
				
				// item_list_ctrl works on itemIdx and itemIdxSta, so the equipped-list cursor is
				// swapped into them for the call and the owned-list values are put back
				// afterwards.
				if (click_stat == 0) {
					x = app.menu_csr;
					y = app.itemIdx;
					u = app.itemIdxSta;
					app.itemIdx = app.menu_csr;
					app.itemIdxSta = app.menu_idx_start;
					app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 2, 5, 0);
					app.menu_csr = app.itemIdx;
					app.menu_idx_start = app.itemIdxSta;
					app.itemIdx = y;
					app.itemIdxSta = u;
					
					if (x != app.menu_csr) {
						app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
						app.jewel_sel_pos = (sbyte)(app.shop_item_list[app.menu_csr] & 63);
						jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
					}
				}
				
				// SELECT or a touch lifts the selected jewel off the grid with del_jewel and
				// enters state 2, where placing it again rewrites its entry.
				if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || click_stat != 0) {
					snd_req_sub(app, KEY_DIR_10, 1);
					app.selEqu = 2;
					del_jewel(app, i, app.jewel_sel_pos, app.jewel_sel_no);
				} else {
					x = app.menu_csr;
					jewel_csr_ctrl(app, 4, app.mnuMax, 0);
					if (x != app.menu_csr) {
						app.jewel_sel_no = (short)((app.shop_item_list[app.menu_csr] >> 6) & 127);
						app.jewel_sel_pos = (sbyte)(app.shop_item_list[app.menu_csr] & 63);
						jewel_type_area_set(app, app.jewel_sel_no, ((app.shop_item_list[app.menu_csr] >> KEY_DIR_1) & 7) - 1);
					}
					
					/* 各リストのカーソルとスクロールバー位置の調整 */
					drag_button_idx_chk(0, app.menu_idx_start);
				}
			}
		} else if (app.selEqu == 10) {
			// genFlg counts frames. For genCnt 4, frames 0 to 3 move selSys, frames 4 to 13 hold
			// it at 385, and the switch happens when genFlg reaches 14.
			if (app.genFlg < app.genCnt) {
				app.selSys += app.selOpt;
			} else {
				if (app.selOpt != 0) {
					app.selSys = 385;
				}
				if (app.genFlg >= app.genCnt + 10) {
					if (app.selOpt != 0) {
						app.selEqu = 1;
					} else {
						app.selEqu = 3;
						if (app.selOptSta != 0) {
							app.selEqu = 2;
							app.selOptSta = 0;
							del_jewel(app, i, app.jewel_sel_pos, app.jewel_sel_no);
						}
					}
					// genFlg is set to -1 so that the increment below leaves it at 0 for the next
					// state.
					app.genFlg = -1;
					app.list_camera_cancel = 0;
					
					drag_button_init(0, 1, 358, 85, app.mnuMax, 4, 1, app.menu_idx_start);
				}
			}
			app.genFlg++;
		} else if (app.selEqu == 11) {
			// Counts genFlg down from the 10 set on removal; on the frame it reaches 0 the menu
			// returns to state 0, and the decrement below leaves genFlg at 0.
			if (app.genFlg <= 0) {
				app.selEqu = 0;
				app.genFlg = 1;
				app.list_camera_cancel = 0;
				if (app.mnuMax > 0) {
					app.sftKeyChg2 = KEY_DIR_25;
				}
				drag_button_init(0, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
			}
			app.genFlg--;
		}
	}
}
