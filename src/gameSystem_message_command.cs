/*
 * Runs the commands embedded in script message text, parses the numbers that follow them, and
 * draws message strings while keeping a copy of the text shown. msg_cmd_get splits a command such
 * as a name, '=', and comma-separated numbers into msg_cmd_str and msg_num/msg_num_cnt, and
 * msg_cmd_str_chk then dispatches on that name, so the parser must run first. Most commands read
 * or write shared slots of app.scr_hensu and app.scr_flg, above all the six-entry list at
 * scr_hensu[269..274], where a negative value marks an empty slot. char_make_ctrl rebuilds event
 * characters, warps and sub characters from byte-code records whenever their make indices change.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Compares msg_cmd_str against each known name in turn and applies the arguments in msg_num;
    /// an unknown name does nothing. Several commands write a value only when it differs from the
    /// stored one, so repeating a command leaves state unchanged.
    /// </summary>
    void msg_cmd_str_chk(GameLib app)
    {
        int i;
        int j;
        int flg;
        int work;
        int ch_idx;
        int atr_2;
        // Runs once until scr_yad_flg is cleared elsewhere. With a single number, every filled
        // list slot is reset. With more numbers, msg_num[1..] name the indices to reset and
        // msg_num[0] is not used. For each index, the value two apart at 394 comes from
        // chr_para_get field 8, and 426 is the sum of the 434, 578 and 762 tables.
        if (app.msg_cmd_str == "yad")
        {
            if (app.scr_yad_flg == 0)
            {
                if (app.msg_num_cnt == 1)
                {
                    i = 0;
                    while (i < 6)
                    {
                        ch_idx = app.scr_hensu[269 + i];
                        if (ch_idx >= 0)
                        {
                            sint_set(app, app.scr_hensu, 394 + ch_idx * 2, chr_para_get(app, ch_idx, 8));
                            app.scr_hensu[426 + ch_idx] = (short)(app.scr_hensu[434 + ch_idx] + app.scr_hensu[578 + ch_idx] + app.scr_hensu[762 + ch_idx]);
                            app.scr_hensu[856 + ch_idx] &= unchecked((sbyte)16384);
                        }
                        i += 1;
                    }
                }
                else
                {
                    // Nested scan: each requested index is matched against all six list slots, so
                    // an index that is not in the list is skipped without error.
                    j = 1;
                    while (j < app.msg_num_cnt)
                    {
                        i = 0;
                        while (i < 6)
                        {
                            ch_idx = app.scr_hensu[269 + i];
                            if (ch_idx >= 0)
                            {
                                if (ch_idx == app.msg_num[j])
                                {
                                    sint_set(app, app.scr_hensu, 394 + ch_idx * 2, chr_para_get(app, ch_idx, 8));
                                    app.scr_hensu[426 + ch_idx] = (short)(app.scr_hensu[434 + ch_idx] + app.scr_hensu[578 + ch_idx] + app.scr_hensu[762 + ch_idx]);
                                    app.scr_hensu[856 + ch_idx] &= unchecked((sbyte)16384);
                                }
                            }
                            i += 1;
                        }
                        j += 1;
                    }
                }
                app.scr_yad_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "cof")
        {
            // Removes msg_num[0] from the list by shifting later slots left and putting -1 in the
            // last slot. For example, [3,5,1,-1,-1,-1] minus 5 becomes [3,1,-1,-1,-1,-1]. If no
            // slot matches, i ends at 6 and nothing changes.
            i = 0;
            while (i < 6)
            {
                if (app.scr_hensu[269 + i] == app.msg_num[0]) break;
                i += 1;
            }
            if (i < 6)
            {
                j = i;
                while (j < 5)
                {
                    app.scr_hensu[269 + j] = app.scr_hensu[269 + j + 1];
                    j += 1;
                }
                app.scr_hensu[269 + j] = -1;
                // Counts the remaining members, up to the first empty slot among the first five,
                // whose value at 394 is zero or less. When every counted member qualifies, the
                // first slot's value is set to 1.
                flg = 0;
                j = 0;
                while (j < 5)
                {
                    if (app.scr_hensu[269 + j] < 0) break;
                    if (sint_get(app, app.scr_hensu, 394 + app.scr_hensu[269 + j] * 2) <= 0)
                    {
                        flg += 1;
                    }
                    j += 1;
                }
                if (j == flg)
                {
                    sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269] * 2, 1);
                }
            }
        }
        else if (app.msg_cmd_str == "con")
        {
            // The scan stops at the first empty slot, where the new index goes. Finding the index
            // already present forces i to 6, so duplicates are never added, and a full list also
            // leaves i at 6.
            i = 0;
            while (i < 6)
            {
                if (app.scr_hensu[269 + i] == app.msg_num[0])
                {
                    i = 6;
                    break;
                }
                if (app.scr_hensu[269 + i] < 0)
                {
                    break;
                }
                i += 1;
            }
            if (i < 6)
            {
                // After adding the member, each of its three entries in the tables at 530, 538 and
                // 546 is checked. A non-negative entry whose held count from get_have_item_num
                // exceeds 99 is passed to item_chk.
                int[] wk_tbl = { 530, 538, 546 };
                app.scr_hensu[269 + i] = (short)app.msg_num[0];
                i = 0;
                while (i < 3)
                {
                    if (app.scr_hensu[wk_tbl[i] + app.msg_num[0]] >= 0)
                    {
                        if (get_have_item_num(app, app.scr_hensu[wk_tbl[i] + app.msg_num[0]], 0) > 99)
                        {
                            item_chk(app, app.scr_hensu[wk_tbl[i] + app.msg_num[0]], 0);
                        }
                    }
                    i += 1;
                }
            }
        }
        else if (app.msg_cmd_str == "psav")
        {
            // Mode 0 copies the six list slots and each member's value at 554 into
            // scr_flg[41..52], plus scr_hensu[1000] into [1073]. Mode 1 copies them back. The
            // flags are sbyte, so stored values survive the round trip only within -128..127.
            if (app.msg_num[0] == 0)
            {
                i = 0;
                while (i < 6)
                {
                    app.scr_flg[41 + i] = (sbyte)app.scr_hensu[269 + i];
                    if (app.scr_hensu[269 + i] >= 0)
                    {
                        app.scr_flg[47 + i] = (sbyte)app.scr_hensu[554 + app.scr_hensu[269 + i]];
                    }
                    i += 1;
                }
                app.scr_hensu[1073] = app.scr_hensu[1000];
            }
            else if (app.msg_num[0] == 1)
            {
                i = 0;
                while (i < 6)
                {
                    app.scr_hensu[269 + i] = app.scr_flg[41 + i];
                    if (app.scr_hensu[269 + i] >= 0)
                    {
                        app.scr_hensu[554 + app.scr_hensu[269 + i]] = app.scr_flg[47 + i];
                    }
                    i += 1;
                }
                app.scr_hensu[1000] = app.scr_hensu[1073];
            }
        }
        else if (app.msg_cmd_str == "cset")
        {
            // Sets image pattern 1 from the given index when it is below 8; otherwise it uses the
            // member in the first list slot.
            if (app.msg_num[0] < 8)
            {
                app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
            }
            else
            {
                app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
            }
        }
        else if (app.msg_cmd_str == "vlock")
        {
            // Changes scr_flg[13] only when the request differs from it. Turning it on also snaps
            // both the view and its target to the current scroll position, so the view starts
            // where the screen already is.
            if (app.scr_flg[13] != (sbyte)app.msg_num[0])
            {
                if (app.scr_flg[13] == 0)
                {
                    app.scr_flg[13] = 1;
                    app.view_x = app.view_object_x = app.scr_x;
                    app.view_y = app.view_object_y = app.scr_y;
                }
                else
                {
                    app.scr_flg[13] = 0;
                }
            }
        }
        else if (app.msg_cmd_str == "vchar")
        {
            // The optional second number picks the view slot (0 when absent). It is rebuilt only
            // when that slot is not already tracking the requested character.
            work = 0;
            if (app.msg_num_cnt >= 2)
            {
                work = app.msg_num[1];
            }
            if (app.scr_hensu[291 + work] != (short)app.msg_num[0])
            {
                ch_idx = app.msg_num[0];
                // These two calls run first, so the scroll values copied next, and the min/max
                // bounds passed to v2_scr_stop_set, are whatever they leave for the character's
                // position.
                map_stop_set(app, app.gchr_x[ch_idx], app.gchr_y[ch_idx]);
                scroll_base_pos_get(app, app.gchr_x[ch_idx], app.gchr_y[ch_idx]);
                app.v2_scr_x[work] = app.scr_x;
                app.v2_scr_y[work] = app.scr_y;
                app.v2_mini_scr_x[work] = app.mini_scr_x;
                app.v2_mini_scr_y[work] = app.mini_scr_y;
                app.scr_hensu[291 + work] = (short)ch_idx;
                v2_scr_stop_set(app, work
                    , app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
            }
        }
        else if (app.msg_cmd_str == "lset")
        {
            if (app.msg_num[0] < 8)
            {
                // msg_num[1] picks how the new value in the 770 table is worked out, and -1 means
                // no change. Mode 0 takes the highest value among the character and the list
                // members, adds msg_num[2] and caps the result at 998. Mode 1 copies another
                // character's value. Any other mode uses msg_num[2] - 1.
                atr_2 = app.msg_num[2];
                if (app.msg_num[1] == 0)
                {
                    work = app.scr_hensu[770 + app.msg_num[0]];
                    i = 0;
                    while (i < 6)
                    {
                        if (app.scr_hensu[269 + i] >= 0 && work < app.scr_hensu[770 + app.scr_hensu[269 + i]])
                        {
                            work = app.scr_hensu[770 + app.scr_hensu[269 + i]];
                        }
                        i += 1;
                    }
                    // Mode 0 applies only when some member is above the character. For example,
                    // own 10 and best 15 with an offset of -2 gives 13, which is stored. An offset
                    // of -6 gives 9, which is not above 10, so the result is -1.
                    if (work > app.scr_hensu[770 + app.msg_num[0]])
                    {
                        work += atr_2;
                        if (work <= app.scr_hensu[770 + app.msg_num[0]])
                        {
                            work = -1;
                        }
                        else if (work >= 998)
                        {
                            work = 998;
                        }
                        atr_2 = work;
                    }
                    else
                    {
                        atr_2 = -1;
                    }
                }
                else if (app.msg_num[1] == 1)
                {
                    atr_2 = app.scr_hensu[770 + atr_2];
                    // Modes 1 and 2 reject only values below the current one, so an equal value is
                    // still written and still triggers lvup_dat_set.
                    if (atr_2 < app.scr_hensu[770 + app.msg_num[0]])
                    {
                        atr_2 = -1;
                    }
                }
                else
                {
                    atr_2 -= 1;
                    if (atr_2 < app.scr_hensu[770 + app.msg_num[0]])
                    {
                        atr_2 = -1;
                    }
                }
                if (atr_2 >= 0)
                {
                    app.scr_hensu[770 + app.msg_num[0]] = (short)atr_2;
                    lvup_dat_set(app, app.msg_num[0], 2);
                }
            }
        }
        else if (app.msg_cmd_str == "ydplt")
        {
            app.yad_plate_flg = (sbyte)app.msg_num[0];
        }
        else if (app.msg_cmd_str == "mwin")
        {
            if (app.scr_msg_disp_up_flg != app.msg_num[0])
            {
                app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "mbit")
        {
            // Sets bit msg_num[0] of the packed value at 312 to 1; the 3 is passed through to
            // sint_bit_set as given.
            sint_bit_set(app, app.scr_hensu, 312, 3, app.msg_num[0], 1);
        }
        else if (app.msg_cmd_str == "clrsav")
        {
            // Snapshots all 2000 flags and 2000 variables into the mem arrays, then overwrites
            // chosen snapshot slots with fixed values. mes_clear_save_flg stops a second snapshot,
            // from this command or from tksav, until something clears it.
            if (app.mes_clear_save_flg == 0)
            {
                i = 0;
                while (i < 2000)
                {
                    app.mem_flg[i] = app.scr_flg[i];
                    i += 1;
                }
                i = 0;
                while (i < 2000)
                {
                    app.mem_hensu[i] = app.scr_hensu[i];
                    i += 1;
                }
                // In the snapshot only, the entries at 394 for indices 0..4 are set to the sum of
                // the 410, 562 and 746 entries, and 426 to the sum of the 434, 578 and 762
                // entries. The live scr_hensu is left untouched.
                i = 0;
                while (i < 5)
                {
                    sint_set(app, app.mem_hensu, 394 + i * 2, sint_get(app, app.mem_hensu, 410 + i * 2) + sint_get(app, app.mem_hensu, 562 + i * 2) + sint_get(app, app.mem_hensu, 746 + i * 2));
                    app.mem_hensu[426 + i] = (short)(app.mem_hensu[434 + i] + app.mem_hensu[578 + i] + app.mem_hensu[762 + i]);
                    app.mem_hensu[856 + i] &= unchecked((sbyte)16384);
                    i += 1;
                }
                app.mem_hensu[3] = 0;
                app.mem_hensu[0] = 0;
                app.mem_hensu[2] = 0;
                app.mem_flg[36] = 0;
                app.mem_hensu[10] = 200;
                app.mem_hensu[11] = 200;
                app.mem_hensu[7] = 1;
                app.mem_hensu[294] = 6000;
                app.mem_hensu[295] = 3780;
                app.mem_hensu[1110] = 1;
                app.mem_hensu[90] = 1;
                app.mes_clear_save_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "tksav")
        {
            // Takes the same snapshot as clrsav, but without the recomputation. It writes
            // different values into slots 294, 295 and 1110, and leaves slot 90 as copied.
            if (app.mes_clear_save_flg == 0)
            {
                i = 0;
                while (i < 2000)
                {
                    app.mem_flg[i] = app.scr_flg[i];
                    i += 1;
                }
                i = 0;
                while (i < 2000)
                {
                    app.mem_hensu[i] = app.scr_hensu[i];
                    i += 1;
                }
                app.mem_hensu[3] = 0;
                app.mem_hensu[0] = 0;
                app.mem_hensu[2] = 0;
                app.mem_flg[36] = 0;
                app.mem_hensu[10] = 200;
                app.mem_hensu[11] = 200;
                app.mem_hensu[7] = 1;
                app.mem_hensu[294] = 1620;
                app.mem_hensu[295] = 1380;
                app.mem_hensu[1110] = 0;
                app.mes_clear_save_flg = 1;
            }
        }
        else if (app.msg_cmd_str == "sklset")
        {
            // The block for character msg_num[0] starts 15 entries per character after 626. The
            // bit at msg_num[1] + 1 is set only when it currently reads 0.
            if (sint_bit_get(app, app.scr_hensu, 626 + app.msg_num[0] * 15, 15, app.msg_num[1] + 1) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 626 + app.msg_num[0] * 15, 15, app.msg_num[1] + 1, 1);
            }
        }
        else if (app.msg_cmd_str == "equ_set")
        {
            ch_idx = app.msg_num[0];
            if (ch_idx < 8)
            {
                // msg_num[1] maps 1 to slot 0, 2 to slot 1 and anything else to slot 2. The item
                // id adds msg_num[2] to item_base_tbl indexed by the raw msg_num[1]. For example,
                // msg_num[1] = 2 and msg_num[2] = 5 give slot 1 and item item_base_tbl[2] + 5.
                int iti_wp = app.msg_num[1];
                int item_wp;
                if (iti_wp == 1)
                {
                    item_wp = 0;
                }
                else if (iti_wp == 2)
                {
                    item_wp = 1;
                }
                else
                {
                    item_wp = 2;
                }
                atr_2 = app.msg_num[2];
                // A value of 9999 is passed as the second item_soubi argument with -1 as the item,
                // instead of being turned into an item id.
                if (atr_2 != 9999)
                {
                    atr_2 = item_base_tbl[iti_wp] + app.msg_num[2];
                    item_soubi(app, item_wp, -1, ch_idx, atr_2, 0);
                }
                else
                {
                    item_soubi(app, item_wp, atr_2, ch_idx, -1, 0);
                }
            }
        }
        else if (app.msg_cmd_str == "msg_up")
        {
            app.scr_msg_up_flg = 1;
        }
        else if (app.msg_cmd_str == "half")
        {
            // Updates when the on/off value changes, or when it stays on but the stored value at
            // 262 differs from msg_num[1]. The number is stored only while the flag is non-zero.
            if (app.scr_flg[56] != app.msg_num[0] || (
               app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0))
            {
                app.scr_flg[56] = (sbyte)app.msg_num[0];
                if (app.scr_flg[56] != 0)
                {
                    sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
                }
            }
        }
        else if (app.msg_cmd_str == "win_put")
        {
            if (app.scr_msg_win_put_flg != app.msg_num[0])
            {
                app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "sh_msg")
        {
            // Switching the shop message on sets not_flip_cnt to 2. While it stays on, each call
            // sets the put count to its maximum.
            if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
            {
                app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
                if (app.scr_msg_shop_msg_flg != 0)
                {
                    app.not_flip_cnt = 2;
                }
            }
            if (app.scr_msg_shop_msg_flg != 0)
            {
                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
            }
        }
        else if (app.msg_cmd_str == "enc_lok")
        {
            if (app.scr_hensu[1088] != app.msg_num[0])
            {
                app.scr_hensu[1088] = (short)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "tre_lok")
        {
            if (app.scr_hensu[1089] != app.msg_num[0])
            {
                app.scr_hensu[1089] = (short)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "escnum")
        {
            if (app.scr_hensu[268] != app.msg_num[0])
            {
                app.scr_hensu[268] = (short)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "b_off")
        {
            // Runs only while scr_flg[37] is set. It clears that flag, records the player's
            // current position in scr_hensu[95]/[96], sets two other flags, and resets the player
            // pattern from the first list slot before setting chrMakChk.
            if (app.scr_flg[37] != 0)
            {
                app.scr_flg[37] = 0;
                app.scr_flg[65] = 1;
                app.scr_hensu[95] = app.gchr_x[app.plyIdx];
                app.scr_hensu[96] = app.gchr_y[app.plyIdx];
                app.scr_flg[31] = 2;
                app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                app.chrMakChk = true;
            }
        }
        else if (app.msg_cmd_str == "fuki")
        {
            // Each fuki command has a position given by mes_fuki_cnt and is applied only when that
            // position's bit is still clear. For example, with the count at 0 and bit 0 clear, it
            // applies, sets bit 0 and moves the count to 1. C# masks shift counts of an int to
            // 0..31, so positions 32 apart share a bit.
            if ((app.mes_fuki_bit & (1 << (int)(app.mes_fuki_cnt))) == 0)
            {
                j = app.msg_num[0];
                // Character indices of 115 or more are ignored, but the bit and the count still
                // advance.
                if (j < 115)
                {
                    app.gchr_fuk[j] = (sbyte)app.msg_num[1];
                    app.gchr_fuk_mode[j] = (sbyte)app.msg_num[2];
                    app.gchr_fuk_move_cnt[j] = 12;
                }
                app.mes_fuki_bit |= 1 << (int)(app.mes_fuki_cnt & 31);
                app.mes_fuki_cnt += 1;
            }
        }
        else if (app.msg_cmd_str == "mckl")
        {
            // Acts only when some character is moving and msg_num[0] is among them. A pending
            // after-move event for this character is cancelled. After move_chr_kill, the target
            // x/y are snapped to the current position and the height values are reset, so the
            // character does not resume moving.
            if (app.move_chr_cnt > 0 && move_chr_chk(app
                    , app.msg_num[0]) != -1)
            {
                if (app.move_aft_eve == app.msg_num[0])
                {
                    app.move_aft_eve = -1;
                }
                move_chr_kill(app, app.msg_num[0]);
                if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
                {
                    app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
                }
                if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
                {
                    app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
                }
                if (app.gchr_old_z[app.msg_num[0]] != 0)
                {
                    app.gchr_old_z[app.msg_num[0]] = 0;
                    app.gchr_z[app.msg_num[0]] = 0;
                    app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
                }
            }
        }
        else if (app.msg_cmd_str == "mycs")
        {
            // Each character gets at most one moving-floor control slot: mycs adds one only when
            // none exists, and mycc releases only an existing one.
            if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
            {
                mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
            }
        }
        else if (app.msg_cmd_str == "mycc")
        {
            if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
            {
                ReleaseMoveFloorSlot(app, app.msg_num[0]);
            }
        }
        else if (app.msg_cmd_str == "msg_f_pos")
        {
            // An x of 241 or more sets the cancel flag and leaves the stored position alone. 240
            // or less clears the cancel flag and stores the x.
            if (app.msg_num[0] > 240)
            {
                app.scr_msg_fuki_cancel_flg = 1;
            }
            else
            {
                app.scr_msg_fuki_cancel_flg = 0;
                app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
            }
        }
        else if (app.msg_cmd_str == "ptrst")
        {
            // Copies the pattern counter of character msg_num[1] to character msg_num[0], so both
            // show the same animation step.
            app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
        }
    }

    /// <summary>
    /// Track 0 is the background music. 99 stops it and saves the playing number in bk_bgm, and 98
    /// replays that saved number, so a 98 without an earlier 99 replays whatever bk_bgm holds. Any
    /// other number starts that track and, in gamPha 10, writes 99 to scr_hensu[259]. Track 1 and
    /// all other tracks are sent to snd_req_sub with 1 and 3.
    /// </summary>
    void scr_snd_req(GameLib app, int track, int num)
    {
        if (track == 0)
        {
            if (num == 99)
            {
                app.bk_bgm = shared_data.bgm_no;
                bgm_stop(app);
            }
            else if (num == 98)
            {
                bgm_req(app, app.bk_bgm);
            }
            else
            {
                bgm_req(app, num);
                if (app.gamPha == 10)
                {
                    app.scr_hensu[259] = 99;
                }
            }
        }
        else if (track == 1)
        {
            snd_req_sub(app, num, 1);
        }
        else
        {
            snd_req_sub(app, num, 3);
        }
    }

    /// <summary>
    /// Reading variable 289 draws a value once: when scr_hensu[257] is non-zero, 289 gets the
    /// remainder of NextRandom divided by it, and 257 is cleared so later reads keep the same
    /// result.
    /// </summary>
    void hen_calc_chk(GameLib app, int idx)
    {
        switch (idx)
        {
            case 289:
                if (app.scr_hensu[257] != 0)
                {
                    app.scr_hensu[289] = (short)(NextRandom(app) % app.scr_hensu[257]);
                    app.scr_hensu[257] = 0;
                }
                break;
        }
    }

    /// <summary>
    /// Splits text such as a name, '=' and comma-separated numbers. The text before the first '='
    /// becomes msg_cmd_str, and a second '=' stops parsing. Each character found in end closes a
    /// number into msg_num. A ',' goes on to the next number; any other terminator returns with
    /// str_num_idx just past it. str_end_cod stays '\0' when no terminator is met.
    /// </summary>
    void msg_cmd_get(GameLib app, string str, int idx, string end)
    {
        string temp_str;
        int i;
        int str_ptr = idx;
        int len;
        int endslen;
        int cnt;
        int num;
        int work;
        int flg = 0;
        char code;
        char code2;
        app.str_end_cod = '\0';
        app.msg_num_cnt = 0;
        len = str.Length;
        for (; idx < len; idx += 1)
        {
            code = str[idx];
            if (code == '=')
            {
                if (flg == 0)
                {
                    app.msg_cmd_str = str.Substring(str_ptr, idx - str_ptr);
                    str_ptr = idx + 1;
                    flg = 1;
                }
                else
                {
                    return;
                }
            }
            endslen = end.Length;
            for (i = 0; i < endslen; i += 1)
            {
                if (code != end[i])
                {
                    continue;
                }
                // A "0x" prefix switches to hex, where every character adds one digit. '0' and 'x'
                // each add 0, so "0x1F" goes 0, 0, 1, 31 and gives 31. Other text goes to
                // int.Parse, and anything it rejects becomes 0.
                temp_str = str.Substring(str_ptr, 2);
                if (temp_str == "0x")
                {
                    num = 0;
                    cnt = str_ptr;
                    for (; cnt < idx; cnt += 1)
                    {
                        work = 0;
                        code2 = str[cnt];
                        if (InRange(code2, '0', '9'))
                        {
                            work = code2 - '0';
                        }
                        else if (InRange(code2, 'A', 'F'))
                        {
                            work = code2 - 'A' + 10;
                        }
                        else if (InRange(code2, 'a', 'f'))
                        {
                            work = code2 - 'a' + 10;
                        }
                        num <<= 4;
                        num += work;
                    }
                }
                else
                {
                    try
                    {
                        num = int.Parse(str.Substring(str_ptr, idx - str_ptr));
                    }
                    catch (Exception)
                    {
                        num = 0;
                    }
                }
                app.str_num_idx = idx + 1;
                app.str_end_cod = code;
                app.msg_num[app.msg_num_cnt] = num;
                app.msg_num_cnt += 1;
                if (code == ',')
                {
                    str_ptr = idx + 1;
                }
                else
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Reads one number starting at idx. It skips a leading '+', takes an apostrophe or a "0x"
    /// prefix as hex, and stops at any character in end. The return value is the integer part; any
    /// fraction is left in str_num_dec over str_num_car. Without a terminator it returns 0 and
    /// leaves str_end_cod as '\0'.
    /// </summary>
    int str_num_get(GameLib app, string str, int idx, string end)
    {
        string temp_str;
        int i;
        int str_ptr;
        int len;
        int endslen;
        int cnt;
        int num;
        int work;
        int int_part;
        char code;
        char code2;
        len = str.Length;
        endslen = end.Length;
        if (idx < len && str[idx] == '+')
        {
            idx += 1;
        }
        str_ptr = idx;
        app.str_end_cod = '\0';
        int_part = 0;
        app.str_num_dec = 0;
        app.str_num_car = 10;
        // str_ptr is set before the apostrophe is skipped, so the hex loop also sees the
        // apostrophe. Like any non-hex character, it adds a 0 digit.
        if (idx < len && str[idx] == '\'')
        {
            app.str_num_car = 16;
            idx += 1;
        }
        for (; idx < len; idx += 1)
        {
            code = str[idx];
            for (i = 0; i < endslen; i += 1)
            {
                if (code != end[i] && code != '.')
                {
                    continue;
                }
                temp_str = str.Substring(str_ptr, 2);
                if (temp_str == "0x" || app.str_num_car == 16)
                {
                    app.str_num_car = 16;
                    num = 0;
                    cnt = str_ptr;
                    for (; cnt < idx; cnt += 1)
                    {
                        work = 0;
                        code2 = str[cnt];
                        if (InRange(code2, '0', '9'))
                        {
                            work = code2 - '0';
                        }
                        else if (InRange(code2, 'A', 'F'))
                        {
                            work = code2 - 'A' + 10;
                        }
                        else if (InRange(code2, 'a', 'f'))
                        {
                            work = code2 - 'a' + 10;
                        }
                        num <<= 4;
                        num += work;
                    }
                }
                else
                {
                    try
                    {
                        num = int.Parse(str.Substring(str_ptr, idx - str_ptr));
                    }
                    catch (Exception)
                    {
                        num = 0;
                    }
                }
                // A '.' saves the integer part and restarts the digit start after it. The break
                // leaves only the terminator loop, and scanning goes on toward the real
                // terminator.
                if (code == '.')
                {
                    int_part = num;
                    str_ptr = idx + 1;
                    app.str_num_dec = 1;
                    break;
                }
                // After a '.', the fraction digits become str_num_dec and str_num_car becomes the
                // base raised to their count. For example, "3.25;" returns 3 with dec 25 and car
                // 100, so the value is 3 + 25/100.
                if (app.str_num_dec != 0)
                {
                    app.str_num_dec = num;
                    num = int_part;
                    int_part = app.str_num_car;
                    cnt = str_ptr + 1;
                    for (; cnt < idx; cnt += 1)
                    {
                        int_part *= app.str_num_car;
                    }
                    app.str_num_car = int_part;
                }
                app.str_num_idx = idx + 1;
                app.str_end_cod = code;
                return num;
            }
        }
        return 0;
    }

    /// <summary>
    /// Inclusive range test on character codes.
    /// </summary>
    bool InRange(char code, char a, char b)
    {
        return (a <= code && code <= b);
    }

    void code_string_draw(GameLib app, string str, int x, int y, int col, int cen, int bold)
    {
        // Wait mode 4 suppresses drawing completely.
        if (app.scr_msg_wait == 4)
        {
            return;
        }
        // Outside shop messages and wait mode 2, the drawn text is kept in now_scr_msg for line
        // scr_keep_msg_idx2. The text is appended only when the running count for that line has
        // reached the stored length, and the count grows by the string length on every call.
        if (app.scr_msg_shop_msg_flg == 0 && app.scr_msg_wait != 2)
        {
            if (app.scr_keep_msg_idx2 < app.now_scr_msg.Length)
            {
                if (app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] >= app.now_scr_msg[(int)app.scr_keep_msg_idx2].Length)
                {
                    app.now_scr_msg[(int)app.scr_keep_msg_idx2] += str;
                }
                app.scr_keep_msg_line[(int)app.scr_keep_msg_idx2] += str.Length;
            }
        }
        // Colours 3 and 2 override the bold argument with 3 and 4. Bold 0 draws plain text. Bold
        // 2, 3 and 4 use drawString_sub modes 5 or 4 (centred or not) after setHutiColor, and bold
        // 2 also replaces the main colour. Any other bold value uses modes 3 or 2.
        __setColor(app, col_tbl[col]);
        if (col == 3)
        {
            bold = 3;
        }
        else if (col == 2)
        {
            bold = 4;
        }
        if (bold == 0)
        {
            if (cen != 0)
            {
                drawStringCenter(str, x, y);
            }
            else
            {
                _drawString(str, x, y);
            }
        }
        else if (bold == 2 || bold == 3 || bold == 4)
        {
            if (bold == 2)
            {
                __setColor(app, 16773542);
            }
            if (bold == 3)
            {
                setHutiColor(app, 0);
            }
            else if (bold == 4)
            {
                setHutiColor(app, 0);
            }
            else
            {
                setHutiColor(app, 16738052);
            }
            if (cen != 0)
            {
                drawString_sub(app, str, x, y, 5);
            }
            else
            {
                drawString_sub(app, str, x, y, 4);
            }
        }
        else if (cen != 0)
        {
            drawString_sub(app, str, x, y, 3);
        }
        else
        {
            drawString_sub(app, str, x, y, 2);
        }
    }

    /// <summary>
    /// Slot i matches make entry i, and makFlgIdx[i] is a byte-code offset, where 0 means the
    /// character should not exist. An existing character whose entry is 0 is removed. A missing
    /// character with a non-zero entry is created from the record. Characters already in the wanted
    /// state are left alone.
    /// </summary>
    void char_make_ctrl(GameLib app)
    {
        app.eveChrCnt = app.makFlgCnt;
        int i = 0;
        while (i < app.eveChrCnt)
        {
            int j = app.makFlgIdx[i];
            sbyte ch_idx = (sbyte)i;
            if ((app.gchr_flg[ch_idx] & 1) != 0)
            {
                if (j == 0)
                {
                    // Removal clears the hit area at the old position and asks for a map redraw.
                    // Type 12 characters also update their mini-map area, and move type 5
                    // characters free their fixed floor.
                    app.gchr_flg[ch_idx] = 0;
                    set_hit_atr(app, app.gchr_old_x[ch_idx], app.gchr_old_y[ch_idx]
                        , app.gchr_atr_size_x[ch_idx], app.gchr_atr_size_y[ch_idx], false);
                    app.map_rewrite_flg = 1;
                    if (app.gchr_char_type[ch_idx] == 12)
                    {
                        mini_map_point_set(app, app.gchr_x[ch_idx], app.gchr_y[ch_idx]
                            , app.gchr_atr_size_x[ch_idx], app.gchr_atr_size_y[ch_idx], 1);
                    }
                    if (app.gchr_move_type[ch_idx] == 5)
                    {
                        kotei_flo_free(app, ch_idx);
                    }
                }
            }
            else if (j != 0)
            {
                // The byte at offset 3 holds two 4-bit values: 0x23, for example, gives 2 from the
                // high nibble and 3 from the low nibble. The remaining record bytes follow as
                // gchr_Chara arguments; bytes 13 and 14 are passed in swapped order.
                int muki = (sbyte)get_byte_code(app, j + 3);
                gchr_Chara(app, i, (short)get_byte_code(app, j + 4), (short)get_byte_code(app, j + 5), (sbyte)get_byte_code(app, j + 1), (sbyte)get_byte_code(app, j + 2), (sbyte)(muki >> 4 & 0x0F), (sbyte)(muki & 0x0F), (short)get_byte_code(app, j + 6), (short)get_byte_code(app, j + 7), (short)get_byte_code(app, j + 8), (short)get_byte_code(app, j + 9), (short)get_byte_code(app, j + 10), (sbyte)get_byte_code(app, j + 11), (sbyte)get_byte_code(app, j + 12), (sbyte)get_byte_code(app, j + 14), (short)get_byte_code(app, j + 13), (sbyte)get_byte_code(app, j + 15));
            }
            i += 1;
        }
        // The warp, sub-character and sub-object passes run only when at least one event character
        // entry exists.
        app.con_mst_flg = 0;
        if (app.eveChrCnt > 0)
        {
            worp_make_ctrl(app);
            sub_mst_make_ctrl(app);
            sub_obj_make_ctrl(app);
        }
    }

    /// <summary>
    /// Works like char_make_ctrl for the first makWorpCnt warp slots. Positions and sizes are
    /// stored as cells times 60. The map's own warps are added after them. worp_chr_cnt is reset
    /// from makWorpCnt on each call, so the addition at the end does not build up.
    /// </summary>
    void worp_make_ctrl(GameLib app)
    {
        int j;
        int w;
        int h;
        int GX;
        int GY;
        app.worp_chr_cnt = app.makWorpCnt;
        int i = 0;
        while (i < app.worp_chr_cnt)
        {
            j = app.makWorpIdx[i];
            if (app.worp_flg[i] != 0)
            {
                if (j == 0)
                {
                    app.worp_flg[i] = 0;
                    mini_map_point_set(app, app.worp_x[i], app.worp_y[i]
                        , app.worp_atr_size_x[i], app.worp_atr_size_y[i], 1);
                    if (app.worp_image_num[i] != 0)
                    {
                        app.map_rewrite_flg = 1;
                    }
                }
            }
            else if (j != 0)
            {
                GX = get_byte_code(app, j + 4);
                GY = get_byte_code(app, j + 5);
                app.worp_flg[i] = 1;
                app.worp_x[i] = (short)(GX * 60);
                app.worp_y[i] = (short)(GY * 60);
                app.worp_image_num[i] = (sbyte)get_byte_code(app, j + 1);
                app.worp_muki[i] = (sbyte)get_byte_code(app, j + 2);
                app.worp_height[i] = (sbyte)(app.map_dat_height[GX][GY] & 0x0F);
                app.worp_atr_size_x[i] = (short)(get_byte_code(app, j + 6) * 60);
                app.worp_atr_size_y[i] = (short)(get_byte_code(app, j + 7) * 60);
                // The offset is half of (size - 1) cells, floored to a whole cell and never below
                // 0. For example, size 4 gives 3*60/2 = 90, which becomes 60, and sizes 0 and 1
                // give 0.
                w = (get_byte_code(app, j + 12) - 1) * 60 / 2;
                h = (get_byte_code(app, j + 13) - 1) * 60 / 2;
                if (w < 0)
                {
                    w = 0;
                }
                if (h < 0)
                {
                    h = 0;
                }
                w -= w % 60;
                h -= h % 60;
                app.worp_para[i][0] = get_byte_code(app, j + 8) * 60 + w;
                app.worp_para[i][1] = get_byte_code(app, j + 9) * 60 + h;
                app.worp_para[i][2] = (sbyte)get_byte_code(app, j + 10);
                app.worp_para[i][3] = (sbyte)get_byte_code(app, j + 11);
                // A fourth parameter of -49 makes the warp use three parameters instead of four.
                if (app.worp_para[i][3] == -49)
                {
                    app.worp_para_cnt[i] = 3;
                }
                else
                {
                    app.worp_para_cnt[i] = 4;
                }
                app.worp_map_name[i] = (sbyte)get_byte_code(app, j + 14);
                app.worp_bit_num[i] = (sbyte)get_byte_code(app, j + 15);
                // Only warps with a non-zero bit number mark the mini map when created.
                if (app.worp_bit_num[i] != 0)
                {
                    mini_map_point_set(app, app.worp_x[i], app.worp_y[i]
                        , app.worp_atr_size_x[i], app.worp_atr_size_y[i], 2);
                }
            }
            i += 1;
        }
        // Map warps are written once per map while map_worp_make_flg is 0. They go into the slots
        // right after the script warps with flag 8. Masking with 0xff reads the coordinates as 0
        // to 255 before scaling them by map_cel_size.
        if (app.map_worp_make_flg == 0)
        {
            j = app.worp_chr_cnt;
            i = 0;
            while (i < app.map_worp_cnt)
            {
                app.worp_flg[j] = 8;
                app.worp_x[j] = (short)((app.map_worp[i][0] & 0xff) * app.map_cel_size);
                app.worp_y[j] = (short)((app.map_worp[i][1] & 0xff) * app.map_cel_size);
                app.worp_image_num[j] = 0;
                app.worp_muki[j] = app.map_worp[i][2];
                app.worp_height[j] = app.map_worp[i][5];
                app.worp_atr_size_x[j] = (short)(app.map_worp[i][3] * 60);
                app.worp_atr_size_y[j] = (short)(app.map_worp[i][4] * 60);
                w = (app.map_worp[i][9] - 1) * 60 / 2;
                h = (app.map_worp[i][10] - 1) * 60 / 2;
                if (w < 0)
                    w = 0;
                if (h < 0)
                    h = 0;
                w -= w % 60;
                h -= h % 60;
                app.worp_para[j][0] = (app.map_worp[i][6] & 0xff) * app.map_cel_size + w;
                app.worp_para[j][1] = (app.map_worp[i][7] & 0xff) * app.map_cel_size + h;
                app.worp_para[j][2] = app.map_worp[i][2];
                app.worp_para_cnt[j] = 3;
                app.worp_map_name[j] = (sbyte)0;
                app.worp_bit_num[j] = (sbyte)0;
                mini_map_point_set(app, app.worp_x[j], app.worp_y[j]
                    , app.worp_atr_size_x[j], app.worp_atr_size_y[j], 2);
                j += 1;
                i += 1;
            }
            app.map_worp_make_flg = 1;
        }
        // Runs on every call, so the loop count covers the map warps filled in earlier.
        app.worp_chr_cnt += app.map_worp_cnt;
    }

    /// <summary>
    /// Works on the slots starting at mst_chr_idx. An active, unparked character whose entry is 0
    /// is parked: flags 17 and 2, type 2, plus a map redraw. A non-zero entry rebuilds only a slot
    /// whose flg2 bit 2 shows it was parked, so a slot that was never parked is not created here.
    /// The last three gchr_Chara arguments are fixed at 0, -1 and 0.
    /// </summary>
    void sub_mst_make_ctrl(GameLib app)
    {
        app.mst_chr_cnt = app.makMstCnt;
        int i = 0;
        for (; i < app.mst_chr_cnt; i += 1)
        {
            int j = app.makMstIdx[i];
            int ch_idx = i + app.mst_chr_idx;
            if ((app.gchr_flg[ch_idx] & 1) != 0 && (app.gchr_flg2[ch_idx] & 2) == 0)
            {
                if (j == 0)
                {
                    app.gchr_flg[ch_idx] = 17;
                    app.gchr_flg2[ch_idx] = 2;
                    app.gchr_char_type[ch_idx] = 2;
                    app.map_rewrite_flg = 1;
                }
            }
            else if (j != 0 && (app.gchr_flg2[ch_idx] & 2) != 0)
            {
                app.gchr_flg[ch_idx] = 0;
                app.gchr_flg2[ch_idx] = 0;
                int muki = (sbyte)get_byte_code(app, j + 3);
                gchr_Chara(app, ch_idx, (short)get_byte_code(app, j + 4), (short)get_byte_code(app, j + 5), (sbyte)get_byte_code(app, j + 1), (sbyte)get_byte_code(app, j + 2), (sbyte)(muki >> 4 & 0x0F), (sbyte)(muki & 0x0F), (short)get_byte_code(app, j + 6), (short)get_byte_code(app, j + 7), (short)get_byte_code(app, j + 8), (short)get_byte_code(app, j + 9), (short)get_byte_code(app, j + 10), (sbyte)get_byte_code(app, j + 11), (sbyte)get_byte_code(app, j + 12), 0, -1, 0);
            }
        }
    }
}
