public partial class gameSystem {
    /// <summary>
    /// Syncs the object slots that start at obj_chr_idx with the makObjIdx list, one slot per entry
    /// up to makObjCnt. A slot whose gchr_flg has bit 0 set and whose gchr_flg2 has bit 1 clear is
    /// reset only when its list entry is 0: its flags become KEY_DIR_5 and 2 and its char type
    /// becomes 2. A slot not matching that test is rebuilt from byte code at its entry's offset,
    /// but only when the entry is nonzero and gchr_flg2 bit 1 is set. A slot that passes the first
    /// test but has a nonzero entry is left untouched.
    /// </summary>
    private void sub_obj_make_ctrl( GameLib app) {
        app.obj_chr_cnt = app.makObjCnt;
        int j;
        for( j = 0; j < app.obj_chr_cnt ; j ++ ) {
            int flg = app.makObjIdx[j];
            int i = j + app.obj_chr_idx ;
            // Example: j = 2 with obj_chr_idx 10 checks slot 12; because this is an if/else-if, a
            // slot with bit 0 set and flg2 bit 1 clear never reaches the rebuild branch, even when
            // its entry is nonzero.
            if( (app.gchr_flg[i] & 1) != 0 && (app.gchr_flg2[i] & 2) ==0) {
                if (flg == 0) {
                    app.gchr_flg [i] = KEY_DIR_5;
                    app.gchr_flg2[i] = 2;
                    app.gchr_char_type[i] = 2;
                    // Setting gchr_flg2 to 2 is what lets the rebuild branch below pick this slot
                    // up on a later call, once its makObjIdx entry turns nonzero.
                    app.map_rewrite_flg = 1;
                }
            }
            else if( flg != 0 && (app.gchr_flg2[i] & 2) != 0 ) {
                // Both flag words are zeroed before gchr_Chara runs, so the rebuilt character
                // starts from the values passed in rather than from the old bits.
                app.gchr_flg [i] = 0;
                app.gchr_flg2[i] = 0;
                // The byte at flg + 3 carries two fields: its upper nibble and its lower bits,
                // each masked with KEY_DIR_3, become two separate arguments below. The remaining
                // arguments come from the bytes at flg + 1, 2 and 4 to 11, plus flg + KEY_DIR_0.
                sbyte tmp = (sbyte)get_byte_code( app, flg + 3 );
                gchr_Chara( app, i ,
                    (short)get_byte_code( app, flg + 4 ),
                    (short)get_byte_code( app, flg + 5 ),
                    (sbyte)get_byte_code( app, flg + 1 ),
                    (sbyte)get_byte_code( app, flg + 2 ),
                    (sbyte)((tmp >> 4) & KEY_DIR_3),
                    (sbyte)(tmp & KEY_DIR_3),
                    (short)get_byte_code( app, flg + 6 ),
                    (short)get_byte_code( app, flg + 7 ),
                    (short)get_byte_code( app, flg + 8 ),
                    (short)get_byte_code( app, flg + 9 ),
                    (short)get_byte_code( app, flg + 10 ),
                    (sbyte)get_byte_code( app, flg + 11 ),
                    (sbyte)get_byte_code( app, flg + KEY_DIR_0 ),
                    0, -1, 0 );
            }
        }
    }

    /// <summary>
    /// Mode 0 means a matching event is actually started, not just tested.
    /// </summary>
    private bool Scr_event_go_chk( GameLib app, short ev_num ) {
        return Scr_event_go_chk_sub( app, ev_num, 0 );
    }

    
    /// <summary>
    /// Looks up the event for character ev_num in make table 1 and reports whether it would run.
    /// With mode 0 it also commits the event. With any other mode the script state is left alone,
    /// apart from the makParCnt reset and whatever eve_msg_go_chk does. Returns false when the
    /// character is flagged 0x20000000, is of char type 1, or a script is already active.
    /// </summary>
    private bool Scr_event_go_chk_sub( GameLib app, short ev_num, sbyte mode ) {
        int mes_adr;
        int mak_no;
        int a;
        bool ret_flg = false;

        // The scr_flg[KEY_DIR_24] and scr_hensu[3] tests are the same values that mode 0 sets
        // below, so once an event starts, further calls return false until something else clears
        // them.
        if( ((app.gchr_flg[ev_num] & 0x20000000 )== 0) &&
            app.scr_flg[KEY_DIR_24] == 0 &&
            app.scr_hensu[3] == 0 && app.gchr_char_type[ev_num] != 1) {

            // These four scr_hensu entries are written before the table lookup, so they change
            // even when no event is found.
            app.scr_hensu[2] = app.scr_hensu[KEY_DIR_3];
            app.scr_hensu[10] = (short)(ev_num & 0xff);
            app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
            mes_adr = scr_action_chk_sub( app, app.scr_hensu[KEY_DIR_3], tbl_make_base[1],
                                      tbl_make_makFlg[1], mode);
            // A negative address means no table entry matched; mak_no 0 at the matched address
            // also means nothing to run.
            if( mes_adr >= 0 ) {
                mak_no = get_byte_code( app, mes_adr + 1 );
                if( mak_no != 0 ) {
                    a = 1;
                    // For this mak_no the event only proceeds when eve_msg_go_chk finds a message
                    // for the current map event. That check stores its key or 9999 in
                    // scr_hensu[278] even during a probe with a nonzero mode.
                    if( mak_no == KEY_DIR_10 ) {
                        if( !eve_msg_go_chk( app ) )  a = 0;
                    }
                    if( a == 1 ) {
                        // The makParCnt reset happens in probe mode as well, before the mode test.
                        if( mak_no == 4 && app.set_par_flg == 0 ) {
                            app.makParCnt = 0;
                        }

                        // Committing an event clears movKey and records the character in
                        // eve_chr_num. It stores the event kind in scr_hensu[3] and raises
                        // scr_flg[KEY_DIR_24]; Scr_lock_chk then reports the script as busy.
                        if( mode == 0 ) {
                            app.movKey = 0;
                            app.eve_chr_num = ev_num;
                            app.scr_hensu[3] = (short)mak_no;
                            app.scr_hensu[0] = 2;
                            app.scr_flg[KEY_DIR_24] = 1;
                        }
                        ret_flg = true;
                    }
                }
            }
        }
        return ret_flg;
    }


    /// <summary>
    /// Returns true while a script, message or scripted move should block normal input. Each
    /// blocking path also sets SYS_KEY_BUTTON_ON in shared_data.sys_window_flg, except when
    /// scr_msg_wait is 2.
    /// </summary>
    private bool Scr_lock_chk( GameLib app ) {
        // A pending NPC event request blocks input until player_walk_end_flg reaches 7, which
        // chr_mov_ctrl sets when a move that involved the player finishes.
        if (app.npc_eve_req != -1 && app.player_walk_end_flg != 7) {
            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            return true;            
        }
        // This early exit lets input through even if other busy conditions below still hold, as
        // long as the message wait state is 3 and no next move is pending.
        if (app.scr_msg_wait == 3 && app.mov_next_chk == false) {
            return false;
        }

        if( app.scr_flg[KEY_DIR_24] != 0 || app.scr_hensu[3] != 0 || app.chr_mov_flg != 0 ||
            app.scr_msg_idx != -1 || app.scr_msg_wait != 0) {

            shared_data.sys_window_flg |= SYS_KEY_BUTTON_ON;
            // In wait state 2 input is still reported as locked, but the button flag is withdrawn.
            if (app.scr_msg_wait == 2) {
                shared_data.sys_window_flg &= ~SYS_KEY_BUTTON_ON;
            }
            return true;
        }
        return false;
    }


    /// <summary>
    /// Steps through a movement script in byte code starting at idx, using chr_mov_flg as its
    /// state. 0 means start, 2 means read the next code, and 1 means a move is under way;
    /// chr_mov_code_get switches 1 back to 2. Each call handles any run of character-switch and
    /// flag codes (-127, -126, -125), then stops at the first move or end code. Returns true only
    /// on the call that finishes the script.
    /// </summary>
    private bool chr_mov_ctrl(GameLib app, int idx) {
        bool end_chk = false;
        bool loop_flg;
        
        sbyte code;
        short temp;

        // The first call defaults to moving the player at speed KEY_DIR_3 over distance 60 and
        // marks the character with 0x00040000. Setting chr_mov_x and chr_mov_y to -1 means no
        // target position.
        if( app.chr_mov_flg == 0 ) {
            app.chr_mov_ply = 0;
            app.chr_mov_idx = 0;
            app.chr_mov_flg = 2;
            app.chr_mov_num = (sbyte)app.plyIdx;
            app.chr_mov_spd = KEY_DIR_3;
            app.chr_mov_dis = 60;
            app.gchr_flg[app.chr_mov_num] |= 0x00040000;
            app.chr_mov_x = app.chr_mov_y = -1;
        }

        if( app.chr_mov_flg == 2 ) {
            loop_flg = true;
            while( loop_flg ) {
                code = (sbyte)get_byte_code( app, idx + app.chr_mov_idx );
                switch( code ) {
                // End code: the script finishes only once the mover's drawn position equals its
                // object position; until then chr_mov_idx is not advanced, so the same end code is
                // read again on the next call.
                case -128:
                    if( app.gchr_x[app.chr_mov_num] == app.gchr_object_x[app.chr_mov_num] &&
                        app.gchr_y[app.chr_mov_num] == app.gchr_object_y[app.chr_mov_num] ) {

                        if( app.chr_mov_ply != 0 ) {
                            app.player_walk_end_flg = 7;
                        }
                        // 0x000400c0 covers both the 0x00040000 marker set at start or on a switch
                        // and the 0x000000c0 bits set by code -126, so all of them are cleared
                        // together.
                        app.gchr_flg[app.chr_mov_num] &= ~0x000400c0;
                        app.chr_mov_flg = 0;
                        end_chk = true;                        
                    }
                    else {
                        app.map_rewrite_flg = 1;
                    }
                    loop_flg = false;
                    break;
                // Switches the moving character: the current one loses its bits, the next byte
                // gives the new index, and the code consumes two bytes in all.
                case -127:
                    app.gchr_flg[app.chr_mov_num] &= ~0x000400c0;
                    app.chr_mov_idx ++;
                    app.chr_mov_num = (sbyte)get_byte_code( app, idx + app.chr_mov_idx );
                    app.gchr_flg[app.chr_mov_num] |= 0x00040000;
                    app.chr_mov_idx ++;
                    break;
                case -126:
                    app.gchr_flg[app.chr_mov_num] |= 0x000000c0;
                    app.chr_mov_idx ++;
                    break;
                case -125:
                    app.gchr_flg[app.chr_mov_num] &= ~0x000000c0;
                    app.chr_mov_idx ++;
                    break;
                // Starts a move whose direction comes from the mover's facing. Depending on
                // scr_hensu[3], it copies that facing to character 1 and scr_flg[KEY_DIR_27], or
                // faces direction 2 and saves the player's position, possibly at a faster speed.
                // Otherwise it turns toward character 1 and targets its object position. In each
                // case the distance resets to 60 and the player is flagged as involved.
                case -123:
                    if( app.scr_hensu[3] == KEY_DIR_15 ) {
                        app.scr_flg[KEY_DIR_27] = (app.gchr_muki[1] =
                                                   app.gchr_muki[app.chr_mov_num]);
                    }
                    else if( app.scr_hensu[3] == KEY_DIR_29 ) {
                        app.gchr_muki[app.chr_mov_num] = 2;
                        // The faster speed applies only when sys_save[KEY_DIR_12] shares a bit
                        // with KEY_DIR_3.
                        if( (app.sys_save[KEY_DIR_12] & KEY_DIR_3) != 0 )
                            app.chr_mov_spd = KEY_DIR_18;
                        app.ply_old_x = app.gchr_x[app.plyIdx];
                        app.ply_old_y = app.gchr_y[app.plyIdx];
                    }
                    else {
                        temp = 1;
                        // The facing is recomputed only when the move direction differs from it;
                        // the direction is taken from the player's position toward character temp.
                        if( app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num] ) {
                            app.gchr_muki[app.chr_mov_num] =
                                move_muki_get( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                             app.gchr_x[temp], app.gchr_y[temp] );
                        }
                        app.chr_mov_x = app.gchr_object_x[temp];
                        app.chr_mov_y = app.gchr_object_y[temp];
                    }
                    app.chr_mov_dis = 60;
                    app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                    app.map_rewrite_flg = 1;
                    app.chr_mov_ply = 1;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx ++;
                    loop_flg = false;
                    break;
                // Same as -123 but aimed at character 2, with scr_flg[KEY_DIR_28] receiving the
                // copied facing.
                case -122:
                    if( app.scr_hensu[3] == KEY_DIR_17 ) {
                        app.scr_flg[KEY_DIR_28] = (app.gchr_muki[2] = app.gchr_muki[app.chr_mov_num]);
                    }
                    else {
                        temp = 2;
                        if( app.gchr_move_muki[app.chr_mov_num] != app.gchr_muki[app.chr_mov_num] ) {
                            app.gchr_muki[app.chr_mov_num] =
                                move_muki_get( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx],
                                             app.gchr_x[temp], app.gchr_y[temp] );
                        }
                        app.chr_mov_x = app.gchr_object_x[temp];
                        app.chr_mov_y = app.gchr_object_y[temp];
                    }
                    app.chr_mov_dis = 60;
                    app.chr_mov_cod = app.gchr_muki[app.chr_mov_num];
                    app.map_rewrite_flg = 1;
                    app.chr_mov_ply = 1;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx ++;
                    loop_flg = false;
                    break;
                // Continues in the last direction (chr_mov_cod) far enough to leave the screen.
                // The view snaps to the scroll position first, then the distance is measured to
                // the screen edge rounded up to whole 60-pixel cells.
                case -124:
                    app.scr_flg[KEY_DIR_1] = 1;
                    app.view_x = app.view_object_x = app.scr_x;
                    app.view_y = app.view_object_y = app.scr_y;
                    app.chr_mov_spd = KEY_DIR_18;
                    switch( app.chr_mov_cod ) {
                        case 0:
                            // Example with scr_x 0, screen_width 500 and character x 120: (500 +
                            // 59) / 60 = 9 cells, 9 * 60 = 540, so the distance is 540 - 120 =
                            // 420.
                            app.chr_mov_dis = (short)(app.scr_x + ((screen_width + 59) / 60) *
                                                    60 - app.gchr_x[app.chr_mov_num]);
                            break;  
                        case 1:
                            app.chr_mov_dis = (short)(app.gchr_y[app.chr_mov_num] - app.scr_y +
                                                    60);
                            break;
                        case 2:
                            app.chr_mov_dis = (short)(app.gchr_x[app.chr_mov_num] - app.scr_x +
                                                    60);
                            break;
                        case 3:
                            app.chr_mov_dis = (short)(app.scr_y + ((((screen_height + 59) / 60) *
                                                    60) - app.gchr_y[app.chr_mov_num]));
                            break;
                    }
                    // Reuses the default branch so the off-screen run starts like an ordinary move
                    // in the stored direction, keeping the distance just computed.
                    code = app.chr_mov_cod;
                    goto default;
                // Any other byte is taken as a direction code. chr_mov_dis is not reset here, so
                // it keeps its last value: 60 from start, -123 or -122, or the off-screen
                // distance.
                default:
                    app.map_rewrite_flg = 1;
                    if( app.chr_mov_num == app.plyIdx ) {
                        app.chr_mov_ply = 1;
                    }
                    app.chr_mov_cod = code;
                    app.chr_mov_flg = 1;
                    app.chr_mov_idx ++;
                    loop_flg = false;
                    break;
                }
            }
        }
        return end_chk;
    }



    /// <summary>
    /// Returns true when character num is the one currently in a scripted move, so its caller can
    /// treat that character as script-driven. When there is no target, or the target position is
    /// reached, it also sets chr_mov_flg to 2 so the next chr_mov_ctrl call reads the next code.
    /// </summary>
    private bool chr_mov_code_get(GameLib app, int num) {
        bool end_chk = false;

        if( app.chr_mov_flg == 1 && app.chr_mov_num == num ) {
            if( app.chr_mov_x == -1 || app.chr_mov_y == -1 ||
                (app.chr_mov_x == app.gchr_x[num] && app.chr_mov_y == app.gchr_y[num]) ) {
                
                app.chr_mov_flg = 2;
            }
            end_chk = true;
        }
        return end_chk;
    }


    /// <summary>
    /// Asks chk_event (kind 4, key from scr_hensu[299]) for the current map event. It stores the
    /// result in both map_msg_eve and scr_hensu[275], then checks whether that event has a script
    /// message.
    /// </summary>
    private bool eve_msg_go_chk( GameLib app ) 
    {
        app.map_msg_eve = app.scr_hensu[275] = chk_event( app, 4, app.scr_hensu[299] );
        if( eve_msg_go_chk_sub( app, app.scr_hensu[275] ) ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 9999 is the no-event value; it is also what scr_hensu[278] holds after any failed lookup.
    /// </summary>
    private bool eve_msg_go_chk_sub( GameLib app, short ev_num ) {
        if( ev_num != 9999 ) {
            int key = map_eve_msg_key_get( app, ev_num );
            // chk_scr_msg returns -1 when the key is not found in the message set chosen by
            // scr_hensu[306]; on success the old message state is cleared via scr_msg_clr.
            int index = chk_scr_msg( app, app.scr_hensu[306], key );
            if( index != -1 ) {
                app.scr_hensu[278] = (short)key;
                scr_msg_clr( app );
                return true;
            }
        } 
        app.scr_hensu[278] = 9999;
        return false;
    }

    /// <summary>
    /// Map event messages are keyed from 10000 upward; event 12 gives key 10012.
    /// </summary>
    private int map_eve_msg_key_get( GameLib app, int ev_num ) {
        int event_key = 10000 + ev_num;
        return event_key;
    }


    /// <summary>
    /// One-shot check: when chrMakChk is set and scr_hensu[1] is nonzero, make table 0 is searched
    /// and char_make_ctrl runs on a match. chrMakChk is cleared whether or not a match was found,
    /// but it stays set while scr_hensu[1] is 0.
    /// </summary>
    private void mes_chr_make_chk( GameLib app ) {
        if( app.chrMakChk && app.scr_hensu[1] != 0 ) {
            if( scr_action_chk( app, app.scr_hensu[1], tbl_make_base[0],
                              tbl_make_makFlg[0] ) >= 0 ) {

                char_make_ctrl( app );
            }
            app.chrMakChk=false;
        }
    }


    /// <summary>
    /// Carries out a pending warp once and clears mes_worp_flg in both branches.
    /// </summary>
    private void mes_worp_chk( GameLib app ) {
        if( app.mes_worp_flg != 0 ) {
            // The character is warped on the spot only when the target is map 207 or the current
            // map, and scr_flg[63] is 0. A same-map warp with scr_flg[63] set takes the other
            // branch without calling set_map_pos.
            if( (app.worpMap == 207 || app.worpMap == app.mapNum) && app.scr_flg[63] == 0 )  {
                chara_worp(app, (short)app.worpPosX,(short)app.worpPosY, app.worpMuki);
                // When scr_flg[KEY_DIR_ANA_ALL4] is 2 an effect is played at the warp and the flag
                // is reset, so it fires once.
                if( app.scr_flg[KEY_DIR_ANA_ALL4] == 2 ) {
                    efe_set( app, 11, 4, 480, 320, 0);
                    app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
                }
            }
            else {
                if( app.worpMap != app.mapNum ) {
                    set_map_pos( app, app.scr_hensu[260] );
                }
                // A map change is signalled through scr_hensu[6]; the map name display is
                // cancelled unless scr_flg[74] is set.
                app.scr_hensu[6] = 6;
                if( app.scr_flg[74] == 0 ) {
                    app.map_name_cancel = 1;
                }
            }
            app.mes_worp_flg = 0;
        }
    }


    /// <summary>
    /// Allows only events 0 to 169 that are not listed in flg_eve_sys_set_cancel_tbl; out-of-range
    /// values return false without scanning the table.
    /// </summary>
    private bool flg_eve_sys_set_chk( GameLib app, int eve ) {
        int a;
        bool ret = true;

        if ( eve >= 0 && eve < 170) {
            for (a = 0; a < flg_eve_sys_set_cancel_tbl.Length; a++) {
                if (eve == flg_eve_sys_set_cancel_tbl[a]) {
                    ret = false;
                    break;
                }                
            }
        }
        else {
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// Event eve maps to scr_flg[230 + eve], so event 5 sets scr_flg[235] and the highest allowed,
    /// 169, sets scr_flg[399].
    /// </summary>
    private void flg_eve_sys_set( GameLib app, int eve ) {
        if (flg_eve_sys_set_chk(app, eve)) {
            app.scr_flg[230 + eve] = 1;
        }
    }


    /// <summary>
    /// sys_save[6] of 1 gives a per-step message counter increment of 10 and 0 gives 5; any other
    /// value leaves scr_msg_cnt_add unchanged.
    /// </summary>
    private void txt_spd_chg( GameLib app ) {
        if( app.sys_save[6] == 1 ) app.scr_msg_cnt_add = 10;
        else if( app.sys_save[6] == 0 ) app.scr_msg_cnt_add = 5;
    }


    /// <summary>
    /// Returns the first of the KEY_DIR_18 top_msg_tbl rows whose first value is 9999, or -1 when
    /// every row is in use.
    /// </summary>
    private int get_top_msg_idx( GameLib app ) {
        int j;
        int ret_idx = -1;
        for( j = 0; j < KEY_DIR_18; j ++ ) {
            if( app.top_msg_tbl[j][0] == 9999 ) {
                ret_idx = j;
                break;
            }
        }
        return ret_idx;
    }


    /// <summary>
    /// Same search over top_msg, where an empty string marks a free slot.
    /// </summary>
    private int get_top_msg_idx2( GameLib app ) {
        int j;
        int ret_idx = -1;
        for( j = 0; j < KEY_DIR_18; j ++ ) {
            if( app.top_msg[j].Length <= 0 ) {
                ret_idx = j;
                break;
            }
        }
        return ret_idx;
    }


    /// <summary>
    /// Stores the text after the first "T(" command into a free top_msg slot, cut at the first ')'
    /// that follows. Example: "abcT(3)Hello" stores "Hello". Without "T(" the first loop ends at
    /// msg_len and nothing is stored. Only the first ')' counts, because kind turns 1. If ')' is
    /// the last character the stored text is empty, so get_top_msg_idx2 still sees that slot as
    /// free.
    /// </summary>
    private void del_msg_com( GameLib app, string msg ) {
        int i, i2, msg_len, kind;
        string _msg = msg;
        msg_len = msg.Length;
        for( i = 0; i < msg_len; i ++ ) {
            if( _msg[i] == 'T' && i + 1 < msg_len && _msg[i+1] == '(' ) break;
        }
        kind = 0;
        for( ; i < msg_len; i ++ ) {
            if( kind == 0 ) {
                if( _msg[i] == ')' ) {
                    if( i < msg_len ) {
                        i2 = get_top_msg_idx2( app );
                        if( i2 >= 0 ) {
                            app.top_msg[i2] = msg.Substring(i+1);
                        }
                    }
                    kind = 1;
                }
            }
        }
    }


    /// <summary>
    /// Appends to ret_msg only the parts of msg that start at '%' and run through the next ')',
    /// dropping all other text. Example: "a%c(1)b" appends "%c(1)". An unclosed part runs to the
    /// end of msg.
    /// </summary>
    private void del_msg_str( GameLib app, System.Text.StringBuilder ret_msg, string msg ) {
        int i, msg_len;
        msg_len = msg.Length;
        for( i = 0; i < msg_len; i ++ ) {
            if( msg[i] == '%' ) {
                for( ; i < msg_len; i ++ ) {
                    ret_msg.Append(msg.Substring(i,1));
                    if( msg[i] == ')' ) {
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Splits msg into two forms: ret_msg gets the text with every %...% section removed, while
    /// ret_msg2 keeps each section's opening '%' and contents but not its closing '%'. Example:
    /// "ab%x%c" gives "abc" and "ab%xc". An unclosed section goes to ret_msg2 only, up to the end.
    /// </summary>
    private void del_com_str( GameLib app, System.Text.StringBuilder ret_msg, System.Text.StringBuilder ret_msg2, string msg ) {
        int i, msg_len;
        msg_len = msg.Length;
        for( i = 0; i < msg_len; i ++ ) {
            if( msg[i] == '%' ) {
                ret_msg2.Append(msg.Substring(i,1));
                for( i++; i < msg_len; i ++ ) {
                    if( msg[i] == '%' ) break;
                    ret_msg2.Append(msg.Substring(i,1));
                }
            }
            else {
                ret_msg.Append(msg.Substring(i,1));
                ret_msg2.Append(msg.Substring(i,1));
            }
        }
    }
    
    /// <summary>
    /// Moves the view and cursor back one page of menu_show_max rows, wrapping from the first page
    /// to the last.
    /// </summary>
    private void menu_page_up(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max) {
        if( menu_start - menu_show_max < 0 ) {
            // The last page starts at the largest multiple of menu_show_max not above menu_max.
            // Example with 10 items, 4 per page, start 0, cursor 1: start becomes 8 and the cursor
            // 9. With 8 items, 8 equals menu_max, so start steps back to 4 and the cursor becomes
            // 5.
            menu_start = menu_max / menu_show_max * menu_show_max;
            if( menu_start == menu_max ) {
                menu_start = menu_max - menu_show_max;
                menu_csr = menu_csr + ( menu_max - menu_show_max ) / menu_show_max * menu_show_max;
            }
            else {
                menu_csr = menu_csr + menu_max / menu_show_max * menu_show_max;
            }
            
            // Keeps the cursor on a real item when the last page is short; in the 10-item example
            // a cursor of 3 would become 11 and is clamped to 9.
            if( menu_csr >= menu_max ) {
                menu_csr = menu_max - 1;
            }
        }
        else {
            menu_start = menu_start - menu_show_max;
            menu_csr = menu_csr - menu_show_max;
        }
    }


    /// <summary>
    /// Moves forward one page, wrapping to the first page once the next page would start at or past
    /// menu_max. On wrap the cursor keeps its row within the page through the modulo. Example: 10
    /// items, 4 per page, start 4, cursor 6 gives start 8 and cursor 10, clamped to 9.
    /// </summary>
    private void menu_page_down(ref int menu_start, ref int menu_csr, int menu_max, int menu_show_max) {
        if( menu_start + menu_show_max >= menu_max ) {
            menu_start = 0;
            menu_csr =  menu_csr % menu_show_max;
        }
        else {
            menu_start = menu_start + menu_show_max;
            menu_csr    = menu_csr + menu_show_max;
            if( menu_csr >= menu_max ) {
                menu_csr = menu_max - 1;
            }
        }
    }


    /// <summary>
    /// Runs one frame of a list menu: it optionally fills the background when bcol is not -1, then
    /// handles input. Returns the cursor index when a choice is confirmed and -1 otherwise. Nothing
    /// is handled while a dialog is open or the list is empty.
    /// </summary>
    private int menu_proc( GameLib app, string[] tbl, int dsp_max,
                    int max, int x, int y, int sizex, int sizey,
                    int bcol, int scol, int ncol, int height, int flg) {

        int rt2;
        int rt;
        int csr=-1;

        rt = 0;

        if (bcol != -1) {
            __setColor( app, bcol );
            _fillRect( x, y, sizex, sizey );
        }
        if( app.dialogFlg == 0 && max > 0 ) {
            // Direct row selection: when none of the 0x4c9 bits are held in joyCnt and a 0x70000
            // key is triggered, the row is menu_idx_start plus the key's index minus 4. The first
            // press moves the cursor there with a sound; pressing the same row again confirms it.
            if( (app.joyCnt & 0x4c9) == 0 && (app.joyTrg & 0x70000) != 0 ) {
                rt2 = app.menu_idx_start + get_sc_key_idx( app.joyTrg & 0x70000 ) - 4;
                if( app.menu_csr != rt2 ) {
                    app.menu_csr = rt2;
                    snd_req_sub( app, KEY_DIR_9, 1 );
                }
                else {
                    rt = 1;
                }
            }
            if ((app.joyTrg & _KEY_DIR_SELECT ) != 0 || rt != 0) {
                snd_req_sub( app, KEY_DIR_10, 1 );
                return app.menu_csr;
            }
            // item_csr_move_sub works on a two-element array, cursor then page start, so both
            // values are copied back after it moves the cursor.
            int[] _csr = new int[]{ app.menu_csr, app.menu_idx_start };
            
            item_csr_move_sub( app, _csr, dsp_max, max, 1 );
            app.menu_csr = _csr[0];
            app.menu_idx_start = _csr[1];
        }
        return csr;
    }


    private int non_jaaku_mon_chk( GameLib app, int idx ) {
        return 0;
    }

    /// <summary>
    /// Plays the extra effect for the starting skill (skillIdxSta) when battle is not on auto and
    /// sys_save[KEY_DIR_10] is 1. Only the first table row matching the skill is used; with no
    /// match battle_efe_idx and ren_efe_req_flg stay as they were.
    /// </summary>
    private void skl_ran_efe_req( GameLib app, int wait, int tag, int atk_num ) {
        if (app.btl_auto_flg == false && app.sys_save[KEY_DIR_10] == 1) {
            int i;
            short[][] ran_efe = {//skl_idx, efe_idx, adsp_idx, flg
                new short[]{KEY_DIR_5,   KEY_DIR_11,   KEY_DIR_3, 1},
                new short[]{KEY_DIR_19,  KEY_DIR_26,   KEY_DIR_3, 1},
                new short[]{KEY_DIR_26,   86,    KEY_DIR_3, 1},
                new short[]{KEY_DIR_28,   398,   KEY_DIR_6, 1},
                new short[]{KEY_DIR_SC_DN,	276,	KEY_DIR_3, 1},
                new short[]{KEY_DIR_ASTER,	KEY_DIR_SHARP,	KEY_DIR_SC_DN, 1},
                new short[]{KEY_DIR_ANA_ALL2,	78,		KEY_DIR_3, 1},
                new short[]{KEY_DIR_ALL,	79,		KEY_DIR_3, 1},
                new short[]{KEY_DIR_MAX,  59,	    KEY_DIR_3, 1},
                new short[]{57,			58,		KEY_DIR_9, 1},
                new short[]{80,			KEY_DIR_24,		KEY_DIR_18, 1},
                new short[]{87,			289,	10, 1},
                new short[]{95,		    111,    KEY_DIR_3, 1},
                new short[]{98,		    116,	10, 1},
                new short[]{103,		164,	KEY_DIR_3, 0},

                new short[]{108,	298,		KEY_DIR_3, 1},
                new short[]{109,	299,		KEY_DIR_3, 1},
                new short[]{114,	129,		KEY_DIR_3, 1},
                new short[]{117,	382,		KEY_DIR_3, 1},
                new short[]{119,	133,	KEY_DIR_18, 1},
                new short[]{121,	135,		10, 1},
                new short[]{126,	140,		KEY_DIR_3, 0},

                new short[]{131,	144,		KEY_DIR_3, 1},				
                new short[]{134,	145,		KEY_DIR_3, 1},
                new short[]{141,	391,		KEY_DIR_3, 1},
                new short[]{143,	393,		KEY_DIR_3, 1},
                new short[]{146,	395,		KEY_DIR_3, 1},
                new short[]{149,	278,		10, 1},
                new short[]{159,	70,		KEY_DIR_3, 1},

                new short[]{161,	71,		KEY_DIR_3, 1},
                new short[]{162,	71,		KEY_DIR_3, 1},
                new short[]{164,	72,		KEY_DIR_3, 1},
                new short[]{170,	88,		KEY_DIR_3, 1},

                new short[]{185,	252,		KEY_DIR_3, 1},
                new short[]{186,	251,		KEY_DIR_3, 1},
                new short[]{201,	240,		KEY_DIR_3, 1},

                new short[]{264,	178,		KEY_DIR_3, 1},
                new short[]{284,	186,		KEY_DIR_3, 1},

                new short[]{290,	181,		KEY_DIR_3, 1},            
                new short[]{293,	71,		KEY_DIR_3, 1},            
            };
            int[] pos = new int[3];
            efe_pos_set( app, tag, 0, pos );
            int max = ran_efe.Length;
            for( i = 0; i < max; i ++ ) {
                if( ran_efe[i][0] == app.skillIdxSta ) {
                    app.ren_efe_req_flg = true;

                    if( ran_efe[i][3] == 1 ) {
                        // With flag 1 the effect delay is wait minus the row's third value.
                        app.battle_efe_idx = (short)effect_request(
                                ran_efe[i][1], pos[0], pos[1], pos[2], tag + 1, wait - ran_efe[i][2],
                                btl_efe_size_get( app, tag ),
                                tag_pos_vec_get( app, app.btl_act_que_tbl[0] ),
                                tag_pos_vec_get( app, tag ) );
                    }
                    else {
                        // With flag 0 the delay is converted and negated; wait 40 with a third
                        // value of 10 gives 30 * 100 / 30 = 100, passed as -100. The multiply
                        // happens before the divide, so remainders are dropped only once.
                        app.battle_efe_idx = (short)effect_request(
                                ran_efe[i][1], pos[0], pos[1], pos[2], tag + 1,
                             (wait - ran_efe[i][2]) * 100 / 30 * (-1),
                                btl_efe_size_get( app, tag ),
                                tag_pos_vec_get( app, app.btl_act_que_tbl[0] ),
                                tag_pos_vec_get( app, tag ) );
                    }
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Returns 1 when skl_idx is in skl_list and 0 otherwise; with the single entry shown, only 999
    /// matches.
    /// </summary>
    private int non_plu_dam_snd_chk( int skl_idx ) {
        int i, max;
        int flg = 0;
        int[] skl_list = {999};
        max = skl_list.Length;
        for( i = 0; i < max; i ++ ) {
            if( skl_list[i] == skl_idx ) {
                flg = 1;
                break;
            }
        }
        return flg;
    }

    /// <summary>
    /// Returns the wait for hit wait_idx of skill skl_idx, from the first row whose first value is
    /// that skill, plus shared_data.wait_ofs; unlisted skills give 0. wait_idx must stay below the
    /// row's number of waits: skill 87 holds 63, 75, 87 and 99, so wait_idx 0 to 3 is valid.
    /// </summary>
    private int skill_draw_dam_wait_get( GameLib app, int skl_idx, int wait_idx, int max ) {
        int i;
        int snd_set_idx;
        int no_snd;
        short[][] tbl = {
        new short[]{KEY_DIR_5,   KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90},
        new short[]{KEY_DIR_19,  KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{KEY_DIR_24,  KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90},
        new short[]{KEY_DIR_26,  KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,                                   135,150,165,180,195,210,225,240,255,270},
        new short[]{KEY_DIR_28,  KEY_DIR_6},
        new short[]{KEY_DIR_SC_DN, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{KEY_DIR_ASTER, KEY_DIR_SC_DN,60,75,90,105,120,135,150,165},
        new short[]{KEY_DIR_SHARP, KEY_DIR_8,KEY_DIR_18,KEY_DIR_28,KEY_DIR_ANA_ALL,60},
        new short[]{KEY_DIR_ANA_ALL2, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90},
        new short[]{KEY_DIR_ALL, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{KEY_DIR_MAX, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75},
        new short[]{57, KEY_DIR_9, KEY_DIR_24, KEY_DIR_ANA_ALL2, 66},
        new short[]{58, 10,KEY_DIR_8,KEY_DIR_18,KEY_DIR_28,KEY_DIR_ANA_ALL,60,70},
        new short[]{76, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,70,80},
        new short[]{80, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180,195},
        new short[]{81, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180},
        new short[]{84, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{87,63,75,87,99},
        new short[]{88, KEY_DIR_18,KEY_DIR_SC_DN},
        new short[]{89,70,80},
        new short[]{92, KEY_DIR_3, KEY_DIR_13, KEY_DIR_23, KEY_DIR_SC_DN, KEY_DIR_ALL, 65},
        new short[]{94,70,80},
        new short[]{95, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180,
                        195,210,225,240,255,270},
        new short[]{96, KEY_DIR_18,KEY_DIR_SC_DN,60,KEY_DIR_SC_DN,60,75,60,75,90},
        new short[]{98, 10,KEY_DIR_8,KEY_DIR_18,KEY_DIR_28,KEY_DIR_ANA_ALL},
        new short[]{103, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90},
        new short[]{108, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105},
        new short[]{109, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180,195,210,225,240,255,270,285},
        new short[]{110, KEY_DIR_18,KEY_DIR_SC_DN},
        new short[]{114, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90},
        new short[]{117, KEY_DIR_3, KEY_DIR_16, KEY_DIR_29, 54, 67, 80, 93, 106},
        new short[]{119, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180},
        new short[]{121, 10,KEY_DIR_8,KEY_DIR_18,KEY_DIR_28,KEY_DIR_ANA_ALL,60,70,80,90,100,110,120,130,140,150,160,170,180,190,200,210,220,230,240},
        new short[]{126, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75},
        new short[]{131, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75},
        new short[]{134, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135},
        new short[]{141, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150},
        new short[]{143, KEY_DIR_3,KEY_DIR_SC_DN,75,105,135},
        new short[]{146, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150,165,180,195,210,225,240},
        new short[]{149, 100,110,120,130,140,150,160,170,180,190,200,210,220,230,240,250,260,270,280,290},
        new short[]{159, KEY_DIR_3, KEY_DIR_18},
        new short[]{161, KEY_DIR_3, KEY_DIR_18},
        new short[]{162, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{164, KEY_DIR_3, KEY_DIR_18},
        new short[]{170, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{185, KEY_DIR_3, KEY_DIR_18},
        new short[]{186, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN},
        new short[]{201, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{227, KEY_DIR_18,KEY_DIR_SC_DN,60},
        new short[]{264, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75},
        new short[]{284, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120},
        new short[]{290, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120,135,150},
        new short[]{293, KEY_DIR_3, KEY_DIR_18,KEY_DIR_SC_DN,60,75,90,105,120},
        };
        
        no_snd = non_plu_dam_snd_chk( skl_idx );
        int max_max = tbl.Length;
        for( i = 0; i < max_max; i ++ ) {
            if( tbl[i][0] == skl_idx ) {
                // On the first hit, when sound applies, the empty loop only leaves snd_set_idx
                // equal to max (or 0 if max is negative). snd_set_idx_max is then raised to that
                // value, never lowered.
                if( wait_idx == 0 && app.btl_auto_flg == false && app.sys_save[KEY_DIR_10] == 1 && no_snd == 0 ) {
                    for( snd_set_idx = 0; snd_set_idx < max; snd_set_idx ++ ) {
                    }
                    if( app.snd_set_idx_max < snd_set_idx ) {
                        app.snd_set_idx_max = (short)snd_set_idx;
                    }
                }
                return tbl[i][1 + wait_idx] + shared_data.wait_ofs;
            }           
        }
        return 0;
    }


    /// <summary>
    /// Returns 1 when unit idx has equipment 336 according to ace_soubi_chk, or when the formation
    /// type is KEY_DIR_0 and idx is a player unit (below btl_ply_max); otherwise 0.
    /// </summary>
    private int non_death_chk( GameLib app, int idx ) {
        int ret = 0;

        if( ace_soubi_chk( app, idx, 336 ) != 0 ) ret = 1;

       if( app.btl_jinkei_type == KEY_DIR_0 && idx < app.btl_ply_max ) ret = 1;
       return ret;
    }
}
