public partial class gameSystem {
    /// <summary>
    /// Draws one party member's status panel at (x, y). The mode picks where the values come from
    /// and which layout is used: modes 6 and 14 draw a wide row, most other modes draw a card, and
    /// modes 1, KEY_DIR_0 and 8 draw a battle card. act_flg nonzero switches the name to the second
    /// text colour. Nothing is drawn when the resolved character index is negative.
    /// </summary>
    private void ply_stat_one_draw(GameLib app, int x, int y, int party_idx, int mode, int act_flg) {
        int a = 0, b, up, f, g, h, i, r, u, v;
        // In mode 10, party_idx is already the character index. Otherwise the slot is mapped
        // through scr_hensu[269 + party_idx], so an empty slot holding a negative value skips the
        // whole panel.
        if (mode == 10)
            v = party_idx;
        else
            v = app.scr_hensu[269 + party_idx];
        int uv, w, z, ah, som, aw, bg;
        int by = v;
        // z is a vertical offset added to the card's lower rows. Only the KEY_DIR_1 layout changes
        // it, to -41.
        z = 0;
        if (v >= 0) {
            if (mode == 10) {
                // a selects which character's record inside the save slot at menu_csr is read. It
                // also indexes sav_tmp_dat_name further down, so it must stay unchanged until the
                // name is fetched.
                a = app.save_item_chr_idx;
                // f and g are read with sint_get, so each character owns two consecutive entries,
                // hence the a*2 stride. The other fields use one entry per character.
                f = sint_get(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_12+a*2);
                h = app.sav_tmp_dat[app.menu_csr][KEY_DIR_28+a];
                g = sint_get(app, app.sav_tmp_dat[app.menu_csr], KEY_DIR_MAX+a*2);
                i = app.sav_tmp_dat[app.menu_csr][72+a];
                bg = app.sav_tmp_dat[app.menu_csr][KEY_DIR_SHARP+a];
                // The stored value is shown plus one, so a stored 0 is drawn as 1. The battle
                // branch applies the same +1.
                ah = app.sav_tmp_dat[app.menu_csr][KEY_DIR_4+a]+1;
                w = 786+v*6;
                r = app.sav_tmp_dat[app.menu_csr][80+a];
            } else {
                // Outside battle, and for modes other than 1, KEY_DIR_0 and 11, values come from
                // scr_hensu keyed by the character index v. The else branch reads the live btl_
                // arrays keyed by the party slot instead.
                if (mode != 1 && mode != KEY_DIR_0 && mode != 11 && !app.battle_flg) {
                    f = sint_get(app, app.scr_hensu, 394+v*2);
                    h = app.scr_hensu[426+v];
                    g = chr_para_get(app, v, 8);
                    // The maximum drawn for h is the sum of three scr_hensu entries, for example
                    // 40 + 10 + 5 = 55.
                    i = app.scr_hensu[434+v]+app.scr_hensu[578+v]+app.scr_hensu[762+v];
                    bg = app.scr_hensu[856+v];
                    ah = app.scr_hensu[770+v]+1;
                    w = 786+v*6;
                    r = app.scr_hensu[800+v];
                } else {
                    // The battle arrays are indexed by party slot, while ah and r below still come
                    // from scr_hensu by character index v.
                    f = app.btl_chr_hp_write[party_idx];
                    h = app.btl_chr_sp_write[party_idx];
                    g = app.btl_chr_hp_max[party_idx];
                    i = app.btl_chr_sp_max[party_idx];
                    bg = app.btl_chr_stat[party_idx];
                    ah = app.scr_hensu[770+v]+1;
                    r = app.scr_hensu[800+v];
                }
            }
            int ux;
            string ch;
            if (mode == 10)
                ch = app.sav_tmp_dat_name[app.menu_csr][a];
            else
                ch = get_chr_name(app, v);
            // Modes 6 and 14 lay portrait, name, level, r gauge, both f/g and h/i gauges and
            // status icons in one horizontal row.
            if (mode == 6 || mode == 14) {
                menu_bup_draw(app, x+4, y+4, by, 3, 0);
                // Both text colours share outline colour 0. Only the fill colour depends on
                // act_flg.
                if (act_flg == 0) {
                    __setColor(app, 16777215);
                    setHutiColor(app, 0);
                } else {
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                }
                drawString_sub(app, ch, x+230, y+9, 5);
                draw_ptn_sub(app, 223, x+312, y+9, 100, 100, 0);
                draw_kazu_img(app, ah, 1, x+370+6, y+KEY_DIR_0, 0, 0);
                // r is drawn as a gauge out of 900, and r/100 is drawn as a number beside it. For
                // example, r = 450 gives a half gauge and the digit 4.
                stat_gage_draw(app, r, 900, 2, x+407, y+KEY_DIR_0, 0, 0);
                draw_kazu_img(app, r/100, 1, x+407+USER_KEY_BUTTON_MAX, y+KEY_DIR_0, 0, 0);
                stat_gage_draw(app, f, g, 0, x+231, y+68, 0, 0);
                stat_gage_draw(app, h, i, 1, x+231+212, y+68, 0, 0);
                // u picks the digit style. It is 5 when f <= 0, and 1 when f is below g/5 using
                // integer division (g = 103 gives 20, so f = 19 gives 1 and f = 20 gives 0).
                // Otherwise it is 0. Pattern 145 + u*KEY_DIR_3 draws the separator between the two
                // numbers in the matching style.
                u = 0;
                if (f <= 0) {
                    u = 5;
                } else if (g/5 > f) {
                    u = 1;
                }
                draw_ptn_sub(app, 221, x+189, y+KEY_DIR_ANA_ALL4, 100, 100, 0);
                draw_kazu_img(app, g, 1, x+352, y+KEY_DIR_ANA_ALL, u, 0);
                draw_ptn_sub(app, 145+u*KEY_DIR_3, x+352-60, y+KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                draw_kazu_img(app, f, 1, x+352-72, y+KEY_DIR_ANA_ALL, u, 0);
                // Only the f <= 0 style carries over to the h/i numbers. The below-one-fifth style
                // applies to the f/g pair alone.
                if (u != 5)
                    u = 0;
                draw_ptn_sub(app, 222, x+189+212, y+KEY_DIR_ANA_ALL4, 100, 100, 0);
                draw_kazu_img(app, i, 1, x+352+212, y+KEY_DIR_ANA_ALL, u, 0);
                draw_ptn_sub(app, 145+u*KEY_DIR_3, x+352+212-60, y+KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                draw_kazu_img(app, h, 1, x+352+212-72, y+KEY_DIR_ANA_ALL, u, 0);
                sys_stat_ico_draw_sub(app, x+536-KEY_DIR_24, y+8, bg, 0, 75);
                // Mode 6 shows four extra numbers, each the sum of three scr_hensu entries offset
                // by v, laid out as a 2×2 grid 116 apart horizontally and KEY_DIR_26 apart
                // vertically.
                if (mode == 6) {
                    a = app.scr_hensu[490+v]+app.scr_hensu[586+v]+app.scr_hensu[928+v];
                    draw_ptn_sub(app, 228, x+652, y+14, 100, 100, 0);
                    draw_kazu_img(app, a, 1, x+748, y+KEY_DIR_4, 0, 0);
                    a = app.scr_hensu[506+v]+app.scr_hensu[594+v]+app.scr_hensu[936+v];
                    draw_ptn_sub(app, 229, x+652+116, y+14, 100, 100, 0);
                    draw_kazu_img(app, a, 1, x+748+116, y+KEY_DIR_4, 0, 0);
                    a = app.scr_hensu[514+v]+app.scr_hensu[610+v]+app.scr_hensu[952+v];
                    draw_ptn_sub(app, 230, x+652, y+14+KEY_DIR_26, 100, 100, 0);
                    draw_kazu_img(app, a, 1, x+748, y+KEY_DIR_4+KEY_DIR_26, 0, 0);
                    a = app.scr_hensu[522+v]+app.scr_hensu[602+v]+app.scr_hensu[944+v];
                    draw_ptn_sub(app, 231, x+652+116, y+14+KEY_DIR_26, 100, 100, 0);
                    draw_kazu_img(app, a, 1, x+748+116, y+KEY_DIR_4+KEY_DIR_26, 0, 0);
                } else {
                    // In mode 14, character 0 gets a translucent fill. Every other character shows
                    // scr_hensu[KEY_DIR_27 + v - 1] as a gauge out of 100. The v - 1 keeps
                    // character 1 at the first entry.
                    if (v == 0) {
                        fillRectRGB(x, y, 958, 91, -1308622848, 0, 1);
                    } else {
                        draw_ptn(app, 382, x+626, y+KEY_DIR_12);
                        draw_ptn(app, 383, x+626+194, y+KEY_DIR_12);
                        stat_gage_draw(app, app.scr_hensu[KEY_DIR_27+v-1], 100, 3, x+678, y+KEY_DIR_22, 0, 0);
                        a = 0;
                        // The style follows fixed thresholds: below 10 gives 2, below KEY_DIR_18
                        // gives 3, below 85 gives 0, and otherwise 1. For example, 5 gives 2 and
                        // 90 gives 1. At 100 or more, the digits are also offset by KEY_DIR_10.
                        if (app.scr_hensu[KEY_DIR_27+v-1] < 10) {
                            u = 2;
                        } else if (app.scr_hensu[KEY_DIR_27+v-1] < KEY_DIR_18) {
                            u = 3;
                        } else if (app.scr_hensu[KEY_DIR_27+v-1] < 85) {
                            u = 0;
                        } else {
                            u = 1;
                            if (app.scr_hensu[KEY_DIR_27+v-1] >= 100)
                                a = KEY_DIR_10;
                        }
                        draw_kazu_img(app, app.scr_hensu[KEY_DIR_27+v-1], 1, x+887+a, y+KEY_DIR_15, u, 3);
                    }
                }
            } else {
                if (mode == 2) {
                } else {
                    // This is the card layout for non-battle modes. Mode 2 is excluded by the
                    // branch above; modes 1, KEY_DIR_0, 7 and 8 go to the else branch.
                    if (mode != 1 && mode != KEY_DIR_0 && mode != 7 && mode != 8) {
                        setFont(0, KEY_DIR_14);
                        // som is the column-2 offset of the current screen_type minus that of type
                        // 0. aw shifts the right-hand items by som, and the background fill and
                        // name centring widen with it.
                        som = scr_size_win_ofs_tbl[screen_type, 2]-scr_size_win_ofs_tbl[0, 2];
                        aw = x+som;
                        // In the KEY_DIR_1 layout, z is set only after the frame is drawn at y.
                        // The frame keeps its place while every later row moves up 41 pixels, and
                        // the name and level lines are left out.
                        if (mode == KEY_DIR_1) {
                            menu_bup_draw(app, x+4, y+4, by, 1, 0);
                            draw_ptn(app, 370, x, y+z);
                            z = -41;
                        } else {
                            menu_bup_draw(app, x+4, y+4, by, 2, 0);
                            draw_ptn(app, 370, x, y+z);
                            fillRectRGB(x+4, y+4, 182+som, KEY_DIR_22, -1308622848, 0, 1);
                            if (act_flg == 0) {
                                __setColor(app, 16777215);
                                setHutiColor(app, 0);
                            } else {
                                __setColor(app, 16776960);
                                setHutiColor(app, 0);
                            }
                            // The name is centred on x + 94 + som/2, which is half the widened
                            // fill width.
                            drawString_sub(app, ch, x+94+som/2, y+6, 5);
                            draw_ptn_sub(app, 223, aw+104, y+KEY_DIR_27+z, 100, 100, 0);
                            draw_kazu_img(app, ah, 1, aw+161+5, y+KEY_DIR_30+z, 0, 0);
                        }
                        stat_gage_draw(app, r, 900, 2, aw+109, y+94+z, 0, 0);
                        draw_kazu_img(app, r/100, 1, aw+109+USER_KEY_BUTTON_MAX, y+94+z, 0, 0);
                        stat_gage_draw(app, f, g, 0, aw+KEY_DIR_SHARP, y+138+z, 0, 0);
                        stat_gage_draw(app, h, i, 1, aw+KEY_DIR_SHARP, y+138+KEY_DIR_18+z, 0, 0);
                        u = 0;
                        if (f <= 0) {
                            u = 5;
                        } else if (g/5 > f) {
                            u = 1;
                        }
                        draw_ptn_sub(app, 221, aw+4, y+119+z, 100, 100, 0);
                        draw_kazu_img(app, g, 1, aw+173, y+KEY_ALL_WORK_IDX+z, u, 0);
                        draw_ptn_sub(app, 145+u*KEY_DIR_3, aw+173-60, y+KEY_ALL_WORK_IDX+z, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                        draw_kazu_img(app, f, 1, aw+173-72, y+KEY_ALL_WORK_IDX+z, u, 0);
                        if (u != 5)
                            u = 0;
                        draw_ptn_sub(app, 222, aw+4, y+119+KEY_DIR_18+z, 100, 100, 0);
                        draw_kazu_img(app, i, 1, aw+173, y+KEY_ALL_WORK_IDX+KEY_DIR_18+z, u, 0);
                        draw_ptn_sub(app, 145+u*KEY_DIR_3, aw+173-60, y+KEY_ALL_WORK_IDX+KEY_DIR_18+z, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
                        draw_kazu_img(app, h, 1, aw+173-72, y+KEY_ALL_WORK_IDX+KEY_DIR_18+z, u, 0);
                        sys_stat_ico_draw_sub(app, aw+140-KEY_DIR_24, y+65+z, bg, 0, 75);
                    } else {
                        // Battle cards for modes 1, KEY_DIR_0 and 8 are drawn here.
                        if (mode != 7) {
                            som = scr_size_win_ofs_tbl[screen_type, 2]-scr_size_win_ofs_tbl[0, 2];
                            aw = x+som;
                            // The else branch at the end is reached only when bcombo_ply_flg is
                            // set, mode is 1 and btl_pha is 9. Every other case uses this fuller
                            // card.
                            if (!app.bcombo_ply_flg || mode != 1 || mode == 1 && app.btl_pha != 9) {
                                a = 0;
                                // a becomes 1, and is passed as the last argument of
                                // menu_bup_draw_sub, only when several conditions all hold: this
                                // slot heads btl_act_que_tbl, btl_pha is 2, no combo or auto mode
                                // is active, the listed flag bits are clear, and all three
                                // equipment checks return 0.
                                if (app.btl_act_que_tbl[0] == party_idx && app.btl_pha == 2 && !app.bcombo_ply_flg && (app.btl_chr_flg[party_idx]&4) == 0 && !app.btl_auto_flg && (app.btl_chr_flg2[party_idx]&1050880) == 0 && chr_wep_chk(app, party_idx, 171) == 0 && ace_soubi_chk(app, party_idx, 338) == 0 && ace_soubi_chk(app, party_idx, 367) == 0) {
                                    a = 1;
                                }
                                // The portrait state is chosen by priority. An hp of 0 or less
                                // gives variant 9, state 2. Acting in phases 4 or KEY_DIR_20 or
                                // during a combo, or bg bit 32768, gives state 1. Battle end gives
                                // 3. hp below one fifth of its maximum, or any bg bit in 81664,
                                // gives 2. Otherwise the state is 0.
                                if (app.btl_chr_hp[party_idx] <= 0) {
                                    menu_bup_draw_sub(app, x+4, y+4, by, 9, 2, a);
                                } else {
                                    if ((app.btl_pha == 4 || app.btl_pha == KEY_DIR_20 || app.bcombo_ply_flg) && app.btl_act_que_tbl[0] == party_idx || (bg&32768) != 0) {
                                        menu_bup_draw_sub(app, x+4, y+4, by, 8, 1, a);
                                    } else {
                                        if (app.btl_end_flg) {
                                            menu_bup_draw_sub(app, x+4, y+4, by, 8, 3, a);
                                        } else if (app.btl_chr_hp_max[party_idx]/5 > app.btl_chr_hp[party_idx] || (bg&81664) != 0) {
                                            menu_bup_draw_sub(app, x+4, y+4, by, 8, 2, a);
                                        } else {
                                            menu_bup_draw_sub(app, x+4, y+4, by, 8, 0, a);
                                        }
                                    }
                                }
                                // When this btl_chr_flg bit is set, no gauges, numbers or icons
                                // are drawn. Only the portrait and frame appear.
                                if ((app.btl_chr_flg[party_idx]&524288) == 0 ) {
                                    bool cw = false;
                                    // f is zeroed only in this local copy. This flag therefore
                                    // also forces the u = 5 style below, and the stored battle
                                    // value is untouched.
                                    if ((app.btl_chr_flg2[party_idx]&2097152) != 0)
                                        f = 0;
                                    stat_gage_draw2(app, f, g, aw+107, y+KEY_DIR_12, 0);
                                    stat_gage_draw2(app, h, i, aw+107, y+KEY_DIR_12+KEY_DIR_18, 1);
                                    stat_gage_draw(app, r, 900, 2, aw+107, y+67, 0, 0);
                                    draw_kazu_img(app, r/100, 1, aw+107+66, y+67, 0, 0);
                                    u = 0;
                                    if (f <= 0) {
                                        u = 5;
                                    } else if (g/5 > f) {
                                        u = 1;
                                    }
                                    draw_kazu_img(app, f, 1, aw+172, y+6, u, 0);
                                    if (u != 5)
                                        u = 0;
                                    draw_kazu_img(app, h, 1, aw+172, y+6+KEY_DIR_18, u, 0);
                                    // cx and cy are counts that st_icon_draw_num_get returns for
                                    // bg in two groups. cy is raised by one when pattern 424 or
                                    // 425 will also be drawn, using the same flag tests as the
                                    // drawing code.
                                    int cx = st_icon_draw_num_get(app, bg, 0);
                                    int cy = st_icon_draw_num_get(app, bg, 1);
                                    if ((app.btl_chr_flg[party_idx]&1077952512) != 0 || (app.btl_chr_flg2[party_idx]&65544) != 0) {
                                        cy++;
                                    } else {
                                        if ((app.btl_chr_flg[party_idx]&8192) != 0 || (app.btl_chr_flg2[party_idx]&16384) != 0) {
                                            cy++;
                                        }
                                    }
                                    // When both groups fit (cx <= 2 and cy <= 3), both are drawn
                                    // on every frame. Otherwise they alternate on sysTim % 60: the
                                    // first KEY_DIR_18 ticks show the icon grid and the rest show
                                    // the modifier rows. A group whose partner is empty is drawn
                                    // on every frame.
                                    if (cx <= 2 && cy <= 3) {
                                        cw = true;
                                    }
                                    int @do, ed, uy, ev;
                                    if (app.sysTim % 60 < KEY_DIR_18 || cw || cx == 0 && cy != 0) {
                                        // ex holds bg masks and ey holds the pattern drawn for
                                        // each mask at the same index. Both arrays need nine
                                        // entries to match the loop bound.
                                        int[] ex = new int[]{SYS_KEY_BUTTON_OFF, SYS_KEY_BUTTON_MOVE_END, 2048, 8192, 4096, 65536, SYS_KEY_BUTTON_ON, 32768, 16384};
                                        short[] ey = new short[]{253, 255, 257, 259, 261, 263, 254, 265, SYS_KEY_BUTTON_ON};
                                        b = 0;
                                        a = 0;
                                        while (a < 9) {
                                            if ((bg&ex[a]) != 0) {
                                                // b counts drawn icons. Three go in each row,
                                                // stepping -30 in x, and each further row moves up
                                                // KEY_DIR_14. For example, b = 4 is offset -30 in x
                                                // and sits one row up.
                                                draw_ptn_sub(app, (int)ey[a], aw+KEY_DIR_1+60+b%3*-30, y+57-b/3*KEY_DIR_14, 100, 100, 0);
                                                b++;
                                            }
                                            a++;
                                        }
                                        // The extra icon takes the next free grid position b, but
                                        // b is not advanced afterwards.
                                        if ((app.btl_chr_flg[party_idx]&1077952512) != 0 || (app.btl_chr_flg2[party_idx]&65544) != 0) {
                                            draw_ptn_sub(app, 424, aw+KEY_DIR_1+60+b%3*-30, y+57-b/3*KEY_DIR_14, 100, 100, 0);
                                        } else {
                                            if ((app.btl_chr_flg[party_idx]&8192) != 0 || (app.btl_chr_flg2[party_idx]&16384) != 0) {
                                                draw_ptn_sub(app, 425, aw+KEY_DIR_1+60+b%3*-30, y+57-b/3*KEY_DIR_14, 100, 100, 0);
                                            }
                                        }
                                    }
                                    if (app.sysTim % 60 >= KEY_DIR_18 || cw || cx != 0 && cy == 0) {
                                        // ed counts modifier rows already drawn, so each one
                                        // stacks KEY_DIR_9 lower. Each block tests a bg mask pair,
                                        // and the inner bit picks pattern 247 with direction -1
                                        // instead of 248 with +1.
                                        ed = 0;
                                        if ((bg&KEY_DIR_5) != 0) {
                                            @do = 1;
                                            b = 248;
                                            if ((bg&KEY_DIR_4) != 0) {
                                                b = 247;
                                                @do = -1;
                                            }
                                            draw_ptn_sub(app, 239, aw+11+KEY_DIR_SC_DN, y+8, 80, 80, 0);
                                            // The middle pattern is 131 + |value / KEY_DIR_13|, so
                                            // negative and positive modifiers of equal size share
                                            // a pattern.
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_agl[party_idx]/KEY_DIR_13), aw+11+KEY_DIR_27+KEY_DIR_SC_DN, y+8, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            // The arrow bobs with sysTim & 6, which cycles through
                                            // 0, 2, 4 and 6. With direction +1 the offset runs
                                            // from -3 to +3; with -1 it runs from +3 to -3.
                                            draw_ptn_sub(app, b, aw+11+KEY_DIR_5+KEY_DIR_SC_DN, y+8-3*@do+(app.sysTim&6)*@do, 80, 80, 0);
                                            ed++;
                                        }
                                        if ((bg&KEY_DIR_22) != 0) {
                                            @do = 1;
                                            b = 248;
                                            if ((bg&KEY_DIR_20) != 0) {
                                                b = 247;
                                                @do = -1;
                                            }
                                            draw_ptn_sub(app, 240, aw+11+KEY_DIR_SC_DN, y+8+ed*KEY_DIR_9, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_str[party_idx]/KEY_DIR_13), aw+11+KEY_DIR_27+KEY_DIR_SC_DN, y+8+ed*KEY_DIR_9, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+11+KEY_DIR_5+KEY_DIR_SC_DN, y+ed*KEY_DIR_9+8-3*@do+(app.sysTim&6)*@do, 80, 80, 0);
                                            ed++;
                                        }
                                        if ((bg&68) != 0) {
                                            @do = 1;
                                            b = 248;
                                            if ((bg&USER_KEY_BUTTON_MAX) != 0) {
                                                b = 247;
                                                @do = -1;
                                            }
                                            ev = 0;
                                            draw_ptn_sub(app, 241, aw+11+KEY_DIR_SC_DN, y+ev+8+ed*KEY_DIR_9, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_def[party_idx]/KEY_DIR_13), aw+11+KEY_DIR_27+KEY_DIR_SC_DN, y+ev+8+ed*KEY_DIR_9, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+11+KEY_DIR_5+KEY_DIR_SC_DN, y+ed*KEY_DIR_9+ev+8-3*@do+(app.sysTim&6)*@do, 80, 80, 0);
                                            ed++;
                                        }
                                        if ((bg&136) != 0) {
                                            @do = 1;
                                            b = 248;
                                            if ((bg&128) != 0) {
                                                b = 247;
                                                @do = -1;
                                            }
                                            ev = 0;
                                            draw_ptn_sub(app, 242, aw+11+KEY_DIR_SC_DN, y+ev+8+ed*KEY_DIR_9, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_mnd[party_idx]/KEY_DIR_13), aw+11+KEY_DIR_27+KEY_DIR_SC_DN, y+ev+8+ed*KEY_DIR_9, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+11+KEY_DIR_5+KEY_DIR_SC_DN, y+ed*KEY_DIR_9+ev+8-3*@do+(app.sysTim&6)*@do, 80, 80, 0);
                                            ed++;
                                        }
                                    }
                                }
                                // In this layout the frame is drawn after the gauges and icons, on
                                // top of them. The combo layout below draws it before them.
                                draw_ptn(app, 370, x, y);
                            } else {
                                // The combo layout uses portrait variants 10 and 7. Its state 2
                                // test uses bg mask 1536, and it has no bg 32768 check.
                                if (app.btl_chr_hp[party_idx] <= 0) {
                                    menu_bup_draw(app, x+4, y+4, by, 10, 2);
                                } else {
                                    if ((app.btl_pha == 4 || app.btl_pha == KEY_DIR_20 || app.bcombo_ply_flg) && app.btl_act_que_tbl[0] == party_idx) {
                                        menu_bup_draw(app, x+4, y+4, by, 7, 1);
                                    } else if (app.btl_end_flg) {
                                        menu_bup_draw(app, x+4, y+4, by, 7, 3);
                                    } else if (app.btl_chr_hp_max[party_idx]/5 > app.btl_chr_hp[party_idx] || (bg&1536) != 0) {
                                        menu_bup_draw(app, x+4, y+4, by, 7, 2);
                                    } else {
                                        menu_bup_draw(app, x+4, y+4, by, 7, 0);
                                    }
                                }
                                draw_ptn(app, 370, x, y);
                                if ((app.btl_chr_flg[party_idx]&524288) == 0) {
                                    // sysTim % 120 alternates 60 ticks of gauges with 60 ticks of
                                    // icons. When bg is 0 and the tested flag bits are clear,
                                    // there are no icons and the gauges stay shown.
                                    if (app.sysTim % 120 < 60 || bg == 0 && (app.btl_chr_flg2[party_idx]&81920) == 0 && (app.btl_chr_flg[party_idx]&1077960704) == 0) {
                                        if ((app.btl_chr_flg2[party_idx]&2097152) != 0)
                                            f = 0;
                                        stat_gage_draw2(app, f, g, aw+107, y+KEY_DIR_27, 0);
                                        stat_gage_draw2(app, h, i, aw+107, y+KEY_DIR_27+KEY_DIR_18, 1);
                                        // The r gauge and its number sit 93 pixels left of and 58
                                        // pixels above the positions used by the other battle
                                        // card.
                                        stat_gage_draw(app, r, 900, 2, aw+107-93, y+116-58, 0, 0);
                                        draw_kazu_img(app, r/100, 1, aw+107+66-93, y+116-58, 0, 0);
                                        u = 0;
                                        if (f <= 0) {
                                            u = 5;
                                        } else if (g/5 > f) {
                                            u = 1;
                                        }
                                        draw_kazu_img(app, f, 1, aw+172, y+KEY_DIR_9, u, 0);
                                        if (u != 5)
                                            u = 0;
                                        draw_kazu_img(app, h, 1, aw+172, y+KEY_DIR_9+KEY_DIR_18, u, 0);
                                    } else {
                                        // The mask and pattern tables are the same as the other
                                        // battle card's, but here the grid fills left to right in
                                        // KEY_DIR_20 steps and rises one row every three icons.
                                        int[] hp = new int[]{SYS_KEY_BUTTON_OFF, SYS_KEY_BUTTON_MOVE_END, 2048, 8192, 4096, 65536, SYS_KEY_BUTTON_ON, 32768, 16384};
                                        short[] ht = new short[]{253, 255, 257, 259, 261, 263, 254, 265, SYS_KEY_BUTTON_ON};
                                        b = 0;
                                        a = 0;
                                        while (a < 9) {
                                            if ((bg&hp[a]) != 0) {
                                                draw_ptn_sub(app, (int)ht[a], aw+4+b%3*KEY_DIR_20, y+106-b/3*KEY_DIR_20, 100, 100, 0);
                                                b++;
                                            }
                                            a++;
                                        }
                                        if ((app.btl_chr_flg[party_idx]&1077952512) != 0 || (app.btl_chr_flg2[party_idx]&65536) != 0) {
                                            draw_ptn_sub(app, 424, aw+4+b%3*KEY_DIR_20, y+106-b/3*KEY_DIR_20, 100, 100, 0);
                                        } else {
                                            if ((app.btl_chr_flg[party_idx]&8192) != 0 || (app.btl_chr_flg2[party_idx]&16384) != 0) {
                                                draw_ptn_sub(app, 425, aw+4+b%3*KEY_DIR_20, y+106-b/3*KEY_DIR_20, 100, 100, 0);
                                            }
                                        }
                                        // @if counts modifiers already drawn. The first two share
                                        // the top row, the second shifted left by KEY_SENSOR_INIT.
                                        // The third and fourth use @if % 2 and drop KEY_DIR_13.
                                        // For example, with only the third and fourth masks set,
                                        // they land on the top row at @if 0 and 1.
                                        int id;
                                        int @if = 0;
                                        if ((bg&KEY_DIR_5) != 0) {
                                            id = 1;
                                            b = 248;
                                            if ((bg&KEY_DIR_4) != 0) {
                                                b = 247;
                                                id = -1;
                                            }
                                            draw_ptn_sub(app, 239, aw+135, y+6, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_agl[party_idx]/KEY_DIR_13), aw+135+KEY_DIR_27, y+6, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+135+KEY_DIR_5, y+6-3*id+(app.sysTim&6)*id, 80, 80, 0);
                                            @if++;
                                        }
                                        if ((bg&KEY_DIR_22) != 0) {
                                            id = 1;
                                            b = 248;
                                            if ((bg&KEY_DIR_20) != 0) {
                                                b = 247;
                                                id = -1;
                                            }
                                            draw_ptn_sub(app, 240, aw+135-@if*KEY_SENSOR_INIT, y+6, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_str[party_idx]/KEY_DIR_13), aw+135+KEY_DIR_27-@if*KEY_SENSOR_INIT, y+6, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+135+KEY_DIR_5-@if*KEY_SENSOR_INIT, y+6-3*id+(app.sysTim&6)*id, 80, 80, 0);
                                            @if++;
                                        }
                                        int uaa, @in;
                                        if ((bg&68) != 0) {
                                            id = 1;
                                            b = 248;
                                            if ((bg&USER_KEY_BUTTON_MAX) != 0) {
                                                b = 247;
                                                id = -1;
                                            }
                                            @in = 0;
                                            if (@if >= 2)
                                                @in = KEY_DIR_13;
                                            draw_ptn_sub(app, 241, aw+135-@if%2*KEY_SENSOR_INIT, y+@in+6, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_def[party_idx]/KEY_DIR_13), aw+135+KEY_DIR_27-@if%2*KEY_SENSOR_INIT, y+@in+6, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+135+KEY_DIR_5-@if%2*KEY_SENSOR_INIT, y+@in+6-3*id+(app.sysTim&6)*id, 80, 80, 0);
                                            @if++;
                                        }
                                        if ((bg&136) != 0) {
                                            id = 1;
                                            b = 248;
                                            if ((bg&128) != 0) {
                                                b = 247;
                                                id = -1;
                                            }
                                            @in = 0;
                                            if (@if >= 2)
                                                @in = KEY_DIR_13;
                                            draw_ptn_sub(app, 242, aw+135-@if%2*KEY_SENSOR_INIT, y+@in+6, 80, 80, 0);
                                            draw_ptn_sub(app, 131+abs(app, app.btl_chr_add_mnd[party_idx]/KEY_DIR_13), aw+135+KEY_DIR_27-@if%2*KEY_SENSOR_INIT, y+@in+6, KEY_DIR_SC_DN, KEY_DIR_SC_DN, 0);
                                            draw_ptn_sub(app, b, aw+135+KEY_DIR_5-@if%2*KEY_SENSOR_INIT, y+@in+6-3*id+(app.sysTim&6)*id, 80, 80, 0);
                                            @if++;
                                        }
                                    }
                                }
                            }
                        } else  {
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds have_item_list from a bit field of KEY_DIR_3 entries at scr_hensu[626 +
    /// chr*KEY_DIR_3]. Mode 0 scans indices 0–83 and any other mode scans 84–245. Bit number a + 1
    /// is tested, so bits are 1-based while stored indices start at 0. The list ends up in
    /// ascending order, with have_item_list_max as its length, reset to 0 first.
    /// </summary>
    private void all_skill_list_set(GameLib app, int chr, int mode) {
        app.have_item_list_max = 0;
        int up, a, uv, ux;
        short b;
        if (mode == 0) {
            a = 0;
            while (a < 84) {
                if (sint_bit_get(app, app.scr_hensu, 626+chr*KEY_DIR_3, KEY_DIR_3, a+1) != 0) {
                    app.have_item_list[app.have_item_list_max++] = (short)a;
                }
                a++;
            }
        } else {
            a = 84;
            while (a < 246) {
                if (sint_bit_get(app, app.scr_hensu, 626+chr*KEY_DIR_3, KEY_DIR_3, a+1) != 0) {
                    app.have_item_list[app.have_item_list_max++] = (short)a;
                }
                a++;
            }
        }
    }
    /// <summary>
    /// Lists owned items whose type bits match the slot type for mode, filtered by bit soubi_chr of
    /// item_dat_tbl[a][3]. A soubi_chr of -1 skips both the character filter and the leading 9999
    /// entry. Otherwise 9999 is placed first when the character's slot holds anything other than
    /// -1. Up to 380 entries can be written, so the list must hold that many.
    /// </summary>
    private void soubi_list_set(GameLib app, int soubi_chr, int mode) {
        int a;
        int b = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        if (soubi_chr != -1 && app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] != -1) {
            app.have_item_list[app.have_item_list_max++] = 9999;
        }
        // Item a is owned when scr_flg[590 + a] is positive. item_dat_tbl column 0 holds the type
        // bits tested against b.
        for (a = 0; a < 379; a++) {
            if (app.scr_flg[590+a] > 0 && (item_dat_tbl[a][0]&b) != 0) {
                if (soubi_chr == -1 || (item_dat_tbl[a][3]&1<<soubi_chr) != 0) {
                    app.have_item_list[app.have_item_list_max++] = (short)a;
                }
            }
        }
    }
    /// <summary>
    /// Like soubi_list_set, but 9999 is always the first entry and soubi_chr is used directly as a
    /// shift and an index, so it must be a real character index.
    /// </summary>
    private void soubi_list_set_sub(GameLib app, int soubi_chr, int mode) {
        int a;
        int b = item_type_tbl[soubi_type_tbl[mode]];
        app.have_item_list_max = 0;
        app.have_item_list[app.have_item_list_max++] = 9999;
        for (a = 0; a < 379; a++) {
            if (app.scr_flg[590+a] > 0 && (item_dat_tbl[a][0]&b) != 0 && (item_dat_tbl[a][3]&1<<soubi_chr) != 0) {
                // For modes 0 and 1, when the slot holds an item (index >= 0), only items whose
                // item_dat_tbl column 1 equals the equipped item's column 1 are listed. Mode above
                // 1, or an empty slot, removes this restriction.
                if (mode > 1 || app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] < 0 || item_dat_tbl[a][1] == item_dat_tbl[(int)app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr]][1]) {
                    app.have_item_list[app.have_item_list_max++] = (short)a;
                }
            }
        }
    }
    private int get_mag_zoku(GameLib app, int skl_no) {
        int a = -1;
        return a;
    }
}
