/*
 * Nested data holders for the gameSystem partial class (key layout, text requests, tilt values,
 * input work, animation requests, cobweb pattern tables and a large shared state block), plus the
 * setup and per-frame control methods that use them. game_exec runs once per frame. It polls
 * touch, sound and keys, drives a purchase state machine through kakin_req_flg, paints, and then
 * steps gameWork.gameMode through startup states 0, 1, 3 and 4. From state 4 on it registers the
 * on-screen keys every frame. not_flip_cnt_ctrl turns a requested skip count into not_render_flg,
 * which game_exec reads to skip onTouchEvent, and set_screen_size picks a logical screen width
 * from the camera aspect ratio.
 */
using System;
using UnityEngine;
public partial class gameSystem
{
 /// <summary>
 /// Offset pair; game_exec adds key_disp_ofs[0] to the base position of the movement key.
 /// </summary>
 private class KeyOfs
 {
  public short ofsX;
  public short ofsY;
 }
 private class KeyPos
 {
  public short posX;
  public short posY;
  public short sizX;
  public short sizY;
  public short ofsX;
  public short ofsY;
  public short hitX;
  public short hitY;
  public short minX;
  public short minY;
  public short maxX;
  public short maxY;
  public short areaL;
  public short areaR;
  public short areaU;
  public short areaD;
  /// <summary>
  /// The array reference is stored as given, so the caller and this object share the same elements.
  /// </summary>
  public short[] rendou;
  /// <summary>
  /// Each int is narrowed to short with an unchecked cast, so values outside -32768..32767 wrap;
  /// for example 40000 becomes -25536.
  /// </summary>
  public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou)
  {
   this.posX = (short)posX;
   this.posY = (short)posY;
   this.sizX = (short)sizX;
   this.sizY = (short)sizY;
   this.ofsX = (short)ofsX;
   this.ofsY = (short)ofsY;
   this.hitX = (short)hitX;
   this.hitY = (short)hitY;
   this.minX = (short)minX;
   this.minY = (short)minY;
   this.maxX = (short)maxX;
   this.maxY = (short)maxY;
   this.areaL = (short)areaL;
   this.areaR = (short)areaR;
   this.areaU = (short)areaU;
   this.areaD = (short)areaD;
   this.rendou = rendou;
  }
 }
 /// <summary>
 /// No constructor, so every field starts at its default: zero, a null str, and a Color with all
 /// components zero.
 /// </summary>
 private class FontStrReqPos
 {
  public float x;
  public float y;
  public float r;
  public float b;
  public Color col;
  public int flg;
  public string str;
  public int cx;
  public int cy;
  public int cw;
  public int ch;
 }
 public class KATAMUKI
 {
  public float x, y, z;
  public int init_wait;
  public KATAMUKI()
  {
   this.x = this.y = this.z = 0;
   this.init_wait = 0;
  }
 }
 /// <summary>
 /// gameMode drives the startup sequence in game_exec. The constructor sets only the analog fields,
 /// so the key fields stay at zero and msg stays null.
 /// </summary>
 public class GameWork
 {
  public Int64 analog_key_dir_flg;
  public Int64 analog_key_dir_flg_old;
  public int analog_key_dir_idx;
  public int analog_key_dir_idx_old;
  public int key_deg;
  public int key_dis;
  public int analog_gage_x;
  public int analog_gage_y;
  public int analog_gage_x_w;
  public int analog_gage_y_w;
  public string msg;
  public Int64 key_buff;
  public Int64 key;
  public Int64 key_trg;
  public Int64 key_cnter;
  public Int64 key_cnt;

  public int gameMode;
  public Int64 up_key;

  public GameWork()
  {
   analog_key_dir_flg = 0;
   analog_key_dir_flg_old = 0;
   analog_key_dir_idx = 0;
   analog_key_dir_idx_old = 0;
   analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
  }
 }
 public class ObjAniReq
 {
  public int obj_idx;
  public int mode;
  public int wait;
  public float fade_time;
  public string ani_name;
 }
 /// <summary>
 /// The raw value is stored first and then clamped to 0..disp_width and 0..disp_height; for example
 /// x = -5 is stored as 0. After this call a slot never holds -1, the empty marker that
 /// touch_pos_clr writes.
 /// </summary>
 public void set_first_touch_pos(int idx, int x, int y)
 {
  first_touch_pos_x[idx] = x;
  first_touch_pos_y[idx] = y;
  if (first_touch_pos_x[idx] < 0)
  {
   first_touch_pos_x[idx] = 0;
  }
  else if (first_touch_pos_x[idx] > disp_width)
  {
   first_touch_pos_x[idx] = disp_width;
  }
  if (first_touch_pos_y[idx] < 0)
  {
   first_touch_pos_y[idx] = 0;
  }
  else if (first_touch_pos_y[idx] > disp_height)
  {
   first_touch_pos_y[idx] = disp_height;
  }
 }
 /// <summary>
 /// Writes -1 into slots 0 to 2 of all six arrays, so each of them must have at least three
 /// entries.
 /// </summary>
 public void touch_pos_clr()
 {
  for (int i = 0; i < 3; i++)
  {
   touch_pos_x[i] = -1;
   touch_pos_y[i] = -1;
   last_touch_pos_x[i] = -1;
   last_touch_pos_y[i] = -1;
   first_touch_pos_x[i] = -1;
   first_touch_pos_y[i] = -1;
  }
 }
 /// <summary>
 /// Per-frame entry point. Input and sound run first, then the purchase flow (which may return
 /// early), then paint, the mode step and on-screen key registration, and finally the key-ending
 /// calls.
 /// </summary>
 public void game_exec()
 {
  int select_key_view = 0;
  // not_render_flg is set by not_flip_cnt_ctrl while frames are being suppressed; during those
  // frames touch events are not read.
  if (not_render_flg == 0)
  {
   onTouchEvent();
  }
  Slb.SndDrv.snd_drv_ctrl();
  sys_touch_ctrl();
  key_ctrl();
  icade_key_ctrl();
  // Opens the frame's key registration; the matching -3 call near the end is held back while
  // key_off_stop_cnt is positive.
  sys_key_req((-2), -1, -1, -1, -1, 0, 0);
  drag_area_reset();
  // State 8 is reached from 6 or 7. While priritec_point_dialog returns anything other than -1,
  // the whole frame returns here and skips paint. When it returns -1, points are added, the plugin
  // ends and the state goes back to 0, so paint still runs in that same frame.
  if (kakin_req_flg == 8)
  {
   if (Binding.priritec_point_dialog() != -1)
   {
    return;
   }
   kakin_point_set(gameLibWork, Binding.user_priritec_point_add_get());
   Binding.priritec_plugin_end();
   kakin_req_flg = 0;
  }
  // paint also runs while a state is pending if an answer or cancel flag is set. Any other nonzero
  // state ends the plugin and resets to 0 without painting this frame.
  if (kakin_req_flg == 0 || kakin_ans_flg != 0 || kakin_cancel_flg != 0)
  {
   paint(gameLibWork);
  }
  else if (kakin_req_flg == 6)
  {
   kakin_req_flg = 8;
   Binding.priritec_plugin_init();
   Binding.priritec_point_buy();
  }
  else if (kakin_req_flg == 7)
  {
   kakin_req_flg = 8;
   Binding.priritec_plugin_init();
   Binding.priritec_point_chk();
  }
  else if (kakin_req_flg != 0)
  {
   Binding.priritec_plugin_end();
   kakin_req_flg = 0;
  }
  vib_ctrl();
  // Startup runs 0 (one-time setup), then 1 or 2, then 3, then 4. The default branch therefore
  // first runs on the fourth call after gameMode 0, and on every call after that.
  switch (gameWork.gameMode)
  {
   case 0:
    shared_data.sys_window_flg = KEY_DIR_20;
    shared_data.syswindow_key_on_wait = 0;
    shared_data.crack_flg = crack_chk();
    model_name = Binding.model_name_get();
    xplay_ctrl_init();
    gameWork.gameMode = 1;
    break;
   case 1:
   case 2:
    gameWork.gameMode = 3;
    break;
   case 3:
    // A count of 2 becomes not_flip_cnt_w = 3 in not_flip_cnt_ctrl, which suppresses rendering for
    // three calls.
    gameLibWork.not_flip_cnt = 2;
    gameWork.gameMode = 4;
    break;
   default:
    select_key_view = 0;
    xplay_ctrl();
    if (shared_data.key_spr_not_draw == 0)
    {
     // 545 is 512 + 32 + 1; if any of these bits is set, the pending wait is cleared.
     if ((shared_data.sys_window_flg & 545) != 0)
     {
      shared_data.syswindow_key_on_wait = 0;
     }
     // Because && binds tighter than ||, this reads: wait > 0, or (no 257 bits set and (either
     // KEY_DIR_20 clear, no precious or result menu and KEY_DIR_4 set, or KEY_DIR_ASTER clear)).
     if (shared_data.syswindow_key_on_wait > 0 || ((shared_data.sys_window_flg & 257) == 0 && ((shared_data.sys_window_flg & KEY_DIR_20) == 0 && shared_data.precious_menu_flg == 0 && shared_data.result_menu_flg == 0 && (shared_data.sys_window_flg & KEY_DIR_4) != 0 || (shared_data.sys_window_flg & KEY_DIR_ASTER) == 0)))
     {
      int posX_w, posY_w, sizX_w;
      int select_key_typ = select_btn_typ_get(gameLibWork);
      if (select_key_typ != 0)
      {
       sizX_w = 100;
       // The select key moves right by disp_size_ofs on wider screens. Its size is the image size
       // plus KEY_DIR_28, scaled by sizX_w/100, so at 100 it is unchanged.
       posX_w = 756 + disp_size_ofs;
       posY_w = 448;
       sys_key_req(10, posX_w, posY_w, (get_sys_image_size(0, 0) + KEY_DIR_28) * sizX_w / 100, (get_sys_image_size(0, 1) + KEY_DIR_28) * sizX_w / 100, 1, 2);
      }
      // The stick is hidden while sys_save[KEY_DIR_19] is nonzero; xplay_ctrl sets that entry.
      if (gameLibWork.sys_save[KEY_DIR_16] != 0 && gameLibWork.sys_save[KEY_DIR_19] == 0)
      {
       if ((shared_data.sys_window_flg & KEY_DIR_4) != 0 && shared_data.syswindow_key_on_wait < KEY_DIR_1)
       {
        shared_data.syswindow_key_on_wait = KEY_DIR_1;
       }
       if ((gameLibWork.joy & DEF_KEY_MOVE) == 0)
       {
        shared_data.key_deg = -1;
       }
       posX_w = 14 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
       posY_w = 370 + shared_data.key_disp_ofs[0].ofsY;
       int sizy = 60;
       int size_x = get_sys_image_size(2, 0);
       int size_y = get_sys_image_size(2, 1);
       // Setting 2 scales the stick image to KEY_ALL_WORK_IDX percent.
       if (gameLibWork.sys_save[KEY_DIR_16] == 2)
       {
        size_x = size_x * KEY_ALL_WORK_IDX / 100;
        size_y = size_y * KEY_ALL_WORK_IDX / 100;
       }
       // Keeps key_deg from being reset to -1 after the switch.
       select_key_view = 1;
       sys_key_req_num_tag(0, 6);
       // The hit box is padded by sizy: 30 px on each side, so 60 px larger overall.
       sys_key_req(KEY_DIR_MOVE, posX_w - sizy / 2, posY_w - sizy / 2, size_x + sizy, size_y + sizy, 1, 3);
       if (gameLibWork.menu_return[0] == 0)
       {
        shared_data.menuKeyChk = _KEY_DIR_SOFT1;
       }
      }
     }
     else
     {
      if ((shared_data.sys_window_flg & 1) != 0)
      {
       // Starts at -screen_ofx and spans screen_width, so it also covers the side margins added on
       // wide screens.
       sys_key_req(10, -screen_ofx, 0, screen_width, 640, 2, 2);
      }
     }
     if (gameLibWork.menu_return[0] == 1)
     {
      shared_data.menuKeyChk = _KEY_DIR_SOFT1;
     }
    }
    else
    {
     shared_data.menuKeyChk = _KEY_DIR_SOFT1;
    }
    // Bits 512, 256, 128, 16 and 1 are cleared every frame in the default branch, so whatever sets
    // them must set them again each frame; other bits such as 32 persist.
    shared_data.sys_window_flg = shared_data.sys_window_flg & ~(512 + 256 + 128 + 16 + 1);
    if (shared_data.syswindow_key_on_wait > 0)
    {
     shared_data.syswindow_key_on_wait--;
    }
    break;
  }
  if (select_key_view == 0)
  {
   shared_data.key_deg = -1;
  }
  if (shared_data.key_off_stop_cnt > 0)
  {
   shared_data.key_off_stop_cnt--;
  }
  else
  {
   sys_key_req((-3), -1, -1, -1, -1, 0, 0);
  }
  sys_key_ctrl_end();
  drag_area_clr();
 }
 /// <summary>
 /// Example: not_flip_cnt = 2 gives w = 3, which is decremented to 2 in the same call with the flag
 /// on; the next two calls also set the flag, and the fourth call leaves it at 0. A new request
 /// while w &gt; 0 restarts the count instead of adding to it.
 /// </summary>
 public void not_flip_cnt_ctrl()
 {
  not_render_flg = 0;
  if (gameLibWork.not_flip_cnt > 0)
  {
   gameLibWork.not_flip_cnt_w = (short)(gameLibWork.not_flip_cnt + 1);
   gameLibWork.not_flip_cnt = 0;
  }
  if (gameLibWork.not_flip_cnt_w > 0)
  {
   gameLibWork.not_flip_cnt_w--;
   not_render_flg = 1;
  }
 }
 /// <summary>
 /// typ and ini are narrowed to sbyte (wrapping outside -128..127); the other fields are narrowed
 /// to short.
 /// </summary>
 private class COBWEB_DAT
 {
  public sbyte typ;
  public sbyte ini;
  public short posX;
  public short posY;
  public short sizX;
  public short sizY;
  public short ptntyp;
  public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp)
  {
   typ = (sbyte)_typ;
   ini = (sbyte)_ini;
   posX = (short)_posX;
   posY = (short)_posY;
   sizX = (short)_sizX;
   sizY = (short)_sizY;
   ptntyp = (short)_ptntyp;
  }
 };
 /// <summary>
 /// Holds the array by reference; mapNum is stored without being checked against adr.Length.
 /// </summary>
 private class COBWEB_TBL
 {
  public COBWEB_DAT[] adr;
  public short mapNum;
  public COBWEB_TBL(COBWEB_DAT[] _adr, int _mapNum)
  {
   adr = _adr;
   mapNum = (short)_mapNum;
  }
 };
 private class PTN_DRAW
 {
  public short cnt;
  /// <summary>
  /// The field initializer runs before the constructor body, so indexes 0 and 1 already exist when
  /// they are assigned.
  /// </summary>
  public short[] ptn = new short[2];
  public PTN_DRAW(int _cnt, int ptn1, int ptn2)
  {
   cnt = (short)_cnt;
   ptn[0] = (short)ptn1;
   ptn[1] = (short)ptn2;
  }
 };
 /// <summary>
 /// No constructor, so tbl and cut stay null until they are assigned.
 /// </summary>
 private class GCHR_PTN_CTRL
 {
  public PTN_DRAW[] tbl;
  public short[] cut;
  public short num;
  public short img;
  public short ptn_idx;
  public short ptn_cnt;
 };
 private class COBWEB_TCB
 {
  public sbyte act;
  public sbyte ptn;
  public sbyte ptn_mem; 
  public sbyte par;
  public short timer;
 };
 private class COBWEB_CTRL
 {
  public COBWEB_TCB[] tcb;
  public sbyte typ;
  public sbyte ini;
  public short ptntyp;
  public short posX;
  public short posY;
  public short sizX;
  public short sizY;
  public short mapX;
  public short mapY;
  public short cntX;
  public short cntY;
 }
 /// <summary>
 /// The fixed-size arrays are allocated with the object. The jagged arrays get only their outer
 /// arrays, and key_disp_ofs holds 11 null slots, so key_disp_ofs[0] must be assigned before
 /// game_exec's default branch reads it.
 /// </summary>
 private class SHARED_DATA
 {
  public Int64 menuKeyChk;
  public Int64 analog_key_dir_flg;
  public Int64 analog_key_dir_flg_old;
  public float sound_main_vol;
  public int sound_init_flg;
  public int se_not_req;
  public int sound_all_stop_flg;
  public int _soundFlg;
  public int bgm_no;
  public int bgm_wait;
  public int offwidth;
  public int offheight;
  public int err_code;
  public int enable_vol;
  public int dialog_put_flg;
  public int crack_flg;
  public int spc_record_flg;
  public int touch_sensor_flg;
  public int sys_key_req_wait;
  public int analog_gage_y;
  public int[] all_img = new int[256];
  public int[] analog_gage_x_w = new int[4];
  public int[] analog_gage_y_w = new int[4];
  public int analog_key_dir_idx_old;
  public int spr_req_cnt;
  public int frate_high;
  public int system_nor_font;
  public int system_small_font;
  public int system_font;
  public int sys_window_flg;
  public int[] sys_tex_font = new int[12];
  public int syswindow_key_on_wait;
  public int chr_key_icon_flg;
  public int key_spr_not_draw;
  public int not_chg_bgm;
  public int menu_select_flg;
  public int StringEdgeFlg;
  public int texture_spr_zoom;
  public int main_menu_flg;
  public int menu_str_num;
  public int menu_spr_start_no;
  public int sys_spc_col_flg;
  public int sys_2d_ofs_x;
  public int sys_2d_ofs_y;
  public int fill_tex_no;
  public int map_write_texture;
  public int old_color_r;
  public int old_color_g;
  public int old_color_b;
  public int old_color_a;
  public int now_col;
  public int draw_string_add_x;
  public int code_string_add_x_w;
  public int sys_flag_3gs;
  public int dl_file_per;
  public int dl_file_mode;
  public int chg_bgm;
  public int scr_bgm_stop;
  public int menu_one_select;
  public int _cur_sel_wait;
  public int _selNum;
  public int _cur_next;
  public int _cur;
  public int not_sel_cnt;
  public int key_off_stop_cnt;
  public short menu_ply_idx;
  public short cut_cen_idx;
  public short[,] menu_spr_ptn = new short[4, 4];
  public KeyOfs[] key_disp_ofs = new KeyOfs[11];
  public short draw_counter;
  public int menu_timer;
  public int key_deg;
  public short[] one_draw_efe_idx = new short[10];
  public short efe_req_idx_start;
  public short[] efe_tex_center = new short[436];
  public int efe_pri;
  public int eve_skip_adr;
  public int kyu_timer;
  public int btl_scr_ofs_x;
  public int btl_scr_ofs_x_sub;
  public int btl_scr_ofs_spd;
  public short[] efe_buff_data_x = new short[100];
  public short[] efe_buff_data_y = new short[100];
  public short[] efe_buff_data_z = new short[100];
  public short[] efe_buff_data_flg = new short[100];
  public short[] efe_buff_data_efe_no = new short[100];
  public short[][] btl_skl_snd_req = new short[50][];
  public short[][] btl_skl_snd_req_end = new short[50][];
  public sbyte alpha_mode;
  public sbyte back_shake;
  public sbyte precious_menu_flg;
  public sbyte result_menu_flg;
  public sbyte pause_flg;
  public sbyte scr_bgm_set_flg;
  public sbyte system_key_wait;
  public sbyte sprite_hanten_flg;
  public sbyte effect_data_num;
  public sbyte now_effect_draw_flg;
  public sbyte efe_chr_draw_flg;
  public sbyte wait_ofs;
  public sbyte[][] non_draw_count = new sbyte[5][];
  public sbyte draw_3d_flg;
  public sbyte effect_req_cnt;
  public short[] req_dam_sound = new short[200];
 }
 /// <summary>
 /// -1 marks that no previous move position or key count is recorded.
 /// </summary>
 private void key_old_posi_work_init()
 {
  for (int i = 0; i < 3; i++)
  {
   old_mv_x[i] = old_mv_y[i] = -1;
  }
  old_ev_time = 0;
  sys_key_old_cnt = -1;
  last_mv_x = last_mv_y = -1;
  last_mv_timer = 0;
 }
 /// <summary>
 /// Clears KEY_DIR_23 data flags and 200 texture flags, so each array must be at least that long,
 /// and resets the three GSYS battle flags.
 /// </summary>
 private void obj_del_flg_ini()
 {
  int i;
  for (i = 0; i < KEY_DIR_23; i++)
  {
   cobj_data_del_flg[i] = false;
  }
  for (i = 0; i < 200; i++)
  {
   cobj_tex_del_flg[i] = false;
  }
  GSYS.btl_release_tex_flg = false;
  GSYS.btl_release_tex_flg2 = false;
  GSYS.game_btl_flg = false;
 }
 /// <summary>
 /// Input, camera and menu-key state are reset before sys_key_init and sys_key_req_init are called,
 /// followed by the remaining subsystem initializers.
 /// </summary>
 public void game_sys_init()
 {
  backKeyTrg = backKeyChk = 0;
  backKeyPadFlg = backKeyOnFlg = 0;
  touch_time = 0;
  req_efe_idx = 0;
  cam_shake_time = 0;
  cam_shake_set_id = -1;
  cam_shake_flg = false;
  cam_flush_flg[0] = false;
  cam_flush_flg[1] = false;
  cam_flush_flg[2] = false;
  menuKeyTrg = 0;
  shared_data.menuKeyChk = 0;
  key_old_posi_work_init();
  sys_key_init(640, 960);
  sys_key_req_init();
  obj_del_flg_ini();
  gameLibWork.vib_cnt = 0;
  sjis_tbl_set();
  asdivineHCanvas(gameLibWork);
  menu_init();
  pinch_flg = 0;
 }
 /// <summary>
 /// Calls Handheld.Vibrate once per frame while vib_cnt is positive; vib_cnt = 3 produces three
 /// calls.
 /// </summary>
 public void vib_ctrl()
 {
  if (gameLibWork.vib_cnt > 0)
  {
   UnityEngine.Handheld.Vibrate();
   gameLibWork.vib_cnt--;
  }
 }
 /// <summary>
 /// Aspect at or below 1.5 keeps 960. At or below about 1.667 the width is 1067, with ofx
 /// (1067-960)/2 = 53 in integer division. Wider screens use 1136: for example, 1920x1080 gives
 /// 1.78, so ofx is 88, disp_size_ofs is 80 and screen_type is 2.
 /// </summary>
 public void set_screen_size()
 {
  screen_width = 960;
  screen_height = 640;
  screen_ofx = 0;
  screen_ofy = 0;
  screen_rotate = 0;
  screen_type = 0;
  disp_size_ofs = 0;
  set_draw_ofs(0, 0);
  float disp_asp = (float)Glb.Wk.main_camear.pixelWidth / Glb.Wk.main_camear.pixelHeight;
  if (1.5f >= disp_asp)
  {
  }
  else if (1.6666666f >= disp_asp)
  {
   screen_width = 1067;
   screen_ofx = (screen_width - 960) / 2;
   disp_size_ofs = KEY_DIR_18;
   set_draw_ofs(screen_ofx, 0);
   screen_type = 1;
  }
  else
  {
   screen_width = 1136;
   screen_ofx = (screen_width - 960) / 2;
   disp_size_ofs = 80;
   set_draw_ofs(screen_ofx, 0);
   screen_type = 2;
  }
 }
 /// <summary>
 /// Runs from gameMode 0. Starting the counter at 0 makes the first xplay_ctrl call poll
 /// immediately.
 /// </summary>
 private void xplay_ctrl_init()
 {
  xplay_flg = xplay_chk();
  xplay_chk_cnt = 0;
 }
 /// <summary>
 /// With xplay_flg set, xplay_key_chk is polled once every KEY_DIR_18 + 1 calls, and its result is
 /// copied into sys_save[KEY_DIR_19] and icade_btn_on_cnt (99999 or 0). Without xplay_flg, the
 /// entry simply follows whether icade_btn_on_cnt is positive.
 /// </summary>
 private void xplay_ctrl()
 {
  if (xplay_flg != 0)
  {
   if (xplay_chk_cnt == 0)
   {
    int kin = xplay_key_chk();
    if (kin != 0)
    {
     // The entry is written only when its value changes.
     if (gameLibWork.sys_save[KEY_DIR_19] == 0)
     {
      gameLibWork.sys_save[KEY_DIR_19] = 1;
     }
     icade_btn_on_cnt = 99999;
    }
    else
    {
     if (gameLibWork.sys_save[KEY_DIR_19] != 0)
     {
      gameLibWork.sys_save[KEY_DIR_19] = 0;
     }
     icade_btn_on_cnt = 0;
    }
    xplay_chk_cnt = KEY_DIR_18;
   }
   else
   {
    xplay_chk_cnt--;
   }
  }
  else if (icade_btn_on_cnt > 0)
  {
   if (gameLibWork.sys_save[KEY_DIR_19] == 0)
   {
    gameLibWork.sys_save[KEY_DIR_19] = 1;
   }
  }
  else
  {
   if (gameLibWork.sys_save[KEY_DIR_19] != 0)
   {
    gameLibWork.sys_save[KEY_DIR_19] = 0;
   }
  }
 }
}
