using System;

public partial class gameSystem
{
	// Compact builders for the tables of the ".3" files whose rows follow one rule.

	// count rows, each a copy of row
	private static T[][] tbl3_same_rows<T>(int count, params T[] row)
	{
		T[][] ret = new T[count][];
		for (int i = 0; i < count; i++) {
			ret[i] = (T[])row.Clone();
		}
		return ret;
	}

	// count rows of a rectangular table, each holding row
	private static T[,] tbl3_same_rect<T>(int count, params T[] row)
	{
		T[,] ret = new T[count, row.Length];
		for (int i = 0; i < count; i++) {
			for (int j = 0; j < row.Length; j++) {
				ret[i, j] = row[j];
			}
		}
		return ret;
	}

	// "head 0", "head 1" ... placeholder texts
	private static string[] tbl3_names(string head, int count)
	{
		string[] ret = new string[count];
		for (int i = 0; i < count; i++) {
			ret[i] = head + " " + i;
		}
		return ret;
	}

	// count rows of lines placeholder texts: "head 3-0", "head 3-1" ...
	private static string[][] tbl3_name_rows(string head, int count, int lines)
	{
		string[][] ret = new string[count][];
		for (int i = 0; i < count; i++) {
			ret[i] = new string[lines];
			for (int j = 0; j < lines; j++) {
				ret[i][j] = head + " " + i + "-" + j;
			}
		}
		return ret;
	}

	// sprite patterns {x, y, w, h} cut row by row from a sheet, cols cells wide
	private static short[] tbl3_ptn_grid(int count, int cols, int w, int h)
	{
		short[] ret = new short[count * 4];
		for (int i = 0; i < count; i++) {
			ret[i * 4 + 0] = (short)(i % cols * w);
			ret[i * 4 + 1] = (short)(i / cols * h);
			ret[i * 4 + 2] = (short)w;
			ret[i * 4 + 3] = (short)h;
		}
		return ret;
	}
}
