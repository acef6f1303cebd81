using System.Linq;

public partial class gameSystem
{
	// Battle pattern of party characters 0..7 when they are made (drawing picks the pose later).
	private readonly int[] btl_ptn_start = new int[8];

	// Frames of the attack sheet of the 3D characters 0..7 (mat_tx_ofs_pos_tbl row length).
	private readonly sbyte[] mat_atk_img_num = Enumerable.Repeat((sbyte)8, 8).ToArray();
}
