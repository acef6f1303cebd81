public partial class gameSystem {
	private int ply_act_go(GameLib app, int num) {
		int num2;
		// num2 indexes the target pair in ply_act_mov_pos, x at [num2] and y at [num2+1].
		// Character 0 gets 2, character 1 gets 4, and any higher index shares pair 0. For the
		// first two characters, the method returns 1 at once when the character is plyIdx and its
		// hp is 0.
		if (num < 2) {
			num2 = (num + 1) * 2;
			if (num == app.plyIdx && app.gchr_hp[num] == 0) {
				return 1;
			}
		}
		else {
			num2 = 0;
		}
		int num3 = 0;
		// The time-out counter rises on every call that gets past the hp check, including calls
		// that return early below. Branches end a move once it passes 40 or KEY_DIR_28.
		app.ply_act_time_out++;
		if (num > 2 && (app.scr_hensu[1394] & 16) != 0) {
			return 1;
		}
		if ((app.scr_hensu[1394] & 4096) != 0 && num != (int)app.plyIdx) {
			return 1;
		}
		int retCode = 0;
		// Flag 4 lowers the character 10 per call until its y reaches the target y. It then
		// switches to flag 2 for character 1 or flag 3 for others, and ply_act_init restarts the
		// move.
		if (app.ply_act_flg == 4) {
			if ((int)app.gchr_y[num] >= (int)app.ply_act_mov_pos[num2 + 1]) {
				if (num == 1) {
					app.ply_act_flg = 2;
				}
				else {
					app.ply_act_flg = 3;
				}
				ply_act_init(app, num, app.ply_act_flg);
			}
			else {
				int num4 = 10;
				app.gchr_y[num] = (app.gchr_object_y[num] += (short)num4);
			}
		}
		else if (app.ply_act_flg == 2 || app.ply_act_flg == 3) {
			// num5 is the horizontal centre and num6 the bottom row. For example, x 100 with width
			// 16 gives a centre of 108, which counts as arrived for a target x from 100 to 116.
			int num5 = (int)app.gchr_x[num] + (int)app.gchr_atr_size_x[num] / 2;
			int num6 = (int)app.gchr_y[num] + ((int)app.gchr_atr_size_y[num] - 1);
			if (num5 >= (int)app.ply_act_mov_pos[num2] - 8 && num5 <= (int)app.ply_act_mov_pos[num2] + 8 && num6 >= (int)app.ply_act_mov_pos[num2 + 1] - 8 && num6 <= (int)app.ply_act_mov_pos[num2 + 1] + 8) {
				// Snapping places the centre and bottom exactly on the target. For characters 0
				// and 1, ply_fmov is rewritten as position times 65536 so it matches the new pixel
				// position.
				app.gchr_x[num] = (app.gchr_object_x[num] = (short)((int)app.ply_act_mov_pos[num2] - (int)app.gchr_atr_size_x[num] / 2));
				app.gchr_y[num] = (app.gchr_object_y[num] = (short)((int)app.ply_act_mov_pos[num2 + 1] - ((int)app.gchr_atr_size_y[num] - 1)));
				if (num < 2) {
					app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
				}
				app.gchr_spd_y[num] = ((sbyte)(app.gchr_spd_x[num] = 0));
				app.ply_act_flg = -1;
			}
			else {
				if (num5 < (int)app.ply_act_mov_pos[num2] - 8 || num5 > (int)app.ply_act_mov_pos[num2] + 8) {
					// Speed is in 1/32 pixel: spd_x 64 moves 2 pixels per call. When the speed is
					// below 32 in size, the step would be 0, so x jumps straight to the target
					// instead.
					app.gchr_x[num] = (app.gchr_object_x[num] += (short)((int)app.gchr_spd_x[num] / 32));
					if ((int)app.gchr_spd_x[num] / 32 == 0) {
						app.gchr_x[num] = (short)((int)app.ply_act_mov_pos[num2] - (int)app.gchr_atr_size_x[num] / 2);
					}
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					}
				}
				if (num6 < (int)app.ply_act_mov_pos[num2 + 1] - 8 || num6 > (int)app.ply_act_mov_pos[num2 + 1] + 8) {
					app.gchr_y[num] = (app.gchr_object_y[num] += (short)((int)app.gchr_spd_y[num] / 32));
					if ((int)app.gchr_spd_y[num] / 32 == 0) {
						app.gchr_y[num] = (short)((int)app.ply_act_mov_pos[num2 + 1] - ((int)app.gchr_atr_size_y[num] - 1));
					}
					if (num < 2) {
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
				}
			}
		}
		else if (app.ply_act_flg == 6) {
			if (num == (int)app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0) {
				return 1;
			}
			// throw_ofs shrinks by the size of spd_y each call and is clamped at 0. For example, 5
			// with spd_y -8 gives -3, which becomes 0.
			if (app.throw_ofs > 0) {
				if ((int)app.gchr_spd_y[num] > 0) {
					app.throw_ofs -= (int)app.gchr_spd_y[num];
				}
				else {
					app.throw_ofs += (int)app.gchr_spd_y[num];
				}
			}
			if (app.throw_ofs < 0) {
				app.throw_ofs = 0;
			}
			app.gchr_y[num] = (app.gchr_object_y[num] += (short)((int)app.gchr_spd_y[num]));
			// A nonzero ply_act_mov_sub y marks a rising phase. x steps toward the target by at
			// most 16 per call, and y rises until it reaches that height or time runs out. The sub
			// value is then cleared, so later calls take the falling branch.
			if (app.ply_act_mov_sub[num2 + 1] != 0) {
				int num7 = (int)app.ply_act_mov_pos[num2] - (int)app.gchr_x[num];
				if (num7 < 0) {
					num7 *= -1;
					if (num7 > 16) {
						num7 = 16;
					}
					app.gchr_x[num] -= (short)num7;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					}
				}
				else if (num7 > 0) {
					if (num7 > 16) {
						num7 = 16;
					}
					app.gchr_x[num] += (short)num7;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					}
				}
				if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] <= (int)app.ply_act_mov_sub[num2 + 1]) {
					app.ply_act_time_out = 0;
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_sub[num2 + 1]);
					app.ply_act_mov_sub[num2 + 1] = 0;
					// Speed is reversed when the rise ends: halved when plyIdx faces 1, doubled
					// otherwise. For example, -8 becomes 4 or 16.
					if (app.gchr_muki[(int)app.plyIdx] == 1) {
						app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 / 2);
					}
					else {
						app.gchr_spd_y[num] = (short)((int)app.gchr_spd_y[num] * -1 * 2);
					}
				}
			}
			else {
				int num8 = (int)app.ply_act_mov_pos[num2] - (int)app.gchr_x[num];
				if (num8 < 0) {
					num8 *= -1;
					if (num8 > 16) {
						num8 = 16;
					}
					app.gchr_x[num] -= (short)num8;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					}
				}
				else if (num8 > 0) {
					if (num8 > 16) {
						num8 = 16;
					}
					app.gchr_x[num] += (short)num8;
					app.gchr_object_x[num] = app.gchr_x[num];
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					}
				}
				// The fall ends at the target y or on time-out, and the character is placed
				// exactly on the target. The flags are copied first because ply_act_end clears
				// bits, including bit 16, which is tested afterwards.
				if (app.ply_act_time_out > 40 || (int)app.gchr_y[num] >= (int)app.ply_act_mov_pos[num2 + 1]) {
					app.ply_act_time_out = 0;
					int scr_hensu_ = app.scr_hensu[1394];
					app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num2]);
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num2 + 1]);
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
					// 99 is an internal marker that runs the landing checks at the end of the
					// method, which turn it back into 0 or 2. The type-0 paths below can replace
					// it with 0 or 1 and so skip those checks.
					retCode = 99;
					this.ply_act_end(app, num);
					// For type-0 characters with bit 16 clear, bit 2 is set and ply_main_chg runs.
					// With bit 16 set, the buffer is updated three times, and the method returns 1
					// if bit 2 was set before the move ended, else 0.
					if (app.gchr_char_type[num] == 0) {
						if ((scr_hensu_ & 16) == 0) {
							app.scr_hensu[1394] |= 2;
							this.ply_main_chg(app);
						}
						else {
							this.ply_buf_update(app);
							this.ply_buf_update(app);
							this.ply_buf_update(app);
							this.ply_trace(app);
							retCode = 0;
							if ((scr_hensu_ & 2) != 0) {
								retCode = 1;
							}
						}
					}
					else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1) {
						app.gchr_dmg[num] = 0;
					}
				}
			}
		}
		else if (app.ply_act_flg == 7) {
			if (num == (int)app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0) {
				return 1;
			}
			if (app.throw_ofs > 0) {
				if ((int)app.gchr_spd_y[num] > 0) {
					app.throw_ofs -= (int)app.gchr_spd_y[num];
				}
				else {
					app.throw_ofs += (int)app.gchr_spd_y[num];
				}
			}
			if (app.throw_ofs < 0) {
				app.throw_ofs = 0;
			}
			// The arc row follows ply_act_ach_max: 5 uses row 1, 6 row 2 and 7 row 3, and any
			// other value uses row 0. Each call adds spd_x to x and the table entry at ach_cnt to
			// y.
			int num9 = 0;
			switch (app.ply_act_ach_max) {
			case 5:
				num9 = 1;
				break;
			case 6:
				num9 = 2;
				break;
			case 7:
				num9 = 3;
				break;
			}
			app.gchr_x[num] = (app.gchr_object_x[num] += (short)((int)app.gchr_spd_x[num]));
			app.gchr_y[num] = (app.gchr_object_y[num] += (short)this.ply_act_ach_tbl[num9][(int)app.ply_act_ach_cnt]);
			if (num < 2) {
				app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
				app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
			}
			app.ply_act_ach_cnt += 1;
			// After the step that uses index ach_max, the counter exceeds it and the move ends on
			// that call. The end steps then match the flag 6 ending, except that no buffer updates
			// run.
			if (app.ply_act_time_out > KEY_DIR_28 || (int)app.ply_act_ach_cnt > app.ply_act_ach_max) {
				app.ply_act_time_out = 0;
				int scr_hensu_ = app.scr_hensu[1394];
				app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num2]);
				app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num2 + 1]);
				if (num < 2) {
					app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
				}
				retCode = 99;
				this.ply_act_end(app, num);
				if (app.gchr_char_type[num] == 0) {
					if ((scr_hensu_ & 16) == 0) {
						app.scr_hensu[1394] |= 2;
						this.ply_main_chg(app);
					}
					else {
						retCode = 0;
						if ((scr_hensu_ & 2) != 0) {
							retCode = 1;
						}
					}
				}
				else if (app.gchr_char_type[num] == 1 && app.gchr_dmg[num] == -1) {
					app.gchr_dmg[num] = 0;
				}
			}
		}
		else if (app.ply_act_flg == 9) {
			// Flag 9 drops the character by gchr_spd per call, or 5 when that is 0, until it
			// reaches plyIdx's object y.
			int num10 = (int)app.gchr_spd[num];
			if (num10 == 0) {
				num10 = 5;
			}
			app.gchr_y[num] = (app.gchr_object_y[num] += (short)num10);
			if (app.ply_act_time_out > KEY_DIR_28 || (int)app.gchr_y[num] >= (int)app.gchr_object_y[(int)app.plyIdx]) {
				app.ply_act_time_out = 0;
				app.gchr_y[num] = (app.gchr_object_y[num] = app.gchr_object_y[(int)app.plyIdx]);
				retCode = 99;
				// num3 = 9 stops the lift save at the end of the method. Character types 0 and 1
				// and move type 18 return 0 and skip the landing checks. Other characters keep 99,
				// and with bit 8 set they are saved through chr_lift_save with mode 0.
				num3 = 9;
				if (app.gchr_char_type[num] == 0) {
					retCode = 0;
				}
				else if (app.gchr_char_type[num] == 1) {
					if (app.gchr_dmg[num] == -1) {
						app.gchr_dmg[num] = 0;
					}
					retCode = 0;
				}
				else if (app.gchr_move_type[num] == 18) {
					bomb_mag_reset(app, num);
					retCode = 0;
				}
				if (retCode != 0 && (app.scr_hensu[1394] & 8) != 0) {
					chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 0);
				}
				this.ply_act_end(app, num);
			}
		}
		else if (app.ply_act_flg >= 11 && app.ply_act_flg <= 13) {
			// The move ends on time-out, within 16 of the target, or when the distance is no
			// smaller than on the previous call. inhala_dis keeps that earlier distance and is
			// updated after this branch. A fall line that is already set also ends the move.
			int num15 = this.sub_dis_get(app, (int)app.gchr_x[num], (int)app.gchr_y[num], (int)app.ply_act_mov_pos[num2], (int)app.ply_act_mov_pos[num2 + 1]);
			if (num < 2) {
				// Characters 0 and 1 reload their own fall line, so a sink started on an earlier
				// call goes straight to the end logic.
				app.draw_fall_line = (int)app.draw_fall_line_fall[num];
			}
			if (app.ply_act_time_out > KEY_DIR_28 || num15 <= 16 || num15 >= app.inhala_dis || app.draw_fall_line != 0) {
				if ((int)app.ply_act_num == num || (num < 2 && (app.scr_hensu[1394] & 4096) != 0)) {
					int num16 = -1;
					// Character 0 may carry a second character num16: old_ply_act_num if one is
					// set, or character 1 when bit 4 is set. A carried type-1 character is
					// released instead, with dmg -1 restored to 0 and old_ply_act_num cleared.
					if (num == 0 && ((app.scr_hensu[1394] & 4) != 0 || ((app.scr_hensu[1394] & 8) != 0 && app.old_ply_act_num != -1))) {
						if (app.old_ply_act_num != -1) {
							num16 = (int)app.old_ply_act_num;
							if (app.gchr_char_type[num16] == 1) {
								if (app.gchr_dmg[num16] == -1) {
									app.gchr_dmg[num16] = 0;
								}
								num16 = (app.old_ply_act_num = -1);
							}
						}
						else {
							num16 = 1;
						}
						if (num16 != -1) {
							// The carried character moves to the target x and keeps its vertical
							// offset from num. For example, carried y 80 with num y 100 and target
							// y 200 gives 180.
							int num17 = (int)app.ply_act_mov_pos[num2];
							int num18 = (int)app.gchr_y[num16] - (int)app.gchr_y[num];
							num18 += (int)app.ply_act_mov_pos[num2 + 1];
							app.gchr_x[num16] = (app.gchr_object_x[num16] = (short)num17);
							app.gchr_y[num16] = (app.gchr_object_y[num16] = (short)num18);
						}
					}
					app.ply_act_time_out = 0;
					app.gchr_x[num] = (app.gchr_object_x[num] = app.ply_act_mov_pos[num2]);
					app.gchr_y[num] = (app.gchr_object_y[num] = app.ply_act_mov_pos[num2 + 1]);
					if (num < 2) {
						app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
						app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
					}
					// For flags 11 and 12, chr_eve_fal_siz grows by one each call and both
					// characters sink by its new value, so the sink speeds up. The fall line is
					// set 2 below the feet at the target.
					if (app.ply_act_flg != 13) {
						app.chr_eve_num = num;
						app.draw_fall_line = (int)app.gchr_y[num] + (int)app.gchr_atr_size_y[num] + 2;
						app.chr_eve_fal_siz++;
						app.gchr_y[num] = (app.gchr_object_y[num] += app.chr_eve_fal_siz);
						if (num16 != -1) {
							app.chr_eve_num_sub = num16;
							app.gchr_y[num16] = (app.gchr_object_y[num16] += app.chr_eve_fal_siz);
						}
						if (num < 2) {
							app.draw_fall_line_fall[num] = app.draw_fall_line;
						}
					}
					// The sink ends once chr_eve_fal_siz reaches 10. With flag 13 no fall line is
					// set here, so the move ends on the first qualifying call whenever
					// draw_fall_line is 0.
					if (app.draw_fall_line == 0 || (int)app.chr_eve_fal_siz >= 10) {
						if (num16 != -1 && app.gchr_move_type[num16] == 18) {
							bomb_mag_reset(app, num16);
							num16 = (app.old_ply_act_num = -1);
						}
						this.ply_act_end(app, num);
						if (num == (int)app.plyIdx) {
							app.separate_flg = 1;
						}
						// With bits 2 and 128 set, both characters' spawn positions come from the
						// 1426 and 1428 slots and the map from the 1424 slot. scr_hensu[6] is then
						// set to 6 for a warp.
						if (num < 2 && (app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0) {
							app.worpPosX = (int)app.scr_hensu[1426 + (int)app.plyIdx];
							app.worpPosY = (int)app.scr_hensu[1428 + (int)app.plyIdx];
							app.scr_hensu[1408 + (int)app.plyIdx] = (app.gchr_make_x[(int)app.plyIdx] = (short)app.worpPosX);
							app.scr_hensu[1410 + (int)app.plyIdx] = (app.gchr_make_y[(int)app.plyIdx] = (short)app.worpPosY);
							app.scr_hensu[1408 + (int)app.ply_sub_num] = (app.gchr_make_x[(int)app.ply_sub_num] = app.scr_hensu[1426 + (int)app.ply_sub_num]);
							app.scr_hensu[1410 + (int)app.ply_sub_num] = (app.gchr_make_y[(int)app.ply_sub_num] = app.scr_hensu[1428 + (int)app.ply_sub_num]);
							this.worp_pos_para_set(app, app.plyIdx);
							app.worpPosX = (int)app.scr_hensu[1426 + (int)app.plyIdx];
							app.worpPosY = (int)app.scr_hensu[1428 + (int)app.plyIdx];
							app.worpMuki = (sbyte)app.gchr_muki[(int)app.plyIdx];
							app.worpMap = (int)app.scr_hensu[1424 + (int)app.plyIdx];
							app.scr_hensu[6] = 6;
							app.local_map_jmp = -1;
						}
						else {
							if (num == (int)app.plyIdx) {
								app.mapEV_clr_cansel = 2;
							}
							this.worp_pos_para_set(app, num);
						}
					}
				}
			}
			else {
				// Until an ending condition holds, the character moves by speed/32 on each axis.
				app.gchr_x[num] = (app.gchr_object_x[num] += (short)((int)app.gchr_spd_x[num] / 32));
				app.gchr_y[num] = (app.gchr_object_y[num] += (short)((int)app.gchr_spd_y[num] / 32));
				if (num < 2) {
					app.ply_fmov_x[num] = (int)app.gchr_x[num] * 65536;
					app.ply_fmov_y[num] = (int)app.gchr_y[num] * 65536;
				}
			}
			app.inhala_dis = num15;
		}
		// When bit 4 or 8 is set, the ply_act_num character rides on num: same x, and y equal to
		// num's y minus num's height plus 8. For example, y 100 with height 24 gives 84.
		if (num != (int)app.ply_act_num && (app.scr_hensu[1394] & 12) != 0) {
			app.gchr_x[(int)app.ply_act_num] = (app.gchr_object_x[(int)app.ply_act_num] = app.gchr_x[num]);
			app.gchr_y[(int)app.ply_act_num] = (app.gchr_object_y[(int)app.ply_act_num] = (short)((int)app.gchr_y[num] - (int)app.gchr_atr_size_y[num] + 8));
			if ((int)app.ply_act_num < 2) {
				app.ply_fmov_x[(int)app.ply_act_num] = (int)app.gchr_x[(int)app.ply_act_num] * 65536;
				app.ply_fmov_y[(int)app.ply_act_num] = (int)app.gchr_y[(int)app.ply_act_num] * 65536;
			}
		}
		// Landing checks run here. squ_hit_chk looks for an overlapping character at the landing
		// spot. A hit is ignored if it is worp_chr_idx, either of the first two characters, or has
		// move type 5.
		if (retCode == 99) {
			retCode = 0;
			int num23 = 0;
			int num24 = this.squ_hit_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], 2);
			if (num24 == (int)app.worp_chr_idx) {
				num24 = -1;
			}
			if (num24 < 2 || (num24 != -1 && app.gchr_move_type[num24] == 5)) {
				num24 = -1;
			}
			// A hit on open floor fires a script event with scr_hensu[11] = num, and scr_hensu[13]
			// = 4 for type-1 characters. It returns 2 if the event starts and clears slot 11 if it
			// does not.
			if (num24 != -1 && ((int)app.squ_hit_cnt > 1 || (int)app.gchr_muki[num24] != 127 || this.chr_succes_chk(app, num, num24, 0) != 0)) {
				if (this.map_floor_chk(app, num, (int)app.gchr_object_x[num], (int)app.gchr_object_y[num], (int)app.gchr_muki[num], 2) == 0) {
					if (app.gchr_char_type[num] == 1) {
						app.scr_hensu[13] = 4;
					}
					app.scr_hensu[11] = (short)num;
					if (this.Scr_event_go_chk(app, (short)num24)) {
						retCode = 2;
					}
					else {
						app.scr_hensu[11] = 0;
					}
				}
			}
			else {
				// Here num24 is -1 when there is no hit, so the sub character's facing is used.
				// Otherwise plyIdx's facing is used.
				int num25 = (num24 <= 1) ? ((int)app.ply_sub_num) : ((int)app.plyIdx);
				app.gchr_move_muki[num] = app.gchr_muki[num25];
				app.lif_thw_flg = 1;
				int num26 = this.talk_chk(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num], (sbyte)app.gchr_muki[num25], 3);
				app.lif_thw_flg = 0;
				// A talk_chk result from 0 to atrWlk[3] restarts the move as flag 11, unless the
				// character is type 1 or move type 18. num23 then stops the lift save below.
				if (num26 >= 0 && num26 <= (int)app.atrWlk[3] && app.gchr_char_type[num] != 1 && app.gchr_move_type[num] != 18) {
					this.ply_act_init(app, num, 11);
					if (num == 1) {
						this.ply_efe_draw_clr(app);
						app.map_name_pha = 0;
					}
					num23 = 1;
				}
			}
			// Characters of any type but 0 are saved with mode 1 after landing, except after the
			// flag 9 drop or a restarted move.
			if (num3 != 9 && app.gchr_char_type[num] != 0 && num23 == 0) {
				this.chr_lift_save(app, app.scr_hensu[299], app.scr_hensu[300], num, 1);
			}
		}
		return retCode;
	}
	/// <summary>
	/// Ends the active move. For plyIdx, bits 16 and 32 are cleared (-49 is ~48), and joy_wait is
	/// set to 3 first if bit 16 was set.
	/// </summary>
	private void ply_act_end(GameLib app, int num) {
		this.shared_data.syswindow_key_on_wait += 2;
		if (num == (int)app.plyIdx) {
			if ((app.scr_hensu[1394] & 16) != 0) {
				app.joy_wait = 3L;
			}
			app.scr_hensu[1394] &= -49;
		}
		else {
			// -1037 is ~1036 and clears bits 4, 8 and 1024. Character 1 also calls ply_buf_chg at
			// plyIdx's position, and indices above 2 clear bit 32. ply_act_num is then set to -1.
			app.scr_hensu[1394] &= -1037;
			if (num == 1) {
				this.ply_buf_chg(app, app.gchr_object_x[(int)app.plyIdx], app.gchr_object_y[(int)app.plyIdx], 0);
			}
			if (num > 2) {
				app.scr_hensu[1394] &= -33;
			}
			app.ply_act_num = -1;
		}
		// Speeds are zeroed, flag bit 64 is cleared (-65), and ply_act_flg becomes -1, so
		// ply_act_go stops moving the character.
		app.gchr_spd_x[num] = (app.gchr_spd_y[num] = 0);
		this.chr_height_set(app, num);
		app.gchr_flg[num] &= -65;
		app.ply_act_flg = -1;
		app.worpWalkOld = (app.worpWalk = 0);
	}
	/// <summary>
	/// Runs only when scr_hensu[305] is 0. When continue_flg is 0 and the two stored maps in 1424
	/// and 1425 differ, it sets gamPha 12 and continue_flg 2, then returns without swapping.
	/// </summary>
	private void ply_main_chg(GameLib app) {
		int scr_hensu = app.scr_hensu[269 + (int)app.plyIdx];
		if (app.scr_hensu[305] == 0) {
			if (app.continue_flg == 0 && app.scr_hensu[1424] != app.scr_hensu[1425]) {
				app.gamPha = 12;
				app.continue_flg = 2;
				return;
			}
			// The map is packed as ((299 & 63) << 2) | 300. For example, 5 and 2 give 22.
			app.scr_hensu[1424 + (int)app.plyIdx] = (short)((((int)app.scr_hensu[299] & 63) << 2) | (int)app.scr_hensu[300]);
			if (scr_hensu >= 0 && scr_hensu < 2) {
				app.scr_hensu[1412 + scr_hensu] = app.gchr_hp[(int)app.plyIdx];
			}
			app.scr_hensu[1408 + (int)app.plyIdx] = app.gchr_object_x[(int)app.plyIdx];
			app.scr_hensu[1410 + (int)app.plyIdx] = app.gchr_object_y[(int)app.plyIdx];
			if (app.scr_hensu[1424] != app.scr_hensu[1425]) {
				app.scr_hensu[6] = 6;
				app.worpMap = (int)app.scr_hensu[1424 + (int)app.ply_sub_num];
				app.continue_flg = 2;
				app.ply_chg_flg = 1;
				app.ply_sub_mov_flg = 0;
			}
			// With bit 2 clear, characters 0 and 1 swap their current, object and old positions
			// and their facings. Otherwise plyIdx is turned to face 3.
			if ((app.scr_hensu[1394] & 2) == 0) {
				int num = (int)app.gchr_object_x[0];
				int num2 = (int)app.gchr_object_y[0];
				app.gchr_x[0] = (app.gchr_object_x[0] = (app.gchr_old_x[0] = app.gchr_object_x[1]));
				app.gchr_y[0] = (app.gchr_object_y[0] = (app.gchr_old_y[0] = app.gchr_object_y[1]));
				app.gchr_x[1] = (app.gchr_object_x[1] = (app.gchr_old_x[1] = (short)num));
				app.gchr_y[1] = (app.gchr_object_y[1] = (app.gchr_old_y[1] = (short)num2));
				int num3 = (int)app.gchr_muki[(int)app.plyIdx];
				app.gchr_muki[(int)app.plyIdx] = (app.gchr_move_muki[(int)app.plyIdx] = app.gchr_muki[(int)app.ply_sub_num]);
				app.gchr_muki[(int)app.ply_sub_num] = (app.gchr_move_muki[(int)app.ply_sub_num] = (sbyte)num3);
				this.chr_height_set(app, (int)app.ply_sub_num);
				app.ply_fmov_x[0] = (int)app.gchr_x[0] * 65536;
				app.ply_fmov_y[0] = (int)app.gchr_y[0] * 65536;
				app.ply_fmov_muki[0] = (sbyte)app.gchr_muki[0];
			}
			else {
				app.gchr_muki[(int)app.plyIdx] = 3;
			}
			app.gchr_spd[(int)app.ply_sub_num] = 15;
			// Slot 1395 toggles between 0 and 1. The new sub is its old value and the new plyIdx
			// its new value. For example, 0 makes the sub 0 and plyIdx 1.
			app.ply_sub_num = (sbyte)((int)app.scr_hensu[1395]);
			app.scr_hensu[1395] = (short)((int)(app.scr_hensu[1395] + 1) & 1);
			if (app.scr_hensu[290] == 0) {
				app.scr_hensu[291] = app.scr_hensu[1395];
			}
			else {
				// The two-entry list at 291 and 292 gains the new leader. If neither entry holds
				// it, it is written over the entry holding the new sub, or over entry 0.
				int num6 = -1;
				int i;
				for (i = 0; i < 2; i++) {
					if ((int)app.scr_hensu[291 + i] == (int)app.ply_sub_num) {
						num6 = i;
					}
					else if (app.scr_hensu[291 + i] == app.scr_hensu[1395]) {
						break;
					}
				}
				if (i == 2) {
					if (num6 == -1) {
						num6 = 0;
					}
					app.scr_hensu[291 + num6] = app.scr_hensu[1395];
				}
			}
			this.gctrl_char_view_change(app, (int)app.scr_hensu[1395]);
			app.cptDrw |= 2;
			app.plyIdx = (sbyte)app.scr_hensu[1395];
			app.mag_atk_cnt = 0;
			app.not_mag_cnt = 0;
			app.ply_hit_mst = 0;
			app.ply_jmp_cnt = 0;
			// Slot 1408/1410 holds character 0's saved position and slot 1409/1411 character 1's.
			// next_sroll_init is set to 3 if either lies outside the scroll area.
			if (this.scroll_area_chk(app, app.scr_hensu[1408], app.scr_hensu[1410]) == 0 || this.scroll_area_chk(app, app.scr_hensu[1409], app.scr_hensu[1411]) == 0) {
				app.next_sroll_init = 3;
			}
		}
	}
	/// <summary>
	/// Returns 1 when the point lies inside the scroll area, with min inclusive and max exclusive,
	/// else 0.
	/// </summary>
	private int scroll_area_chk(GameLib app, int x, int y) {
		if (x >= app.scr_min_x && x < app.scr_max_x && y >= app.scr_min_y && y < app.scr_max_y) {
			return 1;
		}
		return 0;
	}
	private void ply_trace(GameLib app) {
	}
	private void ply_npc_init(GameLib app) {
		app.ply_npc_num = 0;
		app.ply_npc_img = 0;
		app.ply_npc_muki = 3;
	}
	/// <summary>
	/// Returns ply_npc_num only when scr_hensu[1399] is positive and equals ply_npc_img, and
	/// ply_npc_num is positive; otherwise 0.
	/// </summary>
	private int ply_npc_get(GameLib app) {
		int result = 0;
		if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[1399] == (int)app.ply_npc_img) {
			result = (int)app.ply_npc_num;
		}
		return result;
	}
	/// <summary>
	/// Tests the same condition as ply_npc_get and returns 1 or 0.
	/// </summary>
	private int HasPlayerNpc(GameLib app) {
		int result = 0;
		if (app.scr_hensu[1399] > 0 && app.ply_npc_num > 0 && (int)app.scr_hensu[1399] == (int)app.ply_npc_img) {
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Returns 1 when ply_npc_get finds a value and either bit 2 is clear or plyIdx is 0.
	/// </summary>
	private int ply_npc_act_chk(GameLib app) {
		int result = 0;
		if (this.ply_npc_get(app) > 0 && ((app.scr_hensu[1394] & 2) == 0 || app.plyIdx == 0)) {
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Measures between the centres of both object boxes. For example, x 100 with width 16 gives a
	/// centre of 108. mod 0 uses sub_dis_get and any other mod sub_dis_get_light.
	/// </summary>
	private int chr_dis_get(GameLib app, int num1, int num2, int mod) {
		int num3 = (int)app.gchr_object_x[num1] + (int)app.gchr_atr_size_x[num1] / 2;
		int num4 = (int)app.gchr_object_y[num1] + (int)app.gchr_atr_size_y[num1] / 2;
		int num5;
		if (mod == 0) {
			num5 = this.sub_dis_get(app, num3, num4, (int)app.gchr_object_x[num2] + (int)app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + (int)app.gchr_atr_size_y[num2] / 2);
		}
		else {
			num5 = this.sub_dis_get_light(app, num3, num4, (int)app.gchr_object_x[num2] + (int)app.gchr_atr_size_x[num2] / 2, (int)app.gchr_object_y[num2] + (int)app.gchr_atr_size_y[num2] / 2);
		}
		return num5;
	}
	/// <summary>
	/// Widens num's inclusive box by siz toward vec: 0 larger x, 1 smaller y, 2 smaller x, 3 larger
	/// y, 4 to 7 the diagonals, and any other value all sides.
	/// </summary>
	private int chr_wid_range_chk(GameLib app, int num, int trg, int vec, int siz) {
		int num2 = (int)app.gchr_x[num];
		int num3 = (int)app.gchr_y[num];
		int num4 = (int)app.gchr_x[num] + ((int)app.gchr_atr_size_x[num] - 1);
		int num5 = (int)app.gchr_y[num] + ((int)app.gchr_atr_size_y[num] - 1);
		if (vec == 0) {
			num4 += siz;
		}
		else if (vec == 1) {
			num3 -= siz;
		}
		else if (vec == 2) {
			num2 -= siz;
		}
		else if (vec == 3) {
			num5 += siz;
		}
		else if (vec == 4) {
			num4 += siz;
			num3 -= siz;
		}
		else if (vec == 5) {
			num2 -= siz;
			num3 -= siz;
		}
		else if (vec == 6) {
			num2 -= siz;
			num5 += siz;
		}
		else if (vec == 7) {
			num4 += siz;
			num5 += siz;
		}
		else {
			num2 -= siz;
			num3 -= siz;
			num4 += siz;
			num5 += siz;
		}
		int num6 = (int)app.gchr_x[trg];
		int num7 = (int)app.gchr_y[trg];
		int num8 = (int)app.gchr_x[trg] + ((int)app.gchr_atr_size_x[trg] - 1);
		int num9 = (int)app.gchr_y[trg] + ((int)app.gchr_atr_size_y[trg] - 1);
		int result;
		// Comparisons are strict, so boxes that only share an edge column do not overlap. For
		// example, 0..15 against 15..30 gives 0, but vec 0 with siz 8 extends the box to 23 and
		// overlaps.
		if (num2 < num8 && num4 > num6 && num3 < num9 && num5 > num7) {
			result = 1;
		}
		else {
			result = 0;
		}
		return result;
	}
}
