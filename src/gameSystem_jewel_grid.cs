public partial class gameSystem
{
    /* アイテムメニュー 宝石はめ込み */
    private void menu_jewel_draw(GameLib app)
    {
        // Draws the jewel-setting screen for the character in party slot show_chr. selEqu picks
        // what is shown: 0 shows the held-jewel list, values of 1 and up show the equipped-jewel
        // list, 1 and 2 add the Rotate, Place and Remove buttons, and 3 shows a jewel already
        // placed in the grid. 10 and 11 slide the two lists sideways. Under any of these, the
        // armour grid, the text for the item under the cursor, the optional detail popup and the
        // jewel being placed are all drawn.
        int i, j, lp, lp2, lp3, px;
        int buff_take = 0;

        // 表示の一時値             
        lp2 = app.scr_hensu[269 + app.show_chr];
        lp3 = item_dat_tbl[app.scr_hensu[546 + lp2]][1];
        // hurts_x and hurts_y are the armour grid's width and height in cells. Each cell is 77
        // pixels apart, so these numbers set where the grid is centred and how big the drag area
        // over it is.
        int hurts_x = hurts_type_size_tbl[lp3, 0];
        int hurts_y = hurts_type_size_tbl[lp3, 1];

        // The name window is drawn in two passes (last argument 1, then 2), with the title and
        // portrait drawn between them.
        name_window_draw_sub(app, 209, 0, 542, KEY_DIR_ANA_ALL2, 1);
        window_draw(app, -screen_ofx, 562, screen_width, 78, 8);
        __setColor(app, 16777215);

        if (japan)
        {
            _drawString("ジュエルの配置", 243, KEY_DIR_0);
        }
        else
        {
            _drawString("Set jewels", 243, KEY_DIR_0);
        }

        menu_bup_draw(app, 466, 4, lp2, 0, 0);
        name_window_draw_sub(app, 209, 0, 542, KEY_DIR_ANA_ALL2, 2);

        // The page-switch arrows appear only when there is more than one party member and the
        // held-jewel list is active. Each touch area is scaled to 75% of the pattern size so it
        // matches the 75%-scale drawing.
        if (app.player_max > 1 && app.selEqu == 0)
        {
            draw_ptn_sub(app, 374, 452, 2, 75, 75, 0);
            sys_key_req(KEY_DIR_0, 452, 2, get_ptn_width(app, 374) * 75 / 100, get_ptn_height(app, 374) * 75 / 100, 1, 2);
            draw_ptn_sub(app, 375, 679, 2, 75, 75, 0);
            sys_key_req(KEY_DIR_1, 679, 2, get_ptn_width(app, 375) * 75 / 100, get_ptn_height(app, 375) * 75 / 100, 1, 2);
        }

        menu_line_draw(
            app,
            -screen_ofx,
            70,
            screen_width
        );

        // 一時的な座標補正
        if (app.selEqu == 10 || app.selEqu == 11)
        {
            // buff_take is a horizontal slide offset subtracted from the x of both lists and the
            // grid. During states 10 and 11 it shrinks by KEY_DIR_MAX per step while genFlg is at
            // least genCnt. After that it rests at 0 for state 10 and at 561 for state 11. In the
            // other states it is 561 whenever selEqu is 1 or more, and 0 when selEqu is 0. With
            // 561, the held list at x 84 moves off-screen to -477 and the equipped list at 561 +
            // 515 moves to 515.
            if (app.genFlg >= app.genCnt)
            {
                buff_take = (app.genFlg - app.genCnt) * KEY_DIR_MAX;
            }
            else if (app.selEqu == 10)
            {
                buff_take = 0;
            }
            else if (app.selEqu >= 1)
            {
                buff_take = 561;
            }
        }
        else if (app.selEqu == 10)
        {
            buff_take = 0;
        }
        else if (app.selEqu >= 1)
        {
            buff_take = 561;
        }

        // 所持ジュエル一覧
        if (app.selEqu == 0 || app.selEqu == 10 || app.selEqu == 11)
        {
            // Drag scrolling of the held list is registered only while that list has focus and is
            // not empty. It uses five visible rows of 96 pixels each.
            if (app.have_item_list_max > 0 && app.selEqu == 0)
            {
                drag_area_set(
                    0,
                    84 - buff_take,
                    KEY_DIR_26,
                    358,
                    580,
                    0,
                    KEY_DIR_ANA_ALL,
                    5,
                    1,
                    358,
                    85,
                    0,
                    96);
            }

            // lp is passed to item_list_draw as a highlight mode: -1 while the held list has
            // focus, -2 when another state owns the input.
            lp = -1;
            if (app.selEqu != 0) lp = -2;

            // In state 10 the held list is drawn only while selOpt is 0. The scroll bar below is
            // still drawn either way.
            if (app.selEqu != 10 || app.selOpt == 0)
            {
                if (app.have_item_list_max > 0)
                {
                    if (japan)
                    {
                        item_list_draw(
                            app,
                            84 - buff_take,
                            88,
                            358,
                            85,
                            0,
                            96,
                            app.have_item_list,
                            item_nam_tbl,
                            ref app.itemIdxSta,
                            5,
                            app.have_item_list_max,
                            1,
                            app.itemIdx,
                            lp,
                            KEY_DIR_1,
                            -1
                        );
                    }
                    else
                    {
                        item_list_draw(
                            app,
                            84 - buff_take,
                            88,
                            358,
                            85,
                            0,
                            96,
                            app.have_item_list,
                            e_item_nam_tbl,
                            ref app.itemIdxSta,
                            5,
                            app.have_item_list_max,
                            1,
                            app.itemIdx,
                            lp,
                            KEY_DIR_1,
                            -1
                        );
                    }
                }
                else
                {
                    __setColor(app, 16777215);
                    if (japan)
                    {
                        _drawStringCenter("配置可能なジュエルがありません。", 264 - buff_take, 293);
                    }
                    else
                    {
                        _drawStringCenter("No jewels to set!", 264 - buff_take, 293);
                    }
                }
            }

            // スクロールバー表示
            j = app.have_item_list_max - 4;
            // The scroll range is (count - 4) rows of 96 pixels, clamped at zero. For example, 7
            // held jewels give a range of 3 * 96 = 288, and the thumb position is itemIdxSta * 96.
            if (j < 0) j = 0;
            draw_item_bar_analog(
                app,
                KEY_DIR_12 - buff_take,
                138,
                369,
                j * 96,
                96,
                app.itemIdxSta * 96
            );
        }

        // The armour grid is centred at 761 - buff_take. When the offset is 561 this puts it at x
        // 200, the same centre the placement ghost below uses (ox and oy), so the two only line up
        // in that position.
        draw_hurts(
            app,
            761 - buff_take,
            276,
            lp2
        );

        // 一時的な座標補正
        px = 561;

        // 装備中ジュエル一覧
        if (app.selEqu >= 1)
        {
            // The equipped list uses drag scrolling only while it has input focus, so the
            // transition states 10 and 11 are excluded. It shows four visible rows.
            if (app.mnuMax > 0 && app.selEqu != 10 && app.selEqu != 11 && app.selEqu >= 1)
            {
                drag_area_set(
                    0,
                    px + 515 - buff_take,
                    KEY_DIR_26,
                    358,
                    484,
                    0,
                    KEY_DIR_ANA_ALL,
                    4,
                    1,
                    358,
                    85,
                    0,
                    96);
            }

            lp = -1;
            // In state 1 the equipped list is drawn without cursor focus (-2). In states 2 and
            // above it shows the cursor (-1).
            if (app.selEqu < 2) lp = -2;

            if (japan)
            {
                item_list_draw(
                    app,
                    px + 515 - buff_take,
                    88,
                    358,
                    85,
                    0,
                    96,
                    app.shop_item_list,
                    item_nam_tbl,
                    ref app.menu_idx_start,
                    4,
                    app.mnuMax,
                    1,
                    app.menu_csr,
                    lp,
                    14,
                    -1
                );
            }
            else
            {
                item_list_draw(
                    app,
                    px + 515 - buff_take,
                    88,
                    358,
                    85,
                    0,
                    96,
                    app.shop_item_list,
                    e_item_nam_tbl,
                    ref app.menu_idx_start,
                    4,
                    app.mnuMax,
                    1,
                    app.menu_csr,
                    lp,
                    14,
                    -1
                );
            }

            // スクロールバー表示
            j = app.mnuMax - 3;
            // The equipped list's scroll range is (mnuMax - 3) * 96, clamped at zero, and its
            // thumb follows menu_idx_start.
            if (j < 0) j = 0;
            draw_item_bar_analog(
                app,
                px + 924 - buff_take,
                138,
                369,
                j * 96,
                96,
                app.menu_idx_start * 96
            );

            // 防具ドラッグ範囲
            if (app.selEqu == 1 || app.selEqu == 2)
            {
                // Drag area 1 covers the armour grid, widened by 60 pixels in total and offset by
                // KEY_DIR_18 on each side. Its grid step is the whole armour box, so a drag lands
                // anywhere on the grid.
                drag_area_set(
                    1,
                    200 - hurts_x * 77 / 2 - KEY_DIR_18,
                    276 - hurts_y * 77 / 2 - KEY_DIR_18,
                    hurts_x * 77 + 60,
                    hurts_y * 77 + 60,
                    KEY_DIR_18,
                    KEY_DIR_18,
                    1,
                    1,
                    hurts_x * 77,
                    hurts_y * 77,
                    0,
                    0);
            }
        }

        __setColor(app, 16777215);

        // 道具特性表示用
        lp = -1;
        // lp becomes the item-table index of the jewel under the active cursor, or stays -1. For
        // states below 2 it comes from the held list. For states 2 and 3 it comes from bits 6 to
        // 12 of the equipped entry. Adding 264 converts a jewel number into an item index.
        if (app.selEqu < 2)
        {
            if (app.have_item_list_max > 0)
            {
                lp = app.have_item_list[app.itemIdx] + 264;
            }
        }
        else if (app.selEqu < 4)
        {
            if (app.mnuMax > 0)
            {
                lp = (app.shop_item_list[app.menu_csr] >> 6 & 127) + 264;
            }
        }

        // Each item has two description lines at index lp * 2 and lp * 2 + 1. For example, item
        // 270 uses entries 540 and 541, drawn 20 pixels apart going down.
        if (lp >= 0)
        {
            for (lp2 = 0; lp2 < 2; lp2++)
            {
                if (japan)
                {
                    _drawString(
                        item_setumei_tbl[(lp << 1) + lp2],
                        96,
                        572 + lp2 * KEY_DIR_20
                    );
                }
                else
                {
                    _drawString(
                        e_item_setumei_tbl[(lp << 1) + lp2],
                        96,
                        572 + lp2 * KEY_DIR_20
                    );
                }
            }
        }

        // 宝石選択用
        if (app.selSys != 0)
        {
            // A nonzero selSys opens a detail popup for the held jewel under itemIdx. selSys is
            // added to the y of every element in it, so it acts as the popup's vertical offset.
            // The popup shows the rank icon chosen by column 1 of the item data, the name, the
            // stock count and a miniature of the jewel's shape.
            window_draw(app, 84, 88 + app.selSys, 358, 85, KEY_DIR_20);
            lp = app.have_item_list[app.itemIdx] + 264;

            draw_ptn_sub2(
                app,
                jewel_rank_icon_tbl[item_dat_tbl[lp][1]],
                103, 88 + app.selSys + 14 + 3,
                KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL,
                0, 100, 100,
                0, 0, 0, 0,
                0, 0
            );

            __setColor(app, 16776960);
            setHutiColor(app, 0);
            if (japan)
            {
                drawString_sub(
                    app,
                    item_nam_tbl[lp],
                    134, 88 + app.selSys + KEY_DIR_3,
                    4
                );

                drawString_sub(app, "所持数：", 209, 88 + app.selSys + KEY_DIR_MOVE, 4);
            }
            else
            {
                drawString_sub(
                    app,
                    e_item_nam_tbl[lp],
                    134, 88 + app.selSys + KEY_DIR_3,
                    4
                );

                drawString_sub(app, "Stock: ", 209, 88 + app.selSys + KEY_DIR_MOVE, 4);
            }

            draw_kazu(
                app,
                get_have_item_num(app, (short)lp, 1),
                1,
                315,
                88 + app.selSys + 57 - 2
            );

            // Column 3 of the item data packs the shape type in its high byte and the colour in
            // its low byte. The miniature takes both bytes from that column.
            draw_jewel_mini(
                app,
                378,
                88 + app.selSys + KEY_DIR_SC_DN - KEY_DIR_14,
                item_dat_tbl[lp][3] >> 8 & 255,
                item_dat_tbl[lp][3] & 255,
                100
            );
        }

        __setColor(app, 16777215);

        setHutiColor(app, 0);

        // 微調整補正
        px = 0;
        // With three buttons (state 2, which adds Remove), the column moves up 50 pixels so that
        // all three fit.
        if (app.selEqu == 2)
        {
            px = -50;
        }

        if (app.selEqu == 1 || app.selEqu == 2)
        {
            // The Rotate button pulses using icade_col_par_get only when group 1 is selected and
            // the sys_save flag at KEY_DIR_19 is set. Otherwise it is drawn fully opaque.
            lp = 100;
            if (app.selGrp == 1 && app.sys_save[KEY_DIR_19] != 0)
            {
                lp = icade_col_par_get();
            }

            // 回転
            draw_ptn_sub2(
                app,
                388,
                396, 140 + px,
                100, 100,
                0, 100, lp,
                0, 0, 0, 0,
                0, 0
            );

            if (japan)
            {
                drawString_sub(app, "回転", 440, 140 + px + 60 + 8, 5);
            }
            else
            {
                drawString_sub(app, "Rotate", 440, 140 + px + 60 + 8, 5);
            }

            sys_key_req(
                KEY_DIR_7,
                396,
                140 + px,
                get_ptn_width(app, 388),
                get_ptn_height(app, 388),
                1,
                2
            );

            // 配置
            if (app.sys_save[KEY_DIR_19] == 0)
            {
                // The Place button and its touch key exist only while that sys_save flag is clear.
                draw_ptn_sub2(
                    app,
                    125,
                    396, 140 + px + 133,
                    100, 100,
                    0, 100, 100,
                    0, 0, 0, 0,
                    0, 0
                );

                if (japan)
                {
                    drawString_sub(app, "配置", 440, 140 + px + 60 + 133, 5);
                }
                else
                {
                    drawString_sub(app, "Place", 440, 140 + px + 60 + 133, 5);
                }

                sys_key_req(
                    KEY_DIR_9,
                    396,
                    140 + px + 133,
                    get_ptn_width(app, 125),
                    get_ptn_height(app, 125),
                    1,
                    2
                );
            }

            if (app.selEqu == 2)
            {
                // Remove is offered only in state 2, and it pulses when group 2 is selected under
                // the same flag.
                lp = 100;
                if (app.selGrp == 2 && app.sys_save[KEY_DIR_19] != 0)
                {
                    lp = icade_col_par_get();
                }

                // 外す
                draw_ptn_sub2(
                    app,
                    389,
                    396, 140 + px + 266,
                    100, 100,
                    0, 100, lp,
                    0, 0, 0, 0,
                    0, 0
                );

                if (japan)
                {
                    drawString_sub(app, "外す", 440, 140 + px + 60 + 266, 5);
                }
                else
                {
                    drawString_sub(app, "Remove", 440, 140 + px + 60 + 266, 5);
                }

                sys_key_req(
                    KEY_DIR_8,
                    396,
                    140 + px + 266,
                    get_ptn_width(app, 389),
                    get_ptn_height(app, 389),
                    1,
                    2
                );
            }
        }

        // 防具全体表示開始
        int ox = 200 - hurts_x * 77 / 2;
        // ox and oy are the top-left of the armour grid centred at (200, 276). For example, a grid
        // 3 cells wide gives ox = 200 - 231 / 2 = 85. jewel_sel_pos is a 5-wide cell index, so
        // column = pos % 5 and row = pos / 5.
        int oy = 276 - hurts_y * 77 / 2;

        // In state 3 the selected jewel is drawn twice over its rotated shape. The first pass
        // draws the border with its solid colour. The second pass sets bit 16, which makes
        // draw_jewel draw it half-transparent.
        if (app.selEqu == 3)
        {
            lp = item_dat_tbl[app.jewel_sel_no + 264][3] & 255 | 16;

            // 枠
            draw_jewel(
                app,
                ox + (app.jewel_sel_pos % 5) * 77,
                oy + (app.jewel_sel_pos / 5) * 77,
                item_dat_tbl[app.jewel_sel_no + 264][3] >> 8 & 255,
                item_dat_tbl[app.jewel_sel_no + 264][3] & 255,
                1,
                100,
                1
            );

            // 中身
            draw_jewel(
                app,
                ox + (app.jewel_sel_pos % 5) * 77,
                oy + (app.jewel_sel_pos / 5) * 77,
                item_dat_tbl[app.jewel_sel_no + 264][3] >> 8 & 255,
                lp,
                1,
                100,
                0
            );
        }
        else if (app.selEqu == 1 || app.selEqu == 2)
        {
            // In states 1 and 2, with no group selected, the jewel is drawn once with a border and
            // the pulsing alpha. When a group is selected, a solid bordered copy is drawn first,
            // then a translucent copy without a border at full alpha. The border flag follows from
            // bit 16.
            lp = icade_col_par_get();
            i = item_dat_tbl[app.jewel_sel_no + 264][3] & 255;
            if (app.selGrp != 0)
            {
                draw_jewel(
                    app,
                    ox + (app.jewel_sel_pos % 5) * 77,
                    oy + (app.jewel_sel_pos / 5) * 77,
                    item_dat_tbl[app.jewel_sel_no + 264][3] >> 8 & 255,
                    i,
                    1,
                    100,
                    1
                );
                lp = 100;
                i |= 16;
            }

            draw_jewel(
                app,
                ox + (app.jewel_sel_pos % 5) * 77,
                oy + (app.jewel_sel_pos / 5) * 77,
                item_dat_tbl[app.jewel_sel_no + 264][3] >> 8 & 255,
                i,
                1,
                lp,
                (i & 16) == 0 ? 1 : 0
            );
        }
    }

    /* アイテムメニュー 宝石はめ込み戻る時の処理 */
    private void menu_jewel_ret(GameLib app)
    {
        // 所持道具表示とオプション表示の時は処理しない
        if (app.selEqu != 10 && app.selEqu != 11)
        {
            // 通常
            if (app.selEqu != 0)
            {
                // Backing out of state 1 or 3 starts the state-11 slide back to the held list.
                // genFlg is set to 10 with genCnt at 0, and the popup, group selection and list
                // camera are reset.
                if (app.selEqu == 1 || app.selEqu == 3)
                {
                    // キャラ表示
                    app.selEqu = 11;
                    app.genCnt = 0;
                    app.genFlg = 10;
                    app.selSys = 0;
                    app.selGrp = 0;
                    app.list_camera_cancel = 1;
                }
                else if (app.selEqu == 2)
                {
                    // Cancelling a move in state 2 puts the jewel back where it was. It decodes
                    // the position (bits 0 to 5), the jewel number (bits 6 to 12) and the stored
                    // rotation (bits 13 to 15, minus 1) from the equipped entry. It then rebuilds
                    // the shape with jewel_type_area_set before set_jewel, because set_jewel reads
                    // the shape built there.
                    app.selEqu = 3;
                    app.selGrp = 0;

                    app.jewel_sel_no = (short)(app.shop_item_list[app.menu_csr] >> 6 & 127);
                    app.jewel_sel_pos = (byte)(app.shop_item_list[app.menu_csr] & 63);
                    jewel_type_area_set(
                        app,
                        app.jewel_sel_no,
                        (app.shop_item_list[app.menu_csr] >> 13 & 7) - 1
                    );
                    set_jewel(
                        app,
                        app.scr_hensu[269 + app.show_chr],
                        app.jewel_sel_pos,
                        app.jewel_sel_no
                    );
                }
            }
            // オプション
            else if (app.show_equ_sel != 0)
            {
                // Backing out of option level 2 returns to the held list and reinitialises its
                // drag scrolling with the current itemIdxSta. Any other nonzero level just steps
                // down by one.
                if (app.show_equ_sel == 2)
                {
                    app.show_equ_sel = 0;

                    drag_button_init(
                        0,
                        1,
                        358,
                        85,
                        app.have_item_list_max,
                        5,
                        1,
                        app.itemIdxSta
                    );
                }
                else
                {
                    app.show_equ_sel--;
                }
            }
            // 所持道具
            else
            {
                // From the plain held-list state, backing out leaves the jewel screen. It restores
                // character selection on the current character and then closes the menu.
                app.sftKeyChg2 = 0;

                app.show_chr_sel = 1;
                app.genCnt = 0;

                sel_ctrl_sub_init(
                    app,
                    1,
                    app.show_chr,
                    app.player_max,
                    1,
                    1
                );

                app.sub_cock_draw_cancel_flg = 0;
                kill_menu();
            }
        }
    }

    /* 宝石穴をセットする */
    /* type は ALL( AREAは全部-1)/ISIDE(内側-2にして、外側-1)/NONE(すべて-2)/0-4は穴の種類にあわせてセットする */
    private void set_hurts(GameLib app, int chr, int type)
    {
        // Rebuilds a character's 5x5 hole grid in scr_hensu. In the grid, -2 marks a blocked cell,
        // -1 an empty hole, and 0 or more a jewel number. After reshaping, it removes every
        // equipped jewel that now overlaps a blocked cell. Each removed jewel has its effect
        // undone and its item returned, and the equipped list is then compacted.
        int lp, lp2, lp3;
        int flg = 0;
        // type -1 blocks all 25 cells, including any holding jewels.
        if (type == -1)
        {
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] = -2;
                }
            }
        }
        else if (type < 5)
        {
            // For a type from 0 to 4, hurts_type_tbl marks each cell. A zero opens the cell (-2
            // becomes -1) and leaves jewels already there untouched. A nonzero blocks the cell,
            // overwriting whatever was in it. A type of 5 or more opens every blocked cell.
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    if (hurts_type_tbl[type][lp * 5 + lp2] == 0)
                    {
                        if (app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] == -2)
                        {
                            app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] = -1;
                        }
                    }
                    else
                    {
                        app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] = -2;
                    }
                }
            }
        }
        else
        {
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    if (app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] == -2)
                    {
                        app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2] = -1;
                    }
                }
            }
        }

        // 宝石アイテムチェック
        for (lp = 0; lp < KEY_DIR_0; lp++)
        {
            // Each equipped entry packs position, jewel number and rotation + 1. The shape must be
            // rebuilt for that rotation before chk_del_jewel and del_jewel, because both read
            // jewel_type_area, jewel_type_idx and the size fields.
            if (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] != -1)
            {
                app.jewel_sel_no = (short)(app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] >> 6 & 127);
                app.jewel_sel_pos = (byte)(app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] & 63);

                jewel_type_area_set(
                    app,
                    app.jewel_sel_no,
                    (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] >> 13 & 7) - 1
                );

                if (chk_del_jewel(app, chr, app.jewel_sel_pos, app.jewel_sel_no) != 0)
                {
                    del_jewel(
                        app,
                        chr,
                        app.jewel_sel_pos,
                        app.jewel_sel_no
                    );

                    // The slot is emptied here, which leaves gaps in the list. The compaction
                    // below closes those gaps.
                    app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] = -1;

                    jewel_efe_set(
                        app,
                        chr,
                        app.jewel_sel_no,
                        1
                    );

                    item_chk(
                        app,
                        app.jewel_sel_no + 264,
                        1
                    );

                    flg = 1;
                }
            }
        }

        // 情報調整
        if (flg != 0)
        {
            // This is a stable compaction. Each -1 slot swaps with the next filled slot after it.
            // For example, [-1, -1, A, B] becomes [A, -1, -1, B] and then [A, B, -1, -1].
            // get_equ_jewel_num depends on the filled entries staying packed at the front.
            for (lp = 0; lp < KEY_DIR_0; lp++)
            {
                if (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] == -1)
                {
                    for (lp2 = lp + 1; lp2 < KEY_DIR_0; lp2++)
                    {
                        if (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp2] != -1)
                        {
                            lp3 = app.scr_hensu[jewel_equ_idx_tbl[chr] + lp];
                            app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] = app.scr_hensu[jewel_equ_idx_tbl[chr] + lp2];
                            app.scr_hensu[jewel_equ_idx_tbl[chr] + lp2] = (short)lp3;
                            break;
                        }
                    }
                }
            }
        }
    }

    /* 防具表示 */
    private void draw_hurts(GameLib app, int x, int y, int chr)
    {
        // Draws the hole grid centred on (x, y), using the armour's size to find the top-left
        // corner. Empty holes get pattern 390 and jewel cells get pattern 391 plus the jewel's
        // colour, both at 82% scale. Blocked cells draw nothing. Touch keys 14 to 38 are
        // registered per cell (14 + row * 5 + column): for holes only in state 0, and for jewels
        // in states 0 and 3.
        int lp, lp2, lp3;
        lp = item_dat_tbl[app.scr_hensu[546 + chr]][1];
        x -= hurts_type_size_tbl[lp, 0] * 77 / 2;
        y -= hurts_type_size_tbl[lp, 1] * 77 / 2;

        for (lp = 0; lp < 5; lp++)
        {
            for (lp2 = 0; lp2 < 5; lp2++)
            {
                lp3 = app.scr_hensu[hurts_idx_tbl[chr] + lp * 5 + lp2];

                if (lp3 < 0)
                {
                    if (lp3 == -1)
                    {
                        draw_ptn_sub(
                            app,
                            390,
                            x + lp2 * 77, y + lp * 77,
                            82, 82,
                            0
                        );
                        if (app.selEqu == 0)
                        {
                            sys_key_req(
                                14 + lp * 5 + lp2,
                                x + lp2 * 77, y + lp * 77,
                                get_ptn_width(app, 390) * 82 / 100,
                                get_ptn_height(app, 390) * 82 / 100,
                                1,
                                2
                            );
                        }
                    }
                }
                else
                {
                    // Clears bits 10 to 15, where set_jewel stores the rotation marker on a
                    // jewel's base cell. What remains is the bare jewel number used to index the
                    // item table.
                    lp3 &= -1 ^ 63 << 10;

                    draw_ptn_sub(
                        app,
                        391 + (item_dat_tbl[lp3 + 264][3] & 255),
                        x + lp2 * 77, y + lp * 77,
                        82, 82,
                        0
                    );

                    if (app.selEqu == 0 || app.selEqu == 3)
                    {
                        sys_key_req(
                            14 + lp * 5 + lp2,
                            x + lp2 * 77, y + lp * 77,
                            get_ptn_width(app, 391) * 82 / 100,
                            get_ptn_height(app, 391) * 82 / 100,
                            1,
                            2
                        );
                    }
                }
            }
        }
    }

    /* 宝石表示 mode 0-枠付き 1-通常 */
    private void draw_jewel(GameLib app, int x, int y, int jewel_type, int jewel_col, int mode, int rgb_alpha, int waku)
    {
        int i, j, k, l;
        int type = 0;
        int alpha = 100;

        // Bit 16 in jewel_col requests a ghost copy. It uses colour pattern 391 plus the low four
        // bits, draw type 4096, alpha 50, and the tint alpha forced to 100. Without bit 16, the
        // colour is added to 391 directly.
        if ((jewel_col & 16) != 0)
        {
            jewel_col = 391 + (jewel_col & 15);
            type = 4096;
            rgb_alpha = 100;
            alpha = 50;
        }
        else
        {
            jewel_col = 391 + jewel_col;
        }

        __setColor(app, 16777215);

        int ptn_w = get_ptn_width(app, jewel_col);
        int ptn_h = get_ptn_height(app, jewel_col);

        // Mode 0 walks the unrotated shape from jewel_type_tbl. In each row of that table, [0] is
        // the width, [1] the height, [2] the base column, and the cells follow from [3] in rows of
        // that width. Mode 1 walks the rotated 5-wide buffer that jewel_type_area_set built,
        // starting at jewel_type_idx.
        if (mode == 0)
        {
            k = jewel_type_tbl[jewel_type][0];
            l = jewel_type_tbl[jewel_type][1];

            for (i = 0; i < l; i++)
            {
                for (j = 0; j < k; j++)
                {
                    if (jewel_type_tbl[jewel_type][3 + i * k + j] != 0)
                    {
                        // The border is a rectangle in the current colour, set to white above. It
                        // reaches 3 pixels past the scaled tile on each side and is drawn before
                        // the tile so that it shows as an outline.
                        if (waku != 0)
                        {
                            _fillRect(
                                x + j * 77 - 3,
                                y + i * 77 - 3,
                                ptn_w * 82 / 100 + 6,
                                ptn_h * 82 / 100 + 6
                            );
                        }

                        draw_ptn_sub2(
                            app,
                            jewel_col,
                            x + j * 77, y + i * 77,
                            82, 82,
                            type, alpha, rgb_alpha,
                            0, 0, 0, 0, 0, 0
                        );
                    }
                }
            }
        }
        else
        {
            k = app.jewel_type_sizex;
            l = app.jewel_type_sizey;

            for (i = 0; i < l; i++)
            {
                for (j = 0; j < k; j++)
                {
                    if (app.jewel_type_area[app.jewel_type_idx + i * 5 + j] != 0)
                    {
                        if (waku != 0)
                        {
                            _fillRect(
                                x + j * 77 - 3,
                                y + i * 77 - 3,
                                ptn_w * 82 / 100 + 6,
                                ptn_h * 82 / 100 + 6
                            );
                        }

                        draw_ptn_sub2(
                            app,
                            jewel_col,
                            x + j * 77, y + i * 77,
                            82, 82,
                            type, alpha, rgb_alpha,
                            0, 0, 0, 0, 0, 0
                        );
                    }
                }
            }
        }
    }

    /* 宝石表示 ミニ版に変更 */
    private void draw_jewel_mini(GameLib app, int x, int y, int jewel_type, int jewel_col, int rgb_alpha)
    {
        int i, j;
        // Draws a small preview of the unrotated shape. Every filled cell gets pattern 406 at 105%
        // scale, spaced KEY_DIR_0 pixels apart.
        int k = jewel_type_tbl[jewel_type][0];
        int l = jewel_type_tbl[jewel_type][1];
        jewel_col = 406;

        for (i = 0; i < l; i++)
        {
            for (j = 0; j < k; j++)
            {
                if (jewel_type_tbl[jewel_type][3 + i * k + j] != 0)
                {
                    draw_ptn_sub2(
                        app,
                        jewel_col,
                        x + j * KEY_DIR_0, y + i * KEY_DIR_0,
                        105, 105,
                        0, 100, rgb_alpha,
                        0, 0, 0, 0, 0, 0
                    );
                }
            }
        }
    }

    /* 指定宝石がいくつ装備されているか数える mode 0-装備 1-リスト */
    private int chk_jewel_set(GameLib app, int chr, int jewel_no, int mode)
    {
        int lp;
        int res = 0;

        // 装備識別
        short[] check_idx = app.scr_hensu;
        // Counts the entries whose jewel-number bits (6 to 12) equal jewel_no - 264, so jewel_no
        // is an item index. Mode 0 scans the character's KEY_DIR_0 equipped slots. Any other mode
        // scans the first KEY_DIR_0 entries of shop_item_list. Empty entries (-1) are skipped.
        int px = jewel_equ_idx_tbl[chr];

        if (mode != 0)
        {
            check_idx = app.shop_item_list;
            px = 0;
        }

        for (lp = 0; lp < KEY_DIR_0; lp++)
        {
            if (check_idx[px + lp] != -1 && (check_idx[px + lp] >> 6 & 127) == jewel_no - 264)
            {
                res++;
            }
        }

        return res;
    }

    /* 冒険者が装備する対象のジュエルを何個持っているかを調べる */
    private int chk_jewel_all(GameLib app, int jewel_no)
    {
        int lp, res;
        int num = 0;
        // Sums the equipped count of one jewel over the six party slots at scr_hensu[269..274].
        // Slots holding a negative value are skipped as having no character.
        for (lp = 0; lp < 6; lp++)
        {
            if (app.scr_hensu[269 + lp] >= 0)
            {
                res = chk_jewel_set(
                    app,
                    app.scr_hensu[269 + lp],
                    jewel_no,
                    0
                );
                if (res != 0)
                {
                    num += res;
                }
            }
        }

        return num;
    }

    /* 宝石指定座標にはめ込み可能かチェック */
    private int chk_jewel_set_area(GameLib app, int chr, int pos)
    {
        // Returns 1 only if every cell the current rotated shape covers, with its box's top-left
        // at pos, is an empty hole (-1). It reads the shape left by the last jewel_type_area_set
        // call, so that call must come first for the jewel and rotation being tested.
        int lp, lp2;
        int sx = app.jewel_type_sizex;
        int sy = app.jewel_type_sizey;
        pos += hurts_idx_tbl[chr];

        for (lp = 0; lp < sy; lp++)
        {
            for (lp2 = 0; lp2 < sx; lp2++)
            {
                if (app.jewel_type_area[app.jewel_type_idx + lp * 5 + lp2] != 0 && app.scr_hensu[pos + lp * 5 + lp2] != -1)
                {
                    return 0;
                }
            }
        }

        return 1;
    }

    /* 宝石をセットする */
    private void set_jewel(GameLib app, int chr, int pos, int jewel_no)
    {
        // Writes the jewel number into every grid cell the current rotated shape covers, with pos
        // as the top-left of the shape's box. It then ORs (rotation + 1) << 10 into the base cell:
        // row 0, column jewel_type_base_x. Rotation + 1 is never zero, so that marker is how
        // del_jewel and chk_del_jewel tell the base cell apart.
        int lp, lp2;
        int sx = app.jewel_type_sizex;
        int sy = app.jewel_type_sizey;
        pos += hurts_idx_tbl[chr];

        for (lp = 0; lp < sy; lp++)
        {
            for (lp2 = 0; lp2 < sx; lp2++)
            {
                if (app.jewel_type_area[app.jewel_type_idx + lp * 5 + lp2] != 0)
                {
                    app.scr_hensu[pos + lp * 5 + lp2] = (short)jewel_no;
                }
            }
        }

        pos += app.jewel_type_base_x;
        app.scr_hensu[pos] |= (short)(app.jewel_type_rotate << 10);
    }

    /* 宝石をはずす */
    private void del_jewel(GameLib app, int chr, int pos, int jewel_no)
    {
        // Empties the cells of the jewel whose box starts at pos. It acts only when the base cell
        // is already blocked, or when the base cell carries a rotation marker and its low 7 bits
        // match jewel_no. Covered cells that have become blocked (-2) are left blocked rather than
        // reopened.
        pos += hurts_idx_tbl[chr];
        int lp, lp2, lp3, lp4, up;
        lp = app.jewel_type_base_x;

        if (
            app.scr_hensu[pos + lp] == -2
            ||
            (
                (app.scr_hensu[pos + lp] & 63 << 10) != 0
                && (app.scr_hensu[pos + lp] & 127) == jewel_no
            )
        )
        {
            lp2 = app.jewel_type_sizex;
            lp3 = app.jewel_type_sizey;

            for (lp4 = 0; lp4 < lp3; lp4++)
            {
                for (up = 0; up < lp2; up++)
                {
                    if (app.jewel_type_area[app.jewel_type_idx + lp4 * 5 + up] != 0 && app.scr_hensu[pos + lp4 * 5 + up] != -2)
                    {
                        app.scr_hensu[pos + lp4 * 5 + up] = -1;
                    }
                }
            }
        }
    }

    /* 宝石をはずせるかチェック */
    private int chk_del_jewel(GameLib app, int chr, int pos, int jewel_no)
    {
        // Returns 1 when the jewel at pos passes the same base-cell test as del_jewel and at least
        // one of its covered cells is now blocked. Setting lp3 to lp2 together with break leaves
        // both loops at the first blocked cell found.
        int lp, lp2, lp3, lp4, up;
        int res = 0;

        pos += hurts_idx_tbl[chr];
        up = app.jewel_type_base_x;

        if (app.scr_hensu[pos + up] == -2 || ((app.scr_hensu[pos + up] & 63 << 10) != 0 && (app.scr_hensu[pos + up] & 127) == jewel_no))
        {
            lp = app.jewel_type_sizex;
            lp2 = app.jewel_type_sizey;

            for (lp3 = 0; lp3 < lp2; lp3++)
            {
                for (lp4 = 0; lp4 < lp; lp4++)
                {
                    if (app.jewel_type_area[app.jewel_type_idx + lp3 * 5 + lp4] != 0 && app.scr_hensu[pos + lp3 * 5 + lp4] == -2)
                    {
                        res = 1;
                        lp3 = lp2;
                        break;
                    }
                }
            }
        }

        return res;
    }

    /* 宝石の配置形状作成 */
    private void jewel_type_area_set(GameLib app, int jewel_no, int rotate_no)
    {
        // Builds the shape of jewel jewel_no, turned rotate_no quarter-turns clockwise (0 to 3),
        // into the 25-byte jewel_type_area with a row stride of 5. The shape is first copied to
        // the top-left of the buffer. It is then rotated as a whole 5x5 block, which leaves it
        // against a different corner. jewel_type_idx records that corner's offset so later readers
        // can index the buffer from the top-left of the shape's box.
        int lp, lp2;
        byte[,] area = new byte[5, 5];

        jewel_no += 264;

        app.jewel_type_sizex = jewel_type_tbl[item_dat_tbl[jewel_no][3] >> 8 & 255][0];
        app.jewel_type_sizey = jewel_type_tbl[item_dat_tbl[jewel_no][3] >> 8 & 255][1];
        app.jewel_type_base_x = jewel_type_tbl[item_dat_tbl[jewel_no][3] >> 8 & 255][2];
        // The rotation is stored plus one, so it is never zero when set_jewel ORs it into a cell.
        app.jewel_type_rotate = (byte)(rotate_no + 1);

        app.jewel_type_idx = 0;

        for (lp = 0; lp < 5; lp++)
        {
            for (lp2 = 0; lp2 < 5; lp2++)
            {
                app.jewel_type_area[lp * 5 + lp2] = 0;
            }
        }

        for (lp = 0; lp < app.jewel_type_sizey; lp++)
        {
            for (lp2 = 0; lp2 < app.jewel_type_sizex; lp2++)
            {
                app.jewel_type_area[lp * 5 + lp2] = (byte)jewel_type_tbl[item_dat_tbl[jewel_no][3] >> 8 & 255][3 + lp * app.jewel_type_sizex + lp2];
            }
        }

        // 右に90度
        if (rotate_no == 0)
        {
            // With no rotation the shape already sits at the top-left, so idx stays 0 and base_x
            // keeps the table's value.
            return;
        }
        else if (rotate_no == 1)
        {
            // A clockwise turn maps area[r][c] to src[4 - c][r]. A w-by-h shape moves to rows 0 to
            // w-1 and columns 5-h to 4. For example, a 2-wide, 1-tall bar becomes a 1-wide, 2-tall
            // bar in column 4, so idx = 5 - 1 = 4.
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    area[lp, lp2] = app.jewel_type_area[(4 - lp2) * 5 + lp];
                }
            }

            // After a quarter turn, width and height swap. The new base column is the first filled
            // cell in the top row of the new box.
            lp = app.jewel_type_sizex;
            app.jewel_type_sizex = app.jewel_type_sizey;
            app.jewel_type_sizey = (short)lp;

            for (lp = 0; lp < app.jewel_type_sizex; lp++)
            {
                if (area[0, 5 - app.jewel_type_sizex + lp] != 0)
                {
                    app.jewel_type_base_x = (short)lp;
                    break;
                }
            }

            app.jewel_type_idx = (byte)(5 - app.jewel_type_sizex);
        }
        // 180度回転
        else if (rotate_no == 2)
        {
            // A half turn maps area[r][c] to src[4 - r][4 - c], which pushes the shape into the
            // bottom-right corner. idx = (5 - height) * 5 + (5 - width) points at its top-left.
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    area[lp, lp2] = app.jewel_type_area[24 - lp * 5 - lp2];
                }
            }

            for (lp = 0; lp < app.jewel_type_sizex; lp++)
            {
                if (area[5 - app.jewel_type_sizey, 5 - app.jewel_type_sizex + lp] != 0)
                {
                    app.jewel_type_base_x = (short)lp;
                    break;
                }
            }

            app.jewel_type_idx = (byte)((5 - app.jewel_type_sizey) * 5 + (5 - app.jewel_type_sizex));
        }
        // 左に９０度
        else if (rotate_no == 3)
        {
            // An anticlockwise turn maps area[r][c] to src[c][4 - r]. The shape lands in the
            // bottom-left corner, so idx = (5 - height) * 5 once the sizes are swapped.
            for (lp = 0; lp < 5; lp++)
            {
                for (lp2 = 0; lp2 < 5; lp2++)
                {
                    area[lp, lp2] = app.jewel_type_area[lp2 * 5 + (4 - lp)];
                }
            }

            lp = app.jewel_type_sizex;
            app.jewel_type_sizex = app.jewel_type_sizey;
            app.jewel_type_sizey = (short)lp;

            for (lp = 0; lp < app.jewel_type_sizex; lp++)
            {
                if (area[5 - app.jewel_type_sizey, lp] != 0)
                {
                    app.jewel_type_base_x = (short)lp;
                    break;
                }
            }

            app.jewel_type_idx = (byte)((5 - app.jewel_type_sizey) * 5);
        }

        // 変形を適用
        for (lp = 0; lp < 5; lp++)
        {
            // The rotated buffer replaces the working shape. Rotation 0 returned early and never
            // reaches this point.
            for (lp2 = 0; lp2 < 5; lp2++)
            {
                app.jewel_type_area[lp * 5 + lp2] = area[lp, lp2];
            }
        }
    }

    /* 宝石が防具に収まる向きをチェック */
    private int jewel_set_chk(GameLib app, int jewel_no)
    {
        int lp;
        int res = 0;

        // Returns a bitmask of the rotations whose bounding box fits the armour's size. For
        // example, a 3x1 jewel on armour 2 wide and 3 tall fits only at rotations 1 and 3, giving
        // 2 + 8 = 10. The shape state is left at rotation 3 afterwards.
        for (lp = 0; lp < 4; lp++)
        {
            jewel_type_area_set(
                app,
                jewel_no,
                lp
            );

            if (app.jewel_type_sizex <= app.hurts_size_x && app.jewel_type_sizey <= app.hurts_size_y)
            {
                res |= 1 << (lp & 31);
            }
        }

        return res;
    }

    /* 準備装備リストセット 0-作成 1-更新 */
    private void jewel_soubi_list_set(GameLib app, int chr, int mode)
    {
        int lp, lp2, up, up2;
        // Mode 0 copies the character's non-empty equipped entries into the front of
        // shop_item_list. Each slot is cleared before the copy, and the copy index never passes
        // the read index, so no entry is lost. The cursor and scroll position are then reset.
        if (mode == 0)
        {
            app.mnuMax = 0;

            for (lp = 0; lp < KEY_DIR_0; lp++)
            {
                app.shop_item_list[lp] = -1;
                if (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] != -1)
                {
                    app.shop_item_list[app.mnuMax++] = app.scr_hensu[jewel_equ_idx_tbl[chr] + lp];
                }
            }

            // オプションのスクロール位置初期化
            app.menu_csr = 0;
            app.menu_idx_start = 0;
        }
        else
        {
            // Mode 1 compacts the list in place, in the same swap-forward way as set_hurts, and
            // counts the non-empty entries into up2. That count becomes the new mnuMax.
            up2 = 0;
            for (lp = 0; lp < app.mnuMax; lp++)
            {
                if (app.shop_item_list[lp] == -1)
                {
                    for (lp2 = lp + 1; lp2 < app.mnuMax; lp2++)
                    {
                        if (app.shop_item_list[lp2] != -1)
                        {
                            up = app.shop_item_list[lp];
                            app.shop_item_list[lp] = app.shop_item_list[lp2];
                            app.shop_item_list[lp2] = (short)up;
                            up2++;
                            break;
                        }
                    }
                }
                else
                {
                    up2++;
                }
            }

            app.mnuMax = (short)up2;

            // オプションのスクロール位置調整
            if (app.mnuMax < 4)
            {
                // With fewer than four entries there is no scrolling, and the cursor only steps
                // back if it now points one past the end.
                if (app.menu_csr > 0 && app.menu_csr == app.mnuMax)
                {
                    app.menu_csr--;
                }
            }
            else if (app.menu_idx_start + 4 >= app.mnuMax)
            {
                // When the four-row window runs past the shortened end, the window and the cursor
                // both step back one row. For example, with mnuMax 5 and start 2, 2 + 4 = 6 is not
                // 5, so the start becomes 1.
                if (app.menu_idx_start + 4 != app.mnuMax)
                {
                    app.menu_idx_start--;
                    app.menu_csr--;
                }

                if (app.menu_csr > 0 && app.menu_csr >= app.mnuMax)
                {
                    app.menu_csr--;
                }
            }
        }
    }

    /* ジュエルリストリセット */
    private void jewel_list_reset(GameLib app)
    {
        // Rebuilds the held-jewel list from the 115 item indices starting at 264, keeping those
        // with a positive scr_flg entry at offset 590. Entries are stored as jewel numbers (index
        // minus 264). The cursor is then pulled back inside a five-row window in the same way as
        // the equipped list.
        app.have_item_list_max = 0;
        for (int lp = 264; lp < 264 + 115; lp++)
        {
            if (app.scr_flg[590 + lp] > 0)
            {
                app.have_item_list[app.have_item_list_max++] = (short)(lp - 264);
            }
        }

        // スクロール位置調整
        if (app.have_item_list_max < 5)
        {
            if (app.itemIdx > 0 && app.itemIdx == app.have_item_list_max)
            {
                app.itemIdx--;
            }
        }
        else if (app.itemIdxSta + 5 >= app.have_item_list_max)
        {
            if (app.itemIdxSta + 5 != app.have_item_list_max)
            {
                app.itemIdxSta--;
                app.itemIdx--;
            }

            if (app.itemIdx > 0 && app.itemIdx >= app.have_item_list_max)
            {
                app.itemIdx--;
            }
        }
    }

    /* ジュエルリストを作る */
    private void jewel_list_set(GameLib app, int chr)
    {
        // Builds the held list from scratch with the cursor at the top, then rebuilds the equipped
        // list for chr in create mode.
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;

        for (int lp = 264; lp < 264 + 115; lp++)
        {
            if (app.scr_flg[590 + lp] > 0)
            {
                app.have_item_list[app.have_item_list_max++] = (short)(lp - 264);
            }
        }

        jewel_soubi_list_set(
            app,
            chr,
            0
        );
    }

    /* 冒険者に装備されている宝石の数を数える */
    private int get_equ_jewel_num(GameLib app, int chr)
    {
        // Counts equipped jewels by stopping at the first empty slot. The count is only right
        // while the list stays packed at the front, which the compaction in set_hurts preserves.
        int lp = 0;
        for (; lp < KEY_DIR_0; lp++)
        {
            if (app.scr_hensu[jewel_equ_idx_tbl[chr] + lp] == -1)
            {
                break;
            }
        }

        return lp;
    }

    /* ジュエルカーソル操作 0-装備一覧 1-所持一覧 */
    private void jewel_csr_ctrl(GameLib app, int dsp_max, int max, int mode)
    {
        // Moves the cursor through item_csr_move_sub, which works on a two-element buffer of
        // (cursor, first visible row). Mode 0 copies the equipped list's pair in and out of that
        // buffer, and any other mode copies the held list's pair.
        int[] buff = new int[2];

        app.item_csr_mode = 0;

        if (mode == 0)
        {
            buff[0] = app.menu_csr;
            buff[1] = app.menu_idx_start;
            item_csr_move_sub(app, buff, dsp_max, max, 1);
            app.menu_csr = buff[0];
            app.menu_idx_start = buff[1];
        }
        else
        {
            buff[0] = app.itemIdx;
            buff[1] = app.itemIdxSta;
            item_csr_move_sub(app, buff, dsp_max, max, 1);
            app.itemIdx = buff[0];
            app.itemIdxSta = buff[1];
        }
    }
}
