/*
 * Draws the scripted message screen: the speaker name window, the message lines revealed a
 * character at a time, a choice or shop menu when scr_msg_wait is 2, and the wait cursor. It also
 * writes script flags and variables, and parses move-command parameter lists. Everything shares
 * state through the GameLib fields. The name draw fills now_scr_msg[0]. When scr_msg_draw_chk
 * counts down to zero, the message draw copies now_scr_msg into save_now_scr_msg, calls
 * msg_rireki_set, and then clears both arrays.
 */
using System.Text;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Draws the name only when name_win_cod is not 99, no blocking effect mode is active, and
    /// effect_req_cnt has not passed tefe_lock_cnt (or gamPha is 56). The name is also stored in
    /// now_scr_msg[0] for the history copy made by scr_msg_draw, and it is blanked there when it
    /// equals keep_scr_name.
    /// </summary>
    private void scr_name_draw(gameSystem.GameLib app)
    {
        // This 473 is never read, because text_y is set to win_y + 6 before the only draw that
        // uses it.
        int text_y = 473;
        // Subtracting screen_ofx cancels the horizontal screen offset, the same shift the shop
        // backdrop uses with -screen_ofx.
        int win_x = 0 - this.screen_ofx;
        int win_y = 417;
        if (app.name_win_cod != 99)
        {
            // The low seven bits of efe_draw_flg pick a mode, and modes 1, 2 and 3 hide the name
            // unless mov_next_flg is set. For example, 130 & 127 = 2 hides it, while 128 & 127 = 0
            // draws it.
            if (app.efe_draw_flg == 0 || app.mov_next_flg || ((app.efe_draw_flg & 127) != 2 && (app.efe_draw_flg & 127) != 3 && (app.efe_draw_flg & 127) != 1))
            {
                if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == 56)
                {
                    this.name_window_draw(app, win_x, win_y, 398, 51);
                    this.setFont(0, 24);
                    int text_x = win_x + 37;
                    text_y = win_y + 6;
                    // Indices 0 to 9 each have their own colour; index 10 and above all share
                    // chr_name_col[10].
                    if (app.name_win_idx < 10)
                    {
                        this.__setColor(app, this.chr_name_col[(int)app.name_win_idx]);
                    }
                    else
                    {
                        this.__setColor(app, this.chr_name_col[10]);
                    }
                    this.drawString_sub(app, this.get_chr_name(app, app.name_win_idx), text_x, text_y, 0);
                    app.now_scr_msg[0] = this.get_chr_name(app, app.name_win_idx);
                    if (app.now_scr_msg[0] == app.keep_scr_name)
                    {
                        app.now_scr_msg[0] = string.Empty;
                    }
                    // Puts the font back to size 26, which the message draw also restores on exit.
                    this.setFont(0, 26);
                }
            }
        }
    }

    /// <summary>
    /// Runs once per call to lay out and draw the message box. scr_msg_put_cnt counts revealed
    /// characters in tenths, and scr_msg_draw_chk counts down to the moment the shown text is
    /// pushed to history.
    /// </summary>
    private void scr_msg_draw(gameSystem.GameLib app)
    {
        int base_ofs = 0;
        int cursor_ofs = 0;
        int msg_x_margin = 30;
        int msg_y_adj = 8;
        this.scr_msg_draw_cnt++;
        for (int i = 0; i < 4; i++)
        {
            app.scr_keep_msg_line[i] = 0;
            // A draw check of 100 or more wipes the four name-and-text slots, so stale text never
            // reaches history.
            if (app.scr_msg_draw_chk >= 100)
            {
                app.now_scr_msg[i] = string.Empty;
                app.save_now_scr_msg[i] = string.Empty;
            }
        }
        this.setFont(0, 24);
        // The up flag and user x are saved here because the backup values may replace them just
        // below for layout only. Both are restored before any drawing.
        sbyte keep_up_flg = app.scr_msg_up_flg;
        int keep_user_x = app.scr_msg_user_x;
        // When the wait has just dropped from 1 to 0 with a valid message index, the bk_ positions
        // are used, so the bk_scr_msg text redrawn below lands at its old place.
        if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2) && app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
        {
            app.scr_msg_up_flg = app.bk_scr_msg_up_flg;
            app.scr_msg_user_x = app.bk_scr_msg_user_x;
            app.scr_msg_user_y = app.bk_scr_msg_user_y;
        }
        if (app.scr_msg_up_flg != 0)
        {
            // Moves the text up by 10 when uin_cnt_max is 2, otherwise by 8. For example, msg_y
            // becomes 465 + 8 - 10 = 463.
            if (app.uin_cnt_max == 2)
            {
                msg_y_adj -= 10;
            }
            else
            {
                msg_y_adj -= 8;
            }
        }
        int msg_x = 0 + msg_x_margin;
        // With no adjustment this is 465 + 8 = 473, the same y the name text uses.
        int msg_y = 465 + msg_y_adj + base_ofs;
        int top_y = msg_y;
        int line_pitch = 48;
        int top_pitch = line_pitch;
        int font_adj = 0;
        // Only one layout applies, chosen in this order: the choice menu (wait 2), a user position
        // (scr_msg_user_x ≥ 0), or the tbox box.
        if (app.scr_msg_wait == 2)
        {
            if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
            {
                // uin_cnt_copy / 2 is the number of choices. Two choices start at 149. Any other
                // count starts at 92, so three rows sit at 92, 206 and 320 with the 114 pitch.
                if (app.uin_cnt_copy / 2 == 2)
                {
                    msg_y = 149;
                }
                else
                {
                    msg_y = 92;
                }
                line_pitch = 114;
            }
        }
        else if (app.scr_msg_user_x >= 0)
        {
            msg_x = 0 + app.scr_msg_user_x;
            msg_y = 465 + app.scr_msg_user_y;
        }
        else if (app.scr_tbox_msg_flg != 0)
        {
            // A single-line tbox message sits at 248; longer ones start higher, at 226.
            if (app.scr_msg_line == 1)
            {
                msg_y = 248;
            }
            else
            {
                msg_y = 226;
            }
            this.setFont(0, 26);
        }
        app.scr_msg_up_flg = keep_up_flg;
        app.scr_msg_user_x = keep_user_x;
        // Set to 9999 while the menu and backup text draw, then reset to 1 before the main lines
        // and increased by one per drawn line.
        app.scr_keep_msg_idx2 = 9999;
        // The menu is drawn only if the third uin_posi entry of the selected item is nonzero.
        if (app.scr_msg_wait == 2 && app.uin_posi[(int)app.sel_idx][2] != 0)
        {
            // The row is picked by scr_hensu[303]: row 0 by default, row 1 for 2, row 2 for 4 and
            // row 3 for 3. Rows 2 and 3 hold two entries and are drawn from x 274 instead of 146.
            int[][] icon_tbl = new int[][]
            {
                new int[]
                {
                    315,
                    316,
                    310
                },
                new int[]
                {
                    -1,
                    -1,
                    310
                },
                new int[]
                {
                    -1,
                    310
                },
                new int[]
                {
                    317,
                    310
                }
            };
            int win_w = 388;
            // win_area stays 962 while win_w may grow, so the window stays centred on x 481. A
            // width of 388 gives win_x 287, and a width of 500 gives (962 - 500) / 2 = 231.
            int win_area = 574 + win_w;
            if (!gameSystem.japan && app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2))
            {
                for (int i = 0; i < app.uin_cnt_copy / 2; i++)
                {
                    if (app.a_msg[i].Length > 0)
                    {
                        int text_w = this.get_str_width(app.a_msg[i].ToString());
                        // Text width is scaled to 82% before the comparison. For example, 600
                        // becomes 492, which widens the window from 388.
                        text_w = text_w * 82 / 100;
                        if (win_w < text_w)
                        {
                            win_w = text_w;
                        }
                    }
                }
            }
            int win_x = (win_area - win_w) / 2;
            // The shop backdrop uses different gradient values. Unless scr_hensu[303] is 2, it
            // adds a side window showing either scr_hensu[255] (for value 3) or the value sint_get
            // reads from index 308.
            if (app.scr_msg_shop_msg_flg != 0)
            {
                this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 465, 127, 0, 75, 75, 0);
                if (app.scr_hensu[303] != 2)
                {
                    this.name_window_draw(app, 710 + this.screen_ofx, 417, 250, 50);
                    this.setFont(0, 26);
                    this.__setColor(app, 16777215);
                    if (app.scr_hensu[303] == 3)
                    {
                        this.draw_ptn(app, 234, 870 + this.screen_ofx, 431);
                        this.draw_kazu(app, (int)app.scr_hensu[255], 1, 848 + this.screen_ofx, 430);
                    }
                    else
                    {
                        this.draw_ptn(app, 233, 870 + this.screen_ofx, 431);
                        this.draw_kazu(app, this.sint_get(app, app.scr_hensu, 308), 1, 848 + this.screen_ofx, 430);
                    }
                    this.setFont(0, 24);
                }
            }
            else
            {
                this.fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 465, 127, 0, 30, 30, 0);
            }
            for (int i = 0; i < app.uin_cnt_copy / 2; i++)
            {
                int btn_flg;
                if (app.scr_msg_shop_msg_flg == 0)
                {
                    if (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2)
                    {
                        btn_flg = 0;
                        // During scr_msg_sel_wait the selected row gets 163840. The 32768 bit is
                        // then kept only while bit 1 of the wait is clear, so it toggles every two
                        // counts of the wait. Without a wait, the selected row gets just 32768.
                        if (app.scr_msg_sel_wait > 0)
                        {
                            if (i == (int)app.sel_idx)
                            {
                                btn_flg = 163840;
                                if ((app.scr_msg_sel_wait >> 1 & 1) != 0)
                                {
                                    btn_flg &= -32769;
                                }
                            }
                        }
                        else if (i == (int)app.sel_idx)
                        {
                            btn_flg = 32768;
                        }
                        // Each row is 76 high. The key area is widened by 4 on each side, which
                        // makes it win_w + 8 by 84, and it uses key ids 12 and up.
                        this.window_draw(app, win_x, msg_y - 26 + i * line_pitch, win_w, 76, 32 | btn_flg);
                        this.sys_key_req(12 + i, win_x - 4, msg_y - 26 + i * line_pitch - 4, win_w + 8, 84, 1, 2);
                        continue;
                    }
                }
                // Shop, and any yad_plate_flg other than 0 to 2, fall through to icon buttons.
                // These use 100, or icade_col_par_get for the selected item when sys_save[31] is
                // set.
                btn_flg = 100;
                if (i == (int)app.sel_idx && app.sys_save[31] != 0)
                {
                    btn_flg = this.icade_col_par_get();
                }
                if (app.scr_hensu[303] != 4 && app.scr_hensu[303] != 3)
                {
                    int icon_row = 0;
                    if (app.scr_hensu[303] == 2)
                    {
                        icon_row = 1;
                    }
                    // Icons step 256 apart, so three sit at x 146, 402 and 658, while the
                    // two-entry rows sit at 274 and 530.
                    this.draw_menu_icon_button(app, icon_tbl[icon_row][i], 146 + i * 256, 180, 100, 12 + i, btn_flg, 0, 0, 0, 0);
                }
                else
                {
                    int icon_row = 2;
                    if (app.scr_hensu[303] == 3)
                    {
                        icon_row = 3;
                    }
                    this.draw_menu_icon_button(app, icon_tbl[icon_row][i], 274 + i * 256, 180, 100, 12 + i, btn_flg, 0, 0, 0, 0);
                }
            }
            // Above the menu, the backed-up lines are redrawn at top_y with the normal 48 pitch;
            // font_adj is still 0 here.
            if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2))
            {
                for (int i = 0; i < 3; i++)
                {
                    if (app.bk_scr_msg[i] != null)
                    {
                        if (app.bk_scr_msg[i].Length > 0)
                        {
                            this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, top_y + i * (top_pitch + font_adj), 0, 65533);
                        }
                    }
                }
            }
            // The menu sets bit 32 of sys_window_flg, a normal message sets bit 1, and wait 5 sets
            // neither.
            this.shared_data.sys_window_flg |= 32;
        }
        else if (app.scr_msg_wait != 5)
        {
            this.shared_data.sys_window_flg |= 1;
            if (app.scr_msg_shop_msg_flg == 0 && (app.yad_plate_flg == 0 || app.yad_plate_flg == 2))
            {
                if (app.scr_msg_wait == 0 && app.old_scr_msg_wait == 1 && app.scr_msg_idx != -1)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (app.bk_scr_msg[i] != null)
                        {
                            if (app.bk_scr_msg[i].Length > 0)
                            {
                                // cur_msg_len is measured from bk_a_msg before each backup line is
                                // drawn. font_adj shifts each line by the font size's excess over
                                // 24.
                                app.cur_msg_len = (short)this.get_str_width(app.bk_a_msg[i]);
                                if (this.font_size != 24)
                                {
                                    font_adj = this.font_size - 24;
                                }
                                this._code_drawString(app, app.bk_scr_msg[i], 0, 65535, msg_x, msg_y + i * (line_pitch + font_adj), 0, 65533);
                            }
                        }
                    }
                }
            }
        }
        int put_chars = app.scr_msg_put_cnt / 10;
        int done_chars = 0;
        app.scr_keep_msg_idx2 = 1;
        int full_lines = 0;
        int drawn_lines = 0;
        for (int i = 0; i < 3 && i <= app.scr_msg_line; i++)
        {
            if (i == 0 || put_chars > done_chars)
            {
                drawn_lines++;
                int line_chars = put_chars - done_chars;
                if (line_chars >= app.scr_msg_cnt[i])
                {
                    line_chars = app.scr_msg_cnt[i];
                    full_lines++;
                }
                if (i == 0)
                {
                    // Shop, yad plate 1, or scr_hensu[277] == 5 adds a fixed prompt at top_y. The
                    // table column is 0 for a plate, otherwise 1, 2 or 3 for scr_hensu[303] being
                    // 0, 1 or anything else; the row is scr_hensu[250].
                    if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1 || app.scr_hensu[277] == 5)
                    {
                        if (app.scr_hensu[277] == 5)
                        {
                            if (gameSystem.japan)
                            {
                                this._code_drawString(app, "さあ、どのランクに挑戦するのっ？", 0, 65535, msg_x, top_y, 0, 65535);
                            }
                            else
                            {
                                this._code_drawString(app, "Which course will you challenge?", 0, 65535, msg_x, top_y, 0, 65535);
                            }
                        }
                        else if (app.scr_hensu[303] == 3)
                        {
                            if (gameSystem.japan)
                            {
                                this._code_drawString(app, "どうするのっ？", 0, 65535, msg_x, top_y, 0, 65535);
                            }
                            else
                            {
                                this._code_drawString(app, "So how can I help you today?", 0, 65535, msg_x, top_y, 0, 65535);
                            }
                        }
                        else
                        {
                            int tbl_idx;
                            if (app.yad_plate_flg != 0)
                            {
                                tbl_idx = 0;
                            }
                            else if (app.scr_hensu[303] == 0)
                            {
                                tbl_idx = 1;
                            }
                            else if (app.scr_hensu[303] == 1)
                            {
                                tbl_idx = 2;
                            }
                            else
                            {
                                tbl_idx = 3;
                            }
                            if (gameSystem.japan)
                            {
                                this._code_drawString(app, this.shop_sel_msg_tbl[(int)app.scr_hensu[250], tbl_idx], 0, 65535, msg_x, top_y, 0, 65535);
                            }
                            else
                            {
                                this._code_drawString(app, this.e_shop_sel_msg_tbl[(int)app.scr_hensu[250], tbl_idx], 0, 65535, msg_x, top_y, 0, 65535);
                            }
                        }
                    }
                }
                // The width of a_msg[i] goes into cur_msg_len before scr_msg[i] is drawn. Menu
                // layout ignores the font-size adjustment, so its rows keep exactly 114 apart.
                app.cur_msg_len = (short)this.get_str_width(app.a_msg[i].ToString());
                if (this.font_size != 24 && app.scr_msg_wait != 2)
                {
                    font_adj = this.font_size - 24;
                }
                // This passes line_chars, the number revealed for this line, where the other draw
                // calls pass 65535 or 65533.
                this._code_drawString(app, app.scr_msg[i], 0, 65535, msg_x, msg_y + i * (line_pitch + font_adj), 0, line_chars);
                done_chars += app.scr_msg_cnt[i];
                // Re-read after each line, so any change to scr_msg_put_cnt during the draw counts
                // toward the next line.
                put_chars = app.scr_msg_put_cnt / 10;
                app.scr_keep_msg_idx2++;
            }
        }
        // Once every character is revealed, a draw check above 4 is lowered to 4. It becomes 3
        // with the decrement below, so history is saved three calls later. This happens if the
        // check is below 900 or if every drawn line is full.
        if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max)
        {
            if ((app.scr_msg_draw_chk >= 0 && app.scr_msg_draw_chk < 900) || full_lines == drawn_lines)
            {
                if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 4)
                {
                    app.scr_msg_draw_chk = 4;
                }
            }
        }
        if (app.scr_msg_wait == 1 && app.scr_hensu[7] == 0)
        {
            if (app.efe_draw_flg == 0 || (app.msg_null_flg == 0 && ((int)app.efe_draw_flg & 128) != 0) || ((int)app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 2)
            {
                if (!app.mov_next_flg && app.scr_msg_put_cnt == app.scr_msg_cnt_max)
                {
                    if (app.scr_tbox_msg_flg == 0)
                    {
                        // The cursor bobs by sysTim / 4 % 5, which is an offset of 0 to 4 that
                        // changes every four ticks. The tbox layout puts it at a fixed spot.
                        this.draw_ptn(app, 249, 935 + this.disp_size_ofs, 573 + cursor_ofs + app.sysTim / 4 % 5);
                    }
                    else
                    {
                        this.draw_ptn(app, 249, 790, 328 + app.sysTim / 4 % 5);
                    }
                }
            }
        }
        this.mes_chr_make_chk(app);
        // When the count reaches zero, save_now_scr_msg must be filled before msg_rireki_set runs.
        // Both arrays and the flag counters are cleared afterwards, so the next message starts
        // empty.
        if (app.scr_msg_draw_chk != 0 && app.scr_msg_draw_chk > 0)
        {
            app.scr_msg_draw_chk--;
            if (app.scr_msg_draw_chk == 0)
            {
                for (int i = 0; i < 4; i++)
                {
                    app.save_now_scr_msg[i] = app.now_scr_msg[i];
                }
                this.msg_rireki_set(app);
                for (int i = 0; i < 4; i++)
                {
                    app.save_now_scr_msg[i] = (app.now_scr_msg[i] = string.Empty);
                }
                app.scr_msg_draw_flg_cnt = 0;
                app.scr_msg_draw_flg_cnt_max = 0;
            }
        }
        this.setFont(0, 26);
    }

    /// <summary>
    /// Resets the message counters, then passes each line up to scr_msg_line to _code_drawString.
    /// It uses scr_msg_x and scr_msg_y with fontHeight pitch and a final argument of 65534.
    /// </summary>
    private void scr_msg_code_set(gameSystem.GameLib app)
    {
        app.mes_fuki_cnt = 0;
        app.mes_flg_cnt = (app.mes_hen_cnt = (app.mes_befe_cnt = (app.item_set_cnt = (app.item_clr_cnt = (app.top_msg_set_cnt = (app.tefe_set_cnt = 0))))));
        for (int i = 0; i < 3; i++)
        {
            if (i > app.scr_msg_line)
            {
                break;
            }
            app.cur_msg_len = (short)this.get_str_width(app.a_msg[i].ToString());
            this._code_drawString(app, app.scr_msg[i], 0, 65535, app.scr_msg_x, app.scr_msg_y + i * app.fontHeight, 0, 65534);
        }
    }

    /// <summary>
    /// Writes only indices 53 to 529, unless scr_unprotect_flg is 1 (set through scr_hensu_set
    /// index 9999). data is cut to sbyte.
    /// </summary>
    private void scr_flg_set(gameSystem.GameLib app, int idx, int data)
    {
        if ((idx >= 53 && idx <= 529) || app.scr_unprotect_flg == 1)
        {
            sbyte old_flg = app.scr_flg[idx];
            app.scr_flg[idx] = (sbyte)data;
            // Setting flag 65 to 1 also sets flag 31 to 2.
            if (idx == 65)
            {
                if (data == 1)
                {
                    app.scr_flg[31] = 2;
                }
            }
            // The analytics event fires only when one of flags 217 to 222 changes from 0 and all
            // six are then nonzero. It fires again only if a flag is cleared and set again.
            if (idx >= 217 && idx <= 222 && old_flg == 0)
            {
                bool flag = true;
                for (int i = 217; i <= 222; i++)
                {
                    if (app.scr_flg[i] == 0)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    this.analytics_send_idx(app, 19, 1L);
                }
            }
        }
    }

    /// <summary>
    /// Indices 1067, 1068 and 9999 are commands handled before the range check, so protection does
    /// not block them. 1067 stores a value, and the next 1068 sends event data with it (1 if none),
    /// clears it and records a check point.
    /// </summary>
    private void scr_hensu_set(gameSystem.GameLib app, int idx, int data)
    {
        if (idx == 1067)
        {
            gameSystem.code_analytics_value = data;
            return;
        }
        if (idx == 1068)
        {
            if (gameSystem.code_analytics_value == 0)
            {
                gameSystem.code_analytics_value = 1;
            }
            this.analytics_send_idx(app, data, gameSystem.code_analytics_value);
            gameSystem.code_analytics_value = 0;
            this.analytics_check_point(app, data);
            return;
        }
        if (idx == 9999)
        {
            app.scr_unprotect_flg = (sbyte)data;
            return;
        }
        // The value is cast to short before the 39 to 42 clamp. For example, 150 becomes 100, -5
        // becomes 0, and 70000 wraps to 4464 and then clamps to 100.
        if ((idx >= 18 && idx <= 268) || app.scr_unprotect_flg == 1)
        {
            app.scr_hensu[idx] = (short)data;
            if (idx >= 39 && idx <= 42)
            {
                if (app.scr_hensu[idx] < 0)
                {
                    app.scr_hensu[idx] = 0;
                }
                else if (app.scr_hensu[idx] > 100)
                {
                    app.scr_hensu[idx] = 100;
                }
            }
        }
    }

    /// <summary>
    /// Reads comma-separated numbers up to ')' into the parameter tables picked by cod. Values past
    /// pmax are read and then dropped. 'V' stores the code itself as parameter 0 and allows one
    /// more value, but keeps only the first two slots.
    /// </summary>
    private void scr_eve_move_para_set(gameSystem.GameLib app, string menustr, string cp_str, char cod, int pcnt, int idxcnt, int pmax)
    {
        int para_idx = 0;
        int value;
        if (cod == 'V')
        {
            app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)cod;
            para_idx++;
            pmax++;
        }
        app.str_num_idx++;
        app.str_end_cod = '\0';
        // The loop relies on str_num_get to advance str_num_idx and set str_end_cod; it ends only
        // when that code is ')'.
        while (app.str_end_cod != ')')
        {
            value = this.str_num_get(app, menustr, app.str_num_idx, ",)");
            if (para_idx < pmax)
            {
                switch (cod)
                {
                    case 'D':
                    case 'F':
                    case 'U':
                        app.wk_move_fset_para[pcnt][idxcnt][para_idx] = (short)value;
                        break;
                    case 'E':
                        // For effect type 17, parameter 3 also fills slots 5 and 6 from its second
                        // and third bytes. For example, 197121 gives 1 in slot 3, 2 in slot 5 and
                        // 3 in slot 6.
                        if (para_idx == 3 && (int)app.wk_move_efe_para[pcnt][0] == 17)
                        {
                            app.wk_move_efe_para[pcnt][5] = (sbyte)(value >> 8 & 255);
                            app.wk_move_efe_para[pcnt][6] = (sbyte)(value >> 16 & 255);
                        }
                        app.wk_move_efe_para[pcnt][para_idx] = (sbyte)value;
                        break;
                    case 'H':
                        app.wk_move_hset_para[pcnt][idxcnt][para_idx] = (short)value;
                        break;
                    case 'V':
                        if (para_idx < 2)
                        {
                            app.wk_move_cmd_para[pcnt][idxcnt][para_idx] = (short)value;
                        }
                        break;
                }
            }
            para_idx++;
        }
        // The end code is read from cp_str, not menustr, at the index str_num_get left behind.
        app.str_end_cod = cp_str[app.str_num_idx];
        app.str_num_idx++;
        // 'D' and 'U' write a closing 0 or 1 just after the last parsed slot, and 'F' writes
        // nothing.
        switch (cod)
        {
            case 'D':
                app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 0;
                break;
            case 'U':
                app.wk_move_fset_para[pcnt][idxcnt][para_idx] = 1;
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// del_com_str splits base_str into plain text, whose width sets cur_msg_len, and coded text,
    /// which is what gets drawn. Colour and centring are packed together: col_num 12 clamps to 9,
    /// cen_flg 3 keeps bit 0, and the result is 9 &lt;&lt; 8 | 1 = 2305.
    /// </summary>
    private int _code_drawString2(gameSystem.GameLib app, string base_str, int x, int y, int col_num, int cen_flg)
    {
        StringBuilder plain_str = new StringBuilder();
        StringBuilder code_str = new StringBuilder();
        if (col_num > 9)
        {
            col_num = 9;
        }
        this.del_com_str(app, plain_str, code_str, base_str);
        app.cur_msg_len = (short)this.get_str_width(plain_str.ToString());
        return this._code_drawString(app, code_str.ToString(), 0, 65535, x, y, col_num << 8 | (cen_flg & 1), 65535);
    }
}
