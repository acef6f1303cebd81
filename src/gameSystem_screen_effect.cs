/*
 * Runs timed full-screen transition overlays and a few battle, event and equipment helpers.
 * efe_set records an effect kind, a tick count and its parameters in GameLib fields. efe_draw then
 * redraws the overlay every frame from the elapsed ticks (efe_draw_st_time minus efe_draw_time).
 * disp_efe_ctrl counts the timer down, tags the finished kind with bit 128, and can chain a
 * follow-up: efe_wait_set's closing box, a pending warp, the opening box, or a switch of gamPha.
 * chk_event tests table-encoded flag and variable conditions, item_soubi moves equipment in and
 * out of the inventory counts, and the cursor wrappers adapt selection indices for
 * item_csr_move_sub.
 */
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Clears bits 0x6000 of btl_chr_flg and bit 0x4000 of btl_chr_flg2 for combatant idx and
	/// leaves every other bit as it was.
	/// </summary>
	void ref_ere_del( GameLib app, int idx )
	{
		app.btl_chr_flg[idx] &= ~0x6000;
		app.btl_chr_flg2[idx] &= ~0x4000;
    }

	void ref_dam_set( GameLib app, int idx )
	{
		// dam_ref_flg makes this run once: whichever branch fires sets it, so later calls do
		// nothing until other code clears it. Both branches can still fire in the same call.
		if( !app.dam_ref_flg )
		{
			// Column 8 of the current skill row is tested against three values; a nonzero column
			// 13 then gives an amount that is shown as negative damage on the acting unit
			// btl_act_que_tbl[0].
			if( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 172
				|| skill_data_tbl[ app.skillIdxSta ][ 8 ] == 193
				|| skill_data_tbl[ app.skillIdxSta ][ 8 ] == 203 )
			{
				if( skill_data_tbl[ app.skillIdxSta ][ 13 ] != 0 )
				{
					int	up;
					
					up = skill_data_tbl[ app.skillIdxSta ][ 13 ];
					// Caps the amount at the unit's written HP. With HP 50 and up 80, 49 < 80 so
					// up becomes 50; with up 49, 49 < 49 fails and up stays 49.
					if( ( app.btl_chr_hp_write[ app.btl_act_que_tbl[ 0 ] ] - 1 ) < up )
						up = app.btl_chr_hp_write[ app.btl_act_que_tbl[ 0 ] ];
					dam_draw_req( app, app.btl_act_que_tbl[ 0 ], up * ( -1 ), 2 * 4, 14, 2 + 3 );
					drain_dam_set( app, 4, 0 );
				}
				app.dam_ref_flg = true;
			}
			if( app.ref_dam_pt != 0 )
			{
				// The stored points are negated, passed through damage_counter_stop, and negated
				// back before display. The value is then zeroed so it is shown only once.
				app.ref_dam_pt = damage_counter_stop( app, app.ref_dam_pt * ( -1 ), 0 ) * ( -1 );
				dam_draw_req( app, app.btl_act_que_tbl[ 0 ], app.ref_dam_pt, 2 * 4, 14, 2 + 1 );
				app.dam_ref_flg = true;
				app.ref_dam_pt = 0;
			}
		}
	}

	/// <summary>
	/// efe_pos_set fills integer coordinates in hundredths of a unit, so a position of {150, -20,
	/// 300} becomes Vector3(1.5, -0.2, 3.0).
	/// </summary>
	Vector3 tag_pos_vec_get( GameLib app, int idx )
	{
		int[] pos = new int[3];
		
		efe_pos_set( app, idx, 0, pos );
		
		return ( new Vector3( (float)pos[0] / 100 , (float)pos[1] / 100 , (float)pos[2] / 100 ) );
	}
#region // disp_efe.c (data)
	// ユーザー命令：エフェクト設定( 種類, 時間, 速さ, 背景, キー待ち )
	void efe_set( GameLib app, int flg, int time, int spd, int bg, int key_wait )
	{
		// The stored duration is twice the argument, so time 4 runs for 8 ticks. Every rate below
		// divides by this doubled value.
		time = ( ( time ) << 1 );
		switch( flg )
		{
		case 12:
		case 11:
			// For the box kinds 11 and 12, a value of 9999 means "centre": x 480 and y 320 are
			// half of the 960 by 640 area the box bands are measured against.
			if( spd == 9999 ) spd = 480;
			if( bg == 9999)    bg = 320;
			break;
		}
 
		app.efe_draw_flg = flg;
		app.efe_draw_st_time = app.efe_draw_time = time;
		app.efe_draw_spd = spd;
		app.efe_draw_next_bg = bg;
		// A bg argument of 9 is replaced by scr_hensu[1090].
		if( bg == 9 ) app.efe_draw_next_bg = app.scr_hensu[1090];
		app.efe_draw_key_wait = key_wait;
		switch( flg )
		{
		case 5:
		case 4:
			// Kinds 4 and 5 give each of 32 strips a random start between -40 and -185. The speed
			// is in 1/32 pixel per tick, sized so the strip travels to about 1048. Example: x -40
			// and time 20 give 1088*32/20 = 1740, and 20 ticks then move it 1087 pixels.
			for( int a = 0 ; a < 32; ++a )
			{
				app.efe_draw_slide_x[ a ] = (short)( -( 40 + NextRandom( app ) % 30 * 5 ) );
				app.efe_draw_slide_spd[ a ] = (short)( ( 1048 - app.efe_draw_slide_x[ a ] ) * 32 / time );
			}
			break;
		case 20:
		case 19:
			// Kinds 19 and 20 stagger the strips. Strips 0 to 15 start at 0, -8 … -120, and strips
			// 16 to 31 start at -128 … -8. All move 1440/time whole pixels per tick.
			for( int a = 0 ; a < 16; ++a )
			{
				app.efe_draw_slide_x[ a ] = (short)( -8 * a );
				app.efe_draw_slide_spd[ a ] = (short)( 1440 / time );
			}
			for( int a = 16 ; a < 32; ++a )
			{
				app.efe_draw_slide_x[ a ] = (short)( -128 + 8 * ( a - 16 ) );
				app.efe_draw_slide_spd[ a ] = (short)( 1440 / time );
			}
			break;
		case 12:
		case 11:
			// Kinds 11 and 12 move their parameters into efe_para_fix, so spd and next_bg are
			// zeroed. time is forced to at least 1 before it is used as a divisor.
			app.efe_draw_spd = app.efe_draw_next_bg = 0;
			if( time <= 0 )	time = 1;
			// Per-tick growth of each band in 20.12 fixed point: top bg, bottom 640-bg, left spd,
			// right the remaining width. With bg 320 and 8 ticks, (320<<12)/8 = 163840, which is
			// 40 pixels per tick and reaches 320 at the end.
			app.efe_para_fix[ 0 ] = ( bg << 12 ) / time;				//W
			app.efe_para_fix[ 1 ] = ( 640 - bg << 12 ) / time;		//H
			app.efe_para_fix[ 2 ] = ( spd << 12 ) / time;				//X
            if(screen_ofx != 0)
                app.efe_para_fix[3] = ((screen_width - (spd + screen_ofx) << 12) / time);	//Y
            else
                app.efe_para_fix[3] = ( 960 - spd << 12 ) / time;		//Y
			break;
		case 21:
			// Kind 21 stores the start zoom and a per-tick 16.16 step toward spd/100. From zoom
			// 1.0 with spd 150 over 10 ticks, the step is 0.5*65536/10 = 3276.
			app.efe_draw_next_bg = ( int )( ( ( spd / 100.0f ) - layer_zoom[ 1 ] ) * 65536.0f / time );
			app.efe_para_fix[ 0 ] = ( int )( layer_zoom[ 1 ] * 65536.0f );
			break;
		}
	}
	//==============================
	// エフェクト描画
	void efe_draw( GameLib app )
	{
		// Despite their names, sh holds the drawn width and sw a height. d is the band height,
		// 640, unless a case replaces it with efe_draw_next_bg.
		int i;	//汎用値(単発ループ、書き換え無)
		int g;	//汎用値(１ループ内で書き換え)
		int h;	//汎用値(１ループ内で書き換え)
		int ii;	//汎用値(１ループ内で書き換え)
		int d = 640;		//プリントＨ
		int sx = 0;
		int sy = 0;
		int sw = 166;		//中(途中の値を保持する)
		int sh = 960;
		
		// With a horizontal screen offset, every overlay is shifted left by screen_ofx and spans
		// screen_width.
		if( screen_ofx != 0 )
		{
			sx = -screen_ofx;
			sh = screen_width;
		}
		if( app.gamPha == 34 )
		{
			str_canvas_flush();
		}
		switch( app.efe_draw_flg )
		{
		// Flash: the colour col_tbl[next_bg] is filled only while (time/2) mod (spd*2) is below 2.
		// With spd 3 that is 2 of every 6 half-steps.
		case 10:
		case 1:
			sw = 640;
			if( ( app.efe_draw_time / 2 % ( app.efe_draw_spd * 2 ) ) < 2 )
			{
				__setColor( app, col_tbl[ app.efe_draw_next_bg ] );			//色
				_fillRect( sx, sy, sh, sw );
			}
			app.map_rewrite_flg = 1;
			break;
		case 2:
			__setColor( app, 0 );
			// Twelve columns shrink by spd per elapsed tick, clamped at 0. Each is drawn
			// right-aligned against the end of its 20-pixel slot.
			h = ( sh / 12 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_spd - 2 );
			if( h < 0 ) h = 0;
			if( app.efe_draw_next_bg != 0 ) d = app.efe_draw_next_bg;
			for( int a = 0 ; a < 12 ; ++a )
				_fillRect( sx + ( a * 20 + 20 - h ), sy, h, d );
			app.map_rewrite_flg = 1;
			break;
		case 3:
			__setColor( app, 0 );
			// Twelve columns grow from 2 by spd per tick, capped at one twelfth of the width,
			// left-aligned at each slot start.
			h = ( ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_spd + 2 );
			if( h > ( sh / 12 ) )	h = ( sh / 12 );
			if( app.efe_draw_next_bg != 0 ) d = app.efe_draw_next_bg;
			for( int a = 0 ; a < 12 ; ++a )
				_fillRect( sx + ( a * 20 ), sy, h, d );
			app.map_rewrite_flg = 1;
			break;
		case 5:
			for( int a = 0 ; a < 32; ++a )		//背景から書き込んできて前景から書き込む
			{
				__setColor( app, 0 );
				// Each of 32 rows, 20 pixels tall, gets an arrow-shaped head of seven rectangles
				// (widths 8, 16, 24, 32, 24, 16, 8) at position g, where g adds the 1/32-pixel
				// motion to the strip start.
				g = app.efe_draw_slide_x[ a ] + 8 + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] / 32;
				_fillRect( sx + g, a * 20, 8, 2 );
				_fillRect( sx + g, a * 20 + 2, 16, 3 );
				_fillRect( sx + g, a * 20 + 5, 24, 3 );
				_fillRect( sx + g, a * 20 + 8, 32, 4 );
				_fillRect( sx + g, a * 20 + 12, 24, 3 );
				_fillRect( sx + g, a * 20 + 15, 16, 3 );
				_fillRect( sx + g, a * 20 + 18, 8, 2 );
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20, 8 + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] / 32, 20 );
			}
			break;
		case 4:
			for( int a = 0 ; a < 32; ++a )		//背景から書き込んできて前景から書き込む
			{
				__setColor( app, 0 );
				// Same motion in rows 8 pixels tall, but the arrow head points left of g and the
				// row is filled from g to the right edge. The width sh-g is clamped at 0.
				g = app.efe_draw_slide_x[ a ] + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] / 32;
				_fillRect( sx + g - 8, a*8, 8, 1 );
				_fillRect( sx + g - 16, a*8 + 1, 16, 1 );
				_fillRect( sx + g - 24, a*8 + 2, 24, 1 );
				_fillRect( sx + g - 32, a*8 + 3, 32, 1 );
				_fillRect( sx + g - 24, a*8 + 4, 24, 1 );
				_fillRect( sx + g - 16, a*8 + 5, 16, 1 );
				_fillRect( sx + g - 8, a*8 + 6, 8, 1 );
				_fillRect( sx + g, a*8, sh - g >= 0 ? sh - g : 0, 8 );
			}
			break;
		case 6:
			__setColor( app, 0 );
			for( int a = 0 ; a < 16 ; ++a )		//背景から書き込んできて前景から書き込む
			{
                // Row a starts after a ticks. Example at elapsed 3: rows 0 to 3 draw, row 0 has
                // height 1+3*2 = 7, and i = 3. Height caps at 20 and i at 14, with a top copy and
                // a mirrored bottom copy.
                if( ( 1 + app.efe_draw_st_time - app.efe_draw_time ) <= a ) break;
				h = ( 1 + ( 1 + app.efe_draw_st_time - app.efe_draw_time - a - 1 ) * 2 );
				if( h > 20 ) h = 20;
				i = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
				if( i > 14 ) i = 14;
				_fillRect( sx, 14 + a * 20 - i, sh, h );
				_fillRect( sx, 634 - a * 20 - i, sh, h );
			}
			break;
		case 8:
			__setColor( app, 0 );
			// Border width is time*120/st_time through a 16.16 factor, so it shrinks from 120 to 0
			// as time counts down. With st 20 and time 10 it is 60.
			int efe_draw_mozai = app.efe_draw_time * ( ( 120 * 65536 ) / app.efe_draw_st_time ) / 65536;
			for( int a = 0 ; a < 2 ; ++a )
			{
				_fillRect( sx, 0, sh, efe_draw_mozai );
				_fillRect( sx, 640 - efe_draw_mozai, sh, efe_draw_mozai );
			}
			for( int a = 0 ; a < 2 ; ++a )
			{
				_fillRect( sx, efe_draw_mozai, efe_draw_mozai, 640 - efe_draw_mozai * 2 );
				_fillRect( sx + sh - efe_draw_mozai, efe_draw_mozai, efe_draw_mozai, 640 - efe_draw_mozai * 2 );
			}
			app.map_rewrite_flg = 1;
			break;
		case 9:
			__setColor( app, 0 );
			// Same border as kind 8 but driven by elapsed ticks, so it grows from 0 toward 120.
			h = ( app.efe_draw_st_time - app.efe_draw_time ) * ( ( 120 * 65536 ) / app.efe_draw_st_time ) / 65536;
			for( int a = 0 ; a < 2 ; ++a )
			{
				_fillRect( sx, 0, sh, h );
				_fillRect( sx, 640 - h, sh, h );
			}
			for( int a = 0 ; a < 2 ; ++a )
			{
				_fillRect( sx, h, h, 640 - h * 2 );
				_fillRect( sx + sh - h, h, h, 640 - h * 2 );
			}
			app.map_rewrite_flg = 1;
			break;
		case 11:
		case 12:
			__setColor( app, 0 );
			// Kind 12 uses elapsed ticks, so the bands close in on the point; kind 11 uses the
			// remaining ticks, so they open out. The +1 makes the first or last frame already show
			// one step.
			h = ( app.efe_draw_flg == 12 ? ( app.efe_draw_st_time - app.efe_draw_time ) : app.efe_draw_time );
			h = h + 1;
			i = ( int )( ( app.efe_para_fix[ 1 ] ) * h / 4096.0f );
			ii = ( int )( ( app.efe_para_fix[ 3 ] ) * h / 4096.0f );

			_fillRect( sx, 0, sh, ( int )( ( app.efe_para_fix[ 0 ] ) * h / 4096.0f ) );
			_fillRect( sx, 640 - i, sh, i );
			
			_fillRect( sx, 0, ( int )( ( app.efe_para_fix[ 2 ] ) * h / 4096.0f ), d );
			_fillRect( sx + ( sh - ii ), 0, ii, d );
			break;
		case 13:
		case 14:
			if( app.efe_draw_flg == 13 ) {
				// Alpha is an integer step times remaining ticks, so black fades away. The step is
				// truncated first: st 10 gives 25 per tick, and the maximum is 250.
				i = (255 / app.efe_draw_st_time ) * app.efe_draw_time;
			} else {
				g = app.efe_draw_st_time - app.efe_draw_time;
				// Kind 14 fades black in over elapsed ticks, clamped to 0xff.
				i = (255 / app.efe_draw_st_time ) * g;
				if( i > 0xff ) i = 0xff;
			}
			shared_data.alpha_mode = 2;
			if( app.efe_draw_next_bg != 0 ) d = app.efe_draw_next_bg;
			fillRectRGB(sx, sy, sh, d, 0x000000 | ( i & 0xff ) << 24, 0, 1);
			shared_data.alpha_mode = 0;		//通常モード戻し
			i3d_flush( app );
			break;
		case 15:
		case 16:
			if( app.efe_draw_flg == 15 ) {
				// Same ramps as kinds 13 and 14, but with white under alpha_mode 1 instead of 2.
				i = (255/app.efe_draw_st_time) * app.efe_draw_time;
			} else {
				g = app.efe_draw_st_time - app.efe_draw_time;
				i = (255/app.efe_draw_st_time) * g;
				if( i > 0xff ) i = 0xff;
			}
			shared_data.alpha_mode = 1;
			if( app.efe_draw_next_bg != 0 ) d = app.efe_draw_next_bg;
			fillRectRGB(sx, sy, sh, d, 0xffffff | ( i & 0xff ) << 24, 0, 1);
			shared_data.alpha_mode = 0;		//通常モード戻し
			i3d_flush( app );
			break;
		case 17:
		case 18:
			// The angle passed to sin_get steps from 0 toward 180, so alpha rises and falls once,
			// scaled by spd/65536. Kind 17 tints with the low 24 bits of next_bg; kind 18 uses
			// white.
			i = (180/app.efe_draw_st_time) * (app.efe_draw_st_time-app.efe_draw_time);
			i = (app.efe_draw_spd * sin_get( i )) / 65536;
			if( app.efe_draw_flg == 17 ) {
				shared_data.alpha_mode = 2;
				ii = ((app.efe_draw_next_bg>>0)&0xff&0xff) | ((app.efe_draw_next_bg>>8)&0xff&0xff) << 8 | ((app.efe_draw_next_bg>>16)&0xff&0xff) << 16 | ( i & 0xff ) << 24;
			} else {
				shared_data.alpha_mode = 1;
				ii = (0xffffff | ( i & 0xff ) << 24);
			}
			fillRectRGB(sx, 0, sh, d, ii, 0, 1);
			shared_data.alpha_mode = 0;		//通常モード戻し
			i3d_flush( app );
			break;
		case 20:
            __setColor(app, 0);
			for( int a = 0 ; a < 32; a+=2 )
			{
                if(a < 16) {
				// Even rows grow from the left, and each 20-pixel row is split into 7, 7 and 6
				// pixel bands. Their widths are offset by +8, +4 and 0 to form a stepped edge,
				// growing (elapsed+1)*spd. With time 8 the speed is 180, reaching 1440 on the last
				// tick.
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20 + 2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20 + 2+4+1+2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
                } else {
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20 + 3+2+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( app.efe_draw_slide_x[ a ], sx + a * 20 + 3+2+1+2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
                }
            }
			for( int a = 1 ; a < 32; a+=2 )
			{
                if(a < 16) {
				// Odd rows mirror this from the right edge, so their x is the right edge minus the
				// current width.
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] - 8, a * 20, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] - 4, a * 20 + 2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], a * 20 + 2+4+1+2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
                } else {
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], a * 20, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] - 4, a * 20 + 3+2+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( sx + sh + app.efe_draw_slide_x[ a ] * ( -1 ) - ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] - 8, a * 20 + 3+2+1+2+4+1, ( app.efe_draw_st_time - app.efe_draw_time + 1 ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
                }
            }
			break;
		case 19:
            __setColor(app, 0);
			for( int a = 0 ; a < 32; a+=2 )
			{
                if(a < 16) {
				// Reverse of kind 20: rows start covering the width plus 120 and shrink by
				// elapsed*spd, with even rows anchored left and odd rows anchored right.
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20 + 2+4+1, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20 + 2+4+1+2+4+1, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
                } else {
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], 3+2+1 );
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20 + 3+2+1, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 4, 2+4+1 );
				_fillRect( sx + app.efe_draw_slide_x[ a ], a * 20 + 3+2+1+2+4+1, sh + 120 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 8, 2+4+1 );
                }
            }
			for( int a = 1 ; a < 32; a+=2 )
			{
                if(a < 16) {
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], a * 20, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], 2+4+1 );
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 4, a * 20 + 2+4+1, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] - 4, 2+4+1 );
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 8, a * 20 + 2+4+1+2+4+1, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] - 8, 3+2+1 );
                } else {
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 8, a * 20, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] - 8, 3+2+1 );
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] + 4, a * 20 + 3+2+1, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ] - 4, 2+4+1 );
				_fillRect( sx - 120 + app.efe_draw_slide_x[ a ] * ( -1 ) + ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], a * 20 + 3+2+1+2+4+1, 1080 - ( app.efe_draw_st_time - app.efe_draw_time ) * app.efe_draw_slide_spd[ a ], 2+4+1 );
                }
            }
			break;
		case 21:
			// Linear interpolation from the stored start by the stored step. disp_efe_ctrl snaps
			// the final value exactly.
			layer_zoom[ 1 ] = app.efe_para_fix[ 0 ] / 65536.0f + app.efe_draw_next_bg / 65536.0f * ( app.efe_draw_st_time - app.efe_draw_time );
			break;
		case 22:
			{
				int	s9w;
				// The phase advances every 2 ticks. Phases 0 and 2 flash white. Phases 3 to 10
				// show eight cells of all_img[39]: cell column s9w&1 and row s9w>>1 of a 256x128
				// grid, stretched over the screen. Later phases fill black.
				s9w  = (app.efe_draw_st_time - app.efe_draw_time) / 2;
				if( s9w < 3) {
					if(( s9w&1 ) == 0) {
						__setColor(app, 0xffffff);
						_fillRect(0, 0, 960, 640);
					}
				} else if(s9w < 3+8) {
					s9w -=  3;
					 SprReqSubF( shared_data.all_img[39],sx,sy,256*(s9w&1),128*(s9w>>1),256,128,0,0,(sh+2)/256.0f,(640+2)/128.0f,0,-1, 0,100,100 );
				} else {
					__setColor(app, 0x0);
					_fillRect(0, 0, 960, 640);
				}
			}
			break;
		}
    }
	// 時間経過
	bool disp_efe_ctrl( GameLib app ) {
		// Called once per tick. On the first tick, the listed kinds clear scr_flg[0x3B].
		bool re = false;
        if( app.efe_draw_time == app.efe_draw_st_time ) {
			if(app.efe_draw_flg == 2 || app.efe_draw_flg == 4 || app.efe_draw_flg == 8 || app.efe_draw_flg == 11 || app.efe_draw_flg == 13 || app.efe_draw_flg == 15 || app.efe_draw_flg == 19 ) {
				app.scr_flg[ 0x3B ] = 0;
			}
		}
		// On reaching zero, certain kinds set not_flip_cnt and scr_flg[0x3B] (3 for kind 16, 1
		// otherwise). Kind 21 sets its exact target zoom.
		app.efe_draw_time--;
		if( app.efe_draw_time == 0 ) {
			re = true;
			if( app.efe_draw_flg == 3 ||
				app.efe_draw_flg == 6 ||
				app.efe_draw_flg == 5 ||
				app.efe_draw_flg == 9 ||
				app.efe_draw_flg == 12 ||
				app.efe_draw_flg == 14 ||
				app.efe_draw_flg == 16 ||
				app.efe_draw_flg == 20 ||
				app.efe_draw_flg == 22) {
				app.not_flip_cnt = 1;
				if( app.efe_draw_flg != 16) {
					app.scr_flg[ 0x3B ] = 1;
				} else {
					app.scr_flg[ 0x3B ] = 3;
				}
			} else if( app.efe_draw_flg == 21 ) {
			  layer_zoom[ 1 ] = app.efe_draw_spd/100.0f;
			}
            // Bit 128 keeps the kind in the low bits but matches no efe_draw case, so nothing more
            // is drawn.
            app.efe_draw_flg |= 128;
            if( app.game_end_flg == 0 ) {
				// Box wait sequence: when the closing box (phase 1) ends, any pending warp runs,
				// and unless scr_hensu[6] is set, the opening box starts through efe_wait_set
				// (phase 3). When the opening box ends, the effect is cleared.
				if( app.efe_wait_pha == 1 ) {
					app.efe_wait_pha = 2;
					if( app.efe_wait_worp_x != -1 ) {
						chara_worp( app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki );
						app.efe_wait_worp_x = -1;
					}
					if( app.scr_hensu[ 0x06 ] == 0 ) efe_wait_set( app, 3 );
				} else if( app.efe_wait_pha == 3 ) {
					app.efe_wait_pha = 0;
					app.efe_draw_flg = 0;
				}
				if( app.efe_end_next_pha != 0 ) {
					app.gamPha = app.efe_end_next_pha;
					app.efe_end_next_pha = -1;
					// If the finished kind was 14, a 10-tick kind 13 follows after the phase
					// change, taking the black back out.
					if( ( app.efe_draw_flg & 127 ) == 14) {
						efe_set( app, 13, 5, 0, 0, 0 );
					}
				}
			}
		}
		return re;
	}
	//==============================
	// エフェクト終了時のパータン待ちセット処理
	void efe_wait_set( GameLib app, int pha )
	{
		// a and b are the focused character's position relative to the scroll origin plus 30. They
		// become the point the box bands close on.
		int	a, b;

		if( app.scr_hensu[ 290 ] > 0 ) {
			int	zp;
			int	en2;
			en2 = app.plyIdx;
			// With multiple scroll views, the slots from scr_hensu[290] down to 0 are searched for
			// the one holding the player. That slot's scroll and offset are used.
			for( zp = app.scr_hensu[ 290 ] ; zp >= 0 ; zp-- ) {
				if( app.scr_hensu[ 0x123 + zp ] == en2 ) break;
			}
			a = app.gchr_x[ en2 ] - app.v2_scr_x[ zp ] + 30 + app.v2_scr_ofs_x[ zp ];
			b = app.gchr_y[ en2 ] - app.v2_scr_y[ zp ] + 30 + app.v2_scr_ofs_y[ zp ];
		} else {
			a = app.gchr_x[ app.v2_scr_chr ] - app.scr_now_x + 30;
			b = app.gchr_y[ app.v2_scr_chr ] - app.scr_now_y + 30;
		}
		switch( pha ) {
		case 1:
			// Kind 12 closes the box onto (a, b) over 8 ticks; kind 11 reopens it. efe_wait_pha
			// records which one is running for disp_efe_ctrl.
			efe_set( app, 12, 4, a, b, 0 );
			app.efe_wait_pha = 1;
			break;
		case 3:
			efe_set( app, 11, 4, a, b, 0 );
			app.efe_wait_pha = 3;
			break;
		}
	}
#endregion
	//==============================
	// イベントチェック
	short chk_event( GameLib app, int place, int chk_num )
	{
		// Returns the first entry's register number whose scr_flg[230+reg] is clear and whose
		// conditions all pass, or 9999 if none does. A negative register number ends the list.
		int i, j;

		// サーチ
		short[][][] p = eve_field_map_tbl;
		short tp, max, tp2, j2, fla, tmp, reg_num;
		short ret_tp = 9999;

		max = ( short )( p[ chk_num ].Length );
		for( tp = 0 ; tp < max ; tp++ ) {
			reg_num = p[ chk_num ][ tp ][ 0 ];
			if( reg_num < 0 )
				break;
			if( app.scr_flg[ 230 + reg_num ] == 0 ) {
				fla = 0;
				if( ( p[ chk_num ][ tp ].Length ) > 1 ) {
					j2 = 1;
					for( j = ( p[ chk_num ][ tp ].Length ) ; j2 < j ; ++j2 ) {
						// Each condition word keeps its opcode in the bits under 0xfe00 and a
						// 9-bit index below. Opcodes with a bit in 0x4E00 read the next word as an
						// operand. Example: 0x0405 followed by 3 requires scr_hensu[5] == 3.
						tmp = ( short )( p[ chk_num ][ tp ][ j2 ] & 0xfe00 );
						tp2 = ( short )( p[ chk_num ][ tp ][ j2 ] & 0x01ff );
						i = 0;
						if( ( tmp & 0x4E00 ) != 0 )	{
							j2++;
							i = p[ chk_num ][ tp ][ j2 ];
						}
						// The entry fails on flag clear (0x2000), flag set (0x1000), variable
						// below (0x0200), not equal (0x0400) or above (0x0800) the operand, or an
						// item count below it (0x4000). Unknown opcodes are ignored.
						switch( tmp ) {
						case 0x2000:
							if( app.scr_flg[ tp2 ] == 0 )
								fla = 1;
							break;
						case 0x1000:
							if( app.scr_flg[ tp2 ] != 0 )
								fla = 1;
							break;
						case 0x0200:
							if( app.scr_hensu[ tp2 ] < i )
								fla = 1;
							break;
						case 0x0400:
							if( app.scr_hensu[ tp2 ] != i )
								fla = 1;
							break;
						case 0x0800:
							if( app.scr_hensu[ tp2 ] > i )
								fla = 1;
							break;
						case 0x4000:
							tmp = ( short )get_have_item_num( app, tp2, 0 );
							if( tmp < i )
								fla = 1;
							break;
						}
						if( fla != 0 )
							break;
					}
				}
				if( fla == 0 ) {
					ret_tp = reg_num;
					break;
				}
			}
		}
        return ret_tp;
	}
	//==============================
	// 装備変更の処理
	void item_soubi( GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode )
	{
		// The slot is scr_hensu[soubi_idx_tbl[mode] + chr]. 9999 means empty and is stored as -1.
		// A non-negative ini_soubi is used instead of item_no.
		int up, tp;
		int item_type = item_type_tbl[ soubi_type_tbl[ mode ] ];
		int get_num1, get_num2, bk_num, bf_num;
		short now_item;

		if( ini_soubi < 0 )
			now_item = (short)item_no;
		else
			now_item = (short)ini_soubi;
        bf_num = app.scr_hensu[ soubi_idx_tbl[ mode ] + soubi_chr ];
		if( now_item == 9999 )
			app.scr_hensu[ soubi_idx_tbl[ mode ] + soubi_chr ] = -1;
		else
			app.scr_hensu[ soubi_idx_tbl[ mode ] + soubi_chr ] = now_item;

		// 個数更新
        get_num1 = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];

		// For type 4 items, the item's column 1 (or -1 when emptying) goes to set_hurts. This
		// happens only when hp_mode is 0 and the character index is below 5.
		if( item_type == 4 )	// 防具 or 盾のとき
		{
			tp = -1;
			if( now_item != 9999 )
				tp = item_dat_tbl[ now_item ][ 1 ];
			if( hp_mode == 0 && soubi_chr < 5 )
				set_hurts( app, soubi_chr, tp );
		}

		all_stat_add( app, soubi_chr, hp_mode );

		// Inventory counts live at scr_flg[590 + item]. The old item is returned, and the new one
		// is taken only when ini_soubi is negative. Swapping 100 for 101 adds one at 690 and
		// removes one at 691.
		if( bf_num >= 0 )
			app.scr_flg[ 590 + bf_num ]++;
		if( ini_soubi < 0 && now_item != 9999 )
			app.scr_flg[ 590 + now_item ]--;
	}
	//==============================
	// 装備ステ取得処理
	int get_soubi_dat(GameLib app, int item_no )
	{
		// Items 90 to 197 index wep_str_tbl from 0, and 198 to 256 index armorDefenseTable from 0
		// (item 200 reads entry 2). Anything else yields 0.
		int re = 0;
		if( item_no >= 90 && item_no < 198 ) {
			// 武器攻撃
			re = wep_str_tbl[ item_no - 90 ];
		} else if( item_no >= 198 && item_no < 257 ) {
			// 盾or防具
			re = armorDefenseTable[ item_no - 198 ];
		}
		return re;
	}
	// スキルシステムのカーソル移動処理
	void opt_csr_ctrl( GameLib app, int dsp_max, int max )
	{
		// The cursor is made relative to selOptSta with a start of 0, moved, then both are added
		// back to the old start. Example: selOpt 7 and start 5 give [2,0]; if the move returns
		// [3,1], selOpt becomes 8 and selOptSta 6.
		int [] sys_csr = new int [2];

		sys_csr[ 0 ] = app.selOpt - app.selOptSta;
		sys_csr[ 1 ] = app.selOptSta - app.selOptSta;
		
		app.item_csr_mode = 0;

		// 実際のカーソル処理
		item_csr_move_sub( app, sys_csr, dsp_max, max, 1 );

		app.selOpt = ( sys_csr[ 0 ] + app.selOptSta );
		app.selOptSta = ( sys_csr[ 1 ] + app.selOptSta );
	}
	// アイテムシステムのカーソル移動処理
	void item_csr_ctrl( GameLib app, int dsp_max, int max, int retu )
	{
		// Absolute index and scroll start go through item_csr_move_sub and are written back. retu
		// 1 selects cursor mode 0, anything else mode 1.
		int [] item_csr = new int [2];

		item_csr[ 0 ] = app.itemIdx;
		item_csr[ 1 ] = app.itemIdxSta;

		if( retu == 1 ) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 1;
		}

		// 実際のカーソル処理
		item_csr_move_sub( app, item_csr, dsp_max, max, retu );

		app.itemIdx = item_csr[ 0 ];
		app.itemIdxSta = item_csr[ 1 ];
	}
	// アイテムシステムのカーソル移動処理2
	void item_csr_ctrl2( GameLib app, int dsp_max, int max, int retu )
	{
		// Identical to item_csr_ctrl except that retu other than 1 selects cursor mode 2.
		int [] item_csr = new int [2];

		item_csr[ 0 ] = app.itemIdx;
		item_csr[ 1 ] = app.itemIdxSta;

		if( retu == 1 ) {
			app.item_csr_mode = 0;
		} else {
			app.item_csr_mode = 2;
		}

		// 実際のカーソル処理
		item_csr_move_sub( app, item_csr, dsp_max, max, retu );

		app.itemIdx = item_csr[ 0 ];
		app.itemIdxSta = item_csr[ 1 ];		
	}
}
