public partial class  gameSystem  {

    /// <summary>
    /// Claims the first of the eight item display slots whose itemDspCnt is 0, fills that slot for
    /// the given item at tile x,y and returns 1. When all eight counts are non-zero, nothing is
    /// written and 0 is returned, so the caller can tell that the item was not shown.
    /// </summary>
    int bos_war_item_parts_make (GameLib app, int x, int y, int item)
    {
        int  result = 0;
        int  i;
        
        // When no slot is free, the loop ends with i at 8, which the test below treats as failure.
        for (i = 0; i < 8; i++)
        {
            if (app.itemDspCnt [i] == 0)
            {
                break;
            }
        }
        if (i < 8)
        {
            // The stored index is 16384 plus the item number, so item 5 is stored as 16389. The
            // count of 127 makes the slot non-zero, so later searches skip it.
            app.itemDspIdx [i] = (short)(16384 + item);
            app.itemDspCnt [i] = 127;
            // The effect value comes from column 11 of the item's row in bos_war_item_stat_tbl.
            app.itemDspEfe [i] = bos_war_item_stat_tbl [item] [11];
            // Base and current positions start out equal, both set to the tile coordinate times
            // KEY_DIR_4.
            app.itemDspPosX [i] = app.itemDspBseX [i] = x * KEY_DIR_4;
            app.itemDspPosY [i] = app.itemDspBseY [i] = y * KEY_DIR_4;
            result = 1;
        }
        return result;
    }

    short hako_nose_chk (GameLib app)
    {
        // Returns -1 when hako_nose_cnt is not positive. Otherwise each entry i of
        // hako_nose_chr[1] names a character whose talk_chk result must appear among the values in
        // hako_nose_chr[0]. Returns 0 if any entry fails, 2 if every entry passes but one has a
        // mismatched gchr_image_num or a repeated target, and 1 if every entry passes cleanly.
        int  i;
        int  j;
        int  k;
        int  n;
        int  idx;
        int  num;
        // Holds the talk_chk result of each entry so that repeats can be found; it has nine slots.
        int[] bak_idx_tbl = new int[9];
        short chk;
        
        if (app.hako_nose_cnt > 0)
        {
            // The table is cleared on every call so that results from an earlier call cannot count
            // as repeats.
            for (k = 0; k < bak_idx_tbl.Length; k++)
            {
                bak_idx_tbl [k] = 0;
            }
            chk = 0;
            idx = 0;
            for (i = 0; i < app.hako_nose_cnt; i++)
            {
                // Masking with 255 turns the stored signed byte into a character index from 0 to
                // 255.
                n = app.hako_nose_chr [1] [i] & 255;
                num = -1;
                // talk_chk is consulted only when bit 0 of gchr_flg is set and the character is
                // not ply_act_num. Otherwise num stays -1 and the loop breaks with chk still 0.
                if ((app.gchr_flg [n] & 1) != 0 && app.ply_act_num != n)
                {
                    num = talk_chk (app, n, app.gchr_x [n], app.gchr_y [n], app.gchr_move_muki [n], 0);
                }
                if (num < 0)
                {
                    break;
                }
                // Finds the entry whose hako_nose_chr[0] value equals the result cast to sbyte.
                // With no match, j reaches the count and the loop breaks.
                for (j = 0; j < app.hako_nose_cnt; j++)
                {
                    if (app.hako_nose_chr [0] [j] == (sbyte)num)
                    {
                        break;
                    }
                }
                if (j >= app.hako_nose_cnt)
                {
                    break;
                }
                // A mismatched image between the matched entry's character and entry i's character
                // marks the result as 2. Entries that take this branch leave 0 in bak_idx_tbl, so
                // a later result of 0 also counts as a repeat.
                if (app.gchr_image_num [app.hako_nose_chr [1] [j]] != app.gchr_image_num [app.hako_nose_chr [1] [i]])
                {
                    idx = 1;
                }
                else
                {
                    // Example: with three entries whose results are 4, 7 and 4, the third result
                    // matches slot 0, idx becomes 1, and the method returns 2.
                    bak_idx_tbl [i] = num;
                    for (k = 0; k < i; k++)
                    {
                        if (bak_idx_tbl [k] == num)
                        {
                            idx = 1;
                            break;
                        }
                    }
                }
            }
            // i reaches the count only when no entry broke out of the loop; any break leaves chk
            // at 0.
            if (i == app.hako_nose_cnt)
            {
                if (idx != 0)
                {
                    chk = 2;
                }
                else
                {
                    chk = 1;
                }
            }
        }
        else
        {
            chk = -1;
        }
        return chk;
    }

    void scr_eve_move_suikomi_init (GameLib app)
    {
        // A value of -1 in both fields means no request is pending; the clear and check methods
        // below test both fields.
        app.scr_eve_move_suikomi_eve = -1;
        app.scr_eve_move_suikomi_chr = -1;
    }

    void scr_eve_move_suikomi_req (GameLib app, int eve, int idx)
    {
        // Records which event a character is pulled toward. A new request replaces any earlier
        // one.
        app.scr_eve_move_suikomi_eve = (short)eve;
        app.scr_eve_move_suikomi_chr = (short)idx;
    }

    void scr_eve_move_suikomi_clr (GameLib app, int idx)
    {
        // Resets the request only when one is pending and it belongs to character idx; requests
        // for other characters are left alone.
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1)
        {
            if (app.scr_eve_move_suikomi_chr == idx)
            {
                scr_eve_move_suikomi_init (app);
            }
        }
    }
    
    int scr_eve_move_suikomi_chk (GameLib app, int idx, int pcnt, int vec)
    {
        // For a pending request that belongs to idx, this snaps the movement target in
        // wk_move_pos[pcnt] onto the event's coordinate on each axis where the event's size is 60
        // and the target differs.
        int  result = 0;
        int  num;
        
        if (app.scr_eve_move_suikomi_eve != -1 && app.scr_eve_move_suikomi_chr != -1)
        {
            if (app.scr_eve_move_suikomi_chr == idx)
            {
                // num is copied before any reset, so the Y check below still uses the same event
                // after the X branch has cleared the request.
                num = app.scr_eve_move_suikomi_eve;
                if (app.gchr_atr_size_x [num] == 60 && app.wk_move_pos_x [pcnt] != app.gchr_x [num])
                {
                    app.wk_move_pos_x [pcnt] = app.gchr_x [num];
                    scr_eve_move_suikomi_init (app);
                }
                if (app.gchr_atr_size_y [num] == 60 && app.wk_move_pos_y [pcnt] != app.gchr_y [num])
                {
                    app.wk_move_pos_y [pcnt] = app.gchr_y [num];
                    scr_eve_move_suikomi_init (app);
                }
            }
        }
        return result;
    }
    
    short monster_status_get (GameLib app, int statIdx, int typ)
    {
        short result = 0;
        return result;
    }
    
    void lift_chr_flg_set (GameLib app, int num)
    {
        // Scans the first 10 lift_chr_num entries. The first entry equal to num sets to 1 the
        // scr_flg index stored in the matching lift_chr_flg slot. When nothing matches, no flag
        // changes.
        int  i;

        for (i = 0; i < 10; i++)
        {
            if (app.lift_chr_num [i] == num)
            {
                app.scr_flg [app.lift_chr_flg [i]] = 1;
                break;
            }
        }
    }
    
    int soubi_status_chk (GameLib app, int pidx, int status)
    {
        int  result = 0;
        return result;
    }
    
    int chk_ply_spc (GameLib app, int pidx, int zokusei)
    {
        // Values live in pairs starting at scr_hensu[1614], two per zokusei, one per pidx. For
        // example, pidx 1 with zokusei 3 reads index 1614 + 1 + 6 = 1621. chk_ply_spc_ctrl walks
        // the same layout.
        int m;
        int pnum = app.scr_hensu [269 + (pidx)];
        
        // Only a stored value of 0 or 1 at scr_hensu[269 + pidx] lets a lookup happen; anything
        // else returns 0, as does a stored value that is not positive.
        if (pnum >= 0 && pnum < 2)
        {
            m = (int)(1614 + (pidx + zokusei * 2));
            if (app.scr_hensu[m] > 0)
            {
                return app.scr_hensu [m];
            }
        }
        return 0;
    }
    
    void chk_ply_spc_ctrl (GameLib app)
    {
        // Runs two jobs: a recovery step every tenth sysTim tick while none of the tested joy bits
        // are set and movKey and worpWalk are 0, and on every call a countdown of the eighteen
        // counters from scr_hensu[1614] to scr_hensu[1631].
        int  element;
        int  charaType;
        int  charaIdx;
        // Here pidx is the value read from scr_hensu[269 + plyIdx]. It is used as the offset into
        // the blocks at 1412, 1414, 1416 and 1418.
        int  pidx = app.scr_hensu [269 + app.plyIdx];
        int  chk = 0;
        
        // for heal from soubi
        if (0 == app.sysTim % 10 && (app.joy & (1 | 8 | 64 | 128 | 1024)) == 0L && app.movKey == 0 && app.worpWalk == 0)
        {
            chk = soubi_status_chk (app, app.plyIdx, 32768);
            if (chk > 0)
            {
                int  hp_max = app.scr_hensu [1414 + pidx];
                // Recovery is a percentage of the maximum, rounded up. For example, a maximum of
                // 250 with chk 3 gives (750 + 99) / 100 = 8.
                int  work = (hp_max * chk + 99) / 100;
                app.gchr_hp [app.plyIdx] += (short)work;
                // After clamping, the HP is copied back into scr_hensu[1412 + pidx] so that the
                // stored value matches gchr_hp.
                if (app.gchr_hp [app.plyIdx] > hp_max)
                {
                    app.gchr_hp [app.plyIdx] = (short)hp_max;
                }
                app.scr_hensu [1412 + pidx] = app.gchr_hp [app.plyIdx];
            }

            chk = soubi_status_chk (app, app.plyIdx, 40960);
            if (chk > 0)
            {
                int  mp_max = app.scr_hensu [1418 + pidx];
                // Uses the same rounded-up percentage, applied directly to the stored MP at 1416 +
                // pidx, with the maximum read from 1418 + pidx.
                int  work = (mp_max * chk + 99) / 100;
                app.scr_hensu [1416 + pidx] += (short)work;
                if (app.scr_hensu [1416 + pidx] > mp_max)
                {
                    app.scr_hensu [1416 + pidx] = (short)mp_max;
                }
            }
        }
        // spc neutarization
        for (element = 0; element < 9; element++)
        {
            // i is the first index of the element's pair; adding charaType selects that
            // character's counter.
            int  i = (int)(1614 + element * 2);
            for (charaType = 0; charaType < 2; charaType++)
            {
                // A negative index means no character is in that slot, so its counters are left as
                // they are.
                charaIdx = app.scr_hensu [269 + charaType];
                if (charaIdx < 0)
                {
                    continue;
                }
                // While the value at 1412 + charaIdx is positive, each call lowers a positive
                // counter by one, so a counter of 3 reaches 0 after three calls. Otherwise the
                // counter is zeroed at once.
                if (app.scr_hensu [1412 + charaIdx] > 0)
                {
                    if (app.scr_hensu [i + charaType] > 0)
                    {
                        if (1 == 1)
                        {
                            app.scr_hensu [i + charaType]--;
                            if (0 == app.scr_hensu [i + charaType])
                            {
                            }
                        }
                    }
                    else continue;
                }
                else
                {
                    app.scr_hensu[i + charaType] = 0;
                }
            }
        }
    }

    void  spc_key_init (GameLib app) {
        // Setting start equal to end empties the eight-entry key ring; both characters' speed
        // override, pattern lock and slide key are cleared as well.
        spc_key_st = spc_key_ed = 0;
        app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
        app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
        app.suberi_key[0] = app.suberi_key[1] = 0;
    }

    long spc_key_chk (GameLib app)
    {
        // Reads the head of the eight-entry ring. While the head's count in column 1 is positive,
        // each call returns the key in column 0 and lowers the count. Returns -1 when the ring is
        // empty or the head has no count left.
        int  st;
        int  ed;
        long data = -1;

        st = spc_key_st;
        ed = spc_key_ed;
        if (st != ed && spc_key_buff [st] [1] > 0)
        {
            data = spc_key_buff [st] [0];
            spc_key_buff [st] [1]--;
            // When the count reaches 0 the head moves on, wrapping at 8. If that empties the ring,
            // -2 is returned instead of the key. For example, a count of 2 returns the key once,
            // then returns -2 if it was the only entry.
            if (spc_key_buff [st] [1] <= 0)
            {
                spc_key_buff[st][1] = 0;
                st++;
                if (st >= 8)
                {
                    st = 0;
                }
                if (st == ed)
                {
                    data = -2;
                }
            }
        }
        // Only the start index is written back; the end index is set only by spc_key_set and
        // spc_key_init.
        spc_key_st = st;
        return data;
    }

    int spc_key_info (GameLib app) {
        // Reports 1 when the head entry still has a count, without consuming it as spc_key_chk
        // does.
        int  st;
        int  ed;
        long data = -1;
        
        st = spc_key_st;
        ed = spc_key_ed;
        if (st != ed && spc_key_buff [st] [1] > 0)
        {
            return 1;
        }
        return 0;
    }
    
    void spc_key_set (GameLib app, long key, int cnt, int mode)
    {
        // Each ring entry holds the key in column 0, the remaining count in 1, a repeat counter in
        // 2, the last changed key in 3 and an accumulated two-part vector in 4 and 5. Mode 2
        // resets everything. Mode 0 or an empty ring starts a fresh entry. Other modes adjust the
        // active head entry.
        int  st;
        int  ed;
        int  set_req = 0;
        long tmp_key;
        int  plr_spd;
        long[] vec = new long[2];
        
        st = spc_key_st;
        ed = spc_key_ed;

        // move stop
        if (mode == 2 || (app.chr_mov_flg != 0 && app.chr_mov_num == app.plyIdx))
        {
            app.chr_ptn_lock[0] = app.chr_ptn_lock[1] = 0;
            app.ply_spd_chg[0] = app.ply_spd_chg[1] = 0;
            app.suberi_key[0] = app.suberi_key[1] = 0;
            spc_key_st = spc_key_ed = 0;
            return;
        }
        
        // Mode 4 changes only an active entry; with an empty ring the call does nothing.
        if (mode == 4 && st == ed)
        {
            return;
        }

        if (mode == 0)
        {
            set_req = 1;
        }
        else if (st == ed)
        {
            set_req = 1;
        }
        else
        {
            if (mode == 4)
            {
                // Mode 4 caps the count at 2 and then subtracts one, with a floor of 1. For
                // example, 5 becomes 1, and 1 stays at 1.
                if (spc_key_buff [st] [1] > 2)
                {
                    spc_key_buff [st] [1] = 2;
                }
                spc_key_buff [st] [1]--;
                if (spc_key_buff [st] [1] <= 0)
                {
                    spc_key_buff [st] [1] = 1;
                }
            }
            
            // The speed override is KEY_DIR_3, doubled when scr_hensu[1611] is positive and halved
            // while the remaining count is below KEY_LADDER. It is applied to the player, and also
            // to ply_sub_num when bits 2 and 128 of scr_hensu[1394] are both set.
            plr_spd = KEY_DIR_3;
            if (app.scr_hensu [1611] > 0)
            {
                plr_spd *= 2;
            }
            if (spc_key_buff [st] [1] < KEY_LADDER)
            {
                plr_spd /= 2;
            }
            app.ply_spd_chg [app.plyIdx] = (short)plr_spd;
            if ((app.scr_hensu [1394] & 2) != 0 && (app.scr_hensu [1394] & 128) != 0)
            {
                app.ply_spd_chg [app.ply_sub_num] = (short)plr_spd;
            }

            // spc set
            if ((key & DEF_KEY_MOVE) != 0)
            {
                // Only the DEF_KEY_MOVE bits of the new key and of the head's stored key are
                // compared.
                tmp_key = spc_key_buff [st] [0] & DEF_KEY_MOVE;
                key &= DEF_KEY_MOVE;
                if (key != tmp_key)
                {
                    // A changed direction forces speed 7 and locks the player's pattern to the new
                    // key. When bits 2 and 128 of scr_hensu[1394] are set, both characters are
                    // locked and the count drops by 2, with a floor of 1.
                    app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
                    app.ply_spd_chg [app.plyIdx] = 7;
                    app.chr_ptn_lock [app.plyIdx] = key;
                    if ((app.scr_hensu [1394] & 4) != 0)
                    {
                        app.suberi_key [app.ply_sub_num] = key;
                    }
                    if ((app.scr_hensu [1394] & 2) != 0 && (app.scr_hensu [1394] & 128) != 0)
                    {
                        app.ply_spd_chg [app.ply_sub_num] = 7;
                        app.gchr_spd [app.ply_sub_num] = 7;
                        app.chr_ptn_lock [0] = key;
                        app.chr_ptn_lock [1] = key;
                        spc_key_buff [st] [1] -= 2;
                        if (spc_key_buff [st] [1] <= 0)
                        {
                            spc_key_buff [st] [1] = 1;
                        }
                    }
                    // Column 2 counts consecutive calls with the same changed key, and column 3
                    // holds that key. Once the counter exceeds 9, the entry is replaced with half
                    // the requested count.
                    if (key == spc_key_buff [st] [3])
                    {
                        spc_key_buff [st] [2]++;
                    }
                    else
                    {
                        spc_key_buff [st] [2] = 0;
                        spc_key_buff [st] [3] = key;
                    }
                    if (spc_key_buff [st] [2] > 9)
                    {
                        set_req = 1;
                        cnt /= 2;
                    }
                }
                else
                {
                    // The same direction again unlocks the patterns and adds 4 to the count,
                    // capped at KEY_PAUSE. The first time the cap is reached while
                    // first_suberi_flg is 0, sound KEY_DIR_10 is requested and the flag is set to
                    // 4.
                    app.chr_ptn_lock [0] = app.chr_ptn_lock [1] = 0;
                    spc_key_buff [st] [1] += 4;
                    if (spc_key_buff [st] [1] > KEY_PAUSE)
                    {
                        if (app.first_suberi_flg == 0)
                        {
                            snd_req_sub (app, KEY_DIR_10, 1);
                        }
                        app.first_suberi_flg = 4;
                        spc_key_buff [st] [1] = KEY_PAUSE;
                    }
                    spc_key_buff [st] [2] = 0;
                    spc_key_buff [st] [3] = key;
                    // The slide key always goes to the player, and also to ply_sub_num when bit 2
                    // of scr_hensu[1394] is clear.
                    app.suberi_key [app.plyIdx] = key;
                    if ((app.scr_hensu [1394] & 2) == 0)
                    {
                        app.suberi_key [app.ply_sub_num] = key;
                    }
                }
                // A count used up by the reductions above is replaced by a fresh entry.
                if (spc_key_buff [st] [1] <= 0)
                {
                    set_req = 1;
                }
            }
        }

        // set reqest
        if (set_req != 0)
        {
            // Rebuilds the ring as a single entry in slot 0: speeds and lock waits are cleared,
            // then key and cnt are stored with a repeat counter of 0. The end index ends up at 1.
            app.chr_ptn_lock_wait[0] = app.chr_ptn_lock_wait[1] = -1;
            app.ply_spd_chg [0] = app.ply_spd_chg [1] = 0;
            spc_key_st = spc_key_ed = 0;
            st = 0;
            spc_key_buff[st][3] = spc_key_buff[st][0] = key;
            spc_key_buff [st] [1] = cnt;
            spc_key_buff [st] [2] = 0;

            // The vector is not reset: spc_key_vect_get adds cnt steps onto whatever slot 0's
            // columns 4 and 5 already held.
            vec[0] = spc_key_buff[st][4];
            vec[1] = spc_key_buff[st][5];
            spc_key_vect_get(app, key, cnt, vec);
            spc_key_buff[st][4] = vec[0];
            spc_key_buff[st][5] = vec[1];
            
            st++;
            if (st >= 8)
            {
                st = 0;
            }
            spc_key_ed = st;
        }
    }
    
    int key_vect_get (long key)
    {
        // Maps bits 128, 64, 1 and 8 to directions 0 to 7. Two-bit combinations are checked first,
        // and 128 wins over 64. For example, 128|1 gives 5, 64|8 gives 7, 128|64 gives 2, and 1
        // alone gives 1.
        int  vec = -1;
        if ((key & 128) != 0 && (key & 1) != 0)
        {
            vec = 5;
        }
        else if ((key & 128) != 0 && (key & 8) != 0)
        {
            vec = 6;
        }
        else if ((key & 64) != 0 && (key & 1) != 0)
        {
            vec = 4;
        }
        else if ((key & 64) != 0 && (key & 8) != 0)
        {
            vec = 7;
        }
        else if ((key & 128) != 0)
        {
            vec = 2;
        }
        else if ((key & 64) != 0)
        {
            vec = 0;
        }
        else if ((key & 1) != 0)
        {
            vec = 1;
        }
        else if ((key & 8) != 0)
        {
            vec = 3;
        }
        // With none of the four bits set, jidou_muki is used when it is not -1; otherwise -1 is
        // returned.
        if (-1 == vec && gameLibWork.jidou_muki != -1)
        {
            vec = gameLibWork.jidou_muki;
        }
        return vec;
    }
    
    void spc_key_vect_get (GameLib app, long key, int cnt, long[] _p_vect)
    {
        int  i;
        int  vec;
        
        // Adds cnt times the direction's row of vect_spd_tbl to each of the two components in
        // place. For example, cnt 5 with a row of (3, -2) turns (10, 0) into (25, -10). A
        // direction of -1 leaves the array unchanged.
        vec = key_vect_get (key);
        if (vec != -1)
        {
            for (i = 0; i < 2; i++)
            {
                // The product is formed in a long before the previous component is added.
                long work = cnt;
                work *= vect_spd_tbl [vec] [i];
                work += _p_vect [i];
                _p_vect [i] = work;
            }
        }
    }
    
    COBWEB_CTRL pos_cobweb_ctrl_get (GameLib app, int x, int y)
    {
        // Returns the first control area whose half-open rectangle contains the point, or null
        // when none does. Earlier areas win where areas overlap.
        int  i;
        COBWEB_CTRL[] work;
        
        if (cobweb_ctrl_cnt > 0)
        {
            work = cobweb_ctrl_work;
            for (i = 0; i < cobweb_ctrl_cnt; i++)
            {
                if (x >= work [i].posX && x < work [i].posX + work [i].sizX && y >= work [i].posY && y < work [i].posY + work [i].sizY)
                {
                    return work [i];
                }
            }
        }
        return null;
    }
    
    COBWEB_TCB pos_cobweb_tcb_get (GameLib app, int x, int y)
    {
        int  i;
        short mapX;
        short mapY;
        COBWEB_CTRL[] work;
        COBWEB_TCB result = null;
        
        if (cobweb_ctrl_cnt > 0)
        {
            work = cobweb_ctrl_work;
            for (i = 0; i < cobweb_ctrl_cnt; i++)
            {
                if (x >= work [i].posX && x < work [i].posX + work [i].sizX
                    && y >= work [i].posY && y < work [i].posY + work [i].sizY)
                {
                    // Pixel positions become 60-pixel tile coordinates, so x 185 and y 130 give
                    // tile (3, 2). Only the first containing area is consulted, even if its tile
                    // lookup returns null.
                    mapX = (short)(x / 60);
                    mapY = (short)(y / 60);
                    result = cobweb_tcb_get (app, work [i], mapX, mapY);
                    break;
                }
            }
        }
        return result;
    }
    
    COBWEB_TCB chr_cobweb_tcb_get (GameLib app, int x, int y)
    {
        COBWEB_TCB result;
        
        // Shifts a character position by KEY_DIR_18 horizontally and 59 vertically, the same
        // offset that the three checks below apply before their lookups.
        x += KEY_DIR_18;
        y += 59;
        result = pos_cobweb_tcb_get (app, x, y);
        return result;
    }
    
    int cobweb_pos_chk (GameLib app, int x, int y)
    {
        // Returns 0 when the tile at the shifted point has act 1 and a pattern set, and -1
        // otherwise. It changes no state.
        int  result = -1;
        COBWEB_TCB tcb;
        
        x += KEY_DIR_18;
        y += 59;
        tcb = pos_cobweb_tcb_get (app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1)
        {
            result = 0;
        }
        return result;
    }
    
    int cobweb_chr_chk (GameLib app, int x, int y)
    {
        COBWEB_TCB tcb;
        int  result = -1;
        
        x += KEY_DIR_18;
        y += 59;
        // cobweb_mag_lock is cleared first, so a failed check leaves it null. A successful one
        // records the tile, which cobweb_mag_chk then leaves intact.
        cobweb_mag_lock = null;
        tcb = pos_cobweb_tcb_get (app, x, y);
        if (tcb != null && tcb.act == 1 && tcb.ptn != -1)
        {
            cobweb_mag_lock = tcb;
            result = 0;
        }
        return result;
    }

    int cobweb_speed_down_chk (GameLib app, int x, int y)
    {
        COBWEB_CTRL ctrl;
        COBWEB_TCB tcb;
        int  result = -1;
        
        x += KEY_DIR_18;
        y += 59;
        // Like cobweb_chr_chk, but it succeeds only inside areas whose ptntyp is 1.
        cobweb_mag_lock = null;
        ctrl = pos_cobweb_ctrl_get (app, x, y);
        if (ctrl != null && ctrl.ptntyp == 1)
        {
            tcb = pos_cobweb_tcb_get (app, x, y);
            if (tcb != null && tcb.act == 1 && tcb.ptn != -1)
            {
                cobweb_mag_lock = tcb;
                result = 0;
            }
        }
        return result;
    }
    
    int cobweb_mag_chk (GameLib app, int x, int y)
    {
        COBWEB_CTRL ctrl;
        COBWEB_TCB tcb;
        int  result = -1;
        
        // Uses the point without the character offset. In areas whose typ is not 2, a tile with a
        // pattern is hidden by setting its ptn to -1, unless it is the tile held in
        // cobweb_mag_lock. It returns 0 whenever such a tile is found.
        ctrl = pos_cobweb_ctrl_get (app, x, y);
        if (ctrl != null && ctrl.typ != 2)
        {
            tcb = pos_cobweb_tcb_get (app, x, y);
            if (tcb != null && tcb.ptn != -1)
            {
                // The cast to object makes this a reference comparison, so only the very tile
                // recorded by an earlier check is spared.
                if (cobweb_mag_lock == null || (object)cobweb_mag_lock != (object)tcb)
                {
                    tcb.ptn = -1;
                }
                result = 0;
            }
        }
        return result;
    }
    
    int cobweb_timer_chk (GameLib app, int x, int y)
    {
        COBWEB_CTRL ctrl;
        COBWEB_TCB tcb;
        int  result = -1;
        
        // Only areas of typ 2 respond. A found tile gets timer 1, and cobweb_draw shakes tiles
        // whose timer is 4 or more.
        ctrl = pos_cobweb_ctrl_get (app, x, y);
        if (ctrl != null && ctrl.typ == 2)
        {
            tcb = pos_cobweb_tcb_get (app, x, y);
            if (tcb != null && tcb.ptn != -1)
            {
                tcb.timer = 1;
                result = 0;
            }
        }
        return result;
    }

    /// <summary>
    /// 100 is the unscaled zoom passed to SprReq, and 60 is the tile edge used by every
    /// pixel-to-tile division in this class.
    /// </summary>
    const int SPR_ZOOM_X1 = 100;
    const int SPR_CUT_SIZE = 60;

    void cobweb_draw (GameLib app)
    {
        // Draws every control area that overlaps the scr_min to scr_max range. Each area is walked
        // row by row, with positions taken relative to scr_x and scr_y, and each tile that has a
        // pattern is drawn with an offset and zoom chosen from its act and timer.
        COBWEB_CTRL[] work;
        COBWEB_TCB tcb;
        short  x;
        short  y;
        short  i;
        short  j;
        short  ax;
        short  ay;
        short  cx;
        short  cy;
        short  mapX;
        short  mapY;
        short  num;
        short  yline;
        short  pri;
        int  buf;
        short  winc;
        short  hinc;

        if (cobweb_ctrl_cnt == 0)
        {
            return;
        }
        work = cobweb_ctrl_work;
        for (j = 0; j < cobweb_ctrl_cnt; j++)
        {
            // x and y briefly hold the area's right and bottom edges for the overlap test, and are
            // then reused as loop counters.
            x = (short)(work [j].posX + work [j].sizX);
            y = (short)(work [j].posY + work [j].sizY);
            if (work [j].posX >= app.scr_max_x || app.scr_min_x >= x || work [j].posY >= app.scr_max_y || app.scr_min_y >= y)
            {
                continue;
            }
            ax = (short)(work [j].posX - app.scr_x);
            ay = (short)(work [j].posY - app.scr_y);
            // One priority is used for the whole area, taken from its top row on screen; for
            // example, ay 125 gives priority 2.
            pri = (short)(ay / 60);
            mapY = work [j].mapY;
            for (y = 0; y < work [j].cntY; y++)
            {
                // Rows fully outside the 640-pixel band are skipped, but mapY still advances so
                // later rows keep matching their tiles.
                if (ay <= -60 || ay >= 640)
                {
                    ay += 60;
                    mapY++;
                    continue;
                }
                x = ax;
                mapX = work [j].mapX;
                for (i = 0; i < work [j].cntX; i++)
                {
                    // Columns outside the 960-pixel band are skipped the same way, with mapX kept
                    // in step.
                    if (x <= -60 || x >= 960)
                    {
                        x += 60;
                        mapX++;
                        continue;
                    }
                    tcb = cobweb_tcb_get (app, work [j], mapX, mapY);
                    if (tcb != null && tcb.ptn != -1)
                    {
                        winc = hinc = 0;
                        yline = SPR_ZOOM_X1;
                        // For act 2, par is the zoom percentage and the tile shifts by the width
                        // it loses; par 80 gives winc 12 and hinc 6. Otherwise, a timer of 4 or
                        // more shifts the tile sideways by a value from cobweb_yure_tbl that
                        // alternates with bit 0 of sysTim.
                        if (tcb.act == 2)
                        {
                            yline = tcb.par;
                            winc = (short)(SPR_CUT_SIZE * (100 - yline) / 100);
                            hinc = (short)(winc / 2);
                        }
                        else if (tcb.timer >= 4)
                        {
                            hinc = cobweb_yure_tbl [app.sysTim & 1];
                        }
                        if (work [j].ptntyp == 0)
                        {
                            // Patterns index a three-column sheet of 60-pixel cells starting at
                            // pattern 3. Pattern 7 gives cell 4 at (60, 60), and pattern 11 gives
                            // cell 8 at (120, 120).
                            num = (short)(tcb.ptn - 3);
                            cx = (short)(num % 3 * SPR_CUT_SIZE);
                            cy = (short)(num / 3 * SPR_CUT_SIZE);
                            SprReq (shared_data.all_img [KEY_DIR_20], x + hinc, ay + winc, cx, cy, SPR_CUT_SIZE, SPR_CUT_SIZE, 0, 0, yline, yline, 0, pri, 0);
                        }
                        else if (work [j].ptntyp == 1)
                        {
                            // ptntyp 1 ignores the offsets and draws image 433 through
                            // draw_chr_sub with group 7.
                            winc = hinc = 0;
                            draw_chr_sub (app, 7, x + hinc, ay + winc, 433, pri, 100, yline);
                        }
                        else
                        {
                            // Any other ptntyp selects its image from the low 15 bits of image_ptn
                            // and its group from chr_ptn_idx_tbl, with the offsets halved.
                            buf = work[j].ptntyp;
                            num = (short)(app.image_ptn[buf] & 32767);
                            buf = chr_ptn_idx_tbl[buf][1];
                            hinc /= 2;
                            winc /= 2;
                            draw_chr_sub (app, buf, x + hinc, ay + winc, num, pri, 100, yline);
                        }
                    }
                    x += 60;
                    mapX++;
                }
                ay += 60;
                mapY++;
            }
        }
        return;
    }

    // get mem ptn number
    short cobweb_ptn_make (GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my, int step)
    {
        // Returns -1 for tiles outside the area. With step 0, a matching tile gets pattern 7
        // without its neighbours being read. Otherwise, a neighbour whose ptn_mem is -1 or that is
        // missing picks an edge or corner pattern, checked in the order work_r, work_l, work_u,
        // work_d.
        COBWEB_TCB work_r;
        COBWEB_TCB work_l;
        COBWEB_TCB work_u;
        COBWEB_TCB work_d;
        short ptn = -1;
        short num;
        short atr;
        // These are offsets relative to the area's first tile; they must fall within cntX by cntY.
        short work_x = (short)(mx - _p_wctrl.mapX);
        short work_y = (short)(my - _p_wctrl.mapY);
        
        if (work_x >= 0 && work_x < _p_wctrl.cntX && work_y >= 0 && work_y < _p_wctrl.cntY)
        {
            if (_p_wctrl.typ == 0)
            {
                // For typ 0, the low 12 bits of map_data give the tile number, and the height
                // attribute must equal 1 for a tile to get the full pattern set.
                num = (short) (app.map_data [mx] [my] & 4095);
                atr = (short)(app.map_dat_height [mx] [my] & KEY_DIR_3);
                if (num < app.atrWlk [1] && atr == 1)
                {
                    ptn = 7;
                    if (step != 0)
                    {
                        work_r = cobweb_tcb_get (app, _p_wctrl, (short)(mx - 1), my);
                        work_l = cobweb_tcb_get (app, _p_wctrl, (short)(mx + 1), my);
                        work_u = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my - 1));
                        work_d = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my + 1));
                        // Example: a missing neighbour at mx-1 together with one at my-1 gives 3,
                        // while mx-1 alone gives 6. Patterns 9 and 11 need tile number KEY_DIR_30
                        // with the neighbour at my+1 missing.
                        if (work_r == null || work_r.ptn_mem == -1)
                        {
                            ptn = 6;
                            if (work_u == null || work_u.ptn_mem == -1)
                            {
                                ptn = 3;
                            }
                            else if (work_d == null || work_d.ptn_mem == -1)
                            {
                                if (num == KEY_DIR_30)
                                {
                                    ptn = 9;
                                }
                            }
                        }
                        else if (work_l == null || work_l.ptn_mem == -1)
                        {
                            ptn = 8;
                            if (work_u == null || work_u.ptn_mem == -1)
                            {
                                ptn = 5;
                            }
                            else if (work_d == null || work_d.ptn_mem == -1)
                            {
                                if (num == KEY_DIR_30)
                                {
                                    ptn = 11;
                                }
                            }
                        }
                        else if (work_u == null || work_u.ptn_mem == -1)
                        {
                            ptn = 4;
                        }
                        else if (work_d == null || work_d.ptn_mem == -1)
                        {
                            if (num == KEY_DIR_30)
                            {
                                ptn = 10;
                            }
                        }
                        // Patterns 3 to 5 on tile numbers from KEY_DIR_31 to KEY_DIR_SC_DN move
                        // down to 0 to 2; for example, 4 becomes 1.
                        if (ptn >= 3 && ptn <= 5 && num >= KEY_DIR_31 && num <= KEY_DIR_SC_DN)
                        {
                            ptn = (short)(0 + (ptn - 3));
                        }
                    }
                }
                else if (num >= app.atrWlk [8] && num < app.atrWlk [9])
                {
                    work_u = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my - 1));
                    if (work_u != null && work_u.ptn_mem != -1)
                    {
                        ptn = 10;
                    }
                }
                else
                {
                    ptn = -1;
                }
            }
            else if ((_p_wctrl.typ == 1) || (_p_wctrl.typ == 2))
            {
                // typ 1 and typ 2 follow the same neighbour rules, but test only that the tile
                // number lies between atrWlk[KEY_DIR_9] and atrWlk[3] inclusive, with no height
                // check.
                num = (short) (app.map_data [mx] [my] & 4095);
                if (num >= app.atrWlk [KEY_DIR_9] && num <= app.atrWlk [3])
                {
                    ptn = 7;
                    if (step != 0)
                    {
                        work_r = cobweb_tcb_get (app, _p_wctrl, (short)(mx - 1), my);
                        work_l = cobweb_tcb_get (app, _p_wctrl, (short)(mx + 1), my);
                        work_u = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my - 1));
                        work_d = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my + 1));
                        if (work_r == null || work_r.ptn_mem == -1)
                        {
                            ptn = 6;
                            if (work_u == null || work_u.ptn_mem == -1)
                            {
                                ptn = 3;
                            }
                            else if (work_d == null || work_d.ptn_mem == -1)
                            {
                                if (num == KEY_DIR_30)
                                {
                                    ptn = 9;
                                }
                            }
                        }
                        else if (work_l == null || work_l.ptn_mem == -1)
                        {
                            ptn = 8;
                            if (work_u == null || work_u.ptn_mem == -1)
                            {
                                ptn = 5;
                            }
                            else if (work_d == null || work_d.ptn_mem == -1)
                            {
                                if (num == KEY_DIR_30)
                                {
                                    ptn = 11;
                                }
                            }
                        }
                        else if (work_u == null || work_u.ptn_mem == -1)
                        {
                            ptn = 4;
                        }
                        else if (work_d == null || work_d.ptn_mem == -1)
                        {
                            if (num == KEY_DIR_30)
                            {
                                ptn = 10;
                            }
                        }
                        if (ptn >= 3 && ptn <= 5 && num >= KEY_DIR_31 && num <= KEY_DIR_SC_DN)
                        {
                            ptn = (short)(0 + (ptn - 3));
                        }
                    }
                }
                else if (num >= app.atrWlk [8] && num < app.atrWlk [9])
                {
                    work_u = cobweb_tcb_get (app, _p_wctrl, mx, (short)(my - 1));
                    if (work_u != null && work_u.ptn_mem != -1)
                    {
                        ptn = 10;
                    }
                }
                else
                {
                    ptn = -1;
                }
            }
        }
        return ptn;
    }
    
    // for cobweb use
    COBWEB_TCB cobweb_tcb_get (GameLib app, COBWEB_CTRL _p_wctrl, short mx, short my)
    {
        // Tiles are stored row by row, cntX per row. In an area starting at tile (4, 2) with cntX
        // 5, tile (6, 3) is element 1 * 5 + 2 = 7. Returns null when the area has no array or the
        // tile is outside it.
        COBWEB_TCB tcb = null;
        short work_x;
        short work_y;

        if (_p_wctrl.tcb != null)
        {
            work_x = (short)(mx - _p_wctrl.mapX);
            work_y = (short)(my - _p_wctrl.mapY);
            if (work_x >= 0 && work_x < _p_wctrl.cntX && work_y >= 0 && work_y < _p_wctrl.cntY)
            {
                return _p_wctrl.tcb [work_y * _p_wctrl.cntX + work_x];
            }
        }
        return tcb;
    }
    
    int gchr_ptn_ctrl_idx_get (GameLib app, int num)
    {
        int  i;
        int  no;
        int  tmp_no;
        GCHR_PTN_CTRL[] work;
        
        // Compares num only against gchr_ptn_ctrl_work[0].num, returning 0 on a match and -1
        // otherwise.
        tmp_no = 0;
        no = -1;
        for (i = 0, work = gchr_ptn_ctrl_work; i < 1; i++)
        {
            if (work [tmp_no].num == num)
            {
                return i;
            }
            tmp_no++;
        }
        return -1;
    }
    
    int gchr_ptn_ctrl_tbl_set (GameLib app, int idx, int ptn_idx)
    {
        // The table entry is read before its count is checked, so each table needs an entry with a
        // negative count to end it.
        GCHR_PTN_CTRL ctrl = gchr_ptn_ctrl_work [idx];
        PTN_DRAW tbl = ctrl.tbl [ptn_idx];
        int sts;
        
        // A count of zero or more makes this entry current for that many frames. A negative count
        // ends the sequence by setting num to -1, and -1 is returned.
        if (tbl.cnt >= 0)
        {
            ctrl.ptn_idx = (short)ptn_idx;
            ctrl.ptn_cnt = tbl.cnt;
            sts = 0;
        }
        else
        {
            ctrl.num = -1;
            sts = -1;
        }
        return sts;
    }
    /// <summary>
    /// These are field offsets within each six-value record of a cut table, in the order passed to
    /// draw_chr_cut.
    /// </summary>
    const int SPR_LEF = 0;
    const int SPR_TOP = 1;
    const int SPR_WID = 2;
    const int SPR_HGH = 3;
    const int SPR_HTX = 4;
    const int SPR_HTY = 5;

    void gchr_ptn_draw (GameLib app, int img, short[] _p_cut, int ptn, int x, int y, int pri, int alpha, int zoom)
    {
        short[] cut = new short[6];
        // Record ptn starts at ptn * 6, so pattern 3 reads elements 18 to 23.
        cut[SPR_LEF] = _p_cut[ptn * 6 + SPR_LEF];
        cut[SPR_TOP] = _p_cut[ptn * 6 + SPR_TOP];
        cut[SPR_WID] = _p_cut[ptn * 6 + SPR_WID];
        cut[SPR_HGH] = _p_cut[ptn * 6 + SPR_HGH];
        cut[SPR_HTX] = _p_cut[ptn * 6 + SPR_HTX];
        cut[SPR_HTY] = _p_cut[ptn * 6 + SPR_HTY];

        draw_chr_cut (app, img, x, y, cut[SPR_LEF], cut[SPR_TOP], cut[SPR_WID], cut[SPR_HGH], cut[SPR_HTX], cut[SPR_HTY], pri, alpha, zoom);

        return;
    }
    
    void gchr_ptn_ctrl_draw (GameLib app, int idx, int x, int y, int pri, int alpha, int zoom)
    {
        GCHR_PTN_CTRL ctrl = gchr_ptn_ctrl_work [idx];
        // Draws up to two layers of the current table entry, layer 0 first, skipping any that are
        // -1. Each call then uses up one frame of the entry's count.
        PTN_DRAW draw_ptn = ctrl.tbl [ctrl.ptn_idx];
        int  i;
        int  ptn;

        for (i = 0; i < 2; i++)
        {
            ptn = draw_ptn.ptn [i];
            if (ptn != -1)
            {
                gchr_ptn_draw (app, ctrl.img, ctrl.cut, ptn, x, y, pri, alpha, zoom);
            }
        }
        ctrl.ptn_cnt--;
        if (ctrl.ptn_cnt <= 0)
        {
            // When the count runs out, the next entry becomes current; a terminating entry sets
            // num to -1 through gchr_ptn_ctrl_tbl_set.
            if (-1 == gchr_ptn_ctrl_tbl_set (app, idx, ctrl.ptn_idx + 1))
            {
            }
        }
    }
    
    void mini_map_png_set (GameLib app, int mapNum)
    {
        int  i;
        int  idx;
        int  to_mapNum = mapNum;

        // The picture is switched off first, so it stays off unless scr_flg[KEY_DIR_25] is set and
        // the map appears in the table.
        app.mini_map_png_act = 0;
        if (app.scr_flg [KEY_DIR_25] != 0)
        {
            // The table ends at the first row whose column 0 is -1. Column 1 selects the size
            // entry, and columns 2 and 3 give the position; the width and height come from image
            // slot 1.
            for (i = 0; mini_map_png_data_tbl [i] [0] != -1; i++)
            {
                if (mini_map_png_data_tbl [i] [0] == to_mapNum)
                {
                    idx = mini_map_png_data_tbl [i] [1];
                    app.mini_map_png_px = mini_map_png_data_tbl [i] [2];
                    app.mini_map_png_py = mini_map_png_data_tbl [i] [3];
                    app.mini_map_png_w = (short)(Iget_image_width (shared_data.all_img [1]));
                    app.mini_map_png_h = (short)(Iget_image_height (shared_data.all_img [1]));
                    app.mini_map_png_siz = mini_map_png_size_tbl [idx];
                    app.mini_map_png_act = 1;
                    break;
                }
            }
        }
    }
    
    void mini_map_png_clr (GameLib app)
    {
        // Frees image slot 1, the image whose dimensions mini_map_png_set reads and which
        // mini_map_png_draw shows.
        app.mini_map_png_act = 0;
        Iimage_free (1);
    }
    
    void mini_map_png_draw (GameLib app)
    {
        int  lefp;
        int  topp;
        
        // Centres the picture on screen; for example, a width of 600 on a 960-pixel screen gives a
        // left edge of 180. The position marker and then the frame are drawn at the same corner.
        lefp = (screen_width - app.mini_map_png_w) / 2;
        topp = (screen_height - app.mini_map_png_h) / 2;
        SprReq (shared_data.all_img [1], lefp, topp, -1, -1, -1, -1, 0, 0, SPR_ZOOM_X1, SPR_ZOOM_X1, 0, -1, 0);
        mini_map_pos_draw (app, lefp, topp);
        mini_map_waku_draw (app, lefp, topp, app.mini_map_png_w, app.mini_map_png_h);
    }
    
    void game_map_show_init (GameLib app)
    {
        int xsiz;
        int ysiz;
        int zmrt;
        int xytl;
        
        // Object positions are set from scr_hensu[1402] to scr_hensu[1404] whether or not a
        // picture was found.
        mini_map_png_set (app, app.mapNum);
        mini_map_obj_pos_set (app, app.scr_hensu [1402], app.scr_hensu [1403], app.scr_hensu [1404]);
        
        if (app.mini_map_png_act == 0)
        {
            // Without a picture, the tile map's size is measured in 60-pixel tiles. If either
            // dimension exceeds KEY_DIR_8, both the zoom divisor and the displayed tile span
            // double, from 3 and KEY_DIR_8 to 6 and twice KEY_DIR_8.
            xsiz = (app.scr_max_x - app.scr_min_x) / 60;
            ysiz = (app.scr_max_y - app.scr_min_y) / 60;
            zmrt = 3;
            xytl = KEY_DIR_8;
            if (xsiz > xytl || ysiz > xytl)
            {
                zmrt *= 2;
                xytl *= 2;
            }
            app.mini_map_zoom = (short)zmrt;
            app.mini_map_put_w = app.mini_map_put_h = (short)xytl;
        }
    }
    
    void game_map_show (GameLib app)
    {
        int  lefp;
        int  topp;
        int  posx;
        int  posy;
        int  winc;
        int  hinc;
        
        // The 2D offsets are zeroed first, so both drawing paths place the map in plain screen
        // coordinates.
        shared_data.sys_2d_ofs_x = 0;
        shared_data.sys_2d_ofs_y = 0;
        if (app.mini_map_png_act != 0)
        {
            mini_map_png_draw (app);
        }
        else
        {
            hinc = app.mini_map_put_w;
            winc = app.mini_map_put_h;
            // Pixel size is the tile span times 60 divided by the zoom; for example, 16 tiles at
            // zoom 6 give 160 pixels, centred at (960 - 160) / 2 = 400.
            posx = hinc * 60 / app.mini_map_zoom;
            posy = winc * 60 / app.mini_map_zoom;
            lefp = (960 - posx) / 2;
            topp = (640 - posy) / 2;
            mini_map_write (app, lefp, topp, hinc, winc);
            mini_map_waku_draw (app, lefp, topp, posx, posy);
        }
    }
}
