/*
 * A grab bag of helpers for the game's 2D drawing, platform plugin calls, the quit dialog, the
 * in-game web view and analytics. Shape helpers build rectangles, ellipses and rounded rectangles
 * from polygon lines and fills, and pick a blend flag from shared_data.alpha_mode. Layer cameras 1
 * to 7 are built once by g2d_init; each frame req_init deactivates them and g2d_req_init turns on
 * and fits the one at cam_layer. Quit-dialog, web-view and news-window code are state machines
 * driven by game_end_flg, web_view_ctrl_pha and news_flg. Analytics either sends directly, or
 * first sums counts per event index and sends them later with analytics_item_send.
 */
using System.Collections.Generic;

public partial class gameSystem {

	/// <summary>
	/// Maps alpha_mode to the polygon flag: mode 0 gives 1, mode 1 gives 2, and any other value
	/// gives 3.
	/// </summary>
	private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang) {
		if (shared_data.alpha_mode == 0) {
			fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		} else if (shared_data.alpha_mode == 1) {
			fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		} else {
			fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}

	private void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang) {
		drawRectPolyAng(x, y, z, w, h, color, 1, ang);
	}
	
	/// <summary>
	/// Corners are stored as x,y pairs in clockwise order, so the four edge calls below join each
	/// corner to the next and the last back to the first.
	/// </summary>
	private void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang) {
		int[] tbl = new int[]{ 
			x, y,
			x + w, y,
			x + w, y + h,
			x, y + h,
		};
		// Normalises the angle into 0 to 359 before rotating. For example, -90 becomes 270 and 720
		// becomes 0. Each corner then passes through the shared e_pos buffer and turns about the
		// centre. That centre uses w>>1, so an odd width rounds down: x=10, w=5 gives 12.
		if (ang != 0) {
			while (ang >= 360) ang -= 360;
			while (ang < 0) ang += 360;
			e_pos[0] = tbl[0];
			e_pos[1] = tbl[1];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			tbl[0] = e_pos[0];
			tbl[1] = e_pos[1];
			e_pos[0] = tbl[2];
			e_pos[1] = tbl[3];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			tbl[2] = e_pos[0];
			tbl[3] = e_pos[1];
			e_pos[0] = tbl[4];
			e_pos[1] = tbl[5];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			tbl[4] = e_pos[0];
			tbl[5] = e_pos[1];
			e_pos[0] = tbl[6];
			e_pos[1] = tbl[7];
			spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
			tbl[6] = e_pos[0];
			tbl[7] = e_pos[1];
		}
		drawLinePoly(tbl[0], tbl[1], tbl[2], tbl[3], z, color, flg);
		drawLinePoly(tbl[2], tbl[3], tbl[4], tbl[5], z, color, flg);
		drawLinePoly(tbl[4], tbl[5], tbl[6], tbl[7], z, color, flg);
		drawLinePoly(tbl[6], tbl[7], tbl[0], tbl[1], z, color, flg);
	}

	/// <summary>
	/// Alpha mode 0 uses flag 1 and mode 1 uses flag 2; no other mode reaches fillCirclePoly.
	/// </summary>
	private void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (shared_data.alpha_mode == 0) {
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (shared_data.alpha_mode == 1) {
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

	/// <summary>
	/// Draws a filled ellipse as a rounded rectangle whose corner size equals the whole box. For
	/// example, x=50, rx=10 covers 40 to 60.
	/// </summary>
	private void _fillCircle(int x, int y, int rx, int ry) {
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max) {
		if (shared_data.alpha_mode == 0) {
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (shared_data.alpha_mode == 1) {
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		}
	}

	private void _drawCircle(int x, int y, int rx, int ry) {
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	private void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color) {
		fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	private void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg) {
		// Corner sizes are clamped to the rectangle, and each arc's radius is half the corner
		// size. Worked case: w=100, h=60, rw=rh=20 gives rx=ry=10. That makes a top strip 80 wide
		// and 10 high at x+10, a full-width middle band 40 high, a bottom strip at y+50, and four
		// quarter-ellipses at the corners.
		if (rw > w) rw = w;
		if (rh > h) rh = h;
		int rx = rw / 2;
		int ry = rh / 2;
		fillRectPoly(x + rx, y, z, w - rw, ry, color, flg);
		fillRectPoly(x, y + ry, z, w, h - rh, color, flg);
		fillRectPoly(x + rx, y + h - ry, z, w - rw, ry, color, flg);
		// The angle ranges 180-269, 270-359, 0-89 and 90-179 pick the top-left, top-right,
		// bottom-right and bottom-left quarters. The bottom arcs are centred at y+h-ry-1.
		fillCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		fillCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		fillCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}
	
	private void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color) {
		drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
	}

	private void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg) {
		if (rw > w) rw = w;
		if (rh > h) rh = h;
		int rx = rw / 2;
		int ry = rh / 2;
		// Straight edges stop rx or ry short of each corner, leaving the gaps that the four arcs
		// below fill.
		drawLinePoly(x + rx, y, x + w - rx, y, z, color, flg);
		drawLinePoly(x + w, y + ry, x + w, y + h - ry, z, color, flg);
		drawLinePoly(x + w - rx, y + h, x + rx, y + h, z, color, flg);
		drawLinePoly(x, y + h - ry, x, y + ry, z, color, flg);
		drawCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
		drawCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
		drawCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
	}

	/// <summary>
	/// Splits a 0xRRGGBB integer into unit floats; 0xFF8000 gives r=1, g≈0.502, b=0. Mode 0 draws
	/// at half alpha with normal blending, while other modes draw opaque with additive blending.
	/// </summary>
	private void drawLineHalf(int x, int y, int x2, int y2, int z, int color) {
		if (shared_data.alpha_mode == 0) {
			drawLine(x, y, x2, y2, new UnityEngine.Color(((color >> 16) & 0xff) / 255.0f, ((color >> 8) & 0xff) / 255.0f, (color & 0xff) / 255.0f, 0.5f), 1, Glb.Def.SPR_BLEND_NORMAL);
		} else {
			drawLine(x, y, x2, y2, new UnityEngine.Color(((color >> 16) & 0xff) / 255.0f, ((color >> 8) & 0xff) / 255.0f, (color & 0xff) / 255.0f, 1.0f), 1, Glb.Def.SPR_BLEND_ADD);
		}
	}

	private void drawRect(float x, float y, float w, float h) {
		// When draw_pos_bai_flg is set, coordinates and size are doubled before the 2D screen
		// offset is added. The result goes to the overload that takes a colour, using req_col2.
		if (draw_pos_bai_flg != 0) {
			x *= 2;
			y *= 2;
			w *= 2;
			h *= 2;
		}
		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;
		drawRect(x, y, w, h, req_col2);
	}

	private short get_s_data_buff(byte[] buff, int pos) {
		// Reads a little-endian 16-bit value. Bytes 0x34,0x12 give 0x1234, and 0xFF,0xFF give
		// 0xFFFF, which the short cast turns into -1.
		return (short)((buff[pos + 0] & 0xff) + ((buff[pos + 1] << 8)));
	}

	private void set_s_data_buff(int data, byte[] buff, int pos) {
		// Writes the low two bytes of data, least significant first, so -1 is stored as 0xFF,0xFF
		// and bits above 16 are dropped.
		for (int i = 0; i < 2; i++) {
			buff[pos + i] = (byte)((data >> (i * 8)) & 0xff);
		}
	}

	private int get_i_data_buff(byte[] buff, int pos) {
		// Little-endian 32-bit read. The top byte shifted by 24 sets the sign, so
		// 0xFF,0xFF,0xFF,0xFF reads back as -1.
		return (buff[pos + 0] & 0xff) + ((buff[pos + 1] & 0xff) << 8) + ((buff[pos + 2] & 0xff) << 16) + (buff[pos + 3] << 24);
	}
	
	private void set_i_data_buff(int data, byte[] buff, int pos) {
		for (int i = 0; i < 4; i++) {
			buff[pos + i] = (byte)((data >> (i * 8)) & 0xff);
		}
	}

	private float toRadians(float f) {
		// Degrees to radians, for example 90 gives about 1.5708.
		return (float)(f * System.Math.PI / 180.0);
	}

	private int j_abs(int num) {
		// With C#'s default unchecked arithmetic, int.MinValue times -1 wraps back to
		// int.MinValue, so that one input stays negative.
		if (num < 0) {
			num *= -1;
		}
		return num;
	}

	public void sjis_tbl_set(){
		int i;
		int _sc = 0;
		
		int size;
		// Parses the table file as whitespace-separated hex tokens, where tab, space and line feed
		// end a token. Tokens alternate between key and character, with _sc tracking which is
		// expected. For example, the text "8140 3000" followed by a newline stores key 0x8140
		// mapping to char 0x3000.
		byte[] file_data = sysFile.fread_buff("sjis", out size);

		System.Text.StringBuilder wkBuff = new System.Text.StringBuilder();
		int wkKey = 0;
		char wkData = (char)0;
		
		for (i = 0; i < size; i++) {
			if ((file_data[i] != 9) && (file_data[i] != 0x20) && (file_data[i] != 10)) {
				wkBuff.Append((char)file_data[i]);
			} else {
				if (wkBuff.Length > 0) {
					if (_sc == 0) {
						wkKey = System.Convert.ToInt32(wkBuff.ToString(), 16);
						_sc = 1;
					}else {
						wkData = (char)System.Convert.ToInt32(wkBuff.ToString(), 16);
						uni.Add(wkKey, wkData);
						_sc = 0;
					}
					wkBuff.Length = 0;
				}
			}
		}
		// A token still buffered at end of file is taken as a value and paired with the last
		// parsed key.
		if (wkBuff.Length > 0) {
			wkData = (char)System.Convert.ToInt32(wkBuff.ToString(), 16);
			uni.Add(wkKey, wkData);
		}
	}

	// 文字変換
	private string sjis_to_unicode(sbyte[] buff, int start, int length) {
		int i, wk;
		byte wk_data, wk_data2;
		
		System.Text.StringBuilder wkBuff = new System.Text.StringBuilder();
		
		// length counts input bytes. A lead byte of 0x80-0x9F or 0xE0 and above takes the next
		// byte as well, forming the key (lead<<8)|trail; bytes 0x82,0xA0 give key 0x82A0. A lead
		// byte in the last position of the buffer ends the loop. Codes missing from uni are
		// silently dropped.
		for (i = 0; i < length && (start + i) < buff.Length; i++) {
			wk_data = (byte)buff[start + i];
			if (wk_data >= 0x80 && (wk_data < 0xa0 || wk_data >= 0xe0)) {
				if ((start + i + 1) >= buff.Length) break;
				wk_data2 = (byte)buff[start + i + 1];
				i++;
				wk = ((wk_data << 8) | wk_data2);
				if (uni.ContainsKey(wk)) {
					wkBuff.Append((char)uni[wk]);
				}
			} else {
				wk = wk_data;
				if (uni.ContainsKey(wk)) {
					wkBuff.Append(uni[wk]);
				}
			}
		}
		return wkBuff.ToString();
	}
	
	//画面型終了処理
	private void draw_end_dialog(GameLib app){
		int x;
		int _sc = 0;

		// game_end_flg works as a step counter. At 2 the news window is closed and the cursor
		// starts on the second choice; the outer branch then moves it to 3. At 3 the dialog takes
		// input. At 4 the dialog was cancelled, and req_init clears 4 to 0. At 5 a screen effect
		// plays before returning to phase 5.
		if(gameLibWork.game_end_flg == 2){
			news_window_release();
			gameLibWork.end_idx = 1;
			icade_key_csr_init();
		}

		if(gameLibWork.game_end_flg >= 2) {
			app.sysTim++;
			app.curTim = app.sysTim % 3;
			if (gameLibWork.game_end_flg > 2) {
				setFont(0, 14);
				__setColor(app, 0x00000000);
				_fillRect(0, 0, 960, 640);
				window_draw(app, 80, 160, 800, 240, 4);

				app.end_idx = (byte)icade_key_csr_get(app.end_idx);

				__setColor(app, (int)Def.COL_WHITE);
				if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
					if (japan) {
						drawStringCenter("ゲームを終了しますか？", 480, 160 + 38);
					} else {
						drawStringCenter("End game?", 480, 160 + 38);
					}
				} else {
					if (japan) {
						drawStringCenter("タイトルに戻りますか？", 480, 160 + 38);
					} else {
						drawStringCenter("Return to title?", 480, 160 + 38);
					}
				}
				
				// Draws the two choice buttons 261 pixels apart. The highlighted button gets
				// yellow text and an outline only when the s_metu_set save flag is on.
				for (x = 0; x < 2; x++) {
					int col_m = SYS_KEY_BUTTON_ON;
					int flg = 1;
					__setColor(app, (int)Def.COL_WHITE);
					flg = 1;
					if (x == app.end_idx && app.sys_save[SVD.s_metu_set] != 0) {
						col_m = 0x8100;
						__setColor(app, (int)Def.COL_YELW);
						setHutiColor(app, 0);
						flg |= 4 /*色付きﾌﾁﾌﾗｸﾞ*/;
					}
					sys_key_req_num_tag(x, 1);
					draw_win_cur_area(app, 258 + x * 261, 160 + 139, 183, 33, col_m, KEY_DIR_0 + x);
					if (japan) {
						drawString_sub(app, ask_str[x], 168 + 180 + x * 261, 160 + 152, flg);
					} else {
						drawString_sub(app, e_ask_str[x], 168 + 180 + x * 261, 160 + 152, flg);
					}
				}
				if (app.game_end_flg != 5) {
					// Bits 0x3000 of the key trigger pick a button. Choosing a button other than
					// the current one moves the cursor and plays sound 7. Outside touch mode, _sc
					// then blocks confirming in the same frame. In touch mode, one tap both moves
					// and confirms.
					if ((app.joyTrg & 0x3000L) != 0) {
						x = get_sc_key_idx(app.joyTrg & 0x3000L);
						if (app.end_idx != x) {
							app.end_idx = (byte)x;
							icade_key_csr_set(app.end_idx);
							if (touch_mode == 0) {
								snd_req_sub(app, 7, 1);
								_sc = 1;
							}
						}
						if (app.end_idx == x && _sc == 0) {
							snd_req_sub(app, 8, 1);
							if (x == 0) {
								/*------------------------------------------*/
								/*		戦闘中の課金通貨は加算して終了する			*/
								/*------------------------------------------*/
								if (app.battle_flg && app.btl_shouhi_agp_num != 0) {
									// Adds the currency spent in battle back to element 0, saves
									// it, then zeroes the counter so it cannot be added a second
									// time.
									sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
									data_idx_save_short(app,
									  app.kakin_hensu,
									  6,
									  0,
									  app.kakin_hensu.Length
									);
									app.btl_shouhi_agp_num = 0;
								}
								// Phases 5, 6 and 7 quit the application at once. Other phases
								// start effect 14 and wait in step 5 for it to finish.
								if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6) {
									UnityEngine.Application.Quit();
								} else {
									efe_set(app, 14, 5, 0, 0, 0);
									app.game_end_flg = 5;
								}
							} else {
								app.game_end_flg = 4;
								if (app.gamPha == 7) {
									sys_key_work_init();
									check_dem_key_csr_pos_set(app.selNum, -1);
								}
							}
						}
					}
				} else {
					disp_efe_ctrl(app);
					// Bit 128 of efe_draw_flg marks the effect as finished. Only then is the
					// screen blanked, the board, map or town refund done, and the game sent to
					// phase 5.
					if ((app.efe_draw_flg & 128) != 0) {
						__setColor(app, 0x000000);
						_fillRect(0, 0, 960, 640);
						if (app.gamPha == GameMain.GAMEPHA_BOARD || app.gamPha == GameMain.GAMEPHA_MAP || app.gamPha == GameMain.GAMEPHA_TOWN) {
							if (app.btl_shouhi_agp_num != 0) {
								sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
								data_idx_save_short(app,
								  app.kakin_hensu,
								  6,
								  0,
								  app.kakin_hensu.Length
								);
								app.btl_shouhi_agp_num = 0;
							}
						}
						app.gamPha = 5;
						app.game_end_flg = 4;
						app.efe_draw_flg = 0;
					} else {
						efe_draw(app);
					}
				}
			} else {
				gameLibWork.game_end_flg = 3;
			}
		}
	}

	private void set_draw_pofs(float _pofs) {
		draw_pofs = _pofs;
	}

	public void init_start_draw() {
		// Clipping is switched off only around the SprReq of font texture 11, so that sprite is
		// drawn unclipped.
		__setColor(gameLibWork,0x00000000);
		_fillRect(0,0,960,640);
		clip_enable_flg = false;
		SprReq(shared_data.sys_tex_font[11],-88,0,
			-1,-1,-1,-1,		// 変更しない
			0,0,200,200,		// 変更しない
			0,				// Z座標
			-1 ,0
		);
		clip_enable_flg = true;
	}

	public void init_start_end() {
		// Frees texture 11, marks its slot empty with -1 and asks for a resource unload.
		deleteTexture2(shared_data.sys_tex_font[11]);
		shared_data.sys_tex_font[11] = -1;
		GSYS.res_unload_req_flg = 1;
	}

	public void play_movie(string fname) {
		Glb.Wk.mv_req_flg = 1;
		UnityEngine.Handheld.PlayFullScreenMovie(fname, UnityEngine.Color.black, 
			UnityEngine.FullScreenMovieControlMode.CancelOnInput,
			UnityEngine.FullScreenMovieScalingMode.AspectFill
		);
		// Windows8のみ、起動直後のムービー再生が出来ないので、再生コマンドをもう１回飛ばす
		UnityEngine.Handheld.PlayFullScreenMovie(fname, UnityEngine.Color.black, 
			UnityEngine.FullScreenMovieControlMode.CancelOnInput,
			UnityEngine.FullScreenMovieScalingMode.AspectFill
		);
	}

	// スクリーンキャプチャ（slot_str_ins用）
	public void screen_capture() {
		// Unity's ReadPixels copies from the active render target into a new ARGB texture the size
		// of the camera, which is then stored in slot 198. screen_capture_delete only clears that
		// slot reference.
		UnityEngine.Texture2D _t = new UnityEngine.Texture2D((int)camera.pixelWidth, (int)camera.pixelHeight, UnityEngine.TextureFormat.ARGB32, false);
		_t.ReadPixels(new UnityEngine.Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
		_t.Apply();
		TextureTable[198] = _t;
	}

	public void capture_draw_start() {
		// Makes the current layer camera cover the whole viewport with one world unit per device
		// pixel, so drawing lines up with device pixels for the capture.
		gcam.camera.rect = new UnityEngine.Rect(0, 0, 1f, 1f);
		gcam.camera.orthographicSize = camera.pixelHeight / 2;
		gcam.camera.transform.position = new UnityEngine.Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2, 2000);
		setClip2(0, 0, (int)camera.pixelWidth, (int)camera.pixelHeight);
	}

	public void capture_draw_end() {
		int xx,yy;
		xx = 0;
		yy = 0;
		// Flushes pending draw requests, then rebuilds the layer and restores the fitted, centred
		// camera rect and clip that g2d_camera_init uses.
		req_flush(1);
		g2d_req_init(layer_zoom[cam_layer]);
		float len, len2, ofsx, ofsy;
		len = screen_width * view_scale;
		len2 = screen_height * view_scale;
		ofsx = (camera.pixelWidth - len) / 2;
		ofsy = (camera.pixelHeight - len2) / 2;
		gcam.camera.rect = new UnityEngine.Rect(ofsx / camera.pixelWidth, ofsy / camera.pixelHeight,
			len / camera.pixelWidth,
			len2 / camera.pixelHeight
		);
		gcam.camera.orthographicSize = screen_height / 2;
		gcam.camera.transform.position = new UnityEngine.Vector3(screen_width / 2, screen_height / 2, 2000);
		setClip(xx,yy,screen_width,screen_height);
	}

	// スクリーンキャプチャ（slot_str_ins用）の終了処理
	public void screen_capture_delete() {
		TextureTable[198] = null;
	}

	// 狐耕作判定（'18/03/14 iPhone）
	private int crack_chk() {
		// The native check is wrapped between the plugin reset and end calls, and its status is
		// returned unchanged.
		Binding.priritec_plugin_reset();
		var sts = Binding.crack_chk();
		Binding.priritec_plugin_end();
		return sts;
	}

	// xplay 判定
	private int xplay_chk() {
		var sts = Binding.xplay_chk();
		return sts;
	}

	// xplay key 取得
	private int xplay_key_chk() {
		var sts = Binding.xplay_key_chk();
		return sts;
	}

	// ネットワーク動作状況確認
	private bool network_act_chk(int mode) {
		// Only mode 0 queries the network; any other mode returns the result cached by the last
		// mode-0 call.
		if (mode == 0) {
			network_act = Binding.netWorkCheck();
		}
		return network_act;
	}

	private int jump_web_page2(string url,string err_url){
		int sts;
		Binding.priritec_plugin_reset();
		sts = Binding.jump_web_page2(url,err_url);
		Binding.priritec_plugin_end();
		return sts;
	}

	//	お問い合わせ
	private void otoiawase_req() {
		Binding.priritec_plugin_reset();
		Binding.otoiawase_req("APP_ID_PLACEHOLDER");
		Binding.priritec_plugin_end();
	}

	private void news_window_init(){
		news_flg = 0;
	}

	// おしらせWebView表示
	private void news_window_ctrl(){
		int news_x,news_y;

		// news_flg makes sure the window is requested only once until news_window_release clears
		// it. The position is in device pixels, 4 right of the view's left edge and 100 above the
		// bottom of the screen. The plugin reset made here is paired with the end call in the
		// release.
		if(news_flg == 0){
			news_x = (int)(view_x + 4);
			news_y = (int)(camera.pixelHeight - 100);
			news_flg = 1;
			Binding.priritec_plugin_reset();
			Binding.news_req(news_x,news_y);
		}
	}

	private void news_window_release(){
		if(news_flg != 0){
			Binding.news_release();
			Binding.priritec_plugin_end();
			news_flg = 0;
		}
	}

	// WebView制御
	private int web_view_ctrl(GameLib app){
		int call_type = 0;	// 1:終了

		// Phase 1 opens the view if the network is up, moving to 2; otherwise it moves to 3, where
		// web_view_ctrl_draw shows an error. In phase 2 or 3, soft key 1 closes the view, resets
		// to phase 0 and returns 1. Phase 0 does nothing and returns 0.
		switch (web_view_ctrl_pha) {
		case 1:
			if (network_act_chk(0)) {
				GSYS.webViewReq(web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
				web_view_ctrl_pha = 2;
			} else {
				web_view_ctrl_pha = 3;
			}
			break;
		case 2:
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {	//ｿﾌﾄｷｰ1
				GSYS.webViewExit();
				call_type = 1;
				web_view_ctrl_pha = 0;
			}
			break;
		case 3:
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {	//ｿﾌﾄｷｰ1
				GSYS.webViewExit();
				call_type = 1;
				web_view_ctrl_pha = 0;
			}
			break;
		}
		return call_type;
	}

	// WebView表示/反転表示
	private void web_view_ctrl_draw(GameLib app){
		int x,y,w,h;
		int buf = 10;

		// A translucent dark frame extends 10 units beyond the web view window on every side.
		w = web_view_window_w + buf * 2;
		h = web_view_window_h + buf * 2;
		
		x = (web_view_window_x - buf);
		y = (web_view_window_y - buf);
		
		fillRectRGB(x,y,w,h,unchecked((int)0x99000000),0,1);
		switch(web_view_ctrl_pha){
		case 3:
			// The error text is centred horizontally at 480 and sits 32 above the middle of the
			// window.
			buf = 32;

			w = web_view_window_w;
			h = web_view_window_h;

			x = (web_view_window_x);
			y = (web_view_window_y);

			__setColor(app, (int)Def.COL_WHITE);

			fillRect(x,y,w,h);

			__setColor(app, (int)Def.COL_BLACK);
			
			if (japan) {

				drawStringCenter("通信できませんでした。通信状況をご確認ください。",480,y + (h / 2) - buf);
			} else {
				drawStringCenter("Could not transmit. Please check reception.",480,y + (h / 2) - buf);
			}

			break;
		default:

			break;
		}
	}

	// WebViewオープン用パラメータセット
	private void web_view_req(string url,int mx,int my,int mw,int mh){
		int r,d,xx,yy;
		
		float _b, _c, ofsx, ofsy;
		// Turns a rectangle in game coordinates into device-pixel margins from each screen edge.
		// Example at scale 1 with a 1136x640 camera and a 960x640 screen: ofsx=88 and ofsy=0. Then
		// mx=100, my=100, mw=400, mh=300 give left 188, top 100, right 1136-(88+500)=548 and
		// bottom 640-400=240.
		_b = view_scale;
		_c = Glb.Wk.main_camear.pixelWidth;
		float _c2 = Glb.Wk.main_camear.pixelHeight;
		float _d = screen_width;
		float _d2 = screen_height;
		//
		float __d = (float)System.Math.Round(_d * _b);
		float __d2 = (float)System.Math.Round(_d2 * _b);
		ofsx = (_c - __d) / 2;
		// Offsets are clamped at zero when the scaled screen is larger than the camera.
		if (ofsx < 0) ofsx = 0;
		ofsy = (_c2 - __d2) / 2;
		if (ofsy < 0) ofsy = 0;
		//
		__d = (float)System.Math.Round(mx * _b);
		__d2 = (float)System.Math.Round(my * _b);
		xx = (int)(ofsx + __d);
		yy = (int)(ofsy + __d2);
		//
		__d = (float)System.Math.Round((mx + mw) * _b);
		__d2 = (float)System.Math.Round((my + mh) * _b);
		r = (int)(_c - (ofsx + __d));
		d = (int)(_c2 - (ofsy + __d2));
		// The unscaled window rectangle is stored for web_view_ctrl_draw, with x shifted by
		// -screen_ofx. Setting phase 1 makes the next web_view_ctrl call open the view.
		web_view_window_x = mx + -screen_ofx;
		web_view_window_y = my;
		web_view_window_w = mw;
		web_view_window_h = mh;
		web_view_url = url;
		web_view_ml = (int)(xx);
		web_view_mt = (int)(yy);
		web_view_mr = (int)(r);
		web_view_md = (int)(d);
		web_view_ctrl_pha = 1;
	}
	private void web_view_exit() {
		GSYS.webViewExit();
	}
	private void web_view_pageUp() {
		GSYS.webViewPageUp();
	}
	private void web_view_pageDown() {
		GSYS.webViewPageDown();
	}

	private void analytics_item_init() {
		// 79 is the number of aggregation slots and also the range of event indices that
		// analytics_send_idx accepts.
		for (int i = 0; i < 79; i++) {
			analytics_item_req_idx[i] = -1;
			analytics_item_req_val[i] = 0;
		}
		analytics_item_cnt = 0;
	}

	private int analytics_item_send_idx_tbl_idx_get(int num) {
		int i;
		int ofs = -1;
		// The table ends at a row whose first column is -1. The search returns that row's
		// position, or -1 if num is not found.
		for (i = 0; analytics_item_send_idx_tbl[i][0] != -1; i++) {
			if (analytics_item_send_idx_tbl[i][0] == num) {
				ofs = i;
				break;
			}
		}
		return ofs;
	}

	private void analytics_item_req(int num, int cnt) {
		int i;
		int ofs = analytics_item_send_idx_tbl_idx_get(num);
		if (ofs != -1) {
			// A table row holds the event number, then a divisor, then the target event index; a
			// target of -1 means the event is not counted.
			int _t = analytics_item_send_idx_tbl[ofs][2];
			int hosei = analytics_item_send_idx_tbl[ofs][1];
			if (_t != -1) {
				ofs = -1;
				// Adds to the slot already holding this target, or appends a new slot. Once all 79
				// are in use, new targets are dropped.
				for (i = 0; i < analytics_item_cnt; i++) {
					if (analytics_item_req_idx[i] == _t) {
						ofs = i;
						break;
					}
				}
				if (ofs == -1) {
					ofs = analytics_item_cnt;
					if (ofs < 79) {
						analytics_item_req_idx[ofs] = _t;
						analytics_item_req_val[ofs] = 0;
						analytics_item_cnt++;
					}
				}
				if (ofs < 79) {
					// Integer division happens on every call, so cnt 250 with divisor 100 adds 2
					// and the remainder is lost.
					if (hosei > 1) {						// 計算数値は計上時に割る
						cnt /= hosei;
					}
					analytics_item_req_val[ofs] += cnt;
				}
			}
		}
	}

	private void analytics_item_send(GameLib app) {
		// Sends each summed count once, then clears every slot so the next batch starts from zero.
		for (int i = 0; i < analytics_item_cnt; i++) {
			int _t = analytics_item_req_idx[i];
			int cnt = analytics_item_req_val[i];
			analytics_send_idx(app, _t, cnt);
		}
		analytics_item_init();
	}

	private void analytics_check_point(GameLib app, int idx) {
		switch (idx) {
		// Check point 2 sends one event for each of four settings. helpcap picks 70, 71 or 72.
		// kitchen picks 73 or 74. sc_ud picks 75 or 76. sc_du picks 77 if zero, else 78.
		case 2:
			if (app.sys_save[SVD.helpcap] == 1) {
				analytics_send_idx(app, 70, 1);
			} else if (app.sys_save[SVD.helpcap] == 2) {
				analytics_send_idx(app, 71, 1);
			} else {
				analytics_send_idx(app, 72, 1);
			}
			if (app.sys_save[SVD.kitchen] != 0) {
				analytics_send_idx(app, 73, 1);
			} else {
				analytics_send_idx(app, 74, 1);
			}
			if (app.sys_save[SVD.sc_ud] != 0) {
				analytics_send_idx(app, 75, 1);
			} else {
				analytics_send_idx(app, 76, 1);
			}
			if (app.sys_save[SVD.sc_du] == 0) {
				analytics_send_idx(app, 77, 1);
			} else {
				analytics_send_idx(app, 78, 1);
			}
			break;
		default:
			break;
		}
	}

	private void analytics_on() {
		Binding.analytics_create();
	}

	private void analytics_off() {
		Binding.analytics_destroy();
	}

	private void analytics_setting(GameLib app) {
		if (app.sys_save[SVD.analytics] != 0) {
			analytics_on();
		} else {
			analytics_off();
		}
	}

	private void analytics_send_idx(GameLib app, int idx, long value) {
		// Indices outside 0 to 78 are ignored; valid ones look up their category, action and label
		// strings.
		if ((idx >= 0) && (idx < 79)) {
			analytics_send(app, analytics_send_str[idx][0], analytics_send_str[idx][1], analytics_send_str[idx][2], value);
		}
	}
	private void analytics_send(GameLib app, string category, string action, string label, long value) {
		if (app.sys_save[SVD.analytics] != 0) {		// 設定に応じて送るか送らないか
			Binding.analytics_send(category, action, label, value);
		}
	}

	// カメラ有効化
	public void g2d_camera_enable() {
		// Camera 0 is never created, so only slots 1 to 7 are touched.
		for (int i = 1; i < 8; i++) {				// 1～(CAMERA_MAX - 1)まで
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].camera.enabled = true;
			}
		}
	}

	// カメラ無効化
	public void g2d_camera_disable() {
		for (int i = 1; i < 8; i++) {				// 1～(CAMERA_MAX - 1)まで
			if (gcam_tbl[i] != null) {
				gcam_tbl[i].camera.enabled = false;
			}
		}
	}

	private void g2d_init(int w, int h) {
		// With a culling mask of 0 the main camera renders nothing itself. Camera 1 clears to
		// black, and later cameras clear only depth, so each layer draws over the ones below it.
		camera.cullingMask = 0;
		gcam_tbl[0] = null;
		for (int i = 1; i < 8 /*CAMERA_MAX*/; i++) {
			gcam_tbl[i] = new UnityEngine.GameObject();
			gcam_tbl[i].name = "camera " + i;
			gcam_tbl[i].AddComponent<UnityEngine.Camera>();
			if (i == 1) {
				gcam_tbl[i].camera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
				gcam_tbl[i].camera.backgroundColor = new UnityEngine.Color(0, 0, 0);
			} else {
				gcam_tbl[i].camera.clearFlags = UnityEngine.CameraClearFlags.Depth;
			}
			gobj2d_tbl[i] = new UnityEngine.GameObject();
			gobj2d_tbl[i].name = "mesh " + i;
			gobj2d_tbl[i].AddComponent<UnityEngine.MeshFilter>();
			gobj2d_tbl[i].AddComponent<UnityEngine.MeshRenderer>();
			UnityEngine.MeshFilter meshFilter = (UnityEngine.MeshFilter)gobj2d_tbl[i].GetComponent(typeof(UnityEngine.MeshFilter));
			meshFilter.mesh = new UnityEngine.Mesh();
			layer_zoom[i] = 1;
		}
		mtl_dict = new Dictionary<long, int>();
		mtl_idx = 0;
		// Sets up 2000 request quads of four vertices each and a ten-entry clip save stack.
		for (int i = 0; i < 2000; i++) {
			req_vert[i] = new UnityEngine.Vector3[4];
			req_uv[i] = new UnityEngine.Vector2[4];
			req_col[i] = new UnityEngine.Color[4];
		}
		pofs = 0;
		draw_pofs = 0;
		fonty = 2;
		tex_font_init();
		for (int i = 0; i < 10; i++) {
			save_clip[i] = new int[4];
		}
		disp_width = w;
		disp_height = h;
		setClip(-screen_ofx, 0, screen_width, screen_height);
		save_clip_idx = 0;
		clip_enable_flg = true;
	}

	private void g2d_camera_init(float zoom) {
		float ofsx;
		float ofsy;
		float width;
		float height;
		bool init_cam_flg = true;

		gcam.camera.depth = cam_layer;
		gcam.camera.cullingMask = 1 << cam_layer;
		// The fit scale is the smaller of the width and height ratios, and the image is centred. A
		// 1136x640 device with a 960x640 display gives a scale of 1, an 88-pixel side border and
		// ofsy 0.
		view_scale = camera.pixelWidth / disp_width;
		float tmp = camera.pixelHeight / disp_height;
		if (view_scale < tmp) {
			view_scale = view_scale;
		} else {
			view_scale = tmp;
		}
		width = disp_width * view_scale;
		height = disp_height * view_scale;
		ofsx = (camera.pixelWidth - width) / 2;
		ofsy = (camera.pixelHeight - height) / 2;
		if (init_cam_flg) {
			gcam.camera.rect = new UnityEngine.Rect(ofsx / camera.pixelWidth, ofsy / camera.pixelHeight,
				width / camera.pixelWidth,
				height / camera.pixelHeight
			);
			// The orthographic half-height is divided by zoom, so zoom 2 shows half as many world
			// units vertically.
			gcam.camera.orthographicSize = disp_height / 2 / zoom;
		}
		view_x = ofsx;
		view_y = ofsy;

		gcam.camera.orthographic = true;
		gcam.camera.near = 0.3f;
		gcam.camera.far = 2001;
		gcam.camera.transform.position = new UnityEngine.Vector3(disp_width / 2 + 0.5f, disp_height / 2 + 0.5f, 2000);
		if (screen_rotate == 0) {
			// Quaternion (1,0,0,0) turns 180° about X, so the camera at z=2000 faces -Z with Y
			// flipped. The (0,1,0,0) variant turns about Y instead, flipping X.
			gcam.camera.transform.rotation = new UnityEngine.Quaternion(1, 0, 0, 0);
		} else {
			gcam.camera.transform.rotation = new UnityEngine.Quaternion(0, 1, 0, 0);
		}
	}

	/// <summary>
	/// Uses a caller-given pixel viewport and world centre instead of the fitted full screen; the
	/// orthographic size comes from h2.
	/// </summary>
	private void g2d_camera_init(float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy) {
		bool init_cam_flg = true;

		gcam.camera.depth = cam_layer;
		gcam.camera.cullingMask = 1 << cam_layer;
		if (init_cam_flg) {
			gcam.camera.rect = new UnityEngine.Rect(x / camera.pixelWidth, y / camera.pixelHeight,
				w / camera.pixelWidth,
				h / camera.pixelHeight
			);
			gcam.camera.orthographicSize = h2 / 2 / zoom;
		}

		gcam.camera.orthographic = true;
		gcam.camera.near = 0.3f;
		gcam.camera.far = 2001;
		gcam.camera.transform.position = new UnityEngine.Vector3(cx + 0.5f, cy + 0.5f, 2000);
		gcam.camera.transform.rotation = new UnityEngine.Quaternion(1, 0, 0, 0);
	}

	public void req_init() {
		for (int i = 1; i < 8 /*CAMERA_MAX*/; i++) {
			gcam_tbl[i].SetActiveRecursively(false);
			gobj2d_tbl[i].SetActiveRecursively(false);
		}
		req_cnt = 0;
		g3d_req_cnt = 0;
		cam_layer = 1;
		// Clearing step 4 here lets a cancelled quit dialog be opened again.
		if (gameLibWork.game_end_flg == 4) {
			gameLibWork.game_end_flg = 0;
		}
	}

	public void g2d_req_init(float zoom) {
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		g2d_camera_init(zoom);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public void g2d_req_init(float zoom, float x, float y, float w, float h, float cx, float cy) {
		gcam = gcam_tbl[cam_layer];
		gobj2d = gobj2d_tbl[cam_layer];
		// Converts a top-origin y into Unity's bottom-origin viewport y on a 640-high screen. For
		// example, y=100, h=200 gives 340. The result is then scaled and shifted by the letterbox
		// offset.
		y = 640.0f - (y + h);
		g2d_camera_init(zoom, view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, w, h, cx, cy);
		gobj2d.layer = cam_layer;
		gcam.SetActiveRecursively(true);
		gobj2d.SetActiveRecursively(true);
	}

	public int KasanMaterialChk(string mat_name) {
		int i, mat_name_len;

		int ret = 0;
		// Unity names an instantiated material after its source with " (Instance)" appended. The
		// method returns 1 when the name exactly matches either entry, else 0.
		string[] kasan_mat_list = new string[]{
			"mon08_2 (Instance)",
			"mon08_g_2 (Instance)"
		};
		mat_name_len = kasan_mat_list.Length;
		for (i = 0; i < mat_name_len; i++) {
			if (kasan_mat_list[i] == mat_name) {
				ret = 1;
			}
		}
		return ret;
	}
}
