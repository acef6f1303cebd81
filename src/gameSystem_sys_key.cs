public partial class gameSystem
{
	/// <summary>
	/// Number and tag stamped into the next registered key. Tags 1, 11 and 12 put the key in the
	/// cursor grid; every tag above 0 sets bit 1 << tag in tag_typ_flg for this frame.
	/// </summary>
	public void sys_key_req_num_tag(int num, int tag)
	{
		sys_key_req_num = num;
		sys_key_req_tag = tag;
		if (num < 0 || tag <= 0) return;
		tag_typ_flg |= 1 << tag;
		if (((1 << tag) & 6146) != 0) dim_key_flg = 1;
	}

	/// <summary>
	/// Presses (mode 1) or releases (mode 2) the key at x,y as a touch would: it counts as a held
	/// touch, and the event goes into the touch buffer, which sys_touch_ctrl replays at the start
	/// of the next frame.
	/// </summary>
	void sys_key_chk(int x, int y, int mode)
	{
		if (mode == 1) {
			sys_key_old_cnt = sys_key_old_cnt < 0 ? 1 : sys_key_old_cnt + 1;
		} else if (sys_key_old_cnt > 0) {
			sys_key_old_cnt--;
		}
		int i = sys_touch_on_cnt[sys_touch_swap];
		sys_touch_on_cnt[sys_touch_swap] = (i + 1) % SYS_TOUCH_MAX;
		sys_touch_on_buff[sys_touch_swap, i, 0] = mode == 1 ? 0 : 2;
		sys_touch_on_buff[sys_touch_swap, i, 1] = x;
		sys_touch_on_buff[sys_touch_swap, i, 2] = y;
	}

	/// <summary>
	/// The next grid key after idx in reading order (4-pixel rows, then x), or -1. idx -1 gives
	/// the first.
	/// </summary>
	int chk_dim_near_idx(int idx)
	{
		int i, ret = -1;
		long px = -1, py = -1, bx = 0, by = 0, x, y;
		if (idx != -1) {
			px = (int)sys_button_key[idx, 0] / 4;
			py = (int)sys_button_key[idx, 1] / 4;
		}
		for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
			if (sys_button_key[i, 0] == -1 || sys_button_key[i, KEY_DIR_0] == -1) continue;
			if (((1 << (int)sys_button_key[i, KEY_DIR_1]) & 6146) == 0) continue;
			x = (int)sys_button_key[i, 0] / 4;
			y = (int)sys_button_key[i, 1] / 4;
			if (idx != -1 && (y < py || y == py && (x < px || x == px && i <= idx))) continue;
			if (ret == -1 || y < by || y == by && x < bx) {
				ret = i;
				bx = x;
				by = y;
			}
		}
		return ret;
	}

	/// <summary>
	/// Bits of the keys tagged 7 (up), 8 (right), 9 (down) and 10 (left), the order of
	/// btntrg_tag_typ_set, whose tag bit is in mask and whose pad direction is held.
	/// </summary>
	long dim_key_tag_dir_btn_get(int mask)
	{
		long joy = 0;
		int[] dir_btn = { 0, 1, 2, 3 };
		for (int i = 0; i < KEY_ALL_WORK_IDX; i++) {
			if (sys_button_key[i, 0] == -1) continue;
			int tag = (int)sys_button_key[i, KEY_DIR_1];
			if (tag < 7 || tag > 10 || ((1 << tag) & mask) == 0) continue;
			if ((icade_btn_hold & (1 << dir_btn[tag - 7])) != 0) joy |= key_idx_flg_tbl[i];
		}
		return joy;
	}

	int get_distance(int x1, int y1, int x2, int y2)
	{
		int dx = x2 - x1;
		int dy = y2 - y1;
		return (int)UnityEngine.Mathf.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>
	/// Angle from s to e in 4096ths of a turn: 0 is right, 1024 down (screen y grows down).
	/// </summary>
	int search_deg4096(int sx, int sy, int ex, int ey)
	{
		int deg = (int)(UnityEngine.Mathf.Atan2(ey - sy, ex - sx) * 4096f / (2f * PI));
		while (deg < 0) deg += 4096;
		return deg & 4095;
	}
}
