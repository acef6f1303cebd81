/*
 * Computes and pays out battle rewards, and supports the event-script reader that runs over the
 * shared byte buffer app.scr_data. btl_pha_result_ini_set scales experience, gold and skill points
 * through rate, debug, bonus, formation, skill and item multipliers, clamping after each stage,
 * then pays them into party variables, the item store and gold. scr_init must run before any label
 * lookup: it resets message and script state and scans the buffer for label markers to fill
 * app.scr_label, which get_scr_code then follows. scr_action_chk_sub walks condition/action
 * records through chk_flg, chk_hensu and chk_data, while chk_scr_msg and cmd_dat_get locate
 * numbered message blocks and parse parenthesised commands.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲームのシステム
/// </summary>
public partial class gameSystem{
    
    //バトル終了時の経験値とゴールドを設定する
    void btl_pha_result_ini_set(GameLib app)
    {
        int i, j, n, x;
        // Totals are worked on as long locals and written back as int at the end, once every clamp
        // has kept them inside the caps.
        long exp = app.btl_get_exp;
        long ex_bonus = app.btl_get_exp_bonus;
        long gold = app.btl_get_gold;
        long gl_bonus = app.btl_get_gold_bonus;

        app.sftKeyChg =0;app.sftKeyChg2 = 0;
        // Result handling moves the battle to phase 19 and clears both shift-key states before the
        // event work area is reset.
        app.btl_pha = 19;

        btl_eve_work_init(app);

        // The two rates add rather than multiply: rates 2 and 1 give ×2, 2 and 2 give ×3, and 1
        // and 1 leave the amount unchanged.
        exp *= app.get_exp_late + app.get_exp_late2 - 1;
        gold *= app.get_gold_late + app.get_gold_late2 - 1;
        
        // Each debug value n multiplies by n+1, so 0 leaves the amount as it is and 1 doubles it.
        exp *= app.debExpFlg + 1;
        gold *= app.debGldNum + 1;
        app.btl_get_skill_point *= (short)(app.debSklExpFlg + 1);

        // The up flags add half of the already-scaled base to the bonus, for example exp 300 adds
        // 150 to ex_bonus.
        if(app.btl_exp_up_flg)
        {
            ex_bonus += (exp/2);
        }
        
        if(app.btl_gold_up_flg)
        {
            gl_bonus += (gold/2);
        }
        
        if(app.btl_sp_up_flg)
        {
            app.btl_get_skill_point_bonus += (short)(app.btl_get_skill_point / 2);
        }
        
        // keep_get_sp records the skill points before the clamps, the formation rule and the skill
        // and item multipliers below.
        app.keep_get_sp = app.btl_get_skill_point;

        // Caps are 9,999,999 for base exp and gold, 9999 for skill points and 99,999,999 for the
        // bonuses, and they are applied again after each scaling stage because doubling can push a
        // value past them.
        if(exp > 9999999){ exp = 9999999; }
        if(gold > 9999999){ gold = 9999999; }
        if(app.btl_get_skill_point > 9999){ app.btl_get_skill_point = 9999; }
        if(ex_bonus > 99999999){ ex_bonus = 99999999; }
        if(gl_bonus > 99999999){ gl_bonus = 99999999; }
        if(app.btl_get_skill_point_bonus > 99999999){ app.btl_get_skill_point_bonus = 9999; }
        // Formation type 13 doubles exp and its bonus and halves gold and its bonus with integer
        // division, so 7 gold becomes 3.
        if(app.btl_jinkei_type == 13)
        {
            exp += exp; ex_bonus += ex_bonus;
            gold /= 2; gl_bonus /= 2;
        }

        if(exp > 9999999){ exp = 9999999; }
        if(gold > 9999999){ gold = 9999999; }
        if(app.btl_get_skill_point > 9999){ app.btl_get_skill_point = 9999; }
        if(ex_bonus > 99999999){ ex_bonus = 99999999; }
        if(gl_bonus > 99999999){ gl_bonus = 99999999; }
        if(app.btl_get_skill_point_bonus > 9999){ app.btl_get_skill_point_bonus = 9999; }

        //職業技ボーナス
        n = all_ace_soubi_chk(app, 364, 1);
        // Each count returned for 364 adds 20 percent, multiplied before dividing: n=2 with exp
        // 1000 gives 1000 + 400 = 1400. 366 does the same for gold and 365 for skill points.
        exp += (exp * (long)(n * 20)) / 100;
        ex_bonus += (ex_bonus * (long)(n * 20)) / 100;

        n = all_ace_soubi_chk(app, 366, 1);
        gold += (gold * (long)(n * 20)) / 100;
        gl_bonus += (gl_bonus * (long)(n * 20)) / 100;

        n = all_ace_soubi_chk(app, 365, 1);
        // The skill point growth is cast back to short, which is why the 9999 cap follows straight
        // after.
        app.btl_get_skill_point += (short)(app.btl_get_skill_point * (n * 20) / 100);
        app.btl_get_skill_point_bonus += (short)(app.btl_get_skill_point_bonus * (n * 20) / 100);

        if(exp > 9999999){ exp = 9999999; }
        if(gold > 9999999){ gold = 9999999; }
        if(app.btl_get_skill_point > 9999){ app.btl_get_skill_point = 9999; }
        if(ex_bonus > 99999999){ ex_bonus = 99999999; }
        if(gl_bonus > 99999999){ gl_bonus = 99999999; }
        if(app.btl_get_skill_point_bonus > 9999){ app.btl_get_skill_point_bonus = 9999; }
        //装備品のボーナス
        if(get_have_item_num(app, 426, 1) > 0)
        {
            exp += exp; ex_bonus += ex_bonus;
        }
        
        if(get_have_item_num(app, 427, 1) > 0)
        {
            app.btl_get_skill_point += app.btl_get_skill_point; app.btl_get_skill_point_bonus += app.btl_get_skill_point_bonus;
        }
        
        if(get_have_item_num(app, 428, 1) > 0)
        {
            gold += gold; gl_bonus += gl_bonus;
        }
        
        if(exp > 9999999){ exp = 9999999; }
        if(gold > 9999999){ gold = 9999999; }
        if(app.btl_get_skill_point > 9999){ app.btl_get_skill_point = 9999; }
        if(ex_bonus > 99999999){ ex_bonus = 99999999; }
        if(gl_bonus > 99999999){ gl_bonus = 99999999; }
        if(app.btl_get_skill_point_bonus > 9999){ app.btl_get_skill_point_bonus = 9999; }
        

        // Every cap is below int's range, so these narrowing casts keep the clamped values intact.
        app.btl_get_exp = (int)exp; 
        app.btl_get_exp_bonus = (int)ex_bonus;
        app.btl_get_gold = (int)gold; 
        app.btl_get_gold_bonus = (int)gl_bonus;

        //なんかよくわからないけど桁数で処理わけてる
        i = 0;
        // Finds how many of the thresholds 20, 200, 2000 and 20000 the exp reaches (i from 0 to 4)
        // and derives loop_exp_point from it. exp 15 gives i=0 and 6, exp 500 gives i=2 and
        // 8*1*2+6 = 22, exp 5000 gives i=3 and 54, and the most is 102.
        n = 10;
        while(i < 4)
        {
            if(app.btl_get_exp / (n * 2) == 0)
            {
                break;
            }
            i++;
            n *= 10;
        }
        app.loop_exp_point = (short)(8 * (i-1) * i + 6);

        
        
        // Party slots 269..274 hold a character number x, or -1 when empty. Per-character data
        // lives in scr_hensu at strides of 2 (sint) and 3 (slong) elements from their base
        // indexes.
        for(i = 0; i < 6; i++)
        {
            x = app.scr_hensu[269 + i];
            if(x != -1)
            {
                // Only slots below btl_ply_max took part in the battle, so only they carry their
                // battle state back into the character variables.
                if(i < app.btl_ply_max)
                {
                    // Of btl_chr_flg2, only bit value 4 survives, and the status masked with
                    // 0x4600 is stored per character.
                    app.btl_chr_flg2 [i] &= 4;
                    app.scr_hensu[856 + x] = (short)(app.btl_chr_stat [i] & 0x4600);
                    // The status counters are copied only when the matching status bit is set in
                    // btl_chr_stat.
                    if((app.btl_chr_stat [i] & SYS_KEY_BUTTON_OFF) != 0)
                    {
                        app.scr_hensu [920 + x] = (short)app.btl_chr_stat_counter [i][1];
                    }
                    if((app.btl_chr_stat [i] & SYS_KEY_BUTTON_MOVE_END) != 0)
                    
                    {
                        app.scr_hensu [960 + x] = (short)app.btl_chr_stat_counter [i][2];
                    }
                }
                // Exp goes to a character whose value at 394+x*2 is positive, and only while it is
                // in the battle and bit 0x80000 of its battle flag is clear. The clamp and the
                // floor below still run for positive characters outside the battle.
                if(sint_get(app, app.scr_hensu, 394 + x * 2) > 0)
                {
                    if(i < app.btl_ply_max && (app.btl_chr_flg [i] & 0x80000) == 0)
                    {
                        slong_add(app, app.scr_hensu, 808 + x * 3, app.btl_get_exp );
                        if(app.btl_get_exp_bonus > 0)
                        {
                            slong_add(app, app.scr_hensu, 808 + x * 3, app.btl_get_exp_bonus);
                        }
                    }
                    // The stored exp total is capped at 9,999,999,999, and the value at 778+x*2 is
                    // raised to 0 if it went negative.
                    if(slong_get(app, app.scr_hensu, 808 + x * 3) > 9999999999L)
                    {
                        slong_set(app, app.scr_hensu, 808 + x * 3, 9999999999L);
                    }
                    if(sint_get(app, app.scr_hensu, 778 + x*2) < 0)
                    {
                        sint_set(app, app.scr_hensu,  778 + x*2, 0);
                    }
                }
            }
        }

        for(i = 0; i < app.get_item_cnt; i++)
        {
            // Dropped items are granted through item_chk mode 1, skipping negative entries and
            // items already held 99 or more times.
            if(app.getItem [i] >= 0 && get_have_item_num(app, app.getItem [i], 0) < 99)
            {
                item_chk(app, app.getItem [i], 1);
            }
        }

        // Base gold and bonus gold are added in two separate calls.
        hen_gold_add(app, app.btl_get_gold);
        hen_gold_add(app, app.btl_get_gold_bonus);


        app.genCnt = 0;
        app.result_phase = 0;
        
        // btl_result_flg is raised last, after the result display counters are zeroed.
        app.btl_result_flg = true;
        app.btlaniTime2 = 0;
        app.result_skill_get_time = 0;
    }

    //アイテム種類数を得る
    int get_item_syurui(GameLib app)
    {
        int i,j;
        int ret = 0;

        // Counts distinct values in getItem[0..get_item_cnt) by checking each entry against all
        // earlier ones, so {5,3,5} gives 2. Negative entries count too, and an empty list gives 0.
        for(i = 0; i < app.get_item_cnt; i++)
        {
            j = i-1;
            while(j >= 0)
            {
                if(app.getItem [i] == app.getItem [j])
                {
                    break;
                }
                j--;
            }
            if(j < 0)
            {
                ret++;
            }
        }

        return ret;
    }

    //スクリプト用
    void scr_init(GameLib app, int datIdx, int scr_size)
    {
        int i,j,n,w;
        int size = 0;

        // scr_msg_clr indexes its position tables with scr_hensu[7], so here it still uses the
        // value from before scr_init resets it to 0 below.
        scr_msg_clr(app);

        // scr_idx starts at -1 so that the first label found in the scan below becomes the
        // script's entry point.
        app.scr_idx = -1;
        app.scr_msg_idx_mem = -1;
        app.scr_msg_idx = -1;

        app.uin_sindo =  app.sel_idx = app.uin_cnt = app.uin_cnt_copy = app.uin_cnt_max = 0;

        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = app.old_scr_msg_wait = 0;

        app.scr_msg_spd = 0;
        
        app.mes_fuki_bit = app.mes_fuki_cnt =  0;
        app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;

        app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;

        app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;

        app.scr_voice_req_flg = app.scr_snd_req_flg = app.scr_bgm_req_flg =  0;

        app.mes_clear_save_flg = 0;
        app.mes_kakin_point_flg = 0;
        
        for(i = 0; i < 100; i++)
        {
            app.tefe_lock_tbl[i] = -1;
        }
        app.tefe_lock_cnt = 0;

        // Every top-message table entry is marked with 9999 and every top-message text is emptied.
        for(i = 0; i < KEY_DIR_18; i++) {app.top_msg_tbl  [i][0] = 9999;app.top_msg[i] = string.Empty;}
        
        app.top_msg_tbl_cnt = 0;
        app.top_msg_flg = 0;
        app.top_msg_id = 0;
        
        app.mes_worp_flg = 0;
        app.msg_null_flg = 1;

        app.mini_map_wait = 0;

        txt_spd_chg(app);

        size = scr_size;
        for(i = 0; i < 200; i++)
        {
            app.scr_label[i] = 0;
        }
        
        for(i = 0; i < 4; i++)
        {
            app.now_scr_msg[i] = string.Empty;
            app.save_now_scr_msg[i] = string.Empty;
            app.scr_keep_msg_line[i] = 0;
        }

        app.scr_keep_msg_idx2 = 0;

        n = i = 0;
        // Scans for the label marker: byte 255, then 252, then the label byte. The bytes are
        // sbyte, hence the & 255. The label number is ((second & 3) << 8) + third, and the entry
        // stores the index just past the marker, so FF FC 05 at i=100 sets scr_label[5] = 103. i
        // += 2 together with i++ steps over all three bytes, and the size-3 bound keeps i+2 inside
        // the data.
        while(i < size-3)
        {
            if((app.scr_data [i] & 255) == 255 && (app.scr_data [i + 1] & 255) == 252)
            {
                j = ((app.scr_data [i + 1] & 3) * 0x100) + ((int) app.scr_data [i + 2] & 255);
                app.scr_label [j] = i + 3;
                if(app.scr_idx == -1)
                {
                    app.scr_idx = i + 3;
                    app.scr_idxw = i + 3;
                }
                i += 2;
            }
            i++;
        }

        app.chrMakChk = false;
        app.mov_next_chk = false;

        app.mov_next_flg = false;
        
        app.ret_cnt = 0;

        app.scr_flg[KEY_DIR_24] = app.scr_flg[0] = app.scr_flg[KEY_DIR_1] = app.scr_flg[KEY_DIR_4] = app.scr_flg[KEY_DIR_5] = 0;

        // Flags 6..9 are bit sets indexed by scr_flg[10] in scr_action_chk_sub, so they are
        // cleared along with the other per-script flags.
        i = 6;
        while(i <= 9)
        {
            app.scr_flg[i] = 0;
            i++;
        }

        app.scr_hensu[0] = 0;

        app.scr_hensu[6] = app.scr_hensu[7] = (short)0;

        app.scr_hensu[278] = 9999;

        app.makParCnt = app.set_par_flg = 0;

        app.name_win_cod = 99;
        app.yad_plate_flg = 0;
        
        app.scr_msg_disp_up_flg = app.scr_msg_win_put_flg =  0;

        app.msg_jmp_flg =  0;
        app.msg_if_jyoken = -1;
        app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;

        app.ply_atr_now_eve_set_flg = true;

        app.scr_msg_fuki_cancel_flg = 0;

        app.scr_msg_fuki_pos_x = 0;
        
        app.scr_hensu[250] = 0;
        app.scr_unprotect_flg = 0;
        app.scr_work32 = 0;
        
        app.scr_hensu[318] = 0;
        app.rireki_disp_flg = 0;
    }

    //スクリプト用
    void set_scr_work(GameLib app, int idx, int num)
    {
        // Stores the low 16 bits of num little-endian, low byte first: 0x1234 becomes 0x34 then
        // 0x12, the order that get_scr_code mode 1 reads back.
        app.scr_data [idx]  = (sbyte) ((int)num & 0xFF);
        app.scr_data [idx + 1]  = (sbyte) (((int)num >> 8) & 0xFF);
    }

    //スクリプト用
    int get_scr_code(GameLib app, int idx, int mode)
    {
        // Results are left in app.get_w, get_w2 and get_lidx as well as returned, so callers may
        // read them afterwards.
        app.get_w = app.scr_data [idx] & 255;
        app.get_w2 = app.scr_data [idx+1] & 255;

        // Mode 0 reads one byte and returns 255 for a label marker pair. A first byte from 252 to
        // 254 is a label reference, and the byte at that label's target is returned in its place.
        if(mode == 0)
        {
            if(app.get_w == 255 && app.get_w2 == 252)
            {
                return 255;
            }
            if(app.get_w != 255 && app.get_w >=252)
            {
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                app.get_w = app.scr_data [app.scr_label [app.get_lidx]] & 255;
            }
        }
        else
        {
            // Mode 1 reads a little-endian 16-bit value. A reference such as FC 07 reads the word
            // at scr_label[7] instead, and mode 2 returns the reference's target index, or -1 when
            // the code is not a reference.
            if(app.get_w != 255 && app.get_w >= 252)
            {
                app.get_lidx = ((app.get_w & 3) << 8) + app.get_w2;
                if(mode == 2)
                {
                    return app.scr_label [app.get_lidx];
                }
                app.get_w = app.scr_data [app.scr_label [app.get_lidx]] & 255;
				app.get_w += (app.scr_data [app.scr_label [app.get_lidx] + 1]  & 255) << 8;
				app.get_w &= 0xFFFF;
            }
            else
            {
                if(mode == 2)
                {
                    return -1;
                }
                app.get_w += app.get_w2 << 8;
				app.get_w &= 0xFFFF;
            }
        }
        return app.get_w;
    }

    //スクリプト用
    int get_byte_code(GameLib app, int idx)
    {
        int be = -1;

        // Masking turns the signed buffer byte into 0..255.
        be = app.scr_data [idx]  & 255;

        return be;
    }

    //スクリプト用
    void scr_msg_clr(GameLib app)
    {
        int i;
        // The x, y and wait tables are indexed by scr_hensu[7], so that value must be 0 or 1.
        int[] x = new int []{64,76};
        int[] y = new int []{186,191};
        short[] wait = new short[]{0x608,0x430};

        app.bk_scr_msg_up_flg =0;
        app.bk_scr_msg_user_x = -1;app.bk_scr_msg_user_y = -1;
        
        scr_msg_draw_cnt_old = scr_msg_draw_cnt = 0;

        app.scr_msg_record =  0;
        app.scr_msg_draw_chk = 0;
        app.scr_msg_draw_flg_cnt = app.scr_msg_draw_flg_cnt_max = 0;

        for(i = 0; i < 4; i++)
        {
            app.now_scr_msg[i] = string.Empty;
            app.save_now_scr_msg[i] = string.Empty;
            app.scr_keep_msg_line[i] = 0;
            app.scr_msg_draw_flg[i] = 0;
        }

        for(i = 0; i < 3; i++)
        {
            app.bk_scr_msg[i] = string.Empty;
            app.bk_a_msg[i] = string.Empty;
            // Before clearing, each non-null message line is copied into the bk_ buffers together
            // with its a_msg text, its scroll flag and its user position, so the last message can
            // be shown again.
            if(app.scr_msg[i] != null)
            {
                app.bk_scr_msg[i] = app.scr_msg[i];
                app.bk_a_msg[i] = app.a_msg[i].ToString();
                app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
                app.bk_scr_msg_user_x = app.scr_msg_user_x;
                app.bk_scr_msg_user_y = app.scr_msg_user_y;
            }

            app.scr_msg[i] = string.Empty;
            app.scr_msg_cnt[i] = 0;
        }

        // The speech-bubble control is called with 254 before the message counters and the
        // position are reset.
        fukidasi_ctrl(app, 254);

        app.scr_msg_put_cnt = 0; app.scr_msg_cnt_max = 0;
        app.rnd_line_sta = 10; app.rnd_line_end = 0;
        app.rnd_idx = app.can_idx = -1;
        app.kaiwa_sel_flg = 0;
        app.sel_cnt = 0; app.sel_idx = 0; app.uin_cnt = 0; app.uin_cnt_max = 0;

        app.scr_msg_wait_cnt = 0;
        app.scr_msg_wait = 0;

        app.scr_msg_line = 0;
        app.scr_msg_x = (int)x [app.scr_hensu [7]];
        app.scr_msg_y = (int)y [app.scr_hensu [7]];


        app.uin_posi [0][2] = 0;

        app.msgFlg  = (short)wait[app.scr_hensu [7]];

        app.cur_center_flg = app.cur_msg_len = 0;

        app.msg_null_flg = 1;

        app.scr_msg_up_flg = 0;
        // The a_msg entries are StringBuilders, and setting Length to 0 empties them without
        // replacing them.
        app.a_msg[0].Length = 0;
        app.a_msg[1].Length = 0;
        app.a_msg[2].Length = 0;

        app.sync_time = 90;

        app.scr_yad_flg = 0;
        app.scr_tp_add_flg = 0;
        app.scr_font_size = -1;

        app.scr_msg_user_x = -1;
        app.scr_work32 = 0;
        
        app.scr_msg_sel_wait = 0;
    }
    
    //スクリプト用
    int hensu_chk_data_get(GameLib app, int hensu_no, int num)
    {
        // Most variables return their stored value, and a few numbers are computed on demand
        // instead.
        int ret = app.scr_hensu [hensu_no];

        switch(hensu_no)
        {
        case 91: //selectply0
            // Variable 91 yields num when any of the six party slots holds num, and -1 otherwise.
            ret = -1;
            for(int i = 0; i < 6; i++)
            {
                if(app.scr_hensu [269 + i] == num)
                {
                    ret = num;
                    break;
                }
            }
            break;
        case 43: //randSel
            {
                // Bubble sort of the indexes 0..3 by scr_hensu[39+index], descending. It swaps
                // only on a strict less-than, so ties keep the starting order 0,2,1,3: values
                // 10,90,30,90 give index 1 first.
                int[] uiv = new []{0,2,1,3};
                int a,b,c;
                int i,j;
                int n = 85;
                for(i = 0; i < 3; i++)
                {
                    for(j = 3; j > i; j--)
                    {
                        a = app.scr_hensu [39 + uiv [j]];
                        b = app.scr_hensu [39 + uiv [j-1]];
                        if(b < a)
                        {
                            c = uiv [j]; uiv [j] = uiv [j-1]; uiv [j-1] = (short)c;
                        }
                    }
                }
                // The top value must reach 85, or 100 when flag 187 is set, for its index to be
                // returned; otherwise the result is 99.
                if(app.scr_flg [187] != 0)
                {
                    n = 100;
                }
                if(app.scr_hensu [39 + uiv [0]] >= n)
                {
                    ret = uiv [0];
                }
                else
                {
                    ret = 99;
                }
            }
            break;
        case 92: //yomikomi
            // Variable 92 reports the current player's facing, masked to a byte whenever it
            // differs from the stored value.
            if(ret != app.gchr_muki [app.plyIdx])
            {
                ret = app.gchr_muki [app.plyIdx] & 255;
            }
            break;
        }
        return ret;
    }

    //スクリプト用
    int chk_hensu(GameLib app, int hensu_no, int num, int mode)
    {
        int ret = hensu_chk_data_get(app, hensu_no, num);
        // Script codes 251..246 stand for >=, <=, >, <, == and != against num. The result is 1
        // when the relation holds, and 0 when it fails or the code is unknown.
        switch(mode)
        {
        case 251:
            if(ret >= num)
            {
                return 1;
            }
            break;
        case 250:
            if(ret <= num)
            {
                return 1;
            }
            break;
        case 249:
            if(ret > num)
            {
                return 1;
            }
            break;
        case 248:
            if(ret < num)
            {
                return 1;
            }
            break;
        case 247:
            if(ret == num)
            {
                return 1;
            }
            break;
        case 246:
            if(ret != num)
            {
                return 1;
            }
            break;
        }
        return 0;
    }

    //スクリプト用
    int chk_data(GameLib app, int chk_code, int param, int cnt)
    {
        int ret = 0;
        // The required count is passed through app.item_chk_cnt, which item_chk mode 2 uses, and
        // the result must equal param exactly.
        app.item_chk_cnt = cnt;
        if(item_chk(app, chk_code, 2) == param)
        {
            ret = 1;
        }
        return ret;
    }

    //スクリプト用
    int chk_flg(GameLib app, int flg_no, int num, int mode)
    {
        int ret = app.scr_flg [flg_no];

        // Flag 118 is not stored: it is replaced by now_world_chk's result before comparing.
        if(flg_no == 118)
        {
            ret = now_world_chk(app);
        }

        // Flag comparisons use codes 245..240 for >=, <=, >, <, == and !=, and any other code
        // fails.
        switch(mode)
        {
        case 245:
            if(ret >= num)
            {
                return 1;
            }
            break;
        case 244:
            if(ret <= num)
            {
                return 1;
            }
            break;
        case 243: //>
            if(ret > num)
            {
                return 1;
            }
            break;
        case 242:
            if(ret < num)
            {
                return 1;
            }
            break;
        case 241:
            if(ret == num)
            {
                return 1;
            }
            break;
        case 240:
            if(ret != num)
            {
                return 1;
            }
            break;
        default:
            break;
        }
        return 0;
    }
    
    //スクリプト用
    int scr_action_chk(GameLib app, int start_idx, int base_size, int makFlg)
    {
        // chk_mode 0 lets the actions inside records run, and non-zero values only test
        // conditions.
        return scr_action_chk_sub(app, start_idx, base_size, makFlg, 0); 
    }
    
    //スクリプト用
    int scr_action_chk_sub(GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
    {
        int n,i,j,k,bx,by,chrHit = 0;
        bool chk_f;
        bool area_f;
        int ret;
        int ge;
        int pla = 0;
        int slip_flg;

        int mux,muy;
        int iz;
        int patNum = 0;

        // Records start with a terminator byte (255 or 230) followed by a base_size header, then
        // commands built from bytes 230 and above with operand bytes below 230. 254 ends the list.
        // The scan is sequential, so an action runs only if the conditions before it in the same
        // record passed.
        start_idx &= 0xFFFF;

        app.set_par_flg = 0;

        app.makFlgCnt = (short)(app.makWorpCnt = app.makObjCnt = app.makMstCnt = app.makMedalCnt = 0);

        // makFlg 2 resumes from the index saved in scr_hensu[2]. If scr_hensu[11] is neither the
        // player nor 200, a record then passes only if it contains a 238 character match or a 232
        // mode-0 change.
        if(makFlg == 2)
        {
            start_idx = app.scr_hensu [2] & 0xFFFF;
            app.scr_hensu [3] = 0;
            
            if(app.scr_hensu [11] != app.plyIdx && app.scr_hensu [11] != 200)
            {
                pla = 1;
            }
        }

        iz = start_idx;

        bx = get_byte_code(app, start_idx);

        // A saved index that reaches the 254 end marker resets the resume point to 0 and reports
        // -1.
        if(makFlg == 2 && bx == 254)
        {
            app.scr_hensu [2] = 0;
            return -1;
        }

        chk_f = true;

        slip_flg = 0;
        // A record whose second byte is 13 while flag 2 is set still tests its conditions but
        // skips its actions (235, 234, 233 and 232).
        if(get_byte_code(app, start_idx + 1) == 13 && app.scr_flg [2] != 0)
        {
            slip_flg = 1;
        }

        start_idx += base_size;

        while(true)
        {

            by = get_byte_code(app, start_idx);//命令
            if(by == 255 || by == 254 || by == 230)
            {
                if(chk_f && pla == 1 && chrHit == 0)
                {
                    chk_f = false;
                }

                chrHit = 0;
                // With makFlg 1, every record is listed and the scan goes on to 254, storing 0 for
                // records that failed. Otherwise a failed record moves on to the next one, and a
                // passing record or the end marker returns.
                if(makFlg == 1 || (!chk_f && by != 254))//マーカー作成のときは本文終了 させる
                {
                    if(makFlg == 1)
                    {
                        if(bx == 230)
                        {
                            // For 230 records, the high nibble of the fourth record byte picks the
                            // table: 13 goes to the warp list and 14 to the medal list.
                            k = get_byte_code(app, iz + 3);
                            k >>= 4;
                            if(patNum != 0 || k == 13 || k == 14)
                            {
                                switch(k)
                                {
                                case 13:
                                    app.makWorpIdx [app.makWorpCnt] = (chk_f ? iz : 0);
                                    app.makWorpCnt++;
                                    break;
                                case 1:
                                    app.makMstIdx [app.makMstCnt] = (chk_f ? iz : 0);
                                    app.makMstCnt++;
                                    break;
                                case 14:
                                    app.makMedalIdx [app.makMedalCnt] = (chk_f ? iz : 0);
                                    app.makMedalCnt++;
                                    break;
                                default:
                                    app.makObjIdx [app.makObjCnt] = (chk_f ? iz : 0);
                                    app.makObjCnt++;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Ordinary records are listed only up to 115 entries, and further ones
                            // are dropped.
                            if(app.makFlgCnt < 115)
                            {
                                app.makFlgIdx [app.makFlgCnt++] = (chk_f ? iz : 0);
                            }
                        }
                        if(by == 254)
                        {
                            return 0;
                        }
                    }
                    
                    chk_f = true;
                    
                    slip_flg = 0;
                    if(get_byte_code(app, start_idx + 1) == 13 && app.scr_flg [2] != 0)
                    {
                        slip_flg = 1;
                    }
                    
                    iz = start_idx;
                    start_idx += base_size;
                    bx = by;
                    patNum = 0;
                }
                else
                {
                    if(makFlg == 2)
                    {
                        // Saving the terminator's index lets the next makFlg 2 call continue from
                        // the record after the one returned.
                        app.scr_hensu [2] = (short)start_idx;
                    }
                    if(chk_f)
                    {
                        return iz;
                    }
                    return -1;
                }
            }
            else
            {
                muy = mux = 0;
                switch(by)
                {
                // 252 requires every listed flag to be 0. 253 requires 1, but for bit-set flags
                // 6..9 it requires bit scr_flg[10] to be set, since flag | bit equals flag only
                // then. The first pass (j = -1) only reads an operand, and the loop stops on the
                // next byte of 230 or more, leaving start_idx on it.
                case 253:
                    mux = 1;
                    goto case 252;
                    //wait:252, 反転wait:253
                case 252:
                    if(by == 252)
                    {
                        mux = 0;
                    }

                    j = -1;
                    muy = 1;
                    do
                    {
                        if(j != -1)
                        {
                            if(mux != 0)
                            {
                                if(j >= 6 && j <= 9)
                                {
                                    mux = app.scr_flg [j] | (1 << app.scr_flg [10]);
                                }
                                else
                                {
                                    mux = 1;
                                }
                            }
                            if(app.scr_flg [j] != mux)
                            {
                                chk_f = false;
                            }
                        }
                        by = get_byte_code(app, start_idx + muy);
                        if(by < 230)
                        {
                            j = get_byte_code(app, start_idx + muy);
                            muy++;
                        }
                    }
                    while(by < 230);
                    break;
                case 245:
                case 244:
                case 243:
                case 242:
                case 241:
                case 240:
                    ge = by;
                    by = get_byte_code(app, start_idx + 1);
                    k = get_byte_code(app, start_idx + 2);
                    if(chk_flg(app, by, k, ge) == 0)
                    {
                        chk_f = false;
                    }
                    muy = 3;
                    break;
                case 246:
                case 247:
                case 248:
                case 249:
                case 250:
                case 251:
                    ge = by;
                    by = get_byte_code(app, start_idx + 1);
                    k = get_byte_code(app, start_idx + 2);


                    // Comparing variable 307 with == first refreshes it through chk_event, or sets
                    // it to 9999 when scr_flg[230+k] is set. The refresh happens even if the
                    // record has already failed.
                    if(by == 307 && ge == 247)
                    {
                        if(app.scr_flg [230 + k] == 0)
                        {
                            app.scr_hensu [307] = chk_event(app, 4, app.scr_hensu [299]);
                        }
                        else
                        {
                            app.scr_hensu [307] = 9999;
                        }
                    }

                    if(chk_f)
                    {
                        if (chk_hensu(app, by, k, ge) == 0)
                        {
                            chk_f = false;
                        }
                    }

                    muy = 3;
                    break;
                case 239:
                    // Operands are table, offset, expected result and an optional count, which
                    // defaults to 1. The item code is item_base_tbl[table] + offset, and muy grows
                    // by one only when the count is present.
                    n = 1;
                    mux = get_byte_code(app, start_idx + 1);
                    by = get_byte_code(app, start_idx + 2);
                    j = get_byte_code(app, start_idx + 3);
                    muy = 4;
                    k = get_byte_code(app, start_idx + 4);
                    if(k < 230)
                    {
                        n = k;
                        muy++;
                    }

                    if(chk_data(app, item_base_tbl [mux] + by, j, n) == 0)
                    {
                        chk_f = false;
                    }
                    break;
                case 238:
                    chrHit = 1;
                    goto case 237;
                case 237:
                    // 237 compares scr_hensu[10] and 238 compares scr_hensu[11] against every
                    // listed id, and any match passes. chkChrHit keeps the 0-based operand
                    // position of the last match.
                    ge = by - 237;
                    muy = 1;
                    n = 0;
                    app.chkChrHit = -1;

                    while(true)
                    {
                        j = get_byte_code(app, start_idx+ muy );
                        if(j < 230)
                        {
                            if(app.scr_hensu [10 +ge] == j)
                            {
                                n = 1;
                                app.chkChrHit = muy -1;
                            }
                        }
                        else
                        {
                            if(chk_f)
                            {
                                chk_f = (n != 0);
                            }
                            break;
                        }
                        muy++;
                    }
                    break;
                case 231:
                    by = j = get_byte_code(app, start_idx + 1);
                    area_f = false;
                    muy = 4;
                    // Coordinates are operand bytes times 60. With low nibble 1, the check is an
                    // inclusive rectangle: operands 1,2,3,1,1 accept x 120..180 and y 180..240.
                    // Otherwise both values must match exactly.
                    k = get_byte_code(app, start_idx + 2) * 60;
                    n = get_byte_code(app, start_idx + 3) * 60;
                    if((j & 15) == 1)
                    {
						muy = 6;
                        //範囲チェック
                        mux = get_byte_code(app, start_idx + 4) * 60;
						ge = get_byte_code(app, start_idx + 5) * 60;
                        if((app.scr_hensu [294] >= k && app.scr_hensu [294] <= k + mux) && (app.scr_hensu [295] >= n && app.scr_hensu [295] <= n + ge))
                        {
                            area_f = true;
                        }
                        
                    }
                    else
                    {
                        if(app.scr_hensu [294] == k && app.scr_hensu [295] == n)
                        {
                            area_f = true;
                        }
                    }
                    if(!area_f)
                    {
                        chk_f = false;
                    }
                    break;
                case 236:
                    // The parameter list is copied into makParDat only while the record still
                    // passes, but a condition later in the record can still fail it after the
                    // copy.
                    if(chk_f)
                    {
                        app.makParCnt = 0;
                        app.set_par_flg = 1;
                    }
                    muy = 1;
                    while(true)
                    {
                        by = get_byte_code(app, start_idx + muy);

                        if(by < 230)
                        {
                            if(chk_mode == 0 && chk_f)
                            {
                                app.makParDat [app.makParCnt++] = (sbyte) by;
                            }
                        }
                        else
                        {
                            break;
                        }
                        muy++;
                    }
                    break;
                case 235:
                    if(chk_mode == 0 && chk_f && slip_flg == 0)
                    {
                        by = get_byte_code(app, start_idx + 1);
                        j = get_byte_code(app, start_idx + 2);
                        // For flags 6..9 a non-zero value sets bit scr_flg[10] and zero clears it,
                        // while other flags take the value directly.
                        if(by >= 6 && by <= 9)
                        {
                            if(j != 0)
                            {
                                j = app.scr_flg [by] | (1 << app.scr_flg [10]);
                            }
                            else
                            {
                                j = app.scr_flg [by] & ~(1 << app.scr_flg [10]);
                            }
                        }
                        app.scr_flg [by] = (sbyte)j;

                        app.chrMakChk = true;
                    }
                    muy = 3;
                    break;
                case 234:
                    if(chk_mode == 0 && chk_f && slip_flg == 0)
                    {
                        by = get_byte_code(app, start_idx + 1);
                        j = get_byte_code(app, start_idx + 2);
                        app.scr_hensu [by] = (short) j;
                        app.chrMakChk = true;
                    }
                    muy = 3;
                    break;
                case 233:
                    if(chk_mode == 0 && chk_f && slip_flg == 0)
                    {
                        by = get_byte_code(app, start_idx + 1);
                        j = get_byte_code(app, start_idx + 2);
                        item_chk(app, by, j);
                    }
                    muy = 3;
                    break;
                case 232:
                    // Mode 0 clears 0x10, resets the character, marks the map for redraw and
                    // counts as a character hit. Mode 1 sets bits 0xC2 and mode 2 clears 0xC3,
                    // each for every listed character.
                    ge = get_byte_code(app, start_idx + 1);
                    muy = 2;
                    while(true)//ホントは最高で８キャラまでだけど守るの面倒なので
                    {
                        by = get_byte_code(app, start_idx + muy);
                        if(by < 230)
                        {
                            if(chk_mode == 0 && chk_f && slip_flg == 0)
                            {
                                if(ge == 0)
                                {
                                    app.gchr_flg [by] &= ~0x10;
                                    gchr_Reset(app, by);
                                    k = chr_idx_search(app, by, app.gchr_x [by], app.gchr_y [by], 1);
                                    app.map_rewrite_flg = 1;
                                    chrHit = 1;
                                }
                                else if(ge == 1)
                                {
                                    app.gchr_flg [by] |= 0xC2;
                                }
                                else if(ge == 2)
                                {
                                    app.gchr_flg [by] &= ~0xC3;
                                }
                            }
                            muy++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    break;
                default:
                    break;
                }
                start_idx += muy;
            }
        }
    }
    
    //スクリプト用
    int chk_scr_dat(GameLib app, int start_idx, int chk_dat)
    {
        int a;
        int b = chk_dat & 255;
        while(true)
        {
            // Searches with mode 0, so label references match by their target byte. The search
            // stops with -1 at the first label marker, which bounds it to the current labelled
            // block.
            if((a = get_scr_code(app, start_idx, 0)) == 255 && (app.scr_data [start_idx + 1]  & 255) == 252)
            {
                return -1;
            }
            if(a == b)
            {
                return start_idx;
            }
            start_idx++;
        }
    }

    //スクリプト用
    int chk_scr_msg(GameLib app, int start, int chknum)
    {
        int i,j;
        int ret = -1;

        int fw;

        System.Text.StringBuilder s = new System.Text.StringBuilder(string.Empty);
        string dmsg = string.Empty;
        app.scr_now_chk_msg = -1;

        if(start < 0)
        {
            // A negative start is taken as a 16-bit index, so -2 becomes 65534.
            start &= 0xFFFF;
        }
        do
        {
            // 92 is ASCII '\'. A block matches when it is followed by decimal digits and then a 0
            // byte, and '\','1','2',0 at 500 with chknum 12 returns 504.
            start = chk_scr_dat(app, start, 92);
            if(start >= 0)
            {
                i = 1;
                j = 0;
                s.Length = 0;
                do
                {
                    fw = get_scr_code(app, start + i, 0);
                    if(fw >= 48 && fw <= 57)
                    {
                        s.Append((char)fw);
                        i++;
                    }
                    else
                    {
                        j = 1;
                    }
                }
                while(j == 0);
                if(fw == 0)
                {
                    try
                    {
						// An empty or too-long digit run makes int.Parse throw, and the catch
						// turns that into 0.
						fw = int.Parse(s.ToString());
					}
					catch (Exception)
                    {
						fw = 0;
                    }
                    s.Length = 0;
                    // 9999 matches any requested number, and scr_now_chk_msg records which number
                    // was actually found.
                    if(fw == chknum || fw == 9999)
                    {
                        ret = start + i + 1;
                        app.scr_now_chk_msg = fw;
                    }
                }
                start++;
            }
        }
        while(ret == -1 && start >= 0);
        
        return ret;
    }
    
    //スクリプト用(アイテムスクリプトも使用)
    int cmd_dat_get(GameLib app, sbyte[] str, int idx)
    {
        string      s = string.Empty;
        int i,j,n;
        sbyte[]       no = new sbyte[30];
		byte[] scon = new byte[30];

        app.str_num_idx = j = idx;
        app.str_end_cod = '\0';
        n = 0;
        int uin = 1;
        // State machine over ASCII bytes: state 0 seeks '(' or ',', state 1 reads the name up to
        // '=', state 2 reads the value up to ',' or ')', and state 3 seeks '\' or '(' after ')'.
        while(n < 4)
        {
            no [0] = str [idx];

            switch(n)
            {
            case 0:
                if(no [0] == 40 || no [0] == 44)
                {
                    j = idx;
                    n = 1;
                }
                j++;
                break;
            case 1:
                if(no [0] == 61)
                {
                    // get_cmd takes the bytes between the opening '(' or ',' and '=', converted by
                    // sjis_to_unicode.
                    app.get_cmd = sjis_to_unicode(str, j, idx-j);
                    j = idx + 1;
                    n = 2;
                }
                break;
            case 2:
                if(no [0] == 44 || no [0] == 41)
                {
                    // The value text keeps its closing ',' or ')' because str_num_get stops at
                    // either of those characters.
                    s = sjis_to_unicode(str, j, idx-j+1);
                    app.get_dat = str_num_get(app, s, 0, ",)");
                    // The result is 0 when another command follows, either a ',' in the list or a
                    // new '(' after ')'. It is 1 when a '\' follows, so "(a=30)\" gives value 30
                    // and returns 1. str_num_idx points at the byte where parsing stopped.
                    if(no [0] == 44)
                    {
                        app.str_num_idx = idx;
						n = 4;
						uin = 0;
                    }
                    else
                    {
                        n = 3;
                    }
                }
                break;
            case 3:
                if(no [0] == 92)
                {
                    app.str_num_idx = idx;
                    n = 4;
                }
                else if(no [0] == 40)
                {
                    app.str_num_idx = idx;
                    n = 4;
					uin = 0;
                }
                break;
            }
            idx++;
        }
        return uin;
    }
}
