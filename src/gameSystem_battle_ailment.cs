/*
 * Handles two battle effects on a character slot index shared by the GameLib battle arrays, where
 * indices below btl_ply_max are players and the rest are monsters. jyogai_set takes a character
 * out of the fight: it zeroes HP, drops the character from the action queue, updates death counts,
 * sends the model toward an offset reference object, rewrites its flag words and logs a message.
 * kyoutuu_stat_set dispatches on an effect code. Codes 4 to 7 go through para_chg_dat_set. Codes 8
 * to 13, 15 and 16 go through btl_status_set, then read app.attack_hit_flg to choose between
 * starting a counter and showing a miss.
 */
using UnityEngine;

public partial class gameSystem
{
    public const int KEY_DIR_0 = 12;
    public const int KEY_DIR_1 = 13;
    public const int KEY_DIR_3 = 15;
    public const int KEY_DIR_4 = 16;
    public const int KEY_DIR_5 = 17;
    public const int KEY_DIR_6 = 18;
    public const int KEY_DIR_18 = 30;
    public const int SYS_KEY_BUTTON_ON = 256;
    /// <summary>
    /// Chooses which of the two log strings jyogai_set writes; both pass the same KEY_DIR_18 value.
    /// </summary>
    public static bool japan;

    /// <summary>
    /// Knocks character idx out of the battle. The kept effect is killed and its slot left at -1. A
    /// player adds to both btl_chr_death and btl_ply_death, while a monster adds to btl_chr_death
    /// and lowers btl_mst_max.
    /// </summary>
    private void jyogai_set(gameSystem.GameLib app, int idx)
    {
        efe_kill(app.edri_efe_buf_keep[idx]);
        app.edri_efe_buf_keep[idx] = -1;
        app.btl_chr_hp[idx] = 0;

        btl_que_chr_del(app, idx);

        app.btl_chr_death++;
        if (idx < app.btl_ply_max)
        {
            app.btl_ply_death++;
            // The player's reference object index is read from scr_hensu[269 + idx], and the
            // target point is that object's position shifted 5 units toward negative x.
            Vector3 jyogai_req = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + idx]].transform.position;
            jyogai_req.x -= 5.0f;
            btl_chr_trans_req_set(app, idx, jyogai_req, 20.0f, 10, 0);

            // Only players get their color reset to white at full alpha through g3d_col_set_chr.
            app.btl_chr_col[idx, 0] = 1.0f;
            app.btl_chr_col[idx, 1] = 1.0f;
            app.btl_chr_col[idx, 2] = 1.0f;
            g3d_col_set_chr(app, idx, app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], 1.0f, 0);
        }
        else
        {
            app.btl_mst_max--;
            // Monster slots map to reference objects from 8 upward: with btl_ply_max = 4, idx 6
            // uses object 10. The shift is 5 units toward positive x, opposite to the player case.
            Vector3 jyogai_req = GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].transform.position;
            jyogai_req.x += 5.0f;
            btl_chr_trans_req_set(app, idx, jyogai_req, 20.0f, 10, 0);
        }

        // Net effect of the flag steps: btl_chr_flg becomes (old & 0x05BA0000) | 0x80000, so an
        // old value of 0x7FFFFFFF ends as 0x05BA0000, and the listed bits of btl_chr_flg2 are
        // cleared.
        app.btl_chr_flg[idx] &= 0x07BA6000;
        app.btl_chr_flg[idx] &= ~0x42406000;
        app.btl_chr_flg2[idx] &= ~0x10106B28;
        app.btl_chr_flg[idx] |= 0x80000;
        // bcombo_ply_flg is cleared for monsters as well as players.
        app.bcombo_ply_flg = false;

        if (japan)
        {
            btl_msg_log_set2(app, "弾き飛ばされた！", gameSystem.KEY_DIR_18);
        }
        else
        {
            btl_msg_log_set2(app, "Deflected!", gameSystem.KEY_DIR_18);
        }
    }

    private void drain_dam_set(gameSystem.GameLib app, int wait, int mode)
    {
    }

    private void kyoutuu_stat_set(gameSystem.GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg)
    {
        // Cleared first, so in the btl_status_set branches a true value read afterward comes from
        // this call. Codes not listed below change nothing else.
        app.attack_hit_flg = false;
        if (flg == 4)
        {
            // numo is -50 unless the target is a monster and btl_esc_flg is false, which gives
            // -25. The seventh argument is 5 when btl_com_dat is 8, else 8. Codes 4, 7, 6 and 5
            // differ only in the code passed on and in the KEY_DIR value: 15, 18, 17 and 16.
            int numo = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max) numo = -25;
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 4, 5, 5, gameSystem.KEY_DIR_3, numo, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 4, 5, 8, gameSystem.KEY_DIR_3, numo, miss_flg);
            }
            // Set for each code handled by para_chg_dat_set, whatever the outcome.
            app.ply_stat_draw_flg = 1;
        }
        else if (flg == 7)
        {
            int numo = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max) numo = -25;
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 7, 5, 5, gameSystem.KEY_DIR_6, numo, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 7, 5, 8, gameSystem.KEY_DIR_6, numo, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }
        else if (flg == 6)
        {
            int numo = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max) numo = -25;
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 6, 5, 5, gameSystem.KEY_DIR_5, numo, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 6, 5, 8, gameSystem.KEY_DIR_5, numo, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }
        else if (flg == 5)
        {
            int numo = -50;
            if (!app.btl_esc_flg && tag >= app.btl_ply_max) numo = -25;
            if (app.btl_com_dat == 8)
            {
                para_chg_dat_set(app, tag, num, wait, 5, 5, 5, gameSystem.KEY_DIR_4, numo, miss_flg);
            }
            else
            {
                para_chg_dat_set(app, tag, num, wait, 5, 5, 8, gameSystem.KEY_DIR_4, numo, miss_flg);
            }
            app.ply_stat_draw_flg = 1;
        }
        else if (flg == 11)
        {
            // Codes 11 and 13 also set bit 0x40000 in btl_chr_flg on a hit. Each code passes its
            // own first counter argument: 11→4, 12→5, 13→6, 10→2, 16→7, 9→1, 15→0, 8→3.
            btl_status_set(app, tag, flg, rnd);
            if (app.attack_hit_flg)
            {
                app.btl_chr_flg[tag] |= 0x40000;
                stat_counter_set(app, tag, 4, 3, 5);
            }
            else if (miss_flg != 0)
            {
                // A miss shows a damage display of kind 14 only when miss_flg is nonzero;
                // otherwise nothing is drawn.
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == gameSystem.KEY_DIR_0)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 5, 3, 5);
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == gameSystem.KEY_DIR_1)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                app.btl_chr_flg[tag] |= 0x40000;
                stat_counter_set(app, tag, 6, 3, 5);
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == 10)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 2, 3, 5);
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == gameSystem.KEY_DIR_4)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 7, 3, 5);
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == 9)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                stat_counter_set(app, tag, 1, 3, 5);
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == gameSystem.KEY_DIR_3)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                // If the target already has stat bit 0x100, the hit clears bits 0x8100 instead of
                // starting a counter. Codes 15 and 8 pass 5 rather than 3 as the second counter
                // argument.
                if ((app.btl_chr_stat[tag] & gameSystem.SYS_KEY_BUTTON_ON) != 0)
                {
                    app.btl_chr_stat[tag] &= ~0x8100;
                }
                else
                {
                    stat_counter_set(app, tag, 0, 5, 5);
                }
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
        else if (flg == 8)
        {
            btl_status_set(app, tag, flg, rnd);

            if (app.attack_hit_flg)
            {
                // Code 8 mirrors code 15 but tests bit 0x8000, and clears both 0x8000 and 0x100
                // when it is present.
                if ((app.btl_chr_stat[tag] & 0x8000) != 0)
                {
                    app.btl_chr_stat[tag] &= ~0x8100;
                }
                else
                {
                    stat_counter_set(app, tag, 3, 5, 5);
                }
            }
            else if (miss_flg != 0)
            {
                dam_draw_req(app, tag, 0, 0, 14, wait);
            }
        }
    }
}
