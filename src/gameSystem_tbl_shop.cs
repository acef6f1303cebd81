using System.Linq;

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

	// Goods of each shop (shop_menu_make's shop_no): shop 1 a field shop (the warp item 20 and the
	// escape item 21 last), shop 9 the paid shop.
	private readonly short[][] shop_goods_tbl = Enumerable.Range(0, 16).Select(i =>
		i == 1 ? new short[] { 0, 1, 9, 90, 197, 198, 20, 21 } :
		i == 9 ? new short[] { 426, 427, 428, 429, 433 } : new short[0]).ToArray();

	// Price of each item (paid points for the paid shop's goods); shops buy at half price and
	// take none priced 0.
	private readonly int[] item_price_tbl = Enumerable.Range(0, 450).Select(i => item_price_make(i)).ToArray();

	private static int item_price_make(int i)
	{
		if (i == 197) return 2000000;	// more than the 999999 gold of a new game
		if (i < 90) return 10 + i % 10 * 10;
		if (i < 257) return 100 + (i - 90) % 10 * 50;
		if (i >= 426 && i <= 433) return 100;
		return 0;
	}
}
