using System.Linq;

public partial class gameSystem
{
	// Item names and two description lines per item (items 0..449).
	public static readonly string[] e_item_nam_tbl = name_tbl_make("item", 450);
	public static readonly string[] e_item_setumei_tbl = name_tbl_make("setumei", 900);

	// Defence of armour and shields, items 198..256.
	private readonly short[] armorDefenseTable = Enumerable.Range(0, 59).Select(i => (short)(i + 1)).ToArray();
}
