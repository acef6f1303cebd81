using System;

public partial class gameSystem
{
	// Name letters by code. 0-25 page 0, 26-51 page 1, 52-66 page 2, 67-147 page 3, 148-228
	// page 4, 229-252 more of page 0, 253-276 more of page 1, from 277 page 5. Codes from 67 take
	// two name slots.
	private static string name_str_tbl =
		"abcdefghijklmnopqrstuvwxyz"
		+ "ABCDEFGHIJKLMNOPQRSTUVWXYZ"
		+ "0123456789.-!?&"
		+ "あいうえおぁぃぅぇぉかきくけこがぎぐげごさしすせそざじずぜぞたちつてとっだぢづでど"
		+ "なにぬねのはひふへほばびぶべぼぱぴぷぺぽまみむめもやゆよゃゅょらりるれろわをんー"
		+ "アイウエオァィゥェォカキクケコガギグゲゴサシスセソザジズゼゾタチツテトッダヂヅデド"
		+ "ナニヌネノハヒフヘホバビブベボパピプペポマミムメモヤユヨャュョラリルレロワヲンー"
		+ "àáâäèéêëìíîïòóôöùúûüñçœß"
		+ "ÀÁÂÄÈÉÊËÌÍÎÏÒÓÔÖÙÚÛÜÑÇŒẞ"
		+ "☆★○●◎◇◆□■△▲▽▼※♪→←↑↓〒＋－×÷＝＠＃＄％＆";

	// Key letters by page: 0 lower case, 1 upper case, 2 digits and marks, 3 hiragana rows,
	// 4 katakana rows, and from 5 the mark lists that page 5's keys open (5 + key).
	private static short[][][] name_input_btn_tbl = name_input_btn_rows3();

	private static short[][][] name_input_btn_rows3()
	{
		short[][][] ret = new short[20][][];
		// Letters of page 0 by key; pressing a key again cycles through its letters.
		short[][] lower = new short[][] {
			new short[] { 0, 1, 2, 250, 229, 230, 231, 232 },
			new short[] { 3, 4, 5, 233, 234, 235, 236 },
			new short[] { 6, 7, 8, 237, 238, 239, 240 },
			new short[] { 9, 10, 11 },
			new short[] { 12, 13, 14, 249, 251, 241, 242, 243, 244 },
			new short[] { 15, 16, 17, 18, 252 },
			new short[] { 19, 20, 21, 245, 246, 247, 248 },
			new short[] { 22, 23, 24, 25 },
		};
		int[] kana_len = { 10, 10, 10, 11, 5, 15, 5, 6, 5, 4 };
		ret[0] = lower;
		// Upper case sits 26 above the plain letters and 24 above the accented ones.
		ret[1] = new short[lower.Length][];
		for (int i = 0; i < lower.Length; i++) {
			ret[1][i] = new short[lower[i].Length];
			for (int j = 0; j < lower[i].Length; j++) {
				short c = lower[i][j];
				ret[1][i][j] = (short)(c < 26 ? c + 26 : c + 24);
			}
		}
		ret[2] = new short[15][];
		for (int i = 0; i < 15; i++) {
			ret[2][i] = new short[] { (short)(52 + i) };
		}
		ret[3] = new short[kana_len.Length][];
		ret[4] = new short[kana_len.Length][];
		int code = 67;
		for (int i = 0; i < kana_len.Length; i++) {
			ret[3][i] = new short[kana_len[i]];
			ret[4][i] = new short[kana_len[i]];
			for (int j = 0; j < kana_len[i]; j++) {
				ret[3][i][j] = (short)(code + j);
				ret[4][i][j] = (short)(code + j + 81);
			}
			code += kana_len[i];
		}
		for (int i = 0; i < 15; i++) {
			ret[5 + i] = new short[][] { new short[] { (short)(277 + i * 2) }, new short[] { (short)(278 + i * 2) } };
		}
		return ret;
	}

	// Key labels by page, as name_input_btn_tbl. Page 5's own keys show the labels of page 3.
	private static string[][] name_input_btn_str_tbl = name_input_btn_str_rows3();

	private static string[][] name_input_btn_str_rows3()
	{
		string[][] ret = new string[20][];
		ret[0] = new string[] { "abc", "def", "ghi", "jkl", "mno", "pqrs", "tuv", "wxyz" };
		ret[1] = new string[] { "ABC", "DEF", "GHI", "JKL", "MNO", "PQRS", "TUV", "WXYZ" };
		ret[2] = new string[15];
		for (int i = 0; i < 15; i++) {
			ret[2][i] = name_str_tbl[52 + i].ToString();
		}
		ret[3] = new string[] { "あ", "か", "さ", "た", "な", "は", "ま", "や", "ら", "わ" };
		ret[4] = new string[] { "ア", "カ", "サ", "タ", "ナ", "ハ", "マ", "ヤ", "ラ", "ワ" };
		for (int i = 0; i < 15; i++) {
			ret[5 + i] = new string[] { name_str_tbl[277 + i * 2].ToString(), name_str_tbl[278 + i * 2].ToString() };
		}
		return ret;
	}

	// Left column: pages 0 to 2, delete, and "ret" (drawn as the return sprite).
	private static string[] name_input_str_tbl = new string[] { "abc", "ABC", "123", "del", "ret" };

	// Right column: pages 3 to 5.
	private static string[] name_input_str2_tbl = new string[] { "かな", "カナ", "記号" };
}
