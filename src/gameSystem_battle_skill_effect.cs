/*
 * Resolves what the current skill does to one battle target, as one long method of the shared
 * gameSystem partial class. Every decision reads the skill's row in skill_data_tbl, selected by
 * app.skillIdxSta. Column 2 picks attack handling (5 or below) or support handling (6 and 7), and
 * columns 8 and 9 each name an effect that is applied in turn. Results go back into the battle
 * state on app (HP, MP, flags, counters, queue timers, phase) and are mirrored into app.scr_hensu
 * for party members. Draw requests are queued through dam_draw_req and related calls, with wait
 * values that stagger them.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Applies the current skill to the character at idx; indices below app.btl_ply_max are party
	/// members and the rest are enemies. The user of the skill is always read from
	/// app.btl_act_que_tbl[0], so that entry must already name the acting character. Returns 0 on
	/// the early exits, otherwise whatever value from 0 to 3 the branches that ran left in result.
	/// </summary>
	private int skill_effect_draw_end(gameSystem.GameLib app, int idx)
	{
		// Copies of idx are taken when the attack and support branches start, and idx is set back
		// from them before the later stages read it.
		int firstTarget;
		int supportTarget;
		// work and value are scratch integers reused for rolls, amounts and caps. baseWait delays
		// every draw for reflected hits, and wait staggers consecutive draws, mostly in steps of
		// 8.
		int work = 0;
		int value = 0;
		int baseWait = 0;
		int wait = 0;
		int result = 0;
		// checkMiss asks for a zero-value miss draw when an effect did not land. noEffect, once
		// set, stops the per-slot promotion of result to 1 for the rest of the call.
		bool checkMiss = false;
		bool noEffect = false;

		// Returns 0 without touching Attack_Target in three cases. The first is btlemyTime being
		// nonzero while the actor is on the enemy side. The second is a dead enemy target when
		// column 8 is neither KEY_DIR_10 nor 94. The third is column 9 being 58 while chr_move_flg
		// is set. && binds tighter than ||, so each case stands on its own.
		if (app.btlemyTime != 0 && app.btl_act_que_tbl[0] >= app.btl_ply_max || (app.btl_chr_hp[idx] <= 0 && idx >= app.btl_ply_max && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_10 && skill_data_tbl[app.skillIdxSta][8] != 94 || skill_data_tbl[app.skillIdxSta][9] == 58 && app.chr_move_flg))
		{
			return 0;
		}
		// The rest runs only when battle_efe_idx is -1 or the indexed entry's effect number is -1
		// or 165. Otherwise the initial 0 is returned and Attack_Target is not set.
		if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == 165)
		{
			// A dead target gets only a zero-value draw with mode 10. Column 8 values KEY_DIR_10
			// and 94 are excluded here, which lets those skills act on targets at 0 HP. checkMiss
			// stays false, so the final miss handling is skipped.
			if (app.btl_chr_hp[idx] <= 0 && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_10 && skill_data_tbl[app.skillIdxSta][8] != 94)
			{
				dam_draw_req(app, idx, 0, 0, 10, 0);
				app.btl_pha = KEY_DIR_20;
			}
			else
			{
				// Effects proceed only if bits 16777216 and 524288 of btl_chr_flg are both clear
				// and column 8 agrees with bit 4 of btl_chr_flg2. With that bit set, column 8 must
				// not be 140 and column KEY_DIR_0 must not be -8; with it clear, column 8 must not
				// be 128. A failed check goes to ref_dam_set and the miss handling at the end.
				if ((app.btl_chr_flg[idx] & 17301504) == 0
					&& ((app.btl_chr_flg2[idx] & 4) == 0 || skill_data_tbl[app.skillIdxSta][8] != 140 && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] != -8)
					&& ((app.btl_chr_flg2[idx] & 4) != 0 || skill_data_tbl[app.skillIdxSta][8] != 128))
				{
					// When the actor hits itself while reflect_cnt is at or above
					// reflect_cnt_keep, the call is delayed by reflect_cnt_keep, which then grows
					// by 5. Example: a keep of 0 gives baseWait 0 and keep 5; the next such call
					// gives baseWait 5 and keep 10.
					baseWait = 0;
					if (idx == app.btl_act_que_tbl[0] && app.reflect_cnt != 0 && app.reflect_cnt >= app.reflect_cnt_keep)
					{
						baseWait = app.reflect_cnt_keep;
						app.reflect_cnt_keep += 5;
					}
					// Column 8 values KEY_DIR_31 and 135 bypass ace_shade_chk. For any other
					// skill, a nonzero result from it sends the target to ref_dam_set and the miss
					// handling instead.
					if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_31 || skill_data_tbl[app.skillIdxSta][8] == 135 || ace_shade_chk(app, idx) == 0)
					{
						// Attack path for column 2 values up to 5. Column 2 values of 6 and 7 take
						// the support path further down, and any other value applies nothing and
						// leaves result at 0.
						if (skill_data_tbl[app.skillIdxSta][2] <= 5)
						{
							// Attack setup: result starts at 0, and dam_ani_time and the battle
							// animation timers are set to 4 and 7.
							firstTarget = idx;
							checkMiss = false;
							result = 0;
							app.dam_ani_time = 4;
							app.startbtlaniTime = app.btlaniTime = 7;
							// Clears bit 4 of the actor's btl_chr_flg (-5 is ~4) and bit 512 of
							// its btl_chr_flg2 (-513 is ~512) before any effect is applied.
							app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
							app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= -513;
							// Column 2 values up to 4 start their draws 7 ticks in; a value of
							// exactly 5 leaves wait at 0.
							if (skill_data_tbl[app.skillIdxSta][2] <= 4)
							{
								wait = 7;
							}
							// This column-3 test is repeated in the damage stage and at the end of
							// the method. Column 3 must be none of KEY_DIR_4, KEY_DIR_6, 10, 7, 5,
							// 14 or KEY_DIR_0, and column 2 must not be 1. Skills that pass get
							// the per-slot effect loop, and the rest take the shorter list after
							// it.
							if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_4 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_6 && skill_data_tbl[app.skillIdxSta][3] != 10 && skill_data_tbl[app.skillIdxSta][3] != 7 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_0 && skill_data_tbl[app.skillIdxSta][2] != 1)
							{
								// A target with btl_chr_def of -1, or with bit 1073741824 of
								// btl_chr_flg set, gets none of the slot effects and receives the
								// miss draw in the matching else.
								if (app.btl_chr_def[idx] != -1 && (app.btl_chr_flg[idx] & 1073741824) == 0)
								{
									// Runs the effect named in column 8 and then the one named in
									// column 9. Each branch matches on the current column's value,
									// and the shared checks after the chain decide the miss draw
									// and result for that slot.
									for (int slot = 0; slot < 2; slot++)
									{
										int column = 8 + slot;
										// Each slot starts as not landed with phase KEY_DIR_20.
										// Branches that land either set attack_hit_flg themselves
										// or leave it to the call they make.
										app.attack_hit_flg = false;
										app.btl_pha = KEY_DIR_20;
										if (skill_data_tbl[app.skillIdxSta][column] == 9)
										{
											checkMiss = true;
											// kyoutuu_stat_set gets the status code, column 11 as
											// its fifth argument and the current wait. Branches
											// that read attack_hit_flg right after such a call
											// treat it as whether that status landed.
											kyoutuu_stat_set(app, idx, 9, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 10)
										{
											checkMiss = true;
											kyoutuu_stat_set(app, idx, 10, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 11)
										{
											checkMiss = true;
											kyoutuu_stat_set(app, idx, 11, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
											app.btl_chr_flg[idx] |= 262144;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_1)
										{
											checkMiss = true;
											// When column KEY_DIR_1 is 99, the value passed comes
											// from column KEY_DIR_0 instead of column 11.
											work = skill_data_tbl[app.skillIdxSta][11];
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												work = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
											}
											kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, work, wait, 0);
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_4)
										{
											checkMiss = true;
											kyoutuu_stat_set(app, idx, KEY_DIR_4, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
											// When column KEY_DIR_1 is 99, code 8 is also queued
											// in the same tick with the same column 11 value.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_0)
										{
											checkMiss = true;
											kyoutuu_stat_set(app, idx, KEY_DIR_0, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == USER_KEY_BUTTON_MAX)
										{
											// Chained status: code KEY_DIR_0 with value 200 is
											// queued 6 ticks after code 10, but only if code 10
											// left attack_hit_flg set.
											checkMiss = true;
											kyoutuu_stat_set(app, idx, 10, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
											if (app.attack_hit_flg)
											{
												kyoutuu_stat_set(app, idx, KEY_DIR_0, 0, 200, wait + 6, 0);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 231)
										{
											// Same chaining with codes KEY_DIR_4 and then 9.
											checkMiss = true;
											kyoutuu_stat_set(app, idx, KEY_DIR_4, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
											if (app.attack_hit_flg)
											{
												kyoutuu_stat_set(app, idx, 9, 0, 200, wait + 6, 0);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 240)
										{
											// Sets heal_chansel_flg and always counts as landed.
											// The logged text says HP and MP restoration drops to
											// 1.
											app.heal_chansel_flg = true;
											app.attack_hit_flg = true;
											if (japan)
											{
												btl_msg_log_set2(app, "技効果によりＨＰ、ＭＰの回復量が１になってしまう", KEY_DIR_SC_DN);
											}
											else
											{
												btl_msg_log_set2(app, "HP & MP restoration reduced to 1...", KEY_DIR_SC_DN);
											}
											// The particle is spawned only while lboss_gokou_id is
											// null and sys_save[KEY_DIR_10] is 1. The node it
											// creates is found by the name built from "efe_wait"
											// and 304 and stored in lboss_gokou_id, so no second
											// one is spawned while that reference stays set.
											if (app.lboss_gokou_id == null && app.sys_save[KEY_DIR_10] == 1)
											{
												int[] pos = new int[3];
												int effectNo = 304;
												string nodeName = "efe_wait" + effectNo;
												efe_pos_set(app, app.btl_act_que_tbl[0], 1, pos);
												efe_particle_set(effectNo, -5.2f, 0.2f, -10f, 0f, 1f, 1f, 0f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f), nodeName);
												app.lboss_gokou_id = GameObject.Find(nodeName);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 167)
										{
											app.attack_hit_flg = true;
											// The outcome comes from rand_inori_no, which is read
											// here, not rolled. Values below 9 apply only to party
											// targets, 9 up to KEY_DIR_3 − 1 only to enemies, and
											// KEY_DIR_3 or more to either side. Any other pairing
											// does nothing and sets noEffect.
											if (app.rand_inori_no < 9 && idx < app.btl_ply_max || (app.rand_inori_no >= 9 && app.rand_inori_no < KEY_DIR_3 && idx >= app.btl_ply_max || app.rand_inori_no >= KEY_DIR_3))
											{
												// Outcome groups: 0/9/15, 1 and 2/16 queue fixed
												// large amounts. 3/10 raise all parameters, 4/12/17
												// start a countdown, and 6/13 deal 9000. 19 drops HP
												// to 1 and 18 halves it. 14 makes enemies flee, 7
												// and 8 raise experience and gold, and 5/11 call
												// all_stat_set.
												switch (app.rand_inori_no)
												{
													case 0:
													case 9:
													case 15:
														app.dam_ani_time = 0;
														// Queues a fixed 9999 with 0 as the fourth argument.
														// Elsewhere in this method that argument is 0 with
														// HP amounts and 1 with MP amounts.
														dam_draw_req(app, idx, 9999, 0, 14, baseWait + wait);
														result = 2;
														break;
													case 1:
														app.dam_ani_time = 0;
														dam_draw_req(app, idx, 999, 1, 14, baseWait + wait);
														result = 2;
														break;
													case 2:
													case 16:
														app.dam_ani_time = 0;
														dam_draw_req(app, idx, 9999, 0, 14, baseWait + wait);
														// Both amounts are queued, the second 14 ticks after
														// the first.
														dam_draw_req(app, idx, 999, 1, 14, baseWait + wait + 14);
														result = 2;
														break;
													case 3:
													case 10:
														para_all_up_set(app, idx, KEY_DIR_ANA_ALL, baseWait + wait);
														app.dam_ani_time = 0;
														result = 2;
														break;
													case 4:
													case 12:
													case 17:
														result = 0;
														// The countdown applies only to party targets or
														// when btl_esc_flg is set. dcount_dat_set gets 3
														// plus a roll of 0–2, so 3, 4 or 5.
														if (app.btl_esc_flg || idx < app.btl_ply_max)
														{
															dcount_dat_set(app, idx, 3 + NextRandom(app) % 3);
															result = 1;
															if (japan)
															{
																btl_msg_log_set(app, "戦闘不能カウントダウンが付与された･･", "", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "Count down started...", "", KEY_DIR_18);
															}
														}
														else if (app.rand_inori_no == KEY_DIR_0)
														{
															if (japan)
															{
																btl_msg_log_set(app, "なにもおこらなかった･･", "", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "Nothing happened...", "", KEY_DIR_18);
															}
															noEffect = true;
														}
														else
														{
															dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
															noEffect = true;
														}
														break;
													case 6:
													case 13:
														result = 1;
														// 9000 goes through dam_draw_req_sub, and its return
														// value is kept in btl_damage_point. A nonzero value
														// adds to the actor's combo count.
														app.btl_damage_point = dam_draw_req_sub(app, idx, 9000, baseWait + wait, 0);
														if (app.btl_damage_point != 0)
														{
															skl_combo_num_add(app, app.btl_act_que_tbl[0]);
														}
														// dam_keep_tbl accumulates the negation of each
														// returned amount per target. The damage stage
														// compares it with current HP to count over-kills.
														app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
														break;
													case 19:
														if (app.btl_esc_flg || idx < app.btl_ply_max)
														{
															// dam_limit_flg is raised only around these calls
															// and lowered straight after them.
															app.dam_limit_flg = true;
															// Requests hp_write − 1, so a shown 250 asks for 249
															// and leaves 1 HP. This happens only when more than
															// 1 HP is shown and hp − 1 exceeds what dam_keep_tbl
															// already has pending; otherwise 0 is requested.
															if (app.btl_chr_hp_write[idx] > 1 && app.btl_chr_hp[idx] - 1 > app.dam_keep_tbl[idx])
															{
																app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_chr_hp_write[idx] - 1, 0, KEY_DIR_10);
															}
															else
															{
																app.btl_damage_point = dam_draw_req_sub(app, idx, 0, 0, KEY_DIR_10);
															}
															app.dam_limit_flg = false;
															if (japan)
															{
																btl_msg_log_set(app, "HPが1になった･･", "", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "HP reduced to 1...", "", KEY_DIR_18);
															}
															app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
														}
														else
														{
															dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
															noEffect = true;
														}
														result = 1;
														break;
													case 18:
														if (app.btl_esc_flg || idx < app.btl_ply_max)
														{
															app.dam_limit_flg = true;
															if (app.btl_chr_hp_write[idx] > 1)
															{
																// Requests half the shown HP with integer division,
																// so 301 gives 150. At 1 HP or less, 0 is requested.
																app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_chr_hp_write[idx] / 2, 1, KEY_DIR_10);
															}
															else
															{
																app.btl_damage_point = dam_draw_req_sub(app, idx, 0, 1, KEY_DIR_10);
															}
															app.dam_limit_flg = false;
															if (japan)
															{
																btl_msg_log_set(app, "HPが半分になった･･", "", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "HP halved...", "", KEY_DIR_18);
															}
															app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
														}
														else
														{
															dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
															noEffect = true;
														}
														result = 1;
														break;
													case 14:
														// Only when btl_esc_flg is set: the phase becomes 4,
														// btl_effect becomes KEY_DIR_9 and btl_all_esc_flg
														// is raised. This case returns 0 directly, so column
														// 9 and the post-slot checks never run.
														if (app.btl_esc_flg)
														{
															app.btl_pha = 4;
															if (japan)
															{
																btl_msg_log_set(app, "圧倒的な殺意を込めた眼光に", "敵は全力で逃げ出した", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "Fled after receiving a penetrating glare...", "", KEY_DIR_18);
															}
															// An enemy with facing vector 0 is turned round. Its
															// model at cobj slot 8 + idx − btl_ply_max is
															// rotated 180° about Y, and its Z scale is
															// multiplied by vector × −2 + 1, which is −1 once
															// vector is 1.
															if (app.btl_chr_vector[idx] == 0)
															{
																app.btl_chr_vector[idx] = 1;
																M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
																M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
															}
															// The move target is 5 units along +x from the
															// model's current position, requested with the
															// values 20 and 10.
															Vector3 escapePos = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position;
															escapePos.x += 5f;
															btl_chr_trans_req_set(app, idx, escapePos, 20f, 10, 0);
															app.btl_effect = KEY_DIR_9;
															app.btl_all_esc_flg = true;
														}
														else
														{
															if (japan)
															{
																btl_msg_log_set(app, "なにもおこらなかった･･", "", KEY_DIR_18);
															}
															else
															{
																btl_msg_log_set(app, "Nothing happened...", "", KEY_DIR_18);
															}
															noEffect = true;
														}
														app.dam_ani_time = 0;
														return 0;
													case 7:
														result = 2;
														if (japan)
														{
															btl_msg_log_set(app, "獲得経験値が増加する！", "", KEY_DIR_18);
														}
														else
														{
															btl_msg_log_set(app, "Experience up!", "", KEY_DIR_18);
														}
														// Sets get_exp_late to 4 and resets the target
														// selection. The gold case below does the same with
														// get_gold_late.
														app.get_exp_late = 4;
														app.dam_ani_time = 0;
														btl_target_reset(app);
														break;
													case 8:
														result = 2;
														if (japan)
														{
															btl_msg_log_set(app, "獲得GOLDが増加する！", "", KEY_DIR_18);
														}
														else
														{
															btl_msg_log_set(app, "Gold up!", "", KEY_DIR_18);
														}
														app.get_gold_late = 4;
														app.dam_ani_time = 0;
														btl_target_reset(app);
														break;
													case 5:
													case 11:
														// Calls all_stat_set with 2 and 100 on the target
														// and returns 1 for this slot.
														all_stat_set(app, idx, 2, 100);
														result = 1;
														break;
												}
											}
											else
											{
												// Outside the allowed side for this value nothing
												// happens, and noEffect keeps result from being
												// raised to 1.
												app.dam_ani_time = 0;
												noEffect = true;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 103)
										{
											checkMiss = false;
											// When column KEY_DIR_1 is 99, codes 10, 11 and
											// KEY_DIR_1 are tried in turn. checkMiss starts true
											// and is cleared by any call that leaves
											// attack_hit_flg set, so a miss needs all three to
											// fail. Otherwise all_stat_set and para_all_down_set
											// use columns 11, KEY_DIR_0 and KEY_DIR_1.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												checkMiss = true;
												kyoutuu_stat_set(app, idx, 10, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
												if (app.attack_hit_flg)
												{
													checkMiss = false;
												}
												kyoutuu_stat_set(app, idx, 11, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
												if (app.attack_hit_flg)
												{
													checkMiss = false;
												}
												kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][11], wait, 0);
												if (app.attack_hit_flg)
												{
													checkMiss = false;
												}
											}
											else
											{
												all_stat_set(app, idx, skill_data_tbl[app.skillIdxSta][11], skill_data_tbl[app.skillIdxSta][KEY_DIR_0]);
												para_all_down_set(app, idx, skill_data_tbl[app.skillIdxSta][KEY_DIR_1], 100, baseWait, 1);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 101)
										{
											app.attack_hit_flg = true;
											// Party targets, or any target while btl_esc_flg is
											// set, get a countdown of column 11 turns, plus 0–2
											// when column KEY_DIR_1 is 99. Bit 67108864 of
											// btl_chr_flg blocks it and counts as a miss. Other
											// enemies take mode-1 damage from btl_damage_get
											// instead.
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												if ((app.btl_chr_flg[idx] & 67108864) == 0)
												{
													work = skill_data_tbl[app.skillIdxSta][11];
													if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
													{
														work += NextRandom(app) % 3;
													}
													dcount_dat_set(app, idx, work);
												}
												else
												{
													checkMiss = true;
													app.attack_hit_flg = false;
												}
											}
											else
											{
												// btl_damage_point is cleared after the draw, so
												// later stages do not reuse this amount.
												app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 1);
												app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
												if (app.btl_damage_point != 0)
												{
													skl_combo_num_add(app, app.btl_act_que_tbl[0]);
												}
												app.btl_damage_point = 0;
												result = 1;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 195)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												app.attack_hit_flg = true;
												// A 0–99 roll below KEY_DIR_ANA_ALL sets HP to 1;
												// otherwise MP is set to 1. The live value and its
												// _write copy always change together.
												if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
												{
													app.btl_chr_hp[idx] = 1;
													app.btl_chr_hp_write[idx] = 1;
													if (idx < app.btl_ply_max)
													{
														// Party HP is mirrored into scr_hensu at 394 + slot
														// × 2 through sint_set, and MP into the single entry
														// at 426 + slot. The slot is read from scr_hensu[269
														// + idx], and the later direct HP and MP changes
														// repeat this step.
														sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, app.btl_chr_hp[idx]);
													}
													if (japan)
													{
														btl_msg_log_set(app, "HPが1になった･･", "", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set(app, "HP reduced to 1...", "", KEY_DIR_18);
													}
												}
												else
												{
													app.btl_chr_sp[idx] = 1;
													app.btl_chr_sp_write[idx] = 1;
													if (idx < app.btl_ply_max)
													{
														app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
													}
													if (japan)
													{
														btl_msg_log_set2(app, "MPが1になった･･", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set2(app, "MP reduced to 1...", KEY_DIR_18);
													}
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 238)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												app.attack_hit_flg = true;
												if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
												{
													app.btl_chr_hp[idx] = 1;
													app.btl_chr_hp_write[idx] = 1;
													if (idx < app.btl_ply_max)
													{
														sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, app.btl_chr_hp[idx]);
													}
													if (japan)
													{
														btl_msg_log_set(app, "HPが1になった･･", "", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set(app, "HP reduced to 1...", "", KEY_DIR_18);
													}
													result = 1;
												}
												else
												{
													// The other outcome queues max HP with mode 10 and
													// sets result 2, while the HP-to-1 outcome sets
													// result 1.
													dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 10, 0);
													result = 2;
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 118)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												app.attack_hit_flg = true;
												if (skill_data_tbl[app.skillIdxSta][7] == 0)
												{
													// Column 7 of 0 halves HP and MP but never lets them
													// go below 1: 301 becomes 150, and 1 becomes 0 and
													// then 1. Any other column 7 value sets both to 1.
													app.btl_chr_hp[idx] = (short)(app.btl_chr_hp[idx] / 2);
													if (app.btl_chr_hp[idx] == 0)
													{
														app.btl_chr_hp[idx] = 1;
													}
													app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
													app.btl_chr_sp[idx] = (short)(app.btl_chr_sp[idx] / 2);
													if (app.btl_chr_sp[idx] == 0)
													{
														app.btl_chr_sp[idx] = 1;
													}
													app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
													if (japan)
													{
														btl_msg_log_set(app, "HP･MPが半減した･･", "", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set(app, "HP & MP halved...", "", KEY_DIR_18);
													}
												}
												else
												{
													app.btl_chr_hp[idx] = 1;
													app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
													app.btl_chr_sp[idx] = 1;
													app.btl_chr_sp_write[idx] = 1;
													if (japan)
													{
														btl_msg_log_set2(app, "HP･MPが1になった･･", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set2(app, "HP & MP reduced to 1...", KEY_DIR_18);
													}
												}
												// all_stat_set then runs with columns 11 and
												// KEY_DIR_0. Party values are mirrored to scr_hensu
												// once for both outcomes.
												all_stat_set(app, idx, skill_data_tbl[app.skillIdxSta][11], skill_data_tbl[app.skillIdxSta][KEY_DIR_0]);
												if (idx < app.btl_ply_max)
												{
													sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, app.btl_chr_hp[idx]);
													app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 144)
										{
											checkMiss = true;
											if (idx < app.btl_ply_max || app.btl_esc_flg)
											{
												app.attack_hit_flg = true;
												// Toggles facing with (vector + 1) & 1, turns the
												// model 180° and mirrors its Z scale, then sets bit
												// 32768 of btl_chr_flg. Party models are addressed
												// by the slot in scr_hensu[269 + idx], enemy models
												// at 8 + idx − btl_ply_max.
												app.btl_chr_vector[idx] = (sbyte)(app.btl_chr_vector[idx] + 1 & 1);
												if (idx < app.btl_ply_max)
												{
													M_postRotate2(0 + app.scr_hensu[269 + idx], 0f, 180f, 0f);
													M_postScale(0 + app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
												}
												else
												{
													M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
													M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
												}
												app.btl_chr_flg[idx] |= 32768;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 97)
										{
											checkMiss = true;
											value = skill_data_tbl[app.skillIdxSta][11];
											// Picks one status with column 11 as its value.
											// Normally a 0–89 roll is used: below KEY_DIR_18 gives
											// code 10, below 60 gives code 11, and the rest give
											// code 9. When column KEY_DIR_1 is 99, a 0–99 roll
											// splits at KEY_DIR_13, KEY_DIR_ANA_ALL and 75 over
											// codes 10, 11, 9 and KEY_DIR_1.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 99)
											{
												work = NextRandom(app) % 90;
												if (work < KEY_DIR_18)
												{
													kyoutuu_stat_set(app, idx, 10, 0, value, wait, 0);
												}
												else if (work < 60)
												{
													kyoutuu_stat_set(app, idx, 11, 0, value, wait, 0);
												}
												else
												{
													kyoutuu_stat_set(app, idx, 9, 0, value, wait, 0);
												}
											}
											else
											{
												work = NextRandom(app) % 100;
												if (work < KEY_DIR_13)
												{
													kyoutuu_stat_set(app, idx, 10, 0, value, wait, 0);
												}
												else if (work < KEY_DIR_ANA_ALL)
												{
													kyoutuu_stat_set(app, idx, 11, 0, value, wait, 0);
												}
												else if (work < 75)
												{
													kyoutuu_stat_set(app, idx, 9, 0, value, wait, 0);
												}
												else
												{
													kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, value, wait, 0);
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 4)
										{
											// Lowers the code-4 parameter by column 11, passed
											// negated. When column KEY_DIR_1 is 99, it also adds
											// status KEY_DIR_1 from column KEY_DIR_0. Each queued
											// change moves wait on by 8, so starting at 7 they
											// land at 7 and 15. These drops always count as
											// landed.
											work = skill_data_tbl[app.skillIdxSta][11];
											kyoutuu_stat_set(app, idx, 4, work * -1, 0, wait, 1);
											wait += 8;
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 0);
												wait += 8;
											}
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 5)
										{
											value = skill_data_tbl[app.skillIdxSta][11] * -1;
											kyoutuu_stat_set(app, idx, 5, value, 0, wait, 1);
											wait += 8;
											// A column KEY_DIR_1 of 98 adds the same drop on code
											// 7.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98)
											{
												kyoutuu_stat_set(app, idx, 7, value, 0, wait, 1);
												wait += 8;
											}
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 6)
										{
											value = skill_data_tbl[app.skillIdxSta][11] * -1;
											// When column KEY_DIR_1 is 99, a roll under KEY_DIR_21
											// out of 100 switches the amount to column KEY_DIR_0,
											// negated.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99 && NextRandom(app) % 100 < KEY_DIR_21)
											{
												value = skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1;
											}
											kyoutuu_stat_set(app, idx, 6, value, 0, wait, 1);
											wait += 8;
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98)
											{
												kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 0);
												wait += 8;
											}
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 7)
										{
											value = skill_data_tbl[app.skillIdxSta][11] * -1;
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												value = skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1;
											}
											kyoutuu_stat_set(app, idx, 7, value, 0, wait, 1);
											wait += 8;
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_15)
										{
											if (skill_data_tbl[app.skillIdxSta][11] == 0)
											{
												// Moves column 7 percent of the target's btl_chr_str
												// to the actor, so 200 at 25 moves 50. Column 11 of
												// 1 moves btl_chr_mnd and btl_chr_mdef the same way.
												// The same truncated amount is subtracted and added.
												work = app.btl_chr_str[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
												app.btl_chr_str[idx] -= (short)work;
												app.btl_chr_str[app.btl_act_que_tbl[0]] += (short)work;
											}
											else if (skill_data_tbl[app.skillIdxSta][11] == 1)
											{
												work = app.btl_chr_mnd[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
												app.btl_chr_mnd[idx] -= (short)work;
												app.btl_chr_mnd[app.btl_act_que_tbl[0]] += (short)work;
												work = app.btl_chr_mdef[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
												app.btl_chr_mdef[idx] -= (short)work;
												app.btl_chr_mdef[app.btl_act_que_tbl[0]] += (short)work;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 80)
										{
											app.attack_hit_flg = true;
											// Pushes back the target's queue counter by half of
											// the cap btl_act_stn_time × KEY_DIR_8. The push is
											// halved again against enemies while btl_esc_flg is
											// clear, and the counter is clamped to the cap. With a
											// cap of 800, a counter of 700 gains 400 and is cut
											// back to 800. A counter already at the cap is left
											// alone.
											work = app.btl_act_stn_time * KEY_DIR_8 / 2;
											value = app.btl_act_stn_time * KEY_DIR_8;
											if (app.btl_act_que_time_cnt[idx] < value)
											{
												if (idx >= app.btl_ply_max && !app.btl_esc_flg)
												{
													work /= 2;
												}
												app.btl_act_que_time_cnt[idx] += work;
												if (app.btl_act_que_time_cnt[idx] >= value)
												{
													app.btl_act_que_time_cnt[idx] = value;
												}
											}
											if (idx < app.btl_ply_max)
											{
												if (japan)
												{
													btl_msg_log_set(app, "行動順番が遅れてしまった･･･", "", KEY_DIR_18);
												}
												else
												{
													btl_msg_log_set(app, "Battle order delayed･･･", "", KEY_DIR_18);
												}
											}
											else
											{
												if (japan)
												{
													btl_msg_log_set(app, "行動順番を遅らせた", "", KEY_DIR_18);
												}
												else
												{
													btl_msg_log_set(app, "Delayed battle order!", "", KEY_DIR_18);
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 82)
										{
											// Clears the raised modifiers. For each of
											// btl_chr_stat bits 2, 1, 4 and 8 that is set, the
											// matching btl_chr_add_ value is zeroed, the bit is
											// cleared through btl_stat_flg_set and its counter is
											// reset. The MDEF modifier has no bit and is cleared
											// only when positive. para_all_down_set then applies
											// column KEY_DIR_0.
											if ((app.btl_chr_stat[idx] & 2) != 0)
											{
												app.btl_chr_add_str[idx] = 0;
												btl_stat_flg_set(app, idx, 2, 1);
												stat_counter_set(app, idx, 9, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 1) != 0)
											{
												app.btl_chr_add_agl[idx] = 0;
												btl_stat_flg_set(app, idx, 1, 1);
												stat_counter_set(app, idx, 11, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 4) != 0)
											{
												app.btl_chr_add_def[idx] = 0;
												btl_stat_flg_set(app, idx, 4, 1);
												stat_counter_set(app, idx, 10, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 8) != 0)
											{
												app.btl_chr_add_mnd[idx] = 0;
												btl_stat_flg_set(app, idx, 8, 1);
												stat_counter_set(app, idx, KEY_DIR_0, 0, 0);
											}
											if (app.btl_chr_add_mdef[idx] > 0)
											{
												app.btl_chr_add_mdef[idx] = 0;
											}
											para_all_down_set(app, idx, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], 100, baseWait, 0);
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_16)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												// Rolls column 11 as a percent chance. On success
												// the shrink to scale 70 with counter KEY_DIR_16
												// starts only if bit 33554432 of btl_chr_flg2 is
												// clear, so a repeat hit does not restart it. The
												// bit is set and the hit is counted either way.
												if (NextRandom(app) % 100 < skill_data_tbl[app.skillIdxSta][11])
												{
													if ((app.btl_chr_flg2[idx] & 33554432) == 0)
													{
														btl_chr_scale_req_set(app, idx, 70, 70, 0);
														if (japan)
														{
															btl_msg_log_set(app, "体が小さくなってしまった･･･", "", KEY_DIR_18);
														}
														else
														{
															btl_msg_log_set(app, "Shrunk down!", "", KEY_DIR_18);
														}
														stat_counter_set(app, idx, KEY_DIR_16, 3, 8);
													}
													btl_chr_flg_set2(app, idx, 33554432);
													app.attack_hit_flg = true;
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 113)
										{
											// Lowers one of four parameters by column 11 with rate
											// −50. The parameter is chosen by a 0–99 roll split at
											// KEY_DIR_13, KEY_DIR_ANA_ALL and 75, and this always
											// counts as landed.
											work = NextRandom(app) % 100;
											if (work < KEY_DIR_13)
											{
												para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * -1, wait, 4, 5, 8, KEY_DIR_3, -50, 1);
											}
											else if (work < KEY_DIR_ANA_ALL)
											{
												para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * -1, wait, 5, 5, 8, KEY_DIR_4, -50, 1);
											}
											else if (work < 75)
											{
												para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * -1, wait, 6, 5, 8, KEY_DIR_5, -50, 1);
											}
											else if (work < 100)
											{
												para_chg_dat_set(app, idx, skill_data_tbl[app.skillIdxSta][11] * -1, wait, 7, 5, 8, KEY_DIR_6, -50, 1);
											}
											app.attack_hit_flg = true;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 104)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												app.attack_hit_flg = true;
												// Sets HP and MP to 1 on party targets or when
												// btl_esc_flg is set. Other enemies get the miss
												// draw through checkMiss.
												app.btl_chr_hp[idx] = 1;
												app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
												app.btl_chr_sp[idx] = 1;
												app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
												if (idx < app.btl_ply_max)
												{
													sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, app.btl_chr_hp[idx]);
													app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 93)
										{
											checkMiss = true;
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												result = 0;
												app.attack_hit_flg = true;
												// Swaps HP and MP, each clamped to its own max: HP
												// 500 of 600 and MP 40 of 80 become HP 40 and MP 80.
												// A target whose MP was 0 ends with 0 HP and is
												// passed to btl_death_set.
												work = app.btl_chr_hp[idx];
												app.btl_chr_hp[idx] = app.btl_chr_sp[idx];
												if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
												{
													app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
												}
												app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
												app.btl_chr_sp[idx] = work;
												if (app.btl_chr_sp[idx] > app.btl_chr_sp_max[idx])
												{
													app.btl_chr_sp[idx] = app.btl_chr_sp_max[idx];
												}
												app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
												if (idx < app.btl_ply_max)
												{
													sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, app.btl_chr_hp[idx]);
													app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
												}
												if (app.btl_chr_hp_write[idx] <= 0)
												{
													btl_death_set(app, idx, 0);
												}
												if (japan)
												{
													btl_msg_log_set2(app, "HPとMPが入れ替わった", KEY_DIR_18);
												}
												else
												{
													btl_msg_log_set2(app, "HP & MP swapped!", KEY_DIR_18);
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_31)
										{
											// Phase KEY_DIR_21 is set whatever column 7 holds.
											// Column 7 of 0 strips raised modifiers from a living
											// target, and column 7 of 2 runs the effect guarded by
											// inferno_flg.
											app.btl_pha = KEY_DIR_21;
											if (skill_data_tbl[app.skillIdxSta][7] == 0 && app.btl_chr_hp[idx] > 0)
											{
												if ((app.btl_chr_stat[idx] & 2) != 0)
												{
													app.btl_chr_add_str[idx] = 0;
													btl_stat_flg_set(app, idx, 2, 1);
													stat_counter_set(app, idx, 9, 0, 0);
												}
												if ((app.btl_chr_stat[idx] & 1) != 0)
												{
													app.btl_chr_add_agl[idx] = 0;
													btl_stat_flg_set(app, idx, 1, 1);
													stat_counter_set(app, idx, 11, 0, 0);
												}
												if ((app.btl_chr_stat[idx] & 4) != 0)
												{
													app.btl_chr_add_def[idx] = 0;
													btl_stat_flg_set(app, idx, 4, 1);
													stat_counter_set(app, idx, 10, 0, 0);
												}
												if ((app.btl_chr_stat[idx] & 8) != 0)
												{
													app.btl_chr_add_mnd[idx] = 0;
													btl_stat_flg_set(app, idx, 8, 1);
													stat_counter_set(app, idx, KEY_DIR_0, 0, 0);
												}
												if (app.btl_chr_add_mdef[idx] > 0)
												{
													app.btl_chr_add_mdef[idx] = 0;
												}
												if (japan)
												{
													btl_msg_log_set2(app, "ステータスアップ効果が解除された", KEY_DIR_18);
												}
												else
												{
													btl_msg_log_set2(app, "Status up effects nullified!", KEY_DIR_18);
												}
												app.attack_hit_flg = true;
											}
											else if (skill_data_tbl[app.skillIdxSta][7] == 2)
											{
												app.attack_hit_flg = true;
												// inferno_flg is set on first use and this method
												// never clears it. While it stays set, later uses
												// apply nothing here but still count as landed.
												if (!app.inferno_flg)
												{
													app.inferno_flg = true;
													if (idx < app.btl_ply_max)
													{
														// Against a party target, one random party index is
														// left at 1 HP, and every other living member with
														// MP above 1 drops to 1 MP. Dead members are
														// skipped, including when the random index falls on
														// one.
														value = NextRandom(app) % app.btl_ply_max;
														for (work = 0; work < app.btl_ply_max; work++)
														{
															if (app.btl_chr_hp[work] > 0)
															{
																if (work != value)
																{
																	if (app.btl_chr_sp[work] > 1)
																	{
																		app.btl_chr_sp[work] = 1;
																		app.btl_chr_sp_write[work] = 1;
																		if (work < app.btl_ply_max)
																		{
																			app.scr_hensu[426 + app.scr_hensu[269 + work]] = (short)app.btl_chr_sp[work];
																		}
																	}
																}
																else
																{
																	app.btl_chr_hp[work] = 1;
																	app.btl_chr_hp_write[work] = 1;
																	if (work < app.btl_ply_max)
																	{
																		sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + work] * 2, app.btl_chr_hp[work]);
																	}
																}
															}
														}
													}
													else
													{
														// Against an enemy, only a zero-value draw is queued
														// and wait moves on by 8.
														dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
														wait += 8;
													}
												}
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_27)
										{
											// Clears bit 16777216 (the mask -16777217 is its
											// complement) of the actor's btl_chr_flg.
											app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -16777217;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_SC_UP)
										{
											// With jyogai_flg set, a party target, or any target
											// while btl_esc_flg is set, goes to jyogai_set and the
											// method returns 0 at once. Without the flag a party
											// target gets nothing. An enemy outside that case
											// counts as a miss only when column 11 is -1.
											if (idx < app.btl_ply_max || app.jyogai_flg && app.btl_esc_flg)
											{
												if (app.jyogai_flg)
												{
													jyogai_set(app, idx);
													return 0;
												}
											}
											else if (skill_data_tbl[app.skillIdxSta][11] == -1)
											{
												checkMiss = true;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 87)
										{
											if (idx >= app.btl_ply_max)
											{
												app.attack_hit_flg = true;
												// Writes column 11 into btl_mst_zoku for the enemy
												// at idx − btl_ply_max. On a party target it is a
												// miss.
												app.btl_mst_zoku[idx - app.btl_ply_max] = (sbyte)skill_data_tbl[app.skillIdxSta][11];
												result = 0;
											}
											else
											{
												checkMiss = true;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 159)
										{
											app.attack_hit_flg = true;
											// Same modifier strip as above, without
											// para_all_down_set, followed by a log message.
											if ((app.btl_chr_stat[idx] & 2) != 0)
											{
												app.btl_chr_add_str[idx] = 0;
												btl_stat_flg_set(app, idx, 2, 1);
												stat_counter_set(app, idx, 9, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 1) != 0)
											{
												app.btl_chr_add_agl[idx] = 0;
												btl_stat_flg_set(app, idx, 1, 1);
												stat_counter_set(app, idx, 11, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 4) != 0)
											{
												app.btl_chr_add_def[idx] = 0;
												btl_stat_flg_set(app, idx, 4, 1);
												stat_counter_set(app, idx, 10, 0, 0);
											}
											if ((app.btl_chr_stat[idx] & 8) != 0)
											{
												app.btl_chr_add_mnd[idx] = 0;
												btl_stat_flg_set(app, idx, 8, 1);
												stat_counter_set(app, idx, KEY_DIR_0, 0, 0);
											}
											if (app.btl_chr_add_mdef[idx] > 0)
											{
												app.btl_chr_add_mdef[idx] = 0;
											}
											if (japan)
											{
												btl_msg_log_set(app, "ステータスUP効果が解除された！", "", KEY_DIR_18);
											}
											else
											{
												btl_msg_log_set(app, "Status up effects nullified!", "", KEY_DIR_18);
											}
											result = 0;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 200)
										{
											app.attack_hit_flg = true;
											// MP is zeroed in both copies and mirrored for party
											// members. This always lands.
											app.btl_chr_sp[idx] = 0;
											app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
											if (idx < app.btl_ply_max)
											{
												app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
											}
											if (japan)
											{
												btl_msg_log_set(app, "MPが0になった", "", KEY_DIR_18);
											}
											else
											{
												btl_msg_log_set(app, "MP reduced to 0.", "", KEY_DIR_18);
											}
											result = 0;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == 229)
										{
											// Pulls HP toward a share of max HP: KEY_DIR_ANA_ALL
											// percent while btl_esc_flg is set, otherwise 80. The
											// request is hp_write minus that share, so with max HP
											// 1000 at 80 percent, 900 HP asks for 100 and 600 HP
											// for −200. Enemies get 0 while scr_hensu[317] is 192
											// or the enemy number is 314.
											value = KEY_DIR_ANA_ALL;
											if (!app.btl_esc_flg)
											{
												value = 80;
											}
											if (idx >= app.btl_ply_max && (app.scr_hensu[317] == 192 || app.btl_emy_no[idx - app.btl_ply_max] == 314))
											{
												app.btl_damage_point = 0;
											}
											else
											{
												app.btl_damage_point = app.btl_chr_hp_write[idx] - app.btl_chr_hp_max[idx] * value / 100;
											}
											// The message is logged only when the requested amount
											// is nonzero.
											dam_draw_req_sub(app, idx, app.btl_damage_point, 1, KEY_DIR_10);
											app.attack_hit_flg = true;
											if (app.btl_damage_point != 0)
											{
												if (japan)
												{
													btl_msg_log_set(app, "HPが変動した", "", KEY_DIR_18);
												}
												else
												{
													btl_msg_log_set(app, "HP fluctuated!", "", KEY_DIR_18);
												}
											}
											result = 0;
										}
										else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_11)
										{
											// Party targets, or any target while btl_esc_flg is
											// set, go to btl_death_set on a roll under column 11
											// percent. The method then clears the log, logs the
											// message and returns 1 at once. A failed roll leaves
											// attack_hit_flg clear for the miss draw. Other
											// enemies take mode-1 damage instead.
											checkMiss = true;
											value = skill_data_tbl[app.skillIdxSta][11];
											if (app.btl_esc_flg || idx < app.btl_ply_max)
											{
												if (NextRandom(app) % 100 < value)
												{
													result = 1;
													app.attack_hit_flg = true;
													app.dam_ani_time = app.btlaniTime = 0;
													btl_death_set(app, idx, 0);
													app.btl_pha = KEY_DIR_20;
													btl_msg_log_clear(app);
													if (japan)
													{
														btl_msg_log_set(app, "気絶効果が発動した", "", KEY_DIR_18);
													}
													else
													{
														btl_msg_log_set(app, "Swoon!", "", KEY_DIR_18);
													}
													return result;
												}
											}
											else
											{
												app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 1);
												app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
												if (app.btl_damage_point != 0)
												{
													skl_combo_num_add(app, app.btl_act_que_tbl[0]);
												}
												app.btl_damage_point = 0;
												result = 1;
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_3)
										{
											// This test reads column 8 rather than the current
											// column, and ends the slot loop with break. The
											// shared miss and result checks below are skipped for
											// it, and column 9 is not processed.
											kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, skill_data_tbl[app.skillIdxSta][11], wait, 1);
											app.attack_hit_flg = true;
											result = 0;
											break;
										}
										// Shared per-slot miss check: an effect that asked for a
										// miss and left attack_hit_flg clear queues a zero-value
										// draw with mode 14, and wait resets to 8. Column values
										// -1 and 76 never draw a miss.
										if (checkMiss && !app.attack_hit_flg && skill_data_tbl[app.skillIdxSta][column] != -1 && skill_data_tbl[app.skillIdxSta][column] != 76)
										{
											app.btl_pha = KEY_DIR_20;
											dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
											wait = 8;
										}
										// checkMiss is cleared every slot, so on this path it is
										// always false when the end-of-method miss handling is
										// reached.
										checkMiss = false;
										// Unless noEffect is set or a branch chose 2, result
										// becomes 1 after each slot, even where the branch
										// assigned 0.
										if (!noEffect && result != 2)
										{
											result = 1;
										}
									}
								}
								else
								{
									// Unreachable targets get a zero draw with mode 10 unless
									// column 8 is 76 or -1. wait becomes 8 for whatever follows.
									if (skill_data_tbl[app.skillIdxSta][8] != 76 && skill_data_tbl[app.skillIdxSta][8] != -1)
									{
										dam_draw_req(app, idx, 0, 0, 10, baseWait + wait);
									}
									app.btl_pha = KEY_DIR_20;
									wait = 8;
								}
							}
							else if (app.btl_chr_def[idx] != -1 && (app.btl_chr_flg[idx] & 1073741824) == 0)
							{
								// Skills that fail the column-3 test take this shorter list, keyed
								// on column 8. Afterwards, KEY_DIR_4 or 6 in column 8 or 9 adds
								// those effects.
								app.btl_pha = KEY_DIR_20;
								if (skill_data_tbl[app.skillIdxSta][8] == 80)
								{
									// Brings the target's turn forward. work is btl_act_stn_time ×
									// the living count, halved, and the floor is its negation.
									// With stn_time 100, 6 characters and 1 dead, work is 250 and
									// the floor is −250, so a counter of 100 drops to −150.
									// Against a non-escapable enemy it drops to −25 instead.
									// Counters already below the floor are untouched.
									work = app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1;
									value = (app.btl_act_stn_time * (app.btl_chr_max - app.btl_chr_death) >> 1) * -1;
									if (app.btl_act_que_time_cnt[idx] >= value)
									{
										if (idx >= app.btl_ply_max && !app.btl_esc_flg)
										{
											work >>= 1;
										}
										app.btl_act_que_time_cnt[idx] -= work;
										if (app.btl_act_que_time_cnt[idx] < value)
										{
											app.btl_act_que_time_cnt[idx] = (short)value;
										}
									}
									// Re-sorts the action queue for the moved target unless it is
									// the current actor.
									if (idx != app.btl_act_que_tbl[0])
									{
										btl_que_chr_sort(app, idx);
									}
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == 7)
								{
									// Column 8 values 7 and 4 both lower the code-7 parameter by
									// column KEY_DIR_0. Value 4 also adds KEY_DIR_4 and 8 from
									// column KEY_DIR_1 when column 9 is KEY_DIR_4.
									kyoutuu_stat_set(app, idx, 7, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1, 0, wait, 1);
									wait += 8;
									app.attack_hit_flg = true;
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == 4)
								{
									kyoutuu_stat_set(app, idx, 7, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1, 0, wait, 1);
									wait += 8;
									if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_4)
									{
										kyoutuu_stat_set(app, idx, KEY_DIR_4, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_1], wait, 1);
										kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_1], wait, 1);
									}
									app.attack_hit_flg = true;
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == 10)
								{
									kyoutuu_stat_set(app, idx, 10, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 1);
									wait += 8;
									app.attack_hit_flg = true;
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_0)
								{
									kyoutuu_stat_set(app, idx, KEY_DIR_0, 0, skill_data_tbl[app.skillIdxSta][11], wait, 1);
									wait += 8;
									app.attack_hit_flg = true;
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_11)
								{
									// Same death roll as in the slot loop, but the phase becomes
									// 5, no message is logged and the method carries on. A failed
									// roll queues a zero draw 7 ticks after baseWait.
									value = skill_data_tbl[app.skillIdxSta][11];
									if (app.btl_esc_flg || idx < app.btl_ply_max)
									{
										if (NextRandom(app) % 100 < value)
										{
											result = 1;
											app.attack_hit_flg = true;
											app.dam_ani_time = app.btlaniTime = 0;
											btl_death_set(app, idx, 0);
											app.btl_pha = 5;
											btl_msg_log_clear(app);
										}
										else
										{
											dam_draw_req(app, idx, 0, 0, 14, 7 + baseWait);
										}
									}
									else
									{
										app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 1);
										app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
										if (app.btl_damage_point != 0)
										{
											skl_combo_num_add(app, app.btl_act_que_tbl[0]);
										}
										app.btl_damage_point = 0;
										result = 1;
									}
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == 144)
								{
									if (idx < app.btl_ply_max || app.btl_esc_flg)
									{
										app.attack_hit_flg = true;
										app.btl_chr_vector[idx] = (sbyte)(app.btl_chr_vector[idx] + 1 & 1);
										if (idx < app.btl_ply_max)
										{
											M_postRotate2(0 + app.scr_hensu[269 + idx], 0f, 180f, 0f);
											M_postScale(0 + app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
										}
										else
										{
											M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
											M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
										}
										app.btl_chr_flg[idx] |= 32768;
									}
									else
									{
										dam_draw_req(app, idx, 0, 0, 10, baseWait + wait);
										wait += 8;
									}
								}
								// These two checks run whatever matched above, so KEY_DIR_4 or 6
								// in either column 8 or 9 also applies that status or drop.
								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_4 || skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_4)
								{
									kyoutuu_stat_set(app, idx, KEY_DIR_4, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 1);
									wait += 8;
									app.attack_hit_flg = true;
								}
								if (skill_data_tbl[app.skillIdxSta][8] == 6 || skill_data_tbl[app.skillIdxSta][9] == 6)
								{
									kyoutuu_stat_set(app, idx, 6, skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1, 0, wait, 1);
									wait += 8;
									app.attack_hit_flg = true;
								}
							}
							else
							{
								// Unreachable targets draw a miss unless column 8 is 76, -1, 172,
								// 122 or 221.
								if (skill_data_tbl[app.skillIdxSta][8] != 76 && skill_data_tbl[app.skillIdxSta][8] != -1 && skill_data_tbl[app.skillIdxSta][8] != 172 && skill_data_tbl[app.skillIdxSta][8] != 122 && skill_data_tbl[app.skillIdxSta][8] != 221)
								{
									dam_draw_req(app, idx, 0, 0, 10, baseWait + wait);
								}
								app.btl_pha = KEY_DIR_20;
								wait = 8;
							}
							// Column 8 of 76 calls skill_steal_set on the target after the
							// effects, whatever they did.
							if (skill_data_tbl[app.skillIdxSta][8] == 76)
							{
								skill_steal_set(app, idx);
							}
							idx = firstTarget;
							app.btl_damage_point = 0;
							// Damage stage, only for column 2 values up to 4. attack_hit_flg is
							// set true before damage is computed, so only a call made in between
							// can clear it, and then the damage is zeroed.
							if (skill_data_tbl[app.skillIdxSta][2] <= 4)
							{
								app.attack_hit_flg = true;
								if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_4 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_6 && skill_data_tbl[app.skillIdxSta][3] != 10 && skill_data_tbl[app.skillIdxSta][3] != 7 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_0 && skill_data_tbl[app.skillIdxSta][2] != 1)
								{
									// Column 8 of 121 derives damage from HP instead of
									// btl_damage_get, and only for a reachable target. An
									// unreachable one gets 0.
									if (skill_data_tbl[app.skillIdxSta][8] == 121)
									{
										if (app.btl_chr_def[idx] != -1 && (app.btl_chr_flg[idx] & 1073741824) == 0)
										{
											if (skill_data_tbl[app.skillIdxSta][11] != 2)
											{
												// A column 11 other than 2 sums the shown HP of all
												// party slots. Column 11 of 0 then takes KEY_DIR_13,
												// KEY_DIR_ANA_ALL or 100 percent of the sum. Another
												// value multiplies by 3, 4 or 5 and divides by
												// btl_ply_max, so 1200 over 4 slots with a roll of 4
												// stays 1200.
												for (work = 0; work < app.btl_ply_max; work++)
												{
													app.btl_damage_point += app.btl_chr_hp_write[work];
												}
												if (skill_data_tbl[app.skillIdxSta][11] == 0)
												{
													int[] rates = new int[] { KEY_DIR_13, KEY_DIR_ANA_ALL, 100 };
													app.btl_damage_point = app.btl_damage_point * rates[NextRandom(app) % 3] / 100;
												}
												else
												{
													app.btl_damage_point = app.btl_damage_point * (NextRandom(app) % 3 + 3) / app.btl_ply_max;
												}
											}
											else if (app.btl_esc_flg)
											{
												// Column 11 of 2 scales the actor's own shown HP by
												// 3, 6, 9 or 12 while btl_esc_flg is set, and
												// otherwise by 3, 6 or 9.
												app.btl_damage_point += app.btl_chr_hp_write[app.btl_act_que_tbl[0]] * ((NextRandom(app) % 4 + 1) * 3);
											}
											else
											{
												app.btl_damage_point += app.btl_chr_hp_write[app.btl_act_que_tbl[0]] * ((NextRandom(app) % 3 + 1) * 3);
											}
											// bcombo_ply_flg halves whichever amount was chosen.
											if (app.bcombo_ply_flg)
											{
												app.btl_damage_point = app.btl_damage_point / 2;
											}
										}
										else
										{
											app.btl_damage_point = 0;
										}
									}
									else
									{
										// Column 2 of 3, or column 8 of 59, scales the mode-0 base
										// damage by column 7 percent, except for column 8 values
										// KEY_DIR_28 and 136. Amounts of 1 or less are left
										// unscaled. Every other skill uses btl_damage_get in mode
										// 1.
										if ((skill_data_tbl[app.skillIdxSta][2] == 3 || skill_data_tbl[app.skillIdxSta][8] == 59) && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_28 && skill_data_tbl[app.skillIdxSta][8] != 136)
										{
											app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 0);
											if (app.btl_damage_point > 1)
											{
												work = skill_data_tbl[app.skillIdxSta][7];
												if (skill_data_tbl[app.skillIdxSta][8] == 114)
												{
													// Column 8 of 114 adds (roll mod column KEY_DIR_1) ×
													// 100 to the percentage. With column 7 at 100 and
													// column KEY_DIR_1 at 3, the rate is 100, 200 or
													// 300.
													work += NextRandom(app) % skill_data_tbl[app.skillIdxSta][KEY_DIR_1] * 100;
												}
												// The product is formed in 64 bits, so damage ×
												// percent may exceed the int range before the
												// division, e.g. 20,000,000 × 150.
												// damage_counter_stop then receives the divided
												// value.
												long damage64 = app.btl_damage_point;
												app.btl_damage_point = (int)(damage64 * work / 100L);
												app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
											}
										}
										else
										{
											app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 1);
										}
									}
									if (!app.attack_hit_flg)
									{
										app.btl_damage_point = 0;
									}
									if (app.btl_damage_point >= 1)
									{
										result = 1;
										// A hit of at least 1 counts as result 1. If btl_com_dat
										// is also 2 and the target has SYS_KEY_BUTTON_MOVE_END set
										// in btl_chr_flg2, that field's sign bit (int.MinValue) is
										// set and counter KEY_DIR_4 starts.
										if (app.btl_com_dat == 2 && (app.btl_chr_flg2[idx] & SYS_KEY_BUTTON_MOVE_END) != 0)
										{
											app.btl_chr_flg2[idx] |= int.MinValue;
											stat_counter_set(app, idx, KEY_DIR_4, 3, 3);
										}
									}
									app.btlaniTime = 8;
									// Column 8 of KEY_DIR_13 branches on column 11. A value of 1
									// queues the target hit and a return to the actor, both on the
									// MP side. Values 0 and 3 queue the hit and an HP-side return,
									// and any other value only hits. damage_wait grows by 14 per
									// drain so successive drains are spaced apart.
									if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_13)
									{
										int drainBase = 0;
										if (skill_data_tbl[app.skillIdxSta][11] == 1)
										{
											app.attack_hit_flg = true;
											// When column KEY_DIR_1 is 99, the hit goes through
											// dam_draw_req_sub and the actor gets that result
											// divided by KEY_DIR_8, negated. Otherwise the negated
											// damage is queued directly and the actor gets a tenth
											// of that result, negated. The actor's draw waits
											// KEY_DIR_22 + damage_wait.
											if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
											{
												app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
												app.btl_damage_point = dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point / KEY_DIR_8 * -1, 1, KEY_DIR_8, KEY_DIR_22 + app.damage_wait);
											}
											else
											{
												app.btl_damage_point = dam_draw_req(app, idx, app.btl_damage_point * -1, 1, 14, baseWait);
												app.btl_damage_point = dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point / 10 * -1, 1, KEY_DIR_8, KEY_DIR_22 + app.damage_wait);
											}
											if (app.btl_damage_point != 0)
											{
												// A sound request follows only when the actor-side
												// amount is nonzero.
												snd_req_set(app, KEY_DIR_4, KEY_DIR_7 + app.damage_wait);
											}
											app.damage_wait += 14;
											drain_dam_set(app, KEY_DIR_6 + app.damage_wait, 0);
										}
										else if (skill_data_tbl[app.skillIdxSta][11] == 3 || skill_data_tbl[app.skillIdxSta][11] == 0)
										{
											app.attack_hit_flg = true;
											if (idx != app.btl_act_que_tbl[0] || skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] == 3)
											{
												// drainBase keeps the target-side result, so the
												// bookkeeping after the drain uses it rather than
												// the actor-side amount.
												app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
												drainBase = app.btl_damage_point;
												if (skill_data_tbl[app.skillIdxSta][11] == 3)
												{
													// Column 11 of 3 queues two returns: the damage
													// divided by KEY_DIR_ANA_ALL on the MP side, then
													// divided by 5 on the HP side, each negated. A
													// negative amount is replaced by 1, so only 0 or a
													// positive value reaches dam_draw_req.
													int drainAmount = app.btl_damage_point / KEY_DIR_ANA_ALL * -1;
													if (drainAmount < 0)
													{
														drainAmount = 1;
													}
													dam_draw_req(app, app.btl_act_que_tbl[0], drainAmount, 1, KEY_DIR_8, KEY_DIR_17 + app.damage_wait);
													drainAmount = app.btl_damage_point / 5 * -1;
													if (drainAmount < 0)
													{
														drainAmount = 1;
													}
													app.btl_damage_point = dam_draw_req(app, app.btl_act_que_tbl[0], drainAmount, 0, KEY_DIR_8, KEY_DIR_12 + app.damage_wait);
												}
												else if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
												{
													// Column KEY_DIR_1 of 99 returns twice the damage,
													// negated, on the HP side. Otherwise the actor gets
													// the damage divided by column KEY_DIR_0, negated,
													// so 300 over 4 gives −75.
													app.btl_damage_point = dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point * 2 * -1, 0, KEY_DIR_8, KEY_DIR_12 + app.damage_wait);
												}
												else
												{
													app.btl_damage_point = dam_draw_req(app, app.btl_act_que_tbl[0], app.btl_damage_point / skill_data_tbl[app.skillIdxSta][KEY_DIR_0] * -1, 0, KEY_DIR_8, KEY_DIR_12 + app.damage_wait);
												}
												if (app.btl_damage_point != 0)
												{
													snd_req_set(app, KEY_DIR_4, KEY_DIR_7 + app.damage_wait);
												}
												app.damage_wait += 14;
												drain_dam_set(app, KEY_DIR_6 + app.damage_wait, 0);
											}
										}
										else
										{
											app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
											drainBase = app.btl_damage_point;
										}
										// btl_damage_point is restored to drainBase, which is
										// still 0 when column 11 is 1.
										app.btl_damage_point = drainBase;
										// Over-kill counting compares the accumulated dam_keep_tbl
										// with current HP. It is skipped whenever non_death_chk
										// reports nonzero.
										if (skill_data_tbl[app.skillIdxSta][11] == 1 && non_death_chk(app, idx) == 0)
										{
											app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
											if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
											{
												app.over_kill_num[idx] += 1;
											}
										}
										if (app.btl_damage_point != 0)
										{
											skl_combo_num_add(app, app.btl_act_que_tbl[0]);
										}
									}
									else
									{
										// half_dam_hit_flg switches the call to the arguments 1
										// and KEY_DIR_10 in place of baseWait and 0, and is
										// cleared after one use.
										if (app.half_dam_hit_flg)
										{
											app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, 1, KEY_DIR_10);
										}
										else
										{
											app.btl_damage_point = dam_draw_req_sub(app, idx, app.btl_damage_point, baseWait, 0);
										}
										app.half_dam_hit_flg = false;
										// Unless non_death_chk reports nonzero, the target's
										// pending total grows and over_kill_num is bumped once the
										// total reaches its HP. For example, HP 100 with 80
										// pending and a returned −30 gives 110 and counts one
										// over-kill.
										if (non_death_chk(app, idx) == 0)
										{
											app.dam_keep_tbl[idx] += app.btl_damage_point * -1;
											if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
											{
												app.over_kill_num[idx] += 1;
											}
										}
										if (app.btl_damage_point != 0)
										{
											skl_combo_num_add(app, app.btl_act_que_tbl[0]);
										}
										app.btl_damage_point = 0;
									}
									// Drains end with phase KEY_DIR_21 and both animation timers
									// at 6 instead of the 8 set above.
									if (skill_data_tbl[app.skillIdxSta][8] != -1 && skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_13)
									{
										app.btl_pha = KEY_DIR_21;
										app.startbtlaniTime = app.btlaniTime = 6;
									}
								}
								// ran_dam_flg forces result 1 even when no damage landed.
								if (app.ran_dam_flg)
								{
									result = 1;
								}
								// Column 9 follow-ups run after the damage for a target whose
								// btl_chr_def is not -1.
								if (app.btl_chr_def[idx] != -1)
								{
									// Column 9 of 144 flips facing on a roll under column 11
									// percent. That chance is 0 against enemies while btl_esc_flg
									// is clear, so they are never flipped. A failed roll draws a
									// miss.
									if (skill_data_tbl[app.skillIdxSta][9] == 144)
									{
										value = skill_data_tbl[app.skillIdxSta][11];
										if (idx >= app.btl_ply_max && !app.btl_esc_flg)
										{
											value = 0;
										}
										if (NextRandom(app) % 100 < value)
										{
											app.attack_hit_flg = true;
											app.btl_chr_vector[idx] = (sbyte)(app.btl_chr_vector[idx] + 1 & 1);
											if (idx < app.btl_ply_max)
											{
												M_postRotate2(0 + app.scr_hensu[269 + idx], 0f, 180f, 0f);
												M_postScale(0 + app.scr_hensu[269 + idx], app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
											}
											else
											{
												M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
												M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * (app.btl_chr_vector[idx] * -2 + 1));
											}
											app.btl_chr_flg[idx] |= 32768;
										}
										else
										{
											dam_draw_req(app, idx, 0, 0, 14, 7 + baseWait);
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][9] == 8)
									{
										kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 1);
									}
									else if (skill_data_tbl[app.skillIdxSta][9] == KEY_DIR_3)
									{
										kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 1);
									}
									else if (skill_data_tbl[app.skillIdxSta][8] == 14 || skill_data_tbl[app.skillIdxSta][9] == 14)
									{
										// Sets the pair of btl_chr_flg2 bit 4 and btl_chr_stat bit
										// 16384 when bit 4 is clear and column KEY_DIR_1 is not
										// 99. It is also set when column KEY_DIR_1 is 98, or
										// column 9 is 14 with column KEY_DIR_0 at 1. Otherwise the
										// pair is cleared if fly_down_chk returns nonzero, and a
										// miss is drawn if not.
										if (((app.btl_chr_flg2[idx] & 4) == 0 && skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 99) || (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98 || (skill_data_tbl[app.skillIdxSta][9] == 14 && skill_data_tbl[app.skillIdxSta][KEY_DIR_0] == 1)))
										{
											app.btl_chr_flg2[idx] |= 4;
											app.btl_chr_stat[idx] |= 16384;
											stat_counter_set(app, idx, KEY_DIR_9, 5, 5);
										}
										else if (fly_down_chk(app, idx) != 0)
										{
											app.btl_chr_flg2[idx] &= -5;
											app.btl_chr_stat[idx] &= -16385;
										}
										else
										{
											dam_draw_req(app, idx, 0, 0, 14, 7 + baseWait);
										}
									}
								}
								// ref_dam_set runs for every target that reached this stage, after
								// the follow-ups.
								ref_dam_set(app, idx);
								// Column 9 of 58 queues the actor's chr_move_req and, except for
								// skill 188, sets SYS_KEY_BUTTON_OFF in other_flg.
								if (skill_data_tbl[app.skillIdxSta][9] == 58)
								{
									chr_move_req(app, app.btl_act_que_tbl[0], 0, 0, app.btl_act_que_tbl[0] + 1, 5, 0, 0);
									if (app.skillIdxSta != 188)
									{
										app.other_flg |= SYS_KEY_BUTTON_OFF;
									}
								}
							}
							else if (skill_data_tbl[app.skillIdxSta][9] == 8)
							{
								// Column 2 of exactly 5 skips damage entirely. Column 9 of 8
								// applies status 8 from column KEY_DIR_0 here.
								kyoutuu_stat_set(app, idx, 8, 0, skill_data_tbl[app.skillIdxSta][KEY_DIR_0], wait, 1);
							}
							else if (skill_data_tbl[app.skillIdxSta][8] == 88)
							{
								// Column 8 of 88 raises one of four parameters by column 7. A 0–99
								// roll picks it, split at KEY_DIR_13, KEY_DIR_ANA_ALL and 75.
								result = 0;
								value = skill_data_tbl[app.skillIdxSta][7];
								work = NextRandom(app) % 100;
								if (work < KEY_DIR_13)
								{
									para_chg_dat_set(app, idx, value, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
								}
								else if (work < KEY_DIR_ANA_ALL)
								{
									para_chg_dat_set(app, idx, value, wait + baseWait, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
								}
								else if (work < 75)
								{
									para_chg_dat_set(app, idx, value, wait + baseWait, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
								}
								else if (work < 100)
								{
									para_chg_dat_set(app, idx, value, wait + baseWait, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
								}
								wait += 8;
								app.attack_hit_flg = true;
							}
						}
						else if (skill_data_tbl[app.skillIdxSta][2] == 7 || skill_data_tbl[app.skillIdxSta][2] == 6)
						{
							// Support path for column 2 values of 6 or 7. supportTarget is
							// restored into idx before ref_dam_set at its end.
							app.btl_pha = KEY_DIR_20;
							app.startbtlaniTime = app.btlaniTime = 7;
							supportTarget = idx;
							// A target with btl_chr_def -1 is skipped unless column 8 is
							// KEY_DIR_MOVE or KEY_DIR_ASTER. A miss is drawn only when neither
							// column 8 nor column 9 is -1.
							if (app.btl_chr_def[idx] == -1 && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_MOVE && skill_data_tbl[app.skillIdxSta][8] != KEY_DIR_ASTER)
							{
								if (skill_data_tbl[app.skillIdxSta][8] != -1 && skill_data_tbl[app.skillIdxSta][9] != -1)
								{
									dam_draw_req(app, idx, 0, 0, 14, 7 + baseWait);
								}
								app.attack_hit_flg = false;
								result = 0;
							}
							else if (skill_data_tbl[app.skillIdxSta][2] == 7)
							{
								// Column 2 of 7 runs the support effects from columns 8 and 9,
								// after clearing the same actor bits as the attack path.
								app.btl_chr_flg[app.btl_act_que_tbl[0]] &= -5;
								app.btl_chr_flg2[app.btl_act_que_tbl[0]] &= -513;
								for (int slot = 0; slot < 2; slot++)
								{
									int column = 8 + slot;
									app.attack_hit_flg = false;
									// result starts at 2 for the first slot and is overwritten by
									// each branch that assigns it, so the second slot's value wins
									// when that slot has an effect.
									if (slot == 0)
									{
										result = 2;
									}
									if (skill_data_tbl[app.skillIdxSta][column] == 1)
									{
										// Parameter raises pass column 7 to para_chg_dat_set, or
										// column 11 when column KEY_DIR_1 is 99. The fifth
										// argument selects the parameter: 1 here, with 2, 0 and 3
										// below. wait is set to 8 rather than increased, so a
										// second slot starts at 8 + baseWait.
										value = skill_data_tbl[app.skillIdxSta][7];
										if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
										{
											value = skill_data_tbl[app.skillIdxSta][11];
										}
										para_chg_dat_set(app, idx, value, wait + baseWait, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
										wait = 8;
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 2)
									{
										value = skill_data_tbl[app.skillIdxSta][7];
										if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
										{
											value = skill_data_tbl[app.skillIdxSta][11];
										}
										para_chg_dat_set(app, idx, value, wait + baseWait, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
										wait = 8;
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 0)
									{
										value = skill_data_tbl[app.skillIdxSta][7];
										// For value 0, the column 11 override applies only in the
										// second slot.
										if (column == 9 && skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
										{
											value = skill_data_tbl[app.skillIdxSta][11];
										}
										para_chg_dat_set(app, idx, value, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
										wait = 8;
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 3)
									{
										value = skill_data_tbl[app.skillIdxSta][7];
										para_chg_dat_set(app, idx, value, wait + baseWait, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
										if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
										{
											// When column KEY_DIR_1 is 99, this also calls
											// btl_statu_reset with mask 81408.
											btl_statu_reset(app, idx, 81408);
										}
										wait = 8;
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_3)
									{
										kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, skill_data_tbl[app.skillIdxSta][11], wait, 1);
										app.attack_hit_flg = true;
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_23)
									{
										app.attack_hit_flg = true;
										if (skill_data_tbl[app.skillIdxSta][11] == 0)
										{
											btl_chr_flg_set(app, idx, 1073741824);
										}
										else
										{
											btl_chr_flg_set(app, idx, 4194304);
										}
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_20)
									{
										app.attack_hit_flg = true;
										btl_chr_flg_set2(app, idx, KEY_DIR_4);
										stat_counter_set(app, idx, KEY_DIR_17, 3, 5);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_MAX)
									{
										app.attack_hit_flg = true;
										btl_chr_flg_set2(app, idx, KEY_DIR_20);
										stat_counter_set(app, idx, KEY_DIR_18, 3, 5);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 60)
									{
										app.attack_hit_flg = true;
										btl_chr_flg_set2(app, idx, 8);
										stat_counter_set(app, idx, KEY_DIR_14, 3, 5);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_14)
									{
										result = 2;
										app.attack_hit_flg = true;
										// Resets status with mask 33024. If the shrink bit
										// 33554432 is set, it is cleared and the character is
										// scaled back to 100 × btl_chr_scale_kp.
										btl_statu_reset(app, idx, 33024);
										if ((app.btl_chr_flg2[idx] & 33554432) != 0)
										{
											app.btl_chr_flg2[idx] &= -33554433;
											btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100f), KEY_DIR_18, 10);
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 88)
									{
										result = 3;
										value = skill_data_tbl[app.skillIdxSta][7];
										work = NextRandom(app) % 100;
										if (work < KEY_DIR_13)
										{
											para_chg_dat_set(app, idx, value, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
										}
										else if (work < KEY_DIR_ANA_ALL)
										{
											para_chg_dat_set(app, idx, value, wait + baseWait, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
										}
										else if (work < 75)
										{
											para_chg_dat_set(app, idx, value, wait + baseWait, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
										}
										else if (work < 100)
										{
											para_chg_dat_set(app, idx, value, wait + baseWait, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
										}
										wait += 8;
										app.attack_hit_flg = true;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 149)
									{
										app.attack_hit_flg = true;
										// Clears bits 1048576, 2048 and 256 of btl_chr_flg2 (the
										// mask is ~1050880). It then sets SYS_KEY_BUTTON_ON for
										// column 11 of 0, or 1048576 otherwise. btl_chr_agl2
										// becomes column 7 percent of btl_chr_agl.
										app.btl_chr_flg2[idx] &= -1050881;
										if (skill_data_tbl[app.skillIdxSta][11] == 0)
										{
											app.btl_chr_flg2[idx] |= SYS_KEY_BUTTON_ON;
										}
										else
										{
											app.btl_chr_flg2[idx] |= 1048576;
										}
										stat_counter_set(app, idx, KEY_DIR_12, 99, 99);
										app.btl_chr_agl2[idx] = (short)(app.btl_chr_agl[idx] * skill_data_tbl[app.skillIdxSta][7] / 100);
										if (japan)
										{
											btl_msg_log_set(app, emy_name_get(app, idx), "は理性を失った･･", KEY_DIR_12);
										}
										else
										{
											btl_msg_log_set(app, emy_name_get(app, idx), " lost their sense of reason...", KEY_DIR_12);
										}
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 112)
									{
										app.attack_hit_flg = true;
										app.btl_chr_flg2[idx] |= 131072;
										stat_counter_set(app, idx, KEY_DIR_15, 5, 8);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 232)
									{
										app.attack_hit_flg = true;
										app.btl_chr_flg2[idx] |= 8192;
										app.btl_chr_col[idx, 0] = 1f;
										app.btl_chr_col[idx, 1] = 1f;
										app.btl_chr_col[idx, 2] = 0f;
										g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1f, 0);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 77)
									{
										work = skill_data_tbl[app.skillIdxSta][7];
										para_chg_dat_set(app, idx, work, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
										para_chg_dat_set(app, idx, work, wait + baseWait + 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
										para_chg_dat_set(app, idx, work, wait + baseWait + KEY_DIR_0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
										para_chg_dat_set(app, idx, work, wait + baseWait + KEY_DIR_6, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
										if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
										{
											dam_draw_req(app, idx, app.btl_chr_hp_max[idx] * 3 / 10, 0, KEY_DIR_8, wait + baseWait + KEY_DIR_12);
										}
										else
										{
											dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_8, wait + baseWait + KEY_DIR_12);
										}
										if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 98)
										{
											dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_8, wait + baseWait + KEY_DIR_12 + KEY_DIR_8);
										}
										btl_statu_reset(app, idx, 81408);
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_17)
									{
										work = skill_data_tbl[app.skillIdxSta][7];
										if (skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] == 2)
										{
											para_chg_dat_set(app, idx, work, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
											para_chg_dat_set(app, idx, work, wait + baseWait + 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
											para_chg_dat_set(app, idx, work, wait + baseWait + KEY_DIR_0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
											para_chg_dat_set(app, idx, work, wait + baseWait + KEY_DIR_6, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
											if (skill_data_tbl[app.skillIdxSta][11] == 2)
											{
												// Column 11 of 2 also queues max HP and then max MP,
												// sets the target's scr_hensu[800 + slot] entry to
												// 900, and resets status with mask 81408.
												dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_8, wait + baseWait + KEY_DIR_12);
												dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_8, wait + baseWait + KEY_DIR_23);
												app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 900;
												btl_statu_reset(app, idx, 81408);
											}
										}
										else if (skill_data_tbl[app.skillIdxSta][11] == 1)
										{
											para_chg_dat_set(app, idx, work, wait + baseWait, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
											para_chg_dat_set(app, idx, work, wait + baseWait + 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
											// Column 11 of 1 raises parameters 0 and 1, and lowers
											// parameter 6 by half of column 7 with rate −50.
											para_chg_dat_set(app, idx, work / 2 * -1, wait + baseWait + KEY_DIR_0, 6, 5, 8, KEY_DIR_5, -50, 1);
										}
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 158)
									{
										app.attack_hit_flg = true;
										app.btl_chr_flg[idx] |= 8388608;
										stat_counter_set(app, idx, KEY_DIR_10, 2, 2);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 85)
									{
										app.attack_hit_flg = true;
										// Clears bits 65536 and 2048 (mask ~67584), then sets one
										// of them according to column 11. Only the 2048 form
										// raises parameters 1 and 2.
										app.btl_chr_flg[idx] &= -67585;
										if (skill_data_tbl[app.skillIdxSta][11] == 0)
										{
											btl_chr_flg_set(app, idx, 2048);
											value = skill_data_tbl[app.skillIdxSta][7];
											para_chg_dat_set(app, idx, value, wait + baseWait, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
											para_chg_dat_set(app, idx, value, wait + baseWait + 6, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
										}
										else if (skill_data_tbl[app.skillIdxSta][11] == 1)
										{
											btl_chr_flg_set(app, idx, 65536);
										}
										stat_counter_set(app, idx, KEY_DIR_13, 1, 1);
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 166)
									{
										app.attack_hit_flg = true;
										// Takes column 7 percent of max MP from the target, capped
										// at its shown MP, and queues that amount to the actor on
										// the MP side. Max 200 at 30 takes 60, but a target
										// showing 45 loses 45 and ends at 0.
										work = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
										if (work > app.btl_chr_sp_write[idx])
										{
											work = app.btl_chr_sp_write[idx];
										}
										app.btl_chr_sp_write[idx] -= work;
										app.btl_chr_sp[idx] = app.btl_chr_sp_write[idx];
										if (idx < app.btl_ply_max)
										{
											app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
										}
										dam_draw_req(app, app.btl_act_que_tbl[0], work, 1, 14, wait + baseWait);
										result = 2;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 62)
									{
										// Lands only if bit 33554432 of btl_chr_flg is not already
										// set; a repeat use counts as a miss.
										if ((app.btl_chr_flg[idx] & 33554432) == 0)
										{
											app.attack_hit_flg = true;
											btl_chr_flg_set(app, idx, 33554432);
											result = 2;
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 222)
									{
										app.attack_hit_flg = true;
										// A roll under KEY_DIR_ANA_ALL queues column 7 percent of
										// max HP; otherwise it queues column 7 percent of max MP.
										if (NextRandom(app) % 100 < KEY_DIR_ANA_ALL)
										{
											work = app.btl_chr_hp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
											dam_draw_req(app, idx, work, 0, 14, wait + baseWait);
										}
										else
										{
											work = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
											dam_draw_req(app, idx, work, 1, 14, wait + baseWait);
										}
										result = 2;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 147)
									{
										if (idx < app.btl_ply_max)
										{
											app.attack_hit_flg = true;
											// Moves column 7 × 100 from the actor's scr_hensu[800
											// + slot] entry to the target's. The amount is limited
											// by what the actor holds, and the target is capped at
											// 900. Column 7 of 3 with the actor at 250 moves 250,
											// and a target at 800 stops at 900. Moving 0 is a
											// miss, and enemy targets are left as a miss.
											work = skill_data_tbl[app.skillIdxSta][7] * 100;
											if (work > app.scr_hensu[800 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]])
											{
												work = app.scr_hensu[800 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]];
											}
											if (work != 0)
											{
												app.scr_hensu[800 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] -= (short)work;
												app.scr_hensu[800 + app.scr_hensu[269 + idx]] += (short)work;
												if (app.scr_hensu[800 + app.scr_hensu[269 + idx]] > 900)
												{
													app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 900;
												}
											}
											else
											{
												app.attack_hit_flg = false;
											}
											result = 2;
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 148)
									{
										if (idx < app.btl_ply_max)
										{
											app.attack_hit_flg = true;
											// Adds column 7 × 100 to a party target's
											// scr_hensu[800 + slot] entry, capped at 900.
											work = skill_data_tbl[app.skillIdxSta][7] * 100;
											app.scr_hensu[800 + app.scr_hensu[269 + idx]] += (short)work;
											if (app.scr_hensu[800 + app.scr_hensu[269 + idx]] > 900)
											{
												app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 900;
											}
											app.attack_hit_flg = true;
											result = 2;
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 181)
									{
										// Works only on an enemy other than the actor, and not
										// while scr_hensu[317] is 168. A living actor takes the
										// target's current HP and MP as queued amounts 4 ticks
										// apart, and adds a fifth of each target parameter to its
										// own *2 fields. The target is then removed, with
										// hoshoku_flg raised only for the btl_death_set call.
										if (idx != app.btl_act_que_tbl[0] && idx >= app.btl_ply_max && app.scr_hensu[317] != 168)
										{
											work = app.btl_chr_hp[idx];
											value = app.btl_chr_sp[idx];
											if (app.btl_chr_hp[app.btl_act_que_tbl[0]] > 0)
											{
												if (work > 0)
												{
													dam_draw_req(app, app.btl_act_que_tbl[0], work, 0, 14, wait + baseWait);
													wait += 4;
												}
												if (value > 0)
												{
													dam_draw_req(app, app.btl_act_que_tbl[0], value, 1, 14, wait + baseWait);
													wait += 4;
												}
												app.btl_chr_atk2[app.btl_act_que_tbl[0]] += (short)(app.btl_chr_str[idx] / 5);
												app.btl_chr_def2[app.btl_act_que_tbl[0]] += (short)(app.btl_chr_def[idx] / 5);
												app.btl_chr_agl2[app.btl_act_que_tbl[0]] += (short)(app.btl_chr_agl[idx] / 5);
												app.btl_chr_mnd2[app.btl_act_que_tbl[0]] += (short)(app.btl_chr_mnd[idx] / 5);
												app.btl_chr_mdef2[app.btl_act_que_tbl[0]] += (short)(app.btl_chr_mdef[idx] / 5);
											}
											app.hoshoku_flg = true;
											btl_death_set(app, idx, 0);
											app.hoshoku_flg = false;
											app.attack_hit_flg = true;
											result = 3;
										}
										else
										{
											dam_draw_req(app, idx, 0, 0, 14, wait + baseWait);
											if (japan)
											{
												btl_msg_log_set(app, "うまく捕らえられなかった･･･", "", KEY_DIR_18);
											}
											else
											{
												btl_msg_log_set(app, " could not get a hold of it...", "", KEY_DIR_18);
											}
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 233)
									{
										// Adds column 7 to the target's skl_count; value 234 below
										// zeroes it.
										app.skl_count[idx] += (sbyte)skill_data_tbl[app.skillIdxSta][7];
										app.attack_hit_flg = true;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 234)
									{
										app.skl_count[idx] = 0;
										app.attack_hit_flg = true;
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 239)
									{
										btl_chr_scale_req_set(app, app.btl_act_que_tbl[0], (int)(app.btl_chr_scale_kp[app.btl_act_que_tbl[0], 0] * 100f), KEY_DIR_18, 10);
										app.attack_hit_flg = true;
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 236)
									{
										if (app.emy_req_use_item[idx - app.btl_ply_max] == -1)
										{
											// Runs only when the enemy has no wish yet (-1). It
											// rolls 0–89 until choudai_get_item_tbl holds
											// something other than -1 at that index, and keeps the
											// pick so later uses log the same item.
											do
											{
												app.emy_req_use_item[idx - app.btl_ply_max] = (short)(NextRandom(app) % 90);
											}
											while (choudai_get_item_tbl[app.emy_req_use_item[idx - app.btl_ply_max]] == -1);
										}
										if (japan)
										{
											btl_msg_log_set(app, item_nam_tbl[app.emy_req_use_item[idx - app.btl_ply_max]], "を欲しがっているようだ", 60);
										}
										else
										{
											btl_msg_log_set(app, e_item_nam_tbl[app.emy_req_use_item[idx - app.btl_ply_max]], " appears to be desirable...", 60);
										}
										app.attack_hit_flg = true;
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 61)
									{
										// Queues column 11 percent of max HP with mode KEY_DIR_8
										// and leaves result unchanged.
										app.btl_damage_point = app.btl_chr_hp_max[idx] * skill_data_tbl[app.skillIdxSta][11] / 100;
										dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, wait + baseWait);
										app.attack_hit_flg = true;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 235)
									{
										app.attack_hit_flg = true;
										// Grows the target's scale by 0.2, passed as a percentage,
										// so 1.0 becomes 120.
										btl_chr_scale_req_set(app, idx, (int)((app.btl_chr_scale[idx, 0] + 0.2f) * 100f), KEY_DIR_8, 0);
										if (japan)
										{
											btl_msg_log_set(app, "体が少し大きくなった", "", KEY_DIR_8);
										}
										else
										{
											btl_msg_log_set(app, "Grew in size!", "", KEY_DIR_8);
										}
										result = 0;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 139)
									{
										// Calls ref_ere_del first, then swaps bit 65536 for 16384
										// in btl_chr_flg2. The physical version below sets 65536
										// without clearing 16384.
										ref_ere_del(app, idx);
										app.btl_chr_flg2[idx] &= -65537;
										app.attack_hit_flg = true;
										app.btl_chr_flg2[idx] |= 16384;
										stat_counter_set(app, idx, KEY_DIR_6, 3, 5);
										if (japan)
										{
											btl_msg_log_set(app, "魔法攻撃ダメージを", "", KEY_DIR_18);
											btl_msg_log_set2(app, "しばらく反射するようになった！", KEY_DIR_18);
										}
										else
										{
											btl_msg_log_set(app, "Magical damage ", "", KEY_DIR_18);
											btl_msg_log_set2(app, "will be temporarily reflected!", KEY_DIR_18);
										}
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 227)
									{
										ref_ere_del(app, idx);
										app.attack_hit_flg = true;
										app.btl_chr_flg2[idx] |= 65536;
										stat_counter_set(app, idx, KEY_DIR_6, 3, 5);
										if (japan)
										{
											btl_msg_log_set(app, "物理攻撃ダメージを", "", KEY_DIR_18);
											btl_msg_log_set2(app, "しばらく反射するようになった！", KEY_DIR_18);
										}
										else
										{
											btl_msg_log_set(app, "Physical damage ", "", KEY_DIR_18);
											btl_msg_log_set2(app, "will be temporarily countered!", KEY_DIR_18);
										}
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 150)
									{
										app.attack_hit_flg = true;
										// Physical bit 128 is chosen on a roll under
										// KEY_DIR_ANA_ALL or when column KEY_DIR_1 is 99, and
										// never when it is 98. Otherwise magical bit 32768 is
										// chosen. Each clears the other, so only one is held.
										if ((NextRandom(app) % 100 < KEY_DIR_ANA_ALL || skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99) && skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 98)
										{
											app.btl_chr_flg2[idx] &= -32769;
											app.btl_chr_flg2[idx] |= 128;
											if (japan)
											{
												btl_msg_log_set(app, "物理攻撃に強くなったようだ", "", KEY_DIR_18);
											}
											else
											{
												btl_msg_log_set(app, "Strengthened against physical attacks!", "", KEY_DIR_18);
											}
											stat_counter_set(app, idx, KEY_DIR_8, 99, 99);
										}
										else
										{
											app.btl_chr_flg2[idx] &= -129;
											app.btl_chr_flg2[idx] |= 32768;
											if (japan)
											{
												btl_msg_log_set(app, "魔法攻撃に強くなったようだ", "", KEY_DIR_18);
											}
											else
											{
												btl_msg_log_set(app, "Strengthened against magical attacks!", "", KEY_DIR_18);
											}
											stat_counter_set(app, idx, KEY_DIR_8, 99, 99);
										}
										result = 3;
										app.moji_time = KEY_DIR_18;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_10)
									{
										app.attack_hit_flg = true;
										// Revives party targets, or any target when the actor is
										// an enemy, but only at 0 HP or below with
										// revival_cancel_flg clear; column 7 goes to revival_set.
										// Column KEY_DIR_1 of 99 also zeroes the queue counter and
										// sets subsuteyu_flg. A cancelled revival is a miss. A
										// living target counts as landed with nothing applied.
										if (idx < app.btl_ply_max || app.btl_act_que_tbl[0] >= app.btl_ply_max)
										{
											if (app.btl_chr_hp[idx] <= 0)
											{
												if (!app.revival_cancel_flg)
												{
													revival_set(app, idx, skill_data_tbl[app.skillIdxSta][7]);
													app.btl_pha = KEY_DIR_20;
													btl_msg_log_clear(app);
													app.btlaniTime = 0;
													if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
													{
														app.btl_act_que_time_cnt[idx] = 0;
														app.subsuteyu_flg = true;
													}
													result = 3;
												}
												else
												{
													app.attack_hit_flg = false;
												}
											}
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 86)
									{
										// Zeroes another character's queue counter. Used on the
										// actor itself, it only draws a miss.
										if (idx != app.btl_act_que_tbl[0])
										{
											app.btl_act_que_time_cnt[idx] = 0;
											app.attack_hit_flg = true;
											app.btlaniTime = 0;
											result = 3;
										}
										else
										{
											dam_draw_req(app, idx, 0, 0, 14, wait + baseWait);
										}
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 63)
									{
										app.attack_hit_flg = true;
										app.btl_damage_point = app.btl_chr_sp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
										dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, baseWait);
										result = 2;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_21)
									{
										app.attack_hit_flg = true;
										btl_chr_flg_set(app, idx, 8192);
										stat_counter_set(app, idx, 8, 3, 5);
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 96)
									{
										app.attack_hit_flg = true;
										app.get_exp_late2 = 2;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 177)
									{
										app.attack_hit_flg = true;
										app.get_gold_late2 = 2;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == 202)
									{
										// Clears bad statuses, resets status mask 81408 and queues
										// max HP as an HP-side amount.
										app.attack_hit_flg = true;
										bad_stat_del(app, idx);
										btl_statu_reset(app, idx, 81408);
										dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 14, wait + baseWait);
										wait = 8;
										result = 3;
									}
									else if (skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_MOVE || skill_data_tbl[app.skillIdxSta][column] == KEY_DIR_ASTER)
									{
										// Clears the low two bits of btl_moji_flg (mask ~3).
										// KEY_DIR_MOVE always proceeds, while KEY_DIR_ASTER needs
										// SYS_KEY_BUTTON_MOVE_END in other_flg. Proceeding clears
										// bit 1024 of other_flg, sets phase 5 and clears the log.
										app.btl_moji_flg &= -4;
										if (skill_data_tbl[app.skillIdxSta][column] != KEY_DIR_ASTER || (app.other_flg & SYS_KEY_BUTTON_MOVE_END) != 0)
										{
											app.other_flg &= -1025;
											app.btlaniTime = 0;
											app.btl_pha = 5;
											btl_msg_log_clear(app);
											app.attack_hit_flg = true;
										}
										result = 0;
									}
									// btl_damage_point is cleared after each support slot.
									app.btl_damage_point = 0;
									// Support miss check: an effect that did not land draws a
									// zero-value miss unless its value is -1, 141, 216, 217 or
									// 230. Unlike the attack loop, this check does not look at
									// checkMiss.
									if (!app.attack_hit_flg && skill_data_tbl[app.skillIdxSta][column] != -1 && skill_data_tbl[app.skillIdxSta][column] != 141 && skill_data_tbl[app.skillIdxSta][column] != 216 && skill_data_tbl[app.skillIdxSta][column] != 217 && skill_data_tbl[app.skillIdxSta][column] != 230)
									{
										app.btl_pha = KEY_DIR_20;
										dam_draw_req(app, idx, 0, 0, 14, baseWait + wait);
										wait = 8;
									}
								}
							}
							else if (skill_data_tbl[app.skillIdxSta][2] == 6)
							{
								// Column 2 of 6. Column 8 of KEY_DIR_7 resets status mask 81408.
								// With column 7 of 1, it also clears the modifiers under bits
								// KEY_DIR_20, KEY_DIR_4, USER_KEY_BUTTON_MAX and 128, plus a
								// negative MDEF modifier.
								if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_7)
								{
									result = 2;
									btl_statu_reset(app, idx, 81408);
									if (skill_data_tbl[app.skillIdxSta][7] == 1)
									{
										if ((app.btl_chr_stat[idx] & KEY_DIR_20) != 0)
										{
											app.btl_chr_add_str[idx] = 0;
											btl_stat_flg_set(app, idx, KEY_DIR_20, 1);
											stat_counter_set(app, idx, 9, 0, 0);
										}
										if ((app.btl_chr_stat[idx] & KEY_DIR_4) != 0)
										{
											app.btl_chr_add_agl[idx] = 0;
											btl_stat_flg_set(app, idx, KEY_DIR_4, 1);
											stat_counter_set(app, idx, 11, 0, 0);
										}
										if ((app.btl_chr_stat[idx] & USER_KEY_BUTTON_MAX) != 0)
										{
											app.btl_chr_add_def[idx] = 0;
											btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);
											stat_counter_set(app, idx, 10, 0, 0);
										}
										if ((app.btl_chr_stat[idx] & 128) != 0)
										{
											app.btl_chr_add_mnd[idx] = 0;
											btl_stat_flg_set(app, idx, 128, 1);
											stat_counter_set(app, idx, KEY_DIR_0, 0, 0);
										}
										if (app.btl_chr_add_mdef[idx] < 0)
										{
											app.btl_chr_add_mdef[idx] = 0;
										}
									}
								}
								else if (skill_data_tbl[app.skillIdxSta][8] == 14)
								{
									result = 2;
									// Same toggle of btl_chr_flg2 bit 4 and stat bit 16384 as the
									// attack follow-up, without the column overrides.
									if ((app.btl_chr_flg2[idx] & 4) == 0)
									{
										app.btl_chr_flg2[idx] |= 4;
										app.btl_chr_stat[idx] |= 16384;
										stat_counter_set(app, idx, KEY_DIR_9, 5, 5);
									}
									else if (fly_down_chk(app, idx) != 0)
									{
										app.btl_chr_flg2[idx] &= -5;
										app.btl_chr_stat[idx] &= -16385;
									}
									else
									{
										dam_draw_req(app, idx, 0, 0, 14, 7 + baseWait);
									}
								}
								else
								{
									app.btl_damage_point = skill_data_tbl[app.skillIdxSta][7];
									result = 2;
									app.attack_hit_flg = true;
									// The heal amount comes from heel_hp_damage_get using the
									// actor's btl_chr_mnd plus btl_chr_mnd2. Column 8 of 74 uses
									// column KEY_DIR_0 as a fixed amount instead, and 61 uses
									// column 7 percent of max HP.
									app.btl_damage_point = heel_hp_damage_get(app, app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]], app.skillIdxSta);
									if (skill_data_tbl[app.skillIdxSta][8] == 74)
									{
										app.btl_damage_point = skill_data_tbl[app.skillIdxSta][KEY_DIR_0];
									}
									else if (skill_data_tbl[app.skillIdxSta][8] == 61)
									{
										app.btl_damage_point = app.btl_chr_hp_max[idx] * skill_data_tbl[app.skillIdxSta][7] / 100;
									}
									else
									{
										// Otherwise a target in skl_fast_area gets a fifth more,
										// and column 11 then caps the amount unless it is -1. 300
										// becomes 360, and a cap of 350 leaves 350.
										if (app.skl_fast_area == app.btl_chr_area[idx])
										{
											app.btl_damage_point += app.btl_damage_point / 5;
										}
										if (skill_data_tbl[app.skillIdxSta][11] != -1 && app.btl_damage_point > skill_data_tbl[app.skillIdxSta][11])
										{
											app.btl_damage_point = skill_data_tbl[app.skillIdxSta][11];
										}
									}
									dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, wait + baseWait);
									wait += 8;
								}
								// Phase KEY_DIR_20 is set for every column-2-of-6 form.
								app.btl_pha = KEY_DIR_20;
							}
							idx = supportTarget;
							// Column 9 of 58 queues the actor's chr_move_req here too, without
							// touching other_flg.
							if (skill_data_tbl[app.skillIdxSta][9] == 58)
							{
								chr_move_req(app, app.btl_act_que_tbl[0], 0, 0, app.btl_act_que_tbl[0] + 1, 5, 0, 0);
							}
							ref_dam_set(app, idx);
						}
					}
					else
					{
						// ace_shade_chk reported nonzero, so the hit is only passed to ref_dam_set
						// and handled as a miss below.
						ref_dam_set(app, idx);
						checkMiss = true;
					}
				}
				else
				{
					// The flag filter rejected the target, so it gets the same ref_dam_set and
					// miss handling.
					ref_dam_set(app, idx);
					checkMiss = true;
				}
			}
			// End-of-method miss handling. checkMiss is set here only by the two rejections above.
			if (checkMiss)
			{
				// Skills passing the column-3 test, and those with column 2 of 7 or 5, draw a
				// zero-value miss with mode 10. Otherwise column 9 of 58 queues the actor's move
				// unless death_set_flg is set, and sets SYS_KEY_BUTTON_OFF except for skills 187
				// and 207.
				if (skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_4 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_6 && skill_data_tbl[app.skillIdxSta][3] != 10 && skill_data_tbl[app.skillIdxSta][3] != 7 && skill_data_tbl[app.skillIdxSta][3] != 5 && skill_data_tbl[app.skillIdxSta][3] != 14 && skill_data_tbl[app.skillIdxSta][3] != KEY_DIR_0 && skill_data_tbl[app.skillIdxSta][2] != 1)
				{
					dam_draw_req(app, idx, 0, 0, 10, baseWait);
				}
				else if (skill_data_tbl[app.skillIdxSta][2] == 7 || skill_data_tbl[app.skillIdxSta][2] == 5)
				{
					dam_draw_req(app, idx, 0, 0, 10, baseWait);
				}
				else if (skill_data_tbl[app.skillIdxSta][9] == 58)
				{
					if (!app.death_set_flg)
					{
						chr_move_req(app, app.btl_act_que_tbl[0], 0, 0, app.btl_act_que_tbl[0] + 1, 5, 0, 0);
					}
					if (app.skillIdxSta != 187 && app.skillIdxSta != 207)
					{
						app.other_flg |= SYS_KEY_BUTTON_OFF;
					}
				}
				// Phase KEY_DIR_21 is kept, and any other phase becomes KEY_DIR_20. attack_hit_flg
				// and ran_move_mode are then cleared.
				if (app.btl_pha != KEY_DIR_21)
				{
					app.btl_pha = KEY_DIR_20;
				}
				app.attack_hit_flg = false;
				app.ran_move_mode = 0;
			}
			// Records the processed target in Attack_Target on every path that passed the
			// effect-number check without returning early.
			app.Attack_Target = (short)idx;
		}
		// Returns 0, 1, 2 or 3 as left by the branches. The early guards and the flee, jyogai and
		// death cases return before reaching here.
		return result;
	}
}
