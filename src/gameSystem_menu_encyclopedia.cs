/*
 * Runs the monster guide screen and the system menu, plus three jewel helpers for a character's
 * equipment. The jewel helpers check whether a jewel fits the equipped part, find which equipped
 * jewel covers a grid cell on a five-cell-wide grid, and add or remove a jewel's effect. The guide
 * builds its row list in menu_zukan_init and registers menu_zukan_ctrl, menu_zukan_draw and
 * menu_zukan_ret through add_menu; those three then share app.itemIdx, app.itemIdxSta,
 * app.have_item_list, the per-row flags in app.shop_price_list and app.genCnt. In the guide,
 * genCnt counts down the frames until the selected monster model loads. menu_sys_ctrl reuses
 * genCnt as a yes/no dialog flag and opens the guide and the other sub-menus by calling their init
 * methods.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns 1 when the jewel does not fit the part, in either orientation, and 0 when it does.
    /// The jewel size comes from jewel_type_tbl, indexed by bits 8-15 of column 3 of its item row.
    /// The part size stays 0x0 when scr_hensu[546 + chr] is below 257, so then any jewel of nonzero
    /// size fails. Example: a 3x2 part and a 2x3 jewel fail the straight test (2 &lt; 3) but pass
    /// rotated (3 &gt;= 3, 2 &gt;= 2), so the result is 0.
    /// </summary>
    private int jewel_size_chk(GameLib app, int chr, int jewel_sel_no)
    {
        int partsWidth = 0;
        int partsHeight = 0;
        int notFit = 0;
        int jewelWidth = jewel_type_tbl[item_dat_tbl[jewel_sel_no][3] >> 8 & 255][0];
        int jewelHeight = jewel_type_tbl[item_dat_tbl[jewel_sel_no][3] >> 8 & 255][1];
        if (app.scr_hensu[546 + chr] >= 257)
        {
            int partsType = item_dat_tbl[app.scr_hensu[546 + chr]][1];
            partsWidth = hurts_type_size_tbl[partsType, 0];
            partsHeight = hurts_type_size_tbl[partsType, 1];
        }
        // The rotated test runs only when the straight test fails. notFit is set only when both
        // orientations are too big. Example: a 4x1 jewel in a 3x2 part fails straight (3 < 4) and
        // fails rotated (2 < 4), so the result is 1.
        if (partsWidth < jewelWidth || partsHeight < jewelHeight)
        {
            if (partsWidth < jewelHeight || partsHeight < jewelWidth)
            {
                notFit = 1;
            }
        }
        return notFit;
    }

    /// <summary>
    /// Returns the slot index of the equipped jewel that covers grid cell sel_pos, or -1 when no
    /// jewel covers it. Each slot value packs the top-left cell in bits 0-5 and the type in bits
    /// 6-12. It also holds a 3-bit field at shift KEY_DIR_1, which is passed minus one to
    /// jewel_type_area_set. A value of -1 marks an empty slot.
    /// </summary>
    private int get_idx_equ_jewel(GameLib app, int chr, int sel_pos)
    {
        int found = -1;
        for (int slot = 0; slot < KEY_DIR_0; slot++)
        {
            if (app.scr_hensu[jewel_equ_idx_tbl[chr] + slot] != -1)
            {
                int jewelType = app.scr_hensu[jewel_equ_idx_tbl[chr] + slot] >> 6 & 127;
                int jewelPos = app.scr_hensu[jewel_equ_idx_tbl[chr] + slot] & 63;
                // This call fills app.jewel_type_sizex, jewel_type_sizey, jewel_type_area and
                // jewel_type_idx for this jewel, so it must run before the loops below read them.
                jewel_type_area_set(app, jewelType, (app.scr_hensu[jewel_equ_idx_tbl[chr] + slot] >> KEY_DIR_1 & 7) - 1);
                int width = app.jewel_type_sizex;
                int height = app.jewel_type_sizey;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Cells are numbered row * 5 + column. Example: a jewel whose top-left
                        // cell is 7 covers cell 14 when its mask has a nonzero entry at y=1, x=2
                        // (7 + 5 + 2 = 14).
                        if (app.jewel_type_area[app.jewel_type_idx + y * 5 + x] != 0 && sel_pos == jewelPos + y * 5 + x)
                        {
                            found = slot;
                            // Setting y to height and slot to KEY_DIR_0, then breaking, exits all
                            // three loops at once, so the first matching slot wins.
                            y = height;
                            slot = KEY_DIR_0;
                            break;
                        }
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Applies a jewel's effect to character chr when mode is 0 and takes it back when mode is
    /// nonzero. The first column of the jewel's jewel_efe_tbl row selects how the rest of the row
    /// is read. Callers must pass a matching remove for every apply, because case 1 undoes an apply
    /// only by adding the negated amounts.
    /// </summary>
    private void jewel_efe_set(GameLib app, int chr, int jewel_sel_no, int mode)
    {
        int idx = 1;
        // These three tables are parallel, indexed by the effect type 0-2. The type variable is
        // stored with stride chr * 4, and the value variable with stride chr.
        int[] typeHensuTbl = new int[] { 865, 866, 867 };
        int[] valueHensuTbl = new int[] { 466, 474, 482 };
        // Each row lists the two item numbers that give the same effect type. Their jewel_efe_tbl
        // rows sit at item - 264.
        int[,] pairJewelTbl = new int[,] { { 276, 277 }, { 278, 279 }, { 280, 281 } };
        int type;
        int value;
        switch (jewel_efe_tbl[jewel_sel_no][0])
        {
            case 0:
                type = jewel_efe_tbl[jewel_sel_no][idx];
                value = jewel_efe_tbl[jewel_sel_no][idx + 1];
                if (mode == 0)
                {
                    // Applying never stacks. An unset type (-1) takes this jewel's type and value.
                    // If the type is already set, the stored value is raised only when this
                    // jewel's value is higher, so the maximum is kept.
                    if (app.scr_hensu[typeHensuTbl[type] + chr * 4] == -1)
                    {
                        app.scr_hensu[typeHensuTbl[type] + chr * 4] = (short)type;
                        app.scr_hensu[valueHensuTbl[type] + chr] = (short)value;
                    }
                    else if (app.scr_hensu[valueHensuTbl[type] + chr] < value)
                    {
                        app.scr_hensu[valueHensuTbl[type] + chr] = (short)value;
                    }
                }
                else
                {
                    // Removing recomputes the value from the jewels still equipped. The second
                    // item of the pair takes priority over the first. Example: for type 1, if item
                    // 279 is still set, the value becomes jewel_efe_tbl[15][2]. If neither 278 nor
                    // 279 is set, the type goes back to -1 and the value to 0.
                    int firstSet = chk_jewel_set(app, chr, pairJewelTbl[type, 0], 0);
                    int secondSet = chk_jewel_set(app, chr, pairJewelTbl[type, 1], 0);
                    if (secondSet > 0)
                    {
                        value = jewel_efe_tbl[pairJewelTbl[type, 1] - 264][2];
                    }
                    else if (firstSet > 0)
                    {
                        value = jewel_efe_tbl[pairJewelTbl[type, 0] - 264][2];
                    }
                    if (firstSet == 0 && secondSet == 0)
                    {
                        app.scr_hensu[typeHensuTbl[type] + chr * 4] = -1;
                        app.scr_hensu[valueHensuTbl[type] + chr] = 0;
                    }
                    else
                    {
                        app.scr_hensu[valueHensuTbl[type] + chr] = (short)value;
                    }
                }
                break;
            case 1:
                // Reads (stat, amount) pairs from column 1 to the end of the row. The amounts are
                // negated on mode 1, so a removal cancels the earlier apply through stat_add_set.
                for (; idx < jewel_efe_tbl[jewel_sel_no].Length; idx += 2)
                {
                    value = jewel_efe_tbl[jewel_sel_no][idx + 1];
                    if (mode == 1)
                    {
                        value *= -1;
                    }
                    stat_add_set(app, chr, jewel_efe_tbl[jewel_sel_no][idx], value, 1);
                }
                break;
            case 2:
                break;
            case 3:
                // Effect kind 3 calls all_stat_add the same way for apply and remove. Kind 2 has
                // no effect here.
                all_stat_add(app, chr, 0);
                break;
        }
    }

    /// <summary>
    /// Builds the guide's row list from the language's order table and opens the menu. The scr_flg
    /// bit area at 1202 (length 100) holds two bits per monster id: bit id*2 gates whether the
    /// monster is shown, and bit id*2+1 is set by menu_zukan_ctrl once the row has been viewed.
    /// </summary>
    private void menu_zukan_init(GameLib app)
    {
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.have_item_list_max = 0;
        app.genCnt = 0;
        int i;
        for (i = 0; i < 6; i++)
        {
            // All six group entries are cleared. menu_zukan_ctrl later fills only entry 0 before
            // calling monster_set.
            app.now_monster_group_tbl[i] = -1;
        }
        int count;
        if (japan)
        {
            count = mon_zukan_narabi_tbl.Length;
            for (i = 0; i < count; i++)
            {
                // When the count of item 433 is zero, the list stops at the -13 entry, so every
                // row from that point on is left out. menu_zukan_ctrl drops the last section head
                // in the same case, so its jumps stay inside the shorter list.
                if (mon_zukan_narabi_tbl[i] == -13 && get_have_item_num(app, 433, 0) == 0)
                {
                    break;
                }
                // Each row starts as -1 with flag 0. A non-negative monster id replaces the -1
                // only when its gating bit is set, so monsters whose bit is clear remain -1 rows.
                // Entries below -1 are copied whatever the bits say.
                app.have_item_list[app.have_item_list_max] = -1;
                app.shop_price_list[app.have_item_list_max] = 0;
                if (mon_zukan_narabi_tbl[i] < -1 || byte_bit_get(app, app.scr_flg, 1202, 100, mon_zukan_narabi_tbl[i] << 1) != 0)
                {
                    app.have_item_list[app.have_item_list_max] = mon_zukan_narabi_tbl[i];
                    if (mon_zukan_narabi_tbl[i] > -1)
                    {
                        app.menu_one_page_data[app.have_item_list_max] = monster_name_tbl[mon_zukan_narabi_tbl[i]];
                        // shop_price_list is used here as a per-row marker. It is 1 when the
                        // monster is listed but its viewed bit is still clear.
                        if (byte_bit_get(app, app.scr_flg, 1202, 100, (mon_zukan_narabi_tbl[i] << 1) + 1) == 0)
                        {
                            app.shop_price_list[app.have_item_list_max] = 1;
                        }
                    }
                }
                app.have_item_list_max++;
            }
        }
        else
        {
            count = e_mon_zukan_narabi_tbl.Length;
            for (i = 0; i < count; i++)
            {
                // Same build as the branch above, using the e_ tables and the -26 entry as the
                // cut-off.
                if (e_mon_zukan_narabi_tbl[i] == -26 && get_have_item_num(app, 433, 0) == 0)
                {
                    break;
                }
                app.have_item_list[app.have_item_list_max] = -1;
                app.shop_price_list[app.have_item_list_max] = 0;
                if (e_mon_zukan_narabi_tbl[i] < -1 || byte_bit_get(app, app.scr_flg, 1202, 100, e_mon_zukan_narabi_tbl[i] << 1) != 0)
                {
                    app.have_item_list[app.have_item_list_max] = e_mon_zukan_narabi_tbl[i];
                    if (e_mon_zukan_narabi_tbl[i] > -1)
                    {
                        app.menu_one_page_data[app.have_item_list_max] = e_monster_name_tbl[e_mon_zukan_narabi_tbl[i]];
                        if (byte_bit_get(app, app.scr_flg, 1202, 100, (e_mon_zukan_narabi_tbl[i] << 1) + 1) == 0)
                        {
                            app.shop_price_list[app.have_item_list_max] = 1;
                        }
                    }
                }
                app.have_item_list_max++;
            }
        }
        app.sftKeyChg2 = KEY_DIR_14;
        // Sets up dragging for the list with 5 rows per page. The row size 373x61 matches what
        // item_list_draw is given in menu_zukan_draw.
        drag_button_init(0, 1, 373, 61, app.have_item_list_max, 5, 1, app.itemIdxSta);
        app.sub_cock_draw_cancel_flg = 1;
        // The camera starts from row 0 of zukan_cam_tbl. Once a model has loaded, menu_zukan_ctrl
        // overwrites only x and y.
        app._cam = new Vector3(zukan_cam_tbl[0, 0], zukan_cam_tbl[0, 1], zukan_cam_tbl[0, 2]);
        app._rot = Quaternion.Euler(zukan_cam_tbl[0, 3], zukan_cam_tbl[0, 4], zukan_cam_tbl[0, 5]);
        app.field_of_view = zukan_cam_tbl[0, 6];
        add_menu(new Delegate(menu_zukan_ctrl), new Delegate(menu_zukan_draw), new Delegate(menu_zukan_ret));
    }

    /// <summary>
    /// Handles input for the guide each frame. While a screen effect runs (efe_draw_flg nonzero),
    /// it only advances the effect and clears the flag once bit 128 shows the effect has ended.
    /// </summary>
    private void menu_zukan_ctrl(GameLib app)
    {
        if (app.efe_draw_flg == 0)
        {
            if ((app.joyTrg & _KEY_DIR_7) != 0L)
            {
                // The jump is allowed only on a listed monster whose gating bit is set and whose
                // location column (index 3) is not -1. monster_dat_tbl[0] holds the monster loaded
                // by monster_set when the cursor last moved.
                if (app.have_item_list[app.itemIdx] > -1 && byte_bit_get(app, app.scr_flg, 1202, 100, app.have_item_list[app.itemIdx] << 1) != 0 && app.monster_dat_tbl[0][3] != -1)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    efe_set(app, 14, 5, 0, 0, 0);
                    app.efe_end_next_pha = KEY_DIR_28;
                    app.bk_gamPha = app.gamPha;
                    // zukan_jump_flg is 1 when column 2 of the location's seisoku_point_tbl row is
                    // zero, and 2 otherwise. The effect then ends into phase KEY_DIR_28, with the
                    // current phase saved in bk_gamPha.
                    if (seisoku_point_tbl[app.monster_dat_tbl[0][3], 2] == 0)
                    {
                        app.zukan_jump_flg = 1;
                    }
                    else
                    {
                        app.zukan_jump_flg = 2;
                    }
                    app.genFlg = 0;
                }
            }
            else
            {
                int i;
                int count;
                if ((app.joyTrg & 512L) != 0L)
                {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    zukan_mon_img_del(app, 0);
                    if (japan)
                    {
                        // Jumps to the next section head, which is the first entry in
                        // mon_zukan_atama_tbl greater than itemIdx, and wraps to the first head
                        // past the last one. Example: with heads {0, 20, 45} and itemIdx 22, the
                        // cursor goes to 45. From 50 nothing is greater, so i equals count and the
                        // cursor wraps to 0.
                        count = mon_zukan_atama_tbl.Length;
                        if (get_have_item_num(app, 433, 0) == 0)
                        {
                            count--;
                        }
                        for (i = 0; i < count; i++)
                        {
                            if (app.itemIdx < mon_zukan_atama_tbl[i])
                            {
                                break;
                            }
                        }
                        if (i == count)
                        {
                            i = 0;
                        }
                        app.itemIdx = mon_zukan_atama_tbl[i];
                        app.itemIdxSta = app.itemIdx;
                    }
                    else
                    {
                        count = e_mon_zukan_atama_tbl.Length;
                        if (get_have_item_num(app, 433, 0) == 0)
                        {
                            count--;
                        }
                        for (i = 0; i < count; i++)
                        {
                            if (app.itemIdx < e_mon_zukan_atama_tbl[i])
                            {
                                break;
                            }
                        }
                        if (i == count)
                        {
                            i = 0;
                        }
                        app.itemIdx = e_mon_zukan_atama_tbl[i];
                        app.itemIdxSta = app.itemIdx;
                    }
                    // Keeps a full page of 5 rows inside the list. Example: with 48 rows, a start
                    // of 45 is pulled back to 43.
                    if (app.itemIdxSta + 5 > app.have_item_list_max)
                    {
                        app.itemIdxSta = app.have_item_list_max - 5;
                    }
                    drag_button_idx_chk(0, app.itemIdxSta);
                    app.not_flip_cnt = 1;
                }
                else
                {
                    int prevIdx = app.itemIdx;
                    if ((app.joy & _KEY_DIR_ANA_ALL3) != 0L && drag_button_stat_chk(0) == 0)
                    {
                        // Analog scrolling moves the page start and keeps the cursor at the same
                        // offset within the page. item_list_ctrl is used instead when the stick is
                        // idle or a drag is under way.
                        int offset = app.itemIdx - app.itemIdxSta;
                        analog_item_start_idx_move(app, 2, 128, 301, 76, 0, app.have_item_list_max, 5, 1, ref app.itemIdxSta);
                        app.itemIdx = app.itemIdxSta + offset;
                        drag_button_idx_chk(0, app.itemIdxSta);
                    }
                    else
                    {
                        app.itemIdx = item_list_ctrl(app, app.itemIdx, app.itemIdxSta, 0, 5, 0);
                    }
                    // Paging with item_csr_ctrl is tried only when the row input did not move the
                    // cursor and no drag is active. This keeps one frame from moving the cursor
                    // twice.
                    if (prevIdx == app.itemIdx && drag_button_stat_chk(0) == 0)
                    {
                        item_csr_ctrl(app, 5, app.have_item_list_max, 1);
                        drag_button_idx_chk(0, app.itemIdxSta);
                    }
                    if (prevIdx != app.itemIdx)
                    {
                        // Every cursor change drops the shown model. A monster row loads its data
                        // through monster_set and restarts a 5-frame countdown. The row's viewed
                        // bit is set here, so its marker is gone the next time the list is built.
                        zukan_mon_img_del(app, 0);
                        if (app.have_item_list[app.itemIdx] > -1)
                        {
                            app.now_monster_group_tbl[0] = app.have_item_list[app.itemIdx];
                            monster_set(app, -1);
                            app.genCnt = 5;
                            if (byte_bit_get(app, app.scr_flg, 1202, 100, (app.have_item_list[app.itemIdx] << 1) + 1) == 0)
                            {
                                byte_bit_set(app, app.scr_flg, 1202, 100, (app.have_item_list[app.itemIdx] << 1) + 1, 1);
                            }
                        }
                        else
                        {
                            app.genCnt = 0;
                        }
                    }
                    // The model is loaded only after genCnt reaches 0. Because any cursor change
                    // resets the count to 5, the model loads only once the cursor has stayed on a
                    // row for five frames.
                    if (app.genCnt != 0)
                    {
                        app.genCnt--;
                        if (app.genCnt == 0)
                        {
                            zukan_mon_img_get(app, app.monster_dat_tbl[0][0], 0);
                            // The low byte of the model number selects the row in
                            // zukan_mon_cam_tbl. The x position is then moved left by a fixed
                            // amount when screen_type is 1 or 2.
                            int camIdx = app.monster_dat_tbl[0][0] >= 0 ? app.monster_dat_tbl[0][0] & 255 : -1;
                            app._cam.x = zukan_mon_cam_tbl[camIdx, 0];
                            app._cam.y = zukan_mon_cam_tbl[camIdx, 1];
                            if (screen_type == 2)
                            {
                                app._cam.x -= 0.43f;
                            }
                            else if (screen_type == 1)
                            {
                                app._cam.x -= 0.14f;
                            }
                            // Monsters with the SYS_KEY_BUTTON_MOVE_END bit in column KEY_DIR_9,
                            // or group ids 156 to 161, play animation 1 of emy_anime_name_tbl on
                            // object 8. Animation 0 is set to follow when it ends.
                            if ((app.monster_dat_tbl[0][KEY_DIR_9] & SYS_KEY_BUTTON_MOVE_END) != 0 || app.now_monster_group_tbl[0] >= 156 && app.now_monster_group_tbl[0] < 162)
                            {
                                btl_obj_animation_req(8, emy_anime_name_tbl[1], 0f, 0);
                                obj_ani_end_set(app, 8, emy_anime_name_tbl[0]);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 128) != 0)
            {
                app.efe_draw_flg = 0;
            }
        }
    }

    /// <summary>
    /// Draws the guide. The 3D model is drawn only when the row is a monster and the load countdown
    /// has ended, with a loading text in its place until then. Known monsters get their full
    /// details, rows still set to -1 get placeholders, and rows below -1 get neither a number nor
    /// any details.
    /// </summary>
    private void menu_zukan_draw(GameLib app)
    {
        int baseX = 0;
        int baseY = 468;
        string text = string.Empty;
        int offsetX = 0;
        __setColor(app, 16777215);
        if (app.have_item_list[app.itemIdx] > -1)
        {
            if (app.genCnt == 0)
            {
                draw3d_start(0, 0, 960, 640);
                draw3d_camera2(app._cam, app._rot, app._up, app.field_of_view);
                // Object slot 8 is where zukan_mon_img_get loads the model with idx 0, so an empty
                // slot just skips the render.
                if (GSYS.cobj_data_obj[8] != null)
                {
                    g3d_req(GSYS.cobj_data_obj[8]);
                }
                draw3d_end();
            }
            else
            {
                __setColor(app, 16777215);
                drawStringCenter("Now loading...", 231 - screen_ofx / 2, 247);
            }
        }
        name_window_draw(app, 209, 0, 542, KEY_DIR_ANA_ALL2);
        __setColor(app, 16777215);
        if (japan)
        {
            _drawString("図鑑", 243, KEY_DIR_0);
        }
        else
        {
            _drawString("Monster Guide", 243, KEY_DIR_0);
        }
        window_draw(app, -screen_ofx, 468, screen_width, 172, 8);
        menu_line_draw(app, -screen_ofx, 70, screen_width);
        __setColor(app, 16777215);
        // The number is shown for monster rows and -1 rows. zukan_no_get turns the row index into
        // that number.
        if (app.have_item_list[app.itemIdx] >= -1)
        {
            if (japan)
            {
                text = string.Format("No.{0}", zukan_no_get(app, app.itemIdx));
            }
            else
            {
                text = string.Format("No. {0}", zukan_no_get(app, app.itemIdx));
            }
            _drawString(text, baseX + KEY_DIR_24, baseY + KEY_DIR_12);
        }
        if (app.have_item_list[app.itemIdx] > -1 && byte_bit_get(app, app.scr_flg, 1202, 100, app.have_item_list[app.itemIdx] << 1) != 0)
        {
            // Shown HP is the base value in column 7, multiplied by 100 for ids below KEY_DIR_18
            // and by 10 when bit 1 of column KEY_DIR_9 is set. It is then scaled by the rate
            // table, indexed by scr_flg[140].
            int hp = app.monster_dat_tbl[0][7];
            if (app.have_item_list[app.itemIdx] < KEY_DIR_18)
            {
                hp *= 100;
            }
            if ((app.monster_dat_tbl[0][KEY_DIR_9] & 1) != 0)
            {
                hp *= 10;
            }
            int[] difficultyRateTbl = new int[] { 60, 100, 150, 200 };
            int rate = 100;
            // rate works out to the table entry itself. Example: base 50 with both multipliers
            // gives 50000, and scr_flg[140] = 0 scales it by 60 to 30000. Index 1 leaves the value
            // unchanged.
            rate = rate * difficultyRateTbl[app.scr_flg[140]] / 100;
            hp = hp * rate / 100;
            if (japan)
            {
                text = string.Format("属性：{0}", zukan_zoku_name_tbl[app.monster_dat_tbl[0][14]]);
            }
            else
            {
                text = string.Format("Elemental: {0}", e_zukan_zoku_name_tbl[app.monster_dat_tbl[0][14]]);
            }
            _drawString(text, baseX + 132, baseY + KEY_DIR_12);
            if (japan)
            {
                _drawString("HP：", baseX + 300, baseY + KEY_DIR_12);
            }
            else
            {
                // In English, the HP, EXP and gold labels and values all move right by KEY_DIR_28.
                offsetX = KEY_DIR_28;
                _drawString("HP: ", baseX + 300 + offsetX, baseY + KEY_DIR_12);
            }
            // A computed HP of 0 is shown as the infinity sign rather than a number.
            if (hp == 0)
            {
                _drawString("∞", baseX + 390 + offsetX, baseY + KEY_DIR_12);
            }
            else
            {
                draw_kazu_str(app, hp, 1, baseX + 350 + offsetX + 88, baseY + KEY_DIR_12);
            }
            int exp = 0;
            int gold = 0;
            // The * 100 / 100 steps leave the values unchanged. Bit 2048 of column KEY_DIR_9
            // multiplies EXP and gold by 10. scr_flg[140] = 2 then adds half again, and 3 doubles
            // them. Example: EXP 30 with the bit set gives 300, which becomes 600 at setting 3.
            if ((app.monster_dat_tbl[0][KEY_DIR_9] & 2048) != 0)
            {
                exp = app.monster_dat_tbl[0][KEY_DIR_3] * 100 / 100 * 10;
                gold += app.monster_dat_tbl[0][KEY_DIR_4] * 100 / 100 * 10;
            }
            else
            {
                exp = app.monster_dat_tbl[0][KEY_DIR_3] * 100 / 100;
                gold += app.monster_dat_tbl[0][KEY_DIR_4] * 100 / 100;
            }
            if (app.scr_flg[140] == 2)
            {
                exp = exp * 150 / 100;
                gold = gold * 150 / 100;
            }
            else if (app.scr_flg[140] == 3)
            {
                exp += exp;
                gold += gold;
            }
            if (japan)
            {
                _drawString("EXP：", baseX + 470, baseY + KEY_DIR_12);
            }
            else
            {
                _drawString("Exp: ", baseX + 470 + offsetX, baseY + KEY_DIR_12);
            }
            draw_kazu_str(app, exp, 1, baseX + 535 + offsetX + 88, baseY + KEY_DIR_12);
            if (japan)
            {
                _drawString("GOLD：", baseX + 655, baseY + KEY_DIR_12);
            }
            else
            {
                _drawString("Gold: ", baseX + 655 + offsetX, baseY + KEY_DIR_12);
            }
            draw_kazu_str(app, gold, 1, baseX + 740 + offsetX + 88, baseY + KEY_DIR_12);
            if (japan)
            {
                _drawString("出現場所名：", baseX + 564 - KEY_DIR_14, baseY + 58);
            }
            else
            {
                _drawString("Location: ", baseX + 564 - KEY_DIR_14, baseY + 58);
                // After this, offsetX moves only the English location value, which is shifted 30
                // to the left.
                offsetX = -30;
            }
            if (app.monster_dat_tbl[0][3] == -1)
            {
                if (japan)
                {
                    _drawString("不明", baseX + 708 - KEY_DIR_14, baseY + 58);
                }
                else
                {
                    _drawString("Unknown", baseX + 708 - KEY_DIR_14 + offsetX, baseY + 58);
                }
            }
            else if (japan)
            {
                _drawString(seisoku_point_name[app.monster_dat_tbl[0][3]], baseX + 708 - KEY_DIR_14, baseY + 58);
            }
            else
            {
                _drawString(e_seisoku_point_name[app.monster_dat_tbl[0][3]], baseX + 708 - KEY_DIR_14 + offsetX, baseY + 58);
            }
            if (japan)
            {
                _drawString("ドロップアイテム", baseX + KEY_DIR_24, baseY + 58);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58);
            }
            else
            {
                _drawString("Items", baseX + KEY_DIR_24, baseY + 58);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58);
            }
            // Columns KEY_DIR_5, KEY_DIR_6 and 4 hold item numbers for the three drop lines. A
            // value of -1 shows the text for none.
            if (app.monster_dat_tbl[0][KEY_DIR_5] == -1)
            {
                if (japan)
                {
                    _drawString("なし", baseX + 300, baseY + 58);
                }
                else
                {
                    _drawString("None", baseX + 300, baseY + 58);
                }
            }
            else if (japan)
            {
                _drawString(item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_5]], baseX + 300, baseY + 58);
            }
            else
            {
                _drawString(e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_5]], baseX + 300, baseY + 58);
            }
            if (japan)
            {
                _drawString("レアドロップアイテム", baseX + KEY_DIR_24, baseY + 58 + KEY_DIR_22);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58 + KEY_DIR_22);
            }
            else
            {
                _drawString("Rare items", baseX + KEY_DIR_24, baseY + 58 + KEY_DIR_22);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58 + KEY_DIR_22);
            }
            if (app.monster_dat_tbl[0][KEY_DIR_6] == -1)
            {
                if (japan)
                {
                    _drawString("なし", baseX + 300, baseY + 58 + KEY_DIR_22);
                }
                else
                {
                    _drawString("None", baseX + 300, baseY + 58 + KEY_DIR_22);
                }
            }
            else if (japan)
            {
                _drawString(item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_6]], baseX + 300, baseY + 58 + KEY_DIR_22);
            }
            else
            {
                _drawString(e_item_nam_tbl[app.monster_dat_tbl[0][KEY_DIR_6]], baseX + 300, baseY + 58 + KEY_DIR_22);
            }
            if (japan)
            {
                _drawString("ドロップジュエル", baseX + KEY_DIR_24, baseY + 58 + 68);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58 + 68);
            }
            else
            {
                _drawString("Jewels", baseX + KEY_DIR_24, baseY + 58 + 68);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58 + 68);
            }
            if (app.monster_dat_tbl[0][4] == -1)
            {
                if (japan)
                {
                    _drawString("なし", baseX + 300, baseY + 58 + 68);
                }
                else
                {
                    _drawString("None", baseX + 300, baseY + 58 + 68);
                }
            }
            else if (japan)
            {
                _drawString(item_nam_tbl[app.monster_dat_tbl[0][4]], baseX + 300, baseY + 58 + 68);
            }
            else
            {
                _drawString(e_item_nam_tbl[app.monster_dat_tbl[0][4]], baseX + 300, baseY + 58 + 68);
            }
            // The location button is drawn only when the location is known, which matches the
            // condition for the jump in menu_zukan_ctrl. sys_key_req registers the button's area
            // for key KEY_DIR_7.
            if (app.monster_dat_tbl[0][3] != -1)
            {
                draw_ptn(app, 272, baseX + 618, baseY + 90);
                __setColor(app, 16777215);
                setHutiColor(app, 0);
                if (japan)
                {
                    drawString_sub(app, "出現場所", baseX + 618 + 88, baseY + 90 + KEY_DIR_9, 5);
                }
                else
                {
                    drawString_sub(app, "Location", baseX + 618 + 88, baseY + 90 + KEY_DIR_9, 5);
                }
                sys_key_req(KEY_DIR_7, baseX + 618, baseY + 90, get_ptn_width(app, 272), get_ptn_height(app, 272), 1, 2);
                xplay_btn_act_req(KEY_DIR_17, 1);
            }
        }
        else if (app.have_item_list[app.itemIdx] >= -1)
        {
            if (japan)
            {
                _drawString("属性：--", baseX + 132, baseY + KEY_DIR_12);
                _drawString("HP：", baseX + 300, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 350 + 11, baseY + KEY_DIR_12);
                _drawString("EXP：", baseX + 470, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 535 + 11, baseY + KEY_DIR_12);
                _drawString("GOLD：", baseX + 655, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 740 + 11, baseY + KEY_DIR_12);
                _drawString("出現場所名：", baseX + 564 - KEY_DIR_14, baseY + 58);
                _drawString("？？？？？？？？？", baseX + 708 - KEY_DIR_14, baseY + 58);
                _drawString("ドロップアイテム", baseX + KEY_DIR_24, baseY + 58);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58);
                _drawString("？？？？？？？？？", baseX + 300, baseY + 58);
                _drawString("レアドロップアイテム", baseX + KEY_DIR_24, baseY + 58 + KEY_DIR_22);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58 + KEY_DIR_22);
                _drawString("？？？？？？？？？", baseX + 300, baseY + 58 + KEY_DIR_22);
                _drawString("ドロップジュエル", baseX + KEY_DIR_24, baseY + 58 + 68);
                _drawString("：", baseX + 300 - KEY_DIR_12, baseY + 58 + 68);
                _drawString("？？？？？？？？？", baseX + 300, baseY + 58 + 68);
            }
            else
            {
                _drawString("Elemental: --", baseX + 132, baseY + KEY_DIR_12);
                // The placeholder layout uses the same English offsets as the known-monster
                // branch, so the columns line up.
                offsetX = KEY_DIR_28;
                _drawString("HP: ", baseX + 300 + offsetX, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 350 + offsetX + 11, baseY + KEY_DIR_12);
                _drawString("Exp: ", baseX + 470 + offsetX, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 535 + offsetX + 11, baseY + KEY_DIR_12);
                _drawString("Gold: ", baseX + 655 + offsetX, baseY + KEY_DIR_12);
                _drawString("-------", baseX + 740 + offsetX + 11, baseY + KEY_DIR_12);
                _drawString("Location: ", baseX + 564 - KEY_DIR_14, baseY + 58);
                offsetX = -30;
                _drawString("???", baseX + 708 + offsetX - KEY_DIR_14, baseY + 58);
                _drawString("Items", baseX + KEY_DIR_24, baseY + 58);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58);
                _drawString("???", baseX + 300, baseY + 58);
                _drawString("Rare items", baseX + KEY_DIR_24, baseY + 58 + KEY_DIR_22);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58 + KEY_DIR_22);
                _drawString("???", baseX + 300, baseY + 58 + KEY_DIR_22);
                _drawString("Jewels", baseX + KEY_DIR_24, baseY + 58 + 68);
                _drawString(": ", baseX + 300 - KEY_DIR_12, baseY + 58 + 68);
                _drawString("???", baseX + 300, baseY + 58 + 68);
            }
        }
        drag_area_set(0, 471, KEY_DIR_27, 373, 480, 0, KEY_DIR_ANA_ALL, 5, 1, 373, 61, 0, 76);
        item_list_draw(app, 471, 89, 373, 61, 0, 76, app.have_item_list, app.menu_one_page_data, ref app.itemIdxSta, 5, app.have_item_list_max, 1, app.itemIdx, -1, 11, -1);
        // The scroll bar's range is (rows - 4) * 76, clamped at 0 for short lists. The thumb
        // position is the page start times the 76-pixel row pitch used by the list.
        int scrollRows = app.have_item_list_max - 4;
        if (scrollRows < 0)
        {
            scrollRows = 0;
        }
        draw_item_bar_analog(app, 922, 98, 361, scrollRows * 76, 76, app.itemIdxSta * 76);
    }

    /// <summary>
    /// Closes the guide only when no screen effect is running. While one runs, it sets
    /// menu_ret_snd_cancel_flg and leaves the menu open.
    /// </summary>
    private void menu_zukan_ret(GameLib app)
    {
        if (app.efe_draw_flg == 0)
        {
            app.genCnt = 0;
            app.sftKeyChg2 = 0;
            app.sub_cock_draw_cancel_flg = 0;
            // The loaded model and its texture are released here, so leaving the guide does not
            // keep slot 8 filled.
            zukan_mon_img_del(app, 0);
            kill_menu();
        }
        else
        {
            menu_ret_snd_cancel_flg = 1;
        }
    }

    /// <summary>
    /// Turns a row index into the shown number by taking away the section heads at or before it. i
    /// ends as the count of heads not greater than idx, and the result is idx - i + 1. Example:
    /// with heads {0, 20, 45}, row 22 gives i = 2 and returns 21.
    /// </summary>
    private int zukan_no_get(GameLib app, int idx)
    {
        int i;
        if (japan)
        {
            for (i = 0; i < mon_zukan_atama_tbl.Length; i++)
            {
                if (mon_zukan_atama_tbl[i] > idx)
                {
                    break;
                }
            }
        }
        else
        {
            for (i = 0; i < e_mon_zukan_atama_tbl.Length; i++)
            {
                if (e_mon_zukan_atama_tbl[i] > idx)
                {
                    break;
                }
            }
        }
        return idx - (i - 1);
    }

    /// <summary>
    /// Bits 0-7 of img_no and bits 8-15 are passed separately to btl_mon_fbx_road, with a negative
    /// img_no sending -1 as the first. The model goes into object slot 8 + idx and is scaled only
    /// if the load produced an object.
    /// </summary>
    private void zukan_mon_img_get(GameLib app, int img_no, int idx)
    {
        btl_mon_fbx_road(app, img_no >= 0 ? img_no & 255 : -1, img_no >> 8 & 255, idx, -2);
        if (GSYS.cobj_data_obj[8 + idx] != null)
        {
            M_postScale(8 + idx, 1.5f, 1.5f, 0.3f);
        }
    }

    private void zukan_mon_img_del(GameLib app, int idx)
    {
        // Object slot 8 + idx and texture slot 108 + idx pair with the slots used by
        // zukan_mon_img_get.
        deleteGameObjectRec(8 + idx);
        deleteTexRec(108 + idx);
        keep_read_tex_name_reset();
    }

    /// <summary>
    /// Opens the system menu. It saves the current phase and BGM number and clears genCnt, which
    /// menu_sys_ctrl uses as its yes/no dialog flag.
    /// </summary>
    private void menu_sys_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.selSys = 0;
        app.selGrp = 0;
        app.bk_gamPha = app.gamPha;
        app.bk_bgm = shared_data.bgm_no;
        app.genCnt = 0;
        // The cursor starts on option 1 instead of 0 when scr_flg[KEY_DIR_3] or scr_hensu[261] is
        // nonzero, or when btl_jump is 1.
        if (app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0 || app.btl_jump == 1)
        {
            app.selSys = 1;
        }
        sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
        if (japan)
        {
            app.menu_title = "システム";
        }
        else
        {
            app.menu_title = "System";
        }
        add_menu(new Delegate(menu_sys_ctrl), new Delegate(menu_sys_draw), new Delegate(menu_sys_ret));
    }

    /// <summary>
    /// Handles the system menu, where genCnt 0 means choosing an option and 1 means answering the
    /// yes/no dialog for option 2. touched turns a tap into a confirm in the same frame.
    /// </summary>
    private void menu_sys_ctrl(GameLib app)
    {
        int touched = 0;
        if (app.efe_draw_flg == 0)
        {
            int sel;
            // Touch keys are read only when none of the bits in 1225 are held. Mask 258048 covers
            // the option keys and mask 12288 the two dialog answers.
            if ((app.joyCnt & 1225L) == 0L)
            {
                if (app.genCnt == 0)
                {
                    if ((app.joyTrg & 258048L) != 0L)
                    {
                        sel = get_sc_key_idx(app.joyTrg & 258048L);
                        // Tapping a new option selects it. Outside touch mode it only plays the
                        // move sound, while in touch mode it also confirms at once. Tapping the
                        // option already selected always confirms.
                        if (app.selSys != sel)
                        {
                            app.selSys = sel;
                            sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_9, 1);
                            }
                            else
                            {
                                touched = 1;
                            }
                        }
                        else
                        {
                            touched = 1;
                        }
                    }
                }
                else if ((app.joyTrg & 12288L) != 0L)
                {
                    sel = get_sc_key_idx(app.joyTrg & 12288L);
                    if (app.selAsk != sel)
                    {
                        app.selAsk = sel;
                        if (touch_mode == 0)
                        {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        }
                        else
                        {
                            touched = 1;
                        }
                    }
                    else
                    {
                        touched = 1;
                    }
                }
            }
            if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touched != 0)
            {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (app.genCnt == 0)
                {
                    if (app.selSys != 2)
                    {
                        app.not_flip_cnt = 1;
                        // Selection indices 0-5 map to this table. Index 2 is null but never
                        // called, because option 2 goes to the dialog branch instead.
                        Delegate[] menuInitTbl = new Delegate[] { new Delegate(menu_save_init), new Delegate(menu_load_init), null, new Delegate(menu_rireki_init), new Delegate(menu_option_init), new Delegate(menu_zukan_init) };
                        menuInitTbl[app.selSys](app);
                    }
                    else
                    {
                        app.selAsk = 0;
                        app.genCnt = 1;
                    }
                }
                else if (app.selAsk == 0)
                {
                    efe_set(app, 14, 10, 0, 0, 0);
                }
                else
                {
                    app.genCnt = 0;
                }
            }
            else if (app.genCnt == 0)
            {
                sel = app.selSys;
                app.selSys = UpdateSelection(app);
                // When scr_flg[KEY_DIR_3] or scr_hensu[261] is set, landing on option 0 is
                // redirected using the previous option: from 1 it goes to 2, from 2 to 1, and from
                // 3 it stays on 3. From any other option it remains 0.
                if (app.selSys == 0)
                {
                    if (app.scr_flg[KEY_DIR_3] != 0 || app.scr_hensu[261] != 0)
                    {
                        if (sel == 1)
                        {
                            app.selSys = 2;
                        }
                        else if (sel == 2)
                        {
                            app.selSys = 1;
                        }
                        else if (sel == 3)
                        {
                            app.selSys = 3;
                        }
                        sel_ctrl_sub_init(app, 2, app.selSys, 6, 3, 1);
                    }
                }
            }
            else if ((app.joyCnt & 192L) != 0L)
            {
                // In the dialog, the held direction bits in 192 toggle selAsk between 0 and 1.
                app.selAsk = app.selAsk + 1 & 1;
                snd_req_sub(app, KEY_DIR_9, 1);
            }
        }
        else
        {
            disp_efe_ctrl(app);
            if ((app.efe_draw_flg & 128) != 0)
            {
                app.efe_draw_flg = 0;
                // When btl_jump and btl_shouhi_agp_num are both nonzero, that count is added to
                // kakin_hensu[0] and saved. The count is then zeroed, so it is added only once.
                if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
                {
                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                    app.btl_shouhi_agp_num = 0;
                }
                // Every menu is removed before the game phase is set to 5.
                kill_menu_ret_all(app);
                app.gamPha = 5;
            }
        }
    }
}
