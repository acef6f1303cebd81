/*
 * Battle helpers for steals, confusion retargeting, normal attacks, reaction timing, equipment
 * repair, stat totals and per-map treasure counts, all sharing state through the GameLib object
 * passed in as app. Indexes below btl_ply_max are party members; indexes from btl_ply_max up are
 * enemies, whose monster_dat_tbl and steal_end_chk rows sit at index minus btl_ply_max.
 * skill_steal_set writes one or more result lines into steal_msg and steal_item_no starting at
 * steal_msg_idx. konran_skl_tag_chk uses tag_emy_chr_chg_chk, which uses non_emy_use_skl, to
 * decide whether a target may move to the other side. ijyou_soubi_chk restores from the tables
 * that chr_soubi_keep fills, so the keep call must come first.
 */
using UnityEngine;

public partial class gameSystem {

	//スキルの目標を乱以上付いたやつに(チェンジ選択不可)
	int konran_skl_tag_chk( gameSystem.GameLib app, int idx, int tag,int skl_idx ) {

        //最初にbreakでしょ
        while (true) {
            //バトル中止ならチェック不要    //ハエ以外ならURUフラグのチェック
            if (idx == -1 || ((app.btl_com_dat == 2 || app.btl_com_dat == 9) && skill_data_tbl[skl_idx][11] == -2)) {
                // Returns the first argument, not tag, so the caller gets -1 back when idx is -1,
                // and gets the actor's own index for commands 2 or 9 when skill column 11 is -2.
                return idx;
            }

            // The while(true) loop runs only once, and every break leaves with tag either
            // unchanged or redirected. A roll of NextRandom % 100 below KEY_DIR_8 keeps the
            // original target.
            if (NextRandom(app) % 100 < KEY_DIR_8) {
                break;
            }

            // wkkk picks the side the confused action will land on. It is 0 for the party, and 1
            // for enemies when a second roll falls below KEY_DIR_ANA_ALL.
            int wkkk = 0;
            //味方 0= 1= 敵
            if (KEY_DIR_ANA_ALL > (NextRandom(app) % 100)) {
                wkkk = 1;
            }

            // A result of 0 means the current item or skill may not move across sides, so the
            // target is kept.
            if (tag_emy_chr_chg_chk(app) == 0) {
                break;
            }

            if (wkkk == 0) { //味方→？
                // Only a target on the opposite side is moved. A target already on the chosen side
                // stays as it is. For example, with btl_ply_max 4 and tag 5, wkkk 0 draws idx2
                // from 0 to 3 and passes it to target_reset.
                if (tag >= app.btl_ply_max) {//いまから敵が出る
                    int idx2 = NextRandom(app) % app.btl_ply_max;  //味方ランダムにして
                    tag = target_reset(app, idx2, 1);
                    // The flag is set only when a redirect happens. Nothing here clears it.
                    app.konran_tag_chg_flg = true;
                }
            } else {
                if (tag < app.btl_ply_max) {//いまから味方が出る
                    // The enemy index is drawn as roll % btl_emy_max + btl_ply_max. With 4 party
                    // slots and 3 enemies this gives 4, 5 or 6.
                    int idx2 = NextRandom(app) % app.btl_emy_max + app.btl_ply_max;//敵ランダムにして
                    tag = target_reset(app, idx2, 1);
                    app.konran_tag_chg_flg = true;
                }
            }
            break;
        }
        return tag;
    }

    //盗み拒否成功？（盗むスキル）
    void skill_steal_set(gameSystem.GameLib app, int idx)
    {
        // Success chance for the ordinary steal path: a roll of NextRandom % 100 below 80
        // succeeds.
        int ritu = 80;

        int loop;
        // The loop body runs exactly once. Each pass writes at least one message and ends by
        // moving steal_msg_idx past it.
        for (loop = 0; loop < 1; loop++)
        { //ここから複数対象が可能

            // steal_end_chk columns 0, 1 and 2 record that the item in monster_dat_tbl column
            // KEY_DIR_5, KEY_DIR_6 or 4 has already been taken from this enemy. A slot holding -1
            // has no item.
            if (idx >= app.btl_ply_max)//敵の攻撃なので
            {
                // Skill column 12 picks the variant. 5 takes every remaining item with no roll, 4
                // is the jewel steal in the last branch, and any other value uses the chance path,
                // where 0 and 2 fix which slot is tried.
                if (skill_data_tbl[app.skillIdxSta][12] == 5)
                {   //HOLD盗み
                    // hit_flg records that a message slot is already in use, so each further item
                    // first advances steal_msg_idx. With all three items present, messages land at
                    // n, n+1 and n+2, and the increment at the loop end moves to n+3.
                    int hit_flg = 0;

                    //全部の装備をチェックして、空じゃないものを盗む
                    //ジュエル盗みは専用のプログラムをもつことにした。

                    if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[(idx - app.btl_ply_max)][KEY_DIR_5] != -1)
                    {
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}をもらった", item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5]]);
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("Got {0}!", e_item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5]]);
                        }
                        app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5];
                        // Unlike the chance and jewel paths, no get_have_item_num check comes
                        // before this add.
                        item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);//アイテム追加
                        // Marking the column makes any later steal from this enemy skip the item.
                        app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                        hit_flg = 1;
                    }

                    if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[(idx - app.btl_ply_max)][KEY_DIR_6] != -1)
                    {
                        if (hit_flg == 1) app.steal_msg_idx++;
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}をもらった", item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6]]);
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("Got {0}!", e_item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6]]);
                        }
                        app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6];
                        item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);//アイテム追加
                        app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                        hit_flg = 1;
                    }
                    if (!app.steal_end_chk[idx - app.btl_ply_max][2] && app.monster_dat_tbl[(idx - app.btl_ply_max)][4] != -1)
                    {
                        if (hit_flg == 1) app.steal_msg_idx++;
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}をもらった", item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][4]]);
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("Got {0}!", e_item_nam_tbl[app.monster_dat_tbl[idx - app.btl_ply_max][4]]);
                        }

                        app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][4];
                        item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);//アイテム追加
                        app.steal_end_chk[idx - app.btl_ply_max][2] = true;
                        hit_flg = 1;
                    }

                    // When nothing was taken, the message goes into the current slot, which no
                    // item has used.
                    if (hit_flg == 0)
                    {//アイテムチェック結果	
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}は何も持っていない", emy_name_get(app, idx));
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} has nothing.", emy_name_get(app, idx));
                        }
                    }
                }
                else if (skill_data_tbl[app.skillIdxSta][12] != 4)
                {	//ませきり	
                    // The chance path runs while column 0 or column 1 is still untaken. Once both
                    // are taken, it falls to the "nothing to steal" message.
                    if (!app.steal_end_chk[idx - app.btl_ply_max][0] || !app.steal_end_chk[idx - app.btl_ply_max][1])
                    {
                        if (NextRandom( app ) % 100 < ritu)  //盗み成功ならスキルレベルにそった抜き取り率でアイテムゲットでメッセージ出して終了
                        {
                            // -1 means no item was picked, which lets the check below tell a real
                            // pick from an empty or already taken slot.
                            app.steal_item_no[app.steal_msg_idx] = -1;

                            //盗む物を決める
                            if ((NextRandom(app) % 100 < 85 || skill_data_tbl[app.skillIdxSta][12] == 0) && skill_data_tbl[app.skillIdxSta][12] != 2)
                            {
                                if (!app.steal_end_chk[idx - app.btl_ply_max][0] && app.monster_dat_tbl[(idx - app.btl_ply_max)][KEY_DIR_5] != -1)
                                {//頭盗むよ
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5];
                                    app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                }
                            }
                            else
                            {
                                //手盗むよ
                                if (!app.steal_end_chk[idx - app.btl_ply_max][1] && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6] != -1)
                                {
                                    app.steal_item_no[app.steal_msg_idx] = (short)app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6];
                                    app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                }
                            }
                            if (app.steal_item_no[app.steal_msg_idx] != -1)
                            {
                                //装備品は最大数は持てないように
                                if (get_have_item_num( app, app.steal_item_no[app.steal_msg_idx], 0 ) < 99 )
                                    item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);//アイテム追加
                                if (japan)
                                {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                                }
                                else {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}!", e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                                }
                            }
                            else
                            {
                                // When skill column 2 is 1 and earlier messages exist, no message
                                // is written. The decrement cancels the increment at the loop end,
                                // so steal_msg_idx ends where it started.
                                if (skill_data_tbl[app.skillIdxSta][2] != 1 || app.steal_msg_idx == 0)
                                { //TARGET1個なのでセットしなおして
                                    // This reads only the monster slots, not steal_end_chk. An
                                    // enemy that still lists an item gets "could not steal", and
                                    // one with both slots -1 gets "nothing to steal".
                                    if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5] != -1 || app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6] != -1)
                                    {
                                        if (japan)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
                                        }
                                        else {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("Could not steal from {0}.", emy_name_get(app, idx));
                                        }
                                    }
                                    else
                                    {
                                        if (japan)
                                        {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗める物がない", emy_name_get(app, idx));
                                        }
                                        else {
                                            app.steal_msg[app.steal_msg_idx] = string.Format("Nothing to steal from {0}.", emy_name_get(app, idx));
                                        }
                                    }
                                }
                                else
                                {
                                    app.steal_msg_idx--;
                                }
                            }
                        }
                        else
                        { //盗まれ失敗
                            // After a failed roll on an enemy with both slots -1, both columns are
                            // marked, so later calls go straight to the "nothing to steal" branch.
                            if (app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_5] == -1 && app.monster_dat_tbl[idx - app.btl_ply_max][KEY_DIR_6] == -1)
                            {
                                app.steal_end_chk[idx - app.btl_ply_max][0] = true;
                                app.steal_end_chk[idx - app.btl_ply_max][1] = true;
                                if (japan)
                                {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗める物がない", emy_name_get(app, idx));
                                }
                                else {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("Nothing to steal from {0}.", emy_name_get(app, idx));
                                }
                            }
                            else
                            {
                                if (skill_data_tbl[app.skillIdxSta][2] != 1 || app.steal_msg_idx == 0)
                                { //TARGET1個なのでセットし直して
                                    if (japan)
                                    {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
                                    }
                                    else {
                                        app.steal_msg[app.steal_msg_idx] = string.Format("Could not steal from {0}.", emy_name_get(app, idx));
                                    }
                                }
                                else
                                {
                                    app.steal_msg_idx--;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗める物がない", emy_name_get(app, idx));
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("Nothing to steal from {0}.", emy_name_get(app, idx));
                        }
                    }
                }
                else
                {
                    // The jewel steal tracks only column 2 of steal_end_chk, which matches
                    // monster_dat_tbl column 4.
                    if (!app.steal_end_chk[idx - app.btl_ply_max][2])
                    {
                        int jewel;
                        // Success chance is indexed by jewel_rank_get, which must return 0 to 5:
                        // ranks 0 and 1 give 80, 2 gives 60, 3 gives 20, 4 gives 10 and 5 gives 1.
                        // For example, a rank 2 jewel is stolen on rolls 0 to 59.
                        int[] jewelrityu = { 80, 80, 60, 20, 10, 1 };
                        jewel = app.monster_dat_tbl[idx - app.btl_ply_max][4];
                        app.steal_item_no[app.steal_msg_idx] = -1;
                        if (jewel != -1)
                        {
                            if (NextRandom(app) % 100 < jewelrityu[jewel_rank_get(jewel)])
                            {
                                app.steal_item_no[app.steal_msg_idx] = (short)jewel;
                                // Only a success marks column 2, so after a failed roll the jewel
                                // can be tried again.
                                app.steal_end_chk[idx - app.btl_ply_max][2] = true;
                                //装備品は最大数は持てないように
                                if (get_have_item_num( app, app.steal_item_no[app.steal_msg_idx],0 ) < 99 )
                                    item_chk(app, app.steal_item_no[app.steal_msg_idx], 1);//アイテム追加
                                if (japan)
                                {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("{0}を盗んだ", item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                                }
                                else {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("Stole {0}!", e_item_nam_tbl[app.steal_item_no[app.steal_msg_idx]]);
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めなかった", emy_name_get(app, idx));
                                }
                                else {
                                    app.steal_msg[app.steal_msg_idx] = string.Format("Could not steal from {0}.", emy_name_get(app, idx));
                                }
                            }
                        }
                        else
                        {
                            if (japan)
                            {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0}はジュエルを持っていない", emy_name_get(app, idx));
                            }
                            else {
                                app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no jewels.", emy_name_get(app, idx));
                            }
                        }
                    }
                    else
                    {
                        if (japan)
                        {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0}から盗めるジュエルがない", emy_name_get(app, idx));
                        }
                        else {
                            app.steal_msg[app.steal_msg_idx] = string.Format("{0} has no jewels to steal.", emy_name_get(app, idx));
                        }
                    }
                }
            }
            else
            {   //味方からは盗めない
                // A party target gets only this message. No item or flag changes.
                if (japan)
                {
                    app.steal_msg[app.steal_msg_idx] = "仲間から盗むなんてとんでもない！";
                }
                else {
                    app.steal_msg[app.steal_msg_idx] = "Stealing from a companion? How despicable!";
                }
            }
            // This runs after every outcome, so each call leaves steal_msg_idx one past the last
            // message it wrote.
            app.steal_msg_idx++;
        }
    }

    //通常攻撃のヒット・クリティカルフラグをリセット
    void nor_atk_flg_reset(gameSystem.GameLib app)
    {
        // The two arrays are indexed by battle character index, as nor_atk_tag_set writes them.
        // This clears indexes 0 to 10.
        for (int loop = 0; loop < 11; loop++)
        {
            app.nor_atk_hit_flg[loop] = false;
            app.nor_atk_cri_flg[loop] = false;
        }
    }

    //通常攻撃のターゲットをセット
    int nor_atk_tag_set(gameSystem.GameLib app, int act_chr_idx, int tag_idx)
    {
        int loop, loop2;
        // Sound and target tables are cleared before the target list is rebuilt below.
        dam_sound_reset(app);
        btl_target_reset(app);
        // Status bit 8192, or accessory 367 together with a roll below KEY_DIR_ANA_ALL, sends the
        // target through the confusion check. That check uses skill index 0 for its column 11
        // test.
        if ((app.btl_chr_stat[act_chr_idx] & 8192) != 0 || (ace_soubi_chk(app, act_chr_idx, 367) != 0 && NextRandom(app) % 100 < KEY_DIR_ANA_ALL))
        {
            tag_idx = konran_skl_tag_chk(app, act_chr_idx, tag_idx, 0);
        }

        //武器で攻撃範囲を決める
        int area = 0;
        // Weapon checks here read btl_act_que_tbl[0], the head of the action queue, while the hit
        // and extra-effect checks use act_chr_idx. The first match wins: 130 gives area 6, 131
        // gives KEY_DIR_3, 152 or 190 gives 9, and anything else gives 0.
        if (chr_wep_chk(app, app.btl_act_que_tbl[0], 130) != 0)
        {
            area = 6;
        }
        else if (chr_wep_chk(app, app.btl_act_que_tbl[0], 131) != 0)
        {
            area = KEY_DIR_3;
        }
        else if (chr_wep_chk(app, app.btl_act_que_tbl[0], 152) != 0 || chr_wep_chk(app, app.btl_act_que_tbl[0], 190) != 0)
        {
            area = 9;
        }
        // Everything below reads the target list from btl_tag_set_tbl, up to tag_set_idx_max,
        // after this call.
        skl_target_set(app, tag_idx, area, app.area_check);

        // With several targets there is no approach move and atk_btl_wait becomes 0. Only a single
        // enemy target, attacked by a party member whose scr_hensu[269 + index] is not 1, gets the
        // walk-up.
        if (app.tag_set_idx_max != 1)
        {
            app.atk_btl_wait = 0;
        }
        else if (app.btl_tag_set_tbl[0] >= app.btl_ply_max && act_chr_idx < app.btl_ply_max && app.scr_hensu[269 + act_chr_idx] != 1)
        {   //敵の前まで移動
            // The enemy's scene object is cobj_data_obj[8 + target - btl_ply_max], and the actor's
            // object index is scr_hensu[269 + queue head]. The enemy's z is moved to 1.5 past the
            // actor's z.
            Vector3 tag_pos = GSYS.cobj_data_obj[8 + app.btl_tag_set_tbl[0] - app.btl_ply_max].transform.position;
            Vector3 act_pos = GSYS.cobj_data_obj[app.scr_hensu[269 + app.btl_act_que_tbl[0]]].transform.position;
            tag_pos.z = act_pos.z + 1.5f;
            GSYS.cobj_data_obj[8 + app.btl_tag_set_tbl[0] - app.btl_ply_max].transform.position = tag_pos;
            // The stop point is 1 plus the table size × 105 / 100 / 200 to the left of the enemy.
            // A table value of 400 gives 420 in integer steps, then 420 / 200f = 2.1, so x drops
            // by 3.1.
            tag_pos.x -= 1f + btl_mon_tap_size_tbl[app.btl_chr_img_no[app.btl_tag_set_tbl[0]] * 2] * 105 / 100 / 200f;
            btl_chr_trans_req_set(app, app.btl_act_que_tbl[0], tag_pos, 20f, app.atk_btl_wait, 0);
        }

        for (loop = 0; loop < app.tag_set_idx_max; loop++)
        {
            // Entries of -1 in the target list are skipped.
            if (app.btl_tag_set_tbl[loop] == -1) continue;

            // atk_hit_chk leaves its result in attack_hit_flg, and the result is copied per
            // target. A missed target gets neither a hit effect nor a weapon extra effect.
            atk_hit_chk(app, act_chr_idx, app.btl_tag_set_tbl[loop], 0);
            app.nor_atk_hit_flg[app.btl_tag_set_tbl[loop]] = app.attack_hit_flg;
            if (!app.nor_atk_hit_flg[app.btl_tag_set_tbl[loop]]) continue;

            // Visual effects are requested only when the auto flags are off and
            // sys_save[KEY_DIR_10] is 1. tag_req_wait_set uses the same gate.
            if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
            {
                app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, act_chr_idx, app.btl_tag_set_tbl[loop] + 1);
            }

            //武器の追加効果
            if (NextRandom(app) % 100 < KEY_DIR_21)
            {
                if (chr_wep_chk(app, act_chr_idx, 129) != 0 || chr_wep_chk(app, act_chr_idx, 132) != 0 || chr_wep_chk(app, act_chr_idx, 174) != 0 || chr_wep_chk(app, act_chr_idx, 193) != 0)
                {
                    // The extra effect briefly turns the attack into a skill. Targets are reset,
                    // btl_com_dat is 2 while the effect area is chosen, and skillIdxSta is set.
                    // Weapons are checked in the order 132, 129, 174, then 193.
                    btl_target_reset(app);
                    app.btl_com_dat = 2;
                    int efe_no;
                    if (chr_wep_chk(app, act_chr_idx, 132) != 0)
                    {
                        efe_no = 399;
                        app.skillIdxSta = 59;
                        skl_target_set(app, tag_idx, KEY_DIR_3, app.area_check);
                        item_kouka_msg_set(app, 132, 1);
                    }
                    else if (chr_wep_chk(app, act_chr_idx, 129) != 0)
                    {
                        efe_no = 360;
                        app.skillIdxSta = KEY_DIR_21;
                        skl_target_set(app, tag_idx, 6, app.area_check);
                        item_kouka_msg_set(app, 129, 1);
                    }
                    else if (chr_wep_chk(app, act_chr_idx, 174) != 0)
                    {
                        efe_no = 361;
                        app.skillIdxSta = KEY_DIR_25;
                        skl_target_set(app, tag_idx, KEY_DIR_3, app.area_check);
                        item_kouka_msg_set(app, 174, 1);
                    }
                    else
                    {
                        // A negative effect number is passed through abs, and only the first
                        // target entry (loop2 0) gets a request. Non-negative numbers request one
                        // effect per target.
                        efe_no = -60;
                        app.skillIdxSta = KEY_SENSOR_INIT;
                        skl_target_set(app, tag_idx, KEY_DIR_3, app.area_check);
                        item_kouka_msg_set(app, 193, 1);
                    }
                    // btl_com_dat is set to 1 here and not restored to any earlier value.
                    app.btl_com_dat = 1;
                    for (loop2 = 0; loop2 < app.tag_set_idx_max; loop2++)
                    {
                        if (app.btl_tag_set_tbl[loop2] != -1 && !app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
                        {
                            if (efe_no >= 0 || loop2 == 0)
                            {
                                int[] efe_pos = new int[3];
                                efe_pos_set(app, app.btl_tag_set_tbl[loop2], 0, efe_pos);
                                app.battle_efe_idx = (short)effect_request(abs(app, efe_no), efe_pos[0], efe_pos[1], efe_pos[2], app.btl_tag_set_tbl[loop2] + 1, 10, btl_efe_size_get(app, app.btl_tag_set_tbl[loop2]), new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                            }
                        }
                    }
                    // skillIdxSta stays at the extra effect's skill after this, and the flag is
                    // never cleared here.
                    app.fa_tuika_dam_flg = true;
                    btl_target_reset(app);
                    // Rebuilding with the same tag_idx and weapon area restores the list that the
                    // outer loop is still iterating.
                    skl_target_set(app, tag_idx, area, app.area_check);
                }
            }
        }
        // The return value may differ from the tag_idx passed in when the confusion check
        // redirected it.
        return tag_idx;
    }

    //ターゲットのリアクション待ち時間をセット
    void tag_req_wait_set(gameSystem.GameLib app, int tag)
    {
        // Reaction waits are staggered by 6 in area order. For example, targets found in areas 9
        // and 11 get 0 and 6. Nothing is written when the display gate is closed.
        int wait = 0;
        if (!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_10] == 1 && !app.btl_auto_flg)
        {
            int area_sta = 0;
            int area_end = app.btl_ply_max;
            // Party targets scan areas 0 to btl_ply_max - 1, and enemy targets scan from area 9 up
            // to but not including KEY_DIR_6. area_emy_idx_get serves both ranges.
            if (tag >= app.btl_ply_max)
            {
                area_sta = 9;
                area_end = KEY_DIR_6;
            }
            for (int area = area_sta; area < area_end; area++)
            {
                int chr = area_emy_idx_get(app, area);
                // The character must still stand in that area for it to count.
                if (chr != -1 && app.btl_chr_area[chr] == area)
                {
                    for (int loop = 0; loop < app.tag_set_idx_max; loop++)
                    {
                        if (app.btl_tag_set_tbl[loop] == chr)
                        {
                            // Each target's wait is written at most once, because the inner loop
                            // breaks on the first match.
                            app.btl_req_wait_time[chr] = (sbyte)wait;
                            wait += 6;
                            break;
                        }
                    }
                }
            }
        }
    }

    //敵に使わないスキル？
    int non_emy_use_skl(gameSystem.GameLib app, int skl)
    {
        // The result depends on skillIdxSta, read from the app object. It is 1 when skill column 8
        // is one of the listed kinds or column 3 is 2.
        int ret = 0;
        int kind = skill_data_tbl[app.skillIdxSta][8];
        if (kind == KEY_DIR_10 || kind == 62 || kind == 147 || kind == 87 || kind == 176 || kind == 94 || kind == 69
            || skill_data_tbl[app.skillIdxSta][3] == 2
            || kind == 224 || kind == 166 || kind == 96 || kind == 94 || kind == KEY_DIR_27 || kind == 148 || kind == KEY_DIR_17)
        {
            ret = 1;
        }
        return ret;
    }

    //目標を敵味方で入れ替えてもいいか
    int tag_emy_chr_chg_chk(gameSystem.GameLib app)
    {
        // The default is 1, meaning the target may switch sides. selBtl 4 checks the chosen item's
        // effect mask in column 2. selBtl 1, 2 and 7 apply the skill rules below. Any other selBtl
        // keeps 1.
        int ret = 1;
        if (app.selBtl == 4)
        {
            if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 436244512) != 0)
            {
                ret = 0;
            }
        }
        else if (app.selBtl == 1 || app.selBtl == 2 || app.selBtl == 7)
        {
            int type = skill_data_tbl[app.skillIdxSta][3];
            // The listed skill types are blocked only for skill indexes 84 to 148 when
            // living_chr_get(app, 0) reports at most one. Type KEY_DIR_3 joins that set only when
            // skill column 2 is 1.
            if ((type == KEY_DIR_4 || type == KEY_DIR_6 || type == 10 || type == 7 || type == 14 || type == KEY_DIR_0 || type == 5 || (skill_data_tbl[app.skillIdxSta][2] == 1 && type == KEY_DIR_3))
                && living_chr_get(app, 0) <= 1 && app.skillIdxSta >= 84 && app.skillIdxSta < 149)
            {
                ret = 0;
            }
            else if (non_emy_use_skl(app, app.skillIdxSta) != 0)
            {
                ret = 0;
            }
            else if (type == 3 || type == 5)
            {
                // Types 3 and 5 stay blocked unless some party member has btl_chr_pos 0 and HP
                // above 0.
                ret = 0;
                for (int loop = 0; loop < app.btl_ply_max; loop++)
                {
                    if (app.btl_chr_pos[loop] == 0 && app.btl_chr_hp[loop] > 0)
                    {
                        ret = 1;
                        break;
                    }
                }
            }
        }
        return ret;
    }

    //装備がおかしくなっていたら保存しておいた装備に戻す
    void ijyou_soubi_chk(gameSystem.GameLib app)
    {
        // Slots for six characters are checked. Weapon slot scr_hensu[530 + chr] must be in 90 to
        // 197, armor slot 538 + chr in 198 to 256, and accessory slot 546 + chr in 257 to 378.
        // Negative values mean empty and are left alone.
        for (int chr = 0; chr < 6; chr++)
        {
            //武器
            if (app.scr_hensu[530 + chr] >= 0)
            {
                // An out-of-range slot takes the kept value if that value is in range, and becomes
                // -1 otherwise. For example, weapon 250 with a kept value of 100 becomes 100, and
                // with a kept value of 40 becomes -1.
                if (app.scr_hensu[530 + chr] < 90 || app.scr_hensu[530 + chr] >= 198)
                {
                    if (app.keep_wep_tbl[chr] < 90 || app.keep_wep_tbl[chr] >= 198)
                        app.scr_hensu[530 + chr] = -1;
                    else
                        app.scr_hensu[530 + chr] = app.keep_wep_tbl[chr];
                }
            }
            //防具
            if (app.scr_hensu[538 + chr] >= 0)
            {
                if (app.scr_hensu[538 + chr] < 198 || app.scr_hensu[538 + chr] >= 257)
                {
                    if (app.keep_amr_tbl[chr] < 198 || app.keep_amr_tbl[chr] >= 257)
                        app.scr_hensu[538 + chr] = -1;
                    else
                        app.scr_hensu[538 + chr] = app.keep_amr_tbl[chr];
                }
            }
            //アクセサリ
            if (app.scr_hensu[546 + chr] >= 0)
            {
                if (app.scr_hensu[546 + chr] < 257 || app.scr_hensu[546 + chr] >= 379)
                {
                    if (app.keep_ace_tbl[chr] < 257 || app.keep_ace_tbl[chr] >= 379)
                        app.scr_hensu[546 + chr] = -1;
                    else
                        app.scr_hensu[546 + chr] = app.keep_ace_tbl[chr];
                }
            }
        }
    }

    //装備を保存
    void chr_soubi_keep(gameSystem.GameLib app)
    {
        for (int chr = 0; chr < 6; chr++)
        {
            // Values are copied without checks, including -1. The range test on the kept value in
            // ijyou_soubi_chk handles any that are out of range.
            app.keep_wep_tbl[chr] = app.scr_hensu[530 + chr];
            app.keep_amr_tbl[chr] = app.scr_hensu[538 + chr];
            app.keep_ace_tbl[chr] = app.scr_hensu[546 + chr];
        }
    }

    //キャラクタのパラメータ取得
    int chr_para_get(gameSystem.GameLib app, int chr, int mode)
    {
        // An unknown mode returns 0. Modes 6 and 8 read values two entries wide through sint_get
        // at a stride of 2. Modes 7 and 9 read single entries. Modes 0 to 5 sum three tables.
        int para = 0;
        if (mode == 6)
        {
            para = sint_get(app, app.scr_hensu, 394 + chr * 2);
        }
        else if (mode == 8)
        {
            para = sint_get(app, app.scr_hensu, 410 + chr * 2) + sint_get(app, app.scr_hensu, 562 + chr * 2) + sint_get(app, app.scr_hensu, 746 + chr * 2);
        }
        else if (mode == 7)
        {
            para = app.scr_hensu[426 + chr];
        }
        else if (mode == 9)
        {
            para = app.scr_hensu[434 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[762 + chr];
        }
        else if (mode == 0 || mode == 2)
        {
            para = app.scr_hensu[490 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[928 + chr];
            // Only mode 0 adds the weapon table, at index item - 90, and -1 (empty) is skipped.
            // For example, bases 50 + 10 + 5 with weapon 95 give 65 + wep_str_tbl[5].
            if (mode == 0 && app.scr_hensu[530 + chr] >= 90)
            {
                para += wep_str_tbl[app.scr_hensu[530 + chr] - 90];
            }
        }
        else if (mode == 1 || mode == 3)
        {
            para = app.scr_hensu[506 + chr] + app.scr_hensu[594 + chr] + app.scr_hensu[936 + chr];
            // Only mode 1 adds the armor table, at index item - 198, so mode 3 gives the sum
            // without armor.
            if (mode == 1 && app.scr_hensu[538 + chr] >= 198)
            {
                para += armorDefenseTable[app.scr_hensu[538 + chr] - 198];
            }
        }
        else if (mode == 4)
        {
            para = app.scr_hensu[514 + chr] + app.scr_hensu[610 + chr] + app.scr_hensu[952 + chr];
        }
        else if (mode == 5)
        {
            para = app.scr_hensu[522 + chr] + app.scr_hensu[602 + chr] + app.scr_hensu[944 + chr];
        }

        //上限
        if (mode == 2 || mode == 3 || mode == 4 || mode == 5)
        {
            // Modes 6 and 8 are capped at 99999. Every other mode, including 0, 1, 7 and 9, is
            // capped at 9999. Nothing raises negative sums.
            if (para > 9999) para = 9999;
        }
        else if (mode == 6 || mode == 8)
        {
            if (para > 99999) para = 99999;
        }
        else if (para > 9999)
        {
            para = 9999;
        }
        return para;
    }

    //マップごとの宝箱数を加算
    void map_item_max_add(gameSystem.GameLib app, int tbox_pla_no, int tbox_idx)
    {
        // Four map slots are kept, and a slot with 0 in column 0 is free. If all four hold other
        // maps the box is not counted and tbox_map_idx_tbl is not set. Place numbers are stored as
        // sbyte, so they must fit -128 to 127. Place -1 stands for the current place,
        // scr_hensu[260].
        if (tbox_pla_no == -1)
        {
            tbox_pla_no = app.scr_hensu[260];
        }
        for (int loop = 0; loop < 4; loop++)
        {
            // Slots are scanned in order, and the first one that is free or already holds this
            // place is used. A place number of 0 therefore behaves like a free slot.
            if (app.map_item_max_keep_tbl[loop][0] == 0 || app.map_item_max_keep_tbl[loop][0] == tbox_pla_no)
            {
                app.tbox_map_idx_tbl[tbox_idx] = (sbyte)tbox_pla_no;
                app.map_item_max_keep_tbl[loop][0] = (sbyte)tbox_pla_no;
                // Column 1 counts boxes for the place. Each call adds one.
                app.map_item_max_keep_tbl[loop][1]++;
                break;
            }
        }
    }

    //マップごとの宝箱数を取得
    int map_item_max_get(gameSystem.GameLib app, int sav_pla_no)
    {
        // The lookup matches on the place number alone. A place with no slot returns 0.
        int num = 0;
        for (int loop = 0; loop < 4; loop++)
        {
            if (app.map_item_max_keep_tbl[loop][0] == sav_pla_no)
            {
                num = app.map_item_max_keep_tbl[loop][1];
                break;
            }
        }
        return num;
    }
}
