public partial class gameSystem {

    /// <summary>
    /// Returns the local i, which is set to 0 and never changed.
    /// </summary>
    private int player_main_sub(GameLib app, int num) {
        int i = 0;

        return i;
    }

    /// <summary>
    /// Returns 1 when any of three sources grants top speed: sys_save[9] is nonzero, boots_chk
    /// reports the boots active, or the active boss-war item has a positive column 2 in
    /// bos_war_item_stat_tbl. The checks short-circuit, so boots_chk runs only when sys_save[9] is
    /// zero, and it can rewrite boots_time as a side effect.
    /// </summary>
    private int speed_max_chk(GameLib app) {

        int ret = 0;

        if( app.sys_save[9] != 0 ||
            boots_chk(app) ||
            (bos_war_item_spc_chk(app, 2) > 0)
        ){
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Per-call countdown that spends the per-character counter at scr_hensu[1416 + c] while the
    /// boots status is equipped. It does nothing at all while that counter is 0. A reload call and
    /// the later decrement calls form one cycle, so a status value of 3 loads 18 and costs one unit
    /// every 19 calls (1 reload plus 18 decrements).
    /// </summary>
    private void boots_ctrl(GameLib app) {
        // c picks the per-character slot; bos_war_item_get uses the same 1416 + c slot and caps it
        // at the value in 1418 + c.
        int c = app.scr_hensu[269 + app.plyIdx];
        if (app.scr_hensu[1416 + c] > 0) {
            int i = app.boots_time;
            if (i > 0) {
                // If the status check now returns 0, the timer is dropped to 0 and nothing is
                // charged, so the next call reloads from the current status.
                if (soubi_status_chk(app, app.plyIdx, 61440) == 0) {
                    i = 0;
                }
                else {
                    i--;
                    // The unit is charged only when the timer runs out and the active boss-war
                    // item has no column 2 value. While such an item is active the timer still
                    // runs down and reloads, but the counter is left untouched.
                    if ((i <= 0) && (bos_war_item_spc_chk(app, 2) == 0)) {
                        app.scr_hensu[1416 + c]--;
                        if (app.scr_hensu[1416 + c] < 0) {
                            app.scr_hensu[1416 + c] = 0;
                        }
                    }
                }
            }
            else {
                // Reload: six calls per status level. With a status of 0 this stores 0, so the
                // timer stays empty until the status returns.
                i = soubi_status_chk(app, app.plyIdx, 61440);
                i = i * 6;
            }
            app.boots_time = i;
        }
    }

    /// <summary>
    /// Read-mostly twin of boots_ctrl that also returns whether the boots effect is on. It performs
    /// the same reset and reload of boots_time as boots_ctrl but never decrements or charges.
    /// Because of that, calling it first can turn what would have been a reload call in boots_ctrl
    /// into a decrement call.
    /// </summary>
    private bool boots_chk(GameLib app) {

        bool ret = false;

        int a;
        int c = app.scr_hensu[269 + app.plyIdx];
        if (app.scr_hensu[1416 + c] > 0) {
            a = app.boots_time;
            if (a > 0) {
                if (soubi_status_chk(app, app.plyIdx, 61440) == 0) {
                    a = 0;
                }
            }
            else {
                a = soubi_status_chk(app, app.plyIdx, 61440);
                a = a * 6;
            }
            app.boots_time = a;
            // Special flag 8 from chk_ply_spc keeps the effect on even with an empty timer, but
            // only while the counter at 1416 + c is above 0.
            if (a > 0 || chk_ply_spc(app, app.plyIdx, 8) != 0) {
                ret = true;
            }
        }

        if(ret){
            // While scr_msg_wait is 3 or the script lock is held the effect reports off, matching
            // the pause rule in bos_war_item_ctrl_now.
            if (app.scr_msg_wait == 3 ||	Scr_lock_chk(app)) {
                ret = false;
            }
        }

        return ret;
    }

    /// <summary>
    /// Spike effect check that charges its cost up front rather than per tick. When no spike timer
    /// runs, the cost is status * 5 taken from the counter at 1416 + c, and the same number becomes
    /// the timer. For example, a status of 2 with a counter of 25 costs 10, leaves 15, and starts a
    /// timer of 10. That timer is already 9 when this call returns, because the countdown below
    /// runs in the same call.
    /// </summary>
    private bool spike_chk(GameLib app) {

        bool ret = false;

        int a;
        int c = app.scr_hensu[269 + app.plyIdx];

        if (app.spike_time == 0) {
            a = soubi_status_chk(app, app.plyIdx, 53248);
            if (a > 0) {
                a = a * 5;
				// If the counter cannot cover the full cost, nothing is taken and the timer stays
				// 0, so activation is retried on every call. With a counter of 7 and a cost of 10,
				// nothing is charged.
				if(app.scr_hensu[1416 + c] < a){
					a = 0;
				}
                app.scr_hensu[1416 + c] -= (short)a;
                if (app.scr_hensu[1416 + c] < 0) {
                    app.scr_hensu[1416 + c] = 0;
                }
            }
            app.spike_time = a;
        }
        else {
            // A timer that was already running on entry makes the result true regardless of the
            // countdown below.
            ret = true;
        }

        a = app.spike_time;
        if (a > 0) {
            // With the status gone, only the local a is cleared; spike_time keeps its value and is
            // not decremented on this call.
            if (soubi_status_chk(app, app.plyIdx, 53248) == 0) {
                a = 0;
            }
            else {
                a--;
                app.spike_time = a;
            }
        }

        // Special flag 6 keeps the effect on without a timer and without any charge.
        if (a > 0 || chk_ply_spc(app, app.plyIdx, 6) != 0) {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Re-issues a movement key for the slide state from the remembered joystick input or the
    /// character's facing. It runs only while worpWalkOld is not positive, so the walk-in that
    /// gctrl_chara_worp starts by setting worpWalk and worpWalkOld to 4 suppresses it. not_srip_cnt
    /// is cleared on every call either way.
    /// </summary>
    private void srip_spc_key_set(GameLib app) {
        app.not_srip_cnt = 0;

        if (app.worpWalkOld <= 0) {
            long dir = 0;
            // Maps gchr_move_muki to key bits. Codes 0 to 3 give the single bits 64, 1, 128 and 8.
            // Each diagonal is the OR of two of them: 4 = 64|1, 5 = 128|1, 6 = 128|8, 7 = 64|8.
            // This matches the direction codes that move_muki_get2 returns. Code 127, or any
            // unlisted code, leaves dir at 0.
            switch(app.gchr_move_muki[app.plyIdx]) {
            case 127:
                break;
            case 0:
                dir = 64;
                break;
            case 1:
                dir = 1;
                break;
            case 2:
                dir = 128;
                break;
            case 3:
                dir = 8;
                break;
            case 4:
                dir = 65;
                break;
            case 5:
                dir = 129;
                break;
            case 6:
                dir = 136;
                break;
            case 7:
                dir = 72;
                break;
            }

            // Priority order: movement bits already in joy_memo win first. Next come the live
            // joy_chk bits. The facing-derived dir is used only when joySripKey still holds
            // movement bits. Each path that sets a key clears joySripKey, so the facing fallback
            // fires at most once per held slide key.
            if (app.joy_memo != -1) {
                if ((app.joy_memo & DEF_KEY_MOVE) != 0) {
                    spc_key_set(app, (app.joy_memo & DEF_KEY_MOVE), 8, 1);
                    app.joySripKey = 0;
                } else if (dir != 0) {
                    if (((app.joy_chk & DEF_KEY_MOVE) != 0) || ((app.joySripKey & DEF_KEY_MOVE) != 0)) {
                        if ((app.joy_chk & DEF_KEY_MOVE) != 0) {
                            spc_key_set(app, (app.joy_chk & DEF_KEY_MOVE), 8, 1);
                            app.joy = app.joy_chk;
                            app.joySripKey = 0;
                        } else {
                            spc_key_set(app, (dir & DEF_KEY_MOVE), 8, 1);
                            app.joy = dir;
                            app.joySripKey = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps the character's position to a multiple of spd, capped at KEY_DIR_3, and resyncs the
    /// fine position. spd must be nonzero. Because C# % keeps the sign, positions round toward
    /// zero. For example, x = 125 with spd 8 gives a remainder of 5 and ends at 120, and x = -3
    /// ends at 0.
    /// </summary>
    private void ply_pos_correct(GameLib app, int num, int spd) {
        int plus_x;
        int plus_y;
        if (spd > KEY_DIR_3) {
            spd = KEY_DIR_3;
        }

        plus_x = app.gchr_x[num] % spd;
        plus_y = app.gchr_y[num] % spd;

        if (plus_x != 0) {
            // The remainder comes from gchr_x but is subtracted from gchr_object_x, and the result
            // is written to both. The snap lands on a multiple only when the two start equal. The
            // fine position is kept at 65536 units per unit of gchr_x.
            app.gchr_x[num] = app.gchr_object_x[num] -= (short)plus_x;
            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
        }
        if (plus_y != 0) {
            app.gchr_y[num] = app.gchr_object_y[num] -= (short)plus_y;
            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
        }
    }

    /// <summary>
    /// Returns the side from which chkNum lies relative to num, using the same 0 to 3 codes as
    /// move_muki_get, or -1. The test uses num's current box (gchr_x/y) against chkNum's object box
    /// and centre. For example, num at x 100 with width 48 spans 100 to 147, and chkNum at object_x
    /// 110 with width 24 has its centre at 122, inside that span. With num at y 200 and chkNum
    /// spanning y 150 to 189, num is past chkNum's bottom edge, so the result is 1.
    /// </summary>
    private sbyte line_hit_chk(GameLib app, int num, int chkNum) {

        int x2 = app.gchr_atr_size_x[num] - 1;
        int y2 = app.gchr_atr_size_y[num] - 1;
        int c_pos_x = app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] / 2;
        int c_pos_y = app.gchr_object_y[chkNum] + app.gchr_atr_size_y[chkNum] / 2;

        // The vertical test is tried only when chkNum's centre x falls inside num's x span. In
        // that case an overlap along y returns -1 without trying the horizontal branch.
        if ((app.gchr_x[num] <= c_pos_x) && ((app.gchr_x[num] + x2) >= c_pos_x)) {
            if (app.gchr_y[num] >= (app.gchr_object_y[chkNum] + (app.gchr_atr_size_y[chkNum] - 1))) {
                return (sbyte)1;
            }
            if ((app.gchr_y[num] + y2) <= app.gchr_object_y[chkNum]) {
                return (sbyte)3;
            }
        }
        else if ((app.gchr_y[num] <= c_pos_y) && ((app.gchr_y[num] + y2) >= c_pos_y)) {
            if (app.gchr_x[num] >= (app.gchr_object_x[chkNum] + app.gchr_atr_size_x[chkNum] - 1)) {
                return (sbyte)2;
            }
            if ((app.gchr_x[num] + x2) <= app.gchr_object_x[chkNum]) {
                return (sbyte)0;
            }
        }

        return (sbyte)-1;
    }

    /// <summary>
    /// Four-way direction from src toward dst, chosen by the longer axis. Equal distances,
    /// including zero, count as horizontal, so identical points return 0. For example, src (0,0)
    /// and dst (-5,3) give |dx| 5 against |dy| 3, which is horizontal with dstX &lt; srcX, so the
    /// result is 2. The differences are computed in short, so they wrap when the coordinates are
    /// more than 32767 apart.
    /// </summary>
    private sbyte move_muki_get(GameLib app,short srcX, short srcY, short dstX, short dstY) {
        sbyte muki;
        short distX = (short)(dstX - srcX);
        short distY = (short)(dstY - srcY);

        if (distX < 0) {
            distX *= -1;
        }
        if (distY < 0) {
            distY *= -1;
        }
        if (distX < distY) {
            if (dstY > srcY) {
                muki = 3;
            }
            else {
                muki = 1;
            }
        }
        else if (dstX < srcX) {
            muki = 2;
        }
        else {
            muki = 0;
        }

        return muki;
    }

    /// <summary>
    /// Eight-way variant: any nonzero offset on both axes yields a diagonal, however lopsided. For
    /// example, src (0,0) and dst (10,-1) gives 4. Only a pure horizontal or vertical offset falls
    /// through to the four-way rules of move_muki_get.
    /// </summary>
    private sbyte move_muki_get2(GameLib app, short srcX, short srcY, short dstX, short dstY) {
        sbyte muki;
        short distX = (short)(dstX - srcX);
        short distY = (short)(dstY - srcY);
        if (distX < 0) {
            distX *= -1;
        }
        if (distY < 0) {
            distY *= -1;
        }

        if ((distX != 0) && (distY != 0))
        {
            if (dstY > srcY)
            {
                if (dstX < srcX)
                {
                    muki = 6;
                }
                else
                {
                    muki = 7;
                }
            }
            else if (dstX < srcX)
            {
                muki = 5;
            }
            else
            {
                muki = 4;
            }
        }
        else if (distX < distY)
        {
            if (dstY > srcY)
            {
                muki = 3;
            }
            else
            {
                muki = 1;
            }
        }
        else if (dstX < srcX)
        {
            muki = 2;
        }
        else
        {
            muki = 0;
        }

        return muki;
    }

    /// <summary>
    /// Decides where character num goes after a fall or warp. It first looks up the fall area under
    /// the character's 60-unit cell. When the matching fall_worp_tbl row carries parameters, they
    /// are stored in makParCnt and makParDat and a request is queued. Otherwise the character is
    /// returned to a saved or spawn point. A player-type character returned this way loses 5% of
    /// the value at 1414 (the cap bos_war_item_get uses for HP) and is then moved through
    /// gctrl_chara_worp, either immediately or, for the active player, deferred via worpPos*.
    /// </summary>
    private void worp_pos_para_set(GameLib app, int num) {

        int ix;
        int iy;
        int work;
        int hit = 0;
        int tpos;
        int i = 0;
        int firstflg;

        // Characters 0 and 1 with a negative slot at scr_hensu[269 + num] are skipped entirely.
        if (num < 2 && app.scr_hensu[269 + num] < 0) {
            return;
        }
        if (num == app.old_ply_act_num) {
            app.old_ply_act_num = -1;
        }
        // For example, a position of (250,130) falls in cell (4,2).
        ix = app.gchr_x[num] / 60;
        iy = app.gchr_y[num] / 60;
        // Packs the low 6 bits of scr_hensu[299] above the 2 bits of scr_hensu[300]. This is the
        // same layout used below to split column 4 of fall_worp_tbl.
        work = (((app.scr_hensu[299] & 63) << 2) | app.scr_hensu[300]);
        // The table ends with a row whose column 0 is -1. The rows before it are counted so the
        // search below stops there.
        for (; fall_area_tbl[i][0] != -1; i++){}//ここで総数を数える

        // Takes the first row whose column 4 equals work, whose column 5 is 0, and whose inclusive
        // cell rectangle (columns 0 and 1 to columns 2 and 3) contains (ix, iy). If no row
        // matches, tpos equals the sentinel index. fall_worp_tbl is then read at that index, so it
        // needs a row there.
        for (tpos = 0; tpos < i; tpos++) {
            if (((work == fall_area_tbl[tpos][4]) && (ix >= fall_area_tbl[tpos][0]))
                    && ((iy >= fall_area_tbl[tpos][1]) && (ix <= fall_area_tbl[tpos][2]))
                    && ((iy <= fall_area_tbl[tpos][3]) && (fall_area_tbl[tpos][5] == 0))) {
                break;
            }
        }

        app.makParCnt = fall_worp_tbl[tpos][0];
        // A pending scr_hensu[1397] is consumed here. It clears bit 2 of scr_hensu[1394] unless
        // bit 64 is set, and marks this fall so mst_lok_fall is set later.
        if (app.scr_hensu[1397] != 0) {
            app.scr_hensu[1397] = 0;
            if ((app.scr_hensu[1394] & 64) == 0) {
                app.scr_hensu[1394] &= ~2;
            }
            hit = 1;
        }
        if (app.makParCnt > 0) {
            for (firstflg = 0; firstflg < 3; firstflg++) {
                app.makParDat[firstflg] = fall_worp_tbl[tpos][firstflg + 1];
            }
            // A count above 3 means column 4 holds two packed values: bits 2 to 7 go to
            // makParDat[3] and the low 2 bits to makParDat[4]. For example, 46 splits into 11 and
            // 2. The count is then fixed at 5. firstflg is still 3 from the loop above.
            if (app.makParCnt > 3) {
                int wk;
                int wk1;
                int wk2;
                wk = fall_worp_tbl[tpos][firstflg + 1];
                wk1 = (wk & 3);
                wk2 = (wk >> 2) & 63;
                app.makParDat[firstflg] = wk2;
                app.makParDat[firstflg + 1] = wk1;
                app.makParCnt = 5;
            }
            if (app.gchr_char_type[num] == 0) {
                if ((app.scr_hensu[1394] & 8) != 0) {
                    app.gchr_flg[app.ply_act_num] |= 16;
                    lift_chr_flg_set(app, app.old_ply_act_num);
                    app.old_ply_act_num = -1;
                }
                // Writes the scr_hensu[3]/[0] pair, the same pair that the event check and the
                // item pickup use to queue a request, here with code 46 and the character in
                // scr_hensu[11].
                app.scr_hensu[11] = (short)num;
                app.scr_hensu[3] = 46;
                app.scr_hensu[0] = 1;
                if (hit != 0) {
                    app.mst_lok_fall = 1;
                }
            }
            else {
                app.gchr_flg[num] |= 16;
                lift_chr_flg_set(app, num);
            }
        }
        else {
            app.ply_ent_flg = 0;
            ix = app.gchr_make_x[num];
            iy = app.gchr_make_y[num];
            // ply_ent_flg 3 makes gctrl_chara_worp record the arrival point again. The saved point
            // comes from scr_hensu[1426/1428 + num], which gctrl_chara_worp fills on earlier
            // warps.
            if (app.gchr_char_type[num] == 0) {
                app.ply_ent_flg = 3;
                ix = app.scr_hensu[1426 + num];
                iy = app.scr_hensu[1428 + num];
                int dam = 0;
                int tnum = app.scr_hensu[269 + num];
                if ((tnum >= 0) && (tnum < 2)) {
                    // The penalty is 5% of the cap value, truncated. For example, 340 costs 17. HP
                    // is then floored at 1, so a fall never drops HP below 1.
                    dam = app.scr_hensu[1414 + tnum] * 5 / 100;
                }
                app.gchr_hp[num] -= (short)dam;
                if (app.gchr_hp[num] <= 0) {
                    app.gchr_hp[num] = 1;
                }

                // With bit 128 of scr_hensu[1394] set, the other of the two characters ((num + 1)
                // & 1) pays the same penalty from its own slot.
                if ((app.scr_hensu[1394] & 128) != 0) {
                    int subNum = (num + 1) & 1;
                    tnum = app.scr_hensu[269 + subNum];
                    if ((tnum >= 0) && (tnum < 2)) {
                        dam = app.scr_hensu[1414 + tnum] * 5 / 100;
                        app.gchr_hp[subNum] -= (short)dam;
                        if (app.gchr_hp[subNum] <= 0) {
                            app.gchr_hp[subNum] = 1;
                        }
                    }
                }

                app.cptDrw |= 2;
                // For the active player the move is deferred. The target is stored in worpPosX/Y,
                // worpMuki and worpMap, and scr_hensu[6] is set to 6. Other characters are moved
                // immediately.
                if (num == app.plyIdx) {
                    app.worpPosX = ix;
                    app.worpPosY = iy;
                    app.worpMuki = (sbyte)app.gchr_muki[num];
                    app.worpMap = (short)app.scr_hensu[1424 + app.plyIdx];
                    app.scr_hensu[6] = 6;
                    app.local_map_jmp = -1;
                }
                else {
                    gctrl_chara_worp(app, num, (short)ix, (short)iy, app.gchr_muki[num]);
                }
            }
            else {
                gctrl_chara_worp(app, num, (short)ix, (short)iy, app.gchr_muki[num]);
            }

            sp_chr_hensu_set(app, num);
        }
    }

    /// <summary>
    /// Places character num at (chipx, chipy) facing muki and resets the scroll and transient state
    /// around it. For characters 0 and 1 it also keeps the saved return points: positions in
    /// scr_hensu[1426/1428 + n] and facings packed in scr_hensu[1613], low byte for character 0 and
    /// high byte for character 1. When bit 2048 of scr_hensu[1394] is set, the saved point
    /// overrides the requested one. ply_ent_flg is consumed here and always ends at 0.
    /// </summary>
    private void gctrl_chara_worp(GameLib app, int num, short chipx, short chipy, short muki) {

        if (num == app.plyIdx) {
            app.ms_lock_cnt = 0;
            fukidasi_ctrl(app, -1);
        }
        if (num < 2) {
            app.ply_dam[num] = 0;
            app.old_speed = -1;
            if (num == app.plyIdx) {
                app.first_suberi_flg = 0;
            }
            app.chr_ptn_lock_wait[num] = 0;
        }
        app.scr_hensu[1394] &= ~32;
        app.next_sroll_init = 2;
        // -9999 marks the scroll origin as unset, so it is recomputed from scratch rather than
        // eased from the old position.
        app.scr_x = app.scr_y = -9999;
        app.add_scr_x = app.add_scr_y = 0;
        // Only the low byte of muki is kept, since it is stored into one byte of scr_hensu[1613].
        muki &= 255;
        if (num == app.plyIdx) {
            spc_key_init(app);
        }
        app.gchr_x[num] = app.gchr_object_x[num] = chipx;
        app.gchr_y[num] = app.gchr_object_y[num] = chipy;

        if (num < 2) {
            app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
            app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            // The record happens only for ply_ent_flg of 2 or more; flag 1 is handled further
            // down. For example, with scr_hensu[1613] = 0x0302, recording facing 1 for character 1
            // keeps the low byte 0x02 and gives 0x0102.
            if ((app.scr_hensu[1394] & 2048) == 0) {
                if (app.ply_ent_flg >= 2) {
                    app.scr_hensu[1426 + num] = chipx;
                    app.scr_hensu[1428 + num] = chipy;
                    if (num == 0) {
                        app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 65280) | (muki & 255));
                    }
                    else {
                        app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 255) | ((muki & 255) << 8));
                    }

                    // With bit 2 of scr_hensu[1394] clear, the partner's return point is recorded
                    // too. By default it is the same spot and facing. worpMukiSub and
                    // worpPosXSub/YSub override it when they are not -1, and each is reset to -1
                    // after use. num is flipped to the partner and flipped back, so later code
                    // sees the original index. Only the record changes; the partner is not moved.
                    if ((num == app.plyIdx) && ((app.scr_hensu[1394] & 2) == 0)) {
                        int wmuki = muki;
                        int wposx = chipx;
                        int wposy = chipy;
                        if (app.worpMukiSub != -1) {
                            wmuki = app.worpMukiSub;
                            app.worpMukiSub = -1;
                        }
                        if (app.worpPosXSub != -1) {
                            wposx = app.worpPosXSub;
                            wposy = app.worpPosYSub;
                            app.worpPosXSub = app.worpPosYSub = -1;
                        }
                        num = (num + 1) & 1;
                        app.scr_hensu[1426 + num] = (short)wposx;
                        app.scr_hensu[1428 + num] = (short)wposy;
                        if (num == 0) {
                            app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 65280) | (wmuki & 255));
                        }
                        else {
                            app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 255) | ((wmuki & 255) << 8));
                        }
                        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wmuki;
                        num = (num + 1) & 1;
                    }
                }
            } else if (num != app.ply_sub_num || (app.scr_hensu[1394] & 2) == 0) {
                // Saved-point mode: the requested target is discarded and the character is put
                // back at its recorded position and facing. This is skipped for ply_sub_num while
                // bit 2 is set.
                app.gchr_x[num] = app.gchr_object_x[num] = chipx = app.scr_hensu[1426 + num];
                app.gchr_y[num] = app.gchr_object_y[num] = chipy = app.scr_hensu[1428 + num];
                if (num == 0) {
                    muki = (short) ((app.scr_hensu[1613] & 255));
                }
                else {
                    muki = (short)((app.scr_hensu[1613] >> 8) & 255);
                }
            }
        }
        int tnum;
        if (app.ply_ent_flg > 0) {
            if (num == app.plyIdx) {
                // Starts a 4-step walk-in unless bits 2048 or 128 of scr_hensu[1394] are set. This
                // non-zero worpWalkOld also keeps srip_spc_key_set from running.
                if (app.ply_ent_flg <= 2) {
                    if ((app.scr_hensu[1394] & 2176) == 0) {
                        app.worpWalk = app.worpWalkOld = (sbyte)4;
                    }
                }

                // Flag 1 repeats the return-point record, including the partner, and then calls
                // ply_buf_chg with the arrival point.
                if(app.ply_ent_flg < 2 ){
                    if (num == app.plyIdx) {
                        if ((app.scr_hensu[1394] & 2048) == 0) {
                            app.scr_hensu[1426 + num] = chipx;
                            app.scr_hensu[1428 + num] = chipy;
                            if (num == 0) {
                                app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 65280) | (muki & 255));
                            }
                            else {
                                app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 255) | ((muki & 255) << 8));
                            }

                            if ((app.scr_hensu[1394] & 2) == 0) {
                                int wmuki = muki;
                                int wposx = chipx;
                                int wposy = chipy;
                                if (app.worpMukiSub != -1) {
                                    wmuki = app.worpMukiSub;
                                    app.worpMukiSub = -1;
                                }
                                if (app.worpPosXSub != -1) {
                                    wposx = app.worpPosXSub;
                                    wposy = app.worpPosYSub;
                                    app.worpPosXSub = app.worpPosYSub = -1;
                                }
                                num = (num + 1) & 1;
                                app.scr_hensu[1426 + num] = (short)wposx;
                                app.scr_hensu[1428 + num] = (short)wposy;
                                if (num == 0) {
                                    app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 65280) | (wmuki & 255));
                                }
                                else {
                                    app.scr_hensu[1613] = (short)((app.scr_hensu[1613] & 255) | ((wmuki & 255) << 8));
                                }
                                app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)wmuki;
                                num = (num +  1) & 1;
                            }
                        }

                        ply_buf_chg(app, chipx, chipy, 0);
                    }
                }
            }

            app.ply_ent_flg = 0;
        }

        app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)muki;
        chr_height_set(app, num);
        // Only for the character in scr_hensu[1395]. When scr_hensu[290] is set the view passes
        // through the partner first. The view change for num comes last, so num ends up as the
        // viewed character.
        if (num == app.scr_hensu[1395]) {
            if (app.scr_hensu[290] != 0) {
                app.scr_now_x = app.gchr_x[(num + 1) & 1];
                app.scr_now_y = app.gchr_y[(num + 1) & 1];
                gctrl_char_view_change(app, (num + 1) & 1);
            }
            app.scr_now_x = app.gchr_x[num];
            app.scr_now_y = app.gchr_y[num];
            gctrl_char_view_change(app, num);
            app.player_walk_end_flg = app.player_walk_end_flg_bk;
            app.player_walk_end_flg_bk = 0;
            app.map_rewrite_flg = 1;
            app.view_char = -1;
            app.scr_flg[KEY_DIR_1] = 0;
            app.flo_ply_sub_flg = 0;
            app.ply_slw_cnt[0] = app.ply_slw_cnt[1] = 0;
            // Only a positive mag_atk_cnt is cleared; negative values are kept.
            if (app.mag_atk_cnt > 0) {
                app.mag_atk_cnt = 0;
            }
            app.cptDrw |= 2;
            if (app.ply_efe_num == 5) {
                app.worpWalk = app.worpWalkOld = (sbyte)0;
            }
            if (app.scr_flg[KEY_DIR_5] != 0) {
                app.scr_flg[KEY_DIR_5] = 0;
            }
            // Type 1 characters with flag bit 1 are put back at their spawn points, unless
            // scr_flg[KEY_DIR_3] is set.
            tnum = app.eveChrCnt - 1;
            while (tnum >= 0) {
                if ((app.gchr_char_type[tnum] == 1) && app.scr_flg[KEY_DIR_3] == 0 && (app.gchr_flg[tnum] & 1) != 0) {
                    app.gchr_x[tnum] = app.gchr_object_x[tnum] = app.gchr_make_x[tnum];
                    app.gchr_y[tnum] = app.gchr_object_y[tnum] = app.gchr_make_y[tnum];
                    chr_height_set(app, tnum);
                }
                tnum--;
            }
            for (tnum = 0; tnum < 1; tnum++) {
                app.tama_flg[tnum] = 0;
            }
        }
        if (num == 0) {
            if (app.scr_hensu[1395] == 0) {
                app.ply_efe_num = app.ply_efe_cnt = (sbyte)-1;
                app.gchr_flg[num] &= ~524288;
            }
            // A character saved in old_ply_act_num is restored as ply_act_num, and bit 8 of
            // scr_hensu[1394] is set. old_ply_act_num is then -1 for the checks below.
            if (app.old_ply_act_num != -1) {
                app.scr_hensu[1394] |= 8;
                app.ply_act_num = app.old_ply_act_num;
                app.old_ply_act_num = -1;
            }
            if ((app.scr_hensu[1394] & 12) != 0) {
                if (app.ply_act_num > 0) {
                    // The carried character is placed so that its bottom row sits 8 below
                    // character 0's y. For example, y 300 with a height of 40 gives 269, whose
                    // bottom row is 308. Unless its index is 1, it faces code 3.
                    chipy = (short)(app.gchr_y[num] + 8 - (app.gchr_atr_size_y[app.ply_act_num] - 1));
                    app.gchr_x[app.ply_act_num] = app.gchr_object_x[app.ply_act_num] = chipx;
                    app.gchr_y[app.ply_act_num] = app.gchr_object_y[app.ply_act_num] = chipy;
                    if (app.ply_act_num != 1) {
                        muki = 3;
                    }
                    app.gchr_muki[app.ply_act_num] = app.gchr_move_muki[app.ply_act_num] = (sbyte)muki;
                    if (app.ply_act_num < 2) {
                        app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
                        app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
                        app.ply_fmov_muki[app.ply_act_num] = app.gchr_muki[app.ply_act_num];
                    }
                } else if (app.old_ply_act_num == -1) {
                    // With nothing carried, the carry bits 4 and 8 and bit 1024 of scr_hensu[1394]
                    // are cleared (1036 = 1024 + 8 + 4).
                    app.scr_hensu[1394] &= ~1036;
                } else {
                    app.scr_hensu[1394] |= 8;
                    app.ply_act_num = app.old_ply_act_num;
                    app.old_ply_act_num = -1;
                }
            }
        }
        if (app.draw_fall_line != 0) {
            app.draw_fall_line = 0;
            app.draw_chr_zoom = 100;
            app.chr_eve_num = app.chr_eve_num_sub = app.chr_eve_fal_siz = -1;
            if (num < 2) {
                app.draw_fall_line_fall[num] = 0;
                app.draw_chr_zoom_fall[num] = 100;
            }
        }
        // now_chr_worp_flg is set on every call; nothing here clears it.
        app.now_chr_worp_flg = 1;
        if (num == app.plyIdx) {
            map_top_obj_chk(app);
        }
    }

    /// <summary>
    /// Scans characters from the highest index down, skipping num, any that are off the screen
    /// area, not alive, or flagged 32. It returns the first one whose distance from (x, y) is under
    /// num's width minus 16, or -1 when none is close. For example, a width of 48 gives a threshold
    /// of 32. A width of 16 or less leaves no threshold.
    /// </summary>
    private int chr_touch_chk(GameLib app,int num, short x,short y) {

        int tempnum = app.eveChrCnt - 1;
        while (tempnum >= 0) {
            if(tempnum == num) {
                tempnum--;
                continue;
            }
            if (chk_scr_area(app, tempnum, (int)app.gchr_x[tempnum], (int)app.gchr_y[tempnum], 0, 0) &&
                   gchr_chk_life(app, tempnum) &&
                   (app.gchr_flg[tempnum] & 32) == 0)
            {
                int dist = sub_dis_get_light(app, x, y, app.gchr_x[tempnum], app.gchr_y[tempnum]);
                if (dist < app.gchr_atr_size_x[num] - 16)
                {
                    break;
                }
            }
            tempnum--;
        }

        return tempnum;
    }

    /// <summary>
    /// Ends num's scripted move loop by jumping its index to the end of the path. It also syncs the
    /// object position, and for characters 0 and 1 the fine position, to where the character stands
    /// now. move_lop_chr is cleared globally. Nothing happens when num has no move entry.
    /// </summary>
    private void move_lop_end_set(GameLib app, int num) {
        int i = move_chr_chk(app, num);
        if (i >= 0) {
            app.move_pos_idx[i] = app.move_pos_cnt[i];
            app.gchr_object_x[num] = app.gchr_x[num];
            app.gchr_object_y[num] = app.gchr_y[num];
            app.move_lop_flg[i] = 0;
            app.move_lop_chr = -1;
            if (num < 2) {
                app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
                app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
            }
        }	
    }

    /// <summary>
    /// Mode 0 starts the found event. Callers of the sub method with another mode only test.
    /// </summary>
    private bool gctrl_Scr_event_go_chk(GameLib app, short ev_num) {
        return gctrl_Scr_event_go_chk_sub(app, ev_num, (sbyte)0);
    }

    /// <summary>
    /// Looks up the script action for event character ev_num and, in mode 0, starts it. The lookup
    /// runs only when no event is running (scr_flg[KEY_DIR_24]), no request is pending in
    /// scr_hensu[3], flag bit 536870912 is clear, and the character type is not 1. Returns true
    /// when a runnable action with a nonzero code was found.
    /// </summary>
    private bool gctrl_Scr_event_go_chk_sub(GameLib app, short ev_num, sbyte mode) {
        bool ret = false;
        int tpos;
        int t;
        int go_chk_flg;

        // scr_move_flg is set even when the checks fail.
        app.scr_move_flg = 4;
        if ((app.gchr_flg[ev_num] & 536870912) == 0 &&
                app.scr_flg[KEY_DIR_24] == 0 &&
                app.scr_hensu[3] == 0 &&
                app.gchr_char_type[ev_num] != 1)
        {
            // These writes feed the lookup and happen in every mode, even if nothing is found.
            app.scr_hensu[2] = app.scr_hensu[15];
            app.scr_hensu[10] = ev_num;
            app.scr_hensu[1408 + app.plyIdx] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[1410 + app.plyIdx] = app.gchr_object_y[app.plyIdx];
            tpos = scr_action_chk_sub(app, app.scr_label[app.scr_hensu[15]], tbl_make_base[1] , tbl_make_makFlg[1], mode);
            if (tpos >= 0) {
                t = get_byte_code(app, tpos + 1);
                // The byte after the found position is the action code. Code 0 means nothing to
                // run. Code 22 also needs eve_msg_go_chk to pass.
                if (t != 0) { 
                    go_chk_flg = 1;
                    if (t == 22) {
                        if (!eve_msg_go_chk(app)) {
                            go_chk_flg = 0;
                        }
                    }
                    if (go_chk_flg == 1) {
                        // Code 4 drops any parameters left by worp_pos_para_set unless set_par_flg
                        // is set. This also happens in test mode.
                        if (t == 4 && app.set_par_flg == 0) {
                            app.makParCnt = 0;
                        }
                        // Committing marks an event as running and queues the code in scr_hensu[3]
                        // with mode 2. These are the same two values the entry checks reject, so a
                        // second call cannot start another event.
                        if (mode == 0) {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)t;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_24] = 1;
                            app.scr_hensu[1398] = (short)app.plyIdx;
                            scr_eve_move_suikomi_init(app);
                            app.scr_msg_next_cnt = 0;
                        }
                        ret = true;
                    }
                }
            }

        }

        return ret;
    }

    /// <summary>
    /// Pickup test for item slot num. The point 12 units into the item must lie inside the player's
    /// box, both edges inclusive. On a hit the pickup sound is requested and itemDspCnt[num] is
    /// cleared.
    /// </summary>
    private void ply_getItem_chk(GameLib app, int num, int x, int y, int item)
    {
        x += 12;
        y += 12;
        if (x >= app.gchr_x[app.plyIdx] && x <= (app.gchr_x[app.plyIdx] + app.gchr_atr_size_x[app.plyIdx]) && y >= app.gchr_y[app.plyIdx] && y <= (app.gchr_y[app.plyIdx] + app.gchr_atr_size_y[app.plyIdx]))
        {
            // Bit 16384 marks a boss-war item. Its index is the low 12 bits, so 16386 gives item
            // 2.
            if ((item & 16384) != 0)
            {
                item &= 4095;
                bos_war_item_get(app, item);
                snd_req_sub(app, 12, 1);
                app.itemDspCnt[num] = 0;
                return;
            }
            int tpos;
            // Bit 16 in column 0 of item_dat_tbl skips item_chk and the request 59 and only clears
            // selUse.
            int dat = item_dat_tbl[item][0];
            if ((dat & 16) != 0)
            {
                tpos = item_dat_tbl[item][2];
                app.selUse = 0;
            }
            else
            {
                item_chk(app, item, 1);
                app.scr_hensu[3] = 59;
                app.scr_hensu[0] = 1;
            }
            snd_req_sub(app, 12, 1);
            app.itemDspCnt[num] = 0;
        }
    }

    /// <summary>
    /// A number of -1 means no active item; bos_war_item_spc_chk treats any index outside 0 to 4 as
    /// none.
    /// </summary>
    private void bos_war_item_init(GameLib app) {

        app.bosWarItemGetNum = -1;
        app.bosWarItemGetTim = 0;
        app.bosWarItemGetTimMax = 0;
    }

    /// <summary>
    /// Applies boss-war item item from bos_war_item_stat_tbl. Column 9 is the effect time, column 7
    /// a percent heal of HP, and column 8 a percent change of the slot at 1416, where a negative
    /// value drains. Only the active player is affected, and only when its slot at scr_hensu[269 +
    /// plyIdx] is 0 or 1.
    /// </summary>
    private void bos_war_item_get(GameLib app,int item) {

        // An item with no time cancels any item still active.
        int tim = bos_war_item_stat_tbl[item][9];
        if (tim > 0) {
            app.bosWarItemGetNum = (short) item;
            app.bosWarItemGetTim = app.bosWarItemGetTimMax = (short) tim;
        }
        else {
            bos_war_item_init(app);
        }

        int power = bos_war_item_stat_tbl[item][7];
        if (power != 0) {
            if (power > 0) {
                int ryo = 0;
                int tpow = power;
                int pt = app.plyIdx;
                int scr_work = app.scr_hensu[269 + pt];
                int hpOrg, organhp;
                // HP heals by a percent of the cap at 1414 and is capped. For example, a cap of
                // 200, HP 150 and 30% gives 60, which is cut to 50, ending at 200. HP at or above
                // the cap changes nothing and plays no sound. The new HP is also copied to
                // scr_hensu[1412 + slot]. A negative column 7 has no effect.
                if ((scr_work >= 0) && (scr_work < 2)) {
                    short maxhp = app.scr_hensu[1414 + scr_work];
                    hpOrg = maxhp;
                    power = maxhp;
                    if (app.gchr_hp[pt] < hpOrg) {
                        power = power * tpow / 100;
                        organhp = app.gchr_hp[pt];
                        if (organhp + power > hpOrg) {
                            power = hpOrg - organhp;
                        }
                        organhp += power;
                        app.gchr_hp[pt] = (short)organhp;
                        app.scr_hensu[1412 + scr_work] = app.gchr_hp[pt];
                        ryo = 1;
                    }
                }
                if (ryo != 0) {
                    snd_req_sub(app,22,1);
                }
            }
        }

        power = bos_war_item_stat_tbl[item][8];
        if(power != 0){
            if(power > 0){
                int ryo = 0;
                int tpow = power;
                int pt = app.plyIdx;
                int scr_work = app.scr_hensu[269 + pt];
                int maxmp;
                if((scr_work >= 0) && (scr_work < 2)){
                    short orgmaxmp = app.scr_hensu[1418 + scr_work];
                    maxmp = orgmaxmp;
                    power = orgmaxmp;
                    // Same percent-and-cap rule against 1418, for example a cap of 80 with 50%
                    // restoring up to 40.
                    if(app.scr_hensu[1416 + scr_work] < maxmp){
                        power = power * tpow / 100;
                        int organmp = app.scr_hensu[1416 + scr_work];
                        if(organmp + power > maxmp){
                            power = maxmp - organmp;
                        }
                        organmp += power;
                        app.scr_hensu[1416 + scr_work] = (short)organmp;
                        ryo = 1;
                    }
                }
                if(ryo != 0){
                    snd_req_sub(app,22,1);
                }
            }else{
                // Drain is a percent of the cap, truncated and floored at 0. It applies only while
                // the slot is above 0. For example, a cap of 80 and -25 takes 20, so 15 becomes 0.
                int minus = power * -1;
                int ryo = 0;
                int pt = app.plyIdx;
                int scr_work = app.scr_hensu[269 + pt];
                if((scr_work >= 0) && (scr_work < 2) && (app.scr_hensu[1416 + scr_work]  > 0)){
                    power = app.scr_hensu[1418 + scr_work];
                    power = power * minus / 100;
                    int organmp = app.scr_hensu[1416 + scr_work];
                    organmp -= power;
                    if(organmp < 0){
                        organmp = 0;
                    }
                    app.scr_hensu[1416 + scr_work] = (short)organmp;
                    ryo = 1;
                }
                if(ryo != 0){
                    snd_req_sub(app,22,1);
                }
            }
        }
    }

    /// <summary>
    /// The item timer runs and draws only outside message wait 3 and the script lock, the same
    /// pause rule as boots_chk.
    /// </summary>
    private int bos_war_item_ctrl_now(GameLib app)
    {
        int ret = 0;
        if (app.bosWarItemGetTim > 0 && app.scr_msg_wait != 3 && !Scr_lock_chk(app))
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Called once per tick. When the timer reaches 0 the item is cleared, so bos_war_item_spc_chk
    /// then returns 0.
    /// </summary>
    private void bos_war_item_ctrl(GameLib app)
    {
        if (bos_war_item_ctrl_now(app) != 0)
        {
            app.bosWarItemGetTim--;
            if (app.bosWarItemGetTim <= 0)
            {
                bos_war_item_init(app);
            }
        }
    }

    /// <summary>
    /// Draws the remaining-time bar with the item's icon to its left and, if it has one, the item's
    /// name above it. Nothing is drawn while bos_war_item_ctrl_now is 0.
    /// </summary>
    private void bos_war_item_ckpt_draw(GameLib app)
    {
        if (bos_war_item_ctrl_now(app) != 0)
        {
            int px;
            int py;
            int w;
            int h;
            int pz;
            int pu;
            int x;
            int y;
            int pa;
            int pb;
            int size = 75;
            // With size 75 the icon cut is 150 by 150 and the offsets are px 31 and py 19.
            pb = 72 * size / 36 * 1;
            pa = 72 * size / 36 * 1;
            px = 36 * size / 100 + 4;
            py = 36 * size / 100 - 8;
            w = SYS_KEY_BUTTON_ON / 4;
            h = 4;
            x = (screen_width - w + px) / 2;
            y = screen_height - 24;
            // This works out to about tim * w / max, truncated, so half the time left fills about
            // half of w.
            pz = app.bosWarItemGetTim * SYS_KEY_BUTTON_ON / (app.bosWarItemGetTimMax * SYS_KEY_BUTTON_ON / w);
            // A bar that truncates to 0 while time remains still shows 1 unit.
            if (app.bosWarItemGetTim > 0 && pz == 0)
            {
                pz = 1;
            }
            __setColor(app, 0xFFFFFF);
            _fillRect(x - 2, y - 2, w + 4, h + 4);
            __setColor(app, 0xFFFF);
            _fillRect(x, y, pz, h);
            __setColor(app, 0);
            _fillRect(x + pz, y, w - pz, h);
            pu = app.bosWarItemGetNum;
            int pv = 2;
            int ps = 7;
            // Column 10 selects the icon in a grid 7 cells wide of 36 by 36 cells. For example,
            // icon 9 is column 2, row 1, at (72,36).
            int pt = bos_war_item_stat_tbl[pu][10];
            int pr = (pt % ps) * 36 / 1;
            int pw = (pt / ps) * 36 / 1;
            var sfont = shared_data.sys_tex_font[pv];
            int dx = x - px;
            int dy = y - py + h;
            int dw = 36;
            int dh = 36;
            int cutx = 0;
            int cuty = 0;
            int cutw = pb;
            int cuth = pa;
            int z = 0;
            int col = -1;
            int rot = 0;
            SprReq(sfont, dx, dy, pr, pw, dw, dh, cutx, cuty, cutw, cuth, z, col, rot);
            __setColor(app, 0xFFFFFF);
            // Column 12 indexes bos_war_item_name_tbl; a negative value draws no name.
            pt = bos_war_item_stat_tbl[pu][12];
            if (pt >= 0)
            {
                int pz1 = x;
                int pu1 = y - 32;
                _drawString(bos_war_item_name_tbl[pt], pz1, pu1);
            }
        }

    }

    /// <summary>
    /// Returns the given column of the active item's stats, or 0 when no item 0 to 4 is active.
    /// </summary>
    private int bos_war_item_spc_chk(GameLib app, int chk_item_work) {

        int ret = 0;

        int pu = app.bosWarItemGetNum;
        if (pu >= 0 && pu < 5) {
            ret = bos_war_item_stat_tbl[pu][chk_item_work];
        }

        return ret;
    }

    /// <summary>
    /// Adjusts dmg by the active item's percent in the given column, truncating toward zero and
    /// flooring at 0. For example, 80 with 25 gives 100, with -50 gives 40, and with -150 gives 0.
    /// With no item or a 0 column, dmg is returned unchanged.
    /// </summary>
    private int bos_war_item_spc_calc(GameLib app, int dmg, int chk_item_work) {
        int item = bos_war_item_spc_chk(app, chk_item_work);
        if (item != 0) {
            dmg = dmg + ((dmg * item) / 100);
            if (dmg < 0) {
                dmg = 0;
            }
        }

        return dmg;
    }
}
