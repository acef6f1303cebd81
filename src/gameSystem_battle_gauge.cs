/*
 * Battle-side helpers for the game system. They cover item stock counts and their name and
 * category lookups, the split of a skill's stored damage point into per-target drain/heal numbers,
 * and the two gauges. One gauge is shared and capped at 113; the other is per character and capped
 * at 900. The rest are equipment checks that read the character id from scr_hensu[269 + slot] and
 * weapon or armor ids from scr_hensu[530/538 + id], the normal-attack damage modifiers, and the
 * follow-up damage, sound and lunge requests queued for linked attackers. Most state lives in the
 * shared GameLib fields (scr_hensu, scr_flg, btl_* tables).
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Adds (flg 1), removes (flg 0) or only tests (flg 2) item stock, kept in one scr_flg byte per
	/// item and capped at 99. Ids of 379 and up use the table at 530, offset by 379; lower ids use
	/// the table at 590. Returns 1 if stock remains, or for flg 2 only if stock is at least
	/// item_chk_cnt. Callers set item_chk_cnt as the quantity before the call; it is reset to 1 on
	/// exit.
	/// </summary>
	private int item_chk(gameSystem.GameLib app, int num, int flg)
	{
		int num2 = 0;
		// Keeps the id as passed, because num is later replaced by scr_hensu[302] or reduced by
		// 379.
		int num3 = num;
		int result = 1;
		int num4 = 0;
		int num5 = 0;
		int num6 = 590;
		if (flg == 1)
		{
			// With flg 1 and id 0, the id to add comes from scr_hensu[302], which is cleared so
			// the pending value is consumed once.
			if (num == 0)
			{
				num = (int)app.scr_hensu[302];
				app.scr_hensu[302] = 0;
			}
		}
		if (num >= 379)
		{
			num6 = 530;
			num -= 379;
		}
		if (flg == 1)
		{
			if (app.item_chk_cnt > 0)
			{
				// An item is added to the owned list when its stock was zero or the list check
				// fails, but only for ids below 90 or from 379 up.
				if (app.scr_flg[num6 + num] == 0 || this.have_item_list_chk(app, num3) == 0)
				{
					if (num3 < 90 || num3 >= 379)
					{
						this.have_item_list_add(app, num3);
					}
				}
				// The & 255 reads the sbyte as unsigned. For example, stock 95 plus a count of 10
				// gives 105, which is stored as 99.
				int num7 = (int)((app.scr_flg[num6 + num] & 255) + (int)app.item_chk_cnt);
				if (num7 > 99)
				{
					num7 = 99;
				}
				app.scr_flg[num6 + num] = (sbyte)num7;
			}
		}
		else if (flg == 0 && app.item_chk_cnt > 0)
		{
			// If removal takes stock to zero or below, the byte is cleared and, for the same id
			// ranges as above, the owned list is rebuilt.
			int num8 = (int)((app.scr_flg[num6 + num] & 255) - (int)app.item_chk_cnt);
			if (num8 <= 0)
			{
				app.scr_flg[num6 + num] = 0;
				if (num3 < 90 || num3 >= 379)
				{
					this.have_item_list_reset(app);
				}
			}
			else
			{
				if (num8 > 99)
				{
					num8 = 99;
				}
				app.scr_flg[num6 + num] = (sbyte)num8;
			}
		}
		if (flg != 2)
		{
			app.chrMakChk = true;
			if (gameSystem.japan)
			{
				app.code_put_work_str[0] = gameSystem.item_nam_tbl[num3];
			}
			else
			{
				app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[num3];
			}
			// num4 ends as the number of leading item_base_tbl entries not greater than the id.
			// That gives the category, and the entry at num4 - 1 is its base.
			for (int i = 0; i < 5; i++)
			{
				if (num3 < (int)this.item_base_tbl[i])
				{
					break;
				}
				num4 = i + 1;
			}
			// Packs category index and offset within it. For example, category 2 with offset 7
			// gives (2 << 8) | 7 = 519.
			app.scr_hensu[288] = (short)(num4 - 1 << 8 | num3 - (int)this.item_base_tbl[num4 - 1]);
		}
		if (app.scr_flg[num6 + num] >= 99)
		{
			num5 = 2;
		}
		else if (app.scr_flg[num6 + num] > 0)
		{
			num5 = 1;
		}
		else
		{
			result = 0;
		}
		num2 = (int)app.scr_flg[num6 + num];
		if (flg == 2 && num2 < (int)app.item_chk_cnt)
		{
			result = 0;
		}
		// scr_flg[2] reports the level: 2 when full (99), 1 when some stock remains, 0 when empty.
		app.scr_flg[2] = (sbyte)num5;
		app.item_chk_cnt = 1;
		return result;
	}

	private void draw_item_bar_sub(gameSystem.GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
	{
	}

	private void cur_disp(gameSystem.GameLib app, int x, int y, int wh, int ht, int mode)
	{
	}

	private int drain_heal_efe_get(int skl_idx)
	{
		int result = 12;
		return result;
	}

	private void stat_chg_draw(gameSystem.GameLib app, int idx, int damage)
	{
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		app.btl_pha = 32;
		// Negated, so a negative stored damage point becomes a positive amount to draw.
		int num4 = -1 * (int)app.btl_damage_point;
		if ((int)this.skill_data_tbl[app.skillIdxSta][8] == 25)
		{
			app.Attack_Target = app.btl_act_que_tbl[0];
			if ((int)this.skill_data_tbl[app.skillIdxSta][11] >= 4)
			{
				num = 0;
				int num5 = (int)app.btl_ply_max;
				num2 = 0;
				int num6 = 0;
				num3 = this.living_chr_get(app, 0);
				// When the acting slot is an enemy slot, the loop covers the enemy range
				// btl_ply_max..btl_chr_max and divides by the living count for that side.
				if (app.btl_act_que_tbl[0] >= app.btl_ply_max)
				{
					num = (int)app.btl_ply_max;
					num5 = (int)app.btl_chr_max;
					num3 = this.living_chr_get(app, 1);
				}
				while (num < num5)
				{
					int num7 = num;
					num6 = 0;
					// A reflected target is redirected onto the actor. Each reflection adds 10 to
					// the draw delay, so several reflections play one after another.
					if (this.reflect_chk(app, idx, 1) != 0 && num != (int)app.btl_act_que_tbl[0] && app.btl_com_dat == 2)
					{
						app.btl_ref_draw_time[num7] = 6;
						num7 = (int)app.btl_act_que_tbl[0];
						num2 += 10;
						num6 = num2;
					}
					if (app.btl_chr_hp[num7] > 0)
					{
						if ((app.btl_chr_flg[num7] & 524288) == 0)
						{
							if (!app.btl_auto_flg && app.sys_save[22] == 1)
							{
								int[] array = new int[3];
								this.efe_pos_set(app, num7, 0, array);
								app.battle_efe_idx = (short)this.effect_request(this.drain_heal_efe_get((int)app.skillIdxSta), array[0], array[1], array[2], num7 + 1, 14 + num6, this.btl_efe_size_get(app, num7), default(Vector3), default(Vector3));
							}
							if (this.ace_shade_chk(app, num7) == 0 && num4 != 0 && (app.btl_chr_flg[num7] & 16777216) == 0)
							{
								if ((int)this.skill_data_tbl[app.skillIdxSta][11] == 5)
								{
									// The amount is shared among the living. For example, 90 over
									// 3 living gives 10 per target for type 5, and 30 otherwise.
									// Type 6 adds a second figure of 30 >> 2 = 7, drawn 10 later.
									// Any share is raised to at least 1.
									int num8 = num4 / 3 / num3;
									if (num8 <= 0)
									{
										num8 = 1;
									}
									this.dam_draw_req(app, num7, num8, 1, 20, 24 + num6);
								}
								else
								{
									int num8 = num4 / num3;
									if (num8 <= 0)
									{
										num8 = 1;
									}
									this.dam_draw_req(app, num7, num8, 0, 20, 24 + num6);
									if ((int)this.skill_data_tbl[app.skillIdxSta][11] == 6)
									{
										num8 = num4 / num3 >> 2;
										if (num8 <= 0)
										{
											num8 = 1;
										}
										this.dam_draw_req(app, num7, num8, 1, 20, 34 + num6);
									}
								}
							}
							else
							{
								this.dam_draw_req(app, num7, 0, 0, 20, 24 + num6);
							}
						}
					}
					num++;
				}
				this.drain_dam_set(app, 18 + (int)app.damage_wait, 1);
			}
		}
		// Clearing the damage point means a second call draws nothing from the same value.
		app.btlaniTime = 0;
		app.btl_damage_point = 0;
	}

	private void tr_gauge_add(gameSystem.GameLib app, int idx, int add)
	{
		// Active only with at least 5 party members and scr_hensu[20] at 160 or more. Positive
		// adds are multiplied by 1 plus the accessory-341 count. For example, add 10 with one
		// match gives +20. The result is clamped to 0..113.
		if (this.player_num_get(app) >= 5 && (int)app.scr_hensu[20] >= 160)
		{
			int num = 1;
			if (add > 0)
			{
				num += this.ace_soubi_chk(app, idx, 341);
			}
			app.scr_hensu[393] += (short)(add * num);
			if ((int)app.scr_hensu[393] > 113)
			{
				app.scr_hensu[393] = 113;
			}
			else if ((int)app.scr_hensu[393] < 0)
			{
				app.scr_hensu[393] = 0;
			}
		}
	}

	private void bskill_gauge_add(gameSystem.GameLib app, int chr, int add)
	{
		// A gauge already at 900 is left untouched.
		if (app.scr_hensu[800 + chr] < 900)
		{
			if (app.btl_jinkei_type == 11)
			{
				// The boosts compound, since each uses the already raised add. For example, 100
				// becomes 125 with formation 11, then 156 with one accessory 322, then 234 with
				// armor 213. The total is clamped at 900.
				add += add / 4;
			}
			add += add * (this.ace_soubi_chk(app, this.btl_narabi_idx_get(app, chr), 322) * 25) / 100;
			add += add * (this.chr_amr_chk(app, this.btl_narabi_idx_get(app, chr), 213) * 50) / 100;
			add += add * (this.ace_soubi_chk(app, this.btl_narabi_idx_get(app, chr), 350) * 50) / 100;
			app.scr_hensu[800 + chr] += (short)add;
			if (app.scr_hensu[800 + chr] > 900)
			{
				app.scr_hensu[800 + chr] = 900;
			}
		}
	}

	private void tr_gauge_draw(gameSystem.GameLib app, int x, int y)
	{
		// These Color values only carry 0–255 channels; they are packed into 0xRRGGBB integers for
		// the gradient call.
		Color linecolor = new Color(255f, 192f, 0f);
		Color fillcolor = new Color(255f, 0f, 0f);
		int num = this.screen_ofx;
		this.fillRectRGB(-this.screen_ofx + x + 4, y + 4, this.screen_width - 8, 15, -1087231337, 0, 1);
		this.__setColor(app, 15260331);
		this._fillRect(-this.screen_ofx + x, y, this.screen_width, 2);
		this._fillRect(-this.screen_ofx + x, y + 19, this.screen_width, 2);
		this._fillRect(-this.screen_ofx + x, y + 2, 2, 17);
		this._fillRect(-this.screen_ofx + x + 193 + num, y + 2, 2, 17);
		this._fillRect(-this.screen_ofx + x + 765 + num, y + 2, 2, 17);
		this._fillRect(this.screen_width - 2, y + 2, 2, 17);
		this.__setColor(app, 0);
		this._fillRect(-this.screen_ofx + x + 2, y + 2, this.screen_width - 4, 2);
		this._fillRect(-this.screen_ofx + x, y + 21, this.screen_width, 2);
		this._fillRect(-this.screen_ofx + x + 2, y + 4, 2, 15);
		this._fillRect(-this.screen_ofx + x + 193 + num + 2, y + 4, 2, 15);
		this._fillRect(-this.screen_ofx + x + 765 + num - 2, y + 4, 2, 15);
		this._fillRect(this.screen_width - 4, y + 4, 2, 15);
		// At full gauge the bar blinks white, 6 frames on and 6 off, following sysTim % 12.
		if ((int)app.scr_hensu[393] == 113 && (int)app.sysTim % 12 < 6)
		{
			linecolor = (fillcolor = new Color(255f, 255f, 255f));
		}
		// Each point is 5 pixels, with one extra at full. So 113 gives 566 pixels, from x+197 to
		// the inner edge of the right divider at x+763.
		int num2 = (int)((float)((int)app.scr_hensu[393]) * 5f);
		if ((int)app.scr_hensu[393] == 113)
		{
			num2++;
		}
		this.fillRectGradationRGB(-this.screen_ofx + x + num + 197, y + 4, num2, 15, (int)linecolor.@r << 16 | (int)linecolor.@g << 8 | (int)linecolor.@b, (int)fillcolor.@r << 16 | (int)fillcolor.@g << 8 | (int)fillcolor.@b, 100, 100, 1);
		this.draw_ptn(app, 47, -this.screen_ofx + x + 22 + num / 2, y + 3);
		this.draw_ptn(app, 48, -this.screen_ofx + x + 868 + num + num / 2, y + 2);
		// Shows a percentage. Any nonzero gauge shows at least 1; for example, 1 point gives 0,
		// which is raised to 1.
		int num3 = (int)app.scr_hensu[393] * 100 / 113;
		if (num3 == 0 && (int)app.scr_hensu[393] != 0)
		{
			num3 = 1;
		}
		this.draw_kazu_img_sub(app, num3, 1, -this.screen_ofx + x + 854 + num + num / 2, y + 3, 50, 42, 0, 0, 11);
	}

	private void bskill_bonus(gameSystem.GameLib app)
	{
		int num = 0;
		// The flag limits the bonus to once until something clears res_bonus_end_flg.
		if (!app.res_bonus_end_flg)
		{
			app.res_bonus_end_flg = true;
			for (int i = 0; i < (int)app.btl_ply_max; i++)
			{
				if (app.btl_chr_hp[i] > 0)
				{
					if ((int)app.btl_chr_turn[i] == 0)
					{
						num++;
					}
				}
			}
			// With btl_short_cut_num of 16 or more, the multiplier becomes 2 no matter how many
			// qualified. Only living members with turn count 0 still receive 50 × multiplier, for
			// example 100 each.
			if ((int)app.btl_short_cut_num >= 16)
			{
				num = 2;
			}
			if (num > 0)
			{
				for (int j = 0; j < (int)app.btl_ply_max; j++)
				{
					if (app.btl_chr_hp[j] > 0)
					{
						if ((int)app.btl_chr_turn[j] == 0)
						{
							// bskill_gauge_add takes a character id, so the slot is mapped through
							// scr_hensu[269 + j].
							this.bskill_gauge_add(app, (int)app.scr_hensu[269 + j], 50 * num);
						}
					}
				}
			}
		}
	}

	private void skl_combo_num_add(gameSystem.GameLib app, int idx)
	{
		// An accessory-344 match adds 3 per hit instead of 1. The counter is capped at 999.
		if (this.ace_soubi_chk(app, idx, 344) != 0)
		{
			app.skl_combo_num += 3;
		}
		else
		{
			app.skl_combo_num += 1;
		}
		if (app.skl_combo_num > 999)
		{
			app.skl_combo_num = 999;
		}
	}

	/// <summary>
	/// Counts party slots up to player_num_get whose equipped weapon id equals item_no.
	/// </summary>
	private int all_chr_wep_chk(gameSystem.GameLib app, int item_no)
	{
		int result = 0;
		for (int i = 0; i < this.player_num_get(app); i++)
		{
			if (this.chr_wep_chk(app, i, item_no) != 0)
			{
				result += 1;
			}
		}
		return result;
	}

	private int chr_wep_chk(gameSystem.GameLib app, int idx, int wep_no)
	{
		int result = 0;
		// Slots at or beyond btl_ply_max return 0 without reading equipment.
		if (idx < (int)app.btl_ply_max && (int)app.scr_hensu[530 + (int)app.scr_hensu[269 + idx]] == wep_no)
		{
			result += 1;
		}
		return result;
	}

	private int all_amr_soubi_chk(gameSystem.GameLib app, int item_no)
	{
		int result = 0;
		for (int i = 0; i < this.player_num_get(app); i++)
		{
			if (this.chr_amr_chk(app, i, item_no) != 0)
			{
				result += 1;
			}
		}
		return result;
	}

	private int chr_amr_chk(gameSystem.GameLib app, int idx, int amr_no)
	{
		int result = 0;
		// The btl_ply_max bound applies only in phase 34. In other phases any idx is looked up.
		if (app.gamPha != 34 || idx < (int)app.btl_ply_max)
		{
			if ((int)app.scr_hensu[538 + (int)app.scr_hensu[269 + idx]] == amr_no)
			{
				result += 1;
			}
		}
		return result;
	}

	private void item_kouka_msg_set(gameSystem.GameLib app, int item_no, int mode)
	{
		string text;
		string message;
		if (gameSystem.japan)
		{
			text = "の効果発動！";
			message = gameSystem.item_nam_tbl[item_no] + text;
		}
		else
		{
			text = "'s effects unleashed!";
			message = gameSystem.e_item_nam_tbl[item_no] + text;
		}
		// A nonzero mode logs through btl_msg_log_set2; mode 0 uses btl_msg_log_set with an empty
		// second string. Both pass 28.
		if (mode != 0)
		{
			this.btl_msg_log_set2(app, message, 28);
		}
		else
		{
			this.btl_msg_log_set(app, message, string.Empty, 28);
		}
	}

	private int nor_atk_dam_chk_chk(gameSystem.GameLib app, int idx, int tag, int damage)
	{
		int num = 33;
		// Works in long so the multipliers below can exceed int before the final cast. num3 keeps
		// the input to decide the minimum of 1.
		long num2 = (long)damage;
		long num3 = num2;
		if (this.ace_soubi_chk(app, idx, 359) != 0)
		{
			num2 *= (long)(app.fast_make_emy_cnt + 1);
		}
		if (this.ace_soubi_chk(app, idx, 362) != 0)
		{
			if ((app.btl_chr_flg2[idx] & 4) == 0)
			{
				// Subtracting the halved value keeps the larger half. For example, 7 becomes 4,
				// while the bit-4 case gives 7 + 3 = 10.
				num2 -= num2 / 2L;
			}
			else
			{
				num2 += num2 / 2L;
			}
		}
		// Weapon effects form an else-if chain, so only the first equipped match applies. For
		// weapon 106, 200 damage at 150/300 HP becomes 100.
		if (this.chr_wep_chk(app, idx, 106) != 0)
		{
			num2 = num2 * (long)((int)app.btl_chr_hp_write[idx]) / (long)((int)app.btl_chr_hp_max[idx]);
		}
		else if (this.chr_wep_chk(app, idx, 148) != 0 && this.NextRandom(app) % 100 < num)
		{
			num2 *= 2L;
			this.item_kouka_msg_set(app, 148, 1);
		}
		else if (this.chr_wep_chk(app, idx, 166) != 0 && tag >= (int)app.btl_ply_max && (int)app.btl_mst_zoku[tag - (int)app.btl_ply_max] == 2)
		{
			num2 += num2 * 4L / 10L;
		}
		else if (this.chr_wep_chk(app, idx, 168) != 0 && (app.btl_chr_flg2[tag] & 4) != 0)
		{
			num2 += num2 / 2L;
		}
		else if (this.chr_wep_chk(app, idx, 172) != 0 && this.NextRandom(app) % 100 < 20 && tag >= (int)app.btl_ply_max && (int)app.btl_mst_zoku[tag - (int)app.btl_ply_max] == 1)
		{
			num2 *= 6L;
			this.item_kouka_msg_set(app, 172, 1);
		}
		else if (this.chr_wep_chk(app, idx, 191) != 0 && this.NextRandom(app) % 100 < 25)
		{
			num2 *= 4L;
			this.item_kouka_msg_set(app, 191, 1);
		}
		// Hits by character id 2 are halved. renkei_dam_set gives that character two hits.
		if (num2 > 1L && idx < (int)app.btl_ply_max && (int)app.scr_hensu[269 + idx] == 2)
		{
			num2 /= 2L;
		}
		damage = (int)num2;
		damage = this.damage_counter_stop(app, damage, 0);
		// Damage that was nonzero on entry never drops below 1; a zero input is not raised.
		if (num3 != 0L && damage <= 0)
		{
			damage = 1;
		}
		return damage;
	}

	private int renkei_dam_set(gameSystem.GameLib app, int tag, int act_idx)
	{
		int num = 0;
		// Start delay for queued hits. It is 8 when battle effects are shown, otherwise 6. It
		// grows by 6 or 3 per hit and carries over between attackers, so their hits are staggered.
		int num2 = 6;
		if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
		{
			num2 = 8;
		}
		for (int i = 0; i < (int)app.btl_ply_max; i++)
		{
			if ((app.btl_chr_flg2[i] & 524288) != 0)
			{
				// Only flagged slots that picked this target and are not the current actor join.
				// Each starts from 60% of their normal damage.
				if ((int)app.renkei_atk_chr_idx[i] == tag && i != (int)app.btl_act_que_tbl[0])
				{
					int num3 = this.btl_damage_get(app, i, tag, 0) * 6 / 10;
					num3 = this.nor_atk_dam_chk_chk(app, i, tag, num3);
					int num4 = 1;
					if (num3 > 1)
					{
						if ((int)app.scr_hensu[269 + i] == 2)
						{
							num4 = 2;
						}
					}
					// A miss deals 0. A hit deals at least 1 and makes the method return 1.
					if (!app.renkei_atk_hit_flg[i])
					{
						num3 = 0;
					}
					else
					{
						if (num3 <= 0)
						{
							num3 = 1;
						}
						num = 1;
					}
					int num5 = num3;
					for (int j = 0; j < num4; j++)
					{
						num3 = this.dam_draw_req_sub(app, tag, num3, num2, 2);
						if (num3 != 0 && this.non_death_chk(app, tag) == 0)
						{
							app.dam_keep_tbl[tag] += num3;
							// Counts an overkill each time the accumulated damage reaches the
							// target's HP.
							if (app.btl_chr_hp[tag] <= app.dam_keep_tbl[tag])
							{
								app.over_kill_num[tag] += 1;
							}
							this.skl_combo_num_add(app, act_idx);
						}
						// Puts the sound delay into the first free (-1) slot of the 200-entry
						// queue. snd_set_idx_max is kept at the highest used index plus one.
						for (int k = 0; k < 200; k++)
						{
							if (this.shared_data.req_dam_sound[k] == -1)
							{
								this.shared_data.req_dam_sound[k] = (short)(num2 - 6);
								if ((int)app.snd_set_idx_max < k + 1)
								{
									app.snd_set_idx_max = (short)(k + 1);
								}
								break;
							}
						}
						if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
						{
							num2 += 6;
						}
						else
						{
							num2 += 3;
						}
						app.dam_draw_position += 1;
						// The damage number position cycles through 0..6.
						if (app.dam_draw_position >= 7)
						{
							app.dam_draw_position = 0;
						}
						// Restores the damage, since dam_draw_req_sub's return replaced it, so a
						// second hit uses the same amount.
						num3 = num5;
					}
					if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[22] == 1 && !app.btl_auto_flg)
					{
						if ((int)app.scr_hensu[269 + i] != 1)
						{
							Vector3 vector = new Vector3(app.btl_chr_pos_dat[i, 0], app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
							// Except for character id 1, the attacker lunges to the midpoint
							// between its character object and its battle spot, raised 0.5, and
							// returns 5 frames later. The timing is tied to the current delay.
							vector = Vector3.Lerp(GSYS.cobj_data_obj[0 + (int)app.scr_hensu[269 + i]].transform.position, vector, 0.5f);
							vector.y += 0.5f;
							this.btl_chr_trans_req_set(app, i, vector, 20f, 5, 0 + num2 - 8);
							vector = new Vector3(app.btl_chr_pos_dat[i, 0], app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
							this.btl_chr_trans_req_set(app, i, vector, 20f, 5, 5 + num2 - 8);
							vector = new Vector3(0f, -0.5f, 0f);
							this.btl_chr_trans_req_set_sub(app, i, vector, 20f, 5, 0 + num2 - 6, 1);
							vector = new Vector3(0f, 0f, 0f);
							this.btl_chr_trans_req_set_sub(app, i, vector, 20f, 5, 5 + num2 - 6, 1);
						}
					}
				}
			}
		}
		return num;
	}
}
