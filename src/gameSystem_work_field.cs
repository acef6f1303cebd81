// State of the field map, the menus and the script messages.
public partial class gameSystem
{
	//************************************************************/
	//	フィールド
	//************************************************************/
	public int back_draw_cnt;		// frames drawn as a black fill only
	public int player_move_flg;
	public int player_old_mov;
	public int move_time_cnter;
	public int move_time_cnter_w;
	public long game_synch_timer;
	public long game_synch_timer_old;
	public long game_q_save_flg;
	public long game_q_save_wait;
	public int mag_trg_flg;
	public int mag_trg_cnt;
	public int old_select_out_flg;
	public int warp_chk_flg;
	public int map_img_set_cnt;
	public int mini_map_posi;
	public int mini_map_posi_w;
	public int map_name_pos_y;
	public sbyte cock_draw_alpha;
	public int[] img_load_type = new int[0x100];	// 1: PNG texture
	public sbyte[] file_cash_buff;
	public int[] file_cash_buff_size = new int[1];

	// 移動キーの先行入力 (ring of 8: key, count, repeat, last key, vector x, y)
	public int spc_key_st;
	public int spc_key_ed;
	public long[][] spc_key_buff = new long[8][] {
		new long[6], new long[6], new long[6], new long[6],
		new long[6], new long[6], new long[6], new long[6]
	};

	// 蜘蛛の巣
	public int cobweb_ctrl_cnt;
	private COBWEB_CTRL[] cobweb_ctrl_work;
	private COBWEB_TCB cobweb_mag_lock;
	private GCHR_PTN_CTRL[] gchr_ptn_ctrl_work = new GCHR_PTN_CTRL[] { new GCHR_PTN_CTRL { num = -1 } };	// num -1: not in use

	//************************************************************/
	//	メニュー・スクリプト
	//************************************************************/
	public int delegate_idx;
	public int menu_ret_snd_cancel_flg;
	public sbyte menu_stat_img_set_flg;
	public int key_zero_cnt_time;
	public int not_key_zero_cnt_time;
	public int scr_msg_draw_cnt;
	public int scr_msg_draw_cnt_old;
	// The title's quick-save check: -1 not checked yet, else 0 or 1.
	public long game_q_save_data;
}
