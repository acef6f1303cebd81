using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Resets the per-action battle state before the actor at the head of btl_act_que_tbl acts.
	/// Turn counters, the skill gauge and the per-target damage tables only advance or reset when
	/// bcombo_ply_flg is false, so a combo continuation keeps the running totals of the action
	/// before it.
	/// </summary>
	private void btl_data_ini(gameSystem.GameLib app)
	{
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;
		app.selBtl = 0;
		app.selBtlBk = 0;
		int num = 0;	// ESI
		
		// Sets the starting command cursor to the lowest set bit among bits 0 to 6 of
		// btl_act_ring_ico; for example a value of 12 (bits 2 and 3) gives 2. With none of those
		// bits set, selBtl and selBtlBk stay 0.
		while (num <= 6)
		{
			if ((1 << num & (int)app.btl_act_ring_ico) != 0)
			{
				app.selBtlBk = (app.selBtl = num);
				break;
			}
			num++;
		}
		
		app.other_flg = 0;
		app.btlemyTime = 0;
		
		// Only when bit value 4 of the actor's btl_chr_flg is clear can this action count as a new
		// turn; the else branch below only clears the combo counters.
		if ((app.btl_chr_flg[ (int)app.btl_act_que_tbl[0] ] & 4) == 0)
		{
			if (!app.bcombo_ply_flg)
			{
				app.btl_chr_turn[ (int)app.btl_act_que_tbl[0] ]++;
				
				if (app.btl_act_que_tbl[0] < app.btl_ply_max)
				{
					// For a party slot, the gauge goes to the character id stored in scr_hensu[269
					// + slot], with amount 100 + (scr_hensu[770 + id] + 1) * 2; for example a
					// stored value of 4 gives 110.
					bskill_gauge_add(app, app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 100 + (app.scr_hensu[ 770 + app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]] ] + 1) * 2);
				}
				else if (app.btl_act_que_tbl[0] == app.btl_ply_max + 1)
				{
					// When the actor index is btl_ply_max + 1, each enemy slot at or below 0 HP
					// has its death-turn count raised, indexed from 0 by subtracting btl_ply_max.
					for (num = app.btl_ply_max; num < app.btl_chr_max; num++)
					{
						if (app.btl_chr_hp[num] <= 0)
						{
							app.btl_chr_death_turn[num - app.btl_ply_max]++;
						}
					}
				}
				
				app.btl_all_trun++;
			}
			
			// skl_combo_num_flg lets the combo counters survive this one call; the flag itself is
			// cleared further down, so the carry-over lasts a single action.
			if (!app.skl_combo_num_flg)
			{
				app.skl_combo_num = (app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = 0));
			}
		}
		else if (!app.skl_combo_num_flg)
		{
			app.skl_combo_num = (app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = 0));
		}
		app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];
		num = 0;
		
		// These loops clear by fixed counts of 5 and 11 entries, not by btl_ply_max or
		// btl_chr_max.
		while (num < 5)
		{
			app.kabau_chr_idx[num] = -1;
			app.renkei_atk_clr_flg[num] = false;
			app.btl_chr_ptn_cancel_cnt[num] = 0;
			num++;
		}
		
		num = 0;
		
		while (num < 11)
		{
			app.btl_chr_drain_damage[num] = 0;
			app.btl_chr_stat_chg_flg[num] = 0;
			app.btl_req_wait_time[num] = 0;
			num++;
		}
		
		// Stored damage and overkill counts are kept through a combo continuation; in that case
		// only the two animation timers are set to 30 instead.
		if (!app.bcombo_ply_flg)
		{
			num = 0;
			
			while (num < 11)
			{
				app.dam_keep_tbl[num] = 0;
				app.over_kill_num[num] = 0;
				num++;
			}
			
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.bcombo_num_idx = 0;
			app.stan_chk_dam_idx = -1;
		}
		else
		{
			app.btlaniTime = ( sbyte )( app.moji_time = 30 );
		}
		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.damage_wait = 0;
		app.sub_win_idx = 0;
		app.ran_move_tag_tbl_idx = -1;
		app.ran_move_mode = 0;
		app.btl_move_wait = 0;
		shared_data.effect_data_num = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.double_atk_death_time = -1;
		app.mov_chk_cnt = (sbyte)( app.efe_chk_cnt = 0 );
		app.dice_set_num = 0;
		app.btlaniTime2 = -1;
		app.btl_shouhi_ep = (app.btl_shouhi_hp = 0);
		num = 0;
		
		// All 18 steal slots go back to no item (-1) with an empty message.
		while (num < 18)
		{
			app.steal_item_no[num] = -1;
			app.steal_msg[num] = string.Empty;
			num++;
		}
		
		chr_del_flg = 0;
		app.sys_win_tim = 0;
		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.sp_win_flg = 0;
		app.com_ani_wait = 0;
		app.rand_inori_no = 0;
		app.livera_draw_idx = (app.livera_chr_idx = 0);
		app.steal_msg_draw_idx = (app.steal_msg_idx = 0);
		app.keep_use_item_no = (app.keep_use_item_chr = 0);
		app.tate_fast_tag = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = 0;
		app.fa_tuika_dam_flg = false;
		app.btl_menu_flg = false;
		app.atk_auto_flg = false;
		app.kaiwa_flg = false;
		app.inferno_flg = false;
		app.esc_win_flg = false;
		app.death_set_flg = false;
		app.non_act_flg = false;
		app.mahi_sleep_flg = false;
		app.rand_dam_req_flg = false;
		app.dam_limit_flg = false;
		app.dam_ref_flg = false;
		app.heel_flg = false;
		app.non_pos_reset_flg = false;
		app.ran_dam_flg = false;
		app.nor_atk_heel_flg = false;
		app.tag_set_flg = false;
		app.rengeki_flg = false;
		app.nakama_kougeki_flg = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode = 0;
		app.skl_combo_num_flg = false;
		
		// Command selection is set up only for party actors. If bit 30 of btl_chr_flg2 is set, the
		// selector is started at 0 with a size of 1 instead of selBtl with 6, and the backup
		// cursor is also set to 0.
		if (app.btl_act_que_tbl[0] < app.btl_ply_max)
		{
			if ((app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 1073741824) == 0)
			{
				sel_ctrl_init(app, 1, app.selBtl, 6);
			}
			else
			{
				sel_ctrl_init(app, 1, 0, 1);
				app.selBtlBk = 0;
			}
		}
		
		// The message log is cleared only when its timer is negative and no combo is running, so
		// combo messages stay on screen.
		if (app.btl_msg_log_time < 0 && !app.bcombo_ply_flg)
		{
			btl_msg_log_clear(app);
		}
		num = 0;
		
		while (num < 10)
		{
			shared_data.one_draw_efe_idx[num] = -1;
			num++;
		}
		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;
		app.btl_item_show_flg = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.senjyutu_efe_draw_flg = 0;
		app.btl_damage_sp_point = 0;
		app.death_fast_flg = false;
		app.hoshoku_flg = false;
		app.half_dam_hit_flg = false;
		app.ncall_idx = 0;
		app.bikubiku_flg = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;
		app.btl_acm_mov_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.btl_com_roll_time = 0;
		app.keep_snd_wait = (app.keep_atk_wait = 0);
		app.btl_com_roll = 0;
		app.drain_cam_set_flg = false;
		app.yell_tag_keep = -1;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.konran_tag_chg_flg = false;
		app.tag_area_draw_wait = 0;
		app.dam_draw_num = 0;
		app.stan_skill_list_draw_flg = false;
		app.jakuten_zoku_hit = false;
		app.turuhasi_flg = false;
	}
	
	/// <summary>
	/// Returns 0 if any party slot with HP above 0 holds character id chr, else 1. An id that is
	/// not in the party, or a party of size 0, also gives 1.
	/// </summary>
	private int chr_death_get(gameSystem.GameLib app, int chr)
	{
		int i;
		int ret = 1;
		
		for (i = 0; i < app.btl_ply_max; i++)
		{
			if (app.btl_chr_hp[i] > 0 && app.scr_hensu[269 + i] == chr)
			{
				ret = 0;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Queues a damage number using flag KEY_DIR_8 unless dam_flg is nonzero. The value is passed
	/// negated, so a dam of 50 is sent as -50, and the return value is whatever dam_draw_req gives
	/// back.
	/// </summary>
	private int dam_draw_req_sub(gameSystem.GameLib app, int idx, int dam, int wait, int dam_flg)
	{
		int flg = KEY_DIR_8;
		
		if (dam_flg != 0)
		{
			flg = dam_flg;
		}
		
		// For an overkill hit with positive damage, two requests are queued: a zero value with
		// style 19 and size 10, then the damage with style 20 four wait units later. Enemies are
		// left out when scr_hensu[317] is 192 or the enemy number is 314.
		if (app.over_kill_num[idx] != 0 && dam > 0)
		{
			if (idx < app.btl_ply_max || (app.scr_hensu[317] != 192 && app.btl_emy_no[idx - app.btl_ply_max] != 314))
			{
				dam_draw_req(app, idx, 0, 19, 10, wait);
				dam = dam_draw_req(app, idx, dam * -1, 20, 14, wait + 4);
				return dam;
			}
		}
		// A negative dam resets the flag to 0 unless the flag is 22.
		if (dam < 0 && flg != 22)
		{
			flg = 0;
		}
		dam = dam_draw_req(app, idx, dam * -1, flg, 14, wait);
		return dam;
	}

	/// <summary>
	/// Tries a fixed series of status changes on idx. Before each try attack_hit_flg is cleared,
	/// and after a hit a counter with stage 3 and turn 5 is registered. Mode 3 skips types 11 and
	/// 13, mode 2 skips only type 11, and modes 0, 2 and 3 use type 8 where other modes use type
	/// 15. An rnd of exactly 200 routes most counters through stat_counter_set_sub with an extra
	/// argument of 1.
	/// </summary>
	private void all_stat_set(gameSystem.GameLib app, int idx, int mode, int rnd)
	{
		int rett = 0;
		int stage = 3;
		int turn = 5;
		app.attack_hit_flg = false;
		btl_status_set(app, idx, 9, rnd);
		
		if (app.attack_hit_flg)
		{
			rett = 1;
			stat_counter_set(app, idx, 1, stage, turn);
		}
		
		if (mode != 3)
		{
			if (mode != 2)
			{
				app.attack_hit_flg = false;
				btl_status_set(app, idx, 11, rnd);
				
				if (app.attack_hit_flg)
				{
					rett = 1;
					if (rnd == 200)
					{
						stat_counter_set_sub(app, idx, 4, stage, turn, 1);
					}
					else
					{
						stat_counter_set(app, idx, 4, stage, turn);
					}
					app.btl_chr_flg[idx] |= 262144;
				}
			}
			
			app.attack_hit_flg = false;
			btl_status_set(app, idx, 13, rnd);
			
			if (app.attack_hit_flg)
			{
				rett = 1;
				if (rnd == 200)
				{
					stat_counter_set_sub(app, idx, 6, stage, turn, 1);
				}
				else
				{
					stat_counter_set(app, idx, 6, stage, turn);
				}
				app.btl_chr_flg[idx] |= 262144;
			}
		}
		
		if (mode == 0 || mode == 2 || mode == 3)
		{
			app.attack_hit_flg = false;
			// -33025 is the complement of 33024, so this clears bits 8 and 15 of the status word
			// before the next try.
			app.btl_chr_stat[idx] &= -33025;
			btl_status_set(app, idx, 8, rnd);
			
			if (app.attack_hit_flg)
			{
				rett = 1;
				stat_counter_set(app, idx, 3, stage, turn);
			}
		}
		else
		{
			app.attack_hit_flg = false;
			app.btl_chr_stat[idx] &= -33025;
			btl_status_set(app, idx, 15, rnd);
			
			if (app.attack_hit_flg)
			{
				rett = 1;
				stat_counter_set(app, idx, 0, stage, turn);
			}
		}
		
		app.attack_hit_flg = false;
		btl_status_set(app, idx, 12, rnd);
		
		if (app.attack_hit_flg)
		{
			rett = 1;
			if (rnd == 200)
			{
				stat_counter_set_sub(app, idx, 5, stage, turn, 1);
			}
			else
			{
				stat_counter_set(app, idx, 5, stage, turn);
			}
		}
		
		app.attack_hit_flg = false;
		btl_status_set(app, idx, 16, rnd);
		
		if (app.attack_hit_flg)
		{
			rett = 1;
			if (rnd == 200)
			{
				stat_counter_set_sub(app, idx, 7, stage, turn, 1);
			}
			else
			{
				stat_counter_set(app, idx, 7, stage, turn);
			}
		}
		
		app.attack_hit_flg = false;
		btl_status_set(app, idx, 10, rnd);
		
		if (app.attack_hit_flg)
		{
			rett = 1;
			if (rnd == 200)
			{
				stat_counter_set_sub(app, idx, 2, stage, turn, 1);
			}
			else
			{
				stat_counter_set(app, idx, 2, stage, turn);
			}
		}
		
		// Each try overwrites attack_hit_flg, so this restores it to true if any earlier try hit.
		// When nothing hit, it is left false from the last try.
		if (rett == 1)
		{
			app.attack_hit_flg = true;
		}
	}
	
	/// <summary>
	/// rnd works as a percentage threshold against NextRandom(app) % 100. On a pass, four stat
	/// reductions of dat are queued 6 wait units apart, for types 4 to 7. The fail value is -50, or
	/// -25 for an enemy target in mode 0 while btl_esc_flg is false. attack_hit_flg is set only on
	/// a pass.
	/// </summary>
	private void para_all_down_set(gameSystem.GameLib app, int idx, int dat, int rnd, int wait, int mode)
	{
		if (NextRandom(app) % 100 < rnd)
		{
			int fail_per = -50;
			
			if (!app.btl_esc_flg && idx >= app.btl_ply_max && mode == 0)
			{
				fail_per = -25;
			}
			
			int minus_dat = dat * -1;
			
			para_chg_dat_set(app, idx, minus_dat, wait, 4, 5, 8, 15, fail_per, 1);
			para_chg_dat_set(app, idx, minus_dat, wait + 6, 5, 5, 8, 16, fail_per, 1);
			para_chg_dat_set(app, idx, minus_dat, wait + 12, 6, 5, 8, 17, fail_per, 1);
			para_chg_dat_set(app, idx, minus_dat, wait + 18, 7, 5, 8, 18, fail_per, 1);
			app.attack_hit_flg = true;
		}
	}
	
	/// <summary>
	/// Same staggered pattern as the lowering version but for types 0 to 3, with a fixed value of
	/// 50, no random roll and no change to attack_hit_flg.
	/// </summary>
	private void para_all_up_set(gameSystem.GameLib app, int idx, int dat, int wait)
	{
		para_chg_dat_set(app, idx, dat, wait, 0, 5, 8, 11, 50, 1);
		para_chg_dat_set(app, idx, dat, wait + 6, 1, 5, 8, 12, 50, 1);
		para_chg_dat_set(app, idx, dat, wait + 12, 2, 5, 8, 13, 50, 1);
		para_chg_dat_set(app, idx, dat, wait + 18, 3, 5, 8, 14, 50, 1);
	}
	
	/// <summary>
	/// Returns 0 when equipment 361 is found on idx, but only outside battle or for a party slot;
	/// an enemy in battle always gets 1.
	/// </summary>
	private int fly_down_chk(gameSystem.GameLib app, int idx)
	{
		int ret = 1;
		
		if (!app.battle_flg || idx < app.btl_ply_max)
		{
			if (ace_soubi_chk(app, idx, 361) != 0)
			{
				ret = 0;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns 1 only when btl_com_dat is 2 and any of bits 14, 19 or 24 (mask 17317888) is set in
	/// btl_chr_flg. Every other command value gives 0.
	/// </summary>
	private int ace_shade_chk(gameSystem.GameLib app, int idx)
	{
		int ret = 0;
		
		if (app.btl_com_dat == 2)
		{
			if ((app.btl_chr_flg[idx] & 17317888) != 0)
			{
				ret = 1;
			}
		}
		else if (app.btl_com_dat == 9)
		{
		}
		
		return ret;
	}
	
	private void btl_skl_act_req(gameSystem.GameLib app, int tag, int skl_idx)
	{
	}
	
	/// <summary>
	/// Adds gold to the stored total and caps it at 99999999. For a loss, the total is floored at 0
	/// and gold is reduced to the amount actually removed: holding 300 and adding -500 leaves 0 and
	/// records 300 as lost. The running lost total is capped at 999999999.
	/// </summary>
	private void hen_gold_add(gameSystem.GameLib app, int gold)
	{
		int zenkai = sint_get(app, app.scr_hensu, 308);  // Gold
		
		zenkai += gold;
		
		if (zenkai >= 99999999)
		{
			zenkai = 99999999;
		}
		
		if (gold < 0)
		{
			if (zenkai <= 0)
			{
				zenkai = 0;
				gold = sint_get(app, app.scr_hensu, 308) * -1;
			}
			
			sint_add(app, app.scr_hensu, 1006, gold * -1);  // Lost gold
			
			if (sint_get(app, app.scr_hensu, 1006) > 999999999)  // Lost gold limit
			{
				sint_set(app, app.scr_hensu, 1006, 999999999);
			}
		}
		
		sint_set(app, app.scr_hensu, 308, zenkai);
	}
	
	/// <summary>
	/// Only negative stat modifiers are raised to 0; positive ones are kept. After that, the four
	/// flags 16, 32, 64 and 128 are each set with mode 1.
	/// </summary>
	private void bad_stat_del(gameSystem.GameLib app, int idx)
	{
		if (app.btl_chr_add_agl[idx] < 0)
		{
			app.btl_chr_add_agl[idx] = 0;
		}
		if (app.btl_chr_add_str[idx] < 0)
		{
			app.btl_chr_add_str[idx] = 0;
		}
		if (app.btl_chr_add_def[idx] < 0)
		{
			app.btl_chr_add_def[idx] = 0;
		}
		if (app.btl_chr_add_mnd[idx] < 0)
		{
			app.btl_chr_add_mnd[idx] = 0;
		}
		
		btl_stat_flg_set(app, idx, 16, 1);
		btl_stat_flg_set(app, idx, 32, 1);
		btl_stat_flg_set(app, idx, 64, 1);
		btl_stat_flg_set(app, idx, 128, 1);
	}
	
	private void mon_zukan_set(gameSystem.GameLib app, int mon_num, int flg)
	{
		// Sets bit mon_num * 2 inside the 100-byte region of scr_flg that starts at 1202.
		byte_bit_set(app, app.scr_flg, 1202, 100, mon_num * 2, 1);
	}
	
	/// <summary>
	/// Takes a quick-save snapshot of the first 2000 flags and script variables. The position and
	/// muki are then written into slots 294, 295 and 1110 of the copy only, so the live scr_hensu
	/// is left as it was.
	/// </summary>
	private void q_save(gameSystem.GameLib app, int x, int y, int muki)
	{
		int num = 0;
		
		while (num < 2000)
		{
			app.mem_flg_q[num] = app.scr_flg[num];
			num++;
		}
		num = 0;
		
		while (num < 2000)
		{
			app.mem_hensu_q[num] = app.scr_hensu[num];
			num++;
		}
		
		app.mem_hensu_q[294] = (short)x;
		app.mem_hensu_q[295] = (short)y;
		app.mem_hensu_q[1110] = (short)muki;
	}
	
	/// <summary>
	/// Restores the quick-save snapshot, including the saved position and muki, and then calls
	/// load_set to apply it.
	/// </summary>
	private void q_load(gameSystem.GameLib app)
	{
		int num = 0;
		
		while (num < 2000)
		{
			app.scr_flg[num] = app.mem_flg_q[num];
			num++;
		}
		num = 0;
		
		while (num < 2000)
		{
			app.scr_hensu[num] = app.mem_hensu_q[num];
			num++;
		}
		
		load_set(app, true);
	}
	
	/// <summary>
	/// Runs once per frame for the three-item menu shown after a lost battle. While efe_draw_flg is
	/// 0 it reads input. Once efe_draw_flg has bit 128 set, it carries out the selAsk choice. While
	/// q_active2 is 0 it draws the menu.
	/// </summary>
	private void q_select(gameSystem.GameLib app)
	{
		int num, num2, num3, num7;
		string[] array = new string[]
		{
			"この戦闘の続きから再挑戦（１００ＡＨＰ消費）",
			"この戦闘の始めから再挑戦",
			"タイトルへ戻る"
		};
		string[] array2 = new string[]
		{
			"Resume battle (Costs 100 AHP)",
			"Retry",
			"Return to title"
		};
		num = 0;
		num7 = 0;
		
		if (app.efe_draw_flg == 0)
		{
			// A direct key or touch picks an item by index. Picking the one already selected
			// confirms it. Picking another one only moves the cursor with a sound, unless
			// touch_mode is nonzero, in which case it confirms at once.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 28672L) != 0L)
			{
				num = app.selAsk;
				app.selAsk = get_sc_key_idx(app.joyTrg & 28672L);
				
				if (num == app.selAsk)
				{
					num7 = 1;
				}
				else
				{
					if (touch_mode == 0)
					{
						snd_req_sub(app, 21, 1);
						num7 = 2;
					}
					else
					{
						num7 = 1;
					}
				}
			}
			
			if (num7 != 2)
			{
				if ((app.joyTrg & 1024L) != 0L || num7 != 0)
				{
					// Option 0 needs the stored balance plus the pending btl_shouhi_agp_num to be
					// at least 100. For example, a balance of 150 with -100 already pending gives
					// 50, so the choice is refused silently.
					if (app.selAsk != 0 || sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
					{
						snd_req_sub(app, 22, 1);
						if (app.selAsk != 0)
						{
							efe_set(app, 14, 5, 0, 0, 0);
						}
						else
						{
							app.q_active2 = 1;
							// Hides the menu through q_active2 and clears bits 10, 12 and 13 of
							// joyTrg so the same press is not read again.
							app.joyTrg &= -13313L;
							app.not_flip_cnt = 2;
						}
					}
				}
				else if ((app.joyCnt & 1L) != 0L)
				{
					snd_req_sub(app, 21, 1);
					// Up and down wrap the cursor within 0 to 2.
					app.selAsk--;
					
					if (app.selAsk < 0)
					{
						app.selAsk = 2;
					}
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					snd_req_sub(app, 21, 1);
					app.selAsk++;
					
					if (app.selAsk > 2)
					{
						app.selAsk = 0;
					}
				}
			}
		}
		else if ((app.efe_draw_flg & 128) != 0)
		{
			if (app.selAsk == 1)
			{
				btl_end_fbx_mov_reset(app);
				
				// Before the snapshot is restored, any pending AHP change is added to the stored
				// balance and saved, then zeroed so it is not applied twice.
				if (app.btl_shouhi_agp_num != 0)
				{
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					app.btl_shouhi_agp_num = 0;
				}
				btl_retry(app);
			}
			else if (app.selAsk == 0)
			{
				// The balance is checked again here because it can differ from the value seen when
				// the choice was made. Phase, flags, gauge and music are restored so the battle
				// goes on from where it stopped.
				if (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)
				{
					app.gamPha = 34;
					app.btl_pha = 5;
					btl_end_fbx_mov_reset(app);
					
					for (num3 = 0; num3 < app.btl_ply_max; num3++)
					{
						app.btl_chr_flg3[num3] |= 128;
					}
					
					tr_gauge_add(app, 0, 113);
					app.zenmetu_flg = false;
					app.battle_flg = true;
					app.battle_end_flg = false;
					app.scr_flg[KEY_DIR_26] = 0;
					
					if (japan)
					{
						btl_msg_log_set(app, "全回復で復活！！", string.Empty, 30);
					}
					else
					{
						btl_msg_log_set(app, "Revived with full HP & EP!", string.Empty, 30);
					}
					
					app.btl_auto_flg = false;
					// The 100 is recorded as pending rather than written at once. Within this
					// method it is committed only when option 1 or 2 is chosen later.
					app.btl_shouhi_agp_num += -100;
					bgm_stop(app);
					bgm_req(app, (int)app.keep_bgm_no);
					analytics_send_idx(app, 68, 1L);
				}
			}
			else
			{
				// Returning to the title commits the pending AHP change and destroys each enemy
				// effect object, asking for resources to be unloaded.
				app.gamPha = 5;
				app.fade_cnt = 5;
				
				if (app.btl_shouhi_agp_num != 0)
				{
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					app.btl_shouhi_agp_num = 0;
				}
				
				for (num3 = app.btl_ply_max; num3 < app.btl_chr_max; num3++)
				{
					if (app.btl_efe_obj_id_emy[num3 - app.btl_ply_max] != null)
					{
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[num3 - app.btl_ply_max]);
						app.btl_efe_obj_id_emy[num3 - app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
			}
			
			// Options 1 and 2 throw away this battle's rewards, combo counters, movement offsets
			// and effect objects; option 0 keeps them because the battle continues.
			if (app.selAsk != 0)
			{
				app.skl_combo_num = (app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = 0));
				app.btl_get_exp_bonus = (app.btl_get_gold_bonus = (app.btl_get_skill_point_bonus = 0));
				app.btl_get_exp = 0;
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
				
				for (num3 = 0; num3 < app.btl_chr_max; num3++)
				{
					app.btl_chr_move_x[ num3 ] = 0;
					app.btl_chr_move_y[ num3 ] = 0;
					if (num3 >= app.btl_ply_max && app.btl_efe_obj_id_emy[num3 - app.btl_ply_max] != null)
					{
						UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[num3 - app.btl_ply_max]);
						app.btl_efe_obj_id_emy[num3 - app.btl_ply_max] = null;
						GSYS.res_unload_req_flg = 1;
					}
				}
				
				if (app.lboss_gokou_id != null)
				{
					UnityEngine.Object.Destroy(app.lboss_gokou_id);
					app.lboss_gokou_id = null;
					GSYS.res_unload_req_flg = 1;
				}
				efe_all_reset(0, 0);
			}
			
			app.efe_draw_flg = 0;
		}
		
		// Rows are drawn 62 pixels apart starting at y 250. The selected row gets a highlight
		// color and style bit 4. An option 0 that cannot be paid for is drawn grey, and if it is
		// selected it loses that highlight bit.
		if (app.q_active2 == 0)
		{
			setFont(0, 30);
			
			for (num3 = 0; num3 < 3; num3++)
			{
				num2 = 30;
				num = 1;
				int r2 = 0;
				__setColor(app, 16777215);
				
				if (num3 == app.selAsk)
				{
					num2 = icade_col_par_get();
					__setColor(app, 16776960);
					int r3 = 0;
					setHutiColor(app, r3);
					num |= 4;
					r2 |= 32768;
				}
				
				if (num3 == 0 && sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num < 100)
				{
					if (num3 == app.selAsk)
					{
						num &= -5;
					}
					__setColor(app, 8421504);
				}
				
				app.sys_key_req_hosei_flg = 0;
				int height = 700;
				int top = 250 + num3 * 62 - 4;
				int bottom = 42;
				// The touch area sits 4 pixels above the text, 700 wide and 42 high at x 132, and
				// is bound to key KEY_DIR_0 plus the row. The correction flag is cleared only
				// around this call.
				draw_win_cur_area(app, 132, top, height, bottom, SYS_KEY_BUTTON_ON | r2, KEY_DIR_0 + num3);
				app.sys_key_req_hosei_flg = 1;
				
				top = 250 + num3 * 62;
				
				if (japan)
				{
					drawString_sub(app, array[ num3 ], 480, top, num);
				}
				else
				{
					drawString_sub(app, array2[ num3 ], 480, top, num);
				}
			}
			setFont(0, 26);
		}
	}
	
	/// <summary>
	/// Takes the battle-start snapshot in its own buffers, separate from the quick save, so it must
	/// run before btl_retry can restore anything meaningful. It also clears btl_retry_flg.
	/// </summary>
	private void btl_retry_data_init(gameSystem.GameLib app)
	{
		int num = 0;
		
		while (num < 2000)
		{
			app.mem_flg_btl[num] = app.scr_flg[num];
			num++;
		}
		num = 0;
		
		while (num < 2000)
		{
			app.mem_hensu_btl[num] = app.scr_hensu[num];
			num++;
		}
		
		app.mem_scr_btl_field = app.scr_btl_field;
		app.btl_retry_flg = 0;
	}
	
	/// <summary>
	/// Puts back the flags, variables and field from the battle-start snapshot, moves to phase 49,
	/// stops the music and marks the restart in btl_retry_flg.
	/// </summary>
	private void btl_retry(gameSystem.GameLib app)
	{
		int num = 0;
		
		while (num < 2000)
		{
			app.scr_flg[num] = app.mem_flg_btl[num];
			num++;
		}
		num = 0;
		
		while (num < 2000)
		{
			app.scr_hensu[num] = app.mem_hensu_btl[num];
			num++;
		}
		
		app.gamPha = 49;
		app.scr_btl_field = app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg = 1;
	}
	
	private void jinkei_chg(gameSystem.GameLib app, int jinkei_no, int mode)
	{
	}
	
	private void narabi_chk(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			if (app.scr_hensu[269 + i] < 0)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when skill_no is one of 12, 15, 18 or 25, and 1 otherwise, so a 0 here means the
	/// skill was found.
	/// </summary>
	private int tuigeki_skill_chk(gameSystem.GameLib app, int skill_no)
	{
		int[] array = new int[]
		{
			12,
			15,
			18,
			25
		};
		int num = 1;
		int num2 = array.Length;
		
		for (int i = 0; i < num2; i++)
		{
			if (array[i] == skill_no)
			{
				num = 0;
				break;
			}
		}
		
		return num;
	}
	
	/// <summary>
	/// For a party slot, returns the table entry for the character id stored in scr_hensu[269 +
	/// slot], which must be in the range 0 to 3. An enemy slot gets -1.
	/// </summary>
	private int get_eishou_efe(gameSystem.GameLib app, int chr_idx)
	{
		int num = -1;
		int[] array = new int[]
		{
			122,
			123,
			124,
			125
		};

		
		if (chr_idx < app.btl_ply_max)
		{
			num = array[(int)app.scr_hensu[269 + chr_idx] ];
		}
		
		return num;
	}
}
