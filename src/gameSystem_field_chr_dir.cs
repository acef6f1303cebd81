/*
 * Provides field helpers for characters. It tests collisions between characters standing at the
 * same height and clears each frame's screen work state. It also picks the direction a character
 * faces for talking, splits a speed into x and y parts by direction, and detects a switch pair.
 * Height comparisons index gchr_height by the low two bits of gchr_muki, and overlap tests go
 * through chr_wid_range_chk.
 */
using UnityEngine;


public partial class gameSystem
{
	// キャラクターアトリビュート衝突判定
	private bool char_atr_chk(GameLib app, int num, int muki, int chk)
	{
		bool ret = false;

		// Collision is only tested when the target's gchr_mtk_cnt and the mover's gchr_act_cnt are
		// both zero; otherwise the result is false.
		sbyte atr_wid_chk = app.gchr_mtk_cnt[chk];

		/* 吹き飛ばされてません */
		if (atr_wid_chk == 0 && app.gchr_act_cnt[num] == 0) {
			/* 乗っている高さと歩行チェック高さが同じか */
			if (app.gchr_height[num][(app.gchr_muki[num] & 0x03)] != app.gchr_height[chk][(app.gchr_muki[chk] & 0x03)]) {
				return false;
			}
			// Passing 9999 as muki makes a height match count as a hit without the overlap test.
			if(muki == 9999){
				return true;
			}
			/* 対象と自分を重ねると衝突するか */
			if (chr_wid_range_chk(app, num, chk, muki, 8) != 0) {
				return true;
			}
		}
		
		return ret;
	}
	
	
	
	
	
	
	// キャラクターアトリビュート衝突判定２
	private int char_atr_chk2(GameLib app, int num, int	tarDis)
	{
		int i;
		// Scans from the highest index down and stops at the first character that overlaps num
		// within tarDis.
		for (i = (app.eveChrCnt - 1); i >= 0 ; i--) 
		{
			if (app.gchr_char_type[i] != 1) { continue;}
			if (i == num) { continue;}
			if (i == app.ply_act_num) {	continue;}
			if (i == app.ply_sub_num)
			{
				continue;
			}
			/* 現在の高さが同じか確認 */
			if (app.gchr_height[i][(app.gchr_muki[i] & 0x03)] != 
				app.gchr_height[num][(app.gchr_muki[num] & 0x03)]) 
			{
				continue;
			}

			/* スクリーン外かチェック */
			if(chk_scr_area(app,i,app.gchr_x[i],app.gchr_y[i],0,0) == false) {
				continue;
			}
			
			/* 現在のプレイヤーの元気度チェック */
			if(gchr_chk_life(app,i) == false)
			{
				continue;
			}

			/* 縮地フラグが発動している場合のチェック */
			if ((app.gchr_flg[i] & KEY_DIR_20) != 0) {
				continue;
			}
			
			if(chr_wid_range_chk(app,num,i,127,tarDis) != 0) 
			{
				break;
			}		
		}		
		
		
		// When no candidate matched, the loop ends with i at -1, so callers receive -1.
		return i;
	}
	
	
	
	
	/* スクリーン内処理作業ワークのクリア */
	/* スクリーン内の処理前に行う作業エリアのクリアを行う */
	/* 値としては、スクリーンの初期ポジション、攻撃力の初期設定 等 */

	private void run_scr_work_clr(GameLib app)
	{

		/* spd_mul：移動時の速度の倍率を調整 */
		app.spd_mul = 0;

		/* フレーム処理中のメインとサブの移動結果の比較用ワーク */
		app.gchr_main_sub_flg = 0;

		/* 移動時の加速度を付けるかどうかでかかる時間 */
		if (app.scr_move_flg > 0) {
			app.scr_move_flg--;
		}
		if (app.move_add_lock > 0) {
			app.move_add_lock--;
		}
		/* スイッチレベル消滅 */
		for (var x = 0; x < app.map_size_x; x++) {
			for (var y = 0; y < app.map_size_y; y++) {
				// Bit 8192 is cleared on cells whose map_atr_cnt is zero. The counts are reset
				// here, so the bit survives the next call only if the count is set again in
				// between.
				if ((app.map_data[x][y] & 8192) != 0 && app.map_atr_cnt[x][y] == 0) {
					app.map_data[x][y] &= ~8192;
				}
				app.map_atr_cnt[x][y] = 0;
			}
		}
		
		// マップの上部オブジェクト情報を初期化
		app.map_top_obj_wind_flg = 0;
		
		/* 船移動時のボタンのチェック */
		ship_btn_ctrl_init(app);
	}
	private int talk_dir_chk(GameLib app, int chr_id, int ply_id)
	{
		int gap_x;
		int gap_y;
		int xr;
		int yr;
		int dir = 0;
		dir = -1;

		/* 常時半キャラとかはダメ */
		if ((app.gchr_flg[chr_id] & 128) == 0
			&& (app.gchr_image_num[chr_id] >= 0 && app.gchr_image_num[chr_id] <= KEY_DIR_23))
		{
			/* 60ｍｍの浮きオブジェなら歩いていたと認める */
			if (app.gchr_atr_size_x[chr_id] == 60 && app.gchr_atr_size_y[chr_id] == 60)
			{
				gap_x = xr = app.gchr_x[chr_id] - app.gchr_x[ply_id];
				gap_y = yr = app.gchr_y[chr_id] - app.gchr_y[ply_id];

				if (gap_x < 0) { gap_x *= -1;}
				if (gap_y < 0) { gap_y *= -1;}

				// The larger gap wins and the other axis is zeroed; on a tie x is zeroed. Example:
				// an offset of (10, -30) leaves yr = -30, giving dir 3.
				if (gap_x > gap_y) {
					yr = 0;
				} else {
					xr = 0;
				}

				if (xr > 0) { dir = 2; }
				else if (xr < 0) { dir = 0; }

				if (yr > 0) { dir = 1; }
				else if (yr < 0)
				{ dir = 3; }
			} else {
				// Objects other than 60 by 60 keep their own facing.
				dir = app.gchr_muki[chr_id];
			}
		}
		return dir;
	}
	private int muki_spd_x_get(GameLib app, int muki, int spd)
	{
		int tmp = 0;
		switch  (muki) {
			case 0:
				tmp = spd;
				break;
			case 2:
				tmp = 0 - spd;
				break;
			case 4:
			case 7:
				// Diagonals are scaled by 49152/65536 (0.75) with integer truncation, so spd 8
				// gives 6 and spd 3 gives 2.
				tmp = spd * 49152 / 65536;
				break;
			case 5:
			case 6:
				tmp = 0 - spd * 49152 / 65536;
				break;
		}
		return tmp;
	}
	private int muki_spd_y_get(GameLib app, int muki, int spd)
	{
		int tmp = 0;
		switch  (muki) {
			case 3:
				tmp = spd;
				break;
			case 1:
				tmp = 0 - spd;
				break;
			case 6:
			case 7:
				tmp = spd * 49152 / 65536;
				break;
			case 4:
			case 5:
				tmp = 0 - spd * 49152 / 65536;
				break;
		}
		return tmp;
	}
	private int swt_on_off_chr_chk(GameLib app, int talk_id, int bk_talk_id)
	{
		int ret = 0;

		// Returns 1 only when the two ids hold images 60 and 61, in either order, at the same
		// position.
		if ((talk_id != -1 && bk_talk_id != -1) && (
				(app.gchr_image_num[talk_id] == 60 && app.gchr_image_num[bk_talk_id] == 61) ||
				(app.gchr_image_num[talk_id] == 61 && app.gchr_image_num[bk_talk_id] == 60)))
		{
			if (app.gchr_x[talk_id] == app.gchr_x[bk_talk_id] && app.gchr_y[talk_id] == app.gchr_y[bk_talk_id])
			{
				ret = 1;
			}
		}

		return ret;
	}	
}
