public partial class gameSystem
{
	/// <summary>
	/// Drives the name-change screen through app.selGrp: 0 picks whose name to edit, 1 edits on a
	/// 5x5 key grid (or on a sub-list while selOptSta is nonzero), 2 and 3 are yes/no dialogs, and
	/// 4 is the "name full" message. app.input_name has 10 slots holding character codes, with -1
	/// for empty. A code of 67 or more takes two slots, and its second slot holds -1.
	/// name_input_draw reads the same fields to render each state.
	/// </summary>
	private void name_input_ctrl(GameLib app)
	{
		int a;
		int num = 0;
		int num2 = 0;
		app.cptDrw |= 65536;
		if (app.selGrp == 0)
		{
			// The bits 0x1F000 line up with the touch areas 12–16 that name_input_draw registers
			// for the character frames. The check is skipped while any 0x4C9 bit is held. Tapping
			// a new frame moves the selection. Tapping the frame that is already selected, or any
			// frame in touch_mode, sets num so the tap confirms like 0x400.
			if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x1F000L) != 0L)
			{
				a = get_sc_key_idx(app.joyTrg & 0x1F000);
				if (a != app.show_chr)
				{
					app.show_chr = (sbyte)a;
					if (touch_mode == 0)
					{
						snd_req_sub(app, 21, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			// 0x100 leaves the screen without editing, using the same four assignments as the
			// exits in the dialog branch.
			if ((app.joyTrg & 0x100L) != 0L)
			{
				snd_req_sub(app, 22, 1);
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				shared_data.key_spr_not_draw = 0;
			}
			else
			{
				// Without a confirm, only the highlighted character moves this call. The selection
				// stays fixed when there is a single player.
				if ((app.joyTrg & 0x400L) == 0L && num != 1)
				{
					if (app.player_max > 1)
					{
						app.show_chr = (sbyte)UpdateSelection(app);
					}
					return;
				}
				snd_req_sub(app, 22, 1);
				app.selGrp = 1;
				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.name_input_idx = 0;
				a = 0;
				// Loads the stored name. Each slot is two bytes, low byte first, at 1042 + id*20 +
				// slot*2. For id 2, slot 3 reads scr_flg[1088] and [1089]. name_input_idx ends as
				// the count of filled slots plus the second slots of wide codes. For codes [70,
				// -1, 5, -1, …] it becomes 3, leaving the cursor after the last character.
				while (a < 10)
				{
					int num3 = 1042 + app.scr_hensu[269 + app.show_chr] * 10 * 2;
					app.input_name[a] = (short)((app.scr_flg[num3 + a * 2] & 0xFF) | ((app.scr_flg[num3 + a * 2 + 1] & 0xFF) << 8));
					if ((a > 0 && app.input_name[a - 1] >= 67) || app.input_name[a] != -1)
					{
						app.name_input_idx++;
					}
					a++;
				}
				if (japan)
				{
					app.name_input_mode = 3;
				}
				else
				{
					app.name_input_mode = 0;
				}
				app.sftKeyChg2 = 10;
			}
		}
		else if (app.selGrp == 1)
		{
			// Touch ids 12–36 map to bits 12–36 (0x1FFFFFF000), one per grid cell. They are
			// ignored while the sub-list is open because the cell layout differs there.
			if ((app.joyCnt & 0x4C9L) == 0L && app.selOptSta == 0 && (app.joyTrg & 0x1FFFFFF000L) != 0L)
			{
				a = get_sc_key_idx(app.joyTrg & 0x1FFFFFF000L);
				if (a != app.itemIdx)
				{
					app.itemIdx = (sbyte)a;
					if (touch_mode == 0)
					{
						snd_req_sub(app, 21, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			a = 0;
			if (app.genCnt > 0)
			{
				app.genCnt--;
				if (app.genCnt == 0)
				{
					app.name_input_cnt = 0;
					int num4 = app.input_name[app.name_input_idx];
					if (app.name_input_idx < 10)
					{
						app.name_input_idx++;
						if (num4 >= 67)
						{
							app.name_input_idx++;
						}
					}
					if (app.selOptSta == 0 && app.name_input_idx > 0)
					{
						app.sftKeyChg2 = 10;
					}
					a = 1;
				}
			}
			if (a != 0)
			{
				return;
			}
			// In the grid, 0x100 asks to cancel the name change (selGrp 3). Inside the sub-list it
			// only closes the list and restores the grid cursor saved in menu_csr.
			if ((app.joyTrg & 0x100L) != 0L)
			{
				snd_req_sub(app, 22, 1);
				if (app.selOptSta == 0)
				{
					app.selGrp = 3;
					app.selAsk = 0;
					app.sftKeyChg2 = 0;
				}
				else
				{
					app.selOptSta = 0;
					app.itemIdx = app.menu_csr;
					app.itemIdxSta = 0;
					if (app.name_input_idx > 0)
					{
						app.sftKeyChg2 = 10;
					}
				}
			}
			else if (app.selOptSta == 0 && (app.joyTrg & 0x200L) != 0L)
			{
				snd_req_sub(app, 22, 1);
				app.selGrp = 2;
				app.selAsk = 0;
				app.sftKeyChg2 = 0;
			}
			else if (app.genFlg != 0 && (app.joyCnt & 0xC0L) != 0L)
			{
				if ((app.joyCnt & 0x80L) != 0L)
				{
					app.itemIdx = (short)((app.itemIdx / 3) * 3 + 2);
					if (app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx = (short)(app.have_item_list_max - 1);
					}
				}
				else
				{
					app.itemIdx = (short)((app.itemIdx / 3) * 3);
					if (app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx = (short)(app.have_item_list_max - 1);
					}
				}
				app.genFlg = 0;
				snd_req_sub(app, 21, 1);
			}
			else if (app.selOptSta == 0)
			{
				// Grid navigation. num5 and num6 are the row and column from before item_csr_ctrl
				// moves the cursor. The following branches then redirect moves that land on
				// particular cells. For example, in Japanese, a move with 0x1 from cell 0 that
				// lands on cell 20 ends on cell 15.
				if ((app.joyTrg & 0x400L) == 0L && num == 0)
				{
					a = app.itemIdx;
					item_csr_ctrl(app, 5, 25, 5);
					int num5 = a / 5;
					int num6 = a % 5;
					if (japan)
					{
						if (num6 == 0)
						{
							if ((app.joyCnt & 0x1L) != 0L && app.itemIdx / 5 == 4)
							{
								app.itemIdx -= 5;
							}
							else if ((app.joyCnt & 0x8L) != 0L && app.itemIdx / 5 == 4)
							{
								app.itemIdx = 0;
							}
							else if ((app.joyCnt & 0x80L) != 0L && app.itemIdx % 5 == 4 && app.itemIdx / 5 == 3)
							{
								app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 3);
							}
						}
						else if (num6 == 4)
						{
							if ((app.joyCnt & 0x1L) != 0L && app.itemIdx / 5 == 4)
							{
								app.itemIdx -= 10;
							}
							else if ((app.joyCnt & 0x8L) != 0L && app.itemIdx / 5 == 3)
							{
								app.itemIdx = 4;
							}
						}
						else if (num5 == 4)
						{
							if ((app.joyCnt & 0x80L) != 0L && app.itemIdx % 5 == 0)
							{
								app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 3);
							}
							else if ((app.joyCnt & 0x40L) != 0L && app.itemIdx % 5 == 4)
							{
								app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 1);
							}
						}
						else if (num5 == 3 && (app.joyCnt & 0x40L) != 0L && app.itemIdx % 5 == 4)
						{
							app.itemIdx = (sbyte)((app.itemIdx / 5) * 5);
						}
					}
					else if ((app.joyCnt & 0x80L) != 0L && app.itemIdx % 5 == 4)
					{
						app.itemIdx = (sbyte)((app.itemIdx / 5) * 5 + 3);
					}
					else if ((app.joyCnt & 0x40L) != 0L && app.itemIdx % 5 == 4)
					{
						app.itemIdx = (sbyte)((app.itemIdx / 5) * 5);
						if (app.itemIdx / 5 == 4)
						{
							app.itemIdx++;
						}
					}
				}
				else
				{
					// Confirm on the grid. Column 0, rows 0–2, selects input modes 0–2, and row 3
					// deletes. Column 4, rows 0–2, selects modes 3–5. Columns 1–3 are character
					// buttons.
					a = app.itemIdx % 5;
					if (a == 0)
					{
						int row = app.itemIdx / 5;
						if (row < 3)
						{
							app.name_input_mode = (short)row;
							snd_req_sub(app, 22, 1);
							app.name_input_on_flg = 1;
						}
						else if (row == 3 && app.name_input_idx > 0)
						{
							// Delete. With no character pending, the cursor steps back one slot
							// and clears it, and steps back again when the previous slot starts a
							// wide code. From idx 6 with slot 4 holding 70, slots 5 and 4 are
							// cleared and idx becomes 4. A pending character is cleared in place
							// instead.
							if (app.genCnt == 0)
							{
								app.name_input_idx--;
								app.input_name[app.name_input_idx] = -1;
								if (app.name_input_idx > 0 && app.input_name[app.name_input_idx - 1] >= 67)
								{
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;
								}
							}
							else
							{
								app.genCnt = 0;
								app.input_name[app.name_input_idx] = -1;
							}
							if (app.name_input_idx == 0)
							{
								app.sftKeyChg2 = 0;
							}
							snd_req_sub(app, 22, 1);
							app.name_input_on_flg = 1;
						}
					}
					else if (a == 4)
					{
						int row = app.itemIdx / 5;
						if (row < 3)
						{
							app.name_input_mode = (short)(row + 3);
							snd_req_sub(app, 22, 1);
							app.name_input_on_flg = 1;
						}
					}
					else
					{
						// The button number counts only the three middle columns, row-major:
						// itemIdx 12 (row 2, column 2) gives 2*3+1 = 7.
						a = app.itemIdx / 5;
						int num7 = app.itemIdx % 5 - 1;
						a = a * 3 + num7;
						int number = name_input_btn_tbl[app.name_input_mode].Length;
						num2 = 0;
						// num2 marks a button that has no characters in the current mode. In mode
						// 2 this includes entries whose first code is -1. Mode 5 allows up to 15
						// buttons.
						if ((app.name_input_mode == 0 && a >= number) || (app.name_input_mode == 1 && a >= number) || (app.name_input_mode == 2 && (a >= number || name_input_btn_tbl[app.name_input_mode][a][0] == -1)) || (app.name_input_mode >= 3 && app.name_input_mode < 5 && a >= number) || (app.name_input_mode == 5 && a >= 15))
						{
							num2 = 1;
						}
						if (num2 == 0)
						{
							// Modes 3 and up need one extra free slot, matching a wide code's two
							// slots. When there is no room, the full message (selGrp 4) is shown.
							if ((app.name_input_mode < 3 && app.name_input_idx < 10) || (app.name_input_mode >= 3 && app.name_input_idx + 1 < 10))
							{
								// Mode-5 buttons open a sub-list built from name_input_btn_tbl[5 +
								// button]. The grid cursor is kept in menu_csr so closing the list
								// can return to it.
								if (app.name_input_mode == 5)
								{
									snd_req_sub(app, 22, 1);
									app.selOptSta = 1;
									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;
									app.selOpt = a;
									app.have_item_list_max = (short)name_input_btn_tbl[app.name_input_mode + app.selOpt].Length;
									drag_button_init(0, 1, 155, 86, app.have_item_list_max, 5, 3, app.itemIdxSta);
									app.sftKeyChg2 = 0;
								}
								else
								{
									number = name_input_btn_tbl[app.name_input_mode][a].Length;
									// num7 and beside hold the mode group and button of the
									// character under the cursor, from get_input_info. Both stay
									// -1 when the slot is empty.
									int beside = (num7 = -1);
									int num8 = app.input_name[app.name_input_idx];
									if (num8 != -1)
									{
										num7 = get_input_info(app, num8, out beside);
									}
									if (num8 == -1)
									{
										app.name_input_cnt = 0;
										// A wide first character is refused when its second slot
										// would fall past slot 9. This check applies only to modes
										// 0–2.
										if (app.name_input_mode < 3 && name_input_btn_tbl[app.name_input_mode][a][app.name_input_cnt] >= 67 && app.name_input_idx + 1 >= 10)
										{
											num2 = 1;
										}
									}
									else
									{
										// name_input_cnt may still be set from a button with more
										// characters, so it is reset before it indexes this
										// button.
										if (app.name_input_cnt >= number)
										{
											app.name_input_cnt = 0;
										}
										int beside2;
										int num10 = get_input_info(app, name_input_btn_tbl[app.name_input_mode][a][app.name_input_cnt], out beside2);
										// The same button is pressed again within the window, in a
										// group that allows cycling (not 2 or 5). The slot is
										// rewritten with the button's next character, wrapping to
										// the first after the last.
										if (num10 != 2 && num10 != 5 && num7 == num10 && beside2 == beside)
										{
											app.name_input_cnt++;
											if (app.name_input_cnt >= number)
											{
												app.name_input_cnt = 0;
											}
										}
										else
										{
											// A different button was pressed, so the pending
											// character is committed. The cursor advances by 1, or
											// by 2 after a wide code. If the result or the new
											// wide code would not fit in 10 slots, nothing is
											// written.
											app.name_input_cnt = 0;
											number = app.name_input_idx;
											if (number < 10)
											{
												number++;
												if (num8 >= 67)
												{
													number++;
												}
											}
											if (number >= 10 || (name_input_btn_tbl[app.name_input_mode][a][app.name_input_cnt] >= 67 && number + 1 >= 10))
											{
												num2 = 1;
											}
											else
											{
												app.name_input_idx = (short)number;
											}
										}
									}
									if (num2 == 0)
									{
										// Writing a wide code also clears the following slot so it
										// reads as that code's second half. genCnt then opens a
										// new multi-tap window.
										app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode][a][app.name_input_cnt];
										if (app.input_name[app.name_input_idx] >= 67)
										{
											app.input_name[app.name_input_idx + 1] = -1;
										}
										snd_req_sub(app, 22, 1);
										app.genCnt = 20;
										app.name_input_on_flg = 1;
									}
								}
							}
							else
							{
								snd_req_sub(app, 22, 1);
								app.selGrp = 4;
								app.sftKeyChg2 = 0;
							}
						}
					}
				}
			}
			else if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
			{
				int num11 = app.itemIdx - app.itemIdxSta;
				analog_item_start_idx_move(app, 2, 128, 401, 110, 0, app.have_item_list_max, 15, 3, ref app.itemIdxSta);
				app.itemIdx = (sbyte)(app.itemIdxSta + num11);
				if (app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx = (sbyte)(app.have_item_list_max - 1);
				}
				drag_button_idx_chk(0, app.itemIdxSta);
			}
			else
			{
				// num13 marks a real confirm press. Touch id 12, the Close button drawn by
				// name_input_draw, arrives as 0x1000 and is turned into a confirm on Close.
				int num12 = app.itemIdx;
				int num13 = 0;
				if ((app.joyTrg & 0x400L) != 0L)
				{
					num13 = 1;
				}
				app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, (3 * num12) % 5, 1);
				if ((app.joyTrg & 0x1000L) != 0L)
				{
					num = 1;
					app.genFlg = 1;
					num13 = 1;
				}
				if ((app.joyTrg & 0x400L) != 0L || num != 0)
				{
					if (app.genFlg != 0 && num13 != 0)
					{
						app.genFlg = 0;
						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						if (app.name_input_idx > 0)
						{
							app.sftKeyChg2 = 10;
						}
						snd_req_sub(app, 22, 1);
					}
					else
					{
						// A list character is inserted only when two slots remain. Its next slot
						// is always cleared.
						if (app.name_input_idx + 1 < 10)
						{
							num12 = app.itemIdx;
							app.name_input_cnt = 0;
							if (num12 < name_input_btn_tbl[app.name_input_mode + app.selOpt].Length)
							{
								app.input_name[app.name_input_idx] = name_input_btn_tbl[app.name_input_mode + app.selOpt][num12][app.name_input_cnt];
								app.input_name[app.name_input_idx + 1] = -1;
								snd_req_sub(app, 22, 1);
								app.genCnt = 20;
								app.name_input_on_flg = 1;
							}
						}
						app.genFlg = 0;
					}
				}
				else
				{
					// Leaving the 3-column list past its first column with 0x80, or past its last
					// column or last item with 0x40, puts the cursor on Close (genFlg).
					item_csr_ctrl(app, 5, app.have_item_list_max, 3);
					drag_button_idx_chk(0, app.itemIdxSta);
					if ((app.joyCnt & 0x80L) != 0L && num12 % 3 == 0)
					{
						app.genFlg = 1;
					}
					else if ((app.joyCnt & 0x40L) != 0L && (num12 % 3 == 2 || num12 == app.have_item_list_max - 1))
					{
						app.genFlg = 1;
					}
				}
			}
		}
		else if (app.selGrp == 4)
		{
			// Any of touch id 12 (registered over the whole screen while this message shows),
			// 0x400 or 0x100 dismisses the message.
			if ((app.joyTrg & 0x1500L) != 0L)
			{
				snd_req_sub(app, 22, 1);
				app.selGrp = 1;
				if (app.name_input_idx > 0)
				{
					app.sftKeyChg2 = 10;
				}
			}
		}
		else
		{
			// Bits 0x3000 are touch ids 12 and 13, the two dialog buttons.
			if ((app.joyCnt & 0x4C9L) == 0L && (app.joyTrg & 0x3000L) != 0L)
			{
				a = get_sc_key_idx(app.joyTrg & 0x3000);
				if (a != app.selAsk)
				{
					app.selAsk = (sbyte)a;
					if (touch_mode == 0)
					{
						snd_req_sub(app, 21, 1);
					}
					else
					{
						num = 1;
					}
				}
				else
				{
					num = 1;
				}
			}
			if ((app.joyTrg & 0x500L) != 0L || num != 0)
			{
				snd_req_sub(app, 22, 1);
				// Only option 0 chosen without 0x100 carries out the dialog. Every other answer
				// goes back to the grid.
				if ((app.joyTrg & 0x100L) == 0L && app.selAsk == 0)
				{
					if (app.selGrp == 3)
					{
						// When input_chr_no is -1, cancelling returns to the character choice.
						// Otherwise the screen is left.
						if (app.input_chr_no == -1)
						{
							app.selGrp = 0;
							app.sftKeyChg2 = 0;
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
					else
					{
						System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
						a = 0;
						// Builds the text from name_str_tbl, skipping the second slot of each wide
						// code and all empty slots. The text is then stored for the character id
						// held in scr_hensu[269 + show_chr].
						while (a < 10)
						{
							if (app.input_name[a] != -1)
							{
								stringBuilder.Append(name_str_tbl[(int)app.input_name[a]].ToString());
								if (app.input_name[a] >= 67)
								{
									a++;
								}
							}
							a++;
						}
						name_data_set(app, stringBuilder.ToString(), app.scr_hensu[269 + app.show_chr]);
						name_str_set(app, app.scr_hensu[269 + app.show_chr]);
						if (app.input_chr_no == -1)
						{
							name_input_init(app, -1);
						}
						else
						{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
				}
				else
				{
					app.selGrp = 1;
					if (app.name_input_idx > 0)
					{
						app.sftKeyChg2 = 10;
					}
				}
			}
			else if ((app.joyCnt & 0xC0L) != 0L)
			{
				snd_req_sub(app, 21, 1);
				// The selection toggles between the two answers: 0 becomes 1 and 1 becomes 0.
				app.selAsk = (sbyte)((app.selAsk + 1) & 1);
			}
		}
	}

	/// <summary>
	/// Renders the state that name_input_ctrl left in app.selGrp. It registers the touch areas
	/// (sys_key_req ids from 12) that the controller reads back as joyTrg bits on the next input
	/// pass.
	/// </summary>
	private void name_input_draw(GameLib app)
	{
		if (app.selGrp == 0)
		{
			fillRectGradationRGB(-screen_ofx, 0, screen_width, 465, 127, 0, 75, 75, 0);
			msg_window_draw(app, 0 - screen_ofx, 465, 0);
			__setColor(app, 16777215);
			setFont(0, 36);
			if (japan)
			{
				_drawString("誰の愛称を変更しますか？", 30, 485);
			}
			else
			{
				_drawString("Whose name will you change?", 30, 485);
			}
			setFont(0, 26);
			name_window_draw_sub(app, 209, 0, 542, 51, 1);
			__setColor(app, 16777215);
			if (japan)
			{
				_drawString("名前変更", 243, 12);
			}
			else
			{
				_drawString("Change name", 243, 12);
			}
			// Centres up to five 200-pixel-wide frames. With 3 players the offset is 200, so the
			// frames start at x 210, 410 and 610.
			int num = (5 - app.player_max) * 100;
			int i = 0;
			for (; i < app.player_max; i++)
			{
				int hilightCol = 4096;
				if (i == app.show_chr && app.sys_save[31] != 0)
				{
					hilightCol = 36864;
				}
				draw_win_cur_area(app, 10 + num + i * 200, 183, 140, 90, hilightCol, 12 + i);
				menu_bup_draw(app, 13 + num + i * 200, 187, app.scr_hensu[269 + i], 4, 0);
				draw_ptn(app, 362, 10 + num + i * 200, 183);
				draw_ptn(app, 363, 10 + num + i * 200 + 140 - 26, 253);
				draw_ptn(app, 368, 10 + num + i * 200, 264);
				draw_ptn(app, 369, 10 + num + i * 200 + 140 - 8, 183);
			}
			name_window_draw_sub(app, 209, 0, 542, 51, 2);
			return;
		}
		fillRectGradationRGB(-screen_ofx, 0, screen_width, screen_height, 127, 0, 75, 75, 0);
		int hoge = app.scr_hensu[269 + app.show_chr];
		app.sys_key_req_hosei_flg = 1;
		setFont(0, 48);
		int key_f_x = 24;
		int menu_baseX = 240;
		if (app.selOptSta == 0)
		{
			// key_idx advances only on the 15 middle cells, so it walks the label table row-major.
			// Cell (row 1, column 2) shows label itemIdxSta + 4.
			int key_idx = app.itemIdxSta;
			for (int j = 0; j < 5; j++)
			{
				for (int k = 0; k < 5; k++)
				{
					int num = 100;
					int num2 = 0;
					int num3 = 1;
					// num is a brightness percentage, pulsed by icade_col_par_get when
					// sys_save[31] is set. num2 flashes the cell white during the draw after a key
					// press, because name_input_on_flg is cleared at the end of this method.
					if (app.itemIdx == j * 5 + k && app.selGrp < 2)
					{
						if (app.sys_save[31] != 0)
						{
							num = icade_col_par_get();
							num3 |= 4;
						}
						if (app.name_input_on_flg != 0)
						{
							num2 = 1;
						}
					}
					if (k == 0 || k == 4)
					{
						// Scales a base colour by num and packs it as 0xRRGGBB. At 100 percent
						// this gives red 120, green 105 and blue 94.
						int num4 = 120 * num / 100;
						int num5 = 105 * num / 100;
						int num6 = 94 * num / 100;
						if (num2 == 0)
						{
							__setColor(app, (num6 & 0xFF) | ((num5 & 0xFF) << 8) | ((num4 & 0xFF) << 16));
						}
						else
						{
							__setColor(app, 16777215);
						}
						if (k == 0)
						{
							if (j < name_input_str_tbl.Length)
							{
								if (num2 == 0)
								{
									draw_ptn_sub2(app, 81, key_f_x, 94 + j * 110, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
								}
								else
								{
									_fillRect(key_f_x, 94 + j * 110, 167, 86);
								}
								if (app.selGrp == 1)
								{
									// Registers touch id 12 + row*5 + column. This matches the
									// cell bits name_input_ctrl tests in 0x1FFFFFF000.
									sys_key_req(12 + j * 5 + k, key_f_x, 94 + j * 110, 167, 86, 1, 2);
								}
								__setColor(app, 16777215);
								if ((num3 & 4) != 0)
								{
									__setColor(app, 16776960);
									setHutiColor(app, 0);
								}
								if (name_input_str_tbl[j] == "ret")
								{
									draw_ptn(app, 342, key_f_x + 18, 104 + j * 110);
								}
								else
								{
									drawString_sub(app, name_input_str_tbl[j], key_f_x + 83, 114 + j * 110, num3);
								}
							}
						}
						else if (j < name_input_str2_tbl.Length)
						{
							if (num2 == 0)
							{
								draw_ptn_sub2(app, 81, key_f_x + 745, 94 + j * 110, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
							}
							else
							{
								_fillRect(key_f_x + 745, 94 + j * 110, 167, 86);
							}
							if (app.selGrp == 1)
							{
								sys_key_req(12 + j * 5 + k, key_f_x + 745, 94 + j * 110, 167, 86, 1, 2);
							}
							__setColor(app, 16777215);
							if ((num3 & 4) != 0)
							{
								__setColor(app, 16776960);
								setHutiColor(app, 0);
							}
							drawString_sub(app, name_input_str2_tbl[j], key_f_x + 742 + 83, 114 + j * 110, num3);
						}
					}
					else
					{
						if (num2 == 0)
						{
							draw_ptn_sub2(app, 82, menu_baseX + (k - 1) * 162, 94 + j * 110, 100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
						}
						else
						{
							fillRectGradationRGB(menu_baseX + (k - 1) * 162, 94 + j * 110, 155, 86, 16777215, 16777215, 100, 100, 0);
						}
						if (app.selGrp == 1)
						{
							sys_key_req(12 + j * 5 + k, menu_baseX + (k - 1) * 162, 94 + j * 110, 155, 86, 1, 2);
						}
						int num10 = app.name_input_mode;
						// Until its sub-list is open, mode 5 shows the mode-3 labels on the grid.
						if (app.name_input_mode == 5 && app.selOptSta == 0)
						{
							num10 = 3;
						}
						if (key_idx < name_input_btn_str_tbl[num10].Length)
						{
							__setColor(app, 16777215);
							if ((num3 & 4) != 0)
							{
								__setColor(app, 16776960);
								setHutiColor(app, 0);
							}
							drawString_sub(app, name_input_btn_str_tbl[num10][key_idx], menu_baseX + 77 + (k - 1) * 162, 114 + j * 110, num3);
						}
						key_idx++;
					}
				}
			}
		}
		else
		{
			// With the sub-list open, the side columns are drawn unlit and then covered by a
			// full-screen fill. Only the Close button in row 3 of the right column stays live, as
			// touch id 12.
			for (int j = 0; j < 5; j++)
			{
				for (int k = 0; k < 2; k++)
				{
					__setColor(app, 6187384);
					if (k == 0)
					{
						draw_ptn_sub2(app, 81, key_f_x, 94 + j * 110, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						if (j < name_input_str_tbl.Length)
						{
							__setColor(app, 16777215);
							if (name_input_str_tbl[j] == "ret")
							{
								draw_ptn(app, 342, key_f_x + 18, 104 + j * 110);
							}
							else
							{
								drawString_sub(app, name_input_str_tbl[j], key_f_x + 83, 114 + j * 110, 1);
							}
						}
					}
					else
					{
						draw_ptn_sub2(app, 81, key_f_x + 745, 94 + j * 110, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						if (j < name_input_str2_tbl.Length)
						{
							__setColor(app, 16777215);
							drawString_sub(app, name_input_str2_tbl[j], key_f_x + 742 + 83, 114 + j * 110, 1);
						}
					}
				}
			}
			fillRectRGB(-screen_ofx, 0, screen_width, screen_height, -1728053248, 0, 1);
			int m = 3;
			int num = 100;
			int num3 = 1;
			if (app.genFlg != 0 && app.sys_save[31] != 0)
			{
				num = icade_col_par_get();
				num3 |= 4;
			}
			int num4 = 120 * num / 100;
			int num5 = 105 * num / 100;
			int num6 = 94 * num / 100;
			__setColor(app, (num6 & 0xFF) | ((num5 & 0xFF) << 8) | ((num4 & 0xFF) << 16));
			_fillRect(key_f_x + 745, 94 + m * 110, 167, 86);
			__setColor(app, 16777215);
			if ((num3 & 4) != 0)
			{
				__setColor(app, 16776960);
				setHutiColor(app, 0);
			}
			if (japan)
			{
				drawString_sub(app, "閉じる", key_f_x + 742 + 83, 114 + m * 110, num3);
			}
			else
			{
				drawString_sub(app, "Close", key_f_x + 742 + 83, 114 + m * 110, num3);
			}
			sys_key_req(12, key_f_x + 745, 94 + m * 110, 167, 86, 1, 2);
			drag_area_set(0, menu_baseX, 44, 486, 650, 0, 50, 15, 3, 155, 86, 162, 110);
			item_list_draw(app, menu_baseX, 94, 155, 86, 162, 110, null, null, ref app.itemIdxSta, 15, app.have_item_list_max, 3, app.itemIdx, -1, 15, -1);
			// The scrollbar length counts the rows beyond the first four (12 items). With 20
			// items, (8+2)/3 gives 3 extra rows, or 330 pixels.
			int num7 = app.have_item_list_max - 12;
			if (num7 < 0)
			{
				num7 = 0;
			}
			draw_item_bar_analog(app, 120, 98, 461, (num7 + 2) / 3 * 110, 110, app.itemIdxSta / 3 * 110);
		}
		setFont(0, 26);
		name_window_draw_sub(app, 209, 0, 542, 51, 1);
		menu_bup_draw(app, 259, 4, hoge, 0, 0);
		name_window_draw_sub(app, 209, 0, 542, 51, 2);
		__setColor(app, 16777215);
		int num13 = 500;
		int l = 0;
		// Draws the name from x 500, advancing by each string's width. The cursor mark blinks at
		// name_input_idx, shown while sysTim/5 is even. The second slots of wide codes are
		// skipped.
		for (; l < 10; l++)
		{
			if (app.name_input_idx == l && app.sysTim / 5 % 2 == 0)
			{
				_drawString("―", num13, 28);
			}
			if (app.input_name[l] != -1)
			{
				string s = name_str_tbl[(int)app.input_name[l]].ToString();
				_drawString(s, num13, 4);
				if (app.input_name[l] >= 67)
				{
					l++;
				}
				num13 += get_str_width(s);
			}
		}
		app.sys_key_req_hosei_flg = 0;
		app.name_input_on_flg = 0;
		if (app.selGrp == 4)
		{
			window_draw(app, -screen_ofx, 266, screen_width, 108, 16);
			__setColor(app, 16777215);
			if (japan)
			{
				drawStringCenter("これ以上入力できません！", 480, 309);
			}
			else
			{
				drawStringCenter("Cannot input anymore letters!", 480, 309);
			}
			draw_ptn(app, 249, 890, 300 + app.sysTim / 4 % 5);
			sys_key_req(12, -screen_ofx, 0, screen_width, 640, 1, 2);
		}
		else if (app.selGrp >= 2)
		{
			window_draw(app, -screen_ofx, 266, screen_width, 108, 16);
			if (app.selGrp == 2)
			{
				if (japan)
				{
					drawStringCenter("この名前でよろしいですか？", 480, 280);
				}
				else
				{
					drawStringCenter("Is this name okay?", 480, 280);
				}
			}
			else if (japan)
			{
				drawStringCenter("名前変更をキャンセルしますか？", 480, 280);
			}
			else
			{
				drawStringCenter("Cancel name change?", 480, 280);
			}
			for (int n = 0; n < 2; n++)
			{
				int num14 = 256;
				int num15 = 1;
				__setColor(app, 16777215);
				num15 = 1;
				if (n == app.selAsk && app.sys_save[31] != 0)
				{
					num14 = 33024;
					__setColor(app, 16776960);
					setHutiColor(app, 0);
					num15 |= 4;
				}
				draw_win_cur_area(app, 258 + n * 261, 319, 183, 51, num14, 12 + n);
				if (japan)
				{
					drawString_sub(app, ask_str[n], 348 + n * 261, 332, num15);
				}
				else
				{
					drawString_sub(app, e_ask_str[n], 348 + n * 261, 332, num15);
				}
			}
		}
	}

	/// <summary>
	/// Returns the input mode whose code range holds moji_idx, using the bounds 26, 52, 67, 148 and
	/// 277. Codes 229–252 count as mode 0 and 253–276 as mode 1, so 240 gives 0, 30 gives 1 and 100
	/// gives 3. For modes other than 2 and 5, btn_pos receives the index of the first button in
	/// that mode's table containing the code, or -1 if none does.
	/// </summary>
	private int get_input_info(GameLib app, int moji_idx, out int btn_pos)
	{
		int num = 0;
		int num2 = 0;
		int[] array = new int[6] { 26, 52, 67, 148, 277, 9999 };
		for (num2 = array.Length; num < num2; num++)
		{
			if ((num == 0 && moji_idx >= 229 && moji_idx < 253) || (num == 1 && moji_idx >= 253 && moji_idx < 277) || moji_idx < array[num])
			{
				break;
			}
		}
		btn_pos = -1;
		if (num != 2 && num != 5)
		{
			num2 = name_input_btn_tbl[num].Length;
			for (int i = 0; i < num2; i++)
			{
				int num3 = name_input_btn_tbl[num][i].Length;
				for (int j = 0; j < num3; j++)
				{
					if (name_input_btn_tbl[num][i][j] == moji_idx)
					{
						btn_pos = i;
						// Setting i to num2 ends the outer loop as well, so the first match wins.
						i = num2;
						break;
					}
				}
			}
		}
		return num;
	}
}
