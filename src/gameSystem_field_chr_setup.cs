/*
 * Helper routines for the field scene, all sharing state through the GameLib passed in. They draw
 * signed numbers digit by digit and pack or unpack values and bit flags inside the short, sbyte
 * and flag arrays, mostly scr_hensu and scr_flg. They also pick background music and battle
 * backgrounds from map and player state, and animate battle background layers. The largest part
 * resets and fills the per-character gchr_* slot arrays when a map is built, and queues up to two
 * character draws that are replayed later. gchr_init clears the slot state before gchr_Chara fills
 * individual slots.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Draws from the lowest digit leftwards, 13 pixels per digit, then puts "-" left of the last
	/// digit. zketa is a minimum digit count that pads with zeros. Example: data -42, zketa 4 draws
	/// 2,4,0,0 at psX, psX-13, psX-26, psX-39, then "-" at psX-52, which shows "-0042". The
	/// do-while draws a single "0" for data 0 with zketa 0.
	/// </summary>
	private void draw_kazu_str_sub(GameLib app, int data, int zketa, int psX, int psY, int type) {
		int tmp;
		int minus = 0;

		if (data < 0) {
			minus = 1;
			data = data * -1;
		}
		do {
			tmp = data % 10;
			data = data / 10;
			drawString_sub(app, "" + tmp, psX, psY, type);
			psX = psX - 13;
			if(zketa != 0) {
				zketa--;
			}
		}while(data != 0 || zketa != 0);
		if(minus != 0) {
			drawString_sub(app, "-", psX, psY, type);
		}
	}

	/// <summary>
	/// Rebuilds the saved play time from four shorts at scr_hensu[280..283]. Each part is masked to
	/// 16 unsigned bits before it is shifted, so a negative short does not spread sign bits into
	/// the higher parts.
	/// </summary>
	private long get_game_time(GameLib app) {
		int loop;
		short[] time_tbl = new short[4];

		for(loop = 0; loop < 4; loop++) {
			time_tbl[loop] = app.scr_hensu[280+ loop];
		}
		long gm_time;
		long tmp_time = (time_tbl[0]) & 0xffff;

		gm_time = tmp_time & 0xffff;
		tmp_time = time_tbl[1];
		gm_time |= ((tmp_time & 0xffff) << KEY_DIR_4);
		tmp_time = time_tbl[2];
		gm_time |= ((tmp_time & 0xffff) << KEY_DIR_20);
		tmp_time = time_tbl[3];
		gm_time |= ((tmp_time & 0xffff) << KEY_DIR_SHARP);
		return gm_time;
	}

	/// <summary>
	/// Adds the time elapsed since app.startGameTime to the saved total and caps the result. The
	/// cap is 3599999*1000 = 3,599,999,000, which is below 2^32, so the 0xffffffff mask leaves it
	/// unchanged.
	/// </summary>
	private long now_get_game_time(GameLib app) {
		long gm_time = get_game_time(app);
		gm_time += currentTimeMillis() - app.startGameTime;
		long gm_limit = 3599999;
		gm_limit *= 1000;
		gm_limit &= 0xffffffff;
			
		if(gm_time >= gm_limit) {
			gm_time = gm_limit;
		}
		return gm_time;
	}

	/// <summary>
	/// Bit index is 0-based across len bytes starting at sdat[idx]. Example: bit 11 sets bit 3 of
	/// sdat[idx+1]. With len 2, bit 16 needs byte 2, so the call does nothing.
	/// </summary>
	private void byte_bit_set(GameLib app, sbyte[] sdat, int idx, int len, int bit, int set)
	{
		int tmp = 0;
		len--;
		tmp = bit / 8;
		bit %= 8;
		if(len < tmp) {
			return;
		}
		if(set == 0) {
			sdat[idx + tmp] &= (sbyte)~(1 << bit);
		}else {
			sdat[idx + tmp] |= (sbyte)(1 << bit);
		}
	}

	/// <summary>
	/// Same addressing as byte_bit_set. A bit beyond len bytes reads as 0 instead of indexing past
	/// the range.
	/// </summary>
	private int byte_bit_get(GameLib app, sbyte[] sdat, int idx, int len, int bit)
	{
		int tmp = 0;
		len--;

		tmp = bit / 8;
		
		bit %= 8;
		if(len < tmp) {
			return 0;
		}
		if((sdat[idx + tmp] & (1 << bit)) != 0) {
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Unlike the byte version, bit is 1-based, so bit 1 is the lowest bit of sdat[idx]. Words are
	/// KEY_DIR_4 bits wide, and bits past len words are ignored.
	/// </summary>
	private void sint_bit_set(GameLib app, short[] sdat, int idx, int len, int bit, int set)
	{
		int tmp = 0;
		bit--;
        	len--;
		tmp = bit / KEY_DIR_4;
		bit %= KEY_DIR_4;
		if(len < tmp) {
			return;
		}
		if(set == 0) {
			sdat[idx + tmp] &= (short)~(1 << bit);
		}else {
			sdat[idx + tmp] |= (short)(1 << bit);
		}
	}

	/// <summary>
	/// 1-based read that matches sint_bit_set. gchr_Chara uses it with len 2 for the opened
	/// treasure box bits of a map.
	/// </summary>
	private int sint_bit_get(GameLib app, short[] sdat, int idx, int len, int bit)
	{
		int tmp = 0;
		bit--;
		len--;
		
		tmp = bit / KEY_DIR_4;
		
		bit %= KEY_DIR_4;
		if(len < tmp) {
			return 0;
		}
		if((sdat[idx + tmp] & (1 << bit)) != 0) {
			return 1;
		}
		return 0;
   	}

	/// <summary>
	/// Joins two shorts into an int, with the low word read as unsigned. Example: sdat[idx] = -1
	/// (0xffff) and sdat[idx+1] = 1 give 65535 + 65536 = 131071.
	/// </summary>
	private int sint_get(GameLib app, short[] sdat, int idx)
	{
      		int dat;
		dat = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
		return dat;
	}

	private void sint_set(GameLib app, short[] sdat, int idx, int dat)
	{
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx + 1] = (short)((dat >> KEY_DIR_4) & 0xffff);
	}

	/// <summary>
	/// Read-add-write on the two-short value. An int overflow wraps, and the wrapped result is
	/// stored back.
	/// </summary>
	private void sint_add(GameLib app, short[] sdat, int idx, int add)
	{
		int tmp;
		tmp = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
		tmp = tmp + add;
		sdat[idx] = (short)(tmp & 0xffff);
		sdat[idx + 1] = (short)((tmp >> KEY_DIR_4) & 0xffff);
	}
   
	/// <summary>
	/// Returns stored value minus chk, so the sign of the result gives less, equal or greater.
	/// </summary>
	private int sint_cmp(GameLib app, short[] sdat, int idx, int chk)
	{
		int tmp;

		tmp = (sdat[idx] & 0xffff) + sdat[idx + 1] * 0x10000;
		tmp -= chk;
		return tmp;
	}

   	/// <summary>
   	/// Little-endian read of siz bytes; the loop starts at the highest byte so each shift moves
   	/// earlier bytes up. Example: bytes {0x34, 0x12} with siz 2 give 0x1234. With siz 4 the top
   	/// byte decides the sign of the int.
   	/// </summary>
   	private int bdat_get(GameLib app, sbyte[] bdat, int idx, int siz)
  	{
      		int loop, dat = 0;

      		for(loop = siz - 1; loop >= 0; loop--) {
            		dat <<= 8;
            		dat |= (bdat[idx + loop]) & 0xff;
      		}
      		return dat;
   	}

   	/// <summary>
   	/// Little-endian write that mirrors bdat_get: the low byte goes to bdat[idx], and only siz
   	/// bytes are touched.
   	/// </summary>
   	private void bdat_set(GameLib app, sbyte[] bdat, int idx, int dat, int siz)
   	{
    		int loop;

      		for(loop = 0; loop < siz; loop++) {
        	 	bdat[idx] = (sbyte)(dat & 0xff);
         		idx++;
         		dat >>= 8;
		}
   	}

	/// <summary>
	/// 0-based bit num in app.scr_flg counted from byte idx. Example: num 10 sets or clears bit 2
	/// of scr_flg[idx+1].
	/// </summary>
	private void bflg_set(GameLib app, int idx, int num, int bit)
   	{
      		int keta;

      		keta = num / 8;
      		num %= 8;

      		if(bit != 0) {
         		app.scr_flg[idx + keta] |= (sbyte)(1 << num);
      		}
      		else {
         		app.scr_flg[idx + keta] &= (sbyte)~(1 << num);
      		}
   	}

   	private int bflg_chk(GameLib app, int idx, int num)
   	{
      		int keta;

      		keta = num / 8;
      		num %= 8;

      		if((app.scr_flg[idx + keta] & (1 << num)) != 0) {
      			return 1;
      		}
      		else {
      			return 0;
      		}
   	}

	/// <summary>
	/// Three unsigned 16-bit words form the value, with word 0 as the lowest. They are shifted by
	/// KEY_DIR_4 and KEY_DIR_20 so the result fits in a long.
	/// </summary>
	private long slong_get(GameLib app, short[] sdat, int idx)
	{
		long dat;
		long[] tmp = new long[3];
		tmp[0] = sdat[idx];
		tmp[1] = sdat[idx + 1];
		tmp[2] = sdat[idx + 2];

		dat = (tmp[0] & 0xffff) + ((tmp[1] & 0xffff) << KEY_DIR_4) + ((tmp[2] & 0xffff) << KEY_DIR_20);
		return dat;
	}

	private void slong_set(GameLib app, short[] sdat, int idx, long dat)
	{
		sdat[idx] = (short)(dat & 0xffff);
		sdat[idx + 1] = (short)((dat >> KEY_DIR_4) & 0xffff);
		sdat[idx + 2] = (short)((dat >> KEY_DIR_20) & 0xffff);
   	}

	/// <summary>
	/// Same layout as slong_get. The sum is split back into three words, and any bits above the
	/// third word are lost.
	/// </summary>
	private void slong_add(GameLib app, short[] sdat, int idx, int add)
	{
		long tmp;
		long[] chk = new long[3];
		chk[0] = sdat[idx];
		chk[1] = sdat[idx + 1];
		chk[2] = sdat[idx + 2];

		tmp = (chk[0] & 0xffff) + ((chk[1] & 0xffff) << KEY_DIR_4) + ((chk[2] & 0xffff) << KEY_DIR_20);

		tmp = tmp + add;
		sdat[idx] = (short)(tmp & 0xffff);
		sdat[idx + 1] = (short)((tmp >> KEY_DIR_4) & 0xffff);
		sdat[idx + 2] = (short)((tmp >> KEY_DIR_20) & 0xffff);
	}

	/// <summary>
	/// Vibration fires only when the sys_save[3] setting is nonzero and time is not 99. time has no
	/// other effect here.
	/// </summary>
	private void vib_time_set(GameLib app, int time) {
		if(app.sys_save[3] != 0 && time != 99) {
			vib_set();
		}
	}

	private int warp_use_chk(GameLib app, int chr) {
		int ret;
		ret = 0;
		return ret;
	}
   
   	private int all_warp_use_chk(GameLib app) {
   		int ret;
		ret = 0;
		return ret;
  	}

	/// <summary>
	/// scr_hensu[88] holds a one-shot music request, and a negative value means none is pending.
	/// With no request, the track comes from scr_flg[100], else from the current map in
	/// scr_hensu[299]; map 0 gives track 0, and other maps read map_bgm_tbl[map-1]. A request of 99
	/// stops the music. A request is reset to -1 after use so later calls fall back to the map
	/// track.
	/// </summary>
	private void map_bgm_req_set(GameLib app) {
		if(app.scr_hensu[88] < 0) {
			if(app.scr_flg[100] != 0) {
				bgm_req(app, 2);
			}else if(app.scr_hensu[299] == 0) {
				bgm_req(app, 0);
			}else {
				bgm_req(app, map_bgm_tbl[app.scr_hensu[299] - 1]);
			}
		}else {
			if(app.scr_hensu[88] == 99) {
				bgm_stop(app);
			}else {
				bgm_req(app, app.scr_hensu[88]);
			}
			app.scr_hensu[88] = -1;
		}
	}

	/// <summary>
	/// Starts from btl_btbg_tbl[map_num]. When the change table for the map begins with a value
	/// &gt;= 0, the player's position can pick another background. Area lookup is the first
	/// scr_stop rectangle containing the player, with x in [r0,r2) and y in [r1,r3). If no
	/// rectangle matches, area_idx stays 9999 and the default is kept.
	/// </summary>
	private int btl_map_num_set(GameLib app, int map_num) {
		int loop;
		int num = btl_btbg_tbl[map_num];
		int tmp, flg;
  		int area_idx = 9999;

		if(btl_btbg_chg_tbl[map_num][0] >= 0) {
			for(loop = 0; loop < app.scr_stop_cnt; loop++) {
				if(	app.gchr_x[app.plyIdx] >= app.scr_stop[loop][0] && app.gchr_x[app.plyIdx] < app.scr_stop[loop][2] &&
					app.gchr_y[app.plyIdx] >= app.scr_stop[loop][1] && app.gchr_y[app.plyIdx] < app.scr_stop[loop][3])
				{
					area_idx = loop;
					break;
				}
			}
			if(area_idx < app.scr_stop_cnt) {
				loop = 0;
				flg = 0;
				// The change table is a list of groups, each a replacement number followed by area
				// indices and -1. Example: {5,0,2,-1,7,1,-1} with area 1 skips the group 5 and
				// returns 7. Each group, the last included, must end in -1 for the scan to stay
				// inside the array.
				while(loop < btl_btbg_chg_tbl[map_num].Length) {
					tmp = btl_btbg_chg_tbl[map_num][loop++];
					while(btl_btbg_chg_tbl[map_num][loop++] != -1) {
						if(btl_btbg_chg_tbl[map_num][loop - 1] == area_idx) {
							flg = -1;
							break;
						}
					}
					if(flg == -1) {
						num = tmp;
						break;
					}
				}
			}
		}
		return num;
	}

	private void btl_map_draw(GameLib app, int ofs_x, int ab_col, int mode) {
		int loop;
		int loop2;
		int tblNum, px, py;
		int idx2, max;
		float sx, sy;
		
		// Shake offset repeats every 8 ticks of cam_shake_time. Phase 0 moves the drawing 5 right,
		// phase 2 moves it 5 left, and phases 1 and 3 leave it centred.
		if(cam_shake_flg) {
			int loop3 = (cam_shake_time /2) & 0x3;
			if(loop3 == 0) {
				ofs_x = ofs_x + 5;
			}else if(loop3 == 2) {
				ofs_x = ofs_x - 5;
			}
		}
		
		idx2 = 0;
		// Entry [0] of the layout is the layer count, and each layer has 9 values from 1+loop*9.
		// Those values are, in order: signed frame count, base image, start x,y, end x,y,
		// horizontal repeats, pattern count, and frames per pattern. Positive counts are drawn in
		// mode 0 and negative ones in mode 1.
		for(loop = 0; loop  < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][0]; loop++) {
			max = abs(app, bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9]);

			if((mode == 0 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9] >= 0)
				 || (mode == 1 && bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9] < 0)) {
				// Position moves linearly from start to end and snaps to the end on the last
				// frame. Example: start x 0, end x 100, max 11, frame 5 gives sx ≈ 9.09 and px 45,
				// while frame 10 gives 100.
				if(app.btbg_act_koma[loop] >= max - 1) {
					px = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 4];
					py = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 5];
				}else {
					sx = (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 4] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 2]) / (float)max;
					sy = (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 5] - bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 3]) / (float)max;
					px = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 2] + (int)(sx * app.btbg_act_koma[loop]);
					py = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 3] + (int)(sy * app.btbg_act_koma[loop]);
				}
				// Frames per pattern 0 means a static image. Otherwise the image is base + (frame
				// / perPattern) % patternCount; example: 4 frames per pattern, 3 patterns and
				// frame 9 give base+2.
				if(bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 8] == 0) {
					tblNum = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 1];
				}else {
					tblNum = bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 1] + app.btbg_act_koma[loop] / (bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 8]) % bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 7];
				}
				// Repeated copies sit side by side, spaced by the image width taken from
				// all_ptn[tblNum*4+2].
				for(loop2 = 0; loop2  < bt_map_kousei_dat[app.btbg_kousei_tbl_idx][1 + loop * 9 + 6]; loop2++) {
					SprReqSub(shared_data.all_img[app.all_idx[tblNum]], px + ofs_x + shared_data.btl_scr_ofs_x - idx2 + loop2 * app.all_ptn[tblNum * 4 + 2], py
							, app.all_ptn[tblNum * 4 + 0], app.all_ptn[tblNum * 4 + 1], app.all_ptn[tblNum * 4 + 2], app.all_ptn[tblNum * 4 + 3]
							, 0, 0, 100, 100, 0, -1, 0, 100, ab_col);
				}
			
			}
			// Counters advance only during the mode 1 pass, but they advance for every layer
			// whichever sign it has. The mode 0 pass therefore draws the same frame as the
			// following mode 1 pass. The counter wraps to 0 at max.
			if(mode == 1) {
				app.btbg_act_koma[loop]++;
				if(app.btbg_act_koma[loop] >= max) {
					app.btbg_act_koma[loop] = 0;
				}
			}
		}
   	}

	/// <summary>
	/// Clears the character slots and map-level state before gchr_Chara fills slots. 115 is the
	/// slot count, because gchr_Chara ignores num &gt;= 115. mst_chr_idx and obj_chr_idx start at
	/// 115 so that gchr_Chara can lower them to the smallest matching slot.
	/// </summary>
	private void gchr_init(GameLib app) {
		app.mag_atk_cnt = 0;
		app.ply_atr_now_eve = -1;
		app.quick_save_flg = 0;
		
		app.magTrg = app.movKey = (sbyte)0;
		app.scr_flg[KEY_DIR_3] = 0;
		
		/* msg init start */
		app.iniMesFlg = 0;
		/* msg init end */
		
		/* menu start */
		
		app.selSys = app.selMnu = app.selItm = 0;
		app.cptDrw = 0;
		
		app.mnuFlg = 0;
		
		/* menu end */
		
		/* moving object reset start */
		for(int loop = 0; loop < 115; loop++) {
			app.gchr_flg[loop] = 0;
			app.gchr_flg2[loop] = 0;
		}
		for(int loop = 0; loop < 4; loop++) {
			app.map_item_max_keep_tbl[loop][0] = 0;
			app.map_item_max_keep_tbl[loop][1] = 0;
		}
		for(int loop = 0; loop < 32; loop++) {
			app.tbox_map_idx_tbl[loop] = 0;
		}
		app.pshChr = -1;
		
		app.player_walk_end_flg = 0;

		app.eveChrCnt = 0;
		
		app.tboxIdx = -1;

		app.map_tbox_idx = -1;
		
		app.mov_vec = app.mov_joy_old = 0;
		move_chr_init(app);
		
		for(int loop = 0; loop < 100; loop++) {
			app.worp_flg[loop] = 0;
		}
		app.worp_chr_idx = -1;
		app.worp_snd_flg = 0;
		app.mst_chr_idx = app.obj_chr_idx = 115;
		
		app.scr_hensu[84] = -1;
		fukidasi_ctrl(app, -1);
		for(int loop = 0; loop < 8; loop++) {
			app.mimic_idx_tbl[loop] = -1;
		}
		
		kakoi_init(app);
		kotei_flo_init(app);
		ship_btn_ctrl_init(app);
		app.jidou_muki = -1;
		app.dmg_yuka_chk = 0;
		app.move_btn_hide_cnt = 0;
		eat_data_init(app);
		
	}
	
	/// <summary>
	/// Fills slot num from map data. Tile values are scaled by 15&lt;&lt;2 = 60 per unit. char_def2
	/// and char_spd each have two uses: above 100 they become a display offset of value-100,
	/// otherwise they are added to the scaled position. Example: char_def2 103 gives ofs_x 3, and
	/// 20 gives x += 20.
	/// </summary>
	private void gchr_Chara(GameLib app, int num, short x, short y, 
				sbyte image_num, sbyte muki, sbyte char_type, sbyte move_type, short char_hp,
				short char_str, short char_def1, short char_def2, short char_spd, sbyte char_think, 
				sbyte char_dam, sbyte char_alp, short char_eve, sbyte char_ang)
	{

		int chkX;
		short make_x, make_y;
		int[][] flg_tbl = new int[][]{
			new int[]{USER_KEY_BUTTON_MAX,	0},
			new int[]{SYS_KEY_BUTTON_ON,	0},
			new int[]{128,	0},
			new int[]{128,	8},
			new int[]{192,	8},
			new int[]{2097152,	        0},
			new int[]{4194304,	        0},
		};
   		int atrChk = 0;
		if(num >=  115) {
			return;
		}

		x *= 15 << 2;
		y *= 15 << 2;
		
		// The tile spawn position and direction go to scr_hensu[1111], [1112] and [316] before any
		// warp position replaces them. worpFlg is cleared so a later slot does not reuse the warp.
		if(num == app.plyIdx && app.worpFlg != 0) {
			app.scr_hensu[1111] = x;
			app.scr_hensu[1112] = y;
			app.scr_hensu[316] = muki;
			if(app.worpPosX >= 0) {
				x = (short)app.worpPosX;
				y = (short)app.worpPosY;
				muki = (sbyte)app.worpMuki;
			}
			if(app.worpFlg == 2) {
				app.worpWalk = 0;
				app.quick_save_flg = 2;
			}
			app.worpFlg = 0;
		}

		app.gchr_spc[num] = -1;
		// Type 5 stores its move_type in gchr_spc. Move types 5 and 6 are then turned into type 4
		// with move type 1, which changes the branch taken further down.
		if(char_type == 5) {
			app.gchr_spc[num] = move_type;
			switch(move_type) {
				case 5 :
				case 6 :
					char_type = 4;
					move_type = 1;
					break;
			}
		}
		app.gchr_eve[num] = (sbyte)char_eve;

		app.gchr_flg[num] |= 1;
		app.gchr_image_num[num] = image_num;

		app.gchr_ofs_x[num] = 0;

		if(char_def2 > 100) {
			app.gchr_ofs_x[num] = (sbyte)(char_def2 - 100);
		}else {
			x += char_def2;
		}
		
		app.gchr_ofs_y[num] = 0;
		if(char_spd > 100) {
			app.gchr_ofs_y[num] = (sbyte)(char_spd - 100);
		}else {
			y += char_spd;
		}
		
		app.gchr_make_x[num] = make_x = x;
		app.gchr_make_y[num] = make_y = y;

		app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki;
		app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang;

		app.gchr_move_type[num] = move_type;
		app.gchr_ptn_cnt[num] = 0;
        app.gchr_think_cnt[num] = 0;
		app.gchr_muki_chg[num] = app.gchr_act_cnt[num] = app.gchr_stp_cnt[num] = (sbyte)0;
		
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
		
		app.gchr_char_type[num] = char_type;

		app.gchr_atr_type[num] = 1;

		app.gchr_atr_size_x[num] = char_str * (15 << 2);
		app.gchr_atr_size_y[num] = char_def1 * (15 << 2);

		if(char_think != 0) {
			app.gchr_flg[num] |= flg_tbl[char_think - 1][0];
			app.gchr_flg2[num] |= flg_tbl[char_think - 1][1];
		}
		// Alpha is read as an unsigned byte. Example: (sbyte)150 reads as 150, so alpha becomes 50
		// and bit 30 of the flags is set. Values of 0, below 0 or above 100 then become fully
		// opaque (100), and 1 becomes 0.
		if(char_alp != 0) {
			chkX = char_alp & 0xff;
			if(chkX > 100) {
				char_alp = (sbyte)(chkX - 100);
				app.gchr_flg[num] |= (1 << 30);
			}
		}
		if(char_alp <= 0 || char_alp > 100) {
			char_alp = 100;
		}else if(char_alp == 1) {
			char_alp = 0;
		}
		app.gchr_alpha[num] = char_alp;

		app.gchr_hp[num] = app.gchr_hp_max[num] = (short)(char_hp * 10);
		app.gchr_spd[num] = app.gchr_bas_spd[num] = 15;
		app.gchr_make_z[num] = app.gchr_old_z[num] = app.gchr_object_z[num] = app.gchr_z[num] = app.gchr_bef_z[num] = 0;

		app.gchr_add_pru[num] = 0;
		app.gchr_add_pru_cnt[num] = app.gchr_rot_add[num] = app.gchr_rot_add_frame[num] = 0;

		app.gchr_talk_flg[num] = -1;
		app.gchr_ang_idx[num] = 0;
		app.gchr_blend_add_cnt[num] = 0;

		// For the player, the continue path restores the position and direction saved in
		// scr_hensu[294..297] and [1110]. Otherwise worpWalk moves the player along its direction.
		// Even muki moves x by (muki-1)*(worpWalk/4)*60, and odd muki moves y by
		// (2-muki)*(worpWalk/4)*60; example: muki 0 moves left and muki 3 moves up.
		if(num == app.plyIdx) {
			app.con_mst_flg = 0;
			if(app.continue_flg != 0) {
				x = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[294];
				y = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[295];
				make_x = app.scr_hensu[296];
				make_y = app.scr_hensu[297];
				
				app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = (sbyte)app.scr_hensu[1110];
				app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
				app.con_mst_flg = 1;
				app.continue_flg = 0;
				app.quick_save_cansel = 0;
				
				app.ply_old_x = x;
				app.ply_old_y = y;
			}else if(app.worpWalk != 0) {
				if((muki & 1) == 0) {
					x += (short)((muki - 1) * (app.worpWalk / 4) * (15 << 2));
					app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = x;
				}else {
					y += (short)((2 - muki) * (app.worpWalk / 4) * (15 << 2));
					app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = y;
				}
			}
			
			
			if(world_map_chk(app.scr_hensu[299]) == 0) {
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			// The player's HP slot is forced to 1. The final position is written back to
			// scr_hensu[294..297] and [1110], which is where the continue path reads it next time.
			app.gchr_hp[num] = app.gchr_hp_max[num] = 1;
			app.scr_hensu[294] = x;
			app.scr_hensu[295] = y;
			app.scr_hensu[296] = app.gchr_make_x[app.plyIdx] = make_x;
			app.scr_hensu[297] = app.gchr_make_y[app.plyIdx] = make_y;
			app.scr_hensu[1110] = muki;
			chara_worp(app, app.gchr_object_x[app.plyIdx],
				app.gchr_object_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
			app.gchr_flg[num] |= 24576;

			app.gchr_atr_type[num] = 1;
			app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
			gctrl_play_make(app,num);
		}else if(num == 1 && image_num == 93) {
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[253];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[254];

			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = app.scr_flg[KEY_DIR_27];
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;					//64
		}else if(num == 2 && image_num == 94) {
			app.gchr_make_x[num] = app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.scr_hensu[93];
			app.gchr_make_y[num] = app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.scr_hensu[94];

			app.gchr_make_muki[num] = app.gchr_muki[num] = app.gchr_move_muki[num] = muki = app.scr_flg[KEY_DIR_28];
			app.gchr_make_ang[num] = app.gchr_ang[num] = char_ang = 0;
			app.gchr_flg[num] |= USER_KEY_BUTTON_MAX;					//64
		}else if(image_num == 58) {
			if(app.tboxIdx == -1) {
				app.tboxIdx = num;
			}
			atrChk = get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
			chkX = num - app.tboxIdx + atrChk;
			int max = get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
			if(chkX < 32
				&& num - app.tboxIdx < max
				&& sint_bit_get(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, chkX + 1) != 0) {
				tbx_open_set(app, num);
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], -1);
			}else {
				mini_map_point_set(app, x, y, app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 3);
			}
			map_item_max_add(app, char_dam - 1, chkX);
		}else if(char_type == 12) {
			mini_map_point_set(app, app.gchr_x[num], app.gchr_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], 2);
			
		}else if(char_type == 13) {
			// Types 0, 1 and 2 become type 2 with move type 1 and flag 16. Types 1 and 2 lower
			// mst_chr_idx or obj_chr_idx to the smallest such slot. Type 3 keeps its original
			// settings.
			app.gchr_flg2[num] = 2;
			switch (move_type) {
				case 0 :
					app.worp_chr_idx = num;
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 1 :
					if(app.mst_chr_idx > num) {
						app.mst_chr_idx = num;
					}
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 2 :
					if(app.obj_chr_idx > num) {
						app.obj_chr_idx = num;
					}
					app.gchr_flg[num] |= 16;
					app.gchr_char_type[num] = 2;
					app.gchr_move_type[num] = 1;
					break;
				case 3 :
					break;
			}
		}else if(char_type == 4) {
			sp_chr_req(app, num);
		}else if(move_type == 5) {
			mov_flor_init(app, num);
		}else if(move_type >= 10 && move_type <= 13) {
			app.gchr_hp[num] = 1;
			app.gchr_spd[num] = app.gchr_bas_spd[num] = 6;
		}

		// Height is looked up at the final position, after any player, warp or special-slot
		// override has been applied.
		gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
	}
	
	/// <summary>
	/// The lookup ends at the -1 row. Image 58 becomes 59, and any other image becomes 0 because dt
	/// keeps its default. Bit 29 is set in every case.
	/// </summary>
	private void tbx_open_set(GameLib app, int num) {
		sbyte[][] tbxTbl = new sbyte[][]{
			new sbyte[]{58, 	59},
			new sbyte[]{-1, 		0},
		};
		int loop = 0;
		sbyte dt = 0;
		for(; tbxTbl[loop][0] != -1; loop++) {
			if(app.gchr_image_num[num] == tbxTbl[loop][0]) {
				dt = tbxTbl[loop][1];
				break;
			}
		}
		app.gchr_image_num[num] = dt;
		app.gchr_flg[num] |= (1 << 29);
	}

	/// <summary>
	/// Reads the same two words as the treasure box check in gchr_Chara, with the word at +1 in the
	/// high bits.
	/// </summary>
	private int tbx_bit_data_get(GameLib app, int mapNum) {
		int loop;
		int bitData = 0;
		for(loop = 1; loop >= 0; loop--) {
			bitData <<= KEY_DIR_4;
			bitData |= ((app.scr_hensu[319 + loop + mapNum * 2]) & 0xffff);
		}
		return bitData;
	}
	
	private bool gchr_chk_life(GameLib app, int num) {
		// Returns true only when flg & KEY_DIR_5 equals exactly 1. Any other mask bit set
		// alongside bit 0 gives false.
		if((app.gchr_flg[num] & KEY_DIR_5) == 1) {
			return true;
		}else {
			return false;
		}
	}

	private void gchr_Reset(GameLib app, int num) {
		// The call with false uses the current object position and size, so it must come before
		// that position is overwritten with the spawn values.
		set_hit_atr(app, app.gchr_object_x[num], app.gchr_object_y[num], app.gchr_atr_size_x[num], app.gchr_atr_size_y[num], false);
		app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num];
		app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num];
		app.gchr_muki[num] = app.gchr_move_muki[num] = app.gchr_make_muki[num];
		app.gchr_ang[num] = app.gchr_make_ang[num];
	}
   
	private void top_draw_chr_init(GameLib app) {
		app.top_draw_cnt = 0;
   	}

	/// <summary>
	/// Holds at most 2 requests, and further ones are dropped until top_draw_chr_init resets the
	/// count. trans_mode is stored with each request because it may differ by the time the draw
	/// runs.
	/// </summary>
	private void top_draw_chr_req(GameLib app, int idx, int x, int y, short pat, int alpha, int rgb_alpha, int kage) {
		if(app.top_draw_cnt < 2) {
			int idx2 = app.top_draw_cnt;
			app.top_draw_idx[idx2] = idx;
			app.top_draw_x[idx2] = x;
			app.top_draw_y[idx2] = y;
			app.top_draw_pat[idx2] = pat;
			app.top_draw_alpha[idx2] = alpha;
			app.top_draw_rgb_alpha[idx2] = rgb_alpha;
			app.top_draw_kage[idx2] = kage;
			app.top_draw_mode[idx2] = app.trans_mode;
			app.top_draw_cnt++;
		}
	}

	/// <summary>
	/// Each queued draw restores its own trans_mode. Requests at full alpha and full rgb alpha use
	/// draw_chr, and others use draw_chr_alpha. trans_mode is left at 0 afterwards. The count is
	/// not cleared here.
	/// </summary>
	private void top_draw_chr_disp(GameLib app) {
		for(int idx = 0; idx < app.top_draw_cnt; idx++) {
			app.trans_mode = app.top_draw_mode[idx];
			if(app.top_draw_alpha[idx] == 100 && app.top_draw_rgb_alpha[idx] == 100) {
				draw_chr(app, app.top_draw_idx[idx],app.top_draw_x[idx],app.top_draw_y[idx],app.top_draw_pat[idx],app.top_draw_kage[idx], 0);
			}else {
				draw_chr_alpha(app, app.top_draw_idx[idx],app.top_draw_x[idx],app.top_draw_y[idx],app.top_draw_pat[idx], app.top_draw_alpha[idx], app.top_draw_rgb_alpha[idx], app.top_draw_kage[idx], 0);
			}
		}
		app.trans_mode = 0;
   	}
}
