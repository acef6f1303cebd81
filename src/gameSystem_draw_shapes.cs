/*
 * 
 * 共用クラス
 * 
 */
using UnityEngine;

public partial class gameSystem
{
	//****************************************
	//		エンカウント補正値を取得する
	//****************************************
	private int enco_hosei_get(GameLib app)
	{
		// Threshold table, read either at KEY_DIR_MOVE + b (b from 0 to 2, picked by map region)
		// or at the enemy-area value stored for the current cell; the average party value is
		// compared against the entry read.
		sbyte[] hosei = {
			3,6,9,13,14,21,22,27,28,34,
			35,37,40,99,99,99,4,8,11,12,
			15,16,18,19,25,26,31,32,31,32,
			35,36,42,43,46,47,49,52,54,56,
			99,99,99,99,99,99,99,99,99,50,
			70,99
		};
		// Possible results, read at the difference clamped into 0..8, so the return value is
		// always one of 0, 25, ... 200, rising by 25 for each step above the threshold.
		int[] hosei_buff = { 0, 25, 50, 75, 100, 125, 150, 175, 200 };
		int ido, teido, n;
		// Pixel position divided by the cell size gives the map cell used to index map_data and
		// map_emy_data.
		int x = app.gchr_x[app.plyIdx] / app.map_cel_size;
		int y = app.gchr_y[app.plyIdx] / app.map_cel_size;

		teido = 0;
		// Sums, for each of player_num_get(app) members, the value at scr_hensu[770 + k], where k
		// is the member's slot value read from scr_hensu[269 + n]; the next line turns the sum
		// into a truncating integer average.
		for (n = 0; n < player_num_get(app); n++)
		{
			teido += app.scr_hensu[770 + app.scr_hensu[269 + n]];
		}
		teido /= player_num_get(app);
		int b;
		// This branch applies only when world_map_chk of scr_hensu[299] is 0 and the low byte of
		// the tile falls within KEY_DIR_ASTER..KEY_DIR_MOVE inclusive; otherwise the enemy-area
		// value of the cell decides.
		if (world_map_chk(app.scr_hensu[299]) == 0 && (app.map_data[x][y] & 0xff) >= KEY_DIR_ASTER && (app.map_data[x][y] & 0xff) <= KEY_DIR_MOVE)
		{
			b = 0;
			// Bounds are inclusive pixel coordinates; a position in this box gives b = 2, a
			// position in either band tested next gives b = 1, and anywhere else keeps b = 0.
			if (app.gchr_x[app.plyIdx] >= 720
				 && app.gchr_y[app.plyIdx] >= 3060
				 && app.gchr_x[app.plyIdx] <= 2640
				 && app.gchr_y[app.plyIdx] <= 4200)
			{
				b = 2;
			}
			else if ((app.gchr_x[app.plyIdx] >= 0
					 && app.gchr_y[app.plyIdx] >= 0
					 && app.gchr_x[app.plyIdx] <= 11940
					 && app.gchr_y[app.plyIdx] <= 2400)
				 || (app.gchr_x[app.plyIdx] >= 0
					 && app.gchr_y[app.plyIdx] >= 9540
					 && app.gchr_x[app.plyIdx] <= 11940
					 && app.gchr_y[app.plyIdx] <= 11940))
			{
				b = 1;
			}
			// Example: average 30 with a threshold of 27 gives ido 3, so the method returns
			// hosei_buff[3] = 75.
			ido = teido - hosei[KEY_DIR_MOVE + b];
		}
		else
		{
			// An area value of zero or less skips the threshold lookup, so the method returns
			// hosei_buff[0] = 0.
			b = (int)app.map_emy_data[x][y];
			if(b > 0)
			{
				ido = teido - hosei[b];
			}
			else
			{
				ido = 0;
			}
		}
		// Clamping both ends keeps the index inside hosei_buff; for example an average 10 above
		// the threshold is cut to 8 and yields 200, and an average below it yields 0.
		if (ido < 0) ido = 0;
		int max = hosei_buff.Length;
		if (ido >= max) ido = max - 1;
		return hosei_buff[ido];
	}

	//***************************************
	// 拠点のボックスのときに、bossチェンジする
	//****************************************
	private int haichi_kibako_idx(GameLib app)
	{
		// Stays -1 when the cell holds no enemy index and KEY_DIR_25 is neither 1 nor 2.
		int ret = -1; //キャラクター配置変更番号
		int x, y, emy_idx;
		// Read as pairs: element emy_idx * 2 is the placement number returned and element emy_idx
		// * 2 + 1 is written to emy_takara_num, so emy_idx must stay below half the table length.
		sbyte[] change_tbl = {
			/*箱*/-1,1,-1,1,-1,1,0,1,0,1,
			1,1,1,1,1,1,1,1,1,2,
			2,1,2,1,3,1,3,1,3,1,
			4,1,4,1,4,1,4,1,5,1,
			5,1,5,1,-1,1,-1,1,-1,1,
			0,1,0,1,0,1,0,1,1,1,
			1,1,1,2,1,2,2,1,2,1,
			3,1,3,1,3,1,3,1,3,1,
			-1,1,3,2,3,2,4,1,4,1,
			4,1,4,1,4,1,4,1,4,2,
			4,1,4,2,4,1,4,1,4,1,
			4,2,4,1,4,2,5,1,5,1,
			5,1,5,1,5,1,5,1,4,1,
			4,1,4,1,5,1,5,1,5,1,
			5,1,3,1,5,1,5,1,1,1,
			5,1,5,5,-1,1//遺跡
		};
		x = app.gchr_x[app.plyIdx] / app.map_cel_size;
		y = app.gchr_y[app.plyIdx] / app.map_cel_size;
		emy_idx = (int)app.map_emy_data[x][y];
		// A KEY_DIR_25 flag of 1 or 2 enters this block even when the cell has a negative index,
		// because the flag cases replace emy_idx with 71 to 75 below.
		if (emy_idx >= 0 || app.scr_flg[KEY_DIR_25] == 1 || app.scr_flg[KEY_DIR_25] == 2)
		{
			if (app.scr_flg[KEY_DIR_25] == 1)
			{
				emy_idx = 72;
				// Cell ranges are inclusive and checked in order, so a cell matching this first
				// range gets 73 even if it also lies in the y band tested next; cells outside both
				// keep 72.
				if (x >= 142 && x <= 158 && y >= KEY_DIR_17 && y <= KEY_DIR_31)
				{
					emy_idx = 73;
				}
				else if (y >= 79 && y <= 151)
				{
					emy_idx = 71;
				}
			}
			else if (app.scr_flg[KEY_DIR_25] == 2)
			{
				emy_idx = 74;
				// A nonzero scr_hensu[90] switches the flag-2 entry from 74 to 75.
				if (app.scr_hensu[90] != 0) emy_idx = 75;
			}
			// Both values come from the same pair, so the returned placement and the stored count
			// always match one entry.
			ret = change_tbl[emy_idx * 2];
			app.emy_takara_num = change_tbl[emy_idx * 2 + 1];
		}
		return ret;
	}
	//***************************************
	// 拠点の岩のときに、bossチェンジする
	//****************************************
	private int haichi_iwa_idx(GameLib app)
	{
		// Returns -1 when the cell holds no enemy index.
		int ret = -1; //キャラクター配置変更番号
		int x, y, emy_idx;
		// Same pair layout as the box table: even element is the placement returned, odd element
		// is written to emy_iwa_num.
		sbyte[] change_tbl = {
			/*岩*/-1,1,-1,1,-1,1,0,1,0,1,
			1,1,1,1,1,1,1,1,1,2,
			2,1,2,1,3,1,3,1,3,1,
			4,1,4,1,4,1,4,1,5,1,
			5,1,5,1,-1,1,-1,1,0,1,
			0,1,0,1,0,1,0,1,1,1,
			1,1,1,2,1,2,2,1,2,1,
			2,1,2,1,3,1,3,1,3,1,
			3,1,3,2,3,2,4,1,4,1,
			4,1,4,1,4,1,4,1,4,2,
			4,1,4,2,4,1,4,1,4,1,
			4,2,4,1,4,2,5,1,5,1,
			5,1,5,1,5,1,5,1,4,1,
			4,1,4,1,5,1,5,1,5,1,
			5,1,3,1,5,1,5,1,1,1,
			5,1,-1,1,5,5,//遺跡
		};
		x = app.gchr_x[app.plyIdx] / app.map_cel_size;
		y = app.gchr_y[app.plyIdx] / app.map_cel_size;
		emy_idx = (int)app.map_emy_data[x][y];
		// Unlike the box version, the KEY_DIR_25 flags are only looked at when the cell already
		// holds a non-negative index; a negative index returns -1 whatever the flag.
		if (emy_idx >= 0)
		{
			if (app.scr_flg[KEY_DIR_25] == 1)
			{
				emy_idx = 72;
				if (x >= 142 && x <= 158 && y >= KEY_DIR_17 && y <= KEY_DIR_31)
				{
					emy_idx = 73;
				}
				else if (y >= 79 && y <= 151)
				{
					emy_idx = 71;
				}
			}
			else if (app.scr_flg[KEY_DIR_25] == 2)
			{
				emy_idx = 74;
				if (app.scr_hensu[90] != 0) emy_idx = 75;
			}
			ret = change_tbl[emy_idx * 2];
			app.emy_iwa_num = change_tbl[emy_idx * 2 + 1];
		}
		return ret;
	}
	//*************************************
	// バトル２：ログ表示
	//*************************************
	private void btl_msg_set(GameLib app, int sp_idx, int time)
	{
		// Only index 0 holds text; indices 1 to 5 pass an empty string, and sp_idx outside 0..5
		// throws IndexOutOfRangeException.
		string[] sp_str_buff = { "受付嬢Ｍ２：きーんこーんかーんこーん。それでは試験を始めます～。"
			,"","","","",""
		};
		string[] spE_sp_str_buff = { "Maid M2：It's time to begin your exam!"
			,"","","","",""
		};
		// The japan flag chooses between the two parallel arrays, which must keep the same length
		// and order.
		if (japan)
		{
			btl_msg_log_set(app, "", sp_str_buff[sp_idx], time);
		}
		else
		{
			btl_msg_log_set(app, "", spE_sp_str_buff[sp_idx], time);
		}
	}
	//*********************************************
	// モンスターの強さチェック
	//*********************************************
	private int monster_lv_chk(GameLib app, int area)
	{
		// Returns 1 by default, including for a negative area; it becomes 0 when the party's
		// average reaches map_monster_lv_tbl[area].
		int ret = 1;
		int n;
		int lv = 0;
		int pnum = 0;
		if (area >= 0)
		{
			// Scans six party slots and skips those holding a negative value; each counted member
			// adds its value plus 1, so members with 9 and 11 average (10 + 12) / 2 = 11.
			for (n = 0; n < 6; n++)
			{
				if (app.scr_hensu[269 + n] >= 0)
				{
					lv += app.scr_hensu[770 + app.scr_hensu[269 + n]] + 1;
					pnum++;
				}
			}
			lv /= pnum;
			if (lv >= map_monster_lv_tbl[area])
			{
				ret = 0;
			}
		}
		return ret;
	}
	//********************************************
	//		絶対値を求める
	//********************************************
	private int abs(GameLib app, int num)
	{
		// Negating int.MinValue overflows back to int.MinValue in unchecked C#, so that input
		// comes back negative.
		if (num < 0) num *= -1;
		return num;
	}//********************************
	//		固定小数の掛け算算
	//********************************
	private int fixmul(GameLib app, long x, long y)
	{
		// Multiplies in 64 bits so the product does not overflow before the shift by KEY_DIR_4
		// drops the extra fraction bits, then truncates to int.
		return (int)((x * y) >> KEY_DIR_4);
	}
	//****************************
	//		固定小数の割り算
	//****************************
	private int fixdiv(GameLib app, long x, long y)
	{
		// Shifts the dividend left by KEY_DIR_4 first so the quotient keeps that many fraction
		// bits; a y of 0 throws DivideByZeroException from the long division.
		return (int)((x << KEY_DIR_4) / y);
	}
	//********************************
	//		文字出力
	//********************************
	private void j_drawString(GameLib app, string str, int x, int y, int flg)
	{
		// Bit 0 of flg selects centered drawing around x; any other bits are ignored here.
		if ((flg & 1) != 0)
		{
			_drawStringWidthCenter(str, x, y);
		}
		else
		{
			_drawStringWidth(str, x, y);
		}
	}
	//********************************
	//		文字出力
	//********************************
	private void drawString_sub(GameLib app, string str, int x, int y, int type)
	{
		// Only bit 0 of type is passed down as the centering flag; bits 1, 2 and 3 pick the style
		// in that priority, and every path draws at y + app.fonty.
		int flg = 0;
		if ((type & 1) != 0) flg |= 1;
		if ((type & 2) != 0)
		{
			// Drawing the string twice one pixel apart horizontally thickens the strokes.
			j_drawString(app, str, x, y + app.fonty, flg);
			j_drawString(app, str, x + 1, y + app.fonty, flg);
		}
		else if ((type & 4) != 0)
		{
			// _setColor changes the pen without updating shared_data.now_col, so now_col still
			// holds the caller's color for the restore that follows.
			_setColor(app.huti_col);
			if (japan)
			{
				// The Japanese path draws the edge color at four offsets (left, up, right, down);
				// the other path only at right and below.
				j_drawString(app, str, x - 2, y + app.fonty, flg);
				j_drawString(app, str, x, y + app.fonty - 2, flg);
				j_drawString(app, str, x + 2, y + app.fonty, flg);
				j_drawString(app, str, x, y + app.fonty + 2, flg);
			}
			else
			{
				j_drawString(app, str, x + 2, y + app.fonty, flg);
				j_drawString(app, str, x, y + app.fonty + 2, flg);
			}
			// Restores the caller's color and draws the main text last so it sits on top of the
			// edge copies.
			__setColor(app, shared_data.now_col);
			j_drawString(app, str, x, y + app.fonty, flg);
		}
		else if ((type & 8) != 0)
		{
			// Drop shadow: shadow color one pixel right and down, then the caller's color at the
			// original spot.
			_setColor(app.shadow_col);
			j_drawString(app, str, x + 1, y + 1 + app.fonty, flg);
			__setColor(app, shared_data.now_col);
			j_drawString(app, str, x, y + app.fonty, flg);
		}
		else {
			j_drawString(app, str, x, y + app.fonty, flg);
		}
	}
	//**********************************
	//		番号を指定して画像出力
	//**********************************
	private void drawImageNum(GameLib app, int idx, int x, int y)
	{
		// Indices at or above SYS_KEY_BUTTON_ON are not drawn.
		if (idx >= SYS_KEY_BUTTON_ON) return;
		// Tiles are laid out row by row, map_cel_line_x per row; for example with 10 per row and a
		// 32-pixel cell, index 23 reads from sx 96, sy 64.
		int sx = idx % app.map_cel_line_x * app.map_cel_size;
		int sy = idx / app.map_cel_line_x * app.map_cel_size;
		drawAtPointMapBuff_Write(shared_data.map_write_texture, x, y, sx, sy, app.map_cel_size, app.map_cel_size, 1);
	}
	private void _drawImageNum(GameLib app, int idx, int x, int y)
	{
		java__drawImageNum(idx, x, y);
	}
	private void fillCircle(GameLib app, int x, int y, int rx, int ry)
	{
		// A rounded rectangle whose corner size equals the whole box becomes an ellipse with radii
		// rx and ry centered on (x, y).
		fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
	private void drawCircle(GameLib app, int x, int y, int rx, int ry)
	{
		drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}
	//****************************************************
	// Ｙ座標、グラデーション開始、終了座標、
	// 色、最後の色、グラデーション分割数
	//****************************************************
	private void fillRectGradationY(GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
	{
		int y2, i;
		// Colors are packed as three 8-bit channels: the top one found by shifting KEY_DIR_4, the
		// middle by 8, the low byte directly.
		int r = (col >> KEY_DIR_4) & 0xff;
		int g = (col >> 8) & 0xff;
		int b = col & 0xff;
		int r2 = (col2 >> KEY_DIR_4) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = col2 & 0xff;
		y2 = y1 + sy;
		// Band height is sy / dankai, at least 1; j advances by the band height, so each band's
		// color is interpolated by its pixel offset over sy - 1. Example: sy 100, dankai 4 gives
		// bands of 25 rows at j = 0, 25, 50, 75.
		int h = sy / dankai;
		if (h < 1) h = 1;
		int j = 0;
		for (; y1 < y2; y1 += h)
		{
			int r_ = r + (r2 - r) * j / (sy - 1);
			int g_ = g + (g2 - g) * j / (sy - 1);
			int b_ = b + (b2 - b) * j / (sy - 1);
			__setColor(app, (r_ << KEY_DIR_4) + (g_ << 8) + b_);
			// The last band is cut to the rows left before y2 so the fill never passes the
			// requested height.
			_fillRect(x1, y1, sx, Mathf.Min(h, y2 - y1));
			j += h;
		}
	}
	//*********************************
	// 半透明パターン：フィルレクト
	//*********************************
	private void fillRectHalf(GameLib app, int x, int y, int z, int wh, int ht, int color)
	{
		// alpha_mode 0 maps to flag 1 and 1 to flag 2, and any other value falls through to flag
		// 3; the other half-transparent wrappers below use the same mapping.
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			fillRectPoly(x, y, z, wh, ht, color, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			fillRectPoly(x, y, z, wh, ht, color, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			fillRectPoly(x, y, z, wh, ht, color, 3/*DRAW_ALPHA_65536*/);
		}
	}
	private void fillRectHalfAng(GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
	{
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 1/*DRAW_ALPHA_HALF*/, ang);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 2/*DRAW_ALPHA_GOUSEI*/, ang);
		}
		else
		{
			fillRectPolyAng(x, y, z, wh, ht, color, 3/*DRAW_ALPHA_65536*/, ang);
		}
	}
	//**********************
	// 四角ポリゴン
	//**********************
	private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
	{
		// Passes a single-entry color buffer with the rectangle and a 0 argument to drawPoly_col;
		// z is not forwarded.
		int[] color_buff = {
			color
		};
		drawPoly_col(x, y, wh, ht, 0, color_buff, color_buff.Length, flg);
	}
	//*******************************************
	// 三角形B+Zバッファ(色文字型)：半透明
	//*******************************************
	private void fillTriangleHalf(GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
	{
		if (shared_data.alpha_mode == 0)
		{
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1)
		{
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3/*DRAW_ALPHA_65536*/);
		}
	}
	//*********************
	// 三角ポリゴン
	//*********************
	private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
	{
		int[] color_buff = {
			color
		};
		// Vertices are flattened as x, y pairs in the order given, so the length 6 tells
		// drawTriangle_col there are three points; z is not forwarded.
		int[] xy_buff = {
			x1
			,y1
			,x2
			,y2
			,x3
			,y3
		};
		drawTriangle_col(xy_buff, xy_buff.Length, 0, color_buff, color_buff.Length, flg);
	}
	//*******************************************
	//		テクスチャ(Ｚバッファ)：3D描画用
	//*******************************************
	private void drawTex3D(GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		// app.all_idx maps the image index to the texture that holds it.
		drawTex3D_img(app, app.all_idx[img_idx], img_idx, x, y, z, alpha_flg, size);
	}
	//****************************************************
	//		テクスチャ(Ｚバッファ)3Dイメージ：3D描画用
	//****************************************************
	private void drawTex3D_img(GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
	{
		drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
	}
	//****************************************************
	//		テクスチャ(Ｚバッファ)3Dイメージ：3D描画用
	//****************************************************
	private void drawTex3D_img_sub(GameLib app, int tex_idx, int img_idx , int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
	{
		int b_wh;
		// all_ptn stores four entries per image (source x, source y, width, height), each masked
		// to its low 16 bits.
		int idx = img_idx * 4;
		int wh = app.all_ptn[idx + 2] & 0xffff;
		int ht = app.all_ptn[idx + 3] & 0xffff;
		// size is a percentage, so 50 halves the pattern size.
		int wh2 = wh * size / 100;
		int ht2 = ht * size / 100;
		int xtmp, ytmp;
		// Nothing is drawn unless the texture index is non-negative and that texture is flagged as
		// loaded.
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true)
		{
			xtmp = x;
			ytmp = y;
			// Odd trans_mode values swap the scaled width and height.
			if (app.trans_mode == 1 || app.trans_mode == 3 || app.trans_mode == 5 || app.trans_mode == 7)
			{
				b_wh = wh2;
				wh2 = ht2;
				ht2 = b_wh;
			}
			// 横方向
			if (x < 0)
			{
				wh2 += x;
				x = 0;
			}
			// 縦方向
			if (y < 0)
			{
				ht2 += y;
				y = 0;
			}
			// drawTex_base receives the unclipped position kept in xtmp and ytmp, the pattern
			// rectangle and size, and each draw is followed by a flush.
			drawTex_base(app, tex_idx
				, xtmp, ytmp, z
				, alpha_flg
				, app.all_ptn[idx + 0] & 0xffff
				, app.all_ptn[idx + 1] & 0xffff
				, app.all_ptn[idx + 2] & 0xffff
				, app.all_ptn[idx + 3] & 0xffff
				, size);
			i3d_flush(app);
		}
	}
	//*******************************************
	//		テクスチャ(Ｚバッファ)
	//*******************************************
	private void drawTex(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
	{
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true)
		{
			// _tex_size holds width at [0] and height at [1]; with center_flg set, (x, y) becomes
			// the middle of the texture.
			int w = app._tex_size[tex_idx][0];
			int h = app._tex_size[tex_idx][1];
			if (center_flg != 0)
			{
				x -= w / 2;
				y -= h / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, 0, 0, w, h, app.draw_tex_scale);
			// clip_flg 2 skips the flush so several draws can be batched before a later i3d_flush.
			if (clip_flg != 2)
			{
				i3d_flush(app);
			}
		}
	}
	//***********************************************
	//		テクスチャ切り出し
	//***********************************************
	private void drawTex_cut(GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
	{
		if (tex_idx >= 0 && app.texture_load_flg[tex_idx] == true)
		{
			if (center_flg != 0)
			{
				// cut_tbl is source x, source y, width, height; centering uses the cut size rather
				// than the whole texture, and scale is fixed at 100.
				x -= cut_tbl[2] / 2;
				y -= cut_tbl[3] / 2;
			}
			drawTex_base(app, tex_idx, x, y, 0, alpha_flg, cut_tbl[0], cut_tbl[1], cut_tbl[2], cut_tbl[3], 100);
			i3d_flush(app);
		}
	}
	//***********************************************
	//		テクスチャのスクロールの実際の描画
	// Z:イメージング用Zバッファ用
	// x:マスクの移動量
	//***********************************************
	private void drawTex_base(GameLib app, int tex_idx, int x, int y, int z
						, int alpha_flg
						, int cut_x, int cut_y, int cut_wh, int cut_ht
						, int size)
	{
		// reserve
	}
	//*********************************
	// 半透明パターン：テクスチャ
	//*********************************
	private void drawTexHalf(GameLib app, int tex, int x, int y, int z, int w, int h
		, int tx, int ty, int tw, int th, int ang, int hanten)
	{
		// Only an unrotated, unflipped request uses the plain polygon; any angle or hanten goes
		// through the angled variant.
		if (ang == 0 && hanten == 0)
		{
			if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1/*DRAW_ALPHA_HALF*/);
			}
			else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2/*DRAW_ALPHA_GOUSEI*/);
			}
			else
			{
				drawTexPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3/*DRAW_ALPHA_65536*/);
			}
			return;
		}
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 1/*DRAW_ALPHA_HALF*/, ang, hanten);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 2/*DRAW_ALPHA_GOUSEI*/, ang, hanten);
		}
		else
		{
			drawTexPolyAng(app, tex, x, y, z, w, h, tx, ty, tw, th, 3/*DRAW_ALPHA_65536*/, ang, hanten);
		}
	}
	//*********************************
	// 半透明パターン：普通のテクスチャ
	//*********************************
	private void drawTexNorHalf(GameLib app, int tex, int x, int y, int z, int w, int h
		, int tx, int ty, int tw, int th)
	{
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			drawTexNorPoly(app, tex, x, y, z, w, h, tx, ty, tw, th, 3/*DRAW_ALPHA_65536*/);
		}
	}
	//*********************
	// テクスチャポリゴン
	//*********************
	private void drawTexPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
		// reserve
	}
	//******************
	// テクスチャポリゴン
	//******************
	private void drawTexPolyAng(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg, int ang, int hanten)
	{
		// reserve
	}
	//*********************
	// テクスチャポリゴン：普通テクスチャ用
	//*********************
	private void drawTexNorPoly(GameLib app, int tex, int x, int y, int z, int w, int h, int tx, int ty, int tw, int th, int flg)
	{
		// reserve
	}
	//*********************************
	// 半透明パターン：レクトライン
	//*********************************
	private void drawRectHalf(GameLib app, int x, int y, int z, int w, int h, int color, int ang)
	{
		// A zero angle draws the four edges directly; otherwise the corners are rotated first.
		if (ang == 0)
		{
			if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
			{
				drawRectPoly(app, x, y, z, w, h, color, 1/*DRAW_ALPHA_HALF*/);
			}
			else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
			{
				drawRectPoly(app, x, y, z, w, h, color, 2/*DRAW_ALPHA_GOUSEI*/);
			}
			else
			{
				drawRectPoly(app, x, y, z, w, h, color, 3/*DRAW_ALPHA_65536*/);
			}
		}
		else
		{
			if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 1/*DRAW_ALPHA_HALF*/, ang);
			}
			else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 2/*DRAW_ALPHA_GOUSEI*/, ang);
			}
			else
			{
				drawRectPolyAng(app, x, y, z, w, h, color, 3/*DRAW_ALPHA_65536*/, ang);
			}
		}
	}
	//******************
	// 四角ポリゴン
	//******************
	private void drawRectPoly(GameLib app, int x, int y, int z, int w, int h, int color, int flg)
	{
		// Edges are drawn top, right, bottom, left, each ending where the next starts.
		drawLinePoly(x, y, x + w, y, z, color, flg);
		drawLinePoly(x + w, y, x + w, y + h, z, color, flg);
		drawLinePoly(x + w, y + h, x, y + h, z, color, flg);
		drawLinePoly(x, y + h, x, y, z, color, flg);
	}
	//******************
	// 四角ポリゴン角度付き
	//******************
	private void drawRectPolyAng(GameLib app, int x, int y, int z, int w, int h, int color, int flg, int ang)
	{
		// Corners are listed upward from (x, y): this rectangle extends to y - h, unlike
		// drawRectPoly which extends to y + h.
		int[] xy = {
			x, y,
			x + w, y,
			x + w, y - h,
			x, y - h
		};
		if (ang != 0)
		{
			// The angle is negated and wrapped into 0..359; for example 90 becomes -90 and then
			// 270.
			ang *= -1;
			while (ang >= 360) ang -= 360;
			while (ang < 0) ang += 360;
			// app.e_pos is used as an in/out buffer for spr_rotate2, so each corner is loaded,
			// rotated about the center (x + w/2, y - h/2) and copied back before the next.
			app.e_pos[0] = xy[0];
			app.e_pos[1] = xy[1];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			xy[0] = app.e_pos[0];
			xy[1] = app.e_pos[1];
			app.e_pos[0] = xy[2];
			app.e_pos[1] = xy[3];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			xy[2] = app.e_pos[0];
			xy[3] = app.e_pos[1];
			app.e_pos[0] = xy[4];
			app.e_pos[1] = xy[5];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			xy[4] = app.e_pos[0];
			xy[5] = app.e_pos[1];
			app.e_pos[0] = xy[6];
			app.e_pos[1] = xy[7];
			spr_rotate2(ang, x + (w >> 1), y - (h >> 1), app.e_pos);
			xy[6] = app.e_pos[0];
			xy[7] = app.e_pos[1];
		}
		drawLinePoly(xy[0], xy[1], xy[2], xy[3], z, color, flg);
		drawLinePoly(xy[2], xy[3], xy[4], xy[5], z, color, flg);
		drawLinePoly(xy[4], xy[5], xy[6], xy[7], z, color, flg);
		drawLinePoly(xy[6], xy[7], xy[0], xy[1], z, color, flg);
	}
	//*********************************
	// 半透明パターン：ライン
	//*********************************
	private void drawLineHalf(GameLib app, int x, int y, int x2, int y2, int z, int color)
	{
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			drawLinePoly(x, y, x2, y2, z, color, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			drawLinePoly(x, y, x2, y2, z, color, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			drawLinePoly(x, y, x2, y2, z, color, 3/*DRAW_ALPHA_65536*/);
		}
	}
	//**********************
	// ラインポリゴン
	//**********************
	private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
	{
		// Unpacks the packed color into three channels and passes 0 as the fourth argument; z and
		// flg are not passed on.
		setColor(color >> KEY_DIR_4 & 255, color >> 8 & 255, color & 255, 0);
		_drawLine(x, y, x2, y2);
	}
	//*********************************
	// 半透明パターン：丸(ライン)
	//*********************************
	private void drawCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3/*DRAW_ALPHA_65536*/);
		}
	}
	//*********************
	// 丸ポリゴン
	//*********************
	private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		int x1, x2, y1, y2;
		// Steps by KEY_DIR_6 while i <= angle_max, and each segment runs to i + KEY_DIR_6, so the
		// last segment can extend past angle_max.
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_6)
		{
			int j = i + KEY_DIR_6;
			// The trig results are scaled by the radius and divided by _KEY_DIR_4 to get pixel
			// offsets from the center.
			x1 = (int)((cos_get(i) * rx) / _KEY_DIR_4);
			y1 = (int)((sin_get(i) * ry) / _KEY_DIR_4);
			x2 = (int)((cos_get(j) * rx) / _KEY_DIR_4);
			y2 = (int)((sin_get(j) * ry) / _KEY_DIR_4);
			drawLinePoly(x1 + cen_x, y1 + cen_y, x2 + cen_x, y2 + cen_y, z, color, flg);
		}
	}
	//*********************************
	// 半透明パターン：丸
	//*********************************
	private void fillCircleHalf(GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0/*TJC_ALPHA_SURI*/)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1/*DRAW_ALPHA_HALF*/);
		}
		else if (shared_data.alpha_mode == 1/*TJC_ALPHA_GOUSEI*/)
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2/*DRAW_ALPHA_GOUSEI*/);
		}
		else
		{
			fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3/*DRAW_ALPHA_65536*/);
		}
	}
	//*********************
	// 丸ポリゴン
	//*********************
	private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		int x1, x2, y1, y2;
		for (int i = fast_angle; i <= angle_max; i += KEY_DIR_6)
		{
			int j = i + KEY_DIR_6;
			x1 = (int)((cos_get(i) * rx) / _KEY_DIR_4);
			y1 = (int)((sin_get(i) * ry) / _KEY_DIR_4);
			x2 = (int)((cos_get(j) * rx) / _KEY_DIR_4);
			y2 = (int)((sin_get(j) * ry) / _KEY_DIR_4);
			// Each step adds one triangle from the arc back to the center, building a filled fan.
			fillTrianglePoly(x1 + cen_x, y1 + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, color, flg);
		}
	}
	//*********************
	// 丸ポリゴン
	//*********************
	// col:外側の色、col2:内側の色
	private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int col, int col2,
										float fast_angle, float angle_max, int flg)
	{
		float angle, angle2, angle_sa;
		int x1, x2, y1, y2;
		int r = (col >> KEY_DIR_4) & 0xff;
		int g = (col >> 8) & 0xff;
		int b = col & 0xff;
		int r2 = (col2 >> KEY_DIR_4) & 0xff;
		int g2 = (col2 >> 8) & 0xff;
		int b2 = col2 & 0xff;
		// Both angles are shifted by -90 before sampling, and the span is split into 20 steps.
		fast_angle -= 90f;
		angle_max -= 90f;
		angle_sa = (angle_max - fast_angle) / (float)20.0;
		int k = 0;
		// Float accumulation can give 20 or 21 steps, so angle2 is clamped to angle_max to keep
		// the last triangle inside the span.
		for (angle = fast_angle; angle <= angle_max; angle += angle_sa)
		{
			angle2 = angle + angle_sa;
			if (angle2 > angle_max) angle2 = angle_max;
			// k counts steps, so the color moves from col at the first triangle toward col2 by
			// twentieths.
			int r3 = r + (r2 - r) * k / 20;
			int g3 = g + (g2 - g) * k / 20;
			int b3 = b + (b2 - b) * k / 20;
			x1 = (int)((cos_get((int)angle) * rx) / _KEY_DIR_4);
			y1 = (int)((sin_get((int)angle) * ry) / _KEY_DIR_4);
			x2 = (int)((cos_get((int)angle2) * rx) / _KEY_DIR_4);
			y2 = (int)((sin_get((int)angle2) * ry) / _KEY_DIR_4);
			fillTrianglePoly(x1 + cen_x, y1 + cen_y, x2 + cen_x, y2 + cen_y, cen_x, cen_y, z, (r3 << KEY_DIR_4) + (g3 << 8) + b3, flg);
			k++;
		}
	}
	//*********************
	// 四角ポリゴン(角が丸い)
	//*********************
	private void fillRoundRectPoly(GameLib app, int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
	{
		// Corner sizes are clamped to the box, and half of each is the corner radius.
		if (rw > w) rw = w;
		if (rh > h) rh = h;
		int wh = rw / 2;
		int ht = rh / 2;
		// Three rectangles cover the top strip between the corners, the full-width middle, and the
		// bottom strip; four quarter fans fill the corners.
		fillRectPoly(x + wh, y, z, w - rw, ht, color, flg);
		fillRectPoly(x, y + ht, z, w, h - rh, color, flg);
		fillRectPoly(x + wh, y + h - ht, z, w - rw, ht, color, flg);
		fillCirclePoly(wh, ht, x + wh, y + ht, z, color, 180, 269, flg);
		fillCirclePoly(wh, ht, x + w - wh, y + ht, z, color, 270, 359, flg);
		// The two bottom corners are centered one pixel higher than y + h - ht.
		fillCirclePoly(wh, ht, x + w - wh, y + h - ht - 1, z, color, 0, 89, flg);
		fillCirclePoly(wh, ht, x + wh, y + h - ht - 1, z, color, 90, 179, flg);
	}
	//*************************************
	// 溜まった描画を吐き出す
	//*************************************
	private void i3d_flush(GameLib app)
	{
		// reserve
	}

	private void __setColor(GameLib app, int col)
	{
		_setColor(col);
		// Recording the color here lets drawString_sub restore it after drawing the outline or
		// shadow.
		shared_data.now_col = col;
	}
	private void setHutiColor(GameLib app, int col)
	{
		// Only stored; drawString_sub reads it for the outline style.
		app.huti_col = col;
	}
	private void setShadowColor(GameLib app, int col)
	{
		// Only stored; drawString_sub reads it for the shadow style.
		app.shadow_col = col;
	}
	//***********************
	// グラデーション
	//***********************
	private void gradation(GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		// Same channel unpacking as fillRectGradationY; colors are interpolated row by row over h
		// - 1.
		int r = ((col >> KEY_DIR_4) & 0xff);
		int g = ((col >> 8) & 0xff);
		int b = (col & 0xff);
		int r2 = ((col2 >> KEY_DIR_4) & 0xff);
		int g2 = ((col2 >> 8) & 0xff);
		int b2 = (col2 & 0xff);
		int i,r3 = 0,g3 = 0,b3 = 0,start_y = 0,c = -1,start = 0,hh = 0,cnt = 0;
		// Rows with the same color are merged into one fillRect; hh counts rows since the last
		// fill and start_y is where the next fill begins.
		for(i=0;i<h;i++){
			r3 = r+(r2-r)*i/(h-1);
			g3 = g+(g2-g)*i/(h-1);
			b3 = b+(b2-b)*i/(h-1);
			hh++;
			if(c != (r3<<KEY_DIR_4)+(g3<<8)+b3){
				// A fill happens only on a color change while cnt is at least 1; the fill resets
				// cnt to 0, so the next change only raises cnt, and the change after that draws
				// all rows gathered since the last fill in the latest color c.
				if(cnt >= 1){
					if(c != -1){
						__setColor(app, c);
						_fillRect(x,y+start_y,w,hh);
					}else{
						__setColor(app, (r3<<KEY_DIR_4)+(g3<<8)+b3);
						_drawLine(x, y, x+w-1, y);
					}
					// The fill just made included row i, so the next run starts at i + 1.
					start_y = i+1;
					hh = 0;
					cnt = 0;
				}else{
					cnt++;
				}
				c = (r3<<KEY_DIR_4)+(g3<<8)+b3;
			}
		}
		// Rows left after the loop are filled with the last row's color so the whole height is
		// covered.
		if(hh != 0){
			__setColor(app, (r3<<KEY_DIR_4)+(g3<<8)+b3);
			_fillRect(x,y+start_y,w,hh);
		}
	}
	//***********************
	// グラデーション横方向
	//***********************
	private void gradationV(GameLib app, int x, int y, int w, int h, int col, int col2)
	{
		// Same run-merging as gradation, but it steps along x over w - 1 and fills full-height
		// columns.
		int r = ((col >> KEY_DIR_4) & 0xff);
		int g = ((col >> 8) & 0xff);
		int b = (col & 0xff);
		int r2 = ((col2 >> KEY_DIR_4) & 0xff);
		int g2 = ((col2 >> 8) & 0xff);
		int b2 = (col2 & 0xff);
		int i,r3 = 0,g3 = 0,b3 = 0,start_x = 0,c = -1,start = 0,ww = 0,cnt = 0;
		for(i=0;i<w;i++){
			r3 = r+(r2-r)*i/(w-1);
			g3 = g+(g2-g)*i/(w-1);
			b3 = b+(b2-b)*i/(w-1);
			ww++;
			if(c != (r3<<KEY_DIR_4)+(g3<<8)+b3){
				// As in gradation, cnt makes every other color change only count, so each fill
				// spans the columns gathered since the previous fill.
				if(cnt >= 1){
					if(c != -1){
						__setColor(app, c);
						_fillRect(x+start_x,y,ww,h);
					}else{
						__setColor(app, (r3<<KEY_DIR_4)+(g3<<8)+b3);
						_drawLine(x, y, x, y+h-1);
					}
					start_x = i+1;
					ww = 0;
					cnt = 0;
				}else{
					cnt++;
				}
				c = (r3<<KEY_DIR_4)+(g3<<8)+b3;
			}
		}
		// Columns left after the loop are filled with the last column's color.
		if(ww != 0){
			__setColor(app, (r3<<KEY_DIR_4)+(g3<<8)+b3);
			_fillRect(x+start_x,y,ww,h);
		}
	}
	//*********************
	// メッセージカード
	//*********************
	private void draw_ptn_key2(GameLib app, string str, int x, int y, int key, int idx, int csr, int sel)
	{
		// Draws the card at a fixed 242 by 72 size and passes sel through.
		draw_ptn_key_sub(app, str, x, y, 242, 72, key, idx, csr, sel);
	}

	//*********************
	// メッセージカードカーソルバージョン
	//*********************
	private void draw_ptn_key(GameLib app, string str, int x, int y, int key, int idx, int csr)
	{
		// Same fixed 242 by 72 card as draw_ptn_key2, with sel always 0.
		draw_ptn_key_sub(app, str, x, y, 242, 72, key, idx, csr, 0);
	}
}
