public partial class gameSystem {
    private int chr_nuru_move_chk(gameSystem.GameLib app, int num, int vec, int speed) {
        if (app.gchr_char_type[num] != 0 || (app.gchr_flg[num] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.worpWalkOld > 0) {
            return 0;
        }
        if (app.gchr_char_type[num] == 0) {
            if (app.ply_fal_flg >= 2 || (app.scr_hensu[1394] & 128) != 0) {
                return 0;
            }
        }
        if ((app.gchr_flg[num] & 262144) != 0) {
            return 0;
        }
        int a, b;
        int f = 0;
        app.nuru_vec = 0;
        int g;
        int h = 0;
        // The speed picks where the scan starts in the row of NuruCheckTable chosen by vec: entry
        // 0 when speed is above KEY_DIR_3, otherwise entry 2.
        if (speed > KEY_DIR_3) {
            g = 0;
        } else {
            g = 2;
        }
        // The table row is read as a sequence of probe entries separated by sentinels whose x is
        // -1. The loop ends only at a sentinel whose y is -1 or through a return, so every row
        // must contain one. While h is nonzero, probe entries are skipped until the next sentinel.
        while (true) {
            if (h == 0) {
                short i;
                // Integer division and then multiplication by KEY_DIR_3 snap the probe point down
                // to a multiple of KEY_DIR_3. The snapped point is kept in nuru_xw/nuru_yw because
                // the mov_hit_chk at a -2 sentinel reads it later.
                app.nuru_xw = i = (short)((app.gchr_x[num] + NuruCheckTable[vec][g][0]) / KEY_DIR_3 * KEY_DIR_3);
                a = i;
                app.nuru_yw = i = (short)((app.gchr_y[num] + NuruCheckTable[vec][g][1]) / KEY_DIR_3 * KEY_DIR_3);
                b = i;
                app.nuru_vec = NuruCheckTable[vec][g][2];
                if (g > 0) {
                    if (app.gchr_move_muki[num] <= 3) {
                        a = muki_pos_get(app, 0, app.nuru_xw, app.gchr_move_muki[num], KEY_DIR_3);
                        b = muki_pos_get(app, 1, app.nuru_yw, app.gchr_move_muki[num], KEY_DIR_3);
                    }
                    if (land_hit_chk(app, num, a, b) != 0) {
                        h = squ_hit_chk(app, num, a, b, 0);
                        // If squ_hit_chk returns -1 but the warp check hits, h stays -1. The
                        // remaining entries of that group are then skipped, and the sentinel
                        // decides the result.
                        if (h == -1 && gctrl_ex_worp_hit_chk(app, num, (short)a, (short)b) == 0) {
                            return 0;
                        }
                        if (h >= 0) {
                            if (app.gchr_char_type[h] == 4 || app.scr_flg[KEY_DIR_3] != 0) {
                                return 0;
                            }
                            // Only a blocker with image number 1 ends the check here. Any other
                            // image resets h to 0, and scanning continues with the next entry.
                            sbyte r = app.gchr_image_num[h];
                            if (r != 1) {
                            } else {
                                if (app.gchr_char_type[num] == 0 && app.gchr_char_type[h] == 1 && char_atr_chk(app, app.plyIdx, app.nuru_vec, h)) {
                                    return 2;
                                }
                                return 0;
                            }
                            h = 0;
                        }
                    }
                }
            }
            g++;
            if (NuruCheckTable[vec][g][0] == -1) {
                // At a sentinel with y -2, the snapped point is tested with mov_hit_chk in
                // direction vec & 3. A negative result, a value at or above atrWlk[1], or bit 8192
                // skips one more entry and continues. Any other result means success, f = 1.
                if (NuruCheckTable[vec][g][1] == -2) {
                    if (h == 0) {
                        h = mov_hit_chk(app, num, app.nuru_xw, app.nuru_yw, (sbyte)(vec & 3), 0);
                    }
                    if (h < 0 || h >= app.atrWlk[1] || (h & 8192) != 0) {
                        g++;
                        h = 0;
                    } else {
                        f = 1;
                        break;
                    }
                } else {
                    // At any other sentinel, a pending negative h (the warp case above) means
                    // success. A y of -1 ends the row with 0; otherwise the next group is tried.
                    if (h < 0) {
                        f = 1;
                        break;
                    }
                    if (NuruCheckTable[vec][g][1] == -1) {
                        break;
                    }
                    g++;
                    h = 0;
                }
            }
        }
        return f;
    }
    /// <summary>
    /// Tests the mover's box against other characters. The box is placed at (x,y) and shrunk by one
    /// unit on each side. For example, x = 100 with width 60 is tested as 101..158. A target at 150
    /// with width 60 covers 150..209, so the two overlap.
    /// </summary>
    private int squ_hit_chk(gameSystem.GameLib app, int num, int x, int y, int mod) {
        int a, b, f, g, h, i, r, u, v;
        int z = -1;
        b = x + (app.gchr_atr_size_x[num] - 2);
        f = y + (app.gchr_atr_size_y[num] - 2);
        x++;
        y++;
        app.squ_hit_cnt = 0;
        a = app.eveChrCnt - 1;
        // Characters are scanned from the highest index down. The mover itself, ply_act_num and
        // ply_sub_num are never tested.
        for (; a >= 0; a--) {
            if (a == num || a == app.ply_act_num || a == app.ply_sub_num) {
                continue;
            }
            g = b;
            h = f;
            if (chk_scr_area(app, a, (int)app.gchr_x[a], (int)app.gchr_y[a], 0, 0) && gchr_chk_life(app, a) && (app.gchr_flg[a] & KEY_DIR_20) == 0) {
                // With mod 0, types 2 and 9 are ignored. With any other mod they are included,
                // using a fixed 60 by 60 box instead of their attribute size.
                if (mod != 0 || app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9) {
                    i = app.gchr_x[a];
                    r = app.gchr_y[a];
                    if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 9) {
                        u = app.gchr_x[a] + (app.gchr_atr_size_x[a] - 1);
                        v = app.gchr_y[a] + (app.gchr_atr_size_y[a] - 1);
                    } else {
                        u = app.gchr_x[a] + 59;
                        v = app.gchr_y[a] + 59;
                    }
                    if (x <= u && g >= i && y <= v && h >= r) {
                        if (mod == 2) {
                            if (app.squ_hit_cnt == 0) {
                                z = a;
                            }
                            app.squ_hit_cnt++;
                        } else {
                            break;
                        }
                    }
                }
            }
        }
        // With mod 2, every overlap is counted in squ_hit_cnt, and the first one found (the
        // highest index) is returned. Otherwise the loop stops at the first overlap. If nothing
        // overlaps, the loop runs out with a at -1, so -1 means no hit in both modes.
        if (mod == 2) {
            a = z;
        }
        return a;
    }
    /// <summary>
    /// Returns 1 when all four corners of the mover's box at (x,y) can be entered, otherwise 0.
    /// Each corner's tile (coordinate / 60) is compared with the tile under the same corner at the
    /// current position. move_point_tbl2 gives the corner order for the facing: 0 top-left, 1
    /// right, 2 bottom, 3 bottom-right. For example, x = 120 with width 60 gives corners at 120 and
    /// 179, both in tile 2.
    /// </summary>
    private int land_hit_chk(gameSystem.GameLib app, int num, int x, int y) {
        int a, b, f, g, h, i, r, u, v, w, z, ah, @as;
        int aw = 0;
        z = app.gchr_atr_size_x[num] - 1;
        ah = app.gchr_atr_size_y[num] - 1;
        i = app.gchr_muki[num] & 3;
        a = 0;
        for (; a < 4; a++) {
            b = x;
            f = y;
            g = app.gchr_x[num];
            h = app.gchr_y[num];
            switch (move_point_tbl2[i][a]) {
            case 1:
                b += z;
                g += z;
                break;
            case 2:
                f += ah;
                h += ah;
                break;
            case 3:
                b += z;
                f += ah;
                g += z;
                h += ah;
                break;
            }
            v = b / 60;
            w = f / 60;
            // Negative coordinates are rejected before the tile is used, because C# division
            // truncates toward zero. For example, -30 / 60 would yield tile 0.
            if (b < 0 || f < 0 || map_over_chk(app, num, v, w)) {
                r = app.atrWlk[1];
                break;
            }
            r = map_hit_get(app, num, v, w);
            u = app.map_dat_height[v][w] & KEY_DIR_3;
            @as = map_hit_get(app, num, g / 60, h / 60);
            // When both the current and the target tile are at or above atrWlk[KEY_DIR_11], the
            // move is blocked if the map height differs from the height recorded for this corner
            // of the character.
            if (@as >= app.atrWlk[KEY_DIR_11] && r >= app.atrWlk[KEY_DIR_11] && u != app.gchr_height[num][(int)move_point_tbl2[i][a]]) {
                r = app.atrWlk[1];
                break;
            }
            // Partial-block tiles on low ground are refined by the hedge, L-shape or block test,
            // chosen by the range the value falls in. A negative result from that test clears r to
            // 0, making the corner passable.
            if (r > app.atrWlk[KEY_DIR_10] && u < KEY_DIR_3) {
                if (r <= app.atrWlk[11]) {
                    if (hedge_hit_chk(app, r, move_point_tbl2[i][a], g, h, b, f, v, w) < 0) {
                        r = 0;
                    }
                } else if (r <= app.atrWlk[KEY_DIR_3]) {
                    if (L_hit_chk(app, r, move_point_tbl2[i][a], g, h, b, f, v, w) < 0) {
                        r = 0;
                    }
                } else if (r <= app.atrWlk[KEY_DIR_7] && blk_hit_chk(app, r, move_point_tbl2[i][a], x, y, z, ah, v, w) < 0) {
                    r = 0;
                }
            } else if (u >= KEY_DIR_3 && r >= app.atrWlkStiStart && r < app.atrWlk[KEY_DIR_11]) {
                aw = 1;
            }
            if (r >= app.atrWlk[1]) {
                break;
            }
        }
        if (a == 4) {
            if (aw != 0) {
                return 0;
            }
            return 1;
        }
        return 0;
    }
    private int presence_chk(gameSystem.GameLib app, int num) {
        // Probes the position muki_pos_get derives from the facing with a step of 60. The result
        // is 1 only when that land can be entered and no other character overlaps it.
        int a = muki_pos_get(app, 0, app.gchr_x[num], app.gchr_muki[num], 60);
        int b = muki_pos_get(app, 1, app.gchr_y[num], app.gchr_muki[num], 60);
        if (land_hit_chk(app, num, a, b) != 0 && squ_hit_chk(app, num, a, b, 0) < 0) {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Clamps the size of pos to spd while keeping its sign. For example, pos -25 with spd 10
    /// becomes 25, then 10, then -10, and pos 0 stays 0.
    /// </summary>
    private int ply_mov_add_get(gameSystem.GameLib app, int pos, int spd) {
        int a, b;
        a = b = pos;
        if (a < 0) {
            a *= -1;
        }
        if (a > spd) {
            a = spd;
        }
        if (b < 0) {
            a *= -1;
        }
        return a;
    }
    private void ply_status_set(gameSystem.GameLib app, int pidx, int mode) {
        // The slot stored at scr_hensu[269 + pidx] chooses where HP is saved. Only slots 0 and 1
        // are written, at 1412 or 1413.
        int a = app.scr_hensu[269 + pidx];
        if ((app.gchr_flg[pidx] & 1) != 0) {
            if (a >= 0 && a < 2) {
                app.scr_hensu[1412 + a] = app.gchr_hp[pidx];
            }
            // With pidx 0 or 1, x goes to 1408 or 1409 and y to 1410 or 1411.
            if (pidx == app.ply_sub_num && (app.scr_hensu[1394] & 2) != 0) {
                app.scr_hensu[1408 + pidx] = app.gchr_x[pidx];
                app.scr_hensu[1410 + pidx] = app.gchr_y[pidx];
                app.ply_sub_mov_flg = 0;
            }
        }
    }
    private int gchr_shadow_disp(gameSystem.GameLib app, int num, int ChrX, int ChrY) {
        return 1;
    }
    private void ply_buf_update(gameSystem.GameLib app) {
    }
    private void ply_buf_chg(gameSystem.GameLib app, int x, int y, int mod) {
    }
    /// <summary>
    /// Returns -1 when no action applies. Otherwise it returns 2 or 3 (either becomes 4 when the
    /// player faces 1), 5 after a successful throw check, or 100 when the throw check fails.
    /// </summary>
    private int ply_act_chk(gameSystem.GameLib app, int num) {
        int b, f;
        int g = -1;
        if ((app.scr_hensu[1394] & KEY_DIR_0) == 0 && app.ply_fal_flg != 2) {
            if (app.plyIdx == 0) {
                if (num == 1) {
                    b = sub_deg_get(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[num], app.gchr_y[num]);
                    // The + binds before &, so the angle is cut into sectors, shifted by one and
                    // wrapped to 0..7 with & 7. Halving that gives a facing in 0..3.
                    f = (b / KEY_DIR_SC_DN + 1 & 7) / 2;
                    if (chr_dis_get(app, app.plyIdx, num, 1) <= 68) {
                        // Adding KEY_DIR_18 to both sides cancels out, so h is just the horizontal
                        // distance between the two characters.
                        int h = app.gchr_x[app.plyIdx] + KEY_DIR_18 - (app.gchr_x[num] + KEY_DIR_18);
                        if (h < 0) {
                            h *= -1;
                        }
                        if (h < 60) {
                            // & -3 clears only the bit with value 2.
                            app.scr_hensu[1394] &= -3;
                            g = 2;
                            app.gchr_muki[app.plyIdx] = app.gchr_move_muki[app.plyIdx] = app.ply_fmov_muki[app.plyIdx] = (sbyte)f;
                        }
                    }
                } else if (app.gchr_char_type[num] != 0) {
                    g = 3;
                }
                if (app.gchr_muki[app.plyIdx] == 1) {
                    if (g == 2 || g == 3) {
                        g = 4;
                    }
                }
            }
        } else if ((app.scr_hensu[1394] & KEY_DIR_0) != 0) {
            ply_status_init(app);
            // The throw is tried first at the reach ply_act_kyori_tbl gives for weight % 10.
            // Characters with index 2 or more get a second try with an offset of -15. The sub
            // character, or the current bomb character, gets a last try at reach 0.
            g = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], 0);
            if (g <= 0) {
                if (app.ply_act_num >= 2) {
                    g = chr_throw_chk(app, app.ply_act_num, ply_act_kyori_tbl[app.gchr_weight[app.ply_act_num] % 10], -15);
                }
                if (g <= 0) {
                    if (app.ply_act_num == app.ply_sub_num || app.bomb_chr_idx != -1 && app.ply_act_num == app.bomb_chr_idx) {
                        g = chr_throw_chk(app, app.ply_act_num, 0, 0);
                    }
                }
            }
            if (g > 0) {
                g = 5;
                // -1037 equals ~1036, so this clears the bits with values 4, 8 and 1024.
                app.scr_hensu[1394] &= -1037;
            } else {
                g = 100;
            }
        }
        return g;
    }
    private void ply_act_init(gameSystem.GameLib app, int num, int act) {
        // The wait grows by 4 on every call, including calls that return early.
        shared_data.syswindow_key_on_wait += 4;
        int a, b, f, g, h;
        short i;
        int r;
        if (num < 2) {
            if (act == 10 && num == app.ply_sub_num && (app.scr_hensu[1394] & 4) != 0) {
                return;
            }
            // Characters 0 and 1 own the position pairs at indices 2..3 and 4..5. Any other
            // character uses 0..1.
            r = (num + 1) * 2;
            if (num == app.plyIdx && app.gchr_hp[num] == 0) {
                return;
            }
        } else {
            r = 0;
        }
        app.ply_act_time_out = 0;
        if (act == 4) {
            app.ply_act_flg = act;
            app.ply_act_num = num;
            app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
            app.ply_act_mov_pos[r + 1] = (short)(app.gchr_object_y[app.plyIdx] - app.gchr_atr_size_y[num] / 4);
        } else if (act == 2 || act == 3) {
            if ((app.scr_hensu[1394] & KEY_DIR_0) == 0) {
                app.ply_act_flg = act;
                app.ply_act_num = num;
                if (act == 2) {
                    app.scr_hensu[1394] |= 4;
                } else {
                    app.scr_hensu[1394] |= 8;
                }
                // The speed vector points from the bottom-center of num toward the player's
                // horizontal center, 8 below its object y.
                a = app.gchr_object_x[num] + app.gchr_atr_size_x[num] / 2;
                b = app.gchr_object_y[num] + (app.gchr_atr_size_y[num] - 1);
                app.ply_act_mov_pos[r] = (short)(app.gchr_object_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx] / 2);
                app.ply_act_mov_pos[r + 1] = (short)(app.gchr_object_y[app.plyIdx] + 8);
                i = sub_deg_get(app, a, b, app.ply_act_mov_pos[r], app.ply_act_mov_pos[r + 1]);
                h = 10;
                chr_spd_set(app, num, i, h * KEY_DIR_20);
                app.ply_fmov_muki[app.plyIdx] = app.gchr_muki[app.plyIdx];
                app.ply_fmov_muki[app.ply_sub_num] = app.gchr_muki[app.ply_sub_num];
            }
        } else if (act == 5 || act == 10) {
            if (shared_data.syswindow_key_on_wait < KEY_DIR_10) {
                shared_data.syswindow_key_on_wait = KEY_DIR_10;
            }
            snd_req_sub(app, KEY_DIR_14, 1);
            g = app.gchr_muki[app.plyIdx];
            app.throw_ofs = 0;
            // An odd player facing (1 or 3) lifts the character vertically with flag 6. An even
            // facing throws it sideways with flag 7.
            if ((g & 1) == 1) {
                app.ply_act_flg = 6;
                if (g == 1) {
                    if (act == 10) {
                        app.ply_act_mov_sub[r + 1] = (short)(app.gchr_y[app.plyIdx] - 60 - KEY_DIR_18);
                        app.ply_act_mov_sub[r] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    } else if (num == app.ply_sub_num) {
                        int u = app.ply_act_mov_pos[(num + 1) * 2] - app.gchr_x[app.plyIdx];
                        int v = app.ply_act_mov_pos[(num + 1) * 2 + 1] - app.gchr_y[app.plyIdx];
                        if (u < 0) {
                            u *= -1;
                        }
                        if (v < 0) {
                            v *= -1;
                        }
                        // The sub character gets the short lift (-5) only when its stored target
                        // is within 8 units of the player on both axes.
                        if (u > 8 || v > 8) {
                            app.ply_act_mov_sub[r + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - KEY_DIR_3);
                            app.ply_act_mov_sub[r] = app.gchr_x[app.plyIdx];
                            app.gchr_spd_y[num] = -10;
                        } else {
                            app.ply_act_mov_sub[r] = app.gchr_x[app.plyIdx];
                            app.ply_act_mov_sub[r + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_DIR_3);
                            app.gchr_spd_y[num] = -5;
                        }
                    } else {
                        app.ply_act_mov_sub[r + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_ALL_WORK_IDX - KEY_DIR_3);
                        app.ply_act_mov_sub[r] = app.gchr_x[app.plyIdx];
                        app.gchr_spd_y[num] = -10;
                    }
                } else if (g == 3) {
                    app.ply_act_mov_sub[r] = app.gchr_x[app.plyIdx];
                    app.ply_act_mov_sub[r + 1] = (short)(app.gchr_y[app.plyIdx] - KEY_DIR_3);
                    app.gchr_spd_y[num] = -5;
                }
            } else {
                app.throw_ofs = app.gchr_y[app.plyIdx] - app.gchr_y[num];
                app.ply_act_flg = 7;
                app.ply_act_ach_cnt = 0;
                if (num == app.plyIdx) {
                    app.ply_act_ach_max = 4;
                } else {
                    // The step count grows with the horizontal gap in 60-unit tiles. Under 3 tiles
                    // gives 5 steps, 3 gives 6 and 4 or more gives 7. For example, a gap of 200 is
                    // 3 tiles, so 6 steps. The x speed is then the remaining distance divided by
                    // the step count.
                    f = app.gchr_x[num] - app.ply_act_mov_pos[r];
                    if (f < 0) {
                        f *= -1;
                    }
                    f /= 60;
                    app.ply_act_ach_max = 5;
                    if (f >= 4) {
                        app.ply_act_ach_max = 7;
                    } else if (f >= 3) {
                        app.ply_act_ach_max = 6;
                    }
                }
                app.gchr_spd_x[num] = (short)((app.ply_act_mov_pos[r] - app.gchr_object_x[app.plyIdx]) / app.ply_act_ach_max);
            }
        } else if (act == 9) {
            app.ply_act_flg = act;
        } else if (act == 8) {
            int w = app.scr_hensu[269 + app.ply_sub_num];
            app.scr_hensu[1394] |= 2;
            // Packs the low six bits of scr_hensu[299], shifted left by 2, with scr_hensu[300].
            // For example, 5 and 3 give 5 << 2 | 3 = 23. Player and sub receive the same value.
            app.scr_hensu[1424 + app.plyIdx] = (short)((app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300]);
            app.scr_hensu[1424 + app.ply_sub_num] = app.scr_hensu[1424 + app.plyIdx];
            if (w >= 0 && w < 2) {
                app.scr_hensu[1412 + w] = app.gchr_hp[app.ply_sub_num];
            }
            app.scr_hensu[1408 + app.ply_sub_num] = app.gchr_object_x[app.ply_sub_num];
            app.scr_hensu[1410 + app.ply_sub_num] = app.gchr_object_y[app.ply_sub_num];
        } else if (act >= 11 && act <= KEY_DIR_1) {
            // Runs only when the character or the action differs from the current one, so
            // repeating the same request changes nothing.
            if (num != app.ply_act_num || app.ply_act_flg != act) {
                shared_data.sys_key_req_wait = KEY_DIR_3;
                if (num < 2 && app.ply_act_flg == 11) {
                    if (num != app.ply_act_num) {
                        app.scr_hensu[1394] |= 4096;
                    }
                } else {
                    snd_req_sub(app, KEY_DIR_14, 1);
                }
                app.ply_act_mov_pos[r] = app.chr_eve_pos_x;
                app.ply_act_mov_pos[r + 1] = app.chr_eve_pos_y;
                // When another of characters 0 or 1 joins an action-11 sequence, its own fall
                // position replaces the event target that was just stored.
                if (num < 2 && app.ply_act_flg == 11 && num != app.ply_act_num) {
                    app.chr_eve_pos_x = app.ply_act_mov_pos[r] = app.chr_eve_pos_fall_x[num];
                    app.chr_eve_pos_y = app.ply_act_mov_pos[r + 1] = app.chr_eve_pos_fall_y[num];
                }
                app.ply_act_flg = act;
                i = sub_deg_get(app, app.gchr_x[num], app.gchr_y[num], app.chr_eve_pos_x, app.chr_eve_pos_y);
                chr_spd_set(app, num, i, 480);
                app.draw_chr_zoom = 100;
                app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
                app.draw_fall_line = 0;
                app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
                app.chr_eve_fal_siz = -1;
                app.inhala_dis = 100;
                // Without bit 4096, num becomes the acting character, and the previous one is kept
                // in old_ply_act_num only when bit 8 is set. With bit 4096, only a non-player
                // takes over ply_act_num.
                if ((app.scr_hensu[1394] & 4096) == 0) {
                    if ((app.scr_hensu[1394] & 8) != 0) {
                        app.old_ply_act_num = app.ply_act_num;
                    } else {
                        app.old_ply_act_num = -1;
                    }
                    app.ply_act_num = num;
                    app.scr_hensu[1394] |= KEY_DIR_20;
                } else if (num != app.plyIdx) {
                    app.ply_act_num = num;
                } else {
                    app.scr_hensu[1394] |= KEY_DIR_20;
                }
            }
        }
    }
}
