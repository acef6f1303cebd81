/*
 * Runs several party menu screens: a return to the system menu, a skill list, a formation and
 * position editor, and a check before a jewel screen opens. Each screen has an init method that
 * resets selection fields on the shared GameLib and registers ctrl, draw and ret delegates with
 * add_menu. The ctrl method reads the joypad trigger and held bitmasks each frame, draw renders
 * from the same fields, and ret undoes one level of selection or calls kill_menu. The screens
 * share selSys, selGrp, itemIdx, itemIdxSta, have_item_list and scr_hensu, where entry 269 + slot
 * holds a party slot's character id and entry 554 + id holds that character's grid cell.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
/// <summary>
/// Clears sub_cock_draw_cancel_flg, sets the title for the current language and pops the current
/// menu.
/// </summary>
void menu_rireki_ret(gameSystem.GameLib app)
{
	app.sub_cock_draw_cancel_flg = 0;
	if (gameSystem.japan != false)
	{
		app.menu_title = "システム";
	}
	else
	{
		app.menu_title = "System";
	}
	kill_menu();
}

void menu_senjyutu_init(gameSystem.GameLib app)
{
	app.selSys = app.selMnu;
	app.sftKeyChg2 = 0;
	app.itemIdx = 0;
	app.itemIdxSta = 0;
	app.sftKeyChg2 = 0;
	// The first slot holding character 0 or 4 becomes show_chr; if no slot matches, show_chr keeps
	// its earlier value.
	for (int i = 0; i < player_num_get(app); i++)
	{
		if (app.scr_hensu[269 + i] == 0 || app.scr_hensu[269 + i] == 4)
		{
			app.show_chr = (sbyte) i;
			break;
		}
	}
	use_skill_list_set(app, 4, app.scr_hensu[269 + app.show_chr], 3);
}

/// <summary>
/// Works in two steps: while show_chr_sel is 0 it only switches to character selection, and with
/// show_chr_sel set it opens the skill list for show_chr or shows a dialog.
/// </summary>
void menu_skill_init(gameSystem.GameLib app)
{
	if (app.show_chr_sel == 0)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		// Adding -17 to the mask clears only bit 16, so mnuFlg & ~16.
		app.mnuFlg &= -17;
		sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
	}
	else if (sint_get(app, app.scr_hensu, 394 + app.scr_hensu[269 + app.show_chr] * 2) > 0 && (app.scr_hensu[856 + app.scr_hensu[269 + app.show_chr]] & SYS_KEY_BUTTON_MOVE_END) == 0)
	{
		int chr = app.scr_hensu[269 + app.show_chr];
		app.selPos = 0;
		app.selGrp = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.selSubMnu = 0;
		app.sftKeyChg2 = 0;
		use_zoku_set(app, chr, 0);
		// use_skill_list_set takes a bit mask, so a group value of 2 becomes the mask 4.
		use_skill_list_set(app, 1 << app.use_zoku_tbl[0], chr, 0);
		app.selSys = 0;
		// Focus starts in the list (selSys 1) only if the list has entries and select was not
		// triggered on the same frame.
		if ((app.joyTrg & _KEY_DIR_SELECT) == 0L && app.have_item_list_max > 0)
		{
			app.selSys = 1;
		}
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
		drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);
		add_menu(new gameSystem.Delegate(menu_skill_ctrl), new gameSystem.Delegate(menu_skill_draw), new gameSystem.Delegate(menu_skill_ret));
	}
	else
	{
		app.mnuFlg &= -17;
		app.dialogFlg = 2;
		if (gameSystem.japan != false)
		{
			dialog(app, "使用できる状態ではありません！");
		}
		else
		{
			dialog(app, "Cannot use!");
		}
	}
}

void menu_skill_ctrl(gameSystem.GameLib app)
{
	int idx;
	int selectPressed;
	int chr;
	int listOfs = 0;
	int forceSelect = 0;
	int keyHandled = 0;
	chr = app.scr_hensu[269 + app.show_chr];
	// Shortcut keys count only while none of bits 1, 8, 64, 128 and 1024 are held; get_sc_key_idx
	// turns the triggered bit of 0xF000 into a group index.
	if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 61440L) != 0L)
	{
		idx = get_sc_key_idx(app.joyTrg & 61440L);
		if (app.selGrp != idx)
		{
			app.selGrp = idx;
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			// The last argument is 1 in battle and 0 outside it, so the list is rebuilt in the
			// matching mode.
			if (!app.battle_flg)
			{
				use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], chr, 0);
			}
			else
			{
				use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], chr, 1);
			}
			drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);
			sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
			app.selSys = 0;
			if (app.have_item_list_max > 0)
			{
				app.selSys = 1;
			}
			snd_req_sub(app, KEY_DIR_9, 1);
		}
		else if (app.battle_flg && app.have_item_list_max > 0)
		{
			app.selSys = 1;
		}
		// A handled shortcut skips all cursor and select handling for this frame.
		keyHandled = 1;
	}
	if (app.dialogFlg == 0 && keyHandled == 0)
	{
		if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
		{
			// The cursor keeps its offset inside the visible window while analog scrolling moves
			// the start. For example, itemIdx 5 with start 3 gives offset 2, and a new start of 6
			// gives 8, which becomes 7 if the list has 8 entries.
			idx = app.itemIdx - app.itemIdxSta;
			analog_item_start_idx_move(app, 2, 118 + listOfs, 255, 114, 0, app.have_item_list_max, 6, 2, ref app.itemIdxSta);
			app.itemIdx = app.itemIdxSta + idx;
			if (app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx = app.have_item_list_max - 1;
			}
			drag_button_idx_chk(0, app.itemIdxSta);
		}
		else
		{
			selectPressed = (app.joyTrg & _KEY_DIR_SELECT) == 0L ? 0 : 1;
			idx = app.itemIdx;
			app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 6, 0);
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || forceSelect != 0)
			{
				if (app.have_item_list_max > 0)
				{
					// With focus on the groups, the first select only moves focus into the list.
					if (app.selSys == 0)
					{
						if (selectPressed == 0)
						{
							snd_req_sub(app, KEY_DIR_9, 1);
						}
						else
						{
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						app.selSys = 1;
					}
					else if (!app.battle_flg)
					{
						// Outside battle a zero result from skill_use_chk means the skill can be
						// used; the value at 426 + id is passed as the resource to check.
						if (skill_use_chk(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], app.scr_hensu[426 + app.scr_hensu[269 + app.show_chr]], 0) == 0)
						{
							snd_req_sub(app, KEY_DIR_10, 1);
							app.joy_wait = 3L;
							// Column 2 equal to 6 with column 3 equal to 0 opens a party-wide
							// target selection (mode 5); every other case uses a single selection
							// (mode 6).
							if (skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 6)
							{
								if (skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0)
								{
									app.item_use_mode = 5;
									sel_ctrl_sub_init(app, 0, app.selUse, app.player_max, 1, 1);
								}
								else
								{
									app.item_use_mode = 6;
									sel_ctrl_init(app, 0, app.selUse, 1);
								}
							}
							else
							{
								app.item_use_mode = 6;
								sel_ctrl_init(app, 0, app.selUse, 1);
							}
							app.use_item_num = app.have_item_list[app.itemIdx];
							app.use_item_chr = app.scr_hensu[269 + app.show_chr];
							// Bit 8192 is part of the mask that menu_skill_draw tests, so the
							// skill list stops drawing while a target is picked.
							app.mnuFlg |= 8192;
							app.sftKeyChg2 = 0;
							app.show_chr_sel = 0;
							app.not_flip_cnt = 1;
							app.sub_cock_draw_cancel_flg = 1;
						}
					}
					else if (skill_data_tbl[app.have_item_list[app.itemIdx]][8] != KEY_DIR_10 && skill_data_tbl[app.have_item_list[app.itemIdx]][8] != 94 || living_chr_get(app, 0) != app.btl_ply_max)
					{
						// In combo mode each select appends one skill until stan_skill_list_idx
						// reaches bcombo_num_max, and only the select that fills it commits the
						// turn.
						if (app.bcombo_ply_flg)
						{
							if (app.stan_skill_list_idx != app.bcombo_num_max)
							{
								app.stan_skill_list[app.stan_skill_list_idx++] = app.have_item_list[app.itemIdx];
							}
							app.sftKeyChg = 3;
							snd_req_sub(app, KEY_DIR_10, 1);
						}
						if (!app.bcombo_ply_flg || app.stan_skill_list_idx == app.bcombo_num_max)
						{
							// The current phase is pushed so that a failed check can pop it; the
							// push and the pop must stay paired.
							app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
							app.selUse = 0;
							app.btl_com_dat = 2;
							// The acting character comes from the head of btl_act_que_tbl, and its
							// sp from btl_chr_sp is passed to the check; combo mode skips the
							// check.
							chr = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
							app.skillIdxSta = app.have_item_list[app.itemIdx];
							if (app.bcombo_ply_flg || skill_use_chk(app, chr, app.skillIdxSta, app.btl_chr_sp[app.btl_act_que_tbl[0]], 1) == 0)
							{
								if (!app.bcombo_ply_flg)
								{
									snd_req_sub(app, KEY_DIR_10, 1);
								}
								app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
								app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short) app.skillIdxSta;
								app.not_flip_cnt = 1;
								app.sftKeyChg2 = 0;
								app.tag_set_flg = false;
								// Skill types 6 and 7 move to phase 6 with fast_tag_set(0); every
								// other type moves to phase 7 with fast_tag_set(1).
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
								if (app.bcombo_ply_flg)
								{
									app.sftKeyChg2 = KEY_DIR_30;
								}
							}
							else
							{
								app.ret_btl_pha_idx--;
								app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
							}
						}
					}
					// Any select on a non-empty list ends the frame here, even when the skill was
					// refused.
					return;
				}
			}
			// Moving the list cursor while focus is on the groups shifts focus into the list.
			if (app.selSys == 0 && idx != app.itemIdx)
			{
				if (app.have_item_list_max > 0)
				{
					app.selSys = 1;
				}
			}
			else if (app.selSys == 0)
			{
				idx = UpdateSelection(app);
				if (idx != app.selGrp)
				{
					app.selGrp = idx;
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					if (!app.battle_flg)
					{
						use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], chr, 0);
					}
					else
					{
						use_skill_list_set(app, 1 << app.use_zoku_tbl[app.selGrp], chr, 1);
					}
					drag_button_init(0, 1, 377, 100, app.have_item_list_max, 3, 2, app.itemIdxSta);
				}
			}
			else
			{
				item_csr_ctrl(app, 3, app.have_item_list_max, 2);
				drag_button_idx_chk(0, app.itemIdxSta);
			}
		}
	}
}

/// <summary>
/// Bits 8192 and 1048576 both hide the skill list.
/// </summary>
void menu_skill_draw(gameSystem.GameLib app)
{
	if ((app.mnuFlg & 1056768) == 0)
	{
		chr_skill_draw(app, 0);
	}
}

void menu_skill_ret(gameSystem.GameLib app)
{
	// With backKeyOnFlg 0, selSys is forced to 0, so the screen always exits instead of moving
	// focus back to the groups.
	if (backKeyOnFlg == 0)
	{
		app.selSys = 0;
	}
	if (app.selSys == 0)
	{
		app.sftKeyChg2 = 0;
		app.show_chr_sel = 1;
		sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
		if (gameSystem.japan != false)
		{
			app.menu_title = "メニュー";
		}
		else
		{
			app.menu_title = "Menu";
		}
		kill_menu();
	}
	else
	{
		app.selSys = 0;
		sel_ctrl_init(app, 1, app.selGrp, app.use_zoku_max);
	}
}

void menu_narabi_init(gameSystem.GameLib app)
{
	int i;
	int chrId;
	int formationMode;
	formationMode = 0;
	app.sftKeyChg = 3;
	app.selCurPos = -1;
	app.selPos = 0;
	app.selSys = 0;
	app.selGrp = 0;
	app.genCnt = 0;
	app.itemIdx = 0;
	app.itemIdxSta = 0;
	narabi_chk(app);
	sel_ctrl_sub_init(app, 2, 0, app.player_max, 1, 0);
	app.selSubPos = 0;
	app.have_item_list_max = 0;
	// The formation list exists only with at least five party members and scr_hensu[KEY_DIR_8] at
	// 160 or more; ctrl, draw and ret test the same condition.
	if (app.player_max >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
	{
		app.selSys = 1;
		app.jinkei_sel = app.scr_hensu[1000];
		back_jinkei_pos(app);
		// Formation id 0 is always listed, and ids 1 to 13 are listed when bit id + 1 is set in
		// the bit array at 1001; itemIdx ends on the entry matching scr_hensu[1000].
		for (i = 0; i < 14; i++)
		{
			if (i == 0 || sint_bit_get(app, app.scr_hensu, 1001, 2, i + 1) != 0)
			{
				app.have_item_list[app.have_item_list_max++] = (short) i;
				if (app.scr_hensu[1000] == i)
				{
					app.itemIdx = app.have_item_list_max - 1;
				}
			}
		}
		now_jinkei_pos_chg(app, app.scr_hensu[1000]);
		if (gameSystem.japan != false)
		{
			app.menu_title = "陣形／隊列";
		}
		else
		{
			app.menu_title = "Formation/Position";
		}
		app.itemIdxSta = app.itemIdx;
		// The window of 5 rows is pulled back so it stays full. With 14 entries and itemIdx 11, 11
		// + 5 >= 14 gives a start of 9; with 3 entries the start of -2 is clamped to 0.
		if (app.itemIdxSta + 5 >= app.have_item_list_max)
		{
			app.itemIdxSta = app.have_item_list_max - 5;
			if (app.itemIdxSta < 0)
			{
				app.itemIdxSta = 0;
			}
		}
		drag_button_init(0, 1, 376, 86, app.have_item_list_max, 5, 1, app.itemIdxSta);
		formationMode = 1;
	}
	else if (gameSystem.japan != false)
	{
		app.menu_title = "隊列";
	}
	else
	{
		app.menu_title = "Position";
	}
	app.sub_cock_draw_cancel_flg = 1;
	// Row 0 of btl_cam_dat gives the camera position in columns 0 to 2, the Euler angles in
	// columns 3 to 5 and the field of view in column 6.
	app._cam = new Vector3(this.btl_cam_dat[0, 0], this.btl_cam_dat[0, 1], this.btl_cam_dat[0, 2]);
	app._rot = Quaternion.Euler(this.btl_cam_dat[0, 3], this.btl_cam_dat[0, 4], this.btl_cam_dat[0, 5]);
	app.field_of_view = this.btl_cam_dat[0, 6];
	for (i = 0; i < app.player_max; i++)
	{
		if (app.scr_hensu[269 + i] != -1)
		{
			chrId = app.scr_hensu[269 + i];
			// Slots holding -1 are skipped; each model loads into the register matching its
			// character id.
			GSYS.fbx_data_read(0 + chrId, "cha/cha0" + chrId);
		}
	}
	narabi_work_pos_chg(app, formationMode);
	add_menu(new gameSystem.Delegate(menu_narabi_ctrl), new gameSystem.Delegate(menu_narabi_draw), new gameSystem.Delegate(menu_narabi_ret));
}

void menu_narabi_ctrl(gameSystem.GameLib app)
{
	int i;
	int j;
	int decide;
	int moved;
	decide = 0;
	moved = 0;
	// The nine shortcut bits 12 to 20 (mask 2093056) map to grid cells; cell i becomes selPos i /
	// 3 and selSubPos i % 3, so cell 7 gives 2 and 1.
	if ((app.joyCnt & 1225L) == 0L)
	{
		// The grid is active when there is no formation list (selSys 0) or after a formation has
		// been confirmed (selGrp 1).
		if (app.selSys == 0 || app.selGrp != 0)
		{
			if ((app.joyTrg & 2093056L) != 0L)
			{
				i = get_sc_key_idx(app.joyTrg & 2093056L);
				if (i == app.selPos * 3 + app.selSubPos)
				{
					decide = 1;
				}
				else
				{
					app.selPos = (short) (i / 3);
					app.selSubPos = (short) (i % 3);
					if (touch_mode == 0)
					{
						snd_req_sub(app, KEY_DIR_9, 1);
					}
					else
					{
						decide = 1;
					}
				}
			}
		}
	}
	int k;
	if (app.selSys == 0 || app.selGrp != 0)
	{
		if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || decide != 0)
		{
			// Finds the slot whose character stands on the cursor cell; i ends at player_max when
			// the cell is empty.
			for (i = 0; i < app.player_max; i++)
			{
				if (app.scr_hensu[554 + app.scr_hensu[269 + i]] == app.selPos * 3 + app.selSubPos)
				{
					break;
				}
			}
			// The first confirm picks a character and is ignored on an empty cell; the second
			// moves it with party_pos_chg.
			if (app.selCurPos < 0)
			{
				if (i < app.player_max)
				{
					app.selCurPos = (short) (app.selPos * 3 + app.selSubPos);
					app.selCurSubPos = (short) i;
					moved = 1;
				}
			}
			else if (app.selSys == 0 || i < app.player_max || app.have_item_list[app.itemIdx] == 0)
			{
				party_pos_chg(app, app.selCurSubPos, app.selPos * 3 + app.selSubPos, 0);
				app.selCurPos = -1;
				moved = 1;
				if (app.player_max > 5)
				{
					app.jinkei_sel = (short) get_now_yell(app);
				}
				k = 0;
				if (app.player_max >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
				{
					k = 1;
				}
				narabi_work_pos_chg(app, k);
			}
			if (moved != 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
			}
		}
		else if ((app.joyCnt & 1L) != 0L)
		{
			// selPos and selSubPos each wrap within 0 to 2.
			app.selPos--;
			if (app.selPos < 0)
			{
				app.selPos += 3;
			}
			snd_req_sub(app, KEY_DIR_9, 1);
		}
		else if ((app.joyCnt & 8L) != 0L)
		{
			app.selPos++;
			if (app.selPos >= 3)
			{
				app.selPos = 0;
			}
			snd_req_sub(app, KEY_DIR_9, 1);
		}
		else if ((app.joyCnt & 192L) != 0L)
		{
			if ((app.joyCnt & 64L) != 0L)
			{
				app.selSubPos++;
				if (app.selSubPos >= 3)
				{
					app.selSubPos = 0;
				}
			}
			else if ((app.joyCnt & 128L) != 0L)
			{
				app.selSubPos--;
				if (app.selSubPos < 0)
				{
					app.selSubPos = 2;
				}
			}
			snd_req_sub(app, KEY_DIR_9, 1);
		}
	}
	else
	{
		k = 0;
		// j holds the old cursor so that any change previews the new formation.
		j = app.itemIdx;
		if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
		{
			i = app.itemIdx - app.itemIdxSta;
			analog_item_start_idx_move(app, 2, 115, 408, 97, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);
			app.itemIdx = app.itemIdxSta + i;
			drag_button_idx_chk(0, app.itemIdxSta);
		}
		else
		{
			app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 9, 5, 0);
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
			{
				app.selGrp = 1;
				snd_req_sub(app, KEY_DIR_10, 1);
				// Confirming stores the formation id, re-places the party with party_pos_chg(-1,
				// -1) and moves focus to the grid.
				app.scr_hensu[1000] = app.have_item_list[app.itemIdx];
				party_pos_chg(app, -1, -1, 0);
				k = 1;
			}
			else
			{
				item_csr_ctrl(app, 5, app.have_item_list_max, 1);
				drag_button_idx_chk(0, app.itemIdxSta);
			}
		}
		if (j != app.itemIdx)
		{
			now_jinkei_pos_chg(app, app.have_item_list[app.itemIdx]);
			k = 1;
		}
		if (k != 0)
		{
			narabi_work_pos_chg(app, 1);
		}
	}
}

void menu_narabi_draw(gameSystem.GameLib app)
{
	int rP;
	int rPy;
	int i;
	int j;
	int k;
	int m;
	int chr;
	int ptn;
	int colPar;
	int pl;
	string[] narabi_setumei_tbl = new string[] { "中列：物理ダメージが１５％ダウン。", "後列：物理ダメージが３０％ダウン。", "鞭は後列で１５％ダウン。" };
	string[] narabi_name_tbl = new string[] { "前列", "中列", "後列" };
	string[] e_narabi_setumei_tbl = new string[] { "Midguard: Physical damage 15% down.", "Rearguard: Physical damage 30% down.", "Whip damage 15% down in the rearguard." };
	string[] e_narabi_name_tbl = new string[] { "Vanguard", "Midguard", "Rearguard" };
	// Without the formation list the layout shifts 219 pixels further left.
	pl = -15;
	if (app.player_max < 5 || app.scr_hensu[KEY_DIR_8] < 160)
	{
		pl = -234;
	}
	name_window_draw(app, 209, 0, 542, 51);
	window_draw(app, -screen_ofx, 562, screen_width, 78, 8);
	menu_line_draw(app, -screen_ofx, 70, screen_width);
	if (app.player_max >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
	{
		__setColor(app, 15260331);
		_fillRect(480, 85, 2, 467);
		__setColor(app, 0);
		_fillRect(480, 550, 2, 2);
	}
	__setColor(app, 16777215);
	_drawString(app.menu_title, 243, KEY_DIR_0);
	setHutiColor(app, 0);
	__setColor(app, 16777215);
	for (i = 0; i < 3; i++)
	{
		if (gameSystem.japan != false)
		{
			drawString_sub(app, narabi_setumei_tbl[i], 522 + pl, 84 + i * KEY_DIR_15, 4);
			drawString_sub(app, narabi_name_tbl[i], 560 + i * KEY_ALL_WORK_IDX + pl, 176, 4);
		}
		else
		{
			drawString_sub(app, e_narabi_setumei_tbl[i], 522 + pl, 84 + i * KEY_DIR_15, 4);
			drawString_sub(app, e_narabi_name_tbl[i], 584 + i * KEY_ALL_WORK_IDX + pl, 176, 5);
		}
	}
	setHutiColor(app, 0);
	__setColor(app, 16777215);
	if (gameSystem.japan != false)
	{
		drawString_sub(app, "キャラをタップすると並び替えが出来ます。", 500 + pl, 500, 4);
		drawString_sub(app, "番号はキャラクターの並び順番です。", 500 + pl, 530, 4);
	}
	else
	{
		setFont(0, KEY_DIR_12);
		drawString_sub(app, "Character positions can be changed by tapping on", 500 + pl, 500, 4);
		drawString_sub(app, "them. The number indicates their position order.", 500 + pl, 530, 4);
		setFont(0, KEY_DIR_14);
	}
	if (app.player_max >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
	{
		if (app.have_item_list_max > 0)
		{
			drag_area_set(0, 96, KEY_DIR_20, 376, 585, 0, KEY_DIR_ANA_ALL, 5, 1, 376, 86, 0, 97);
			k = -1;
			if (gameSystem.japan != false)
			{
				item_list_draw(app, 96, 82, 376, 86, 0, 97, app.have_item_list, jinkei_name_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, k, 7, -1);
			}
			else
			{
				item_list_draw(app, 96, 82, 376, 86, 0, 97, app.have_item_list, e_jinkei_name_tbl, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, k, 7, -1);
			}
			setHutiColor(app, 0);
			__setColor(app, 16777215);
			if (gameSystem.japan != false)
			{
				drawString_sub(app, jinkei_setumei_tbl[app.have_item_list[app.itemIdx] * 2], 96, 572, 0);
				drawString_sub(app, jinkei_setumei_tbl[(app.have_item_list[app.itemIdx] * 2) + 1], 96, 604, 0);
			}
			else
			{
				drawString_sub(app, e_jinkei_setumei_tbl[app.have_item_list[app.itemIdx] * 2], 96, 572, 0);
				drawString_sub(app, e_jinkei_setumei_tbl[(app.have_item_list[app.itemIdx] * 2) + 1], 96, 604, 0);
			}
		}
	}
	else if (app.selCurPos < 0)
	{
		if (gameSystem.japan != false)
		{
			drawString_sub(app, "移動したいキャラクターを選んでください", 96, 572, 0);
		}
		else
		{
			drawString_sub(app, "Please select a character to move.", 96, 572, 0);
		}
	}
	else if (gameSystem.japan != false)
	{
		drawString_sub(app, "移動したい場所を選んでください", 96, 572, 0);
	}
	else
	{
		drawString_sub(app, "Please select a position to move to.", 96, 572, 0);
	}
	// Cell (i, j) is drawn at x = pl + 531 + j * 126 + i * 9 and y = 220 + i * 93 or 187 by
	// integer math. Pattern 73 is normal, 71 marks the cursor only when sys_save[31] is nonzero,
	// and 72 marks the picked cell.
	for (j = 0; j < 3; j++)
	{
		for (i = 0; i < 3; i++)
		{
			ptn = 73;
			colPar = 100;
			if (app.selSys == 0 || app.selGrp != 0)
			{
				if (i == app.selPos && j == app.selSubPos && app.sys_save[31] != 0)
				{
					ptn = 71;
					colPar = icade_col_par_get();
				}
				else if (app.selCurPos >= 0 && i * 3 + j == app.selCurPos)
				{
					ptn = 72;
				}
				// Touch ids 12 to 20, one per cell, are the same numbers as the shortcut bits
				// tested in menu_narabi_ctrl.
				sys_key_req(12 + i * 3 + j, pl + 531 + 10 + j * 70 * 180 / 100 + i * 5 * 180 / 100, 220 + i * 52 * 180 / 100, 90, 90, 1, 2);
			}
			SprReqSub(shared_data.all_img[(int) app.all_idx[ptn]], pl + 531 + j * 70 * 180 / 100 + i * 5 * 180 / 100, 220 + i * 52 * 180 / 100, app.all_ptn[ptn * 4], app.all_ptn[ptn * 4 + 1], app.all_ptn[ptn * 4 + 2], app.all_ptn[ptn * 4 + 3], 0, 0, 90, 90, 0, -1, 0, 100, colPar);
		}
	}
	draw3d_start(0, 0, 960, 640);
	draw3d_camera2(app._cam, app._rot, app._up, app.field_of_view);
	for (i = 0; i < app.player_max; i++)
	{
		M_postTranslate2(0 + app.scr_hensu[269 + i], app.btl_chr_pos_dat[i, 0], app.btl_chr_pos_dat[i, 1], app.btl_chr_pos_dat[i, 2]);
		g3d_req(GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]]);
	}
	draw3d_end();
	// Number badges follow the scan order of occupied cells, with j outer and i inner, so m counts
	// only filled cells.
	m = 0;
	for (j = 0; j < 3; j++)
	{
		for (i = 0; i < 3; i++)
		{
			rP = 531 + j * 70 * 180 / 100 + i * 5 * 180 / 100 + pl;
			rPy = 220 + i * 52 * 180 / 100;
			for (k = 0; k < app.player_max; k++)
			{
				chr = app.scr_hensu[269 + k];
				if (app.scr_hensu[554 + chr] == i * 3 + j)
				{
					draw_ptn_sub2(app, 377 + m, rP + 75, rPy + 61, 50, 50, 0, 100, 100, 0, 0, 0, 0, 0, 0);
					m++;
					break;
				}
			}
		}
	}
	if (app.player_max >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
	{
		// The scroll bar range spans all but 4 rows of 97 pixels each.
		i = app.have_item_list_max - 4;
		if (i < 0)
		{
			i = 0;
		}
		draw_item_bar_analog(app, KEY_DIR_12, 85, 468, i * 97, 97, app.itemIdxSta * 97);
	}
	// Dims the half of the screen that does not have focus.
	if (app.selSys != 0)
	{
		if (app.selGrp == 0)
		{
			fillRectRGB(482, 72, 478 + screen_ofx, 490, 2130706432, 0, 1);
		}
		else
		{
			fillRectRGB(0 - screen_ofx, 72, 478 + screen_ofx, 490, 2130706432, 0, 1);
		}
	}
}

void menu_narabi_ret(gameSystem.GameLib app)
{
	// Each back press undoes one level: a pending genCnt, then a picked character, then a
	// confirmed formation, then the whole screen.
	if (app.genCnt != 0)
	{
		app.genCnt = 0;
	}
	else if (app.selCurPos >= 0)
	{
		app.selPos = (short) (app.selCurPos / 3);
		app.selSubPos = (short) (app.selCurPos % 3);
		app.selCurPos = -1;
	}
	else
	{
		int idx;
		if (app.selGrp != 0)
		{
			app.selGrp = 0;
			// With entry 0 chosen, now_pos_jinkei_chg looks for a formation matching the current
			// positions; if it is not listed, the formation falls back to 0.
			if (app.have_item_list[app.itemIdx] == 0)
			{
				int jinkei = now_pos_jinkei_chg(app);
				if (jinkei != 0)
				{
					for (idx = 1; idx < app.have_item_list_max; idx++)
					{
						if (app.have_item_list[idx] == jinkei)
						{
							app.itemIdx = idx;
							// Entries below 5 show from the top; a later entry beyond the window
							// becomes the start, which is clamped to max - 5.
							if (app.itemIdx < 5)
							{
								app.itemIdxSta = 0;
							}
							else if (app.itemIdxSta + 5 - 1 < app.itemIdx)
							{
								app.itemIdxSta = app.itemIdx;
								if (app.itemIdxSta + 5 >= app.have_item_list_max)
								{
									app.itemIdxSta = app.have_item_list_max - 5;
								}
							}
							drag_button_init(0, 1, 376, 86, app.have_item_list_max, 5, 1, app.itemIdxSta);
							break;
						}
					}
					if (idx >= app.have_item_list_max)
					{
						jinkei = 0;
					}
				}
				app.scr_hensu[1000] = (short) jinkei;
			}
			back_jinkei_pos(app);
		}
		else
		{
			if (app.selSys == 1)
			{
				reset_back_jinkei_pos(app);
			}
			app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			if (gameSystem.japan != false)
			{
				app.menu_title = "メニュー";
			}
			else
			{
				app.menu_title = "Menu";
			}
			app.sub_cock_draw_cancel_flg = 0;
			app.selSys = 0;
			// Deletes records 0 to 5, matching the six slots.
			for (idx = 0; idx < 6; idx++)
			{
				deleteGameObjectRec(0 + idx);
			}
			kill_menu();
		}
	}
}

void narabi_work_pos_chg(gameSystem.GameLib app, int type)
{
	int i;
	int j;
	// Each type has a 9-row block. Row type * 9 + (cell % 3) * 3 + cell / 3 transposes the cell,
	// so cell 5 in formation mode reads row 16. Characters 0 and 4 get 0.04 added to column 0.
	type *= 9;
	for (i = 0; i < 6; i++)
	{
		if (app.scr_hensu[269 + i] >= 0)
		{
			for (j = 0; j < 6; j++)
			{
				app.btl_chr_pos_dat[i, j] = this.narabi_pos_tbl[type + app.scr_hensu[554 + app.scr_hensu[269 + i]] % 3 * 3 + app.scr_hensu[554 + app.scr_hensu[269 + i]] / 3, j];
				if (j == 0)
				{
					if (app.scr_hensu[269 + i] == 0)
					{
						app.btl_chr_pos_dat[i, j] += 0.04f;
					}
					else if (app.scr_hensu[269 + i] == 4)
					{
						app.btl_chr_pos_dat[i, j] += 0.04f;
					}
				}
			}
		}
	}
}

/// <summary>
/// Follows the same two steps as menu_skill_init; the jewel screen needs an equipment value of at
/// least 257 at soubi_idx_tbl[2] + id.
/// </summary>
void menu_jewel_init(gameSystem.GameLib app)
{
	if (app.show_chr_sel == 0)
	{
		app.show_chr_sel = 1;
		app.mnuFlg &= -17;
		sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
	}
	else if (app.scr_hensu[soubi_idx_tbl[2] + app.scr_hensu[269 + app.show_chr]] >= 257)
	{
		app.show_equ_sel = 0;
		app.selEqu = 0;
		app.selAsk = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selSys = 0;
		app.selOpt = 0;
		app.selGrp = 0;
		app.selOptSta = 0;
		app.sub_cock_draw_cancel_flg = 1;
		jewel_list_set(app, app.scr_hensu[269 + app.show_chr]);
		drag_button_init(0, 1, 358, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
		if (app.mnuMax > 0)
		{
			app.sftKeyChg2 = KEY_DIR_25;
		}
		app.jewel_drag_flg = 0;
		// The equipped item at 546 + id gives a type in column 1, which indexes
		// hurts_type_size_tbl for the x and y sizes.
		int hurtsType = item_dat_tbl[app.scr_hensu[546 + app.scr_hensu[269 + app.show_chr]]][1];
		app.hurts_size_x = hurts_type_size_tbl[hurtsType, 0];
		app.hurts_size_y = hurts_type_size_tbl[hurtsType, 1];
		app.list_camera_cancel = 0;
		add_menu(new gameSystem.Delegate(menu_jewel_ctrl), new gameSystem.Delegate(menu_jewel_draw), new gameSystem.Delegate(menu_jewel_ret));
	}
	else
	{
		app.mnuFlg &= -17;
		app.dialogFlg = 2;
		if (gameSystem.japan != false)
		{
			dialog(app, "ハーツを装備していません！");
		}
		else
		{
			dialog(app, "No rubix equipped!");
		}
	}
}
}
