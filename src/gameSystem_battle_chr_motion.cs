/*
 * Sets up and draws the game screen and animates battle characters and the camera over several
 * calls. asdivineHCanvas resets the shared GameLib state and sets _init_flg, and paint draws
 * nothing until that flag is set. paint also corrects the timer after a suspend and handles the
 * pause, end and error screens before it draws the frame. Each of the four battle animations
 * (alpha, position, rotation, scale) keeps an 18-slot request table. Each *_req_set call takes the
 * first slot whose column 0 is -1, and each *_req_chk call advances every busy slot by one step,
 * writes the exact target at the end and frees the slot. A nine-cell table records which enemy
 * index fills which battle area.
 */
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Draws one button window with its centred label and registers the same rectangle as its key
    /// area, so the drawn button and its hit area always match.
    /// </summary>
    private void draw_ptn_key_sub(gameSystem.GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel) {
        int att = KEY_DIR_20;
        int col = 100;
        // White is the default colour; the gray set for a selected entry below replaces it before
        // the window is drawn.
        this.__setColor(app, 0xffffff);
        if (this.icade_active) {
            if (csr == idx) {
                if (app.sys_save[KEY_DIR_19] != 0) {
                    col = this.icade_col_par_get();
                }
            }
        }
        // Only the entry under the cursor gets the 0x8000 attribute, and only while
        // sys_save[KEY_DIR_19] is nonzero.
        if (csr == idx) {
            if (app.sys_save[KEY_DIR_19] != 0) {
                att = att | 0x8000;
            }
        }
        // A nonzero sel adds the 0x10000 attribute and draws in gray, independent of the cursor.
        if (sel != 0) {
            att = att | 0x10000;
            this.__setColor(app, 0xb4b4b4);
        }
        this.window_draw(app, x, y, w, h, att);
        // The label is centred on the window's middle column: for x=100 and w=200 it is centred at
        // 200.
        this.drawStringCenter(str, x + (w / 2), y + KEY_DIR_6);
        this.sys_key_req_num_tag(idx, 1);
        this.sys_key_req(key, x,y,w,h, 1, 2);
    }

    /// <summary>
    /// Resets GameLib and this object's state. It clears _init_flg at the start and sets it to 1
    /// only partway through; until then paint returns at once unless an error code is set.
    /// </summary>
    public void asdivineHCanvas(gameSystem.GameLib app)
    {
        int i = 0;
        app.init_flg = 0;
        this.app_mem_init(app);
        this.gctrl_mem_init(app);
        app.offWidth = app._offwidth;
        app.offHeight = app._offheight;
        // Each soft-key slot gets -1 as its change marker and a count of 0, and its label is
        // cleared with an empty string.
        app.sftKeyChg = -1;
        app.sftKeyNum = 0;
        this._setSoftLabel(app, 0, string.Empty);
        app.sftKeyChg2 = -1;
        app.sftKeyNum2 = 0;
        this._setSoftLabel(app, 1, string.Empty);
        // All joystick state is cleared together, so no trigger, repeat count or wait from before
        // the reset survives.
        app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joy_wait = app.joy_mem = 0;
        app.key_stat = 0;
        // The four srnd state words and srnd_num are reset to fixed constants, so they start from
        // the same state after every reset.
        app.srnd_num = 13;
        app.srnd_x = 123456789;
        app.srnd_y = 362436069;
        app.srnd_z = 521288629;
        app.srnd_w = 88675123;
        app.sysTim = 0;
        app.gamPha = 0;
        app.gamMod = 0;
        app.errNum = 0;
        app.datIni = 0;
        app.fonty = 0;
        app.fontHeight = KEY_DIR_3;
        app.get_res_mode = 0;
        app.get_res_mode_idx = 0;
        this.setHutiColor(app, 0);
        this.setFont(0, KEY_DIR_14);
        app.scrn_width = app.width;
        app.scrn_height = app.height;
        app.trans_mode = 0;
        app.nearest_mode = 0;
        app.color_kye_mode = 1;
        app.sync_time = 90;
        app.cut_cancel_flg = 0;
        for (; i < 60; i++){
            app.img_type_tbl[i] = 0;
        }
        app.intFlg = false;
        app._intEve = false;
        i = 0;
        // All 256 sys_save entries are zeroed first. The default assignments that follow must come
        // after this loop, or it would wipe them.
        for (; i < 0x100; i++) {
            app.sys_save[i] = 0;
        }
        app.sys_save[2] = KEY_DIR_ANA_ALL;
        app.sys_save[KEY_DIR_14] = KEY_DIR_ANA_ALL;
        app.sys_save[KEY_DIR_15] = 0x4b;
        app.sys_save[4] = 0;
        app.sys_save[3] = 1;
        app.sys_save[6] = 1;
        app.sys_save[KEY_DIR_7] = 0;
        app.sys_save[KEY_DIR_8] = 0;
        app.sys_save[KEY_DIR_10] = 1;
        app.sys_save[KEY_DIR_11] = 0;
        app.sys_save[KEY_DIR_12] = 0;
        app.sys_save[KEY_DIR_13] = 1;
        app.sys_save[KEY_DIR_25] = 1;
        app.sys_save[KEY_DIR_30] = 100;
        app.sys_save[KEY_DIR_SC_UP] = 1;
        this.icade_btn_data_init();
        // Setting _init_flg here lets paint start drawing.
        app._init_flg = 1;
        app.item_chk_cnt = 1;
        app.map_reload_flg = 0;
        app.draw_tex_scale = 100;
        app.enco_chk_flg = 0;
        app.keep_data_chk_start = 0;
        app.gage_disp_flg = 0;
        app.map_op_del_flg = false;
        app.gamPhaMem = 0;
        app.btl_voi_road_idx = 0;
        i = 0;
        // Every image slot starts at -1, with load type 0, before font_init and g2d_init run.
        for (; i < 0x100; i++) {
            this.shared_data.all_img[i] = -1;
            this.img_load_type[i] = 0;
        }
        this.font_init();
        app.efe_end_next_pha = 0;
        i = 0;
        // Fills the seven player names from the Japanese or the other name table, chosen by
        // gameSystem.japan.
        for (; i < 7; i++) {
            if (gameSystem.japan) {
                app.ply_name_tbl[i] = gameSystem.chr_name_tbl[i];
            } else {
                app.ply_name_tbl[i] = gameSystem.e_chr_name_tbl[i];
            }
        }
        this.movie_loop_cnt = 0;
        this.back_draw_cnt = 0;
        this.menu_stat_img_set_flg = 0;
        // The storage paths are read from Binding between exe_plugin_init and exe_plugin_end.
        Binding.exe_plugin_init();
        this.sdcard_path = Binding.sdcard_path;
        this.mem_path = Binding.mem_path;
        Binding.exe_plugin_end();
        this.g2d_init(this.screen_width, this.screen_height);
        this.ios_flg = 0;
        this.otoiawase_wait = 0;
        this.news_window_init();
    }

    /// <summary>
    /// Draws one frame. It first corrects the timer after a suspend. It then shows the end dialog,
    /// the pause handling or the error screen if one is due, and otherwise draws the game or the
    /// gauge. It ends by masking the border around the 960x640 area.
    /// </summary>
    public void paint(gameSystem.GameLib app) {
        // Resume correction: the suspended time is added to startGameTime. For start 1000, suspend
        // 5000 and now 8000, the elapsed 3000 gives a new start of 4000.
        if ((app.startGameTime != 0) && (app.suspendTime != 0)) {
            long currentTimeMs = this.currentTimeMillis();
            currentTimeMs = currentTimeMs - app.suspendTime;
            // A clock earlier than suspendTime counts as no elapsed time.
            if (currentTimeMs < 0) {
                currentTimeMs = 0;
            }
            currentTimeMs = currentTimeMs + app.startGameTime;
            // If the sum overflows to a negative value, the old start time is kept; if that is
            // negative too, the current time is used.
            if (currentTimeMs < 0) {
                currentTimeMs = app.startGameTime;
                if (currentTimeMs < 0) {
                    currentTimeMs = this.currentTimeMillis();
                }
            }
            app.startGameTime = currentTimeMs;
            app.suspendTime = 0;
            // Input buffered or held during the suspend is dropped, so it does not act as a press
            // after the resume.
            this.key_buf_clear();
            app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joy_wait = app.joy_mem = 0;
        }
        // game_end_flg 2 or higher means the end state: each frame clears the screen to black,
        // flushes and shows only the end dialog.
        if (app.game_end_flg > 1) {
            this.__setColor(app, 0);
            this._fillRect(0, 0, 0x3c0, 640);
            this.req_flush(1);
            this.g2d_req_init(this.layer_zoom[this.cam_layer]);
            this.draw_end_dialog(app);
            return;
        }
        // Pause is handled once: the flag is cleared, a map redraw is requested and input waits 5
        // frames. Phase 10 also sets pause_bgm_flg.
        if ((this.shared_data.err_code == 0) && (app.Pause_flg != 0)) {
            app.map_rewrite_flg = 1;
            app.joy_wait = 5;
            app.Pause_flg = 0;
            if (app.gamPha == 10) {
                app.pause_bgm_flg = 1;
            }
            this.vib_time_set(app, 0x63);
            // During a return to title, a gauge or a dialog, the frame is left unpainted.
            // ret_title is raised to 2 to mark that the pause was seen.
            if ((app.ret_title != 0) || (app.draw_gage_flg != 0) || (app.dialogFlg != 0)) {
                if (app.ret_title != 0) {
                    app.ret_title = 2;
                }
                return;
            }
            this.__setColor(app, 0);
            this._fillRect(0, 0, 0x3c0, 640);
            return;
        }
        // Until asdivineHCanvas has set _init_flg, nothing is drawn, unless an error is being
        // shown.
        if ((this.shared_data.err_code == 0) && (app._init_flg == 0)) {
            return;
        }
        if (this.shared_data.err_code == 0) {
            // The full scene is drawn when a dialog is open or no gauge is requested; otherwise
            // only the gauge is drawn at draw_gage_len.
            if ((app.dialogFlg != 0) || (app.draw_gage_flg == 0)) {
                // paint_sub_flg guards against entering paint_sub again while it is already
                // running, and it is cleared after paint_sub returns.
                if (app.paint_sub_flg == 0) {
                    app.paint_sub_flg = 1;
                    this.paint_sub(app);
                    app.paint_sub_flg = 0;
                }
            } else {
                this.draw_gage(app, app.draw_gage_len);
            }
        } else {
            app.not_flip_cnt = 0;
            this._paint_err(app);
        }
        // game_end_flg 1 draws one fill over this frame and moves to 2, so from the next frame the
        // end-dialog branch at the top takes over.
        if (app.game_end_flg == 1) {
            this.fillRectRGB(0, 0, 0x3c0, 640, int.MinValue, 0, 1);
            app.game_end_flg = 2;
        }
        // Clipping is turned off so the border strips can be drawn outside the play area, and it
        // is turned back on afterwards.
        this.clip_enable_flg = false;
        this.__setColor(app, 0);
        // The strips cover 10 pixels above, below, left and right of the 960x640 area, shifted by
        // screen_ofx. The left strip is 11 wide, so it also covers the area's first column.
        this._fillRect((-this.screen_ofx - 10), -10, this.screen_width + KEY_DIR_8, 10);
        this._fillRect((-this.screen_ofx - 10), 640, this.screen_width + KEY_DIR_8, 10);
        this._fillRect((-this.screen_ofx - 10), 0, 11, 640);
        this._fillRect(960 + this.screen_ofx, 0, 10, 640);
        this.clip_enable_flg = true;
        return;
    }
    /// <summary>
    /// Sets the camera from row type of btl_cam_dat only when the type changes. Columns 0-2 give
    /// the position, 3-5 the Euler angles and 6 the field of view.
    /// </summary>
    private void set_3d_camera(gameSystem.GameLib app, int type, int mode, int time, int wait) {
        if (app.btl_gcam_type != type) {
            float pos_z = 0.0f;
            // The offsets are all zero, so the position comes straight from the table.
            float pos_y = pos_z;
            float pos_x = pos_z;
            app._cam = new Vector3(this.btl_cam_dat[type, 0] + pos_x, this.btl_cam_dat[type, 1] + pos_y, this.btl_cam_dat[type, 2] + pos_z);
            app._rot = Quaternion.Euler(this.btl_cam_dat[type, 3], this.btl_cam_dat[type, 4], this.btl_cam_dat[type, 5]);
            app.field_of_view = this.btl_cam_dat[type, 6];
            app.btl_gcam_type = type;
        }
    }

    /// <summary>
    /// area numbers 9-17 map to cells 0-8 of a grid three cells wide, where +3 is the cell one row
    /// down. Callers must pass a cell where the whole shape fits.
    /// </summary>
    private void area_emy_idx_set(gameSystem.GameLib app, int area, int idx, int size) {
        int i;
        area = area - 9;
        // Size 4 fills the cell and the one below it: area 10 fills cells 1 and 4.
        if (size == 4) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
        } else if (size == 7) {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 1] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3] = (sbyte)idx;
            app.area_emy_idx_tbl[area + 3 + 1] = (sbyte)idx;
        } else if (size == 2) {
            for (i = 0; i < 9; i++) {
                app.area_emy_idx_tbl[i] = (sbyte)idx;
            }
        } else {
            app.area_emy_idx_tbl[area] = (sbyte)idx;
        }
    }

    /// <summary>
    /// Returns 1 when some placement for the given size has free cells, using a zero from
    /// area_chr_chk as the free test, and 0 otherwise. The scan stops at the first fit.
    /// </summary>
    private int area_free_chk(gameSystem.GameLib app, int size) {
        int ret = 0;
        int i;
        int loop_num = 9;
        // Sizes 4 and 2 scan only the first two rows (i below 6); the other sizes scan all nine
        // cells.
        if (size == 4) {
            loop_num = 6;
        } else if (size == 2) {
            loop_num = 6;
        }
        for (i = 0; i < loop_num; i++) {
            // Every size skips the third column (i%3 == 2).
            if (i % 3 != 2) {
                if (size == 4) {
                    // Size 4 needs the cell and the cell below it both free: i=0 tests areas 9 and
                    // 12.
                    if ((i / 3 != 2) && (area_chr_chk(app, 9 + i, 1) == 0) && (area_chr_chk(app, (9 + i) + 3, 1) == 0)) {
                        break;
                    }
                } else if (size == 1) {
                    // Size 1 never uses cell 7.
                    if ((i != 7) && (area_chr_chk(app, 9 + i, 1) == 0)) {
                        break;
                    }
                } else if (area_chr_chk(app, 9 + i, 1) == 0) {
                    break;
                }
            }
        }
        // i equals loop_num only if the loop ran to its end without a break, which means no fit
        // was found.
        if (i != loop_num) {
            ret = 1;
        }
        return ret;
    }
    private void area_data_del(gameSystem.GameLib app, int idx) {
        int i;
        // All cells 0-8 are checked; idx -1 clears all nine.
        for (i = 0; i < 9; i++) {
            // One enemy can fill up to nine cells through area_emy_idx_set, so every matching cell
            // is cleared rather than only the first.
            if ((app.area_emy_idx_tbl[i] == idx) || (idx == -1)) {
                app.area_emy_idx_tbl[i] = -1;
            }
        }
    }
    /// <summary>
    /// Queues an alpha fade in the first free slot of 18: column 0 holds the index, 1 the target
    /// percent, 2 the duration, 3 the delay and 4 the elapsed frames. If all slots are busy, the
    /// request is dropped.
    /// </summary>
    private void btl_chr_alpha_req_set(gameSystem.GameLib app, int idx, int alpha, int time, int wait) {
        int i;
        for (i = 0; i < 0x12; i++) {
            if (app.btl_chr_alpha_req[i, 0] == -1) {
                app.btl_chr_alpha_req[i, 0] = (short)idx;
                app.btl_chr_alpha_req[i, 1] = (short)alpha;
                app.btl_chr_alpha_req[i, 2] = (short)time;
                app.btl_chr_alpha_req[i, 3] = (short)wait;
                app.btl_chr_alpha_req[i, 4] = 0;
                break;
            }
        }
    }
    /// <summary>
    /// Advances each alpha request by one step. The delay counts down first; then the alpha moves
    /// in a straight line from the stored value to the target, and the stored value changes only at
    /// the end.
    /// </summary>
    private void btl_chr_alpha_req_chk(gameSystem.GameLib app) {
        int num;
        int idx;
        float num9;
        for (idx = 0; idx < 0x12; idx++) {
            if (app.btl_chr_alpha_req[idx, 0] != -1) {
                if (app.btl_chr_alpha_req[idx, 3] == 0) {
                    int chr_idx = app.btl_chr_alpha_req[idx, 0];
                    if (chr_idx < app.btl_chr_max) {
                        // Integer math in percent, so the duration must not be zero. From 100 to 0
                        // over 10 frames, elapsed 3 gives -30 and therefore 0.70.
                        num = ((app.btl_chr_alpha_req[idx, 1] - app.btl_chr_alpha[chr_idx]) * app.btl_chr_alpha_req[idx, 4]) / app.btl_chr_alpha_req[idx, 2];
                        num9 = (float)(app.btl_chr_alpha[chr_idx] + num) / 100.0f;
                    } else {
                        num = ((app.btl_chr_alpha_req[idx, 1] - 100) * app.btl_chr_alpha_req[idx, 4]) / app.btl_chr_alpha_req[idx, 2];
                        num9 = (float)(100 + num) / 100.0f;
                    }
                    // At the end the exact target is applied and stored, and the slot is freed by
                    // resetting column 0 to -1.
                    if (app.btl_chr_alpha_req[idx, 4] >= app.btl_chr_alpha_req[idx, 2]) {
                        num9 = (float)app.btl_chr_alpha_req[idx, 1] / 100.0f;
                        if (chr_idx < app.btl_chr_max) {
                            app.btl_chr_alpha[chr_idx] = app.btl_chr_alpha_req[idx, 1];
                        }
                        app.btl_chr_alpha_req[idx, 0] = -1;
                        app.btl_chr_alpha_req[idx, 1] = -1;
                        app.btl_chr_alpha_req[idx, 2] = -1;
                        app.btl_chr_alpha_req[idx, 3] = -1;
                        app.btl_chr_alpha_req[idx, 4] = 0;
                    } else {
                        app.btl_chr_alpha_req[idx, 4]++;
                    }
                    // The colour channels are passed unchanged; only the alpha changes.
                    this.g3d_col_set_chr(app, chr_idx, app.btl_chr_col[chr_idx, 0], app.btl_chr_col[chr_idx, 1], app.btl_chr_col[chr_idx, 2], num9, 0);
                } else {
                    app.btl_chr_alpha_req[idx, 3]--;
                }
            }
        }
    }
    /// <summary>
    /// Queues a world-space move by passing 0 for kage_flg to the shared setter.
    /// </summary>
    private void btl_chr_trans_req_set(gameSystem.GameLib app, int idx, Vector3 vec, float fov, int time, int wait) {
        this.btl_chr_trans_req_set_sub(app, idx, vec, fov, time, wait, 0);
    }
    /// <summary>
    /// Column 0 holds the index, 1 the duration, 2 the delay, 3 the elapsed frames, 4 kage_flg and
    /// 5 the field of view times 100. The target goes in reqf[i,0]; the start is captured later, on
    /// the first active step.
    /// </summary>
    private void btl_chr_trans_req_set_sub(gameSystem.GameLib app, int idx, Vector3 vec, float fov, int time, int wait, int kage_flg) {
        int i;
        for (i = 0; i < 0x12; i++) {
            if (app.btl_chr_trans_req[i, 0] == -1) {
                app.btl_chr_trans_req[i, 0] = (short)idx;
                app.btl_chr_trans_req[i, 1] = (short)time;
                app.btl_chr_trans_req[i, 2] = (short)wait;
                app.btl_chr_trans_req[i, 5] = (short)(fov * 100f);
                app.btl_chr_trans_req[i, 3] = 0;
                app.btl_chr_trans_req[i, 4] = (short)kage_flg;
                app.btl_chr_trans_reqf[i, 0] = vec;
                app.btl_chr_trans_reqf[i, 1].x = 0f;
                app.btl_chr_trans_reqf[i, 1].y = 0f;
                app.btl_chr_trans_reqf[i, 1].z = 0f;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    /// <summary>
    /// Advances each move request by one step. Index KEY_DIR_9 means the camera: its position
    /// starts at kp_cam and it also steps the field of view. Other indices move a cobj_data_obj
    /// entry.
    /// </summary>
    private void btl_chr_trans_req_chk(gameSystem.GameLib app) {
        int num2;
        int idx;
        int num4 = 0;
        int chr_idx;
        int chr_idx2;
        Vector3 vector2 = new Vector3(0.0f, 0.0f, 0.0f);
        for (idx = 0; idx < 0x12; idx++) {
            if (app.btl_chr_trans_req[idx, 0] != -1) {
                // chr_move_flg is set whenever any slot is busy, even one still in its delay.
                app.chr_move_flg = true;
                if (app.btl_chr_trans_req[idx, 2] == 0) {
                    chr_idx = app.btl_chr_trans_req[idx, 0];
                    chr_idx2 = app.btl_chr_trans_req[idx, 4];
                    if (chr_idx == KEY_DIR_9) {
                        if (app.btl_chr_trans_req[idx, 3] == 0) {
                            app.btl_chr_trans_reqf[idx, 1] = app.kp_cam;
                            // The per-frame field-of-view step, times 100, is stored as a short,
                            // so any fraction is lost. The completion step below sets the exact
                            // value.
                            app.btl_chr_trans_req[idx, 6] = (short)(((app.btl_chr_trans_req[idx, 5] - (app.field_of_view * 100f)) / ((float)app.btl_chr_trans_req[idx, 1])));
                        }
                    } else {
                        // kage_flg 1 picks objects from the KEY_DIR_24 and KEY_DIR_SC_UP bases and
                        // uses local position; otherwise players map through scr_hensu and the
                        // others start at 8.
                        if (chr_idx2 == 1) {
                            if (chr_idx < app.btl_ply_max) {
                                num4 = KEY_DIR_24 + app.scr_hensu[0x10d + chr_idx];
                            } else {
                                num4 = KEY_DIR_SC_UP + (chr_idx - app.btl_ply_max);
                            }
                        } else if (chr_idx < app.btl_ply_max) {
                            num4 = 0 + app.scr_hensu[0x10d + chr_idx];
                        } else {
                            num4 = 8 + (chr_idx - app.btl_ply_max);
                        }
                        // The start is read only when elapsed is 0, so later steps ease from the
                        // position the object had when the move began.
                        if (app.btl_chr_trans_req[idx, 3] == 0) {
                            if (chr_idx2 == 1) {
                                app.btl_chr_trans_reqf[idx, 1] = GSYS.cobj_data_obj[num4].transform.localPosition;
                            } else {
                                app.btl_chr_trans_reqf[idx, 1] = GSYS.cobj_data_obj[num4].transform.position;
                            }
                        }
                    }
                    float num6 = 0.0f;
                    float num7 = 1.0f / ((float)app.btl_chr_trans_req[idx, 1]);
                    // The sum of decreasing steps gives an ease-out. For duration 4 the fraction
                    // after each step is 0.375, 0.6875, 0.9375 and 1.125; Lerp clamps it, and
                    // completion forces the target.
                    for (num2 = 0; num2 < app.btl_chr_trans_req[idx, 3]; num2++) {
                        num6 += (num7 * 1.5f) - ((num7 * num2) / ((float)app.btl_chr_trans_req[idx, 1]));
                    }
                    vector2 = Vector3.Lerp(app.btl_chr_trans_reqf[idx, 1], app.btl_chr_trans_reqf[idx, 0], num6);
                    if ((chr_idx == KEY_DIR_9) && (app.btl_chr_trans_req[idx, 6] != 0)) {
                        num7 = ((float)app.btl_chr_trans_req[idx, 6]) / 100.0f;
                        app.field_of_view += num7;
                    }
                    // On completion every request, camera or not, sets field_of_view from column 5
                    // before the slot is freed.
                    if (app.btl_chr_trans_req[idx, 3] >= app.btl_chr_trans_req[idx, 1]) {
                        vector2 = app.btl_chr_trans_reqf[idx, 0];
                        app.field_of_view = ((float)app.btl_chr_trans_req[idx, 5]) / 100.0f;
                        app.btl_chr_trans_req[idx, 0] = -1;
                        app.btl_chr_trans_req[idx, 1] = -1;
                        app.btl_chr_trans_req[idx, 2] = -1;
                        app.btl_chr_trans_req[idx, 3] = -1;
                        app.btl_chr_trans_req[idx, 4] = -1;
                        app.btl_chr_trans_reqf[idx, 0].x = 0f;
                        app.btl_chr_trans_reqf[idx, 0].y = 0f;
                        app.btl_chr_trans_reqf[idx, 0].z = 0f;
                        app.btl_chr_trans_reqf[idx, 1].x = 0f;
                        app.btl_chr_trans_reqf[idx, 1].y = 0f;
                        app.btl_chr_trans_reqf[idx, 1].z = 0f;
                    } else {
                        app.btl_chr_trans_req[idx, 3]++;
                    }
                    if (chr_idx == KEY_DIR_9) {
                        app._cam = vector2;
                    } else if (chr_idx2 == 1) {
                        GSYS.cobj_data_obj[num4].transform.localPosition = vector2;
                    } else {
                        GSYS.cobj_data_obj[num4].transform.position = vector2;
                        // World-space moves also record the final position in btl_chr_def_trans,
                        // one step at a time.
                        app.btl_chr_def_trans[chr_idx] = vector2;
                    }
                } else {
                    app.btl_chr_trans_req[idx, 2]--;
                }
            }
        }
    }
    /// <summary>
    /// Queues a rotation to the given Euler angles, stored as a quaternion, with the same slot
    /// layout as the move queue but without kage_flg or field of view.
    /// </summary>
    private void btl_chr_rotate_req_set(gameSystem.GameLib app, int idx, Vector3 vec, int time, int wait) {
        int i;
        for (i = 0; i < 0x12; i++) {
            if (app.btl_chr_rotate_req[i, 0] == -1) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler(vec);
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    /// <summary>
    /// Same as btl_chr_rotate_req_set but takes the target quaternion directly.
    /// </summary>
    private void btl_chr_rotate_req_set2(gameSystem.GameLib app, int idx, Quaternion qua, int time, int wait) {
        int i;
        for (i = 0; i < 0x12; i++) {
            if (app.btl_chr_rotate_req[i, 0] == -1) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = qua;
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    /// <summary>
    /// Advances each rotation request with the same ease-out sum as the move queue. Quaternion.Lerp
    /// clamps the overshoot, and on completion the exact target is written.
    /// </summary>
    private void btl_chr_rotate_req_chk(gameSystem.GameLib app) {
        int num2;
        int idx;
        int num4 = 0;
        float num5;
        Quaternion identity = Quaternion.identity;
        for (idx = 0; idx < 0x12; idx++) {
            if (app.btl_chr_rotate_req[idx, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_rotate_req[idx, 2] == 0) {
                    int chr_idx = app.btl_chr_rotate_req[idx, 0];
                    // For the camera the start comes from kp_qua and the result is written to
                    // _rot.
                    if (chr_idx == KEY_DIR_9) {
                        if (app.btl_chr_rotate_req[idx, 3] == 0) {
                            app.btl_chr_rotate_reqf[idx, 1] = app.kp_qua;
                        }
                    } else {
                        if (chr_idx < app.btl_ply_max) {
                            num4 = 0 + app.scr_hensu[0x10d + chr_idx];
                        } else {
                            num4 = 8 + (chr_idx - app.btl_ply_max);
                        }
                        if (app.btl_chr_rotate_req[idx, 3] == 0) {
                            app.btl_chr_rotate_reqf[idx, 1] = GSYS.cobj_data_obj[num4].transform.rotation;
                        }
                    }
                    float num3 = 0.0f;
                    num5 = 1.0f / ((float)app.btl_chr_rotate_req[idx, 1]);
                    for (num2 = 0; num2 < app.btl_chr_rotate_req[idx, 3]; num2++) {
                        num3 += (num5 * 1.5f) - ((num5 * num2) / ((float)app.btl_chr_rotate_req[idx, 1]));
                    }
                    identity = Quaternion.Lerp(app.btl_chr_rotate_reqf[idx, 1], app.btl_chr_rotate_reqf[idx, 0], num3);
                    if (app.btl_chr_rotate_req[idx, 3] >= app.btl_chr_rotate_req[idx, 1]) {
                        identity = app.btl_chr_rotate_reqf[idx, 0];
                        app.btl_chr_rotate_req[idx, 0] = -1;
                        app.btl_chr_rotate_req[idx, 1] = -1;
                        app.btl_chr_rotate_req[idx, 2] = -1;
                        app.btl_chr_rotate_req[idx, 3] = -1;
                        app.btl_chr_rotate_reqf[idx, 0] = Quaternion.identity;
                        app.btl_chr_rotate_reqf[idx, 1] = Quaternion.identity;
                    } else {
                        app.btl_chr_rotate_req[idx, 3]++;
                    }
                    if (chr_idx == KEY_DIR_9) {
                        app._rot = identity;
                    } else {
                        GSYS.cobj_data_obj[num4].transform.rotation = identity;
                    }
                } else {
                    app.btl_chr_rotate_req[idx, 2]--;
                }
            }
        }
    }
    /// <summary>
    /// Queues a uniform scale change: column 4 holds the target and column 5 the current x scale of
    /// btl_chr_scale, both in percent.
    /// </summary>
    private void btl_chr_scale_req_set(gameSystem.GameLib app, int idx, int scale, int time, int wait) {
        for (int i = 0; i < 0x12; i++) {
            if (app.btl_chr_scale_req[i, 0] == -1) {
                app.btl_chr_scale_req[i, 0] = (short)idx;
                app.btl_chr_scale_req[i, 1] = (short)time;
                app.btl_chr_scale_req[i, 2] = (short)wait;
                app.btl_chr_scale_req[i, 3] = 0;
                app.btl_chr_scale_req[i, 4] = (short)scale;
                app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0] * 100f);
                app.chr_move_flg = true;
                break;
            }
        }
    }
    /// <summary>
    /// Advances each scale request in a straight line. The offset is added on top of the stored
    /// scale, which changes only on completion.
    /// </summary>
    private void btl_chr_scale_req_chk(gameSystem.GameLib app) {
        int idx;
        for (idx = 0; idx < 0x12; idx++) {
            if (app.btl_chr_scale_req[idx, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_scale_req[idx, 2] == 0) {
                    int num2 = app.btl_chr_scale_req[idx, 0];
                    int chr_inst_idx = 0;
                    if (num2 < app.btl_ply_max) {
                        chr_inst_idx = 0 + app.scr_hensu[0x10d + num2];
                    } else {
                        chr_inst_idx = 8 + (num2 - app.btl_ply_max);
                    }
                    // From 100 to 150 over 5 frames the step is 0.1, so elapsed 2 shows a scale of
                    // 1.2.
                    float num4 = (((float)(app.btl_chr_scale_req[idx, 4] - app.btl_chr_scale_req[idx, 5])) / ((float)app.btl_chr_scale_req[idx, 1])) / 100.0f;
                    float num5 = num4 * app.btl_chr_scale_req[idx, 3];
                    if (app.btl_chr_scale_req[idx, 3] >= app.btl_chr_scale_req[idx, 1]) {
                        // On completion the whole change is added to btl_chr_scale and the offset
                        // is zeroed, so the applied scale stays unchanged after the slot is freed.
                        num5 = (float)(app.btl_chr_scale_req[idx, 4] - app.btl_chr_scale_req[idx, 5]);
                        num5 = num5 / 100.0f;
                        app.btl_chr_scale[num2, 0] += num5;
                        app.btl_chr_scale[num2, 1] += num5;
                        app.btl_chr_scale[num2, 2] += num5;
                        num5 = 0.0f;
                        app.btl_chr_scale_req[idx, 0] = -1;
                        app.btl_chr_scale_req[idx, 1] = -1;
                        app.btl_chr_scale_req[idx, 2] = -1;
                        app.btl_chr_scale_req[idx, 3] = -1;
                        app.btl_chr_scale_req[idx, 4] = 0;
                        app.btl_chr_scale_req[idx, 5] = 0;
                    } else {
                        app.btl_chr_scale_req[idx, 3]++;
                    }
                    // All three axes get the same offset, so axes that differed keep their
                    // difference.
                    this.M_postScale(chr_inst_idx, app.btl_chr_scale[num2, 0] + num5, app.btl_chr_scale[num2, 1] + num5, app.btl_chr_scale[num2, 2] + num5);
                } else {
                    app.btl_chr_scale_req[idx, 2]--;
                }
            }
        }
    }
    /// <summary>
    /// Enemy indices follow the players, so the size lookup in monster_dat_tbl subtracts
    /// btl_ply_max.
    /// </summary>
    private float emy_pos_get(gameSystem.GameLib app, int emy_idx, int area, int pos) {
        return this.emy_pos_get_sub(app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx - app.btl_ply_max][1]);
    }
    /// <summary>
    /// For areas below 9, the table row is shifted by an offset that depends on the size. Some
    /// image numbers then shift components 0 and 1 by fixed amounts.
    /// </summary>
    private float emy_pos_get_sub(gameSystem.GameLib app, int emy_idx, int area, int pos, int size) {
        float num = this.btl_mon_pos_dat[area, pos];
        if ((size == 1) && (area < 9)) {
            num = this.btl_mon_pos_dat[area + 9, pos];
        } else if ((size == 4) && (area < 9)) {
            num = this.btl_mon_pos_dat[area + KEY_DIR_6, pos];
        } else if ((size == 2) && (area < 9)) {
            num = this.btl_mon_pos_dat[area + KEY_DIR_15, pos];
        } else if ((size == 7) && (area < 9)) {
            num = this.btl_mon_pos_dat[area + KEY_DIR_24, pos];
        }
        if (app.btl_chr_img_no[emy_idx] == KEY_DIR_16) {
            if (pos == 0) {
                num -= 0.6f;
            } else if (pos == 1) {
                num += 0.5f;
            }
        } else if ((app.btl_chr_img_no[emy_idx] == KEY_DIR_18) || (app.btl_chr_img_no[emy_idx] == KEY_DIR_20)) {
            if (pos == 0) {
                num -= 0.4f;
            } else if (pos == 1) {
                num -= 0.2f;
            }
        } else if ((app.btl_chr_img_no[emy_idx] == KEY_DIR_17) || (app.btl_chr_img_no[emy_idx] == KEY_DIR_19)) {
            if (pos == 1) {
                num -= 0.2f;
            }
        }
        return num;
    }
    /// <summary>
    /// Does nothing if the check with 0x178 is nonzero. Otherwise it doubles num when the check
    /// with 0x15c passes (3 becomes 6), sets flag 0x4000000 and passes num twice to the KEY_DIR_5
    /// counter.
    /// </summary>
    private void dcount_dat_set(gameSystem.GameLib app, int idx, int num) {
        if (this.ace_soubi_chk(app, idx, 0x178) == 0) {
            if (this.ace_soubi_chk(app, idx, 0x15c) != 0) {
                num *= 2;
            }
            this.btl_chr_flg_set(app, idx, 0x4000000);
            this.stat_counter_set(app, idx, KEY_DIR_5, num, num);
        }
    }
}
