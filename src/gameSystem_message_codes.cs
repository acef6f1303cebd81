/*
 * Scans a message string one character at a time. Plain characters build up a pending run of text
 * that code_string_draw draws. A '%' starts an inline code: some codes change how text is drawn
 * (color, centering, draw mode, font, position), and others change game state (flags, variables,
 * items, party, jumps, warps, scripted movement, effects, sound, top messages). The put_cnt
 * argument picks the pass: values of 65534 and up apply state changes, 65534 draws nothing, and
 * values below 65534 draw a limited number of characters with no state changes. Most
 * state-changing codes are guarded by per-message bits or flags in app, so that applying the same
 * string again does not repeat them. Numeric arguments go through str_num_get, which moves
 * app.str_num_idx forward, and pos is then set back to str_num_idx - 1 so that the loop's pos++
 * lands on the first unread character.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Splits put_flg into three parts: the low byte is the centering flag, bits 8 to 11 are the
	/// starting color, and bit 15 is kept as the "draw each run at once" switch. For example,
	/// 0x8301 gives center 1, color 3 and put_flg 32768. With put_cnt 65535 everything is drawn and
	/// state changes are applied. Returns 1 if an 'E', 'e' or 'T' code was seen, -1 if the scan
	/// reached the end of the string, and 0 if it stopped early.
	/// </summary>
	private int _code_drawString(gameSystem.GameLib app, string menustr, int start, int len, int x, int y, int put_flg, int put_cnt)
	{
		// These locals are shared by all the codes below, and each code gives them its own
		// meaning. value to value5, work and label hold whatever numbers the current code parsed,
		// so a value is only meaningful inside the case that set it.
		int pos;
		int idx;
		int count;
		int clearMask;
		char code;
		char next;
		char sub;
		int value;
		int value2;
		int value3;
		int value4;
		int value5;
		int work;
		int label;
		int counter;
		int target;
		int posX;
		int posY;
		int dir;
		// Counts only the plain characters added to the pending text, never the code characters.
		// The check at the end of each iteration compares it with put_cnt for typewriter-style
		// output.
		int charCount = 0;
		// A vertical offset added to every draw in this call. It starts at 0, and only the '@'
		// code sets it, again to 0.
		int offsetY = 0;
		// One builder is reused for every append to text. Its Length is reset to 0 after each
		// ToString so that text is never appended twice.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// A len of 0 means "no explicit limit": the SYS_KEY_BUTTON_OFF constant then becomes the
		// cap on loop iterations.
		if (len == 0)
		{
			len = SYS_KEY_BUTTON_OFF;
		}
		int result = 0;
		// startX is taken before any centering shift, so a newline returns to the uncentered x and
		// not to the shifted one.
		int startX = x;
		// Passed to every code_string_draw call. It changes only through '@', which sets 2 for the
		// selected entry, and through '%B', which sets the digit that follows.
		int drawMode = 0;
		int center = put_flg & 255;
		int color = (put_flg & 3840) >> 8;
		put_flg &= 32768;
		// The pending run that has not been drawn yet. It is flushed on a newline, on a color or
		// mode change, by the per-iteration check, and finally after the loop.
		string text = string.Empty;
		int digits = 0;
		// Only in immediate mode with centering on: x moves left by half the width that
		// get_str_width measures for the whole menustr. A string 200 wide therefore starts 100 to
		// the left of the given x.
		if (put_flg > 0 && center != 0)
		{
			x -= get_str_width(menustr) >> 1;
		}
		int length = menustr.Length;
		string src = menustr;
		pos = start;
		// count goes up once per loop iteration. A whole code together with its arguments counts
		// as one step, because the code cases move pos forward themselves.
		for (count = 0; pos < length && count < len; pos++, count++)
		{
			code = src[pos];
			switch (code)
			{
			// Before the line break, the current line's text is drawn unless this is the no-draw
			// pass. Then y moves down one font height and x returns to the uncentered start.
			case '\n':
				if (put_cnt != 65534 && text.Length > 0)
				{
					code_string_draw(app, text, x, y, color, center, drawMode);
				}
				y += app.fontHeight;
				x = startX;
				text = string.Empty;
				break;
			case '%':
				// pos now sits on the code letter. If the next character is a digit, it becomes a
				// one-digit argument by subtracting KEY_DIR_SHARP; otherwise the argument is 0.
				// The pos++ that follows leaves pos on the first character after the letter.
				code = src[++pos];
				if (src.Length > pos + 1 && src[pos + 1] >= '0' && src[pos + 1] <= '9')
				{
					value = src[pos + 1] - KEY_DIR_SHARP;
				}
				else
				{
					value = 0;
				}
				pos++;
				switch (code)
				{
				// A selectable entry. The screen position where the entry's text ends is stored in
				// uin_posi: row uin_cnt / 2, columns 0 and 1 for an even count or 2 and 3 for an
				// odd one. For example, uin_cnt 3 writes row 1, columns 2 and 3.
				case '@':
					if (put_cnt != 65534)
					{
						offsetY = 0;
						int half = (app.uin_cnt & 1) * 2;
						// The font is set before the pending text is measured, so the stored x is
						// based on the KEY_DIR_16 font.
						setFont(0, KEY_DIR_16);
						app.uin_posi[app.uin_cnt / 2][half] = (short)(get_str_width(text) + x);
						app.uin_posi[app.uin_cnt / 2][half + 1] = (short)y;
						// Only an even count, whose row equals sel_idx, switches the rest of the
						// text to draw mode 2.
						if (app.uin_cnt % 2 == 0 && app.sel_idx == app.uin_cnt / 2)
						{
							drawMode = 2;
						}
						app.uin_cnt++;
						// On a typewriter pass, the display counter is pushed to its maximum and
						// put_cnt is raised to 990, so the rest of the string is drawn almost at
						// once.
						if (put_cnt < 65535)
						{
							app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							put_cnt = 990;
						}
					}
					// '@' takes no argument, so pos steps back and the character after '@' is
					// handled as ordinary input.
					pos--;
					break;
				case '~':
					// Together with the earlier pos++ and the loop's pos++, three characters after
					// '~' are skipped without effect.
					pos += 2;
					break;
				// Flag codes. 'D' clears a flag, 'U' sets it to 1, 'F' sets it to a second number,
				// and 'f' adds the second number to the flag's current value. 'D' and 'U' read one
				// number ending at ')', and 'F' and 'f' read two numbers.
				case 'D':
				case 'F':
				case 'U':
				case 'f':
					app.str_num_idx = pos + 1;
					value2 = 0;
					if (code != 'F' && code != 'f')
					{
						value = str_num_get(app, menustr, app.str_num_idx, ")");
					}
					else
					{
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
					}
					pos = app.str_num_idx - 1;
					// Applied only on a state pass, and only if the bit at position mes_flg_cnt in
					// mes_flg_bit is still clear. Applying it sets that bit (the position masked
					// by KEY_DIR_19) and moves the counter on, so the nth flag code in the message
					// uses bit n.
					if (put_cnt >= 65534 && (app.mes_flg_bit & (1 << app.mes_flg_cnt)) == 0)
					{
						if (code == 'U')
						{
							value2 = 1;
						}
						else if (code == 'f')
						{
							value2 += app.scr_flg[value];
						}
						scr_flg_set(app, value, value2);
						// chrMakChk is raised after any flag or variable write, presumably so that
						// character state is checked again.
						app.chrMakChk = true;
						app.mes_flg_bit |= 1 << (app.mes_flg_cnt & KEY_DIR_19);
						app.mes_flg_cnt++;
					}
					break;
				// Variable codes with two numbers, an index and an amount. 'H' sets
				// scr_hensu[index] to the amount, and 'A' adds the amount to the current value.
				// Repeats are prevented by the same bit-and-counter scheme as the flag codes,
				// using mes_hen_bit and mes_hen_cnt.
				case 'A':
				case 'H':
					app.str_num_idx = pos + 1;
					value = str_num_get(app, menustr, app.str_num_idx, ",)");
					value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
					pos = app.str_num_idx - 1;
					if (put_cnt >= 65534 && (app.mes_hen_bit & (1 << app.mes_hen_cnt)) == 0)
					{
						if (code == 'A')
						{
							value2 += app.scr_hensu[value];
						}
						scr_hensu_set(app, value, value2);
						app.chrMakChk = true;
						app.mes_hen_bit |= 1 << (app.mes_hen_cnt & KEY_DIR_19);
						app.mes_hen_cnt++;
					}
					break;
				// Appends the number in code_put_work[digit] to the pending text, formatted by
				// NumKeta.
				case 'W':
					stringBuilder.Append(text);
					stringBuilder.Append(NumKeta(app, app.code_put_work[value], digits));
					text = stringBuilder.ToString();
					stringBuilder.Length = 0;
					break;
				// Arguments 0 and 1 pick string slot 0 or 1 and then center the pending text on x.
				// Arguments 2 and up subtract 2 to pick the slot and leave x alone. For example,
				// %w3 appends slot 1 with no shift.
				case 'w':
					idx = 0;
					if (value >= 2)
					{
						value -= 2;
						idx = 1;
					}
					stringBuilder.Append(text);
					stringBuilder.Append(StrKeta(app, app.code_put_work_str[value], digits));
					text = stringBuilder.ToString();
					stringBuilder.Length = 0;
					if (idx == 0)
					{
						// The shift uses the width of the whole pending text, so any text gathered
						// before this code is centered as well.
						x -= get_str_width(text) >> 1;
					}
					// When scr_hensu[318] is nonzero and an item icon was chosen by '%i' or '%I',
					// the icon is drawn 8 pixels left of x. The text color then becomes the item
					// color, and x moves right by half the icon's width.
					if (app.scr_hensu[318] != 0 && put_cnt != 65534 && app.item_col_idx2 != -1)
					{
						draw_ptn_sub(app, app.item_col_idx2, x - 8, y + offsetY, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 0);
						color = app.item_col_idx;
						x += get_ptn_width(app, app.item_col_idx2) / 2;
					}
					break;
				// Color change. Text gathered so far is drawn first in the old color, so only the
				// text that follows takes the new color.
				case 'C':
					if (put_cnt != 65534 && put_flg == 0 && text.Length > 0)
					{
						// A pending centered line started by '%G' ends here. x becomes 480 minus
						// half of cur_msg_len, then centering is turned off and the length counter
						// is reset.
						if (center != 0)
						{
							x = 480 - app.cur_msg_len / 2;
							if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
							{
								x = 480 - app.cur_msg_len / 2;
							}
							app.cur_msg_len = 0;
							center = 0;
						}
						code_string_draw(app, text, x, y + offsetY, color, center, drawMode);
						x += get_str_width(text);
						text = string.Empty;
					}
					else if (center != 0)
					{
						center = 0;
						x = 480 - app.cur_msg_len / 2;
						if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
						{
							x = 480 - app.cur_msg_len / 2;
						}
						app.cur_msg_len = 0;
					}
					// Argument 7 means "item color". When scr_hensu[318] is 0 and an icon is set,
					// the icon is drawn at 75 percent scale, and x moves by 75 percent of its
					// width minus 6. For example, an icon 40 wide gives 30 - 6 = 24.
					if (value == 7)
					{
						if (app.scr_hensu[318] == 0 && put_cnt != 65534 && app.item_col_idx2 != -1)
						{
							draw_ptn_sub(app, app.item_col_idx2, x - 8, y + offsetY, 75, 75, 0);
							x += get_ptn_width(app, app.item_col_idx2) * 75 / 100 - 6;
						}
						color = app.item_col_idx;
					}
					else
					{
						color = value;
					}
					// From here on, the end-of-iteration check draws every character as soon as it
					// is added.
					put_flg = 32768;
					break;
				// Starts centered output. Immediate drawing is turned off and text gathers until a
				// '%C' works out the centered x. The first time this happens on the current
				// scr_msg_line, the line is marked as drawn. If it is also the first such line,
				// the counter maximum is set to 100 and the joystick trigger and count are
				// cleared.
				case 'G':
					x = 480;
					if (app.scr_msg_disp_up_flg == 0 && app.scr_msg_wait == 2)
					{
						x = 480;
					}
					put_flg = 0;
					center = 1;
					app.cur_center_flg = 1;
					if (app.scr_msg_draw_flg[app.scr_msg_line] == 0)
					{
						app.scr_msg_draw_flg[app.scr_msg_line] = 1;
						if (app.scr_msg_draw_flg_cnt == 0)
						{
							app.scr_msg_draw_flg_cnt_max = 100;
							app.joyTrg = 0L;
							app.joyCnt = 0L;
						}
						app.scr_msg_draw_flg_cnt++;
					}
					// On a typewriter pass, the display counter jumps to its maximum, so the
					// centered line is not revealed one character at a time.
					if (put_cnt < 65534)
					{
						app.scr_msg_put_cnt = app.scr_msg_cnt_max;
					}
					break;
				// Flushes the pending text, then uses the digit as the draw mode for the text that
				// follows, drawn immediately.
				case 'B':
					if (put_cnt != 65534 && put_flg == 0 && text.Length > 0)
					{
						code_string_draw(app, text, x, y + offsetY, color, center, drawMode);
						x += get_str_width(text);
						text = string.Empty;
					}
					drawMode = value;
					put_flg = 32768;
					break;
				// Adds a signed amount to scr_hensu[255], once per message through mes_medal_flg.
				// A positive amount is doubled while item 429 is held, and the result is clamped
				// to 0 to 9999. For example, 9800 + 300 doubled gives 10400, which is clamped to
				// 9999.
				case 'K':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_medal_flg == 0)
						{
							if (value > 0 && get_have_item_num(app, 429, 1) > 0)
							{
								value *= 2;
							}
							app.scr_hensu[255] += (short)value;
							if (app.scr_hensu[255] >= 9999)
							{
								app.scr_hensu[255] = 9999;
							}
							else if (app.scr_hensu[255] < 0)
							{
								app.scr_hensu[255] = 0;
							}
							// A negative amount also adds its magnitude to the sint total at 1008,
							// which is capped at 999999999.
							if (value < 0)
							{
								sint_add(app, app.scr_hensu, 1008, value * -1);
								if (sint_get(app, app.scr_hensu, 1008) > 999999999)
								{
									sint_set(app, app.scr_hensu, 1008, 999999999);
								}
							}
							app.mes_medal_flg = 1;
						}
					}
					break;
				// Bust image code with three fixed-width digits: a slot digit and a two-digit
				// image number. For example, "%h512" has slot digit 5. Digits above 3 set
				// tere_type and subtract 4, giving slot 1 and image 12.
				case 'h':
					if (put_cnt >= 65534)
					{
						app.face_type = 0;
						app.mouth_type = 0;
						app.tere_type = 0;
						value = int.Parse(menustr.Substring(pos, 1));
						value2 = int.Parse(menustr.Substring(pos + 1, 2));
						if (value > 3)
						{
							app.tere_type = 1;
							value -= 4;
						}
						// Slot 3, or an image different from the slot's last one, goes through
						// bup_set. Otherwise bits 0x201 are added to cptDrw instead of loading the
						// image again.
						if (value == 3 || app.bupOldNum[value] != value2)
						{
							bup_set(app, value2, value);
						}
						else
						{
							app.cptDrw |= 0x201;
						}
					}
					// pos sits on the first digit, so +2 and the loop's pos++ step past all three
					// digits, even on passes that draw.
					pos += 2;
					break;
				// Like '%h', but four more digits follow: two for face_type and two for
				// mouth_type, seven digits in all. That is why pos moves by 6.
				case 'l':
					if (put_cnt >= 65534)
					{
						app.face_type = 0;
						app.mouth_type = 0;
						app.tere_type = 0;
						value = int.Parse(menustr.Substring(pos, 1));
						value2 = int.Parse(menustr.Substring(pos + 1, 2));
						app.face_type = (sbyte)int.Parse(menustr.Substring(pos + 3, 2));
						app.mouth_type = (sbyte)int.Parse(menustr.Substring(pos + 5, 2));
						if (value > 3)
						{
							app.tere_type = 1;
							value -= 4;
						}
						if (value == 3 || app.bupOldNum[value] != value2)
						{
							bup_set(app, value2, value);
						}
						else
						{
							app.cptDrw |= 0x201;
						}
					}
					pos += 6;
					break;
				// Effect code. Any 'E' makes the method return 1. While no effect is running, it
				// starts one with five numbers, written either as "(a,b,c,d,e)" or as nine
				// fixed-width digits split 1+2+2+2+2.
				case 'E':
					result = 1;
					next = src[pos];
					if (app.efe_draw_flg == 0)
					{
						if (next == '(')
						{
							app.str_num_idx = pos + 1;
							// The first number is read into value2 and the second into value, so
							// efe_set receives them in the order they were written.
							value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value = str_num_get(app, menustr, app.str_num_idx, ",)");
							value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value4 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value5 = str_num_get(app, menustr, app.str_num_idx, ",)");
							pos = app.str_num_idx - 1;
							if (put_cnt >= 65534)
							{
								efe_set(app, value2, value, value3, value4, value5);
							}
						}
						else
						{
							if (put_cnt >= 65534)
							{
								value = int.Parse(menustr.Substring(pos, 1));
								efe_set(app, value, int.Parse(menustr.Substring(pos + 1, 2)), int.Parse(menustr.Substring(pos + 3, 2)), int.Parse(menustr.Substring(pos + 5, 2)), int.Parse(menustr.Substring(pos + 7, 2)));
							}
							pos += 8;
						}
						if (put_cnt >= 65534)
						{
							// After the effect starts, a next-background value of 99 becomes 0,
							// and 9 is replaced with the value stored in scr_hensu[1090].
							if (app.efe_draw_next_bg == 99)
							{
								app.efe_draw_next_bg = 0;
							}
							else if (app.efe_draw_next_bg == 9)
							{
								app.efe_draw_next_bg = app.scr_hensu[1090];
							}
						}
					}
					else
					{
						// While an effect is active, each state pass runs disp_efe_ctrl until bit
						// 0x80 of efe_draw_flg is set. If the effect finishes while a key wait is
						// pending, the wait becomes 2. The arguments are then skipped without
						// being read.
						if (put_cnt >= 65534 && (app.efe_draw_flg & 0x80) == 0)
						{
							disp_efe_ctrl(app);
							if ((app.efe_draw_flg & 0x80) != 0 && app.efe_draw_key_wait != 0)
							{
								app.efe_draw_key_wait = 2;
							}
						}
						if (next == '(')
						{
							app.str_num_idx = pos + 1;
							str_num_get(app, menustr, app.str_num_idx, ")");
							pos = app.str_num_idx - 1;
						}
						else
						{
							pos += 8;
						}
					}
					break;
				// Sound code with a one-digit kind and a two-digit number. Kind 0 goes through the
				// BGM request flag and any other kind through the sound request flag, so each kind
				// is requested at most once while its flag stays set.
				case 'M':
					if (put_cnt >= 65534)
					{
						value = int.Parse(menustr.Substring(pos, 1));
						value2 = int.Parse(menustr.Substring(pos + 1, 2));
						if (value == 0)
						{
							if (app.scr_bgm_req_flg == 0)
							{
								scr_snd_req(app, value, value2);
								app.scr_bgm_req_flg = 1;
							}
						}
						else if (app.scr_snd_req_flg == 0)
						{
							scr_snd_req(app, value, value2);
							app.scr_snd_req_flg = 1;
						}
					}
					pos += 2;
					break;
				// Two-digit name window code, applied only when it differs from the current one.
				// 99 clears the active bust with -1, codes below 10 make that slot the active one,
				// and other codes use KEY_DIR_1.
				case 'N':
					if (put_cnt >= 65534)
					{
						value = int.Parse(menustr.Substring(pos, 2));
						if (app.name_win_cod != value)
						{
							app.name_win_cod = (sbyte)value;
							if (app.name_win_cod != 99)
							{
								app.name_win_idx = app.name_win_cod;
								if (app.name_win_cod < 10)
								{
									app.bup_active_num = app.name_win_cod;
								}
								else
								{
									app.bup_active_num = KEY_DIR_1;
								}
							}
							else
							{
								app.bup_active_num = -1;
							}
						}
					}
					pos++;
					break;
				// Item gain code. "(kind,index[,count])" resolves to item_base_tbl[kind] + index,
				// and the count defaults to 1 when ')' follows the second number. It also chooses
				// the icon and the color 10 + kind that '%w' and '%C' use. The two-digit form
				// passes an item number directly and leaves item_chk_cnt unchanged.
				case 'i':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value2 = 1;
						if (app.str_end_cod != ')')
						{
							value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						}
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.item_set_flg & (1 << app.item_set_cnt)) == 0)
						{
							app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[value3] + value);
							app.item_col_idx = 10 + value3;
							app.item_chk_cnt = value2;
							// The outcome of item_chk is stored in scr_flg[1] as a signed byte, so
							// later conditions in the script can test it.
							app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[value3] + value, 1);
							app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_19));
							app.item_set_cnt++;
						}
					}
					else
					{
						if (put_cnt >= 65534 && (app.item_set_flg & (1 << app.item_set_cnt)) == 0)
						{
							value = int.Parse(menustr.Substring(pos, 2));
							app.scr_flg[1] = (sbyte)item_chk(app, value, 1);
							app.item_set_flg |= (1 << (app.item_set_cnt & KEY_DIR_19));
							app.item_set_cnt++;
						}
						pos++;
					}
					break;
				// Mirrors '%i', but passes 0 to item_chk instead of 1 and tracks repeats with
				// item_clr_flg and item_clr_cnt.
				case 'I':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value2 = 1;
						if (app.str_end_cod != ')')
						{
							value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						}
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)
						{
							app.item_col_idx2 = item_icon_ptn_get(app, item_base_tbl[value3] + value);
							app.item_col_idx = 10 + value3;
							app.item_chk_cnt = value2;
							app.scr_flg[1] = (sbyte)item_chk(app, item_base_tbl[value3] + value, 0);
							app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_19));
							app.item_clr_cnt++;
						}
					}
					else
					{
						if (put_cnt >= 65534)
						{
							value = int.Parse(menustr.Substring(pos, 2));
							if ((app.item_clr_flg & (1 << app.item_clr_cnt)) == 0)
							{
								app.scr_flg[1] = (sbyte)item_chk(app, value, 0);
								app.item_clr_flg |= (1 << (app.item_clr_cnt & KEY_DIR_19));
								app.item_clr_cnt++;
							}
						}
						pos++;
					}
					break;
				// Conditional jump. While value2 is 0, tests are read, and any failed test sets
				// value to 1. A ':' switches to reading jump targets, which are stored at
				// msg_if_jmp_cnt. A target with index 0 is used when every test passed, and the
				// target at index 1 when a test failed.
				case 'j':
					app.str_num_idx = pos + 1;
					app.str_end_cod = '\0';
					value2 = (value = (work = (label = 0)));
					// Runs only on a state pass with no choice pending (msg_if_jyoken is -1).
					// Otherwise the whole argument list up to ')' is skipped.
					if (put_cnt >= 65534 && app.msg_if_jyoken == -1)
					{
						app.msg_if_jmp_cnt = 0;
						while (app.str_end_cod != ')')
						{
							if (value2 == 0)
							{
								// msg_cmd_get reads one command name and its numbers into
								// msg_cmd_str, msg_num and msg_num_cnt, stopping at '&', ':', ','
								// or ')'. Tests joined by '&' must all pass, because each failure
								// only ever sets value to 1.
								msg_cmd_get(app, menustr, app.str_num_idx, "&:,)");
								if (app.msg_num_cnt > 0)
								{
									// Flag tests: FON and FOF check bit 0 of the flag, while FEQ,
									// FDE and FSE fail when the flag is not equal to, is below, or
									// is above the number.
									if (app.msg_cmd_str == "FON")
									{
										if ((app.scr_flg[app.msg_num[0]] & 1) == 0)
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "FOF")
									{
										if ((app.scr_flg[app.msg_num[0]] & 1) != 0)
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "FEQ")
									{
										if (app.scr_flg[app.msg_num[0]] != app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "FDE")
									{
										if (app.scr_flg[app.msg_num[0]] < app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "FSE")
									{
										if (app.scr_flg[app.msg_num[0]] > app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "HEQ")
									{
										// Variable tests call hen_calc_chk on the variable first.
										// HEQ and HNE compare the value returned by
										// hensu_chk_data_get, while HDE and HSE compare scr_hensu
										// directly.
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) != app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "HNE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if (hensu_chk_data_get(app, app.msg_num[0], app.msg_num[1]) == app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "HDE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if (app.scr_hensu[app.msg_num[0]] < app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "HSE")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if (app.scr_hensu[app.msg_num[0]] > app.msg_num[1])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "HBIT")
									{
										hen_calc_chk(app, app.msg_num[0]);
										if (sint_bit_get(app, app.scr_hensu, app.msg_num[0], app.msg_num[1], app.msg_num[2] + 1) == 0)
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "IEQ")
									{
										// The item count flag index depends on the resolved item
										// number n = item_base_tbl[kind] + index. If n is below
										// 379, the index is 590 + n; otherwise it is 530 + n -
										// 379. For example, n 10 reads scr_flg[600] and n 380
										// reads scr_flg[531]. Only the low byte is compared.
										idx = app.msg_num[0];
										if (item_base_tbl[idx] + app.msg_num[1] < 379)
										{
											work = 590 + item_base_tbl[idx] + app.msg_num[1];
										}
										else
										{
											work = 530 + item_base_tbl[idx] + app.msg_num[1] - 379;
										}
										if ((app.scr_flg[work] & 0xFF) != app.msg_num[2])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "IDE")
									{
										idx = app.msg_num[0];
										if (item_base_tbl[idx] + app.msg_num[1] < 379)
										{
											work = 590 + item_base_tbl[idx] + app.msg_num[1];
										}
										else
										{
											work = 530 + item_base_tbl[idx] + app.msg_num[1] - 379;
										}
										if ((app.scr_flg[work] & 0xFF) < app.msg_num[2])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "ISE")
									{
										idx = app.msg_num[0];
										if (item_base_tbl[idx] + app.msg_num[1] < 379)
										{
											work = 590 + item_base_tbl[idx] + app.msg_num[1];
										}
										else
										{
											work = 530 + item_base_tbl[idx] + app.msg_num[1] - 379;
										}
										if ((app.scr_flg[work] & 0xFF) > app.msg_num[2])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "GEQ")
									{
										// The G tests compare the sint value at scr_hensu index
										// 308 with a single number.
										if (sint_get(app, app.scr_hensu, 308) != app.msg_num[0])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "GDE")
									{
										if (sint_get(app, app.scr_hensu, 308) < app.msg_num[0])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "GSE")
									{
										if (sint_get(app, app.scr_hensu, 308) > app.msg_num[0])
										{
											value = 1;
										}
									}
									else if (app.msg_cmd_str == "SKLCHK" && sint_bit_get(app, app.scr_hensu, 626 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1) == 0)
									{
										value = 1;
									}
									if (app.str_end_cod == ':')
									{
										value2 = 1;
									}
								}
							}
							else
							{
								// A quote at the start of a target records flag 1 for that entry.
								// If ',' follows the first number, the target is
								// map,x,y,facing,label; otherwise only the label is given, on the
								// current map scr_hensu[299], with x, y and facing set to -1.
								app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 0;
								if (menustr[app.str_num_idx] == '\'')
								{
									app.msg_if_jmp_lavel_adr[app.msg_if_jmp_cnt] = 1;
								}
								work = app.scr_hensu[299];
								label = str_num_get(app, menustr, app.str_num_idx, "#:,)");
								value5 = (value4 = (value3 = -1));
								if (app.str_end_cod == ',')
								{
									work = label;
									value5 = str_num_get(app, menustr, app.str_num_idx, ",)");
									value4 = str_num_get(app, menustr, app.str_num_idx, ",)");
									value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
									label = str_num_get(app, menustr, app.str_num_idx, "#:,)");
								}
								app.msg_if_jmp_map[app.msg_if_jmp_cnt] = work;
								app.msg_if_jmp_lavel[app.msg_if_jmp_cnt] = label;
								app.msg_if_jmp_x[app.msg_if_jmp_cnt] = value5;
								app.msg_if_jmp_y[app.msg_if_jmp_cnt] = value4;
								app.msg_if_jmp_muki[app.msg_if_jmp_cnt] = value3;
								app.msg_if_jmp_cnt++;
								// A '#' ends one alternative. If its tests passed and its first
								// label is nonzero, the rest of the list up to ')' is skipped and
								// one target is kept. Otherwise all state is reset so the next
								// alternative is evaluated from scratch.
								if (app.str_end_cod == '#')
								{
									if (value == 0)
									{
										if (app.msg_if_jmp_lavel[value] != 0)
										{
											str_num_get(app, menustr, app.str_num_idx, ")");
											app.msg_if_jmp_cnt = 1;
										}
										else
										{
											value2 = (value = (work = (label = 0)));
											app.msg_if_jmp_cnt = 0;
										}
									}
									else
									{
										value2 = (value = (work = (label = 0)));
										app.msg_if_jmp_cnt = 0;
									}
								}
							}
						}
						// value is 0 or 1 and picks which stored target is used. A nonzero label
						// there becomes the pending choice in msg_if_jyoken. A zero label discards
						// all targets.
						if (value < app.msg_if_jmp_cnt)
						{
							if (app.msg_if_jmp_lavel[value] != 0)
							{
								app.msg_if_jyoken = value;
							}
							else
							{
								app.msg_if_jmp_cnt = 0;
							}
						}
					}
					else
					{
						str_num_get(app, menustr, app.str_num_idx, ")");
					}
					pos = app.str_num_idx - 1;
					break;
				// Jump code. 'J' stores flag 1, 'R' stores 2, and a quoted first argument stores
				// 3. The arguments are a label, or map,x,y,facing,label, with the map defaulting
				// to scr_hensu[299] and x, y and facing to -1. It is applied only while
				// msg_jmp_flg is still 0.
				case 'J':
				case 'R':
					next = src[pos];
					if (next == '(')
					{
						int quoted = 0;
						app.str_num_idx = pos + 1;
						value2 = app.scr_hensu[299];
						if (menustr[app.str_num_idx] == '\'')
						{
							quoted = 1;
						}
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value5 = (value4 = (value3 = -1));
						if (app.str_end_cod == ',')
						{
							value2 = value;
							value5 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value4 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
							value = str_num_get(app, menustr, app.str_num_idx, ",)");
						}
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.msg_jmp_flg == 0)
						{
							if (quoted != 0)
							{
								app.msg_jmp_flg = 3;
							}
							else if (code == 'R')
							{
								app.msg_jmp_flg = 2;
							}
							else
							{
								app.msg_jmp_flg = 1;
							}
							app.msg_jmp_lavel = value;
							app.msg_jmp_map = value2;
							app.msg_jmp_x = value5;
							app.msg_jmp_y = value4;
							app.msg_jmp_muki = value3;
						}
					}
					break;
				// A command list separated by commas. Each item is read by msg_cmd_get. Items are
				// skipped on passes that draw and when an item carries no numbers, so every
				// command here needs at least one number.
				case 'c':
					app.str_num_idx = pos + 1;
					app.str_end_cod = '\0';
					while (app.str_end_cod != ')')
					{
						msg_cmd_get(app, menustr, app.str_num_idx, ",)");
						if (put_cnt < 65534 || app.msg_num_cnt <= 0)
						{
							continue;
						}
						if (app.msg_cmd_str == "YAD")
						{
							// Runs once through scr_yad_flg. The six party slots are at
							// scr_hensu[269 to 274], and -1 marks an empty slot. With one number,
							// every member is refreshed. Otherwise only members listed in
							// msg_num[1] onwards are refreshed: their sint at 394 + 2 * member is
							// set from chr_para_get, and 426 + member is set to the sum of three
							// related entries.
							if (app.scr_yad_flg == 0)
							{
								if (app.msg_num_cnt == 1)
								{
									for (counter = 0; counter < 6; counter++)
									{
										idx = app.scr_hensu[269 + counter];
										if (idx >= 0)
										{
											sint_set(app, app.scr_hensu, 394 + idx * 2, chr_para_get(app, idx, 8));
											app.scr_hensu[426 + idx] = (short)(app.scr_hensu[434 + idx] + app.scr_hensu[578 + idx] + app.scr_hensu[762 + idx]);
											app.scr_hensu[856 + idx] &= (sbyte)(clearMask = 16384);
										}
									}
								}
								else
								{
									for (work = 1; work < app.msg_num_cnt; work++)
									{
										for (counter = 0; counter < 6; counter++)
										{
											idx = app.scr_hensu[269 + counter];
											if (idx >= 0 && idx == app.msg_num[work])
											{
												sint_set(app, app.scr_hensu, 394 + idx * 2, chr_para_get(app, idx, 8));
												app.scr_hensu[426 + idx] = (short)(app.scr_hensu[434 + idx] + app.scr_hensu[578 + idx] + app.scr_hensu[762 + idx]);
												app.scr_hensu[856 + idx] &= (sbyte)(clearMask = 16384);
											}
										}
									}
								}
								app.scr_yad_flg = 1;
							}
						}
						else if (app.msg_cmd_str == "COF")
						{
							// Removes a member: the slots after it shift left and the last slot
							// becomes -1. For example, [2,5,1,-1,-1,-1] minus 5 gives
							// [2,1,-1,-1,-1,-1]. Nothing happens if the member is not in the
							// party.
							for (counter = 0; counter < 6; counter++)
							{
								if (app.scr_hensu[269 + counter] == app.msg_num[0])
								{
									break;
								}
							}
							if (counter < 6)
							{
								for (idx = counter; idx < 5; idx++)
								{
									app.scr_hensu[269 + idx] = app.scr_hensu[269 + idx + 1];
								}
								app.scr_hensu[269 + idx] = -1;
								idx = 0;
								// Counts the members left whose sint at 394 + 2 * member is 0 or
								// less. If that holds for every remaining member, the first
								// member's value is set to 1.
								for (counter = 0; counter < 5; counter++)
								{
									if (app.scr_hensu[269 + counter] < 0)
									{
										break;
									}
									if (sint_get(app, app.scr_hensu, 394 + app.scr_hensu[269 + counter] * 2) <= 0)
									{
										idx++;
									}
								}
								if (counter == idx)
								{
									sint_set(app, app.scr_hensu, 394 + app.scr_hensu[269] * 2, 1);
								}
							}
						}
						else if (app.msg_cmd_str == "CON")
						{
							// Adds a member. The search stops at the first empty slot. Finding the
							// member already present, or finding all six slots full, forces
							// counter to 6, so nothing is added.
							for (counter = 0; counter < 6; counter++)
							{
								if (app.scr_hensu[269 + counter] == app.msg_num[0])
								{
									counter = 6;
									break;
								}
								if (app.scr_hensu[269 + counter] < 0)
								{
									break;
								}
							}
							if (counter < 6)
							{
								int[] itemSlotBase = new int[3] { 530, 538, 546 };
								party_narabi_slide(app);
								app.scr_hensu[269 + counter] = (short)app.msg_num[0];
								// For each of the member's three equipment entries (530, 538 and
								// 546 plus the member), if more than 99 of that item are held,
								// item_chk is called with 0 for it.
								for (counter = 0; counter < 3; counter++)
								{
									if (app.scr_hensu[itemSlotBase[counter] + app.msg_num[0]] >= 0 && get_have_item_num(app, app.scr_hensu[itemSlotBase[counter] + app.msg_num[0]], 0) > 99)
									{
										item_chk(app, app.scr_hensu[itemSlotBase[counter] + app.msg_num[0]], 0);
									}
								}
								app.scr_hensu[554 + app.msg_num[0]] = 8;
								// With five or more members, the value at scr_hensu[1000] is
								// recomputed by now_pos_jinkei_chg.
								if (player_num_get(app) >= 5)
								{
									app.scr_hensu[1000] = (short)now_pos_jinkei_chg(app);
								}
							}
						}
						else if (app.msg_cmd_str == "PSAV")
						{
							// Argument 0 saves the six party slots, each member's entry at 554 +
							// member, and scr_hensu[1000] into flag storage and scr_hensu[1073].
							// Argument 1 restores them. The flags are signed bytes, so values
							// outside -128 to 127 do not survive the round trip.
							if (app.msg_num[0] == 0)
							{
								for (counter = 0; counter < 6; counter++)
								{
									app.scr_flg[KEY_DIR_29 + counter] = (sbyte)app.scr_hensu[269 + counter];
									if (app.scr_hensu[269 + counter] >= 0)
									{
										app.scr_flg[KEY_DIR_ASTER + counter] = (sbyte)app.scr_hensu[554 + app.scr_hensu[269 + counter]];
									}
								}
								app.scr_hensu[1073] = app.scr_hensu[1000];
							}
							else if (app.msg_num[0] == 1)
							{
								for (counter = 0; counter < 6; counter++)
								{
									app.scr_hensu[269 + counter] = app.scr_flg[KEY_DIR_29 + counter];
									if (app.scr_hensu[269 + counter] >= 0)
									{
										app.scr_hensu[554 + app.scr_hensu[269 + counter]] = app.scr_flg[KEY_DIR_ASTER + counter];
									}
								}
								app.scr_hensu[1000] = app.scr_hensu[1073];
							}
						}
						else if (app.msg_cmd_str == "CSET")
						{
							// Member numbers below 8 choose the image directly; anything else uses
							// the first party slot.
							if (app.msg_num[0] < 8)
							{
								app.image_ptn[1] = get_ply_ptn(app, app.msg_num[0]);
							}
							else
							{
								app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
							}
						}
						else if (app.msg_cmd_str == "VLOCK")
						{
							// Acts only when the current lock flag differs from the requested
							// value. Turning the lock on copies the scroll position into the view
							// and view-target positions, and any other change turns it off.
							if (app.scr_flg[KEY_DIR_1] != (sbyte)app.msg_num[0])
							{
								if (app.scr_flg[KEY_DIR_1] == 0)
								{
									app.scr_flg[KEY_DIR_1] = 1;
									app.view_x = (app.view_object_x = app.scr_x);
									app.view_y = (app.view_object_y = app.scr_y);
								}
								else
								{
									app.scr_flg[KEY_DIR_1] = 0;
								}
							}
						}
						else if (app.msg_cmd_str == "VCHAR")
						{
							// Points view target msg_num[1] (default 0) at character msg_num[0].
							// It clamps the map stop and the scroll base to that character, stores
							// the resulting scroll values for the view, and sets the view's scroll
							// limits. Nothing changes if the view already follows that character.
							target = 0;
							if (app.msg_num_cnt >= 2)
							{
								target = app.msg_num[1];
							}
							if (app.scr_hensu[291 + target] != (short)app.msg_num[0])
							{
								work = app.msg_num[0];
								map_stop_set(app, app.gchr_x[work], app.gchr_y[work]);
								scroll_base_pos_get(app, app.gchr_x[work], app.gchr_y[work]);
								app.v2_scr_x[target] = app.scr_x;
								app.v2_scr_y[target] = app.scr_y;
								app.v2_mini_scr_x[target] = app.mini_scr_x;
								app.v2_mini_scr_y[target] = app.mini_scr_y;
								app.scr_hensu[291 + target] = (short)work;
								v2_scr_stop_set(app, target, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
							}
						}
						else if (app.msg_cmd_str == "LSET")
						{
							// Level code for member msg_num[0], whose level is at 770 + member.
							// Mode 0 takes the highest level among the member and the party plus
							// msg_num[2], capped at 998, and applies only if that is above the
							// member's level. For example, own level 10, party maximum 15 and +2
							// give 17.
							if (app.msg_num[0] < 8)
							{
								int level = app.msg_num[2];
								if (app.msg_num[1] == 0)
								{
									int maxLevel = app.scr_hensu[770 + app.msg_num[0]];
									for (counter = 0; counter < 6; counter++)
									{
										if (app.scr_hensu[269 + counter] >= 0 && maxLevel < app.scr_hensu[770 + app.scr_hensu[269 + counter]])
										{
											maxLevel = app.scr_hensu[770 + app.scr_hensu[269 + counter]];
										}
									}
									if (maxLevel > app.scr_hensu[770 + app.msg_num[0]])
									{
										maxLevel += level;
										if (maxLevel <= app.scr_hensu[770 + app.msg_num[0]])
										{
											maxLevel = -1;
										}
										else if (maxLevel >= 998)
										{
											maxLevel = 998;
										}
										level = maxLevel;
									}
									else
									{
										level = -1;
									}
								}
								else
								{
									// Mode 1 copies member msg_num[2]'s level. Any other mode uses
									// msg_num[2] - 1. In both cases a result below the current
									// level is turned into -1 and ignored.
									switch (app.msg_num[1])
									{
									case 1:
										level = app.scr_hensu[770 + level];
										if (level < app.scr_hensu[770 + app.msg_num[0]])
										{
											level = -1;
										}
										break;
									default:
										level--;
										if (level < app.scr_hensu[770 + app.msg_num[0]])
										{
											level = -1;
										}
										break;
									}
								}
								// Only a non-negative result is written, after which lvup_dat_set
								// is called with mode 2.
								if (level >= 0)
								{
									app.scr_hensu[770 + app.msg_num[0]] = (short)level;
									lvup_dat_set(app, app.msg_num[0], 2);
								}
							}
						}
						else if (app.msg_cmd_str == "YDPLT")
						{
							app.yad_plate_flg = (sbyte)app.msg_num[0];
						}
						else if (app.msg_cmd_str == "MWIN")
						{
							if (app.scr_msg_disp_up_flg != app.msg_num[0])
							{
								app.scr_msg_disp_up_flg = (sbyte)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "MBIT")
						{
							// Sets bit msg_num[0] in the 3-wide bit field starting at
							// scr_hensu[312].
							sint_bit_set(app, app.scr_hensu, 312, 3, 0 + app.msg_num[0], 1);
						}
						else if (app.msg_cmd_str == "CLRSAV")
						{
							// Runs once through mes_clear_save_flg. All 2000 flags and 2000
							// variables are copied into mem_flg and mem_hensu, and only that copy
							// is then changed.
							if (app.mes_clear_save_flg == 0)
							{
								for (counter = 0; counter < 2000; counter++)
								{
									app.mem_flg[counter] = app.scr_flg[counter];
								}
								for (counter = 0; counter < 2000; counter++)
								{
									app.mem_hensu[counter] = app.scr_hensu[counter];
								}
								// For the first five characters in the copy, the sint at 394 is
								// rebuilt as the sum of the sints at 410, 562 and 746, and 426 as
								// the sum of 434, 578 and 762. A fixed set of entries is then
								// given constant values.
								for (counter = 0; counter < 5; counter++)
								{
									sint_set(app, app.mem_hensu, 394 + counter * 2, sint_get(app, app.mem_hensu, 410 + counter * 2) + sint_get(app, app.mem_hensu, 562 + counter * 2) + sint_get(app, app.mem_hensu, 746 + counter * 2));
									app.mem_hensu[426 + counter] = (short)(app.mem_hensu[434 + counter] + app.mem_hensu[578 + counter] + app.mem_hensu[762 + counter]);
									app.mem_hensu[856 + counter] &= (sbyte)(clearMask = 16384);
								}
								app.mem_hensu[3] = 0;
								app.mem_hensu[0] = 0;
								app.mem_hensu[2] = 0;
								app.mem_flg[KEY_DIR_24] = 0;
								app.mem_hensu[10] = 200;
								app.mem_hensu[11] = 200;
								app.mem_hensu[7] = 1;
								app.mem_hensu[294] = 10440;
								app.mem_hensu[295] = 6300;
								app.mem_hensu[1110] = 1;
								app.mem_hensu[90] = 1;
								app.mes_clear_save_flg = 1;
							}
						}
						else if (app.msg_cmd_str == "SKLSET")
						{
							// The bit is set only when it is still clear. The field layout matches
							// the one the SKLCHK test reads.
							if (sint_bit_get(app, app.scr_hensu, 626 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1) == 0)
							{
								sint_bit_set(app, app.scr_hensu, 626 + app.msg_num[0] * KEY_DIR_3, KEY_DIR_3, app.msg_num[1] + 1, 1);
							}
						}
						else if (app.msg_cmd_str == "EQU_SET")
						{
							// Equips item msg_num[2] for character msg_num[0] (which must be below
							// 8). Kinds 1, 2 and 3 use slots 0 to 2. Kind 8 uses slot 3 and
							// resolves its item number with kind 3's base. Other kinds do nothing.
							target = app.msg_num[0];
							if (target < 8)
							{
								int itemNo = app.msg_num[2];
								int kind = app.msg_num[1];
								int slot = -1;
								if (kind == 1)
								{
									slot = 0;
								}
								else if (kind == 2)
								{
									slot = 1;
								}
								else if (kind == 3)
								{
									slot = 2;
								}
								else if (kind == 8)
								{
									slot = 3;
									kind = 3;
								}
								if (slot != -1)
								{
									// 9999 is passed straight to item_soubi as the second argument
									// with -1 as the item, while any other number is resolved
									// through item_base_tbl and passed as the fifth argument.
									if (itemNo != 9999)
									{
										itemNo = item_base_tbl[kind] + app.msg_num[2];
										item_soubi(app, slot, -1, target, itemNo, 0);
									}
									else
									{
										item_soubi(app, slot, itemNo, target, -1, 0);
									}
								}
							}
						}
						else if (app.msg_cmd_str == "MSG_UP")
						{
							app.scr_msg_up_flg = 1;
						}
						else if (app.msg_cmd_str == "JIN_GET")
						{
							if (sint_bit_get(app, app.scr_hensu, 1001, 2, app.msg_num[0] + 1) == 0)
							{
								sint_bit_set(app, app.scr_hensu, 1001, 2, app.msg_num[0] + 1, 1);
							}
						}
						else if (app.msg_cmd_str == "HALF")
						{
							// Updates when the mode differs or, for a nonzero mode, when the sint
							// at 262 differs from msg_num[1]. The stored value is written only
							// while the mode is nonzero.
							if (app.scr_flg[KEY_DIR_MAX] != app.msg_num[0] || (app.msg_num[0] >= 1 && sint_cmp(app, app.scr_hensu, 262, app.msg_num[1]) != 0))
							{
								app.scr_flg[KEY_DIR_MAX] = (sbyte)app.msg_num[0];
								if (app.scr_flg[KEY_DIR_MAX] != 0)
								{
									sint_set(app, app.scr_hensu, 262, app.msg_num[1]);
								}
							}
						}
						else if (app.msg_cmd_str == "WIN_PUT")
						{
							if (app.scr_msg_win_put_flg != app.msg_num[0])
							{
								app.scr_msg_win_put_flg = (sbyte)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "SH_MSG")
						{
							// Turning shop messages on sets not_flip_cnt to 2. While they stay on,
							// every pass pushes the display counter to its maximum, so the whole
							// text appears at once.
							if (app.scr_msg_shop_msg_flg != (sbyte)app.msg_num[0])
							{
								app.scr_msg_shop_msg_flg = (sbyte)app.msg_num[0];
								if (app.scr_msg_shop_msg_flg != 0)
								{
									app.not_flip_cnt = 2;
								}
							}
							if (app.scr_msg_shop_msg_flg != 0)
							{
								app.scr_msg_put_cnt = app.scr_msg_cnt_max;
							}
						}
						else if (app.msg_cmd_str == "ENC_LOK")
						{
							if (app.scr_hensu[1088] != app.msg_num[0])
							{
								app.scr_hensu[1088] = (short)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "TRE_LOK")
						{
							if (app.scr_hensu[1089] != app.msg_num[0])
							{
								app.scr_hensu[1089] = (short)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "ESCNUM")
						{
							if (app.scr_hensu[268] != app.msg_num[0])
							{
								app.scr_hensu[268] = (short)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "SLWAIT")
						{
							// Arms a scripted event of the next battle in a free slot, once per
							// message: at the count-th turn start of a battle slot (99 any), a
							// message number (btl_wait_jyoken_chk). msg_num holds three numbers.
							int w = 0;
							while (w < 4 && app.scr_btl_wait_label[w] != app.msg_num[2]) w++;
							for (int j = 0; w == 4 && j < 4; j++)
							{
								if (app.scr_btl_wait_label[j] < 0)
								{
									btl_wait_jyoken_typ[j] = 1;
									app.scr_btl_wait_chr[j] = (short)app.msg_num[0];
									app.scr_btl_wait[j] = (short)app.msg_num[1];
									app.scr_btl_wait_dat[j] = 0;
									app.scr_btl_wait_label[j] = app.msg_num[2];
									app.scr_btl_wait_idx = (short)j;
									break;
								}
							}
						}
						else if (app.msg_cmd_str == "B_OFF")
						{
							if (app.scr_flg[KEY_DIR_25] != 0)
							{
								app.scr_flg[KEY_DIR_25] = 0;
								app.scr_flg[65] = 1;
								app.scr_hensu[95] = app.gchr_x[app.plyIdx];
								app.scr_hensu[96] = app.gchr_y[app.plyIdx];
								app.scr_flg[KEY_DIR_19] = 2;
								app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
								app.chrMakChk = true;
							}
						}
						else if (app.msg_cmd_str == "FUKI")
						{
							// Once per message through the mes_fuki bit scheme. Only character
							// numbers below 115 are written, but the bit and counter move on for
							// any number.
							if ((app.mes_fuki_bit & (1 << app.mes_fuki_cnt)) == 0)
							{
								work = app.msg_num[0];
								if (work < 115)
								{
									app.gchr_fuk[work] = (sbyte)app.msg_num[1];
									app.gchr_fuk_mode[work] = (sbyte)app.msg_num[2];
									app.gchr_fuk_move_cnt[work] = KEY_DIR_0;
								}
								app.mes_fuki_bit |= (1 << (app.mes_fuki_cnt & KEY_DIR_19));
								app.mes_fuki_cnt++;
							}
						}
						else if (app.msg_cmd_str == "MCKL")
						{
							// Stops a character's scripted movement if it has one. The after-event
							// marker is cleared if it points at this character, the target
							// position snaps to the current position, and any raised height is
							// reset to the character's base z.
							if (app.move_chr_cnt > 0 && move_chr_chk(app, app.msg_num[0]) != -1)
							{
								if (app.move_aft_eve == app.msg_num[0])
								{
									app.move_aft_eve = -1;
								}
								move_chr_kill(app, app.msg_num[0]);
								if (app.gchr_object_x[app.msg_num[0]] != app.gchr_x[app.msg_num[0]])
								{
									app.gchr_object_x[app.msg_num[0]] = app.gchr_x[app.msg_num[0]];
								}
								if (app.gchr_object_y[app.msg_num[0]] != app.gchr_y[app.msg_num[0]])
								{
									app.gchr_object_y[app.msg_num[0]] = app.gchr_y[app.msg_num[0]];
								}
								if (app.gchr_old_z[app.msg_num[0]] != 0)
								{
									app.gchr_old_z[app.msg_num[0]] = 0;
									app.gchr_z[app.msg_num[0]] = 0;
									app.gchr_object_z[app.msg_num[0]] = app.gchr_make_z[app.msg_num[0]];
								}
							}
						}
						else if (app.msg_cmd_str == "MYCS")
						{
							if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) == -1)
							{
								mov_yuka_ctrl_chr_set(app, app.msg_num[0]);
							}
						}
						else if (app.msg_cmd_str == "MYCC")
						{
							if (mov_yuka_ctrl_idx_get(app, app.msg_num[0]) != -1)
							{
								ReleaseMoveFloorSlot(app, app.msg_num[0]);
							}
						}
						else if (app.msg_cmd_str == "MSG_F_POS")
						{
							// A position above 240 only sets the cancel flag; otherwise the flag
							// is cleared and the x position is stored.
							if (app.msg_num[0] > 240)
							{
								app.scr_msg_fuki_cancel_flg = 1;
							}
							else
							{
								app.scr_msg_fuki_cancel_flg = 0;
								app.scr_msg_fuki_pos_x = (short)app.msg_num[0];
							}
						}
						else if (app.msg_cmd_str == "PTRST")
						{
							// Copies the animation counter of character msg_num[1] to character
							// msg_num[0], so the two animate in step.
							app.gchr_ptn_cnt[app.msg_num[0]] = app.gchr_ptn_cnt[app.msg_num[1]];
						}
						else if (app.msg_cmd_str == "ICH")
						{
							int chrNo = app.msg_num[0];
							int imageNo = app.msg_num[1];
							if (app.gchr_image_num[chrNo] != imageNo)
							{
								app.gchr_image_num[chrNo] = (sbyte)imageNo;
							}
						}
						else if (app.msg_cmd_str == "KP_ADD")
						{
							// Adds points once per message through mes_kakin_point_flg, capped at
							// 99999, and saves the whole kakin_hensu array with
							// data_idx_save_short at once.
							if (app.mes_kakin_point_flg == 0)
							{
								sint_add(app, app.kakin_hensu, 0, app.msg_num[0]);
								if (sint_get(app, app.kakin_hensu, 0) >= 99999)
								{
									sint_set(app, app.kakin_hensu, 0, 99999);
								}
								data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
								app.mes_kakin_point_flg = 1;
							}
						}
						else if (app.msg_cmd_str == "DEST_SET")
						{
							// Each listed number is a bit position in the 64-bit mask from
							// get_map_next_dest. DEST_SET calls set_map_next_dest with 0 only for
							// bits that are clear, and DEST_CLR calls it with 1 only for bits that
							// are set.
							long dest = get_map_next_dest(app);
							for (counter = 0; counter < app.msg_num_cnt; counter++)
							{
								if ((dest & (1L << app.msg_num[counter])) == 0L)
								{
									set_map_next_dest(app, app.msg_num[counter], 0);
								}
							}
						}
						else if (app.msg_cmd_str == "DEST_CLR")
						{
							long dest = get_map_next_dest(app);
							for (counter = 0; counter < app.msg_num_cnt; counter++)
							{
								if ((dest & (1L << app.msg_num[counter])) != 0L)
								{
									set_map_next_dest(app, app.msg_num[counter], 1);
								}
							}
						}
						else
						{
							// Any unmatched name other than M_END is ignored, as is M_END when no
							// mission is active (scr_hensu[98] below 0).
							if (!(app.msg_cmd_str == "M_END") || app.scr_hensu[98] < 0)
							{
								continue;
							}
							if (app.msg_num[0] == 0)
							{
								// Column 0 of the reward table is -1 for an amount reward: column
								// 1 is added to scr_hensu[255], doubled while item 429 is held. If
								// the total would pass 9999, nothing is paid and scr_hensu[89]
								// becomes 99, leaving the mission active.
								if (mission_housyuu_tbl[app.scr_hensu[98], 0] == -1)
								{
									int reward = mission_housyuu_tbl[app.scr_hensu[98], 1];
									if (get_have_item_num(app, 429, 1) > 0)
									{
										reward *= 2;
									}
									if (app.scr_hensu[255] + reward > 9999)
									{
										app.scr_hensu[89] = 99;
									}
									else
									{
										app.scr_hensu[255] += (short)reward;
										if (app.scr_hensu[255] > 9999)
										{
											app.scr_hensu[255] = 9999;
										}
										app.code_put_work[0] = reward;
										app.scr_hensu[89] = 0;
									}
								}
								else if (mission_housyuu_tbl[app.scr_hensu[98], 0] >= 0)
								{
									app.scr_hensu[89] = 1;
									if (mission_housyuu_tbl[app.scr_hensu[98], 1] > 1)
									{
										app.scr_hensu[89] = 2;
									}
									if (japan)
									{
										app.code_put_work_str[0] = item_nam_tbl[mission_housyuu_tbl[app.scr_hensu[98], 0]];
									}
									else
									{
										app.code_put_work_str[0] = e_item_nam_tbl[mission_housyuu_tbl[app.scr_hensu[98], 0]];
									}
									app.code_put_work[0] = mission_housyuu_tbl[app.scr_hensu[98], 1];
									if (get_have_item_num(app, mission_housyuu_tbl[app.scr_hensu[98], 0], 0) + mission_housyuu_tbl[app.scr_hensu[98], 1] > 99)
									{
										app.scr_hensu[89] = 99;
									}
									else
									{
										app.item_chk_cnt = mission_housyuu_tbl[app.scr_hensu[98], 1];
										item_chk(app, mission_housyuu_tbl[app.scr_hensu[98], 0], 1);
									}
								}
								// On payout the mission's state flag becomes 3, its clear count
								// goes up (capped at 9999), and the active mission is cleared.
								// While scr_hensu[85] is below 3, it goes up once (85 + 1) * 6
								// missions are in state 2 or 3. For example, at 1, twelve are
								// needed.
								if (app.scr_hensu[89] != 99)
								{
									app.scr_flg[991 + app.scr_hensu[98]] = 3;
									if (app.scr_hensu[1022 + app.scr_hensu[98]] < 9999)
									{
										app.scr_hensu[1022 + app.scr_hensu[98]]++;
									}
									app.scr_hensu[98] = -1;
									app.scr_hensu[99] = 0;
									if (app.scr_hensu[85] < 3)
									{
										idx = 0;
										for (counter = 0; counter < KEY_DIR_8; counter++)
										{
											if (app.scr_flg[991 + counter] == 2 || app.scr_flg[991 + counter] == 3)
											{
												idx++;
											}
										}
										if (idx >= (app.scr_hensu[85] + 1) * 6)
										{
											app.scr_hensu[85]++;
										}
									}
								}
							}
							else
							{
								// A nonzero argument cancels the mission instead: its state
								// becomes 3 if it has been cleared before and 0 otherwise.
								if (app.scr_hensu[1022 + app.scr_hensu[98]] > 0)
								{
									app.scr_flg[991 + app.scr_hensu[98]] = 3;
								}
								else
								{
									app.scr_flg[991 + app.scr_hensu[98]] = 0;
								}
								app.scr_hensu[98] = -1;
								app.scr_hensu[99] = 0;
							}
						}
					}
					pos = app.str_num_idx - 1;
					break;
				// Two-digit vibration time, started once per message through mes_vib_flg. pos++
				// and the loop step skip both digits.
				case 'V':
					if (put_cnt >= 65534)
					{
						value = int.Parse(menustr.Substring(pos, 2));
						if (app.mes_vib_flg == 0)
						{
							vib_time_set(app, value);
							app.mes_vib_flg = 1;
						}
					}
					pos++;
					break;
				// A one-digit view mode, with optional parenthesized view numbers right after the
				// digit. Mode 0 shows two views side by side. The view width is the screen width
				// in 60-pixel cells, rounded up, then halved and rounded up: 960 gives 16 cells
				// and 8 per view.
				case 'X':
				{
					value = int.Parse(menustr.Substring(pos, 1));
					next = src[pos + 1];
					switch (value)
					{
					case 0:
					{
						int[] views = new int[2];
						views[0] = 0;
						views[1] = 1;
						if (next == '(')
						{
							app.str_num_idx = pos + 2;
							views[0] = str_num_get(app, menustr, app.str_num_idx, ",)");
							views[1] = str_num_get(app, menustr, app.str_num_idx, ",)");
							pos = app.str_num_idx - 1;
						}
						// The views are set up again only if the split state or one of the chosen
						// views differs, and the map is then flagged for redraw.
						if (app.scr_hensu[290] == 0 || app.scr_hensu[291] != views[0] || app.scr_hensu[292] != views[1])
						{
							v2_scr_cnt_set(app, 1);
							v2_scr_data_set(app, 0, views[0], 0, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							v2_scr_data_set(app, 1, views[1], 140, 0, ((short)((screen_width + 59) / 60) + 1) / 2, (short)((screen_height + 59) / 60));
							char_view_change(app, views[0]);
							char_view_change(app, views[1]);
							app.scr_flg[KEY_DIR_1] = 0;
							app.map_rewrite_flg = 1;
						}
						break;
					}
					default:
					{
						int viewNo = 0;
						if (next == '(')
						{
							app.str_num_idx = pos + 2;
							viewNo = str_num_get(app, menustr, app.str_num_idx, ",)");
							pos = app.str_num_idx - 1;
						}
						// Any nonzero mode shows one full-width view, rebuilt only if the split
						// flag is set or the view number differs.
						if (app.scr_hensu[290] != 0 || app.scr_hensu[291] != viewNo)
						{
							v2_scr_cnt_set(app, 0);
							v2_scr_data_set(app, 0, viewNo, 0, 0, (short)((screen_width + 59) / 60), (short)((screen_height + 59) / 60));
							char_view_change(app, viewNo);
							app.map_rewrite_flg = 1;
						}
						break;
					}
					}
					break;
				}
				// Battle effect lock code, which also makes the method return 1. A -1 second or
				// third argument is replaced by scr_hensu[265] or [266]. First argument 9999 kills
				// the effect held in lock slot value5 - 1 and clears the back shake; otherwise a
				// positive value5 stores the current battle effect in that slot.
				case 'e':
					result = 1;
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value4 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value5 = str_num_get(app, menustr, app.str_num_idx, ",)");
						pos = app.str_num_idx - 1;
						if (value == -1)
						{
							value = app.scr_hensu[265];
						}
						if (value3 == -1)
						{
							value3 = app.scr_hensu[266];
						}
						if (put_cnt >= 65534 && (app.tefe_set_flg & (1 << app.tefe_set_cnt)) == 0)
						{
							if (value2 == 9999)
							{
								if (app.tefe_lock_tbl[value5 - 1] >= 0)
								{
									efe_kill(app.tefe_lock_tbl[value5 - 1]);
									shared_data.back_shake = 0;
									app.tefe_lock_tbl[value5 - 1] = -1;
									app.tefe_lock_cnt--;
								}
							}
							else if (value5 > 0)
							{
								app.tefe_lock_tbl[value5 - 1] = app.battle_efe_idx;
								app.tefe_lock_cnt++;
							}
							app.tefe_set_flg |= (1 << (app.tefe_set_cnt & KEY_DIR_19));
							app.tefe_set_cnt++;
						}
					}
					break;
				// Warp code. Defaults are map 207 and the player's current cell and facing. Inside
				// the parentheses, "0x..." sets the map through str_num_get starting at the '0', X
				// and Y set cells, and R, U, L and D set facing 0 to 3. The result is applied once
				// per message through mes_worp_flg.
				case 't':
					app.str_num_idx = pos + 1;
					target = 207;
					posX = app.gchr_x[app.plyIdx] / 60;
					posY = app.gchr_y[app.plyIdx] / 60;
					dir = app.gchr_muki[app.plyIdx];
					app.str_end_cod = '\0';
					while (app.str_end_cod != ')')
					{
						app.str_end_cod = src[app.str_num_idx];
						app.str_num_idx++;
						switch (app.str_end_cod)
						{
						case '0':
							next = src[app.str_num_idx];
							value = str_num_get(app, menustr, app.str_num_idx - 1, ",)");
							if (next == 'x')
							{
								target = value;
							}
							break;
						case 'X':
							posX = str_num_get(app, menustr, app.str_num_idx, ",)");
							break;
						case 'Y':
							posY = str_num_get(app, menustr, app.str_num_idx, ",)");
							break;
						case 'R':
							// A facing letter takes no number, so the character after it (',' or
							// ')') is consumed here as the terminator.
							dir = 0;
							app.str_end_cod = src[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'U':
							dir = 1;
							app.str_end_cod = src[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'L':
							dir = 2;
							app.str_end_cod = src[app.str_num_idx];
							app.str_num_idx++;
							break;
						case 'D':
							dir = 3;
							app.str_end_cod = src[app.str_num_idx];
							app.str_num_idx++;
							break;
						}
					}
					pos = app.str_num_idx - 1;
					if (put_cnt >= 65534 && app.mes_worp_flg == 0)
					{
						// Cell coordinates are turned into positions at 60 per cell. For example,
						// cell 7 becomes 420.
						app.worpPosX = posX * 60;
						app.worpPosY = posY * 60;
						app.worpMuki = (sbyte)dir;
						app.worpMap = target;
						app.worpFlg = 2;
						app.mes_worp_flg = 1;
						// With the escape flag at 1, the destination is taken from map_escape_tbl
						// indexed by scr_hensu[260] instead. A first column of 9999 points to a
						// run of extra entries (start in column 1, length in column 2), searched
						// for the one whose index + 1 equals scr_hensu[268]. If none matches, the
						// player stays in place on map scr_hensu[299].
						if (app.scr_flg[KEY_DIR_ANA_ALL4] == 1)
						{
							if (map_escape_tbl[app.scr_hensu[260]][0] == 9999)
							{
								idx = map_escape_tbl[app.scr_hensu[260]][1];
								for (counter = 0; counter < map_escape_tbl[app.scr_hensu[260]][2]; counter++)
								{
									if (map_escape_ex_idx_tbl[idx + counter] + 1 == app.scr_hensu[268])
									{
										break;
									}
								}
								if (counter < map_escape_tbl[app.scr_hensu[260]][2])
								{
									app.worpMap = map_escape_ex_tbl[idx + counter][0] << 2;
									app.worpPosX = map_escape_ex_tbl[idx + counter][1] * 60;
									app.worpPosY = map_escape_ex_tbl[idx + counter][2] * 60;
									// A non-negative fourth column replaces scr_hensu[260]. When
									// that value is at most KEY_DIR_1 and world_map_chk accepts
									// it, it is also stored in scr_hensu[1114].
									if (map_escape_ex_tbl[idx + counter][3] >= 0)
									{
										app.scr_hensu[260] = map_escape_ex_tbl[idx + counter][3];
										if (app.scr_hensu[260] <= KEY_DIR_1 && world_map_chk(app.scr_hensu[260]) != 0)
										{
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								}
								else
								{
									app.worpPosX = app.gchr_x[app.plyIdx];
									app.worpPosY = app.gchr_y[app.plyIdx];
									app.worpMuki = app.gchr_muki[app.plyIdx];
									app.worpMap = app.scr_hensu[299] << 2;
								}
							}
							else
							{
								app.worpMap = map_escape_tbl[app.scr_hensu[260]][0] << 2;
								app.worpPosX = map_escape_tbl[app.scr_hensu[260]][1] * 60;
								app.worpPosY = map_escape_tbl[app.scr_hensu[260]][2] * 60;
								if (map_escape_tbl[app.scr_hensu[260]][3] >= 0)
								{
									app.scr_hensu[260] = map_escape_tbl[app.scr_hensu[260]][3];
									if (app.scr_hensu[260] <= KEY_DIR_1 && world_map_chk(app.scr_hensu[260]) != 0)
									{
										app.scr_hensu[1114] = app.scr_hensu[260];
									}
								}
							}
							app.scr_flg[KEY_DIR_ANA_ALL4] = 2;
						}
						else if (app.scr_flg[62] != 0)
						{
							app.worpPosX = app.scr_hensu[265];
							app.worpPosY = app.scr_hensu[266];
							app.worpMuki = (sbyte)app.scr_hensu[267];
							app.scr_flg[KEY_DIR_ANA_ALL4] = 3;
						}
						if (app.scr_hensu[275] != 9999)
						{
							flg_eve_sys_set(app, app.scr_hensu[275]);
						}
					}
					break;
				// Scripted movement. A target number comes before '(', followed by one or more
				// steps joined as "(...)+(...)". Steps are built in the wk_move work arrays and
				// copied into the movement slot for the target on a state pass.
				case 'm':
				{
					int btlIdx = 0;
					int[] paraCnt = new int[2];
					int afterEve = 0;
					int followPlayer = 0;
					int cmdCnt = 0;
					app.str_num_idx = pos;
					int loopFlag = 0;
					int actFlag = 0;
					int step = 0;
					target = str_num_get(app, menustr, app.str_num_idx, "(");
					bool parsing = true;
					while (parsing)
					{
						if (step == 0)
						{
							// Targets 210 to 223 are battle characters, with 210 to 219 mapped
							// through the battle order. Targets 200 and 201 move the camera, which
							// also resets the view to the first view's scroll position. Any other
							// target starts at that character's position and base speed.
							if (target >= 210 && target <= 223)
							{
								if (target < 220)
								{
									btlIdx = btl_narabi_idx_get(app, target - 210);
								}
								else
								{
									btlIdx = target - 220;
								}
								app.wk_move_pos_x[step] = app.btl_chr_cen_x[btlIdx];
								app.wk_move_pos_y[step] = app.btl_chr_cen_y[btlIdx];
								app.wk_move_spd[step] = 8;
							}
							else if (target == 200 || target == 201)
							{
								app.view_x = (app.view_object_x = (app.wk_move_pos_x[step] = (short)app.v2_scr_x[0]));
								app.view_y = (app.view_object_y = (app.wk_move_pos_y[step] = (short)app.v2_scr_y[0]));
								app.wk_move_spd[step] = KEY_DIR_3;
							}
							else
							{
								app.wk_move_pos_x[step] = app.gchr_x[target];
								app.wk_move_pos_y[step] = app.gchr_y[target];
								app.wk_move_spd[step] = app.gchr_bas_spd[target];
							}
						}
						else
						{
							// Each later step starts from the previous step's position and speed,
							// so unlisted coordinates carry over.
							app.wk_move_pos_x[step] = app.wk_move_pos_x[step - 1];
							app.wk_move_pos_y[step] = app.wk_move_pos_y[step - 1];
							app.wk_move_spd[step] = app.wk_move_spd[step - 1];
						}
						app.wk_move_muki[step] = 127;
						app.wk_move_ang[step] = 0;
						app.wk_move_wait[step] = 0;
						app.wk_move_jmp[step] = 0;
						app.wk_move_flg_set[step] = (app.wk_move_flg_clr[step] = 0);
						app.wk_move_pyon_cnt[step] = 0;
						app.wk_move_pyon_rot[step] = 0;
						app.wk_move_pyon_rot_frame[step] = 0;
						app.wk_move_draw_ofx[step] = 0;
						app.wk_move_draw_ofy[step] = 0;
						app.wk_move_ang_cnt[step] = 0;
						app.wk_move_pru_cnt[step] = 0;
						app.wk_move_efe_para[step][0] = 0;
						app.wk_move_snd_para[step][0] = 99;
						app.wk_move_alpha[step] = -1;
						app.wk_move_alpha_time[step] = 0;
						app.wk_move_blend_add[step] = -1;
						app.wk_move_blend_add_cnt[step] = 0;
						app.wk_move_blend_add_time[step] = 0;
						for (int k = 0; k < 1; k++)
						{
							app.wk_move_fset_para[step][k][0] = -1;
							app.wk_move_hset_para[step][k][0] = -1;
						}
						for (int k = 0; k < 2; k++)
						{
							paraCnt[k] = 0;
						}
						for (int k = 0; k < 1; k++)
						{
							app.wk_move_cmd_para[step][k][0] = 0;
						}
						cmdCnt = 0;
						app.wk_move_ptn_num[step] = -1;
						// Set by "PC" in the previous step. It adds one extra step with position
						// 0,0 and the jump flag set. str_end_cod is still ')' here, so that step
						// reads no tokens.
						if (followPlayer != 0)
						{
							followPlayer = 0;
							app.wk_move_pos_x[step] = 0;
							app.wk_move_pos_y[step] = 0;
							app.wk_move_jmp[step] = 1;
						}
						else
						{
							app.str_end_cod = '\0';
						}
						while (app.str_end_cod != ')')
						{
							next = src[app.str_num_idx];
							app.str_num_idx++;
							switch (next)
							{
							case 'V':
								next = src[app.str_num_idx];
								app.str_num_idx++;
								// V moves relative to the scroll view edge in the given direction,
								// by a whole number of 60-pixel cells plus str_num_dec * 60 /
								// str_num_car. For example, 2 with dec 5 and car 10 gives 120 +
								// 30.
								value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
								switch (next)
								{
								case 'R':
									app.wk_move_pos_x[step] = (short)(app.scr_x + app.scr_put_dot_size_x);
									app.wk_move_pos_x[step] += (short)(value2 * 60);
									app.wk_move_pos_x[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
									break;
								case 'U':
									app.wk_move_pos_y[step] = (short)(app.scr_y - 60);
									app.wk_move_pos_y[step] -= (short)(value2 * 60);
									app.wk_move_pos_y[step] -= (short)(app.str_num_dec * 60 / app.str_num_car);
									break;
								case 'L':
									app.wk_move_pos_x[step] = (short)(app.scr_x - 60);
									app.wk_move_pos_x[step] -= (short)(value2 * 60);
									app.wk_move_pos_x[step] -= (short)(app.str_num_dec * 60 / app.str_num_car);
									break;
								case 'D':
									app.wk_move_pos_y[step] = (short)(app.scr_y + app.scr_put_dot_size_y);
									app.wk_move_pos_y[step] += (short)(value2 * 60);
									app.wk_move_pos_y[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
									break;
								}
								break;
							case 'G':
								next = src[app.str_num_idx];
								app.str_num_idx++;
								switch (next)
								{
								case 'R':
									app.wk_move_ang[step] = 1;
									break;
								case 'U':
									app.wk_move_ang[step] = 0;
									break;
								case 'L':
									app.wk_move_ang[step] = 3;
									break;
								case 'D':
									app.wk_move_ang[step] = 2;
									break;
								}
								// A number after the G direction is the turn count; otherwise the
								// following terminator is consumed.
								if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
								{
									app.wk_move_ang_cnt[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
								}
								else
								{
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'X':
								posX = str_num_get(app, menustr, app.str_num_idx, ",)");
								// For battle targets, X and Y are raw positions. For others they
								// are cells scaled by 60 plus the fractional part. 255 means the
								// battle character's centre or the player's position.
								if (target >= 210 && target <= 223)
								{
									if (posX != 255)
									{
										app.wk_move_pos_x[step] = (short)posX;
									}
									else
									{
										app.wk_move_pos_x[step] = app.btl_chr_cen_x[btlIdx];
									}
								}
								else if (posX != 255)
								{
									app.wk_move_pos_x[step] = (short)(posX * 60);
									app.wk_move_pos_x[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_pos_x[step] = app.gchr_x[app.plyIdx];
								}
								break;
							case 'Y':
								posY = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (target >= 210 && target <= 223)
								{
									if (posY != 255)
									{
										app.wk_move_pos_y[step] = (short)posY;
									}
									else
									{
										app.wk_move_pos_y[step] = app.btl_chr_cen_y[btlIdx];
									}
								}
								else if (posY != 255)
								{
									app.wk_move_pos_y[step] = (short)(posY * 60);
									app.wk_move_pos_y[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_pos_y[step] = app.gchr_y[app.plyIdx];
								}
								break;
							case 'S':
								app.wk_move_spd[step] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							case 'W':
								app.wk_move_wait[step] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							case 'R':
								// With a number, the position moves in that direction after
								// view_in_hosei_get adjusts it. A bare letter only sets the facing
								// and consumes the terminator. U, L and D below follow the same
								// pattern.
								if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
								{
									app.wk_move_pos_x[step] += view_in_hosei_get(app, app.wk_move_pos_x[step], 0);
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_x[step] += (short)(posX * 60);
									app.wk_move_pos_x[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[step] = 0;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'U':
								if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
								{
									app.wk_move_pos_y[step] -= view_in_hosei_get(app, app.wk_move_pos_y[step], 1);
									posY = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_y[step] -= (short)(posY * 60);
									app.wk_move_pos_y[step] -= (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[step] = 1;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'L':
								if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
								{
									app.wk_move_pos_x[step] -= view_in_hosei_get(app, app.wk_move_pos_x[step], 2);
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_x[step] -= (short)(posX * 60);
									app.wk_move_pos_x[step] -= (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[step] = 2;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'D':
								if (src[app.str_num_idx] != ',' && src[app.str_num_idx] != ')')
								{
									app.wk_move_pos_y[step] += view_in_hosei_get(app, app.wk_move_pos_y[step], 3);
									posY = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_pos_y[step] += (short)(posY * 60);
									app.wk_move_pos_y[step] += (short)(app.str_num_dec * 60 / app.str_num_car);
								}
								else
								{
									app.wk_move_muki[step] = 3;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
								}
								break;
							case 'F':
								// F jumps to the position and facing stored at scr_hensu[1111],
								// [1112] and [316]. Like J, it sets quick_save_flg to 2.
								app.wk_move_pos_x[step] = app.scr_hensu[1111];
								app.wk_move_pos_y[step] = app.scr_hensu[1112];
								app.wk_move_muki[step] = (sbyte)app.scr_hensu[316];
								app.wk_move_jmp[step] = 1;
								app.str_end_cod = src[app.str_num_idx];
								app.str_num_idx++;
								app.quick_save_flg = 2;
								break;
							case 'J':
								app.wk_move_jmp[step] = 1;
								app.str_end_cod = src[app.str_num_idx];
								app.str_num_idx++;
								app.quick_save_flg = 2;
								break;
							case 'T':
								// T, Q, C and H set the flag bits for this step when the number is
								// 1, and clear them for any other number.
								posX = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (posX == 1)
								{
									app.wk_move_flg_set[step] |= SYS_KEY_BUTTON_ON;
								}
								else
								{
									app.wk_move_flg_clr[step] |= SYS_KEY_BUTTON_ON;
								}
								break;
							case 'P':
								sub = src[app.str_num_idx];
								switch (sub)
								{
								case 'T':
									app.str_num_idx++;
									app.wk_move_ptn_num[step] = (short)str_num_get(app, menustr, app.str_num_idx, ",)");
									break;
								case 'C':
									followPlayer = 1;
									app.wk_move_pos_x[step] = app.gchr_x[app.plyIdx];
									app.wk_move_pos_y[step] = app.gchr_y[app.plyIdx];
									app.str_num_idx++;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
									break;
								case 'O':
									app.wk_move_pos_x[step] = app.gchr_x[app.plyIdx];
									app.wk_move_pos_y[step] = app.gchr_y[app.plyIdx];
									app.wk_move_jmp[step] = 1;
									app.str_num_idx++;
									app.str_end_cod = src[app.str_num_idx];
									app.str_num_idx++;
									break;
								case 'R':
									app.str_num_idx++;
									app.wk_move_pru_cnt[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
									break;
								// A P followed by anything other than T, C, O or R is read as a
								// number for wk_move_pyon_cnt.
								default:
									app.wk_move_pyon_cnt[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
									break;
								}
								break;
							case 'K':
								app.wk_move_pyon_rot[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							case 'k':
								app.wk_move_pyon_rot_frame[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							case 'Q':
								posX = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (posX == 1)
								{
									app.wk_move_flg_set[step] |= USER_KEY_BUTTON_MAX;
								}
								else
								{
									app.wk_move_flg_clr[step] |= USER_KEY_BUTTON_MAX;
								}
								break;
							case 'C':
								posX = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (posX == 1)
								{
									app.wk_move_flg_set[step] |= KEY_DIR_20;
								}
								else
								{
									app.wk_move_flg_clr[step] |= KEY_DIR_20;
								}
								break;
							case 'A':
								sub = src[app.str_num_idx];
								switch (sub)
								{
								case 'L':
									app.str_num_idx++;
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									// Alpha and additive blend levels are clamped to 0 to 100.
									// Their time and count values are only kept from going below
									// 0.
									if (posX > 100)
									{
										posX = 100;
									}
									else if (posX < 0)
									{
										posX = 0;
									}
									app.wk_move_alpha[step] = (sbyte)posX;
									break;
								case 'S':
									app.str_num_idx++;
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									if (posX < 0)
									{
										posX = 0;
									}
									app.wk_move_alpha_time[step] = (sbyte)posX;
									break;
								case 'A':
									app.str_num_idx++;
									sub = src[app.str_num_idx];
									switch (sub)
									{
									case 'N':
										app.str_num_idx++;
										posX = str_num_get(app, menustr, app.str_num_idx, ",)");
										if (posX > 100)
										{
											posX = 100;
										}
										else if (posX < 0)
										{
											posX = 0;
										}
										app.wk_move_blend_add[step] = (sbyte)posX;
										break;
									case 'C':
										app.str_num_idx++;
										posX = str_num_get(app, menustr, app.str_num_idx, ",)");
										if (posX < 0)
										{
											posX = 0;
										}
										app.wk_move_blend_add_cnt[step] = (sbyte)posX;
										break;
									case 'S':
										app.str_num_idx++;
										posX = str_num_get(app, menustr, app.str_num_idx, ",)");
										if (posX < 0)
										{
											posX = 0;
										}
										app.wk_move_blend_add_time[step] = (sbyte)posX;
										break;
									}
									break;
								}
								break;
							case 'H':
								posX = str_num_get(app, menustr, app.str_num_idx, ",)");
								if (posX == 1)
								{
									app.wk_move_flg_set[step] |= 0x40000000;
								}
								else
								{
									app.wk_move_flg_clr[step] |= 0x40000000;
								}
								break;
							case '*':
								next = src[app.str_num_idx];
								app.str_num_idx++;
								switch (next)
								{
								case 'E':
									scr_eve_move_para_set(app, menustr, src, next, step, 0, 5);
									break;
								case 'M':
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									// The sound number is split into two bytes: number / 100 and
									// number % 100. For example, 1205 gives 12 and 5.
									app.wk_move_snd_para[step][0] = (sbyte)(posX / 100 & 255);
									app.wk_move_snd_para[step][1] = (sbyte)(posX % 100 & 255);
									break;
								case 'D':
								case 'U':
									scr_eve_move_para_set(app, menustr, src, next, step, paraCnt[0], 1);
									paraCnt[0]++;
									break;
								case 'F':
									scr_eve_move_para_set(app, menustr, src, next, step, paraCnt[0], 2);
									paraCnt[0]++;
									break;
								case 'H':
									scr_eve_move_para_set(app, menustr, src, next, step, paraCnt[1], 2);
									paraCnt[1]++;
									break;
								case 'V':
									posX = str_num_get(app, menustr, app.str_num_idx, ",)");
									app.wk_move_cmd_para[step][cmdCnt][0] = (short)next;
									app.wk_move_cmd_para[step][cmdCnt][1] = (short)posX;
									cmdCnt++;
									break;
								}
								break;
							case 'O':
								app.wk_move_draw_ofx[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							case 'o':
								app.wk_move_draw_ofy[step] = (sbyte)str_num_get(app, menustr, app.str_num_idx, ",)");
								break;
							}
						}
						// A regular character whose step changes its position but has speed 0 gets
						// speed KEY_DIR_3, so the step can finish.
						if (target < 115 && (app.wk_move_pos_x[step] != app.gchr_x[target] || app.wk_move_pos_y[step] != app.gchr_y[target]) && app.wk_move_spd[step] == 0)
						{
							app.wk_move_spd[step] = KEY_DIR_3;
						}
						step++;
						bool scanning = true;
						// After a step's ')': "+(" opens another step, "+E" and "+A" set the
						// action flag ("+E" also marks the after-event), and "+L" marks looping.
						// Each of these tags is four characters long. Any other character ends the
						// script.
						while (scanning)
						{
							if (followPlayer != 0)
							{
								scanning = false;
							}
							else if (app.str_num_idx >= length)
							{
								parsing = (scanning = false);
							}
							else
							{
								next = src[app.str_num_idx];
								if (next == '+')
								{
									next = src[app.str_num_idx + 1];
									switch (next)
									{
									case '(':
										app.str_num_idx += 2;
										scanning = false;
										break;
									case 'E':
										afterEve = 1;
										app.str_num_idx += 4;
										actFlag = 1;
										break;
									case 'A':
										app.str_num_idx += 4;
										actFlag = 1;
										break;
									case 'L':
										app.str_num_idx += 4;
										loopFlag = 1;
										break;
									}
								}
								else
								{
									parsing = (scanning = false);
								}
							}
						}
					}
					// This equals pos = str_num_idx - 1, so the loop resumes right after the
					// movement script.
					pos += app.str_num_idx - pos - 1;
					if (put_cnt >= 65534)
					{
						// If no movement slot is available (index below 0), nothing is stored.
						// Otherwise the step count, loop flag and per-step data are copied, the
						// character's current speed is saved for regular targets, and the camera
						// targets turn on the view lock flag.
						int moveIdx = move_chr_make_idx_get(app, target);
						if (moveIdx >= 0)
						{
							if (afterEve != 0)
							{
								app.move_aft_eve = target;
							}
							app.move_act_flg |= actFlag;
							app.move_lop_flg[moveIdx] = loopFlag;
							if (loopFlag != 0)
							{
								app.move_lop_chr = target;
							}
							app.move_wait_time[moveIdx] = 0;
							app.move_pos_idx[moveIdx] = 0;
							app.move_pos_cnt[moveIdx] = step;
							if (target < 115)
							{
								app.move_chr_spd_mem[moveIdx] = app.gchr_spd[target];
							}
							else if (target == 200 || target == 201)
							{
								app.scr_flg[KEY_DIR_1] = 1;
							}
							for (counter = 0; counter < step; counter++)
							{
								app.move_pos_x[moveIdx][counter] = app.wk_move_pos_x[counter];
								app.move_pos_y[moveIdx][counter] = app.wk_move_pos_y[counter];
								app.move_spd[moveIdx][counter] = app.wk_move_spd[counter];
								app.move_ang[moveIdx][counter] = app.wk_move_ang[counter];
								app.move_ang_cnt[moveIdx][counter] = app.wk_move_ang_cnt[counter];
								app.move_muki[moveIdx][counter] = app.wk_move_muki[counter];
								app.move_wait[moveIdx][counter] = app.wk_move_wait[counter];
								app.move_jmp[moveIdx][counter] = app.wk_move_jmp[counter];
								app.move_flg_set[moveIdx][counter] = app.wk_move_flg_set[counter];
								app.move_flg_clr[moveIdx][counter] = app.wk_move_flg_clr[counter];
								app.move_pyon_cnt[moveIdx][counter] = app.wk_move_pyon_cnt[counter];
								app.move_pyon_rot[moveIdx][counter] = app.wk_move_pyon_rot[counter];
								app.move_pyon_rot_frame[moveIdx][counter] = app.wk_move_pyon_rot_frame[counter];
								app.move_draw_ofx[moveIdx][counter] = app.wk_move_draw_ofx[counter];
								app.move_draw_ofy[moveIdx][counter] = app.wk_move_draw_ofy[counter];
								app.move_pru_cnt[moveIdx][counter] = app.wk_move_pru_cnt[counter];
								app.move_ptn_num[moveIdx][counter] = app.wk_move_ptn_num[counter];
								app.move_alpha[moveIdx][counter] = app.wk_move_alpha[counter];
								app.move_alpha_time[moveIdx][counter] = app.wk_move_alpha_time[counter];
								app.move_blend_add[moveIdx][counter] = app.wk_move_blend_add[counter];
								app.move_blend_add_cnt[moveIdx][counter] = app.wk_move_blend_add_cnt[counter];
								app.move_blend_add_time[moveIdx][counter] = app.wk_move_blend_add_time[counter];
								for (int k = 0; k < 7; k++)
								{
									app.move_efe_para[moveIdx][counter][k] = app.wk_move_efe_para[counter][k];
								}
								for (int k = 0; k < 2; k++)
								{
									app.move_snd_para[moveIdx][counter][k] = app.wk_move_snd_para[counter][k];
								}
								for (int n = 0; n < 1; n++)
								{
									for (int k = 0; k < 2; k++)
									{
										app.move_fset_para[moveIdx][counter][n][k] = app.wk_move_fset_para[counter][n][k];
									}
									for (int k = 0; k < 2; k++)
									{
										app.move_hset_para[moveIdx][counter][n][k] = app.wk_move_hset_para[counter][n][k];
									}
								}
								for (int n = 0; n < 1; n++)
								{
									for (int k = 0; k < 2; k++)
									{
										app.move_cmd_para[moveIdx][counter][n][k] = app.wk_move_cmd_para[counter][n][k];
									}
								}
							}
						}
					}
					break;
				}
				// Adds an amount through hen_gold_add, once per message through mes_gold_flg.
				case 'y':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && app.mes_gold_flg == 0)
						{
							hen_gold_add(app, value);
							app.mes_gold_flg = 1;
						}
					}
					break;
				// Top message code, which also makes the method return 1. It reads seven numbers
				// and fills a free table row chosen by get_top_msg_idx. The third number is not
				// stored: column 2 holds the row index instead, and the last number fills both
				// columns 6 and 7. Both key counters are reset.
				case 'T':
					result = 1;
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value3 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value4 = str_num_get(app, menustr, app.str_num_idx, ",)");
						value5 = str_num_get(app, menustr, app.str_num_idx, ",)");
						work = str_num_get(app, menustr, app.str_num_idx, ",)");
						label = str_num_get(app, menustr, app.str_num_idx, ",)");
						pos = app.str_num_idx - 1;
						if (put_cnt >= 65534 && (app.top_msg_set_flg & (1 << app.top_msg_set_cnt)) == 0)
						{
							int msgIdx = get_top_msg_idx(app);
							if (msgIdx >= 0)
							{
								app.top_msg_tbl[msgIdx][0] = (short)value2;
								app.top_msg_tbl[msgIdx][1] = (short)value;
								app.top_msg_tbl[msgIdx][2] = (short)msgIdx;
								app.top_msg_tbl[msgIdx][3] = (short)value4;
								app.top_msg_tbl[msgIdx][4] = (short)value5;
								app.top_msg_tbl[msgIdx][5] = (short)work;
								app.top_msg_tbl[msgIdx][6] = (app.top_msg_tbl[msgIdx][7] = (short)label);
								app.top_msg_tbl_cnt++;
								app.top_msg_set_flg |= (1 << (app.top_msg_set_cnt & KEY_DIR_19));
								app.top_msg_set_cnt++;
								key_zero_cnt_time = 0;
								not_key_zero_cnt_time = 200;
							}
						}
					}
					break;
				case 'd':
					// Sets gamPha to 5 on every pass, including passes that draw.
					app.gamPha = 5;
					break;
				case 'O':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						// The font size is changed on any pass that draws, so text measured after
						// this uses the new font.
						if (put_cnt != 65534)
						{
							setFont(0, value);
						}
						pos = app.str_num_idx - 1;
					}
					break;
				case 'p':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						value2 = str_num_get(app, menustr, app.str_num_idx, ",)");
						if (put_cnt >= 65534)
						{
							// Only on a state pass: the position is stored for the message window,
							// and drawing continues at x = value and y = value2 + 465.
							app.scr_msg_user_x = value;
							app.scr_msg_user_y = value2;
							x = value + 0;
							y = value2 + 465;
						}
						pos = app.str_num_idx - 1;
					}
					break;
				case 'o':
					next = src[pos];
					if (next == '(')
					{
						app.str_num_idx = pos + 1;
						value = str_num_get(app, menustr, app.str_num_idx, ",)");
						// The voice request is sent once per message through scr_voice_req_flg.
						if (put_cnt >= 65534 && app.scr_voice_req_flg == 0)
						{
							voice_req_trans("evoi", value);
							app.scr_voice_req_flg = 1;
						}
						pos = app.str_num_idx - 1;
					}
					break;
				}
				break;
			default:
				stringBuilder.Append(text);
				stringBuilder.Append(code);
				text = stringBuilder.ToString();
				stringBuilder.Length = 0;
				charCount++;
				break;
			}
			// Immediate mode, or any typewriter pass, flushes the pending text after each
			// iteration unless centering is active. A typewriter pass draws one character at a
			// time until charCount reaches put_cnt.
			if ((put_flg > 0 && center == 0) || (put_cnt < 65534 && center == 0))
			{
				if (put_cnt != 65534 && text.Length > 0)
				{
					if (put_cnt == 65535 || charCount <= put_cnt)
					{
						code_string_draw(app, text, x, y + offsetY, color, center, drawMode);
						x += get_str_width(text);
						text = string.Empty;
						// With put_cnt 5, the fifth plain character is drawn and the loop ends,
						// leaving pos inside the string, so the method returns 0.
						if (put_cnt != 65535 && charCount == put_cnt)
						{
							break;
						}
					}
					else if (charCount > put_cnt)
					{
						text = string.Empty;
						break;
					}
				}
			}
		}
		// Draws whatever text is still pending: centered text, or text gathered while put_flg was
		// 0.
		if (put_cnt != 65534 && text.Length > 0)
		{
			code_string_draw(app, text, x, y + offsetY, color, center, drawMode);
		}
		// An 'E', 'e' or 'T' code gives 1 even if the string was fully scanned. Otherwise -1 means
		// the end was reached and 0 means the scan stopped early because of len or put_cnt.
		if (result != 0)
		{
			return result;
		}
		if (pos >= length)
		{
			return -1;
		}
		return 0;
	}
}
