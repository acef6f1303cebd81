public partial class gameSystem
{
	int btl_wait_jyoken_typ = 0;		// condition the scripted battle wait at scr_btl_wait_idx waits for

	/// <summary>
	/// 1 when the scripted wait is set for condition typ (1 turn start, 9 time up); the script
	/// then resumes at the wait's label and the wait is used up.
	/// </summary>
	int btl_wait_jyoken_chk(gameSystem.GameLib app, int typ)
	{
		if (app.scr_btl_wait_idx == -1 || btl_wait_jyoken_typ != typ) return 0;
		app.btl_eve_jmp_label = app.scr_btl_wait_idx;
		btl_wait_jyoken_reset(app);
		return 1;
	}

	void btl_wait_jyoken_reset(gameSystem.GameLib app)
	{
		app.scr_btl_wait_idx = -1;
		btl_wait_jyoken_typ = 0;
	}

	// 連戦ワーク初期化
	void btl_eve_work_init(gameSystem.GameLib app)
	{
		app.btl_eve_jmp_label = -1;
		app.btl_eve_target = -1;
	}

	/// <summary>
	/// The party runs: the battle ends through phase 28, which fades out to the escape exit.
	/// </summary>
	void btl_escape_set(gameSystem.GameLib app)
	{
		app.btl_esc_flg = true;
		app.btl_end_flg = true;
		app.btlaniTime = 0;
		app.btl_pha = 28;
	}

	// 陣形: cells are row * 3 + column of the 3 x 3 grid, one per party slot; formation 0 is free.
	static readonly short[][] jinkei_pos_tbl = {
		new short[] { 0, 1, 2, 3, 4 },
		new short[] { 0, 3, 6, 4, 5 },
		new short[] { 1, 3, 5, 6, 8 },
		new short[] { 1, 4, 7, 3, 5 },
		new short[] { 0, 2, 4, 6, 8 },
		new short[] { 3, 4, 5, 1, 7 },
		new short[] { 0, 1, 2, 4, 7 },
		new short[] { 6, 7, 8, 4, 1 },
		new short[] { 1, 3, 4, 5, 7 },
		new short[] { 0, 4, 8, 3, 7 },
		new short[] { 2, 4, 6, 5, 7 },
		new short[] { 3, 6, 7, 8, 5 },
		new short[] { 0, 1, 3, 4, 8 },
		new short[] { 6, 7, 8, 3, 5 },
	};

	/// <summary>
	/// Keeps party slots 0..4 and their cells, to be put back by reset_back_jinkei_pos.
	/// </summary>
	void back_jinkei_pos(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++) {
			app.jinkei_pos_buf[i][0] = app.scr_hensu[269 + i];
			app.jinkei_pos_buf[i][1] = (short)((app.scr_hensu[269 + i] >= 0) ? app.scr_hensu[554 + app.scr_hensu[269 + i]] : -1);
		}
	}

	void reset_back_jinkei_pos(gameSystem.GameLib app)
	{
		for (int i = 0; i < 5; i++) {
			if (app.jinkei_pos_buf[i][0] >= 0 && app.jinkei_pos_buf[i][1] >= 0) {
				app.scr_hensu[554 + app.jinkei_pos_buf[i][0]] = app.jinkei_pos_buf[i][1];
			}
		}
	}

	/// <summary>
	/// Places the party in formation jinkei; formation 0 puts back the kept layout.
	/// </summary>
	void now_jinkei_pos_chg(gameSystem.GameLib app, int jinkei)
	{
		if (jinkei <= 0 || jinkei >= jinkei_pos_tbl.Length) {
			reset_back_jinkei_pos(app);
			return;
		}
		for (int i = 0; i < 5; i++) {
			if (app.scr_hensu[269 + i] >= 0) {
				app.scr_hensu[554 + app.scr_hensu[269 + i]] = jinkei_pos_tbl[jinkei][i];
			}
		}
	}

	/// <summary>
	/// The formation the current layout matches, or 0.
	/// </summary>
	int now_pos_jinkei_chg(gameSystem.GameLib app)
	{
		int i;
		for (int j = 1; j < jinkei_pos_tbl.Length; j++) {
			for (i = 0; i < 5; i++) {
				if (app.scr_hensu[269 + i] >= 0 && app.scr_hensu[554 + app.scr_hensu[269 + i]] != jinkei_pos_tbl[j][i]) break;
			}
			if (i == 5) return j;
		}
		return 0;
	}
}
