/*
 * Runs a pool of 100 effect slots for battle visuals and supplies the 2D/3D drawing helpers that
 * go with them. Requests come in through effect_request, which either fills one slot via efe_req
 * or expands a linked number (360 and up) into several slots through ani_link_req; pos_mov_efe_chk
 * moves some effects onto battle positions. Each slot's state is spread over parallel arrays
 * indexed by slot number, partly held in shared_data, and an efe_no of -1 marks a free slot.
 * draw_req_effect counts down each slot's wait and spawns a Unity particle prefab once through
 * efe_particle_set, while efe_control frees occupied slots once req_efe_idx is zero or less. The
 * drawing helpers double coordinates, add 2D offsets and call i3d_flush before direct 2D calls
 * whenever draw_3d_flg is set.
 */
using System;
using UnityEngine;

    public partial class gameSystem
    {
        /// <summary>
        /// Returns one slot to its free state: efe_no -1 is what efe_req, efe_control and
        /// draw_req_effect test for a free slot, and file number -1 means no particle is pending.
        /// It also resets the shared image-drawing globals (scale 100, angle, alpha, flip, both
        /// 4096 animation scales) on every call, so initializing any slot, including through
        /// efe_req or efe_kill, resets those too. The wait countdown efe_buff_data_mk_wait is not
        /// touched here; efe_req sets it when it fills the slot.
        /// </summary>
        private void efe_init(int buff_no)
        {
            shared_data.efe_buff_data_efe_no[buff_no] = -1;
            shared_data.efe_buff_data_x[buff_no] = 0;
            shared_data.efe_buff_data_y[buff_no] = 0;
            shared_data.efe_buff_data_z[buff_no] = 0;
            for (int i = 0; i < KEY_DIR_29; i++)
            {
                efe_ani_cnt[buff_no][i] = 0;
                efe_ani_idx[buff_no][i] = 0;
            }
            efe_buff_data_efe_ani_end_idx[buff_no] = -1;
            efe_buff_data_wait_cnt[buff_no] = 0;
            efe_buff_data_end_flg[buff_no] = 0;
            efe_buff_data_mode[buff_no] = 0;
            efe_buff_data_efe_file_no[buff_no] = -1;
            efe_buff_data_size[buff_no] = 1f;
            all_efe_time[buff_no] = 0;
            oku_flg = 0;
            tenmetu_draw_flg = 0;
            img_scale_level = 100;
            img_kaiten_ang = 0;
            img_alpha_level = 0;
            img_hanten_mode = 0;
            efe_mov_ani_scale = 4096;
            efe_rol_ani_scale = 4096;
        }

        /// <summary>
        /// Resets the whole pool: it passes bmp_st and cut_st to efe_hen_init, frees all 100 slots,
        /// then zeroes the request count and the scan start so the next efe_req searches from slot
        /// 0.
        /// </summary>
        private void efe_all_reset(int bmp_st, int cut_st)
        {
            efe_hen_init(bmp_st, cut_st);
            for (int i = 0; i < 100; i++)
            {
                efe_init(i);
            }
            next_control_free = 0;
            shared_data.effect_req_cnt = 0;
            shared_data.efe_req_idx_start = 0;
        }

        /// <summary>
        /// Claims the first free slot (efe_no -1) at or after efe_req_idx_start and returns its
        /// index, or -1 when every slot up to 99 is taken. The start index is consumed: it is set
        /// back to 0 before the scan, so a caller that wants several requests to begin at the same
        /// slot must restore it each time, as ani_link_req does. Numbers, coordinates and wait are
        /// narrowed to short or sbyte, so values outside those ranges wrap.
        /// </summary>
        private int efe_req(int efe_file_no, int efe_no, int x, int y, int z, int mode, int wait, int pal, float size, Vector3 tag, Vector3 tag2)
        {
            int start = shared_data.efe_req_idx_start;
            shared_data.efe_req_idx_start = 0;
            for (int buff_no = start; buff_no < 100; buff_no++)
            {
                if (shared_data.efe_buff_data_efe_no[buff_no] == -1)
                {
                    // Clearing before filling gives the slot default animation state; this also
                    // resets the shared image globals noted on efe_init.
                    efe_init(buff_no);
                    shared_data.efe_buff_data_efe_no[buff_no] = (short)efe_no;
                    shared_data.efe_buff_data_x[buff_no] = (short)x;
                    shared_data.efe_buff_data_y[buff_no] = (short)y;
                    shared_data.efe_buff_data_z[buff_no] = (short)z;
                    efe_buff_data_mode[buff_no] = (sbyte)mode;
                    efe_buff_data_efe_file_no[buff_no] = (short)efe_file_no;
                    // A wait of zero or below makes draw_req_effect spawn on its next pass;
                    // ani_link_req passes a negated delay here, which draw_req_effect turns back
                    // into a positive spawn delay.
                    efe_buff_data_mk_wait[buff_no] = (short)wait;
                    efe_buff_hatudou_pos[buff_no] = tag;
                    efe_buff_target_pos[buff_no] = tag2;
                    efe_buff_data_size[buff_no] = size;
                    shared_data.efe_buff_data_flg[buff_no] = 0;
                    shared_data.effect_req_cnt++;
                    // Only effect numbers below 320 raise req_efe_idx, the counter efe_control
                    // checks before keeping occupied slots.
                    if (efe_no < 320)
                    {
                        req_efe_idx++;
                    }
                    return buff_no;
                }
            }
            return -1;
        }

        /// <summary>
        /// Frees a slot and lowers the live-request count. A buff_no of -1, the failure result of
        /// efe_req, is ignored so a caller can pass that result straight in, and the count is kept
        /// from going below zero.
        /// </summary>
        private void efe_kill(int buff_no)
        {
            if (buff_no != -1)
            {
                efe_init(buff_no);
                if (shared_data.effect_req_cnt > 0)
                {
                    shared_data.effect_req_cnt--;
                }
            }
        }

        /// <summary>
        /// Per-frame housekeeping over the pool. While req_efe_idx is positive every occupied slot
        /// is kept and now_effect_draw_flg is raised; once it is zero or less every occupied slot
        /// is freed through efe_kill and the counter is clamped back to 0. This loop does not lower
        /// req_efe_idx itself.
        /// </summary>
        private void efe_control()
        {
            shared_data.now_effect_draw_flg = 0;
            shared_data.efe_chr_draw_flg = 0;
            for (int buff_no = 0; buff_no < 100; buff_no++)
            {
                if (shared_data.efe_buff_data_efe_no[buff_no] != -1)
                {
                    if (req_efe_idx <= 0)
                    {
                        efe_kill(buff_no);
                        req_efe_idx = 0;
                    }
                    else
                    {
                        shared_data.now_effect_draw_flg = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps an angle in degrees into 0..359 by repeated steps of 360, so any short value is
        /// accepted; for example -30 becomes 330 and 725 becomes 5.
        /// </summary>
        private short hosei_ang_return(short ang)
        {
            while (ang < 0)
            {
                ang += 360;
            }
            while (ang >= 360)
            {
                ang -= 360;
            }
            return ang;
        }

        /// <summary>
        /// Packs three channels into one int, each masked to its low 8 bits: green at bits 8..15,
        /// blue at 0..7, red shifted by KEY_DIR_4. An out-of-range channel wraps instead of
        /// clamping, so 300 becomes 44.
        /// </summary>
        private int PackRgb(int r, int g, int b)
        {
            return ((r & 0xff) << KEY_DIR_4) | ((g & 0xff) << 8) | (b & 0xff);
        }

        /// <summary>
        /// Turns a distance and angle into an x/y offset stored in spr_turn_x and spr_turn_y, using
        /// the integer cosine and sine from the table, then efe_rol_ani_scale (reset to 4096 by
        /// efe_init), then a right shift by KEY_DIR_0 and a division by _KEY_DIR_4. Only the
        /// multiplication by scale is done in long; cos times dis is still int arithmetic. The
        /// result is truncated to short.
        /// </summary>
        private void spr_turn(int dis, int ang)
        {
            long scale = efe_rol_ani_scale;
            spr_turn_x = (short)((cos_get((short)ang) * dis * scale >> KEY_DIR_0) / _KEY_DIR_4);
            spr_turn_y = (short)((sin_get((short)ang) * dis * scale >> KEY_DIR_0) / _KEY_DIR_4);
        }

        /// <summary>
        /// Rotates pos in place about (cx, cy) by rt degrees after normalizing rt to 0..359. The
        /// direction depends on the signs of pmx and pmy: rt is negated when both are non-negative
        /// or both negative. For example rt 30 with pmx 5, pmy 5 rotates by -30, while pmx -5, pmy
        /// 5 keeps +30. A negated angle stays within the single wrap sin_get applies.
        /// </summary>
        private void spr_rotate(int rt, int cx, int cy, int[] pos)
        {
            while (rt >= 360)
            {
                rt -= 360;
            }
            while (rt < 0)
            {
                rt += 360;
            }
            if (pmy >= 0)
            {
                if (pmx >= 0)
                {
                    rt = -rt;
                }
            }
            else if (pmx < 0)
            {
                rt = -rt;
            }
            int s = sin_get(rt);
            int c = cos_get(rt);
            int ox = pos[0] - cx;
            int oy = pos[1] - cy;
            // Each product is divided by _KEY_DIR_4 on its own, so truncation happens per term
            // before the centre is added back.
            pos[0] = (int)(((ox * c) / _KEY_DIR_4) - ((oy * s) / _KEY_DIR_4) + cx);
            pos[1] = (int)(((ox * s) / _KEY_DIR_4) + ((oy * c) / _KEY_DIR_4) + cy);
        }

        /// <summary>
        /// Same rotation as spr_rotate but with no normalizing and no mirroring by pmx/pmy. Callers
        /// must pass an angle that a single wrap of 360 brings into 0..359, because sin_get and
        /// cos_get wrap only once before indexing sin90_tbl; draw_line_3d normalizes first.
        /// </summary>
        private void spr_rotate2(int rt, int cx, int cy, int[] pos)
        {
            int s = sin_get(rt);
            int c = cos_get(rt);
            int ox = pos[0] - cx;
            int oy = pos[1] - cy;
            pos[0] = (int)(((ox * c) / _KEY_DIR_4) - ((oy * s) / _KEY_DIR_4) + cx);
            pos[1] = (int)(((ox * s) / _KEY_DIR_4) + ((oy * c) / _KEY_DIR_4) + cy);
        }

        /// <summary>
        /// Moves pos by (ux, uy) with each axis mirrored by the sign of pmx and pmy. For example ux
        /// 10 with pmx -1 subtracts 10 from pos[0]; zero counts as positive.
        /// </summary>
        private void set_mov_xy(int[] pos, int ux, int uy)
        {
            if (pmx < 0)
            {
                pos[0] -= ux;
            }
            else
            {
                pos[0] += ux;
            }
            if (pmy < 0)
            {
                pos[1] -= uy;
            }
            else
            {
                pos[1] += uy;
            }
        }

        /// <summary>
        /// Entry point for one visual effect. It resets the effect camera fields and
        /// effect_data_num, then sends numbers 360 and above to ani_link_req, which expands them
        /// into linked effects. Every other number goes to a single efe_req with file number 0 and
        /// palette 0. The return value is the slot index claimed (the last one for linked effects),
        /// or -1.
        /// </summary>
        private int effect_request(int efe_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
        {
            efe_cam_idx = -1;
            efe_cam_time = 2;
            efe_cam_idx_off_flg = false;
            shared_data.effect_data_num = 0;
            if (efe_no >= 360)
            {
                return ani_link_req(efe_no, x, y, z, mode, wait, size, tag, tag2);
            }
            // A single effect counts as one data entry; ani_link_req counts one per table entry
            // instead.
            shared_data.effect_data_num++;
            return efe_req(0, efe_no, x, y, z, mode, wait, 0, size, tag, tag2);
        }

        /// <summary>
        /// Spawns pending particles. For each occupied slot that still holds a file number, a
        /// positive mk_wait is counted down by one per call. Once it is zero or below, the particle
        /// is created and the file number is set to -1, so that slot never spawns again while it
        /// stays occupied. The slot itself stays occupied until efe_kill or efe_control frees it.
        /// </summary>
        private void draw_req_effect(int mode, int z_mode)
        {
            for (int buff_no = 0; buff_no < 100; buff_no++)
            {
                if (shared_data.efe_buff_data_efe_no[buff_no] != -1 && efe_buff_data_efe_file_no[buff_no] != -1)
                {
                    if (efe_buff_data_mk_wait[buff_no] <= 0)
                    {
                        // Chooses the particle's Y rotation. It is 180 when mode - 1 is below
                        // btl_ply_max, skillIdxSta is below 154, and either btl_act_que_tbl[0] is
                        // at least btl_ply_max or skillIdxSta is below 84; otherwise it is 0. For
                        // example mode 1, btl_ply_max 3 and skillIdxSta 50 give 180.
                        if (efe_buff_data_mode[buff_no] - 1 < gameLibWork.btl_ply_max && gameLibWork.skillIdxSta < 154
                            && (gameLibWork.btl_act_que_tbl[0] >= gameLibWork.btl_ply_max || gameLibWork.skillIdxSta < 84))
                        {
                            // Slot coordinates are stored in hundredths, so dividing by 100 gives
                            // the float units passed on (x 250 becomes 2.5). The non-positive wait
                            // is negated into a delay on the same scale, so mk_wait -200 becomes
                            // 2.0.
                            efe_particle_set(shared_data.efe_buff_data_efe_no[buff_no], shared_data.efe_buff_data_x[buff_no] / 100f, shared_data.efe_buff_data_y[buff_no] / 100f, shared_data.efe_buff_data_z[buff_no] / 100f, 180f, 1f, efe_buff_data_size[buff_no], efe_buff_data_mk_wait[buff_no] / -100f, efe_buff_hatudou_pos[buff_no], efe_buff_target_pos[buff_no], string.Empty);
                        }
                        else
                        {
                            efe_particle_set(shared_data.efe_buff_data_efe_no[buff_no], shared_data.efe_buff_data_x[buff_no] / 100f, shared_data.efe_buff_data_y[buff_no] / 100f, shared_data.efe_buff_data_z[buff_no] / 100f, 0f, 1f, efe_buff_data_size[buff_no], efe_buff_data_mk_wait[buff_no] / -100f, efe_buff_hatudou_pos[buff_no], efe_buff_target_pos[buff_no], string.Empty);
                        }
                        // Marking the file number as consumed is what limits each request to one
                        // spawn.
                        efe_buff_data_efe_file_no[buff_no] = -1;
                    }
                    else
                    {
                        efe_buff_data_mk_wait[buff_no]--;
                    }
                }
            }
            shared_data.draw_counter = 0;
        }

        /// <summary>
        /// Fills every row of the seven request tables with -1 through request_img_data_clear; the
        /// row and column counts passed here must fit each table's allocated size.
        /// </summary>
        private void request_data_reset()
        {
            request_img_data_clear(img_req_data, -1, 100, 8);
            request_img_data_clear(si_req_data, -1, USER_KEY_BUTTON_MAX, KEY_DIR_0);
            request_img_data_clear(req_chk_buff, -1, 100, 2);
            request_img_data_clear(li_req_data, -1, 100, 5);
            request_img_data_clear(li_chk_buff, -1, 90, 100);
            request_img_data_clear(li_other_data, -1, 90, 6);
            request_img_data_clear(en_req_data, -1, 90, 11);
        }

        /// <summary>
        /// Sets entries to -1, the empty marker. With idx -1 it clears rows 0..req_max-1, otherwise
        /// only row idx; in both cases it clears columns 0..data_max-1.
        /// </summary>
        private void request_img_data_clear(short[][] req_data, int idx, int req_max, int data_max)
        {
            if (idx != -1)
            {
                for (int i = 0; i < data_max; i++)
                {
                    req_data[idx][i] = -1;
                }
                return;
            }
            for (int j = 0; j < req_max; j++)
            {
                for (int k = 0; k < data_max; k++)
                {
                    req_data[j][k] = -1;
                }
            }
        }

        /// <summary>
        /// Draws a filled (nflg nonzero) or outlined rectangle after doubling position and size.
        /// alpha selects the path: any nonzero alpha uses the translucent 3D routines and sets
        /// draw_3d_flg, and values 2 and 3 also select alpha_mode 1 and 2. alpha 0 uses a direct 2D
        /// call when ang is 0, or the angled polygon call otherwise. alpha_mode is reset to 0 at
        /// the end of every call.
        /// </summary>
        private void draw_sikaku_3d(int x, int y, int z, int w, int h, int color, int nflg, int alpha, int ang)
        {
            x *= 2;
            y *= 2;
            w *= 2;
            h *= 2;
            // After doubling, a width of exactly 480 (an input of 240) is widened to 960.
            if (w == 480)
            {
                w = 960;
            }
            if (alpha == 2)
            {
                shared_data.alpha_mode = 1;
            }
            else if (alpha == 3)
            {
                shared_data.alpha_mode = 2;
            }
            if (nflg != 0)
            {
                if (alpha != 0)
                {
                    fillRectHalfAng(x, y, z, w, h, color, ang);
                    shared_data.draw_3d_flg = 1;
                }
                else
                {
                    __setColor(Glb.Wk.game_system.gameLibWork, color);
                    if (ang == 0)
                    {
                        // When a 3D path has set draw_3d_flg, i3d_flush runs before the direct 2D
                        // call and the flag is cleared, so later 2D calls skip the flush until 3D
                        // drawing happens again.
                        if (shared_data.draw_3d_flg == 1)
                        {
                            i3d_flush();
                            shared_data.draw_3d_flg = 0;
                        }
                        // Only this filled 2D call adds sys_2d_ofs_x/y here; the outline drawRect
                        // below receives the doubled coordinates as they are.
                        fillRect(x + shared_data.sys_2d_ofs_x, y + shared_data.sys_2d_ofs_y, w, h);
                    }
                    else
                    {
                        fillRectPolyAng(x, y, z, w, h, color, 0, ang);
                        shared_data.draw_3d_flg = 1;
                    }
                }
            }
            else if (alpha != 0)
            {
                drawRectHalf(x, y, z, w, h, color, ang);
                shared_data.draw_3d_flg = 1;
            }
            else
            {
                __setColor(Glb.Wk.game_system.gameLibWork, color);
                if (ang == 0)
                {
                    if (shared_data.draw_3d_flg == 1)
                    {
                        i3d_flush();
                        shared_data.draw_3d_flg = 0;
                    }
                    drawRect(x, y, w, h);
                }
                else
                {
                    drawRectPolyAng(x, y, z, w, h, color, 0, ang);
                    shared_data.draw_3d_flg = 1;
                }
            }
            shared_data.alpha_mode = 0;
        }

        /// <summary>
        /// Uses the same path selection as draw_sikaku_3d for an ellipse with radii rx, ry centred
        /// at cen_x, cen_y, all doubled. The translucent paths draw the full 0..359 arc, and there
        /// is no rotation argument.
        /// </summary>
        private void draw_circle_3d(int rx, int ry, int cen_x, int cen_y, int z, int color, int nflg, int alpha)
        {
            rx *= 2;
            ry *= 2;
            cen_x *= 2;
            cen_y *= 2;
            if (alpha == 2)
            {
                shared_data.alpha_mode = 1;
            }
            else if (alpha == 3)
            {
                shared_data.alpha_mode = 2;
            }
            if (nflg != 0)
            {
                if (alpha != 0)
                {
                    fillCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
                    shared_data.draw_3d_flg = 1;
                }
                else
                {
                    if (shared_data.draw_3d_flg == 1)
                    {
                        i3d_flush();
                        shared_data.draw_3d_flg = 0;
                    }
                    __setColor(Glb.Wk.game_system.gameLibWork, color);
                    _fillCircle(cen_x, cen_y, rx, ry);
                }
            }
            else if (alpha != 0)
            {
                drawCircleHalf(rx, ry, cen_x, cen_y, z, color, 0, 359);
                shared_data.draw_3d_flg = 1;
            }
            else
            {
                if (shared_data.draw_3d_flg == 1)
                {
                    i3d_flush();
                    shared_data.draw_3d_flg = 0;
                }
                __setColor(Glb.Wk.game_system.gameLibWork, color);
                _drawCircle(cen_x, cen_y, rx, ry);
            }
            shared_data.alpha_mode = 0;
        }

        /// <summary>
        /// Uses the same path selection for a rounded rectangle with corner sizes rw, rh, all
        /// values doubled. The translucent helpers take the size first and the position after,
        /// while the 2D helpers take the position first.
        /// </summary>
        private void draw_kadomaru_3d(int w, int h, int rw, int rh, int x, int y, int z, int color, int nflg, int alpha)
        {
            x *= 2;
            y *= 2;
            w *= 2;
            h *= 2;
            rw *= 2;
            rh *= 2;
            if (alpha == 2)
            {
                shared_data.alpha_mode = 1;
            }
            else if (alpha == 3)
            {
                shared_data.alpha_mode = 2;
            }
            if (nflg != 0)
            {
                if (alpha != 0)
                {
                    fillRoundRectHalf(w, h, rw, rh, x, y, z, color);
                    shared_data.draw_3d_flg = 1;
                }
                else
                {
                    if (shared_data.draw_3d_flg == 1)
                    {
                        i3d_flush();
                        shared_data.draw_3d_flg = 0;
                    }
                    __setColor(Glb.Wk.game_system.gameLibWork, color);
                    fillRoundRect(x, y, w, h, rw, rh);
                }
            }
            else if (alpha != 0)
            {
                drawRoundRectHalf(w, h, rw, rh, x, y, z, color);
                shared_data.draw_3d_flg = 1;
            }
            else
            {
                if (shared_data.draw_3d_flg == 1)
                {
                    i3d_flush();
                    shared_data.draw_3d_flg = 0;
                }
                __setColor(Glb.Wk.game_system.gameLibWork, color);
                drawRoundRect(x, y, w, h, rw, rh);
            }
            shared_data.alpha_mode = 0;
        }

        /// <summary>
        /// Draws a line between doubled endpoints, optionally rotated by ang degrees about its
        /// midpoint. For example (0,0)-(10,0) doubles to (0,0)-(20,0) with midpoint (10,0), and
        /// spr_rotate2 turns both ends about that point. There is no filled variant: alpha 0 draws
        /// directly, and any other alpha uses the translucent 3D call.
        /// </summary>
        private void draw_line_3d(int x, int y, int x2, int y2, int z, int color, int alpha, int ang)
        {
            int[] pos = new int[2];
            x *= 2;
            y *= 2;
            x2 *= 2;
            y2 *= 2;
            if (ang != 0)
            {
                // Normalizing first keeps the angle inside the range spr_rotate2 can pass to the
                // sine table.
                while (ang >= 360)
                {
                    ang -= 360;
                }
                while (ang < 0)
                {
                    ang += 360;
                }
                // Differences are even after doubling, so the shift gives the exact midpoint.
                int cx = x + ((x2 - x) >> 1);
                int cy = y + ((y2 - y) >> 1);
                pos[0] = x;
                pos[1] = y;
                spr_rotate2(ang, cx, cy, pos);
                x = pos[0];
                y = pos[1];
                pos[0] = x2;
                pos[1] = y2;
                spr_rotate2(ang, cx, cy, pos);
                x2 = pos[0];
                y2 = pos[1];
            }
            if (alpha == 2)
            {
                shared_data.alpha_mode = 1;
            }
            else if (alpha == 3)
            {
                shared_data.alpha_mode = 2;
            }
            if (alpha != 0)
            {
                drawLineHalf(x, y, x2, y2, z, color);
                shared_data.draw_3d_flg = 1;
            }
            else
            {
                if (shared_data.draw_3d_flg == 1)
                {
                    i3d_flush();
                    shared_data.draw_3d_flg = 0;
                }
                __setColor(Glb.Wk.game_system.gameLibWork, color);
                _drawLine(x, y, x2, y2);
            }
            shared_data.alpha_mode = 0;
        }

        /// <summary>
        /// Full reset: empties the pool with zero start values for efe_hen_init, then clears every
        /// request table.
        /// </summary>
        private void effect_work_init()
        {
            efe_all_reset(0, 0);
            request_data_reset();
        }

        /// <summary>
        /// Records a (number, wait) pair in the first free of five pair slots in one_draw_efe_idx:
        /// the number goes at the even index and the wait at the odd one, with -1 meaning free.
        /// When all five are used the pair is not recorded, so it will not block later requests.
        /// </summary>
        private void one_draw_efe_no_set(int no, int wait)
        {
            for (int i = 0; i < 5; i++)
            {
                if (shared_data.one_draw_efe_idx[i * 2] == -1)
                {
                    shared_data.one_draw_efe_idx[i * 2] = (short)no;
                    shared_data.one_draw_efe_idx[(i * 2) + 1] = (short)wait;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns 1 when the exact (number, wait) pair is registered, else 0; ani_link_req skips
        /// any table entry for which this returns 1. Both values must match, so the same number
        /// with a different wait is not blocked.
        /// </summary>
        private int one_draw_efe_chk(int no, int wait)
        {
            int f = 0;
            for (int i = 0; i < 5; i++)
            {
                if (shared_data.one_draw_efe_idx[i * 2] == no && shared_data.one_draw_efe_idx[i * 2 + 1] == wait)
                {
                    f = 1;
                    break;
                }
            }
            return f;
        }

        /// <summary>
        /// Overrides efe_pos (x, y, z in hundredths) for effects listed in exp_tbl. tag is a
        /// 1-based battle character index; 0 or less leaves efe_pos unchanged, and so does an
        /// effect number missing from the table. The matching row's second column picks one of six
        /// placement kinds. Indexes below btl_ply_max read btl_chr_pos_dat_sub, and the rest read
        /// btl_mon_pos_dat with areas rebased by 9.
        /// </summary>
        private void pos_mov_efe_chk(int efe_idx, int tag, int s_area, int[] efe_pos)
        {
            int tbl1 = 0;
            int pos_idx = 0;
            int tbl_sz = 0;
            int[,] exp_tbl = new int[,] {
            { KEY_DIR_20, 3 }, { KEY_DIR_22, 4 }, { KEY_DIR_23, 1 }, { 233, 1 }, { KEY_DIR_30, 2 }, { 86, 4 }, { KEY_DIR_31, 5 }, { KEY_DIR_SC_UP, 5 }, { 77, 5 },
            { 60, 2 }, { 79, 1 }, { KEY_DIR_ANA_ALL3, 2 }, { 93, 5 }, { KEY_DIR_MAX, 1 }, { 57, 5 }, { 84, 2 }, { 305, 2 }, { 292, 1 }, { 125, 3 }, { 142, 1 },
            { 146, 0 }, { 154, 2 }, { 279, 2 }, { 280, 2 }, { 243, 2 }, { 236, 2 }, { 241, 5 }, { 232, 5 }, { 229, 5 }, { 219, 5 }, { 221, 5 },
            { 216, 2 }, { 204, 2 }, { 202, 2 }, { 183, 2 }, { 187, 2 }, { 285, 2 }, { KEY_DIR_MOVE, 5 }, { KEY_DIR_ALL, 5 }
         };
            if (tag > 0)
            {
                tag--;
                // Length of a 2D array counts every element, so halving it gives the row count.
                tbl_sz = exp_tbl.Length / 2;
                for (tbl1 = 0; tbl1 < tbl_sz; tbl1++)
                {
                    if (exp_tbl[tbl1, 0] == efe_idx)
                    {
                        if (tag < gameLibWork.btl_ply_max)
                        {
                            switch (exp_tbl[tbl1, 1])
                            {
                                case 0:
                                    // Placement 0 takes the last entry of the area's group of
                                    // three: area / 3 * 3 + 2, so area 4 gives 5.
                                    pos_idx = gameLibWork.btl_chr_area[tag] / 3 * 3 + 2;
                                    efe_pos[0] = (int)(btl_chr_pos_dat_sub[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_chr_pos_dat_sub[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_chr_pos_dat_sub[pos_idx, 2] * 100f);
                                    break;

                                case 1:
                                    // Placement 1 uses the area's position within its group of
                                    // three, so area 4 gives 1.
                                    pos_idx = gameLibWork.btl_chr_area[tag] % 3;
                                    efe_pos[0] = (int)(btl_chr_pos_dat_sub[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_chr_pos_dat_sub[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_chr_pos_dat_sub[pos_idx, 2] * 100f);
                                    break;

                                case 2:
                                    efe_pos[0] = -520;
                                    efe_pos[1] = KEY_DIR_ANA_ALL;
                                    efe_pos[2] = 0;
                                    break;

                                case 3:
                                    // Placements 3 and 4 index by s_area, which ani_link_req fills
                                    // from gameLibWork.area_check, rather than by the character's
                                    // own area.
                                    efe_pos[0] = ((int)(btl_chr_pos_dat_sub[s_area, 0] * 100f)) - KEY_DIR_ANA_ALL;
                                    efe_pos[1] = ((int)(btl_chr_pos_dat_sub[s_area, 1] * 100f)) - KEY_DIR_ALL;
                                    efe_pos[2] = (int)(btl_chr_pos_dat_sub[s_area, 2] * 100f);
                                    break;

                                case 4:
                                    pos_idx = s_area;
                                    efe_pos[0] = (int)(btl_chr_pos_dat_sub[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_chr_pos_dat_sub[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_chr_pos_dat_sub[pos_idx, 2] * 100f);
                                    break;

                                case 5:
                                    efe_pos[0] = -790;
                                    efe_pos[1] = KEY_DIR_18;
                                    efe_pos[2] = 0;
                                    break;
                            }
                        }
                        else
                        {
                            switch (exp_tbl[tbl1, 1])
                            {
                                case 0:
                                    // Areas from 9 up are rebased by 9 before the same grouping,
                                    // and this placement picks the middle of the group: area 13
                                    // gives (13 - 9) / 3 * 3 + 1 = 4.
                                    pos_idx = (gameLibWork.btl_chr_area[tag] - 9) / 3 * 3 + 1;
                                    efe_pos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
                                    break;

                                case 1:
                                    pos_idx = (gameLibWork.btl_chr_area[tag] - 9) % 3;
                                    efe_pos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
                                    break;

                                case 2:
                                    efe_pos[0] = -520;
                                    efe_pos[1] = KEY_DIR_ANA_ALL;
                                    efe_pos[2] = 0;
                                    break;

                                case 3:
                                    pos_idx = s_area - 9;
                                    efe_pos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f) + 75;
                                    efe_pos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f) - 70;
                                    efe_pos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
                                    break;

                                case 4:
                                    pos_idx = s_area - 9;
                                    efe_pos[0] = (int)(btl_mon_pos_dat[pos_idx, 0] * 100f);
                                    efe_pos[1] = (int)(btl_mon_pos_dat[pos_idx, 1] * 100f);
                                    efe_pos[2] = (int)(btl_mon_pos_dat[pos_idx, 2] * 100f);
                                    break;

                                case 5:
                                    efe_pos[0] = -355;
                                    efe_pos[1] = 75;
                                    efe_pos[2] = 0;
                                    break;
                            }
                        }
                        // Only the first row that matches is used.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Expands a linked number into several effect requests. ani_no minus 360 selects a row of
        /// ani_exp_tbl, and each row holds (effect number, delay) pairs ended by -1. With 42 rows,
        /// only 360 to 401 index the table. Each pair is requested at the caller's position as
        /// moved by pos_mov_efe_chk. The return value is the slot from the last efe_req call made,
        /// or -1 if none was made.
        /// </summary>
        private int ani_link_req(int ani_no, int x, int y, int z, int mode, int wait, float size, Vector3 tag, Vector3 tag2)
        {
            int ef_no = -1;
            int start = 0;
            int[] pos = new int[3];
            short[][] ani_exp_tbl = new short[][]
            {
                new short[] { KEY_DIR_27, 0, KEY_DIR_28, 150, -1 },
                new short[] { -42, 0, KEY_DIR_28, 0, -1 },
                new short[] { -43, 0, -44, 0, -1 },
                new short[] { 95, 0, 98, KEY_DIR_ANA_ALL, -1 },
                new short[] { 96, 0, 95, 200, 97, 200, -1 },
                new short[] { 105, 0, 104, KEY_DIR_ANA_ALL, -1 },
                new short[] { -120, 0, 293, 0, -1 },
                new short[] { 288, 0, 106, KEY_DIR_SC_DN, -1 },
                new short[] { -96, 0, -105, 200, -107, 200, -1 },
                new short[] { 105, 0, 290, 100, -1 },
                new short[] { 95, 0, 108, KEY_DIR_ANA_ALL, -1 },
                new short[] { 95, 0, 291, KEY_DIR_ANA_ALL, -1 },
                new short[] { -314, 0, -313, 200, -292, 200, -1 },
                new short[] { -143, 0, -310, 0, -1 },
                new short[] { 95, 0, 112, KEY_DIR_ANA_ALL, 113, KEY_DIR_ANA_ALL, -1 },
                new short[] { KEY_DIR_10, 0, 115, KEY_DIR_ANA_ALL, -1 },
                new short[] { 117, 0, 118, KEY_DIR_ANA_ALL, -1 },
                new short[] { 114, 0, 295, KEY_DIR_ANA_ALL, -1 },
                new short[] { -297, 0, 167, 150, -1 },
                new short[] { 121, 0, 122, KEY_DIR_SC_DN, -1 },
                new short[] { 121, 0, 124, KEY_DIR_SC_DN, -1 },
                new short[] { -302, 0, 102, 10, -1 },
                new short[] { 128, 0, 301, 0, -1 },
                new short[] { 130, 0, 131, 200, -1 },
                new short[] { 130, 0, 134, 200, -1 },
                new short[] { 136, 0, 137, KEY_DIR_ANA_ALL, -1 },
                new short[] { 136, 0, 138, 0, -1 },
                new short[] { -169, 0, 141, 300, -1 },
                new short[] { 173, 0, 303, 200, -1 },
                new short[] { -174, 0, 175, 350, -1 },
                new short[] { 152, 0, 153, 0, -1 },
                new short[] { 149, 0, 150, 0, -1 },
                new short[] { -160, 0, 161, 400, -1 },
                new short[] { 162, 0, 163, 0, -1 },
                new short[] { 152, 0, 159, 0, -1 },
                new short[] { 157, 0, 156, 0, -1 },
                new short[] { 281, 0, 282, 295, -1 },
                new short[] { KEY_DIR_25, 0, 275, 100, -1 },
                new short[] { 276, 0, 284, KEY_DIR_ANA_ALL, -1 },
                new short[] { -285, 0, 80, 0, -1 },
                new short[] { -84, 0, -305, 0, -1 },
                new short[] { 114, 0, 296, KEY_DIR_ANA_ALL, 177, KEY_DIR_ANA_ALL, -1 }
            };
            int exp_mode = mode;
            ani_no -= 360;
            start = shared_data.efe_req_idx_start;
            // Pairs are read two shorts at a time, and the loop ends at the -1 that stands in the
            // next number position.
            for (int efe_idx = 0; ani_exp_tbl[ani_no][efe_idx * 2] != -1; efe_idx++)
            {
                int tmp_efe_idx = ani_exp_tbl[ani_no][efe_idx * 2];
                // A negative number marks a once-only entry: its absolute value is the effect, and
                // the pair is registered below so later calls with the same pair skip it. Row 1,
                // for instance, starts with -42 and delay 0. Any entry, negative or not, is
                // skipped while its pair is registered.
                if (tmp_efe_idx < 0)
                {
                    tmp_efe_idx = -tmp_efe_idx;
                }
                if (one_draw_efe_chk(tmp_efe_idx, ani_exp_tbl[ani_no][(efe_idx * 2) + 1]) == 0)
                {
                    if (ani_exp_tbl[ani_no][efe_idx * 2] < 0)
                    {
                        one_draw_efe_no_set(tmp_efe_idx, ani_exp_tbl[ani_no][(efe_idx * 2) + 1]);
                    }
                    mode = exp_mode;
                    pos[0] = x;
                    pos[1] = y;
                    pos[2] = z;
                    // The position lookup uses the absolute number before any offset below is
                    // subtracted, with mode acting as the 1-based character index.
                    pos_mov_efe_chk(tmp_efe_idx, mode, gameLibWork.area_check, pos);
                    // Numbers at or above SYS_KEY_BUTTON_MOVE_END are tested first; they are
                    // requested at tag's position in hundredths with that threshold subtracted.
                    // Both offset forms are skipped when mode - 1 equals btl_act_que_tbl[0].
                    if (ani_exp_tbl[ani_no][efe_idx * 2] >= SYS_KEY_BUTTON_MOVE_END)
                    {
                        tmp_efe_idx = ani_exp_tbl[ani_no][efe_idx * 2] - SYS_KEY_BUTTON_MOVE_END;
                        if (mode - 1 != gameLibWork.btl_act_que_tbl[0])
                        {
                            // The wait is negated so draw_req_effect treats it as a delay: table
                            // delay 200 with a caller wait of 0 gives mk_wait -200, which spawns
                            // with a 2.0 delay.
                            ef_no = efe_req(0, tmp_efe_idx, (int)(tag.x * 100f), (int)(tag.y * 100f), (int)(tag.z * 100f), mode, (ani_exp_tbl[ani_no][(efe_idx * 2) + 1] + ((wait * 100) / KEY_DIR_18)) * -1, 0, size, tag, tag2);
                        }
                    }
                    else if (ani_exp_tbl[ani_no][efe_idx * 2] >= SYS_KEY_BUTTON_OFF)
                    {
                        // Numbers at or above SYS_KEY_BUTTON_OFF are requested at the moved
                        // position with that threshold subtracted.
                        tmp_efe_idx = ani_exp_tbl[ani_no][efe_idx * 2] - SYS_KEY_BUTTON_OFF;
                        if (mode - 1 != gameLibWork.btl_act_que_tbl[0])
                        {
                            ef_no = efe_req(0, tmp_efe_idx, pos[0], pos[1], pos[2], mode, (ani_exp_tbl[ani_no][(efe_idx * 2) + 1] + ((wait * 100) / KEY_DIR_18)) * -1, 0, size, tag, tag2);
                        }
                    }
                    else
                    {
                        ef_no = efe_req(0, tmp_efe_idx, pos[0], pos[1], pos[2], mode, (ani_exp_tbl[ani_no][(efe_idx * 2) + 1] + ((wait * 100) / KEY_DIR_18)) * -1, 0, size, tag, tag2);
                    }
                }
                // efe_req sets efe_req_idx_start to 0 on every call, so it is restored here to
                // keep every entry scanning from the same start slot. effect_data_num counts each
                // table entry, including skipped ones.
                shared_data.efe_req_idx_start = (short)start;
                shared_data.effect_data_num++;
            }
            // The scan start is left at 0 afterwards so later single requests scan from slot 0.
            shared_data.efe_req_idx_start = 0;
            return ef_no;
        }

        /// <summary>
        /// Builds the resource name for particle number no: "ef" plus the number padded to three
        /// digits, so 7 gives "ef007". When japan is false, numbers listed in j_no (ended by -1)
        /// get an extra "e" in front, giving names that start with "eef".
        /// </summary>
        private string pefe_name_get(int no)
        {
            string name;
            string add = string.Empty;
            if (!japan)
            {
                int[] j_no = new int[] { 0xba, -1 };
                for (int i = 0; j_no[i] != -1; i++)
                {
                    if (j_no[i] == no)
                    {
                        add = "e";
                        break;
                    }
                }
            }
            name = string.Format("{0}ef{1:D3}", add, no);
            return name;
        }

        /// <summary>
        /// Spawns one particle effect. It stores speed (column 6 of pefe_dat_tbl times 1.2), delay,
        /// and size (column 3 times size) in the req_efe_* fields. It then instantiates the prefab
        /// loaded from Resources under "efe/" plus the pefe_name_get name, and hands it to the
        /// ParticleScript2 component on the object named "Particle2". Columns 0..2 of the row
        /// offset the position, and columns 3..5 times size give the three scale values.
        /// </summary>
        private void efe_particle_set(int no, float x, float y, float z, float rot_y, float z_vec, float size, float wait, Vector3 tag, Vector3 tag2, string par_name)
        {
            req_efe_speed = ((float)pefe_dat_tbl[no, 6]) * 1.2f;
            req_efe_delay = wait;
            req_efe_size = ((float)pefe_dat_tbl[no, 3]) * size;
            GameObject Child = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("efe/" + pefe_name_get(no)));
            Renderer[] RenderTbl = Child.GetComponentsInChildren<Renderer>();
            // GameObject.Find only returns active objects, so a Particle2 object must be active in
            // the scene when this runs.
            ParticleScript2 ParticleMake = (ParticleScript2)GameObject.Find("Particle2").GetComponent("ParticleScript2");
            // tag and tag2 are Vector3 struct copies, so these offsets change only what is passed
            // on. tag2's y offset is scaled by size while tag's is not.
            tag.x += pefe_dat_tbl[no, 0];
            tag.y += pefe_dat_tbl[no, 1];
            tag.z += pefe_dat_tbl[no, 2];
            tag2.x += pefe_dat_tbl[no, 0];
            tag2.y += pefe_dat_tbl[no, 1] * size;
            tag2.z += pefe_dat_tbl[no, 2];
            // The z position is pushed back by an extra 2 units, and sys_save[KEY_DIR_14] is
            // passed divided by 100.
            ParticleMake.make_particle2(Child, (x + pefe_dat_tbl[no, 0]), (y + (pefe_dat_tbl[no, 1] * size)), (z + pefe_dat_tbl[no, 2]) + 2f, ((float)pefe_dat_tbl[no, 3]) * size, ((float)pefe_dat_tbl[no, 4]) * size, ((float)pefe_dat_tbl[no, 5]) * size, rot_y, z_vec, wait, tag, tag2, par_name, ((float)gameLibWork.sys_save[KEY_DIR_14]) / 100f, gameLibWork.ren_efe_req_flg);
        }

        private void _setColor(int col)
        {
            setColor(col);
        }

        /// <summary>
        /// Draws a whole loaded image at its natural size with a white tint and the shared
        /// sprite_hanten_flg. Coordinates are doubled when draw_pos_bai_flg is set, then shifted by
        /// the shared 2D offset. An all_img entry of -1 means nothing is drawn.
        /// </summary>
        private void java__drawImageNum(int idx, int x, int y)
        {
            if (draw_pos_bai_flg != 0)
            {
                x *= 2;
                y *= 2;
            }
            x += shared_data.sys_2d_ofs_x;
            y += shared_data.sys_2d_ofs_y;
            if (shared_data.all_img[idx] != -1)
            {
                Color col1 = new Color(1f, 1f, 1f, 1f);
                drawImage(shared_data.all_img[idx], x, y, 0f, 0f, tex_getWidth(shared_data.all_img[idx]), tex_getHeight(shared_data.all_img[idx]), 1f, 1f, 0f, 0, 0, col1, col1, col1, col1, 0, shared_data.sprite_hanten_flg);
            }
        }

        private void fillRoundRect(int x, int y, int sx, int sy, int aw, int ah)
        {
        }

        /// <summary>
        /// Forwards to __fillRect with no doubling and no offset; draw_sikaku_3d adds the offset
        /// itself before calling this.
        /// </summary>
        private void fillRect(int x1, int y1, int sx, int dankai_sz)
        {
            __fillRect(x1, y1, sx, dankai_sz);
        }

        /// <summary>
        /// Uses cos(a) = sin(90 - a), with one wrap of 360 to keep the argument non-negative. For
        /// example 120 becomes -30, then 330, and sin_get(330) is negative, as cos 120 is.
        /// </summary>
        private int cos_get(int ang)
        {
            ang = 90 - ang;
            if (ang < 0)
            {
                ang += 360;
            }
            return sin_get(ang);
        }

        /// <summary>
        /// Returns sine from the quarter-wave table sin90_tbl, indexed 0..90, on the table's
        /// integer scale. After one wrap of 360, angles above 180 are reduced by 180 with the sign
        /// flipped, and 91..180 are mirrored to 180 - ang. For example 270 gives -sin90_tbl[90],
        /// and 135 reads sin90_tbl[45].
        /// </summary>
        private int sin_get(int ang)
        {
            int f = 1;
            if (ang < 0)
            {
                ang += 360;
            }
            else if (ang >= 360)
            {
                ang -= 360;
            }
            if (ang > 180)
            {
                ang -= 180;
                f = -1;
            }
            if (ang <= 90)
            {
                f *= this.sin90_tbl[ang];
            }
            else if (ang <= 180)
            {
                f *= this.sin90_tbl[180 - ang];
            }
            return f;
        }

        /// <summary>
        /// Rectangle fill in 2D coordinates. A full-screen request (0, 0, 960, 640) is widened to
        /// screen_width starting at -screen_ofx when screen_ofx is nonzero; this test runs on the
        /// undoubled values. Then coordinates and sizes are doubled when draw_pos_bai_flg is set,
        /// and the 2D offset is added.
        /// </summary>
        private void _fillRect(int x, int y, int sx, int sy)
        {
            if (screen_ofx != 0 && x == 0 && y == 0 && sx == 960 && sy == 640)
            {
                x = -screen_ofx;
                sx = screen_width;
            }
            if (draw_pos_bai_flg != 0)
            {
                x *= 2;
                y *= 2;
                sx *= 2;
                sy *= 2;
            }
            x += shared_data.sys_2d_ofs_x;
            y += shared_data.sys_2d_ofs_y;
            __fillRect(x, y, sx, sy);
        }

        private void _drawLine(int sx, int sy, int ex, int ey)
        {
            drawLine(sx, sy, ex, ey);
        }

        /// <summary>
        /// Reads a whole file through sysFile.fread_buff and copies at most data_size bytes into
        /// data starting at sta_idx. It returns the count copied, or -1 when the read yields no
        /// bytes; a 10-byte file with data_size 64 returns 10. BlockCopy copies raw bytes, so
        /// values above 127 become negative sbytes, and data must hold sta_idx plus the count or
        /// BlockCopy throws.
        /// </summary>
        private int file_read(string fname, sbyte[] data, int sta_idx, int data_size)
        {
            int o_len = 0;
            byte[] o_data = sysFile.fread_buff(fname, out o_len);
            if (o_len == 0)
            {
                return -1;
            }
            if (data_size > o_len)
            {
                data_size = o_len;
            }
            Buffer.BlockCopy(o_data, 0, data, sta_idx, data_size);
            o_data = null;
            return data_size;
        }

        /// <summary>
        /// Centered string at coordinates doubled when draw_pos_bai_flg is set, then offset; the
        /// return value is always 0.
        /// </summary>
        private int _drawStringWidthCenter(string str, int x, int y)
        {
            if (draw_pos_bai_flg != 0)
            {
                x *= 2;
                y *= 2;
            }
            x += shared_data.sys_2d_ofs_x;
            y += shared_data.sys_2d_ofs_y;
            _drawStringCenter(str, x, y);
            return 0;
        }

        /// <summary>
        /// Same coordinate handling as _drawStringWidthCenter, but it calls drawString.
        /// </summary>
        private void _drawStringWidth(string str, int x, int y)
        {
            if (draw_pos_bai_flg != 0)
            {
                x *= 2;
                y *= 2;
            }
            x += shared_data.sys_2d_ofs_x;
            y += shared_data.sys_2d_ofs_y;
            drawString(str, x, y);
        }

        /// <summary>
        /// Draws the source rectangle (wx, wy, szx, szy) of texture tex_idx at (x, y). The
        /// destination is doubled by draw_pos_bai_flg and the source rectangle separately by
        /// draw_cut_bai_flg. The 2D offset plus offwidth/offheight is added only when mode is
        /// nonzero, and a tex_idx of -1 draws nothing.
        /// </summary>
        private void drawAtPointMapBuff_Write(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
        {
            if (draw_pos_bai_flg != 0)
            {
                x *= 2;
                y *= 2;
            }
            if (draw_cut_bai_flg != 0)
            {
                wx *= 2;
                wy *= 2;
                szx *= 2;
                szy *= 2;
            }
            if (mode != 0)
            {
                x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
                y += shared_data.sys_2d_ofs_y + shared_data.offheight;
            }
            if (tex_idx != -1)
            {
                Color col1 = new Color(1f, 1f, 1f, 1f);
                drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, col1, col1, col1, col1, 0, 0);
            }
        }
    }
