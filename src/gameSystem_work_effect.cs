/*
 * Holds, as fields of the game's partial class, the state for up to 100 effect slots, the image
 * draw flags and the particle request values. It has no methods, so when these are filled and read
 * is up to the class's other code.
 */
using UnityEngine;

// State of the effects and of the image request buffers.
public partial class gameSystem
{
	//************************************************************/
	//	エフェクト (100 slots, like those on GameLib)
	//************************************************************/
	public sbyte[][] efe_ani_cnt = new sbyte[100][];
	/// <summary>
	/// Like efe_ani_cnt above, only the 100 outer entries exist at start. Each inner row is null
	/// until assigned, so indexing into a slot's row before then throws a NullReferenceException.
	/// </summary>
	public sbyte[][] efe_ani_idx = new sbyte[100][];
	public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[100];
	/// <summary>
	/// These are sbyte, so a count or flag here holds only -128 to 127.
	/// </summary>
	public sbyte[] efe_buff_data_wait_cnt = new sbyte[100];
	public sbyte[] efe_buff_data_end_flg = new sbyte[100];
	public sbyte[] efe_buff_data_mode = new sbyte[100];
	public short[] efe_buff_data_efe_file_no = new short[100];
	public short[] efe_buff_data_mk_wait = new short[100];
	public float[] efe_buff_data_size = new float[100];
	public Vector3[] efe_buff_hatudou_pos = new Vector3[100];
	public Vector3[] efe_buff_target_pos = new Vector3[100];
	public short[] all_efe_time = new short[100];
	public int efe_cam_idx;
	public int efe_cam_time;
	public bool efe_cam_idx_off_flg;
	public short efe_mov_ani_scale;
	public short efe_rol_ani_scale;
	public sbyte oku_flg;
	public sbyte tenmetu_draw_flg;
	public short img_scale_level;
	public short img_kaiten_ang;
	public sbyte img_alpha_level;
	public sbyte img_hanten_mode;
	public int next_control_free;
	public sbyte pmx;
	public sbyte pmy;
	public short spr_turn_x;
	public short spr_turn_y;

	// Particle requests read by the effect behaviours when they start.
	public int req_efe_idx;
	public float req_efe_speed;
	public float req_efe_delay;
	public float req_efe_size;
	public int chr_del_flg;		// effects holding the acting character

	// 画像リクエスト
	public short[][] li_chk_buff = new short[90][];
	/// <summary>
	/// As with li_chk_buff's 90 rows, this buffer's 100 inner arrays start null and must each be
	/// created before use.
	/// </summary>
	public short[][] req_chk_buff = new short[100][];
	public int draw_pos_bai_flg;
	public int draw_cut_bai_flg;
}
