/*
 * Runs one update of the character selected by scr_hensu[1395] (app.plyIdx), all inside
 * gctrl_player_main. First, if any eat_keep entries are queued, it turns one of them into
 * code_put_work_str and scr_hensu values and returns. Otherwise it ticks the countdown fields kept
 * in app, and while any air_ship value is nonzero it only moves that offset and returns. When
 * gctrl_gchr_think returns 0 and the character has hp, it resolves falls, contact with other
 * characters after each finished step, button remapping, menus, partner switching and actions. It
 * then turns keys into a direction, steps with gctrl_gchr_move and checks the target's attribute
 * against the atrWlk limits. Every call that reaches the end runs a floor-damage check, and state
 * carries between calls in app and in gameSystem fields such as game_synch_timer, pinch_flg and
 * the quick-save counters.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns ret, which stays 0 on every path except the partner switch through ply_main_chg,
    /// where it becomes 10. Early returns leave the rest of the update, including the floor-damage
    /// check at the end, undone for that call.
    /// </summary>
    private int gctrl_player_main(GameLib app)  
    {  
        // Entries are read from index eat_keep_max - 1 and the count is decremented, so the queue
        // empties last-in first-out, one entry per call; a queue of three needs three calls before
        // normal control runs again.
        if(app.eat_keep_max != 0)
        {
            // Cleared first so that 1 survives only for an entry whose column 1 is negative.
            app.scr_hensu[1095] = 0;
            // Column 1 is a table index. When it is 0 or more, column 0 chooses the table: 0 picks
            // the item name tables and any other value picks the skill name tables. The japan flag
            // picks between the two tables of each pair.
            if(app.eat_keep_data[app.eat_keep_max - 1, 1] >= 0)
            {
                if(app.eat_keep_data[app.eat_keep_max - 1, 0] == 0)
                {
                    if(japan != false)
                    {
                        app.code_put_work_str[0] = item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                    else
                    {
                        app.code_put_work_str[0] = e_item_nam_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                }
                else
                {
                    if(japan != false)
                    {
                        app.code_put_work_str[0] = skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                    else
                    {
                        app.code_put_work_str[0] = e_skill_name_tbl[app.eat_keep_data[app.eat_keep_max - 1, 1]];
                    }
                }
            }
            else
            {
                // A negative index clears both work strings and raises scr_hensu[1095] to 1
                // instead of looking up a name.
                app.code_put_work_str[0] = string.Empty;
                app.code_put_work_str[1] = string.Empty;
                app.scr_hensu[1095] = 1;
            }

            // A code goes into scr_hensu[3] and scr_hensu[0] is set to 1. The same pair of writes
            // recurs below wherever control is handed off, for example at 270, 318, 460, 924 and
            // 935.
            app.eve_chr_num = 0;
            app.scr_hensu[3] = KEY_DIR_26;
            app.scr_hensu[0] = 1;
            app.eat_keep_max--;
            return 0;
        }
        bool flag;
        int ret;
        int srp_move;
        int cur_chr;
        int act_chr;
        int mov_add;
        int act_no;
        sbyte slide_flg, slip_flg, hole_flg;
        sbyte on_flo_flg = 0;
        hole_flg = 0;
        slip_flg = 0;
        slide_flg = 0;
        // Both start at -1, meaning none. Later code also uses -2 in cur_chr to record that an
        // action was started, which keeps the normal control block at 548 from running.
        act_chr = cur_chr = -1;
        ret = 0;
        srp_move = 0;
        // game_synch_timer grows by one on every call that gets past the queue, and is compared
        // with game_synch_timer_old at 583.
        game_synch_timer++;
        app.map_top_obj_wind = 0;
        app.dmg_yuka_chk = 0;
        if(old_select_out_flg > 0)
        {
            old_select_out_flg = 0;
        }
        // Select is tracked with a flag and a capped counter. mag_trg_flg is raised on the call
        // where the select trigger appears, and on the first later call where select is neither
        // triggered nor held it is cleared and mag_trg_cnt goes up by one. The count stops at 2,
        // so after three press-and-release cycles it still reads 2.
        if(((app.joyTrg | app.joy) & _KEY_DIR_SELECT) == 0L)
        {
            if(mag_trg_flg != 0)
            {
                mag_trg_flg = 0;
                mag_trg_cnt++;
                if(mag_trg_cnt > 1)
                {
                    mag_trg_cnt = 2;
                }
            }
        }
        else
        {
            if((app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                mag_trg_flg = 1;
            }
        }
        // chg_key_flgw is a countdown that 791, 822 and 876 load with 7 or 5. While it is positive
        // it only counts down; a negative value clears it and chg_key_flg at once. When it is 0,
        // chg_key_flg is cleared only once both chg_not_cnt and last_sepa_cnt have also run down
        // to 0.
        if(app.chg_key_flgw == 0L)
        {
            if(app.chg_not_cnt == 0 && app.last_sepa_cnt == 0)
            {
                app.chg_key_flg = 0L;
            }
        }
        else
        {
            if(app.chg_key_flgw > 0L)
            {
                app.chg_key_flgw--;
            }
            else
            {
                app.chg_key_flgw = 0L;
                app.chg_key_flg = 0L;
            }
        }
        // now_mov_flg counts down to 0, and any negative value is clamped to 0. The collision wait
        // at 1295 reads it to pick a hit_wait of 1.
        if(app.now_mov_flg > 0)
        {
            app.now_mov_flg--;
        }
        else
        {
            app.now_mov_flg = 0;
        }
        if(app.first_suberi_flg > 0)
        {
            app.first_suberi_flg--;
        }
        // chr_ind_spd is cleared on every call, so the partner step at 1455 runs only when
        // something during this call sets a nonzero value.
        app.chr_ind_spd = 0;
        app.move_masu_flg = 0;
        // move_masu_flg becomes 2 only when scr_hensu[1394] has both bits 2 and 128 set. This is
        // the same pair tested at 1002 and 1407, where the partner ply_sub_num is moved with the
        // same direction and speed.
        if((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0)
        {
            app.move_masu_flg = 2;
        }
        if((app.joy & _KEY_DIR_SELECT) == 0L)
        {
            app.select_cnt = 0;
        }
        // This is a short countdown. Values 1 and 2 wipe joy and joyTrg and step forward. Value 3
        // wipes them again, opens the dialog in the selected language and steps to 4. On the next
        // call, 4 resets to 0. Starting from 1, input is swallowed for three calls, the dialog
        // opens on the third and the flag is 0 by the fourth.
        if(app.not_worp_dialog_flg != 0)
        {
            if(app.not_worp_dialog_flg < 4)
            {
                if(app.not_worp_dialog_flg < 3)
                {
                    app.joy = app.joyTrg = 0L;
                    app.not_worp_dialog_flg++;
                }
                else if(app.not_worp_dialog_flg == 3)
                {
                    app.joy = app.joyTrg = 0L;
                    app.not_worp_dialog_flg++;
                    if(japan != false)
                    {
                        dialog(app, "この先は、物を持ち上げている状態では進めません！");
                    }
                    else
                    {
                        dialog(app, "It is not possible to pass here\n when carrying something. ");
                    }
                }
            }
            else
            {
                app.not_worp_dialog_flg = 0;
            }
        }
        app.map_rewrite_flg = 1;
        // last_sepa_cnt counts down to 0. It blocks the partner toggle at 774 and the switch at
        // 818 until it reaches 0, and while it is nonzero chg_key_flg is kept.
        if(app.last_sepa_cnt > 0)
        {
            app.last_sepa_cnt--;
        }
        if(app.ply_next_pos_wait > 0)
        {
            app.ply_next_pos_wait--;
        }
        // The active index is reloaded from scr_hensu[1395] every call, so all gchr_* lookups for
        // the player below follow whatever that slot holds right now.
        app.plyIdx = (sbyte)app.scr_hensu[1395];
        mov_add = KEY_DIR_3;
        // cur_mov_spd starts from town_in_flg and is forced to 1 when chk_ply_spc is nonzero for
        // mode 0 or 4. It is read only at 1451, where 0 lets a select press raise magTrg.
        int cur_mov_spd = app.town_in_flg;
        if(chk_ply_spc(app, app.plyIdx, 0) != 0 || chk_ply_spc(app, app.plyIdx, 4) != 0)
        {
            cur_mov_spd = 1;
        }
        // Two early exits. One happens when move_play_chk reports true. The other happens when a
        // move_aft_eve is pending while move_chr_cnt is 1 and scr_msg_wait is 3. Both skip
        // everything else, including the timers further down.
        if(move_play_chk(app, app.plyIdx))
        {
            return ret;
        }
        if(app.move_aft_eve != -1 && app.move_chr_cnt == 1 && app.scr_msg_wait == 3)
        {
            return ret;
        }
        if(app.scr_flg[59] != 0)
        {
            app.scr_flg[59] = 0;
        }
        // This is a one-shot lookup of the character under the player's position, using mode 4. If
        // the hit is the worp character, its worp_hit_idx is stored and the search is repeated
        // with gctrl_chr_idx_search_sub to find another character there. A hit is stored in
        // now_hit_chr_num, so the contact filter at 407 to 425 will not fire it again while the
        // player stays on it.
        if(app.ply_atr_now_eve_set_flg)
        {
            int hit_idx = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            if(hit_idx == app.worp_chr_idx)
            {
                app.now_hit_worp_idx = (short)app.worp_hit_idx;
                hit_idx = gctrl_chr_idx_search_sub(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4, 1);
            }
            if(hit_idx >= 0)
            {
                app.now_hit_chr_num = (short)hit_idx;
                app.makParCnt = 0;
            }
            app.ply_atr_now_eve_set_flg = false;
        }
        // While any of the three airship values is nonzero, this branch owns the whole call and
        // returns. The shift keys are cleared, the position is pulled toward the x and y targets,
        // and once neither target remains, air_ship_ofy is advanced. A target of 0 means no
        // target, so coordinate 0 cannot be aimed at.
        if(app.air_ship_addy != 0 || app.air_ship_obj_x != 0 || app.air_ship_obj_y != 0)
        {
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if(app.air_ship_obj_x != 0)
            {
                // The player moves KEY_DIR_3 per call toward air_ship_obj_x. When the remaining
                // distance is at most KEY_DIR_3, the position snaps to the target and the target
                // is cleared. A gap of 2.5 steps therefore takes two full steps and then a snap on
                // the third call.
                int vx = app.air_ship_obj_x - app.gchr_x[app.plyIdx];
                int vr = vx;
                int get_x;
                int get_add_x = KEY_DIR_3;
                if(vr < 0)
                {
                    vr *= -1;
                    get_add_x *= -1;
                }
                if(vr <= KEY_DIR_3)
                {
                    get_x = app.air_ship_obj_x;
                    app.air_ship_obj_x = 0;
                }
                else
                {
                    get_x = app.gchr_x[app.plyIdx] + get_add_x;
                }
                app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] = (short)get_x;
                // ply_fmov_x holds the same position multiplied by 65536, and it is rewritten
                // together with gchr_x and gchr_object_x so that all three agree.
                app.ply_fmov_x[app.plyIdx] = get_x * 65536;
            }

            if(app.air_ship_obj_y != 0)
            {
                int vx = app.air_ship_obj_y - app.gchr_y[app.plyIdx];
                int vr = vx;
                int get_y;
                int get_add_y = KEY_DIR_3;
                if(vr < 0)
                {
                    vr *= -1;
                    get_add_y *= -1;
                }
                if(vr <= KEY_DIR_3)
                {
                    get_y = app.air_ship_obj_y;
                    app.air_ship_obj_y = 0;
                }
                else
                {
                    get_y = app.gchr_y[app.plyIdx] + get_add_y;
                }
                app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] = (short)get_y;
                app.ply_fmov_y[app.plyIdx] = get_y * 65536;
            }
            // The offset is clamped to the range 0 to 96. Starting at 96 with the -12 set at 945,
            // it reaches 0 after 8 calls (96 - 12 * 8 = 0).
            if(app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0)
            {
                app.air_ship_ofy += app.air_ship_addy;
                if(app.air_ship_ofy <= 0)
                {
                    app.air_ship_ofy = 0;
                    // At 0, airship_oriru_chk decides the result. A return of 0 reloads
                    // air_ship_addy with KEY_DIR_0, so the offset keeps changing. Any other value
                    // stops the motion, turns the player to gchr_muki 3, copies the position into
                    // gchr_x[2] and scr_hensu[93] and [94], and restarts BGM and encounters.
                    int land_ok = airship_oriru_chk(app, 0);
                    if(land_ok == 0)
                    {
                        app.air_ship_addy = KEY_DIR_0;
                    }
                    else
                    {
                        app.air_ship_addy = 0;
                        // ply_old_x and ply_old_y are set to the current position, so the
                        // encounter check at 517, which compares against them, does not fire just
                        // for arriving here.
                        app.ply_old_x = app.gchr_x[app.plyIdx];
                        app.ply_old_y = app.gchr_y[app.plyIdx];
                        app.gchr_muki[app.plyIdx] = 3;
                        app.scr_hensu[3] = KEY_DIR_17;
                        app.scr_hensu[0] = 1;
                        app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                        app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                        map_bgm_req_set(app);
                        encounter_init(app);
                    }
                }
                else if(app.air_ship_ofy >= 96)
                {
                    app.air_ship_ofy = 96;
                    app.air_ship_addy = 0;
                    app.ply_old_x = app.gchr_x[app.plyIdx];
                    app.ply_old_y = app.gchr_y[app.plyIdx];
                }
            }
            return (ret);
        }
        // When bits 1024 and 2048 (3072) of the player's gchr_flg are both clear, sftKeyChg is set
        // to 2. sftKeyChg2 becomes 5 if scr_flg[138] is nonzero and 0 otherwise.
        if((app.gchr_flg[app.plyIdx] & 3072) == 0)
        {
            app.sftKeyChg = 2;
            app.sftKeyChg2 = 0;
            if(app.scr_flg[138] != 0)
            {
                app.sftKeyChg2 = 5;
            }
        }
        int mov_dir, mov_spd, mov_ret;
        sbyte face_muki = 0;
        int key_trg, key_hold, synch_diff;
        int old_x, old_y, cur_x, cur_y, old_spd, chk_spd, chk_dir, atr, hit_wait, png_idx, ptn_no;
        // Full control runs only when gctrl_gchr_think returns 0 and hp is above 0. Otherwise the
        // else branch at 1451 only records magTrg and moves the partner.
        if(gctrl_gchr_think(app, app.plyIdx, 1) == 0 && app.gchr_hp[app.plyIdx] > 0)
        {
            if(world_map_chk(app.scr_hensu[299]) == 0)
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            // -193 is the complement of 192, so this clears bits 64 and 128 of the player's flags.
            // 1203, 1440 and 1445 set the same two bits.
            if(app.ply_efe_cnt < 0)
            {
                app.gchr_flg[app.plyIdx] &= (-193);
            }
            // scr_flg[10] stores the index plus one, so 0 stays free.
            app.scr_flg[10] = (sbyte)(1 + app.plyIdx);
            // ply_fal_flg is reset here, so any nonzero value tested at 340 was set by map_fal_chk
            // or by code run after this line.
            app.ply_fal_flg = 0;
            // A pending iniMesFlg ends the call. 1 writes code 4. Any other nonzero value writes
            // KEY_DIR_10 and runs eve_msg_go_chk. The flag is cleared, so this happens once.
            if(app.iniMesFlg != 0)
            {
                if(app.iniMesFlg == 1)
                {
                    app.scr_hensu[3] = 4;
                }
                else
                {
                    app.scr_hensu[3] = KEY_DIR_10;
                    eve_msg_go_chk(app);
                }
                app.scr_hensu[0] = 1;
                app.iniMesFlg = 0;
                return (ret);
            }
            // A positive distance from mov_flo_dis_chk marks the player as on a moving floor.
            // on_flo_flg then blocks the action 9 start at 828 for this call.
            if(app.flo_idx_max > 0 && ply_status_chk(app, 2))
            {
                int flo_dis = mov_flo_dis_chk(app, app.plyIdx, 0, 0);
                if(flo_dis > 0)
                {
                    on_flo_flg = 1;
                    app.sftKeyChg2 = 0;
                }
            }
            // If map_fal_chk reports a hit and ply_fal_flg is set, the flag is promoted to 2, and
            // SYS_KEY_BUTTON_ON is added to scr_hensu[1394] unless bit 2 is set. Without the flag,
            // a negative floor distance sets hole_flg, which leads to action 11 at 546.
            if(map_fal_chk(app, app.plyIdx) != 0)
            {
                if(app.ply_fal_flg != 0)
                {
                    app.ply_fal_flg = 2;
                    if((app.scr_hensu[1394] & 2) == 0)
                    {
                        app.scr_hensu[1394] |= SYS_KEY_BUTTON_ON;
                    }
                }
                else if(mov_flo_dis_chk(app, app.plyIdx, 0, 0) < 0)
                {
                    hole_flg = 1;
                }
            }
            else if(app.ply_fal_flg != 0 || app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0)
            {
                int ofs_x = app.gchr_x[app.plyIdx] % KEY_DIR_3;
                int ofs_y = app.gchr_y[app.plyIdx] % KEY_DIR_3;
                if(ofs_x != 0)
                {
                    app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx] -= (short)ofs_x;
                }
                if(ofs_y != 0)
                {
                    app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx] -= (short)ofs_y;
                }
            }
            if(app.ply_slw_cnt[app.plyIdx] <= 0 && app.scr_flg[KEY_DIR_5] != 0)
            {
                app.scr_flg[2] = 0;
            }
            app.worpWalkOld = app.worpWalk;
            // This runs once for each completed step. It needs bit 4 in player_walk_end_flg and no
            // pushed character, and it clears the flag afterward so the next step must set it
            // again. worpWalk, when nonzero, counts down by one here.
            if(app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
            {
                if(app.worpWalk != 0)
                {
                    app.worpWalk--;
                }
                app.player_walk_end_flg = 0;
                if(app.gchr_hp[app.plyIdx] <= 0)
                {
                    return ret;
                }
                app.worp_on_flg = 0;
                // While ms_lock_cnt is positive, contact detection is skipped and cur_chr stays
                // -1.
                if(app.ms_lock_cnt > 0)
                {
                    cur_chr = -1;
                }
                else
                {
                    // talk_chk with mode 0 looks along gchr_move_muki. Only results above 0 are
                    // filtered. Characters of type 11 are kept only when scr_flg[KEY_DIR_25] is 2,
                    // all other types only when it is not 2, and gchr_move_type KEY_DIR_5 is
                    // always dropped.
                    cur_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 0);
                    if(cur_chr > 0)
                    {
                        if(app.scr_flg[KEY_DIR_25] != 2 && app.gchr_char_type[cur_chr] == 11)
                        {
                            cur_chr = -1;
                        }
                        else if(app.scr_flg[KEY_DIR_25] == 2 && app.gchr_char_type[cur_chr] != 11)
                        {
                            cur_chr = -1;
                        }
                        else if(app.gchr_move_type[cur_chr] == KEY_DIR_5)
                        {
                            cur_chr = -1;
                        }
                    }
                }
                // This keeps the character the player already stands on from firing again. A hit
                // on the worp character with the same worp_hit_idx is ignored, and a hit equal to
                // now_hit_chr_num is ignored. Example: after an event on character 7,
                // now_hit_chr_num is 7. Another step that still touches 7 is ignored, a step
                // touching nothing resets the record to -1, and stepping back onto 7 fires it
                // again.
                int hit_chr = cur_chr;
                if(cur_chr == app.worp_chr_idx)
                {
                    if(app.now_hit_worp_idx == app.worp_hit_idx)
                    {
                        cur_chr = -1;
                    }
                }
                else if(hit_chr < 0 || hit_chr != app.now_hit_chr_num)
                {
                    app.now_hit_worp_idx = -1;
                }
                if(cur_chr == app.now_hit_chr_num)
                {
                    cur_chr = -1;
                }
                else if(hit_chr < 0 || hit_chr != app.worp_chr_idx || app.now_hit_worp_idx != app.worp_hit_idx)
                {
                    app.now_hit_chr_num = -1;
                }
                // bk_talk_id holds the last character that fired. No contact clears it to -1 along
                // with makParCnt. When there is contact, a repeat of bk_talk_id, or a character
                // that swt_on_off_chr_chk links to it, is dropped, so staying in contact does not
                // re-fire.
                if(cur_chr < 0)
                {
                    app.bk_talk_id = cur_chr;
                    app.makParCnt = 0;
                }
                else
                {
                    app.scr_move_flg = 4;
                    if(cur_chr == app.bk_talk_id || swt_on_off_chr_chk(app, cur_chr, app.bk_talk_id) != 0)
                    {
                        cur_chr = -1;
                    }
                }
                if(cur_chr != -1 && cur_chr != app.bk_talk_id)
                {
                    app.bk_talk_id = cur_chr;
                    // A character with gchr_move_type 5 and an image other than 8 never starts an
                    // event. If its gchr_spd is positive, flo_ply_sub_flg is set to 2 instead.
                    if(app.gchr_move_type[cur_chr] == 5 && app.gchr_image_num[cur_chr] != 8)
                    {
                        if(app.gchr_spd[cur_chr] > 0)
                        {
                            app.flo_ply_sub_flg = 2;
                        }
                        cur_chr = app.bk_talk_id = -1;
                    }
                    else if(map_floor_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 2) != 0)
                    {
                        cur_chr = app.bk_talk_id = -1;
                    }
                    else
                    {
                        // scr_hensu[11] records who triggered. A gchr_move_type of KEY_DIR_4
                        // writes code 58 with the character index in scr_hensu[10]. Otherwise
                        // Scr_event_go_chk decides. On success, message input is locked and
                        // auto-walk is cleared, and every character except the worp character also
                        // gets scr_eve_move_suikomi_req. On failure, the contact is forgotten.
                        app.scr_hensu[11] = (short)app.plyIdx;
                        if(app.gchr_move_type[cur_chr] == KEY_DIR_4)
                        {
                            app.scr_hensu[10] = (short)cur_chr;
                            app.scr_hensu[3] = 58;
                            app.scr_hensu[0] = 1;
                        }
                        else if(Scr_event_go_chk(app, (short)cur_chr))
                        {
                            app.msg_next_lock = 1;
                            app.ply_plt_cnt = 0;
                            app.map_name_pha = 0;
                            app.jidou_muki = -1;
                            if(cur_chr != app.worp_chr_idx)
                            {
                                scr_eve_move_suikomi_req(app, cur_chr, app.plyIdx);
                            }
                        }
                        else
                        {
                            cur_chr = app.bk_talk_id = -1;
                        }
                    }
                }
                else if(app.ply_fal_flg == 2)
                {
                    if((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0)
                    {
                        ply_act_init(app, app.plyIdx, 9);
                        cur_chr = -2;
                    }
                }
                else
                {
                    // talk_chk mode 3 reads the attribute in the facing direction. Values up to
                    // atrWlk[3] take the first tier and values up to atrWlk[5] the second.
                    // atrWlk[3] is tested first, so a value within both limits takes the first
                    // tier. The collision probe at 1293 uses the same tiers.
                    int hit_atr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                    app.gchr_flg[app.plyIdx] &= (-32769);
                    if(hit_atr >= 0)
                    {
                        if(app.atrWlk[3] > 0 && hit_atr <= app.atrWlk[3])
                        {
                            // In the first tier, a player already marked with ply_fal_flg 1 starts
                            // action 9 only under the same scr_hensu[1394] bits as at 482.
                            // Otherwise action 11 starts, the same action a hole starts at 546.
                            if(app.ply_fal_flg == 1)
                            {
                                if((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0)
                                {
                                    ply_act_init(app, app.plyIdx, 9);
                                    cur_chr = -2;
                                }
                            }
                            else
                            {
                                ply_act_init(app, app.plyIdx, 11);
                                cur_chr = -2;
                            }
                        }
                        else if(app.atrWlk[5] > 0 && hit_atr <= app.atrWlk[5] && !spike_chk(app))
                        {
                            srip_spc_key_set(app);
                        }
                    }
                    // A random encounter is checked only when no action is running (ply_act_flg is
                    // -1) and the position differs from ply_old_x and ply_old_y.
                    if(app.ply_act_flg == -1)
                    {
                        if(app.ply_old_x != app.gchr_x[app.plyIdx] || app.ply_old_y != app.gchr_y[app.plyIdx])
                        {
                            encounter_chk(app);
                        }
                    }
                }
                // not_srip_cnt goes up once per finished step and wraps after exceeding 4, so
                // spc_key_set with mode 2 runs on every fifth step: counts 1, 2, 3, 4, then 5
                // resets to 0 and makes the call.
                app.not_srip_cnt++;
                if(app.not_srip_cnt > 4)
                {
                    app.not_srip_cnt = 0;
                    spc_key_set(app, 0L, 0, 2);
                }
                // The cobweb timer is checked at the centre of the attribute box, which is the
                // position plus half of each attribute size.
                int cen_x = app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2;
                int cen_y = app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx] / 2;
                cobweb_timer_chk(app, cen_x, cen_y);
                boots_ctrl(app);
            }
            // These three branches are exclusive. A trace state (bit KEY_DIR_SHARP of
            // scr_hensu[1394], or a sub-jump) only traces the partner, unless bit KEY_DIR_20 is
            // set. A hole starts action 11 at the current position. Normal control runs only when
            // no contact event or action started this call (cur_chr is still -1) and
            // map_effect_mode is 0.
            if((app.scr_hensu[1394] & KEY_DIR_SHARP) != 0 || app.ply_sub_jmp_flg != 0)
            {
                if((app.scr_hensu[1394] & KEY_DIR_20) == 0)
                {
                    ply_trace(app);
                    app.ply_buf_chk = 0;
                }
            }
            else if(hole_flg != 0)
            {
                app.chr_eve_pos_x = app.gchr_x[app.plyIdx];
                app.chr_eve_pos_y = app.gchr_y[app.plyIdx];
                ply_act_init(app, app.plyIdx, 11);
            }
            else if(cur_chr == -1 && app.map_effect_mode == 0)
            {
                // The previous talk target's gchr_talk_flg is reset before new targets are looked
                // up.
                if(app.gchr_talk_id != -1)
                {
                    app.gchr_talk_flg[app.gchr_talk_id] = -1;
                    app.gchr_talk_id = -1;
                }
                // The talk target is searched first along gchr_move_muki, then along gchr_muki
                // when nothing was found and ply_srp_cnt is 0. ship_btn_ctrl receives the found
                // target, or a separate probe in mode SYS_KEY_BUTTON_ON when there is none.
                cur_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], 1);
                if(app.ply_srp_cnt == 0 && cur_chr == -1)
                {
                    cur_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                }
                if(cur_chr == -1)
                {
                    ship_btn_ctrl(app, talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], 
                        app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON));
                }
                else
                {
                    ship_btn_ctrl(app, cur_chr);
                }
                // Read as gchr_think_cnt == 0 || (tnk_act_chk && pshChr == -1).
                if(app.gchr_think_cnt[app.plyIdx] == 0 || tnk_act_chk(app, app.plyIdx) && app.pshChr == -1)
                {
                    // While scr_msg_wait is 3 and move_lop_chr is set, a select press on that same
                    // character ends its loop. genFlg is set to 0, so no movement is processed
                    // this call.
                    if(app.move_lop_chr >= 0 && app.scr_msg_wait == 3 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                    {
                        cur_chr = chr_touch_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
                        if(cur_chr == app.move_lop_chr)
                        {
                            move_lop_end_set(app, app.move_lop_chr);
                        }
                        app.genFlg = 0;
                    }
                    else if(app.scr_msg_wait == 0 && app.play_lock_cnt == 0 && slide_flg == 0 && app.ply_efe_cnt < 0 && slip_flg == 0)
                    {
                        shared_data.sys_window_flg |= KEY_DIR_4;
                        // If more than one tick passed since this path last ran, the timer gets
                        // one extra tick. Example: old 10, one call skipped, so the timer is now
                        // 12. The difference is 2, the timer becomes 13, and old becomes 13.
                        synch_diff = (int)(game_synch_timer - game_synch_timer_old);
                        if(synch_diff > 1)
                        {
                            game_synch_timer++;
                        }
                        game_synch_timer_old = game_synch_timer;
                        app.genFlg = 0;
                        // 50331648 is bit 24 plus bit 25. Character 1 turns a press of either bit
                        // into _KEY_DIR_17 and clears ply_nor_skill_button. This must run before
                        // the block below, which removes bits 24 and 25 from the input words.
                        if(app.plyIdx == 1 && (app.joyTrg & 50331648L) != 0L && app.move_add_lock == 0)
                        {
                            app.ply_nor_skill_button = 0;
                            app.joyTrg |= _KEY_DIR_17;
                        }
                        // Two buttons, bits 24 and 25, are treated as one and turned into a short
                        // press or a long press. While either is held, both bits are removed from
                        // every input word and ply_up_cnt counts up. When ply_up_cnt reaches
                        // KEY_DIR_8 and scr_flg[KEY_DIR_25] is 0, bit 22 (4194304) is injected as
                        // a long press. If the button is released before that, or while
                        // scr_flg[KEY_DIR_25] blocks the long press, bit 24 is put back for member
                        // 0 only, as a short press.
                        if(app.sys_save[KEY_DIR_1] == 0)
                        {
                            // All four words are tested and stripped together. joyAdd and
                            // joyAddTrg are read again at 773 and 818, so leaving the bits in any
                            // of them would let the raw button through.
                            if((app.joy & 16777216L) != 0L || (app.joyTrg & 16777216L) != 0L || (app.joyAddTrg & 16777216L) != 0L || (app.joyAdd & 16777216L) != 0L)
                            {
                                app.joy &= (-50331649L);
                                app.joyTrg &= (-50331649L);
                                app.joyAddTrg &= (-50331649L);
                                app.joyAdd &= (-50331649L);
                                // The counter stops at KEY_DIR_8, so a long hold injects bit 22
                                // only once. A release after that resets the count without a short
                                // press.
                                if(app.ply_up_cnt < KEY_DIR_8)
                                {
                                    app.ply_up_cnt++;
                                    if(app.ply_up_cnt == KEY_DIR_8 && app.scr_flg[KEY_DIR_25] == 0)
                                    {
                                        app.joy |= 4194304L;
                                        app.joyTrg |= 4194304L;
                                        app.joyAddTrg |= 4194304L;
                                        app.joyAdd |= 4194304L;
                                    }
                                }
                            }
                            else if(app.ply_up_cnt > 0)
                            {
                                bool short_press = app.ply_up_cnt < KEY_DIR_8 || app.scr_flg[KEY_DIR_25] != 0;
                                app.ply_up_cnt = 0;
                                if(app.plyIdx == 0 && short_press)
                                {
                                    app.joyTrg |= 16777216L;
                                    app.joy |= 16777216L;
                                }
                            }
                        }
                        else
                        {
                            // With sys_save[KEY_DIR_1] nonzero there is no hold timing. Bit 24 is
                            // first stripped from every word. A bit-25 trigger then puts bit 24
                            // back into all four words, and otherwise a _KEY_DIR_14 trigger
                            // injects bit 22 into all four.
                            app.joy &= (-16777217L);
                            app.joyTrg &= (-16777217L);
                            app.joyAddTrg &= (-16777217L);
                            app.joyAdd &= (-16777217L);
                            if((app.joyTrg & 33554432L) != 0L)
                            {
                                app.joy |= 16777216L;
                                app.joyTrg |= 16777216L;
                                app.joyAddTrg |= 16777216L;
                                app.joyAdd |= 16777216L;
                            }
                            else if((app.joyTrg & _KEY_DIR_14) != 0L)
                            {
                                app.joy |= 4194304L;
                                app.joyTrg |= 4194304L;
                                app.joyAddTrg |= 4194304L;
                                app.joyAdd |= 4194304L;
                            }
                        }
                        // For character 0, a select trigger while bit KEY_DIR_0 of scr_hensu[1394]
                        // is set clears bit 1024 of joyTrg and adds bit 24. This turns the press
                        // into the bit-24 press handled at 877.
                        if(app.plyIdx == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && (app.scr_hensu[1394] & KEY_DIR_0) != 0)
                        {
                            app.joyTrg &= (-1025L);
                            app.joyTrg |= 16777216L;
                        }
                        // The mask 141557760 is the one compared at 818. Clearing it from joyTrg,
                        // joyAddTrg and joyAdd, while joy keeps its bits, blocks the switch and
                        // separate triggers. chg_not_cnt is loaded with 5 and decremented at 674
                        // in the same call, so after the condition ends, four more calls are
                        // blocked before triggers pass again.
                        if((app.scr_hensu[1394] & 76) != 0 || app.ply_act_flg == 3 || app.ply_act_flg == 2 || app.scr_flg[1402] != 0)
                        {
                            app.joyTrg &= (-141557761L);
                            app.joyAddTrg &= (-141557761L);
                            app.joyAdd &= (-141557761L);
                            app.chg_not_cnt = 5;
                        }
                        if(app.chg_not_cnt > 0)
                        {
                            app.joyTrg &= (-141557761L);
                            app.joyAddTrg &= (-141557761L);
                            app.joyAdd &= (-141557761L);
                        }
                        if(app.chg_not_cnt > 0)
                        {
                            app.chg_not_cnt--;
                        }
                        // menuKeyChk is set only when the player is fully idle: movKey and
                        // worpWalk are both 0 and no move key is held.
                        if(app.movKey == 0 && app.worpWalk == 0 && (app.joy & DEF_KEY_MOVE) == 0L)
                        {
                            shared_data.menuKeyChk = _KEY_DIR_SOFT1;
                        }
                        // When layer_zoom[1] is not 1, a trigger in the 17152 mask resets the zoom
                        // through efe_set and clears pinch_flg. Those trigger bits are then
                        // removed, so the branches below that react to joyTrg ignore this press.
                        if(layer_zoom[1] != 1f && (app.joyTrg & 17152L) != 0L)
                        {
                            efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                            pinch_flg = 0;
                            app.joyTrg &= (-17153L);
                        }
                        // The branches below are mutually exclusive and each needs movKey 0, so
                        // their order sets priority: first SOFT1, then _KEY_DIR_2, _KEY_DIR_21,
                        // the partner toggle, _KEY_DIR_MENU, bit 512, and finally switch, action
                        // or movement. Holding a higher key in joy without a fresh trigger still
                        // claims its branch, which does nothing and keeps lower branches from
                        // running.
                        if(app.movKey == 0 && ((app.joy & _KEY_DIR_SOFT1) != 0L || (app.joyTrg & _KEY_DIR_SOFT1) != 0L))
                        {
                            // This opens the menu. mnuFlg is set to KEY_DIR_20, position and
                            // gchr_muki are copied into scr_hensu[294], [295] and [1110], and
                            // every selection field is zeroed so the menu starts from its first
                            // entry. menu_act_time starts at -5.
                            if((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                                app.mnuFlg = KEY_DIR_20;
                                app.sftKeyChg2 = 0;
                                app.sftKeyChg = 0;
                                app.scr_hensu[7] = 1;
                                app.selMnu = 0;
                                sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                                app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                app.cur_col = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.show_skill_flg = 0;
                                app.show_chr_sel = 0;
                                app.sub_menu_flg = 0;
                                app.item_chg_flg = 0;
                                app.player_max = (sbyte)player_num_get(app);
                                app.map_name_pha = 0;
                                app.show_item_sel = 0;
                                app.show_quest_sel = 0;
                                app.jidou_muki = -1;
                                app.menu_act_time = -5;
                                app.sub_cock_draw_cancel_flg = 0;
                                if(japan != false)
                                {
                                    app.menu_title = "メニュー";
                                }
                                else
                                {
                                    app.menu_title = "Menu";
                                }
                                shared_data.key_spr_not_draw = 1;
                                cock_half_wait_init(app);
                                ply_next_pos_init(app);
                                sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                            }
                        }
                        else if(app.movKey == 0 && (app.joy & _KEY_DIR_2) != 0L)
                        {
                            // The _KEY_DIR_2 menu also needs scr_flg[KEY_DIR_3], scr_hensu[261]
                            // and btl_jump to be 0. It opens with mnuFlg KEY_DIR_SHARP at selMnu
                            // 9, with item, equipment and use selections cleared, and calls
                            // menu_save_init.
                            if((app.joyTrg & _KEY_DIR_2) != 0L && app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                                app.mnuFlg = KEY_DIR_SHARP;
                                app.sftKeyChg2 = 0;
                                app.scr_hensu[7] = 1;
                                app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
                                app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
                                app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
                                app.selMnu = 9;
                                app.selSys = 0;
                                app.player_max = (sbyte)player_num_get(app);
                                app.map_name_pha = 0;
                                app.itemIdxSta = 0;
                                app.itemIdx = 0;
                                app.show_stat_sel = 0;
                                app.show_chr = 0;
                                app.selGrp = 0;
                                app.selCurPos = -1;
                                app.selCurSubPos = -1;
                                app.item_use_mode = 0;
                                app.use_item_num = -1;
                                app.use_item_chr = -1;
                                app.selEqu = 0;
                                app.selUse = 0;
                                app.selSubMnu = 0;
                                app.jidou_muki = -1;
                                app.sub_cock_draw_cancel_flg = 0;
                                app.scut_save_flg = 1;
                                shared_data.key_spr_not_draw = 1;
                                cock_half_wait_init(app);
                                ply_next_pos_init(app);
                                menu_save_init(app);
                                app.sftKeyChg = 0;
                            }
                        }
                        else if(app.movKey == 0 && (app.joy & _KEY_DIR_21) != 0L)
                        {
                            if((app.joyTrg & _KEY_DIR_21) != 0L)
                            {
                                ply_next_pos_init(app);
                            }
                        }
                        else if(app.movKey == 0 && (app.scr_hensu[1394] & 1) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2 && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.ply_fal_flg != 2 && app.last_sepa_cnt == 0 && ((app.joyAddTrg | app.joyAdd) & 4194304L) == 4194304L)
                        {
                            // When bit 2 is set and the partner is closer than 60, bit 2 is
                            // cleared (-3 is the complement of 2), the partner's follow buffer is
                            // reset to the current position, and a sound plays. When bit 2 is
                            // clear, action 8 starts and the partner faces 3. Either way
                            // last_sepa_cnt 7 blocks a repeat for seven calls. Bit 2 set with a
                            // distance of 60 or more changes nothing except chg_key_flgw.
                            if((app.scr_hensu[1394] & 2) != 0 && chr_dis_get(app, app.plyIdx, app.ply_sub_num, 0) < 60)
                            {
                                app.scr_hensu[1394] &= (-3);
                                app.ply_sub_mov_flg = 0;
                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                                app.last_sepa_cnt = 7;
                                snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            else if((app.scr_hensu[1394] & 2) == 0)
                            {
                                ply_act_init(app, app.plyIdx, 8);
                                app.gchr_muki[app.ply_sub_num] = 3;
                                app.last_sepa_cnt = 7;
                                snd_req_sub(app, KEY_DIR_10, 1);
                            }
                            app.chg_key_flg = 0L;
                            app.chg_key_flgw = 7L;
                        }
                        else if(app.movKey == 0 && (app.joyTrg & _KEY_DIR_MENU) != 0L)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.magSelFlg = 1;
                            ply_efe_draw_clr(app);
                            app.map_name_pha = 0;
                            app.sftKeyChg = 3;
                            app.sftKeyChg2 = 0;
                            shared_data._selNum = -1;
                            shared_data.syswindow_key_on_wait = 1;
                            shared_data.sys_window_flg &= (-17);
                        }
                        else if(app.movKey == 0 && (app.joy & 512L) != 0L)
                        {
                            if((app.joyTrg & 512L) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                                efe_set(app, 14, 5, 0, 0, 0);
                                app.efe_end_next_pha = KEY_DIR_28;
                                app.bk_gamPha = app.gamPha;
                                app.jidou_muki = -1;
                            }
                        }
                        else
                        {
                            // The joyAddTrg bits within 141557760 must equal one of the three
                            // constants exactly, so extra bits in that mask reject the press.
                            // chg_key_flgw 5 then holds chg_key_flg for five calls.
                            if(app.movKey == 0 && app.worpWalk == 0 && app.last_sepa_cnt == 0 && ((app.joyAddTrg & 141557760L) == _KEY_DIR_8 || (app.joyAddTrg & 141557760L) == _KEY_DIR_9 ||
                                (app.joyAddTrg & 141557760L) == _KEY_DIR_15))
                            {
                                app.chg_key_flg = 0L;
                                app.chg_key_flgw = 5L;
                                if((app.scr_hensu[1394] & USER_KEY_BUTTON_MAX) == 0 && app.scr_hensu[269] >= 0 && app.scr_hensu[269] < 2
                                    && app.scr_hensu[270] >= 0 && app.scr_hensu[270] < 2 && app.scr_flg[1402] == 0)
                                {
                                    // A bit-22 trigger under the same scr_hensu[1394] bits as at
                                    // 482 starts action 9 unless the player is on a moving floor.
                                    // All four input words are then cleared so nothing else reacts
                                    // this call.
                                    if((app.joyTrg & 4194304L) != 0L && ((app.scr_hensu[1394] & 5) == 4 || (app.scr_hensu[1394] & 8) != 0))
                                    {
                                        if(on_flo_flg == 0)
                                        {
                                            app.last_sepa_cnt = 6;
                                            ply_act_init(app, app.plyIdx, 9);
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            app.joyTrg = app.joy = app.joyAdd
                                            = app.joyAddTrg = 0L;
                                        }
                                    }
                                    else if((app.scr_hensu[1394] & 1) == 0)
                                    {
                                        // Read as (plyIdx 0 && _KEY_DIR_9) || ((plyIdx 1 &&
                                        // _KEY_DIR_8) || _KEY_DIR_15). _KEY_DIR_15 switches from
                                        // either side. After ply_main_chg, a continue_flg of 2
                                        // sets last_sepa_cnt to KEY_DIR_8 and skips sp_chr_save.
                                        // ret becomes 10, the only nonzero return.
                                        if(app.plyIdx == 0 && (app.joyAddTrg & _KEY_DIR_9) != 0L || (app.plyIdx == 1 && (app.joyAddTrg & _KEY_DIR_8) != 0L || (app.joyAddTrg & _KEY_DIR_15) != 0L))
                                        {
                                            app.last_sepa_cnt = 6;
                                            ply_main_chg(app);
                                            if(app.continue_flg != 2)
                                            {
                                                sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
                                            }
                                            else
                                            {
                                                app.last_sepa_cnt = KEY_DIR_8;
                                            }
                                            app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = 0L;
                                            snd_req_sub(app, KEY_DIR_10, 1);
                                            ret = 10;
                                        }
                                    }
                                }
                            }
                            else if(app.movKey == 0 && ((app.joyTrg & 587202560L) != 0L || (app.joy & _KEY_DIR_SELECT) != 0L || (app.ply_next_talk_id != -1 &&
                                app.ply_next_talk_id == cur_chr && app.gchr_x[app.plyIdx] % 60 == 0
                                && app.gchr_y[app.plyIdx] % 60 == 0 || (app.magTrg != 0 || app.mag_atk_cnt != 0))))
                            {
                                // While zoomed, a press only resets the zoom and clears any
                                // pending next position.
                                if(layer_zoom[1] != 1f)
                                {
                                    efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                                    pinch_flg = 0;
                                    if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                    {
                                        ply_next_pos_init(app);
                                    }
                                }
                                else
                                {
                                    // genFlg 1 lets movement still run after the button unless an
                                    // event starts, which sets it back to 0 at 902.
                                    flag = false;
                                    app.genFlg = 1;
                                    app.chg_key_flg = 0L;
                                    app.chg_key_flgw = 5L;
                                    // A bit-24 trigger from character 0 targets the contact
                                    // character when its type is 3 or 8, or type 1 without flag
                                    // bit 8 and with gchr_dmg -1, and when gchr_weight % 10 is
                                    // above 0. A weight of 25 qualifies (remainder 5), 30 does not
                                    // (remainder 0), and a negative weight never does.
                                    if((app.joyTrg & 16777216L) != 0L)
                                    {
                                        if(cur_chr != -1 && app.plyIdx == 0)
                                        {
                                            if(app.gchr_char_type[cur_chr] == 3 || app.gchr_char_type[cur_chr] == 8 || (app.gchr_char_type[cur_chr] == 1 &&
                                                (app.gchr_flg[cur_chr] & 8) == 0 && app.gchr_dmg[cur_chr] == -1))
                                            {
                                                if(app.gchr_weight[cur_chr] % 10 > 0)
                                                {
                                                    act_chr = cur_chr;
                                                    flag = false;
                                                }
                                            }
                                        }
                                    }
                                    else if((app.joyNowTrg & _KEY_DIR_SELECT) != 0L || app.ply_next_talk_id
                                        != -1 && app.ply_next_talk_id == cur_chr)
                                    {
                                        app.jidou_muki = -1;
                                        if(cur_chr != -1 && app.scr_flg[KEY_DIR_25] == 0)
                                        {
                                            app.scr_hensu[11] = (short)app.plyIdx;
                                            // If Scr_event_go_chk starts the talk, movement stops
                                            // for this call and the player turns to face the
                                            // character. A talk_dir_chk result t gives gchr_muki
                                            // (t + 2) & 3: 1 becomes 3, and 3 becomes 1 since 5 &
                                            // 3 is 1. A result of -1 uses move_muki_get toward the
                                            // character, but only when move and facing directions
                                            // differ.
                                            flag = Scr_event_go_chk(app, (short)cur_chr);
                                            if(flag)
                                            {
                                                app.genFlg = 0;
                                                app.gchr_talk_id = cur_chr;
                                                app.gchr_talk_flg[cur_chr] = (sbyte)talk_dir_chk(app, cur_chr, app.plyIdx);
                                                if(app.gchr_talk_flg[cur_chr] != -1)
                                                {
                                                    app.gchr_muki[app.plyIdx] = (sbyte)(app.gchr_talk_flg[cur_chr] + 2 & 3);
                                                }
                                                else if(app.gchr_move_muki[app.plyIdx] != app.gchr_muki[app.plyIdx])
                                                {
                                                    sbyte talk_muki = move_muki_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[cur_chr], app.gchr_y[cur_chr]);
                                                    app.gchr_move_muki[app.plyIdx] = app.gchr_muki[app.plyIdx] = talk_muki;
                                                }
                                                app.map_name_pha = 0;
                                            }
                                        }
                                        else if(world_map_chk(app.scr_hensu[299]) == 0)
                                        {
                                            if(app.scr_flg[KEY_DIR_25] == 0)
                                            {
                                                cur_chr = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_move_muki[app.plyIdx], SYS_KEY_BUTTON_ON);
                                                if(cur_chr == 2 && app.scr_flg[58] != 0)
                                                {
                                                    app.scr_hensu[3] = KEY_DIR_16;
                                                    app.scr_hensu[0] = 1;
                                                    app.air_ship_ofy = 0;
                                                    app.air_ship_addy = KEY_DIR_0;
                                                    app.jidou_muki = -1;
                                                }
                                            }
                                            else if(app.scr_flg[KEY_DIR_25] == 1)
                                            {
                                                if(ship_oriru_chk(app) != 0)
                                                {
                                                    app.scr_hensu[3] = KEY_DIR_15;
                                                    app.scr_hensu[0] = 1;
                                                    app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                    app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                                    app.jidou_muki = -1;
                                                }
                                            }
                                            else if(app.scr_flg[KEY_DIR_25] == 2)
                                            {
                                                airship_ori_pos_hosei(app);
                                                app.air_ship_addy = -12;
                                                app.jidou_muki = -1;
                                            }
                                        }
                                    }
                                    // The action target is chosen in this order: ply_act_num when
                                    // positive, then a character picked at 877, then the partner
                                    // ply_sub_num. A bit-24 trigger starts ply_act_chk's action
                                    // only when it returns a positive action number, the player is
                                    // not character 1 and mag_atk_cnt is 0.
                                    if(!flag && app.ply_fal_flg != 2)
                                    {
                                        if(app.ply_act_num > 0)
                                        {
                                            act_chr = app.ply_act_num;
                                        }
                                        else if(act_chr < 0)
                                        {
                                            act_chr = app.ply_sub_num;
                                        }
                                        if((app.joyTrg & 16777216L) != 0L && app.plyIdx != 1 && app.mag_atk_cnt == 0)
                                        {
                                            if((act_no = ply_act_chk(app, act_chr)) > 0)
                                            {
                                                ply_act_init(app, act_chr, act_no);
                                            }
                                        }
                                        app.spCnt = 0;
                                    }
                                }
                            }
                            else if((app.gchr_flg[app.plyIdx] & SYS_KEY_BUTTON_MOVE_END) == 0)
                            {
                                app.genFlg = 1;
                                if(app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With the input path closed, movement is still evaluated. A quick save
                        // happens only when no slide, slip or movKey is active.
                        app.genFlg = 1;
                        if((app.gchr_flg[app.plyIdx] & 3072) == 0 && app.play_lock_cnt == 0)
                        {
                            if(slide_flg == 0 || app.ply_srp_cnt == 0)
                            {
                                if(slip_flg == 0 && app.movKey == 0 && app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                    }
                    // Speed starts at KEY_DIR_3. It is doubled when no partner lockstep is active,
                    // no worp walk, no script lock and no push is in progress, and speed_max_chk
                    // is nonzero. A nonzero scr_flg[KEY_DIR_25] replaces it with KEY_DIR_18, or
                    // with KEY_DIR_3 when its low byte is 1.
                    if(app.genFlg == 1)
                    {
                        app.gchr_think_cnt[app.plyIdx] = 0;
                        mov_dir = -1;
                        mov_spd = KEY_DIR_3;
                        if((app.scr_hensu[1394] & 2) == 0 || (app.scr_hensu[1394] & 128) == 0)
                        {
                            if(app.worpWalk == 0 && !Scr_lock_chk(app) && app.pshChr == -1 && speed_max_chk(app) != 0)
                            {
                                mov_spd *= 2;
                            }
                        }
                        if(app.scr_flg[KEY_DIR_25] != 0)
                        {
                            mov_spd = KEY_DIR_18;
                            if((app.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0)
                            {
                                mov_spd = KEY_DIR_18;
                            }
                            if((app.scr_flg[KEY_DIR_25] & 255) == 1)
                            {
                                mov_spd = KEY_DIR_3;
                            }
                        }
                        if(slide_flg == 0)
                        {
                            app.ply_srp_cnt = 0;
                        }
                        // During a worp walk the direction is forced to the current facing, and
                        // joy_wait is raised to at least 3.
                        if(app.worpWalk != 0)
                        {
                            mov_dir = app.gchr_muki[app.plyIdx];
                            if(app.joy_wait < 3L)
                            {
                                app.joy_wait = 3L;
                            }
                        }
                        else if(app.play_lock_cnt == 0)
                        {
                            if(slide_flg == 0 || app.ply_srp_cnt == 0)
                            {
                                // Direction is read from the keys only when nothing is sliding,
                                // movKey and pinch_flg are 0, and no bit of 13312 is held in joy.
                                if(slip_flg == 0 && app.movKey == 0 && pinch_flg == 0 && (app.joy & 13312L) == 0L)
                                {
                                    app.itemIdx = app.itemIdxSta = 0;
                                    app.player_walk_end_flg_bk = 0;
                                    chk_ply_spc_ctrl(app);
                                    shared_data.sys_window_flg |= KEY_DIR_4;
                                    if(app.sys_save[KEY_DIR_16] != 0)
                                    {
                                        // key_trg keeps only the move bits that are down now but
                                        // were not down last call. Example: last call 64, now 64 |
                                        // 1, so key_trg is 1. Without sys_save[KEY_DIR_16],
                                        // touch_pos_chg_key may rewrite it from touch input, and a
                                        // set next position cancels auto-walk.
                                        key_trg = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                    }
                                    else
                                    {
                                        key_trg = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                        touch_pos_chg_key(app, ref key_trg, mov_spd);
                                        if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                        {
                                            app.jidou_muki = -1;
                                        }
                                    }
                                    // Any move input while zoomed is discarded: joy is cleared and
                                    // the zoom reset replaces the step.
                                    if((key_trg != 0 || app.sys_save[KEY_DIR_16] == 0 && touch_pos_x[0] != -1) && layer_zoom[1] != 1f)
                                    {
                                        key_trg = 0;
                                        app.joy = 0L;
                                        efe_set(app, KEY_DIR_9, 3, 100, 0, 0);
                                        pinch_flg = 0;
                                        if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                                        {
                                            ply_next_pos_init(app);
                                        }
                                    }
                                    else if((key_trg & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
                                    {
                                        mov_dir = app.mov_vec;
                                    }
                                    else
                                    {
                                        // Pairs are tested first and use key_hold, which is bits
                                        // held since last call plus new bits. 128 + 1 gives 5, 128
                                        // + 8 gives 6, 64 + 1 gives 4 and 64 + 8 gives 7. Single
                                        // keys then use only new presses: 128 gives 2, 64 gives 0,
                                        // 1 gives 1 and 8 gives 3. After releasing one of two
                                        // keys, key_trg is 0, so the direction falls through to
                                        // key_vect_get at 1126.
                                        key_hold = (int)((app.mov_joy_old & app.joy | (long)key_trg) & DEF_KEY_MOVE);
                                        if((key_hold & 128L) != 0L && (key_hold & 1L) != 0L)
                                        {
                                            mov_dir = 5;
                                        }
                                        else if((key_hold & 128L) != 0L && (key_hold & 8L) != 0L)
                                        {
                                            mov_dir = 6;
                                        }
                                        else if((key_hold & 64L) != 0L && (key_hold & 1L) != 0L)
                                        {
                                            mov_dir = 4;
                                        }
                                        else if((key_hold & 64L) != 0L && (key_hold & 8L) != 0L)
                                        {
                                            mov_dir = 7;
                                        }
                                        else if((key_trg & 128L) != 0L)
                                        {
                                            mov_dir = 2;
                                        }
                                        else if((key_trg & 64L) != 0L)
                                        {
                                            mov_dir = 0;
                                        }
                                        else if((key_trg & 1L) != 0L)
                                        {
                                            mov_dir = 1;
                                        }
                                        else if((key_trg & 8L) != 0L)
                                        {
                                            mov_dir = 3;
                                        }
                                        // Quick-save timing: a chosen direction increments
                                        // game_q_save_flg and sets the wait to 1. The first idle
                                        // call then drops the wait to 0, and the next idle call,
                                        // with scr_hensu[261] at 0, saves in mode 3 and clears the
                                        // flag. Holding keys through 1067 bypasses this counter.
                                        if(mov_dir == -1)
                                        {
                                            if(game_q_save_wait > 0L)
                                            {
                                                game_q_save_wait--;
                                            }
                                            else if(game_q_save_flg > 0L && app.scr_hensu[261] == 0)
                                            {
                                                game_q_save_flg = 0L;
                                                game_save(app, now_get_game_time(app), 3);
                                            }
                                        }
                                        else
                                        {
                                            game_q_save_flg++;
                                            game_q_save_wait = 1L;
                                        }
                                    }
                                    if(mov_dir == -1)
                                    {
                                        mov_dir = key_vect_get(app.joy);
                                    }
                                    app.mov_joy_old = (int)app.joy;
                                    app.mov_vec = mov_dir;

                                }
                            }
                        }
                        // With sys_save[KEY_DIR_17] on and no key direction, the stored jidou_muki
                        // keeps the player moving. The many jidou_muki = -1 writes above stop it.
                        if(mov_dir == -1 && app.sys_save[KEY_DIR_17] != 0)
                        {
                            mov_dir = app.jidou_muki;
                        }
                        if(mov_dir >= 0)
                        {
                            if(app.scr_flg[KEY_DIR_4] != 0)
                            {
                                app.movKey = 1;
                            }
                            app.ply_srp_flg = 0;
                            app.move_btn_hide_cnt = 3;
                            // In falling state 2, values 4 to 7 drop by 4, so 5 becomes 1 and 6
                            // becomes 2. Both the falling and normal paths cancel the step when
                            // scr_hensu[3] is KEY_DIR_MENU or ply_ent_flg is set.
                            if(app.ply_fal_flg == 2)
                            {
                                if(mov_dir > 3)
                                {
                                    mov_dir -= 4;
                                }
                                if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                                {
                                    mov_dir = -1;
                                }
                            }
                            else if(app.scr_hensu[3] == KEY_DIR_MENU || app.ply_ent_flg != 0)
                            {
                                mov_dir = -1;
                            }
                            else if(app.gchr_move_muki[app.plyIdx] != mov_dir)
                            {
                                // gchr_muki only takes 0 to 3. Pair directions take the facing of
                                // their 64 or 128 key: 4 and 7 face 0, like 64 alone, and 5 and 6
                                // face 2, like 128 alone. When player_old_mov is 0, the turn uses
                                // up the input: no step is taken this call and movKey is cleared.
                                face_muki = (sbyte)mov_dir;
                                if(mov_dir > 3)
                                {
                                    switch(mov_dir)
                                    {
                                        case 4: 
                                            face_muki = 0;
                                            break;

                                        case 5: 
                                            face_muki = 2;
                                            break;

                                        case 6: 
                                            face_muki = 2;
                                            break;

                                        case 7: 
                                            face_muki = 0;
                                            break;

                                    }
                                }
                                app.ply_fmov_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = (sbyte)mov_dir;
                                app.gchr_muki[app.plyIdx] = face_muki;
                                if(player_old_mov == 0)
                                {
                                    mov_dir = -1;
                                    app.movKey = 0;
                                }
                            }
                            // When no next position is set, the chosen direction is stored for
                            // auto-walk. If the turn above used up the input, -1 is stored and
                            // auto-walk stops.
                            if(app.sys_save[KEY_DIR_17] != 0 && app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1)
                            {
                                app.jidou_muki = (sbyte)mov_dir;
                            }
                        }
                        else
                        {
                            // With no direction, motion continues only for movKey 1 or an active
                            // slide or slip. Bits 192 are set and srp_move makes 1461 count
                            // ply_srp_cnt down. A slide moves along gchr_move_muki at twice
                            // KEY_DIR_3 and corrects the facing unless it is the same as or
                            // opposite to that direction. mov_srp_chk returns the step, which is
                            // used as both add and speed.
                            if(app.movKey == 1 || (slide_flg != 0 && app.ply_srp_cnt > 0 || slip_flg != 0))
                            {
                                app.gchr_flg[app.plyIdx] |= 192;
                                srp_move = 1;
                                if(slide_flg != 0)
                                {
                                    mov_spd = KEY_DIR_3;
                                    mov_dir = app.gchr_move_muki[app.plyIdx];
                                    mov_spd *= 2;
                                    if(app.gchr_move_muki[app.plyIdx] <= 3)
                                    {
                                        sbyte rev_muki = (sbyte)(app.gchr_move_muki[app.plyIdx] + 2 & 3);
                                        if(app.gchr_muki[app.plyIdx] != app.gchr_move_muki[app.plyIdx] && app.gchr_muki[app.plyIdx] != rev_muki)
                                        {
                                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx];
                                        }
                                    }
                                }
                                else
                                {
                                    mov_dir = app.gchr_muki[app.plyIdx];
                                    mov_spd = KEY_DIR_3;
                                }
                                mov_add = mov_srp_chk(app, app.plyIdx, mov_spd, slide_flg != 0 ? 0 : 1);
                                mov_spd = mov_add;
                            }
                            // Step and jump counters are reset on every call without a chosen
                            // direction, whether or not the player keeps sliding.
                            app.gchr_stp_cnt[app.plyIdx] = 0;
                            app.ply_jmp_cnt = 0;
                        }
                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
                        if(mov_dir >= 0)
                        {
                            // Inside a cobweb, an even speed is halved and an odd speed is divided
                            // by three with integer division: 30 becomes 15, and 45 also becomes
                            // 15.
                            if(cobweb_ctrl_cnt > 0 && cobweb_speed_down_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]) != -1)
                            {
                                if(mov_spd / 2 * 2 == mov_spd)
                                {
                                    mov_spd /= 2;
                                }
                                else
                                {
                                    mov_spd /= 3;
                                }
                            }
                            // The walk-end flag is set to 1 before the move. Bit 4, which 371
                            // waits for, is not set here.
                            app.player_walk_end_flg = 1;
                            // The position is corrected only on normal ground. Falls and slides
                            // skip ply_pos_correct so their own motion is not snapped.
                            if(app.ply_fal_flg == 0 && slide_flg == 0)
                            {
                                ply_pos_correct(app, app.plyIdx, mov_spd);
                            }
                            // old_x and old_y keep the position before the move, so a blocked step
                            // can be rolled back.
                            old_x = app.gchr_x[app.plyIdx];
                            old_y = app.gchr_y[app.plyIdx];
                            app.move_add_muki = (sbyte)mov_dir;
                            mov_ret = gctrl_gchr_move(app, app.plyIdx, (sbyte)mov_dir, (short)mov_add, 0, mov_spd, 1);
                            if(mov_ret == 0)
                            {
                                // If the player did not move at all, spc_key_set runs with mode 4.
                                // A change in x stores the direction plus one in
                                // map_top_obj_wind_flg, so 0 stays free.
                                if(app.gchr_x[app.plyIdx] == old_x && app.gchr_y[app.plyIdx] == old_y)
                                {
                                    spc_key_set(app, 0L, 0, 4);
                                }
                                if(app.gchr_x[app.plyIdx] != old_x)
                                {
                                    app.map_top_obj_wind_flg = (sbyte)(mov_dir + 1);
                                }
                                // The attribute probe is skipped when scr_move_flg is nonzero; 433
                                // sets it to 4 when a contact is found.
                                if(app.scr_move_flg == 0)
                                {
                                    if(app.ply_fal_flg != 2 || app.ply_act_flg == 11)
                                    {
                                        // For the probe, gchr_x and gchr_y are set to the object
                                        // position and gchr_spd is overwritten: KEY_DIR_SC_DN for
                                        // move_add_muki 6 or 7, KEY_DIR_18 otherwise. gchr_spd is
                                        // restored from old_spd right after talk_chk. cur_x and
                                        // cur_y keep the moved position, which is restored when
                                        // the step is not blocked.
                                        old_spd = app.gchr_spd[app.plyIdx];
                                        cur_x = app.gchr_x[app.plyIdx];
                                        app.gchr_x[app.plyIdx] = app.gchr_object_x[app.plyIdx];
                                        cur_y = app.gchr_y[app.plyIdx];
                                        app.gchr_y[app.plyIdx] = app.gchr_object_y[app.plyIdx];
                                        chk_dir = mov_dir;
                                        switch(app.move_add_muki)
                                        {
                                            case 3:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)KEY_DIR_18;
                                                break;
                                            case 6:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)KEY_DIR_SC_DN;
                                                break;
                                            case 7:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)KEY_DIR_SC_DN;
                                                break;
                                            default:
                                                chk_spd = app.gchr_spd[app.plyIdx] = (short)KEY_DIR_18;
                                                break;

                                        }
                                        atr = talk_chk(app, app.plyIdx, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], (sbyte)chk_dir, 99);
                                        app.gchr_spd[app.plyIdx] = (short)old_spd;
                                        if(atr >= 0)
                                        {
                                            // In the blocking tier, the position and its
                                            // fixed-point copies return to old_x and old_y.
                                            // hit_wait is 1 when now_mov_flg is positive,
                                            // otherwise 6 or 7 by language, plus 10 if
                                            // spc_key_info is nonzero, and then doubled. Example:
                                            // English, no recent move and spc_key_info set gives
                                            // (7 + 10) * 2 = 34.
                                            if(app.atrWlk[3] > 0 && atr <= app.atrWlk[3])
                                            {
                                                if(app.now_mov_flg > 0)
                                                {
                                                    if(japan != false)
                                                    {
                                                        hit_wait = 1;
                                                    }
                                                    else
                                                    {
                                                        hit_wait = 1;
                                                    }
                                                }
                                                else if(japan != false)
                                                {
                                                    hit_wait = 6;
                                                }
                                                else
                                                {
                                                    hit_wait = 7;
                                                }
                                                if(spc_key_info(app) != 0)
                                                {
                                                    hit_wait += 10;
                                                }
                                                app.gchr_x[app.plyIdx] = (short)old_x;
                                                app.gchr_y[app.plyIdx] = (short)old_y;
                                                app.ply_fmov_x[app.plyIdx] = old_x * 65536;
                                                app.ply_fmov_y[app.plyIdx] = old_y * 65536;
                                                hit_wait *= 2;
                                                // ply_hit_mv_cnt goes up once per blocked call until
                                                // it reaches hit_wait. During that time a random
                                                // check, or the count passing 6, may run spc_key_set
                                                // or spc_key_chk, and the count drops by 10 (floored
                                                // at 0) if that clears the key state. With hit_wait
                                                // 12 and no drops, calls 1 to 12 count up and call
                                                // 13 takes the forced step.
                                                if(app.ply_hit_mv_cnt < hit_wait)
                                                {
                                                    app.ply_hit_mv_cnt++;
                                                    if(app.ply_hit_mv_cnt > KEY_DIR_0 && (NextRandom(app) & KEY_DIR_3) == 0)
                                                    {
                                                        if(spc_key_info(app) != 0)
                                                        {
                                                            spc_key_set(app, 0L, 0, 4);
                                                            if(spc_key_info(app) == 0)
                                                            {
                                                                app.ply_hit_mv_cnt -= 10;
                                                            }
                                                            if(app.ply_hit_mv_cnt < 0)
                                                            {
                                                                app.ply_hit_mv_cnt = 0;
                                                            }
                                                        }
                                                    }
                                                    else if(app.ply_hit_mv_cnt > 6 && spc_key_info(app) != 0)
                                                    {
                                                        spc_key_chk(app);
                                                        if(spc_key_info(app) == 0)
                                                        {
                                                            app.ply_hit_mv_cnt -= 10;
                                                        }
                                                        if(app.ply_hit_mv_cnt < 0)
                                                        {
                                                            app.ply_hit_mv_cnt = 0;
                                                        }
                                                    }
                                                    app.gchr_object_x[app.plyIdx] = (short)old_x;
                                                    app.gchr_object_y[app.plyIdx] = (short)old_y;
                                                }
                                                else
                                                {
                                                    // When the wait is over, a second gctrl_gchr_move
                                                    // pushes along chk_dir at twice chk_spd.
                                                    // move_masu_flg is forced to 1 during that call and
                                                    // restored afterward, and the counter restarts at 0.
                                                    app.gchr_object_x[app.plyIdx] = (short)old_x;
                                                    app.gchr_object_y[app.plyIdx] = (short)old_y;
                                                    int masu_flg_bk = app.move_masu_flg;
                                                    app.move_masu_flg = 1;
                                                    mov_ret = gctrl_gchr_move(app, app.plyIdx, (sbyte)chk_dir, 
                                                        (short)(chk_spd * 2), 0, KEY_DIR_3, 1);
                                                    app.move_masu_flg = masu_flg_bk;
                                                    app.ply_hit_mv_cnt = 0;
                                                }
                                            }
                                            else if(app.atrWlk[5] > 0 && atr <= app.atrWlk[5])
                                            {
                                                // In the second tier the step stands. spc_key_set
                                                // receives the held move keys with 8 and mode 1, but
                                                // only when no special key is active and spike_chk
                                                // is false.
                                                if(app.spc_key_on == 0 && !spike_chk(app))
                                                {
                                                    spc_key_set(app, app.joy & DEF_KEY_MOVE, 8, 1);
                                                }
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)cur_x;
                                                app.gchr_y[app.plyIdx] = (short)cur_y;
                                            }
                                            else
                                            {
                                                app.ply_hit_mv_cnt = 0;
                                                app.gchr_x[app.plyIdx] = (short)cur_x;
                                                app.gchr_y[app.plyIdx] = (short)cur_y;
                                            }
                                        }
                                        else
                                        {
                                            // With no attribute in front, the step stands and
                                            // mini_map_wait is reloaded with KEY_DIR_4.
                                            app.ply_hit_mv_cnt = 0;
                                            app.gchr_x[app.plyIdx] = (short)cur_x;
                                            app.gchr_y[app.plyIdx] = (short)cur_y;
                                            app.mini_map_wait = KEY_DIR_4;
                                        }
                                    }
                                    else
                                    {
                                        // Every moving call that does not hit the blocking tier
                                        // resets the counter, so the wait only counts blocked
                                        // moves that follow each other. Calls with no move leave
                                        // it unchanged.
                                        app.ply_hit_mv_cnt = 0;
                                    }
                                }
                                else
                                {
                                    app.ply_hit_mv_cnt = 0;
                                }
                            }
                            else
                            {
                                app.ply_hit_mv_cnt = 0;
                            }
                            // When the partner moves in lockstep (the same bits as at 123), it
                            // takes the identical direction, add and speed, then runs
                            // player_main_sub.
                            if((app.scr_hensu[1394] & 2) != 0 && (app.scr_hensu[1394] & 128) != 0)
                            {
                                gctrl_gchr_move(app, app.ply_sub_num, (sbyte)mov_dir, (short)mov_add, 0, mov_spd, 1);
                                player_main_sub(app, app.ply_sub_num);
                            }
                            // With SYS_KEY_BUTTON_ON set (added at 345 during a fall), the follow
                            // buffer is reset to the player's new object position.
                            if((app.scr_hensu[1394] & SYS_KEY_BUTTON_ON) != 0)
                            {
                                ply_buf_chg(app, app.gchr_object_x[app.plyIdx], app.gchr_object_y[app.plyIdx], 0);
                            }
                        }
                        // Read as (ply_nor_skill == 0 && button && plyIdx == 0) || (button &&
                        // plyIdx != 0). A positive ply_nor_skill_button counts down by one per
                        // moving-path call.
                        if(app.ply_nor_skill == 0 && app.ply_nor_skill_button != 0 && app.plyIdx == 0 || app.ply_nor_skill_button != 0 && app.plyIdx != 0)
                        {
                            if(app.ply_nor_skill_button > 0)
                            {
                                app.ply_nor_skill_button--;
                            }
                        }
                    }
                }
            }
            // magTrg is cleared after it has been read at 860. The else branch at 1453 sets it, so
            // it takes effect on the next call that reaches the input path.
            app.magTrg = 0;
            // The floor-damage check is armed only while the player is at rest, with position
            // equal to the object position, and no script lock, message wait or scr_hensu[304]
            // active.
            if(app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0 && 
                app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
            {
                app.dmg_yuka_chk = 2;
            }
            // When bits 2 and 4 of scr_hensu[1394] are both clear, the partner's 192 bits are
            // cleared. sub_idx and oth_idx are the two slots 0 and 1: ply_sub_num 1 gives sub 1
            // and other 0. If the other slot has flag bit 8, the partner gets bits 192 and copies
            // its facing. A slide or slip also sets 192 on the partner.
            if((app.scr_hensu[1394] & 6) == 0)
            {
                app.gchr_flg[app.ply_sub_num] &= (-193);
                int sub_idx = app.ply_sub_num & 1;
                int oth_idx = sub_idx + 1 & 1;
                if((app.gchr_flg[oth_idx] & 8) != 0)
                {
                    app.gchr_flg[sub_idx] |= 192;
                    app.gchr_muki[sub_idx] = app.gchr_muki[oth_idx];
                }
                if(app.ply_srp_cnt > 0 || slip_flg != 0)
                {
                    app.gchr_flg[app.ply_sub_num] |= 192;
                }
            }
        }
        else
        {
            // Outside full control, a select trigger after a finished walk sets magTrg, but only
            // when cur_mov_spd is 0. A nonzero chr_ind_spd moves the partner along chr_ind_muki at
            // that speed.
            if(cur_mov_spd == 0 && app.player_walk_end_flg != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
            {
                app.magTrg = 1;
            }
            if(app.chr_ind_spd != 0)
            {
                gctrl_gchr_move(app, app.ply_sub_num, app.chr_ind_muki, (short)app.chr_ind_spd, 0, app.chr_ind_spd, 1);
                player_main_sub(app, app.ply_sub_num);
            }
        }
        // ply_srp_cnt drops only on calls that continued a slide at 1204, so it counts slide steps
        // rather than calls.
        if(srp_move != 0 && app.ply_srp_cnt > 0)
        {
            app.ply_srp_cnt--;
        }
        if(app.dmg_yuka_chk != 0)
        {
            // The map pattern is sampled at the position plus KEY_DIR_18 on both axes. The row of
            // map_dmg_ptn_tbl for the current png_idx gives an inclusive pattern range, and -1 in
            // column 0 turns the check off.
            ptn_no = map_ptn_no_get(app, app.gchr_x[app.plyIdx] + KEY_DIR_18, app.gchr_y[app.plyIdx] + KEY_DIR_18);
            png_idx = gctrl_map_png_idx_get(app);
            if(map_dmg_ptn_tbl[png_idx, 0] != -1 && ptn_no >= map_dmg_ptn_tbl[png_idx, 0] && ptn_no <= map_dmg_ptn_tbl[png_idx, 1])
            {
                // The first check on a damaging pattern calls party_dmg. If that returns nonzero,
                // an effect plays and the pattern and cell are recorded, where the cell is (object
                // position + KEY_DIR_18) / 60: a sum of 150 gives cell 2. If party_dmg returns 0,
                // nothing is recorded and the next armed check tries again.
                if(app.yuka_dam_ptn == -1)
                {
                    if(party_dmg(app, -1, KEY_DIR_3, 14) != 0)
                    {
                        efe_set(app, 1, 1, 1, 2, 0);
                        app.yuka_dam_ptn = (short)ptn_no;
                        app.yuka_dam_posx = (short)((app.gchr_object_x[app.plyIdx] + KEY_DIR_18) / 60);
                        app.yuka_dam_posy = (short)((app.gchr_object_y[app.plyIdx] + KEY_DIR_18) / 60);
                    }
                }
                else if(app.yuka_dam_posx != (app.gchr_object_x[app.plyIdx] + KEY_DIR_18) / 60 ||
                    app.yuka_dam_posy != (app.gchr_object_y[app.plyIdx] + KEY_DIR_18) / 60)
                {
                    app.yuka_dam_posx = -1;
                    app.yuka_dam_posy = -1;
                    app.yuka_dam_ptn = -1;
                }
            }
            else
            {
                app.yuka_dam_ptn = -1;
                app.yuka_dam_posx = -1;
                app.yuka_dam_posy = -1;
            }
            // The check is cleared after each use, so it runs again only when 1431 arms it on a
            // later call.
            app.dmg_yuka_chk = 0;
        }
        return (ret);
    }
}
