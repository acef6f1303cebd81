/*
 * Handles a battle fighter's death and keeps the action-order queue in step. Fighters below
 * btl_ply_max are party members. Fighters at or above it are enemies, and idx-btl_ply_max indexes
 * their per-enemy tables. btl_death_set zeroes HP and calls btl_chr_clear, then btl_que_chr_del.
 * For enemies it also adds up exp, gold, skill points, drops, quest counts and effect cleanup, and
 * it can recurse to kill the other living enemies. The queue helpers treat
 * btl_chr_max-btl_chr_death as the number of filled queue slots, out of eleven. jskill_chk sets
 * the flags a fighter starts the battle with.
 */
using UnityEngine;

public partial class gameSystem
{

	/// <summary>
	/// Only mode 0 lets an enemy with the box bit take the treasure-opening path. The recursive
	/// call at the end always passes 0.
	/// </summary>
	void  btl_death_set(GameLib app,int idx,int mode)
	{
		int		t1;
		int		n1,n2;
		int		h1 	= 1;
		int		i1 	= 1;
		int		r1 	= 1;
		bool	b1 	= false;
		bool	b2 	= false;
		bool	b3 	= false;
		bool	b6 	= false;
		bool	b7 	= false;

		if( idx >= app.btl_ply_max && ( app.btl_chr_flg2[idx] & 4 ) != 0 )
		{
			b6	= true;
		}
		if( ( app.btl_chr_flg2[idx] & 0x2000000 ) != 0 )
		{
			b7	= true;
		}

		// The dying fighter is at the head of the action queue, so the in-progress combo state is
		// dropped.
		if( idx == app.btl_act_que_tbl[0] )
		{
			app.other_flg			|= KEY_DIR_4;
			app.bcombo_ply_flg	= false;
		}

		if( ( app.btl_chr_flg[idx] & 0x2000000 ) != 0 )
		{
			b2	= true;
		}

		if( ( app.btl_chr_flg3[idx] & 0x80 ) != 0 )
		{
			b3	= true;
		}

		// 敵
		if( ( app.btl_chr_flg2[idx] & 0x20000000 ) != 0 )
		{
			// One pass gives every enemy with displayed HP above zero four parameter changes. The
			// log line is written once per such enemy.
			if( app.leader_kouka == KEY_DIR_6 )
			{
				n1 = app.btl_ply_max;
				for( ; n1<app.btl_chr_max; n1++ )
				{
					if( app.btl_chr_hp_write[n1] > 0 )
					{
						this.para_chg_dat_set(app,n1,KEY_DIR_ANA_ALL,10,0,5,8,11,KEY_DIR_ANA_ALL,1);
						this.para_chg_dat_set(app,n1,KEY_DIR_ANA_ALL,KEY_DIR_4,1,5,8,KEY_DIR_0,KEY_DIR_ANA_ALL,1);
						this.para_chg_dat_set(app,n1,KEY_DIR_ANA_ALL,KEY_DIR_10,2,5,8,KEY_DIR_1,KEY_DIR_ANA_ALL,1);
						this.para_chg_dat_set(app,n1,KEY_DIR_ANA_ALL,KEY_DIR_16,3,5,8,14,KEY_DIR_ANA_ALL,1);

						if( gameSystem.japan ) this.btl_msg_log_set(app,"ダメな隊長が倒れたことで敵はやる気が出た！",string.Empty,KEY_DIR_28);
						else				this.btl_msg_log_set(app,"With the leader gone, enemy morale has increased!",string.Empty,KEY_DIR_28);
					}
				}
			}
			// Reset whenever a fighter with this bit dies, so the effect fires only once.
			app.leader_kouka	= -1;
		}

		// A box enemy whose number is outside 156 to 161 and is not yet opened only opens. Its HP
		// becomes 1, the treasure and open animation are queued, and the return skips all death
		// handling. On a second death the opened flag lets it fall through to normal death.
		if( mode == 0 && idx >= app.btl_ply_max && ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 256 ) != 0 )
		{
			if( app.btl_emy_no[idx-app.btl_ply_max] < 156 || app.btl_emy_no[idx-app.btl_ply_max] >= 162 )
			{
				if( app.kibako_open_chr_flg[idx-app.btl_ply_max] == false )
				{
					this.get_takara_set(app,idx,0);

					app.btl_chr_hp[idx]		= 1;
					app.kibako_open_flg	= true;
					app.kibako_open_chr_flg[idx-app.btl_ply_max]	= true;
					app.kibako_set_flg	= false;
					app.kibako_idx		= (sbyte)idx;
					app.takara_num--;

					// Enemy animation objects use slot 8 plus the enemy index.
					this.btl_obj_animation_req(8+(idx-app.btl_ply_max),this.emy_anime_name_tbl[1],0f,0);
					this.obj_ani_end_set(app,8+(idx-app.btl_ply_max),this.emy_anime_name_tbl[0]);
					return;
				}
			}
			else
			{
				this.hako_break_chk(app,idx);
			}
		}

		// The held effect is killed and its handle marked -1 so it is not killed twice.
		this.efe_kill(app.edri_efe_buf_keep[idx]);
		app.edri_efe_buf_keep[idx]	= -1;

		app.btl_chr_hp[idx]			= 0;
		app.btl_chr_hp_write[idx]	= 0;
		// The queue delete runs before btl_chr_death is increased. Its shift bound therefore still
		// counts this fighter's slot.
		this.btl_chr_clear(app,idx);
		this.btl_que_chr_del(app,idx);

		app.btl_chr_death++;
		if( idx < app.btl_ply_max )
		{
			app.btl_ply_death++;
			// scr_hensu[269+idx] maps the party slot to a member id. That id indexes the member
			// tables at 800 and 832 and btl_efe_obj_id.
			app.scr_hensu[800+app.scr_hensu[269+idx]]	= 0;
			app.scr_hensu[832+app.scr_hensu[269+idx]]	= 0;

			if( app.btl_efe_obj_id[app.scr_hensu[269+idx]] != null )
			{
				GameObject.Destroy(app.btl_efe_obj_id[app.scr_hensu[269+idx]]);
				app.btl_efe_obj_id[app.scr_hensu[269+idx]]	= null;

				// Any destroyed GameObject sets the unload request flag.
				GSYS.res_unload_req_flg	= 1;
			}

			app.guilty_amr_cnt[idx]		= 0;

			if( b7 )
			{
				this.btl_chr_scale_req_set(app,idx,(int)(app.btl_chr_scale_kp[idx,0]*100),KEY_DIR_18,10);
			}

			// btl_chr_clear does not touch btl_chr_add_agl3, so this bonus survives. Example: an
			// agility keep of 73 adds 14.
			if( this.chr_amr_chk(app,idx,250) != 0 )
			{
				app.btl_chr_add_agl3[idx]	+= (short)(app.btl_chr_agl_keep[idx] / 5);
			}
		}
		else
		{
			if( this.non_jaaku_mon_chk(app,idx) == 0 )
			{
				// The death effect plays only for enemy numbers below 150, from 156 to 161, or 168
				// and up. Numbers 3 and 4 get six effects staggered at delays 0, 10, 20 and 30,
				// and the last handle is kept in battle_efe_idx.
				if( app.btl_emy_no[idx-app.btl_ply_max] < 150 ||
					( app.btl_emy_no[idx-app.btl_ply_max] >= 156 && app.btl_emy_no[idx-app.btl_ply_max] < 162 ) ||
					app.btl_emy_no[idx-app.btl_ply_max] >= 168 )
				{
					int[]	p_pos	= new int[3];

					this.efe_pos_set(app,idx,0,p_pos);

					if( app.btl_emy_no[idx-app.btl_ply_max] == 3 || app.btl_emy_no[idx-app.btl_ply_max] == 4 )
					{
						this.effect_request(168,p_pos[0],p_pos[1],p_pos[2],idx+1,0,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
						this.effect_request(165,p_pos[0],p_pos[1],p_pos[2],idx+1,10,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
						this.effect_request(168,p_pos[0]+20,p_pos[1],p_pos[2],idx+1,10,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
						this.effect_request(168,p_pos[0]+10,p_pos[1]-20,p_pos[2],idx+1,20,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
						this.effect_request(165,p_pos[0],p_pos[1],p_pos[2],idx+1,20,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
						app.battle_efe_idx	= (short)this.effect_request(168,p_pos[0]-10,p_pos[1]+20,p_pos[2],idx+1,30,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
					}
					else
					{
						app.battle_efe_idx	= (short)this.effect_request(165,p_pos[0],p_pos[1],p_pos[2],idx+1,0,this.btl_efe_size_get(app,idx),new Vector3(0f,0f,0f),new Vector3(0f,0f,0f));
					}
				}
			}

			app.btl_mst_max--;

			this.area_data_del(app,idx);

			// When hoshoku_flg is set, no rewards, skill points or drops are counted.
			if( app.hoshoku_flg == false )
			{
				n2 = n1 = 0;
				if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 2048 ) != 0 )
				{
					// The *100/100 leaves the value unchanged. Worked example: exp 37 and gold 12
					// with bit 2048 give 370 and 120. With btl_esc_flg and flg2 0x400000 that
					// becomes 740 and 240, and scr_flg[140]==2 then gives 1110 and 360.
					n2	+= app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3]*100/100 * 10;
					n1	+= app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4]*100/100 * 10;
				}
				else
				{
					n2	+= app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_3]*100/100;
					n1	+= app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_4]*100/100;
				}

				if( app.btl_esc_flg == true && ( app.btl_chr_flg2[idx] & 0x400000 ) != 0 )
				{
					n2	= n2*200/100;
					n1	= n1*200/100;
				}

				if( app.btl_esc_flg == true && ( app.btl_chr_flg2[idx] & 0x20000000 ) != 0 )
				{
					n2	= n2*150/100;
					n1	= n1*150/100;
				}
				if( app.scr_flg[140] == 2 )
				{
					n2	= n2*150/100;
					n1	= n1*150/100;
				}
				else if( app.scr_flg[140] == 3 )
				{
					n2	+= n2;
					n1	+= n1;
				}


				if( app.over_kill_num[idx] > 1 )
				{
					// The overkill bonus is 5% per extra kill, with a minimum of 1. Example:
					// over_kill_num 3 with n2=370 adds 37 bonus exp.
					t1	= n2 * (5*(app.over_kill_num[idx]-1)) / 100;
					if( t1 <= 0 ) t1 = 1;
					app.btl_get_exp_bonus	+= t1;

					t1	= n1 * (5*(app.over_kill_num[idx]-1)) / 100;
					if( t1 <= 0 ) t1 = 1;
					app.btl_get_gold_bonus	+= t1;
				}

				app.btl_get_exp		+= n2;
				app.btl_get_gold	+= n1;

				app.btl_get_exp_bonus	+= n2*(h1-1);
				app.btl_get_gold_bonus	+= n1*(r1-1);

				// This chooses the base skill points. Monster bit 2 gives 10, and monster bit 4 or
				// an enemy number below KEY_DIR_18 gives KEY_DIR_18, each plus an agility tier
				// bonus. Otherwise the base is KEY_DIR_3 when btl_esc_flg is false, or 1 to 5 by
				// agility tier. Example: agility 200 with size 2 gives 4*5=20.
				if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 2 ) != 0 )
				{
					n1 = 10;
					if( app.btl_chr_agl[idx] >= 250 )		n1 += KEY_DIR_28;
					else if( app.btl_chr_agl[idx] >= 190 )	n1 += KEY_DIR_18;
					else if( app.btl_chr_agl[idx] >= 130 )	n1 += KEY_DIR_8;
					else if( app.btl_chr_agl[idx] >= 70 )	n1 += 10;
				}
				else if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 4  ) != 0 || app.btl_emy_no[idx-app.btl_ply_max] < KEY_DIR_18 )
				{
					n1 = KEY_DIR_18;
					if( app.btl_chr_agl[idx] >= 250 )		n1 += KEY_DIR_28;
					else if( app.btl_chr_agl[idx] >= 190 )	n1 += KEY_DIR_18;
					else if( app.btl_chr_agl[idx] >= 130 )	n1 += KEY_DIR_8;
					else if( app.btl_chr_agl[idx] >= 70 )	n1 += 10;
				}
				else
				{
					if( app.btl_esc_flg == false )
					{
						n1 = KEY_DIR_3;
						this.tr_gauge_add(app,idx,4);
					}
					else
					{
						n1 = 1;
						if( app.btl_chr_agl[idx] >= 250 )		n1 = 5;
						else if( app.btl_chr_agl[idx] >= 190 )	n1 = 4;
						else if( app.btl_chr_agl[idx] >= 130 )	n1 = 3;
						else if( app.btl_chr_agl[idx] >= 70 )	n1 = 2;

						if( app.btl_chr_size[idx] == 4 )		n1 *= 3;
						else if( app.btl_chr_size[idx] == 2 )	n1 *= 5;
					}
				}

				// These multipliers stack. A fighter with both flg2 bits multiplies by 18, and
				// each bit also adds to the tr gauge.
				if( app.btl_esc_flg == true && ( app.btl_chr_flg2[idx] & 0x400000 ) != 0 )
				{
					n1 *= 6;
					this.tr_gauge_add(app,idx,1);
				}

				if( app.btl_esc_flg == true && ( app.btl_chr_flg2[idx] & 0x20000000 ) != 0 )
				{
					n1 *= 3;
					this.tr_gauge_add(app,idx,1);
				}

				if( app.scr_flg[140] == 2 )
				{
					n1 = n1*150/100;
				}
				else if( app.scr_flg[140] == 3 )
				{
					n1 += n1;
				}

				if( ( app.btl_chr_flg2[idx] & 0x400 ) != 0 )
				{
					n1++;
				}
				// Every fighter that reaches this point adds 1 to the tr gauge, on top of any
				// earlier additions.
				this.tr_gauge_add(app,idx,1);

				if( app.over_kill_num[idx] > 0 )
				{
					// over_kill_num 1 adds nothing here. Each kill beyond the first adds one bonus
					// point.
					app.btl_get_skill_point_bonus	+= (short)(app.over_kill_num[idx]-1);
				}

				app.btl_get_skill_point			+= (short)(n1*100/100);
				app.btl_get_skill_point_bonus	+= (short)(n1*(i1-1));

				// getItem holds at most KEY_DIR_6 entries, and the count is checked again before
				// each later drop stage. A value of -1 in a drop column means there is no item.
				if( app.get_item_cnt < KEY_DIR_6 )
				{
					// When btl_esc_flg is false, the KEY_DIR_6 column drops if it is set,
					// otherwise the KEY_DIR_5 column.
					if( app.btl_esc_flg == false )
					{
						if( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6] != -1 )
						{
							app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6];
							b1	= true;
						}
						else if( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] != -1 )
						{
							app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5];
							b1	= true;
						}
					}
					else
					{
						// The drop chance is 10% plus one point per extra kill, so over_kill_num 4
						// gives 13%. A second roll picks either the KEY_DIR_6 item, which needs a
						// further 10% roll, or the KEY_DIR_5 item.
						n1 = 10;
						if( app.over_kill_num[idx] > 1 )
						{
							n1	+= app.over_kill_num[idx] - 1;
						}

						if( this.NextRandom(app)%100 < n1 )
						{
							if( this.NextRandom(app)%100 < KEY_DIR_ANA_ALL )
							{
								if( this.NextRandom(app)%100 < 10 && app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6] != -1 )
								{
									app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6];
									b1	= true;
								}
							}
							else if( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] != -1 )
							{
								app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5];
								b1	= true;
							}
						}
					}

					if( !b1 && app.get_item_cnt < KEY_DIR_6 )
					{
						app.rare_percentage_up	+= (short)this.all_ace_soubi_chk(app,351,1);

						if( this.NextRandom(app)%100 < app.rare_percentage_up )
						{
							if( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5] != -1 && this.NextRandom(app)%100 < 75 )
							{
								app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_5];
								b1	= true;
							}
							else if( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6] != -1 )
							{
								app.getItem[app.get_item_cnt++]	= (short)app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_6];
								b1	= true;
							}
						}
					}

					if( app.get_item_cnt < KEY_DIR_6 )
					{
						// Column 4 holds a jewel drop. With btl_esc_flg set, it uses a per-mille
						// chance by jewel_rank_get, which must be 0 to 5; rank 3 gives 66 in 1000.
						// Without the flag it is always added while there is room.
						n1	= app.monster_dat_tbl[idx-app.btl_ply_max][4];
						if( n1 != -1 )
						{
							int[]	par2	= {266,266,200,66,33,3};

							if( !app.btl_esc_flg || this.NextRandom(app)%1000 < par2[jewel_rank_get(n1)] )
							{
								app.getItem[app.get_item_cnt++]	= (short)n1;
							}
						}
					}

					Update_Counter(app,1099,1);
					app.rare_percentage_up	= 0;
				}
			}

			// Set after the clear, so this bit survives on the dead enemy.
			app.btl_chr_flg[idx]	|= 32;

			// The death delay is KEY_DIR_9, or KEY_DIR_30 for enemies 3 and 4. death_fast_flg
			// makes it 0 once and is then consumed.
			app.btldeathTime	= KEY_DIR_9;
			if( app.btl_emy_no[idx-app.btl_ply_max] == 3 || app.btl_emy_no[idx-app.btl_ply_max] == 4 )
			{
				app.btldeathTime	= KEY_DIR_30;
			}
			if( app.death_fast_flg == true )
			{
				app.btldeathTime	= 0;
				app.death_fast_flg	= false;
			}

			t1 = 0;
			// Only the first matching slot is freed.
			for( ; t1 < 6; t1++ )
			{
				if( app.tokkou_exec_idx[t1] == idx )
				{
					app.tokkou_exec_idx[t1]	= -1;
					break;
				}
			}

			if( app.scr_hensu[317] != 168 )
			{
				// Killing enemy 189, 190, 3 or 4 kills every other living enemy through recursion.
				// This fighter already has HP 0, so it is not visited again.
				if( app.btl_emy_no[idx-app.btl_ply_max] == 189 || app.btl_emy_no[idx-app.btl_ply_max] == 190 ||
					app.btl_emy_no[idx-app.btl_ply_max] == 3 || app.btl_emy_no[idx-app.btl_ply_max] == 4 )
				{
					n1 = app.btl_ply_max;
					for( ; n1<app.btl_chr_max; n1++ )
					{
						if( app.btl_chr_hp[n1] > 0 )
						{
							btl_death_set(app,n1,0);
						}
					}
				}
			}
			else
			{
				app.btl_act_que_time_cnt[app.btl_ply_max+1]	= 0;
			}

			t1 = 0;
			// Row columns: [1] is the scr_flg index that marks the quest active, and [5] is the
			// enemy number. [3] picks a scr_flg or scr_hensu counter, [4] is the counter index,
			// and [2] is its cap. Only the first matching row counts.
			for( ; t1 < this.sub_quest_mon_cnt.GetLength(0); t1++ )
			{
				if( app.scr_flg[this.sub_quest_mon_cnt[t1,1]] == 1 && app.btl_emy_no[idx-app.btl_ply_max] == this.sub_quest_mon_cnt[t1,5] )
				{
					if( this.sub_quest_mon_cnt[t1,3] == 0 )
					{
						if( app.scr_flg[this.sub_quest_mon_cnt[t1,4]] < this.sub_quest_mon_cnt[t1,2] ) app.scr_flg[this.sub_quest_mon_cnt[t1,4]]++;
					}
					else
					{
						if( app.scr_hensu[this.sub_quest_mon_cnt[t1,4]] < this.sub_quest_mon_cnt[t1,2] ) app.scr_hensu[this.sub_quest_mon_cnt[t1,4]]++;
					}
					break;
				}
			}

			// scr_hensu[99] counts kills up to the mission target, then becomes 99. The != 99 test
			// stops further counting.
			if( app.scr_hensu[98] >= 0 && this.mission_mon_tbl[app.scr_hensu[98],0] >= 0 && app.btl_emy_no[idx-app.btl_ply_max] == this.mission_mon_tbl[app.scr_hensu[98],0] && app.scr_hensu[99] != 99 )
			{
				app.scr_hensu[99]++;
				if( app.scr_hensu[99] >= this.mission_mon_tbl[app.scr_hensu[98],1] )
				{
					app.scr_hensu[99] = 99;
				}
			}

			if( app.btl_efe_obj_id_emy[idx-app.btl_ply_max] != null )
			{
				GameObject.Destroy(app.btl_efe_obj_id_emy[idx-app.btl_ply_max]);
				app.btl_efe_obj_id_emy[idx-app.btl_ply_max]	= null;

				GSYS.res_unload_req_flg	= 1;
			}

			if( app.btl_emy_no[idx-app.btl_ply_max] == 4 && app.lboss_gokou_id != null )
			{
				GameObject.Destroy(app.lboss_gokou_id);
				app.lboss_gokou_id	= null;

				GSYS.res_unload_req_flg	= 1;
			}
		}

		app.btl_chr_move_x[idx]	= 0;
		app.btl_chr_move_y[idx]	= 0;

		if( idx < app.btl_ply_max )
		{
			// Writes the fighter's HP, now 0, into scr_hensu at 394 plus twice the member id.
			this.sint_set(app,app.scr_hensu,384+10+app.scr_hensu[269+idx]*2,app.btl_chr_hp[idx]);
		}

		if( b2 == true )
		{
			app.btl_chr_flg[idx]	|= 0x2000000;
		}
		if( b3 == true )
		{
			// This plain assignment is enough because btl_chr_clear left flg3 at 0.
			app.btl_chr_flg3[idx]	= 0x80;
		}
		if( b6 == true )
		{
			app.btl_chr_flg2[idx]	|= 4;
			app.btl_chr_stat[idx]	|= 16384;
		}

		if( app.over_kill_num[idx] > 1 && idx >= app.btl_ply_max )
		{
			// Extra kills beyond the first go to counter 1010. The count is then reset for the
			// next use of this slot.
			Update_Counter(app,1010,app.over_kill_num[idx]-1);
		}
		app.over_kill_num[idx]	= 0;
	}

	/// <summary>
	/// Shifts the entries after idx one slot left in both queue tables, up to the filled count.
	/// Example: a live queue [5,2,7,1] with 2 deleted leaves [5,7,1] in the first three slots. If
	/// idx is absent, the position is 11 and nothing moves.
	/// </summary>
	void  btl_que_chr_del(GameLib app,int idx)
	{
		int		n1,n2;

		n1	= que_tbl_pos_get(app,idx);
		n1++;
		for( ; n1<app.btl_chr_max-app.btl_chr_death; n1++ )
		{
			app.btl_act_que_tbl[n1-1]	= app.btl_act_que_tbl[n1];
		}

		n2	= que_tbl_pos_get2(app,idx);
		n2++;
		for( ; n2<app.btl_chr_max-app.btl_chr_death; n2++ )
		{
			app.btl_act_que_tbl_back[n2-1]	= app.btl_act_que_tbl_back[n2];
		}
	}

	int  que_tbl_pos_get(GameLib app,int idx)
	{
		int		n1;

		// Linear search over all eleven slots. It returns 11 when idx is not present.
		for( n1=0; n1<11; n1++ )
		{
			if( app.btl_act_que_tbl[n1] == idx )
			{
				break;
			}
		}
		return n1;
	}

	int  que_tbl_pos_get2(GameLib app,int idx)
	{
		int		n1;

		for( n1=0; n1<11; n1++ )
		{
			if( app.btl_act_que_tbl_back[n1] == idx )
			{
				break;
			}
		}
		return n1;
	}

	void  btl_que_chr_pos_set(GameLib app,int idx,int set_idx)
	{
		int		n1;
		int		idx1;

		// Fighters with negative HP, or not found in the queue, are left where they are.
		if( app.btl_chr_hp[idx] < 0 )
		{
			return;
		}

		idx1	= this.que_tbl_pos_get(app,idx);

		if( idx1 >= 11 )
		{
			return;
		}

		this.btl_que_chr_del(app,idx);

		// The delete did not change btl_chr_death, so the last filled slot is refilled here.
		// Entries from the end down to set_idx+1 move right, and idx lands at set_idx. Example:
		// [4,9,6] moving 6 to slot 0 becomes [6,4,9].
		n1 = app.btl_chr_max-app.btl_chr_death-1;
		for( ; n1>=0; n1-- )
		{
			if( n1 <= set_idx )
			{
				app.btl_act_que_tbl[n1]	= (short)idx;
				break;
			}
			else if( n1 > 0 )
			{
				app.btl_act_que_tbl[n1]	= app.btl_act_que_tbl[n1-1];
			}
		}

		if( app.btl_tut_flg != 0 )
		{
			for( n1=0; n1<11; n1++ )
			{
				app.btl_act_que_time_cnt[n1]	= 0;
			}
		}
	}

	void  btl_que_chr_pos_ini_init(GameLib app)
	{
		int		n1;

		for( n1=0; n1<11; n1++ )
		{
			// -1 marks a slot with no pending placement.
			app.btl_que_chr_pos_ini[n1]	= -1;
		}
	}

	void  btl_que_chr_pos_ini_chk(GameLib app)
	{
		int		n1;

		// Each pending fighter is placed at its table slot in order 0 to 10, so later placements
		// can push earlier ones along.
		for( n1=0; n1<11; n1++ )
		{
			if( app.btl_que_chr_pos_ini[n1] != -1 )
			{
				this.btl_que_chr_pos_set(app,app.btl_que_chr_pos_ini[n1],n1);
			}
		}
	}

	void  btl_chr_clear(GameLib app,int idx)
	{
		int		n1;

		app.btl_chr_flg[idx]	= 0;
		// flg2 keeps only these five bits. Every other flag word is zeroed.
		app.btl_chr_flg2[idx]	&= (0x1000000|0x4000000|0x400000|0x20000000|0x400);
		app.btl_chr_flg3[idx]	= 0;
		app.btl_chr_stat[idx]	= 0;

		app.btl_chr_add_str[idx]	= 0;
		app.btl_chr_add_def[idx]	= 0;
		app.btl_chr_add_agl[idx]	= 0;
		app.btl_chr_add_mnd[idx]	= 0;
		app.btl_chr_add_mdef[idx]	= 0;

		app.btl_chr_add_str2[idx]	= 0;
		app.btl_chr_add_def2[idx]	= 0;
		app.btl_chr_add_agl2[idx]	= 0;
		app.btl_chr_add_mnd2[idx]	= 0;
		app.btl_chr_add_mdef2[idx]	= 0;

		app.btl_chr_atk2[idx]		= 0;
		app.btl_chr_mnd2[idx]		= 0;
		app.btl_chr_mdef2[idx]		= 0;

		app.btl_chr_alpha[idx]		= 100;
		app.btl_chr_alpha_now[idx]	= 1f;

		// Base stats go back to their _keep copies, which btl_death_set also reads for the agility
		// bonus.
		app.btl_chr_str[idx]		= app.btl_chr_str_keep[idx];
		app.btl_chr_def[idx]		= app.btl_chr_def_keep[idx];
		app.btl_chr_mnd[idx]		= app.btl_chr_mnd_keep[idx];
		app.btl_chr_mdef[idx]		= app.btl_chr_mdef_keep[idx];
		app.btl_chr_agl[idx]		= app.btl_chr_agl_keep[idx];

		// Status counters 0 to 30 are all reset to 0.
		for( n1=0; n1<31; n1++ )
		{
			this.stat_counter_set(app,idx,n1,0,0);
		}
	}

	void  jskill_chk(GameLib app,int idx)
	{
		// jskl_set_flg is true only while these starting flags are being applied.
		app.jskl_set_flg	= true;
		if( idx < app.btl_ply_max )
		{
			if( this.fly_down_chk(app,idx) == 0 )
			{
				// This is the same flg2 bit 4 and stat 16384 pair that btl_death_set puts back
				// through b6. scr_hensu at 832 plus the member id, zeroed on death, is set to 150
				// here.
				app.btl_chr_flg2[idx]	|= 4;
				app.btl_chr_stat[idx]	|= 16384;
				this.stat_counter_set(app,idx,KEY_DIR_9,5,5);
				app.scr_hensu[832+app.scr_hensu[269+idx]]	= 150;
			}

			if( this.ace_soubi_chk(app,idx,345) != 0 || this.ace_soubi_chk(app,idx,346) != 0 )
			{
				this.dcount_dat_set(app,idx,2 + this.NextRandom(app)%3 );
			}

			// Example: scr_hensu values 3 and 2 at KEY_DIR_6 and KEY_DIR_7 give 3*3+2=11.
			if( app.scr_flg[137] != 0 && app.scr_hensu[KEY_DIR_6]*3 + app.scr_hensu[KEY_DIR_7] == 11 )
			{
				this.dcount_dat_set(app,idx,5);
			}

			if( this.chr_amr_chk(app,idx,248) != 0 )
			{
				app.btl_chr_flg[idx]	|= 0x2000;
				this.stat_counter_set(app,idx,8,4,6);
			}
		}
		else
		{
			// For enemies, bits in the KEY_DIR_9 column of monster_dat_tbl are copied onto battle
			// flags and status counters.
			if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & KEY_DIR_4  ) != 0 )
			{
				app.btl_chr_flg2[idx]	|= 0x40000;
			}

			if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 4096  ) != 0 )
			{
				app.btl_chr_flg2[idx]	|= 4;
				app.btl_chr_stat[idx]	|= 16384;
				this.stat_counter_set(app,idx,KEY_DIR_9,99,99);
			}

			if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & KEY_DIR_20  ) != 0 )
			{
				app.btl_chr_flg[idx]	|= 0x2000;
				this.stat_counter_set(app,idx,8,4,6);
			}

			if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 8  ) != 0 )
			{
				app.btl_chr_flg2[idx]	|= 0x8000000;
			}

			if( ( app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_9] & 16384  ) != 0 )
			{
				app.btl_chr_flg2[idx]	|= SYS_KEY_BUTTON_MOVE_END;
			}
		}
		app.jskl_set_flg	= false;
	}
}
