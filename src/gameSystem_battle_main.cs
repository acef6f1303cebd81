/*
 * Runs a turn-based battle as a state machine keyed on app.btl_pha, handling the current phase on
 * each call. Several phases hand over to others with goto case in the same call, for example 26 to
 * 2, 29 to 30, 32 to 5, and 5 to 27, 16 and 17. The acting character is btl_act_que_tbl[0]; slots
 * below btl_ply_max are party members and the rest are enemies. Command input pushes phases onto
 * ret_btl_pha, so cancel keys pop back to the previous menu. Monster behaviour comes from the
 * six-value rule blocks in btl_mon_thk_tbl, which drive both event checks and action choice.
 */
using System;
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Returns nothing; every result is written into app, shared_data and the scene objects. Random
	/// rolls go through NextRandom(app), so adding or removing a call in any phase changes every
	/// later roll. A break leaves btl_pha unchanged, so the same case runs again on the next call;
	/// many branches use this to hold a phase until a timer, effect or message has finished.
	/// </summary>
	void btl_main(GameLib app)
	{
		// Every local is scratch for one call. wk, wk2, val, cnt and idx are reused with unrelated
		// meanings in different phases, so read each use from its nearest assignment. Anything
		// that must last past this call is stored in app. auto_chg starts false on every call and
		// becomes true only when auto mode is switched on earlier in the same call; the
		// target-selection and menu phases then copy it into btl_auto_chg_flg.
		int wk = 0, wk2 = 0, flag = 0, val = 0, cnt = 0, idx = 0, dam_wait = 4, efe_no = 0;
		int mem = 0, total = 0, j = 0, num = 0, param = 0, keep_sel = 0, skip_reason = 0, key_dir = 0;
		int k = 0, tbl_len = 0, count = 0, target = 0, rate = 0, dead_diff = 0;
		int size = 0, uni_idx = 0, mon_no = 0, rnd_mon = 0, list_len = 0, keep_area = 0, fast_idx = 0;
		int sp = 0, sp_rate = 0, agl_rate = 0, def_rate = 0, str_rate = 0;
		int keep_exp = 0, keep_skl = 0, keep_exp_bonus = 0, keep_skl_bonus = 0, next_ok = 0;
		long dam_base = 0, hp = 0, hp_total = 0, hp_rate = 0;
		short tag_num = 0, tag_max = 0;
		sbyte two_act = 0;
		float alpha = 0f, scale = 0f;
		bool hit = false;
		bool skill_set = false;
		bool stop_act = false;
		bool auto_chg = false;
		bool free_slot = false;
		bool moved = false;
		int[] pos;
		int[] tag_tbl, tag_list, used_tbl, ng_list, back_tbl;
		int[] lv_rate_tbl, lv_rate_tbl2, lv_rate_tbl3;
		string msg;
		string[] msgs;
		Vector3 pv, home, back;

		// Cleared on every call before any phase code can raise it again, including calls that end
		// in menu_ctrl below.
		app.tag_cur_pos_max = 0;

		// A pending retry request is consumed once here, and its only effect is to force the party
		// status panel to redraw.
		if (app.btl_retry_flg != 0)
		{
			app.ply_stat_draw_flg = 1;
			app.btl_retry_flg = 0;
		}

		// While any menu is open the battle phases are frozen: menu_ctrl handles the call and
		// nothing below runs. A menu value of KEY_DIR_20 also requests a map redraw before the
		// menu is processed.
		if (app.mnuFlg != 0)
		{
			if (app.mnuFlg == KEY_DIR_20)
			{
				app.map_rewrite_flg = 1;
			}
			menu_ctrl(app);
			return;
		}

		// The lock branch is tested first, so the toggle in the else-if below cannot run while the
		// lock is set. Auto mode therefore stays off until scr_btl_sakusen_lock is cleared.
		if (app.scr_btl_sakusen_lock != 0)
		{ /* 作戦モード変更不可時は解除する*/
			if (app.btl_auto_flg)
			{
				app.btl_auto_flg = false;
			}
		}
		else if (app.btl_pha != 9 && app.btl_pha != 8 && app.btl_com_roll_time == 0 && !app.bcombo_ply_flg && app.time_stop_flg == 0)
		{
			// Auto mode toggles on input bit 512 only when the outer guard holds: not in menu
			// phases 8 or 9, no command roll running, no combo in progress and no time stop. The
			// battle must also be live and not ending, and auto_lock_flg must be clear.
			if (app.battle_flg && !app.battle_end_flg && (app.joyTrg & 512L) != 0L && !app.auto_lock_flg)
			{
				// Both directions set sftKeyChg2 to 6 and signal the change through
				// btl_auto_flg_chg_chk_flg. Switching on also overrides the soft-key layout,
				// records auto_chg for this call, and stops any playing voice unless a boss voice
				// is active.
				app.btl_auto_flg = !app.btl_auto_flg;
				app.sftKeyChg2 = 6;
				app.btl_auto_flg_chg_chk_flg = true;

				if (app.btl_auto_flg)
				{
					app.sftKeyChg = 0;
					app.sftKeyChg2 = KEY_DIR_4;

					auto_chg = true;

					if (!app.btl_in_boss_voi_flg) voi_stop(app);
				}

				app.ply_stat_draw_flg = 1;
			}

			// Target selection writes btl_auto_chg_flg from auto_chg, so this fires on the call
			// after auto was switched on during a selection, and the half-made choice is dropped.
			// Mask -268435461 clears bits 4 and 268435456 of the actor's flags, mask -4194817
			// clears bits 4194304 and 512 of btl_moji_flg, and the phase returns to 2. For a party
			// member the six-entry command cursor is also reset.
			if (app.btl_auto_chg_flg)
			{
				app.btl_auto_chg_flg = false;
				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -268435461;
				app.btl_pha = 2;
				app.btl_moji_flg &= -4194817;
				if (app.btl_act_que_tbl[0] < app.btl_ply_max)
				{
					sel_ctrl_init(app, 0, app.selBtl, 6);
				}
			}
		}

		switch (app.btl_pha)
		{
		// Initial phase: resets per-action state and moves straight to phase 1. Zeroing the
		// return-phase stack index discards any cancel chain left from the previous action.
		case 0:
			app.btl_pha = 1;
			app.ret_btl_pha_idx = 0;

			sel_ctrl_init(app, 1, app.selBtl, 6);
			app.btlaniTime = 0;
			app.renkei_chr_idx = -1;

			// dam_req_idx_max is saved in dam_req_idx_max_kp before being zeroed. Phase 1 writes
			// it back after calling btl_data_ini and then clears the saved copy.
			app.dam_req_idx_max_kp = app.dam_req_idx_max;

			app.dam_req_idx_max = app.tag_set_idx_max = app.snd_set_idx_max = 0;

			app.keep_atk_wait = app.keep_snd_wait = 0;

			app.btl_moji_flg = 0;
			app.btl_com_dat = 0;
			app.kakure_end_flg = false;

			// In battles that allow escape, each of the six enemy slots gets a random starting
			// index of 0, 1 or 2 into its rotating skill list. Phase 2 reads that index when an
			// action code of 8 or 9 picks skills in turn.
			if (app.btl_esc_flg)
			{
				for (wk = 0; wk < 6; wk++)
				{
					app.btl_mst_skl_tbl_no[wk] = (sbyte)(NextRandom(app) % 3);
				}
			}

			app.ply_stat_draw_flg = 1;
			break;

		// Waits until an actor is ready and no message, movement or hiding end is pending.
		// btl_start_mov_wait counts down only during this wait.
		case 1:
			if (!app.act_chr_flg || app.kakure_end_flg || app.moji_time != 0 || app.chr_move_flg)
			{
				if (app.btl_start_mov_wait != 0)
				{
					app.btl_start_mov_wait--;
				}
			}
			else
			{
				// The battle scroll offset must have reached its target value before the actor may
				// start; until then the phase is held and nothing else happens.
				if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub)
				{
					break;
				}

				// For the opening move, the start wait counts down by one per call once the actor
				// is ready. When it reaches zero, camera shake stops, the opening-move flag clears
				// and the soft-key layout is set to 6.
				if (app.btl_start_mov)
				{
					if (app.btl_start_mov_wait != 0)
					{
						app.btl_start_mov_wait--;
						break;
					}

					cam_shake_flg = false;

					app.btl_start_mov = false;
					app.sftKeyChg2 = 6;
				}

				// Moves to phase KEY_DIR_17 and rebuilds per-action data with btl_data_ini. It
				// then restores the damage request count saved in phase 0 and clears the saved
				// copy so it cannot be restored twice.
				app.btl_pha = KEY_DIR_17;
				btl_data_ini(app);

				if (app.dam_req_idx_max_kp != 0)
				{
					app.dam_req_idx_max = app.dam_req_idx_max_kp;
					app.dam_req_idx_max_kp = 0;
				}

				chr_ani_chg_chk(app);
			}
			break;

		// Monster event check. Event charts selected by emy_heni_flg or emy_taru_iwa_flg can hold
		// the phase. A btl_wait_jyoken_chk result sends play out of the battle loop to gamPha
		// KEY_DIR_ALL; the second check applies only while btl_toki_end_ok is set, and it consumes
		// that flag.
		case 29:
			if (app.emy_heni_flg && btl_chart_draw_chk(app, 1) != 0) break;
			if (app.btl_pha != KEY_DIR_MOVE && app.emy_taru_iwa_flg && btl_chart_draw_chk(app, 3) != 0) break;

			if (btl_wait_jyoken_chk(app, 1) != 0)
			{
				app.gamPha = KEY_DIR_ALL;
			}
			else if (app.btl_toki_end_ok != 0 && btl_wait_jyoken_chk(app, 9) != 0)
			{
				app.gamPha = KEY_DIR_ALL;
				app.btl_toki_end_ok = 0;
			}
			else
			{
				app.startbtlaniTime = 0;
				app.btl_effect = 0;

				// Scans enemies in slot order and stops at the first one with an unfired event
				// rule that matches. When the loop ends, idx holds that enemy's slot, or equals
				// btl_emy_max if nothing matched.
				for (idx = 0; idx < app.btl_emy_max; idx++)
				{
					wk2 = 0;
					while (true)
					{
						hit = false;

						// An enemy is skipped, with wk left at -1, if it is dead or already has
						// flag bit 4 set. Case 107 and the skill menus set that bit when a skill
						// is queued.
						if (app.btl_chr_hp[idx + app.btl_ply_max] <= 0 || (app.btl_chr_flg[idx + app.btl_ply_max] & 4) != 0)
						{
							wk = -1;
							break;
						}

						// Each think table has one leading value at index 0, then six-value blocks
						// from index 1: condition type, condition value, action code, a flag that
						// when 1 requires a lowered stat or status bits 81408, a parameter, and a
						// use limit. Running past the end of the table ends the scan for this
						// enemy.
						tbl_len = btl_mon_thk_tbl[app.btl_mst_thk[idx]].Length;

						if (1 + wk2 * 6 >= tbl_len)
						{
							wk = -1;
							break;
						}

						wk = btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + wk2 * 6];
						val = btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + wk2 * 6 + 1];

						// A rule already marked in btl_mon_ev_chk is not retested, so each event
						// fires at most once until the re-arm loop at the end of phase 5 clears
						// its mark.
						if (!app.btl_mon_ev_chk[idx][wk2])
						{
							switch (wk)
							{
							// Condition 1 compares HP with a percentage of max HP: with max 5000
							// and value 30 it fires at 1500 HP or below. Condition 9 is the same
							// test but also requires this enemy to be the actor.
							case 1:
								if (app.btl_chr_hp[app.btl_ply_max + idx] <= app.btl_chr_hp_max[app.btl_ply_max + idx] * val / 100) hit = true;
								break;
							case 2:
								// These turn conditions fire only while this enemy is the acting
								// character. Condition 2 fires on every turn count divisible by
								// the value, so the value must be nonzero; condition 11 fires on
								// exactly that turn count.
								if (app.btl_chr_turn[app.btl_ply_max + idx] % val == 0 && idx + app.btl_ply_max == app.btl_act_que_tbl[0]) hit = true;
								break;
							case 11:
								if (app.btl_chr_turn[app.btl_ply_max + idx] == val && idx + app.btl_ply_max == app.btl_act_que_tbl[0]) hit = true;
								break;
							case 9:
								if (app.btl_chr_hp[app.btl_ply_max + idx] <= app.btl_chr_hp_max[app.btl_ply_max + idx] * val / 100 && idx + app.btl_ply_max == app.btl_act_que_tbl[0]) hit = true;
								break;
							case 12:
								// Condition 12 fires when the death-turn counter of any enemy slot
								// has reached the value. Every enemy slot is checked, including
								// empty ones.
								for (j = 0; j < app.btl_chr_max - app.btl_ply_max; j++)
								{
									if (app.btl_chr_death_turn[j] >= val && idx + app.btl_ply_max == app.btl_act_que_tbl[0]) hit = true;
								}
								break;
							case 16:
								if (app.skl_count[app.btl_ply_max + idx] == val && idx + app.btl_ply_max == app.btl_act_que_tbl[0]) hit = true;
								break;
							case 13:
								if (idx + app.btl_ply_max == app.btl_act_que_tbl[0])
								{
									// Condition 13 counts living party members that carry flag bit
									// 8192, and fires when that count is at least the value.
									count = 0;
									for (j = 0; j < app.btl_ply_max; j++)
									{
										if (app.btl_chr_hp[j] > 0 && (app.btl_chr_flg[j] & 8192) != 0)
										{
											count++;
										}
									}
									if (count >= val) hit = true;
								}
								break;
							case 6:
								// Condition 6 with value 4 needs the whole party down, meaning
								// btl_ply_death equals btl_ply_max. Any other value fires as soon
								// as one party member has zero HP.
								if (val == 4)
								{
									if (app.btl_ply_death == app.btl_ply_max) hit = true;
								}
								else
								{
									for (j = 0; j < app.btl_ply_max; j++)
									{
										if (app.btl_chr_hp[j] <= 0)
										{
											hit = true;
											break;
										}
									}
								}
								break;
							case 7:
							case 10:
								// Conditions 7 and 10 count downed party members whose member id
								// is not the value, and fire when that count is exactly
								// btl_ply_max minus 1. With four members and value 2, it fires
								// once the three members other than id 2 are down. Condition 10
								// also requires this enemy to be acting.
								num = 0;
								flag = wk;
								for (j = 0; j < app.btl_ply_max; j++)
								{
									if (app.scr_hensu[269 + j] != val && app.btl_chr_hp[j] <= 0) num++;
								}

								if (num == app.btl_ply_max - 1)
								{
									if (flag != 10 || idx + app.btl_ply_max == app.btl_act_que_tbl[0])
										hit = true;
								}
								break;
							case 8:
								// Condition 8 fires whenever a member with the given id is in the
								// party, regardless of that member's HP.
								for (j = 0; j < app.btl_ply_max; j++)
								{
									if (app.scr_hensu[269 + j] == val)
									{
										hit = true;
										break;
									}
								}
								break;
							}
						}

						// Only a matched rule with an action code of 101 or more counts as an
						// event here. Matches with lower codes are action rules, which the enemy
						// action choice in phase 2 handles.
						if (hit && btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + wk2 * 6 + 2] >= 101)
						{
							break;
						}

						// A -1 in the next block's condition slot ends the list. It is copied into
						// wk so that the outer loop moves on to the next enemy.
						if (btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + (wk2 + 1) * 6] == -1)
						{
							wk = btl_mon_thk_tbl[app.btl_mst_thk[idx]][1 + (wk2 + 1) * 6];
							break;
						}
						wk2++;
					}
					if (wk != -1) break;
				}

				// If no event matched, the phase becomes KEY_DIR_14, or 5 when the whole party is
				// down. Otherwise the matching block's offset and the enemy slot are saved for
				// case 30, which runs in this same call.
				if (idx == app.btl_emy_max)
				{
					app.btl_pha = KEY_DIR_14;
					if (app.btl_ply_death == app.btl_ply_max)
					{
						app.btl_pha = 5;
					}
				}
				else
				{
					app.keep_ev_no = (sbyte)(1 + wk2 * 6);
					app.keep_ev_chr = (sbyte)idx;
					goto case 30;
				}
			}
			break;

		// Event execution. The phase is set to KEY_DIR_18 first and is only replaced below. The
		// action code comes from offset +2 of the saved block, and its parameter from offset +4.
		case 30:
			app.btl_pha = KEY_DIR_18;

			wk = btl_mon_thk_tbl[app.btl_mst_thk[app.keep_ev_chr]][app.keep_ev_no + 2];
			switch (wk)
			{
			case 102:
			case 109:
			case 111:
				// Dialogue codes 102, 109 and 111 start a message only while startbtlaniTime is
				// zero, which case 29 guarantees on entry. The completion block at the end of this
				// case runs only when btlaniTime reads zero at that point.
				if (app.startbtlaniTime == 0)
				{
					app.moji_time = app.btlaniTime = KEY_DIR_28;
					app.startbtlaniTime = app.btlaniTime;

					app.speak_tbl_idx = btl_mon_thk_tbl[app.btl_mst_thk[app.keep_ev_chr]][app.keep_ev_no + 4];

					app.Attack_Target = -1;
					app.btl_moji_flg |= SYS_KEY_BUTTON_MOVE_END;

					app.kaiwa_flg = true;

					// In escapable battles the line is shown for KEY_DIR_18 and both timers are
					// reset to that value; otherwise the line is shown for 80.
					if (app.btl_esc_flg)
					{
						btl_msg_set(app, app.speak_tbl_idx, KEY_DIR_18);
						app.moji_time = app.btlaniTime = KEY_DIR_18;
					}
					else
					{
						btl_msg_set(app, app.speak_tbl_idx, 80);
					}
				}
				break;

			// Code 107 forces the current actor, btl_act_que_tbl[0], to use the skill at offset
			// +4. When scr_hensu[317] is 168, skill 303 is replaced by 286. The default target
			// area is that of party slot 0.
			case 107:
				app.btl_chr_skill[app.btl_act_que_tbl[0]] = btl_mon_thk_tbl[app.btl_mst_thk[app.keep_ev_chr]][app.keep_ev_no + 4];
				if (app.scr_hensu[317] == 168 && app.btl_chr_skill[app.btl_act_que_tbl[0]] == 303)
				{
					app.btl_chr_skill[app.btl_act_que_tbl[0]] = 286;
				}
				app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[0];

				// Skill types 6 and 7 aim at the caster's own side: at the caster's area, or for
				// effect id KEY_DIR_10 at the area of the first enemy slot with zero HP. Other
				// skills pick a random party member; that retry loop only ends if at least one
				// member has positive btl_chr_hp_write.
				if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 7
					|| skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][2] == 6)
				{
					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[app.btl_act_que_tbl[0]];

					if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][8] == KEY_DIR_10)
					{
						for (k = app.btl_ply_max; k < app.btl_chr_max; k++)
						{
							if (app.btl_chr_hp[k] <= 0)
							{
								app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[k];
								break;
							}
						}
					}
				}
				else
				{
					do
					{
						target = NextRandom(app) % app.btl_ply_max;
					} while (app.btl_chr_hp_write[target] <= 0);

					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[target];
				}

				// Range 2 overrides whatever the branches above chose and sets the target to the
				// caster's own area.
				if (skill_data_tbl[app.btl_chr_skill[app.btl_act_que_tbl[0]]][3] == 2)
				{
					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[app.btl_act_que_tbl[0]];
				}

				// Bit 4 marks the skill as queued, so phase 2 runs btl_chr_skill instead of
				// opening the command menu. The event is marked as fired and its use count raised.
				// skill_set stops the completion block below from marking it a second time.
				app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;

				app.btlaniTime = 0;
				app.btl_pha = KEY_DIR_14;
				app.btl_mon_ev_chk[app.keep_ev_chr][app.keep_ev_no / 6] = true;
				app.btl_mon_ev_cnt[app.keep_ev_chr][app.keep_ev_no / 6]++;

				skill_set = true;

				// When the turn passes between sides, enemy after party or party after enemy, the
				// skill combo counters restart. act_chr_idx then records the new actor for the
				// next comparison; phase 26 repeats this check.
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.act_chr_idx < app.btl_ply_max ||
					app.btl_act_que_tbl[0] < app.btl_ply_max && app.act_chr_idx >= app.btl_ply_max)
				{
					app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
				}

				app.act_chr_idx = app.btl_act_que_tbl[0];
				break;

			// Code 103 only sets btl_ranaway_flg. The enemy action choice in phase 2 later turns
			// it into a flee and clears the flag.
			case 103:
				app.btl_ranaway_flg = true;
				app.btlaniTime = 0;
				break;
			}

			// Completes an event that has no queued skill, once btlaniTime is zero. Dialogue codes
			// close the conversation and mark the event on every enemy with the same monster
			// number, so copies of that monster do not repeat the line. Other codes mark only the
			// enemy that triggered the event.
			if (app.btlaniTime == 0 && !skill_set)
			{
				app.btl_pha = KEY_DIR_17;

				if (wk == 102 || wk == 109 || wk == 110 || wk == 111)
				{
					app.kaiwa_flg = false;
					btl_msg_log_clear(app);

					for (j = 0; j < app.btl_emy_max; j++)
					{
						if (app.btl_emy_no[app.keep_ev_chr] == app.btl_emy_no[j])
						{
							app.btl_mon_ev_chk[j][app.keep_ev_no / 6] = true;
							app.btl_mon_ev_cnt[j][app.keep_ev_no / 6]++;
						}
					}
				}
				else
				{
					app.btl_mon_ev_chk[app.keep_ev_chr][app.keep_ev_no / 6] = true;
					app.btl_mon_ev_cnt[app.keep_ev_chr][app.keep_ev_no / 6]++;
				}
			}
			break;

		// Start of the actor's turn: instant-death checks, per-turn HP and SP changes, status
		// counters and lost turns, after which phase 2 runs in the same call. Several blocks take
		// two passes, using other_flg bits 4096 and 64 to remember that their numbers were already
		// requested.
		case 26:
			stop_act = false;
			app.cptDrw |= 16384;
			app.btl_com_dat = 8;

			// The heavy checks run when the actor lacks flag 524288 or has any of status bits
			// 3072. flag is 1 when no skill is queued (bit 4 clear), and most effects below apply
			// only in that case.
			if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 524288) == 0 ||
				(app.btl_chr_stat[app.btl_act_que_tbl[0]] & 3072) != 0)
			{
				flag = 0;
				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0)
				{
					flag = 1;
				}

				// Instant death is skipped while either two-pass marker in other_flg (bits 4160)
				// is set, so it is tested only on the first pass of a turn.
				if (flag == 1 && (app.other_flg & 4160) == 0)
				{
					// Applies to party members in formation KEY_DIR_0 and to anyone wearing
					// accessory 336. The chance is KEY_DIR_21 percent whenever the formation is
					// KEY_DIR_0, otherwise KEY_DIR_13 percent. A hit plays effect 123, sets
					// death_set_flg for phase 32 to apply through btl_death_set, moves to phase
					// KEY_DIR_20 and ends the call.
					if (app.btl_jinkei_type == KEY_DIR_0 && app.btl_act_que_tbl[0] < app.btl_ply_max ||
						ace_soubi_chk(app, app.btl_act_que_tbl[0], 336) != 0)
					{
						rate = KEY_DIR_13;
						if (app.btl_jinkei_type == KEY_DIR_0) rate = KEY_DIR_21;

						if (NextRandom(app) % 100 < rate)
						{
							pos = new int[3];
							efe_pos_set(app, app.btl_act_que_tbl[0], 0, pos);
							app.battle_efe_idx = (short)effect_request(123, pos[0], pos[1], pos[2], app.btl_act_que_tbl[0] + 1, 0, btl_efe_size_get(app, app.btl_act_que_tbl[0]), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

							app.btl_pha = KEY_DIR_20;
							app.death_set_flg = true;

							if (app.btl_jinkei_type == KEY_DIR_0)
							{
								if (japan)
								{
									btl_msg_log_set2(app, "陣形：絶対にパート１の効果発動･･･", KEY_DIR_16);
								}
								else
								{
									btl_msg_log_set2(app, "Formation: Absolute's effects unleashed...", KEY_DIR_16);
								}
							}
							else if (japan)
							{
								btl_msg_log_set2(app, "デッドエンドジュエルの効果発動･･･", KEY_DIR_16);
							}
							else
							{
								btl_msg_log_set2(app, "Dead End Jewel's effects unleashed...", KEY_DIR_16);
							}
							break;
						}
					}

					// Flag 67108864 works as a countdown. When stat_counter_reset returns nonzero
					// for it, the same death sequence runs, unless an earlier check in this turn
					// already set death_set_flg.
					if (!app.death_set_flg && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 67108864) != 0 &&
						stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_5, 67108864, 1) != 0)
					{
						pos = new int[3];
						efe_pos_set(app, app.btl_act_que_tbl[0], 0, pos);
						app.battle_efe_idx = (short)effect_request(123, pos[0], pos[1], pos[2], app.btl_act_que_tbl[0] + 1, 0, btl_efe_size_get(app, app.btl_act_que_tbl[0]), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));

						app.btl_pha = KEY_DIR_20;
						app.death_set_flg = true;

						if (japan)
						{
							btl_msg_log_set2(app, "戦闘不能カウントが0になった･･･", KEY_DIR_16);
						}
						else
						{
							btl_msg_log_set2(app, "Countdown has reached 0...", KEY_DIR_16);
						}
						break;
					}
				}

				// Per-turn HP and SP changes come from flg2 bit KEY_DIR_4, leader effect KEY_DIR_0
				// on enemies, back-row party members in formation 9, and accessories 339 and 340.
				// The block is skipped while the USER_KEY_BUTTON_MAX bit of other_flg marks a
				// status drain in progress.
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_4) != 0 ||
					(app.leader_kouka == KEY_DIR_0 && app.btl_act_que_tbl[0] >= app.btl_ply_max ||
					(app.btl_jinkei_type == 9 && app.btl_act_que_tbl[0] < app.btl_ply_max && app.btl_chr_pos[app.btl_act_que_tbl[0]] == 2 ||
					(ace_soubi_chk(app, app.btl_act_que_tbl[0], 339) != 0 || ace_soubi_chk(app, app.btl_act_que_tbl[0], 340) != 0))))
				{
					if ((app.other_flg & USER_KEY_BUTTON_MAX) == 0)
					{
						// Second pass: waits until the requested effect and damage numbers are
						// gone, then clears bit 4096, closes the action with btl_act_end and moves
						// to phase KEY_DIR_14. The actor spends this turn on the change.
						if ((app.other_flg & 4096) != 0)
						{
							if (app.battle_efe_idx != -1 && app.efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.draw_dam_num_chk)
							{
								break;
							}
							app.other_flg &= -4097;
							btl_act_end(app, 1);
							app.btl_pha = KEY_DIR_14;
						}
						else
						{
							// First pass: each request uses a delay of 6 plus wk, and wk grows by
							// 10 per request, so the numbers appear staggered at 6, 16, 26 and so
							// on. Any request sets bit 4096 and ends the call. If no request was
							// made, wk stays 0 and the turn continues.
							wk = 0;
							if (flag == 1)
							{
								if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_4) != 0 &&
									stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_17, KEY_DIR_4, 2) == 0)
								{
									app.other_flg |= 4096;
									// The flg2 KEY_DIR_4 amount is a tenth of max HP, capped at
									// 10000: 250000 max HP gives 25000, which is capped to 10000.
									// It applies only when stat_counter_reset returns 0 for that
									// effect.
									app.btl_damage_point = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 10;

									if (app.btl_damage_point > 10000)
									{
										app.btl_damage_point = 10000;
									}

									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point, 0, 14, 6 + wk);
									wk += 10;
								}

								// Back-row members in formation 9 get a fifth of max SP and a
								// negated max HP divided by KEY_DIR_8 in the same pass. Accessory
								// 339 and the enemy leader effect use a tenth of max HP; accessory
								// 340 uses a tenth of max SP.
								if (app.btl_jinkei_type == 9 && app.btl_act_que_tbl[0] < app.btl_ply_max && app.btl_chr_pos[app.btl_act_que_tbl[0]] == 2)
								{
									app.other_flg |= 4096;
									app.btl_damage_point = app.btl_chr_sp_max[app.btl_act_que_tbl[0]] / 5;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point, 1, 14, 6 + wk);
									wk += 10;

									app.btl_damage_point = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / KEY_DIR_8;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * -1, 0, 14, 6 + wk);
									wk += 10;
								}
								if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 339) != 0)
								{
									app.other_flg |= 4096;
									app.btl_damage_point = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 10;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point, 0, 14, 6 + wk);
									wk += 10;
								}
								if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 340) != 0)
								{
									app.other_flg |= 4096;
									app.btl_damage_point = app.btl_chr_sp_max[app.btl_act_que_tbl[0]] / 10;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point, 1, 14, 6 + wk);
									wk += 10;
								}
								if (app.leader_kouka == KEY_DIR_0 && app.btl_act_que_tbl[0] >= app.btl_ply_max)
								{
									app.other_flg |= 4096;
									app.btl_damage_point = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 10;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point, 0, 14, 6 + wk);
									wk += 10;
								}
							}

							if (wk != 0) break;
						}
					}
				}

				// Status bits 4608 and accessory 352 drain the actor at the start of the turn,
				// using the same two-pass pattern keyed on the USER_KEY_BUTTON_MAX bit of
				// other_flg.
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 4608) != 0 ||
					ace_soubi_chk(app, app.btl_act_que_tbl[0], 352) != 0)
				{
					// Second pass: once the numbers are done, bit 64 is cleared with mask -65 and
					// the action is closed. A surviving actor moves to phase KEY_DIR_14. If the
					// drain left the actor at zero HP, the phase becomes 5 and other_flg gets
					// KEY_DIR_4, which phases 32 and 5 check before applying post-skill effects
					// and delays.
					if ((app.other_flg & USER_KEY_BUTTON_MAX) != 0)
					{
						if (app.battle_efe_idx != -1 && app.efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.draw_dam_num_chk)
						{
							break;
						}
						app.other_flg &= -65;
						wk = app.btl_act_que_tbl[0];
						btl_act_end(app, 1);

						if (app.btl_chr_hp[wk] > 0)
						{
							app.btl_pha = KEY_DIR_14;
						}
						else
						{
							app.btl_pha = 5;
							app.other_flg |= KEY_DIR_4;
							break;
						}
					}
					else
					{
						cnt = 0;
						val = 0;
						if (flag == 1)
						{
							if (stat_counter_reset(app, app.btl_act_que_tbl[0], 1, SYS_KEY_BUTTON_OFF, 0) == 0)
							{
								if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & SYS_KEY_BUTTON_OFF) != 0)
								{
									// The SYS_KEY_BUTTON_OFF status drains 3 to 5 percent of max
									// HP, at least 1 and at most 200. For example, 3000 max HP
									// with a roll of 4 gives 120, while 10000 max HP with a roll
									// of 5 gives 500, capped to 200. The marker bit is set
									// whenever stat_counter_reset returns 0, even if the status
									// bit itself is clear.
									wk2 = NextRandom(app) % 3 + 3;
									wk = 200;

									app.btl_damage_point = app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * wk2 / 100;

									if (app.btl_damage_point > wk)
									{
										app.btl_damage_point = wk;
									}
									else if (app.btl_damage_point <= 0)
									{
										app.btl_damage_point = 1;
									}

									val += 5;
									cnt = 1;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * -1, 8, 14, 3 + val);
								}

								app.other_flg |= USER_KEY_BUTTON_MAX;
							}

							if (stat_counter_reset(app, app.btl_act_que_tbl[0], 5, 4096, 0) == 0)
							{
								if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 4096) != 0)
								{
									// Status 4096 takes a quarter of current HP and a quarter of
									// current SP, each at least 1. Accessory 352 takes half of
									// current SP. val steps the delays through 8, 13 and 18 so the
									// numbers do not overlap.
									app.btl_damage_point = app.btl_chr_hp_write[app.btl_act_que_tbl[0]] / 4;
									if (app.btl_damage_point <= 0) app.btl_damage_point = 1;
									val += 5;
									cnt = 1;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * -1, 8, 14, 3 + val);

									app.btl_damage_point = app.btl_chr_sp_write[app.btl_act_que_tbl[0]] / 4;
									if (app.btl_damage_point <= 0) app.btl_damage_point = 1;
									val += 5;
									cnt = 1;
									dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * -1, KEY_DIR_6, 14, 3 + val);
								}

								app.other_flg |= USER_KEY_BUTTON_MAX;
							}

							if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 352) != 0)
							{
								app.btl_damage_point = app.btl_chr_sp_write[app.btl_act_que_tbl[0]] / 2;

								if (app.btl_damage_point <= 0) app.btl_damage_point = 1;
								val += 5;
								cnt = 1;
								dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * -1, KEY_DIR_6, 14, 3 + val);

								app.other_flg |= USER_KEY_BUTTON_MAX;
							}
						}
						// Any drain request sets cnt, which ends the call so that the second pass
						// can wait for the numbers to finish.
						if (cnt != 0) break;
					}
				}
			}

			// Status counters advance when the actor has neither flag 524288 nor a queued skill
			// (bit 4), or has a queued skill while under one of status bits 3072. Each
			// stat_counter_reset call passes a counter slot, the bits to clear, and the word they
			// live in: 0 for stat, 1 for flg, 2 for flg2.
			if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 524292) == 0 ||
				(app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0 &&
				(app.btl_chr_stat[app.btl_act_que_tbl[0]] & 3072) != 0)
			{
				// If status 16384 is gone once its counter has advanced, flg2 bit 4 is cleared as
				// well, using mask -5.
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 16384) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_9, 16384, 0);

					if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 16384) == 0)
						app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= -5;
				}

				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8192) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 8, 8192, 1);
				}
				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 16384) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_3, 16384, 1);
				}
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 131072) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_15, 131072, 2);
				}
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1050880) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_12, 1050880, 2);
				}
				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 67584) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_13, 67584, 1);
				}
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 81920) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_6, 81920, 2);
				}
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 32896) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_8, 32896, 2);
				}
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & int.MinValue) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_4, int.MinValue, 2);
				}
				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8388608) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_10, 8388608, 1);
				}
				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 2097152) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_11, 2097152, 1);
				}
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & KEY_DIR_22) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 9, KEY_DIR_22, 0);
				}
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 68) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 10, 68, 0);
				}
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & KEY_DIR_5) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 11, KEY_DIR_5, 0);
				}
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 136) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_0, 136, 0);
				}

				// When the flg2 33554432 effect ends, the character is scaled back to the size
				// saved in btl_chr_scale_kp, passed as a percentage (0.8 becomes 80).
				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0 &&
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_16, 33554432, 2) != 0)
				{
					btl_chr_scale_req_set(app, app.btl_act_que_tbl[0], (int)(app.btl_chr_scale_kp[app.btl_act_que_tbl[0], 0] * 100.0f), KEY_DIR_18, 10);
				}

				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_20) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_18, KEY_DIR_20, 2);
				}

				if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 8) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], KEY_DIR_14, 8, 2);
				}

				// Status 8192 costs the turn with KEY_DIR_8 percent chance while
				// stat_counter_reset returns 0, and status 65536 with KEY_DIR_13 percent. A lost
				// turn sets a message bit, clears some other message bits, moves to phase 5, and
				// sets stop_act and mahi_sleep_flg. The printed message follows a fixed priority:
				// bit KEY_DIR_4, then 524288, then KEY_DIR_20, then 4096.
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0 &&
					stat_counter_reset(app, app.btl_act_que_tbl[0], 6, 8192, 0) == 0 && NextRandom(app) % 100 < KEY_DIR_8)
				{
					app.btl_moji_flg |= 4096;
					app.btl_moji_flg &= -1048625;
					app.btl_pha = 5;

					app.moji_time = app.btlaniTime = KEY_DIR_0;
					stop_act = true;
					app.mahi_sleep_flg = true;
				}

				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 65536) != 0 &&
					stat_counter_reset(app, app.btl_act_que_tbl[0], 7, 65536, 0) == 0 && NextRandom(app) % 100 < KEY_DIR_13)
				{
					app.btl_moji_flg |= KEY_DIR_20;
					app.btl_moji_flg &= -1052689;
					app.btl_pha = 5;

					app.moji_time = app.btlaniTime = KEY_DIR_0;
					stop_act = true;
					app.mahi_sleep_flg = true;
				}

				// The SYS_KEY_BUTTON_ON status only advances its counter. Status 32768 advances,
				// and on the turn its bit disappears it applies common status 8 through
				// kyoutuu_stat_set and plays effect 274 on the actor.
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 3, SYS_KEY_BUTTON_ON, 0);
				}
				else if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 32768) != 0)
				{
					stat_counter_reset(app, app.btl_act_que_tbl[0], 0, 32768, 0);

					if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 32768) == 0)
					{
						kyoutuu_stat_set(app, app.btl_act_que_tbl[0], 8, 0, 200, 0, 0);
						pos = new int[3];
						efe_pos_set(app, app.btl_act_que_tbl[0], 0, pos);
						app.battle_efe_idx = (short)effect_request(274, pos[0], pos[1], pos[2], app.btl_act_que_tbl[0] + 1, 0, btl_efe_size_get(app, app.btl_act_que_tbl[0]), new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
					}
				}

				// Status 2048, which leads to the asleep message, and SYS_KEY_BUTTON_MOVE_END,
				// which leads to the paralysis message, cost the turn with no roll whenever
				// stat_counter_reset returns 0.
				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 2048) != 0 &&
					stat_counter_reset(app, app.btl_act_que_tbl[0], 4, 2048, 0) == 0)
				{
					app.btl_moji_flg |= 524288;
					app.btl_moji_flg &= -1052689;
					app.btl_pha = 5;

					app.moji_time = app.btlaniTime = KEY_DIR_0;
					stop_act = true;
					app.mahi_sleep_flg = true;
				}

				if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & SYS_KEY_BUTTON_MOVE_END) != 0 &&
					stat_counter_reset(app, app.btl_act_que_tbl[0], 2, SYS_KEY_BUTTON_MOVE_END, 0) == 0)
				{
					app.btl_moji_flg |= KEY_DIR_4;
					app.btl_moji_flg &= -1052705;
					app.btl_pha = 5;

					app.moji_time = app.btlaniTime = KEY_DIR_0;
					stop_act = true;
					app.mahi_sleep_flg = true;
				}

				// Only an actor not already stopped gets these checks. A nonzero btl_chr_vector
				// means the model faces away; it is turned back and the turn is spent. Party
				// models are addressed by member id from scr_hensu[269 + slot], enemy models by 8
				// plus the enemy index.
				if (!app.mahi_sleep_flg)
				{
					if (app.btl_chr_vector[app.btl_act_que_tbl[0]] != 0)
					{
						app.btl_chr_vector[app.btl_act_que_tbl[0]] = 0;

						if (app.btl_act_que_tbl[0] < app.btl_ply_max)
						{
							M_postRotate2(0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]], 0.0f, 180.0f, 0.0f);
							// The z scale factor (vector * -2 + 1) is +1 for vector 0 and -1 for
							// vector 1. vector was just set to 0, so the model gets its normal z
							// scale back.
							M_postScale(0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]], app.btl_chr_scale[app.btl_act_que_tbl[0], 0], app.btl_chr_scale[app.btl_act_que_tbl[0], 1], app.btl_chr_scale[app.btl_act_que_tbl[0], 2] * (app.btl_chr_vector[app.btl_act_que_tbl[0]] * -2 + 1));
						}
						else
						{
							M_postRotate2(8 + app.btl_act_que_tbl[0] - app.btl_ply_max, 0.0f, 180.0f, 0.0f);
							M_postScale(8 + app.btl_act_que_tbl[0] - app.btl_ply_max, app.btl_chr_scale[app.btl_act_que_tbl[0], 0], app.btl_chr_scale[app.btl_act_que_tbl[0], 1], app.btl_chr_scale[app.btl_act_que_tbl[0], 2] * (app.btl_chr_vector[app.btl_act_que_tbl[0]] * -2 + 1));
						}

						app.btl_pha = 5;
						stop_act = true;
						app.mahi_sleep_flg = true;
					}
					else if (chr_amr_chk(app, app.btl_act_que_tbl[0], 252) != 0 && NextRandom(app) % 100 < KEY_DIR_3)
					{
						// Armor 252 costs the turn with KEY_DIR_3 percent chance. This message is
						// logged with an empty second part and a duration of KEY_DIR_18.
						if (japan)
						{
							btl_msg_log_set(app, "恥ずかしさがこみ上げてきて動けない･･･", string.Empty, KEY_DIR_18);
						}
						else
						{
							btl_msg_log_set(app, " is too filled with embarrassment to move...", string.Empty, KEY_DIR_18);
						}

						app.btl_pha = 5;
						app.moji_time = app.btlaniTime = KEY_DIR_18;
						stop_act = true;
						app.mahi_sleep_flg = true;
					}
					else if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
					{
						// Enemies with zero agility and monster numbers 150 to 167 never act.
						// Enemies under leader effect KEY_DIR_1 idle with KEY_DIR_ANA_ALL percent
						// chance, unless they carry flg2 bit 536870912.
						if (app.btl_chr_agl[app.btl_act_que_tbl[0]] == 0)
						{
							if (app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] >= 150 && app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] < 168)
							{
								if (japan)
								{
									btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), "は静かに佇んでいる･･", KEY_DIR_18);
								}
								else
								{
									btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), " is lingering around quietly...", KEY_DIR_18);
								}

								app.btl_pha = 5;
								app.moji_time = app.btlaniTime = KEY_DIR_18;
								stop_act = true;
								app.mahi_sleep_flg = true;
							}
						}
						else if (app.leader_kouka == KEY_DIR_1 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 536870912) == 0 && NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
						{
							if (japan)
							{
								btl_msg_log_set(app, "隊長を尊敬できずなまけている。", string.Empty, KEY_DIR_18);
							}
							else
							{
								btl_msg_log_set(app, " cannot respect the leader and is doing nothing.", string.Empty, KEY_DIR_18);
							}

							app.btl_pha = 5;
							app.moji_time = app.btlaniTime = KEY_DIR_18;
							stop_act = true;
							app.mahi_sleep_flg = true;
						}
					}

					// This side-change combo reset matches the one in case 107, so the combo
					// counters restart whether the turn begins from an event or from normal order.
					if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.act_chr_idx < app.btl_ply_max ||
						app.btl_act_que_tbl[0] < app.btl_ply_max && app.act_chr_idx >= app.btl_ply_max)
					{
						app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
					}

					app.act_chr_idx = app.btl_act_que_tbl[0];
				}

				app.ply_stat_draw_flg = 1;

				// btl_moji_flg selects the message for a lost turn. Party members are named by
				// member id and enemies by emy_name_get. The random lines are picked with
				// NextRandom modulo the array length, so each roll here also advances the shared
				// sequence.
				if ((app.btl_moji_flg & KEY_DIR_4) != 0)
				{
					if (app.btl_act_que_tbl[0] < app.btl_ply_max)
					{
						if (japan)
						{
							btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]), "は麻痺して動けない！", KEY_DIR_18);
						}
						else
						{
							btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]), " is paralyzed and cannot move!", KEY_DIR_18);
						}
					}
					else if (japan)
					{
						btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), "は麻痺して動けない！", KEY_DIR_18);
					}
					else
					{
						btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), " is paralyzed and cannot move!", KEY_DIR_18);
					}
				}
				else if ((app.btl_moji_flg & 524288) != 0)
				{
					if (app.btl_act_que_tbl[0] < app.btl_ply_max)
					{
						if (japan)
						{
							btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]), "は眠っている･･", KEY_DIR_18);
						}
						else
						{
							btl_msg_log_set(app, get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]), " is asleep...", KEY_DIR_18);
						}
					}
					else if (japan)
					{
						btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), "は眠っている･･", KEY_DIR_18);
					}
					else
					{
						btl_msg_log_set(app, emy_name_get(app, app.btl_act_que_tbl[0]), " is asleep...", KEY_DIR_18);
					}
				}
				else if ((app.btl_moji_flg & KEY_DIR_20) != 0)
				{
					if (app.btl_act_que_tbl[0] < app.btl_ply_max)
					{
						if (japan)
						{
							msgs = new string[] { "ため息が押し寄せてくる", "疲れで笑いが止まらない", "寝ているのか起きているのか分らない･･" };
							msg = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
							btl_msg_log_set(app, msg, msgs[NextRandom(app) % 3], KEY_DIR_18);
						}
						else
						{
							msgs = new string[] { " is sighing...", " cannot stop laughing from fatigue...", " is asleep or awake or both...?" };
							msg = string.Format("{0} ", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
							btl_msg_log_set(app, msg, msgs[NextRandom(app) % 3], KEY_DIR_18);
						}
					}
					else if (japan)
					{
						msgs = new string[] { "やる気が出ない･･", "諦めたようだ･･", "逃げようとしている･･" };
						msg = string.Format("{0}は", emy_name_get(app, app.btl_act_que_tbl[0]));
						btl_msg_log_set(app, msg, msgs[NextRandom(app) % 3], KEY_DIR_18);
					}
					else
					{
						msgs = new string[] { "has lost the will to do anything...", "has given up hope...", "is trying to run away..." };
						msg = string.Format("{0} ", emy_name_get(app, app.btl_act_que_tbl[0]));
						btl_msg_log_set(app, msg, msgs[NextRandom(app) % 3], KEY_DIR_18);
					}
				}
				else if ((app.btl_moji_flg & 4096) != 0)
				{
					if (app.btl_act_que_tbl[0] < app.btl_ply_max)
					{
						if (japan)
						{
							msgs = new string[] { "ひゃあああああ！と奇声をあげた･･", "主食は水溜りだとささやいてくる･･", "純情な感情を抑えきれない･･", "太ももの筋肉をいじめている･･", "土に返りたい･･", "つまづいて激しく１回転！" };
							msg = string.Format("{0}は", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
							btl_msg_log_set(app, msg, msgs[NextRandom(app) % 6], KEY_DIR_18);
						}
						else
						{
							msgs = new string[] { "let out a high-pitched squeal...", "is whispering their favorite drink is puddle water...", "cannot contain their emotions...", "is teasing and poking their thighs...", "wants to return to the earth whence they came...", "took a tumble and fell hard on their face!" };
							msg = string.Format("{0} ", get_chr_name(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]]));
							btl_msg_log_set(app, msg, msgs[NextRandom(app) % 6], KEY_DIR_18);
						}
					}
					else if (japan)
					{
						msgs = new string[] { "おびえている", "ボーッとしている", "クルクルと回りだした", "微動だにしない", "こちらに見とれている", "足元の石で遊び始めた" };
						msg = string.Format("{0}は", emy_name_get(app, app.btl_act_que_tbl[0]));
						btl_msg_log_set(app, msg, msgs[NextRandom(app) % 6], KEY_DIR_18);
					}
					else
					{
						msgs = new string[] { "is scared of something...", "is staring off into the distance...", "has started twirling in circles...", "is standing absolutely still...", "is staring this way as if infatuated with someone...", "has begun dribbling a small stone along the ground..." };
						msg = string.Format("{0} ", emy_name_get(app, app.btl_act_que_tbl[0]));
						btl_msg_log_set(app, msg, msgs[NextRandom(app) % 6], KEY_DIR_18);
					}
				}

				// A stopped actor keeps only the flag bits in mask 129654788, and the call ends
				// with the phase already set to 5.
				if (stop_act)
				{
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= 129654788;
					break;
				}
			}
			else
			{
				// Actors that skipped the status checks still get the side-change combo reset.
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.act_chr_idx < app.btl_ply_max ||
					app.btl_act_que_tbl[0] < app.btl_ply_max && app.act_chr_idx >= app.btl_ply_max)
				{
					app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
				}

				app.act_chr_idx = app.btl_act_que_tbl[0];
			}

			// All six status icon timers restart. Phase 2 then runs in this same call with
			// btlaniTime at KEY_DIR_18, the value phase 2 looks for before doing its one-time
			// skill setup.
			for (wk = 0; wk < 6; wk++)
			{
				app.stat_icon_draw_time[wk] = 0;
			}

			app.btl_pha = 2;
			app.moji_time = app.btlaniTime = KEY_DIR_18;
			goto case 2;

		// Command phase: runs a queued skill if bit 4 is set; otherwise a party member gets the
		// command menu and an enemy chooses its action.
		case 2:
			app.cptDrw |= 16384;
			app.btl_com_dat = 8;

			// command_ini_wait_time delays the whole phase; no input or execution happens until it
			// reaches zero.
			if (app.command_ini_wait_time > 0) app.command_ini_wait_time--;
			else
			{
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					app.btlemyTime = 4;
					if (app.btl_auto_flg) app.btlemyTime = 2;
				}

				app.keep_Target = -1;
				shared_data.back_shake = 0;

				if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0)
				{
					if (app.c_menu_return[1] == 6)
					{
						app.sftKeyChg2 = 0;
					}

					// One random draw is used on every call through here, which shifts all later
					// rolls.
					NextRandom(app);

					// The setup runs only on the first call, while btlaniTime still holds
					// KEY_DIR_18. The countdown below moves btlaniTime off that value, so later
					// calls go straight to the wait. In combo play the skill comes from
					// stan_skill_list and bcombo_num_idx advances.
					if (app.btlaniTime == KEY_DIR_18)
					{
						app.area_check = app.btl_chr_skill_tag[app.btl_act_que_tbl[0]];
						app.skl_fast_area = app.area_check;

						app.skillIdxSta = app.btl_chr_skill[app.btl_act_que_tbl[0]];

						if (app.bcombo_ply_flg)
						{
							app.skillIdxSta = app.stan_skill_list[app.bcombo_num_idx];
							app.bcombo_num_idx++;
						}

						wk = 0;
						app.btl_com_dat = 2;

						// Command type: skills 84 to 153 are type 9. Skills 154 and above are type
						// 2 unless their skill type is 1 or 3, which makes them 9, except when
						// their field 9 equals KEY_ALL_WORK_IDX. All other skills are type 2, so
						// skill 100 gives 9 and skill 50 gives 2. The same classification is
						// repeated after this setup block.
						if (app.skillIdxSta >= 84 && app.skillIdxSta < 154)
						{
							app.btl_com_dat = 9;
						}
						else if (app.skillIdxSta >= 154)
						{
							app.btl_com_dat = 2;

							if (skill_data_tbl[app.skillIdxSta][2] == 1 || skill_data_tbl[app.skillIdxSta][2] == 3)
							{
								app.btl_com_dat = 9;

								if (skill_data_tbl[app.skillIdxSta][9] == KEY_ALL_WORK_IDX)
								{
									app.btl_com_dat = 2;
								}
							}
						}

						// A confused actor (status 8192) outside combo play has its target
						// replaced by konran_skl_tag_chk, and the target area follows the new
						// target.
						if (!app.bcombo_ply_flg && (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0)
						{
							app.selBtl = 2;
							app.Attack_Target = (short)konran_skl_tag_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, app.skillIdxSta);
							app.area_check = (sbyte)app.btl_chr_area[app.Attack_Target];
						}

						// Self-range skills always target the caster's area. Areas 9 and above are
						// the enemy side; a skill listed by non_emy_use_skl that lands there fails
						// with a message and ends the call.
						if (skill_data_tbl[app.skillIdxSta][3] == 2)
						{
							app.area_check = (sbyte)app.btl_chr_area[app.btl_act_que_tbl[0]];
						}
						else if (app.area_check >= 9 && non_emy_use_skl(app, app.skillIdxSta) != 0)
						{
							if (japan)
							{
								miss_skl_msg_set(app, "敵には効果のないスキルでした", 1);
							}
							else
							{
								miss_skl_msg_set(app, "Ineffective!", 1);
							}
							break;
						}

						// Targets are rebuilt from the skill range and then read from
						// btl_tag_set_tbl. Only the first non-empty entry is examined: revive-type
						// skills (effect id KEY_DIR_10 or 94) accept a downed character there, and
						// other skills need HP above zero. So if that first entry is down, the
						// skill reports no target.
						btl_target_reset(app);

						skl_target_set(app, app.Attack_Target, skill_data_tbl[app.skillIdxSta][3], app.area_check);

						app.Attack_Target = -1;
						for (wk = 0; wk < app.tag_set_idx_max; wk++)
						{
							if (app.btl_tag_set_tbl[wk] != -1)
							{
								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 ||
									skill_data_tbl[app.skillIdxSta][8] == 94 ||
									app.btl_chr_hp[app.btl_tag_set_tbl[wk]] > 0)
								{
									app.Attack_Target = app.btl_tag_set_tbl[wk];
								}
								break;
							}
						}

						if (app.Attack_Target == -1)
						{
							if (japan)
							{
								miss_skl_msg_set(app, "攻撃対象がみつかりませんでした", 1);
							}
							else
							{
								miss_skl_msg_set(app, "Target not found...", 1);
							}
							break;
						}

						// For a party caster outside combo play, the charge particle stored during
						// target selection is destroyed for skills whose field 4 is not 10, unless
						// flag 16777216 is set. The cast effect plays only when auto is off and
						// sys_save[KEY_DIR_10] is 1; otherwise a sound plays instead. Combo play
						// always uses effect 311.
						if (app.btl_act_que_tbl[0] < app.btl_ply_max)
						{
							wk = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

							if (!app.bcombo_ply_flg)
							{
								if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 16777216) == 0)
								{
									pos = new int[3];

									if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0 && app.btl_efe_obj_id[wk] != null)
									{
										UnityEngine.Object.Destroy(app.btl_efe_obj_id[wk]);
										app.btl_efe_obj_id[wk] = null;
										GSYS.res_unload_req_flg = 1;
									}

									if (!app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
									{
										efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
										btl_effect_set(app, app.btl_act_que_tbl[0], app.btl_act_que_tbl[0], 0, 0, 0);
										app.skl_effect_on = true;

										app.ambient_light_chg_tim = 10;
									}
									else { snd_req_sub(app, KEY_DIR_5, 1); }
									wk2 = 0;
								}
							}
							else
							{
								pos = new int[3];
								efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
								btl_effect_set(app, app.btl_act_que_tbl[0], app.btl_act_que_tbl[0], 311, 0, 0);
							}
						}
						else
						{
							// Enemy casters follow the same pattern. When scr_hensu[317] is 150 or
							// 160, the caster also plays enemy animation 2.
							pos = new int[3];
							if (!app.bcombo_ply_flg)
							{
								if (!app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
								{
									efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
									btl_effect_set(app, app.btl_act_que_tbl[0], app.btl_act_que_tbl[0], 0, 0, 0);

									app.skl_effect_on = true;
									app.ambient_light_chg_tim = 10;

									if (app.scr_hensu[317] == 150 || app.scr_hensu[317] == 160)
									{
										btl_obj_animation_req(8 + (app.btl_act_que_tbl[0] - app.btl_ply_max), emy_anime_name_tbl[2], 0.0f, 0);
									}
								}
								else { snd_req_sub(app, KEY_DIR_5, 1); }

								if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0 && app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0] - app.btl_ply_max] != null)
								{
									UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0] - app.btl_ply_max]);
									app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0] - app.btl_ply_max] = null;
									GSYS.res_unload_req_flg = 1;
								}
							}
							else
							{
								efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
								btl_effect_set(app, app.btl_act_que_tbl[0], app.btl_act_que_tbl[0], 311, 0, 0);
							}
						}
					}

					// The skill name goes to the log with duration KEY_DIR_3 in auto mode or with
					// effects off, and with -1 otherwise.
					if (app.btl_auto_flg || app.sys_save[KEY_DIR_10] == 0)
					{
						if (japan)
						{
							btl_msg_log_set(app, skill_name_tbl[app.skillIdxSta], string.Empty, KEY_DIR_3);
						}
						else
						{
							btl_msg_log_set(app, e_skill_name_tbl[app.skillIdxSta], string.Empty, KEY_DIR_3);
						}
					}
					else if (japan)
					{
						btl_msg_log_set(app, skill_name_tbl[app.skillIdxSta], string.Empty, -1);
					}
					else
					{
						btl_msg_log_set(app, e_skill_name_tbl[app.skillIdxSta], string.Empty, -1);
					}

					app.btl_effect = KEY_DIR_3;

					app.btl_com_dat = 2;

					if (app.skillIdxSta >= 84 && app.skillIdxSta < 154)
					{
						app.btl_com_dat = 9;
					}
					else if (app.skillIdxSta >= 154)
					{
						app.btl_com_dat = 2;

						if (skill_data_tbl[app.skillIdxSta][2] == 1 || skill_data_tbl[app.skillIdxSta][2] == 3)
						{
							app.btl_com_dat = 9;

							if (skill_data_tbl[app.skillIdxSta][9] == KEY_ALL_WORK_IDX)
							{
								app.btl_com_dat = 2;
							}
						}
					}

					if (app.btl_com_dat == 2) app.btl_skl_msg_flg = true;

					// Skills below 149 with these spread ranges cannot be used on the caster's own
					// side when the caster is the only living member there, unless their skill
					// type is 7.
					if (app.skillIdxSta < 149)
					{
						if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_4 || skill_data_tbl[app.skillIdxSta][3] == 10 || skill_data_tbl[app.skillIdxSta][3] == 7 || skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_0 || skill_data_tbl[app.skillIdxSta][3] == 5 || skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_3)
						{
							if (skill_data_tbl[app.skillIdxSta][2] != 7)
							{
								if (app.Attack_Target < app.btl_ply_max && app.btl_act_que_tbl[0] < app.btl_ply_max && living_chr_get(app, 0) <= 1 ||
									app.Attack_Target >= app.btl_ply_max && app.btl_act_que_tbl[0] >= app.btl_ply_max && living_chr_get(app, 1) <= 1)
								{
									if (japan)
									{
										miss_skl_msg_set(app, "自分だけを攻撃対象には出来ないスキルです", 0);
									}
									else
									{
										miss_skl_msg_set(app, "Cannot attack only self with this skill!", 0);
									}
									break;
								}
							}
						}
					}

					// Animation wait: with auto or effects off there is no wait. Otherwise bit 128
					// of btl_moji_flg is set, btlaniTime counts down once per call, and the call
					// ends until it reaches zero. Combo hits after the first skip the wait.
					if (!app.bcombo_ply_flg || app.bcombo_num_idx <= 1)
					{
						if (app.btl_auto_flg || app.sys_save[KEY_DIR_10] == 0)
						{
							app.btlaniTime = 0;
						}

						if (!app.bcombo_ply_flg || app.bcombo_num_idx <= 1)
						{
							if (app.btlaniTime != 0)
							{
								app.btl_moji_flg |= 128;
								app.btlaniTime--;

								if (app.btl_auto_flg) app.btlaniTime--;

								if (app.btlaniTime != 0) break;
							}
						}
					}

					// From here the whole execution happens in one call. Timers and message bits
					// are cleared and the phase is set to 4, so any break below leaves the actor
					// in phase 4.
					app.btlaniTime = 0;
					app.btl_moji_flg = 0;
					app.moji_time = 0;
					app.btl_pha = 4;

					// flg2 bits 1074792704 block the skill. The shrink effect, flg2 33554432,
					// blocks skills 84 to 153.
					if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1074792704) != 0)
					{
						if (japan)
						{
							miss_skl_msg_set(app, "発動出来る状態ではなかった", 0);
						}
						else
						{
							miss_skl_msg_set(app, "Unable to unleash attack!", 0);
						}
						break;
					}

					if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0 &&
						app.skillIdxSta >= 84 && app.skillIdxSta < 154)
					{
						if (japan)
						{
							miss_skl_msg_set(app, "体が小さくて発動できなかった", 0);
						}
						else
						{
							miss_skl_msg_set(app, "Cannot cast due to being shrunk!", 0);
						}
						break;
					}

					// Skills 149 to 153 have no gauge or MP cost here. Accessory 360 triggers with
					// KEY_DIR_13 percent chance; otherwise scr_hensu[393] is set to 91 with weapon
					// 195 and to 0 without it.
					if (app.skillIdxSta >= 149 && app.skillIdxSta < 154)
					{
						if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 360) != 0 && NextRandom(app) % 100 < KEY_DIR_13)
						{
							wk = 0;
							item_kouka_msg_set(app, 360, 1);
						}
						else if (chr_wep_chk(app, app.btl_act_que_tbl[0], 195) != 0)
						{
							app.scr_hensu[393] = 91;
						}
						else { app.scr_hensu[393] = 0; }
					}
					else if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.btl_com_dat == 9)
					{
						// Gauge skills: the cost is field 0 times 100, passed through
						// ace_shouhi_sp_get, so a field 0 of 3 starts at 300. Armor 205 makes the
						// skill free with KEY_DIR_8 percent chance. The gauge lives in
						// scr_hensu[800 + member id]. Repeats and combo hits pay nothing.
						if (!app.repeat_flg && !app.bcombo_ply_flg)
						{
							wk = ace_shouhi_sp_get(app, app.btl_act_que_tbl[0], skill_data_tbl[app.skillIdxSta][0] * 100, app.skillIdxSta);

							if (chr_amr_chk(app, app.btl_act_que_tbl[0], 205) != 0 && NextRandom(app) % 100 < KEY_DIR_8)
							{
								wk = 0;
								item_kouka_msg_set(app, 205, 0);
							}

							wk2 = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

							// If the gauge is short, the action is cancelled: no hit, phase
							// KEY_DIR_20, an empty damage request and a message.
							if (app.scr_hensu[800 + wk2] < wk)
							{
								app.attack_hit_flg = false;
								app.btl_pha = KEY_DIR_20;

								dam_draw_req(app, app.btl_act_que_tbl[0], 0, 0, 4, 0);
								btl_msg_log_clear(app);

								if (japan)
								{
									btl_msg_log_set(app, "ゲージが足らなかった", string.Empty, KEY_DIR_0);
								}
								else
								{
									btl_msg_log_set(app, "Gauge is insufficient!", string.Empty, KEY_DIR_0);
								}
								break;
							}

							app.scr_hensu[800 + wk2] -= (short)wk;
						}
						app.btl_keep_sp = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
					}
					else if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.btl_com_dat == 2)
					{
						// MP skills: ace_shouhi_sp_get may return -1, meaning all current SP, or
						// -2, meaning all SP but one plus HP set to 1. With 80 SP, the -2 case
						// costs 79 and leaves HP at 1.
						wk = skill_data_tbl[app.skillIdxSta][0];

						if (app.btl_act_que_tbl[0] < app.btl_ply_max)
						{
							wk = ace_shouhi_sp_get(app, app.btl_act_que_tbl[0], wk, app.btl_chr_skill[app.btl_act_que_tbl[0]]);
						}

						if (wk == -1)
						{
							wk = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
						}
						else if (wk == -2)
						{
							wk = app.btl_chr_sp_write[app.btl_act_que_tbl[0]] - 1;
							app.btl_chr_hp[app.btl_act_que_tbl[0]] = 1;
							app.btl_chr_hp_write[app.btl_act_que_tbl[0]] = 1;
						}

						// Repeats skip the cost entirely. In combo play the shortfall check is
						// skipped and no SP is deducted. btl_keep_sp holds SP before payment, and
						// the new SP is copied to scr_hensu[426 + member id].
						if (!app.repeat_flg)
						{
							if (app.btl_chr_sp_write[app.btl_act_que_tbl[0]] < wk && !app.bcombo_ply_flg)
							{
								if (japan)
								{
									miss_skl_msg_set(app, "しかしＭＰが足らなかった！", 0);
								}
								else
								{
									miss_skl_msg_set(app, "MP insufficient!", 0);
								}
								break;
							}

							app.btl_keep_sp = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
							if (!app.bcombo_ply_flg) app.btl_chr_sp_write[app.btl_act_que_tbl[0]] -= wk;

							app.btl_chr_sp[app.btl_act_que_tbl[0]] = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];

							if (app.btl_act_que_tbl[0] < app.btl_ply_max)
							{
								app.scr_hensu[426 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] = (short)app.btl_chr_sp[app.btl_act_que_tbl[0]];
							}
						}
					}

					// Each party skill outside repeats and combo play adds 10 to the member's
					// gauge and increments counter 1101 for skills below 84, or counter 1085
					// otherwise.
					if (app.btl_act_que_tbl[0] < app.btl_ply_max && !app.repeat_flg)
					{
						if (!app.bcombo_ply_flg) bskill_gauge_add(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], 10);

						if (!app.bcombo_ply_flg)
						{
							if (app.skillIdxSta < 84)
							{
								Update_Counter(app, 1101, 1);
							}
							else if (app.skillIdxSta >= 84)
							{
								Update_Counter(app, 1085, 1);
							}
						}
					}

					// A revive skill used while revival_cancel_flg is set has its effect replaced
					// by 306, and the cancellation is logged.
					efe_no = skill_data_tbl[app.skillIdxSta][10];

					if (app.revival_cancel_flg && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10)
					{
						efe_no = 306;
						if (japan)
						{
							btl_msg_log_set2(app, "レイズブレイクフィールドにより気絶回復効果が破棄された！", 75);
						}
						else
						{
							btl_msg_log_set2(app, "Revive effects eliminated by break field!", 75);
						}
					}

					// When field 9 is KEY_DIR_ANA_ALL4 and the caster is an enemy, the skill needs
					// at least field KEY_DIR_0 living enemies with the caster's monster number and
					// none of status bits 3072, the caster included.
					if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_ANA_ALL4)
					{
						if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
						{
							wk2 = 0;
							for (wk = 0; wk < app.btl_chr_max - app.btl_ply_max; wk++)
							{
								if (app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] == app.btl_emy_no[wk] &&
									app.btl_chr_hp[wk + app.btl_ply_max] > 0 &&
									(app.btl_chr_stat[wk + app.btl_ply_max] & 3072) == 0)
								{
									wk2++;
								}
							}
							if (wk2 < skill_data_tbl[app.skillIdxSta][KEY_DIR_0])
							{
								if (japan)
								{
									miss_skl_msg_set(app, "スキルの発動に必要な仲間が足りない！", 0);
								}
								else
								{
									miss_skl_msg_set(app, "Insufficient party members!", 0);
								}
								break;
							}
						}
					}
					else if (skill_data_tbl[app.skillIdxSta][9] == 58)
					{
						// Under these conditions in an escapable battle, jyogai_flg is set and the
						// target's alpha starts fading to 0. This happens only while the damage
						// kept for that target is below its HP.
						if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == -1
							&& NextRandom(app) % 100 < KEY_DIR_13
							&& app.btl_esc_flg && app.dam_keep_tbl[app.Attack_Target] < app.btl_chr_hp[app.Attack_Target])
						{
							app.jyogai_flg = true;
							btl_chr_alpha_req_set(app, app.Attack_Target, 0, 1, KEY_DIR_18);
						}
					}

					// Target wait times are set only for ranges that the multi-hit block below
					// does not handle.
					if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_4 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_6
						&& skill_data_tbl[app.skillIdxSta][3] != 10 && skill_data_tbl[app.skillIdxSta][3] != 5
						&& skill_data_tbl[app.skillIdxSta][3] != 7 && skill_data_tbl[app.skillIdxSta][3] != 14
						&& skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_0 && skill_data_tbl[app.skillIdxSta][2] != 1)
					{
						tag_req_wait_set(app, app.Attack_Target);
					}

					app.ren_efe_req_flg = false;

					// One effect is requested per distinct target: the inner loop searches for the
					// same character earlier in btl_tag_set_tbl, and only a first occurrence (cnt
					// below 0) gets an effect. For targets {3, 3, 5}, effects go to 3 and 5 once
					// each.
					if (!app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
					{
						now_act_ply_obj = null;
						if (app.btl_act_que_tbl[0] < app.btl_ply_max)
						{
							now_act_ply_obj = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]];
						}

						if (efe_no != -1)
						{
							app.battle_efe_idx = -1;
							wk2 = 0;

							for (wk = 0; wk < app.tag_set_idx_max; wk++)
							{
								if (app.btl_tag_set_tbl[wk] != -1)
								{
									cnt = -1;
									if (wk > 0)
									{
										for (cnt = wk - 1; cnt >= 0; cnt--)
										{
											if (app.btl_tag_set_tbl[wk] == app.btl_tag_set_tbl[cnt])
												break;
										}
									}

									if (cnt < 0)
									{
										pos = new int[3];
										efe_pos_set(app, app.btl_tag_set_tbl[wk], 0, pos);

										// A negative effect number marks a play-once effect. It is
										// made positive and registered, so one_draw_efe_chk turns
										// away the later targets. battle_efe_idx keeps the last
										// successful request.
										if (one_draw_efe_chk(efe_no, 0) == 0)
										{
											if (efe_no < 0)
											{
												efe_no *= -1;
												one_draw_efe_no_set(efe_no, 0);
											}

											pos_mov_efe_chk(efe_no, app.btl_tag_set_tbl[wk] + 1, app.area_check, pos);

											wk2 = effect_request(efe_no, pos[0], pos[1], pos[2], app.btl_tag_set_tbl[wk] + 1,
																 app.btl_req_wait_time[app.btl_tag_set_tbl[wk]], btl_efe_size_get(app, app.btl_tag_set_tbl[wk]),
																 tag_pos_vec_get(app, app.btl_act_que_tbl[0]), tag_pos_vec_get(app, app.btl_tag_set_tbl[wk]));
											if (wk2 != -1) app.battle_efe_idx = (short)wk2;
										}
									}
								}
							}
						}
					}

					// Multi-hit block for the spread ranges and for type 1 skills. Outside combo
					// play, dam_keep_tbl totals damage per target across the action so overkills
					// can be counted.
					num = 0;
					total = 0;
					if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_4 || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_6
						|| skill_data_tbl[app.skillIdxSta][3] == 10 || skill_data_tbl[app.skillIdxSta][3] == 7
						|| skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_0
						|| skill_data_tbl[app.skillIdxSta][3] == 5 || skill_data_tbl[app.skillIdxSta][2] == 1)
					{
						tag_num = 1;
						tag_max = 0;
						tag_tbl = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
						tag_list = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
						used_tbl = new int[] { -1, -1, -1, -1, -1, -1 };

						if (!app.bcombo_ply_flg)
						{
							for (wk = 0; wk < 11; wk++)
							{
								app.dam_keep_tbl[wk] = 0;
							}
						}

						// The hit count comes from skl_atk_num_get, using current HP and the SP
						// saved before payment. A two-hit skill starts its damage numbers at draw
						// position 5, and positions then cycle through 0 to 6. tag_list holds at
						// most 10 targets.
						cnt = skl_atk_num_get(app, app.skillIdxSta, app.btl_chr_hp_write[app.btl_act_que_tbl[0]], app.btl_keep_sp);

						num = cnt;
						app.dam_draw_position = 0;
						if (cnt == 2) app.dam_draw_position = 5;

						for (wk = 0; wk < app.tag_set_idx_max; wk++)
						{
							if (app.btl_tag_set_tbl[wk] != -1)
							{
								tag_list[tag_max] = app.btl_tag_set_tbl[wk];
								app.dam_req_idx = (sbyte)tag_list[tag_max];
								tag_max++;

								if (tag_list.Length <= tag_max) break;
							}
						}

						btl_target_reset(app);
						for (wk = 0; wk < cnt; wk++)
						{
							dam_wait = skill_draw_dam_wait_get(app, app.skillIdxSta, wk, cnt);

							if (app.btl_auto_flg || app.sys_save[KEY_DIR_10] == 0) dam_wait = 0;

							// Type 1 skills hit every target on each hit. Effect id 164 picks a
							// random living target on Attack_Target's side, never the same one
							// twice, and never the caster on the party side. Other skills pick a
							// random living target from the list, falling back to slot 0 or
							// btl_ply_max when all are down.
							if (skill_data_tbl[app.skillIdxSta][2] == 1)
							{
								tag_num = 0;
								for (val = 0; val < tag_max; val++)
								{
									tag_tbl[val] = tag_list[val];
									tag_num++;
								}
							}
							else if (skill_data_tbl[app.skillIdxSta][8] == 164)
							{
								while (true)
								{
									if (app.Attack_Target >= app.btl_ply_max)
									{
										wk2 = NextRandom(app) % (app.btl_chr_max - app.btl_ply_max) + app.btl_ply_max;
										if (app.btl_chr_hp[wk2] > 0 && used_tbl[wk2 - app.btl_ply_max] == -1)
										{
											used_tbl[wk2 - app.btl_ply_max] = 1;
											break;
										}
									}
									else
									{
										wk2 = NextRandom(app) % app.btl_ply_max;
										if (app.btl_chr_hp[wk2] > 0 && used_tbl[wk2] == -1 && app.btl_act_que_tbl[0] != wk2)
										{
											used_tbl[wk2] = 1;
											break;
										}
									}
								}

								tag_tbl[0] = wk2;
								tag_num = 1;
							}
							else
							{
								for (val = 0; val < tag_max; val++)
								{
									if (app.btl_chr_hp[tag_list[val]] > 0)
									{
										break;
									}
								}

								if (val == tag_max)
								{
									wk2 = app.btl_ply_max;
									if (app.Attack_Target < app.btl_ply_max)
									{
										wk2 = 0;
									}
								}
								else
								{
									while (true)
									{
										wk2 = NextRandom(app) % tag_max;
										wk2 = tag_list[wk2];
										if (app.btl_chr_hp[wk2] > 0) break;
									}
								}

								tag_tbl[0] = wk2;
								tag_num = 1;
							}

							for (val = 0; val < tag_num; val++)
							{
								wk2 = tag_tbl[val];

								// btl_target_set may change the target. A reflected hit sets
								// btl_ref_draw_time to 3 on the original target and lands on the
								// caster instead.
								wk2 = btl_target_set(app, wk2);

								app.attack_hit_flg = true;
								app.other_flg &= -257;

								app.renkei_atk_clr_flg[wk2] = false;
								nor_atk_flg_reset(app);

								if (reflect_chk(app, wk2, 1) != 0)
								{
									app.btl_ref_draw_time[wk2] = 3;
									wk2 = app.btl_act_que_tbl[0];
								}

								if (skill_data_tbl[app.skillIdxSta][2] != 5 && skill_data_tbl[app.skillIdxSta][2] != 7)
								{
									// Command type 2 uses btl_damage_get mode 1. Other types use
									// mode 0, and when the damage exceeds 1 and the skill type is
									// not 0, it is scaled by field 7 minus 10 per counted hit,
									// never below 1 percent. For example, field 7 of 120 after two
									// hits gives 100 percent, so 500 stays 500. Effect id 221 adds
									// the gauge value plus 1, and the 64-bit multiply avoids
									// overflow.
									if (app.btl_com_dat == 2)
									{
										app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], wk2, 1);
									}
									else
									{
										app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], wk2, 0);

										if (app.btl_damage_point > 1 && skill_data_tbl[app.skillIdxSta][2] != 0)
										{
											dam_base = app.btl_damage_point;
											rate = skill_data_tbl[app.skillIdxSta][7] - app.dam_req_num * 10;

											if (skill_data_tbl[app.skillIdxSta][8] == 221)
											{
												rate += app.scr_hensu[770 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] + 1;
											}

											if (rate <= 0) rate = 1;

											app.btl_damage_point = (int)(dam_base * rate / 100L);

											// Hits are counted only for skills 84 and above whose
											// field KEY_DIR_0 is 99, so only those lose 10 percent
											// per hit.
											if (app.skillIdxSta >= 84 && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 99)
											{
												app.dam_req_num++;
											}
										}
									}

									if (app.btl_damage_point > 1) app.ran_dam_flg = true;

									// Shade accessories, or flg bits 17301504 on the target,
									// reduce the damage to zero. Effect id 145 lands only when a
									// roll of 0 to 99 does not exceed field KEY_DIR_0, so a field
									// value of 30 hits on 31 of 100 rolls.
									if (ace_shade_chk(app, wk2) != 0 || (app.btl_chr_flg[wk2] & 17301504) != 0)
									{
										app.btl_damage_point = 0;
									}

									if (skill_data_tbl[app.skillIdxSta][8] == 145)
									{
										app.attack_hit_flg = true;
										if (NextRandom(app) % 100 > skill_data_tbl[app.skillIdxSta][KEY_DIR_0])
										{
											app.btl_damage_point = 0;
										}
									}

									// Damage from an MP skill against a target with flg2
									// SYS_KEY_BUTTON_MOVE_END also sets the sign bit of flg2 and
									// starts counter KEY_DIR_4 at 3.
									if (app.btl_damage_point >= 1 && app.btl_com_dat == 2 &&
										(app.btl_chr_flg2[wk2] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										app.btl_chr_flg2[wk2] |= int.MinValue;
										stat_counter_set(app, wk2, KEY_DIR_4, 3, 3);
									}

									app.rand_dam_req_flg = true;
									// dam_draw_req_sub returns the amount actually applied;
									// rand_dam_req_flg is raised only around this call. The result
									// is negated into dam_keep_tbl, and once the running total
									// reaches the target's HP, an overkill is counted.
									app.btl_damage_point = dam_draw_req_sub(app, wk2, app.btl_damage_point, dam_wait, 0);
									app.rand_dam_req_flg = false;

									if (non_death_chk(app, wk2) == 0)
									{
										app.dam_keep_tbl[wk2] += app.btl_damage_point * -1;
										if (app.btl_chr_hp[wk2] <= app.dam_keep_tbl[wk2])
										{
											app.over_kill_num[wk2]++;
										}
									}

									if (app.btl_damage_point != 0)
									{
										skl_combo_num_add(app, app.btl_act_que_tbl[0]);
									}

									// Nonzero damage adds to the combo. For effect id KEY_DIR_1 it
									// also applies a status to targets whose defence is not -1,
									// delayed to dam_wait plus 3.
									if (app.btl_damage_point != 0 && app.btl_chr_def[wk2] != -1 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_1)
									{
										kyoutuu_stat_set(app, wk2, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], dam_wait + 3, 1);
									}
								}

								// Skill KEY_DIR_ALL shows its random-hit effect only for the first
								// target of each hit.
								if (app.skillIdxSta != KEY_DIR_ALL || val == 0)
								{
									skl_ran_efe_req(app, dam_wait, wk2, wk);
								}
							}

							app.dam_draw_position++;
							if (app.dam_draw_position >= 7)
							{
								app.dam_draw_position = 0;
							}
						}
						app.dam_draw_position = 0;
					}

					// Summoning. wk2 counts living size-4 enemies. A summon needs btl_mst_max
					// below 6 minus that count and more than one enemy slot; when scr_hensu[317]
					// is 168, only field 7 mode 2 may summon.
					if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MOVE)
					{/* 召喚スキル*/
						wk2 = 0;

						for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
						{
							if (app.btl_chr_size[wk] == 4 && app.btl_chr_hp[wk] > 0)
							{
								wk2++;
							}
						}

						btl_msg_log_clear(app);

						if (app.btl_mst_max < 6 - wk2 && app.btl_emy_max > 1 &&
							(app.scr_hensu[317] != 168 || skill_data_tbl[app.skillIdxSta][7] == 2))
						{
							uni_idx = 0;
							mon_no = 0;
							size = app.btl_chr_size[app.btl_act_que_tbl[0]];

							// Field 7 selects the source. Mode 0 copies the caster. Mode 1 looks
							// up the caster's monster number in emy_nakama_yobu_tbl, which holds
							// seven pairs of caster number and summoned number. Mode 2 draws a
							// random monster.
							if (skill_data_tbl[app.skillIdxSta][7] == 1)
							{
								for (k = 0; k < 7; k++)
								{
									if (emy_nakama_yobu_tbl[k * 2] == app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max])
									{
										uni_idx = k;
										mon_no = emy_nakama_yobu_tbl[k * 2 + 1];
										size = app.monster_dat_tbl_uni[uni_idx][1];
										break;
									}
								}
							}
							else if (skill_data_tbl[app.skillIdxSta][7] == 2)
							{
								// Mode 2 raises btl_toppa_klv by 10 when all armor passes the
								// SYS_KEY_BUTTON_ON check, and by 1 otherwise. Further down, each
								// level point adds 10 to every stat rate.
								if (all_amr_soubi_chk(app, SYS_KEY_BUTTON_ON) != 0)
								{
									app.btl_toppa_klv += 10;
								}
								else { app.btl_toppa_klv++; }

								// Draws from 317 monster numbers, rejecting 11, 314, kinds 7 and
								// 2, and numbers 150 to 167. A number in ng_list is accepted only
								// if its bit in scr_flg from offset 1202 is set. The loop repeats
								// until a draw passes.
								while (true)
								{
									rnd_mon = NextRandom(app) % 317;
									if (rnd_mon != 11 && rnd_mon != 314 && monster_dat_tbl2[rnd_mon][1] != 7 && monster_dat_tbl2[rnd_mon][1] != 2)
									{
										if (rnd_mon < 150 || rnd_mon >= 168)
										{
											ng_list = new int[] { 10, KEY_DIR_0, KEY_DIR_1, KEY_DIR_15, KEY_DIR_13, 271, 252, 280, 244, 290, 307, 229, 236, 294 };
											list_len = ng_list.Length;

											for (k = 0; k < list_len; k++)
											{
												if (rnd_mon == ng_list[k]) break;
											}

											if (k == list_len || byte_bit_get(app, app.scr_flg, 1202, 100, rnd_mon * 2) != 0)
											{
												break;
											}
										}
									}
								}

								shoukan_mon_set(app, rnd_mon);

								uni_idx = 6;
								size = app.monster_dat_tbl_uni[uni_idx][1];
								mon_no = rnd_mon;
							}

							// Searches enemy areas from 9 (KEY_DIR_1 for mode 2) up to KEY_DIR_6.
							// The third column is skipped, and size-4 monsters also skip the last
							// row because they use a second cell three areas further on. A slot is
							// free when no living enemy stands there and area_emy_idx_tbl has no
							// living occupant, for both cells in the size-4 case.
							val = 9;
							if (skill_data_tbl[app.skillIdxSta][7] == 2)
							{
								val = KEY_DIR_1;
							}

							for (; val < KEY_DIR_6; val++)
							{
								if ((val - 9) % 3 == 2 || size == 4 && val - 9 >= 6) continue;

								for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
								{
									if (app.btl_chr_area[wk] == val && app.btl_chr_hp[wk] > 0)
									{
										break;
									}
								}

								if (wk == app.btl_chr_max &&
									((app.area_emy_idx_tbl[val - 9] == -1 || app.btl_chr_hp[app.area_emy_idx_tbl[val - 9]] <= 0)
									&& (size != 4 || app.area_emy_idx_tbl[val - 9 + 3] == -1 || app.btl_chr_hp[app.area_emy_idx_tbl[val - 9 + 3]] <= 0)))
								{
									break;
								}
							}

							// If val reaches KEY_DIR_6, no slot was free and the 'no one came'
							// branch runs.
							if (val != KEY_DIR_6)
							{
								free_slot = false;
								// wk becomes the first dead slot among the first six enemy slots,
								// or btl_ply_max plus 6 if all are alive. The new character is
								// built in that slot.
								for (wk = app.btl_ply_max; wk < app.btl_ply_max + 6; wk++)
								{
									if (app.btl_chr_hp[wk] <= 0)
									{
										free_slot = true;
										break;
									}
								}

								app.btl_mst_max++;
								// dead_diff is the number of dead enemies: total deaths minus dead
								// party members. When it is positive, one dead slot is reclaimed
								// by lowering btl_chr_death, btl_emy_max and btl_chr_max.
								dead_diff = app.btl_chr_death - (app.btl_ply_max - living_chr_get(app, 0));

								if (dead_diff > 0)
								{
									app.btl_chr_death--;
									app.btl_emy_max--;
									app.btl_chr_max--;
								}

								// btl_chr_max is set to the slot index while the character is
								// built, and becomes the saved count plus one afterwards. The
								// queue entry at wk2 minus btl_chr_death appends the newcomer
								// after the living characters.
								wk2 = app.btl_chr_max;

								app.btl_chr_max = (short)wk;

								app.ncall_flg = true;

								hp_rate = 100L;
								str_rate = def_rate = agl_rate = sp_rate = 100;

								// Mode 0 copies HP, SP, scale and colour from the caster,
								// multiplying HP and SP by 10 when bit 1 of field KEY_DIR_9 is
								// set. A caster with flg2 4194304 gives the copy rates of SP 200,
								// agility 75, HP 300, defence 135 and strength 200, and at least
								// size 1. A caster with 16777216 gives defence 75 and agility 200.
								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									hp = app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][7];
									sp = app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][8];

									if ((app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9] & 1) != 0)
									{
										hp *= 10L;
										sp *= 10;
									}

									app.btl_chr_scale[wk, 0] = app.btl_chr_scale[app.btl_act_que_tbl[0], 0];
									app.btl_chr_scale[wk, 1] = app.btl_chr_scale[app.btl_act_que_tbl[0], 1];
									app.btl_chr_scale[wk, 2] = app.btl_chr_scale[app.btl_act_que_tbl[0], 2];

									app.btl_chr_scale_kp[wk, 0] = app.btl_chr_scale_kp[app.btl_act_que_tbl[0], 0];
									app.btl_chr_scale_kp[wk, 1] = app.btl_chr_scale_kp[app.btl_act_que_tbl[0], 1];
									app.btl_chr_scale_kp[wk, 2] = app.btl_chr_scale_kp[app.btl_act_que_tbl[0], 2];

									app.btl_chr_col[wk, 0] = app.btl_chr_col[app.btl_act_que_tbl[0], 0];
									app.btl_chr_col[wk, 1] = app.btl_chr_col[app.btl_act_que_tbl[0], 1];
									app.btl_chr_col[wk, 2] = app.btl_chr_col[app.btl_act_que_tbl[0], 2];

									if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 4194304) != 0)
									{/* 巨大化効果*/
										sp_rate = 200;
										agl_rate = 75;
										hp_rate = 300L;
										def_rate = 135;
										str_rate = 200;

										if (size == 0)
										{
											size = 1;
										}

										app.btl_chr_flg2[wk] |= 4194304;
									}
									else if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 16777216) != 0)
									{/* 小柄化効果*/
										def_rate = 75;
										agl_rate = 200;

										app.btl_chr_flg2[wk] |= 16777216;
									}
									else
									{
										app.btl_chr_flg2[wk] &= -88080385;
									}
								}
								else
								{
									// Table summons multiply HP and SP by 100 for monster numbers
									// below KEY_DIR_18, and by a further 10 with bit 1 of field
									// KEY_DIR_9. Scale is field 2 times 1.5 percent, minus 0.15 in
									// the first column: field 2 of 100 gives 1.35 in area 9 and
									// 1.5 in area 10.
									hp = app.monster_dat_tbl_uni[uni_idx][7];
									sp = app.monster_dat_tbl_uni[uni_idx][8];

									if (mon_no < KEY_DIR_18)
									{
										hp *= 100L;
										sp *= 100;
									}

									if ((app.monster_dat_tbl_uni[uni_idx][KEY_DIR_9] & 1) != 0)
									{
										hp *= 10L;
										sp *= 10;
									}

									app.btl_chr_scale[wk, 0] = app.monster_dat_tbl_uni[uni_idx][2] * 1.5f / 100.0f;
									app.btl_chr_scale[wk, 1] = app.monster_dat_tbl_uni[uni_idx][2] * 1.5f / 100.0f;
									app.btl_chr_scale[wk, 2] = 0.3f;
									app.btl_chr_scale[wk, 0] -= 0.15f * (1 - val % 3);
									app.btl_chr_scale[wk, 1] -= 0.15f * (1 - val % 3);

									app.btl_chr_scale_kp[wk, 0] = app.btl_chr_scale[wk, 0];
									app.btl_chr_scale_kp[wk, 1] = app.btl_chr_scale[wk, 1];
									app.btl_chr_scale_kp[wk, 2] = app.btl_chr_scale[wk, 2];
									app.btl_chr_col[wk, 0] = 1.0f;
									app.btl_chr_col[wk, 1] = 1.0f;
									app.btl_chr_col[wk, 2] = 1.0f;
									app.btl_chr_flg2[wk] &= -88080385;
								}

								app.btl_chr_flg2[wk] &= -536870913;

								// scr_flg[140], which must be 0 to 3, selects one of four rate
								// columns. With 2, the SP and HP rates scale by 150 percent and
								// defence and strength by 135, so a giant copy's HP rate of 300
								// becomes 450.
								lv_rate_tbl = new int[] { 60, 100, 150, 200 };
								lv_rate_tbl2 = new int[] { 60, 100, 135, 150 };
								lv_rate_tbl3 = new int[] { 70, 100, KEY_ALL_WORK_IDX, 150 };

								sp_rate = sp_rate * lv_rate_tbl[app.scr_flg[140]] / 100;
								agl_rate = agl_rate * lv_rate_tbl3[app.scr_flg[140]] / 100;
								hp_rate = hp_rate * lv_rate_tbl[app.scr_flg[140]] / 100L;
								def_rate = def_rate * lv_rate_tbl2[app.scr_flg[140]] / 100;
								str_rate = str_rate * lv_rate_tbl2[app.scr_flg[140]] / 100;

								// scr_flg[137], or scr_hensu[317] of 168, resets the rates to HP
								// 200 and 100 for SP, agility and defence; strength keeps the
								// value computed above.
								if (app.scr_flg[137] != 0 || app.scr_hensu[317] == 168)
								{
									hp_rate = 100L;
									sp_rate = agl_rate = def_rate = 100;
									hp_rate += 100L;
								}

								if (skill_data_tbl[app.skillIdxSta][7] == 2)
								{
									sp_rate += app.btl_toppa_klv * 10;
									agl_rate += app.btl_toppa_klv * 10;
									hp_rate += app.btl_toppa_klv * 10;
									def_rate += app.btl_toppa_klv * 10;
									str_rate += app.btl_toppa_klv * 10;
								}

								// A defence of -1 must survive scaling. At a 75 percent rate, -1 *
								// 75 / 100 is 0 in integer maths, so the rate is forced to 100 to
								// keep -1 intact for the checks that compare btl_chr_def with -1.
								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									if (app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][10] == -1)
									{
										def_rate = 100;
									}

									param = app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_1];
								}
								else
								{
									if (app.monster_dat_tbl_uni[uni_idx][10] == -1)
									{
										def_rate = 100;
									}

									param = app.monster_dat_tbl_uni[uni_idx][KEY_DIR_1];
								}

								// When a dead enemy slot is reused, its old scene object at 8 plus
								// that enemy index is destroyed and a resource unload is
								// requested.
								if (free_slot)
								{
									if (GSYS.cobj_data_obj[8 + (app.btl_chr_max - app.btl_ply_max)] != null)
									{
										UnityEngine.Object.Destroy(GSYS.cobj_data_obj[8 + (app.btl_chr_max - app.btl_ply_max)]);
										GSYS.cobj_data_obj[8 + (app.btl_chr_max - app.btl_ply_max)] = null;
									}
									GSYS.res_unload_req_flg = 1;
								}

								// Total HP is capped at 99999999 before the cast to int.
								hp_total = hp * hp_rate / 100L;
								if (hp_total >= 99999999L)
								{
									hp_total = 99999999L;
								}

								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									btl_chr_make(app, 1, (int)hp_total, (int)hp_total, sp * sp_rate / 100, sp * sp_rate / 100,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][9] * str_rate / 100,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][9] * str_rate / 100,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][10] * def_rate / 100,
										0,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][11] * sp_rate / 100,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_0] * sp_rate / 100,
										param * agl_rate / 100,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][0],
										0,
										0,
										size,
										val,
										0,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9]);
								}
								else
								{
									btl_chr_make(app, 1, (int)hp_total, (int)hp_total, sp * sp_rate / 100, sp * sp_rate / 100,
										app.monster_dat_tbl_uni[uni_idx][9] * str_rate / 100,
										app.monster_dat_tbl_uni[uni_idx][9] * str_rate / 100,
										app.monster_dat_tbl_uni[uni_idx][10] * def_rate / 100,
										0,
										app.monster_dat_tbl_uni[uni_idx][11] * sp_rate / 100,
										app.monster_dat_tbl_uni[uni_idx][KEY_DIR_0] * sp_rate / 100,
										param * agl_rate / 100,
										app.monster_dat_tbl_uni[uni_idx][0],
										0,
										0,
										size,
										val,
										0,
										app.monster_dat_tbl_uni[uni_idx][KEY_DIR_9]);
								}
								// After btl_chr_make, the slot is registered in the area table.
								// Its monster number and name are copied from the caster in mode
								// 0, or taken from the monster tables otherwise, and the monster
								// is recorded in the monster log.
								area_emy_idx_set(app, val, wk, app.btl_chr_size[wk]);

								app.ncall_flg = false;
								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									app.btl_emy_no[wk - app.btl_ply_max] = app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max];
									app.btl_mon_name[wk - app.btl_ply_max] = app.btl_mon_name[app.btl_act_que_tbl[0] - app.btl_ply_max];
								}
								else
								{
									app.btl_emy_no[wk - app.btl_ply_max] = (short)mon_no;
									if (japan)
									{
										app.btl_mon_name[wk - app.btl_ply_max] = monster_name_tbl[app.btl_emy_no[wk - app.btl_ply_max]];
									}
									else
									{
										app.btl_mon_name[wk - app.btl_ply_max] = e_monster_name_tbl[app.btl_emy_no[wk - app.btl_ply_max]];
									}
								}

								mon_zukan_set(app, app.btl_emy_no[wk - app.btl_ply_max], 1);

								app.btl_chr_flg2[wk] &= -1029;
								app.btl_chr_vector[wk] = 0;
								app.btl_chr_turn[wk] = 0;
								app.btl_chr_pos[wk] = 2;
								app.btl_mst_skl_tbl_no[wk - app.btl_ply_max] = 0;
								app.steal_end_chk[wk - app.btl_ply_max][0] = false;
								app.steal_end_chk[wk - app.btl_ply_max][1] = false;
								app.steal_end_chk[wk - app.btl_ply_max][2] = false;

								// The newcomer starts with a full time count of btl_act_stn_time
								// times KEY_DIR_8. Its btl_chr_pos comes from its area: 0 below
								// KEY_DIR_0, 1 below KEY_DIR_3, otherwise 2.
								app.btl_act_que_time_cnt[wk] = app.btl_act_stn_time * KEY_DIR_8;

								app.back_cnt++;

								if (app.btl_chr_area[wk] < KEY_DIR_0) app.btl_chr_pos[wk] = 0;
								else if (app.btl_chr_area[wk] < KEY_DIR_3) app.btl_chr_pos[wk] = 1;

								app.btl_act_que_tbl[wk2 - app.btl_chr_death] = (short)wk;
								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									app.btl_mst_thk[wk - app.btl_ply_max] = app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max];
								}
								else
								{
									app.btl_mst_thk[wk - app.btl_ply_max] = (short)app.monster_dat_tbl_uni[uni_idx][KEY_DIR_7];
								}

								// The target habit comes from btl_mon_tag_thk_tbl, a list of
								// chance and value pairs tried in order with a fresh roll each.
								// For {30, 2, 100, 5}, a roll of 45 fails the first pair and takes
								// 5. If no pair passes, the first pair is used.
								val = 0;
								while (true)
								{
									cnt = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[wk - app.btl_ply_max]][0]][val];
									if (NextRandom(app) % 100 < cnt)
									{
										break;
									}
									val += 2;

									tbl_len = btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[wk - app.btl_ply_max]][0]].Length;

									if (val >= tbl_len)
									{
										val = 0;
										break;
									}
								}

								// Event marks and counts for eight rule blocks are cleared, so the
								// summoned enemy starts with no events fired.
								for (cnt = 0; cnt < KEY_DIR_8; cnt++)
								{/* イベントフラグリセット*/
									app.btl_mon_ev_cnt[wk - app.btl_ply_max][cnt] = 0;
									app.btl_mon_ev_chk[wk - app.btl_ply_max][cnt] = false;
								}

								cnt = 0;

								app.btl_mst_tag_thk[wk - app.btl_ply_max] =
									btl_mon_tag_thk_tbl[btl_mon_thk_tbl[app.btl_mst_thk[wk - app.btl_ply_max]][0]][val + 1];

								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									app.btl_mst_zoku[wk - app.btl_ply_max] =
										(sbyte)app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][14];

									monster_skill_tbl_set(app, wk - app.btl_ply_max,
										app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_8] - 1, 5);

									monster_data_copy(app, wk - app.btl_ply_max, app.btl_act_que_tbl[0] - app.btl_ply_max, 0);
								}
								else
								{
									app.btl_mst_zoku[wk - app.btl_ply_max] = (sbyte)app.monster_dat_tbl_uni[uni_idx][14];

									monster_skill_tbl_set(app, wk - app.btl_ply_max, app.monster_dat_tbl_uni[uni_idx][KEY_DIR_8] - 1, 5);
									monster_data_copy(app, wk - app.btl_ply_max, uni_idx, 1);
								}

								jskill_chk(app, wk);

								app.btl_chr_max = (short)(wk2 + 1);

								app.btl_moji_flg |= 2;
								app.btlaniTime = 60;

								btl_msg_log_clear(app);

								if (japan)
								{
									btl_msg_log_set2(app, emy_name_get(app, wk) + "が現れた", 60);
								}
								else
								{
									btl_msg_log_set2(app, emy_name_get(app, wk) + " appeared!", 60);
								}

								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MOVE
									&& skill_data_tbl[app.skillIdxSta][7] == 2)
								{
									app.btl_moji_flg &= -3;
									app.other_flg |= SYS_KEY_BUTTON_MOVE_END;
									app.startbtlaniTime = app.btlaniTime = 60;
								}

								app.moji_time = 60;

								g3d_col_set_chr(app, wk, app.btl_chr_col[wk, 0], app.btl_chr_col[wk, 1], app.btl_chr_col[wk, 2], 1.0f, 0);
								app.btl_chr_alpha[wk] = 100;

								// Summons with effect id KEY_DIR_MOVE and field 7 other than 2
								// slide in from 5 units to the right of their spot. Others are
								// placed on the area grid, start at the caster's position and move
								// to their grid spot. Monster numbers KEY_DIR_8, KEY_DIR_9,
								// KEY_DIR_10 and KEY_DIR_11 are mirrored by negating the z scale.
								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MOVE && skill_data_tbl[app.skillIdxSta][7] != 2)
								{
									pv = GSYS.cobj_data_obj[8 + wk - app.btl_ply_max].transform.position;
									GSYS.cobj_data_obj[8 + wk - app.btl_ply_max].transform.position = new Vector3(pv.x + 5.0f, pv.y, pv.z);
									btl_chr_trans_req_set(app, wk, pv, 20.0f, 8, 0);
								}
								else
								{
									M_postTranslate2(8 + wk - app.btl_ply_max,
										emy_pos_get_sub(app, wk, app.btl_chr_area[wk] - 9, 0, size),
										emy_pos_get_sub(app, wk, app.btl_chr_area[wk] - 9, 1, size),
										emy_pos_get_sub(app, wk, app.btl_chr_area[wk] - 9, 2, size));
									pv = GSYS.cobj_data_obj[8 + wk - app.btl_ply_max].transform.position;
									GSYS.cobj_data_obj[8 + wk - app.btl_ply_max].transform.position = GSYS.cobj_data_obj[8 + app.btl_act_que_tbl[0] - app.btl_ply_max].transform.position;
									btl_chr_trans_req_set(app, wk, pv, 20.0f, 8, 0);

									if (app.btl_emy_no[wk - app.btl_ply_max] == KEY_DIR_8 || app.btl_emy_no[wk - app.btl_ply_max] == KEY_DIR_9 ||
										app.btl_emy_no[wk - app.btl_ply_max] == KEY_DIR_10 || app.btl_emy_no[wk - app.btl_ply_max] == KEY_DIR_11)
									{
										M_postRotate2(8 + wk - app.btl_ply_max, 0.0f, 180.0f, 0.0f);
										M_postScale(8 + wk - app.btl_ply_max, app.btl_chr_scale[wk, 0], app.btl_chr_scale[wk, 1], app.btl_chr_scale[wk, 2] * -1.0f);
										app.btl_chr_scale[wk, 2] = app.btl_chr_scale[wk, 2] * -1.0f;
									}
								}

								if (skill_data_tbl[app.skillIdxSta][7] == 0)
								{
									if ((app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9] & SYS_KEY_BUTTON_ON) != 0 &&
										(app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										btl_obj_animation_req(8 + wk - app.btl_ply_max, emy_anime_name_tbl[1], 0.0f, 0);
										obj_ani_end_set(app, 8 + wk - app.btl_ply_max, emy_anime_name_tbl[0]);
									}
								}
								else if ((app.monster_dat_tbl_uni[uni_idx][KEY_DIR_9] & SYS_KEY_BUTTON_MOVE_END) != 0)
								{
									btl_obj_animation_req(8 + wk - app.btl_ply_max, emy_anime_name_tbl[1], 0.0f, 0);
									obj_ani_end_set(app, 8 + wk - app.btl_ply_max, emy_anime_name_tbl[0]);
								}
							}
							else
							{
								// Failure sets message bit 1. For effect id KEY_DIR_ASTER it also
								// counts as a miss, moving to phase KEY_DIR_20 with a second
								// message.
								app.btl_moji_flg |= 1;
								if (japan)
								{
									btl_msg_log_set2(app, "だが､来てくれなかった･･", KEY_DIR_18);
								}
								else
								{
									btl_msg_log_set2(app, "But no one came...", KEY_DIR_18);
								}

								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER)
								{
									app.attack_hit_flg = false;
									app.btl_moji_flg &= -2;
									dam_draw_req(app, app.btl_act_que_tbl[0], 0, 0, 10, 0);
									app.btl_pha = KEY_DIR_20;

									if (japan)
									{
										btl_msg_log_set2(app, "だがうまくいかなかった･･", KEY_DIR_18);
									}
									else { btl_msg_log_set2(app, "But it didn't work...", KEY_DIR_18); }
								}
								app.moji_time = KEY_DIR_18;
							}
						}
						else
						{
							app.btl_moji_flg |= 1;
							if (japan)
							{
								btl_msg_log_set2(app, "だが､来てくれなかった･･", KEY_DIR_18);
							}
							else
							{
								btl_msg_log_set2(app, "But no one came...", KEY_DIR_18);
							}

							if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER)
							{
								app.attack_hit_flg = false;
								app.btl_moji_flg &= -2;
								dam_draw_req(app, app.btl_act_que_tbl[0], 0, 0, 10, 0);
								app.btl_pha = KEY_DIR_20;

								if (japan)
								{
									btl_msg_log_set2(app, "だがうまくいかなかった･･", KEY_DIR_18);
								}
								else { btl_msg_log_set2(app, "But it didn't work...", KEY_DIR_18); }
							}
							app.moji_time = KEY_DIR_18;
						}
					}

					if (app.skillIdxSta >= 84 && app.skillIdxSta < 149 && !app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
					{
						dam_sound_req(app, app.skillIdxSta, num, total);
					}

					// Effect id 167 draws rand_inori_no from 0 to 19 (a roll of 0 to 79 divided by
					// 4). Results of 6 or KEY_DIR_1 are drawn again with KEY_DIR_ANA_ALL percent
					// chance.
					if (skill_data_tbl[app.skillIdxSta][8] == 167)
					{
						app.rand_inori_no = (sbyte)(NextRandom(app) % 80 / 4);

						if (app.rand_inori_no == 6 || app.rand_inori_no == KEY_DIR_1)
						{
							if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
							{
								app.rand_inori_no = (sbyte)(NextRandom(app) % 80 / 4);
							}
						}
					}

					// other_flg bit 4 asks phase 5 to add the skill's own delay from field 5 after
					// the action. It is set for party skills below 149 without accessory 354, and
					// for enemies lacking monster flag SYS_KEY_BUTTON_OFF, unless armor 201
					// triggers with KEY_DIR_8 percent chance on a skill below 149.
					shared_data.wait_ofs = 0;
					if (app.btl_act_que_tbl[0] < app.btl_ply_max && ace_soubi_chk(app, app.btl_act_que_tbl[0], 354) == 0 && app.skillIdxSta < 149 ||
						app.btl_act_que_tbl[0] >= app.btl_ply_max && (app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9] & SYS_KEY_BUTTON_OFF) == 0)
					{
						if (chr_amr_chk(app, app.btl_act_que_tbl[0], 201) != 0 && NextRandom(app) % 100 < KEY_DIR_8 && app.skillIdxSta < 149)
						{
							item_kouka_msg_set(app, 201, 0);
						}
						else { app.other_flg |= 4; }
					}
				}
				else if (app.btl_act_que_tbl[0] < app.btl_ply_max)
				{/* 味方のコマンド入力*/
					// Party command input. Manual input needs auto off and none of the forcing
					// conditions: flg2 bits 1050880, weapon 171, or accessories 338 and 367. If
					// any of them applies, a normal attack is prepared on target_reset's choice
					// and the call ends.
					if (!app.btl_auto_flg && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1050880) == 0 &&
						chr_wep_chk(app, app.btl_act_que_tbl[0], 171) == 0 &&
						ace_soubi_chk(app, app.btl_act_que_tbl[0], 338) == 0 &&
						ace_soubi_chk(app, app.btl_act_que_tbl[0], 367) == 0)
					{
						app.sftKeyChg2 = 6;
					}

					app.btl_menu_flg = true;
					// The actor keeps only the flag bits in mask 129654784, which drops any queued
					// skill bit before a new command is chosen.
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= 129654784;

					if (app.btl_auto_flg || (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1050880) != 0 ||
						chr_wep_chk(app, app.btl_act_que_tbl[0], 171) != 0 ||
						ace_soubi_chk(app, app.btl_act_que_tbl[0], 338) != 0 ||
						ace_soubi_chk(app, app.btl_act_que_tbl[0], 367) != 0)
					{
						btl_chr_icade_reset(app);
						btl_attack_dat_set(app);
						btl_target_reset(app);
						fast_tag_set(app, 1);
						app.Attack_Target = target_reset(app, app.selUse + app.btl_ply_max, 0);
						app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);
						break;
					}

					// A command key, or combo play, confirms a command. Checks on scr_flg[137], on
					// the value scr_hensu[KEY_DIR_6] * 3 + scr_hensu[KEY_DIR_7], and on the shrink
					// bit refuse certain keys by ending the call with nothing chosen.
					if ((app.joyTrg & 2089984L) != 0L && !app.btl_auto_flg || app.bcombo_ply_flg)
					{
						btl_chr_icade_reset(app);

						if ((app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 10 ||
							(app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0) && (app.joyTrg & 1064960L) != 0L)
						{
							break;
						}

						if (app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 7 && (app.joyTrg & _KEY_DIR_3) != 0L)
						{
							break;
						}

						if ((app.scr_hensu[393] != 113 || app.scr_hensu[KEY_DIR_8] < 160 || player_num_get(app) < 5) && (app.joyTrg & _KEY_DIR_8) != 0L)
						{
							break;
						}

						// Shortcut keys map to menu entries: _KEY_DIR_2 to _KEY_DIR_5 give 1 to 4,
						// _KEY_DIR_7 gives 6 and _KEY_DIR_8 gives 7. flg2 bit 1073741824 disables
						// them. In combo play the entry follows the skill that started the break:
						// 2 for skills below 84, otherwise 1.
						if (!app.bcombo_ply_flg)
						{
							if ((app.joyTrg & 1826816L) != 0L)
							{
								app.selBtlBk = 0;
								app.sp_win_flg = 0;

								if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1073741824) == 0)
								{
									if ((app.joyTrg & _KEY_DIR_2) != 0L) app.selBtlBk = 1;
									else if ((app.joyTrg & _KEY_DIR_3) != 0L) app.selBtlBk = 2;
									else if ((app.joyTrg & _KEY_DIR_4) != 0L) app.selBtlBk = 3;
									else if ((app.joyTrg & _KEY_DIR_5) != 0L) app.selBtlBk = 4;
									else if ((app.joyTrg & _KEY_DIR_7) != 0L) app.selBtlBk = 6;
									else if ((app.joyTrg & _KEY_DIR_8) != 0L) app.selBtlBk = 7;
								}
								else break;

								app.selNum = app.selBtlBk;
							}
						}
						else if (app.keep_skl_no < 84)
						{
							app.selBtlBk = 2;
						}
						else
						{
							app.selBtlBk = 1;
						}

						wk = app.selBtlBk;
						if (app.selBtl != wk) { app.selBtl = wk; }

						// Select on entry 5 acts as the _KEY_DIR_6 repeat key. That key reloads
						// the member's last command from scr_hensu[984 + member id] and turns on
						// semi_auto_flg, which makes the menus below pick the saved skill or item
						// directly.
						if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.selBtl == 5)
						{
							app.joyTrg |= _KEY_DIR_6;
						}

						if ((app.joyTrg & _KEY_DIR_6) != 0L)
						{
							app.sp_win_flg = 0;
							app.selBtl = app.scr_hensu[984 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]];

							if (app.selBtl == 0 || app.selBtl == 2 || app.selBtl == 1 || app.selBtl == 4 || app.selBtl == 7)
							{
								app.selBtlBk = app.selBtl;
							}

							app.semi_auto_flg = true;
						}

						// Entries refused by the same checks return to the command cursor with
						// semi-auto turned off. Entry 6 is refused with a message in battles that
						// cannot be escaped.
						if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 7)
						{
							if (app.selBtl == 1 || app.selBtl == 7)
							{
								if (app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 10 ||
									(app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0)
								{
									app.semi_auto_flg = false;
									sel_ctrl_init(app, 1, app.selBtlBk, 6);
									break;
								}
							}

							if (app.selBtl == 2 && app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 7)
							{
								app.semi_auto_flg = false;
								sel_ctrl_init(app, 1, app.selBtlBk, 6);
								break;
							}

							if (app.selBtl == 7)
							{
								if (app.scr_hensu[393] != 113 || app.scr_hensu[KEY_DIR_8] < 160 || player_num_get(app) < 5)
								{
									app.semi_auto_flg = false;
									sel_ctrl_init(app, 1, app.selBtlBk, 6);
									break;
								}
							}
						}
						else if (!app.btl_esc_flg && app.selBtl == 6)
						{
							app.semi_auto_flg = false;
							sel_ctrl_init(app, 1, app.selBtlBk, 6);
							btl_msg_log_set(app, japan ? "この戦闘からは逃げられない！" : "There is no escape from this battle!", string.Empty, KEY_DIR_18);
							break;
						}

						if (!app.bcombo_ply_flg)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}

						flag = 1;
						app.btlaniTime = 0;
						val = 0;
						mem = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

						// Entry 0 prepares a normal attack and sets the initial target. Entries 1,
						// 2, 4 and 7 build a selection list in have_item_list.
						switch (app.selBtl)
						{
						case 0:
							app.btl_com_dat = 1;
							app.area_check = 0;

							val = 1;
							if (!app.btl_auto_flg)
							{
								btl_msg_log_clear(app);
								fast_tag_set(app, 1);
							}
							break;

						case 1:
						case 2:
						case 4:
						case 7:
							val = 1;
							app.itemIdx = 0;
							app.itemIdxSta = 0;
							app.selSubMnu = 0;
							app.show_item_sel = 0;

							app.selGrp = 0;
							app.selSys = 0;
							app.selPos = 0;
							app.win_ret_ani_flg = false;
							app.win_ani_wait = 1;
							app.have_item_list_max = 0;
							app.player_max = (sbyte)player_num_get(app);

							app.use_item_num = -1;

							app.show_chr = (sbyte)app.btl_act_que_tbl[0];

							if (app.selBtl == 4)
							{
								app.selSys = 1;
								btl_msg_log_clear(app);
								app.item_show_mode = 1;
								app.btl_item_show_flg = 0;
								// The item list holds each of the 90 items the party owns that has
								// bit 128 in item_dat_tbl and a defined effect.
								for (wk = 0; wk < 90; wk++)
								{
									if (app.scr_flg[590 + wk] > 0 && (item_dat_tbl[wk][0] & 128) != 0 && item_effect_no_tbl[wk][0] != -1)
									{
										app.have_item_list[app.have_item_list_max++] = (short)wk;
									}
								}

								drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);

								// Semi-auto item: the saved item from scr_hensu[992 + member id]
								// is used directly if it is still listed. A revive item (type
								// KEY_DIR_13) needs someone down. Items with effect bit 128 are
								// refused when scr_hensu[317] is 149, 150, 160, 168 or 192, or
								// when scr_flg[137] is set.
								if ((app.joyTrg & _KEY_DIR_6) != 0L)
								{
									wk = have_item_list_idx_get(app, app.scr_hensu[992 + mem], app.selBtl);
									if (wk != -1)
									{
										if ((item_dat_tbl[app.have_item_list[wk]][2] != KEY_DIR_13 || living_chr_get(app, 0) != app.btl_ply_max) &&
											((item_effect_no_tbl[app.have_item_list[wk]][2] & 128) == 0 ||
											app.scr_hensu[317] != 149 && app.scr_hensu[317] != 160 && app.scr_hensu[317] != 150 &&
											app.scr_hensu[317] != 168 && app.scr_hensu[317] != 192 && app.scr_flg[137] == 0))
										{
											app.itemIdx = wk;
											app.itemIdxSta = item_idx_start_get(app, app.selBtl);

											drag_area_set(0, 0, 0, 0, 0, 0, KEY_DIR_ANA_ALL, 6, 2, 0, 0, 0, 0);

											drag_button_idx_chk(0, app.itemIdxSta);

											app.selUse = 0;

											// Two return phases are pushed, the current one and 8,
											// so cancelling target selection lands in the item
											// menu rather than the command menu. Type KEY_DIR_15
											// items go to enemy selection (phase 7); others go to
											// party selection (phase 6).
											app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
											app.ret_btl_pha[app.ret_btl_pha_idx++] = 8;

											app.btl_pha = 6;
											app.btl_com_dat = 3;
											app.tag_set_flg = false;

											if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_15)
											{
												app.area_check = 0;
												app.btl_pha = 7;
												app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
												fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
											}
											else
											{
												fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
											}

											flag = 0;
											app.sftKeyChg = 3;
											app.sftKeyChg2 = 0;
										}
										else
										{
											app.semi_auto_flg = false;
										}
									}
									else
									{
										app.semi_auto_flg = false;
									}
								}
							}
							else if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 7)
							{
								use_zoku_set(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], 0);

								btl_msg_log_clear(app);

								app.item_show_mode = 3;
								app.btl_item_show_flg = 99;

								// Skills for entry 2 are grouped by use_zoku_tbl. In semi-auto
								// mode the group containing the saved skill is found and selected,
								// falling back to the first group.
								if (app.selBtl == 2)
								{
									sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);

									if ((app.joyTrg & _KEY_DIR_6) != 0L)
									{
										for (wk = 0; wk < app.use_zoku_max; wk++)
										{
											use_skill_list_set(app, 1 << app.use_zoku_tbl[wk], app.scr_hensu[269 + app.btl_act_que_tbl[0]], 1);

											if (have_item_list_idx_get(app, app.scr_hensu[992 + mem], app.selBtl) != -1)
												break;
										}

										if (wk == app.use_zoku_max)
										{
											use_skill_list_set(app, 1 << app.use_zoku_tbl[0], app.scr_hensu[269 + app.btl_act_que_tbl[0]], 1);
										}
										else
										{
											app.selGrp = wk;
											sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
										}
									}
									else
									{
										use_skill_list_set(app, 1 << app.use_zoku_tbl[0], app.scr_hensu[269 + app.btl_act_que_tbl[0]], 1);
									}

									if (app.use_zoku_max <= 1) app.selSys = 1;
									drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);

									app.item_show_mode = 2;
								}
								else if (app.selBtl == 1)
								{
									use_skill_list_set(app, -1, mem, 3);

									app.selSys = 1;
									drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);
								}
								else
								{
									app.have_item_list_max = 0;

									app.have_item_list[app.have_item_list_max++] = (short)(149 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]);

									app.selSys = 1;
									drag_button_init(0, 1, 377, 100, app.have_item_list_max, 1, 1, app.itemIdxSta);
								}

								// Semi-auto skill: revive skills need someone down. Otherwise
								// skill_use_chk must return 0, or the entry must be 7; then the
								// current phase and 9 are pushed and targeting starts, in phase 6
								// for skill types 6 and 7 and phase 7 otherwise.
								if ((app.joyTrg & _KEY_DIR_6) != 0L)
								{
									wk = have_item_list_idx_get(app, app.scr_hensu[992 + mem], app.selBtl);

									if (wk != -1)
									{
										if (skill_data_tbl[app.have_item_list[wk]][8] != KEY_DIR_10 && skill_data_tbl[app.have_item_list[wk]][8] != 94 ||
											living_chr_get(app, 0) != app.btl_ply_max)
										{
											app.selSys = 1;

											app.itemIdx = wk;

											app.itemIdxSta = item_idx_start_get(app, app.selBtl);
											app.skillIdxSta = app.have_item_list[app.itemIdx];

											drag_area_set(0, 0, 0, 0, 0, 0, KEY_DIR_ANA_ALL, 6, 2, 0, 0, 0, 0);
											drag_button_idx_chk(0, app.itemIdxSta);

											app.btl_com_dat = 2;
											if (skill_use_chk(app, mem, app.skillIdxSta, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) == 0 || app.selBtl == 7)
											{
												app.sftKeyChg = 3;
												app.sftKeyChg2 = 0;

												app.selUse = 0;

												app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;

												app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;

												app.not_flip_cnt = 1;

												app.ret_btl_pha[app.ret_btl_pha_idx++] = 9;

												app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;

												wk2 = app.skillIdxSta;
												app.area_check = 0;

												if (skill_data_tbl[wk2][2] == 6 || skill_data_tbl[wk2][2] == 7)
												{
													app.btl_pha = 6;
													app.tag_set_flg = false;
													fast_tag_set(app, 0);
												}
												else
												{
													app.btl_pha = 7;
													app.tag_set_flg = false;
													fast_tag_set(app, 1);
												}

												flag = 0;
											}
											else
											{
												app.semi_auto_flg = false;
											}
										}
										else
										{
											app.semi_auto_flg = false;
										}
									}
									else
									{
										app.semi_auto_flg = false;
									}
								}
							}
							app.not_flip_cnt = 1;
							break;

						case 3:
							/* 防御*/
							app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 1;

							// Defend sets flag bit 1 and adds 100 to the gauge. Accessory 347 also
							// raises all stats.
							semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, 0);

							bskill_gauge_add(app, app.scr_hensu[269 + app.btl_act_que_tbl[0]], 100);

							if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 347) != 0)
							{
								para_all_up_set(app, app.btl_act_que_tbl[0], KEY_DIR_13, 0);

								item_kouka_msg_set(app, 347, 1);
							}
							break;

						case 6:
							app.btl_com_dat = 6;
							semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, 0);
							break;
						}

						// Unless semi-auto went straight to targeting (flag 0), the current phase
						// is pushed (except for defend) and the next phase is taken from
						// btl_pha_tbl[0] by entry.
						if (flag != 0)
						{
							if (app.selBtl != 3)
							{
								app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
							}

							app.btl_pha = btl_pha_tbl[0][app.selBtl];

							app.sftKeyChg = 0;
							if (val != 0)
							{
								if (!app.bcombo_ply_flg)
								{
									app.sftKeyChg = 3;
								}
								else
								{
									app.sftKeyChg = KEY_DIR_29;
									app.sftKeyChg2 = KEY_DIR_31;
								}
							}
						}
					}
					else if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1073741824) == 0 && (app.joyCnt & 192L) != 0L)
					{
						// Cursor movement in the command menu. Entry 7 is unavailable unless
						// scr_hensu[KEY_DIR_8] is at least 160 and there are five players; the
						// cursor then skips it to 1, 4 or 3 depending on the key pressed.
						app.selBtlBk = UpdateSelection(app);

						if (app.scr_hensu[KEY_DIR_8] < 160 || player_num_get(app) < 5)
						{
							if (app.selBtlBk == 7)
							{
								if ((app.joyTrg & 64L) != 0L)
								{
									app.selBtlBk = 1;
								}
								else if ((app.joyTrg & 128L) != 0L)
								{
									app.selBtlBk = 4;
								}
								else if ((app.joyTrg & (1L | 8L)) != 0L)
								{
									app.selBtlBk = 3;
								}
								sel_ctrl_init(app, 1, app.selBtlBk, 6);
							}
						}
						app.selBtl = app.selBtlBk;
					}
				}
				else
				{/* 敵の行動決定*/
					// Enemy action choice. The actor keeps only flag bits 129654784 and the phase
					// is 4. Outside combo play, the target habit from btl_mst_tag_thk chooses a
					// party target. Party slot 0 is chosen 5 percent of the time if alive, and
					// formation 1 changes the habit to 6 with KEY_DIR_21 percent chance.
					cnt = 0;
					wk = 0;
					val = 0;
					app.btlaniTime = 0;
					hit = false;
					app.btl_pha = 4;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= 129654784;
					app.sftKeyChg = 0;

					if (app.c_menu_return[1] == 6)
					{
						app.sftKeyChg2 = 0;
					}

					if (!app.bcombo_ply_flg)
					{
						idx = app.btl_mst_tag_thk[app.btl_act_que_tbl[0] - app.btl_ply_max];

						if (app.btl_chr_hp[0] > 0 && NextRandom(app) % 100 < 5)
						{
							idx = 7;
						}

						if (app.btl_jinkei_type == 1 && NextRandom(app) % 100 < KEY_DIR_21)
						{
							idx = 6;
						}

						switch (idx)
						{
						case 7:
							app.Attack_Target = 0;
							break;

						// Habits 1 and 2 compare the living members: 2 takes the lowest defence
						// and 1 the lowest HP percentage. For example, 300 of 1000 (30) beats 150
						// of 400 (37). Ties keep the earlier member.
						case 1:
						case 2:
							for (wk = 0; wk < app.btl_ply_max; wk++)
							{
								if (app.btl_chr_hp[wk] > 0) break;
							}

							for (wk2 = wk + 1; wk2 < app.btl_ply_max; wk2++)
							{
								if (app.btl_chr_hp[wk2] > 0)
								{
									if (app.btl_mst_tag_thk[app.btl_act_que_tbl[0] - app.btl_ply_max] == 2)
									{
										if (app.btl_chr_def[wk] > app.btl_chr_def[wk2])
										{
											wk = wk2;
										}
									}
									else if (app.btl_chr_hp[wk] * 100 / app.btl_chr_hp_max[wk] > app.btl_chr_hp[wk2] * 100 / app.btl_chr_hp_max[wk2])
									{
										wk = wk2;
									}
								}
							}
							app.Attack_Target = (short)wk;
							break;

						// Habit 4 targets the party member who is next in the action queue.
						case 4:
							for (wk = 0; wk < app.btl_chr_max - app.btl_chr_death; wk++)
							{
								if (app.btl_act_que_tbl[wk] < app.btl_ply_max) break;
							}
							app.Attack_Target = app.btl_act_que_tbl[wk];
							break;

						// Habit 6 walks the front row (btl_chr_pos 0) repeatedly, choosing each
						// member with KEY_DIR_ANA_ALL percent chance until one is picked. If
						// nobody stands in front, target_reset chooses.
						case 6:
							wk2 = -1;
							val = 0;
							while (true)
							{
								for (wk = 0; wk < app.btl_ply_max; wk++)
								{
									if (app.btl_chr_pos[wk] == 0)
									{
										val++;
										if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
										{
											wk2 = wk;
											break;
										}
									}
								}
								if (wk2 != -1 || val == 0) break;
							}

							if (val == 0)
							{
								wk2 = target_reset(app, 0, 0);
							}
							app.Attack_Target = (short)wk2;
							break;

						// Habit 3 targets the first queued party member with a skill ready (bit
						// 4), otherwise a random member.
						case 3:
							for (wk = 0; wk < app.btl_chr_max - app.btl_chr_death; wk++)
							{
								if (app.btl_act_que_tbl[wk] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[wk]] & 4) != 0) break;
							}

							if (wk < app.btl_chr_max - app.btl_chr_death)
							{
								app.Attack_Target = app.btl_act_que_tbl[wk];
							}
							else
							{
								app.Attack_Target = (short)(NextRandom(app) % app.btl_ply_max);
							}
							break;

						// Habit 8 picks evenly among up to five members with btl_chr_pos 2. The
						// default branch handles habits of 10 or more by targeting the member
						// whose id equals the habit minus 10, if present, and otherwise picks a
						// random slot.
						case 8:
							back_tbl = new int[5];
							wk2 = -1;
							val = 0;
							for (wk = 0; wk < app.btl_ply_max; wk++)
							{
								if (app.btl_chr_pos[wk] == 2)
								{
									back_tbl[val++] = wk;
								}
							}

							if (val == 0)
							{
								wk2 = target_reset(app, 0, 0);
							}
							else
							{
								wk2 = back_tbl[NextRandom(app) % val];
							}
							app.Attack_Target = (short)wk2;
							break;

						default:
							if (app.btl_mst_tag_thk[app.btl_act_que_tbl[0] - app.btl_ply_max] >= 10)
							{
								for (wk = 0; wk < app.btl_ply_max; wk++)
								{
									if (app.scr_hensu[269 + wk] == app.btl_mst_tag_thk[app.btl_act_que_tbl[0] - app.btl_ply_max] - 10) break;
								}

								if (wk < app.btl_ply_max)
								{
									app.Attack_Target = (short)wk;
									break;
								}
							}
							app.Attack_Target = (short)(NextRandom(app) % app.btl_ply_max);
							break;
						}
					}
					else
					{
						app.Attack_Target = (short)area_chr_idx_get(app, app.btl_chr_skill_tag[app.btl_act_que_tbl[0]]);
					}

					// A target with flg2 bit 8 is swapped when more than one member is alive. Each
					// member without the bit becomes the target in turn, stopping with
					// KEY_DIR_ANA_ALL percent chance, so the last such member is kept if no roll
					// stops it.
					if ((app.btl_chr_flg2[app.Attack_Target] & 8) != 0 && living_chr_get(app, 0) > 1)
					{
						for (wk = 0; wk < app.btl_ply_max; wk++)
						{
							if ((app.btl_chr_flg2[wk] & 8) == 0)
							{
								app.Attack_Target = (short)wk;
								if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL) break;
							}
						}
					}

					// An event-set target overrides everything, once. target_reset then settles
					// the final target, and its area becomes the skill target.
					if (app.btl_eve_target != -1)
					{
						app.Attack_Target = app.btl_eve_target;
						app.btl_eve_target = -1;
					}

					app.Attack_Target = target_reset(app, app.Attack_Target, 0);
					app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[app.Attack_Target];

					// Action rule scan over the same blocks. A block is tested if its use limit is
					// 0 or its uses are below the limit. These conditions need no actor check,
					// because the actor is this enemy.
					wk = 0;
					wk2 = 0;
					while (true)
					{
						tbl_len = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]].Length;
						if (1 + wk2 * 6 >= tbl_len)
						{
							wk2 = 0;
							break;
						}

						hit = false;
						if (btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 5] == 0 ||
							btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 5] > app.btl_mon_ev_cnt[app.btl_act_que_tbl[0] - app.btl_ply_max][wk2])
						{
							wk = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6];
							val = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 1];

							switch (wk)
							{
							case 0:
								hit = true;
								break;
							case 1:
								if (app.btl_chr_hp[app.btl_act_que_tbl[0]] <= app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * val / 100) hit = true;
								break;
							case 9:
								if (app.btl_chr_hp[app.btl_act_que_tbl[0]] <= app.btl_chr_hp_max[app.btl_act_que_tbl[0]] * val / 100) hit = true;
								break;
							case 2:
								if (app.btl_chr_turn[app.btl_act_que_tbl[0]] % val == 0) hit = true;
								break;
							case 11:
								if (app.btl_chr_turn[app.btl_act_que_tbl[0]] == val) hit = true;
								break;
							// Condition 12 also retargets to the last enemy slot whose death turn
							// reached the value. Conditions 4 and 15 compare the living enemy
							// count with the value, and 5 counts living enemies with the actor's
							// monster number and none of status bits 3072.
							case 12:
								for (cnt = 0; cnt < app.btl_chr_max - app.btl_ply_max; cnt++)
								{
									if (app.btl_chr_death_turn[cnt] >= val)
									{
										hit = true;
										app.Attack_Target = (short)(cnt + app.btl_ply_max);
									}
								}
								break;
							case 16:
								if (app.skl_count[app.btl_act_que_tbl[0]] == val) hit = true;
								break;
							case 4:
								if (living_chr_get(app, 1) <= val) hit = true;
								break;
							case 15:
								if (living_chr_get(app, 1) >= val) hit = true;
								break;
							case 5:
								count = 0;
								for (cnt = 0; cnt < app.btl_chr_max - app.btl_ply_max; cnt++)
								{
									if (app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] == app.btl_emy_no[cnt] &&
										app.btl_chr_hp[cnt + app.btl_ply_max] > 0 &&
										(app.btl_chr_stat[cnt + app.btl_ply_max] & 3072) == 0)
									{
										count++;
									}
								}
								if (count >= val) hit = true;
								break;
							}
						}

						// Field +3 set to 1 requires a weakened actor: the rule is dropped while
						// all four added stats are 0 or more and no status bit in 81408 is set.
						if (hit && btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 3] == 1 &&
							app.btl_chr_add_agl[app.btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_str[app.btl_act_que_tbl[0]] >= 0 &&
							app.btl_chr_add_def[app.btl_act_que_tbl[0]] >= 0 && app.btl_chr_add_mnd[app.btl_act_que_tbl[0]] >= 0 &&
							(app.btl_chr_stat[app.btl_act_que_tbl[0]] & 81408) == 0)
						{
							hit = false;
						}

						// Only codes below 101 are accepted as actions, and a limited rule counts
						// each use. If the table runs out, wk2 is reset and block 0 is used.
						if (hit && btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 2] < 101)
						{
							if (btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][1 + wk2 * 6 + 5] != 0)
							{
								app.btl_mon_ev_cnt[app.btl_act_que_tbl[0] - app.btl_ply_max][wk2]++;
							}
							break;
						}
						wk2++;
					}

					// The chosen block's code indexes btl_mon_act_tbl, a list of chance and action
					// pairs tried in order. If no pair passes, the first pair is used.
					wk2 = 1 + wk2 * 6;
					wk = btl_mon_thk_tbl[app.btl_mst_thk[app.btl_act_que_tbl[0] - app.btl_ply_max]][wk2 + 2];
					val = 0;
					cnt = 0;
					idx = 0;
					while (true)
					{
						wk2 = btl_mon_act_tbl[wk][val];
						if (NextRandom(app) % 100 < wk2) break;
						val += 2;
						tbl_len = btl_mon_act_tbl[wk].Length;
						if (val >= tbl_len)
						{
							val = 0;
							break;
						}
					}

					// Action 0 is a normal attack, or a skill when a charged skill is pending.
					// Action 1 is fleeing where escape is possible, otherwise a normal attack. Any
					// other action is a skill.
					switch (btl_mon_act_tbl[wk][val + 1])
					{
					case 0:
						app.btl_effect = KEY_DIR_8;
						if (app.skill_fore_use_flg[app.btl_act_que_tbl[0] - app.btl_ply_max] != 0)
						{
							app.btl_effect = KEY_DIR_3;
						}
						break;
					case 1:
						app.btl_effect = KEY_DIR_9;
						if (!app.btl_esc_flg || app.emy_escape_off)
						{
							app.btl_effect = KEY_DIR_8;
						}
						break;
					default:
						app.btl_effect = KEY_DIR_3;
						break;
					}

					// These overrides apply in order, each beating the ones before it: the leader
					// effect KEY_DIR_5 flee chance, combo play forcing a skill, the event flee
					// from code 103, and finally flg2 bits 1074792704 forcing a normal attack.
					if (app.leader_kouka == KEY_DIR_5 && NextRandom(app) % 100 < KEY_DIR_ANA_ALL && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 536870912) == 0)
					{
						app.btl_effect = KEY_DIR_9;
					}

					if (app.bcombo_ply_flg)
					{
						app.btl_effect = KEY_DIR_3;
					}

					if (app.btl_ranaway_flg)
					{
						app.btl_effect = KEY_DIR_9;
						app.btl_ranaway_flg = false;
					}

					if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 1074792704) != 0)
					{
						app.btl_effect = KEY_DIR_8;
					}

					skip_reason = 0;
					// Skills need a nonzero skill count in field KEY_DIR_8, or tokkou_flg.
					// have_item_list collects up to five skills, skipping -120 entries and skill
					// types 8 and above, and skipping skill 0 in combo play.
					if (app.btl_effect == KEY_DIR_3)
					{
						if (app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_8] != 0 || app.tokkou_flg)
						{
							app.have_item_list_max = 0;
							idx = 5;
							for (cnt = 0; cnt < idx; cnt++)
							{
								wk2 = app.btl_emy_skill[app.btl_act_que_tbl[0] - app.btl_ply_max][cnt];
								if (wk2 != -120 && skill_data_tbl[wk2][2] < 8)
								{
									if (!app.bcombo_ply_flg || wk2 != 0)
									{
										app.have_item_list[app.have_item_list_max++] = (short)wk2;
									}
								}
							}

							// Combo play picks at most two random skills, redrawing any of skill
							// types 6 and 7 or effect ids 234 and 195.
							if (app.bcombo_ply_flg)
							{
								if (app.bcombo_num_max > 2)
								{
									app.bcombo_num_max = 2;
								}

								for (cnt = 0; cnt < app.bcombo_num_max; cnt++)
								{
									do
									{
										app.stan_skill_list[cnt] = app.have_item_list[NextRandom(app) % app.have_item_list_max];
									} while (skill_data_tbl[app.stan_skill_list[cnt]][2] == 6 || skill_data_tbl[app.stan_skill_list[cnt]][2] == 7 ||
											 skill_data_tbl[app.stan_skill_list[cnt]][8] == 234 || skill_data_tbl[app.stan_skill_list[cnt]][8] == 195 ||
											 skill_data_tbl[app.stan_skill_list[cnt]][8] == 195);
								}
							}
							else if (app.skill_fore_use_flg[app.btl_act_que_tbl[0] - app.btl_ply_max] != 0)
							{
								// A charged skill is always list entry 4, and using it clears the
								// pending flag.
								app.skillIdxSta = app.have_item_list[4];
								app.skill_fore_use_flg[app.btl_act_que_tbl[0] - app.btl_ply_max] = 0;
							}
							else
							{
								// Random pick from a roll of 1 to 10: 1 or 2 gives entry 1, 3 or 4
								// entry 2, 5 entry 3, 6 entry 4, each only if the list is long
								// enough; otherwise entry 0. A roll of 2 with two skills gives
								// entry 1; with one skill it gives entry 0.
								cnt = NextRandom(app) % 10 + 1;
								app.skillIdxSta = 0;

								if (cnt <= 2 && app.have_item_list_max >= 2)
								{
									app.skillIdxSta = 1;
								}
								else if (cnt <= 4 && app.have_item_list_max >= 3)
								{
									app.skillIdxSta = 2;
								}
								else if (cnt <= 5 && app.have_item_list_max >= 4)
								{
									app.skillIdxSta = 3;
								}
								else if (cnt <= 6 && app.have_item_list_max >= 5)
								{
									app.skillIdxSta = 4;
								}

								app.skillIdxSta = app.have_item_list[app.skillIdxSta];

								// Action codes of 3 and above override the pick. Code 10 takes
								// entry 3 and sets the charge flag, so entry 4 follows next turn.
								// Codes 8 and 9 rotate through btl_mst_skl_tbl_no, wrapping after
								// 5 entries (4 for code 9). Other codes take entry code minus 3,
								// so code 5 takes entry 2.
								if (btl_mon_act_tbl[wk][val + 1] >= 3)
								{
									if (btl_mon_act_tbl[wk][val + 1] == 10)
									{
										app.skillIdxSta = app.have_item_list[3];
										app.skill_fore_use_flg[app.btl_act_que_tbl[0] - app.btl_ply_max] = 1;
									}
									else if (btl_mon_act_tbl[wk][val + 1] >= 8)
									{
										app.skillIdxSta = app.have_item_list[app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0] - app.btl_ply_max]];
										app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0] - app.btl_ply_max]++;

										if (app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0] - app.btl_ply_max] >= idx ||
											btl_mon_act_tbl[wk][val + 1] == 9 && app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0] - app.btl_ply_max] >= idx - 1)
										{
											app.btl_mst_skl_tbl_no[app.btl_act_que_tbl[0] - app.btl_ply_max] = 0;
										}
									}
									else
									{
										app.skillIdxSta = app.have_item_list[btl_mon_act_tbl[wk][val + 1] - 3];
									}
								}
							}

							app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;

							// The skill needs SP of at least field 0; otherwise the enemy makes a
							// normal attack.
							if (app.btl_chr_sp_write[app.btl_act_que_tbl[0]] >= skill_data_tbl[app.skillIdxSta][0])
							{
								if (!app.bcombo_ply_flg)
								{
									// Skill types 6 and 7 retarget onto the enemy's own side. Type
									// 6 goes to the first wounded ally; self-range and -2 skills
									// to the caster; -6 skills to another living ally; summons to
									// the caster; revives to the first dead ally while the current
									// target is alive; anything else to a random ally through
									// target_reset. If no valid ally exists, the action becomes a
									// normal attack.
									if (skill_data_tbl[app.skillIdxSta][2] == 6 || skill_data_tbl[app.skillIdxSta][2] == 7)
									{
										if (skill_data_tbl[app.skillIdxSta][2] == 6)
										{
											for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
											{
												if (app.btl_chr_hp[wk] > 0 && app.btl_chr_hp[wk] < app.btl_chr_hp_max[wk])
												{
													app.Attack_Target = (short)wk;
													break;
												}
											}

											if (wk == app.btl_chr_max)
											{
												skip_reason = 1;
												app.btl_effect = KEY_DIR_8;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][11] == -2)
										{
											app.Attack_Target = app.btl_act_que_tbl[0];
										}
										else if (skill_data_tbl[app.skillIdxSta][11] == -6 || skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == -6)
										{
											wk = app.btl_chr_max;
											if (living_chr_get(app, 1) > 0)
											{
												for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
												{
													if (app.btl_chr_hp[wk] > 0 && wk != app.btl_act_que_tbl[0])
													{
														app.Attack_Target = (short)wk;
														break;
													}
												}
											}

											if (wk == app.btl_chr_max)
											{
												app.btl_effect = KEY_DIR_8;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MOVE || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_ASTER)
										{
											app.Attack_Target = app.btl_act_que_tbl[0];
										}
										else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10)
										{
											if (app.btl_chr_hp[app.Attack_Target] > 0)
											{
												for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
												{
													if (app.btl_chr_hp[wk] <= 0)
													{
														app.Attack_Target = (short)wk;
														break;
													}
												}

												if (wk == app.btl_chr_max)
												{
													skip_reason = 3;
													app.btl_effect = KEY_DIR_8;
												}
											}
										}
										else
										{
											wk = NextRandom(app) % app.btl_emy_max;
											app.Attack_Target = target_reset(app, wk + app.btl_ply_max, 1);
										}
									}

									// Effect ids 0 to 3 inflict the status whose bit is 1 shifted
									// left by the id; for example, id 2 checks bit 4. A target
									// that already has that status gets a normal attack instead.
									if (skill_data_tbl[app.skillIdxSta][8] >= 0 && skill_data_tbl[app.skillIdxSta][8] <= 3 &&
										(app.btl_chr_stat[app.Attack_Target] & (1 << skill_data_tbl[app.skillIdxSta][8])) != 0)
									{
										app.btl_effect = KEY_DIR_8;
										skip_reason = 1;
									}
								}

								if (app.btl_effect != KEY_DIR_8)
								{
									if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_31)
									{
										wk2 = app.Attack_Target;
										for (wk = 0; wk < app.btl_ply_max; wk++)
										{
											if ((app.btl_chr_stat[wk2] & KEY_DIR_3) != 0)
											{
												app.Attack_Target = (short)wk2;
												break;
											}
											wk2++;

											if (wk2 == app.Attack_Target) break;
											if (wk2 == app.btl_ply_max) wk2 = 0;
										}
									}

									// A chosen skill is queued: bit 4 is set, the skill target
									// area is stored, targets are computed now and btl_effect
									// becomes KEY_DIR_12. Skills whose field 4 is not 10 show a
									// charge particle named from the actor slot plus 10; it is
									// stored so phase 2 can destroy it when the skill runs.
									app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)app.btl_chr_area[app.Attack_Target];
									app.btl_effect = KEY_DIR_12;
									app.btl_moji_flg |= 2048;
									app.btlaniTime = KEY_DIR_0;
									app.moji_time = 11;
									app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
									app.have_item_list_max = 0;

									btl_target_reset(app);
									skl_target_set(app, app.Attack_Target, skill_data_tbl[app.skillIdxSta][3], app.area_check);

									if (!app.bcombo_ply_flg && skill_data_tbl[app.skillIdxSta][4] - 10 != 0)
									{
										pos = new int[3];

										if (japan)
										{
											btl_msg_log_set(app, string.Empty, "発動準備開始‥", KEY_DIR_8);
										}
										else
										{
											btl_msg_log_set(app, string.Empty, "Preparing to use special attack...", KEY_DIR_8);
										}

										msg = string.Format("efe_wait{0}", app.btl_act_que_tbl[0] + 10);
										efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);

										if (app.btl_chr_size[app.btl_act_que_tbl[0]] == 2 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 16777216) == 0)
										{
											efe_particle_set(1, pos[0] / 100.0f, 0.4f, pos[2] / 100.0f, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), msg);
										}
										else
										{
											efe_particle_set(1, pos[0] / 100.0f, 0.4f, pos[2] / 100.0f, 0.0f, 1.0f, 1.0f, 0.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), msg);
										}
										app.btl_efe_obj_id_emy[app.btl_act_que_tbl[0] - app.btl_ply_max] = GameObject.Find(msg);
									}
								}
							}
							else
							{
								app.btl_effect = KEY_DIR_8;
							}
						}
						else
						{
							app.btl_effect = KEY_DIR_8;
						}
					}
					else if (app.btl_effect == KEY_DIR_9)
					{/* 逃走*/
						// Flee: logs the message, turns the model around if it faces forward, and
						// moves it 8 units along x. The phase stays at 4.
						app.btlaniTime = KEY_DIR_8;
						app.Attack_Target = 0;
						app.btlemyTime = 0;

						if (japan)
						{
							msg = string.Format("{0}は", emy_name_get(app, app.btl_act_que_tbl[0]));
							btl_msg_log_set(app, msg, "逃げ出した", KEY_DIR_18);
						}
						else
						{
							msg = string.Format("{0} ", emy_name_get(app, app.btl_act_que_tbl[0]));
							btl_msg_log_set(app, msg, "fled!", KEY_DIR_18);
						}

						if (app.btl_chr_vector[app.btl_act_que_tbl[0]] == 0)
						{
							app.btl_chr_vector[app.btl_act_que_tbl[0]] = 1;
							M_postRotate2(8 + app.btl_act_que_tbl[0] - app.btl_ply_max, 0.0f, 180.0f, 0.0f);
							M_postScale(8 + app.btl_act_que_tbl[0] - app.btl_ply_max, app.btl_chr_scale[app.btl_act_que_tbl[0], 0], app.btl_chr_scale[app.btl_act_que_tbl[0], 1], app.btl_chr_scale[app.btl_act_que_tbl[0], 2] * (app.btl_chr_vector[app.btl_act_que_tbl[0]] * -2 + 1));
						}

						pv = GSYS.cobj_data_obj[8 + app.btl_act_que_tbl[0] - app.btl_ply_max].transform.position;
						pv.x += 8.0f;
						btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], pv, 20.0f, 10, 0);
						break;
					}

					// Normal attack. A skill abandoned for lack of targets retargets the party,
					// and confusion may redirect the attack. Most monsters hop back 0.3 and return
					// through three chained move requests. Image numbers from KEY_DIR_11 up to
					// KEY_DIR_24 play effect 309 instead, except for monster numbers 3 and 4.
					if (app.btl_effect == KEY_DIR_8)
					{/* 通常攻撃*/
						app.skillIdxSta = 0;
						app.btl_pha = 4;
						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;

						if (app.Attack_Target >= app.btl_ply_max && skip_reason != 0)
						{
							app.Attack_Target = target_reset(app, 0, 1);
						}

						if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0)
						{
							app.Attack_Target = (short)konran_skl_tag_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);
						}

						app.btl_com_dat = 1;

						if (app.btl_chr_img_no[app.btl_act_que_tbl[0]] < KEY_DIR_11 || app.btl_chr_img_no[app.btl_act_que_tbl[0]] >= KEY_DIR_24)
						{
							home = new Vector3(app.btl_chr_def_trans[app.btl_act_que_tbl[0]].x, app.btl_chr_def_trans[app.btl_act_que_tbl[0]].y, app.btl_chr_def_trans[app.btl_act_que_tbl[0]].z);
							back = home;
							back.x -= 0.3f;
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], back, 20.0f, 2, 0);
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], back, 20.0f, 3, 2);
							btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], home, 20.0f, 5, 3);
						}
						else if (app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] != 3 && app.btl_emy_no[app.btl_act_que_tbl[0] - app.btl_ply_max] != 4)
						{
							pos = new int[3];
							efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
							btl_effect_set(app, app.btl_act_que_tbl[0], app.btl_act_que_tbl[0], 309, 5, 0);
						}

						// The hit result is stored per target in nor_atk_hit_flg. The strike
						// effect plays only on a hit, and only with effects on.
						app.Attack_Target = btl_target_set(app, app.Attack_Target);
						atk_hit_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);
						app.nor_atk_hit_flg[app.Attack_Target] = app.attack_hit_flg;

						if (app.attack_hit_flg && !app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1)
						{
							btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], app.Attack_Target + 1);
						}

						if (app.scr_hensu[317] == 150 || app.scr_hensu[317] == 160)
						{
							btl_obj_animation_req(8 + (app.btl_act_que_tbl[0] - app.btl_ply_max), emy_anime_name_tbl[1], 0.0f, 0);
						}
						break;
					}
				}
			}
			break;

		// Party target selection. auto_chg is true here only if auto was switched on earlier in
		// this call, and copying it makes the next call cancel the selection.
		case 6:/* 味方選択*/
			app.cptDrw |= 16384;
			app.btl_auto_chg_flg = auto_chg;

			if (!app.bcombo_ply_flg) { app.sftKeyChg2 = 0; }

			// While a refusal message is shown (moji bit 8192), any key only dismisses it.
			if ((app.btl_moji_flg & 8192) == 0)
			{
				// Cancel closes the combo skill list if it is open. Otherwise it pops the
				// return-phase stack, clearing the queued skill and the first target entry. At the
				// bottom of the stack the command menu is reinitialised. In combo play the last
				// chosen combo skill is dropped.
				if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
				{/* キャンセル*/
					snd_req_sub(app, KEY_DIR_10, 1);

					if (app.stan_skill_list_draw_flg)
					{
						app.stan_skill_list_draw_flg = false;
						app.sftKeyChg2 = KEY_DIR_30;
					}
					else
					{
						app.ret_btl_pha_idx--;
						app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];

						app.sftKeyChg2 = 6;

						if (app.ret_btl_pha_idx == 0)
						{
							app.sftKeyChg = 0;
							sel_ctrl_init(app, 1, app.selBtl, 6);
						}

						app.moji_time = 0;

						app.skillIdxSta = 0;

						app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -268435461;

						app.btl_tag_set_tbl[0] = -1;

						app.semi_auto_flg = false;

						btl_chr_icade_reset(app);

						if (app.bcombo_ply_flg)
						{
							app.sftKeyChg = 3;
							app.sftKeyChg2 = KEY_DIR_31;

							if (app.stan_skill_list_idx != 0)
							{
								app.stan_skill_list_idx--;
							}
						}

						app.not_flip_cnt = 2;
					}
				}
				else if (app.bcombo_ply_flg && (app.joyTrg & 512L) != 0L)
				{
					if (!app.stan_skill_list_draw_flg)
					{
						app.stan_skill_list_draw_flg = true;
						app.sftKeyChg2 = 0;

						snd_req_sub(app, KEY_DIR_10, 1);
					}
				}
				else if (!app.stan_skill_list_draw_flg)
				{
					// Direct area keys are read only when no cursor key in 1225 is held.
					// Self-range skills lock onto the caster; otherwise the key is mapped to an
					// area by get_sc_key_idx. Pressing the key for the area already selected sets
					// key_dir to 2, which confirms below.
					if ((app.joyCnt & 1225L) == 0L)
					{
						if ((app.joyTrg & 2093056L) != 0L)
						{
							key_dir = 1;
							if ((skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][11] == -2) && !app.bcombo_ply_flg)
							{
								app.selUse = app.btl_act_que_tbl[0];
								app.area_check = (sbyte)app.btl_chr_area[app.selUse];
								cnt = 1;
							}
							else
							{
								keep_sel = app.selUse;
								keep_area = app.area_check;
								app.area_check = (sbyte)get_sc_key_idx(app.joyTrg & 2093056L);

								if (keep_area != app.area_check)
								{
									app.selUse = area_chr_idx_get(app, app.area_check);
								}

								if (app.selUse != -1)
								{
									if (keep_area == app.area_check)
									{
										app.selUse = keep_sel;
										key_dir = 2;
									}
									else
									{
										cnt = 0;
										if (app.bcombo_ply_flg)
										{
											cnt = 1;
										}
										else if (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 ||
											app.btl_com_dat == 2 && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 || skill_data_tbl[app.skillIdxSta][8] == 94))
										{
											// A new area is accepted only if its occupant suits
											// the command: downed and not excluded for revives,
											// living and not excluded otherwise. Skills of range 3
											// or 5 also need the occupant at btl_chr_pos 0. If the
											// area is refused, the previous character is restored.
											if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 17301504) == 0)
											{
												cnt = 1;
											}
										}
										else if ((app.btl_chr_flg[app.selUse] & 17301504) == 0)
										{
											if (app.btl_chr_hp[app.selUse] > 0 || app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
											{
												if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
												{
													if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 ||
														(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse, app.btl_chr_area[app.selUse]) != 0 ||
														app.btl_chr_pos[app.selUse] == 0))
													{
														cnt = 1;
													}
												}
												else
												{
													cnt = 1;
												}
											}
										}

										if (cnt == 0)
										{
											app.selUse = keep_sel;
										}
										else if (keep_sel != app.selUse) { snd_req_sub(app, KEY_DIR_9, 1); }
									}
								}
								else if (skill_data_tbl[app.skillIdxSta][3] == 0 || skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 1)
								{
									if (!app.bcombo_ply_flg)
									{
										app.selUse = keep_sel;
										app.area_check = (sbyte)keep_area;
									}
								}
							}
						}
						else if ((app.joyTrg & 1071644672L) != 0L)
						{
							// Enemy-side area keys switch to enemy selection (phase 7) when
							// tag_emy_chr_chg_chk allows it, applying the same rules to the enemy
							// found there. An invalid choice falls back to the default enemy
							// target.
							if (tag_emy_chr_chg_chk(app) != 0 || app.bcombo_ply_flg)
							{
								app.btl_pha = 7;
								app.tag_set_flg = false;
								app.selUse = 0;
								fast_tag_set(app, 1);

								keep_sel = app.area_check;
								key_dir = 1;
								cnt = 0;
								app.area_check = (sbyte)get_sc_key_idx(app.joyTrg & 1071644672L);

								if (keep_sel != app.area_check)
								{
									app.selUse = area_emy_idx_get(app, app.area_check) - app.btl_ply_max;
								}

								if (app.selUse == -1)
								{
									app.selUse = 0;
									app.area_check = 0;
									fast_tag_set(app, 1);
								}
								else
								{
									cnt = 0;
									if (app.bcombo_ply_flg)
									{
										cnt = 1;
									}
									else if ((app.btl_com_dat == 2 || app.btl_com_dat == 9) && skill_data_tbl[app.skillIdxSta][3] != 1)
									{
										if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 ||
											(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0 ||
											app.btl_chr_pos[app.selUse + app.btl_ply_max] == 0))
										{
											cnt = 1;
										}
									}
									else if (app.btl_com_dat == 3)
									{
										if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] != 3 && item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] != 5 ||
											(item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] == 4 && CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0 ||
											app.btl_chr_pos[app.selUse + app.btl_ply_max] == 0))
										{
											cnt = 1;
										}
									}
									else if (CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0)
									{
										cnt = 1;
									}

									if (cnt == 0)
									{
										app.selUse = 0;
										app.area_check = 0;
										fast_tag_set(app, 1);
									}
									else if (app.btl_com_dat == 3)
									{
										fast_tag_set_sub(app, 1, 1, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
									}
									else
									{
										fast_tag_set_sub(app, 1, 1, skill_data_tbl[app.skillIdxSta][3]);
									}
								}
								app.joy_wait = 3L;
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
					}

					// Confirmation: Select, a repeated area key, or the semi-auto key with a valid
					// target. A self-only skill outside combo play confirms immediately.
					if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || key_dir == 2 || app.semi_auto_flg && (app.joyTrg & _KEY_DIR_6) != 0L) &&
						(app.tag_set_flg && app.selUse != -1 && app.top_tag_idx != -1 || app.bcombo_ply_flg) ||
						(skill_data_tbl[app.skillIdxSta][11] == -2 || skill_data_tbl[app.skillIdxSta][3] == 2) && !app.bcombo_ply_flg)
					{
						app.btl_auto_chg_flg = auto_chg = false;
						app.semi_auto_flg = false;
						app.joy_wait = 3L;

						if (skill_data_tbl[app.skillIdxSta][11] != -2 && skill_data_tbl[app.skillIdxSta][3] != 2 || app.bcombo_ply_flg)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}

						// btl_menu_sel_chr, when nonzero, is a bitmask of selectable slots; with
						// 0b0101 only slots 0 and 2 can be chosen. Refusals show a message and set
						// moji bit 8192, so the next key dismisses it.
						if (app.btl_menu_sel_chr != 0 && (app.btl_menu_sel_chr & (1 << app.selUse)) == 0)
						{
							app.moji_time = app.btlaniTime = KEY_DIR_13;
							app.btl_moji_flg |= 8192;

							btl_msg_log_clear(app);

							app.joyTrg = 0L;

							if (japan)
							{
								btl_msg_log_set(app, string.Empty, "今は選択出来ません", KEY_DIR_8);
							}
							else
							{
								btl_msg_log_set(app, string.Empty, "Cannot select now!", KEY_DIR_8);
							}
						}
						else if (app.selUse == app.btl_act_que_tbl[0] &&
							(skill_data_tbl[app.skillIdxSta][8] == 86 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_29 ||
							skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_26 || skill_data_tbl[app.skillIdxSta][8] == 166 ||
							skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_SC_UP && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == -1))
						{
							// Effect ids 86, KEY_DIR_29, KEY_DIR_26 and 166, and the -1 variant of
							// KEY_DIR_SC_UP, cannot be aimed at the caster.
							app.moji_time = app.btlaniTime = KEY_DIR_13;

							app.btl_moji_flg |= 8192;

							btl_msg_log_clear(app);

							app.joyTrg = 0L;

							if (japan)
							{
								btl_msg_log_set(app, string.Empty, "自分に使用することは出来ない", KEY_DIR_8);
							}
							else
							{
								btl_msg_log_set(app, string.Empty, "Cannot use only on self!", KEY_DIR_8);
							}
						}
						else if (app.selBtl == 0)
						{
							// Entry 0 aimed at an ally is a deliberate attack on a party member.
							semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, 0);
							btl_attack_dat_set(app);

							app.Attack_Target = (short)app.selUse;
							app.skl_fast_area = app.area_check;

							app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.Attack_Target);

							app.nakama_kougeki_flg = true;
							btl_chr_icade_reset(app);
						}
						else
						{
							wk = 0;
							// The same sole-survivor rule as in phase 2 is checked here, so the
							// refusal appears before the command is committed.
							if (app.skillIdxSta < 149)
							{
								if (skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_4 || skill_data_tbl[app.skillIdxSta][3] == 10 ||
									skill_data_tbl[app.skillIdxSta][3] == 7 || skill_data_tbl[app.skillIdxSta][3] == 14 ||
									skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_0 || skill_data_tbl[app.skillIdxSta][3] == 5 ||
									skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_3)
								{
									if (skill_data_tbl[app.skillIdxSta][2] != 7 && living_chr_get(app, 0) <= 1)
									{
										app.moji_time = app.btlaniTime = KEY_DIR_13;

										app.btl_moji_flg |= 8192;

										btl_msg_log_clear(app);

										app.joyTrg = 0L;

										if (japan)
										{
											btl_msg_log_set(app, string.Empty, "自分のみを対象に出来ません", KEY_DIR_13);
										}
										else
										{
											btl_msg_log_set(app, string.Empty, "Cannot target only self!", KEY_DIR_13);
										}
										wk = 1;
									}
								}
							}

							if (wk == 0)
							{
								app.btl_damage_point = 0;

								app.sftKeyChg = 0;

								// Items are committed through btl_item_use_dat_set, after any
								// confusion redirect, with mode 0 for type KEY_DIR_15 and mode 1
								// otherwise.
								if (app.selBtl == 4)
								{
									app.Attack_Target = (short)app.selUse;
									app.skl_fast_area = app.area_check;

									if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0)
									{
										app.Attack_Target = (short)konran_skl_tag_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);

										btl_target_reset(app);

										btl_target_set(app, app.Attack_Target);
									}

									if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_15)
									{
										btl_item_use_dat_set(app, app.itemIdx, 0, app.Attack_Target);
									}
									else btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);

									semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, app.have_item_list[app.itemIdx]);

									snd_req_sub(app, KEY_DIR_10, 1);

									btl_chr_icade_reset(app);
								}
								else if (app.selBtl == 1 || app.selBtl == 7 || app.selBtl == 2)
								{
									// Skills store the target area, move to phase 5 and save the
									// choice for semi-auto. Effect id 146 sets flg2
									// SYS_KEY_BUTTON_OFF. Skills whose field 4 is not 10 create a
									// charge particle named from the member id and keep it in
									// btl_efe_obj_id for phase 2 to destroy. In combo play the
									// number chosen becomes bcombo_num_max.
									app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = app.area_check;
									app.btl_pha = 5;

									app.sftKeyChg2 = 0;
									semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, app.skillIdxSta);

									if (skill_data_tbl[app.skillIdxSta][8] == 146)
									{
										app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= SYS_KEY_BUTTON_OFF;
									}

									wk = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

									if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0 && !app.bcombo_ply_flg)
									{
										pos = new int[3];
										msg = string.Format("efe_wait{0}", wk);
										efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
										efe_particle_set(1, pos[0] / 100.0f, 0.0f, pos[2] / 100.0f, 0.0f, 1.0f, 1.0f, 0.0f,
														 new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), msg);
										app.btl_efe_obj_id[wk] = GameObject.Find(msg);
									}
									else app.non_pos_reset_flg = true;

									if (app.bcombo_ply_flg)
									{
										app.bcombo_num_max = app.stan_skill_list_idx;
									}
								}

								app.nakama_kougeki_flg = true;

								btl_chr_icade_reset(app);
								if (app.selBtl == 4)
								{
									app.not_flip_cnt = 3;
								}
								else if (app.non_pos_reset_flg)
								{
									app.not_flip_cnt = 4;
								}
							}
						}

						app.btl_keep_sp = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
					}
					else if ((app.joyCnt & DEF_KEY_MOVE) != 0L && key_dir == 0)
					{
						// Cursor keys move the target, and self-range skills keep the caster. wk
						// is the step: -1 for keys in 129, otherwise +1.
						wk = 1;
						if ((skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][11] == -2) && !app.bcombo_ply_flg)
						{
							app.selUse = app.btl_act_que_tbl[0];
						}
						else
						{
							keep_area = app.area_check;
							moved = false;
							keep_sel = app.selUse;

							if ((app.joyCnt & 129L) != 0L)
								wk = -1;

							// Area ranges move over a 3 by 3 grid, with area / 3 as the row and
							// area % 3 as the column. Keys in 9 wrap the column within the row, so
							// area 5 stepping +1 becomes 3. Other keys wrap rows by 3, modulo 9.
							// Key 128 on row 0 or 64 on row 2 crosses to the enemy side at area
							// plus 9, moving column 2 to 1 (area 2 becomes 10), and switches to
							// phase 7.
							if (skill_data_tbl[app.skillIdxSta][3] != 0 && skill_data_tbl[app.skillIdxSta][3] != 4 && skill_data_tbl[app.skillIdxSta][3] != 1 || app.bcombo_ply_flg)
							{
								if ((app.joyCnt & 9L) != 0L)
								{
									wk2 = app.area_check / 3;
									app.area_check = (sbyte)(app.area_check % 3 + wk);

									if (app.area_check >= 3)
									{
										app.area_check = 0;
									}
									else if (app.area_check < 0)
									{
										app.area_check = 2;
									}

									app.area_check += (sbyte)(wk2 * 3);
								}
								else
								{
									if ((app.joyCnt & 128L) != 0L)
									{
										if (app.area_check / 3 == 0)
										{
											app.area_check = (sbyte)(app.area_check + 9);
											if (app.area_check % 3 == 2) app.area_check--;
											moved = true;
										}
									}
									else if ((app.joyCnt & 64L) != 0L && app.area_check / 3 == 2)
									{
										app.area_check = (sbyte)(app.area_check + 9);
										if (app.area_check % 3 == 2) app.area_check--;
										moved = true;
									}

									if (!moved)
									{
										app.area_check += (sbyte)(wk * 3);
										if (app.area_check >= 9)
										{
											app.area_check -= 9;
										}
										else if (app.area_check < 0)
										{
											app.area_check += 9;
										}
									}
									else
									{
										app.btl_pha = 7;
									}
								}
							}
							else
							{
								// Single-target skills step selUse through the party slots with
								// wrap-around until a valid one is found. Keys 128 and 64 on the
								// edge character hand over to btl_tag_area_change instead. After
								// more than 100 tries the old choice is restored.
								if (app.selUse < 0)
								{
									app.selUse = 0;
								}

								if ((app.joyCnt & 128L) != 0L)
								{
									fast_idx = get_fast_chr_idx(app, 0, 0);

									if (area_chr_idx_get(app, app.area_check) == fast_idx)
									{
										btl_tag_area_change(app, 2);
										moved = true;
									}
								}
								else if ((app.joyCnt & 64L) != 0L)
								{
									fast_idx = get_fast_chr_idx(app, 0, 1);

									if (area_chr_idx_get(app, app.area_check) == fast_idx)
									{
										btl_tag_area_change(app, 3);
										moved = true;
									}
								}

								if (!moved)
								{
									wk2 = app.selUse;
									cnt = 0;

									while (true)
									{
										app.selUse += wk;
										if (app.selUse < 0)
										{
											app.selUse += app.btl_ply_max;
										}
										else if (app.selUse >= app.btl_ply_max)
										{
											app.selUse = 0;
										}

										// For revives, only a downed, non-excluded member stops
										// the scan. If the scan comes back to its starting slot,
										// one more step is taken and accepted if that member is
										// not excluded.
										if (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 ||
											app.btl_com_dat == 2 && (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10 || skill_data_tbl[app.skillIdxSta][8] == 94))
										{
											if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 17301504) == 0)
											{
												break;
											}

											if (wk2 == app.selUse)
											{
												app.selUse += wk;
												if (app.selUse < 0)
												{
													app.selUse += app.btl_ply_max;
												}
												else if (app.selUse >= app.btl_ply_max)
												{
													app.selUse = 0;
												}

												if ((app.btl_chr_flg[app.selUse] & 17301504) == 0)
												{
													break;
												}
												wk2 = app.selUse;
											}
										}
										else if ((app.btl_chr_flg[app.selUse] & 17301504) == 0)
										{
											if (app.btl_chr_hp[app.selUse] > 0 || app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
											{
												if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
												{
													if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 ||
														(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse, app.btl_chr_area[app.selUse]) != 0 ||
														app.btl_chr_pos[app.selUse] == 0))
													{
														break;
													}
												}
												else
												{
													break;
												}
											}
										}

										if (cnt > 100)
										{
											app.selUse = keep_sel;
											break;
										}
										cnt++;
									}

									app.area_check = (sbyte)app.btl_chr_area[app.selUse];
								}
							}

							if (keep_area != app.area_check || moved)
							{
								snd_req_sub(app, KEY_DIR_9, 1);
							}
						}
					}
				}
				else if ((app.joyTrg & 1073742848L) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.stan_skill_list_draw_flg = false;
					app.sftKeyChg2 = KEY_DIR_30;
				}
			}
			else if (app.joyTrg != 0L)
			{
				app.btlaniTime = 0;
				app.joyTrg = 0L;
				app.moji_time = 1;
				btl_msg_log_clear(app);
				app.not_flip_cnt = 1;
			}
			break;

		// Enemy target selection. It mirrors phase 6, using enemy areas 9 to 17, and selUse is an
		// enemy index (slot minus btl_ply_max).
		case 7:/* 敵選択*/
			app.cptDrw |= 16384;
			app.btl_auto_chg_flg = auto_chg;
			if (!app.bcombo_ply_flg)
			{
				app.sftKeyChg2 = 0;
			}

			wk = 8;

			if (app.fuiuchi_flg) wk = 1;

			// Cancel works as in phase 6, except that the command menu is reinitialised only when
			// the popped phase is 2, and mask -7 clears flag bits 2 and 4.
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{/* キャンセル*/
				snd_req_sub(app, KEY_DIR_10, 1);

				if (app.stan_skill_list_draw_flg)
				{
					app.stan_skill_list_draw_flg = false;
					app.sftKeyChg2 = KEY_DIR_30;
				}
				else
				{
					app.ret_btl_pha_idx--;
					app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];

					app.sftKeyChg2 = 6;

					if (app.ret_btl_pha_idx == 0)
					{
						app.sftKeyChg = 0;
						if (app.btl_pha == 2) { sel_ctrl_init(app, 1, app.selBtl, 6); }
					}
					app.skillIdxSta = 0;

					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -7;

					app.btl_tag_set_tbl[0] = -1;

					app.semi_auto_flg = false;

					btl_chr_icade_reset(app);

					if (app.bcombo_ply_flg)
					{
						app.sftKeyChg = 3;
						app.sftKeyChg2 = KEY_DIR_31;

						if (app.stan_skill_list_idx != 0)
						{
							app.stan_skill_list_idx--;
						}
					}
					app.not_flip_cnt = 2;
				}
			}
			else if (app.bcombo_ply_flg && (app.joyTrg & 512L) != 0L)
			{
				if (!app.stan_skill_list_draw_flg)
				{
					app.stan_skill_list_draw_flg = true;
					app.sftKeyChg2 = 0;

					snd_req_sub(app, KEY_DIR_10, 1);
				}
			}
			else if (!app.stan_skill_list_draw_flg)
			{
				// Party area keys switch to party selection (phase 6), checking the chosen member
				// as phase 6 does. Enemy area keys pick the enemy in that area, and repeating the
				// current area confirms.
				if ((app.joyCnt & 1225L) == 0L)
				{
					if ((app.joyTrg & 2093056L) != 0L)
					{
						key_dir = 1;

						if (tag_emy_chr_chg_chk(app) != 0 || app.bcombo_ply_flg)
						{
							app.btl_pha = 6;
							app.tag_set_flg = false;
							app.area_check = (sbyte)get_sc_key_idx(app.joyTrg & 2093056L);
							app.selUse = area_chr_idx_get(app, app.area_check);
							snd_req_sub(app, KEY_DIR_9, 1);

							if (app.selUse == -1)
							{
								app.selUse = 0;
								app.area_check = 0;
								fast_tag_set(app, 0);
							}
							else
							{
								cnt = 0;
								if (app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_13 ||
									app.btl_com_dat == 2 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_10)
								{
									if (app.btl_chr_hp[app.selUse] <= 0 && (app.btl_chr_flg[app.selUse] & 17301504) == 0)
									{
										cnt = 1;
									}
								}
								else if ((app.btl_chr_flg[app.selUse] & 17301504) == 0)
								{
									if (app.btl_chr_hp[app.selUse] > 0 || app.btl_com_dat == 3 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_14)
									{
										if (app.btl_com_dat == 2 || app.btl_com_dat == 9 || app.btl_com_dat == 3)
										{
											if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 ||
												(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse, app.btl_chr_area[app.selUse]) != 0 ||
												app.btl_chr_pos[app.selUse] == 0))
											{
												cnt = 1;
											}
										}
										else
										{
											cnt = 1;
										}
									}
								}

								if (cnt == 0)
								{
									app.selUse = 0;
									app.area_check = 0;
									fast_tag_set(app, 0);
								}
								else if (app.btl_com_dat == 3)
								{
									fast_tag_set_sub(app, 0, 1, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
								}
								else
								{
									fast_tag_set_sub(app, 0, 1, skill_data_tbl[app.skillIdxSta][3]);
								}
							}
							app.joy_wait = 3L;
						}
					}
					else if ((app.joyTrg & 1071644672L) != 0L)
					{
						key_dir = 1;

						keep_sel = app.selUse;
						keep_area = app.area_check;

						cnt = 0;
						app.area_check = (sbyte)get_sc_key_idx(app.joyTrg & 1071644672L);

						if (keep_sel != app.area_check)
						{
							app.selUse = area_emy_idx_get(app, app.area_check) - app.btl_ply_max;
						}

						if (app.selUse != -1)
						{
							if (keep_area == app.area_check)
							{
								app.selUse = keep_sel;
								key_dir = 2;
							}
							else
							{
								cnt = 0;
								if (app.bcombo_ply_flg)
								{
									cnt = 1;
								}
								else if ((app.btl_com_dat == 2 || app.btl_com_dat == 9) && skill_data_tbl[app.skillIdxSta][3] != 1 || app.btl_com_dat == 3)
								{
									if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 ||
										(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0 ||
										app.btl_chr_pos[app.selUse + app.btl_ply_max] == 0))
									{
										cnt = 1;
									}
								}
								else if (CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0 || app.selBtl == 7)
								{
									cnt = 1;
								}

								if (cnt == 0)
								{
									app.selUse = keep_sel;
									app.area_check = (sbyte)keep_area;
								}
								else if (app.selUse != keep_sel)
								{
									if (app.btl_com_dat != 2 && app.btl_com_dat != 9 ||
										(app.bcombo_ply_flg || skill_data_tbl[app.skillIdxSta][3] < KEY_DIR_3))
									{
										snd_req_sub(app, KEY_DIR_9, 1);
									}
								}
							}
						}
						else if (!app.bcombo_ply_flg)
						{
							if (skill_data_tbl[app.skillIdxSta][3] == 0 || skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 1)
							{
								app.selUse = keep_sel;
								app.area_check = (sbyte)keep_area;
							}
						}
						app.joy_wait = 3L;
					}
				}

				// Confirmation needs a valid target, or combo play. The selectable mask can refuse
				// it, and so can the shrink effect for effect id KEY_DIR_27.
				if (((app.joyTrg & _KEY_DIR_SELECT) != 0L || key_dir == 2 || app.semi_auto_flg && (app.joyTrg & _KEY_DIR_6) != 0L) &&
					(app.tag_set_flg && app.selUse != -1 && app.top_tag_idx != -1 || app.bcombo_ply_flg))
				{
					app.joy_wait = 3L;

					if (!app.bcombo_ply_flg)
					{
						// The mask is indexed by full slot number, so enemy bits start at
						// btl_ply_max.
						if (app.btl_menu_sel_chr != 0 && (app.btl_menu_sel_chr & (1 << (app.selUse + app.btl_ply_max))) == 0)
						{
							app.moji_time = app.btlaniTime = KEY_DIR_13;
							app.btl_moji_flg |= 8192;

							btl_msg_log_clear(app);

							app.joyTrg = 0L;

							if (japan)
							{
								btl_msg_log_set(app, string.Empty, "今は選択出来ません", KEY_DIR_8);
							}
							else
							{
								btl_msg_log_set(app, string.Empty, "Cannot select now!", KEY_DIR_8);
							}
							break;
						}

						if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_27 && (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 33554432) != 0)
						{
							app.moji_time = app.btlaniTime = KEY_DIR_13;
							app.btl_moji_flg |= 8192;

							btl_msg_log_clear(app);

							app.joyTrg = 0L;

							if (japan)
							{
								btl_msg_log_set(app, "体が小さくて上手く飛べない･･･", string.Empty, KEY_DIR_8);
							}
							else
							{
								btl_msg_log_set(app, "Too small to fly...", string.Empty, KEY_DIR_8);
							}
							break;
						}
					}

					app.btl_auto_chg_flg = auto_chg = false;
					app.semi_auto_flg = false;
					snd_req_sub(app, KEY_DIR_10, 1);

					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
					app.btl_pha = 5;

					// Entry 0 commits a normal attack on the enemy, entries 1, 2 and 7 queue the
					// skill with its area, and entry 4 commits an item. All of them move to phase
					// 5.
					if (app.selBtl == 0)
					{
						semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, 0);
						btl_attack_dat_set(app);

						app.skl_fast_area = app.area_check;

						app.Attack_Target = (short)nor_atk_tag_set(app, app.btl_act_que_tbl[0], app.selUse + app.btl_ply_max);

						btl_chr_icade_reset(app);
					}
					else if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 7)
					{
						app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = app.area_check;
						semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, app.skillIdxSta);

						// Effect id 146 marks the caster with flg2 SYS_KEY_BUTTON_OFF and plays
						// effect 170 straight away.
						if (skill_data_tbl[app.skillIdxSta][8] == 146)
						{
							pos = new int[3];
							app.btl_chr_flg2[app.btl_act_que_tbl[0]] |= SYS_KEY_BUTTON_OFF;
							efe_pos_set(app, app.btl_act_que_tbl[0], 0, pos);
							app.battle_efe_idx = (short)effect_request(170, pos[0], pos[1], pos[2], app.btl_act_que_tbl[0] + 1, 10, 1.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
						}

						wk = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

						if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 17301504) == 0)
						{
							if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0 && !app.bcombo_ply_flg)
							{
								pos = new int[3];
								msg = string.Format("efe_wait{0}", wk);
								efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
								efe_particle_set(1, pos[0] / 100.0f, 0.0f, pos[2] / 100.0f, 0.0f, 1.0f, 1.0f, 0.0f,
												 new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f), msg);
								app.btl_efe_obj_id[wk] = GameObject.Find(msg);
							}
							else
							{
								app.non_pos_reset_flg = true;
								app.not_flip_cnt = 4;
							}

							if (app.bcombo_ply_flg)
							{
								app.bcombo_num_max = app.stan_skill_list_idx;
							}
						}

						btl_chr_icade_reset(app);

						// Skills without a charge particle restore the caster's colour and full
						// alpha immediately.
						if (app.non_pos_reset_flg)
						{
							g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0], 0], app.btl_chr_col[app.btl_act_que_tbl[0], 1], app.btl_chr_col[app.btl_act_que_tbl[0], 2], 1.0f, 0);
							app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 100;
						}
					}
					else if (app.selBtl == 4)
					{
						app.Attack_Target = (short)(app.selUse + app.btl_ply_max);
						app.skl_fast_area = app.area_check;

						if ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 8192) != 0)
						{
							app.Attack_Target = (short)konran_skl_tag_chk(app, app.btl_act_que_tbl[0], app.Attack_Target, 0);
							btl_target_reset(app);
							btl_target_set(app, app.Attack_Target);
						}

						if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == KEY_DIR_15)
						{
							btl_item_use_dat_set(app, app.itemIdx, 0, app.Attack_Target);
						}
						else btl_item_use_dat_set(app, app.itemIdx, 1, app.Attack_Target);

						semi_auto_dat_set(app, app.btl_act_que_tbl[0], app.selBtl, app.have_item_list[app.itemIdx]);

						snd_req_sub(app, KEY_DIR_10, 1);

						btl_chr_icade_reset(app);
					}

					app.btl_keep_sp = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
				}
				else if (key_dir == 0 && (app.joyCnt & DEF_KEY_MOVE) != 0L)
				{
					// Enemy cursor movement works on enemy-local areas: 9 is subtracted first and
					// added back at the end. wk is -1 for keys in 65.
					moved = false;
					keep_area = app.area_check;
					wk = 1;

					if ((app.joyCnt & 65L) != 0L)
						wk = -1;

					// In the grid, key 64 on the first enemy row or 128 on the last crosses to the
					// party side at the same area minus 9 and switches to phase 6.
					if (skill_data_tbl[app.skillIdxSta][3] != 0 && skill_data_tbl[app.skillIdxSta][3] != 4 && skill_data_tbl[app.skillIdxSta][3] != 1 || app.bcombo_ply_flg)
					{
						if ((app.joyCnt & 64L) != 0L)
						{
							if ((app.area_check - 9) / 3 == 0)
							{
								app.area_check = (sbyte)(app.area_check - 9);
								moved = true;
							}
						}
						else if ((app.joyCnt & 128L) != 0L && (app.area_check - 9) / 3 == 2)
						{
							app.area_check = (sbyte)(app.area_check - 9);
							moved = true;
						}

						if (!moved)
						{
							app.area_check -= 9;
							if ((app.joyCnt & 9L) != 0L)
							{
								wk2 = app.area_check / 3;
								app.area_check = (sbyte)(app.area_check % 3 + wk);

								if (app.area_check >= 3)
								{
									app.area_check = 0;
								}
								else if (app.area_check < 0)
								{
									app.area_check = 2;
								}

								app.area_check += (sbyte)(wk2 * 3);

								// After a column step, key 8 moves column 2 to column 0 and other
								// keys move it to column 1, so the cursor never stays in column 2.
								if ((app.joyCnt & 8L) != 0L)
								{
									app.area_check = (sbyte)(app.area_check - (app.area_check % 3 & 2));
								}
								else
								{
									app.area_check -= (sbyte)((app.area_check % 3 & 2) >> 1);
								}
							}
							else
							{
								app.area_check += (sbyte)(wk * 3);
								if (app.area_check >= 9)
								{
									app.area_check -= 9;
								}
								else if (app.area_check < 0)
								{
									app.area_check += 9;
								}
							}
							app.area_check += 9;
						}
						else
						{
							app.btl_pha = 6;
						}
					}
					else
					{
						if ((app.joyCnt & 64L) != 0L)
						{
							fast_idx = get_fast_chr_idx(app, 1, 0);

							if (area_chr_idx_get(app, app.area_check) == fast_idx)
							{
								btl_tag_area_change(app, 0);
								moved = true;
							}
						}
						else if ((app.joyCnt & 128L) != 0L)
						{
							fast_idx = get_fast_chr_idx(app, 1, 1);

							if (area_chr_idx_get(app, app.area_check) == fast_idx)
							{
								btl_tag_area_change(app, 1);
								moved = true;
							}
						}

						if (!moved)
						{
							// Single-target enemy choice steps the area until an enemy occupies
							// area plus 9 and passes the range and CheckBattleAttack rules.
							// Counters stop both loops after about 100 steps.
							app.area_check -= 9;
							val = app.selUse;

							cnt = idx = 0;

							while (true)
							{
								app.selUse = 0;
								app.area_check += (sbyte)wk;
								if (app.area_check < 0) app.area_check = 8;
								else if (app.area_check >= 9)
								{
									app.area_check = 0;
								}

								while (app.area_check + 9 != app.btl_chr_area[app.selUse + app.btl_ply_max])
								{
									app.selUse++;
									if (app.selUse >= app.btl_emy_max)
									{
										app.selUse = 0;
										app.area_check += (sbyte)wk;
										if (app.area_check < 0)
										{
											app.area_check = 8;
										}
										else if (app.area_check >= 9)
										{
											app.area_check = 0;
										}
									}

									if (cnt >= 100)
									{
										app.selUse = val;
										break;
									}
									cnt++;
								}

								if (app.btl_chr_hp[app.selUse + app.btl_ply_max] > 0)
								{
									if ((app.btl_com_dat == 2 || app.btl_com_dat == 9) && skill_data_tbl[app.skillIdxSta][3] != 1 || app.btl_com_dat == 3)
									{
										if (skill_data_tbl[app.skillIdxSta][3] != 3 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 4 ||
											(skill_data_tbl[app.skillIdxSta][3] == 4 && CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0 ||
											app.btl_chr_pos[app.selUse + app.btl_ply_max] == 0))
										{
											break;
										}
									}
									else if (CheckBattleAttack(app, app.selUse + app.btl_ply_max, app.btl_chr_area[app.selUse + app.btl_ply_max]) != 0) break;
								}

								if (idx > 100)
								{
									break;
								}
								idx++;
							}

							app.area_check += 9;
						}
					}

					// Skills of command type 2 or 9 with range KEY_DIR_3 or more move the cursor
					// silently unless it crossed sides.
					if (keep_area != app.area_check)
					{
						if (app.btl_com_dat != 2 && app.btl_com_dat != 9 || (skill_data_tbl[app.skillIdxSta][3] < KEY_DIR_3 || moved))
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
					}
				}
			}
			else if ((app.joyTrg & 1073742848L) != 0L)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				app.stan_skill_list_draw_flg = false;
				app.sftKeyChg2 = KEY_DIR_30;
			}
			break;

		// Item menu (8) and skill menu (9). menu_act_time blocks input: negative values count up
		// to zero, positive values count down, and reaching zero from above injects a cancel, with
		// val muting its sound.
		case 8:
		case 9:
			app.cptDrw |= 4;
			app.btl_auto_chg_flg = auto_chg;
			if (!app.bcombo_ply_flg) { app.sftKeyChg2 = 0; }
			val = 0;

			if (app.menu_act_time != 0)
			{/* メニュー無効時間*/
				app.sftKeyChg = 0;
				if (app.menu_act_time < 0)
				{
					app.menu_act_time++;
				}
				else if (app.menu_act_time > 0)
				{
					app.menu_act_time--;

					if (app.menu_act_time == 0)
					{
						app.joyTrg |= _KEY_DIR_SOFT1;
						val = 1;
					}
				}
			}

			if (app.menu_act_time != 0) break;

			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
			{/* メニューキャンセル*/
				if (val == 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
				}

				// In combo play, cancel drops the last chosen skill. If none has been chosen, all
				// combo slots are filled with the last listed skill of type 4 or below, and the
				// menu cursor moves to it.
				if (app.bcombo_ply_flg)
				{
					if (app.stan_skill_list_idx != 0)
					{
						app.stan_skill_list_idx--;

						if (app.stan_skill_list_idx == 0)
						{
							app.sftKeyChg = KEY_DIR_29;
						}
					}
					else if (app.stan_skill_list_idx == 0)
					{
						for (wk = app.have_item_list_max - 1; wk >= 0; wk--)
						{
							if (skill_data_tbl[app.have_item_list[wk]][2] <= 4)
							{
								for (wk2 = app.stan_skill_list_idx; wk2 < app.bcombo_num_max; wk2++)
								{
									app.stan_skill_list[wk2] = app.have_item_list[wk];
								}

								app.stan_skill_list_idx = app.bcombo_num_max;
								app.itemIdx = wk;
								app.itemIdxSta = item_idx_start_get(app, 2);
								drag_button_idx_chk(0, app.itemIdxSta);
								app.sftKeyChg = 3;
								break;
							}
						}
					}
				}
				else if (app.selSys != 0 && app.selBtl == 2) app.selSys = 0;
				else
				{
					// Otherwise cancel pops back to the command menu, dropping the queued skill
					// and clearing bit 4 of cptDrw.
					app.ret_btl_pha_idx--;
					app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];

					app.sftKeyChg = 0;
					app.sftKeyChg2 = 6;

					app.c_menu_return[0] = 0;

					sel_ctrl_init(app, 1, app.selBtlBk, 6);
					app.skillIdxSta = 0;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -268435461;

					app.item_show_mode = 0;
					app.cptDrw &= -5;
					app.ply_stat_draw_flg = 1;
				}
			}
			else if (app.bcombo_ply_flg && (app.joyTrg & 512L) != 0L)
			{
				// Key 512 in combo play, with at least one skill chosen, moves on to targeting
				// using the skill under the menu cursor: phase 6 for skill types 6 and 7, phase 7
				// otherwise.
				if (app.stan_skill_list_idx > 0)
				{
					snd_req_sub(app, KEY_DIR_10, 1);

					app.sftKeyChg = 3;
					app.sftKeyChg2 = KEY_DIR_30;

					app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;

					app.selUse = 0;
					app.btl_com_dat = 2;
					app.skillIdxSta = app.have_item_list[app.itemIdx];
					app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
					app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;

					app.not_flip_cnt = 1;
					app.tag_set_flg = false;

					if (skill_data_tbl[app.skillIdxSta][2] == 6 || skill_data_tbl[app.skillIdxSta][2] == 7)
					{
						app.btl_pha = 6;
						fast_tag_set(app, 0);
					}
					else
					{
						app.btl_pha = 7;
						fast_tag_set(app, 1);
					}
				}
			}
			else if (app.btl_pha == 8) menu_item_ctrl(app);
			else menu_skill_ctrl(app);
			break;

		case 12:
			btl_escape_set(app);
			break;

		case 49:
			break;

		case 4:
			app.cptDrw |= 16384;
			break;

		// End of action. It waits for the last effect, released once efe_chk_cnt passes 200 and
		// with the effect slot also cleared past 300. It then waits for damage numbers, movement
		// and text, released when mov_chk_cnt passes 200. Combo hits with effects on skip that
		// second wait.
		case 32:
			wk2 = 0;
			if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1 || app.efe_chk_cnt > 200)
			{
				if (app.efe_chk_cnt > 300)
				{
					shared_data.efe_buff_data_efe_no[app.battle_efe_idx] = -1;
					app.battle_efe_idx = -1;
				}

				if (!app.draw_dam_num_chk && !app.chr_move_flg && app.ran_move_tag_tbl_idx == -1 && app.moji_time == 0 ||
					(app.mov_chk_cnt > 200 || app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max && !app.btl_auto_flg && app.sys_save[KEY_DIR_10] == 1))
				{
					if (!app.bcombo_ply_flg || app.bcombo_num_idx == app.bcombo_num_max)
					{
						btl_msg_log_clear(app);
					}

					// Weapon 153: a party member who is down, or about to die, hits a random
					// living enemy for five times the member's max HP (2000 gives -10000), or for
					// -1 against an enemy with defence -1. death_dam_req_flg stops it firing
					// again. The call ends, and the next call gets past this loop.
					for (val = 0; val < app.btl_ply_max; val++)
					{
						if (chr_wep_chk(app, val, 153) != 0)
						{
							if (app.btl_chr_hp_write[val] <= 0 || app.death_set_flg && app.btl_act_que_tbl[0] == val)
							{
								if (!app.death_dam_req_flg && living_chr_get(app, 1) >= 1)
								{
									app.death_dam_req_flg = true;
									do
									{
										wk = app.btl_ply_max + NextRandom(app) % (app.btl_chr_max - app.btl_ply_max);
									} while (app.btl_chr_hp_write[wk] <= 0);

									if (app.btl_chr_def[wk] != -1)
									{
										dam_draw_req(app, wk, app.btl_chr_hp_max[val] * -5, 0, 14, KEY_DIR_3);
									}
									else
									{
										dam_draw_req(app, wk, -1, 0, 14, KEY_DIR_3);
									}

									item_kouka_msg_set(app, 153, 0);
									pos = new int[3];
									efe_pos_set(app, val, 0, pos);
									effect_request(208, pos[0], pos[1], pos[2], val + 1, 0, 1.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
									break;
								}
							}
						}
					}

					if (val != app.btl_ply_max) break;

					// Post-skill effects are skipped while other_flg has KEY_DIR_4. Effect id 155
					// and field 9 of 230 set statuses on the caster, and field 9 of 165 costs a
					// percentage of current HP given by field KEY_DIR_1. A pending instant death
					// is applied here.
					if ((app.other_flg & KEY_DIR_4) == 0)
					{
						if (skill_data_tbl[app.skillIdxSta][8] == 155)
						{
							kyoutuu_stat_set(app, app.btl_act_que_tbl[0], KEY_DIR_1, 0, 200, 0, 0);
						}
						else if (skill_data_tbl[app.skillIdxSta][9] == 230)
						{
							kyoutuu_stat_set(app, app.btl_act_que_tbl[0], KEY_DIR_4, 0, 200, 0, 0);
						}
						else if (skill_data_tbl[app.skillIdxSta][9] == 165)
						{
							dam_draw_req_sub(app, app.btl_act_que_tbl[0], app.btl_chr_hp_write[app.btl_act_que_tbl[0]] * skill_data_tbl[app.skillIdxSta][KEY_DIR_1] / 100, 1, 8);
						}

						if (app.death_set_flg)
						{
							btl_death_set(app, app.btl_act_que_tbl[0], 0);
							app.death_set_flg = false;
							app.hoshoku_flg = false;
						}
					}

					// A break from skl_stan_chk_sub starts or continues combo play. On the first
					// break the skill is remembered, the combo list is reset and the break message
					// is armed; a party actor also leaves auto mode. Skills 149 and above return
					// the menu to entry 1.
					if (skl_stan_chk_sub(app) != 0)
					{
						if (!app.bcombo_ply_flg)
						{
							app.keep_skl_no = app.skillIdxSta;
							app.stan_skill_list_idx = 0;
							app.stan_moji_draw_flg = true;
							tr_gauge_add(app, app.btl_act_que_tbl[0], 10);
						}

						if (app.btl_act_que_tbl[0] < app.btl_ply_max)
						{
							app.btl_auto_flg = false;
							app.sftKeyChg2 = 0;
						}

						app.bcombo_ply_flg = true;

						if (app.skillIdxSta >= 149)
						{
							app.selBtl = app.selBtlBk = 1;
						}
					}
					else
					{
						// Leaving combo play restores the skill that opened it and sets other_flg
						// bit 4, so phase 5 applies that skill's delay.
						if (app.bcombo_ply_flg && (app.other_flg & KEY_DIR_4) == 0)
						{
							app.skillIdxSta = app.keep_skl_no;
							app.other_flg |= 4;
						}
						app.bcombo_ply_flg = false;
					}

					// Enemies with flg3 bit 1 leave the battle. Each turns and walks off, loses
					// leader status if it had it, is removed from the area table and the queue, is
					// counted as dead and made invisible, and queues a message about the item it
					// leaves for phase 5.
					for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
					{
						if (app.btl_chr_hp[wk] > 0 && (app.btl_chr_flg3[wk] & 1) != 0)
						{
							if (app.btl_chr_vector[wk] == 0)
							{
								app.btl_chr_vector[wk] = 1;
								M_postRotate2(8 + wk - app.btl_ply_max, 0.0f, 180.0f, 0.0f);
								M_postScale(8 + wk - app.btl_ply_max, app.btl_chr_scale[wk, 0], app.btl_chr_scale[wk, 1], app.btl_chr_scale[wk, 2] * (app.btl_chr_vector[wk] * -2 + 1));
							}

							pv = GSYS.cobj_data_obj[8 + wk - app.btl_ply_max].transform.position;
							pv.x += 5.0f;
							btl_chr_trans_req_set(app, wk, pv, 20.0f, 10, 0);

							if ((app.btl_chr_flg2[wk] & 536870912) != 0)
							{
								app.leader_kouka = -1;
							}

							area_data_del(app, wk);
							app.btl_chr_hp[wk] = 0;
							app.btl_chr_hp_write[wk] = 0;
							app.btl_chr_flg[wk] = 0;
							app.btl_chr_flg2[wk] &= 624952320;
							app.btl_chr_flg3[wk] &= -2;
							app.btl_chr_stat[wk] = 0;
							btl_emy_pos_chg_chk(app);
							btl_que_chr_del(app, wk);
							app.btl_mst_max--;
							app.btl_chr_death++;
							app.btl_chr_alpha[wk] = 0;
							g3d_col_set_chr(app, wk, app.btl_chr_col[wk, 0], app.btl_chr_col[wk, 1], app.btl_chr_col[wk, 2], 0.0f, 0);

							app.steal_item_no[app.steal_msg_idx] = choudai_get_item_tbl[app.emy_req_use_item[wk - app.btl_ply_max]];

							if (japan)
							{
								app.steal_msg[app.steal_msg_idx] = string.Format("{0}は{1}を置いて去って行った。", emy_name_get(app, wk), item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
							}
							else
							{
								app.steal_msg[app.steal_msg_idx] = string.Format("{0} left {1} and fled.", emy_name_get(app, wk), e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
							}

							item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);
							app.steal_msg_idx++;
						}
					}

					// flg2 2097152 kills its holder once any combo has finished.
					if (!app.bcombo_ply_flg || app.bcombo_num_idx == app.bcombo_num_max)
					{
						for (wk = 0; wk < app.btl_chr_max; wk++)
						{
							if ((app.btl_chr_flg2[wk] & 2097152) != 0)
							{
								btl_death_set(app, wk, 0);
							}
						}
					}

					btl_act_end(app, 0);
					app.efe_chk_cnt = 0;
					app.mov_chk_cnt = 0;

					if (!app.bcombo_ply_flg || app.bcombo_num_idx == app.bcombo_num_max)
					{
						app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num;
					}

					// During a combo with hits remaining, wk2 becomes 1 and phase 5 runs in this
					// same call.
					if (app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max)
					{
						wk2 = 1;
					}
				}
				else
				{
					app.mov_chk_cnt++;
				}
			}
			else
			{
				app.efe_chk_cnt++;
			}

			if (wk2 == 0) break;
			goto case 5;

		// After-action phase: shows queued messages, then handles combo continuation, treasure,
		// death fades, revivals, wipe-out or victory, and finally advances the action queue.
		case 5:
			app.btl_effect = -1;
			now_act_ply_obj = null;
			btl_target_reset(app);

			// Queued item messages are shown one at a time. steal_msg_flg alternates, so there is
			// one idle call between messages. A Select press skips the current one once moji_time
			// drops below KEY_DIR_3.
			if (app.steal_msg_idx != app.steal_msg_draw_idx)
			{
				if (app.moji_time < KEY_DIR_3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
				{
					snd_req_sub(app, KEY_DIR_10, 1);
					app.moji_time = 0;
				}

				if (app.moji_time == 0)
				{
					if (app.steal_msg_flg)
					{
						btl_msg_log_clear(app);
						btl_msg_log_set2(app, app.steal_msg[app.steal_msg_draw_idx], KEY_DIR_18);
						app.steal_msg_draw_idx++;
						app.steal_msg_flg = false;
						app.btl_moji_flg |= 67108864;
					}
					else
					{
						app.steal_msg_flg = true;
					}
				}
			}
			else
			{
				if ((app.btl_moji_flg & 67108864) != 0)
				{
					if (app.moji_time == 0)
					{
						app.btl_moji_flg &= -67108865;
					}
					else
					{
						break;
					}
				}

				// Event charts can hold the phase at the start of a combo, or when scr_hensu[393]
				// is 113.
				if (app.bcombo_ply_flg)
				{
					if (app.bcombo_num_idx == 0 && btl_chart_draw_chk(app, 0) != 0) break;
				}
				else if (app.scr_hensu[393] == 113 && btl_chart_draw_chk(app, 2) != 0) break;

				if (app.stan_moji_draw_flg)
				{
					app.moji_time = KEY_DIR_18;
					if (japan)
					{
						btl_msg_log_set(app, "ブレイク！！", string.Empty, app.moji_time);
					}
					else
					{
						btl_msg_log_set(app, "Break!", string.Empty, app.moji_time);
					}
					app.stan_moji_draw_flg = false;
				}

				app.stan_efe_idx = -1;

				// Combo continuation: once the text is done, btl_data_ini and phase 2 prepare the
				// next combo skill. Hits after the first get bit 4 set again so that phase 2 runs
				// them.
				if (app.bcombo_ply_flg && app.bcombo_num_idx < app.bcombo_num_max)
				{
					if (app.moji_time == 0)
					{
						app.skl_combo_num_flg = true;
						if (app.bcombo_num_idx != 0)
						{
							app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
						}
						btl_data_ini(app);
						app.btl_pha = 2;
					}
				}
				else if (!app.kibako_set_flg && app.kibako_open_flg)
				{
					// The last enemy with kibako_open_chr_flg set, outside monster numbers 156 to
					// 161, hands over its reward through get_takara_set. Cleanup waits for the
					// text, removes that enemy if it has flag 131072, and clears kibako_open_flg
					// when no such enemy remains.
					for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
					{
						if (app.btl_emy_no[wk - app.btl_ply_max] < 156 || app.btl_emy_no[wk - app.btl_ply_max] >= 162)
						{
							if (app.kibako_open_chr_flg[wk - app.btl_ply_max])
							{
								app.kibako_idx = (sbyte)wk;
							}
						}
					}
					get_takara_set(app, app.kibako_idx, 1);
					app.kibako_set_flg = true;
					app.turuhasi_flg = false;
				}
				else
				{
					if (app.kibako_set_flg)
					{
						if (app.moji_time < 10 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							app.moji_time = 0;
							app.kaiwa_flg = false;
						}

						if (app.moji_time == 0)
						{
							if ((app.btl_chr_flg[app.kibako_idx] & 131072) != 0)
							{
								btl_death_set(app, app.kibako_idx, 0);
							}

							btl_msg_log_clear(app);
							app.kibako_set_flg = false;
							app.kibako_open_chr_flg[app.kibako_idx - app.btl_ply_max] = false;

							for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
							{
								if (app.btl_emy_no[wk - app.btl_ply_max] < 156 || app.btl_emy_no[wk - app.btl_ply_max] >= 162)
								{
									if (app.kibako_open_chr_flg[wk - app.btl_ply_max]) break;
								}
								else
								{
									app.kibako_open_chr_flg[wk - app.btl_ply_max] = false;
								}
							}

							if (wk == app.btl_chr_max)
							{
								app.kibako_open_flg = false;
							}
							app.kaiwa_flg = false;
						}

						if (app.moji_time != 0) break;
					}

					// Death fade for enemies with flag KEY_DIR_20. The scale is btldeathTime / 21,
					// or / 42 for monster numbers 3 and 4, so 21 gives full size and 0 hides the
					// model; x shrinks and y stretches by 2 minus scale. The phase holds until
					// btldeathTime falls to -50, dropping by 4 per call in auto mode.
					wk = app.btl_ply_max;
					while ((app.btl_chr_flg[wk] & KEY_DIR_20) == 0)
					{
						wk++;
						if (wk == app.btl_chr_max) break;
					}

					if (wk != app.btl_chr_max)
					{
						for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
						{
							if ((app.btl_chr_flg[wk] & KEY_DIR_20) != 0 && non_jaaku_mon_chk(app, wk) == 0)
							{
								alpha = 1.0f;
								if (app.btl_emy_no[wk - app.btl_ply_max] == 3 || app.btl_emy_no[wk - app.btl_ply_max] == 4)
								{
									scale = 0.023809524f * app.btldeathTime;
								}
								else
								{
									scale = 0.04761905f * app.btldeathTime;
								}

								if (scale <= 0.0f)
								{
									scale = alpha = 0.0f;
								}

								g3d_col_set_chr(app, wk, app.btl_chr_col[wk, 0] * scale, app.btl_chr_col[wk, 1] * scale, app.btl_chr_col[wk, 2] * scale, alpha, 0);
								M_postScale(8 + wk - app.btl_ply_max, app.btl_chr_scale[wk, 0] * scale, app.btl_chr_scale[wk, 1] * (1.0f + (1.0f - scale)), app.btl_chr_scale[wk, 2] * (app.btl_chr_vector[wk] * -2 + 1));
							}
						}

						app.btldeathTime--;
						if (app.btl_auto_flg)
						{
							app.btldeathTime -= 3;
						}

						if (app.btldeathTime > -50) break;
					}

					// While message bit 33554432 is set, nothing else proceeds until the message
					// log timer ends.
					if ((app.btl_moji_flg & 33554432) != 0)
					{
						if (app.btl_msg_log_time == 0)
						{
							app.btl_moji_flg &= -33554433;
						}
					}
					else
					{
						// Downed party members without flg2 bits 65 have their HP display synced.
						// Flag 33554432 plays the revive effect and sets flg2 bit 1; flg3 bit 128
						// plays effect KEY_DIR_6 and sets USER_KEY_BUTTON_MAX. The revival itself
						// waits for these effects to finish.
						for (wk = 0; wk < app.btl_ply_max; wk++)
						{
							if ((app.btl_chr_flg2[wk] & 65) == 0)
							{
								app.btl_chr_hp_write[wk] = app.btl_chr_hp[wk];

								if (app.btl_chr_hp[wk] <= 0 && (app.btl_chr_flg[wk] & 17301504) == 0)
								{
									if ((app.btl_chr_flg[wk] & 33554432) != 0)
									{
										pos = new int[3];
										efe_no = KEY_DIR_6;
										efe_pos_set(app, wk, 0, pos);

										if (app.revival_cancel_flg)
										{
											efe_no = 306;
											if (japan)
											{
												btl_msg_log_set2(app, "リヴァイブレイクフィールドにより気絶回復効果が破棄された！", 75);
											}
											else
											{
												btl_msg_log_set2(app, "Revive effects were nullified!", 75);
											}
										}

										app.battle_efe_idx = (short)effect_request(efe_no, pos[0], pos[1], pos[2], wk + 1, 0, 1.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
										app.btl_chr_flg[wk] &= -33554433;
										app.btl_chr_flg2[wk] |= 1;
										app.efe_chk_cnt = 0;
									}
									else if ((app.btl_chr_flg3[wk] & 128) != 0)
									{
										pos = new int[3];
										efe_pos_set(app, wk, 0, pos);
										app.battle_efe_idx = (short)effect_request(KEY_DIR_6, pos[0], pos[1], pos[2], wk + 1, 0, 1.0f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f));
										app.btl_chr_flg3[wk] &= -129;
										app.btl_chr_flg2[wk] |= USER_KEY_BUTTON_MAX;
										app.efe_chk_cnt = 0;
									}
								}
							}
						}

						// Waits for the effect and the text, giving up after more than 200 checks
						// by clearing both.
						if (app.battle_efe_idx != -1 && shared_data.efe_buff_data_efe_no[app.battle_efe_idx] != -1 || app.moji_time != 0)
						{
							if (app.efe_chk_cnt > 200)
							{
								if (app.battle_efe_idx >= 0)
								{
									shared_data.efe_buff_data_efe_no[app.battle_efe_idx] = -1;
									app.battle_efe_idx = -1;
								}
								app.moji_time = 0;
							}
							else
							{
								app.efe_chk_cnt++;
							}
						}
						else
						{
							// flg2 bit 1 revives with KEY_DIR_ANA_ALL, or only shows an empty
							// number while revival_cancel_flg is set. USER_KEY_BUTTON_MAX revives
							// fully with full SP and, for party members, 900 gauge.
							for (wk = 0; wk < app.btl_chr_max; wk++)
							{
								if (app.btl_chr_hp[wk] <= 0 && (app.btl_chr_flg[wk] & 17301504) == 0)
								{
									if ((app.btl_chr_flg2[wk] & 1) != 0)
									{
										if (!app.revival_cancel_flg)
										{
											revival_set(app, wk, KEY_DIR_ANA_ALL);
										}
										else
										{
											dam_draw_req(app, wk, 0, 0, 10, 0);
										}
									}
									else if ((app.btl_chr_flg2[wk] & USER_KEY_BUTTON_MAX) != 0)
									{
										revival_set(app, wk, 100);
										app.btl_chr_sp[wk] = app.btl_chr_sp_write[wk] = app.btl_chr_sp_max[wk];

										if (wk < app.btl_ply_max)
										{
											bskill_gauge_add(app, app.scr_hensu[269 + wk], 900);
											app.scr_hensu[426 + app.scr_hensu[269 + wk]] = (short)app.btl_chr_sp[wk];
										}

										// The revived character copies the actor's time count and
										// moves to queue position 1. Entries from position 1 up to
										// its old position shift back by one: with wk2 at 3, [A,
										// B, C, R] becomes [A, R, B, C].
										app.btl_act_que_time_cnt[wk] = app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]];
										wk2 = que_tbl_pos_get(app, wk);
										for (val = wk2; val > 1; val--)
										{
											app.btl_act_que_tbl[val] = app.btl_act_que_tbl[val - 1];
										}
										app.btl_act_que_tbl[1] = (short)wk;
									}
								}
							}

							// Characters with flg3 bit 131072 lose flag bit 8192 here, after the
							// revivals.
							for (wk = 0; wk < app.btl_chr_max; wk++)
							{
								if ((app.btl_chr_flg3[wk] & 131072) != 0)
								{
									app.btl_chr_flg[wk] &= -8193;
								}
							}

							app.ply_stat_draw_flg = 1;

							// keep_act_tbl_chk can hold the phase. So can text bits 1572880, which
							// count btlaniTime down and set non_act_flg.
							if (keep_act_tbl_chk(app, 0) != 0) break;

							if ((app.btl_moji_flg & 1572880) != 0)
							{
								app.btlaniTime--;
								app.non_act_flg = true;
								if (app.btlaniTime != 0) break;
							}
							else
							{
								if (app.takara_op_ani_wait != 0)
								{
									app.takara_op_ani_wait--;
									if (app.takara_op_ani_wait != 0) break;
								}

								if (!app.non_pos_reset_flg)
								{
									btl_cam_alpha_tra_reset(app, 0);
								}

								btl_jinkei_chk(app);

								// Whole party down: combo play and time stop end, and the phase
								// becomes KEY_DIR_16. In battles that cannot be escaped, unless
								// scr_hensu[276] is set with scr_hensu[277] at 2, a defeat message
								// runs for 150 and zenmetu_flg is set. Escapable battles set
								// zenmetu_flg only if no member has flag 524288.
								if (app.btl_ply_death == app.btl_ply_max)
								{/* 全滅*/
									app.selBtl = 0;
									app.bcombo_ply_flg = false;
									app.time_stop_flg = 0;
									app.other_flg = 0;
									bgm_req(app, 8);
									app.btl_end_flg = false;
									app.btl_pha = KEY_DIR_16;

									if (app.scr_hensu[276] == 0 || app.scr_hensu[277] != 2)
									{
										if (!app.btl_esc_flg)
										{
											app.btl_moji_flg = 0;
											app.btl_moji_flg |= USER_KEY_BUTTON_MAX;
											app.moji_time = 150;
											app.btl_auto_flg = false;
											app.zenmetu_flg = true;
										}
									}

									if (app.scr_hensu[276] != 0 && app.scr_hensu[277] == 2 || app.btl_esc_flg)
									{
										app.scr_flg[KEY_DIR_26] = 0;
										if (app.btl_esc_flg)
										{
											for (wk = 0; wk < app.btl_ply_max; wk++)
											{
												if ((app.btl_chr_flg[wk] & 524288) != 0) break;
											}

											if (wk == app.btl_ply_max)
											{
												app.zenmetu_flg = true;
											}
										}
									}

									app.btlaniTime = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.battle_end_flg = true;

									// When scr_hensu[317] is 168, defeat lowers btl_toppa_klv by
									// 10 or by 1, matching how summoning raised it, and
									// scr_hensu[1069] keeps the highest level reached.
									if (app.scr_hensu[317] == 168)
									{
										if (japan)
										{
											btl_msg_log_set(app, "ウェルカム侍：ヘイユーギブアップ？\u3000オゥ～しょうがないネ～。", string.Empty, 200);
										}
										else
										{
											btl_msg_log_set(app, "Battle Knight: Do you give up? That's too bad.", string.Empty, 200);
										}

										if (all_amr_soubi_chk(app, SYS_KEY_BUTTON_ON) != 0)
										{
											app.btl_toppa_klv -= 10;
										}
										else
										{
											app.btl_toppa_klv--;
										}

										if (app.scr_hensu[1069] < app.btl_toppa_klv)
										{
											app.scr_hensu[1069] = app.btl_toppa_klv;
										}
									}
									else if (japan)
									{
										btl_msg_log_set(app, "全滅した･･", string.Empty, 200);
									}
									else
									{
										btl_msg_log_set(app, "The party was defeated...", string.Empty, 200);
									}
								}
								else
								{
									// Victory when btl_mst_max minus takara_num is 0 or less. It
									// also counts as victory when scr_hensu[317] is 192 and
									// KEY_DIR_8 total turns have passed, provided the actor has no
									// queued skill or other_flg has KEY_DIR_4.
									if (app.btl_mst_max - app.takara_num <= 0 ||
										app.scr_hensu[317] == 192 && app.btl_all_trun >= KEY_DIR_8 &&
										((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0 || (app.other_flg & KEY_DIR_4) != 0))
									{/* 勝利*/
										// emy_zenmetu_chk can still hold the victory; on the next
										// call this check runs again.
										if (emy_zenmetu_chk(app) != 0) break;

										app.selBtl = 0;
										app.skl_combo_draw_num = app.skl_combo_draw_num_sub = app.skl_combo_num = 0;
										app.bcombo_ply_flg = false;
										app.time_stop_flg = 0;

										if (app.btl_short_cut_num < KEY_DIR_4)
										{
											app.moji_time = app.btlaniTime = 100;
										}

										app.btl_auto_flg = false;
										app.btl_end_flg = true;
										app.other_flg = 0;

										// Unless the battle was cut short (btl_short_cut_num of
										// KEY_DIR_4 or more), the enemies are hidden and the
										// victory display runs for 100. Party flags keep only bit
										// 524288, flg2 keeps bit 4, and per-member effects are
										// killed.
										if (app.btl_short_cut_num < KEY_DIR_4)
										{
											for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
											{
												app.btl_chr_alpha[wk] = 0;
												g3d_col_set_chr(app, wk, app.btl_chr_col[wk, 0], app.btl_chr_col[wk, 1], app.btl_chr_col[wk, 2], 0.0f, 0);
											}
										}

										for (wk = 0; wk < app.btl_ply_max; wk++)
										{
											app.btl_chr_flg[wk] &= 524288;
											app.btl_chr_flg2[wk] &= 4;
											app.btl_chr_flg3[wk] = 0;
											app.btl_chr_move_x[wk] = 0;
											app.btl_chr_move_y[wk] = 0;
											efe_kill(app.edri_efe_buf_keep[wk]);
											app.edri_efe_buf_keep[wk] = -1;

											if (app.btl_short_cut_num < KEY_DIR_4 && app.btl_efe_obj_id[app.scr_hensu[269 + wk]] != null)
											{
												UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + wk]]);
												app.btl_efe_obj_id[app.scr_hensu[269 + wk]] = null;
												GSYS.res_unload_req_flg = 1;
											}
										}

										app.scr_flg[KEY_DIR_26] = 1;

										if (app.scr_hensu[317] != 149 && app.scr_hensu[317] != 150 && app.scr_hensu[317] != 160 && app.scr_hensu[317] != 192)
										{
											bgm_stop(app);
											snd_req_sub(app, 10, 3);
											do
											{
												wk = NextRandom(app) % app.btl_ply_max;
											} while (app.btl_chr_hp[wk] <= 0);
										}

										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.battle_end_flg = true;
										app.not_flip_cnt = 1;
									}
									else
									{/* 次の行動へ*/
										// Next action. wk2 starts at 1 and ends as the delay to
										// add. For a completed skill it is field 4 minus 10, in
										// tenths of a full turn (btl_act_stn_time times
										// KEY_DIR_8). It becomes 0 with armor 221, drops by 5 (not
										// below 0) with accessory 370, and is 0 for monsters with
										// flag 128. Field 4 of 15 adds half a turn.
										two_act = 0;
										app.moji_time = 0;
										app.btl_menu_flg = false;
										app.btl_pha = 1;
										app.skill_eisyou_flg = false;
										btl_emy_pos_chg_chk(app);

										wk2 = 1;
										if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0 && !app.mahi_sleep_flg && (app.other_flg & KEY_DIR_4) == 0)
										{
											if (app.bcombo_ply_flg)
											{
												wk2 = 0;
											}
											else
											{
												wk2 = skill_data_tbl[app.skillIdxSta][4] - 10;
												if (wk2 != 0)
												{
													if (chr_amr_chk(app, app.btl_act_que_tbl[0], 221) != 0)
													{
														wk2 = 0;
													}
													else if (ace_soubi_chk(app, app.btl_act_que_tbl[0], 370) != 0)
													{
														wk2 -= 5;
														if (wk2 < 0) wk2 = 0;
													}
												}
											}

											if (app.btl_act_que_tbl[0] >= app.btl_ply_max && (app.monster_dat_tbl[app.btl_act_que_tbl[0] - app.btl_ply_max][KEY_DIR_9] & 128) != 0)
											{
												wk2 = 0;
											}

											if (wk2 != 0)
											{
												app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]] += wk2 * (app.btl_act_stn_time * KEY_DIR_8) / 10;
											}
											app.skl_combo_num_flg = true;
										}
										else
										{
											// Characters with flg2 262144 act twice.
											// action_two_flg toggles after each action, and on the
											// first action of the pair move state is cleared
											// without adding time, so the character keeps its
											// queue place.
											if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 262144) != 0 && (app.other_flg & KEY_DIR_4) == 0)
											{
												two_act = 1;
											}

											if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 262144) != 0 && !app.action_two_flg && (app.other_flg & KEY_DIR_4) == 0 &&
												(app.btl_chr_stat[app.btl_act_que_tbl[0]] & SYS_KEY_BUTTON_ON) == 0)
											{
												for (wk = 0; wk < app.btl_chr_max - app.btl_chr_death; wk++)
												{
													app.btl_chr_move_x[app.btl_act_que_tbl[wk]] = 0;
													app.btl_chr_move_y[app.btl_act_que_tbl[wk]] = 0;
													app.btl_chr_flg[app.btl_act_que_tbl[wk]] &= -134479873;

													if (wk < app.btl_ply_max)
													{
														app.kabau_dam_draw_wait[wk] = 0;
													}
													if (wk >= app.btl_ply_max)
													{
														app.dam_bar_write_flg[wk - app.btl_ply_max] = false;
													}
												}
												app.other_flg &= -5;
											}
											else
											{
												// Normal end: repeat state resets and move state
												// clears for everyone in the queue. A full turn,
												// halved with flg2 KEY_DIR_20, is added to the
												// actor's count, and other_flg bit 4 adds the
												// skill's field 5 minus 10 in tenths of a turn.
												if (app.repeat_flg)
												{
													app.repeat_flg = false;
													app.repeat_end_flg = false;
												}
												app.repeat_cancel_flg = false;

												for (wk = 0; wk < app.btl_chr_max - app.btl_chr_death; wk++)
												{
													app.btl_chr_move_x[app.btl_act_que_tbl[wk]] = 0;
													app.btl_chr_move_y[app.btl_act_que_tbl[wk]] = 0;
													app.btl_chr_flg[app.btl_act_que_tbl[wk]] &= -134479873;

													if (wk < app.btl_ply_max)
													{
														app.kabau_dam_draw_wait[wk] = 0;
													}
												}

												for (wk = app.btl_ply_max; wk < app.btl_chr_max; wk++)
												{
													app.dam_bar_write_flg[wk - app.btl_ply_max] = false;
												}

												wk2 = app.btl_act_stn_time * KEY_DIR_8;
												if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & KEY_DIR_20) != 0)
												{
													wk2 /= 2;
												}

												val = 0;
												if ((app.other_flg & KEY_DIR_4) == 0 && val == 0)
												{
													app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
													app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= -513;
													app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]] += wk2;
												}

												if ((app.other_flg & 4) != 0)
												{
													if ((app.other_flg & KEY_DIR_4) == 0)
													{
														val = skill_data_tbl[app.skillIdxSta][5] - 10;
														app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]] += val * (app.btl_act_stn_time * KEY_DIR_8) / 10;
													}
													app.other_flg &= -5;
												}
											}
										}

										// The actor moves back in the queue to keep it ordered by
										// ascending time count, going right after the rearmost
										// entry with a lower count. Counts [X 120, A 50, B 100, C
										// 150] give [A, B, X, C]. This happens only while
										// que_irekae_lock is 0, and the lock is cleared
										// afterwards.
										if ((app.other_flg & KEY_DIR_4) == 0 && wk2 != 0 && app.que_irekae_lock == 0)
										{
											if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 262144) == 0 || app.action_two_flg ||
												(app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) != 0 && !app.mahi_sleep_flg && (app.other_flg & KEY_DIR_4) == 0)
											{
												wk2 = app.btl_act_que_tbl[0];
												for (wk = app.btl_chr_max - app.btl_chr_death - 1; wk > 0; wk--)
												{
													if (app.btl_act_que_time_cnt[wk2] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[wk]])
													{
														for (val = 0; val < wk; val++)
														{
															app.btl_act_que_tbl[val] = app.btl_act_que_tbl[val + 1];
														}
														app.btl_act_que_tbl[wk] = (short)wk2;
														app.btlaniTime = 0;
														val = 0;
														break;
													}
												}
											}
										}

										app.que_irekae_lock = 0;

										if (two_act != 0)
										{
											app.action_two_flg = !app.action_two_flg;
										}

										app.act_chr_flg = false;
										app.other_flg &= -17;

										// Fired rules are re-armed after each action if they are
										// still below their use limit. A limit of 100 always
										// re-arms.
										for (wk = 0; wk < app.btl_emy_max; wk++)
										{
											for (wk2 = 0; wk2 < KEY_DIR_8; wk2++)
											{
												if (app.btl_mon_ev_chk[wk][wk2])
												{
													if (btl_mon_thk_tbl[app.btl_mst_thk[wk]][1 + wk2 * 6 + 5] > app.btl_mon_ev_cnt[wk][wk2] ||
														btl_mon_thk_tbl[app.btl_mst_thk[wk]][1 + wk2 * 6 + 5] == 100)
													{
														app.btl_mon_ev_chk[wk][wk2] = false;
													}
												}
											}
										}

										app.ply_stat_draw_flg = 1;
										app.bcombo_ply_flg = false;
										break;
									}
									goto case 27;
								}
							}
						}
					}
				}
			}
			break;

		// The victory display counts btlaniTime down, and a confirm key after it drops below 90
		// cuts it to 1. When it ends, phase 16 runs in the same call.
		case 27:
			app.btl_pha = KEY_DIR_15;
			app.btlaniTime--;

			if (app.btl_end_flg)
			{
				if (app.btlaniTime != 0)
				{
					app.btl_moji_flg = 0;
					app.btl_moji_flg |= SYS_KEY_BUTTON_ON;
					btl_msg_log_clear(app);

					if (app.scr_hensu[317] == 192)
					{
						if (japan)
						{
							btl_msg_log_set(app, string.Empty, "受付嬢Ｍ２：きーんこーんかーんこーん。しゅーりょうです～！", 1);
						}
						else
						{
							btl_msg_log_set(app, string.Empty, "Maid M2: Congratulations! Your exam is over!", 1);
						}
					}
					else if (app.btl_short_cut_num < KEY_DIR_4)
					{
						if (japan)
						{
							btl_msg_log_set(app, string.Empty, "戦いに勝利しました！", 1);
						}
						else
						{
							btl_msg_log_set(app, string.Empty, "Victory!", 1);
						}
					}
					else if (japan)
					{
						btl_msg_log_set(app, string.Empty, "敵を圧倒し、勝利しました！！", 1);
					}
					else
					{
						btl_msg_log_set(app, string.Empty, "Overwhelmed the enemy for an incredible victory!", 1);
					}

					if ((app.joyTrg & 1073742848L) != 0L && app.btlaniTime < 90)
					{
						app.moji_time = app.btlaniTime = 1;
					}

					sys_key_req(KEY_DIR_18, -screen_ofx, 0, screen_width, screen_height, 1, 2);
					break;
				}
				app.btlaniTime = 0;
			}
			goto case 16;

		// Battle teardown. Closing effect 14 starts only for an actor with flag 8, when
		// scr_hensu[317] is 149, 150, 160 or 192, when no experience was gained, or when
		// scr_flg[137] is set.
		case 16:
			app.battle_flg = false;

			if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 || app.scr_hensu[317] == 149 || app.scr_hensu[317] == 160 ||
				app.scr_hensu[317] == 150 || app.scr_hensu[317] == 192 || app.btl_get_exp == 0 || app.scr_flg[137] != 0)
			{
				efe_set(app, 14, 5, 0, 0, 0);
			}

			app.btl_pha = KEY_DIR_5;
			goto case 17;

		case 17:
			if (app.efe_draw_flg != 0 && app.btl_msg_log_time == 0)
			{
				disp_efe_ctrl(app);
			}

			efe_all_reset(0, 0);

			// In those same cases, once the closing effect finishes (efe_draw_flg bit 128), each
			// member's remaining statuses (mask 17920) and two status counters are saved to
			// scr_hensu, HP is saved under time stop mode 2, and play leaves to gamPha
			// KEY_DIR_ASTER. Other battles set phase KEY_DIR_6 and result_start_flg.
			if ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 || app.scr_hensu[317] == 149 || app.scr_hensu[317] == 160 ||
				app.scr_hensu[317] == 150 || app.scr_hensu[317] == 192 || app.btl_get_exp == 0 || app.scr_flg[137] != 0)
			{
				if ((app.efe_draw_flg & 128) != 0)
				{
					for (wk = 0; wk < app.player_max; wk++)
					{
						mem = app.scr_hensu[269 + wk];
						app.btl_chr_flg2[wk] &= 4;

						if (wk < app.btl_ply_max)
						{
							app.scr_hensu[856 + mem] = (short)(app.btl_chr_stat[wk] & 17920);

							if ((app.btl_chr_stat[wk] & SYS_KEY_BUTTON_OFF) != 0)
							{
								app.scr_hensu[920 + mem] = app.btl_chr_stat_counter[wk][1];
							}

							if ((app.btl_chr_stat[wk] & SYS_KEY_BUTTON_MOVE_END) != 0)
							{
								app.scr_hensu[960 + mem] = app.btl_chr_stat_counter[wk][2];
							}

							if (app.time_stop_flg == 2)
							{
								if (app.btl_chr_hp[wk] != app.btl_chr_hp_write[wk])
								{
									app.btl_chr_hp[wk] = app.btl_chr_hp_write[wk];
								}
								sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + wk] * 2, app.btl_chr_hp[wk]);
							}
						}
					}

					app.efe_draw_flg = 0;
					app.scr_flg[59] = 0;
					app.gamPha = KEY_DIR_ASTER;
					btl_end_fbx_mov(app);
					app.result_start_flg = true;
					app.btl_pha = 0;
					app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -9;
				}
			}
			else
			{
				app.btl_pha = KEY_DIR_6;
				app.scr_flg[59] = 0;
				app.result_start_flg = true;
				app.efe_draw_flg = 0;
			}
			break;

		// btl_pha_result_ini_set prepares the results, and phase 19 runs straight away.
		case 18:
			btl_pha_result_ini_set(app);
			goto case 19;

		case 19:/* リザルト*/
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			app.cptDrw |= 2048;

			// Exit stage: once effects finish and the btlaniTime2 delay runs out, the closing
			// effect starts, and when it ends play leaves the battle.
			if ((app.result_phase & KEY_DIR_20) != 0)
			{
				if (app.efe_draw_flg != 0)
				{
					disp_efe_ctrl(app);
				}

				if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
				{
					if (app.btlaniTime2 == 0)
					{
						if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
						{
							if ((app.efe_draw_flg & 128) != 0)
							{
								app.result_phase = 0;
								app.gamPha = KEY_DIR_ASTER;
								btl_end_fbx_mov(app);
								efe_all_reset(0, 0);
								app.efe_draw_flg = 0;
								app.scr_flg[59] = 0;
							}
							else
							{
								efe_set(app, 14, 5, 0, 0, 0);
							}
						}
					}
					else
					{
						app.btlaniTime2--;
					}
				}
			}
			else
			{
				// Counting stage. After result_wait reaches 5, a confirm key (5120) sets it to 6
				// and counting begins. Experience drains by loop_exp_point per call, bonus first;
				// skill points drain by 1 per call once result_phase bit 1 is set. Another confirm
				// finishes the count at once.
				keep_exp = app.btl_get_exp;
				keep_skl = app.btl_get_skill_point;
				keep_exp_bonus = app.btl_get_exp_bonus;
				keep_skl_bonus = app.btl_get_skill_point_bonus;
				next_ok = 0;

				if (app.btl_get_exp > 0 || app.btl_get_skill_point > 0)
				{
					if (app.result_wait >= 5)
					{
						if (app.result_wait == 6)
						{
							if (app.btl_get_exp > 0)
							{
								if (app.btl_get_exp_bonus > 0)
								{
									app.btl_get_exp_bonus -= app.loop_exp_point;
									if (app.btl_get_exp_bonus < 0)
									{
										app.btl_get_exp_bonus = 0;
									}
								}
								else
								{
									app.btl_get_exp -= app.loop_exp_point;
									if (app.btl_get_exp < 0)
									{
										app.btl_get_exp = 0;
									}
								}

								if ((app.joyTrg & 5120L) != 0L)
								{
									app.btl_get_exp_bonus = 0;
									app.btl_get_exp = 0;
								}
							}
							else if (app.btl_get_skill_point > 0)
							{
								if ((app.result_phase & 1) != 0)
								{
									if (app.btl_get_skill_point_bonus > 0)
									{
										app.btl_get_skill_point_bonus--;
										if (app.btl_get_skill_point_bonus < 0)
										{
											app.btl_get_skill_point_bonus = 0;
										}
									}
									else
									{
										app.btl_get_skill_point--;
										if (app.btl_get_skill_point < 0)
										{
											app.btl_get_skill_point = 0;
										}
									}

									if ((app.joyTrg & 5120L) != 0L)
									{
										app.btl_get_skill_point_bonus = 0;
										app.btl_get_skill_point = 0;
									}
								}
								else if (party_lvup_ani_end_chk(app, -1) == 0)
								{
									app.result_phase = 1;
								}
							}
						}
						else if ((app.joyTrg & 5120L) != 0L)
						{
							app.result_wait = 6;
						}
					}
					else
					{
						app.result_wait++;
					}
				}

				// Whatever was drained this call goes to every party member: a pool of 500
				// dropping to 460 gives each member 40 experience.
				if (keep_exp_bonus != app.btl_get_exp_bonus)
				{
					wk2 = keep_exp_bonus - app.btl_get_exp_bonus;
					for (wk = 0; wk < app.btl_ply_max; wk++)
					{
						exp_dat_set(app, wk, wk2);
					}
				}

				if (keep_exp != app.btl_get_exp)
				{
					wk2 = keep_exp - app.btl_get_exp;
					for (wk = 0; wk < app.btl_ply_max; wk++)
					{
						exp_dat_set(app, wk, wk2);
					}
				}

				if (keep_skl_bonus != app.btl_get_skill_point_bonus)
				{
					wk2 = keep_skl_bonus - app.btl_get_skill_point_bonus;
					for (wk = 0; wk < app.btl_ply_max; wk++)
					{
						skl_point_dat_set(app, wk, wk2);
					}
				}

				if (keep_skl != app.btl_get_skill_point)
				{
					wk2 = keep_skl - app.btl_get_skill_point;
					for (wk = 0; wk < app.btl_ply_max; wk++)
					{
						skl_point_dat_set(app, wk, wk2);
					}
				}

				// Next, result_phase bit 2 waits for the item display and bit 4 for learned
				// skills. Otherwise, once everything is counted, mastery is checked for living
				// members and the next stage is chosen.
				if ((app.result_phase & 2) != 0)
				{
					if (app.btlaniTime == 4)
					{
						next_ok = 1;
					}
				}
				else if ((app.result_phase & 4) == 0)
				{
					if (app.btl_get_exp == 0 && app.btl_get_skill_point == 0 && party_lvup_ani_end_chk(app, -1) == 0)
					{
						for (wk = 0; wk < app.btl_ply_max; wk++)
						{
							if (sint_get(app, app.scr_hensu, 394 + app.scr_hensu[269 + wk] * 2) > 0 && (app.btl_chr_flg[wk] & 524288) == 0)
							{
								bskill_master_chk(app, wk, 0);
							}
						}

						if (party_skill_get_chk(app, 0) != 0)
						{
							app.result_phase = 4;
						}
						else
						{
							next_ok = 1;
							if (app.get_item_cnt != 0)
							{
								app.btlaniTime = 0;
								next_ok = 0;
								app.result_phase = 2;
								app.get_item_wait = 6;
							}
						}
					}
				}
				else if ((app.joyTrg & 5120L) != 0L)
				{
					// While learned skills are shown, a confirm advances each member whose
					// level-up animation is at 8 to their next learned skill. Once every member is
					// done, the item display or the exit stage follows.
					val = 0;
					if (party_skill_get_chk(app, 0) != 0)
					{
						val = 1;
						if (party_lvup_ani_end_chk(app, 8) != 0)
						{
							for (wk = 0; wk < app.btl_ply_max; wk++)
							{
								if (app.lvup_ani[0][wk] == 8)
								{
									app.get_skill_tbl_idx[wk]++;
									if (app.get_skill_tbl_idx[wk] > now_get_skill_max(app, wk))
									{
										app.get_skill_tbl_idx[wk] = (sbyte)now_get_skill_max(app, wk);
									}
									app.lvup_ani[0][wk] = 0;
								}
							}
						}
					}

					if (val == 0 || party_skill_get_chk(app, 1) == app.btl_ply_max)
					{
						if (app.get_item_cnt != 0)
						{
							app.not_flip_cnt = 0;
							app.btlaniTime = 0;
							app.result_phase = 2;
							app.get_item_wait = 6;
						}
						else
						{
							app.result_phase = KEY_DIR_20;
							app.btlaniTime2 = 3;
							app.not_flip_cnt = 0;
						}
					}
				}

				// bskill_bonus runs on every call after counting. Once get_item_wait has reached
				// zero, a confirm starts the exit stage, provided no effect is running.
				if (next_ok != 0)
				{
					bskill_bonus(app);

					if ((app.joyTrg & 5120L) != 0L && app.get_item_wait == 0)
					{
						if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
						{
							app.result_phase = KEY_DIR_20;
						}
					}

					if (app.get_item_wait != 0)
					{
						app.get_item_wait--;
					}
				}
			}
			break;

		// Defeat or escape exit. After more than 10 calls a Select press starts closing effect 6,
		// and after more than KEY_ALL_WORK_IDX calls it starts anyway. When the effect ends, play
		// goes to gamPha KEY_DIR_26 in escapable battles or when scr_hensu[276] is set and
		// scr_hensu[277] is not 2, and to KEY_DIR_ASTER otherwise.
		case 28:
			if (app.efe_draw_flg != 0)
			{
				disp_efe_ctrl(app);

				if ((app.efe_draw_flg & 128) != 0)
				{
					app.not_flip_cnt = 2;

					if (app.btl_esc_flg || app.scr_hensu[276] != 0 && app.scr_hensu[277] != 2)
					{
						app.gamPha = KEY_DIR_26;
					}
					else
					{
						app.gamPha = KEY_DIR_ASTER;
					}

					btl_end_fbx_mov(app);
					app.scr_flg[59] = 0;
					app.efe_draw_flg = 0;
					app.battle_flg = false;
				}
			}
			else if (app.btlaniTime > 10 && (app.joyTrg & _KEY_DIR_SELECT) != 0L || app.btlaniTime > KEY_ALL_WORK_IDX)
			{
				efe_set(app, 6, KEY_DIR_3, 2, 0, 0);
			}

			app.btlaniTime++;
			break;
		}
	}
}
