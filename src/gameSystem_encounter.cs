/*
 * Runs the field-side logic for one map tick and the helpers around it. encounter_chk finds the
 * party's tile and counts the steps just taken, then uses script variables to decide whether a
 * random battle starts. It snapshots those variables around a suspend save, then counts down step
 * timers and applies per-step jewel effects for each party member. map_name_chk arms and
 * map_name_ctrl animates a place-name banner drawn by map_name_draw. Further helpers load map
 * sprites, keep a held-item list (count at scr_hensu[1117], numbers from scr_hensu[1118]), build
 * per-group item lists, roll battle status effects and rank jewels.
 */
using System;

public partial class gameSystem
{
    /// <summary>
    /// Must be called once per field tick after the player has moved and before ply_old_x/ply_old_y
    /// are refreshed, because the step count comes from the difference between the two positions.
    /// Nothing here runs while a message wait or character movement is active, apart from the
    /// battle-save block.
    /// </summary>
    void encounter_chk(GameLib app)
    {
        int i, j;	// temp
        int flg = 0;		// encounter check flag | 0...ok, 1...no, 2..force
        int is_encounted = 0;		// Is encounted monister !
        int battle_flg = 0;		// 戦闘開始フラグ
        int ply_move_flg = 0;
        int cl_wall_flg = 0;

        int temp, temp2;
        int grp;
        int tempMove;
        int move_cnt = 1;
        // Row 0 keeps the encounter variables as they were on entry and row 1 keeps them after the
        // check, so the save below can write the pre-check values while play goes on with the new
        // ones.
        short[, ] old1 = new short[2, 8];
        sbyte[] old2 = new sbyte[2];

        old1[0, 0] = app.scr_flg[KEY_DIR_16];	// エンカウント値
        old1[0, 1] = app.scr_hensu[310];		// エンカウント固定値
        old1[0, 2] = app.scr_hensu[1106];		// 灯りの解り度数
        old1[0, 3] = app.scr_hensu[1092];		// エンカウントあと歩数消費値
        old1[0, 4] = app.scr_hensu[317];		// モンスターデータ
        old1[0, 5] = app.scr_hensu[1107];		// 灯りの解り度数判定用カウンタ
        old1[0, 6] = app.scr_hensu[1097];		// エンカウントロック
        old1[0, 7] = app.scr_hensu[1098];		// 戦闘後など、エンカウントチェック出来ない時間用
        old2[0] = app.enco_chk_flg;			// エンカウントチェックフラグ
        old2[1] = app.encounter_init_flg;		// エンカウント状態初期化フラグ

        // Only the values 1 and 2 are copied; any other value leaves cl_wall_flg at 0, which lets
        // negative tiles force battles and makes the tile's own group table decide random battles.
        if(app.scr_flg[KEY_DIR_25] == 1){
            cl_wall_flg = 1;
        }else if(app.scr_flg[KEY_DIR_25] == 2){
            cl_wall_flg = 2;
        }
        // Runs on every idle tick, whether or not an encounter check follows.
        if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0){	// もし、メッセージウエイトが0のときはパラダイス状態を解除
            Update_Counter(app, 1097, 1);	// エンカウントロック初期化
        }
        // Setting flg to 1 here blocks the whole encounter block below for this tick, so no steps
        // are counted and move_cnt stays 1.
        if(app.scr_hensu[299] == 14){
            if(app.scr_hensu[KEY_DIR_11] < 135 || app.scr_hensu[KEY_DIR_11] >= 155){	// KEY_DIR_11が、１３５未満または、１５５以上のとき
                flg = 1;
            }
        }
        int tempday = 0;
        if(tempday == 9999){
            // 暫定日付変更の為  2004-10-28
            tempday = 1;
        }else{
            tempday = 0;
        }
        // All five conditions must hold: not blocked, no message wait, no character moving, and
        // the map has enemies (map_emy_flg nonzero).
        if(flg == 0 && app.scr_msg_wait == 0 && app.chr_mov_flg == 0 && app.map_emy_flg != 0 && tempday == 0){
            // ＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊
            // エンカウントチェック可能
            // ＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊＊
            if(app.ply_old_x != app.gchr_x[app.plyIdx] || app.ply_old_y != app.gchr_y[app.plyIdx]){
                // Any change in either pixel coordinate counts as movement and switches on the
                // step arithmetic below; without it each tick counts as one step.
                ply_move_flg = 1;
            }
            app.enco_chk_flg = 1;		// エンカウントチェックフラグＯＮ
            // Any non-negative index sets is_encounted to 1, which skips both tile branches, so no
            // random battle can start on this tick.
            i = gctrl_chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);	// ブロックに当たったキャラクター（メインキャラ以外）を調べる

            if(i >= 0){		// 当たったキャラがイベントで戦闘に入っているならば
                is_encounted = 1;
            }
            if(is_encounted == 0){		// まだ戦闘に入っていないならば
                // Pixel position divided by the cell size gives the tile; map_emy_data is indexed
                // [x][y].
                i = app.gchr_x[app.plyIdx] / app.map_cel_size;
                j = app.gchr_y[app.plyIdx] / app.map_cel_size;
				// A negative tile value marks a forced-battle cell, unless a cl_wall_flg mode is
				// active. This path only counts steps and never sets battle_flg itself.
				if( app.map_emy_data[i][j] < 0 && cl_wall_flg == 0 )
				{	// イベント戦闘
					is_encounted = 2;	// 強制戦闘
					tempMove = 1;
					if(ply_move_flg != 0){		// 主人公の当たり判定が前回とずれているならば
						// Each axis moves by displacement / KEY_DIR_3, taken as an absolute value,
						// and an axis that rounds to 0 still counts 1. Example: dx = -2*KEY_DIR_3
						// and dy = 0 gives temp 2 and temp2 1, so tempMove is 3. A diagonal single
						// step counts as 2.
						temp = (app.gchr_x[app.plyIdx] - app.ply_old_x) / KEY_DIR_3;
						if(temp < 0)
						{
                            temp *= -1;
						}
						else if(temp == 0)
						{
							temp = 1;
						}
						temp2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / KEY_DIR_3;
						if(temp2 < 0)
						{
                            temp2 *= -1;
						}
						else if(temp2 == 0)
						{
							temp2 = 1;
						}
						tempMove = temp + temp2;
					}

					// The encounter value is raised by the full step count once it is below
					// KEY_DIR_4, with no cap inside the loop, so it can end above KEY_DIR_4.
					// move_cnt equals tempMove on both branches.
					if(app.scr_flg[KEY_DIR_16] < KEY_DIR_4)
					{	// エンカウント値チェック
						move_cnt = 0;
						for(i=0;i<tempMove;i++)
						{
							app.scr_flg[KEY_DIR_16]++;
							move_cnt++;
						}
					}else{
						move_cnt = tempMove;
					}
				}
				if( is_encounted == 0 )
				{	// エンカウントしていないならば
					// Clearing the encounter value on every non-forced tile means it only builds
					// up over consecutive forced-battle tiles.
					app.scr_flg[KEY_DIR_16] = 0;		// エンカウント値
					// While jewel 332 is held, the three countdowns are cleared every tick, so the
					// fixed-value grace period never runs.
					if( chk_jewel_all( app, 332 ) != 0 )
					{
						app.scr_hensu[310] = 0;	// エンカウント固定値
						app.scr_hensu[1106] = 0;	// 灯りの解り度数
						app.scr_hensu[1092] = 0;	// エンカウントあと歩数消費値
					}
					// The fixed value is a grace countdown during which random checks are skipped.
					// It drops by 1 per tick and by one more on a moving tick, never below 0.
					// Example: 1 on a moving tick becomes 0 and the second decrement is skipped.
					if( app.scr_hensu[310] > 0 )
					{	// 固定値が０より大きい場合
						app.scr_hensu[310]--;
						if( ply_move_flg != 0 ){
							if(app.scr_hensu[310] > 0){
								app.scr_hensu[310]--;
							}
						}
					}else if( app.debBtlFlg == 0 )
					{	// 無敵モードじゃないとき
						// From here j is a flag meaning an enemy may appear; it is overwritten
						// with the tile y once that flag has been tested.
						i = 0;
						j = 0;
						tempMove = 1;
						if(ply_move_flg != 0){		// 主人公の当たり判定が前回とずれているならば
							temp = (app.gchr_x[app.plyIdx] - app.ply_old_x) / KEY_DIR_3;
							if(temp < 0)
							{
								temp *= -1;
							}
							else if(temp == 0)
							{
								temp = 1;
							}
							temp2 = (app.gchr_y[app.plyIdx] - app.ply_old_y) / KEY_DIR_3;
							if(temp2 < 0)
							{
								temp2 *= -1;
							}
							else if(temp2 == 0)
							{
								temp2 = 1;
							}
							tempMove = temp + temp2;
						}
						// Per step, j is raised only when the counter at 1106 is exactly 0 at the
						// start of that step. The counter keeps falling to -1 and then stops, so
						// it fires on a single step. Example: 1106 = 2 with 3 steps gives 2→1,
						// 1→0, then j=1 and 0→-1.
						move_cnt = 0;
						for(i=0;i<tempMove;i++)
						{
							move_cnt++;
							if(app.scr_hensu[1106] == 0){
								j = 1;
							}
							if(app.scr_hensu[1106] >= 0)		// 灯りの解り度数
							{
								app.scr_hensu[1106]--;
							}
							// The step budget at 1092 falls by one every step. At 0 or below the
							// encounter state is rebuilt and the loop ends early, but a j already
							// raised on an earlier step still stands.
							app.scr_hensu[1092]--;	// エンカウントあと歩数消費値
							if(app.scr_hensu[1092] <= 0){	//エンカウントあと０歩以下のとき
								encounter_init(app);		// エンカウント初期化（エンカウントやり直し）
								break;
							}
						}
			
						if(j != 0)
						{	// 敵出現が認められた時
							i = app.gchr_x[app.plyIdx] / app.map_cel_size;
							j = app.gchr_y[app.plyIdx] / app.map_cel_size;
							// -1 means no enemy group; each source below may overwrite it, and a
							// negative tile with no cl_wall_flg mode leaves it at -1.
							app.scr_hensu[317] = -1;
							// In mode 1 the group depends on the tile. Cells with x 142–158 and y
							// from KEY_DIR_17 to KEY_DIR_31 use 73; otherwise rows with y 79–151
							// use 71, and all remaining cells use 72.
							if(app.scr_flg[KEY_DIR_25] == 1){
								app.scr_hensu[1107] = 0;
								grp = 72;
								if(i >= 142 && i <= 158 && j >= KEY_DIR_17 && j <= KEY_DIR_31)
								{
									grp = 73;
								}
								else if(j >= 79 && j <= 151)
								{
									grp = 71;
								}
								// The random value modulo the row length picks one entry of the
								// group row as the enemy group number.
								temp = NextRandom(app) % map_monster_group_tbl[grp].Length;
								app.scr_hensu[317] = map_monster_group_tbl[grp][temp];	// EmyGrpNo
							}else if(app.scr_flg[KEY_DIR_25] == 2){
								app.scr_hensu[1107] = 0;
								grp = 74;
								// In mode 2 the group is 74, or 75 while scr_hensu[90] is nonzero,
								// whatever the tile.
								if(app.scr_hensu[90] != 0){
									grp = 75;
								}
								temp = NextRandom(app) % map_monster_group_tbl[grp].Length;
								app.scr_hensu[317] = map_monster_group_tbl[grp][temp];	// EmyGrpNo
							}else if(app.map_emy_data[i][j] >= 0){		// エンカウントデータが０以上
								app.scr_hensu[1107] = 0;
								grp = app.map_emy_data[i][j];
								temp = NextRandom(app) % map_monster_group_tbl[grp].Length;
								app.scr_hensu[317] = map_monster_group_tbl[grp][temp];	// EmyGrpNo
							}
							// While the timer at 1094 is running, monster_lv_chk on the tile's
							// value can cancel the battle. The tile value is passed even when a
							// mode chose the group.
							if(app.scr_hensu[1094] != 0 && monster_lv_chk(app, app.map_emy_data[i][j]) == 0){
								app.scr_hensu[317] = -1;		// EmyGrpNo
							}
							// A nonzero result from the armour check cancels the encounter
							// regardless of how the group was picked.
							if(all_amr_soubi_chk(app, SYS_KEY_BUTTON_ON) != 0){
								app.scr_hensu[317] = -1;		// EmyGrpNo
							}
			
							if(app.scr_hensu[317] >= 0)		// 敵グループ
							{	// EmyGrpNo
								// Starting a battle sets the effect, switches map_effect_mode to
								// 1, plays the sound and resets the move target. battle_flg then
								// drives the save below and stops the 1094 countdown.
								efe_set(app, KEY_DIR_10, KEY_DIR_0, 0, 0, 0);
								app.map_effect_mode = 1;
								battle_flg = 1;
								snd_req_sub(app, KEY_DIR_16, 1);	// エンカウントSE
								ply_next_pos_init(app);		// 移動先情報をプレイヤーの現在座標にリセット
							}
						}
					}
				}
			}
		}

		// The post-check values go into row 1, the entry values are put back, the save runs, then
		// row 1 is restored. The suspend data therefore holds the state from before this tick's
		// encounter, and play continues with the post-check state.
		if( battle_flg != 0 )
		{
			old1[1, 0] = app.scr_flg[KEY_DIR_16];		// エンカウント値
			old1[1, 1] = app.scr_hensu[310];		// エンカウント固定値
			old1[1, 2] = app.scr_hensu[1106];		// 灯りの解り度数
			old1[1, 3] = app.scr_hensu[1092];		// エンカウントあと歩数消費値
			old1[1, 4] = app.scr_hensu[317];		// モンスターデータ
			old1[1, 5] = app.scr_hensu[1107];		// 灯りの解り度数判定用カウンタ
			old1[1, 6] = app.scr_hensu[1097];		// エンカウントロック
			old1[1, 7] = app.scr_hensu[1098];		// 戦闘後など、エンカウントチェック出来ない時間用
				
			// scr_flg holds sbyte values, so the short snapshot is narrowed back on restore.
			app.scr_flg[KEY_DIR_16] = (sbyte)old1[0, 0];	// エンカウント値
			app.scr_hensu[310] = old1[0, 1];		// エンカウント固定値
			app.scr_hensu[1106] = old1[0, 2];		// 灯りの解り度数
			app.scr_hensu[1092] = old1[0, 3];		// エンカウントあと歩数消費値
			app.scr_hensu[317] = old1[0, 4];		// モンスターデータ
			app.scr_hensu[1107] = old1[0, 5];		// 灯りの解り度数判定用カウンタ
			app.scr_hensu[1097] = old1[0, 6];		// エンカウントロック
			app.scr_hensu[1098] = old1[0, 7];		// 戦闘後など、エンカウントチェック出来ない時間用
	
			// The save runs only while scr_hensu[261] is 0; the snapshot swap happens either way
			// and leaves the live values unchanged.
			if(app.scr_hensu[261] == 0)
			{
				game_save(app, now_get_game_time(app), 3);	// 3回の中断データへの保存とする
			}

			app.scr_flg[KEY_DIR_16] = (sbyte)old1[1, 0];	// エンカウント値
			app.scr_hensu[310] = old1[1, 1];		// エンカウント固定値
			app.scr_hensu[1106] = old1[1, 2];		// 灯りの解り度数
			app.scr_hensu[1092] = old1[1, 3];		// エンカウントあと歩数消費値
			app.scr_hensu[317] = old1[1, 4];		// モンスターデータ
			app.scr_hensu[1107] = old1[1, 5];		// 灯りの解り度数判定用カウンタ
			app.scr_hensu[1097] = old1[1, 6];		// エンカウントロック
			app.scr_hensu[1098] = old1[1, 7];		// 戦闘後など、エンカウントチェック出来ない時間用
		}
		if(app.scr_msg_wait == 0 && app.chr_mov_flg == 0){	// メッセージウエイト中じゃないとき
			// The timer at 1094 falls by this tick's step count (1 unless steps were counted
			// above). At 0 it is clamped, the encounter state is rebuilt and eat data 70 is set.
			// Example: 3 minus two steps leaves 1, and the next single step ends it.
			if(app.scr_hensu[1094] > 0 && battle_flg == 0){
				app.scr_hensu[1094] -= (short)move_cnt;
				if(app.scr_hensu[1094] <= 0){
					app.scr_hensu[1094] = 0;
					encounter_init(app);		// エンカウント初期化（エンカウントやり直し）
					set_eat_data(app, 0, 70);	// 食事データ設定
				}
			}
			// 装備品の体力と魔力の回復設定
			for(i=0;i<5;i++)	// 5人中の装備品
			{
				// scr_hensu[269+i] holds the character in party slot i; a negative value marks an
				// empty slot and is skipped.
				int cur = app.scr_hensu[269 + i];
				if(cur >= 0)
				{
					// While the value at 770+cur plus one is below 999, the two-slot counter at
					// 778+cur*2 falls by one per tick. Each tick it stays positive adds 1 to the
					// long at 808+cur*3. When it reaches 0 it is set back to 1 without an add.
					// Example: 3 gives two adds (3→2, 2→1), then 1→0→1 gives none.
					if(chk_jewel_set(app, cur, 324, 0) != 0)
					{
						if(app.scr_hensu[770 + cur] + 1 < 999)
						{
							sint_add(app, app.scr_hensu, 778 + cur * 2, -1);	// MoveCntWk[]
							if(sint_get(app, app.scr_hensu, 778 + cur * 2) <= 0)	// MoveCntWk[]
							{
								sint_set(app, app.scr_hensu, 778 + cur * 2,  1);	// MoveCntWk[]
							}
							else
							{
								slong_add(app, app.scr_hensu, 808 + cur * 3, 1);      // 歩数経験値
								if(slong_get(app, app.scr_hensu, 808 + cur * 3) > 9999999999L)
								{
									slong_set(app, app.scr_hensu, 808 + cur * 3, 9999999999L);
								}
							}
						}
					}
					// With jewel 320, the two-slot value at 394+cur*2 rises by 1 per tick until it
					// reaches character parameter 8.
					if(chk_jewel_set(app, cur, 320, 0) != 0)
						if(sint_get(app, app.scr_hensu, 394 + cur * 2) < chr_para_get(app, cur, 8))	// plyMP_UP[]
							sint_add(app, app.scr_hensu, 394 + cur * 2, 1);     // plyMP_UP[]

					// With jewel 321, the value at 426+cur rises by 1 per tick up to the sum of
					// the values at 434+cur, 578+cur and 762+cur.
					if(chk_jewel_set(app, cur, 321, 0) != 0 && app.scr_hensu[426 + cur] < app.scr_hensu[434 + cur] + app.scr_hensu[578 + cur] + app.scr_hensu[762 + cur])
						++app.scr_hensu[426 + cur];
				}
			}
		}
    }

    void map_name_chk(GameLib app, int idx){
        // A banner is armed only when the index changes and no cancel is pending. A repeated index
        // or a pending cancel clears the banner, stores the index and consumes the cancel.
        if(app.map_name_idx != idx && app.map_name_cancel == 0){
            app.map_name_idx = idx;
            // Phase 1 starts off-centre at x 79 with a counter of 48, a black colour and alpha 0;
            // maps rejected by world_map_chk get no banner.
            if(world_map_chk(idx) > 0){
                app.map_name_pos_x = 480;
                app.map_name_pos_x2 = 0;	//no use
                app.map_disp_col = 0x000000;
                app.map_disp_col_time = 0;
                app.map_name_x = 79;
                app.map_name_y = 226;
                app.map_name_pha = 1;
                app.map_name_cnt = 48;
                app.map_name_alpha = 0;
            }else{
                app.map_name_pha = 0;
            }
        }else{
            app.map_name_pha = 0;
            app.map_name_idx = idx;
            app.map_name_cancel = 0;
        }
    }

    /// <summary>
    /// Advances the banner by one frame and draws it. Phase 1 slides in and fades up, phase 2
    /// holds, phase 3 slides out and fades, and phase 0 means idle. It only runs while a phase is
    /// active and eveChrCnt is positive.
    /// </summary>
    void map_name_ctrl(GameLib app){
        int work;
        int r, g, b;

        if(app.map_name_pha != 0 && app.eveChrCnt > 0){
            // Each positive value of scr_flg[74] swallows one whole frame, delaying the banner
            // without changing its phase.
            if(app.scr_flg[74] > 0){	// 再登場時における地名を出さなくする
                app.scr_flg[74]--;
                return;
            }
            if(app.map_name_pha == 1){
                // Phase 1 takes 15 frames: the counter goes 48→33 and colour time goes 0→15. x
                // rises by 30 per frame and clamps at map_name_pos_x. The grey level is 18 times
                // the colour time, at most 18*14 = 252, so it fits one byte per channel.
                if(app.map_name_cnt < 34){
                    app.map_name_x = app.map_name_pos_x;
                    app.map_name_pha = 2;
                    app.map_disp_col = 0xFFFFFF;
                    app.map_disp_col_time = 14;
                    app.map_name_alpha = 100;
                }else{
                    app.map_name_x += 30;
                    if(app.map_name_x > app.map_name_pos_x){
                        app.map_name_x = app.map_name_pos_x;
                    }
                    app.map_name_cnt--;

                    work = 18 * app.map_disp_col_time;
                    b = g = r = work;
                    app.map_disp_col = (r << 16) | (g << 8) | b;
                    app.map_disp_col_time++;

                    app.map_name_alpha += 10;
                    if(app.map_name_alpha > 100){
                        app.map_name_alpha = 100;
                    }
                }
            }else if(app.map_name_pha == 2){
                // Phase 2 holds for 20 frames, counting 33 down to 13, then hands over to phase 3.
                if(app.map_name_cnt < 14){
                    app.map_name_pha = 3;
                }else{
                    app.map_name_cnt--;
                }
            }else if(app.map_name_pha == 3){
                // Phase 3 moves x left by 30 and lowers the colour time from 14 to 0 over 14
                // frames. Alpha falls 10 per frame once the counter is below 10. The banner ends
                // when the counter goes negative.
                if(app.map_name_cnt < 0){
                    app.map_name_pha = 0;
                    app.map_disp_col = 0;
                }else{
                    app.map_name_x -= 30;
                    app.map_name_cnt--;
                    work = 18 * app.map_disp_col_time;
                    b = g = r = work;
                    app.map_disp_col = (r << 16) | (g << 8) | b;
                    app.map_disp_col_time--;

                    if(app.map_name_cnt < 10){
                        app.map_name_alpha -= 100/10;
                        if(app.map_name_alpha < 0){
                            app.map_name_alpha = 0;
                        }
                    }
                }
            }

            if(app.map_name_pha != 0){
                map_name_draw(app, app.map_name_idx, app.map_name_x, 0, app.map_name_y);
                // Setting the rewrite flag makes the map redraw after each visible banner frame.
                app.map_rewrite_flg = 1;
            }
        }
    }

    /// <summary>
    /// Draws four lines, each 2 pixels high and split into two halves of width x&gt;&gt;1 on either
    /// side of x=480. White lines sit at y and y+36, black ones at y+2 and y+38. Alpha percent
    /// becomes the top colour byte, e.g. 50 gives 255*50/100 = 127.
    /// </summary>
    void map_name_draw(GameLib app, int idx, int x, int x2, int y){
        int i, u;

        __setColor(app, 0xFFFFFF);
        fillRectRGB(480 - (x>>1), y, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0xFFFFFF, 0, 1);
        fillRectRGB(480         , y, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0xFFFFFF, 0, 1);
        fillRectRGB(480 - (x>>1), y + 32 + 4, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0xFFFFFF, 0, 1);
        fillRectRGB(480         , y + 32 + 4, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0xFFFFFF, 0, 1);

        __setColor(app, 0x000000);
        fillRectRGB(480 - (x>>1), y + 2, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0x000000, 0, 1);
        fillRectRGB(480         , y + 2, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0x000000, 0, 1);
        fillRectRGB(480 - (x>>1), y + 32 + 2 + 4, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0x000000, 0, 1);
        fillRectRGB(480         , y + 32 + 2 + 4, x>>1, 2, (255*app.map_name_alpha/100 & 255)<<24 | 0x000000, 0, 1);

        // Text is drawn only while the counter is at least 1, so it disappears on the last fade
        // frames.
        if(app.map_name_cnt >= 1){
            __setColor(app, app.map_disp_col);
            setHutiColor(app, 0);
            // English names always use the spread drawing; Japanese names use it only while the
            // colour time is below 14.
            if(app.map_disp_col_time < 14 || japan == false){
                int len;
                int str_len;
                string col3;

                if(japan){
                    len     = 24;
                    str_len = map_str[idx].Length;
                }else{
                    len     = 14;
                    str_len = e_map_str[idx].Length;
                }
                // Characters are drawn in pairs from both ends. Character n lands at 480 + (n*len
                // - (str_len-1)*len/2)*u/14, so at u=14 the name is evenly spaced and centred, and
                // a smaller u squeezes it toward the centre. Example: len 24 and 4 characters give
                // offsets -36, -12, 12, 36, halved at u=7.
                for(i=0;i<str_len>>1;i++){
                    u = (app.map_disp_col_time);

                    if(japan){
                        col3 = map_str[idx].Substring(i, 1);
                    }else{
                        col3 = e_map_str[idx].Substring(i, 1);
                    }
                    drawString_sub(app, col3, 480 + (i*len-(str_len-1)*(len/2))*u/14, 230, 0x05);

                    if(japan){
                        col3 = map_str[idx].Substring(str_len-i-1, 1);
                    }else{
                        col3 = e_map_str[idx].Substring(str_len-i-1, 1);
                    }
                    drawString_sub(app, col3, 480 + ((str_len-i-1)*len-(str_len-1)*(len/2))*u/14, 230, 0x05);
                }
                // With an odd length the middle character is never reached by the pair loop, so it
                // is drawn alone at the centre.
                if((str_len & 1) != 0)
                {
                    if(japan){
                        col3 = map_str[idx].Substring(str_len>>1, 1);
                    }else{
                        col3 = e_map_str[idx].Substring(str_len>>1, 1);
                    }
                    drawString_sub(app, col3, 480, 230, 0x05);
                }
            }else{
                if(japan){
                    drawString_sub(app, (String)map_str[idx], 480, 230, 0x05);
                }else{
                    drawString_sub(app, (String)e_map_str[idx], 480, 230, 0x05);
                }
            }
        }
    }

    /// <summary>
    /// Releases image slot 0, slot 12 and slots 13–16, which covers the slots filled by the
    /// map_chr_img_set routines.
    /// </summary>
    void map_chr_img_free(GameLib app){
        image_delete(app, 0);
        image_delete(app, 12);
        image_delete(app, 13);
        image_delete(app, 14);
        image_delete(app, 15);
        image_delete(app, 16);
    }

    /// <summary>
    /// Assigns monster sprites without reloading the player and balloon images. Table rows hold
    /// triples (image, placement value, palette), up to six, ending at -1. The k/3&lt;6 test comes
    /// first so the table is not read past six triples. Placements left unassigned keep slot 9999.
    /// </summary>
    void map_chr_img_set2(GameLib app, int map_num){
        int k, i;

        for(k=0;k<6;k++){
            app.map_mon_put_dat[k][0] = 9999;
        }

        // 配置するモンスターの使う画像
        for(k=0;k<3;k++){						// 使うモンスターイメージのセット
            app.map_mon_use_img[k] = 9999;
        }

        // Sprite slots 14–16 are shared by image-and-palette key, where the key is image |
        // (palette+1)<<8 and 0 for palette 120. A fourth distinct key stops the loop, leaving
        // later placements at 9999.
        for(k=0;k/3<6 && map_mon_png_tbl[map_num][k] != -1;k+=3){	// 配置するモンスターのイメージの割り当て
            int char_no     = map_mon_png_tbl[map_num][k+0]+9999;
            int pal_no      = map_mon_png_tbl[map_num][k+2];
            int mov_flg;
            if(pal_no == 120){
                mov_flg = 0;
            }else{
                mov_flg = pal_no + 1;
            }

            for(i=0;i<3;i++){
                if(app.map_mon_use_img[i] == 9999 || app.map_mon_use_img[i] == (map_mon_png_tbl[map_num][k] | (mov_flg<<8))){
                    break;
                }
            }
            if(i < 3)
            {
                if(pal_no != 120)
                {
                    // Images below 16 use the palette image + palette*16; for example image 3 with
                    // palette 2 gives 35. Images 16–28 use a boss palette and fall back to 120 on
                    // -1, and higher images always use 120.
                    if(map_mon_png_tbl[map_num][k] < 16){
                        pal_no = 0 + (char_no-9999) + pal_no*16;
                    }else if(map_mon_png_tbl[map_num][k] < 29){
                        pal_no = bos_pal_num_get(app, map_mon_png_tbl[map_num][k]-16, pal_no);	// ボスパレット番号の取得
                        if(pal_no == -1){
                            pal_no = 120;
                        }
                    }else{
                        pal_no = 120;
                    }
                }

                // Only a new slot loads the image; a reused slot keeps its image, but its size row
                // is rewritten with the same values.
                if(app.map_mon_use_img[i] == 9999){
                    image_ptn_set_name(app, "set", 14+i, null, -1, char_no, pal_no);
                    app.map_mon_use_img[i] = (short)(map_mon_png_tbl[map_num][k] | (mov_flg<<8));
                }

                app.map_mon_put_dat[k/3][0] = (short)(14+i);
                app.map_mon_put_dat[k/3][1] = map_mon_png_tbl[map_num][k+1];

                app.map_mon_pat_tbl[i][0] = 0;
                app.map_mon_pat_tbl[i][1] = 0;
                app.map_mon_pat_tbl[i][2] = (short)get_mon_image_size(char_no-9999, 0);
                app.map_mon_pat_tbl[i][3] = (short)get_mon_image_size(char_no-9999, 1);
                app.map_mon_pat_tbl[i][4] = 0;
                app.map_mon_pat_tbl[i][5] = 0;
            }else{
                break;
            }
        }
    }

    /// <summary>
    /// Loads the player image into slot 0 and the balloon image into slot 12 with palette 120, then
    /// assigns monster slots 14–16 by the same rules as map_chr_img_set2.
    /// </summary>
    void map_chr_img_set(GameLib app, int map_num){
        int k, i;

        image_ptn_set_name_png(app, "set", 0, null, -1, 2, 120);	// プレイヤー
        image_ptn_set_name_png(app, "set1", 12, null, -1, 21, 120);	// フキダシ

        // 配置するモンスターのイメージの初期化
        for(k=0;k<6;k++){
            app.map_mon_put_dat[k][0] = 9999;
        }

        // 配置するモンスターの使う画像
        for(k=0;k<3;k++){						// 使うモンスターイメージのセット
            app.map_mon_use_img[k] = 9999;
        }
        for(k=0;k/3<6 && map_mon_png_tbl[map_num][k] != -1;k+=3){	// 配置するモンスターのイメージの割り当て
            int char_no     = map_mon_png_tbl[map_num][k+0]+9999;
            int pal_no      = map_mon_png_tbl[map_num][k+2];
            int mov_flg;
            if(pal_no == 120){
                mov_flg = 0;
            }else{
                mov_flg = pal_no + 1;
            }

            for(i=0;i<3;i++){
                if(app.map_mon_use_img[i] == 9999 || app.map_mon_use_img[i] == (map_mon_png_tbl[map_num][k] | (mov_flg<<8))){
                    break;
                }
            }
            if(i < 3)
            {
                if(pal_no != 120)
                {
                    if(map_mon_png_tbl[map_num][k] < 16){
                        pal_no = 0 + (char_no-9999) + pal_no*16;
                    }else if(map_mon_png_tbl[map_num][k] < 29){
                        pal_no = bos_pal_num_get(app, map_mon_png_tbl[map_num][k]-16, pal_no);	// ボスパレット番号の取得
                        if(pal_no == -1){
                            pal_no = 120;
                        }
                    }else{
                        pal_no = 120;
                    }
                }

                if(app.map_mon_use_img[i] == 9999){
                    image_ptn_set_name(app, "set", 14+i, null, -1, char_no, pal_no);
                    app.map_mon_use_img[i] = (short)(map_mon_png_tbl[map_num][k] | (mov_flg<<8));
                }

                app.map_mon_put_dat[k/3][0] = (short)(14+i);
                app.map_mon_put_dat[k/3][1] = map_mon_png_tbl[map_num][k+1];

                app.map_mon_pat_tbl[i][0] = 0;
                app.map_mon_pat_tbl[i][1] = 0;
                app.map_mon_pat_tbl[i][2] = (short)get_mon_image_size(char_no-9999, 0);
                app.map_mon_pat_tbl[i][3] = (short)get_mon_image_size(char_no-9999, 1);
                app.map_mon_pat_tbl[i][4] = 0;
                app.map_mon_pat_tbl[i][5] = 0;
            }else{
                break;
            }
        }
    }

    void have_item_list_init(GameLib app){
        int s, t;

        app.scr_hensu[1117] = 0;

        // Rebuilds the held list from scratch. Item s (0–378) is listed when its quantity at
        // scr_flg[590+s] is nonzero and its first data value has a bit in mask 176 set. Key s is
        // stored as 379+s, a numbering that have_item_list_reset relies on.
        for(t=app.scr_hensu[1117]=0,s=0;s<379;s++){
            if(app.scr_flg[s+590] != 0 && (item_dat_tbl[s][0] & 176) != 0){
                app.scr_hensu[1118+t] = (short)s;
                app.scr_hensu[1117]++;
                t++;				// 所持数を＋１
            }
        }
        for(s=0;s<KEY_DIR_MAX;s++){
            if(app.scr_flg[s+530] != 0){
                app.scr_hensu[1118+t] = (short)(s+379);
                app.scr_hensu[1117]++;
                t++;				// 所持数を＋１
            }
        }
    }

    /// <summary>
    /// Linear search of the held list; returns 1 if the number is present and 0 otherwise.
    /// </summary>
    int have_item_list_chk(GameLib app, int item_no){
        int i;
        int f = 0;
        for(i=0;i<app.scr_hensu[1117];i++){
            if(app.scr_hensu[1118+i] == item_no){
                f = 1;	// 見つかった
                break;
            }
        }
        return(f);
    }

    void have_item_list_add(GameLib app, int item_no){
        // The list holds at most 450 entries; an item added at the cap is dropped, and duplicates
        // are not filtered.
        if(app.scr_hensu[1117] < 450){
            int id1 = app.scr_hensu[1117];
            app.scr_hensu[1118 + id1] = (short)item_no;
            app.scr_hensu[1117]++;	// 所持数を＋１
        }
    }

    /// <summary>
    /// Removes held-list entries whose quantity is no longer positive, keeping the order of the
    /// rest. Numbers below 379 read scr_flg[590+n], and higher numbers read key flag
    /// scr_flg[530+n-379].
    /// </summary>
    void have_item_list_reset(GameLib app){
        int i, j, work;

        // 数量が０のアイテムを所持品から削除する
        short[] work_flg = new Int16[450];

        j = 0;
        for(i=0;i<app.scr_hensu[1117];i++){
            if(app.scr_hensu[1118+i] < 379){
                work = app.scr_flg[590 + app.scr_hensu[1118+i]];
            }else{
                work = app.scr_flg[530 + (app.scr_hensu[1118+i]-379)];
            }
            if(work > 0){
                work_flg[j++] = app.scr_hensu[1118+i];
            }
        }
        for(i=0;i<j;i++){
            app.scr_hensu[1118+i] = work_flg[i];
        }
        app.scr_hensu[1117] = (short)j;
    }

    /// <summary>
    /// Fills have_item_list with the owned items of one group and sets have_item_list_max to their
    /// count. Groups 0, 1 and 8 use fixed ranges (0–89, 90–263, 264–378) and require a positive
    /// quantity. Group 4 lists keys numbered from 379. Other groups take the range
    /// item_base_tbl[grp] up to item_base_tbl[grp+1] minus one and accept any nonzero value.
    /// </summary>
    void item_list_make(GameLib app, int item_grp)
    {
        int i;

        app.have_item_list_max = 0;

        if(item_grp == 0){
            // book
            for(i=0;i<90;i++){
                if(app.scr_flg[590 + i] > 0){
                    app.have_item_list[app.have_item_list_max++] = (short)i;
                }
            }
            return;
        }
        if(item_grp == 4){
            // KEY
            for(i=0;i<KEY_DIR_MAX;i++){
                if(app.scr_flg[530 + i] != 0){
                    app.have_item_list[app.have_item_list_max++] = (short)(379+i);
                }
            }
            return;
        }
        if(item_grp == 1){
            // BOTU
            for(i=90;i<264;i++){
                if(app.scr_flg[590 + i] > 0){
                    app.have_item_list[app.have_item_list_max++] = (short)i;
                }
            }
            return;
        }
        if(item_grp == 8){
            // JEWEL
            for(i=264;i<379;i++){
                if(app.scr_flg[590 + i] > 0){
                    app.have_item_list[app.have_item_list_max++] = (short)i;
                }
            }
            return;
        }

        // others
        int base_i  = item_base_tbl[item_grp];
        int max     = item_base_tbl[item_grp + 1];
        for(i=base_i;i<max;i++){
            if(app.scr_flg[590 + i] != 0){
                app.have_item_list[app.have_item_list_max] = (short)i;
                app.have_item_list_max++;
            }
        }
    }

    /// <summary>
    /// rnd is a percent chance, and the value 200 skips every modifier in the first block. The six
    /// status checks each cut rnd by 15% per matching accessory count: 40 with a count of 2 gives
    /// 40 - 40*30/100 = 28. Accessory 328 then removes a quarter (28 becomes 21), and accessory 376
    /// sets the chance to 0.
    /// </summary>
    void btl_status_set(GameLib app, int idx, int status_idx, int rnd){
        // 普通の敵かボスの場合(200は技を出した場合のフラグ)
        if(rnd != 200){
            // Indexes below btl_ply_max are party members; formation type 6 adds 10 points for
            // them before any reduction.
            if(idx < app.btl_ply_max && app.btl_jinkei_type == 6){	 // サークルパターン(プレイヤー全体)
                rnd += 10;	// 10%かかりやすくする（10点UP）
            }

            if(status_idx == 9){
                rnd -= rnd*(ace_soubi_chk(app, idx, 270)*15)/100;	// マヌーサ
            }
            if(status_idx == 11){
                rnd -= rnd*(ace_soubi_chk(app, idx, 271)*15)/100;	// ドルモーア
            }
            if(status_idx == 10){
                rnd -= rnd*(ace_soubi_chk(app, idx, 272)*15)/100;	// ザラキーマ
            }
            if(status_idx == 13){
                rnd -= rnd*(ace_soubi_chk(app, idx, 273)*15)/100;	// ラリホー
            }
            if(status_idx == 12){
                rnd -= rnd*(ace_soubi_chk(app, idx, 274)*15)/100;	// スカラ
            }
            if(status_idx == 16){
                rnd -= rnd*(ace_soubi_chk(app, idx, 275)*15)/100;	// ドデカン
            }

            if(ace_soubi_chk(app, idx, 328) != 0){
                rnd -= rnd/4;	// 標準効力より、２５％減少する。
            }
            if(ace_soubi_chk(app, idx, 376) != 0){
                rnd = 0;
            }

            if( app.leader_kouka == 9 && idx >= app.btl_ply_max ){
                rnd = 0;
            }
        }

        // For enemy targets, unless btl_esc_flg is set or rnd is 200, the chance is replaced by
        // 10, whatever the reductions above gave. The monster flag 0x0100 zeroes it except for
        // enemy numbers 156–161, and enemy 314 is always zeroed.
        if(idx >= app.btl_ply_max){
            // 敵にかける場合のみ機能
            if( !app.btl_esc_flg && rnd != 200 ){
                rnd = 10;
            }

            if( (app.monster_dat_tbl[idx-app.btl_ply_max][21] & 0x0100) != 0 ){
                if( app.btl_emy_no[idx-app.btl_ply_max] < 156 || app.btl_emy_no[idx-app.btl_ply_max] >= 162 ){
                    rnd = 0;
                }
            }

            if( app.btl_emy_no[idx-app.btl_ply_max] == 314 ){
                rnd = 0;
            }
        }

        // Flag bit 16 halves the chance with a shift, so 21 becomes 10.
        if((app.btl_chr_flg2[idx] & 16) != 0){
            // 成功率は１/２
            rnd >>= 1;
        }

        // The roll compares a value from 0–99 with rnd, so any rnd of 100 or more passes,
        // including 200 even after halving. Success sets status bit 1 << status_idx and marks the
        // attack as hit.
        if(NextRandom(app)%100 < rnd){
            btl_stat_flg_set(app, idx, 1 << (status_idx), 0);
            app.attack_hit_flg = true;		// 当たった
        }
    }

    /// <summary>
    /// Maps jewel numbers to ranks by ranges: up to 281 is 0, 282–311 is 1, 312–315 is 2, 316–325
    /// is 3, 326–372 is 4, and anything higher is 5.
    /// </summary>
    int jewel_rank_get(int jew_no){
        if( jew_no <= 281 ){
            return( 0 );
        }else if( jew_no <= 311 ){
            return( 1 );
        }else if( jew_no <= 315 ){
            return( 2 );
        }else if( jew_no <= 325 ){
            return( 3 );
        }else if( jew_no <= 372 ){
            return( 4 );
        }else{
            return( 5 );
        }
    }
}
