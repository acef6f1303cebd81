public partial class gameSystem
{
//************************************************************/
//	加速度センサー制御
//************************************************************/
	public void sys_katamui_sensor_ctrl()
	{
		int		chk;
		// Scratch buffer that sys_katamuki_deg_calc and sys_katamuki_deg_calc2 fill with x, y and
		// z values. It is reused for every call, so each result is copied out before the next call
		// overwrites it.
		short[] tmp= new short[3];

		// The tilt key is cleared first, so a frame without sensor data reports no tilt input.
		_katamuki_key_work._katamuki_key = 0;
		if( sensor_data_in == 0 ){
			return;
		}
		// When x holds 9999 or an init wait is pending, the current reading becomes the baseline.
		// The base, now and mv angles all start equal, so the offsets computed below begin at
		// zero.
		if( _sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0 ){
			_sys_katamuki = _sys_now_katamuki;
			sys_katamuki_deg_calc(_sys_katamuki,tmp);
			_katamuki_key_work.base_degx	= tmp[0];
			_katamuki_key_work.base_degy	= tmp[1];
			_katamuki_key_work.base_degz	= tmp[2];
			sys_katamuki_deg_calc(_sys_now_katamuki,tmp);
			_katamuki_key_work.now_degx		= tmp[0];
			_katamuki_key_work.now_degy		= tmp[1];
			_katamuki_key_work.now_degz		= tmp[2];
			_katamuki_key_work.mv_degx		= _katamuki_key_work.now_degx;				//更新量の基準
			_katamuki_key_work.mv_degy		= _katamuki_key_work.now_degy;
			_katamuki_key_work.mv_degz		= _katamuki_key_work.now_degz;

			// The second conversion fills the nor_ values. These go only to chk_sensor_deg and are
			// not used in the offset tests below.
			sys_katamuki_deg_calc2(_sys_now_katamuki,tmp);
			_katamuki_key_work.nor_degx		= tmp[0];
			_katamuki_key_work.nor_degy		= tmp[1];
			_katamuki_key_work.nor_degz		= tmp[2];
			chk_sensor_deg(_katamuki_key_work.nor_degx,_katamuki_key_work.nor_degy,_katamuki_key_work.nor_degz);
		}
		// While init_wait is positive, it is counted down and no tilt key is produced for that
		// frame.
		if( _sys_katamuki.init_wait > 0 ){
			_sys_katamuki.init_wait--;
		}else if( _sys_katamuki.x != 9999 ){
			sys_katamuki_deg_calc(_sys_now_katamuki,tmp);
			_katamuki_key_work.now_degx		= tmp[0];
			_katamuki_key_work.now_degy		= tmp[1];
			_katamuki_key_work.now_degz		= tmp[2];

			int up,uv,ux;
			// deg_ofs_calc gives the signed offset of each current angle from its baseline. up, uv
			// and ux keep the sign, while i, j and k are turned into magnitudes below.
			int i=up = deg_ofs_calc(_katamuki_key_work.now_degx,_katamuki_key_work.base_degx);
			int j=uv = deg_ofs_calc(_katamuki_key_work.now_degy,_katamuki_key_work.base_degy);
			int k=ux = deg_ofs_calc(_katamuki_key_work.now_degz,_katamuki_key_work.base_degz);

			if( i < 0 ){
				i *= -1;
			}
			if( j < 0 ){
				j *= -1;
			}
			if( k < 0 ){
				k *= -1;
			}
			_katamuki_key_work._katamuki_key = 0;

			// The z magnitude is tested against _key_asobiy as a dead zone. A negative offset sets
			// bit 0x0001 and any other offset sets 0x0008, and the magnitude is stored as
			// _katamuki_power_up_down.
			if( k >= _katamuki_key_work._key_asobiy ){
				if( ux < 0 ){
					_katamuki_key_work._katamuki_key |= 0x0001;
				}else{
					_katamuki_key_work._katamuki_key |= 0x0008;
				}
				if( ux < 0 ){
					_katamuki_key_work._katamuki_key |= 0x0001;
				}else{
					_katamuki_key_work._katamuki_key |= 0x0008;
				}

				_katamuki_key_work._katamuki_power_up_down = (short)(k);
			}

			// The x dead zone is _key_asobix, scaled by KEY_ALL_WORK_IDX/100 when a z bit is
			// already set. Multiplying before dividing keeps small zones from truncating to zero;
			// for example, a zone of 20 with KEY_ALL_WORK_IDX 150 gives 20*150/100 = 30.
			chk = _katamuki_key_work._key_asobix;
			if( (_katamuki_key_work._katamuki_key & 0x0009) != 0 ){
				chk = chk*KEY_ALL_WORK_IDX/100;
			}

			// A negative x offset sets 0x0080 and any other sets 0x0040, so one z bit and one x
			// bit can combine. The x magnitude goes to _katamuki_power_right_left.
			if( i >= chk ){
				if( up < 0 ){
					_katamuki_key_work._katamuki_key |= 0x0080;
				}else{
					_katamuki_key_work._katamuki_key |= 0x0040;
				}
				_katamuki_key_work._katamuki_power_right_left = (short)(i);
			}

		}else{
			// With x still 9999 and no wait pending, no tilt key is produced.
			_katamuki_key_work._katamuki_key = 0;
		}
	}

	public void key_on_proc(int key_idx, int key_mode)			// メニュー操作
	{
		int flg	= 0;
		int dir_idx = 0;

		gameWork.msg = string.Empty;
		flg = 0;
		// Only the soft-key mode, alone or combined with 0x0200, writes anything, and only for key
		// indexes from KEY_DIR_ANA_ALL to KEY_DIR_ANA_ALL4. 0x0200 alone and the select mode leave
		// flg at 0.
		switch( key_mode ){
		case (int)gameSystem._KEY_DIR_SOFT1:
			if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 ){
				flg = 1;
				// dir_idx is the offset from KEY_DIR_ANA_ALL, so KEY_DIR_ANA_ALL fills gauge slot
				// 0.
				dir_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		case 0x0200:
		case (int)gameSystem._KEY_DIR_SELECT:
			break;
		case (int)gameSystem._KEY_DIR_SOFT1 | 0x0200:
			if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 ){
				flg = 1;
				dir_idx = key_idx - KEY_DIR_ANA_ALL;
			}
			break;
		}
		if( flg != 0 ){
			// Row 2 of sys_button_set_move for this key supplies the x (column 0) and y (column 1)
			// written to the gauges.
			shared_data.analog_gage_x_w[dir_idx] = sys_button_set_move[key_idx,2,0];
			shared_data.analog_gage_y_w[dir_idx] = sys_button_set_move[key_idx,2,1];
		}
	}
	public void key_on_proc_menu(int key_idx, int key_mode)
	{
	}
	public void key_on_proc_ana(int key_idx, int key_mode)
	{
		int flg	= 0;
		int dir_idx = 0;
		// The mode picks which row of sys_button_set_move holds the touch: row 0 for the soft-key
		// mode, row 2 for soft-key combined with 0x0200. 0x0200 alone or select only clear the
		// analog direction state.
		switch( key_mode ){
		case (int)gameSystem._KEY_DIR_SOFT1:
			flg = 1;
			dir_idx = 0;
			break;
		case 0x0200:
		case (int)gameSystem._KEY_DIR_SELECT:
			shared_data.analog_key_dir_flg		=
			shared_data.analog_key_dir_flg_old	= 0;
			shared_data.analog_key_dir_idx_old = 0;
			break;
		case (int)gameSystem._KEY_DIR_SOFT1 | 0x0200:
			flg = 2;
			dir_idx= 2;
			break;
		}
		if( flg !=  0 ){
			int __ofsx,__ofsy;

			int chk;
			int deg,mdeg,idx;
			int   ax,ay,len;

			// The stick centre comes from sys_button_key columns 4 to 9: column 4 minus column 8
			// plus half of column 6 plus column 8, and likewise with 5, 9 and 7 for y. For
			// example, 100 − 10 + (80 + 10) / 2 gives 135.
			__ofsx = (int)(sys_button_key[key_idx,4] - sys_button_key[key_idx,8] + (sys_button_key[key_idx,6] + sys_button_key[key_idx,8]) / 2);
			__ofsy = (int)(sys_button_key[key_idx,5] - sys_button_key[key_idx,9] + (sys_button_key[key_idx,7] + sys_button_key[key_idx,9]) / 2);
			ax = sys_button_set_move[key_idx, dir_idx, 0] - __ofsx;
			if( ax < 0 ){
				ax *= -1;
			}
			ay = sys_button_set_move[key_idx, dir_idx, 1] - __ofsy;
			if( ay < 0 ){
				ay *= -1;
			}
			// len is the truncated Euclidean distance of the touch from that centre. The touch
			// counts as on the stick only when len is no larger than column 6 of the key.
			len = (int)UnityEngine.Mathf.Sqrt(ax*ax+ay*ay);

			if( len >= 0 && len <= sys_button_key[key_idx,6] ){

				long key_bit = 0;
				int ana_dir;
				ana_dir = 8;
				// Closer to the centre than KEY_DIR_8 (japan) or KEY_DIR_10 (otherwise) is a dead
				// zone. The bits in old_key are published once to both flags, old_key is cleared,
				// and no angle is computed.
				int disx = get_distance(__ofsx,__ofsy,sys_button_set_move[key_idx, dir_idx, 0],sys_button_set_move[key_idx, dir_idx, 1]);
				if( japan ){
					if( disx < KEY_DIR_8 ){
						shared_data.analog_key_dir_flg		=
						shared_data.analog_key_dir_flg_old	= old_key;
						old_key = 0;
						return;
					}
				}else{
					if( disx < KEY_DIR_10 ){
						shared_data.analog_key_dir_flg		=
						shared_data.analog_key_dir_flg_old	= old_key;
						old_key = 0;
						return;
					}
				}

				// search_deg4096 gives the angle from the centre to the touch on a 4096-step
				// circle. It is published as key_deg before being shifted for the sector lookup.
				deg = search_deg4096(__ofsx, __ofsy,
				sys_button_set_move[key_idx, dir_idx, 0], sys_button_set_move[key_idx, dir_idx, 1]);
				shared_data.key_deg = deg;
				gameWork.key_dis = 1000;					// 使っていないようです。

				// In four-sector mode, the sector index is doubled so it lands on the even cases
				// of the eight-way table below, each of which sets a single bit.
				if( ana_dir == 4 ){
					deg += 4096 / ana_dir / 2 ;
	// 素直に演算では逆になってしまうの加算
					for(; deg<0; deg+=4096 ){}	//	範囲内にループさせる
					while( deg >= 4096 ){
						deg-=4096;
					}
					mdeg = deg % (4096 / ana_dir );
					idx = deg/(4096 / ana_dir);
					if( ana_dir == 4 ){
						idx *= 2;
					}

					switch(  idx ){
					case 0:	key_bit |= 0x0040;	break;
					case 1:	key_bit |= 0x0040 | 0x0008;	break;
					case 2:	key_bit |= 0x0008;	break;
					case 3:	key_bit |= 0x0080 | 0x0008;	break;
					case 4:	key_bit |= 0x0080;	break; 
					case 5:	key_bit |= 0x0080 | 0x0001;	break;
					case 6:	key_bit |= 0x0001;	break;
					case 7:	key_bit |= 0x0040 | 0x0001;	break;
					}
				}else{
					// The eight sectors alternate between two widths: divx for sectors that set
					// one bit and divy for those that combine two. Their relative sizes decide how
					// wide the single-bit directions are compared with the combined ones.
					int divy = E_DIR_8DIR;
					int divx = E_DIR_4DIR;

					// Adding half of divx centres the first band on angle 0. For example, with a
					// divx of 512, an angle of 4000 becomes 4256, wraps to 160 and falls in the
					// first band.
					deg += divx / 2;
	// 素直に演算では逆になってしまうの加算
					for(; deg<0; deg+=4096 ){}	//	範囲内にループさせる
					while( deg >= 4096 ){
						deg-=4096;
					}

					chk = 0;
					if( deg < divx+chk ){
						key_bit |= 0x0040;
					}else if( deg < divx + divy+chk ){
						key_bit |= 0x0040 | 0x0008;
					}else if( deg < divx + divy + divx+chk ){
						key_bit |= 0x0008;
					}else if( deg < divx + divy + divx + divy+chk ){
						key_bit |= 0x0080 | 0x0008;
					}else if( deg < divx + divy + divx + divy + divx+chk ){
						key_bit |= 0x0080;
					}else if( deg < divx + divy + divx + divy + divx + divy+chk ){
						key_bit |= 0x0080 | 0x0001;
					}else if( deg < divx + divy + divx + divy + divx + divy + divx+chk ){
						key_bit |= 0x0001;
					}else{
						key_bit |= 0x0040 | 0x0001;
					}
				}

				// The chosen bits are kept in old_key for the dead-zone case and published to both
				// flags. The shifted angle saved in analog_key_dir_idx_old also marks that the
				// stick was held.
				old_key = key_bit;
				shared_data.analog_key_dir_flg			=
					shared_data.analog_key_dir_flg_old	= key_bit;
				shared_data.analog_key_dir_idx_old	= deg;
			}else{
				// Outside the stick, the index becomes -1 and both flags end at zero, so the stick
				// reads as released.
				if( shared_data.analog_key_dir_idx_old != -1  )
				{
					shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
				}
				old_key = 0;
				shared_data.analog_key_dir_idx_old = -1;
				shared_data.analog_key_dir_flg		=
				shared_data.analog_key_dir_flg_old	= 0;
			}
		}
	}
	/// <summary>
	/// Returns 1 when any in-use slot (old_mv_x not -1) has its old_mv_x2/old_mv_y2 point inside
	/// the rectangle, with start edges inclusive and end edges exclusive; otherwise returns 0.
	/// </summary>
	private int last_move_chk( int sx, int sy, int ex, int ey )
	{
		for( int i = 0; i < 3; i++ ){
			if( old_mv_x[i] != -1 && sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i] ){
				return(1);
			}
		}
		return(0);
	}
	/// <summary>
	/// Matches a touch to one of three pointer slots. An in-use slot within ofs + ofs_add on both
	/// axes of old_mv_x/old_mv_y is returned at once. Otherwise the nearest in-use slot by x plus y
	/// distance and the first free slot are noted.
	/// </summary>
	private int getPointerId( int x, int y, int ofs, int ofs_add )
	{
		int		i, j, k, cofs, ofs_all, free_buff;

		// (0, 0) is treated as no position and gets -1.
		if( x == 0 && y == 0 ){
			return(-1);
		}

		// 9999 starts the nearest search high. If no slot is in use, j stays -1.
		ofs_all = 9999;
		j = -1;
		free_buff = -1;
		cofs = ofs + ofs_add;
		for( i = 0; i < 3; i++ ){
			if( old_mv_x[i] == -1 ){
				if( free_buff == -1 ){
					free_buff = i;
				}
			}else{
				k = old_mv_x[i] - x;
				if( k < 0 ){
					k *= -1;
				}
				int t = old_mv_y[i] - y;
				if( t < 0 ){
					t *= -1;
				}
				if( k <= cofs && t <= cofs ){
					return(i);
				}else{
					int dis = k+t;
					if( ofs_all > dis ){
						j = i;
						ofs_all = dis;
					}
				}
			}
		}
		// With ofs 0, the nearest in-use slot is returned even if a slot is free. Otherwise a free
		// slot is preferred; for example, slots 0 and 2 in use with slot 1 free returns 1.
		if( ofs == 0 ){
			return(j);
		}else{
			if( free_buff == -1 ){
				return(j);
			}else{
				return(free_buff);
			}
		}
	}
//************************************************************/
//!	@brief	ポインター処理
//************************************************************/
	private void sys_touch_ctrl()
	{
		old_ev_time++;
		key_up_down_flg = 0;
		// key_ctrl_move_flg is 1 only while this method replays buffered events and is cleared at
		// the end.
		key_ctrl_move_flg = 1;
		// Touch buffers alternate between indexes 0 and 1. The one being filled is replayed, while
		// sys_touch_swap flips to the other, whose counters are emptied so new events land there.
		sys_touch_now_idx = sys_touch_swap;
		sys_touch_swap = (sys_touch_swap+1)&1;
		sys_touch_on_cnt[sys_touch_swap] = 0;
		sys_touch_off_cnt[sys_touch_swap] = 0;
		in_key_work = out_key_work = 0;
		key_reset_buff_idx = 0;

		// バッファに溜まっている分処理を行う。
		for(int i=0;i<sys_touch_on_cnt[sys_touch_now_idx];i++){
			// Column 0 of each entry is an event type: 0 goes to sys_key_button_on, 1 to
			// sys_key_button_move, 2 to sys_key_button_off, and other values are skipped. Columns
			// 1 and 2 are passed as the first two arguments.
			if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 0 ){
				sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}else if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 1 ){
				sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}else if( sys_touch_on_buff[sys_touch_now_idx,i,0] == 2 ){
				sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx,i,1],sys_touch_on_buff[sys_touch_now_idx,i,2],1);
			}
		}
		// 移動キーかACCEL移動キー以外で移動しているなら移動キーを消去する。
		if( sys_button_key[KEY_DIR_MOVE,4] != -1){

			// The move key's rectangle uses columns 4 and 5 as its start and adds columns 6 and 7
			// to reach the far edges.
			long _ofsx	= sys_button_key[KEY_DIR_MOVE,4];
			long _ofsy	= sys_button_key[KEY_DIR_MOVE,5];
			long _edx	= _ofsx+sys_button_key[KEY_DIR_MOVE,6];
			long _edy	= _ofsy+sys_button_key[KEY_DIR_MOVE,7];

			// If no tracked pointer lies inside that rectangle while analog bits are set, the
			// analog state and both sys_on_key_buff entries are cleared, so a stick that lost its
			// pointer stops giving input.
			int chk = last_move_chk((int)_ofsx,(int)_ofsy,(int)_edx,(int)_edy);

			if( chk == -1 || chk == 0 && shared_data.analog_key_dir_flg != 0 ){
				shared_data.analog_key_dir_flg		=
					shared_data.analog_key_dir_flg_old	= 0;
				shared_data.analog_key_dir_idx_old = 0;
				for(int i=0;i<2;i++){
					gameSystem.sys_on_key_buff[i] = 0;
				}
			}
		}
		key_ctrl_move_flg = 0;
	}
//************************************************************/
//	キーコントロール
//************************************************************/
	private void key_ctrl()
	{
		long		_epushs;
		int			keyOfs;

		// Only gauge slot 0's y value is copied to analog_gage_y each frame.
		shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];

		// 操作できる書き直す
		gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
		gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
		// menu_return and menu_end are rebuilt every frame from the soft-key labels. Slot 0 treats
		// two fixed strings and e_sftKeyTbl entries 3 and 4 as return, and one string and entry 1
		// as end. Slot 1 accepts one return string and entry 3.
		if( gameLibWork.soft_label[0] != null ){
			if( gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる" ){
				gameLibWork.menu_return[0] = 1;
			}
			if( gameLibWork.soft_label[0] == "終了" ){
				gameLibWork.menu_end[0] = 1;
			}
			if( gameLibWork.soft_label[0] == e_sftKeyTbl[3] ||
				gameLibWork.soft_label[0] == e_sftKeyTbl[4]	){
				gameLibWork.menu_return[0] = 1;
			}
			if( gameLibWork.soft_label[0] == e_sftKeyTbl[1] ){
				gameLibWork.menu_end[0] = 1;
			}
		}
		if( gameLibWork.soft_label[1] != null ){
			if( gameLibWork.soft_label[1] == "戻る" ){
				gameLibWork.menu_return[1] = 1;
			}
			if( gameLibWork.soft_label[1] == "終了" ){
				gameLibWork.menu_end[1] = 1;
			}
			if( gameLibWork.soft_label[1] == e_sftKeyTbl[3] ){
				gameLibWork.menu_return[1] = 1;
			}
			if( gameLibWork.soft_label[1] == e_sftKeyTbl[1] ){
				gameLibWork.menu_end[1] = 1;
			}
		}

		// The buffer offset from sys_key_buff_idx_chg is later handed to sys_key_ctrl.
		keyOfs	= sys_key_buff_idx_chg();

		if( chk_key_req_ana() == 0 ){
			// アナログキーは何もかかれていなかったので０にクリア
			shared_data.analog_key_dir_flg = 0;
		}

		// Tilt is sampled each frame before the key word is assembled.
		sys_katamui_sensor_ctrl();

		gameWork.key = shared_data.analog_key_dir_flg;

		long sys_key;
		// A -1 from sys_key_ctrl cancels input for the frame: analog bits, key, trigger and
		// released-key words are zeroed before reaching _key_set.
		if( (sys_key = sys_key_ctrl(keyOfs, out _epushs)) == -1 ){
			shared_data.analog_key_dir_flg = 0;
			gameWork.key = 0;
			gameWork.key_trg = 0;
			gameLibWork.joyTrg = 0;
			gameLibWork.joyNowTrg = 0;
			sys_key = 0;
			_epushs = 0;
		}

		// The key word is the analog stick bits ORed with sys_key, and _epushs becomes the
		// released-key word.
		gameWork.key |= sys_key;

		gameWork.up_key = _epushs;

		// _key_set must run before _key_make, which reads the joy and joyOffTrg values it stores.
		// key_trg is then taken from the resulting trigger.
		_key_set(gameLibWork,gameWork.key,gameWork.up_key);
		_key_make(gameLibWork);
		gameWork.key_trg = gameLibWork.joyTrg;

		// [select]キーを押した後に戻るキー等を何秒か受け付けない処理
		if( shared_data.not_sel_cnt > 0 ){
			shared_data.not_sel_cnt--;
		}

		// メニューは画面タッチ操作以外では消える
		if( (gameLibWork.joy & DEF_KEY_MOVE ) != 0 ){
			old_key = 0;					// アナログキーオーバーラップ
		}

		// ピンチイン処理
		if( pinch_flg != 0 ){
		}
	}

//************************************************************/
//	キー同士をアプリ用に変換
//************************************************************/
	public void _key_set(GameLib app,long now_key,long up_key)
	{
		//ゲームキーを取得
		app.joyKeyOld = app.joy;
		// joyKeyOld keeps the previous joy before it is overwritten. joyOffTrg holds released keys
		// that _key_make turns into the trigger.
		app.joy = now_key;

		app.joyOffTrg = up_key;	// オフキーを分ける
	}
//************************************************************/
//	キーを作る
//************************************************************/
	public void _key_make(GameLib app)
	{
		long		k;

		k = app.joy;

		// The press edge is the bits set now but not in joyOld. For example, joy 0x0048 with
		// joyOld 0x0040 gives 0x0008.
		app.joyTrg = (k ^ app.joyOld) & k;

		app.joyAdd = k | app.joyOld;					//同時押しに使用
		app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;					//同時押しに使用

		// SELECTキーの処理
		backKeyOnFlg = 0;
		// backKeyOnFlg is set only when a back trigger is pending and onKeyEventBack has run since
		// the last call. The pad flag is then cleared.
		if( backKeyTrg != 0 && backKeyPadFlg != 0 ){
			backKeyOnFlg = 1;
		}
		backKeyPadFlg = 0;

		app.joyNowTrg = app.joyTrg;		// 現在フレームで消えたボタン再度取るため保存

		app.joyTrg = app.joyOffTrg & app.joy;	// オフキーを分ける

		// Back and menu triggers queued by onKeyEventBack and onKeyEventMenu are added to this
		// frame's trigger and zeroed, so each fires for one frame.
		app.joyTrg |= backKeyTrg;
		backKeyTrg = 0;
		app.joyTrg |= menuKeyTrg;
		menuKeyTrg = 0;

		// While either not_flip_cnt value is non-zero, outputs are zeroed and joy_wait is set to
		// 3. Afterwards, steps 3→2 and 2→1 still suppress input, and 1→0 lets it through.
		if( gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0 ){
			app.joyTrg = app.joy = 0;
			app.joy_wait = 3;
			app.joyAdd = app.joyAddTrg = 0;
			app.joyNowTrg = 0;
		}else if( app.joy_wait > 0 ){
			app.joy_wait--;
			if( app.joy_wait > 0 ){
				app.joyTrg = app.joy = app.joyAdd = app.joyAddTrg = app.joyNowTrg = 0;
			}
		}

		// joyOld is saved from k, which is read before suppression, so a key held through
		// suppressed frames gives no press edge on resuming. joyAddOld takes joyAdd after
		// suppression.
		app.joyAddOld = app.joyAdd;
		app.joyOld = k;

	}

	public void onKeyEventBack(int mode)
	{
		int		flg = 0;

		// Only the first matching case queues a trigger: return on soft key 0 queues
		// _KEY_DIR_SOFT1, on soft key 1 queues 0x0200, then the select case, then any bits waiting
		// in backKeyChk.
		if( gameLibWork.menu_return[0] == 1 ){
			backKeyTrg |= gameSystem._KEY_DIR_SOFT1;
			flg = 1;
		}else if( gameLibWork.menu_return[1] == 1 ){
			backKeyTrg |= 0x0200;
			flg = 1;
		}else if( gameLibWork.dialogFlg != 0 || (gameLibWork.mnuFlg & gameSystem.KEY_DIR_4) != 0 && (gameLibWork.mnuFlg & 134217728/*UNDO_WINDOW_FLG*/) != 0 && gameLibWork.genFlg != 0 || ((gameLibWork.mnuFlg & gameSystem.KEY_DIR_4) != 0 && gameLibWork.selMnu == 9 && gameLibWork.selSys == 0 || gameLibWork.clr_save_flg != 0) && (gameLibWork.sys_menu_pha == gameSystem.KEY_DIR_15 || gameLibWork.sys_menu_pha == gameSystem.KEY_DIR_16) ){
			backKeyTrg |= gameSystem._KEY_DIR_SELECT;
			flg = 1;
		} else if( backKeyChk != 0 ) {
			backKeyTrg |= backKeyChk;
			backKeyChk = 0;
			flg = 1;
		}
		else if( mode == 0 && gameLibWork.game_end_flg == 0 && back_enable_flg != 0 ) {
			gameLibWork.game_end_flg = 1;
			gameLibWork.joy_wait = 3;
		}

		// backKeyPadFlg is set on every call, which lets the next _key_make treat a pending
		// backKeyTrg as a back press.
		backKeyPadFlg = 1;
	}
	public void onKeyEventMenu()
	{
		// Pending menuKeyChk bits move into menuKeyTrg and the source is cleared, so _key_make
		// adds them to a single frame's trigger.
		if( shared_data.menuKeyChk != 0 ) {
			menuKeyTrg |= shared_data.menuKeyChk;
			shared_data.menuKeyChk = 0;
		}

	}

//************************************************************/
//! @brief	拡張エリア関連
//************************************************************/
	public void drag_area_init()
	{
		// Two drag slots are kept, and -1 in the start, end and index fields means unset.
		// drag_wait starts at 5, so drag_ctrl ignores the first five calls after init.
		for( int i = 0; i < 2; i++ ){
			drag_set_flg[i] = 0;
			drag_reset_flg[i] = 0;
			drag_start_x[i] = -1;
			drag_start_y[i] = -1;
			drag_end_x[i] = -1;
			drag_end_y[i] = -1;
			drag_idx[i] = -1;
			drag_mode[i] = 0;
			drag_time[i] = 0;
			drag_key_area_max[i] = 0;
			drag_wait[i] = 5;
		}
	}

	/// <summary>
	/// Both slots are only marked here. drag_area_clr clears a slot that is both set and marked,
	/// and drag_ctrl unmarks any slot it processes, so an active slot survives between the two
	/// calls.
	/// </summary>
	public void drag_area_reset()
	{
		for( int i = 0; i < 2; i++ ){
			drag_reset_flg[i] = 1;
		}
	}

	public void drag_area_clr()
	{
		for( int i = 0; i < 2; i++ ){
			if( drag_set_flg[i] == 1 && drag_reset_flg[i] == 1 ){
				drag_set_flg[i] = 0;
				drag_start_x[i] = -1;
				drag_start_y[i] = -1;
				drag_end_x[i] = -1;
				drag_end_y[i] = -1;
				drag_idx[i] = -1;
				drag_mode[i] = 0;
				drag_time[i] = 0;
				drag_key_area_max[i] = 0;
				drag_wait[i] = 5;
			}
		}
	}

	public void drag_ctrl_wait_set( int drag_id, int wait )
	{
		drag_wait[drag_id] = wait;
	}

	/// <summary>
	/// Nothing happens while the slot has no start point. Otherwise, a pointer with touch_pos_x set
	/// and last_touch_pos_x of -1, already owned by the slot and strictly inside the area, becomes
	/// the new start.
	/// </summary>
	public void drag_ctrl_start_pos_set( int drag_id )
	{
		if( drag_start_x[drag_id] != -1 ){
			int i, _x, _y, _wh, _ht;

			_x = drag_area_x[drag_id];
			_y = drag_area_y[drag_id];
			_wh = drag_area_wh[drag_id];
			_ht = drag_area_ht[drag_id];
			for( i = 0; i < 3; i++ ){
				if( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 ){
					if( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i ){
						if( drag_idx[drag_id] != -1 && ( touch_pos_x[i] > _x && touch_pos_x[i] < _x + _wh && touch_pos_y[i] > _y && touch_pos_y[i] < _y + _ht ) ){
							break;
						}
					}
				}
			}
			// i stays 3 when no pointer qualifies.
			if( i < 3 ){
				drag_start_x[drag_id] = touch_pos_x[i];
				drag_start_y[drag_id] = touch_pos_y[i];
			}
		}
	}

	public void drag_area_set( int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy )
	{
		// Only x is shifted by screen_ofx. The slot is marked set and not pending reset.
		drag_set_flg[drag_id] = 1;
		drag_reset_flg[drag_id] = 0;
		drag_area_x[drag_id] = x + screen_ofx;
		drag_area_y[drag_id] = y;
		drag_area_wh[drag_id] = wh;
		drag_area_ht[drag_id] = ht;
		drag_key_area_max[drag_id] = key_area_max;
		drag_key_area_xlen[drag_id] = key_area_xlen;
		drag_key_area_addx[drag_id] = key_area_addx;
		drag_key_area_addy[drag_id] = key_area_addy;
		drag_key_area_width[drag_id] = key_area_width;
		drag_key_area_height[drag_id] = key_area_height;
		drag_key_area_ofx[drag_id] = key_area_ofx;
		drag_key_area_ofy[drag_id] = key_area_ofy;
	}

	public int drag_ctrl( int drag_id, out int move_add_pos_x, out int move_add_pos_y, out int key_on_area, out int move_ofs_x, out int move_ofs_y, bool flick_on )
	{
		int i, area_x, area_y, area_wh, area_ht, last_x, last_y, add_pos_x, add_pos_y, xlen, j;
		int ret = 0;

		// Outputs default to no movement and -1 for the key cell and offsets, so every early
		// return leaves them defined. Returns are 0 idle or waiting, 1 dragging, 2–5 quick release
		// by direction, 6 grid cell, and 7 move key.
		move_add_pos_x = 0;
		move_add_pos_y = 0;
		key_on_area = -1;
		move_ofs_x = -1;
		move_ofs_y = -1;

		if( drag_set_flg[drag_id] == 0 ) return( 0 );

		if( drag_wait[drag_id] > 0 ){
			drag_wait[drag_id]--;
			return( 0 );
		}

		area_x = drag_area_x[drag_id];
		area_y = drag_area_y[drag_id];
		area_wh = drag_area_wh[drag_id];
		area_ht = drag_area_ht[drag_id];

		// リセット
		drag_reset_flg[drag_id] = 0;

		// MOVEキーが入れば初期化
		if( ( gameLibWork.joy & DEF_KEY_MOVE ) != 0 ){
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_idx[drag_id] = -1;
			drag_mode[drag_id] = 0;
			drag_time[drag_id] = 0;
			return( 7 );
		}

		// 今回入ってきたタッチをサーチ
		for( i = 0; i < 3; i++ ){
			// A pointer qualifies when touch_pos_x is set, last_touch_pos_x is -1, and the slot is
			// free or owns it. It must also have first touched inside the area or, if owned, be
			// inside now, with edges exclusive.
			if( touch_pos_x[i] != -1 && last_touch_pos_x[i] == -1 ){
				if( drag_idx[drag_id] == -1 || drag_idx[drag_id] == i ){
					if( first_touch_pos_x[i] > area_x && first_touch_pos_x[i] < area_x + area_wh && first_touch_pos_y[i] > area_y && first_touch_pos_y[i] < area_y + area_ht ){
						break;
					}else if( drag_idx[drag_id] != -1 && ( touch_pos_x[i] > area_x && touch_pos_x[i] < area_x + area_wh && touch_pos_y[i] > area_y && touch_pos_y[i] < area_y + area_ht ) ){
						break;
					}
				}
			}
		}

		if( i < 3 ){
			// 今回のタッチIDを保存
			drag_idx[drag_id] = i;

			// drag_time counts frames up to 10. A release below 10 can yield a direction code.
			if( drag_time[drag_id] < 10 ){
				drag_time[drag_id]++;
			}

			// x,y
			last_x = touch_pos_x[i];
			last_y = touch_pos_y[i];

			drag_end_x[drag_id] = last_x;
			drag_end_y[drag_id] = last_y;
			// タッチ位置と切り出し矩形からの相対位置を求める
			move_ofs_x = last_x - area_x;
			move_ofs_y = last_y - area_y;

			// The first qualifying frame records the start, and later frames report displacement
			// from it.
			if( drag_start_x[drag_id] == -1 ){
				drag_start_x[drag_id] = last_x;
				drag_start_y[drag_id] = last_y;
			}else{
				add_pos_x = last_x - drag_start_x[drag_id];
				add_pos_y = last_y - drag_start_y[drag_id];
				move_add_pos_x = add_pos_x;
				move_add_pos_y = add_pos_y;

				// DRAG、フリックモードならDRAG距離が短ければ何もしない
				if( drag_mode[drag_id] == 0 ){
					// Until movement reaches KEY_DIR_3, the slot stays in mode 0 with reported
					// movement zeroed. Mode 1 then lasts until release.
					if( get_distance(drag_start_x[drag_id], drag_start_y[drag_id], last_x, last_y) >= KEY_DIR_3 ){
						// 初DRAGからKEY_DIR_3以上動いていれば DRAGモード
						drag_mode[drag_id] = 1;
					}else{
						move_add_pos_x = 0;
						move_add_pos_y = 0;
					}
				}
			}

			ret = drag_mode[drag_id];
		}else{
			// A mode-0 release tests the last position against a grid of drag_key_area_max cells,
			// xlen per row, starting at the area plus the key offsets. Cell i sits at column i %
			// xlen and row i / xlen; with xlen 4, addx 50 and addy 40, cell 6 starts 100 right and
			// 40 down.
			if( drag_mode[drag_id] == 0 && drag_start_x[drag_id] != -1 ){
				move_ofs_x = drag_end_x[drag_id] - area_x;
				move_ofs_y = drag_end_y[drag_id] - area_y;
				if( drag_key_area_max[drag_id] > 0 ){
					area_x += drag_key_area_ofx[drag_id];
					area_y += drag_key_area_ofy[drag_id];
					xlen = drag_key_area_xlen[drag_id];
					j = drag_key_area_max[drag_id];
					for( i = 0; i < j; i++ ){
						if( drag_end_x[drag_id] > (area_x + i % xlen * drag_key_area_addx[drag_id]) && drag_end_x[drag_id] < (area_x + i % xlen * drag_key_area_addx[drag_id] + drag_key_area_width[drag_id]) && drag_end_y[drag_id] > (area_y + i / xlen * drag_key_area_addy[drag_id] ) && drag_end_y[drag_id] < (area_y + i / xlen * drag_key_area_addy[drag_id] + drag_key_area_height[drag_id]) ){
							key_on_area = i;
							break;
						}
					}
					if( key_on_area >= 0 ){
						ret = 6;
					}
				}
			}else if( flick_on && drag_time[drag_id] < 10 && drag_mode[drag_id] == 1 ){
				ret = drag_mode[drag_id];
				for( i = 0; i < 3; i++ ){
					if( last_touch_pos_x[i] != -1 && drag_idx[drag_id] == i ) break;
				}
				if( i < 3 ){
					int add_x, add_y;

					add_x = drag_start_x[drag_id] - last_touch_pos_x[i];
					if( add_x < 0 ) add_x *= -1;
					add_y = drag_start_y[drag_id] - last_touch_pos_y[i];
					if( add_y < 0 ) add_y *= -1;

					if( add_x > KEY_DIR_8 || add_y > KEY_DIR_8 ){
						if( add_x >= add_y ){
							ret = 4;
							if( drag_start_x[drag_id] - last_touch_pos_x[i] < 0 ) ret = 2;
						}else{
							ret = 3;
							if( drag_start_y[drag_id] - last_touch_pos_y[i] < 0 ) ret = 5;
						}
					}
				}
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
			}else if( drag_mode[drag_id] == 1 ){
				// A slower drag release reports the total displacement and the final offset within
				// the area.
				move_add_pos_x = drag_end_x[drag_id] - drag_start_x[drag_id];
				move_add_pos_y = drag_end_y[drag_id] - drag_start_y[drag_id];
				move_ofs_x = drag_end_x[drag_id] - area_x;
				move_ofs_y = drag_end_y[drag_id] - area_y;
			}

			// Every release clears pointer, timer, start and mode, so the next touch starts fresh.
			// drag_end is kept.
			drag_idx[drag_id] = -1;
			drag_time[drag_id] = 0;
			drag_start_x[drag_id] = -1;
			drag_start_y[drag_id] = -1;
			drag_mode[drag_id] = 0;
		}

		return( ret );
	}


//************************************************************/
//! @brief　ドラッグボタンエリア関連
//!
//! @param 	drag_id	ドラックid 0 or 1
//! @param 	mode	モード 
//! @param 	width	幅 
//! @param 	height	高さ 
//! @param 	list_all_num	リストの数
//! @param 	dsp_max	表示数 
//! @param 	retu	列数 
//! @param 	idx	データ先頭位置 
//! @return void 
//************************************************************/
	private void drag_button_init( int drag_id, int mode, int width, int height, int list_all_num, int dsp_max, int retu, int idx )
	{
		// dsp_max is stored as drag_btn_gyo, idx sets the starting list position, and all scroll
		// speeds and corrections reset to zero.
		drag_btn_mode[drag_id] = mode;
		drag_btn_width[drag_id] = width;
		drag_btn_height[drag_id] = height;
		drag_btn_list_all_num[drag_id] = list_all_num;
		drag_btn_retu[drag_id] = retu;
		drag_btn_gyo[drag_id] = dsp_max;

		drag_btn_stat[drag_id]	= 0;
		drag_btn_idx[drag_id] = idx;
		drag_btn_add_idx[drag_id] = 0;

		drag_btn_spdx[drag_id] = 0;
		drag_btn_spdy[drag_id] = 0;
		drag_btn_addx[drag_id] = 0;
		drag_btn_addy[drag_id] = 0;
		drag_btn_hoseix[drag_id] = 0;
		drag_btn_hoseiy[drag_id] = 0;
		drag_btn_hosei_addx[drag_id] = 0;
		drag_btn_hosei_addy[drag_id] = 0;
		drag_btn_add_posx[drag_id] = 0;
		drag_btn_add_posy[drag_id] = 0;
	}

	private void drag_button_idx_chk( int drag_id, int list_start )
	{
		if( drag_set_flg[drag_id] == 0 ) return;
		// The index is synced to list_start only when the slot is set and the list is fully at
		// rest, so an outside jump never disturbs a scroll in progress.
		if( drag_btn_stat[drag_id] == 0 && drag_btn_spdx[drag_id] == 0 && drag_btn_spdy[drag_id] == 0 && drag_btn_hoseix[drag_id] == 0 && drag_btn_hoseiy[drag_id] == 0 && list_start != drag_btn_idx[drag_id] ){
			drag_btn_idx[drag_id] = list_start;
		}
	}

	private int drag_button_stat_chk( int drag_id )
	{
		int ret = 0;
		if( drag_set_flg[drag_id] == 0 ) return( 0 );
		// Returns 1 while any state, speed or correction remains, which is the exact complement of
		// the rest test in drag_button_idx_chk. An unset slot returns 0.
		if( drag_btn_stat[drag_id] != 0 || drag_btn_spdx[drag_id] != 0 || drag_btn_spdy[drag_id] != 0 || drag_btn_hoseix[drag_id] != 0 || drag_btn_hoseiy[drag_id] != 0 ){
			ret = 1;
		}
		return( ret );
	}
}
