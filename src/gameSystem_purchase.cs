/*
 * Runs the in-game point shop. kakin_chk_ctrl reads input every frame and advances a small state
 * machine kept in GameLib fields: selSys for the list or sub-screen, selGrp for the group, selItm
 * for the step within group 0, and selAsk for the two-option cursor. kakin_menu_draw reads the
 * same fields to decide what to render, so the two must agree on every state value. Confirming a
 * point purchase, a point update, a review or a save after shopping calls kakin_menu_save_init,
 * which parks the shop cursor and records a mode before the save menu takes over. The point
 * balance is the value sint_get reads from kakin_hensu at index 0. kakin_point_set and
 * kakin_point_add raise it with a 99999 cap and save it at once, and review_jump_set opens the
 * store page and saves the system data.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Per-frame input handler for the shop. selSys 0 is the top list, with selGrp as the row.
    /// selSys 1 is the sub-screen of the chosen group. For group 0, selItm is the step and selAsk
    /// the two-option cursor.
    /// </summary>
    private void kakin_chk_ctrl(GameLib app)
    {
        // a receives the row or option index from get_sc_key_idx, and it is reused as the loop
        // counter for the 2000-entry flag copies.
        int a;
        // b is a per-frame signal. 0 means nothing extra. 1 means a direct-pick key repeated the
        // current choice and counts as a confirm. 2, used only on group 0 steps 1 and 5, means the
        // 256 bit was pressed, which forces selAsk to 1 before the confirm branch runs.
        int b = 0;
        // This bit is set every frame while the shop runs. review_jump_set clears it again with
        // the complementary mask.
        app.cptDrw |= 67108864;
        // Opened from the field (kakin_shop_flg 0) with a menu on top, such as the save menu set
        // up by kakin_menu_save_init, input goes to that menu instead of the shop. Entry from the
        // title is exempt.
        if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 && app.title_jump == 0)
        {
            // The return stops the shop state from also reacting to the same key press that the
            // menu just handled.
            menu_ctrl(app);
            return;
        }
        // Any selSys value other than 0 or 1 falls through both branches, so the shop ignores
        // input in that state.
        if (app.selSys == 0)
        {
            // The close key behaves differently by entry route. From the field it sets script
            // values 276/277. Otherwise kakin_shop_flg becomes 99.
            if ((app.joyTrg & gameSystem._KEY_DIR_SOFT1) != 0L)
            {
                snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                if (app.kakin_shop_flg == 0)
                {
                    // This same 276 = 1, 277 = 0 pair is written when the review screen is left
                    // with scr_hensu[277] at 9, and again in review_jump_set. It is the field
                    // route's way out of the shop.
                    app.scr_hensu[276] = 1;
                    app.scr_hensu[277] = 0;
                }
                else
                {
                    // Within this file, 99 is written to kakin_shop_flg only on this close path.
                    // It is distinct from the 0, 1, 2 and 3 tested elsewhere.
                    app.kakin_shop_flg = 99;
                }
                // kakin_menu_save_init sets the same counter to 2 on its field route.
                app.not_flip_cnt = 1;
            }
            else
            {
                // This is the first-visit notice. The flag is written and sys_save persisted at
                // once, so the notice is shown only until the player acknowledges it once.
                if (app.sys_save[gameSystem.KEY_DIR_ASTER] == 0)
                {
                    // Any bit of 5120 in joyTrg acknowledges the notice. Group 0 step 0 uses the
                    // same mask to move on.
                    if ((app.joyTrg & 5120L) != 0L)
                    {
                        snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                        app.sys_save[gameSystem.KEY_DIR_ASTER] = 1;
                        // These are the same arguments review_jump_set uses when it stores
                        // sys_save.
                        data_idx_save(app, app.sys_save, 0, 0, 256);
                    }
                }
                else
                {
                    // Direct-pick keys are read only while none of the 1225 bits are held in
                    // joyCnt. The Japanese mask differs because the Japanese list draws four rows
                    // and the English one three (see kakin_menu_draw).
                    if ((app.joyCnt & 1225L) == 0L)
                    {
                        // num is the mask of direct-pick keys. Its width must match the number of
                        // rows kakin_menu_draw shows for the current language.
                        long num;
                        if (gameSystem.japan)
                        {
                            num = 61440L;
                        }
                        else
                        {
                            num = 28672L;
                        }
                        if ((app.joyTrg & num) != 0L)
                        {
                            // a is used directly as the new selGrp, so the mask must admit no key
                            // whose index lies beyond the drawn rows.
                            a = get_sc_key_idx(app.joyTrg & num);
                            // Pressing the direct-pick key of the row already selected counts as
                            // confirming it. b = 1 feeds the confirm test below. The sub-screens
                            // repeat this pattern for yes/no.
                            if (app.selGrp != a)
                            {
                                app.selGrp = (sbyte)a;
                                // kakin_sel_ctrl_init runs with the new row whenever a direct pick
                                // changes it. It also runs on each return to the top list from
                                // group 0.
                                kakin_sel_ctrl_init(app, app.selGrp);
                                snd_req_sub(app, gameSystem.KEY_DIR_9, 1);
                            }
                            else
                            {
                                b = 1;
                            }
                        }
                    }
                    // With b set by the direct-pick repeat, this branch is entered even when the
                    // select key itself was not pressed.
                    if ((app.joyTrg & gameSystem._KEY_DIR_SELECT) != 0L || b != 0)
                    {
                        // "Buy points" (group 1) cannot be entered while the balance is 11400 or
                        // more. kakin_menu_draw greys that row and shows a holding-limit message
                        // instead of its description.
                        if (app.selGrp != 1 || this.sint_get(app, app.kakin_hensu, 0) < 11400)
                        {
                            snd_req_sub(app, gameSystem.KEY_DIR_10, 1);
                            // sftKeyChg becomes 3 on entering a sub-screen. Returning to the list
                            // sets 4, and leaving after a title entry sets 0.
                            app.sftKeyChg = 3;
                            app.selSys = 1;
                            app.selItm = 0;
                            // Yes/no screens start with selAsk 1, so the second option is
                            // highlighted first. Group 0 step 0 does not read selAsk.
                            app.selAsk = 1;
                            if (app.selGrp == 0)
                            {
                                // The 9 passed here is the same value select_shop_item later
                                // receives on steps 2 to 4. The shop list is therefore built
                                // before the purchase steps run.
                                shop_menu_make(app, 9, 0);
                            }
                            else if (app.selGrp == 3)
                            {
                                // The legal notice opens outside the game. selSys goes back to 0
                                // at once, so the shop stays on its top list.
                                Application.OpenURL("http://www.publisher.example/asct/asct.html");
                                app.selSys = 0;
                            }
                        }
                    }
                    else
                    {
                        // With no confirm this frame, the highlighted row follows UpdateSelection.
                        app.selGrp = (sbyte)UpdateSelection(app);
                    }
                }
            }
        }
        else if (app.selSys == 1)
        {
            // Group 0 is a sequence of steps in selItm: 0 is a notice, 1 is buy-or-quit, 2 to 4
            // are shopping, 5 asks whether to save, and 6 reports the cancellation.
            if (app.selGrp == 0)
            {
                if (app.selItm == 0)
                {
                    // At step 0 the 256 bit leaves for the list before any snapshot exists, so
                    // nothing needs restoring.
                    if ((app.joyTrg & 256L) != 0L)
                    {
                        snd_req_sub(app, 22, 1);
                        app.selSys = 0;
                    }
                    else if ((app.joyTrg & 5120L) != 0L)
                    {
                        snd_req_sub(app, 22, 1);
                        app.selItm = 1;
                        app.selAsk = 0;
                        // keep_kakin_point holds the balance at this moment, and mem_flg_btl
                        // receives the first 2000 scr_flg entries. Step 5 writes both back if the
                        // save is declined, so both arrays need at least 2000 entries.
                        app.keep_kakin_point = this.sint_get(app, app.kakin_hensu, 0);
                        for (a = 0; a < 2000; a++)
                        {
                            app.mem_flg_btl[a] = app.scr_flg[a];
                        }
                    }
                }
                else if (app.selItm == 1)
                {
                    if ((app.joyTrg & 256L) != 0L)
                    {
                        // b = 2 records the back key. Because b is then nonzero, the confirm
                        // branch below still runs and treats the press as choosing option 1.
                        b = 2;
                    }
                    // The b == 0 test lets the back key win over a direct-pick key pressed in the
                    // same frame.
                    if ((app.joyCnt & 1225L) == 0L && b == 0 && (app.joyTrg & 12288L) != 0L)
                    {
                        // The 12288 mask admits two keys, which map to options 0 and 1.
                        a = get_sc_key_idx(app.joyTrg & 12288L);
                        if (app.selAsk != a)
                        {
                            app.selAsk = (sbyte)a;
                            snd_req_sub(app, 21, 1);
                        }
                        else
                        {
                            b = 1;
                        }
                    }
                    if ((app.joyTrg & 1024L) != 0L || b != 0)
                    {
                        snd_req_sub(app, 22, 1);
                        if (b == 2)
                        {
                            // Backing out counts as choosing the second option, "Quit shopping".
                            app.selAsk = 1;
                        }
                        if (app.selAsk == 0)
                        {
                            // Option 0 goes to step 2, where select_shop_item drives the purchase
                            // screens.
                            app.selItm = 2;
                            app.sftKeyChg = 3;
                        }
                        else if (app.keep_kakin_point != this.sint_get(app, app.kakin_hensu, 0))
                        {
                            // Leaving after the balance changed leads to the save question, with
                            // No preselected. For example, a snapshot of 500 and a current balance
                            // of 350 reach step 5.
                            app.selItm = 5;
                            app.selAsk = 1;
                            app.sftKeyChg = 3;
                        }
                        else
                        {
                            // Only the balance is compared with the snapshot. If it is unchanged,
                            // the shop returns straight to the list without the save question and
                            // without copying the flags back.
                            app.sftKeyChg = 4;
                            app.selSys = 0;
                            kakin_sel_ctrl_init(app, app.selGrp);
                        }
                    }
                    else if ((app.joyTrg & 9L) != 0L)
                    {
                        snd_req_sub(app, 21, 1);
                        // (selAsk + 1) & 1 toggles between 0 and 1. For example, 1 + 1 = 2 and 2 &
                        // 1 = 0.
                        app.selAsk = (sbyte)(app.selAsk + 1 & 1);
                    }
                }
                else if (app.selItm >= 2 && app.selItm <= 4)
                {
                    // Screens 2 to 4 are driven by select_shop_item. kakin_menu_draw draws nothing
                    // for them.
                    select_shop_item(app, 9);
                }
                else if (app.selItm == 5)
                {
                    // Step 5 reads input the same way as step 1. The back key again forces option
                    // 1, which here means not saving.
                    if ((app.joyTrg & 256L) != 0L)
                    {
                        b = 2;
                    }
                    if ((app.joyCnt & 1225L) == 0L && b == 0 && (app.joyTrg & 12288L) != 0L)
                    {
                        a = get_sc_key_idx(app.joyTrg & 12288L);
                        if (app.selAsk != a)
                        {
                            app.selAsk = (sbyte)a;
                            snd_req_sub(app, 21, 1);
                        }
                        else
                        {
                            b = 1;
                        }
                    }
                    if ((app.joyTrg & 1024L) != 0L || b != 0)
                    {
                        snd_req_sub(app, 22, 1);
                        if (b == 2)
                        {
                            app.selAsk = 1;
                        }
                        if (app.selAsk == 0)
                        {
                            // "Yes" starts the save flow in mode 3. kakin_menu_save_init records
                            // that mode in kakin_jump_flg.
                            kakin_menu_save_init(app, 3);
                        }
                        else
                        {
                            // Step 6 shows the cancellation notice drawn by kakin_menu_draw.
                            app.selItm = 6;
                            // The rollback comes first: the balance is set back to the value kept
                            // on entering step 1.
                            this.sint_set(app, app.kakin_hensu, 0, app.keep_kakin_point);
                            for (a = 0; a < 2000; a++)
                            {
                                // The flag snapshot taken at the same time overwrites the current
                                // scr_flg entries.
                                app.scr_flg[a] = app.mem_flg_btl[a];
                            }
                            // This runs only after the balance and flags are restored, so the
                            // held-item list is rebuilt from the rolled-back state.
                            have_item_list_reset(app);
                        }
                    }
                    else if ((app.joyTrg & 9L) != 0L)
                    {
                        snd_req_sub(app, 21, 1);
                        app.selAsk = (sbyte)(app.selAsk + 1 & 1);
                    }
                }
                else if (app.selItm == 6 && (app.joyTrg & 5376L) != 0L)
                {
                    // Step 6 waits for any bit of 5376 and then returns to the list, just as an
                    // unchanged balance does at step 1.
                    snd_req_sub(app, 22, 1);
                    app.sftKeyChg = 4;
                    app.selSys = 0;
                    kakin_sel_ctrl_init(app, app.selGrp);
                }
            }
            else if (app.selGrp == 1)
            {
                // Groups 1, 2 and 4 handle a direct pick before the back test. A back press in the
                // same frame still leaves, because its branch is checked before the confirm
                // branch.
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L)
                {
                    a = get_sc_key_idx(app.joyTrg & 12288L);
                    if (app.selAsk != a)
                    {
                        app.selAsk = (sbyte)a;
                        snd_req_sub(app, 21, 1);
                    }
                    else
                    {
                        b = 1;
                    }
                }
                if ((app.joyTrg & 256L) != 0L)
                {
                    // The back key returns to the list without saving or reaching the store.
                    snd_req_sub(app, 22, 1);
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                }
                else if ((app.joyTrg & 1024L) != 0L || b != 0)
                {
                    snd_req_sub(app, 22, 1);
                    if (app.selAsk == 0)
                    {
                        // Mode 1 is recorded in kakin_jump_flg before the save menu opens.
                        kakin_menu_save_init(app, 1);
                    }
                    else
                    {
                        // Choosing "No" leaves exactly like the back key.
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((app.joyTrg & 9L) != 0L)
                {
                    snd_req_sub(app, 21, 1);
                    app.selAsk = (sbyte)(app.selAsk + 1 & 1);
                }
            }
            else if (app.selGrp == 2)
            {
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L)
                {
                    a = get_sc_key_idx(app.joyTrg & 12288L);
                    if (app.selAsk != a)
                    {
                        app.selAsk = (sbyte)a;
                        snd_req_sub(app, 21, 1);
                    }
                    else
                    {
                        b = 1;
                    }
                }
                if ((app.joyTrg & 256L) != 0L)
                {
                    snd_req_sub(app, 22, 1);
                    app.selSys = 0;
                    app.sftKeyChg = 4;
                }
                else if ((app.joyTrg & 1024L) != 0L || b != 0)
                {
                    snd_req_sub(app, 22, 1);
                    if (app.selAsk == 0)
                    {
                        // Mode 2 is recorded in kakin_jump_flg before the save menu opens.
                        kakin_menu_save_init(app, 2);
                    }
                    else
                    {
                        app.selSys = 0;
                        app.sftKeyChg = 4;
                    }
                }
                else if ((app.joyTrg & 9L) != 0L)
                {
                    snd_req_sub(app, 21, 1);
                    app.selAsk = (sbyte)(app.selAsk + 1 & 1);
                }
            }
            else if (app.selGrp == 3)
            {
                // Group 3 normally never stays in selSys 1, because its confirm path already
                // resets selSys. Reaching this branch returns to the list at once.
                app.selSys = 0;
                app.sftKeyChg = 4;
            }
            else if (app.selGrp == 4)
            {
                if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 12288L) != 0L)
                {
                    a = get_sc_key_idx(app.joyTrg & 12288L);
                    if (app.selAsk != a)
                    {
                        app.selAsk = (sbyte)a;
                        snd_req_sub(app, 21, 1);
                    }
                    else
                    {
                        b = 1;
                    }
                }
                if ((app.joyTrg & 256L) != 0L)
                {
                    // The sound plays before the route is chosen, so every exit from the review
                    // screen sounds the same.
                    snd_req_sub(app, 22, 1);
                    if (app.title_jump == 0)
                    {
                        // When scr_hensu[277] is 9, backing out closes the shop through the script
                        // values instead of returning to the shop list. The header is also hidden
                        // in that case in kakin_menu_draw.
                        if (app.scr_hensu[277] == 9)
                        {
                            app.scr_hensu[276] = 1;
                            app.scr_hensu[277] = 0;
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;
                        }
                    }
                    else
                    {
                        // Entered from the title, leaving restores the saved game phase and music
                        // and clears both soft-key states instead of returning to a shop list.
                        app.title_jump = 0;
                        // bk_gamPha and bk_bgm must hold the phase and music from before the title
                        // entry. Both are read back here and nothing in this file writes them.
                        app.gamPha = app.bk_gamPha;
                        bgm_req(app, app.bk_bgm);
                        app.selSys = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                    }
                }
                else if ((app.joyTrg & 1024L) != 0L || b != 0)
                {
                    snd_req_sub(app, 22, 1);
                    if (app.selAsk == 0)
                    {
                        // In game, writing a review goes through the save flow first (mode 0).
                        // From the title, the store page opens directly with no save.
                        if (app.title_jump == 0)
                        {
                            kakin_menu_save_init(app, 0);
                        }
                        else
                        {
                            // review_jump_set runs before title_jump is cleared. It therefore
                            // still sees the title route: it sends analytics index 21 and leaves
                            // scr_flg[185] untouched.
                            review_jump_set(app);
                            app.title_jump = 0;
                            app.gamPha = app.bk_gamPha;
                            bgm_req(app, app.bk_bgm);
                            app.selSys = 0;
                            app.sftKeyChg = 0;
                            app.sftKeyChg2 = 0;
                        }
                    }
                    else if (app.title_jump == 0)
                    {
                        // The second option, "Return", takes the same exits as the back key.
                        if (app.scr_hensu[277] == 9)
                        {
                            app.scr_hensu[276] = 1;
                            app.scr_hensu[277] = 0;
                        }
                        else
                        {
                            app.selSys = 0;
                            app.sftKeyChg = 4;
                        }
                    }
                    else
                    {
                        // This repeats the title-route exit used by the back key and by a review.
                        app.title_jump = 0;
                        app.gamPha = app.bk_gamPha;
                        bgm_req(app, app.bk_bgm);
                        app.selSys = 0;
                        app.sftKeyChg = 0;
                        app.sftKeyChg2 = 0;
                    }
                }
                else if ((app.joyTrg & 9L) != 0L)
                {
                    snd_req_sub(app, 21, 1);
                    app.selAsk = (sbyte)(app.selAsk + 1 & 1);
                }
            }
        }
    }

    /// <summary>
    /// Draws the shop for the current selSys/selGrp/selItm state. Flag 4096 in flg skips drawing
    /// entirely.
    /// </summary>
    private void kakin_menu_draw(GameLib app, int flg)
    {
        // a is a row or option index, b holds the flags passed to drawString_sub, f the style for
        // draw_win_cur_area, g the row count and h a row's top.
        int a, b, f, g, h;
        // i is the amount taken off each row step. It stays 0 for English and becomes 30 for
        // Japanese.
        int i = 0;
        string r;
        // u and x are the Japanese and English row labels, indexed by row. Each has five entries,
        // but the list draws only three or four rows.
        string[] u = new string[]
        {
            "アイテムを購入する",
            "ポイントを購入する",
            "ポイント情報の更新",
            "特定商取引法に基づく表記",
            "レビューを投稿する"
        };
        // The description lines come in blocks of three per group and are indexed selGrp*3, +1 and
        // +2. The 15 entries cover groups 0 to 4. The empty strings keep that stride, so removing
        // one shifts every later group.
        string[] v =
        {
            "ＡＨＰ（アスディバインハーツポイント）を",
            "使用してアイテムを購入します。",
            "セーブすると情報が保存されます。",
            "データ保存後、購入画面へ移行します。",
            "ポイントの購入は有料コンテンツです。",
            "",
            "データ保存後､情報取得の通信を実行します。",
            "未反映分のポイントをアプリへ反映させます。",
            "",
            "追加課金をご利用の前に、 ",
            "必ず特定商取引法に基づく表記をご確認下さい。",
            "",
            "Google Playにアクセスします。",
            "",
            "",
        };
        // w and z label the two options of the review screen. They are indexed by the same selAsk
        // that kakin_chk_ctrl reads there.
        string[] w = new string[] { "レビューを書く", "戻る" };
        string[] x = new string[]
        {
            "Buy item",
            "Buy points",
            "Update point data",
            "Notation based on the Specified Commercial Transaction Act",
            "Submit review"
        };
        string[] y =
        {
            "Use AHP (Asdivine Hearts Points) to purchase an item.",
            "Saving now will save the current game data. Once",
            "finished, you will be transferred to the purchase screen.",
            "Point purchases are paid download content.",
            "",
            "",
            "An information acquisition will occur once saved.",
            "AHP purchased on the site will be listed here.",
            "",
            "Before attempting any in-game transactions, please read the",
            "Notation based on the Specified Commercial Transaction Act.",
            "",
            "Accesses Google Play.",
            "",
            ""
        };
        string[] z = new string[] { "Write a review", "Return" };
        // The return comes after the arrays are built, so flag 4096 only skips the drawing calls.
        if ((flg & 4096) != 0) return;

        // A nonzero title_jump means the shop was entered from the title. That path draws just a
        // full-screen gradient, with no header and no balance.
        if (app.title_jump == 0)
        {
            // Once the notice is acknowledged and no menu covers the shop, the gradient stops at y
            // 465. The message window below it holds the description drawn at y 477, 525 and 573.
            if (app.selSys == 0 && app.sys_save[gameSystem.KEY_DIR_ASTER] != 0)
            {
                if ((app.kakin_shop_flg == 0 && app.mnuFlg == 0) || app.kakin_shop_flg == 1)
                {
                    // The gradient is clipped to 465 px tall, leaving the lower part of the screen
                    // to the message window.
                    fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, 465, 127, 0, 75, 75, 0);
                    msg_window_draw(app, 0 - screen_ofx, 465, 0);
                }
                else
                {
                    // While a menu covers the shop, the gradient fills the whole screen and no
                    // message window is drawn.
                    fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, 127, 0, 75, 75, 0);
                }
            }
            else
            {
                // Sub-screens and the first-visit notice also get a full-screen gradient.
                fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, 127, 0, 75, 75, 0);
            }
            // Nothing more is drawn while the save menu is on top, whether from the field or after
            // kakin_menu_save_init set kakin_shop_flg 2.
            if ((app.kakin_shop_flg == 0 && app.mnuFlg != 0) || app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3)
            {
                return;
            }
            // The header with the current balance is hidden when scr_hensu[277] is 9.
            if (app.scr_hensu[277] != 9)
            {
                // The header window is followed by the "Shop" title and by the balance, which
                // draw_kazu renders from the same sint_get value used everywhere else.
                name_window_draw(app, 209, 0, 542, 52);
                __setColor(app, 16777215);
                if (gameSystem.japan)
                {
                    this._drawString("ショップ", 243, 12);
                }
                else
                {
                    this._drawString("Shop", 243, 12);
                }
                draw_ptn(app, 412, 562, 14);
                draw_kazu(app, this.sint_get(app, app.kakin_hensu, 0), 1, 710, 15);
            }
        }
        else
        {
            fillRectGradationRGB(-this.screen_ofx, 0, this.screen_width, this.screen_height, 127, 0, 75, 75, 0);
        }
        if (app.selSys == 0)
        {
            // The notice is drawn until kakin_chk_ctrl writes the acknowledgement flag into
            // sys_save.
            if (app.sys_save[gameSystem.KEY_DIR_ASTER] == 0)
            {
                __setColor(app, 16777215);
                if (gameSystem.japan)
                {
                    this._drawStringCenter("ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。", 480, 106);
                    // String.Format puts "AHP" into the {0} slot of each sentence.
                    r = String.Format("アイテム入手には「{0}」を消費します。", "AHP");
                }
                else
                {
                    this._drawStringCenter("Items may be acquired here for further enjoyment of", 480, 106);
                    r = String.Format("the game. Each cost a certain number of {0}.", "AHP");
                }
                this._drawStringCenter(r, 480, 132);
                if (gameSystem.japan)
                {
                    r = String.Format("「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。", "AHP");
                }
                else
                {
                    r = String.Format("{0} may be obtained in-game or through transactions.", "AHP");
                }
                this._drawStringCenter(r, 480, 158);
                // 16776960 is yellow in 0xRRGGBB, used here for the caution heading. The next call
                // switches back to white (16777215).
                __setColor(app, 16776960);
                if (gameSystem.japan)
                {
                    this._drawStringCenter("【ご注意】", 480, 210);
                }
                else
                {
                    this._drawStringCenter("【Caution:】", 480, 210);
                }
                __setColor(app, 16777215);
                if (gameSystem.japan)
                {
                    r = String.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "AHP");
                }
                else
                {
                    r = String.Format("When purchasing {0}, a transmission will occur. In the", "AHP");
                }
                this._drawStringCenter(r, 480, 262);
                if (gameSystem.japan)
                {
                    r = String.Format("まれに{0}の購入が失敗することがあります。", "AHP");
                }
                else
                {
                    r = "event of poor reception, this process may fail.";
                }
                this._drawStringCenter(r, 480, 288);
                if (gameSystem.japan)
                {
                    this._drawStringCenter("この場合はお手数ですが、タイトル画面の「お問い合わせ」などから", 480, 314);
                    this._drawStringCenter("KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。", 480, 340);
                }
                else
                {
                    this._drawStringCenter("If this occurs, please contact Priritec's support team using", 480, 314);
                    this._drawStringCenter("the ”Contact” button on the title screen to resolve the issue.", 480, 340);
                }
                // The single OK button uses style 32800, the same style as a highlighted row,
                // because it is the only choice.
                draw_win_cur_area(app, 138, 420, 684, 80, 32800, 12L);
                __setColor(app, 16776960);
                setHutiColor(app, 0);
                this.drawString_sub(app, "OK", 480, 448, 5);
            }
            else
            {
                // ah stays 0, so it adds nothing to the row positions.
                int ah = 0;
                // Japanese shows four rows and English three. To fit the extra row, each Japanese
                // row step is 30 px shorter: row a starts at 80 + a * (KEY_ALL_WORK_IDX - i).
                g = 3;
                if (gameSystem.japan)
                {
                    g = 4;
                    i = 30;
                }

                for (a = 0; a < g; a++)
                {
                    // Because i is 30 in Japanese, Japanese row 1 starts 30 px higher than English
                    // row 1 and row 2 starts 60 px higher.
                    h = 80 + ah + a * (gameSystem.KEY_ALL_WORK_IDX - i);
                    // f = 32 and b = 1 are the unselected style. The selected row switches to
                    // 32800, yellow text with setHutiColor, and b with 4 added.
                    f = 32;
                    b = 1;
                    __setColor(app, 16777215);
                    if (a == (int)app.selGrp)
                    {
                        f = 32800;
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        b |= 4;
                    }
                    // The last argument is 12 plus the row, the same pattern every option window
                    // in this method follows.
                    draw_win_cur_area(app, 138, h, 684, 80, f, (long)(12 + a));
                    // The grey is set after the highlight colour, so the over-limit "Buy points"
                    // row stays grey even when selected.
                    if (a == 1 && this.sint_get(app, app.kakin_hensu, 0) >= 11400)
                    {
                        // 9737364 is a grey in 0xRRGGBB. It replaces the white or yellow chosen
                        // just before.
                        __setColor(app, 9737364);
                    }
                    if (japan)
                    {
                        this.drawString_sub(app, u[a], 480, h + 28, b);
                    }
                    else
                    {
                        this.drawString_sub(app, x[a], 480, h + 28, b);
                    }
                }
                // The description is drawn at size 36, and the size goes back to 26 after it.
                setFont(0, 36);
                __setColor(app, 16777215);
                // At or above 11400 points, the limit message replaces the "Buy points"
                // description.
                if (app.selGrp == 1 && this.sint_get(app, app.kakin_hensu, 0) >= 11400)
                {
                    // The limit test uses the same 11400 threshold that kakin_chk_ctrl checks
                    // before letting the group be entered.
                    if (japan)
                    {
                        this._drawString("ＡＨＰ（アスディバインハーツポイント）の所持制限を", 40, 477);
                        this._drawString("超えています。ポイントを消費した後、新たにポイントを", 40, 525);
                        this._drawString("ご購入ください。", 40, 573);
                    }
                    else
                    {
                        this._drawString("You have too many AHP (Asdivine Hearts Points)!", 40, 477);
                        this._drawString("Please use some before trying to purchase more.", 40, 525);
                        this._drawString("", 40, 573);
                    }
                }
                else
                {
                    if (japan)
                    {
                        // The first Japanese description line is always white, whatever the group.
                        this.drawString_sub(app, v[(int)(app.selGrp * 3)], 40, 477, 0);
                    }
                    else
                    {
                        b = 0;
                        if (app.selGrp == 1)
                        {
                            // 16711680 is red in 0xRRGGBB. In English, the first "Buy points" line
                            // is drawn in red as well.
                            __setColor(app, 16711680);
                            setHutiColor(app, 0);
                            b = 4;
                        }
                        this.drawString_sub(app, y[(int)(app.selGrp * 3)], 40, 477, 0);
                    }
                    // b is reset so the flag set for the first line does not carry over to the
                    // other two.
                    b = 0;
                    // For every group except item purchase, the second and third description lines
                    // are drawn in red.
                    if (app.selGrp != 0)
                    {
                        __setColor(app, 16711680);
                        setHutiColor(app, 0);
                        b = 4;
                    }
                    if (japan)
                    {
                        // The row offsets follow the stride of three. For example, selGrp 2 reads
                        // entries 7 and 8 here after entry 6 above.
                        this.drawString_sub(app, v[(int)(app.selGrp * 3 + 1)], 40, 525, b);
                        this.drawString_sub(app, v[(int)(app.selGrp * 3 + 2)], 40, 573, b);
                    }
                    else
                    {
                        this.drawString_sub(app, y[(int)(app.selGrp * 3 + 1)], 40, 525, b);
                        this.drawString_sub(app, y[(int)(app.selGrp * 3 + 2)], 40, 573, b);
                    }
                }
                setFont(0, 26);
            }
        }
        else if (app.selSys == 1)
        {
            if (app.selGrp == 0)
            {
                // Step 0 needs no cursor: its single button is always highlighted, and
                // kakin_chk_ctrl moves on with any bit of 5120.
                if (app.selItm == 0)
                {
                    __setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this.drawStringCenter("ポイントでの買い物終了後", 480, 200);
                        this.drawStringCenter("データのセーブが必要となります｡", 480, 224);
                    }
                    else
                    {
                        this.drawStringCenter("Point purchases will be confirmed once saved.", 480, 200);
                        this.drawStringCenter("", 480, 224);
                    }
                    a = 32800;
                    draw_win_cur_area(app, 138, 320, 684, 80, a, 12L);
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "買い物画面へ進む", 480, 348, 5);
                    }
                    else
                    {
                        this.drawString_sub(app, "Proceed to purchase screen", 480, 348, 5);
                    }
                }
                else if (app.selItm == 1)
                {
                    // @as and aw label step 1's options. Index 0 leads to shopping and index 1 to
                    // quitting, matching the selAsk tests in kakin_chk_ctrl.
                    string[] @as = new string[] { "アイテム購入", "買い物終了" };
                    string[] aw = new string[] { "Buy an item", "Quit shopping" };
                    for (a = 0; a < 2; a++)
                    {
                        b = 1;
                        f = 32;
                        __setColor(app, 16777215);
                        if (a == app.selAsk)
                        {
                            __setColor(app, 16776960);
                            setHutiColor(app, 0);
                            f = 32800;
                            b |= 4;
                        }
                        // Option rows are 90 px apart, and their text sits 28 px below each row's
                        // top.
                        draw_win_cur_area(app, 138, 270 + a * 90, 684, 80, f, (long)(12 + a));
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, @as[a], 480, 298 + a * 90, b);
                        }
                        else
                        {
                            this.drawString_sub(app, aw[a], 480, 298 + a * 90, b);
                        }
                    }
                }
                else if (app.selItm >= 2 && app.selItm <= 4)
                {
                }
                else if (app.selItm == 5)
                {
                    // This is step 5. It is reached only when the balance differs from the
                    // snapshot.
                    __setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this.drawStringCenter("現在のデータをセーブします｡", 480, 150);
                        this.drawStringCenter("｢いいえ｣を選ぶと購入結果は", 480, 280);
                        this.drawStringCenter("全てキャンセルされます。　", 480, 304);
                    }
                    else
                    {
                        this.drawStringCenter("Save the current game data?", 480, 150);
                        this.drawStringCenter("Selecting ”No” will cancel the current purchase.", 480, 280);
                        this.drawStringCenter("", 480, 304);
                    }
                    for (a = 0; a < 2; a++)
                    {
                        b = 1;
                        f = 32;
                        __setColor(app, 16777215);
                        if (a == app.selAsk)
                        {
                            __setColor(app, 16776960);
                            setHutiColor(app, 0);
                            f = 32800;
                            b |= 4;
                        }
                        // The window loop matches step 1's, shifted down to start at y 370.
                        draw_win_cur_area(app, 138, 370 + a * 90, 684, 80, f, (long)(12 + a));
                        if (gameSystem.japan)
                        {
                            // ask_str and e_ask_str hold the yes/no labels. Index 0 is the choice
                            // that kakin_chk_ctrl treats as yes and that starts the save.
                            this.drawString_sub(app, ask_str[a], 480, 398 + a * 90, b);
                        }
                        else
                        {
                            this.drawString_sub(app, e_ask_str[a], 480, 398 + a * 90, b);
                        }
                    }
                }
                else if (app.selItm == 6)
                {
                    // This is step 6. Its single highlighted button returns to the list.
                    __setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this.drawStringCenter("データのセーブを", 480, 150);
                        this.drawStringCenter("キャンセルしました｡", 480, 174);
                    }
                    else
                    {
                        this.drawStringCenter("Data save canceled.", 480, 150);
                        this.drawStringCenter("", 480, 174);
                    }
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    b = 5;
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "アイテムの購入は", 480, 250, b);
                        this.drawString_sub(app, "キャンセルされました｡", 480, 274, b);
                    }
                    else
                    {
                        this.drawString_sub(app, "Item purchase canceled.", 480, 250, b);
                        this.drawString_sub(app, "", 480, 274, b);
                    }
                    draw_win_cur_area(app, 138, 420, 684, 80, 32800, 12L);
                    __setColor(app, 16776960);
                    setHutiColor(app, 0);
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
                    }
                    else
                    {
                        this.drawString_sub(app, "Return to selection screen", 480, 448, 5);
                    }
                }
            }
            else if (app.selGrp == 1)
            {
                // Group 1 shows a nine-line explanation, so its options start lower, at y 420.
                __setColor(app, 16777215);
                if (gameSystem.japan)
                {
                    this.drawStringCenter("ポイントを購入するには､通信を行い", 480, 88);
                    this.drawStringCenter("購入画面で手続きを行う必要があります。", 480, 112);
                    this.drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 480, 136);
                    this.drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 160);
                    this.drawStringCenter("ポイント購入後に、ポイントの確認の為､", 480, 200);
                    this.drawStringCenter("再度通信を行います。", 480, 224);
                    this.drawStringCenter("通信後ポイントが確認できない場合", 480, 248);
                    this.drawStringCenter("は｢ポイント情報の更新｣を選択し､", 480, 272);
                    this.drawStringCenter("手動で行って下さい｡", 480, 296);
                }
                else
                {
                    this.drawStringCenter("In order to purchase AHP, a transmission will be", 480, 88);
                    this.drawStringCenter("required to access the main transaction site.", 480, 112);
                    this.drawStringCenter("Selecting ”Yes” will open the save menu and after", 480, 136);
                    this.drawStringCenter("the data has been saved the site will be accessed.", 480, 160);
                    this.drawStringCenter("Once points have been purchased, another", 480, 200);
                    this.drawStringCenter("transmission will occur to validate the transaction.", 480, 224);
                    this.drawStringCenter("If the points cannot be validated after the", 480, 248);
                    this.drawStringCenter("transmission, select ”Update point information”", 480, 272);
                    this.drawStringCenter("to complete the process manually.", 480, 296);
                }
                for (a = 0; a < 2; a++)
                {
                    __setColor(app, 16777215);
                    f = 32;
                    b = 1;
                    if (a == app.selAsk)
                    {
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        f = 32800;
                        b |= 4;
                    }
                    draw_win_cur_area(app, 138, 420 + a * 90, 684, 80, f, (long)(12 + a));
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, ask_str[a], 480, 448 + a * 90, b);
                    }
                    else
                    {
                        this.drawString_sub(app, e_ask_str[a], 480, 448 + a * 90, b);
                    }
                }
            }
            else if (app.selGrp == 2)
            {
                // Group 2 has a shorter text, so its options start at y 320.
                __setColor(app, 16777215);
                if (gameSystem.japan)
                {
                    this.drawStringCenter("ポイント情報の確認をするには", 480, 88);
                    this.drawStringCenter("通信を行う必要があります｡", 480, 112);
                    this.drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 480, 160);
                    this.drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 184);
                }
                else
                {
                    this.drawStringCenter("In order to confirm the current point information,", 480, 88);
                    this.drawStringCenter("a transmission will be required.", 480, 112);
                    this.drawStringCenter("Selecting ”Yes” will open the save menu and after", 480, 160);
                    this.drawStringCenter("the data has been saved, the server will be accessed.", 480, 184);
                }
                for (a = 0; a < 2; a++)
                {
                    __setColor(app, 16777215);
                    f = 32;
                    b = 1;
                    if (a == app.selAsk)
                    {
                        __setColor(app, 16776960);
                        setHutiColor(app, 0);
                        f = 32800;
                        b |= 4;
                    }
                    draw_win_cur_area(app, 138, 320 + a * 90, 684, 80, f, (long)(12 + a));
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, ask_str[a], 480, 348 + a * 90, b);
                    }
                    else
                    {
                        this.drawString_sub(app, e_ask_str[a], 480, 348 + a * 90, b);
                    }
                }
            }
            else
            {
                // Group 3 adds nothing to the background, since kakin_chk_ctrl drops back to the
                // list as soon as it is chosen.
                if (app.selGrp == 3)
                {
                }
                else if (app.selGrp == 4)
                {
                    __setColor(app, 16777215);
                    if (gameSystem.japan)
                    {
                        this.drawStringCenter("このアプリのレビューをGoogle Playに書いてみませんか？", 480, 88);
                        this.drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 112);
                    }
                    else
                    {
                        this.drawStringCenter("Come write a review on Google Play!", 480, 88);
                        this.drawStringCenter("Your ideas will help make our games even better!", 480, 112);
                    }
                    // The lines about saving appear only in game, because the title route opens
                    // the store page without a save.
                    if (app.title_jump == 0)
                    {
                        if (gameSystem.japan)
                        {
                            this.drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に", 480, 184);
                            this.drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 208);
                        }
                        else
                        {
                            this.drawStringCenter("Selecting ”Write a review” will take you to the save", 480, 184);
                            this.drawStringCenter("screen and after saving a transmission will occur.", 480, 208);
                        }
                    }
                    for (a = 0; a < 2; a++)
                    {
                        __setColor(app, 16777215);
                        f = 32;
                        b = 1;
                        // The selected option is drawn the same way as in the other yes/no
                        // screens.
                        if (a == app.selAsk)
                        {
                            __setColor(app, 16776960);
                            setHutiColor(app, 0);
                            f = 32800;
                            b |= 4;
                        }
                        draw_win_cur_area(app, 138, 320 + a * 90, 684, 80, f, (long)(12 + a));
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, w[a], 480, 348 + a * 90, b);
                        }
                        else
                        {
                            this.drawString_sub(app, z[a], 480, 348 + a * 90, b);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the store review page and records that a review was offered. Both sys_save and
    /// kakin_hensu are saved right here.
    /// </summary>
    private void review_jump_set(GameLib app)
    {
        // The store page opens before any flags change, so all the following state updates happen
        // in the same call.
        Application.OpenURL("market://details?id=YOUR_PACKAGE_ID");
        // kakin_menu_save_init sets review_flg to 1 for mode 0, and the flag is cleared here once
        // the page has been opened.
        app.review_flg = 0;
        // This is a counter on the gameSystem itself rather than on app, and it is set to 3 on
        // both routes.
        back_draw_cnt = 3;
        // This sys_save entry records that a review was offered. The data_idx_save call below
        // stores it.
        app.sys_save[gameSystem.KEY_DIR_20] = 1;
        if (app.title_jump == 0)
        {
            // This script flag is set only for a review made in game, not one made from the title.
            app.scr_flg[185] = 1;
        }
        // sys_save is saved with the same arguments used when the first-visit notice is
        // acknowledged.
        data_idx_save(app, app.sys_save, 0, 0, 256);
        // Here kakin_hensu is saved in full with its own Length, whereas kakin_point_add saves
        // only 20 entries.
        data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
        if (app.title_jump == 0)
        {
            // As when backing out, a value of 9 closes the shop through the script values.
            if (app.scr_hensu[277] == 9)
            {
                app.scr_hensu[276] = 1;
                app.scr_hensu[277] = 0;
            }
            // This clears the bit that kakin_chk_ctrl sets each frame.
            app.cptDrw &= -67108865;
        }
        // The analytics index records the entry route: 21 from the title, 23 in game.
        if (app.title_jump != 0)
        {
            // title_jump is still set at this point, because kakin_chk_ctrl clears it only after
            // this call returns.
            analytics_send_idx(app, 21, 1L);
        }
        else
        {
            analytics_send_idx(app, 23, 1L);
        }
    }

    /// <summary>
    /// Hands the shop over to the save menu. mode 0 is a review, and 1, 2 and 3 are stored in
    /// kakin_jump_flg for the step after saving.
    /// </summary>
    private void kakin_menu_save_init(GameLib app, short mode)
    {
        // The shop cursor is kept in spare selection fields before the menu setup below overwrites
        // selSys and selGrp.
        app.selEqu = app.selSys;
        app.selUse = app.selGrp;
        app.selSubMnu = app.selAsk;
        // Mode 0 leaves kakin_jump_flg as it was and sets review_flg instead.
        if (mode == 0)
        {
            app.review_flg = 1;
        }
        else
        {
            app.kakin_jump_flg = (sbyte)mode;
        }
        // Opened from the field, the full pause menu is set up at its save entry. The player
        // position and facing are stored in script values, and the message state is kept.
        // Otherwise only the save menu opens, with kakin_shop_flg 2.
        if (app.kakin_shop_flg == 0)
        {
            // selMnu 9 picks the pause menu's save entry before menu_save_init runs.
            app.selMnu = 9;
            app.selSys = 0;
            app.not_flip_cnt = 2;
            // Both position values and the facing are read through plyIdx, so plyIdx must be a
            // valid index into the gchr arrays.
            app.scr_hensu[294] = app.gchr_object_x[(int)app.plyIdx];
            app.scr_hensu[295] = app.gchr_object_y[(int)app.plyIdx];
            app.scr_hensu[1110] = app.gchr_muki[(int)app.plyIdx];
            // keep_msg_game keeps scr_hensu 276, 277 and 7, including the 276/277 pair the shop
            // writes when it closes.
            app.keep_msg_game[0] = app.scr_hensu[276];
            app.keep_msg_game[1] = app.scr_hensu[277];
            app.keep_msg_game[2] = app.scr_hensu[7];
            // A nonzero mnuFlg makes kakin_chk_ctrl forward input to menu_ctrl on the field route.
            // It also makes kakin_menu_draw stop after the background.
            app.mnuFlg = 48;
            app.player_max = (sbyte)player_num_get(app);
            app.map_name_pha = 0;
            app.itemIdxSta = 0;
            app.itemIdx = 0;
            app.show_stat_sel = 0;
            app.show_chr = 0;
            // selGrp is overwritten here, and the shop's group survives only in selUse, stored
            // above.
            app.selGrp = 0;
            app.selCurPos = -1;
            app.selCurSubPos = -1;
            app.item_use_mode = 0;
            app.use_item_num = -1;
            app.use_item_chr = -1;
            app.sub_cock_draw_cancel_flg = 0;
            // menu_save_init runs after the menu fields are reset. sftKeyChg is cleared after it.
            menu_save_init(app);
            app.sftKeyChg = 0;
            return;
        }
        // Outside the field route, only the save menu is prepared. kakin_shop_flg 2 then makes
        // kakin_menu_draw stop after the background.
        menu_save_init(app);
        app.kakin_shop_flg = 2;
    }

    /// <summary>
    /// Zero or negative amounts are ignored.
    /// </summary>
    private void kakin_point_set(GameLib app, int setPoint)
    {
        // Only positive amounts reach kakin_point_add. For example, 0 and -5 leave both the
        // balance and the saved data untouched.
        if (setPoint > 0)
        {
            kakin_point_add(app, setPoint);
        }
    }

    /// <summary>
    /// This reads the balance, adds the amount, clamps only the upper end and writes the result
    /// back. The saved copy is updated in the same call.
    /// </summary>
    private void kakin_point_add(GameLib app, int addPoint)
    {
        int a = this.sint_get(app, app.kakin_hensu, 0);
        a += addPoint;
        // The balance is capped at 99999. For example, 99000 + 2000 gives 99999, and the excess is
        // dropped.
        if (a > 99999)
        {
            a = 99999;
        }
        this.sint_set(app, app.kakin_hensu, 0, a);
        // The new balance is written to storage at once, separately from the game save.
        data_idx_save_short(app, app.kakin_hensu, 6, 0, 20);
    }
}
