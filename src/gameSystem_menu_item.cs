/*
 * Runs the Item menu, its warp map, the return from help and the start of the status screen. Each
 * screen is a triple of handlers that add_menu pushes and kill_menu pops. menu_item_init lists the
 * first of four tabs and pushes menu_item_ctrl, menu_item_draw and menu_item_ret. Choosing an item
 * can enter battle targeting, set use-target bits in mnuFlg, or, for kind 41, set bit 1048576 and
 * push the warp handlers, which reuse menu_item_draw. GameLib fields such as selSys, selGrp,
 * itemIdx, itemIdxSta, use_item_num, genCnt and genFlg carry state between these handlers from
 * frame to frame.
 */
using System;
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Return handler for help. At phase 0 it restores the main-menu selector from selMnu, resets
    /// the title and pops help with kill_menu. At any other phase it frees image slot 40 and drops
    /// back to phase 0, so help stays open with its title reset.
    /// </summary>
    private void menu_help_ret(gameSystem.GameLib app) {
        if (app.sys_menu_pha == 0) {
            this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
            app.genCnt = 0;
            app.sub_cock_draw_cancel_flg = 0;
            if (gameSystem.japan) {
                app.menu_title = "メニュー";
            }
            else {
                app.menu_title = "Menu";
            }
            this.kill_menu();
        }
        else {
            this.image_delete(app, 40);
            app.sys_menu_pha = 0;
            if (gameSystem.japan) {
                app.menu_title = "ヘルプ";
            }
            else {
                app.menu_title = "Help";
            }
        }
    }

    /// <summary>
    /// Opens the Item menu. It clears the list and cursor state, stores the party size in
    /// player_max for later target choice, lists category 0 and pushes the item handlers.
    /// </summary>
    private void menu_item_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.player_max = (sbyte)this.player_num_get(app);
        this.item_list_make(app, 0);
        // Focus goes to the list (selSys 1) only when the list has entries and bit 1024 of joyTrg
        // did not just fire; otherwise focus stays on the tab row.
        if ((app.joyTrg & (long)1024) == (long)0 && app.have_item_list_max > 0) {
            app.selSys = 1;
        }
        // The tab selector has four entries, matching the four tab images menu_item_draw shows
        // outside battle.
        this.sel_ctrl_init(app, 1, (int)app.selGrp, 4);
        GSYS.res_unload_req_flg = 1;
        // The drag area is sized from the count item_list_make just produced, so it must come
        // after that call.
        this.drag_button_init(0, 1, 377, 100, (int)app.have_item_list_max, 3, 2, app.itemIdxSta);
        this.add_menu(new gameSystem.Delegate(this.menu_item_ctrl), new gameSystem.Delegate(this.menu_item_draw),
            new gameSystem.Delegate(this.menu_item_ret));
    }

    /// <summary>
    /// Per-frame input for the item screen. Nothing runs while mnuFlg holds bit 128 or 134217728
    /// (together 134217856) or item_chg_flg is set, so a target choice pushed over this menu gets
    /// the input.
    /// </summary>
    private void menu_item_ctrl(gameSystem.GameLib app) {
        int num;
        int num2;
        int num3 = 0;
        int num4 = 0;
        // Maps tab index to the category passed to item_list_make: tab 1 lists category 1, tab 2
        // category 8 and tab 3 category 4.
        int[] array = new int[]
        {
            0,
            1,
            8,
            4
        };
        if ((app.mnuFlg & 134217856) == 0 && app.item_chg_flg == 0) {
            // Bits 12 to 15 of joyTrg (mask 61440) pick a tab directly, but only while no bit of
            // 1225 is held in joyCnt.
            if ((app.joyCnt & (long)1225) == (long)0 && (app.joyTrg & (long)61440) != (long)0) {
                num = this.get_sc_key_idx(app.joyTrg & (long)61440);
                // A new tab rebuilds the list, drag area and selector from the top, and focus goes
                // to the list if it has entries; the tab already shown changes nothing.
                if (app.selGrp != (sbyte)num) {
                    this.snd_req_sub(app, 21, 1);
                    app.selGrp = (sbyte)num;
                    app.itemIdx = 0;
                    app.itemIdxSta = 0;
                    this.item_list_make(app, array[(int)app.selGrp]);
                    this.drag_button_init(0, 1, 377, 100, (int)app.have_item_list_max, 3, 2, app.itemIdxSta);
                    this.sel_ctrl_init(app, 1, (int)app.selGrp, 4);
                    app.selSys = 0;
                    if (app.have_item_list_max > 0) {
                        app.selSys = 1;
                    }
                }

                // num4 ends this frame's handling either way, so the same trigger is not also read
                // as list input below.
                num4 = 1;
            }

            if (num4 == 0) {
                // While bit 2^52 of joy is held and drag button 0 is idle, the list scrolls by
                // analog input instead of by cursor.
                if ((app.joy & (long)4503599627370496) != (long)0 &&
                    this.drag_button_stat_chk(0) == 0) {
                    // The cursor keeps its offset from the first visible entry. Example: itemIdx 7
                    // with itemIdxSta 4 gives offset 3; if the start moves to 6 in an 8-item list,
                    // itemIdx becomes 9 and is clamped to 7.
                    num = (int)(app.itemIdx - app.itemIdxSta);
                    this.analog_item_start_idx_move(app, 2, 118, 255, 114, 0, (int)app.have_item_list_max, 6, 2,
                        ref app.itemIdxSta);
                    app.itemIdx = (short)((int)app.itemIdxSta + num);
                    if ((int)app.itemIdx >= (int)app.have_item_list_max) {
                        app.itemIdx = (short)((int)app.have_item_list_max - 1);
                    }

                    this.drag_button_idx_chk(0, app.itemIdxSta);
                }
                else {
                    // num2 records whether bit 1024 fired, and num keeps the cursor from before
                    // item_list_ctrl moves it, so a move can be detected further down.
                    num2 = ((app.joyTrg & (long)1024) == (long)0) ? 0 : 1;
                    num = (int)app.itemIdx;
                    app.itemIdx = this.item_list_ctrl(app, (int)app.itemIdx, (int)app.itemIdxSta, 0, 6, 0);
                    if ((app.joyTrg & (long)1024) != (long)0 || num3 != 0) {
                        if (app.have_item_list_max > 0) {
                            // The first bit-1024 press with focus on the tabs only moves focus
                            // into the list and plays a sound.
                            if (app.selSys == 0) {
                                if (num2 == 0) {
                                    this.snd_req_sub(app, 21, 1);
                                }
                                else {
                                    this.snd_req_sub(app, 22, 1);
                                }

                                app.selSys = 1;
                            }
                            else if (app.selGrp == 0) {
                                app.joy_wait = (long)3;
                                if (app.battle_flg) {
                                    // In battle, an item of kind 25 is refused when
                                    // living_chr_get(app, 0) equals btl_ply_max. An item with bit
                                    // 128 in effect column 2 is refused while scr_hensu[317] is
                                    // 149, 150, 160, 168 or 192, or while scr_flg[137] is set.
                                    if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] != 25 ||
                                        this.living_chr_get(app, 0) != (int)((sbyte)app.btl_ply_max)) {
                                        if ((this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] &
                                             128) == 0 || (app.scr_hensu[317] != 149 && app.scr_hensu[317] != 160 &&
                                                           app.scr_hensu[317] != 150 && app.scr_hensu[317] != 168 &&
                                                           app.scr_hensu[317] != 192 && app.scr_flg[137] == 0)) {
                                            // The current battle phase is saved in num2 and pushed
                                            // onto ret_btl_pha after the switch to phase 6, so the
                                            // phase can be restored when targeting ends.
                                            num2 = (int)app.btl_pha;
                                            app.btl_pha = 6;
                                            app.btl_com_dat = 3;
                                            app.tag_set_flg = false;
                                            app.not_flip_cnt = 1;
                                            // Kind 27 goes to phase 7, takes skillIdxSta from
                                            // effect column 4 and calls fast_tag_set_sub with mode
                                            // 1. Every other kind uses mode 0. Both pass effect
                                            // column 1.
                                            if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==
                                                27) {
                                                app.area_check = 0;
                                                app.btl_pha = 7;
                                                app.skillIdxSta =
                                                    (sbyte)
                                                        this.item_effect_no_tbl[(int)
                                                            app.have_item_list[(int)app.itemIdx]][4];
                                                this.fast_tag_set_sub(app, 1, 0,
                                                    this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
                                            }
                                            else {
                                                this.fast_tag_set_sub(app, 0, 0,
                                                    this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1]);
                                            }

                                            this.snd_req_sub(app, 22, 1);
                                            app.ret_btl_pha[(int)(app.ret_btl_pha_idx++)] = (byte)num2;
                                        }
                                    }
                                }
                                else {
                                    // Outside battle the item's own scr_flg entry is checked. Ids
                                    // below 379 use scr_flg[590 + id], and ids from 379 up use
                                    // scr_flg[530 + id - 379], so id 380 reads scr_flg[531].
                                    num = 590;
                                    num2 = (int)app.have_item_list[(int)app.itemIdx];
                                    if ((int)app.have_item_list[(int)app.itemIdx] >= 379) {
                                        num = 530;
                                        num2 = (int)app.have_item_list[(int)app.itemIdx] - 379;
                                    }

                                    // The item also needs bit 16 in item_dat_tbl column 0. If
                                    // either check fails, the press is ignored without a sound.
                                    if (app.scr_flg[num + num2] != 0 &&
                                        (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][0] & 16) != 0) {
                                        this.snd_req_sub(app, 22, 1);
                                        app.sftKeyChg2 = 0;
                                        // Kinds 36, 38, 39 and 6 to 8 use item_use_mode 2 with a
                                        // one-entry selector and set mnuFlg bit 128.
                                        if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 36 ||
                                            this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 38 ||
                                            this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] == 39 ||
                                            (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 6 &&
                                             this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <= 8)) {
                                            app.item_use_mode = 2;
                                            this.sel_ctrl_init(app, 0, (int)app.selUse, 1);
                                            app.mnuFlg |= 128;
                                            app.sub_cock_draw_cancel_flg = 1;
                                        }
                                        else if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==
                                                 41) {
                                            // Kind 41 opens the warp map only when scr_hensu[1087]
                                            // is 0 and world_map_chk on scr_hensu[299] returns 0;
                                            // otherwise a dialog reports failure and sftKeyChg
                                            // drops to 0. Bit 1048576 is set before
                                            // menu_item_warp_init so menu_item_draw switches to
                                            // the warp layout.
                                            if (app.scr_hensu[1087] == 0 &&
                                                this.world_map_chk((int)app.scr_hensu[299]) == 0) {
                                                app.mnuFlg |= 1048576;
                                                this.menu_item_warp_init(app);
                                            }
                                            else {
                                                app.sftKeyChg = 0;
                                                app.dialogFlg = 2;
                                                if (gameSystem.japan) {
                                                    this.dialog(app, "使用出来ませんでした｡");
                                                }
                                                else {
                                                    this.dialog(app, "Cannot use!");
                                                }
                                            }
                                        }
                                        else {
                                            // All other kinds pick one of player_max party
                                            // members. Kind 67 marks the screen with bit 134217728
                                            // instead of 128; only 134217728 hides the item list.
                                            app.item_use_mode = 1;
                                            this.sel_ctrl_init(app, 0, (int)app.selUse,
                                                (int)((sbyte)app.player_max));
                                            if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] ==
                                                67) {
                                                app.mnuFlg |= 134217728;
                                            }
                                            else {
                                                app.mnuFlg |= 128;
                                            }

                                            app.sub_cock_draw_cancel_flg = 1;
                                            // Kinds 0 to 17 and 29 to 34 also set sftKeyChg2 to
                                            // 12; the others keep the 0 set above.
                                            if (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <=
                                                17 ||
                                                (this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] >= 29
                                                 && this.item_dat_tbl[(int)app.have_item_list[(int)app.itemIdx]][2] <=
                                                 34)) {
                                                app.sftKeyChg2 = 12;
                                            }
                                        }

                                        // These fields are set on every path that passed the flag
                                        // check, including the warp and the failure dialog;
                                        // menu_item_draw and the end of the warp later read
                                        // use_item_num.
                                        app.use_item_num = (sbyte)((int)app.have_item_list[(int)app.itemIdx]);
                                        app.use_item_wait_cnt = 0;
                                        app.last_cur_col = app.cur_col;
                                        app.max_use_mode = 0;
                                    }
                                }
                            }
                        }
                    }
                    else if (app.selSys == 0 && num != (int)app.itemIdx) {
                        if (app.have_item_list_max > 0) {
                            app.selSys = 1;
                        }
                    }
                    else if (app.selSys == 0) {
                        // Otherwise UpdateSelection drives the tab row. A changed tab rebuilds the
                        // list and drag area, with no sound and no sel_ctrl_init on this path.
                        num = this.UpdateSelection(app);
                        if (num != (int)app.selGrp) {
                            app.selGrp = (sbyte)num;
                            app.itemIdx = 0;
                            app.itemIdxSta = 0;
                            this.item_list_make(app, array[(int)app.selGrp]);
                            this.drag_button_init(0, 1, 377, 100, (int)app.have_item_list_max, 3, 2, app.itemIdxSta);
                        }
                    }
                    else {
                        // With focus in the list, item_csr_ctrl moves the cursor over the list
                        // count, and drag button 0 is synced afterwards.
                        this.item_csr_ctrl(app, 3, (int)app.have_item_list_max, 2);
                        this.drag_button_idx_chk(0, app.itemIdxSta);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws nothing while a use target is being chosen with bit 134217728, so the target
    /// screen owns the display.
    /// </summary>
    private void menu_item_draw(gameSystem.GameLib app) {
        if ((app.mnuFlg & 134217728) != 0) {
            return;
        }

        // Draws the description window at the bottom and a divider under the title.
        this.window_draw(app, -this.screen_ofx, 419, this.screen_width, 78, 8);
        this.menu_line_draw(app, -this.screen_ofx, 70, this.screen_width);
        int num = -1;
        // The hovered item is described only if its scr_flg entry (same 590/530 split as in
        // menu_item_ctrl) is set; while bit 128 is set, use_item_num is described instead. With an
        // empty list, use_item_num is still shown when it is 0 or more.
        if ((int)app.have_item_list_max > 0) {
            if (((int)app.have_item_list[(int)app.itemIdx] < 379 &&
                 app.scr_flg[590 + (int)app.have_item_list[(int)app.itemIdx]] != 0) ||
                ((int)app.have_item_list[(int)app.itemIdx] >= 379 &&
                 app.scr_flg[530 + (int)app.have_item_list[(int)app.itemIdx] - 379] != 0)) {
                if ((app.mnuFlg & 128) == 0) {
                    num = (int)app.have_item_list[(int)app.itemIdx];
                }
                else {
                    num = (int)app.use_item_num;
                }
            }
        }
        else if (app.use_item_num >= 0) {
            num = (int)app.use_item_num;
        }

        // Each item owns two consecutive entries in the description tables, drawn 32 units apart:
        // item 5 uses entries 10 and 11.
        if (num >= 0 && num < 435) {
            this.__setColor(app, 16777215);
            for (int i = 0; i < 2; i++) {
                if (gameSystem.japan) {
                    this._drawString(gameSystem.item_setumei_tbl[(num << 1) + i], 96, 429 + i * 32);
                }
                else {
                    this._drawString(gameSystem.e_item_setumei_tbl[(num << 1) + i], 96, 429 + i * 32);
                }
            }
        }

        // Outside battle the four tab images 292 to 295 are drawn 162 apart, the selected one with
        // icade_col_par_get's value. Their touch areas are registered only while mnuFlg has none
        // of 128, 8192, 1048576 and 134217728 (which sum to 135274624) and no dialog is open.
        if (!app.battle_flg) {
            for (int j = 0; j < 4; j++) {
                int num2 = 100;
                if (j == (int)app.selGrp) {
                    num2 = this.icade_col_par_get();
                }

                this.draw_ptn_sub2(app, 292 + j, 186 + j * 162, 4, 100, 100, 0, 100, num2, 0, 0, 0, 0, 0, 0);
                if ((app.mnuFlg & 135274624) == 0 && app.dialogFlg == 0) {
                    this.sys_key_req(
                        12 + j,
                        186 + j * 162,
                        4,
                        this.get_ptn_width(app, 292 + j),
                        this.get_ptn_height(app, 292 + j),
                        1,
                        2
                    );
                }
            }
        }
        else {
            // In battle only image 292 is drawn, and no tab touch areas are registered.
            this.draw_ptn_sub2(app, 292, 429, 4, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }

        if ((int)app.have_item_list_max > 0) {
            // A drag area is set up only when the list has entries.
            this.drag_area_set(0, 95, 33, 786, 442, 0, 50, 6, 2, 377, 100, 393, 114);
        }

        int selNum = -1;
        // selNum is -2 while focus is on the tabs and -1 otherwise.
        if (app.selSys == 0) {
            selNum = -2;
        }

        if (gameSystem.japan) {
            this.item_list_draw(app, 95, 83, 377, 100, 393, 114, app.have_item_list, gameSystem.item_nam_tbl,
                ref app.itemIdxSta, 6, (int)app.have_item_list_max, 2, (int)app.itemIdx, selNum, 0, -1);
        }
        else {
            this.item_list_draw(app, 95, 83, 377, 100, 393, 114, app.have_item_list, gameSystem.e_item_nam_tbl,
                ref app.itemIdxSta, 6, (int)app.have_item_list_max, 2, (int)app.itemIdx, selNum, 0, -1);
        }

        // The scroll bar counts rows of two beyond the first four items. Example: 9 items give num
        // 5, then (5 + 1) / 2 = 3 rows of 114, so 342; the bar position is itemIdxSta / 2 rows.
        num = (int)(app.have_item_list_max - 4);
        if (num < 0) {
            num = 0;
        }

        this.draw_item_bar_analog(app, 922, 88, 315, (num + 1) / 2 * 114, 114,
            (int)(app.itemIdxSta / 2 * 114));
        if ((int)app.have_item_list_max == 0) {
            this.__setColor(app, 16777215);
            if (gameSystem.japan) {
                this.drawStringCenter("何も持っていません", 480, 235);
            }
            else {
                this.drawStringCenter("Nothing in inventory!", 480, 235);
            }
        }

        // The warp map overlay is drawn on top of the item screen while bit 1048576 is set.
        if ((app.mnuFlg & 1048576) != 0) {
            this.setFont(0, 36);
            this.__setColor(app, 16777215);
            this.drawStringCenter(app.menu_title, 480, 45);
            this.setFont(0, 26);
            // genCnt counts down from 3 in menu_item_warp_ctrl, which fades in the dimming and the
            // map. genCnt 2 gives 30 percent and alpha 76, genCnt 1 gives 60 and 153, and genCnt 0
            // fixes alpha 178 and 100 percent. At genCnt 3 only the title is drawn.
            if ((int)app.genCnt < 3) {
                int num2 = (3 - (int)app.genCnt) * 30;
                num = 255 * num2 / 100;
                if ((int)app.genCnt == 0) {
                    num = 178;
                    num2 = 100;
                }

                // The alpha value goes into the top byte of the fill colour.
                this.fillRectRGB(0, 0, 960, 640, (0 | (int)((byte)(num & 255)) << 24), 0, 1);
                this.SprReqSubF(this.shared_data.all_img[1], 160, 0, -1, -1, -1, -1, 0, 0, app.map_scale_f,
                    app.map_scale_f, 0, -1, 0, num2, 100);
                this.setFont(0, 26);
                this.__setColor(app, 16777215);
                this.setHutiColor(app, 0);
                // sys_key_req_hosei_flg stays 0 while the marker touch areas are registered and is
                // set back to 1 afterwards.
                app.sys_key_req_hosei_flg = 0;
                int num3 = 0;
                num2 = this.world_point_tbl.Length;
                // A world point gets a marker only when bit i + 1 from scr_hensu[312] is set, both
                // its coordinates are non-negative, and some destination in shop_item_list maps to
                // it through mini_map_town_point.
                for (int i = 0; i < num2; i++) {
                    if (this.sint_bit_get(app, app.scr_hensu, 312, 3, i + 1) != 0 &&
                        this.world_point_tbl[i][0] >= 0 && this.world_point_tbl[i][1] >= 0) {
                        // The search starts at num3, the number of markers drawn so far, and the
                        // touch id is 12 plus that number. The break limits each point to one
                        // marker.
                        for (int j = num3; j < (int)app.mnuMax; j++) {
                            if (i == (int)this.mini_map_town_point[(int)app.shop_item_list[j]]) {
                                int x = (int)(0f + (float)this.world_point_tbl[i][0] * app.map_scale_f) + 160;
                                int y = (int)(0f + (float)this.world_point_tbl[i][1] * app.map_scale_f);
                                num = 100;
                                // The marker for the destination at selOpt is highlighted only
                                // while sys_save[31] is non-zero.
                                if (i == (int)this.mini_map_town_point[(int)app.shop_item_list[(int)app.selOpt]] &&
                                    app.sys_save[31] != 0) {
                                    num = this.icade_col_par_get();
                                }

                                this.draw_ptn_sub2(app, this.point_col_tb[this.world_point_tbl[i][2]],
                                    x - this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[i][2]]) / 2,
                                    y - this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[i][2]]) / 2,
                                    100, 100, 0, 100, num, 0, 0, 0, 0, 0, 0);
                                if (this.world_point_tbl[i][3] != 0) {
                                    if (gameSystem.japan) {
                                        this.drawString_sub(app, gameSystem.mini_map_str[i],
                                            x + (int)this.world_point_str_pos_tbl[i, 0],
                                            y + (int)this.world_point_str_pos_tbl[i, 1], 5);
                                    }
                                    else {
                                        this.drawString_sub(app, gameSystem.e_mini_map_str[i],
                                            x + (int)this.e_world_point_str_pos_tbl[i, 0],
                                            y + (int)this.e_world_point_str_pos_tbl[i, 1], 5);
                                    }
                                }

                                // The touch area is twice the marker's size and is centred on it.
                                this.sys_key_req(12 + num3,
                                    x - this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[i][2]]),
                                    y - this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[i][2]]),
                                    this.get_ptn_width(app, this.point_col_tb[this.world_point_tbl[i][2]]) * 2,
                                    this.get_ptn_height(app, this.point_col_tb[this.world_point_tbl[i][2]]) * 2, 1, 2);
                                num3++;
                                break;
                            }
                        }
                    }
                }

                app.sys_key_req_hosei_flg = 1;
                this.setFont(0, 26);
                // The player mark comes from scr_hensu[251] and scr_hensu[252], offset by 600,
                // scaled by map_scale_f2 and shifted 160 right like the map. With scr_hensu[251] =
                // 1800 and scale 0.053333335, x is 64 + 160 = 224.
                num2 = (int)((short)(0f + (float)((int)app.scr_hensu[251] - 600) * app.map_scale_f2)) + 160;
                num = (int)((short)(0f + (float)((int)app.scr_hensu[252] - 600) * app.map_scale_f2));
                this.draw_ptn(app, 416, num2 - this.get_ptn_width(app, 416) / 2,
                    num - this.get_ptn_height(app, 416) / 2);
                this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 30, 0, 0, 100, 0, 0);
                if (gameSystem.japan) {
                    this.drawString_sub(app, "移動したい場所のマークをタップしてください。", 480, 8, 5);
                }
                else {
                    this.drawString_sub(app, "Tap a position marker to move there.", 480, 8, 5);
                }

                this.setFont(0, 26);
                // A non-zero genFlg means a destination is chosen and the two-answer question is
                // open; the destination name uses the same mini_map_town_point lookup as the
                // markers.
                if (app.genFlg != 0) {
                    this.window_draw(app, -this.screen_ofx, 267, this.screen_width, 108, 16);
                    this.__setColor(app, 16777215);
                    string message;
                    if (gameSystem.japan) {
                        message = "へ移動しますか？";
                        this.drawStringCenter(
                            gameSystem.mini_map_str[(int)this.mini_map_town_point[(int)app.shop_item_list[(int)app.selOpt]]] +
                            message, 480, 280);
                    }
                    else {
                        message = " is the destination?";
                        this.drawStringCenter(
                            gameSystem.e_mini_map_str[(int)this.mini_map_town_point[
                                (int)app.shop_item_list[(int)app.selOpt]]] + message, 480, 280);
                    }

                    // The two answers use ids 12 and 13 through draw_win_cur_area. The answer at
                    // selAsk, when sys_save[31] is set, gets 33024 instead of 256, yellow text and
                    // flag 4.
                    for (int j = 0; j < 2; j++) {
                        num2 = 256;
                        int num4 = 1;
                        this.__setColor(app, 16777215);
                        num4 = 1;
                        if (j == (int)app.selAsk && app.sys_save[31] != 0) {
                            num2 = 33024;
                            this.__setColor(app, 16776960);
                            this.setHutiColor(app, 0);
                            num4 |= 4;
                        }

                        this.draw_win_cur_area(app, 258 + j * 261, 320, 183, 51, num2, 12 + j);
                        if (gameSystem.japan) {
                            this.drawString_sub(app, gameSystem.ask_str[j], 349 + j * 261, 334, num4);
                        }
                        else {
                            this.drawString_sub(app, gameSystem.e_ask_str[j], 349 + j * 261, 334, num4);
                        }
                    }
                }
            }

            // Draws the effect that the warp confirmation starts over the map.
            if ((int)app.efe_draw_flg != 0) {
                this.efe_draw(app);
            }
        }
    }

    /// <summary>
    /// Return handler for the item menu. When backKeyOnFlg is 0 it always closes; otherwise focus
    /// in the list first goes back to the tab row, and a second return closes the menu.
    /// </summary>
    private void menu_item_ret(gameSystem.GameLib app) {
        if (gameSystem.backKeyOnFlg == 0) {
            app.selSys = 0;
        }

        if (app.selSys == 0) {
            // Closing restores the main-menu selector from selMnu, clears sftKeyChg2 and requests
            // a resource unload before kill_menu pops this menu.
            this.sel_ctrl_sub_init(app, 2, (int)app.selMnu, 10, 5, 1);
            app.sftKeyChg2 = 0;
            if (gameSystem.japan) {
                app.menu_title = "メニュー";
            }
            else {
                app.menu_title = "Menu";
            }

            GSYS.res_unload_req_flg = 1;
            this.kill_menu();
        }
        else {
            app.selSys = 0;
            this.sel_ctrl_init(app, 1, (int)app.selGrp, 4);
        }
    }

    /// <summary>
    /// Prepares the warp map. genCnt 3 starts the fade, genFlg 0 means a destination is being
    /// chosen, and shop_item_list is refilled with destination indices that mnuMax counts. The
    /// caller sets mnuFlg bit 1048576 beforehand.
    /// </summary>
    private void menu_item_warp_init(gameSystem.GameLib app) {
        app.genCnt = 3;
        app.genFlg = 0;
        app.selOpt = 0;
        app.mnuMax = 0;
        int num;
        // now_world_chk decides which map image, scale and bit table apply; both branches load
        // into image slot 1, which menu_item_warp_ret frees.
        if (this.now_world_chk(app) == 0) {
            this.image_ptn_set_name_png(app, "set", 1, null, -1, 11, 120);
            app.map_scale_f = 1f;
            app.map_scale_f2 = 0.053333335f;
            // A destination is listed if either of its two bit numbers has bit n + 1 set from
            // scr_hensu[312]; negative entries are skipped and the break stops double listing.
            // Example: an entry {4, -1} is listed when bit 5 is set.
            for (num = 0; num < this.map_bit_tbl.Length; num++) {
                for (int i = 0; i < 2; i++) {
                    if (this.map_bit_tbl[num][i] >= 0 &&
                        this.sint_bit_get(app, app.scr_hensu, 312, 3, this.map_bit_tbl[num][i] + 1) != 0) {
                        app.shop_item_list[(int)(app.mnuMax++)] = (short)num;
                        break;
                    }
                }
            }
        }
        else {
            this.image_ptn_set_name_png(app, "set", 1, null, -1, 36, 120);
            app.map_scale_f = 1f;
            app.map_scale_f2 = 0.057971016f;
            for (num = 0; num < this.map_bit_tbl2.Length; num++) {
                for (int i = 0; i < 2; i++) {
                    if (this.map_bit_tbl2[num][i] >= 0 &&
                        this.sint_bit_get(app, app.scr_hensu, 312, 3, this.map_bit_tbl2[num][i] + 1) != 0) {
                        app.shop_item_list[(int)(app.mnuMax++)] = (short)num;
                        break;
                    }
                }
            }
        }

        this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
        // The warp handlers share menu_item_draw, which switches its layout on bit 1048576.
        this.add_menu(new gameSystem.Delegate(this.menu_item_warp_ctrl), new gameSystem.Delegate(this.menu_item_draw),
            new gameSystem.Delegate(this.menu_item_warp_ret));
    }

    /// <summary>
    /// Warp map input. While genCnt is above 0, each call only decrements it, so input waits for
    /// the fade to finish; while an effect runs, only disp_efe_ctrl advances it.
    /// </summary>
    private void menu_item_warp_ctrl(gameSystem.GameLib app) {
        int num;
        int num2 = 0;
        if ((int)app.genCnt == 0) {
            if (app.efe_draw_flg == 0) {
                if ((app.joyCnt & (long)1225) == (long)0) {
                    if ((int)app.genFlg == 0) {
                        // While a destination is being chosen, bits 12 to 39 of joyTrg (mask
                        // 1099511623680) give a marker index. A new index with touch_mode 0 just
                        // selects it with sound 21. The index already selected, or any new one
                        // with touch_mode non-zero, sets num2, which acts as a bit-1024 press
                        // further down in the same frame.
                        if ((app.joyTrg & (long)1099511623680) != (long)0) {
                            num = this.get_sc_key_idx(app.joyTrg & (long)1099511623680);
                            if ((int)app.selOpt != num) {
                                app.selOpt = (sbyte)num;
                                this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
                                if ((int)this.touch_mode == 0) {
                                    this.snd_req_sub(app, 21, 1);
                                }
                                else {
                                    num2 = 1;
                                }
                            }
                            else {
                                num2 = 1;
                            }
                        }
                    }
                    else if ((app.joyTrg & (long)12288) != (long)0) {
                        num = this.get_sc_key_idx(app.joyTrg & (long)12288);
                        if ((int)app.selAsk != num) {
                            app.selAsk = (sbyte)num;
                            this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
                            if ((int)this.touch_mode == 0) {
                                this.snd_req_sub(app, 21, 1);
                            }
                            else {
                                num2 = 1;
                            }
                        }
                        else {
                            num2 = 1;
                        }
                    }
                }

                // From destination choice, this opens the question with answer 0 preselected. From
                // the question, answer 0 starts effect 14 and sets sftKeyChg to 0; the other
                // answer returns to destination choice.
                if ((app.joyTrg & (long)1024) != (long)0 || num2 != 0) {
                    this.snd_req_sub(app, 22, 1);
                    if ((int)app.genFlg == 0) {
                        app.genFlg = 1;
                        app.selAsk = 0;
                        this.sel_ctrl_init(app, 1, (int)app.selAsk, 2);
                    }
                    else {
                        app.genFlg = 0;
                        if ((int)app.selAsk == 0) {
                            this.efe_set(app, 14, 10, 0, 0, 0);
                            app.sftKeyChg = 0;
                        }
                        else {
                            this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
                        }
                    }
                }
                else if (num2 == 0) {
                    if ((int)app.genFlg == 0) {
                        app.selOpt = (sbyte)this.UpdateSelection(app);
                    }
                    else {
                        app.selAsk = (sbyte)this.UpdateSelection(app);
                    }
                }
            }
            else {
                this.disp_efe_ctrl(app);
                // When the effect sets bit 128 of efe_draw_flg, the warp is carried out. item_chk
                // runs on use_item_num, kill_menu_ret_all closes every menu, and gamPha 11 with
                // worpFlg 2 starts the map change.
                if ((app.efe_draw_flg & 128) != 0) {
                    app.efe_draw_flg = 0;
                    this.item_chk(app, (int)app.use_item_num, 0);
                    this.kill_menu_ret_all(app);
                    app.gamPha = 11;
                    // Jump table entries are multiplied by 60, so an entry {10, 20} gives worpPosX
                    // 600 and worpPosY 1200.
                    app.worpPosX = (int)(this.map_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] * 60);
                    app.worpPosY = (int)(this.map_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] * 60);
                    app.worpMuki = 3;
                    // The map id and scr_hensu[260] follow the current world: 0 and 0, or 132 and
                    // 33.
                    if (this.now_world_chk(app) == 0) {
                        app.scr_hensu[260] = 0;
                        app.worpMap = 0;
                    }
                    else {
                        app.scr_hensu[260] = 33;
                        app.worpMap = 132;
                    }

                    app.worpFlg = 2;
                    app.scr_hensu[6] = 6;
                    this.efe_set(app, 13, 10, 0, 0, 0);
                    app.map_effect_mode = 2;
                    // Where now_world_chk is non-zero, the gchr slot 1 character moves with the
                    // party when scr_flg[54] is set or scr_flg[37] is 1, using ship_jump_pos_tbl;
                    // the player slot gets the same position.
                    if (this.now_world_chk(app) != 0) {
                        if (app.scr_flg[54] != 0 || app.scr_flg[37] == 1) {
                            app.scr_flg[39] = 3;
                            app.scr_flg[54] = 1;
                            app.scr_hensu[253] = app.gchr_x[1] =
                                app.gchr_x[(int)app.plyIdx] =
                                    (short)(this.ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] * 60);
                            app.scr_hensu[254] = app.gchr_y[1] =
                                app.gchr_y[(int)app.plyIdx] =
                                    (short)(this.ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] * 60);
                        }
                    }

                    // Where now_world_chk is zero, the gchr slot 2 character moves when
                    // scr_flg[58] is set or scr_flg[37] is 2 to 4, using air_ship_jump_pos_tbl,
                    // and its vertical offsets are zeroed.
                    if (this.now_world_chk(app) == 0) {
                        if (app.scr_flg[58] != 0 || app.scr_flg[37] == 2 || app.scr_flg[37] == 3 ||
                            app.scr_flg[37] == 4) {
                            app.air_ship_addy = (sbyte)0f;
                            app.air_ship_ofy = (short)0f;
                            app.scr_flg[40] = 3;
                            app.scr_flg[58] = 1;
                            app.scr_hensu[93] = app.gchr_x[2] =
                                app.gchr_x[(int)app.plyIdx] =
                                    (short)(this.air_ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][0] *
                                            60);
                            app.scr_hensu[94] = app.gchr_y[2] =
                                app.gchr_y[(int)app.plyIdx] =
                                    (short)(this.air_ship_jump_pos_tbl[(int)app.shop_item_list[(int)app.selOpt]][1] *
                                            60);
                        }
                    }

                    // scr_flg[37] and scr_flg[65] are cleared only after the checks above have
                    // read scr_flg[37].
                    app.scr_flg[37] = 0;
                    app.scr_flg[65] = 0;
                    this.shared_data.key_spr_not_draw = 0;
                }
            }
        }
        else {
            app.genCnt -= 1;
        }
    }

    /// <summary>
    /// Return handler for the warp map. While the question is open, it only closes the question and
    /// restores the destination selector. Otherwise it frees image slot 1, clears bit 1048576, sets
    /// use_item_num to -1 and pops back to the item menu.
    /// </summary>
    private void menu_item_warp_ret(gameSystem.GameLib app) {
        if ((int)app.genFlg == 0) {
            this.image_delete(app, 1);
            app.mnuFlg &= -1048577;
            app.use_item_num = -1;
            this.kill_menu();
        }
        else {
            app.genFlg = 0;
            this.sel_ctrl_init(app, 1, (int)app.selOpt, (int)app.mnuMax);
        }
    }

    /// <summary>
    /// Opens the status screen for party slot show_chr, whose character number is read from
    /// scr_hensu[269 + show_chr]. Here genCnt is 0 or 1: it starts at 1 unless bit 1024 of joyTrg
    /// just fired.
    /// </summary>
    private void menu_stat_init(gameSystem.GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        int chr_num = (int)app.scr_hensu[269 + (int)app.show_chr];
        app.selGrp = 0;
        app.genCnt = 0;
        if ((app.joyTrg & (long)1024) == (long)0) {
            app.genCnt = 1;
        }

        app.sub_cock_draw_cancel_flg = 1;
        this.menu_stat_img_set(app, chr_num);
        if (gameSystem.japan) {
            app.menu_title = "ステータス";
        }
        else {
            app.menu_title = "Status";
        }

        this.add_menu(new gameSystem.Delegate(this.menu_stat_ctrl), new gameSystem.Delegate(this.menu_stat_draw),
            new gameSystem.Delegate(this.menu_stat_ret));
    }

    /// <summary>
    /// Status input, ignored entirely while scr_hensu[305] is 1. With genCnt 0, bits 64 and 128 of
    /// joyCnt cycle through party members; with genCnt 1, they toggle selSys.
    /// </summary>
    private void menu_stat_ctrl(gameSystem.GameLib app) {
        int num;
        int num2 = 0;
        if (app.scr_hensu[305] != 1) {
            if ((app.joyCnt & (long)1225) == (long)0) {
                // Bits 12 and 13 of joyTrg set selSys directly and always set genCnt to 1. The
                // choice already made, or any choice with touch_mode non-zero, sets num2, which
                // acts as a bit-1024 press below.
                if ((app.joyTrg & (long)12288) != (long)0) {
                    num = this.get_sc_key_idx(app.joyTrg & (long)12288);
                    if (num != (int)app.selSys) {
                        app.selSys = (sbyte)num;
                        if ((int)this.touch_mode == 0) {
                            this.snd_req_sub(app, 21, 1);
                        }
                        else {
                            num2 = 1;
                        }
                    }
                    else {
                        num2 = 1;
                    }

                    app.genCnt = 1;
                }
                else if ((app.joyTrg & (long)507904) != (long)0) {
                    num = this.get_sc_key_idx(app.joyTrg & (long)507904) - 2;
                    if (num != (int)app.show_chr) {
                        app.show_chr = (sbyte)num;
                        if ((int)this.touch_mode == 0) {
                            this.snd_req_sub(app, 21, 1);
                        }
                        else {
                            this.snd_req_sub(app, 21, 1);
                            app.genCnt = 1;
                        }

                        this.menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
                    }
                    else {
                        if ((int)app.genCnt == 0) {
                            this.snd_req_sub(app, 22, 1);
                        }

                        app.genCnt = 1;
                    }
                }
            }

            // Held bits 64 and 128 of joyCnt take priority over a bit-1024 press in the same
            // frame. With genCnt non-zero they flip selSys between 0 and 1.
            if (app.item_chg_flg == 0 && (app.joyCnt & (long)192) != (long)0) {
                if ((int)app.genCnt != 0) {
                    this.snd_req_sub(app, 21, 1);
                    app.selSys = (sbyte)(((int)app.selSys + 1) & 1);
                }
                else if (this.player_num_get(app) > 1) {
                    this.snd_req_sub(app, 21, 1);
                    if ((app.joyCnt & (long)128) != (long)0) {
                        app.show_chr -= (sbyte)1;
                        if ((int)app.show_chr < 0) {
                            app.show_chr += (sbyte)this.player_num_get(app);
                        }
                    }
                    else if ((app.joyCnt & (long)64) != (long)0) {
                        app.show_chr += (sbyte)1;
                        if ((int)app.show_chr >= this.player_num_get(app)) {
                            app.show_chr -= (sbyte)this.player_num_get(app);
                        }
                    }

                    this.menu_stat_img_set(app, (int)app.scr_hensu[269 + (int)app.show_chr]);
                }
            }
            else if ((app.joyTrg & (long)1024) != (long)0 || num2 == 1) {
                this.snd_req_sub(app, 22, 1);
                if ((int)app.genCnt == 0) {
                    app.genCnt = 1;
                    app.selGrp = 0;
                }
                else {
                    this.menu_stat_skill_init(app);
                }
            }
        }
    }
}
