using UnityEngine;

public partial class gameSystem
{
	// iCade: buttons 0..3 are up, right, down, left; 4..11 are the action buttons.
	int icade_btn_hold = 0;					// buttons held now, one bit per button
	long[] icade_joy_data_work = new long[KEY_DIR_0];	// joy bits per button, from icade_joy_data_work_set
	int icade_key_csr_num = -1;				// button number under the cursor
	int icade_key_csr_old = -1;				// value icade_key_csr_get returned last
	int[] icade_joy_act_key = new int[2];	// per-frame act requests: [0] menu button, [1] back button

	// key codes of key_code_event_now_chk, in the same order
	static readonly KeyCode[] icade_key_code_list = {
		KeyCode.W, KeyCode.D, KeyCode.X, KeyCode.A, KeyCode.Y, KeyCode.H, KeyCode.U, KeyCode.J,
		KeyCode.I, KeyCode.K, KeyCode.O, KeyCode.L, KeyCode.E, KeyCode.C, KeyCode.Z, KeyCode.Q,
		KeyCode.T, KeyCode.R, KeyCode.F, KeyCode.N, KeyCode.M, KeyCode.P, KeyCode.G, KeyCode.V,
		KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow,
		KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.JoystickButton2, KeyCode.JoystickButton3,
		KeyCode.LeftShift, KeyCode.RightShift, KeyCode.Return,
		KeyCode.F1, KeyCode.F2, KeyCode.F3, KeyCode.F4, KeyCode.F5, KeyCode.F6
	};

	private bool key_code_event_down_chk(int code)
	{
		// Pressed this frame; codes outside 0..40 return false.
		if (code < 0 || code >= icade_key_code_list.Length) return false;
		return Input.GetKeyDown(icade_key_code_list[code]);
	}

	private bool key_code_event_up_chk(int code)
	{
		// Released this frame.
		if (code < 0 || code >= icade_key_code_list.Length) return false;
		return Input.GetKeyUp(icade_key_code_list[code]);
	}

	void icade_init()
	{
		icade_btn_hold = 0;
		icade_btn_num = icade_btn_num_trg = -1;
		icade_btn_on_cnt = 0;
		for (int i = 0; i < KEY_DIR_0; i++) {
			icade_button_selected[i] = false;
			icade_button_type[i] = 0;
		}
		code_escape_on = code_menu_on = false;
		icade_key_csr_num = icade_key_csr_old = -1;
		icase_joy_act_clr();
		dim_key_reset();
	}

	/// <summary>
	/// Index of the n-th option of type 1 (a button assignment), or -1.
	/// </summary>
	int icade_opt_btn_idx_get(int n)
	{
		for (int i = 0; i < icade_opt_typ_tbl.Length; i++) {
			if (icade_opt_typ_tbl[i] == 1 && n-- == 0) return i;
		}
		return -1;
	}

	/// <summary>
	/// True when a saved button assignment is out of 4..11 or two options share a button.
	/// </summary>
	bool icade_btn_data_init_chk()
	{
		int i, j, v;
		for (i = 0; icade_opt_btn_idx_get(i) != -1; i++) {
			v = gameLibWork.sys_save[icade_opt_syssave_idx[icade_opt_btn_idx_get(i)]];
			if (v < 4 || v >= KEY_DIR_0) return true;
			for (j = 0; j < i; j++) {
				if (gameLibWork.sys_save[icade_opt_syssave_idx[icade_opt_btn_idx_get(j)]] == v) return true;
			}
		}
		return false;
	}

	void icade_btn_data_init()
	{
		// Assignments default to buttons 4, 5, ... in option order.
		for (int i = 0; icade_opt_btn_idx_get(i) != -1; i++) {
			gameLibWork.sys_save[icade_opt_syssave_idx[icade_opt_btn_idx_get(i)]] = (sbyte)(4 + i);
		}
	}

	/// <summary>
	/// Directions give their pad bits, the first assigned button gives select. The back and
	/// menu buttons work through code_escape_on, code_menu_on and the act requests.
	/// </summary>
	void icade_joy_data_work_set()
	{
		long[] dir = { 1L, 64L, 8L, 128L };
		for (int i = 0; i < KEY_DIR_0; i++) {
			icade_joy_data_work[i] = (i < 4) ? dir[i] : 0L;
		}
		int idx = icade_opt_btn_idx_get(0);
		if (idx != -1) {
			int btn = gameLibWork.sys_save[icade_opt_syssave_idx[idx]];
			if (btn >= 4 && btn < KEY_DIR_0) icade_joy_data_work[btn] = _KEY_DIR_SELECT;
		}
	}

	/// <summary>
	/// Role of an action button: 0 select, 1 back, -1 any other (menu).
	/// </summary>
	int icade_btn_role_get(int btn)
	{
		for (int i = 0; i < 2; i++) {
			int idx = icade_opt_btn_idx_get(i);
			if (idx != -1 && gameLibWork.sys_save[icade_opt_syssave_idx[idx]] == btn) return i;
		}
		return -1;
	}

	/// <summary>
	/// Joy bits of button num; KEY_DIR_0 gives the bits of every button held now.
	/// </summary>
	long icade_joy_data_get(int num)
	{
		long joy = 0;
		if (num == KEY_DIR_0) {
			for (int i = 0; i < KEY_DIR_0; i++) {
				if ((icade_btn_hold & (1 << i)) != 0) joy |= icade_joy_data_work[i];
			}
			return joy;
		}
		if (num < 0 || num >= KEY_DIR_0) return 0;
		joy = icade_joy_data_work[num];
		// The back button presses the key an act request named for this frame.
		if (num >= 4 && icade_btn_role_get(num) == 1 && icade_joy_act_key[1] >= 0 && icade_joy_act_key[1] < KEY_ALL_WORK_IDX) {
			joy |= key_idx_flg_tbl[icade_joy_act_key[1]];
		}
		return joy;
	}

	void icade_buttonDown(int bit)
	{
		int code;
		for (code = 0; code < KEY_DIR_0; code++) {
			if ((bit & (1 << code)) != 0) break;
		}
		if (code >= KEY_DIR_0) return;

		icade_btn_hold |= bit;
		icade_button_selected[code] = true;
		icade_button_type[code] |= (short)(1 << icade_button_type_now);
		icade_btn_num = code;
		code_escape_on = code_menu_on = false;

		// Directions move the cursor grid one cell.
		sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		switch (code) {
		case 0: sys_menu_csr_add_y = -1; break;
		case 1: sys_menu_csr_add_x = 1; break;
		case 2: sys_menu_csr_add_y = 1; break;
		case 3: sys_menu_csr_add_x = -1; break;
		default:
			switch (icade_btn_role_get(code)) {
			case 0:
				// Select presses the key under the cursor, released again by icade_buttonUp.
				sys_menu_csr_select = 1;
				break;
			case 1:
				if (icade_joy_act_key[1] < 0) code_escape_on = true;
				break;
			default:
				if (icade_joy_act_key[0] >= 0) code_menu_on = true;
				break;
			}
			break;
		}
		sys_key_flg = 1;
	}

	void icade_buttonUp(int bit)
	{
		for (int code = 0; code < KEY_DIR_0; code++) {
			if ((bit & (1 << code)) == 0) continue;
			icade_button_selected[code] = false;
			icade_button_type[code] = 0;
			if (code >= 4 && icade_btn_role_get(code) == 0 && sys_menu_csr_select == 2) {
				sys_menu_csr_select = -1;
			}
		}
		icade_btn_hold &= ~bit;
		// A press not yet handled still moves once (state 3); a held one stops repeating.
		if (sys_key_flg == 1) sys_key_flg = 3;
		else if (sys_key_flg == 2) sys_key_flg = 0;
	}

	bool icade_move_key_on()
	{
		return (icade_btn_hold & 0x0f) != 0;
	}

	void icade_key_ctrl()
	{
		// The grid is built from the keys registered last frame.
		check_dim_key_get();
		dim_key_move_ctrl();
	}

	void icade_csr_move_num_set(int x, int y, int snd_ok)
	{
		int idx = check_key_dim_tbl[x][y];
		if (idx != -1) {
			icade_key_csr_num = (int)sys_button_key[idx, KEY_DIR_0];
		}
		if (snd_ok != 0) {
			snd_req_sub(gameLibWork, 7, 1);
		}
	}

	void icade_key_csr_init()
	{
		icade_key_csr_num = icade_key_csr_old = -1;
		check_dim_key_csr_init();
	}

	void icade_key_csr_set(int num)
	{
		icade_key_csr_num = icade_key_csr_old = num;
		check_dem_key_csr_pos_set(num, -1);
	}

	/// <summary>
	/// sel changed by touch moves the cursor onto it; a cursor moved by buttons gives the new sel.
	/// </summary>
	int icade_key_csr_get(int sel)
	{
		if (!icade_active) return sel;
		if (icade_key_csr_num == -1 || sel != icade_key_csr_old) {
			icade_key_csr_set(sel);
		}
		icade_key_csr_old = icade_key_csr_num;
		return icade_key_csr_num;
	}

	/// <summary>
	/// Cursor blink, 50 to 100 percent; spd is the steps per frame.
	/// </summary>
	int icade_col_par_get_sub(int spd)
	{
		int t = (int)(gameLibWork.sysTim * spd) & 63;
		if (t >= 32) t = 63 - t;
		return 50 + t * 50 / 31;
	}

	int icade_col_par_get()
	{
		return icade_col_par_get_sub(2);
	}

	int icade_fnt_col_get()
	{
		// The heading yellow 0xFCFF00 at the blink level.
		int p = icade_col_par_get();
		return ((0xFC * p / 100) << 16) | ((0xFF * p / 100) << 8);
	}

	/// <summary>
	/// Applies a button pressed on an assignment option: the option takes the button, and an
	/// option that had it gets the old one, so no two share a button.
	/// </summary>
	void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl)
	{
		int i, sum, old;
		if (icade_opt_chg_btn < 4 || icade_opt_chg_btn >= KEY_DIR_0) return;
		sum = 0;
		for (i = 0; i < idx_cnt_tbl.Length; i++) {
			if (icade_opt_chg_num < sum + idx_cnt_tbl[i]) break;
			sum += idx_cnt_tbl[i];
		}
		if (i >= idx_cnt_tbl.Length || typ_tbl[i] != 1) return;
		old = gameLibWork.sys_save[syssave_idx_tbl[i]];
		for (int j = 0; j < typ_tbl.Length; j++) {
			if (j != i && typ_tbl[j] == 1 && gameLibWork.sys_save[syssave_idx_tbl[j]] == icade_opt_chg_btn) {
				gameLibWork.sys_save[syssave_idx_tbl[j]] = (sbyte)old;
			}
		}
		gameLibWork.sys_save[syssave_idx_tbl[i]] = (sbyte)icade_opt_chg_btn;
		icade_opt_chg_btn = -1;
		data_idx_save(gameLibWork, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		icade_joy_data_work_set();
		snd_req_sub(gameLibWork, KEY_DIR_9, 1);
	}

	void icase_joy_act_req(int key, int btn)
	{
		icade_joy_act_key[btn] = key;
	}

	void xplay_btn_act_req(int key, int btn)
	{
		icade_joy_act_key[btn] = key;
	}

	void icase_joy_act_clr()
	{
		// Requests last one frame; the screens make them again while drawing.
		icade_joy_act_key[0] = icade_joy_act_key[1] = -1;
	}
}
