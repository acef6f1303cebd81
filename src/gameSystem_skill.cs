/*
 * Resolves the end of a battle action and the side effects of its hits, all through fields on the
 * shared GameLib object. btl_act_end drains the queued entries in req_dam_tbl into HP or SP,
 * applies death and on-damage reactions, and picks at most one follow-up target for
 * btl_tuigeki_chk. skl_stan_chk_sub and skl_stan_chk read the same queue to roll a stun chance and
 * set the combo length (bcombo_num_max), which in turn decides when btl_act_end is allowed to
 * drain the queue. btl_act_end clears every slot it drains and resets stan_chk_dam_idx, so stun
 * checks only see entries queued since the last drain. get_kibako_item_set rolls chest or dig loot
 * per enemy into takara_item_idx and takara_kara_flg, and get_takara_set later reads those arrays
 * to mark the enemy or report the result.
 */
using System;
using UnityEngine;

//以下はバトル用のソースです

public partial class gameSystem
{
    /// <summary>
    /// Ends the current action. The queue pass runs only when the combo is over (bcombo_num_idx has
    /// reached bcombo_num_max) or no player combo is active, so hits made mid-combo stay queued.
    /// mode 1 stops after the queue pass; any other mode also clears per-character action flags and
    /// may trigger the all-enemy ikari_set roll. ply_stat_draw_flg is raised in every mode.
    /// </summary>
    private void btl_act_end(gameSystem.GameLib app, int mode)
    {
        // followTarget -1 means no follow-up check. followState 0 means no target chosen yet; 1
        // means chosen by a plain rule, which a later weapon-rule hit may still replace; 2 means
        // chosen by the weapon rule on a live target, and no later entry can replace it.
        int followTarget = -1;
        sbyte followState = 0;
        // Set when an enemy entry ends in btl_death_set. In mode other than 1 it gives every enemy
        // still alive a 1-in-100 ikari_set roll.
        sbyte enemyKilled = 0;
        // The clean-up block below runs only if btl_pha is still 5 after the queue pass, so a
        // callee in the pass that moves the phase skips that clean-up.
        app.btl_pha = 5;
        if (app.bcombo_num_idx >= (int)app.bcombo_num_max || !app.bcombo_ply_flg)
        {
            // All 200 slots are scanned regardless of dam_req_idx_max. An empty slot holds -1 in
            // column 0. Column 0 is a character index, where players are below btl_ply_max and
            // enemies start at btl_ply_max. Column 2 is the entry kind, and req_dam_tbl_num holds
            // the signed amount.
            for (int i = 0; i < 200; i++)
            {
                if (app.req_dam_tbl[i][0] != -1)
                {
                    // Only targets with HP above 0 and without flag bit 131072 take the entry.
                    // Kind 18 is handled by the separate SP branch further down.
                    if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) == 0 && app.req_dam_tbl[i][2] != 18)
                    {
                        // Kinds 1 and 10 change SP; every other kind changes HP.
                        if (app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10)
                        {
                            // The amount is added and then clamped to 0..max. Example: HP 30, max
                            // 100, amount -45 gives -15, stored as 0; amount +90 gives 120, stored
                            // as 100.
                            app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
                            int maxValue = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
                            if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > maxValue)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = maxValue;
                            }
                            if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 0;
                            }
                            if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                            {
                                // For these enemies HP is put back to max after every entry. The
                                // death check below therefore never fires for them, and hp_write
                                // also shows full HP.
                                if (app.scr_hensu[317] == 192 || app.btl_emy_no[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] == 314)
                                {
                                    app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp_max[(int)app.req_dam_tbl[i][0]];
                                }
                            }
                            // A negative amount is damage. The reactions below (status reset,
                            // colour reset, turning, item cancel, ikari or box check) happen only
                            // on damage, not on healing.
                            if (app.req_dam_tbl_num[i] < 0)
                            {
                                if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 262144) == 0)
                                {
                                    // 10240 is 8192 + 2048, so btl_statu_reset also zeroes status
                                    // counters 6 and 4. Neither bit overlaps the stat-bonus masks
                                    // there, so no bonus is cleared.
                                    this.btl_statu_reset(app, (int)app.req_dam_tbl[i][0], 10240);
                                }
                                if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 8192) != 0)
                                {
                                    int colorMode = 0;
                                    // -8193 is ~8192, so this clears only that bit. The colour is
                                    // then set back to 1,1,1 and pushed to the model.
                                    app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] &= -8193;
                                    app.btl_chr_col[(int)app.req_dam_tbl[i][0], 0] = 1f;
                                    app.btl_chr_col[(int)app.req_dam_tbl[i][0], 1] = 1f;
                                    app.btl_chr_col[(int)app.req_dam_tbl[i][0], 2] = 1f;
                                    this.g3d_col_set_chr(app, (int)app.req_dam_tbl[i][0], app.btl_chr_col[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_col[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_col[(int)app.req_dam_tbl[i][0], 2], 1f, colorMode);
                                }
                                // btl_chr_hp_write is synced only at the end of this branch, so
                                // here it still holds the HP from before this hit. The check
                                // therefore asks whether the target was alive before the hit. The
                                // model is then turned 180 degrees on Y and its scale re-applied.
                                // Players use model slot scr_hensu[269 + index]; enemies use slot
                                // 8 + enemy index.
                                if ((app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 32768) == 0 && app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0 && app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] != 0)
                                {
                                    app.btl_chr_vector[(int)app.req_dam_tbl[i][0]] = 0;
                                    if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                                    {
                                        this.M_postRotate2(0 + app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]], 0f, 180f, 0f);
                                        this.M_postScale(0 + app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
                                    }
                                    else
                                    {
                                        this.M_postRotate2(8 + (int)app.req_dam_tbl[i][0] - app.btl_ply_max, 0f, 180f, 0f);
                                        this.M_postScale(8 + (int)app.req_dam_tbl[i][0] - app.btl_ply_max, app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 0], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 1], app.btl_chr_scale[(int)app.req_dam_tbl[i][0], 2]);
                                    }
                                }
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                {
                                    // A damaged enemy loses any item use it had queued.
                                    app.emy_req_use_item[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)] = -1;
                                }
                                // Kind 8 skips the steps below. Kind 8 is also the kind that
                                // cannot kill; see the death check.
                                if (app.req_dam_tbl[i][2] != 8)
                                {
                                    if ((app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] & 512) != 0)
                                    {
                                        // flg2 bit 512 and flg bit 4 are cleared as a pair. -513
                                        // is ~512 and -5 is ~4.
                                        app.btl_chr_flg2[(int)app.req_dam_tbl[i][0]] &= -513;
                                        app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] &= -5;
                                        if (app.req_dam_tbl[i][0] < app.btl_ply_max && app.btl_efe_obj_id[(int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]] != null)
                                        {
                                            // For a player, the effect object kept at that
                                            // player's slot is destroyed and its reference nulled.
                                            // res_unload_req_flg is then raised.
                                            UnityEngine.Object.Destroy(app.btl_efe_obj_id[(int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]]);
                                            app.btl_efe_obj_id[(int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]] = null;
                                            GSYS.res_unload_req_flg = 1;
                                        }
                                    }
                                    // Enemies whose monster_dat_tbl column 21 has bit 256, and
                                    // whose kibako_open_chr_flg is not set, go to hako_break_chk.
                                    // Any other enemy that was alive before the hit gets a
                                    // 2-in-100 ikari_set roll. ikari_set itself ignores players.
                                    if (app.req_dam_tbl[i][0] >= app.btl_ply_max && (app.monster_dat_tbl[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)][21] & 256) != 0 && !app.kibako_open_chr_flg[(int)(app.req_dam_tbl[i][0] - app.btl_ply_max)])
                                    {
                                        this.hako_break_chk(app, (int)app.req_dam_tbl[i][0]);
                                    }
                                    else if (app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] > 0)
                                    {
                                        this.ikari_set(app, (int)app.req_dam_tbl[i][0], 2);
                                    }
                                }
                            }
                            // Keeps the displayed HP in step with the clamped value. Only the HP
                            // path does this.
                            app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_hp[(int)app.req_dam_tbl[i][0]];
                        }
                        else
                        {
                            // Same add-and-clamp as HP, applied to SP with btl_chr_sp_max as the
                            // cap.
                            app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
                            int maxValue = app.btl_chr_sp_max[(int)app.req_dam_tbl[i][0]];
                            if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] > maxValue)
                            {
                                app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = maxValue;
                            }
                            if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
                            {
                                app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
                            }
                            app.btl_chr_sp_write[(int)app.req_dam_tbl[i][0]] = app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                        if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0)
                        {
                            // A target at 0 HP survives with 1 HP when the entry kind is 8 or
                            // non_death_chk returns non-zero. Otherwise btl_death_set runs. The SP
                            // path never reaches 0 here, because HP above 0 was required to enter
                            // and SP entries leave HP unchanged.
                            if (app.req_dam_tbl[i][2] == 8)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else if (this.non_death_chk(app, (int)app.req_dam_tbl[i][0]) != 0)
                            {
                                app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] = 1;
                                app.btl_chr_hp_write[(int)app.req_dam_tbl[i][0]] = 1;
                            }
                            else
                            {
                                this.btl_death_set(app, (int)app.req_dam_tbl[i][0], 0);
                                if (app.req_dam_tbl[i][0] >= app.btl_ply_max)
                                {
                                    enemyKilled = 1;
                                }
                            }
                        }
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            // Player HP and SP are mirrored into scr_hensu by party slot
                            // (scr_hensu[269 + index]). HP goes through sint_set at 394 + slot *
                            // 2, a stride of two, and SP is stored as a short at 426 + slot.
                            this.sint_set(app, app.scr_hensu, 394 + (int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]] * 2, app.btl_chr_hp[(int)app.req_dam_tbl[i][0]]);
                            app.scr_hensu[426 + (int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                    }
                    else if (app.req_dam_tbl[i][2] == 18)
                    {
                        // Kind 18 runs even for dead targets or targets with flag bit 131072. It
                        // floors SP at 0 but, unlike the other SP path, does not cap it at the
                        // max.
                        app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] += (int)app.req_dam_tbl_num[i];
                        if (app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] < 0)
                        {
                            app.btl_chr_sp[(int)app.req_dam_tbl[i][0]] = 0;
                        }
                        if (app.req_dam_tbl[i][0] < app.btl_ply_max)
                        {
                            app.scr_hensu[426 + (int)app.scr_hensu[269 + (int)app.req_dam_tbl[i][0]]] = (short)app.btl_chr_sp[(int)app.req_dam_tbl[i][0]];
                        }
                    }
                    // Follow-up selection. It runs for kinds 2 and 6, or for any entry while
                    // nor_atk_heel_flg is set. It is skipped entirely when btl_com_dat is 9.
                    if (app.req_dam_tbl[i][2] == 2 || app.nor_atk_heel_flg || app.req_dam_tbl[i][2] == 6)
                    {
                        if (app.btl_com_dat != 9)
                        {
                            // Needs the actor (btl_act_que_tbl[0]) and the target to be on
                            // opposite sides, or a follow-up carried over from an earlier pass
                            // through atk_tuigeki_flg.
                            if ((app.btl_act_que_tbl[0] < app.btl_ply_max && app.req_dam_tbl[i][0] >= app.btl_ply_max) || (app.btl_act_que_tbl[0] >= app.btl_ply_max && app.req_dam_tbl[i][0] < app.btl_ply_max) || app.atk_tuigeki_flg)
                            {
                                // With any of these four chr_wep_chk weapon checks on the actor,
                                // three rules apply in order. A carried-over target is used first.
                                // A dead or 131072-flagged target is remembered for a later pass.
                                // A live target that qualifies is locked in with state 2.
                                if (this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 130) != 0 || this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 131) != 0 || this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 152) != 0 || this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 190) != 0)
                                {
                                    if (followState == 0 && app.atk_tuigeki_flg)
                                    {
                                        // The carried-over keep_tuigeki_idx is consumed here, and
                                        // atk_tuigeki_flg is cleared so it is used once. Every
                                        // pick also clears other_flg bit 32 (-33 is ~32).
                                        followTarget = (int)app.keep_tuigeki_idx;
                                        app.other_flg &= -33;
                                        followState = 1;
                                        app.atk_tuigeki_flg = false;
                                    }
                                    else if (app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] <= 0 || (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 131072) != 0)
                                    {
                                        if (followState == 0)
                                        {
                                            followTarget = (int)app.req_dam_tbl[i][0];
                                            app.other_flg &= -33;
                                            followState = 1;
                                        }
                                        // Even when a target was already chosen, a dead or flagged
                                        // target is saved in keep_tuigeki_idx and atk_tuigeki_flg
                                        // is set. This lets a later call pick it up through the
                                        // first rule.
                                        app.keep_tuigeki_idx = (sbyte)((int)app.req_dam_tbl[i][0]);
                                        app.atk_tuigeki_flg = true;
                                    }
                                    else if (followState != 2 && (app.other_flg & 8) == 0 && (app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 3328) == 0 && ((app.btl_chr_stat[(int)app.req_dam_tbl[i][0]] & 32768) != 0 || ((int)app.btl_jinkei_type == 8 && app.req_dam_tbl[i][0] < app.btl_ply_max)))
                                    {
                                        // Qualifies when other_flg bit 8 is clear and the target
                                        // has no stat bits in 3328. The target must also have stat
                                        // bit 32768, or be a player while btl_jinkei_type is 8.
                                        // Attack_Target is set, and state 2 keeps later entries
                                        // from overriding it.
                                        followTarget = (int)app.req_dam_tbl[i][0];
                                        app.Attack_Target = (short)followTarget;
                                        app.other_flg &= -33;
                                        followState = 2;
                                    }
                                }
                                else if (followState == 0)
                                {
                                    // Without those weapons, the first opposing entry in slot
                                    // order is taken.
                                    followTarget = (int)app.req_dam_tbl[i][0];
                                    app.other_flg &= -33;
                                    followState = 1;
                                }
                            }
                        }
                        // Cleared after the first entry that reaches this block. Later entries in
                        // the same pass qualify only by kind 2 or 6.
                        app.nor_atk_heel_flg = false;
                    }
                    else if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
                    {
                        // For commands 9 and 2, skills whose column 2 is not 7 or 6 give an enemy
                        // actor a follow-up on a target with flag bit 65536. This applies only
                        // when nothing was chosen yet.
                        if (this.skill_data_tbl[(int)app.skillIdxSta][2] != 7 && this.skill_data_tbl[(int)app.skillIdxSta][2] != 6 && (app.btl_chr_flg[(int)app.req_dam_tbl[i][0]] & 65536) != 0 && followState == 0 && app.btl_act_que_tbl[0] >= app.btl_ply_max)
                        {
                            followTarget = (int)app.req_dam_tbl[i][0];
                            app.other_flg &= -33;
                            followState = 1;
                        }
                    }
                    // The slot is freed so the next pass and skl_stan_chk_sub treat it as empty.
                    app.req_dam_tbl[i][0] = -1;
                    app.req_dam_tbl[i][1] = 0;
                    app.req_dam_tbl_num[i] = 0;
                    app.req_dam_tbl[i][2] = 0;
                }
            }
            // -1 makes the next skl_stan_chk_sub scan start again at slot 0.
            app.stan_chk_dam_idx = -1;
            app.dam_req_idx_max = 0;
            if (followTarget != -1)
            {
                // btl_tuigeki_chk is called at most once, after all slots, with the single chosen
                // target.
                this.btl_tuigeki_chk(app, followTarget);
            }
        }
        if (mode != 1)
        {
            if (app.btl_pha == 5)
            {
                if ((app.other_flg & 16) == 0)
                {
                    // When other_flg bit 16 is clear, the actor's flg bit 4 and flg2 bit 512 are
                    // cleared, the same pair cleared on damage above.
                    app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] &= -5;
                    app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] &= -513;
                }
                for (int j = 0; j < (int)app.btl_chr_max; j++)
                {
                    if ((app.btl_chr_flg[j] & 2) != 0)
                    {
                        // Characters with flg bit 2 either keep their pending movement or have it
                        // zeroed, depending on sys_save[22]. When kept, move_y is first shifted by
                        // down_y minus cen_y, and a move request is issued with character number j
                        // + 1. Either way they get flg2 bit 8388608.
                        if (app.sys_save[22] == 1)
                        {
                            if (app.btl_chr_move_x[j] != 0 || app.btl_chr_move_y[j] != 0)
                            {
                                app.btl_chr_move_y[j] -= (short)((int)app.btl_chr_down_y[j] - (int)app.btl_chr_cen_y[j]);
                                this.chr_move_req(app, (int)j, 0, 0, (int)(j + 1), 4, 1, 0);
                            }
                        }
                        else
                        {
                            app.btl_chr_move_x[j] = 0;
                            app.btl_chr_move_y[j] = 0;
                        }
                        app.btl_chr_flg2[j] |= 8388608;
                    }
                    // -268435459 is ~(268435456 + 2), so flg bits 2 and 268435456 are cleared on
                    // every character. -524289 clears flg2 bit 524288.
                    app.btl_chr_flg[j] &= -268435459;
                    app.btl_chr_flg2[j] &= -524289;
                }
                app.other_flg &= -257;
                this.nor_atk_flg_reset(app);
                if (app.bcombo_num_idx >= (int)app.bcombo_num_max || !app.bcombo_ply_flg)
                {
                    // Repeats the queue-size reset only under the same combo-finished condition as
                    // the queue pass.
                    app.dam_req_idx_max = 0;
                }
            }
            if (enemyKilled != 0)
            {
                // Enemies run from btl_ply_max to btl_chr_max. hp_write > 0 skips enemies that are
                // dead, including any just killed.
                for (int j = app.btl_ply_max; j < app.btl_chr_max; j++)
                {
                    if (app.btl_chr_hp_write[j] > 0)
                    {
                        this.ikari_set(app, j, 1);
                    }
                }
            }
        }
        app.ply_stat_draw_flg = 1;
    }
    /// <summary>
    /// Applies a stat on an enemy with a chance of rnd percent. Players (idx below btl_ply_max) and
    /// enemies already having stat bit 256 are skipped. Example: rnd 2 succeeds when NextRandom %
    /// 100 is 0 or 1. On success, kyoutuu_stat_set is called with kind 15 and 100. Effect 273 is
    /// played on the enemy only while attack_hit_flg is set.
    /// </summary>
    private void ikari_set(gameSystem.GameLib app, int idx, int rnd)
    {
        if (idx >= app.btl_ply_max && (app.btl_chr_stat[idx] & 256) == 0 && this.NextRandom(app) % 100 < rnd)
        {
            this.kyoutuu_stat_set(app, idx, 15, 0, 100, 0, 0);
            if (app.attack_hit_flg)
            {
                int[] pos = new int[3];
                this.efe_pos_set(app, idx, 0, pos);
                app.battle_efe_idx = (short)this.effect_request(273, pos[0], pos[1], pos[2], idx + 1, 0, this.btl_efe_size_get(app, idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
            }
        }
    }
    /// <summary>
    /// Plays effect efe_no at tag_idx's position from efe_pos_set and returns the effect handle as
    /// a short. mode 0 passes zero vectors. Any other mode passes tag_pos_vec_get for the user and
    /// the target. The character number given to effect_request is tag_idx + 1.
    /// </summary>
    private short btl_effect_set(gameSystem.GameLib app, int use_idx, int tag_idx, int efe_no, int wait, int mode)
    {
        int[] pos = new int[3];
        this.efe_pos_set(app, tag_idx, 0, pos);
        short result;
        if (mode == 0)
        {
            result = (short)this.effect_request(efe_no, pos[0], pos[1], pos[2], tag_idx + 1, wait, this.btl_efe_size_get(app, tag_idx), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
        }
        else
        {
            result = (short)this.effect_request(efe_no, pos[0], pos[1], pos[2], tag_idx + 1, wait, this.btl_efe_size_get(app, tag_idx), this.tag_pos_vec_get(app, use_idx), this.tag_pos_vec_get(app, tag_idx));
        }
        return result;
    }

    /// <summary>
    /// Rolls stun over new damage entries. Outside a player combo, slots from stan_chk_dam_idx + 1
    /// up to dam_req_idx_max - 1 are scanned. Only the first successful roll counts, with at most
    /// one roll per target. Inside a player combo it returns 1 until bcombo_num_idx equals
    /// bcombo_num_max, then 0.
    /// </summary>
    private int skl_stan_chk_sub(gameSystem.GameLib app)
    {
        int result = 0;
        if (!app.bcombo_ply_flg)
        {
            // Indexed by character index (0 to 10), so each target is rolled at most once per
            // call.
            sbyte[] checkedTargets = new sbyte[11];
            for (int i = 0; i < 11; i++)
            {
                checkedTargets[i] = 0;
            }
            // No roll happens for skills whose column 8 is one of the four listed values, or for
            // event attacks. It is also blocked when the actor has stat bits 3072 or flg2 bits
            // 1074792704. Skills 149 to 153 are excluded unless their column 9 is 211.
            if (this.skill_data_tbl[(int)app.skillIdxSta][8] != 72 && this.skill_data_tbl[(int)app.skillIdxSta][8] != 167 && this.skill_data_tbl[(int)app.skillIdxSta][8] != 234 && this.skill_data_tbl[(int)app.skillIdxSta][8] != 229 && !app.ev_atk_flg && (app.btl_chr_stat[(int)app.btl_act_que_tbl[0]] & 3072) == 0 && ((app.skillIdxSta < 149 || app.skillIdxSta >= 154 || this.skill_data_tbl[(int)app.skillIdxSta][9] == 211) && (app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 1074792704) == 0))
            {
                for (int i = app.stan_chk_dam_idx + 1; i < (int)app.dam_req_idx_max; i++)
                {
                    // Only damage entries (negative amount) on targets with HP above 0 count; SP
                    // kinds 1 and 10 are excluded. The result == 0 test stops further rolls after
                    // a success, but the loop still runs to the end.
                    if (app.req_dam_tbl[i][0] != -1 && app.btl_chr_hp[(int)app.req_dam_tbl[i][0]] > 0 && app.req_dam_tbl[i][2] != 1 && app.req_dam_tbl[i][2] != 10 && app.req_dam_tbl_num[i] < 0 && result == 0 && checkedTargets[(int)app.req_dam_tbl[i][0]] == 0)
                    {
                        // The amount is negated so skl_stan_chk receives a positive damage value.
                        result = this.skl_stan_chk(app, (int)app.skillIdxSta, (int)app.req_dam_tbl[i][0], (int)app.req_dam_tbl_num[i] * -1);
                        if (result != 0 && app.edri_efe_buf_keep[(int)app.req_dam_tbl[i][0]] == -1)
                        {
                            // On success, effect 264 plays on the actor, but only when
                            // edri_efe_buf_keep for the target is -1.
                            app.battle_efe_idx = this.btl_effect_set(app, (int)app.btl_act_que_tbl[0], (int)app.btl_act_que_tbl[0], 264, 0, 0);
                        }
                        checkedTargets[(int)app.req_dam_tbl[i][0]] = 1;
                    }
                    // Advances for every slot scanned, so a second call before btl_act_end sees
                    // only slots added since.
                    app.stan_chk_dam_idx = (short)i;
                }
            }
        }
        else if (app.bcombo_num_idx != app.bcombo_num_max)
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Returns 1 when the stun roll succeeds. It also sets bcombo_num_max whether or not the roll
    /// succeeds. Both happen only for commands 9 and 2, only when actor and target are on opposite
    /// sides, and only for skills whose column 2 is not 7 or 6. Otherwise it returns 0 and leaves
    /// bcombo_num_max unchanged.
    /// </summary>
    private int skl_stan_chk(gameSystem.GameLib app, int skl, int tag_idx, int dam)
    {
        int result = 0;
        if (app.btl_com_dat == 9 || app.btl_com_dat == 2)
        {
            if (this.CheckSameGroup(app, (int)app.btl_act_que_tbl[0], tag_idx) == 0 && this.skill_data_tbl[(int)app.skillIdxSta][2] != 7 && this.skill_data_tbl[(int)app.skillIdxSta][2] != 6)
            {
                // Cumulative thresholds for the combo length roll below. Rolls 0-14 give 1 hit,
                // 15-39 give 2, 40-79 give 3, 80-94 give 4 and 95-99 give 5.
                int[] comboRates = new int[]
                {
                15,
                40,
                80,
                95,
                100
                };
                int stunRate;
                if ((int)app.dam_draw_num <= 1)
                {
                    // The rate is damage as a percentage of max HP, in integer steps. One damage
                    // number allows a cap of 20; more than one uses a 20 divisor and a cap of 10.
                    // Example: damage 500, max HP 1000. With one number, 500/10 = 50, then
                    // 5000/1000 = 5. With several, 500/20 = 25, then 2500/1000 = 2.
                    stunRate = dam / 10 * 100 / app.btl_chr_hp_max[tag_idx];
                    if (stunRate > 20)
                    {
                        stunRate = 20;
                    }
                }
                else
                {
                    stunRate = dam / 20 * 100 / app.btl_chr_hp_max[tag_idx];
                    if (stunRate > 10)
                    {
                        stunRate = 10;
                    }
                }
                if ((int)this.skill_data_tbl[(int)app.skillIdxSta][9] == 211)
                {
                    // Skills with column 9 equal to 211 replace the computed rate with column 11.
                    stunRate = (int)this.skill_data_tbl[(int)app.skillIdxSta][11];
                }
                // Each check adds 10 per match it reports, and a weakness hit adds 5. Example:
                // rate 5 plus one weapon match gives 15. Against an enemy outside an escape, that
                // becomes 15/3 = 5 percent.
                stunRate += 10 * this.chr_wep_chk(app, (int)app.btl_act_que_tbl[0], 358);
                stunRate += 10 * this.chr_amr_chk(app, (int)app.btl_act_que_tbl[0], 217);
                if (app.jakuten_zoku_hit)
                {
                    stunRate += 5;
                }
                if (tag_idx < app.btl_ply_max)
                {
                    // A player target halves the rate. An enemy target divides it by 3 unless
                    // btl_esc_flg is set.
                    stunRate >>= 1;
                }
                else if (!app.btl_esc_flg && tag_idx >= app.btl_ply_max)
                {
                    stunRate /= 3;
                }
                if (stunRate == 0)
                {
                    // Floors the rate at 1 before the two overrides below, which can still set it
                    // to 0.
                    stunRate = 1;
                }
                if (app.konran_tag_chg_flg)
                {
                    stunRate = 0;
                }
                // A player target can never be stunned while player_num_get is below 5.
                if (tag_idx < app.btl_ply_max && (int)this.player_num_get(app) < 5)
                {
                    stunRate = 0;
                }
                if (this.NextRandom(app) % 100 < stunRate)
                {
                    result = 1;
                }
                if ((int)this.skill_data_tbl[(int)app.skillIdxSta][9] == 211)
                {
                    // Column 9 equal to 211 fixes the combo at 5, and the ace_soubi_chk match
                    // fixes it at 3. Otherwise a roll against comboRates sets it; a roll of 99
                    // falls in the last band and gives 5.
                    app.bcombo_num_max = 5;
                }
                else if (this.ace_soubi_chk(app, (int)app.btl_act_que_tbl[0], 342) != 0)
                {
                    app.bcombo_num_max = 3;
                }
                else
                {
                    int roll = this.NextRandom(app) % 100;
                    int i;
                    for (i = 0; i < 5; i++)
                    {
                        if (roll < comboRates[i])
                        {
                            break;
                        }
                    }
                    app.bcombo_num_max = (sbyte)(i + 1);
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Returns 1 when both indexes are players (below btl_ply_max) or both are enemies, and 0
    /// otherwise.
    /// </summary>
    private int CheckSameGroup(gameSystem.GameLib app, int idx, int idx2)
    {
        int result = 0;
        if ((idx < app.btl_ply_max && idx2 < app.btl_ply_max) || (idx >= app.btl_ply_max && idx2 >= app.btl_ply_max))
        {
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Rolls loot for enemy slot idx, an enemy index rather than a character index, as the flg2
    /// lookup at idx + btl_ply_max shows. Enemy numbers 150 to 155 use chest row (number - 150) and
    /// numbers 162 and up use dig row (number - 162). Any other enemy leaves item -1 and the empty
    /// flag false.
    /// </summary>
    private void get_kibako_item_set(gameSystem.GameLib app, int idx)
    {
        // Each row holds item and weight pairs whose weights sum to 1000. The roll is compared
        // with the running sum. Example: row 0 with roll 450 passes 200 and 400 and stops at 570,
        // giving the third pair's item.
        short[][] chestTable = new short[][]
        {
            new short[] { 1, 200, 6, 200, 58, 170, 10, 120, 13, 120, 47, 90, 70, 60, 78, 30, 19, 10 },
            new short[] { 2, 200, 7, 200, 60, 170, 10, 120, 67, 120, 86, 90, 74, 60, 76, 30, 35, 10 },
            new short[] { 3, 200, 8, 200, 51, 170, 10, 120, 63, 120, 57, 90, 87, 60, 77, 30, 68, 10 },
            new short[] { 3, 200, 8, 200, 14, 170, 50, 120, 88, 120, 89, 90, 65, 60, 75, 30, 56, 10 },
            new short[] { 4, 200, 9, 200, 17, 170, 61, 120, 14, 120, 48, 90, 11, 60, 79, 30, 69, 10 },
            new short[] { 12, 200, 4, 200, 18, 158, 54, 120, 15, 120, 80, 90, 52, 60, 44, 40, 20, 12 }
        };
        short[][] digTable = new short[][]
        {
            new short[] { 312, 173, 313, 173, 314, 173, 315, 173, 71, 118, 316, 60, 322, 60, 317, 60, 434, 10 },
            new short[] { 312, 163, 313, 163, 314, 163, 315, 163, 71, 128, 421, 90, 324, 60, 323, 60, 434, 10 },
            new short[] { 312, 153, 313, 153, 314, 153, 315, 153, 72, 128, 422, 100, 328, 75, 327, 75, 434, 10 },
            new short[] { 312, 143, 313, 143, 314, 143, 315, 143, 72, 128, 423, 110, 349, 90, 351, 90, 434, 10 },
            new short[] { 312, 133, 313, 133, 314, 133, 315, 133, 73, 128, 424, 110, 365, 110, 364, 110, 434, 10 },
            new short[] { 312, 123, 313, 123, 314, 123, 315, 123, 73, 158, 425, 100, 285, 110, 295, 120, 434, 20 }
        };
        short[] chestEmptyRate = new short[]
        {
        90,
        90,
        90,
        90,
        90,
        90
        };
        short[] digEmptyRate = new short[]
        {
        60,
        60,
        60,
        60,
        60,
        60
        };
        int total = 0;
        app.takara_item_idx[idx] = -1;
        app.takara_kara_flg[idx] = false;
        if (app.btl_emy_no[idx] >= 150 && app.btl_emy_no[idx] < 156)
        {
            int tableIdx = (int)(app.btl_emy_no[idx] - 150);
            int roll = this.NextRandom(app) % 1000;
            // flg2 bit 4194304 doubles the roll, which shifts it toward the later pairs. The cap
            // at 999 keeps it inside the last pair.
            if ((app.btl_chr_flg2[idx + (int)app.btl_ply_max] & 4194304) != 0)
            {
                roll *= 2;
            }
            if (roll >= 1000)
            {
                roll = 999;
            }
            int pairCount = chestTable[tableIdx].Length / 2;
            for (int i = 0; i < pairCount; i++)
            {
                total += (int)chestTable[tableIdx][i * 2 + 1];
                if (roll < total)
                {
                    app.takara_item_idx[idx] = chestTable[tableIdx][i * 2];
                    break;
                }
            }
            // 90 percent of chest rolls set takara_kara_flg; dig rolls use 60 percent.
            if (this.NextRandom(app) % 100 < (int)chestEmptyRate[tableIdx])
            {
                app.takara_kara_flg[idx] = true;
            }
        }
        else if (app.btl_emy_no[idx] >= 162)
        {
            int tableIdx = (int)(app.btl_emy_no[idx] - 162);
            // Half of dig rolls give item 434 outright, without using the weight table.
            if (this.NextRandom(app) % 100 < 50)
            {
                app.takara_item_idx[idx] = 434;
            }
            else
            {
                int roll = this.NextRandom(app) % 1000;
                if ((app.btl_chr_flg2[idx + (int)app.btl_ply_max] & 4194304) != 0)
                {
                    roll *= 2;
                }
                if (roll >= 1000)
                {
                    roll = 999;
                }
                int pairCount = digTable[tableIdx].Length / 2;
                for (int i = 0; i < pairCount; i++)
                {
                    total += (int)digTable[tableIdx][i * 2 + 1];
                    if (roll < total)
                    {
                        app.takara_item_idx[idx] = digTable[tableIdx][i * 2];
                        break;
                    }
                }
            }
            if (this.NextRandom(app) % 100 < (int)digEmptyRate[tableIdx])
            {
                app.takara_kara_flg[idx] = true;
            }
        }
        // On a first fight the result is saved to the _kp arrays. On a retry the saved result
        // replaces the fresh one, so loot repeats across retries even though NextRandom was still
        // advanced.
        if (app.btl_retry_flg == 0)
        {
            app.takara_item_idx_kp[idx] = app.takara_item_idx[idx];
            app.takara_kara_flg_kp[idx] = app.takara_kara_flg[idx];
        }
        else
        {
            app.takara_item_idx[idx] = app.takara_item_idx_kp[idx];
            app.takara_kara_flg[idx] = app.takara_kara_flg_kp[idx];
        }
    }
    /// <summary>
    /// Reports loot for character idx, and the arrays are read at idx - btl_ply_max. mode 0 only
    /// sets flg bit 131072, which makes btl_act_end skip that enemy's queued HP entries. Any other
    /// mode writes a battle-log message and sets moji_time 40 and kaiwa_flg. When takara_kara_flg
    /// is set or turuhasi_flg is on, the rolled item is reported; otherwise the empty or
    /// nothing-unearthed message is shown.
    /// </summary>
    private void get_takara_set(gameSystem.GameLib app, int idx, int mode)
    {
        if (app.takara_kara_flg[idx - (int)app.btl_ply_max] || app.turuhasi_flg)
        {
            if (mode == 0)
            {
                app.btl_chr_flg[idx] |= 131072;
            }
            else
            {
                if (app.takara_item_idx[idx - (int)app.btl_ply_max] == 434)
                {
                    int[] pointTable = new int[]
                    {
                    1,
                    1,
                    1,
                    1,
                    1,
                    2
                    };
                    // The point index is random below (enemy number - 162 + 1). Example: enemy 162
                    // gives modulo 1, so always 1 point. Enemy 167 gives modulo 6, and only index
                    // 5 pays 2 points.
                    int pointIdx = this.NextRandom(app) % (int)(app.btl_emy_no[idx - (int)app.btl_ply_max] - 162 + 1);
                    if (gameSystem.japan)
                    {
                        string mes = string.Format("{0}を{1}ポイント", gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], pointTable[pointIdx]);
                        this.btl_msg_log_set(app, mes, "を発掘した！", 40);
                    }
                    else
                    {
                        string mes = string.Format("{0} {1} points!", gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], pointTable[pointIdx]);
                        this.btl_msg_log_set(app, mes, " was unearthed!", 40);
                    }
                    app.btl_shouhi_agp_num += pointTable[pointIdx];
                    // Caps the added points so the total stored in kakin_hensu plus
                    // btl_shouhi_agp_num never exceeds 99999.
                    if (this.sint_get(app, app.kakin_hensu, 0) + (int)app.btl_shouhi_agp_num > 99999)
                    {
                        app.btl_shouhi_agp_num = 99999 - this.sint_get(app, app.kakin_hensu, 0);
                    }
                }
                else
                {
                    if (app.btl_emy_no[idx - (int)app.btl_ply_max] >= 162)
                    {
                        if (gameSystem.japan)
                        {
                            this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], "を発掘した！", 40);
                        }
                        else
                        {
                            this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], " was unearthed!", 40);
                        }
                    }
                    else if (gameSystem.japan)
                    {
                        this.btl_msg_log_set(app, gameSystem.item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], "を手に入れた！", 40);
                    }
                    else
                    {
                        this.btl_msg_log_set(app, gameSystem.e_item_nam_tbl[(int)app.takara_item_idx[idx - (int)app.btl_ply_max]], " found!", 40);
                    }
                    // The item is added through item_chk only when one was rolled and fewer than
                    // 99 are held. The message is shown either way.
                    if (app.takara_item_idx[idx - (int)app.btl_ply_max] != -1 && this.get_have_item_num(app, app.takara_item_idx[idx - (int)app.btl_ply_max], 0) < 99)
                    {
                        this.item_chk(app, (int)app.takara_item_idx[idx - (int)app.btl_ply_max], 1);
                    }
                }
                app.moji_time = 40;
                app.kaiwa_flg = true;
            }
        }
        else if (mode == 0)
        {
            app.btl_chr_flg[idx] |= 131072;
        }
        else
        {
            if (app.btl_emy_no[idx - (int)app.btl_ply_max] >= 162)
            {
                if (gameSystem.japan)
                {
                    this.btl_msg_log_set2(app, "何も発掘できなかった‥", 40);
                }
                else
                {
                    this.btl_msg_log_set2(app, "Nothing was unearthed...", 40);
                }
            }
            else if (gameSystem.japan)
            {
                this.btl_msg_log_set2(app, "からっぽだった‥", 40);
            }
            else
            {
                this.btl_msg_log_set2(app, "It was empty...", 40);
            }
            app.moji_time = 40;
            app.kaiwa_flg = true;
        }
    }
    /// <summary>
    /// Clears status bits flg on idx through btl_stat_flg_set with argument 1, then zeroes the
    /// matching counters. Bit 512 maps to counter 1, 1024 to 2, 2048 to 4, 4096 to 5, 8192 to 6 and
    /// 65536 to 7.
    /// </summary>
    private void btl_statu_reset(gameSystem.GameLib app, int idx, int flg)
    {
        this.btl_stat_flg_set(app, idx, flg, 1);
        if ((flg & 512) != 0)
        {
            this.stat_counter_set(app, idx, 1, 0, 0);
        }
        if ((flg & 1024) != 0)
        {
            this.stat_counter_set(app, idx, 2, 0, 0);
        }
        if ((flg & 2048) != 0)
        {
            this.stat_counter_set(app, idx, 4, 0, 0);
        }
        if ((flg & 4096) != 0)
        {
            this.stat_counter_set(app, idx, 5, 0, 0);
        }
        if ((flg & 8192) != 0)
        {
            this.stat_counter_set(app, idx, 6, 0, 0);
        }
        if ((flg & 65536) != 0)
        {
            this.stat_counter_set(app, idx, 7, 0, 0);
        }
        // Each bonus is cleared when either of its two bits is set. Bits 1 or 16 clear agility, 2
        // or 32 strength, 4 or 64 defence, and 8 or 128 mind.
        if ((flg & 17) != 0)
        {
            app.btl_chr_add_agl[idx] = 0;
        }
        if ((flg & 34) != 0)
        {
            app.btl_chr_add_str[idx] = 0;
        }
        if ((flg & 68) != 0)
        {
            app.btl_chr_add_def[idx] = 0;
        }
        if ((flg & 136) != 0)
        {
            app.btl_chr_add_mnd[idx] = 0;
        }
    }
}
