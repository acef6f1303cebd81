/*
 * Resolves what happens to one target character when an action lands, inside a partial battle
 * class. One branch applies a used item's effect and the other applies a weapon attack's hit. Both
 * branches take the acting character from the front of app.btl_act_que_tbl and the target from
 * idx. They read and write shared battle state on app, such as btl_damage_point, attack_hit_flg,
 * dam_draw_position and btl_pha. Damage, status, gauge and revival changes go through helper calls
 * like dam_draw_req, kyoutuu_stat_set and para_chg_dat_set, and this code picks which helper runs,
 * with which values and on which frame: the item branch acts only when btlaniTime is 0, while the
 * attack branch also runs on frames where atk_hit_draw_flg2 is set.
 */
using UnityEngine;
using System;

public partial class gameSystem
{
    /// <summary>
    /// Applies the current action's result to target idx, choosing the branch by app.btl_effect.
    /// Character indices below app.btl_ply_max are players and those at or above are enemies, whose
    /// per-enemy tables are read at idx - btl_ply_max. Nothing is returned; all results go into app
    /// and through the helper calls. Many steps test btlaniTime and the draw flags, so what one
    /// call does depends on the animation frame it is made on.
    /// </summary>
    void btl_efe_draw(GameLib app, int idx)
    {
        int i, j;
        int temp = 0;
        int chr;
        int dam;
        int hit;
        int num;
        int rate;
        bool instant_death = false;
		int nuki_hosei;

		// nuki_hosei starts as keep_atk_wait and has extra amounts added in places (8 on a strong
		// hit, 14 on the btlaniTime 0 frame, KEY_DIR_18 for some enemy attackers, per-weapon
		// offsets). It is passed on as the offset argument of dam_draw_req_sub, dam_draw_req,
		// plu_hit_dam_set and para_chg_dat_set.
		nuki_hosei = app.keep_atk_wait;

        // The body runs when any one of these holds: btlemyTime is 0, the queue-front actor is a
        // player, the target still has HP, the target is a player, btl_auto_flg is set, or
        // sys_save[KEY_DIR_10] is 0. It is therefore skipped only for an enemy target with HP of 0
        // or less, hit by an enemy-side actor, while btlemyTime is nonzero, auto is off and that
        // save entry is nonzero.
        if (app.btlemyTime == 0 || app.btl_act_que_tbl[0] < app.btl_ply_max || app.btl_chr_hp[idx] > 0 || idx < app.btl_ply_max || app.btl_auto_flg || app.sys_save[KEY_DIR_10] == 0)
        {
            i = app.btl_chr_down_x[idx];
            j = app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1);

            // btl_effect 14 is the item-use branch, and 13 and 20 share the attack-hit branch; any
            // other value falls through the switch and nothing happens.
            switch (app.btl_effect)
            {
                case 14:

                    // Item results are applied once, on the frame where btlaniTime is 0, and only
                    // when no visual effect is still pending: either battle_efe_idx is -1 or the
                    // efe_buff_data_efe_no slot it points to holds -1.
                    if (app.btlaniTime == 0)
                    {
                        if (app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[(int)app.battle_efe_idx] == -1)
                        {
                            // When an enemy is given the item it had requested in
                            // emy_req_use_item, bit 0x1 of btl_chr_flg3 records that use. The
                            // comparison is made on the item id, have_item_list[itemIdx], not on
                            // the list slot.
                            if (idx >= app.btl_ply_max && app.emy_req_use_item[idx - app.btl_ply_max] == app.have_item_list[app.itemIdx])
                            {
                                app.btl_chr_flg3[idx] |= 0x1; //アイテム使用した
                            }

                            app.attack_hit_flg = true;
                            // A target whose btl_chr_def is -1 gets no item effect unless the
                            // item's column 2 carries bit 0x10000000. A zero-value draw request is
                            // issued instead, and even that is skipped when the current skill's
                            // column 2 is 1.
                            if (app.btl_chr_def[idx] == -1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000000) == 0)
                            {
                                if (skill_data_tbl[app.skillIdxSta][2] != 1)
                                {
                                    dam_draw_req(app, idx, 0, 0, 10, 0);
                                }

                                app.btl_pha = KEY_DIR_20;
                            }
                            else if (app.btl_chr_hp[idx] > 0)
                            {
                                app.dam_draw_position = 0;
                                // The support chain is taken only when btl_damage_point is -1 and
                                // column 2 has none of the bits in 0x13f50000. Any of those bits,
                                // or a prepared damage value, sends the item to the heal and
                                // damage chain further down. Example: column 2 = 0x800 gives 0x800
                                // & 0x13f50000 = 0, so with btl_damage_point at -1 the item lowers
                                // into the support chain and reaches the 0x800 stat branch.
                                if (app.btl_damage_point == -1 && (item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x13f50000) == 0)
                                {
                                    // The phase is set before the chain, so every support effect
                                    // leaves btl_pha at KEY_DIR_20; the 0x4000, 0x2000 and 0x20000
                                    // branches assign it again.
                                    app.btl_pha = KEY_DIR_20;
                                    if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_20) != 0)
                                    {
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_ON) != 0)
                                    {
                                        // Column 3 is the value handed to para_chg_dat_set. The
                                        // four stat-change branches differ only in the fifth
                                        // argument (1, 2, 0, 3) and the eighth (KEY_DIR_0,
                                        // KEY_DIR_1, 11, 14), and all use KEY_DIR_ANA_ALL as the
                                        // rate.
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        para_chg_dat_set(app, idx, temp, 0, 1, 5, 8, KEY_DIR_0, KEY_DIR_ANA_ALL, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_OFF) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        para_chg_dat_set(app, idx, temp, 0, 2, 5, 8, KEY_DIR_1, KEY_DIR_ANA_ALL, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        para_chg_dat_set(app, idx, temp, 0, 0, 5, 8, 11, KEY_DIR_ANA_ALL, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        para_chg_dat_set(app, idx, temp, 0, 3, 5, 8, 14, KEY_DIR_ANA_ALL, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80000) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        // Column 3 goes to para_all_up_set as its amount argument,
                                        // with 0 as the last argument.
                                        para_all_up_set(app, idx, temp, 0);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4000) != 0)
                                    {
                                        // The 0x4000 and 0x2000 branches each set their own bit
                                        // through btl_chr_flg_set and start a stat counter. The
                                        // 0x2000 branch also clears bit 0x4000 of btl_chr_flg2.
                                        btl_chr_flg_set(app, idx, 0x4000);
                                        stat_counter_set(app, idx, KEY_DIR_3, 4, 6);
                                        app.btl_pha = KEY_DIR_20;
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000) != 0)
                                    {
                                        btl_chr_flg_set(app, idx, 0x2000);
                                        stat_counter_set(app, idx, 8, 4, 6);
                                        app.btl_chr_flg2[idx] &= (~0x4000);
                                        app.btl_pha = KEY_DIR_20;
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x8000000) != 0)
                                    {
                                        // Column 3 is added to the target's gauge through
                                        // tr_gauge_add, and then targeting is reset. This branch
                                        // leaves btl_pha as set before the chain.
                                        tr_gauge_add(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                        btl_target_reset(app);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x20000) != 0)
                                    {
                                        // Bit 4 of btl_chr_flg2 and stat bit 0x4000 work as a
                                        // pair. If the flag bit is clear, both are set and a
                                        // counter starts. If it is set and fly_down_chk returns
                                        // nonzero, both are cleared. Otherwise only a zero-value
                                        // draw is requested.
                                        if ((app.btl_chr_flg2[idx] & 4) == 0)
                                        {
                                            app.btl_chr_flg2[idx] |= 4;
                                            app.btl_chr_stat[idx] |= 0x4000;

                                            stat_counter_set(app, idx, KEY_DIR_9, 5, 5);
                                        }
                                        else if (fly_down_chk(app, idx) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= ~4;
                                            app.btl_chr_stat[idx] &= (~0x4000);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 10, 0);
                                        }

                                        app.btl_pha = KEY_DIR_20;
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1000) != 0)
                                    {
                                        // rare_percentage_up rises by KEY_DIR_13 and is clamped at
                                        // 100, so repeated use cannot push it past 100.
                                        app.rare_percentage_up += KEY_DIR_13;
                                        if (app.rare_percentage_up > 100)
                                        {
                                            app.rare_percentage_up = 100;
                                        }

                                        btl_target_reset(app);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 8) != 0)
                                    {
                                        // Bits 8 and KEY_DIR_4 both call kyoutuu_stat_set with
                                        // column 3 as the fifth argument and 1 as the last. Only
                                        // the status type passed differs: KEY_DIR_3 or 8.
                                        kyoutuu_stat_set(app, idx, KEY_DIR_3, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_4) != 0)
                                    {
                                        kyoutuu_stat_set(app, idx, 8, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3], 0, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x8000) != 0)
                                    {
                                        // The gauge slot is found indirectly: scr_hensu[269 + idx]
                                        // holds a number for the target, and 800 plus that number
                                        // indexes the gauge in scr_hensu. The amount comes from
                                        // item_skill_gage_add_tbl at the item id minus KEY_DIR_1,
                                        // and the total is clamped at 900. Example: a gauge of 500
                                        // plus an amount of 600 gives 1100, which is stored as
                                        // 900.
                                        app.scr_hensu[800 + app.scr_hensu[269 + idx]] += item_skill_gage_add_tbl[app.have_item_list[app.itemIdx] - KEY_DIR_1];
                                        if (app.scr_hensu[800 + app.scr_hensu[269 + idx]] > 900)
                                        {
                                            app.scr_hensu[800 + app.scr_hensu[269 + idx]] = 900;
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x80) != 0)
                                    {
                                        // Column 3 selects which bonus flag is raised: 0 sets
                                        // btl_sp_up_flg, 1 sets btl_gold_up_flg, and any other
                                        // value sets btl_exp_up_flg.
                                        if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 0)
                                        {
                                            app.btl_sp_up_flg = true;
                                        }
                                        else if (item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] == 1)
                                        {
                                            app.btl_gold_up_flg = true;
                                        }
                                        else
                                        {
                                            app.btl_exp_up_flg = true;
                                        }

                                        btl_target_reset(app);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x4000000) != 0)
                                    {
                                        // This branch acts only when bit 0x2000000 of btl_chr_flg2
                                        // is set. The bit is cleared and a scale request is made
                                        // back to btl_chr_scale_kp[idx, 0], converted to a whole
                                        // percentage (a kept scale of 1.0 becomes 100). Without
                                        // the bit, nothing happens.
                                        if ((app.btl_chr_flg2[idx] & 0x2000000) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= ~0x2000000;

                                            btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), KEY_DIR_18, 10);
                                        }
                                    }
                                    else
                                    {
                                        // Items with none of the tested bits pass column 3 to
                                        // btl_statu_reset for the target.
                                        btl_statu_reset(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                    }

                                    // Bit 0x10000000 is cleared on the acting character at the
                                    // queue front, not on the target.
                                    app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= (~0x10000000);
                                }
                                else
                                {
                                    // Heal and damage chain for a living target. Like the support
                                    // chain, it ends by setting btl_pha to KEY_DIR_20 whichever
                                    // branch ran.
                                    if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 2) != 0)
                                    {
                                        // With bits 2 and 0x1 both set, two requests are made,
                                        // with dam_draw_position reset to 0 between them. The
                                        // first draws the amount from row 0 of
                                        // item_heal_hmp_add_tbl at item_dat_tbl[item][2] - 14 (a
                                        // value of 16 reads index 2). The second draws
                                        // btl_damage_point with third argument 1. In this file the
                                        // third argument is 0 beside HP values and 1 beside SP
                                        // values.
                                        if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1) != 0)
                                        {
                                            dam_draw_req(app, idx, item_heal_hmp_add_tbl[0][item_dat_tbl[app.have_item_list[app.itemIdx]][2] - 14], 0, 10, 0);
                                            app.dam_draw_position = 0;
                                            dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, 8);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, app.btl_damage_point, 1, KEY_DIR_8, 0);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000000) != 0)
                                    {
                                        // Bit 0x2000000 on a living target draws full HP and full
                                        // SP. It clears two status groups through btl_statu_reset
                                        // with 0x13e00 and 0x8100, and undoes the 0x2000000 scale
                                        // flag the same way as the 0x4000000 branch.
                                        dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, 10, 0);
                                        app.dam_draw_position = 0;
                                        dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_8, 8);
                                        btl_statu_reset(app, idx, 0x13e00);
                                        btl_statu_reset(app, idx, 0x8100);
                                        if ((app.btl_chr_flg2[idx] & 0x2000000) != 0)
                                        {
                                            app.btl_chr_flg2[idx] &= ~0x2000000;
                                            btl_chr_scale_req_set(app, idx, (int)(app.btl_chr_scale_kp[idx, 0] * 100), KEY_DIR_18, 10);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & USER_KEY_BUTTON_MAX) != 0)
                                    {
                                        // Attack items compute damage here with btl_damage_get,
                                        // from the acting character onto idx; a skill column 2 of
                                        // 1 skips all of it. When column 2 is 3, mode 0 is used
                                        // and the result is scaled by column 7 as a percentage: a
                                        // base of 200 with column 7 of 150 gives 200 * 150 / 100 =
                                        // 300. Integer division drops any fraction.
                                        if (skill_data_tbl[app.skillIdxSta][2] != 1)
                                        {
                                            app.attack_hit_flg = false;
                                            app.attack_hit_flg = true;
                                            if (skill_data_tbl[app.skillIdxSta][2] == 3)
                                            {
                                                app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 0);
                                                app.btl_damage_point = app.btl_damage_point * skill_data_tbl[app.skillIdxSta][7] / 100;
                                            }
                                            else
                                            {
                                                app.btl_damage_point = btl_damage_get(app, app.btl_act_que_tbl[0], idx, 1);
                                            }

                                            // The damage is requested negated, so 300 is passed as
                                            // -300, and dam_ani_time is set to 4.
                                            dam_draw_req(app, idx, app.btl_damage_point * (-1), KEY_DIR_8, 14, 0);
                                            app.dam_ani_time = 4;
                                            if (app.btl_chr_def[idx] != -1)
                                            {
                                                // chr is reused here as an offset for each
                                                // kyoutuu_stat_set call. It starts at 7 and rises by
                                                // 7 after each status call, so the calls within one
                                                // hit receive 7, 14 and 21 in turn.
                                                chr = 7;
                                                // Column 8 values 9 and KEY_DIR_1 apply only when
                                                // btl_esc_flg is set or the target is a player.
                                                // Column 8 values 5 and 7, and column 9 value 4,
                                                // apply to any target whose btl_chr_def is not -1,
                                                // with column 11 negated as the second argument.
                                                if (app.btl_esc_flg || idx < app.btl_ply_max)
                                                {
                                                    if (skill_data_tbl[app.skillIdxSta][8] == 9)
                                                    {
                                                        kyoutuu_stat_set(app, idx, 9, 0, skill_data_tbl[app.skillIdxSta][11], chr, 0);
                                                        chr += 7;
                                                    }
                                                    else if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_1)
                                                    {
                                                        kyoutuu_stat_set(app, idx, KEY_DIR_1, 0, skill_data_tbl[app.skillIdxSta][11], chr, 0);
                                                        chr += 7;
                                                    }
                                                }

                                                if (skill_data_tbl[app.skillIdxSta][8] == 5)
                                                {
                                                    kyoutuu_stat_set(app, idx, 5, skill_data_tbl[app.skillIdxSta][11] * (-1), 0, chr, 0);
                                                    chr += 7;
                                                }
                                                else if (skill_data_tbl[app.skillIdxSta][8] == 7)
                                                {
                                                    kyoutuu_stat_set(app, idx, 7, skill_data_tbl[app.skillIdxSta][11] * (-1), 0, chr, 0);
                                                    chr += 7;
                                                }

                                                if (skill_data_tbl[app.skillIdxSta][9] == 4)
                                                {
                                                    kyoutuu_stat_set(app, idx, 4, skill_data_tbl[app.skillIdxSta][11] * (-1), 0, chr, 0);
                                                    chr += 7;
                                                }
                                            }

                                            // If attack_hit_flg is false at this point, after the
                                            // status calls, an extra zero-value draw is requested.
                                            if (!app.attack_hit_flg)
                                            {
                                                dam_draw_req(app, idx, 0, 0, 10, 10);
                                            }
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x1000000) != 0)
                                    {
                                        // Only enemies with btl_emy_no from 162 to 167 inclusive
                                        // are affected. The enemy is set dead through
                                        // btl_death_set, both animation timers are zeroed,
                                        // turuhasi_flg is set and a message is logged. Any other
                                        // target gets a zero-value draw.
                                        if (idx >= app.btl_ply_max && app.btl_emy_no[idx - app.btl_ply_max] >= 162 && app.btl_emy_no[idx - app.btl_ply_max] < 168)
                                        {
                                            app.attack_hit_flg = true;
                                            app.dam_ani_time = app.btlaniTime = 0;
                                            app.turuhasi_flg = true;
                                            btl_death_set(app, idx, 0);
                                            if (japan)
                                                btl_msg_log_set2(app, "岩を砕いた！", 60);
                                            else
                                                btl_msg_log_set2(app, "Broke the boulder!", 60);
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 10, 10);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000000) != 0)
                                    {
                                        // emy_escape_off is set for the battle and a message is
                                        // logged; the target itself is not changed.
                                        app.attack_hit_flg = true;
                                        app.dam_ani_time = app.btlaniTime = 0;
                                        app.emy_escape_off = true;

                                        if (japan)
                                        {
                                            btl_msg_log_set2(app, "敵が逃げれなくなった！", KEY_DIR_18);
                                        }
                                        else
                                        {
                                            btl_msg_log_set2(app, "Enemy is now unable to flee!", KEY_DIR_18);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x40000) != 0)
                                    {
                                        // attack_hit_flg is cleared before the status call, and
                                        // the chr == 103 case reads it afterwards: only if the
                                        // flag is true then are three more statuses set at 200.
                                        // Column 3 picks the status type and column 5 its value.
                                        app.attack_hit_flg = false;
                                        chr = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        dam = item_effect_no_tbl[app.have_item_list[app.itemIdx]][5];
                                        if (app.btl_chr_def[idx] != -1)
                                        {
                                            if (chr == 103)
                                            {
                                                kyoutuu_stat_set(app, idx, 10, 0, dam, 0, 1);
                                                if (app.attack_hit_flg)
                                                {
                                                    kyoutuu_stat_set(app, idx, 9, 0, 200, 0, 0);
                                                    kyoutuu_stat_set(app, idx, KEY_DIR_4, 0, 200, 0, 0);
                                                    kyoutuu_stat_set(app, idx, KEY_DIR_0, 0, 200, 0, 0);
                                                }
                                            }
                                            else
                                            {
                                                kyoutuu_stat_set(app, idx, chr, 0, dam, 0, 1);
                                            }
                                        }
                                        else
                                        {
                                            dam_draw_req(app, idx, 0, 0, 10, 0);
                                        }
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x100000) != 0)
                                    {
                                        // Four stat-down branches share one pattern: column 3 is
                                        // negated as the amount, and the rate is -50, or -25 when
                                        // the target is an enemy and btl_esc_flg is clear.
                                        // Example: column 3 = 20 on an enemy with btl_esc_flg
                                        // clear passes -20 with rate -25. The branches differ only
                                        // in the fifth argument (5, 6, 4, 7) and the eighth.
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] * (-1);
                                        chr = -50;
                                        if (!app.btl_esc_flg && idx >= app.btl_ply_max)
                                        {
                                            chr = -25;
                                        }

                                        para_chg_dat_set(app, idx, temp, 0, 5, 5, 8, KEY_DIR_4, chr, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x200000) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] * (-1);
                                        chr = -50;
                                        if (!app.btl_esc_flg && idx >= app.btl_ply_max)
                                        {
                                            chr = -25;
                                        }

                                        para_chg_dat_set(app, idx, temp, 0, 6, 5, 8, KEY_DIR_5, chr, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x400000) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] * (-1);
                                        chr = -50;
                                        if (!app.btl_esc_flg && idx >= app.btl_ply_max)
                                        {
                                            chr = -25;
                                        }

                                        para_chg_dat_set(app, idx, temp, 0, 4, 5, 8, KEY_DIR_3, chr, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x800000) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3] * (-1);
                                        chr = -50;
                                        if (!app.btl_esc_flg && idx >= app.btl_ply_max)
                                        {
                                            chr = -25;
                                        }

                                        para_chg_dat_set(app, idx, temp, 0, 7, 5, 8, KEY_DIR_6, chr, 1);
                                    }
                                    else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10000) != 0)
                                    {
                                        temp = item_effect_no_tbl[app.have_item_list[app.itemIdx]][3];
                                        // para_all_down_set receives column 3 with 100 as its next
                                        // argument.
                                        para_all_down_set(app, idx, temp, 100, 0, 0);
                                    }
                                    else
                                    {
                                        // Items with none of the tested bits draw btl_damage_point
                                        // unchanged.
                                        dam_draw_req(app, idx, app.btl_damage_point, 0, KEY_DIR_8, 0);
                                    }

                                    app.btl_pha = KEY_DIR_20;
                                }
                            }
                            else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & KEY_DIR_20) != 0)
                            {
                                if (!app.revival_cancel_flg)
                                {
                                    revival_set(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                    if (app.have_item_list[app.itemIdx] == KEY_DIR_6)
                                    {
                                        app.btl_act_que_time_cnt[idx] = 0;
                                    }
                                }
                                else
                                {
                                    dam_draw_req(app, idx, 0, 0, 10, 0);
                                }

                                app.btl_pha = KEY_DIR_20;
                                // Both revival branches clear the message log and clear bit
                                // 0x10000000 on the acting character, as the support chain does.
                                btl_msg_log_clear(app);
                                app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= (~0x10000000);
                            }
                            else if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x2000000) != 0)
                            {
                                if (!app.revival_cancel_flg)
                                {
                                    revival_set(app, idx, item_effect_no_tbl[app.have_item_list[app.itemIdx]][3]);
                                }

                                // The full HP and SP draw is made only if btl_chr_hp_write[idx] is
                                // above 0 after revival_set; a cancelled or failed revival gets a
                                // zero-value draw.
                                if (app.btl_chr_hp_write[idx] > 0)
                                {
                                    dam_draw_req(app, idx, app.btl_chr_hp_max[idx], 0, KEY_DIR_8, 0);
                                    dam_draw_req(app, idx, app.btl_chr_sp_max[idx], 1, KEY_DIR_8, KEY_DIR_8);
                                }
                                else
                                {
                                    dam_draw_req(app, idx, 0, 0, 10, 0);
                                }

                                app.btl_pha = KEY_DIR_20;
                                btl_msg_log_clear(app);
                                app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= (~0x10000000);
                            }
                            else
                            {
                                // Any other item used on a dead target does nothing beyond a
                                // zero-value draw and the phase change.
                                dam_draw_req(app, idx, 0, 0, 10, 0);
                                app.btl_pha = KEY_DIR_20;
                            }
                        }
                    }

                    break;

                case 13:
                case 20:

                    // temp is the attacker and chr the target. With bit 8 of other_flg set the
                    // roles swap: Attack_Target attacks and the queue-front character is hit. In
                    // that case the whole branch is skipped unless the attacker is
                    // btl_counter_use_idx.
                    temp = app.btl_act_que_tbl[0];
                    chr = idx;
                    if ((app.other_flg & 8) != 0)
                    {
                        temp = app.Attack_Target;
                        chr = app.btl_act_que_tbl[0];
                        if (temp != app.btl_counter_use_idx)
                        {
                            break;
                        }
                    }

                    // Bit 0x200 of other_flg is cleared on every pass that gets this far.
                    app.other_flg &= (~0x200);

                    // Strong-hit feedback runs on a hit-draw frame, or on btlaniTime 6 for an
                    // enemy attacker. A strong hit, meaning other_flg SYS_KEY_BUTTON_ON or
                    // nor_atk_cri_flg on the target, raises SYS_KEY_BUTTON_OFF in other_flg and
                    // starts a vibration of 3. A player attacker's atk_critical_flg is consumed
                    // here.
                    if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2 || (temp >= app.btl_ply_max && app.btlaniTime == 6))
                    {
                        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.nor_atk_cri_flg[chr])
                        {
                            app.other_flg |= SYS_KEY_BUTTON_OFF;
                            vib_time_set(app, 3);
                            if (temp < app.btl_ply_max)
                            {
                                if (app.atk_critical_flg)
                                {
                                    app.atk_critical_flg = false;
                                }
                            }
                        }
                    }

                    // Damage is worked out at btlaniTime 0, or on any frame with atk_hit_draw_flg2
                    // set. hit is the percent threshold used by every chance roll below that
                    // compares against it.
                    if (app.btlaniTime == 0 || app.atk_hit_draw_flg2 == true)
                    {
                        hit = KEY_DIR_21;
                        app.btl_damage_point = btl_damage_get(app, temp, chr, 0);
                        app.atk_dam_late = 1;
                        // A missed hit, or a target with any bit of 0x1080000 in btl_chr_flg,
                        // forces 0 damage. Any other result below 1 is raised to 1, so a landed
                        // hit leaves this step with at least 1. Example: a computed -5 becomes 1.
                        if (!app.nor_atk_hit_flg[chr] || (app.btl_chr_flg[chr] & 0x1080000) != 0)
                        {
                            app.btl_damage_point = 0;
                        }
                        else if (app.btl_damage_point <= 0)
                        {
                            app.btl_damage_point = 1;
                        }

                        // Only damage above 1 goes through nor_atk_dam_chk_chk; a value of exactly
                        // 1 skips it. With the roles swapped, btl_jinkei_type 8 and a player
                        // attacker, half the damage is added again: 41 + 41 / 2 = 41 + 20 = 61.
                        if (app.btl_damage_point > 1)
                        {
                            app.btl_damage_point = nor_atk_dam_chk_chk(app, temp, chr, app.btl_damage_point);
                            if ((app.other_flg & 8) != 0 && app.btl_jinkei_type == 8 && temp < app.btl_ply_max)
                            {
                                app.btl_damage_point += app.btl_damage_point / 2;
                            }

                            if (!app.nor_atk_hit_flg[chr] || (app.btl_chr_flg[chr] & 0x1080000) != 0)
                            {
                                app.btl_damage_point = damage_counter_stop(app, app.btl_damage_point, 0);
                            }
                        }

                        if (app.btl_damage_point != 0)
                        {
                            // When ace_soubi_chk(temp, 353) is nonzero, any nonzero damage is
                            // replaced by the fixed value KEY_DIR_8.
                            if (ace_soubi_chk(app, temp, 353) != 0)
                            {
                                app.btl_damage_point = KEY_DIR_8;
                            }
                        }

                        // dam is reused as the last argument of the damage draw. It is 2 normally
                        // and 6 for a strong hit or a renkei_atk_clr_flg attacker; those cases
                        // also raise nuki_hosei by 8.
                        dam = 2;
                        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[temp] || app.nor_atk_cri_flg[chr])
                        {
                            dam = 6;
                            nuki_hosei += 8;
                        }

                        // chr_wep_chk 109 or 151 rolls against the hit percentage. Success needs a
                        // player target, or any target when btl_esc_flg is set, and btl_chr_def
                        // not -1. It calls btl_death_set, logs the matching item message with 151
                        // checked first, sets hit to 0 for the rolls that follow, and marks
                        // instant_death, which skips the damage draw.
                        if (chr_wep_chk(app, temp, 109) != 0 || chr_wep_chk(app, temp, 151) != 0)
                        {
                            if (NextRandom(app) % 100 < hit)
                            {
                                if (app.btl_esc_flg || chr < app.btl_ply_max)
                                {
                                    if (app.btl_chr_def[chr] != -1)
                                    {
                                        btl_death_set(app, chr, 0);
                                        if (chr_wep_chk(app, temp, 151) != 0)
                                        {
                                            item_kouka_msg_set(app, 151, 0);
                                        }
                                        else
                                        {
                                            item_kouka_msg_set(app, 109, 0);
                                        }

                                        hit = 0;
                                        instant_death = true;
                                    }
                                }
                            }
                        }

                        // Weapon 125 works like the kill above but without a roll. It acts only on
                        // a target whose btl_chr_stat has bit 0x800, and only when 109 or 151 has
                        // not already killed the target.
                        if (!instant_death && chr_wep_chk(app, temp, 125) != 0 && (app.btl_chr_stat[chr] & 0x800) != 0)
                        {
                            if (app.btl_esc_flg || chr < app.btl_ply_max)
                            {
                                if (app.btl_chr_def[chr] != -1)
                                {
                                    btl_death_set(app, chr, 0);
                                    item_kouka_msg_set(app, 125, 0);
                                    hit = 0;
                                    instant_death = true;
                                }
                            }
                        }

                        if (!instant_death)
                        {
                            // With ace_soubi_chk(temp, 337) nonzero, damage goes to
                            // plu_hit_dam_set instead, and values of 3 or less become 0 first.
                            // This path does not negate the damage or update all_damage_point,
                            // dam_keep_tbl or the combo count.
                            if (ace_soubi_chk(app, temp, 337) != 0)
                            {
                                if (app.btl_damage_point > 3)
                                {
                                    plu_hit_dam_set(app, chr, app.btl_damage_point, nuki_hosei, 4, 1, temp, dam);
                                }
                                else
                                {
                                    app.btl_damage_point = 0;
                                    plu_hit_dam_set(app, chr, app.btl_damage_point, nuki_hosei, 4, 1, temp, dam);
                                }
                            }
                            else
                            {
                                // Enemy attackers with btl_emy_no 3 or 4 pass nuki_hosei plus
                                // KEY_DIR_18; all other attackers pass nuki_hosei unchanged.
                                if (temp >= app.btl_ply_max)
                                {
                                    if (app.btl_emy_no[temp - app.btl_ply_max] == 3 || app.btl_emy_no[temp - app.btl_ply_max] == 4)
                                    {
                                        app.btl_damage_point = dam_draw_req_sub(app, chr, app.btl_damage_point, nuki_hosei + KEY_DIR_18, dam);
                                    }
                                    else
                                    {
                                        app.btl_damage_point = dam_draw_req_sub(app, chr, app.btl_damage_point, nuki_hosei, dam);
                                    }
                                }
                                else
                                {
                                    app.btl_damage_point = dam_draw_req_sub(app, chr, app.btl_damage_point, nuki_hosei, dam);
                                }

                                // The value returned by dam_draw_req_sub is negated and copied to
                                // all_damage_point, which the post-hit weapon effects read.
                                // dam_keep_tbl sums damage on the target across hits, and
                                // over_kill_num rises on each hit where that sum reaches the
                                // target's HP. Example with positive values: HP 50 and hits of 30
                                // then 25 give sums of 30 and 55, so only the second hit counts.
                                app.btl_damage_point *= (-1);
                                app.all_damage_point = app.btl_damage_point;

                                if (app.btl_damage_point != 0)
                                {
                                    app.dam_keep_tbl[chr] += app.btl_damage_point;
                                    if (app.btl_chr_hp[chr] <= app.dam_keep_tbl[chr])
                                    {
                                        app.over_kill_num[chr]++;
                                    }

                                    skl_combo_num_add(app, temp);
                                }
                            }

                            // dam saves the final damage because the extra-hit loop overwrites
                            // btl_damage_point; it is restored after the loop.
                            dam = app.btl_damage_point;

                            // fa_tuika_dam_flg grants a one-time extra hit. The flag is cleared
                            // and targeting is rebuilt around chr, with the area picked by weapon
                            // 129, 132, 174 or 193, and i holds that weapon's offset added to
                            // nuki_hosei. With none of those weapons, i stays 0, skl_target_set is
                            // not called, and the loop reads btl_tag_set_tbl as btl_target_reset
                            // left it.
                            if (app.fa_tuika_dam_flg)
                            {
                                i = 0;
                                app.fa_tuika_dam_flg = false;
                                btl_target_reset(app);
                                app.btl_com_dat = 2;

                                if (chr_wep_chk(app, temp, 129) != 0)
                                {
                                    skl_target_set(app, chr, 6, app.area_check);
                                    i = KEY_DIR_SC_DN;
                                }
                                else if (chr_wep_chk(app, temp, 132) != 0)
                                {
                                    skl_target_set(app, chr, KEY_DIR_3, app.area_check);
                                    i = 90;
                                }
                                else if (chr_wep_chk(app, temp, 174) != 0)
                                {
                                    skl_target_set(app, chr, KEY_DIR_3, app.area_check);
                                    i = 90;
                                }
                                else if (chr_wep_chk(app, temp, 193) != 0)
                                {
                                    skl_target_set(app, chr, KEY_DIR_3, app.area_check);
                                    i = 60;
                                }

                                app.other_flg &= (~0x100);
                                app.renkei_atk_clr_flg[temp] = false;
                                // dam_draw_position cycles through 0 to 6: reaching 7 wraps it
                                // back to 0.
                                app.dam_draw_position++;
                                if (app.dam_draw_position >= 7)
                                {
                                    app.dam_draw_position = 0;
                                }

                                // Each slot of btl_tag_set_tbl up to tag_set_idx_max that is not
                                // -1 takes mode-1 damage from the attacker. This feeds
                                // dam_keep_tbl, over_kill_num and the combo count as the main hit
                                // does. The return of dam_draw_req_sub is not kept here.
                                for (j = 0; j < app.tag_set_idx_max; j++)
                                {
                                    if (app.btl_tag_set_tbl[j] != -1)
                                    {
                                        app.btl_damage_point = btl_damage_get(app, temp, app.btl_tag_set_tbl[j], 1);
                                        dam_draw_req_sub(app, app.btl_tag_set_tbl[j], app.btl_damage_point, nuki_hosei + i, 0);
                                        if (app.btl_damage_point != 0)
                                        {
                                            app.dam_keep_tbl[(int)app.btl_tag_set_tbl[j]] += app.btl_damage_point;
                                            if (app.btl_chr_hp[(int)app.btl_tag_set_tbl[j]] <= app.dam_keep_tbl[(int)app.btl_tag_set_tbl[j]])
                                            {
                                                app.over_kill_num[(int)app.btl_tag_set_tbl[j]]++;
                                            }

                                            // A status roll against hit applies only for skills
                                            // whose column 9 is 10. It adds type 9 at 200 when
                                            // column 8 is 9 and attack_hit_flg is true after the
                                            // first status.
                                            if (app.btl_damage_point != 0 && app.btl_chr_def[(int)app.btl_tag_set_tbl[j]] != -1 && NextRandom(app) % 100 < hit)
                                            {
                                                if (skill_data_tbl[app.skillIdxSta][9] == 10)
                                                {
                                                    kyoutuu_stat_set(app, (int)app.btl_tag_set_tbl[j], 10, 0, 100, 0, 0);
                                                    if (app.attack_hit_flg)
                                                    {
                                                        if (skill_data_tbl[app.skillIdxSta][8] == 9)
                                                        {
                                                            kyoutuu_stat_set(app, (int)app.btl_tag_set_tbl[j], 9, 0, 200, 0, 0);
                                                        }
                                                    }
                                                }
                                            }

                                            skl_combo_num_add(app, temp);

                                            // Targets with SYS_KEY_BUTTON_MOVE_END set in
                                            // btl_chr_flg2 get the top bit 0x80000000 and a stat
                                            // counter. That bit is written through unchecked
                                            // because, as an int, it is negative.
                                            if ((app.btl_chr_flg2[(int)app.btl_tag_set_tbl[j]] & SYS_KEY_BUTTON_MOVE_END) != 0)
                                            {
                                                app.btl_chr_flg2[(int)app.btl_tag_set_tbl[j]] |= unchecked((int)0x80000000);
                                                stat_counter_set(app, app.btl_tag_set_tbl[j], KEY_DIR_4, 3, 3);
                                            }
                                        }
                                    }
                                }

                                // After the loop, btl_com_dat returns to 1 and targeting is reset
                                // to chr alone, so the steps that follow see the single-target
                                // state again.
                                app.attack_hit_flg = true;
                                app.btl_com_dat = 1;
                                btl_target_reset(app);
                                skl_target_set(app, chr, 0, app.area_check);
                            }

                            app.btl_damage_point = dam;
                            app.dam_draw_position++;
                            if (app.dam_draw_position >= 7)
                            {
                                app.dam_draw_position = 0;
                            }
                        }

                        // Post-hit weapon effects run when btl_com_dat is 1, and the damage-based
                        // ones act only on a nonzero all_damage_point. j is an offset for effect
                        // requests and grows by KEY_DIR_8 or 10 each time an effect starts.
                        if (app.btl_com_dat == 1)
                        {
                            j = 0;
                            if (app.all_damage_point != 0)
                            {
                                // Weapon 105 makes a draw request on the attacker of half the
                                // damage, at least 1: 7 gives 3, while 1 gives 0 and is raised to
                                // 1. On the btlaniTime 0 frame nuki_hosei gains 14 first.
                                if (chr_wep_chk(app, temp, 105) != 0)
                                {
                                    num = app.all_damage_point / 2;
                                    if (num <= 0)
                                    {
                                        num = 1;
                                    }

                                    if (app.btlaniTime == 0)
                                    {
                                        nuki_hosei += 14;
                                    }

                                    dam_draw_req(app, temp, num, 0, 14, nuki_hosei + 1);
                                }
                                else if (chr_wep_chk(app, temp, 154) != 0)
                                {
                                    // Weapon 154 makes a request of one tenth of the damage, at
                                    // least 1 (45 gives 4, 9 gives 0 and becomes 1), for each
                                    // player whose btl_chr_hp_write is above 0. The last argument
                                    // grows by one per player index, and dam is reused as the loop
                                    // index.
                                    num = app.all_damage_point / 10;
                                    if (num <= 0)
                                    {
                                        num = 1;
                                    }

                                    if (app.btlaniTime == 0)
                                    {
                                        nuki_hosei += 14;
                                    }

                                    for (dam = 0; dam < app.btl_ply_max; dam++)
                                    {
                                        if (app.btl_chr_hp_write[dam] > 0)
                                        {
                                            dam_draw_req(app, dam, num, 0, 14, nuki_hosei + 1 + dam);
                                        }
                                    }
                                }
                                else if (chr_wep_chk(app, temp, 175) != 0)
                                {
                                    // Weapon 175 adds the last two digits of the damage to both
                                    // combo counters, each capped at 999, and logs a message with
                                    // the amount. Example: 1234 adds 34, and a counter at 980
                                    // would reach 1014 and is clamped to 999.
                                    string msg = string.Empty;

                                    num = (app.all_damage_point % 100);
                                    app.skl_combo_draw_num_sub += (Int16)num;
                                    app.skl_combo_num += (Int16)num;
                                    if (app.skl_combo_num > 999)
                                    {
                                        app.skl_combo_num = 999;
                                    }
                                    if (app.skl_combo_draw_num_sub > 999)
                                    {
                                        app.skl_combo_draw_num_sub = 999;
                                    }

                                    if (japan)
                                    {
                                        msg = string.Format("{0}回コンボ数が増加!!", num);
                                    }
                                    else
                                    {
                                        msg = string.Format("{0}-hit combo increased!", num);
                                    }

                                    btl_msg_log_set2(app, msg, KEY_DIR_0);
                                    app.skl_combo_num_flg = true;
                                }
                                else if (app.btl_chr_def[chr] != -1)
                                {
                                    // Weapon 107 works only on enemies whose btl_mst_zoku is 1,
                                    // with a roll under 60. If attack_hit_flg is true after the
                                    // first status, it adds type 11 and two effects, and j moves
                                    // by KEY_DIR_8.
                                    if (chr_wep_chk(app, temp, 107) != 0 && (chr >= app.btl_ply_max && app.btl_mst_zoku[chr - app.btl_ply_max] == 1) && NextRandom(app) % 100 < 60)
                                    {
                                        kyoutuu_stat_set(app, chr, 10, 0, 100, 0, 0);
                                        if (app.attack_hit_flg)
                                        {
                                            kyoutuu_stat_set(app, chr, 11, 0, 200, 0, 0);
                                            btl_effect_set(app, temp, chr, 268, 0, 0);
                                            app.battle_efe_idx = btl_effect_set(app, temp, chr, 269, 10, 0);
                                            j += KEY_DIR_8;
                                        }
                                    }
                                    else if (chr_wep_chk(app, temp, 147) != 0)
                                    {
                                        // Weapons 147 and 189 lower stats by -25, with the same
                                        // rate rule as the items: -50, or -25 on an enemy when
                                        // btl_esc_flg is clear. Weapon 189 also lowers a second
                                        // stat with offset nuki_hosei + 7.
                                        rate = -50;
                                        if (!app.btl_esc_flg && chr >= app.btl_ply_max)
                                        {
                                            rate = -25;
                                        }

                                        para_chg_dat_set(app, chr, -25, nuki_hosei + 1, 4, 5, 8, KEY_DIR_3, rate, 1);
                                    }
                                    else if (chr_wep_chk(app, temp, 189) != 0)
                                    {
                                        rate = -50;
                                        if (!app.btl_esc_flg && chr >= app.btl_ply_max)
                                        {
                                            rate = -25;
                                        }

                                        para_chg_dat_set(app, chr, -25, nuki_hosei + 1, 4, 5, 8, KEY_DIR_3, rate, 1);
                                        para_chg_dat_set(app, chr, -25, nuki_hosei + 7, 6, 5, 8, KEY_DIR_5, rate, 1);
                                    }
                                    else if (chr_wep_chk(app, temp, 126) != 0)
                                    {
                                        rate = -50;
                                        if (!app.btl_esc_flg && chr >= app.btl_ply_max)
                                        {
                                            rate = -25;
                                        }

                                        // Weapon 126 lowers one of four stats by the skill's
                                        // column 11. The stat is picked by num = NextRandom % 100,
                                        // compared against KEY_DIR_13, KEY_DIR_ANA_ALL, 75 and
                                        // 100.
                                        num = NextRandom(app) % 100;
                                        if (num < KEY_DIR_13)
                                        {
                                            para_chg_dat_set(app, chr, skill_data_tbl[app.skillIdxSta][11] * (-1), nuki_hosei + 1, 4, 5, 8, KEY_DIR_3, rate, 1);
                                        }
                                        else if (num < KEY_DIR_ANA_ALL)
                                        {
                                            para_chg_dat_set(app, chr, skill_data_tbl[app.skillIdxSta][11] * (-1), nuki_hosei + 1, 5, 5, 8, KEY_DIR_4, rate, 1);
                                        }
                                        else if (num < 75)
                                        {
                                            para_chg_dat_set(app, chr, skill_data_tbl[app.skillIdxSta][11] * (-1), nuki_hosei + 1, 6, 5, 8, KEY_DIR_5, rate, 1);
                                        }
                                        else if (num < 100)
                                        {
                                            para_chg_dat_set(app, chr, skill_data_tbl[app.skillIdxSta][11] * (-1), nuki_hosei + 1, 7, 5, 8, KEY_DIR_6, rate, 1);
                                        }
                                    }
                                }

                                // Six independent rolls follow, one for each ace_soubi_chk id from
                                // 264 to 269. The threshold is KEY_DIR_8 times that call's return,
                                // so a return of 0 gives 0 and a return of 2 doubles it. Each
                                // success applies one status at 100, starts an effect at offset j,
                                // stores it in battle_efe_idx and moves j by 10. Several rolls can
                                // succeed in one hit, and battle_efe_idx keeps the last one.
                                if (app.btl_chr_def[chr] != -1)
                                {
                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 264))
                                    {
                                        kyoutuu_stat_set(app, chr, 9, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 267, j, 0);
                                        j += 10;
                                    }

                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 265))
                                    {
                                        kyoutuu_stat_set(app, chr, 11, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 269, j, 0);
                                        j += 10;
                                    }

                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 266))
                                    {
                                        kyoutuu_stat_set(app, chr, 10, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 268, j, 0);
                                        j += 10;
                                    }

                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 267))
                                    {
                                        kyoutuu_stat_set(app, chr, KEY_DIR_1, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 270, j, 0);
                                        j += 10;
                                    }

                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 268))
                                    {
                                        kyoutuu_stat_set(app, chr, KEY_DIR_0, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 271, j, 0);
                                        j += 10;
                                    }

                                    if (NextRandom(app) % 100 < KEY_DIR_8 * ace_soubi_chk(app, temp, 269))
                                    {
                                        kyoutuu_stat_set(app, chr, KEY_DIR_4, 0, 100, 0, 0);
                                        app.battle_efe_idx = btl_effect_set(app, temp, chr, 272, j, 0);
                                        j += 10;
                                    }

                                    // A single roll against hit gates the weapon-bound statuses;
                                    // the first matching weapon wins. Weapons 104, 149 and 194
                                    // start with type KEY_DIR_4 and add more only if
                                    // attack_hit_flg is true afterwards. Weapon 194 adds four
                                    // statuses, with effects at j, j + 10, j + KEY_DIR_8 and j +
                                    // KEY_DIR_18.
                                    if (NextRandom(app) % 100 < hit)
                                    {
                                        if (chr_wep_chk(app, temp, 104) != 0)
                                        {
                                            kyoutuu_stat_set(app, chr, KEY_DIR_4, 0, 100, 0, 0);
                                            if (app.attack_hit_flg)
                                            {
                                                kyoutuu_stat_set(app, chr, 8, 0, 200, 0, 0);
                                                btl_effect_set(app, temp, chr, 272, j, 0);
                                                app.battle_efe_idx = btl_effect_set(app, temp, chr, 274, j + 10, 0);
                                            }
                                        }
                                        else if (chr_wep_chk(app, temp, 149) != 0)
                                        {
                                            kyoutuu_stat_set(app, chr, KEY_DIR_4, 0, 100, 0, 0);
                                            if (app.attack_hit_flg)
                                            {
                                                kyoutuu_stat_set(app, chr, KEY_DIR_1, 0, 200, 0, 0);
                                                btl_effect_set(app, temp, chr, 272, j, 0);
                                                app.battle_efe_idx = btl_effect_set(app, temp, chr, 270, j + 10, 0);
                                            }
                                        }
                                        else if (chr_wep_chk(app, temp, 194) != 0)
                                        {
                                            kyoutuu_stat_set(app, chr, KEY_DIR_4, 0, 100, 0, 0);
                                            if (app.attack_hit_flg)
                                            {
                                                kyoutuu_stat_set(app, chr, 9, 0, 200, 0, 0);
                                                kyoutuu_stat_set(app, chr, 10, 0, 200, 0, 0);
                                                kyoutuu_stat_set(app, chr, KEY_DIR_0, 0, 200, 0, 0);
                                                kyoutuu_stat_set(app, chr, 8, 0, 200, 0, 0);
                                                btl_effect_set(app, temp, chr, 267, j, 0);
                                                btl_effect_set(app, temp, chr, 268, j + 10, 0);
                                                btl_effect_set(app, temp, chr, 271, j + KEY_DIR_8, 0);
                                                app.battle_efe_idx = btl_effect_set(app, temp, chr, 274, j + KEY_DIR_18, 0);
                                            }
                                        }
                                        else if (chr_wep_chk(app, temp, 128) != 0 || chr_wep_chk(app, temp, 169) != 0)
                                        {
                                            kyoutuu_stat_set(app, chr, KEY_DIR_0, 0, 100, 0, 0);
                                            app.battle_efe_idx = btl_effect_set(app, temp, chr, 271, j, 0);
                                        }
                                        else if (chr_wep_chk(app, temp, 127) != 0 || chr_wep_chk(app, temp, 131) != 0)
                                        {
                                            kyoutuu_stat_set(app, chr, KEY_DIR_1, 0, 100, 0, 0);
                                            app.battle_efe_idx = btl_effect_set(app, temp, chr, 270, j, 0);
                                        }
                                    }
                                }
                            }
                        }

                        // For a living target that was hit and whose btl_chr_def is not -1, flag
                        // 0x8000000 on the attacker's btl_chr_flg2 calls rand_ijyou_set; otherwise
                        // a player attacker clears attack_hit_flg. Any living target then resets
                        // dam_draw_position to 0.
                        if (app.btl_chr_hp[chr] > 0)
                        {
                            if (app.nor_atk_hit_flg[chr] && app.btl_chr_def[chr] != -1)
                            {
                                if ((app.btl_chr_flg2[temp] & 0x8000000) != 0)
                                {
                                    rand_ijyou_set(app, chr);
                                }
                                else if (temp < app.btl_ply_max)
                                {
                                    app.attack_hit_flg = false;
                                }
                            }

                            app.dam_draw_position = 0;
                        }

                        // On frames before the last, atk_hit_chk prepares the next hit. Its result
                        // is stored in nor_atk_hit_flg[chr], which the damage step reads when it
                        // runs again.
                        if (app.btlaniTime != 0)
                        {
                            app.dam_draw_position = 1;
                            atk_hit_chk(app, temp, chr, 1);
                            app.nor_atk_hit_flg[chr] = app.attack_hit_flg;
                        }
                        else
                        {
                            // On the btlaniTime 0 frame, flag 0x80000 in the attacker's
                            // btl_chr_flg2 calls renkei_dam_set.
                            if ((app.btl_chr_flg2[temp] & 0x80000) != 0)
                            {
                                renkei_dam_set(app, chr, temp);
                            }

                            // Extra motion for a player attacker hitting a single enemy, unless
                            // scr_hensu[269 + attacker] is 1. The attacker moves to the midpoint
                            // between its btl_chr_pos_dat position and the GSYS.cobj_data_obj
                            // entry picked by that scr_hensu value, raised by 0.5, then back to
                            // its own position. Example: own position (4, 0, 2) and object at (0,
                            // 0, 0) give (2, 0.5, 1).
                            if (chr >= app.btl_ply_max && app.tag_set_idx_max == 1 && app.btl_act_que_tbl[0] < app.btl_ply_max && app.scr_hensu[269 + app.btl_act_que_tbl[0]] != 1)
                            {
                                Vector3 v;
                                v = new Vector3(app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 2]);
                                v = Vector3.Lerp(GSYS.cobj_data_obj[0 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]].transform.position, v, 0.5f);
                                v.y += (0.5f);

                                btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], v, 20.0f, 5, 0);
                                v = new Vector3(app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 0], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 1], app.btl_chr_pos_dat[(int)app.btl_act_que_tbl[0], 2]);
                                btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], v, 20.0f, 5, 5);

                                // A second pair of requests through btl_chr_trans_req_set_sub
                                // applies a y offset of -0.5 and then 0, with the same 20.0f and 5
                                // and start values 0 and 5 as the position pair.
                                v = new Vector3(0.0f, -0.5f, 0f);
                                btl_chr_trans_req_set_sub(app, app.btl_act_que_tbl[0], v, 20.0f, 5, 0, 1);

                                v = new Vector3(0.0f, 0.0f, 0f);
                                btl_chr_trans_req_set_sub(app, app.btl_act_que_tbl[0], v, 20.0f, 5, 5, 1);
                            }
                        }

                        // Attack_Target is stored as a short, and for an enemy target selUse gets
                        // the enemy slot index.
                        app.Attack_Target = (Int16)chr;
                        if (chr >= app.btl_ply_max)
                        {
                            app.selUse = chr - app.btl_ply_max;
                        }
                    }

                    // When btl_effect equals KEY_DIR_1 and the target was hit, sound 14 plays on
                    // hit-draw frames. Otherwise a miss sets flag 0x20000000 on the target, and
                    // the btlaniTime 0 step clears it.
                    if (app.btl_effect == KEY_DIR_1)
                    {
                        if (app.nor_atk_hit_flg[chr])
                        {
                            if (app.atk_hit_draw_flg || app.atk_hit_draw_flg2)
                            {
                                snd_req_sub(app, 14, 1);
                            }
                        }
                    }
                    else if (!app.nor_atk_hit_flg[chr])
                    {
                        app.btl_chr_flg[chr] |= 0x20000000;
                    }

                    // On the btlaniTime 0 frame the miss flag is cleared and, unless btl_effect is
                    // KEY_DIR_1, a hit plays sound 14 with dam_ani_time 4. The phase then moves to
                    // KEY_DIR_20.
                    if (app.btlaniTime == 0)
                    {
                        app.btl_chr_flg[chr] &= (~0x20000000);
                        if (app.btl_effect != KEY_DIR_1 && app.nor_atk_hit_flg[chr])
                        {
                            snd_req_sub(app, 14, 1);
                            app.dam_ani_time = 4;
                        }

                        app.btl_pha = KEY_DIR_20;
                    }

                    break;
            }
        }
    }
}
