public partial class gameSystem
{
    /// <summary>
    /// Scans map cells for a tile pattern and returns 1 on the first cell whose low byte of
    /// map_data equals ptn, else 0. Pixel coordinates are first turned into cell indices with
    /// map_cel_size. Columns always step by 2; in mode 0 rows step by 1, in any other mode by 2.
    /// Example: size_x 2, size_y 1 checks columns x and x+2 over rows y and y+1 in mode 0, but only
    /// row y otherwise. A size of 0 on either axis skips the scan and gives 0. Every scanned cell
    /// must lie inside map_data.
    /// </summary>
    int map_ptn_chk(gameSystem.GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode)
    {
        x /= app.map_cel_size;
        y /= app.map_cel_size;
        int a, b;
        if (mode == 0)
        {
            a = 0;
            for (; a < size_x * 2; a += 2)
            {
                b = 0;
                for (; b < size_y * 2; b++)
                {
                    // Only the low 8 bits are compared, so higher bits stored in a cell do not
                    // affect the match.
                    if ((app.map_data[x + a][y + b] & 0xff) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }
        else
        {
            a = 0;
            for (; a < size_x * 2; a += 2)
            {
                b = 0;
                for (; b < size_y * 2; b += 2)
                {
                    if ((app.map_data[x + a][y + b] & 0xff) == ptn)
                    {
                        return 1;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Finds the character the player can interact with and returns its index, or -1. Modes 0 and 3
    /// test the given spot itself; every other mode tests the spot 60 pixels ahead in direction
    /// muki. The chr_idx_search mode decides whether a match means box containment or nearness.
    /// </summary>
    int talk_chk(gameSystem.GameLib app, short x, short y, sbyte muki, int mode)
    {
        if (mode != 0 && mode != 3)
        {
            x = muki_pos_get(app, 0, x, muki, 60);
            y = muki_pos_get(app, 1, y, muki, 60);
        }
        // Outside modes 0, 3 and 5, a search happens only when hit_chk reports one of the 0xaa
        // bits at the spot.
        int a = hit_chk(app, x, y, 0, 0);
        if (mode == 0 || mode == 3 || mode == 5 || (a & 0xaa) != 0)
        {
            int b = chr_idx_search(app, app.plyIdx, x, y, mode);
            if (b != -1)
            {
                // The type set {2, 11, 9, 10, KEY_DIR_0} splits the result. Modes 0 and 3 accept
                // only characters inside that set. Other modes accept only characters outside it.
                // So one search never returns both kinds.
                if (mode != 0 && mode != 3 && app.gchr_char_type[b] != 2 && app.gchr_char_type[b] != 11 && app.gchr_char_type[b] != 9 && app.gchr_char_type[b] != 10 && app.gchr_char_type[b] != KEY_DIR_0 || (mode == 0 || mode == 3) && (app.gchr_char_type[b] == 2 || app.gchr_char_type[b] == 11 || app.gchr_char_type[b] == 9 || app.gchr_char_type[b] == 10 || app.gchr_char_type[b] == KEY_DIR_0))
                {
                    return b;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// True when the warp point lies less than 24 pixels before the position on each axis, or less
    /// than KEY_DIR_12 after it. The offset is warp minus position, so both bounds are exclusive.
    /// </summary>
    bool worp_hani_chk(gameSystem.GameLib app, int x, int y, int i)
    {
        int a = app.worp_x[i] - x;
        int b = app.worp_y[i] - y;
        if (a > -24 && a < KEY_DIR_12 && b > -24 && b < KEY_DIR_12)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests whether character num stands on an active warp. A type 1 character gets the warp's own
    /// index back. Any other allowed caller gets worp_chr_idx, with the hit warp kept in
    /// worp_hit_idx for worp_hit_para_set. Returns -1 when nothing matches.
    /// </summary>
    int worp_hit_chk(gameSystem.GameLib app, int num, short x, short y, int mode)
    {
        // Only the player or type 1 characters can use warps, and the player cannot while
        // scr_flg[KEY_DIR_25] is nonzero. A rejected call overwrites the warp slot's flags with
        // KEY_DIR_5 before returning.
        if (num != app.plyIdx && app.gchr_char_type[num] != 1 || (num == app.plyIdx && app.scr_flg[KEY_DIR_25] != 0))
        {
            app.gchr_flg[app.worp_chr_idx] = KEY_DIR_5;
            return -1;
        }

        for (int a = 0; a < app.worp_chr_cnt; a++)
        {
            if (app.worp_flg[a] != 0)
            {
                // A normal hit needs the character's whole attribute box inside the warp box. Mode
                // 1 also accepts the looser nearness test of worp_hani_chk.
                if ((x >= app.worp_x[a] && x + app.gchr_atr_size_x[num] <= app.worp_x[a] + app.worp_atr_size_x[a] && y >= app.worp_y[a] && y + app.gchr_atr_size_y[num] <= app.worp_y[a] + app.worp_atr_size_y[a]) || (mode == 1 && worp_hani_chk(app, x, y, a)))
                {
                    if (app.gchr_char_type[num] == 1)
                    {
                        return a;
                    }
                    app.worp_hit_idx = a;
                    return app.worp_chr_idx;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Turns the warp slot worp_chr_idx into the warp found by the last worp_hit_chk. It reads
    /// worp_hit_idx, so that call must come first. It also loads the warp's parameter list into
    /// makParDat and updates script variables.
    /// </summary>
    void worp_hit_para_set(gameSystem.GameLib app)
    {
        int a = app.worp_hit_idx;

        app.gchr_flg[app.worp_chr_idx] = 1;
        // Make, old, object and current positions all get the same warp point, so the slot starts
        // there with no pending movement.
        app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[a];
        app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[a];
        app.gchr_muki[app.worp_chr_idx] = app.worp_muki[a];
        app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[a];
        app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[a];
        app.worp_snd_flg = 1;
        app.makParCnt = app.worp_para_cnt[a];
        // makParDat must have room for worp_para_cnt[a] entries; the previous contents are
        // replaced.
        for (int b = 0; b < app.makParCnt; b++)
        {
            app.makParDat[b] = app.worp_para[a][b];
        }

        // worp_map_name holds the map number plus one, so 0 means no map change. Example: 5 stores
        // 4 in scr_hensu[260].
        if (app.worp_map_name[a] > 0)
        {
            app.scr_hensu[260] = (short)(app.worp_map_name[a] - 1);
            // The map number is copied into scr_hensu[1114] as well, only when it is at most
            // KEY_DIR_1 and world_map_chk accepts it.
            if ((app.scr_hensu[260] <= KEY_DIR_1 && world_map_chk(app.scr_hensu[260]) != 0))
            {
                app.scr_hensu[1114] = app.scr_hensu[260];
            }
        }
        if (app.worp_bit_num[a] > 0)
        {
            app.scr_hensu[268] = app.worp_bit_num[a];
            // The warp's bit in the flag set at scr_hensu offset 312 is set once; a bit already
            // set is left alone.
            if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[a]) == 0)
            {
                sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[a], 1);
            }
        }
    }

    /// <summary>
    /// Marks the warp slot with flag KEY_DIR_4. Slot indices 0 and 115 or higher are ignored.
    /// </summary>
    void worp_chr_clr(gameSystem.GameLib app)
    {
        if (app.worp_chr_idx > 0 && app.worp_chr_idx < 115)
        {
            app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_4;
        }
    }

    /// <summary>
    /// Returns the first live character, other than my, that matches position (x, y), or -1. In
    /// modes 0 and 4 a warp hit is checked first. Modes 0, 3 and 4 scan from the last character
    /// down to 0, and other modes scan upward from 0. So when two characters match, mode decides
    /// which one wins.
    /// </summary>
    int chr_idx_search(gameSystem.GameLib app, int my, short x, short y, int mode)
    {
        int a, b, f, g;
        int h = -1;
        if (mode == 0 || mode == 4)
        {
            // A type 1 searcher standing on a warp returns SYS_KEY_BUTTON_ON at once, without
            // scanning characters.
            h = worp_hit_chk(app, my, x, y, 0);
            if (h >= 0 && app.gchr_char_type[my] == 1)
            {
                return SYS_KEY_BUTTON_ON;
            }
        }
        if (mode != 0 && mode != 3 && mode != 4)
        {
            a = 0;
            b = 1;
            f = app.eveChrCnt;
        }
        else
        {
            // The downward scan stops after index 0, once a reaches -1.
            a = app.eveChrCnt - 1;
            b = -1;
            f = -1;
        }
        do
        {
            bool i = false;
            if (mode <= 1 || mode == 3 || mode == 4)
            {
                // A warp hit is returned when the scan reaches the warp slot. worp_hit_para_set is
                // skipped in mode 4, and also when the player is still on that same event
                // (ply_atr_now_eve). This keeps one warp from being re-armed every frame.
                if (h >= 0 && a == h)
                {
                    if (mode != 4 && h != app.ply_atr_now_eve)
                    {
                        worp_hit_para_set(app);
                    }
                    return h;
                }
                // The searcher's box at (x, y) must lie fully inside the candidate's box at its
                // object (target) position, not its drawn position.
                if (x >= app.gchr_object_x[a] && x + app.gchr_atr_size_x[my] <= app.gchr_object_x[a] + app.gchr_atr_size_x[a] && y >= app.gchr_object_y[a] && y + app.gchr_atr_size_y[my] <= app.gchr_object_y[a] + app.gchr_atr_size_y[a])
                {
                    i = true;
                }
            }
            else
            {
                // For the remaining modes (2 and 5 or more), the distance that sub_dis_get gives
                // between the two offset points must be below 60.
                g = sub_dis_get(app, x + KEY_DIR_18, y + KEY_DIR_18, app.gchr_x[a] + KEY_DIR_18, app.gchr_y[a] + KEY_DIR_18);
                if (g < 60)
                {
                    i = true;
                }
            }
            // Dead characters and characters with flag KEY_DIR_20 never match, even when the
            // position test passes.
            if (a != my && gchr_chk_life(app, a) && (app.gchr_flg[a] & KEY_DIR_20) == 0 && i)
            {
                return a;
            }
            a += b;
        } while (a != f);
        return -1;
    }

    /// <summary>
    /// Moves pos by size along the axis that muki points on. cod 0 is the axis for even muki and
    /// cod 1 for odd muki; the other axis comes back unchanged. Worked: muki 0 adds and muki 2
    /// subtracts when cod is 0; muki 1 subtracts and muki 3 adds when cod is 1. Example: pos 120,
    /// muki 2, cod 0, size 60 gives 60.
    /// </summary>
    short muki_pos_get(gameSystem.GameLib app, int cod, short pos, sbyte muki, int size)
    {
        if ((muki & 1) == cod)
        {
            if ((muki + 1 & 2) == 0)
            {
                pos += (short)size;
            }
            else
            {
                pos -= (short)size;
            }
        }
        return pos;
    }

    /// <summary>
    /// Runs one frame of the field. The order is: script step, effect-wait handling, floor
    /// mechanics, a queued NPC event, then whichever of menu, effect, shop or player control
    /// applies. After that comes movement and collision for every active character. Several
    /// branches return early, which skips the character loop for that frame.
    /// </summary>
    void run_scr(gameSystem.GameLib app)
    {
        run_scr_work_clr(app);
        scr_go(app, 0);
        if (app.eveChrCnt == 0)
        {
            return;
        }
        // While an effect wait runs, only the effect advances. Phase 2 moves to phase 3 here.
        if (app.efe_wait_pha != 0)
        {
            if (app.efe_wait_pha == 2)
            {
                efe_wait_set(app, 3);
            }
            disp_efe_ctrl(app);
            app.map_rewrite_flg = 1;
            return;
        }
        // Moving and ice floors act only when no message is shown or waiting.
        if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0)
        {
            jidou_yuka_mov_chk(app);
            UpdateIceFloors(app);
        }
        // A queued NPC event starts only when no script is running and the player is exactly on
        // its target position, not mid-step. Script registers 3, 10, 11 and 0 are written before
        // the request is cleared, so it fires once.
        if (app.npc_eve_req != -1 && app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx])
        {
            app.scr_hensu[3] = 0;
            app.scr_hensu[10] = 200;
            app.scr_hensu[11] = (short)app.npc_eve_req;
            app.scr_hensu[0] = 4;
            app.scr_flg[KEY_DIR_24] = 1;
            app.npc_eve_req = -1;
        }
        fukidasi_ctrl(app, 100);
        if (!Scr_lock_chk(app))
        {
            // The encounter set-up is consumed even when map_emy_flg is 0, so it is not retried on
            // later frames.
            if (app.encounter_init_flg != 0)
            {
                if (app.map_emy_flg != 0)
                {
                    encounter_init(app);
                }
                app.encounter_init_flg = 0;
            }
            if (app.mnuFlg != 0)
            {
                // KEY_DIR_20 is the menu state player_main sets when it opens the field menu; the
                // map is redrawn for it.
                if (app.mnuFlg == KEY_DIR_20)
                {
                    app.map_rewrite_flg = 1;
                }
                menu_ctrl(app);
                return;
            }
            if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
            {
                disp_efe_ctrl(app);
                app.map_rewrite_flg = 1;
                // -9 is ~8, so this clears bit 8 of cptDrw.
                app.cptDrw &= -9;
                // Bit 128 of efe_draw_flg marks the effect as finished. Map effect mode 1 then
                // switches gamPha to KEY_DIR_20, and the effect state is reset.
                if ((app.efe_draw_flg & 128) != 0)
                {
                    switch (app.map_effect_mode)
                    {
                        case 1:
                            app.gamPha = KEY_DIR_20;
                            break;
                        case 2:
                            break;
                    }
                    app.map_effect_mode = 0;
                    app.efe_draw_flg = 0;
                }
                return;
            }
            if (app.scr_hensu[301] != 0)
            {
                // The soft key layout is forced to 3 only while shop_sel_flg is below 11.
                if (app.shop_sel_flg < 11)
                {
                    app.sftKeyChg = 3;
                }
                select_shop_item(app, app.scr_hensu[301]);
                return;
            }
            gctrl_player_main(app);
            if (app.scr_msg_wait != 0)
            {
                ply_next_pos_init(app);
            }
        }
        else
        {
            ply_next_pos_init(app);
        }
        // If a menu became active during this frame's player handling, characters are not moved
        // this frame.
        if (app.mnuFlg != 0)
        {
            return;
        }
        int a, b;
        int f = 0;
        app.map_rewrite_flg = 1;
        // The lock state is read once here and used for every character in the loop below.
        bool h = Scr_lock_chk(app);
        view_scrl_ctrl(app);
        for (a = 0; a < app.eveChrCnt; a++)
        {
            if (app.gchr_flg[a] != 0)
            {
                b = 0;
                // b 0 means no think ran. The player is thought here only under a script lock or
                // while move_play_chk holds. Otherwise player_main handles the player.
                if (a != app.plyIdx || h || move_play_chk(app, a))
                {
                    b = 1;
                    // Move types 10 and 11 keep thinking while a message is up; other characters
                    // need move_char_chk or an idle message state.
                    if (move_char_chk(app, a) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 || (app.gchr_move_type[a] == 10 || app.gchr_move_type[a] == 11)))
                    {
                        b = gchr_think(app, a, 0);
                        if (a == app.plyIdx)
                        {
                            app.map_rewrite_flg = 1;
                        }
                    }
                }
                // A scripted move applies only when no think step handled the character. Absolute
                // coordinates set the object position directly; chr_mov_x or chr_mov_y of -1 asks
                // for a relative gchr_move instead.
                if (b == 0 && chr_mov_code_get(app, a))
                {
                    if (app.chr_mov_x != -1 && app.chr_mov_y != -1)
                    {
                        app.gchr_object_x[a] = app.chr_mov_x;
                        app.gchr_object_y[a] = app.chr_mov_y;
                        app.gchr_spd[a] = app.chr_mov_spd;
                    }
                    else
                    {
                        gchr_move(app, a, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
                    }
                }
                if ((app.gchr_flg[a] & KEY_DIR_SHARP) == 0)
                {
                    if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_0)
                    {
                        // The old footprint is cleared before the new one is set, so a moving
                        // character does not stay marked at its previous cells. Types 2, 11 and
                        // KEY_DIR_0 never get footprints.
                        set_hit_atr(app, app.gchr_old_x[a], app.gchr_old_y[a], app.gchr_atr_size_x[a], app.gchr_atr_size_y[a], false);
                    }
                    if (f == 0)
                    {
                        gchr_cnt_ctrl(app, a);
                    }
                    // The flag test is repeated after gchr_cnt_ctrl, so the new footprint depends
                    // on the flags as they stand after that call.
                    if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_0 && (app.gchr_flg[a] & KEY_DIR_SHARP) == 0)
                    {
                        // A character with flag 8 and no hp leaves no footprint unless
                        // scr_flg[KEY_DIR_3] is set.
                        if (app.scr_flg[KEY_DIR_3] != 0 || (app.gchr_flg[a] & 8) == 0 || app.gchr_hp[a] > 0)
                        {
                            set_hit_atr(app, app.gchr_object_x[a], app.gchr_object_y[a], app.gchr_atr_size_x[a], app.gchr_atr_size_y[a], true);
                        }
                    }
                }
                // Old position becomes the object position, so the next frame clears exactly the
                // footprint set here.
                app.gchr_old_x[a] = app.gchr_object_x[a];
                app.gchr_old_y[a] = app.gchr_object_y[a];
            }
        }
    }

    /// <summary>
    /// Handles player input on the field for one frame. In order it covers: airship climbing and
    /// landing, events triggered by stepping, the menu, the select or magic action, and walking.
    /// Movement runs through gchr_move with a direction, a 60-pixel distance and a speed. Most
    /// branches return, or leave w set, so that only one kind of action happens per frame.
    /// </summary>
    void player_main(gameSystem.GameLib app)
    {
        bool a;
        int b, f, g, h, i, r, u;
        int w = -1;
        int x;
        int y = 0;
        app.map_rewrite_flg = 1;
        if (move_play_chk(app, app.plyIdx))
        {
            return;
        }
        if (app.move_aft_eve != -1 && app.move_chr_cnt == 1)
        {
            if (app.scr_msg_wait == 3 || app.mov_next_flg)
            {
                return;
            }
        }
        // The event under the player is looked up in mode 4, which finds a warp or event without
        // re-applying warp parameters.
        if (app.ply_atr_now_eve_set_flg)
        {
            app.ply_atr_now_eve = chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
            app.ply_atr_now_eve_set_flg = false;
        }
        // While the airship moves vertically, input soft keys are cleared and the method returns
        // every frame. Example: air_ship_addy -12 brings an offset of 96 down to 0 in 8 frames.
        if (app.air_ship_addy != 0)
        {
            app.air_ship_ofy += app.air_ship_addy;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            if (app.air_ship_ofy <= 0)
            {
                w = chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
                f = 0;
                if (w < 0)
                {
                    b = hit_chk2(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, 0);
                    // Landing needs no event under the player and a tile code from KEY_DIR_0 up
                    // to, but not including, the limit in map_hit_tbl. Codes KEY_DIR_25 through
                    // KEY_DIR_26 are excluded.
                    if (b < map_hit_tbl[map_png_tbl[0][0]][0] && b >= KEY_DIR_0)
                    {
                        if (b < KEY_DIR_25 || b > KEY_DIR_26)
                        {
                            f = 1;
                        }
                    }
                }
                if (f == 0)
                {
                    app.air_ship_ofy = 0;
                    app.air_ship_addy = KEY_DIR_0;
                }
                else
                {
                    app.air_ship_addy = 0;
                    app.air_ship_ofy = 0;
                    app.scr_hensu[3] = KEY_DIR_17;
                    app.scr_hensu[0] = 1;
                    // Character 2 and scr_hensu[93]/[94] receive the landing spot. The boarding
                    // check below tests character index 2.
                    app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx];
                    app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx];
                    bgm_req(app, 0);
                }
            }
            else if (app.air_ship_ofy >= 96)
            {
                app.air_ship_ofy = 96;
                app.air_ship_addy = 0;
            }
            return;
        }
        // 3072 covers bits 1024 and 2048; only when both are clear does the soft key layout
        // change.
        if ((app.gchr_flg[app.plyIdx] & 3072) == 0)
        {
            app.sftKeyChg = 2;

            app.sftKeyChg2 = 0;
            if (app.scr_flg[138] != 0)
            {
                app.sftKeyChg2 = 5;
            }
        }
        if (gchr_think(app, app.plyIdx, 1) == 0)
        {
            if (world_map_chk(app.scr_hensu[299]) == 0)
            {
                app.scr_hensu[251] = app.gchr_x[app.plyIdx];
                app.scr_hensu[252] = app.gchr_y[app.plyIdx];
            }
            // -129 is ~128, so this clears bit 128 of the player's flags.
            app.gchr_flg[app.plyIdx] &= -129;
            app.scr_flg[10] = 0;
            // A pending opening message starts script 4 when iniMesFlg is 1, or script KEY_DIR_10
            // otherwise. It ends the frame before any input is read.
            if (app.iniMesFlg != 0)
            {
                if (app.iniMesFlg == 1)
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
                return;
            }
            if (app.quick_save_flg != 0)
            {
                app.quick_save_flg = 0;
                app.quick_save_cansel = 0;
            }
            // Bit 4 of player_walk_end_flg marks a finished step. A warp walk counts down one step
            // per finished step, and its end requests a quick save.
            if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0)
            {
                if (app.worpWalk != 0)
                {
                    app.worpWalk--;
                    if (app.worpWalk == 0)
                    {
                        app.quick_save_flg = 1;
                    }
                }
                app.player_walk_end_flg = 0;
                if (app.gchr_hp[app.plyIdx] <= 0)
                {
                    return;
                }
                if (app.worpWalk == 0)
                {
                    w = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 0);
                    if (w != -1)
                    {
                        // Type 11 events under the player fire only in vehicle state 2, and other
                        // types only outside it.
                        if (app.scr_flg[KEY_DIR_25] != 2 && app.gchr_char_type[w] == 11)
                        {
                            w = -1;
                        }
                        else if (app.scr_flg[KEY_DIR_25] == 2 && app.gchr_char_type[w] != 11)
                        {
                            w = -1;
                        }
                    }
                }
                if (w != -1)
                {
                    app.scr_hensu[11] = (short)app.plyIdx;
                    // Stepping onto the event the player already stands on does not fire it again.
                    // ply_atr_now_eve records the new one.
                    if ((app.ply_atr_now_eve != w && Scr_event_go_chk(app, (short)w)))
                    {
                        app.scr_flg[KEY_DIR_22] = 0;
                        if (app.gchr_muki[app.plyIdx] == app.gchr_muki[w])
                        {
                            app.scr_flg[KEY_DIR_22] = 1;
                        }
                        if (app.quick_save_flg != 0)
                        {
                            app.quick_save_flg = 2;
                        }
                        app.mini_map_wait = 0;
                        app.ply_atr_now_eve = w;
                        app.jidou_muki = -1;
                    }
                    else if (app.gchr_char_type[w] != 9)
                    {
                        if (app.ply_atr_now_eve != w)
                        {
                            app.ply_atr_now_eve = -1;
                        }
                        w = -1;
                    }
                    app.worp_snd_flg = 0;
                }
                else
                {
                    app.ply_atr_now_eve = -1;
                    f = 0;
                }
            }
            if (w == -1)
            {
                if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
                {
                    if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1))
                    {
                        app.genFlg = 1;
                        if (y == 0 && app.worpWalk == 0)
                        {
                            app.delFlg = 0;
                            app.genFlg = 0;
                            // Soft key 1 opens the field menu only when no move key is latched.
                            // The player's position and facing are kept in scr_hensu[294], [295]
                            // and [1110], and the menu cursors are reset.
                            if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                            {
                                snd_req_sub(app, KEY_DIR_10, 1);
                                app.mnuFlg = KEY_DIR_20;
                                app.sftKeyChg = 3;
                                app.sftKeyChg2 = 0;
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
                            }
                            else if (app.movKey == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0L || app.magTrg != 0 || app.mag_atk_cnt != 0))
                            {
                                w = -1;
                                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                {
                                    // Only the select key looks for a character 60 pixels ahead; a
                                    // magic trigger alone leaves w at -1.
                                    w = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
                                }
                                app.mini_map_wait = 0;
                                a = false;
                                if (app.scr_flg[KEY_DIR_25] == 0 && w != -1 && app.gchr_char_type[w] == 8)
                                {
                                    a = Scr_event_go_chk(app, (short)w);
                                    // (muki + 2) & 3 is the opposite facing, so the character
                                    // turns to the player. Example: player muki 1 turns it to 3.
                                    // This is skipped for characters with flag 64 or 128 or an
                                    // image number outside 0 to KEY_DIR_23.
                                    if (a && (app.gchr_flg[w] & 192) == 0 && app.gchr_image_num[w] >= 0 && app.gchr_image_num[w] <= KEY_DIR_23)
                                    {
                                        app.gchr_muki[w] = (sbyte)(app.gchr_muki[app.plyIdx] + 2 & 3);
                                    }
                                    if ((app.gchr_flg[w] & 536870912) == 0)
                                    {
                                        snd_req_sub(app, KEY_DIR_10, 1);
                                    }
                                }
                                else if (world_map_chk(app.scr_hensu[299]) == 0)
                                {
                                    if (app.scr_flg[KEY_DIR_25] == 0)
                                    {
                                        b = 0;
                                        w = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                                        // When nothing is found at the player's spot, the spot 60
                                        // pixels to the left is tried, but only if x is at least
                                        // 60.
                                        if (w < 0 && app.gchr_x[app.plyIdx] >= 60)
                                        {
                                            w = talk_chk(app, (short)(app.gchr_x[app.plyIdx] - 60), app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
                                            b = 1;
                                        }
                                        // Finding character 2, where the landing stores the
                                        // airship, with scr_flg[58] set starts boarding script
                                        // KEY_DIR_16.
                                        if (w == 2 && app.scr_flg[58] != 0)
                                        {
                                            app.scr_hensu[3] = KEY_DIR_16;
                                            app.scr_hensu[0] = 1;
                                            app.air_ship_ofy = 0;
                                            app.air_ship_addy = KEY_DIR_0;
                                        }
                                    }
                                    else if (app.scr_flg[KEY_DIR_25] == 1)
                                    {
                                        r = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
                                        u = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
                                        b = hit_chk2(app, (short)r, (short)u, 0, 0);
                                        // In vehicle state 1, getting off needs a tile below
                                        // map_hit_tbl[0][0] ahead. The spot ahead must also be
                                        // empty, a type 11 character, or image 94.
                                        if (b < map_hit_tbl[0][0])
                                        {
                                            b = chr_idx_search(app, app.plyIdx, (short)r, (short)u, 1);
                                            if (b < 0 || app.gchr_char_type[b] == 11 || app.gchr_image_num[b] == 94)
                                            {
                                                app.scr_hensu[3] = KEY_DIR_15;
                                                app.scr_hensu[0] = 1;
                                                app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx];
                                                app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx];
                                            }
                                        }
                                    }
                                    else if (app.scr_flg[KEY_DIR_25] == 2)
                                    {
                                        // In vehicle state 2, the select action starts the descent
                                        // that the airship block above checks for landing.
                                        app.air_ship_addy = -12;
                                    }
                                }
                            }
                            else if ((app.gchr_flg[app.plyIdx] & 3072) == 0)
                            {
                                app.genFlg = 1;
                                if (app.q_save_flg)
                                {
                                    q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
                                    app.q_save_flg = false;
                                }
                            }
                        }
                        // The speed h starts at KEY_DIR_3, or 6 when world_map_chk returns 0.
                        if (app.genFlg == 1)
                        {
                            app.gchr_think_cnt[app.plyIdx] = 0;
                            g = -1;
                            h = KEY_DIR_3;
                            if (world_map_chk(app.scr_hensu[299]) == 0)
                            {
                                h = 6;
                            }
                            if (app.worpWalk != 0)
                            {
                                g = app.gchr_muki[app.plyIdx];
                            }
                            else if (y == 0 && app.movKey == 0)
                            {
                                // i keeps only direction bits pressed this frame. If none is new
                                // and the same directions are still held, the previous direction
                                // mov_vec is reused.
                                i = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
                                if ((i & DEF_KEY_MOVE) == 0L && (app.joy & DEF_KEY_MOVE) != 0L && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE))
                                {
                                    g = app.mov_vec;
                                }
                                else
                                {
                                    // Newly pressed bits map with priority 128→2, 64→0, 1→1, 8→3.
                                    if ((i & 128L) != 0L)
                                    {
                                        g = 2;
                                    }
                                    else if ((i & 64L) != 0L)
                                    {
                                        g = 0;
                                    }
                                    else if ((i & 1L) != 0L)
                                    {
                                        g = 1;
                                    }
                                    else if ((i & 8L) != 0L)
                                    {
                                        g = 3;
                                    }

                                    // Quick-save timing is advanced only on frames with no new
                                    // direction. Example: a press sets the flag to 1 and the wait
                                    // to 1. After release, the first frame drops the wait to 0 and
                                    // the next calls game_save with type 3, when scr_hensu[261] is
                                    // 0.
                                    if (g == -1)
                                    {
                                        if (game_q_save_wait > 0L)
                                        {
                                            game_q_save_wait--;
                                        }
                                        else if (game_q_save_flg > 0L && app.scr_hensu[261] == 0)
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
                                // Without a new press, held keys decide the direction with the
                                // same priority.
                                if (g == -1)
                                {
                                    if ((app.joy & 128L) != 0L)
                                    {
                                        g = 2;
                                    }
                                    else if ((app.joy & 64L) != 0L)
                                    {
                                        g = 0;
                                    }
                                    else if ((app.joy & 1L) != 0L)
                                    {
                                        g = 1;
                                    }
                                    else if ((app.joy & 8L) != 0L)
                                    {
                                        g = 3;
                                    }
                                }
                                app.mov_joy_old = (int)app.joy;
                                app.mov_vec = g;
                            }
                            if (g >= 0)
                            {
                                if (app.scr_flg[KEY_DIR_4] != 0)
                                {
                                    app.movKey = 1;
                                }
                            }
                            else if (app.movKey == 1 || y != 0)
                            {
                                app.gchr_flg[app.plyIdx] |= 192;
                                g = app.gchr_muki[app.plyIdx];
                                h *= 2;
                            }
                            if (g >= 0)
                            {
                                app.debComIdx = 0;
                                x = 60;
                                if ((app.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0)
                                {
                                    h = KEY_DIR_18;
                                }
                                app.mini_map_wait = 8;
                                if (app.mag_atk_cnt == 0)
                                {
                                    if (app.scr_flg[KEY_DIR_5] != 0)
                                    {
                                        // Example: speed 12 under scr_flg[KEY_DIR_5] becomes 6.
                                        h /= 2;
                                    }
                                    app.player_walk_end_flg = 1;
                                    app.ply_old_x = app.gchr_x[app.plyIdx];
                                    app.ply_old_y = app.gchr_y[app.plyIdx];
                                    if (app.scr_flg[KEY_DIR_25] != 0)
                                    {
                                        h = KEY_DIR_18;
                                        if ((app.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0)
                                        {
                                            h = KEY_DIR_18;
                                        }
                                        x = 60;
                                    }
                                    r = app.gchr_object_x[app.plyIdx];
                                    u = app.gchr_object_y[app.plyIdx];
                                    gchr_move(app, app.plyIdx, (sbyte)g, (short)x, 0, h, 1);
                                    b = 0;
                                    if (b == 0)
                                    {
                                        app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
                                    }
                                }
                                else
                                {
                                    // During a magic attack, directions above 3 are folded to 0
                                    // (for 4 or 7) or 2, and KEY_DIR_4 is added to the move code.
                                    if (g > 3)
                                    {
                                        if (g == 4 || g == 7)
                                        {
                                            g = 0;
                                        }
                                        else
                                        {
                                            g = 2;
                                        }
                                    }
                                    gchr_move(app, app.plyIdx, (sbyte)(g | KEY_DIR_4), (short)x, 0, h, 1);
                                }
                            }
                        }
                    }
                }
            }
            // The magic trigger is cleared on every frame that reaches this point.
            app.magTrg = 0;
        }
    }

    /// <summary>
    /// Decides whether a character may act, and counts its action timer down by one on every call.
    /// The counter is decremented before the test. Example: a counter of 1 becomes 0 and can allow
    /// action in the same call. A character with flag 16384 and 0 hp never acts. Flag 8192 allows
    /// action regardless of the timer or the script lock.
    /// </summary>
    bool tnk_act_chk(gameSystem.GameLib app, int num)
    {
        bool a = false;
        if (app.gchr_act_cnt[num] != 0)
        {
            app.gchr_act_cnt[num]--;
        }
        if ((app.gchr_flg[num] & 16384) != 0 && app.gchr_hp[num] == 0)
        {
            return a;
        }
        if ((app.gchr_flg[num] & 8192) != 0 || (app.gchr_act_cnt[num] == 0 && !Scr_lock_chk(app)))
        {
            a = true;
        }
        return a;
    }

    /// <summary>
    /// Draws the field frame after gctrl_v2_ctrl_draw. When msg_game_ctrl returns nonzero, two
    /// passes run: the effect pass, then cock_disp. With a menu open the order is swapped, so
    /// cock_disp comes first. Otherwise only cock_disp runs.
    /// </summary>
    void paint_scr(gameSystem.GameLib app)
    {
        int a;
        int[] b = new int[]{ 1, 0 };
        if (app.eveChrCnt == 0)
        {
            return;
        }
        gctrl_v2_ctrl_draw(app);
        if (msg_game_ctrl(app) != 0)
        {
            if (app.mnuFlg != 0)
            {
                b[0] = 0;
                b[1] = 1;
            }
            for (a = 0; a < 2; a++)
            {
                if (b[a] == 0)
                {
                    cock_disp(app);
                }
                else
                {
                    // The effect pass clears draw_3d_flg and draw_counter in shared_data around
                    // requests for effect layers 0 and 3 and the flush.
                    efe_control();
                    shared_data.draw_3d_flg = 0;
                    draw_req_effect(0, 500);
                    draw_req_effect(3, 500);
                    i3d_flush(app);
                    shared_data.draw_counter = 0;
                }
            }
        }
        else
        {
            cock_disp(app);
        }
    }

    /// <summary>
    /// Draws visible live characters. Characters whose attribute width divided by 60 is 1 (widths
    /// 60 to 119), except types 2 and KEY_DIR_0, are collected into r. Everything else is drawn at
    /// once, before them. r holds at most 115 indices.
    /// </summary>
    void char_disp(gameSystem.GameLib app)
    {
        int a, b, f, g, h, i;
        short[] r = new short[115];
        a = 0;
        f = app.eveChrCnt - 1;
        for (; f >= 0; f--)
        {
            if (gchr_chk_life(app, f) && chk_scr_area(app, f, app.gchr_x[f], app.gchr_y[f], 0) && app.gchr_image_num[f] != 80)
            {
                // The player in vehicle state 2 and image-80 characters are left to char_disp_sub.
                if (f != app.plyIdx || app.scr_flg[KEY_DIR_25] != 2)
                {
                    if (app.gchr_atr_size_x[f] / 60 == 1 && app.gchr_char_type[f] != 2 && app.gchr_char_type[f] != KEY_DIR_0)
                    {
                        r[a++] = (short)f;
                    }
                    else
                    {
                        gchr_disp(app, f);
                    }
                }
            }
        }
        f = 0;
        // Bubble sort by ascending y, so characters lower on the screen are drawn later and
        // overlap those above.
        for (; f < a - 1; f++)
        {
            for (b = a - 1; b > f; b--)
            {
                g = app.gchr_y[r[b]];
                h = app.gchr_y[r[b - 1]];
                if (g < h || app.gchr_image_num[r[b - 1]] == 80)
                {
                    i = r[b];
                    r[b] = r[b - 1];
                    r[b - 1] = (short)i;
                }
            }
        }
        f = 0;
        for (; f < a; f++)
        {
            gchr_disp(app, r[f]);
        }
    }

    /// <summary>
    /// Draws only what char_disp skips: live on-screen image-80 characters and the player in
    /// vehicle state 2.
    /// </summary>
    void char_disp_sub(gameSystem.GameLib app)
    {
        int b = app.eveChrCnt - 1;
        for (; b >= 0; b--)
        {
            if (app.gchr_image_num[b] == 80 || (b == app.plyIdx && app.scr_flg[KEY_DIR_25] == 2))
            {
                if (gchr_chk_life(app, b) && chk_scr_area(app, b, app.gchr_x[b], app.gchr_y[b], 0))
                {
                    gchr_disp(app, b);
                }
            }
        }
    }

    /// <summary>
    /// Warps the player to chipx, chipy facing muki. While efe_wait_pha is 1, the target is only
    /// stored in the efe_wait_worp fields and the move is not made here.
    /// </summary>
    void chara_worp(gameSystem.GameLib app, short chipx, short chipy, sbyte muki)
    {
        // A quick save is requested when scr_hensu[261] is 0; player_main performs it on a later
        // frame when the player may move and q_save_flg is set.
        if (app.scr_hensu[261] == 0)
        {
            app.q_save_flg = true;
        }
        if (app.efe_wait_pha == 1)
        {
            app.efe_wait_worp_x = chipx;
            app.efe_wait_worp_y = chipy;
            app.efe_wait_worp_muki = muki;
            return;
        }
        gctrl_chara_worp(app, app.plyIdx, chipx, chipy, muki);
        ply_next_pos_init(app);
        app.scr_flg[KEY_DIR_16] = KEY_DIR_4;
    }

    /// <summary>
    /// Fills makParDat, the same buffer worp_hit_para_set loads, with the player's make position
    /// and facing as three entries.
    /// </summary>
    void worp_pos_para_set(gameSystem.GameLib app)
    {
        app.makParCnt = 3;
        app.makParDat[0] = app.gchr_make_x[app.plyIdx];
        app.makParDat[1] = app.gchr_make_y[app.plyIdx];
        app.makParDat[2] = app.gchr_make_muki[app.plyIdx];
    }
}
