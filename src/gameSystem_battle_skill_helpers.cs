/*
 * Battle helpers on the shared gameSystem class that read and change the GameLib state passed in
 * as app. They work out skill hit counts from skill_data_tbl columns and HP/SP digits, build a
 * character's usable element list, keep the item cursor in range after the list is rebuilt, and
 * count owned and equipped items. They also drive Unity animations and put alpha, positions and
 * rotations back after a skill. A one-time chart screen swaps btl_pha out and later restores it,
 * and enemy counts and targets are refreshed. Character arrays hold players first (below
 * btl_ply_max), then enemies up to btl_chr_max; the head of btl_act_que_tbl decides which side
 * acts.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Starts from skill column 11, or column 12 when the row of app.skillIdxSta (not skl_no) has
	/// KEY_DIR_11 in column 8. Column 8 of skl_no then picks a rule that adds to or replaces that
	/// value.
	/// </summary>
	int skl_atk_num_get(GameLib app, int skl_no, int hp, int sp) {
		int num = skill_data_tbl[skl_no][11];
		if(skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11) {
			num = skill_data_tbl[skl_no][12];
		}
		// Type 122 in column 8 or 9 adds NextRandom(app) mod (column 13 + 1); for example, a draw
		// of 10 with column 13 = 3 adds 2.
		if(skill_data_tbl[skl_no][8] == 122 || skill_data_tbl[skl_no][9] == 122) {
			num += NextRandom(app)%(skill_data_tbl[skl_no][13]+1);
		}
		else if(skill_data_tbl[skl_no][8] == 172) {
			// Type 172 takes decimal digits of hp, with column 11 choosing the formula. For hp =
			// 1234: mode 0 gives 4; mode 1 gives 34/10 = 3, /2 = 1, +1 = 2; mode 2 gives 3; mode 4
			// gives 2 + 3 = 5; the default gives 3 + 4 = 7.
			if(skill_data_tbl[skl_no][11] == 0) {
				num = hp%10;
			}
			else if(skill_data_tbl[skl_no][11] == 1) {
				num = hp%100/10/2+1;
			}
			else if(skill_data_tbl[skl_no][11] == 2) {
				num = hp%100/10;
			}
			else if(skill_data_tbl[skl_no][11] == 4) {
				num = hp%1000/100+hp%100/10;
			}
			else if(skill_data_tbl[skl_no][11] == 5) {
				num = sp%100/10/2;
			}
			else if(skill_data_tbl[skl_no][11] == 6) {
				num = hp%100/10/2;
			}
			else if(skill_data_tbl[skl_no][11] == 7) {
				num = sp%10+2;
			}
			else {
				num = hp%100/10+hp%10;
			}
			// Digit formulas can give 0 (hp = 1200 in mode 0), so this branch never yields less
			// than 1.
			if(num <= 0) {
				num = 1;
			}
		}
		else if(skill_data_tbl[skl_no][8] == 188) {
			// Type 188 starts from the tens digit of sp and, in modes 0 and 5, adds the tens digit
			// of SP for every other living member of the actor's side. bcombo_ply_flg forces the
			// player side.
			int emy_sp = sp%100/10;
			if(skill_data_tbl[skl_no][11] == 0 || skill_data_tbl[skl_no][11] == 5) {
				if(app.btl_act_que_tbl[0] < app.btl_ply_max || app.bcombo_ply_flg) {
					for(int i = 0;i < app.btl_ply_max;i++) {
						if(i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0) {
							emy_sp += app.btl_chr_sp[i]%100/10;
						}
					}
				}
				else {
					for(int i = app.btl_ply_max;i < app.btl_chr_max;i++) {
						if(i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0) {
							emy_sp += app.btl_chr_sp[i]%100/10;
						}
					}
				}
				// Example: sp = 250 and two living allies with SP 30 and 47 give 5 + 3 + 4 = 12,
				// so mode 0 yields 6 and mode 5 yields 12.
				if(skill_data_tbl[skl_no][11] == 0) {
					num = emy_sp/2;
				}
				else {
					num = emy_sp;
				}
			}
			else if(skill_data_tbl[skl_no][11] == 2) {
				num = emy_sp+sp%1000/100+sp%10;
			}
			else if(skill_data_tbl[skl_no][11] == 3) {
				num = (sp%10+emy_sp)/2;
			}
			else if(skill_data_tbl[skl_no][11] == 4) {
				num = sp%10*2;
			}
			else {
				num = emy_sp;
			}
		}
		else if(skill_data_tbl[skl_no][8] == 163) {
			// Type 163 scales fast_emy_num by column 11.
			num = app.fast_emy_num*skill_data_tbl[skl_no][11];
		}
		// This is a separate if, so type 164 overrides num no matter which branch above ran. The
		// count comes from living_chr_get for the target's side, minus one when the actor stands
		// on that same side.
		if(skill_data_tbl[skl_no][8] == 164) {
			if(app.Attack_Target >= app.btl_ply_max && !app.bcombo_ply_flg) {
				num = living_chr_get(app, 1);
				if(app.btl_act_que_tbl[0] >= app.btl_ply_max) {
					num--;
				}
			}
			else {
				num = living_chr_get(app, 0);
				if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
					num--;
				}
			}
		}
		// Only an exact zero is raised to 1 here.
		if(num == 0) {
			num = 1;
		}
		return(num);
	}

	/// <summary>
	/// Fills use_zoku_tbl and use_zoku_max. Each chr owns four scr_hensu slots starting at 864 +
	/// chr*4. Mode 0 takes the first slot, then slots 865 to 867, skipping -1 and duplicates. Any
	/// other mode lists 0, 1, 2 and 3.
	/// </summary>
	void use_zoku_set(GameLib app, int chr, int mode) {
		int i, j;
		int[] hensu_tbl = { 865, 866, 867 };
		short[][] gyaku_attr = { new short[]{ 1, 2 }, new short[]{ 0, 2 }, new short[]{ 0,1 } };
		
		
		app.use_zoku_max = 0;
		if(mode == 0) {
			if(app.scr_hensu[864+chr*4] != -1) {
				app.use_zoku_tbl[app.use_zoku_max++] = (short)app.scr_hensu[864+chr*4];
			}
			for(i = 0;i < 3;i++) {
				if(app.scr_hensu[hensu_tbl[i]+chr*4] != -1) {
					for(j = 0;j < app.use_zoku_max;j++) {
						if(app.use_zoku_tbl[j] == app.scr_hensu[hensu_tbl[i]+chr*4]) {
							break;
						}
					}
					if(j >= app.use_zoku_max) {
						app.use_zoku_tbl[app.use_zoku_max++] = (short)app.scr_hensu[hensu_tbl[i]+chr*4];
					}
				}
			}
			// With jewel 343 set, only entry 0 is kept, and the two other values from gyaku_attr
			// follow it; a base of 1 gives 0 and 2. The base slot must hold 0 to 2 to index
			// gyaku_attr.
			if(chk_jewel_set(app, chr, 343, 0) != 0) {
				app.use_zoku_max = 1;
				app.use_zoku_tbl[app.use_zoku_max++] = gyaku_attr[app.scr_hensu[864+chr*4]][0];
				app.use_zoku_tbl[app.use_zoku_max++] = gyaku_attr[app.scr_hensu[864+chr*4]][1];
			}
			// Value 3 is appended in every mode-0 case, so the table never ends up empty.
			app.use_zoku_tbl[app.use_zoku_max++] = 3;
		}
		else {
			app.use_zoku_tbl[app.use_zoku_max++] = 0;
			app.use_zoku_tbl[app.use_zoku_max++] = 1;
			app.use_zoku_tbl[app.use_zoku_max++] = 2;
			app.use_zoku_tbl[app.use_zoku_max++] = 3;
		}
	}
		
	/// <summary>
	/// Rebuilds the list through item_list_make for group 0 or 4, chosen by selGrp, which must be 0
	/// or 1. retu is the number of columns and dsp the visible rows. In mode 0, a is the count
	/// rounded up to full rows: 7 items with retu 2 give a = 8.
	/// </summary>
	void item_reset(GameLib app, int dsp, int retu, int mode) {
		int a;
		int[] grp_no_tbl;
		
		grp_no_tbl = new int[]{ 0, 4 };
		app.have_item_list_max = 0;
		item_list_make(app, grp_no_tbl[app.selGrp]);
		if(mode == 0) {
			if(retu == 1) {
				a = app.have_item_list_max;
			}
			else {
				a = (app.have_item_list_max+(retu-1))/retu*retu;
			}
			// When everything fits on one screen, the only fix needed is to pull a cursor that
			// sits one past the end back by one.
			if(a < dsp*retu) {
				if(app.itemIdx > 0 && app.itemIdx == app.have_item_list_max) {
					app.itemIdx--;
				}
			}
			else if(app.itemIdxSta+dsp*retu >= a) {
				// Example: dsp 3, retu 2, itemIdxSta 4 and 8 items give a = 8. Since 4 + 6 = 10 is
				// not 8 and 8 % 2 == 0, the window and cursor scroll back one row, to 2.
				if(app.itemIdxSta+dsp*retu != a && app.have_item_list_max%retu == 0) {
					app.itemIdxSta-=retu;
					app.itemIdx-=retu;
				}
				if(app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max) {
					app.itemIdx--;
				}
			}
		}
		else {
			// This mode pages in whole screens. With 10 items, dsp*retu = 4 and itemIdxSta 8, the
			// start stays at 10/4*4 = 8. With 8 items, 8/4*4 = 8 equals the count, so it drops to
			// 4 and the cursor moves back one.
			if(app.have_item_list_max <= dsp*retu) {
				app.itemIdxSta = 0;
			}
			else if(app.itemIdxSta+dsp*retu > app.have_item_list_max) {
				app.itemIdxSta = app.have_item_list_max/(dsp*retu)*(dsp*retu);
				if(app.itemIdxSta == app.have_item_list_max) {
					app.itemIdxSta-=dsp*retu;
					app.itemIdx--;
				}
			}
			// The clamp loop does nothing when the list is empty, which leaves itemIdx unchanged.
			while(app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max) {
				app.itemIdx--;
			}
		}		
	}


	/// <summary>
	/// The stored count comes from scr_flg: items below 379 at 590 + item_no, the rest at 530 +
	/// (item_no - 379). A negative item number returns 0 before any table is read.
	/// </summary>
	int get_have_item_num(GameLib app, short item_no, int flg) {
		int have_idx;
		
		if(item_no < 0) {
			return(0);
		}
		if(item_no < 379) {
			have_idx = app.scr_flg[590+item_no];
		}
		else {
			have_idx = app.scr_flg[530+item_no-379];
		}
		// Mask 263 covers bits 0x1, 0x2, 0x4 and 0x100. Only with flg 0 are equipped copies added,
		// and the bit picks the scr_hensu base: 530, 538, 546 or 848.
		if((item_dat_tbl[item_no][0] & 263) != 0 && flg == 0) {
			int a, b, c;
			
			c = 530;			
			if((item_dat_tbl[item_no][0] & 2) != 0) {
				c = 538;
			}
			else if((item_dat_tbl[item_no][0] & 4) != 0) {
				c = 546;
			}
			else if((item_dat_tbl[item_no][0] & 0x100) != 0) {
				c = 848;//宝玉格納用
			}
			//装備中で補正無しなら
			if((item_dat_tbl[item_no][0] & 0x100) == 0) {
				// Walks up to six members from scr_hensu 269 onward and stops at the first
				// negative. A copy counts when that member's slot at c + member holds item_no.
				for(a =0;a < 6;a++)  {
					b = app.scr_hensu[269+a];
					if(b < 0) {
						break;
					}
					if(app.scr_hensu[c+b] == item_no) {
						have_idx++;
					}
				}
			}
			else {
				for(a =0;a < 6;a++)  {
					b = app.scr_hensu[269+a];
					if(b < 0) {
						break;
					}
					// Items with bit 0x100 add chk_jewel_set's result for each member instead.
					have_idx+=chk_jewel_set(app, b, item_no, 0);//装備してて補正ありの場合
				}
			}
		}
		return(have_idx);
	}
	/// <summary>
	/// Numbers map into blocks: three blocks of KEY_DIR_8 give 0, 1 and 2; the next 24 numbers give
	/// 3; after that, blocks of KEY_DIR_1 are counted from 0. For example, KEY_DIR_8*3 + 24 +
	/// KEY_DIR_1 returns 1.
	/// </summary>
	int get_skl_zoku(int skl_no) {
		if(skl_no < KEY_DIR_8*3) {
			return(skl_no/KEY_DIR_8);
		}
		else if(skl_no < KEY_DIR_8*3+24) {
			return(3);
		}
		else {
			return((skl_no-KEY_DIR_8*3-24)/KEY_DIR_1);
		}	
	}

	/// <summary>
	/// Mode picks the Animation call: 0 is Play, 2 is PlayQueued, 3 is Blend to weight 1, and 4 is
	/// Rewind. Any other value, 1 included, cross-fades. fade_time matters only for Blend and
	/// CrossFade.
	/// </summary>
	void btl_obj_animation_req(int obj_idx, string ani_name, float fade_time, int mode) {
		if(mode == 0) {
			GSYS.cobj_data_obj[obj_idx].animation.Play(ani_name);
		}
		else if(mode == 2) {
			GSYS.cobj_data_obj[obj_idx].animation.PlayQueued(ani_name);
		}
		else if(mode == 3) {
			GSYS.cobj_data_obj[obj_idx].animation.Blend(ani_name, 1.0f, fade_time);
		}
		else if(mode == 4) {
			GSYS.cobj_data_obj[obj_idx].animation.Rewind(ani_name);
		}
		else {
			GSYS.cobj_data_obj[obj_idx].animation.CrossFade(ani_name, fade_time);
		}
	}
	
	/// <summary>
	/// Enemy objects sit at 8 + chr. ani_idx is recorded only for looping clips, so one-shot clips
	/// leave cobj_ani_type on the last loop requested.
	/// </summary>
	void btl_emy_animation_req(int chr, int ani_idx, float fade_time, int mode) {
		btl_obj_animation_req(8+chr, emy_anime_name_tbl[ani_idx], fade_time, mode);
		if(GSYS.cobj_data_obj[8+chr].animation[emy_anime_name_tbl[ani_idx]].wrapMode == WrapMode.Loop) {
			cobj_ani_type[8+chr] = (byte)ani_idx;
		}
	}
	
	/// <summary>
	/// Writes into the caller's array, scaled by 100 and truncated to int. A player's z is raised
	/// by half its btl_chr_pos. An enemy's position comes from emy_pos_get with area - 9 plus its z
	/// offset, and enemy numbers 3 and 4 are shifted by (-160, 230) in scaled units.
	/// </summary>
	void efe_pos_set(GameLib app, int idx, int mode, int[] efe_pos) {
		if(idx < app.btl_ply_max) {
			efe_pos[0] = (int)(app.btl_chr_pos_dat[idx,0]*100);
			efe_pos[1] = (int)(app.btl_chr_pos_dat[idx,1]*100);
			efe_pos[2] = (int)((app.btl_chr_pos_dat[idx,2]+app.btl_chr_pos[idx]*0.5f)*100);
		}
		else {
			efe_pos[0] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-9, 0)*100);
			efe_pos[1] = (int)(emy_pos_get(app, idx, app.btl_chr_area[idx]-9, 1)*100);
			efe_pos[2] = (int)((emy_pos_get(app, idx, app.btl_chr_area[idx]-9, 2)+app.btl_chr_pos_ofsz[idx])*100);
			if(app.btl_emy_no[idx-app.btl_ply_max] == 4 || app.btl_emy_no[idx-app.btl_ply_max] == 3) {
				efe_pos[0] += -160;
				efe_pos[1] += 230;
			}
		}
		return;
	}
	
	void btl_cam_alpha_tra_reset(GameLib app, int mode) {
		int i;
		
		for(i = 0;i < app.btl_chr_max;i++) {
			// A character gets an alpha request if it is a player, or if btl_short_cut_num is
			// below KEY_DIR_4 and it is alive. Either way, flag bits 24 and 19 must be clear. Mode
			// 0 forces alpha 100; other modes resend the current alpha.
			if((app.btl_short_cut_num < KEY_DIR_4 || i < app.btl_ply_max) && (app.btl_chr_flg[i] & ((1<<24) | (1<<19))) == 0 && (app.btl_chr_hp[i] > 0 || i < app.btl_ply_max)) {
				if(mode == 0) {
					btl_chr_alpha_req_set(app, i, 100, 1, 0);
				}
				else {
					btl_chr_alpha_req_set(app, i, app.btl_chr_alpha[i], 1, 0);
				}
			}
		}
		// Visible players are put back in place; a nonzero btl_chr_vector negates the z scale to
		// mirror the model.
		for(i=0;i<app.btl_ply_max;i++) {
			if(app.btl_chr_alpha[i] != 0) {
				if(app.btl_chr_vector[i] == 0) {
					btl_chr_pos_reset(app, i, 1 ,0 ,app.btl_chr_scale[i,0] ,app.btl_chr_scale[i,1] ,app.btl_chr_scale[i,2]);
				}
				else {
					btl_chr_pos_reset(app, i, 1 ,0 ,app.btl_chr_scale[i,0] ,app.btl_chr_scale[i,1] ,app.btl_chr_scale[i,2]*-1);
				}
				if(app.btl_efe_cam_roll_flg && i == app.btl_act_que_tbl[0]) {
					btl_chr_rotate_req_set(app, i, new Vector3(app.btl_chr_pos_dat[i ,3], app.btl_chr_pos_dat[i ,4], app.btl_chr_pos_dat[i ,5]), 8, 0);
				}
			}
		}
		if(app.btl_short_cut_num < KEY_DIR_4) {
			// Enemies return to their area position, the same vector is kept in btl_chr_def_trans,
			// and their status-icon timer is cleared.
			for(i = app.btl_ply_max;i < app.btl_chr_max;i++) {
				M_postTranslate2(8 + i - app.btl_ply_max, emy_pos_get(app, i ,app.btl_chr_area[i]-9, 0),emy_pos_get(app, i ,app.btl_chr_area[i]-9, 1),emy_pos_get(app, i ,app.btl_chr_area[i]-9, 2)+app.btl_chr_pos_ofsz[i]);
				app.btl_chr_def_trans[i] = new Vector3( emy_pos_get(app, i ,app.btl_chr_area[i]-9, 0),emy_pos_get(app, i ,app.btl_chr_area[i]-9, 1),emy_pos_get(app, i ,app.btl_chr_area[i]-9, 2)+app.btl_chr_pos_ofsz[i]);
	
				app.stat_icon_draw_time[i-app.btl_ply_max] = 0;
			}
		}
		// A pending attack rotation for a player actor is sent once, and then its flag is cleared.
		if((app.other_flg & KEY_DIR_4) == 0 && app.atk_rot_req_flg && app.btl_act_que_tbl[0] < app.btl_ply_max) {
			btl_chr_rotate_req_set(app, app.btl_act_que_tbl[0], new Vector3(app.btl_chr_pos_dat[app.btl_act_que_tbl[0] ,3], app.btl_chr_pos_dat[app.btl_act_que_tbl[0] ,4], app.btl_chr_pos_dat[app.btl_act_que_tbl[0] ,5]), 5, 0);
			app.atk_rot_req_flg = false;
		}

		// Ending a skill effect starts a 10-tick ambient light change.
		if(app.skl_effect_on) {
			app.ambient_light_chg_tim = 10;
		}	
		app.skl_effect_on = false;
	}

	void skl_item_act_set(GameLib app, int mode, byte top_target_flg, int skl_tag, int wait) {
		
	}

	/// <summary>
	/// A target outside skills 84 to 153 is sized by btl_chr_size: 2 gives 2, 4 gives 1.5, 1 gives
	/// 1.25, anything else 1. big_emy_flg multiplies by 1.2, or by 1.4 for other sizes, and the
	/// result is capped at 3.
	/// </summary>
	float btl_efe_size_get(GameLib app, int idx) {
		float size=1;
		float[][] ofs_tbl;
		
		if(idx >= app.btl_ply_max) {
			if(app.skillIdxSta < 84 || app.skillIdxSta >= 154) {
				if(app.btl_chr_size[idx] == 2) {
					size = 2;
				}
				else if(app.btl_chr_size[idx] == 4) {
					size = 1.5f;
				}
				else if(app.btl_chr_size[idx] == 1) {
					size = 1.25f;
				}
				if(app.big_emy_flg) {
					if(app.btl_chr_size[idx] == 1) {
						size *= 1.2f;
					}
					else if(app.btl_chr_size[idx] == 4) {
						size *= 1.2f;
					}
					else if(app.btl_chr_size[idx] == 2) {
						size *= 1.2f;
					}
					else {
						size *= 1.4f;
					}
				}
				if(size > 3) {
					size = 3;
				}
			}
			else {
				// Skills 84 to 153 with a player actor read a table row chosen by the actor's
				// scr_hensu 269 slot (0 to 4) and a column chosen by area % 3. Row 3 with area 4
				// gives 0.94.
				if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
					ofs_tbl = new float[][]{ new float[]{ 0.94f,1,1.06f }, new float[]{ 1,1.06f,1.12f}, new float[]{ 0.94f,1,1.06f },new float[]{ 0.88f,0.94f,1 }, new float[]{1,1.06f,1.12f}};
					size = ofs_tbl[app.scr_hensu[269+app.btl_act_que_tbl[0]]][app.btl_chr_area[app.btl_act_que_tbl[0]]%3];
				}
			}
		}
		else if(app.skillIdxSta >= 84 && app.skillIdxSta < 154) {
			if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
				ofs_tbl = new float[][]{ new float[]{ 0.94f,1,1.06f }, new float[]{ 1,1.06f,1.12f}, new float[]{ 0.94f,1,1.06f },new float[]{ 0.88f,0.94f,1 }, new float[]{1,1.06f,1.12f}};
				size = ofs_tbl[app.scr_hensu[269+app.btl_act_que_tbl[0]]][app.btl_chr_area[app.btl_act_que_tbl[0]]%3];
			}

		}
		return(size);
	}
	/// <summary>
	/// Each row holds a flag index, the value that triggers it, and an image number. On a match the
	/// current phase is saved, the phase becomes 49, a 5-step countdown starts, and the flag is set
	/// to 1 so the chart shows once. Returns 1 when the chart is shown.
	/// </summary>
	int btl_chart_draw_chk(GameLib app, int chk_no) {
		int[][] chk_tbl = new int[][]{
			new int[]{208, 0, 39},
			new int[]{209, 0, 37},
			new int[]{210, 0, 40},
			new int[]{215, 0, 38}
		};
		int flg=0;
		if(app.scr_flg[chk_tbl[chk_no][0]] == chk_tbl[chk_no][1]) {
			app.kepp_btl_pha = app.btl_pha;
			app.btl_pha = 49;
			app.btl_chart_draw_cnt = 5;
			app.scr_flg[chk_tbl[chk_no][0]] = 1;
			image_ptn_set_name_pngE(app, "set", 30, null, -1, chk_tbl[chk_no][2], KEY_ALL_WORK_IDX);
			flg = 1;
		}
		return(flg);
	}
	
	void btl_chart_draw(GameLib app) {
		int w,h;
		int sc;
		// Scale 100 - KEY_DIR_8*cnt grows as the count falls from 5 to 0, and the image stays
		// centered on (480, 330).
		w = (100-KEY_DIR_8*app.btl_chart_draw_cnt)*SYS_KEY_BUTTON_MOVE_END/100;
		h = (100-KEY_DIR_8*app.btl_chart_draw_cnt)*SYS_KEY_BUTTON_OFF/100;
		sc = 100-KEY_DIR_8*app.btl_chart_draw_cnt;
		
		SprReq(shared_data.all_img[KEY_DIR_18], 480-w/2, 320-h/2+10, -1, -1, -1, -1, 0, 0, sc, sc, 0, -1, 0);
		if(app.btl_chart_draw_cnt != 0) {
			app.btl_chart_draw_cnt--;
		}
		else {
			// Once fully grown, a key area and a prompt whose height cycles by 0 to 4 are shown.
			// Input frees the image and restores the saved phase.
			sys_key_req(KEY_DIR_0, -screen_ofx, 70, screen_width, 570, 1, 2);
			draw_ptn(app, 249, 480+w/2-88, 320+h/2-70+10+app.sysTim/4%5);
			
			if(((app.joyTrg) & 5*SYS_KEY_BUTTON_MOVE_END) != 0) {
				image_delete(app, KEY_DIR_18);
				app.btl_pha = app.kepp_btl_pha;
				app.not_flip_cnt = 1;
			}
		}
	}

	/// <summary>
	/// Clears the hit flag and moves to phase 32. Mode 0 clears the log first.
	/// </summary>
	void miss_skl_msg_set(GameLib app, string msg, int mode) {
		app.attack_hit_flg = false;
		app.btl_pha = 32;
		if(mode == 0) {
			btl_msg_log_clear(app);
		}
		dam_draw_req(app, app.btl_act_que_tbl[0], 0, 0, 10, 0);
		btl_msg_log_set2(app, msg, KEY_DIR_18);
		// A nonzero mode also destroys the actor's effect object unless skill column 4 is 10.
		// Players are keyed by their scr_hensu 269 slot, enemies by enemy index.
		if(mode != 0) {
			if(skill_data_tbl[app.skillIdxSta][3+1] != 10) {
				if(app.btl_act_que_tbl[0] < app.btl_ply_max) {
					int num = app.scr_hensu[269+app.btl_act_que_tbl[0]];
					if(app.btl_efe_obj_id[num] != null) {
						UnityEngine.Object.Destroy(app.btl_efe_obj_id[num]);
						app.btl_efe_obj_id[num] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
				else {
					if(app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0]-app.btl_ply_max] != null) {
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0]-app.btl_ply_max]);
						app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0]-app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
			}
		}

	}
	
	/// <summary>
	/// c2 counts every character at 0 HP or below, and c3 counts living enemies. Treasure enemies
	/// have the monster flag bit and lie outside 156 to 161, or have agl 0.
	/// </summary>
	int emy_zenmetu_chk(GameLib app) {
		int i, flg, c1, c2, c3, takara_total;
		
		flg = 0;
		c1 = 0;
		takara_total = 0;
		c2 = c3 = c1;
		for(i = 0;i < app.btl_chr_max;i++) {
			if(app.btl_chr_hp[i] <= 0) {
				c2++;
			}
		}
		for(i = app.btl_ply_max;i < app.btl_chr_max;i++) {
			if(app.btl_chr_hp[i] > 0) {
				c3++;
				if((app.monster_dat_tbl[i-app.btl_ply_max][KEY_DIR_9]&(SYS_KEY_BUTTON_ON)) != 0) {
					if(app.btl_emy_no[i-app.btl_ply_max] < 156 || app.btl_emy_no[i-app.btl_ply_max] >= 162 || ((app.btl_emy_no[i-app.btl_ply_max] >= 156 && app.btl_emy_no[i-app.btl_ply_max] < 162 && app.btl_chr_agl[i] == 0))) {
						takara_total++;
					}
				}
			}
		}
		// btl_chr_death is refreshed only when the living-enemy count changed. With 3 living
		// enemies, one of them treasure, a change returns 1, since 3 - 1 > 0.
		if(app.btl_mst_max != c3) {
			app.btl_mst_max = (short)c3;
			if(app.btl_chr_death != c2) {
				app.btl_chr_death = (short)c2;
			}
			flg = 1;
		}
		
		if(app.takara_num != takara_total) {
			app.takara_num = (sbyte)takara_total;
			flg = 1;
		}
		
		if(flg != 0 && (app.btl_mst_max-app.takara_num) <= 0) {//残りが宝箱のみの場合変化の必要無し
			flg = 0;
		}
		return(flg);
	}
	
	/// <summary>
	/// idx_mode 0 scans areas 0 to 8 and other modes scan 9 to KEY_DIR_6 - 1. chk_mode 0 returns
	/// the first occupied area in ascending order. Returns -1 when nothing qualifies.
	/// </summary>
	int get_fast_chr_idx(GameLib app, int idx_mode, int chk_mode) {
		int i, j, k;
		int idx;
		
		idx = -1;
		j = 0;
		k = 9;
		if(idx_mode != 0) {
			j = 9;
			k = KEY_DIR_6;
		}
		if(chk_mode == 0) {
			for(i = j;i < k;i++) {
				idx = area_chr_idx_get(app, i);
				if(idx != -1) {
					break;
				}
			}
		}
		else {
			// The reverse scan skips occupants that fail CheckBattleAttack, when btl_com_dat is 1
			// or skill range 4 applies. For ranges 3 or 5 it also skips anything other than size 2
			// whose pos is nonzero; btl_com_dat 3 skips neither check.
			for(i= k-1;i >= j;i--) {
				idx = area_chr_idx_get(app, i);
				if(idx != -1) {
					if(app.btl_com_dat != 3) {
						if(((app.btl_com_dat == 1) || (skill_data_tbl[app.skillIdxSta][3] == 4)) && CheckBattleAttack(app, idx, app.btl_chr_area[idx]) == 0) {
							idx = -1;
						}
						else if(app.btl_com_dat != 1 && app.btl_chr_size[idx] != 2 && (skill_data_tbl[app.skillIdxSta][3] == 3 || skill_data_tbl[app.skillIdxSta][3] == 5) && app.btl_chr_pos[idx] != 0) {
							idx = -1;
						}
					}
				}
				if(idx != -1) {
					break;
				}
			}
		}
		return(idx);
	}

	/// <summary>
	/// Acts only when tag_emy_chr_chg_chk reports a change or a combo is active. Modes 2 and 3
	/// retarget enemies and set phase 7; modes 0 and 1 retarget players and set phase 6. Items
	/// (selBtl 4) take the target type from item_effect_no_tbl column 1, skills from skill column
	/// 3.
	/// </summary>
	void btl_tag_area_change(GameLib app, int mode) {
		
		if(tag_emy_chr_chg_chk(app) != 0 || app.bcombo_ply_flg) {
			app.area_check = 0;
			app.tag_set_flg = false;
			if(mode >= 2) {
				if(mode == 2) {
					if(app.selBtl == 4) {
						fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
					}
					else {
						fast_tag_set(app, 1);
					}
				}
				else {
					btl_target_reset(app);
					// For enemies, selUse is stored relative to btl_ply_max, so btl_ply_max is
					// added back when it is used as a character index.
					app.selUse = get_fast_chr_idx(app, 1, 1)-app.btl_ply_max;
					app.area_check = (sbyte)app.btl_chr_area[app.selUse+app.btl_ply_max];
					if(app.selBtl == 4) {
						skl_target_set(app, app.selUse+app.btl_ply_max, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1], app.area_check);
					}
					else {
						skl_target_set(app, app.selUse+app.btl_ply_max, skill_data_tbl[app.skillIdxSta][3], app.area_check);
					}
				}
				app.btl_pha = 7;
			}
			else {
				if(mode == 0) {
					if(app.selBtl == 4) {
						fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
					}
					else {
						fast_tag_set(app, 0);
					}
				}
				else {
					btl_target_reset(app);
					app.selUse = get_fast_chr_idx(app, 0, 1);
					app.area_check = (sbyte)app.btl_chr_area[app.selUse];
					if(app.selBtl == 4) {
						skl_target_set(app, app.selUse, item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1], app.area_check);
					}
					else {
						skl_target_set(app, app.selUse, skill_data_tbl[app.skillIdxSta][3], app.area_check);
					}
				}
				app.btl_pha = 6;
			}
		}
	}
}
