/*
 * Adds battle-model and window-drawing helpers to the partial gameSystem class. The battle model
 * slots move through a release/reload cycle: btl_fbx_tex_release frees monster textures 108–113
 * and destroys model objects, then sets GSYS.btl_release_tex_flg. btl_fbx_tex_reset acts only
 * while that flag is set: it restores player slots through btl_chr_fbx_road mode 1 and reloads
 * each enemy through btl_mon_fbx_road with pos -1, then clears the flag. char_font_set loads image
 * sets selected by flag bits, and window_draw draws one of several frame styles chosen by mode
 * bits. cock_disp runs the overlay drawing for a frame in a fixed order.
 */
using System;
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns true when the object's box overlaps any of the scr_hensu[290]+1 view rectangles (the
	/// loop bound is inclusive) padded by ofs+60 on every side. Example: x=100, wh=60, px=200,
	/// ofs=0 gives 160 &gt; 140 on the left test, so that axis overlaps.
	/// </summary>
	bool chk_scr_area( GameLib app, int num, int x, int y, int ofs ){
		
		int wh = app.gchr_atr_size_x[num];
		int ht = app.gchr_atr_size_y[num];
		int sw,sh;
		int px,py;
		
		// A width of zero or less replaces both width and height with 60, whatever the height was.
		if ( wh <= 0 ){
			wh = ht = 60;
		}
		
		for( int i=0;i<=app.scr_hensu[290];i++ ){
			px = app.v2_scr_x[i];
			py = app.v2_scr_y[i];
			sw = app.v2_scr_put_dot_size_x[i];
			sh = app.v2_scr_put_dot_size_y[i];
			
			// When layer_zoom[1] isn't 1 or zoom_normal_flg is set, the rectangle grows by
			// screen_width (half on each side), 380 upward and 260 downward, and is then clamped
			// to scr_min/scr_max.
			if ( layer_zoom[1] != 1 || zoom_normal_flg != 0 ){
				px = app.v2_scr_x[i] - screen_width/2;
				py = app.v2_scr_y[i] - 380;
				sw = app.v2_scr_put_dot_size_x[i] + screen_width;
				sh = app.v2_scr_put_dot_size_y[i] + 640;
				if ( px < app.scr_min_x ){
					px = app.scr_min_x;
				}
				if ( py < app.scr_min_y ){
					py = app.scr_min_y;
				}
				// Width and height are trimmed against the already clamped origin, so the left and
				// top clamps have to run first.
				if ( px+sw > app.scr_max_x ){
					sw = app.scr_max_x-px;
				}
				if ( py+sh > app.scr_max_y ){
					sh = app.scr_max_y-py;
				}
			}
			if ( ( x+wh > px-ofs-60 && x < px+ofs+sw+60 && 
				   y+ht > py-ofs-60 && y < py+ofs+sh+60 ) ){
				return true;
			}
		}
		// The main scroll rectangle is tested only after every view rectangle has failed, and only
		// while scr_flg[KEY_DIR_1] is nonzero.
		if ( app.scr_flg[ KEY_DIR_1 ] != 0 && ( x+wh > app.scr_x-ofs-60 && x < app.scr_x+ofs+app.scr_put_dot_size_x+60 && 
			   y+ht > app.scr_y-ofs-60 && y < app.scr_y+ofs+app.scr_put_dot_size_y+60 ) ){
			return true;
		}
		return false;
	}
	
	void chr_ani_chg_chk( GameLib app ){
	}
	
	/// <summary>
	/// Stops the named clip on the Animation component of the object in cobj_data_obj[obj_idx].
	/// </summary>
	void obj_ani_end_set(	GameLib	app,
							int		obj_idx,
							string	ani_name )
	{
		GSYS.cobj_data_obj[obj_idx].animation.Stop( ani_name );
	}
	
	/// <summary>
	/// Places player model scr_hensu[269+idx] from row idx of btl_chr_pos_dat: columns 0–2 give the
	/// position (z shifted by ofsz) and 3–5 the rotation. The same position is kept in
	/// btl_chr_def_trans. The rotation is applied only when mode is 0, and the scale comes last.
	/// </summary>
	void btl_chr_pos_reset(	GameLib	app, int idx, int mode, float ofsz, float sx, float sy, float sz ){
		M_postTranslate2( 0+app.scr_hensu[269+idx], app.btl_chr_pos_dat[idx,0], app.btl_chr_pos_dat[idx,1], app.btl_chr_pos_dat[idx,2]+ofsz );
		app.btl_chr_def_trans[idx] = new Vector3( app.btl_chr_pos_dat[idx,0], app.btl_chr_pos_dat[idx,1], app.btl_chr_pos_dat[idx,2]+ofsz );
		if ( mode == 0 ){
			M_postRotate2( 0+app.scr_hensu[269+idx], app.btl_chr_pos_dat[idx,3], app.btl_chr_pos_dat[idx,4], app.btl_chr_pos_dat[idx,5] );
		}
		M_postScale( 0+app.scr_hensu[269+idx], sx, sy, sz );
	}




/// <summary>
/// Does nothing outside battle. Textures 108–113 match the 108+no slots that btl_mon_fbx_road
/// fills, and objects KEY_DIR_SC_UP..49 are destroyed and their name slots reset.
/// </summary>
public void btl_fbx_tex_release( GameLib app ){
	if ( GSYS.game_btl_flg ){
		for( int i=108;i<114;i++ ){
			if ( TextureTable[i] != null ){
				Resources.UnloadAsset(TextureTable[i]);
				TextureTable[i] = null;
			}
		}
		for( int i=KEY_DIR_SC_UP; i<=49; i++ ){
			if ( GSYS.gobj3d_tbl[i] != null ){
				GSYS.gobj3d_tbl[i] = null;
			}
			if ( GSYS.cobj_data_obj[i] != null ){
				GameObject.Destroy( GSYS.cobj_data_obj[i]);
				GSYS.cobj_data_obj[i] = null;
			}
			GSYS.keep_read_fbx_name[i] = "\0";
		}
		keep_read_tex_name_reset();
		image_delete( app, KEY_DIR_20 );
		// Setting btl_release_tex_flg is what lets btl_fbx_tex_reset reload everything later;
		// clearing btl_release_tex_flg2 changes the load_flg that btl_mon_fbx_road computes.
		GSYS.btl_release_tex_flg = true;
		GSYS.btl_release_tex_flg2 = false;
		GSYS.emy_tex_png_flg = false;
		// UnloadUnusedAssets frees assets whose references were nulled above. The second Collect
		// reclaims objects whose finalizers ran during WaitForPendingFinalizers.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	    System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}
}


/// <summary>
/// Runs only after a release. Player slots are restored before the enemies, and the flag is cleared
/// only once the battle map texture is set again.
/// </summary>
public void btl_fbx_tex_reset( GameLib app ){
	if ( GSYS.btl_release_tex_flg ){
		System.GC.Collect();
	    System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		// Mode 1 reads no player model files; it reapplies the stored colour and alpha, or resets
		// rotation on a retry.
		btl_chr_fbx_road( app, 1 );
		for( int i=0;i<app.btl_ply_max;i++ ){
			g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0 ); 
		}
		// Enemy entries start at btl_ply_max, so enemy slot number no is i-btl_ply_max. Passing
		// pos -1 sets load_flg to 1 and skips both the model read and the placement.
		for( int i=app.btl_ply_max;i<app.btl_chr_max;i++ ){
			btl_mon_fbx_road( app, app.btl_chr_img_no[i], app.btl_chr_col_no[i], i-app.btl_ply_max,-1 );
			// The shadow is reloaded into KEY_DIR_SC_UP+no and parented to monster object 8+no,
			// except when btl_chr_size is 7.
			if ( app.btl_chr_size[i] != 7 ){
				GSYS.fbx_data_read( KEY_DIR_SC_UP+(i-app.btl_ply_max), "cha/shadow" );
				GSYS.obj_parent_set( 8+(i-app.btl_ply_max), KEY_DIR_SC_UP+(i-app.btl_ply_max), "shadow" );
			}
			g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 0 ); 
		}
		btl_map_png_set( app, app.keep_btl_field );
		GSYS.btl_release_tex_flg = false;
		btl_cam_alpha_tra_reset( app, 1 );
	}
}


/// <summary>
/// Handles player slots 0–5 and skips a slot whose scr_hensu[269+i] is -1. That value k is both the
/// object index and the file number: k=3 reads "cha/cha03" into object 3 and a shadow into
/// KEY_DIR_24+3.
/// </summary>
void btl_chr_fbx_road( GameLib app, int mode ){
	for( int i=0;i<6;i++ ){
		if ( app.scr_hensu[269+i] != -1 ){
			short k = app.scr_hensu[269+i];
			int idx;
			int fs = k;
			{
			idx = k;
				if ( app.btl_retry_flg == 0 ){
					if ( mode == 0 ){
						GSYS.fbx_data_read( 0+idx, "cha/cha0"+fs );
					}
					if ( mode == 0 ){
						GSYS.fbx_data_read( KEY_DIR_24+idx, "cha/shadow" );
					}
					if ( mode == 0 ){
						GSYS.obj_parent_set( 0+idx, KEY_DIR_24+idx, "shadow" );
					}
				}else{
					GSYS.cobj_data_obj[0+idx].transform.rotation = Quaternion.identity;
				}
				if ( mode == 0 ){
					// Both branches pass the same arguments, so slot 5 is placed like slots 0–4 at
					// scale 1.5.
					if ( i < 5 ){
						btl_chr_pos_reset( app, i, 0,  0f, 1.5f, 1.5f, 1.5f );
					}else{
						btl_chr_pos_reset( app, i, 0,  0f, 1.5f, 1.5f, 1.5f );
					}
				}
				
				// Mode 0 sets opaque white with type 6 and alpha 1. Any other mode reapplies the
				// saved btl_chr_col and btl_chr_alpha_now with type 2.
				if ( mode == 0 ){
					g3d_col_set_chr( app, i, 1f, 1f, 1f, 1f, 6 ); 
					app.btl_chr_alpha_now[i] = 1;
					if ( app.btl_retry_flg != 0 ){
						cobj_ani_type[0+idx] = 0;
					}
		
				}else{
					g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 2 ); 
				}
			}
		}
	}
}

/// <summary>
/// Handles one player slot, idx, the same way as btl_chr_fbx_road. Here the retry rotation reset
/// checks for null, and mode 0 sets only the alpha, without a colour call.
/// </summary>
void btl_chr_fbx_road_idx( GameLib	app,int mode, int idx ){
	int i = idx;
		if ( app.scr_hensu[269+i] != -1 ){
			short k = app.scr_hensu[269+i];
			int fs = k;
			{
				int fbx_idx = k;
				if ( app.btl_retry_flg == 0 ){
					if ( mode == 0 ){
						GSYS.fbx_data_read( 0+fbx_idx, "cha/cha0"+fs );
					}
					if ( mode == 0 ){
						GSYS.fbx_data_read( KEY_DIR_24+fbx_idx, "cha/shadow" );
					}
					if ( mode == 0 ){
						GSYS.obj_parent_set( 0+fbx_idx, KEY_DIR_24+fbx_idx, "shadow" );
					}
				}else if ( GSYS.cobj_data_obj[0+fbx_idx] != null ){
					GSYS.cobj_data_obj[0+fbx_idx].transform.rotation = Quaternion.identity;
				}
				if ( mode == 0 ){
					if ( i < 5 ){
						btl_chr_pos_reset( app, i, 0,  0f, 1.5f, 1.5f, 1.5f );
					}else{
						btl_chr_pos_reset( app, i, 0,  0f, 1.5f, 1.5f, 1.5f );
					}
				}
					
				if ( mode == 0 ){
					app.btl_chr_alpha_now[i] = 1;
					if ( app.btl_retry_flg != 0 ){
						cobj_ani_type[0+fbx_idx] = 0;
					}
		
				}else{
					g3d_col_set_chr( app, i, app.btl_chr_col[i,0], app.btl_chr_col[i,1], app.btl_chr_col[i,2], app.btl_chr_alpha_now[i], 2 ); 
				}
			}
		}
		// Set on every call, even when the slot was -1 and nothing was loaded.
		GSYS.res_unload_req_flg = 1;
}


/// <summary>
/// Monster slot no uses object 8+no and texture slot 108+no. load_flg is 1 when pos is -1 or
/// btl_release_tex_flg2 is set.
/// </summary>
void btl_mon_fbx_road( GameLib app,int img_no, int col, int no, int pos ){
	int	load_flg = 0;
		if ( pos == -1 || GSYS.btl_release_tex_flg2 ){
			load_flg = 1;
		}
		if ( app.btl_retry_flg == 0 ){
			// img_no below 23 names "mon/monNN", otherwise "mon/bossNN" with img_no-23. Example:
			// img_no 25 with col 1 gives model "mon/boss02" and texture "mon/boss02p1".
			if ( img_no < 23 ){
				if ( pos != -1 ){
					GSYS.fbx_data_read( 8+no, "mon/mon"+string.Format("{0:D2}", img_no) );
				}
					makeTexture_png_sub( 8+no, 108+no, "mon/mon"+string.Format("{0:D2}", img_no)+"p"+col,0,1 , load_flg );
			}else{
				if ( pos != -1 ){
					GSYS.fbx_data_read( 8+no, "mon/boss"+string.Format("{0:D2}", img_no-23) );
				}
					makeTexture_png_sub( 8+no, 108+no, "mon/boss"+string.Format("{0:D2}", img_no-23)+"p"+col,0,1 , load_flg );
			}
		}else{
			GSYS.cobj_data_obj[8+no].transform.rotation = Quaternion.identity;
		}
		// Only a pos of 0 or more places the monster. It starts the animation at a random frame
		// 0–29, then applies position, rotation (emy_pos_get components 0–5) and the scale row of
		// entry no+btl_ply_max.
		if ( pos >= 0 ){
			M_animate2_sub( 8+no, (int)(NextRandom(app)%30),true );
			cobj_ani_type[8+no] = 0;
			M_postTranslate2( 8+no, emy_pos_get( app, no+app.btl_ply_max,pos,0 ), emy_pos_get( app, no+app.btl_ply_max,pos,1 ), emy_pos_get( app, no+app.btl_ply_max,pos,2 ) );
			app.btl_chr_def_trans[no+app.btl_ply_max] = new Vector3( emy_pos_get( app, no+app.btl_ply_max,pos,0 ), emy_pos_get( app, no+app.btl_ply_max,pos,1 ), emy_pos_get( app, no+app.btl_ply_max,pos,2 ) );
			M_postRotate2( 8+no, emy_pos_get( app, no+app.btl_ply_max,pos,3 ), emy_pos_get( app, no+app.btl_ply_max,pos,4 ), emy_pos_get( app, no+app.btl_ply_max,pos,5 ) );
			M_postScale( 8+no, app.btl_chr_scale[no+app.btl_ply_max,0], app.btl_chr_scale[no+app.btl_ply_max,1], app.btl_chr_scale[no+app.btl_ply_max,2] ); 
		}

}



/// <summary>
/// Returns the current playback time of the named clip on object obj_idx.
/// </summary>
float obj_ani_time_get( int obj_idx,string ani_name){
	AnimationState  state2 = GSYS.cobj_data_obj[obj_idx].animation[ani_name];
	return state2.time;
}


	void btl_chr_ani_ctrl( GameLib app, int cha ){
	}

	void btl_atk_snd_flg_set( GameLib app, int idx ){
	}


	/// <summary>
	/// Maps up_no 0–5 to fixed stat_add_set arguments, for example 3 passes (0, 2, 1). Any other
	/// value changes nothing.
	/// </summary>
	void bonus_status_up( GameLib app, int up_no, int idx ){
		switch( up_no ){
		case 0:
				stat_add_set( app, idx, 2, 1, 1 );
				break;
			case 1:
				stat_add_set( app, idx, 3, 1, 1 );
				break;
			case 2:
				stat_add_set( app, idx, 5, 1, 1 );
				break;
			case 3:
				stat_add_set( app, idx, 0, 2, 1 );
				break;
			case 4:
				stat_add_set( app, idx, 4, 1, 1 );
				break;
			case 5:
				stat_add_set( app, idx, 1, 2, 1 );
				break;
		}
	}


	/// <summary>
	/// Flag bits are handled in the order 1, 16, 2, 32, 64, and several can be combined in one
	/// call.
	/// </summary>
	void char_font_set( GameLib	app, int flg ){
		if ( ( flg & 1 ) != 0 ){
				image_ptn_set_name_png( app, "set1", 39, null, -1, 27, KEY_ALL_WORK_IDX );
				image_ptn_set_name_pngE( app, "set", 59, sys00_ptn, 130,  16, KEY_ALL_WORK_IDX );
				// The japan flag picks set "set" with sys01_ptn or "eset" with e_sys01_ptn for the
				// same slot.
				if ( japan ){
					image_ptn_set_name_png( app, "set", KEY_DIR_SC_UP, sys01_ptn, 0,  17, KEY_ALL_WORK_IDX );
				}else{
					image_ptn_set_name_png( app, "eset", KEY_DIR_SC_UP, e_sys01_ptn, 0,  17, KEY_ALL_WORK_IDX );
				}
				image_ptn_set_name_png( app, "set", 48, sys03_ptn, 435,  35, KEY_ALL_WORK_IDX );
				
				// Rounds up to whole 60-pixel cells: a 960-wide screen gives (960+59)/60 = 16, and
				// a 640-high screen gives 699/60 = 11.
				app.map_put_size_x = (short)( ( screen_width+59 )/60 );
				app.map_put_size_y = (short)( ( screen_height+59 )/60 );
				app.map_cel_size = 60;
				app.map_cel_line_x = (short)( ( screen_width+59 )/60 );
				
				mov_yuka_chk_init( app );
				app_image_load();

				menu_bup_img_set( app );
		}
		if ( ( flg & 16 ) != 0 ){
			shared_data.cut_cen_idx = 0;
			// cut_cen_data_flg stays true only while the single player model in ply_fbx_load_idx
			// is loaded.
			app.cut_cen_data_flg = true;
			btl_chr_fbx_road_idx( app, 0 ,app.ply_fbx_load_idx );
			app.cut_cen_data_flg = false;
		}
		if ( ( flg & 2 ) != 0 ){
			// Copies the first entry of each chr_ptn_idx_tbl row from row 1 on; entry 1 is then
			// overwritten with 50.
			for( int i=1, j=chr_ptn_idx_tbl.Length; i<j; i++ ){
				app.image_ptn[i] = chr_ptn_idx_tbl[i][0];
			}
			
			app.image_ptn[1] = 50;
		}
		if ( ( flg & 32 ) != 0 ){
				image_ptn_set_name_png( app, "set1", 11, null, -1, 22, KEY_ALL_WORK_IDX );
				image_ptn_set_name_png( app, "set1", 49, kumo01_ptn, 446, 25, KEY_ALL_WORK_IDX );
				if ( app.map_op_del_flg ){
					image_ptn_set_name_png( app, "set1", 39, null, -1, 27, KEY_ALL_WORK_IDX );
					menu_bup_img_reset( app );
					app_image_load();
				}
		}
		if ( ( flg & 64 ) != 0 ){
				image_ptn_set_name_png( app, "set1", 11, null, -1, 20, KEY_ALL_WORK_IDX );
				// scr_hensu[299] is used as a 1-based row index. An area type of 2 or 3 selects
				// kumo02_ptn, and any other type selects kumo00_ptn.
				if ( top_obj_make_area_tbl[app.scr_hensu[299]-1][0] == 2 || top_obj_make_area_tbl[app.scr_hensu[299]-1][0] == 3 ){
					image_ptn_set_name_png( app, "set1", 49, kumo02_ptn, 449, 28, KEY_ALL_WORK_IDX );
				}else{
					image_ptn_set_name_png( app, "set1", 49, kumo00_ptn, 446, 24, KEY_ALL_WORK_IDX );
				}
				if ( app.map_op_del_flg ){
					image_ptn_set_name_png( app, "set1", 39, null, -1, 27, KEY_ALL_WORK_IDX );
					menu_bup_img_reset( app );
					app_image_load();
				}
		}
	}

	/// <summary>
	/// Draws a light outer border 2 pixels thick with a black border just inside it. The horizontal
	/// strips start at KEY_DIR_0+x and are wh-24 long. The current colour is left at 0 afterwards.
	/// </summary>
	void window_waku_draw( GameLib	app, int		x, int		y, int		wh, int		ht, int		mode ){
		__setColor( app, 0xE8DAAB );
		_fillRect( x  , y  , 2, ht );
		_fillRect( x+wh-2, y  , 2, ht );
		_fillRect( KEY_DIR_0+x, y  , wh-24, 2 );
		_fillRect( KEY_DIR_0+x, y+ht-4, wh-24, 2 );
		__setColor( app, 0 );
		_fillRect( x+2, y  , 2, ht );
		_fillRect( x+wh-4, y  , 2, ht );
		_fillRect( KEY_DIR_0+x, y+2, wh-24, 2 );
		_fillRect( KEY_DIR_0+x, y+ht-2, wh-24, 2 );
	}



	void window_draw(	GameLib	app,
						int		x,
					    int		y,
					    int		wh,
						int		ht,
						int		mode )
	{
		int i,j,k,w,h;
		// a is a brightness percentage, 100 by default.
		int a = 100;

		if ( ( mode & 0x100000 ) != 0 ){
			// Blinks with sysTim: sysTim 4 gives (2&1)=0, so a is 50; sysTim 6 gives 1, so a is
			// 100.
			a = 50+( ( app.sysTim/2 ) & 1 )*50;
		}else if ( ( mode & 0x48000 ) != 0 ){
			a = icade_col_par_get();
		}
		
		// Bit 0x10000 overrides the value above. Together with 0x48000, a percentage p gives
		// 80*(100-p)/100, so p=25 gives 60, floored at 0; without 0x48000, a is 30.
		if ( ( mode & 0x10000 ) != 0 ){
			if ( ( mode & 0x48000 ) != 0 ){
				a = 80*( 100-( icade_col_par_get() ) )/100;
				if ( a < 0 ){
					a = 0;
				}
			}else{
				a = 30;
			}
		}
		
		int w2;
		int h2;
		int bak_col = shared_data.now_col;
		// The style groups are tested in order 1, 4, 0x2818, 0x1020, 0x1C0, 0x4600, 0x80000, and
		// only the first match is drawn.
		if ( ( mode & 1 ) != 0 ){
			ht = 41;
			fillRectRGB( x+15, y+2, wh-30, ht-4, unchecked((int)0xCC323446), 0, 1 );
			menu_line_draw( app, x+20, y, wh-40 );
			menu_line_draw( app, x+20, y+ht-4, wh-40 );
			
			draw_ptn( app, 269,  x, y );
			draw_ptn( app, 270,  x+wh-25, y );

			// ht is reused here to hold the pulse alpha for pattern 428, once the box height is no
			// longer needed.
			ht = icade_col_par_get_sub( 3 );
			draw_ptn_sub2( app, 428,  x+8, y+16, 100, 100, 0, 100, ht, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, 428,  x+wh-25+8, y+17, 100, 100, 0, 100, ht, 0, 0, 0, 0, 0, 0 );
			
			
		}else if ( ( mode & 4 ) != 0 ){
			if ( ( mode & 0x8000 ) == 0 ){
				// Each colour component is scaled by a/100 and packed into bits 0–7, 8–15 and
				// 16–23 with 0xCC on top. For a=50, 0x46 becomes 0x23.
				fillRectRGB( x+2, y+2, wh-4, ht-4, ((0x46*a/100)&0xff)|(((0x34*a/100)&0xff)<<8)|(((0x32*a/100)&0xff)<<16)|unchecked((int)0xCC000000), 0, 1 );
			}else{
				if ( ( mode & 0x20000 ) != 0 ){
					a = 100;
				}
				// Converts a size into a percentage of an 80-pixel pattern through 16.16 fixed
				// point. Adding 0xe666 before dividing rounds up fractions of about 0.1 and more.
				// Example: wh=160 gives w=131070 and w2=200.
				w = wh*65535/80;
				h= ht*65535/80;
				w2 = (w*100+0xe666)/65535;
				h2 = (h*100+0xe666)/65535;
				draw_ptn_sub2( app, 275,  x, y, w2, h2, 0, 100, a, 0, 0, 0, 0, 0, 0 );
			}
			menu_line_draw( app, x+8, y, wh-16 );
			menu_line_draw( app, x, y+ht-4, wh-8 );
			menu_line_draw_v( app, x, y+4, ht-8, 0 );
			menu_line_draw_v( app, x+wh-4, y+2, ht-6, 1 );
			
			draw_ptn( app, 433,  x+wh-10, y );
			draw_ptn( app, 362,  x, y );
			draw_ptn( app, 363,  x+wh-26, y+ht-20 );
		}else if ( ( mode & 0x2818 ) != 0 ){
			if ( ( mode & 8 ) != 0 ){
				if ( ( mode & 0x8000 ) == 0 ){
					fillRectRGB( x+2, y+2, wh-4, ht-4, ((0x2b*a/100)&0xff)|(((0x06*a/100)&0xff)<<8)|(((0x00*a/100)&0xff)<<16)|unchecked((int)0xCC000000), 0, 1 );
				}else{
					if ( ( mode & 0x20000 ) != 0 ){
						a = 100;
					}
					w = wh*65535/80;
					h= ht*65535/80;
					w2 = (w*100+0xe666)/65535;
					h2 = (h*100+0xe666)/65535;
					draw_ptn_sub2( app, 275,  x, y, w2, h2, 0, 100, a, 0, 0, 0, 0, 0, 0 );
				}
			}else if ( ( mode & 0x800 ) != 0 ){
					fillRectRGB( x+2, y+2, wh-4, ht-4, ((0x4a*a/100)&0xff)|(((0x23*a/100)&0xff)<<8)|(((0xee*a/100)&0xff)<<16)|unchecked((int)0xCC000000), 0, 1 );
			}else if ( ( mode & 0x2000 ) != 0 ){
					w = wh*65535/80;
					h= ht*65535/80;
					w2 = (w*100+0xe666)/65535;
					h2 = (h*100+0xe666)/65535;
					draw_ptn_sub2( app, 275,  x, y, w2, h2, 0, 100, a, 0, 0, 0, 0, 0, 0 );
			}else{
				fillRectGradationRGB( x+2, y+2, wh-4, ht-4,
				 0x2d5be9*a/100,
				 0x0d1079*a/100,
				 80, 80, 0 );
			}
			menu_line_draw_v( app, x, y, ht, 0 );
			menu_line_draw_v( app, x+wh-4, y, ht, 1 );
			menu_line_draw( app, x, y, wh-8 );
			menu_line_draw( app, x, y+ht-4, wh-4 );
			
			draw_ptn( app, 432,  x+wh-10, y+ht-10 );
			draw_ptn( app, 370,  x, y );
			draw_ptn( app, 371,  x, y+ht-25 );
			draw_ptn( app, 372,  x+wh-22, y );
			draw_ptn( app, 373,  x+wh-22, y+ht-25 );

		}else if ( ( mode & 0x1020 ) != 0  ){
			// Bit 0x1000 insets the stretched pattern by 4 instead of 2 on each side. The pattern
			// is 274 by default, 275 with 0x8000, or 122 with 0x40000 when neither 0x8000 nor
			// 0x10000 is set.
			if ( ( mode & 0x1000 ) == 0 ){
				h = (wh-4)*65535/80;
				h2 = (ht-4)*65535/80;
			}else{
				h = (wh-8)*65535/80;
				h2 = (ht-8)*65535/80;
			}
			w = (h*100+0xe666)/65535;
			h = (h2*100+0xe666)/65535;
			i = 274;
			if ( ( mode & 0x8000 ) != 0 ){
				i = 275;
				if ( ( mode & 0x20000 ) != 0 ){
					a = 100;
				}
			}else if ( ( mode & 0x10000 ) != 0 ){
				i = 274;
			}else if ( ( mode & 0x40000 ) != 0 ){
				i = 122;
			}

			if ( ( mode & 0x1000 ) == 0 ){
				draw_ptn_sub2( app, i,  x+2, y+2, w, h, 0, 100, a, 0, 0, 0, 0, 0, 0 );
				menu_line_draw( app, x+4, y, wh-8 );
				menu_line_draw( app, x+4, y+ht-4, wh-8 );
				menu_line_draw_v( app, x, y+6, ht-12, 0 );
				menu_line_draw_v( app, x+wh-4, y+6, ht-12, 1 );
				draw_ptn( app, 362,  x, y );
				draw_ptn( app, 363,  x+wh-26, y+ht-20 );
				draw_ptn( app, 368,  x, y+ht-9 );
				draw_ptn( app, 369,  x+wh-8, y );
			}else{
				draw_ptn_sub2( app, i,  x+4, y+4, w, h, 0, 100, a, 0, 0, 0, 0, 0, 0 );
				menu_line_draw( app, x+8, y, wh-16 );
				menu_line_draw( app, x+7, y+ht-4, wh-14 );
				menu_line_draw_v( app, x, y+9, ht-18, 0 );
				menu_line_draw_v( app, x+wh-4, y+7, ht-14, 1 );
			}
		}else if ( ( mode & 0x1C0 ) != 0 ){
			// Draws a three-piece bar: fixed-width caps at both ends and a middle piece stretched
			// over an 11-pixel base, with height scaled over 51. Example: wh=48 gives 22*65535/11,
			// so w=200.
			if ( ( mode & 0x40 ) != 0 ){
				i = 435;
				j = 436;
				k = 437;
			}else if ( ( mode & 0x80 ) != 0 ){
				i = 438;
				j = 439;
				k = 440;
			}else{
				i = 441;
				j = 442;
				k = 443;
			}
			h = (wh-26)*65535/11;
			h2 = ht*65535/51;
			w = (h*100+0xe666)/65535;
			h = (h2*100+0xe666)/65535;
			
			draw_ptn_sub2( app, i,  x, y, 100, h, 0, 100, a, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, j,  x+13, y, w, h, 0, 100, a, 0, 0, 0, 0, 0, 0 );
			draw_ptn_sub2( app, k,  x+wh-13, y, 100, h, 0, 100, a, 0, 0, 0, 0, 0, 0 );
		}else if ( ( mode & 0x4600 ) != 0 ){
			if ( ( mode & 0xC000 ) == 0 ){
				fillRectRGB( x+2, y+2, wh-4, ht-4, ((0x2b*a/100)&0xff)|(((0x06*a/100)&0xff)<<8)|(((0x00*a/100)&0xff)<<16)|unchecked((int)0xCC000000), 0, 1 );
			}else if ( ( mode & 0x4000 ) != 0 ){
				// Bit 0x4000 adds (100-a)*2 to each component and uses alpha 0x99: a=100 leaves
				// the base colour, and a=0 gives 200 in every component.
				fillRectRGB( x+2, y+2, wh-4, ht-4, ((0x2b*a/100+(100-a)*2)&0xff)|(((0x06*a/100+(100-a)*2)&0xff)<<8)|(((0x00*a/100+(100-a)*2)&0xff)<<16)|unchecked((int)0x99000000), 0, 1 );
			}else{
					w = wh*65535/80;
					h= ht*65535/80;
					w2 = (w*100+0xe666)/65535;
					h2 = (h*100+0xe666)/65535;
					draw_ptn_sub2( app, 275,  x, y, w2, h2, 0, 100, a, 0, 0, 0, 0, 0, 0 );
			}
			menu_line_draw( app, x, y, wh-8 );
			menu_line_draw( app, x, y+ht-4, wh-8 );
			menu_line_draw_v( app, x, y+2, ht-6, 0 );
			menu_line_draw_v( app, x+wh-4, y+2, ht-6, 1 );
			
			draw_ptn( app, 433,  x+wh-10, y );
			draw_ptn( app, 432,  x+wh-10, y+ht-10 );
			// Bit 0x400 leaves out the top-left corner piece.
			if ( ( mode & 0x400 ) == 0 ){
				draw_ptn( app, 370,  x, y );
			}
		}else if ( ( mode & 0x80000 ) != 0 ){
			draw_ptn_sub2( app, 444,  x, y, 100, 100, 0, 100, a, 0, 0, 0, 0, 0, 0 );
		}
		// Restores the colour saved on entry, since the fills and lines above may change it.
		__setColor( app, bak_col );
	}




void name_window_draw( GameLib	app, int		x, int		y, int		wh, int		ht ){
	name_window_draw_sub( app, x, y, wh, ht, 3 );
}



/// <summary>
/// Bit 1 draws the fill. Bit 2 draws the lines, end caps and pattern 427 with the alpha from
/// icade_col_par_get_sub(3).
/// </summary>
void name_window_draw_sub( GameLib	app, int		x, int		y, int		wh, int		ht, int		mode ){
	int a;
	int bak_col = shared_data.now_col;
	if ( ( mode & 1 ) != 0 ){
		fillRectRGB( x+12, y+2, wh-24, ht-4, unchecked((int)0xCC323446), 0, 1 );
	}
	if ( ( mode & 2 ) != 0 ){
		menu_line_draw( app, x+20, y, wh-40 );
		menu_line_draw( app, x+20, y+ht-4, wh-40 );
		
		draw_ptn( app, 267,  x, y );
		draw_ptn( app, 268,  x+wh-25, y );

		a = icade_col_par_get_sub( 3 );
		draw_ptn_sub2( app, 427,  x+7, y+19, 100, 100, 0, 100, a, 0, 0, 0, 0, 0, 0 );
		draw_ptn_sub2( app, 427,  x+wh-25+9, y+19, 100, 100, 0, 100, a, 0, 0, 0, 0, 0, 0 );
	}
	__setColor( app, bak_col );
}


/// <summary>
/// Draws a full-width message strip 175 pixels tall, with lines along its top and bottom edges.
/// </summary>
void msg_window_draw( GameLib	app, int		x, int		y, int		mode ){
	fillRectRGB( x, y, screen_width, 175, unchecked((int)0xCC00062B), 0, 1 );
	menu_line_draw( app, x, y, screen_width );
	menu_line_draw( app, x, y+175-4, screen_width );
}

	void cock_disp( GameLib app ){
		if ( app.map_rewrite_flg != 0 ) {
			app.map_rewrite_flg = 0;
		}
		
		// cock_wrt receives the previous cptDrw bits and returns a mask of bits to drop. Example:
		// a previous value 0110 with mask 0100 keeps 0010, combined with any bits cock_wrt sets.
		int bak_draw = app.cptDrw;
		app.cptDrw = 0;
		int chg_flg = cock_wrt( app, bak_draw );
		app.cptDrw |= bak_draw&(~chg_flg);
		
		// Values 1 and 5 fill black and values 3 and 6 fill white. Values 5 and 6 cover 465 rows
		// and the others 640. Any other nonzero value only sets the colour to black.
		if ( app.scr_flg[ 59] != 0 ){
			__setColor(app,0);
			if ( app.scr_flg[ 59] == 1 || app.scr_flg[ 59] == 5 ){
				if ( app.scr_flg[ 59] == 5 ){
					_fillRect(0,0,960,465);
				}else{
					_fillRect(0,0,960,640);
				}
			}else if ( app.scr_flg[ 59] == 3 || app.scr_flg[ 59] == 6 ){
				__setColor(app,16777215);
				if ( app.scr_flg[ 59] == 6 ){
					_fillRect(0,0,960,465);
				}else{
					_fillRect(0,0,960,640);
				}
			}
		}
		
		if ( app.btl_pha == 17 ){
			str_canvas_flush();
		}
		
		// Effects are drawn only when efe_draw_flg is nonzero and its bit 128 is clear.
		if ( app.efe_draw_flg != 0 && ( app.efe_draw_flg & 128 ) == 0 ){
			efe_draw( app );
		}
		
		// The frame is skipped in game phase KEY_DIR_22 or while rireki is shown. rireki is drawn
		// last, so it sits on top.
		if ( app.gamPha != KEY_DIR_22 && app.rireki_disp_flg == 0 ){
			cock_waku_draw( app, 0 );
		}
		
		map_name_ctrl( app );
		
		if ( app.top_msg_tbl_cnt > 0 ){
			top_msg_draw( app );
		}
		
		if ( app.rireki_disp_flg != 0 ){
			rireki_draw( app );
		}
	}

}
