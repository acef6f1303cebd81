/*
 * Runs one step of the in-game menu against the shared app state and returns nothing. First it
 * picks the soft-key layout, advances a delayed status-image load and ticks the menu close timer.
 * Then one branch of an else-if chain handles input: using an item (the 128 or 134217728 bits of
 * mnuFlg), using a skill (8192), an open submenu (KEY_DIR_4), cancel, confirm or touch on the main
 * list, or cursor movement. The item and skill branches change per-character entries in
 * app.scr_hensu, show dialogs and end their mode by clearing mnuFlg bits. The last step ORs mnuFlg
 * into cptDrw.
 */
using UnityEngine;
using System;

public partial class gameSystem{
	/// <summary>
	/// Every result goes into fields of app, shared_data or this class. Because the branches form
	/// one else-if chain, a running close timer or an active item or skill mode stops all of the
	/// main-menu input handling below it.
	/// </summary>
	private void menu_ctrl(GameLib app)
	{
		// u has a different meaning in each branch. In the item and skill branches, u = 1 makes a
		// target tap count as a confirm. In the main-menu branch, u = 1 means the press only moved
		// the cursor, so no submenu opens.
		int ki,ko,i,j,k,l,m,n,u = 0;
		
		// The soft-key layout is reset to 3 only when no skill view is shown, the 1048576 menu bit
		// is clear and kakin_shop_flg is 0 or 2. The two checks below then hide the keys (0) for
		// particular sub-states.
		if(app.show_skill_flg == 0 && (app.mnuFlg & 1048576) == 0){
			if(app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2){
				app.sftKeyChg = 3;	
				// selMnu 9 is the last entry of delegate_list (menu_sys_init). The keys are hidden
				// in its selSys 0 phases KEY_DIR_15 and KEY_DIR_16, and while selSys 2 has an
				// effect drawing.
				if((app.selMnu == 9 && app.selSys == 0 && (app.sys_menu_pha == KEY_DIR_15 || app.sys_menu_pha == KEY_DIR_16))
					|| (app.selMnu == 9 && app.selSys == 2 && app.efe_draw_flg != 0)){
					app.sftKeyChg = 0;	
				}
				// selMnu 0 is menu_item_init. Keys are hidden while the value-adjust sequence
				// driven by genFlg runs inside the item submenu.
				if(app.selMnu == 0 && (app.mnuFlg & KEY_DIR_4) != 0 && (app.mnuFlg & 134217728) != 0 && app.genFlg != 0){
					app.sftKeyChg = 0;	
				}
			}
		}
		
		// The flag packs a countdown in the high nibble and a pattern number in the low nibble,
		// each masked by KEY_DIR_3. Each call takes one off the count and loads only when it
		// reaches zero. For example, count 2 with pattern 1 is stored back as count 1, and the
		// next call loads BupPattern01.
		if(menu_stat_img_set_flg != 0){
			ki = (menu_stat_img_set_flg >> 4) & KEY_DIR_3;
			ko = menu_stat_img_set_flg & KEY_DIR_3;
			
			ki--;
			if(ki == 0){
				if(ko == 0){
					image_ptn_set_name_png(app,"set1",4,BupPattern00,785,0,KEY_ALL_WORK_IDX);			
				}
				else if(ko == 1){
					image_ptn_set_name_png(app,"set1",4,BupPattern01,818,1,KEY_ALL_WORK_IDX);	
				}
				else if(ko == 2){
					image_ptn_set_name_png(app,"set1",4,BupPattern02,851,2,KEY_ALL_WORK_IDX);		
				}
				else if(ko == 3){
					image_ptn_set_name_png(app,"set1",4,BupPattern03,885,3,KEY_ALL_WORK_IDX);	
				}
				else if(ko == 4){
					image_ptn_set_name_png(app,"set1",4,BupPattern04,918,4,KEY_ALL_WORK_IDX);	
				}
				// The flag is cleared once the count runs out, even when ko is outside 0..4 and
				// nothing was loaded.
				menu_stat_img_set_flg = 0;
			}
			else{
				// The decremented count is stored back with the pattern kept, so the load waits
				// one more call.
				menu_stat_img_set_flg = (sbyte)(((ki&KEY_DIR_3)<<4) | (ko&KEY_DIR_3)); 
			}
		}
		
		// A negative timer counts up to zero and does nothing else. A positive timer (cancel on
		// the main list sets 5) counts down and closes the menu at zero. While the timer is
		// nonzero, soft keys stay hidden and every input branch below is skipped.
		if(app.menu_act_time != 0){
			app.sftKeyChg = 0;
			if(app.menu_act_time < 0){
				app.menu_act_time++;
			}
			else if(app.menu_act_time > 0){
				app.menu_act_time--;
				// The close clears mnuFlg, the 32 draw bit and scr_hensu[7]. It also removes the
				// 256 trigger bit, so anything reading joyTrg after this call does not see that
				// press again.
				if(app.menu_act_time == 0){			
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					shared_data.key_spr_not_draw = 0;
					app.cptDrw &= ~32;
					app.scr_hensu[7] = 0;
					app.joyTrg &= ~256L;
					app.sftKeyChg = 2;
					
					// There are two exits: the KEY_DIR_1 game phase returns to the field, and
					// btl_jump returns to the battle command list.
					if(app.gamPha == KEY_DIR_1){
						kill_menu_ret_all(app);
						
						app.sftKeyChg2 = 0;
						// When scr_flg[138] is nonzero, the soft-key set after closing is 5
						// instead of 0. The shortcut-save exit below uses the same rule.
						if(app.scr_flg[138] != 0){
							app.sftKeyChg2 = 5;
						}
						
						app.ply_next_pos_wait = 5;
					}
					else if(app.btl_jump != 0){
						kill_menu_ret_all(app);
						
						app.btl_jump = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 6;
						sel_ctrl_init(app,1,app.selBtlBk,6);
						
						app.ply_stat_draw_flg = 1;
						app.sync_time = 80;
						app.ply_stat_draw_flg = 2;
						
						shared_data.key_spr_not_draw = 1;
						shared_data.sys_window_flg |= KEY_DIR_20;
						
						//戦闘メニュー背景画像を削除
						menu_bup_sub_img_del(app);
					}
				}
			}
		}
		else if((app.mnuFlg & 134217856) != 0){
			// The 134217856 mask covers both the 128 and the 134217728 bits that this branch
			// clears on exit. use_item_wait_cnt is set to KEY_DIR_8 when a consumed item runs out.
			// It counts down to KEY_DIR_3, then waits for a 9472 trigger to dismiss the message
			// and leave item use.
			if(app.use_item_wait_cnt != 0){
				if(app.use_item_wait_cnt > KEY_DIR_3){
					app.use_item_wait_cnt --;	
				}
				if(app.use_item_wait_cnt <= KEY_DIR_3 && (app.joyTrg & 9472L) != 0){
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						snd_req_sub(app,KEY_DIR_10,1);
					}
					else {
						snd_req_sub(app,KEY_DIR_10,1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~128;
					efe_all_reset(0,0);
					
					// When the list is now empty, the cursor goes back to the group list (selGrp,
					// 4 entries).
					if(app.have_item_list_max <= 0){
						app.selSys = 0;
						sel_ctrl_init(app,1,app.selGrp,4);
					}
					app.sub_cock_draw_cancel_flg = 0;
					
					app.sftKeyChg2 = 0;
				}
			}
			else if((app.mnuFlg & 134217728) != 0 && app.genFlg != 0){
				// This is the adjustment set up by item type 67. selEqu starts at 10 and acts as a
				// delay down to 0. After that, genCnt steps one per call toward selOpt, and 9999
				// marks the end. For example, with selOpt -3: ten delay calls, then genCnt -1, -2,
				// -3, then 9999 on the next call.
				if(app.selEqu != 9999 && app.selEqu > 0){
					app.selEqu--;	
				}
				if(app.selEqu == 0){
					if(app.genCnt != app.selOpt){
						if(app.selOpt < 0){
							app.genCnt --;
						}
						else if(app.selOpt > 0){
							app.genCnt ++;
						}
					}
					else{
						app.selEqu = 9999;	
					}
				}
				else if(app.selEqu == 9999 && app.genCnt == app.selOpt && (app.joyTrg & 9216L) != 0){
					// genFlg holds the holder number n, which is at least 1 because holder 0 is
					// refused. The slot is KEY_DIR_27 + n - 1. The sum is clamped to 0..100, so 95
					// plus 10 is stored as 100.
					snd_req_sub(app,KEY_DIR_10,1);
					app.scr_hensu[KEY_DIR_27 + app.genFlg-1] += (short)app.genCnt;
					if(app.scr_hensu[KEY_DIR_27 +app.genFlg-1] < 0){
						app.scr_hensu[KEY_DIR_27 +app.genFlg-1] = 0;		
					}
					else if(app.scr_hensu[KEY_DIR_27 +app.genFlg-1] > 100){
						app.scr_hensu[KEY_DIR_27 +app.genFlg-1] = 100;	
					}
					
					app.genFlg = 0;
					
					// The adjust mode is left only when no copies of the item remain. Otherwise
					// mnuFlg keeps 134217728 for the next use.
					if(get_have_item_num(app,app.use_item_num,0) == 0){
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.mnuFlg &= ~134217728;
						efe_all_reset(0,0);
						app.sub_cock_draw_cancel_flg = 0;
						if(app.have_item_list_max <= 0){
							app.selSys = 0;
						}
					}
				}
			}
			else {
				// This is target selection for the item. A tap on a target counts as confirm (u =
				// 1) when it hits the already-selected slot, when item_use_mode is 2, or in touch
				// mode.
				u = 0;
				if((app.joyTrg & 1280L) == 0 && (app.joyTrg & 258048L) != 0){
					// get_sc_key_idx turns the tapped slot's bit from the 258048 range into a slot
					// index.
					ki = get_sc_key_idx(app.joyTrg & 258048L);
					if(app.selUse != ki){
						app.selUse = ki;
						
						if(app.item_use_mode == 2){
							u = 1;
						}
						else{
							//カーソル移動位置初期化
							sel_ctrl_init(app,1,app.selUse,app.player_max);
							//カーソル音
							if(touch_mode == 0){
								snd_req_sub(app,KEY_DIR_9,1);
							}
							else{
								u = 1;
							}
						}
					}
					else{
						u = 1;
					}
				}
				
				// There are three outcomes: select or u applies the item, the 512 key switches
				// max_use_mode, and any other 1792 key cancels item use.
				if((app.joyTrg & 1792L) != 0 || u != 0){
					string ss;
					// ctr_idx is never changed in this block, so the redraw request at its end
					// always runs.
					int ctr_idx = 0;
					int use_max = 1;
					int pha = 0;
					
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || u != 0){
						//複数回まで有効
						if(app.max_use_mode != 0){
							// In max-use mode, the repeat count is read from scr_flg at 590 plus
							// the item id. A stored 0 means the repeat loops run zero times and
							// j_work stays 0.
							use_max = app.scr_flg[590 + app.have_item_list[app.itemIdx]];
						}
						
						// key_ok_set starts at 1 and drops to 0 on any refusal. hit_cnt counts
						// targets changed in the last pass, and j_work counts passes that changed
						// anything. use_flg stops the fallback sound, and wait_flg chooses the
						// message wait when the item runs out.
						int key_ok_set = 1;
						int hit_cnt = 0;
						int wait_flg = 0;
						int use_flg = 0;
						int j_work = 0;

						//使うのを止める設定
						app.joy_wait = 3L;

						//使用可？
						sbyte item_flg = (sbyte)item_dat_tbl[app.have_item_list[app.itemIdx]][0];
						// item_flg comes from column 0 of item_dat_tbl and the type from column 2.
						// In item_use_mode 4 every effect is skipped and only the consume step
						// below can run.
						if(app.item_use_mode != 4){
							// The KEY_DIR_4 bit of the item's flags must be set for any effect.
							// Otherwise "Cannot use" is shown and nothing is consumed.
							if((item_flg & KEY_DIR_4) != 0){
								int item_type = item_dat_tbl[app.have_item_list[app.itemIdx]][2];
								int get_max;
								short inc_val;
								int stat_val;
								// scr_hensu[269 + slot] maps a party slot to a holder number n.
								// The per-holder data is then read at 394 + n*2 through sint_get
								// (HP by the comments), at 426 + n (MP), at 800 + n and at 856 + n
								// (status bits).
								n 	 = app.scr_hensu[269 + app.selUse];
								
								//HP回復系
								if(item_type <= 8){
									// Types up to 8 heal HP by item_heal_hp_add_tbl[type - 1],
									// capped at chr_para_get(n, 8). Types 6 to 8 loop over every
									// party slot instead of only selUse.
									int max_work = 1;
									wait_flg = 1;

									if(item_type >= 6){
										//人数分
										max_work = app.player_max;
									}
									
									// Each pass applies the heal once. In repeat mode, the loop
									// stops at the first pass that healed nobody. For example,
									// with use_max 3 and a target needing one dose: pass 1 heals,
									// pass 2 finds the target full and breaks, so j_work is 1.
									for(i = 0;i < use_max;i++)
									{
										hit_cnt = 0;
										for(j=0;j<max_work;j++)
										{
											if(max_work > 1){
												l = j;
											}
											else{
												l = app.selUse;
											}
											
											//プレーヤーの保持番号
											n 	 = app.scr_hensu[269 + l];
											// Empty slots with a negative holder number are
											// skipped without refusing the item.
											if(n < 0){
												continue;
											}
											
											get_max = chr_para_get(app,n,8);
											
											// A target at zero or already at max clears
											// key_ok_set, but the other targets in the same pass
											// can still be healed.
											if(sint_get(app,app.scr_hensu,394 + n*2) < get_max)
											{
												if(sint_get(app,app.scr_hensu,394 + n*2) > 0){
													inc_val = item_heal_hp_add_tbl[item_type-1]; 
													
													sint_add(app,app.scr_hensu,394 + n*2,inc_val);
													if(sint_get(app,app.scr_hensu,394 + n*2) > get_max){
														sint_set(app,app.scr_hensu,394 + n*2,get_max);
													}
													
													app.cptDrw |= 2;
													
													// pha makes sure the heal sound plays only once,
													// however many targets and passes succeed.
													if(pha == 0){
														snd_req_sub(app,KEY_DIR_4,1);	
														pha = 1;
													}
													
													//使用
													use_flg = 1;
													
													hit_cnt ++;
												}
												else{
													key_ok_set = 0;
												}
											}
											else{
												key_ok_set = 0;
											}
										}
										
										if(hit_cnt != 0){
											j_work ++;
										}
										else if(use_max > 1){
											break;
										}
									}
								
									if(j_work == 0){
										app.dialogFlg = 2;
										if(japan){
											dialog(app,"すでに最大値なので使用できません！");
										}
										else{
											dialog(app,"Already at max!");
										}
									}
								}
								//MP回復系
								else if(item_type <= KEY_DIR_1){
									// Types 9 to KEY_DIR_1 restore MP on the single target n by
									// item_heal_mp_add_tbl[type - 9]. Max MP is the sum of
									// scr_hensu at 434, 578 and 762 plus n. The target's HP value
									// must be above 0.
									wait_flg = 1;
									if(sint_get(app,app.scr_hensu,394 + n*2) > 0)
									{
										for(i = 0;i < use_max;i++)
										{
											hit_cnt = 0;
											
											get_max = (short)(app.scr_hensu[434 + n] + app.scr_hensu[578 + n] + app.scr_hensu[762 + n]);
											if(app.scr_hensu[426 + n] < get_max)
											{
												inc_val = item_heal_mp_add_tbl[item_type-9]; 
												app.scr_hensu[426 + n] += inc_val;
												if(app.scr_hensu[426 + n] > get_max){
													app.scr_hensu[426 + n] = (short)get_max;
												}
												
												app.cptDrw |= 2;
												
												if(pha == 0){
													snd_req_sub(app,KEY_DIR_4,1);	
													pha = 1;
												}
												//使用
												use_flg = 1;
												
												hit_cnt ++;
											}
											else{
												key_ok_set = 0;
											}
										
											if(hit_cnt != 0){
												j_work ++;
											}
											else if(use_max > 1){
												break;
											}
										}
										
										if(j_work == 0){
											app.dialogFlg = 2;
											if(japan){
												dialog(app,"すでに最大値なので使用できません！");
											}
											else{
												dialog(app,"Already at max!");
											}
										}
									}
									else{
										key_ok_set = 0;	
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
									
								}
								//HP・MP回復
								else if(item_type <= KEY_DIR_5){
									// Types from 14 to KEY_DIR_5 restore both HP and MP from the
									// two rows of item_heal_hmp_add_tbl. key_ok_set starts each
									// pass at 2 and loses 1 for each stat already full, so 1 means
									// one stat rose and 0 means neither did.
									wait_flg = 1;
									if(sint_get(app,app.scr_hensu,394 + n*2) > 0)
									{
										for(i = 0;i < use_max;i++)
										{
											hit_cnt = 0;
											key_ok_set = 2;	
											
											get_max = chr_para_get(app,n,8);
											if(sint_get(app,app.scr_hensu,394 + n*2) < get_max)
											{
												inc_val = item_heal_hmp_add_tbl[0][item_type-14]; 
												
												sint_add(app,app.scr_hensu,394 + n*2,inc_val);
												if(sint_get(app,app.scr_hensu,394 + n*2) > get_max){
													sint_set(app,app.scr_hensu,394 + n*2,get_max);
												}
											}
											else{
												key_ok_set --;
											}
											
											get_max = (short)(app.scr_hensu[434 + n] + app.scr_hensu[578 + n] + app.scr_hensu[762 + n]);
											if(app.scr_hensu[426 + n] < get_max)
											{
												inc_val = item_heal_hmp_add_tbl[1][item_type-14]; 
												app.scr_hensu[426 + n] += inc_val;
												if(app.scr_hensu[426 + n] > get_max){
													app.scr_hensu[426 + n] = (short)get_max;
												}
											}
											else{
												key_ok_set --;
											}
											
											// key_ok_set is brought back to 1 so that a pass with
											// one or two successes counts the same way.
											if(key_ok_set != 0){
												key_ok_set = 1;
												
												app.cptDrw |= 2;
												
												if(pha == 0){
													snd_req_sub(app,KEY_DIR_4,1);	
													pha = 1;
												}
												
												use_flg = 1;
												
												hit_cnt ++;
											}
											
											if(hit_cnt != 0){
												j_work ++;
											}
											else if(use_max > 1){
												break;
											}
										}
										
										if(j_work == 0){
											app.dialogFlg = 2;
											if(japan){
												dialog(app,"すでに最大値なので使用できません！");
											}
											else{
												dialog(app,"Already at max!");
											}
										}
									}
									else{
										key_ok_set = 0;	
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								else if(item_type == KEY_DIR_7){
									// KEY_DIR_7 works only when the holder's SYS_KEY_BUTTON_OFF
									// status bit is set, and then clears the 512 bit.
									wait_flg = 1;
									if((app.scr_hensu[856 + n]&SYS_KEY_BUTTON_OFF) != 0){
										app.scr_hensu[856 + n] &= ~512;
										app.cptDrw |= 2;
										snd_req_sub(app,KEY_DIR_10,1);
										use_flg = 1;
									}
									else{
										key_ok_set = 0;
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								else if(item_type == KEY_DIR_8){
									// KEY_DIR_8 works the same way with the
									// SYS_KEY_BUTTON_MOVE_END test and the 1024 bit.
									wait_flg = 1;
									if((app.scr_hensu[856 + n]&SYS_KEY_BUTTON_MOVE_END) != 0){
										app.scr_hensu[856 + n] &= ~1024;
										app.cptDrw |= 2;
										snd_req_sub(app,KEY_DIR_10,1);
										use_flg = 1;
									}
									else{
										key_ok_set = 0;
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								//状態異常回復系
								else if(item_type == KEY_DIR_6){
									// When any status bit in 81408 is set, the AND with 16384
									// keeps only the 16384 bit and clears all the others. wait_flg
									// is not set here, so running out skips the message wait.
									if((app.scr_hensu[856 + n]&81408) != 0){
										int val;
										app.scr_hensu[856 + n] &= (short)(val = 16384);
										app.cptDrw |= 2;
										snd_req_sub(app,KEY_DIR_10,1);
										use_flg = 1;
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"状態異常が回復しました");
										}
										else{
											dialog(app,"Abnormal status cured!");
										}
									}
									else{
										key_ok_set = 0;
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								
								}
								//必殺ゲージ回復系
								else if(item_type >= 58 && item_type <= 60){
									// Types 58 to 60 add item_skill_gage_add_tbl[type - 58] to
									// scr_hensu[800 + n], capped at 900. They need a living target
									// with the gauge below 900.
									wait_flg = 1;

									if(sint_get(app,app.scr_hensu,394 + n*2) > 0){
										if(app.scr_hensu[800 + n] < 900){
											inc_val = item_skill_gage_add_tbl[item_type-58];
											app.scr_hensu[800 + n] += inc_val;
											if(app.scr_hensu[800 + n] > 900){
												app.scr_hensu[800 + n] = 900;
											}
											app.cptDrw |= 2;
											snd_req_sub(app,KEY_DIR_10,1);
											use_flg = 1;
										}
										else{
											key_ok_set = 0;	
										
											app.dialogFlg = 2;
										
											if(japan){
												dialog(app,"すでに最大値なので使用できません！");
											}
											else{
												dialog(app,"Already at max!");
											}	
										}
									}
									else{
										key_ok_set = 0;	
									
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								else if(item_type == 61){
									// Type 61 sets the 16384 bit when it is clear. When the bit is
									// set, it clears it only if fly_down_chk on the holder's
									// battle order returns nonzero. Either way, scr_hensu[832 + n]
									// is reset to 0.
									wait_flg = 1;

									if(sint_get(app,app.scr_hensu,394 + n*2) > 0){
										if((app.scr_hensu[856 + n]&16384) == 0){
											app.scr_hensu[856 + n] |= 16384;
											
											app.scr_hensu[832 + n] = 0;

											app.cptDrw |= 2;
											snd_req_sub(app,KEY_DIR_10,1);
										}
										else if(fly_down_chk(app,btl_narabi_idx_get(app,n)) != 0){
											app.scr_hensu[856 + n] &= ~16384;
											
											app.scr_hensu[832 + n] = 0;

											app.cptDrw |= 2;
											snd_req_sub(app,KEY_DIR_10,1);
										}
										else{
											key_ok_set = 0;	
										
											app.dialogFlg = 2;
										
											if(japan){
												dialog(app,"効果がありませんでした!");
											}
											else{
												dialog(app,"No effect!");
											}
										}
									}
									else{
										key_ok_set = 0;	
									
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません!");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								else if(item_type == KEY_DIR_24){
									// The 300 * 4 step stores 1200 in scr_hensu[1094]. Setting
									// scr_hensu[3] to KEY_DIR_25 and scr_hensu[0] to 1 requests a
									// scene change, and the menu is closed in the same step.
									app.scr_hensu[1095] = 0;
									app.scr_hensu[1094] = 300;
									app.scr_hensu[1094] *= 4;
									snd_req_sub(app,KEY_DIR_10,1);
									use_flg = 1;
									
									app.scr_hensu[3] = KEY_DIR_25;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;

									kill_menu_ret_all(app);
									menu_bup_img_delete(app);
									shared_data.key_spr_not_draw = 0;
								}
								//HP/MP増量・STR等増量
								else if(item_type >= KEY_DIR_17 && item_type < KEY_DIR_24){
									// These are stat raises. The stat index is type - KEY_DIR_17,
									// used for get_stat, stat_add_set and the two name tables. The
									// cap is 99999 for KEY_DIR_17 and 9999 for all other types.
									if(sint_get(app,app.scr_hensu,394 + n*2) > 0){
										int max_para;
										int val2 = 0;
										max_para = 9999;

										if(item_type == KEY_DIR_17){
											max_para = 99999;
										}
										else if(item_type == KEY_DIR_18){
											max_para = 9999;
										}
										
										// KEY_DIR_23 adds 2 to each of the stats 2 to 5 that is
										// below the cap. It ignores use_max, and hit_cnt counts
										// how many stats rose.
										if(item_type == KEY_DIR_23){
											inc_val = 2;
											for(j = 0;j < 4;j++){
												stat_val = (short)get_stat(app,n,2+j,0);
												if(stat_val < max_para){
													stat_add_set(app,n,2+j,inc_val,1);	
													hit_cnt ++;
												}
											}
										
											app.dialogFlg = 2;
											if(hit_cnt == 0){
												key_ok_set = 0;	
												if(japan){
													dialog(app,"すでに最大値なので使用できません！");
												}
												else{
													dialog(app,"Already at max!");
												}
											}
											else{
												snd_req_sub(app,KEY_DIR_10,1);
												use_flg = 1;
												
												app.cptDrw |= 2;
												if(japan){
													ss = string.Format("STR,VIT,INT,SPDが{0}増加しました",inc_val);
												}
												else{
													ss = string.Format("STR, VIT, MND, & SPD increased by {0}!",inc_val);
												}
												dialog(app,ss);
											}
										}
										else{
											string[] str_set = {"最大HP","最大MP","STR","VIT","INT","SPD"};
											string[] str_set2 = {"Max HP","Max MP","STR","VIT","MND","SPD"};

											//使う回数分
											for(i = 0;i < use_max;i++)
											{
												hit_cnt = 0;
												stat_val = get_stat(app,n,item_type-KEY_DIR_17,0);
												if(stat_val < max_para)
												{
													// The gain is 10 to 13 for KEY_DIR_17, 5 to 8 for
													// KEY_DIR_18 and 1 to 3 for other types, given a
													// non-negative NextRandom. val2 sums the gains over
													// all passes, so rolls of 2, 1 and 3 report an
													// increase of 6.
													inc_val = (short)(NextRandom(app)%3+1);
													if(item_type == KEY_DIR_17){
														inc_val = (short)(NextRandom(app)%4+10);
													}
													else if(item_type == KEY_DIR_18){
														inc_val = (short)(NextRandom(app)%4+5);
													}
													stat_add_set(app,n,item_type-KEY_DIR_17,inc_val,1);	
													app.cptDrw |= 2;
													
													if(pha == 0){
														snd_req_sub(app,KEY_DIR_10,1);
														pha = 1;
													}
													
													//使用
													use_flg = 1;

													hit_cnt ++;
													
													val2 += inc_val;
												}
												else{
													key_ok_set = 0;	
												}
												
												if(hit_cnt != 0){
													//続ける？
													j_work ++;
												}
												else if(use_max > 1){
													break;
												}
											}
										
											app.dialogFlg = 2;
											if(j_work == 0){
												if(japan){
													dialog(app,"すでに最大値なので使用できません！");
												}
												else{
													dialog(app,"Already at max!");
												}
											}
											else{
												if(japan){
													ss = string.Format("{0}が{1}増加しました",str_set[item_type-KEY_DIR_17],val2);
												}
												else{
													ss = string.Format("{0} increased by {1}!",str_set2[item_type-KEY_DIR_17],val2);
												}
												dialog(app,ss);
											}
										}
									}
									else{
										key_ok_set = 0;	
									
										app.dialogFlg = 2;
									
										if(japan){
											dialog(app,"使用できません！");
										}
										else{
											dialog(app,"Cannot use!");
										}
									}
								}
								//迷宮脱出
								else if(item_type == KEY_DIR_26){
									// This requests the KEY_DIR_21 scene and closes the menu. When
									// map_escape_tbl has a negative first column for the current
									// map (scr_hensu[260]), scr_hensu[264] is set to 2 if it was
									// 0. In that case, or whenever 264 is nonzero, key_ok_set is 0
									// and the item is kept.
									app.scr_hensu[3] = KEY_DIR_21;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									
									if(map_escape_tbl[(int)app.scr_hensu[260]][0] < 0){
										if(app.scr_hensu[264] == 0){
											app.scr_hensu[264] = 2;
										}
										key_ok_set = 0;
									}

									app.item_use_mode = 0;
									if(app.scr_hensu[264] == 0){
										app.ply_atr_now_eve = -1;
										app.bk_talk_id = -1;
									}
									else{
										key_ok_set = 0;	
									}
									
									kill_menu_ret_all(app);
									menu_bup_img_delete(app);
									shared_data.key_spr_not_draw = 0;
								}
								else if(item_type == KEY_DIR_ANA_ALL3	
									|| item_type == KEY_DIR_ANA_ALL4){
									wait_flg = 1;
									if(app.scr_hensu[800 + n] < 900){
										// Unlike types 58 to 60, this gauge table is indexed by
										// item id minus KEY_DIR_1, and the target's HP is not
										// checked.
										inc_val = item_skill_gage_add_tbl[app.have_item_list[app.itemIdx]-KEY_DIR_1];
										app.scr_hensu[800 + n] += inc_val;
										if(app.scr_hensu[800 + n] > 900){
											app.scr_hensu[800 + n] = 900;
										}
										app.cptDrw |= 2;
										snd_req_sub(app,KEY_DIR_10,1);
										use_flg = 1;
									}
									else{
										key_ok_set = 0;	
										app.dialogFlg = 2;
										if(japan){
											dialog(app,"すでに最大値なので使用できません！");
										}
										else{
											dialog(app,"Already at max!");
										}
									}
								}
								else if(item_type == KEY_DIR_27){
									// i is the number of chests on the current map. k counts the
									// slots (below KEY_DIR_20) in tbox_map_idx_tbl that belong to
									// this map and have their bit set in tbx_bit_data_get. For
									// example, 5 chests with 3 of those bits set leaves 2, which
									// is stored in code_put_work[0] for the message.
									k = 0;
									i = map_item_max_get(app,app.scr_hensu[260]);
									if(i == 0){
										app.scr_hensu[1093] = 10;
									}
									else{
										j = tbx_bit_data_get(app,app.scr_hensu[299]);
										for(l=0;l<KEY_DIR_20;l++)
										{
											if(app.tbox_map_idx_tbl[l] == app.scr_hensu[260]
												&& (j&(1<<l)) != 0)
											{
												k ++;
											}
										}
										
										if((i-k) > 0){
											app.code_put_work[0] = i-k;
											app.scr_hensu[1093] = KEY_DIR_18;
										}
										else{
											app.scr_hensu[1093] = KEY_DIR_8;
										}
									}
									
									app.dialogFlg = 2;
									j = 0;
									if(app.scr_hensu[1093] == KEY_DIR_28){
										key_ok_set = 0;
										if(japan){
											dialog(app,"ここでは使えません！");
										}
										else{
											dialog(app,"Cannot use here!");
										}
									}
									else{	
										if(app.scr_hensu[1093] == KEY_DIR_8){
											j = 3;
										}
										else if(app.scr_hensu[1093] == KEY_DIR_18){
											//未開封宝箱の数
											j = 4;
										}
	
										
										// j stays 0 when scr_hensu[1093] matches neither KEY_DIR_8
										// nor KEY_DIR_18, and then the no-chests message is shown.
										if(j == 0){
											if(japan){
												dialog(app,"ここには､宝箱はありません･･");
											}
											else{
												dialog(app,"There are no treasure chests in the area...");
											}
										}
										else if(j == 3){
											if(japan){
												dialog(app,"ここの宝箱は全て収集済みです！");
											}
											else{
												dialog(app,"All treasure chests in the area have been opened!");
											}
										}
										else if(j == 4){
											app.dialogFlg = 3;
											if(japan){
												ss = string.Format("ここには､開けていない宝箱が{0}個あります！",app.code_put_work[0]);
											}
											else{
												ss = string.Format("There are {0} unopened treasure chests in the area!",app.code_put_work[0]);
											}
											dialog(app,ss);
										}
									}
			
								}
								else if(item_type == 67){
									// Holder 0 is refused. For other holders, selOpt is taken from
									// the pre_item_para_chg_tbl row whose column 0 is the item id,
									// reading column n. When no row matches, selOpt stays 0, so
									// the adjustment ends as soon as its delay is over.
									if(n == 0){
										key_ok_set = 0;
										app.dialogFlg = 2;
										if(japan){
											dialog(app,"主人公には使用できません！");
										}
										else{
											dialog(app,"Cannot use on main character!");
										}
									}
									else{
										app.selEqu = 10;
										app.selOpt = 0;
										app.selOptSta = 0;
										app.genFlg = (sbyte)n;
										app.genCnt = 0;
										for(j=0;j<pre_item_para_chg_tbl.GetLength(0);j++){
											if(pre_item_para_chg_tbl[j,0] == app.have_item_list[app.itemIdx]){
												app.selOpt = pre_item_para_chg_tbl[j,n];
												app.selOptSta = j;
												break;	
											}
										}
									}
								}
							}
							else{
								// Items without the usable bit show "Cannot use" and are not
								// consumed.
								key_ok_set = 0;	
								
								app.dialogFlg = 2;
								
								if(japan){
									dialog(app,"使えません");
								}
								else{
									dialog(app,"Cannot use!");
								}
							}
						}
						else if (app.selUse != 0){
							// In mode 4 no effect runs, and any slot other than 0 blocks the
							// consume step below.
							key_ok_set = 0;	
						}
						
						// This fallback sound covers refusals and effects that do not set use_flg.
						if(use_flg == 0){
							snd_req_sub(app,KEY_DIR_10,1);	
						}
						
						// Consumption needs at least one success. When the KEY_DIR_20 item bit is
						// set without the USER_KEY_BUTTON_MAX bit, "Cannot discard" is shown
						// instead.
						if(key_ok_set != 0 || hit_cnt > 0 || j_work > 0)
						{
							if((item_flg & KEY_DIR_20) == 0 || (item_flg & USER_KEY_BUTTON_MAX) != 0)
							{
								// item_chk receives the number of successful passes through
								// item_chk_cnt. A single-pass item leaves item_chk_cnt unchanged.
								if(j_work > 0){
									app.item_chk_cnt = j_work;
								}
									
								item_chk(app,app.have_item_list[app.itemIdx],0);
								
								// After the list is reset, running out either starts the message
								// wait (healing types) or clears the soft keys. Either way, the
								// drag buttons are rebuilt for the new list length.
								item_reset(app,3,2,0);
								if(get_have_item_num(app,app.use_item_num,0) == 0)
								{
									if(wait_flg != 0){
										app.use_item_wait_cnt = KEY_DIR_8;
									}
									else{
										app.sftKeyChg2 = 0;
									}
									//ボタンリセット
									drag_button_init(0,1,377,100,app.have_item_list_max,3,2,app.itemIdxSta);
								}
							}
							else{
								app.dialogFlg = 2;
								if(japan){
									dialog(app,"捨てられません");
								}
								else{
									dialog(app,"Cannot discard!");
								}
							}
						}
					}
					else if((app.joyTrg & 512L) != 0){
						//カーソル音
						snd_req_sub(app,KEY_DIR_10,1);
						
						// Adding 1 and masking with 1 switches max_use_mode between 0 and 1, and
						// the soft-key label follows the new mode.
						app.max_use_mode = (sbyte)((app.max_use_mode + 1) & 1);
						if(app.max_use_mode == 0){
							app.sftKeyChg2 = KEY_DIR_0;
						}
						else{
							app.sftKeyChg2 = KEY_DIR_1;
						}
					}
					else {
						//カーソル音
						snd_req_sub(app,KEY_DIR_10,1);
						
						// Cancel: with 134217728 clear, item use ends by clearing 128. Otherwise
						// only 134217728 is cleared, so the item list stays open.
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						if((app.mnuFlg & 134217728) == 0){
							app.mnuFlg &= ~128;
							
							app.sftKeyChg2 = 0;
						}
						else{
							app.mnuFlg &= ~134217728;
						}
						efe_all_reset(0,0);
						app.sub_cock_draw_cancel_flg = 0;
					}
					
					if(ctr_idx == 0)
					{
						app.cptDrw |= 2;
					}
				}
				else{
					// When nothing was pressed, the directional input moves the target cursor.
					app.selUse = UpdateSelection(app);
				}		
			}
		}
		else if((app.mnuFlg & 8192) != 0){
			// This is the skill-use branch. Its dismiss wait matches the item branch, but on exit
			// it returns to character selection through show_chr_sel.
			if(app.use_item_wait_cnt != 0){
				if(app.use_item_wait_cnt > KEY_DIR_3){
					app.use_item_wait_cnt --;	
				}
				if(app.use_item_wait_cnt <= KEY_DIR_3 && (app.joyTrg & 9472L) != 0){
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						snd_req_sub(app,KEY_DIR_10,1);
					}
					else {
						snd_req_sub(app,KEY_DIR_10,1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= ~8192;
					efe_all_reset(0,0);
					app.show_chr_sel = 1;
					app.sub_cock_draw_cancel_flg = 0;
				}
			}
			else {
				u = 0;
				if((app.joyTrg & 1280L) == 0 && (app.joyTrg & 258048L) != 0){
					ki = get_sc_key_idx(app.joyTrg & 258048L);
					if(app.selUse != ki){
						app.selUse = ki;
						
						// Only mode 5 rebuilds the target cursor on a tap. In other modes, a tap
						// on a new slot confirms at once.
						if(app.item_use_mode == 5){
							//カーソル移動位置初期化
							sel_ctrl_sub_init(app,1,app.selUse,app.player_max,1,1);
							//カーソル音
							if(touch_mode == 0){
								snd_req_sub(app,KEY_DIR_9,1);
							}
							else{
								u = 1;
							}
						}
						else{
							u = 1;
						}
					}
					else{
						u = 1;
					}
				}
				if((app.joyTrg & 1280L) != 0 || u != 0){
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 || u != 0){
						int skill_idx,kind,eff,level,heal_val,max_hp,get_max1;
						int use_sp = 0;
						app.joy_wait = 3L;
						// have_item_list holds skill ids here. The SP cost comes from
						// ace_shouhi_sp_get for the caster's battle order, and heal_val is based
						// on the caster's scr_hensu at 514, 610 and 952.
						skill_idx = app.have_item_list[app.itemIdx];
						kind 	 = skill_data_tbl[skill_idx][2];
						eff  	 = skill_data_tbl[skill_idx][8];
						level = skill_data_tbl[skill_idx][9];
						use_sp = ace_shouhi_sp_get(app,btl_narabi_idx_get(app,app.use_item_chr),skill_data_tbl[skill_idx][0],skill_idx);
						heal_val = heel_hp_damage_get(app,app.scr_hensu[514 + app.use_item_chr] + app.scr_hensu[610 + app.use_item_chr]+ app.scr_hensu[952 + app.use_item_chr],skill_idx);

						// This sets the range of party slots, from n up to but not including m.
						// Healing kind 6 and the KEY_DIR_8 effect hit selUse alone when column 3
						// is 0, and every slot otherwise; any other skill uses slot 0 only. For
						// example, with player_max 4 and a nonzero column 3, slots 0 to 3 are
						// targeted.
						if(kind == 6 || eff == KEY_DIR_8 || level == KEY_DIR_8){
							//個別
							if(skill_data_tbl[skill_idx][3] == 0){
								n = app.selUse;
								m = n+1;
							}
							//全体
							else{
								n = 0;
								m = app.player_max;
							}
						}
						else{
							n = 0;
							m = 1;
						}
						
						get_max1 = 0;
						
						//対象設定範囲内までループ
						l = n;
						for(;l<m;l++){
							j = app.scr_hensu[269 + l];
							// Per target, only the first matching bit is cleared: 1024 is tried
							// before 512. get_max1 counts the targets that changed.
							if(eff == KEY_DIR_8 || level == KEY_DIR_8){
								if((app.scr_hensu[856 + j]&SYS_KEY_BUTTON_MOVE_END) != 0){
									app.scr_hensu[856 + j] &= ~1024;
									
									get_max1 ++;
								}
								else if((app.scr_hensu[856 + j]&SYS_KEY_BUTTON_OFF) != 0){
									app.scr_hensu[856 + j] &= ~512;
									
									get_max1 ++;
								}
							}
							else{
								if(eff == KEY_DIR_7 || level == KEY_DIR_7){
									if((app.scr_hensu[856 + j]&81408) != 0){
										// As with the item, only the 16384 bit is kept.
										app.scr_hensu[856 + j] &= 16384;
										get_max1 ++;
									}
								}
								else if(eff == 14){
									if((app.scr_hensu[856 + j]&16384) == 0){
										app.scr_hensu[856 + j] |= 16384;
										// This skill sets scr_hensu[832 + j] to 150 when it sets
										// the bit, where the item version stores 0.
										app.scr_hensu[832 + j] = 150;
										get_max1 ++;
									}
									else if(fly_down_chk(app,btl_narabi_idx_get(app,j)) != 0){
										app.scr_hensu[856 + j] &= ~16384;
										app.scr_hensu[832 + j] = 0;
										get_max1 ++;
									}
								}
								else if(eff == 119 || level == 119){
									// An effect or level of 119 changes the scene like the escape
									// item. SP is taken from the caster only when escaping is
									// allowed and scr_hensu[264] is 0. The early return skips the
									// heal, message and cost steps below.
									app.scr_hensu[3] = KEY_DIR_23;
									app.scr_hensu[0] = 1;
									app.map_rewrite_flg = 1;
									app.mnuFlg = 0;
									app.scr_hensu[7] = 0;
									app.sftKeyChg = 0;
									app.sftKeyChg2 = 0;
									app.not_flip_cnt = 2;
									app.item_use_mode = 0;
									
									if(map_escape_tbl[(int)app.scr_hensu[260]][0] < 0){
										if(app.scr_hensu[264] == 0){
											app.scr_hensu[264] = 2;
										}
									}
									else if(app.scr_hensu[264] == 0){
										// The caster is the holder in show_chr's party slot, and
										// its MP is at 426 plus that holder number.
										app.scr_hensu[426 + app.scr_hensu[269 + app.show_chr]] -= (short)use_sp;
										Update_Counter(app,1101,1);
										app.ply_atr_now_eve = -1;
										app.bk_talk_id = -1;
									}
									
									kill_menu_ret_all(app);
									menu_bup_img_delete(app);
									shared_data.key_spr_not_draw = 0;
									snd_req_sub(app,KEY_DIR_10,1);
									return;
								}
							}
							
							// Healing needs kind 6, a positive heal_val and a living target, and
							// excludes the KEY_DIR_7 effect. Max HP is capped at 99999.
							if(kind == 6 && heal_val > 0 && eff != KEY_DIR_7 && level != KEY_DIR_7
								&& sint_get(app,app.scr_hensu,394 + j*2) > 0){
								max_hp = chr_para_get(app,j,8);
								if(max_hp > 99999){
									max_hp = 99999;
								}
								if(skill_data_tbl[skill_idx][8] == 61){ 
									// A column 8 value of 61 switches to a percentage heal that is
									// recomputed per target. For example, max HP 2000 with column
									// 7 at 30 heals 600.
									heal_val = max_hp*skill_data_tbl[skill_idx][7]/100;
								}
								
								if(sint_get(app,app.scr_hensu,394 + j*2) < max_hp)
								{
									sint_add(app,app.scr_hensu,394 + j*2,heal_val);
									if(sint_get(app,app.scr_hensu,394 + j*2) > max_hp)
									{
										sint_set(app,app.scr_hensu,394 + j*2,max_hp);
									}
									get_max1 ++;
								}
							}
						}
						
						app.cptDrw |= 2;
						// With no target changed, status skills show "Cannot use" and the others
						// show "Already at max". No SP is spent.
						if(get_max1 == 0){
							app.dialogFlg = 2;
							
							if(eff == 14 || eff == KEY_DIR_7 || eff == KEY_DIR_8){
								if(japan){
									dialog(app,"使用できません！");
								}
								else{
									dialog(app,"Cannot use!");
								}
							}
							else {
								if(japan){
									dialog(app,"すでに最大値なので使用できません！");
								}
								else{
									dialog(app,"Already at max!");
								}
							}
							snd_req_sub(app,KEY_DIR_10,1);
						}
						else{
							snd_req_sub(app,KEY_DIR_4,1);

							Update_Counter(app,1101,1);

							//回復
							app.use_item_wait_cnt = 0;
							// After SP is spent, MP below the cost starts the dismiss wait, so the
							// next calls enter the wait branch instead of casting again.
							app.scr_hensu[426 + app.scr_hensu[269 + app.show_chr]] -= (short)use_sp;
							if(app.scr_hensu[426 + app.scr_hensu[269 + app.show_chr]] < use_sp){
								app.use_item_wait_cnt = KEY_DIR_8;
							}
						}
					}
					// Cancel is checked after the select handling, so both can act on the same
					// call.
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						snd_req_sub(app,KEY_DIR_10,1);
						
						app.mnuFlg &= ~8192;
						app.show_chr_sel = 1;
						app.item_use_mode = 0;
						efe_all_reset(0,0);
						app.sub_cock_draw_cancel_flg = 0;
					}
					
					app.cptDrw |= 2;
				}
				else{
					app.selUse = UpdateSelection(app);
				}		
			}
		}
		else if((app.mnuFlg & KEY_DIR_4) != 0){
			
			// A submenu is open. menu_exec(app, 0) runs it on each call until it is cancelled.
			app.cptDrw |= 2;
			
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
				// With the USER_KEY_BUTTON_MAX bit set, cancel only clears the 64 bit. In the
				// KEY_DIR_22 phase it also sets battle_flg.
				if((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0){
					snd_req_sub(app,KEY_DIR_10,1);
					app.mnuFlg &= ~64;
					
					if(app.gamPha == KEY_DIR_22){
						app.battle_flg = true;
					}
				}
				else{
					if(app.gamPha == 10){
						app.cptDrw |= 8;
					}

					menu_exec(app,2);
					// menu_ret_snd_cancel_flg skips one return sound and is cleared once used.
					if(menu_ret_snd_cancel_flg == 0)
					{
						snd_req_sub(app,KEY_DIR_10,1);	
					}
					else{
						menu_ret_snd_cancel_flg = 0;
					}
					
					// Only when delegate_idx is 0 after menu_exec(app, 2) does one of the four
					// exits below run.
					if(delegate_idx == 0){
						
						// In the KEY_DIR_22 phase, the whole menu closes back to the battle
						// command list, as the btl_jump timer exit does.
						if(app.gamPha == KEY_DIR_22){
							app.mnuFlg = 0;
							app.map_rewrite_flg = 1;
							app.scr_hensu[7] = 0;
							app.joyTrg &= ~256L;
							
							app.not_flip_cnt = 2;
							
							app.btl_jump = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 6;
							sel_ctrl_init(app,1,app.selBtlBk,6);
							app.ply_stat_draw_flg = 1;
							app.sync_time = 80;
							app.ply_stat_draw_flg = 2;
							
							//戦闘メニュー背景画像を削除
							menu_bup_sub_img_del(app);
						}
						else if(app.kakin_jump_flg != 0 || app.review_flg != 0){		//メニュー途中にｻｲﾄ遷移する場合があるので、ここに飛んでくる

							// The shop cursor is restored from the selections kept in selEqu,
							// selUse and selSubMnu.
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							if(app.kakin_jump_flg == 3){
								app.sftKeyChg = 3;
							}
							app.review_flg = 0;
							app.kakin_jump_flg = 0;	
							app.map_rewrite_flg = 1;
							app.mnuFlg = 0;
							app.cptDrw &= ~32;
							app.scr_hensu[7] = 0;
							app.joyTrg &= ~256L;

							app.selSys = app.selEqu;
							app.selGrp = app.selUse;
							app.selAsk = app.selSubMnu;
							//課金ｼｮｯﾌﾟｶｰｿﾙ設定
							kakin_sel_ctrl_init(app,app.selGrp);
							
						}
						else if(app.scut_save_flg != 0){		//メニューから一発でｾｰﾌﾞ処理
							// The shortcut save closes the menu with the same steps as the close
							// timer's field exit.
							app.scut_save_flg = 0;
							app.map_rewrite_flg = 1;
							app.mnuFlg = 0;
							shared_data.key_spr_not_draw = 0;
							app.cptDrw &= ~32;
							app.scr_hensu[7] = 0;
							app.joyTrg &= ~256L;
							app.sftKeyChg = 2;
							app.sftKeyChg2 = 0;
							if(app.scr_flg[138] != 0){
								app.sftKeyChg2 = 5;
							}
						}
						else{
							// Any other case clears only the 16 bit and stays in the main menu.
							app.mnuFlg &= ~16;
							app.map_rewrite_flg = 1;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
			else{
				menu_exec(app,0);
			}
		}
		else if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
			// Cancel on the main list goes back from character selection to the menu list.
			// Otherwise it starts the 5-step close timer.
			snd_req_sub(app,KEY_DIR_10,1);
			
			if(app.show_chr_sel != 0){
				//主人公選択
				app.show_chr_sel = 0;
				//カーソル移動位置初期化
				sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
				app.sftKeyChg2 = 0;
			}
			else{
				app.menu_act_time = 5;
			}
		}
		else if((app.joyTrg & _KEY_DIR_SELECT) != 0 
			|| ((app.joyTrg & 268431360L) != 0 && app.menu_act_time == 0)){
			
			//クリック部分を選択したか？
			if(app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0)//メニュー位置
			{
				// The tapped menu slot comes from the 4190208 bits. In touch mode u stays 0, so a
				// tap opens the entry at once. With keys, the first tap only moves the cursor and
				// plays its sound.
				ki = get_sc_key_idx(app.joyTrg & 4190208L);
				
				if(app.selMnu != ki){
					app.selMnu = ki;
					//カーソル移動位置初期化
					sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
					if(touch_mode == 0){
						u = 1;
						//カーソル音
						snd_req_sub(app,KEY_DIR_9,1);
					}
				}
			}
			else if(app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0)	//キャラ位置
			{
				// Tapping a character only moves show_chr, and plays the cursor sound when not in
				// touch mode.
				if((app.joyTrg & 258048L) != 0)
				{
					ki = get_sc_key_idx(app.joyTrg & 258048L);
					
					if(app.show_chr != ki){
						app.show_chr = (sbyte)ki;
						if(touch_mode == 0){
							snd_req_sub(app,KEY_DIR_9,1);
							u = 1;
						}
					}
				}
				else if((app.joyTrg & 268173312L) != 0)
				{
					//メニュー選択に変更
					ki = get_sc_key_idx(app.joyTrg & 268173312L)-6;
					
					// Subtracting 6 turns the key index into a selMnu value. Tapping the entry
					// that is already selected sets u, so nothing opens.
					if(app.selMnu != ki){
						app.selMnu = ki;
						//カーソル移動位置初期化
						sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
						//メニュー選択
						app.show_chr_sel = 0;
						if(touch_mode == 0){
							u = 1;
							//カーソル音
							snd_req_sub(app,KEY_DIR_9,1);
						}
					}else{
						u = 1;
					}
					
				}
			}			
			
			//カーソル音以外
			if(u == 0)
			{
				// The order must match the selMnu numbers 0 to 9, which the soft-key checks at the
				// top also depend on.
				Delegate[] delegate_list = {menu_item_init,		//アイテム
											menu_skill_init,	//スキル
											menu_jewel_init,	//宝玉
											menu_memo_init,		//メモ
											menu_kakin_init,	//オマケ
											menu_stat_init,		//ステータス
											menu_soubi_init,	//そうび
											menu_narabi_init,	//ならび
											menu_help_init,		//ヘルプ
											menu_sys_init};		//システム

				i = 0;	
				
				//メインメニュー時
				if(app.show_chr_sel == 0 && app.menu_act_time == 0)
				{
					// When shared_data.crack_flg is nonzero, entry 4 (menu_kakin_init) does not
					// open and gives no sound.
					if(app.selMnu == 4 && shared_data.crack_flg != 0){
						i = 1;	
					}
					if(i == 0){
						//カーソル音
						snd_req_sub(app,KEY_DIR_10,1);
						
						app.cptDrw &= ~8;
						app.mnuFlg |= KEY_DIR_4;
						
						// Every submenu cursor and item-use field is reset before the chosen init
						// runs.
						app.itemIdxSta = 0;
						app.itemIdx = 0;
						app.show_stat_sel = 0;
						app.show_chr = 0;
						app.selGrp = 0;
						app.selSys = 0;
						app.selCurPos = -1;
						app.selCurSubPos = -1;
						app.item_use_mode = 0;
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.selEqu = 0;
						app.selUse = 0;
						app.selSubMnu = 0;
						app.sftKeyChg2 = 0;

						//village bg
						if(app.gamPha == 10)
						{
							app.cptDrw |= 2;
						}
						
						// When selMnu is outside 0..9, the press works on the two-way selAsk
						// choice instead. Select on choice 0 sets scr_hensu[6] to 1, and a 9 bit
						// in joyCnt switches the choice.
						if(app.selMnu >= 0 && app.selMnu < 10)
						{
							delegate_list[app.selMnu](app);
						}
						else{
							if((app.joyTrg & _KEY_DIR_SELECT) != 0){
								if(app.selAsk == 0){
									app.scr_hensu[6] = 1;
								}
								else{
									//カーソル音
									snd_req_sub(app,KEY_DIR_10,1);
									app.mnuFlg &= ~64;
												
									if(app.gamPha == KEY_DIR_22){
										app.battle_flg = true;
									}
								}
							}
							else if((app.joyCnt & 9L) != 0){
								snd_req_sub(app,KEY_DIR_9,1);
								app.selAsk = (app.selAsk+1)&1;
							}
						}
					}
				}
				//主人公選択
				else if(app.show_chr_sel != 0){
					snd_req_sub(app,KEY_DIR_10,1);
					
					app.mnuFlg |= KEY_DIR_4;
					// Confirming a character opens the current selMnu entry without the cursor
					// resets above, and selMnu is not range-checked here.
					delegate_list[app.selMnu](app);
				}
			}
		}
		//十字キー
		else if(app.show_chr_sel == 0 && app.menu_act_time == 0){
			// With no press, the directional input moves the main-menu cursor.
			app.selMnu = UpdateSelection(app);
		}
		else if(app.show_chr_sel != 0 && (app.joyCnt & 192L) != 0){
			// The character cursor moves only while a 192 bit of joyCnt is held.
			app.show_chr = (sbyte)UpdateSelection(app);
		}
		
		// In phase 10, a mnuFlg exactly equal to KEY_DIR_20 also requests the 1 draw bit.
		if(app.gamPha == 10 && app.mnuFlg == KEY_DIR_20){
			app.cptDrw |= 1;
		}

		// Every bit still set in mnuFlg is copied into cptDrw.
		app.cptDrw |= app.mnuFlg;
	}
}
