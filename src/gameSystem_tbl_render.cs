using System;
using UnityEngine;

public partial class gameSystem
{
	// Texture slots: 60 to 197 fonts and images, 108 to 113 monster textures, 198 the screen
	// capture, 199 the font texture. Filled by the loaders.
	private Texture2D[] TextureTable = new Texture2D[200];

	// Materials made by makeMaterial, found again through mtl_dict.
	private Material[] mtl_tbl = new Material[200];

	// Image files of the sys_tex_font slots (entry 11 also takes a language prefix and a 1-3
	// suffix).
	private static string[] texture_tbl = new string[] {
		"font_000", "font_001", "font_002", "font_003", "font_004", "font_005",
		"font_006", "font_007", "font_008", "font_009", "font_010", "font_011",
	};

	// Shader lines picked by makeMaterial.
	private static string[] properties_tbl = new string[] { "" };
	private static string[] zwrite_tbl = new string[] { "ZWrite Off", "ZWrite On" };

	// Texture x offset of each attack frame on a character's strip sheet (eight frames).
	private float[][] mat_tx_ofs_pos_tbl = same_row_tbl(8, new float[] { 0f, 0.125f, 0.25f, 0.375f, 0.5f, 0.625f, 0.75f, 0.875f });

	// Particle effects by effect number: offset x, y, z, sizes (3) and speed.
	private float[,] pefe_dat_tbl = same_rect_tbl<float>(320, 0f, 0f, 0f, 1f, 1f, 1f, 1f);

	// sin of 0 to 90 degrees times 65535.
	private int[] sin90_tbl = sin90_rows3();

	private static int[] sin90_rows3()
	{
		int[] ret = new int[91];
		for (int i = 0; i <= 90; i++) {
			ret[i] = (int)Math.Round(Math.Sin(i * Math.PI / 180.0) * 65535.0);
		}
		return ret;
	}

	// Request buffer of the sprite images, rows made by the request init.
	private short[][] si_req_data = new short[64][];
}
