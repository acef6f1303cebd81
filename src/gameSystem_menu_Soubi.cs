/*
 * Draws and drives three menu screens for one party member: a status screen, a skill or magic list
 * opened from it, and an equipment-change screen. Each screen is registered with add_menu as a
 * control, draw and return delegate set. The init methods reset the cursor fields on app and
 * rebuild the list through use_skill_list_set or soubi_list_set before registering. The return
 * methods either back out of a sub-selection or restore the title and call kill_menu. The
 * character is always app.scr_hensu[269 + app.show_chr], and stats, levels and equipped ids sit in
 * scr_hensu at fixed base offsets plus that character value; drag_button_init is re-run after
 * every list rebuild so the drag scroller matches have_item_list_max.
 */
using System;

public partial class gameSystem {

	/*-----------------------------------------------*/
	/*  ステータス画面描画                             */
	/*-----------------------------------------------*/
	private void menu_stat_draw( GameLib app ) {
        // Indexed by the character value f, which must stay within 0..6; gives the base pattern
        // passed to msg_bup_draw and reused for the extra parts drawn at the end.
        short[] x = { 785, 818, 851, 885, 918, 950, 983 };
        // Each row holds three scr_hensu base offsets whose values at +f are summed into one
        // displayed stat; rows 0 and 1 also seed the two totals drawn on the right.
        int[][] y = { new int[] { 490, 586, 928 }, new int[] { 506, 594, 936 }, new int[] { 514, 610, 952 }, new int[] { 522, 602, 944 } };
        // One row per skill track: icon pattern, level offset, and progress offset into scr_hensu.
        int[][] v = { new int[] { 323, 896, 442 }, new int[] { 324, 904, 450 }, new int[] { 325, 912, 458 } };
        // Item id bounds per equipment slot: slot a shows a name only when its id lies in [w[a],
        // w[a+1]), so slot 0 accepts 90..197 and slot 1 accepts 198..256.
        int[] w = { 90, 198, 257, 379 };
        string[] x2 = { "スキルリスト", "魔法リスト" };
        string[] y2 = { "Skills", "Magic" };
        // x,y offset pairs per character, read as z[f*2] and z[f*2+1]; for f = 1 the portrait
        // lands at (-128+50, 172-30) = (-78, 142).
        short[] z = { 30, -25, 50, -30, 20, -75, 60, -30, 40, -20 };

		int		a, b;
		int		f, g, h;
		// f is the character id held in the shown party slot, not the slot index, and every later
		// lookup is keyed by it.
		f = app.scr_hensu[269 + app.show_chr];

        menu_line_draw(app, -screen_ofx, 203, screen_width);
        name_window_draw(app, 209, 0, 542, 51);
        __setColor(app, 0xFFFFFF);
        _drawString(app.menu_title, 243, 12);

        // Centers the party cards, which are 200 apart: with player_max 3, h = 200 and the cards
        // start at x 209, 409 and 609.
        h = (5 - app.player_max) * 100;
        for (a = 0; a<app.player_max; a++) {
            // The card of the character being shown is drawn with 36864 instead of 4096.
            int t = 4096;
            if (a == app.show_chr) {
                t = 36864;
            }
            draw_win_cur_area(app, 9 + h + a * 200, 90, 140, 90, t, 14 + a);

            menu_bup_draw(app, 9 + h + 4 + a * 200, 94, app.scr_hensu[269 + a], 4, 0);

            draw_ptn(app, 362, 9 + h + a * 200, 90);
            draw_ptn(app, 363, 9 + h + a * 200 + 140 - 26, 160);
            draw_ptn(app, 368, 9 + h + a * 200, 171);
            draw_ptn(app, 369, 9 + h + a * 200 + 140 - 8, 90);
		}

		// Three abutting pieces form the background panel: a 22-wide gradient at 293, a
		// translucent fill from 315 to 945, and a mirrored gradient from 945 to 967.
		fillRectGradationRGB( 293,213, 22, 349, 0x0D2A, 0x0D2A, 0,75, 0x01 );
		fillRectRGB( 315,213, 630, 349, unchecked((int)0xBF000D2A), 0, 0x01 );
		fillRectGradationRGB( 945,213, 22, 349, 0x0D2A, 0x0D2A, 75,0, 0x01 );

        g = f;

		// While menu_stat_img_set_flg is nonzero the portrait is replaced by a loading message;
		// the same flag also suppresses the extra parts drawn at the end.
		if( menu_stat_img_set_flg != 0 ) {
            __setColor(app, 0xffffff);
            setHutiColor(app, 0);
            drawString_sub(app, "Now Loading", 150, 362, 5);
        } else {
            msg_bup_draw(app, -128 + z[f * 2], 172 + z[f * 2 + 1], f, x[f], 0, 0, 0);
        }
		
		draw_ptn(app, 223, 602,222);
		// The stored level is zero-based, so a stored 0 displays as 1.
		draw_kazu(app, app.scr_hensu[770+f]+1, 1, 670,224);
		drawString_sub(app, get_chr_name(app,f), 416,220, 4);

		/*	職業の絵表示	2005/12/24	*/
		draw_ptn_sub(app, 323+app.scr_hensu[864+f*4], 368,222, 50,50, 0);

		sys_stat_ico_draw_sub(app, 594, 263, app.scr_hensu[856+f], 0, 100);

		// The same value is drawn as a gauge against 900 and as a number after integer division by
		// 100, so 450 shows as 4.
		stat_gage_draw(app, app.scr_hensu[800+f], 900, 2, 604,  304, 0,0);
		draw_kazu_img(app, app.scr_hensu[800+f] / 100, 1, 668, 304, 0,0);

		draw_ptn(app, 227, 353,450 );
		// Each character's value here starts three slots after the previous character's.
		draw_kazu(app, slong_get(app, app.scr_hensu, 808+f*3),1, 521, 452 );

		draw_ptn(app, 232, 354,483 );
		// At a stored level of 998 or more (shown as 999) the next value is replaced by
		// minus_draw.
		if( app.scr_hensu[770+f] < 998 ) {
			draw_kazu(app, sint_get(app, app.scr_hensu, 778+f*2), 1, 521, 485 );
		} else {
			minus_draw( app, 521, 485, 6, 0,0 );
		}
		draw_ptn_center(app, 221, 382,265 );
		draw_kazu(app, chr_para_get(app,f,8), 1, 530,266);
		// a picks the alternate style for the current value when it is below a tenth of the
		// maximum: maximum 500 and current 49 gives 50 > 49, so a = 1.
		a = 0;
		if ((chr_para_get(app,f, 8) / 10) > chr_para_get(app,f,  6))
			a = 1;
		draw_ptn_sub(app, 145, 475,266, 50,50, 0);
		draw_kazu_img(app, chr_para_get(app,f,  6), 1, 464,266, a, 0);

		draw_ptn_center(app, 222, 382,301 );
		// The same low-value rule, with the maximum summed from three slots and the current value
		// read from 426+f.
		draw_kazu(app, app.scr_hensu[434+f] + app.scr_hensu[578+f] + app.scr_hensu[762+f], 1, 530,302);
		a = 0;
		if ((app.scr_hensu[434+f] + app.scr_hensu[578+f] + app.scr_hensu[762+f])/10 > app.scr_hensu[426+f])
			a = 1;
		draw_ptn_sub(app,  145, 475,302, 50,50, 0);
		draw_kazu_img(app, app.scr_hensu[426+f], 1, 464,302, a, 0);

		// Four stats in a two-by-two grid: a%2 picks the column 116 apart, a/2 picks the row
		// KEY_DIR_22 apart, and each sum is capped at 9999.
		for( a=0; a<4; a++ ) {
			draw_ptn_center( app, 228+a, 590+(a%2)*116,450+(a/2)*KEY_DIR_22 );
			b = app.scr_hensu[y[a][0]+f] + app.scr_hensu[y[a][1]+f] + app.scr_hensu[y[a][2]+f];
			if( b > 9999 ) b = 9999;
			draw_kazu( app, b, 1, 659+(a%2)*116,452+(a/2)*KEY_DIR_22 );
		}
		draw_ptn(app, 225, 822,450 );
		// This total is not capped and adds wep_str_tbl when the slot at 530+f holds an id of 90
		// or more, the table being indexed from 0 at id 90.
		g = app.scr_hensu[y[0][0]+f] + app.scr_hensu[y[0][1]+f] + app.scr_hensu[y[0][2]+f];
		if( app.scr_hensu[530+f] >= 90 ) {
			g += wep_str_tbl[app.scr_hensu[530+f]-90];
		}
		draw_kazu( app, g, 1, 920,452 );
		draw_ptn(app, 226, 822,484 );
		// Same pattern as above, with armorDefenseTable indexed from 0 at item id 198.
		g = app.scr_hensu[y[1][0]+f] + app.scr_hensu[y[1][1]+f] + app.scr_hensu[y[1][2]+f];
		if( app.scr_hensu[538+f] >= 198 ) {
			g += armorDefenseTable[app.scr_hensu[538+f]-198];
		}
		draw_kazu( app, g, 1, 920,486 );


		/*	習得スキルサンプル表示	*/
		draw_ptn(app, 224, 767,222 );
		draw_ptn(app, 232, 859,222 );
		// For each track the level is shown one-based and, below level 98, the remaining amount is
		// ply_next_skill_lv[level] minus current progress; from 98 on it is replaced by
		// minus_draw.
		for( a=0; a<3; a++ ) {
			draw_ptn_sub2( app, v[a][0], 751,250+a*KEY_DIR_26, 50,50,0,100,100,0, 0,0,0,0, 0 );
			draw_kazu( app, app.scr_hensu[v[a][1]+f]+1,1, 821,253+a*KEY_DIR_26 );
			if( app.scr_hensu[v[a][1]+f] < 98 ) {
				draw_kazu( app, ply_next_skill_lv[app.scr_hensu[v[a][1]+f]] - app.scr_hensu[v[a][2]+f], 1, 909,253+a*KEY_DIR_26 );
			} else {
				minus_draw( app, 909,253+a*KEY_DIR_26, 3, 0,0 );
			}
		}

		//装備アイテム名表示
        __setColor(app, 0xFFFFFF);
        setHutiColor(app, 0);
        for ( a=0; a<3; a++ ){
			draw_ptn( app, 235+a, 357,349+a*KEY_DIR_20 );
			// soubi_idx_tbl[a] is the scr_hensu base for slot a; an id outside that slot's range
			// is shown with the empty-slot label.
			if( app.scr_hensu[soubi_idx_tbl[a]+f] >= w[a] && app.scr_hensu[soubi_idx_tbl[a]+f] < w[a+1] ) {
                if( japan ) {
                    drawString_sub(app, item_nam_tbl[app.scr_hensu[soubi_idx_tbl[a] + f]], 451, 343 + a * KEY_DIR_20 + 3, 4);
                }else{
                    drawString_sub(app, e_item_nam_tbl[app.scr_hensu[soubi_idx_tbl[a] + f]], 451, 343 + a * KEY_DIR_20 + 3, 4);
                }
			} else {
                if( japan ) {
                    drawString_sub(app, "未装備", 451, 346 + a * KEY_DIR_20, 4);
                }else{
                    drawString_sub(app, "Empty", 451, 346 + a * KEY_DIR_20, 4);
                }
			}
		}

        // Character id 0 gets no gauge; the index f-1 means character 1 reads KEY_DIR_27 itself.
        if( f != 0 ){
			draw_ptn(app, 382, 725,391 );
			draw_ptn(app, 383, 918,391 );
			stat_gage_draw(app, app.scr_hensu[KEY_DIR_27+f-1], 100, 3, 777, 401, 0,0);
        }

		//skill magicリストボタン表示
		for( a=0; a<2; a++ ){
			// A button is highlighted only when selSys points at it, genCnt is nonzero and
			// sys_save[KEY_DIR_19] is set; b |= 4 switches the text style for that case.
			g = USER_KEY_BUTTON_MAX;
			b = 1;
            __setColor(app, 0xFFFFFF);
            if( a == app.selSys && app.genCnt != 0 && app.sys_save[KEY_DIR_19] != 0 ){
				g = 0x8080;
                __setColor(app, 0xFFFF00);
                setHutiColor(app, 0);
                b |= 4;
			}
			draw_win_cur_area(app, 419+a*253, 510, 205, 51, g, 12+a);
            if (japan)
            {
                drawString_sub(app, x2[a], 522 + a * 253, 523, b);
            }
            else
            {
                drawString_sub(app, y2[a], 522 + a * 253, 523, b);
            }
		}
		// Two profile lines per character, taken from entries f*2 and f*2+1.
		window_draw(app,-screen_ofx,562, screen_width,78, 8 );
        __setColor(app, 0xFFFFFF);
        for (a = 0; a < 2; a++) {
            if (japan) {
                _drawString(chr_profile_tbl[f * 2 + a], 96, 572 + a * KEY_DIR_20);
            }else{
                _drawString(e_chr_profile_tbl[f * 2 + a], 96, 572 + a * KEY_DIR_20);
            }
        }

        // Only character id 2 gets two extra parts, placed with face_pos_tbl offsets relative to
        // the same portrait position used above and drawn last so they lie on top.
        if( menu_stat_img_set_flg == 0 && f == 2 ) {
            draw_ptn( app, x[f]+bup_add_parts_ofs_tbl[f][0], -128+z[f*2]+face_pos_tbl[f][4],172+z[f*2+1]+face_pos_tbl[f][5] );
            draw_ptn( app, x[f]+bup_add_parts_ofs_tbl[f][1], -128+z[f*2]+face_pos_tbl[f][6],172+z[f*2+1]+face_pos_tbl[f][7] );
        }
	}

	/// <summary>
	/// With backKeyOnFlg clear, genCnt is forced to 0 so the screen always exits; otherwise a
	/// nonzero genCnt is cleared by one back press without leaving.
	/// </summary>
	private void menu_stat_ret(GameLib app) {
		if( backKeyOnFlg == 0 )
			app.genCnt = 0;
		if( app.genCnt == 0) {
			/*	戻り処理開始	*/
			app.sftKeyChg2 = 0;
			// Restores the main menu cursor from selMnu and frees image slot 4 before kill_menu
			// removes this screen.
			sel_ctrl_sub_init( app, 2, app.selMnu, 10, 5, 1 );
			image_delete( app, 4 );
			app.sub_cock_draw_cancel_flg = 0;
            if(japan) {
                app.menu_title = "メニュー";
            }else{
                app.menu_title = "Menu";
            }
            kill_menu();
        }
        else {
            app.genCnt = 0;
        }
    }

    /*-----------------------------------------------*/
    /*  スキルリスト画面初期化                         */
    /*-----------------------------------------------*/
    private void menu_stat_skill_init( GameLib app ) {
		app.itemIdx = 0;			//	リスト現在カーソル位置
		app.itemIdxSta = 0;		//	表示中の先頭行
		app.selGrp = 0;
        app.have_item_list_max = 0;

        // On entry selSys holds the pressed button index (0 or 1), so show_skill_flg becomes 1 for
        // skills or 2 for magic; the return method turns it back into selSys.
        app.show_skill_flg = (sbyte)(1 + app.selSys);
        app.selSys = 0;

        if( app.show_skill_flg == 1 ) {
            if(japan) {
                app.menu_title = "スキルリスト";
            }else{
                app.menu_title = "Skills";
            }
            // The skill list is built with mask -1, while magic starts with mask 1 and later uses
            // 1<<selGrp for the chosen element group.
            use_skill_list_set( app, -1, app.scr_hensu[269+app.show_chr], 3 );
		}
		else {
            if(japan) {
                app.menu_title = "魔法リスト";
            }else{
                app.menu_title = "Magic";
            }
            //	属性元素しらべ
            use_zoku_set(app, app.scr_hensu[269+app.show_chr], 1);
            use_skill_list_set( app, 1, app.scr_hensu[269+app.show_chr], 2 );
            // selSys = 1 puts focus in the list and 0 in the element selector; the list takes
            // focus only when it is non-empty and the screen was not entered with the select key.
            if( (app.joyTrg & _KEY_DIR_SELECT) == 0 && app.have_item_list_max > 0) {
				app.selSys = 1;		//リスト選択中、なければ元素選択中
			}
			sel_ctrl_init( app, 1, app.selGrp, 4 );
		}

        drag_button_init(0, 1, 377, 100, app.have_item_list_max, 4, 2, app.itemIdxSta);

        add_menu(new Delegate(menu_stat_skill_ctrl), new Delegate(menu_stat_skill_draw), this.menu_stat_skill_ret);
    }

    /*-----------------------------------------------*/
    /*  スキルリスト画面処理                           */
    /*-----------------------------------------------*/
    private void menu_stat_skill_ctrl(GameLib app) {
		int		a, b, f;
		int		sel_key = 0;
		int		skip=0;

		// Same character lookup as the status screen; list rebuilds below depend on it.
		f = app.scr_hensu[269+app.show_chr];

		// Element shortcut keys work only in magic mode and when none of the joyCnt bits 0x4C9 are
		// held; pressing the current group's key only consumes the input through skip.
		if( (app.joyCnt & 0x4C9L) == 0
		&&	app.show_skill_flg == 2 && (app.joyTrg&0xf000) != 0)
		{	//	属性キー
			a = get_sc_key_idx(app.joyTrg & 0xf000);
			if( app.selGrp != a ) {
				app.selGrp = a;
				app.itemIdx = 0;			//	リスト現在カーソル位置
				app.itemIdxSta = 0;		//	表示中の先頭行
				// A one-bit mask selects a single element group, so group 0 gives mask 1, the same
				// list built by the init method.
				use_skill_list_set( app, (1<<(app.selGrp)), f, 2 );
                drag_button_init(0, 1, 377, 100, app.have_item_list_max, 4, 2, app.itemIdxSta);
                sel_ctrl_init( app, 1, app.selGrp, 4 );
                app.selSys = 0;
				if( app.have_item_list_max > 0 ) {
					app.selSys = 1;
				}
				snd_req_sub( app, KEY_DIR_9, 1 );		//	IDX_SE_CUR1
            }
			skip=1;
		}

        if( skip == 0 ) {

            if ((app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk(0) == 0) {
                // tmp keeps the cursor's row within the visible window, so analog scrolling moves
                // window and cursor together before the cursor is clamped to the last entry.
                int tmp = app.itemIdx - app.itemIdxSta;

                analog_item_start_idx_move(app, 2, 180, 180 + 157, 103, 0, app.have_item_list_max, 8, 2, ref app.itemIdxSta);

                app.itemIdx = app.itemIdxSta + tmp;
                if (app.itemIdx >= app.have_item_list_max)
                    app.itemIdx = app.have_item_list_max - 1;

                drag_button_idx_chk(0, app.itemIdxSta);
            } else {

                // b records whether the select key was pressed, choosing which sound plays when
                // focus enters the list.
                b = (app.joyTrg & _KEY_DIR_SELECT) == 0 ? 0 : 1;
                a = app.itemIdx;
                app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 8, 0);
                if( (app.show_skill_flg == 2)&&(( (app.joyTrg & _KEY_DIR_SELECT) != 0 )||(sel_key != 0))&&(app.have_item_list_max > 0) ) {
                    if( app.selSys == 0 ) {
                        if( b == 0 )
                            snd_req_sub( app, KEY_DIR_9, 1 );
                        else
                            snd_req_sub( app, KEY_DIR_10, 1 );
                        app.selSys = 1;
                    }
                } else if (app.show_skill_flg == 2 && app.selSys == 0 && a != app.itemIdx) {
                    if (app.have_item_list_max > 0) {
                        app.selSys = 1;
                    }
                } else if (app.show_skill_flg == 2 && app.selSys == 0) {
                    //元素
                    a = UpdateSelection( app );
                    if( app.selGrp != a ) {
                        app.selGrp = a;
                        app.itemIdx = 0;			//	リスト現在カーソル位置
                        app.itemIdxSta = 0;		//	表示中の先頭行
                        use_skill_list_set( app, (1<<(app.selGrp)), f, 2 );
                        drag_button_init(0, 1, 377, 100, app.have_item_list_max, 4, 2, app.itemIdxSta);
                    }
                } else  {
                    // Normal list cursor movement, then the drag scroller is synced to the new top
                    // row.
                    item_csr_ctrl( app, 4, app.have_item_list_max, 2 );
                    drag_button_idx_chk(0, app.itemIdxSta);
                }
            }
		}
	}

	/*-----------------------------------------------*/
	/*  スキルリスト画面描画                           */
	/*-----------------------------------------------*/
	private void menu_stat_skill_draw( GameLib app ) {
		chr_skill_draw( app, 4 );
	}

	/*-----------------------------------------------*/
	/*  スキルリスト画面戻り処理                       */
	/*-----------------------------------------------*/
	private void menu_stat_skill_ret( GameLib app ) {
		// With backKeyOnFlg clear the screen exits at once; otherwise a first back from the list
		// returns to the element selector and a second back leaves.
		if( backKeyOnFlg == 0 )
			app.selSys = 0;
		if( app.selSys != 0 ) {
			app.selSys = 0;
        } else {
            if(japan) {
                app.menu_title = "ステータス";
            }else{
                app.menu_title = "Status";
            }
            // Turns show_skill_flg back into the button index so the status screen highlights the
            // button that opened this list.
            app.selSys = app.show_skill_flg - 1;
			app.show_skill_flg = 0;
            kill_menu();
        }
    }

    /*-----------------------------------------------*/
    /*  装備変更画面                                  */
    /*-----------------------------------------------*/
    private void menu_soubi_init( GameLib app ) {
		// Two calls open the equipment screen: the first enables character choice and clears
		// mnuFlg bit 4, and a later call with show_chr_sel set builds the screen itself.
		if( app.show_chr_sel == 0 ){
			app.sftKeyChg = 3;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			app.mnuFlg &= ~(1<<4);
            sel_ctrl_sub_init(app, 1, app.show_chr, app.player_max, 1, 1);
		}
        else {
            app.show_equ_sel = 0;
            app.selEqu = 0;
            app.selAsk = 0;
            app.genCnt = 0;
            sel_ctrl_init(app, 0, app.selEqu, 3);

            int f = app.scr_hensu[269 + app.show_chr];

            app.sub_cock_draw_cancel_flg = 1;

            menu_stat_img_set(app, f);

            if (japan) {
                app.menu_title = "装　備";
            } else {
                app.menu_title = "Equip";
            }

            app.itemIdx = 0;            //	リスト現在カーソル位置
            app.itemIdxSta = 0;     //	表示中の先頭行

            // The list starts on slot 0 because selEqu was just reset.
            soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);

            drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);

            app.sftKeyChg2 = KEY_DIR_9;
            add_menu(new Delegate(menu_soubi_ctrl), new Delegate(menu_soubi_draw), this.menu_soubi_ret);
        }
    }


	/*-----------------------------------------------*/
	/*  装備変更画面処理                              */
	/*-----------------------------------------------*/
	private void menu_soubi_ctrl( GameLib app ) {
		int		a, b, f, g;
		int		skip = 0;

		// mnuFlg bit 19 marks the confirmation mode opened by key 0x200; while it is set, the
		// second branch handles input instead of the list.
		if( (app.mnuFlg&(1<<19)) == 0 ) {
		// Input is ignored while a dialog is open.
		if( app.dialogFlg == 0) {
            a = 0;

            if ((app.joyCnt & 0x4C9L) == 0) {
                // Slot shortcut keys jump to a slot and rebuild its list; pressing the current
                // slot's key moves focus into a non-empty list.
                if ((app.joyTrg & 0x7000) != 0) {
                    b = get_sc_key_idx(app.joyTrg & 0x7000);
                    if (app.selEqu != b) {
                        snd_req_sub(app, KEY_DIR_9, 1);                            //	IDX_SE_CUR1
                        app.selEqu = b;
                        sel_ctrl_init(app, 0, app.selEqu, 3);
                        app.itemIdx = 0;        //	リスト現在カーソル位置
                        app.itemIdxSta = 0; //	表示中の先頭行
                        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                        drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                    } else if (app.show_equ_sel == 0 && app.have_item_list_max > 0) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        app.show_equ_sel = 1;
                    }
                    skip = 1;
                } else if (app.show_equ_sel == 0) {
                    //	スクリーンタッチ左右
                    if ((app.joyTrg & _KEY_DIR_3) != 0)
                        a = 2;
                    else if ((app.joyTrg & _KEY_DIR_4) != 0)
                        a = 3;
                }
            }
            if (skip == 0) {
 
                // Same analog-scroll handling as the skill list, keeping the cursor's row within
                // the window.
                if ((app.joy & _KEY_DIR_ANA_ALL3) != 0 && drag_button_stat_chk(0) == 0) {
                    b = app.itemIdx - app.itemIdxSta;

                    analog_item_start_idx_move(app, 2, 115, 115 + 293, 96, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);

                    app.itemIdx = app.itemIdxSta + b;

                    drag_button_idx_chk(0, app.itemIdxSta);
                }else if ((app.joyTrg & 0x200) != 0) {
                snd_req_sub( app, KEY_DIR_10, 1 );
                app.selAsk = 1;
				app.selOdr = 1;		//	１がｶｰｿﾙ
				app.mnuFlg |= (1<<19);
				app.sftKeyChg2 = 0;		//	リトライ時ボタンに反映しない
            }
			else {
				// Character switching works only while the slot selector has focus; back steps
				// wrap from slot 0 to player_max-1 and forward steps from the last slot to 0.
				if( app.show_equ_sel == 0 && ((app.joyCnt&0xC0L) != 0 || a >= 2) ){
					if( app.player_max > 1 ) {
						snd_req_sub( app, KEY_DIR_9, 1 );
						if( (app.joyCnt&0x80) !=0 || a == 2 ){
							app.show_chr--;
							if( app.show_chr < 0 )
								app.show_chr = (sbyte)(app.player_max-1);
						} else {
							app.show_chr++;
							if( app.show_chr >= app.player_max )
								app.show_chr = 0;
						}
						app.genCnt = 0;
						app.itemIdx = 0;			//	リスト現在カーソル位置
						app.itemIdxSta = 0;		//	表示中の先頭行
						soubi_list_set( app, app.scr_hensu[269+app.show_chr], app.selEqu );
						drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
					}
				} else {
					f = (app.joyTrg & _KEY_DIR_SELECT)==0 ? 0 : 1;
					b = app.itemIdx;
					app.itemIdx = item_list_ctrl( app, app.itemIdx, app.itemIdxSta, 0, 6, 0);
					if( ((app.joyTrg & _KEY_DIR_SELECT)!=0)||(a == 1) ) {
						if( app.show_equ_sel == 0 ) {
							if( app.have_item_list_max > 0 ) {
								if( f == 0 )
									snd_req_sub( app, KEY_DIR_9, 1 );		//	IDX_SE_CUR1
								else
									snd_req_sub( app, KEY_DIR_10, 1 );		//	IDX_SE_APPLI
								app.show_equ_sel = 1;
                                drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                            }
						}
						else {
							/*	装備決定	*/
							if( app.have_item_list_max>0 && ( app.have_item_list[app.itemIdx] == 9999 || app.selEqu < 3 ) ) {
								snd_req_sub( app, KEY_DIR_10, 1 );		//	IDX_SE_APPLI
								// For slot 2 the jewel count is taken before equipping and
								// compared after; a drop opens a dialog, with f == 0 meaning every
								// jewel was removed.
								b=0;
								if( app.selEqu == 2 )
									b = get_equ_jewel_num(app,app.scr_hensu[269+app.show_chr]);
								item_soubi( app, app.selEqu, app.have_item_list[app.itemIdx],app.scr_hensu[269+app.show_chr], -1, 0);
								if( app.selEqu == 2 ) {
									//	装備解除ジュエルチェック
									f = get_equ_jewel_num(app,app.scr_hensu[269+app.show_chr]);
									if( b > f ) {
										//	ジュエルの数が減ったぞ
										app.dialogFlg = 2;
										if( f == 0 ) {
											if(japan) {
                                            dialog(app, "ハーツの変更により装着しているジュエルが全て外されました。");
                                        }else {
                    
                            dialog(app, "All jewels have been unequipped from the prior rubix.");
                                        }
                                        }else{
                                            if(japan) {
                                            dialog(app, "ハーツの変更により装着しているジュエルが一部外されました。");
                                        }else {
                    
                            dialog(app, "Some jewels have been unequipped from the prior rubix.");
                                        }
                                        }
                                    }
                                }
								// After equipping, the list is rebuilt and focus returns to the
								// slot selector at the first row.
								soubi_list_set( app, app.scr_hensu[269+app.show_chr], app.selEqu );
								app.itemIdx = 0;			//	リスト現在カーソル位置
								app.itemIdxSta = 0;		//	表示中の先頭行
								app.show_equ_sel = 0;
								drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
								app.joy_wait = 5;
							}
						}
					}
					else if( app.show_equ_sel == 0 && b != app.itemIdx ) {
						if( app.have_item_list_max > 0 ) {
							app.show_equ_sel = 1;
                            drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                        }
					}
					else if( app.show_equ_sel == 0 ) {
						// With no list input, UpdateSelection may change the slot, which rebuilds
						// that slot's list from its first row.
						b = app.selEqu;				//	キー入力なしの時、装備変更時に移動してたら
						app.selEqu = UpdateSelection( app );
						if( b != app.selEqu ) {
							app.itemIdx = 0;			//	リスト現在カーソル位置
							app.itemIdxSta = 0;		//	表示中の先頭行
							soubi_list_set( app, app.scr_hensu[269+app.show_chr], app.selEqu );
							drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
						}
					}
					else {
						item_csr_ctrl( app, 5, app.have_item_list_max, 1 );
						drag_button_idx_chk(0, app.itemIdxSta);
					}
				}
			}
			}
		}
        }
        else {
            // Confirmation mode: selAsk 1 is the question with option cursor selOdr, and selAsk 2
            // waits for acknowledgement of the result.
            a = 0;
            if ((app.joyCnt & 0x4C9L) == 0) {
                if( app.selAsk == 1 ) {
					if( (app.joyTrg & 0x180000L) != 0 ){
						// Tapping the option already selected confirms it; in touch mode, tapping
						// the other option also confirms at once.
						b = get_sc_key_idx(app.joyTrg & 0x180000L)-7;
						if( app.selOdr != b ) {
							app.selOdr = b;
							if( touch_mode == 0 )
								snd_req_sub( app, KEY_DIR_9, 1 );	//IDX_SE_CUR1
                            else
								a = 1;
						} else {
							a = 1;
						}
					}
				} else {
					if( (app.joyTrg & _KEY_DIR_9) != 0 )
						a = 1;
				}
			}
			if( ((app.joyTrg & (_KEY_DIR_SOFT1|_KEY_DIR_SELECT)) != 0)||(a != 0) ){
				if( ((app.joyTrg & _KEY_DIR_SELECT) != 0)||(a != 0) ){
					snd_req_sub( app, KEY_DIR_10, 1 );		//	IDX_SE_APPLI
					if( app.selAsk == 1 ) {
						// A nonzero selOdr runs saikyou_soubi_set for every party member counted
						// by player_num_get; zero runs it only for the shown character.
						if( app.selOdr != 0 ) {
							for( b=0;b<player_num_get(app);b++) {
								g = app.scr_hensu[269+b];
								saikyou_soubi_set( app, g, 0 );
							}
                        } else  {
                            g = app.scr_hensu[269 + app.show_chr];
                            saikyou_soubi_set(app, g, 0);
                        }
                        // selAsk 2 keeps bit 19 set until one more confirm clears it and restores
                        // sftKeyChg2.
                        app.selAsk = 2;
						app.itemIdx = 0;			//	リスト現在カーソル位置
						app.itemIdxSta = 0;		//	表示中の先頭行
						app.item_use_mode = 0;
                        soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
                        drag_button_init(0, 1, 387, 85, app.have_item_list_max, 5, 1, app.itemIdxSta);
                    } else  if( app.selAsk == 2 ){
						app.mnuFlg &= ~(1<<19);
						app.selAsk = 0;
						app.selOdr = 0;
						app.sftKeyChg2 = KEY_DIR_9;
					}
				} else if((app.joyTrg & _KEY_DIR_SOFT1)!= 0 ){
					snd_req_sub( app, KEY_DIR_10, 1 );		//	IDX_SE_APPLI
					app.mnuFlg &= ~(1<<19);
				}
				app.cptDrw |= (1<<1);
			} else if( (app.joyCnt&0xC0) != 0 && app.selAsk == 1 ) {
				snd_req_sub( app, KEY_DIR_9, 1 );	//IDX_SE_CUR1
				app.selOdr = (app.selOdr+1) & 0x01;
			}
		}
	}

}
