/*
 * Implements three system screens: a paged help reader, a screen for placing the on-screen pad and
 * setting its transparency, and the drawing and return side of the options list. Each init either
 * registers ctrl, draw and ret callbacks with add_menu, or, when title_jump is nonzero, sets flags
 * and phase values so the title flow drives the screen instead. Each ctrl method reads the
 * per-frame key fields (joy, joyCnt, joyTrg) and the analog touch coordinates in shared_data, and
 * stores results in GameLib fields that the matching draw method reads on the same frame. Some
 * generic fields are reused: genCnt is the help scroll speed but the pad's y offset in settings,
 * and selEqu is the pad's x offset. The ret methods save settings, reset those shared fields and
 * call kill_menu.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Resets the topic cursor and scroll offset to the first topic, then either pushes the help
    /// callbacks or sets the phase values used for a title-screen entry. sel_ctrl_sub_init runs
    /// after both branches, so the 9-topic cursor is ready either way.
    /// </summary>
    private void menu_help_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        // help_idx_sta is the scroll offset into the open topic, measured in units where
        // KEY_DIR_12 units make one text line; 0 shows the first line.
        app.help_idx = app.help_sub_idx = 0;
        app.help_idx_sta = 0;
        app.selGrp = 3;

        GSYS.res_unload_req_flg = 1;	// 壁紙サムネUnload Request

        // title_jump of zero means the screen was opened from the in-game system menu, which owns
        // a menu stack that add_menu pushes onto.
        if (app.title_jump == 0) {
            app.sub_cock_draw_cancel_flg = 1;	// コックを描画するのを禁止する
            add_menu((GameLib app1) => { menu_help_ctrl(app1); },
                (GameLib app1) => { menu_help_draw(app1); },
                (GameLib app1) => { menu_help_ret(app1); });
        }
        else {
            app.sftKeyChg2 = KEY_DIR_19;
            app.gamPha = KEY_DIR_6;
            app.sftKeyChg = 3;
        }

        // Cursor setup for the 9 topics, starting at help_sub_idx; it is redone whenever a touch
        // moves the cursor, so keyboard navigation continues from the touched tile.
        sel_ctrl_sub_init(app, 2, app.help_sub_idx, 9, 2, 1);
        // Phase 0 is the topic grid and phase 1 is the reader for one topic; ctrl, draw and the
        // exit key all branch on it.
        app.sys_menu_pha = 0;
        // -1 means no drag is in progress; the first dragged frame replaces it with the touch y.
        app.help_idx_ana_y = -1;
        // genCnt is the hold-to-scroll acceleration counter in the reader.
        app.genCnt = 0;

        if (japan) app.menu_title = "ヘルプ";
        else app.menu_title = "Help";
    }

    /// <summary>
    /// Per-frame input for both help phases: picking a topic in phase 0, and scrolling by keys,
    /// soft keys, drag or scroll bar in phase 1. It also handles the exit key when entered from the
    /// title.
    /// </summary>
    private void menu_help_ctrl(GameLib app)
    {
        int i;
        int chg = 0;
        int sel_chg = 0;

        // Input is ignored while the menu is animating (menu_act_time) or already closing.
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
            if (app.selGrp != 0 || app.title_jump != 0) {
                if (app.sys_menu_pha == 0) {
                    //キーの押下状態＆タッチ情報から選択肢の座標を決める。
                    if ((app.joyCnt & 1225L) == 0L
                        && (app.joyTrg & 4190208L) != 0L) {

                        // Converts the touched on-screen key bit into a tile index.
                        i = get_sc_key_idx(app.joyTrg & 4190208L);
                        // Touching the tile that is already highlighted opens it straight away.
                        if (i == app.help_sub_idx) {
                            sel_chg = 1;
                        }
                        else {
                            // Without touch mode a different tile only moves the cursor with a
                            // sound, and chg stops it from also opening on this frame; in touch
                            // mode the same touch both moves and opens.
                            if (touch_mode == 0) {
                                snd_req_sub(app, KEY_DIR_9, 1);
                                chg = 1;
                            }
                            else {
                                sel_chg = 1;
                            }
                            app.help_sub_idx = (sbyte)i;

                            sel_ctrl_sub_init(app, 2, app.help_sub_idx, 9, 2, 1);
                        }
                    }

                    if (chg == 0) {
                        // Opening a topic resets the scroll to the top and loads that topic's
                        // illustrations into image slot KEY_DIR_28, which the exit key frees with
                        // image_delete.
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || sel_chg != 0) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.sys_menu_pha = 1;
                            app.help_idx = 0;
                            app.help_idx_sta = 0;
                            // The illustration set depends on the topic: topic 0 uses
                            // image_ptn_set_name_png, topics 1, 3 and 4 share one variant, 5 and 6
                            // another, and 2, 7 and 8 a third.
                            if (app.help_sub_idx == 0) image_ptn_set_name_png(app, "set", KEY_DIR_28, help03_ptn, 1177, 4, KEY_ALL_WORK_IDX);
                            else if (app.help_sub_idx == 1 || app.help_sub_idx == 3 || app.help_sub_idx == 4) image_ptn_set_name_pngE(app, "set", KEY_DIR_28, help03_ptn, 1177, KEY_DIR_0, KEY_ALL_WORK_IDX);
                            else if (app.help_sub_idx == 5 || app.help_sub_idx == 6) image_ptn_set_name_pngE(app, "set", KEY_DIR_28, help03_ptn, 1177, KEY_DIR_1, KEY_ALL_WORK_IDX);
                            else image_ptn_set_name_pngE(app, "set", KEY_DIR_28, help03_ptn, 1177, 14, KEY_ALL_WORK_IDX);
                            // The menu title becomes the topic heading, in the current language.
                            if (japan) app.menu_title = help_head[app.help_sub_idx];
                            else app.menu_title = e_help_head[app.help_sub_idx];
                        }
                        else app.help_sub_idx = (sbyte)UpdateSelection(app);
                    }
                }
                else {
                    //キーの押下状態＆タッチ情報から選択肢の座標を決める。
                    if ((app.joyCnt & 1225L) == 0L) {
                        // On-screen soft keys set sel_chg 1 to 4, so the branches below treat them
                        // like page up, page down and held scroll up or down.
                        if ((app.joyTrg & _KEY_DIR_4) != 0L) sel_chg = 1;
                        else if ((app.joyTrg & _KEY_DIR_5) != 0L) sel_chg = 2;
                        else if ((app.joyCnt & _KEY_DIR_SC_UP) != 0L) sel_chg = 3;
                        else if ((app.joyCnt & _KEY_DIR_SC_DN) != 0L) sel_chg = 4;
                    }
                    // h is the open topic's line list; its length sets every scroll limit below.
                    string[] h;
                    if (japan) h = help[app.help_sub_idx];
                    else h = e_help[app.help_sub_idx];
                    // Touch held in the text area: the first frame latches the touch y and the
                    // current offset, later frames set offset = latched offset + (latched y -
                    // current y). Latched offset 100 and a finger moved 30 up gives 130.
                    if ((app.joy & _KEY_DIR_ANA_ALL2) != 0L) {
                        if (app.help_idx_ana_y == -1) {
                            app.help_idx_ana_y = (short)shared_data.analog_gage_y_w[1];
                            app.help_idx_sta_bk = app.help_idx_sta;
                        }
                        else {
                            // The result is clamped between 0 and the end offset.
                            app.help_idx_sta = (short)(app.help_idx_sta_bk + (app.help_idx_ana_y - shared_data.analog_gage_y_w[1]));
                            // Past either end the latch is moved to the clamped offset and current
                            // y, so reversing the drag responds at once instead of first winding
                            // back the overshoot.
                            if (app.help_idx_sta < 0) {
                                app.help_idx_sta = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_y = (short)shared_data.analog_gage_y_w[1];
                            }
                            else if (app.help_idx_sta > (h.Length - 14) * KEY_DIR_12) {
                                app.help_idx_sta = (short)((h.Length - 14) * KEY_DIR_12);
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_y = (short)shared_data.analog_gage_y_w[1];
                            }
                        }
                    }
                    else {
                        // Releasing the drag clears the latch so the next drag starts fresh.
                        app.help_idx_ana_y = -1;
                        //実値ゲージ
                        if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L) {
                            // Scroll bar: the touch position along the 317-long bar is mapped to
                            // 0..65535 and scaled onto the offset range. A touch at 158 gives pg
                            // 32664, about half, so the text jumps roughly halfway.
                            i = get_analog_item_bar_cur_pos(app, 216, 317, 0, 2); //現在表示しているゲージ位置
                            int pg = i * 65535 / 317;
                            app.help_idx_sta = (short)((h.Length - 14) * KEY_DIR_12 * pg / 65535);
                        }
                        else if ((app.joyCnt & 1L) != 0L || sel_chg == 3) {
                            // Held scrolling speeds up: genCnt grows by 2 per frame up to
                            // KEY_DIR_16 and each step is 6 * genCnt, so successive frames move
                            // 12, 24, 36 units.
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_16) app.genCnt = KEY_DIR_16;
                            // Scrolling up from the very top wraps to the end; the clamp to 0
                            // covers topics shorter than one page.
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= (short)(6 * app.genCnt);
                                if (app.help_idx_sta < 0) app.help_idx_sta = 0;
                            }
                            else {
                                app.help_idx_sta = (short)((h.Length - 14) * KEY_DIR_12);
                                if (app.help_idx_sta < 0) app.help_idx_sta = 0;
                            }
                        }
                        else if ((app.joyCnt & 8L) != 0L || sel_chg == 4) {
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_16) app.genCnt = KEY_DIR_16;
                            // Scrolling down when offset + 336 equals the full text height wraps
                            // to the top; otherwise the step is clamped so offset + 336 never
                            // exceeds that height.
                            if (app.help_idx_sta + 336 == (h.Length) * KEY_DIR_12) {
                                app.help_idx_sta = 0;
                            }
                            else {
                                app.help_idx_sta += (short)(6 * app.genCnt);
                                if (app.help_idx_sta + 336 > (h.Length) * KEY_DIR_12) app.help_idx_sta = (short)((h.Length) * KEY_DIR_12 - 336);
                            }
                        }
                        else if ((app.joyCnt & 128L) != 0L || sel_chg == 1) {
                            // Page up moves 168 units, half of the 336-unit height used by the
                            // down clamps, and wraps to the end from the top like the held scroll.
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= 168;
                                if (app.help_idx_sta < 0) app.help_idx_sta = 0;
                            }
                            else {
                                app.help_idx_sta = (short)((h.Length - 14) * KEY_DIR_12);
                                if (app.help_idx_sta < 0) app.help_idx_sta = 0;
                            }
                        }
                        else if ((app.joyCnt & 64L) != 0L || sel_chg == 2) {
                            // Page down wraps to the top from the exact end and is otherwise
                            // clamped like the held scroll down.
                            if (app.help_idx_sta + 336 == (h.Length) * KEY_DIR_12) {
                                app.help_idx_sta = 0;
                            }
                            else {
                                app.help_idx_sta += 168;
                                if (app.help_idx_sta + 336 > (h.Length) * KEY_DIR_12) app.help_idx_sta = (short)((h.Length) * KEY_DIR_12 - 336);
                            }
                        }
                        // Acceleration restarts once neither key tested with masks 1 and 8 is
                        // held.
                        if ((app.joy & 9L) == 0L) app.genCnt = 0;
                    }
                }
            }
        }

        /*--- メニュー終了ボタン --------*/
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            // Soft key 1 ends the whole menu from the topic grid; inside a topic it returns to the
            // grid and frees the loaded illustrations.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (app.sys_menu_pha == 0 || (app.joyTrg & _KEY_DIR_SOFT1) == 0L) {
                    app.title_menu_end_flg = 1;
                }
                else {
                    image_delete(app, KEY_DIR_28);
                    app.sys_menu_pha = 0;
                    if (japan) app.menu_title = "ヘルプ";
                    else app.menu_title = "Help";
                }
            }
            // Closing restores the game phase and BGM saved before the menu opened, resets the
            // system-menu cursor and clears the title-jump state.
            if (app.title_menu_end_flg != 0) {	// 外から閉じろと命令されたので
                app.gamPha = app.bk_gamPha;            // ゲームフェイズ戻し
                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;		// 壁紙だけ欲しいから
                app.sftKeyChg2 = 0;
                app.not_flip_cnt = 1;				// 画面フリップの数
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                app.title_jump = 0;
                app.sys_menu_pha = 0;
                app.title_menu_end_flg = 0;
                // The wallpaper thumbnails are unloaded again on exit, as on entry.
                GSYS.res_unload_req_flg = 1;	// 壁紙サムネUnload Request
            }
        }
    }

    /// <summary>
    /// Draws either the 9-tile topic grid or the visible part of the open topic, clipped to the
    /// text area, with a scroll bar whose position is read back by menu_help_ctrl.
    /// </summary>
    private void menu_help_draw(GameLib app)
    {
        int dx = 463;
        int dy = 164;
        int col;
        int dt_sta = 0;


        // Colors picked by an '@' digit 0 to 3 in help text.
        int[] help_col = new int[] { 0xffd800, 0xffc864, 0x5deaa9, 0x4becff };

        snd_on_off_chk(app);

        menu_line_draw(app, -screen_ofx, 70, screen_width);

        if (app.title_jump == 0) {
            name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
            __setColor(app, 0xffffff);
            _drawString(app.menu_title, 243, KEY_DIR_0);
        }

        if (app.sys_menu_pha == 0) {
            for (int i = 0; i < 9; i++) {
                // Two tiles per row: even i at x 9, odd i at x 505, rows 110 apart; tile 5 lands
                // at x 505, y 308.
                dx = 9 + i % 2 * 496;
                dy = 88 + i / 2 * 110;
                col = 4;
                int str_atr = 1;
                __setColor(app, 0xffffff);
                // The highlight shows only when sys_save[KEY_DIR_19] is nonzero.
                if (i == app.help_sub_idx && app.sys_save[KEY_DIR_19] != 0) {
                    col = 32772;
                    __setColor(app, 0xffff00);
                    setHutiColor(app, 0);
                    str_atr |= 4;
                }
                draw_win_cur_area(app, dx, dy, 446, 88, col, KEY_DIR_0 + i);

                if (japan) drawString_sub(app, help_head[i], dx + 223, dy + KEY_DIR_19, str_atr);
                else drawString_sub(app, e_help_head[i], dx + 223, dy + KEY_DIR_19, str_atr);
            }
        }
        else {
            int dx1 = app.help_idx_sta / KEY_DIR_12;
            int dy1 = app.help_idx_sta % KEY_DIR_12;

            // Registers the text area as key KEY_DIR_ANA_ALL2, the bit menu_help_ctrl tests for
            // dragging.
            sys_key_req(KEY_DIR_ANA_ALL2, 4, KEY_ALL_WORK_IDX, 863, 516, 1, 2);
            int dx_sta = dx;

            //描画エリア指定
            setClipPush();
            setClip(4, dy, 912+40, 420);
            int page_line;
            // With a partial shift part of one more line shows at the bottom, so 15 lines are
            // drawn instead of 14.
            if (dy1 == 0) page_line = 14;
            else page_line = 14 + 1;

            string[] hh;
            if (japan) hh = help[(int)app.help_sub_idx];
            else hh = e_help[(int)app.help_sub_idx];
            for (int i = 0; i < page_line; i++) {
                if (i >= hh.Length) break;  // ラインの最後を超えているならこれ以上処理しない。
                int i2 = 0;
                dx = dx_sta;
                // Empty lines draw nothing but still advance dy. Markup runs in this order: any
                // number of '#nnn' pattern codes, one '$n$' x offset, one '@d' color, then '*' for
                // centered text. For example '#012@1*Title' draws pattern 12, switches to
                // help_col[1] and centers 'Title'.
                if (hh[i + dt_sta + dx1].Length > 0) {
                    __setColor(app, 0xffffff);
                    // help_ptn_tbl rows hold pattern, x and a y relative to the line, shifted by
                    // dy1 to scroll with the text; a negative pattern draws nothing.
                    while (hh[i + dt_sta + dx1][i2] == '#') {
                        int pt = Int32.Parse(hh[i + dt_sta + dx1].Substring(i2 + 1, 3));
                        if (help_ptn_tbl[pt][0] >= 0) draw_ptn(app, help_ptn_tbl[pt][0], help_ptn_tbl[pt][1], dy + help_ptn_tbl[pt][2] - dy1);
                        i2 += 4;
                    }
                    if (hh[i + dt_sta + dx1][i2] == '$') {        // 位置調整
                        int i3 = 1;
                        // Scans to the closing '$'. For '$30$abc', i3 stops at 3, the offset
                        // parsed is 30 and the text starts at 'a'.
                        while (hh[i + dt_sta + dx1][i2 + i3] != '$') {
                            i3++;
                            if (i2 + i3 >= hh[i + dt_sta + dx1].Length) break;
                        }
                        int pt = Int32.Parse(hh[i + dt_sta + dx1].Substring(i2 + 1, i3 - 1));
                        dx += pt;
                        i2 += i3 + 1;
                    }
                    if (hh[i + dt_sta + dx1][i2] == '@') {        // 色変更
                        int pt = Int32.Parse(hh[i + dt_sta + dx1].Substring(i2 + 1, 1));
                        __setColor(app, help_col[pt]);
                        i2 += 2;
                    }
                    if (hh[i + dt_sta + dx1][i2] == '*') {        // 中央寄せ
                        // Centered lines use a fixed x of 450 and ignore any '$' offset.
                        drawStringCenter(hh[i + dt_sta + dx1].Substring(i2 + 1), 450, dy - dy1);
                    }
                    else _drawString(hh[i + dt_sta + dx1].Substring(i2), dx, dy - dy1);
                }
                // Each line moves down KEY_DIR_18.
                dy += KEY_DIR_18;
            }

            setClipPop();

            // The bar covers the full text height, with a visible window of 336 and the current
            // offset as position.
            draw_item_bar_analog(app, 914, 184, 382, (hh.Length) * KEY_DIR_12, 336, app.help_idx_sta);
        }
    }

    /// <summary>
    /// Loads the saved pad offset into selEqu (x) and genCnt (y) with the cursor on the first
    /// button. From the title it sets sub_menu_flg so the options flow drives this screen;
    /// otherwise it pushes its own callbacks.
    /// </summary>
    private void menu_setting_init(GameLib app)
    {
        app.selAsk = 0;
        app.genFlg = 0;
        app.selEqu = shared_data.key_disp_ofs[0].ofsX; //パッドの初期位置
        app.genCnt = shared_data.key_disp_ofs[0].ofsY;; //パッドの初期位置
        if (japan) app.menu_title = "パッドの位置設定";
        else app.menu_title = "Pad Settings";

        if (app.title_jump != 0) app.sub_menu_flg = 1;
        else {
            add_menu((GameLib app1) => { menu_setting_ctrl(app1); },
                (GameLib app1) => { menu_setting_draw(app1); },
                (GameLib app1) => { menu_setting_ret(app1); });
        }
    }

    /// <summary>
    /// Moves the pad preview by touch, handles the Decide, Redo and transparency buttons, and
    /// handles the exit key for a title-screen entry.
    /// </summary>
    private void menu_setting_ctrl(GameLib app)
    {
        int i;
        int up = 0;
        // uv and uw are the pad's base position; selEqu and genCnt are offsets from it, matching
        // the 14 and 370 used when drawing.
        int uv = 14;
        int uw = 370;

        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
            if (app.selGrp != 0 || app.title_jump != 0) {
                if ((app.joyCnt & 1225L) == 0L
                && (app.joyTrg & 28672L) != 0L) {
                    i = get_sc_key_idx(app.joyTrg & 28672L);

                    // In touch mode touching any of the three buttons activates it; without touch
                    // mode touching a different button only selects it.
                    if (i != app.selAsk) { //現在の選択位置と違うボタンが押された場合
                        app.selAsk = i;
                        if (touch_mode == 0) {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else {
                            up = 1;
                        }
                    }
                    else
                        up = 1;
                }

                if ((app.joy & _KEY_DIR_ANA_ALL2) != 0L) {
                    int w, h;
                    // Pad image size, scaled to KEY_ALL_WORK_IDX percent for portrait or 4:3
                    // works, as the draw side does.
                    w = get_sys_image_size(2, 0);
                    h = get_sys_image_size(2, 1);
                    if (app.sys_save[KEY_DIR_16] == 2 || app.sys_save[KEY_DIR_31] == 1) //縦作品/4:3作品は縮小表示
                    {
                        w = w * KEY_ALL_WORK_IDX / 100;
                        h = h * KEY_ALL_WORK_IDX / 100;
                    }
                    // Centers the pad under the finger and turns the screen position back into an
                    // offset from the base.
                    app.selEqu = shared_data.analog_gage_x_w[1] - w / 2 - uv - screen_ofx + disp_size_ofs;
                    app.genCnt = shared_data.analog_gage_y_w[1] - h / 2 - uw;

                    // Keeps the pad within the left area: screen x 0 to 470 and y 128 to 640. With
                    // h of 100, genCnt stays between -242 and 170.
                    if (uv + app.selEqu < 0) {
                        app.selEqu = 0 - uv;
                    }
                    else if (uv + app.selEqu + w > 470)
                    {
                        app.selEqu = 470 - uv - w;
                    }

                    if (uw + app.genCnt < 128) {
                        app.genCnt = 128 - uw;
                    }
                    else if (uw + app.genCnt + h > 640)
                    {
                        app.genCnt = 640 - uw - h;
                    }
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || up == 1) {
                    snd_req_sub(app, KEY_DIR_10, 1);

                    // Decide keeps the current position.
                    if (app.selAsk == 0) {               //「決定」選択時は、画面はそのままで、元の画面に戻る
                        app.genFlg = 1;
                        // From the title no menu is popped, so the position is applied and saved
                        // here; otherwise genFlg tells menu_setting_ret to save it.
                        if (app.title_jump != 0) {          // リセット起動時は即反映
                            app.genFlg = 0;
                            app.sub_menu_flg = 0;
                            key_pos_chg(app.selEqu, app.genCnt);
                            key_pos_save(app, app.selEqu, app.genCnt);
                        }
                        else menu_setting_ret(app);
                    }
                    else if (app.selAsk == 1) {          //「やりなおし」選択時はボタン位置を初期位置に戻し、画面を初期位置に戻す
                        // Redo returns the pad to its base position.
                        app.selEqu = 0;
                        app.genCnt = 0;
                        if (app.sys_save[KEY_DIR_16] == 2 || app.sys_save[KEY_DIR_31] == 1) {//縦作品/4:3作品はボタン位置を縮小仕様時の右下に置く
                            // For portrait or 4:3 works genCnt is set so the scaled pad's bottom
                            // edge sits at y 640.
                            app.genCnt = 640 - (uw + get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100);
                        }
                    }
                    else {                                  //透明度変更
                        // Transparency rises by 10 and wraps from above 100 to 10, so 90, 100, 10;
                        // it is saved at once.
                        app.sys_save[KEY_DIR_30] += 10;
                        if (app.sys_save[KEY_DIR_30] > 100) app.sys_save[KEY_DIR_30] = 10;
                        data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    }
                }
                else if ((app.joyCnt & 9L) != 0L) {
                    // Up and down cycle the cursor over the three buttons with wraparound.
                    snd_req_sub(app, KEY_DIR_9, 1);
                    if ((app.joyCnt & 8L) != 0L) {
                        app.selAsk++;
                        if (app.selAsk > 2) app.selAsk = 0;
                    }
                    else {
                        //項目変更
                        app.selAsk--;
                        if (app.selAsk < 0)       app.selAsk = 2;
                    }
                }
            }
        }

        /*--- タイトルから来た場合のメニュー終了ボタン --------*/
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            // When closed from outside, the shared fields are cleared and handling passes to
            // menu_option_ctrl.
            if (app.title_menu_end_flg != 0) {	// 外から閉じろと命令されたので
                app.sub_menu_flg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                menu_option_ctrl(app);
            }
            else if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L)) {
                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0L) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.menu_act_time = 5;  // ゆっくり消す
                    app.title_menu_end_flg = 1;
                }
                else {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.genFlg = 0;
                    app.genCnt = 0;
                    app.selEqu = 0;
                    app.sub_menu_flg = 0;
                    if (japan) app.menu_title = "オプション";
                    else app.menu_title = "Option";
                }
            }
        }
    }

    /// <summary>
    /// Draws the placement area, the pad preview at its current offset, the transparency box, the
    /// instructions and the Decide and Redo buttons.
    /// </summary>
    private void menu_setting_draw(GameLib app)
    {
        int sx, sy, col, atr;
        string[] ask_str = { "決　定", "やりなおし" };
        string[] e_ask_str = { "Decide", "Redo" };

        // Fills the area the pad may be placed in; its bounds match the clamp in
        // menu_setting_ctrl.
        fillRectRGB(0 - disp_size_ofs, 128, 470, SYS_KEY_BUTTON_OFF, unchecked((int)0xccff22ff), 0, 1);

        if (app.title_jump == 0) {
            name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
            __setColor(app, 0xffffff);
            _drawString(app.menu_title, 243, KEY_DIR_0);
        }

        menu_line_draw(app, -screen_ofx, 70, screen_width);

        //パッド位置設定
        sx = 14 + app.selEqu - disp_size_ofs;
        // The preview is drawn at base plus offsets, at 100 or KEY_ALL_WORK_IDX percent size, with
        // the transparency setting passed to SprReqSub.
        sy = 370 + app.genCnt;
        int w = 100;
        if (app.sys_save[KEY_DIR_16] == 2 || app.sys_save[KEY_DIR_31] == 1) //縦作品/4:3作品は縮小表示
        {
            w = w * KEY_ALL_WORK_IDX / 100;
        }
        SprReqSub(shared_data.sys_tex_font[2], (int)sx, (int)sy, -1, -1, -1, -1, (int)0, (int)0, (int)w, (int)w, 0, -1, 0, app.sys_save[KEY_DIR_30], 100);
        // Registers that area as KEY_DIR_ANA_ALL2, the bit ctrl tests to move the pad.
        sys_key_req(KEY_DIR_ANA_ALL2, 0 - disp_size_ofs, 128, 470, SYS_KEY_BUTTON_OFF, 1, 2);

        //透明度設定
        col = 4;
        atr = 1;
        __setColor(app, 0xffffff);
        // Button 2 is the transparency box; it is highlighted only when sys_save[KEY_DIR_19] is
        // nonzero.
        if (app.selAsk == 2 && app.sys_save[KEY_DIR_19] != 0) {
            col = 32772;
            __setColor(app, 0xffff00);
            setHutiColor(app, 0);
            atr |= 4;
        }

        draw_win_cur_area(app, 639, 221, 154, KEY_DIR_ANA_ALL2, col, 14L);

        // Shows the transparency as a percentage.
        drawString_sub(app, "" + app.sys_save[KEY_DIR_30] + "%", 715, 235, atr);

        //説明
        __setColor(app, 0xffffff);
        if (japan) {
            drawStringCenter("操作パッド、決定ボタンの透明度設定", 715, 183);
            drawStringCenter("画面左下のパッドをお好みの位置へ", 715, 317);
            drawStringCenter("タップ、もしくはドラッグしてください。", 715, 343);
            drawStringCenter("左のエリア内であればどこでも", 715, 369);
            drawStringCenter("パッドを自由に配置できます。", 715, 395);
        }
        else {
            drawStringCenter("D-Pad & Confirm Button Transparency", 715, 183);
            drawStringCenter("D-Pad Placement", 715, 317);
            drawStringCenter("This can be adjusted as needed by simply ", 715, 343);
            drawStringCenter("tapping or dragging anywhere in the specified", 715, 369);
            drawStringCenter("area on the left.", 715, 395);
        }

        //押し分け
        for (int i = 0; i < 2; i++) {
            //用紙描画
            sx = 569;
            // Decide and Redo are stacked 80 apart and use selAsk 0 and 1.
            sy = 439 + i * 80;
            col = 4;
            byte uaa = 1;
            __setColor(app, 0xffffff);
            if (i == app.selAsk && app.sys_save[KEY_DIR_19] != 0) {
                col = 32772;
                __setColor(app, 0xffff00);
                setHutiColor(app, 0);
                uaa |= 4;
            }
            draw_win_cur_area(app, sx, sy, 292, KEY_DIR_ANA_ALL2, col, KEY_DIR_0 + i);

            if (japan) drawString_sub(app, ask_str[i], sx + 146, sy + 14, uaa);
            else drawString_sub(app, e_ask_str[i], sx + 146, sy + 14, uaa);
        }
    }

    /// <summary>
    /// Applies and saves the position only when Decide set genFlg, so leaving any other way
    /// discards a move. It then clears the reused fields and pops the menu.
    /// </summary>
    private void menu_setting_ret(GameLib app)
    {
        if (app.genFlg != 0) {
            key_pos_chg(app.selEqu, app.genCnt);
            key_pos_save(app, app.selEqu, app.genCnt);
        }
        if (japan) app.menu_title = "オプション";
        else app.menu_title = "Option";
        app.genFlg = 0;
        app.genCnt = 0;
        app.selEqu = 0;
        kill_menu();
    }

    /// <summary>
    /// Draws one page of the options list with touch keys, highlights and current values, plus the
    /// volume gauges, version text, page arrows and any open dialog.
    /// </summary>
    private void menu_option_draw(GameLib app)
    {
        int i, idx, dat, atr, par, col, win_col;
        int line_max = 6;
        int item_max = 14;
        int last_page_top;

        snd_on_off_chk(app);

        // Six items per page. With 14 entries last_page_top is 12 and the last page shows 2; a
        // title entry drops one more item and counts pages from 13.
        last_page_top = opt_dat_idx.Length / 6 * 6;
        if (app.selOptSta >= last_page_top) line_max = opt_dat_idx.Length % 6;
        if (app.title_jump == 1) {
            if (app.selOptSta >= last_page_top) line_max--;
            item_max--;
        }

        if (app.title_jump == 0) {
            name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
            __setColor(app, 0xffffff);
            _drawString(app.menu_title, 243, KEY_DIR_0);
            // The page count rounds up: (14 + 6 - 1) / 6 = 3.
            drawStringCenter("" + (app.selOptSta / 6 + 1) + "/" + (item_max + 6 - 1) / 6, 700, KEY_DIR_0);
        }

        menu_line_draw(app, -screen_ofx, 70, screen_width);
        menu_line_draw(app, -screen_ofx, 625, screen_width);

        bgm_req(app, app.bk_bgm);

        for (i = 0; i < line_max; i++) {
            idx = app.selOptSta + i;
            dat = opt_dat_idx[idx];

            win_col = KEY_DIR_20;
            if (touch_mode == 0) {
                if (app.selOpt != idx) {
                    if (app.selSubMnu == 0) {
                        // Without touch mode, rows that are not selected get row-wide touch keys;
                        // the first two rows (the volume sliders) use different spacing.
                        if (idx <= 1) sys_key_req(KEY_DIR_0 + i, -screen_ofx, 104 + i * 84, screen_width, USER_KEY_BUTTON_MAX, 1, 2);
                        else sys_key_req(KEY_DIR_0 + i, -screen_ofx, 91 + (i - 2) * 84, screen_width, USER_KEY_BUTTON_MAX, 1, 2);
                    }
                }
                else {
                    if (app.selSubMnu == 0) {
                        if (idx == 0) sys_key_req(KEY_DIR_ANA_ALL2, 333, 121, 602, KEY_DIR_30, 1, 2);
                        else if (idx == 1) sys_key_req(KEY_DIR_ANA_ALL3, 333, 205, 602, KEY_DIR_30, 1, 2);
                        else {
                            win_col = 32832;
                            sys_key_req(KEY_DIR_10, 383, 108 + (i - 2) * 84, 504, USER_KEY_BUTTON_MAX, 1, 2);
                        }
                    }
                    par = 100;
                    // When the highlight is on, par comes from icade_col_par_get and fades the row
                    // color.
                    if (app.sys_save[KEY_DIR_19] != 0) par = icade_col_par_get();
                    // The lowest byte is 255 scaled by par percent, the next byte and the one at
                    // shift KEY_DIR_4 are 128 scaled, and alpha is 0x7f; par 50 gives 127 and 64.
                    col = (255 * par / 100 & 255) | ((128 * par / 100 & 255) << 8) | ((128 * par / 100 & 255) << KEY_DIR_4) | 0x7f000000;
                    if (idx <= 1) fillRectRGB(0, 104 + i * 84, 960, USER_KEY_BUTTON_MAX, col, 0, 1);
                    else fillRectRGB(0, 91 + (i - 2) * 84, 960, USER_KEY_BUTTON_MAX, col, 0, 1);
                }
            }
            else {
                if (app.selSubMnu == 0) {
                    if (idx == 0) sys_key_req(KEY_DIR_ANA_ALL2, 422, 108, 474, KEY_DIR_30, 1, 2);
                    else if (idx == 1) sys_key_req(KEY_DIR_ANA_ALL3, 422, 192, 474, KEY_DIR_30, 1, 2);
                    else sys_key_req(KEY_DIR_0 + i, 472, 108 + i * 84, 374, KEY_DIR_ANA_ALL3, 1, 2);
                }
                if (app.selOpt == idx && app.sys_save[KEY_DIR_19] != 0) {
                    win_col = 32800;
                    par = 100;
                    if (app.selSubMnu == 0) par = icade_col_par_get();
                    else win_col = KEY_DIR_20;
                    col = (255 * par / 100 & 255) | ((128 * par / 100 & 255) << 8) | ((128 * par / 100 & 255) << KEY_DIR_4) | 0x7f000000;
                    fillRectRGB(0, 104 + i * 84, 960, KEY_DIR_ANA_ALL3, col, 0, 1);
                }
            }

            //項目名
            __setColor(app, 0xffffff);
            setHutiColor(app, 0);
            atr = 4;
            // Row KEY_DIR_1 is grayed out while btl_jump is set.
            if (idx == KEY_DIR_1 && app.btl_jump != 0) __setColor(app, 0x949494);
            if (japan) drawString_sub(app, opt_idx_str[dat], (int)opt_pos_x[dat], 121 + 84 * i, atr);
            else drawString_sub(app, e_opt_idx_str[dat], (int)opt_pos_x[dat], 121 + 84 * i, atr);

            if (idx > 1) window_draw(app, 472, 108 + i * 84, 374, KEY_DIR_ANA_ALL3, win_col);

            //設定値
            atr = 1;
            if (app.selOpt == idx) {
                if (app.selGrp != 0 || app.title_jump != 0) {
                    if (app.sys_save[KEY_DIR_19] != 0) {
                        atr |= 4;
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                    }
                }
            }
            else __setColor(app, 0xffffff);
            if (idx == KEY_DIR_1 && app.btl_jump != 0) __setColor(app, 0x949494);

            if (idx > 1) {
                int vx = opt_pos_x[dat] + 541;
                int vy = 121 + 84 * i;
                int val = 0;
                // systemSaveTable maps an option to its sys_save slot; a negative entry means no
                // slot and string 0 is shown.
                if (systemSaveTable[dat] >= 0) val = app.sys_save[(int)systemSaveTable[dat]];
                if (japan) drawString_sub(app, opt_dat_str[dat][val], vx, vy, atr);
                else drawString_sub(app, e_opt_dat_str[dat][val], vx, vy, atr);
            }
        }

        //音量ゲージ
        if (app.selOptSta == 0) {
            // The two volume gauges appear only on the first page.
            vol_gage_draw(app, app.sys_save[2], 100, 472, 115, 374);
            vol_gage_draw(app, app.sys_save[KEY_DIR_14], 100, 472, 199, 374);
        }

        //バージョン表示
        __setColor(app, 0xffffff);
        setHutiColor(app, 0);
        string buf = "";
        if (shared_data.crack_flg != 0) buf += "a";
        // When selEqu is nonzero the build string is shown and the touch key widens to 306 to
        // cover it.
        if (app.selEqu == 0) {
            drawString_sub(app, ver_str + buf, 10 - disp_size_ofs, 595, 4);
            sys_key_req(KEY_DIR_11, 10 - disp_size_ofs - 10, 585, 150, KEY_DIR_MENU, 1, 2);
        }
        else {
            drawString_sub(app, "Build:2016/06/20 15:25", 10 - disp_size_ofs, 595, 4);
            sys_key_req(KEY_DIR_11, 10 - disp_size_ofs - 10, 585, 306, KEY_DIR_MENU, 1, 2);
        }

        //ページ送り
        int pw = get_ptn_width(app, 374);
        int ph = get_ptn_height(app, 374);
        // genFlg 1 or 2 shows the left or right page arrow as pressed.
        if (app.genFlg == 1) draw_ptn(app, 398, 10 - disp_size_ofs, 289);
        else draw_ptn(app, 374, 10 - disp_size_ofs, 289);
        sys_key_req(KEY_DIR_SC_UP, 10 - disp_size_ofs, 289, pw, ph, 1, 2);
        if (app.genFlg == 2) draw_ptn(app, 399, 892 + disp_size_ofs, 289);
        else draw_ptn(app, 375, 892 + disp_size_ofs, 289);
        sys_key_req(KEY_DIR_SC_DN, 892 + disp_size_ofs, 289, pw, ph, 1, 2);

        //確認ウィンドウ
        if (app.selSubMnu != 0) {
            // selSubMnu 1 is a yes/no reset dialog; any other nonzero value is the language
            // notice, closed by a full-screen touch key.
            if (app.selSubMnu == 1) {
                window_draw(app, -screen_ofx, 267, screen_width, 108, KEY_DIR_4);
                __setColor(app, 0xffffff);
                // Option 2 resets only the volume; the others reset all settings.
                if (app.selOpt == 2) {
                    if (japan) drawStringCenter("音量を初期値に戻しますか？", 480, 280);
                    else drawStringCenter("Return to default sound settings?", 480, 280);
                }
                else if (japan) drawStringCenter("全設定を初期値に戻しますか？", 480, 280);
                else drawStringCenter("Return all settings to default?", 480, 280);

                for (i = 0; i < 2; i++) {
                    col = SYS_KEY_BUTTON_ON;
                    atr = 1;
                    __setColor(app, 0xffffff);
                    if (i == app.selAsk && app.sys_save[KEY_DIR_19] != 0) {
                        col = 33024;
                        __setColor(app, 0xffff00);
                        setHutiColor(app, 0);
                        atr |= 4;
                    }
                    draw_win_cur_area(app, 258 + i * 261, 320, 183, KEY_DIR_ANA_ALL2, col, KEY_DIR_0 + i);
                    if (japan) drawString_sub(app, ask_str[i], 349 + i * 261, 334, atr);
                    else drawString_sub(app, e_ask_str[i], 349 + i * 261, 334, atr);
                }
            }
            else {
                window_draw(app, -screen_ofx, 267, screen_width, 108, KEY_DIR_4);
                sys_key_req(KEY_DIR_6, -screen_ofx, 0, screen_width, 640, 1, 2);
                __setColor(app, 0xffffff);
                if (japan) drawStringCenter("言語設定の変更は、次回起動時に反映されます。", 480, 308);
                else drawStringCenter("Language settings will be updated after relaunching application.", 480, 308);
            }
        }
    }

    /// <summary>
    /// With no dialog open, saves sys_save, applies the analytics, vibration and text-speed
    /// settings, returns to the System menu and pops this menu. With a dialog open it only closes
    /// the dialog.
    /// </summary>
    private void menu_option_ret(GameLib app)
    {
        if (app.selSubMnu == 0) {
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            analytics_setting(app);
            vib_time_set(app, 99);
            txt_spd_chg(app);
            // Mirrors sys_save[KEY_DIR_13] into scr_flg[140].
            app.scr_flg[140] = app.sys_save[KEY_DIR_13];
            app.chrMakChk = true;
            sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
            if (japan) app.menu_title = "システム";
            else app.menu_title = "System";
            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            // Re-allows the drawing that menu_help_init disables.
            app.sub_cock_draw_cancel_flg = 0;   // コックを描画するのを許可する
            kill_menu();
        }
        else app.selSubMnu = 0;
    }
}
