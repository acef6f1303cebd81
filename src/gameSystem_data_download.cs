/*
 * Loads maps and downloads data for gameSystem, and holds a set of smaller screen and save
 * helpers. coroutine_map_res_read runs a map change in steps. Between steps it runs garbage
 * collection, unloads unused assets and yields a frame, and it moves coroutine_pha from 1 to 2 and
 * then to 0. coroutine_data_chk and coroutine_data_download fetch files with WWW and hand the
 * bytes to ver_file_write or down_file_write. Results are reported through data_download_end_flg
 * (1 written, 2 fetch or size failure, 3 write failure) and data_download_progress_add. chk_md5
 * compares a file's MD5 with a stored hash file.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Glb;

public partial class gameSystem
{

	/// <summary>
	/// Slides the party along the 3 by 3 formation. scr_hensu[269 + j] holds member j's id, and
	/// scr_hensu[554 + id] holds that member's slot, 0 to 8. Members move one step along the order
	/// 8, 5, 2, 7, 4, 1, 6, 3, 0, starting at slot 8 and stopping at the first empty slot, which
	/// ends up as slot 8.
	/// </summary>
	private void party_narabi_slide(GameLib app)
	{
		int i, j, max, tmp, pos;
		int[]	sor_tbl = new int[9];

		max = player_num_get(app);

		// sor_tbl maps each slot to the first member found in it, or -1. A member whose slot lies
		// outside 0 to 8 is never found, so it is never written back.
		for (i = 0; i < 9; i++)
		{
			for (j = 0; j < max; j++)
			{
				if (app.scr_hensu[554 + app.scr_hensu[269 + j]] == i) break;
			}

			if (j < max)
			{
				sor_tbl[i] = (short)j;
			}
			else
			{
				sor_tbl[i] = -1;
			}
		}

		// Each swap carries slot 8's member into pos and parks pos's old member in slot 8.
		// Example: 8 = A, 5 = B, 2 empty gives 5 = A, 2 = B and leaves slot 8 empty.
		for (i = 2; i >= 0; i--)
		{
			for (j = 2; j >= 0; j--)
			{
				pos = 3 * j + i;
				if (pos < 8)
				{
					tmp = sor_tbl[8];
					sor_tbl[8] = sor_tbl[pos];
					sor_tbl[pos] = tmp;
				}

				if (sor_tbl[8] == -1)
				{
					// Setting i to -1 ends the outer loop too, because its i-- makes i -2. With no
					// empty slot, all nine slots rotate one place.
					i = -1;
					break;
				}
			}
		}

		// Writes the new slot index back for each member found in sor_tbl.
		for (i = 0; i < 9; i++)
		{
			for (j = 0; j < max; j++)
			{
				if (sor_tbl[i] == j)
				{
					app.scr_hensu[554 + app.scr_hensu[269 + j]] = (short)i;
					break;
				}
			}
		}
	}

	/// <summary>
	/// While pad_chg_wait is above 0 it draws pattern 9 and registers no key. Otherwise it draws
	/// pattern 8 and registers key KEY_DIR_21 at the same spot, passing half the pattern's width
	/// and height. The button therefore cannot be pressed during the wait.
	/// </summary>
	private void pad_chg_draw(GameLib app, int alpha)
	{
		if (app.key_pad_chg_draw != 0)
		{
			if (app.pad_chg_wait > 0)
			{
				draw_ptn_sub2(app, 9, 910 + screen_ofx, 600, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				draw_ptn_sub2(app, 8, 910 + screen_ofx, 600, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
				sys_key_req(KEY_DIR_21, 910 + screen_ofx, 600, get_ptn_width(app, 8) / 2, get_ptn_height(app, 8) / 2, 1, 2);
			}
		}
	}
	/// <summary>
	/// Toggles the pad setting when the KEY_DIR_21 touch bit triggers, but only outside menus and
	/// with no wait running.
	/// </summary>
	private void pad_chg_chk(GameLib app)
	{
		//途中で変更された場合は動かないように
		if (app.key_pad_chg_draw != 0 && app.mnuFlg == 0 && (app.joyTrg & _KEY_DIR_21) != 0)
		{
			if (app.pad_chg_wait == 0)
			{
				snd_req_sub(app, KEY_DIR_10, 1);
				// sys_save[KEY_DIR_16] (28) switches between 0 and sys_save[KEY_DIR_31] + 1. For
				// example, a stored 2 gives 3, and the next press gives 0.
				if (app.sys_save[KEY_DIR_16] == 0x00)
				{
					app.sys_save[KEY_DIR_16] = (sbyte)(app.sys_save[KEY_DIR_31] + 1);
				}
				else
				{
					app.sys_save[KEY_DIR_16] = 0x00;
				}
				// The 5-frame wait swaps the drawn pattern and blocks another toggle until it is
				// back at 0.
				app.pad_chg_wait = 5;
				analytics_send_idx(app, 69, 1);
			}
		}
	}

	/// <summary>
	/// Marks every row of eat_keep_data as empty with -1 in both columns and resets the count.
	/// </summary>
	private void eat_data_init(GameLib app)
	{
		int i;

		for (i = 0; i < app.eat_keep_data.GetLength(0); i++)
		{
			app.eat_keep_data[i, 0] = -1;
			app.eat_keep_data[i, 1] = -1;
		}

		app.eat_keep_max = 0;
	}

	/// <summary>
	/// Appends one (mode, idx) pair. When the table is full the pair is dropped without error.
	/// </summary>
	private void set_eat_data(GameLib app, int mode, int idx)
	{
		if (app.eat_keep_max < app.eat_keep_data.GetLength(0))
		{
			app.eat_keep_data[app.eat_keep_max, 0] = mode;
			app.eat_keep_data[app.eat_keep_max, 1] = idx;
			app.eat_keep_max++;
		}
	}


	//ビューワのcoroutine　マップ画像呼び出し
	public IEnumerator coroutine_map_res_read(GameLib app)
	{
		// Each step is closed the same way. Collect, WaitForPendingFinalizers and Collect again
		// frees objects whose finalizers just ran, then UnloadUnusedAssets frees assets before the
		// next load, and the yield spreads the work over frames.
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		// Phase 1 reloads map resources. Any other value goes straight to the phase 2 setup below.
		if(coroutine_pha == 1){
			// Palette, enemy table and font are loaded only when the field or place differs from
			// the one recorded in fldNum and plaNum.
			if( app.fldNum != app.scr_hensu[299] || app.plaNum != app.scr_hensu[300] ){
				//プロジェクト境界
				if(world_map_chk(app.scr_hensu[299]) == 0){
					// (screen_width + 59) / 60 rounds the screen size up to whole 60-pixel cells,
					// so 960 gives 16 and 1000 gives 17.
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);
					// The two branches differ only in mini map size: KEY_DIR_12 (24) here and
					// KEY_DIR_SHARP (48) in the other branch.
					app.mini_map_put_size_x = KEY_DIR_12;
					app.mini_map_put_size_y = KEY_DIR_12;
					
				}else{
					app.map_put_size_x = (short)((screen_width + 59) / 60);
					app.map_put_size_y = (short)((screen_height + 59) / 60);
					app.map_cel_size = 60;
					app.map_cel_line_x = (short)((screen_width + 59) / 60);
					app.mini_map_put_size_x = KEY_DIR_SHARP;
					app.mini_map_put_size_y = KEY_DIR_SHARP;
				}
				
				mov_yuka_chk_init(app);
				app.enco_chk_flg = 0;

				//マップパレット読込
				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);

				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();

				yield return 0;
				map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);
				// Recorded only after the palette and enemy table have loaded, so a later call for
				// the same map skips this block.
				app.fldNum = (sbyte)app.scr_hensu[299];
				app.plaNum = (sbyte)app.scr_hensu[300];
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
				Resources.UnloadUnusedAssets();

				yield return 0;

				if(world_map_chk(app.scr_hensu[299]) == 0){
					char_font_set(app, KEY_DIR_20);
				}else{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}

				app.map_op_del_flg=false;
			}
			else if(app.map_op_del_flg)
			{
				// Same map with map_op_del_flg set: only the font is loaded again, and then the
				// flag is cleared.
				if(world_map_chk(app.scr_hensu[ 299 ])==0){
					char_font_set(app, KEY_DIR_20);
				}else{
			  		char_font_set(app, USER_KEY_BUTTON_MAX);
					}
	  			app.map_op_del_flg=false;
			}
	
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
			//共通パレット読込
			image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
			
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			
			yield return 0;
			//共通パレット読込
			image_ptn_set_name_png(app, "set1", KEY_DIR_0, null, -1, KEY_DIR_9, KEY_ALL_WORK_IDX);
			
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
	
			yield return 0;

			// シーンにあったCHRパレット読込
			map_chr_img_set2(app, app.scr_hensu[299]);

			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			yield return 0;
		}
		// Phase 2 covers the work shared by every map entry. Phase 0 at the end marks the load as
		// finished.
		coroutine_pha = 2;

		// Packs the field above two bits of place. Field 3 with place 1 gives 13.
		app.mapNum = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
		//gCHRワーク初期化
		gctrl_gchr_init(app);
		//CHRワーク初期化(仮) 
		gchr_init(app);
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return 0;
		
		//スクリプトセット
		string buff = string.Format("{0}_{1:D3}", japan?"mstr":"emstr", 0);
		int scr_size = file_read(buff, app.scr_data, 0, app.scr_data.Length);
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return 0;
		
		buff = string.Format("{0}_{1:D3}", japan?"mstr":"emstr", app.scr_hensu[299] + 1);
		// Reading at offset scr_size makes scr_init get both scripts as one block of their
		// combined length.
		scr_size += file_read(buff, app.scr_data, scr_size, app.scr_data.Length);
		scr_init(app, 0, scr_size);
		app.scr_hensu[0] = 3;
		
		//エフェクト
		effect_work_init();
		//飛行船位置決定
		app.air_ship_ofy = 0;
		app.air_ship_addy = 0;
		// Airship arrival on a map where world_map_chk gives 0. It sets the 96-pixel offset,
		// stores the airship type in scr_flg[KEY_DIR_25] (37) and clears flags 62 and 58.
		if (app.scr_flg[62] != 0 && world_map_chk(app.scr_hensu[299]) == 0)
		{
			app.air_ship_ofy = 96;
			app.scr_flg[62] = 0;
			app.scr_flg[KEY_DIR_25] = (sbyte)airship_typ_get(app);
			app.scr_flg[58] = 0;

			// A value of 3 in scr_flg[KEY_DIR_ANA_ALL4] plays effect 11 here, at the 480,320
			// centre of the 960 by 640 screen. A value of 2 waits for the second check further
			// down.
			if (app.scr_flg[KEY_DIR_ANA_ALL4] == 3)
			{
				efe_set(app, 11, 4, 480, 320, 0);
				app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
			}
		}

		// When continuing, airship type 2 restores the offset. A set scr_flg[60] cancels the map
		// name, and it must be read here because it is cleared further down.
		if (app.continue_flg != 0)
		{
			if (app.scr_flg[KEY_DIR_25] == 2)
			{
				app.air_ship_ofy = 96;
			}
			if (app.scr_flg[60] != 0)
			{
				app.map_name_cancel = 1;
			}
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return 0;
		//マップBGM再生
		map_bgm_req_set(app);

		// A fresh entry clears scr_hensu[100] through [119] (KEY_DIR_8 is 20). With
		// niku_reset_cancel_flg set, the first two are kept; that flag is cleared later in this
		// routine.
		if (app.continue_flg == 0)
		{
			for (int i = 0; i < KEY_DIR_8; i++)
			{
				//ニクリセットキャンセルの場合は飛ばす
				if (app.niku_reset_cancel_flg != 0 && i < 2) continue;

				app.scr_hensu[100 + i] = 0;
			}
			app.encounter_init_flg = 1;
			app.scr_hensu[795] = 0;
			sp_chr_init(app);
		}
		else if (app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && app.scr_hensu[1106] + 1 < 5)
		{
			// NextRandom(app) % 4 + 1 gives 1 to 4 for a non-negative draw, and only when
			// scr_hensu[1106] is 0 to 3.
			app.scr_hensu[310] = (short)(NextRandom(app)%4 + 1);
		}
		

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return 0;
		app.scr_hensu[261] = 0;
		app.mnuFlg = 0;
		app.selMnu = 0;
		//マップ描画
		app.map_rewrite_flg = 1;

		app.joy_wait = 8;
		app.map_effect_mode = 0;
		app.null_parts_map_num = app.scr_hensu[299];
		int idx = app.scr_hensu[300];
		app.OldmapNum = app.mapNum;
		// Only the place masked with KEY_DIR_3 selects the pattern, height, stop and warp tables.
		idx &= KEY_DIR_3;
		gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], idx);
		map_ex_ptn_tbl_get(app, app.scr_hensu[299], idx);
		app.scr_min_x = app.scr_min_y = 0;
		// Scroll limits are the map size in 60-pixel cells. A 40 by 30 map gives 2400 by 1800.
		app.scr_max_x = app.map_size_x * 60;
		app.scr_max_y = app.map_size_y * 60;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return	0;

		// A zero scr_hensu[290] gives one full-screen view. Otherwise the screen is split into
		// left and right views, each (16 + 1) / 2 = 8 cells and 480 pixels wide at 960 width.
		if( app.scr_hensu[290]==0 ){
			gctrl_v2_scr_data_set( app,0,app.scr_hensu[ 1395 ],0,0,(short)( ( screen_width+59 )/60 ),(short)( ( screen_height+59 )/60 ),screen_width,screen_height );
			gctrl_v2_scr_stop_set( app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y );
		}else{
			v2_scr_cnt_set( app,1 );
			gctrl_v2_scr_data_set( app,0,0,0,0,( (short)( ( screen_width+59 )/60 )+1 )/2,(short)( ( screen_height+59 )/60 ),screen_width/2,screen_height );
			gctrl_v2_scr_stop_set( app,0,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y );
			gctrl_v2_scr_data_set( app,1,1,screen_width/2,0,( (short)( ( screen_width+59 )/60 )+1 )/2,(short)( ( screen_height+59 )/60 ),screen_width/2,screen_height );
			gctrl_v2_scr_stop_set( app,1,app.scr_min_x,app.scr_min_y,app.scr_max_x,app.scr_max_y );
		}
		gctrl_v2_scr_push( app,0 );
		//高さ
		gctrl_map_height_get(app, app.scr_hensu[299], idx);

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return	0;
		//ストップ
		gctrl_map_stop_get(app, app.scr_hensu[299], idx);
		//ワープ
		gctrl_map_worp_get(app, app.scr_hensu[299], idx);
		app.map_scroll_hosei_flg = 1;
		// Moves scr_flg[60] into scr_flg[59] and clears 60, so the continue check above must come
		// before this.
		if (app.scr_flg[60] == 0)
		{
			app.scr_flg[59] = 0;
		}
		else
		{
			app.scr_flg[59] = 1;
			app.scr_flg[60] = 0;
		}
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return	0;
		app.scr_btl_field = -1;

		__setColor(app, 0);
		_fillRect(0, 0, 960, 640);

		map_name_chk(app, app.scr_hensu[260]);

		//エフェクト２回目分
		if (app.scr_flg[KEY_DIR_ANA_ALL4] >= 2)
		{
			efe_set(app, 11, 4, 480, 320, 0);
			app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
		}

		//屋外の場合には人数分け不可
		if ( map_escape_tbl[(int)app.scr_hensu[260]][0] != 9999 )
		{
			// Any first entry other than 9999 in the map's escape row clears scr_hensu[268].
			app.scr_hensu[268] = 0;
		}
		app.niku_reset_cancel_flg = 0;
		btl_wait_jyoken_reset(app);
		//連戦ワーク初期化
		btl_eve_work_init(app);
		//フィールドコックワーク初期化
		cock_half_wait_init(app);
		//上に情報欄のあるマップかどうか
		map_top_obj_init(app);

		// Phase 0 tells the caller the load has finished.
		coroutine_pha = 0;
		
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	
	public IEnumerator coroutine_data_download(GameLib app)
	{
		string url = "https://downloads.example/apk_files/AD00730000/";
		string path;
		// storage_mode 1 writes to sdcard_path; any other value writes to mem_path.
		if(storage_mode == 1)
		{
			path = sdcard_path;
		}
		else
		{
			path = mem_path;
		}
		
		//まずバージョンファイルを落とす
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_tbl[data_download_idx]);
		// The name is dl_fname plus the table entry as two digits. An entry of 3 gives dl_fname +
		// "03_hs.bin", and the main file uses the extension listed for that entry.
		WWW www = new WWW(url+fname);
		yield return www;
		if(www.error == null){
			down_file_write(path + fname, www.bytes);
			// The main file is fetched only when down_file_write has just stored the hash file and
			// set the flag to 1. The flag is then held at 0 while the main file loads.
			if(data_download_end_flg == 1){
				data_download_end_flg = 0;
				//ファイルはダウンロードが重いので適当な回数で進捗度を出す
				fname = string.Format("{0}{1, 2:d2}.{2}", dl_fname, data_download_tbl[data_download_idx], download_file_ext_tbl[data_download_tbl[data_download_idx]]);

				www.Dispose();
				www = new WWW(url+fname);
				// Progress is copied as 0 to 100 every frame until the request finishes.
				while(!www.isDone)
				{
					if(www.error == null){
						data_download_progress_add = (short)(www.progress * 100);
					}
					yield return 0;
				}
				//最後にもう一度
				if(www.error == null){
					data_download_progress_add = (short)(www.progress * 100);
				}
				
				yield return www;
				if(www.error == null)
				{
					// 100 is shown for one frame before the write, which sets the flag to 1 or 3.
					data_download_progress_add = 100;
					yield return 0;
					down_file_write(path + fname, www.bytes);
				}
				else
				{
					// A failed main fetch reports 2 and clears progress.
					data_download_end_flg = 2;
					data_download_progress_add = 0;
				}
			}else{
				// Reached when the hash file could not be written. down_file_write has already set
				// 3.
				data_download_end_flg = 3;
				data_download_progress_add = 0;
			}
		}else{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
		}
		www.Dispose();
		www = null;
	}

	public IEnumerator coroutine_data_chk(GameLib app)
	{
		string url = "https://downloads.example/apk_files/AD00730000/";
		//まずバージョンファイルを落とす
		string fname = string.Format("{0}{1, 2:d2}_hs.bin", dl_fname, data_download_idx);
		// Unlike coroutine_data_download, the number comes from data_download_idx directly and not
		// through data_download_tbl.
		WWW www = new WWW(url+fname);
		while(!www.isDone)
		{
			if(www.error == null){
				data_download_progress_add = (short)(www.progress * 100);
			}
			yield return 0;
		}
		//最後にもう一度
		if(www.error == null){
			data_download_progress_add = (short)(www.progress * 100);
		}

		yield return www;
		if(www.error == null)
		{
			data_download_progress_add = 100;
			yield return 0;

			string path;
			if(storage_mode == 1)
			{
				path = sdcard_path;
			}
			else
			{
				path = mem_path;
			}
			// Only a body of exactly KEY_DIR_4 bytes is accepted. Any other length reports 2.
			if(www.bytes.Length == KEY_DIR_4)
			{
				ver_file_write(path + fname, www.bytes);
			}
			else
			{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
			}
		}
		else
		{
			data_download_end_flg = 2;
			data_download_progress_add = 0;
		}
		www.Dispose();
		www = null;
	}
	
	/// <summary>
	/// Sets 1 after a successful write. Any exception from File.WriteAllBytes sets 3.
	/// </summary>
	private void down_file_write(string path, byte[] data)
	{
		try
		{
			File.WriteAllBytes(path, data);
			data_download_end_flg = 1;
		}
		catch(System.Exception)
		{
			data_download_end_flg = 3;
		}
	}
	
	/// <summary>
	/// Rewrites the stored version file only when its bytes or length differ from data. For
	/// example, an identical file is left alone and still reports 1.
	/// </summary>
	private void ver_file_write(string path, byte[] data)
	{
		byte[] org_file = null;
		try
		{
			org_file = File.ReadAllBytes(path);
			int i;
			for(i = 0; i < org_file.Length; i++)
			{
				// Reads of data stop at KEY_DIR_4 bytes. An old file longer than that counts as
				// different, and 9999 marks a mismatch.
				if(i >= KEY_DIR_4 || org_file[i] != data[i])
				{
					i = 9999;
					break;
				}
			}
			if(org_file.Length != data.Length)
			{
				i = 9999;
			}
			// Set before any write. If the write then throws, the catch below sees org_file set
			// and changes the flag to 3.
			data_download_end_flg = 1;
			if(i == 9999)
			{
				File.WriteAllBytes(path, data);
			}
		}
		catch(System.Exception)
		{
			// A null org_file means the old file could not be read, for example because it does
			// not exist, so the file is written fresh.
			if(org_file == null){
				try
				{
				File.WriteAllBytes(path, data);
				data_download_end_flg = 1;
				}
				catch(System.Exception)
				{
					data_download_end_flg = 3;
				}
			}else
			{
				data_download_end_flg = 3;
			}
		}
	}

	/// <summary>
	/// True only when both files exist and the first 16 bytes of fname_hs equal the MD5 of fname. A
	/// hash file shorter than 16 bytes throws inside the try and gives false; bytes past 16 are not
	/// read.
	/// </summary>
	private bool chk_md5(string fname, string fname_hs){
		bool md5_chk_result = false;
		if(File.Exists(fname) && File.Exists(fname_hs))
		{
			try
			{
			int i;
			byte[] org_file = File.ReadAllBytes(fname);
			byte[] org_file_hs = File.ReadAllBytes(fname_hs);
			
			MD5CryptoServiceProvider hasher = new MD5CryptoServiceProvider();
			byte[] hashDataA = hasher.ComputeHash(org_file);

			md5_chk_result = true;
			for(i = 0; i < hashDataA.Length; i++)
			{
				if(org_file_hs[i] != hashDataA[i])
				{
					md5_chk_result = false;
					break;
				}
			}
			
			}catch(System.Exception){
				md5_chk_result = false;
			}
		}
		return md5_chk_result;
	}

	private int get_all_data_download_max()
	{
		int max = data_download_max;
		
		return max;
	}
	private int get_all_data_download_idx(int mode)
	{
		int idx = data_download_idx;
		
		return idx;
	}
	
	/// <summary>
	/// Of the KEY_DIR_6 entries, only entry 0 acts. When kakin_hensu[2] is set but item 433 is not
	/// held, the item is granted again.
	/// </summary>
	private void get_kakin_event_flg(GameLib app)
	{
		for (int i = 0; i < KEY_DIR_6; i++)
		{
			sbyte mode = (sbyte)((app.kakin_hensu[2 + i] >> 8) & 0xFF);
			sbyte bit = (sbyte)(app.kakin_hensu[2 + i] & 0xFF);
			//わからなくなるのを防ぐ為 開封のみわからなくなった場合だけ再処理
			if (i == 0 && app.kakin_hensu[2 + i] != 0 && get_have_item_num(app, 433, 0) == 0)
			{
				item_chk(app, 433, 1);
			}
		}
		return;
	}

	/// <summary>
	/// The mirror of get_kakin_event_flg: holding item 433 sets kakin_hensu[2] to 1. The array is
	/// saved to slot 6 only when sav_flg is 0.
	/// </summary>
	private void set_kakin_event_flg(GameLib app, int sav_flg)
	{
		for (int i = 0; i < KEY_DIR_6; i++)
		{
			if (i == 0 && get_have_item_num(app, 433, 0) > 0)
			{
				app.kakin_hensu[2 + i] = 1;
			}
		}
		if (sav_flg == 0)
		{
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
		}
	}

	/// <summary>
	/// Phase KEY_DIR_1 also frees the title images and the map and character layers that
	/// map_img_set loads in that phase.
	/// </summary>
	public void map_img_free(GameLib app)
	{
		image_delete(app, KEY_DIR_27);
		image_delete(app, KEY_DIR_SHARP);
		image_delete(app, KEY_DIR_SC_UP);
		image_delete(app, 59);
		
		if (app.gamPha == KEY_DIR_1)
		{
			app_image_delate(app);
		}
		image_delete(app, KEY_DIR_23);
		image_delete(app, KEY_DIR_24);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		image_delete(app, KEY_DIR_MAX);
		
		if (app.gamPha == KEY_DIR_1)
		{
			image_delete(app, 0);
			image_delete(app, KEY_DIR_0);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
		}

		//マップフォント削除
		Resources.UnloadAsset(tex_font_res);
		// Clears the texture slot that map_img_set fills from this font, so it is not used after
		// the unload.
		tex_font_res	= null;
		TextureTable[ 199 ]	= null;
		app.reset_cnt = 0;

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Runs the load step selected by map_img_set_cnt and returns 1 when a step matched.
	/// </summary>
	public int map_img_set(GameLib app)
	{
		int bol_ret = 0;
		
		if (map_img_set_cnt == Def.IMG_MAP_SET_FONT)
		{
			//マップフォント
			tex_font_res	= Resources.Load( "font/ume-pgc5" ) as Font;
			TextureTable[ 199 ]	= tex_font_res.material.mainTexture as Texture2D;
			bol_ret = 1;
		}
		else if (map_img_set_cnt == Def.IMG_MAP_SET_JYOU)
		{
			//共通パレット
			image_ptn_set_name_pngE(app, "set", 59, sys00_ptn, 130, KEY_DIR_4, KEY_ALL_WORK_IDX);
			if (japan)
			{
				image_ptn_set_name_png(app, "set", KEY_DIR_SC_UP, sys01_ptn, 0, KEY_DIR_5, KEY_ALL_WORK_IDX);
			}
			else
			{
				image_ptn_set_name_png(app, "eset", KEY_DIR_SC_UP, e_sys01_ptn, 0, KEY_DIR_5, KEY_ALL_WORK_IDX);
			}
			image_ptn_set_name_png(app, "set", KEY_DIR_SHARP, sys03_ptn, 435, KEY_DIR_23, KEY_ALL_WORK_IDX);
			//共通パレット１
			image_ptn_set_name_png(app, "set1", KEY_DIR_27, null, -1, KEY_DIR_15, KEY_ALL_WORK_IDX);
			if (app.gamPha == KEY_DIR_1)
			{
				//マップタイトル用（上下画面外）
				app_image_load();
			}
			//メニューバック
			menu_bup_img_set(app);
			bol_ret = 1;
		}
		else if (map_img_set_cnt == Def.IMG_MAP_SET_HIJYOU)
		{
			if (app.gamPha == KEY_DIR_1)
			{
				//マップと画面セット
				map_chr_img_set(app, app.scr_hensu[299]);
				if (world_map_chk(app.scr_hensu[299]) == 0)
				{
					char_font_set(app, KEY_DIR_20);
				}
				else
				{
					char_font_set(app, USER_KEY_BUTTON_MAX);
				}

				gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
			}
			bol_ret = 1;
		}

		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

		// An unmatched step value still returns 1 on the 10th call in a row. For example, nine
		// zeros are followed by 1, and the count restarts.
		if (bol_ret == 0){
			app.reset_cnt++;
			if(app.reset_cnt >= 10){
				app.reset_cnt = 0;
				bol_ret = 1;
			}
		}else{
			app.reset_cnt = 0;
		}

		return bol_ret;
	}
	
	/// <summary>
	/// Reports 1 for any size.
	/// </summary>
	private int check_free_size(GameLib app, int size)
	{
		int ret = 1;

		return ret;
	}
	
	private void clip_display(GameLib app, int x, int y, int wh, int ht)
	{
		return;
	}
	private void reset_clip_display(GameLib app)
	{
		return;
	}
	
	private int file_free_size(GameLib app)
	{
		int ret = 1;

		return ret;
		
	}
	
	private void _paint_err(GameLib app)
	{
		return;
	}


	/// <summary>
	/// A _selNum of -1 makes the next icade_config_ctrl call take the first-entry path.
	/// </summary>
	private void icade_config_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selOption = 0;
		shared_data._selNum = -1;
		icade_active = true;
	}
	/// <summary>
	/// Draws the three-row iCade option screen and turns a cursor change into a saved setting.
	/// Soft1 leaves the screen.
	/// </summary>
	private void icade_config_ctrl(GameLib app)
	{
		int i;
		
		shared_data.key_spr_not_draw = 0;
		
		__setColor(app, 0xFFFFFF);
		if(japan){
			drawString_sub(app, "iCade 設定", screen_width /2, KEY_DIR_12, 1);
		}else{
			drawString_sub(app, "iCade Setting", screen_width /2, KEY_DIR_12, 1);
		}
		
		int ofs_x = 176;
		int ofs_y = 80;
		int wnd_w = 608;
		int wnd_h = 240;
		window_draw(app, ofs_x, ofs_y, wnd_w, wnd_h, 8);
		
		if(shared_data.menu_select_flg != 0)
		{
			shared_data.menu_select_flg = 0;
		}
		
		int modify_mode = 0;
		// First entry: the cursor starts from selOption, with modify_mode 1 to place it on the
		// saved choice.
		if (shared_data._selNum == -1)
		{
			shared_data._selNum = app.selOption;
			modify_mode = 1;
			
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}
		
		// On later calls, a _selNum that differs from selOption after icade_opt_chk is a new
		// choice, with modify_mode 2.
		if (modify_mode == 0)
		{
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx, icade_opt_typ_tbl);
			if (app.selOption != shared_data._selNum)
			{
				modify_mode = 2;
				snd_req_sub(app, KEY_DIR_9, 1);
			}
		}
		app.selOption = shared_data._selNum;

		
		int bseidx = 101;
		
		selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
		if (modify_mode != 0)
		{
			int modify_type = icade_opt_typ_tbl[app.selOptIdx];
			// For type 0 rows, the saved value is added to the row's first index. For example, ON
			// (1) stored in a row starting at index 2 puts the cursor on box 3.
			if (modify_mode == 1)
			{
				switch (modify_type)
				{
				case 0: 
					app.selOption += app.sys_save[bseidx + app.selOpt];break;
				case 1: 
					break;
				}
				shared_data._selNum = app.selOption;
				
				selOpt_selOptNum_set(app, app.selOption, bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
			}
			else
			{
				//その他
				switch (modify_type)
				{
				case 0: 
					// The chosen box number becomes the setting, and all of sys_save is saved.
					app.sys_save[bseidx + app.selOpt] = (sbyte)app.selOptNum;break;
				case 1: 
					break;
				}
				//保存
				data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			
			check_dem_key_csr_pos_set(shared_data._selNum, -1);
		}

		int num = 0;
		int dem_num = 0;
		
		ofs_x = 208;
		ofs_y = 112;
		wnd_h = 60;
		int tCnt;
		int alias;
		int col_par;
		int gray;
		int x = 0, y = 0, w = 0, h = 0;
		int v;
		// Rows start at y 112 and step by 60. v is the row's current sys_save value.
		for(i = 0; i < 3; i++)
		{
			v = app.sys_save[(int)icade_opt_syssave_idx[i]];
			__setColor(app, 0xFCFF00);
			if(japan){
				drawString(icade_opt_str[i], ofs_x, ofs_y, -1, 1);
			}else{
				drawString(e_icade_opt_str[i], ofs_x, ofs_y, -1, 1);
			}
			//最大値まで
			for (tCnt = 0; tCnt < icade_opt_idx_cnt[i]; tCnt++)
			{
				col_par = 100;
				switch (icade_opt_typ_tbl[i])
				{
				case 0: 
					// The OFF and ON boxes are 100 wide at x 508 and 636 for ofs_x 208, and the
					// text sits at the box centre.
					x = ofs_x + 300 + 128 * tCnt;
					y = ofs_y - KEY_DIR_4;
					w = 100;
					h = 60;
					alias = x + w / 2;
					dem_num = 11;
					__setColor(app, 0xFFFFFF);
					if (check_dim_key_csr_x == tCnt && check_dim_key_csr_y == i)
					{
						col_par = icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					gray = 0;
					// The box that does not match v is drawn grey, so the current setting stands
					// out.
					if (tCnt == 0)
					{
						if (v != 0)
						{
							gray = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "OFF", alias, ofs_y, 1);
					}
					else
					{
						if (v == 0)
						{
							gray = 1;
							__setColor(app, 0x808080);
						}
						drawString_sub(app, "ON", alias, ofs_y, 1);
					}
					break;
				case 1: 
					x = ofs_x + 300;
					y = ofs_y - KEY_DIR_4;
					w = 228;
					h = 60;
					alias = x + w / 2;
					dem_num = KEY_DIR_0;
					__setColor(app, 0xFFFFFF);
					if (check_dim_key_csr_x == tCnt && check_dim_key_csr_y == i)
					{
						__setColor(app, icade_fnt_col_get());
					}
					// A type 1 row shows one 228-wide box, labelled only when v is 4 to 11 (table
					// index v - 4).
					if (v >= 4 && v <= 11)
					{
						if(japan){
							drawString_sub(app, icade_opt_btn_str[v - 4], alias, ofs_y, 1);
						}else{
							drawString_sub(app, e_icade_opt_btn_str[v - 4], alias, ofs_y, 1);
						}
					}
					break;
				}
				// Key numbers run in drawing order across all rows, matching the flat index that
				// selOpt_selOptNum_set splits.
				sys_key_req_num_tag(num, dem_num);
				sys_key_req(KEY_DIR_0 + num, x, y, w, h, 1, 1);
				num++;
			}
			ofs_y += wnd_h;
		}
		
		menu_ckpt_item_draw(app, 0, 8, KEY_DIR_6, 2, 0, 8);
		
		// On exit, icade_active follows sys_save[101].
		if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, KEY_DIR_10, 1);
			app.selOpt = app.selOption = 0;
			app.gamPha = KEY_DIR_5;
			if (app.sys_save[101] != 0)
			{
				icade_active = true;
			}
			else
			{
				icade_active = false;
			}
		}
	}
	
	/// <summary>
	/// Splits a flat option index into row and column by walking the per-row counts. For example,
	/// counts 2, 2, 1 with selOption 3 give row 1 and selOptNum 1. selOption must be below the
	/// total of the counts, because the loop has no other end.
	/// </summary>
	private void selOpt_selOptNum_set(GameLib app, int selOption, int bseidx, sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl)
	{
		int i = 0;
		int sum, cnt;
		sum = cnt = 0;
		while (true)
		{
			cnt = idx_cnt_tbl[i];
			if (selOption < sum + cnt) break;
			sum += cnt;
			i++;
		}
		// selOpt is the row's sys_save index relative to bseidx.
		int j = syssave_idx_tbl[i];
		app.selOptIdx = i;
		app.selOpt = j - bseidx;
		app.selOptNum = selOption - sum;
	}
	
	private bool isCracked()
	{
		return false;
	}

	/// <summary>
	/// Draws one 60-pixel map tile from layer KEY_DIR_ANA_ALL after an off-screen test.
	/// </summary>
	private void drawImageMap(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int pX = -screen_ofx, pY = 0;
		int pW = app.scr_put_dot_size_y;
		// When zoomed, the visible range widens by half a screen to the left and by 320 pixels
		// above and below.
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			pX = -screen_ofx - (screen_width / 2);
			pY = -320;
			pW = app.scr_put_dot_size_y + 320;
		}
		if (idx < 0 || x + szx < pX || y + szy < pY || y >= pW) return;


		int mx;
		int my;
		int mapXYokoMax;
		int j;
		int k;
		int m;
		int l1;
		
		mx = my = 0;
		mapXYokoMax = app.map_haba;
		
		j = idx;
		l1 = KEY_DIR_ANA_ALL;
		// Source position in a sheet map_haba tiles wide. idx 7 with map_haba 5 gives 120, 60.
		k = mx + j % mapXYokoMax * 60;
		m = my + j / mapXYokoMax * 60;

		// -1 marks an unloaded layer. The low 15 bits are the texture, and 0x8000 is added for
		// spr_req_font_set.
		if (shared_data.all_img[l1] != -1)
		{
			shared_data.map_write_texture = shared_data.all_img[l1] & 0x7FFF;
			spr_req_font_set(shared_data.map_write_texture | 0x8000);
			drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, k + ofsx, m + ofsy, szx, szy, 1);
		}
	}

	/// <summary>
	/// The mini map version culls without zoom widening and draws without checking the layer for
	/// -1.
	/// </summary>
	private void drawImageMapSml(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		if (idx < 0 || x + szx < -screen_ofx || y + szy < 0 || y >= app.scr_put_dot_size_y) return;
		
		int dx, dy, wx, wy, mapXYokoMax;
		int j;
		int l1;
		
		j = idx;
		dx = dy = 0;
		mapXYokoMax = app.map_haba;
		l1 = KEY_DIR_ANA_ALL;
		
		wx = dx + j % mapXYokoMax * 60;
		wy = dy + j / mapXYokoMax * 60;
		
		shared_data.map_write_texture=shared_data.all_img[ l1 ]&0x7FFF;
		spr_req_font_set( shared_data.map_write_texture|0x8000 );
		// The scaled size uses integer division, so 60 at mini_map_zoom 4 gives 15.
		drawAtPointMapBuff_WriteScale( shared_data.map_write_texture, x, y, wx + ofsx, wy + ofsy, szx, szy, szx / app.mini_map_zoom, szy / app.mini_map_zoom, 1);
	}

	/// <summary>
	/// Same culling as drawImageMap, but it draws layer KEY_DIR_ANA_ALL2 through SprReq.
	/// </summary>
	private void drawImageMapUP(GameLib app, int idx, int x, int y, int ofsx, int ofsy, int szx, int szy)
	{
		int pX = -screen_ofx, pY = 0;
		int pW = app.scr_put_dot_size_y;
		if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
		{
			pX = -screen_ofx - (screen_width / 2);
			pY = -320;
			pW = app.scr_put_dot_size_y + 320;
		}
		if (idx < 0 || x + szx < pX || y + szy < pY || y >= pW) return;
		
		int mx;
		int my;
		int mapXYokoMax;
		int j;
		int k;
		int n;
		int m1;
		
		mx = my = 0;
		mapXYokoMax = app.map_haba;
		
		j = idx;
		m1 = KEY_DIR_ANA_ALL2;
		k = mx + j % mapXYokoMax * 60;
		n = my + j / mapXYokoMax * 60;

		SprReq(shared_data.all_img[m1], x, y, k + ofsx, n + ofsy, szx, szy, 0, 0, 100, 100, 0, y, 0);
	}

	/// <summary>
	/// Uses the same zoom on both axes.
	/// </summary>
	private void draw_ptn_zoom(GameLib app, int ptn, int x, int y, int zoom)
	{
		draw_ptn_sub(app, ptn, x, y, zoom, zoom, 0);
	}
}
