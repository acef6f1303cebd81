public partial class gameSystem {
  /// <summary>
  /// Stores the cursor layout that UpdateSelection reads on every later call, so it must run before
  /// the first update. A start index at or past max restarts at 0 (max 5, sel 7 gives 0); a
  /// negative sel is stored as given.
  /// </summary>
  void sel_ctrl_sub_init( gameSystem.GameLib app , int vec , int sel , int max , int x_len , int loop_mode ) {
    if ( sel >= max ) {
      sel = 0 ;
    }
    app.selVec = vec ;
    app.selNum = sel ;
    app.selMax = max ;
    app.selXlen = x_len ;
    app.selLoopMode = loop_mode ;
  }
  int UpdateSelection( gameSystem.GameLib app ) {
    int tmp_sel ;
    tmp_sel = app.selNum ;
    if ( app.selMax != 0 ) {
      // selVec 2 treats the list as a grid with selXlen entries per row: bits 128 and 64 step by
      // one entry, bits 8 and 1 step by a whole row.
      if ( app.selVec == 2 ) {
        // Loop mode 0 wraps across the whole list rather than keeping the column. With selMax 10,
        // selXlen 4 and selNum 8, bit 8 gives 12, which is past the end, so selNum becomes 0.
        if ( app.selLoopMode == 0 ) {
          if ( ( app.joyCnt & 128 ) != 0 ) {
            if ( ( app.selNum -= 1 ) < 0 ) {
              app.selNum = app.selMax - 1 ;
            }
          }
          else if ( ( app.joyCnt & 64 ) != 0 ) {
            if ( ( app.selNum += 1 ) >= app.selMax ) {
              app.selNum = 0 ;
            }
          }
          else if ( ( app.joyCnt & 8 ) != 0 ) {
            app.selNum += app.selXlen ;
            if ( app.selNum >= app.selMax ) {
              app.selNum = 0 ;
            }
          }
          else if ( ( app.joyCnt & 1 ) != 0 ) {
            app.selNum -= app.selXlen ;
            if ( app.selNum < 0 ) {
              app.selNum = app.selMax - 1 ;
            }
          }
        }
        else {
          // Other loop modes keep horizontal steps inside the current row and vertical steps
          // inside the current column, so selXlen must be nonzero or the divisions throw.
          int max_len ;
          // Rounds selMax up to whole rows: selMax 10 with selXlen 4 gives (10+3)/4*4 = 12, the
          // slot count used to wrap upward steps.
          max_len = ( app.selMax + (app.selXlen-1 ) ) / app.selXlen * app.selXlen ;
          if ( ( app.joyCnt & 128 ) != 0 ) {
            int tmp_x ;
            // Row of the cursor before the step, used to detect that the step left the row.
            tmp_x = app.selNum / app.selXlen ;
            app.selNum -= 1 ;
            // The < 0 test is needed because C# division truncates toward zero: -1/4 is 0, which
            // looks like row 0. Example with selMax 10, selXlen 4: from 8, 7 is in row 1, so add 4
            // to get 11, and the loop trims it to 9, the end of the short last row. From 0, -1
            // wraps to 3.
            if ( app.selNum < 0 || app.selNum / app.selXlen != tmp_x ) {
              app.selNum += app.selXlen ;
              for ( ; app.selNum >= app.selMax ; ) {
                app.selNum -= 1 ;
              }
            }
          }
          else if ( ( app.joyCnt & 64 ) != 0 ) {
            int tmp_x ;
            tmp_x = app.selNum / app.selXlen ;
            app.selNum += 1 ;
            // Leaving a full row to the right returns to its first entry (3 becomes 4, then 0). In
            // a short last row, passing selMax also returns to the row start (9 becomes 10, then
            // 8).
            if ( app.selNum / app.selXlen != tmp_x ) {
              app.selNum -= app.selXlen ;
            }
            else if ( app.selNum >= app.selMax ) {
              app.selNum = tmp_x * app.selXlen ;
            }
          }
          else if ( ( app.joyCnt & 8 ) != 0 ) {
            // Stepping down past the end keeps the column in row 0: 9 plus 4 is 13, and 13 % 4
            // gives 1.
            app.selNum += app.selXlen ;
            if ( app.selNum >= app.selMax ) {
              app.selNum %= app.selXlen ;
            }
          }
          else if ( ( app.joyCnt & 1 ) != 0 ) {
            // Stepping up from row 0 lands in the same column of the last padded row. If that slot
            // does not exist, it goes one row higher: from 3, -1 + 12 = 11, which is at or past
            // 10, so 7; from 1, -3 + 12 = 9 stays.
            app.selNum -= app.selXlen ;
            if ( app.selNum < 0 ) {
              app.selNum += max_len ;
              if ( app.selNum >= app.selMax ) {
                app.selNum -= app.selXlen ;
              }
            }
          }
        }
      }
      else if ( app.selVec == 3 ) {
        if ( ( app.joyCnt & ( 64 | 1 ) ) != 0 ) {
          if ( ( app.selNum -= 1 ) < 0 ) {
            app.selNum = app.selMax - 1 ;
          }
        }
        else if ( ( app.joyCnt & ( 8 | 128 ) ) != 0 ) {
          if ( ( app.selNum += 1 ) >= app.selMax ) {
            app.selNum = 0 ;
          }
        }
      }
      else if ( ( app.joyCnt & ( ( app.selVec == 0 ) ? 1 : 128 ) ) != 0 ) {
        if ( ( app.selNum -= 1 ) < 0 ) {
          app.selNum = app.selMax - 1 ;
        }
      }
      else if ( ( app.joyCnt & ( ( app.selVec == 0 ) ? 8 : 64 ) ) != 0 ) {
        if ( ( app.selNum += 1 ) >= app.selMax ) {
          app.selNum = 0 ;
        }
      }
      // Compares with the index captured before movement, so a press that wraps back to the same
      // entry or hits no bit requests no sound.
      if ( tmp_sel != app.selNum ) {
        snd_req_sub( app , KEY_DIR_9 , 1 ) ;
      }
    }
    return app.selNum ;
  }
  void snd_on_off_chk( gameSystem.GameLib app ) {
  }

  /// <summary>
  /// Reports 1 when loading record id 0 into app.any_buff returns a positive count, otherwise 0.
  /// The requested size is app.sys_save.Length, even though the bytes land in any_buff.
  /// </summary>
  int initRecordStore(gameSystem.GameLib app) {
    int result = 0;
    if ( data_idx_load( app , app.any_buff , 0 , app.sys_save.Length ) > 0 ) {
      result = 1;
    }
    return result;
  }

  /// <summary>
  /// Flags are cleared first, then datLodFlg becomes 1 and both gamIniFlg flags become true only
  /// when initRecordStore returns 0, meaning the load gave no positive count.
  /// </summary>
  void _initRecordStore(gameSystem.GameLib app) {
    app.datLodFlg = 0 ;
    app.gamIniFlg = app.gamIniFlg2 = false ;
    if ( initRecordStore( app ) == 0 ) {
      app.datLodFlg = 1 ;
      app.gamIniFlg = app.gamIniFlg2 = true ;
    }
  }
  /// <summary>
  /// Packs datap[pos .. pos+size) into any_buff two bytes per value, low byte first, starting at
  /// byte pos*2: 0x1234 becomes 0x34 then 0x12. Bytes above 127 end up as negative sbytes.
  /// data_idx_load_short undoes this.
  /// </summary>
  int data_idx_save_short( gameSystem.GameLib app , short[] datap , int id , int pos , int size ) {
    {
      int    i;
      int wp = pos * 2;
      for ( i = pos ; i < pos + size ; i++ ) {
        app.any_buff[wp++] = (sbyte)(datap[i] & 0xff);
        app.any_buff[wp++] = (sbyte)(( datap[i] >> 8 ) & 0xff);
      }
    }
    return data_idx_save( app , app.any_buff , id , pos * 2 , size * 2 );
  }
  /// <summary>
  /// Only id, the buffer and size reach setRecord; pos is not forwarded.
  /// </summary>
  int data_idx_save( gameSystem.GameLib app , sbyte[] datap , int id , int pos , int size ) {
    return setRecord(app, id , datap , size );
  }
  /// <summary>
  /// Loads bytes into any_buff and rebuilds one short from every two bytes. The &amp; 0xff masks
  /// strip the sbyte sign, and the second byte is weighted by SYS_KEY_BUTTON_ON. Integer halving
  /// drops an odd trailing byte, and counts from -1 to 1 give 0 shorts with datap untouched.
  /// </summary>
  int data_idx_load_short( gameSystem.GameLib app , short[] datap , int id , int size ) {
    int    i;
    int ret = data_idx_load( app , app.any_buff , id , size ) / 2;
    int rp = 0;
    for ( i = 0 ; i < ret ; i++ ) {
      datap[i] = (short)( ( app.any_buff[rp+0] & 0xff ) + ( app.any_buff[rp+1] & 0xff ) * SYS_KEY_BUTTON_ON ) ;
      rp += 2;
    }
    return ret;
  }
  int data_idx_load( gameSystem.GameLib app , sbyte[] datap , int id , int size ) {
    int result = getRecord(app, id, datap, size);
    return result;
  }
  /// <summary>
  /// Fills data from offset 0 with resource resNam+num1, then appends resNam+num2 right after it
  /// when the first read returned bytes and num1 &lt; num2. If the first read returns 300, the
  /// second starts at 300 and the sum is returned. Any error flag gives -1; idx is not used.
  /// </summary>
  int res_data_read_num( gameSystem.GameLib app , int resNam , sbyte[] data , int idx , int num1 , int num2) {
    int ret = -1;
    if ( app.errNum == 0 ) {
      ret = res_data_read_sub( app , resNam + num1 , data , 0 , 2 );
      if ( shared_data.err_code != 0 ) { return -1; }
      if ( ret > 0 && num1 < num2 ) {
        ret += res_data_read_sub( app , resNam + num2 , data , ret , 2 );
        if ( shared_data.err_code != 0 ) { return -1; }
      }
    }
    return ret;
  }
  /// <summary>
  /// Same two-part read with pack 1, but the second part is read whenever num1 &lt; num2, even
  /// after an empty first read. A set errNum returns 0 here instead of -1.
  /// </summary>
  int scr_data_read( gameSystem.GameLib app , int name , sbyte[] data , int idx , int num1 , int num2) {
    int ret = 0;
    if ( app.errNum == 0 ) {
      ret = res_data_read_sub( app , name + num1 , data , 0 , 1 );
      if ( shared_data.err_code != 0 ) { return -1; }
      if ( num1 < num2 ) {
        ret += res_data_read_sub( app , name + num2 , data , ret , 1 );
        if ( shared_data.err_code != 0 ) { return -1; }
      }
    }
    return ret;
  }
  int scr_file_read( gameSystem.GameLib app , string scr_name , sbyte[] data, int num1 , int num2 ) {
    // Builds names with a three-digit zero-padded suffix: "abc" with 7 gives "abc_007".
    string full = string.Format("{0}_{1:D3}",scr_name , num1);

    // Both parts go into app.scr_data, not data. The second is placed at the byte count of the
    // first and is read even when num1 equals num2; the returned total counts both parts.
    int ret = file_read(full ,app.scr_data,0,app.scr_data.Length);

    full = string.Format("{0}_{1:D3}",scr_name , num2);
    ret += file_read(full ,app.scr_data,ret,app.scr_data.Length);

    return ret;
  }
  int get_bar_data( gameSystem.GameLib app , int name , sbyte[] buff , int pack , int ofs ) {
    return java_get_bar_data( app , name , buff , pack , ofs );
  }
  int res_data_read( gameSystem.GameLib app , int resNam , sbyte[] data , int idx) {
    return res_data_read_sub( app , resNam , data , idx , 0 );
  }
  /// <summary>
  /// Returns the byte count from get_bar_data written at data[idx], or -1 when app.errNum was
  /// already set or shared_data.err_code is set after the read.
  /// </summary>
  int res_data_read_sub( gameSystem.GameLib app , int resNam , sbyte[] data , int idx , int pack ) {
    int ret = -1;
    int wp = idx;
    if ( app.errNum == 0 ) {
      ret = get_bar_data( app , resNam , data , pack , idx );
      if ( shared_data.err_code != 0 ) {
        return -1;
      }
    }
    return ret;
  }
  /// <summary>
  /// Uses only the low byte of the map table entry as the base: an entry of 261 with pla_no 2 gives
  /// 5 + 2 = 7.
  /// </summary>
  int map_idx_get( gameSystem.GameLib app , int map_no , int pla_no ) {
    int ret = ( map_dat_tbl[ map_no ] & 0xff ) + pla_no;
    return ret;
  }
  /// <summary>
  /// Record kind 2 starts with a count byte followed by four two-byte values per rectangle: min x,
  /// min y, max x, max y, as map_stop_set reads them. The rows are filled only when the count is at
  /// most KEY_DIR_ANA_ALL, but scr_stop_cnt keeps the read count either way. A count byte of 128 or
  /// more reads as negative and fills nothing.
  /// </summary>
  void map_stop_get( gameSystem.GameLib app , int map_no , int pla_no ) {
    int    i;
    int    j;
    int    ret = map_data_read( app , 2 , map_idx_get( app , map_no , pla_no ) , app.any_buff );
    app.scr_stop_cnt = 0;
    if ( ret > 0 ) {
      app.scr_stop_cnt = app.any_buff[0];
      if ( app.scr_stop_cnt <= KEY_DIR_ANA_ALL ) {
        int   rp = 1;
        for ( i = 0 ; i < app.scr_stop_cnt ; i++ ) {
          for ( j = 0 ; j < 4 ; j++ ) {
            app.scr_stop[i][j] = (short)bdat_get( app , app.any_buff , rp , 2 );
            rp += 2;
          }
        }
      }
    }
  }
  /// <summary>
  /// Picks the first stop rectangle that contains (x, y), with the min edges inclusive and the max
  /// edges exclusive, and uses it as the scroll bounds.
  /// </summary>
  void map_stop_set( gameSystem.GameLib app , short x , short y ) {
    int loop;
    for ( loop = 0 ; loop < app.scr_stop_cnt ; loop++ ) {
      if ( x >= app.scr_stop[loop][0] && x < app.scr_stop[loop][2]
        && y >= app.scr_stop[loop][1] && y < app.scr_stop[loop][3] ) {
        app.scr_min_x = app.scr_stop[loop][0];
        app.scr_min_y = app.scr_stop[loop][1];
        app.scr_max_x = app.scr_stop[loop][2];
        app.scr_max_y = app.scr_stop[loop][3];
        break;
      }
    }
    // The loop index reaches scr_stop_cnt only when no rectangle matched, because break leaves it
    // smaller. In that case the bounds become the whole map in pixels: 40 cells of 16 gives
    // scr_max_x 640.
    if ( loop >= app.scr_stop_cnt ) {
      app.scr_min_x = app.scr_min_y = 0;
      app.scr_max_x = app.map_size_x * app.map_cel_size;
      app.scr_max_y = app.map_size_y * app.map_cel_size;
    }
  }
  /// <summary>
  /// Record kind 3 holds a count byte, then 11 single-byte fields per warp. Fields 3 and 9 are
  /// halved on load. Counts above 100 leave the table untouched, though map_worp_cnt still holds
  /// the count.
  /// </summary>
  void map_worp_get( gameSystem.GameLib app , int map_no , int pla_no ) {
    int    i;
    int    j;
    int    ret = map_data_read( app , 3 , map_idx_get( app , map_no , pla_no ) , app.any_buff );
    app.map_worp_make_flg = 0;
    app.map_worp_cnt = 0;
    if ( ret > 0 ) {
      app.map_worp_cnt = app.any_buff[0];
      if ( app.map_worp_cnt <= 100 ) {
        int         rp = 1;
        for ( i = 0 ; i < app.map_worp_cnt ; i++ ) {
          for ( j = 0 ; j < 11 ; j++ ) {
            app.map_worp[i][j] = app.any_buff[rp];
            if ( j == 3 || j == 9 ) {
              app.map_worp[i][j] /= 2;
            }
            rp += 1;
          }
        }
      }
    }
  }
  /// <summary>
  /// Reads record kind 1 again while it returns 0, up to KEY_DIR_ANA_ALL attempts. A negative
  /// return ends the loop at once with both sizes 0. The header's four bytes give width and height,
  /// each as a low byte plus a high byte weighted by SYS_KEY_BUTTON_ON.
  /// </summary>
  void map_ex_ptn_tbl_get( gameSystem.GameLib app , int map_num , int pla_num ) {
    int i, j;
    int		map_x_size = 0;
    int		map_y_size = 0;
    int		ret = 0;
    int		p = 0;
    sbyte		d;
    int		d_pnt2 = 4;
    for ( ; ret == 0 && p < KEY_DIR_ANA_ALL ; ) {
      ret = map_data_read( app , 1 , map_idx_get( app , map_num , pla_num ) , app.any_buff );
      if ( ret > 0 ) {
        map_x_size = (short)( ( app.any_buff[0] & 0xff ) + ( app.any_buff[1] & 0xff ) * SYS_KEY_BUTTON_ON);
        map_y_size = (short)( ( app.any_buff[2] & 0xff ) + ( app.any_buff[3] & 0xff ) * SYS_KEY_BUTTON_ON);
      }
      else {
        p++;
      }
    }
    // After running out of attempts, the sizes are zeroed so no cells are copied.
    if ( p >= KEY_DIR_ANA_ALL ) {
      map_x_size = map_y_size = 0;
    }
    // Cells follow the header row by row from byte 4 and are stored as [x][y].
    for ( j = 0 ; j < map_y_size ; j++ ) {
      for ( i = 0 ; i < map_x_size ; i++ ) {
        d = (sbyte)( app.any_buff[d_pnt2++] & 0xff );
        app.map_ex_data[i][j] = d;
        app.map_ex_data_hit[i][j] = (short)( d & 255 );
        // Walk values come from chgWlk: a raw cell of 255 indexes chgWlk[255], and any other value
        // v indexes chgWlk[v + 289].
        if ( ( app.map_ex_data[i][j] & 255 ) == 255 ) {
          app.map_ex_data_hit[i][j] = app.chgWlk[app.map_ex_data[i][j] & 255];
        }
        else {
          app.map_ex_data_hit[i][j] = app.chgWlk[( app.map_ex_data[i][j] & 255 ) + 289];
        }
      }
    }
  }
  /// <summary>
  /// Loads record kind 4 with the same retry scheme into map_emy_data[x][y]. map_emy_flg starts at
  /// 1 and is cleared only when a read returns exactly 1, which also stops with sizes 0. The sblk
  /// offsets are 0, so cells start at the origin.
  /// </summary>
  void map_emy_tbl_get( gameSystem.GameLib app , int map_num , int pla_num ) {
    int i, j;
    int		map_x_size = 0;
    int		map_y_size = 0;
    int		sblk_x_size = 0;
    int		sblk_y_size = 0;
    int		ret = 0;
    int		p = 0;
    sbyte		d;
    int		d_pnt2 = 4;
    app.map_emy_flg = 1;
    for ( ; ret == 0 && p < KEY_DIR_ANA_ALL ; ) {
      ret = map_data_read( app , 4 , map_idx_get( app , map_num , pla_num ) , app.any_buff );
      if ( ret == 1 ) {
        app.map_emy_flg = 0;
        break;
      }
      if ( ret > 0 ) {
        map_x_size = (short)( ( app.any_buff[0] & 0xff ) + ( app.any_buff[1] & 0xff ) * SYS_KEY_BUTTON_ON ) ;
        map_y_size = (short)( ( app.any_buff[2] & 0xff ) + ( app.any_buff[3] & 0xff ) * SYS_KEY_BUTTON_ON ) ;
      }
      else {
        p++;
      }
    }
    if ( p >= KEY_DIR_ANA_ALL ) {
      map_x_size = map_y_size = 0;
    }
    for ( j = sblk_y_size ; j < map_y_size + sblk_y_size ; j++ ) {
      for ( i = sblk_x_size ; i < map_x_size + sblk_x_size ; i++ ) {
        d = (sbyte)( app.any_buff[d_pnt2++] & 0xff );
        app.map_emy_data[i][j] = d;
      }
    }
  }
  void btl_3d_map_read( int field_num , int mode ) {
  }
  /// <summary>
  /// Loads one battle background into slot 20 with palette KEY_ALL_WORK_IDX. For the literal cases
  /// the id is field_num + 6 (field 3 gives 9, field 14 gives 20); the KEY_DIR cases use 18, 19, 21
  /// and 22. Any other field_num loads nothing.
  /// </summary>
  void btl_map_png_set(  gameSystem.GameLib app , int field_num ) {
    if ( field_num == 0 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg00_ptn, 1147, 6 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 1 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg01_ptn, 1147, 7 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 2 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg02_ptn, 1147, 8 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 3 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg03_ptn, 1147, 9 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 4 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg04_ptn, 1147, 10 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 5 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg05_ptn, 1147, 11 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 6 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg06_ptn, 1147, 12 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 7 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg07_ptn, 1147, 13 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 8 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg08_ptn, 1147, 14 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 9 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg09_ptn, 1147, 15 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 10 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg10_ptn, 1147, 16 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 11 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg11_ptn, 1147, 17 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == KEY_DIR_0 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg12_ptn, 1147, 18 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == KEY_DIR_1 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg13_ptn, 1147, 19 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == 14 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg14_ptn, 1147, 20 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == KEY_DIR_3 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg15_ptn, 1147, 21 , KEY_ALL_WORK_IDX ) ;
    }
    else if ( field_num == KEY_DIR_4 ) {
      image_ptn_set_name_png( app , "set" , 20 , btbg16_ptn, 1147, 22 , KEY_ALL_WORK_IDX ) ;
    }
  }
  void map_png_set(  gameSystem.GameLib app ,
   int map_num , int map_pal ) {
    int pal_id;
    game_q_save_wait = 3;
    // The tile sheet's slot is freed before it is reloaded. A negative map_pal selects
    // KEY_ALL_WORK_IDX as the palette. The sheet and the overlay live in slots KEY_DIR_30 and
    // KEY_DIR_17, which the map drawing reads and a battle's images (btl_chr_img_init) leave alone.
    Iimage_free( KEY_DIR_30 ) ;
    pal_id = KEY_ALL_WORK_IDX;
    if ( map_pal >= 0 ) {
      pal_id = 0 + map_pal;
    }
    image_ptn_set_name_png( app , "set1" , KEY_DIR_30 , null , -1 , 9999 + map_num , pal_id);
    // Both trwWlk entries default to -1; maps above 0 copy them from trwTbl row map_num-1.
    app.trwWlk[0] = app.trwWlk[1] = -1;
    if ( map_num > 0 ) {
      app.trwWlk[0] = trwTbl[map_num-1][0];
      app.trwWlk[1] = trwTbl[map_num-1][1];
    }
    // Map 0 gets no overlay sheet.
    if ( map_num == 0 ) {
    }
    else {
      pal_id = KEY_ALL_WORK_IDX;
      if ( map_pal >= 0 ) {
        pal_id = 0 + map_pal;
      }
      // The overlay id is one below the sheet id: map 5 loads the sheet as 10004 and the overlay
      // as 10003.
      image_ptn_set_name_png( app , "set1" , KEY_DIR_17 , map_ex_ptn , 1417, 9999 + map_num - 1, pal_id );
    }
  }
  void scroll_map( gameSystem.GameLib app , int xpos , int ypos ) {
    int s_x;
    int loop_flg = 0;
    app.map_write_ofx = app.map_write_ofy = 0;
    // When scr_flg[KEY_DIR_1] (the fixed view) is set, the camera tracks view_x/view_y directly. It
    // is clamped only against the bound in the direction it moved.
    if ( app.scr_flg[KEY_DIR_1] != 0 ) {
      s_x = app.view_x - app.scr_x;
      if ( s_x > 0 ) {
        app.scr_x = app.view_x;
        if ( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
          app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
        }
      }
      else if ( s_x < 0 ) {
        app.scr_x = app.view_x;
        if ( app.scr_x < app.scr_min_x ) {
          app.scr_x = app.scr_min_x;
        }
      }
      s_x = app.view_y - app.scr_y;
      if ( s_x > 0 ) {
        app.scr_y = app.view_y;
        if ( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
          app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
        }
      }
      else if ( s_x < 0 ) {
        app.scr_y = app.view_y;
        if ( app.scr_y < app.scr_min_y ) {
          app.scr_y = app.scr_min_y;
        }
      }
      s_x = app.view_x - app.mini_scr_x;
      if ( s_x > 0 ) {
        app.mini_scr_x = app.view_x;
        if ( app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x ) {
          app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
        }
      }
      else if ( s_x < 0 ) {
        app.mini_scr_x = app.view_x;
        if ( app.mini_scr_x < app.scr_min_x ) {
          app.mini_scr_x = app.scr_min_x;
        }
      }
      s_x = app.view_y - app.mini_scr_y;
      if ( s_x > 0 ) {
        app.mini_scr_y = app.view_y;
        if ( app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y ) {
          app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
        }
      }
      else if ( s_x < 0 ) {
        app.mini_scr_y = app.view_y;
        if ( app.mini_scr_y < app.scr_min_y ) {
          app.mini_scr_y = app.scr_min_y;
        }
      }
    }
    else {
      // Offset of the target from the view centre. The camera moves only by the part beyond half a
      // cell. With cell 16, view 240 and scr_x 100 the centre is 220; xpos 240 gives 20, so scr_x
      // becomes 112.
      s_x = xpos - ( app.scr_x + app.scr_put_dot_size_x / 2 );
      if ( s_x > app.map_cel_size / 2 ) {
        app.scr_x += s_x - app.map_cel_size / 2;
        // On looping maps, coming within six cells plus a screen of the right edge warps the
        // player to x = one cell. The camera is placed seven cells past the minimum, with scr_y
        // kept across chara_worp.
        if ( app.scr_loop_flg != 0 ) {
          if ( app.scr_x >= app.scr_max_x - ( app.scr_put_dot_size_x + 6 * app.map_cel_size ) ) {
            int tmp_val;
            tmp_val = app.scr_y;
            chara_worp( app , (short)( 1 * app.map_cel_size ) , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx] );
            app.scr_x = app.scr_min_x + app.map_cel_size + 6 * app.map_cel_size;
            app.scr_y = tmp_val;
            app.mini_scr_x = app.scr_x - 6 * app.map_cel_size;
            loop_flg = 1;
          }
        }
        else {
          if ( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
            app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            // On the world map, a large overshoot shifts the drawing instead: s_x 200 gives
            // map_write_ofx -20, and 300 is capped at -60.
            if ( world_map_chk( app.scr_hensu[299] ) != 0 ) {
              if ( s_x > 180 ) {
                app.map_write_ofx = (short)(( s_x - 180 ) * -1 );
                if ( app.map_write_ofx < -60 ) {
                  app.map_write_ofx = -60;
                }
              }
            }
          }
        }
      }
      if ( s_x < -app.map_cel_size / 2 ) {
        // Subtracting the negative half cell adds it back, so the camera lags the target by half a
        // cell on this side too.
        app.scr_x += s_x - -app.map_cel_size / 2;
        if ( app.scr_loop_flg != 0 ) {
          if ( app.scr_x <= app.scr_min_x + 6 * app.map_cel_size ) {
            int tmp_val;
            tmp_val = app.scr_y;
            // The left wrap puts the player two cells left of the rightmost view and the camera
            // seven cells from the right bound.
            chara_worp( app , (short)( app.scr_max_x - app.scr_put_dot_size_x - 6 * app.map_cel_size + 4 * app.map_cel_size ) , app.gchr_y[app.plyIdx] , app.gchr_muki[app.plyIdx] );
            app.scr_x = app.scr_max_x - app.scr_put_dot_size_x - app.map_cel_size - 6 * app.map_cel_size;
            app.scr_y = tmp_val;
            app.mini_scr_x = app.scr_x - 6 * app.map_cel_size;
            loop_flg = 1;
          }
        }
        else {
          if ( app.scr_x < app.scr_min_x ) {
            app.scr_x = app.scr_min_x;
            if ( world_map_chk( app.scr_hensu[299] ) != 0 ) {
              if ( s_x < -180 ) {
                app.map_write_ofx = (short)(( s_x - -180 ) * -1 );
                if ( app.map_write_ofx > 60 ) {
                  app.map_write_ofx = 60;
                }
              }
            }
          }
        }
      }
      // Vertical follow works the same way but has no drawing offset for the world map.
      s_x = ypos - ( app.scr_y + app.scr_put_dot_size_y / 2 );
      if ( s_x > app.map_cel_size / 2 ) {
        app.scr_y += s_x - app.map_cel_size / 2;
        if ( app.scr_loop_flg != 0 ) {
          if ( app.scr_y >= app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size ) {
            int tmp_val;
            tmp_val = app.scr_x;
            chara_worp( app , app.gchr_x[app.plyIdx] , (short)( 1 * app.map_cel_size ) , app.gchr_muki[app.plyIdx] );
            app.scr_y = app.scr_min_y + app.map_cel_size + 6 * app.map_cel_size;
            app.scr_x = tmp_val;
            app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
            loop_flg = 1;
          }
        }
        else {
          if ( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
            app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
          }
        }
      }
      if ( s_x < -app.map_cel_size / 2 ) {
        app.scr_y += s_x - -app.map_cel_size / 2;
        if ( app.scr_loop_flg != 0 ) {
          if ( app.scr_y <= app.scr_min_y + 6 * app.map_cel_size ) {
            int tmp_val;
            tmp_val = app.scr_x;
            chara_worp( app , app.gchr_x[app.plyIdx] , (short)( app.scr_max_y - app.scr_put_dot_size_y - 6 * app.map_cel_size + 4 * app.map_cel_size ) , app.gchr_muki[app.plyIdx] );
            app.scr_y = app.scr_max_y - app.scr_put_dot_size_y - app.map_cel_size - 6 * app.map_cel_size;
            app.scr_x = tmp_val;
            app.mini_scr_y = app.scr_y - 6 * app.map_cel_size;
            loop_flg = 1;
          }
        }
        else {
          if ( app.scr_y < app.scr_min_y ) {
            app.scr_y = app.scr_min_y;
          }
        }
      }
      // The mini view follows only when no wrap happened in this call. Its backward dead zone is a
      // whole cell rather than half: with cell 16 it moves forward past 8 and backward past -16.
      if ( loop_flg == 0 ) {
        s_x = xpos - ( app.mini_scr_x + app.mini_scr_put_dot_size_x / 2 );
        if ( s_x > app.map_cel_size / 2 ) {
          app.mini_scr_x += s_x - app.map_cel_size / 2;
          if ( app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x ) {
            app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
          }
        }
        if ( s_x < -app.map_cel_size ) {
          app.mini_scr_x += s_x - -app.map_cel_size;
          if ( app.mini_scr_x < app.scr_min_x ) {
            app.mini_scr_x = app.scr_min_x;
          }
        }
        s_x = ypos - ( app.mini_scr_y + app.mini_scr_put_dot_size_y / 2 );
        if ( s_x > app.map_cel_size / 2 ) {
          app.mini_scr_y += s_x - app.map_cel_size / 2;
          if ( app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y ) {
            app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
          }
        }
        if ( s_x < -app.map_cel_size ) {
          app.mini_scr_y += s_x - -app.map_cel_size;
          if ( app.mini_scr_y < app.scr_min_y ) {
            app.mini_scr_y = app.scr_min_y;
          }
        }
      }
    }
    // Set on every call so the next scr_map_write redraws.
    app.map_rewrite_flg = 1;
  }
  /// <summary>
  /// Same dead-zone follow as scroll_map without wrapping or drawing offsets, and with backward
  /// moves also clamped against the max bound.
  /// </summary>
  void scroll_base_pos_get( gameSystem.GameLib app , int xpos , int ypos ) {
    int s_x;
    s_x = xpos - ( app.scr_x + app.scr_put_dot_size_x / 2 );
    if ( s_x > app.map_cel_size / 2 ) {
      app.scr_x += s_x - app.map_cel_size / 2;
      if ( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
        app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
      }
    }
    if ( s_x < -app.map_cel_size / 2 ) {
      app.scr_x += s_x - -app.map_cel_size / 2;
      if ( app.scr_x < app.scr_min_x ) {
        app.scr_x = app.scr_min_x;
      }
      else if ( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
        app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
      }
    }
    s_x = ypos - ( app.scr_y + app.scr_put_dot_size_y / 2 );
    if ( s_x > app.map_cel_size / 2 ) {
      app.scr_y += s_x - app.map_cel_size / 2;
      if ( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
        app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
      }
    }
    if ( s_x < -app.map_cel_size / 2 ) {
      app.scr_y += s_x - -app.map_cel_size / 2;
      if ( app.scr_y < app.scr_min_y ) {
        app.scr_y = app.scr_min_y;
      }
      else if ( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
        app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
      }
    }
    s_x = xpos - ( app.mini_scr_x + app.mini_scr_put_dot_size_x / 2 );
    if ( s_x > app.map_cel_size / 2 ) {
      app.mini_scr_x += s_x - app.map_cel_size / 2;
      if ( app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x ) {
        // When the map is narrower than the mini view, the view is pinned to the minimum and its
        // size shrunk to the map. scr_max_x 200 with size 240 gives mini_scr_x = scr_min_x and
        // size 200.
        if ( app.scr_max_x - app.mini_scr_put_dot_size_x < 0 ) {
          app.mini_scr_x = app.scr_min_x;
          app.mini_scr_put_dot_size_x = app.scr_max_x;
        }
        else {
          app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
        }
      }
    }
    if ( s_x < -app.map_cel_size ) {
      app.mini_scr_x += s_x - -app.map_cel_size;
      if ( app.mini_scr_x < app.scr_min_x ) {
        app.mini_scr_x = app.scr_min_x;
      }
      else if ( app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x ) {
        if ( app.scr_max_x - app.mini_scr_put_dot_size_x < 0 ) {
          app.mini_scr_x = app.scr_min_x;
          app.mini_scr_put_dot_size_x = app.scr_max_x;
        }
        else {
          app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
        }
      }
    }
    s_x = ypos - ( app.mini_scr_y + app.mini_scr_put_dot_size_y / 2 );
    if ( s_x > app.map_cel_size / 2 ) {
      app.mini_scr_y += s_x - app.map_cel_size / 2;
      if ( app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y ) {
        if ( app.scr_max_y - app.mini_scr_put_dot_size_y < 0 ) {
          app.mini_scr_y = app.scr_min_y;
          app.mini_scr_put_dot_size_y = app.scr_max_y;
        }
        else {
          app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
        }
      }
    }
    if ( s_x < -app.map_cel_size ) {
      app.mini_scr_y += s_x - -app.map_cel_size;
      if ( app.mini_scr_y < app.scr_min_y ) {
        app.mini_scr_y = app.scr_min_y;
      }
      else if ( app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y ) {
        if ( app.scr_max_y - app.mini_scr_put_dot_size_y < 0 ) {
          app.mini_scr_y = app.scr_min_y;
          app.mini_scr_put_dot_size_y = app.scr_max_y;
        }
        else {
          app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
        }
      }
    }
  }
  /// <summary>
  /// Places the view so an object of width siz at xpos is centred: view 240, siz 16 and xpos 300
  /// give 188. The max bound is tested before the min.
  /// </summary>
  int scroll_base_x_get( gameSystem.GameLib app , int xpos , int siz ) {
    int ret = xpos - ( app.scr_put_dot_size_x - siz ) / 2;
    if ( ret > app.scr_max_x - app.scr_put_dot_size_x ) {
      ret = app.scr_max_x - app.scr_put_dot_size_x;
    }
    else if ( ret < app.scr_min_x ) {
      ret = app.scr_min_x;
    }
    return ret;
  }
  int scroll_base_y_get( gameSystem.GameLib app , int ypos , int siz ) {
    int  ret = ypos - ( app.scr_put_dot_size_y - siz ) / 2;
    if ( ret > app.scr_max_y - app.scr_put_dot_size_y ) {
      ret = app.scr_max_y - app.scr_put_dot_size_y;
    }
    else if ( ret < app.scr_min_y ) {
      ret = app.scr_min_y;
    }
    return ret;
  }
  /// <summary>
  /// Does nothing for a map of width 0. Otherwise it redraws only when a rewrite is flagged, bit 0
  /// of cptDrw is set, or scr_flg[KEY_DIR_MAX] is set.
  /// </summary>
  void scr_map_write( gameSystem.GameLib app ) {
    if ( app.map_size_x == 0 ) {
      return;
    }
    if ( ( app.map_rewrite_flg != 0 ) || ( app.cptDrw & 1 ) != 0 || ( app.scr_flg[ KEY_DIR_MAX ] ) != 0 ) {
      int   ofx = ( app.map_put_size_x - app.scr_put_size_x ) * app.map_cel_size >> 1;
      int   ofy = ( app.map_put_size_y - app.scr_put_size_y ) * app.map_cel_size >> 1;
      int   base_ofsx;
      int   base_ofsy;
      __setColor( app , 0 );	
      // The camera is clamped again here, so moves made elsewhere cannot draw outside the bounds.
      if ( app.scr_x < app.scr_min_x ) {
        app.scr_x = app.scr_min_x;
      }
      else if ( app.scr_x > app.scr_max_x - app.scr_put_dot_size_x ) {
        app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
      }
      if ( app.scr_y < app.scr_min_y ) {
        app.scr_y = app.scr_min_y;
      }
      else if ( app.scr_y > app.scr_max_y - app.scr_put_dot_size_y ) {
        app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
      }
      base_ofsx = base_ofsy = 0;
      // Shake steps through six rows of shake_pos_tbl by elapsed effect time: start 20 and time 13
      // give 7 % 6 = 1. The screen is filled first so the offset frame leaves no stale pixels.
      if ( app.efe_draw_flg == 7 && app.efe_draw_time > 1 ) {
        int    shk = ( app.efe_draw_st_time - app.efe_draw_time ) % 6;
        base_ofsx = shake_pos_tbl[shk][0];
        base_ofsy = shake_pos_tbl[shk][1];
        __setColor( app , 0 );  
        _fillRect( 0 , 0 , 16 * 60 , 640 );
      }
      else if ( shared_data.back_shake != 0 ) {
        // Background shake uses the system timer instead of an effect counter.
        int shk = app.sysTim % 6;
        base_ofsx = shake_pos_tbl[shk][0];
        base_ofsy = shake_pos_tbl[shk][1];
        __setColor( app , 0 );
        _fillRect( 0 , 0 , 16 * 60 , 640 );
      }
      // Pixel scroll becomes a cell index: scr_x 100 with cell 16 gives column 6. The rewrite flag
      // goes to map_write along with the shake offsets.
      map_write( app , app.map_rewrite_flg , app.scr_x / app.map_cel_size , app.scr_y / app.map_cel_size , app.scr_put_size_x , app.scr_put_size_y , base_ofsx , base_ofsy );
    }
  }
}
