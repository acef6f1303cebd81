/*
 * Computes battle damage, rolls for hit and critical, recruits party members into a joint attack,
 * picks a new target when the current one has no HP, orders the action queue by agility and queues
 * damage-display requests. atk_hit_chk sets attack_hit_flg and bit 256 of other_flg, and may call
 * renkei_set, which runs atk_hit_chk again in mode 2 for each helper. btl_damage_get then reads
 * the critical and joint-attack flags to scale its result, calling zoku_hosei_chk for element
 * bonuses. dam_draw_req stores results in req_dam_tbl. Slot 0 of btl_act_que_tbl, filled by
 * btl_que_tbl_set through que_tbl_fset, is read as the acting character. Every method shares state
 * through the GameLib fields, and the order of NextRandom calls decides each roll.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Returns the damage use_idx deals to target_idx. Each stat is the sum of a base array and a
    /// second array. Several skill kinds, chosen by column 8 of the skill row, return early with
    /// their own values. The rest use attack squared over defense when mode is 0, or mind times
    /// skill power when mode is nonzero. Both results then go through position cuts, the element
    /// check, a variance of about 10%, a guard subtraction, halving and a final cap.
    /// </summary>
    private int btl_damage_get(gameSystem.GameLib app, int use_idx, int target_idx, int mode)
    {
        int defense = app.btl_chr_def[target_idx] + app.btl_chr_def2[target_idx];
        int mind = app.btl_chr_mnd[use_idx] + app.btl_chr_mnd2[use_idx];
        int magicDefense = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];

        int damage, attack;
        int value = 0;
        // guard starts as the target's vit. The magic path replaces it with total magic defense,
        // and near the end it is subtracted from damage against party targets.
        int guard = app.btl_chr_vit[target_idx];
        int weaponSlot = 0;
        attack = app.btl_chr_str[use_idx] + app.btl_chr_atk2[use_idx];
        // Equipment 356 on the target moves defense and guard by 30% of the original vit: up when
        // flg3 bit 2 is set, down otherwise. With vit 40, both change by 12, since both right-hand
        // sides read guard before it is reassigned.
        if (ace_soubi_chk(app, target_idx, 356) != 0)
        {
            if ((app.btl_chr_flg3[target_idx] & 2) != 0)
            {
                defense += guard * 3 / 10;
                guard += guard * 3 / 10;
            }
            else
            {
                defense -= guard * 3 / 10;
                guard -= guard * 3 / 10;
            }
        }
        // The roll is drawn only when com 1 and weapon 150 both match, because && short-circuits.
        // It succeeds KEY_DIR_21 percent of the time, halves defense and shows the item message.
        if (app.btl_com_dat == 1 && chr_wep_chk(app, use_idx, 150) != 0 && NextRandom(app) % 100 < KEY_DIR_21)
        {
            defense /= 2;
            item_kouka_msg_set(app, 150, 0);
        }
        // For commands 9 and 2, a skill index of 149 or more overrides the caller's mode. It
        // becomes 1 for command 2 or when column 9 equals KEY_ALL_WORK_IDX, and 0 otherwise.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (app.skillIdxSta >= 149)
            {
                mode = 0;
                if (skill_data_tbl[app.skillIdxSta][9] == KEY_ALL_WORK_IDX || app.btl_com_dat == 2)
                {
                    mode = 1;
                }
            }
        }
        if (mode == 0)
        {
            // Negative base defense in mode 0 without a critical or joint flag returns 1 or 0
            // immediately, unless weapon 108 is used with command 1. With weapon 108, or when any
            // of those flags is set, defense is forced to 100 and the normal formula continues.
            if (app.btl_chr_def[target_idx] <= -1)
            {
                if ((app.other_flg & SYS_KEY_BUTTON_ON) == 0 && !app.renkei_atk_clr_flg[use_idx] && !app.nor_atk_cri_flg[target_idx])
                {
                    if (chr_wep_chk(app, use_idx, 108) != 0 && app.btl_com_dat == 1)
                    {
                        defense = 100;
                    }
                    else
                    {
                        value = 1;
                        // 70% of rolls clear attack_hit_flg and return 0. The other 30% return 1
                        // regardless of stats.
                        if (NextRandom(app) % 100 < 70)
                        {
                            app.attack_hit_flg = false;
                            value = 0;
                        }
                        return value;
                    }
                }
                else
                {
                    defense = 100;
                }
            }
        }
        else if (app.btl_chr_def[target_idx] == -1)
        {
            // In nonzero mode only a base defense of exactly -1 triggers the same 70/30 roll.
            // Other negative values fall through, since this path never reads defense.
            value = 1;
            if (NextRandom(app) % 100 < 70)
            {
                app.attack_hit_flg = false;
                value = 0;
            }
            return value;
        }
        // Column 8 equal to KEY_DIR_28 takes column 7 as a percent of the target's current HP.
        // With HP 900 and 25, value is 225 before damage_counter_stop. Enemy targets get 0 unless
        // btl_esc_flg is set, and party targets with flg bit 1 take half.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28)
        {
            value = 0;
            value = skill_data_tbl[app.skillIdxSta][7];
            int targetHp = app.btl_chr_hp_write[target_idx];
            value = targetHp * value / 100;
            value = damage_counter_stop(app, value, 0);
            if (!app.btl_esc_flg && target_idx >= app.btl_ply_max)
            {
                value = 0;
            }
            if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
            {
                value /= 2;
            }
            // When column 11 is 0 the percentage result is returned even if it is 0.
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_28 && skill_data_tbl[app.skillIdxSta][11] == 0)
            {
                return value;
            }
            // With column 11 nonzero, a zero value does not return here. Control falls through to
            // the ordinary formula further down.
            if (value != 0)
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 186)
                {
                    app.half_dam_hit_flg = true;
                }
                return value;
            }
        }
        else
        {
            // Deals twice the user's current HP, so HP 500 gives 1000. If column 9 is 160 and
            // btl_esc_flg is clear, the value is shifted back down to 500.
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_30)
            {
                app.dam_limit_flg = true;
                value = app.btl_chr_hp_write[use_idx] << 1;
                if (skill_data_tbl[app.skillIdxSta][9] == 160 && !app.btl_esc_flg)
                {
                    value >>= 1;
                }
                return value;
            }
            if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_MENU)
            {
                app.dam_limit_flg = true;
                // Fixed results: 12800 when column 11 is 0, 25600 otherwise, with dam_limit_flg
                // set.
                if (skill_data_tbl[app.skillIdxSta][11] == 0)
                {
                    return 12800;
                }
                return 25600;
            }
            else
            {
                if (skill_data_tbl[app.skillIdxSta][8] == 136)
                {
                    // Base from column 7 plus a draw below column 11. With 100 and 50 the result
                    // spans 100 to 149.
                    value = skill_data_tbl[app.skillIdxSta][7];
                    value += NextRandom(app) % skill_data_tbl[app.skillIdxSta][11];
                    return value;
                }
                if (skill_data_tbl[app.skillIdxSta][8] == 196)
                {
                    // For non-negative draws, the modulus gives 0 to 199997, so the result spans
                    // -99999 to 99998.
                    value = -99999 + NextRandom(app) % 199998;
                    app.dam_limit_flg = true;
                    return value;
                }
                if (skill_data_tbl[app.skillIdxSta][8] == 203)
                {
                    // Multiplies column 11 by the sum of two hundreds digits. The first is from
                    // the HP of the character in queue slot 0, not use_idx; the second is from
                    // btl_keep_sp. HP 1234 and keep 567 with column 11 equal to 10 give 10 × (2 +
                    // 5) = 70.
                    value = skill_data_tbl[app.skillIdxSta][11] * (app.btl_chr_hp_write[(int)app.btl_act_que_tbl[0]] % 1000 / 100 + app.btl_keep_sp % 1000 / 100);
                    app.dam_limit_flg = true;
                    return value;
                }
                // Returns current HP minus 1, leaving 1 HP: 300 gives 299. This applies to party
                // targets or when btl_esc_flg is set; enemies otherwise get 0.
                if (skill_data_tbl[app.skillIdxSta][8] == 72)
                {
                    value = 0;
                    app.dam_limit_flg = true;
                    if (app.btl_esc_flg || target_idx < app.btl_ply_max)
                    {
                        value = app.btl_chr_hp_write[target_idx] - 1;
                    }
                    return value;
                }
            }
        }
        if (mode != 0)
        {
            // Skill power is column 7. Column 9 equal to 114 draws from column 7 up to, but not
            // including, column KEY_DIR_1. Skill type 185 against a target with flg2 bit 4 uses
            // column 11 instead.
            value = skill_data_tbl[app.skillIdxSta][7];
            if (skill_data_tbl[app.skillIdxSta][9] == 114)
            {
                value = NextRandom(app) % (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] - skill_data_tbl[app.skillIdxSta][7]) + skill_data_tbl[app.skillIdxSta][7];
            }
            else if (skill_data_tbl[app.skillIdxSta][8] == 185 || skill_data_tbl[app.skillIdxSta][9] == 185)
            {
                if ((app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    value = skill_data_tbl[app.skillIdxSta][11];
                }
            }
            // rate is the percent by which mind exceeds magic defense. Mind 200, power 150 and
            // mdef 100 give 300, then rate 50 and 450. With mdef 400 the rate is -100: enemy
            // targets are clamped to -50, giving 150, while party targets fall to 0.
            damage = mind * value / 100;
            int rate = (mind - magicDefense) * 100 / mind;
            if (rate < -50 && target_idx >= app.btl_ply_max)
            {
                rate = -50;
            }
            damage += damage * rate / 100;
            app.dam_limit_flg = true;
            // guard becomes total magic defense, so the later guard subtraction on party targets
            // uses it on this path.
            guard = app.btl_chr_mdef[target_idx] + app.btl_chr_mdef2[target_idx];
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
        }
        else
        {
            // Defense is floored at 1 here. Attack 100 against defense 50 gives 200.
            damage = attack * attack / Mathf.Max(defense, 1);
            app.dam_limit_flg = true;
            damage = add_para_hosei_dam_get(app, use_idx, target_idx, damage, mode);
            // For a party attacker, the weapon slot comes from scr_hensu[269 + use_idx] and the
            // item id from scr_hensu[530 + slot]. The negative-id test comes first, so
            // item_dat_tbl is never indexed with it. When the id is negative, flg2 bit 1073741824
            // is set or item column 1 is not 1, front and back positions and the flg2 bit 4
            // mismatch reduce damage. Otherwise only position 2 is reduced, by KEY_DIR_3 percent.
            if (use_idx < app.btl_ply_max)
            {
                weaponSlot = app.scr_hensu[269 + use_idx];
                if (app.scr_hensu[530 + weaponSlot] < 0 || (app.btl_chr_flg2[use_idx] & 1073741824) != 0 || item_dat_tbl[(int)app.scr_hensu[530 + weaponSlot]][1] != 1)
                {
                    if (app.btl_chr_pos[use_idx] == 1)
                    {
                        damage -= damage * KEY_DIR_3 / 100;
                    }
                    if (app.btl_chr_pos[use_idx] == 2)
                    {
                        damage -= damage * KEY_DIR_18 / 100;
                    }
                    if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                    {
                        damage -= damage / 10;
                    }
                }
                else if (app.btl_chr_pos[use_idx] == 2)
                {
                    damage -= damage * KEY_DIR_3 / 100;
                }
                // A target in position 2 loses a fifth. A party attacker hitting a party target
                // then divides what remains by 5.
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    damage -= damage / 5;
                }
                if (target_idx < app.btl_ply_max)
                {
                    damage /= 5;
                }
            }
            else
            {
                // For an enemy attacker, position 2 costs a fifth. The target's position 1 or 2
                // and the flg2 bit 4 mismatch apply the same cuts as on the party side.
                if (app.btl_chr_pos[use_idx] == 2)
                {
                    damage -= damage / 5;
                }
                if (app.btl_chr_pos[target_idx] == 1)
                {
                    damage -= damage * KEY_DIR_3 / 100;
                }
                if (app.btl_chr_pos[target_idx] == 2)
                {
                    damage -= damage * KEY_DIR_18 / 100;
                }
                if ((app.btl_chr_flg2[use_idx] & 4) == 0 && (app.btl_chr_flg2[target_idx] & 4) != 0)
                {
                    damage -= damage / 10;
                }
            }
        }
        // The element check runs only for commands 9 and 2, or any nonzero mode.
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2 || mode != 0)
        {
            damage = zoku_hosei_chk(app, use_idx, target_idx, damage);
        }
        // Critical or joint hits multiply by 1.5 before variance, so 300 becomes 450. The draw
        // then spans 0 to 90 minus 45, giving ±45. Party targets lose guard/4, and a separate
        // zero-value request with flag 3 is queued for the target.
        if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0 || app.renkei_atk_clr_flg[use_idx] || app.nor_atk_cri_flg[target_idx])
        {
            damage += damage / 2;
            value = NextRandom(app) % (damage / 10 * 2 + 1) - damage / 10;
            damage += value;
            if (target_idx < app.btl_ply_max)
            {
                damage -= guard / 4;
            }
            dam_draw_req(app, target_idx, 0, 3, 4, 0);
        }
        else
        {
            // Normal hits get the same ±damage/10 spread, so damage below 10 gets none. Party
            // targets lose guard/5.
            value = NextRandom(app) % (damage / 10 * 2 + 1) - damage / 10;
            damage += value;
            if (target_idx < app.btl_ply_max)
            {
                damage -= guard / 5;
            }
        }
        // Party targets with flg bit 1 take half of what remains, after the guard subtraction.
        if ((app.btl_chr_flg[target_idx] & 1) != 0 && target_idx < app.btl_ply_max)
        {
            damage >>= 1;
        }
        // KEY_DIR_13 skills bypass damage_counter_stop. Column 11 of 0 or 3 and up clamps to the
        // target's HP with a floor of 1: HP 80 with damage 120 gives 80. Column 11 of 1, unless
        // column KEY_DIR_1 is 99, quarters the damage and clamps it to SP. Other column values
        // leave it unclamped.
        if (skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_13)
        {
            if (skill_data_tbl[app.skillIdxSta][11] == 0 || skill_data_tbl[app.skillIdxSta][11] >= 3)
            {
                if (app.btl_chr_hp_write[target_idx] < damage)
                {
                    damage = app.btl_chr_hp_write[target_idx];
                }
                else if (damage <= 0)
                {
                    damage = 1;
                }
            }
            else if (skill_data_tbl[app.skillIdxSta][11] == 1 && skill_data_tbl[app.skillIdxSta][KEY_DIR_1] != 99)
            {
                damage /= 4;
                if (app.btl_chr_sp_write[target_idx] < damage)
                {
                    damage = app.btl_chr_sp_write[target_idx];
                }
                else if (damage <= 0)
                {
                    damage = 1;
                }
            }
        }
        else
        {
            damage = damage_counter_stop(app, damage, 0);
        }
        // heel_flg flips the sign of this one result and is cleared, so it affects a single call.
        if (app.heel_flg)
        {
            damage *= -1;
            app.heel_flg = false;
        }
        return damage;
    }

    /// <summary>
    /// Adds an element bonus only when skill column 1 is nonzero and the target is an enemy whose
    /// btl_mst_zoku entry is nonzero. Each table row pairs a skill bit, in column 0, with the enemy
    /// element it beats, in column 1: bit 1 beats element 2, and bit 2 beats element 1. A match
    /// also sets jakuten_zoku_hit.
    /// </summary>
    private int zoku_hosei_chk(gameSystem.GameLib app, int use_idx, int target_idx, int dam)
    {
        int[,] zokuTable = new int[,]
        {
            { 1, 2, 1, 2 },
            { 2, 1, 2, 1 }
        };
        // The bonus is computed in long. Skill type 111 doubles the damage, so 400 becomes 800, or
        // adds 20% (480) when column KEY_DIR_1 is 99. Other skills add a quarter by shifting, so
        // 400 becomes 500.
        long result = (long)dam;
        if (skill_data_tbl[app.skillIdxSta][1] != 0 && target_idx >= app.btl_ply_max && app.btl_mst_zoku[target_idx - app.btl_ply_max] != 0)
        {
            for (int index = 0; index < 2; index++)
            {
                if ((skill_data_tbl[app.skillIdxSta][1] & zokuTable[index, 0]) != 0 && app.btl_mst_zoku[target_idx - app.btl_ply_max] == zokuTable[index, 1])
                {
                    if (skill_data_tbl[app.skillIdxSta][8] == 111 || skill_data_tbl[app.skillIdxSta][9] == 111)
                    {
                        if (skill_data_tbl[app.skillIdxSta][KEY_DIR_1] == 99)
                        {
                            result += result * 2L / 10L;
                        }
                        else
                        {
                            result *= 2L;
                        }
                    }
                    else
                    {
                        result += result >> 2;
                    }
                    app.jakuten_zoku_hit = true;
                }
            }
        }
        return (int)result;
    }

    /// <summary>
    /// Recruits party members into a joint attack on enemy tag and returns how many joined.
    /// other_flg, attack_hit_flg and atk_btl_wait are restored or reset at the end, because each
    /// helper's hit check overwrites them. If anyone joined, the acting character in queue slot 0
    /// is marked as part of the joint attack too.
    /// </summary>
    private int renkei_set(gameSystem.GameLib app, int tag)
    {
        int count = 0;
        short other_flg = app.other_flg;
        sbyte atk_btl_wait = app.atk_btl_wait;
        int moveWait = 6;
        app.atk_btl_wait = 5;
        for (int i = 0; i < app.btl_ply_max; i++)
        {
            // A helper must be alive and not the actor or the target, have vector 0, equipment
            // 334, clear status and flag bits, and win a 50% roll. The roll comes last and is
            // drawn only when every other test passes, so the number of draws varies.
            if (i != app.btl_act_que_tbl[0] && app.btl_chr_hp[i] > 0 && (app.btl_chr_stat[i] & 11520) == 0 && ace_soubi_chk(app, i, 334) != 0 && (app.btl_chr_flg2[i] & 1074266112) == 0 && tag != i && app.btl_chr_vector[i] == 0 && (app.btl_chr_flg[i] & 17432576) == 0 && NextRandom(app) % 100 < 50)
            {
                app.btl_chr_flg2[i] |= 524288;
                // Bit 256 is cleared before each helper's hit check, so one helper's critical is
                // not carried into the next. Mode 2 keeps atk_hit_chk from calling renkei_set
                // again.
                app.other_flg &= -257;
                atk_hit_chk(app, i, tag, 2);
                app.renkei_atk_hit_flg[i] = app.attack_hit_flg;
                app.renkei_atk_clr_flg[i] = false;
                if ((app.other_flg & 256) != 0)
                {
                    app.renkei_atk_clr_flg[i] = true;
                }
                app.renkei_atk_chr_idx[i] = (sbyte)tag;
                if (app.attack_hit_flg && !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
                {
                    if (app.scr_hensu[269 + i] != 1)
                    {
                        // Moves the helper next to the enemy model, whose object index is 8 plus
                        // the enemy offset. The integer part is computed before the float
                        // division: a tap size of 200 gives 210 / 200 = 1.05, so x moves back 2.05
                        // and z matches the helper's own model.
                        Vector3 position = GSYS.cobj_data_obj[8 + tag - app.btl_ply_max].transform.position;
                        Vector3 position2 = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
                        position.x -= 1f + this.btl_mon_tap_size_tbl[app.btl_chr_img_no[tag] * 2] * 105 / 100 / 200f;
                        position.z = position2.z;
                        btl_chr_trans_req_set(app, i, position, 20f, app.atk_btl_wait, moveWait);
                    }
                    app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, i, tag + 1);
                    chr_mov_req_tbl_sub(app, i, 0, tag + 1, moveWait);
                }
                else
                {
                    chr_mov_req_tbl_sub(app, i, 1, tag + 1, 0);
                }
                count++;
                // Each helper starts 6 frames after the previous one, so helpers move at 6, 12, 18
                // and so on.
                moveWait += 6;
            }
        }
        app.other_flg = other_flg;
        // The caller only reaches renkei_set after a hit, so attack_hit_flg is set back to true
        // once the helpers' rolls have changed it.
        app.attack_hit_flg = true;
        if (count != 0)
        {
            // Clears flg bit 2 and sets the joint-attack bit on the actor. The actor's own
            // critical is copied into renkei_atk_clr_flg from the restored other_flg, before bit
            // 256 is cleared below.
            app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -3;
            app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] |= 524288;
            app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = false;
            if ((app.other_flg & SYS_KEY_BUTTON_ON) != 0)
            {
                app.renkei_atk_clr_flg[(int)app.btl_act_que_tbl[0]] = true;
            }
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, app.btl_act_que_tbl[0], tag + 1);
                chr_mov_req_tbl_sub(app, app.btl_act_que_tbl[0], 0, tag + 1, 0);
            }
            else
            {
                chr_mov_req_tbl_sub(app, app.btl_act_que_tbl[0], 1, tag + 1, 0);
            }
            app.other_flg &= -257;
        }
        app.atk_btl_wait = atk_btl_wait;
        return count;
    }

    /// <summary>
    /// Rolls hit and critical for idx attacking target. The miss rate is 2% and the critical rate
    /// 3%, changed by weapon 124, armor 243, accessory 326 and leader effects 10 and 11. A critical
    /// sets other_flg bit 256. A hit by a party attacker on an enemy, outside mode 2 and with
    /// other_flg bit 8 clear, may trigger renkei_set.
    /// </summary>
    private void atk_hit_chk(gameSystem.GameLib app, int idx, int target, int mode)
    {
        int criticalRate = 3;
        int missRate = 2;
        if (chr_wep_chk(app, idx, 124) != 0)
        {
            criticalRate = KEY_DIR_ANA_ALL;
        }
        if (chr_amr_chk(app, target, 243) != 0)
        {
            missRate += KEY_DIR_8;
        }
        if (ace_soubi_chk(app, target, 326) != 0)
        {
            // At 100 every non-negative roll misses, though target status bits 3328 still force a
            // hit below.
            missRate = 100;
        }
        if (app.leader_kouka == 10 && target >= app.btl_ply_max)
        {
            missRate += KEY_DIR_ANA_ALL;
        }
        else if (app.leader_kouka == 11 && idx >= app.btl_ply_max)
        {
            criticalRate += KEY_DIR_ANA_ALL;
        }
        // Bit 256 and both per-target flags are reset first, so a stale critical from an earlier
        // attack is not reused. During the tutorial the method stops here, leaving a guaranteed
        // hit with no critical.
        app.other_flg &= -257;
        app.nor_atk_hit_flg[target] = false;
        app.nor_atk_cri_flg[target] = false;
        app.attack_hit_flg = true;
        if (app.btl_tut_flg != 0)
        {
            return;
        }
        // The critical roll is drawn only when the miss roll fails, so a miss costs one draw and a
        // hit two.
        if (this.NextRandom(app) % 100 < missRate)
        {
            app.attack_hit_flg = false;
        }
        else if (this.NextRandom(app) % 100 < criticalRate)
        {
            app.other_flg |= 256;
        }
        // These status bits force a hit after the rolls, but never add a critical that was not
        // rolled.
        if ((app.btl_chr_stat[target] & 3328) != 0)
        {
            app.attack_hit_flg = true;
        }
        if (idx < app.btl_ply_max && (app.other_flg & 8) == 0 && mode == 0 && app.attack_hit_flg && target >= app.btl_ply_max && this.renkei_set(app, target) != 0)
        {
            this.item_kouka_msg_set(app, 334, 0);
        }
    }

    /// <summary>
    /// Returns idx unchanged while that character has HP. Otherwise it picks a replacement from the
    /// same side: indexes 0 to ply_max for party members, ply_max to chr_max for enemies. Mode 3
    /// tries the first living member not in position 2; if there is none it falls to the random
    /// branch. Mode 0 picks deterministically, and any other mode picks randomly.
    /// </summary>
    private short target_reset(gameSystem.GameLib app, int idx, int mode)
    {
        int index = 0;
        int end = 0;
        int found = 0;
        int area = 9;
        int areaEnd = area + 9;
        if (app.btl_chr_hp[idx] <= 0)
        {
            index = app.btl_ply_max;
            end = app.btl_chr_max;
            if (idx < app.btl_ply_max)
            {
                index = 0;
                end = app.btl_ply_max;
            }
            int first = index;
            if (mode == 3)
            {
                while (index < end)
                {
                    if (app.btl_chr_hp[index] > 0 && app.btl_chr_pos[index] != 2)
                    {
                        break;
                    }
                    index++;
                }
                if (index != end)
                {
                    return (short)index;
                }
                index = first;
            }
            if (mode == 0)
            {
                // idx is reset to 0, so mode 0 returns 0 when no living candidate is found. On the
                // party side the first living index wins.
                idx = 0;
                while (index < end)
                {
                    found = index;
                    if (first == app.btl_ply_max)
                    {
                        // On the enemy side, areas are scanned upward from 9 to 17, taking the
                        // lowest index alive in the first area that has one. If none matches, area
                        // drops to 4 and found falls back to the first enemy, which is used if it
                        // is alive.
                        while (true)
                        {
                            found = first;
                            while (found < end && (area != app.btl_chr_area[found] || app.btl_chr_hp[found] <= 0))
                            {
                                found++;
                            }
                            if (found != end)
                            {
                                break;
                            }
                            area++;
                            if (area >= areaEnd)
                            {
                                if (first == app.btl_ply_max)
                                {
                                    area = 4;
                                }
                                else
                                {
                                    area = 0;
                                }
                                found = first;
                                break;
                            }
                        }
                    }
                    if (app.btl_chr_hp[found] > 0)
                    {
                        idx = found;
                        break;
                    }
                    index++;
                }
            }
            else
            {
                // Each pass gives every living member a 50% chance in index order, and passes
                // repeat until one is chosen. With three alive the odds are 4/7, 2/7 and 1/7. With
                // none alive the first index of the side is returned.
                while (true)
                {
                    idx = -1;
                    index = first;
                    int alive = 0;
                    while (index < end)
                    {
                        if (app.btl_chr_hp[index] > 0)
                        {
                            alive++;
                            if (this.NextRandom(app) % 100 < 50)
                            {
                                idx = index;
                                break;
                            }
                        }
                        index++;
                    }
                    if (idx != -1)
                    {
                        break;
                    }
                    if (alive == 0)
                    {
                        idx = first;
                        break;
                    }
                }
            }
        }
        return (short)idx;
    }

    /// <summary>
    /// Builds btl_act_que_tbl. Mode 1 sorts party members into the first ply_max slots and enemies
    /// after them; enemies get vector 1 and mirrored models unless scr_hensu[317] is 150 or 160.
    /// Mode 2 puts enemies first and mirrors every party model. Any other mode sorts all characters
    /// together and resets the timers.
    /// </summary>
    private void btl_que_tbl_set(gameSystem.GameLib app, int mode)
    {
        app.moji_time = 6;
        if (mode == 1)
        {
            app.btl_moji_flg |= 4;
            // que_tbl_fset starts inserting at its second element, so the first slot of each
            // segment must be seeded with that segment's first character beforehand.
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, app.btl_ply_max);
            app.btl_act_que_tbl[(int)app.btl_ply_max] = app.btl_ply_max;
            this.que_tbl_fset(app, app.btl_ply_max, app.btl_ply_max, app.btl_emy_max);
            this.act_time_ini(app, 2);
            if (app.scr_hensu[317] != 150 && app.scr_hensu[317] != 160)
            {
                int i = app.btl_ply_max;
                while (i < app.btl_chr_max)
                {
                    app.btl_chr_vector[i] = 1;
                    this.M_postRotate2(8 + i - app.btl_ply_max, 0f, 180f, 0f);
                    this.M_postScale(8 + i - app.btl_ply_max, app.btl_chr_scale[i, 0], app.btl_chr_scale[i, 1], app.btl_chr_scale[i, 2] * -1f);
                    i++;
                }
            }
        }
        else if (mode == 2)
        {
            app.btl_moji_flg |= 8;
            app.btl_act_que_tbl[0] = app.btl_ply_max;
            this.que_tbl_fset(app, 0, app.btl_ply_max, app.btl_emy_max);
            app.btl_act_que_tbl[(int)app.btl_emy_max] = 0;
            this.que_tbl_fset(app, app.btl_emy_max, 0, app.btl_ply_max);
            int j = 0;
            while (j < app.btl_ply_max)
            {
                app.btl_chr_vector[j] = 1;
                // Party models are addressed through scr_hensu[269 + j], the same slot mapping
                // that renkei_set uses.
                this.M_postRotate2(0 + app.scr_hensu[269 + j], 0f, 180f, 0f);
                this.M_postScale(0 + app.scr_hensu[269 + j], app.btl_chr_scale[j, 0], app.btl_chr_scale[j, 1], app.btl_chr_scale[j, 2] * -1f);
                j++;
            }
            this.act_time_ini(app, 3);
        }
        else
        {
            app.btlaniTime = 0;
            app.moji_time = 0;
            app.btl_act_que_tbl[0] = 0;
            this.que_tbl_fset(app, 0, 0, app.btl_chr_max);
            this.act_time_ini(app, 0);
            this.act_time_ini(app, 1);
        }
    }

    /// <summary>
    /// Insertion sort that places characters min_idx to min_idx+max-1 into slots str_idx onward,
    /// fastest first. Equipment 356 changes effective agility by 30%: up with flg3 bit 2, down
    /// without, so 50 becomes 65 or 35. The &gt;= comparison keeps the lower index ahead on ties.
    /// </summary>
    private void que_tbl_fset(gameSystem.GameLib app, int str_idx, int min_idx, int max)
    {
        for (int i = 1; i < max; i++)
        {
            int prev = i - 1;
            while (prev >= 0)
            {
                int prevAgility = app.btl_chr_agl[(int)app.btl_act_que_tbl[prev + str_idx]];
                if (ace_soubi_chk(app, app.btl_act_que_tbl[prev + str_idx], 356) != 0)
                {
                    if ((app.btl_chr_flg3[(int)app.btl_act_que_tbl[prev + str_idx]] & 2) != 0)
                    {
                        prevAgility += prevAgility * 3 / 10;
                    }
                    else
                    {
                        prevAgility -= prevAgility * 3 / 10;
                    }
                }
                int agility = app.btl_chr_agl[i + min_idx];
                if (ace_soubi_chk(app, i + min_idx, 356) != 0)
                {
                    if ((app.btl_chr_flg3[i + min_idx] & 2) != 0)
                    {
                        agility += agility * 3 / 10;
                    }
                    else
                    {
                        agility -= agility * 3 / 10;
                    }
                }
                if (prevAgility >= agility)
                {
                    break;
                }
                // The index expression reduces to prev+1, moving the slower entry one slot toward
                // the end to open a gap for character i.
                app.btl_act_que_tbl[i - (i - (prev + 1)) + str_idx] = app.btl_act_que_tbl[prev + str_idx];
                prev--;
            }
            app.btl_act_que_tbl[prev + 1 + str_idx] = (short)(i + min_idx);
        }
    }

    /// <summary>
    /// Queues one damage-display request for idx and returns the adjusted value. Negative values go
    /// through the shield, reflect and nullify checks unless flg is KEY_DIR_11, 8 or KEY_DIR_10.
    /// Positive values become 1 when heal_chansel_flg is set, except for flg KEY_DIR_10. Zero skips
    /// both adjustments.
    /// </summary>
    private int dam_draw_req(gameSystem.GameLib app, int idx, int damage, int flg, int time, int wait)
    {
        // The source recorded in the request is the actor in queue slot 0, or Attack_Target when
        // other_flg bit 8 is set.
        int attacker = app.btl_act_que_tbl[0];
        if ((app.other_flg & 8) != 0)
        {
            attacker = app.Attack_Target;
        }
        if (damage < 0)
        {
            if (flg != KEY_DIR_11 && flg != 8 && flg != KEY_DIR_10)
            {
                // damage_counter_stop is applied to the magnitude and the sign is restored
                // afterwards.
                damage = damage_counter_stop(app, damage * -1, 0) * -1;
                if (damage < 0)
                {
                    if ((app.btl_chr_flg[idx] & 1) != 0 && idx >= app.btl_ply_max)
                    {
                        damage = -1;
                    }
                    if (app.btl_com_dat == 1 || app.btl_com_dat == 9)
                    {
                        // Reflecting effects re-issue the same value against the attacker with flg
                        // KEY_DIR_9 and leave the target at 0. The flg != KEY_DIR_9 test keeps a
                        // reflected request from reflecting again.
                        if (app.btl_com_dat == 1 && chr_amr_chk(app, idx, 209) != 0 && flg != KEY_DIR_9)
                        {
                            dam_draw_req(app, attacker, damage, KEY_DIR_9, time, KEY_DIR_7 + wait);
                            damage = 0;
                        }
                        else if ((app.btl_chr_flg2[idx] & 65536) != 0 && flg != KEY_DIR_9)
                        {
                            dam_draw_req(app, attacker, damage, KEY_DIR_9, time, wait);
                            damage = 0;
                        }
                        else if ((app.btl_chr_flg2[idx] & 128) != 0)
                        {
                            damage = -1;
                        }
                        else if (app.leader_kouka == 6 && idx >= app.btl_ply_max)
                        {
                            damage = 0;
                        }
                        else if (app.btl_com_dat == 1)
                        {
                            if (ace_soubi_chk(app, idx, 375) != 0)
                            {
                                // Each hit under command 1 with equipment 375 raises attack, mind
                                // and magic defense bonuses by the base stat divided by KEY_DIR_8,
                                // each capped at 10000.
                                app.btl_chr_atk2[idx] += (short)(app.btl_chr_str[idx] / KEY_DIR_8);
                                if (app.btl_chr_atk2[idx] > 10000)
                                {
                                    app.btl_chr_atk2[idx] = 10000;
                                }
                                app.btl_chr_mnd2[idx] += (short)(app.btl_chr_mnd[idx] / KEY_DIR_8);
                                if (app.btl_chr_mnd2[idx] > 10000)
                                {
                                    app.btl_chr_mnd2[idx] = 10000;
                                }
                                app.btl_chr_mdef2[idx] += (short)(app.btl_chr_mdef[idx] / KEY_DIR_8);
                                if (app.btl_chr_mdef2[idx] > 10000)
                                {
                                    app.btl_chr_mdef2[idx] = 10000;
                                }
                            }
                            if (chr_amr_chk(app, idx, 252) != 0)
                            {
                                // A single roll picks one of four para_chg_dat_set calls by
                                // quarter, which differ only in their fifth and eighth arguments.
                                int roll = NextRandom(app) % 100;
                                if (roll < 25)
                                {
                                    this.para_chg_dat_set(app, idx, KEY_DIR_13, wait + 6, 0, 5, 8, 11, 50, 1);
                                }
                                else if (roll < 50)
                                {
                                    this.para_chg_dat_set(app, idx, KEY_DIR_13, wait + 6, 1, 5, 8, 12, 50, 1);
                                }
                                else if (roll < 75)
                                {
                                    this.para_chg_dat_set(app, idx, KEY_DIR_13, wait + 6, 2, 5, 8, 13, 50, 1);
                                }
                                else if (roll < 100)
                                {
                                    this.para_chg_dat_set(app, idx, KEY_DIR_13, wait + 6, 3, 5, 8, 14, 50, 1);
                                }
                            }
                        }
                    }
                    else if (app.btl_com_dat == 2)
                    {
                        // Command 2 has its own set of checks: leader effect 7 on enemies, flg2
                        // bit 32768 and flg2 bit 16384 with its reflect.
                        if (app.leader_kouka == 7 && idx >= app.btl_ply_max)
                        {
                            damage = 0;
                        }
                        else if ((app.btl_chr_flg2[idx] & 32768) != 0)
                        {
                            damage = -1;
                        }
                        else if ((app.btl_chr_flg2[idx] & 16384) != 0 && flg != KEY_DIR_9)
                        {
                            dam_draw_req(app, attacker, damage, KEY_DIR_9, time, wait);
                            damage = 0;
                        }
                    }
                    // These flag checks run after the command-specific ones and override them. Bit
                    // 1073741824 is checked last, so 0 wins over -1.
                    if ((app.btl_chr_flg[idx] & 4194304) != 0)
                    {
                        damage = -1;
                    }
                    if ((app.btl_chr_flg[idx] & 1073741824) != 0)
                    {
                        damage = 0;
                    }
                    if (chr_amr_chk(app, idx, 249) != 0 || chr_amr_chk(app, idx, 253) != 0 || chr_amr_chk(app, idx, 254) != 0 || chr_amr_chk(app, idx, 255) != 0)
                    {
                        // Any of armors 249, 253, 254 or 255 nullifies KEY_DIR_13 percent of the
                        // time. The message names the first one found, in that order.
                        if (NextRandom(app) % 100 < KEY_DIR_13)
                        {
                            damage = 0;
                            if (chr_amr_chk(app, idx, 249) != 0)
                            {
                                item_kouka_msg_set(app, 249, 0);
                            }
                            else if (chr_amr_chk(app, idx, 253) != 0)
                            {
                                item_kouka_msg_set(app, 253, 0);
                            }
                            else if (chr_amr_chk(app, idx, 254) != 0)
                            {
                                item_kouka_msg_set(app, 254, 0);
                            }
                            else if (chr_amr_chk(app, idx, 255) != 0)
                            {
                                item_kouka_msg_set(app, 255, 0);
                            }
                        }
                    }
                }
            }
        }
        else if (damage > 0)
        {
            if (flg != KEY_DIR_10 && app.heal_chansel_flg)
            {
                damage = 1;
            }
            damage = damage_counter_stop(app, damage, 1);
        }
        // Uses the first of 200 slots whose column 0 is -1. If every slot is taken nothing is
        // queued, but the adjusted value is still returned.
        for (int slot = 0; slot < 200; slot++)
        {
            if (app.req_dam_tbl[slot][0] == -1)
            {
                app.req_dam_tbl[slot][0] = (short)idx;
                app.req_dam_tbl_num[slot] = damage;
                app.req_dam_tbl[slot][2] = (short)flg;
                app.req_dam_tbl[slot][3] = (short)time;
                app.req_dam_tbl[slot][6] = app.req_dam_tbl[slot][3];
                // Column 4 holds the delay, which adds the target's btl_req_wait_time. Column 6
                // keeps a copy of the display time from column 3.
                app.req_dam_tbl[slot][4] = (short)(wait + app.btl_req_wait_time[idx]);
                app.req_dam_tbl[slot][5] = app.dam_draw_position;
                app.req_dam_tbl[slot][1] = (short)attacker;
                app.req_dam_tbl[slot][7] = 0;
                // In auto battle a non-negative delay becomes 0 and a negative one becomes half
                // its size, so -10 gives 5. The display time is also two frames shorter.
                if (app.btl_auto_flg)
                {
                    if (app.req_dam_tbl[slot][4] >= 0)
                    {
                        app.req_dam_tbl[slot][4] = 0;
                    }
                    else
                    {
                        app.req_dam_tbl[slot][4] = (short)(app.req_dam_tbl[slot][4] * -1 / 2);
                    }
                    app.req_dam_tbl[slot][3] -= 2;
                    app.req_dam_tbl[slot][6] = app.req_dam_tbl[slot][3];
                }
                else
                {
                    if (app.req_dam_tbl[slot][4] < 0)
                    {
                        app.req_dam_tbl[slot][4] = (short)(app.req_dam_tbl[slot][4] * -1);
                    }
                    if (app.req_dam_tbl[slot][2] != KEY_DIR_10)
                    {
                        // Values for which damage_bunkai_set returns 4 or more extend the display
                        // time by that count minus 2: a return of 5 adds 3.
                        int digits = damage_bunkai_set(app, slot, damage);
                        if (digits >= 4)
                        {
                            app.req_dam_tbl[slot][3] += (short)(digits - 2);
                            app.req_dam_tbl[slot][6] = app.req_dam_tbl[slot][3];
                        }
                    }
                }
                // dam_req_idx_max stays one past the highest slot ever filled by this method.
                if (app.dam_req_idx_max < slot + 1)
                {
                    app.dam_req_idx_max = (short)(slot + 1);
                }
                break;
            }
        }
        return damage;
    }
}
