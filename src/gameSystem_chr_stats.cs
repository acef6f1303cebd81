/*
 * Polls keyboard and joystick keys through icade_key_code_tbl and turns the row that fires into a
 * button down or up event; when no row fires, it releases selected buttons whose keys are no
 * longer held. Each character stat is kept in app.scr_hensu in three layers (base, plus, adp) at
 * fixed offsets. lvup_dat_set rebuilds base from level tables, stat_add_set edits plus, and
 * all_stat_add recomputes adp from equipment and skill percents, each clamping totals.
 * now_monster_set fills app.now_monster_group_tbl with monster numbers from monster_group_tbl and
 * random rolls. monster_set then copies each filled slot's data from monster_dat_tbl2 and a file
 * read into app.any_buff, and btl_mon_name_get turns the same slots into names.
 */
using UnityEngine;
using System.Text;
using System.IO.Compression;



public partial class gameSystem
{
	
		//////////
	    // iCade
	    //////////
		private bool key_code_event_now_chk(int code)
		{
		    // Returns whether the key for code is held this frame, via Input.GetKey; codes 0 to 40
		    // each map to one key, and any other code returns false.
		    bool ret = false;
		    // Codes 0–23 are letters, 24–27 arrows (up, right, down, left), 28–31 joystick buttons
		    // 0–3, 32–33 the shifts, 34 Return and 35–40 F1–F6.
		    switch (code) {
		    case 0:
		        ret = Input.GetKey(KeyCode.W);
		        break;
		    case 1:
		        ret = Input.GetKey(KeyCode.D);
		        break;
		    case 2:
		        ret = Input.GetKey(KeyCode.X);
		        break;
		    case 3:
		        ret = Input.GetKey(KeyCode.A);
		        break;
		    case 4:
		        ret = Input.GetKey(KeyCode.Y);
		        break;
		    case 5:
		        ret = Input.GetKey(KeyCode.H);
		        break;
		    case 6:
		        ret = Input.GetKey(KeyCode.U);
		        break;
		    case 7:
		        ret = Input.GetKey(KeyCode.J);
		        break;
		    case 8:
		        ret = Input.GetKey(KeyCode.I);
		        break;
		    case 9:
		        ret = Input.GetKey(KeyCode.K);
		        break;
		    case 10:
		        ret = Input.GetKey(KeyCode.O);
		        break;
		    case 11:
		        ret = Input.GetKey(KeyCode.L);
		        break;
		    case 12:
		        ret = Input.GetKey(KeyCode.E);
		        break;
		    case 13:
		        ret = Input.GetKey(KeyCode.C);
		        break;
		    case 14:
		        ret = Input.GetKey(KeyCode.Z);
		        break;
		    case 15:
		        ret = Input.GetKey(KeyCode.Q);
		        break;
		    case 16:
		        ret = Input.GetKey(KeyCode.T);
		        break;
		    case 17:
		        ret = Input.GetKey(KeyCode.R);
		        break;
		    case 18:
		        ret = Input.GetKey(KeyCode.F);
		        break;
		    case 19:
		        ret = Input.GetKey(KeyCode.N);
		        break;
		    case 20:
		        ret = Input.GetKey(KeyCode.M);
		        break;
		    case 21:
		        ret = Input.GetKey(KeyCode.P);
		        break;
		    case 22:
		        ret = Input.GetKey(KeyCode.G);
		        break;
		    case 23:
		        ret = Input.GetKey(KeyCode.V);
		        break;
		    case 24:
		        ret = Input.GetKey(KeyCode.UpArrow);
		        break;
		    case 25:
		        ret = Input.GetKey(KeyCode.RightArrow);
		        break;
		    case 26:
		        ret = Input.GetKey(KeyCode.DownArrow);
		        break;
		    case 27:
		        ret = Input.GetKey(KeyCode.LeftArrow);
		        break;
		    case 28:
		        ret = Input.GetKey(KeyCode.JoystickButton0);
		        break;
		    case 29:
		        ret = Input.GetKey(KeyCode.JoystickButton1);
		        break;
		    case 30:
		        ret = Input.GetKey(KeyCode.JoystickButton2);
		        break;
		    case 31:
		        ret = Input.GetKey(KeyCode.JoystickButton3);
		        break;
		    case 32:
		        ret = Input.GetKey(KeyCode.LeftShift);
		        break;
		    case 33:
		        ret = Input.GetKey(KeyCode.RightShift);
		        break;
		    case 34:
		        ret = Input.GetKey(KeyCode.Return);
		        break;
		    case 35:
		        ret = Input.GetKey(KeyCode.F1);
		        break;
		    case 36:
		        ret = Input.GetKey(KeyCode.F2);
		        break;
		    case 37:
		        ret = Input.GetKey(KeyCode.F3);
		        break;
		    case 38:
		        ret = Input.GetKey(KeyCode.F4);
		        break;
		    case 39:
		        ret = Input.GetKey(KeyCode.F5);
		        break;
		    case 40:
		        ret = Input.GetKey(KeyCode.F6);
		        break;
		    }
		    return ret;
		}
		private int icade_key_idx_get()
		{
		    // Returns the index of the first table row whose key event fired, or -1 if none did.
		    // Column 3 picks the test: 0 checks key-down, anything else key-up. Only one row is
		    // reported per call, so earlier rows win.
		    int i;
		    int idx = -1;

		    // The table must end with a row whose column 0 is -1, or the scan runs past its end.
		    for (i = 0; icade_key_code_tbl[i][0] != -1; i++)
		    {
		        if (icade_key_code_tbl[i][3] == 0)
		        {
		            if (key_code_event_down_chk(icade_key_code_tbl[i][0]))
		            {
		                idx = i;
		                break;
		            }
		        }
		        else
		        {
		            if (key_code_event_up_chk(icade_key_code_tbl[i][0]))
		            {
		                idx = i;
		                break;
		            }
		        }
		    }

		    return idx;
		}
		private int icade_key_code_idx_get(int id)
		{
		    // Column 2 holds either a button number or, when bit 0x1000 is set, an index into
		    // gameLibWork.sys_save whose value is the button number; for example 0x1005 returns
		    // sys_save[5].
		    int work = icade_key_code_tbl[id][2];
		    if ((work & 0x1000) != 0) 
			{
		        work &= 0x0fff;
		        work = gameLibWork.sys_save[work];
		    }
		    return work;
		}
		private void icade_key_err_release_chk()
		{
		    int i, code, bpos, not_pos_bit, release_bit;

		    // A bit in not_pos_bit marks a button that some row found still held, and it blocks
		    // later rows from putting that bit into release_bit. A button mapped to several keys
		    // is therefore released only if none of its scanned keys is held.
		    not_pos_bit = release_bit = 0;
		    for (i = 0; icade_key_code_tbl[i][0] != -1; i++)
		    {
		        // Only rows with column 1 equal to 1 (up rows) and column 3 equal to 1 (key-up
		        // trigger) take part.
		        if (icade_key_code_tbl[i][1] != 1 || icade_key_code_tbl[i][3] != 1) continue;

		        code = icade_key_code_idx_get(i);
		        int type = icade_key_code_tbl[i][4];
		        // Skips buttons that are not selected, or whose icade_button_type mask lacks the
		        // bit for this row's type in column 4.
		        if (!icade_button_selected[code] || ((icade_button_type[code] & (1 << type)) == 0)) continue;
		        
		        bpos = 1 << code;
		        if ((not_pos_bit & bpos) == 0 && !key_code_event_now_chk(icade_key_code_tbl[i][0]))
		        {
		            // The type kept is that of the last row that marks a release before
		            // icade_buttonUp runs.
		            icade_button_type_now = (short)type;
		            release_bit |= bpos;
		        }
		        else
		        {
		            not_pos_bit |= bpos;
		            release_bit &= ~bpos;
		        }
		    }
		    if (release_bit != 0)
		    {
		        // Only button numbers below KEY_DIR_0 are released; higher bits in release_bit are
		        // ignored.
		        for (i = 0; i < KEY_DIR_0; i++)
		        {
		            if ((release_bit & (1 << i)) != 0)
					{
		                icade_buttonUp(1 << i);
					}
		        }
		    }
		}
		public void icade_key_event_chk()
		{
		    // Each call handles at most one event. A fired row sends its button as bit 1 << code,
		    // with column 1 equal to 0 meaning down and any other value up. When nothing fires,
		    // the held-key release check runs instead, and icade_active ends up true after every
		    // call.
		    int idx = icade_key_idx_get();
		    if (idx >= 0)
		    {
		        int code = icade_key_code_idx_get(idx);

		        icade_button_type_now = icade_key_code_tbl[idx][4];
		        if (icade_key_code_tbl[idx][1] == 0)
		        {
		            icade_buttonDown(1 << code);
		        }
		        else
		        {
		            icade_buttonUp(1 << code);
		        }
		    }
		    else
		        icade_key_err_release_chk();

		    if (!icade_active)
		    {
		        icade_active = true;
		    }
		}
	
		/////////////////
		//system
		////////////////
		private void id_drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
		{
		    // Indices at or above SYS_KEY_BUTTON_ON draw nothing. Otherwise the source cell is
		    // located in a grid map_cel_line_x cells wide with square cells of map_cel_size; for
		    // example, 16 cells per line and size 32 put idx 18 at column 2, row 1, offset (64,
		    // 32).
		    if (idx >= SYS_KEY_BUTTON_ON) return;

		    int offx = (((idx % app.map_cel_line_x)) * app.map_cel_size);
		    int offy = (((idx / app.map_cel_line_x)) * app.map_cel_size);
		    this.drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, offx, offy, app.map_cel_size, app.map_cel_size, 1);
		}
		private int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv)
		{
		    // Base value of stat get_stat for character idx at level lv: the stat_tbl value times
		    // the LevelUpParamTable percent picked by the character's rank for that stat, plus
		    // chr_stat_hosei. Integer division truncates, so 120 * 110 / 100 gives 132.
		    int ret;
		    if (lv < 99)
		    {
		        ret = this.stat_tbl[lv][get_stat] * this.LevelUpParamTable[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
		    }
		    else
		    {
		        // From lv 99 upward, row 98 is reused and a flat per-level bonus is added on top.
		        ret = this.stat_tbl[98][get_stat] * this.LevelUpParamTable[this.chr_up_rank[idx][get_stat]] / 100 + this.chr_stat_hosei[idx][get_stat];
		        if (get_stat == 0)
		        {
		            // The bonus counts lv 99 as one step, so lv 100 adds (100 + 1 - 99) * 50 = 100
		            // to stat 0; stat 1 gets 7 per step and the others 2.
		            ret += (lv + 1 - 99) * 50;
		        }
		        else if (get_stat == 1)
		        {
		            ret += (lv + 1 - 99) * 7;
		        }
		        else
		        {
		            ret += (lv + 1 - 99) * 2;
		        }
		    }
		    return ret;
		}
		private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
		{
		    // Rebuilds all six base stats of character idx from its level at scr_hensu[770 + idx].
		    // Each base write is followed by stat_add_set in mode 1 with 0, which reclamps the
		    // totals and reruns all_stat_add. Stat 0 uses two slots through sint_set at 410 + idx
		    // * 2; the others are single shorts.
		    this.sint_set(app, app.scr_hensu, 410 + idx * 2, this.lv_base_data_get(app, 0, idx, (int)app.scr_hensu[770 + idx]));
			this.stat_add_set(app, idx, 0, 0, 1);
		    app.scr_hensu[434 + idx] = (short)this.lv_base_data_get(app, 1, idx, (int)app.scr_hensu[770 + idx]);
			this.stat_add_set(app, idx, 1, 0, 1);
		    app.scr_hensu[490 + idx] = (short)this.lv_base_data_get(app, 2, idx, (int)app.scr_hensu[770 + idx]);
			this.stat_add_set(app, idx, 2, 0, 1);
		    app.scr_hensu[506 + idx] = (short)this.lv_base_data_get(app, 3, idx, (int)app.scr_hensu[770 + idx]);
			this.stat_add_set(app, idx, 3, 0, 1);
		    app.scr_hensu[514 + idx] = (short)this.lv_base_data_get(app, 4, idx, (int)app.scr_hensu[770 + idx]);
			this.stat_add_set(app, idx, 4, 0, 1);
		    app.scr_hensu[522 + idx] = (short)this.lv_base_data_get(app, 5, idx, (int)app.scr_hensu[770 + idx]);
			this.stat_add_set(app, idx, 5, 0, 1);
			
		    // The value at 394 is filled from chr_para_get(..., 8), and 426 from the sum of the
		    // three stat 1 layers (434 base, 578 plus, 762 adp).
		    this.sint_set(app, app.scr_hensu, 394 + idx * 2, this.chr_para_get(app, idx, 8));
		    app.scr_hensu[426 + idx] = (short)(app.scr_hensu[434 + idx] + app.scr_hensu[578 + idx] + app.scr_hensu[762 + idx]);
		    // Sets the next-level amount at 778 + idx * 2: from ply_next_lv by level below 98,
		    // from ply_next_lv2 in 100-level bands from 98 to 997, and 0 from 998 up. exp_flg 0
		    // adds, 2 overwrites, and any other value leaves it alone in the first two ranges.
		    if (app.scr_hensu[770 + idx] < 98)
		    {
		        if (exp_flg == 0)
		        {
		            this.sint_add(app, app.scr_hensu, 778 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[770 + idx]]);
		        }
		        else if (exp_flg == 2)
		        {
		            this.sint_set(app, app.scr_hensu, 778 + idx * 2, this.ply_next_lv[(int)app.scr_hensu[770 + idx]]);
		        }
		    }
		    else if (app.scr_hensu[770 + idx] < 998)
		    {

		        // C# division truncates toward zero, so level 98 gives (98 - 99) / 100 = 0 and
		        // level 250 gives 1; n is then clamped to the bounds of ply_next_lv2.
		        int n = (app.scr_hensu[770 + idx] - 99) / 100;
		        if (n < 0) n = 0;
		        else if (n >= this.ply_next_lv2.Length) n = this.ply_next_lv2.Length - 1;

		        if (exp_flg == 0)
		        {
		            this.sint_add(app, app.scr_hensu, 778 + idx * 2, this.ply_next_lv2[n]);
		        }
		        else if (exp_flg == 2)
		        {
		            this.sint_set(app, app.scr_hensu, 778 + idx * 2, this.ply_next_lv2[n]);
		        }
		    }
		    else
		    {
		        this.sint_set(app, app.scr_hensu, 778 + idx * 2, 0);
		    }
		}
		private void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode)
		{
		    // Recomputes the adp layer of each stat for chr as a percent of base + plus. Percents
		    // start from the equ_up_stat_tbl rows of equipment in the first three soubi_idx_tbl
		    // slots (item numbers 90 to 378 only). get_skill_per_up then adjusts them, and each is
		    // floored at -100.
		    int i, j, point, kosuu;
		    int[] skill_adp = new int[8];
			// The same index in the three address tables names one stat's adp, plus and base
			// offsets. Stat 0 takes two slots per character (offset + chr * 2), and every other
			// stat takes one (offset + chr).
			int[] adr_stat_adp = new int[]
			{
			    746,
			    762,
			    928,
			    936,
			    952,
			    944
			};
			int[] adr_stat_plus = new int[]
			{
			    562,
			    578,
			    586,
			    594,
			    610,
			    602,
			    968,
			    976
			};
			int[] adr_stat_base = new int[]
			{
			    410,
			    434,
			    490,
			    506,
			    514,
			    522
			};
		    kosuu = 3;
		    for (i = 0; i < 8; i++)
			{
		        skill_adp[i] = 0;
			}
		    for (i = 0; i < kosuu; i++)
		    {
		        if (app.scr_hensu[this.soubi_idx_tbl[i] + chr] >= 90 && app.scr_hensu[this.soubi_idx_tbl[i] + chr] < 379)
		        {
		            for (j = 0; j < 8; j++)
		            {
		                // The item number minus 90 selects the table row, so item 95 reads row 5;
		                // all eight percent columns accumulate across the equipped items.
		                skill_adp[j] += this.equ_up_stat_tbl[app.scr_hensu[this.soubi_idx_tbl[i] + chr] - 90][j];
		            }
		        }
		    }
		    this.get_skill_per_up(app, chr, skill_adp);
		    for (i = 0; i < 8; i++)
		    {
		        if (skill_adp[i] < -100)
		        {
		            skill_adp[i] = -100;
		        }
		        // Percents 6 and 7 get the -100 floor but are not turned into stats here.
		        if (i >= 6) continue;
		        if (i == 0)
		        {
		            // For example, base 1000 plus 200 with a percent of 15 gives adp 1200 * 15 /
		            // 100 = 180.
		            point = this.sint_get(app, app.scr_hensu, adr_stat_base[i] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[i] + chr * 2);
		            this.sint_set(app, app.scr_hensu, adr_stat_adp[i] + chr * 2, point * skill_adp[i] / 100);
		        }
		        else
		        {
		            point = app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr];
		            app.scr_hensu[adr_stat_adp[i] + chr] = (short)(point * skill_adp[i] / 100);
		        }

		        if (i == 0)
		        {
		            point = chr_para_get(app, chr, 8);
		            // If chr_para_get(..., 8) exceeds 99999, adp is set to 99999 minus base +
		            // plus.
		            if (point > 99999)
		            {
		                this.sint_set(app, app.scr_hensu, adr_stat_adp[i] + chr * 2, 99999 - (this.sint_get(app, app.scr_hensu, adr_stat_base[i] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[i] + chr * 2)));
		            }
		            // Only with hp_mode 0 is the value at 394 lowered to chr_para_get(..., 8) when
		            // it is larger; other hp_mode values leave it.
		            if (hp_mode == 0 && chr_para_get(app, chr, 8) < chr_para_get(app, chr, 6))
		            {
		                this.sint_set(app, app.scr_hensu, 394 + chr * 2, chr_para_get(app, chr, 8));
		            }
		            continue;
		        }
		        if (i == 1)
		        {
		            // Stat 1 is capped at 9999 by trimming adp, and with hp_mode 0 the value at
		            // 426 is lowered to the new total.
		            point = app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr] + app.scr_hensu[adr_stat_adp[i] + chr];
		            if (point > 9999)
		            {
		                app.scr_hensu[adr_stat_adp[i] + chr] = (short)(9999 - (app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr]));
		            }
		            if (hp_mode == 0 && (app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr] + app.scr_hensu[adr_stat_adp[i] + chr]) < app.scr_hensu[426 + chr])
		            {
		                app.scr_hensu[426 + chr] = (short)(app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr] + app.scr_hensu[adr_stat_adp[i] + chr]);
		            }
		            continue;
		        }
		        // Stats 2 to 5 are only capped at 9999, again by trimming adp.
		        point = app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr] + app.scr_hensu[adr_stat_adp[i] + chr];
		        if (point > 9999)
		        {
		            app.scr_hensu[adr_stat_adp[i] + chr] = (short)(9999 - (app.scr_hensu[adr_stat_base[i] + chr] + app.scr_hensu[adr_stat_plus[i] + chr]));
		        }
		    }
		}
		private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
		{
		    // Changes stat idx for chr, and does nothing when idx is 6 or more. Mode 0 sets plus
		    // to num. Mode 1 adds num, trims base if base + plus tops the cap, and reruns
		    // all_stat_add. Any other mode rebuilds base from level, but only for idx above 1. The
		    // three-layer total is then capped (99999 for stat 0, 9999 otherwise) by lowering
		    // base, and for stats 0 and 1 the value at 394 or 426 is lowered to that total.
		    int work;
			int[] adr_stat_adp = new int[]
			{
			    746,
			    762,
			    928,
			    936,
			    952,
			    944
			};
			int[] adr_stat_plus = new int[]
			{
			    562,
			    578,
			    586,
			    594,
			    610,
			    602
			};
			int[] adr_stat_base = new int[]
			{
			    410,
			    434,
			    490,
			    506,
			    514,
			    522
			};
		    if (idx >= 6)
			{
		        return;
			}
		    if (mode == 0)
		    {
		        if (idx == 0)
		        {
		            this.sint_set(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2, num);
		        }
		        else
		        {
		            app.scr_hensu[adr_stat_plus[idx] + chr] = (short)num;
		        }
		    }
		    else if (mode == 1)
		    {
		        if (idx == 0)
		        {
		            this.sint_add(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2, num);
		            work = this.sint_get(app, app.scr_hensu, adr_stat_base[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2);
		            if (work > 99999)
		            {
		                this.sint_set(app, app.scr_hensu, adr_stat_base[idx] + chr * 2, 99999 - this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2));
		            }
		        }
		        else
		        {
		            app.scr_hensu[adr_stat_plus[idx] + chr] += (short)num;
		            work = app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr];
		            if (work > 9999)
		            {
		                app.scr_hensu[adr_stat_base[idx] + chr] = (short)(9999 - app.scr_hensu[adr_stat_plus[idx] + chr]);
		            }
		        }
		        // all_stat_add runs only in mode 1, so adp is refreshed for every stat after plus
		        // changes this way.
		        this.all_stat_add(app, chr, 0);
		    }
		    else
		    {
		        if (idx > 1)
		        {
		            app.scr_hensu[adr_stat_base[idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[770 + chr]);
		        }
		    }
		    if (idx == 0)
		    {
		        // For example, stat 1 with base 9000, plus 800 and adp 500 totals 10300, so base
		        // becomes 9999 - 1300 = 8699.
		        work = this.sint_get(app, app.scr_hensu, adr_stat_base[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_adp[idx] + chr * 2);
		        if (work > 99999)
		        {
		            this.sint_set(app, app.scr_hensu, adr_stat_base[idx] + chr * 2, 99999 - (this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_adp[idx] + chr * 2)));
		        }
		        if (this.sint_get(app, app.scr_hensu, adr_stat_base[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_adp[idx] + chr * 2) < this.sint_get(app, app.scr_hensu, 394 + chr * 2))
		        {
		            this.sint_set(app, app.scr_hensu, 394 + chr * 2, this.sint_get(app, app.scr_hensu, adr_stat_base[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_adp[idx] + chr * 2));
		        }
		    }
		    else if (idx == 1)
		    {
		        work = app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr];
		        if (work > 9999)
		        {
		            app.scr_hensu[adr_stat_base[idx] + chr] = (short)(9999 - (app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr]));
		        }
		        if (app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr] < app.scr_hensu[426 + chr])
		        {
		            app.scr_hensu[426 + chr] = (short)(app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr]);
		        }
		    }
		    else
		    {
		        work = app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr];
		        if (work > 9999)
		        {
		            app.scr_hensu[adr_stat_base[idx] + chr] = (short)(9999 - (app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr]));
		        }
		    }
		}
		private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
		{
			// Mode 0 returns the stored three-layer total. Any other mode returns the
			// level-derived base plus the plus layer, leaving out adp and ignoring the stored
			// base.
			int[] adr_stat_adp = new int[]
			{
			    746,
			    762,
			    928,
			    936,
			    952,
			    944
			};
			int[] adr_stat_plus = new int[]
			{
			    562,
			    578,
			    586,
			    594,
			    610,
			    602
			};
			int[] adr_stat_base = new int[]
			{
			    410,
			    434,
			    490,
			    506,
			    514,
			    522
			};
		    if (mode == 0)
		    {
		        if (idx == 0)
		        {
		        return this.sint_get(app, app.scr_hensu, adr_stat_base[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2) + this.sint_get(app, app.scr_hensu, adr_stat_adp[idx] + chr * 2);
		        }
		        return app.scr_hensu[adr_stat_base[idx] + chr] + app.scr_hensu[adr_stat_plus[idx] + chr] + app.scr_hensu[adr_stat_adp[idx] + chr];
		    }
		    if (idx == 0)
		    {
		        return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[770 + chr]) + this.sint_get(app, app.scr_hensu, adr_stat_plus[idx] + chr * 2);
		    }
		    return this.lv_base_data_get(app, idx, chr, (int)app.scr_hensu[770 + chr]) + app.scr_hensu[adr_stat_plus[idx] + chr];
		}
		private void one_btl_mon_name_get(gameSystem.GameLib app, int tbl_idx, StringBuilder name)
		{
		    // Appends to name rather than replacing it, taking monster_name_tbl when
		    // gameSystem.japan is set and e_monster_name_tbl otherwise; callers clear the builder
		    // first.
		    if (gameSystem.japan)
		    {
		        name.Append(gameSystem.monster_name_tbl[tbl_idx]);
		    }
		    else
		    {
		        name.Append(gameSystem.e_monster_name_tbl[tbl_idx]);
		    }
		}
		private void btl_mon_name_get(gameSystem.GameLib app, int tbl_idx)
		{
		    int i, j, n;
		    System.Text.StringBuilder work_name = new System.Text.StringBuilder();
		    // Names are packed: slots holding -1 are skipped, so groups {3, -1, 7} put the names
		    // of 3 and 7 at btl_mon_name[0] and [1]. Entries after the last filled slot keep their
		    // earlier values.
		    n = 0;
		    for (i = 0; i < 6; i++)
			{
		        if (i < 6 && app.now_monster_group_tbl[i] >= 0)
		        {
		            j = app.now_monster_group_tbl[i];
		            if (j >= 0)
		            {
		                work_name.Length = 0;

		                this.one_btl_mon_name_get(app, j, work_name);
		                app.btl_mon_name[n] = work_name.ToString();
		                n++;
		            }
		        }
			}
		}
		private void monster_skill_tbl_set(gameSystem.GameLib app, int chr_idx, int tbl_idx, int max)
		{
		    // Copies the first max skills of row tbl_idx to enemy chr_idx, and any value of 0x130
		    // or above becomes 0.
		    for (int skillIdx = 0; skillIdx < max; skillIdx++)
		    {
		        app.btl_emy_skill[chr_idx][skillIdx] = this.monster_skill_tbl[tbl_idx][skillIdx];
		        if (app.btl_emy_skill[chr_idx][skillIdx] >= 0x130)
		        {
		            app.btl_emy_skill[chr_idx][skillIdx] = 0;
		        }
		    }
		}
		private void now_monster_set(gameSystem.GameLib app, int tbl_idx)
		{
		    // Builds the current enemy group in six slots, with -1 marking empty ones. For tbl_idx
		    // below 120 the group is rolled: a count between columns 4 and 5, each member taken
		    // from columns 0 to 3 with 40/26/24/10 percent odds, then extra entries of two kinds
		    // that may fill free slots. A higher tbl_idx copies the table row as it is.
		    int i, j, cnt, rnd, sz, k, idx, nakama_no, iwa_hai, loop_cnt;
		    short[] brr = new short[9];
		    short rr = 0;
		    // dp0_kibako and dp0_iwa are percent chances per extra entry. Each rises with
		    // all_ace_soubi_chk for items 371 and 372, and scr_hensu[317] of 116/117 or 118/119
		    // forces one of them to 100.
		    short dp0_kibako = 10;
		    short dp0_iwa = KEY_DIR_0;
		    int dp_chr = 0;
		    // dp_chr counts the extras added; the second kind is added only while dp_chr is below
		    // 4, and the first kind has no such limit.
		    int dp_chr_max = 4;
		    dp0_kibako += (short)(this.all_ace_soubi_chk(app, 371, 1) * KEY_DIR_13);
		    dp0_iwa = (short)(dp0_iwa + this.all_ace_soubi_chk(app, 372, 1) * KEY_DIR_13);
		    if (app.scr_hensu[317] == 116 || app.scr_hensu[317] == 117)
		    {
		        dp0_kibako = 100;
		    }
		    else if (app.scr_hensu[317] == 118 || app.scr_hensu[317] == 119)
		    {
		        dp0_iwa = 100;
		    }
		    app.emy_takara_num = app.emy_iwa_num = 0;
		    for (i = 0; i < 6; i++)
			{
		        app.now_monster_group_tbl[i] = -1;
		        app.mon_set_area_tbl[i] = -1;
			}
		    iwa_hai = 0;
		    if (tbl_idx < 120)
		    {
		        if (this.monster_group_tbl[tbl_idx][5] == this.monster_group_tbl[tbl_idx][4])
		        {
		            cnt = this.monster_group_tbl[tbl_idx][5];
		        }
		        else
		        {
		            // For example, columns 4 = 2 and 5 = 4 give NextRandom % 3 + 2, a count from 2
		            // to 4.
		            cnt = this.NextRandom(app) % (int)(this.monster_group_tbl[tbl_idx][5] - this.monster_group_tbl[tbl_idx][4] + 1) + this.monster_group_tbl[tbl_idx][4];
		        }
		        // Column 6 names a member limited to column 7 picks when neither is -1. Once j
		        // reaches that limit, further rolls of it leave i unchanged, so the slot is
		        // rerolled.
		        nakama_no = this.monster_group_tbl[tbl_idx][6];
		        loop_cnt = 0;
		        j = 0;
		        i = 0;
		        while (i < cnt)
		        {
		            rnd = this.NextRandom(app) % 100;
		            if (rnd < 0x28)
		            {
		                app.now_monster_group_tbl[i + iwa_hai] = this.monster_group_tbl[tbl_idx][0];
		            }
		            else if (rnd < 66)
		            {
		                app.now_monster_group_tbl[i + iwa_hai] = this.monster_group_tbl[tbl_idx][1];
		            }
		            else if (rnd < 90)
		            {
		                app.now_monster_group_tbl[i + iwa_hai] = this.monster_group_tbl[tbl_idx][2];
		            }
		            else
		            {
		                app.now_monster_group_tbl[i + iwa_hai] = this.monster_group_tbl[tbl_idx][3];
		            }
		            // A roll of -1 also leaves i unchanged, so the same slot is rolled again.
		            if (app.now_monster_group_tbl[i + iwa_hai] != -1)
		            {
		                if (nakama_no != -1 && this.monster_group_tbl[tbl_idx][7] != -1 && nakama_no == app.now_monster_group_tbl[i + iwa_hai])
		                {
		                    if (j < this.monster_group_tbl[tbl_idx][7])
		                    {
		                        // rr counts the distinct monster numbers recorded in brr, which
		                        // holds nine entries.
		                        for (k = 0; k < 9; k++)
		                        {
		                            if (brr[k] == app.now_monster_group_tbl[i + iwa_hai])
		                            {
		                                break;
										}
									}
		                        if (k == 9)
		                        {
		                            brr[rr++] = app.now_monster_group_tbl[i + iwa_hai];
		                        }
		                        j++;
		                        i++;
		                    }
		                }
		                else
		                {
		                    for (k = 0; k < 9; k++)
		                    {
		                        if (brr[k] == app.now_monster_group_tbl[i + iwa_hai])
		                        {
		                            break;
		                        }
		                    }
		                    if (k == 9)
		                    {
		                        brr[rr++] = app.now_monster_group_tbl[i + iwa_hai];
		                    }
		                    i++;
		                }
		            }
		            loop_cnt++;
		            // After 201 passes, slot 0 is overwritten with KEY_DIR_18, i advances once and
		            // rolling stops, so a group whose rolls keep failing still ends.
		            if (loop_cnt > 200)
		            {
		                app.now_monster_group_tbl[0 + iwa_hai] = KEY_DIR_18;
		                i++;
		                break;
		            }
		        }
		        // Extras are tried only while the group has fewer than six members and fewer than
		        // six distinct kinds, and only when it has more than one member unless the chance
		        // was forced to 100.
		        if (i < 6 && rr < 6)
		        {
		            if (i > 1 || dp0_kibako == 100)
		            {
		                idx = this.haichi_kibako_idx(app);
		                for (j = 0; j < app.emy_takara_num; j++)
		                {
		                    if (this.NextRandom(app) % 100 < dp0_kibako)
		                    {
		                        sz = idx;
		                        if (idx >= 0)
		                        {
		                            if (i < 6)
		                            {
		                                k = 0;
		                                // Starting from idx, each step has a 75% chance to stop
		                                // and otherwise lowers sz by one, for at most idx steps
		                                // and never below 0. For example, idx 3 stays 3 with 75%
		                                // chance and becomes 2 with about 19%.
		                                while (k < idx)
		                                {
		                                    if (this.NextRandom(app) % 100 < 75)
		                                    {
		                                        break;
		                                    }
		                                    if (sz == 0)
		                                    {
		                                        break;
		                                    }
		                                    sz--;
		                                    k++;
		                                }
		                                sz += 150;
		                                // The result is offset by 150, and with KEY_DIR_13 percent
		                                // chance by 6 more, so sz 2 becomes 152 or 158.
		                                if (this.NextRandom(app) % 100 < KEY_DIR_13)
		                                {
		                                    sz += 6;
										}
		                                app.now_monster_group_tbl[i + iwa_hai] = (short)sz;
		                                // Each extra counts toward i, rr and dp_chr, and the i < 6
		                                // test keeps the writes inside the six slots.
		                                i++;
		                                rr += 1;
		                                dp_chr++;
		                            }
		                        }
		                    }
		                }
		            }
		        }
		        if (i < 6 && rr < 6)
		        {
		            if (i > 1 || dp0_iwa == 100)
		            {
		                idx = this.haichi_iwa_idx(app);
		                for (j = 0; j < app.emy_iwa_num; j++)
		                {
		                    if (this.NextRandom(app) % 100 < dp0_iwa && dp_chr < dp_chr_max)
		                    {
		                        sz = idx;
		                        if (idx >= 0)
		                        {
		                            if (i < 6)
		                            {
		                                k = 0;
		                                while (k < idx)
		                                {
		                                    if (this.NextRandom(app) % 100 < 75)
		                                    {
		                                        break;
		                                    }
		                                    if (sz == 0)
		                                    {
		                                        break;
		                                    }
		                                    sz--;
		                                    k++;
		                                }
		                                // The second kind is offset by 162 and has no extra roll.
		                                sz += 162;
		                                app.now_monster_group_tbl[i + iwa_hai] = (short)sz;
		                                i++;
		                                rr += 1;
		                                dp_chr++;
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		    else
		    {
		        // The whole row is copied, so its length must fit now_monster_group_tbl; slots
		        // past it stay -1 from the reset above.
		        int group_len = this.monster_group_tbl[tbl_idx].Length;
		        for (i = 0; i < group_len; i++)
		        {
		            app.now_monster_group_tbl[i + iwa_hai] = this.monster_group_tbl[tbl_idx][i];
		        }
		    }
		}
		private void shoukan_mon_set(gameSystem.GameLib app, int mon_no)
		{
			// Reads file set1_ numbered by KEY_DIR_11 into app.any_buff. Its first two bytes and
			// next two bytes are 16-bit values, low byte first, and i (the second) is the number
			// of four-byte values stored per monster from byte 4 on. Row 6 of monster_dat_tbl_uni
			// gets columns 0–6 from monster_dat_tbl2, then monster mon_no's values.
			string str1 = string.Format("set1_{0:D3}", KEY_DIR_11);
		    int siz = this.file_read(str1, app.any_buff, 0, 524288);
		    int idx, j, sjmp;
		    int k = (int)((app.any_buff[1] & 0xff) << 8 | (int)(app.any_buff[0] & 0xff));
		    int i = (int)((app.any_buff[3] & 0xff) << 8 | (int)(app.any_buff[2] & 0xff));
		    idx = mon_no;
		    for (j = 0; j <= 6; j++)
		    {
		        app.monster_dat_tbl_uni[6][j] = (int)this.monster_dat_tbl2[idx][j];
		    }
		    for (j = 0; j < i; j++)
		    {
		        // For example, with i = 10, mon_no 3 and j 0, the record starts at 4 + 30 * 4 =
		        // 124.
		        sjmp = 4 + (idx * i + j) * 4;
		        // The four bytes are combined lowest first: the byte at sjmp unshifted, the next
		        // shifted by 8, then by KEY_DIR_4 and by KEY_DIR_12.
		        app.monster_dat_tbl_uni[6][7 + j] = (int)((app.any_buff[sjmp + 3] & 0xff) << gameSystem.KEY_DIR_12 | (app.any_buff[sjmp + 2] & 0xff) << gameSystem.KEY_DIR_4 | (app.any_buff[sjmp + 1] & 0xff) << 8 | (app.any_buff[sjmp] & 0xff));
		    }
		}
		private void monster_set(gameSystem.GameLib app, int tbl_idx)
		{
		    // Packs the filled group slots into consecutive rows of app.monster_dat_tbl, since cnt
		    // counts only slots that are not -1, so enemy row n is the nth filled slot. Each row
		    // takes monster_dat_tbl2 columns 0–6, and btl_emy_lv takes column 5. Rows 0–6 of
		    // monster_dat_tbl_uni are then filled the same way for the monsters listed in
		    // emy_nakama_yobu_tbl.
		    int i, idx, j, set_no, cnt, wrk_size, sjmp, one_siz, uni_cnt;
			string str1 = string.Format("set1_{0:D3}", KEY_DIR_11);
		    wrk_size = this.file_read(str1, app.any_buff, 0, 524288);
		    one_siz = (int)((app.any_buff[1] & 0xff) << 8 | (int)(app.any_buff[0] & 0xff));
		    // uni_cnt, the second header value, sets how many four-byte values each monster has
		    // and so the stride used to find a monster's record.
		    uni_cnt = (int)((app.any_buff[3] & 0xff) << 8 | (int)(app.any_buff[2] & 0xff));
		    cnt = 0;
		    for (i = 0; i < 6; i++)
		    {
		        idx = app.now_monster_group_tbl[i];
		        if (idx >= 0)
		        {
		            for (j = 0; j <= 6; j++)
		            {
		                app.monster_dat_tbl[cnt][j] = this.monster_dat_tbl2[idx][j];
		            }
					app.btl_emy_lv[cnt] = this.monster_dat_tbl2[idx][5];
		            for (j = 0; j < uni_cnt; j++)
		            {
		                sjmp = 4 + (idx * uni_cnt + j) * 4;
		                app.monster_dat_tbl[cnt][7 + j] = (int)((app.any_buff[sjmp + 3] & 0xff) << gameSystem.KEY_DIR_12 | (app.any_buff[sjmp + 2] & 0xff) << gameSystem.KEY_DIR_4 | (app.any_buff[sjmp + 1] & 0xff) << 8 | (app.any_buff[sjmp] & 0xff));
		            }
		            cnt++;
		        }
		    }
		    for (i = 0; i < 7; i++)
		    {
		        // Only the odd positions of emy_nakama_yobu_tbl (1, 3, …, 13) are read as monster
		        // numbers.
		        set_no = this.emy_nakama_yobu_tbl[i * 2 + 1];
		        for (j = 0; j <= 6; j++)
		        {
		            app.monster_dat_tbl_uni[i][j] = (int)this.monster_dat_tbl2[set_no][j];
		        }
		        for (j = 0; j < uni_cnt; j++)
		        {
		            sjmp = 4 + (set_no * uni_cnt + j) * 4;
		            app.monster_dat_tbl_uni[i][7 + j] = (int)((app.any_buff[sjmp + 3] & 0xff) << gameSystem.KEY_DIR_12 | (app.any_buff[sjmp + 2] & 0xff) << gameSystem.KEY_DIR_4 | (app.any_buff[sjmp + 1] & 0xff) << 8 | (app.any_buff[sjmp] & 0xff));
		        }
		    }
		}
}
