using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
	public const float PI = 3.14159265f;	// Mathf.PI

	// KEY_DIR_n stands for the number 12 + n, like KEY_DIR_0..6 and KEY_DIR_18 in gameSystem_battle_ailment.cs.
	public const int KEY_DIR_7  = 19;
	public const int KEY_DIR_8  = 20;
	public const int KEY_DIR_9  = 21;
	public const int KEY_DIR_10 = 22;
	public const int KEY_DIR_11 = 23;
	public const int KEY_DIR_12 = 24;
	public const int KEY_DIR_13 = 25;
	public const int KEY_DIR_14 = 26;
	public const int KEY_DIR_15 = 27;
	public const int KEY_DIR_16 = 28;
	public const int KEY_DIR_17 = 29;
	public const int KEY_DIR_19 = 31;
	public const int KEY_DIR_20 = 32;
	public const int KEY_DIR_21 = 33;
	public const int KEY_DIR_22 = 34;
	public const int KEY_DIR_23 = 35;
	public const int KEY_DIR_24 = 36;
	public const int KEY_DIR_25 = 37;
	public const int KEY_DIR_26 = 38;
	public const int KEY_DIR_27 = 39;
	public const int KEY_DIR_28 = 40;
	public const int KEY_DIR_29 = 41;
	public const int KEY_DIR_30 = 42;
	public const int KEY_DIR_31 = 43;
	// The named ones go on from 44. Phase cases (32 -> MOVE -> case 49, 33 -> ANA_ALL3 -> case 52,
	// 55 -> MAX -> case 56), the wait rows of skill_draw_dam_wait_get (15,30,SC_DN,60 and
	// 21,36,ANA_ALL2,66) and hosei[KEY_DIR_MOVE + 0..2] being its last three entries fix them.
	public const int KEY_DIR_SC_UP    = 44;	// shadows SC_UP..49, one per monster
	public const int KEY_DIR_SC_DN    = 45;
	public const int KEY_DIR_MENU     = 46;
	public const int KEY_DIR_ASTER    = 47;	// battle exit phase, case 47
	public const int KEY_DIR_SHARP    = 48;	// '0', and the 48-bit shift of gm_time
	public const int KEY_DIR_MOVE     = 49;	// move pad key
	public const int KEY_DIR_ANA_ALL  = 50;	// analog keys ANA_ALL..ANA_ALL4
	public const int KEY_DIR_ANA_ALL2 = 51;
	public const int KEY_DIR_ANA_ALL3 = 52;
	public const int KEY_DIR_ANA_ALL4 = 53;
	public const int KEY_DIR_ALL      = 55;
	public const int KEY_DIR_MAX      = 56;	// keys 0..MAX-1 are walked by REMOVE and BUTTON

	// sys_key_req codes below 0
	public const int KEY_DIR_ERROR   = -1;
	public const int KEY_DIR_REMOVE  = -2;
	public const int KEY_DIR_BUTTON  = -3;
	public const int KEY_DIR_KEYLESS = -5;

	// Key bits of joy. Touch key n sets bit n, so _KEY_DIR_x is 1 << KEY_DIR_x, and keys 0, 3, 6,
	// 7, 8 and 10 are up, down, right, left, soft1 and select.
	public const long _KEY_DIR_SOFT1    = 0x0100L;
	public const long _KEY_DIR_SELECT   = 0x0400L;
	public const long _KEY_DIR_0        = 1L << KEY_DIR_0;	// 4096
	public const long _KEY_DIR_1        = 1L << KEY_DIR_1;
	public const long _KEY_DIR_2        = 1L << (KEY_DIR_0 + 2);
	public const long _KEY_DIR_3        = 1L << KEY_DIR_3;
	public const long _KEY_DIR_4        = 1L << KEY_DIR_4;	// 65536, also the unit of sin90_tbl
	public const long _KEY_DIR_5        = 1L << KEY_DIR_5;
	public const long _KEY_DIR_6        = 1L << KEY_DIR_6;
	public const long _KEY_DIR_7        = 1L << KEY_DIR_7;
	public const long _KEY_DIR_8        = 1L << KEY_DIR_8;
	public const long _KEY_DIR_9        = 1L << KEY_DIR_9;
	public const long _KEY_DIR_14       = 1L << KEY_DIR_14;
	public const long _KEY_DIR_15       = 1L << KEY_DIR_15;	// 134217728
	public const long _KEY_DIR_17       = 1L << KEY_DIR_17;
	public const long _KEY_DIR_21       = 1L << KEY_DIR_21;
	public const long _KEY_DIR_SC_UP    = 1L << KEY_DIR_SC_UP;
	public const long _KEY_DIR_SC_DN    = 1L << KEY_DIR_SC_DN;
	public const long _KEY_DIR_MENU     = 1L << KEY_DIR_MENU;
	public const long _KEY_DIR_MOVE     = 1L << KEY_DIR_MOVE;
	public const long _KEY_DIR_ANA_ALL2 = 1L << KEY_DIR_ANA_ALL2;
	public const long _KEY_DIR_ANA_ALL3 = 1L << KEY_DIR_ANA_ALL3;
	public const long DEF_KEY_MOVE      = 0x0001L | 0x0008L | 0x0040L | 0x0080L;	// up, down, right, left

	// Touch key states handed to the key_on_proc handlers (SYS_KEY_BUTTON_ON is 256).
	public const int SYS_KEY_BUTTON_OFF      = 512;
	public const int SYS_KEY_BUTTON_MOVE     = SYS_KEY_BUTTON_ON | SYS_KEY_BUTTON_OFF;	// the (int)_KEY_DIR_SOFT1 | 0x0200 case
	public const int SYS_KEY_BUTTON_MOVE_END = 1024;
	public const int USER_KEY_BUTTON_MAX     = 64;	// smallest button side when sys_key_req_hosei_flg is on

	// proc_prog and draw_prog of sys_key_req
	public const int KEY_KIND_NOT    = 0;
	public const int KEY_KIND_MENU   = 1;
	public const int KEY_KIND_NORMAL = 2;
	public const int KEY_KIND_ANALOG = 3;
	public const int DRAW_KIND_NOT = 0;
	public const int DRAW_KIND_EV1 = 1;
	public const int DRAW_KIND_EV2 = 2;

	public const int KEY_ALL_WORK_IDX = 120;	// key slots; also the "keep palette" number
	public const int TOUCH_CTRL_MAX   = 2;	// touch_posi_idx_chk gives 0 (move pad) or 1
	public const int SYS_TOUCH_MAX    = 32;	// touch events buffered per frame

	// Analog pad sectors of the 4096 circle: 4 single-bit spans and 4 two-bit spans, 4096 in all.
	public const int E_DIR_4DIR = 512;
	public const int E_DIR_8DIR = 512;

	public const int KEY_LADDER      = 22;	// title contact key (bit 22); slide speed halves below it
	public const int KEY_MANUVA      = 23;	// title message key (bit 23)
	public const int KEY_PAUSE       = KEY_LADDER + 8;	// slide count cap: 8 frames at full speed
	public const int KEY_SENSOR_INIT = 54;	// ship flag in scr_flg (58 is the airship)

	public int SysScreenSizeX;
	public int SysScreenSizeY;
}
