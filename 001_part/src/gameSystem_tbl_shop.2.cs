public partial class gameSystem
{
	// Shop greeting [shop (scr_hensu[250])][0 inn plate, 1 buy, 2 sell, 3 other].
	private readonly string[,] e_shop_sel_msg_tbl = shop_msg_make(16);

	private static string[,] shop_msg_make(int n)
	{
		string[,] tbl = new string[n, 4];
		for (int i = 0; i < n; i++) {
			for (int j = 0; j < 4; j++) {
				tbl[i, j] = "shop " + i + "-" + j;
			}
		}
		return tbl;
	}
}
