public partial class gameSystem
{
	// Pieces of one jewel used by a combining, by jewel rank - 1.
	private readonly short[] gousei_kosuu = { 2, 2, 2, 2 };
}
