/*
 * Resolves battle targeting on the shared GameLib state. btl_tuigeki_chk either runs a counter for
 * a living, qualifying character, or, when the struck character is down, may start a follow-up
 * attack on a target chosen through fast_tag_set and nor_atk_tag_set. Targets are gathered by
 * calling btl_target_reset and then btl_target_set, which appends to the 200-slot btl_tag_set_tbl.
 * skl_target_set turns a shape code and a grid area into such calls for one character, a whole
 * side, a row, a column or a block of cells. Indices below btl_ply_max are the player side and the
 * rest up to btl_chr_max are enemies; areas below 9 form the player grid and 9-17 the enemy grid,
 * three by three. The other helpers set status and hit flags, cap record counters, pick positions,
 * and count down queued sound, BGM and movement requests one step per call.
 */
using UnityEngine;

public partial class   gameSystem
{
    /// <summary>
    /// Has two exclusive outcomes for character idx: a counter against the head of btl_act_que_tbl,
    /// after which it returns, or, if no counter ran and idx is down or flagged, a chance of an
    /// extra attack on another target.
    /// </summary>
    void  btl_tuigeki_chk( gameSystem.GameLib app, int idx )
    {
        string	str;
        string	str2;

        int  i;
        int  ujc;
        int  atk_target;
        int  tov;
        
        atk_target = 0;
        ujc = 0;

   	if (app.btl_chr_hp[idx] > 0)
   	{
       	      // Any one trigger is enough: flag bits 0x08000800, status bit 0x8000, command 9 or 2
       	      // together with flag bit 0x10000, or formation type 8 while idx is on the player
       	      // side.
       	      if( ((app.btl_chr_flg[idx] & 0x08000800)!=0) || ((app.btl_chr_stat[idx] & 0x8000)!=0) || ( ((app.btl_com_dat == 9) || (app.btl_com_dat == 2) ) && ((app.btl_chr_flg[idx] & 0x00010000)!=0) ) || (app.btl_jinkei_type == 8 && (idx < app.btl_ply_max) ) )
              {
        	      // The counter is blocked by flag bit 0x100000, by any status bit in 0x0d00, or
        	      // by other_flg bit 8. That bit is raised below, so only one counter runs until
        	      // the bit is cleared again.
        	      if( ((app.btl_chr_flg[idx]&0x00100000)==0) && ((app.other_flg & 8)==0) && ((app.btl_chr_stat[idx] & 0x0d00)==0) )
                      {
            	      // When sys_save[KEY_DIR_10] is 1, any character still carrying flag bit 2
            	      // with a nonzero move offset has the offset zeroed and loses bit 2 before
            	      // the counter starts.
            	      for(i = 0; i < app.btl_chr_max; i++ )
               	      {
                   		      if( ((app.btl_chr_flg[i]&0x00000002)!=0) && (app.sys_save[KEY_DIR_10]==1) )
                  		      {
                                      if( ((int)app.btl_chr_move_x[i] != 0) || ((int)app.btl_chr_move_y[i] != 0) ) 
                                      {
                         		            app.btl_chr_move_x[i] = 0;
                        		            app.btl_chr_move_y[i] = 0;
                        		            app.btl_chr_flg[i] &= ~0x00000002;
                      		            }
                  		      }
              	      }
            	      // Puts the battle into phase 4 as a command-1 action by the current
            	      // Attack_Target. That target is saved in keep_Target so the follow-up branch
            	      // below can return to it.
            	      app.skl_combo_num = app.skl_combo_draw_num = app.skl_combo_draw_num_sub = 0;
            	      app.btl_pha = 4;
            	      app.other_flg |= 8;
            	      app.keep_Target = app.Attack_Target;
            	      app.btl_act_chr_idx = app.Attack_Target;
            	      app.btl_com_dat = 1;
            	      app.moji_time = 6;
            	      // The weapon checks choose the hit pattern. Every pattern writes per-enemy
            	      // results into nor_atk_hit_flg, and the wide patterns loop only over indices
            	      // from btl_ply_max upward.
            	      if( chr_wep_chk( app, idx , 0x82 )!=0)
             				{
                			for(i = app.btl_ply_max; i < app.btl_chr_max; i++ )
                				{
                    			app.nor_atk_hit_flg[i] = false;
                    			// 0x82 pattern: tests each enemy that passes zen_tag_chk and whose
                    			// area has the same area % 3 as the queue head's area. For
                    			// example, a head in area 10 matches enemies in areas 10, 13 and
                    			// 16.
                    			if((app.btl_chr_area[app.btl_act_que_tbl[0]] % 3 == app.btl_chr_area[i] % 3) && zen_tag_chk( app, i ) !=0)
                    			{
                        			atk_hit_chk( app, idx, i, 1);
                              	app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                    			}
                				}
             				}
             				else if( chr_wep_chk( app, idx, 0x83 )!=0)
             				{
                			// 0x83 pattern: every enemy passing zen_tag_chk is tested.
                			for(i = app.btl_ply_max; i < app.btl_chr_max; i++ )
                				{
                    			app.nor_atk_hit_flg[i] = false;
                    			if( zen_tag_chk( app, i ) !=0)
                    			{
                        			atk_hit_chk( app, idx, i, 1);
                              	app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                    			}
                				}
             				}
             				else if( (chr_wep_chk( app, idx, 0x98 )!=0) || (chr_wep_chk( app, idx, 0xbe )!=0)  )
             				{
                			// 0x98 or 0xbe pattern: atk_target is the first area of the head's
                			// three-area band, so area 13 gives 12. Enemies that
                			// area_emy_idx_get_sub reports for areas 12, 13 and 14 are tested.
                			atk_target = app.btl_chr_area[app.btl_act_que_tbl[0]] - (app.btl_chr_area[app.btl_act_que_tbl[0]] % 3);
                			for(i = app.btl_ply_max; i < app.btl_chr_max; i++ )
                				{
                    			app.nor_atk_hit_flg[i] = false;
                    			if( (area_emy_idx_get_sub( app, atk_target, 1 ) == i) || (area_emy_idx_get_sub( app, (atk_target+1), 1 ) == i) || (area_emy_idx_get_sub( app, (atk_target+2), 1 ) == i) )
                        				{
                            			if(zen_tag_chk( app, i ) != 0)
                            			{
                                			atk_hit_chk( app, idx, i, 1);
                                    	app.nor_atk_hit_flg[i] = app.attack_hit_flg;
                            			}
                        				}
               		 			}
             				}
             				else
             				{
            	     			// Any other weapon tests only the queue head, and its result is
            	     			// copied from attack_hit_flg.
            	     			atk_hit_chk( app, idx, app.btl_act_que_tbl[0], 1);
               				app.nor_atk_hit_flg[app.btl_act_que_tbl[0]] = app.attack_hit_flg;
             				}
             				// btlaniTime and startbtlaniTime start at 15; btlaniTime drops to 9
             				// when btl_auto_flg is true.
             				app.btlaniTime = app.startbtlaniTime = (sbyte)15;
             				app.atk_btl_wait = 0;
             				if( app.btl_auto_flg == true)
             				{
            	    				app.btlaniTime = 9;
             				}
             				// A player-side counter raises flag bit 2 on the counterer and uses
             				// effect 0x0d. It logs a "countered!" line with the name from
             				// scr_hensu[269 + idx] and passes 10 to bskill_gauge_add for that
             				// character.
             				if(idx < app.btl_ply_max)
             				{
                 				app.btl_chr_flg[idx] |= 2;
                 				app.btl_effect = 0x0d;
                 				// Hit effects are requested only for a landed hit, only while both
                 				// btl_auto_flg and btl_auto_flg_chg_chk_flg are false, and only
                 				// when sys_save[KEY_DIR_10] is 1.
                 				if( app.attack_hit_flg == true && app.btl_auto_flg == false && app.btl_auto_flg_chg_chk_flg == false && (app.sys_save[KEY_DIR_10]==1) )
                				{
                    			if(  (chr_wep_chk( app, idx, 0x82 )!=0) || (chr_wep_chk( app, idx, 0x83 )!=0) || (chr_wep_chk( app, idx, 0x98 )!=0 ) || (chr_wep_chk( app, idx, 0xbe )!=0) )
                    			{
                        			// For the wide patterns, one effect is requested per enemy hit
                        			// using a 1-based target number (i + 1). battle_efe_idx ends
                        			// up holding the value for the last enemy hit.
                        			for(i = app.btl_ply_max; i < app.btl_chr_max; i++ )
                        			{
                            			if( app.nor_atk_hit_flg[i] == true )
                            			{
                                			app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, (i + 1) );
                            			}
                        			}
                    			}
                    			else
                        			app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, (app.btl_act_que_tbl[0]+1) );
                				}
                				// The counterer's current btl_chr_sp_write value is kept in
                				// btl_keep_sp.
                				app.btl_keep_sp = app.btl_chr_sp_write[idx];
                				if(japan)
                				{
                    					// The japan flag selects Japanese or English text; both
                    					// versions pass 20 as the last argument of
                    					// btl_msg_log_set.
                    					str	= string.Format( "{0}の", get_chr_name( app, app.scr_hensu[269+idx] ) );
                    					str2	="カウンター！";
                    					btl_msg_log_set( app, str, str2,20 );
                				}
                				else
                				{
                    					str	= string.Format( "{0} ", get_chr_name( app, app.scr_hensu[269+idx] ) );
                    					str2	="countered!";
                    					btl_msg_log_set( app, str, str2,20 );
                				}
                				bskill_gauge_add( app, app.scr_hensu[269+idx], 10 );
            	     		}else
            	     		{
                				// An enemy counter uses effect 0x14, removes flag bit 2 from the
                				// queue head and sets btlemyTime to 4, or 2 under btl_auto_flg.
                				// Its effect request does not depend on sys_save[KEY_DIR_10].
                				app.btl_effect = 0x14;
                				app.btl_chr_flg[app.btl_act_que_tbl[0]] &= ~0x00000002;
                				app.btlemyTime = 4;
                				if( app.btl_auto_flg == true)
                				{
                					app.btlemyTime = 2;
            					}
            	     			if( app.attack_hit_flg == true && app.btl_auto_flg == false && app.btl_auto_flg_chg_chk_flg == false )
            	     			{
               	 				app.battle_efe_idx = (short)btl_nor_atk_efe_set( app, idx, (app.btl_act_que_tbl[0]+1) );
               				}
            	     			if(japan)
            	     			{
              						str	= string.Format( "{0}の", emy_name_get( app, idx ) );
              						str2	="カウンター！";
              						btl_msg_log_set( app, str, str2,20 );
               				}
               				else
               				{
                						str	= string.Format( "{0} ", emy_name_get( app, idx ) );
                						str2	="countered!";
                						btl_msg_log_set( app, str, str2,20 );
               				}
							
             				}
             				// Storing idx in btl_counter_use_idx and returning here keeps the
             				// follow-up branch from also running after a counter.
             				app.btl_counter_use_idx = (short)idx;
             				return;
        		}
   	        }
	 }
   	// Follow-up branch: reached when no counter ran and idx is at or below 0 HP or has flag bit
   	// 0x20000.
   	if(app.btl_chr_hp[idx]<= 0 || ((app.btl_chr_flg[idx] & 0x20000)!=0) )
   	{
       	   	// Both other_flg bits 0x10 and 0x20 must be clear. NextRandom % 100 is then compared
       	   	// with datk_rand_get for the queue head, so a return of 30 lets 30 of the 100 possible
       	   	// remainders pass.
       	   	if( ( (app.other_flg & 0x30)==0) &&  (NextRandom(app)%100 < datk_rand_get( app, app.btl_act_que_tbl[0] )) )
       	   	{
           			// Nothing further happens unless living_chr_get in mode 1 counts at least one
           			// enemy with btl_chr_hp_write above 0.
           			ujc = living_chr_get( app, 1);
           			if(ujc != 0)
           			{
               			// Resets per-character attack state on every slot. Characters with flag
               			// bit 2 lose their move offset unless flg2 bit 0x800000 was set, and that
               			// bit is cleared in either case.
               			for( i = 0 ; i < app.btl_chr_max ; i++)
               			{
                   			if( ((app.btl_chr_flg[i] & 2)!=0) )
                   			{
                      			if( ((app.btl_chr_flg2[i] & 0x800000)==0) )
                       				{
                           			app.btl_chr_move_x[i] = 0;
                           			app.btl_chr_move_y[i] = 0;
                       				}
                       				app.btl_chr_flg2[i] &= ~0x800000;
                   			}
                   			app.dam_keep_tbl[i] = 0;
                   			app.over_kill_num[i] = 0;
                   			app.renkei_atk_chr_idx[i] = 0;
                   			app.btl_chr_flg2[i] &= ~0x80000;
               			}
               			btl_attack_dat_set( app );
               			// Setting other_flg bit 0x20 stops this branch from firing again until the
               			// bit is cleared. Clearing bit 8 reopens the counter check.
               			app.other_flg |= 0x20;
               			app.other_flg &= ~0x08;
               			app.atk_tuigeki_flg = false;
               			// The new attack aims at the target saved by the counter branch when
               			// keep_Target holds one; keep_Target is then reset to -1.
               			if(app.keep_Target != -1)
               			{
                   				idx = app.keep_Target;
               			}
               			app.atk_btl_wait = 0;
               			app.damage_wait = 0;
               			app.keep_Target = -1;
               			tov = idx;
               			// If that target is also down or flagged 0x20000, fast_tag_set is called
               			// for its side (0 for players, 1 for enemies). Attack_Target is then taken
               			// from selUse, offset by btl_ply_max for enemies.
               			if(app.btl_chr_hp[idx]<= 0 || ((app.btl_chr_flg[idx] & 0x20000)!=0))
               			{
                   			if(idx < app.btl_ply_max)
                   			{
                       			fast_tag_set( app, 0 );
                       			app.Attack_Target = (short)app.selUse;
                   			}
                   			else
                   			{
                       			fast_tag_set( app, 1 );
                       			app.Attack_Target = (short)(app.selUse + app.btl_ply_max);	
                   			}
               			}
               			// The queue head gets flag bit 2, and nor_atk_tag_set turns the chosen
               			// target into the final Attack_Target before message 0x14f is queued.
               			app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 0x00000002;
               			app.Attack_Target = (short)nor_atk_tag_set( app, app.btl_act_que_tbl[0], app.Attack_Target );
               			item_kouka_msg_set( app, 0x14f , 0);
           			}
       		    }
   	}
    }

   	/// <summary>
   	/// Stores idx in the first -1 slot of btl_tag_set_tbl and returns the index actually stored.
   	/// That index differs from idx when the cover or reflect step redirects it. If all 200 slots
   	/// are filled, nothing is stored and idx comes back unchanged.
   	/// </summary>
   	short btl_target_set( GameLib app, int idx )
   	{
       	   	int	i;
       	   	int	j;

       	   	// emy_attack_flg is raised when the queue head is a player and the target is an enemy;
       	   	// btl_target_reset clears it except in phase 5.
       	   	if ( (idx >= app.btl_ply_max) && (app.btl_act_que_tbl[0] < app.btl_ply_max) )
       	   	{
           			app.emy_attack_flg = true;
       	   	}
		
       	   	for(i = 0 ; i < (200) ; i++)
       	   	{
           			if(app.btl_tag_set_tbl[i] == -1)
           			{
               			// Redirects are skipped in phases 6, 7 and KEY_DIR_10.
               			if( ((app.btl_pha != 7) && (app.btl_pha != 6) && (app.btl_pha != KEY_DIR_10)) )
               			{
                   			// The cover check applies only to a player target other than the
                   			// actor. The command must be 1, or 9 or 2 with a skill whose
                   			// skill_data_tbl column 2 is below 6. If btl_chr_kabau_get returns a
                   			// different index j, j becomes the stored target and kabau_chr_idx[j]
                   			// keeps the original.
                   			if( idx < app.btl_ply_max )
                   			{
                       			if( idx != app.btl_act_que_tbl[0] )
                       			{
                           			if( (app.btl_com_dat == 9) || (app.btl_com_dat == 2) || (app.btl_com_dat == 1) )
                           			{
                               			if( (app.btl_com_dat == 1) || (skill_data_tbl[app.skillIdxSta][2] < 6) )
                               			{
                                   				j = idx;
                                   				j = btl_chr_kabau_get( app, j );
                                   				if(j != -1)
                                   				{
                                       				if( idx != j )
                                       				{
                                           				app.kabau_chr_idx[j] = (short)idx;
                                           				kabau_set( app, idx, j );
                                           				idx = j;
                                       				}
                                   				}
                               			}
                           			}
                       			}
                   			}

                   			// When reflect_chk reports a reflect on a target other than the actor,
                   			// the target becomes the actor, btl_ref_draw_time is set to 3 and
                   			// reflect_cnt grows by 5.
                   			if( (idx != app.btl_act_que_tbl[0]) && reflect_chk( app, idx, 1) != 0)
                   			{
                       			app.btl_ref_draw_time[idx] = 3;
                       			idx = app.btl_act_que_tbl[0];
                       			app.reflect_cnt += 5;
                   			}
   	           			}
               			// tag_set_idx_max is kept at one past the highest slot filled so far.
               			app.btl_tag_set_tbl[i] = (short)idx;
                   			if(app.tag_set_idx_max < (i + 1) )
                   			{
                      				app.tag_set_idx_max = (short)(i + 1);
                   			}
                   			// top_tag_idx keeps the target with the smallest (area - 9) % 3. For
                   			// enemies in areas 11 and 12 the values are 2 and 0, so the one in
                   			// area 12 replaces the other; on a tie the earlier target stays.
                   			if( (app.top_tag_idx == -1) || (((app.btl_chr_area[idx] - 9) % 3) < ((app.btl_chr_area[app.top_tag_idx] - 9)) % 3) )
                   			{
                       				app.top_tag_idx = (sbyte)idx;
                   			}
               			break;
           			}
       	   	}
       	   	return (short)(idx);
   	}

   	/// <summary>
   	/// Empties the target list before a new round of btl_target_set calls, which treat -1 as a free
   	/// slot. Also clears all 18 area flags and the reflect counters.
   	/// </summary>
   	void btl_target_reset( GameLib app )
   	{
       	   	int	i;

       	   	app.reflect_cnt = 0;
       	   	app.reflect_cnt_keep = 0;
       	   	if( app.btl_pha != 5 )
       	   	{
           			app.emy_attack_flg = false;
       	   	}
       	   	for( i = 0; i < (200) ; i++ )
       	   	{
           			app.btl_tag_set_tbl[i] = -1;
       	   	}
       	   	for( i = 0; i < 18; i++)
       	   	{
           			app.btl_chr_tag_area_flg[i] = false;
       	   	}
       	   	app.tag_set_idx_max = 0;
       	   	app.top_tag_idx = -1;
   	}

   	/// <summary>
   	/// Converts a shape code tag and a chosen area into btl_target_set calls and sets the covered
   	/// cells in btl_chr_tag_area_flg. The side is chosen by area: below 9 is the player side, 9 or
   	/// more the enemy side.
   	/// </summary>
   	void	skl_target_set( GameLib	app, int idx, int tag, int area )
   	{
       		int	i;
       		int	j;
       		int	str_area = 0;
       		int	end_area = app.btl_ply_max;
       		int	area_no = 0;
       		int	area_end = 9;
       		// Marks characters already added by the current shape.
       		bool[]	target_check_tbl = new bool[11];

       		for( i = 0; i < 11; i++)
       		{
           			target_check_tbl[i] = false;
       		}
       		// By default the scan covers player indices 0 to btl_ply_max - 1 and areas 0-8. An
       		// area of 9 or more switches it to enemy indices and areas 9-17.
       		if(area >= 9)
       		{
           			str_area = app.btl_ply_max;
           			end_area = app.btl_chr_max;
           			area_no	 = 9;
           			area_end = 18;
       		}
       		// A plain command-1 attack by a player actor, or a combo in phase 6 or 7, ignores the
       		// passed tag. The tag comes from the actor's weapon instead: 6 for 0x82, KEY_DIR_3 for
       		// 0x83, 9 for 0x98 or 0xbe, and 0 otherwise.
       		if( ((app.btl_com_dat == 1) && (app.btl_act_que_tbl[0] < app.btl_ply_max) ) || ( ( app.bcombo_ply_flg && ((app.btl_pha == 7) || (app.btl_pha == 6)) )  ) )
       		{
           			tag = 0;
           			if( chr_wep_chk( app, app.btl_act_que_tbl[0], 0x82) != 0)
           			{
             				               tag = 6;
           			}
           			else if( chr_wep_chk( app, app.btl_act_que_tbl[0], 0x83 )!=0)
           			{
               			tag = KEY_DIR_3;
           			}
           			else if( (chr_wep_chk( app, app.btl_act_que_tbl[0], 0x98 )!=0) || chr_wep_chk( app, app.btl_act_que_tbl[0], 0xbe )!=0)
           			{
               			tag = 9;
           			}
       		}
       		// Single target: in phase 2 the character is looked up from area with
       		// area_chr_idx_get. A negative index adds nothing and flags no area.
       		if(tag == 0 || tag == 2 || tag == 4 || tag == 1 )
       		{
           			if(app.btl_pha == 2)
           			{
               			idx = area_chr_idx_get( app, area );
           			}
           			if(idx >= 0)
           			{
               			btl_target_set( app, idx );
               			app.btl_chr_tag_area_flg[app.btl_chr_area[idx]] = true;
           			}
       		}
       		else if(tag == KEY_DIR_5 || tag == KEY_DIR_6 )
       		{
           			// KEY_DIR_5 or KEY_DIR_6: every character on both sides passing zen_tag_chk is
           			// added, and all 18 area flags are set.
           			for( i = 0 ; i < app.btl_chr_max ; i++)
           			{
               			if( zen_tag_chk( app, i ) !=0)
               			{
                   				btl_target_set( app, i );
               			}
           			}
           			for( i = 0; i < 18; i++)
           			{
               			app.btl_chr_tag_area_flg[i] = true;
           			}
       		}
       		else if(tag >= KEY_DIR_3 )
       		{
           			// Reached by any tag at or above KEY_DIR_3 that the earlier tests did not
           			// take, including 9, 10, 11, 6, 7, 3 or 5 if they are that large. When
           			// skill_data_tbl column 2 is 6 or more, the side bounds are reset from area,
           			// and the enemy flag range ends at KEY_DIR_6 instead of 18.
           			if(skill_data_tbl[app.skillIdxSta][2] >= 6){
               			if(area < 9)
               			{
                   			str_area = 0;
                   			end_area = app.btl_ply_max;
                   			area_no = 0;
                   			area_end = 9;
               			}
               			else
               			{
                   			str_area = app.btl_ply_max;
                   			end_area = app.btl_chr_max;
                   			area_no = 9;
                   			area_end = KEY_DIR_6;
               			}
           			}

           			j = 0;
           			// Adds every character of the side that passes zen_tag_chk, then flags the
           			// side's areas.
           			for( i = str_area; i < end_area ; i++)
           			{
               			if( zen_tag_chk( app, i ) !=0)
               			{
                   				btl_target_set( app, i );
               			}
           			}
           			for( i = area_no; i < area_end; i++)
           			{
               			app.btl_chr_tag_area_flg[i] = true;
           			}
       		}
       		else if(tag == 9 || tag == 10)
       		{
           			int	line;
           			line = (area / 3);
           			if(area >= 9){
               				line = (area - 9) / 3;
           			}
           			// Adds each living character (HP above 0, flag bits 0x01080000 clear) whose
           			// btl_chr_pos equals line. On the enemy side, an enemy that
           			// area_emy_idx_get_sub reports for any of the band's three areas is added as
           			// well.
           			for( i = str_area; i < end_area; i++)
           			{
               				if( ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i]&0x01080000)==0))  && target_check_tbl[i] == false)
               				{
                   					if( line == app.btl_chr_pos[i] )
                   					{
                       					btl_target_set( app, i );
                   					}
                   					else
                   					{
                       					if(area >= 9)
                       					{
                           					int	area_tmp = area - (area % 3);
                           					if(	(area_emy_idx_get_sub( app, area_tmp, 1 ) == i) ||
                               				(area_emy_idx_get_sub( app, (area_tmp + 1), 1 ) == i) ||
                               				(area_emy_idx_get_sub( app, (area_tmp + 2), 1 ) == i) )
                           					{
                               					btl_target_set( app, i );
                               					target_check_tbl[i] = true;
                           					}
                       					}
                   					}
               				}
           			}
           			// Flags the three cells that share area / 3; area 14 flags 12, 13 and 14.
           			for( i = area_no; i < area_end; i++)
           			{
               			if( (area / 3) == (i / 3) )
               			{
                   			app.btl_chr_tag_area_flg[i] = true;
               			}
           			}
       		}
       		else if(tag == 11 || tag == KEY_DIR_0 )
       		{
           			// 2x2 block: area, the neighbour area + (1 - (area % 3) / 2), and the two
           			// cells 3 further on. The neighbour is area + 1 when area % 3 is 0 or 1 and
           			// area itself when it is 2. So area 4 covers 4, 5, 7 and 8, while area 5
           			// covers only 5 and 8.
           			for( i = str_area; i < end_area; i++)
           			{
               			if( ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i]&0x01080000)==0)) && target_check_tbl[i] == false)
               			{
                   				// Players are matched by their own btl_chr_area; enemies by whom
                   				// area_emy_idx_get_sub in mode 1 reports in those cells.
                   				if(i < app.btl_ply_max)
                   				{
                       					if( ( app.btl_chr_area[i] == area) || (app.btl_chr_area[i] == (area + (1 - ((area % 3) / 2) ) )) || (app.btl_chr_area[i] == (area + 3)) || (app.btl_chr_area[i] == (area + 3 + (1 - ((area % 3) / 2) ) )) )
                       					{
                           				btl_target_set( app, i );
                           				target_check_tbl[i] = true;
                       					}
                   				}
                   				else
                   				{
                       				if(	(area_emy_idx_get_sub( app, area, 1 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area + (1 - ((area % 3) / 2) )), 1 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area + 3), 1 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area + 3 + (1 - ((area % 3) / 2) )), 1 ) == i) )
                       					{
                           				btl_target_set( app, i );
                           				target_check_tbl[i] = true;
                       					}
                   				}
               			}
           			}
           			// Only cells inside the side's area range get flagged. For area 7 on the
           			// player side, cells 10 and 11 fall outside and only 7 and 8 are flagged.
           			for( i = area_no; i < area_end; i++)
           			{
               			if(	(i == area) ||
               				(i == (area + (1 - ((area % 3) / 2) )) ) ||
               				(i == (area + 3)) ||
               				(i == (area + 3 + (1 - ((area % 3) / 2) )) ) )
               			{
                   			app.btl_chr_tag_area_flg[i] = true;
               			}
           			}
       		}
       		else if(tag == KEY_DIR_1 || tag == 14 )
       		{
           			// Cross shape: area, the block shape's neighbour, the cells 3 before and 3
           			// after, and area - ((area % 3 + 1) >> 1). That last cell is area itself when
           			// area % 3 is 0 and area - 1 otherwise. Area 4 covers 4, 5, 7, 1 and 3; area 3
           			// covers 3, 4, 6 and 0.
           			for( i = str_area; i < end_area; i++)
           			{
               			if(( (app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i]&0x01080000)==0) ) && target_check_tbl[i] == false)
               			{
                   				if(i < app.btl_ply_max)
                   				{
                       					if( (app.btl_chr_area[i] == area) || (app.btl_chr_area[i] == (area + (1 - ((area % 3) / 2) ) ))
                           				|| (app.btl_chr_area[i] == (area + 3)) || (app.btl_chr_area[i] == (area - 3)) || (app.btl_chr_area[i] == (area - (((area % 3) + 1) >> 1))) )
                       					{
                           					btl_target_set( app, i );
                           					target_check_tbl[i] = true;
                       					}
                   				}
                   				else
                   				{
                       				// Unlike the block shape, enemies here are looked up with
                       				// area_emy_idx_get_sub mode 2.
                       				if(	(area_emy_idx_get_sub( app, area, 2 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area + (1 - ((area % 3) / 2) )), 2 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area + 3), 2 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area - 3), 2 ) == i) ||
                           				(area_emy_idx_get_sub( app, (area - (((area % 3) + 1) >> 1)), 2 ) == i) )
                       					{
                           					btl_target_set( app, i );
                           					target_check_tbl[i] = true;
                       					}
                   				}
               			}
           			}
           			for( i = area_no; i < area_end; i++)
           			{
               			if(	(i == area) ||
               				(i == (area + (1 - ((area % 3) / 2) )) ) ||
               				(i == (area + 3)) ||
               				(i == (area - 3)) ||
               				(i == (area - (((area % 3) + 1) >> 1))) )
               			{
                   			app.btl_chr_tag_area_flg[i] = true;
               			}
           			}
       		}
       		else if(tag == 6 || tag == 7)
       		{
           			if(tag == 6 || tag == 7)
           			{
               			// point is area % 3. Players match on their own area % 3; enemies on who
               			// occupies areas 9 + point, 12 + point and 15 + point. Area 16 gives point
               			// 1 and areas 10, 13 and 16.
               			int	point = area % 3;
               			for( i = str_area; i < end_area; i++)
               			{
                   			if( ( (app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i]&0x01080000)==0) ) && target_check_tbl[i] == false)
                   			{
                       				if(i < app.btl_ply_max)
                       				{
                           					if( point == (app.btl_chr_area[i] % 3) )
                           					{
                               					btl_target_set( app, i );
                               					target_check_tbl[i] = true;
                           					}
                       				}
                       				else
                       				{
                           				if(	(area_emy_idx_get_sub( app, (9 + point), 1 ) == i) ||
                               				(area_emy_idx_get_sub( app, (9 + point + 3), 1 ) == i) ||
                               				(area_emy_idx_get_sub( app, (9 + point + 6), 1 ) == i) )
                           					{
                               					btl_target_set( app, i );
                               					target_check_tbl[i] = true;
                           					}
                       				}
                   			}
               			}
               			// area_no is 0 or 9, both multiples of 3, so i % 3 selects the same column
               			// on either side.
               			for( i = area_no; i < area_end; i++)
               			{
                   			if( point == (i % 3) )
                   			{
                       				app.btl_chr_tag_area_flg[i] = true;
                   			}
               			}
           			}
       		}
       		else if(tag == 3 || tag == 5)
       		{
           			// First band: players in areas 0-2, enemies in areas 9-11, or any character
           			// with btl_chr_size 2. Each must have HP above 0 and flag bits 0x01080000
           			// clear.
           			for( i = str_area; i < end_area ; i++)
           			{
               			if( (( (i < app.btl_ply_max) && (app.btl_chr_area[i] < 3) )) || ( (i >= app.btl_ply_max) && ((app.btl_chr_area[i] - 9) < 3 ))
               				|| app.btl_chr_size[i] == 2 )
               			{
                   			if( ((app.btl_chr_hp[i] > 0) && ((app.btl_chr_flg[i]&0x01080000)==0)) )
                   			{
                       				btl_target_set( app, i );
                   			}
               			}
           			}
           			// Flags areas area_no to area_no + 2 whether or not anyone was added.
           			for( i = area_no; i < area_no+3; i++)
           			{
               			app.btl_chr_tag_area_flg[i] = true;
           			}
       		}
   	}

    /// <summary>
    /// Mode 0 sets the bits of flg in btl_chr_stat; for an enemy it also sets its
    /// stat_icon_draw_time entry (offset by btl_ply_max) to KEY_DIR_28. Any other mode clears those
    /// bits.
    /// </summary>
    void btl_stat_flg_set( GameLib app , int idx, int flg, int mode )
    {
        if(mode == 0)
        {
            app.btl_chr_stat[idx] |= flg;
            if(idx >= app.btl_ply_max)
            {
                app.stat_icon_draw_time[(idx - app.btl_ply_max)] = KEY_DIR_28;
            }
        }
        else
        {
            app.btl_chr_stat[idx] &= ~flg;
        }
    }

    /// <summary>
    /// Counts the leading nonzero entries of btl_get_skill[idx]. The first 0 ends the count, and 30
    /// is returned when none of the first 30 entries is 0.
    /// </summary>
    int now_get_skill_max( GameLib app, int idx )
    {
        int	num;
        for(num = 0; num < 30; num++)
        {
            if(app.btl_get_skill[idx][num] == 0)
            {
                break;
            }
        }
        return num;
    }

   	/// <summary>
   	/// Counts characters with btl_chr_hp_write above 0. Mode 1 scans enemy indices and any other
   	/// mode scans player indices; mode 2 also skips players with any status bit in 0xc00.
   	/// </summary>
   	int	living_chr_get( GameLib app, int mode )
   	{
       		int	skip;
       		int	i;
       		int	end;
       		int	num;

       		skip = 0;
       		i = 0;
       		end = app.btl_ply_max;
       		num = 0;

       		if(mode == 1)
       		{
           			skip = app.btl_ply_max;
           			i	 = skip;
           			end  = app.btl_chr_max;
       		}
       		for(i = skip; i < end ; i++)
       		{
           			if(app.btl_chr_hp_write[i] > 0)
           			{
               			if( (mode == 2) && ((app.btl_chr_stat[i] & 0xc00)!=0) )
               			{
                   			continue;
               			}
               			num++;
           			}
       		}

       		return num;
   	}

    /// <summary>
    /// Updates the scr_hensu record selected by id idx and clamps it at that record's ceiling. An
    /// id not listed changes nothing.
    /// </summary>
    void Update_Counter(GameLib app, int idx, int data )
    {
        switch(idx)
        {
		    // Additive record: data is added through sint_add and the total is cut back to
		    // 999999999, so 999999990 plus 20 is stored as 999999999. Only the upper bound is
		    // enforced.
		    case 0x0449:
			    sint_add( app, app.scr_hensu, (1097), data );
			    if( sint_get( app, app.scr_hensu, ( 1097 ) ) >= (999999999) )
			    {
				    sint_set( app, app.scr_hensu, ( 1097 ), 999999999 );
			    }
		    break;
	    
                    case 0x044b:
			    sint_add( app, app.scr_hensu, (1099), data );
			    if( sint_get( app, app.scr_hensu, (1099) ) >= (999999999) )
			    {
				    sint_set( app, app.scr_hensu, ( 1099 ), 999999999 );
			    }
		    break;

                      case 0x044d:
			    sint_add( app, app.scr_hensu, (1101), data );
			    if( sint_get( app, app.scr_hensu, (1101) ) >= (999999999) )
			    {
				    sint_set( app, app.scr_hensu, ( 1101 ), 999999999 );
			    }
		    break;

                        case 0x03eb:
			    // Same additive pattern on a long value, with a ceiling of 9999999999.
			    slong_add( app, app.scr_hensu, (1003), data );
			    if( slong_get( app, app.scr_hensu, (1003) ) >= 9999999999L )
			    {
				    slong_set( app, app.scr_hensu, ( 1003 ), 9999999999L );
			    }
		    break;

	        // Same additive pattern with a ceiling of 999999.
	        case 0x03f0:
                        sint_add( app, app.scr_hensu, (1008), data );
                        if( sint_get( app, app.scr_hensu,(1008) ) >= (999999) )
		        {
			           sint_set( app, app.scr_hensu, (1008), 999999 );
		        }
	        break;

	        // Best-value record: only a data larger than the stored short replaces it, and the new
	        // value is capped at 999.
	        case 0x03f5:
		    if( data > app.scr_hensu[(1013)] )
		    {
		    	    app.scr_hensu[(1013)] = (short)data;
				if(app.scr_hensu[(1013)] >= (1000))
                        {
                            app.scr_hensu[(1013)] = (1000-1);
                        }	
		    }
		    break;

         	    case 0x03f2:
		    if( data > app.scr_hensu[(1010)] )
		    {
		    	    app.scr_hensu[(1010)] = (short)data;
				if(app.scr_hensu[(1010)] >= (1000))
                        {
                            app.scr_hensu[(1010)] = (1000-1);
                        }	
		    }
		    break;

           	    case 0x043d:
                           	sint_add( app, app.scr_hensu, (1085), data );
                           	if( sint_get( app, app.scr_hensu,(1085) ) >= (999999999) )
		          	{
			          	sint_set( app, app.scr_hensu, (1085), 999999999 );
		          	}
		    break;

           	   	// Best-value record: data is first clamped to 999999 and then stored only if it
           	   	// beats the current value.
           	   	case 0x044f:
			    if( data > (999999) )
			    {
				      data	= (999999);
			    }
			    if(data > sint_get( app, app.scr_hensu, (1103) ) )
			    {
			    	   sint_set( app, app.scr_hensu, (1103), data );
			    }
		    break;

           	   	case 0x03f3:
			    if( data > (999999) )
			    {
				      data	= (999999);
			    }
			    if(data > sint_get( app, app.scr_hensu, (1011) ) )
			    {
			    	   sint_set( app, app.scr_hensu, (1011), data );
			    }
		    break;

           	    // Added straight to the short and capped at 999; 990 plus 20 becomes 999.
           	    case 0x0451:
		    app.scr_hensu[(1105)] += (short)data;
		    if(app.scr_hensu[(1105)] >= (999))
		    {
		    	    app.scr_hensu[(1105)] = (999);
		    }
		    break;

        }
    }

    /// <summary>
    /// Ors flg into btl_chr_flg[idx] and sets attack_hit_flg. When req_dam_tbl[0][0] is -1, it also
    /// sets btlaniTime to 0 and moves to phase 5. The two methods below do the same for
    /// btl_chr_flg2 and btl_chr_flg3.
    /// </summary>
    void btl_chr_flg_set( GameLib app, int idx, int flg )
    {
        app.btl_chr_flg[idx] |= flg;
        app.attack_hit_flg = true;
        if(app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = (sbyte)0;
		    app.btl_pha = 5;
        }
    }

    void btl_chr_flg_set2( GameLib app, int idx, int flg )
    {
        app.btl_chr_flg2[idx] |= flg;
        app.attack_hit_flg = true;
        if(app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = (sbyte)0;
		    app.btl_pha = 5;
        }
    }

    void btl_chr_flg_set3( GameLib app, int idx, int flg )
    {
        app.btl_chr_flg3[idx] |= flg;
        app.attack_hit_flg = true;
        if(app.req_dam_tbl[0][0] == -1)
        {
            app.btlaniTime = (sbyte)0;
		    app.btl_pha = 5;
        }
    }

    int btl_chr_kabau_get( GameLib app, int idx )
    {
        int	target = -1;

        return target;
    }

    void kabau_set( GameLib app, int target_idx, int k_idx )
    {
    }

    void btl_emy_pos_chg_chk( GameLib app )
    {
    }

    /// <summary>
    /// Picks a position from area_check or selUse. keep_area starts at area_check - 1 and is
    /// returned as is when no living character matches.
    /// </summary>
    int emy_pos_sel_get( GameLib app, int mode, int add )
    {
        int	tmp;
        int	i;
        int	j;
        int	keep_area;
        keep_area = (app.area_check - 1);
        // Mode 0 steps through area % 3 values in the direction given by add: add 1 goes 0, 1, 2,
        // 0; any other value goes 0, 2, 1, 0. Up to three values are tried, stopping at the first
        // living enemy whose (area - 9) % 3 equals tmp, and the result is that enemy's (area - 9)
        // + add. For example, area_check 4 with add 1 gives tmp 2, and a living enemy in area 11
        // yields 3.
        if(mode == 0)
        {
            if(add != 1)
            {
                tmp = 1;
                if((app.area_check % 3) == 0)
                {
                    tmp = 2;
                }
                else if((app.area_check % 3) == 1)
                {
                    tmp = 0;
                }
            }
            else if((app.area_check % 3) == 0)
            {
                tmp = 1;
            }
            else if((app.area_check % 3) == 1)
            {
                tmp = 2;
            }
            else
            {
                tmp = 0;
            }
            for(i = 0; i < 3; i++)
            {
                for(j = app.btl_ply_max; j < app.btl_chr_max ; j++)
                {
                    if( ( ( (app.btl_chr_area[j] - 9) % 3) == tmp) && app.btl_chr_hp[j] > 0)
                       {
                           keep_area = (((app.btl_chr_area[j] - 9) + add));
                           break;
                        }
                }
                if(j != app.btl_chr_max)
                {
                    break;
                }
                if(add != 1)
                {
                    if((tmp % 3) == 0)
                    {
                        tmp = 2;
                    }
                    else if((tmp % 3) == 1)
                    {
                        tmp = 0;
                    }
                    else
                    {
                        tmp = 1;
                    }
                }
                else if((tmp % 3) == 0)
                {
                    tmp = 1;
                }
                else if((tmp % 3) == 1)
                {
                    tmp = 2;
                }
                else
                {
                    tmp = 0;
                }
            }
        }
        else if(mode == 1)
        {
            // Mode 1: tmp is 1 when area_check / 3 is 0 and 0 otherwise. Two rows are tried, and
            // the first living enemy whose (area - 9) / 3 equals tmp gives (area - 9) - 1.
            tmp = 0;
            if( ((app.area_check / 3) == 0 ))
            {
                tmp = 1;
            }
            for(i = 0; i < 2; i++)
            {
                for(j = app.btl_ply_max; j < app.btl_chr_max ; j++)
                {
                    if(( ( (app.btl_chr_area[j] - 9) / 3) == tmp) && app.btl_chr_hp[j] > 0)
                    {
                        keep_area = ((app.btl_chr_area[j] - 9) - 1);
                        break;
                    }
                }
                if(j != app.btl_chr_max)
                {
                    break;
                }
                if(tmp == 0)
                {
                    tmp = 1;
                }
                else if(tmp == 1)
                {
                    tmp = 0;
                }
            }
        }
        else if(mode == 2)
        {
            // Mode 2 and the final branch use the same logic. tmp starts one step from
            // btl_chr_pos[selUse] in the add direction. The first living player whose btl_chr_pos
            // % 3 equals tmp is returned as a character index, not an area.
            if(add != 1)
            {
                tmp = 1;
                if(app.btl_chr_pos[app.selUse] == 0)
                {
                    tmp = 2;
                }
                else if(app.btl_chr_pos[app.selUse] == 1)
                {
                    tmp = 0;
                }
            }
            else
            {
                tmp = 0;
                if(app.btl_chr_pos[app.selUse] == 0)
                {
                    tmp = 1;
                }
                else if(app.btl_chr_pos[app.selUse] == 1)
                {
                    tmp = 2;
                }
            }
            for(i = 0; i < 3; i++)
            {
                for(j = 0; j < app.btl_ply_max ; j++)
                {
                    if(( (app.btl_chr_pos[j] % 3) == tmp) && app.btl_chr_hp[j] > 0)
                    {
                        keep_area = j;
                        break;
                    }
                }
                if(j != app.btl_ply_max)
                {
                    break;
                }
                if(add != 1)
                {
                    if((tmp % 3) == 0)
                    {
                        tmp = 2;
                    }
                    else if((tmp % 3) == 1)
                    {
                        tmp = 0;
                    }
                    else
                    {
                        tmp = 1;
                    }
                }
                else if((tmp % 3) == 0)
                {
                    tmp = 1;
                }
                else if((tmp % 3) == 1)
                {
                    tmp = 2;
                }
                else
                {
                    tmp = 0;
                }
            }
        }
        else
        {
            if(add != 1)
            {
                tmp = 1;
                if(app.btl_chr_pos[app.selUse] == 0)
                {
                    tmp = 2;
                }
                else if(app.btl_chr_pos[app.selUse] == 1)
                {
                    tmp = 0;
                }
            }
            else
            {
                tmp = 0;
                if(app.btl_chr_pos[app.selUse] == 0)
                {
                    tmp = 1;
                }
                else if(app.btl_chr_pos[app.selUse] == 1)
                {
                    tmp = 2;
                }
            }
            for(i = 0; i < 3; i++)
            {
                for(j = 0; j < app.btl_ply_max ; j++)
                {
                    if(( (app.btl_chr_pos[j] % 3) == tmp) && app.btl_chr_hp[j] > 0)
                    {
                        keep_area = j;
                        break;
                    }
                }
                if(j != app.btl_ply_max)
                {
                    break;
                }
                if(add != 1)
                {
                    if((tmp % 3) == 0)
                    {
                        tmp = 2;
                    }
                    else if((tmp % 3) == 1)
                    {
                        tmp = 0;
                    }
                    else
                    {
                        tmp = 1;
                    }
                }
                else if((tmp % 3) == 0)
                {
                    tmp = 1;
                }
                else if((tmp % 3) == 1)
                {
                    tmp = 2;
                }
                else
                {
                    tmp = 0;
                }
            }
        }
        return keep_area; 
    }

    /// <summary>
    /// Queues one sound: the id goes into req_sound[0] and the delay, counted in snd_req_chk calls,
    /// into req_sound[1]. Under btl_auto_flg the delay is divided by 4 with integer division, so 10
    /// becomes 2. A new request overwrites a pending one.
    /// </summary>
    void snd_req_set( GameLib app, int no, int wait )
    {
        if((app.btl_auto_flg))
        {
            wait = (wait / 4);
        }
        app.req_sound[0] = (sbyte)no;
         app.req_sound[1] = (sbyte)wait;
    }

    /// <summary>
    /// On each call, a pending sound (req_sound[0] not -1) plays through snd_req_sub once its
    /// counter is 0 or less; otherwise the counter drops by one. So a wait of 2 plays on the third
    /// call.
    /// </summary>
    void snd_req_chk( GameLib app )
    {
        if(app.req_sound[0] != -1)
        {
            if(((int)app.req_sound[1]) <= 0)
            {
                app.req_sound[1] = (sbyte)0;
                snd_req_sub(app, app.req_sound[0], 1);
                app.req_sound[0] = (sbyte)-1;
            }
            else
            {
                app.req_sound[1] = (sbyte)(((int)app.req_sound[1]) - 1);
            }
        }
        // keep_bgm_wait counts down on its own, and bgm_req starts keep_bgm_no on the call that
        // brings it to 0.
        if((app.keep_bgm_wait) != 0)
        {
            app.keep_bgm_wait = (sbyte)(((int)app.keep_bgm_wait) - 1);
            if(app.keep_bgm_wait == 0)
            {
                bgm_req(app, app.keep_bgm_no);
            }
        }
    }

    /// <summary>
    /// Starts movement table req_tbl_no for character idx: slot 0 holds mode, slot 1 the table
    /// number and slot 2 the step. The step is zeroed first because chr_mov_req_tbl reads it as the
    /// current step and its return becomes the next step.
    /// </summary>
    void chr_mov_req_tbl_sub( GameLib app, int idx, int req_tbl_no, int mode, int wait )
    {
        app.btl_chr_req_mov_dat[idx][0] = (sbyte)mode;
        app.btl_chr_req_mov_dat[idx][1] = (sbyte)req_tbl_no;
        app.btl_chr_req_mov_dat[idx][2] = (sbyte)0;
        app.btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(app, idx, app.btl_chr_req_mov_dat[idx][1], app.btl_chr_req_mov_dat[idx][2], app.btl_chr_req_mov_dat[idx][0], wait);
    }

    /// <summary>
    /// Advances an active request (slot 0 not -1) by one step with wait 0. A returned step of -1
    /// ends the request and resets the slots to -1, 0, 0, the idle state this check skips.
    /// </summary>
    void chr_mov_tbl_req_chk( GameLib app, int idx )
    {
        if(app.btl_chr_req_mov_dat[idx][0] != -1)
        {
            app.btl_chr_req_mov_dat[idx][2] = (sbyte)chr_mov_req_tbl(app, idx, app.btl_chr_req_mov_dat[idx][1], app.btl_chr_req_mov_dat[idx][2], app.btl_chr_req_mov_dat[idx][0], 0);
            if(app.btl_chr_req_mov_dat[idx][2] == -1)
            {
                app.btl_chr_req_mov_dat[idx][0] = (sbyte)-1;
                app.btl_chr_req_mov_dat[idx][1] = (sbyte)0;
                app.btl_chr_req_mov_dat[idx][2] = (sbyte)0;
            }
        }
    }
}
