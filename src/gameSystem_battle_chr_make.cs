using UnityEngine;

public partial class gameSystem {

	//======================================================================
	// 関数
	//======================================================================
	void btl_chr_make(gameSystem.GameLib app,
                 int chr_flg, int hpmax, int hp, int spmax, int sp,
                 int str, int str2, int def, int vit, int mnd, int mdef, int agl,
                 int img ,int ptn, int stat, int size, int area, int lv, int flg)
	{
		// Each call fills slot btl_chr_max and only increments it at the very end, so idx is the
		// slot being built throughout. Enemy object indices below are computed as idx -
		// btl_ply_max, which gives 0 for the first enemy only when every party member was added
		// before any enemy.
		int	idx;
		int i,j;
		if(chr_flg==0)
		  app.btl_ply_max ++;
		else
		  app.btl_emy_max ++;
		
		idx=app.btl_chr_max;
		// Stats are forced into 1..32000 so the short casts below cannot wrap. For example, str
		// 40000 becomes 32000 and agl -5 becomes 1. def is only replaced when it is exactly zero,
		// so a negative def reaches the cast unchanged.
		if(agl<=0)agl =1;
		if(str<=0)str =1;
		if(def==0)def =1;
		if(vit<=0)vit =1;
		if(mnd<=0)mnd =1;
		if(mdef<=0)mdef=1;
		if(agl >=32000)agl =32000;
		if(str >=32000)str =32000;
		if(def >=32000)def =32000;
		if(vit >=32000)vit =32000;
		if(mnd >=32000)mnd =32000;
		if(mdef>=32000)mdef=32000;
		// HP is capped at 99999999 and kept as int, while SP uses the same 32000 cap as the stats.
		// Neither has a lower bound, and str2, size, area and lv are not clamped at all.
		if(hpmax>=99999999)hpmax=99999999;
		if(hp   >=99999999)hp  =99999999;
		if(spmax>=32000)spmax=32000;
		if(sp   >=32000)sp  =32000;

		app.btl_chr_ptn [idx]=ptn;
		app.btl_chr_hp_max[idx]=hpmax;
		app.btl_chr_hp    [idx]=hp;
		// The _write copies start equal to the real HP and SP, so both views agree when the battle
		// begins.
		app.btl_chr_hp_write [idx]=hp;
		app.btl_chr_sp_max[idx]=spmax;
		app.btl_chr_sp    [idx]=sp;
		app.btl_chr_sp_write [idx]=sp;
		  
		app.btl_chr_str   [idx]=(short)str;
		app.btl_chr_str2  [idx]=(short)str2;
		app.btl_chr_def   [idx]=(short)def;
		app.btl_chr_vit   [idx]=(short)vit;
		app.btl_chr_mnd   [idx]=(short)mnd;
		app.btl_chr_mdef  [idx]=(short)mdef;
		app.btl_chr_agl   [idx]=(short)agl;
		// The _keep copies record the clamped base values for str, def, mnd, mdef and agl. str2
		// and vit get no such copy.
		app.btl_chr_str_keep [idx]=app.btl_chr_str[idx];
		app.btl_chr_def_keep [idx]=app.btl_chr_def[idx];
		app.btl_chr_mnd_keep [idx]=app.btl_chr_mnd[idx];
		app.btl_chr_mdef_keep[idx]=app.btl_chr_mdef[idx];
		app.btl_chr_agl_keep [idx]=app.btl_chr_agl[idx];
		app.btl_chr_add_agl3[idx]=0;

		app.btl_chr_size[idx]=(short)size;
		app.btl_chr_area[idx]=(short)area;
		// lv is narrowed to sbyte, so any level above 127 wraps to a negative number.
		app.btl_chr_lv[idx]=(sbyte)lv;
		
		// The status word and its counters are written only after btl_chr_clear returns.
		btl_chr_clear(app, idx);
		  
		app.btl_chr_stat[idx]=(short)stat;
		if(chr_flg==0)
		{
			// Only party members (chr_flg 0) turn status bits into counters. The counter lengths
			// come from per-member script variables, reached through the member number held at
			// scr_hensu[269+idx].
			if((app.btl_chr_stat[idx] & (short)SYS_KEY_BUTTON_OFF)!=0)
			{
				stat_counter_set(app, idx,1,3,5);
				// Counter entry 1 is overwritten with scr_hensu[920 + member] and truncated to
				// sbyte. Entry 2 below works the same way from offset 960.
				app.btl_chr_stat_counter[idx][1]=(sbyte)app.scr_hensu[920+app.scr_hensu[269+idx]];
			}
			if((app.btl_chr_stat[idx]& (short)(SYS_KEY_BUTTON_MOVE_END))!=0)
			{
				stat_counter_set(app, idx,2,3,5);
				app.btl_chr_stat_counter[idx][2]= (sbyte)app.scr_hensu[960+app.scr_hensu[269+idx]];
			}
			/* きぶんにのる */
			if((app.btl_chr_stat[idx] & 0x4000)!=0)
			{
				// Bit 0x4000 also sets bit 0x0004 of flg2 in addition to starting its counter.
				app.btl_chr_flg2[idx]|=0x0004;
				stat_counter_set(app, idx, gameSystem.KEY_DIR_9, 5, 5);
			}
		}
		// img packs the image number in its low byte and the colour in bits 8-15. For example,
		// 0x0203 gives img_no 3 and col_no 2. A negative img gives img_no -1, and because >> is an
		// arithmetic shift in C#, -1 >> 8 & 0xff gives col_no 255.
		app.btl_chr_img_no [idx]=(short)(img >= 0 ? img & 0xff : -1);
		app.btl_chr_col_no [idx]= (short)((img >> 8) & 0xff);
		
		//モンスター表示
		if(img < 0)
		{
			// A negative img is stored as the image index itself, and no model, shadow or
			// animation is set up.
			app.btl_chr_img_idx[idx] = (short)img;
		}
		else if(app.btl_short_cut_num < gameSystem.KEY_DIR_4)
		{	
			// Models are loaded under the same btl_short_cut_num < KEY_DIR_4 test that
			// btl_chr_img_init uses to free them. btl_chr_img_set returns KEY_DIR_11 plus a table
			// slot, so ptn becomes 547 plus that slot. This matches the all_ptn entries that
			// btl_chr_img_set clears at (547+slot)*4.
			app.btl_chr_img_idx[idx] = btl_chr_img_set(app, img, 0, idx);
			
			// テクスチャをセットする
			app.btl_chr_ptn[idx] = 547 + 
									((app.btl_chr_img_idx[idx]) - gameSystem.KEY_DIR_11);
			
			// 戦闘用の敵テクスチャの読み込む
			btl_mon_fbx_road(app, app.btl_chr_img_no[idx], app.btl_chr_col_no[idx], 
				idx - app.btl_ply_max, area - 9);
			
			// 影のPrfabをロードする
			if(app.btl_retry_flg == 0 && app.btl_chr_size[idx] != 7)
			{
				// Enemy n uses object slot 8+n and shadow data slot KEY_DIR_SC_UP+n. The shadow is
				// skipped on a retry and for size-7 characters.
				GSYS.fbx_data_read(gameSystem.KEY_DIR_SC_UP + (idx - app.btl_ply_max), "cha/shadow");
				GSYS.obj_parent_set(8 + (idx - app.btl_ply_max), gameSystem.KEY_DIR_SC_UP + 
									(idx - app.btl_ply_max),  "shadow");			
			}
			
			g3d_col_set_chr(app, 
					idx,
					app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1],	
					app.btl_chr_col[idx, 2],  1, 0);
			// Automatic playback is switched off and the first clip stopped, so the layers can be
			// assigned before the single Play call further down.
			GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation.playAutomatically = false;
			GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation.Stop(anime_name_tbl[0]);
			
			if(app.btl_retry_flg == 0)
			{
				// This loop runs once only, for j = 0, and gives the first clip its layer.
				for(j = 0; j < 1; j++)
				{
					GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[j]].layer = emy_anime_layer_tbl[j];
				}
				// 1280 is 0x500, so either bit 0x100 or bit 0x400 of flg gives the second clip its
				// layer. Otherwise, when scr_hensu[317] is 150 or 160, both the second and third
				// clips get their layers.
				if((flg & 1280)!=0)
				{
					GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[1]].layer 
						= emy_anime_layer_tbl[1];
				}
				else if(app.scr_hensu[317] == 150 || app.scr_hensu[317] == 160)
				{
					GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[1]].layer = emy_anime_layer_tbl[1];
					GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation[emy_anime_name_tbl[2]].layer = emy_anime_layer_tbl[2];
				}
				
				// 最終メレフ戦専用演出(メレフ倒した時のエフェクト)
				if(app.lboss_gokou_id == null && app.scr_hensu[317] == 160 && app.sys_save[KEY_DIR_10] == 1)
				{
					// The effect is created only while lboss_gokou_id is null. It is then found by
					// its name "efe_wait304" and stored, so btl_chr_img_init can destroy it and
					// clear the field before the next battle.
					int[] eff_root = new int[3];
					int eff_no = 304;
					string id = "efe_wait" + eff_no;
					
					efe_pos_set(app, app.btl_act_que_tbl[0], 1, eff_root);
					efe_particle_set(eff_no, -5.2f, 0.2f, -10.0f, 0.0f, 1.0f, 1.0f, 0.0f,
						new Vector3(0, 0, 0), new Vector3(0, 0, 0), id);
					app.lboss_gokou_id = GameObject.Find(id);
				}
			}
			
			// Every enemy that had a model loaded in this branch starts its first clip.
			GSYS.cobj_data_obj[8 + (idx - app.btl_ply_max)].animation.Play(emy_anime_name_tbl[0]);
		}
				
		// i selects the row of btl_chr_cen_pos_tbl. For enemies it starts as area and is rebased
		// for size 1, 4 and 7. Size 1 leaves i unchanged, while area 11 at size 4 becomes
		// KEY_DIR_6 + 2. Other sizes use area directly.
		i = area;
		if(chr_flg!=0)
		{

			// The tap size table holds two entries per image number, width then height, each
			// scaled to 105% with integer division. For example, 200 becomes 210.
			app.btl_chr_width[idx] = (short)(btl_mon_tap_size_tbl[(app.btl_chr_img_no[idx] * 2 )+ 0] * 105 / 100);
			app.btl_chr_height[idx] = (short)(btl_mon_tap_size_tbl[(app.btl_chr_img_no[idx] * 2 )+ 1] * 105 / 100);

			app.btl_chr_pos_ofsz [idx]=0;
			
			if(app.btl_chr_size[idx] == 1)
			{
				// 大型の場合
				i = i - 9 + 9;
			}
			else if(app.btl_chr_size[idx] == 4)
			{
				// 小型の場合
				i = i - 9 + gameSystem.KEY_DIR_6;
			}
			else if(app.btl_chr_size[idx] == 7)
			{
				// 超大型の場合
				i = i - 9 + gameSystem.KEY_DIR_24;
			}
		}
		else
		{
			// Party members always use a fixed 96 by 135 box.
			app.btl_chr_width [idx]=96;
			app.btl_chr_height[idx]=135;
			app.btl_chr_pos_ofsz [idx]=0;
		}
		
		// down_y is the centre plus half the height. For a party member that is cen_y + (135 >> 1)
		// = cen_y + 67. Enemies scale that half height by the chr_draw_rate_get percentage: height
		// 210 at rate 50 gives 105 * 50 / 100 = 52. Only enemies get a top_y.
		if(chr_flg == 0)
		{
			app.btl_chr_down_x [idx]=btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_down_y [idx]=(short)(btl_chr_cen_pos_tbl[i][1]+(app.btl_chr_height[idx]>>1));
			
			app.btl_chr_cen_x  [idx]=btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_cen_y  [idx]=btl_chr_cen_pos_tbl[i][1];
		}
		else
		{
			app.btl_chr_down_x [idx]=btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_down_y [idx]=(short)(btl_chr_cen_pos_tbl[i][1]+(app.btl_chr_height[idx]>>1)
													* chr_draw_rate_get(app, idx) /100);
			app.btl_chr_top_y  [idx]=(short)(btl_chr_cen_pos_tbl[i][1]-(app.btl_chr_height[idx]>>1)
													* chr_draw_rate_get(app, idx) /100);
											
			app.btl_chr_cen_x  [idx]=btl_chr_cen_pos_tbl[i][0];
			app.btl_chr_cen_y  [idx]=btl_chr_cen_pos_tbl[i][1];
		}
		app.btl_chr_max ++;
	}

	void btl_chr_pos_set(gameSystem.GameLib app)
	{
		// Party rows come from scr_hensu[554 + member] % 3. C# keeps the sign of %, so -1 % 3 is
		// -1, which falls through to row 2.
		for (int i=0; i < app.btl_ply_max; i++)
		{
			if (app.scr_hensu[554+app.scr_hensu[269+i]]%3 == 0)
				app.btl_chr_pos[i] = 0;
			else if (app.scr_hensu[554+app.scr_hensu[269+i]]%3 == 1)
				app.btl_chr_pos[i] = 1;
			else
				app.btl_chr_pos[i] = 2;
		}
		
		for (int i=0; i < app.btl_emy_max; i++)
		{
			// Enemy slots sit after the party, hence the btl_ply_max offset. Enemies with a
			// negative ptn keep whatever row they had, and the others are placed by comparing area
			// with KEY_DIR_0 and KEY_DIR_3.
			if(app.btl_chr_ptn[i+app.btl_ply_max] >= 0)
			{
				if (app.btl_chr_area[i+app.btl_ply_max] < gameSystem.KEY_DIR_0)
					app.btl_chr_pos[i+app.btl_ply_max] = 0;
				else if (app.btl_chr_area[i+app.btl_ply_max] < gameSystem.KEY_DIR_3)
					app.btl_chr_pos[i+app.btl_ply_max] = 1;
				else
					app.btl_chr_pos[i+app.btl_ply_max] = 2;
			}
		}
	}
	
	/// <summary>
	/// Undoes the setup done by btl_chr_make. It frees textures, marks all nine monster image slots
	/// free, and removes party objects 0-5. Under the same short-cut test used for loading, it also
	/// removes enemy objects 8-13 and textures 108-113. It then destroys the final-boss effect and
	/// every stored effect object, nulling each reference so the null checks elsewhere see them as
	/// gone.
	/// </summary>
	void btl_chr_img_init(gameSystem.GameLib app)
	{
		// 使った分のテクスチャのみ削除
		image_delete(app, gameSystem.KEY_DIR_5);
		image_delete(app, gameSystem.KEY_DIR_6);
		image_delete(app, gameSystem.KEY_DIR_20);
		image_delete(app, 7);
		for(int i=0; i < 9; i++)
		{
			image_delete(app, gameSystem.KEY_DIR_11+i);
		}
		
		// インデックス配列値を初期化
		for(int i=0; i < 9; i++)
		{
			// -1 marks a free slot, and btl_chr_img_set claims the first entry below zero.
			app.mst_img_tbl[i] = -1;
		}
		
		// 戦闘用の味方画像解放
		for(int i = 0; i < 6; i++)
		{
			deleteGameObjectRec(0 + i);
		}
		
		// 戦闘用の敵用のFbx,テクスチャを解放
		if(app.btl_short_cut_num < gameSystem.KEY_DIR_4)
		{
			for(int i=0; i < 6; i++)
			{		
				deleteGameObjectRec(8 + i);
				deleteTexRec(108 + i);
			}
		}
					
		// 最終メレフ戦専用演出のエフェクトを削除する。
		if(app.lboss_gokou_id != null)
		{
			GameObject.Destroy(app.lboss_gokou_id);
			app.lboss_gokou_id = null;
		}
		
		// 敵のエフェクトのunityのエフェクトデータを削除
		for(int i = 0; i < 8; i++)
		{
			if(app.btl_efe_obj_id[i] != null)
			{
				GameObject.Destroy(app.btl_efe_obj_id[i]);
				app.btl_efe_obj_id[i] = null;
			}
		
		}
		
		for(int i = 0; i < 6; i++)
		{
			if(app.btl_efe_obj_id_emy[i] != null)
			{
				GameObject.Destroy(app.btl_efe_obj_id_emy[i]);
				app.btl_efe_obj_id_emy[i] = null;
			}	
		}
	
		// キープしていたテクスチャ配列の初期化
		keep_read_tex_name_reset();
	}

	/// <summary>
	/// Palette lookup. Image numbers below KEY_DIR_4 index img_pal, and the rest are rebased by
	/// KEY_DIR_4 and index bos_pal. For example, img_no KEY_DIR_4+1 gives 65 at pal_ofs 0, but -1
	/// at pal_ofs 1 because that row has length 1. Rows holding {-1} also yield -1.
	/// </summary>
	int bos_pal_num_get(gameSystem.GameLib app, int img_no, int pal_ofs)
	{
		int [][] bos_pal  ={
			new int[]{gameSystem.USER_KEY_BUTTON_MAX, 73},
			new int[]{65},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
		};
	
	    int [][]img_pal={
			new int[]{gameSystem.KEY_DIR_SHARP},
			new int[]{67,72 },
			new int[]{-1},
			new int[]{68},
			new int[]{-1},
			new int[]{-1},
			new int[]{69},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
			new int[]{-1},
		    new int[]{70},
			new int[]{-1},
		    new int[]{71},
			new int[]{-1},
	    };

		if(img_no < KEY_DIR_4)
			{if((KEY_DIR_4 <= img_no) || (img_pal[img_no].Length<=pal_ofs))return -1;
			return img_pal[img_no][pal_ofs];}
		else
		{
			img_no-= KEY_DIR_4;
			// Rebased boss numbers of 10 or more, and offsets past the row length, return -1
			// before any indexing.
			if((10<=img_no) || ( bos_pal[img_no].Length <= pal_ofs))return -1;
			return bos_pal[img_no][pal_ofs];
		}
	}
	
	short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
	{
		int	i;
		
		int	ret=0;
		short   img_idx = -1;
		
		// A negative image number returns KEY_DIR_5 at once, without touching mst_img_tbl.
		if(img_no < 0)
		{
			img_idx = KEY_DIR_5;
			return img_idx;
		}

		i=0;
		// With pal_flg 0, an image already in the table reuses its slot. A nonzero pal_flg sets i
		// to 9 to skip the reuse search, so a new slot is always claimed.
		if(pal_flg==0)
		{
			for(i=0;i<9;i++)
			{
				if(app.mst_img_tbl[i]==img_no)   break;
			}
		}
		else i=9;

		ret = 9;		
		
		if(i<9)img_idx = (short)(KEY_DIR_11 + i + (pal_flg * 9));
		else 
		{
			// The first free slot is claimed, and the four all_ptn entries of pattern 547+slot are
			// zeroed. Slot 2, for example, clears all_ptn[2196..2199]. When all nine slots are
			// taken, img_idx stays -1.
			for(i=0;i<9;i++)
			{
				if(app.mst_img_tbl[i] < 0)break;
			}
			if(i<9)
			{
				app.mst_img_tbl[i]= (short)img_no;
				/* テクスチャの座標を消しておく */
				app.all_ptn[(547+i*1)*4+0]=0;
				app.all_ptn[(547+i*1)*4+1]=0;
				app.all_ptn[(547+i*1)*4+2]=0;
				app.all_ptn[(547+i*1)*4+3]=0;
				img_idx = (short)(KEY_DIR_11 + i);
			}
		}
		return img_idx;
	}

	bool move_play_chk(GameLib app, int num)
	{
		// Returns true only while scr_msg_wait is 3 or mov_next_flg is set, and then when either
		// no movement is active or num is the player and the player holds a movement slot.
		if(app.scr_msg_wait==3 || app.mov_next_flg ) 
		{
			if((app.move_act_flg == 0) || (move_chr_chk(app,app.plyIdx) >= 0 && num==app.plyIdx))
		  		return true;
		}
		return false;
	}

	bool move_char_chk(GameLib app, int num)
	{
		if(app.scr_msg_wait==3 || app.mov_next_flg ) 
		{
			// Returns true when any movement is active or num holds a movement slot, again only
			// while scr_msg_wait is 3 or mov_next_flg is set.
			if((app.move_act_flg != 0) || move_chr_chk(app,num) >= 0)
			  return true;
		}
		return false;
	}

	void move_chr_init(GameLib app)
	{
		// MoveChr uses -1 for an empty slot, which move_chr_chk and move_chr_make_idx_get rely on.
		for( int i=0;i<gameSystem.KEY_DIR_4;i++)
		{
		  app.MoveChr[i]=-1;
		  app.move_pos_idx[i]=0;
		  app.move_pos_cnt[i]=0;
		  app.move_lop_flg[i]=0;
		  app.move_wait_time[i]=0;
		  app.move_alpha_spd[i]=0;
		}
		app.move_act_flg=app.move_chr_cnt=0;
		app.move_lop_chr=-1;
		app.move_aft_eve=-1;
		app.npc_eve_req=-1;
	}

	int move_chr_make_idx_get(GameLib app, int num)
	{
		// A new slot is handed out only when num is not yet registered. The result is -1 when num
		// is already present, when num is below 115 and bit 0 of gchr_flg[num] is clear, or when
		// all KEY_DIR_4 slots are full. Ids such as 200 and 201 skip the flag check.
		int ido = move_chr_chk(app, num);
		if(ido == -1)
		{
			if(num<115 && (app.gchr_flg[num]&1)==0)return -1;
			for(int i=0;i<gameSystem.KEY_DIR_4;i++)
			{
			  if(app.MoveChr[i]== -1)
			  {
				app.MoveChr[i]=num;
				app.move_chr_cnt++;
				return i;
			  }
			}
		}
		return -1;
	}

	int move_chr_chk(GameLib app, int num)
	{
		for(int i=0;i<gameSystem.KEY_DIR_4;i++)
		{
			if(app.MoveChr[i]==num)return i;
		}
		return -1;
	}

	void move_chr_kill(GameLib app, int num)
	{
		// move_chr_cnt is rebuilt during the scan by counting slots that survive. Every slot
		// holding num is cleared, including duplicates.
		app.move_chr_cnt=0;
		for(int i=0;i<gameSystem.KEY_DIR_4;i++)
		{
		  if( app.MoveChr[i]==num)
		  {
			if(num<115)
			{
				if(num==app.plyIdx)
				{
					if(app.worpWalk!=0)
					{
						app.worpWalk=0;
					}
				}
				// A pending after-move event for this character is handed to npc_eve_req and
				// cleared.
				if(app.move_aft_eve==num)
				{
					app.npc_eve_req=app.move_aft_eve;
					app.move_aft_eve=-1;
				}
				// Restores the speed saved for this slot and makes the move direction match the
				// facing direction.
				app.gchr_spd[num]=app.move_chr_spd_mem[i];
				app.gchr_move_muki[num]=app.gchr_muki[num];
			}
			app.MoveChr[i]=-1; 
			app.move_pos_idx[i]=app.move_pos_cnt[i]=0;
			app.move_alpha_spd[i]=0;
		  }
		  else
		  {
			if(app.MoveChr[i]!=-1)app.move_chr_cnt ++;
		  }
		}
		// Once no slot remains, movement as a whole ends.
		if(app.move_chr_cnt==0)
		{
			app.move_act_flg=0;
			app.move_lop_chr=-1;
		}
	}
	
	/// <summary>
	/// Moves the view along the waypoints of movement entry 201, or of 200 when 201 is absent. Only
	/// entry 201 targets are converted through scroll_base_*_get with 60.
	/// </summary>
	void  view_scrl_ctrl(GameLib app)
	{
		if(app.scr_msg_wait==3 || app.mov_next_flg)
		{
			int i;
			int x,y;
			int Ofs_ply=201;
			
			i=move_chr_chk(app, Ofs_ply);
			
			if(i==-1)
			{
				Ofs_ply=200;
				i=move_chr_chk(app, Ofs_ply);
			}
			
			if(i!=-1)
			{
				if(app.view_x != app.view_object_x || 
					app.view_y != app.view_object_y) 
				{
					// Each axis moves toward the target by at most view_spd while keeping its
					// sign. For example, from 100 toward 130 at speed 8 the view reaches 108, and
					// toward 90 it reaches 92. The difference is truncated to 16 bits by the short
					// cast.
					x = (short)(app.view_object_x - app.view_x);
					int local_x=x; local_x=x;
					y = (short)(app.view_object_y - app.view_y);
					int local_y=y; local_y=y;
					
					if(y < 0)
					{
						y = (y * -1);
					}
					
					if(x < 0)
					{
						x = (x * -1);
					}
					
					if(local_x < 0)
					{
						if(x > app.view_spd)	x = app.view_spd;
					}
					else
					{
						if(x > app.view_spd)   x = app.view_spd;
					}
					
					if(local_y < 0)
					{
						if(y > app.view_spd)	y = app.view_spd;
					}
					else
					{
						if(y > app.view_spd)   y = app.view_spd;
					}
					if(local_x < 0)x*=-1;
					if(local_y < 0)y*=-1;
					app.view_x += x;
					app.view_y += y;
					
				}
				else if(app.move_wait_time[i]>0)
				{
					app.move_wait_time[i]--;
					// The wait ticks down once per call, and scr_flg[84] == 2 cancels it outright.
					if(app.scr_flg[84]==2)app.move_wait_time[i]=0;
				}
				else
				{
					if(app.move_pos_idx[i] < app.move_pos_cnt[i])
					{
						int scr_x = app.move_pos_x[i][app.move_pos_idx[i]];
						int scr_y = app.move_pos_y[i][app.move_pos_idx[i]];
						if(Ofs_ply==201)
						{
						  scr_x = scroll_base_x_get(app, scr_x,60);
						  scr_y = scroll_base_y_get(app, scr_y,60);
						}
						app.view_object_x = scr_x; 
						app.view_object_y = scr_y;
						
						// A nonzero jump flag snaps the view straight onto the new target instead
						// of scrolling.
						if(app.move_jmp[i][app.move_pos_idx[i]]!=0)
						{
							app.view_x = scr_x;
							app.view_y = scr_y;
						}
						 
						app.view_spd = app.move_spd[i][app.move_pos_idx[i]];
						app.move_wait_time[i] = app.move_wait[i][app.move_pos_idx[i]];

						app.move_pos_idx[i] ++;
						
						// The entry is killed in the same call only when this was the last
						// waypoint, there is no loop and no wait, and the view already sits on the
						// target. This happens after a jump or when the target equals the current
						// view. Otherwise it ends on a later call through the final else.
						if(app.move_lop_flg[i]==0 && app.move_wait_time[i]==0 && app.move_pos_idx[i]>=app.move_pos_cnt[i]
							&& app.view_x==app.view_object_x && app.view_y==app.view_object_y)
						{
							move_chr_kill(app, Ofs_ply);
						}
					}
					else if(app.move_lop_flg[i]!=0)
					{
						app.move_pos_idx[i]=0;
					}
					else
					{
						move_chr_kill(app, Ofs_ply);
					}
				}
			}
		}
	}
	void  world_map_show_init(GameLib app)
	{
		app.selEqu=0;
		// zukan_jump_flg 0 follows the current world, while 1 and 2 force the first or second
		// world. selEqu then filters which points are drawn. Any other flag value leaves map_scale
		// unchanged and selEqu at 0.
		if(((app.zukan_jump_flg==0) && (now_world_chk(app)==0)) || (app.zukan_jump_flg==1))
		{
			app.map_scale=1228800;
			image_ptn_set_name_png(app, "set", 1, null, -1, 11,120);
		}
		else
		if(((app.zukan_jump_flg==0) && (now_world_chk(app)!=0)) || (app.zukan_jump_flg==2))
		{
			app.map_scale=1130496;
			image_ptn_set_name_png(app, "set", 1, null, -1, 36,120);
			app.selEqu=1;
		}
	}

	void  world_map_show(GameLib app)
	{
		int	up, i;
	    int sx,sy,img,cnt;
		long map;
		string[] wmp_str1 = new string[]{"現在地","町・村・都","ダンジョン",
					   "次の目的地","船","飛空艇"};
		string[] wmp_str2 = new string[]{"Location","Settlement","Dungeon",
					   "Destination","Ship","Airship"};
		int[] wmp_img = new int[]{
		   416, 413, 415, 418, 65, 66
		};
		int[,] wmp_ofs = new int[6,2];
		/* 背景 */
		fillRectGradationRGB(- screen_ofx, 0, screen_width, 640, 0x3f00de, 0, 100, 100, 0);
		/* 世界地図 */
		_drawImageNum(app, 1, 160, 0);
		
		/* ポイント */
		__setColor(app, 0xffffff);
		setHutiColor(app, 0);
		cnt=world_point_tbl.Length;
		for(i=0;i<cnt;i++)
		{
			// A point is drawn only when its bit from sint_bit_get over scr_hensu at 312 is set,
			// both coordinates are non-negative, and column 4 matches selEqu.
			if(sint_bit_get(app, app.scr_hensu,312,3,i+1)==0)continue;
		    if(world_point_tbl[i][0]<0 || world_point_tbl[i][1]<0)continue;
			if(app.selEqu!=world_point_tbl[i][4])continue;
			sx= 0 +world_point_tbl[i][0]+160;
			sy= 0 +world_point_tbl[i][1];
			if(world_point_tbl[i][2]>=0)
			{
				 draw_ptn(app, point_col_tb[world_point_tbl[i][2]],
					sx - get_ptn_width(app,point_col_tb[world_point_tbl[i][2]])/2,
					sy - get_ptn_height(app,point_col_tb[world_point_tbl[i][2]])/2
					 );
			}
			if(world_point_tbl[i][3]!=0)
			{
				if(japan == true)
				{
					drawString_sub(app, mini_map_str[i],
						                sx+world_point_str_pos_tbl[i,0],
 		               					sy+world_point_str_pos_tbl[i,1],5);
				}
				else
				{
					drawString_sub(app, e_mini_map_str[i],
						                sx+ e_world_point_str_pos_tbl[i,0],
						                sy+ e_world_point_str_pos_tbl[i,1],5);
				}
			}
		}
		/* 船 */
		if(((app.zukan_jump_flg==0) && (now_world_chk(app)!=0)) || (app.zukan_jump_flg==2))
		{
		  if(app.scr_flg[KEY_SENSOR_INIT]!=0 && app.scr_flg[KEY_DIR_25]!=1)
		  {
			// World positions are converted as (v - 600) * 65536 / map_scale, plus 160 on x. With
			// map_scale 1228800 and v 2475, that gives 1875 * 65536 / 1228800 = 100, so sx is 260.
			sx=(short)(0 + (app.scr_hensu[253]-600)*(1<<16)/app.map_scale +160);
			sy=(short)(0 + (app.scr_hensu[254]-600)*(1<<16)/app.map_scale); 
			draw_ptn(app, 65, sx - get_ptn_width(app,65)/2, sy - get_ptn_height(app,65)/2);
		  }
		}
		/* 飛空艇 */
		if(((app.zukan_jump_flg==0) && (now_world_chk(app)==0)) || (app.zukan_jump_flg==1))
		{
		  if(app.scr_flg[58]!=0 && app.scr_flg[KEY_DIR_25]!=2)
		  {
			sx=(short)(0 + (app.scr_hensu[93]-600)*(1<<16)/app.map_scale +160);
			sy=(short)(0 + (app.scr_hensu[94]-600)*(1<<16)/app.map_scale); 
			draw_ptn(app, 66, sx - get_ptn_width(app,66)/2, sy - get_ptn_height(app,66)/2);
		  }
		}
		/* 現在地 */
		if((app.zukan_jump_flg==0) || (now_world_chk(app)==app.zukan_jump_flg-1))
		{
		  if(app.scr_hensu[251]!=-1 && app.scr_hensu[252]!=-1)
		  {
			sx=(short)(0 + (app.scr_hensu[251]-600)*(1<<16)/app.map_scale +160);
			sy=(short)(0 + (app.scr_hensu[252]-600)*(1<<16)/app.map_scale);
			draw_ptn(app, 416, sx - get_ptn_width(app,416)/2, sy - get_ptn_height(app,416)/2);
		  }
		}
		/* 目的地 */
		if(app.zukan_jump_flg==0)
		{
		  map = get_map_next_dest(app);
		  if(map!=0)
		  {
		  	for(i=0;i<cnt;i++)
		  	{
				// Bit i of the 64-bit map value marks point i as a destination. The icon
				// alternates between 418 and 419 every three sysTim ticks.
				if(((map&(1L<<i))==0) || (app.selEqu!=world_point_tbl[i][4]))continue;
				sx= world_point_tbl[i][0] +160;
				sy= world_point_tbl[i][1];
				up=418+((app.sysTim/3)&1);
				draw_ptn(app, up, 0 + sx - get_ptn_width(app,up)/2,
						0 + sy - get_ptn_height(app,up)/2);
			}
		  }
		  
		  __setColor(app, 0xffffff);
		  setHutiColor(app, 0);
		  
		  cnt=0;
		  for(i=0;i<6;i++)
		  {
		  	img = wmp_img[i];
		    // The ship entry is hidden on the first world or when scr_hensu[KEY_DIR_10] is below
		    // 240, and the airship entry under the mirrored test. cnt grows only for drawn
		    // entries, so the visible rows pack 80 pixels apart.
		    if
		    (
		       (img == 65 && (now_world_chk(app) == 0 || app.scr_hensu[KEY_DIR_10] < 240)) ||
		       (img == 66 && (now_world_chk(app) != 0 || app.scr_hensu[KEY_DIR_9] < 180))
		    )continue;
			if(img==418)img+=((app.sysTim/3)&1);
		    draw_ptn(app, img, 
				858 - get_ptn_width(app,img)/2+wmp_ofs[i,0],
					138 -get_ptn_height(app,img)/2+wmp_ofs[i,1]+cnt*80 );
			if(japan==true)
			{
				drawString_sub(app, wmp_str1[i], 858, 158+(cnt*80),5);
			}
			else
		    {
		    	drawString_sub(app, wmp_str2[i], 858, 158+(cnt*80),5);
			}
		    cnt++;
		  }
		}
		else
		{
		  fillRectRGB(300, 2, 360, 30, 0x7f000000, 0, 1);
		  fillRectGradationRGB(260, 2, 40, 30, 0, 0, 0, 50, 1);
		  fillRectGradationRGB(660, 2, 40, 30, 0, 0, 50, 0, 1);
		  __setColor(app, 0xffffff);
		  if(app.zukan_jump_flg==1)
		  {
		  	if(japan==true)
			{
		  		drawStringCenter("アスディバイン",480,3);
			}
			else
			{
				drawStringCenter("Asdivine",480,3);
			}
		  }
		  else
		  {
		  	if(japan==true)
			{
		  		drawStringCenter("リヴォルワイグ",480,3);
			}
			else
			{
				drawStringCenter("Reveria",480,3);
			}
		  }
		  if(app.monster_dat_tbl[0][3]!=-1)
		  {
			 sx=(short)(0 + seisoku_point_tbl[app.monster_dat_tbl[0][3],0] +160);
			 sy=(short)(0 + seisoku_point_tbl[app.monster_dat_tbl[0][3],1]); 
			 shared_data.alpha_mode=0;
			 sx -= get_ptn_width(app,121)*(40+app.genFlg)/100/2;
			 sy -= get_ptn_height(app,121)*(40+app.genFlg)/100/2;
			 // The habitat marker grows from 40% by 4 each call and wraps to 0 once genFlg passes
			 // 60. It is opaque up to genFlg 30, then fades: 52 gives 100 - 88 = 12, and 60 gives
			 // -20, which is clamped to 0.
			 cnt=100-(((app.genFlg<30)?0:(app.genFlg-30)*4));
			 if(cnt<0)cnt=0;
			 draw_ptn_sub2(app, 121, 0 + sx, 0 + sy, (40+app.genFlg), (40+app.genFlg), 0, 
							 cnt, 100,  0, 0, 0,0,0,0);
			 app.genFlg+=4;
			 if(app.genFlg>60)app.genFlg=0;
		  }
		}
	}
	
	void  set_map_pos(GameLib app, int worp_num)
	{
	   // Stores the row worp_num-1 of map_pos_tbl, scaled by 60, as the current location that
	   // world_map_show draws. For example, (10, 5) becomes 600 and 300.
	   if(world_map_chk(worp_num)==0)return;
	   app.scr_hensu[251]=(short)(map_pos_tbl[worp_num-1][0]*60);
	   app.scr_hensu[252]=(short)(map_pos_tbl[worp_num-1][1]*60);
	}

	void encounter_init(GameLib app)
	{
		// i stays 0 throughout, so every x + x * i / 100 term equals x.
		int i=0, j, a, b,c, d=0;
		app.encounter_init_flg=0;
		
		i=0;
		if(app.enco_chk_flg==1)app.enco_chk_flg=0;
		if(world_map_chk(app.scr_hensu[299])==0)
		{
			if((app.scr_flg[KEY_DIR_25]!=1) && (app.scr_flg[KEY_DIR_25]!=2))
			{
				a=KEY_DIR_23+KEY_DIR_23*i/100;
				b=KEY_DIR_7+KEY_DIR_7*i/100;
				c=KEY_DIR_13;
				// d is -100 when monster_lv_chk returns 0 for the enemy data under the player's
				// cell, and 0 otherwise. In the vehicle branch d keeps its starting 0. A d of -100
				// doubles a, b and c through (100 + 100) / 100.
				if(monster_lv_chk(app, (int)app.map_emy_data[app.gchr_x[app.plyIdx]/app.map_cel_size][app.gchr_y[app.plyIdx]/app.map_cel_size])==0)
				d=-100;
				else d=0;
				
				if(d!=9999)
			  	{
					if(d>0)
					{
						a=a*(100-d)/100;
						b=b*(100-d)/100;
						c=c*(100-d)/100;
					}
					else
					if(d<0)
					{
						d*=-1;
						a=a*(100+d)/100;
						b=b*(100+d)/100;
						c=c*(100+d)/100;
					}
					if(c==0)c=1;
			  	}
			// Jewel 331 multiplies a and b by 2.4 on the world map, but not in the
			// encount_hosuu_tbl branch.
			if(chk_jewel_all(app,331)!=0)
			{
				 a=a*240/100;
				 b=b*240/100;
			}
			// Example: a 200, b 100, c 40 with a roll of 13 gives 213. j is then a roll modulo 113
			// plus 100, and 1106 stores j * 4 while 1092 becomes 852. This requires a + roll % c
			// to exceed b, or the modulo by 1092 - b fails.
			app.scr_hensu[1092]=(short)(a+NextRandom(app) % c);
			j=NextRandom(app) % (app.scr_hensu[1092]-b)+b;
			app.scr_hensu[1106]=(short)(j*4);
			app.scr_hensu[1092]*=4;

			}
			else
			{
			// scr_flg[KEY_DIR_25] value 2 uses bases 160 and 80 with spread KEY_DIR_29. Value 1
			// uses 60 and KEY_DIR_23 with spread KEY_DIR_9.
			if(app.scr_flg[KEY_DIR_25]==2)
			{
				a=160+160*i/100;
				b=80+80*i/100;
				c=KEY_DIR_29;
			}
			else
			{
				a=60+60*i/100;
				b=KEY_DIR_23+KEY_DIR_23*i/100;
				c=KEY_DIR_9;
			}
			
			if(d!=9999)
			{
					if(d>0)
					{
						a=a*(100-d)/100;
						b=b*(100-d)/100;
						c=c*(100-d)/100;
					}
					else
					if(d<0)
					{
						d*=-1;
						a=a*(100+d)/100;
						b=b*(100+d)/100;
						c=c*(100+d)/100;
					}
					if(c==0)c=1;
			}
			if(chk_jewel_all(app,331)!=0)
			{
			 	a=a*240/100;
			 	b=b*240/100;
			}
			app.scr_hensu[1092]=(short)(a+NextRandom(app) % c);
			j=NextRandom(app) % (app.scr_hensu[1092]-b)+b;
			app.scr_hensu[1106]=(short)(j*4);
			app.scr_hensu[1092]*=4;

			}
		}
		else
		{
			// Outside the world map, the base step counts come from row scr_hensu[299] of
			// encount_hosuu_tbl, with spread KEY_DIR_7.
			a=encount_hosuu_tbl[(int)app.scr_hensu[299]][0]+encount_hosuu_tbl[(int)app.scr_hensu[299]][0]*i/100;
			b=encount_hosuu_tbl[(int)app.scr_hensu[299]][1]+encount_hosuu_tbl[(int)app.scr_hensu[299]][1]*i/100;
			c=KEY_DIR_7;
			if(monster_lv_chk(app,(int) app.map_emy_data[app.gchr_x[app.plyIdx]/app.map_cel_size][app.gchr_y[app.plyIdx]/app.map_cel_size])==0)
			d=-100;
			else d=0;
			if(d!=9999)
			{
					if(d>0)
					{
						a=a*(100-d)/100;
						b=b*(100-d)/100;
						c=c*(100-d)/100;
					}
					else
					if(d<0)
					{
						d*=-1;
						a=a*(100+d)/100;
						b=b*(100+d)/100;
						c=c*(100+d)/100;
					}
					if(c==0)c=1;
			}
			app.scr_hensu[1092]=(short)(a+NextRandom(app) % c);
			j=NextRandom(app) % (app.scr_hensu[1092]-b)+b;
			app.scr_hensu[1106]=(short)(j*4);
			app.scr_hensu[1092]*=4;

		}
		// scr_hensu[310] is reset to 0 once the new step counts are in place.
		app.scr_hensu[310]=0;
	}
}
