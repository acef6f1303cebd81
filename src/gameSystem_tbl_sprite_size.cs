using System.Linq;

public partial class gameSystem
{
	// { width, height } of the system images 0..2 (0 select button, 2 pad).
	private readonly short[] image_file_size = { 96, 96, 96, 96, 200, 200 };

	// { width, height } of the field monster images 0..63 (map_mon_png_tbl image numbers).
	private readonly short[] monster_image_size = Enumerable.Range(0, 64).SelectMany(i => new short[] { 64, 64 }).ToArray();
}
