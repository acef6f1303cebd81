public partial class gameSystem
{
    /// <summary>
    /// Updates the texture offset and scale on every material of the scene object for party slot
    /// idx. scr_hensu[269 + idx] gives the object index num. Work is done only when ptn differs
    /// from the cached now_ani_ptn_idx[idx], so repeated calls with the same pattern touch no
    /// renderer. btl_init sets that cache to 0, so a first call with ptn 0 after it does nothing.
    /// The stored value is cast to sbyte, so ptn must fit in -128..127 for the cache to match on
    /// later calls.
    /// </summary>
    private void chr_mat_tex_ofs_set(gameSystem.GameLib app, int idx, int ptn)
    {
        int num = app.scr_hensu[269 + idx];
        if ((int)app.now_ani_ptn_idx[idx] != ptn)
        {
            // Every Renderer under the object is visited, including those on child objects, and
            // each of its materials is checked by name.
            UnityEngine.Renderer[] componentsInChildren = GSYS.cobj_data_obj[num].GetComponentsInChildren<UnityEngine.Renderer>();
            int i = 0;
            int num2 = componentsInChildren.Length;
            while (i < num2)
            {
                for (int j = 0; j < componentsInChildren[i].materials.Length; j++)
                {
                    // Materials read through Renderer.materials are per-renderer instances whose
                    // names carry the " (Instance)" suffix. The shadow material is never modified.
                    if (!("shadow (Instance)" == componentsInChildren[i].materials[j].name))
                    {
                        // Only the material named at ani_mat_name_tbl[num * 2 +
                        // anime_mat_tbl[ptn]] shows the pattern. Each object has two name entries,
                        // and anime_mat_tbl picks one of them. For object 4 every non-shadow
                        // material is treated as the active one.
                        if (this.ani_mat_name_tbl[num * 2 + (int)this.anime_mat_tbl[ptn]] == componentsInChildren[i].materials[j].name || num == 4)
                        {
                            // Table value 0, or object 4, selects a 4x4 sprite sheet. Column is
                            // ptn % 4 and row is ptn / 4, each step a quarter of the texture. For
                            // example, ptn 6 gives offset (0.5, -0.25), which is column 2, row 1.
                            // The negative y moves down the sheet.
                            if (this.anime_mat_tbl[ptn] == 0 || num == 4)
                            {
                                componentsInChildren[i].materials[j].mainTextureOffset = new UnityEngine.Vector2((float)(ptn % 4) * 0.25f, (float)(ptn / 4) * -0.25f);
                            }
                            else
                            {
                                // The other material uses a horizontal strip. The x offset comes
                                // from a per-object table indexed by (ptn - KEY_DIR_0) modulo
                                // mat_atk_img_num[num], so patterns past the image count wrap
                                // around. mat_atk_img_num[num] must be non-zero. ptn must be at
                                // least KEY_DIR_0, because a negative remainder would index the
                                // table out of range.
                                componentsInChildren[i].materials[j].mainTextureOffset = new UnityEngine.Vector2(this.mat_tx_ofs_pos_tbl[num][(ptn - KEY_DIR_0) % (int)this.mat_atk_img_num[num]], 0f);
                            }
                            componentsInChildren[i].materials[j].mainTextureScale = new UnityEngine.Vector2(1f, 1f);
                        }
                        else
                        {
                            // Inactive materials get a zero scale, which squeezes the texture to a
                            // single texel instead of showing another frame.
                            componentsInChildren[i].materials[j].mainTextureOffset = new UnityEngine.Vector2(0f, 0f);
                            componentsInChildren[i].materials[j].mainTextureScale = new UnityEngine.Vector2(0f, 0f);
                        }
                    }
                }
                i++;
            }
            // The cache is written only after every material is updated, so the next call with the
            // same ptn returns at once.
            app.now_ani_ptn_idx[idx] = (sbyte)ptn;
        }
    }
    /// <summary>
    /// Draws the battle command cockpit: an optional gauge, the row of command buttons with their
    /// input regions, and the formation and leader info panels. Setting bit 2048 of cptDrw
    /// suppresses all of it.
    /// </summary>
    private void btl_cock_draw(gameSystem.GameLib app)
    {
        if ((app.cptDrw & 2048) != 0)
        {
            return;
        }
        // The gauge condition (at least 5 party members and scr_hensu[KEY_DIR_8] >= 160) also
        // decides whether the eighth button appears and whether btl_moji_disp raises its text by
        // 17.
        if (this.player_num_get(app) >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
        {
            // The gauge's y position moves with btl_start_mov_wait, in steps of KEY_DIR_5.
            this.tr_gauge_draw(app, 0, 527 + app.btl_start_mov_wait * KEY_DIR_5);
        }
        // Commands are offered only in phase 2, outside combo play and the start movie, when the
        // actor at the head of the queue is a player slot (index below btl_ply_max) whose flag bit
        // 4 is clear. The same gate is repeated for the info panels below.
        if ((int)app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov && (int)app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0)
        {
            // Sprite indices for the eight buttons. The first six form the bottom row, index 6 is
            // the escape button and index 7 is the gauge-linked button.
            int[] array = new int[]
            {
                KEY_DIR_15,
                KEY_DIR_17,
                KEY_DIR_10,
                KEY_DIR_16,
                KEY_DIR_19,
                KEY_DIR_18,
                KEY_DIR_12,
                KEY_DIR_11
            };
            // Key ids registered for each button, in the same order as the sprites: 13 to 18 for
            // the row, 19 for escape and 20 for the extra button.
            int[] array2 = new int[]
            {
                13,
                14,
                15,
                16,
                17,
                18,
                19,
                20
            };
            // Buttons sit 166 px apart starting at x 6. For example, i = 3 is drawn at x 504.
            for (int i = 0; i < 6; i++)
            {
                int num = 0;
                // num2 stays 0 here, so the normal-state button keeps scale 100 and value 100 in
                // the argument after the mask.
                int num2 = num;
                int num5 = array[i];
                int num6 = 100;
                if (i == 1)
                {
                    // Button 1 gets KEY_DIR_ANA_ALL instead of 100 when scr_flg[137] is set and
                    // the combined code scr_hensu[KEY_DIR_6] * 3 + scr_hensu[KEY_DIR_7] equals 10,
                    // or when the acting character has bit 33554432 in btl_chr_flg2.
                    if (((app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 10) || (app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 33554432) != 0))
                    {
                        num6 = KEY_DIR_ANA_ALL;
                    }
                }
                // Button 2 gets the same treatment when the combined code is 7.
                if (i == 2 && app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] == 7)
                {
                    num6 = KEY_DIR_ANA_ALL;
                }
                // The highlighted version is drawn only when num6 is still 100, so a button given
                // KEY_DIR_ANA_ALL is always drawn in its normal state. The highlight is drawn at
                // 105% and raised from y 459 to 452. Its x is shifted left by 6 so that it grows
                // outward. When sys_save[KEY_DIR_19] is non-zero, its last argument comes from
                // icade_col_par_get.
                if (app.selBtlBk == i && num6 == 100)
                {
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[num5]], 6 + i * 166 - 6, 452, (int)app.all_ptn[num5 * 4], (int)app.all_ptn[num5 * 4 + 1], (int)app.all_ptn[num5 * 4 + 2], (int)app.all_ptn[num5 * 4 + 3], 0, 0, 105, 105, 0, -1, 0, 100, (int)((app.sys_save[KEY_DIR_19] != 0) ? this.icade_col_par_get() : 100));
                }
                else
                {
                    this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[num5]], 6 + i * 166, 459, (int)app.all_ptn[num5 * 4], (int)app.all_ptn[num5 * 4 + 1], (int)app.all_ptn[num5 * 4 + 2], (int)app.all_ptn[num5 * 4 + 3], 0, 0, 100 + num2, 100 + num2, 0, -1, 0, 100 - num2 * 10, num6);
                }
                // The input region always uses the unselected position and the pattern's own size,
                // so the hit area does not move when a button is highlighted.
                this.sys_key_req(array2[i], 6 + i * 166, 459, (int)this.get_ptn_width(app, num5), (int)this.get_ptn_height(app, num5), 1, 2);
            }
            if (app.btl_esc_flg)
            {
                int num7 = 100;
                if (app.selBtlBk == 6)
                {
                    num7 = ((app.sys_save[KEY_DIR_19] != 0) ? this.icade_col_par_get() : 100);
                }
                int num8 = array[6];
                // 836 + -screen_ofx * -1 equals 836 + screen_ofx, placing the escape button at the
                // top right relative to the screen offset.
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[num8]], 836 + -this.screen_ofx * -1, 0, (int)app.all_ptn[num8 * 4], (int)app.all_ptn[num8 * 4 + 1], (int)app.all_ptn[num8 * 4 + 2], (int)app.all_ptn[num8 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, num7);
                this.sys_key_req(array2[6], 836 + -this.screen_ofx * -1, 0, (int)this.get_ptn_width(app, num8), (int)this.get_ptn_height(app, num8), 1, 2);
                this.xplay_btn_act_req(KEY_DIR_17, 1);
            }
            // The extra button needs the gauge condition and scr_hensu[393] == 113. Its last two
            // clauses are the exact negation of the rule that changes button 1, so it is never
            // shown while button 1 is drawn with KEY_DIR_ANA_ALL.
            if (app.scr_hensu[KEY_DIR_8] >= 160 && this.player_num_get(app) >= 5 && app.scr_hensu[393] == 113 && (app.scr_flg[137] == 0 || app.scr_hensu[KEY_DIR_6] * 3 + app.scr_hensu[KEY_DIR_7] != 10) && (app.btl_chr_flg2[(int)app.btl_act_que_tbl[0]] & 33554432) == 0)
            {
                int num9 = 100;
                if (app.selBtlBk == 7)
                {
                    num9 = ((app.sys_save[KEY_DIR_19] != 0) ? this.icade_col_par_get() : 100);
                }
                int num10 = array[7];
                this.SprReqSub(this.shared_data.all_img[(int)app.all_idx[num10]], 836 + -this.screen_ofx * -1, 104, (int)app.all_ptn[num10 * 4], (int)app.all_ptn[num10 * 4 + 1], (int)app.all_ptn[num10 * 4 + 2], (int)app.all_ptn[num10 * 4 + 3], 0, 0, 100, 100, 0, -1, 0, 100, num9);
                this.sys_key_req(array2[7], 836 + -this.screen_ofx * -1, 104, (int)this.get_ptn_width(app, num10), (int)this.get_ptn_height(app, num10), 1, 2);
            }
        }
        if ((int)app.btl_pha == 2 && !app.bcombo_ply_flg && !app.btl_start_mov && (int)app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[(int)app.btl_act_que_tbl[0]] & 4) == 0)
        {
            // A formation type of 0 means no panel. Otherwise the type indexes the name table for
            // the current language.
            if (app.btl_jinkei_type > 0)
            {
                string text;
                int num11 = 0;
                if (gameSystem.japan)
                {
                    text = "陣形：" + gameSystem.jinkei_name_tbl[(int)app.btl_jinkei_type];
                }
                else
                {
                    text = "Formation: " + gameSystem.e_jinkei_name_tbl[(int)app.btl_jinkei_type];
                    // The English text is shifted by -screen_ofx + KEY_DIR_20 from the default x.
                    // The Japanese text keeps the default x.
                    num11 = -this.screen_ofx + KEY_DIR_20;
                }
                this.draw_ptn(app, 128, this.screen_width - 421, KEY_DIR_1 + 55);
                this.set_font_type2(KEY_DIR_12);
                this.__setColor(app, 16777215);
                this.setHutiColor(app, 0);
                this.drawString_sub(app, text, this.screen_width - 421 + 80 + num11, 72, 4);
            }
            // A leader_kouka of -1 means no leader effect panel. Any other value indexes the
            // description table.
            if ((int)app.leader_kouka != -1)
            {
                string text2;
                if (gameSystem.japan)
                {
                    text2 = "隊長効果：" + gameSystem.emy_leader_setumei_tbl[(int)app.leader_kouka];
                }
                else
                {
                    text2 = "Leader effects: " + gameSystem.e_emy_leader_setumei_tbl[(int)app.leader_kouka];
                }
                this.draw_ptn(app, 129, -this.screen_ofx, KEY_DIR_1 + 55);
                this.set_font_type2(KEY_DIR_12);
                this.__setColor(app, 16777215);
                this.setHutiColor(app, 0);
                this.drawString_sub(app, text2, -this.screen_ofx + 4, 72, 4);
            }
        }
    }
    /// <summary>
    /// Draws the battle text layer. This covers the combo target prompt, the message log and the
    /// timed skill target caption, plus an overlay that lists skills. The caption's countdown
    /// moji_time is decremented here once per call, so this method also controls how long the
    /// caption stays.
    /// </summary>
    private void btl_moji_disp(gameSystem.GameLib app)
    {
        int num2 = 0;
        // When the gauge is shown, all text here moves up 17 px so it doesn't overlap it.
        if (player_num_get(app) >= 5 && app.scr_hensu[KEY_DIR_8] >= 160)
        {
            num2 -= 17;
        }
        // During combo play in phases 6 or 7, a prompt window replaces the log and caption, and
        // moji_time is not counted down.
        if (app.bcombo_ply_flg && ((int)app.btl_pha == 7 || (int)app.btl_pha == 6))
        {
            this.window_draw(app, -this.screen_ofx, 508 + num2, this.screen_width, KEY_DIR_26, 8);
            this.__setColor(app, 16777215);
            if (gameSystem.japan)
            {
                this.drawString_sub(app, "対象エリアを選択して下さい。そのエリアに対し技を発動します。", 480, 511 + num2, 1);
            }
            else
            {
                this.drawString_sub(app, "Select an area to use the skill on.", 480, 511 + num2, 1);
            }
        }
        else
        {
            if (!app.result_start_flg)
            {
                this.set_font_type2(KEY_DIR_12);
                // The log is drawn before btl_msg_log_ctrl advances it, so each call shows the
                // state from before that update.
                this.btl_msg_log_draw(app);
                this.btl_msg_log_ctrl(app);
                if ((int)app.moji_time != 0)
                {
                    this.setFont(0, KEY_DIR_14);
                    // The target caption appears only while the SYS_KEY_BUTTON_OFF bit of
                    // btl_moji_flg is set. For an item command (btl_com_dat == 3) the range comes
                    // from the item's effect entry. Otherwise it comes from column 3 of the skill
                    // data.
                    if ((app.btl_moji_flg & SYS_KEY_BUTTON_OFF) != 0)
                    {
                        if (app.btl_com_dat == 3)
                        {
                            this.skill_target_name_draw(app, this.item_effect_no_tbl[(int)app.have_item_list[app.itemIdx]][1]);
                        }
                        else
                        {
                            this.skill_target_name_draw(app, (int)this.skill_data_tbl[app.skillIdxSta][3]);
                        }
                    }
                    app.moji_time -= 1;
                    // When the countdown reaches 0, the flags are cleared too, which hides the
                    // caption on the next call.
                    if ((int)app.moji_time <= 0)
                    {
                        app.moji_time = 0;
                        app.btl_moji_flg = 0;
                    }
                    // In auto battle outside a conversation, the remaining time is capped at 10
                    // after the decrement. For example, 50 becomes 49 and then 10, so the caption
                    // lasts 10 more calls.
                    if (app.btl_auto_flg && !app.kaiwa_flg && (int)app.moji_time > 10)
                    {
                        app.moji_time = 10;
                    }
                }
            }
        }
        if (app.stan_skill_list_draw_flg)
        {
            // The window height grows by KEY_DIR_20 for each listed skill beyond the first. The
            // window is centred on y 320 by subtracting half the height.
            int num3 = KEY_DIR_MENU + KEY_DIR_20 * ((int)app.stan_skill_list_idx - 1);
            // A translucent fill covers the whole screen behind the window.
            this.fillRectRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, -1728051669, 0, 1);
            this.window_draw(app, -this.screen_ofx, 320 - num3 / 2, this.screen_width, num3, 8);
            for (int i = 0; i < (int)app.stan_skill_list_idx; i++)
            {
                string text;
                if (gameSystem.japan)
                {
                    // Each line pairs a skill name with the range text picked by column 3 of that
                    // skill's data row.
                    text = string.Format("{0}: {1}", gameSystem.skill_name_tbl[(int)app.stan_skill_list[i]], this.tag_hani_moji[(int)this.skill_data_tbl[(int)app.stan_skill_list[i]][3]]);
                }
                else
                {
                    text = string.Format("{0}: {1}", gameSystem.e_skill_name_tbl[(int)app.stan_skill_list[i]], this.e_tag_hani_moji[(int)this.skill_data_tbl[(int)app.stan_skill_list[i]][3]]);
                }
                this.__setColor(app, 16777215);
                this.setHutiColor(app, 0);
                this.drawString_sub(app, text, 480, 320 - num3 / 2 + 10 + i * KEY_DIR_20, 5);
            }
            // A full-screen key region is registered, so a press anywhere on the screen is caught
            // while the list is shown.
            this.sys_key_req(KEY_DIR_18, -this.screen_ofx, 0, this.screen_width, this.screen_height, 1, 2);
        }
    }
    /// <summary>
    /// Resets all per-battle state before a battle starts. It clears the 11 combatant slots, the 5
    /// party slots and the 6 enemy slots, and fills the damage, movement and effect request tables
    /// with their empty markers. It also zeroes counters and flags and calls the helper resets. -1
    /// usually marks an empty entry. The takara_*_kp entries, lboss_gokou_id, sensei_flg and
    /// fuiuchi_flg are reset only when btl_retry_flg is 0, so a retry keeps them.
    /// </summary>
    private void btl_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < 11; i++)
        {
            app.btl_chr_ptn[i] = -1;
            app.btl_chr_hp_max[i] = 0;
            app.btl_chr_hp[i] = 0;
            app.btl_chr_hp_write[i] = 0;
            app.btl_chr_sp[i] = 0;
            app.btl_chr_sp_write[i] = 0;
            app.btl_chr_sp_max[i] = 0;
            app.btl_chr_str[i] = 0;
            app.btl_chr_str2[i] = 0;
            app.btl_chr_atk2[i] = 0;
            app.btl_chr_def[i] = 0;
            app.btl_chr_def2[i] = 0;
            app.btl_chr_agl[i] = 0;
            app.btl_chr_agl2[i] = 0;
            app.btl_chr_mnd[i] = 0;
            app.btl_chr_mnd2[i] = 0;
            app.btl_chr_mdef[i] = 0;
            app.btl_chr_mdef2[i] = 0;
            app.btl_chr_str_keep[i] = 0;
            app.btl_chr_def_keep[i] = 0;
            app.btl_chr_mnd_keep[i] = 0;
            app.btl_chr_mdef_keep[i] = 0;
            app.btl_chr_agl_keep[i] = 0;
            app.btl_chr_stat[i] = 0;
            app.btl_chr_size[i] = 0;
            app.btl_chr_area[i] = 0;
            app.btl_chr_pos[i] = 0;
            app.btl_chr_move_x[i] = 0;
            app.btl_chr_move_y[i] = 0;
            app.btl_chr_keep_move_x[i] = (short)0f;
            app.btl_chr_keep_move_y[i] = (short)0f;
            app.btl_chr_move_req_pos[i][0] = 0;
            app.btl_chr_move_req_pos[i][1] = 0;
            // The first mode entry of -1 marks no pending move request. The other three entries
            // only matter once a request is set.
            app.btl_chr_move_req_mode[i][0] = -1;
            app.btl_chr_move_req_mode[i][1] = 0;
            app.btl_chr_move_req_mode[i][2] = 0;
            app.btl_chr_move_req_mode[i][3] = 0;
            app.btl_chr_req_mov_dat[i][0] = -1;
            app.btl_chr_req_mov_dat[i][1] = 0;
            app.btl_chr_req_mov_dat[i][2] = 0;
            app.btl_chr_ptn_chg[i] = -1;
            app.btl_act_que_time_cnt[i] = 0;
            app.btl_act_que_tbl[i] = 0;
            app.btl_chr_turn[i] = 0;
            app.btl_ref_draw_time[i] = 0;
            app.btl_chr_vector[i] = 0;
            app.over_kill_num[i] = 0;
            app.renkei_atk_chr_idx[i] = 0;
            app.skl_count[i] = 0;
            app.btl_chr_lv[i] = 0;
            app.btl_chr_ptn_chg_req[i] = -1;
            app.edri_efe_buf_keep[i] = -1;
            // btl_chr_clear runs in the middle of the slot reset. btl_chr_flg2 and btl_chr_flg3
            // are zeroed after it, so those two end at 0 whatever the call does to them.
            this.btl_chr_clear(app, i);
            app.btl_chr_flg2[i] = 0;
            app.btl_chr_flg3[i] = 0;
            app.nor_atk_hit_flg[i] = false;
            app.nor_atk_cri_flg[i] = false;
            app.renkei_atk_hit_flg[i] = false;
            app.renkei_atk_clr_flg[i] = false;
            app.btl_chr_drain_damage[i] = 0;
            app.btl_chr_stat_chg_flg[i] = 0;
            app.btl_chr_rijene_per[i] = 0;
            app.btl_chr_mrijene_per[i] = 0;
            // Colour multipliers of 1 leave the character's colours unmodified.
            app.btl_chr_col[i, 0] = 1f;
            app.btl_chr_col[i, 1] = 1f;
            app.btl_chr_col[i, 2] = 1f;
            // A cache of 0 means chr_mat_tex_ofs_set will skip a request for pattern 0 until
            // another pattern has been applied.
            app.now_ani_ptn_idx[i] = 0;
        }
        for (int i = 0; i < 8; i++)
        {
            app.btl_efe_obj_id[i] = null;
        }
        for (int i = 0; i < 5; i++)
        {
            app.lvup_cnt[0][i] = 0;
            app.lvup_cnt[1][i] = 0;
            app.lvup_cnt[2][i] = 0;
            app.lvup_cnt[3][i] = 0;
            app.lvup_ani[0][i] = 0;
            app.lvup_ani[1][i] = 0;
            app.lvup_ani[2][i] = 0;
            app.lvup_ani[3][i] = 0;
            // Saves the current party order from scr_hensu[269..273]. chr_mat_tex_ofs_set reads
            // those same values to map slots to scene objects.
            app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
            app.kabau_target_idx[i] = 0;
            app.kabau_dam_draw_wait[i] = 0;
            this.shared_data.non_draw_count[i][0] = 0;
            this.shared_data.non_draw_count[i][1] = 0;
            app.kasan_sp_num[i] = 0;
            app.guilty_amr_cnt[i] = 0;
            for (int j = 0; j < 15; j++)
            {
                app.btl_chr_jskill_per[i][j] = 0;
            }
            app.btl_chr_ofs_y[i] = 0;
            app.btl_chr_ofs_x[i] = 0;
            app.btl_chr_ptn_cancel_cnt[i] = 0;
            app.brain_action_time[i] = 0;
            app.auto_brain_hosei_chk[i] = 0;
        }
        for (int i = 0; i < 6; i++)
        {
            // All five skill entries of each enemy start at -120.
            app.btl_emy_skill[i][0] = -120;
            app.btl_emy_skill[i][1] = -120;
            app.btl_emy_skill[i][2] = -120;
            app.btl_emy_skill[i][3] = -120;
            app.btl_emy_skill[i][4] = -120;
            app.btl_mst_skl_tbl_no[i] = 0;
            app.emy_req_use_item[i] = -1;
            app.btl_chr_death_turn[i] = 0;
            app.skill_fore_use_flg[i] = 0;
            app.btl_emy_atk_tag[i] = 0;
            app.takara_spd[i] = 0;
            // On a fresh battle the kept treasure index is cleared to -1. On a retry it is carried
            // over, except that an entry equal to 434 becomes 0.
            if (app.btl_retry_flg == 0)
            {
                app.takara_item_idx_kp[i] = -1;
            }
            else if (app.takara_item_idx_kp[i] == 434)
            {
                app.takara_item_idx_kp[i] = 0;
            }
            app.takara_item_idx[i] = -1;
            app.takara_kara_flg[i] = false;
            // The kept empty-chest flag survives a retry, but the per-battle copy on the next line
            // of work is always cleared.
            if (app.btl_retry_flg == 0)
            {
                app.takara_kara_flg_kp[i] = false;
            }
            app.dam_bar_write_flg[i] = false;
            app.steal_end_chk[i][0] = false;
            app.steal_end_chk[i][1] = false;
            app.steal_end_chk[i][2] = false;
            app.kibako_open_chr_flg[i] = false;
            app.btl_mon_name[i] = string.Empty;
            app.btl_emy_pos_ofs[i][0] = 0;
            app.btl_emy_pos_ofs[i][1] = 0;
            app.stat_icon_draw_time[i] = 0;
            app.btl_emy_lv[i] = 0;
            app.tokkou_exec_idx[i] = -1;
            app.btl_efe_obj_id_emy[i] = null;
        }
        for (int i = 0; i < 9; i++)
        {
            app.area_emy_idx_tbl[i] = -1;
        }
        for (int i = 0; i < 20; i++)
        {
            app.btbg_act_koma[i] = 0;
        }
        if (app.btl_retry_flg == 0)
        {
            app.lboss_gokou_id = null;
        }
        for (int i = 0; i < 20; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.btl_mon_ev_cnt[j][i] = 0;
                app.btl_mon_ev_chk[j][i] = false;
            }
        }
        // The skill table and the shared request data are cleared before the monster data table is
        // zeroed.
        this.get_skill_tbl_clear(app);
        this.request_data_reset();
        for (int i = 0; i < 22; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.monster_dat_tbl[j][i] = 0;
            }
        }
        for (int i = 0; i < 200; i++)
        {
            // Each of the 200 damage request rows gets -1 in entries 0, 3 and 6 and 0 in entries
            // 2, 4, 5 and 7. Its matching target slot and damage text cells are reset too.
            app.req_dam_tbl[i][0] = -1;
            app.req_dam_tbl_num[i] = 0;
            app.req_dam_tbl[i][2] = 0;
            app.req_dam_tbl[i][3] = -1;
            app.req_dam_tbl[i][6] = -1;
            app.req_dam_tbl[i][4] = 0;
            app.req_dam_tbl[i][5] = 0;
            app.req_dam_tbl[i][7] = 0;
            app.btl_tag_set_tbl[i] = -1;
            for (int j = 0; j < 6; j++)
            {
                app.btl_dam_moji[i][j][0] = -1;
                app.btl_dam_moji[i][j][1] = -1;
                app.btl_dam_moji[i][j][2] = 0;
            }
        }
        app.ran_move_tag_tbl_idx = -1;
        app.ran_move_mode = 0;
        for (int i = 0; i < 7; i++)
        {
            app.ran_move_tag_pos[i][0] = -1;
            app.ran_move_tag_pos[i][1] = -1;
            app.ran_move_wait[i] = 0;
        }
        // 30 rows of alpha requests and 30 rows of scale requests are marked empty with -1 in
        // every entry.
        for (int i = 0; i < 30; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                app.btl_chr_alpha_req[i, j] = -1;
            }
        }
        for (int i = 0; i < 30; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                app.btl_chr_scale_req[i, j] = -1;
            }
        }
        // Clears the move and rotation requests, the message log, the damage sounds and all
        // effects. This happens before the scalar state below is reset.
        this.mov_rol_req_reset(app);
        this.btl_msg_log_clear(app);
        this.dam_sound_reset(app);
        this.efe_all_reset(0, 0);
        // -1 in the first entry means no sound is queued.
        app.req_sound[0] = -1;
        app.req_sound[1] = 0;
        app.btl_ply_max = 0;
        app.btl_emy_max = 0;
        app.btl_chr_max = 0;
        app.btl_mst_max = 0;
        app.btl_chr_death = 0;
        app.btl_ply_death = 0;
        app.btlemyTime = 0;
        app.btlaniTime = 0;
        app.btldeathTime = 0;
        app.btl_moji_flg = 0;
        // The action stun time starts at 1, not 0.
        app.btl_act_stn_time = 1;
        app.btl_damage_point = 0;
        app.other_flg = 0;
        app.Attack_Target = 0;
        app.get_item_cnt = 0;
        app.efe_draw_flg = 0;
        app.battle_efe_idx = -1;
        app.moji_time = 0;
        app.dam_ani_time = 0;
        app.loop_exp_point = 0;
        app.rare_percentage_up = 0;
        this.shared_data.alpha_mode = 0;
        app.btl_renkei_target = 0;
        app.btl_move_wait = 0;
        app.dam_draw_position = 0;
        app.reflect_cnt = 0;
        app.reflect_cnt_keep = 0;
        app.btl_get_exp = 0;
        app.btl_get_gold = 0;
        app.btl_get_skill_point = 0;
        // The chained assignment zeroes the gold bonus and the exp bonus, then stores the result
        // as a short in the skill point bonus.
        app.btl_get_skill_point_bonus = (short)(app.btl_get_exp_bonus = (app.btl_get_gold_bonus = 0));
        app.keep_get_sp = 0;
        app.skl_combo_num = 0;
        app.skl_combo_draw_num = (app.skl_combo_draw_num_sub = 0);
        // -1 marks that no double-attack death timer is running.
        app.double_atk_death_time = -1;
        // atk_dam_late starts at 1, and draw_req_alpha on a later line starts at 100. These are
        // the non-zero starting values for those fields.
        app.atk_dam_late = 1;
        app.result_wait = 0;
        app.get_item_wait = 0;
        app.kakuri_chr_idx = 0;
        app.btl_warp_flg = 0;
        app.btl_all_trun = 0;
        app.use_zoku_max = 0;
        this.shared_data.btl_scr_ofs_x = 0;
        this.shared_data.btl_scr_ofs_spd = 0;
        this.shared_data.btl_scr_ofs_x_sub = 0;
        app.stan_efe_idx = -1;
        app.btl_scr_mode = 0;
        app.get_mon_img_idx[0] = -1;
        app.get_mon_img_idx[1] = -1;
        app.keep_bgm_wait = 0;
        app.get_bskill_num = -1;
        // The three request counters are reset together through chained assignment.
        app.snd_set_idx_max = (app.dam_req_idx_max = (app.tag_set_idx_max = 0));
        app.draw_req_alpha = 100;
        app.skl_combo_draw_num_max = 0;
        app.result_phase = 0;
        app.takara_op_ani_wait = 0;
        app.takara_op_end = false;
        app.btl_menu_flg = false;
        app.btl_esc_flg = false;
        app.btl_all_esc_flg = false;
        app.btl_end_flg = false;
        app.back_draw = false;
        app.ncall_flg = false;
        this.shared_data.back_shake = 0;
        app.attack_hit_flg = false;
        app.draw_dam_num_chk = false;
        // battle_flg is set to true while every other end, escape and result flag is cleared.
        // yell_chr_del_flg below also starts true.
        app.battle_flg = true;
        app.btl_auto_flg = false;
        app.battle_end_flg = false;
        this.shared_data.now_effect_draw_flg = 0;
        app.chr_move_flg = false;
        app.flash_req_flg = false;
        app.btl_ranaway_flg = false;
        app.btl_auto_flg_chg_chk_flg = false;
        app.kaiwa_flg = false;
        app.rengeki_flg = false;
        app.skill_end_keep_flg = false;
        if (app.btl_retry_flg == 0)
        {
            // Both flags keep their values on a retry and are cleared only for a fresh battle.
            app.sensei_flg = (app.fuiuchi_flg = false);
        }
        app.action_two_flg = false;
        app.kakuri_chk_flg = false;
        app.act_chr_flg = false;
        app.btl_result_flg = false;
        app.res_bonus_end_flg = false;
        app.btl_skl_msg_flg = false;
        app.bcombo_ply_flg = false;
        app.hoshoku_flg = false;
        app.repeat_flg = false;
        app.repeat_end_flg = false;
        app.zenmetu_flg = false;
        app.skill_eisyou_flg = false;
        app.time_stop_flg = 0;
        app.time_stop_idx_max = 0;
        // Each of the 8 time-stop entries is marked empty with -1 in both fields.
        for (int i = 0; i < 8; i++)
        {
            app.time_stop_data[i][0] = -1;
            app.time_stop_data[i][1] = -1;
        }
        app.tag_cur_pos_max = 0;
        app.dam_ref_cnt = 0;
        app.btl_item_show_flg = 0;
        app.turn_command_ret_flg = 0;
        app.auto_lock_flg = false;
        app.turn_end_flg = 0;
        app.skill_dam_up_flg = false;
        app.atk_critical_flg = false;
        app.btl_turn_cnt = 0;
        app.senjyutu_efe_draw_flg = 0;
        app.senjyutu_cancel_flg = 0;
        app.repeat_cancel_flg = false;
        app.command_ini_wait_time = 0;
        // -1 marks that no character is acting yet. btl_counter_use_idx, btl_skill_idx_bak and
        // btl_emy_efe_idx below also start at -1.
        app.btl_act_chr_idx = -1;
        app.btl_damage_sp_point = 0;
        app.turn_command_idx = 0;
        app.turn_stat_chk_cnt = 0;
        app.ncall_idx = 0;
        app.bikubiku_flg = 0;
        app.tokkou_flg = false;
        app.tokkou_call_idx = 0;
        app.btl_counter_use_idx = -1;
        app.btl_emy_sum_damage = 0;
        app.btl_skill_idx_bak = -1;
        app.btl_exp_up_flg = false;
        app.btl_gold_up_flg = false;
        app.btl_sp_up_flg = false;
        app.btl_emy_efe_idx = -1;
        app.emy_draw_add_cnt = 0;
        app.linesrotor_flg = false;
        app.yell_chr_del_flg = true;
        app.ambient_light_chg_tim = 0;
        app.skl_effect_on = false;
        app.boss_cam_flg = false;
        app.bcombo_num_idx = 0;
        app.btl_shouhi_agp_num = 0;
        GSYS.emy_tex_png_flg = false;
        app.emy_escape_off = false;
        // The damage total is a long and starts at 0.
        app.btl_total_dam = 0L;
        app.btl_toppa_klv = 0;
        app.ren_efe_req_flg = false;
        app.stan_moji_draw_flg = false;
        app.death_dam_req_flg = false;
        app.heal_chansel_flg = false;
    }
}
