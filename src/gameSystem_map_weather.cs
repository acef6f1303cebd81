public partial class gameSystem
{
	/// <summary>
	/// Sets the horizontal drift that map_top_obj_draw adds each frame to type 1 particles, as
	/// map_top_obj_wind times 65535. Only vec 0 and 2 give wind; any other vec leaves it 0. On the
	/// world map the strength is 4, or 8 when flag KEY_DIR_25 is set; on other maps it is 5. vec 0
	/// flips the sign, so vec 0 on the world map with the flag clear gives -4.
	/// </summary>
	private void map_top_obj_wind_set(gameSystem.GameLib app, int vec)
	{
		app.map_top_obj_wind = 0;
		if (vec == 0 || vec == 2)
		{
			if (world_map_chk(app.scr_hensu[299]) == 0)
			{
				if (app.scr_flg[KEY_DIR_25] == 0)
				{
					app.map_top_obj_wind = 4;
				}
				else
				{
					app.map_top_obj_wind = 8;
				}
			}
			else
			{
				app.map_top_obj_wind = 5;
			}

			if (vec == 0)
			{
				app.map_top_obj_wind *= - 1;
			}
		}
	}

	/// <summary>
	/// Returns 1 when (x, y) lies in any row of world_snow_area_tbl, read as [left, top, right,
	/// bottom] with the right and bottom edges excluded; otherwise returns 0.
	/// </summary>
	private int snow_area_chk(gameSystem.GameLib app, int x, int y)
	{
		int a;
		int b;
		int f = 0;
		b = world_snow_area_tbl.GetLength(0);
		for (a = 0; a < b; a++)
		{
			if (x >= world_snow_area_tbl[a, 0] && x < world_snow_area_tbl[a, 2] && y >= world_snow_area_tbl[a, 1] && y < world_snow_area_tbl[a, 3])
			{
				f = 1;
				break;
			}
		}

		return f;
	}

	/// <summary>
	/// Returns the index of the first scr_stop rectangle that holds (x, y), using the same
	/// half-open test as snow_area_chk. A point outside every rectangle also returns 0, the same as
	/// a hit on rectangle 0, and callers that compare against table values inherit this.
	/// </summary>
	private int map_stop_area_chk(gameSystem.GameLib app, int x, int y)
	{
		int a;
		int b = 0;
		for (a = 0; a < app.scr_stop_cnt; a++)
		{
			if (x >= app.scr_stop[a][0] && x < app.scr_stop[a][2] && y >= app.scr_stop[a][1] && y < app.scr_stop[a][3])
			{
				b = a;
				break;
			}
		}

		return b;
	}

	/// <summary>
	/// Marks all 400 slots free (use -1) and clears position and pattern. Speed and time are left
	/// as they are, because map_top_obj_make writes them on every spawn. The closing
	/// map_top_obj_chk decides whether effects run and of which type.
	/// </summary>
	private void map_top_obj_init(gameSystem.GameLib app)
	{
		int a;
		app.map_top_obj_on = 0;
		app.map_top_obj_make_time = 0;
		app.map_top_obj_make_time_max = 0;
		app.map_top_obj_type = 0;
		for (a = 0; a < 400; a++)
		{
			app.map_top_obj_use[a] = - 1;
			app.map_top_obj_x[a] = 0;
			app.map_top_obj_y[a] = 0;
			app.map_top_obj_ptn[a] = - 1;
		}

		map_top_obj_chk(app);
	}

	/// <summary>
	/// Takes the first free slot (use == -1). When all 400 are taken the request is dropped without
	/// notice. Callers pass x, y and speeds already multiplied by 65535. Time starts at 0 because
	/// it drives the cloud scale animation in map_top_obj_draw.
	/// </summary>
	private void map_top_obj_make(gameSystem.GameLib app, int type, int x, int y, int ptn, int spdx, int spdy)
	{
		int a = 0;
		for (; a < 400; a++)
		{
			if (app.map_top_obj_use[a] == - 1)
			{
				break;
			}
		}

		if (a < 400)
		{
			app.map_top_obj_use[a] = (sbyte)type;
			app.map_top_obj_x[a] = x;
			app.map_top_obj_y[a] = y;
			app.map_top_obj_ptn[a] = ptn;
			app.map_top_obj_spdx[a] = spdx;
			app.map_top_obj_spdy[a] = spdy;
			app.map_top_obj_time[a] = 0;
		}
	}

	/// <summary>
	/// On the world map, effects are always on with type 0. On other maps, row scr_hensu[299]-1 of
	/// top_obj_make_area_tbl holds the effect type in element 0 and the enabling stop-area indices
	/// after it. Effects turn on only when the player's current area appears in that list.
	/// </summary>
	private void map_top_obj_chk(gameSystem.GameLib app)
	{
		int a;
		int b;
		sbyte f = 0;
		if (world_map_chk(app.scr_hensu[299]) == 0)
		{
			app.map_top_obj_on = 1;
			app.map_top_obj_type = 0;
			return;
		}

		b = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
		for (a = 1; a < top_obj_make_area_tbl[app.scr_hensu[299] - 1].Length; a++)
		{
			if (top_obj_make_area_tbl[app.scr_hensu[299] - 1][a] == b)
			{
				f = 1;
				app.map_top_obj_type = top_obj_make_area_tbl[app.scr_hensu[299] - 1][0];
				break;
			}
		}

		app.map_top_obj_on = f;
	}

	/// <summary>
	/// Runs once per frame. It spawns new objects for the current type, then moves and draws every
	/// live slot. While rireki_disp_flg is set, spawning, movement and the time counters all pause,
	/// but objects are still drawn. Types 0, 2 and 3 keep world coordinates and subtract
	/// scr_x/scr_y when drawn. Type 1 particles keep screen coordinates.
	/// </summary>
	private void map_top_obj_draw(gameSystem.GameLib app)
	{
		int a;
		int b;
		int f = 0;
		int g = 0;
		int h = 0;
		int i = - 1;
		int[] r = new int[]{ - 32767, 0, 32767 };
		int u = 0;
		int v;
		int w;
		int x;
		int y;
		int z;
		int[] ah = new int[3];
		if (app.map_top_obj_on != 0)
		{
			if (app.rireki_disp_flg == 0)
			{
				app.map_top_obj_make_time++;
				// Type 0 spawns one object every 600 frames from a random row 0..7 of
				// top_obj_make_tbl. Columns are x offset, base pattern, x speed and y speed. The
				// pattern is the base plus 0..2.
				if (app.map_top_obj_type == 0)
				{
					if (app.map_top_obj_make_time % 600 == 0)
					{
						h = NextRandom(app) & 7;
						i = top_obj_make_tbl[h, 1] + NextRandom(app) % 3;
						// The zoomed branch doubles the table offset and moves the spawn point
						// left by half the screen and up by 320. The unzoomed branch places it
						// relative to scr_x/scr_y directly. Both branches start the object one
						// doubled pattern height above that point.
						if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
						{
							f = app.scr_x - screen_width / 2 + top_obj_make_tbl[h, 0] * 2 + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - 320 - get_ptn_height(app, i) * 2;
						}
						else
						{
							f = app.scr_x + top_obj_make_tbl[h, 0] + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - get_ptn_height(app, i) * 2;
						}

						map_top_obj_make(app, 0, f * 65535, g * 65535, i, top_obj_make_tbl[h, 2], top_obj_make_tbl[h, 3]);
					}
				}
				else if (app.map_top_obj_type == 1)
				{
					// Type 1 spawns a whole row of particles every KEY_DIR_8 frames. Particle a
					// starts near (a+1)*80 pixels, pulled back by up to 69. The row count is
					// raised for screen widths 1136 and 1067 so that wider screens are covered.
					// Patterns 9998 and 9999 are not sprites: the draw loop turns them into small
					// filled squares.
					if (app.map_top_obj_make_time % KEY_DIR_8 == 0)
					{
						if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
						{
							b = KEY_DIR_12;
							if (screen_width == 1136)
							{
								b += 4;
							}
							else if (screen_width == 1067)
							{
								b += 2;
							}

							a = 0;
							for (; a < b; a++)
							{
								map_top_obj_make(app, 1, ((a + 1) * 80 - NextRandom(app) % 70 - screen_width / 2 - screen_ofx) * 65535, (- 40 + NextRandom(app) % KEY_DIR_18 - 320) * 65535, 9998 + (NextRandom(app) & 1), 0, (NextRandom(app) % 3 + 2) * 65535);
							}
						}
						else
						{
							b = KEY_DIR_0;
							if (screen_width == 1136)
							{
								b += 2;
							}
							else if (screen_width == 1067)
							{
								b += 1;
							}

							a = 0;
							for (; a < b; a++)
							{
								map_top_obj_make(app, 1, ((a + 1) * 80 - NextRandom(app) % 70 - screen_ofx) * 65535, (- 40 + NextRandom(app) % KEY_DIR_18) * 65535, 9998 + (NextRandom(app) & 1), 0, (NextRandom(app) % 3 + 2) * 65535);
							}
						}
					}
				}
				else if (app.map_top_obj_type == 2)
				{
					if (app.map_top_obj_make_time % 600 == 0)
					{
						h = (NextRandom(app) & 7) + 8;
						// Packs a random variant 0..7, shifted by KEY_DIR_12, into the pattern
						// value. The draw loop gets the variant back with the same shift and mask
						// 255, and gets the pattern with mask 16777215. The height lookup
						// therefore masks the value before using it.
						i = top_obj_make_tbl[h, 1] | (NextRandom(app) & 7) << KEY_DIR_12;
						if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
						{
							f = app.scr_x - screen_width / 2 + top_obj_make_tbl[h, 0] * 2 + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - 320 - get_ptn_height(app, i & 16777215);
						}
						else
						{
							f = app.scr_x + top_obj_make_tbl[h, 0] + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - get_ptn_height(app, i & 16777215);
						}

						map_top_obj_make(app, 2, f * 65535, g * 65535, i, top_obj_make_tbl[h, 2], top_obj_make_tbl[h, 3]);
					}
				}
				else if (app.map_top_obj_type == 3)
				{
					if (app.map_top_obj_make_time % 600 == 0)
					{
						// Type 3 uses table rows starting at KEY_DIR_4 instead of 8. In the draw
						// loop its variant is offset by 8 inside kumo2_ctrl_tbl.
						h = (NextRandom(app) & 7) + KEY_DIR_4;
						i = top_obj_make_tbl[h, 1] | (NextRandom(app) & 7) << KEY_DIR_12;
						if (layer_zoom[1] != 1f || zoom_normal_flg != 0)
						{
							f = app.scr_x - screen_width / 2 + top_obj_make_tbl[h, 0] * 2 + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - 320 - get_ptn_height(app, i & 16777215);
						}
						else
						{
							f = app.scr_x + top_obj_make_tbl[h, 0] + NextRandom(app) % KEY_ALL_WORK_IDX - 60;
							g = app.scr_y - get_ptn_height(app, i & 16777215);
						}

						map_top_obj_make(app, 3, f * 65535, g * 65535, i, top_obj_make_tbl[h, 2], top_obj_make_tbl[h, 3]);
					}
				}
			}

			u = app.map_top_obj_wind * 65535;
			__setColor(app, 16777215);
			// Clipping is off for the whole loop so that objects in the screen_ofx margins are
			// drawn, and it is turned back on at the end.
			clip_enable_flg = false;
			a = 0;
			for (; a < 400; a++)
			{
				if (app.map_top_obj_use[a] >= 0)
				{
					if (app.map_top_obj_use[a] == 0)
					{
						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
							app.map_top_obj_y[a] += app.map_top_obj_spdy[a];
						}

						f = app.map_top_obj_x[a] / 65535 - app.scr_x;
						g = app.map_top_obj_y[a] / 65535 - app.scr_y;
					}
					else if (app.map_top_obj_use[a] == 1)
					{
						if (app.rireki_disp_flg == 0)
						{
							// Adds a jitter of -32767, 0 or 32767 (about half a pixel) and a fall
							// of 0..2 pixels plus the particle's own speed. Wind moves a particle
							// only while it is inside the band from -screen_ofx to 960+screen_ofx.
							app.map_top_obj_x[a] += r[NextRandom(app) % 3];
							app.map_top_obj_y[a] += NextRandom(app) % 3 * 65535 + app.map_top_obj_spdy[a];
							if (app.map_top_obj_x[a] / 65535 >= - screen_ofx && app.map_top_obj_x[a] / 65535 < 960 + screen_ofx)
							{
								app.map_top_obj_x[a] += u;
							}
						}

						f = app.map_top_obj_x[a] / 65535;
						g = app.map_top_obj_y[a] / 65535;
						// With wind blowing, a particle that has just left one side, within 10
						// pixels of the edge, reappears on the other side. The largest wind, 8,
						// plus the jitter stays under 10, so a particle cannot jump past that
						// window. The draw position f, g was taken before the wrap.
						if (app.map_top_obj_wind != 0)
						{
							if (app.map_top_obj_x[a] / 65535 >= 960 + screen_ofx && app.map_top_obj_x[a] / 65535 < 960 + screen_ofx + 10)
							{
								app.map_top_obj_x[a] = - screen_ofx * 65535;
							}
							else if (app.map_top_obj_x[a] / 65535 < - screen_ofx && app.map_top_obj_x[a] / 65535 > - screen_ofx - 10)
							{
								app.map_top_obj_x[a] = (960 + screen_ofx - 1) * 65535;
							}
						}
					}
					else if (app.map_top_obj_use[a] == 2)
					{
						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
							app.map_top_obj_y[a] += app.map_top_obj_spdy[a];
						}

						f = app.map_top_obj_x[a] / 65535 - app.scr_x;
						g = app.map_top_obj_y[a] / 65535 - app.scr_y;
					}
					else if (app.map_top_obj_use[a] == 3)
					{
						if (app.rireki_disp_flg == 0)
						{
							app.map_top_obj_x[a] += app.map_top_obj_spdx[a];
							app.map_top_obj_y[a] += app.map_top_obj_spdy[a];
						}

						f = app.map_top_obj_x[a] / 65535 - app.scr_x;
						g = app.map_top_obj_y[a] / 65535 - app.scr_y;
					}

					if (app.rireki_disp_flg == 0)
					{
						app.map_top_obj_time[a]++;
					}

					// Any object whose screen y reaches 960 frees its slot and is not drawn that
					// frame.
					if (g >= 960)
					{
						app.map_top_obj_use[a] = - 1;
					}
					else if (app.map_top_obj_ptn[a] >= 0)
					{
						if (app.map_top_obj_use[a] == 2)
						{
							w = app.map_top_obj_ptn[a] >> KEY_DIR_12 & 255;
							i = app.map_top_obj_ptn[a] & 16777215;

							b = 0;
							// Each of three channels runs a triangle wave from
							// kumo2_ctrl_tbl[w,b,0] to [w,b,1] and back over a period of [w,b,2]
							// frames. For example, with values 80 and 100 and period 120, time 30
							// gives 80+20*30/60 = 90, and time 90 gives 100-20*30/60 = 90. Channel
							// 2 and channel 1 are the horizontal and vertical scales in percent.
							// Channel 0 goes in the slot that draw_title fills with 100.
							for (; b < 3; b++)
							{
								y = app.map_top_obj_time[a] % kumo2_ctrl_tbl[w, b, 2];
								z = kumo2_ctrl_tbl[w, b, 2];
								if (y < z / 2)
								{
									ah[b] = kumo2_ctrl_tbl[w, b, 0] + (kumo2_ctrl_tbl[w, b, 1] - kumo2_ctrl_tbl[w, b, 0]) * y / (z / 2);
								}
								else
								{
									y = y - z / 2;
									ah[b] = kumo2_ctrl_tbl[w, b, 1] + (kumo2_ctrl_tbl[w, b, 0] - kumo2_ctrl_tbl[w, b, 1]) * y / (z / 2);
								}
							}

							// all_ptn holds four ints per pattern at i*4: source x, y, width and
							// height. The scaled sprite is shifted back by half its scaled size so
							// that it grows and shrinks around f, g. The color comes from
							// kumo2_col_tbl for the current map.
							v = app.all_idx[i];
							h = i * 4;
							x = kumo2_col_tbl[app.scr_hensu[299] - 1];
							SprReqSubRGB(shared_data.all_img[v], f - app.all_ptn[h + 2] * ah[2] / 100 / 2, g - app.all_ptn[h + 3] * ah[1] / 100 / 2, app.all_ptn[h], app.all_ptn[h + 1], app.all_ptn[h + 2], app.all_ptn[h + 3], 0, 0, ah[2] / 100f, ah[1] / 100f, 0, 0, 0, ah[0], x);
						}
						else if (app.map_top_obj_use[a] == 3)
						{
							w = (app.map_top_obj_ptn[a] >> KEY_DIR_12 & 255) + 8;
							i = app.map_top_obj_ptn[a] & 16777215;

							b = 0;
							for (; b < 3; b++)
							{
								y = app.map_top_obj_time[a] % kumo2_ctrl_tbl[w, b, 2];
								z = kumo2_ctrl_tbl[w, b, 2];
								if (y < z / 2)
								{
									ah[b] = kumo2_ctrl_tbl[w, b, 0] + (kumo2_ctrl_tbl[w, b, 1] - kumo2_ctrl_tbl[w, b, 0]) * y / (z / 2);
								}
								else
								{
									y = y - z / 2;
									ah[b] = kumo2_ctrl_tbl[w, b, 1] + (kumo2_ctrl_tbl[w, b, 0] - kumo2_ctrl_tbl[w, b, 1]) * y / (z / 2);
								}
							}

							v = app.all_idx[i];
							h = i * 4;
							x = kumo2_col_tbl[app.scr_hensu[299] - 1];
							SprReqSubRGB(shared_data.all_img[v], f - app.all_ptn[h + 2] * ah[2] / 100 / 2, g - app.all_ptn[h + 3] * ah[1] / 100 / 2, app.all_ptn[h], app.all_ptn[h + 1], app.all_ptn[h + 2], app.all_ptn[h + 3], 0, 0, ah[2] / 100f, ah[1] / 100f, 0, 0, 0, ah[0], x);
						}
						else if (app.map_top_obj_use[a] == 0)
						{
							draw_ptn_sub(app, app.map_top_obj_ptn[a], f, g, 200, 200, 0);
						}
						else if (app.map_top_obj_ptn[a] == 9998)
						{
							_fillRect(f, g, 5, 5);
						}
						else if (app.map_top_obj_ptn[a] == 9999)
						{
							_fillRect(f, g, 3, 3);
						}
						else
						{
							draw_ptn(app, app.map_top_obj_ptn[a], f, g);
						}
					}
				}
			}

			clip_enable_flg = true;
		}
	}

	/// <summary>
	/// Adds a pixel offset, converted to fixed point, to every live type 0 object while the
	/// world-map effect is on. Types 1 to 3 are not moved.
	/// </summary>
	private void map_top_obj_ofs_add(gameSystem.GameLib app, int ofx, int ofy)
	{
		int a;
		if (world_map_chk(app.scr_hensu[299]) == 0 && app.map_top_obj_on != 0)
		{
			for (a = 0; a < 400; a++)
			{
				if (app.map_top_obj_use[a] >= 0)
				{
					if (app.map_top_obj_use[a] == 0)
					{
						app.map_top_obj_x[a] += ofx * 65535;
						app.map_top_obj_y[a] += ofy * 65535;
					}
				}
			}
		}
	}

	private short get_ply_ptn(gameSystem.GameLib app, int chr)
	{
		short a = (short)(KEY_DIR_ANA_ALL + chr);
		return a;
	}

	private int item_icon_ptn_get(gameSystem.GameLib app, int item_no)
	{
		int a = get_item_icon(item_no);
		return a;
	}

	/// <summary>
	/// The random state in srnd_x..srnd_w is saved, advanced by Millisecond % 100 (0 to 99) draws
	/// so that the first three title clouds differ from run to run, and then restored. The random
	/// sequence after this method is therefore the same as before it.
	/// </summary>
	private void draw_title_init(gameSystem.GameLib app)
	{
		int a;
		int b;
		int[] f =
		{
			200,
			400,
			600,
			800
		};
		long g;
		long h;
		long i;
		long r;
		System.DateTime u;
		u = System.DateTime.Now;
		app.title_bg_cnt = 0;
		app.title_bg_cnt2 = 0;
		app.title_bg_add = 32767;
		a = 0;
		for (; a < 10; a++)
		{
			app.title_bg_use[a] = 0;
		}

		g = app.srnd_x;
		h = app.srnd_y;
		i = app.srnd_z;
		r = app.srnd_w;
		b = u.Millisecond % 100;
		a = 0;
		for (; a < b; a++)
		{
			NextRandom(app);
		}

		a = 0;
		for (; a < 3; a++)
		{
			app.title_bg_use[a] = 1;
			// The cloud x is fixed point (one of 200, 400, 600 or 800 plus a*KEY_DIR_18, times
			// 65535). The y is used as plain pixels, and the speed is subtracted from the
			// fixed-point x each frame.
			app.title_bg_x[a] = (f[NextRandom(app) % 4] + a * KEY_DIR_18) * 65535;
			app.title_bg_y[a] = title_bg_y_tbl[NextRandom(app) % 4];
			app.title_bg_spd[a] = title_bg_spd_tbl[NextRandom(app) % 3];
		}

		app.srnd_x = g;
		app.srnd_y = h;
		app.srnd_z = i;
		app.srnd_w = r;
	}

	private void draw_title(gameSystem.GameLib app)
	{
		int a;
		int b;
		int f;
		int g;
		g = KEY_DIR_18;
		clip_enable_flg = false;
		// The background image is stretched to 1136 by 640 and drawn at x -88 with clipping off,
		// so it also fills the wider screen margins.
		SprReqSubF(shared_data.all_img[2], - 88, 0, - 1, - 1, - 1, - 1, 0, 0, 1136f / Iget_image_width(2), 640f / Iget_image_height(2), 0, - 1, 0, 100, 100);
		clip_enable_flg = true;
		f = 1800;
		int h;
		int i;
		// Every 1000 frames a new cloud starts at the right edge in the first free of 10 slots; if
		// none is free, no cloud is added. The counter wraps at 30000, a multiple of 1000, so the
		// spacing stays even.
		if (app.title_bg_cnt2 % 1000 == 0)
		{
			i = 0;
			for (; i < 10; i++)
			{
				if (app.title_bg_use[i] == 0)
				{
					app.title_bg_use[i] = 1;
					app.title_bg_x[i] = screen_width * 65535;
					app.title_bg_y[i] = title_bg_y_tbl[NextRandom(app) % 4];
					app.title_bg_spd[i] = title_bg_spd_tbl[NextRandom(app) % 3];
					break;
				}
			}
		}

		app.title_bg_cnt2++;
		if (app.title_bg_cnt2 >= 30000)
		{
			app.title_bg_cnt2 = 0;
		}

		i = 0;
		for (; i < 10; i++)
		{
			if (app.title_bg_use[i] != 0)
			{
				// Index 1800 is pattern 450 times 4 in all_ptn, the same pattern as the image
				// all_idx[450]. A cloud is freed once its right edge passes -screen_ofx.
				SprReqSubRGB(shared_data.all_img[app.all_idx[450]], app.title_bg_x[i] / 65535, app.title_bg_y[i], app.all_ptn[f], app.all_ptn[f + 1], app.all_ptn[f + 2], app.all_ptn[f + 3], 0, 0, 1f, 1f, 0, 0, 0, 100, 16777215);
				app.title_bg_x[i] = app.title_bg_x[i] - app.title_bg_spd[i];
				if (app.title_bg_x[i] / 65535 < - screen_ofx - app.all_ptn[f + 2])
				{
					app.title_bg_use[i] = 0;
				}
			}
		}

		if (app.logo_cnt != - 1)
		{
			f = 1780;
			// The wave amplitude falls linearly from 200 to 0 as logo_cnt goes from 0 to the logo
			// height H (index 1780 is pattern 445). For example, H = 200 and logo_cnt = 100 give
			// 200 - 65535*100/65535 = 100.
			app.title_bg_cnt = 200 - 200 * 65535 / app.all_ptn[f + 3] * app.logo_cnt / 65535;
			b = 0;
			// r rises by 91020/65535, about 1.39, per logo_idx step and is capped at 100. The cap
			// is reached at logo_idx 73.
			int r = 91020 * app.logo_idx / 65535;
			if (r > 100)
			{
				r = 100;
			}

			i = 0;
			// The logo is drawn as H/2 strips, each two rows high, and each strip is shifted
			// sideways by amplitude times cos_get of its phase. The phase steps 360/(H/2) degrees
			// per strip and moves with logo_cnt, and the do loop reduces it to below 360.
			for (; i < app.all_ptn[f + 3] / 2; i++)
			{
				h = 360 * 65535 / (app.all_ptn[f + 3] / 2) * (i + app.logo_cnt);
				h = h / 65535;
				if (h >= 360)
				{
					do
					{
						h = h - 360;
					}
					while (h >= 360);
				}

				a = app.title_bg_cnt * cos_get(h);
				SprReqSub(shared_data.all_img[app.all_idx[445]], 480 - app.all_ptn[f + 2] / 2 + a / 65536, b + g + 2 * i, app.all_ptn[f], app.all_ptn[f + 1] + 2 * i, app.all_ptn[f + 2], 2, 0, 0, 100, 100, 0, - 1, 0, r, 100);
			}

			// logo_cnt grows by 4 per frame. When it passes H it becomes -1, and from then on the
			// logo is drawn still, in one piece.
			app.logo_cnt += 4;
			app.logo_idx++;
			if (app.logo_cnt > app.all_ptn[f + 3])
			{
				app.logo_cnt = - 1;
			}
		}
		else
		{
			draw_ptn(app, 445, 480 - get_ptn_width(app, 445) / 2, 0 + g);
		}

		_drawImageNum(app, 3, 480 - Iget_image_width(3) / 2, 604);
	}

	/// <summary>
	/// Returns 1 when tag appears in the first 200 entries of btl_tag_set_tbl, else 0.
	/// </summary>
	private int tag_sel_chk(gameSystem.GameLib app, int tag)
	{
		int a;
		int b = 0;
		for (a = 0; a < 200; a++)
		{
			if (app.btl_tag_set_tbl[a] == tag)
			{
				b = 1;
				break;
			}
		}

		return b;
	}

	private int game_save(gameSystem.GameLib app, long timew, int save_no)
	{
		int a;
		int b;
		int f = 1;
		// timew is stored raw as four 16-bit pieces at the shifts shown. It is then converted to
		// whole seconds, split into hours in [284] and leftover seconds in [285]. For example,
		// 7265000 ms gives 7265 s, which is 2 hours and 65 seconds.
		app.startGameTime = currentTimeMillis();
		app.scr_hensu[280] = (short)(timew & 0xffffL);
		app.scr_hensu[281] = (short)(timew >> KEY_DIR_4 & 0xffffL);
		app.scr_hensu[282] = (short)(timew >> KEY_DIR_20 & 0xffffL);
		app.scr_hensu[283] = (short)(timew >> KEY_DIR_SHARP & 0xffffL);
		timew = timew / 1000L;
		app.scr_hensu[284] = (short)(timew / 3600L);
		timew = timew % 3600L;
		app.scr_hensu[285] = (short)timew;
		sp_chr_save(app, app.scr_hensu[299], app.scr_hensu[300]);
		if (app.yuka_dam_ptn != - 1)
		{
			app.scr_hensu[1081] = app.yuka_dam_posx;
			app.scr_hensu[1082] = app.yuka_dam_posy;
			app.scr_hensu[1080] = app.yuka_dam_ptn;
		}

		// mem_flg and mem_hensu take copies of the state before the slot-specific changes below.
		a = 0;
		for (; a < 2000; a++)
		{
			app.mem_flg[a] = app.scr_flg[a];
		}

		a = 0;
		for (; a < 2000; a++)
		{
			app.mem_hensu[a] = app.scr_hensu[a];
		}

		// Slot 3 records the player's object position and facing in both arrays unless
		// clr_save_flg is set. The other slots pass the stored values to q_save instead.
		if (save_no == 3)
		{
			if (app.clr_save_flg == 0)
			{
				app.mem_hensu[294] = app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
				app.mem_hensu[295] = app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
				app.mem_hensu[1110] = app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
			}
		}
		else
		{
			q_save(app, app.scr_hensu[294], app.scr_hensu[295], app.scr_hensu[1110]);
		}

		// The record is 6000 bytes: flags in bytes 0..1999, then 2000 shorts from offset 2000. It
		// is saved under index 2 + save_no.
		data_move_byte2byte(app.any_buff, app.scr_flg, 0, 0, 2000);
		data_move_short2byte(app.any_buff, app.scr_hensu, 2000, 0, 2000);
		b = data_idx_save(app, app.any_buff, 2 + save_no, 0, 6000);
		// For slots 0 to 2, the last slot used goes into sys_save[4], and the system data and the
		// kakin_hensu array are saved as well. A successful slot 3 save sets the marker that
		// quick_save_chk reads.
		if (save_no < 3)
		{
			app.sys_save[4] = (sbyte)save_no;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			set_kakin_event_flg(app, 1);
			data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
		}
		else if (b > 0)
		{
			app.sys_save[KEY_DIR_5] = 1;
			data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
		}

		if (b < 0 || f < 0)
		{
			b = - 1;
		}

		return b;
	}

	/// <summary>
	/// Clears all flags and variables, then reads the 6000-byte record in the same layout game_save
	/// writes. Values missing from the file therefore stay zero.
	/// </summary>
	private void game_load(gameSystem.GameLib app, int load_no)
	{
		int a = 0;
		for (; a < 2000; a++)
		{
			app.scr_flg[a] = 0;
			app.mem_flg[a] = 0;
		}

		a = 0;
		for (; a < 2000; a++)
		{
			app.scr_hensu[a] = 0;
			app.mem_hensu[a] = 0;
		}

		data_idx_load(app, app.any_buff, 2 + load_no, 6000);
		data_move_byte2byte(app.scr_flg, app.any_buff, 0, 0, 2000);
		data_move_byte2short(app.scr_hensu, app.any_buff, 0, 2000, 2000);
		get_kakin_event_flg(app);
		// Flags KEY_DIR_17 and 185 are always rewritten from shared_data.crack_flg and sys_save,
		// so the values stored in the save are ignored.
		if (shared_data.crack_flg == 0)
		{
			app.scr_flg[KEY_DIR_17] = 0;
		}
		else
		{
			app.scr_flg[KEY_DIR_17] = 1;
		}

		app.scr_flg[185] = 0;
		if (shared_data.crack_flg != 0)
		{
			app.scr_flg[185] = 2;
		}
		else if (app.sys_save[KEY_DIR_20] != 0)
		{
			app.scr_flg[185] = 1;
		}

		// Only slot 3 refreshes mem_flg and mem_hensu from the loaded data before load_set. For
		// the other slots they keep the zeros written above.
		if (load_no < 3)
		{
			load_set(app, false);
		}
		else
		{
			a = 0;
			for (; a < 2000; a++)
			{
				app.mem_flg[a] = app.scr_flg[a];
			}

			a = 0;
			for (; a < 2000; a++)
			{
				app.mem_hensu[a] = app.scr_hensu[a];
			}

			load_set(app, true);
		}

		game_q_save_flg = 1L;
		app.bk_layer_zoom = 0f;
		app.game_load_flg = 1;
	}

	/// <summary>
	/// Returns 1 once a slot 3 save has succeeded, as marked in game_save.
	/// </summary>
	private int quick_save_chk(gameSystem.GameLib app)
	{
		int a = 0;
		if (app.sys_save[KEY_DIR_5] != 0)
		{
			a = 1;
		}

		return a;
	}

	private void cock_half_wait_init(gameSystem.GameLib app)
	{
		// No wait is needed while a direction is held (key_deg not -1) or an iCade move key is
		// down. Otherwise the wait starts at KEY_DIR_28 and the alpha is reset to 100.
		if (shared_data.key_deg != - 1 || icade_move_key_on())
		{
			app.cock_half_wait = 0;
		}
		else
		{
			app.cock_half_wait = KEY_DIR_28;
			app.cock_draw_alpha = 100;
		}
	}

	/// <summary>
	/// Reads up to 524288 bytes from the table's file for this map and type, and returns
	/// file_read's result. An empty file name skips the read and returns 1.
	/// </summary>
	private int map_data_read(gameSystem.GameLib app, int type, int idx, sbyte[] data)
	{
		int a = - 1;
		if (map_ptn_file_tbl[idx][type].Length > 0)
		{
			a = file_read(map_ptn_file_tbl[idx][type], data, 0, 524288);
		}
		else
		{
			a = 1;
		}

		return a;
	}

	private bool party_col_chg_chk(gameSystem.GameLib app, int mode)
	{
		return party_col_chg_chk_sub(app, app.scr_hensu, mode);
	}

	/// <summary>
	/// True when hensu[KEY_DIR_10] is at least 190. A nonzero mode also needs hensu[KEY_DIR_12] to
	/// be below KEY_DIR_18. The array is a parameter, so the same test can run on any copy of the
	/// variables.
	/// </summary>
	private bool party_col_chg_chk_sub(gameSystem.GameLib app, short[] hensu, int mode)
	{
		bool a = false;
		if (hensu[KEY_DIR_10] >= 190)
		{
			a = true;
		}

		if (a && mode != 0 && hensu[KEY_DIR_12] >= KEY_DIR_18)
		{
			a = false;
		}

		return a;
	}

	/// <summary>
	/// Returns 10 on the world map, and on local maps whose table has no entry for the player's
	/// area. Each table row is a list of (area, limit) pairs, and the first matching pair wins.
	/// </summary>
	private int map_zoom_limit_chk(gameSystem.GameLib app)
	{
		int a;
		int b;
		int f = 10;
		if (world_map_chk(app.scr_hensu[299]) != 0)
		{
			b = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
			for (a = 0; a < map_zoom_limit_tbl[app.scr_hensu[299] - 1].Length; a += 2)
			{
				if (map_zoom_limit_tbl[app.scr_hensu[299] - 1][a] == b)
				{
					f = map_zoom_limit_tbl[app.scr_hensu[299] - 1][a + 1];
					break;
				}
			}
		}

		return f;
	}

	/// <summary>
	/// Returns 0 for map 0 and map KEY_DIR_21, which callers treat as the world map. Any other map
	/// number is returned unchanged, so callers can use value - 1 as a table row.
	/// </summary>
	private int world_map_chk(int map_no)
	{
		if (map_no == 0 || map_no == KEY_DIR_21)
		{
			map_no = 0;
		}

		return map_no;
	}

	private int now_world_chk(gameSystem.GameLib app)
	{
		int a;
		// && binds tighter than ||, so the result is 0 for maps up to 5, for KEY_DIR_1 to
		// KEY_DIR_10, and for KEY_DIR_17 to KEY_DIR_18; every other map gives 1.
		if (app.scr_hensu[299] <= 5 || app.scr_hensu[299] >= KEY_DIR_1 && app.scr_hensu[299] <= KEY_DIR_10 || app.scr_hensu[299] >= KEY_DIR_17 && app.scr_hensu[299] <= KEY_DIR_18)
		{
			a = 0;
		}
		else
		{
			a = 1;
		}

		return a;
	}

	private int get_item_icon(int item_no)
	{
		int a;
		int b = - 1;
		// Each row is [icon pattern, first item, end item], with the end excluded. For example,
		// item 100 falls in 90..111 and gives 318. Items below 0 or from 435 up return -1.
		int[,] f = new int[,]{ {330,0,90 }, {318,90,112 }, {319,112,134 }, {320,134,156 }, {321,156,177 }, {322,177,198 }, {328,198,257 }, {329,257,379 }, {331,379,435 } };
		for (a = 0; a < f.GetLength(0); a++)
		{
			if (item_no >= f[a, 1] && item_no < f[a, 2])
			{
				b = f[a, 0];
				break;
			}
		}

		return b;
	}

	private int get_skill_icon(int skill_no)
	{
		int a;
		int b = - 1;
		// Uses the same row layout as get_item_icon. For example, skill 70 falls in 60..83 and
		// gives 326; skills outside every row return -1.
		int[,] f = new int[,]{ {323,0,KEY_DIR_8 }, {324,KEY_DIR_8,KEY_DIR_28 }, {325,KEY_DIR_28,60 }, {326,60,84 }, {318,84,97 }, {319,97,110 }, {320,110,123 }, {321,123,136 }, {322,136,149 } };
		for (a = 0; a < f.GetLength(0); a++)
		{
			if (skill_no >= f[a, 1] && skill_no < f[a, 2])
			{
				b = f[a, 0];
				break;
			}
		}

		return b;
	}

	private void use_zoku_icon_draw(gameSystem.GameLib app, int x, int y, int sel, int active)
	{
		int a;
		int b;
		int f = 0;
		// The leading offset grows by 81, half the 162 spacing, for each icon fewer than 3, so the
		// group stays centered: 3 icons start at 81, 2 at 162 and 1 at 243.
		if (app.use_zoku_max == 3)
		{
			f = 81;
		}
		else if (app.use_zoku_max == 2)
		{
			f = 162;
		}
		else if (app.use_zoku_max == 1)
		{
			f = 243;
		}

		for (a = 0; a < app.use_zoku_max; a++)
		{
			b = 100;
			if (a == sel)
			{
				b = icade_col_par_get();
			}

			draw_ptn_sub2(app, 296 + app.use_zoku_tbl[a], x + f + a * 162, y, 100, 100, 0, 100, b, 0, 0, 0, 0, 0, 0);
			// Touch areas for the icons are registered only when no menu bit in mask 1056896 is
			// set and no dialog is open. Icon a gets key id KEY_DIR_0 + a.
			if ((app.mnuFlg & 1056896) == 0 && app.dialogFlg == 0)
			{
				sys_key_req(KEY_DIR_0 + a, x + f + a * 162, y, get_ptn_width(app, 296 + app.use_zoku_tbl[a]), get_ptn_height(app, 296 + app.use_zoku_tbl[a]), 1, 2);
			}
		}
	}

	/// <summary>
	/// Draws the base portrait, then the face, mouth and extra-part overlays as pattern offsets
	/// from base_ptn. face_pos_tbl rows hold x, y pairs for the face [0,1], the mouth [2,3] and two
	/// extra parts [4..7]. A nonzero tere_type picks faces from offset 10 + face_type, even when
	/// face_type is 0, and uses a fixed face position for portrait 2. Without it, face_type 0 draws
	/// no face overlay. Portrait 2 never draws extra parts, and a part offset below 0 means that
	/// part is absent.
	/// </summary>
	private void msg_bup_draw(gameSystem.GameLib app, int x, int y, int bup_chr, int base_ptn, int face_type, int mouth_type, int tere_type)
	{
		draw_ptn(app, base_ptn, x, y);
		int a;
		int b;
		int f = - 1;
		int g = - 1;
		a = x + face_pos_tbl[bup_chr][0];
		b = y + face_pos_tbl[bup_chr][1];
		if (tere_type != 0)
		{
			f = base_ptn + face_ptn_ofs_tbl[10 + face_type];
			if (bup_chr == 2)
			{
				a = x + 196;
				b = y + 191;
			}
		}
		else if (face_type > 0)
		{
			f = base_ptn + face_ptn_ofs_tbl[0 + (face_type - 1)];
		}

		if (f >= 0)
		{
			draw_ptn(app, f, a, b);
		}

		if (mouth_type > 0)
		{
			g = base_ptn + face_ptn_ofs_tbl[KEY_DIR_9 + (mouth_type - 1)];
		}

		if (g >= 0)
		{
			draw_ptn(app, g, x + face_pos_tbl[bup_chr][2], y + face_pos_tbl[bup_chr][3]);
		}

		if (bup_chr != 2)
		{
			if (bup_add_parts_ofs_tbl[bup_chr][0] >= 0)
			{
				draw_ptn(app, base_ptn + bup_add_parts_ofs_tbl[bup_chr][0], x + face_pos_tbl[bup_chr][4], y + face_pos_tbl[bup_chr][5]);
			}

			if (bup_add_parts_ofs_tbl[bup_chr][1] >= 0)
			{
				draw_ptn(app, base_ptn + bup_add_parts_ofs_tbl[bup_chr][1], x + face_pos_tbl[bup_chr][6], y + face_pos_tbl[bup_chr][7]);
			}
		}
	}

	private long get_map_next_dest(gameSystem.GameLib app)
	{
		int[] a =
		{
			258,
			1083,
			1084
		};
		int b;
		int f;
		long g = 0L;
		for (f = a.Length, b = 0; b < f; b++)
		{
			// Word b of the three variables is shifted left by b*KEY_DIR_4, so the result is the
			// bit set written by set_map_next_dest.
			g |= (long)(app.scr_hensu[a[b]] & 65535) << (b * KEY_DIR_4 & 63);
		}

		return g;
	}

	private void set_map_next_dest(gameSystem.GameLib app, int next, int clr)
	{
		int[] a =
		{
			258,
			1083,
			1084
		};
		int b;
		int f;
		// Bit next % KEY_DIR_4 of word next / KEY_DIR_4 is set when clr is 0 and cleared
		// otherwise. next must be below 3*KEY_DIR_4, or the word index runs past the three-entry
		// table.
		b = next / KEY_DIR_4;
		f = next % KEY_DIR_4;
		if (clr == 0)
		{
			app.scr_hensu[a[b]] |= (short)(1 << f);
		}
		else
		{
			app.scr_hensu[a[b]] &= (short)~(1 << f);
		}
	}

	private int map_half_poly_chk(gameSystem.GameLib app)
	{
		int a = 0;
		// scr_hensu[KEY_DIR_26] holds a stop-area index plus 1, and 0 turns the check off. Because
		// map_stop_area_chk returns 0 outside every area, a stored value of 1 also matches when
		// the player is in no area.
		if (app.scr_hensu[KEY_DIR_26] > 0 && app.scr_hensu[KEY_DIR_26] - 1 == map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]))
		{
			a = 1;
		}

		return a;
	}

	private void map_half_poly_draw(gameSystem.GameLib app)
	{
		// Fills the whole screen width, starting at the left margin -screen_ofx, with the fixed
		// color value passed here.
		fillRectRGB(- screen_ofx, 0, screen_width, screen_height, 2134070647, 0, 1);
	}
}
