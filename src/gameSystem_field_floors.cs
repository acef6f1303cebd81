/*
 * Moves characters on lifts and moving floors and runs related field checks for gameSystem,
 * keeping its working state on the GameLib instance. Lift slots live in scr_hensu: chr_lift_save
 * snapshots positions into them, and lift_suc_chk tests a landing rectangle against those
 * snapshots and against the player. Moving floors are matched to FloorThinkTable rows by
 * mov_flor_init, reversed at their end points by mov_flor_think, and carry riders through
 * mov_flor_hit_chk. Floors with no matching row go into the small kotei_flo slot table, which
 * CheckFixedFloorHit queries by cell. Warp tests, character searches, a weight-driven mechanism,
 * pair matching and a nearest-monster search complete the file.
 */
using UnityEngine;

public partial class gameSystem {
	// 情報の退避（リフト移動にて）
	private void chr_lift_save(GameLib app, int map, int pla, int num, int mode) {
		int i;

		// scr_hensu[1430] holds the number of lift slots. Slot n keeps its character index at
		// 1474+n and its saved x, y, image low byte and facing low byte at 1434+n, 1454+n, 1494+n
		// and 1514+n, so the tables start 20 entries apart.
		for (i = 0; i < app.scr_hensu[1430]; i++) {
			int n = i;
			// A slot whose character index is 0 is empty and is skipped in both modes.
			int pos = app.scr_hensu[1474 + n];

			// Mode 0 refreshes every occupied slot. Any other mode refreshes only the slot that
			// holds character num, stops there and leaves the other slots untouched.
			if (mode == 0) {
				if (pos != 0) {
					app.scr_hensu[1434 + n] = app.gchr_x[pos];
					app.scr_hensu[1454 + n] = app.gchr_y[pos];
					// The mask keeps only the low 8 bits of the image number and of the facing.
					app.scr_hensu[1494 + n] = (short)(app.gchr_image_num[pos] & 0xFF);
					app.scr_hensu[1514 + n] = (short)(app.gchr_muki[pos] & 0xFF);
				}
			} else {
				if (pos != 0) {
					if (pos == num) {
						app.scr_hensu[1434 + n] = app.gchr_x[pos];
						app.scr_hensu[1454 + n] = app.gchr_y[pos];
						app.scr_hensu[1494 + n] = (short)(app.gchr_image_num[pos] & 0xFF);
						app.scr_hensu[1514 + n] = (short)(app.gchr_muki[pos] & 0xFF);
						break;
					}
				}
			}
		}
	}

	// リフト着地地点にキャラクターがいないかチェック
	private bool lift_suc_chk(GameLib app, int num, int x, int y, int sizX, int sizY) {
		int i, j, sta_x, sta_y, end_x, end_y;

		// The landing rectangle runs from x to x+sizX and from y to y+sizY, with both ends
		// inclusive.
		int l_sta_x = x;
		int l_sta_y = y;
		int l_end_x = l_sta_x + sizX;
		int l_end_y = l_sta_y + sizY;

		// キャラ同士のチェック
		j = app.scr_hensu[1430];
		// Each other occupied slot is tested at the position chr_lift_save stored, as a fixed 60
		// by 60 box (start to start+59). num's own slot is skipped so that the moving character
		// cannot block itself.
		for (i = 0; i < j; i++) {
			int n = i;
			int pos = app.scr_hensu[1474 + n];
			if (pos != 0 && pos != num) {
				sta_x = app.scr_hensu[1434 + n];
				sta_y = app.scr_hensu[1454 + n];
				end_x = sta_x + 60 - 1;
				end_y = sta_y + 60 - 1;
				// This is an inclusive overlap test: the boxes intersect unless one lies wholly
				// left of, right of, above or below the other. Example: a slot at x 120 covers
				// 120..179, so a landing rectangle starting at 180 misses and one starting at 179
				// hits.
				if (l_sta_x <= end_x && l_end_x >= sta_x && l_sta_y <= end_y && l_end_y >= sta_y) {
					return false;
				}
			}
		}


		// The player is checked at its live position and attribute size rather than from a slot
		// snapshot, and only when the lifted character is not the player.
		if (num != app.plyIdx) {
			sta_x = app.gchr_x[app.plyIdx];
			sta_y = app.gchr_y[app.plyIdx];
			end_x = sta_x + (app.gchr_atr_size_x[app.plyIdx] - 1);
			end_y = sta_y + (app.gchr_atr_size_y[app.plyIdx] - 1);
			if (l_sta_x <= end_x && l_end_x >= sta_x && l_sta_y <= end_y && l_end_y >= sta_y) {
				return false;
			}
		}

		// true means no checked character overlaps the landing area.
		return true;
	}


    // ============================================================
    // 	固定フロアトライト抽出にかかる関数
    // ------------------------------------------------------------
    /* 固定フロアー・トライトンの初期化処理 */
    private void kotei_flo_init(GameLib app) {
        // Resets the fixed-floor table: the count becomes zero and each of the KEY_DIR_4 slots
        // becomes -1, the empty marker that kotei_flo_req, kotei_flo_free and CheckFixedFloorHit
        // test for.
        app.kotei_flo_cnt = 0;
        for (int i = 0; i < KEY_DIR_4; i++) {
            app.kotei_flo_num[i] = -1;
        }
    }

    /* 固定フロアー・トライトン（取った）の番号をファンクション内の配列の空いている所へセットし、その番号をＴＲＵＥにする */
    private void kotei_flo_req(GameLib app, int num) {
        int i;
        int new_no = -1;


        // A single pass finds the first empty slot and also looks for num already being present. A
        // match overwrites new_no and ends the loop early.
        for (i = 0; i < KEY_DIR_4; i++) {
            if (app.kotei_flo_num[i] == -1 && new_no == -1) {
                new_no = i;
            } else if (app.kotei_flo_num[i] == num) {
                new_no = i;
                break;
            }
        }

        // Finishing the loop without a break (i == KEY_DIR_4) means num was not registered yet, so
        // a repeated num is ignored. new_no still being -1 means the table is full, and the
        // request is dropped.
        if (i == KEY_DIR_4 && new_no != -1) {
            app.kotei_flo_num[new_no] = (short)num;
            // Position and size are stored divided by 60, the units CheckFixedFloorHit compares
            // in. Integer division truncates: an x of 130 is stored as 2.
            app.kotei_flo_x[new_no] = (short)(app.gchr_x[num] / 60);
            app.kotei_flo_y[new_no] = (short)(app.gchr_y[num] / 60);
            app.kotei_flo_sx[new_no] = (short)(app.gchr_atr_size_x[num] / 60);
            app.kotei_flo_sy[new_no] = (short)(app.gchr_atr_size_y[num] / 60);
            app.kotei_flo_cnt++;
        }
    }

    /* 固定フロアー・トライトンの指定番号に対するフラグをＦＡＬＳＥにする */
    private void kotei_flo_free(GameLib app, int num) {
        int i;
        int set_no = -1;


        // Only the first slot holding num is cleared. If num is not in the table, nothing changes.
        for (i = 0; i < KEY_DIR_4; i++) {
            if (app.kotei_flo_num[i] == num) {
                set_no = i;
                break;
            }
        }
        if (set_no != -1) {
            app.kotei_flo_num[set_no] = -1;
            app.kotei_flo_cnt--;
            // A count below zero resets the whole table through kotei_flo_init, so the count that
            // CheckFixedFloorHit uses as its loop limit is never negative.
            if (app.kotei_flo_cnt < 0) {
                kotei_flo_init(app);
            }
        }
    }

    /* 座標を入力し　固定フロアー・トライトンを取ったか取ってないかを判定する	戻り値：１　固定フロアを取ってある　０　取っていない */
    private int CheckFixedFloorHit(GameLib app, int mx, int my) {
        int i, j;
        int flg = 0;


        // j counts the occupied slots examined, so the scan stops after kotei_flo_cnt of them even
        // when empty slots sit between them. i limits the scan to KEY_DIR_4 slots.
        for (i = 0, j = 0; j < app.kotei_flo_cnt && i < KEY_DIR_4; i++) {
            if (app.kotei_flo_num[i] != -1) {	/* 個数全てのチェック */
                // mx and my are in the same divided-by-60 units as the stored rectangle. The start
                // edge is inclusive and the end edge exclusive: a floor at x 2 with width 3 covers
                // columns 2, 3 and 4.
                if (mx >= app.kotei_flo_x[i] && mx < app.kotei_flo_x[i] + app.kotei_flo_sx[i]
                        && my >= app.kotei_flo_y[i] && my < app.kotei_flo_y[i] + app.kotei_flo_sy[i]) {
                    flg = 1;
                    break;
                }
                j++;
            }
        }

        return flg;
    }
    // ============================================================
    // 	フロアートライトン思考処理にかかる関数
    // ------------------------------------------------------------
    /* フロアートライトンの新規検索・登録 */
    private void mov_flor_init(GameLib app, int num) {
        int i, j, wall_idx, start_idx;
        int flg = 0;
        int start_pos;

        // The search key puts the low 6 bits of scr_hensu[299] above a 2-bit field taken from
        // scr_hensu[300]. Example: 5 and 2 give (5<<2)|2 = 22.
        start_idx = ((app.scr_hensu[299] & 0x3F) << 2) | app.scr_hensu[300]; // 検索条件
        // FloorThinkTable is scanned until a row whose first column is -1. A row is used only when
        // its key matches and its column 1 equals flo_idx_max, so the n-th floor set up under one
        // key gets that key's row numbered n.
        for (i = 0; FloorThinkTable[i][0] != -1; i++) {
            if (FloorThinkTable[i][0] == start_idx) {
                if (FloorThinkTable[i][1] == app.flo_idx_max) {
                    flg = 1; // 固定タイプ,同じ番地
                    app.gchr_think_val[num] = (short)i;
                    // Columns used: 5 is the initial think count, 6 is half the base speed, 7 is a
                    // scr_flg index that gates movement (999 means no gate), 2 is the axis, and 3
                    // and 4 are the two end points in 60-unit cells.
                    app.gchr_think_cnt[num] = (sbyte)FloorThinkTable[i][5];
                    app.gchr_bas_spd[num] = (short)(FloorThinkTable[i][6] * 2);
                    app.gchr_flg[num] |= 0x80;
                    app.gchr_spd[num] = app.gchr_bas_spd[num];
                    if (FloorThinkTable[i][7] != 999) {
                        // While its gate flag is still 0 the floor starts stopped.
                        // mov_flor_flg_chk restores gchr_spd from gchr_bas_spd once the flag
                        // becomes nonzero.
                        if (app.scr_flg[FloorThinkTable[i][7]] == 0) {
                            app.gchr_spd[num] = 0;
                        }
                    }

                    // The initial direction points from end 3 toward end 4. On x, 2 decreases x
                    // and 0 increases it; on y, 1 decreases y and 3 increases it, matching the
                    // checks in mov_flor_think. Example: x axis with end 3 = 8 and end 4 = 5 gives
                    // direction 2, heading to cell 5.
                    if ((FloorThinkTable[i][2] & 1) == 0) { 			// x方向
                        if (FloorThinkTable[i][3] > FloorThinkTable[i][4]) {
                            j = 2;
                        } else {
                            j = 0;
                        }
                    } else {										// y方向
                        if (FloorThinkTable[i][3] > FloorThinkTable[i][4]) {
                            j = 1;
                        } else {
                            j = 3;
                        }
                    }
                    app.gchr_move_muki[num] = (sbyte)j;

                    // The first target is end 4 converted to coordinates, so cell 5 becomes 300.
                    start_pos = FloorThinkTable[i][4] * 60;

                    // Each floor owns a three-entry record at scr_hensu[wall_idx + 1431..1433]: x,
                    // y, and a packed word whose low byte is a direction.
                    wall_idx = app.flo_start_idx + app.flo_idx_max;	//	壁判定情報引継処理
                    // If a saved x exists (not -1) and the high byte of the third entry is
                    // nonzero, the floor resumes at the saved position and direction with its
                    // think count cleared. If that direction differs from the computed one, the
                    // target becomes end 3, because the floor is then heading the other way.
                    if (app.scr_hensu[wall_idx + 1431] != -1
                            && ((app.scr_hensu[wall_idx + 1433] >> 8) & 0xFF) > 0) {
                        app.gchr_x[num] = app.gchr_object_x[num] = app.scr_hensu[wall_idx + 1431];
                        app.gchr_y[num] = app.gchr_object_y[num] = app.scr_hensu[wall_idx + 1432];
                        app.gchr_move_muki[num]
                                = (sbyte)(app.scr_hensu[wall_idx + 1433] & 0xFF);
                        app.gchr_think_cnt[num] = 0;
                        if (j != app.gchr_move_muki[num]) {
                            start_pos = FloorThinkTable[i][3] * 60;
                        }
                    } else {
                        // Otherwise the current object position is written into the record.
                        app.scr_hensu[wall_idx + 1431] = app.gchr_object_x[num]; // set
                        app.scr_hensu[wall_idx + 1432] = app.gchr_object_y[num];
                    }

                    // The target goes to gchr_bef_x when column 2 is 0 and to gchr_bef_y
                    // otherwise; mov_flor_think reads it using the same test.
                    if (FloorThinkTable[i][2] == 0) {
                        app.gchr_bef_x[num] = (short)start_pos;
                    } else {
                        app.gchr_bef_y[num] = (short)start_pos;
                    }
                    // flo_idx_max advances only when a row matches. It feeds both the next row
                    // choice and the next record index.
                    app.flo_idx_max++;
                    break;
                }
            }
        }

        // If no row matched, the character is treated as a fixed floor and registered in the
        // kotei_flo table.
        if (flg == 0) {
            kotei_flo_req(app, num);
        }
    }

    /// <summary>
    /// Returns 1 only on the call where a stopped, gated floor finds its scr_flg nonzero and gets
    /// its base speed back. Ungated rows (999), floors already moving and gates still at 0 all
    /// return 0.
    /// </summary>
    private int mov_flor_flg_chk(GameLib app, int num) {
        int flg = 0;
        int i;

        i = app.gchr_think_val[num];

        if (FloorThinkTable[i][7] != 999) {
            if (app.gchr_spd[num] == 0 && app.scr_flg[FloorThinkTable[i][7]] != 0) {
                app.gchr_spd[num] = app.gchr_bas_spd[num];
                flg = 1;
            }
        }
        return flg;
    }

    /// <summary>
    /// Looks for characters standing on floor num. A nonzero mode only reports, returning 1 for the
    /// first rider found; mode 0 moves every rider along with the floor and returns 0.
    /// </summary>
    private int mov_flor_hit_chk(GameLib app, int num, int x, int y, int mode) {
        int x1, y1, x2_s, y2_s;
        int i;
        sbyte muki;

        muki = app.gchr_move_muki[num];

        // The floor's area is a fixed 60 by 60 from its top-left corner, whatever its attribute
        // size.
        x1 = app.gchr_x[num] + 60 - 1;
        y1 = app.gchr_y[num] + 60 - 1;

        // Candidates are scanned from the highest index down. Skipped are the floor itself,
        // ply_act_num, move type 5, ply_sub_num while bit 0x2 of scr_hensu[1394] is clear, and
        // character 0 while ply_efe_num is 1 and ply_efe_cnt is positive.
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (i == num || i == app.ply_act_num
                    || app.gchr_move_type[i] == 5
                    || (i == app.ply_sub_num && (app.scr_hensu[1394] & 0x2) == 0)
                    || (i == 0 && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
                continue;
            }

            if (gchr_chk_life(app, i) && (app.gchr_flg[i] & KEY_DIR_20) == 0) {
                // One reference point per character, offset from its corner by KEY_DIR_18 and
                // KEY_DIR_SC_DN, decides whether it stands on the floor. The test is inclusive on
                // all edges.
                x2_s = app.gchr_x[i] + KEY_DIR_18;
                y2_s = app.gchr_y[i] + KEY_DIR_SC_DN;
                if (x2_s >= app.gchr_x[num] && x2_s <= x1 && y2_s >= app.gchr_y[num] && y2_s <= y1) {
                    if (mode != 0) {
                        return 1;
                    } else {
                        // Bit 0x80 is set only while gctrl_gchr_move shifts the rider in the
                        // floor's direction at the floor's speed, and it is cleared right after so
                        // it does not outlast this carry step.
                        app.now_mov_flg = 4;
                        app.gchr_flg[i] |= 0x80;
                        if (app.plyIdx == i) {
                            app.flo_ply_sub_flg = 2;
                        }

                        gctrl_gchr_move(app, i, muki, app.gchr_spd[num], 4, app.gchr_spd[num], 1);
                        app.gchr_flg[i] &= ~0x80;

                        if (i == 0 && ply_status_chk(app, 0)) {
                            // When character 0 is in status 0 (bit KEY_DIR_0 of scr_hensu[1394]),
                            // ply_act_num is snapped to its x and placed above it at y - (height -
                            // 1) + 8. Example: y 300 and height 60 give 300 - 59 + 8 = 249.
                            int y1_px = app.gchr_y[i] - (app.gchr_atr_size_y[app.ply_act_num] - 1) + 8;
                            app.gchr_x[app.ply_act_num]
                                    = app.gchr_object_x[app.ply_act_num] = app.gchr_x[i];
                            app.gchr_y[app.ply_act_num]
                                    = app.gchr_object_y[app.ply_act_num] = (short)y1_px;
                            // Indices below 2 also keep positions scaled by 65536, which must be
                            // resynced after a direct coordinate write.
                            if (app.ply_act_num < 2) {
                                app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                                app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
                            }
                        }
                        if (i == app.ply_sub_num) {
                            app.ply_sub_mov_flg = 1;
                        }
                    }

                }
            }
        }
        return 0;
    }

    private void mov_flor_think(GameLib app, int num, int x, int y) {
        int i;
        int muki, think_val;

        think_val = app.gchr_think_val[num];
        muki = app.gchr_move_muki[num];

        // Arrival test: once x reaches or passes the target in the direction of travel, the floor
        // is snapped exactly onto it, which removes any overshoot when the speed is above 1.
        if (FloorThinkTable[think_val][2] == 0) {
            i = app.gchr_bef_x[num];
            if ((muki == 2 && x <= i) || (muki == 0 && x >= i)) {
                app.gchr_x[num] = app.gchr_object_x[num] = (short)i;

                i /= 60;

                // Targets are always whole cells times 60, so i/60 recovers the end point exactly.
                // The next target is whichever end the floor is not at, and the think count is
                // reloaded from column 5.
                i = i == FloorThinkTable[think_val][3] ? FloorThinkTable[think_val][4] : FloorThinkTable[think_val][3];
                app.gchr_think_cnt[num] = (sbyte)FloorThinkTable[think_val][5];
                app.gchr_bef_x[num] = (short)(i * 60);
                // (muki + 2) & 3 reverses the direction: 0 and 2 swap, and 1 and 3 swap.
                app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
            }
        } else {
            // Works like the x branch, on the y axis with directions 1 (decreasing) and 3
            // (increasing).
            i = app.gchr_bef_y[num];
            if ((muki == 1 && y <= i) || (muki == 3 && y >= i)) {
                app.gchr_y[num] = app.gchr_object_y[num] = (short)i;

                i /= 60;

                i = i == FloorThinkTable[think_val][3] ? FloorThinkTable[think_val][4] : FloorThinkTable[think_val][3];
                app.gchr_think_cnt[num] = (sbyte)FloorThinkTable[think_val][5];
                app.gchr_bef_y[num] = (short)(i * 60);
                app.gchr_move_muki[num] = (sbyte)((app.gchr_move_muki[num] + 2) & 3);
            }
        }
    }

    private int chr_succes_chk(GameLib app, int num, int idx, int mod) {
        int num_x, num_y, idx_x, idx_y, dis;

        // Mod 0 compares centers. A size of 0 falls back to an extent of 60; otherwise size-1 is
        // used, then halved. Example: size 60 gives 59/2 = 29, so a character at 100 has its
        // center at 129. A sub_dis_get result of KEY_DIR_4 or less counts as a hit.
        if (mod == 0) {
            int sx = app.gchr_atr_size_x[num] > 0
                    ? app.gchr_atr_size_x[num] - 1 : 60;
            int sy = app.gchr_atr_size_y[num] > 0
                    ? app.gchr_atr_size_y[num] - 1 : 60;
            num_x = app.gchr_x[num] + sx / 2;
            num_y = app.gchr_y[num] + sy / 2;

            sx = app.gchr_atr_size_x[idx] > 0
                    ? app.gchr_atr_size_x[idx] - 1 : 60;
            sy = app.gchr_atr_size_y[idx] > 0
                    ? app.gchr_atr_size_y[idx] - 1 : 60;
            idx_x = app.gchr_x[idx] + sx / 2;
            idx_y = app.gchr_y[idx] + sy / 2;

            dis = sub_dis_get(app, num_x, num_y, idx_x, idx_y);
            if (dis <= KEY_DIR_4) {
                return 1;
            }
        } else {
            // Other modes use an inclusive bounding-box overlap and require idx to be alive and
            // without the KEY_DIR_20 flag. Mod 0 checks neither condition.
            num_x = app.gchr_x[num] + (app.gchr_atr_size_x[num] - 1);
            num_y = app.gchr_y[num] + (app.gchr_atr_size_y[num] - 1);

            if (gchr_chk_life(app, idx) && (app.gchr_flg[idx] & KEY_DIR_20) == 0) {
                idx_x = app.gchr_x[idx] + (app.gchr_atr_size_x[idx] - 1);
                idx_y = app.gchr_y[idx] + (app.gchr_atr_size_y[idx] - 1);

                if (app.gchr_x[num] <= idx_x && num_x >= app.gchr_x[idx] && app.gchr_y[num] <= idx_y && num_y >= app.gchr_y[idx]) {
                    return 1;
                }
            }
        }

        return 0;
    }
    // ============================================================
    // 	装置にかかる関数
    // ------------------------------------------------------------
    /*************/
    /* 仕掛処理 */
    /*************/
    // 仕掛始動判定処理
    private void eve_sikake_ctrl(GameLib app) {
        int i, j;
        int map_num = 0;
        int num = 0;

        // The first pass sums weights. A character counts when its char type is nonzero, weight%10
        // is positive, it is not ply_act_num, and it overlaps the window x 432..576, y 288..432 by
        // at least KEY_DIR_20 on both axes.
        for (i = app.eveChrCnt - 1; i >= 0; i--) {
            if (app.gchr_char_type[i] == 0 || (app.gchr_weight[i] % 10) <= 0 || i == app.ply_act_num) { // 除外条件
                continue;
            }

            int j1, k;
            j1 = k = 0;

            int x = app.gchr_x[i] + (app.gchr_atr_size_x[i] - 1);
            int y = app.gchr_y[i] + (app.gchr_atr_size_y[i] - 1);

            // Overlap is measured from whichever edge falls strictly inside the window: the right
            // edge gives x-432, otherwise the left edge gives 576-left. Example: left 400 and
            // width 60 give a right edge of 459 and an overlap of 27. A character with neither
            // edge inside measures 0 and is not counted.
            if (x > 432 && x < 576) {
                j1 = x - 432;
            } else {
                if (app.gchr_x[i] > 432 && app.gchr_x[i] < 576) {
                    j1 = 576 - app.gchr_x[i];
                }
            }
            if (y > 288 && y < 432) {
                k = y - 288;
            } else {
                if (app.gchr_y[i] > 288 && app.gchr_y[i] < 432) {
                    k = 432 - app.gchr_y[i];
                }
            }
            if (j1 >= KEY_DIR_20 && k >= KEY_DIR_20) {
                // weight%10 selects the contribution from sikake_wit.
                map_num += sikake_wit[app.gchr_weight[i] % 10];
            }
        }

        // Each mechanism part moves one unit per call toward sikake_pos plus the total weight.
        // Part 1 gets the negated offset, so the two parts move in opposite directions.
        for (i = 0; i < app.sikake_idx_max; i++) {
            num = app.sikake_num[i];

            if (map_num > 0) {
                j = map_num;
                if (i == 1) {
                    j *= -1;
                }
                app.sikake_chk_y[i] = (short)(sikake_pos[i] + j);
            } else {
                app.sikake_chk_y[i] = (short)sikake_pos[i];
            }

            if (app.gchr_y[num] != app.sikake_chk_y[i]) {
                if (app.gchr_y[num] < app.sikake_chk_y[i]) {
                    // gchr_y and gchr_object_y stay equal because the object value is stepped and
                    // then copied.
                    app.gchr_y[num] = ++app.gchr_object_y[num];
                } else {
                    app.gchr_y[num] = --app.gchr_object_y[num];
                }
            }
        }

        // Completion is not evaluated once scr_flg[1407] is set, when there are no parts, or while
        // scr_flg[1400] is 0.
        if (app.scr_flg[1407] != 0 || app.sikake_idx_max == 0 || app.scr_flg[1400] == 0) {
            return;
        }

        app.omori_wit = map_num;

        // num is the character of the last part processed above. Success needs it at the midpoint
        // of the two rest positions and a weight that equals KEY_DIR_6 and is unchanged since the
        // previous call. Any other outcome records the weight, so the state must hold over two
        // consecutive calls. Example: rest positions 200 and 260 give a midpoint of 230.
        if (app.scr_flg[1407] == 0 && app.gchr_y[num] == (sikake_pos[0] + sikake_pos[1]) / 2 && app.omori_wit_old == app.omori_wit && app.omori_wit == KEY_DIR_6) {
            if (ply_status_chk(app, 2)) {
                // An active status-2 action is ended before scr_hensu[0] is set to 3 and
                // scr_flg[1407] records the completion.
                ply_act_end(app, app.ply_act_num);
            }
            app.scr_hensu[0] = 3;
            app.scr_flg[1407] = 1;
        } else {
            app.omori_wit_old = app.omori_wit;
        }
    }

    private void eve_sinkei_ctrl(GameLib app, int num, int img, sbyte thk) {
        // An even count opens a pair; an odd count closes it and is accepted only when img equals
        // the pattern just before it. Because the even test is evaluated first, index
        // mst_eve_cnt-1 is never read when the count is 0.
        if (app.mst_eve_cnt % 2 == 0 || img == app.mst_eve_pat[app.mst_eve_cnt - 1]) {
            app.mst_eve_num[app.mst_eve_cnt] = num;
            app.mst_eve_thk[app.mst_eve_cnt] = thk;
            app.mst_eve_pat[app.mst_eve_cnt] = img;

            // Picked characters are held in move type 1 with think value 0. Their previous think
            // values stay in mst_eve_thk so they can be restored.
            app.gchr_move_type[num] = 1;
            app.gchr_think_val[num] = 0;
            // Completing a pair plays a sound and counts a success. Four successes set
            // scr_hensu[1396] to 4 and scr_hensu[0] to 3.
            if (app.mst_eve_cnt % 2 != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                app.mst_eve_suc++;
                if (app.mst_eve_suc >= 4) {
                    app.scr_hensu[1396] = 4;
                    app.scr_hensu[0] = 3;
                }
            }
            app.mst_eve_cnt++;
        } else {
            // A mismatch sets scr_hensu[1396] to 2. Newest first, each picked character gets back
            // its think value and the move type from mst_think_tbl column 0, and its mst_mov_typ
            // is cleared. The counters and the KEY_DIR_8 pattern slots are then reset.
            app.scr_hensu[1396] = 2;
            for (int i = app.mst_eve_cnt - 1; i >= 0; i--) {
                app.gchr_think_val[app.mst_eve_num[i]] = app.mst_eve_thk[i];
                app.gchr_move_type[app.mst_eve_num[i]]
                        = mst_think_tbl[app.mst_eve_thk[i]][0];
                app.mst_mov_typ[app.mst_eve_num[i]] = 0;
            }
            app.mst_eve_cnt = app.mst_eve_suc = 0;

            for (int i = 0; i < KEY_DIR_8; i++) {
                app.mst_eve_pat[i] = 0;
            }
        }
    }


    // ============================================================
    // 	主人公関連にかかる関数
    // ------------------------------------------------------------
    #region 主人公
    /* 対象項目に合致したら*/
    private bool ply_status_chk(GameLib app, int flg) {
        // Each selector tests one bit of scr_hensu[1394]: 0 tests KEY_DIR_0, 1 tests 4, 2 tests 8,
        // 3 tests 2 and 4 tests 128. Any other selector returns false.
        if (flg == 0) {
            if ((app.scr_hensu[1394] & KEY_DIR_0) != 0) {
                return true;
            }
        } else if (flg == 1) {
            if ((app.scr_hensu[1394] & 4) != 0) {
                return true;
            }
        } else if (flg == 2) {
            if ((app.scr_hensu[1394] & 8) != 0) {
                return true;
            }
        } else if (flg == 3) {
            if ((app.scr_hensu[1394] & 2) != 0) {
                return true;
            }
        } else if (flg == 4) {
            if ((app.scr_hensu[1394] & 128) != 0) {
                return true;
            }
        }

        return false;
    }
    #endregion


    // ============================================================
    //  非分類(名称不明など)
    // ------------------------------------------------------------
    // 指定座標が壁外にあるかを判定する
    // 戻り値	true:壁外　false:範囲内
    private bool map_over_chk(GameLib app, int num, int x, int y) {
        int sta_x, sta_y;
        int allSizX;
        int allSizY;

        // x and y are cell coordinates. By default the bounds are the whole map starting at 0;
        // when num belongs to a view area, that area's min and max divided by 60 replace them. The
        // max is exclusive: with a max of 600, cell 10 is outside and cell 9 is inside.
        sta_x = sta_y = 0;
        allSizX = app.map_size_x;
        allSizY = app.map_size_y;

        int j = gctrl_v2_chr_view_idx_area_get(app, num);
        if (j >= 0) {
            sta_x = app.v2_scr_min_x[j] / 60;
            sta_y = app.v2_scr_min_y[j] / 60;
            allSizX = app.v2_scr_max_x[j] / 60;
            allSizY = app.v2_scr_max_y[j] / 60;
        }

        if (x < sta_x || x >= allSizX || y < sta_y || y >= allSizY) {
            return true;
        }
        return false;
    }

    // 指定キャラが指定のワープ領域に立っているかを判定
    private bool worp_area_in_chk(GameLib app, int num, int i) {
        bool flg = false;
        int x, y, x_in, y_in;

        // x and y are the top-left of the character's last 60 by 60 block, found by subtracting 60
        // from its bottom-right corner. For a character of size 60 this is its own position.
        x = app.gchr_x[num] + app.gchr_atr_size_x[num] - 60;
        y = app.gchr_y[num] + app.gchr_atr_size_y[num] - 60;
        x_in = y_in = 0;
        // On each axis the block must fit wholly inside the warp rectangle, with edges inclusive.
        if (x >= app.worp_x[i] && (x + 60) <= (app.worp_x[i] + app.worp_atr_size_x[i])) {
            x_in = 1;
        }
        if (y >= app.worp_y[i] && (y + 60) <= (app.worp_y[i] + app.worp_atr_size_y[i])) {
            y_in = 1;
        }

        if (x_in == 1 && y_in == 1) {
            flg = true;
        } else if (x_in != 0 && y == (app.worp_y[i] - KEY_DIR_18)) {
            int nxt_px, nxt_py, nxt_val;

            int index = app.atrWlk[9];
            int count = app.atrWlkCnt[9];
            if (count > 0) {
                nxt_px = x / 60;
                nxt_py = (y + (60 - 1)) / 60;

                nxt_val = map_hit_get(app, num, nxt_px, nxt_py);
                if (nxt_val >= index && nxt_val < (index + count)) {
                    flg = true;
                }
            }
        }

        return flg;
    }

    private int gctrl_worp_hit_chk(GameLib app, int num, short x, short y, int mode) {
        int i, j;
        int flg = 0;

        // Only the player or type-1 characters can use warps. Any other character sets the warp
        // character's flag to KEY_DIR_5 and gets -1.
        if (num != app.plyIdx && app.gchr_char_type[num] != 1) {
            app.gchr_flg[app.worp_chr_idx] = KEY_DIR_5;
            return -1;
        }

        // Warps are scanned from the highest index down. flg records that at least one warp was
        // active, which the dialog reset at the end depends on.
        for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
            if (app.worp_flg[i] != 0) {
                flg = 1;
                // A hit needs the point inside the rectangle and also three params, or bit 0x8 of
                // scr_hensu[1394] clear, or a type-1 character. In mode 1, worp_hani_chk can also
                // grant the hit.
                if ((x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i] && y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]
                        && (app.worp_para_cnt[i] == 3 || (app.scr_hensu[1394] & 0x8) == 0 || app.gchr_char_type[num] == 1))
                        || (mode == 1 && worp_hani_chk(app, x, y, i))) {	// ワープ座標内に居る
                    // Type-1 characters get the warp index back directly, whereas the player gets
                    // worp_chr_idx.
                    if (app.gchr_char_type[num] == 1) {
                        return i;
                    }

                    // ワープ領域の中にキャラがいるか
                    if (!worp_area_in_chk(app, num, i)) {
                        return -1;
                    }

                    int ply;

                    // When scr_flg[KEY_DIR_25] is set and scr_hensu[1611] is positive, a special-2
                    // character at the point blocks the warp if the player moves in one of three
                    // directions tied to that character's facing. Only the first such character
                    // found is checked.
                    if (num == app.plyIdx && app.scr_flg[KEY_DIR_25] != 0 && app.scr_hensu[1611] > 0) {
                        int eve;
                        for (eve = app.eveChrCnt - 1; eve >= 2; eve--) {
                            if (app.gchr_spc[eve] == 2 && gchr_chk_life(app, eve) && (app.gchr_flg[eve] & KEY_DIR_20) == 0 && x >= app.gchr_x[eve] && x < (app.gchr_x[eve] + app.gchr_atr_size_x[eve])
                                && y >= app.gchr_y[eve] && y < (app.gchr_y[eve] + app.gchr_atr_size_y[eve])) {
                                int catch_flg = 0;
                                switch (app.gchr_muki[eve] & 0x3) {
                                    case 0:
                                        if (app.gchr_move_muki[num] == 2 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 6) {
                                            catch_flg = 1;
                                        }
                                        break;
                                    case 2:
                                        if (app.gchr_move_muki[num] == 0 || app.gchr_move_muki[num] == 4 || app.gchr_move_muki[num] == 7) {
                                            catch_flg = 1;
                                        }
                                        break;
                                    case 3:
                                        if (app.gchr_move_muki[num] == 1 || app.gchr_move_muki[num] == 5 || app.gchr_move_muki[num] == 4) {
                                            catch_flg = 1;
                                        }
                                        break;
                                    case 1:
                                        if (app.gchr_move_muki[num] == 3 || app.gchr_move_muki[num] == 6 || app.gchr_move_muki[num] == 7) {
                                            catch_flg = 1;
                                        }
                                        break;
                                }

                                if (catch_flg != 0) {
                                    return -1;
                                }
                                break;
                            }
                        }
                    }

                    ply = app.worp_chr_idx;
                    app.worp_on_flg = 1;
                    app.worp_hit_idx = i;

                    // Mode 4 reports the hit and sets worp_on_flg and worp_hit_idx but does not
                    // move the warp character.
                    if (mode != 4) {
                        app.gchr_flg[ply] = 0x01;
                        app.gchr_make_x[ply]
                                = app.gchr_old_x[ply]
                                        = app.gchr_object_x[ply]
                                                = app.gchr_x[ply] = app.worp_x[i];
                        app.gchr_make_y[ply]
                                = app.gchr_old_y[ply]
                                        = app.gchr_object_y[ply]
                                                = app.gchr_y[ply] = app.worp_y[i];
                        // Facings above 3 are folded by subtracting 4, both for the character and
                        // for param 2. gctrl_ex_worp_hit_chk tests the unfolded worp_muki.
                        app.gchr_muki[ply] = app.worp_muki[i];
                        if (app.gchr_muki[ply] > 3)
                            app.gchr_muki[ply] -= 4;
                        if (ply < 2) {
                            app.ply_fmov_x[ply] = app.gchr_x[ply] * 65536;
                            app.ply_fmov_y[ply] = app.gchr_y[ply] * 65536;
                            app.ply_fmov_muki[ply] = app.gchr_muki[ply];
                        }
                        for (j = 0; j < 4; j++) {
                            app.gchr_height[ply][j] = app.worp_height[i];
                        }

                        // The warp params are copied to makParDat, then flag bits override them:
                        // 0x02 takes the column from num's current x, 0x04 takes the row from its
                        // y, and 0x08 shifts both through muki_pos_get along param 2. Only the
                        // first of these bits that is set applies.
                        app.makParCnt = app.worp_para_cnt[i];
                        for (j = 0; j < app.makParCnt; j++) {
                            app.makParDat[j] = app.worp_para[i][j];
                        }
                        if (app.worp_para[i][2] > 3) {
                            app.makParDat[2] -= 4;
                        }

                        if ((app.worp_flg[i] & 0x02) != 0) {
                            app.makParDat[0] = app.gchr_object_x[num] / 60;
                        } else if ((app.worp_flg[i] & 0x04) != 0) {
                            app.makParDat[1] = app.gchr_object_y[num] / 60;
                        } else if ((app.worp_flg[i] & 0x08) != 0) {
                            app.makParDat[0]
                                    = muki_pos_get(app, 0, (short)app.makParDat[0], (sbyte)app.makParDat[2], 60);
                            app.makParDat[1]
                                    = muki_pos_get(app, 1, (short)app.makParDat[1], (sbyte)app.makParDat[2], 60);
                        }

                        app.gchr_atr_size_x[ply] = app.worp_atr_size_x[i];
                        app.gchr_atr_size_y[ply] = app.worp_atr_size_y[i];
                        app.worpPosAddX = app.worp_x_ofs[i];
                        app.worpPosAddY = app.worp_y_ofs[i];

                        // The map name and bit are stored only when positive, and the name is
                        // stored minus one.
                        if (app.worp_map_name[i] > 0) {
                            app.worp_name_bk = (sbyte)(app.worp_map_name[i] - 1);
                        }
                        if (app.worp_bit_num[i] > 0) {
                            app.worp_bit_bk = app.worp_bit_num[i];
                        }
                    }

                    return ply;
                }

                // Standing in an active warp that was not taken, with three params or bit 0x8 set,
                // raises not_worp_dialog_flg from 0 to 1.
                if (app.not_worp_dialog_flg == 0
                        && x >= app.worp_x[i] && x < app.worp_x[i] + app.worp_atr_size_x[i]
                        && y >= app.worp_y[i] && y < app.worp_y[i] + app.worp_atr_size_y[i]) {
                    if (app.worp_para_cnt[i] == 3 || (app.scr_hensu[1394] & 0x8) != 0) {
                        app.not_worp_dialog_flg = 1;
                    }
                }
            }
        }

        // The dialog flag returns to 0 only when no warp is active and the flag has reached 4 or
        // more.
        if (flg == 0 && app.not_worp_dialog_flg >= 4) {
            app.not_worp_dialog_flg = 0;
        }

        return -1;
    }

    /*
	 * 連続ワープ用判定関数
	 */
    private int gctrl_ex_worp_hit_chk(GameLib app, int num, short x, short y) {
        int worp;
        int worp_flg = -1;

        // Returns 0, allowing a chained warp, only when no warp hit is pending, the warp under the
        // character has worp_muki above 3, no DEF_KEY_MOVE input is held, and ply_next_talk_id
        // minus 1000 is not that warp's index. Otherwise it returns -1.
        if (app.now_worp_hit != 0) {
            return -1;
        }

        int po_worp = gctrl_worp_idx_search(app, num, x, y);
        worp = po_worp;
        if (po_worp >= 0) {
            if (app.worp_muki[worp] > 3 && (app.joy & DEF_KEY_MOVE) == 0
                    && app.ply_next_talk_id - 1000 != worp) {
                worp_flg = 0;
            }
        }

        return worp_flg;
    }

    private int gctrl_worp_idx_search(GameLib app, int num, short x, short y) {
        int i;

        // Tests box overlap between the character at x,y with its attribute size and each active
        // warp. The character's far edge is inclusive and the warp's far edge exclusive; the
        // highest matching index is returned.
        for (i = app.worp_chr_cnt - 1; i >= 0; i--) {
            if (app.worp_flg[i] != 0 && x + app.gchr_atr_size_x[num] >= app.worp_x[i] && x < (app.worp_x[i] + app.worp_atr_size_x[i])
                    && y + app.gchr_atr_size_y[num] >= app.worp_y[i] && y < (app.worp_y[i] + app.worp_atr_size_y[i])) {
                return i;
            }
        }

        return -1;
    }

    /* 指定キャラクター位置に移動ポイント座標上に人物が居るかをチェック
	戻り値	人物のキャラクター番号（０〜）
		-1:人がない */
    private int gctrl_chr_idx_search(GameLib app, int num, short x, short y, int mode) {
        return gctrl_chr_idx_search_sub(app, num, x, y, mode, 0);
    }


    private int gctrl_chr_idx_search_sub(GameLib app, int num, short x, short y, int mode, int sub) {
        int x1, y1, i, j, k, x2, y2;
        int center_x, center_y;
        int org_x, org_y, org_mode;
        int no_size_flg = 0;
        int no_worp_flg = 0;
        int sikaku_flg = 0;

        // The original arguments are kept for the retry call made with nudge flags further down.
        org_x = x;
        org_y = y;
        org_mode = mode;
        // x1,y1 is a probe point KEY_DIR_18 inside num's current position, used for type 2 and 9
        // targets.
        x1 = app.gchr_x[num] + KEY_DIR_18;
        y1 = app.gchr_y[num] + KEY_DIR_18;
        // Mode bit 128 turns the overlap test into a point test at x,y, and bit SYS_KEY_BUTTON_ON
        // skips the warp check. Both bits are removed before the scan direction is chosen.
        if ((mode & 128) != 0) {
            mode &= ~0x80;
            no_size_flg = 1;
        }
        if ((mode & SYS_KEY_BUTTON_ON) != 0) {
            mode &= ~SYS_KEY_BUTTON_ON;
            no_worp_flg = 1;
        }
        // Only the top-level call checks warps first. A hit sets worp_ret and returns
        // worp_chr_idx, or SYS_KEY_BUTTON_ON for type-1 characters.
        if (sub == 0 && no_worp_flg == 0) {
            k = gctrl_worp_hit_chk(app, num, x, y, 0);
            if (k >= 0) {
                if (app.gchr_char_type[num] == 1) {
                    k = SYS_KEY_BUTTON_ON;
                }
                app.worp_ret = 1;
                return k;
            }
        }
        // Mode 1 scans upward from 0; any other value scans downward from eveChrCnt-1.
        if (mode == 1) {
            k = 0;
            i = 1;
            j = app.eveChrCnt;
        } else { /* mode = 0 */
            k = app.eveChrCnt - 1;
            i = -1;
            j = -1;
        }
        x2 = x;
        y2 = y;
        if (no_size_flg == 0) {
            x2 += app.gchr_atr_size_x[num] - 1;
            y2 += app.gchr_atr_size_y[num] - 1;
        }
        center_x = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        center_y = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        // The sub bits move the probe one unit: 1 right, 2 left, 4 down, 8 up.
        if ((sub & 0x1) != 0) {
            x1++;
        } else if ((sub & 0x2) != 0) {
            x1--;
        }
        if ((sub & 0x4) != 0) {
            y1++;
        } else if ((sub & 0x8) != 0) {
            y1--;
        }

        do {
            // Candidates exclude num, ply_act_num, the warp character, dead characters and those
            // flagged KEY_DIR_20.
            if (k != num && k != app.ply_act_num && k != app.worp_chr_idx &&
                    gchr_chk_life(app, k) && (app.gchr_flg[k] & KEY_DIR_20) == 0) {
                // A move type 5 target is hit when num's center lies inside it.
                if (app.gchr_move_type[k] == 5) {
                    if (sub == 0 && center_x >= app.gchr_x[k] && center_x <= app.gchr_x[k] + (app.gchr_atr_size_x[k] - 1) && center_y >= app.gchr_y[k] && center_y <= app.gchr_y[k] + (app.gchr_atr_size_y[k] - 1)) {
                        return k;
                    }
                } else if (app.gchr_char_type[k] == 2 || app.gchr_char_type[k] == 9) {
                    // For searchers with an index below 2, the probe's distance from the target's
                    // center decides: strictly under half the size on both axes is a hit. Example:
                    // a width of 60 gives halfX 30, so a probe 29 off center hits and one 30 off
                    // does not.
                    if (num < 2) {
                        int halfX = app.gchr_atr_size_x[k] / 2;
                        int delX = app.gchr_x[k] + halfX;
                        int difX = delX = x1 - delX;
                        if (delX < 0) {
                            delX *= -1;
                        }
                        int halfY = app.gchr_atr_size_y[k] / 2;
                        int delY = app.gchr_y[k] + halfY;
                        int difY = delY = y1 - delY;
                        if (delY < 0) {
                            delY *= -1;
                        }
                        if (delX < halfX && delY < halfY) {
                            return k;
                        }
                        // If the probe lies exactly on the edge, the sign of the offset sets nudge
                        // bits pointing away from the center (a positive offset sets 1 or 4, a
                        // negative one 2 or 8). The search then reruns with the probe shifted one
                        // unit, and a different character found there is returned.
                        if (sub == 0) {
                            if (delX <= halfX && delY <= halfY) {
                                if (delX == halfX || delY == halfY) {
                                    if (delX == halfX && delY == halfY) {
                                        if (difX < 0) {
                                            sikaku_flg |= 2;
                                        } else {
                                            sikaku_flg |= 1;
                                        }
                                        if (difY < 0) {
                                            sikaku_flg |= 8;
                                        } else {
                                            sikaku_flg |= 4;
                                        }
                                    } else if (delX == halfX) {
                                        if (difX < 0) {
                                            sikaku_flg |= 2;
                                        } else {
                                            sikaku_flg |= 1;
                                        }
                                    } else if (difY < 0) {
                                        sikaku_flg |= 8;
                                    } else {
                                        sikaku_flg |= 4;
                                    }
                                }
                            }
                            if (sikaku_flg != 0 && sub == 0) {
                                // The rerun has a nonzero sub, so it skips warps and can only
                                // return through the strictly-inside type 2/9 test.
                                int di = gctrl_chr_idx_search_sub(app, num, (short)org_x, (short)org_y, org_mode, sikaku_flg);
                                if (di != -1 && di != k) {
                                    return di;
                                }
                                sikaku_flg = 0;
                            }
                        }
                    } else if (sub == 0 && x1 >= app.gchr_x[k] && x1 <= app.gchr_x[k] + (app.gchr_atr_size_x[k] - 1) && y1 >= app.gchr_y[k] && y1 <= app.gchr_y[k] + (app.gchr_atr_size_y[k] - 1)) {
                        return k;
                    }
                } else if (x <= app.gchr_x[k] + (app.gchr_atr_size_x[k] - 1) && x2 >= app.gchr_x[k] && y <= app.gchr_y[k] + (app.gchr_atr_size_y[k] - 1) && y2 >= app.gchr_y[k] && sub == 0) {
                    return k;
                }
            }

            // Because this is a do-while, the first index is tested before the end check.
            k += i;
        } while (k != j);

        return -1;
    }

    private int near_mst_get(GameLib app, short posX, short posY, int height, short disChk) {
        int i, j, dis;
        int disLen;
        // If any bit of KEY_DIR_4 is set in height, the height filter is turned off. Otherwise
        // height masked with KEY_DIR_3 must equal the monster's height for its current facing.
        int mask = height & KEY_DIR_4;
        height &= KEY_DIR_3;

        j = -1;
        // A positive disChk limits the search distance. A monster must be strictly closer than the
        // best so far, so on a tie the lower index is kept; -1 means none qualified.
        disLen = int.MaxValue;
        if (disChk > 0)
            disLen = disChk;

        // Candidates are live type-1 monsters from mst_idx_sta through mst_idx_max inclusive that
        // have hp above 0 and pass both scroll-area checks.
        for (i = app.mst_idx_sta; i <= app.mst_idx_max; i++) {
            if (gchr_chk_life(app, i)
                    && scroll_area_chk(app, app.gchr_x[i], app.gchr_y[i]) != 0
                    && chk_scr_area(app, i, app.gchr_x[i], app.gchr_y[i], 0, 0)
                    && app.gchr_hp[i] > 0
                    && app.gchr_char_type[i] == 1) {
                if (mask != 0 || app.gchr_height[i][(app.gchr_muki[i] & (3))] == height) {
                    // Distance is Manhattan, |dx| + |dy|. Example: offsets of 30 and -40 give 70.
                    dis = (app.gchr_x[i] - posX);
                    if (dis < 0) {
                        dis *= -1;
                    }
                    int Ydis = (app.gchr_y[i] - posY);
                    if (Ydis < 0) {
                        Ydis *= -1;
                    }
                    dis += Ydis;
                    if (disLen > dis) {
                        disLen = dis;
                        j = i;
                    }
                }
            }
        }
        return j;
    }
}
