/*
 * Menu helpers for the game: a cursor routine that moves a selection and its scroll offset through
 * a paged grid, builders and searches for the quest list held in app.have_item_list, lookups into
 * map_item_max_tbl, a percentage-based party damage routine, and several gauge and party-status
 * drawing routines. Nearly all of them read and write state on the GameLib passed in, chiefly
 * scr_hensu and scr_flg, and party slots are read from scr_hensu starting at index 269.
 * set_quest_list has to fill have_item_list before get_quest_no_end_num searches it.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Moves a list cursor. csr[0] is the selected item index and csr[1] is the first index of the
    /// visible window; the window holds dsp_max rows of retu items each, and max is the item count.
    /// Bits 1 and 8 of joyCnt step a whole row (retu) back or forward. Bits 0x80 and 0x40 step one
    /// item, or a full page when retu is 1. item_csr_mode picks the wrap rule: 0 wraps through the
    /// whole list, 1 keeps the column or row, and 2 wraps inside the window or flips pages.
    /// </summary>
    private void item_csr_move_sub(gameSystem.GameLib app, int[] csr, int dsp_max, int max, int retu)
    {
        int dd;
        // Saved so the sound at the end only plays when the index really changed.
        int item_csr_now = csr[0];

        // An empty list leaves the cursor untouched and plays no sound.
        if (max <= 0) return;

        int cur_temp, key_flg;
        // With one column, 0x80/0x40 page the list, so they react to the trigger state rather than
        // the held state; this stops a page skip from repeating every frame.
        if (retu == 1) {
            cur_temp = max;
            key_flg = (int)app.joyTrg;
        } else {
            // cur_temp is max rounded up to a whole number of rows, e.g. max 10 and retu 3 gives
            // ((10+2)/3)*3 = 12.
            cur_temp = ((max + (retu - 1)) / retu) * retu;
            key_flg = (int)app.joyCnt;
        }

        if ((app.joyCnt & 1) != 0) {
            if (app.item_csr_mode == 2) {
                csr[0] -= retu;
                if (csr[0] < csr[1]) {
                    // Wraps down three rows and then steps back a row at a time until the index is
                    // below max, e.g. retu 4, max 10, index 1: 1-4 = -3, then -3+12 = 9.
                    csr[0] += retu * 3;
                    while (csr[0] >= max) {
                        csr[0] -= retu;
                    }
                }
            } else {
                if (((csr[0] -= retu) < csr[1])) {
                    // When the cursor moves above the window, the window scrolls up a row; if that
                    // scroll goes past the start, both values wrap to the last page.
                    if ((csr[1] -= retu) < 0) {
                        if (max <= dsp_max * retu) {
                            csr[1] = 0;
                        } else {
                            // Start of the last page, e.g. max 10, retu 3, dsp_max 2: 12-6 = 6.
                            csr[1] = cur_temp - (dsp_max * retu);
                        }
                        if (app.item_csr_mode == 0) {
                            csr[0] = max - 1;
                        } else {
                            // Keeps the column on the last row; with the numbers above, index -2
                            // becomes 10, which is not below max, so it drops back a row to 7.
                            csr[0] += cur_temp;
                            if (csr[0] >= max) csr[0] -= retu;
                        }
                    }
                }
            }
        } else if ((app.joyCnt & 8) != 0) {
            // The step down has left the visible window.
            if ((csr[0] += retu) >=  csr[1] + (dsp_max * retu)) {
                if (app.item_csr_mode == 2) {
                    // Mode 2 wraps to the window's top row in the same column.
                    csr[0] = csr[0] %  retu;
                    csr[0] += csr[1];
                } else if (max <= dsp_max * retu) {
                    if (csr[0] >= max) {
                        if (app.item_csr_mode == 0) {
                            csr[0] = 0;
                        } else {
                            csr[0] = csr[0] % retu;
                        }
                    } else {
                        csr[0] = csr[0] % max;
                    }
                } else if (((csr[1] += retu) > (cur_temp - (dsp_max * retu))) || (csr[0] >= max)) {
                    csr[1] = 0;
                    if (app.item_csr_mode == 0) {
                        csr[0] = 0;
                    } else {
                        csr[0] = csr[0] % retu;
                    }
                }
            } else if (app.item_csr_mode == 2) {
                if (csr[0] >= max) {
                    csr[0] = csr[0] % retu;
                    csr[0] += csr[1];
                }
            } else if (csr[0] >= max) {
                if (app.item_csr_mode == 0) {
                    csr[0] = 0;
                } else {
                    csr[0] = csr[0] % retu;
                }
                csr[1] = 0;
            } else {
                // Here csr[0] is already below max, so the modulo leaves it unchanged.
                csr[0] = csr[0] % max;
            }
        } else if ((key_flg & 0x80) != 0) {
            if (retu == 1) {
                if (max > dsp_max) {
                    // Pages back by dsp_max, clamped at 0; the cursor jumps to the new top only if
                    // the window actually moved.
                    dd = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0) csr[1] = 0;
                    if (dd != csr[1]) {
                        csr[0] = csr[1];
                    }
                }
            } else if (app.item_csr_mode == 0) {
                // Mode 0 treats the grid as one flat list: stepping back past the window scrolls a
                // row, and stepping back past index 0 wraps to the last item on the last page.
                if((--csr[0]) < csr[1]){
                    csr[1] -= retu;
                    if (csr[1] < 0) {
                        if (cur_temp <= dsp_max * retu) {
                            csr[1] = 0;
                        } else {
                            csr[1] = cur_temp - (dsp_max * retu);
                        }
                        csr[0] = max - 1;
                    }
                }
            } else if (app.item_csr_mode == 1) {
                dd = csr[0] / retu;
                // Leaving the row to the left, or falling below 0, wraps to the row's last
                // existing item, e.g. retu 4, max 10, index 8 goes to 7 (row 1), then to 11, then
                // down to 9.
                if (--csr[0] < 0 || (csr[0] / retu != dd)) {
                    csr[0] += retu;
                    while (csr[0] >= max) {
                        csr[0]--;
                    }
                }
            } else {
                dd = csr[0] / retu;
                if (--csr[0] < 0 || (csr[0] / retu != dd)) {
                    // Mode 2 undoes the step and instead moves to the last column of the same row
                    // on the previous page.
                    csr[0]++;
                    if (max <= dsp_max * retu) {
                        csr[0] += retu - 1;
                        if (csr[0] >= max) {
                            csr[0] = max - 1;
                        }
                    } else if (csr[1] - (dsp_max * retu) < 0) {
                        // On the first page, the previous page wraps to the last page, e.g. retu
                        // 3, dsp_max 2, max 14, index 0: csr[1] = 12, index 12+2 = 14, which is
                        // clamped to 13.
                        csr[1] = (max / (dsp_max * retu)) * (dsp_max * retu);
                        if (csr[1] == max) {
                            // When max is an exact multiple of the page size, (max/page)*page
                            // would equal max, an empty page, so the page before it is used.
                            csr[1] = max - (dsp_max * retu);
                            csr[0] += ((max - (dsp_max * retu)) / (dsp_max * retu)) * (dsp_max * retu);
                        } else {
                            csr[0] += (max / (dsp_max * retu)) * (dsp_max * retu);
                        }
                        csr[0] += retu - 1;
                        if (csr[0] >= max) {
                            csr[0] = max - 1;
                        }
                    } else {
                        csr[1] -= dsp_max * retu;
                        csr[0] -= dsp_max * retu;
                        csr[0] += retu - 1;
                    }
                }
            }
        } else if ((key_flg & 0x40) != 0) {
            if (retu == 1) {
                if (max > dsp_max) {
                    dd = csr[1];
                    // Pages forward and clamps so the window still ends at max, e.g. max 10,
                    // dsp_max 4, top 4: 8, then 8-2 = 6.
                    csr[1] += dsp_max;
                    if (csr[1] + dsp_max > max) {
                        csr[1] -= (csr[1] + dsp_max) - max;
                    }
                    if (dd != csr[1]) {
                        csr[0] = csr[1];
                    }
                }
            } else if (app.item_csr_mode == 0) {
                if (++csr[0] >= csr[1] + (dsp_max * retu)) {
                    // Mode 0 flat-list step forward: past the window it scrolls a row, and past
                    // the last page start it resets to the top.
                    if (max < dsp_max * retu) {
                        csr[0] = csr[0] % max;
                    } else {
                        csr[1] += retu;
                        if (csr[1] > cur_temp - (dsp_max * retu)) {
                            csr[1] = 0;
                            csr[0] = 0;
                        }
                    }
                } else if (csr[0] == max) {
                    csr[0] = 0;
                    csr[1] = 0;
                } else {
                    csr[0] = csr[0] % max;
                }
            } else if (app.item_csr_mode == 1) {
                dd = csr[0] / retu;
                // Leaving the row to the right wraps to the start of the same row; running past
                // max in a short last row also goes to that row's start.
                if (++csr[0] / retu != dd) {
                    csr[0] -= retu;
                } else if (csr[0] >= max) {
                    csr[0] = dd * retu;
                }
            } else {
                dd = csr[0] / retu;
                if (++csr[0] / retu != dd) {
                    // Mode 2 undoes the step and moves to the first column of the same row on the
                    // next page, wrapping from the last page to the first.
                    csr[0]--;
                    if (max <= dsp_max * retu) {
                        csr[0] -= (retu - 1);
                        if (csr[0] >= max) {
                            csr[0] = max - 1;
                        }
                    } else if (csr[1] + (dsp_max * retu) >= max) {
                        csr[1] = 0;
                        csr[0] %= dsp_max * retu;
                        csr[0] -= (retu - 1);
                    } else {
                        csr[1] += dsp_max * retu;
                        csr[0] += dsp_max * retu;
                        csr[0] -= retu - 1;
                        if (csr[0] >= max) {
                            csr[0] = max - 1;
                        }
                    }
                } else if (csr[0] >= max) {
                    csr[0] = dd * retu;
                }
            }
        }

        if (item_csr_now != csr[0]) {
            // KEY_DIR_9 is passed as the sound number here.
            snd_req_sub(app, KEY_DIR_9, 1);
        }
    }

    /// <summary>
    /// Fills have_item_list with a slice of quest_narabi_tbl: mode 0 takes 0..58 or 58..103, and
    /// mode 1 takes 103..115 or 115 to the end, depending on mode2.
    /// </summary>
    private void set_quest_list(gameSystem.GameLib app, int mode, int mode2)
    {
        int strt;
        int endc;

        if (mode == 0) {
            strt = 0;
            endc = 58;
            if (mode2 != 0) {
                strt = 58;
                endc = 103;
            }
        } else {
            strt = 103;
            endc = strt + 12;
            if (mode2 != 0) {
                strt = 115;
                endc = quest_narabi_tbl.Length;
            }
        }

        int i, e_num = 0;
        for (i = strt; i < endc; i++) {
            // Finds the last index in the slice whose quest flag, scr_flg at 400 plus the quest
            // id, is nonzero.
            if (app.scr_flg[400 + quest_narabi_tbl[i]] != 0) e_num = i;
        }
        app.have_item_list_max = 0;
        // Copies from the slice start through that last flagged entry, so unflagged entries before
        // it stay in the list; in slices that do not start at 0 and have no flagged entry, the
        // list ends up empty.
        for (i = strt; i < e_num + 1; i++) {
            app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[i];
        }
    }

    /// <summary>
    /// Returns the list index of the nearest quest whose flag equals 1, searching backward when vec
    /// is 0 and forward otherwise, and wrapping around the list; it returns -1 when no entry
    /// matches.
    /// </summary>
    private short get_quest_no_end_num(gameSystem.GameLib app, int flg, int now_csr, int vec)
    {
        short ret = -1;
        int i;

        if (vec == 0) {
            for (i = now_csr - 1; i >= 0; i--) {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
                    ret = (short)i;
                    break;
                }
            }
            // The first loop found nothing; the wrap-around pass scans the whole list, including
            // now_csr itself.
            if (i < 0) {
                for (i = app.have_item_list_max - 1; i >= 0; i--) {
                    if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
                        ret = (short)i;
                        break;
                    }
                }
            }
        } else {
            for (i = now_csr + 1; i < app.have_item_list_max; i++) {
                if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
                    ret = (short)i;
                    break;
                }
            }
            if (i >= app.have_item_list_max) {
                for (i = 0; i < app.have_item_list_max; i++) {
                    if (app.scr_flg[400 + app.have_item_list[i]] == 1) {
                        ret = (short)i;
                        break;
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Sums the per-pla counts before pla, which gives the first item index of pla on that map,
    /// e.g. counts {3,5,2} and pla 2 give 8.
    /// </summary>
    private int get_map_item_num(gameSystem.GameLib app, int map, int pla)
    {
        int i, ret = 0;
        for (i = 0; i < pla; i++) {
            ret += map_item_max_tbl[map][i];
        }
        return ret;
    }

    private int get_map_item_cnt(gameSystem.GameLib app, int map, int pla)
    {
        int ret = map_item_max_tbl[map][pla];
        return ret;
    }

    /// <summary>
    /// Deals percentage damage to party members. idx below 0 hits every member; otherwise only the
    /// member whose id (not slot) equals idx. The count of members hit is returned.
    /// </summary>
    private int party_dmg(gameSystem.GameLib app, int idx, int dmg, int snd_no)
    {
        int i, p, c = 0, hp;
        for (i = 0; i < 6; i++) {
            p = app.scr_hensu[269 + i];
            if (p < 0) continue;
            if (idx != p && idx >= 0) continue;
            // Members with bit 0x4000 set in scr_hensu at 856 plus their id are skipped.
            if ((app.scr_hensu[856 + p] & 0x4000) != 0) continue;
            hp = chr_para_get(app, p, 8);
            // dmg is a percent of parameter 8, rounded down but at least 1, e.g. 250 at 10 gives
            // 25, and 5 at 10 gives 1.
            hp = hp * dmg / 100;
            if (hp == 0) hp = 1;
            sint_add(app, app.scr_hensu, 394 + p * 2, hp * -1);
            // The stored value at 394+p*2 is clamped to 1, so this damage never brings it to 0 or
            // below.
            if (sint_get(app, app.scr_hensu, 394 + p * 2) <= 0) {
                sint_set(app, app.scr_hensu, 394 + p * 2, 1);
            }
            c++;
        }
        // The sound plays once, and only if someone was hit and snd_no is not negative.
        if (snd_no >= 0 && c > 0) {
            snd_req_sub(app, snd_no, 1);
        }
        return c;
    }

    private void stat_gage_draw2(gameSystem.GameLib app, int num, int num_max, int x, int y, int col)
    {
        int[] st = new int[2];
        int[,] ptn = {{409, 410}, {409, 411}};

        draw_ptn_sub(app, ptn[col,0], x, y, 100, 100, 0);
        if (num_max > 0) {
            float num2 = (float)num / num_max;
            // The 0.009 bias lets tiny nonzero values still show, e.g. 1 of 200: (0.005+0.009)*100
            // = 1.4, so 1.
            st[0] = (int)((num2 + 0.009) * 100);
            if (st[0] > 0) {
                // The percent goes into the argument that otherwise holds 100; a value of 0 draws
                // only the frame.
                draw_ptn_sub(app, ptn[col,1], x + 2, y + 2, st[0], 100, 0);
            }
        }
    }

    private void stat_gage_draw(gameSystem.GameLib app, int num, int num_max, int col, int x, int y, int wid, int hgt)
    {
        int z, j;
        int[] st = new int[1];
        int[,] ptn = {{250, 251}, {250, 252}, {387, 386}, {385, 384}, {250, 250}, {250, 250}, {250, 250}};

        draw_ptn(app, ptn[col,0], x, y);
        if (num_max > 0) {
            if (col != 3) {
                float num2 = (float)num / num_max;
                st[0] = (int)((num2 + 0.009) * 100);
                if (st[0] > 0) {
                    draw_ptn_sub(app, ptn[col,1], x + 2, y + 2, st[0], 100, 0);
                }
            } else {
                // all_ptn holds four ints per pattern; the third, passed to SprReq in the width
                // slot, is scaled here with 16.16 fixed point.
                j = ptn[col,1] * 4;
                z = (app.all_ptn[j + 2] * 65536) / num_max;
                z = z * num / 65536;
                // A nonzero value always shows at least 2, and a full value uses the exact width,
                // so rounding never leaves a gap.
                if (num > 0 && z == 0) {
                    z = 2;
                } else if (num_max == num) {
                    z = app.all_ptn[j + 2];
                }
                if (num != 0) {
                    SprReq(shared_data.all_img[app.all_idx[ptn[col,1]]],
                               x + 2, y + 4, 
                               app.all_ptn[j], app.all_ptn[j + 1],
                               z, app.all_ptn[j + 3],
                               0, 0, 100, 100, 0, -1, 0);
                }
            }
        }
    }

    private void vol_gage_draw(gameSystem.GameLib app, int num, int num_max, int x, int y, int wid) 
    {
        int at;

        __setColor(app, 0xffffff);
        _fillRect(x, y, wid, KEY_DIR_14);

        __setColor(app, 0);
        _fillRect(x + 2, y + 2, wid - 4, 2);
        _fillRect(x, y + KEY_DIR_14, wid, 2);

        fillRectGradationRGB(x + 2, y + 4, wid - 4, KEY_DIR_8, 0xa931d6, 0xfea1e7, 100, 100, 1);

        wid -= 4;
        x += 2; y += 4;
        if (num_max > 0) {
            // Fill width in 16.16 fixed point, e.g. inner width 100, max 10, value 3:
            // 655360*3/65536 = 30.
            at = ((wid * 0x10000) / num_max);
            at = at * num / 0x10000;
            if (num > 0 && at == 0) {
                at = 2;
            } else if (num_max == num) {
                at = wid;
            }

            // Black covers the unfilled right part of the gradient.
            if (num != num_max) {
                __setColor(app, 0);
                _fillRect(x + at, y, wid - at, KEY_DIR_8);
            }

            // Pattern 376 is drawn as a marker at the fill's end.
            draw_ptn(app, 376, x + at - KEY_DIR_18, y - 4 - KEY_DIR_5);
        }
    }

    private void party_stat_draw(gameSystem.GameLib app, int cur, int _lock, int mode, int mnu_sel, int ofs_y)
    {
        // With the character picker hidden, the panel is skipped while any of the mnuFlg bits
        // 0x82010 are set and selMnu is 5 or 6.
        if (app.show_chr_sel == 0) {
            if ((app.mnuFlg & 0x82010) != 0) {
                if (app.selMnu == 5 || app.selMnu == 6) return;
            }
        }

        int i, flg, p, x, y, cur_flg;
        int loop_cnt = 5;
        if (app.battle_flg) loop_cnt = 5;

        for (i = 0; i < loop_cnt; i++) {
            p = app.scr_hensu[269 + i];
            x = -screen_ofx + scr_size_win_ofs_tbl[screen_type, 0] + (i *  scr_size_win_ofs_tbl[screen_type, 1]);
            y = 456 + ofs_y;
            if (mode == 0 || mode == 1) {
                int wt = 184;
                int rank = 5;
                if (mode == 1) {
                    wt = 143;
                    y += KEY_DIR_29;
                    rank = KEY_DIR_1;
                }
                if (p >= 0) {
                    cur_flg = 0;
                    flg = SYS_KEY_BUTTON_MOVE_END;
                    // A slot is highlighted (0x8000) if it is the locked slot, or if it is the
                    // cursor slot or cur is 99, which highlights all.
                    if (i == _lock) {
                        cur_flg = 1; 
                        flg |= 0x8000;
                    } else if (cur >= 0) {
                        if (i == cur || cur == 99) {
                            cur_flg = 1; 
                            flg |= 0x8000;
                        }
                    }
                    window_draw(app, x, y, scr_size_win_ofs_tbl[screen_type, 2], wt, flg);
                    ply_stat_one_draw(app, x, y, i, rank, cur_flg);
                } else {
                    window_draw(app, x, y, scr_size_win_ofs_tbl[screen_type, 2], wt, SYS_KEY_BUTTON_OFF);
                }
            } else {
                cur_flg = 0;
                fillRectGradationRGB(x, y, 150, 136, 
                                     0x3f00de, 0x000000, 
                                     100, 100, 0);
                ply_stat_one_draw(app, x, y, i, 5, cur_flg);
            }
        }
    }

    private void ply_stat_one_draw_sub(gameSystem.GameLib app, int xx, int yy, int mode)
    {
        int i, act_flg, flg, p, x, y;
        int[] num = new int[3];

        // In battle mode the highlighted slot is the head of the action queue, with none while
        // btl_scr_ofs_x and its sub copy differ.
        if (mode == 1) {
            num[0] = app.btl_act_que_tbl[0];
            if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub) {
                num[0] = -1;
            }
            num[2] = 5;
        } else {
            num[0] = app.selCurPos;
            num[2] = 5;
        }

        if (mode != 1) {
            for (i = 0; i < num[2]; i++) {
                act_flg = 0;
                p = app.scr_hensu[269 + i];
                if (mode == 7) {
                    x = xx + (i * scr_size_win_ofs_tbl[screen_type, 1]);
                    y = yy;
                    window_draw(app, x, y, scr_size_win_ofs_tbl[screen_type, 2], 184, SYS_KEY_BUTTON_OFF);
                } else if (mode == 2) {
                    x = y = 0;
                } else {
                    x = xx;
                    y = yy + (i * 144);
                    if (p >= 0) {
                        flg = 0;
                        if (i == num[0] && mode != 7 && mode != 8) {
                            act_flg = 1;
                        }
                    }
                }
                if (p >= 0) {
                    ply_stat_one_draw(app, x, y, i, mode, act_flg);
                }
            }
        } else {
            // Centers the row by half a column per missing member, e.g. 3 members shift it by one
            // full column.
            xx += scr_size_win_ofs_tbl[screen_type, 1] / 2 * (5 - player_num_get(app));
            for (i = 0; i < num[2]; i++) {
                p = app.scr_hensu[269 + i];
                x = xx + (i * scr_size_win_ofs_tbl[screen_type, 1]);
                y = yy;
                if (p >= 0) {
                    act_flg = 0;
                    flg = 0x4000;
                    if (i == num[0]) {
                        act_flg = 1;
                        flg |= 0x8000;
                    }
                    // During combo play in phase 9 the windows move to y 556 and are drawn
                    // shorter.
                    if (!app.bcombo_ply_flg || app.btl_pha != 9) {
                        window_draw(app, x, y, scr_size_win_ofs_tbl[screen_type, 2], 93, flg);
                        ply_stat_one_draw(app, x, y, i, 1, act_flg);
                    } else {
                        window_draw(app, x, 556, scr_size_win_ofs_tbl[screen_type, 2], 84, flg);
                        ply_stat_one_draw(app, x, 556, i, 1, act_flg);
                    }
                }
            }
        }

        // ply_stat_draw_flg counts down only on frames where not_flip_cnt is 0.
        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0) {
            app.ply_stat_draw_flg--;
        }
    }
}
