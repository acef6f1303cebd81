/*
 * Handles several battle-side routines that share one GameLib state object: using an item in
 * battle, adding experience and element points, unlocking skills, drawing enemy status icons, and
 * ageing status effects until they expire. A battle slot is turned into a character index through
 * scr_hensu[269 + slot], and most per-character data lives in scr_hensu at fixed bases plus that
 * index. exp_dat_set and skl_point_dat_set total the levels gained so far in lvup_cnt.
 * magic_master_chk and bskill_master_chk mark unlocked skills in the same per-character bit field
 * at 626 + chr * 15. Both also list new unlocks in btl_get_skill, which get_skill_tbl_clear
 * empties.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Sets up the acting character's item command, uses one unit of the item and queues its
	/// targets, effects, damage numbers and log line. The item id is have_item_list[i_idx] and
	/// indexes every item table here. In mode 0, skillIdxSta is taken from column 4 of the item's
	/// effect row. In any other mode, skillIdxSta keeps its earlier value.
	/// </summary>
	private void btl_item_use_dat_set(gameSystem.GameLib app, int i_idx, int mode, int tag)
	{
		int num;
		int num4;
		int[] array = new int[3];
		app.btl_com_dat = 3;
		app.btl_effect = 14;
		app.btl_pha = 4;
		// The item count sits at scr_flg[590 + item id]. When it reaches zero for an id below 90,
		// the carried-item list is rebuilt.
		app.scr_flg[590 + (int)app.have_item_list[i_idx]]--;
		if (app.scr_flg[590 + (int)app.have_item_list[i_idx]] == 0 && app.have_item_list[i_idx] < 90)
		{
			this.have_item_list_reset(app);
		}
		app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] |= 268435456;
		app.moji_time = 20;
		if (mode == 0)
		{
			app.btl_chr_alpha[(int)app.btl_act_que_tbl[0]] = 100;
			this.g3d_col_set_chr(app, (int)app.btl_act_que_tbl[0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_col[(int)app.btl_act_que_tbl[0], 2], 1f, 0);
			app.skillIdxSta = (int)this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][4];
		}
		else
		{
			// -1 stays as the amount unless bit 1 or bit 2 of the effect row's column 2 is set.
			// Both bits read row 1 of the combined table at item_dat column 2 minus 14. Bit 1
			// alone reads the HP table at minus 1, and bit 2 alone reads the MP table at minus 9.
			app.btl_damage_point = -1;
			if ((this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 1) != 0)
			{
				if ((this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
				{
					app.btl_damage_point = (int)this.item_heal_hmp_add_tbl[1][this.item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 14];
				}
				else
				{
					app.btl_damage_point = (int)this.item_heal_hp_add_tbl[this.item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 1];
				}
			}
			else if ((this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][2] & 2) != 0)
			{
				app.btl_damage_point = (int)this.item_heal_mp_add_tbl[this.item_dat_tbl[(int)app.have_item_list[i_idx]][2] - 9];
			}
		}
		// Targets are rebuilt before any effect or damage request, because both loops below read
		// btl_tag_set_tbl and the first entry becomes Attack_Target.
		this.btl_target_reset(app);
		this.skl_target_set(app, tag, (int)this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][1], app.area_check);
		this.tag_req_wait_set(app, tag);
		app.Attack_Target = (sbyte)app.btl_tag_set_tbl[0];
		// Visual work such as waits, effects and lighting runs only when auto battle is off and
		// sys_save[22] is 1. Damage is always worked out.
		if (!app.btl_auto_flg && app.sys_save[22] == 1)
		{
			app.btl_acm_mov_wait = 32;
		}
		// Skills whose column 2 is 1 hit Attack_Target several times. skl_atk_num_get gets the hit
		// count from the actor's current HP and SP write values.
		if (this.skill_data_tbl[app.skillIdxSta][2] == 1)
		{
			int num6 = this.skl_atk_num_get(app, app.skillIdxSta, (int)app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]], (int)app.btl_chr_sp_write[(int)app.btl_act_que_tbl[0]]);
			this.efe_pos_set(app, (int)app.Attack_Target, 0, array);
			for (int i = 0; i < num6; i++)
			{
				if (!app.btl_auto_flg && app.sys_save[22] == 1)
				{
					// Effect requests are spaced 5 frames apart, starting at 34, and each damage
					// number starts one frame later. For example, hit 2 requests its effect at
					// frame 44 and its damage at frame 45.
					app.battle_efe_idx = (short)this.effect_request((int)this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][0], array[0], array[1], array[2], app.btl_tag_set_tbl[i] + 1, 34 + i * 5, this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.Attack_Target));
				}
				app.btl_damage_point = 1;
				app.btl_damage_point = this.dam_draw_req_sub(app, (int)app.Attack_Target, app.btl_damage_point, 35 + i * 5, 23);
				// dam_keep_tbl stores the damage total as a positive sum by negating each result.
				// A hit counts as overkill once that total reaches the target's HP.
				app.dam_keep_tbl[(int)app.Attack_Target] += app.btl_damage_point * -1;
				if ((int)app.btl_chr_hp[(int)app.Attack_Target] <= app.dam_keep_tbl[(int)app.Attack_Target])
				{
					app.over_kill_num[(int)app.Attack_Target] += 1;
				}
				if (!app.btl_auto_flg && app.sys_save[22] == 1)
				{
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = 10;
				}
				app.dam_draw_position++;
				// The damage label position cycles through 0 to 6 so that hits in a row do not
				// overlap.
				if (app.dam_draw_position >= 7)
				{
					app.dam_draw_position = 0;
				}
			}
		}
		else if (app.sys_save[22] == 1 && !app.btl_auto_flg)
		{
			// When effects are shown, one effect is requested for each filled target slot (-1
			// means the slot is empty), timed by that target's own request wait.
			for (int i = 0; i < app.tag_set_idx_max; i++)
			{
				if (app.btl_tag_set_tbl[i] != -1)
				{
					array[0] = 0;
					array[1] = 0;
					array[2] = 0;
					this.efe_pos_set(app, (int)app.btl_tag_set_tbl[i], 0, array);
					num = -1;
					num4 = (int)this.item_effect_no_tbl[(int)app.have_item_list[i_idx]][0];
					// When revival_cancel_flg is set and the item has either of the masked effect
					// bits, effect 306 is used and the cancel message is logged.
					if (app.revival_cancel_flg && (this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][2] & 33554464) != 0)
					{
						num4 = 306;
						if (gameSystem.japan)
						{
							this.btl_msg_log_set2(app, "リヴァイブレイクフィールドにより気絶回復効果が破棄された！", 75);
						}
						else
						{
							this.btl_msg_log_set2(app, "Revive effects were nullified!", 75);
						}
					}
					// A negative effect id is still requested, as its absolute value, but only for
					// the first target slot. Other slots with a negative id get no effect, and
					// battle_efe_idx keeps its last value.
					if (num4 >= 0 || i == 0)
					{
						num = this.effect_request(this.abs(app, num4), array[0], array[1], array[2], (int)(app.btl_tag_set_tbl[i] + 1), app.btl_req_wait_time[(int)app.btl_tag_set_tbl[i]], this.btl_efe_size_get(app, (int)app.btl_tag_set_tbl[i]), this.tag_pos_vec_get(app, (int)app.btl_act_que_tbl[0]), this.tag_pos_vec_get(app, (int)app.btl_tag_set_tbl[i]));
					}
					if (num != -1)
					{
						app.battle_efe_idx = (short)num;
					}
					app.skl_effect_on = true;
					app.ambient_light_chg_tim = 10;
				}
			}
			app.not_flip_cnt = 3;
		}
		if (gameSystem.japan)
		{
			this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
		}
		else
		{
			this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.have_item_list[i_idx]], string.Empty, -1);
		}
		// Each item use adds 5 to the skill gauge of the actor's character.
		this.bskill_gauge_add(app, (int)app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], 5);
	}
	/// <summary>
	/// Unlocks element-line skills for battle slot idx in element h_zoku, which must be 0, 1 or 2.
	/// Element 0 covers skills 0 to 19, element 1 covers 20 to 39, and element 2 covers 40 to 59. A
	/// skill unlocks when its column 6 level is zero or more and at most the stored element level
	/// plus one. Its learned bit (skill index + 1) must also still be clear.
	/// </summary>
	private void magic_master_chk(gameSystem.GameLib app, int idx, int h_zoku)
	{
		int num;
		int num2;
		int num3;
		int num4;
		int num6;
		int[][] array = new int[][]
		{
			new int[]
			{
				0,
				20
			},
			new int[]
			{
				20,
				40
			},
			new int[]
			{
				40,
				60
			}
		};
		num4 = (int)app.scr_hensu[269 + idx];
		for (num = array[h_zoku][0]; num < array[h_zoku][1]; num++)
		{
			if ((int)this.skill_data_tbl[num][6] >= 0 && (int)this.skill_data_tbl[num][6] <= (int)app.scr_hensu[896 + num4 + h_zoku * 8] + 1 && this.sint_bit_get(app, app.scr_hensu, 626 + num4 * 15, 15, num + 1) == 0)
			{
				this.sint_bit_set(app, app.scr_hensu, 626 + num4 * 15, 15, num + 1, 1);
				// Only player slots get a new-skill entry, and at most 30 entries are kept per
				// slot. The learned bit is set either way.
				if (idx < app.btl_ply_max)
				{
					num6 = this.now_get_skill_max(app, idx);
					if (num6 < 30)
					{
						app.btl_get_skill[idx][num6] = (short)(num + 1);
					}
				}
			}
		}
		// Special skills need all three element levels to reach their special_skill_lv thresholds.
		// Their learned bits come after the 60 element skills, at special index + 61.
		for (num = 0; num < this.special_skill_lv.Length; num++)
		{
			num2 = 0;
			for (num3 = 0; num3 < 3; num3++)
			{
				if ((int)this.special_skill_lv[num][num3] <= (int)app.scr_hensu[896 + num4 + num3 * 8] + 1)
				{
					num2++;
				}
			}
			if (num2 == 3 && this.sint_bit_get(app, app.scr_hensu, 626 + num4 * 15, 15, num + 60 + 1) == 0)
			{
				this.sint_bit_set(app, app.scr_hensu, 626 + num4 * 15, 15, num + 60 + 1, 1);
				num6 = this.now_get_skill_max(app, idx);
				if (num6 < 30)
				{
					app.btl_get_skill[idx][num6] = (short)(num + 60 + 1);
				}
			}
		}
	}
	/// <summary>
	/// Empties the new-skill lists for 5 slots of 30 entries each, along with their indexes.
	/// </summary>
	private void get_skill_tbl_clear(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++)
		{
			app.get_skill_tbl_idx[i] = 0;
			for (int j = 0; j < 30; j++)
			{
				app.btl_get_skill[i][j] = 0;
			}
		}
	}
	/// <summary>
	/// Draws num minus-sign sprites leftward from x. img_no 0 uses scale 50 with 11-pixel spacing,
	/// and img_no 1 uses scale 40 with 14-pixel spacing. For example, img_no 1 with num 3 draws at
	/// x, x-14 and x-28.
	/// </summary>
	private void minus_draw(gameSystem.GameLib app, int x, int y, int num, int col, int img_no)
	{
		int[] array = new int[]
		{
			11,
			14
		};
		int[] array2 = new int[]
		{
			50,
			40
		};
		this.minus_draw_sub(app, x, y, num, col, img_no, array2[img_no], array[img_no]);
	}
	private void minus_draw_sub(gameSystem.GameLib app, int x, int y, int num, int col, int img_no, int scale, int img_size)
	{
		int num2;
		// col 0 to 5 picks sprites spaced 15 apart, from 144 to 219.
		int[] array2 = new int[]
		{
			144,
			159,
			174,
			189,
			204,
			219
		};
		for (num2 = 0; num2 < num; num2++)
		{
			this.draw_ptn_sub(app, (int)array2[col], x - img_size * num2, y, scale, scale, 0);
		}
	}
	/// <summary>
	/// Returns 1 once level lv has reached its cap, otherwise 0. Mode 0 uses a fixed cap of 99.
	/// Modes 1 to 3 read the character's cap from scr_hensu[466 + chr + (mode - 1) * 8]. For
	/// example, with a cap of 40, lv 40 returns 1 and lv 39 returns 0.
	/// </summary>
	private int lv_up_cap_chk(gameSystem.GameLib app, int chr, int lv, int mode)
	{
		int result = 0;
		if (mode != 0)
		{
			if ((int)app.scr_hensu[466 + chr + (mode - 1) * 8] <= lv)
			{
				result = 1;
			}
		}
		else if (lv >= 99)
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Unlocks weapon skills for one character. In mode 2, idx is already a character index. In
	/// other modes it is a battle slot and is mapped through scr_hensu[269 + idx]. Only mode 0 adds
	/// entries to the new-skill list.
	/// </summary>
	private void bskill_master_chk(gameSystem.GameLib app, int idx, int mode)
	{
		int num;
		int num2;
		int num3;
		int num4;
		if (mode == 2)
		{
			num4 = idx;
		}
		else
		{
			num4 = (int)app.scr_hensu[269 + idx];
		}
		int wep_type = this.get_wep_type(app, num4, 0);
		// Each weapon type owns a block of 13 skills starting at 84, capped at 149. Type 4 covers
		// skills 136 to 148, and type 5 or higher gives an empty range.
		num3 = 84 + (wep_type + 1) * 13;
		if (num3 > 149)
		{
			num3 = 149;
		}
		for (num = 84 + wep_type * 13; num < num3; num++)
		{
			// The unlock test uses the same level value at scr_hensu[770 + chr] that exp_dat_set
			// advances, plus one, against column 6 of the skill.
			if ((int)app.scr_hensu[770 + num4] + 1 >= (int)this.skill_data_tbl[num][6] && this.sint_bit_get(app, app.scr_hensu, 626 + num4 * 15, 15, num + 1) == 0)
			{
				this.sint_bit_set(app, app.scr_hensu, 626 + num4 * 15, 15, num + 1, 1);
				if (mode == 0)
				{
					num2 = this.now_get_skill_max(app, idx);
					if (num2 < 30)
					{
						app.btl_get_skill[idx][num2] = (short)(num + 1);
					}
				}
			}
		}
	}
	/// <summary>
	/// Spends the element points stored at 442 + chr + h_zoku * 8 against the ply_next_skill_lv
	/// thresholds and returns cnt plus the number of levels gained. cnt is the number of levels
	/// already pending, so thresholds are read from the stored level plus cnt.
	/// </summary>
	private int magic_lv_up_chk(gameSystem.GameLib app, int chr, int h_zoku, int cnt, int mode)
	{
		while ((int)app.scr_hensu[442 + chr + h_zoku * 8] >= (int)this.ply_next_skill_lv[(int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt])
		{
			// The cap is checked both before and after each level is spent. Reaching level 99 or
			// the lv_up_cap_chk cap clears the leftover points, so they do not pile up past the
			// cap.
			if ((int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
			{
				app.scr_hensu[442 + chr + h_zoku * 8] = 0;
				break;
			}
			app.scr_hensu[442 + chr + h_zoku * 8] -= this.ply_next_skill_lv[(int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt];
			cnt++;
			if ((int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1 >= 99 || this.lv_up_cap_chk(app, chr, (int)app.scr_hensu[896 + chr + h_zoku * 8] + cnt + 1, mode) != 0)
			{
				app.scr_hensu[442 + chr + h_zoku * 8] = 0;
				break;
			}
		}
		return cnt;
	}
	/// <summary>
	/// Gives num rounds of element points to battle slot i. This runs only if the value at 394 +
	/// chr * 2 is positive and flag bit 524288 is clear. Each of the four slots at 864 to 867 + chr
	/// * 4 names an element, with -1 meaning empty. Slot k uses cap mode k and totals its pending
	/// levels in lvup_cnt[k][i].
	/// </summary>
	private void skl_point_dat_set(gameSystem.GameLib app, int i, int num)
	{
		int num2;
		int num4;
		num2 = (int)app.scr_hensu[269 + i];
		if (this.sint_get(app, app.scr_hensu, 394 + num2 * 2) > 0 && (app.btl_chr_flg[i] & 524288) == 0)
		{
			int num6 = -1;
			int num9 = num6;
			int num8 = num6;
			int num7 = num6;
			int num3 = num6;
			if (app.scr_hensu[864 + num2 * 4] != -1)
			{
				num3 = (int)app.scr_hensu[864 + num2 * 4];
			}
			if (app.scr_hensu[865 + num2 * 4] != -1)
			{
				num7 = (int)app.scr_hensu[865 + num2 * 4];
			}
			if (app.scr_hensu[866 + num2 * 4] != -1)
			{
				num8 = (int)app.scr_hensu[866 + num2 * 4];
			}
			if (app.scr_hensu[867 + num2 * 4] != -1)
			{
				num9 = (int)app.scr_hensu[867 + num2 * 4];
			}
			// Slots are handled 3, 2, 1, then 0. When a slot shares an element with slot 0, slot
			// 0's pending levels are added to its own. This makes both slots count from the same
			// projected level.
			for (int j = 0; j < num; j++)
			{
				if (num9 != -1)
				{
					num4 = (int)app.lvup_cnt[3][i];
					if (num9 == num3)
					{
						num4 = (int)(app.lvup_cnt[3][i] + app.lvup_cnt[0][i]);
					}
					if (this.lv_up_cap_chk(app, num2, (int)app.scr_hensu[896 + num2 + num9 * 8] + num4 + 1, 3) == 0)
					{
						app.scr_hensu[442 + num2 + num9 * 8] += 1;
						// Only the levels gained by this call are added back, by subtracting the
						// pending count passed in.
						app.lvup_cnt[3][i] += (sbyte)(this.magic_lv_up_chk(app, num2, num9, num4, 3) - num4);
					}
				}
				if (num8 != -1)
				{
					num4 = (int)app.lvup_cnt[2][i];
					if (num8 == num3)
					{
						num4 = (int)(app.lvup_cnt[2][i] + app.lvup_cnt[0][i]);
					}
					if (this.lv_up_cap_chk(app, num2, (int)app.scr_hensu[896 + num2 + num8 * 8] + num4 + 1, 2) == 0)
					{
						app.scr_hensu[442 + num2 + num8 * 8] += 1;
						app.lvup_cnt[2][i] += (sbyte)(this.magic_lv_up_chk(app, num2, num8, num4, 2) - num4);
					}
				}
				if (num7 != -1)
				{
					num4 = (int)app.lvup_cnt[1][i];
					if (num7 == num3)
					{
						num4 = (int)(app.lvup_cnt[1][i] + app.lvup_cnt[0][i]);
					}
					if (this.lv_up_cap_chk(app, num2, (int)app.scr_hensu[896 + num2 + num7 * 8] + num4 + 1, 1) == 0)
					{
						app.scr_hensu[442 + num2 + num7 * 8] += 1;
						app.lvup_cnt[1][i] += (sbyte)(this.magic_lv_up_chk(app, num2, num7, num4, 1) - num4);
					}
				}
				if (num3 != -1)
				{
					// Slot 0 adds the pending levels of just the first later slot (1, then 2, then
					// 3) whose element matches its own.
					num4 = (int)app.lvup_cnt[0][i];
					if (num3 == num7)
					{
						num4 = (int)(app.lvup_cnt[0][i] + app.lvup_cnt[1][i]);
					}
					else if (num3 == num8)
					{
						num4 = (int)(app.lvup_cnt[0][i] + app.lvup_cnt[2][i]);
					}
					else if (num3 == num9)
					{
						num4 = (int)(app.lvup_cnt[0][i] + app.lvup_cnt[3][i]);
					}
					if (this.lv_up_cap_chk(app, num2, (int)app.scr_hensu[896 + num2 + num3 * 8] + num4 + 1, 0) == 0)
					{
						app.scr_hensu[442 + num2 + num3 * 8] += 1;
						app.lvup_cnt[0][i] += (sbyte)(this.magic_lv_up_chk(app, num2, num3, num4, 0) - num4);
					}
				}
			}
		}
	}
	/// <summary>
	/// Subtracts num experience from the remaining-to-next counter at 778 + chr * 2 and returns the
	/// number of levels gained, which are also added to lvup_cnt[0][i]. It makes no change when the
	/// value at 394 + chr * 2 is not positive or flag bit 524288 is set.
	/// </summary>
	private int exp_dat_set(gameSystem.GameLib app, int i, int num)
	{
		int num2;
		int num3 = 0;
		num2 = (int)app.scr_hensu[269 + i];
		if (this.sint_get(app, app.scr_hensu, 394 + num2 * 2) > 0 && (app.btl_chr_flg[i] & 524288) == 0)
		{
			this.sint_add(app, app.scr_hensu, 778 + num2 * 2, -num);
			while (this.sint_get(app, app.scr_hensu, 778 + num2 * 2) <= 0)
			{
				// Levels stop at 998, and the remaining counter is set to 0 there.
				if ((int)app.scr_hensu[770 + num2] + (int)app.lvup_cnt[0][i] >= 998)
				{
					this.sint_set(app, app.scr_hensu, 778 + num2 * 2, 0);
					break;
				}
				app.lvup_cnt[0][i] += 1;
				// Projected levels below 98 read ply_next_lv. From 98 on, one ply_next_lv2 entry
				// covers each block of 100 levels, at (level - 99) / 100 clamped to the table.
				// Level 250, for example, uses entry 1.
				if ((int)app.scr_hensu[770 + num2] + (int)app.lvup_cnt[0][i] < 98)
				{
					this.sint_add(app, app.scr_hensu, 778 + num2 * 2, this.ply_next_lv[(int)app.scr_hensu[770 + num2] + (int)app.lvup_cnt[0][i]]);
				}
				else
				{
					int num5 = ((int)app.scr_hensu[770 + num2] + (int)app.lvup_cnt[0][i] - 99) / 100;
					if (num5 < 0)
					{
						num5 = 0;
					}
					else if (num5 >= this.ply_next_lv2.Length)
					{
						num5 = this.ply_next_lv2.Length - 1;
					}
					this.sint_add(app, app.scr_hensu, 778 + num2 * 2, this.ply_next_lv2[num5]);
				}
				num3++;
			}
		}
		return num3;
	}
	/// <summary>
	/// Counts status icons. Mode 0 counts the four two-bit groups 17, 34, 68 and 136, each once
	/// even if both of its bits are set, so the result is 0 to 4. Other modes count how many of the
	/// nine single bits listed below are set, so the result is 0 to 9.
	/// </summary>
	private int st_icon_draw_num_get(gameSystem.GameLib app, int stat, int mode)
	{
		int num = 0;
		int num2;
		int num3;
		int[] array = new int[]
		{
			512,
			1024,
			2048,
			8192,
			4096,
			65536,
			256,
			32768,
			16384
		};
		if (mode == 0)
		{
			if ((stat & 17) != 0)
			{
				num++;
			}
			if ((stat & 34) != 0)
			{
				num++;
			}
			if ((stat & 68) != 0)
			{
				num++;
			}
			if ((stat & 136) != 0)
			{
				num++;
			}
		}
		else
		{
			num3 = array.Length;
			for (num2 = 0; num2 < num3; num2++)
			{
				if ((stat & array[num2]) != 0)
				{
					num++;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// Draws status icons over each enemy slot. Mode 0 draws for living enemies. Other modes draw
	/// while stat_icon_draw_time for that enemy is nonzero, and each call lowers it by one.
	/// </summary>
	private void btl_stat_ptn_draw(gameSystem.GameLib app, int mode)
	{
		int num;
		int num2;
		int num3;
		int num4;
		int num5;
		int num6;
		int num7;
		int num8;
		int num9;
		int num10;
		int num11;
		int num12;
		int num13 = 0;
		int[] array = new int[]
		{
			512,
			1024,
			2048,
			8192,
			4096,
			65536,
			256,
			32768,
			16384
		};
		short[] array2 = new short[]
		{
			253,
			255,
			257,
			259,
			261,
			263,
			254,
			265,
			256
		};
		sbyte[] array3 = new sbyte[]
		{
			11,
			22,
			33,
			44,
			55,
			66,
			77,
			88,
			99
		};
		// Left offsets for the paired icons, chosen by group count: 1 or 3 groups use 23, and 2 or
		// 4 use 45.
		short[] array4 = new short[]
		{
			23,
			45,
			23,
			45
		};
		for (num8 = app.btl_ply_max; num8 < app.btl_chr_max; num8++)
		{
			if ((mode == 0 && (int)app.btl_chr_hp[num8] > 0) || (mode != 0 && num8 >= app.btl_ply_max && app.stat_icon_draw_time[num8 - app.btl_ply_max] != 0))
			{
				num4 = (int)app.btl_chr_down_x[num8];
				// The anchor is raised by the depth offset and the scaled height plus 20, kept no
				// higher than y 85, then moved down 12.
				num5 = (int)app.btl_chr_down_y[num8] - (int)(app.btl_chr_pos_ofsz[num8] * 90f);
				if (app.btl_emy_no[num8 - app.btl_ply_max] == 3 || app.btl_emy_no[num8 - app.btl_ply_max] == 4)
				{
					num4 += 80;
				}
				num7 = 0;
				num5 = num5 - ((int)app.btl_chr_height[num8] * this.chr_draw_rate_get(app, num8) / 100 + 20) - num7;
				if (num5 < 85)
				{
					num5 = 85;
				}
				num5 += 12;
				num11 = 0;
				if (num8 >= app.btl_ply_max)
				{
					num11 = this.st_icon_draw_num_get(app, (int)app.btl_chr_stat[num8], 0);
					num12 = this.st_icon_draw_num_get(app, (int)app.btl_chr_stat[num8], 1);
					num13 = 0;
					num10 = 0;
					// The paired-icon grid moves down 30 pixels when a row of single icons or a
					// flag icon will be drawn above it.
					if (num12 != 0 || (app.btl_chr_flg2[num8] & 16384) != 0 || (app.btl_chr_flg[num8] & 1077952512) != 0 || (app.btl_chr_flg2[num8] & 65536) != 0)
					{
						num10 = 30;
					}
					// Each group draws three sprites: a base sprite, a sprite 131 plus the
					// absolute amount / 25 (for example, -50 gives 133), and an arrow. The group's
					// higher bit selects sprite 247 and flips the bob. sysTim & 6 moves the arrow
					// 0 to 6 pixels. num11 is at least 1 inside these branches, so num11 - 1 is a
					// valid index.
					if ((app.btl_chr_stat[num8] & 17) != 0)
					{
						num9 = 1;
						num6 = 248;
						if ((app.btl_chr_stat[num8] & 16) != 0)
						{
							num6 = 247;
							num9 = -1;
						}
						this.draw_ptn_sub(app, 239, num4 - (int)array4[num11 - 1], num5 + num10, 72, 72, 0);
						this.draw_ptn_sub(app, 131 + this.abs(app, app.btl_chr_add_agl[num8] / 25), num4 - (int)array4[num11 - 1] + 15, num5 + num10 - 1, 40, 40, 0);
						this.draw_ptn_sub(app, num6, num4 - (int)array4[num11 - 1] + 28, num5 + num10 - 3 * num9 + (app.sysTim & 6) * num9, 72, 72, 0);
						num13++;
					}
					if ((app.btl_chr_stat[num8] & 34) != 0)
					{
						num9 = 1;
						num6 = 248;
						if ((app.btl_chr_stat[num8] & 32) != 0)
						{
							num6 = 247;
							num9 = -1;
						}
						this.draw_ptn_sub(app, 240, num4 - (int)array4[num11 - 1] + num13 * 43, num5 + num10, 72, 72, 0);
						this.draw_ptn_sub(app, 131 + this.abs(app, app.btl_chr_add_str[num8] / 25), num4 - (int)array4[num11 - 1] + 15 + num13 * 43, num5 + num10 - 1, 40, 40, 0);
						this.draw_ptn_sub(app, num6, num4 - (int)array4[num11 - 1] + num13 * 43 + 28, num5 + num10 - 3 * num9 + (app.sysTim & 6) * num9, 72, 72, 0);
						num13++;
					}
					if ((app.btl_chr_stat[num8] & 68) != 0)
					{
						num9 = 1;
						num6 = 248;
						if ((app.btl_chr_stat[num8] & 64) != 0)
						{
							num6 = 247;
							num9 = -1;
						}
						// The third and fourth groups go on a grid of two columns 43 pixels apart.
						// The row drops 22 pixels once two groups are already drawn.
						num3 = 0;
						if (num13 >= 2)
						{
							num3 = 22;
						}
						this.draw_ptn_sub(app, 241, num4 - (int)array4[num11 - 1] + num13 % 2 * 43, num5 + num10 + num3, 72, 72, 0);
						this.draw_ptn_sub(app, 131 + this.abs(app, app.btl_chr_add_def[num8] / 25), num4 - (int)array4[num11 - 1] + 15 + num13 % 2 * 43, num5 + num10 + num3 - 1, 40, 40, 0);
						this.draw_ptn_sub(app, num6, num4 - (int)array4[num11 - 1] + num13 % 2 * 43 + 28, num5 + num10 + num3 - 3 * num9 + (app.sysTim & 6) * num9, 72, 72, 0);
						num13++;
					}
					if ((app.btl_chr_stat[num8] & 136) != 0)
					{
						num9 = 1;
						num6 = 248;
						if ((app.btl_chr_stat[num8] & 128) != 0)
						{
							num6 = 247;
							num9 = -1;
						}
						num3 = 0;
						if (num13 >= 2)
						{
							num3 = 22;
						}
						this.draw_ptn_sub(app, 242, num4 - (int)array4[num11 - 1] + num13 % 2 * 43, num5 + num10 + num3, 72, 72, 0);
						this.draw_ptn_sub(app, 131 + this.abs(app, app.btl_chr_add_mnd[num8] / 25), num4 - (int)array4[num11 - 1] + 15 + num13 % 2 * 43, num5 + num10 + num3 - 1, 40, 40, 0);
						this.draw_ptn_sub(app, num6, num4 - (int)array4[num11 - 1] + num13 % 2 * 43 + 28, num5 + num10 + num3 - 3 * num9 + (app.sysTim & 6) * num9, 72, 72, 0);
						num13++;
					}
					num6 = 0;
					num2 = array.Length;
					num7 = 0;
					// The single-icon count is held between 1 and 6 for its array3 left offset,
					// which is 11 pixels per icon. The icons themselves are placed 22 pixels
					// apart.
					if (num12 == 0)
					{
						num12 = 1;
					}
					else if (num12 > 6)
					{
						num12 = 6;
					}
					for (num = 0; num < num2; num++)
					{
						if ((app.btl_chr_stat[num8] & array[num]) != 0 && (int)array2[num] != -1)
						{
							this.draw_ptn_sub(app, (int)array2[num], num4 - (int)array3[num12 - 1] + num6 * 22, num5 + 5, 50, 50, 0);
							num7++;
							num6++;
						}
					}
					// One more flag icon, 424 or 425, goes after the single icons, with 424 taking
					// precedence.
					if ((app.btl_chr_flg[num8] & 1077952512) != 0 || (app.btl_chr_flg2[num8] & 65536) != 0)
					{
						this.draw_ptn_sub(app, 424, num4 - (int)array3[num12 - 1] + num6 * 22, num5 + 5, 50, 50, 0);
					}
					else if ((app.btl_chr_flg2[num8] & 16384) != 0)
					{
						this.draw_ptn_sub(app, 425, num4 - (int)array3[num12 - 1] + num6 * 22, num5 + 5, 50, 50, 0);
					}
					if (mode != 0 && app.stat_icon_draw_time[num8 - app.btl_ply_max] != 0)
					{
						app.stat_icon_draw_time[num8 - app.btl_ply_max]--;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns 1 if slot idx can be a target of the current skill or item. The target must be
	/// alive, unless the skill type in column 8 is 22 or 94 or an item with data column 2 equal to
	/// 26 is in use. A column 11 or 12 value of -6 rules out the actor. The masked flags rule out
	/// skills of column 2 type 6 or 7 and column 3 type 17 or 18.
	/// </summary>
	private int zen_tag_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if ((int)app.btl_chr_hp[idx] > 0 || (int)this.skill_data_tbl[app.skillIdxSta][8] == 22 || (int)this.skill_data_tbl[app.skillIdxSta][8] == 94 || (app.btl_com_dat == 3 && (int)this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 26))
		{
			if (((int)this.skill_data_tbl[app.skillIdxSta][11] != -6 && (int)this.skill_data_tbl[app.skillIdxSta][12] != -6) || idx != (int)app.btl_act_que_tbl[0])
			{
				if ((app.btl_chr_flg[idx] & 17301504) == 0 || ((int)this.skill_data_tbl[app.skillIdxSta][2] != 7 && (int)this.skill_data_tbl[app.skillIdxSta][2] != 6 && (int)this.skill_data_tbl[app.skillIdxSta][3] != 17 && (int)this.skill_data_tbl[app.skillIdxSta][3] != 18))
				{
					if (app.skillIdxSta < 149)
					{
						// For skills below 149 whose column 3 is in this set, or that pair column
						// 2 value 1 with column 3 value 15, the actor is excluded unless column 2
						// is 7.
						if ((int)this.skill_data_tbl[app.skillIdxSta][3] == 16 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 10 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 7 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 14 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 12 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 5 || ((int)this.skill_data_tbl[app.skillIdxSta][2] == 1 && (int)this.skill_data_tbl[app.skillIdxSta][3] == 15))
						{
							if ((int)this.skill_data_tbl[app.skillIdxSta][2] == 7 || idx != (int)app.btl_act_que_tbl[0])
							{
								result = 1;
							}
						}
						else
						{
							result = 1;
						}
					}
					else
					{
						result = 1;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Ages one status counter for slot idx and may clear the status. It returns 1 when the status
	/// is cleared. A max count of 99 stops the counter from counting up.
	/// </summary>
	private int stat_counter_reset(gameSystem.GameLib app, int idx, int cnt_flg, int stat_flg, int mode)
	{
		int num;
		int num2;
		int result = 0;
		num = -1;
		if ((int)app.btl_stat_chk_max_cnt[idx][cnt_flg] != 99)
		{
			app.btl_chr_stat_counter[idx][cnt_flg] += 1;
		}
		if ((int)app.btl_chr_stat_counter[idx][cnt_flg] >= (int)app.btl_stat_chk_start_cnt[idx][cnt_flg])
		{
			// Once the counter reaches its start count, the chance of keeping the status falls in
			// equal steps. With start 2 and max 3, the step is 50. The status then stays with a
			// 50% chance at counter 2 and is always cleared at 3. Keep chances of 95 or more
			// become 100.
			num2 = 100 / ((int)app.btl_stat_chk_max_cnt[idx][cnt_flg] - (int)app.btl_stat_chk_start_cnt[idx][cnt_flg] + 1);
			num = 100 - ((int)app.btl_chr_stat_counter[idx][cnt_flg] + 1 - (int)app.btl_stat_chk_start_cnt[idx][cnt_flg]) * num2;
			if (num >= 95)
			{
				num = 100;
			}
		}
		// NextRandom % 100 + 1 gives a roll of 1 to 100, and the status clears when the roll is
		// above the keep chance. Mode 0 clears through btl_statu_reset, and modes 1 to 3 clear the
		// bits from btl_chr_flg, btl_chr_flg2 or btl_chr_flg3.
		if (num != -1 && this.NextRandom(app) % 100 + 1 > num)
		{
			if (mode == 0)
			{
				this.btl_statu_reset(app, idx, stat_flg);
			}
			else if (mode == 1)
			{
				app.btl_chr_flg[idx] &= ~stat_flg;
			}
			else if (mode == 2)
			{
				app.btl_chr_flg2[idx] &= ~stat_flg;
			}
			else if (mode == 3)
			{
				app.btl_chr_flg3[idx] &= ~stat_flg;
			}
			this.stat_counter_set(app, idx, cnt_flg, 0, 0);
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Returns 1 unless bit 64 of btl_chr_flg3 is set. When bit 32 is set, it succeeds only on a 25
	/// in 100 roll.
	/// </summary>
	private int fusegu_off_chk(gameSystem.GameLib app, int idx)
	{
		int result = 0;
		if ((app.btl_chr_flg3[idx] & 64) == 0 && ((app.btl_chr_flg3[idx] & 32) == 0 || (int)(this.NextRandom(app) % 100) < 25))
		{
			result = 1;
		}
		return result;
	}
	/// <summary>
	/// Returns 1 if slot idx is alive and has a queued damage request that has an entry in column
	/// 3, has 0 in column 4, and has a negative count.
	/// </summary>
	private int dam_draw_now_chk(gameSystem.GameLib app, int idx, int mode)
	{
		int num;
		int result = 0;
		if ((int)app.btl_chr_hp[idx] <= 0)
		{
			return 0;
		}
		for (num = 0; num < app.dam_req_idx_max; num++)
		{
			if ((int)app.req_dam_tbl[num][0] == idx && (int)app.req_dam_tbl[num][3] != -1 && (int)app.req_dam_tbl[num][4] == 0 && (int)app.req_dam_tbl_num[num] < 0)
			{
				result = 1;
				break;
			}
		}
		return result;
	}
	private void stat_counter_set(gameSystem.GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time)
	{
		this.stat_counter_set_sub(app, idx, cnt_idx, chk_start_time, chk_end_time, 0);
	}
	/// <summary>
	/// Resets the counter for slot idx and stores its start and max counts. For enemy slots with
	/// mode 0 and counter index 7 or below, other than 1, any nonzero count is forced to 2 when
	/// btl_esc_flg is false. When btl_esc_flg is true and the masked flg2 bits are set, it is
	/// forced to 3 instead. Zero counts stay zero.
	/// </summary>
	private void stat_counter_set_sub(gameSystem.GameLib app, int idx, int cnt_idx, int chk_start_time, int chk_end_time, int mode)
	{
		if (idx >= app.btl_ply_max && cnt_idx != 1 && cnt_idx != 16384 && cnt_idx <= 7 && mode == 0)
		{
			if (!app.btl_esc_flg)
			{
				if (chk_start_time != 0)
				{
					chk_start_time = 2;
				}
				if (chk_end_time != 0)
				{
					chk_end_time = 2;
				}
			}
			else if ((app.btl_chr_flg2[idx] & 541065216) != 0)
			{
				if (chk_start_time != 0)
				{
					chk_start_time = 3;
				}
				if (chk_end_time != 0)
				{
					chk_end_time = 3;
				}
			}
		}
		app.btl_chr_stat_counter[idx][cnt_idx] = 0;
		app.btl_stat_chk_start_cnt[idx][cnt_idx] = (sbyte)chk_start_time;
		app.btl_stat_chk_max_cnt[idx][cnt_idx] = (sbyte)chk_end_time;
	}
}
