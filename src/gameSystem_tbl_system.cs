public partial class gameSystem
{
	// Layer cameras and their 2D mesh objects, layers 1..7 (CAMERA_MAX 8).
	private UnityEngine.GameObject[] gcam_tbl = new UnityEngine.GameObject[8];
	private UnityEngine.GameObject[] gobj2d_tbl = new UnityEngine.GameObject[8];

	// Names of the textures kept in slots 0..199.
	private string[] keep_read_tex_name = new string[200];

	// ShaderLab lighting line picked by makeMaterial.
	private readonly string[] lighting_tbl = { "Lighting Off", "Lighting On" };

	// Image request tables of this class (rows made in its init, as the GameLib ones).
	public short[][] img_req_data = new short[100][];
	public short[][] li_req_data = new short[100][];
	public short[][] en_req_data = new short[90][];
	public short[][] li_other_data = new short[90][];

	// Resource-load steps of get_res_mode 1 (boot) and 2 (map reload); 4 ends.
	private readonly sbyte[][] get_res_mode_tbl = {
		new sbyte[] { 1, 2, 3, 7, 9, 4 },
		new sbyte[] { 1, 2, 3, 7, 8, 9, 4 },
	};
}
