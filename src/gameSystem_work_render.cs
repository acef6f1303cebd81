using System.Collections.Generic;
using UnityEngine;

// State of the screen, the layer cameras, clipping and the 2D draw requests.
public partial class gameSystem
{
	//************************************************************/
	//	スクリーン
	//************************************************************/
	public int screen_width;
	public int screen_height;
	public int screen_ofx;		// left margin of the 960 area on wide screens
	public int screen_ofy;
	public int screen_rotate;
	public int screen_type;		// 0: 960, 1: 1067, 2: 1136 wide
	public int disp_size_ofs;
	public int disp_width;
	public int disp_height;
	public float view_scale;		// device pixels per screen unit
	public float view_x;			// letterbox offset in device pixels
	public float view_y;
	public int not_render_flg;

	//************************************************************/
	//	カメラ (layers 1 to 7)
	//************************************************************/
	public GameObject gcam;		// camera of the current layer
	public GameObject gobj2d;		// mesh object of the current layer
	public int cam_layer = 1;		// layer 0 has no camera
	public int end_cam_layer;
	public float[] layer_zoom = new float[8];
	public int zoom_normal_flg;
	public bool cam_shake_flg;
	public int cam_shake_set_id;
	public int cam_shake_time;
	public bool[] cam_flush_flg = new bool[3];
	public Color[] cam_flush_col = new Color[3];
	public byte[] cam_flush_num = new byte[3];
	public int[] cam_flush_tim = new int[3];

	//************************************************************/
	//	クリップ
	//************************************************************/
	public bool clip_enable_flg;
	public int clip_x;
	public int clip_y;
	public int clip_w;
	public int clip_h;
	public int[][] save_clip = new int[10][];
	public int save_clip_idx;

	//************************************************************/
	//	描画リクエスト (up to 2000 quads a frame)
	//************************************************************/
	public int req_cnt;
	public Vector3[][] req_vert = new Vector3[2000][];
	public Vector2[][] req_uv = new Vector2[2000][];
	public Color[][] req_col = new Color[2000][];
	public int[] req_vcnt = new int[2000];
	public int[] req_flg = new int[2000];
	public int[] req_tno = new int[2000];
	public int[] req_mtl = new int[2000];
	public Color req_col2;		// colour of setColor
	public float draw_ofx;
	public float draw_ofy;
	public float pofs;
	public float draw_pofs;
	public int g3d_req_cnt;

	// マテリアル
	public Dictionary<long, int> mtl_dict;
	public int mtl_idx;
	public int[] mtl_tcnt = new int[2000];
	public int[] mtl_flg = new int[2000];
	public int[] mtl_tno = new int[2000];
	public int[] mtl_s = new int[2000];

	// フォント
	public int fonty;
	public int font_size;
	public int font_render_flg;
	public bool bold_flg;
	public int bold_type;
	public int bold_col;
	public Font tex_font_res;
	public int tex_font_st;
	public int tex_font_ed;
	public Dictionary<int, string> dynamic_font_tex_dict;
	private Dictionary<int, FontStrReqPos> font_str_req_dict;

	//************************************************************/
	//	3Dオブジェクト
	//************************************************************/
	public bool[] cobj_data_del_flg = new bool[KEY_DIR_23];
	public bool[] cobj_tex_del_flg = new bool[200];
	public byte[] cobj_ani_type = new byte[KEY_DIR_23];
	public int[] cobj_ani_st = new int[KEY_DIR_23];
	public int[] cobj_ani_ed = new int[KEY_DIR_23];
	public int[] cobj_ani_tim = new int[KEY_DIR_23];
	public int[] cobj_ani_stop = new int[KEY_DIR_23];
	public bool[] cobj_ani_loop_flg = new bool[KEY_DIR_23];
	public GameObject now_act_ply_obj;
	// Corner buffer of drawRectPolyAng, rotated about the rectangle centre.
	public int[] e_pos = new int[2];
}
