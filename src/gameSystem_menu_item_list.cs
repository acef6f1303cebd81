public partial class gameSystem {
    /// <summary>
    /// Draws one page of a list as a grid of cells. Drawing starts at entry draw_idx_sta and places
    /// x_line cells per row, stepping xwh across and wht down. draw_type picks how each cell is
    /// filled in: item, skill, equipment, formation, quest, mission, shop, gallery, jewel or
    /// name-input button. The scroll start is passed by reference, so the drag handling below can
    /// move it for this frame and for the caller.
    /// </summary>
    private void item_list_draw(gameSystem.GameLib app, int x, int y, int wh, int ht, int xwh, int wht, short[] list, string[] draw_str_tbl, ref int draw_idx_sta, int draw_dip_max, int list_max, int x_line, int now_sel, int stop_sel, int draw_type, int sys_key_st) {
        int drawX, drawY, cell, strFlag;
        int val = 0;
        int listIdx;
        int chrNo = 0;
        // disabled marks a greyed cell for the current entry; dragging holds the drag controller's
        // result for this frame.
        int disabled, dragging;
        // Set to 0 while a drag is in progress, so no cell is drawn with the selection highlight
        // during scrolling.
        int cursorOn = 1;
        int sub = 0;
        // Keeps the caller's page size for the clip height, because draw_dip_max itself may be
        // enlarged by one row while dragging.
        int visibleMax = 0;
        string label;
        // Gradient end colours used only by the name-input cells, each component scaled by alpha.
        int topR = 0;
        int topG = 0;
        int topB = 0;
        int bottomR = 0;
        int bottomG = 0;
        int bottomB = 0;
        // Cell opacity as a percentage. It is 100 for normal cells and KEY_DIR_ANA_ALL for greyed
        // ones, and several later draws compare it with 100 to choose full or dimmed number
        // images.
        int alpha = 0;
        (drawX) = (x);
        (drawY) = (y);
        (visibleMax) = (draw_dip_max);
        (dragging) = (this.drag_button_draw_ctrl(0, ref x, ref y, ref draw_idx_sta));
        // While dragging, a partly scrolled page can show one more row, so an extra row of x_line
        // cells is drawn.
        if (dragging != 0) {
            // The extra row is added only when entries exist past the visible page. For example,
            // with list_max 20, draw_dip_max 8 and x_line 2, it is added while draw_idx_sta is
            // below 12, giving 10 cells.
            if (draw_idx_sta < list_max - draw_dip_max) {
                draw_dip_max += x_line;
            }
            (cursorOn) = (0);
        }
        // Unless list_camera_cancel is set, the list is drawn inside a clip region, and
        // coordinates are made relative to it.
        if (app.list_camera_cancel == 0) {
            (cell) = (xwh);
            // A zero xwh falls back to the cell width wh for the clip width.
            if (xwh == 0) {
                (cell) = (wh);
            }
            // Type 4 cells are counted double width for the clip.
            if (draw_type == 4) {
                cell *= 2;
            }
            // Queued drawing is flushed before the clip region changes. The flush and reset after
            // the loop undo this, so earlier draws are not clipped.
            this.req_flush(1);
            // The clip rectangle is shifted by screen_ofx, with width cell*x_line and height
            // rows*wht minus the gap below the last row. Its centre is half of each size. For
            // example, wht 80, ht 72, visibleMax 8 and x_line 2 give 4 rows and 320-8 = 312
            // pixels. The two subtractions that follow turn x and y into offsets from this origin.
            this.g2d_req_init(this.layer_zoom[this.cam_layer], (float)(drawX + this.screen_ofx), (float)drawY, (float)(cell * x_line), (float)(wht * visibleMax / x_line - (wht - ht)), (float)(cell * x_line / 2), (float)((wht * visibleMax / x_line - (wht - ht)) / 2));
            (this.clip_enable_flg) = (false);
            (x) -= drawX + this.screen_ofx;
            (y) -= drawY;
        }
        (listIdx) = (draw_idx_sta);
        (cell) = (0);
        // cell counts screen positions and listIdx counts list entries. Both advance together, and
        // the loop stops early at the end of the list. The column is cell % x_line and the row is
        // cell / x_line, so cell 5 with x_line 2 lands in column 1, row 2.
        while (cell < draw_dip_max) {
            if (listIdx >= list_max) {
                break;
            }
            (drawX) = (x + cell % x_line * xwh);
            (drawY) = (y + cell / x_line * wht);
            // Flag word for window_draw. In this method, 32768 is added for the highlighted cell,
            // 65536 for greyed cells and 131072 for the type 14 case.
            int windowFlag;
            // Set to 1 only by the name-input type, which then draws a pattern or gradient instead
            // of a window.
            int gradient = 0;
            (windowFlag) = (gameSystem.KEY_DIR_20);
            (strFlag) = (0);
            // The text colour is reset for every cell, because the highlight and greying branches
            // change it.
            this.__setColor(app, 16777215);
            // The highlight needs the cell to be the current selection, no drag in progress, and
            // stop_sel other than -2. Bit 4 of strFlag carries the highlight into the text draw.
            if (listIdx == now_sel && cursorOn != 0 && stop_sel != -2) {
                windowFlag |= 32768;
                this.__setColor(app, 16776960);
                this.setHutiColor(app, 0);
                (strFlag) |= 4;
            }
            // Item list. Outside battle, with selGrp 0, an item whose first data column lacks the
            // KEY_DIR_4 bit is greyed.
            if (draw_type == 0) {
                (disabled) = (0);
                (alpha) = (100);
                if ((item_dat_tbl[(int)list[listIdx]][0] & gameSystem.KEY_DIR_4) == 0 && app.selGrp == 0 && !app.battle_flg) {
                    (disabled) = (1);
                }
                // In battle, an item whose third data column equals KEY_DIR_13 is greyed when
                // living_chr_get reports every battle player alive.
                if (app.battle_flg) {
                    if (item_dat_tbl[(int)list[listIdx]][2] == gameSystem.KEY_DIR_13 && living_chr_get(app, 0) == app.btl_ply_max) {
                        (disabled) = (1);
                    }
                    // Items with bit 128 in their effect entry are also greyed when scr_hensu[317]
                    // holds one of the listed values or scr_flg[137] is set.
                    if ((item_effect_no_tbl[(int)list[listIdx]][2] & 128) != 0) {
                        if (app.scr_hensu[317] == 149 || app.scr_hensu[317] == 160 || app.scr_hensu[317] == 150 || app.scr_hensu[317] == 168 || app.scr_hensu[317] == 192 || app.scr_flg[137] != 0) {
                            (disabled) = (1);
                        }
                    }
                }
                // Greying clears strFlag, which also drops the highlight bit, and lowers alpha so
                // the icon and count are drawn dimmed.
                if (disabled != 0) {
                    windowFlag |= 65536;
                    (strFlag) = (0);
                    this.__setColor(app, 11842740);
                    (alpha) = (gameSystem.KEY_DIR_ANA_ALL);
                }
            } else if (draw_type >= 1 && draw_type <= 5) {
                (chrNo) = (app.scr_hensu[269 + app.show_chr]);
                (disabled) = (0);
                (alpha) = (100);
                // Skill types take chrNo from the party slot show_chr. Type 2 checks skill_use_chk
                // in both contexts, with a last argument of 0 outside battle and 1 in battle. Type
                // 3 checks only in battle. Type 4 never greys but always carries the highlight
                // window bit.
                if (draw_type == 2) {
                    if (!app.battle_flg) {
                        (disabled) = (skill_use_chk(app, chrNo, list[listIdx], app.scr_hensu[426 + chrNo], 0));
                    } else {
                        (disabled) = (skill_use_chk(app, chrNo, list[listIdx], app.scr_hensu[426 + chrNo], 1));
                    }
                } else if (draw_type == 3) {
                    if (app.battle_flg) {
                        (disabled) = (skill_use_chk(app, chrNo, list[listIdx], app.scr_hensu[426 + chrNo], 1));
                    }
                } else if (draw_type == 4) {
                    windowFlag |= 32768;
                }
                // Same greying as the item list: flag, cleared text flags, grey colour and reduced
                // alpha.
                if (disabled != 0) {
                    windowFlag |= 65536;
                    (strFlag) = (0);
                    this.__setColor(app, 11842740);
                    (alpha) = (gameSystem.KEY_DIR_ANA_ALL);
                }
                // In battle, skills whose ninth data column is KEY_DIR_10 or 94 are greyed when
                // every battle player is alive. alpha is left untouched here, so their icon and
                // numbers still draw at full opacity.
                if (app.battle_flg) {
                    if (skill_data_tbl[(int)list[listIdx]][8] == gameSystem.KEY_DIR_10 || skill_data_tbl[(int)list[listIdx]][8] == 94) {
                        if (living_chr_get(app, 0) == app.btl_ply_max) {
                            windowFlag |= 65536;
                            (strFlag) = (0);
                            this.__setColor(app, 11842740);
                        }
                    }
                }
            } else {
                // Formation list. When selGrp is non-zero, the selected cell swaps its highlight
                // bit for the greyed bit.
                if (draw_type == 7) {
                    if (app.selGrp != 0 && listIdx == now_sel) {
                        windowFlag &= ~32768;
                        windowFlag |= 65536;
                    }
                } else if (draw_type == 10) {
                    (alpha) = (100);
                    // Shop cell, greyed when the price is negative or the purchase cannot go ahead
                    // under the current shop_mode. Mode 0 uses sint_cmp on scr_hensu from index
                    // 308, mode 4 uses scr_hensu[255] and mode 8 uses sint_get of kakin_hensu,
                    // each against the running total plus this price. For example, in mode 4 with
                    // 500 held, a 300 total and a 250 price, 500-550 < 0 greys it. A
                    // held-plus-in-cart count reaching 99 also greys it (have_item_list[listIdx]
                    // for mode 8).
                    if (app.shop_price_list[listIdx] < 0 ||
                        (app.shop_mode == 0 && (sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + app.shop_price_list[listIdx]) < 0 || get_have_item_num(app, list[listIdx], 0) + app.shop_buy_num_list[listIdx] >= 99)) ||
                        (app.shop_mode == 4 && (app.scr_hensu[255] - (app.shop_all_price + app.shop_price_list[listIdx]) < 0 || get_have_item_num(app, list[listIdx], 0) + app.shop_buy_num_list[listIdx] >= 99)) ||
                        (app.shop_mode == 8 && (sint_get(app, app.kakin_hensu, 0) - (app.shop_all_price + app.shop_price_list[listIdx]) < 0 || get_have_item_num(app, list[listIdx], 0) + app.shop_buy_num_list[listIdx] >= app.have_item_list[listIdx]))) {
                        windowFlag |= 65536;
                        (strFlag) = (0);
                        this.__setColor(app, 11842740);
                        (alpha) = (gameSystem.KEY_DIR_ANA_ALL);
                    }
                } else if (draw_type == gameSystem.KEY_DIR_0) {
                    (val) = (0);
                    (sub) = (item_dat_tbl[(int)list[listIdx]][1] - 1);
                    // Synthesis list. sub indexes gousei_kosuu by the item's second data column
                    // minus 1. With selSys above 0, the cell is greyed when nothing is queued, the
                    // queued count is below the required count, or jewel_gousei_item returns a
                    // negative value for the first material.
                    if (app.selSys > 0) {
                        if (app.shop_buy_num_list[listIdx] == 0 || app.shop_buy_num_list[listIdx] < gousei_kosuu[sub] || 
                            (item_dat_tbl[(int)app.jewel_gousei_sozai_no[0, 0]][1] == 0 && item_dat_tbl[(int)app.jewel_gousei_sozai_no[0, 0]][1] != 0) ||
                            (item_dat_tbl[(int)app.jewel_gousei_sozai_no[0, 0]][1] > 0 && jewel_gousei_item(app.jewel_gousei_sozai_no[0, 0], list[listIdx]) < 0)) {
                            (val) = (1);
                        }
                    }
                    // The required-count check also applies when selSys is 0.
                    if (val == 0 && app.shop_buy_num_list[listIdx] < gousei_kosuu[sub]) {
                        (val) = (1);
                    }
                    // Greyed synthesis cells keep alpha at its previous value; only the window
                    // flag and colours change.
                    if (val != 0) {
                        windowFlag |= 65536;
                        (strFlag) = (0);
                        this.__setColor(app, 11842740);
                    }
                } else if (draw_type == gameSystem.KEY_DIR_1) {
                    (val) = (chk_jewel_set(app, app.scr_hensu[269 + app.show_chr], list[listIdx] + 264, 1));
                    (sub) = (item_dat_tbl[list[listIdx] + 264][2]);
                    // Jewel ids are list values plus 264. When the third data column is 3,
                    // chk_jewel_all supplies the count and sub is forced to 1, so any non-zero
                    // count greys the cell.
                    if (sub == 3) {
                        (val) = (chk_jewel_all(app, list[listIdx] + 264));
                        (sub) = (1);
                    }
                    (alpha) = (100);
                    // Greyed when the count reaches sub or jewel_size_chk reports non-zero. For
                    // example, sub 2 with val 2 greys the cell; val 1 does not, unless the size
                    // check fails.
                    if (val != 0 && sub != 0 && sub <= val || jewel_size_chk(app, app.scr_hensu[269 + app.show_chr], list[listIdx] + 264) != 0) {
                        windowFlag |= 65536;
                        (strFlag) = (0);
                        this.__setColor(app, 11842740);
                        (alpha) = (gameSystem.KEY_DIR_ANA_ALL);
                    }
                } else if (draw_type == 14) {
                    // Type 14 adds flag 131072 to the selected cell only when selEqu is 2.
                    if (listIdx == now_sel && app.selEqu == 2) {
                        windowFlag |= 131072;
                    }
                } else if (draw_type == gameSystem.KEY_DIR_3) {
                    (strFlag) |= 1;
                    (alpha) = (100);
                    (val) = (0);
                    // Name-input button. The selected cell takes its alpha from icade_col_par_get
                    // when sys_save[KEY_DIR_19] is set; any other cell loses the highlight text
                    // bit.
                    if (listIdx == now_sel && cursorOn != 0 && app.sys_save[gameSystem.KEY_DIR_19] != 0) {
                        (alpha) = (this.icade_col_par_get());
                    } else {
                        (strFlag) &= ~4;
                    }
                    // genFlg forces full alpha and no highlight. Otherwise, while name input is
                    // on, the selected button gets val 1, which switches its background to the
                    // gradient fill.
                    if (app.genFlg != 0) {
                        (alpha) = (100);
                        (strFlag) &= ~4;
                    } else if (listIdx == now_sel && cursorOn != 0 && app.name_input_on_flg != 0) {
                        (val) = (1);
                    }
                    // With val 0, each component is scaled by alpha, so alpha 50 gives a top red
                    // of 196*50/100 = 98. With val 1, both gradient ends are 255.
                    if (val == 0) {
                        (topR) = (196 * alpha / 100);
                        (topG) = (157 * alpha / 100);
                        (topB) = (157 * alpha / 100);
                        (bottomR) = (KEY_ALL_WORK_IDX * alpha / 100);
                        (bottomG) = (105 * alpha / 100);
                        (bottomB) = (94 * alpha / 100);
                    } else {
                        (topR) = (255);
                        (topG) = (255);
                        (topB) = (255);
                        (bottomR) = (255);
                        (bottomG) = (255);
                        (bottomB) = (255);
                    }
                    (gradient) = (1);
                }
            }
            // The background is a window for every type except name input. Name input draws
            // pattern 82 at alpha when val is 0, and a vertical gradient otherwise, each colour
            // packed from its three 8-bit components.
            if (gradient == 0) {
                this.window_draw(app, drawX, drawY, wh, ht, windowFlag);
            } else if (val == 0) {
                this.draw_ptn_sub2(app, 82, drawX, drawY, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
            } else {
                this.fillRectGradationRGB(drawX, drawY, wh, ht, topB & 255 | (topG & 255) << 8 | (topR & 255) << gameSystem.KEY_DIR_4, bottomB & 255 | (bottomG & 255) << 8 | (bottomR & 255) << gameSystem.KEY_DIR_4, 100, 100, 0);
            }
            // A negative sys_key_st registers no touch areas. Otherwise each cell registers as
            // sys_key_st + cell, so ids follow screen position, not list index: the third cell
            // with base 100 becomes 102.
            if (sys_key_st >= 0) {
                this.sys_key_req(sys_key_st + cell, drawX, drawY, wh, ht, 1, 2);
            }
            // Item cell: icon, name indexed by item id, and held count. Ids 90 to 378 also show a
            // scr_flg[590 + id] value beside pattern 145, and ids from 264 add a rank icon picked
            // by the item's second data column.
            if (draw_type == 0) {
                (val) = (this.get_item_icon(list[listIdx]));
                if (val >= 0) {
                    this.draw_ptn_sub2(app, val, drawX + gameSystem.KEY_DIR_7, drawY + 14, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                }
                this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                if (list[listIdx] >= 90 && list[listIdx] < 379) {
                    this.draw_kazu(app, app.scr_flg[590 + list[listIdx]], 1, drawX + 335 - gameSystem.KEY_DIR_24, drawY + 62);
                    this.draw_ptn_sub(app, 145, drawX + 335 - gameSystem.KEY_DIR_12, drawY + 62, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0);
                    if (list[listIdx] >= 264) {
                        this.draw_ptn_sub(app, (int)this.jewel_rank_icon_tbl[item_dat_tbl[(int)list[listIdx]][1]], drawX + 324, drawY + 11, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0);
                    }
                }
                // alpha 100 means not greyed, so the count uses the plain number draw; greyed
                // cells use the image number draw with style 5.
                if (alpha == 100) {
                    this.draw_kazu(app, get_have_item_num(app, list[listIdx], 0), 1, drawX + 335, drawY + 62);
                } else {
                    this.draw_kazu_img(app, get_have_item_num(app, list[listIdx], 0), 1, drawX + 335, drawY + 62, 5, 0);
                }
            } else if (draw_type >= 1 && draw_type <= 5) {
                (val) = (this.get_skill_icon(list[listIdx]));
                // Type 4 skills show only their name, placed at the cell's horizontal midpoint
                // with bit 1 added to the text flags, and no icon.
                if (draw_type == 4) {
                    this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + wh / 2, drawY + gameSystem.KEY_DIR_3 + gameSystem.KEY_DIR_12, strFlag | 1);
                } else {
                    if (val >= 0) {
                        this.draw_ptn_sub2(app, val, drawX + gameSystem.KEY_DIR_7, drawY + 14, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                    }
                    this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                }
                // Outside combo play, types 2 and 5 show pattern 222 and the cost from
                // ace_shouhi_sp_get, dimmed if greyed. The other types except 4 show a gauge and
                // the same cost value.
                if (!app.bcombo_ply_flg) {
                    if (draw_type == 2 || draw_type == 5) {
                        this.draw_ptn_sub2(app, 222, drawX + 262, drawY + 63, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                        (val) = (this.ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[(int)list[listIdx]][0], list[listIdx]));
                        if (alpha == 100) {
                            this.draw_kazu(app, val, 1, drawX + 334, drawY + gameSystem.USER_KEY_BUTTON_MAX);
                        } else {
                            this.draw_kazu_img(app, val, 1, drawX + 334, drawY + gameSystem.USER_KEY_BUTTON_MAX, 5, 0);
                        }
                    } else if (draw_type != 4) {
                        this.stat_gage_draw(app, 100, 100, 2, drawX + 280, drawY + 63, 0, 0);
                        (val) = (this.ace_shouhi_sp_get(app, app.show_chr, skill_data_tbl[(int)list[listIdx]][0], list[listIdx]));
                        this.draw_kazu_img(app, val, 1, drawX + 280 + gameSystem.USER_KEY_BUTTON_MAX, drawY + 63, 0, 0);
                    }
                }
                // In combo play, every position in stan_skill_list holding this skill draws
                // pattern 377 plus that position, shifting 60 pixels right per match.
                if (app.bcombo_ply_flg) {
                    int stanIdx;
                    int offsetX = 0;
                    for (stanIdx = 0; stanIdx < app.stan_skill_list_idx; stanIdx++) {
                        if (app.stan_skill_list[stanIdx] == list[listIdx]) {
                            this.draw_ptn(app, 377 + stanIdx, drawX + 65 + offsetX, drawY + gameSystem.KEY_DIR_30);
                            offsetX += 60;
                        }
                    }
                } else if (app.battle_flg) {
                    // In battle, types 3 and 2 draw pattern 74, moved left by KEY_DIR_20 outside
                    // Japanese mode. They then draw pattern 75 + (sixth data column - 6) / 5, so a
                    // column value of 16 selects pattern 77.
                    if (draw_type == 3) {
                        if (gameSystem.japan) {
                            this.draw_ptn(app, 74, drawX + 168, drawY + 63);
                        } else {
                            this.draw_ptn(app, 74, drawX + 168 - gameSystem.KEY_DIR_20, drawY + 63);
                        }
                        this.draw_ptn(app, 75 + (skill_data_tbl[(int)list[listIdx]][5] - 6) / 5, drawX + 171 + 78, drawY + 65);
                    } else if (draw_type == 2) {
                        if (gameSystem.japan) {
                            this.draw_ptn(app, 74, drawX + 147, drawY + gameSystem.USER_KEY_BUTTON_MAX);
                        } else {
                            this.draw_ptn(app, 74, drawX + 147 - gameSystem.KEY_DIR_20, drawY + gameSystem.USER_KEY_BUTTON_MAX);
                        }
                        this.draw_ptn(app, 75 + (skill_data_tbl[(int)list[listIdx]][5] - 6) / 5, drawX + 150 + 78, drawY + 66);
                    }
                }
            } else if (draw_type == 6) {
                // Equipment list. Entry 9999 is the unequip row. Ids 90 to 434 show an icon and a
                // name from the language's name table.
                if (list[listIdx] != 9999) {
                    if (list[listIdx] >= 90 && list[listIdx] < 435) {
                        (val) = (this.get_item_icon(list[listIdx]));
                        if (val >= 0) {
                            this.draw_ptn_sub2(app, val, drawX + gameSystem.KEY_DIR_7, drawY + 14, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        }
                        if (gameSystem.japan) {
                            this.drawString_sub(app, item_nam_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                        } else {
                            this.drawString_sub(app, e_item_nam_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                        }
                        // Ids below 198 show wep_str_tbl[id - 90] with pattern 225; ids 198 to 256
                        // show armorDefenseTable[id - 198] with pattern 226. Other ids show no
                        // value.
                        if (list[listIdx] < 198) {
                            this.draw_ptn(app, 225, drawX + gameSystem.SYS_KEY_BUTTON_ON, drawY + gameSystem.KEY_DIR_ANA_ALL2);
                            this.draw_kazu(app, wep_str_tbl[list[listIdx] - 90], 1, drawX + 342, drawY + gameSystem.KEY_DIR_ANA_ALL3);
                        } else if (list[listIdx] < 257) {
                            this.draw_ptn(app, 226, drawX + gameSystem.SYS_KEY_BUTTON_ON, drawY + gameSystem.KEY_DIR_ANA_ALL2);
                            this.draw_kazu(app, armorDefenseTable[list[listIdx] - 198], 1, drawX + 342, drawY + gameSystem.KEY_DIR_ANA_ALL3);
                        }
                    }
                } else if (gameSystem.japan) {
                    this.drawString_sub(app, "装備をはずす", drawX + 194, drawY + gameSystem.KEY_DIR_19, strFlag | 1);
                } else {
                    this.drawString_sub(app, "Unequip", drawX + 194, drawY + gameSystem.KEY_DIR_19, strFlag | 1);
                }
            } else if (draw_type == 7) {
                // The title number is listIdx + 1 padded to two digits, so the first row reads 01.
                if (gameSystem.japan) {
                    this.drawString_sub(app, string.Format("FORMATION {0:D2}", listIdx + 1), drawX + gameSystem.KEY_DIR_7, drawY + 14, strFlag);
                } else {
                    this.drawString_sub(app, string.Format("Formation {0:D2}", listIdx + 1), drawX + gameSystem.KEY_DIR_7, drawY + 14, strFlag);
                }
                this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_7, drawY + 14 + gameSystem.KEY_DIR_26, strFlag);
                // Pattern 126 marks the formation whose id equals scr_hensu[1000].
                if (list[listIdx] == app.scr_hensu[1000]) {
                    this.draw_ptn(app, 126, drawX + 300, drawY + gameSystem.KEY_DIR_0);
                }
            } else if (draw_type == 8) {
                // Quest list. scr_flg[400 + id] controls the cell: 0 hides the name behind
                // placeholders, and 1, 2 and 3 each add a coloured status word.
                if (app.show_quest == 0) {
                    (label) = ("Main Quest");
                } else {
                    (label) = ("Sub Quest");
                }
                this.drawString_sub(app, label, drawX + gameSystem.KEY_DIR_7, drawY + 14, strFlag);
                if (app.scr_flg[400 + list[listIdx]] == 0) {
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "？？？？？？？？", drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                    } else {
                        this.drawString_sub(app, "???", drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                    }
                } else {
                    // Known quest names pass through get_pname_chg before drawing.
                    this.drawString_sub(app, this.get_pname_chg(app, draw_str_tbl[(int)list[listIdx]]), drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                }
                if (app.scr_flg[400 + list[listIdx]] == 1) {
                    this.__setColor(app, 65535);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "遂行中", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    } else {
                        this.drawString_sub(app, "Current", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    }
                } else if (app.scr_flg[400 + list[listIdx]] == 2) {
                    this.__setColor(app, 11053224);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "解決済", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    } else {
                        this.drawString_sub(app, "Resolved", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    }
                } else if (app.scr_flg[400 + list[listIdx]] == 3) {
                    this.__setColor(app, 65280);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "再受付可", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    } else {
                        this.drawString_sub(app, "Available", drawX + 422, drawY + gameSystem.KEY_DIR_SHARP, strFlag);
                    }
                }
            } else if (draw_type == 9) {
                // Mission list. The rank index is listIdx / 6, clamped to the last mission_lv_tbl
                // entry, so row 14 uses rank 2.
                this.drawString_sub(app, string.Format("Mission {0:D2}", listIdx + 1), drawX + gameSystem.KEY_DIR_7, drawY + 14, strFlag);
                (val) = (listIdx / 6);
                if (val >= mission_lv_tbl.Length) {
                    (val) = (mission_lv_tbl.Length - 1);
                }
                if (gameSystem.japan) {
                    this.drawString_sub(app, "Mission Rank:" + mission_lv_tbl[val], drawX + 351, drawY + 14, strFlag);
                } else {
                    this.drawString_sub(app, "Mission Rank: " + mission_lv_tbl[val], drawX + 351, drawY + 14, strFlag);
                }
                this.draw_kazu_str_sub(app, app.scr_hensu[1022 + list[listIdx]], 1, drawX + 374 - gameSystem.KEY_DIR_1, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                if (gameSystem.japan) {
                    this.drawString_sub(app, "回", drawX + 374, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                } else {
                    this.drawString_sub(app, "x", drawX + 374, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                }
                // The name is replaced by a warning when the mission id / 6 exceeds scr_hensu[85]
                // or shop_item_list for this row is 0. This test uses the list value, while the
                // rank above uses the row index.
                if (list[listIdx] / 6 > app.scr_hensu[85] || app.shop_item_list[listIdx] == 0) {
                    this.__setColor(app, 16711680);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "まだ受ける事ができません", drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                    } else {
                        this.drawString_sub(app, "Not available!", drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                    }
                } else {
                    this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_SHARP, drawY + gameSystem.KEY_DIR_ANA_ALL3, strFlag);
                }
                // Status from scr_flg[991 + id]. Values 0, 1 and 3 print a word; any other value
                // prints nothing.
                if (app.scr_flg[991 + list[listIdx]] == 0) {
                    this.__setColor(app, 11053224);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "未遂行", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    } else {
                        this.drawString_sub(app, "Available", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    }
                } else if (app.scr_flg[991 + list[listIdx]] == 1) {
                    this.__setColor(app, 65535);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "遂行中", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    } else {
                        this.drawString_sub(app, "Current", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    }
                } else if (app.scr_flg[991 + list[listIdx]] == 3) {
                    this.__setColor(app, 65280);
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "再受付可", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    } else {
                        this.drawString_sub(app, "Available", drawX + 422 - 5, drawY + gameSystem.KEY_DIR_SHARP + 4, strFlag);
                    }
                }
            } else if (draw_type == 10) {
                (val) = (this.get_item_icon(list[listIdx]));
                // Shop cell. The name is indexed by row, not by item id, so draw_str_tbl must be
                // laid out per row for this type.
                if (val >= 0) {
                    this.draw_ptn_sub2(app, val, drawX + gameSystem.KEY_DIR_7, drawY + 14, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                }
                this.drawString_sub(app, draw_str_tbl[listIdx], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                if (gameSystem.japan) {
                    this.drawString_sub(app, "所持数", drawX + 199, drawY + gameSystem.KEY_DIR_ANA_ALL2 - 2, strFlag);
                } else {
                    this.drawString_sub(app, "Stock: ", drawX + 199, drawY + gameSystem.KEY_DIR_ANA_ALL2 - 2, strFlag);
                }
                // From here on, strFlag is reused as the number-image style, 0 normally or 5 when
                // dimmed.
                if (alpha == 100) {
                    (strFlag) = (0);
                } else {
                    (strFlag) = (5);
                }
                // Ids 90 to 378 show a weapon or armour value and a scr_flg[590 + id] value, with
                // the icon beside the latter swapped for pattern 220 when dimmed.
                if (list[listIdx] >= 90 && list[listIdx] < 379) {
                    if (list[listIdx] < 198) {
                        this.draw_ptn_sub2(app, 225, drawX + gameSystem.KEY_DIR_ANA_ALL3, drawY + gameSystem.KEY_DIR_ANA_ALL2, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                        this.draw_kazu_img(app, wep_str_tbl[list[listIdx] - 90], 1, drawX + 146, drawY + gameSystem.KEY_DIR_ANA_ALL4, strFlag, 0);
                    } else if (list[listIdx] < 257) {
                        this.draw_ptn_sub2(app, 226, drawX + gameSystem.KEY_DIR_ANA_ALL3, drawY + gameSystem.KEY_DIR_ANA_ALL2, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                        this.draw_kazu_img(app, armorDefenseTable[list[listIdx] - 198], 1, drawX + 146, drawY + gameSystem.KEY_DIR_ANA_ALL4, strFlag, 0);
                    }
                    this.draw_kazu_img(app, app.scr_flg[590 + list[listIdx]], 1, drawX + 327 - gameSystem.KEY_DIR_24, drawY + gameSystem.KEY_DIR_ANA_ALL4, strFlag, 0);
                    if (alpha == 100) {
                        this.draw_ptn_sub(app, 145, drawX + 327 - gameSystem.KEY_DIR_12, drawY + gameSystem.KEY_DIR_ANA_ALL4, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0);
                    } else {
                        this.draw_ptn_sub(app, 220, drawX + 327 - gameSystem.KEY_DIR_12, drawY + gameSystem.KEY_DIR_ANA_ALL4, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0);
                    }
                }
                this.draw_kazu_img(app, get_have_item_num(app, list[listIdx], 0), 1, drawX + 327, drawY + gameSystem.KEY_DIR_ANA_ALL4, strFlag, 0);
                // Price icon by shop_mode: 238 for modes 0 and 1, 430 for mode 4, 434 for mode 8.
                // Other modes draw no price. A negative price draws a minus sign instead of
                // digits.
                if (app.shop_mode == 0 || app.shop_mode == 1 || app.shop_mode == 4 || app.shop_mode == 8) {
                    (val) = (238);
                    if (app.shop_mode == 4) {
                        (val) = (430);
                    } else if (app.shop_mode == 8) {
                        (val) = (434);
                    }
                    this.draw_ptn_sub2(app, val, drawX + 345, drawY + 14, 100, 100, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                    if (app.shop_price_list[listIdx] >= 0) {
                        this.draw_kazu_img(app, app.shop_price_list[listIdx], 1, drawX + 327, drawY + gameSystem.KEY_DIR_3, strFlag, 0);
                    } else {
                        this.minus_draw(app, drawX + 327, drawY + gameSystem.KEY_DIR_3, 5, strFlag, 0);
                    }
                }
            } else if (draw_type == 11) {
                // Gallery list. Values from 0 show the row's name, and -1 shows placeholders.
                // Values of -2 and below are headings indexed by -value - 2, so -2 selects heading
                // 0 and -3 heading 1.
                if (list[listIdx] > -1) {
                    this.drawString_sub(app, draw_str_tbl[listIdx], drawX + 186, drawY + gameSystem.KEY_DIR_6, strFlag | 1);
                    // Pattern 405 is added when this row's shop_price_list entry is non-zero.
                    if (app.shop_price_list[listIdx] != 0) {
                        this.draw_ptn(app, 405, drawX - 7, drawY + gameSystem.KEY_DIR_8);
                    }
                } else if (list[listIdx] == -1) {
                    if (gameSystem.japan) {
                        this.drawString_sub(app, "？？？？？？？？？", drawX + 186, drawY + gameSystem.KEY_DIR_6, strFlag | 1);
                    } else {
                        this.drawString_sub(app, "???", drawX + 186, drawY + gameSystem.KEY_DIR_6, strFlag | 1);
                    }
                } else {
                    if (gameSystem.japan) {
                        (label) = (string.Format("【{0}】", zukan_kasira_str[list[listIdx] * -1 - 2]));
                    } else {
                        (label) = (string.Format("【{0}】", e_zukan_kasira_str[list[listIdx] * -1 - 2]));
                    }
                    this.drawString_sub(app, label, drawX + 186, drawY + gameSystem.KEY_DIR_6, strFlag | 1);
                }
            } else if (draw_type == gameSystem.KEY_DIR_0) {
                // Synthesis cell: name, queued count from shop_buy_num_list, icon, and a rank icon
                // from the item's second data column.
                this.drawString_sub(app, draw_str_tbl[(int)list[listIdx]], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                this.draw_kazu(app, app.shop_buy_num_list[listIdx], 1, drawX + 335, drawY + 57);
                (val) = (this.get_item_icon(list[listIdx]));
                if (val >= 0) {
                    this.draw_ptn_sub2(app, val, drawX + gameSystem.KEY_DIR_7, drawY + 14, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                }
                this.draw_ptn_sub(app, (int)this.jewel_rank_icon_tbl[item_dat_tbl[(int)list[listIdx]][1]], drawX + 324, drawY + 11, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0);
            } else if (draw_type == gameSystem.KEY_DIR_1) {
                (sub) = (list[listIdx] + 264);
                // Jewel cell for list value v, with jewel id v + 264. The stock query passes 1 as
                // its last argument. The mini view takes the high and low bytes of the fourth data
                // column, so 0x0203 gives 2 and 3.
                this.draw_ptn_sub2(app, this.jewel_rank_icon_tbl[item_dat_tbl[sub][1]], drawX + gameSystem.KEY_DIR_7, drawY + 14 + 3, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, alpha, 0, 0, 0, 0, 0, 0);
                this.drawString_sub(app, draw_str_tbl[sub], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                if (gameSystem.japan) {
                    this.drawString_sub(app, "所持数：", drawX + 111, drawY + gameSystem.KEY_DIR_ANA_ALL2, strFlag);
                } else {
                    this.drawString_sub(app, "Stock: ", drawX + 111, drawY + gameSystem.KEY_DIR_ANA_ALL2, strFlag);
                }
                if (alpha == 100) {
                    this.draw_kazu(app, get_have_item_num(app, (short)sub, 1), 1, drawX + 325 - 104, drawY + 57);
                } else {
                    this.draw_kazu_img(app, get_have_item_num(app, (short)sub, 1), 1, drawX + 325 - 104, drawY + 57, 5, 0);
                }
                this.draw_jewel_mini(app, drawX + gameSystem.KEY_DIR_MOVE + 245, drawY + gameSystem.KEY_DIR_SC_DN - gameSystem.KEY_DIR_14, item_dat_tbl[sub][3] >> 8 & 255, item_dat_tbl[sub][3] & 255, alpha);
            } else if (draw_type == 14) {
                (sub) = (list[listIdx] >> 6 & 127) + 264;
                // Type 14 list values pack the jewel index in bits 6 to 12, so a value of 200
                // gives 200 >> 6 = 3 and jewel id 267. Icon and mini view always draw at full
                // alpha.
                this.draw_ptn_sub2(app, this.jewel_rank_icon_tbl[item_dat_tbl[sub][1]], drawX + gameSystem.KEY_DIR_7, drawY + 14 + 3, gameSystem.KEY_DIR_ANA_ALL, gameSystem.KEY_DIR_ANA_ALL, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                this.drawString_sub(app, draw_str_tbl[sub], drawX + gameSystem.KEY_DIR_ANA_ALL, drawY + gameSystem.KEY_DIR_3, strFlag);
                this.draw_jewel_mini(app, drawX + gameSystem.KEY_DIR_MOVE + 245, drawY + gameSystem.KEY_DIR_SC_DN - gameSystem.KEY_DIR_14, item_dat_tbl[sub][3] >> 8 & 255, item_dat_tbl[sub][3] & 255, 100);
            } else if (draw_type == gameSystem.KEY_DIR_3 && listIdx < name_input_btn_str_tbl[app.name_input_mode + app.selOpt].Length) {
                // Button text comes from the row of name_input_btn_str_tbl chosen by
                // name_input_mode + selOpt. Cells past that row's length draw only their
                // background. The colour is set again because strFlag may have lost bit 4 above.
                this.__setColor(app, 16777215);
                if ((strFlag & 4) != 0) {
                    this.__setColor(app, 16776960);
                    this.setHutiColor(app, 0);
                }
                this.drawString_sub(app, name_input_btn_str_tbl[app.name_input_mode + app.selOpt][listIdx], drawX + 77, drawY + gameSystem.KEY_DIR_8, strFlag);
            }
            // Both counters move together, so each screen slot shows the next list entry.
            cell++;
            listIdx++;
        }
        // Restores the full view and turns clipping back on, only when the clip region was set
        // above.
        if (app.list_camera_cancel == 0) {
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            (this.clip_enable_flg) = (true);
        }
    }

    /// <summary>
    /// Returns the selection after touch and shortcut input. drag_button_ctrl updates itemIdxSta
    /// and itemIdx by reference and returns the tapped slot, or -1. In sel_mode 0, tapping a
    /// different slot moves the selection with a sound, and tapping the current one sets the select
    /// bit in joyTrg as a confirm. Any other sel_mode selects and confirms in one tap.
    /// </summary>
    private int item_list_ctrl(gameSystem.GameLib app, int now_sel, int sel_sta, int chk_key_str, int chk_key_max, int sel_mode) {
        int sel, keyIdx;
        int dragIdx = this.drag_button_ctrl(0, ref app.itemIdxSta, ref app.itemIdx, false);
        if (dragIdx != -1) {
            (sel) = (sel_sta + dragIdx);
            if (sel_mode == 0) {
                if (now_sel != sel) {
                    this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                    (now_sel) = (sel);
                } else {
                    (app.joyTrg) |= (gameSystem._KEY_DIR_SELECT);
                }
            } else {
                (now_sel) = (sel);
                (app.joyTrg) |= (gameSystem._KEY_DIR_SELECT);
            }
            // A tap ends handling for this frame, so shortcut keys are not checked.
            return (now_sel);
        }
        // With no tap, the selection follows itemIdx as updated by the drag controller.
        if (now_sel != app.itemIdx) {
            (now_sel) = (app.itemIdx);
        }
        // Checks chk_key_max shortcut keys starting at key_def_tbl[chk_key_str], ignored while any
        // bit of mask 1225 is set in joyCnt. sel is the get_sc_key_idx result minus chk_key_str,
        // offset by sel_sta. Pressing the key for the current selection confirms it instead.
        for (keyIdx = 0; keyIdx < chk_key_max; keyIdx++) {
            if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & key_def_tbl[chk_key_str + keyIdx]) != 0L) {
                (sel) = (this.get_sc_key_idx(app.joyTrg & key_def_tbl[chk_key_str + keyIdx]) - chk_key_str);
                if (now_sel != sel_sta + sel) {
                    this.snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                    (now_sel) = (sel_sta + sel);
                } else {
                    (app.joyTrg) |= (gameSystem._KEY_DIR_SELECT);
                }
                // Only the first matching shortcut is handled per frame.
                break;
            }
        }
        return (now_sel);
    }

    /// <summary>
    /// Stretches pattern 397 horizontally to width, taking 216 pixels as 100 percent.
    /// </summary>
    private void menu_line_draw(gameSystem.GameLib app, int x, int y, int width) {
        // width is first scaled so that 216 maps to 65535.
        int scale = width * 65535 / 216;
        // Adding 58982 before dividing rounds fractions of 0.1 and above upward. Width 108 gives
        // scale 32767 and percent (3276700 + 58982) / 65535 = 50, while width 216 gives exactly
        // 100.
        int percent = (scale * 100 + 58982) / 65535;
        this.draw_ptn_sub2(app, 397, x, y, percent, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
    }

    /// <summary>
    /// Vertical version, using KEY_DIR_8 pixels as 100 percent and the same rounding. mode 0 draws
    /// pattern 407; any other mode draws 429.
    /// </summary>
    private void menu_line_draw_v(gameSystem.GameLib app, int x, int y, int height, int mode) {
        int scale = height * 65535 / gameSystem.KEY_DIR_8;
        int percent = (scale * 100 + 58982) / 65535;
        if (mode == 0) {
            this.draw_ptn_sub2(app, 407, x, y, 100, percent, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        } else {
            this.draw_ptn_sub2(app, 429, x, y, 100, percent, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Moves party slot chr_idx to grid position pos, then reorders the party slots. scr_hensu[269
    /// + slot] holds a character id and scr_hensu[554 + id] that character's grid position, with
    /// row * 3 + col running 0 to 8. A chr_idx of -1 skips the move and only reorders.
    /// </summary>
    private void party_pos_chg(gameSystem.GameLib app, int chr_idx, int pos, int mode) {
        int idx, col, member, count;
        // Holds the rebuilt slot order; up to five members are collected into it.
        int[] order = new int[5];
        if (chr_idx != -1) {
            (idx) = (0);
            // Finds the slot already at pos; idx ends at player_max when the position is empty.
            for (; idx < app.player_max; idx++) {
                if (app.scr_hensu[554 + app.scr_hensu[269 + idx]] == pos) {
                    break;
                }
            }
            // mode 0 swaps: the occupant takes the mover's old position. Any other mode moves only
            // into an empty position and otherwise does nothing.
            if (mode == 0) {
                if (idx < app.player_max) {
                    (app.scr_hensu[554 + app.scr_hensu[269 + idx]]) = (app.scr_hensu[554 + app.scr_hensu[269 + chr_idx]]);
                    (app.scr_hensu[554 + app.scr_hensu[269 + chr_idx]]) = ((short)pos);
                } else {
                    (app.scr_hensu[554 + app.scr_hensu[269 + chr_idx]]) = ((short)pos);
                }
            } else if (idx >= app.player_max) {
                (app.scr_hensu[554 + app.scr_hensu[269 + chr_idx]]) = ((short)pos);
            }
        }
        (count) = (0);
        (col) = (0);
        // Rebuilds the order column by column, top to bottom. For example, B at 0, A at 4 and C at
        // 2 give the order B, A, C. Members with no position from 0 to 8 are left out of the
        // rebuilt list.
        for (; col < 3; col++) {
            (idx) = (0);
            for (; idx < 3; idx++) {
                (member) = (0);
                for (; member < app.player_max; member++) {
                    if (idx * 3 + col == app.scr_hensu[554 + app.scr_hensu[269 + member]]) {
                        break;
                    }
                }
                if (member < app.player_max) {
                    (order[count++]) = (app.scr_hensu[269 + member]);
                }
            }
        }
        (idx) = (0);
        // Only the first count slots are rewritten; any slots after them keep their old contents.
        for (; idx < count; idx++) {
            (app.scr_hensu[269 + idx]) = ((short)order[idx]);
        }
    }
}
