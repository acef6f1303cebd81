// State of the on-screen key buttons, the key cursor of the menus and the pad (icade, xplay).
public partial class gameSystem
{
	//************************************************************/
	//	キーボタン (one row per key; -1 = not registered)
	//************************************************************/
	// Columns: 0-3 hit rect, 4-7 requested rect, 8-9 edge cut, 11 key_dir, KEY_DIR_0 number,
	// KEY_DIR_1 tag, 14 state.
	public long[,] sys_button_key = new long[KEY_ALL_WORK_IDX, 15];
	public int[,,] sys_button_set_move = new int[KEY_ALL_WORK_IDX, 3, 2];	// start, last, now (x, y)
	/// <summary>
	/// sys_button_set_idx and the per-key arrays below have the same row count as sys_button_key,
	/// KEY_ALL_WORK_IDX, so one key index addresses a row in each of them.
	/// </summary>
	public long[] sys_button_set_idx = new long[KEY_ALL_WORK_IDX];
	public int[,] sys_key_ana = new int[KEY_ALL_WORK_IDX, 2];
	public int[] sys_key_proc = new int[KEY_ALL_WORK_IDX];
	public int[] sys_key_draw_proc = new int[KEY_ALL_WORK_IDX];
	public int[] sys_req_release_req = new int[KEY_ALL_WORK_IDX];
	public int sys_key_req_num;
	public int sys_key_req_tag;
	public int sys_key_old_cnt;
	public int sys_key_old_cnt_w;
	public int sys_key_spd_x;
	public int sys_key_spd_y;
	/// <summary>
	/// Indexed by touch slot, not by key: TOUCH_CTRL_MAX rows of five long values each.
	/// </summary>
	public long[,] touch_posi_work = new long[TOUCH_CTRL_MAX, 5];
	public int[,] sys_buton_old_posi = new int[TOUCH_CTRL_MAX, 3];	// per-touch slot: x, y, key
	public int key_up_down_flg;
	public int key_ctrl_move_flg;
	public int key_reset_buff_idx;

	// Key bits, double buffered by sys_key_buff_idx.
	public long sys_key_buff_idx;
	/// <summary>
	/// Static, unlike the other three buffers, so one array is shared by every gameSystem instance
	/// and can be read without an instance.
	/// </summary>
	public static long[] sys_on_key_buff = new long[2];
	public long[] sys_off_key_buff = new long[2];
	public long[] up_sys_key_buff = new long[2];
	public long[] last_sys_key_buff = new long[2];
	public long end_off_key;
	public long in_key_work;
	public long out_key_work;
	public long old_key;

	// バックキー・メニューキー
	public long backKeyTrg;
	public long backKeyChk;
	public int backKeyPadFlg;
	/// <summary>
	/// Also static, so this back-key flag is shared across instances while the rest of this group
	/// belongs to each instance.
	/// </summary>
	public static int backKeyOnFlg;
	public int back_enable_flg;
	public long menuKeyTrg;

	//************************************************************/
	//	方向キーでのボタン選択 (key cursor over the buttons)
	//************************************************************/
	public int dim_key_flg;
	/// <summary>
	/// All of these start at 0, and code_escape_on and code_menu_on start at false, until code sets
	/// them.
	/// </summary>
	public int sys_key_flg;
	public int sys_key_wait;
	public int sys_move_key_timer;
	public int sys_menu_csr_add_x;
	public int sys_menu_csr_add_y;
	public int sys_menu_csr_add_x_old;
	public int sys_menu_csr_add_y_old;
	public int sys_menu_csr_select;
	public int sys_menu_csr_select_idx;
	public int check_key_dim_sx;
	public int check_key_dim_sy;
	public int check_key_dim_x;
	public int check_key_dim_y;
	public int check_key_dim_x_max;
	public int check_key_dim_y_max;
	public int check_key_dim_min_x;
	public int check_key_dim_min_y;
	public int check_key_dim_min_idx;
	public int check_dim_key_csr_x;
	public int check_dim_key_csr_y;
	public int check_dim_key_csr_num;
	public int check_dim_key_csr_num_chg_wait;
	public int tag_typ_flg;
	public bool code_escape_on;
	public bool code_menu_on;

	//************************************************************/
	//	icade / xplay
	//************************************************************/
	public bool icade_active;
	/// <summary>
	/// Both arrays have one entry per button, sized by KEY_DIR_0, the same constant that names a
	/// column of sys_button_key; entries start false and 0.
	/// </summary>
	public bool[] icade_button_selected = new bool[KEY_DIR_0];
	public int[] icade_button_type = new int[KEY_DIR_0];
	public short icade_button_type_now;
	public int icade_btn_num;
	public int icade_btn_num_trg;
	public int icade_btn_on_cnt;
	public int icade_cur_snd_ok;
	public int icade_cur_loop_typ;
	public long icade_joy_mem;
	public int icade_opt_chg_btn;
	public int icade_opt_chg_num;
	public int icade_page_over;
	public int icade_page_over_x;
	public int icade_page_over_y;
	/// <summary>
	/// In this build Binding.xplay_chk and Binding.xplay_key_chk both always return 0, meaning no
	/// controller is connected and no key is pressed.
	/// </summary>
	public int xplay_flg;
	public int xplay_chk_cnt;
}
