/*
 * Moves one field character by a single step: gctrl_gchr_move picks a target point from the
 * direction code, checks what lies there, and either commits the move, slides along an alternative
 * path, or reacts to being blocked (turning, jumping, talking, pushing an object or starting an
 * event). A committed move stores the target in gchr_object_x/y and calls gctrl_gchr_move_add.
 * That method advances gchr_x/y toward the target by up to the speed per call, and callers repeat
 * it until it returns 2 for arrival rather than 255 for still moving. The player is moved with
 * 65536-scaled ply_fmov_x/y. On arrival, any leftover of that fractional motion can be chained
 * into the next grid step when the same direction is still requested. Both methods read and write
 * many shared arrays on GameLib, indexed by character number, with 0 and 1 being the player slots
 * throughout.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// キャラクター移動制御 ※１回移動のみ
    /// </summary>
    /// <param name="num">キャラクター番号</param>
    /// <param name="code">移動方向
    /// ０～３＝縦横に移動
    /// ４～７＝斜めに移動
    /// 負の値＝前回の方向（－２で停止）</param>
    /// <param name="movesize">移動量</param>
    /// <param name="flg">移動確認用
    /// ２で他の処理に当たっても判定を続ける
    /// ３で障害物に当たっても移動
    /// ４で移動量のマス調整をしない</param>
    /// <param name="speed">スピード量</param>
    /// <param name="chrSiz">未使用</param>
    /// <returns>常に０</returns>
    private int gctrl_gchr_move(gameSystem.GameLib app, int num, sbyte code, short movesize, int flg, int speed, int chrSiz)
    {
        // Working values: v/w become the target point, x/y the signed offset from the start, and
        // @as keeps the raw direction code after diagonal cases rewrite code to a horizontal
        // direction.
        int a, b, f, g, h, i, r, u;
        short v, w, x, y, z, ah;
        sbyte @as = code;
        int aw, bg, by, ch;
        // cw is passed to gctrl_gchr_move_add as its mode; it becomes 2 only for a fast slide
        // redirected by chr_nuru_move_chk, which makes that method drop leftover fractional motion
        // on arrival.
        int cw = 0;

        // Only character 0 snapshots the global move timer, so the snapshot is taken once per pass
        // over the characters rather than once per character.
        if (num == 0)
        {
            move_time_cnter_w = move_time_cnter;
        }

        // 移動量計算用　キャラクター判定
        f = 0;
        // Characters with either of these flag bits get f = 1, which forces their target onto the
        // grid in every direction case below.
        if ((app.gchr_flg[num] & (0x0008 + 0x0400)) != 0)
        {
            f = 1;
        }

        // 移動量計算用　プレーヤー判定
        if (num < 2)
        {
            // Any move request for a player slot marks that the player is moving in this frame.
            player_move_flg = 1;
        }

        ch = speed;
        by = 0;
        // A lock wait of -1 on a player slot is replaced by 6 at the start of a move.
        if (num < 2 && app.chr_ptn_lock_wait[num] == -1)
        {
            app.chr_ptn_lock_wait[num] = 6;
        }
        // aw records that the player made a normal move, so ply_trace runs once at the very end; a
        // is the return value and is never changed from 0.
        aw = 0;
        a = 0;

        // 移動方向
        if (code < 0)
        {
            // 移動停止指示
            if (code == -2)
            {
                // A code of -2 keeps the previous direction for facing but zeroes distance and
                // speed, so the character only turns or stays put.
                movesize = 0;
                speed = 0;
            }

            // Any negative code reuses the last committed direction, which is stored in
            // gchr_old_move when a move succeeds.
            code = app.gchr_old_move[num];
            @as = code;
        }

        app.gchr_spd[num] = (short)speed;
        // gchr_move_muki takes the masked direction before diagonal cases rewrite code, while
        // gchr_muki below takes it afterwards.
        app.gchr_move_muki[num] = (sbyte)(code & KEY_DIR_3);

        v = app.gchr_x[num];
        w = app.gchr_y[num];
        // Reads the map attribute of the cell under the character's centre; adding 30 before
        // dividing by 60 rounds to the nearest cell, e.g. v = 95 gives (95 + 30) / 60 = 2. bg is
        // later compared with atrWlk thresholds to decide slides and extra checks.
        bg = this.map_hit_get(app, num, (v + 30) / 60, (w + 30) / 60);
        app.now_worp_hit = 0;
        // now_worp_hit is reset on every call and set to 1 only for the controlled player when
        // gctrl_ex_worp_hit_chk returns 0 at the current position.
        if (num == app.plyIdx && this.gctrl_ex_worp_hit_chk(app, num, v, w) == 0) {
			app.now_worp_hit = 1;
		}
        int lv = 0;
        y = (short)lv;
        x = (short)lv;
        // Clears the slide target so values left over from an earlier call cannot be used if
        // chr_nuru_move_chk does not set new ones.
        app.nuru_xw = app.nuru_yw = (short)-1;
        r = 0;

        // A zero speed or distance zeroes both, so that later only facing is updated. The speed !=
        // 0 guard around the hit test then skips all collision and movement handling.
        if (speed == 0 || movesize == 0) {
            movesize = 0;
			speed = 0;
		} else if (by == 0 && flg != 4 && movesize == speed) {
            speed = movesize = (short)((movesize + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
        } 
        // When move_masu_flg is 0, distance is forced to a whole grid step and speed becomes a
        // per-call rate that divides it. For a grid step of 20 and speed 7: movesize = 20, the
        // step count is (20 + 6) / 7 = 3, and speed = 20 / 3 = 6. The caller's movesize is
        // discarded in that branch.
        if(app.move_masu_flg == 0 && flg != 4){
            // movesizeが１マスの判定に欠けると半端な移動の原因となるので修正
            if(speed % KEY_DIR_3 != 0){
                movesize = (short)((speed + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                speed = (movesize + speed - 1) / speed;
                speed = movesize / speed;
            }else{
                movesize = (short)speed;
            }
        }

        // キー指定の場合　新しい座標を求めています
        if ((code & KEY_DIR_4) == 0)
        {
            // Player slots remember the requested direction; gctrl_gchr_move_add compares it with
            // the live key direction to decide whether to chain the next step.
            if (num < 2)
            {
                app.ply_fmov_muki[num] = code;

                // The speed override applies only to the sub-controlled player when ply_spd_chg is
                // non-zero and both bits 0x0002 and 0x0080 of scr_hensu[1394] are set.
                if (num == app.ply_sub_num && app.ply_spd_chg[num] != 0 && (app.scr_hensu[1394] & 0x0002) != 0 && (app.scr_hensu[1394] & 0x0080) != 0)
                {
                    movesize = app.ply_spd_chg[num];
                    speed = app.ply_spd_chg[num];
                }
            }

            // Directions 0 and 2 move along +x and -x, and 1 and 3 along -y and +y. In each case,
            // snapping rounds the moving axis away from the start (up for +, down for -) and
            // truncates the other axis to the grid.
            switch (code)
            {
                case 0:
                    v = (short)(v + movesize);
                    x = (short)(x + movesize);
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    { //現在位置がキャラクター配置位置の場合は　移動配置が
                        // 同じ位置になる可能性が高いのでマス調整しておきます
                        v = (short)((v + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)(w / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 1:
                    w = (short)(w - movesize);
                    y = (short)(y - movesize);
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)(v / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)(w / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 2:
                    v = (short)(v - movesize);
                    x = (short)(x - movesize);
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)(v / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)(w / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 3:
                    w = (short)(w + movesize);
                    y = (short)(y + movesize);
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)(v / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)((w + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                // Diagonals move both axes by the full distance, then set code to their horizontal
                // component (0 for +x, 2 for -x). From then on, facing and gchr_old_move use that
                // horizontal direction, while @as keeps the diagonal for hit tests.
                case 4:
                    v = (short)(v + movesize);
                    w = (short)(w - movesize);
                    x = (short)(x + movesize);
                    y = (short)(y - movesize);
                    code = 0;
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)((v + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)(w / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 5:
                    v = (short)(v - movesize);
                    w = (short)(w - movesize);
                    x = (short)(x - movesize);
                    y = (short)(y - movesize);
                    code = 2;
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)(v / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)(w / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 6:
                    v = (short)(v - movesize);
                    w = (short)(w + movesize);
                    x = (short)(x - movesize);
                    y = (short)(y + movesize);
                    code = 2;
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)(v / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)((w + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    }
                    break;

                case 7:
                    v = (short)(v + movesize);
                    w = (short)(w + movesize);
                    x = (short)(x + movesize);
                    y = (short)(y + movesize);
                    if (f != 0 || (app.move_masu_flg == 2 && num < 2 || by != 0 && num == app.plyIdx))
                    {
                        v = (short)((v + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                        w = (short)((w + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
                    }
                    code = 0;
                    break;
            }
        }

        // With a player speed override that is not a grid multiple, both target axes are rounded
        // up to the grid so that the step cannot end between cells.
        if(num < 2 && app.ply_spd_chg[num] != 0 && speed % KEY_DIR_3 != 0){
            // 速度が１マスの判定に欠けると半端な移動の原因となるので修正
            v = (short)((v + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
            w = (short)((w + KEY_DIR_3 - 1) / KEY_DIR_3 * KEY_DIR_3);
        }
        // A distance that differs from speed is trimmed down to a whole number of grid steps.
        if(movesize != speed && movesize % KEY_DIR_3 != 0){
            movesize = (short)(movesize / KEY_DIR_3 * KEY_DIR_3);
        }

        // b is 1 only when the target lies exactly on the grid on both axes; off-grid targets skip
        // the hit test and are treated as free (g = 0).
        b = 1;
        if (v % KEY_DIR_3 != 0 || w % KEY_DIR_3 != 0)
        {
            b = 0;
        }
        // Flag bit 128 locks the facing, so the character can move without turning.
        if ((app.gchr_flg[num] & 128) == 0)
        {
            app.gchr_muki[num] = (sbyte)(code & KEY_DIR_3);
        }
        // The hit and move logic runs only for key-style codes with a non-zero speed; otherwise
        // only facing and speed fields are updated.
        if ((code & KEY_DIR_4) == 0 && speed != 0)
        {
            // 移動先の坐標にあるものを判定
            g = 0;
            if (b == 0)
            {
                g = 0;
            }
            else
            {
                g = this.mov_hit_chk(app, num, v, w, @as, 0);

                // For speeds above one grid step, when the current cell attribute is above
                // atrWlk[KEY_DIR_10] and the target itself is passable, a second point is tested.
                // That point is offset by NuruCheckTable[@as][0] and snapped to the grid; if it is
                // blocked, g gets 0x2000 so the move is refused.
                if (speed > KEY_DIR_3 && bg > app.atrWlk[KEY_DIR_10] && g < app.atrWlk[1] )
                {
                    int cx = (app.gchr_x[num] + this.NuruCheckTable[@as][0][0]) / KEY_DIR_3 * KEY_DIR_3;
                    int cy = (app.gchr_y[num] + this.NuruCheckTable[@as][0][1]) / KEY_DIR_3 * KEY_DIR_3;
                    g = this.mov_hit_chk(app, num, (short)cx, (short)cy, @as, 0);
                    if (g >= app.atrWlk[1])
                    {
                        g = 0x2000;
                    }
                }
            }

            // 移動できない時の処理
            if (g >= app.atrWlk[1] || (g & 0x2000) != 0)
            {
                // A pending ply_hit_mst swallows one blocked attempt: it is cleared and no slide
                // is tried.
                if (num == app.plyIdx && app.ply_hit_mst != 0)
                {
                    app.ply_hit_mst = 0;
                }
                else
                {
                    if (by != 2 || num >= 2)
                    {
                        if (by == 0 || num != app.plyIdx)
                        {

                            // 塗りつぶし処理による移動が出来るかどうかの判定処理
                            if ((r = this.chr_nuru_move_chk(app, num, @as, speed)) != 0)
                            {
                                // Sliding is allowed only when the current cell attribute is at or
                                // below atrWlk[3] or above atrWlk[5]; inside that band the move is
                                // refused with 0x2000.
                                if (bg <= app.atrWlk[3] || bg > app.atrWlk[5])
                                {
                                    // With bit KEY_DIR_0 of scr_hensu[1394] set, the offsets
                                    // toward the slide target are recomputed through
                                    // ply_mov_add_get instead of keeping the straight-line ones.
                                    if ((app.scr_hensu[1394] & gameSystem.KEY_DIR_0) != 0)
                                    {
                                        x = (short)this.ply_mov_add_get(app, app.nuru_xw - app.gchr_x[num], speed);
                                        y = (short)this.ply_mov_add_get(app, app.nuru_yw - app.gchr_y[num], speed);
                                    }

                                    v = app.nuru_xw;
                                    w = app.nuru_yw;
                                    // A fast player slide out of a blocked target sets cw = 2, so
                                    // gctrl_gchr_move_add drops fractional leftovers on arrival
                                    // instead of chaining another step.
                                    if (speed > KEY_DIR_3 && num < 2 && g >= app.atrWlk[1]) {
                                        cw = 2;
                                    }

                                    app.move_add_muki = (sbyte)app.nuru_vec;
                                    // The mask is 1152 + 8, because + binds tighter than &.
                                    // Characters with any of those bits keep their facing during a
                                    // slide.
                                    if ((app.gchr_flg[num] & 1152 + 8) == 0)
                                    {
                                        app.gchr_muki[num] = (sbyte)(app.nuru_vec & 3);
                                    }

                                    // g = 3 lets the slide target go on to the passable test
                                    // against atrWlk[1]; r == 2 instead marks a hard stop.
                                    g = 3;
                                    if (r == 2)
                                    {
                                        g = 0x2000;
                                    }
                                }
                                else
                                {
                                    g = 0x2000;
                                }
                            }
                        }
                    }
                }
            }

            // キャラが移動しようとしている地点にいるかどうかの判定
            if (app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 14 && (g & 0x2000) == 0)
            {
                h = this.gctrl_chr_idx_search(app, num, v, w, 0);
                if (h == SYS_KEY_BUTTON_ON || (h != -1 && (app.gchr_char_type[h] == 2 || app.gchr_char_type[h] == 9)))
                {
                    g = app.atrWlk[1];
                }
            }

            // 他の処理やキャラクターがいない時の処理
            if ((g & 0x2000) == 0 || flg == 2 || app.gchr_char_type[num] == 2 || app.gchr_char_type[num] == 9)
            {
                // 移動可能な時の処理
                if (g < app.atrWlk[1] || (app.gchr_flg[num] & 0x40000) != 0 || flg == 3)
                {
                    // For the controlled player of move type 0, old and new positions are recorded
                    // and aw schedules ply_trace after the move.
                    if (app.gchr_move_type[num] == 0 && app.plyIdx == num)
                    {
                        app.ply_old_x = app.gchr_x[num];
                        app.ply_old_y = app.gchr_y[num];

                        app.ply_now_x = v;
                        app.ply_now_y = w;

                        aw = 1;
                    }

                    if (app.gchr_move_type[num] == 5)
                    {
                        // Move type 5 gets a floor check at the old position before the move and
                        // mov_flor_think at the new target after it.
                        this.mov_flor_hit_chk(app, num, app.gchr_x[num], app.gchr_y[num], 0);
                    }

                    // Committing a move means storing the target in gchr_object_x/y;
                    // gctrl_gchr_move_add then covers the actual distance, possibly over several
                    // calls. chr_height_set runs before the first step.
                    app.gchr_old_move[num] = code;
                    app.gchr_object_x[num] = v;
                    app.gchr_object_y[num] = w;
                    this.chr_height_set(app, num);
                    this.gctrl_gchr_move_add(app, num, cw, -1);

                    if (app.gchr_move_type[num] == 5)
                    {
                        this.mov_flor_think(app, num, v, w);
                    }
                }
                else if (app.gchr_move_type[num] == 10)
                {
                    // 方向を変える
                    sbyte @do = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
                    short ed = app.gchr_object_x[num];
                    short ev = app.gchr_object_y[num];
                    // Steps 60 units at a time from the current target in the reversed direction
                    // until hit_chk reports atrWlk[2] or higher, then places the character
                    // directly on the last passable point found. The loop only ends when such a
                    // point is found.
                    while (true)
                    {
                        if(this.hit_chk(app, ed, ev, @do, 60) >= app.atrWlk[2])
                        {
                            break;
                        }
                        ed = app.hitX;
                        ev = app.hitY;
                    }
                    app.gchr_object_x[num] = app.gchr_x[num] = ed;
                    app.gchr_object_y[num] = app.gchr_y[num] = ev;
                    // genCnt receives the index from gctrl_chr_idx_search at the new resting
                    // point.
                    app.genCnt = gctrl_chr_idx_search(app, num, ed, ev, 1);
                }
                else if (app.gchr_move_type[num] == 11)
                {
                    // Move type 11 simply turns around when blocked and waits for the next call to
                    // move the other way.
                    app.gchr_move_muki[num] = (sbyte)(app.gchr_move_muki[num] + 2 & 3);
                }
                else if (app.gchr_move_type[num] == gameSystem.KEY_DIR_0)
                {
                    app.gchr_flg[num] |= gameSystem.KEY_DIR_4;
                    app.map_rewrite_flg = 1;
                }
                else if (app.gchr_move_type[num] == gameSystem.KEY_DIR_1)
                {
                    // Move type KEY_DIR_1 becomes attribute type 2, move type 1 and zero HP when
                    // blocked; the unchecked cast is needed because the mask literal exceeds int
                    // range.
                    app.gchr_atr_type[num] = 2;
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= unchecked((int)0xfdffff7f);
                }
                else
                {
                    // The blocked-step counter saturates at 80 so it fits its sbyte storage.
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num] = (sbyte)(app.gchr_stp_cnt[num] + 1);
                    }

                    if (num == app.plyIdx)
                    {
                        // Clears movKey when the controlled player hits a wall.
                        app.movKey = 0;
                        
                        // While worpWalk is active, a blocked step resets it to 1 and sets bit 4
                        // of player_walk_end_flg, the same arrival bit gctrl_gchr_move_add uses.
                        if (app.worpWalk != 0) {
							app.worpWalkOld = app.worpWalk = 1;
							app.player_walk_end_flg = (short)(app.player_walk_end_flg | 4);
						} else if ((app.scr_hensu[1394] & gameSystem.KEY_DIR_4) == 0) {
                            // ply_jmp_cnt counts consecutive blocked calls; starting from 0, the
                            // jump test runs on the third call, then the counter restarts. A
                            // successful test sets the jump bit KEY_DIR_4 in scr_hensu[1394] and
                            // starts player action 10.
                            if (app.ply_jmp_cnt > 1) {
                                int ex = app.gchr_muki[num] & 3;
                                app.ply_jmp_cnt = 0;
                                if (this.ply_jump_chk(app, v, w, (sbyte) ex) > 0) {
									app.gchr_muki[num] = (sbyte) ex;
									app.scr_hensu[1394] = (short) (app.scr_hensu[1394] | KEY_DIR_4);
									app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;
                                    // With bit 4 of scr_hensu[1394] set, the acting player
                                    // character copies the jumping player's facing for both
                                    // gchr_muki and gchr_move_muki.
                                    if ((app.scr_hensu[1394] & 4) != 0) {
                                        app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = app.gchr_muki[num];
									}
                                    app.ply_sub_jmp_vec = app.gchr_muki[num];
                                    this.ply_status_init(app);
                                    this.ply_act_init(app, app.plyIdx, 10);
                                }
                            }
                            else {
								app.ply_jmp_cnt++;
							}
                        }
                    }
                    else if ((app.gchr_flg[num] & 0x1000000) != 0)
                    {
                        // Characters flagged 0x1000000 drop those state bits on being blocked.
                        // Unless they are move type 9 or carry 0x4000000, their out counter is
                        // also set to KEY_DIR_4.
                        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x4000000) == 0)
                        {
                            app.gchr_out_cnt[num] = KEY_DIR_4;
                        }
                        app.gchr_flg[num] &= unchecked((int)(0xfaf7ffbf));
                        app.gchr_dam_acm[num] = 0;
                        app.mst_mov_typ[num] = 0;
                    }
                }
            }
            else
            {
                // Hard-stop handling only applies to living characters.
                if (app.gchr_hp[num] > 0)
                {
                    if (app.gchr_stp_cnt[num] < 80)
                    {
                        app.gchr_stp_cnt[num] = (sbyte)(app.gchr_stp_cnt[num] + 1);
                    }

                    if (num == app.plyIdx)
                    {
                        app.movKey = 0;

                        // A hard stop ends any warp walk completely, unlike the
                        // passable-but-blocked case, which keeps it at 1.
                        if((g & 0x2000) != 0 && app.worpWalk > 0){
                            app.worpWalkOld = app.worpWalk = 0;
                        }

                        // キャラとの会話
                        u = r == 2 ? app.nuru_vec : app.gchr_move_muki[num];
                        i = this.talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], (sbyte)u, 1);

                        // 移動先のキャラの攻撃判定 または プレーヤーの方を振り向かせる判定
                        if (i != -1 && (app.gchr_flg[app.plyIdx] & 0x00c0) == 0)
                        {
                            if (app.gchr_char_type[i] == 1 && app.gchr_hp[i] > 0)
                            {
                                if (num == 0)
                                {
                                    // Player 0 attacks through char_atr_chk unless bits 0x000c of
                                    // scr_hensu[1394] are set. Otherwise an idle NPC with no out
                                    // count turns at random to one of the two directions beside
                                    // the player's facing, e.g. player facing 0 gives 1 or 3.
                                    if ((app.scr_hensu[1394] & 0x000c) == 0 && this.char_atr_chk(app, num, u, i))
                                    {
                                        // ダメージ
                                    }
                                    else if (app.gchr_stp_cnt[i] != 0 && app.gchr_out_cnt[i] == 0 && app.gchr_move_type[i] != 9)
                                    {
                                        app.gchr_muki[i] = (sbyte)(app.gchr_muki[app.plyIdx] + ((this.NextRandom(app) & 1) != 0 ? 1 : -1) & 3);
                                        app.gchr_flg[i] |= gameSystem.SYS_KEY_BUTTON_MOVE_END;
                                        app.gchr_stp_cnt[i] = 0;
                                    }
                                }
                            }
                            else if (num == 0 && app.ply_efe_num < 0 && (app.scr_hensu[1394] & 0x000c) == 0 && app.gchr_move_muki[num] < 4 && app.gchr_char_type[i] == 4 && app.gchr_muki[i] != 0)
                            {
                                // プレーヤーが物を押す 移動量を制限する 斜め移動不可
                                if (app.pshChr == -1 || app.pshChr == i)
                                {
                                    // Push speed is capped at one grid step per call.
                                    if (speed > KEY_DIR_3)
                                    {
                                        speed = KEY_DIR_3;
                                    }
                                    v = this.muki_pos_get(app, 0, app.gchr_x[i], code, speed);
                                    w = this.muki_pos_get(app, 1, app.gchr_y[i], code, speed);
                                    g = this.mov_hit_chk(app, i, v, w, code, 0);
                                    // If the pushed object's next point is blocked or psh_chk
                                    // refuses, any push in progress is cancelled by resetting
                                    // pshChr and pshCnt to -1.
                                    if(g >= app.atrWlk[1] || (g & 0x2000) != 0 || !this.psh_chk(app, i))
                                    {
                                        if(app.pshChr >= 0)
                                        {
                                            app.pshChr = app.pshCnt = -1;
                                        }
                                    }
                                    else
                                    {
                                        // Both the player and the object get a target 60 units
                                        // ahead, while their current positions advance by speed
                                        // now. The cross axis is then pinned to the object's new
                                        // line, w for horizontal moves and v for vertical ones, so
                                        // the pair stays aligned.
                                        short ht = this.muki_pos_get(app, 0, app.gchr_x[i], code, 60);
                                        short id = this.muki_pos_get(app, 1, app.gchr_y[i], code, 60);
                                        short ey = this.muki_pos_get(app, 0, app.gchr_x[num], code, 60);
                                        short hp = this.muki_pos_get(app, 1, app.gchr_y[num], code, 60);
                                        z = this.muki_pos_get(app, 0, app.gchr_x[num], code, speed);
                                        ah = this.muki_pos_get(app, 1, app.gchr_y[num], code, speed);

                                        if ((code & 1) == 0)
                                        {
                                            short adr = w;
                                            ah = adr;
                                            id = adr;
                                            hp = adr;
                                        }
                                        else
                                        {
                                            short agl = v;
                                            z = agl;
                                            ht = agl;
                                            ey = agl;
                                        }
                                        this.ply_trace(app);

                                        // The push sound plays only when a new push starts, not on
                                        // each step of a continuing one.
                                        if(app.pshChr == -1)
                                        {
                                            this.snd_req_sub(app, KEY_DIR_10, 3);
                                        }
                                        app.player_walk_end_flg = (short)(app.player_walk_end_flg | 0x0002);
                                        app.gchr_old_move[num] = code;
                                        app.gchr_object_x[num] = ey;
                                        app.gchr_object_y[num] = hp;
                                        app.gchr_x[num] = z;
                                        app.gchr_y[num] = ah;
                                        // Keeps the player's 65536-scaled position in step with
                                        // the integer one, because gctrl_gchr_move_add reads it
                                        // for player moves.
                                        app.ply_fmov_x[num] = z * 65536;
                                        app.ply_fmov_y[num] = ah * 65536;
                                        // think_cnt = 1 makes gctrl_gchr_move_add skip one call
                                        // for the pushed object, since it has already moved this
                                        // call.
                                        app.gchr_think_cnt[num] = 1;
                                        app.gchr_spd[num] = (short)speed;
                                        app.pshChr = i;
                                        app.gchr_old_move[app.pshChr] = code;
                                        app.gchr_x[app.pshChr] = v;
                                        app.gchr_y[app.pshChr] = w;
                                        app.gchr_object_x[app.pshChr] = ht;
                                        app.gchr_object_y[app.pshChr] = id;
                                        app.gchr_think_cnt[app.pshChr] = 1;
                                        app.gchr_spd[app.pshChr] = (short)speed;
                                        this.chr_height_set(app, num);
                                        this.chr_height_set(app, app.pshChr);

                                        // pshCnt is set only at push start, as the number of calls
                                        // needed to cover 60 units, with a minimum of 1, e.g.
                                        // speed 7 gives 60 / 7 = 8.
                                        if (app.pshCnt < 0)
                                        {
                                            if (speed > 0)
                                            {
                                                app.pshCnt = 60 / speed;
                                            }
                                            if (app.pshCnt < 1)
                                            {
                                                app.pshCnt = 1;
                                            }
                                        }
                                    }
                                }
                                else if (app.pshChr >= 0)
                                {
                                    app.pshChr = app.pshCnt = -1;
                                }
                            }
                        }
                    }
                    else if ((app.gchr_flg[num] & 0x1000000) != 0)
                    {
                        if (app.gchr_move_type[num] != 9 && (app.gchr_flg[num] & 0x4000000) == 0)
                        {
                            app.gchr_out_cnt[num] = KEY_DIR_4;
                        }
                        app.gchr_flg[num] &= unchecked((int)0xfaf7ffbf);
                        app.mst_mov_typ[num] = 0;
                    }
                    else if (app.gchr_move_type[num] >= 10 && app.gchr_move_type[num] <= gameSystem.KEY_DIR_1)
                    {
                        app.worp_on_flg = 1;
                        app.genCnt = this.gctrl_chr_idx_search(app, num, v, w, 1);
                        if (app.genCnt != -1)
                        {
                            if (app.gchr_char_type[app.genCnt] == 4)
                            {
                                app.gchr_move_type[num] = 1;
                                app.gchr_hp[num] = 0;
                                app.gchr_flg[num] &= unchecked((int)0xfdffff7f);
                            }
                            if (app.gchr_hp[app.genCnt] > 0)
                            {
                                app.scr_hensu[11] = (short)app.genCnt;
                                this.Scr_event_go_chk(app, (short)num);
                            }
                        }

                        if (app.gchr_move_type[num] == gameSystem.KEY_DIR_1)
                        {
                            app.gchr_move_type[num] = 1;
                            app.gchr_hp[num] = 0;
                            app.gchr_flg[num] &= unchecked((int)0xfdffff7f);
                        }
                    }
                }
            }
        }

        // ply_trace runs only after a committed normal player move, after all state above is
        // updated.
        if (aw != 0)
        {
            this.ply_trace(app);
        }

        return a;
    }

    /// <summary>
    /// Advances character num toward gchr_object_x/y by one call's worth of speed and returns 255
    /// while still moving or 2 on arrival. 0 is returned when the player's arrival is stopped by an
    /// event or a map check, and 255 without moving when a pushed object's skip count is pending.
    /// eve == -1 marks a field move from gctrl_gchr_move; any other value skips the speed overrides
    /// and all arrival handling. mode 2 discards leftover fractional motion on arrival and mode 1
    /// adds extra checks.
    /// </summary>
    private int gctrl_gchr_move_add(gameSystem.GameLib app, int num, int mode, int eve)
    {
        int a, b, up, uv;
        short f, g, h, i;
        int r, u, v, w;
        int x = 0;
        int y = 0;
        int z, ah;
        int @as = 0;
        int aw = 0;

        if (eve == -1 && num == app.plyIdx)
        {
            player_old_mov = 2;
        }

        v = w = 0;
        // r is the per-call step in whole units, taken from gchr_spd unless an override below
        // replaces it.
        r = app.gchr_spd[num];

        if (eve == -1)
        {
            if (app.plyIdx == num)
            {
                app.old_speed = r;
            }

            // The sub-controlled player reuses the player's last speed, or 7 if none is
            // remembered, while no script lock, no moving characters and neither of bits 1 and 2
            // of scr_hensu[1394] apply. old_speed is reset to -1 further down while that character
            // is still moving.
            if (app.ply_sub_num == num && !Scr_lock_chk(app) && app.move_chr_cnt == 0 && (app.scr_hensu[1394] & 3) == 0)
            {
                if (app.old_speed != -1)
                {
                    r = app.old_speed;
                }
                else
                {
                    r = 7;
                }
            }

            if (num < 2)
            {
                if (app.ply_spd_chg[num] != 0)
                {
                    r = app.ply_spd_chg[num];
                }
            }
        }

        a = 2;
        // A pushed object skips its move while its think count is non-zero, decrementing the count
        // and reporting 255.
        if (app.pshChr == num && app.gchr_think_cnt[num] != 0)
        {
            app.gchr_think_cnt[num]--;
            return 255;
        }

        // f/g keep the signed distance to the target and h/i its absolute value, which the
        // non-player path clamps to r.
        h = f = (short)(app.gchr_object_x[num] - app.gchr_x[num]);
        i = g = (short)(app.gchr_object_y[num] - app.gchr_y[num]);
        if (h < 0)
        {
            h = (short)(h * -1);
        }
        if (i < 0)
        {
            i = (short)(i * -1);
        }

        // The controlled player moves in 16.16 fixed point: z/ah are the target scaled by 65536,
        // x/y the current fractional position, @as/aw the signed remaining distance, and u the
        // step per call.
        if (num == app.plyIdx && eve == -1)
        {
            z = app.gchr_object_x[num] * 65536;
            ah = app.gchr_object_y[num] * 65536;
            x = app.ply_fmov_x[num];
            y = app.ply_fmov_y[num];
            int bg = @as = z - app.ply_fmov_x[num];
            int by = aw = ah - app.ply_fmov_y[num];
            if (app.ply_fmov_spd[num] != 0)
            {
                u = app.ply_fmov_spd[num];
            }
            else
            {
                u = r * 65536;
            }

            if (app.chg_key_flg != 0L || ((app.ply_efe_num >= 3 && app.ply_efe_num <= 5) && app.ply_efe_cnt >= 0))
            {
                // 変身の演出時はスピードを変更しない
            }
            else if (@as != 0 && aw != 0)
            {
                // Diagonal steps are scaled by 49152 / _KEY_DIR_4 through a long, so the product
                // cannot overflow int. The result never drops below 49152, three quarters of a
                // unit.
                long ch;
                int cw = 49152;
                ch = u;
                ch *= cw;
                ch /= gameSystem._KEY_DIR_4;
                u = (int)ch;
                if (u < cw)
                {
                    u = cw;
                }
                app.ply_buf_chk = 0;
            }

            // The fractional position ply_fmov is advanced by the full step u, while x/y below are
            // advanced only by the remaining distance. On the final step ply_fmov can therefore
            // pass the target, and that excess is what the arrival code chains into the next grid
            // step.
            if (@as > 0)
            {
                v = u;
            }
            else if (@as < 0)
            {
                v = u * -1;
            }

            if (aw > 0)
            {
                w = u;
            }
            else if (aw < 0)
            {
                w = u * -1;
            }

            app.ply_fmov_x[num] = app.ply_fmov_x[num] + v;
            app.ply_fmov_y[num] = app.ply_fmov_y[num] + w;

            if (bg < 0)
            {
                bg *= -1;
            }
            if (by < 0)
            {
                by *= -1;
            }

            // Clamps each axis so x/y land exactly on the target, e.g. 4 units left at a speed of
            // 7 moves 4.
            if (bg > u)
            {
                bg = u;
            }
            if (by > u)
            {
                by = u;
            }

            if (@as < 0)
            {
                bg *= -1;
            }
            if (aw < 0)
            {
                by *= -1;
            }

            x += bg;
            y += by;
            app.gchr_x[num] = (short)(x / 65536);
            app.gchr_y[num] = (short)(y / 65536);

            // Still short of the target: a = 255 and the window flag bit is set. When atrWlk[5] >
            // 0, a tile under the player with attribute in (atrWlk[3], atrWlk[5]] triggers
            // srip_spc_key_set unless spike_chk holds.
            if (x != z || y != ah)
            {
                shared_data.sys_window_flg |= gameSystem.KEY_DIR_4;
                a = 255;

                if (app.atrWlk[5] > 0)
                {
                    b = this.talk_chk(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num], app.ply_fmov_muki[num], 3);
                    if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !this.spike_chk(app))
                    {
                        this.srip_spc_key_set(app);
                    }
                }
            }
            else
            {
                // In mode 2 the overshoot is discarded by resynchronising ply_fmov with the
                // integer position, so the chaining test below cannot fire.
                if (mode == 2)
                {
                    app.ply_fmov_x[num] = (int)(app.gchr_x[num] * 65536);
                    app.ply_fmov_y[num] = (int)(app.gchr_y[num] * 65536);
                }
                if (app.chg_key_flg != 0L)
                {
                    app.chg_key_flgw = -1L;
                }
            }
        }
        else
        {
            // Non-player path: each axis moves at most r toward the target, e.g. from 100 toward
            // 120 at r = 7 gives 107, and the sign is restored afterwards.
            if (h > r)
            {
                h = (short)r;
            }
            if (i > r)
            {
                i = (short)r;
            }

            if (f < 0)
            {
                h = (short)(h * -1);
            }
            if (g < 0)
            {
                i = (short)(i * -1);
            }

            app.gchr_x[num] = (short)(app.gchr_x[num] + h);
            app.gchr_y[num] = (short)(app.gchr_y[num] + i);

            if (app.gchr_x[num] != app.gchr_object_x[num] || app.gchr_y[num] != app.gchr_object_y[num])
            {
                if (num == app.ply_sub_num && eve == -1)
                {
                    app.old_speed = -1;
                }
                a = 255;
            }

            // Player slots moved this way still get their fractional position resynchronised, so a
            // later fixed-point move starts from the right place.
            if (num < 2)
            {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }

        if (eve != -1)
        {
            return a;
        }

        if (a == 2)
        {
            // On arrival with move_masu_flg 2, the sub-controlled player's own update runs
            // immediately.
            if (num == app.ply_sub_num && app.move_masu_flg == 2)
            {
                this.player_main_sub(app, app.ply_sub_num);
            }

            if (num == app.plyIdx)
            {
                // Bit 4 of player_walk_end_flg marks that the player's step finished; chaining the
                // next step below clears it again.
                app.player_walk_end_flg = (short)(app.player_walk_end_flg | 0x0004);

                if (app.scr_hensu[304] == 0 && !Scr_lock_chk(app) && app.scr_msg_wait == 0)
                {
                    app.dmg_yuka_chk = 1;
                }

                // x/y hold the exact target while ply_fmov may have overshot it; only when they
                // differ is there leftover motion to carry into the next step.
                if (x != app.ply_fmov_x[num] || y != app.ply_fmov_y[num])
                {
                    int cx = -1;

                    // With SYS_KEY_BUTTON_MOVE_END set on the player, cx stays -1 and no chaining
                    // happens. Otherwise the direction comes from held keys, which also drop any
                    // queued next position, or else from the queued position.
                    if ((app.gchr_flg[num] & gameSystem.SYS_KEY_BUTTON_MOVE_END) == 0)
                    {
                        if (app.sys_save[KEY_DIR_16] != 0 || (app.joy & gameSystem.DEF_KEY_MOVE) != 0L)
                        {
                            cx = this.key_vect_get(app.joy);
                            if (app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
                            {
                                this.ply_next_pos_init(app);
                            }

                        }
                        else
                        {
                            cx = this.key_vect_get(this.ply_next_pos_key_get(app));
                        }
                    }

                    // Chaining needs the requested direction to match the direction of the step
                    // just finished.
                    if (cx == app.ply_fmov_muki[num])
                    {
                        int cy, @do, ed;
                        bool ev;
                        int ex, ey;
                        // cy/@do are the next point after one more step u, and hp/ht the overshot
                        // position. Both are rounded toward the motion, up for positive and down
                        // for negative, to give the next grid target; the overshoot decides
                        // gchr_object_x/y.
                        int hp = ex = app.ply_fmov_x[num];

                        if (v != 0)
                        {
                            ex += v;
                            cy = ex / 65536;
                        }
                        else
                        {
                            cy = ex / 65536;
                        }

                        hp = hp / 65536;
                        if (@as > 0)
                        {
                            cy = (cy + (gameSystem.KEY_DIR_3 - 1)) / KEY_DIR_3 * KEY_DIR_3;
                            hp = (hp + (gameSystem.KEY_DIR_3 - 1)) / KEY_DIR_3 * KEY_DIR_3;
                        }
                        else if (@as < 0)
                        {
                            cy = cy / KEY_DIR_3 * KEY_DIR_3;
                            hp = hp / KEY_DIR_3 * KEY_DIR_3;
                        }

                        int ht = ey = app.ply_fmov_y[num];
                        if (w != 0)
                        {
                            ey += w;
                            @do = ey / 65536;
                        }
                        else
                        {
                            @do = ey / 65536;
                        }

                        ht = ht / 65536;
                        if (aw > 0)
                        {
                            @do = (@do + (gameSystem.KEY_DIR_3 - 1)) / KEY_DIR_3 * KEY_DIR_3;
                            ht = (ht + (gameSystem.KEY_DIR_3 - 1)) / KEY_DIR_3 * KEY_DIR_3;
                        }
                        else if (aw < 0)
                        {
                            @do = @do / KEY_DIR_3 * KEY_DIR_3;
                            ht = ht / KEY_DIR_3 * KEY_DIR_3;
                        }

                        // An event at the next point cancels chaining: a character of move type
                        // KEY_DIR_4, a script event that Scr_event_go_chk_sub accepts, a fall from
                        // map_fal_chk, or a talk_chk mode 99 result in 0..atrWlk[3].
                        ev = false;
                        ed = this.talk_chk(app, num, (short)cy, (short)@do, (sbyte)cx, 0);
                        if (ed != -1)
                        {
                            if (app.gchr_move_type[ed] == gameSystem.KEY_DIR_4)
                            {
                                ev = true;
                            }
                            else
                            {
                                ev = this.Scr_event_go_chk_sub(app, (short)ed, 1);
                            }
                        }

                        if (!ev)
                        {
                            if (this.map_fal_chk(app, num) != 0)
                            {
                                ev = true;
                            }
                            else
                            {
                                ed = this.talk_chk(app, num, (short)cy, (short)@do, (sbyte)cx, 99);
                                if (ed >= 0 && app.atrWlk[3] > 0 && ed <= app.atrWlk[3])
                                {
                                    ev = true;
                                }
                            }
                        }

                        if (!ev)
                        {
                            b = this.mov_hit_chk(app, num, (short)cy, (short)@do, (sbyte)app.ply_fmov_muki[num], 0);

                            // When the next point is passable, the step is chained unless a script
                            // lock is off and a skill button, old_select_out_flg or player 1's
                            // trigger bits are active; in that case the empty branch leaves the
                            // arrival result 2.
                            if (b < app.atrWlk[1] && (b & 0x2000) == 0)
                            {
                                if (!Scr_lock_chk(app) && (app.ply_nor_skill_button != 0 || old_select_out_flg != 0 || (app.plyIdx == 1 && (app.joyTrg & 0x0000000003000000L) != 0L)))
                                {

                                }
                                else
                                {
                                    // Chaining snaps the integer position to the fractional one,
                                    // sets the next target, clears the arrival bit and returns
                                    // 255, so the walk continues without stopping on the grid
                                    // line.
                                    app.gchr_x[num] = (short)(app.ply_fmov_x[num] / 65536);
                                    app.gchr_y[num] = (short)(app.ply_fmov_y[num] / 65536);
                                    app.gchr_object_x[num] = (short)hp;
                                    app.gchr_object_y[num] = (short)ht;
                                    app.player_walk_end_flg = (short)(app.player_walk_end_flg & ~0x0004);
                                    shared_data.sys_window_flg |= gameSystem.KEY_DIR_4;
                                    a = 255;

                                    if (app.atrWlk[5] > 0)
                                    {
                                        b = this.talk_chk(app, num, (short)cy, (short)@do, (sbyte)app.ply_fmov_muki[num], 3);
                                        if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !this.spike_chk(app))
                                        {
                                            this.srip_spc_key_set(app);
                                        }
                                    }
                                    this.boots_ctrl(app);
                                }
                            }
                        }
                        else
                        {
                            // An event found at the next point makes the call return 0 instead of
                            // 2.
                            a = 0;
                        }

                        // Encounter checks run only when a step was chained and the player's speed
                        // exceeds one grid step.
                        if ((app.player_walk_end_flg & 0x0004) == 0 && app.gchr_spd[app.plyIdx] > KEY_DIR_3)
                        {
                            this.encounter_chk(app);
                        }
                    }
                }

                // Any result other than 255 resynchronises the fractional position, discarding the
                // overshoot. mode 1 also reruns the tile check and boots_ctrl at the resting
                // point.
                if (a != 255)
                {
                    app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                    app.ply_fmov_y[num] = app.gchr_y[num] * 65536;

                    if (mode == 1)
                    {
                        if (app.atrWlk[5] > 0)
                        {
                            b = this.talk_chk(app, num, (short)app.gchr_x[num], (short)app.gchr_y[num], (sbyte)app.ply_fmov_muki[num], 3);
                            if (b > app.atrWlk[3] && b <= app.atrWlk[5] && !this.spike_chk(app))
                            {
                                this.srip_spc_key_set(app);
                            }
                        }
                        this.boots_ctrl(app);
                    }
                }
            }
            else if (app.gchr_char_type[num] == 4 && (app.gchr_flg[num] & 0x2000000) != 0)
            {
                b = this.hit_chk(app, app.gchr_x[num], app.gchr_y[num], 0, 0);
                if (b >= app.atrWlk[5])
                {
                    app.gchr_move_type[num] = 1;
                    app.gchr_hp[num] = 0;
                    app.gchr_flg[num] &= unchecked((int)0xfdffff7f);
                }
            }
        }

        // While the player is moving and bits 0x0002 and 0x0080 of scr_hensu[1394] are both set,
        // the current speed and direction are copied to chr_ind_spd and chr_ind_muki.
        if (a == 255 && num == app.plyIdx && (app.scr_hensu[1394] & (0x0002 + 0x0080)) == (0x0002 + 0x0080))
        {
            app.chr_ind_spd = r;
            app.chr_ind_muki = (sbyte)app.ply_fmov_muki[num];
        }

        // For the controlled player of move type 0, ply_buf_update runs after every call, moving
        // or arrived, and ply_buf_chk is cleared.
        if (app.gchr_move_type[num] == 0 && num == app.plyIdx)
        {
            this.ply_buf_update(app);
            app.ply_buf_chk = 0;
        }

        return a;
    }
}
