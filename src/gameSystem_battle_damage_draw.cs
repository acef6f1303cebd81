/*
 * Draws the queued number and sprite pop-ups over battle characters each frame, and applies each
 * request's signed amount to the displayed HP and SP values, combo count and counters. Each
 * request is a row of req_dam_tbl, with a signed amount in req_dam_tbl_num: [0] is the target
 * character, [2] the kind, [3] a frame countdown, [4] a start delay, [5] a position-pair index and
 * [7] the frames already shown. Effects are applied only on a row's first shown frame ([7] == 0).
 * Drawing and the countdown run until [3] passes below zero, and then the row is reset.
 * hako_break_chk, on its own, starts a one-time opening animation for a qualifying enemy.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Call once per frame: every active row moves its countdown by one, so how far a pop-up has
    /// risen depends on the number of calls made.
    /// </summary>
    private void dam_draw(GameLib app)
    {
        int idx, k, kazu;

        int x_pos = 0;
        int y_pos = 0;

        int move_pos = 0;
        int move_pos_y = 0;

        int row;
        int mot_type;

        // Rise offsets for short numbers, indexed by 14 - [3] as [3] counts down from 14 to 0. The
        // pop-up climbs to 30 pixels and then settles back with two smaller bounces.
        int[] rad_up_pos_type4 = new int[] { 0, 10, 21, 26, 30, 24, 18, 9, 0, 5, 9, 4, 0, 2, 0 };
        // Offsets for the kinds 11/KEY_DIR_0/KEY_DIR_1/14, indexed by 10 - [3], so those rows need
        // [3] between 0 and 10. The first two values are negative, so the sprite dips before it
        // rises.
        int[] up_pos_table3 = new int[] { -2, -4, 1, 6, 13, 20, 28, 36, 48, 55, 62 };
        // Seven (x, y) pairs chosen by [5]; pair n sits at indices 2n and 2n+1.
        int[] adj_pos_table = new int[] { 0, 0, -40, 18, 48, -18, 48, 24, 32, -18, -18, -20, 40, 8 };

        // Becomes true if any row is still active this frame; the check after the loop relies on
        // it.
        app.draw_dam_num_chk = false;

        for (idx = 0; idx < app.dam_req_idx_max; idx++)
        {
            // [0] == -1 marks an empty row and [3] == -1 a finished one, so both must be set for
            // the row to be processed.
            if (app.req_dam_tbl[idx][0] != -1 && app.req_dam_tbl[idx][3] != -1)
            {
                app.draw_dam_num_chk = true;
                // Checks the live HP, not btl_chr_hp_write. Rows for a target with no HP are
                // cancelled in the else branch below.
                if (app.btl_chr_hp[(int)app.req_dam_tbl[idx][0]] > 0)
                {
                    // A nonzero [4] only counts down, and nothing is drawn until it reaches 0.
                    if (app.req_dam_tbl[idx][4] == 0)
                    {
                        // Kind 9 draws nothing: it sets a bit in other_flg and empties the row by
                        // setting [0] to -1, so the row is skipped from the next frame on.
                        if ((int)app.req_dam_tbl[idx][2] == 9)
                        {
                            app.other_flg |= SYS_KEY_BUTTON_OFF;
                            app.req_dam_tbl[idx][0] = -1;
                            app.req_dam_tbl_num[idx] = 0;
                            app.req_dam_tbl[idx][2] = 0;
                        }
                        else
                        {
                            // Screen x is the character's centre plus the battle scroll offset
                            // minus screen_ofx. y is raised by half of the character's scaled
                            // height.
                            x_pos = pos_x_get(app, (int)app.req_dam_tbl[idx][0], (int)app.btl_chr_cen_x[(int)app.req_dam_tbl[idx][0]]) + ((int)shared_data.btl_scr_ofs_x - screen_ofx);
                            y_pos = pos_y_get(app, (int)app.req_dam_tbl[idx][0], (int)app.btl_chr_down_y[(int)app.req_dam_tbl[idx][0]]) - (((int)(app.btl_chr_height[(int)app.req_dam_tbl[idx][0]] * app.btl_chr_scale[(int)app.req_dam_tbl[idx][0], 0])) >> 1);

                            // With bit 25 of btl_chr_flg2 set, y also adds btl_chr_move_y and uses
                            // half the unscaled height.
                            if ((app.btl_chr_flg2[(int)app.req_dam_tbl[idx][0]] & (1 << 25)) != 0)
                            {
                                y_pos = pos_y_get(app, (int)app.req_dam_tbl[idx][0], app.btl_chr_down_y[(int)app.req_dam_tbl[idx][0]] + app.btl_chr_move_y[(int)app.req_dam_tbl[idx][0]]) - (app.btl_chr_height[(int)app.req_dam_tbl[idx][0]] >> 1);
                            }

                            // kazu is the magnitude that is drawn and counted; the sign of
                            // req_dam_tbl_num decides which branch is taken.
                            kazu = app.req_dam_tbl_num[idx];

                            if (kazu < 0)
                                kazu *= -1;

                            if (app.req_dam_tbl_num[idx] < 0)
                            {
                                // Runs on every shown frame of the row, not only the first, so
                                // Update_Counter 1103 receives kazu once per frame.
                                if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_10 && app.req_dam_tbl[idx][0] >= app.btl_ply_max)
                                {
                                    app.dam_bar_write_flg[app.req_dam_tbl[idx][0] - app.btl_ply_max] = true;
                                    Update_Counter(app, 1103, kazu);
                                }

                                k = kazu_keta_get(app, kazu);
                                // x shift scales with the digit count. Example: [5]=1 selects -40
                                // and 18; a 3-digit number gives (-40/4)*3 = -30 on x and 18 on y.
                                move_pos = (adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 0] / 4) * k;
                                move_pos_y = adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 1];

                                // The row argument picks the digit image row: 0 for kind 1, 4 for
                                // kind 6, and 1 otherwise.
                                row = 1;

                                if ((int)app.req_dam_tbl[idx][2] == 1)
                                {
                                    row = 0;
                                }
                                else if ((int)app.req_dam_tbl[idx][2] == 6)
                                {
                                    row = 4;
                                }

                                if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_10)
                                {
                                    // Numbers under 4 digits, and any number while auto battle or
                                    // its change check is on, use the bouncing draw. Longer
                                    // numbers go to btl_kazu_ani_draw.
                                    if (k < 4 || app.btl_auto_flg || app.btl_auto_flg_chg_chk_flg)
                                    {
                                        // Clamping [3] to 14 keeps 14 - [3] inside the 15-entry
                                        // table. Example: [3]=10 gives index 4, so the number is
                                        // drawn 30 pixels higher.
                                        if (app.req_dam_tbl[idx][3] > 14)
                                        {
                                            app.req_dam_tbl[idx][3] = 14;
                                            app.req_dam_tbl[idx][6] = app.req_dam_tbl[idx][3];
                                        }

                                        draw_btl_kazu_img(app, kazu, 1, x_pos + move_pos, y_pos - KEY_DIR_18 - rad_up_pos_type4[14 - app.req_dam_tbl[idx][3]] + move_pos_y, row, 0, 0);
                                    }
                                    else
                                    {
                                        btl_kazu_ani_draw(app, idx, x_pos + move_pos, y_pos + 5 + move_pos_y, k, row, 0);
                                    }
                                }

                                // In auto battle, [3] is cut from 2 to 0, and the decrement below
                                // makes it -1, so the pop-up ends this frame.
                                if (app.btl_auto_flg && app.req_dam_tbl[idx][3] == 2)
                                {
                                    app.req_dam_tbl[idx][3] = 0;
                                }
                                // Effects happen once, on the first shown frame; the later frames
                                // only redraw.
                                if (app.req_dam_tbl[idx][7] == 0)
                                {
                                    if ((int)app.req_dam_tbl[idx][0] < app.btl_ply_max)
                                    {
                                        if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_10)
                                        {
                                            Update_Counter(app, 1011, kazu);
                                        }

                                        // Bit 0 of btl_chr_flg picks which amount constant goes to
                                        // bskill_gauge_add for this player.
                                        if ((app.btl_chr_flg[(int)app.req_dam_tbl[idx][0]] & (1 << 0)) == 0)
                                        {
                                            bskill_gauge_add(app, app.scr_hensu[269 + (int)app.req_dam_tbl[idx][0]], KEY_DIR_3);
                                        }
                                        else
                                        {
                                            bskill_gauge_add(app, app.scr_hensu[269 + (int)app.req_dam_tbl[idx][0]], KEY_DIR_ANA_ALL);
                                        }

                                    }

                                    // Kinds other than KEY_DIR_9, 8 and KEY_DIR_6 add one combo
                                    // hit, plus two more when ace_soubi_chk passes for [1], capped
                                    // at 999.
                                    if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_9 && (int)app.req_dam_tbl[idx][2] != 8 && (int)app.req_dam_tbl[idx][2] != KEY_DIR_6)
                                    {
                                        app.skl_combo_draw_num_sub += 1;

                                        if (ace_soubi_chk(app, (int)app.req_dam_tbl[idx][1], 344) != 0)
                                        {
                                            app.skl_combo_draw_num_sub += 2;
                                        }

                                        if (app.skl_combo_draw_num_sub > 999)
                                        {
                                            app.skl_combo_draw_num_sub = 999;
                                        }

                                        app.skl_combo_num_flg = true;
                                        app.dam_draw_num++;

                                        // The best combo is recorded only while the acting
                                        // character at the head of btl_act_que_tbl is a player.
                                        if (app.btl_act_que_tbl[0] < app.btl_ply_max && app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub)
                                        {
                                            app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
                                            Update_Counter(app, 1013, app.skl_combo_draw_num_max);
                                        }
                                    }

                                    // Kinds 1, KEY_DIR_6 and 10 leave HP alone. Targets already at
                                    // 0 displayed HP are not reduced again.
                                    if ((int)app.req_dam_tbl[idx][2] != 1 && (int)app.req_dam_tbl[idx][2] != KEY_DIR_6 && (int)app.req_dam_tbl[idx][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] > 0)
                                    {
                                        app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                                        if (app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] <= 0)
                                        {
                                            // Kind 8, or a nonzero non_death_chk, leaves 1 HP.
                                            // Otherwise, when the target is the current actor,
                                            // bcombo_num_idx is set to bcombo_num_max.
                                            if ((int)app.req_dam_tbl[idx][2] == 8 || non_death_chk(app, app.req_dam_tbl[idx][0]) != 0)
                                            {
                                                app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] = 1;
                                            }
                                            else if ((int)app.req_dam_tbl[idx][0] == app.btl_act_que_tbl[0])
                                            {
                                                app.bcombo_num_idx = app.bcombo_num_max;
                                            }
                                        }
                                        // When scr_hensu[317] is 192, damage to enemies adds to
                                        // btl_total_dam, and the enemy's displayed HP is refilled
                                        // below, so it never stays at 0.
                                        if (app.req_dam_tbl[idx][0] >= app.btl_ply_max && app.scr_hensu[317] == 192)
                                        {
                                            app.btl_total_dam += app.req_dam_tbl_num[idx] * -1;
                                            // A new best total is stored through slong_set at 1070
                                            // and sets scr_flg[194]. Once the total reaches
                                            // 100,000,000, scr_flg[193] is set as well.
                                            if (slong_get(app, app.scr_hensu, 1070) < app.btl_total_dam)
                                            {
                                                slong_set(app, app.scr_hensu, 1070, app.btl_total_dam);
                                                if (app.btl_total_dam >= (1000 * 1000 * 100))
                                                {
                                                    app.scr_flg[193] = 1;
                                                }
                                                app.scr_flg[194] = 1;
                                            }
                                            app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[idx][0]];
                                        }
                                    }
                                    else if ((int)app.req_dam_tbl[idx][2] == 1 || (int)app.req_dam_tbl[idx][2] == KEY_DIR_6)
                                    {
                                        // For these kinds the negative amount drains displayed SP,
                                        // floored at 0.
                                        app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                                        if (app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] < 0)
                                        {
                                            app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] = 0;
                                        }
                                    }
                                }
                            }
                            else if (app.req_dam_tbl_num[idx] > 0)
                            {
                                // Positive kinds 1 and 10 restore SP, capped at btl_chr_sp_max.
                                // Kind KEY_DIR_10 is not drawn.
                                if ((int)app.req_dam_tbl[idx][2] == 1 || (int)app.req_dam_tbl[idx][2] == 10)
                                {
                                    if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_10)
                                    {
                                        // The shift binds looser than the minus, so the offset is
                                        // (10 - [3]) << 1: 2 pixels per frame. Example: [3]=4
                                        // lifts the number by 12.
                                        draw_btl_kazu_img(app, kazu, 1, x_pos, y_pos - (10 - app.req_dam_tbl[idx][3] << 1), 3, 0, 0);
                                    }

                                    if (app.req_dam_tbl[idx][7] == 0)
                                    {
                                        app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                                        if (app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] > app.btl_chr_sp_max[(int)app.req_dam_tbl[idx][0]])
                                        {
                                            app.btl_chr_sp_write[(int)app.req_dam_tbl[idx][0]] = app.btl_chr_sp_max[(int)app.req_dam_tbl[idx][0]];
                                        }
                                    }
                                }
                                else
                                {
                                    if ((int)app.req_dam_tbl[idx][2] != KEY_DIR_10)
                                    {
                                        draw_btl_kazu_img(app, kazu, 1, x_pos, y_pos - (10 - app.req_dam_tbl[idx][3] << 1), 2, 0, 0);
                                    }

                                    // Marks the enemy's bar for redraw on every shown frame while
                                    // its displayed HP is above 0.
                                    if (app.req_dam_tbl[idx][0] >= app.btl_ply_max && app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] > 0)
                                    {
                                        app.dam_bar_write_flg[app.req_dam_tbl[idx][0] - app.btl_ply_max] = true;
                                    }
                                    // The positive amount is added once; any overshoot above
                                    // btl_chr_hp_max is clamped at the end of the row.
                                    if (app.req_dam_tbl[idx][7] == 0 && (int)app.req_dam_tbl[idx][2] != 1 && (int)app.req_dam_tbl[idx][2] != 10 && app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] > 0)
                                    {
                                        app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] += app.req_dam_tbl_num[idx];
                                    }
                                }
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == 3)
                            {
                                // A zero amount draws sprites instead of digits. The first
                                // matching kind wins, and kind 3 rises 4 pixels per frame, offset
                                // by the [5] pair.
                                draw_ptn_sub(app, 61, x_pos - 62 + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 0], y_pos + 8 - ((10 - app.req_dam_tbl[idx][3]) * 4) + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 1], 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == 11)
                            {
                                // Pattern 248 is drawn with a second pattern KEY_DIR_16 to its
                                // left; both follow up_pos_table3.
                                draw_ptn_sub(app, 248, x_pos, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                                draw_ptn_sub(app, 239, x_pos - KEY_DIR_16, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_0)
                            {
                                draw_ptn_sub(app, 248, x_pos, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                                draw_ptn_sub(app, 240, x_pos - KEY_DIR_16, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_1)
                            {
                                draw_ptn_sub(app, 248, x_pos, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                                draw_ptn_sub(app, 241, x_pos - KEY_DIR_16, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == 14)
                            {
                                draw_ptn_sub(app, 248, x_pos, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                                draw_ptn_sub(app, 242, x_pos - KEY_DIR_16, y_pos - up_pos_table3[10 - app.req_dam_tbl[idx][3]], 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_3)
                            {
                                // These four kinds draw pattern 247 plus a side pattern, moving 3
                                // pixels further down each frame from y - KEY_DIR_18.
                                draw_ptn_sub(app, 247, x_pos, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                                draw_ptn_sub(app, 239, x_pos - KEY_DIR_16, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_4)
                            {
                                draw_ptn_sub(app, 247, x_pos, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                                draw_ptn_sub(app, 240, x_pos - KEY_DIR_16, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_5)
                            {
                                draw_ptn_sub(app, 247, x_pos, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                                draw_ptn_sub(app, 241, x_pos - KEY_DIR_16, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_6)
                            {
                                draw_ptn_sub(app, 247, x_pos, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                                draw_ptn_sub(app, 242, x_pos - KEY_DIR_16, y_pos - KEY_DIR_18 + ((10 - app.req_dam_tbl[idx][3]) * 3), 100, 100, 0);
                            }
                            else if ((int)app.req_dam_tbl[idx][2] == KEY_DIR_7)
                            {
                                // x is clamped to between 0 and screen_width - 132 so the pattern
                                // 62 sprite stays on screen.
                                mot_type = x_pos - 65 + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 0];
                                if (mot_type > ((int)screen_width - 132))
                                {
                                    mot_type = (int)screen_width - 132;
                                }
                                else if (mot_type < 0)
                                {
                                    mot_type = 0;
                                }

                                draw_ptn_sub(app, 62, mot_type, y_pos + 8 - ((10 - app.req_dam_tbl[idx][3]) * 3) + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 1], 100, 100, 0);
                                // On the final frame ([3] == 0) this gives gauge and SP to the
                                // current actor from btl_act_que_tbl[0], not to the row's target.
                                // The SP gain is sp_max / KEY_DIR_8, capped at sp_max.
                                if (app.req_dam_tbl[idx][3] == 0 && app.btl_act_que_tbl[0] < app.btl_ply_max)
                                {
                                    tr_gauge_add(app, app.btl_act_que_tbl[0], 1);
                                    app.btl_chr_sp_write[app.btl_act_que_tbl[0]] += (int)(app.btl_chr_sp_max[app.btl_act_que_tbl[0]] / KEY_DIR_8);
                                    if (app.btl_chr_sp_write[app.btl_act_que_tbl[0]] > app.btl_chr_sp_max[app.btl_act_que_tbl[0]])
                                    {
                                        app.btl_chr_sp_write[app.btl_act_que_tbl[0]] = app.btl_chr_sp_max[app.btl_act_que_tbl[0]];
                                    }
                                    app.btl_chr_sp[app.btl_act_que_tbl[0]] = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
                                    // The new SP is copied into live btl_chr_sp and also into
                                    // scr_hensu at 426 plus the character's entry at 269 plus the
                                    // actor index.
                                    app.scr_hensu[426 + (int)app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]]] = (short)app.btl_chr_sp[app.btl_act_que_tbl[0]];
                                    bskill_gauge_add(app, app.scr_hensu[269 + (int)app.btl_act_que_tbl[0]], KEY_DIR_13);
                                }
                            }
                            else
                            {
                                // Any other zero-amount kind draws pattern 63, rising 2 pixels per
                                // frame.
                                draw_ptn_sub(app, 63, x_pos - KEY_DIR_23 + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 0], y_pos - ((10 - app.req_dam_tbl[idx][3]) * 2) + adj_pos_table[((int)app.req_dam_tbl[idx][5] * 2) + 1], 100, 100, 0);
                            }

                            // Displayed HP is floored at 0, or at 1 when non_death_chk is nonzero,
                            // and then capped at btl_chr_hp_max. This runs for every kind except
                            // 9.
                            if (app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] <= 0)
                            {
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] = 0;
                                if (non_death_chk(app, app.req_dam_tbl[idx][0]) != 0)
                                {
                                    app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] = 1;
                                }
                            }

                            if (app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] > app.btl_chr_hp_max[(int)app.req_dam_tbl[idx][0]])
                            {
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[idx][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[idx][0]];
                            }
                        }
                        // Each processed row, kind 9 included, counts [3] down and [7] up once per
                        // frame.
                        app.req_dam_tbl[idx][3] = (short)(app.req_dam_tbl[idx][3] - 1);
                        app.req_dam_tbl[idx][7]++;
                        // When the countdown passes zero, the row is marked finished and its six
                        // btl_dam_moji entries are cleared. [0] keeps its value, but [3] == -1
                        // keeps the row inactive.
                        if (app.req_dam_tbl[idx][3] < 0)
                        {
                            app.req_dam_tbl[idx][3] = -1;
                            app.req_dam_tbl[idx][7] = 0;
                            app.req_dam_tbl[idx][4] = 0;

                            for (k = 0; k < 6; k++)
                            {
                                app.btl_dam_moji[idx][k][0] = -1;
                                app.btl_dam_moji[idx][k][1] = -1;
                                app.btl_dam_moji[idx][k][2] = 0;
                            }
                        }
                    }
                    else
                    {
                        // Delay frames skip the drawing, the effects and the main countdown
                        // entirely.
                        app.req_dam_tbl[idx][4] = (short)(app.req_dam_tbl[idx][4] - 1);
                    }
                }
                else
                {
                    // The target's live HP is already 0, so the row ends without drawing or
                    // applying its amount.
                    app.req_dam_tbl[idx][3] = -1;
                    app.req_dam_tbl[idx][6] = -1;
                    app.req_dam_tbl[idx][4] = 0;
                }
            }
        }

        // Once no row is active, btl_chr_stat_chg_flg is cleared for every character whose
        // displayed HP is above 0.
        if (!app.draw_dam_num_chk)
        {
            for (k = 0; k < app.btl_chr_max; k++)
            {
                if (app.btl_chr_hp_write[k] > 0 && app.btl_chr_stat_chg_flg[k] != 0)
                {
                    app.btl_chr_stat_chg_flg[k] = 0;
                }
            }
        }

        return;
    }

    /// <summary>
    /// Acts only on an enemy index that has the SYS_KEY_BUTTON_ON bit in monster_dat_tbl entry
    /// KEY_DIR_9, btl_emy_no from 156 to 161, btl_chr_agl at 0, and kibako_open_chr_flg not yet
    /// set.
    /// </summary>
    private void hako_break_chk(GameLib app, int idx)
    {
        if (idx >= app.btl_ply_max && ((app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_9] & SYS_KEY_BUTTON_ON) != 0) && !app.kibako_open_chr_flg[idx - app.btl_ply_max] && app.btl_emy_no[idx - app.btl_ply_max] >= 156 && app.btl_emy_no[idx - app.btl_ply_max] < 162 && app.btl_chr_agl[idx] == 0)
        {
            // Object slots for enemies start at 8, so enemy n uses object 8 + n. The animation
            // from emy_anime_name_tbl[1] plays, and the one from entry 0 is set to follow when it
            // ends.
            btl_obj_animation_req(8 + (int)(idx - app.btl_ply_max), emy_anime_name_tbl[1], 0.0f, 0);
            obj_ani_end_set(app, 8 + (int)(idx - app.btl_ply_max), emy_anime_name_tbl[0]);
            // Setting btl_chr_agl to a nonzero takara_spd, together with kibako_open_chr_flg,
            // keeps this block from running again for the same enemy. takara_num is reduced by one
            // and takara_op_ani_wait is set to KEY_DIR_18.
            app.btl_chr_agl[idx] = app.takara_spd[idx - app.btl_ply_max];
            app.takara_num -= 1;
            app.takara_op_ani_wait = KEY_DIR_18;
            app.kibako_open_chr_flg[idx - app.btl_ply_max] = true;
        }
    }
}
