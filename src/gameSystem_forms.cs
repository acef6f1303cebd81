public partial class gameSystem
{
	// Forms of existing members that the calls use.

	private int mov_hit_chk(gameSystem.GameLib app, int num, short x, short y, sbyte vec)
	{
		return mov_hit_chk(app, num, x, y, vec, 0);
	}

	private void i3d_flush()
	{
		i3d_flush(gameLibWork);
	}

	//	平方根を求める (integer, rounded down; 0 for r <= 0)
	int get_sqrt(long r)
	{
		if (r <= 0) return 0;
		long x = (long)System.Math.Sqrt((double)r);
		while (x * x > r) x--;
		while ((x + 1) * (x + 1) <= r) x++;
		return (int)x;
	}
}
