/*
 * Runs the per-frame update for one field character and provides the map hit lookups that movement
 * relies on. gctrl_gchr_think first decides whether to skip the character this frame: it may be
 * off-screen, dead or frozen by a talk action. It then takes one branch: a talk action, a moving
 * floor, finishing a step already under way, or snapping a follower onto the player. When the
 * character has come to rest, it loads the next waypoint of its move route, or otherwise runs
 * type-specific idle logic. The other methods read map tile attributes with player-only overrides
 * for ship, airship and kakoi regions, and check whether the player may step off a ship or land an
 * airship.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Returns 1 when the character is skipped for this frame. Otherwise it returns the result of
	/// ply_act_go or gctrl_gchr_move_add, which the player branches can reset to 0 or set to 1.
	/// </summary>
	int gctrl_gchr_think( gameSystem.GameLib app, int num, int flg )
	{
		sbyte	sm;
		int		ret,rm;
		int		ofx,ofy,i,j;
		int		ps_spd;
		int		wg,ox,oy,cnt;
		short	sp;
		bool	ck_f;
		
		ret = 0;
		ck_f = true;
		
		// wg==1 means skip this frame. An NPC of char_type 1 that is not the talk partner is
		// skipped while scroll_area_chk reports it outside the scroll area.
		wg = 0;
		if( num>=2 && app.gchr_move_type[num]!=9 && app.gchr_char_type[num]==1 && app.ply_act_num!=num ){
		if( scroll_area_chk(app,app.gchr_x[num],app.gchr_y[num])==0 ) wg=1;
		}
		// Characters more than 120 outside the screen are updated only every other frame, picked
		// by parity: num 5 is skipped when game_think_cnt is odd. wg=-1 only marks the other
		// frames and does not cause a skip.
		if( app.gchr_move_type[num]!=9 && (app.gchr_flg[num]&(1<<16))==0 && app.gchr_atr_type[num]!=1 && chk_scr_area(app,num,app.gchr_x[num],app.gchr_y[num],120,0)==false ){
			if( (app.game_think_cnt&1)==(num&1) ){
				wg = 1;
			}
			else{
				wg = -1;
			}
		}
		
		// j is this character's move route slot, or -1 when it has no route.
		j = move_chr_chk(app, num);
		
		// Dead characters are skipped, and so are off-screen characters with no route unless flag
		// bit 13 is set or they are floors. A pending out_cnt is turned into flag KEY_DIR_4 with a
		// 120-frame think delay before returning.
		if( wg==1 || gchr_chk_life(app,num)==false || ((app.gchr_flg[num]&(1<<(13)))==0 && j==-1 && app.gchr_move_type[num]!=5 && chk_scr_area(app,num,app.gchr_x[num],app.gchr_y[num],120,0)==false) ){
			if( app.gchr_out_cnt[num]>0 ){
				app.gchr_flg[num] |= KEY_DIR_4;
				app.gchr_think_cnt[num] = 120;
				app.gchr_out_cnt[num] = 0;
			}
			return 1;
		}
		
		// Floors (move_type 5) keep their previous position, so bef_x/bef_y still hold the last
		// value for them.
		if( app.gchr_move_type[num]!=5 ){
			app.gchr_bef_x[num] = app.gchr_x[num];
			app.gchr_bef_y[num] = app.gchr_y[num];
		}
		
		cnt = 1;
		// Large sprites (image under 58, hit width over 60) pass cnt=2 to the move routines.
		if( app.gchr_image_num[num]<58 && app.gchr_atr_size_x[num]>60 ) cnt = 2;
		
		if( app.ply_act_flg>0 ){	// 話しかけられたキャラクターの移動
			// During action 10, every NPC except the partner is frozen.
			if( app.ply_act_flg==10 && num>=2 && app.ply_act_num!=num ){
				return 1;
			}
			if( !(app.ply_act_flg==11 && num<2) && (app.scr_hensu[1394]&KEY_DIR_SHARP)!=0 ){
				if( num!=app.ply_act_num && num!=app.plyIdx ){
					return 1;
				}
			}
			else{
				if( !(app.ply_act_flg==11 && app.move_masu_flg==2) && num!=app.ply_act_num ){
					return 1;
				}
				if( app.ply_act_flg==11 && num>=2 ){
					return 1;
				}
			}
			ret = ply_act_go( app, num );
		}
		else if( app.ply_efe_num>=3 && app.ply_efe_num<=5 && app.ply_efe_cnt>=0 ){	// 表情作成NPCが場面中ならば
			if( num!=app.plyIdx ) return 1;
		}
		else if( app.gchr_move_type[num]==5 ){	// 床
			if( app.plyDth!=0 ){
			
			}
			else if( (ps_spd=app.gchr_spd[num])>0 ){
				// A floor with speed waits out think_cnt frames, then moves along move_muki; the
				// counter is clamped so it never goes below 0.
				if( app.gchr_think_cnt[num]==0 ){
					gctrl_gchr_move( app, num, app.gchr_move_muki[num], (short)ps_spd, 3, app.gchr_spd[num], cnt );
				}
				else{
					app.gchr_think_cnt[num]--;
					if( app.gchr_think_cnt[num]<0 ) app.gchr_think_cnt[num] = 0;
				}
			}
			else{
				// A floor with zero speed only has its flags checked.
				mov_flor_flg_chk( app, num );
			}
		}
		else if( (num==app.plyIdx && (app.ply_fmov_x[num]!=app.gchr_object_x[num]*65536 || app.ply_fmov_y[num]!=app.gchr_object_y[num]*65536)) ||
				 (num!=app.plyIdx && (app.gchr_x[num]!=app.gchr_object_x[num] || app.gchr_y[num]!=app.gchr_object_y[num])) ||
				  app.gchr_old_z[num]!=0 || app.gchr_add_pru_cnt[num]!=0 || app.gchr_rot_add[num]!=0 ){	// 移動中なら
			// The character counts as moving while it is away from its target, or while a hop, a
			// pru count or a rotation is pending. The player is compared through ply_fmov, which
			// is 16.16 fixed point (position * 65536).
			ck_f = false;
			
			// プレイヤー座標に重なったらその座標をキャンセルする
			// ※トレース移動で目的の座標を変更させるとその座標がプレイヤー座標と重なった場合にひっかかるので
			if( num==app.plyIdx && app.sys_save[KEY_DIR_16]==0 && app.ply_next_pos_key!=0 ){
				// When the player is within one speed step of the next trace position on an axis,
				// that axis's key bits are dropped. For example, with spd 4 and ofx 3, bits 7 and
				// 6 are cleared.
				ofx = app.ply_next_pos_x - app.gchr_x[num];
				ofy = app.ply_next_pos_y - app.gchr_y[num];
				if( ofx<0 ) ofx *= -1;
				if( ofy<0 ) ofy *= -1;
				if( ofx<app.gchr_spd[num] ) app.ply_next_pos_key &= ~(1L<<7|1L<<6);
				if( ofy<app.gchr_spd[num] ) app.ply_next_pos_key &= ~(1L<<3|1L<<0);
			}
			
			ret = gctrl_gchr_move_add( app, num, 1, j );
			app.gchr_stp_cnt[num] = 0;
			
			if( num==app.plyIdx ){
				if( app.scr_msg_wait!=3 ) ply_trace(app);
				// Inside a movement step, a pending key change arms a 6-frame cooldown and clears
				// the input. It switches the main character only when the listed scr_hensu bits
				// and scr_flg[1402] allow it.
				if( app.chg_key_flgw==-1 && (app.chg_key_flg&(1L<<27|1L<<21|1L<<20))!=0 && app.scr_hensu[269]>=0 && app.scr_hensu[269]<2 && app.scr_hensu[270]>=0 && app.scr_hensu[270]<2 ){
					app.chg_key_flgw = 6;
					app.chg_key_flg = 0;
					app.last_sepa_cnt = 6;
					if( (app.scr_hensu[1394]&(1<<6|1<<3|1<<2))==0 && app.scr_flg[1402]==0 ){
						ply_main_chg(app);
						if( app.continue_flg!=2 ) sp_chr_save( app, app.scr_hensu[299], app.scr_hensu[300] );
						else app.last_sepa_cnt = 20;
						// All joystick state is cleared so the press that caused the switch does
						// not also act on the new character.
						app.joyAddTrg = app.joyAdd = app.joy = app.joyTrg = 0;
						snd_req_sub( app, 22, 1 );
						ret = 0;
					}
				}
				else if( app.chg_key_flgw==-1 ){
					app.chg_key_flgw = 6;
					app.joyTrg = app.joy = 0;
					ret = 0;
				}
			}
			
			app.gchr_stp_cnt[num] = 0;
			
			// Makes gchr_add_pru alternate between 3 and 0, with the count dropping every second
			// frame. A count of 2 gives 3, 0, 3, 0 and then ends with the count at 0.
			if( app.gchr_add_pru_cnt[num]!=0 ){
				if( app.gchr_add_pru[num]!=0 ){
					app.gchr_add_pru[num] = 0;
				}
				else{
					app.gchr_add_pru_cnt[num]--;
					if( app.gchr_add_pru_cnt[num]==0 ) app.gchr_add_pru[num] = 0;
					else app.gchr_add_pru[num] = 3;
				}
			}
			
			if( app.gchr_rot_add[num]!=0 ){
				// The units digit of rot_add is the delay. Values under 20 turn one way (-1) and
				// larger values the other way. With 25, the character turns +1 each time rot_cnt
				// reaches 5 after the last reset. Turning stops when muki returns to rot_muki,
				// which was set to the starting facing.
				ox = app.gchr_rot_add[num] % 10;
				rm = 1;
				if( app.gchr_rot_add[num]<20 ) rm = -1;
				if( (app.gchr_rot_cnt[num]&0xff)>=ox ){
					app.gchr_muki[num] += (sbyte)rm;
					app.gchr_muki[num] &= 3;
					if( app.gchr_muki[num]==app.gchr_rot_muki[num] ) app.gchr_rot_add[num] = 0;
					app.gchr_rot_cnt[num] = 0;
				}
				else{
					app.gchr_rot_cnt[num]++;
				}
			}
			
			// ジャンプ時
			if( app.gchr_old_z[num]!=0 ){
				// While hopping, a nonzero bef_z spins the facing one step per frame: 1 spins
				// backward, any other value forward.
				if( app.gchr_bef_z[num]!=0 ){
					rm = 1;
					if( app.gchr_bef_z[num]==1 ) rm = -1;
					app.gchr_muki[num] += (sbyte)rm;
					app.gchr_muki[num] &= 3;
				}
				// Applies gravity, with the vertical speed dropping by 256 each frame. Starting at
				// 576, z goes 320, 384, 192, then lands at 0. Each landing uses up one hop and
				// reloads make_z for the next one.
				app.gchr_object_z[num] -= (1<<8);
				app.gchr_z[num] += app.gchr_object_z[num];
				if( app.gchr_z[num]<=0 ){
					app.gchr_z[num] = 0;
					app.gchr_old_z[num]--;
					if( app.gchr_old_z[num]>0 ) app.gchr_object_z[num] = app.gchr_make_z[num];
				}
			}
			else if( j!=-1 && app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num] && app.gchr_old_z[num]==0 && app.gchr_add_pru_cnt[num]==0 && app.gchr_rot_add[num]==0 ){
				// The step finished this frame, so route processing below may run at once.
				ck_f = true;
			}
		}
		
		// プレイヤーについて来るキャラクター
		else if( app.ply_act_num==num && ply_status_chk(app,0) ){
			if( app.ply_act_num==1 ) app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_muki[app.plyIdx];
			
			// The follower stands at the player's x, shifted up by its own height minus 1 and then
			// down 8. For player y 300 and size_y 61, that gives 248.
			wg = app.gchr_y[app.plyIdx] - (app.gchr_atr_size_y[app.ply_act_num]-1) + 8;
			app.gchr_object_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] = app.gchr_x[app.plyIdx];
			app.gchr_object_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] = (short)wg;
			
			if( app.ply_act_num<2 ){
				// Indices 0 and 1 also keep the fixed-point position, which must stay equal to
				// pixel * 65536.
				app.ply_fmov_x[app.ply_act_num] = app.gchr_x[app.ply_act_num] * 65536;
				app.ply_fmov_y[app.ply_act_num] = app.gchr_y[app.ply_act_num] * 65536;
			}
		}
		
		if( ck_f && (app.gchr_flg[num]&2)==0 ){	// 表示OFFでない
			app.gchr_flg[num] &= ~(1<<9);
			// Flag bit 10 moves the character one step opposite its facing, with bits 7 and 6 set
			// during the move. Facing 1 moves toward direction 3.
			if( (app.gchr_flg[num]&(1<<10))!=0 ){
				ox = -1;
				app.gchr_flg[num] |= (1<<7|1<<6);
				sm = (sbyte)((app.gchr_muki[num]+2)&3);
				wg = KEY_DIR_3;
				gctrl_gchr_move( app, num, sm, (short)wg, 1, KEY_DIR_3, cnt );
				if( num==app.plyIdx ){	// プレイヤーなら
					// For the player, the tile in front is probed with talk_chk mode 3. The result
					// is compared with the atrWlk thresholds to start action 11 or set the srp
					// flags.
					ox = talk_chk(app, num, app.gchr_x[num], app.gchr_y[num], app.gchr_muki[num], 3 );
					if( app.atrWlk[3]>0 && ox>=0 && ox<=app.atrWlk[3] ){	// BIKE乗車
						ply_act_init( app, num, 11 );
					}
					else if( app.atrWlk[5]>0 && ox>=0 && ox<=app.atrWlk[5] ){	// 船乗車
						app.ply_srp_flg = 1;
						app.ply_srp_cnt = 8;
					}
					ret = 1;
				}
				// If nothing was found and bit 20 is set, the push flags stay until stp_cnt
				// becomes positive.
				if( ox<0 && (app.gchr_flg[num]&1<<20)!=0 ){
					if( app.gchr_stp_cnt[num]>0 ) app.gchr_flg[num] &= ~(1<<20|1<<10|1<<7|1<<6);
				}
				else{
					app.gchr_flg[num] &= ~(1<<20|1<<10|1<<7|1<<6);
					if( app.ply_srp_flg==0 ) app.gchr_move_muki[num] = app.gchr_muki[num];
					if( app.gchr_dam_cnt[num]>6 ) app.gchr_dam_cnt[num] = 6;
				}
			}
			else if( app.gchr_out_cnt[num]!=0 ){
				// While out_cnt is nonzero, the facing turns one step whenever out_cnt is a
				// multiple of 4. out_cnt is not changed here.
				if( (app.gchr_out_cnt[num]&3)==0 ) app.gchr_move_muki[num] = app.gchr_muki[num] = (sbyte)((app.gchr_muki[num]+1)&3);
			}
			
			if( j!=-1 ){	// 移動ルートチェック中なら
				// Waiting at a waypoint. Holding select with scr_flg[59] set raises the frame-rate
				// setting for character 0.
				if( app.move_wait_time[j]>0 ){
					app.move_wait_time[j]--;
					if( (app.joy&_KEY_DIR_SELECT)!=0 && app.scr_flg[59]!=0 && num==0 )
						shared_data.frate_high = 200;
				}
				else if( app.move_pos_idx[j]<app.move_pos_cnt[j] ){
					ox = 0;
					oy = 0;
					
					// The next waypoint becomes the target, and gctrl_gchr_move_add walks toward
					// it in later frames.
					app.gchr_object_x[num] = app.move_pos_x[j][app.move_pos_idx[j]];
					app.gchr_object_y[num] = app.move_pos_y[j][app.move_pos_idx[j]];
					if( app.move_jmp[j][app.move_pos_idx[j]]==2 ){	// 即座テレポート
						app.gchr_x[num] = app.move_pos_x[j][app.move_pos_idx[j]];
						app.gchr_y[num] = app.move_pos_y[j][app.move_pos_idx[j]];
						if( num<2 ){
							app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
							app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
						}
					}
					else if( app.move_jmp[j][app.move_pos_idx[j]]!=0 ){	// テレポート
						if( app.plyIdx==num ){
							app.player_walk_end_flg_bk = app.player_walk_end_flg;
							
							app.worpPosX = app.move_pos_x[j][app.move_pos_idx[j]];
							app.worpPosY = app.move_pos_y[j][app.move_pos_idx[j]];
							app.worpMuki = app.gchr_muki[num];
							app.worpMap = app.mapNum;
							app.local_map_jmp = 2;	// 移動ワープ ポジションあり
							app.scr_hensu[6] = 6;
							if( app.scr_hensu[261]==0 ) app.q_save_flg = true;	// 強制キャンセル以外
						}
						else{
							app.gchr_x[num] = app.move_pos_x[j][app.move_pos_idx[j]];
							app.gchr_y[num] = app.move_pos_y[j][app.move_pos_idx[j]];
							if( num<2 ){
								app.ply_fmov_x[num] = app.gchr_x[num] * 65536;
								app.ply_fmov_y[num] = app.gchr_y[num] * 65536;
							}
							
							// キャラクタービュー
							ox = v2_chr_view_chk( app, num );
							if( ox!=-1 ){
								gctrl_char_view_change( app, num );
							}
						}
						
						if( num==app.plyIdx ){
							// Updates the position buffer only when the player no longer matches
							// entry 11 of it.
							if( app.gchr_x[app.plyIdx]!=app.ply_pos_buf[11][0] || app.gchr_y[app.plyIdx]!=app.ply_pos_buf[11][1] )
								ply_buf_chg( app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0 );
						}
						
						// oy=1 records that a teleport happened, for the sub-character save below.
						oy = 1;
					}
					
					// キャラクターの移動方向
					app.gchr_spd[num] = app.move_spd[j][app.move_pos_idx[j]];
					// Facing is left alone while flag bit 7 is set, unless flg2 bit 3 overrides
					// it.
					if( (app.gchr_flg[num]&1<<7)==0 || (app.gchr_flg2[num]&1<<3)!=0 ){
						if( app.move_muki[j][app.move_pos_idx[j]]==127 ){// キャラクターの向きは次の座標で
							if( app.gchr_x[num]!=app.move_pos_x[j][app.move_pos_idx[j]] || app.gchr_y[num]!=app.move_pos_y[j][app.move_pos_idx[j]] ){
								sp = sub_deg_get( app, app.gchr_x[num],app.gchr_y[num], app.gchr_object_x[num],app.gchr_object_y[num] );
								// Turns an angle into one of four directions by rounding to the
								// nearest 90 degrees. sp=100 gives 145/90=1, and sp=350 gives
								// 4&3=0.
								app.gchr_muki[num] = app.gchr_move_muki[num] = (sbyte)((sp+45)/90&3);
								if( num==app.plyIdx ) app.worpMuki = app.gchr_move_muki[num];
								app.gchr_talk_flg[num] = -1;	// 終了時の話しかけ方向指定を無効にする
								if( num<2 ) app.ply_fmov_muki[num] = app.gchr_move_muki[num];
								ck_f = true;
							}
						}
						else{
							app.gchr_muki[num] = app.gchr_move_muki[num] = app.move_muki[j][app.move_pos_idx[j]];
							if( num==app.plyIdx ){
								app.worpMuki = app.gchr_move_muki[num];
								if( app.gchr_talk_id!=-1 ){
									app.gchr_talk_flg[app.gchr_talk_id] = -1;
									app.gchr_talk_id = -1;
								}
							}
							if( num<2 ) app.ply_fmov_muki[num] = app.gchr_move_muki[num];
							ck_f = true;
						}
					}
					
					// 表示向きが後ろ向きになっている味方キャラ
					if( oy!=0 && num==app.ply_sub_num ){
						app.worpMukiSub = app.gchr_move_muki[num];
						app.worpPosXSub = app.gchr_x[num];
						app.worpPosYSub = app.gchr_y[num];
					}
					
					// プレイヤーについて来るNPC
					oy = ply_npc_get( app );
					if( oy>0 && oy==num ) app.ply_npc_muki = app.gchr_muki[num];
					
					// The waypoint's wait is loaded after moving there, so it counts down once the
					// character arrives.
					app.move_wait_time[j] = app.move_wait[j][app.move_pos_idx[j]];
					if( app.move_flg_set[j][app.move_pos_idx[j]]!=0 ){
						app.gchr_flg[num] |= app.move_flg_set[j][app.move_pos_idx[j]];
						if( (app.move_flg_set[j][app.move_pos_idx[j]]&1<<5)!=0 ) ck_f = true;
					}
					if( app.move_flg_clr[j][app.move_pos_idx[j]]!=0 ){
						app.gchr_flg[num] &= ~app.move_flg_clr[j][app.move_pos_idx[j]];
						ck_f = true;
					}
					
					if( app.move_pyon_cnt[j][app.move_pos_idx[j]]!=0 ){
						app.gchr_old_z[num] = app.move_pyon_cnt[j][app.move_pos_idx[j]];
						// Starts a hop with an upward speed of 576; make_z keeps the same speed
						// for later hops.
						app.gchr_object_z[num] = app.gchr_make_z[num] = (1<<9)+(1<<6);
						app.gchr_bef_z[num] = app.move_pyon_rot[j][app.move_pos_idx[j]];
						ck_f = true;
					}
					else if( app.move_pyon_rot[j][app.move_pos_idx[j]]!=0 ){
						// Only the low byte of pyon_rot is used as the rotation code.
						wg = app.move_pyon_rot[j][app.move_pos_idx[j]] & 255;
						if( wg<10 ) wg *= 10;	// 互換性を保つ為スピードが10以下なら10倍する
						app.gchr_rot_add[num] = (sbyte)wg;
						app.gchr_rot_cnt[num] = 0;
						app.gchr_rot_muki[num] = app.gchr_muki[num];
						ck_f = true;
					}
					if( app.move_pru_cnt[j][app.move_pos_idx[j]]!=0 ){
						app.gchr_add_pru_cnt[num] = app.move_pru_cnt[j][app.move_pos_idx[j]];
						app.gchr_add_pru[num] = 3;
						ck_f = true;
					}
					
					// Only command slot 0 of each waypoint is read. Codes not listed in the switch
					// are ignored.
					for( i=0; i<1; i++ ){	// キャラクター移動中に実行するコマンド
						switch( app.move_cmd_para[j][app.move_pos_idx[j]][i][0] ){
						case 69:
							efe_set( app, app.move_cmd_para[j][app.move_pos_idx[j]][i][1], app.move_cmd_para[j][app.move_pos_idx[j]][i][2], app.move_cmd_para[j][app.move_pos_idx[j]][i][3], app.move_cmd_para[j][app.move_pos_idx[j]][i][4], app.move_cmd_para[j][app.move_pos_idx[j]][i][5] );
							break;
						case 77:
							scr_snd_req( app, app.move_cmd_para[j][app.move_pos_idx[j]][i][1], app.move_cmd_para[j][app.move_pos_idx[j]][i][2] );
							break;
						case 68:
						case 70:
						case 85:
							scr_flg_set( app, app.move_cmd_para[j][app.move_pos_idx[j]][i][1], app.move_cmd_para[j][app.move_pos_idx[j]][i][2] );
							break;
						case 72:
							scr_hensu_set( app, app.move_cmd_para[j][app.move_pos_idx[j]][i][1], app.move_cmd_para[j][app.move_pos_idx[j]][i][2] );
							break;
						case 86:
							vib_time_set( app, app.move_cmd_para[j][app.move_pos_idx[j]][i][1] );
							break;
						}
					}

					// A route without looping ends at once if its last point is reached with no
					// wait, the character already at the target and nothing pending.
					app.move_pos_idx[j]++;
					if( app.move_lop_flg[j]==0 && app.move_wait_time[j]==0 && app.move_pos_idx[j]>=app.move_pos_cnt[j] && app.gchr_object_x[num]==app.gchr_x[num] && app.gchr_object_y[num]==app.gchr_y[num] && 
						app.gchr_old_z[num]==0 && app.gchr_add_pru_cnt[num]==0 && app.gchr_rot_add[num]==0 ) move_chr_kill( app, num );
				}
				else if( app.move_lop_flg[j]!=0 ){	// ループの場合
					app.move_pos_idx[j] = 0;
				}
				else{	// 移動終了
					move_chr_kill( app, num );
				}
			}
			else if( tnk_act_chk(app,num)==true && muki_chg_chk(app,num)==true ){
				if( app.gchr_move_type[num]==17 ){
					switch_on_chr_chk( app, num );
				}
				else if( app.gchr_move_type[num]==18 ){
					bomb_chr_think( app, num );
				}
				else if( app.gchr_move_type[num]==19 ){
					tbox_tmp_think( app, num );
				}
			}
		}
		
		return ret;
	}
	
	// うろつかないよルーチン
	bool muki_chg_chk( gameSystem.GameLib app, int num )
	{
		// Blocks idle logic for gchr_muki_chg frames, using up one per call.
		if( app.gchr_muki_chg[num]!=0 ){
			app.gchr_muki_chg[num]--;
			return false;
		}
		return true;
	}
	
	int move_ok_hit_get( gameSystem.GameLib app )
	{
		// Gives the attribute just below atrWlk[1], clamped at 0, which callers use as a passable
		// value.
		int		wk = app.atrWlk[1]-1; if( wk<0 ) wk = 0;
		return wk;
	}
	
	int map_data_get( gameSystem.GameLib app, int mx, int my )
	{
		int		wk;
		
		// Outside the map, the result is atrWlk[1], the value map_hit_get also uses to refuse a
		// tile.
		if( mx<0 || my<0 || mx>=app.map_size_x || my>=app.map_size_y ){
			wk = app.atrWlk[1];
			return wk;
		}
		
		// Only the low 12 bits of a tile hold its attribute.
		wk = app.map_data[mx][my] & 0x0fff;
		
		app.map_hit_umi = 0;
		// map_hit_umi is a side effect that map_hit_get reads right after this call, to tell sea
		// tiles apart.
		if( app.atrWlkCnt[3]>0 && wk>app.atrWlk[1] && wk<=app.atrWlk[3] ){	// 海
			app.map_hit_umi = 1;
		}
		
		if( wk<app.atrWlk[1] || app.map_hit_umi!=0 ){
			// For tiles below atrWlk[1] or sea tiles, an extra layer whose low byte is not 0xff
			// replaces the attribute, once that attribute is at least atrWlk[23].
			if( wk>=app.atrWlk[23] && (app.map_ex_data[mx][my]&0xff)!=0xff ){
				wk = app.map_ex_data_hit[mx][my] & 0x0fff;
			}
		}
		
		return wk;
	}
	
	int map_hit_get( gameSystem.GameLib app, int num, int mx, int my )
	{
		int		wk;
		
		wk = map_data_get(app,mx,my);
		
		// The overrides below apply only to the player.
		if( num==app.plyIdx ){
			if( CheckFixedFloorHit(app,mx,my)!=0 ){
				wk = move_ok_hit_get(app);
			}
			
			if( app.scr_flg[KEY_DIR_25]==0 ){	// かこい再現
				int		kf = kakoi_wlk_chk( app, mx, my );
				// kakoi_wlk_chk gives -1 for no region, 1 for the single passable tile and 0 for
				// blocked.
				if( kf!=-1 ){
					if( kf!=0 ) wk = move_ok_hit_get(app);
					else wk = app.atrWlk[1];
				}
			}
			else if( app.ship_chk_cancel==0 ){
				if( app.scr_flg[KEY_DIR_25]==2 ){	// エアシップ飛行
					wk = move_ok_hit_get(app);
				}
				else if( wk>=app.atrWlk[21] && wk<=app.atrWlk[3] ){
					wk = move_ok_hit_get(app);
				}
				else if( wk<app.atrWlk[1] || (wk>app.atrWlk[1] && app.map_hit_umi==0) ){	// 海から降りるには海atr
					wk = app.atrWlk[1];
				}
			}
		}
		
		return wk;
	}
	
	int ship_oriru_chk( gameSystem.GameLib app )
	{
		int		ret=0,i;
		
		// ship_chk_cancel is set so map_hit_get skips ship overrides during the probe, and it is
		// cleared again afterward.
		app.ship_chk_cancel = 1;
		
		ret=0;
		i = app.plyIdx;
		// Probes the point 60 units ahead in the player's facing.
		int		nx = muki_pos_get( app, 0, app.gchr_x[i], app.gchr_muki[i], 60 );
		int		ny = muki_pos_get( app, 1, app.gchr_y[i], app.gchr_muki[i], 60 );
		if( land_hit_chk(app, i, nx, ny)!=0 ){
			int		mi = chr_idx_search( app, i, (short)nx,(short)ny, 1 );
			// Stepping off is allowed on land with no character there, or only a char_type 11
			// character.
			if( mi<0 || app.gchr_char_type[mi]==11 ) ret = 1;
		}
		
		app.ship_chk_cancel = 0;
		
		return ret;
	}
	
	int airship_oriru_chk( gameSystem.GameLib app, int mode )
	{
		int		ret=0;
		int		mx,my,i,ox,oy;
		short	sx,sy;
		sbyte	msc;
		// The two inclusive ranges of map_data_put low bytes where landing is allowed.
		int[,] tdt = new int[,]{{44,62},{71,76}};
		
		if( mode==2 && app.move_btn_hide_cnt!=0 ) return ret;
		
		// Clearing the vehicle flag makes land_hit_chk judge the tile as if on foot; the flag is
		// restored straight after.
		msc = app.scr_flg[KEY_DIR_25];
		app.scr_flg[KEY_DIR_25] = 0;
		ox = sx = app.gchr_x[app.plyIdx];
		oy = sy = app.gchr_y[app.plyIdx];
		if( mode==2 ){	// ジャンプなら
			// Snaps the player's center to the 60-unit grid. x=130 with width 60 gives
			// (130+30)/60*60=120.
			sx = app.gchr_x[app.plyIdx] = (short)((app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx]/2)/60*60);
			sy = app.gchr_y[app.plyIdx] = (short)((app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx]/2)/60*60);
		}
		int i1 = land_hit_chk(app,app.plyIdx,sx,sy);
		app.scr_flg[KEY_DIR_25] = msc;
		// Landing also needs no character overlap and nothing to talk to.
		if( i1!=0 && chr_hit_chk2(app,app.plyIdx,sx,sy)==-1 && talk_chk(app,app.plyIdx,sx,sy, app.gchr_move_muki[app.plyIdx],0)==-1 ){	// 着地時に重ならないかチェック
			mx = sx/60;
			my = sy/60;
			
			i1 = app.map_data_put[mx][my]&0xff;
			
			i = 0;
			for( ; i<tdt.GetLength(0); i++ ) if( i1>=tdt[i,0] && i1<=tdt[i,1] ) break;
			// Landing is allowed only when the tile is in a listed range and has no extra data
			// (-1).
			if( i < tdt.GetLength(0) && app.map_ex_data[mx][my]==-1 ) ret = 1;
		}
		if( mode==2 ){
			// Mode 2 moved the player to the grid point, so the original position is put back.
			app.gchr_x[app.plyIdx] = (short)ox;
			app.gchr_y[app.plyIdx] = (short)oy;
		}
		
		return ret;
	}
	
	int airship_typ_get( gameSystem.GameLib app )
	{
		int		ret = 2;
		return ret;
	}
	
	void kakoi_init( gameSystem.GameLib app )
	{
		app.kakoi_cnt = 0;
	}
	
	void kakoi_req( gameSystem.GameLib app, int num )
	{
		// Adds a character to the kakoi list; kakoi_init empties it.
		int		n = app.kakoi_cnt;
		app.kakoi_num[n] = num;
		app.kakoi_cnt++;
	}
	
	int kakoi_hit_chk( gameSystem.GameLib app, int num )
	{
		int		i;
		int		ret = -1,wk;
		int		x1 = app.gchr_x[num];
		int		y1 = app.gchr_y[num];
		
		for( i=0; i<app.kakoi_cnt; i++ ){	// かこいチェック
			wk = app.kakoi_num[i];
			// Returns the first kakoi character whose pixel box contains this character's x,y, or
			// -1.
			if( x1>=app.gchr_x[wk] && x1<app.gchr_x[wk]+app.gchr_atr_size_x[wk] && y1>=app.gchr_y[wk] && y1<app.gchr_y[wk]+app.gchr_atr_size_y[wk] ){
				ret = wk;
				break;
			}
		}
		
		return ret;
	}
	
	int kakoi_wlk_chk( gameSystem.GameLib app, int mx, int my )
	{
		int		ret = -1,wk,wx,wy,ww,wh;
		int		i;
		
		for( i=0; i<app.kakoi_cnt; i++ ){	// かこいチェック
			wk = app.kakoi_num[i];
			// Works in 60-unit tiles. Inside a region, only the tile one right and two down from
			// its corner returns 1.
			wx = app.gchr_x[wk]/60;
			wy = app.gchr_y[wk]/60;
			ww = app.gchr_atr_size_x[wk]/60;
			wh = app.gchr_atr_size_y[wk]/60;
			if( mx>=wx && mx<wx+ww && my>=wy && my<wy+wh ){
				ret = 0;
				if( mx==wx+1 && my==wy+2 ) ret = 1;
				break;
			}
		}
		
		return ret;
	}
	
	void airship_ori_pos_hosei( gameSystem.GameLib app )
	{
		// Uses the same center snapping as the landing check in mode 2.
		app.air_ship_obj_x = (short)((app.gchr_x[app.plyIdx]+app.gchr_atr_size_x[app.plyIdx]/2)/60*60);
		app.air_ship_obj_y = (short)((app.gchr_y[app.plyIdx]+app.gchr_atr_size_y[app.plyIdx]/2)/60*60);
	}
	
	bool airship_top_chk( gameSystem.GameLib app )
	{
		bool	ret = false;
		// True only while flying (mode 2) with air_ship_ofy at least 48.
		if( app.scr_flg[KEY_DIR_25]==2 && app.air_ship_ofy>=48 ){
			ret = true;
		}
		return ret;
	}
	
	void sai_change_set( gameSystem.GameLib app, int num )
	{
	}
}
