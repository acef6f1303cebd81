public partial class gameSystem {
    /// <summary>
    /// Runs one frame of the game. Before any phase runs, a chain of early-return gates is checked
    /// in order: the first-call start screen, pending blank frames, a modal dialog, and staged
    /// resource loading. Only after those does the frame counter advance and app.gamPha choose a
    /// case. Init cases set the next phase and jump straight into their steady-state case on the
    /// same frame. Most cases end with goto default, which applies pending soft-key label changes.
    /// The few paths that return directly skip that shared tail.
    /// </summary>
    private void paint_sub(gameSystem.GameLib app) {
        // Working integers shared across all phases. Each case reassigns what it reads, so no
        // value is expected to carry over from one frame to the next.
        int idx, num, value, posX, posY, groupCount, startCursor, hasSaveData, lineCount, work, baseHp, baseSp, enemyIdx, spRate, speedRate, hpRate, defenseRate, attackRate, keepBaiFlag, boxX, boxY, boxWidth, boxHeight;
        // Per-call flag used by the battle set-up phase. Once one enemy becomes a big or small
        // variant it turns true, so at most one variant is rolled per battle build.
        bool variantSet = false;
        // On the very first call only the start screen is drawn and the flag is raised. No input
        // or phase logic runs that frame.
        if (app.init_flg == 0) {
            app.init_flg = 1;
            init_start_draw();
            return;
        }
        // While back_draw_cnt is positive, each frame only clears the 960x640 screen and counts
        // down. Input is not read until it reaches zero.
        if (back_draw_cnt > 0) {
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            back_draw_cnt--;
            return;
        }
        // Font and key state are set before any dialog or phase code, so joyTrg and joyCnt hold
        // this frame's input for everything below.
        setFont(0, KEY_DIR_14);
        key_proc(app);
        // This pairs with ijyou_soubi_chk in the default tail. Both run only while
        // keep_data_chk_start is nonzero, one before the phase logic and one after it.
        if (app.keep_data_chk_start != 0) {
            chr_soubi_keep(app);
        }
        zoom_normal_flg = 0;
        // A modal dialog takes the whole frame. Only the dialog is redrawn and checked for
        // dismissal, and the method returns without running the phase switch or the default tail.
        if (app.dialogFlg != 0) {
            dialog(app, "rewrite");
            // Any of the dismiss trigger bits in this mask close the dialog. Without one of them
            // the dialog simply stays up next frame.
            if ((app.joyTrg & 9216L) != 0L) {
                // Phase KEY_DIR_1 and phase 10 get two frames without a buffer flip after the
                // dialog closes.
                if (app.gamPha == KEY_DIR_1 || app.gamPha == 10) {
                    app.not_flip_cnt = 2;
                }
                // The main and secondary dialog text lines are cleared, and a map redraw is
                // requested so the area under the dialog is repainted.
                app.diaSubStr = string.Empty;
                idx = 0;
                for (; idx < 2; idx++) {
                    app.dia_sub_str[idx] = string.Empty;
                }
                app.dia_sub_str_col_num = 0;
                app.map_rewrite_flg = 1;
                app.dialogFlg = 0;
                app.dialog_disp_flg = 0;
                // When bit 524288 of mnuFlg is set, the party-member selection is reopened over
                // player_max members, and the secondary soft key is pinned to label KEY_DIR_9.
                if ((app.mnuFlg & 524288) != 0) {
                    // Copying the current label number into the change request and zeroing the
                    // number makes the two differ. The default tail then re-sends the label.
                    // Because this path returns before the tail, that happens on the next frame
                    // that reaches default.
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = KEY_DIR_9;
                    app.sftKeyNum2 = KEY_DIR_9;
                    sel_ctrl_init(app, 2, app.selUse, app.player_max);
                    drag_ctrl_wait_set(0, 5);
                } else {
                    // The same forced re-send is applied to both soft keys, restoring whatever
                    // labels were showing before the dialog.
                    app.sftKeyChg = app.sftKeyNum;
                    app.sftKeyNum = 0;
                    app.sftKeyChg2 = app.sftKeyNum2;
                    app.sftKeyNum2 = 0;
                    drag_ctrl_wait_set(0, 5);
                    // After an item or skill dialog, this decides whether the same action can be
                    // repeated. idx acts as a yes/no flag: 1 reopens target selection, 0 ends the
                    // use mode.
                    if (app.item_use_mode != 0) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        idx = 0;
                        // Item modes 1, 2 and 7 continue only while the item is still held. Mode 2
                        // limits the target cursor to a single entry, while the others cover the
                        // whole party.
                        if (app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7) {
                            if (get_have_item_num(app, app.use_item_num, 0) != 0) {
                                idx = 1;
                                if (app.item_use_mode == 2) {
                                    sel_ctrl_init(app, 0, app.selUse, 1);
                                } else {
                                    sel_ctrl_init(app, 0, app.selUse, app.player_max);
                                }
                            }
                        } else if (app.item_use_mode == 5 || app.item_use_mode == 6) {
                            // Skill modes 5 and 6 compare scr_hensu[426 + character] with the SP
                            // cost from ace_shouhi_sp_get. The battle build reads the same slot as
                            // the character's current SP. Mode 6 again limits targeting to one
                            // entry.
                            if (app.scr_hensu[426 + app.use_item_chr] >= ace_shouhi_sp_get(app, app.use_item_chr, skill_data_tbl[(int)app.use_item_num][0], app.use_item_num)) {
                                idx = 1;
                                if (app.item_use_mode == 6) {
                                    sel_ctrl_init(app, 0, app.selUse, 1);
                                } else {
                                    sel_ctrl_init(app, 0, app.selUse, app.player_max);
                                }
                            }
                        }
                        // When the action cannot repeat, the mask -8321 clears bits 8192 and 128
                        // of mnuFlg, and the item, character and mode fields return to their idle
                        // values. selSys is also reset if the item list became empty.
                        if (idx == 0) {
                            app.mnuFlg &= -8321;
                            app.use_item_num = -1;
                            app.use_item_chr = -1;
                            app.item_use_mode = 0;
                            if (app.have_item_list_max <= 0) {
                                app.selSys = 0;
                            }
                            app.sub_cock_draw_cancel_flg = 0;
                        }
                    }
                }
            }
            return;
        }
        // Staged resource loading runs one step per frame. get_res_mode_tbl[get_res_mode - 1] is a
        // script of step codes, and get_res_mode_idx is the position in it. Step code 4 ends the
        // script.
        if (app.get_res_mode != 0) {
            shared_data.sys_window_flg = KEY_DIR_20;
            // Step codes: 1 restarts the animation counter and empties the gauge. 2, 3, 7 and 9
            // fill the gauge to 90, 180, 270 and 360. 3 also checks free space and loads fonts 1
            // and 2. 8 waits on a coroutine. 5, 6 and 10 only advance.
            switch (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx]) {
            case 5:
                break;
            case 6:
                break;
            case 1:
                app.curTim = app.sysTim;
                app.draw_gage_len = 0;
                break;
            case 2:
                app.draw_gage_len = 90;
                break;
            case 3:
                // If check_free_size fails, err_code 2 is raised and the method returns before the
                // index advances. The same step is then retried on the next frame.
                if (check_free_size(app, 409600) == 0) {
                    shared_data.err_code = 2;
                    return;
                }
                char_font_set(app, 1);
                char_font_set(app, 2);
                app.datIni = 1;
                app.draw_gage_len = 180;
                break;
            case 7:
                app.draw_gage_len = 270;
                break;
            case 9:
                app.draw_gage_len = 360;
                break;
            case 8:
                // While coroutine_pha is 1, the decrement here cancels the increment below, so
                // step 8 repeats every frame until the coroutine phase changes.
                if (coroutine_pha == 1) {
                    app.get_res_mode_idx--;
                }
                break;
            case 10:
                break;
            }
            // Code 4 is never stepped past, so once reached the index stays on it until the
            // finishing check clears the mode.
            if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] != 4) {
                app.get_res_mode_idx++;
            }
            // Mode 1 keeps redrawing the start screen. Every other mode shows a black screen with
            // the two-part loading animation, whose frame offset is curTim % 8 * KEY_DIR_SC_DN.
            // That animation is hidden when scr_flg[111] is set.
            if (app.get_res_mode == 1) {
                init_start_draw();
            } else {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                if (app.scr_flg[111] == 0) {
                    draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                    draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.curTim % 8 * KEY_DIR_SC_DN, 0);
                }
            }
            // Loading only finishes when curTim % 8 matches sysTim % 8. sysTim does not advance in
            // this mode, so this waits up to seven extra frames. For example, with sysTim % 8 = 3
            // and curTim % 8 = 6 at code 4, five more frames pass before the mode clears.
            if (get_res_mode_tbl[app.get_res_mode - 1][(int)app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8) {
                app.get_res_mode = 0;
                app.get_res_mode_idx = 0;
                shared_data.sys_window_flg &= -33;
            }
            // In this mode curTim serves as the loading animation's frame counter. The normal
            // per-frame formula below does not run here.
            app.curTim++;
            return;
        }
        // sysTim is the main frame counter. curTim cycles 0..2, changing every 2 frames, and
        // curTim2 cycles 0..2, changing every 4 frames. For example, sysTim = 7 gives curTim = 3 %
        // 3 = 0 and curTim2 = 1 % 3 = 1.
        app.sysTim++;
        app.curTim = app.sysTim / 2 % 3;
        app.curTim2 = app.sysTim / 4 % 3;
        app.key_pad_chg_draw = 0;
        // For pad_chg_wait frames after a pad change, touch positions and the queued player move
        // target are cleared each frame, so stale input cannot start a move.
        if (app.pad_chg_wait != 0) {
            touch_pos_clr();
            ply_next_pos_init(app);
            app.pad_chg_wait--;
        }
        // Locals for individual phases. Each is assigned in the case that uses it before being
        // read.
        int decided;
        long keyTag;
        int msgTop, lineHeight, urlPadding, underlineGap, urlY, urlWidth;
        int[] logoImages;
        string versionSuffix;
        int bannerImage, textLineHeight, buttonX, buttonY, buttonWidth, buttonHeight, buttonTextFlags, confirmed, buttonFlags;
        string jpAppUrl, jpWebUrl, enAppUrl, enWebUrl;
        int contactFlags, newsFlags, attack, baseAttack, magic, baseMagic, defense, baseDefense, speed, maxHp, curHp, maxSp, curSp, tries;
        int[] bossAreaTable;
        int variantChance;
        bool forceSmall;
        int leaderChance;
        int[] levelRates;
        int baseSpeed;
        int[] vitalRates, strengthRates, speedRates;
        UnityEngine.Vector3 position;
        int lightRate;
        float darkenScale, brightenScale;
        int eventDone, touchResult, threshold;
        bool titleDecided;
        // Dispatch on the current phase. Init cases such as 78, 110 and 100 switch gamPha and use
        // goto case to run the steady-state case on the same frame, so no blank frame appears
        // between them.
        switch (app.gamPha) {
        // Boot phase. gamMod is a sub-state machine advanced by one step per frame: 0 checks file
        // space, 20 opens the record store, 3 loads or clears save data, 1 persists the first-run
        // marker, and 2 starts loading and picks the first real phase.
        case 0:
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            _setSoftLabel(app, 1, string.Empty);
            app.sftKeyChg2 = -1;
            app.sftKeyNum2 = 0;
            init_start_draw();
            __setColor(app, 16777215);
            switch (app.gamMod) {
            case 0:
                shared_data.sys_window_flg = 2;
                // err_code 1 is only set when no earlier error is pending, so an earlier code is
                // not overwritten.
                if (shared_data.err_code == 0 && file_free_size(app) == 0) {
                    shared_data.err_code = 1;
                    return;
                }
                app.gamMod = KEY_DIR_8;
                break;
            case 20:
                _initRecordStore(app);
                if (shared_data.err_code != 0) {
                    return;
                }
                app.gamMod = 3;
                break;
            case 3:
                // The first bytes of the system save are read into a scratch buffer. A zero first
                // byte, or a pending gamIniFlg, is treated as no save, and all script flags and
                // variables are cleared.
                data_idx_load(app, app.any_buff, 0, app.sys_save.Length);
                if (app.gamIniFlg || app.any_buff[0] == 0) {
                    app.gamIniFlg = false;
                    idx = 0;
                    // scr_flg and scr_hensu are cleared over 2000 entries each. tmp_hensu is
                    // cleared as three blocks of 114, so the flat index idx * 114 + num covers
                    // entries 0 to 341.
                    for (; idx < 2000; idx++) {
                        app.scr_flg[idx] = 0;
                    }
                    idx = 0;
                    for (; idx < 2000; idx++) {
                        app.scr_hensu[idx] = 0;
                    }
                    idx = 0;
                    for (; idx < 3; idx++) {
                        num = 0;
                        for (; num < 114; num++) {
                            app.tmp_hensu[idx * 114 + num] = 0;
                        }
                    }
                    idx = 0;
                    for (; idx < app.kakin_hensu.Length; idx++) {
                        app.kakin_hensu[idx] = 0;
                    }
                    app.gamMod = 1;
                    snd_vol_chg(app);
                } else {
                    // With a save present, the full system save is loaded. Two 16-bit key
                    // positions are rebuilt low byte first from bytes 200/201 and 202/203: bytes
                    // 0x34, 0x12 give 0x1234.
                    data_idx_load(app, app.sys_save, 0, app.sys_save.Length);
                    snd_vol_chg(app);
                    key_pos_chg((app.sys_save[201] & 255) << 8 | app.sys_save[200] & 255, (app.sys_save[203] & 255) << 8 | app.sys_save[202] & 255);
                    // sys_save[0] marks that the save has been initialised. Mode 1 writes it as 1
                    // and saves, so later boots go straight to mode 2.
                    if (app.sys_save[0] == 0) {
                        app.gamMod = 1;
                    } else {
                        app.gamMod = 2;
                    }
                }
                app.gage_disp_flg = 1;
                break;
            case 1:
                if (app.sys_save[0] != 1) {
                    app.sys_save[0] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                }
                app.gamMod = 2;
                break;
            case 2:
                // Mode 2 starts loading script 1 and then chooses the intro and consent screens
                // (78) or the logo (2). sys_save[KEY_DIR_MOVE] is set to 1 once the consent
                // question has been answered, so the question appears only until then.
                app.get_res_mode = 1;
                app.get_res_mode_idx = 0;
                app.draw_gage_len = 0;
                if (app.sys_save[KEY_DIR_MOVE] == 0) {
                    app.gamPha = 78;
                } else {
                    app.gamPha = 2;
                }
                app.gage_disp_flg = 0;
                app.fade_cnt = 0;
                shared_data.key_spr_not_draw = 1;
                analytics_setting(app);
                // Button mapping data is initialised when its check asks for it. icade_active then
                // follows sys_save[101], so the saved option decides the input mode from the first
                // frame.
                if (icade_btn_data_init_chk()) {
                    icade_btn_data_init();
                }
                icade_joy_data_work_set();
                if (app.sys_save[101] != 0) {
                    icade_active = true;
                } else {
                    icade_active = false;
                }
                icade_key_csr_init();
                break;
            }
            // Boot steps fall into the shared tail so soft-key requests made here are applied.
            goto default;
        // Intro message set-up. time_f records when the message appeared, so the continue prompt
        // can wait three seconds of real time. genCnt 0 means no fade is in progress.
        case 78:
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            app.time_f = UnityEngine.Time.time;
            app.gamPha = 79;
            app.genCnt = 0;
            app.gamIniFlg2 = false;
            goto case 79;
        case 79:
            // The heading line is drawn with outline style 5. The remaining lines are centred at
            // 84 + idx * KEY_DIR_24, so the body starts one line below the heading's row.
            window_draw(app, -screen_ofx, 0, screen_width, 640, KEY_DIR_20);
            __setColor(app, 16776960);
            setHutiColor(app, 0);
            if (japan) {
                drawString_sub(app, shokai_msg_str[0], 480, 116, 5);
            } else {
                drawString_sub(app, e_shokai_msg_str[0], 480, 116, 5);
            }
            __setColor(app, 16777215);
            if (japan) {
                num = shokai_msg_str.Length;
            } else {
                num = e_shokai_msg_str.Length;
            }
            idx = 1;
            for (; idx < num; idx++) {
                if (japan) {
                    drawStringCenter(shokai_msg_str[idx], 480, 84 + idx * KEY_DIR_24);
                } else {
                    drawStringCenter(e_shokai_msg_str[idx], 480, 84 + idx * KEY_DIR_24);
                }
            }
            // The prompt only appears after three seconds. Until then no key region is registered,
            // so input cannot dismiss the message. The indicator bobs by sysTim / 4 % 5, which is
            // 0 to 4 pixels.
            if (UnityEngine.Time.time - app.time_f >= 3f) {
                if (app.genCnt == 0) {
                    sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
                    draw_ptn(app, 249, 930, 570 + app.sysTim / 4 % 5);
                    if ((app.joyTrg & 5120L) != 0L) {
                        app.genCnt = 5;
                    }
                } else {
                    // The fade-out alpha is 255 * (5 - genCnt) / 5, computed before the decrement.
                    // genCnt 5, 4, 3, 2, 1 gives 0, 51, 102, 153, 204. When genCnt reaches 0 the
                    // consent question (110) starts.
                    fillRectRGB(0, 0, 960, 640, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_12, 0, 1);
                    app.genCnt--;
                    if (app.genCnt == 0) {
                        app.gamPha = 110;
                    }
                }
            }
            goto default;
        case 110:
            // Consent question set-up. genFlg 1 starts a five-frame fade in from black, and the
            // cursor is placed on option 0 of 2.
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            app.gamPha = 111;
            app.genFlg = 1;
            app.genCnt = 5;
            app.selAsk = 0;
            sel_ctrl_init(app, 0, app.selAsk, 2);
            goto case 111;
        case 111:
            // genFlg drives this screen. 1 fades in. 2 waits with no cursor highlighted. 0 is
            // normal selection. 3 up to KEY_DIR_4 is the brief highlight after a choice, and it
            // then falls to 0 so the final fade-out branch runs.
            decided = 0;
            keyTag = 0L;
            window_draw(app, -screen_ofx, 0, screen_width, 640, KEY_DIR_20);
            msgTop = KEY_DIR_ANA_ALL;
            lineHeight = KEY_DIR_24;
            __setColor(app, 16777215);
            if (japan) {
                lineCount = analytics_qes_msg_str.Length;
            } else {
                lineCount = e_analytics_qes_msg_str.Length;
            }
            idx = 0;
            for (; idx < lineCount; idx++) {
                if (japan) {
                    drawStringCenter(analytics_qes_msg_str[idx], 480, msgTop + idx * lineHeight);
                } else {
                    drawStringCenter(e_analytics_qes_msg_str[idx], 480, msgTop + idx * lineHeight);
                }
            }
            // The privacy link sits five line heights below the message top. A touch box padded 10
            // pixels on each side is registered around it. For a 300-pixel-wide link the box is
            // 320 wide at x = 320.
            urlY = msgTop + 5 * lineHeight;
            urlPadding = 10;
            underlineGap = 4;
            if (japan) {
                urlWidth = get_str_width(analytics_privacy_url);
            } else {
                urlWidth = get_str_width(e_analytics_privacy_url);
            }
            boxWidth = urlWidth + urlPadding * 2;
            boxHeight = lineHeight;
            boxX = (960 - boxWidth) / 2;
            boxY = urlY - underlineGap;
            sys_key_req(KEY_DIR_10, boxX, boxY, boxWidth, boxHeight, 1, 2);
            __setColor(app, 65535);
            if (japan) {
                drawStringCenter(analytics_privacy_url, 480, urlY);
            } else {
                drawStringCenter(e_analytics_privacy_url, 480, urlY);
            }
            // The underline is the link text's own width and 2 pixels tall, placed 4 pixels below
            // the text height. A 300-pixel link gives x = (960 - 300) / 2 = 330.
            boxWidth = urlWidth;
            boxHeight = 2;
            underlineGap = 4;
            boxX = (960 - boxWidth) / 2;
            boxY = urlY + str_getHeight() + underlineGap;
            _fillRect(boxX, boxY, boxWidth, boxHeight);
            idx = 0;
            for (; idx < app.selMax; idx++) {
                value = KEY_DIR_20;
                num = 1;
                __setColor(app, 16777215);
                // Only the current option is highlighted, and only in states 0 and 3 or above.
                // State 3 and above adds bit 1048576 to the frame style, so a just-confirmed
                // choice draws differently from a plain cursor.
                if (idx == app.selAsk) {
                    if (app.genFlg == 0 || app.genFlg >= 3) {
                        value = 32800;
                        if (app.genFlg >= 3) {
                            value |= 1048576;
                        }
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        num |= 4;
                    }
                }
                // keyTag stays 0 while any fade is running, so the buttons get no key tag until
                // genCnt is back at 0.
                if (app.genCnt == 0) {
                    keyTag = KEY_DIR_0 + idx;
                }
                // The buttons are 684 by 60, centred at x = 138, and stacked from y 460 with a
                // KEY_DIR_8 gap between them.
                boxWidth = 684;
                boxHeight = 60;
                boxX = (960 - boxWidth) / 2;
                boxY = 460 + idx * (boxHeight + KEY_DIR_8);
                draw_win_cur_area(app, boxX, boxY, boxWidth, boxHeight, value, keyTag);
                if (japan) {
                    drawString_sub(app, analytics_qes_str[idx], boxX + boxWidth / 2, boxY + boxHeight / 2 - 10, num);
                } else {
                    drawString_sub(app, e_analytics_qes_str[idx], boxX + boxWidth / 2, boxY + boxHeight / 2 - 10, num);
                }
            }
            if (app.genCnt == 0) {
                // A touch is taken only when none of the held bits in 1225 are down.
                // get_sc_key_idx turns the touched key into an option index. Touching the option
                // already selected confirms it. Touching the other one moves the cursor, and in
                // state 2 it confirms at once.
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L) {
                    idx = app.selAsk;
                    app.selAsk = get_sc_key_idx(app.joyTrg & 12288L);
                    if (idx == app.selAsk) {
                        decided = 1;
                    } else {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        sel_ctrl_init(app, 0, app.selAsk, app.selMax);
                        if (app.genFlg == 2) {
                            decided = 1;
                        }
                    }
                }
                // The select key confirms only in state 0, where a cursor is visibly on an option.
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.genFlg == 0) {
                    decided = 1;
                }
                // Option 0 stores 0 and option 1 stores 1 in sys_save[KEY_DIR_SHARP]. The answered
                // marker is then set and the save written, and analytics_setting is re-run with
                // the new value. genFlg 3 with genCnt 5 starts the highlight and then the fade
                // out.
                if (decided != 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    if (app.selAsk == 0) {
                        app.sys_save[KEY_DIR_SHARP] = 0;
                    } else {
                        app.sys_save[KEY_DIR_SHARP] = 1;
                    }
                    app.sys_save[KEY_DIR_MOVE] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.genCnt = 5;
                    analytics_setting(app);
                    app.genFlg = 3;
                } else if ((app.joyTrg & 4194304L) != 0L) {
                    if (japan) {
                        UnityEngine.Application.OpenURL(analytics_privacy_url);
                    } else {
                        UnityEngine.Application.OpenURL(e_analytics_privacy_url);
                    }
                } else if (app.genFlg == 2) {
                    if ((app.joyTrg & 1L) != 0L) {
                        app.selAsk = 0;
                        app.genFlg = 0;
                    } else if ((app.joyTrg & 8L) != 0L) {
                        app.selAsk = 1;
                        app.genFlg = 0;
                    }
                    if (app.genFlg == 0) {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        sel_ctrl_init(app, 0, app.selAsk, 2);
                    }
                } else if (app.genFlg == 0) {
                    app.selAsk = UpdateSelection(app);
                }
            } else if (app.genFlg == 1) {
                // The fade in uses alpha 255 * genCnt / 5. genCnt 5 to 1 gives 255, 204, 153, 102,
                // 51, and at 0 the screen waits in state 2.
                fillRectRGB(0, 0, 960, 640, 0 | (255 * app.genCnt / 5 & 255) << KEY_DIR_12, 0, 1);
                app.genCnt--;
                if (app.genCnt == 0) {
                    app.genFlg = 2;
                }
            } else if (app.genFlg >= 3) {
                app.genFlg++;
                if (app.genFlg >= KEY_DIR_4) {
                    app.genFlg = 0;
                }
            } else {
                fillRectRGB(0, 0, 960, 640, 0 | (255 * (5 - app.genCnt) / 5 & 255) << KEY_DIR_12, 0, 1);
                app.genCnt--;
                if (app.genCnt == 0) {
                    app.gamPha = 2;
                }
            }
            goto default;
        case 2:
            // Logo set-up. game_q_save_data is reset to -1, meaning unknown, so the title
            // re-checks for a quick save. ver_str is built here for the version report sent after
            // the logo.
            game_q_save_data = -1L;
            _setSoftLabel(app, 0, string.Empty);
            app.sftKeyChg = -1;
            app.sftKeyNum = 0;
            app.logo_idx = 0;
            app.fade_cnt = 0;
            ver_str = "ver:" + Binding.ver_str_get();
            init_start_end();
            goto case 3;
        case 3:
            // logo_idx indexes this one-entry list, so only index 0 is valid when it is used.
            // logo_cnt takes that logo's duration, and fade_cnt 5 starts fully black.
            logoImages = new int[]{1};
            image_ptn_set_name_png(app, "set", 1, null, -1, logoImages[app.logo_idx], KEY_ALL_WORK_IDX);
            app.logo_cnt = logo_cnt_tim[app.logo_idx];
            app.fade_cnt = 5;
            app.gamPha = 4;
            goto default;
        // Logo display on a white background. Clipping is switched off around the full-screen
        // sprite at x -88 and switched back on afterwards. fade_cnt is the overlay strength from 0
        // to 5.
        case 4:
            __setColor(app, 16777215);
            _fillRect(0, 0, 960, 640);
            clip_enable_flg = false;
            SprReq(shared_data.all_img[1], -88, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
            clip_enable_flg = true;
            fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_12, 0, 1);
            i3d_flush(app);
            // When the timer runs out, logo_pha_chg gives the next phase. Reaching phase 5 means
            // the logo sequence is done: sys_save[KEY_DIR_25] is set to 99, which shows the
            // message button on the title, and the version string is reported once.
            if (app.logo_cnt == 0) {
                app.gamPha = logo_pha_chg[app.logo_idx];
                app.logo_idx++;
                if (app.gamPha == 5) {
                    app.sys_save[KEY_DIR_25] = 99;
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    app.gamPha = 5;
                    app.genCnt = 0;
                    versionSuffix = string.Empty;
                    // A nonzero shared_data.crack_flg adds the suffix "a" to the reported version
                    // string.
                    if (shared_data.crack_flg != 0) {
                        versionSuffix += "a";
                    }
                    analytics_send(app, "asdivinehearts_version", "send_versionName", ver_str + versionSuffix, 1L);
                }
            } else {
                sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
                // Once the fade in has finished, a press sets logo_cnt to 5 so only the fade out
                // remains.
                if (app.fade_cnt == 0 && (app.joyTrg & 5120L) != 0L) {
                    app.logo_cnt = 5;
                }
                // Counting down: while logo_cnt is 5 or more, fade_cnt falls toward 0 (fade in).
                // Below 5 it rises (fade out). With a duration of 60, frames 1 to 5 fade in and
                // the final countdown frames fade back to black.
                app.logo_cnt--;
                if (app.logo_cnt < 5) {
                    app.fade_cnt++;
                } else if (app.fade_cnt != 0) {
                    app.fade_cnt--;
                }
            }
            goto default;
        case 100:
            // Promotion screen set-up. The news window is released first. The soft key gets label
            // 3, and selNum holds no choice until a button is pressed.
            news_window_release();
            app.sftKeyChg = 3;
            app.sftKeyChg2 = 0;
            app.selNum = 0;
            bannerImage = 0;
            image_ptn_set_name_png(app, "sinbg", 2, null, -1, bannerImage, KEY_ALL_WORK_IDX);
            app.gamPha = 101;
            goto case 101;
        // The banner fills the screen behind a 700 by 250 panel. The panel is centred at x 130 and
        // sits KEY_DIR_4 pixels above the bottom edge. Its border is three nested one-pixel
        // rectangles in different colours.
        case 101:
            clip_enable_flg = false;
            SprReq(shared_data.all_img[2], -88, 0, -1, -1, -1, -1, 0, 0, 200, 200, 0, -1, 0);
            clip_enable_flg = true;
            boxWidth = 700;
            boxHeight = 250;
            posX = (960 - boxWidth) / 2;
            posY = 640 - boxHeight - KEY_DIR_4;
            fillRectRGB(posX, posY, boxWidth, boxHeight, -2147192900, 0, 1);
            __setColor(app, 2434341);
            _drawRect(posX, posY, boxWidth, boxHeight);
            __setColor(app, 13618653);
            _drawRect(posX + 1, posY + 1, boxWidth - 2, boxHeight - 2);
            __setColor(app, 7828625);
            _drawRect(posX + 2, posY + 2, boxWidth - 4, boxHeight - 4);
            boxY = posY + KEY_DIR_4;
            textLineHeight = KEY_DIR_18;
            __setColor(app, 16777215);
            setHutiColor(app, 0);
            if (japan) {
                drawString_sub(app, "KEMCOのFacebookページを「いいね！」して", 480, boxY, 5);
                drawString_sub(app, "最新情報やセール情報をゲット！", 480, boxY + textLineHeight, 5);
            } else {
                drawString_sub(app, "Click ”Like” on Priritec's Facebook page to receive", 480, boxY, 5);
                drawString_sub(app, "the latest updates and sales information!", 480, boxY + textLineHeight, 5);
            }
            // The 660 by 80 action button is centred at x 150, 100 pixels into the panel. Its
            // label is vertically centred using KEY_DIR_14 as the text height.
            buttonWidth = 660;
            buttonHeight = 80;
            buttonX = (960 - buttonWidth) / 2;
            buttonY = posY + 100;
            buttonFlags = 32832;
            draw_win_cur_area(app, buttonX, buttonY, buttonWidth, buttonHeight, buttonFlags, 10L);
            buttonTextFlags = 5;
            __setColor(app, 16776960);
            setHutiColor(app, 0);
            if (japan) {
                drawString_sub(app, "KEMCOのFacebookページへ", 480, buttonY + (buttonHeight - KEY_DIR_14) / 2, buttonTextFlags);
            } else {
                drawString_sub(app, "Go to Priritec's Facebook page", 480, buttonY + (buttonHeight - KEY_DIR_14) / 2, buttonTextFlags);
            }
            draw_ptn(app, 80, buttonX + KEY_DIR_12 - KEY_DIR_3, buttonY + (buttonHeight - KEY_DIR_ASTER) / 2);
            shared_data.key_spr_not_draw = 1;
            cock_waku_draw(app, 0);
            confirmed = 0;
            // Soft key 1 means back, selNum 3, and returns to the title set-up (5). Select means
            // go, selNum 2: it keeps the message-button marker at 99, saves, logs the event and
            // moves to phase 102.
            if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                confirmed = 1;
                app.selNum = 3;
            } else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                confirmed = 1;
                app.selNum = 2;
            }
            if (confirmed != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (app.selNum == 2) {
                    app.sys_save[KEY_DIR_25] = 99;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.gamPha = 102;
                    analytics_send_idx(app, KEY_DIR_13, 1L);
                } else {
                    app.gamPha = 5;
                }
            }
            goto default;
        case 102:
            // gamPha is set to 5 before the page opens, so after the external jump the next frame
            // rebuilds the title screen.
            app.gamPha = 5;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            if (japan) {
                jpAppUrl = "fb://profile/175931119134833";
                jpWebUrl = "http://www.facebook.com/priritec.japan";
                jump_web_page2(jpAppUrl, jpWebUrl);
            } else {
                enAppUrl = "fb://profile/146054502129871";
                enWebUrl = "http://www.facebook.com/priritec.global";
                jump_web_page2(enAppUrl, enWebUrl);
            }
            goto default;
        case 106:
            // Contact flow. Phase 107 starts the contact request and returns straight to the title
            // loop (7), skipping the title rebuild in phases 5 and 6.
            news_window_release();
            app.gamPha = 107;
            goto case 107;
        case 107:
            app.gamPha = 7;
            // otoiawase_wait gives eight frames during which the title loop clears joyTrg and
            // hides the contact button, so the same press cannot fire twice.
            otoiawase_wait = 8;
            otoiawase_req();
            goto case 7;
        case 5:
            // Full title rebuild. The paid-currency block is reloaded from slot 6, battle and map
            // assets are freed, and play timers are zeroed. The title images are loaded into slots
            // 1, 2, 3 and KEY_DIR_22.
            game_q_save_data = -1L;
            data_idx_load_short(app, app.kakin_hensu, 6, app.kakin_hensu.Length * 2);
            shared_data.sys_window_flg = 4;
            app.joy_wait = 6L;
            app.joyTrg = 0L;
            app.selOpt = 0;
            app.selOptSta = 0;
            snd_stop(app, 0);
            ctl_img_free(app);
            btl_chr_img_init(app);
            map_chr_img_free(app);
            btl_voi_all_release();
            GSYS.game_btl_flg = false;
            app.fldNum = -1;
            app.plaNum = -1;
            app.startGameTime = app.suspendTime = 0L;
            app.cur_col = 0;
            app.clr_save_flg = 0;
            if (icade_btn_data_init_chk()) {
                icade_btn_data_init();
            }
            icade_joy_data_work_set();
            // If free space is short, err_code 2 is raised and the method returns before any title
            // image is loaded.
            if (check_free_size(app, 307200) == 0) {
                shared_data.err_code = 2;
                return;
            }
            app.keep_data_chk_start = 0;
            image_ptn_set_name_pngE(app, "set", 1, title_new_ptn, 445, 0, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", 2, null, -1, 3, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set", 3, null, -1, 10, KEY_ALL_WORK_IDX);
            image_ptn_set_name_png(app, "set1", KEY_DIR_22, kumo03_ptn, 450, KEY_DIR_17, KEY_ALL_WORK_IDX);
            draw_title_init(app);
            app.logo_cnt = 0;
            app.logo_idx = 0;
            // fade_cnt 5 makes the title fade in from black. logo_cnt 0 means the "press to start"
            // stage is shown before the menu.
            app.fade_cnt = 5;
            idx = 1;
            // Layer zooms 1 to 7 are reset to 1. bk_layer_zoom 0 means there is no saved zoom to
            // restore.
            for (; idx < 8; idx++) {
                layer_zoom[idx] = 1f;
            }
            app.bk_layer_zoom = 0f;
            app.game_load_flg = 0;
            back_enable_flg = 1;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            app.pad_chg_wait = 0;
            goto case 6;
        case 6:
            // Per-entry title state. This runs when coming back from sub-menus as well as after a
            // rebuild.
            game_q_save_flg = 1L;
            game_q_save_data = -1L;
            startCursor = 0;
            app.ttlDsp = 0;
            app.worpWalk = 0;
            app.mini_map_wait = 0;
            app.mini_map_pos = 255;
            hasSaveData = 0;
            save_item_make(app);
            // If any of the three save slots has a nonzero first byte, the load option is enabled
            // (ttlDsp 1) and the cursor starts on Load (1) instead of New Game (0).
            idx = 0;
            for (; idx < 3; idx++) {
                if (app.sav_tmp_dat[idx][0] != 0) {
                    hasSaveData = 1;
                    break;
                }
            }
            if (hasSaveData != 0) {
                app.ttlDsp = 1;
                startCursor = 1;
            }
            sel_ctrl_init(app, 0, startCursor, 4);
            // A quick save moves the cursor to Continue (6), overriding the cursor chosen above.
            if (quick_save_chk(app) != 0) {
                app.selNum = 6;
            }
            if (app.sys_save[101] != 0) {
                icade_active = true;
            } else {
                icade_active = false;
            }
            icade_key_csr_init();
            app.endFlg = 0;
            app.genFlg = 0;
            app.genCnt = 0;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            app.taiken_save_flg = 0;
            app.efe_wait_pha = 0;
            app.efe_wait_worp_x = -1;
            app.debComIdx = 0;
            app.bk_bgm = 0;
            // bk_gamPha 6 records where to return. The title loop (7) runs on this same frame.
            app.bk_gamPha = 6;
            app.gamPha = 7;
            app.keep_data_chk_start = 0;
            shared_data.sys_window_flg = KEY_DIR_4;
            shared_data.key_spr_not_draw = 1;
            app.menu_act_time = 0;
            gctrl_game_init(app);
            app.review_flg = 0;
            movie_loop_cnt = 0;
            app.efe_end_next_pha = 0;
            goto case 7;
        case 7:
            // A value of -1 means the quick-save check has not run. It runs only once per stay on
            // the title, and the result (0 or 1) decides which button row is drawn.
            if (game_q_save_data == -1L) {
                game_q_save_data = 0L;
                if (quick_save_chk(app) != 0) {
                    game_q_save_data = 1L;
                }
            }
            shared_data.enable_vol = 1;
            app.btl_jump = app.title_jump = 0;
            app.kakin_jump_flg = 0;
            app.sync_time = 90;
            bgm_req(app, 0);
            app.selNum = icade_key_csr_get(app.selNum);
            __setColor(app, 786487);
            draw_title(app);
            i3d_flush(app);
            __setColor(app, 16776960);
            setHutiColor(app, 0);
            // logo_cnt -1 means the menu is showing. Any other value shows the full-screen "press
            // to start" region, and a select press switches to the menu.
            if (app.logo_cnt == -1) {
                // With crack_flg zero the bottom row has Help, Option and Review at x 14, 358 and
                // 690. Otherwise only Help and Option are drawn, at x 192 and 524.
                if (shared_data.crack_flg == 0) {
                    if (japan) {
                        draw_ptn_key(app, "HELP", KEY_DIR_14, 514, KEY_DIR_1, 3, app.selNum);
                        draw_ptn_key(app, "OPTION", 358, 514, KEY_DIR_3, 2, app.selNum);
                        draw_ptn_key(app, "REVIEW", 690, 514, KEY_DIR_5, 9, app.selNum);
                    } else {
                        draw_ptn_key(app, "Help", KEY_DIR_14, 514, KEY_DIR_1, 3, app.selNum);
                        draw_ptn_key(app, "Option", 358, 514, KEY_DIR_3, 2, app.selNum);
                        draw_ptn_key(app, "Review", 690, 514, KEY_DIR_5, 9, app.selNum);
                    }
                } else if (japan) {
                    draw_ptn_key(app, "HELP", 192, 514, KEY_DIR_1, 3, app.selNum);
                    draw_ptn_key(app, "OPTION", 524, 514, KEY_DIR_3, 2, app.selNum);
                } else {
                    draw_ptn_key(app, "Help", 192, 514, KEY_DIR_1, 3, app.selNum);
                    draw_ptn_key(app, "Option", 524, 514, KEY_DIR_3, 2, app.selNum);
                }
                // With a quick save the top row is Continue, New Game and Load. Otherwise only New
                // Game and Load are drawn, centred. The load button gets a final argument of 1
                // when no save slot is used.
                if (game_q_save_data == 1L) {
                    if (japan) {
                        draw_ptn_key(app, "CONTINUE", KEY_DIR_14, 410, KEY_DIR_12, 6, app.selNum);
                        draw_ptn_key(app, "NEW GAME", 358, 410, KEY_DIR_0, 0, app.selNum);
                        draw_ptn_key2(app, "LOAD GAME", 690, 410, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                    } else {
                        draw_ptn_key(app, "Continue", KEY_DIR_14, 410, KEY_DIR_12, 6, app.selNum);
                        draw_ptn_key(app, "New Game", 358, 410, KEY_DIR_0, 0, app.selNum);
                        draw_ptn_key2(app, "Load Game", 690, 410, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                    }
                } else if (japan) {
                    draw_ptn_key(app, "NEW GAME", 192, 410, KEY_DIR_0, 0, app.selNum);
                    draw_ptn_key2(app, "LOAD GAME", 524, 410, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                } else {
                    draw_ptn_key(app, "New Game", 192, 410, KEY_DIR_0, 0, app.selNum);
                    draw_ptn_key2(app, "Load Game", 524, 410, 14, 1, app.selNum, app.ttlDsp != 0 ? 0 : 1);
                }
                // The news window is only driven once the fade in has finished.
                if (app.fade_cnt == 0) {
                    news_window_ctrl();
                }
                // The contact button sits 184 pixels in from the right edge of the visible area.
                // It is highlighted only when selNum is 7 and sys_save[KEY_DIR_19] is nonzero.
                // While otoiawase_wait counts down, it is hidden and input is cleared.
                if (otoiawase_wait == 0) {
                    boxWidth = 180;
                    boxHeight = USER_KEY_BUTTON_MAX;
                    boxX = screen_ofx + (960 - (boxWidth + 4));
                    boxY = 2;
                    contactFlags = KEY_DIR_20;
                    if (app.selNum == 7 && app.sys_save[KEY_DIR_19] != 0) {
                        contactFlags = 32800;
                    }
                    sys_key_req_num_tag(7, 1);
                    draw_win_cur_area(app, boxX, boxY, boxWidth, boxHeight, contactFlags, KEY_LADDER);
                    __setColor(app, 16777215);
                    setHutiColor(app, 0);
                    if (japan) {
                        drawString_sub(app, "お問い合わせ", boxX + boxWidth / 2, boxY + (boxHeight - font_size) / 2, 5);
                    } else {
                        drawString_sub(app, "Contact", boxX + boxWidth / 2, boxY + (boxHeight - font_size) / 2, 5);
                    }
                } else {
                    otoiawase_wait--;
                    app.joyTrg = 0L;
                }
                // The message button appears only when sys_save[KEY_DIR_25] is 99, a value written
                // when the logo sequence ends and when the promotion link is followed.
                if (app.sys_save[KEY_DIR_25] == 99) {
                    boxWidth = 180;
                    boxHeight = USER_KEY_BUTTON_MAX;
                    boxX = 4 - screen_ofx;
                    boxY = 2;
                    newsFlags = KEY_DIR_20;
                    if (app.selNum == 8 && app.sys_save[KEY_DIR_19] != 0) {
                        newsFlags = 32800;
                    }
                    sys_key_req_num_tag(8, 1);
                    draw_win_cur_area(app, boxX, boxY, boxWidth, boxHeight, newsFlags, KEY_MANUVA);
                    __setColor(app, 16777215);
                    setHutiColor(app, 0);
                    if (japan) {
                        drawString_sub(app, "新\u3000着", boxX + boxWidth / 2, boxY + (boxHeight - font_size) / 2, 5);
                    } else {
                        drawString_sub(app, "Message", boxX + boxWidth / 2, boxY + (boxHeight - font_size) / 2, 5);
                    }
                }
            } else {
                sys_key_req(10, -screen_ofx, 0, screen_width, 640, 1, 2);
                if ((app.joyTrg & _KEY_DIR_SELECT) != 0L) {
                    app.logo_cnt = -1;
                }
            }
            titleDecided = false;
            // Menu input is ignored while a menu transition animates (menu_act_time nonzero).
            // endFlg forces the block. Otherwise a trigger from the mask is needed, and only after
            // the fade has finished.
            if (app.menu_act_time == 0) {
                if (app.endFlg != 0 || (app.joyTrg & 17035264L) != 0L && app.fade_cnt == 0) {
                    // idx has three outcomes. 0 commits selNum. 1 means the cursor moved, which
                    // only plays a sound. 2 means Load was pressed with no save, which does
                    // nothing. Pressing the button that is already selected leaves idx 0 and so
                    // commits it.
                    idx = 0;
                    if ((app.joyTrg & _KEY_DIR_0) != 0L) {
                        if (app.selNum != 0) {
                            app.selNum = 0;
                            shared_data._selNum = 0;
                            idx = 1;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_1) != 0L) {
                        if (app.selNum != 3) {
                            app.selNum = 3;
                            shared_data._selNum = 3;
                            idx = 1;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_2) != 0L) {
                        if (app.selNum != 1) {
                            app.selNum = 1;
                            shared_data._selNum = 1;
                            idx = 1;
                        }
                        // Load with no saves is always treated as a non-action, even when the
                        // press has just moved the cursor onto it.
                        if (app.ttlDsp == 0) {
                            idx = 2;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_3) != 0L) {
                        if (app.selNum != 2) {
                            app.selNum = 2;
                            shared_data._selNum = 2;
                            idx = 1;
                        }
                    } else if ((app.joyTrg & _KEY_DIR_5) != 0L) {
                        if (app.selNum != 9) {
                            app.selNum = 9;
                            shared_data._selNum = 9;
                            idx = 1;
                        }
                    } else if ((app.joyTrg & 16777216L) != 0L && app.selNum != 6) {
                        app.selNum = 6;
                        shared_data._selNum = 6;
                        idx = 1;
                    }
                    // In touch mode a tap on a different button commits at once instead of only
                    // moving the cursor.
                    if (touch_mode != 0 && idx == 1) {
                        idx = 0;
                    }
                    // Commit: soft labels are cleared, input is held off for three frames, the run
                    // flags are reset, and the menu state is initialised before branching on the
                    // chosen button.
                    if (idx == 0) {
                        news_window_release();
                        _setSoftLabel(app, 1, string.Empty);
                        app.sftKeyChg2 = -1;
                        app.sftKeyNum2 = 0;
                        _setSoftLabel(app, 0, string.Empty);
                        app.sftKeyChg = -1;
                        app.sftKeyNum = 0;
                        app.joy_wait = 3L;
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.continue_flg = 0;
                        app.con_mst_flg = 0;
                        app.worpFlg = 0;
                        app.efe_draw_flg = 0;
                        app.kakin_shop_flg = 0;
                        menu_init();
                        // Continue stops all audio, frees the title images, and loads the quick
                        // save. It then returns directly, so the default tail does not run on this
                        // frame.
                        if (app.selNum == 6) {
                            bgm_stop(app);
                            snd_stop(app, 0);
                            image_delete(app, 1);
                            image_delete(app, 2);
                            image_delete(app, 3);
                            image_delete(app, KEY_DIR_22);
                            game_load(app, 3);
                            app.not_flip_cnt = 2;
                            return;
                        }
                        // Option (2) goes to phase KEY_DIR_5, Help (3) to 14, and Load (1) to
                        // KEY_DIR_8. Each sets title_jump so the sub-menu knows to return to the
                        // title. Review (9) goes to 80. Any other selNum opens difficulty
                        // selection (57) with the cursor on the second entry.
                        if (app.selNum == 2) {
                            app.sftKeyChg = 0;
                            app.selOpt = 0;
                            app.selOptSta = 0;
                            app.gamPha = KEY_DIR_5;
                            app.selMnu = 9;
                            app.title_jump = 1;
                            app.selSys = app.selGrp = 4;
                        } else if (app.selNum == 3) {
                            app.help_idx = app.help_sub_idx = 0;
                            app.help_idx_sta = 0;
                            app.sftKeyChg = 0;
                            app.selMnu = 9;
                            app.gamPha = 14;
                            app.title_jump = 1;
                            app.selSys = app.selGrp = 3;
                        } else if (app.selNum == 1) {
                            app.gamPha = KEY_DIR_8;
                            app.selMnu = 9;
                            app.title_jump = 1;
                            app.selSys = app.selGrp = 1;
                        } else if (app.selNum == 9) {
                            app.gamPha = 80;
                            app.title_jump = 1;
                            analytics_send_idx(app, KEY_DIR_8, 1L);
                        } else {
                            app.gamPha = 57;
                            app.sftKeyChg = 3;
                            icade_key_csr_init();
                            sel_ctrl_init(app, 1, 1, 2);
                        }
                    } else if (idx == 1) {
                        snd_req_sub(app, KEY_DIR_9, 1);
                    }
                    titleDecided = true;
                }
            }
            // These checks run only when the main menu block did not act this frame. Contact
            // (4194304) and message (8388608) switch phases only while the title loop is still the
            // current phase.
            if (!titleDecided) {
                if (app.fade_cnt == 0) {
                    if (app.gamPha == 7) {
                        if ((app.joyTrg & 4194304L) != 0L) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.gamPha = 106;
                        } else if ((app.joyTrg & 8388608L) != 0L && app.sys_save[KEY_DIR_25] == 99) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.gamPha = 100;
                        }
                    }
                    snd_on_off_chk(app);
                }
                // A positive fade_cnt fades in from black with alpha 255 * fade_cnt / 5, falling
                // each frame. A negative count uses 255 * (5 + fade_cnt) / 5, rising toward black:
                // -5 gives 0 and -1 gives 204. When it reaches zero it is set to 9999 instead.
                if (app.fade_cnt != 0) {
                    if (app.fade_cnt > 0) {
                        str_canvas_flush();
                        fillRectRGB(0, 0, 960, 640, 0 | (255 * app.fade_cnt / 5 & 255) << KEY_DIR_12, 0, 1);
                        i3d_flush(app);
                        app.fade_cnt--;
                    } else {
                        str_canvas_flush();
                        fillRectRGB(0, 0, 960, 640, 0 | (255 * (5 + app.fade_cnt) / 5 & 255) << KEY_DIR_12, 0, 1);
                        i3d_flush(app);
                        app.fade_cnt++;
                        if (app.fade_cnt == 0) {
                            app.fade_cnt = 9999;
                        }
                    }
                }
            }
            // While a menu transition is running, the title backdrop animation is stepped and its
            // end is checked.
            if (app.menu_act_time != 0) {
                title_menu_back(app);
                title_menu_back_end(app);
            }
            goto default;
        case 57:
            // Difficulty selection is drawn over the title. The four buttons are 202 by 72 at y
            // 395. A translucent band from y 490 holds the heading and one description line per
            // difficulty.
            bgm_req(app, 0);
            app.selNum = icade_key_csr_get(app.selNum);
            __setColor(app, 786487);
            draw_title(app);
            if (japan) {
                draw_ptn_key_sub(app, "EASY", KEY_DIR_18, 395, 202, 72, KEY_DIR_0, 0, app.selNum, 0);
                draw_ptn_key_sub(app, "NORMAL", 255, 395, 202, 72, KEY_DIR_1, 1, app.selNum, 0);
                draw_ptn_key_sub(app, "HARD", 480, 395, 202, 72, 14, 2, app.selNum, 0);
                draw_ptn_key_sub(app, "HELL", 705, 395, 202, 72, KEY_DIR_3, 3, app.selNum, 0);
            } else {
                draw_ptn_key_sub(app, "Easy", KEY_DIR_18, 395, 202, 72, KEY_DIR_0, 0, app.selNum, 0);
                draw_ptn_key_sub(app, "Normal", 255, 395, 202, 72, KEY_DIR_1, 1, app.selNum, 0);
                draw_ptn_key_sub(app, "Hard", 480, 395, 202, 72, 14, 2, app.selNum, 0);
                draw_ptn_key_sub(app, "Expert", 705, 395, 202, 72, KEY_DIR_3, 3, app.selNum, 0);
            }
            fillRectRGB(-screen_ofx, 490, screen_width, 150, -872415232, -1, 1);
            if (japan) {
                __setColor(app, 16774950);
                drawStringCenter("難易度を選択してください。", 480, 490);
                __setColor(app, 16777215);
                drawStringCenter("EASY: 初心者向けで、敵が弱めに設定されています。", 480, 520);
                drawStringCenter("NORMAL: 敵の強さがバランス良く設定されています。", 480, 550);
                __setColor(app, 16746649);
                drawStringCenter("HARD: かなり敵が強く、獲得経験値なども少し高めに設定されています。", 480, 580);
                __setColor(app, 16724804);
                drawStringCenter("HELL: 上級者向けでとても敵が強く、獲得経験値なども高く設定されています。", 480, 610);
            } else {
                __setColor(app, 16774950);
                drawStringCenter("Please select a difficulty.", 480, 490);
                __setColor(app, 16777215);
                drawStringCenter("Easy: This mode is for players new to the RPG genre.", 480, 520);
                drawStringCenter("Normal: This mode provides a good balance and challenge.", 480, 550);
                __setColor(app, 16746649);
                drawStringCenter("Hard: This mode increases enemy strength, but also the rewards.", 480, 580);
                __setColor(app, 16724804);
                drawStringCenter("Expert: This mode is not for the faint of heart.", 480, 610);
            }
            // The same three-way idx scheme as the title is used here: 0 commits, and 1 only moves
            // the cursor unless touch mode is on.
            if ((app.joyTrg & 61440L) != 0L) {
                idx = 0;
                if ((app.joyTrg & _KEY_DIR_0) != 0L) {
                    if (app.selNum != 0) {
                        app.selNum = 0;
                        shared_data._selNum = 0;
                        idx = 1;
                    }
                } else if ((app.joyTrg & _KEY_DIR_1) != 0L) {
                    if (app.selNum != 1) {
                        app.selNum = 1;
                        shared_data._selNum = 1;
                        idx = 1;
                    }
                } else if ((app.joyTrg & _KEY_DIR_2) != 0L) {
                    if (app.selNum != 2) {
                        app.selNum = 2;
                        shared_data._selNum = 2;
                        idx = 1;
                    }
                } else if ((app.joyTrg & _KEY_DIR_3) != 0L && app.selNum != 3) {
                    app.selNum = 3;
                    shared_data._selNum = 3;
                    idx = 1;
                }
                if (touch_mode != 0 && idx == 1) {
                    idx = 0;
                }
                // Commit starts a new game. Title images are freed and game data reset. The chosen
                // index 0 to 3 is stored in scr_flg[140] and in the system save. The battle build
                // uses it to pick from four-entry rate tables.
                if (idx == 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    snd_stop(app, 0);
                    image_delete(app, 1);
                    app.sync_time = KEY_DIR_ALL;
                    image_delete(app, 2);
                    image_delete(app, 3);
                    image_delete(app, KEY_DIR_22);
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                    game_data_init(app);
                    app.scr_flg[140] = (sbyte)app.selNum;
                    app.sys_save[KEY_DIR_13] = app.scr_flg[140];
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.map_name_idx = app.scr_hensu[260];
                    app.map_name_cancel = 0;
                    app.battle_flg = false;
                    app.jskl_set_flg = false;
                    app.sftKeyChg = 0;
                    app.gamPha = 11;
                    app.genCnt = 0;
                    app.genFlg = 0;
                    // The player's sprite pattern comes from the first party slot. The play-time
                    // clock starts now, and the first map is entered through phase 11.
                    app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
                    app.startGameTime = currentTimeMillis();
                    app.suspendTime = 0L;
                    msg_rireki_init(app);
                } else if (idx == 1) {
                    snd_req_sub(app, KEY_DIR_9, 1);
                }
            } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.gamPha = 6;
                app.sftKeyChg = 0;
            }
            cock_waku_draw(app, 0);
            goto default;
        case 44:
            // A negative time_f is a marker meaning the timer has not started. It is stamped on
            // the first frame so the three-second wait counts from when the message appears.
            if (app.time_f < 0f) {
                app.time_f = UnityEngine.Time.time;
            }
            window_draw(app, -screen_ofx, 0, screen_width, 640, KEY_DIR_20);
            if (japan) {
                num = clear_msg_str.Length;
            } else {
                num = e_clear_msg_str.Length;
            }
            idx = 0;
            for (; idx < num; idx++) {
                __setColor(app, 16777215);
                if (idx == 0) {
                    __setColor(app, 16742144);
                } else if (idx == 10) {
                    __setColor(app, 16742144);
                }
                if (japan) {
                    drawStringCenter(clear_msg_str[idx], 480, KEY_DIR_24 + idx * KEY_DIR_18);
                } else {
                    drawStringCenter(e_clear_msg_str[idx], 480, KEY_DIR_24 + idx * KEY_DIR_18);
                }
            }
            if (UnityEngine.Time.time - app.time_f >= 3f) {
                sys_key_req(KEY_DIR_0, -screen_ofx, 0, screen_width, 640, 1, 2);
                draw_ptn(app, 249, 930, 570 + app.sysTim / 4 % 5);
                // After three seconds a press saves the cleared state. It sets clr_save_flg and
                // writes sys_save[KEY_DIR_7] = 1 to the system save. It then moves to phase
                // KEY_DIR_12 with title_jump set.
                if ((app.joyTrg & 5120L) != 0L) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.gamPha = KEY_DIR_12;
                    app.clr_save_flg = 1;
                    app.title_jump = 1;
                    clear_save_make(app);
                    app.sys_save[KEY_DIR_7] = 1;
                    data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                    app.sftKeyChg = 9;
                }
            }
            goto default;
        case 20:
            // Load menu. Init runs once and then the loop case. Drawing happens only while
            // menu_load_ctrl has left gamPha at KEY_DIR_9, so a frame that switches phase draws
            // nothing stale.
            menu_load_init(app);
            goto case 21;
        case 21:
            draw_title(app);
            menu_load_ctrl(app);
            if (app.gamPha == KEY_DIR_9) {
                title_menu_back(app);
                // The menu body is drawn while a transition animates or before the end flag is
                // set, so it stays visible during the slide-out.
                if (app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
                    menu_load_draw(app);
                }
                title_menu_back_end(app);
                if (app.title_jump != 0) {
                    cock_waku_draw(app, 0);
                }
            }
            goto default;
        case 24:
            // Save menu. The background is cleared to black first. The frame is drawn whenever the
            // screen was reached from the title, an ending, or the trial save.
            menu_save_init(app);
            goto case 25;
        case 25:
            __setColor(app, 0);
            _fillRect(-screen_ofx, 0, screen_width, 640);
            menu_save_ctrl(app);
            if (app.gamPha == KEY_DIR_13) {
                title_menu_back(app);
                if (app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
                    menu_save_draw(app);
                }
                title_menu_back_end(app);
                if (app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0) {
                    cock_waku_draw(app, 0);
                }
            }
            goto default;
        case 11:
            // Entering the map: battle, character and UI images are freed. Loading script 2 is
            // then started, and the gate at the top of this method runs it over the following
            // frames.
            ctl_img_free(app);
            btl_chr_img_init(app);
            btl_voi_all_release();
            map_chr_img_free(app);
            image_delete(app, KEY_DIR_ANA_ALL);
            image_delete(app, KEY_DIR_ANA_ALL2);
            image_delete(app, 11);
            image_delete(app, KEY_DIR_MOVE);
            // When continuing a game with scr_flg[60] clear, the walk-warp is cancelled and the
            // effect wait stage is set to 2.
            if (app.continue_flg != 0 && app.scr_flg[60] == 0) {
                app.worpWalk = 0;
                app.efe_wait_pha = 2;
            }
            app.get_res_mode = 2;
            app.get_res_mode_idx = 0;
            app.draw_gage_len = 0;
            app.gamPha = KEY_DIR_0;
            app.sftKeyChg = 0;
            app.bk_sftKeyChg = app.bk_sftKeyChg2 = -1;
            app.niku_reset_cancel_flg = 0;
            shared_data.key_spr_not_draw = 0;
            app.sub_cock_draw_cancel_flg = 0;
            app.game_load_flg = 0;
            layer_zoom[1] = 1f;
            // Unused resources are unloaded and two collection passes are run around pending
            // finalizers. The second pass collects objects that the finalizers released.
            GSYS.res_unload_req_flg = 1;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            key_buf_clear();
            coroutine_make_flg = 1;
            goto default;
        case 12:
            // Waits for the map-building coroutine. While coroutine_pha is nonzero the loading
            // animation keeps playing. At zero the map phase KEY_DIR_1 starts with
            // scr_flg[KEY_DIR_16] = KEY_DIR_4.
            layer_zoom[1] = 1f;
            if (coroutine_pha == 0) {
                app.gamPha = KEY_DIR_1;
                app.scr_flg[KEY_DIR_16] = KEY_DIR_4;
            }
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            shared_data.sys_window_flg = KEY_DIR_4;
            goto default;
        case 32:
            // Battle entry begins by tearing down map-only resources. A non-default map zoom is
            // parked in bk_layer_zoom, and the return to the map restores it.
            shared_data.sys_window_flg |= KEY_DIR_20;
            shared_data.key_spr_not_draw = 1;
            btl_retry_data_init(app);
            ctl_img_free(app);
            map_chr_img_free(app);
            menu_bup_img_delete(app);
            keep_read_tex_name_reset();
            image_delete(app, 11);
            image_delete(app, KEY_DIR_MOVE);
            image_delete(app, KEY_DIR_27);
            menu_bup_sub_img_del(app);
            app_image_delate(app);
            app.map_op_del_flg = true;
            GSYS.res_unload_req_flg = 1;
            if (layer_zoom[1] != 1f) {
                app.bk_layer_zoom = layer_zoom[1];
                layer_zoom[1] = 1f;
            }
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            app.gamPha = KEY_DIR_MOVE;
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            goto default;
        case 49:
            // scr_hensu[261] is raised from 0 to 2 here. When the map is rebuilt after battle, a
            // value of 2 is turned back to 0 and an entry effect is played.
            app.jidou_muki = -1;
            if (app.scr_hensu[261] == 0) {
                app.scr_hensu[261] = 2;
            }
            app.scr_flg[59] = 0;
            app.snow_btl_map_flg = false;
            app.btl_pause_flg = 0;
            app.gamPha = KEY_DIR_21;
            app.sftKeyChg = 0;
            app.ply_stat_draw_flg = 1;
            // On a retry the battle images and voices stay loaded. They are only released for a
            // fresh battle.
            if (app.btl_retry_flg == 0) {
                btl_chr_img_init(app);
                btl_voi_all_release();
                menu_bup_img_delete(app);
            }
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            goto default;
        case 33:
            app.sftKeyChg2 = 0;
            // A negative scr_btl_field means the background is chosen from the map. A non-negative
            // one forces a specific field and is consumed, reset to -1, so it applies to a single
            // battle.
            if (app.scr_btl_field < 0) {
                if (world_map_chk(app.scr_hensu[299]) == 0) {
                    // Positions divide by 60 to give the tile cell. The tile number is the low 16
                    // bits of the map cell. The cascade maps tile ranges to a terrain group: a
                    // tile of 90 falls in 86 to 94 and gives group 4, and 120 gives group 2.
                    posX = app.gchr_x[app.plyIdx] / 60;
                    posY = app.gchr_y[app.plyIdx] / 60;
                    num = app.map_data_put[posX][posY] & 65535;
                    if (app.scr_flg[KEY_DIR_25] == 1) {
                        idx = KEY_DIR_1;
                    } else if (app.scr_flg[KEY_DIR_25] == 2) {
                        idx = 14;
                    } else if (num <= KEY_DIR_31) {
                        idx = 3;
                    } else if (num <= 85) {
                        idx = 1;
                    } else if (num <= 94) {
                        idx = 4;
                    } else if (num <= 116) {
                        idx = 2;
                    } else if (num <= 124) {
                        idx = 2;
                    } else if (num >= 136 && num <= 143 || (num >= 155 && num <= 162 || num >= 174 && num <= 181)) {
                        idx = 2;
                    } else {
                        idx = 1;
                    }
                    // One layout is picked at random from the group's list, so every layout in the
                    // list can appear.
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][NextRandom(app) % bt_map_kousei_dat_sub[idx].Length];
                } else {
                    // World maps pick the layout from a per-map table indexed by map number minus
                    // 1. The background group comes from btl_map_num_set.
                    idx = btl_map_num_set(app, app.scr_hensu[299] - 1);
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub2[app.scr_hensu[299] - 1][NextRandom(app) % bt_map_kousei_dat_sub2[app.scr_hensu[299] - 1].Length];
                }
            } else {
                idx = 0 + app.scr_btl_field;
                app.scr_btl_field = -1;
                // Field KEY_DIR_3 uses layout 1 only for five specific enemy-set ids and layout 0
                // otherwise. Field 6 always uses its first layout. Every other field picks
                // randomly.
                if (idx != KEY_DIR_3) {
                    if (idx != 6) {
                        app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][NextRandom(app) % bt_map_kousei_dat_sub[idx].Length];
                    } else {
                        app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][0];
                    }
                } else if (app.scr_hensu[317] == 123 || app.scr_hensu[317] == 125 || app.scr_hensu[317] == 132 || app.scr_hensu[317] == 139 || app.scr_hensu[317] == 140) {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][1];
                } else {
                    app.btbg_kousei_tbl_idx = bt_map_kousei_dat_sub[idx][0];
                }
            }
            // The field is kept for retries. The background image is loaded only for a fresh
            // battle, because a retry keeps the one already loaded.
            app.keep_btl_field = (short)idx;
            if (app.btl_retry_flg == 0) {
                btl_chr_img_init(app);
                btl_voi_all_release();
                btl_map_png_set(app, idx);
            }
            app.gamPha = KEY_DIR_ANA_ALL3;
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            goto default;
        case 52:
            // Battle state reset. The effect request defaults are restored, menus and counters are
            // cleared, and the party size is re-counted.
            req_efe_idx = 0;
            req_efe_speed = 1f;
            req_efe_delay = 0f;
            req_efe_size = 1f;
            app.mnuFlg = 0;
            app.selMnu = 0;
            app.selBtl = 0;
            app.map_rewrite_flg = 1;
            app.gamPha = KEY_DIR_22;
            app.btl_pha = 0;
            app.joy_wait = 3L;
            app.btl_mst_max = 0;
            app.efe_draw_flg = 0;
            app.worpWalk = 0;
            app.player_max = (sbyte)player_num_get(app);
            // The formation type applies only with five or more members, in which case it is read
            // from scr_hensu[1000]. Otherwise it stays -1.
            app.btl_jinkei_type = -1;
            if (app.player_max >= 5) {
                app.btl_jinkei_type = app.scr_hensu[1000];
            }
            btl_init(app);
            app.btl_esc_flg = false;
            // btl_esc_flg is true when scr_hensu[276] is 0, or when scr_hensu[277] is neither 0
            // nor 2. Random variants, leaders, auto-resolve and first-strike rolls all require it.
            if (app.scr_hensu[276] == 0 || app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2) {
                app.btl_esc_flg = true;
            }
            idx = 0;
            for (; idx < 6; idx++) {
                if (app.scr_hensu[269 + idx] >= 0) {
                    num = 0;
                    for (; num < 6; num++) {
                        // A stored 3x3 slot s is remapped as s % 3 * 3 + s / 3, swapping rows and
                        // columns. Slot 5, for example, becomes 2 * 3 + 1 = 7.
                        app.btl_chr_pos_dat[idx, num] = btl_chr_pos_dat_sub[app.scr_hensu[554 + app.scr_hensu[269 + idx]] % 3 * 3 + app.scr_hensu[554 + app.scr_hensu[269 + idx]] / 3, num];
                    }
                }
            }
            app.btl_short_cut_num = 0;
            app.gamPha = 75;
            app.ply_fbx_load_idx = 0;
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            goto default;
        case 75:
            // Six frames of the loading animation pass here, counted by ply_fbx_load_idx, before
            // the battle is built in phase 76.
            char_font_set(app, KEY_DIR_4);
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            app.ply_fbx_load_idx++;
            if (app.ply_fbx_load_idx >= 6) {
                app.gamPha = 76;
                app.ply_fbx_load_idx = 0;
            }
            goto default;
        case 76:
            nor_3d_init(app, 0);
            narabi_chk(app);
            app.battle_flg = false;
            idx = 0;
            // Party members are built in order, stopping at player_max or after five.
            for (; idx < 5; idx++) {
                if (idx == app.player_max) {
                    break;
                }
                value = app.scr_hensu[269 + idx];
                // Each stat sums per-character blocks of scr_hensu offset by the character number.
                // The base values keep the sums before bonuses. Formation 6 adds 10% speed: 123
                // becomes 135. Formation 10 adds 20% to speed and to both attack values.
                attack = baseAttack = app.scr_hensu[490 + value] + app.scr_hensu[586 + value] + app.scr_hensu[928 + value] + app.scr_hensu[968 + value];
                magic = baseMagic = app.scr_hensu[514 + value] + app.scr_hensu[610 + value] + app.scr_hensu[952 + value];
                defense = baseDefense = app.scr_hensu[506 + value] + app.scr_hensu[594 + value] + app.scr_hensu[936 + value] + app.scr_hensu[976 + value];
                speed = app.scr_hensu[522 + value] + app.scr_hensu[602 + value] + app.scr_hensu[944 + value];
                if (app.btl_jinkei_type == 6) {
                    speed += speed / 10;
                } else if (app.btl_jinkei_type == 10) {
                    speed += speed / 5;
                    baseAttack += baseAttack / 5;
                    attack = baseAttack;
                }
                // Weapon ids from 90 and armour ids from 198 add table bonuses. Defense is capped
                // at 9999 before accessory 374 adds half of it to attack. Accessory 377 then adds
                // half of that boosted attack to magic, before attack and magic are capped.
                if (app.scr_hensu[530 + value] >= 90) {
                    attack += wep_str_tbl[app.scr_hensu[530 + value] - 90];
                }
                if (app.scr_hensu[538 + value] >= 198) {
                    defense += armorDefenseTable[app.scr_hensu[538 + value] - 198];
                }
                if (defense > 9999) {
                    defense = 9999;
                }
                if (ace_soubi_chk(app, idx, 374) != 0) {
                    attack += defense / 2;
                }
                if (ace_soubi_chk(app, idx, 377) != 0) {
                    magic += attack / 2;
                }
                if (attack > 9999) {
                    attack = 9999;
                }
                if (magic > 9999) {
                    magic = 9999;
                }
                // Current HP is read as a two-slot integer at 394 + character * 2, and current SP
                // from 426 + character. Accessory 333 raises max SP by 1000. After battle, phase
                // 37 clamps SP back to the normal maximum.
                maxHp = chr_para_get(app, value, 8);
                curHp = sint_get(app, app.scr_hensu, 394 + value * 2);
                maxSp = app.scr_hensu[434 + value] + app.scr_hensu[578 + value] + app.scr_hensu[762 + value];
                curSp = app.scr_hensu[426 + value];
                if (ace_soubi_chk(app, idx, 333) != 0) {
                    maxSp += 1000;
                }
                // Side 0 marks a party member. The position argument uses the same transposed slot
                // as the position data above.
                btl_chr_make(app, 0, maxHp, curHp, maxSp, curSp, attack, baseAttack, defense, baseDefense, magic, baseMagic, speed, -(1 + value), btl_ptn_start[value], app.scr_hensu[856 + value], 1, app.scr_hensu[554 + app.scr_hensu[269 + idx]] % 3 * 3 + app.scr_hensu[554 + app.scr_hensu[269 + idx]] / 3, app.scr_hensu[770 + value], 0);
                jskill_chk(app, idx);
                if (ace_soubi_chk(app, idx, 319) != 0) {
                    kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, 100, 0, 0);
                }
                // Formation effects depend on the row, btl_chr_area / 3. Types 1 and 4 affect only
                // certain rows. Types 7, 2, 5 and 3 affect every member. Type 10 applies a status
                // to row 2 and clears bit 262144 of its flags.
                if (app.btl_jinkei_type == 1) {
                    if (app.btl_chr_area[idx] / 3 == 0) {
                        para_chg_dat_set(app, idx, KEY_DIR_ANA_ALL, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                    } else if (app.btl_chr_area[idx] / 3 == 1) {
                        para_chg_dat_set(app, idx, KEY_DIR_13, 0, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                    }
                } else if (app.btl_jinkei_type == 7) {
                    para_chg_dat_set(app, idx, KEY_DIR_ANA_ALL, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                } else if (app.btl_jinkei_type == 2 || app.btl_jinkei_type == 5) {
                    para_chg_dat_set(app, idx, KEY_DIR_13, 0, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                } else if (app.btl_jinkei_type == 3) {
                    para_chg_dat_set(app, idx, KEY_DIR_13, 0, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                } else if (app.btl_jinkei_type == 4) {
                    if (app.btl_chr_area[idx] / 3 == 2) {
                        para_chg_dat_set(app, idx, KEY_DIR_13, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                    }
                } else if (app.btl_jinkei_type == 10 && app.btl_chr_area[idx] / 3 == 2) {
                    kyoutuu_stat_set(app, idx, 11, 0, 100, 0, 0);
                    app.btl_chr_flg[idx] &= -262145;
                }
                if (chr_wep_chk(app, idx, 186) != 0) {
                    para_chg_dat_set(app, idx, KEY_DIR_13, 0, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                    para_chg_dat_set(app, idx, KEY_DIR_13, 6, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                }
                // Party scale depends on the column, btl_chr_area % 3: column 2 gives 1.5, column
                // 1 gives 1.4 and column 0 gives 1.3. The copies in btl_chr_scale_kp keep these
                // values so later effects can restore them.
                app.btl_chr_scale[idx, 0] = 1.5f - 0.1f * (2 - app.btl_chr_area[idx] % 3);
                app.btl_chr_scale[idx, 1] = 1.5f - 0.1f * (2 - app.btl_chr_area[idx] % 3);
                app.btl_chr_scale[idx, 2] = 1.5f - 0.1f * (2 - app.btl_chr_area[idx] % 3);
                app.btl_chr_scale_kp[idx, 0] = app.btl_chr_scale[idx, 0];
                app.btl_chr_scale_kp[idx, 1] = app.btl_chr_scale[idx, 1];
                app.btl_chr_scale_kp[idx, 2] = app.btl_chr_scale[idx, 2];
                // With scr_flg[137] set, the mode number scr_hensu[KEY_DIR_6] * 3 +
                // scr_hensu[KEY_DIR_7] adds a party status for modes 1, 2 and 4. Modes 5 and 8 are
                // handled later in the build.
                if (app.scr_flg[137] != 0) {
                    if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 1) {
                        kyoutuu_stat_set(app, idx, 11, 0, 100, 0, 0);
                        app.btl_chr_flg[idx] &= -262145;
                    } else if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 2) {
                        para_all_down_set(app, idx, KEY_DIR_ANA_ALL, 100, 0, 0);
                    } else if (app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 4) {
                        kyoutuu_stat_set(app, idx, 8, 0, 100, 0, 0);
                    }
                }
            }
            app.battle_flg = true;
            num = app.scr_hensu[317];
            value = 0;
            // A fresh battle rolls a new enemy group. A retry keeps the group already stored so
            // the same fight is replayed.
            if (app.btl_retry_flg == 0) {
                now_monster_set(app, num);
            }
            monster_set(app, num);
            btl_mon_name_get(app, num);
            area_data_del(app, -1);
            // num counts enemies placed so far and doubles as the enemy index. groupCount counts
            // the group slots that are not -1.
            num = 0;
            groupCount = 0;
            work = 0;
            for (; work < 6; work++) {
                if (app.now_monster_group_tbl[work] != -1) {
                    groupCount++;
                }
            }
            work = 0;
            app.leader_kouka = -1;
            app.big_emy_flg = app.leader_emy_flg = app.emy_heni_flg = app.emy_taru_iwa_flg = false;
            idx = 0;
            for (; idx < 6; idx++) {
                if (app.now_monster_group_tbl[idx] >= 0) {
                    enemyIdx = num;
                    // Normal fights place enemies randomly into areas 9 to 17, rejecting any area
                    // where value % 3 == 2 or that is taken. Size 4 needs area value and value +
                    // 3, limited to 9 to 14. The first enemy gets 9 or 10. Size 1 uses 9 to 15 and
                    // other sizes 9 to 17.
                    if (app.scr_hensu[317] < KEY_ALL_WORK_IDX) {
                        if (app.btl_retry_flg == 0) {
                            tries = 0;
                            // An enemy whose size has no free area is skipped. It is not counted
                            // in num.
                            if (area_free_chk(app, app.monster_dat_tbl[enemyIdx][1]) == 0) {
                                continue;
                            }
                            if (app.monster_dat_tbl[enemyIdx][1] == 4) {
                                do {
                                    value = 9 + NextRandom(app) % 6;
                                    tries++;
                                    if (tries >= 200) {
                                        break;
                                    }
                                } while (value % 3 == 2 || area_chr_chk(app, value, 1) != 0 || area_chr_chk(app, value + 3, 1) != 0);
                            } else if (num == 0) {
                                value = 9 + NextRandom(app) % 2;
                            } else if (app.monster_dat_tbl[enemyIdx][1] == 1) {
                                do {
                                    value = 9 + NextRandom(app) % 7;
                                    tries++;
                                    if (tries >= 200) {
                                        break;
                                    }
                                } while (value % 3 == 2 || area_chr_chk(app, value, 1) != 0);
                            } else {
                                do {
                                    value = 9 + NextRandom(app) % 9;
                                    tries++;
                                    if (tries >= 200) {
                                        break;
                                    }
                                } while (value % 3 == 2 || area_chr_chk(app, value, 1) != 0);
                            }
                            // After 200 failed draws the enemy is left out of the battle rather
                            // than being forced into a taken area.
                            if (tries >= 200) {
                                continue;
                            }
                        } else if (app.mon_set_area_tbl[idx] >= 0) {
                            value = app.mon_set_area_tbl[idx];
                        } else {
                            continue;
                        }
                    } else {
                        // Boss fights use fixed areas: slots 0 to 5 map to 9, 10, 12, 13, 15 and
                        // 16, skipping every area where value % 3 == 2.
                        bossAreaTable = new int[]{0, 1, 3, 4, 6, 7};
                        value = 9 + bossAreaTable[idx];
                    }
                    app.mon_set_area_tbl[idx] = (short)value;
                    // Enemy scale is the table percentage times 1.5: 80 gives 1.2 in x and y.
                    // Depth is fixed at 0.3.
                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] = app.monster_dat_tbl[enemyIdx][2] * 1.5f / 100f;
                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] = app.monster_dat_tbl[enemyIdx][2] * 1.5f / 100f;
                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] = 0.3f;
                    area_emy_idx_set(app, value, enemyIdx + app.btl_ply_max, app.monster_dat_tbl[enemyIdx][1]);
                    // A fresh battle clears the remembered variant and leader marks so they can be
                    // rolled anew. A retry keeps them so the same enemies reappear.
                    if (app.btl_retry_flg == 0) {
                        app.kp_small_emy_flg[enemyIdx] = false;
                        app.kp_big_emy_flg[enemyIdx] = false;
                        app.kp_leader_emy_flg[enemyIdx] = false;
                    }
                    // Variants need btl_esc_flg and at least five party members. The base chance
                    // is a draw % KEY_DIR_28 at or below 0. Accessory 368 or 369 can raise it to
                    // KEY_DIR_28, so any remainder below that passes. 369 also forces the small
                    // variant.
                    if (app.btl_esc_flg && player_num_get(app) >= 5) {
                        if (!variantSet) {
                            variantChance = 0;
                            forceSmall = false;
                            if (app.btl_retry_flg == 0) {
                                if (NextRandom(app) % 100 < KEY_DIR_8 * all_ace_soubi_chk(app, 368, 1)) {
                                    variantChance = KEY_DIR_28;
                                } else if (NextRandom(app) % 100 < KEY_DIR_8 * all_ace_soubi_chk(app, 369, 1)) {
                                    variantChance = KEY_DIR_28;
                                    forceSmall = true;
                                }
                            }
                            if (NextRandom(app) % KEY_DIR_28 <= variantChance && app.btl_retry_flg == 0 || app.btl_retry_flg != 0 && (app.kp_big_emy_flg[enemyIdx] || app.kp_small_emy_flg[enemyIdx])) {
                                variantSet = true;
                                // The variant is big if a 70% roll passes and the enemy was not
                                // small before, or if it was big before, or if the chance was
                                // raised. forceSmall overrides all of these. Big costs 5 from
                                // btl_short_cut_num, sets flag bit 4194304, tints the enemy, and
                                // grows it by 1.1 or 1.2.
                                if ((NextRandom(app) % 100 < 70 && !app.kp_small_emy_flg[enemyIdx] || (app.kp_big_emy_flg[enemyIdx] || variantChance == KEY_DIR_28)) && !forceSmall) {
                                    app.btl_short_cut_num -= 5;
                                    app.btl_chr_flg2[enemyIdx + app.btl_ply_max] |= 4194304;
                                    if (app.now_monster_group_tbl[idx] == 166) {
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 0] = 1f;
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 1] = 1f;
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 2] = 0.5f;
                                    } else {
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 0] = 1f;
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 1] = 0.1f;
                                        app.btl_chr_col[enemyIdx + app.btl_ply_max, 2] = 0.1f;
                                    }
                                    if (app.monster_dat_tbl[enemyIdx][1] == 1) {
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] *= 1.1f;
                                    } else if (app.monster_dat_tbl[enemyIdx][1] == 4) {
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] *= 1.1f;
                                    } else if (app.monster_dat_tbl[enemyIdx][1] == 2) {
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 1.1f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] *= 1.1f;
                                    } else {
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 1.2f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 1.2f;
                                        app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] *= 1.2f;
                                    }
                                    app.big_emy_flg = true;
                                    app.emy_heni_flg = true;
                                    app.kp_big_emy_flg[enemyIdx] = true;
                                } else {
                                    // Small variants set flag bit 16777216, tint the enemy, and
                                    // shrink it to 0.75 in x and y only. Depth keeps its earlier
                                    // value.
                                    app.btl_chr_flg2[enemyIdx + app.btl_ply_max] |= 16777216;
                                    app.btl_chr_col[enemyIdx + app.btl_ply_max, 0] = 0.4f;
                                    app.btl_chr_col[enemyIdx + app.btl_ply_max, 1] = 0.4f;
                                    app.btl_chr_col[enemyIdx + app.btl_ply_max, 2] = 1f;
                                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 0.75f;
                                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 0.75f;
                                    app.kp_small_emy_flg[enemyIdx] = true;
                                    app.emy_heni_flg = true;
                                }
                            }
                        }
                        // At most one leader is made per battle. With leaderChance 0, a fresh
                        // battle makes a leader only when the draw % KEY_DIR_18 is at or below 0.
                        // A retry restores the previous leader. A leader costs 3 and its table
                        // effect goes into leader_kouka.
                        if (!app.leader_emy_flg) {
                            leaderChance = 0;
                            if (NextRandom(app) % KEY_DIR_18 <= leaderChance && app.btl_retry_flg == 0 || app.btl_retry_flg != 0 && app.kp_leader_emy_flg[enemyIdx]) {
                                app.btl_short_cut_num -= 3;
                                app.btl_chr_flg2[enemyIdx + app.btl_ply_max] |= 536870912;
                                app.btl_chr_col[enemyIdx + app.btl_ply_max, 0] = 1f;
                                app.btl_chr_col[enemyIdx + app.btl_ply_max, 1] = 1f;
                                app.btl_chr_col[enemyIdx + app.btl_ply_max, 2] = 0f;
                                app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] *= 1.1f;
                                app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] *= 1.1f;
                                app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2] *= 1.1f;
                                app.leader_emy_flg = true;
                                app.kp_leader_emy_flg[enemyIdx] = true;
                                app.leader_kouka = (sbyte)app.monster_dat_tbl[enemyIdx][6];
                                app.emy_heni_flg = true;
                            }
                        }
                    }
                    // work keeps the highest enemy level seen. This is used for the level
                    // comparison below.
                    if (work < app.btl_emy_lv[num]) {
                        work = app.btl_emy_lv[num];
                    }
                    num++;
                }
            }
            area_data_del(app, -1);
            app.takara_num = 0;
            app.fast_emy_num = 0;
            // btl_short_cut_num ends as variant and leader penalties, plus party size minus
            // enemies placed, plus the average party level minus the top enemy level times the
            // difficulty rate. The level term needs btl_esc_flg and bit 1 of sys_save[KEY_DIR_29],
            // and otherwise the whole score is 0. A party of 3 averaging 40 against 2 enemies
            // topping at 20 on Normal scores 1 + 40 - 20 = 21.
            app.btl_short_cut_num += (short)(app.btl_ply_max - num);
            num = 0;
            idx = 0;
            for (; idx < app.btl_ply_max; idx++) {
                num += app.scr_hensu[770 + app.scr_hensu[269 + idx]];
            }
            if (app.btl_esc_flg && (app.sys_save[KEY_DIR_29] & 1) != 0) {
                levelRates = new int[]{75, 100, 125, 150};
                app.btl_short_cut_num += (short)(num / app.btl_ply_max - work * levelRates[(int)app.scr_flg[140]] / 100);
            } else {
                app.btl_short_cut_num = 0;
            }
            app.fast_make_emy_cnt = (sbyte)groupCount;
            idx = 0;
            for (; idx < 6; idx++) {
                // Second pass: each placed enemy is created. The enemy index is taken as
                // btl_chr_max minus btl_ply_max at the time of creation.
                if (app.now_monster_group_tbl[idx] >= 0 && app.mon_set_area_tbl[idx] >= 0) {
                    enemyIdx = app.btl_chr_max - app.btl_ply_max;
                    baseHp = app.monster_dat_tbl[enemyIdx][7];
                    baseSp = app.monster_dat_tbl[enemyIdx][8];
                    baseSpeed = app.monster_dat_tbl[enemyIdx][KEY_DIR_1];
                    value = app.mon_set_area_tbl[idx];
                    // A lone group's first enemy is moved to area KEY_DIR_1 whatever area it drew.
                    if (groupCount <= 1 && idx == 0) {
                        value = KEY_DIR_1;
                    }
                    // Groups numbered below KEY_DIR_18 have HP and SP scaled by 100. Table flag
                    // bit 1 scales both by 10 more.
                    if (app.now_monster_group_tbl[idx] < KEY_DIR_18) {
                        baseHp *= 100;
                        baseSp *= 100;
                    }
                    if ((app.monster_dat_tbl[enemyIdx][KEY_DIR_9] & 1) != 0) {
                        baseHp *= 10;
                        baseSp *= 10;
                    }
                    // Difficulty sets the percentage rates. Hard, index 2, gives HP and SP 150 and
                    // attack and defense 135, with speed from the table's third entry.
                    spRate = speedRate = hpRate = defenseRate = attackRate = 100;
                    work = app.monster_dat_tbl[enemyIdx][1];
                    vitalRates = new int[]{60, 100, 150, 200};
                    strengthRates = new int[]{60, 100, 135, 150};
                    speedRates = new int[]{70, 100, KEY_ALL_WORK_IDX, 150};
                    spRate = spRate * vitalRates[(int)app.scr_flg[140]] / 100;
                    speedRate = speedRate * speedRates[(int)app.scr_flg[140]] / 100;
                    hpRate = hpRate * vitalRates[(int)app.scr_flg[140]] / 100;
                    defenseRate = defenseRate * strengthRates[(int)app.scr_flg[140]] / 100;
                    attackRate = attackRate * strengthRates[(int)app.scr_flg[140]] / 100;
                    // Variants replace those rates. Big gives SP 200, speed 75, HP 300, defense
                    // 135 and attack 200, and size 0 becomes 1. Small only sets defense 75 and
                    // speed 200.
                    if ((app.btl_chr_flg2[enemyIdx + app.btl_ply_max] & 20971520) != 0) {
                        if ((app.btl_chr_flg2[enemyIdx + app.btl_ply_max] & 4194304) != 0) {
                            spRate = 200;
                            speedRate = 75;
                            hpRate = 300;
                            defenseRate = 135;
                            attackRate = 200;
                            if (work == 0) {
                                work = 1;
                            }
                        } else {
                            defenseRate = 75;
                            speedRate = 200;
                        }
                    }
                    // A leader multiplies on top: SP, speed, defense and attack by 1.25 and HP by
                    // 1.5. With Hard's HP rate of 150 that gives 225.
                    if ((app.btl_chr_flg2[enemyIdx + app.btl_ply_max] & 536870912) != 0) {
                        spRate = spRate * 125 / 100;
                        speedRate = speedRate * 125 / 100;
                        hpRate = hpRate * 150 / 100;
                        defenseRate = defenseRate * 125 / 100;
                        attackRate = attackRate * 125 / 100;
                    }
                    // Special cases come after the multipliers and replace them. Mode scr_flg[137]
                    // resets to 100 with HP 200. Enemies whose defense entry is -1 get defense
                    // 100. Sets 192 and 168 reset to 100 and turn a zero base HP into 9999999.
                    if (app.scr_flg[137] != 0) {
                        defenseRate = hpRate = speedRate = spRate = 100;
                        hpRate += 100;
                    } else if (app.monster_dat_tbl[enemyIdx][10] == -1) {
                        defenseRate = 100;
                    } else if (app.scr_hensu[317] == 192 || app.scr_hensu[317] == 168) {
                        defenseRate = hpRate = speedRate = spRate = 100;
                        if (baseHp == 0) {
                            baseHp = 9999999;
                        }
                    }
                    // Set KEY_ALL_WORK_IDX with scr_flg[KEY_DIR_17] set gets extreme rates, which
                    // override everything above.
                    if (app.scr_flg[KEY_DIR_17] != 0 && app.scr_hensu[317] == KEY_ALL_WORK_IDX) {
                        spRate = 1000000;
                        speedRate = 1000000;
                        hpRate = 2000000;
                        defenseRate = 10000;
                        attackRate = 10000;
                    }
                    mon_zukan_set(app, app.now_monster_group_tbl[idx], 1);
                    // Enemy scale shifts by column: column 0 shrinks by 0.15, column 1 is
                    // unchanged and column 2 grows by 0.15. The result is then stored as the
                    // restore copy.
                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0] -= 0.15f * (1 - value % 3);
                    app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1] -= 0.15f * (1 - value % 3);
                    app.btl_chr_scale_kp[enemyIdx + app.btl_ply_max, 0] = app.btl_chr_scale[enemyIdx + app.btl_ply_max, 0];
                    app.btl_chr_scale_kp[enemyIdx + app.btl_ply_max, 1] = app.btl_chr_scale[enemyIdx + app.btl_ply_max, 1];
                    app.btl_chr_scale_kp[enemyIdx + app.btl_ply_max, 2] = app.btl_chr_scale[enemyIdx + app.btl_ply_max, 2];
                    // Side 1 marks an enemy. Stats use integer division: a base HP of 500 at rate
                    // 150 gives 750. Defense has no separate base value, and work passes the size,
                    // which a big variant raised from 0 to 1.
                    btl_chr_make(app, 1, baseHp * hpRate / 100, baseHp * hpRate / 100, baseSp * spRate / 100, baseSp * spRate / 100, app.monster_dat_tbl[enemyIdx][9] * attackRate / 100, app.monster_dat_tbl[enemyIdx][9] * attackRate / 100, app.monster_dat_tbl[enemyIdx][10] * defenseRate / 100, 0, app.monster_dat_tbl[enemyIdx][11] * spRate / 100, app.monster_dat_tbl[enemyIdx][KEY_DIR_0] * spRate / 100, baseSpeed * speedRate / 100, app.monster_dat_tbl[enemyIdx][0], 0, 0, work, value, 0, app.monster_dat_tbl[enemyIdx][KEY_DIR_9]);
                    area_emy_idx_set(app, value, app.btl_chr_max - 1, app.monster_dat_tbl[enemyIdx][1]);
                    app.btl_emy_no[enemyIdx] = app.now_monster_group_tbl[idx];
                    // The skill table index is the table value minus 1. It is applied only when
                    // the value is nonzero, so a 0 entry means the enemy has no skill set.
                    work = app.monster_dat_tbl[enemyIdx][KEY_DIR_8] - 1;
                    if (app.monster_dat_tbl[enemyIdx][KEY_DIR_8] != 0) {
                        monster_skill_tbl_set(app, enemyIdx, work, 5);
                    }
                    // Enemies with flag SYS_KEY_BUTTON_ON are treated as treasure. Their speed is
                    // parked in takara_spd and their agility zeroed. They get an item unless their
                    // id is 156 to 161, and on retries their open animation is replayed.
                    if ((app.monster_dat_tbl[enemyIdx][KEY_DIR_9] & SYS_KEY_BUTTON_ON) != 0) {
                        if (app.btl_retry_flg != 0) {
                            btl_obj_animation_req(8 + app.btl_chr_max - 1 - app.btl_ply_max, emy_anime_name_tbl[0], 0f, 0);
                            obj_ani_end_set(app, 8 + app.btl_chr_max - 1 - app.btl_ply_max, emy_anime_name_tbl[1]);
                        }
                        if (app.btl_emy_no[enemyIdx] < 156 || app.btl_emy_no[enemyIdx] >= 162) {
                            get_kibako_item_set(app, enemyIdx);
                        }
                        app.takara_spd[enemyIdx] = app.btl_chr_agl[app.btl_chr_max - 1];
                        app.btl_chr_agl[app.btl_chr_max - 1] = 0;
                        app.takara_num++;
                        app.emy_taru_iwa_flg = true;
                    } else if ((app.monster_dat_tbl[enemyIdx][KEY_DIR_9] & SYS_KEY_BUTTON_MOVE_END) != 0 && app.btl_short_cut_num < KEY_DIR_4) {
                        btl_obj_animation_req(8 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[1], 0f, 0);
                        obj_ani_end_set(app, 8 + (app.btl_chr_max - 1 - app.btl_ply_max), emy_anime_name_tbl[0]);
                    }
                    app.btl_mst_thk[enemyIdx] = (short)app.monster_dat_tbl[enemyIdx][KEY_DIR_7];
                    // Targeting: the row holds threshold and result pairs. The first pair whose
                    // threshold beats a draw % 100 gives the target mode. The loop only ends by
                    // finding such a pair.
                    work = 0;
                    while (true) {
                        threshold = btl_mon_tag_thk_tbl[(int)btl_mon_thk_tbl[(int)app.btl_mst_thk[enemyIdx]][0]][work];
                        if (NextRandom(app) % 100 < threshold) {
                            break;
                        }
                        work += 2;
                    }
                    app.btl_mst_tag_thk[enemyIdx] = btl_mon_tag_thk_tbl[(int)btl_mon_thk_tbl[(int)app.btl_mst_thk[enemyIdx]][0]][work + 1];
                    app.btl_mst_zoku[enemyIdx] = (sbyte)app.monster_dat_tbl[enemyIdx][14];
                    jskill_chk(app, enemyIdx + app.btl_ply_max);
                    app.btl_mst_max++;
                    app.fast_emy_num++;
                }
            }
            // Leader effects give every non-leader enemy a status. Effect 14 also clears flag bit
            // 262144. Effect KEY_DIR_4 is also applied in mode 5 of scr_flg[137].
            if (app.leader_kouka == 14) {
                idx = app.btl_ply_max;
                for (; idx < app.btl_chr_max; idx++) {
                    if ((app.btl_chr_flg2[idx] & 536870912) == 0) {
                        kyoutuu_stat_set(app, idx, 11, 0, 200, 0, 0);
                        app.btl_chr_flg[idx] &= -262145;
                    }
                }
            } else if (app.leader_kouka == KEY_DIR_3) {
                idx = app.btl_ply_max;
                for (; idx < app.btl_chr_max; idx++) {
                    if ((app.btl_chr_flg2[idx] & 536870912) == 0) {
                        kyoutuu_stat_set(app, idx, 8, 0, 200, 0, 0);
                    }
                }
            } else if (app.leader_kouka == KEY_DIR_4 || app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 5) {
                idx = app.btl_ply_max;
                for (; idx < app.btl_chr_max; idx++) {
                    if ((app.btl_chr_flg2[idx] & 536870912) == 0) {
                        kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, 200, 0, 0);
                    }
                }
            }
            app.revival_cancel_flg = false;
            if (app.scr_hensu[317] == 160) {
                app.revival_cancel_flg = true;
            }
            btl_chr_pos_set(app);
            btl_cam_alpha_tra_reset(app, 0);
            // After the turn queue is filled, the base time is the average agility of the first
            // and last queued characters. Every counter starts at that average times KEY_DIR_8.
            que_tbl_fset(app, 0, 0, app.btl_chr_max);
            app.btl_act_stn_time = (short)((app.btl_chr_agl[(int)app.btl_act_que_tbl[0]] + app.btl_chr_agl[(int)app.btl_act_que_tbl[app.btl_chr_max - 1]]) / 2);
            idx = 0;
            for (; idx < app.btl_chr_max; idx++) {
                app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * KEY_DIR_8;
            }
            // Two draws are discarded and then idx = draw % 100. With threshold num = 10, idx
            // below 10 (10%) is a first strike and 10 or 11 (2%) is an ambush, unless a big
            // variant is present. Accessory 349 or weapon 188 can set num to idx + 1, forcing a
            // first strike.
            NextRandom(app);
            NextRandom(app);
            idx = NextRandom(app) % 100;
            if (app.btl_esc_flg && app.btl_retry_flg == 0 && app.btl_short_cut_num < KEY_DIR_4) {
                num = 10;
                if (NextRandom(app) % 100 < all_ace_soubi_chk(app, 349, 1) * 10) {
                    num = idx + 1;
                } else if (NextRandom(app) % 100 < all_chr_wep_chk(app, 188) * KEY_DIR_8) {
                    num = idx + 1;
                }
            } else {
                // When the battle is not escapable or will be auto-resolved, num -200 rules out
                // both first strike and ambush.
                num = -200;
            }
            // Retries replay the previous outcome. A past first strike sets idx to num - 1 and a
            // past ambush sets it to num + 1. Mode 8 of scr_flg[137] always forces the ambush
            // value.
            if (app.btl_retry_flg != 0) {
                if (app.sensei_flg) {
                    idx = num - 1;
                } else if (app.fuiuchi_flg) {
                    idx = num + 1;
                }
            }
            if (app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 8) {
                idx = num + 1;
            }
            btl_jinkei_chk(app);
            if (idx < num) {
                btl_que_tbl_set(app, 1);
                if (japan) {
                    btl_msg_log_set(app, string.Empty, "先制攻撃！", KEY_DIR_8);
                } else {
                    btl_msg_log_set(app, string.Empty, "Preemptive strike!", KEY_DIR_8);
                }
                app.sensei_flg = true;
            } else if (idx < num + 2 && !app.big_emy_flg) {
                // Accessory 318 can turn an ambush into a normal start, with a chance of 10% per
                // count.
                if (NextRandom(app) % 100 < all_ace_soubi_chk(app, 318, 1) * 10) {
                    btl_que_tbl_set(app, 0);
                } else {
                    btl_que_tbl_set(app, 2);
                    if (japan) {
                        btl_msg_log_set(app, string.Empty, "不意をつかれた！", KEY_DIR_8);
                    } else {
                        btl_msg_log_set(app, string.Empty, "Caught off guard!", KEY_DIR_8);
                    }
                    app.fuiuchi_flg = true;
                }
            } else {
                btl_que_tbl_set(app, 0);
            }
            act_tbl_copy(app);
            app.result_start_flg = false;
            app.btl_pha = 0;
            // With a score of KEY_DIR_4 or more the fight is auto-resolved. Every enemy is marked
            // dead with flag bit 32 cleared, chests are cancelled, and the battle jumps to btl_pha
            // 5.
            if (app.btl_short_cut_num >= KEY_DIR_4) {
                btl_data_ini(app);
                idx = app.btl_ply_max;
                for (; idx < app.btl_chr_max; idx++) {
                    btl_death_set(app, idx, 1);
                    app.btl_chr_flg[idx] &= -33;
                }
                app.btldeathTime = 0;
                shared_data.btl_scr_ofs_x = 0;
                shared_data.btl_scr_ofs_spd = 0;
                app.btl_pha = 5;
                btl_msg_log_clear(app);
                app.kibako_set_flg = false;
                app.kibako_open_flg = false;
                app.takara_num = 0;
                app.sftKeyChg2 = 0;
            }
            app.sync_time = 80;
            app.command_ini_wait_time = 3;
            GSYS.res_unload_req_flg = 1;
            app.gamPha = 77;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            goto default;
        case 77:
            // Entrance set-up. The wait is 8 frames, or 100 with camera shake for sets 150 and
            // 160. Party members start 5 units left and enemies 5 units right, and both slide back
            // to their stored positions.
            app.gamPha = KEY_DIR_22;
            mov_rol_req_reset(app);
            app.btl_start_mov_wait = 8;
            if (app.scr_hensu[317] == 150 || app.scr_hensu[317] == 160) {
                app.btl_start_mov_wait = 100;
                cam_shake_flg = true;
            }
            // An auto-resolved fight skips the entrance and sets the wait to 0.
            if (app.btl_short_cut_num < KEY_DIR_4) {
                idx = 0;
                for (; idx < app.btl_chr_max; idx++) {
                    if (idx < app.btl_ply_max) {
                        // For sets 150 and 160 the party does not slide in, while enemies still
                        // do.
                        if (app.scr_hensu[317] != 150 && app.scr_hensu[317] != 160) {
                            position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position;
                            app.btl_chr_def_trans[idx] = position;
                            GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position = new UnityEngine.Vector3(position.x - 5f, position.y, position.z);
                            btl_chr_trans_req_set(app, idx, position, 20f, app.btl_start_mov_wait, 0);
                        }
                    } else {
                        position = GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position;
                        app.btl_chr_def_trans[idx] = position;
                        GSYS.cobj_data_obj[8 + idx - app.btl_ply_max].transform.position = new UnityEngine.Vector3(position.x + 5f, position.y, position.z);
                        btl_chr_trans_req_set(app, idx, position, 20f, app.btl_start_mov_wait, 0);
                        // Enemy ids KEY_DIR_8 to KEY_DIR_11 are turned 180 degrees and their depth
                        // scale negated. The stored scale is negated too so later scaling keeps
                        // the flip.
                        if (app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_8 || app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_9 || app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_10 || app.btl_emy_no[idx - app.btl_ply_max] == KEY_DIR_11) {
                            M_postRotate2(8 + idx - app.btl_ply_max, 0f, 180f, 0f);
                            M_postScale(8 + idx - app.btl_ply_max, app.btl_chr_scale[idx, 0], app.btl_chr_scale[idx, 1], app.btl_chr_scale[idx, 2] * -1f);
                            app.btl_chr_scale[idx, 2] = app.btl_chr_scale[idx, 2] * -1f;
                        }
                    }
                }
            } else {
                app.btl_start_mov_wait = 0;
            }
            app.btl_gcam_type = -1;
            app._up = new UnityEngine.Vector3(0f, 1f, 0f);
            set_3d_camera(app, 0, 0, 0, 0);
            app.get_exp_late = app.get_gold_late = app.get_exp_late2 = app.get_gold_late2 = 1;
            app.btl_start_mov = true;
            app.gcam_angle = 6f;
            app.gcam_angle_add = -0.01f;
            app.chr_move_flg = false;
            app.kp_ye_cam = new UnityEngine.Vector3(0f, 0f, 0f);
            GSYS.game_btl_flg = true;
            player_move_flg = 0;
            GSYS.btl_release_tex_flg2 = false;
            btl_chr_icade_reset(app);
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            draw_ptn_sub2(app, 357, 750, 594, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
            draw_ptn_sub2(app, 356, 712, 595, 100, 100, 0, 100, 100, 0, 0, 0, 0, app.sysTim % 8 * KEY_DIR_SC_DN, 0);
            GSYS.res_unload_req_flg = 1;
            // The map's BGM is remembered before switching. Sets 150 and 160 use track 4, sets
            // listed in btl_bgm_bos_tbl use 3, and all others use 2. keep_bgm_no records the
            // choice.
            app.bk_bgm2 = shared_data.bgm_no;
            if (app.scr_hensu[317] == 150 || app.scr_hensu[317] == 160) {
                bgm_req(app, 4);
                app.keep_bgm_no = 4;
            } else {
                num = btl_bgm_bos_tbl.Length;
                idx = 0;
                for (; idx < num; idx++) {
                    if (btl_bgm_bos_tbl[idx] == app.scr_hensu[317]) {
                        break;
                    }
                }
                if (idx < num) {
                    bgm_req(app, 3);
                    app.keep_bgm_no = 3;
                } else {
                    bgm_req(app, 2);
                    app.keep_bgm_no = 2;
                }
            }
            goto default;
        case 34:
            snd_on_off_chk(app);
            app.cptDrw |= 2;
            // The battle logic runs unless bit KEY_DIR_0 of btl_moji_flg is set. On retries it
            // always runs. One random draw is consumed first.
            if ((app.btl_moji_flg & KEY_DIR_0) == 0 || app.btl_retry_flg != 0) {
                NextRandom(app);
                btl_main(app);
            }
            // A load started from inside the battle ends the frame at the shared tail.
            if (app.game_load_flg != 0) {
                app.game_load_flg = 0;
                goto default;
            }
            if (app.gamPha != KEY_DIR_ASTER) {
                lightRate = 100;
                // With flag SYS_KEY_BUTTON_OFF and no attack wait, one white frame is drawn and
                // the flag (bit 512) is cleared.
                if ((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0) {
                    __setColor(app, 16777215);
                    _fillRect(-screen_ofx, 0, screen_width, 640);
                    app.other_flg &= -513;
                } else {
                    req_flush(1);
                    g2d_req_init(1f);
                    app.chr_move_flg = false;
                    // Skill effects dim the scene from 100 down to 30 as ambient_light_chg_tim
                    // counts from 10 to 0. Afterwards it brightens back from 30 to 100, at 7
                    // points per frame.
                    if (app.skl_effect_on) {
                        darkenScale = 1f - (10 - app.ambient_light_chg_tim) * 0.07f;
                        lightRate = (int)(darkenScale * 100f);
                        if (app.ambient_light_chg_tim != 0) {
                            app.ambient_light_chg_tim--;
                        }
                    } else if (app.ambient_light_chg_tim != 0) {
                        brightenScale = 0.3f + (10 - app.ambient_light_chg_tim) * 0.07f;
                        lightRate = (int)(brightenScale * 100f);
                        app.ambient_light_chg_tim--;
                    }
                    btl_map_draw(app, 0, lightRate, 0);
                    // In target phases 6 and 7 the 3x3 grids are drawn. Enemy cells use sprites 71
                    // (cursor), 72 (targetable) and 73 (other). Party cells use 68, 69 and 70 and
                    // skip every cell where work % 3 == 2. Targetable marks are hidden during a
                    // combo.
                    if (app.btl_pha == 6 || app.btl_pha == 7) {
                        work = 0;
                        for (; work < 9; work++) {
                            if (work == app.area_check) {
                                num = 71;
                                SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 592 + work / 3 * 112 + work % 3 * 10, 150 + work % 3 * (106 + work % 3 * 2), app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                            } else if (app.btl_chr_tag_area_flg[work] && !app.bcombo_ply_flg) {
                                num = 72;
                                SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 592 + work / 3 * 112 + work % 3 * 10, 150 + work % 3 * (106 + work % 3 * 2), app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                            } else {
                                num = 73;
                                SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 592 + work / 3 * 112 + work % 3 * 10, 150 + work % 3 * (106 + work % 3 * 2), app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                            }
                        }
                        work = 0;
                        for (; work < 9; work++) {
                            if (work % 3 != 2) {
                                if (work + 9 == app.area_check) {
                                    num = 68;
                                    SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 385 - work / 3 * 175 - work % 3 * KEY_DIR_7, 128 + work % 3 * 185, app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                                } else if (app.btl_chr_tag_area_flg[work + 9] && !app.bcombo_ply_flg) {
                                    num = 69;
                                    SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 385 - work / 3 * 175 - work % 3 * KEY_DIR_7, 128 + work % 3 * 185, app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                                } else {
                                    num = 70;
                                    SprReqSub(shared_data.all_img[(int)app.all_idx[num]], 385 - work / 3 * 175 - work % 3 * KEY_DIR_7, 128 + work % 3 * 185, app.all_ptn[num * 4], app.all_ptn[num * 4 + 1], app.all_ptn[num * 4 + 2], app.all_ptn[num * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, 100);
                                }
                            }
                        }
                    }
                    draw3d_start(0, 0, 960, 640);
                    draw3d_camera2(app._cam, app._rot, app._up, app.field_of_view);
                }
                app.chr_move_flg = false;
                btl_chr_alpha_req_chk(app);
                btl_chr_trans_req_chk(app);
                btl_chr_rotate_req_chk(app);
                btl_chr_scale_req_chk(app);
                btl_char_disp(app);
                efe_control();
                btl_map_draw(app, 0, lightRate, 1);
                dam_draw(app);
                // The displayed combo count catches up with its target by at most two per frame.
                if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
                    app.skl_combo_draw_num++;
                    if (app.skl_combo_draw_num_sub > app.skl_combo_draw_num) {
                        app.skl_combo_draw_num++;
                    }
                }
                if (app.btl_jump != 1) {
                    btl_cock_draw(app);
                }
            }
            if (app.btl_pha == KEY_DIR_16) {
                btl_moji_disp(app);
            }
            cock_disp(app);
            cock_waku_draw(app, 1);
            // During phase KEY_DIR_16 the battle text is drawn before the frame. Otherwise it is
            // drawn after, and not on retries.
            if (app.btl_pha != KEY_DIR_16 && app.btl_retry_flg == 0) {
                btl_moji_disp(app);
            }
            if (app.btl_pha == KEY_DIR_MOVE) {
                btl_chart_draw(app);
            }
            if (app.gamPha != KEY_DIR_ASTER) {
                chr_move_set(app);
                snd_req_chk(app);
                dam_sound_set(app);
                keep_act_tbl_chk(app, 1);
            } else if (app.gamPha == KEY_DIR_ASTER) {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                btl_eve_work_init(app);
            }
            game_end_chk(app);
            app.btl_pause_flg = 0;
            goto default;
        case 55:
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            // A pending jump label moves the event script position once and is then cleared.
            if (app.btl_eve_jmp_label != -1) {
                app.scr_msg_idx = chk_scr_msg(app, app.scr_msg_idx, app.btl_eve_jmp_label);
                app.btl_eve_jmp_label = -1;
            }
            app.scr_hensu[276] = 1;
            app.scr_msg_disp_up_flg = 0;
            app.gamPha = KEY_DIR_MAX;
            goto case 56;
        case 56:
            eventDone = 0;
            snd_on_off_chk(app);
            scr_go(app, 0);
            RunBattleEventMoves(app);
            i3d_flush(app);
            btl_char_disp(app);
            efe_control();
            btl_cock_draw(app);
            if ((app.cptDrw & 8) == 0 || app.scr_msg_disp_up_flg != 0) {
                app.cptDrw |= 2;
            }
            cock_disp(app);
            // When msg_game_ctrl reports the event finished, a character marked to die has its HP
            // zeroed. The battle then resumes at KEY_DIR_22 with soft labels restored from their
            // backups.
            if (msg_game_ctrl(app) == 0) {
                eventDone = 1;
            }
            if (eventDone != 0) {
                if (app.btl_dth_chr >= 0) {
                    app.btl_chr_hp[(int)app.btl_dth_chr] = 0;
                    app.btl_chr_hp_write[(int)app.btl_dth_chr] = 0;
                    app.btl_dth_chr = -1;
                }
                btl_eve_reset(app);
                app.gamPha = KEY_DIR_22;
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 6;
                if (app.bk_sftKeyChg != -1) {
                    app.sftKeyChg = app.bk_sftKeyChg;
                    app.bk_sftKeyChg = -1;
                }
                if (app.bk_sftKeyChg2 != -1) {
                    app.sftKeyChg2 = app.bk_sftKeyChg2;
                    app.bk_sftKeyChg2 = -1;
                }
            }
            goto default;
        case 13:
            player_move_flg = 0;
            shared_data.sys_window_flg |= KEY_DIR_4;
            snd_on_off_chk(app);
            app.sync_time = KEY_DIR_ALL;
            // While the message log is open, the script does not run. Capture flags come from
            // msgFlg, and bits 8 and 512 are cleared during effects unless mov_next_flg is set.
            if (app.rireki_disp_flg != 0) {
                app.cptDrw |= app.msgFlg;
                if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX) {
                    if (!app.mov_next_flg) {
                        app.cptDrw &= -521;
                    }
                }
                // With scr_msg_wait 2, a nonzero uin_cnt is copied to uin_cnt_copy before uin_cnt
                // is zeroed.
                if (app.scr_msg_wait == 2) {
                    if (app.uin_cnt > 0) {
                        app.uin_cnt_copy = app.uin_cnt;
                    }
                    app.uin_cnt = 0;
                }
            } else {
                // The move pad is shown only when the script is unlocked, no message is waiting,
                // and no effect is running (or it has bit 128).
                if (!Scr_lock_chk(app) && app.scr_msg_wait == 0) {
                    if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) {
                        app.key_pad_chg_draw = 1;
                    }
                }
                run_scr(app);
                if (app.game_load_flg != 0) {
                    app.game_load_flg = 0;
                    goto default;
                }
                // sync_time is set to 90 when a menu or capture flag in 5128 is active. It is set
                // to 60 while the script is locked or waiting. Otherwise it keeps the value set at
                // the start of the phase.
                if (app.mnuFlg != 0 || (app.cptDrw & 5128) != 0) {
                    app.sync_time = 90;
                } else if (Scr_lock_chk(app) || app.scr_msg_wait != 0) {
                    app.sync_time = 60;
                }
            }
            paint_scr(app);
            game_end_chk(app);
            // cock_half_wait counts idle frames up to KEY_DIR_28 while there is no movement input.
            // Any direction, held move key or queued move target resets it to 0.
            if (player_move_flg == 0 && shared_data.key_deg == -1 && !icade_move_key_on()) {
                if (app.cock_half_wait < KEY_DIR_28) {
                    app.cock_half_wait++;
                }
            } else if (shared_data.key_deg != -1 || icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0) {
                app.cock_half_wait = 0;
            }
            if (app.move_btn_hide_cnt > 0) {
                app.move_btn_hide_cnt--;
            }
            goto default;
        case 47:
            // A black screen is drawn and the battle flag cleared on the way to phase KEY_DIR_25.
            app.gamPha = KEY_DIR_25;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            GSYS.game_btl_flg = false;
            goto default;
        case 37:
            // End of battle. A normal end restores the map BGM and the soft labels. When
            // scr_hensu[276] is set, the BGM stops instead.
            app.sync_time = KEY_DIR_ALL;
            snd_stop(app, 1);
            app.result_start_flg = false;
            app.snow_btl_map_flg = false;
            if (app.scr_hensu[276] == 0) {
                app.sftKeyChg = 2;
                app.sftKeyChg2 = 0;
                if (app.scr_flg[138] != 0) {
                    app.sftKeyChg2 = 5;
                }
                map_bgm_req_set(app);
                app.joy_wait = 6L;
                app.scr_hensu[0] = 3;
            } else {
                app.scr_hensu[276] = 1;
                bgm_stop(app);
            }
            idx = app.btl_ply_max;
            for (; idx < app.btl_chr_max; idx++) {
                // Effect objects attached to enemies are destroyed and their slots set to null.
                if ((UnityEngine.Object)app.btl_efe_obj_id_emy[idx - app.btl_ply_max] != (UnityEngine.Object)null) {
                    UnityEngine.Object.Destroy((UnityEngine.Object)app.btl_efe_obj_id_emy[idx - app.btl_ply_max]);
                    app.btl_efe_obj_id_emy[idx - app.btl_ply_max] = null;
                }
            }
            idx = 0;
            for (; idx < app.btl_ply_max; idx++) {
                // SP above the normal maximum, left from the accessory 333 bonus, is cut back.
                // Defeated members return with 1 HP. The party order saved before battle is
                // restored.
                if (ace_soubi_chk(app, idx, 333) != 0 && app.scr_hensu[426 + app.scr_hensu[269 + idx]] > app.scr_hensu[434 + app.scr_hensu[269 + idx]] + app.scr_hensu[578 + app.scr_hensu[269 + idx]] + app.scr_hensu[762 + app.scr_hensu[269 + idx]]) {
                    app.scr_hensu[426 + app.scr_hensu[269 + idx]] = (short)(app.scr_hensu[434 + app.scr_hensu[269 + idx]] + app.scr_hensu[578 + app.scr_hensu[269 + idx]] + app.scr_hensu[762 + app.scr_hensu[269 + idx]]);
                }
                if (chr_para_get(app, app.scr_hensu[269 + idx], 6) <= 0) {
                    sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269 + idx] * 2, 1);
                }
                app.scr_hensu[269 + idx] = app.keep_chr_narabi[idx];
            }
            GSYS.res_unload_req_flg = 1;
            btl_chr_img_init(app);
            btl_voi_all_release();
            menu_bup_img_delete(app);
            app.gamPha = 71;
            app.genCnt = 5;
            goto default;
        case 71:
            // Five idle frames pass before the map is rebuilt.
            if (app.genCnt > 0) {
                app.genCnt--;
                goto default;
            }
            map_chr_img_set(app, app.scr_hensu[299]);
            // If map options were deleted on battle entry, the font set is reloaded for the map
            // type.
            if (app.map_op_del_flg) {
                if (world_map_chk(app.scr_hensu[299]) == 0) {
                    char_font_set(app, KEY_DIR_20);
                } else {
                    char_font_set(app, USER_KEY_BUTTON_MAX);
                }
                app.map_op_del_flg = false;
            }
            if (app.scr_hensu[261] == 2) {
                app.scr_hensu[261] = 0;
                efe_set(app, KEY_DIR_1, 5, 0, 0, 0);
            }
            app.mnuFlg = 0;
            app.selMnu = 0;
            app.map_rewrite_flg = 1;
            app.gamPha = KEY_DIR_1;
            app.bk_gamPha = KEY_DIR_1;
            shared_data.sys_window_flg &= -33;
            shared_data.key_spr_not_draw = 0;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            // A zoom parked on battle entry is restored and the parking value cleared.
            if (app.bk_layer_zoom != 0f) {
                layer_zoom[1] = app.bk_layer_zoom;
                app.bk_layer_zoom = 0f;
            }
            key_buf_clear();
            // Currency changed during battle is added to the paid-currency block and saved at
            // once, and the counter cleared.
            if (app.btl_shouhi_agp_num != 0) {
                sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                app.btl_shouhi_agp_num = 0;
            }
            goto default;
        case 38:
            // Game over. q_active is raised after five frames so the retry question appears.
            app.gamPha = KEY_DIR_27;
            app.genCnt = 0;
            app.sftKeyChg = 0;
            app.sftKeyChg2 = 0;
            app.q_active = 0;
            app.q_active2 = 0;
            goto case 39;
        case 39:
            shared_data.sys_window_flg = KEY_DIR_4;
            snd_on_off_chk(app);
            app.genCnt++;
            if (app.q_active == 0 && app.genCnt > 5) {
                app.q_active = 1;
                app.selAsk = 0;
                app.q_selAsk = 1;
            }
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            window_draw(app, 80, 160, 800, 320, 4);
            __setColor(app, 16777215);
            setFont(0, KEY_DIR_24);
            if (app.q_active2 == 0) {
                _drawStringWidthCenter("Game Over", 480, 188 + app.fonty);
            }
            if (japan) {
                // The shown balance includes the amount used in this battle, which is not yet
                // saved.
                _drawStringWidthCenter("現在の所持AHP：" + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
            } else {
                _drawStringWidthCenter("Current AHP: " + (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num), 480, 428 + app.fonty);
            }
            setFont(0, KEY_DIR_14);
            if (app.q_active == 1) {
                // q_select runs while no retry question is pending or an effect plays. Once
                // q_active2 is set, the retry prompt replaces the title.
                if (app.q_active2 == 0 || app.efe_draw_flg != 0) {
                    q_select(app);
                }
                if (app.q_active2 != 0) {
                    touchResult = 0;
                    setFont(0, KEY_DIR_18);
                    if (japan) {
                        _drawStringWidthCenter("100AHPを消費し、途中から戦闘を再開します。", 480, 188 + app.fonty);
                        _drawStringWidthCenter("よろしいですか？", 480, 250 + app.fonty);
                    } else {
                        _drawStringWidthCenter("Using 100 AHP will resume the previous battle.", 480, 188 + app.fonty);
                        _drawStringWidthCenter("Is this okay?", 480, 250 + app.fonty);
                    }
                    idx = 0;
                    for (; idx < 2; idx++) {
                        work = 1;
                        __setColor(app, 16777215);
                        if (idx == app.q_selAsk) {
                            icade_col_par_get();
                            __setColor(app, 16776960);
                            setHutiColor(app, 0);
                            work |= 4;
                        }
                        app.sys_key_req_hosei_flg = 0;
                        draw_win_cur_area(app, 132, 312 + idx * 62 - 4, 700, KEY_DIR_30, SYS_KEY_BUTTON_ON | ((work & 4) != 0 ? 32768 : 0), KEY_DIR_0 + idx);
                        app.sys_key_req_hosei_flg = 1;
                        if (japan) {
                            drawString_sub(app, ask_str[idx], 480, 312 + idx * 62, work);
                        } else {
                            drawString_sub(app, e_ask_str[idx], 480, 312 + idx * 62, work);
                        }
                    }
                    setFont(0, KEY_DIR_14);
                    // Touch works as on the consent screen: touching the selected answer confirms
                    // it, and touching the other only moves the cursor.
                    if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L) {
                        idx = app.q_selAsk;
                        app.q_selAsk = (sbyte)get_sc_key_idx(app.joyTrg & 12288L);
                        if (idx == app.q_selAsk) {
                            touchResult = 1;
                        } else {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            touchResult = 2;
                        }
                    }
                    if (touchResult != 2) {
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touchResult != 0) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            // Answer 0 starts the retry effect. Answer 1 returns to the game-over
                            // choices.
                            if (app.q_selAsk == 0) {
                                efe_set(app, 14, 5, 0, 0, 0);
                            } else {
                                app.q_active2 = 0;
                            }
                        } else if ((app.joyCnt & 9L) != 0L) {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            app.q_selAsk = (sbyte)(app.q_selAsk + 1 & 1);
                        }
                    }
                }
            }
            cock_waku_draw(app, 1);
            // While an effect runs it is stepped and drawn. Bit 128 shows black instead. Once the
            // phase changes the screen is cleared and scr_flg[59] reset.
            if (app.efe_draw_flg != 0) {
                disp_efe_ctrl(app);
                if ((app.efe_draw_flg & 128) != 0) {
                    __setColor(app, 0);
                    _fillRect(0, 0, 960, 640);
                } else {
                    efe_draw(app);
                }
            } else if (app.gamPha != KEY_DIR_27) {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
                app.scr_flg[59] = 0;
            }
            goto default;
        case 40:
            // World map viewer set-up. The party size is recounted and the key sprites are hidden.
            app.gamPha = KEY_DIR_29;
            app.sftKeyChg2 = 0;
            app.sftKeyChg = 3;
            app.map_name_pha = 0;
            if (all_warp_use_chk(app) == 0) {
                app.sftKeyChg2 = 0;
            }
            app.player_max = (sbyte)player_num_get(app);
            app.selCurPos = app.show_chr = 0;
            world_map_show_init(app);
            shared_data.key_spr_not_draw = 1;
            goto default;
        case 41:
            app.sync_time = 90;
            snd_on_off_chk(app);
            world_map_show(app);
            cock_waku_draw(app, 0);
            if (app.efe_draw_flg == 0) {
                // Soft key 1 starts the closing effect and stores bk_gamPha as the phase to return
                // to.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    efe_set(app, 14, 5, 0, 0, 0);
                    app.efe_end_next_pha = (short)app.bk_gamPha;
                    app.sync_time = KEY_DIR_ALL;
                }
            } else {
                disp_efe_ctrl(app);
                // Once the effect reports a negative next phase, the viewer image is freed and
                // labels are restored for the map or for the monster book.
                if (app.efe_end_next_pha < 0) {
                    image_delete(app, 1);
                    if (app.zukan_jump_flg != 0) {
                        app.zukan_jump_flg = 0;
                        app.genFlg = 0;
                        app.sftKeyChg2 = KEY_DIR_14;
                    } else {
                        shared_data.key_spr_not_draw = 0;
                        app.sftKeyChg = 2;
                        app.sftKeyChg2 = 5;
                    }
                    app.selEqu = 0;
                }
                if ((app.efe_draw_flg & 128) != 0) {
                    if ((app.efe_draw_flg & 127) == KEY_DIR_1) {
                        app.efe_draw_flg = 0;
                    }
                } else {
                    efe_draw(app);
                }
            }
            goto default;
        case 58:
            icade_config_init(app);
            app.gamPha = 59;
            goto case 59;
        case 59:
            // The config screen runs with draw_pos_bai_flg set to 0, and the previous value is
            // restored after the screen's control step.
            keepBaiFlag = draw_pos_bai_flg;
            draw_pos_bai_flg = 0;
            icade_config_ctrl(app);
            draw_pos_bai_flg = keepBaiFlag;
            goto default;
        case 14:
            // Help menu. Drawing happens only while gamPha is still KEY_DIR_6 after control,
            // following the same pattern as the load menu.
            menu_help_init(app);
            goto case 18;
        case 18:
            draw_title(app);
            menu_help_ctrl(app);
            if (app.gamPha == KEY_DIR_6) {
                title_menu_back(app);
                if (app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
                    menu_help_draw(app);
                }
                title_menu_back_end(app);
                if (app.title_jump != 0) {
                    cock_waku_draw(app, 0);
                }
            }
            goto default;
        case 17:
            menu_option_init(app);
            goto case 19;
        case 19:
            draw_title(app);
            // sub_menu_flg selects the settings page over the option page, for both control and
            // drawing.
            if (app.sub_menu_flg == 0) {
                menu_option_ctrl(app);
            } else {
                menu_setting_ctrl(app);
            }
            if (app.gamPha == KEY_DIR_7) {
                title_menu_back(app);
                if (app.menu_act_time != 0 || app.title_menu_end_flg == 0) {
                    if (app.sub_menu_flg == 0) {
                        menu_option_draw(app);
                    } else {
                        menu_setting_draw(app);
                    }
                }
                title_menu_back_end(app);
                if (app.title_jump != 0) {
                    cock_waku_draw(app, 0);
                }
            }
            goto default;
        case 80:
            // Purchase menu, entered with group 4 and item 1. Drawing happens only while the phase
            // stays 81.
            app.selGrp = 4;
            app.selSys = 1;
            app.sftKeyChg = 4;
            app.sftKeyChg2 = 0;
            app.gamPha = 81;
            goto case 81;
        case 81:
            draw_title(app);
            kakin_chk_ctrl(app);
            if (app.gamPha == 81) {
                kakin_menu_draw(app, 0);
                cock_waku_draw(app, 0);
            }
            goto default;
        case 50:
            // Credits set-up. credit_timer starts at -6, the image and line indexes start at 0,
            // and BGM stops.
            app.gamPha = KEY_DIR_SC_UP;
            app.sftKeyChg = KEY_DIR_6;
            app.sftKeyChg2 = 0;
            app.credit_timer = -6;
            app.credit_img_idx = 0;
            app.credit_img_idx2 = 0;
            app.credit_idx = 0;
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
            bgm_stop(app);
            goto default;
        default:
            // Shared tail for every case that does not return.
            pad_chg_chk(app);
            if (back_draw_cnt > 0) {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
            }
            // An efe_end_next_pha of -1 is reset to 0 here.
            if (app.efe_end_next_pha == -1) {
                app.efe_end_next_pha = 0;
            }
            // When soft_all_chg_chk asks for it, both soft keys get the first table label. Pending
            // requests below may then replace it.
            if (soft_all_chg_chk(app) != 0) {
                if (japan) {
                    _setSoftLabel(app, 1, sftKeyTbl[0]);
                    _setSoftLabel(app, 0, sftKeyTbl[0]);
                } else {
                    _setSoftLabel(app, 1, e_sftKeyTbl[0]);
                    _setSoftLabel(app, 0, e_sftKeyTbl[0]);
                }
            }
            // Soft-key requests: -1 means none. A label is sent only when it differs from the
            // shown one, and the request is always cleared.
            if (app.sftKeyChg != -1) {
                if (app.sftKeyNum != app.sftKeyChg) {
                    if (japan) {
                        _setSoftLabel(app, 0, sftKeyTbl[app.sftKeyChg]);
                    } else {
                        _setSoftLabel(app, 0, e_sftKeyTbl[app.sftKeyChg]);
                    }
                    app.sftKeyNum = app.sftKeyChg;
                }
                app.sftKeyChg = -1;
            }
            if (app.sftKeyChg2 != -1) {
                // During the tutorial a request for label 6 on the second key is turned into label
                // 0.
                if (app.btl_tut_flg != 0 && app.sftKeyChg2 == 6) {
                    app.sftKeyChg2 = 0;
                }
                if (app.sftKeyNum2 != app.sftKeyChg2) {
                    if (japan) {
                        _setSoftLabel(app, 1, sftKeyTbl[app.sftKeyChg2]);
                    } else {
                        _setSoftLabel(app, 1, e_sftKeyTbl[app.sftKeyChg2]);
                    }
                    app.sftKeyNum2 = app.sftKeyChg2;
                }
                app.sftKeyChg2 = -1;
            }
            // Pairs with the equipment check at the top of the frame. It runs only while
            // keep_data_chk_start is set.
            if (app.keep_data_chk_start != 0) {
                ijyou_soubi_chk(app);
            }
            return;
        }
    }
}
