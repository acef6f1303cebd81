using System;

public partial class gameSystem
{
	// count rows of a rectangular table, each holding row (the jagged ones use same_row_tbl).
	private static T[,] same_rect_tbl<T>(int count, params T[] row)
	{
		T[,] ret = new T[count, row.Length];
		for (int i = 0; i < count; i++) {
			for (int j = 0; j < row.Length; j++) {
				ret[i, j] = row[j];
			}
		}
		return ret;
	}
}
