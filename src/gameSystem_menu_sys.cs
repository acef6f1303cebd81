public partial class gameSystem
{
    /// <summary>
    /// Lays out six icon buttons in a 3-by-2 grid and, while genCnt is nonzero, draws a
    /// return-to-title confirmation over them.
    /// </summary>
    private void menu_sys_draw(GameLib app)
	{
		int j, x, y, m, n;
		int[] sp = { KEY_DIR_22, KEY_DIR_23, KEY_DIR_29, KEY_DIR_30, KEY_DIR_25, KEY_DIR_27 };

		__setColor(app, 0xFFFFFF);
		_drawString(app.menu_title, 243, 12);

		for (j = 0; j < 6; j++)
		{
            // Columns are 180 pixels apart, so j=4 (middle column) gets x = 237 + 1*180 = 417.
            x = 237 + j % 3 * 180;
            // Only the middle column (j%3 == 1) is raised by 40; the second row is then pushed
            // down by 180.
            y = KEY_ALL_WORK_IDX - j%3%2 * 40;
			if (j >= 3)
			{
				y += 180;
			}

			// m defaults to 100. The selected button uses icade_col_par_get() only when no dialog
			// is open and sys_save[KEY_DIR_19] is set. While the dialog is open, the selected
			// button uses KEY_DIR_ANA_ALL.
			m = 100;
			if (j == app.selSys)
			{
				if (app.genCnt == 0)
				{
					if (app.sys_save[KEY_DIR_19] != 0)
					{
						m = icade_col_par_get();
					}
				}
				else
				{
					m = KEY_DIR_ANA_ALL;
				}
			}

			// n becomes 0 for the first button when either flag is set, and for every button while
			// the dialog is open. Otherwise each button gets KEY_DIR_0 + j.
			if ( (j == 0 && (app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0)) ||
				app.genCnt != 0)
			{
				n = 0;
				if(j==0)
				{
					if (app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0)
					{
						m = KEY_DIR_ANA_ALL;
					}
				}
			}
			else
			{
				n = KEY_DIR_0 + j;
			}
            draw_menu_icon_button(app, sp[j], x, y, 100, n, m, 0, 0, 0, 0);
        }

        if (app.genCnt != 0)
		{
			window_draw(app, -screen_ofx, 207, screen_width, 108, KEY_DIR_4);
			__setColor(app, 0xFFFFFF);

			if (japan)
			{
				drawStringCenter("タイトルに戻りますか？", 480, 220);
			}
			else
			{
				drawStringCenter("Return to title?", 480, 220);
			}
			// The two answers sit 261 pixels apart, at x 258 and 519. The highlight (yellow text,
			// n = 0x8100, m bit 4) needs sys_save[KEY_DIR_19] set and no effect playing.
			for (j = 0; j < 2; j++)
			{
				n = SYS_KEY_BUTTON_ON;
				m = 1;

				__setColor(app, 0xFFFFFF);
				m = 1;
				if (j == app.selAsk && app.sys_save[KEY_DIR_19] != 0 && app.efe_draw_flg == 0)
				{
					n = 0x8100;
					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);
					m |= 4;
				}
				draw_win_cur_area(app, 258 + j * 261, 260, 183, 51, n, KEY_DIR_0 + j);

				if (japan)
				{
					drawString_sub(app, ask_str[j], 348 + j * 261, 260 + 13, m);
				}
				else
				{
					drawString_sub(app, e_ask_str[j], 348 + j * 261, 260 + 13, m);
				}
			}
		}

		// The effect is drawn last so it covers the menu.
		if (app.efe_draw_flg != 0)
		{
			efe_draw(app);
		}
	}

	/// <summary>
	/// While an effect is playing, cancel only sets menu_ret_snd_cancel_flg. Otherwise it first
	/// closes an open dialog. With no dialog open, it returns to battle or to the menu select,
	/// resets the title and kills this menu.
	/// </summary>
	void menu_sys_ret(GameLib app)
	{
        if (app.efe_draw_flg == 0)
        {
            if (app.genCnt != 0)
            {
                app.genCnt = 0;
            }
            else
            {
                if (app.btl_jump == 0)
                {
                    app.sftKeyChg2 = 0;
                    sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
                }
                else
                {
                    app.btl_jump = 0;
                    app.sftKeyChg = 0;
                    app.sftKeyChg2 = 6;
                    sel_ctrl_init(app, 1, app.selBtlBk, 6);
                    app.ply_stat_draw_flg = 1;
                    app.sync_time = 80;
                    app.ply_stat_draw_flg = 2;
                    shared_data.key_spr_not_draw = 1;
                    shared_data.sys_window_flg |= KEY_DIR_20;
                    menu_bup_sub_img_del(app);
                }
                if (japan)
                {
                    app.menu_title = "メニュー";
                }
                else
                {
                    app.menu_title = "Menu";
                }
                kill_menu();
            }
        }
        else
        {
            menu_ret_snd_cancel_flg = 1;
        }
	}

	/// <summary>
	/// Resets selection indices and registers the shop's control, draw and return handlers.
	/// </summary>
	void menu_kakin_init(GameLib app)
	{
		app.selGrp = 0;
		app.selSys = 0;
		app.selOdr = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;

		app.sftKeyChg = 4;
		app.sftKeyChg2 = 0;

        app.player_max = (sbyte)player_num_get(app);

		kakin_sel_ctrl_init(app, 0);
		app.kakin_shop_flg = 1;
		app.cptDrw |= 0x4000000;
        add_menu(menu_kakin_ctrl, menu_kakin_draw, menu_kakin_ret);

        analytics_send_idx(app, KEY_DIR_14, 1);
	}

	void menu_kakin_ctrl(GameLib app)
	{
		kakin_chk_ctrl(app);
	}

	void menu_kakin_draw(GameLib app)
	{
		app.cptDrw |= 0x4000000;
	}

	void menu_kakin_ret(GameLib app)
	{
		// The menu is closed only once kakin_chk_ctrl has left kakin_shop_flg at 99.
		kakin_chk_ctrl(app);
		menu_ret_snd_cancel_flg = 1;
		if (app.kakin_shop_flg == 99)
		{
			app.kakin_shop_flg = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			kill_menu();
		}
	}
}
