public partial class gameSystem
{
		/// <summary>
		/// Applies one attack as max separate hits on target idx, or with flg 99 only queues the
		/// hit sounds. In the damage path each hit's value is recomputed from the original dam:
		/// mode 0 halves it, any other mode divides it by max, and a nonzero original never drops
		/// below 1. For example, dam 10 over max 3 gives 5 per hit in mode 0 and 3 per hit
		/// otherwise. Hit n is displayed with delay wait + n.
		/// </summary>
		private void plu_hit_dam_set(GameLib app, int idx, int dam, int wait, int max, int mode, int use_idx, int flg)
		{
				int n;

				// The original value is kept so that every hit starts from the same base and
				// halving or dividing never compounds across iterations.
				int org = dam;

				// The running total is cleared only for real damage; a sound-only call with flg 99
				// leaves the total from the previous damage call untouched.
				if (flg != 99)
				{
						app.all_damage_point = 0;
				}
				for (n = 0; n < max; n++)
				{
						if (flg != 99)
						{
								dam = org;
								// A zero original skips the division and the minimum-of-1 clamp,
								// so a zero-damage attack stays zero on every hit.
								if (org != 0)
								{
										if (mode == 0)
										{
												dam >>= 1;
										}
										else
										{
												dam /= max;
										}
										if (dam <= 0)
										{
												dam = 1;
										}
								}
								// A hit can be forced to 0 when all of these hold: the target's
								// btl_chr_def entry is -1, flg is not 6, ace_soubi_chk returns 0
								// for use_idx with 353, and a random roll in 0..99 is below
								// KEY_DIR_ANA_ALL. The roll is taken only when the earlier tests
								// pass, because && short-circuits.
								if (app.btl_chr_def[idx] == -1 && flg != 6 && ace_soubi_chk(app, use_idx, 353) == 0 && (NextRandom(app) % 100) < KEY_DIR_ANA_ALL)
										dam = 0;

								// dam_draw_req_sub receives the per-hit delay and returns the
								// value used from here on. All later bookkeeping uses that
								// returned value, not the computed one.
								dam = dam_draw_req_sub(app, idx, dam, wait + n, flg);
								// The total adds the negated value, so it has the opposite sign to
								// what dam_draw_req_sub returned.
								app.all_damage_point += dam * -1;
								// Per-target accumulation, overkill counting and combo counting
								// happen only when non_death_chk returns 0. all_damage_point above
								// is updated either way.
								if (non_death_chk(app, idx) == 0)
								{
										app.dam_keep_tbl[idx] += dam * -1;
										if (dam != 0)
										{
												// Once the damage accumulated in dam_keep_tbl
												// reaches the target's btl_chr_hp, every further
												// nonzero hit adds one to over_kill_num.
												if (app.btl_chr_hp[idx] <= app.dam_keep_tbl[idx])
														app.over_kill_num[idx]++;
												skl_combo_num_add(app, use_idx);
										}
								}
								// The draw slot cycles through 0..6 and wraps on the seventh hit.
								// Consecutive hits therefore use different slots.
								app.dam_draw_position++;
								if (app.dam_draw_position >= 7)
								{
										app.dam_draw_position = 0;
								}
						}
						else
						{
								// Sounds are queued with delays only when sys_save[KEY_DIR_10] is
								// 1 and auto battle is off. Otherwise a sound request is issued
								// immediately for every hit.
								if (app.sys_save[KEY_DIR_10] == 1 && app.btl_auto_flg == false)
								{
										int i;
										// Each sound takes the first slot holding -1 among 200. If
										// no slot is free, that hit's sound is dropped without any
										// error.
										for (i = 0; i < 200; i++)
										{
												if (shared_data.req_dam_sound[i] == -1)
												{
														// Sound delays step by 2 per hit, for example wait 4
														// gives 4, 6 and 8 for three hits. Damage delays
														// above step by 1.
														shared_data.req_dam_sound[i] = (short)(wait + (n<<1));
														// snd_set_idx_max is raised to one past the highest
														// slot used, so anything scanning the table can stop
														// there.
														if (app.snd_set_idx_max < i + 1)
																app.snd_set_idx_max = (short)(i + 1);
														break;
												}
										}
								}
								else
								{
										snd_req_sub(app, 14, 1);
								}
						}
				}
				// After the loop n equals max, so the stored value is the delay of the last hit on
				// a step-2 scale, e.g. wait 4 and max 3 give 8. With max 0 it becomes wait - 2.
				// The cast to sbyte keeps only the low 8 bits.
				if (flg != 99)
				{
						app.keep_atk_wait = (sbyte)(wait + ((n - 1) << 1));
				}
				else
				{
						app.keep_snd_wait = (sbyte)(wait + ((n - 1) << 1));
				}
		}

		private void chr_non_draw_req(GameLib app, int skl_no, int chr_no)
		{
		}

		private void dam_sound_req(GameLib app, int skl_idx, int num, int wait)
		{
		}

		/// <summary>
		/// Allocates the inner arrays of the jagged tables in app, in shared_data and in this
		/// class's own fields. The outer arrays must already exist and be at least as long as each
		/// loop bound, or indexing throws. This must run before any code reads these tables, and
		/// effect_work_init runs last, after every allocation.
		/// </summary>
		private void app_mem_init(GameLib app)
		{
				int n;

				for (n = 0; n < 250; n++)
				{
						// The map grids are 250 rows of 250 entries each. Row n is created for all
						// three grids in the same pass.
						app.map_emy_data[n] = new sbyte[250];
						app.map_ex_data[n] = new sbyte[250];
						app.map_ex_data_hit[n] = new short[250];
				}
				for (n = 0; n < KEY_DIR_ANA_ALL; n++)
				{
						app.scr_stop[n] = new short[4];
				}
				for (n = 0; n < 100; n++)
				{
						app.map_worp[n] = new sbyte[11];
				}
				for (n = 0; n < 3; n++)
				{
						app.sav_tmp_dat[n] = new short[114];
						app.sav_tmp_dat_name[n] = new string[6];
				}
				for (n = 0; n < 4; n++)
				{
						app.map_item_max_keep_tbl[n] = new sbyte[2];
						app.lvup_cnt[n] = new sbyte[5];
						app.lvup_ani[n] = new sbyte[5];
				}
				for (n = 0; n < 6; n++)
				{
						app.map_mon_put_dat[n] = new short[2];
				}
				for (n = 0; n < 3; n++)
				{
						app.map_mon_pat_tbl[n] = new short[6];
				}

				for (n = 0; n < 6; n++)
				{
						app.monster_dat_tbl[n] = new int[KEY_DIR_10];
						app.btl_emy_pos_ofs[n] = new short[2];
						app.btl_mon_ev_cnt[n] = new sbyte[KEY_DIR_8];
						app.steal_end_chk[n] = new bool[3]; 
						app.btl_mon_ev_chk[n] = new bool[KEY_DIR_8];
						app.btl_emy_skill[n] = new short[5];
				}
				for (n = 0; n < 7; n++)
				{
						app.monster_dat_tbl_uni[n] = new int[KEY_DIR_10];
				}
				for (n = 0; n < 300; n++)
				{
						app._tex_size[n] = new short[2];
				}
				for (n = 0; n < 5; n++)
				{
						app.btl_get_skill[n] = new short[KEY_DIR_18];
						app.btl_chr_jskill_per[n] = new short[KEY_DIR_3];
						app.jinkei_pos_buf[n] = new short[2];
						app.jinkei_mov_add[n] = new short[2];
				}
				for (n = 0; n < 7; n++)
				{
						app.ran_move_tag_pos[n] = new short[2];
				}
				int l;

				for (n = 0; n < 200; n++)
				{
						app.req_dam_tbl[n] = new short[9];
						// Each of the 200 damage entries gets 6 rows of 3 sbytes. The inner loop
						// is needed because a jagged array's rows start out null.
						app.btl_dam_moji[n] = new sbyte[6][];
						for (l = 0; l < 6; l++)
								app.btl_dam_moji[n][l] = new sbyte[3];
				}
				for (n = 0; n < 11; n++)
				{
						app.btl_chr_move_req_pos[n] = new short[2];
						app.btl_chr_move_req_mode[n] = new sbyte[4];
						app.btl_chr_req_mov_dat[n] = new sbyte[3];
						app.btl_chr_stat_counter[n] = new sbyte[KEY_DIR_19];
						app.btl_stat_chk_start_cnt[n] = new sbyte[KEY_DIR_19];
						app.btl_stat_chk_max_cnt[n] = new sbyte[KEY_DIR_19];
				}

				for (n = 0; n < KEY_DIR_4; n++)
				{
						app.move_pos_x[n] = new short[KEY_DIR_8];
						app.move_pos_y[n] = new short[KEY_DIR_8];
						app.move_spd[n] = new short[KEY_DIR_8];
						app.move_wait[n] = new short[KEY_DIR_8];
						app.move_muki[n] = new sbyte[KEY_DIR_8];
						app.move_jmp[n] = new sbyte[KEY_DIR_8];
						app.move_pyon_cnt[n] = new sbyte[KEY_DIR_8];
						app.move_flg_set[n] = new int[KEY_DIR_8];
						app.move_flg_clr[n] = new int[KEY_DIR_8];
						app.move_pyon_rot[n] = new sbyte[KEY_DIR_8];
						app.move_pru_cnt[n] = new sbyte[KEY_DIR_8];
						app.move_ptn_num[n] = new short[KEY_DIR_8];
						app.move_ang[n] = new sbyte[KEY_DIR_8];
						app.move_ang_cnt[n] = new sbyte[KEY_DIR_8];
						app.move_alpha[n] = new sbyte[KEY_DIR_8];
						app.move_alpha_time[n] = new sbyte[KEY_DIR_8];
						// For each of KEY_DIR_4 entries and KEY_DIR_8 steps, the effect parameters
						// hold 7 sbytes and the sound parameters hold 2 sbytes.
						app.move_efe_para[n] = new sbyte[KEY_DIR_8][];
						app.move_snd_para[n] = new sbyte[KEY_DIR_8][];
						for (l = 0; l < KEY_DIR_8; l++)
						{
								app.move_efe_para[n][l] = new sbyte[7];
								app.move_snd_para[n][l] = new sbyte[2];
						}
						// These are three levels deep: per entry, then per step, then a single row
						// of 2 shorts at the innermost level.
						app.move_fset_para[n] = new short[KEY_DIR_8][][];
						app.move_hset_para[n] = new short[KEY_DIR_8][][];
						app.move_cmd_para[n] = new short[KEY_DIR_8][][];
						for (l = 0; l < KEY_DIR_8; l++)
						{
								app.move_fset_para[n][l]= new short[1][];
								app.move_hset_para[n][l]= new short[1][];
								app.move_cmd_para[n][l]= new short[1][];
								for (int j = 0; j < 1; j++)
								{
										app.move_fset_para[n][l][j] = new short[2];
										app.move_hset_para[n][l][j] = new short[2];
										app.move_cmd_para[n][l][j] = new short[2];
								}
						}
						app.move_pyon_rot_frame[n] = new sbyte[KEY_DIR_8];
						app.move_draw_ofx[n] = new sbyte[KEY_DIR_8];
						app.move_draw_ofy[n] = new sbyte[KEY_DIR_8];
						app.move_blend_add[n] = new sbyte[KEY_DIR_8];
						app.move_blend_add_cnt[n] = new sbyte[KEY_DIR_8];
						app.move_blend_add_time[n] = new sbyte[KEY_DIR_8];
				}
				for (n = 0; n < 8; n++)
				{
						app.time_stop_data[n] = new short[4];
				}
				for (n = 0; n < KEY_DIR_8; n++)
				{
						// The wk_ tables repeat the per-step shapes of the move_ tables for a
						// single entry, i.e. 7 and 2 sbytes and one row of 2 shorts.
						app.wk_move_efe_para[n] = new sbyte[7];
						app.wk_move_snd_para[n] = new sbyte[2];
						app.wk_move_fset_para[n] = new short[1][];
						app.wk_move_hset_para[n] = new short[1][];
						app.wk_move_cmd_para[n] = new short[1][];
						for (l = 0; l <1; l++)
						{
								app.wk_move_fset_para[n][l] = new short[2];
								app.wk_move_hset_para[n][l] = new short[2];
								app.wk_move_cmd_para[n][l] = new short[2];
						}
				}
				for (n = 0; n < 100; n++)
				{
						app.worp_para[n] = new int[4];
				}
				for (n = 0; n < 4; n++)
				{
						app.uin_posi[n] = new short[4];
				}
				for (n = 0; n < KEY_DIR_18; n++)
				{
						app.top_msg_tbl[n] = new short[8];
				}
				for (n = 0; n < 100; n++)
				{
						app.img_req_data[n] = new short[8];
				}
				for (n = 0; n < USER_KEY_BUTTON_MAX; n++)
				{
						app.si_req_data[n] = new short[KEY_DIR_0];
				}
				for (n = 0; n < 100; n++)
				{
						app.li_req_data[n] = new short[5];
				}
				for (n = 0; n < 90; n++)
				{
						app.en_req_data[n] = new short[11];
				}
				for (n = 0; n < 90; n++)
				{
						app.li_chk_buff[n] = new short[100];
						app.li_other_data[n] = new short[6];
				}
				for (n = 0; n < 100; n++)
				{
						app.req_chk_buff[n] = new short[2];
				}
				for (n = 0; n < 5; n++)
				{
						shared_data.non_draw_count[n] = new sbyte[2];
				}
				for (n = 0; n < KEY_DIR_ANA_ALL; n++)
				{
						shared_data.btl_skl_snd_req[n] = new short[2];
						shared_data.btl_skl_snd_req_end[n] = new short[2];
				}
				for (n = 0; n < 11; n++)
				{
						shared_data.key_disp_ofs[n] = new KeyOfs();
				}
				for (n = 0; n < 100; n++)
				{
						// These arrays belong to this class, not to app: 100 rows of KEY_DIR_29
						// sbytes.
						efe_ani_cnt[n] = new sbyte[KEY_DIR_29];
						efe_ani_idx[n] = new sbyte[KEY_DIR_29];
				}
				// The request and check buffers given to app above are allocated again with
				// identical shapes for this class's own fields of the same names. Each object
				// therefore holds separate arrays.
				for (n = 0; n < 100; n++)
				{
						img_req_data[n] = new short[8];
				}
				for (n = 0; n < USER_KEY_BUTTON_MAX; n++)
				{
						si_req_data[n] = new short[KEY_DIR_0];
				}
				for (n = 0; n < 100; n++)
				{
						li_req_data[n] = new short[5];
				}
				for (n = 0; n < 90; n++)
				{
						en_req_data[n] = new short[11];
				}
				for (n = 0; n < 90; n++)
				{
						li_chk_buff[n] = new short[100];
				}
				for (n = 0; n < 90; n++)
				{
						li_other_data[n] = new short[6];
				}
				for (n = 0; n < 100; n++)
				{
						req_chk_buff[n] = new short[2];
				}
				effect_work_init();
		}

		private void app_mem_free(GameLib app)
		{
		}

		//共通
		private void snd_vol_chg(GameLib app)
		{
				// The settings are stored as whole percentages and scaled to 0..1 floats, e.g. a
				// stored 80 becomes 0.8. Only the first of the three volumes is also cached in
				// shared_data.sound_main_vol.
				shared_data.sound_main_vol = app.sys_save[2] / 100.0f;
				Slb.SndDrv.vol_set(shared_data.sound_main_vol, app.sys_save[KEY_DIR_14] / 100.0f, app.sys_save[KEY_DIR_15] / 100.0f);
		}

		//共通
		private void snd_vol_chg_idx(int idx, float vol)
		{
				// Only channel idx receives the new volume, scaled by 1/100; the other two are
				// passed to vol_set as -1. idx must be 0, 1 or 2, or the array write throws.
				float[] ary_vol = { -1, -1, -1 };
				ary_vol[idx] = vol / 100.0f;
				Slb.SndDrv.vol_set(ary_vol[0], ary_vol[1], ary_vol[2]);
		}

		private void draw_ptn2(GameLib app, int ptn, int x, int y)
		{
				int kcut, kpos;

				// Both flags are saved, cleared for this one draw_ptn call and then restored. The
				// pattern is drawn with them off, while draws after this one see their previous
				// values.
				kcut = draw_cut_bai_flg;
				kpos = draw_pos_bai_flg;

				draw_cut_bai_flg = 0;
				draw_pos_bai_flg = 0;
				draw_ptn(app, ptn, x, y);
				draw_cut_bai_flg = kcut;
				draw_pos_bai_flg = kpos;
		}

		private void draw_ptn_center2(GameLib app, int ptn, int x, int y)
		{
				int ptn_idx;

				// all_ptn stores 4 ints per pattern, and offset 2 is the same field get_ptn_width
				// returns. x and y are doubled, then x is moved left by half the low 16 bits of
				// that width. For example, x 100 and width 64 give 200 - 32 = 168. y is not
				// centred.
				ptn_idx = ptn << 2;
				x <<= 1;
				y <<= 1;
				x -= (app.all_ptn[ptn_idx + 2] & 0xffff) >> 1;
				draw_ptn2(app, ptn, x, y);
		}

		/// <summary>
		/// Draws the on-screen overlay in two parts. First the select button, the virtual pad and
		/// one fixed item, each with an alpha that fades in or out by 10 per call. Then the top and
		/// bottom menu items chosen by c_menu_return[0] and [1], laid out one way when mode is 1
		/// and another way otherwise.
		/// </summary>
		private void cock_waku_draw(GameLib app, int mode)
		{
				int i;
				int a;
				int b, down;
				// col stays at 100 when the alpha is already fully up, because the fade-in branch
				// below only assigns col while the alpha is changing.
				int col = 100;
				int sp_w;

				//COCK描画
				if (app.gamPha != KEY_DIR_1 || (!Scr_lock_chk(app) && 0 == app.scr_msg_wait) || app.scr_hensu[3] == 14 || app.scr_hensu[3] == KEY_DIR_3 || app.efe_wait_pha != 0)
				{
						// All of the first part is skipped while shared_data.key_spr_not_draw is
						// nonzero, even when the game-state test above passes.
						if (shared_data.key_spr_not_draw == 0)
						{
								if (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg & 257) == 0 && (((shared_data.sys_window_flg & KEY_DIR_20) == 0 && (shared_data.sys_window_flg & KEY_DIR_4) != 0) || (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))
								{
										//フェードイン/フェードアウト
										if (app.cock_half_wait < KEY_DIR_28)
										{
												// The alpha falls by 10 per call to a floor of
												// KEY_DIR_28 while cock_half_wait is below
												// KEY_DIR_28. Otherwise it climbs by 10 to a ceiling
												// of 100.
												if (app.cock_draw_alpha > KEY_DIR_28)
												{
														app.cock_draw_alpha -= 10;
												}
												else
												{
														app.cock_draw_alpha = KEY_DIR_28;
												}
												col = app.cock_draw_alpha;
										}
										else
										{
												if (app.cock_draw_alpha != 100)
												{
														if (app.cock_draw_alpha < 100)
														{
																app.cock_draw_alpha += 10;
														}
														else
														{
																app.cock_draw_alpha = 100;
														}
														col = app.cock_draw_alpha;
												}
										}
										// The fade alpha is scaled by the percentage in
										// sys_save[KEY_DIR_30], e.g. 80 * 50 / 100 = 40.
										col = (col * app.sys_save[KEY_DIR_30]) / 100;
										sp_w = select_btn_typ_get(app);
										if (sp_w != 0)
										{
												a = 776 + disp_size_ofs;
												b = 468;
												select_btn_draw(app, sp_w, a, b, col);
										}
										// The pad is drawn only when sys_save[KEY_DIR_16] is
										// nonzero and sys_save[KEY_DIR_19] is 0. A value of 2 in
										// sys_save[KEY_DIR_16] swaps the size argument from 100 to
										// KEY_ALL_WORK_IDX.
										if (app.sys_save[KEY_DIR_16] != 0 && app.sys_save[KEY_DIR_19] == 0)
										{
												/* ウィザードキーパット描画 */
												a = 14 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
												b = 370 + shared_data.key_disp_ofs[0].ofsY;
												down = 100;
												if (app.sys_save[KEY_DIR_16] == 2)
														down = KEY_ALL_WORK_IDX;
												i = 0;
												if (shared_data.key_deg != -1)
												{
														// The two tables are parallel. When
														// analog_key_dir_flg equals the nth bit pattern,
														// sprite ary_spr_index[n] of sys_tex_font is drawn,
														// and only the first match counts.
														long[] ary_ana_hex = { 0x40, 0x41, 0x01, 0x81, 0x80, 0x88, 0x08, 0x48 };
														int[] ary_spr_index = { 3, 7, 4,
																9, 5, 10,
																6, 8 };
														for (int n = 0; n < 8; n++)
														{
																if (shared_data.analog_key_dir_flg == ary_ana_hex[n])
																{
																		SprReqSub(shared_data.sys_tex_font[ary_spr_index[n]], a, b, -1, -1, -1, -1, 0, 0, down, down, 0, -1, 0, col, 100);
																		i = 1;
																		break;
																}
														}
												}
												// The neutral sprite 2 is drawn when key_deg is -1
												// or when the flag matched none of the eight
												// patterns.
												if (i == 0)
												{
														SprReqSub(shared_data.sys_tex_font[2], a, b, -1, -1, -1, -1, 0, 0, down, down, 0, -1, 0, col, 100);
												}
										}

										if (app.scr_flg[KEY_DIR_3] == 0 && app.scr_hensu[261] == 0 && app.btl_jump == 0)
										{
												menu_ckpt_item_draw(app, 2, 900, KEY_DIR_6, 3, 0, 14);
												icase_joy_act_req(106, 0);
										}
										// pad_chg_draw is called whenever the faded overlay block
										// runs, whether or not the pad itself was drawn.
										pad_chg_draw(app, col);

								}
						}
				}

				//メニュー
				if (mode != 1)
				{
						//top
						if (app.c_menu_return[0] != 0)
						{
								// Outside phase KEY_DIR_22, or whenever mnuFlg is set, top items
								// are placed at -screen_ofx. In phase KEY_DIR_22 with mnuFlg 0
								// they sit at 14 - disp_size_ofs, and values 9 and KEY_DIR_5 then
								// draw nothing.
								if (app.gamPha != KEY_DIR_22 || app.mnuFlg != 0)
								{
										if (app.c_menu_return[0] == 3)
										{
												menu_ckpt_item_draw(app, 0, -screen_ofx, 6, 2, 0, 8);
										}
										else if (app.c_menu_return[0] == 2)
										{
												menu_ckpt_item_draw(app, 1, -screen_ofx, 6, 2, 0, 8);
										}
										else if (app.c_menu_return[0] == 4)
										{
												menu_ckpt_item_draw(app, 0, -screen_ofx, 6, 0, 0, 8);
										}
										else if (app.c_menu_return[0] == 9)
										{
												menu_ckpt_item_draw(app, 0, -screen_ofx, 6, 2, 0, 8);
										}
										else if (app.c_menu_return[0] == KEY_DIR_5)
										{
												menu_ckpt_item_draw(app, KEY_DIR_1, 783 + disp_size_ofs, 6, 3, 0, 8);
										}
								}
								else
								{
										if (app.c_menu_return[0] == 3)
										{
												menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6, 0, 0, 8);
										}
										else if (app.c_menu_return[0] == 2)
										{
												menu_ckpt_item_draw(app, 1, 14 - disp_size_ofs, 6, 0, 0, 8);
										}
										else if (app.c_menu_return[0] == 4)
										{
												menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6, 0, 0, 8);
										}
								}
						}
						//bottom
						if (app.c_menu_return[1] != 0)
						{
								if (app.c_menu_return[1] == 5)
								{
										menu_ckpt_item_draw(app, KEY_DIR_24, 900, 118, 3, 0, 9);
										icase_joy_act_req(105, 0);
								}
								else
								{
										// xplay records whether the chosen bottom item needs the
										// extra button request after the chain. Values 6 and
										// KEY_DIR_4 draw an item without it, and unmatched values
										// draw nothing.
										int xplay = 0;

										if (app.c_menu_return[1] == KEY_DIR_24)
										{
												menu_ckpt_item_draw(app, 3, -screen_ofx, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_9)
										{
												menu_ckpt_item_draw(app, 9, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_14)
										{
												menu_ckpt_item_draw(app, KEY_DIR_0, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == 6)
										{
												menu_ckpt_item_draw(app, 8, 685, KEY_DIR_6, 3, 0, 9);
										}
										else if (app.c_menu_return[1] == KEY_DIR_25)
										{
												menu_ckpt_item_draw(app, 4, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_12)
										{
												menu_ckpt_item_draw(app, 5, 763 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_22)
										{
												menu_ckpt_item_draw(app, 6, 763 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == 10)
										{
												menu_ckpt_item_draw(app, 7, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_4)
										{
												menu_ckpt_item_draw(app, 0, 685, KEY_DIR_6, 3, 0, 9);
										}
										else if (app.c_menu_return[1] == KEY_DIR_0)
										{
												menu_ckpt_item_draw(app, 10, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										else if (app.c_menu_return[1] == KEY_DIR_1)
										{
												menu_ckpt_item_draw(app, 11, 783 + disp_size_ofs, 6, 3, 0, 9);
												xplay = 1;
										}
										if (xplay != 0)
										{
												xplay_btn_act_req(KEY_DIR_18, 1);
										}
								}
						}
				}
				else
				{
						//top
						if (app.c_menu_return[0] != 0)
						{
								if (app.c_menu_return[0] == 3)
								{
										if (app.btl_pha == 9 || app.btl_pha == 8)
										{
												menu_ckpt_item_draw(app, 0, 14 - disp_size_ofs, 6, 2, 0, 8);
										}
										else
										{
												menu_ckpt_item_draw(app, KEY_DIR_25, -screen_ofx, 0, 6, 0, 8);
										}
								}
								else if (KEY_DIR_29 == app.c_menu_return[0])
								{
										menu_ckpt_item_draw(app, KEY_DIR_26, -screen_ofx, 0, 2, 0, 8);
								}
						}
						//bottom
						if (app.c_menu_return[1] != 0)
						{
								if (app.c_menu_return[1] == 6)
								{
										menu_ckpt_item_draw(app, 8, -screen_ofx, 0, 4, 0, 9);
								}
								else if (app.c_menu_return[1] == KEY_DIR_4)
								{
										menu_ckpt_item_draw(app, 0, -screen_ofx, 0, 5, 0, 9);
								}
								else if (app.c_menu_return[1] == KEY_DIR_31)
								{
										menu_ckpt_item_draw(app, KEY_DIR_28, 783 + disp_size_ofs, 0, 3, 0, 9);
								}
								else if (app.c_menu_return[1] == KEY_DIR_30)
								{
										menu_ckpt_item_draw(app, KEY_DIR_27, 783 + disp_size_ofs, 0, 3, 0, 9);
								}
								// In mode 1 this request is made for any nonzero bottom value,
								// including values that drew no item.
								xplay_btn_act_req(KEY_DIR_18, 1);
						}
				}
		}

		/// <summary>
		/// Draws a decimal number right to left, using pattern index 0..9 for each digit and
		/// stepping 14 pixels left per digit. zketa is a minimum digit count padded with zeros:
		/// data 7 with zketa 3 draws 7, 0, 0, i.e. 007. Because the loop is a do-while, 0 still
		/// draws one digit.
		/// </summary>
		private void draw_kazu_big(GameLib app, int data, int zketa, int psX, int psY)
		{
				do
				{
						int get_bu;

						get_bu = data % 10;
						data /= 10;

						draw_ptn(app, 0 + get_bu, psX, psY);
						psX -= 14;

						if (zketa != 0)
								zketa--;
				} while (data != 0 || zketa != 0);
		}

		private void menu_ckpt_item_draw(GameLib app, int menu_item, int x, int y, int menu_item_type, int menu_item_sel, int key_req)
		{
				// Indexed by menu_item_type. Types 0..3 draw no background pattern, and a type
				// above 6 throws.
				int[] ary_type = { -1, -1, -1, -1, KEY_DIR_14, KEY_DIR_20, KEY_DIR_13 };

				// Each row is indexed by menu_item: two pattern choices selected by menu_item_sel
				// & 1, then an index into the soft-key label tables, where -1 means no label.
				int[][] ary_req_idx =
				{
				//  sel1,   sel2,   sftkey_idx
				new int[] {	271, 271, -1},//0
				new int[] {	272, 272, -1},//1
				new int[] {	KEY_DIR_22, KEY_DIR_22, -1},//2
				new int[] {	273, 273, -1},//3
				new int[] {	272, 272, -1},//4
				new int[] {	127, 127, KEY_DIR_12},//5
				new int[] {	127, 127, KEY_DIR_22},//6
				new int[] {	273, 273, 10},//7
				new int[] {	-1,-1,-1}, //8
				new int[] {	273, 273, KEY_DIR_9},//9
				new int[] {	272, 272, KEY_DIR_0},//10
				new int[] {	272, 272, KEY_DIR_1},//11
				new int[] {	272, 272, KEY_DIR_14},//12
				new int[] {	273, 273, KEY_DIR_5},//13
				new int[] {	-1,-1,-1}, //14
				new int[] {	-1,-1,-1}, //15
				new int[] {	-1,-1,-1}, //16
				new int[] {	-1,-1,-1}, //17
				new int[] {	-1,-1,-1}, //18
				new int[] {	-1,-1,-1}, //19
				new int[] {	-1,-1,-1}, //20
				new int[] {	-1,-1,-1}, //21
				new int[] {	-1,-1,-1}, //22
				new int[] {	-1,-1,-1}, //23
				new int[] {	-1,-1,-1}, //24
				new int[] {	-1,-1,-1}, //25
				new int[] {	-1,-1,-1}, //26
				new int[] {	-1,-1,-1}, //27
				new int[] {	-1,-1,-1}, //28
				new int[] {	-1,-1,-1}, //29
				new int[] {	-1,-1,-1}, //30
				new int[] {	-1,-1,-1}, //31
				new int[] {	-1,-1,-1}, //32
				new int[] {	-1,-1,-1}, //33
				new int[] {	-1,-1,-1}, //34
				new int[] {	-1,-1,-1}, //35
				new int[] {	-1,-1,-1}, //36
				new int[] {	-1,-1,-1}, //37
				new int[] {	272, 272, -1}, //38
				new int[] {	272, 272, -1}, //39
				new int[] {	272, 272, -1}  //40
				};

				int wh, ht;
				int h = 100;
				// h uses the same fade rule as cock_waku_draw but only reads cock_draw_alpha.
				// Stepping the alpha is left to cock_waku_draw.
				if (app.cock_half_wait < KEY_DIR_28)
				{
						h = app.cock_draw_alpha;
				}
				else
				{
						if (app.cock_draw_alpha != 100)
						{
								h = app.cock_draw_alpha;
						}
				}
				if (menu_item == 0)
				{
						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						wh = get_ptn_width(app, ary_req_idx[menu_item][0]);
						ht = get_ptn_height(app, ary_req_idx[menu_item][0]);
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, wh, ht, 1, 2);
						}
				}
				else if (menu_item == KEY_DIR_24)
				{
						draw_ptn_sub2(app, 6, x - KEY_DIR_28 + disp_size_ofs, y, 100, 100, 0, h, 100, 0, 0, 0, 0, 0, 0);
						if (key_req != 0)
						{
								sys_key_req(key_req, x - KEY_DIR_28 + disp_size_ofs, y, get_ptn_width(app, 6), get_ptn_height(app, 6), 1, 2);
						}
				}
				else if (menu_item == 2)
				{
						// Item 2 is drawn at 75% scale, and its touch area is scaled to match,
						// e.g. a 200-wide pattern registers 150.
						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x - KEY_DIR_28 + disp_size_ofs, y - KEY_DIR_8, 75, 75, 0, h, 100, 0, 0, 0, 0, 0, 0);
						if (key_req != 0)
						{
								sys_key_req(key_req, x - KEY_DIR_28 + disp_size_ofs, y - KEY_DIR_8, get_ptn_width(app, ary_req_idx[menu_item][0]) * 75 / 100, get_ptn_height(app, ary_req_idx[menu_item][0]) * 75 / 100, 1, 2);
						}
				}
				else if (menu_item == 3)
				{
						draw_ptn_sub2(app, 124, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, get_ptn_width(app, 124), get_ptn_height(app, 124), 1, 2);
						}
				}
				else if (menu_item == 4)
				{
						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						__setColor(app, 0xFFFFFF);
						setHutiColor(app, 0);
						//textOut
						if (japan == true)
								drawString_sub(app, "配置パート", x + 84, y + KEY_DIR_8, 5);
						else
								drawString_sub(app, "Position", x + 84, y + KEY_DIR_8, 5);
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, get_ptn_width(app, ary_req_idx[menu_item][0]), get_ptn_height(app, ary_req_idx[menu_item][0]), 1, 2);
						}
				}
				else if (menu_item == KEY_DIR_28)
				{

						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						// When stan_skill_list_idx is 0 the label is drawn grey with a different
						// final argument, and no touch area is registered. The item is then shown
						// but cannot be pressed.
						if (app.stan_skill_list_idx != 0)
						{
								__setColor(app, 0xFFFFFF);
								setHutiColor(app, 0);
								//textOut
								if (japan == true)
										drawString_sub(app, "対象選択へ", x + 84, y + KEY_DIR_8, 5);
								else
										drawString_sub(app, "Target", x + 84, y + KEY_DIR_8, 5);
								if (key_req != 0)
								{
										sys_key_req(key_req, x, y, get_ptn_width(app, ary_req_idx[menu_item][0]), get_ptn_height(app, ary_req_idx[menu_item][0]), 1, 2);
								}
						}
						else
						{
								__setColor(app, 0x545454);
								//textOut
								if (japan == true)
										drawString_sub(app, "対象選択へ", x + 84, y + KEY_DIR_8, 1);
								else
										drawString_sub(app, "Target", x + 84, y + KEY_DIR_8, 1);
						}
				}
				else if (menu_item == KEY_DIR_27)
				{
						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						__setColor(app, 0xFFFFFF);
						setHutiColor(app, 0);
						//textOut
						if (japan == true)
								drawString_sub(app, "技確認", x + 84, y + KEY_DIR_8, 5);
						else
								drawString_sub(app, "Skill List", x + 84, y + KEY_DIR_8, 5);
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, get_ptn_width(app, ary_req_idx[menu_item][0]), get_ptn_height(app, ary_req_idx[menu_item][0]), 1, 2);
						}
				}
				else if (menu_item == KEY_DIR_26)
				{
						draw_ptn_sub2(app, ary_req_idx[menu_item][0], x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
						__setColor(app, 0xFFFFFF);
						setHutiColor(app, 0);
						//textOut
						if (japan == true)
								drawString_sub(app, "自動選択", x + 84, y + KEY_DIR_8, 5);
						else
								drawString_sub(app, "Auto-Select", x + 84, y + KEY_DIR_8, 5);
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, get_ptn_width(app, ary_req_idx[menu_item][0]), get_ptn_height(app, ary_req_idx[menu_item][0]), 1, 2);
						}
				}
				else if ((menu_item == 5 || menu_item == 6))
				{
						// Items 5 and 6 centre their label at half the pattern width instead of
						// the fixed offset of 84 used by other items.
						draw_ptn(app, ary_req_idx[menu_item][0], x, y);

						wh = get_ptn_width(app, ary_req_idx[menu_item][0]);
						ht = get_ptn_height(app, ary_req_idx[menu_item][0]);

						__setColor(app, 0xFFFFFF);
						setHutiColor(app, 0);
						if (japan == true)
								drawString_sub(app, sftKeyTbl[ary_req_idx[menu_item][2]], x + (wh / 2), y + KEY_DIR_8, 5);
						else
								drawString_sub(app, e_sftKeyTbl[ary_req_idx[menu_item][2]], x + (wh / 2), y + KEY_DIR_8, 5);

						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, wh, ht, 1, 2);
						}
				}
				else if (menu_item != 1)
				{
						// If neither the background nor the item pattern exists, key_req is still
						// registered, with a zero-size area.
						wh = ht = 0;
						if (ary_type[menu_item_type] >= 0)
						{
								draw_ptn(app, ary_type[menu_item_type], x, y);
								wh = get_ptn_width(app, ary_type[menu_item_type]);
								ht = get_ptn_height(app, ary_type[menu_item_type]);
						}
						if (ary_req_idx[menu_item][menu_item_sel & 1] >= 0)
						{
								draw_ptn(app, ary_req_idx[menu_item][menu_item_sel & 1], x, y);

								if (ary_req_idx[menu_item][2] >= 0)
								{
										__setColor(app, 0xFFFFFF);
										setHutiColor(app, 0);
										if (japan == true)
												drawString_sub(app, sftKeyTbl[ary_req_idx[menu_item][2]], x + 84, y + KEY_DIR_8, 5);
										else
												drawString_sub(app, e_sftKeyTbl[ary_req_idx[menu_item][2]], x + 84, y + KEY_DIR_8, 5);
								}

								wh = get_ptn_width(app, ary_req_idx[menu_item][menu_item_sel & 1]);
								ht = get_ptn_height(app, ary_req_idx[menu_item][menu_item_sel & 1]);

						}
						if (key_req != 0)
						{
								sys_key_req(key_req, x, y, wh, ht, 1, 2);
						}
				}
				else
				{
						// Item 1 always registers key 8 and ignores the key_req argument.
						draw_ptn_sub2(app, 123, x, y, 100, 100, 0, h, 100, 0, 0, 0, 0, 0, 0);
						sys_key_req(8, x, y, get_ptn_width(app, 123), get_ptn_height(app, 123), 1, 2);
				}
		}

		private int get_ptn_width(GameLib app, int ptn)
		{
				// all_idx maps the pattern to an image slot. If that image is -1, the size is
				// reported as 0, so touch areas built from it have no extent.
				int ptn_idx = ptn << 2;
				int img_id = app.all_idx[ptn];

				if (shared_data.all_img[img_id] == -1)
						return 0;

				// The width is offset 2 of the pattern's 4-int record, returned unmasked, unlike
				// the & 0xffff used in draw_ptn_center2.
				return app.all_ptn[ptn_idx + 2] * 1;

		}
		private int get_ptn_height(GameLib app, int ptn)
		{
				int ptn_idx = ptn << 2;
				int img_id = app.all_idx[ptn];

				if (shared_data.all_img[img_id] == -1)
						return 0;

				// The height is offset 3 of the same 4-int record.
				return app.all_ptn[ptn_idx + 3] * 1;
		}

		//ウィンドウ表示命令でキーリクエスト追加
		private void draw_win_cur_area(GameLib app, int x, int y, int wh, int ht, int mode, long key_req)
		{
				window_draw(app, x, y, wh, ht, mode);
				if (key_req != 0)
				{
						// The flag is cleared only around this registration. Afterwards it is set
						// to 1 whatever its value was before the call, and no registration happens
						// when key_req is 0.
						app.sys_key_req_hosei_flg = 0;
						sys_key_req((int)key_req, x, y, wh, ht, 1, 2);
						app.sys_key_req_hosei_flg = 1;
				}
		}
}
