/*
 * Shared game-flow helpers: starting a new or loaded game, building and drawing save-slot
 * summaries, modal dialogs, phase changes requested through scr_hensu[6], message-driven
 * sub-screens, key repeat and small integer geometry. Most state lives in the GameLib passed in,
 * chiefly scr_flg and scr_hensu with 2000 entries each. load_set snapshots both arrays into
 * mem_flg and mem_hensu, and clear_save_make rebuilds the live arrays from that snapshot.
 * save_item_make must run before save_item_draw, which reads only the tables it fills. dialog
 * stores its text on one call and draws it on a later call with "rewrite".
 */
using UnityEngine;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Prepares runtime state once game data is in place and sets phase 11. When qflg is false it
	/// also writes menu_sel into sys_save[4], saves sys_save, and turns a bk_gamPha of KEY_DIR_22
	/// into KEY_DIR_9.
	/// </summary>
	private void	load_set( GameLib app, bool qflg )
	{
		int	i;

		for( i = 0; i < 5; i++ ){
			name_str_set( app, i );
		}
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 255;
		app.mini_map_wait = 0;
		// This snapshot is what clear_save_make copies back, so it has to be taken here, before
		// play changes the arrays.
		for( i = 0; i < 2000; i++ ){
			app.mem_flg[i] = app.scr_flg[i];
		}
		for( i = 0; i < 2000; i++ ){
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		app.sftKeyChg = 0;
		app.btl_jump = app.title_jump = (sbyte)0;
		// scr_hensu[269] holds the character number in the first of six slots, so image pattern 1
		// follows that character.
		app.image_ptn[1] = get_ply_ptn( app, app.scr_hensu[269] );
		app.startGameTime = currentTimeMillis();
		app.suspendTime = 0;
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;

		if( !qflg ){
			app.sys_save[ 4 ] = (sbyte)app.menu_sel;

			data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );

			if( app.bk_gamPha == KEY_DIR_22 ){
				app.bk_gamPha = KEY_DIR_9;
			}
		}
		// sys_save[KEY_DIR_13] mirrors flag 140 whether or not qflg is set; game_data_init keeps
		// the same mirror.
		app.sys_save[ KEY_DIR_13 ] = app.scr_flg[ 140 ];

		app.keep_data_chk_start = 1;
		app.debComIdx = 0;

		msg_rireki_init( app );
	}

	/// <summary>
	/// Returns 1 only when both soft keys have a change pending, meaning each change value is not
	/// -1 and differs from the current number. For example, sftKeyChg 3 with sftKeyNum 0, but
	/// sftKeyChg2 -1, counts 1 and returns 0.
	/// </summary>
	private int	soft_all_chg_chk( GameLib app )
	{
		int	cnt = 0;

		if( app.sftKeyChg != -1 &&
			app.sftKeyNum != app.sftKeyChg ){
			cnt++;
		}

		if( app.sftKeyChg2 != -1 &&
			app.sftKeyNum2 != app.sftKeyChg2 ){
			cnt++;
		}

		if( cnt > 1 ){
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Works in two steps. Any text other than "rewrite" is stored in diaStr and the call returns;
	/// a later "rewrite" call draws the stored text. A call while dialogFlg is 0 sets it to 1 and
	/// sets now_not_flip_flg. Both soft labels are cleared on every call.
	/// </summary>
	private void	dialog( GameLib app, string bstr )
	{
		string	str = String.Empty;
		int	yofs = 0;
		short[]	kTbl =
		{
			260, 308, 308
		};
		int	x, width, sub_str_width;
		int	f = 0;
		int	m = 0xffffff;

		if( app.dialogFlg == 0 ){
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}

		_setSoftLabel( app, 1, String.Empty );
		_setSoftLabel( app, 0, String.Empty );

		if( bstr == "rewrite" ){
			str = app.diaStr;
			app.dialog_disp_flg = 1;
		}
		else {
			app.diaStr = bstr;
			return;
		}

		// h stays KEY_DIR_4 for one line and is doubled when diaSubStr has text; any other value
		// makes the second line draw.
		int h = KEY_DIR_4;

		if( app.diaSubStr.Length > 0 ){
			h += KEY_DIR_4;
		}

		if( app.gamPha == 0 ){
			__setColor( app, 0x000000 );

			_fillRect( 0, 0, 960, 640 );

			if( app.draw_gage_flg != 0 ){
				draw_gage( app, app.draw_gage_len );
			}

			width = get_str_width( str );

			if( h != KEY_DIR_12 ){
				sub_str_width = get_str_width( app.diaSubStr );

				if( width < sub_str_width ){
					width = sub_str_width;
				}
			}

			// The measured width is centred on the 960-wide screen, e.g. a width of 400 gives x =
			// (960 - 400) / 2 = 280.
			x = ( 960 - width ) / 2;

			__setColor( app, 0xffffff );
		}
		else {
			if( app.gamPha == KEY_DIR_1 ){
				gctrl_v2_ctrl_draw( app );
			}
			if( app.mnuFlg != 0 ){
				app.cptDrw |= app.mnuFlg;
			}

			if( app.scr_hensu[ 301 ] != 0 ){
				select_shop_item( app, app.scr_hensu[ 301 ] );
			}
			cock_disp( app );

			str_canvas_flush();

			if( app.dialogFlg == 1 ){
				window_draw( app, 80, 160, 800, 240, 8 );

				// The icon cycles through five patterns, each held for four calls: diaTim 0 to 3
				// shows 328, 4 to 7 shows 329, and 20 returns to 328.
				draw_ptn( app, 249, 790, ( 328 + ( app.diaTim / 4 % 5 ) ) );
				x = 480;
				f = 1;
			}
			else if( app.dialogFlg == 2 ){
				// Styles 2 and 3 draw a full-width strip at y 282 and register a key area spanning
				// the screen width and the full 640 height.
				window_draw( app, -screen_ofx, 282, screen_width, 78, 0x800 );
				draw_ptn( app, 249, 895, ( 302 + ( app.diaTim / 4 % 5 ) ) );
				x = 480;
				f = 1;

				sys_key_req( KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2 );
			}
			else if( app.dialogFlg == 3 ){
				window_draw( app, -screen_ofx, 282, screen_width, 78, KEY_DIR_4 );
				draw_ptn( app, 249, 895, ( 302 + ( app.diaTim / 4 % 5 ) ) );
				x = 480;
				f = 1;

				sys_key_req( KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2 );
			}
			else {
				// Any other style uses the style-1 window but places the text at x 70 with flag 0
				// instead of centring it at 480.
				window_draw( app, 80, 160, 800, 240, 8 );

				draw_ptn( app, 249, 790, ( 328 + ( app.diaTim / 4 % 5 ) ) );
				x = 70;
				f = 0;

				sys_key_req( KEY_DIR_1, -screen_ofx, 0, screen_width, 640, 1, 2 );
			}

			app.diaTim++;
		}

		setFont( 0, KEY_DIR_14 );
		__setColor( app, (int)m );

		// kTbl gives the first text row for styles 1 to 3, indexed by dialogFlg - 1; the following
		// lines step down by KEY_DIR_24 each.
		drawString_sub( app, str, x, ( ( int )kTbl[app.dialogFlg-1] ) + yofs, f );

		if( h != KEY_DIR_4 ){
			drawString_sub( app, app.diaSubStr, x, ( (int)kTbl[app.dialogFlg-1]) + KEY_DIR_24, f );
		}

		if( app.dia_sub_str_col_num == 0 ){
			__setColor( app, 0xffd622 );
		}
		else {
			__setColor( app, 0xffffff );
		}

		// The two dia_sub_str lines go on rows 2 and 3 in the colour chosen just above; empty
		// entries are skipped.
		for( int cnt = 0; cnt < 2; cnt++ ){
			if( app.dia_sub_str[cnt].Length > 0 ){
				drawString_sub( app, app.dia_sub_str[cnt], x, ( (int)kTbl[app.dialogFlg - 1]) + ( cnt + 2 ) * KEY_DIR_24, f );
			}
		}

		setFont( 0, KEY_DIR_14 );
	}

	/// <summary>
	/// Sets up a new game. It zeroes both script arrays, then fills data for eight characters from
	/// ini_ply_data and ini_zoku_data, with jewel slots and names for the first five only. It then
	/// sets slot, map and flag defaults and saves sys_save.
	/// </summary>
	private void	game_data_init( GameLib app )
	{
		int	i, j, k;
		int	bsy;
		long	lsy;
		int[] jTbl =
		{
			896, 904, 912
		};

		app.plyIdx = 0;
		for( i = 0; i < 2000; i++ ){
			app.scr_flg[i] = 0;
		}
		for( i = 0; i < 2000; i++ ){
			app.scr_hensu[i] = 0;
		}

		sint_set( app, app.scr_hensu, 308, 999999 );

		for( i = 0; i < 8; i++ ){
			app.scr_hensu[ 770 + i ] = ini_ply_data[i][0];
			app.scr_hensu[ 530 + i ] = app.scr_hensu[ 538 + i ] = app.scr_hensu[ 546 + i ] = app.scr_hensu[ 848 + i ] = -1;
			// Each character owns four consecutive entries from 864 + i * 4; for example,
			// character 2 uses 872 to 875 for columns 1 to 4.
			app.scr_hensu[ 864 + ( i * 4 ) ] = ini_ply_data[i][1];
			app.scr_hensu[ 865 + ( i * 4 ) ] = ini_ply_data[i][2];
			app.scr_hensu[ 866 + ( i * 4 ) ] = ini_ply_data[i][3];
			app.scr_hensu[ 867 + ( i * 4 ) ] = ini_ply_data[i][4];
			app.scr_hensu[ 554 + i ] = 0;

			app.scr_hensu[ 800 + i ] = 400;
			app.scr_hensu[ 984 + i ] = 0;

			app.scr_hensu[ 992 + i ] = 0;

			if( i < 5 ){
				for( j = 0; j < KEY_DIR_0; j++ ){
					app.scr_hensu[ jewel_equ_idx_tbl[i] + j ] = -1;
				}
				set_hurts( app, i, -1 );
			}

			lvup_dat_set( app, i, 2 );

			// Columns 5 to 7 give starting equipment for item_soubi kinds 0 to 2; a negative value
			// means none.
			if( ini_ply_data[i][5] >= 0 ){
				item_soubi( app, 0, -1, i, ini_ply_data[i][5], 0 );
			}
			if( ini_ply_data[i][6] >= 0 ){
				item_soubi( app, 1, -1, i, ini_ply_data[i][6], 0 );
			}
			if( ini_ply_data[i][7] >= 0 ){
				item_soubi( app, 2, -1, i, ini_ply_data[i][7], 0 );
			}

			j = 0;
			// Columns 8 to 14 each set one bit, numbered value + 1, in the character's bit field
			// at 626 + i * KEY_DIR_3; negative values are skipped.
			for( k = 8; k <= 14; k++ ){
				if( ini_ply_data[i][k] >= 0 ){
					sint_bit_set( app, app.scr_hensu, 626 + i * KEY_DIR_3, KEY_DIR_3, ini_ply_data[i][k] + 1, 1 );
				}
			}

			sint_set( app, app.scr_hensu, 394 + i * 2, chr_para_get( app, i, 8 ) );

			// Entry 426 is the sum of entries 434, 578 and 762 for the same character, the same
			// sum save_item_make reads into summary slot 72.
			app.scr_hensu[ 426 + i ] = (short)( app.scr_hensu[ ( 434 + i ) ] + app.scr_hensu[ ( 578 + i ) ] + app.scr_hensu[ ( 762 + i ) ] );

			for( k = 0; k < 3; k++ ){
				// jTbl gives three blocks of eight entries, one per column of ini_zoku_data; for
				// example, character 3, column 1 goes to entry 907.
				app.scr_hensu[ jTbl[k] + i ] = ini_zoku_data[i][k];
				app.scr_hensu[ 442 + i + ( k * 8 ) ] = 0;
			}

			if( i < 5 ){
				if( japan ){
					app.ply_name_tbl[i] = chr_name_tbl[i];
				}
				else {
					app.ply_name_tbl[i] = e_chr_name_tbl[i];
				}
				name_data_set( app, app.ply_name_tbl[i], i );
			}

			app.scr_hensu[ 1014 + i ] = 2;
		}

		app.scr_hensu[ 275 ] = 9999;
		app.scr_hensu[ 293 ] = 9999;

		app.scr_hensu[ 299 ] = 0;

		app.scr_flg[ 140 ] = 1;
		app.sys_save[ KEY_DIR_13 ] = app.scr_flg[ 140 ];

		data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );

		app.scr_hensu[ 260 ] = 0;
		app.scr_hensu[ 1114 ] = app.scr_hensu[ 260 ];

		sint_bit_set( app, app.scr_hensu, 312, 3, 1, 1 );

		// Entries 269 to 274 are six slots holding character numbers, with -1 for empty; only slot
		// 0 gets character 0.
		for( i = 0; i < 6; i++ ){
			app.scr_hensu[ 269 + i ] = -1;
		}
		app.scr_hensu[ 269 ] = 0;

		app.encounter_init_flg = 1;

		app.scr_hensu[ 88 ] = 99;

		app.scr_hensu[ 258 ] = 0;
		app.scr_hensu[ 1083 ] = 0;
		app.scr_hensu[ 1084 ] = 0;
		app.scr_hensu[ 98 ] = -1;
		app.scr_hensu[ 393 ] = 0;
		app.scr_hensu[ 794 ] = 113;

		app.scr_hensu[ 1000 ] = 0;

		have_item_list_init( app );

		effect_work_init();

		app.scr_flg[ 60 ] = 1;
		app.scr_flg[ 111 ] = 0;
		app.scr_flg[ 180 ] = 1;
		app.scr_flg[ 177 ] = 1;

		app.keep_data_chk_start = 1;

		app.ship_chk_cancel = 0;

		app.gchr_talk_id = -1;

		get_kakin_event_flg( app );

		// Flag KEY_DIR_17 records whether shared_data.crack_flg is nonzero. Flag 185 is 2 in that
		// case, otherwise 1 when sys_save[KEY_DIR_20] is set, otherwise 0.
		if( shared_data.crack_flg == 0 ){
			app.scr_flg[ KEY_DIR_17 ] = 0;
		}
		else {
			app.scr_flg[ KEY_DIR_17 ] = 1;
		}

		app.scr_flg[ 185 ] = ( 0 );
		if( shared_data.crack_flg != 0 ){
			app.scr_flg[185] = ( 2 );
		}
		else if( app.sys_save[ KEY_DIR_20 ] != 0 ){
			app.scr_flg[185] = ( 1 );
		}
	}

	/// <summary>
	/// Reads save blocks 2 to 4 into summaries for the save screen. Each block is 6000 bytes: 2000
	/// flag bytes, then 2000 shorts taking 4000 bytes. A block that fails to load gets summary
	/// entry 0 = 0, which save_item_draw shows as empty.
	/// </summary>
	private void	save_item_make( GameLib app )
	{
		int		i, j, k, l, f;
		short	uw;
		sbyte[]  save_str = new sbyte[ 10 ];
		short[] tTbl = new short[ 2000 ];
		sbyte[] dTbl = new sbyte[ 2000 ];

		for( i = 0; i < 3; i++ ){
			app.menu_one_page_data[i] = string.Format( "DATA.{0}", i + 1 );

			if( data_idx_load( app, app.any_buff, 2 + i, 6000 ) > 0 ){
				data_move_byte2byte( dTbl, app.any_buff, 0, 0, 2000 );
				data_move_byte2short( tTbl, app.any_buff, 0, 1 * 2000, 2000 );

				// Bit 0 marks a filled slot, and the low two bits of entry 90 move to bits 1 and
				// 2; for example, entry 90 = 1 gives 0x3. save_item_draw shows a star when either
				// of those bits is set.
				app.sav_tmp_dat[i][0] = (short)( 0x1 | ( ( tTbl[90] << 1 ) & ( 0x4 | 0x2 ) ) );

				app.sav_tmp_dat[i][1] = (sbyte)tTbl[260];

				app.sav_tmp_dat[i][2] = tTbl[284];
				// Entry 285 is split by 60, e.g. 125 gives 2 and 5.
				app.sav_tmp_dat[i][3] = (short)( tTbl[285] / 60 );
				app.sav_tmp_dat[i][4] = (short)( tTbl[285] % 60 );

				app.sav_tmp_dat[i][5] = tTbl[KEY_DIR_10];

				app.sav_tmp_dat[i][6] = tTbl[308];
				app.sav_tmp_dat[i][7] = tTbl[309];

				app.sav_tmp_dat[i][88] = dTbl[140];

				app.sav_tmp_dat[i][113] = tTbl[255];
				
				for( j = 0; j < 6; j++ ){
					// The slot value is always copied, but stats are copied only for character
					// numbers 0 to 5; other values leave those summary entries unchanged.
					f = app.sav_tmp_dat[i][8 + j] = tTbl[269 + j];
					if( f >= 0 && f < 6 ){
						app.sav_tmp_dat[i][KEY_DIR_4 + j] = tTbl[770 + f];

						sint_set( app, app.sav_tmp_dat[i], KEY_DIR_12 + j * 2, sint_get( app, tTbl, 394 + f * 2 ) );

						app.sav_tmp_dat[i][KEY_DIR_28 + j] = tTbl[426 + f];
						app.sav_tmp_dat[i][KEY_DIR_SHARP + j] = tTbl[856 + f];
						sint_set( app, app.sav_tmp_dat[i], KEY_DIR_MAX + j * 2, sint_get( app, tTbl, 410 + f * 2 ) + sint_get( app, tTbl, 562 + f * 2 ) + sint_get( app, tTbl, 746 + f * 2 ) );
						app.sav_tmp_dat[i][72 + j] = (short)( tTbl[434 + f] + tTbl[578 + f] + tTbl[762 + f] );
						app.sav_tmp_dat[i][80 + j] = tTbl[800 + f];

						app.sav_tmp_dat_name[i][j] = String.Empty;

						// The name is ten 16-bit little-endian codes read from the flag bytes at
						// 1042 + f * 20, each indexing name_str_tbl. A code of -1 (bytes 0xff,
						// 0xff) is skipped.
						for( k = 0; k < 10; k++ ){
							l = ( 1042 + f * ( 10 * 2 ) );
							uw = (short)( ( dTbl[l + k * 2] & 0xff ) | ( ( dTbl[l + k * 2 + 1] & 0xff ) << 8 ) );
							if( uw != -1 ){
								app.sav_tmp_dat_name[i][j] += name_str_tbl[uw];
							}
						}
					}
				}
			}
			else {
				// For an empty slot, entry 1 becomes the map_str index drawn as the slot text, and
				// entry 88 defaults to 1.
				app.sav_tmp_dat[i][0] = 0;
				app.sav_tmp_dat[i][1] = KEY_DIR_26;
				app.sav_tmp_dat[i][88] = 1;
			}
		}
	}

	/// <summary>
	/// Draws save slot idx at (x, y). When idx equals sel, the slot is highlighted and also gets
	/// the five character windows along the bottom of the screen.
	/// </summary>
	private void	save_item_draw( GameLib app, int idx, int x, int y, int sel )
	{
		int	c, x1, y1, i, j;
		int	col = KEY_DIR_20;
		int	yof = 4;

		if( idx == sel && ( app.selGrp != 0 || app.title_jump != 0 ) ){
			col = 0x8020;
		}

		// The cursor area id KEY_DIR_4 + idx is registered only in the listed phase and menu
		// combinations while genCnt is 0; otherwise 0 is passed.
		if( ( ( ( app.gamPha == KEY_DIR_9 || app.gamPha == KEY_DIR_1 || app.gamPha == KEY_DIR_22 ) && app.sys_menu_pha == KEY_DIR_9 ) ||
			  ( ( app.gamPha == KEY_DIR_13 || app.gamPha == KEY_DIR_1 ) && app.sys_menu_pha == KEY_DIR_13 || app.gamPha == KEY_DIR_4 ) ) &&
			app.genCnt == 0 ){
			draw_win_cur_area( app, x, y, 754, 88, col, KEY_DIR_4 + idx );
		}
		else {
			draw_win_cur_area( app, x, y, 754, 88, col, 0 );
		}

		__setColor( app, 0xffffff );

		c = 0;

		if( idx == sel ){
			if( app.sav_tmp_dat[sel][0] != 0 ){
				for( i = 0; i < 5; i++ ){
					// Window x comes from scr_size_win_ofs_tbl for the current screen_type: column
					// 0 is the start, column 1 the stride and column 2 the width.
					x1 = ( -screen_ofx ) + scr_size_win_ofs_tbl[screen_type, 0] + i * scr_size_win_ofs_tbl[screen_type, 1];
					y1 = 456;
					j = app.sav_tmp_dat[idx][8 + i];
					if( j >= 0 && j < 6 ){
						window_draw( app, x1, y1, scr_size_win_ofs_tbl[screen_type, 2], 184, SYS_KEY_BUTTON_MOVE_END );

						app.save_item_chr_idx = (short)i;
						ply_stat_one_draw( app, x1, y1, j, 10, 0 );

						draw_ptn( app, 370, x1, y1 );
					}
					else {
						window_draw( app, x1, y1, scr_size_win_ofs_tbl[screen_type, 2], 184, SYS_KEY_BUTTON_OFF );
					}
				}
			}
			else {
				for( i = 0; i < 5; i++ )
				{
					window_draw( app, ( -screen_ofx ) + scr_size_win_ofs_tbl[screen_type, 0] + i * scr_size_win_ofs_tbl[screen_type, 1], 456, scr_size_win_ofs_tbl[screen_type, 2], 184, SYS_KEY_BUTTON_OFF );
				}
			}

			if( app.selGrp != 0 || app.title_jump != 0 ){
				__setColor( app, 0xffff00 );
				setHutiColor( app, 0 );

				c = 4;
			}
			else {
				__setColor( app, 0xffffff );
			}
		}

		drawString_sub( app, app.menu_one_page_data[idx], x + KEY_DIR_8, y + 7, c );

		setFont( 0, KEY_DIR_24 );

		if( app.sav_tmp_dat[idx][0] != 0 ){
			int chr_num;
			string	str;

			// Map entry 0 gets a suffix once summary entry 5 is 10 or more.
			if( app.sav_tmp_dat[idx][1] == 0 && app.sav_tmp_dat[idx][5] >= 10 ){
				if( japan ){
					str = string.Format( "{0}（アスディバイン）", map_str[(int)app.sav_tmp_dat[idx][1]] );
				}
				else {
					str = string.Format( "{0} (Asdivine)", e_map_str[ (int)app.sav_tmp_dat[idx][1] ] );
				}
			}
			else {
				if( japan ){
					str = map_str[ (int)app.sav_tmp_dat[idx][1] ];
				}
				else {
					str = e_map_str[ (int)app.sav_tmp_dat[idx][1] ];
				}
			}

			if( ( app.sav_tmp_dat[idx][0] & 0x6 ) != 0 ){
				drawString_sub( app, "☆", x + 372 - ( get_str_width( str ) / 2 ) - USER_KEY_BUTTON_MAX, y + KEY_DIR_20, c );
			}

			drawString_sub( app, str, x + 372, y + KEY_DIR_20, c | 1 );

			// Summary entry 88 holds the saved flag 140 and selects the option string; empty slots
			// skip this line.
			i = opt_dat_idx[KEY_DIR_1];
			setFont(0, KEY_DIR_14);

			if( japan ){
				drawString_sub( app, opt_dat_str[i][app.sav_tmp_dat[idx][88]], x + 655, y + 57, c | 1 );
			}
			else {
				drawString_sub( app, e_opt_dat_str[i][app.sav_tmp_dat[idx][88]], x + 655, y + 57, c | 1 );
			}
		}
		else {
			if( japan ){
				drawString_sub( app, map_str[app.sav_tmp_dat[idx][1]], x + 372, y + KEY_DIR_20, c | 1 );
			}
			else {
				drawString_sub( app, e_map_str[app.sav_tmp_dat[idx][1]], x + 372, y + KEY_DIR_20, c | 1 );
			}
		}

		setFont( 0, KEY_DIR_14 );
	}

	/// <summary>
	/// Rebuilds the script arrays from the snapshot load_set took, but keeps the current flags 1202
	/// to 1301, then sets a few fixed values. Setting entry 90 to 1 is what save_item_make later
	/// turns into the star bit.
	/// </summary>
	private void	clear_save_make( GameLib app )
	{
		int		i;
		sbyte[]  flgs = new sbyte[ 100 ];

		for( i = 0; i < 100; i++ ){
			flgs[i] = app.scr_flg[ 1202 + i ];
		}

		for( i = 0; i < 2000; i++ ){
			app.scr_flg[i] = app.mem_flg[i];
		}

		for( i = 0; i < 2000; i++ ){
			app.scr_hensu[i] = app.mem_hensu[i];
		}

		for( i = 0; i < 100; i ++ ){
			app.scr_flg[ 1202 + i ] = flgs[i];
		}

		app.scr_flg[ 60 ] = 1;

		app.scr_hensu[ 294 ] = 10440;
		app.scr_hensu[ 295 ] = 6300;

		app.scr_hensu[ 1110 ] = 1;

		app.scr_hensu[ 90 ] = 1;
	}

	/// <summary>
	/// Acts on the request code in scr_hensu[6] unless efe_wait_pha is 1. Code 8 only becomes 3,
	/// and code 0 does nothing. Any other code clears both soft keys, blanks the screen and frees
	/// images before choosing the next phase.
	/// </summary>
	private void	game_end_chk( GameLib app )
	{
		if( app.efe_wait_pha == 1 ){
			return;
		}

		if( app.scr_hensu[ 6 ] == 8 ){
			app.scr_hensu[ 6 ] = 3;
		}
		else if( app.scr_hensu[ 6 ] != 0 )
		{
			_setSoftLabel( app, 1, String.Empty );
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;

			_setSoftLabel( app, 0, String.Empty );
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;

			// Sound keeps playing only for codes 10 and 6 while in phase KEY_DIR_1.
			if( app.gamPha != KEY_DIR_1 || ( app.scr_hensu[ 6 ] != 10 && app.scr_hensu[ 6 ] != 6 ) ){
				snd_stop( app, 0 );
			}

			__setColor( app, 0x000000 );
			_fillRect( 0, 0, 960, 640 );

			ctl_img_free( app );

			if( app.gamPha == KEY_DIR_1 && app.scr_hensu[ 6 ] != 6 ){
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[ KEY_DIR_3 ] = 0;
			}

			if( app.scr_hensu[ 6 ] == 7 ){
				app.gamPha = 5;
			}
			else if( app.scr_hensu[ 6 ] == 10 ){
				app.gamPha = KEY_DIR_SC_UP;
				shared_data.sys_window_flg |= KEY_DIR_20;

				app.time_f = -1.0f;
			}
			else if( app.scr_hensu[ 6 ] == 1 ){
				app.gamPha = 5;
			}
			else if( app.scr_hensu[ 6 ] == 2 ){
				app.worpWalk = 4;
				app.gamPha = 11;
			}
			else if( app.scr_hensu[ 6 ] == 6 )
			{
				// worpMap packs the map in bits 0 and 1 and the chip in bits 2 to 7; for example,
				// 29 (0x1D) gives map 1 and chip 7.
				short	mapNum = (short)( app.worpMap & 3 );
				short	chipNum = (short)( ( app.worpMap >> 2 ) & 0x3f );
				int		i;

				worp_char_make_set( app );

				// The same chip and map with no reload pending switches to phase KEY_DIR_0 and
				// keeps the map. Otherwise the new chip and map are stored and phase 11 follows.
				if( app.scr_hensu[ 299 ] == chipNum && app.scr_hensu[ 300 ] == mapNum
					&& app.map_reload_flg == 0 )
				{
					app.gamPha = KEY_DIR_0;
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
				}
				else {
					app.scr_flg[ KEY_DIR_3 ] = 0;

					app.scr_hensu[ 299 ] = chipNum;
					app.scr_hensu[ 300 ] = mapNum;
					app.gamPha = 11;
					app.map_reload_flg = 0;

					// A saved name of -1, or a saved bit of 0 or less, means nothing to restore;
					// both are reset to -1 after this branch.
					if( app.worp_name_bk != -1 ){
						app.scr_hensu[ 260 ] = app.worp_name_bk;

						if( app.scr_hensu[ 260 ] <= KEY_DIR_1 && world_map_chk( app.scr_hensu[ 260 ] ) != 0 ){
							app.scr_hensu[ 1114 ] = app.scr_hensu[ 260 ];
						}
					}

					if( app.worp_bit_bk > 0 ){
						app.scr_hensu[ 268 ] = app.worp_bit_bk;

						if( sint_bit_get( app, app.scr_hensu, 312, 3, app.worp_bit_bk ) == 0 ){
							sint_bit_set( app, app.scr_hensu, 312, 3, app.worp_bit_bk, 1 );
						}
					}
				}

				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;

				app.scr_flg[ 59 ] = 0;
				app.scr_flg[ KEY_DIR_MAX ] = 0;

				app.worpWalk = 4;
			}
			else {
				// Any other nonzero code only resets not_flip_cnt.
				app.not_flip_cnt = 0;
			}
		}
	}

	/// <summary>
	/// Runs the sub-screen chosen by scr_hensu[277]. In state 2 of scr_hensu[276] it runs that
	/// sub-screen's setup, sets the state to 3 and falls into the state-3 update in the same call.
	/// Returns 1, or 0 when sub-screen 7 restores the previous one from bk_HenMsgGamNum.
	/// </summary>
	private int	msg_game_ctrl( GameLib app )
	{
		int	endf = 1;

		switch( app.scr_hensu[ 276 ] )
		{
		case 2:
			switch( app.scr_hensu[ 277 ] ){
			case 0:
			case 2:
				app.map_rewrite_flg = 1;
				efe_set( app, KEY_DIR_10, KEY_DIR_0, 0, 0, 0 );

				app.cptDrw &= ~0x8;

				snd_req_sub( app, KEY_DIR_16, 1 );

				// The number is remembered so that sub-screen 7 can bring this sub-screen back.
				app.bk_HenMsgGamNum = app.scr_hensu[ 277 ];

				break;
			case 7:
				app.map_rewrite_flg = 1;

				app.cptDrw &= ~0x8;

				app.scr_hensu[ 277 ] = app.bk_HenMsgGamNum;

				endf = 0;
				break;
			case 1:
				shop_menu_make( app, app.scr_hensu[317], 0 );
				break;
			case 5:
				app.selGrp = 0;
				app.selMnu = 0;
				app.selEqu = 0;
				// The selection offers four choices instead of five while flag 128 is 0.
				int max = 5;
				if( app.scr_flg[128] == 0 ){
					max = 4;
				}
				sel_ctrl_init( app, 1, app.selEqu, max );

				app.sftKeyChg = 3;
				break;
			case 8:
				app.selGrp = 0;
				app.selSys = 0;
				app.selOdr = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.player_max = (sbyte)player_num_get( app );

				kakin_sel_ctrl_init( app, 0 );
				break;
			case 9:
				analytics_send_idx( app, KEY_DIR_10, 1L );
				break;
			case 3:
				jewel_gousei_init( app );
				break;
			case 4:
				name_input_init( app, app.scr_hensu[ 317 ] );

				app.scr_hensu[ 317 ] = -1;
				break;
			case 10:
				mission_init( app, 1 );
				break;
			}
			app.scr_hensu[ 276 ] = 3;
			goto case 3;
		case 3:
			switch( app.scr_hensu[277] ){
			case 0:
			case 2:
				disp_efe_ctrl( app );
				// Sub-screens 0 and 2 end when the effect sets bit 0x80 in efe_draw_flg, which
				// moves to phase KEY_DIR_20 with both soft keys reset.
				if( ( app.efe_draw_flg & 0x80 ) != 0 ){
					app.gamPha = KEY_DIR_20;

					app.sftKeyChg = 0;
					app.sftKeyChg2 = 0;
				}

				app.cptDrw &= ~0x8;
				break;
			case 1:
				app.sftKeyChg = 3;
				select_shop_item( app, app.scr_hensu[301] );
				break;
			case 5:
				tougijyou_ctrl( app );
				break;
			case 8:
				kakin_chk_ctrl( app );
				break;
			case 9:
				review_jump_set( app );
				break;
			case 3:
				jewel_gousei_ctrl( app );
				break;
			case 4:
				name_input_ctrl( app );
				break;
			case 10:
				mission_ctrl( app, 1 );
				break;
			}
			break;
		}

		return endf;
	}

	/// <summary>
	/// Reads keys with key_stat set to 1 around key_make, then builds joyCnt from new presses plus
	/// auto-repeat. Holding the same keys counts calls. Keys including _KEY_DIR_SELECT first repeat
	/// at KEY_DIR_21 and then every KEY_DIR_21 - KEY_DIR_18 calls; other keys first repeat at
	/// KEY_DIR_0 and then every KEY_DIR_0 - 4 calls.
	/// </summary>
	private void	key_proc( GameLib app )
	{
		app.key_stat = 1;
		key_make( app );
		app.key_stat = 0;

		app.joyCnt = app.joyNowTrg;
		if( app.joy != 0 && app.joy == app.joy_mem )
		{
			app.joyCnt_cnt++;
			if( ( app.joy & _KEY_DIR_SELECT ) != 0 ){
				if( app.joyCnt_cnt >= KEY_DIR_21 ){
					app.joyCnt_cnt = KEY_DIR_18;

					app.joyCnt = app.joy;
				}
			}
			else if( app.joyCnt_cnt >= KEY_DIR_0 ){
				app.joyCnt_cnt = 4;

				app.joyCnt = app.joy;
			}
		}
		else if( app.not_flip_cnt == 0 && app.joy_wait == 0 ){
			app.joy_mem = app.joy;
			app.joyCnt_cnt = 0;
		}
	}

	/// <summary>
	/// Draws a progress bar: a white 366-wide frame at x 296, a black inside, and a bar from x 300
	/// clamped to 360, so it ends at 660. Without an open dialog it first clears the screen and
	/// shows the wait text.
	/// </summary>
	private void	draw_gage( GameLib app, int len )
	{
		int	yp = 240 + 40;

		if( app.dialogFlg == 0 ){
			__setColor( app, 0x000000 );
			_fillRect( 0, 0, 960, 640 );

			__setColor( app, 0xffffff );
			drawStringCenter( "Please wait...", 480, 320 );
		}

		__setColor( app, 0xffffff );
		_fillRect( 296, yp, 366, 14 );

		__setColor( app, 0 );
		_fillRect( 298, yp + 2, 362, 10 );

		__setColor( app, 0x0000ff );
		if( len > 360 ){
			len = 360;
		}
		
		_fillRect( 300, yp + 4, len, 8 );
	}

	/// <summary>
	/// Both inputs are scaled by 8. a1u is multiplied by the integer quotient a2u /
	/// SYS_KEY_BUTTON_ON, plus a term from the low byte of a2u; the sum is divided by 8 and cut to
	/// 16 bits.
	/// </summary>
	private int	mulFX( GameLib app, int a1w, int a2w )
	{
		int	v;
		int	a1u = a1w * 8;
		int	a2u = a2w * 8;

		v = a1u * ( a2u / SYS_KEY_BUTTON_ON );

		// When that quotient is 0 for a negative a2u, v becomes -a1u instead of 0.
		if( v == 0 && a2u < 0 ){
			v = a1u * -1;
		}

		v += ( a1u / KEY_DIR_4 ) * ( a2u & 0xff ) / KEY_DIR_4;

		return (short)( v / 8 );
	}

	/// <summary>
	/// Returns the direction from (x1, y1) to (x2, y2) in whole degrees 0 to 359. seki is the y
	/// difference over get_sqrt of the squared distance, scaled by 65535. sin90_tbl is searched for
	/// the nearest index i, and the signs of the differences map i onto the full circle.
	/// </summary>
	private short	sub_deg_get( GameLib app, int x1, int y1, int x2, int y2 )
	{
		long	w;
		int		i, ret;
		int		seki, cos;

		w = ( (long)y2 - (long)y1 ) * ( (long)y2 - (long)y1 );
		w += ( (long)x2 - (long)x1 ) * ( (long)x2 - (long)x1 );

		if( w == 0 ){
			return 0;
		}

		w = get_sqrt( app, w );

		seki = (int)( ( ( (long)y2 - (long)y1 ) * 65535L ) / w );

		cos = Math.Abs( seki );

		for( i = 0; i < 90; i++ ){
			if( cos >= sin90_tbl[i] && cos <= sin90_tbl[i + 1] ){
				if( cos - sin90_tbl[i] > sin90_tbl[i + 1] - cos ){
					i++;
				}
				break;
			}
		}

		// y1 > y2 with x1 < x2 gives i, and y1 > y2 otherwise gives 180 - i. Otherwise x1 > x2
		// gives 180 + i, and the rest give 360 - i, which wraps to 0 when i is 0. If no table pair
		// brackets the value, i ends at 90.
		if( y1 > y2 ){
			if( x1 < x2 ){
				ret = i;
			}
			else {
				ret = 90 - i + ( 1 * 90 );
			}
		}
		else {
			if( x1 > x2 ){
				ret = i + ( 2 * 90 );
			}
			else {
				ret = 90 - i + ( 3 * 90 );
			}
		}

		if( ret >= ( 4 * 90 ) ){
			ret -= ( 4 * 90 );
		}

		return (short)ret;
	}

	/// <summary>
	/// Integer distance found by Newton steps on the squared distance, with w - 1 as the numerator.
	/// For (0,0) to (3,4), w goes 25, 12, 7, 5, 4, 5; the rise to 5 stops the loop and 5 is
	/// returned.
	/// </summary>
	private int	sub_dis_get( GameLib app, int x1, int y1, int x2, int y2 )
	{
		long	w;

		w = ( (long)y2 - (long)y1 ) * ( (long)y2 - (long)y1 );
		w += ( (long)x2 - (long)x1 ) * ( (long)x2 - (long)x1 );

		if( w == 0 ){
			return 0;
		}

		{
			long bufa, bufb, bsy;

			bufa = w - 1;
			if( bufa > 0 ){

				do{
					bsy = w;
					w = ( ( bufa / w ) + w ) / 2;
				}while( bsy > w );
			}
		}

		return (int)w;
	}

	/// <summary>
	/// Cheap distance: half the sum of the axis differences; for example, (0,0) to (3,4) gives 7 /
	/// 2 = 3.
	/// </summary>
	private int	sub_dis_get_light( GameLib app, int x1, int y1, int x2, int y2 )
	{
		int		w, h;

		w = x2 - x1;
		if( w < 0 ){
			w *= -1;
		}
		h = y2 - y1;
		if( h < 0 ){
			h *= -1;
		}

		return ( ( w + h ) / 2 );
	}

	/// <summary>
	/// Calls sel_ctrl_sub_init with its last two arguments fixed at 1 and 0.
	/// </summary>
	private void	sel_ctrl_init( GameLib app, int vec, int sel, int max )
	{
		sel_ctrl_sub_init( app, vec, sel, max, 1, 0 );
	}
}
