/*
 * Adds battle drawing and rule helpers and field moving-floor handling to the partial gameSystem
 * class. On the field, a two-slot table (mov_yuka_chk_chr with per-slot steps mov_yuka_x/y)
 * records which characters ride special floor tiles; a slot holding 200 is free. mov_yuka_chk_init
 * must run first and puts plyIdx in slot 0, and mov_yuka_ctrl_chr_set and ReleaseMoveFloorSlot
 * claim and free the other slot. jidou_yuka_mov_chk and UpdateIceFloors visit the slots, and for
 * each character that has reached its gchr_object target they read the tile underneath and push
 * that target one step further. The battle helpers draw target cursors, enemy HP gauges and names,
 * and compute SP cost and whether an attack can reach its target.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Draws the target cursor and applies a colour to character idx only in three cases: battle
    /// phase 7; phase 6 with a skill whose table columns 11 and 3 are not -2 and 2; or phase 4 with
    /// btl_moji_flg bit 2048 set. In those cases it also writes selUse and Attack_Target. In every
    /// other case it only resets the draw offset.
    /// </summary>
    void tag_area_draw(GameLib app, int idx)
    {
        int  x, y;

        set_draw_ofs(0, 0);

        if (   app.btl_pha == 7
               || (app.btl_pha == 6
               && skill_data_tbl[app.skillIdxSta][11] != -2
               && skill_data_tbl[app.skillIdxSta][3] != 2)
               || (app.btl_pha == 4 && (app.btl_moji_flg & 2048 ) != 0 ) )
        {
            if (idx < app.btl_ply_max)
            {
                // Centres x on a party member by removing half its width scaled by the percentage
                // rate. For example, width 120 at rate 100 gives pos_x - 60. The height here is
                // not scaled.
                x = this.pos_x_get(app, idx, app.btl_chr_down_x[idx]) - ((app.btl_chr_width[idx] >> 1) * chr_draw_rate_get(app, idx)) / 100;
                y = this.pos_y_get(app, idx, app.btl_chr_down_y[idx]) - (app.btl_chr_height[idx]);
            }
            else
            {
                // Enemies use their raw down position, and both width and height are scaled by the
                // rate. For example, height 200 at rate 50 gives y = down_y - 100.
                x = (int)app.btl_chr_down_x[idx] - ((app.btl_chr_width[idx] >> 1) * chr_draw_rate_get(app, idx) / 100);
                y = (int)app.btl_chr_down_y[idx] - ((app.btl_chr_height[idx] * chr_draw_rate_get(app, idx) / 100));

                // Enemy numbers 3 and 4 are shifted 80 to the right, the same shift
                // emy_hp_bar_draw applies to their gauge.
                if (app.btl_emy_no[idx - app.btl_ply_max] == 3 || app.btl_emy_no[idx - app.btl_ply_max] == 4)
                    x += 80;
            }

			sbyte t;

			t               = (sbyte)idx;
            // Attack_Target keeps the combined index, and selUse becomes enemy-relative for
            // enemies. With btl_ply_max 4 and idx 6, Attack_Target is 6 and selUse is 2. The sbyte
            // cast wraps any idx above 127.
            app.selUse = app.Attack_Target = t;

            if (idx >= app.btl_ply_max)
                app.selUse -= (short)app.btl_ply_max;

            if (app.btl_pha == 7 || app.btl_pha == 6)
            {
                // Unless btl_moji_flg bit 8192 is already set, sets bit 512 and restarts moji_time
                // at 1 on every call made in phases 6 and 7.
                if ((app.btl_moji_flg & 8192) == 0)
                {
                    app.btl_moji_flg |= 512;
                    app.moji_time = 1;
                }

                // Lifts the cursor 55 above the character and clamps it at 40. The clamp runs
                // before the curTim2 bob is added, so the bob still moves the cursor at the top
                // edge.
                y -= 55;
                if (y < 40)
                    y = 40;

                y += app.curTim2 * 2;

                // Pattern 43 is centred at x plus half the scaled width, minus 10. For party
                // members it is drawn 30 lower than for enemies.
                if (!app.bcombo_ply_flg)
                {
                    if (idx < app.btl_ply_max)
                        draw_ptn_sub(app, 43, x + (((app.btl_chr_width[idx] * chr_draw_rate_get(app, idx) / 100) ) >> 1) - 10, y + 30, 80, 80, 0);
                    else
                        draw_ptn_sub(app, 43, x + (((app.btl_chr_width[idx] * chr_draw_rate_get(app, idx) / 100) ) >> 1) - 10, y, 80, 80, 0);
                }
            }

            float fRGB = 1.0f;

            // The 1.0 start value is always replaced. The percentage from icade_col_par_get scales
            // every colour channel; 80 gives 0.8.
            fRGB = icade_col_par_get() / 100.0f;

            if (!app.bcombo_ply_flg)
                g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0] * fRGB, app.btl_chr_col[idx, 1] * fRGB, app.btl_chr_col[idx, 2] * fRGB, app.btl_chr_alpha_now[idx], 0);
        }

        set_draw_ofs(screen_ofx, 0);
    }

    /// <summary>
    /// Picks the badge pattern from zoku: zoku 1 gives 44 and zoku 2 gives 45, while zoku 0 gives
    /// 46. The gauge is drawn 18 to the right of the badge. Pattern 49 blinks while flag2 bit
    /// 536870912 is set: it shows for 8 ticks and hides for 8, following sysTim bit 8. emy_name_get
    /// tests the same bit.
    /// </summary>
    void stat_emy_hp_draw(GameLib app, int num, int num_max, int zoku, int x, int y, int idx )
    {
        int ofs;

        ofs = 18;

        if ( zoku != 0)
        {
            draw_ptn_sub(app, 44 + (zoku - 1), x, y - 4, 50, 50, 0);
            stat_gage_draw2(app, num, num_max, x + ofs, y, 0);
        }
        else {
            draw_ptn_sub(app, 46, x, y - 4, 50, 50, 0);
            stat_gage_draw2(app, num, num_max, x + ofs, y, 0);
        }

        if ((app.btl_chr_flg2[idx] & 536870912) != 0 && (app.sysTim & 8) == 0)
        {
            draw_ptn_sub(app, 49, x, (y - 4) - 12, 50, 75, 0);
        }
    }

    /// <summary>
    /// idx must be an enemy index (idx &gt;= btl_ply_max) because btl_emy_no and btl_mst_zoku are
    /// read at idx - btl_ply_max. The gauge is shifted 48 left and placed 20 above the scaled
    /// height, with y clamped to at least 80.
    /// </summary>
    void emy_hp_bar_draw(GameLib app, int idx, int x, int y) 
    {
        int ofs = 0;

        x -= 48;

        if (app.btl_emy_no[idx - app.btl_ply_max] == 3 || app.btl_emy_no[idx - app.btl_ply_max] == 4)
            x += 80;

        y -= app.btl_chr_height[idx] * chr_draw_rate_get(app, idx) / 100 + 20;
        y -= ofs;

        if (y < 80)
            y = 80;

        // While flag2 bit 2097152 or flag bit 131072 is set outside combo play, the gauge is drawn
        // with 0 in place of btl_chr_hp_write. The maximum is still btl_chr_hp_max.
        if( (  (app.btl_chr_flg2[idx] & 2097152) != 0 || ((app.btl_chr_flg[idx] & 131072) != 0) ) &&  (!app.bcombo_ply_flg)  )
            stat_emy_hp_draw(app, 0, app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);
        else
            stat_emy_hp_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], app.btl_mst_zoku[idx - app.btl_ply_max], x, y, idx);

        // The status pattern is drawn only while the enemy's HP is above zero.
        if (app.btl_chr_hp[idx] > 0)
        {
            btl_stat_ptn_draw(app, 0);
        }
    }

    void gb_3d_light(GameLib app, int intensity)
    {
    }

    void gb_3d_init(GameLib app, int mode)
    {
        gb_3d_light(app, 4096);
    }

    /// <summary>
    /// d = sysTim % 7 folds into the sequence 0,1,2,3,2,1,0. This gives intensities 4096, 3696,
    /// 3296, 2896, 3296, 3696 and back to 4096 over a 7-tick cycle. i3d_flush runs before the light
    /// is set.
    /// </summary>
    void act_cha_light(GameLib app)
    {
        int d = app.sysTim % 7;

        if (d > 3)
            d = 6 - d;

        i3d_flush(app);
        gb_3d_light(app, 4096 - d * 400);
    }

    /// <summary>
    /// Returns 0 at once when btl_com_dat is 2 and the skill's column 8 is 43 or 135. Otherwise it
    /// returns 1 only when flag bit 8192 is set and btl_com_dat is 2. With mode 1 it also sets
    /// btl_chr_flg3 bit 131072 on idx; any other mode only reports.
    /// </summary>
    int reflect_chk(GameLib app, int idx, int mode)
    {
        int rtn = 0;

        if (app.btl_com_dat == 2)
        {
            if (skill_data_tbl[app.skillIdxSta][8] == 43 || skill_data_tbl[app.skillIdxSta][8] == 135)
                return rtn;
        }

        if ((app.btl_chr_flg[idx] & 8192) != 0)
        {
            rtn = 1;

            if (app.btl_com_dat != 2)
                rtn = 0;
            else if (mode == 1)
            {
                app.btl_chr_flg3[idx] |= 131072;
            }
        }
        return rtn;
    }

    /// <summary>
    /// The loop frees both slots (200) and zeroes their steps before slot 0 is given to plyIdx.
    /// CheckMoveFloor relies on this, because it uses slot 0 for the player without looking it up.
    /// </summary>
    void mov_yuka_chk_init(GameLib app)
    {
        for (int i = 0; i < 2; i++)
        {
            app.mov_yuka_x[i] = 0;
            app.mov_yuka_y[i] = 0;
            app.mov_yuka_chk_chr[i] = 200;
        }
        app.mov_yuka_chk_chr[0] = (short)app.plyIdx;
    }

    /// <summary>
    /// Returns the first slot holding cidx, or -1 if neither slot does.
    /// </summary>
    int mov_yuka_ctrl_idx_get(GameLib app, int cidx)
    {
        int i;

        for (i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == cidx)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Remembers the first free slot, but a slot already holding cidx wins and ends the scan, so
    /// repeated calls return the same slot. With slot 0 = player and slot 1 free, cidx 5 gets slot
    /// 1 on every call. When both slots hold other characters, it returns -1 and writes nothing.
    /// </summary>
    int mov_yuka_ctrl_chr_set(GameLib app, int cidx)
    {
        int i, rtn = -1;

        for (i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == 200)
            {
                if (rtn == -1)
                    rtn = i;
            }
            else
            {
                if (app.mov_yuka_chk_chr[i] == cidx)
                {
                    rtn = i;
                    break;
                }
            }
        }
        if (rtn != -1)
            app.mov_yuka_chk_chr[rtn] = (short)cidx;

        return rtn;
    }

    /// <summary>
    /// Frees the first slot holding cidx and zeroes its step so that slot stops pushing anyone.
    /// Returns the slot number, or -1 if cidx had none.
    /// </summary>
    int ReleaseMoveFloorSlot(GameLib app, int cidx)
    {
        for (int i = 0; i < 2; i++)
        {
            if (app.mov_yuka_chk_chr[i] == cidx)
            {
                app.mov_yuka_chk_chr[i] = 200;
                app.mov_yuka_x[i] = 0;
                app.mov_yuka_y[i] = 0;

                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns 1 when cidx stands tile-aligned on one of the first four walkFloorTable codes or on
    /// the stopFloorTable code, or when its slot still has a step or its target differs from its
    /// position. The player skips the slot lookup and uses slot 0. Other characters without a slot
    /// return 0. Nothing is checked unless world_map_chk passes, and for the player scr_hensu 304
    /// and 1109 must also be 0.
    /// </summary>
    int CheckMoveFloor(GameLib app, int cidx)
    {
        int x, map_kind, tmp;
        int mov_idx = 0, rtn;

        if (cidx != app.plyIdx)
        {
            mov_idx = mov_yuka_ctrl_idx_get(app, cidx);
            if (mov_idx == -1)
                return 0;
        }

        rtn = 0;

        if (world_map_chk(app.scr_hensu[299]) != 0)
        {
            if (cidx != app.plyIdx || (app.scr_hensu[304] == 0 && app.scr_hensu[1109] == 0))
            {
                map_kind = gctrl_map_png_idx_get(app);

                // Uses truncating division by 60, unlike the sub-methods, which add 30 first. At x
                // 119 this reads column 1, where they read column 2. Only the low byte of the map
                // cell is compared.
                tmp = app.map_data_put[app.gchr_x[cidx] / 60][app.gchr_y[cidx] / 60] & 0xff;

                /// 自動床判定
                if (walkFloorTable[map_kind][0] != -1 && tmp >= walkFloorTable[map_kind][0] && tmp <= walkFloorTable[map_kind][1] || ( app.mov_yuka_x[mov_idx] != 0 || app.mov_yuka_y[mov_idx] != 0 ) )
                {
                    // Because && binds tighter than ||, the test above is (code within the table
                    // range) or (slot already moving). Only exact tile alignment can report a
                    // match here, and the loop accepts codes [0] to [0]+3 whatever [1] holds.
                    if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0)
                    {
                        for (x = 0; x < 4; x++)
                        {
                            if (tmp == walkFloorTable[map_kind][0] + x)
                            {
                                rtn = 1;
                                break;
                            }
                        }
                        if (rtn != 0)
                            return rtn;
                    }
                }

                if (stopFloorTable[map_kind] != -1 || app.mov_yuka_x[mov_idx] != 0 || app.mov_yuka_y[mov_idx] != 0)
                {
                    if (app.gchr_x[cidx] % 60 == 0 && app.gchr_y[cidx] % 60 == 0)
                    {
                        if (tmp == stopFloorTable[map_kind])
                            rtn = 1;
                    }
                }

                if (rtn == 0)
                {
                    // Fallback: a character still carried by a step, or not yet at its gchr_object
                    // target, counts as on a moving floor even on an ordinary tile.
                    if (app.mov_yuka_x[mov_idx] != 0 || app.mov_yuka_y[mov_idx] != 0 || app.gchr_object_x[cidx] != app.gchr_x[cidx] || app.gchr_object_y[cidx] != app.gchr_y[cidx])
                        rtn = 1;
                }

            }
        }
        return rtn;
    }

    /// <summary>
    /// Does nothing off the world map. The chk_jewel_all(app, 329) test applies only when the slot
    /// number i equals plyIdx; other occupied slots go straight to the arrival check. A character
    /// is processed only once its position equals its gchr_object target.
    /// </summary>
    void jidou_yuka_mov_chk(GameLib app)
    {
        if (world_map_chk(app.scr_hensu[299]) == 0)
        {
            return;
        }

        for (int i = 0; i < 2; i++)
        {
            int idx = app.mov_yuka_chk_chr[i];

            if (idx != 200)
            {
                if ( i != app.plyIdx || chk_jewel_all(app, 329) == 0 )
                {
                    if (app.gchr_object_x[idx] == app.gchr_x[idx] && app.gchr_object_y[idx] == app.gchr_y[idx])
                    {
                        jidou_yuka_mov_chk_sub(app, idx, i);
                    }
                }
            }
        }
    }

    void jidou_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
    {
        int map_kind, tmp, chk, n;
        sbyte old_muki = 0;

        n = 60;
        map_kind = gctrl_map_png_idx_get(app);
        // Rounds the position to the nearest tile by adding half a tile (30) before dividing. At x
        // 119 this reads column 2.
        tmp = app.map_data_put[(app.gchr_x[cidx] + n / 2) / n][(app.gchr_y[cidx] + n / 2) / n] & 0xff;

        if ( ( walkFloorTable[map_kind][0] != -1 && tmp >= walkFloorTable[map_kind][0] && tmp <= walkFloorTable[map_kind][1] ) || ( app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0 ) )
        {
            // ply_next_pos_init runs whenever the character is on a code in the walk range or its
            // slot is already moving, before any step is chosen.
            ply_next_pos_init(app);

            chk = 0;
            // Starting from rest, it snaps the axis across the belt: codes [0]+0 and +2 snap
            // object_y to the row, and codes +1 and +3 snap object_x to the column. A new
            // direction is taken only when the actual position is already aligned on that axis. A
            // slot that is already moving always takes the tile's direction.
            if (app.mov_yuka_x[midx] == 0 && app.mov_yuka_y[midx] == 0)
            {
                if (tmp == walkFloorTable[map_kind][0] || tmp == walkFloorTable[map_kind][0] + 2)
                    app.gchr_object_y[cidx] = (short)(((app.gchr_y[cidx] + n / 2) / n) * n);
                else if (tmp == walkFloorTable[map_kind][0] + 1 || tmp == walkFloorTable[map_kind][0] + 3)
                    app.gchr_object_x[cidx] = (short)(((app.gchr_x[cidx] + n / 2) / n) * n);

                if ((tmp == walkFloorTable[map_kind][0] + 1 || tmp == walkFloorTable[map_kind][0] + 3) && app.gchr_x[cidx] % n == 0 ||
                    (tmp == walkFloorTable[map_kind][0] || tmp == walkFloorTable[map_kind][0] + 2) && app.gchr_y[cidx] % n == 0)
                    chk = 1;
            }
            else
                chk = 1;

            if (chk != 0)
            {
                // Code offsets map to steps: +0 is (+60,0) with muki 0, +1 is (0,-60) with muki 1,
                // +2 is (-60,0) with muki 2, and +3 is (0,+60) with muki 3. old_muki records that
                // flag 2048 was set when a direction was chosen, so the step below still applies.
                if (tmp == walkFloorTable[map_kind][0])
                {
                    app.mov_yuka_x[midx] = 60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 0;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                        old_muki = 1;
                }
                else if (tmp == walkFloorTable[map_kind][0] + 1)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = -60;
                    app.gchr_move_muki[cidx] = 1;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                        old_muki = 1;
                }
                else if (tmp == walkFloorTable[map_kind][0] + 2)
                {
                    app.mov_yuka_x[midx] = -60;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_move_muki[cidx] = 2;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                        old_muki = 1;
                }
                else if (tmp == walkFloorTable[map_kind][0] + 3)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 60;
                    app.gchr_move_muki[cidx] = 3;

                    if ((app.gchr_flg[cidx] & 2048) != 0)
                        old_muki = 1;
                }
                else if ((app.gchr_flg[cidx] & 1024) != 0)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= ~1088;

                    app.ply_old_x = app.gchr_object_x[cidx];
                    app.ply_old_y = app.gchr_object_y[cidx];
                }
            }
        }

        // The step is applied when flag 2048 is clear or a direction was chosen above. The target
        // is rounded to a 60 multiple: 125 + 60 = 185, then (185 + 30) / 60 * 60 = 180. Speed 30
        // and bits 1088 are set, and only for the player the shift-key states are cleared and
        // jidou_muki is set to -1.
        if ((app.gchr_flg[cidx] & 2048) == 0 || old_muki == 1)
        {
            if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
            {
                app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
                app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];

                app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + n / 2) / n) * n);
                app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + n / 2) / n) * n);

                app.gchr_spd[cidx] = 30;
                app.gchr_flg[cidx] |= 1088;

                if (cidx == app.plyIdx)
                {
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                    app.jidou_muki = -1;
                }
            }
        }
    }

    /// <summary>
    /// Same slot walk as jidou_yuka_mov_chk, but gated by chk_jewel_all(app, 330) and handed to the
    /// ice sub-method.
    /// </summary>
    void UpdateIceFloors(GameLib app)
    {
        if (world_map_chk(app.scr_hensu[299]) == 0)
        {
            return;
        }

        for (int i = 0; i < 2; i++)
        {
            int idx = app.mov_yuka_chk_chr[i];

            if (idx != 200)
            {
                if (i != app.plyIdx || chk_jewel_all(app, 330) == 0)
                {
                    if (app.gchr_object_x[idx] == app.gchr_x[idx] && app.gchr_object_y[idx] == app.gchr_y[idx])
                    {
                        ice_yuka_mov_chk_sub(app, idx, i);
                    }

                }
            }

        }
    }

    void ice_yuka_mov_chk_sub(GameLib app, int cidx, int midx)
    {
        // The whole body is skipped while mnuFlg bit 32 is set. The world-map test is repeated
        // here, so a direct call also stops off the map.
        if ((app.mnuFlg & 32) == 0)
        {
            int map_kind, tmp, x, y, chk, ofsX, ofsY, n, muki, muki2;
            int nOfs = 60;

            if (world_map_chk(app.scr_hensu[299]) == 0)
            {
                return;
            }

            map_kind = gctrl_map_png_idx_get(app);
            tmp = app.map_data_put[(app.gchr_x[cidx] + nOfs / 2) / nOfs][(app.gchr_y[cidx] + nOfs / 2) / nOfs] & 0xff;

            if (stopFloorTable[map_kind] != -1 || app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
            {
                if (tmp == stopFloorTable[map_kind])
                {
                    ofsX = ofsY = 0;

                    ply_next_pos_init(app);

                    // Turns gchr_move_muki into a full-tile offset: 0 is +x, 1 is -y, 2 is -x, 3
                    // is +y, 4 is (+x,-y), 7 is (+x,+y), 5 is (-x,-y) and 6 is (-x,+y). Any other
                    // muki leaves (0,0), so the probe tests the current spot.
                    if (app.gchr_move_muki[cidx] == 0)
                    {
                        ofsX = nOfs; ofsY = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == 1)
                    {
                        ofsX = 0; ofsY = -nOfs;
                    }
                    else if (app.gchr_move_muki[cidx] == 2)
                    {
                        ofsX = -nOfs; ofsY = 0;
                    }
                    else if (app.gchr_move_muki[cidx] == 3)
                    {
                        ofsX = 0; ofsY = nOfs;
                    }
                    else if (app.gchr_move_muki[cidx] == 4)
                    {
                        ofsX = nOfs; ofsY = -nOfs;
                    }
                    else if (app.gchr_move_muki[cidx] == 7)
                    {
                        ofsX = nOfs; ofsY = nOfs;
                    }
                    else if (app.gchr_move_muki[cidx] == 5)
                    {
                        ofsX = -nOfs; ofsY = -nOfs;
                    }
                    else if (app.gchr_move_muki[cidx] == 6)
                    {
                        ofsX = -nOfs; ofsY = nOfs;
                    }

                    // Makes up to four mov_hit_chk probes. A result of at least atrWlk[1], or one
                    // with bit 8192 set, counts as blocked. Each blocked try shrinks every nonzero
                    // offset by 15 toward zero, through 60, 45, 30 and 15. Blocked at 60 and 45
                    // but free at 30 gives a step of 30. Four blocks leave chk at 1.
                    chk = 0;
                    n = 0;
                    while (n < 4)
                    {
                        chk = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + ofsX), (short)(app.gchr_y[cidx] + ofsY), app.gchr_move_muki[cidx]);

                        if (chk >= app.atrWlk[1] || (chk & 8192) != 0)
                            chk = 1;
                        else
                        {
                            chk = 0;
                            break;
                        }

                        if (chk != 0)
                        {
                            if (ofsX != 0)
                            {
                                if (ofsX > 0)
                                    ofsX -= 15;
                                else
                                    ofsX += 15;
                            }
                            if (ofsY != 0)
                            {
                                if (ofsY > 0)
                                    ofsY -= 15;
                                else
                                    ofsY += 15;
                            }
                        }
                        n++;
                    }

                    // For a diagonal blocked on all four tries, it probes 15 along x alone first
                    // and then 15 along y alone. If x is free, the character turns horizontal
                    // (muki 0 or 2) and ofsY is zeroed. If only y is free, it turns vertical (1 or
                    // 3) and ofsX is zeroed. When both are free, x wins.
                    if (chk != 0 && (app.gchr_move_muki[cidx] >= 4 && app.gchr_move_muki[cidx] <= 7))
                    {
                        chk = 0;

                        if( app.gchr_move_muki[cidx] == 4 )
                        {
                            ofsX = 60;
                            ofsY = -60;
                            x = 15;
                            y = -15;
                            muki = 1;
                            muki2 = 0;
                        }
                        else if( app.gchr_move_muki[cidx] == 7 )
                        {
                            ofsX = 60;
                            ofsY = 60;
                            x = 15;
                            y = 15;
                            muki = 3;
                            muki2 = 0;
                        }
                        else if( app.gchr_move_muki[cidx] == 5 )
                        {
                            ofsX = -60;
                            ofsY = -60;
                            x = -15;
                            y = -15;
                            muki = 1;
                            muki2 = 2;
                        }
                        else
                        {
                            ofsX = -60;
                            ofsY = 60;
                            x = -15;
                            y = 15;
                            muki = 3;
                            muki2 = 2;
                        }

                        chk = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + x), app.gchr_y[cidx], app.gchr_move_muki[cidx]);
                        if (chk >= app.atrWlk[1] || (chk & 8192) != 0)
                        {
                            chk = mov_hit_chk(app, cidx, app.gchr_x[cidx], (short)(app.gchr_y[cidx] + y), app.gchr_move_muki[cidx]);
                            if (chk >= app.atrWlk[1] || (chk & 8192) != 0)
                                chk = 1;
                            else
                            {
                                chk = 0;
                                app.gchr_move_muki[cidx] = (sbyte)muki;
                                ofsX = 0;
                            }
                        }
                        else
                        {
                            chk = 0;
                            app.gchr_move_muki[cidx] = (sbyte)muki2;
                            ofsY = 0;
                        }

                        // Re-runs the four shrinking probes on the single remaining axis, starting
                        // again from the full 60.
                        if (chk == 0)
                        {
                            n = 0;
                            while (n < 4)
                            {
                                chk = mov_hit_chk(app, cidx, (short)(app.gchr_x[cidx] + ofsX), (short)(app.gchr_y[cidx] + ofsY), app.gchr_move_muki[cidx]);

                                if (chk >= app.atrWlk[1] || (chk & 8192) != 0)
                                    chk = 1;
                                else
                                {
                                    chk = 0;
                                    break;
                                }

                                if (chk != 0)
                                {
                                    if (ofsX != 0)
                                    {
                                        if (ofsX > 0)
                                            ofsX -= 15;
                                        else
                                            ofsX += 15;
                                    }
                                    if (ofsY != 0)
                                    {
                                        if (ofsY > 0)
                                            ofsY -= 15;
                                        else
                                            ofsY += 15;
                                    }
                                }
                                n++;
                            }
                        }
                    }

                    // A free probe stores the reduced offset as the slot step. If every probe is
                    // blocked, the slide ends: the step is zeroed, bits 2048 and 64 (2112) are
                    // cleared, and ply_old_x/y take the target.
                    if (chk == 0)
                    {
                        app.mov_yuka_x[midx] = (short)ofsX;
                        app.mov_yuka_y[midx] = (short)ofsY;
                    }
                    else
                    {
                        app.mov_yuka_x[midx] = 0;
                        app.mov_yuka_y[midx] = 0;
                        app.gchr_flg[cidx] &= ~2112;

                        app.ply_old_x = app.gchr_object_x[cidx];
                        app.ply_old_y = app.gchr_object_y[cidx];
                    }
                }
                else if ((app.gchr_flg[cidx] & 2048) != 0)
                {
                    app.mov_yuka_x[midx] = 0;
                    app.mov_yuka_y[midx] = 0;
                    app.gchr_flg[cidx] &= ~2112;

                    app.ply_old_x = app.gchr_object_x[cidx];
                    app.ply_old_y = app.gchr_object_y[cidx];
                }
            }

            // The step is applied only while conveyor bit 1024 is clear. Only the movement axis of
            // a straight muki is snapped to 60: 120 + 45 = 165 gives 180, 120 + 30 = 150 gives
            // 180, and 120 + 15 = 135 gives 120. Diagonal targets are not snapped. The shift-key
            // states are cleared for any cidx, not only the player.
            if ((app.gchr_flg[cidx] & 1024) == 0)
            {
                if (app.mov_yuka_x[midx] != 0 || app.mov_yuka_y[midx] != 0)
                {
                    app.gchr_object_x[cidx] += (short)app.mov_yuka_x[midx];
                    app.gchr_object_y[cidx] += (short)app.mov_yuka_y[midx];

                    if (app.gchr_move_muki[cidx] == 0 || app.gchr_move_muki[cidx] == 2)
                        app.gchr_object_x[cidx] = (short)(((app.gchr_object_x[cidx] + nOfs / 2) / nOfs) * nOfs);

                    else if (app.gchr_move_muki[cidx] == 1 || app.gchr_move_muki[cidx] == 3)
                        app.gchr_object_y[cidx] = (short)(((app.gchr_object_y[cidx] + nOfs / 2) / nOfs) * nOfs);

                    app.gchr_flg[cidx] |= 2112;

                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 0;
                }
            }
        }

    }

    /// <summary>
    /// The 20-entry table rises from 0.05 to 0.1 and back, indexed by sysTim % 20, to give a
    /// 20-tick vertical bob. While damage digits show for an enemy whose monster table column 21
    /// lacks bit 64, ox alternates -0.01 and +0.01 every 2 ticks.
    /// </summary>
    void emy_draw_ptn_sub(GameLib app, int idx, int ptn, int ptn2, int x, int y, int flg, int kage_flg)
    {
        float[] ofs = { 0.05f, 0.055f, 0.06f, 0.065f, 0.07f, 0.075f, 0.08f, 0.085f, 0.09f, 0.095f, 0.1f, 0.095f, 0.09f, 0.085f, 0.08f, 0.075f, 0.07f, 0.065f, 0.06f, 0.055f };

        float fYOfs = ofs[(app.sysTim % 20)];

        float ox = 0.0f;

        int dam = dam_draw_now_chk(app, idx, 0);

        if (app.draw_dam_num_chk && dam != 0 && (app.monster_dat_tbl[idx - app.btl_ply_max][21] & 64) == 0)
        {
            if ((app.sysTim % 4) < 2)
                ox -= 0.01f;
            else
                ox += 0.01f;
        }

        // With flag2 bit 4, the enemy object at 8 + slot is raised by the bob. Its companion at 44
        // + slot (skipped for size 7) is moved by -0.1 - fYOfs, so it moves opposite to the bob.
        // Otherwise both positions are reset. Enemy slot 0 uses objects 8 and 44.
        if ((app.btl_chr_flg2[idx] & 4) != 0)
        {
            GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position = new Vector3(app.btl_chr_def_trans[idx].x + ox, app.btl_chr_def_trans[idx].y + fYOfs, app.btl_chr_def_trans[idx].z);

            if (app.btl_chr_size[idx] != 7)
                GSYS.cobj_data_obj[44 + idx - app.btl_ply_max].transform.localPosition = new Vector3(0, -0.1f - fYOfs);
        }
        else
        {
            GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position = new Vector3(app.btl_chr_def_trans[idx].x + ox, app.btl_chr_def_trans[idx].y, app.btl_chr_def_trans[idx].z);

            if (app.btl_chr_size[idx] != 7)
                GSYS.cobj_data_obj[44 + idx - app.btl_ply_max].transform.localPosition = new Vector3(0, 0);
        }

        g3d_req(GSYS.cobj_data_obj[8 + idx - app.btl_ply_max]);

        app.trans_mode = 0;
    }

    /// <summary>
    /// Turns the x scale into a whole percentage, truncated: 0.755 gives 75. Callers multiply by it
    /// and divide by 100.
    /// </summary>
    int chr_draw_rate_get(GameLib app, int idx)
    {
        int rtn = (int)(100.0f * app.btl_chr_scale[idx, 0]);

        return rtn;
    }

    /// <summary>
    /// Returns an empty string for party indices. For enemies it builds prefix + name + suffixes.
    /// The prefix is added only when btl_esc_flg is set and one of two flag2 bits is present. Enemy
    /// numbers 156 to 161 with agl 0 take their name from the box tables at index emy_no - 156 (0
    /// to 5). The japan flag picks each language variant.
    /// </summary>
    String emy_name_get(GameLib app, int idx)
    {
        String s = string.Empty;

        if (idx >= app.btl_ply_max)
        {
            if (app.btl_esc_flg)
            {
                if ((app.btl_chr_flg2[idx] & 4194304) != 0)
                {
                    if (japan) s = "ドス";
                    else s = "Titan ";
                }
                else if ((app.btl_chr_flg2[idx] & 16777216) != 0)
                {
                    if (japan) s = "ペチ";
                    else s = "Dwarf ";
                }
            }

            if (app.btl_emy_no[idx - app.btl_ply_max] >= 156 && app.btl_emy_no[idx - app.btl_ply_max] < 162 && app.btl_chr_agl[idx] == 0)
            {
                if (japan) s += hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 156];
                else s += e_hako_name_tbl[app.btl_emy_no[idx - app.btl_ply_max] - 156];
            }
            else
            {
                s += app.btl_mon_name[idx - app.btl_ply_max];
            }

            if ((app.btl_chr_flg2[idx] & 536870912) != 0)
            {
                if (japan) s += "隊長";
                else s += " Leader";
            }

            // When scr_hensu[317] is 168, every enemy except number 314 shows btl_toppa_klv + 1;
            // toppa 2 gives "Level: 3".
            if (app.scr_hensu[317] == 168 && app.btl_emy_no[idx - app.btl_ply_max] != 314)
            {
                if (japan) s = s + ("ＬＶ" + (app.btl_toppa_klv + 1));
                else s = s + ("Level: " + (app.btl_toppa_klv + 1));
            }
        }

        return s;
    }

    /// <summary>
    /// Returns 100 when ace_soubi_chk reports 335 for idx, and 0 otherwise.
    /// </summary>
    int datk_rand_get(GameLib app, int idx)
    {
        int rtn = 0;

        if (ace_soubi_chk(app, idx, 335) != 0)
            rtn = 100;


        return rtn;
    }

    /// <summary>
    /// Adjusts the cost only in battle, for skl_idx below 84, when sp is nonzero, then floors it at
    /// 1. The order matters because integer division truncates. Starting from 50: flag2 bit 8192
    /// halves it to 25, weapon 165 takes 25*2/10 = 5 off to give 20, and equipment 378 on a skill
    /// with column 1 bit 2 divides by 5 to give 4. Starting from 3, the result ends at 1.
    /// </summary>
    int ace_shouhi_sp_get(GameLib app, int idx, int sp, int skl_idx)
    {
        if (app.battle_flg && skl_idx < 84 && sp != 0)
        {
            if ((app.btl_chr_flg2[idx] & 8192) != 0)
                sp >>= 1;

            if (chr_wep_chk(app, idx, 165) != 0)
                sp -= (sp * 2) / 10;

            if (ace_soubi_chk(app, idx, 378) != 0 && (skill_data_tbl[skl_idx][1] & 2) != 0)
                sp /= 5;

            if (sp <= 0)
                sp = 1;
        }

        return sp;
    }

    /// <summary>
    /// Returns 1 for an enemy target of size 2, or for a party target with none of the bits in mask
    /// 17432576. It also returns 1 for a target at position 0, or at position 1 when the first
    /// queued actor's item has column 1 equal to 1; the &gt;= 0 test keeps a negative item index
    /// out of item_dat_tbl.
    /// </summary>
    int CheckBattleAttack(GameLib app, int tag, int area)
    {
        int rtn = 0;

        if (tag >= app.btl_ply_max && app.btl_chr_size[tag] == 2)
            rtn = 1;
        else if (tag != -1 && tag < app.btl_ply_max && (app.btl_chr_flg[tag] & 17432576) == 0)
            rtn = 1;
        else
        {
            if (tag != -1)
            {
                if (app.btl_chr_pos[tag] == 0 || (app.scr_hensu[530 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 0 && item_dat_tbl[(int)app.scr_hensu[530 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]]][1] == 1 && app.btl_chr_pos[tag] == 1))
                {
                    rtn = 1;
                    return rtn;
                }
            }

            // For areas 12 and up, the area 3 below must be free of characters per area_chr_chk,
            // and from 15 up the area 6 below must be free too; area 15 checks 12 and then 9.
            // Lower areas pass only with no target (-1).
            if (area >= 12)
            {
                if (area_chr_chk(app, area - 3, 1) == 0)
                    rtn = 1;

                if (rtn == 1)
                {
                    if (area >= 15 && area_chr_chk(app, area - 6, 1) != 0)
                        rtn = 0;
                }
            }
            else
            {
                if (tag == -1 && area < 12)
                    rtn = 1;
            }
        }
        return rtn;
    }

    int get_wep_type(GameLib app, int chr, int mode)
    {
        int teisu;

        // Column 0 of the character's weapon table row is the result.
        teisu = chr_soubi_wep_tbl[chr][0];

        return teisu;
    }

    /// <summary>
    /// Finds which of the three columns holds type. A type of -1 becomes column 0's value and so
    /// gives 0. A type found nowhere also gives 0, so 0 does not prove a match.
    /// </summary>
    int get_wep_type_tbl_idx(GameLib app, int chr, int type)
    {
        int i;

        if (type == -1)
            type = get_wep_type(app, chr, 0);

        for (i = 0; i < 3; i++)
        {
            if (chr_soubi_wep_tbl[chr][i] == type)
                break;
        }
        if (i == 3)
            i = 0;

        return i;
    }

    /// <summary>
    /// Draws three counters at fixed coordinates offset by ofs_y. The third counter adds
    /// btl_shouhi_agp_num to the sint_get value during battle. The time follows as hour, pattern
    /// 130, minute, pattern 130, second, with minute and second passed 2 where hour is passed 1.
    /// </summary>
    void time_gold_draw(GameLib app, int gold, int medal, int hour, int minute, int second, int ofs_y)
    {
        draw_ptn(app, 233, 765, 2 + ofs_y);
        draw_kazu(app, gold, 1, 934, 3 + ofs_y);

        draw_ptn(app, 234, 772, 27 + ofs_y);
        draw_kazu(app, medal, 1, 934, 28 + ofs_y);

        draw_ptn(app, 412, 772, 52 + ofs_y);
        if (!app.battle_flg)
            draw_kazu(app, sint_get(app, app.kakin_hensu, 0), 1, 934, 53 + ofs_y);
        else
            draw_kazu(app, sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num, 1, 934, 53 + ofs_y);

        draw_ptn(app, 417, 528, 15 + ofs_y);
        draw_kazu(app, hour, 1, 631, 16 + ofs_y);
        draw_ptn_sub(app, 130, 643, 16 + ofs_y, 50, 50, 0);
        draw_kazu(app, minute, 2, 667, 16 + ofs_y);
        draw_ptn_sub(app, 130, 679, 16 + ofs_y, 50, 50, 0);
        draw_kazu(app, second, 2, 703, 16 + ofs_y);
    }

    /// <summary>
    /// With time -1, returns 1 while any party member has a positive lvup_ani or lvup_cnt in rows 0
    /// to 3. With any other time, it returns 1 only when some member's row-0 lvup_ani equals time
    /// exactly.
    /// </summary>
    int party_lvup_ani_end_chk(GameLib app, int time)
    {
        int i;
        int rtn = 0;

        for (i = 0; i < app.btl_ply_max; i++)
        {
            if (time == -1)
            {
                if (app.lvup_ani[0][i] > 0 || app.lvup_cnt[0][i] > 0 || app.lvup_ani[1][i] > 0 || app.lvup_cnt[1][i] > 0 || app.lvup_ani[2][i] > 0 || app.lvup_cnt[2][i] > 0 || app.lvup_ani[3][i] > 0 || app.lvup_cnt[3][i] > 0)
                {
                    rtn = 1;
                    break;
                }
            }
            else
            {
                if (app.lvup_ani[0][i] == time)
                {
                    rtn = 1;
                    break;
                }
            }
        }
        return rtn;
    }

    /// <summary>
    /// Mode 0 returns 1 as soon as any member's now_get_skill_max is nonzero, so it never exceeds
    /// 1. Other modes count members whose get_skill_tbl_idx has reached now_get_skill_max.
    /// </summary>
    int party_skill_get_chk(GameLib app, int mode)
    {
        int i, cnt = 0;

        if (mode == 0)
        {
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (now_get_skill_max(app, i) != 0)
                {
                    cnt = 1;
                    break;
                }
            }
        }
        else
        {
            for (i = 0; i < app.btl_ply_max; i++)
            {
                if (app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i))
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Counts distinct values among the first get_item_cnt getItem entries by checking each against
    /// all earlier ones. One more is added when the list is not empty: items 5, 7, 5 give 2 + 1 =
    /// 3, and an empty list gives 0.
    /// </summary>
    int get_item_draw_height(GameLib app)
    {
        int i, j, rtn = 0;

        for (i = 0; i < app.get_item_cnt; i++)
        {
            j = i - 1;
            for (; j >= 0; j--)
            {
                if (app.getItem[i] == app.getItem[j])
                    break;
            }
            if (j < 0)
                rtn++;
        }

        if (app.get_item_cnt > 0)
            rtn++;

        return rtn;
    }

    /// <summary>
    /// Mode 0 selects texture mode 0 and light 0. Any other mode selects texture mode 2 and light
    /// 1.
    /// </summary>
    void nor_3d_init(GameLib app, int mode)
    {
        if (mode == 0)
            app.tex_draw_mode = 0;
        else
            app.tex_draw_mode = 2;

        if (mode == 0)
        {
            set_glLight(0);
        }
        else
        {
            set_glLight(1);
        }
    }
}
