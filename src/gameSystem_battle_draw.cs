/*
 * Draws one battle frame and advances the battle timers and phase that depend on that drawing.
 * Characters are kept in parallel arrays on app, with players at indices 0 to btl_ply_max-1 and
 * enemies after them. The method first builds a draw order from battlefield areas, then poses,
 * places and queues each character's 3D object and registers touch areas for target selection.
 * After the 3D batch is closed it draws the overlays: round counters, enemy HP bars, the combo
 * counter and camera flashes. While btl_pha is 4 or KEY_DIR_21 it also resolves hits, escapes and
 * effect endings, moving btl_pha to 1, 2, 5 or KEY_DIR_20.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Each call decrements several timers (btlaniTime, btlemyTime, dam_ani_time, btl_acm_mov_wait,
	/// tag_area_draw_wait and others), so the number of calls sets how fast battle animations and
	/// phase changes run.
	/// </summary>
	private void btl_char_disp(gameSystem.GameLib app){

		int i,j,chk_flg_;
		int offset_x=0,offset_y=0,temp_y=0,chk_idx=0,type_num=0,s_tmp;
		int y,h,ptn,loop_c,ft,bt,sval;
		int i1,i2,i_max,c1,c2,c3,c6,c7,c9;
		float rate_8,sbn,jtmp,at_rat=0.0f;
		// Vertical bob offsets that rise to 0.10 and fall again. They are indexed by sysTim modulo
		// KEY_DIR_8, and the result is added only to characters whose btl_chr_flg2 has bit 4.
		float[] idle_rate = new float[]{0.05f,0.055f,0.06f,0.065f,0.07f,0.075f,0.08f,0.085f,0.09f,0.095f,0.10f,0.095f,0.09f,0.085f,0.08f,0.075f,0.07f,0.065f,0.06f,0.055f};
		float meka_add_y;
		sbyte idle_flg;
		bool chkc3 = false;
		bool chr_drawn;
		// Draw order of character indices, filled by the enemy pass and then the player pass;
		// type_num counts how many entries are used.
		int[] chr_num_pri = new int[11];
		int ii;
		
		#region "155"
		// Queue check with mode 0, run only before results start and while the battle screen is
		// not scrolled; the matching call with mode 1 comes at the end of the method.
		if(!app.result_start_flg) {
			if(app.ply_stat_draw_flg!=0 || app.btl_pha!=2) {
				if(shared_data.btl_scr_ofs_x==0){que_tbl_move_chk(app, 0);}
			}
		}
		// Cycles 0,1,2,3 with sysTim. Values 0 and 1 nudge a character left by 0.01 and values 2
		// and 3 nudge it right, which gives the shake for a character showing a damage number.
		chk_flg_ = (app.sysTim%4);
		
		meka_add_y = idle_rate[(app.sysTim)%KEY_DIR_8];

		// While the battle-end flag is set, sys_win_tim counts up and wraps back to 0 on reaching
		// KEY_DIR_4.
		if(app.btl_end_flg){
			app.sys_win_tim++;
			if(app.sys_win_tim>=KEY_DIR_4){app.sys_win_tim=0;}
		}

		//3d mode setting
		gb_3d_init(app, 1);
		
		//chara order setting
		type_num = 0;
		// With at most one enemy and no escape, only slot btl_ply_max (the first enemy) is queued,
		// whatever its area. Otherwise enemies are queued by area in emy_order, and every enemy
		// standing in an area is added in slot order.
		if(app.btl_emy_max<=1 && !app.btl_esc_flg) {
			chr_num_pri[type_num] = app.btl_ply_max;
			type_num++;
		} else {
			// Enemy area ids in draw order; an enemy whose area is not in this list is not added
			// to chr_num_pri.
			short[] emy_order = new short[]{9,KEY_DIR_0,KEY_DIR_3,10,KEY_DIR_1,KEY_DIR_4};
			for(i=0;i<6;i++){
				bool emy_live = false;
				for(j=0;j<app.btl_emy_max;j++){
					if(app.btl_chr_area[app.btl_ply_max+j]==emy_order[i]) {
						chr_num_pri[type_num] = app.btl_ply_max+j;
						type_num++;
						if(app.btl_chr_hp[app.btl_ply_max+j]>0){emy_live = true;}
					}
				}
				// when skill is acting 
				if(app.btl_pha==6 || app.btl_pha==7) {
					if(!emy_live) {
						if(!app.stan_skill_list_draw_flg){
							// Because && binds tighter than ||, this reads (skill type in column 3
							// is not 0, 4 or 1) OR a combo is playing. An empty enemy area then
							// gets a touch area with a = area-9: x =
							// 400-(a/3)*176-(a%3)*KEY_DIR_8+KEY_DIR_12 and y = 150+(a%3)*186. For
							// example, area 10 gives a=1 and y=336.
							if(skill_data_tbl[app.skillIdxSta][3]!=0 && skill_data_tbl[app.skillIdxSta][3]!=4 && skill_data_tbl[app.skillIdxSta][3]!=1 || app.bcombo_ply_flg){
								sys_key_req((KEY_DIR_9+(emy_order[i]-9)), ((400-((emy_order[i]-9)/3)*176)-((emy_order[i]-9)%3)*KEY_DIR_8)+KEY_DIR_12, (150+((emy_order[i]-9)%3)*186), 111, 111, 1, 2);
							}
						}
					}
				}
			}
		}
		
		// Player areas listed column by column. The break keeps only the first player found in
		// each area, so each area adds at most one index.
		short[] ply_order = new short[]{0,3,6,1,4,7,2,5,8};
		for(i=0;i<9;i++){
			for(j=0;j<app.btl_ply_max;j++){
				if(app.btl_chr_area[j]==ply_order[i]) {
					chr_num_pri[type_num] = j;
					type_num++;
					break;
				}
			}
			// when skill is acting 
			if(app.btl_pha==6 || app.btl_pha==7) {
				// If j reached btl_ply_max, no player stands in this area, and the same skill test
				// registers a touch area for it. For example, area 4 gives x =
				// 600+112+10+KEY_DIR_3 and y = 162+108 = 270.
				if(j==app.btl_ply_max) {
					if(!app.stan_skill_list_draw_flg){
						if(skill_data_tbl[app.skillIdxSta][3]!=0 && skill_data_tbl[app.skillIdxSta][3]!=4 && skill_data_tbl[app.skillIdxSta][3]!=1 || app.bcombo_ply_flg){
							sys_key_req((KEY_DIR_0+(ply_order[i])), (600+(ply_order[i]/3)*112+(ply_order[i]%3)*10+KEY_DIR_3), (162+((ply_order[i])%3)*108), ((74)), ((74)), 1, 2);
						}
					}
				}
			}
		}
		
		#region "2d setting"
		set_draw_ofs(0,0);
		
		// Offsets and at_rat are reset for each entry, so one character's placement or attack push
		// does not carry over to the next.
		for(loop_c = 0; loop_c < type_num; loop_c++){
			offset_x = 0;
			offset_y = 0;
			temp_y=0;
			chk_idx=0;
			at_rat=0.0f;
			i = chr_num_pri[loop_c];
			// about Player drawing.
			if(i<app.btl_ply_max){
				chr_drawn = false;
				// Players with bit 0x100000 are skipped. non_draw_count[i][0] hides the player
				// while it is nonzero, unless non_draw_count[i][1] is also nonzero.
				if((app.btl_chr_flg[i]&0x100000)==0){
					if(shared_data.non_draw_count[i][0]==0 || shared_data.non_draw_count[i][1]!=0){
						// The acting character is skipped while chr_del_flg is set.
						if((chr_del_flg!=0 && app.btl_act_que_tbl[0]==i)==false){ 
							ptn = app.btl_chr_ptn[i];		
							// y is the player's model slot. It indexes cobj_data_obj,
							// attackPatternTable and idling_ptn_tbl, and KEY_DIR_24+y selects the
							// model's child object.
							y = app.scr_hensu[269+i];

							h = app.btl_chr_height[i];

							sbn = 0.0f;
							btl_chr_2d_pos_set(app, i, 0+y);
				
							// These screen offsets are used only for the touch-area rectangles
							// below; the 3D position comes from btl_chr_def_trans.
							offset_x = pos_x_get(app,i,app.btl_chr_down_x[i])+shared_data.btl_scr_ofs_x;		
							offset_y = pos_y_get(app,i,app.btl_chr_down_y[i]);
					
							// While bit 2 (attack) is set, the move offsets are cleared, so an
							// attacking player is framed at its base position.
							if((app.btl_chr_flg[i]&2)!=0) {
								app.btl_chr_move_x[i] = 0;	app.btl_chr_move_y[i] = 0;
							}
	
							if(app.btl_chr_move_x[i]!=0 ||app.btl_chr_move_y[i]!=0) {
								offset_x += app.btl_chr_move_x[i];offset_y += (app.btl_chr_move_y[i]);
							}
							chkc3 = false;
					
							byte return_val;
							
							return_val = 0;
							
							// Sets return_val to 1 for a player whose damage number is still being
							// drawn. That selects pattern 9 unless an earlier branch wins, and it
							// applies the chk_flg_ shake to sbn.
							if(app.draw_dam_num_chk){
								if(app.btl_act_que_tbl[0]>=app.btl_ply_max || (app.btl_chr_flg[app.btl_act_que_tbl[0]]&8)==0){
									if(chkc3==false) {
										i1 = dam_draw_now_chk (app, i, 0);
										if(i1!=0) {
											if(app.time_stop_flg==0 || app.btl_act_que_tbl[0]!=i) {
												return_val=1;
												if(chk_flg_<2){ sbn-=0.01f; }else{ sbn+=0.01f; }
											}
										}
									}
								}
							}
							
							// Pattern selection is a first-match chain. Its priority is: a forced
							// ptn_chg, the acting deformed pose, damage number, attack, damage
							// flags, flag 0x10000000, the status display, the victory pose 8, the
							// 0x20000000 offset, the bit-4 idle, pain 11, and finally the idling
							// table.
							if(app.btl_chr_hp[i]!=0){
								ptn = 0;
								idle_flg = 0;
								if(app.btl_chr_ptn_chg[i]!=-1){
									ptn = app.btl_chr_ptn_chg[i];
								}
								//Deform chara
								else if((app.btl_chr_flg[i]&4)!=0 && app.btl_act_que_tbl[0]==i && app.btl_effect==KEY_DIR_3 && (app.btl_chr_flg[i]&2)==0 && app.act_chr_flg){
									// Alternates between frames 6 and above, stepping every 8
									// ticks of sysTim modulo KEY_DIR_4; skills from index 84 up
									// use column 5 of the attack table instead.
									ptn = 6+(app.sysTim%KEY_DIR_4)/8;
									if(app.skillIdxSta>=84){ptn = attackPatternTable[y][5];}
								}
								else if(return_val==1){
									ptn = 9;
								}
								//Attack motion
								else if((app.btl_chr_flg[i]&2)!=0){
									// The attack step is (startbtlaniTime-btlaniTime)/3, so 7
									// elapsed ticks select column 2. Clamping resets both counters
									// together, which restarts the elapsed count at 0.
									if(app.startbtlaniTime>KEY_DIR_3) {
										app.btlaniTime=app.startbtlaniTime=(sbyte)KEY_DIR_3;
									}
									ptn = 	attackPatternTable[y][(app.startbtlaniTime-app.btlaniTime)/3];
									// In auto-attack mode the last tick is dropped by forcing
									// btlaniTime from 1 to 0.
									if(app.atk_auto_flg && app.btlaniTime==1) {app.btlaniTime=0;}

									// Hit flags are raised on the second tick of a step. Slot 2
									// raises atk_hit_draw_flg2 when it shows pattern KEY_DIR_1;
									// otherwise atk_hit_draw_flg is raised at step 3.
									if(((app.startbtlaniTime-app.btlaniTime)%3)==1){
										if(ptn==KEY_DIR_1 && (y==2)) {
											 app.atk_hit_draw_flg2 = true;
										}
										else if(((app.startbtlaniTime-app.btlaniTime)/3)==3){ app.atk_hit_draw_flg = true; }
									}
									// at_rat is reset for each character, so it moves only
									// this character.
									if(y!=1 && ptn>=KEY_DIR_1 && ptn<=KEY_DIR_3){ at_rat = 1.5f; }
								}
								//Damage motion
								else if((app.btl_chr_flg[i]&0x8010801)!=0) {
									ptn = 3;
								}
								else if((app.btl_chr_flg[i]&(0x10000000))!=0){
									ptn = 6+(app.sysTim%KEY_DIR_4)/8;
								}
								else if(app.btl_act_que_tbl[0]<app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&8)!=0){
									// This branch leaves ptn at 0 and only requests the status
									// display, because the acting player has bit 8 set.
									app.ply_stat_draw_flg = 1;
								}
								else if(app.btl_end_flg){
									ptn = 8;
								}
								else if((app.btl_chr_flg[i]&(0x20000000))!=0){
									sbn-=0.05f;
								}
								//Normal Idle Motion
								else if((app.btl_chr_flg[i]&4)!=0 && (app.btl_act_que_tbl[0]!=i || !app.act_chr_flg || app.skill_eisyou_flg)) {
									ptn = 4+(app.sysTim%KEY_DIR_4)/8;
								}
								else if((app.btl_chr_stat[i]&81408)!=0 || ((app.btl_chr_hp_max[i]/5)>app.btl_chr_hp[i])) {
									ptn = 11; // Character with pain
								} else {
									// Column 0 of the row holds the loop length. The index is
									// (sysTim % length)/5+1, so each frame lasts 5 ticks; for
									// example, length 20 and sysTim 13 give column 3. idle_flg
									// lets btl_chr_ani_ctrl run below.
									ptn = idling_ptn_tbl[y][(app.sysTim)%idling_ptn_tbl[y][0]/5+1];
									idle_flg = 1;
								}

								chr_mat_tex_ofs_set (app, i, ptn);

								// For bobbing models (flag2 bit 4), the parent is raised by
								// meka_add_y and the child's local y is lowered by 0.1 plus the
								// same amount, which offsets the parent's bob. sbn and at_rat
								// shift x and z.
								if((app.btl_chr_flg2[i]&4)!=0) {
									GSYS.cobj_data_obj[0+y].transform.position = new Vector3(app.btl_chr_def_trans[i].x+sbn, app.btl_chr_def_trans[i].y+meka_add_y, app.btl_chr_def_trans[i].z+at_rat);
									GSYS.cobj_data_obj[KEY_DIR_24+y].transform.localPosition = new Vector3(0,-0.1f-meka_add_y,0);
								} else {
									GSYS.cobj_data_obj[0+y].transform.position = new Vector3(app.btl_chr_def_trans[i].x+sbn, app.btl_chr_def_trans[i].y, app.btl_chr_def_trans[i].z+at_rat);
									GSYS.cobj_data_obj[KEY_DIR_24+y].transform.localPosition = new Vector3(0f,0f,0);
								}

								// Set player's idle color
								if(app.btl_act_que_tbl[0]==i && app.btl_pha==2 && !app.bcombo_ply_flg &&
								 (app.btl_chr_flg[i]&4)==0 && !app.btl_auto_flg && (app.btl_chr_flg2[i]&0x100900)==0 && 
								 chr_wep_chk(app, i,171)==0 && ace_soubi_chk(app, i,338)==0 &&  ace_soubi_chk(app, i,367)==0){
									// Tints the player who is waiting for a command in phase 2.
									// The tint scale is icade_col_par_get()/100, so a value of 80
									// multiplies the base color by 0.8.
									jtmp = icade_col_par_get()/100.0f;
									g3d_col_set_chr(app, i, app.btl_chr_col[i,0]*jtmp, app.btl_chr_col[i,1]*jtmp, app.btl_chr_col[i,2]*jtmp, app.btl_chr_alpha_now[i],0 );
								}
								
								// The body is queued for drawing only after its pattern, position
								// and color are set.
								g3d_req(GSYS.cobj_data_obj[0+y]);
								
								if(idle_flg!=0) {
									btl_chr_ani_ctrl(app, y);
								}
								
								nor_3d_init(app, 0);

								// when skill's condition is OK, draw a selectable frame.
								if((app.btl_chr_flg[i]&0x1080000)==0 && !app.stan_skill_list_draw_flg) {
									if(app.btl_pha==6 || app.btl_pha==7){
										// The selectable rectangle starts at x minus half the
										// width, with its top at y minus the height. Slots 0 and 2
										// move it down or right by KEY_DIR_3, and slot 4 moves it
										// right by 10.
										if(y==0) sys_key_req(KEY_DIR_0+app.btl_chr_area[i],offset_x-(app.btl_chr_width[i]>>1)+KEY_DIR_3,offset_y-app.btl_chr_height[i],app.btl_chr_width[i],app.btl_chr_height[i],1,2);
										else if(y==2) sys_key_req(KEY_DIR_0+app.btl_chr_area[i],offset_x-(app.btl_chr_width[i]>>1),offset_y-app.btl_chr_height[i]+KEY_DIR_3,app.btl_chr_width[i],app.btl_chr_height[i],1,2);
										else if(y==4) sys_key_req(KEY_DIR_0+app.btl_chr_area[i],(offset_x-(app.btl_chr_width[i]>>1))+10,offset_y-app.btl_chr_height[i],app.btl_chr_width[i],app.btl_chr_height[i],1,2);
										else sys_key_req(KEY_DIR_0+app.btl_chr_area[i],offset_x-(app.btl_chr_width[i]>>1),offset_y-app.btl_chr_height[i],app.btl_chr_width[i],app.btl_chr_height[i],1,2);
									}
								}
							}
							else
							{
								// A player at 0 hp shows pattern 10 with the same placement.
								// During phases 6 and 7 it still gets a touch area, without the
								// flag check used for living players.
								ptn = 10;
								if ((app.btl_chr_flg2[i] & 4) != 0)
								{
									GSYS.cobj_data_obj[0 + y].transform.position = new Vector3(app.btl_chr_def_trans[i].x + sbn, app.btl_chr_def_trans[i].y + meka_add_y, app.btl_chr_def_trans[i].z + at_rat);
									GSYS.cobj_data_obj[KEY_DIR_24 + y].transform.localPosition = new Vector3(0, -0.1f - meka_add_y, 0);
								}
								else
								{
									GSYS.cobj_data_obj[0 + y].transform.position = new Vector3(app.btl_chr_def_trans[i].x + sbn, app.btl_chr_def_trans[i].y, app.btl_chr_def_trans[i].z + at_rat);
									GSYS.cobj_data_obj[KEY_DIR_24 + y].transform.localPosition = new Vector3(0f, 0f, 0);
								}

								chr_mat_tex_ofs_set (app, i, ptn);
								g3d_req(GSYS.cobj_data_obj[0+app.scr_hensu[269+i]]);
						
								app.trans_mode = 0;
								// when skill is selectable, draw the frame
								if(app.btl_pha==6 || app.btl_pha==7){
									if(!app.stan_skill_list_draw_flg){
										sys_key_req(KEY_DIR_0+app.btl_chr_area[i],offset_x-(app.btl_chr_width[i]>>1),offset_y-app.btl_chr_height[i],app.btl_chr_width[i],app.btl_chr_height[i],1,2);
									}
								}
							}
							// When the player was drawn, the override counter [1] counts down;
							// when it was not drawn, the hide counter [0] counts down instead.
							if(shared_data.non_draw_count[i][1]!=0) {
								shared_data.non_draw_count[i][1]--;
							}
							chr_drawn = true;
						}
					}
				}
				if(!chr_drawn && shared_data.non_draw_count[i][0]!=0) {
					shared_data.non_draw_count[i][0]--;
				}
			} else if(app.btl_short_cut_num < KEY_DIR_4) { // chara drawing for emy
				ft = 0;
				bt = 0;
				
				// Enemy models occupy cobj_data_obj slots from 8 upward, one per enemy slot.
				btl_chr_2d_pos_set(app, i, (8)+i-app.btl_ply_max);
				
				// Top-left corner scaled by the draw rate as a percentage. For example, width 100
				// at rate 80 subtracts 50*80/100 = 40 from down_x.
				offset_x = app.btl_chr_down_x[i] - (app.btl_chr_width[i]>>1) * chr_draw_rate_get (app, i)/100 + app.btl_chr_move_x[i]+shared_data.btl_scr_ofs_x;
				offset_y = app.btl_chr_down_y[i] - app.btl_chr_height[i] * chr_draw_rate_get (app, i)/100 + app.btl_chr_move_y[i];
				
				if(app.btl_chr_hp[i]>0){
					ptn = app.btl_chr_ptn[i];
					temp_y = offset_y;

					// In phase 7, enemies picked as targets are skipped here and drawn again
					// further down with a flash count.
					if(app.btl_pha!=7 || target_set_chk(app, i) !=1)
						emy_draw_ptn_sub(app, i, ptn, (int)(app.btl_chr_img_idx[i]),offset_x, temp_y, chkc3?1:0,0);

					// Draw target selection area
					if(app.btl_pha==6 || app.btl_pha==7){
						if(!((app.btl_com_dat==1 || skill_data_tbl[app.skillIdxSta][3]==4) && CheckBattleAttack(app, i, app.btl_chr_area[i])==0 || (app.btl_com_dat!=1 && app.btl_chr_size[i]!=2 && (skill_data_tbl[app.skillIdxSta][3]==3 || skill_data_tbl[app.skillIdxSta][3]==5) && app.btl_chr_pos[i]!=0 && !app.bcombo_ply_flg))){
							if(!app.stan_skill_list_draw_flg) {
								// Size-4 enemies get two touch areas, one for their area and one
								// for area+3. Each is half the scaled width, and the first starts
								// half a width to the right of offset_x.
								if(app.btl_chr_size[i]==4){
									sys_key_req(KEY_DIR_9+app.btl_chr_area[i]-9,offset_x+(short)(app.btl_chr_width[i]*app.btl_chr_scale[i,0]/2f),
									offset_y-(int)(app.btl_chr_pos_ofsz[i]*90f),
									(short)(app.btl_chr_width[i]*app.btl_chr_scale[i,0]/2f)+ft,(short)(app.btl_chr_height[i]*app.btl_chr_scale[i,1])+bt,1,2);
									sys_key_req(KEY_DIR_9+app.btl_chr_area[i]-9+3,offset_x,
									offset_y-(int)(app.btl_chr_pos_ofsz[i]*90f),
									(short)(app.btl_chr_width[i]*app.btl_chr_scale[i,0]/2f)+ft,(short)(app.btl_chr_height[i]*app.btl_chr_scale[i,1])+bt,1,2);
								}else{
									sys_key_req(KEY_DIR_9+app.btl_chr_area[i]-9,offset_x,offset_y-(int)(app.btl_chr_pos_ofsz[i]*90f),
									(short)(app.btl_chr_width[i]*app.btl_chr_scale[i,0])+ft,(short)(app.btl_chr_height[i]*app.btl_chr_scale[i,1])+bt,1,2);
								}
							}
						}
					}
					
					if(app.btl_pha==7 && target_set_chk(app, i)==1){
						// (sysTim&7)>>1 walks 0..3, so emy_draw_add_cnt cycles 1,2,3,2; for
						// example, sysTim 5 gives index 2 and a count of 3. The count is reset to
						// 0 afterwards so other enemy draws are unaffected.
						int[] at22_ = new int[]{0,1,2,1};
						app.emy_draw_add_cnt = (short)((at22_[(app.sysTim&7)>>1])+1);
						emy_draw_ptn_sub(app, i, ptn, (int)(app.btl_chr_img_idx[i]), offset_x, temp_y, 0, 1);
						app.emy_draw_add_cnt = 0;
					}
					
					nor_3d_init(app, 0);
				// emy is dead
				} else if((app.btl_chr_flg[i]&KEY_DIR_20)!=0) {
					chk_idx = app.btldeathTime;
					if(app.double_atk_death_time>=0) { app.btldeathTime = app.double_atk_death_time; }
					
					rate_8 = chr_draw_rate_get (app, i);
					app.tex_draw_mode = 1;	app.trans_mode = 0;
					// When the fade timer has run out, the enemy is made fully transparent and
					// loses bit 0x20. If non_jaaku_mon_chk returns 0, every transform under its
					// model is moved to layer KEY_DIR_8.
					if (app.btldeathTime<=0) {
						g3d_col_set_chr(app, i, 0f,0f,0f,0.000f, 0 );
						app.btl_chr_flg[i]&=~0x000020;
						if (non_jaaku_mon_chk(app, i) == 0) {
							Transform[] trsa = GSYS.cobj_data_obj[8+i-app.btl_ply_max].GetComponentsInChildren<Transform> ();
							i_max = trsa.Length;	
							for(i1=0;i1<i_max;i1++) {
								trsa[i1].gameObject.layer = KEY_DIR_8;
							}
						}
						app.btldeathTime = (0);
					}
					
					if(app.double_atk_death_time>=0){
						app.double_atk_death_time--;
						// if auto mode under double attack, speed up.
						if(app.btl_auto_flg) {
							// In auto mode the double-attack timer drops by 4 per call in total,
							// and the same hide steps run once it goes below 0.
							app.double_atk_death_time-=3;
							if(app.double_atk_death_time<0) {
								g3d_col_set_chr(app, i, 0f,0f,0f,0.000f, 0 );
								app.btl_chr_flg[i]&=~0x000020;
								if (non_jaaku_mon_chk(app, i) == 0) {
									Transform[] trsa = GSYS.cobj_data_obj[8+i-app.btl_ply_max].GetComponentsInChildren<Transform> ();
									i_max = trsa.Length;	
									for(i1=0;i1<i_max;i1++) {
										trsa[i1].gameObject.layer = KEY_DIR_8;
									}
								}
							}
						}
						app.btldeathTime = (sbyte)(chk_idx); // rollback
					}
					
					app.tex_draw_mode = 0;
				}
			}
			// The reflect drawing timer counts down for characters with flag bit 8192 or flag2 bit
			// 0x4000.
			if((app.btl_chr_flg[i]&8192)!=0 || (app.btl_chr_flg2[i]&0x4000)!=0){
				if(app.btl_ref_draw_time[i]!=0) {
					app.trans_mode = 0;
					app.btl_ref_draw_time[i]--;
				}
			}
		}
		#endregion
		
		#region "effect objects"
		// Effect drawing is requested only outside the result screen.
		if(!app.btl_result_flg) {
			shared_data.draw_3d_flg = 0;
			draw_req_effect(3, 500);
			shared_data.draw_counter = 0;
		}
		
		for(loop_c = 0; loop_c < type_num; loop_c++){
			i = chr_num_pri[loop_c];
			if(i<app.btl_ply_max){ // player
				if(app.btl_efe_obj_id[app.scr_hensu[269+i]]!=null) {
					// A character's effect object follows its model while bit 4 is set outside
					// phases 6 and 7; otherwise it is removed from drawing.
					if((app.btl_chr_flg[i]&4)!=0 && app.btl_pha!=7 && app.btl_pha!=6){
						app.btl_efe_obj_id[app.scr_hensu[269+i]].transform.position = GSYS.cobj_data_obj[0+app.scr_hensu[269+i]].transform.position;
						g3d_req(app.btl_efe_obj_id[app.scr_hensu[269+i]]);
					} else {
						g3d_del_req(app.btl_efe_obj_id[app.scr_hensu[269+i]]);
					}
				}
			}else{ // enemy
				if(app.btl_efe_obj_id_emy[i-app.btl_ply_max]!=null) {
					if((app.btl_chr_flg[i]&4)!=0 && app.btl_pha!=7 && app.btl_pha!=6){
						app.btl_efe_obj_id_emy[i-app.btl_ply_max].transform.position = GSYS.cobj_data_obj[8+i-app.btl_ply_max].transform.position;
						g3d_req(app.btl_efe_obj_id_emy[i-app.btl_ply_max]);
					}else{
						g3d_del_req(app.btl_efe_obj_id_emy[i-app.btl_ply_max]);
					}
				}
			}
		}
		
		if(app.lboss_gokou_id!=null) g3d_req(app.lboss_gokou_id);
	
		// btlemyTime counts down only while an enemy is acting or other_flg bit 8 is set.
		if(app.btlemyTime!=0){
			if(app.btl_act_que_tbl[0]>=app.btl_ply_max || (app.other_flg&0x8)!=0) {
				app.btlemyTime--;
				if(app.btlemyTime==0 && app.btl_com_dat==1) {
					for(ii=0; ii<app.tag_set_idx_max; ii++){
						if(app.btl_tag_set_tbl[ii]!=-1){
							i = app.btl_tag_set_tbl[ii];
							break;
						}
					}
				}
			}
		}
		#endregion
		// Closes the 3D batch opened by gb_3d_init; every character and effect request above is
		// issued before this point.
		draw3d_end();
		i3d_flush(app);

		#region "other draw"
		// Player round counters are drawn only when no skill or movement state is active, the
		// screen scroll has settled, and the acting character lacks bit 4.
		if(app.btl_pha!=KEY_DIR_20 && app.btl_pha!=4 && !app.btl_start_mov && shared_data.btl_scr_ofs_x==shared_data.btl_scr_ofs_x_sub 
			&& app.btl_pha!=6 && app.btl_pha!=7 && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&4)==0){
			for(i=0; i<app.btl_ply_max; i++){
				if((app.btl_chr_flg[i]&0x4000000)!=0 && (app.btl_chr_flg[i]&0x1180000)==0 && app.btl_chr_move_x[i]==0 && app.btl_chr_move_y[i]==0){
					offset_x = pos_x_get(app, i,app.btl_chr_down_x[i]);
					offset_y = pos_y_get(app, i,app.btl_chr_down_y[i]) - app.btl_chr_height[i];
					if(app.scr_hensu[269+i]==2){offset_y += KEY_DIR_ANA_ALL;}
					// Draw round counter under chara
					sval = app.btl_stat_chk_max_cnt[i][KEY_DIR_5] - app.btl_chr_stat_counter[i][KEY_DIR_5];
					// sval is the rounds left, max count minus counter at index KEY_DIR_5. The
					// number is shifted left by 7 per digit so it ends near the character's x.
					draw_kazu_img(app, sval, 1, offset_x-7*kazu_keta_get(app, sval),offset_y,0,0);
				}
			}
		}
		
		for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
			if(app.btl_start_mov){ continue;}
			// The enemy overlay loop skips dead enemies unless they are still fading (bit
			// KEY_DIR_20), and skips every enemy during the start movie.
			if(app.btl_chr_hp[i]<=0 && (app.btl_chr_flg[i]&KEY_DIR_20)==0){continue;}

			// Draw emy's HP
			if(app.btl_pha==7){
				if(app.btl_act_que_tbl[0]<app.btl_ply_max || app.dam_bar_write_flg[i-app.btl_ply_max]){
					emy_hp_bar_draw(app, i, app.btl_chr_down_x[i], app.btl_chr_down_y[i]-(int)(app.btl_chr_pos_ofsz[i]*90f));
				}
				continue;
			}

			if((app.btl_chr_flg[i]&0x4000000)==0 || (app.btl_chr_flg[i]&0x100000)!=0){continue;}

			if(app.btl_pha==KEY_DIR_20 || app.btl_pha==4){ continue;} 
			if(shared_data.btl_scr_ofs_x!=shared_data.btl_scr_ofs_x_sub){ continue;}
			if(app.btl_pha==6 || app.btl_pha==7){ continue;}
			
			offset_x = app.btl_chr_down_x[i];
			// The counter sits above the scaled head height, raised further by pos_ofsz*90 and
			// then by 5.
			offset_y = app.btl_chr_down_y[i]-app.btl_chr_height[i]*chr_draw_rate_get(app, i)/100 - (int)(app.btl_chr_pos_ofsz[i]*90f)-5;

			// Draw round counter over emy
			sval = app.btl_stat_chk_max_cnt[i][KEY_DIR_5]-app.btl_chr_stat_counter[i][KEY_DIR_5];
			draw_kazu_img(app, sval, 1, offset_x-7*kazu_keta_get(app, sval),offset_y,0,0);
		}
		
		tag_sel_draw(app);
		#endregion
		#endregion

		#region draw_btl_extra
		// Later drawing uses the horizontal screen offset screen_ofx.
		set_draw_ofs(screen_ofx,0);
		if(app.btl_pha==4){
			switch(app.btl_effect) {
			// Effect 24 counts down unless bikubiku_flg is set. At zero the phase goes to 5, or
			// back to 2 if the run-away flag is set.
			case 24:
				if(app.btlaniTime!=0 && app.bikubiku_flg==0) {app.btlaniTime--;}
				
				if(app.btlaniTime<=0) {
					if(app.btl_ranaway_flg==false) {
						app.btl_pha = (byte)(5);
					} else {
						app.btl_pha = (2);
					}
				}
				break;
			case 20: case 13: case 14:
				// Hits resolve once btl_acm_mov_wait is 0. Each target entry that is not -1
				// becomes Attack_Target, and c6 keeps the previous target for restoring.
				if(app.btl_acm_mov_wait==0) {
					i = 0;
					for(j=0; j<app.tag_set_idx_max; j++){
						if(app.btl_tag_set_tbl[(j)]!=-1) {
							c6 = app.Attack_Target;
							i1 = app.Attack_Target = app.btl_tag_set_tbl[(j)];	
							// With other_flg bit 8 and weapon 130, the hit is replayed from every
							// enemy passing zen_tag_chk whose area column (area%3) matches the
							// previous target's. Each replay makes that enemy the acting character
							// for the duration of btl_efe_draw, and the acting character is
							// restored afterwards.
							if((app.other_flg&0x8)!=0 && chr_wep_chk(app, app.Attack_Target,130)!=0){
								c7 = app.btl_act_que_tbl[0];
								for(i2=app.btl_ply_max; i2<app.btl_chr_max; i2++){
									if(app.btl_chr_area[c6]%3 == app.btl_chr_area[i2]%3 && zen_tag_chk(app, i2)!=0) {
										app.btl_act_que_tbl[0] = (short)i2;
										btl_efe_draw(app, i1);
										app.Attack_Target = (short)c6;
									}
								}
								app.btl_act_que_tbl[0] = (short)c7;
							}
							else if((app.other_flg&0x8)!=0 && chr_wep_chk(app, app.Attack_Target,131)!=0){
								c7 = app.btl_act_que_tbl[0];
								for(i2=app.btl_ply_max; i2<app.btl_chr_max; i2++){
									if(zen_tag_chk(app, i2)!=0) {
										app.btl_act_que_tbl[0] = (short)i2;
										btl_efe_draw(app, i1);
										app.Attack_Target = (short)c6;
									}
								}
								app.btl_act_que_tbl[0] = (short)c7;
							}
							// wider attack over the attacker's row
							else if((app.other_flg&0x8)!=0 && (chr_wep_chk(app, app.Attack_Target,152)!=0 || chr_wep_chk(app, app.Attack_Target,190)!=0)){
								c7 = app.btl_act_que_tbl[0];
								// c9 is the first area of the acting character's row, so area 7
								// gives 6 and areas 6, 7 and 8 are checked.
								c9 = app.btl_chr_area[c7] - (app.btl_chr_area[c7]%3);
								for(i2=app.btl_ply_max; i2<app.btl_chr_max; i2++){
									if(area_emy_idx_get_sub(app, c9, 1)==i2 || area_emy_idx_get_sub(app, c9+1, 1)==i2
										|| area_emy_idx_get_sub(app, c9+2, 1) == i2){
										app.btl_act_que_tbl[0] = (short)i2;
										btl_efe_draw(app, i1);
										app.Attack_Target = (short)c6;
									}
								}
								app.btl_act_que_tbl[0] = (short)c7;
							}
							else {
								// execute attack
								btl_efe_draw(app, i1);
							}
							// i counts the resolved targets; if it stays 0, the skill's animation
							// and command end.
							i++; // hit count
							
							// When the target is the counter user and the acting character holds
							// one of the spread weapons, the previous target is restored and
							// resolution stops.
							if((app.other_flg&0x8)!=0 && app.Attack_Target==app.btl_counter_use_idx){
								if(chr_wep_chk(app, app.btl_act_que_tbl[0],130)!=0 || chr_wep_chk(app, app.btl_act_que_tbl[0],131)!=0 || chr_wep_chk(app, app.btl_act_que_tbl[0],152)!=0 || chr_wep_chk(app, app.btl_act_que_tbl[0],190)!=0){ app.Attack_Target = (short)c6; break; }
							} 
						}
					}
					if(i==0) { // no valid hit
						app.btl_pha = KEY_DIR_20; // finish skill animation and commands
					}
					app.atk_hit_draw_flg=app.atk_hit_draw_flg2=false;
				} else {
					app.btl_acm_mov_wait--;
					// The wait counter counts down; at 0, not_flip_cnt is set to 2.
					if(app.btl_acm_mov_wait==0) {app.not_flip_cnt=2;}
				}
				break;
				
			case 21:
				// Effect 21 is an escape. While btlaniTime runs, the escaping enemy, or every
				// living enemy for a full escape, gets bit 8; removal happens at 0.
				if(app.btlaniTime!=0){
					if(app.btl_all_esc_flg==false) {
						app.btl_chr_flg[app.btl_act_que_tbl[0]]|=8;
					} else{
						for(i=app.btl_ply_max;i<app.btl_chr_max;i++){
							if(app.btl_chr_hp[i]>0){ app.btl_chr_flg[i]|=8; }
						}
					}
				}
				else{
					if(app.btlaniTime==0){
						if(app.btl_all_esc_flg==false) {
							if((app.btl_chr_flg2[app.btl_act_que_tbl[0]]&0x20000000)!=0) {
								// When the leader with flag2 bit 0x20000000 leaves under
								// leader_kouka KEY_DIR_6, every other enemy with hp left gets four
								// parameter changes, and a log line in Japanese or English is
								// added per enemy. leader_kouka then becomes -1.
								if(app.leader_kouka == KEY_DIR_6) {
									for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
										if(app.btl_chr_hp_write[i]>0 && app.btl_act_que_tbl[0]!=i) {
											para_chg_dat_set(app, i, KEY_DIR_ANA_ALL,10,0,5,8,11,KEY_DIR_ANA_ALL,(1));
											para_chg_dat_set(app, i, KEY_DIR_ANA_ALL,KEY_DIR_4,1,5,8,KEY_DIR_0,KEY_DIR_ANA_ALL,(1));
											para_chg_dat_set(app, i, KEY_DIR_ANA_ALL,KEY_DIR_10,2,5,8,KEY_DIR_1,KEY_DIR_ANA_ALL,(1));
											para_chg_dat_set(app, i, KEY_DIR_ANA_ALL,KEY_DIR_16,3,5,8,14,KEY_DIR_ANA_ALL,(1));
											if(japan) {
												btl_msg_log_set2(app, "ダメな隊長が居なくなったので敵はやる気が出た！",60);
											} else {
												btl_msg_log_set2(app, "With the leader gone, enemy morale has increased!",60);
											}
										}
									}
								}
								app.leader_kouka = -1;
							}
							// Removal clears area data, hp and flags, keeping only the 0x25400000
							// bits of flag2. It hides the model, rechecks positions, drops the
							// enemy from the queue and updates the counters.
							area_data_del(app, app.btl_act_que_tbl[0]);
							
							app.btl_chr_hp[app.btl_act_que_tbl[0]] = 0;app.btl_chr_hp_write[app.btl_act_que_tbl[0]] = 0;
							app.btl_chr_flg[app.btl_act_que_tbl[0]] = 0;app.btl_chr_flg2[app.btl_act_que_tbl[0]]&=0x25400000;app.btl_chr_stat[app.btl_act_que_tbl[0]] = 0;
							app.btl_chr_alpha[app.btl_act_que_tbl[0]] = 0;
							g3d_col_set_chr(app, app.btl_act_que_tbl[0], app.btl_chr_col[app.btl_act_que_tbl[0],0],app.btl_chr_col[app.btl_act_que_tbl[0],1], 
								app.btl_chr_col[app.btl_act_que_tbl[0],2],0.000f, 0);
							btl_emy_pos_chg_chk(app);
							btl_que_chr_del(app, app.btl_act_que_tbl[0]);
							app.btl_mst_max--;
							app.btl_chr_death++;
							
							// When all the enemies are gone (excluding chests), end the battle
							if (app.btl_mst_max - app.takara_num <= 0 && emy_zenmetu_chk(app) == 0)
							{
								app.btl_pha = 5;
								app.other_flg |=KEY_DIR_4;
								break;
							}
							
							// Otherwise the battle returns to phase 1 with no acting character.
							app.btl_pha = 1;
							app.act_chr_flg = false;
						} else {
							// A full escape removes every living enemy, goes to phase 5, marks all
							// enemy slots' chests as opened and sets takara_num to 0.
							for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
								if(app.btl_chr_hp[i]>0) {
									area_data_del(app, i);
									app.btl_chr_hp[i] = 0;app.btl_chr_hp_write[i] = 0;
									app.btl_chr_flg[i] = 0;app.btl_chr_flg2[i]&=0x25400000;app.btl_chr_stat[i] = 0;
									btl_emy_pos_chg_chk(app);
									btl_que_chr_del(app, i);
									app.btl_mst_max--;
									app.btl_chr_death++;
									app.btl_chr_alpha[i] = 0;
									g3d_col_set_chr(app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1],app.btl_chr_col[i,2],0.000f, 0);
								}
							}
							app.btl_pha = 5;
							app.btl_all_esc_flg = false;
							
							for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
								app.kibako_open_chr_flg[i-app.btl_ply_max] = true;
							}
							app.takara_num = 0;
						}

						for(i=app.btl_ply_max; i<app.btl_chr_max; i++){
							app.dam_bar_write_flg[i-app.btl_ply_max] = false; // Reset state of HP bar
						}
					}
				}
				break;
				
			default:
				i = 0;
				// Runs only when the low two bits of btl_moji_flg are clear. c2 counts live
				// targets whose skill effect was polled.
				if((app.btl_moji_flg&3)==0) {
					c1 = c2 = 0;
					for(j=0; j<app.tag_set_idx_max; j++){
						if(app.btl_tag_set_tbl[(j)]!=-1){
							i1 = app.Attack_Target = app.btl_tag_set_tbl[(j)];
							c3 = skill_effect_draw_end(app, app.Attack_Target);
							if(c3!=0) {
								c1 = c3;
							}
							c2++;
						}
					}
					
					if(c2==0){
						// With no targets left and no effect buffer entry still playing, the skill
						// animation ends.
						if(app.battle_efe_idx==-1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx]==-1) { 
							app.btl_pha = KEY_DIR_20; // finish skill animation and commands
						}
					}
				}
				c1 = i = 0;
				break;
			}
		}else if(app.btl_pha==KEY_DIR_21){
			i = 0;
			app.damage_wait = (0);
			for(j=0; j<app.tag_set_idx_max; j++){
				if(app.btl_tag_set_tbl[(j)]!=-1){
					stat_chg_draw(app, app.btl_tag_set_tbl[(j)],app.btl_chr_drain_damage[app.btl_tag_set_tbl[(j)]]);
					i++;
				}
			}
			if(app.btl_move_wait<=0){ app.btlaniTime--; }
			if(i==0) {
				app.btl_pha = KEY_DIR_20; // finish skill animation and commands
			}
		}else{
			if(shared_data.btl_scr_ofs_x==0) {
				// Status icons are drawn with a zero draw offset if any of the 6 icon timers is
				// nonzero; the offset is restored afterwards.
				for(i=0;i<6;i++){
					if(app.stat_icon_draw_time[(i)]!=0)break; 
				}
				if(i!=6) {
					set_draw_ofs(0,0);
					btl_stat_ptn_draw(app, 1);
					set_draw_ofs(screen_ofx,0);
				}
			}
		}
		// for damage shake
		if(app.dam_ani_time!=0){
			gb_3d_init(app, 1);

			for(i=0;i<app.btl_chr_max;i++){
				if(app.btl_chr_hp[i]<=0) {continue;} 
				// Looks for a pending damage request for character i. j equal to dam_req_idx_max
				// means no request was found.
				for(j=0; j<app.dam_req_idx_max; j++){
					if(i==app.req_dam_tbl[j][0] && (app.req_dam_tbl[j][2]!=0 || app.req_dam_tbl_num[j]!=0)){ break; }
				}
				
				if(j!=app.dam_req_idx_max) {
					i1 = i;
					// A reflected hit is counted against the acting character. If that character
					// is a player, the damage shake stops at once.
					if(reflect_chk (app, i1,0)!=0) {
						i1 = app.btl_act_que_tbl[0];
					}
					if(i1<app.btl_ply_max) {
						app.dam_ani_time = (0);
					}
				}
			}
					
			i3d_flush(app);
			if(app.dam_ani_time!=0){app.dam_ani_time--;}
			// In auto mode the shake always ends after one call.
			if(app.btl_auto_flg){
				app.dam_ani_time = 0;
			}
		}
			
		if(app.btl_pha==4 || app.btl_pha==KEY_DIR_18){ // In motion
			 // Animation timers advance only in motion phases, and unless an enemy delay is
			 // running for effect KEY_DIR_12 outside auto mode. atk_btl_wait is used up first.
			 if(app.btlemyTime==0 || app.btl_act_que_tbl[0]<app.btl_ply_max || app.btl_effect!=KEY_DIR_12 || app.btl_auto_flg){
				if(app.atk_btl_wait!=0){
					app.atk_btl_wait--;
				} else {
				 if(app.btlaniTime>0) {
					if(app.btl_move_wait<=0){
		
						app.btlaniTime--;
						if(app.kaiwa_flg){
							if(app.btl_auto_flg) {
								// During conversation in auto mode, btlaniTime drops by 2 per call
								// instead of 1.
								app.btlaniTime--; // auto mode counts down twice
							}
						}
		
						if(app.kaiwa_flg){
							// Read as (at least 10 elapsed ticks AND select pressed) OR a negative
							// timer. Either one ends the conversation animation by setting the
							// timer to 0.
							if((app.startbtlaniTime-app.btlaniTime)>=10 && (app.joyTrg&_KEY_DIR_SELECT)!=0 || app.btlaniTime<0){
								app.btlaniTime = 0;
							}
						}
					}
				 }
				 if(app.btlaniTime2>-1) {
					app.btlaniTime2--;
				 }
				}
			}
		}
			
		#endregion
		// combo counter
		if(app.skl_combo_draw_num>1 && !app.result_start_flg){
			s_tmp = 0;
			// When these script variables, flags and player command-wait conditions all hold,
			// s_tmp moves the combo counter 122 to the left.
			if(app.scr_hensu[KEY_DIR_8]>=160 && player_num_get(app)>=5 && app.scr_hensu[393]==113){
				if(app.scr_flg[137]==0 || app.scr_hensu[KEY_DIR_6]*3+app.scr_hensu[KEY_DIR_7]!=10){
					if((app.btl_chr_flg2[app.btl_act_que_tbl[0]]&0x02000000)==0 && app.btl_pha==2 && !app.bcombo_ply_flg && !app.btl_start_mov && app.btl_act_que_tbl[0]<app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]]&4)==0){
						s_tmp = 122;
					}
				}
			}
			// (-screen_ofx)*(-1) equals screen_ofx. The digits start at 868 and move left by 8 per
			// extra digit.
			draw_ptn(app, 244, 895+(-screen_ofx)*(-1)-s_tmp, 118);
			draw_btl_kazu_img(app, app.skl_combo_draw_num,1,868-(kazu_keta_get(app, app.skl_combo_draw_num)-1)*8+(-screen_ofx)*(-1)-s_tmp,113,0,1,0);
		}
		
		#region camera setting
		// camera flash
		for(i=0;i<3;i++){
			// Each of the 3 flash slots fills the screen on every 4th tick. Its color is packed as
			// r<<KEY_DIR_4 | g<<8 | b, so a channel of 1.0 contributes 255.
			if(cam_flush_flg[i]) {
				if((cam_flush_tim[i]%4==0)){
					__setColor(app, 
						(((int)(cam_flush_col[i].r*255.0f))<<KEY_DIR_4)
					   |(((int)(cam_flush_col[i].g*255.0f))<<8)
					   |(((int)(cam_flush_col[i].b*255.0f))) );
					_fillRect(-screen_ofx,0,screen_width,640);
					cam_flush_num[i]--;
				}
				// The tick counter runs only while flashes remain; when the count reaches 0, the
				// slot's flag is cleared.
				if(cam_flush_num[i]!=0) {
					cam_flush_tim[i]++;
				}
				else {
					cam_flush_flg[i] = false;
				}
			}
		}
		
		// The second queue check, with mode 1, is skipped after results start or in shortcut mode.
		if(!app.result_start_flg && app.btl_short_cut_num<KEY_DIR_4){
			que_tbl_move_chk(app, 1);
		}
		// tag_area_draw_wait counts down by one per call until it reaches 0.
		if(app.tag_area_draw_wait>0){
			app.tag_area_draw_wait--;
		}
		#endregion
	}
}
