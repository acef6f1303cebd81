/*
 * Applies and clears temporary stat modifiers in battle and keeps the action queue, its snapshot
 * and the top-of-screen message slots in step, all through the shared GameLib object passed as
 * app. para_chg_dat_set changes a modifier and then calls btl_stat_flg_set, stat_counter_set and
 * dam_draw_req, and it consults ace_soubi_chk for an equipment check. The party line-up lives in
 * scr_hensu starting at 269, one character id per slot, and the line-up, equipment and semi-auto
 * helpers all index through it. The queue helpers work on btl_act_que_tbl, and act_tbl_copy and
 * keep_act_tbl_chk maintain a delayed copy of it in keep_act_que_tbl. chr_skill_draw and
 * top_msg_draw are per-frame drawing routines that read list, cursor and countdown fields from
 * app, and top_msg_draw advances those countdowns as it draws.
 */
using System;
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Modes 0–3 raise the agl, str, def and mnd modifiers, with max acting as a ceiling, and modes
    /// 4–7 lower the same four with max acting as a floor. attack_hit_flg is left true only when a
    /// change was actually applied, and the closing block uses it to choose between the optional
    /// miss draw and the effect draw.
    /// </summary>
    void para_chg_dat_set( gameSystem.GameLib app, int idx, int chg_num, int wait, int mode, int s_tim, int e_tim, int d_flg, int max, int miss_flg )
    {
        // Cleared first so that every early return, and every clamp that leaves no change, reports
        // "no effect" to the caller.
        app.attack_hit_flg = false;

        // A target whose btl_chr_def entry is -1 receives nothing; it only gets the zero-amount
        // draw when miss_flg is set.
        if( app.btl_chr_def[idx] == -1 )
        {
            if( miss_flg != 0 ) dam_draw_req( app, idx, 0, 0, 10, wait );

            return;
        }
        else
        {
            // Holding equipment 376 blocks every lowering mode (4 and above) but none of the
            // raising modes.
            if( ace_soubi_chk( app, idx, 376 ) != 0 && mode >= 4 )
            {
                if( miss_flg != 0 ) dam_draw_req( app, idx, 0, 0, 10, wait );

                return;
            }

            switch( mode )
            {
                case 0:
                    // Clamps so that the new total equals max. Example: current 2, chg_num 3, max
                    // 4 gives 5 > 4, so chg_num becomes 3 - 1 = 2 and the total becomes 4. If the
                    // modifier already sits at or above max, chg_num drops to 0 or below and
                    // nothing is applied.
                    if( app.btl_chr_add_agl[idx] + chg_num > max ) chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;

                    if( chg_num > 0 )
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;
                        // A total of exactly 8 is folded back to 0; the same check follows the
                        // update in every mode.
                        if( app.btl_chr_add_agl[idx] == 8 ) app.btl_chr_add_agl[idx] = 0;

                        app.attack_hit_flg = true;

                        // The sign of the new total picks the pair of values passed to
                        // btl_stat_flg_set. For a positive total the first flag gets 0 and the
                        // second gets 1; for a negative total this is reversed; for zero both get
                        // 1. Modes 1–7 use the same pattern, each with its own pair of flags.
                        if( app.btl_chr_add_agl[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 0 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 1 );
                        }
                        else if( app.btl_chr_add_agl[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 1 );
                        }

                        // The status counter is started only when a change was applied. Counter
                        // ids are 11 for agl, 9 for str, 10 for def and KEY_DIR_0 for mnd, and the
                        // lowering modes reuse the same ids.
                        stat_counter_set( app, idx, 11, s_tim, e_tim );
                    }
                    break;
                case 1:
                    if( app.btl_chr_add_str[idx] + chg_num > max ) chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
                    if( chg_num > 0 )
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        if( app.btl_chr_add_str[idx] == 8 ) app.btl_chr_add_str[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_str[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 0 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 1 );
                        }
                        else if( app.btl_chr_add_str[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 1 );
                        }

                        stat_counter_set( app, idx, 9, s_tim, e_tim );
                    }
                    break;
                case 2:
                    if( app.btl_chr_add_def[idx] + chg_num > max ) chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
                    if( chg_num > 0 )
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        if( app.btl_chr_add_def[idx] == 8 ) app.btl_chr_add_def[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_def[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 0 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }
                        else if( app.btl_chr_add_def[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 1 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 1 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }

                        stat_counter_set( app, idx, 10, s_tim, e_tim );
                    }
                    break;
                case 3:
                    if( app.btl_chr_add_mnd[idx] + chg_num > max ) chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
                    if( chg_num > 0 )
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        if( app.btl_chr_add_mnd[idx] == 8 ) app.btl_chr_add_mnd[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_mnd[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 0 );
                            btl_stat_flg_set( app, idx, 0x0080, 1 );
                        }
                        else if( app.btl_chr_add_mnd[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 1 );
                            btl_stat_flg_set( app, idx, 0x0080, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 1 );
                            btl_stat_flg_set( app, idx, 0x0080, 1 );
                        }

                        stat_counter_set( app, idx, KEY_DIR_0, s_tim, e_tim );
                    }
                    // mdef is copied from mnd even when no change was applied, so the two
                    // modifiers always leave this case equal; case 7 does the same.
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
                case 4:
                    // Here max is a floor. Example: current -1, chg_num -3, max -2 gives -4 < -2,
                    // so chg_num becomes -3 - (-2) = -1 and the total becomes -2. A modifier
                    // already at or below max yields chg_num ≥ 0, and the change is skipped.
                    if( app.btl_chr_add_agl[idx] + chg_num < max ) chg_num -= app.btl_chr_add_agl[idx] + chg_num - max;
                    if( chg_num < 0 )
                    {
                        app.btl_chr_add_agl[idx] += (short)chg_num;

                        if( app.btl_chr_add_agl[idx] == 8 ) app.btl_chr_add_agl[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_agl[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 0 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 1 );
                        }
                        else if( app.btl_chr_add_agl[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0001, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_4, 1 );
                        }

                        stat_counter_set( app, idx, 11, s_tim, e_tim );
                    }
                    break;
                case 5:
                    if( app.btl_chr_add_str[idx] + chg_num < max ) chg_num -= app.btl_chr_add_str[idx] + chg_num - max;
                    if( chg_num < 0 )
                    {
                        app.btl_chr_add_str[idx] += (short)chg_num;
                        if( app.btl_chr_add_str[idx] == 8 ) app.btl_chr_add_str[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_str[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 0 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 1 );
                        }
                        else if( app.btl_chr_add_str[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0002, 1 );
                            btl_stat_flg_set( app, idx, KEY_DIR_20, 1 );
                        }

                        stat_counter_set( app, idx, 9, s_tim, e_tim );
                    }
                    break;
                case 6:
                    if( app.btl_chr_add_def[idx] + chg_num < max ) chg_num -= app.btl_chr_add_def[idx] + chg_num - max;
                    if( chg_num < 0 )
                    {
                        app.btl_chr_add_def[idx] += (short)chg_num;
                        if( app.btl_chr_add_def[idx] == 8 ) app.btl_chr_add_def[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_def[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 0 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }
                        else if( app.btl_chr_add_def[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 1 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0004, 1 );
                            btl_stat_flg_set( app, idx, USER_KEY_BUTTON_MAX, 1 );
                        }

                        stat_counter_set( app, idx, 10, s_tim, e_tim );
                    }
                    break;
                case 7:
                    if( app.btl_chr_add_mnd[idx] + chg_num < max ) chg_num -= app.btl_chr_add_mnd[idx] + chg_num - max;
                    if( chg_num < 0 )
                    {
                        app.btl_chr_add_mnd[idx] += (short)chg_num;
                        if( app.btl_chr_add_mnd[idx] == 8 ) app.btl_chr_add_mnd[idx] = 0;

                        app.attack_hit_flg = true;

                        if( app.btl_chr_add_mnd[idx] > 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 0 );
                            btl_stat_flg_set( app, idx, 0x0080, 1 );
                        }
                        else if( app.btl_chr_add_mnd[idx] < 0 )
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 1 );
                            btl_stat_flg_set( app, idx, 0x0080, 0 );
                        }
                        else
                        {
                            btl_stat_flg_set( app, idx, 0x0008, 1 );
                            btl_stat_flg_set( app, idx, 0x0080, 1 );
                        }

                        stat_counter_set( app, idx, KEY_DIR_0, s_tim, e_tim );
                    }
                    app.btl_chr_add_mdef[idx] = app.btl_chr_add_mnd[idx];
                    break;
            }

            // A mode outside 0–7 matches no case, so it also ends up on the no-effect path.
            if( app.attack_hit_flg == false )
            {
                if( miss_flg != 0 ) dam_draw_req( app, idx, 0, 0, 10, wait );
            }
            else
            {
                // On success d_flg is passed through in place of the 0 used for a miss.
                dam_draw_req( app, idx, 0, d_flg, 10, wait );

                // Indices at or above btl_ply_max are enemy slots, so their status-icon timer is
                // indexed relative to the first enemy.
                if( idx >= app.btl_ply_max ) app.stat_icon_draw_time[idx-app.btl_ply_max] = KEY_DIR_ANA_ALL;
            }
        }
    }

    /// <summary>
    /// Returns 1 if idx appears among the first tag_set_idx_max entries of btl_tag_set_tbl,
    /// otherwise 0; it also returns 0 when that count is 0 or less.
    /// </summary>
    int target_set_chk( gameSystem.GameLib app, int idx ) {
        int    cnt;
        int    ret = 0;

        for( cnt = 0; cnt < app.tag_set_idx_max; ++cnt )
        {
            if( app.btl_tag_set_tbl[cnt] == idx ) { ret = 1; break; }
        }

        return ret;
    }

    /// <summary>
    /// Linear search of the owned list; returns the first position holding item_idx, or -1 when it
    /// is not present.
    /// </summary>
    int have_item_list_idx_get( gameSystem.GameLib app, int item_idx, int mode ) {
        int    i;
        int ret = -1;

        for ( i = 0 ; i < app.have_item_list_max ; i++ ) {
        
            if ( app.have_item_list[i] == item_idx ) {
            
                ret = i;
                break;
            }
        }
        return(ret);
    }

    /// <summary>
    /// Sums ace_soubi_chk over the party slots. In mode 0 the slot count comes from player_num_get,
    /// which counts filled line-up entries; any other mode uses btl_ply_max.
    /// </summary>
    int all_ace_soubi_chk( gameSystem.GameLib app, int item_no, int mode )
    {
        int    i;
        int    m_chr_max;
        int    ret = 0;

        if( mode == 0 )
            m_chr_max = player_num_get( app );
        else
            m_chr_max = app.btl_ply_max;

        for( i = 0; i < m_chr_max; ++i )
            ret += ace_soubi_chk( app, i, item_no );

        return( ret );
    }

    /// <summary>
    /// Looks up the character in party slot idx and checks whether item_no is set on it. During
    /// battle, indices from btl_ply_max upward are enemies, so they always return 0 without a
    /// lookup.
    /// </summary>
    int ace_soubi_chk( gameSystem.GameLib app, int idx, int item_no )
    {
        int    ret = 0;
        
        if ( app.battle_flg == false || idx < app.btl_ply_max ) {
            ret = chk_jewel_set( app, app.scr_hensu[269 + idx], item_no, 0 );
        }

        return ret;
    }


    /// <summary>
    /// Snapshots the 11 live queue entries into column 0 and resets each entry's per-entry delay
    /// counter in column 1.
    /// </summary>
    void act_tbl_copy( gameSystem.GameLib app ) {

            int    i;

            for ( i = 0 ; i < 11 ; i++ ) {
            
                    app.keep_act_que_tbl[i,0] = app.btl_act_que_tbl[i];
                    app.keep_act_que_tbl[i,1] = 0;
            }
    }

    /// <summary>
    /// Returns 1 when any snapshot entry differs from the live queue. In mode 1, each differing
    /// entry's counter is also advanced, and the snapshot adopts the live value on the sixth such
    /// call. Example: an entry changes, then mode-1 calls 1 to 5 leave the counter at 1 to 5, and
    /// call 6 copies the value and resets the counter. A counter is reset only by adoption or by
    /// act_tbl_copy.
    /// </summary>
    int keep_act_tbl_chk( gameSystem.GameLib app, int mode ) {

            int    i;
            int ret = 0;

            // In auto battle the snapshot is resynced at once and no difference is reported, so no
            // delay is applied.
            if ( app.btl_auto_flg == true ) {
            
                    act_tbl_copy( app );
                    return(0);
            }

            for ( i = 0 ; i < 11 ; i++ ) {
            
                    if ( app.keep_act_que_tbl[i,0] != app.btl_act_que_tbl[i] ) {
                    
                            ret = 1;
                            if ( mode == 1 ) {
                            
                                    app.keep_act_que_tbl[i,1]++;
                                    if ( app.keep_act_que_tbl[i,1] >= 6 ) {
                                    
                                            app.keep_act_que_tbl[i,0] = app.btl_act_que_tbl[i];
                                            app.keep_act_que_tbl[i,1] = 0;
                                    }
                            }
                    }
            }
            return(ret);
    }

    int keep_act_tbl_idx_get( gameSystem.GameLib app, int dat ) {

            int    i;

            for ( i = 0 ; i < 11 ; i++ ) {

                    if ( app.keep_act_que_tbl[i,0] == dat ) {
                            break;
                    }
            }
            // When dat is not in the snapshot the loop runs to its end, so the result is 11, one
            // past the last valid position.
            return(i);
    }

    /// <summary>
    /// Returns x unchanged; idx is not read.
    /// </summary>
    int pos_x_get( gameSystem.GameLib app, int idx, int x ) {

            int ret = x;

            return ret;
    }

    /// <summary>
    /// Returns y unchanged, like pos_x_get.
    /// </summary>
    int pos_y_get( gameSystem.GameLib app, int idx, int y ) {

            int ret = y;

            return(ret);
    }

    /// <summary>
    /// Walks every message slot once per call. Slot columns used here: [0] x, where 9999 marks a
    /// free slot; [1] y; [2] text index; [3] colour index; [4] style bits; [5] start delay; [6]
    /// frames left; [7] total frames.
    /// </summary>
    void top_msg_draw( gameSystem.GameLib app ) {

            int    i;

            // These reset values are overwritten with 300 further down whenever a message finishes
            // during this call.
            not_key_zero_cnt_time = 3;
            key_zero_cnt_time = 0;
            scr_msg_draw_cnt_old = scr_msg_draw_cnt = 0;

            for( i = 0; i < KEY_DIR_18; ++i )
            {
                // Free slots are skipped entirely.
                if( app.top_msg_tbl[i][0] == 9999 ) continue;

                // A slot waits out its start delay before drawing. Both countdowns in this method
                // stand still while rireki_disp_flg is nonzero.
                if( app.top_msg_tbl[i][5] > 0 )
                {
                    if( app.rireki_disp_flg == 0 ) --app.top_msg_tbl[i][5];
                }
                else
                {
                    int    j;
                    int    bg_col_r;
                    int    bg_col_g;
                    int    bg_col_b;
                    int    bg_col_a;
                    int    xx;
                    int    yy;


                    if( app.top_msg_tbl[i][6] > 0 )
                    {
                        j = (int)4;

                        setHutiColor( app, 0 );

                        // Style bit 2 replaces the default value 4 with 0, and bit 1 then ORs in
                        // 1, so drawString_sub receives 4, 5, 0 or 1.
                        if( ( app.top_msg_tbl[i][4] & 2 ) != 0 ) j = 0;
                        if( ( app.top_msg_tbl[i][4] & 1 ) == 1 )
                        {
                            j |= 1;
                            setHutiColor( app, 0 );
                        }

                        bg_col_a = 96;
                        // Fades in and out using elapsed = [7] - [6]. The first three frames and
                        // the last three use colour scaled by KEY_DIR_21/100 with alpha
                        // KEY_DIR_19; the next band, elapsed 3–5 or six frames left or fewer, uses
                        // 66% colour with alpha 63; otherwise the full colour is used with alpha
                        // 96. Example: total 100, left 50 gives elapsed 50, so full colour.
                        if( ( app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] ) / 3 == 0 || app.top_msg_tbl[i][6] <= 3 )
                        {
                            bg_col_r = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_4 & 0xff ) * KEY_DIR_21 / 100;
                            bg_col_g = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 0xff ) * KEY_DIR_21 / 100;
                            bg_col_b = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff ) * KEY_DIR_21 / 100;
                            __setColor( app, bg_col_r << KEY_DIR_4 | bg_col_g << 8 | bg_col_b );
                            bg_col_a = KEY_DIR_19;
                        }
                        else if( ( app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6] ) / 3 == 1 || app.top_msg_tbl[i][6] <= 6 )
                        {
                            bg_col_r = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> KEY_DIR_4 & 0xff ) * 66 / 100;
                            bg_col_g = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] >> 8 & 0xff ) * 66 / 100;
                            bg_col_b = ( top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] & 0xff ) * 66 / 100;
                            __setColor( app, bg_col_r << KEY_DIR_4 | bg_col_g << 8 | bg_col_b );
                            bg_col_a = 63;
                        }
                        else
                        {
                            __setColor( app, top_msg_col_tbl[(int)app.top_msg_tbl[i][3]] );
                        }

                        // The background bar is drawn only when scr_flg[179] is 1. It starts 4
                        // pixels above the text, and when screen_ofx is nonzero it widens to the
                        // full screen width.
                        if( app.scr_flg[179] == 1 )
                        {
                            xx = 0;
                            yy = 960;
                            if( screen_ofx != 0 )
                            {
                                xx = -screen_ofx;
                                yy = screen_width;
                            }
                            fillRectRGB( xx, app.top_msg_tbl[i][1] - 4, yy, KEY_DIR_SC_UP, ( bg_col_a & 0xff ) << KEY_DIR_12, 0, 1 );
                        }
                        // The message is drawn with the KEY_DIR_24 font, and the font is then
                        // switched back to KEY_DIR_14 for other drawing.
                        setFont( 0, KEY_DIR_24 );
                        drawString_sub( app, get_pname_chg( app, app.top_msg[(int)app.top_msg_tbl[i][2]] ), (int)app.top_msg_tbl[i][0], (int)app.top_msg_tbl[i][1], j );
                        setFont( 0, KEY_DIR_14 );
                        if( app.rireki_disp_flg == 0 ) --app.top_msg_tbl[i][6];
                    }

                    // This also runs in the same frame as the last draw, and it runs for a slot
                    // whose [6] was already 0, which finishes without drawing.
                    if( app.top_msg_tbl[i][6] == 0 )
                    {
                        app.keep_scr_name = "";
                        app.save_now_scr_msg[0] = "";
                        app.save_now_scr_msg[1] = get_pname_chg( app, app.top_msg[i] );
                        for( j = 2; j < 4; ++j ) app.save_now_scr_msg[j] = "";

                        // The finished message is placed alone in save_now_scr_msg before
                        // msg_rireki_set is called, with the other lines emptied.
                        msg_rireki_set( app );

                        not_key_zero_cnt_time = 300;
                        key_zero_cnt_time = 0;

                        // Frees the slot: the 9999 marker makes later calls skip it, and the
                        // active count drops by one.
                        app.top_msg_tbl[i][0] = 9999;
                        app.top_msg[i] = "";
                        --app.top_msg_tbl_cnt;
                    }
                }
            }
    }

    /// <summary>
    /// Returns the line-up position of chr among the first five slots; an absent chr also returns
    /// 0, the same as slot 0.
    /// </summary>
    int btl_narabi_idx_get( gameSystem.GameLib app, int chr ) {

            int    i;
            int ret = 0;

            for ( i = 0 ; i < 5 ; i++ ) {
            
                if ( app.scr_hensu[269 + i] == chr ) {

                    ret = i;
                    break;
                }
            }
            return(ret);
    }

    /// <summary>
    /// Same search as btl_narabi_idx_get, but returns -1 when chr is absent, so callers can tell
    /// "not in the party" apart from slot 0.
    /// </summary>
    int btl_narabi_idx_get2( gameSystem.GameLib app, int chr ) {

            int    i;
            int ret = -1;

            for ( i = 0 ; i < 5 ; i++ ) {
            
                    if ( app.scr_hensu[269 + i] == chr ) {
                    
                            ret = i;
                            break;
                    }
            }
            return(ret);
    }

    /// <summary>
    /// Stores the action and its data per character id rather than per slot, at 984 and 992 plus
    /// the id; the two blocks are 8 apart, so ids 0–7 land on distinct entries. The write is
    /// skipped while bcombo_ply_flg or time_stop_flg is set.
    /// </summary>
    void semi_auto_dat_set( gameSystem.GameLib app, int idx, int koudou, int dat ) {

            if ( app.bcombo_ply_flg == false && app.time_stop_flg == 0 ) {
            
                    app.scr_hensu[984 + app.scr_hensu[269 + idx]] = (short)koudou;
                    app.scr_hensu[992 + app.scr_hensu[269 + idx]] = (short)dat;

            }
    }

    int item_idx_start_get( gameSystem.GameLib app, int mode ) {

            int ret = 0;
            short ad = 6;

            if ( mode == 4 )
            
                    ad = 6;


            // Start index for the visible list, rounded up to an even number. itemIdx below 6
            // gives 0; 6 gives 1, rounded to 2; 7 gives 2; 8 gives 3, rounded to 4.
            if ( app.itemIdx >= ad ) {
            
                    ret = app.itemIdx - ad + 1;
                    if ( ( ret % 2 ) == 1 ) {
                    
                            ret++;
                    }
            }
            
            return(ret);
    }

    /// <summary>
    /// Re-inserts idx into the action queue by its btl_act_que_time_cnt value. Characters with
    /// negative hp are left untouched, but those at exactly 0 are still sorted.
    /// </summary>
    void btl_que_chr_sort( gameSystem.GameLib app, int idx ) {

            int    i;
            int    r;

            if ( app.btl_chr_hp[idx] < 0 )
            
                    return;


            // The old position is read before deletion because it bounds the search below.
            r = que_tbl_pos_get( app, idx );

            btl_que_chr_del( app, idx );

            // Scans from the last live slot, btl_chr_max minus btl_chr_death minus 1, back toward
            // the front, shifting each earlier entry one place later while idx's count is larger.
            // Because the scan stops at the old position r, idx can only stay where it was or move
            // later in the queue.
            for ( i = app.btl_chr_max - app.btl_chr_death - 1 ; i > 0 ; i-- ) {
            
                    if ( app.btl_act_que_time_cnt[idx] > app.btl_act_que_time_cnt[app.btl_act_que_tbl[i-1]] && i != r ) {
                    
                            app.btl_act_que_tbl[i] = app.btl_act_que_tbl[i-1];
                            continue;

                    }
                    app.btl_act_que_tbl[i] = (short)idx;
                    break;
            }
    }

    /// <summary>
    /// Integer arithmetic: column 7 percent of use_chr_mnd, raised to the column KEY_DIR_1 minimum,
    /// capped by column 11 unless that column is -1, then halved during a combo. Example: 150% of
    /// 40 gives 60, a minimum of 80 gives 80, a cap of 70 gives 70, and a combo gives 35.
    /// </summary>
    int heel_hp_damage_get( gameSystem.GameLib app, int use_chr_mnd, int skl_no ) {

            int    dumage;
            int ret = 0;
    
            dumage = skill_data_tbl[skl_no][7] * use_chr_mnd / 100;
        
            if( dumage < skill_data_tbl[skl_no][KEY_DIR_1] ) dumage = skill_data_tbl[skl_no][KEY_DIR_1];
            if( skill_data_tbl[skl_no][11] != -1 ) {
            
                if( dumage > skill_data_tbl[skl_no][11] ) dumage = skill_data_tbl[skl_no][11];
            }
            
            if( app.bcombo_ply_flg == true )
            
                    dumage = dumage / 2;
            

            ret = dumage;

            return(ret);
    }

    /// <summary>
    /// Target range: idx ≥ 0 selects that character alone, -2 selects the enemy slots from
    /// btl_ply_max to btl_chr_max, and any other negative value selects the party slots below
    /// btl_ply_max.
    /// </summary>
    void rand_ijyou_set( gameSystem.GameLib app, int idx ) {

            int    i_chr;
            int    r;
            int    e_cnt;
            int    p_start;
            int[]  r_flg = { 1, 1, 1, 1, 1, 1 };

            p_start = 0;
            e_cnt = app.btl_ply_max;
            if( idx >= 0 )
            {
                p_start = idx;
                e_cnt = idx + 1;
            }
            else if( idx == -2 )
            {
                p_start = app.btl_ply_max;
                e_cnt = app.btl_chr_max;
            }
            
            // Only characters with hp above 0 are affected. Within one call, each living target
            // draws a different effect number from 0 to 5, until all six have been used.
            for( i_chr = p_start; i_chr < e_cnt; ++i_chr ) {
            
                if( app.btl_chr_hp[i_chr] > 0 )
                {
                    for( r = 0; r < r_flg.Length; ++r ) {
                
                        if( r_flg[r] != 0 ) break;
                    }

                    // Once all six numbers have been drawn, every remaining target gets effect 0.
                    // Otherwise the while loop below is certain to end, because at least one flag
                    // is still set.
                    if( r == r_flg.Length )
                    {
                        r = 0;
                    }
                    else
                    {
                        while( true )
                        {
                            r = NextRandom( app ) % r_flg.Length;
                            if( r_flg[r] != 0 )
                            {
                                r_flg[r] = 0;
                                break;
                            }
                        }
                    }
                
                    // Cleared so that each counter below starts only if attack_hit_flg is true
                    // after its btl_status_set call.
                    app.attack_hit_flg = false;
                
                    // Effects 0, 1, 2 and 4 apply statuses 9, 10, 11 and KEY_DIR_1 with the value
                    // 100, and start counters 1, 2, 4 and 6 with the values 3 and 5. Effects 3 and
                    // 5 apply nothing.
                    if( r == 0 )
                    {
                        btl_status_set( app, i_chr, 9, 100 );
                        if( app.attack_hit_flg == true ) stat_counter_set( app, i_chr, 1, 3, 5 );
                    }
                    else if( r == 1 )
                    {
                        btl_status_set( app, i_chr, 10, 100 );
                        if( app.attack_hit_flg == true ) stat_counter_set( app, i_chr, 2, 3, 5 );
                    }
                    else if (r == 2)
                    {
                        btl_status_set( app, i_chr, 11, 100 );
                        if( app.attack_hit_flg == true ) stat_counter_set( app, i_chr, 4, 3, 5 );
                    }
                    else if (r == 3)
                    {
                        continue;
                    }
                    else if (r == 4)
                    {
                        btl_status_set( app, i_chr, KEY_DIR_1, 100 );
                        if( app.attack_hit_flg == true )
                        {
                            stat_counter_set( app, i_chr, 6, 3, 5 );
                            // Only effect 4 also sets bit 0x40000 on the character, and only when
                            // the status took hold.
                            app.btl_chr_flg[i_chr] |= 0x40000;
                        }
                    }
                }
            }
    }

    /// <summary>
    /// Draws the skill or magic list for the character in slot show_chr: header, description box,
    /// list, scroll bar and empty or combo prompts. Layout depends on m_mode, selBtl,
    /// show_skill_flg and bcombo_ply_flg.
    /// </summary>
    void chr_skill_draw( gameSystem.GameLib app, int m_mode )
    {
        int index;
        int i = 0;
        int yy;
        int loop_cnt = 0;
        int line_ofy = 0;
        int yb;
        int sel_sys = 0;
        int str_draw_y = 2;
        int tmp_draw_y = 6;
        int window_h = 114;
        int xx;
        int xx3 = 0;
        string tmpstr;
        string[] _zoku = { "剣", "鞭", "尻尾", "パラソル", "扇" };
        string[] _zokuEng = { "Sword", "Whip", "Tail", "Parasol", "Fan" };

        // index is a character id taken from the line-up, not a slot number.
        index = app.scr_hensu[269 + app.show_chr];

        // i offsets the list vertically, loop_cnt offsets the description box, and line_ofy
        // offsets the menu line. str_draw_y later selects the layout variant and the wording of
        // the empty-list message.
        if( m_mode == 0 || m_mode == 1 )
        {
            sel_sys = app.selSys;

            if( m_mode == 1 )
            {
                if( app.selBtl == 1 || app.selBtl == 7 )
                {
                    str_draw_y = 3;
                    if( app.selBtl == 7 ) str_draw_y = 4;
                    sel_sys = 1;
                    draw_ptn_sub2( app, KEY_DIR_ANA_ALL4 + index, 429, 4, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0 );
                }
                else
                {
                    use_zoku_icon_draw( app, 186, 4, app.selGrp, app.selSys == 0 ? 1 : 0 );
                }
                // During a combo in mode 1, the list, the description box and the menu line all
                // move down by 59 together.
                if( app.bcombo_ply_flg == true )
                {
                    yb = 59;
                    i = loop_cnt = line_ofy = yb;
                }
            }
        }
        else if( m_mode == 4 )
        {
            // Mode 4 moves the list down by 62 and the description box by 143, lengthens the
            // scroll bar by 82, and uses 8 rows of 103 in place of 6 rows of 114.
            i = 62;
            loop_cnt = 143;
            xx3 = 82;
            window_h = 103;
            tmp_draw_y = 8;
            if( app.show_skill_flg == 1 )
            {
                str_draw_y = 3;
                sel_sys = 1;
            }
            else
            {
                str_draw_y = 5;
                sel_sys = app.selSys;
            }
        }

        if( app.show_skill_flg == 0 )
        {
            if( m_mode != 1 ) use_zoku_icon_draw( app, 186, 4, app.selGrp, sel_sys == 0 ? 1 : 0 );

            menu_line_draw( app, -screen_ofx, 72 + line_ofy, screen_width );
        }
        else
        {
            // Draws the name window in two passes, once before and once after the title and
            // portrait, passing 1 and then 2.
            name_window_draw_sub( app, 209, 0, 542, KEY_DIR_ANA_ALL3, 1 );

            __setColor( app, 0xffffff );
            _drawString( app.menu_title, 243, 12 );
            menu_bup_draw( app, 515, 4, index, 0, 0 );
            name_window_draw_sub( app, 209, 0, 542, KEY_DIR_ANA_ALL3, 2 );
            menu_line_draw( app, -screen_ofx, 133, screen_width );

            if( app.show_skill_flg != 1 ) use_zoku_icon_draw( app, 186, 63, app.selGrp, sel_sys == 0 ? 1 : 0 );
            else
            {
                string rt;
                if (japan)
                {
                    rt = "スキル";
                }
                else
                {
                    rt = " Skill";
                }
                
                window_draw( app, 348, 66, 264, KEY_DIR_ANA_ALL2, SYS_KEY_BUTTON_ON );
                
                if (japan)
                {
                    // chr_soubi_wep_tbl[index][0] picks one of the five weapon-type labels, so the
                    // value must be in the range 0–4.
                    drawStringCenter( _zoku[chr_soubi_wep_tbl[index][0]] + rt, 480, 78 );
                }
                else
                {
                    drawStringCenter( _zokuEng[chr_soubi_wep_tbl[index][0]] + rt, 480, 78 );
                }

            }
        }

        // The description box tracks loop_cnt, so it moves together with the combo and mode-4
        // offsets.
        window_draw( app, -screen_ofx, 419 + loop_cnt, screen_width, 78, 8 );

        if( app.have_item_list_max > 0 )
        {
            __setColor( app, 0xffffff );
            // Each skill has two description lines stored at (id << 1) and (id << 1) + 1. Example:
            // id 5 uses entries 10 and 11. The element prompt is shown instead only in mode 1
            // while sel_sys is 0.
            if( m_mode != 1 || sel_sys != 0 )
            {
                for( yy = 0; yy < 2; yy++ )
                {
                    if (japan)
                    {
                        _drawString( skill_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + yy], 96, 429 + yy * KEY_DIR_20 + loop_cnt );
                    }
                    else
                    {
                        _drawString( e_skill_setumei_tbl[(app.have_item_list[app.itemIdx] << 1) + yy], 96, 429 + yy * KEY_DIR_20 + loop_cnt );
                    }
                }
            }
            else
            {
                if (japan)
                {
                    _drawString( "使用する魔法の属性を選択して下さい。", 96, 429 + loop_cnt );
                }
                else
                {
                    _drawString( "Select a magic elemental.", 96, 429 + loop_cnt );
                }
            }
        }

        if( app.have_item_list_max > 0 )
        {
            // selBtl 7 uses a narrower list at x 291 with half-height rows, moved down by one
            // window_h, and passes 1 where the other layout passes 2. The drag area and
            // item_list_draw are given matching values in each layout.
            if( app.selBtl == 7 ) drag_area_set( 0, 291, KEY_DIR_21 + i + window_h, 786, window_h * ( tmp_draw_y / 2 ) + 100, 0, 50, tmp_draw_y, 1, 377, 100, 196,
                                             window_h / 2 );
            else drag_area_set( 0, 95, KEY_DIR_21 + i, 786, window_h * ( tmp_draw_y / 2 ) + 100, 0, 50, tmp_draw_y, 2, 377, 100, 393, window_h );
        }

        // Passed on to item_list_draw: -2 while sel_sys is 0, otherwise -1.
        xx = -1;
        if( sel_sys == 0 ) xx = -2;

        if( app.selBtl == 7 )
        {
            if (japan)
            {
                item_list_draw( app, 291, 83 + i + window_h, 377, 100, 196, window_h / 2, app.have_item_list, skill_name_tbl, ref app.itemIdxSta, tmp_draw_y, app.have_item_list_max, 1, app.itemIdx, xx, str_draw_y, -1 );
            }
            else
            {
                item_list_draw( app, 291, 83 + i + window_h, 377, 100, 196, window_h / 2, app.have_item_list, e_skill_name_tbl, ref app.itemIdxSta, tmp_draw_y, app.have_item_list_max, 1, app.itemIdx, xx, str_draw_y, -1 );
            }
        }
        else
        {
            if (japan)
            {
                item_list_draw( app, 95, 83 + i, 377, 100, 393, window_h, app.have_item_list, skill_name_tbl, ref app.itemIdxSta, tmp_draw_y, app.have_item_list_max, 2, app.itemIdx, xx, str_draw_y, -1 );
            }
            else
            {
                item_list_draw( app, 95, 83 + i, 377, 100, 393, window_h, app.have_item_list, e_skill_name_tbl, ref app.itemIdxSta, tmp_draw_y, app.have_item_list_max, 2, app.itemIdx, xx, str_draw_y, -1 );
            }
        }

        // The str_draw_y value 4, which is set only for selBtl 7 in mode 1, draws no scroll bar.
        if( str_draw_y != 4 )
        {
            // loop_cnt is reused here as the number of entries beyond the visible rows, so its
            // layout value is no longer needed. Example: 10 skills with tmp_draw_y 6 gives 6, and
            // the bar length is (6 + 1) / 2 * 114 = 342.
            loop_cnt = app.have_item_list_max - ( tmp_draw_y - 2 );
            if( loop_cnt < 0 ) loop_cnt = 0;
            // The thumb position is the start index halved (two entries per row) times the row
            // height; itemIdxSta 4 with window_h 114 gives 228.
            draw_item_bar_analog( app, 922, 88 + i, 315 + xx3, ( loop_cnt + 1 ) / 2 * window_h, window_h, app.itemIdxSta / 2 * window_h );
        }

        __setColor( app, 0xffffff );
        // Empty-list wording: mode 4 uses the "nothing learned" text, str_draw_y 3 uses the "no
        // usable skills" text, and every other case uses the "no usable magic" text.
        if( app.have_item_list_max == 0 )
        {
            if( m_mode == 4 )
            {
                if (japan)
                {
                    drawStringCenter( "何も習得していません", 480, 235 + i );
                }
                else
                {
                    drawStringCenter( "Nothing has been learned.", 480, 235 + i );
                }
            }
            else if( str_draw_y == 3 )
            {
                if (japan)
                {
                    drawStringCenter( "使用できるスキルがありません", 480, 235 + i );
                }
                else
                {
                    drawStringCenter( "No useable skills.", 480, 235 + i );
                }
            }
            else
            {
                if (japan)
                {
                    drawStringCenter( "使用できる魔法がありません", 480, 235 + i );
                }
                else
                {
                    drawStringCenter( "No useable magic.", 480, 235 + i );
                }
            }
        }
        else
        {
            if( app.bcombo_ply_flg == true )
            {
                tmpstr = "";
                // The instruction text differs for the first combo pick (stan_skill_list_idx 0)
                // and for the later picks.
                if( app.stan_skill_list_idx == 0 )
                {
                    if (japan)
                    {
                        drawStringCenter( "発動したい技を選択して下さい。「自動選択」ボタンを", 330, 73 );
                        drawStringCenter( "押すと、残り回数分習得時期が新しい攻撃技を選択します。", 330, 100 );
                    }
                    else
                    {
                        drawStringCenter( "Select a skill to use. Pressing ”Auto-Select” will cause", 330, 73  );
                        drawStringCenter( "any remaining attacks to use the newest learned skill.", 330, 100 );
                    }

                }
                else
                {
                    if (japan)
                    {
                        drawStringCenter( "発動したい技を選択して下さい。「対象選択へ」ボタンを", 330, 73 );
                        drawStringCenter( "押すと、対象エリアの選択画面に移行します。", 330, 100 );
                    }
                    else
                    {
                        drawStringCenter( "Select a skill to use. Pressing ”Target” will move to the", 330, 73 );
                        drawStringCenter( "target area selection screen.", 330, 100 );
                    }
                }

                if (japan)
                {
                    // Remaining picks are bcombo_num_max minus the picks already made, drawn in
                    // yellow.
                    tmpstr = string.Format( "残り選択回数：{0}回", app.bcombo_num_max - app.stan_skill_list_idx );
                }
                else
                {
                    tmpstr = String.Format( "Remaining attacks: {0}", app.bcombo_num_max - app.stan_skill_list_idx );
                }
                
                __setColor( app, 0xffff00 );
                setHutiColor( app, 0 );
                drawString_sub( app, tmpstr, 686, 84, 4 );
            }
        }
    }

    /// <summary>
    /// Counts the non-negative entries among the six line-up slots starting at scr_hensu[269], with
    /// no requirement that the filled slots be contiguous.
    /// </summary>
    int player_num_get( gameSystem.GameLib app ) {

            int    i;
            int ret = 0;

            for ( i = 0 ; i < 6 ; i++ ) {

                if ( app.scr_hensu[269 + i] >= 0 ) {
                        ret++;
                }
            }
            
            return(ret);
    }

}
