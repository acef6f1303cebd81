public partial class gameSystem
{
	/// <summary>
	/// Runs one step of a movement script for character idx and returns the next step index, or -1
	/// once req_tbl_no is 3 or more or tbl_idx has reached the script's step count. Element 0 of
	/// each script row is the step count. Each step uses the five ints that follow it: x, y, mode
	/// (-1 keeps the caller's mode), frame count, and animation code. For example, script 0 step 1
	/// reads elements 6..10, which give x 0, y 0, mode -1, 3 frames and animation -2.
	/// </summary>
	private int chr_mov_req_tbl(gameSystem.GameLib app, int idx, int req_tbl_no, int tbl_idx, int mode, int wait)
	{
		int baseX = 0;
		int moveX;
		int ani;
		int moveY;
		int moveTime;
		int move_req_mode;
		int baseY = 0;
		// Script 2 uses mode idx + 1, which chr_move_set reads as "relative to character idx
		// itself", so that script moves the character from its own centre.
		int[][] reqTable = new int[][]
		{
			new int[]
			{
				5,
				0,
				0,
				-1,
				5,
				-1,
				0,
				0,
				-1,
				3,
				-2,
				0,
				0,
				-1,
				3,
				-3,
				0,
				0,
				-1,
				6,
				-4,
				0,
				0,
				-1,
				9,
				-5
			},
			new int[]
			{
				3,
				0,
				0,
				-1,
				3,
				-3,
				0,
				0,
				-1,
				3,
				-4,
				0,
				0,
				-1,
				3,
				-5
			},
			new int[]
			{
				2,
				0,
				0,
				idx + 1,
				1,
				3,
				0,
				0,
				idx + 1,
				12,
				12
			}
		};
		baseX = this.pos_x_get(app, idx, 0);
		baseY = this.pos_y_get(app, idx, 0);
		// Both pattern-change slots are cleared on every call, including the -1 return, so a step
		// that sets no animation leaves nothing pending from an earlier step.
		app.btl_chr_ptn_chg[idx] = -1;
		app.btl_chr_ptn_chg_req[idx] = -1;
		if (req_tbl_no < 3 && tbl_idx < reqTable[req_tbl_no][0])
		{
			ani = reqTable[req_tbl_no][tbl_idx * 5 + 5];
			// A negative code is not a pattern: its absolute value is a column of
			// attackPatternTable, and the row is scr_hensu[269 + idx], the same per-slot value
			// revival_set uses as the character number.
			if (ani < 0)
			{
				ani = (int)this.attackPatternTable[(int)app.scr_hensu[269 + idx]][this.abs(app, ani)];
				// Only the character at the head of the action queue raises the hit-draw flags, so
				// the same script run by another character draws no hit.
				if (idx == (int)app.btl_act_que_tbl[0])
				{
					if (ani == gameSystem.KEY_DIR_1 && app.scr_hensu[269 + idx] == 2)
					{
						app.atk_hit_draw_flg2 = true;
					}
					else
					{
						if (reqTable[req_tbl_no][tbl_idx * 5 + 5] == -4)
						{
							app.atk_hit_draw_flg = true;
						}
					}
				}
			}
			// The lookup can itself return -1, which means this step changes no animation.
			if (ani != -1)
			{
				app.btl_chr_ptn_chg_req[idx] = 0;
				app.btl_chr_ptn_chg[idx] = (short)ani;
			}
			if (reqTable[req_tbl_no][tbl_idx * 5 + 3] != -1)
			{
				mode = reqTable[req_tbl_no][tbl_idx * 5 + 3];
			}
			moveX = reqTable[req_tbl_no][tbl_idx * 5 + 1];
			moveY = reqTable[req_tbl_no][tbl_idx * 5 + 2];
			// For any mode other than "relative to itself", the character's base position is
			// subtracted from the table coordinates.
			if (mode != idx + 1)
			{
				moveX -= baseX;
				moveY -= baseY;
			}
			moveTime = reqTable[req_tbl_no][tbl_idx * 5 + 4];
			move_req_mode = moveTime;
			// The request always starts at frame 0, and the wait is passed through unchanged.
			this.chr_move_req(app, idx, moveX, moveY, mode, move_req_mode, 0, wait);
			tbl_idx++;
		}
		else
		{
			return -1;
		}
		return tbl_idx;
	}
	/// <summary>
	/// Stores one move request for character idx, which chr_move_set then carries out frame by
	/// frame. Mode 0 is absolute, n &gt; 0 is relative to character n - 1's centre, and -1 means
	/// idle. time and wait are cast to sbyte, so they must fit in -128..127, and time must be
	/// nonzero because chr_move_set divides by it.
	/// </summary>
	private void chr_move_req(gameSystem.GameLib app, int idx, int x, int y, int mode, int time, int now_time, int wait)
	{
		app.btl_chr_move_req_pos[idx][0] = (short)x;
		app.btl_chr_move_req_pos[idx][1] = (short)y;
		app.btl_chr_move_req_mode[idx][0] = (sbyte)mode;
		app.btl_chr_move_req_mode[idx][1] = (sbyte)time;
		app.btl_chr_move_req_mode[idx][2] = (sbyte)now_time;
		app.btl_chr_move_req_mode[idx][3] = (sbyte)wait;
		// Saves the current displacement as the start point, so the new move continues from where
		// the character stands and does not jump back to its centre.
		app.btl_chr_keep_move_x[idx] = app.btl_chr_move_x[idx];
		app.btl_chr_keep_move_y[idx] = app.btl_chr_move_y[idx];
	}
	/// <summary>
	/// Per-frame driver for all move requests. While btl_move_wait is positive it only counts down
	/// and keeps chr_move_flg raised, and no character moves during that time.
	/// </summary>
	private void chr_move_set(gameSystem.GameLib app)
	{
		if (app.btl_move_wait <= 0)
		{
			for (int i = 0; i < app.btl_chr_max; i++)
			{
				if (app.btl_chr_move_req_mode[i][0] != -1)
				{
					int offsetX = 0;
					int offsetY = 0;
					// Only player slots add the pos_x_get/pos_y_get formation offset; enemies move
					// from their bare centre.
					if (i < app.btl_ply_max)
					{
						offsetX = this.pos_x_get(app, i, 0);
						offsetY = this.pos_y_get(app, i, 0);
					}
					app.chr_move_flg = true;
					int curX = app.btl_chr_cen_x[i] + offsetX + (int)app.btl_chr_keep_move_x[i];
					int curY = app.btl_chr_cen_y[i] + offsetY + (int)app.btl_chr_keep_move_y[i];
					// The displacement is start + (target - current) / time * now_time. The
					// division happens before the multiplication, so it truncates: a distance of
					// 10 over 3 frames gives 3, 6, 9. The branch for the last frame then snaps the
					// character to the exact target.
					if (app.btl_chr_move_req_mode[i][0] == 0)
					{
						app.btl_chr_move_x[i] = (short)((int)(app.btl_chr_move_req_pos[i][0] - curX) / (int)app.btl_chr_move_req_mode[i][1] * (int)app.btl_chr_move_req_mode[i][2]);
						app.btl_chr_move_y[i] = (short)((int)(app.btl_chr_move_req_pos[i][1] - curY) / (int)app.btl_chr_move_req_mode[i][1] * (int)app.btl_chr_move_req_mode[i][2]);
						app.btl_chr_move_x[i] += app.btl_chr_keep_move_x[i];
						app.btl_chr_move_y[i] += app.btl_chr_keep_move_y[i];
						if (app.btl_chr_move_req_mode[i][2] == app.btl_chr_move_req_mode[i][1])
						{
							app.btl_chr_move_x[i] = (short)((int)app.btl_chr_move_req_pos[i][0] - (app.btl_chr_cen_x[i] + offsetX));
							app.btl_chr_move_y[i] = (short)((int)app.btl_chr_move_req_pos[i][1] - (app.btl_chr_cen_y[i] + offsetY));
						}
					}
					else
					{
						// For a relative move the target is character targetIdx's centre plus the
						// requested offset, and that centre is read again every frame, so the
						// mover follows the target if the target moves.
						int targetIdx = (int)(app.btl_chr_move_req_mode[i][0] - 1);
						app.btl_chr_move_x[i] = (short)((int)(app.btl_chr_cen_x[targetIdx] + offsetX + (int)app.btl_chr_move_req_pos[i][0] - curX) / (int)app.btl_chr_move_req_mode[i][1] * (int)app.btl_chr_move_req_mode[i][2]);
						app.btl_chr_move_y[i] = (short)((int)(app.btl_chr_cen_y[targetIdx] + offsetY + (int)app.btl_chr_move_req_pos[i][1] - curY) / (int)app.btl_chr_move_req_mode[i][1] * (int)app.btl_chr_move_req_mode[i][2]);
						app.btl_chr_move_x[i] += app.btl_chr_keep_move_x[i];
						app.btl_chr_move_y[i] += app.btl_chr_keep_move_y[i];
						if (app.btl_chr_move_req_mode[i][2] == app.btl_chr_move_req_mode[i][1])
						{
							app.btl_chr_move_x[i] = (short)(app.btl_chr_cen_x[targetIdx] + offsetX + (int)app.btl_chr_move_req_pos[i][0] - (app.btl_chr_cen_x[i] + offsetX));
							app.btl_chr_move_y[i] = (short)(app.btl_chr_cen_y[targetIdx] + offsetY + (int)app.btl_chr_move_req_pos[i][1] - (app.btl_chr_cen_y[i] + offsetY));
						}
					}
					// A nonzero wait holds the frame counter while the wait counts down. Only
					// after that does now_time advance, taking time + 1 updates from 0 through
					// time.
					if (app.btl_chr_move_req_mode[i][3] == 0)
					{
						app.btl_chr_move_req_mode[i][2]++;
						if (app.btl_chr_move_req_mode[i][2] > app.btl_chr_move_req_mode[i][1])
						{
							// Once past the last frame the request is reset to idle, so the check
							// at the top of the loop skips this character from the next frame on.
							app.btl_chr_move_req_pos[i][0] = 0;
							app.btl_chr_move_req_pos[i][1] = 0;
							app.btl_chr_move_req_mode[i][0] = -1;
							app.btl_chr_move_req_mode[i][1] = 0;
							app.btl_chr_move_req_mode[i][2] = 0;
							app.btl_chr_move_req_mode[i][3] = 0;
							// ran_move_mode 1 sets the top bit of the acting character's flags.
							// Mode 2 queues an 8-frame return to the character's own centre
							// (offset 0,0 relative to itself).
							if (app.ran_move_mode == 1)
							{
								app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= int.MinValue;
							}
							else
							{
								if (app.ran_move_mode == 2)
								{
									this.chr_move_req(app, i, 0, 0, i + 1, 8, 0, 0);
								}
							}
							// A pending flash request sets SYS_KEY_BUTTON_OFF exactly once and is
							// then cleared.
							if (app.flash_req_flg)
							{
								app.other_flg |= gameSystem.SYS_KEY_BUTTON_OFF;
								app.flash_req_flg = false;
							}
							this.chr_mov_tbl_req_chk(app, i);
						}
					}
					else
					{
						app.btl_chr_move_req_mode[i][3]--;
					}
				}
			}
		}
		else
		{
			app.chr_move_flg = true;
			app.btl_move_wait--;
		}
	}
	/// <summary>
	/// Clamps a damage value to at most 999999, which is six digits and matches the six-digit cap
	/// in btl_kazu_ani_draw. Except in mode 1, zero or negative damage becomes 1; for example -5 in
	/// mode 0 returns 1, while in mode 1 it stays -5.
	/// </summary>
	private int damage_counter_stop(gameSystem.GameLib app, int damage, int mode)
	{
		if (damage > 999999)
		{
			damage = 999999;
		}
		if (mode != 1 && damage <= 0)
		{
			damage = 1;
		}
		return damage;
	}
	/// <summary>
	/// Draws the target bar at the bottom of the screen during skill or attack selection. It starts
	/// from an "Ally" or "Enemy" prefix (enemy when btl_pha is 7) and chooses the label from the
	/// target code; codes that match no branch draw nothing after the window.
	/// </summary>
	private void skill_target_name_draw(gameSystem.GameLib app, int target)
	{
		string text = string.Empty;
		int x = 480;
		int y = 511;
		int offsetY = 0;
		// With five or more party members and scr_hensu[20] at 160 or more, the window moves up 17
		// and the text moves by KEY_DIR_5.
		if (this.player_num_get(app) >= 5 && app.scr_hensu[20] >= 160)
		{
			offsetY = -17;
			y -= gameSystem.KEY_DIR_5;
		}
		this.window_draw(app, -this.screen_ofx, 508 + offsetY, this.screen_width, gameSystem.KEY_DIR_26, 8);
		this.__setColor(app, 16777215);
		if (gameSystem.japan)
		{
			text = "味方";
		}
		else
		{
			text = "Ally ";
		}
		if (app.btl_pha == 7)
		{
			if (gameSystem.japan)
			{
				text = "敵";
			}
			else
			{
				text = "Enemy ";
			}
		}
		// For a player's plain attack (btl_com_dat 1), the equipped weapon decides the target
		// shape: the first match among the checks wins, and with none of them it is a single
		// target.
		if (app.btl_com_dat == 1 && (int)app.btl_act_que_tbl[0] < app.btl_ply_max)
		{
			target = 0;
			if (this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 130) != 0)
			{
				target = 6;
			}
			else if (this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 131) != 0)
			{
				target = gameSystem.KEY_DIR_3;
			}
			else if (this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 152) != 0 || this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 190) != 0)
			{
				target = 9;
			}
		}
		// Codes 0, 4 and 1 name one target. In phase 6 this is the selected party member's name;
		// otherwise it is the enemy at slot selUse after the players.
		if (target == 0 || target == 4 || target == 1)
		{
			text = string.Empty;
			if (app.btl_pha == 6)
			{
				text = string.Format("{0}", this.get_chr_name(app, (int)app.scr_hensu[269 + app.selUse]));
				this.drawString_sub(app, text, x, y, 1);
			}
			else
			{
				text += this.emy_name_get(app, app.selUse + app.btl_ply_max);
				this.drawString_sub(app, text, x, y, 1);
			}
		}
		else
		{
			if ((int)target == gameSystem.KEY_DIR_3 || (int)target == gameSystem.KEY_DIR_4)
			{
				bool needsOtherTarget = false;
				// A skill whose data columns 11 or 12 hold -6 needs a target other than its user.
				// When at most one living character is counted, the message replaces the prefix
				// and "All" is not appended.
				if (app.btl_pha == 6 && ((int)this.skill_data_tbl[(int)app.skillIdxSta][11] == -6 || (int)this.skill_data_tbl[(int)app.skillIdxSta][12] == -6))
				{
					int livingCount = this.living_chr_get(app, 0);
					if (livingCount <= 1)
					{
						needsOtherTarget = true;
						if (gameSystem.japan)
						{
							text = "自分以外の対象が必要です";
						}
						else
						{
							text = "Target must be other than self!";
						}
					}
				}
				if (!needsOtherTarget)
				{
					if (gameSystem.japan)
					{
						text += "全体";
					}
					else
					{
						text += "All";
					}
				}
				this.drawString_sub(app, text, x, y, 1);
			}
			else
			{
				if (target == gameSystem.KEY_DIR_5 || target == gameSystem.KEY_DIR_6)
				{
					if (gameSystem.japan)
					{
						text = "敵味方全体";
					}
					else
					{
						text = "All Allies/Enemies";
					}
					this.drawString_sub(app, text, x, y, 1);
				}
				else
				{
					if (target == 3 || target == 5)
					{
						if (gameSystem.japan)
						{
							text += "前列";
						}
						else
						{
							text += "Vanguard";
						}
						this.drawString_sub(app, text, x, y, 1);
					}
					else
					{
						if (target == 9 || target == 10)
						{
							if (gameSystem.japan)
							{
								text += "縦列";
							}
							else
							{
								text += "Column";
							}
							this.drawString_sub(app, text, x, y, 1);
						}
						else
						{
							if (target == 11 || (int)target == gameSystem.KEY_DIR_0)
							{
								if (gameSystem.japan)
								{
									text += "２ｘ２範囲";
								}
								else
								{
									text += "2 x 2 Square";
								}
								this.drawString_sub(app, text, x, y, 1);
							}
							else
							{
								if (target == 13 || target == 14)
								{
									if (gameSystem.japan)
									{
										text += "十字範囲";
									}
									else
									{
										text += "Cross";
									}
									this.drawString_sub(app, text, x, y, 1);
								}
								else
								{
									if (target == 6 || target == 7)
									{
										if (gameSystem.japan)
										{
											text += "横列";
										}
										else
										{
											text += "Line";
										}
										this.drawString_sub(app, text, x, y, 1);
									}
								}
							}
						}
					}
				}
			}
			return;
		}
	}
	/// <summary>
	/// Writes the decimal digits of |dam| into btl_dam_moji[idx], least significant first, and
	/// returns the digit count. Each entry is digit, bounce frame and delay. Digit 0 starts at
	/// frame 1 with no delay; digit i starts at frame 0 with delay i - 1. For 305 this gives
	/// (5,1,0), (0,0,0), (3,0,1). A dam of 0 writes nothing and returns 0.
	/// </summary>
	private int damage_bunkai_set(gameSystem.GameLib app, int idx, int dam)
	{
		int i = 0;
		if (dam < 0)
		{
			dam *= -1;
		}
		while (dam != 0)
		{
			int digit = dam % 10;
			dam /= 10;
			app.btl_dam_moji[idx][i][0] = (sbyte)digit;
			app.btl_dam_moji[idx][i][1] = 0;
			app.btl_dam_moji[idx][i][2] = (sbyte)(i - 1);
			if (i == 0)
			{
				app.btl_dam_moji[idx][i][1] = 1;
				app.btl_dam_moji[idx][i][2] = 0;
			}
			i++;
		}
		return i;
	}
	/// <summary>
	/// Counts decimal digits of |num| by repeated division: 1234 gives 4, and 0 gives 0.
	/// </summary>
	private int kazu_keta_get(gameSystem.GameLib app, int num)
	{
		int digits = 0;
		if (num < 0)
		{
			num *= -1;
		}
		while (num != 0)
		{
			num /= 10;
			digits++;
		}
		return digits;
	}
	/// <summary>
	/// Draws one frame of a bouncing number set up by damage_bunkai_set and moves its animation on
	/// one step, so it is meant to be called once per frame. Digits are drawn right to left from
	/// psX, each KEY_DIR_18 further left. The sprite is colorPtnTbl[col] + digit, so col must be
	/// 0..4.
	/// </summary>
	private void btl_kazu_ani_draw(gameSystem.GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
	{
		int digitIdx = 0;
		int dropY = 0;
		int dropStep = 1;
		sbyte[] bounceTbl = new sbyte[]
		{
			12,
			24,
			27,
			30,
			23,
			16,
			8,
			0,
			3,
			6,
			2,
			0,
			1,
			0,
			0
		};
		// Each colour's sprite base is 15 apart from the next.
		int[] colorPtnTbl = new int[]
		{
			131,
			146,
			161,
			176,
			191
		};
		// Shifts psX right by half the width of the extra digits so the number centres on the
		// given point. It is then clamped so the rightmost digit stays at least 10 pixels from the
		// right edge and the leftmost digit does not start before x 0.
		psX += (keta - 1) * gameSystem.KEY_DIR_18 >> 1;
		if (psX >= this.screen_width - 10)
		{
			psX = this.screen_width - 10;
		}
		else
		{
			if (psX < (keta - 1) * gameSystem.KEY_DIR_18)
			{
				psX = (keta - 1) * gameSystem.KEY_DIR_18;
			}
		}
		// The body runs at least once, so keta 0 still draws one digit. The loop stops after six
		// digits even if keta is larger.
		do
		{
			// Digits still at frame 0 are also pushed further down by a growing drop: the first
			// such digit drops 0, the next 1, then 3, then 7, as the step doubles each time.
			if (app.btl_dam_moji[idx][digitIdx][1] == 0)
			{
				this.draw_ptn(app, colorPtnTbl[col] + (int)app.btl_dam_moji[idx][digitIdx][0], psX - gameSystem.KEY_DIR_3, psY - (int)bounceTbl[(int)app.btl_dam_moji[idx][digitIdx][1]] + dropY);
				dropY += dropStep;
				dropStep += dropStep;
			}
			else
			{
				this.draw_ptn(app, colorPtnTbl[col] + (int)app.btl_dam_moji[idx][digitIdx][0], psX - gameSystem.KEY_DIR_3, psY - (int)bounceTbl[(int)app.btl_dam_moji[idx][digitIdx][1]]);
			}
			// A digit advances along bounceTbl only after its delay has run out, and stops at
			// frame 14, where the table's 0 leaves it resting at psY.
			if ((int)app.btl_dam_moji[idx][digitIdx][1] < 14 && (int)app.btl_dam_moji[idx][digitIdx][1] != -1 && (int)app.btl_dam_moji[idx][digitIdx][2] <= 0)
			{
				app.btl_dam_moji[idx][digitIdx][1]++;
			}
			if ((int)app.btl_dam_moji[idx][digitIdx][2] > 0)
			{
				app.btl_dam_moji[idx][digitIdx][2]--;
			}
			psX -= gameSystem.KEY_DIR_18;
			if (keta != 0)
			{
				keta--;
			}
			digitIdx++;
			if (digitIdx == 6)
			{
				break;
			}
		}
		while (keta != 0);
	}
	/// <summary>
	/// Copies KEY_DIR_10 values into monster slot idx, taken from monster_dat_tbl[tag] in mode 0
	/// and from monster_dat_tbl_uni[tag] in any other mode.
	/// </summary>
	private void monster_data_copy(gameSystem.GameLib app, int idx, int tag, int mode)
	{
		if (mode == 0)
		{
			for (int i = 0; i < gameSystem.KEY_DIR_10; i++)
			{
				app.monster_dat_tbl[idx][i] = app.monster_dat_tbl[tag][i];
			}
		}
		else
		{
			for (int i = 0; i < gameSystem.KEY_DIR_10; i++)
			{
				app.monster_dat_tbl[idx][i] = app.monster_dat_tbl_uni[tag][i];
			}
		}
	}
	/// <summary>
	/// Areas below 9 are the player side: this returns the first player slot standing there, or -1
	/// if none. Areas 9 and up map through area_emy_idx_tbl to the enemy held there, which may
	/// itself be -1.
	/// </summary>
	private int area_chr_idx_get(gameSystem.GameLib app, int area)
	{
		int result = -1;
		if (area < 9)
		{
			for (int i = 0; i < app.btl_ply_max; i++)
			{
				if (area == (int)app.btl_chr_area[i])
				{
					result = i;
					break;
				}
			}
		}
		else
		{
			if (area >= 9)
			{
				result = app.area_emy_idx_tbl[area - 9];
			}
		}
		return result;
	}
	private int area_emy_idx_get(gameSystem.GameLib app, int area)
	{
		return this.area_emy_idx_get_sub(app, area, 0);
	}
	/// <summary>
	/// Enemy areas from 9 up to KEY_DIR_6 map through area_emy_idx_tbl. A player area returns the
	/// area number itself unless mode is 2. Anything else gives btl_ply_max in mode 0 and -1
	/// otherwise; for example area 3 in mode 2 returns -1.
	/// </summary>
	private int area_emy_idx_get_sub(gameSystem.GameLib app, int area, int mode)
	{
		if (area >= 9 && area < gameSystem.KEY_DIR_6)
		{
			return app.area_emy_idx_tbl[area - 9];
		}
		if (area < 9 && mode != 2)
		{
			return area;
		}
		if (mode == 0)
		{
			return app.btl_ply_max;
		}
		return -1;
	}
	/// <summary>
	/// Player areas always count as occupied (1). An enemy area returns 1 if area_emy_idx_tbl holds
	/// an enemy and 0 if not. In mode 2 it returns the enemy index, or -1 for an empty area.
	/// </summary>
	private int area_chr_chk(gameSystem.GameLib app, int area, int mode)
	{
		int result = 0;
		if (mode == 2)
		{
			result = -1;
		}
		if (area >= 9)
		{
			if (app.area_emy_idx_tbl[area - 9] != -1)
			{
				result = 1;
				if (mode == 2)
				{
					result = app.area_emy_idx_tbl[area - 9];
				}
			}
			return result;
		}
		return 1;
	}
	/// <summary>
	/// Starts the normal-attack effect on target tag_idx - 1, so tag_idx is one-based. A player's
	/// effect comes from their weapon type and waits atk_btl_wait + 10 frames; an enemy always gets
	/// effect 2 with a 10-frame wait. It returns btl_effect_set's result.
	/// </summary>
	private int btl_nor_atk_efe_set(gameSystem.GameLib app, int use_idx, int tag_idx)
	{
		int result = -1;
		int atkWaitAdd = 10;
		int wait = 10;
		if (use_idx < app.btl_ply_max)
		{
			int ply = this.get_wep_type(app, (int)app.scr_hensu[269 + use_idx], 0);
			result = this.btl_effect_set(app, use_idx, tag_idx - 1, this.get_btl_atk_efe_no(app, ply), app.atk_btl_wait + atkWaitAdd, 1);
		}
		else
		{
			result = this.btl_effect_set(app, use_idx, tag_idx - 1, 2, wait, 1);
		}
		return result;
	}
	private int get_btl_atk_efe_no(gameSystem.GameLib app, int ply)
	{
		// Weapon type n selects effect efeTbl[n]; any type not below btl_ply_max falls back to
		// effect 2.
		short[] efeTbl = new short[]
		{
			4,
			5,
			6,
			7,
			8,
			2
		};
		int result = 2;
		if (ply < app.btl_ply_max)
		{
			if (ply >= app.btl_ply_max)
			{
				result = 2;
			}
			else
			{
				result = (int)efeTbl[ply];
			}
		}
		return result;
	}
	/// <summary>
	/// Empties all 200 delayed damage-sound slots (-1 means unused) and resets the slot count.
	/// </summary>
	private void dam_sound_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < 200; i++)
		{
			this.shared_data.req_dam_sound[i] = -1;
		}
		app.snd_set_idx_max = 0;
	}
	/// <summary>
	/// Counts down each pending slot once per call and plays sound 14 when a slot reaches 0. That
	/// slot then drops to -1, so it plays only once; a slot set to 3 plays on the fourth call.
	/// </summary>
	private void dam_sound_set(gameSystem.GameLib app)
	{
		for (int i = 0; i < 200; i++)
		{
			if (this.shared_data.req_dam_sound[i] >= 0)
			{
				if (this.shared_data.req_dam_sound[i] == 0)
				{
					this.snd_req_sub(app, 14, 1);
				}
				this.shared_data.req_dam_sound[i] -= 1;
			}
		}
	}
	/// <summary>
	/// Brings character idx back to life. A positive dat restores that percentage of max HP,
	/// multiplied before dividing, so max 4000 with dat 25 gives 1000. Otherwise HP is set to
	/// 12000, capped at max HP.
	/// </summary>
	private void revival_set(gameSystem.GameLib app, int idx, int dat)
	{
		if (dat > 0)
		{
			app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
		}
		else
		{
			app.btl_chr_hp[idx] = 12000;
			if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
			{
				app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
			}
		}
		app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
		// Status flags are cleared, except that the fixed mask keeps some bits of btl_chr_flg2.
		app.btl_chr_flg[idx] = 0;
		app.btl_chr_flg2[idx] &= 624952320;
		app.btl_chr_flg3[idx] = 0;
		app.btl_chr_stat[idx] = 0;
		app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * gameSystem.KEY_DIR_8;
		// The dead count drops first, and the revived character is then written at index
		// btl_chr_max - btl_chr_death - 1 of the action queue; for example 8 characters with 3
		// dead gives index 5. The backup queue gets the same slot near the end of this method.
		app.btl_chr_death--;
		app.btl_act_que_tbl[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		if (idx < app.btl_ply_max)
		{
			// A character left facing the other way is turned back 180 degrees, and its scale is
			// applied again. Player models are indexed by character number, enemy models by 8 plus
			// the enemy slot.
			if ((int)app.btl_chr_vector[idx] != 0)
			{
				app.btl_chr_vector[idx] = 0;
				this.M_postRotate2(0 + app.scr_hensu[269 + idx], 0f, 180f, 0f);
				this.M_postScale(0 + app.scr_hensu[269 + idx], (float)app.btl_chr_scale[idx, 0], (float)app.btl_chr_scale[idx, 1], (float)app.btl_chr_scale[idx, 2]);
			}
			int chrNo = app.scr_hensu[269 + idx];
			// The restored player HP is also written to the character's persistent HP value at
			// scr_hensu 394 + chrNo * 2.
			this.sint_set(app, app.scr_hensu, 394 + chrNo * 2, app.btl_chr_hp[idx]);
			app.btl_ply_death--;
		}
		else
		{
			if ((int)app.btl_chr_vector[idx] != 0)
			{
				app.btl_chr_vector[idx] = 0;
				this.M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
				this.M_postScale(8 + idx - app.btl_ply_max, (float)app.btl_chr_scale[idx, 0], (float)app.btl_chr_scale[idx, 1], (float)app.btl_chr_scale[idx, 2]);
			}
			// A revived enemy adds to the enemy count, resets its death turn and takes its
			// attribute again from column 14 of its monster data.
			app.btl_mst_max++;
			app.btl_chr_death_turn[idx - app.btl_ply_max] = 0;
			app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - app.btl_ply_max][14];
		}
		app.btl_act_que_tbl_back[app.btl_chr_max - app.btl_chr_death - 1] = (short)idx;
		this.jskill_chk(app, idx);
	}
	/// <summary>
	/// Returns 0 if character chr can use skill_no now and 1 if not. When btl_skl_use_select holds
	/// a skill, every other skill is refused before any cost check.
	/// </summary>
	private int skill_use_chk(gameSystem.GameLib app, int chr, int skill_no, int sp, int mode)
	{
		int result = 0;
		int needSp;
		if (app.btl_skl_use_select != -1 && app.btl_skl_use_select != (short)skill_no)
		{
			return 1;
		}
		if (result == 0)
		{
			// Mode 1 skips all cost checks while bcombo_ply_flg is set. Skills below 84 cost SP
			// from the sp argument. Skills 84 and up, except 149..153, cost column 0 times 100,
			// checked against scr_hensu[800 + chr]; 149..153 have no cost check.
			if (mode == 1)
			{
				if (!app.bcombo_ply_flg)
				{
					if (skill_no < 84)
					{
						needSp = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0], skill_no);
						if (sp < needSp)
						{
							result = 1;
						}
					}
					else
					{
						if (skill_no < 149 || skill_no >= 154)
						{
							needSp = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0] * 100, skill_no);
							if (app.scr_hensu[800 + chr] < needSp)
							{
								result = 1;
							}
						}
					}
				}
			}
			else
			{
				if (skill_no >= 84 && skill_no < 84)
				{
					result = 0;
				}
				else
				{
					// Outside mode 1, skills 84 and up are never usable, and lower skills are
					// checked against sp.
					if (skill_no >= 84)
					{
						result = 1;
					}
					else
					{
						if (sp < this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0], skill_no))
						{
							result = 1;
						}
					}
				}
			}
			// Mode 0 additionally accepts only skills whose type column is 6 or 8.
			if (result == 0 && mode == 0 && (int)this.skill_data_tbl[skill_no][2] != 6 && (int)this.skill_data_tbl[skill_no][2] != 8)
			{
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Fills have_item_list with the skill numbers character chr may pick, grouped by the attribute
	/// bits in zoku. A negative chr leaves the list empty.
	/// </summary>
	private void use_skill_list_set(gameSystem.GameLib app, int zoku, int chr, int mode)
	{
		int[] skillStart = new int[]
		{
			0,
			gameSystem.KEY_DIR_8,
			gameSystem.KEY_DIR_8 + 20,
			60,
			84,
			97,
			110,
			123,
			136,
			149
		};
		int[] skillCount = new int[]
		{
			gameSystem.KEY_DIR_8,
			gameSystem.KEY_DIR_8,
			gameSystem.KEY_DIR_8,
			gameSystem.KEY_DIR_12,
			13,
			13,
			13,
			13,
			13,
			13
		};
		// levelIdxTbl only covers groups 0..2, so the group numbers stored at scr_hensu 864..867 +
		// chr * 4 are used as indexes into it and must be 0..2.
		int[] levelIdxTbl = new int[]
		{
			896,
			904,
			912
		};
		int[] levelTbl = new int[]
		{
			0,
			0,
			0,
			99
		};
		app.have_item_list_max = 0;
		if (chr >= 0)
		{
			if (mode <= 2)
			{
				// Each of the three extra group slots, when set, takes that group's level, caps it
				// at the character's value at 466, 474 or 482 + chr, and adds 1. For example a
				// stored level of 4 with a cap of 3 becomes 4. The slot at 864 is not capped.
				if (app.scr_hensu[865 + chr * 4] != -1)
				{
					levelTbl[(int)app.scr_hensu[865 + chr * 4]] = (int)app.scr_hensu[(int)(levelIdxTbl[(int)app.scr_hensu[865 + chr * 4]] + chr)];
					if (levelTbl[(int)app.scr_hensu[865 + chr * 4]] > (int)app.scr_hensu[466 + chr])
					{
						levelTbl[(int)app.scr_hensu[865 + chr * 4]] = (int)app.scr_hensu[466 + chr];
					}
					levelTbl[(int)app.scr_hensu[865 + chr * 4]]++;
				}
				if (app.scr_hensu[866 + chr * 4] != -1)
				{
					levelTbl[(int)app.scr_hensu[866 + chr * 4]] = (int)app.scr_hensu[(int)(levelIdxTbl[(int)app.scr_hensu[866 + chr * 4]] + chr)];
					if (levelTbl[(int)app.scr_hensu[866 + chr * 4]] > (int)app.scr_hensu[474 + chr])
					{
						levelTbl[(int)app.scr_hensu[866 + chr * 4]] = (int)app.scr_hensu[474 + chr];
					}
					levelTbl[(int)app.scr_hensu[866 + chr * 4]]++;
				}
				if (app.scr_hensu[867 + chr * 4] != -1)
				{
					levelTbl[(int)app.scr_hensu[867 + chr * 4]] = (int)app.scr_hensu[(int)(levelIdxTbl[(int)app.scr_hensu[867 + chr * 4]] + chr)];
					if (levelTbl[(int)app.scr_hensu[867 + chr * 4]] > (int)app.scr_hensu[482 + chr])
					{
						levelTbl[(int)app.scr_hensu[867 + chr * 4]] = (int)app.scr_hensu[482 + chr];
					}
					levelTbl[(int)app.scr_hensu[867 + chr * 4]]++;
				}
				levelTbl[(int)app.scr_hensu[864 + chr * 4]] = (int)app.scr_hensu[(int)(levelIdxTbl[(int)app.scr_hensu[864 + chr * 4]] + chr)] + 1;
				// Jewel 343 raises the levels of groups 0..2 to at least KEY_DIR_ANA_ALL.
				if (this.chk_jewel_set(app, chr, 343, 0) != 0)
				{
					for (int i = 0; i < 3; i++)
					{
						if (levelTbl[i] < gameSystem.KEY_DIR_ANA_ALL)
						{
							levelTbl[i] = gameSystem.KEY_DIR_ANA_ALL;
						}
					}
				}
				// A skill j in an enabled group is listed when bit j + 1 of the character's
				// learned-skill bit field is set, its required level (column 6) is met, and its
				// type passes the mode filter. Mode 2 ignores the level and the type; mode 1 takes
				// types below 8; mode 0 takes types 6 and 8.
				for (int i = 0; i < 4; i++)
				{
					if ((zoku & 1 << i) != 0)
					{
						if (!app.battle_flg || app.sys_save[45] == 0)
						{
							int start = skillStart[i];
							int end = start + skillCount[i];
							for (int j = start; j < end; j++)
							{
								if (this.sint_bit_get(app, app.scr_hensu, 626 + chr * gameSystem.KEY_DIR_3, gameSystem.KEY_DIR_3, j + 1) != 0)
								{
									if (levelTbl[i] >= (int)this.skill_data_tbl[j][6] || mode == 2)
									{
										if (mode == 2 || (mode == 1 && (int)this.skill_data_tbl[j][2] < 8) || (mode == 0 && ((int)this.skill_data_tbl[j][2] == 6 || (int)this.skill_data_tbl[j][2] == 8)))
										{
											app.have_item_list[app.have_item_list_max] = (short)j;
											app.have_item_list_max++;
										}
									}
								}
							}
						}
						else
						{
							// In battle with sys_save[45] nonzero, each group is scanned from its
							// last skill down, which reverses the listed order.
							int end = skillStart[i] + skillCount[i];
							int start = skillStart[i];
							for (int j = end - 1; j >= start; j--)
							{
								if (this.sint_bit_get(app, app.scr_hensu, 626 + chr * gameSystem.KEY_DIR_3, gameSystem.KEY_DIR_3, j + 1) != 0)
								{
									if (levelTbl[i] >= (int)this.skill_data_tbl[j][6] || mode == 2)
									{
										if (mode == 2 || (mode == 1 && (int)this.skill_data_tbl[j][2] < 8) || (mode == 0 && ((int)this.skill_data_tbl[j][2] == 6 || (int)this.skill_data_tbl[j][2] == 8)))
										{
											app.have_item_list[app.have_item_list_max] = (short)j;
											app.have_item_list_max++;
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Modes above 2 list every learned skill from 84 to 148 with no level or type
				// filter, reversed under the same battle condition.
				if (!app.battle_flg || app.sys_save[45] == 0)
				{
					for (int j = 84; j < 149; j++)
					{
						if (this.sint_bit_get(app, app.scr_hensu, 626 + chr * gameSystem.KEY_DIR_3, gameSystem.KEY_DIR_3, j + 1) != 0)
						{
							app.have_item_list[app.have_item_list_max] = (short)j;
							app.have_item_list_max++;
						}
					}
				}
				else
				{
					for (int j = 148; j >= 84; j--)
					{
						if (this.sint_bit_get(app, app.scr_hensu, 626 + chr * gameSystem.KEY_DIR_3, gameSystem.KEY_DIR_3, j + 1) != 0)
						{
							app.have_item_list[app.have_item_list_max] = (short)j;
							app.have_item_list_max++;
						}
					}
				}
			}
		}
	}
}
