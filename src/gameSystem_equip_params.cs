/*
 * Draws equipment and menu screens and runs the battle message log and battle target selection,
 * all by reading and writing shared state on the GameLib object. The equipment panel previews an
 * item by equipping it, re-reading the stat slots in scr_hensu, then equipping the previous item
 * again; the best-equipment pass scans the same candidate list. The two battle message lines are
 * set by the set methods, counted down once per call of btl_msg_log_ctrl and shown by
 * btl_msg_log_draw. Target selection first picks a default character with fast_area_tag_get, then
 * marks targets with skl_target_set or btl_target_set; tag_sel_draw and tag_area_draw_sub tint and
 * outline the result.
 */
using UnityEngine;
using UnityEngine.Assertions;

public partial class gameSystem
{
	/// <summary>
	/// Draws one character's portrait for item i_idx and picks one case: mode 3 shows a jewel
	/// count, an item already in the slot shows an equipped label, an item whose permission bit for
	/// chr is clear shows a refusal, mode below 2 shows stat changes, and any other mode shows only
	/// the portrait. Portrait pattern 2 is used when equipped, 1 when refused and 3 otherwise.
	/// </summary>
	private void soubi_para_draw(gameSystem.GameLib app, int chr, int i_idx, int x, int y, int mode)
	{
		// Maps chr to an image slot, so chr must be in the range 0 to 4 or the lookup throws.
		int[] imageIdxTbl = new int[]
		{
			2,
			3,
			4,
			5,
			6
		};
		// Indexed by screen_type, which must therefore be 0, 1 or 2; type 2 moves the portrait 20
		// px right.
		int[] screenOfsTbl = new int[]
		{
			0,
			10,
			20
		};
		int imageIdx = imageIdxTbl[chr];
		int imgNo = (int)this.chr_ptn_idx_tbl[imageIdx][1];
		// The sprite gets the fixed table offset, while x, used for all text and numbers, is
		// shifted by the difference between this screen type's third column entry and the entry
		// for type 0.
		int drawX = x + screenOfsTbl[(int)this.screen_type];
		x += (int)this.scr_size_win_ofs_tbl[(int)this.screen_type, 2] - (int)this.scr_size_win_ofs_tbl[0, 2];
		if (mode == 3)
		{
			int ptnIdx = this.chr_pat_get_sub(app, app.image_ptn[imageIdx] + 10, 3, 0);
			// ChrPattern stores six values per pattern, so the pattern number is scaled by 6. The
			// first four values go to SprReqSub, and entries +2 and +3 also offset the sprite
			// position.
			ptnIdx *= 6;
			// With entry +2 at 100 and +3 at 80, the sprite lands at drawX+38-50-10 = drawX-22 and
			// y+116-40-16 = y+60, using integer division throughout.
			this.SprReqSub(this.shared_data.all_img[imgNo], drawX + 38 - (int)this.ChrPattern[ptnIdx + 2] / 2 - (int)this.ChrPattern[ptnIdx + 2] * 20 / 100 / 2, y + 116 - (int)this.ChrPattern[ptnIdx + 3] / 2 - (int)this.ChrPattern[ptnIdx + 3] * 20 / 100, (int)this.ChrPattern[ptnIdx], (int)this.ChrPattern[ptnIdx + 1], (int)this.ChrPattern[ptnIdx + 2], (int)this.ChrPattern[ptnIdx + 3], 0, 0, 120, 120, 0, -1, 0, 100, 100);
			// The label and count are drawn only when chk_jewel_set returns a positive number.
			int jewelNum = this.chk_jewel_set(app, chr, i_idx, 0);
			if (jewelNum > 0)
			{
				this.draw_kazu(app, jewelNum, 1, x + 162, y + 16);
				if (gameSystem.japan)
				{
					this.drawStringCenter("装着数", x + 90, y + 10);
				}
				else
				{
					this.drawStringCenter("In use:", x + 90, y + 10);
				}
			}
		}
		else if (i_idx == (int)app.scr_hensu[(int)this.soubi_idx_tbl[mode] + chr])
		{
			// Taken when i_idx equals the item number stored in scr_hensu at
			// soubi_idx_tbl[mode]+chr, which means the item is already in that slot.
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			if (gameSystem.japan)
			{
				// Drawn 54 px lower than the refusal label, which sits at y+34.
				this.drawString_sub(app, "装備中", x + 78, y + 34 + 54, 4);
			}
			else
			{
				this.drawString_sub(app, "Equipped", x + 78, y + 34 + 54, 4);
			}
			int ptnIdx = this.chr_pat_get_sub(app, app.image_ptn[imageIdx] + 10, 2, 0);
			ptnIdx *= 6;
			this.SprReqSub(this.shared_data.all_img[imgNo], drawX + 38 - (int)this.ChrPattern[ptnIdx + 2] / 2 - (int)this.ChrPattern[ptnIdx + 2] * 20 / 100 / 2, y + 116 - (int)this.ChrPattern[ptnIdx + 3] / 2 - (int)this.ChrPattern[ptnIdx + 3] * 20 / 100, (int)this.ChrPattern[ptnIdx], (int)this.ChrPattern[ptnIdx + 1], (int)this.ChrPattern[ptnIdx + 2], (int)this.ChrPattern[ptnIdx + 3], 0, 0, 120, 120, 0, -1, 0, 100, 100);
		}
		else if (((long)this.item_dat_tbl[i_idx][3] & (long)(1 << chr)) == 0L)
		{
			// Taken when bit chr of item_dat_tbl[i_idx][3] is clear; for example, chr 2 tests bit
			// value 4.
			this.__setColor(app, 16777215);
			this.setHutiColor(app, 0);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "装備不可", x + 78, y + 34, 4);
			}
			else
			{
				// The longer English text starts 36 px further left than the other label.
				this.drawString_sub(app, "Cannot equip!", x + 78 - 36, y + 34, 4);
			}
			this.draw_ptn(app, 40, x + 78, y + 61);
			int ptnIdx = this.chr_pat_get_sub(app, app.image_ptn[imageIdx] + 10, 1, 0);
			ptnIdx *= 6;
			this.SprReqSub(this.shared_data.all_img[imgNo], drawX + 38 - (int)this.ChrPattern[ptnIdx + 2] / 2 - (int)this.ChrPattern[ptnIdx + 2] * 20 / 100 / 2, y + 116 - (int)this.ChrPattern[ptnIdx + 3] / 2 - (int)this.ChrPattern[ptnIdx + 3] * 20 / 100, (int)this.ChrPattern[ptnIdx], (int)this.ChrPattern[ptnIdx + 1], (int)this.ChrPattern[ptnIdx + 2], (int)this.ChrPattern[ptnIdx + 3], 0, 0, 120, 120, 0, -1, 0, 100, 100);
		}
		else if (mode < 2)
		{
			// Stat preview for an item that can be equipped and is not in the slot; only modes 0
			// and 1 reach this branch.
			int ptnIdx = this.chr_pat_get_sub(app, app.image_ptn[imageIdx] + 10, 3, 0);
			ptnIdx *= 6;
			this.SprReqSub(this.shared_data.all_img[imgNo], drawX + 38 - (int)this.ChrPattern[ptnIdx + 2] / 2 - (int)this.ChrPattern[ptnIdx + 2] * 20 / 100 / 2, y + 116 - (int)this.ChrPattern[ptnIdx + 3] / 2 - (int)this.ChrPattern[ptnIdx + 3] * 20 / 100, (int)this.ChrPattern[ptnIdx], (int)this.ChrPattern[ptnIdx + 1], (int)this.ChrPattern[ptnIdx + 2], (int)this.ChrPattern[ptnIdx + 3], 0, 0, 120, 120, 0, -1, 0, 100, 100);
			int oldDef = 0;
			int oldAtk = 0;
			// The attack total sums four scr_hensu entries for chr. When the entry at 530+chr is
			// 90 or more, wep_str_tbl at that value minus 90 is added; for example, 93 adds
			// wep_str_tbl[3]. The defence total is built the same way with 198 and
			// armorDefenseTable.
			oldAtk = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr]);
			if (app.scr_hensu[530 + chr] >= 90u)
			{
				oldAtk += (int)this.wep_str_tbl[(int)(app.scr_hensu[530 + chr] - 90u)];
			}
			oldDef = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[594 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[976 + chr]);
			if (app.scr_hensu[538 + chr] >= 198u)
			{
				oldDef += (int)this.armorDefenseTable[(int)(app.scr_hensu[538 + chr] - 198u)];
			}
			// These four totals use only three entries each and no table bonus, so they can change
			// even when the attack and defence rows do not.
			int oldPara1 = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[928 + chr]);
			int oldPara2 = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[594 + chr] + app.scr_hensu[936 + chr]);
			int oldPara3 = (int)(app.scr_hensu[522 + chr] + app.scr_hensu[602 + chr] + app.scr_hensu[944 + chr]);
			int oldPara4 = (int)(app.scr_hensu[514 + chr] + app.scr_hensu[610 + chr] + app.scr_hensu[952 + chr]);
			// Saved so the slot can be put back once the preview has read the new values.
			int nowItem = (int)app.scr_hensu[(int)this.soubi_idx_tbl[mode] + chr];
			// Equipping i_idx rewrites the scr_hensu entries, and every newVal below reads those
			// changed entries. The restore at the end of this branch must always run, or the
			// previewed item stays equipped.
			this.item_soubi(app, mode, i_idx, chr, -1, 1);
			// Counts rows already drawn; each row sits 28 px below the last. The attack row always
			// has lineNum 0, so its *0 factor changes nothing.
			int lineNum = 0;
			int newVal = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[928 + chr] + app.scr_hensu[968 + chr]);
			if (app.scr_hensu[530 + chr] >= 90u)
			{
				newVal += (int)this.wep_str_tbl[(int)(app.scr_hensu[530 + chr] - 90u)];
			}
			// The attack row is forced on when this mode's slot index is 530, even with no change,
			// so the slot's own stat is always shown; the defence row does the same for 538.
			if (newVal - oldAtk != 0 || (int)this.soubi_idx_tbl[mode] == 530)
			{
				int numColor;
				// A drop draws pattern 159 and number colour 1; a rise or no change draws 173 and
				// colour 2. The magnitude is drawn after taking the absolute value, so old 30 and
				// new 25 show 5 in colour 1.
				if (newVal < oldAtk)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 0, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 0, 50, 50, 0);
				}
				newVal -= oldAtk;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 0, numColor, 0);
				// Each row has its own label pattern: 225 for attack, 226 for defence, then 228,
				// 229, 231 and 230 for the four other totals.
				this.draw_ptn_center(app, 225, x + 90, y + 10 + lineNum * 0);
				lineNum++;
			}
			newVal = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[594 + chr] + app.scr_hensu[936 + chr] + app.scr_hensu[976 + chr]);
			if (app.scr_hensu[538 + chr] >= 198u)
			{
				newVal += (int)this.armorDefenseTable[(int)(app.scr_hensu[538 + chr] - 198u)];
			}
			if (newVal - oldDef != 0 || (int)this.soubi_idx_tbl[mode] == 538)
			{
				int numColor;
				if (newVal < oldDef)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				newVal -= oldDef;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 28, numColor, 0);
				this.draw_ptn_center(app, 226, x + 90, y + 10 + lineNum * 28);
				lineNum++;
			}
			// The remaining rows have no forced case and appear only when their total changed.
			newVal = (int)(app.scr_hensu[490 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[928 + chr]);
			if (newVal - oldPara1 != 0)
			{
				int numColor;
				if (newVal < oldPara1)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				newVal -= oldPara1;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 28, numColor, 0);
				this.draw_ptn_center(app, 228, x + 90, y + 10 + lineNum * 28);
				lineNum++;
			}
			newVal = (int)(app.scr_hensu[506 + chr] + app.scr_hensu[594 + chr] + app.scr_hensu[936 + chr]);
			if (newVal - oldPara2 != 0)
			{
				int numColor;
				if (newVal < oldPara2)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				newVal -= oldPara2;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 28, numColor, 0);
				this.draw_ptn_center(app, 229, x + 90, y + 10 + lineNum * 28);
				lineNum++;
			}
			newVal = (int)(app.scr_hensu[522 + chr] + app.scr_hensu[602 + chr] + app.scr_hensu[944 + chr]);
			if (newVal - oldPara3 != 0)
			{
				int numColor;
				if (newVal < oldPara3)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				newVal -= oldPara3;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 28, numColor, 0);
				this.draw_ptn_center(app, 231, x + 90, y + 10 + lineNum * 28);
				lineNum++;
			}
			newVal = (int)(app.scr_hensu[514 + chr] + app.scr_hensu[610 + chr] + app.scr_hensu[952 + chr]);
			if (newVal - oldPara4 != 0)
			{
				int numColor;
				if (newVal < oldPara4)
				{
					numColor = 1;
					this.draw_ptn_sub(app, 159, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				else
				{
					numColor = 2;
					this.draw_ptn_sub(app, 173, x + 162 - 44, y + 12 + lineNum * 28, 50, 50, 0);
				}
				newVal -= oldPara4;
				if (newVal < 0)
				{
					newVal *= -1;
				}
				this.draw_kazu_img(app, newVal, 1, x + 162, y + 12 + lineNum * 28, numColor, 0);
				// This is the last row, so lineNum is not advanced.
				this.draw_ptn_center(app, 230, x + 90, y + 10 + lineNum * 28);
			}
			// A negative saved value means the slot was empty, and 9999 is passed to equip
			// nothing.
			if (nowItem >= 0)
			{
				this.item_soubi(app, mode, nowItem, chr, -1, 1);
			}
			else
			{
				this.item_soubi(app, mode, 9999, chr, -1, 1);
			}
		}
		else
		{
			// Reached for modes other than 0, 1 and 3 when the item can be equipped and is not in
			// the slot.
			int ptnIdx = this.chr_pat_get_sub(app, app.image_ptn[imageIdx] + 10, 3, 0);
			ptnIdx *= 6;
			this.SprReqSub(this.shared_data.all_img[imgNo], drawX + 38 - (int)this.ChrPattern[ptnIdx + 2] / 2 - (int)this.ChrPattern[ptnIdx + 2] * 20 / 100 / 2, y + 116 - (int)this.ChrPattern[ptnIdx + 3] / 2 - (int)this.ChrPattern[ptnIdx + 3] * 20 / 100, (int)this.ChrPattern[ptnIdx], (int)this.ChrPattern[ptnIdx + 1], (int)this.ChrPattern[ptnIdx + 2], (int)this.ChrPattern[ptnIdx + 3], 0, 0, 120, 120, 0, -1, 0, 100, 100);
		}
	}


	/// <summary>
	/// Auto-equips the highest-scoring candidate for each slot type: both types 0 and 1 when mode
	/// is 0, only type 0 otherwise. soubi_list_set_sub fills have_item_list for the type,
	/// get_soubi_dat scores each entry, and only a score strictly higher than the current item's
	/// replaces it.
	/// </summary>
	private void saikyou_soubi_set(gameSystem.GameLib app, int chr, int mode)
	{
		int typeMax = 2;
		if (mode != 0)
		{
			typeMax--;
		}
		for (int i = 0; i < typeMax; i++)
		{
			this.soubi_list_set_sub(app, chr, i);
			if (app.have_item_list_max > 0)
			{
				// Starting from the equipped item's score means ties keep the current item. With a
				// current score of 12 and candidate scores 10, 15 and 15, index 1 wins.
				int bestDat = this.get_soubi_dat(app, (int)app.scr_hensu[(int)this.soubi_idx_tbl[i] + chr]);
				int bestIdx = -1;
				for (int j = 0; j < app.have_item_list_max; j++)
				{
					// 9999 entries are placeholders and are skipped.
					if ((int)app.have_item_list[j] != 9999)
					{
						int soubi_dat = this.get_soubi_dat(app, (int)app.have_item_list[j]);
						if (soubi_dat > bestDat)
						{
							bestIdx = j;
							bestDat = soubi_dat;
						}
					}
				}
				if (bestIdx >= 0)
				{
					// The slot is read through soubi_idx_tbl but equipped through soubi_type_tbl2,
					// and the last argument is 0, unlike the preview calls that pass 1.
					this.item_soubi(app, (int)this.soubi_type_tbl2[i], (int)app.have_item_list[bestIdx], chr, -1, 0);
				}
			}
		}
	}


	/// <summary>
	/// Draws the main menu: a gradient backdrop, ten icon buttons in two rows, the name window,
	/// time and gold, and party status. A nonzero menu_act_time slides and fades these in or out
	/// over five steps.
	/// </summary>
	private void menu_main_draw(gameSystem.GameLib app, int mode, int flg)
	{
		int work = 0;
		short[] iconTbl = new short[]
		{
			302,
			301,
			38,
			33,
			36,
			306,
			303,
			305,
			308,
			307
		};
		int initVal = 0;
		int ys = initVal;
		int lowerOfsY = initVal;
		int object_x = initVal;
		work = 75;
		// At -2, object_x becomes -120, both y offsets become 140 and the gradient value becomes
		// 75*3*20/100 = 45. At +2, object_x is -240, the offsets are 280 and the value is 30. At 0
		// everything stays at rest with 75.
		if (app.menu_act_time < 0)
		{
			object_x = app.menu_act_time * 60;
			lowerOfsY = app.menu_act_time * -1 * 70;
			ys = app.menu_act_time * -1 * 70;
			work = 75 * (app.menu_act_time + 5) * 20 / 100;
		}
		else if (app.menu_act_time > 0)
		{
			object_x = (5 - (int)app.menu_act_time + 1) * -1 * 60;
			lowerOfsY = (5 - (int)app.menu_act_time + 1) * 70;
			ys = (5 - (int)app.menu_act_time + 1) * 70;
			work = 75 * ((int)app.menu_act_time * 20) / 100;
		}
		this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 640, 127, 0, work, work, 0);
		// When none of the bits in the mask are set, the ten icons are drawn; work is reused here
		// as the icon counter after serving as the gradient value.
		if ((flg & 532496) == 0)
		{
			work = 0;
			while (work < 10)
			{
				// Icons form two rows of five, with x at 33 plus 180 per column and odd columns
				// raised 40 px. Icon 6 lands at x 213, y 260+lowerOfsY. The top row moves by
				// object_x and the bottom row by lowerOfsY.
				int object_y_dat = 33 + work % 5 * 180;
				int object_y = 120 - work % 5 % 2 * 40;
				if (work >= 5)
				{
					object_y += 180 + lowerOfsY;
				}
				else
				{
					object_y += object_x;
				}
				// Full opacity unless the icon is selected while the menu is still, or it is icon
				// 4 with crack_flg set, which is halved and also scaled by the pulse value when
				// selected.
				int op_col = 100;
				if (work == (int)app.selMnu && app.menu_act_time == 0)
				{
					if (app.sys_save[31] != 0)
					{
						op_col = this.icade_col_par_get();
					}
					if (app.show_chr_sel == 1)
					{
						op_col = 50;
					}
				}
				if (this.shared_data.crack_flg != 0 && work == 4)
				{
					op_col = 50;
					if (work == (int)app.selMnu && app.sys_save[31] != 0)
					{
						op_col = op_col * this.icade_col_par_get() / 100;
					}
				}
				// Button ids are 12 to 21 normally and 18 to 27 while a character is being chosen.
				this.draw_menu_icon_button(app, (int)iconTbl[work], object_y_dat, object_y, 100, (int)((app.show_chr_sel == 0) ? (12 + work) : (18 + work)), op_col, 0, 0, 0, 0);
				work++;
			}
		}
		// Both start at -1. work becomes show_chr during character choice, and char_stat_new does
		// so only with menu 1 selected and mnuFlg bit 16 set.
		int char_stat_new = work = -1;
		if (app.show_chr_sel != 0)
		{
			work = (int)app.show_chr;
			if ((int)app.selMnu == 1 && ((int)app.mnuFlg & 16) != 0)
			{
				char_stat_new = work;
			}
		}
		if (mode == 0 && (int)app.sub_cock_draw_cancel_flg == 0)
		{
			if ((flg & 16) == 0 || (int)app.selMnu == 3 || (int)app.selMnu == 9)
			{
				this.name_window_draw(app, 209, 0 + object_x, 542, 51);
				if ((flg & 16) == 0 || (int)app.selMnu == 9 || (int)app.selMnu == 8 || (int)app.selMnu == 3)
				{
					// The game time is divided by 1000 and split: 3,725,000 becomes 3725, giving
					// hour 1, min 2 and 5 left over.
					long now_game_time = this.now_get_game_time(app);
					now_game_time /= 1000L;
					int hour = (int)(now_game_time / 3600L);
					now_game_time %= 3600L;
					int min = (int)(now_game_time / 60L);
					now_game_time %= 60L;
					this.time_gold_draw(app, (int)this.sint_get(app, app.scr_hensu, 308), (int)app.scr_hensu[255], hour, min, (int)now_game_time, object_x);
				}
				this.party_stat_draw(app, work, char_stat_new, 0, (int)app.selMnu, ys);
				if (app.menu_act_time == 0 && app.show_chr_sel != 0 && app.dialogFlg == 0)
				{
					// Touch regions for each party member are registered only once the slide has
					// finished, character choice is active and no dialog is open. Their positions
					// and widths come from the screen type's table row.
					for (work = 0; work < (int)app.player_max; work++)
					{
						int xys = -this.screen_ofx + (int)this.scr_size_win_ofs_tbl[(int)this.screen_type, 0] + work * (int)this.scr_size_win_ofs_tbl[(int)this.screen_type, 1];
						int xy = 456;
						this.sys_key_req(12 + work, xys, xy, (int)this.scr_size_win_ofs_tbl[(int)this.screen_type, 2], 184, 1, 2);
					}
				}
			}
			else
			{
				// Item-use regions use a fixed 154 px spacing; work becomes 99 for item_use_mode 2
				// or 6, otherwise the current selUse.
				if ((app.mnuFlg & 8320) != 0 && app.dialogFlg == 0)
				{
					if (app.item_use_mode == 6 || app.item_use_mode == 2)
					{
						work = 99;
					}
					else
					{
						work = (int)app.selUse;
					}
					for (int i = 0; i < (int)app.player_max; i++)
					{
						int xys = 20 + i * 154;
						int xy = 502;
						this.sys_key_req(12 + i, xys, xy, 150, 136, 1, 2);
					}
				}
				this.party_stat_draw(app, work, char_stat_new, 1, (int)app.selMnu, 0);
			}
		}
	}


	/// <summary>
	/// Returns the list position, not the item number, of the first entry whose flag at 400 plus
	/// the item is 1. It falls back to flag 3 and then flag 2, and returns -1 when nothing matches
	/// or the list is empty.
	/// </summary>
	private short get_top_quest_no(gameSystem.GameLib app)
	{
		short result = -1;
		for (int i = 0; i < (int)app.have_item_list_max; i++)
		{
			if (app.scr_flg[400 + app.have_item_list[i]] == 1)
			{
				result = (short)i;
				break;
			}
		}
		if (result == -1)
		{
			for (int i = 0; i < (int)app.have_item_list_max; i++)
			{
				if (app.scr_flg[400 + app.have_item_list[i]] == 3)
				{
					result = (short)i;
					break;
				}
			}
			if (result == -1)
			{
				for (int i = 0; i < (int)app.have_item_list_max; i++)
				{
					if (app.scr_flg[400 + app.have_item_list[i]] == 2)
					{
						result = (short)i;
						break;
					}
				}
			}
		}
		return result;
	}


	/// <summary>
	/// Sets the first log line. A positive time gets 5 extra frames, while zero or negative time is
	/// stored unchanged. A negative time is never counted down by btl_msg_log_ctrl, so it keeps the
	/// line shown until a clear or a new set. The skill highlight is reset, so it must be set after
	/// this call.
	/// </summary>
	private void btl_msg_log_set(gameSystem.GameLib app, string msg, string msg2, int time)
	{
		app.btl_msg_log_tbl = string.Format("{0}{1}", msg, msg2);
		app.btl_msg_log_time = (short)time;
		if (time > 0)
		{
			app.btl_msg_log_time += 5;
		}
		app.btl_skl_msg_flg = false;
		app.moji_time = time + 5;
	}


	/// <summary>
	/// During auto battle the text goes to the first line, which also resets the highlight;
	/// otherwise it goes to the second line with the same timing rule.
	/// </summary>
	private void btl_msg_log_set2(gameSystem.GameLib app, string msg, int time)
	{
		if (app.btl_auto_flg)
		{
			this.btl_msg_log_set(app, msg, string.Empty, time);
		}
		else
		{
			app.btl_msg_log_tbl2 = msg;
			app.btl_msg_log_time2 = (short)time;
			if (time > 0)
			{
				app.btl_msg_log_time2 += 5;
			}
			app.moji_time = time + 5;
		}
	}


	/// <summary>
	/// Called once per frame; each positive timer drops by one and clears its text when it reaches
	/// zero.
	/// </summary>
	private void btl_msg_log_ctrl(gameSystem.GameLib app)
	{
		if (app.btl_msg_log_time > 0)
		{
			app.btl_msg_log_time -= 1;
			if (app.btl_msg_log_time == 0)
			{
				app.btl_msg_log_tbl = string.Empty;
				app.btl_skl_msg_flg = false;
			}
		}
		if (app.btl_msg_log_time2 > 0)
		{
			app.btl_msg_log_time2 -= 1;
			if (app.btl_msg_log_time2 == 0)
			{
				app.btl_msg_log_tbl2 = string.Empty;
			}
		}
	}


	private void btl_msg_log_draw(gameSystem.GameLib app)
	{
		int extraHeight = 0;
		int ofsY = 0;
		if (this.player_num_get(app) >= 5 && app.scr_hensu[20] >= 160u)
		{
			ofsY = -17;
		}
		if (app.btl_msg_log_time != 0)
		{
			// With both lines active, the window grows 34 px upward and the first line moves up
			// with it, leaving the base position for the second line.
			if (app.btl_msg_log_time2 != 0)
			{
				extraHeight = 34;
			}
			this.window_draw(app, -this.screen_ofx, 508 - extraHeight + ofsY, this.screen_width, 38 + extraHeight, 8);
			this.__setColor(app, 16777215);
			if (app.btl_skl_msg_flg)
			{
				this.__setColor(app, 16776960);
			}
			this.drawStringCenter(app.btl_msg_log_tbl, 480, 511 - extraHeight + ofsY);
		}
		if (app.btl_msg_log_time2 != 0)
		{
			// The second line draws its own window only when the first line's window is not
			// already covering it.
			if (app.btl_msg_log_time == 0)
			{
				this.window_draw(app, -this.screen_ofx, 508 + ofsY, this.screen_width, 38, 8);
			}
			this.__setColor(app, 16777215);
			this.drawStringCenter(app.btl_msg_log_tbl2, 480, 511 + ofsY);
		}
	}


	/// <summary>
	/// Clears all movement and rotation requests for 30 character slots. Integer entries are set to
	/// -1, vectors to zero and rotations to the identity quaternion.
	/// </summary>
	private void mov_rol_req_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				app.btl_chr_trans_req[i, j] = -1;
			}
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_trans_reqf[i, j].x = 0f;
				app.btl_chr_trans_reqf[i, j].y = 0f;
				app.btl_chr_trans_reqf[i, j].z = 0f;
			}
		}
		for (int i = 0; i < 30; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				app.btl_chr_rotate_req[i, j] = -1;
			}
			for (int j = 0; j < 2; j++)
			{
				app.btl_chr_rotate_reqf[i, j] = Quaternion.identity;
			}
		}
	}


	private void btl_msg_log_clear(gameSystem.GameLib app)
	{
		app.btl_msg_log_tbl = string.Empty;
		app.btl_msg_log_time = 0;
		app.btl_msg_log_tbl2 = string.Empty;
		app.btl_msg_log_time2 = 0;
		app.btl_skl_msg_flg = false;
	}


	/// <summary>
	/// Returns the first usable character found in areas 0 to 8 when mode is 0, or areas 9 to 17
	/// otherwise. hp_chk_mode 0 wants HP above zero and 1 wants HP at or below zero;
	/// forward_chk_flg additionally demands position 0. Mode 0 returns -1 when nothing matches,
	/// while the other mode returns btl_ply_max.
	/// </summary>
	private int fast_area_tag_get(gameSystem.GameLib app, int mode, int hp_chk_mode, int forward_chk_flg)
	{
		int result = -1;
		int chrIdx;
		if (mode == 0)
		{
			for (int i = 0; i < 9; i++)
			{
				chrIdx = this.area_chr_idx_get(app, i);
				// An item use whose item type is 26 passes regardless of HP.
				if (chrIdx != -1 && ((long)app.btl_chr_flg[chrIdx] & 17432576L) == 0L && ((hp_chk_mode == 0 && app.btl_chr_hp[chrIdx] > 0) || (hp_chk_mode == 1 && app.btl_chr_hp[chrIdx] <= 0) || (app.btl_com_dat == 3 && this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 26)))
				{
					if (forward_chk_flg == 0 || app.btl_chr_pos[chrIdx] == 0)
					{
						result = chrIdx;
						break;
					}
				}
			}
		}
		else
		{
			// Defaulting to btl_ply_max makes the caller's subtraction yield 0 rather than a
			// negative index when no enemy matches.
			result = (int)app.btl_ply_max;
			for (int i = 9; i < 18; i++)
			{
				chrIdx = this.area_chr_chk(app, i, 2);
				if (chrIdx != -1 && ((long)app.btl_chr_flg[chrIdx] & 131072L) == 0L && ((hp_chk_mode == 0 && app.btl_chr_hp[chrIdx] > 0) || (hp_chk_mode == 1 && app.btl_chr_hp[chrIdx] <= 0)) && (forward_chk_flg == 0 || app.btl_chr_pos[chrIdx] == 0))
				{
					result = chrIdx;
					break;
				}
			}
		}
		return result;
	}


	private void fast_tag_set(gameSystem.GameLib app, int mode)
	{
		this.fast_tag_set_sub(app, mode, 0, (int)this.skill_data_tbl[app.skillIdxSta][3]);
	}


	/// <summary>
	/// Clears targets and, when sel_mode is 0, chooses a default selUse and area before marking
	/// targets; any other sel_mode keeps the caller's selUse. Mode 0 works on party characters; any
	/// other mode works on enemies, with selUse relative to btl_ply_max.
	/// </summary>
	private void fast_tag_set_sub(gameSystem.GameLib app, int mode, int sel_mode, int target)
	{
		this.btl_target_reset(app);
		if (sel_mode == 0)
		{
			app.area_check = 0;
		}
		if (mode == 0)
		{
			if (sel_mode == 0)
			{
				// Target type 2, or skill column 11 equal to -2, takes the first queued actor.
				// Item type 25 and skill column 8 equal to 22 pick a character with zero HP, types
				// 3 and 5 need a front position, and the rest take any living character.
				if (target == 2 || this.skill_data_tbl[app.skillIdxSta][11] == -2)
				{
					app.selUse = (sbyte)app.btl_act_que_tbl[0];
				}
				else if ((app.btl_com_dat == 3 && this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 25) || (app.btl_com_dat == 2 && this.skill_data_tbl[app.skillIdxSta][8] == 22))
				{
					app.selUse = (sbyte)this.fast_area_tag_get(app, 0, 1, 0);
				}
				else if (target == 3 || target == 5)
				{
					app.selUse = (sbyte)this.fast_area_tag_get(app, 0, 0, 1);
				}
				else
				{
					app.selUse = (sbyte)this.fast_area_tag_get(app, 0, 0, 0);
				}
				if (app.selUse >= 0)
				{
					app.area_check = (sbyte)app.btl_chr_area[(int)app.selUse];
				}
				else
				{
					app.selUse = 0;
					app.area_check = 0;
				}
			}
			// Item type 25 and skill column 8 value 22 mark a single character; everything else
			// goes through skl_target_set with the area.
			if ((app.btl_com_dat == 3 && this.item_dat_tbl[(int)app.have_item_list[app.itemIdx]][2] == 25) || (app.btl_com_dat == 2 && this.skill_data_tbl[app.skillIdxSta][8] == 22))
			{
				this.btl_target_set(app, (int)app.selUse);
			}
			else
			{
				this.skl_target_set(app, (int)app.selUse, target, (int)app.area_check);
			}
		}
		else
		{
			if (sel_mode == 0)
			{
				if (target == 3 || target == 5)
				{
					// With btl_ply_max 4 and enemy 6 found, selUse becomes 2. The search cannot go
					// below zero here, so area 9 is used only when a caller-supplied selUse is
					// negative.
					app.selUse = (sbyte)(this.fast_area_tag_get(app, 1, 0, 1) - (int)app.btl_ply_max);
				}
				else
				{
					app.selUse = (sbyte)(this.fast_area_tag_get(app, 1, 0, 0) - (int)app.btl_ply_max);
				}
			}
			if (app.selUse >= 0)
			{
				app.area_check = (sbyte)app.btl_chr_area[(int)app.btl_ply_max + (int)app.selUse];
			}
			else
			{
				app.selUse = 0;
				app.area_check = 9;
			}
			this.skl_target_set(app, (int)app.btl_ply_max + (int)app.selUse, target, (int)app.area_check);
		}
	}


	/// <summary>
	/// Phase 6 targets selUse directly and phase 7 offsets it by btl_ply_max, as fast_tag_set_sub
	/// does for enemies. Phase 4 only redraws the existing marks, and tag_set_flg is set for every
	/// phase.
	/// </summary>
	private void tag_sel_draw(gameSystem.GameLib app)
	{
		switch (app.btl_pha)
		{
		case 6:
			this.btl_target_reset(app);
			this.btl_chr_icade_reset(app);
			if (app.btl_com_dat == 3)
			{
				this.skl_target_set(app, (int)app.selUse, (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1], (int)app.area_check);
				this.tag_area_draw_sub(app);
			}
			else
			{
				this.skl_target_set(app, (int)app.selUse, (int)this.skill_data_tbl[app.skillIdxSta][3], (int)app.area_check);
				this.tag_area_draw_sub(app);
			}
			break;
		case 7:
			this.btl_target_reset(app);
			this.btl_chr_icade_reset(app);
			if (app.btl_com_dat == 3)
			{
				for (int i = (int)app.btl_ply_max; i < (int)app.btl_chr_max; i++)
				{
					// Enemies that the item cannot reach are dimmed to 20 percent colour: size not
					// 2, item target type 3 to 5, and position 2. This is skipped when
					// bcombo_ply_flg is set.
					if ((int)app.btl_chr_size[i] != 2 && (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] >= 3 && (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] <= 5 && (int)app.btl_chr_pos[i] == 2 && !app.bcombo_ply_flg)
					{
						this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.2f, app.btl_chr_col[i, 1] * 0.2f, app.btl_chr_col[i, 2] * 0.2f, app.btl_chr_alpha_now[i], 0);
					}
				}
				this.skl_target_set(app, (int)app.btl_ply_max + (int)app.selUse, (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1], (int)app.area_check);
			}
			else
			{
				for (int i = (int)app.btl_ply_max; i < (int)app.btl_chr_max; i++)
				{
					// Dims enemies that CheckBattleAttack returns 0 for under an attack or target
					// type 4, or enemies not at position 0 for target types 3 and 5.
					if ((((int)app.btl_com_dat == 1 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 4) && this.CheckBattleAttack(app, i, (int)app.btl_chr_area[i]) == 0) || ((int)app.btl_com_dat != 1 && (int)app.btl_chr_size[i] != 2 && ((int)this.skill_data_tbl[app.skillIdxSta][3] == 3 || (int)this.skill_data_tbl[app.skillIdxSta][3] == 5) && (int)app.btl_chr_pos[i] != 0))
					{
						if (!app.bcombo_ply_flg)
						{
							this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0] * 0.2f, app.btl_chr_col[i, 1] * 0.2f, app.btl_chr_col[i, 2] * 0.2f, app.btl_chr_alpha_now[i], 0);
						}
					}
				}
				this.skl_target_set(app, (int)app.btl_ply_max + (int)app.selUse, (int)this.skill_data_tbl[app.skillIdxSta][3], (int)app.area_check);
			}
			this.tag_area_draw_sub(app);
			break;
		case 4:
			this.tag_area_draw_sub(app);
			break;
		}
		app.tag_set_flg = true;
	}


	private void tag_area_draw_sub(gameSystem.GameLib app)
	{
		int drawCnt = 0;
		for (int i = 0; i < (int)app.tag_set_idx_max; i++)
		{
			if ((int)app.btl_tag_set_tbl[i] != -1)
			{
				this.tag_area_draw(app, (int)app.btl_tag_set_tbl[i]);
				drawCnt++;
			}
		}
		// When nothing is marked in phase 6 or 7 and the target type is not 0, 1 or 4, bit 512 is
		// raised, but only while bit 8192 of btl_moji_flg is clear.
		if (drawCnt == 0 && (app.btl_pha == 7 || app.btl_pha == 6))
		{
			if (app.btl_com_dat == 3)
			{
				if ((int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] != 0 && (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] != 4 && (int)this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1] != 1 && ((int)app.btl_moji_flg & 8192) == 0)
				{
					app.btl_moji_flg |= 512;
					app.moji_time = 1;
				}
			}
			else if ((int)this.skill_data_tbl[app.skillIdxSta][3] != 0 && (int)this.skill_data_tbl[app.skillIdxSta][3] != 4 && (int)this.skill_data_tbl[app.skillIdxSta][3] != 1 && ((int)app.btl_moji_flg & 8192) == 0)
			{
				app.btl_moji_flg |= 512;
				app.moji_time = 1;
			}
		}
	}


	/// <summary>
	/// Restores each character's base colour; enemy slots are skipped once btl_short_cut_num
	/// reaches 16, while party slots are always restored.
	/// </summary>
	private void btl_chr_icade_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < (int)app.btl_chr_max; i++)
		{
			if ((int)app.btl_short_cut_num < 16 || i < app.btl_ply_max)
			{
				this.g3d_col_set_chr(app, i, app.btl_chr_col[i, 0], app.btl_chr_col[i, 1], app.btl_chr_col[i, 2], app.btl_chr_alpha_now[i], 0);
			}
		}
	}
}
