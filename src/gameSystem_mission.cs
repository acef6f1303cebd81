/*
 * Helpers for the gameSystem menus and field code, plus the mission selection menu. mission_init
 * builds the mission list, marks which entries are available from scr_hensu, sets the camera and
 * starts loading the first monster. mission_ctrl then runs each frame, using genFlg to switch
 * between browsing and a two-choice confirm prompt held in selAsk. When the player leaves, it
 * writes the chosen mission back into scr_hensu and scr_flg. Browsing by analog gauge goes through
 * analog_item_start_idx_move and get_analog_item_bar_cur_pos. Tap-to-move goes through
 * touch_pos_chg_key and the ply_next_pos_* helpers, which share the target fields on app.
 */
using UnityEngine;

public partial class gameSystem {

    /// <summary>
    /// Draws up to three status icons, one for each of the three stat bits tested, in a fixed
    /// order. Each drawn icon moves the next one NEKO pixels right when mode is 0, or down
    /// otherwise; NEKO is KEY_DIR_20 scaled by scale percent, so scale 50 gives half the step.
    /// Returns how many of the three bits are set.
    /// </summary>
    private int sys_stat_ico_draw_sub(gameSystem.GameLib app, int x, int y, int stat, int mode, int scale)
    {
        int cnt, x_ofs, y_ofs;
        int NEKO = KEY_DIR_20 * scale / 100 ;

        // Counting happens in its own pass before drawing, so the return value is the bit count
        // whatever gets drawn.
        cnt = 0 ;

        if ( (stat & SYS_KEY_BUTTON_OFF) != 0 ) {
            cnt++ ;
        }
        if ( (stat & SYS_KEY_BUTTON_MOVE_END) != 0 ) {
            cnt++ ;
        }
        if ( (stat & 0x4000) != 0 ) {
            cnt++ ;
        }

        // The offset advances only after an icon is actually drawn, so a missing icon leaves no
        // gap in the row or column.
        x_ofs = x ;
        y_ofs = y ;
        if ( (stat & SYS_KEY_BUTTON_OFF) != 0 ) {
            draw_ptn_sub(app, 253, x_ofs, y_ofs, scale, scale, 0/*GEN_ROT0*/);
            if ( mode == 0 ) {
                x_ofs += NEKO ;
            }
            else {
                y_ofs += NEKO ;
            }
        }
        if ( (stat & SYS_KEY_BUTTON_MOVE_END) != 0 ) {
            draw_ptn_sub(app, 255, x_ofs, y_ofs, scale, scale, 0/*GEN_ROT0*/);
            if ( mode == 0 ) {
                x_ofs += NEKO ;
            }
            else {
                y_ofs += NEKO ;
            }
        }
        // The last icon does not advance the offset, because nothing is drawn after it.
        if ( (stat & 0x4000) != 0 ) {
            draw_ptn_sub(app, 256, x_ofs, y_ofs, scale, scale, 0/*GEN_ROT0*/);
        }

        return cnt ;
    }

    /// <summary>
    /// Returns the index of the first sc_key_tbl entry that shares any bit with key. When several
    /// bits are set, the lowest table index wins. Returns -1 when key is 0 or nothing matches.
    /// </summary>
    private int get_sc_key_idx(long key)
    {
        int i ;
        int ofs = -1 ;
        for ( i=0; i<sc_key_tbl.Length; i++ ) {
            if ( (key & sc_key_tbl[i]) != 0L ) {
                ofs = i ;
                break ;
            }
        }
        return ofs ;
    }

    /// <summary>
    /// keySta is a KEY_DIR_ value, rebased to a table index by subtracting KEY_DIR_0. The result is
    /// the OR of keyCnt consecutive entries from there; keyCnt 0 gives 0. The range must stay
    /// inside sc_key_tbl.
    /// </summary>
    private long tap_key_get(int keySta, int keyCnt)
    {
        keySta -= KEY_DIR_0 ;

        long ret_key = 0L ;
        for ( int i=keySta; i<keySta + keyCnt; ++i ) {
            ret_key |= sc_key_tbl[i] ;
        }

        return ret_key ;
    }

    private int get_tap_key_idx(long trg, int keySta, int keyCnt)
    {
        // Masks trg down to the chosen key range, then makes the found index relative to keySta.
        // Example: with keySta = KEY_DIR_0+2, a match at table entry 3 gives 3-2 = 1. With no
        // match the result is -1 minus the rebased start, so it is negative whenever keySta is at
        // least KEY_DIR_0.
        int ret_idx = get_sc_key_idx(trg & tap_key_get(keySta, keyCnt)) - (keySta - KEY_DIR_0) ;

        return ret_idx ;
    }

    /// <summary>
    /// The table holds two ints per image. size_flg 1 picks the second one and any other value
    /// picks the first; for example, idx 3 with flag 1 reads element 7.
    /// </summary>
    private int get_mon_image_size(int idx, int size_flg)
    {
        int ofs = 0 ;
        if ( size_flg == 1 ) ofs = 1 ;
        return monster_image_size[idx*2+ofs] ;
    }

    /// <summary>
    /// Same two-ints-per-image layout as get_mon_image_size, read from image_file_size.
    /// </summary>
    private int get_sys_image_size(int idx, int size_flg)
    {
        int ofs = 0 ;
        if ( size_flg == 1 ) ofs = 1 ;
        return image_file_size[idx*2+ofs] ;
    }

    /// <summary>
    /// Loads all five bup pattern sets from "set1" into slots KEY_DIR_23 through KEY_DIR_MAX.
    /// menu_bup_img_reset repeats these same argument tuples one case at a time, so any change here
    /// has to be made there too.
    /// </summary>
    private void menu_bup_img_set(gameSystem.GameLib app)
    {
        image_ptn_set_name_png(app, "set1", KEY_DIR_23, st_bup00_ptn,451, KEY_DIR_1,KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_24, st_bup01_ptn,469, KEY_DIR_0+2,KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn,487, KEY_DIR_3,KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn,505, KEY_DIR_4,KEY_ALL_WORK_IDX);
        image_ptn_set_name_png(app, "set1", KEY_DIR_MAX, st_bup04_ptn,523, KEY_DIR_5,KEY_ALL_WORK_IDX);
    }

    /// <summary>
    /// Frees the bup image of the character held in party entry scr_hensu[274], then frees slot 58.
    /// </summary>
    private void menu_bup_sub_img_del( gameSystem.GameLib app )
    {
        int i,stat;
        // A character number from 0 to 4 maps to its image slot. Entries 5 and 6 are the plain
        // slots 57 and 58.
        int[] bup_tbl = new int[] { KEY_DIR_23, KEY_DIR_24, KEY_DIR_MENU, KEY_DIR_ASTER, KEY_DIR_MAX, 57, 58 };

        // i runs from 5 only, so this reads the single entry scr_hensu[274]. A negative value
        // there skips the delete.
        for ( i=5; i<6; i++ ) {
            stat = app.scr_hensu[269 + i];
            if ( stat >= 0 ) {
                image_delete( app, bup_tbl[stat] ) ;
            }
        }
        image_delete( app, bup_tbl[6] ) ;
    }

    /// <summary>
    /// Reloads only the bup set for the character in scr_hensu[274], with the same arguments
    /// menu_bup_img_set uses. Any value outside 0 to 4, including -1, loads nothing.
    /// </summary>
    private void menu_bup_img_reset(gameSystem.GameLib app)
    {
        int i;
        int stat;

        for ( i=5; i<6; i++ ) {
            stat = app.scr_hensu[269 + i];
            switch ( stat ) {
            case 0 :
                image_ptn_set_name_png(app, "set1", KEY_DIR_23, st_bup00_ptn,451,KEY_DIR_1,KEY_ALL_WORK_IDX);
                break ;
            case 1 :
                image_ptn_set_name_png(app, "set1", KEY_DIR_24, st_bup01_ptn,469,KEY_DIR_0+2,KEY_ALL_WORK_IDX);
                break ;
            case 2 :
                image_ptn_set_name_png(app, "set1", KEY_DIR_MENU, st_bup02_ptn,487,KEY_DIR_3,KEY_ALL_WORK_IDX);
                break ;
            case 3 :
                image_ptn_set_name_png(app, "set1", KEY_DIR_ASTER, st_bup03_ptn,505,KEY_DIR_4,KEY_ALL_WORK_IDX);
                break ;
            case 4 :
                image_ptn_set_name_png(app, "set1", KEY_DIR_MAX, st_bup04_ptn,523,KEY_DIR_5,KEY_ALL_WORK_IDX);
                break ;
            }
        }
    }

    private void menu_bup_img_delete(gameSystem.GameLib app)
    {
    }

    /// <summary>
    /// Draws ptn at scale percent with rgb_alpha. When key_req is nonzero, it also registers a tap
    /// area over the scaled sprite, moved by ofx/ofy and grown by ofw/ofh. Example: a 100x40 sprite
    /// at 150% becomes 150x60, and with ofw 10 the tap area is 160 wide.
    /// </summary>
    private void draw_menu_icon_button(gameSystem.GameLib app, int ptn, int x, int y, int scale/*in%*/, int key_req, int rgb_alpha, int ofx, int ofy, int ofw, int ofh)
    {
        draw_ptn_sub2(app, ptn,x,y,scale,scale,0/*GEN_ROT0*/,100/*GEN_ALPHA_OPAQUE*/,rgb_alpha,0,0/*colorIdx,minusRed*/,0,0,0,0/*minusGreen,minusBlue,addRed,addGreen,addBlue*/) ;
        if ( key_req != 0 ) {
            int wid = get_ptn_width(app,ptn) * scale / 100;
            int ht = get_ptn_height(app,ptn) * scale / 100;
            sys_key_req( key_req, x + ofx, y + ofy, wid + ofw, ht + ofh, 1/*SYS_KEY_REQ_TYPE_TAP*/,2/*SYS_KEY_REQ_STAT_MEN*/ ) ;
        }
    }

    /// <summary>
    /// Reads the touched gauge coordinate for ana_key_idx: Y when mode is 0, otherwise X minus
    /// screen_ofx. It subtracts start and clamps the result to 0..dist. Example: with start 115 and
    /// dist 340, Y 300 gives 185, and Y 500 gives 385, which clamps to 340.
    /// </summary>
    private int get_analog_item_bar_cur_pos(gameSystem.GameLib app, int start, int dist, int mode, int ana_key_idx)
    {
        int ret, analog_w;

        if ( 0 == mode ) {
            analog_w = shared_data.analog_gage_y_w[ana_key_idx] - start;
        }
        else {
            analog_w = shared_data.analog_gage_x_w[ana_key_idx] - start - screen_ofx;
        }
        if ( analog_w < 0 ) {
            analog_w = 0 ;
        }
        else if ( analog_w > dist ) {
            analog_w = dist ;
        }

        ret = analog_w ;

        return	ret ;
    }

    private void draw_item_bar_analog(gameSystem.GameLib app, int x, int y, int all_ht, int base_ht, int disp_ht, int now_pos)
    {
        int	bar_move_ht, bar_move_pos;

        // The thumb travels the bar height minus 60 pixels.
        bar_move_ht = all_ht - 60 ;

        __setColor(app,0x00E8DAAB);
        _fillRect( x, y, 14, all_ht );
        __setColor(app,0);
        _fillRect( x + 2, y + 2, 10, all_ht - 4 );

        if ( base_ht > disp_ht ) {
            // now_pos is first scaled to a 0..65535 fraction of the scroll range, then multiplied
            // by the travel; the later division by 65535 turns it back into pixels. Example:
            // now_pos 5, base_ht 20 and disp_ht 10 give 32767, and all_ht 300 gives a travel of
            // 240, so 32767*240/65535 = 119 pixels. The product must fit an int, which holds while
            // travel is at most 32768.
            bar_move_pos = now_pos * 65535 / ( base_ht - disp_ht ) ;
            bar_move_pos = bar_move_pos * ( bar_move_ht ) ;

            __setColor(app,0x00FF0000);
            // The height works out to bar_move_pos/65535 - 4 + KEY_DIR_18, so the red fill runs
            // from the top of the bar down past the thumb.
            _fillRect( x + 4, y + 4, 6, y + bar_move_pos / 65535 - ( y + 4 ) + KEY_DIR_18 );
            draw_ptn( app,376,x - KEY_DIR_11, y + bar_move_pos / 65535 );
            // The tap area around the bar is registered only when the list can scroll.
            sys_key_req( KEY_DIR_ANA_ALL3, x - KEY_DIR_5, y - KEY_DIR_SC_DN, 60, all_ht + 90, 1/*SYS_KEY_REQ_TYPE_TAP*/,2/*SYS_KEY_REQ_STAT_MEN*/ ) ;	// analog 3key
        }
        else {
            // With nothing to scroll, the whole inner bar is filled red and no thumb or tap area
            // is added.
            __setColor(app,0x00FF0000);
            _fillRect( x + 4, y + 4, 6, all_ht - 8 );
        }
    }

    /// <summary>
    /// Turns the touched gauge position into the first visible list index, always a multiple of
    /// retu. The position becomes a 0..65535 fraction of dist, which is scaled over the pixel span
    /// of all start rows and then snapped to whole rows. dist, next_dist and retu must be nonzero.
    /// Example from mission_ctrl (dist 340, next_dist 97, list_max 8, disp_max 4, retu 1): the
    /// maximum start is 5, and a touch at 170 gives 242 pixels, which is row 2.
    /// </summary>
    private void analog_item_start_idx_move(gameSystem.GameLib app, int ana_key_idx, int start, int dist, int next_dist, int mode, int list_max, int disp_max, int retu, ref int idx_start)
    {
        int bar_pos, max_dis_idx_start;

        bar_pos = get_analog_item_bar_cur_pos(app, start, dist, mode, ana_key_idx);
        bar_pos = bar_pos * 65535 / dist;
        max_dis_idx_start = list_max - (disp_max - retu);
        if ( max_dis_idx_start < 0 ) {
            max_dis_idx_start = 0;
        }
        bar_pos = (max_dis_idx_start / retu) * next_dist * bar_pos / 65535;

        idx_start = (bar_pos / next_dist) * retu;

        // Keeps the last page full. In the example above, a touch at 340 first gives 5, and 5+4 >
        // 8, so the start becomes 8-4 = 4.
        if ( idx_start + disp_max > list_max ) {
            idx_start = ((list_max + (retu - 1)) / retu) * retu - disp_max;
        }
    }

    /// <summary>
    /// Returns i when skill_no lies in [sta_idx[i], sta_idx[i]+add_data[i]) for one of the first
    /// three ranges, and 3 otherwise. If the ranges overlap, the highest matching i wins because
    /// later matches overwrite earlier ones.
    /// </summary>
    private int skill_zoku_get(int skill_no)
    {
        int zoku_idx = 3;
        int[] sta_idx = new int[] { 0, KEY_DIR_8, KEY_DIR_28, 60 };
        int[] add_data = new int[] { 20, 20, 20, 24 };
        int i;

        for ( i=0; i<3; i++ ) {
            if ( sta_idx[i] <= skill_no && sta_idx[i] + add_data[i] > skill_no ) {
                zoku_idx = i;
            }
        }

        return zoku_idx;
    }

    private void key_pos_chg(int ofx, int ofy)
    {
        // 9999 leaves that axis unchanged. Any other value is cut to a short.
        if ( ofx != 9999 ) {
            shared_data.key_disp_ofs[ 0 ].ofsX = (short)ofx ;
        }
        if ( ofy != 9999 ) {
            shared_data.key_disp_ofs[ 0 ].ofsY = (short)ofy ;
        }
    }

    /// <summary>
    /// Stores x and y as low-byte-first 16-bit pairs in sys_save[200..203], then saves them.
    /// Example: x = 300 (0x12C) is stored as 0x2C, 0x01. Anything above 16 bits is dropped.
    /// </summary>
    private void key_pos_save( gameSystem.GameLib app, int  x, int  y )
    {
        app.sys_save[200] = (sbyte)( x & 0xFF ) ;
        app.sys_save[201] = (sbyte)((x >> 8) & 0xFF ) ;
        app.sys_save[202] = (sbyte)( y & 0xFF ) ;
        app.sys_save[203] = (sbyte)((y >> 8) & 0xFF ) ;
        data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
    }

    /// <summary>
    /// Returns half of how far the visible size exceeds 240 when pos lies outside the view on the
    /// side picked by muki. muki 0 is at or below scr_x-60, 2 is past the right edge, 3 is at or
    /// above scr_y-60, and 1 is past the bottom. Otherwise it returns 0. Example:
    /// scr_put_dot_size_x 480 gives 120.
    /// </summary>
    private short view_in_hosei_get(gameSystem.GameLib app, short pos, sbyte muki)
    {
        short chk_pos = 0;
        short ret = 0;
        switch(muki) {
            case 0 :
                chk_pos = (short)( app.scr_x - 60 ) ;
                if ( pos <= chk_pos ) {
                    ret = (short)( ( app.scr_put_dot_size_x - 240 ) / 2 );
                }
                break;
            case 2 :
                chk_pos = (short)( app.scr_x + app.scr_put_dot_size_x );
                if ( pos >= chk_pos ) {
                    ret = (short)( ( app.scr_put_dot_size_x - 240 ) / 2 );
                }
                break;
            case 3 :
                chk_pos = (short)( app.scr_y - 60 ) ;
                if ( pos <= chk_pos ) {
                    ret = (short)( ( app.scr_put_dot_size_y - 240 ) / 2 );
                }
                break;
            case 1 :
                chk_pos = (short)( app.scr_y + app.scr_put_dot_size_y );
                if ( pos >= chk_pos ) {
                    ret = (short)( ( app.scr_put_dot_size_y - 240 ) / 2 );
                }
                break;
        }
        return ret;
    }

    private void menu_stat_img_set(gameSystem.GameLib app, int chr)
    {
        // Frees image slot 4 and stores chr with bits 0xA0 ORed in; for example, chr 2 becomes
        // 0xA2 before the sbyte cast.
        image_delete( app, 4 ) ;

        menu_stat_img_set_flg = (sbyte)(chr | 0xA0);
    }

    /// <summary>
    /// With five players, returns 0 when scr_hensu[273] is 0, 4 or 5, and 1 otherwise. With six
    /// players, the result comes from a symmetric table indexed by scr_hensu[273] and
    /// scr_hensu[274], both of which must be 0 to 5; a pair with the same index gives -1, and pair
    /// (0,3) gives 4. Any other player count gives 0.
    /// </summary>
    private int get_now_yell(gameSystem.GameLib app)
    {
        int ret = 0;
        int[][] cdt_g6_cell_tbl = new int[][]
        {
            new int[] { -1, 2, 3, 4, 5, 6 },//0
            new int[] { 2, -1, 7, 8, 9, 10 },//1
            new int[] { 3, 7, -1, 11, KEY_DIR_0, KEY_DIR_1 },//2
            new int[] { 4, 8, 11, -1, 14, KEY_DIR_3 },//3
            new int[] { 5, 9, KEY_DIR_0, 14, -1, KEY_DIR_4 },//4
            new int[] { 6, 10, KEY_DIR_1, KEY_DIR_3, KEY_DIR_4, -1 }//5
        } ;

        if ( app.player_max == 5 ) {
            if ( app.scr_hensu[273] == 0 || app.scr_hensu[273] == 4 || app.scr_hensu[273] == 5 ) {
                ret = 0;
            }
            else {
                ret = 1;
            }
        }
        else if ( app.player_max == 6 ) {
            ret = cdt_g6_cell_tbl[ app.scr_hensu[273] ][ app.scr_hensu[274] ];
        }
        return ret;
    }

    /// <summary>
    /// Adds per-kind bonuses for chr into base_per. Skill bonuses take the best value of each kind;
    /// jewel bonuses are summed on top. per_data has eight entries: skills fill indices 0 to 5 in
    /// sel_kind order, and jewel tables can write any of the eight. The caller must size base_per
    /// to at least 8 and set it up beforehand.
    /// </summary>
    private void get_skill_per_up(gameSystem.GameLib app, int chr, int[] base_per)
    {
        int i, j, ofs_start, ofs_end, ofs_kind;
        int[] idx_tbl = new int[] { 0, KEY_DIR_8, KEY_DIR_28, 60 };
        int[] sel_skill = new int[3];
        int[] sel_kind = new int[] { 9, 10, 11, KEY_DIR_0, KEY_DIR_1, 14 };
        int[] sel_work_ofs = { 896, 904, 912 };
        int[] per_data = new int[8];
        int sel_flg;


        sel_flg = 0x0000;
        for ( i=0; i<8; i++ ) {
            per_data[i] = 0x0000;
        }

        // Slots 865 to 867 (plus chr*4) each hold a category from 0 to 2, or -1 for empty. The
        // level read through sel_work_ofs is capped by that slot's limit at 466, 474 or 482 plus
        // chr. If two slots name the same category, the later write wins.
        if ( app.scr_hensu[865 + chr*4] != -1 ) {
            sel_skill[ app.scr_hensu[865 + chr*4] ] = app.scr_hensu[ sel_work_ofs[ app.scr_hensu[865 + chr*4] ] + chr ];
            if ( sel_skill[ app.scr_hensu[865 + chr*4] ] > app.scr_hensu[466 + chr] ) {
                sel_skill[ app.scr_hensu[865 + chr*4] ] = app.scr_hensu[466 + chr];
            }
            sel_flg |= 0x01<<(app.scr_hensu[865 + chr*4] & 0x1F);
        }

        if ( app.scr_hensu[866 + chr*4] != -1 ) {
            sel_skill[ app.scr_hensu[866 + chr*4] ] = app.scr_hensu[ sel_work_ofs[ app.scr_hensu[866 + chr*4] ] + chr ];
            if ( sel_skill[ app.scr_hensu[866 + chr*4] ] > app.scr_hensu[474 + chr] ) {
                sel_skill[ app.scr_hensu[866 + chr*4] ] = app.scr_hensu[474 + chr];
            }
            sel_flg |= 0x01<<(app.scr_hensu[866 + chr*4] & 0x1F);
        }

        if ( app.scr_hensu[867 + chr*4] != -1 ) {
            sel_skill[ app.scr_hensu[867 + chr*4] ] = app.scr_hensu[ sel_work_ofs[ app.scr_hensu[867 + chr*4] ] + chr ];
            if ( sel_skill[ app.scr_hensu[867 + chr*4] ] > app.scr_hensu[482 + chr] ) {
                sel_skill[ app.scr_hensu[867 + chr*4] ] = app.scr_hensu[482 + chr];
            }
            sel_flg |= 0x01<<(app.scr_hensu[867 + chr*4] & 0x1F);
        }

        // Slot 864 has no -1 check and no cap. It is written last, so its level overrides an
        // optional slot that has the same category.
        sel_skill[ app.scr_hensu[864 + chr*4] ] = app.scr_hensu[ sel_work_ofs[ app.scr_hensu[864 + chr*4] ] + chr ];
        sel_flg |= 0x01<<(app.scr_hensu[864 + chr*4] & 0x1F);

        // Only categories 0 to 2 are scanned. idx_tbl holds their four boundaries, so category i
        // covers skills idx_tbl[i] up to idx_tbl[i+1]-1.
        for ( i=0; i<3; i++ ) {
            if ( (sel_flg & (0x01<<i)) != 0 ) {
                ofs_start = idx_tbl[i];
                ofs_end = idx_tbl[i+1] - 1;
                for ( j=ofs_end; j>=ofs_start; j-- ) {
                    // Checks bit j+1 of the learned-skill bitfield, which is KEY_DIR_3 ints long
                    // and starts at 626+chr*KEY_DIR_3.
                    if ( sint_bit_get( app, app.scr_hensu, 626 + chr*KEY_DIR_3, KEY_DIR_3, j+1 ) != 0 ) {
                        if ( skill_data_tbl[j][2] >= 9 && skill_data_tbl[j][2] <= 14 ) {
                            if ( sel_skill[i] >= skill_data_tbl[j][6] ) {
                                for ( ofs_kind=0; ofs_kind<6; ofs_kind++ ) {
                                    if ( sel_kind[ofs_kind] == skill_data_tbl[j][2] ) {
                                        // This keeps the maximum, not a sum: two learned skills of
                                        // the same kind worth 5 and 10 give 10.
                                        if ( per_data[ofs_kind] < skill_data_tbl[j][7] ) {
                                            per_data[ofs_kind] = skill_data_tbl[j][7];
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Jewels count only for chr below 5. Each of the KEY_DIR_0 slots is either -1 (empty) or a
        // value whose bits 6 to 12 pick the effect row. Example: 0x1C5 gives (0x1C5>>6)&0x7F = 7.
        if ( chr < 5 ) {
            for ( i=0; i<KEY_DIR_0; i++ ) {
                if ( app.scr_hensu[jewel_equ_idx_tbl[chr] + i] != -1 ) {
                    int plussel_kind = (app.scr_hensu[jewel_equ_idx_tbl[chr] + i] >> 6) & 0x7F;
                    // Rows of type 3 list index/amount pairs after the first element. Each amount
                    // is added directly, so stacked jewels add up.
                    if ( jewel_efe_tbl[plussel_kind][0] == 3 ) {
                        for ( ofs_kind=1; ofs_kind<jewel_efe_tbl[plussel_kind].Length; ofs_kind+=2 ) {
                            per_data[jewel_efe_tbl[plussel_kind][ofs_kind]] += jewel_efe_tbl[plussel_kind][ofs_kind + 1];
                        }
                    }
                }
            }
        }

        for ( i=0; i<8; i++ ) {
            base_per[i] += per_data[i];
        }
    }

    /// <summary>
    /// Returns the first party slot in scr_hensu[269..274] that holds chr, or -1 when chr is not in
    /// the party.
    /// </summary>
    private int get_party_idx(gameSystem.GameLib app, int chr)
    {
        int ret_idx = -1;

        for ( int i=0; i<6; ++i ) {
            if ( app.scr_hensu[269 + i] == chr ) {
                ret_idx = i;
                break;
            }
        }

        return ret_idx;
    }

    /// <summary>
    /// Sets the target and its display copy together. touch_pos_chg_key clears each target axis on
    /// arrival, but keeps the display copy and talk id until both axes arrive.
    /// </summary>
    private void ply_next_pos_set(gameSystem.GameLib app, int x, int y, int talk_id)
    {
        app.ply_next_pos_x = (short)x;
        app.ply_next_pos_y = (short)y;
        app.ply_next_pos_disp_x = app.ply_next_pos_x;
        app.ply_next_pos_disp_y = app.ply_next_pos_y;
        app.ply_next_talk_id = (short)talk_id;
    }

    private void ply_next_pos_add(gameSystem.GameLib app, int ofx, int ofy)
    {
        app.ply_next_pos_x += (short)ofx;
        app.ply_next_pos_y += (short)ofy;
        app.ply_next_pos_disp_x += (short)ofx;
        app.ply_next_pos_disp_y += (short)ofy;
    }

    /// <summary>
    /// -1 in every field means no target, and this is the state touch_pos_chg_key tests for.
    /// </summary>
    private void ply_next_pos_init(gameSystem.GameLib app)
    {
        app.ply_next_pos_x = -1;
        app.ply_next_pos_y = -1;
        app.ply_next_pos_disp_x = -1;
        app.ply_next_pos_disp_y = -1;
        app.ply_next_talk_id = -1;
        app.ply_next_pos_key = 0;
    }

    /// <summary>
    /// Works out direction bits from the player character to the target without changing any state.
    /// x gives 0x80 or USER_KEY_BUTTON_MAX, and y gives 0x01 or 0x08. An axis within spd, or unset
    /// at -1, gives no bit. Example: spd 4, target x 120 and player x 100 give 20, which is at
    /// least 4, so USER_KEY_BUTTON_MAX is set.
    /// </summary>
    private int ply_next_pos_key_get(gameSystem.GameLib app )
    {
        int ret_key = 0;
        int spd = app.gchr_spd[app.plyIdx];

        if ( app.ply_next_pos_x >= 0 ) {
            int kyori_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
            if ( kyori_x <= -spd ) {
                ret_key |= 0x80;
            } else if ( kyori_x >= spd ) {
                ret_key |= USER_KEY_BUTTON_MAX;
            }
        }
        if ( app.ply_next_pos_y >= 0 ) {
            int kyori_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
            if ( kyori_y <= -spd ) {
                ret_key |= 0x01;
            } else if ( kyori_y >= spd ) {
                ret_key |= 0x08;
            }
        }

        return ret_key;
    }

    /// <summary>
    /// Runs every frame. A tap (a touch without a flick start) becomes a grid-aligned target and a
    /// hit code. While mjoy is 0, direction bits toward the target are put into mjoy, and each axis
    /// is cleared when it arrives. Any real directional input cancels the target. ply_next_pos_key
    /// ends up holding the synthesized key only while a target remains.
    /// </summary>
    private void touch_pos_chg_key(gameSystem.GameLib app, ref int mjoy, int spd)
    {
        int map_hit = 0;
        int hit_chr = -1;

        app.ply_next_pos_key = 0;

        // After a flick ends with no current touch, the last touch position is reused as a tap.
        if ( flick_end_flg != 0 && touch_pos_x[0] == -1 && last_touch_pos_x[0] != -1 ) {
            touch_pos_x[0] = last_touch_pos_x[0];
            touch_pos_y[0] = last_touch_pos_y[0];
        }

        if ( touch_pos_x[0] != -1 && flick_start_x[0] == -1 ) {
            int hit_x, hit_y;
            // Snaps the touch plus scroll down to the 60-pixel grid. Example: touch 100 + scr_x 50
            // = 150, which snaps to 120.
            hit_x = ( touch_pos_x[0] + app.scr_x ) / 60 * 60;
            hit_y = ( touch_pos_y[0] + app.scr_y ) / 60 * 60;

            map_hit = map_hit_get(app, app.plyIdx, hit_x / 60, hit_y / 60);
            // hit_chr codes: a character index from chr_hit_chk, 9999 for a tile value at or above
            // atrWlk[1], 1000 plus the gctrl_worp_idx_search result, or -1 for nothing.
            if ( app.scr_flg[KEY_DIR_25] == 0 ) {
                hit_chr = chr_hit_chk(app, app.plyIdx, (short)hit_x, (short)hit_y, 0);
                if ( hit_chr < 0 ) {
                    if  ( map_hit >= app.atrWlk[1] ) {
                        hit_chr = 9999;
                    } else {
                        int cntr_idx = gctrl_worp_idx_search(app, app.plyIdx, (short)hit_x, (short)hit_y);
                        if ( cntr_idx >= 0 ) {
                            hit_chr = 1000 + cntr_idx;
                        }
                    }
                } else {
                    // When world_map_chk returns 0, a hit on character 1 is reclassified by the
                    // tile alone.
                    if ( world_map_chk( app.scr_hensu[299] ) == 0 ) {
                        if ( hit_chr == 1 ) {
                            if  ( map_hit >= app.atrWlk[1] ) {
                                hit_chr = 9999;
                            } else {
                                hit_chr = -1;
                            }
                        }
                    }
                }
            } else {
                // With scr_flg[KEY_DIR_25] set, characters and gctrl are not checked; only the
                // tile is.
                if  ( map_hit >= app.atrWlk[1] ) {
                    hit_chr = 9999;
                }
            }

            // While ply_next_pos_wait is nonzero, the tap is thrown away by clearing the touch.
            if ( app.ply_next_pos_wait == 0 ) {
                ply_next_pos_set(app, hit_x, hit_y, hit_chr);
            } else {
                touch_pos_x[0] = -1;
                touch_pos_y[0] = -1;
            }
        }

        int kyori_x, kyori_y;
        if ( mjoy == 0 ) {
            if ( app.ply_next_pos_x >= 0 ) {
                kyori_x = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
                if ( kyori_x <= -spd ) {
                    mjoy |= 0x80;
                } else if ( kyori_x >= spd ) {
                    mjoy |= USER_KEY_BUTTON_MAX;
                } else {
                    // Within spd counts as arrival. The axis is cleared so that later frames stop
                    // pushing along it.
                    app.ply_next_pos_x = -1;
                }
            }

            if ( app.ply_next_pos_y >= 0 ) {
                kyori_y = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
                if ( kyori_y <= -spd ) {
                    mjoy |= 0x01;
                } else if ( kyori_y >= spd ) {
                    mjoy |= 0x08;
                } else {
                    app.ply_next_pos_y = -1;
                }
            }
        } else {
            // Direct input cancels the whole target, including the talk id.
            if ( !(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1) ) {
                ply_next_pos_init(app);
            }
        }

        if ( app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1 ) {
            app.ply_next_pos_disp_x = -1;
            app.ply_next_pos_disp_y = -1;
            app.ply_next_talk_id = -1;
        } else {
            app.ply_next_pos_key = mjoy;
        }
    }

    /// <summary>
    /// The list holds KEY_DIR_8 entries, or two fewer when scr_hensu[90] is 0. An entry is
    /// available when scr_hensu[mission_mon_tbl[idx,2]] reaches mission_mon_tbl[idx,3]. The camera
    /// comes from zukan_cam_tbl row 1.
    /// </summary>
    private void mission_init(gameSystem.GameLib app, int mode)
    {
        if ( mode != 0 ) {
            app.sftKeyChg = 3;
        }

        if ( japan ) {
            app.menu_title = "ミッション";
        } else {
            app.menu_title = "Mission: ";
        }
        app.sub_cock_draw_cancel_flg = 1;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.genCnt = 0;
        app.genFlg = 0;

        app.mnuMax = 0;

        int idx;
        // Clears all six group entries, so monster_set sees only entry 0.
        for ( idx=0; idx<6; idx++ ) {
            app.now_monster_group_tbl[idx] = -1;
        }

        int ck_max = gameSystem.KEY_DIR_8;
        if ( app.scr_hensu[90] == 0 ) {
            ck_max -= 2;
        }

        for ( idx=0; idx<ck_max; idx++ ) {
            // have_item_list is filled as the identity mapping, entry idx = idx.
            app.have_item_list[app.have_item_list_max++] = (short)idx;
        }

        drag_button_init( 0, 1, 99, 85, app.have_item_list_max, 4, 1, app.itemIdxSta);

        for ( idx=0; idx<ck_max; idx++ ) {
            app.shop_item_list[idx] = 0;
            if ( app.scr_hensu[mission_mon_tbl[idx, 2]] >= mission_mon_tbl[idx, 3] ) {
                app.shop_item_list[idx] = 1;
            }
        }

        int idx_in_cam = 1;
        app._cam.x = zukan_cam_tbl[idx_in_cam, 0];
        app._cam.y = zukan_cam_tbl[idx_in_cam, 1];
        app._cam.z = zukan_cam_tbl[idx_in_cam, 2];
        app._rot = Quaternion.Euler(zukan_cam_tbl[idx_in_cam, 3], zukan_cam_tbl[idx_in_cam, 4], zukan_cam_tbl[idx_in_cam, 5]);
        app.field_of_view = zukan_cam_tbl[idx_in_cam, 6];

        // An entry's group is its index divided by 6, so index 6 needs scr_hensu[85] of at least
        // 1. genCnt 5 delays the image fetch, which mission_ctrl does when the countdown reaches
        // 0.
        if ( app.have_item_list[app.itemIdx] / 6 <= app.scr_hensu[85] ) {
            app.now_monster_group_tbl[0] = (short)mission_mon_tbl[app.have_item_list[app.itemIdx], 0];
            monster_set(app, -1);
            app.genCnt = 5;
        }
    }

    /// <summary>
    /// genFlg 0 means browsing and 1 means the confirm prompt, with selAsk 0 or 1 as the choice.
    /// retIdx 1 acts as a confirm or jump, and retIdx 2 leaves the menu.
    /// </summary>
    private void mission_ctrl(gameSystem.GameLib app, int mode)
    {
        int tbl, idx_bak;
        int retIdx = 0;

        if ( mode != 0 ) {
            app.cptDrw |= 0x20000000;
        }

        idx_bak = app.itemIdx;

        if ( app.genFlg == 0 ) {
            if ( (app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0 ) {
                // Keeps the cursor's offset from the top of the window while the gauge drag moves
                // the window.
                int ofs = app.itemIdx - app.itemIdxSta;
                analog_item_start_idx_move( app, 2, 115, 340, 97, 0, app.have_item_list_max, 4, 1, ref app.itemIdxSta);
                app.itemIdx = app.itemIdxSta + ofs;
                drag_button_idx_chk(0, app.itemIdxSta);
            }
            else {
                // A _KEY_DIR_0 trigger with none of the 1225 keys held sets retIdx 1, which routes
                // into the jump branch below.
                if ( (app.joyCnt & 1225L) == 0L && (app.joyTrg & _KEY_DIR_0) != 0L ) {
                    retIdx = 1;
                }
                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 1, 4, 0) ;
                // The confirm prompt opens only when mode is nonzero, the entry's group is
                // unlocked and the entry is available.
                if ( mode != 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L && app.scr_hensu[85] >= app.itemIdx / 6 && app.shop_item_list[app.itemIdx] != 0 ) {
                    snd_req_sub(app, 22, 1);
                    app.genFlg = 1;
                    app.selAsk = 0;
                }
                else if ( mode != 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0L ) {
                    snd_req_sub(app, 22, 1);
                    retIdx = 2;
                }
                else if ( mode == 0 && (app.joyTrg & _KEY_DIR_7) != 0L || retIdx == 1 ) {
                    tbl = app.scr_hensu[98];
                    if ( tbl >= 0 ) {
                        snd_req_sub(app, 22, 1);
                        app.itemIdx = tbl;

                        // Scrolls the four-row window to show the cursor. Example: cursor 6 with
                        // top 0 moves the top to 3; cursor 2 with top 4 moves the top to 0.
                        if ( app.have_item_list_max > 4 ) {
                            if ( app.itemIdx > app.itemIdxSta + 3 ) {
                                app.itemIdxSta = app.itemIdx - 3;
                            } else if ( app.itemIdx < app.itemIdxSta ) {
                                if ( app.itemIdx < 4 ) {
                                    app.itemIdxSta = 0;
                                } else {
                                    app.itemIdxSta = app.itemIdx - 3;
                                }
                            }
                        }
                        drag_button_idx_chk(0, app.itemIdxSta);
                    }
                }
                else {
                    item_csr_ctrl( app, 4, app.have_item_list_max, 1) ;
                    drag_button_idx_chk(0, app.itemIdxSta);
                }
            }

            // On a cursor change the old model is freed, and the new one is loaded only if it is
            // unlocked and available, restarting the five-frame countdown.
            if ( idx_bak != app.itemIdx ) {
                zukan_mon_img_del( app, 0 ) ;
                if ( app.have_item_list[app.itemIdx] / 6 <= app.scr_hensu[85] && app.shop_item_list[app.itemIdx] != 0 ) {
                    app.now_monster_group_tbl[0] = (short)mission_mon_tbl[app.have_item_list[app.itemIdx], 0];
                    monster_set( app, -1 ) ;
                    app.genCnt = 5 ;
                }
            }

            if ( app.genCnt > 0 ) {
                app.genCnt-- ;
                if ( app.genCnt == 0 ) {
                    // When the countdown reaches 0, fetches the image for the loaded monster and
                    // moves the camera x and y for that mission.
                    zukan_mon_img_get( app, app.monster_dat_tbl[0][0], 0 ) ;

                    app._cam.x = mission_cam_tbl[ app.have_item_list[app.itemIdx], 0 ];
                    app._cam.y = mission_cam_tbl[ app.have_item_list[app.itemIdx], 1 ];
                }
            }
        } 
        else {
            // In the prompt, a tap on one of the answer keys in mask 12288 first selects it,
            // playing a sound in key mode and confirming at once in touch mode. Tapping the answer
            // that is already selected confirms it.
            if ( (app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L ) {
                tbl = get_sc_key_idx(app.joyTrg & 12288L);
                if ( app.selAsk != tbl ) {
                    app.selAsk = tbl;
                    if ( touch_mode == 0 ) {
                        snd_req_sub(app, 21, 1 ) ;
                    } else {
                        retIdx = 1;
                    }
                }
                else {
                    retIdx = 1;
                }
            }
            if ( (app.joyTrg & _KEY_DIR_SOFT1) != 0L ) {
                snd_req_sub(app, 22, 1 ) ;
                app.genFlg = 0;
            }
            else if ( (app.joyTrg & _KEY_DIR_SELECT) != 0L || retIdx == 1 ) {
                snd_req_sub(app, 22, 1 ) ;
                // Answer 0 accepts: it stores the mission index in scr_hensu[98], zeroes
                // scr_hensu[99], sets scr_flg[991+index] and leaves. Any other answer returns to
                // browsing.
                if ( app.selAsk == 0 ) {
                    app.scr_hensu[98] = app.have_item_list[app.itemIdx];
                    app.scr_hensu[99] = 0;
                    app.scr_flg[991 + app.have_item_list[app.itemIdx]] = 1;
                    retIdx = 2;
                }
                else {
                    app.genFlg = 0;
                }
            }
            else if ( (app.joyTrg & 192L/*JOY_LEFT|JOY_RIGHT*/) != 0L ) {
                snd_req_sub(app, 21, 1 ) ;
                // + binds tighter than &, so this is (selAsk+1)&1, which toggles between 0 and 1.
                app.selAsk = app.selAsk + 1 & 1 ;
            }
        }

        // Leaving sets scr_hensu[276] to 1 and scr_hensu[277] to 0, frees the model and sets
        // not_flip_cnt.
        if ( retIdx == 2 ) {
            app.scr_hensu[276] = 1;
            app.scr_hensu[277] = 0;
            zukan_mon_img_del( app, 0 ) ;
            app.not_flip_cnt = 1;
        }
    }
}
