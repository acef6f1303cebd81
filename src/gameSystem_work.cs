// State of the touch screen, drag areas and the tilt sensor.
public partial class gameSystem
{
	//************************************************************/
	//	傾きセンサー
	//************************************************************/
	public KATAMUKI_KEY _katamuki_key_work = new KATAMUKI_KEY();	// tilt keys made from the sensor
	public KATAMUKI _sys_katamuki = new KATAMUKI();		// base pose (x 9999 = take the next reading)
	public KATAMUKI _sys_now_katamuki = new KATAMUKI();	// latest sensor reading
	public int sensor_data_in;		// 0 until the sensor has sent data

	//************************************************************/
	//	タッチ位置 (3 pointer slots, -1 = none)
	//************************************************************/
	public int[] touch_pos_x = new int[3];
	public int[] touch_pos_y = new int[3];
	public int[] last_touch_pos_x = new int[3];
	public int[] last_touch_pos_y = new int[3];
	public int[] first_touch_pos_x = new int[3];
	public int[] first_touch_pos_y = new int[3];
	public int[] old_mv_x = new int[3];		// raw position of a held slot
	public int[] old_mv_y = new int[3];
	public int[] old_mv_x2 = new int[3];		// the same after canvas offset and scale
	public int[] old_mv_y2 = new int[3];
	public int[] key_newidx = new int[3];		// slot of each touch this frame
	public int[] key_newx = new int[3];
	public int[] key_newy = new int[3];
	public int[] key_flgp = new int[3];		// slot seen this frame
	public int old_ev_time;
	public int last_mv_x;
	public int last_mv_y;
	public int last_mv_timer;
	public int touch_time;
	public int touch_mode;		// 0: a touch on another item first moves the cursor there

	// Canvas mapping of raw touches (scale 1, no rotation, offsets not yet computed).
	public float canvas_rotate;
	public float canvas_scale = 1f;
	public int calac_key_x = -9999;
	public int calac_key_y = -9999;
	public int sys_width;
	public int sys_height;
	public int touch_offwidth;
	public int touch_offheight;
	public int touch_screen_width;
	public int touch_screen_height;

	// ピンチ
	public int pinch_flg;
	public float pinch_dist;
	public float pinch_old_dist;

	// フリック (4 entries)
	public int flick_end_flg;
	public int[] flick_start_x = new int[4];
	public int[] flick_start_y = new int[4];
	public int[] flick_time = new int[4];

	// Touch events buffered for the next frame: [buffer, entry, (event, x, y)].
	public int sys_touch_swap;
	public int sys_touch_now_idx;
	public int[] sys_touch_on_cnt = new int[2];
	public int[] sys_touch_off_cnt = new int[2];
	public int[,,] sys_touch_on_buff = new int[2, SYS_TOUCH_MAX, 3];

	//************************************************************/
	//	拡張エリア (drag areas 0 and 1)
	//************************************************************/
	public int[] drag_set_flg = new int[2];
	public int[] drag_reset_flg = new int[2];
	public int[] drag_start_x = new int[2];
	public int[] drag_start_y = new int[2];
	public int[] drag_end_x = new int[2];
	public int[] drag_end_y = new int[2];
	public int[] drag_idx = new int[2];
	public int[] drag_mode = new int[2];
	public int[] drag_time = new int[2];
	public int[] drag_wait = new int[2];
	public int[] drag_area_x = new int[2];
	public int[] drag_area_y = new int[2];
	public int[] drag_area_wh = new int[2];
	public int[] drag_area_ht = new int[2];
	public int[] drag_key_area_max = new int[2];
	public int[] drag_key_area_xlen = new int[2];
	public int[] drag_key_area_addx = new int[2];
	public int[] drag_key_area_addy = new int[2];
	public int[] drag_key_area_width = new int[2];
	public int[] drag_key_area_height = new int[2];
	public int[] drag_key_area_ofx = new int[2];
	public int[] drag_key_area_ofy = new int[2];

	// Drag-scrolled button lists, one per drag area.
	public int[] drag_btn_mode = new int[2];
	public int[] drag_btn_width = new int[2];
	public int[] drag_btn_height = new int[2];
	public int[] drag_btn_list_all_num = new int[2];
	public int[] drag_btn_retu = new int[2];
	public int[] drag_btn_gyo = new int[2];
	public int[] drag_btn_stat = new int[2];
	public int[] drag_btn_idx = new int[2];
	public int[] drag_btn_add_idx = new int[2];
	public int[] drag_btn_add_posx = new int[2];
	public int[] drag_btn_add_posy = new int[2];
	public int[] drag_btn_spdx = new int[2];
	public int[] drag_btn_spdy = new int[2];
	public int[] drag_btn_addx = new int[2];
	public int[] drag_btn_addy = new int[2];
	public int[] drag_btn_hoseix = new int[2];
	public int[] drag_btn_hoseiy = new int[2];
	public int[] drag_btn_hosei_addx = new int[2];
	public int[] drag_btn_hosei_addy = new int[2];
}
