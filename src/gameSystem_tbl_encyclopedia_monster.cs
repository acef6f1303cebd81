using System;

public partial class gameSystem
{
	// Monster book order: a heading (-2 for heading 0 ... -13 for heading 11) and then its
	// monsters. From the -13 heading on the list needs item 433.
	private static short[] mon_zukan_narabi_tbl = zukan_narabi_tbl_make(12, 317);

	// List positions of the headings of mon_zukan_narabi_tbl.
	private static int[] mon_zukan_atama_tbl = zukan_atama_tbl_make(12, 317);

	private static short[] zukan_narabi_tbl_make(int heads, int monsters)
	{
		int per = (monsters + heads - 1) / heads;
		short[] ret = new short[monsters + heads];
		int n = 0;
		for (int h = 0; h < heads; h++) {
			ret[n++] = (short)(-2 - h);
			for (int i = h * per; i < monsters && i < (h + 1) * per; i++) {
				ret[n++] = (short)i;
			}
		}
		return ret;
	}

	private static int[] zukan_atama_tbl_make(int heads, int monsters)
	{
		int per = (monsters + heads - 1) / heads;
		int[] ret = new int[heads];
		for (int h = 0; h < heads; h++) {
			ret[h] = h * (per + 1);
		}
		return ret;
	}

	// Heading names of the monster book, by -(entry) - 2.
	private static string[] zukan_kasira_str = name_tbl_make("group", 12);

	// Attribute names, by column 14 of the monster data.
	private static string[] zukan_zoku_name_tbl = name_tbl_make("element", 8);

	// Book cameras: x, y, z, rotation x, y, z, field of view. Row 0 is the book's start, row 1
	// the mission preview.
	private float[,] zukan_cam_tbl = new float[,] {
		{ 0f, 1.5f, -6f, 10f, 0f, 0f, 45f },
		{ 0f, 1.5f, -6f, 10f, 0f, 0f, 45f },
	};

	// Book camera x, y by the low byte of the model number.
	private float[,] zukan_mon_cam_tbl = same_rect_tbl<float>(256, 0f, 1.5f);

	// Habitat points on the world map: x, y, and 0 when the point is on the world map page.
	private int[,] seisoku_point_tbl = same_rect_tbl<int>(16, 320, 240, 0);

	// Habitat names, by habitat point.
	private static string[] seisoku_point_name = name_tbl_make("area", 16);
}
