public partial class gameSystem
{
	//================================================================
	//   マップ画像の描画
	//      x,y は左上の位置を指定
	//================================================================
	void draw_chr_alpha(GameLib app , int idx , int x , int y , short pat , int alpha , int rgb_alpha , int kage , int kage_ofy)
	{
		// Pattern records in ChrPattern are six shorts each: entries 0 and 1 go to the sprite call
		// as the cut position, 2 is the width, 3 the height, and 4 and 5 are the x and y offsets
		// subtracted from the draw point. Width and height are masked to 0..255, but the offsets
		// are not masked, so they may be negative.
		int	w,h,ox,oy,chr_muki;
		int	chr_ptn_ofsx,chr_ptn_ofsy,chr_add_rgb;
		
		// Turns the pattern number into the record start. For example, pattern 3 reads
		// ChrPattern[18] through ChrPattern[23].
		pat *= 6;
		h = (ChrPattern[pat+3]) & 0xff;
		ox = ChrPattern[pat+4];
		oy = ChrPattern[pat+5];
		w = (ChrPattern[pat+2]) & 0xff;

		
		// Skips patterns that lie wholly off screen. While layer 1 is zoomed, or zoom_normal_flg
		// is set, both limits are widened by half a screen width. Example: scr_put_dot_size_x 480,
		// x-ox 450 and w 60 give 510 > 480, so w becomes 30. At x-ox 480 it becomes 0 and the
		// method returns.
		if( (layer_zoom[1] != 1.0f) || (zoom_normal_flg != 0))
		{
			if( x-ox+w > (app.scr_put_dot_size_x + screen_width/2))
			{
				w = (app.scr_put_dot_size_x + screen_width/2  )-( x-ox);
				if( w<=0 ) return;
			}
			else
			if( x-ox+w <= (-screen_ofx - screen_width/2) ) return;
		}
		else
		{
			if( x-ox+w > (app.scr_put_dot_size_x))
			{
				w = (app.scr_put_dot_size_x)-( x-ox);
				if( w<=0 ) return;
			}
			else
			if( x-ox+w <= (-screen_ofx) ) return;
		}
		
		// The scroll offsets are added only after culling, so the culling above works in
		// map-relative coordinates.
		x += app.scr_ofs_x;
		y += app.scr_ofs_y;

		// The shadow is pattern 79, centred in a 60-pixel cell, and kage_ofy moves it down again.
		// A 40-wide shadow lands 10 pixels right of x-ox. Its opacity is 70% of alpha, so alpha 50
		// gives 35.
		if( kage != 0 )
		{
			int	kage_alpha;
			kage_alpha = 70*alpha/100;
			draw_ptn_sub2( app, 79, x-ox+(60-get_ptn_width( app, 79 ))/2, y+KEY_DIR_20+get_ptn_height( app,79 )/2+kage_ofy, 100, 100, 0, kage_alpha, 100, 0, 0, 0,0,0,0 );
		}
		// The flip flag lives in shared_data and is cleared after the sprite request, so it only
		// affects this one draw.
		if( app.trans_mode == 4 )
		{
			shared_data.sprite_hanten_flg = 1;
		}
		chr_muki = 0;
		chr_ptn_ofsx = 0;
		chr_ptn_ofsy = 0;
		// The low two bits of trans_mode give a rotation in 90-degree steps around the pattern
		// centre: 5 gives 90, 6 gives 180 and 7 gives 270. Mode 4 has low bits 0, so it flips
		// without rotating. w is re-read because the culling above may have shortened it.
		if( ( app.trans_mode & 3 ) != 0 )
		{
			w = (ChrPattern[pat + 2]) & 0xff;
			
			chr_muki = ( app.trans_mode & 3 ) * 90;
			chr_ptn_ofsx = w/2;
			chr_ptn_ofsy = h/2;
		}
		
		// alpha_mode 1 is set by gchr_disp only around its additive-blend passes. It adds 0x1000
		// to the sprite request.
		chr_add_rgb = 0;
		if( shared_data.alpha_mode == 1 )
		{
			chr_add_rgb = 0x1000;
		}
		SprReqSub( shared_data.all_img[idx] ,x-ox, y-oy, ChrPattern[(int)(pat+0)], ChrPattern[pat+1], ChrPattern[pat+2], h, chr_ptn_ofsx,chr_ptn_ofsy,100,100,chr_muki , -1,chr_add_rgb,alpha,rgb_alpha );
		
		shared_data.sprite_hanten_flg = 0;
	}

	//================================================================
	//    マップチップを１枚書きます
	//================================================================
	void draw_chr( GameLib app , int idx , int x , int y , short pat , int kage , int kage_ofy )
	{
		// Works like draw_chr_alpha with the same record layout and culling, but the shadow
		// opacity is fixed at 70. It draws through one of two paths chosen by img_type_tbl for the
		// image; any other type draws nothing but the shadow.
		int	w,h,ox,oy;
		int[]	t = new int[4];
		
		pat *= 6;
		h = (ChrPattern[pat+3]) & 0xff;				// 高さ
		ox = ChrPattern[pat+4];
		oy = ChrPattern[pat+5];
		w = (ChrPattern[pat+2]) & 0xff;				// 幅

		// 描画範囲外ならばスキップ
		if( (layer_zoom[1] != 1.0f) || (zoom_normal_flg != 0))
		{
			if( x-ox+w > (app.scr_put_dot_size_x + screen_width/2))
			{
				w = (app.scr_put_dot_size_x + screen_width/2  )-( x-ox);
				if( w<=0 ) return;
			}
			else
			if( x-ox+w <= (-screen_ofx - screen_width/2) ) return;
		}
		else
		{
			if( x-ox+w > (app.scr_put_dot_size_x))
			{
				w = (app.scr_put_dot_size_x)-( x-ox);
				if( w<=0 ) return;
			}
			else
			if( x-ox+w <= (-screen_ofx) ) return;
		}

		x += app.scr_ofs_x;
		y += app.scr_ofs_y;
		if( kage != 0 )
		{
			draw_ptn_sub2( app, 79, x-ox+(60-get_ptn_width( app, 79 ))/2, y+KEY_DIR_20+get_ptn_height( app,79 )/2+kage_ofy, 100, 100, 0, 70, 100, 0, 0, 0,0,0,0 );
		}

		if( app.trans_mode == 4 )
		{
			shared_data.sprite_hanten_flg = 1;
		}

		if( app.img_type_tbl[(int)idx] == 1 )           // PNG
		{
			IdrawImageNumCut( (int)idx, x-ox, y-oy, ChrPattern[(int)(pat+0)], ChrPattern[(int)(pat+1)], ChrPattern[(int)(pat+2)], (int)(h) );
		}
		// 新型の時
		else if( app.img_type_tbl[(int)idx] == 2 )           // PNG
		{
			// x1/y1/w1/h1 only decide visibility. A pattern hanging off the left or top keeps its
			// visible part: x1 -20 with w 60 leaves w1 40, so it is drawn, while x1 -70 leaves -10
			// and it is skipped. drawTex_cut still gets the unclipped position.
			int	x1,y1,w1,h1;
			
			x1 = x - ox;
			y1 = y - oy;
			t[0] = (ChrPattern[pat+0]) & 0xff;
			t[1] = (ChrPattern[pat+1]) & 0xff;
			w1 = w;
			h1 = h;
			if( x1 < 0 )
			{
				w1 += x1;
				x1  = 0;
			}
			if( y1 < 0 )
			{
				h1 += y1;
				y1  = 0;
			}
			if( w1 > 0 && h1 > 0 )
			{
				t[2] = (ChrPattern[pat+2]) & 0xff;
				t[3] = (ChrPattern[pat+3]) & 0xff;
				drawTex_cut( app, (int)idx, (int)x-(int)ox, (int)y-(int)oy, 0,0,1, t );
			}
		}
		// Cleared on every path, including when nothing was drawn.
		shared_data.sprite_hanten_flg = 0;
	}




	//================================================================
	//    マップチップを１枚書きます
	//================================================================
	void draw_chr_trans( GameLib app ,int idx ,int x,int y ,short[] tbl, int flg, int alpha )
	{
		// Draws a pattern from a record passed in directly, with the same six-entry layout as
		// ChrPattern, but here the offsets are masked to 0..255. flg is a single-bit selector that
		// becomes trans_mode for the type-2 path.
		int	h,ox,oy;
		int[]	t = new int[4];
		
		h = (tbl[3]) & 0xff;				// 高さ
		ox = tbl[4] & 0xff;
		oy = tbl[5] & 0xff;
		
		// flg 8 is the flip case; it matches trans_mode 4 in the switch below.
		if( flg == 8 )
		{
			shared_data.sprite_hanten_flg = 1;
		}
		
		if( app.img_type_tbl[idx] == 1 )           // PNG
		{
			IdrawImageNumCut( (int)idx, x-ox, y-oy, tbl[0], tbl[1], tbl[2], (int)(h) );
		}
		// 新型の時
		else if( app.img_type_tbl[(int)idx] == 2 )           // PNG
		{
			int	x1,y1,w1,h1;
			
			// はみ出し補正
			x1   = x - ox;
			y1   = y - oy;

			// Maps flg bits 1, 2, 4, 8, 16, 32 and 64 to trans_mode 1 through 7. Combined bits
			// such as 3 fall to the default and give 0.
			switch( flg )
			{
			case 1:
				app.trans_mode = 1;
				break;
			case 2:
				app.trans_mode = 2;
				break;
			case 4:
				app.trans_mode = 3;
				break;
			case 8:
				app.trans_mode = 4;
				break;
			case 16:
				app.trans_mode = 5;
				break;
			case 32:
				app.trans_mode = 6;
				break;
			case 64:
				app.trans_mode = 7;
				break;
			default:
				app.trans_mode = 0;
				break;
			}
			t[0] = (tbl[0]) & 0xff;
			t[1] = (tbl[1]) & 0xff;
			w1 = t[2] = (tbl[2]) & 0xff;
			h1 = t[3] = (tbl[3]) & 0xff;
			if( x1 < 0 )
			{
				w1    += x1;
				x1     = 0;
			}
			if( y1 < 0 )
			{
				h1    += y1;
				y1     = 0;
			}
			// Odd modes are quarter turns, so the visibility rectangle swaps its sides: a 40x60
			// pattern is tested as 60x40.
			if( app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7 )
			{
				t[2] = w1;
				w1 = h1;
				h1 = t[2];
			}
			// 間隔
			if( w1 > 0 && h1 > 0 )
			{
				// alpha travels as the fourth drawTex_cut argument. gchr_disp passes 0 or 1 here,
				// taken from the high byte of the monster data.
				drawTex_cut( app, (int)idx, (int)x-(int)ox, (int)y-(int)oy, (int)alpha ,0,1, t );
				app.trans_mode = 0;
			}
		}
		
		shared_data.sprite_hanten_flg = 0;
	}


	//================================================================
	//    マップチップを１枚書きます
	//================================================================
	void draw_chr_tbl(GameLib app , int idx , int x,int y , short[] tbl )
	{
		// Draws a record from a passed table with no culling, shadow, flip or rotation. Type-2
		// images are still skipped when the top-left clip leaves nothing visible.
		int	h,ox,oy;
		int[]	t = new int[4];

		h = (tbl[3]) & 0xff;				// 高さ
		ox = tbl[4] & 0xff;
		oy = tbl[5] & 0xff;

		if( app.img_type_tbl[idx] == 1 )           // PNG
		{
			IdrawImageNumCut( (int)idx, x-ox, y-oy, tbl[0], tbl[1], tbl[2], (int)(h) );
		}
		// 回転する時
		else if( app.img_type_tbl[idx] == 2 )           // PNG
		{
			int	x1,y1,w1,h1;
			
			// はみ出し補正
			x1   = x - ox;
			y1   = y - oy;
			t[0] = (tbl[0]) & 0xff;
			t[1] = (tbl[1]) & 0xff;
			w1 = t[2] = (tbl[2]) & 0xff;
			h1 = t[3] = (tbl[3]) & 0xff;
			if( x1 < 0 )
			{
				w1    += x1;
				x1     = 0;
			}
			if( y1 < 0 )
			{
				h1    += y1;
				y1     = 0;
			}
			// 間隔
			if( w1 > 0 && h1 > 0 )
			{
				drawTex_cut( app,(int)idx, (int)x-(int)ox, (int)y-(int)oy, 0,0,1, t );
			}
		}
	}


	//================================================================
	//    キャラクターのイメージ番号と、パターンから、アニメ情報を取ってくる
	//================================================================
	int	chr_pat_get( GameLib app, int chr, int muki, int cnt )
	{
		// image_ptn maps a character number to its pattern row, or to a fixed pattern when bit 15
		// is set.
		int	idx;
		
		idx = app.image_ptn[(int)chr];
		idx = chr_pat_get_sub( app,idx,muki,cnt);
		
		return	idx;
	}

	int	chr_pat_get_sub( GameLib app,int pat,int muki,int cnt)
	{
		// With bit 15 clear, the value is a chrPatternTable row. Each direction owns four columns,
		// and cnt/6 picks one: muki 2 with cnt 13 reads column 8+2 = 10. With bit 15 set, the low
		// 15 bits are the pattern itself, so 0x8005 gives 5 for any direction and count.
		if( ( pat & 0x8000 ) == 0 )
		{
			pat = chrPatternTable[pat][muki*4 + (cnt/2) / 3 ];
		}
		else
		{
			pat &= 0x7fff;
		}
		return	pat;
	}

	//================================================================
	//   キャラクターを書く
	//      kage:=1影付き 
	//================================================================
	void gchr_draw_chr( GameLib app ,int idx , int x, int y, short pat, int alpha , int rgb_alpha, int kage , int kage_ofy )
	{
		// Only a fully opaque, untinted, non-additive draw takes the plain path. Every additive
		// pass goes through draw_chr_alpha because alpha_mode is 1 then.
		if( alpha == 100 && rgb_alpha == 100 && shared_data.alpha_mode != 1 )
		{
			draw_chr( app, idx , (int)x,(int)y, (short)pat ,(int) kage , (int)kage_ofy );
		}
		else
		{
			draw_chr_alpha( app, idx , (int)x,(int)y, (short)pat ,(int) alpha , (int)rgb_alpha, (int)kage, (int)kage_ofy );
		}
	}

	//================================================================
	//   gchr単位でキャラを表示
	//================================================================
	void gchr_disp( GameLib app , int num )
	{
		int	i,j,x,y,z;
		int	pat;
		int	idx,muki;
		int	rgb_alpha;		// 色合い	値が大きいほど白く飛ぶ。ｾｰﾌﾞﾓｰﾄﾞのみ
		int	alpha;			// アルファ	値が大きいほど透明になる
		int	chr;
		int	kage;

		// Image number 0 means there is nothing to draw.
		chr = (int)app.gchr_image_num[num];

		if( ( app.gchr_flg[num] & KEY_DIR_20) == 0 )
		{
			if( chr != 0 )
			{
				// A character at map position (0,0) is treated as not placed.
				if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 )
				{
					return;
				}

				// Characters with this flag blink: they are drawn only on odd sysTim frames.
				if( (app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0 )
				{
					return;
				}
				alpha = (app.gchr_alpha[num] & 0xff);
				rgb_alpha = 100;
				// Screen position is world position minus scroll plus the map write offsets.
				// Height gchr_z is in 4096ths of a pixel, so z 8192 raises the sprite by 2. z is
				// also passed later as the shadow offset, which puts the shadow back at ground
				// level.
				x = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx-screen_ofx;
				y = app.gchr_y[num] - app.scr_y + app.map_write_ofy;
				y -= (int)((app.gchr_z[num]) / 4096.0f);
				x += app.gchr_ofs_x[num];
				y += app.gchr_ofs_y[num];
				z = (int)(app.gchr_z[num]/4096.0f );

				if( app.gchr_add_pru_cnt[num] != 0 ) 	
				{
						x += app.gchr_add_pru[num];
				}
				// This flag forces alpha to 10, raised by zoom: zoom 1.1 gives 30, 1.2 gives 50,
				// and anything from 1.45 up is capped at 100.
				if( (app.gchr_flg[num] & 0x00400000 ) != 0 )
				{
					alpha = 10;
					if( layer_zoom[1] >= 1.1f)
					{
						alpha += (int)((layer_zoom[1]-1.0f)*200.0f);
						if( alpha > 100 ) 	alpha =100;
					}
				}
				// Numbers from 58 up are drawn without a shadow. Column 1 of chr_ptn_idx_tbl gives
				// the image file.
				if( chr >= 58 )
				{
					idx     = (int)(chr_ptn_idx_tbl[(int)chr][1]);			// ﾌｧｲﾙ番号を取って来る
					muki    = app.gchr_muki[num];
					pat     = chr_pat_get( app,chr, (int)muki,(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる

					//  きーちゃんのひかり
					if( chr >= 70 && chr <= 75 )
					{
						// Tiles the pattern over the attribute size in 60-pixel steps: a 120x60
						// area draws it twice.
						for(i=0;i<app.gchr_atr_size_x[num];i+=60)
						{
							for(j=0;j<app.gchr_atr_size_y[num];j+=60)
							{
								gchr_draw_chr( app, idx, (int)x+i,(int)y+j,(short)pat,(int)alpha,100,  0,0 );
							}
						}
					}
					// きーちゃんのけむり
					else
					{
						// KY_KEMURI,KY_KEMURI2
						if( chr == 62 || chr == 63 )
						{
							// For these two characters the animation frame becomes a tint instead
							// of an image. Pattern 257 gives rgb_alpha 70, 258 gives 40, and the
							// frame-0 pattern is then drawn with that tint.
							rgb_alpha = 100;
							if( pat == 257 )
							{
								rgb_alpha = 70;
							}
							else
							if( pat == 258 )
							{
								rgb_alpha = 40;
							}
							pat     = chr_pat_get( app,chr, (int)muki,0);		// ﾊﾟﾀｰﾝを取ってくる
						}
						gchr_draw_chr( app, idx , x, y, (short)pat ,(int) alpha , (int)rgb_alpha, 0, 0 );
					}
					// Extra additive passes, each at alpha scaled by gchr_blend_add_num percent:
					// 50 with alpha 80 gives 40. alpha_mode must be reset after them, or later
					// draws would stay additive.
					if( app.gchr_blend_add_cnt[num] != 0 )
					{
						shared_data.alpha_mode = 1;
						for(i=0;i<app.gchr_blend_add_cnt[num];i++ )
						{
							gchr_draw_chr( app, idx , x, y, (short)pat ,(int) (app.gchr_blend_add_num[num]*alpha/100), (int)rgb_alpha, (int)0,(int)0 );
						}
						shared_data.alpha_mode = 0;
					}
				}
				else if( chr >= KEY_SENSOR_INIT )			// モンスター
				{
					int	chr_sp;
					int	mon_tbl_ofs;
					int	mon_tbl_bunki;
					int	cur_mon_no;

					// Column 0 of the slot is the image number, where 9999 means an empty slot;
					// minus 14 it is also the row in map_mon_pat_tbl. In column 1, the low byte
					// chooses the plain draw when it is 0, and the high byte chooses alpha 0 or 1
					// for the flipped draw.
					chr_sp = chr - KEY_SENSOR_INIT;
					if( app.map_mon_put_dat[chr_sp][0] != 9999 )
					{
						cur_mon_no = (app.map_mon_put_dat[chr_sp][0]);
						mon_tbl_ofs      = (app.map_mon_put_dat[chr_sp][1])&0x00ff;
						mon_tbl_bunki    = (app.map_mon_put_dat[chr_sp][1])&0xff00;
						pat        = -1;
						if( pat < 0 )
						{
							short[]	tbl_p;
							// Image 14 uses row 0.
							tbl_p   = app.map_mon_pat_tbl[cur_mon_no-14];
							if( mon_tbl_ofs == 0 )
							{
								draw_chr_tbl(app , cur_mon_no , (int)x,(int)y , tbl_p );
							}
							else
							if( mon_tbl_bunki == 0 )
							{
								draw_chr_trans( app ,cur_mon_no ,(int)x ,(int)y, tbl_p,8 ,0 );
							}
							else		// 半透明
							{
								draw_chr_trans( app ,cur_mon_no ,(int)x ,(int)y, tbl_p,8 ,1 );				// 半透明
							}
						}
						else
						{
							pat = chr_pat_get( app,app.image_ptn[KEY_SENSOR_INIT]+pat, (int)app.gchr_muki[num],(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる
							gchr_draw_chr( app, cur_mon_no , x, y, (short)pat ,(int) alpha , (int)rgb_alpha, 0, 0 );
						}
					}
				}
				else
				{
					// While talking, gchr_talk_flg overrides the facing used for the pattern.
					idx     = chr_ptn_idx_tbl[(int)chr][1];			// ﾌｧｲﾙ番号を取って来る
					muki    = app.gchr_muki[num];
					kage    = 0;
					if(app.gchr_talk_flg[num] != -1 ) muki = app.gchr_talk_flg[num];			// 会話中は特別に
					pat     = chr_pat_get( app,chr, muki,(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる

				// 主人公が翼のくすりを使用した場合、特殊表示開始
					if( num == app.plyIdx && app.scr_flg[KEY_DIR_25] != 0 && world_map_chk(app.scr_hensu[299]) == 0 )
					{
						app.trans_mode = 0;
						if( muki == 0 )
						{
							app.trans_mode = 4;
						}
						if(app.scr_flg[KEY_DIR_25] == 1)
						{
							int	grm;

							grm = 93;					// KY_GRM
							idx = 11;			// ﾌｧｲﾙ番号を取って来る
							pat = chr_pat_get( app,(int)grm, (int)muki,(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる
							draw_chr( app, idx , x, y, (short)pat ,0,0);
						}
						else
						if(app.scr_flg[KEY_DIR_25] == 2)
						{
							int	grm;
							int	kage_;

							// Shadow pattern 255, or 256 once the airship is more than 36 pixels
							// up. The shadow stays at y while the ship is raised by air_ship_ofy.
							// When airship_top_chk holds, both are queued through top_draw_chr_req
							// instead of being drawn at once.
							kage_=255;
							if(app.air_ship_ofy > 36)
							{
								kage_ = 256;
							}

							grm = 94;					// KY_GRM
							idx = 11;			// ﾌｧｲﾙ番号を取って来る
							pat = chr_pat_get( app,(int)grm, (int)muki,(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる
							if( airship_top_chk(app) )
							{
								top_draw_chr_req( app, idx,(int)x,(int)(y),(short)kage_,100,100,0);
								top_draw_chr_req( app, idx,(int)x,(int)(y-app.air_ship_ofy), (short)pat,100,100,0);
							}else{
								draw_chr( app, idx , x, y, (short)kage_, 0,0);
								draw_chr( app, idx , x, y-app.air_ship_ofy, (short)pat ,0,0);
							}
						}
						app.trans_mode = 0;
					}
					else
					{
						// *PARAM*
						app.trans_mode = 0;
						// gchr_ang becomes the rotation in the low two bits of trans_mode.
						if( app.gchr_ang[num] != 0 )
						{
							app.trans_mode = (short)app.gchr_ang[num];
						}
						// 間抜け用ハック
					 	if( num == app.plyIdx && app.scr_flg[103] != 0 )   // 間抜け用ハック
						{
							switch( app.image_ptn[chr] )
							{
							case 50:		chr = 16; /* KY_SPT */		break;
							case 51:		chr = 25; /* KY_GRL */		break;
							case 52:		chr = 22; /* KY_TRN */		break;
							case 53:		chr = 19; /* KY_FLN */		break;
							case 54:		chr = 26; /* KY_DRY */		break;
							}
							idx     = (int)(chr_ptn_idx_tbl[(int)chr][1]);			// ﾌｧｲﾙ番号を取って来る
							pat     = chr_pat_get( app,(int)chr, (int)muki,(int)app.gchr_ptn_cnt[num]);		// ﾊﾟﾀｰﾝを取ってくる
						}
						// JUMP 中に鏡を出しているとき
						if( muki == 0 && chr >= 1 && chr <= 35 )
						{
							app.trans_mode = 4;
							if( app.gchr_ang[num] != 0 )
							{
								app.trans_mode = (short)(app.gchr_ang[num]+4);
							}
						}

						// Characters up to 11 standing on their object position use the row ten
						// further on in the pattern table. Image 1 does so only when mini_map_wait
						// is 0 and the USER_KEY_BUTTON_MAX flag is clear.
						if(chr <= 11 && app.gchr_x[num]==app.gchr_object_x[num] && app.gchr_y[num]==app.gchr_object_y[num])
						{
							if(app.gchr_image_num[num] != 1 || ((app.mini_map_wait == 0) && (app.gchr_flg[num] & USER_KEY_BUTTON_MAX) == 0))
								pat = chr_pat_get_sub( app , app.image_ptn[chr] +10 , (int)muki , (int)app.gchr_ptn_cnt[num] );
						}
						// Characters 1 to 39 get a shadow unless flag 0x40000000 is set.
						if( chr >= 1 && chr <= 39 && (app.gchr_flg[num] & 0x40000000 ) == 0 )
						{
							kage = 1;
						}
	

						gchr_draw_chr( app, idx , x, y, (short)pat ,(int) alpha , (int)rgb_alpha, (int)kage, (int)z );
						if( app.gchr_blend_add_cnt[num] != 0 )
						{
							shared_data.alpha_mode = 1;
							for(i=0;i<app.gchr_blend_add_cnt[num];i++ )
							{
								gchr_draw_chr( app, idx , x, y, (short)pat ,(int) (app.gchr_blend_add_num[num]*alpha/100), (int)rgb_alpha, (int)0,(int)0 );
							}
							shared_data.alpha_mode = 0;
						}
						app.trans_mode = 0;
						// Stores the point 60 pixels ahead of the player, in screen coordinates
						// shifted by KEY_DIR_18: facing 0 adds to x, 2 subtracts from x, 3 adds to
						// y and 1 subtracts from y.
						if( num == app.plyIdx )
						{
							app.scr_hensu[265] = (short)(x+KEY_DIR_18);
							app.scr_hensu[266] = (short)(y+KEY_DIR_18);
							if( app.gchr_muki[app.plyIdx] == 3 )
							{
								app.scr_hensu[266] += 60;
							}
							else if( app.gchr_muki[app.plyIdx] == 1 )
							{
								app.scr_hensu[266] -= 60;
							}
							else if( app.gchr_muki[app.plyIdx] == 0 )
							{
								app.scr_hensu[265] += 60;
							}
							else if( app.gchr_muki[app.plyIdx] == 2 )
							{
								app.scr_hensu[265] -= 60;
							}
						}
					}
				}
			}
		}
	}

	//================================================================
	//  キャラクターのカウンタを更新する
	//================================================================
	void gchr_cnt_ctrl( GameLib app ,int num )	// *PARAM*
	{
		// Advances animation one step unless the KEY_DIR_20 flag hides the character.
		if( ( app.gchr_flg[num] & KEY_DIR_20) == 0 )
		{
			gchr_ptn_add( app, num,1);
		}
	}

	//================================================================
	//  キャラクター画像の切り替えカウントを行います
	//================================================================
	void gchr_ptn_add( GameLib app, int num , int add )
	{
		int		chr,chr_wk;

		chr = app.gchr_image_num[num];
		chr_wk  = app.image_ptn[(int)chr];
		// Fixed patterns (bit 15) and characters with USER_KEY_BUTTON_MAX set do not animate, and
		// flag 0x01000000 doubles the speed. The counter wraps modulo KEY_DIR_12, and a -1 entry
		// marks a shorter animation: when cnt reaches 12, frame 12/6 = 2 is looked up, and if that
		// entry is -1 the counter restarts at 0.
		if( ( chr_wk & 0x8000 ) == 0  &&  (app.gchr_flg[num] & USER_KEY_BUTTON_MAX) == 0 )
		{
			if( ( app.gchr_flg[num] & 0x01000000 ) != 0 ) {
				add *=2;
			}
			app.gchr_ptn_cnt[num] = (sbyte)((app.gchr_ptn_cnt[num] + add)  %  KEY_DIR_12);
			if( chrPatternTable[(int)(app.image_ptn[app.gchr_image_num[num]])][app.gchr_muki[num]*4 + (app.gchr_ptn_cnt[num]/2)/3 ] == -1 )
			{
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}

	//================================================================
	//    吹き出し操作処理
	//================================================================
	void fukidasi_ctrl( GameLib app , int mode )
	{
		int	i;

		// Works over a fixed 115 balloon slots. A matching mode clears the balloon and its move
		// counter, and -1 clears every slot. Mode 100 ticks instead: active slots with a mode
		// below 100 count that mode down as a timer and clear when it passes 0. Low bytes 254 and
		// 253 never expire, and move counters count down to 0.
		for(i=0 ; i< 115 ; i++)
		{
			if(app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1)			// mode が -1 のときはすべてをリセット
			{
				app.gchr_fuk[i]      = -1;
				app.gchr_fuk_move_cnt[i] = 0;
			}
			else if(mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100)
			{
				if(((app.gchr_fuk_mode[i]&0x00ff) != 254) && ((app.gchr_fuk_mode[i]&0x00ff)!= 253))
				{
					app.gchr_fuk_mode[i]--;
					if(app.gchr_fuk_mode[i] < 0)
					{
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i]      = -1;
					}
				}
				if(app.gchr_fuk_move_cnt[i] > 0)
				{
					app.gchr_fuk_move_cnt[i]--;
				}
			}
		}
	}

	//================================================================
	//    キャラの吹き出し描画処理
	//================================================================
	void fukidasi_draw( GameLib app )
	{
		int	chr;
		int	ptn_num;
		int	x , y;
		int	i;
		int		ofs_y;
		int[]	du_tbl = { 0,1,2,3 };
		int[][] movx_tbl = new int[][] {
			new int[] { 0,0 },
			new int[] { 0,0 },
			new int[] { 0,4 },
			new int[] { 0,0 },
			new int[] { 0,0 }
		};
		int[] movx2_tbl = { 3, 4, 3, 2 };
		int	du_idx;
		int	fuso_num = 8;
	
		// Walks the characters from last to first. It draws the icon balloon for a pending icon
		// and the talk prompt for the 0x00200000 flag. Both use balloon frames 276 onward.
		for(i = app.eveChrCnt-1; i >=0 ; i-- )
		{
			if( gchr_chk_life( app,i ) 
			&& chk_scr_area( app,i , (int)app.gchr_x[i] , (int)app.gchr_y[i] ,0)
			&& ( app.gchr_flg[i] & KEY_DIR_20) == 0 )
			{
				// キャラクターのアイコン
				if( app.gchr_image_num[i] != 0 )
				{
					ptn_num = check_up_ptn( app, (int)i);
					// 表示要求画像があれば、画像を表示する
					if( ptn_num != -1 )
					{
						x = (app.gchr_x[i] - app.scr_x) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
						y = (app.gchr_y[i] - app.scr_y) + app.map_write_ofy;
						y -= (int)((app.gchr_z[i]) / 4096.0f);
						ofs_y = 0;
						// 動いていない(位置自体はずっと動き続けている)
						if(app.gchr_fuk_move_cnt[i] > 0)
						{
							// While the move counter runs, the frame plays from 0 up to 3: counter
							// 15 gives index 3-3 = 0, and counter 3 gives 3. After that the frame
							// alternates between 3 and 4 every 4 ticks. Only frame 2 is nudged, 4
							// pixels up.
							du_idx = du_tbl[3 - (app.gchr_fuk_move_cnt[i]/4)%4];
							draw_ptn( app, (du_idx + 276), (x-movx_tbl[du_idx][0]), (y-60-ofs_y-movx_tbl[du_idx][1]));
						}
						else
						{
							du_idx = movx2_tbl[(app.sysTim/4)%2];
							draw_ptn( app, (du_idx + 276), (x-movx_tbl[du_idx][0]), (y-60-ofs_y-movx_tbl[du_idx][1]));
						}
						// 描画要求キャラが表示台物に入った
						if(du_idx >= 3 || (app.gchr_fuk_move_cnt[i] == 0))
						{
							// Icon pattern is 280 plus ptn_num, so 3 gives 283. Icon 8 alternates
							// between 288 and 289 every 4 ticks.
							chr = (279 + ptn_num) + 2 - 1;
							if( ptn_num == fuso_num )
							{
								chr += (app.sysTim/4)%2;
							}
							draw_ptn( app, (int)chr, (int)x, (y-60-ofs_y));
						}
					}
				}//end キャラクターのアイコン
				// 話しかける処理
				if( (app.gchr_flg[i]&0x00200000) != 0 )
				{
					// In range, the counter starts at KEY_DIR_0, counts down, and then parks at -1
					// so the opening does not replay. Leaving range resets it to 0, so it plays
					// again on return. fukidasi_ctrl(100) also decrements this same counter.
					if( get_distance( app.gchr_x[app.plyIdx] , app.gchr_y[app.plyIdx] , app.gchr_x[i] , app.gchr_y[i] ) < KEY_ALL_WORK_IDX )
					{
						if(app.gchr_fuk_move_cnt[i] == 0)
						{
							app.gchr_fuk_move_cnt[i] = KEY_DIR_0;
						}
						else if(app.gchr_fuk_move_cnt[i] > 0)
						{
							app.gchr_fuk_move_cnt[i]--;
							if(app.gchr_fuk_move_cnt[i] == 0)
							{
								app.gchr_fuk_move_cnt[i] = -1;
							}
						}
						x = (app.gchr_x[i] - app.scr_x) + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
						y = (app.gchr_y[i] - app.scr_y) + app.map_write_ofy;
						y -= (int)((app.gchr_z[i]) / 4096.0f);
						if(app.gchr_fuk_move_cnt[i] > 0)
						{
							du_idx = du_tbl[3-(app.gchr_fuk_move_cnt[i]/4)%4];
							draw_ptn( app, (du_idx + 276), (x-movx_tbl[du_idx][0]), (y-60-movx_tbl[du_idx][1]));
						}
						else
						{
							du_idx = movx2_tbl[(app.sysTim/4)%2];
							draw_ptn( app, (du_idx + 276), (x-movx_tbl[du_idx][0]), (y-60-movx_tbl[du_idx][1]));
						}
						if(du_idx >= 3 || (app.gchr_fuk_move_cnt[i] <= 0))
						{
							draw_ptn( app, 290, (int)x, (y-60));
						}
					}
					else
					{
						app.gchr_fuk_move_cnt[i] = 0;
					}
				}// end 話しかける処理
			}
		}
	}


	//================================================================
	//    指定したキャラクターの吹き出し画像がないかを調べる
	//        chr_num 主人公は 0 番
	//================================================================
	int check_up_ptn( GameLib app ,int chr_num )
	{
		int	ptn_num;

		// Returns -1 when there is no icon. An event character reads its icon from scr_hensu[61 +
		// gchr_eve - 1], where 0 means none. An explicit gchr_fuk value overrides that.
		ptn_num = -1;
		if(chr_num >= 0)
		{
			if(app.gchr_eve[chr_num]!=0)
			{
				ptn_num = app.scr_hensu[61+(app.gchr_eve[chr_num]-1)];	// KG_EVECHR
				if(ptn_num == 0)
				{
					ptn_num = -1;
				}
			}
			if(app.gchr_fuk[chr_num] != -1)
			{
				ptn_num = app.gchr_fuk[chr_num];
			}
		}
		return (ptn_num);
	}
}
