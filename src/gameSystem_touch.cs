public partial class gameSystem
{
	/// <summary>
	/// Puts every touch slot back to free by writing -1 into column 0 of touch_posi_work. It also
	/// zeroes touch_time and end_off_key and empties the four flick start slots. sys_key_init,
	/// sys_key_work_init and sys_key_req_init all call this reset.
	/// </summary>
	public void touch_ctrl_init()
	{
		int idx;
		for(idx=0;idx<TOUCH_CTRL_MAX;idx++){
			touch_posi_work[idx,0]=-1;
		}
		touch_time=0;
		
		end_off_key=0;
		
		for(idx=0;idx<4;idx++){
			flick_start_x[idx]=-1;
			flick_start_y[idx]=-1;
			flick_time[idx]=0;
		}
	}	
		
	/// <summary>
	/// Scans the registered keys linearly. A key counts as registered while column 0 is not -1, and
	/// columns 0 to 3 hold x, y, width and height. Both edges are inclusive, so a key at x=100 with
	/// width 10 is hit for x from 100 to 110. Overlapping keys resolve to the lowest index, and the
	/// method returns -1 when no key contains the point.
	/// </summary>
	public int touch_posi_key_chk(int xw,int yw)
	{
		int no;
		
		for(no=0;no<KEY_ALL_WORK_IDX;no++){
			if(sys_button_key[no,0]!=-1){
				if(sys_button_key[no,0]<=xw && xw<=(sys_button_key[no,0]+sys_button_key[no,2])){
					if(sys_button_key[no,1]<=yw && yw<=(sys_button_key[no,1]+sys_button_key[no,3])){
						return no;
					}
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Returns only 0 or 1. It gives 0 when the point lies on the KEY_DIR_MOVE key and 1 otherwise,
	/// so the direction pad and all other keys each track a separate touch slot. The result indexes
	/// the per-slot rows of sys_buton_old_posi, last_sys_key_buff and up_sys_key_buff.
	/// </summary>
	public int touch_posi_idx_chk(int x,int y,int mode)
	{
		int ret_key = touch_posi_key_chk(x, y);
		if(ret_key == KEY_DIR_MOVE){
			return 0;		
		}else{
			return 1;
		}
	}
	
	public void touch_posi_idx_free(int idx)
	{
		touch_posi_work[idx,0]=-1;
		touch_posi_work[idx,1]=-1;
		touch_posi_work[idx,2]=-1;
		touch_posi_work[idx,3]=-1;
		touch_posi_work[idx,4]=-1;
	}
	
	/// <summary>
	/// Returns 0 only when the count saved on the previous call and the current sys_key_old_cnt are
	/// both zero, which means two samples in a row with nothing held. It then saves the current
	/// count for the next call's comparison. sys_key_ctrl calls it once per frame.
	/// </summary>
	public int touch_posi_ctrl()
	{
		int	ret;
		
		ret=1;
		
		if ((sys_key_old_cnt_w==0) && (sys_key_old_cnt==0)){
				ret=0;
		}
		
		sys_key_old_cnt_w=sys_key_old_cnt;
		
		touch_time++;
		
		return ret;
	}
	
	/// <summary>
	/// Returns the buffer index in use and switches to the other one. The increment followed by
	/// "&amp; 1" turns 0 into 1 and 1 (via 2) into 0, so the index only ever takes the values 0 and
	/// 1.
	/// </summary>
	public int sys_key_buff_idx_chg()
	{
		int	tmp;
		
		tmp=(int)sys_key_buff_idx;
		
		sys_key_buff_idx++;
		sys_key_buff_idx&=1;
		
		return tmp;
	}
	
	public int chk_key_req_ana()
   	{
       int ana_req;
       
       ana_req=0;
       if (sys_button_key[KEY_DIR_MOVE,0]!=-1) ana_req=1;
       return ana_req;
       
   }
	
	public long sys_key_ctrl(int idx, out long up_key)
	{
		int		no;
		
		// When the idle test reports nothing held, the analog direction flags and both on buffers
		// are cleared so that no stale press survives.
		if (touch_posi_ctrl() == 0){
			shared_data.analog_key_dir_flg=0;
			shared_data.analog_key_dir_flg_old=0;
			shared_data.analog_key_dir_idx_old=0;
			
			for(no=0;no<2;no++){
				sys_on_key_buff[no]=0;
			}
		}
		
		// Merges both halves of the double-buffered on, off and up masks into one view for this
		// frame.
		long on_key = 0, off_key = 0, up_key_work = 0;
		
		for (no = 0; no < 2; no++)
		{
			on_key |= sys_on_key_buff[no];
			off_key |= sys_off_key_buff[no];
			up_key_work |= up_sys_key_buff[no];
		}
		// Keys that were both pressed and released within the same frame are kept in end_off_key.
		// They are taken out of off_key so they still read as held this frame, and
		// sys_key_ctrl_end clears them afterwards. For example, on=0110 and off=0011 give
		// end_off_key=0010, off_key=0001 and a returned on_key of 0110.
		end_off_key=on_key&off_key;
		
		off_key &= ~end_off_key;
		
		on_key &= ~off_key;
		
		// A key reads as "up" only when its release (recorded by sys_key_button_off) coincides
		// with it still being on this frame.
		up_key = on_key&up_key_work;
		
		// The buffers are consumed even when the wait below returns -1, so input gathered during a
		// wait is discarded rather than delayed.
		for(no=0;no<2;no++){
			sys_on_key_buff[no]&=~off_key;	
			sys_off_key_buff[no]=0;
			up_sys_key_buff[no]=0;	
		}
		
		// While sys_key_req_wait is positive, each call counts it down by one and returns -1, a
		// long with every bit set.
		if (shared_data.sys_key_req_wait > 0)
		{
			shared_data.sys_key_req_wait--;
			return -1;
		}
		
		return on_key;
	}
	
	public void sys_key_ctrl_end()
	{
		int no;

		// Must run after the frame has used sys_key_ctrl's result. Otherwise keys tapped within a
		// single frame would stay held in sys_on_key_buff.
		for(no=0;no<2;no++){
			sys_on_key_buff[no]&=~end_off_key;
		}

	}
	
	/// <summary>
	/// Performs a full reset of the key tables: columns 0 to 7 and KEY_DIR_0 of every key, the
	/// analog offsets, the move records, the process and draw kinds, and the press state.
	/// </summary>
	public void sys_key_work_init()
	{
		touch_ctrl_init();
		
		sys_on_key_buff[0] = 0;
		// Both off buffers are set to -1 (every bit). The first sys_key_ctrl merge therefore
		// clears every key from the on masks, and all keys start released.
		sys_off_key_buff[0] = -1;

		sys_on_key_buff[1] = 0;
		sys_off_key_buff[1] = -1;

		last_sys_key_buff[0] = 0;
		last_sys_key_buff[1] = 0;
		
		up_sys_key_buff[0] = 0;
		up_sys_key_buff[1] = 0;
		
		sys_key_buff_idx = 0;
		
		for(int no=0; no<KEY_ALL_WORK_IDX; no++){
			for(int tmp=0; tmp<8; tmp++){
				sys_button_key[no,tmp]=-1;
				}
			sys_key_ana[no,0]=0;
			sys_key_ana[no,1]=0;
			
			for(int j=0; j<3; j++){
				for(int k=0; k<2; k++){
						sys_button_set_move[no, j, k] = -1;
				}
			}
			
			sys_key_proc[no]=KEY_KIND_NOT;
			sys_key_draw_proc[no]=DRAW_KIND_NOT;
			sys_button_set_idx[no]=-1;
			sys_button_key[no, KEY_DIR_0] = -1;
		}
		
		sys_key_req_num_tag(-1,0);				/* ＩＤ設定 */

	/* --- ダイレクトキー --- */

		check_dim_key_init();
		check_dim_key_csr_init();
	}
	
	public void sys_key_init(int sx,int sy)
	{	
		// Runs setup in this order: the direct-key work, the iCade state, the touch state, the
		// screen size, then sys_key_work_init, which itself resets the touch state again and
		// clears the key tables. The drag area, key speeds and tilt state are initialised last.
		dim_key_work_init();
		
		icade_init();
		
		touch_ctrl_init();
		
		SysScreenSizeX = sx;
		SysScreenSizeY = sy;
		sys_key_work_init();
		
		drag_area_init();
		sys_key_spd_x=sys_key_spd_y=0;

		sys_katamuki_init(11, 9);
	}
	
	public void sys_key_all_draw_proc()
	{
		for(int no=0; no<KEY_ALL_WORK_IDX; no++){
			switch(sys_key_draw_proc[no]){
			case DRAW_KIND_NOT:
				break;
			case DRAW_KIND_EV1:
				break;
			case DRAW_KIND_EV2:
				break;
			default:
				break;
			}
		}
	}
	
	public void sys_key_req(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog)
	{
		// When the correction flag is set, any positive width or height below USER_KEY_BUTTON_MAX
		// is enlarged to that size, and the origin moves back by half the growth so the centre
		// stays put. With a maximum of 80, x=100 and szx=40 become x=80 and szx=80. Sizes of zero
		// or less, including the -1 used for release, pass through unchanged.
		if (gameLibWork.sys_key_req_hosei_flg != 0)
		{
			int size = USER_KEY_BUTTON_MAX;
			
			if (szx > 0 && szx < size)
			{
				x -= (size - szx) / 2;
				szx = size;
			}
			
			if (szy > 0 && szy < size)
			{
				y -= (size - szy) / 2;
				szy = size;
			}
		}
		
		sys_key_req_sub(key_dir, x, y, szx, szy, 0, 0, draw_prog, proc_prog);
	}
	
	public void sys_key_reqS(int key_dir,int x,int y,int szx,int szy,int draw_prog,int proc_prog)
	{
		// Doubles the position and size before registering.
		sys_key_req(key_dir, x * 2, y * 2,
		szx * 2, szy * 2, draw_prog, proc_prog);
	}
	
	public void sys_key_req_ana(int key_dir,int x,int y,int szx,int szy,int ana_x,int ana_y,int draw_prog,int proc_prog)
	{
		// Registers with analog offsets and skips the minimum-size correction that sys_key_req
		// applies.
		sys_key_req_sub(key_dir, x, y, szx, szy, ana_x, ana_y, draw_prog, proc_prog);
	}
	
	public void sys_key_req_sub(int key_dir,int x,int y,int szx,int szy,int ana_x,int ana_y,int draw_prog,int proc_prog)
	{
		int now_kdrf, end_kdrf;     
		int 	a, b;
		int sx, sy, sszx, sszy, sana_x, sana_y;
		// These keep the caller's values, because each pass of the loop below clips and rewrites
		// x, y and the sizes and must start again from the originals.
		sx = x;
		sy = y;
		sszx = szx;
		sszy = szy;
		sana_x = ana_x;
		sana_y = ana_y;
		
		// A negative key_dir acts as a command. KEY_DIR_REMOVE only marks every slot below
		// KEY_DIR_MAX as pending release. KEY_DIR_BUTTON releases each marked slot and clears its
		// mark. Every other negative value applies the given geometry to all of those slots
		// without the draw offset.
		if (key_dir<0) 
		{
			now_kdrf = 0;
			end_kdrf = KEY_DIR_MAX;
			switch (key_dir)
			{
				case KEY_DIR_ERROR: break; //-1;
				case KEY_DIR_REMOVE: //-2
				for (; now_kdrf < end_kdrf; now_kdrf++)
				{
					sys_req_release_req[now_kdrf] = 1;
				}
				return;
				case KEY_DIR_BUTTON: //-3
				for (; now_kdrf < end_kdrf; now_kdrf++)
				{
					if (sys_req_release_req[now_kdrf] != 0)
					{
						// Releases the slot by re-registering it with -1 geometry and zero draw
						// and process kinds.
						sys_key_req(now_kdrf, -1,
						-1, -1,
						-1, 0, 0);
						sys_req_release_req[now_kdrf] = 0;
					}
				}
				return;
				case KEY_DIR_KEYLESS: //-5
					break;
			}
		}
	else
	{
		// A single key is placed relative to the current draw offset and covers just the one slot.
		x +=((int)draw_ofx	);
		y +=((int)draw_ofy	);
		sx=x;
		sy=y;
		
		now_kdrf = key_dir;
		end_kdrf = key_dir + 1;
	}


	for (; now_kdrf < end_kdrf; now_kdrf++)
	{
		int	adj_xw, adj_yw;
		adj_xw=0;
		adj_yw=0;
		x = sx;
		y = sy;
		szx = sszx;
		szy = sszy;
		ana_x = sana_x;
		ana_y = sana_y;
		
		// Defining or releasing a slot directly cancels any release still pending from
		// KEY_DIR_REMOVE.
		sys_req_release_req[now_kdrf]=0;



		b = 0;
		// b records that the slot was unregistered before this call. Only then is its press state
		// reset further down, so redefining a key while it is held keeps it pressed.
		if (sys_button_key[now_kdrf, 0] == -1) b = 1;

		// Any coordinate other than -1 means the call defines a key. All four at -1 means the call
		// releases it.
		if ((x != -1) ||
			(y != -1) ||
			(szx != -1) ||
			(szy != -1))
		{
			// Clips the rectangle at the left limit -screen_ofx and at the top edge 0, shrinking
			// the size by the overhang. With screen_ofx=0, x=-10 and szx=50, the stored values
			// become x=0, szx=40 and a column-8 amount of 10. The right and bottom edges are not
			// clipped.
			if (x < screen_ofx * (-1))
			{
				szx += x - (screen_ofx * (-1));
				adj_xw=x - (screen_ofx * (-1));
				x = screen_ofx * (-1);
			}

			if (y < 0)
			{
				szy += y;
				adj_yw = y;
				y = 0;
			}
		}
		else
		{
			if ((now_kdrf >= KEY_DIR_ANA_ALL) && (now_kdrf <= KEY_DIR_ANA_ALL4))
			{
				// a is the analog key's position counted from KEY_DIR_ANA_ALL, used to clear that
				// key's own gauge values.
				a = now_kdrf - KEY_DIR_ANA_ALL;

				gameWork.analog_gage_x = 0;
				shared_data.analog_gage_y = 0;
				
				shared_data.analog_gage_x_w[a] = 0;
				shared_data.analog_gage_y_w[a] = 0;
				
				sys_button_set_move[now_kdrf, 2, 0] = -1;
				sys_button_set_move[now_kdrf, 2, 1] = -1;
			}
			else if (now_kdrf == KEY_DIR_MOVE)
			{
				shared_data.analog_key_dir_flg = 0;
				shared_data.analog_key_dir_flg_old = 0;
				shared_data.analog_key_dir_idx_old = 0;
			}

			// Release sets the key's bit in both off buffers and removes it from both on buffers,
			// so the next sys_key_ctrl reports it as released. KEY_DIR_KEYLESS skips this step and
			// leaves the held state alone.
			if (key_dir != KEY_DIR_KEYLESS)
			{
				sys_off_key_buff[0] |= key_idx_flg_tbl[now_kdrf];
				sys_off_key_buff[1] |= key_idx_flg_tbl[now_kdrf];
				sys_on_key_buff[0] &= ~key_idx_flg_tbl[now_kdrf];
				sys_on_key_buff[1] &= ~key_idx_flg_tbl[now_kdrf];
			}
		}

		// Columns 4 to 7 keep a copy of the clipped rectangle, and columns 8 and 9 hold the clip
		// amounts as positive numbers. Columns 0 to 3 are the rectangle that every hit test reads,
		// so a release, which writes -1 into column 0, unregisters the key.
		sys_button_key[now_kdrf, 4] = x;
		sys_button_key[now_kdrf, 5] = y;
		sys_button_key[now_kdrf, 6] = szx;
		sys_button_key[now_kdrf, 7] = szy;

			sys_button_key[now_kdrf, 8] = ((int)adj_xw)*(-1);
			sys_button_key[now_kdrf, 9] = ((int)adj_yw)*(-1);

		sys_button_key[now_kdrf, 0] = x;
		sys_button_key[now_kdrf, 1] = y;
		sys_key_ana[now_kdrf, 0] = ana_x;
		sys_key_ana[now_kdrf, 1] = ana_y;
		sys_button_key[now_kdrf, 2] = szx;
		sys_button_key[now_kdrf, 3] = szy;
		
		if (b!=0)
		{
			sys_button_set_idx[now_kdrf]=-1;
		}
		
		sys_key_proc[now_kdrf]=proc_prog;
		sys_key_draw_proc[now_kdrf]=draw_prog;
		// Column 11 keeps key_dir exactly as passed, so it is negative for keys set by a broadcast
		// command.
		sys_button_key[now_kdrf, 11] = (int)key_dir;
		sys_button_key[now_kdrf, KEY_DIR_0] = sys_key_req_num;
		sys_button_key[now_kdrf, KEY_DIR_1] = sys_key_req_tag;
		sys_button_key[now_kdrf, 14] = 2;
	}		
		// Runs only after the loop, so every slot written by this request records the same
		// sys_key_req_num and sys_key_req_tag.
		sys_key_req_num_tag(-1,0);
	
	}
	
	public void sys_key_req_init()
	{
		touch_ctrl_init();
		// Sends an OFF event to the handler of each registered key, then resets the buffers
		// exactly as sys_key_work_init does. The key geometry survives, and any pending input wait
		// is cancelled.
		for(int no=0; no<KEY_ALL_WORK_IDX; no++){
			if(sys_button_key[no,0]!=-1){
				switch(sys_key_proc[no]){
				case KEY_KIND_NOT:
					break;
				case KEY_KIND_MENU:
					key_on_proc_menu(no, SYS_KEY_BUTTON_OFF);
					break;
				case KEY_KIND_NORMAL:
					key_on_proc(no, SYS_KEY_BUTTON_OFF);
					break;
				case KEY_KIND_ANALOG:
					key_on_proc_ana(no, SYS_KEY_BUTTON_OFF);
					break;
				}
				}
		}

		sys_on_key_buff[0]=0;
		sys_off_key_buff[0]=-1;

		sys_on_key_buff[1]=0;
		sys_off_key_buff[1]=-1;

		last_sys_key_buff[0]=0;
		last_sys_key_buff[1]=0;
		
		up_sys_key_buff[0]=0;
		up_sys_key_buff[1]=0;
		
		shared_data.sys_key_req_wait=0;
		
	}
	
	public void sys_key_release(int key_dir)
	{
		
		int	key_no;
		
		key_no=key_dir;
		
		// Unregisters one key at once, without the off-buffer update that the -1 geometry path
		// performs. Indexes outside 0 to KEY_ALL_WORK_IDX-1 are ignored.
		if(key_no>=0 && key_no<KEY_ALL_WORK_IDX){
			for(int tmp=0; tmp<8; tmp++){
				sys_button_key[key_no,tmp]=-1;
				}
			for(int j=0; j<3; j++){
				for(int k=0; k<2; k++){
						sys_button_set_move[key_no, j, k] = -1;
				}
			}
		
			sys_key_proc[key_no]=KEY_KIND_NOT;
			
		}
	}
	
	public void sys_key_button_on(int x,int y,int mode)
	{
		int	no;
		int	x_w,y_w;
		int	idx;
		
		// Handles touch-down. Touches are ignored while an input wait is pending. A nonzero mode
		// means a real touch: the first key containing the point is pressed and the method
		// returns. A mode of 0 ORs the bit of every key containing the point into in_key_work.
		idx=touch_posi_idx_chk(x,y,mode);
	
		if(idx==-1){
			return;
		}
		
		if(shared_data.sys_key_req_wait != 0){
			return;
		}
		
		x_w=x;
		y_w=y;
		
		if(idx != -1){
			if(mode!=0){
				sys_buton_old_posi[idx,0]=x_w;
				sys_buton_old_posi[idx,1]=y_w;
				// Stays -1 unless the touch lands on a key, which the loop below records.
				sys_buton_old_posi[idx,2]=-1;

				if(icade_btn_on_cnt>2){
					icade_btn_on_cnt=2;
				}
			}
			
			for(no=0; no<KEY_ALL_WORK_IDX; no++){
				if(sys_button_key[no,0] != -1)
				if(sys_button_key[no,0]<=x_w && x_w<=(sys_button_key[no,0]+sys_button_key[no,2]))
				if(sys_button_key[no,1]<=y_w && y_w<=(sys_button_key[no,1]+sys_button_key[no,3])){
				
					if(mode!=0){
						sys_buton_old_posi[idx,2]=no;
						// Row 0 stores where this press began. Row 2 is only seeded when the key
						// was not already pressed, so a key that is already held keeps its
						// original row 2.
						sys_button_set_move[no,0,0]=x;
						sys_button_set_move[no,0,1]=y;
						sys_button_set_move[no,1,0]=-1;
						sys_button_set_move[no,1,1]=-1;
						if(sys_button_set_idx[no]==-1){
							sys_button_set_move[no,2,0]=x;
							sys_button_set_move[no,2,1]=y;
						}
		
						switch(sys_key_proc[no]){
						case KEY_KIND_NOT:
							break;
						case KEY_KIND_MENU:
							key_on_proc_menu(no, SYS_KEY_BUTTON_ON);
							break;
						case KEY_KIND_NORMAL:
							key_on_proc(no, SYS_KEY_BUTTON_ON);
							break;
						case KEY_KIND_ANALOG:
							key_on_proc_ana(no, SYS_KEY_BUTTON_ON);
							break;
						}
						// Clearing the bit from both off buffers, where ((idx+1)&1) selects the
						// other buffer, cancels a release still pending this frame. Without that,
						// the merge would drop the new press.
						sys_off_key_buff[(int)sys_key_buff_idx]&=~key_idx_flg_tbl[no];
						sys_off_key_buff[(int)((sys_key_buff_idx+1)&1)]&=~key_idx_flg_tbl[no];
						sys_on_key_buff[(int)sys_key_buff_idx]|=key_idx_flg_tbl[no];
						// Records the key held by this touch slot so that a later move or release
						// can switch it off together with whatever key it ends on.
						last_sys_key_buff[idx]=key_idx_flg_tbl[no];
						sys_button_set_idx[no]=SYS_KEY_BUTTON_ON;
						return;
					}else{
						
						this.in_key_work|=key_idx_flg_tbl[no];
						
					}
				}
			}
		}
	}
	
	public void sys_key_button_move(int x,int y,int mode)
	{
		int	no, no_no;
		int	x_w, y_w;
		int	idx,new_idx;
		
		idx=touch_posi_idx_chk(x, y, mode);

		if(idx==-1){
			return;
		}
		
		if(shared_data.sys_key_req_wait != 0){
			return;
		}
		
		x_w=x;
		y_w=y;
	/* 新規対象キー検査 */
		no=0;
		new_idx=-1;
		while(no<KEY_ALL_WORK_IDX && new_idx==-1){
			if(sys_button_key[no,0] != -1 && sys_button_key[no,0]<=x_w && x_w<=(sys_button_key[no,0]+sys_button_key[no,2])){
				if(sys_button_key[no,1]<=y_w && y_w<=(sys_button_key[no,1]+sys_button_key[no,3])){
					new_idx=no;
				}
			}
				no++;
		}

		no=-1;

		// no becomes the key previously recorded in touch_posi_work column 4. That key is switched
		// off below when the drag has left it.
		if(new_idx != -1){
			if(touch_posi_work[idx,4] != new_idx){
				no=(int)touch_posi_work[idx,4];
			}
	/* オン対象なし */	
		         }else{
			no=(int)touch_posi_work[idx,4];

			// When nothing lies under the point and no key is recorded, each registered key whose
			// gap to the point is under 320 on both axes is switched off. The gap per axis is 0
			// inside the rectangle, so for a key spanning x 100 to 200, a point at x=350 has a gap
			// of 150. The off mask also receives the key this slot last held.
			if(no != KEY_DIR_MOVE && no == -1){
				for(no_no=0; no_no<KEY_ALL_WORK_IDX; no_no++){	
					if(sys_button_key[no_no,0] != -1){	
					  int li_x_w, li_y_w;
					li_x_w=li_y_w=0;
				   if(x_w<sys_button_key[no_no,0]){
					   li_x_w=(int)(sys_button_key[no_no, 0]-x_w);
				           } else if(x_w>(sys_button_key[no_no,0]+sys_button_key[no_no,2])){
				   li_x_w=(int)(x_w - (sys_button_key[no_no, 0]+sys_button_key[no_no,2]));
				          }
                                            if(y_w<sys_button_key[no_no,1]){
					       li_y_w=(int)(sys_button_key[no_no, 1] -y_w);
				              } else if(y_w>(sys_button_key[no_no,1]+sys_button_key[no_no,3])){
				      li_y_w=(int)(y_w - (sys_button_key[no_no, 1]+sys_button_key[no_no,3]));
				         }
				
				if(li_x_w < 320 && li_y_w < 320){
					sys_button_set_move[no_no,1,0]=x;
					sys_button_set_move[no_no,1,1]=y;
					sys_button_set_move[no_no,2,0]=x;
					sys_button_set_move[no_no,2,1]=y;
					switch(sys_key_proc[no_no]){
					case KEY_KIND_NOT:
						break;
					case KEY_KIND_MENU:
						key_on_proc_menu(no_no, SYS_KEY_BUTTON_OFF);
						break;
					case KEY_KIND_NORMAL:
						key_on_proc(no_no, SYS_KEY_BUTTON_OFF);
						break;
					case KEY_KIND_ANALOG:
						key_on_proc_ana(no_no, SYS_KEY_BUTTON_OFF);
						break;
					}
					sys_off_key_buff[(int)sys_key_buff_idx]|=key_idx_flg_tbl[no_no]|last_sys_key_buff[idx];
					last_sys_key_buff[idx]=0;
					sys_button_set_idx[no_no]=-1;
					sys_buton_old_posi[idx,2]=-1;
				}
				}
			       }	
		       }
	       }

	/* 強制オンオフ */
		if(no==KEY_DIR_MOVE){
			no=-1;
			new_idx = KEY_DIR_MOVE;
		}
	
		sys_buton_old_posi[idx,0]=x_w;
		sys_buton_old_posi[idx,1]=y_w;
		sys_buton_old_posi[idx,2]=-1;
	
		if((no != -1) && (mode!=0)){
			no_no=no;
			sys_button_set_move[no_no,1,0]=x;
			sys_button_set_move[no_no,1,1]=y;
			sys_button_set_move[no_no,2,0]=x;
			sys_button_set_move[no_no,2,1]=y;

			switch(sys_key_proc[no_no]){
			case KEY_KIND_NOT:
				break;
			case KEY_KIND_MENU:
				key_on_proc_menu(no_no, SYS_KEY_BUTTON_OFF);
				break;
			case KEY_KIND_NORMAL:
				key_on_proc(no_no, SYS_KEY_BUTTON_OFF);
				break;
			case KEY_KIND_ANALOG:
				key_on_proc_ana(no_no, SYS_KEY_BUTTON_OFF);
				break;
			}
			sys_off_key_buff[(int)sys_key_buff_idx]|=key_idx_flg_tbl[no_no]|last_sys_key_buff[idx];
			last_sys_key_buff[idx]=0;
			sys_button_set_idx[no_no]=-1;
			sys_buton_old_posi[idx,2]=-1;
		}
		// The containment test is repeated because the KEY_DIR_MOVE substitution can put the
		// target outside the point.
		if (new_idx != -1)
		{
			no_no = new_idx;
			if (sys_button_key[ no_no, 0] <= x_w && x_w <= (sys_button_key[ no_no, 0] + sys_button_key[ no_no, 2]))
			{
				if (sys_button_key[ no_no, 1] <= y_w && y_w <= (sys_button_key[ no_no, 1] + sys_button_key[ no_no, 3]))
				{/* オンに遷移させる */
					if (mode == 0)
					{
						this.in_key_work |= key_idx_flg_tbl[no_no];
					}
					else
					{
							// A key flagged _KEY_DIR_MOVE that is not yet in move state is pressed
							// as a fresh touch. A key already in move state receives MOVE events
							// and keeps its bit on. Keys that pass neither test are left unchanged
							// by the drag.
							if (
										((key_idx_flg_tbl[no_no] & _KEY_DIR_MOVE) != 0)
									&&
										((sys_button_set_idx[no_no] == -1)
										||
										(((int)sys_button_set_idx[no_no]&SYS_KEY_BUTTON_MOVE)==0))
								)
							{
								sys_key_button_on(x_w,y_w,mode);
								return;
							}
							if (((key_idx_flg_tbl[no_no] & _KEY_DIR_MOVE) != (long)0) || ((sys_button_set_idx[no_no] != -1) && (((int)sys_button_set_idx[no_no] & (int)SYS_KEY_BUTTON_MOVE) != 0)))
							{
								sys_on_key_buff[(int)sys_key_buff_idx] |= key_idx_flg_tbl[no_no];
								last_sys_key_buff[idx] = key_idx_flg_tbl[no_no];
								sys_button_set_idx[no_no] = SYS_KEY_BUTTON_MOVE;
								sys_button_set_move[no_no, 2, 0] = x;
								sys_button_set_move[no_no, 2, 1] = y;

								switch (sys_key_proc[ no_no])
								{
									case KEY_KIND_NOT:
										break;
									case KEY_KIND_MENU:
										key_on_proc_menu(no_no, SYS_KEY_BUTTON_MOVE);
										break;
									case KEY_KIND_NORMAL:
										key_on_proc(no_no, SYS_KEY_BUTTON_MOVE);
										break;
									case KEY_KIND_ANALOG:
										key_on_proc_ana(no_no, SYS_KEY_BUTTON_MOVE);
										break;
								}
								sys_buton_old_posi[idx, 2] = no_no;
							}
						 }
					return;
				}
				return;
			}
		}

		if(mode!=0){
			sys_buton_old_posi[idx,0]=x_w;
			sys_buton_old_posi[idx,1]=y_w;	
			sys_buton_old_posi[idx,2]=-1;	
		}
	}
	
	public void sys_key_button_off(int x, int y, int mode)
	{
		int	no;
		int	x_w, y_w;
		int	idx;
		int	new_idx;
		int	o_idx;
		
		idx=touch_posi_idx_chk(x, y, mode);
	
		if(idx==-1){
			return;
		}
		if(shared_data.sys_key_req_wait != 0){
			return;
		}
		x_w=x;
		y_w=y;
		if (mode!=0){
			sys_buton_old_posi[idx,0]=x_w;
			sys_buton_old_posi[idx,1]=y_w;
		}
       /* 新規対象キー検査 */
		no=0;
		new_idx=-1;
		o_idx=-1;
		while(no<KEY_ALL_WORK_IDX && new_idx==-1){
			if(sys_button_key[no,0] != -1 && sys_button_key[no,0]<=x_w && x_w<=(sys_button_key[no,0]+sys_button_key[no,2])){
				if(sys_button_key[no,1]<=y_w && y_w<=(sys_button_key[no,1]+sys_button_key[no,3])){
					new_idx=no;
					o_idx=no;
				}
			}
			no++;
		}
              if(new_idx==-1){
			new_idx=sys_buton_old_posi[idx,2];
		}

                  // With no key found, every registered key within 160 on both axes is switched
                  // off, a tighter radius than the 320 used by the move handler. The method then
                  // returns without freeing the touch slot.
                  if(new_idx==-1){
			no=0;
			while(no<KEY_ALL_WORK_IDX && new_idx==-1){
			   if(sys_button_key[no,0] != -1){	

    int li_x_w, li_y_w;
   li_x_w=li_y_w=0;

   if(x_w<sys_button_key[no,0]){
	   li_x_w=(int)(sys_button_key[no, 0]-x_w);
           } else if(x_w>(sys_button_key[no,0]+sys_button_key[no,2])){
   li_x_w=(int)(x_w - (sys_button_key[no, 0]+sys_button_key[no,2]));
          }
  if(y_w<sys_button_key[no,1]){
       li_y_w=(int)(sys_button_key[no, 1] -y_w);
              } else if(y_w>(sys_button_key[no,1]+sys_button_key[no,3])){
      li_y_w=(int)(y_w - (sys_button_key[no, 1]+sys_button_key[no,3]));
         }

				if(li_x_w < 160 && li_y_w < 160){
					sys_button_set_move[no,1,0]=x;
					sys_button_set_move[no,1,1]=y;
					sys_button_set_move[no,2,0]=x;
					sys_button_set_move[no,2,1]=y;

		switch(sys_key_proc[no]){
		case KEY_KIND_NOT:
			break;
		case KEY_KIND_MENU:
			key_on_proc_menu(no, SYS_KEY_BUTTON_OFF);
			break;
		case KEY_KIND_NORMAL:
			key_on_proc(no, SYS_KEY_BUTTON_OFF);
			break;
		case KEY_KIND_ANALOG:
			key_on_proc_ana(no, SYS_KEY_BUTTON_OFF);
			break;
		}

					sys_off_key_buff[(int)sys_key_buff_idx]|=key_idx_flg_tbl[no]|last_sys_key_buff[idx];
					last_sys_key_buff[idx]=0;
					sys_button_set_idx[no]=-1;
					sys_buton_old_posi[idx,2]=-1;
				}
			   }
				no++;
		        }
			
			return;
           }
		if(new_idx!=-1){

		no=new_idx;
		
		if (idx != -1)
		{
			// Frees the touch slot only when a key was resolved.
			touch_posi_idx_free(idx);
		}
			if(mode!=0){
				sys_button_set_move[no,1,0]=x;
				sys_button_set_move[no,1,1]=y;
				sys_button_set_move[no,2,0]=x;
				sys_button_set_move[no,2,1]=y;
		switch(sys_key_proc[no]){
		case KEY_KIND_NOT:
			break;
		case KEY_KIND_MENU:
			key_on_proc_menu(no, SYS_KEY_BUTTON_OFF);
			break;
		case KEY_KIND_NORMAL:
			key_on_proc(no, SYS_KEY_BUTTON_OFF);
			break;
		case KEY_KIND_ANALOG:
			key_on_proc_ana(no, SYS_KEY_BUTTON_OFF);
			break;
		}
				sys_off_key_buff[(int)sys_key_buff_idx]|=key_idx_flg_tbl[no]|last_sys_key_buff[idx];
				last_sys_key_buff[idx]=0;
				sys_button_set_idx[no]=-1;
				sys_buton_old_posi[idx,2]=-1;

				// The up bit is set only when the finger lifted inside a key. sys_key_ctrl reports
				// it only for keys that are also on that frame.
				if(o_idx >= 0){
				up_sys_key_buff[idx] |= key_idx_flg_tbl[no];
				}
			}else{
				out_key_work|=key_idx_flg_tbl[new_idx];
			}
		}
	}

public void sys_katamuki_init(int asobix,int asobiy)
	{
		int loop=0;

		// Sets the 9999 marker and a wait of 10, then loops at most 5000 times while
		// _sys_katamuki.x still holds 9999. The loop body is empty, so it can end early only if x
		// is changed elsewhere.
		_sys_katamuki.x=9999;
		_sys_katamuki.init_wait=10;

		while( _sys_katamuki.x==9999 && loop++ < 5000){
			}
		
		_katamuki_key_work.now_degx=
		_katamuki_key_work.now_degy=
		_katamuki_key_work.now_degz=0;

		_katamuki_key_work.base_degx=
		_katamuki_key_work.base_degy=
		_katamuki_key_work.base_degz=0;

		_katamuki_key_work.mv_degx=
		_katamuki_key_work.mv_degy=
		_katamuki_key_work.mv_degz=0;
		
		_katamuki_key_work._katamuki_key=0;
		_katamuki_key_work._key_asobiy=asobiy;

		// Puts the same 9999 value the wait tests for into both position records.
		_katamuki_key_work._katamuki_key_pos.x=_katamuki_key_work._katamuki_key_pos.y=_katamuki_key_work._katamuki_key_pos.z=9999;
		_katamuki_key_work._katamuki_key_pos_old.x=_katamuki_key_work._katamuki_key_pos_old.y=_katamuki_key_work._katamuki_key_pos_old.z=9999;
		_katamuki_key_work._katamuki_key_move_spd.x= _katamuki_key_work._katamuki_key_move_spd.y=_katamuki_key_work._katamuki_key_move_spd.z=0;

		_katamuki_key_work._katamuki_power_right_left=0;
		_katamuki_key_work._katamuki_power_up_down=0;

		sys_katamui_sensor_ctrl();	
	}

	//ライン角度取得
	public float line_rad_get(int sx,int sy,int ex,int ey)
	{
		float	rad;
		
			
		// Uses Atan2(dx, dy) with x as the first argument, so the angle is measured from the +y
		// axis toward +x. A step of (1,0) gives π/2 and a step of (0,1) gives 0, and results lie
		// between -π and π.
		sx=ex-sx;
		sy	=	ey	-	sy;

		rad =	UnityEngine.Mathf.Atan2((float)sx,(float)sy);
		return rad;
	}

	//角度取得
	public void sys_katamuki_deg_calc(KATAMUKI katamuki , short[] degxyz)
	{
		int xx, yy, zz;
		short sign_y;
		
		// Scales each component by 1000 and truncates to an integer before any angle is computed.
		xx=(int)(katamuki.x*1000);
		yy=(int)(katamuki.y*1000);
		zz=(int)(katamuki.z*1000);
		
		if(yy < 0){
			sign_y=-1;
		}else{
			sign_y=1;
		}
		
		
		// Angle 0 pairs x with the length of (x, z), signed by y. Each angle is converted to
		// degrees, truncated toward zero to a short, raised by 180 and wrapped into 0 to 359. With
		// x=1 and z=0, angle 1 is atan2(1000, 0), which is 90°, and 90+180 gives 270.
		degxyz[0] =(short) (line_rad_get(0,0,xx,(sign_y * (int)UnityEngine.Mathf.Sqrt((xx*xx)+(zz*zz))))*180f/ PI);
		degxyz[0]+=180;
		while(degxyz[0]<0){
			degxyz[0]+=360;
		}
		degxyz[0] %=360;
		
		degxyz[1] = (short) (line_rad_get(0,0,xx,zz)*180f/ PI);
		degxyz[1]+=180;
		while(degxyz[1]<0){
			degxyz[1]+=360;
		}
		degxyz[1] %=360;
		
		degxyz[2] = (short) (line_rad_get(0,0,zz,yy)*180f/ PI);
		degxyz[2]+=180;
		while(degxyz[2]<0){
			degxyz[2]+=360;
		}
		degxyz[2] %=360;
	}
	
	//角度取得2
	public void sys_katamuki_deg_calc2(KATAMUKI katamuki , short[] degxyz)
	{
		int xx, yy, zz;
		
		xx=(int)(katamuki.x*1000);
		yy=(int)(katamuki.y*1000);
		zz=(int)(katamuki.z*1000);
		
	// Unlike sys_katamuki_deg_calc, angle 0 here pairs x with y directly.
	degxyz[0] = (short) (line_rad_get(0,0,xx,yy)*180f/ PI);
		degxyz[0]+=180;
		while(degxyz[0]<0){
			degxyz[0]+=360;
		}
		degxyz[0] %=360;

		degxyz[1] = (short) (line_rad_get(0,0,xx,zz)*180f/ PI);
		degxyz[1]+=180;
		while(degxyz[1]<0){
			degxyz[1]=360;
		}
		degxyz[1] %=360;
		
		degxyz[2] = (short) (line_rad_get(0,0,zz,yy)*180f/ PI);
		degxyz[2]+=180;
		while(degxyz[2]<0){
			degxyz[2]+=360;
		}
		degxyz[2] %=360;
	}
	
	//角度取得
	public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki , short[] degxyz)
	{
		int xx, yy, zz;
		
		xx=(int)(katamuki.x*1000);
		yy=(int)(katamuki.y*1000);
		zz=(int)(katamuki.z*1000);
		
	// Angle 0 comes from x and y, angle 1 from x and z and angle 2 from z and y, each shifted by
	// 180 into 0 to 359.
	degxyz[0] = (short) (line_rad_get(0,0,xx,yy)*180f/ PI);
		degxyz[0]+=180;
		while(degxyz[0]<0){
			degxyz[0]+=360;
		}
		degxyz[0] %=360;

		degxyz[1] = (short) (line_rad_get(0,0,xx,zz)*180f/ PI);
		degxyz[1]+=180;
		while(degxyz[1]<0){
			degxyz[1]+=360;
		}
		degxyz[1] %=360;
		
		degxyz[2] = (short) (line_rad_get(0,0,zz,yy)*180f/ PI);
		degxyz[2]+=180;
		while(degxyz[2]<0){
			degxyz[2]+=360;
		}
		degxyz[2] %=360;
	}
	

	//角度計算
	public int deg_ofs_calc(int sdeg,int ddeg)
	{
		int val1,val2;
		
		// Returns the signed shortest turn from sdeg to ddeg, where a negative value means
		// decreasing the angle and ties come out positive. With sdeg=350 and ddeg=10, val1=340 and
		// val2=20, so the result is 20. With sdeg=100 and ddeg=30, the result is -70.
		if(sdeg>ddeg){
			val1=sdeg-ddeg;
			val2=360-sdeg+ddeg;
			if(val1<val2){
				return -val1;
			}
			return val2;
		
		}else{
			val1=sdeg+(360-ddeg);
			val2=ddeg-sdeg;
			if(val1<val2){
				return -val1;
			}
			return val2;
		}
	
	}
	
	//絶対角度計算
	public int abs_deg_ofs_calc(int sdeg,int ddeg)
	{
		int val1,val2;
		
		// Picks the same shorter arc as deg_ofs_calc but returns its size. For inputs in 0 to 359
		// both candidates are already non-negative.
		if(sdeg>ddeg){
			val1=sdeg-ddeg;
			val2=360-sdeg+ddeg;
			if(val1<val2){
				if(val1<0){
					return -val1;
				}
				return val1;
			}
			if(val2<0){
				return -val2;
			}
			return val2;
		}else{
			val1=sdeg+(360-ddeg);
			val2=ddeg-sdeg;
			if(val1<val2){
				if(val1<0){
					return -val1;
				}
				return val1;
			}
			if(val2<0){
				return -val2;
			}
			return val2;
		}
	
	}
	

	//モーション初期化
	public void sys_katamuki_deg_init()
	{
			// Re-arms the same marker and wait as sys_katamuki_init without spinning, and clears
			// sensor_data_in.
			sensor_data_in=0;
			_sys_katamuki.x=9999;
			_sys_katamuki.init_wait=10;
	}
	
	//モーションチェック
	public int sys_katamui_sensor_init_chk()
	{
		// Returns 1 while init_wait is positive and 0 once it reaches zero or below.
		if(_sys_katamuki.init_wait>0){
			return 1;
		}
		return 0;
	}
	
	//センサー角度チェック
	public int chk_sensor_deg(int degx,int degy,int degz)
	{
		// Returns 1 only when all three hold: x is within 90 of 0 (0 to 90 or 270 and above), y is
		// at most KEY_DIR_SC_DN or at least 295, and z lies from KEY_DIR_18 to 70 inclusive.
		if(degx<=90 || degx>=270){
			if(degy<=gameSystem.KEY_DIR_SC_DN || degy>=295){
				if(degz>=KEY_DIR_18				&& degz<=70	){
					return 1;
				}
			}
		}
		
		return 0;
	}
}
