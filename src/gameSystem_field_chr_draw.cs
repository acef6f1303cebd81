public partial class gameSystem {
    /// <summary>
    /// Shifts the point by the offset, maps the priority, clips the rectangle to the screen width
    /// and to app.draw_chr_line (not the full height), applies zoom, then queues a single sprite
    /// request. Priority mapping: below -10000 becomes -1, -1 passes through, 0 becomes the clipped
    /// y so the sprite sorts by screen row, and any other value gets 0x2400 added, e.g. 5 becomes
    /// 0x2405.
    /// </summary>
    private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom){
        x -= ofsx;
        y -= ofsy;
        int chkX, chkY;
        int draw_chr_line = app.draw_chr_line;
        if(pri < -10000){
            pri = -1;
        }else	if(pri != -1){
            if(pri == 0){
                pri = y;
            }else{
                pri += 0x2400;
            }
        }
        // Horizontal clip: a right overrun trims sizX, and a left overrun records the hidden width
        // in chkX and moves x to 0. Example: x=-10, sizX=30 gives chkX=10, x=0, and a drawn width
        // of sizX-chkX=20.
        if(x + sizX > app.scr_put_dot_size_x){
            sizX = app.scr_put_dot_size_x - x;
            if(sizX <= 0) return;
        }else if(x + sizX <= 0) return;
        chkX = 0;
        if(x < 0){
            chkX = 0 - x;
            x = 0;
        }
        // The bottom clip uses draw_chr_line, which gctrl_gchr_disp lowers for event characters,
        // so the part of a sprite below that line is cut off.
        if(y + sizY > draw_chr_line){
            sizY = (int)(draw_chr_line - y);
            if(sizY <= 0) return;
        }else	if(y + sizY <= 0) return;
        chkY = 0;
        if(y < 0){
            chkY = 0 - y;
            y = 0;
        }
        // The screen offset is added only after clipping, so clipping works in screen-local
        // coordinates.
        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        // Below 100 the position is shifted so the shrunken sprite stays centered horizontally and
        // keeps its bottom edge. Example: sizX=40, sizY=60, chkX=chkY=0, zoom=50 gives x += 20-10
        // = 10 and y += 60-30 = 30. A zoom under 1 draws nothing.
        if(zoom < 100){
            if(zoom < 1) return;
            x += sizX / 2 - (sizX / 2 - chkX) * zoom / 100;
            y += sizY - (sizY - chkY) * zoom / 100;
        }
        // chkX and chkY are never negative here, so this check only requires at least two visible
        // pixels in each direction.
        if(chkX >= 0 && chkY >= 0 && sizY - chkY > 1 && sizX - chkX > 1){
            if(idx != -1){
                // An all_img entry of -1 means no image is loaded for idx.
                if(shared_data.all_img[idx] != -1){
                    // Source position and size are halved and zoom is doubled. Example: sx=100,
                    // chkX=10, sizX=30 and zoom 100 give source x 55, width 10 and scale 200.
                    SprReq(shared_data.all_img[idx],x,y,(sx+chkX)/2,(sy+chkY)/2,(sizX-chkX)/2,(sizY-chkY)/2, 0,0, zoom*2,zoom*2,0, pri,0);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for the object held in ply_act_num unless ply_act_flg is 4 or 11. It also
    /// returns false for every index except 1 while ply_efe_cnt &gt;= 0 and ply_efe_num is 3 or 4.
    /// </summary>
    private bool obj_draw_chk(GameLib app, int num){
        if((num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11) || (app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4))){
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns 1 only when flag bit 0x0001 is set and gchr_char_type is 1; otherwise it returns -1.
    /// </summary>
    private int ply_disp_chk(GameLib app, int num){
        if((app.gchr_flg[num] & 0x0001) == 0 || app.gchr_char_type[num] != 1){
            return(-1);
        }
        return(1);
    }

    /// <summary>
    /// Mode 0 clears the gchr_up_disp list and queues sprites in stages: characters, the held
    /// object, damage effects, then item pickups. Each stage is sorted and transferred before the
    /// next, so later stages are drawn over earlier ones. Any other mode flushes the queue, draws
    /// the stored gchr_up_disp entries and then the checkpoint items. Only mode 0 resets
    /// gchr_up_disp_cnt.
    /// </summary>
    private void gctrl_char_disp(GameLib app, int mode){
        int i;
        if(mode == 0){
            app.gchr_up_disp_cnt = 0;
            for(i = app.eveChrCnt - 1; i >= 0; i--){
                int kf = 0;
                // With ply_efe_num at 3 or above the player slot is skipped entirely, and so are
                // its companions drawn below.
                if(i == app.plyIdx && app.ply_efe_num >= 3){
                    kf = 1;
                }
                if(kf == 0){
                    // The sub character and the player NPC are skipped in their own iteration.
                    // They are drawn just before the player, and only when the player passes
                    // obj_draw_chk.
                    if(i != app.ply_sub_num){
                        if(HasPlayerNpc(app) == 0 || ply_npc_get(app) != i){
                            if(obj_draw_chk(app, i)){
                                if(i == app.plyIdx && HasPlayerNpc(app) != 0){
                                    gctrl_gchr_disp(app, ply_npc_get(app));
                                }
                                if(i == app.plyIdx && gchr_chk_life(app, app.ply_sub_num)){
                                    gctrl_gchr_disp(app, app.ply_sub_num);
                                }
                                if(gchr_chk_life(app, i)){
                                    gctrl_gchr_disp(app, i);
                                }
                            }
                        }
                    }
                }
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // During effects 3 and 4 the rest of mode 0 is skipped, including the brk_hit_cnt
            // countdown below.
            if(app.ply_efe_cnt >= 0 && (app.ply_efe_num == 3 || app.ply_efe_num == 4)) return;
            // The held object is drawn in its own pass so it is layered above the characters
            // flushed just before.
            if(app.ply_act_num > 0){
                if(app.ply_act_flg == 7 || app.ply_act_flg == 6 || (app.scr_hensu[1394] & KEY_DIR_0) != 0){
                    gctrl_gchr_disp(app, app.ply_act_num);
                }
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // There are ten damage effect slots; a positive brk_hit_cnt marks a slot as active.
            for(i = 0; i < 10; i++){
                if(app.brk_hit_cnt[i] > 0){
                    int spr = damagePatternTable[app.brk_hit_atr[i]];
                    // Attribute 1 alternates between two consecutive patterns on the parity of the
                    // counter.
                    if(app.brk_hit_atr[i] == 1){
                        spr += app.brk_hit_cnt[i] & 0x0001;
                    }
                    int cX = (int)(app.brk_chr_x[i] + KEY_DIR_18 - app.scr_x);
                    int cY = (int)(app.brk_chr_y[i] + KEY_DIR_18 - app.scr_y);
                    // Pattern 396 is centered with row 5 of damageCenterTable; every other pattern
                    // uses the row given by gchr_dam_atb for the slot.
                    if(spr == 396){
                        cX -= damageCenterTable[5][0];
                        cY -= damageCenterTable[5][1];
                    }else{
                        cX -= damageCenterTable[app.gchr_dam_atb[i]][0];
                        cY -= damageCenterTable[app.gchr_dam_atb[i]][1];
                    }
                    draw_chr(app, KEY_DIR_21, cX, cY, spr, cY);
                    // The countdown pauses while mnuFlg or magSelFlg is nonzero, so effects stay
                    // visible without ending.
                    if(app.scr_flg[KEY_DIR_24] == 0 || app.scr_flg[1403] != 0){
                        if(app.mnuFlg == 0 && app.magSelFlg == 0){
                            app.brk_hit_cnt[i]--;
                        }
                    }
                }
            }
            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // There are eight item display slots. Once the count drops to KEY_DIR_28 or below,
            // only even counts are drawn, which makes the item blink. The count is not decremented
            // here.
            for(i = 0; i < 8; i++){
                if(app.itemDspCnt[i] != 0){
                    if(app.itemDspCnt[i] > KEY_DIR_28 || (app.itemDspCnt[i] & 0x0001) == 0){
                        int img = app.itemDspEfe[i];
                        draw_chr(app, KEY_DIR_21, (int)(app.itemDspPosX[i] / KEY_DIR_4 - app.scr_x), (int)(app.itemDspPosY[i] / KEY_DIR_4 - app.scr_y), img, (int)(app.itemDspPosY[i] / KEY_DIR_4 - app.scr_y));
                    }
                }
            }
        }
        // This flush runs in both modes.
        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);
        if(mode != 0){
            for(i = 0; i < app.gchr_up_disp_cnt; i++){
                draw_chr_sub(app, app.gchr_up_disp_img[i], (int)app.gchr_up_disp_x[i], (int)app.gchr_up_disp_y[i], app.gchr_up_disp_pat[i], app.gchr_up_disp_pri[i], app.gchr_up_disp_alp[i], app.gchr_up_disp_zom[i]);
            }
            bos_war_item_ckpt_draw(app);
        }
    }

    /// <summary>
    /// The low 16 bits of gchr_stat_idx select the monster status. Bit 2 of status KEY_DIR_1 turns
    /// the result to 0; otherwise it is 1.
    /// </summary>
    private int monster_shadow_disp_chk(GameLib app, int num){
        int ret = 1;
        int idx = (int)app.gchr_stat_idx[num] & 0xffff;
        if((monster_status_get(app, idx, KEY_DIR_1) & 2) != 0){
            ret = 0;
        }
        return(ret);
    }

    /// <summary>
    /// mod 0 sizes the box from the character attributes, and any other mod uses the tama size
    /// arrays. Each viewport 0 through scr_hensu[290] inclusive is tested for overlap, widened by
    /// ofs on all sides plus 60 more on the left and top. Example: viewport x 0, width 320, ofs 60,
    /// sizX 40 accepts any x with -160 &lt; x &lt; 380.
    /// </summary>
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod){
        int sizX, sizY;
        if(mod == 0){
            // Slots under 2 while scr_flg[KEY_DIR_3] is set, the held object, and characters with
            // flag 0x2000 count as visible without any area test.
            if((num < 2 && app.scr_flg[KEY_DIR_3] != 0) || app.ply_act_num == num || (app.gchr_flg[num] & 0x2000) != 0){
                return(true);
            }
            sizX = app.gchr_atr_size_x[num];
            sizY = app.gchr_atr_size_y[num];
            // Only sizX is checked; a nonpositive width makes both sizes 60.
            if(sizX <= 0){
                sizX = sizY = 60;
            }
        }else{
            sizX = app.tama_size_x[num];
            sizY = app.tama_size_y[num];
        }
        for(int i = 0; i <= app.scr_hensu[290]; i++){
            if((x + sizX > app.v2_scr_x[i] - ofs - 60 && x < app.v2_scr_x[i] + ofs + app.v2_scr_put_dot_size_x[i]) && (y + sizY > app.v2_scr_y[i] - ofs - 60 && y < app.v2_scr_y[i] + ofs + app.v2_scr_put_dot_size_y[i])){
                return(true);
            }
        }
        return(false);
    }

    /// <summary>
    /// Appends one entry to the fixed list of eight. Further entries are silently dropped, and
    /// every value is truncated to short.
    /// </summary>
    private void gchr_up_disp(GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom){
        int i = app.gchr_up_disp_cnt;
        if(i >= 0 && i < 8){
            app.gchr_up_disp_img[i] = (short)img;
            app.gchr_up_disp_pat[i] = (short)pat;
            app.gchr_up_disp_x[i] = (short)x;
            app.gchr_up_disp_y[i] = (short)y;
            app.gchr_up_disp_pri[i] = (short)pri;
            app.gchr_up_disp_alp[i] = (short)alp;
            app.gchr_up_disp_zom[i] = (short)zom;
            app.gchr_up_disp_cnt++;
        }
    }

    /// <summary>
    /// Draws one character. Returns early for a character at (0,0), for slots 0 and 1 whose
    /// scr_hensu[269+num] is negative, and on even sysTim frames when SYS_KEY_BUTTON_ON is flagged.
    /// The field d_mod starts at 2, and 0 suppresses the normal draw. Image numbers 58 and above
    /// take a direct pattern path; lower ones go through move-type handling. Both paths restore
    /// draw_chr_line to the screen height.
    /// </summary>
    private void gctrl_gchr_disp(GameLib app, int num){
        /*内部変数*/
        int d_scrx = 0;			/*画面X位置*/
        int d_scry = 0;			/*画面Y位置*/
        int d_mod = 2;				/*描写モード*/
        int j;
        int bsz = 0;
        int f2 = 0;
        int eid_z;
        int i;
        int on1;
        int f = 0;
        int by2, f3, f4;

        if(app.gchr_x[num] == 0 && app.gchr_y[num] == 0){
            return;
        }
        if(num < 2 && app.scr_hensu[269+num] < 0){
            return;
        }
        if((app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0){
            return;
        }
        // The display offsets are zeroed both at entry and at exit, so offsets set during one
        // character's draw do not carry over.
        app.chr_disp_off_y = app.chr_disp_off_x = 0;
        on1 = monster_shadow_disp_chk(app, num);
        eid_z = 0;
        i = app.gchr_muki[num];
        // A direction of 127 is drawn as direction 3.
        if(i == 127) i = 3;
        int gtr = 100;
        bsz = 0;
        int chk = 0;
        // Slots 0 and 1 keep their own fall line and pattern lock timer; the timer ticks down once
        // per call.
        if(num < 2){
            if(app.chr_ptn_lock_wait[num] > 0){
                app.chr_ptn_lock_wait[num]--;
            }
            j = app.draw_fall_line_fall[num];
        }else{
            j = app.draw_fall_line;
        }
        // The held object gets a 60-pixel margin on the left, right and top of the eid_z test, but
        // none at the bottom.
        if(app.ply_act_num == num){
            chk = 60;
        }
        // The zoom is used only while a clip line is active and this character is one of the zoom
        // targets.
        if(app.draw_chr_line != 0){
            if(app.draw_chr_zoom_idx == num || app.draw_chr_zoom_idx_sub == num || (num < 2 && (app.scr_hensu[1394] & 0x1000) != 0)){
                if(num < 2){
                    gtr = app.draw_chr_zoom_fall[num];
                }else{
                    gtr = app.draw_chr_zoom;
                }
            }
        }
        if(app.gchr_talk_flg[num] != -1){
            i = app.gchr_talk_flg[num];
        }

        // eid_z gates the draw calls themselves. chk_scr_area below decides whether the position
        // is computed at all.
        if(app.gchr_x[num] >= app.scr_min_x - chk && app.gchr_x[num] < app.scr_max_x + chk && app.gchr_y[num] >= app.scr_min_y - chk && app.gchr_y[num] < app.scr_max_y){
            eid_z = 1;
        }
        if(num < 2){
            if(chk_ply_spc(app, app.plyIdx, 0) != 0){
                bsz = 1;
            }
        }
        // Flag 0x0020 hides the character, and image 0 has nothing to draw.
        if((app.gchr_flg[num] & 0x0020) == 0 && app.gchr_image_num[num] != 0){
            if(chk_scr_area(app, num, (int)app.gchr_x[num], (int)app.gchr_y[num], 60, 0)){
                d_scrx = (int)(app.gchr_x[num] - app.scr_x);
                d_scry = (int)(app.gchr_y[num] - app.scr_y);
                // Height is drawn as an upward shift of z/32 pixels, e.g. z=64 raises the sprite 2
                // pixels.
                d_scry -= app.gchr_z[num] / 0x0020;
                if(app.gchr_add_pru_cnt[num] != 0){
                    d_scrx += app.gchr_add_pru[num];
                }
                if(gchr_shadow_disp(app, num, app.gchr_x[num], app.gchr_y[num]) > 0){
                    d_mod = 1;
                }
                // An image_ptn value with 0x8000 set is a direct pattern number. Otherwise it
                // selects a chrPatternTable row, indexed at direction*4 + ptn_cnt/6. Example:
                // direction 2 with ptn_cnt 13 reads column 10.
                if(app.gchr_image_num[num] >= 58){
                    f2 = app.image_ptn[(int)app.gchr_image_num[num]];
                    if((f2 & 0x8000) == 0){
                        f2 = chrPatternTable[f2 & 0x7fff][i * 4 + app.gchr_ptn_cnt[num]/2/3];
                    }else f2 &= 0x7fff;
                    // For an event character with a nonzero fall line, the clip line moves to that
                    // line in screen space. The zoom then shrinks by 3, or by 7 when the sub
                    // character borrows slot 0's zoom, on each call while it is above 10; e.g. 100
                    // becomes 97.
                    if(num == app.chr_eve_num || num == app.chr_eve_num_sub){
                        if(j != 0){
                            f3 = -1;
                            f4 = app.draw_chr_zoom;
                            if(num == app.chr_eve_num_sub){
                                if(app.chr_eve_num == 0){
                                    f3 = app.chr_eve_num;
                                    f4 = app.draw_chr_zoom_fall[(int)f3];
                                }
                                app.draw_chr_zoom_idx_sub = num;
                            }else{
                                app.draw_chr_zoom_idx = num;
                            }
                            app.draw_chr_line = j - (app.scr_y + app.chr_eve_fal_siz);
                            app.gchr_dam_cnt[num] = 0;
                            if(f3 != -1){
                                app.draw_chr_line = j - app.scr_y;
                                if(f4 > 10){
                                    f4 -= 7;
                                }
                            }else{
                                app.draw_chr_line = j - app.scr_y;
                                if(f4 > 10){
                                    f4 -= 3;
                                }
                            }
                            // The result is written to draw_chr_zoom even when the starting value
                            // came from draw_chr_zoom_fall.
                            app.draw_chr_zoom = f4;
                            d_mod = 1;
                        }
                    }
                    if(eid_z != 0){
                        int idx = app.gchr_image_num[num];
                        int ci = chr_ptn_idx_tbl[idx][1];
                        draw_chr_sub(app, ci, d_scrx, d_scry, f2, -100, 100, gtr);
                    }
                    // Restoring the clip line after the draw limits its effect to this character.
                    app.draw_chr_line = app.scr_put_dot_size_y;
                }else{
                    by2 = ply_npc_get(app);
                    f = 0;
                    // The sub character and the player NPC get priority d_scry-2 instead of their
                    // plain screen row.
                    if(num == app.ply_sub_num || (by2 > 0 && by2 == num)){
                        f = -2;
                    }
                    // While gchr_dam_cnt is odd the character is not drawn, which gives a blink,
                    // except for the listed character and move types.
                    if(app.gchr_char_type[num] == 1 || app.gchr_move_type[num] == 9 || app.gchr_char_type[num] == 3 || app.gchr_char_type[num] == 8 || (app.gchr_dam_cnt[num] & 1) == 0){

        /*描写*/
        if(num < 2 && app.scr_flg[KEY_DIR_25] != 0 && (num == app.plyIdx || (app.scr_hensu[1394] & 2) == 0)){
                // Only the player is drawn, with pattern row KEY_DIR_25 and image entry 93,
                // shifted by KEY_DIR_18. Setting d_mod to 0 blocks the normal draw for both slots.
                if(num == app.plyIdx){
                    f2 = chrPatternTable[KEY_DIR_25][i * 4 + app.gchr_ptn_cnt[num]/2/3];
                    int ci = chr_ptn_idx_tbl[93][1];
                    draw_chr_sub(app, ci, d_scrx - KEY_DIR_18, d_scry - KEY_DIR_18, f2, d_scry + f, 100, gtr);
                }
                d_mod = 0;
        }else if(app.scr_flg[KEY_DIR_25] != 0 && by2 > 0 && by2 == num && ply_npc_act_chk(app) != 0){
            d_mod = 0;
        }else if(app.gchr_move_type[num] == 0){
            // The shared image_ptn[1] is rewritten here, before the pattern lookup below, so the
            // value read depends on this branch.
            app.image_ptn[1] = (short)(KEY_DIR_20+num);
            int gf = KEY_DIR_0;
            if(num == 1){
                gf = 4;
            }
            // Slot 1 tests bit 4 of scr_hensu[1394], and other slots test bit KEY_DIR_0.
            if((app.scr_hensu[1394] & gf) != 0){
                app.image_ptn[1] = (short)(KEY_DIR_22+num);
                if(num == app.ply_act_num){
                    // The held character's animation counter is copied from the player so both
                    // animate in step.
                    app.gchr_ptn_cnt[num] = app.gchr_ptn_cnt[app.plyIdx];
                    d_mod = 1;
                }
            }else if((app.ply_fmov_muki[num] & 4) != 0){
                app.image_ptn[1] = (short)(KEY_DIR_24+num);
                i = app.ply_fmov_muki[num] & 3;
            }
            if(num == app.chr_eve_num || num == app.chr_eve_num_sub){
                if(j != 0){
                    int tx = app.draw_chr_zoom;
                    if(num < 2){
                        tx = app.draw_chr_zoom_fall[num];
                    }
                    if(num == app.chr_eve_num_sub){
                        app.draw_chr_zoom_idx_sub = num;
                    }else{
                        app.draw_chr_zoom_idx = num;
                    }
                    app.gchr_dam_cnt[num] = 0;
                    if(num < 2){
                        app.draw_chr_line = j - app.scr_y;
                        if(tx > 10){
                            tx -= 7;
                        }
                    }else{
                        app.draw_chr_line = j - app.scr_y;
                        if(tx > 10){
                            tx -= 3;
                        }
                    }
                    if(num < 2){
                        app.draw_chr_zoom_fall[num] = tx;
                    }else{
                        app.draw_chr_zoom = tx;
                    }
                    d_mod = 1;
                }
            }
        }
        if(d_mod > 0 && eid_z != 0){
            int img = app.gchr_image_num[num];
            f2 = app.image_ptn[img];
            // The value 1 lacks 0x8000, so it is used below as row 1 of chrPatternTable.
            if(num >= 2 && img < 58 && app.gchr_spc[num] == 9 && HasPlayerNpc(app) != 0 && (app.ply_npc_muki & 4) != 0){
                f2 = 1;
            }
            if(num < 2){
                if(app.chr_ptn_lock[num] != 0 || app.suberi_key[num] != 0){
                    // A chr_ptn_lock of -1 alone gives no override; suberi_key, when nonzero,
                    // takes precedence over the lock.
                    if(app.chr_ptn_lock[num] != -1 || app.suberi_key[num] != 0){
                        int sa;
                        if(app.suberi_key[num] != 0){
                            sa = (int)app.suberi_key[num];
                        }else{
                            sa = (int)app.chr_ptn_lock[num];
                        }
                        int ida;
                        // When key_vect_get maps the key to a direction, that direction is stored
                        // in gchr_muki and persists beyond this frame. A result of -1 leaves
                        // everything unchanged.
                        if((ida = key_vect_get(sa)) != -1){
                            if((app.scr_hensu[1394] & KEY_DIR_0) != 0){
                                ida &= 3;
                            }else if((ida & 4) != 0){
                                app.image_ptn[1] = (short)(KEY_DIR_24+num);
                                ida &= 3;
                            }else{
                                app.image_ptn[1] = (short)(KEY_DIR_20+num);
                            }
                            // The pattern is re-read because image_ptn[1] may have just changed.
                            f2 = app.image_ptn[(int)app.gchr_image_num[num]];
                            i = ida & KEY_DIR_3;
                            app.gchr_muki[num] = (sbyte)i;
                        }
                    }
                }
            }
            if((f2 & 0x8000) == 0){
                f2 = chrPatternTable[f2 & 0x7fff][i * 4 + app.gchr_ptn_cnt[num]/2/3];
            }else f2 &= 0x7fff;
            /*アルファ*/
            on1 = 100;
            if(bsz != 0){
                on1 = KEY_DIR_ANA_ALL;
            }
            // A positive gchr_mtk_cnt drops alpha to 75 percent on alternate pairs of frames, e.g.
            // 100 becomes 75.
            if(app.gchr_mtk_cnt[num] > 0 && ((app.sysTim >> 1) & 1) != 0){
                on1 = on1 * 75 / 100;
            }

            f3 = -1;
            // For the player, a valid pattern-control index replaces the normal sprite draw.
            if(num == app.plyIdx){
                f3 = gchr_ptn_ctrl_idx_get(app, num);
            }
            if(f3 != -1){
                gchr_ptn_ctrl_draw(app, f3, d_scrx + KEY_DIR_18, d_scry + 59, d_scry + f, 100, gtr);
            }else{
                int ci = chr_ptn_idx_tbl[app.gchr_image_num[num]][1];
                // Flag2 bit 0x0020 uses the character's stored alpha instead of the computed one.
                if((app.gchr_flg2[num] & 0x0020) != 0){
                    draw_chr_sub(app, ci, d_scrx, d_scry, f2, d_scry + f, app.gchr_alpha[num], gtr);
                }else{
                    draw_chr_sub(app, ci, d_scrx, d_scry, f2, d_scry + f, on1, gtr);
                }
            }
        }
                    app.draw_chr_line = app.scr_put_dot_size_y;
                    }
                }
            }
        }
        app.chr_disp_off_x = app.chr_disp_off_y = 0;
    }

    private void ply_efe_draw_clr(GameLib app){
        app.ply_plt_cnt = 0;
    }
}
