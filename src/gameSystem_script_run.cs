/*
 * Runs the story script for one frame. With a message open, scr_go_sub feeds the message bytes
 * from scr_data into the per-line buffers scr_msg and a_msg, and records in scr_msg_wait why
 * feeding stopped. In mode 0 it then acts on that wait state: paging, choice input, effects, or
 * closing the message. With no message open, it decodes opcodes at scr_idx and runs them until one
 * sets scr_msg_idx or halts. The two halves hand over through scr_msg_idx: opcodes set it to start
 * a message, and end markers set it back to -1 so that a later call returns to opcodes.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Runs one frame of the story script. While a message is open or waiting, it advances the
	/// text, choices and waits and returns 1. Otherwise it runs script opcodes until one opens a
	/// message or stops, and returns 0. With mode 1 the message is read in one call up to its next
	/// wait, whatever the text speed is.
	/// </summary>
	private int scr_go_sub(gameSystem.GameLib app, int mode)
	{
		int code;
		int nextCode;
		int addLen;
		int lineCount;
		// These three flags describe the line being read and are reset on each pass of the outer
		// loop. jumpOnly stays 1 while every inline command starts with byte 106. lineEmpty stays
		// 1 until a printable character is appended. hasCommand turns 1 at the first inline
		// command. At a line end they choose wait 4 or 6 instead of a key wait.
		int jumpOnly;
		int lineEmpty;
		int hasCommand;
		int msgProcessed = 0;
		int topMsgState;
		// Set by a 92 command whose next byte lies in KEY_DIR_SHARP..57. The next zero byte then
		// empties the current line instead of moving to a new one, and the flag resets after that
		// break.
		int overwriteLine = 0;
		int result = 0;
		// Shared scratch builder: each use sets Length back to 0, so it is empty before every
		// concatenation.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
		{
			// While a map name phase runs and scr_flg[74] is clear, the message is frozen and only
			// the effect is stepped. If bit 128 of efe_draw_flg is set, the flag is cleared
			// instead of the effect being drawn again.
			if (app.map_name_pha != 0 && app.scr_flg[74] == 0)
			{
				if (app.efe_draw_flg != 0)
				{
					if ((app.efe_draw_flg & 128) == 0)
					{
						this.disp_efe_ctrl(app);
					}
					else
					{
						app.efe_draw_flg = 0;
					}
				}
				return 1;
			}
			int repeat;
			// The outer loop repeats only when a line held nothing but 106-commands (wait 6).
			// Those lines are handled at once without drawing a frame.
			do
			{
				jumpOnly = 1;
				lineEmpty = 1;
				hasCommand = 0;
				msgProcessed = 0;
				topMsgState = 0;
				do
				{
					if (app.scr_msg_idx != -1)
					{
						code = app.scr_data[app.scr_msg_idx] & 255;
						// A 255 followed by a byte of 252 or more ends the message. The position
						// is kept in scr_msg_idx_mem, and the key wait is skipped when
						// old_scr_msg_wait shows the wait-4 path has just closed a message.
						if (code == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
						{
							if (app.old_scr_msg_wait == 0)
							{
								app.scr_msg_wait = 1;
							}
							app.scr_msg_idx_mem = app.scr_msg_idx;
							app.scr_msg_idx = -1;
						}
						if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
						{
							msgProcessed = 1;
							// scr_msg_wait_cnt is the pause set by command 87. It drops by one per
							// byte, and while it is nonzero the inner loop stops after each byte
							// unless mode is 1.
							if (app.scr_msg_wait_cnt != 0)
							{
								app.scr_msg_wait_cnt -= 1;
							}
							// A zero byte is a line break. The line index advances while it is
							// below 3; a break that arrives with the index already at 3 sets wait
							// 1, so a new page waits for input.
							if (code == 0)
							{
								if (app.old_scr_msg_wait == 0)
								{
									if (app.scr_msg_line < 3)
									{
										if (overwriteLine == 0)
										{
											app.scr_msg_line += 1;
										}
										else
										{
											app.scr_msg[app.scr_msg_line] = string.Empty;
											app.a_msg[app.scr_msg_line].Length = 0;
											if (app.scr_msg_line == 0)
											{
												lineEmpty = 1;
												hasCommand = 0;
												msgProcessed = 0;
												jumpOnly = 1;
											}
										}
									}
									else
									{
										app.scr_msg_wait = 1;
									}
								}
								app.scr_msg_idx++;
								overwriteLine = 0;
							}
							else
							{
								string text = string.Empty;
								addLen = 0;
								// startIdx keeps the first byte of this item so the top-message
								// logic can rewind and read it again.
								int startIdx = app.scr_msg_idx;
								app.scr_msg_idx++;
								nextCode = app.scr_data[app.scr_msg_idx] & 255;
								// Lead bytes 0x80-0x9F and 0xE0-0xFF are the Shift-JIS double-byte
								// range, so two bytes become one character and scr_msg_idx skips
								// the second.
								if (code >= 128 && (code < 160 || code >= 224))
								{
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
									app.scr_msg_idx++;
									lineEmpty = 0;
									app.msg_null_flg = 0;
									addLen = 1;
									app.a_msg[app.scr_msg_line].Append(text);
								}
								else if (code == 92)
								{
									// Byte 92 introduces a command chosen by the next byte; most
									// branches move scr_msg_idx past the bytes they use. Byte 71
									// hands off to msg_game_set and parks the message in wait 5,
									// which is resolved at the wait-5 branch below.
									if (nextCode == 71)
									{
										this.msg_game_set(app);
										app.scr_msg_wait = 5;
									}
									else if (nextCode == 80)
									{
										// Each choice marker adds "%@" to the line text and counts
										// in sel_cnt. It also widens rnd_line_sta..rnd_line_end to
										// cover its line, which is the range that command 82
										// shuffles.
										text = "%@";
										app.scr_msg_idx++;
										app.sel_cnt++;
										if (app.rnd_line_sta > app.scr_msg_line)
										{
											app.rnd_line_sta = app.scr_msg_line;
										}
										if (app.rnd_line_end < app.scr_msg_line)
										{
											app.rnd_line_end = app.scr_msg_line;
										}
									}
									else if (nextCode == 85)
									{
										// Opens a choice (wait 2). An optional following byte in
										// KEY_DIR_SHARP..57 sets a depth offset, and the +1 keeps
										// uin_sindo at 1 or more. The jump number at commit uses
										// (uin_sindo - 1) * 10.
										int depthCode = app.scr_data[app.scr_msg_idx + 1] & 255;
										app.uin_sindo = 0;
										if (depthCode >= KEY_DIR_SHARP && depthCode <= 57)
										{
											app.uin_sindo = (short)(depthCode - KEY_DIR_SHARP);
											app.scr_msg_idx++;
										}
										app.uin_sindo += 1;
										app.scr_msg_wait = 2;
										app.scr_msg_idx++;
										app.not_flip_cnt = 1;
										if (app.shop_sel_wait != 0)
										{
											app.not_flip_cnt = app.shop_sel_wait;
										}
									}
									else if (nextCode == 67)
									{
										// Reads one digit as the option to pick on cancel; it is
										// used at the cancel key handling below when it is not -1.
										app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (nextCode == 82)
									{
										lineCount = app.rnd_line_end - app.rnd_line_sta + 1;
										for (int i = 0; i < lineCount; i++)
										{
											app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
										}
										if (lineCount == 2)
										{
											app.rnd_idx = this.NextRandom(app) & 1;
										}
										else
										{
											app.rnd_idx = this.NextRandom(app) & 7;
										}
										for (int i = 0; i < lineCount; i++)
										{
											app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][i]];
										}
										app.scr_msg_idx++;
									}
									else if (nextCode == 84)
									{
										app.kaiwa_sel_flg = 1;
										app.kaiwa_time = 0;
										// Three digits set the auto-select timer step, divided by
										// 10 and capped at KEY_DIR_18; for example, "090" gives 9.
										// The choice then commits by itself once kaiwa_time
										// reaches 270.
										app.kaiwa_time_add = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
										app.kaiwa_time_add /= 10;
										if (app.kaiwa_time_add > KEY_DIR_18)
										{
											app.kaiwa_time_add = KEY_DIR_18;
										}
										app.scr_msg_idx += 4;
									}
									else if (nextCode == 83)
									{
										// Presets the highlighted option from one digit and clears
										// element 2 of that option's uin_posi entry.
										app.sel_idx = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
										app.uin_posi[(int)app.sel_idx][2] = 0;
									}
									else if (nextCode == 75 || nextCode == 78)
									{
										// Line or page end. Byte 78 also arms mov_next_chk, which
										// wait 3 turns into mov_next_flg. Without a top message it
										// waits for a key (1). A line with commands but no text
										// skips the key (4), or continues at once (6) if every
										// command was a 106-command.
										if (nextCode == 78)
										{
											app.mov_next_chk = true;
										}
										app.scr_msg_idx++;
										if (app.top_msg_flg == 0)
										{
											app.scr_msg_wait = 1;
											if (lineEmpty != 0 && hasCommand != 0)
											{
												app.scr_msg_wait = 4;
												if (jumpOnly == 1)
												{
													app.scr_msg_wait = 6;
												}
											}
										}
										else
										{
											// Closing a top message: command codes and strings are
											// stripped from the current line, which is then joined
											// onto the previous one. top_msg_flg 2 stops later
											// characters from being appended.
											System.Text.StringBuilder strippedBuilder = new System.Text.StringBuilder();
											this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
											this.del_msg_str(app, strippedBuilder, app.scr_msg[app.scr_msg_line]);
											app.scr_msg[app.scr_msg_line] = strippedBuilder.ToString();
											if (app.scr_msg_line > 0)
											{
												app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
												app.scr_msg[app.scr_msg_line] = string.Empty;
												app.scr_msg_line = 0;
											}
											app.top_msg_flg = 2;
											topMsgState = 0;
										}
									}
									else if (nextCode == 87)
									{
										// Pauses the text for KEY_DIR_18 bytes' worth of
										// countdown, then waits for input.
										app.scr_msg_wait_cnt = KEY_DIR_18;
										app.scr_msg_wait = 1;
										app.scr_msg_idx++;
									}
									else if (nextCode == 77)
									{
										app.uin_cnt_max = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
										app.scr_msg_idx += 2;
									}
									else if (nextCode == 69)
									{
										// Explicit end-of-message command. Like the 255 marker,
										// but a line with only commands closes without a key (wait
										// 4).
										app.scr_msg_idx_mem = app.scr_msg_idx;
										app.scr_msg_idx = -1;
										if (app.old_scr_msg_wait == 0)
										{
											app.scr_msg_wait = 1;
										}
										if (lineEmpty != 0 && hasCommand != 0)
										{
											app.scr_msg_wait = 4;
										}
									}
									else if (nextCode >= KEY_DIR_SHARP && nextCode <= 57)
									{
										overwriteLine = 1;
									}
								}
								else
								{
									// Single-byte characters and inline commands. KEY_DIR_25 opens
									// a command that runs to the next KEY_DIR_25, a zero or a 255.
									// Its bytes build text, and addLen stays 0, so command text
									// lengthens scr_msg but not the typing count.
									text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
									if (code == KEY_DIR_25)
									{
										int endFound = 0;
										int isName = 0;
										nextCode = app.scr_data[app.scr_msg_idx] & 255;
										hasCommand = 1;
										if (nextCode != 106)
										{
											jumpOnly = 0;
										}
										// Next byte 110 marks a name substitution. Next byte 84
										// starts a top message, with topMsgState 1 so this pass
										// does not rewind.
										if (nextCode == 110)
										{
											isName = 1;
										}
										else if (nextCode == 84)
										{
											app.top_msg_flg = 1;
											topMsgState = 1;
										}
										// The closing KEY_DIR_25 is consumed but not added to
										// text. A zero or 255 ends the command without being
										// consumed, so the main loop still sees it.
										do
										{
											nextCode = app.scr_data[app.scr_msg_idx] & 255;
											if (nextCode != 0 && nextCode != 255)
											{
												if (nextCode != KEY_DIR_25)
												{
													stringBuilder.Append(text);
													stringBuilder.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
													text = stringBuilder.ToString();
													stringBuilder.Length = 0;
												}
												else
												{
													endFound = 1;
												}
												app.scr_msg_idx++;
											}
											else
											{
												endFound = 1;
											}
										}
										while (endFound == 0);
										// Character 2 of the command is the name slot, and
										// character 3 is the length, with "A" meaning 10. Example:
										// slot 1 and length 4 give the first 4 characters of
										// ply_name_tbl[1], cut to the name's length. Slots 8 and
										// above show a number chosen by the first set flag among
										// 191, 192, 201 and 202. Failing those, they show a group
										// name indexed by scr_hensu[KEY_DIR_6]*12 +
										// scr_hensu[KEY_DIR_7]*4 + scr_hensu[KEY_DIR_16].
										if (isName != 0)
										{
											int nameIdx = int.Parse(text.Substring(2, 1));
											string lenText = text.Substring(3, 1);
											int nameLen;
											if (lenText == "A")
											{
												nameLen = 10;
											}
											else
											{
												nameLen = int.Parse(lenText);
											}
											if (nameIdx < 8)
											{
												if (nameLen > app.ply_name_tbl[nameIdx].Length)
												{
													nameLen = app.ply_name_tbl[nameIdx].Length;
												}
												text = app.ply_name_tbl[nameIdx].Substring(0, nameLen);
											}
											else if (app.scr_flg[191] != 0)
											{
												text = string.Empty + this.slong_get(app, app.scr_hensu, 1070);
											}
											else if (app.scr_flg[192] != 0)
											{
												text = string.Empty + app.btl_total_dam;
											}
											else if (app.scr_flg[201] != 0)
											{
												text = string.Empty + (app.scr_hensu[1069] + 1);
											}
											else if (app.scr_flg[202] != 0)
											{
												text = string.Empty + (app.btl_toppa_klv + 1);
											}
											else if (gameSystem.japan)
											{
												text = this.tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_6] * 4 * 3 + app.scr_hensu[KEY_DIR_7] * 4 + app.scr_hensu[KEY_DIR_16]];
											}
											else
											{
												text = this.e_tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_6] * 4 * 3 + app.scr_hensu[KEY_DIR_7] * 4 + app.scr_hensu[KEY_DIR_16]];
											}
											addLen = text.Length;
											app.a_msg[app.scr_msg_line].Append(text);
										}
									}
									else
									{
										lineEmpty = 0;
										app.msg_null_flg = 0;
										addLen = 1;
										app.a_msg[app.scr_msg_line].Append(text);
									}
									// A top message left from an earlier call is still open when
									// new content arrives. The message is closed through wait 4,
									// and scr_msg_idx is rewound to startIdx, so this item is read
									// again as the start of the next message.
									if (app.top_msg_flg != 0 && topMsgState == 0)
									{
										app.top_msg_flg = 0;
										app.scr_msg_wait = 4;
										topMsgState = 2;
										app.scr_msg_idx = startIdx;
									}
								}
								app.old_scr_msg_wait = 0;
								if (app.top_msg_flg != 2 && topMsgState != 2 && app.scr_msg_line < 3)
								{
									stringBuilder.Append(app.scr_msg[app.scr_msg_line]);
									stringBuilder.Append(text);
									app.scr_msg[app.scr_msg_line] = stringBuilder.ToString();
									stringBuilder.Length = 0;
									app.scr_msg_cnt[app.scr_msg_line] += addLen;
									app.scr_msg_cnt_max += addLen * 10;
								}
							}
						}
					}
				}
				while (app.scr_msg_idx != -1 && app.scr_msg_wait == 0 && (mode == 1 || (app.scr_msg_spd == 0 && app.scr_msg_wait_cnt == 0)));
				repeat = 0;
				if (app.scr_msg_wait == 6)
				{
					// Wait 6 applies the message's codes and moves to the next message in the same
					// call.
					this.scr_msg_code_set(app);
					this.next_msg_set(app, 0);
					repeat = 1;
				}
			}
			while (repeat != 0);
			// Soft key labels are cleared each frame, except in wait 5, where msg_game_set's
			// screen keeps them.
			if (app.scr_msg_wait != 5)
			{
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
			}
			app.cptDrw |= app.msgFlg;
			// While effect types 1-3 run, or effect requests exceed tefe_lock_cnt, bits 8 and 512
			// are removed from cptDrw (-521 is ~520). This does not happen while mov_next_flg is
			// set.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (this.shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX))
			{
				if (!app.mov_next_flg)
				{
					app.cptDrw &= -521;
				}
			}
			// Mode 0 handles input, waits and timing; mode 1 only fills text.
			if (mode == 0)
			{
				app.map_rewrite_flg = 1;
				if (app.scr_flg[180] == 0)
				{
					// In scr_hensu[3] modes 4 and KEY_DIR_10, soft key 1 skips the scene. Skipping
					// sets scr_flg[84] to 2, which also turns off the rireki key below, and ends
					// the message.
					if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10)
					{
						if (app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[84] == 0)
						{
							app.sftKeyChg = KEY_DIR_5;
							if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
							{
								this.snd_req_sub(app, KEY_DIR_10, 1);
								app.scr_flg[84] = 2;
								app.old_scr_msg_wait = 0;
								app.scr_msg_wait = 1;
								app.scr_msg_idx = -1;
								app.move_chr_cnt = 0;
								app.move_act_flg = 0;
								this.next_msg_set(app, 1);
								// Each top_msg_tbl entry's element 6 is clamped to 2. Entries with
								// element 5 above 0 are retired by setting element 0 to 9999 and
								// clearing their text.
								for (int i = 0; i < KEY_DIR_18; i++)
								{
									if (app.top_msg_tbl[i][6] > 2)
									{
										app.top_msg_tbl[i][6] = 2;
									}
									if (app.top_msg_tbl[i][5] > 0)
									{
										app.top_msg_tbl[i][0] = 9999;
										app.top_msg[i] = string.Empty;
									}
								}
								return 1;
							}
						}
					}
				}
				if (app.scr_flg[177] == 0 && app.scr_flg[84] != 2)
				{
					// rireki_init opens on joyTrg bit 512 only outside the listed scr_hensu[277]
					// modes, shop messages and the states shown. If a choice is open, its count is
					// saved to uin_cnt_copy and zeroed.
					if (app.rireki_disp_flg == 0 && app.scr_hensu[277] != 5 && app.scr_hensu[277] != 3 && app.scr_hensu[301] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 && app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 && app.scr_hensu[277] != 10 && (app.scr_hensu[276] == 0 || (app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2)))
					{
						app.sftKeyChg2 = KEY_DIR_24;
						if ((app.joyTrg & 512L) != 0L)
						{
							this.snd_req_sub(app, KEY_DIR_10, 1);
							this.rireki_init(app);
							if (app.scr_msg_wait == 2)
							{
								if (app.uin_cnt > 0)
								{
									app.uin_cnt_copy = app.uin_cnt;
								}
								app.uin_cnt = 0;
							}
							return 1;
						}
					}
				}
				// Choice frame. uin_cnt is zeroed at the end of every such frame after being
				// copied, so input is handled only in frames where it is nonzero again.
				if (app.scr_msg_wait == 2)
				{
					if (app.uin_cnt > 0)
					{
						bool cancelled = false;
						int touchSel = 0;
						if (app.scr_msg_sel_wait == 0)
						{
							if ((app.mnuFlg & KEY_DIR_4) != 0)
							{
								long keyMask = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 3;
								if ((app.joyTrg & keyMask) != 0L)
								{
									// Cancel picks can_idx when set. Otherwise it picks the middle
									// choice for 4 or more markers (sel_cnt 6 gives sel_idx 2), or
									// choice 0.
									if (app.can_idx == -1)
									{
										if (app.sel_cnt >= 4)
										{
											app.sel_idx = (short)(app.sel_cnt / 2 - 1);
										}
										else
										{
											app.sel_idx = 0;
										}
									}
									else
									{
										app.sel_idx = (short)app.can_idx;
									}
									cancelled = true;
								}
							}
							else if (app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13 || app.scr_hensu[3] == KEY_DIR_19 || app.scr_hensu[3] == KEY_DIR_20 || app.scr_hensu[3] == KEY_DIR_24)
							{
								long keyMask = SYS_KEY_BUTTON_ON;
								app.sftKeyChg = 4;
								if ((app.joyTrg & keyMask) != 0L)
								{
									if (app.scr_hensu[3] == KEY_DIR_18)
									{
										app.sel_idx = 9;
									}
									else
									{
										app.sel_idx = 2;
									}
									cancelled = true;
								}
							}
							else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
							{
								app.sftKeyChg = 3;
								if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
								{
									app.sel_idx = 9;
									cancelled = true;
								}
							}
							// Shortcut keys in joyTrg bits 12-14 (28672) pick an option only while
							// none of joyCnt bits 0, 3, 6, 7 and 10 (1225) are held. Pressing the
							// highlighted option's key confirms it. In touch_mode 0 or the listed
							// modes, another key only moves the cursor with a sound; otherwise it
							// moves and confirms.
							if ((app.joyCnt & 1225L) == 0L && !cancelled && (app.joyTrg & 28672L) != 0L)
							{
								int keyIdx = this.get_sc_key_idx(app.joyTrg & 28672L);
								if (app.sel_idx == keyIdx)
								{
									touchSel = 1;
								}
								else if (this.touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10 || app.yad_plate_flg == 2)
								{
									this.snd_req_sub(app, KEY_DIR_9, 1);
								}
								else
								{
									touchSel = 1;
								}
								app.sel_idx = (short)keyIdx;
							}
						}
						else
						{
							// Confirm delay: after a confirm with sound, the commit waits
							// KEY_DIR_3 frames. When the count reaches 0, touchSel 2 commits
							// without a second sound.
							app.scr_msg_sel_wait--;
							if (app.scr_msg_sel_wait == 0)
							{
								touchSel = 2;
							}
						}
						if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
						{
							if (cancelled || touchSel != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || (app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270))
							{
								// The first confirm in ordinary dialogs only plays the sound and
								// starts the delay. Cancels, delayed commits, shop messages and
								// other yad_plate_flg values commit directly below.
								if (touchSel != 2 && !cancelled && app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
								{
									this.snd_req_sub(app, KEY_DIR_10, 1);
									if (touchSel != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L)
									{
										app.scr_msg_sel_wait = KEY_DIR_3;
									}
								}
								else
								{
									if (touchSel == 1 || (touchSel == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L))
									{
										this.snd_req_sub(app, KEY_DIR_10, 1);
									}
									else if (cancelled)
									{
										this.snd_req_sub(app, KEY_DIR_10, 1);
									}
									app.scr_msg_wait = 0;
									// A shown option index is mapped back through the shuffle row,
									// so a shuffled list still jumps to the right branch; cancel
									// indexes are used as they are.
									if (!cancelled && app.rnd_idx != -1)
									{
										app.sel_idx = (short)this.rnd_sel_tbl[app.rnd_idx][(int)app.sel_idx];
									}
									app.scr_hensu[4] = app.sel_idx;
									// The jump number is 4000 + option + (depth - 1) * 10; option
									// 1 at depth 2 gives 4011.
									app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
									this.scr_msg_clr(app);
									app.scr_bgm_req_flg = 0;
									app.scr_snd_req_flg = 0;
									app.mes_medal_flg = 0;
									app.mes_gold_flg = 0;
									app.mes_vib_flg = 0;
									app.mes_fuki_bit = 0;
									app.tefe_set_flg = 0;
									app.top_msg_set_flg = 0;
									app.item_clr_flg = 0;
									app.item_set_flg = 0;
									app.mes_befe_bit = 0;
									app.mes_hen_bit = 0;
									app.mes_flg_bit = 0;
									app.mes_kakin_point_flg = 0;
									app.cptDrw &= -9;
									if (app.scr_hensu[7] == 0)
									{
										app.map_rewrite_flg = 1;
									}
									this.bup_set(app, 0, 3);
									// not_flip_cnt holds back the text advance below (it must be 0
									// for scr_msg_put_cnt to grow): 3 frames by default, 0 in
									// KEY_DIR_21 mode, 4 in KEY_DIR_11/12.
									app.not_flip_cnt = 3;
									if (app.scr_hensu[3] == KEY_DIR_21)
									{
										app.not_flip_cnt = 0;
									}
									else if (app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_12)
									{
										app.not_flip_cnt = 4;
									}
									if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
									{
										app.mnuFlg &= -65;
										app.cptDrw &= -65;
										app.cur_col = app.last_cur_col;
										app.map_rewrite_flg = 1;
									}
								}
							}
							else if (app.scr_msg_shop_msg_flg != 0 || app.scr_hensu[277] == 5)
							{
								if ((app.joyCnt & 64L) != 0L)
								{
									app.sel_idx += 1;
									app.sel_idx %= (short)(app.uin_cnt / 2);
									this.snd_req_sub(app, KEY_DIR_9, 1);
								}
								else if ((app.joyCnt & 128L) != 0L)
								{
									app.sel_idx -= 1;
									if (app.sel_idx < 0)
									{
										app.sel_idx += (short)(app.uin_cnt / 2);
									}
									this.snd_req_sub(app, KEY_DIR_9, 1);
								}
							}
							else if ((app.joyCnt & 8L) != 0L)
							{
								app.sel_idx += 1;
								app.sel_idx %= (short)(app.uin_cnt / 2);
								this.snd_req_sub(app, KEY_DIR_9, 1);
							}
							else if ((app.joyCnt & 1L) != 0L)
							{
								app.sel_idx -= 1;
								if (app.sel_idx < 0)
								{
									app.sel_idx += (short)(app.uin_cnt / 2);
								}
								this.snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
						app.uin_cnt_copy = app.uin_cnt;
					}
					app.uin_cnt = 0;
				}
				else if (app.scr_msg_wait == 5)
				{
					// Wait 5 ends only when scr_hensu[276] becomes 1; the choice state is then
					// fully reset.
					if (app.scr_hensu[276] == 1)
					{
						app.scr_hensu[276] = 0;
						this.next_msg_set(app, 0);
						this.bup_init(app);
						app.uin_cnt_copy = 0;
						app.uin_cnt_max = 0;
						app.uin_cnt = 0;
						app.sel_idx = 0;
						app.uin_sindo = 0;
						app.map_rewrite_flg = 1;
						app.cptDrw &= -9;
					}
				}
				else if (app.scr_msg_wait == 3)
				{
					// Wait 3 first finishes any effect. Once effect requests are no more than
					// tefe_lock_cnt, it advances when no character moves, when one move with an
					// after-event remains, or when a byte-78 ending asked to.
					if (app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
					else if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt)
					{
						if (app.move_chr_cnt == 0 || ((app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.mov_next_chk))
						{
							if (app.mov_next_chk)
							{
								app.mov_next_flg = true;
								app.mov_next_chk = false;
							}
							this.next_msg_set(app, 0);
						}
					}
					app.cptDrw &= ~app.msgFlg;
					this.shared_data.sys_window_flg |= 1;
				}
				else if (app.scr_msg_wait == 4)
				{
					// Wait 4 closes a message without input: it applies codes, clears the text,
					// marks old_scr_msg_wait and hands over to wait 3.
					this.scr_msg_code_set(app);
					app.cptDrw &= ~app.msgFlg;
					app.old_scr_msg_wait = 1;
					this.scr_msg_clr(app);
					app.scr_msg_wait = 3;
					this.mes_chr_make_chk(app);
					this.shared_data.sys_window_flg |= 1;
				}
				else if (msgProcessed == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX))
				{
					// Advance happens on the select key while text is shown, when a move-driven
					// continue has finished its moves, or when an empty message's effect has ended
					// with no key wait pending.
					if ((app.msg_null_flg == 0 && !app.mov_next_flg && (app.joyCnt & _KEY_DIR_SELECT) != 0L) || (app.mov_next_flg && (app.move_chr_cnt == 0 || (app.move_aft_eve != -1 && app.move_chr_cnt == 1))) || (app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0))
					{
						if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
						app.mov_next_flg = false;
						if (app.scr_msg_draw_chk <= 0)
						{
							// The first press reveals the whole message at once, and only a press
							// with the text fully shown calls next_msg_set.
							if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
							else
							{
								this.next_msg_set(app, 1);
							}
						}
					}
					else
					{
						// Typewriter step: scr_msg_put_cnt grows by scr_msg_cnt_add per frame up
						// to scr_msg_cnt_max, or jumps there when sys_save[6] is 2. With a maximum
						// of 120 and a step of 30, the text is fully shown after 4 frames.
						if (app.not_flip_cnt == 0)
						{
							app.scr_msg_put_cnt += app.scr_msg_cnt_add;
						}
						if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
						}
					}
				}
				else
				{
					if (app.not_flip_cnt == 0)
					{
						app.scr_msg_put_cnt += app.scr_msg_cnt_add;
					}
					if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					if (app.mov_next_flg && app.efe_draw_flg != 0)
					{
						if ((app.efe_draw_flg & 128) == 0)
						{
							this.disp_efe_ctrl(app);
						}
						else
						{
							app.efe_draw_flg = 0;
						}
					}
				}
			}
			result = 1;
		}
		else
		{
			int stop = 0;
			// Opcode half. Each opcode is read with mode 0 and its operands sit 2 apart after it.
			// Every case moves scr_idx past its own operands, or sets it to a jump target.
			app.uin_sindo = 0;
			do
			{
				int arg1;
				int arg2;
				int arg3;
				int tableAddr;
				int indexAddr;
				int tableIdx;
				int op = this.get_scr_code(app, app.scr_idx++, 0);
				switch (op)
				{
				case 21:
				case 32:
					// Stores an immediate value in script work. The operand read mode depends on
					// whether op equals KEY_DIR_9.
					arg2 = this.get_scr_code(app, app.scr_idx + 2, (op == KEY_DIR_9) ? 1 : 2);
					arg1 = this.get_scr_code(app, app.scr_idx, 2);
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 4;
					break;
				case 22:
				case 37:
					app.joy_wait = 3L;
					arg1 = this.get_scr_code(app, app.scr_idx, (op == KEY_DIR_10) ? 2 : 1);
					// A value over 65535 left by opcode 38 in scr_work32 takes the place of the
					// message number and is used only once.
					if (app.scr_work32 != 0)
					{
						arg2 = app.scr_work32;
						app.scr_work32 = 0;
					}
					else
					{
						arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					}
					app.scr_msg_idx = this.chk_scr_msg(app, arg1, arg2);
					if (app.scr_msg_idx != -1)
					{
						this.scr_msg_clr(app);
					}
					app.scr_idx += 4;
					break;
				case 23:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Flags 230-399 can be set to nonzero only when flg_eve_sys_set_chk allows it;
					// clearing is always allowed. Setting flag 1 turns the event character's
					// direction back one step, wrapping from 0 to 3.
					if (arg2 == 0 || arg1 < 230 || arg1 >= 400 || this.flg_eve_sys_set_chk(app, arg1 - 230))
					{
						app.scr_flg[arg1] = (sbyte)arg2;
					}
					if (arg1 == 1)
					{
						app.gchr_muki[app.eve_chr_num] -= 1;
						if (app.gchr_muki[app.eve_chr_num] < 0)
						{
							app.gchr_muki[app.eve_chr_num] = 3;
						}
					}
					else if (arg1 == KEY_SENSOR_INIT && arg2 == 1 && app.scr_flg[KEY_DIR_25] == 1)
					{
						app.scr_flg[KEY_DIR_27] = app.gchr_muki[app.plyIdx];
					}
					else if (arg1 == 58 && arg2 == 1 && app.scr_flg[KEY_DIR_25] == 2)
					{
						app.scr_flg[KEY_DIR_28] = app.gchr_muki[app.plyIdx];
					}
					else if (arg1 == KEY_DIR_25 && arg2 == 2 && this.kakoi_hit_chk(app, 2) > 0)
					{
						app.air_ship_ofy = 0;
						app.air_ship_addy = KEY_DIR_0;
						this.bgm_req(app, 0);
					}
					app.scr_idx += 4;
					if (arg1 != KEY_DIR_24)
					{
						// Any flag change except KEY_DIR_24 asks for the character check at opcode
						// 0.
						app.chrMakChk = true;
					}
					break;
				case 24:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					// 1067 stores an analytics value and 1068 sends it with arg2, defaulting to 1,
					// then resets it. Both set arg1 to -1, so no variable is written.
					if (arg1 == 1067)
					{
						gameSystem.code_analytics_value = arg2;
						arg1 = -1;
					}
					else if (arg1 == 1068)
					{
						if (gameSystem.code_analytics_value == 0)
						{
							gameSystem.code_analytics_value = 1;
						}
						this.analytics_send_idx(app, arg2, gameSystem.code_analytics_value);
						gameSystem.code_analytics_value = 0;
						arg1 = -1;
					}
					else if (arg1 == KEY_DIR_0)
					{
						// Writes to variable KEY_DIR_0 become special values: 3 gives a random
						// 0..scr_hensu[298], 14 gives 30000 + makParDat[0], 2 stays, and anything
						// else becomes 0.
						if (arg2 == 3)
						{
							arg2 = this.NextRandom(app) % (app.scr_hensu[298] + 1);
						}
						else if (arg2 == 14)
						{
							arg2 = 30000 + app.makParDat[0];
						}
						else if (arg2 != 2)
						{
							arg2 = 0;
						}
					}
					if (arg1 >= 0)
					{
						app.scr_hensu[arg1] = (short)arg2;
					}
					// Writing 278 runs event checks. With 0, event 9999 is stored and the map's
					// event flag 230 + map_msg_eve is set where allowed. 1 and 2 re-check events.
					if (arg1 == 278)
					{
						if (arg2 == 0)
						{
							int eventNo = 9999;
							app.scr_hensu[275] = (short)eventNo;
							this.eve_msg_go_chk_sub(app, (short)eventNo);
							if (eventNo == 9999)
							{
								int flagNo = 230 + app.map_msg_eve;
								if (flagNo < 2000 && this.flg_eve_sys_set_chk(app, flagNo - 230))
								{
									app.scr_flg[flagNo] = 1;
								}
							}
						}
						else if (arg2 == 1)
						{
							this.eve_msg_go_chk(app);
						}
						else if (arg2 == 2)
						{
							this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
						}
					}
					else if (arg1 == 275 && arg2 == 9998)
					{
						app.scr_hensu[275] = (short)this.chk_event(app, 0, app.scr_hensu[1090]);
					}
					else if (arg1 == 301)
					{
						this.shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
					}
					app.scr_idx += 4;
					app.chrMakChk = true;
					break;
				case 25:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					arg3 = this.get_scr_code(app, app.scr_idx + 4, 2);
					// Jumps to the 2-byte address when scr_flg[arg1] equals arg2; otherwise skips
					// the 6 operand bytes.
					if (app.scr_flg[arg1] == arg2)
					{
						app.scr_idx = arg3;
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 26:
				{
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					arg3 = this.get_scr_code(app, app.scr_idx + 4, 1);
					int jumpAddr = this.get_scr_code(app, app.scr_idx + 6, 2);
					if (this.chk_hensu(app, arg2, arg3, arg1) != 0)
					{
						app.scr_idx = jumpAddr;
					}
					else
					{
						app.scr_idx += 8;
					}
					break;
				}
				case 27:
				case 28:
					arg1 = this.get_scr_code(app, app.scr_idx, 2);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Copies a flag or a variable into work; which one depends on whether op
					// equals KEY_DIR_15.
					if (op == KEY_DIR_15)
					{
						arg2 = app.scr_flg[arg2];
					}
					else
					{
						arg2 = app.scr_hensu[arg2];
					}
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 4;
					break;
				case 29:
				case 30:
					// Subroutine call. The return stack holds up to 7 addresses, and the return
					// address skips the 2-byte target.
					if (app.ret_cnt < 7)
					{
						app.ret_idx[app.ret_cnt] = app.scr_idx + 2;
						app.ret_cnt++;
						app.scr_idx = this.get_scr_code(app, app.scr_idx, (op == KEY_DIR_17) ? 2 : 1);
					}
					break;
				case 31:
					if (app.ret_cnt > 0)
					{
						app.ret_cnt--;
						app.scr_idx = app.ret_idx[app.ret_cnt];
					}
					break;
				case 33:
					this.worp_chr_clr(app);
					if (app.gchr_hp[app.plyIdx] == 0)
					{
						break;
					}
					this.efe_wait_set(app, 1);
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					app.worpPosX = -1;
					if (arg1 == 99)
					{
						app.worpFlg = 1;
					}
					else
					{
						app.worpFlg = 2;
					}
					// Warp target by makParCnt. With 1, map only, but maps 192-196 set
					// scr_hensu[6] to 3 instead of warping. With 4 or more, x, y, direction and
					// map. With 3, an in-map chara_worp. With 0, the current map, (scr_hensu[299]
					// << 2) + scr_hensu[300]; 2 and 1 give 9.
					if (app.makParCnt == 1)
					{
						int target = app.makParDat[0];
						if (target != 192 && target != 193 && target != 194 && target != 195 && target != 196)
						{
							app.worpMap = app.makParDat[0];
							app.scr_hensu[6] = 6;
						}
						else
						{
							app.scr_hensu[6] = 3;
						}
					}
					else if (app.makParCnt > 3)
					{
						app.worpPosX = app.makParDat[0];
						app.worpPosY = app.makParDat[1];
						app.worpMuki = (sbyte)app.makParDat[2];
						app.worpMap = app.makParDat[3];
						app.scr_hensu[6] = 6;
					}
					else if (app.makParCnt == 3)
					{
						this.chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
						if (app.scr_tobi_flg != 0)
						{
							app.scr_tobi_flg = 2;
						}
					}
					else if (app.makParCnt == 0)
					{
						app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
						app.scr_hensu[6] = 6;
					}
					app.scr_idx += 2;
					break;
				case 34:
					arg1 = this.get_scr_code(app, app.scr_idx, 2);
					if (this.chr_mov_ctrl(app, arg1))
					{
						app.scr_idx += 2;
					}
					else
					{
						// When the move has not finished, scr_idx steps back over the opcode so
						// the same opcode runs again next frame, and the loop stops.
						app.scr_idx--;
						stop = 1;
					}
					break;
				case 35:
					if (app.ret_cnt < 7)
					{
						// Table call: the byte at indexAddr picks a 2-byte entry, so index 3 reads
						// tableAddr + 6. Opcodes 40 and 4 use the same lookup.
						tableAddr = this.get_scr_code(app, app.scr_idx, 2);
						indexAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
						tableIdx = this.get_scr_code(app, indexAddr, 1);
						tableAddr += tableIdx * 2;
						app.ret_idx[app.ret_cnt] = app.scr_idx + 4;
						app.ret_cnt++;
						app.scr_idx = this.get_scr_code(app, tableAddr, 2);
					}
					break;
				case 36:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
					if (arg1 != 65535)
					{
						// 65535 only sets item_chk_cnt without checking an item.
						app.scr_flg[1] = (sbyte)this.item_chk(app, arg1, arg2);
					}
					app.scr_idx += 6;
					break;
				case 38:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					if (arg1 == 6666)
					{
						arg1 = this.get_scr_code(app, app.scr_idx, 2);
						// 6666 packs scr_hensu[288] as 20000 + high byte * 1000 + low byte; 0x0203
						// gives 22003.
						arg2 = 20000 + (app.scr_hensu[288] >> 8 & 255) * 1000 + (app.scr_hensu[288] & 255);
						this.set_scr_work(app, arg1, arg2);
						app.scr_idx += 2;
					}
					else
					{
						arg1 = this.get_scr_code(app, app.scr_idx, 2);
						arg2 = app.scr_hensu[10];
						if (arg2 == 200)
						{
							arg2 = 0;
						}
						sbyte enabled = 1;
						// With 4 or more parameters, the result is disabled (8888) unless flag
						// makParDat[2] is 0 (mode 0) or 1, 2 or 4 (other modes).
						if (app.makParCnt >= 4)
						{
							if (app.makParDat[3] == 0)
							{
								if (app.scr_flg[app.makParDat[2]] != 0)
								{
									enabled = 0;
								}
							}
							else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
							{
								enabled = 0;
							}
						}
						if (enabled != 0)
						{
							// With 3 parameters, {1, 2, 345} gives 30000 + 10000 + 200 + 45 =
							// 40245. With 2, {3, 1234} gives 3000 + 234 = 3234. Values over 65535
							// go to scr_work32 for the next message opcode.
							if (app.makParCnt >= 3)
							{
								arg2 = app.makParDat[2] % 100;
								arg2 += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
							}
							else
							{
								if (app.makParCnt >= 2)
								{
									arg2 = app.makParDat[1];
								}
								arg2 %= 1000;
								if (app.makParCnt >= 1)
								{
									arg2 += app.makParDat[0] * 1000;
								}
							}
						}
						else
						{
							arg2 = 8888;
						}
						app.scr_work32 = 0;
						if (arg2 > 65535)
						{
							app.scr_work32 = arg2;
						}
						else
						{
							this.set_scr_work(app, arg1, arg2);
						}
						app.scr_idx += 2;
					}
					break;
				case 39:
					arg1 = this.get_scr_code(app, app.scr_idx, 2);
					if (app.chkChrHit >= 0)
					{
						int itemId = -1;
						int itemKind = app.makParDat[app.chkChrHit * 3] & 255;
						int itemNo = app.makParDat[app.chkChrHit * 3 + 1] & 255;
						int itemCount = app.makParDat[app.chkChrHit * 3 + 2] & 255;
						// Kind 5 is gold, worth number × count: 10 × 5 = 50. A total above
						// 99,999,999 is not added, and scr_flg[2] becomes 2 instead of 1.
						if (itemKind == 5)
						{
							itemCount *= itemNo;
							int gold = this.sint_get(app, app.scr_hensu, 308);
							gold += itemCount;
							if (gold <= 99999999)
							{
								this.sint_set(app, app.scr_hensu, 308, gold);
								app.scr_flg[2] = 1;
							}
							else
							{
								app.scr_flg[2] = 2;
							}
							app.code_put_work_str[0] = string.Format("{0} GOLD", itemCount);
							app.code_put_work[0] = 1;
						}
						else
						{
							itemId = this.item_base_tbl[itemKind] + itemNo;
							app.item_col_idx2 = this.item_icon_ptn_get(app, itemId);
							app.item_col_idx = 10 + itemKind;
							this.item_chk(app, itemId, 2);
							if (gameSystem.japan)
							{
								app.code_put_work_str[0] = item_nam_tbl[itemId];
							}
							else
							{
								app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[itemId];
							}
							app.code_put_work[0] = itemCount;
						}
						app.scr_hensu[318] = (short)app.code_put_work[0];
						if (app.scr_flg[2] != 2)
						{
							this.snd_req_sub(app, KEY_DIR_0, 1);
							int chrIdx = app.eve_chr_num;
							int mapItemNum = this.get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
							int boxBit = chrIdx - app.tboxIdx + mapItemNum;
							int mapItemCnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
							// The chest's bit is stored only when its offset from tboxIdx lies
							// within the map's item count and the bit index is below KEY_DIR_20;
							// this keeps the chest marked as opened.
							if (boxBit < KEY_DIR_20 && mapItemCnt > 0 && chrIdx - app.tboxIdx < mapItemCnt)
							{
								this.sint_bit_set(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, boxBit + 1, 1);
								this.Update_Counter(app, 1105, 1);
								this.tbx_open_set(app, chrIdx);
								this.mini_map_point_set(app, app.gchr_x[chrIdx], app.gchr_y[chrIdx], (int)app.gchr_atr_size_x[chrIdx], (int)app.gchr_atr_size_y[chrIdx], -1);
							}
						}
						app.scr_tbox_msg_flg = 1;
						arg2 = itemId;
						this.set_scr_work(app, arg1, arg2);
					}
					app.scr_idx += 2;
					break;
				case 40:
					arg1 = this.get_scr_code(app, app.scr_idx, 2);
					tableAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
					indexAddr = this.get_scr_code(app, app.scr_idx + 4, 2);
					tableIdx = this.get_scr_code(app, indexAddr, 1);
					tableAddr += tableIdx * 2;
					arg2 = this.get_scr_code(app, tableAddr, 2);
					this.set_scr_work(app, arg1, arg2);
					app.scr_idx += 6;
					break;
				case 41:
					arg2 = this.get_scr_code(app, app.scr_idx, 1);
					if (app.makParCnt > arg2)
					{
						arg1 = this.get_scr_code(app, app.scr_idx + 2, 2);
						this.set_scr_work(app, arg1, app.makParDat[arg2]);
					}
					app.scr_idx += 4;
					break;
				case 42:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					// The first pass starts the effect and repeats this opcode. Later passes call
					// disp_efe_ctrl each frame until it returns true, then skip the 10 operand
					// bytes.
					if (app.efe_draw_flg == 0)
					{
						arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
						arg3 = this.get_scr_code(app, app.scr_idx + 4, 1);
						int arg4 = this.get_scr_code(app, app.scr_idx + 6, 1);
						int arg5 = this.get_scr_code(app, app.scr_idx + 8, 1);
						this.efe_set(app, arg1, arg2, arg3, arg4, arg5);
						app.scr_idx--;
						stop = 1;
					}
					else if (this.disp_efe_ctrl(app))
					{
						app.scr_idx += 10;
						app.efe_draw_flg = 0;
					}
					else
					{
						app.scr_idx--;
						stop = 1;
					}
					break;
				case 43:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					// 9999 stops sound instead of requesting music.
					if (arg1 == 9999)
					{
						this.snd_stop(app, 0);
					}
					else
					{
						this.bgm_req(app, arg1);
					}
					app.scr_idx += 2;
					break;
				case 44:
					app.scr_idx += 2;
					break;
				case 45:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					if (arg1 == 5555)
					{
						// 5555 takes the sound number from makParDat[0], and only numbers below
						// KEY_DIR_17 are played.
						arg1 = app.makParDat[0] & 255;
					}
					if (arg1 < KEY_DIR_17)
					{
						this.snd_req_sub(app, arg1, 1);
					}
					app.scr_idx += 2;
					break;
				case 255:
					app.scr_idx += 2;
					break;
				case 0:
					// End of script. If a flag or variable changed, character actions are checked
					// once for scr_hensu[1] before the loop stops.
					if (app.chrMakChk && app.scr_hensu[1] != 0)
					{
						if (this.scr_action_chk(app, app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
						{
							this.char_make_ctrl(app);
						}
						app.chrMakChk = false;
					}
					stop = 1;
					break;
				case 1:
					app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
					break;
				case 2:
					app.joy_wait = 3L;
					app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					this.scr_msg_clr(app);
					break;
				case 3:
				{
					int value = this.get_scr_code(app, app.scr_idx, 1);
					// A value of 0 is stored as 1, and a negative work index stores nothing.
					if (value == 0)
					{
						value = 1;
					}
					int workIdx = this.get_scr_code(app, app.scr_idx + 2, 2);
					if (workIdx >= 0)
					{
						this.set_scr_work(app, workIdx, value);
					}
					app.scr_idx += 4;
					break;
				}
				case 4:
					tableAddr = this.get_scr_code(app, app.scr_idx, 2);
					indexAddr = this.get_scr_code(app, app.scr_idx + 2, 2);
					tableIdx = this.get_scr_code(app, indexAddr, 1);
					tableAddr += tableIdx * 2;
					app.scr_idx = this.get_scr_code(app, tableAddr, 2);
					break;
				case 6:
				case 7:
				case 8:
				{
					int actAddr = this.get_scr_code(app, app.scr_idx, 2);
					app.scr_idx += 2;
					// Opcodes 6-8 share scr_action_chk with table row op - 6. On a match, 6
					// rebuilds characters, 7 sets scr_hensu[3] from the action's byte, and 8 opens
					// the action's message.
					int makeBase = this.tbl_make_base[op - 6];
					int actIdx = this.scr_action_chk(app, actAddr, makeBase, this.tbl_make_makFlg[op - 6]);
					if (actIdx >= 0)
					{
						actIdx++;
						switch (op)
						{
						case 6:
							this.char_make_ctrl(app);
							break;
						case 7:
							app.scr_hensu[3] = (short)this.get_byte_code(app, actIdx);
							if (app.gchr_flg[app.plyIdx] == 0)
							{
								if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_10)
								{
									this.char_make_ctrl(app);
									stop = 1;
								}
							}
							break;
						case 8:
							app.scr_msg_idx = this.get_scr_code(app, actIdx, 2);
							break;
						}
					}
					break;
				}
				case 9:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					// Opcodes 9-14 compare two operands (==, !=, <, >, <=, >=) and jump to the
					// third, or skip 6 bytes.
					if (arg1 == arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 10:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 != arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 11:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 < arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 12:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 > arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 13:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 <= arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 14:
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					if (arg1 >= arg2)
					{
						app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
					}
					else
					{
						app.scr_idx += 6;
					}
					break;
				case 15:
				case 16:
				case 17:
				case 18:
				case 19:
				{
					// The first operand is read both as a value and as the work index, so the
					// result goes back into the same slot. Division or remainder by 0 gives 0.
					arg1 = this.get_scr_code(app, app.scr_idx, 1);
					int workIdx = this.get_scr_code(app, app.scr_idx, 2);
					arg2 = this.get_scr_code(app, app.scr_idx + 2, 1);
					switch (op)
					{
					case 15:
						arg1 += arg2;
						break;
					case 16:
						arg1 -= arg2;
						break;
					case 17:
						arg1 *= arg2;
						break;
					case 18:
						if (arg2 == 0)
						{
							arg1 = 0;
						}
						else
						{
							arg1 /= arg2;
						}
						break;
					case 19:
						if (arg2 == 0)
						{
							arg1 = 0;
						}
						else
						{
							arg1 %= arg2;
						}
						break;
					}
					this.set_scr_work(app, workIdx, arg1);
					app.scr_idx += 4;
					break;
				}
				default:
					break;
				}
			}
			while (app.scr_msg_idx == -1 && stop == 0);
			app.scr_flg[KEY_DIR_23] = 0;
		}
		return result;
	}
}
