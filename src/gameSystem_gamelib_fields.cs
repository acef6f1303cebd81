/*
 * Holds the mutable state shared by the game's key input, screen and map scrolling, field
 * movement, message scripting, menus, battle flow, effect editing and camera setup, as public
 * instance fields of the nested GameLib class. No field has an initializer and no constructor or
 * method is declared here. A new GameLib therefore starts with every number at zero, every bool
 * false, every string, array and GameObject null, and every Vector3 and Quaternion all zero. Any
 * code holding the instance can read or write any field in any order, and nothing here validates,
 * clamps or synchronizes those writes. UnityEngine is imported for the GameObject, Vector3 and
 * Quaternion fields.
 */
using UnityEngine;

public partial class gameSystem {

	public partial class GameLib
	{
		/// <summary>
		/// sbyte holds only -128 to 127, and C# arithmetic on it yields an int. Storing a result
		/// back needs an explicit cast, which in the default unchecked context wraps out-of-range
		/// values; for example (sbyte)128 is -128. The same applies to every sbyte field below.
		/// </summary>
		public sbyte lock_flg;
		/// <summary>
		/// Starts as null, not an empty string. Concatenation with + treats null as empty, but a
		/// member call such as Length throws NullReferenceException until a value is assigned.
		/// </summary>
		public string num_str_buff;	// 数字を文字にするバッファ
		/// <summary>
		/// A short counter. Incrementing it with ++ past 32767 wraps to -32768 in an unchecked
		/// context, so a long-press count kept here has that ceiling.
		/// </summary>
		public short next_not_flip_cnt;		// 長押し回数
		public string str_buff;	// ソフト側で使用
		/// <summary>
		/// The key fields from here to _joyOld are long, 64 bits wide. KeyBuff, ONKeyBuff and
		/// UNKeyBuff further down are int, so moving one of these values into them needs an
		/// explicit cast, which keeps only the low 32 bits.
		/// </summary>
		public long key;	// キーを押した瞬間（キーを流してはいけない時に使用）
		public long joy_chk;	// 長押し判定時間
		public long joy_memo;	// キーを長押しした記録
		public long joyCnt;
		public long joySripKey;
		public long joy_mem;
		public int _not_key_cnt;
		/// <summary>
		/// Differs from joyOld only by the leading underscore. The two are separate long fields, so
		/// writing one leaves the other unchanged.
		/// </summary>
		public long _joyOld;
		
		// フォントサイズ系
		public int fontHeight;
		public int fonty;
		/// <summary>
		/// An int kept apart from the byte game_end_flg and end_idx and the bool battle_end_flg.
		/// Assigning any one of them does not update the others.
		/// </summary>
		public int endFlg;
		public int _cur_before;	// カーソル前回
		public int menu_one_select_cnt;	// 選択肢
		/// <summary>
		/// _offwidth and _offheight are distinct from offWidth and offHeight further down. C# is
		/// case-sensitive, so these are four independent ints.
		/// </summary>
		public int _offwidth;
		public int _offheight;
		
		public int bold_flg;
		public int bold_col;
		public int bold_flg_type;
		
		// スクリーンサイズ
		public int width;	// スクリーン横サイズ
		/// <summary>
		/// width/height, scrn_width/scrn_height and scr_put_size_x/scr_put_size_y are separate int
		/// pairs. Nothing in this class keeps them in step, so a change of screen size has to be
		/// written to each pair its readers use.
		/// </summary>
		public int height;	// スクリーン縦サイズ
		
		public int _sensor_pause_flg;
		/// <summary>
		/// _pause_flg, Pause_flg, btl_pause_flg, key_pause_flg and _sensor_pause_flg are five
		/// independent fields of int or sbyte. Setting one has no effect on the others.
		/// </summary>
		public int _pause_flg;
		
		public long srnd_num;
		public long srnd2_num;
		public int vib_cnt;
		/// <summary>
		/// byte is unsigned, 0 to 255. Decrementing a zero byte with -- wraps to 255 in an
		/// unchecked context.
		/// </summary>
		public byte game_end_flg;	// 共通ゲーム終了フラグ
		/// <summary>
		/// The three listed states, 0, 1 and 2, fit easily in a byte. Because the field starts at
		/// 0, a fresh instance already reads as the first state.
		/// </summary>
		public byte end_idx;	// ゲーム終了処理用 0:ゲーム終了処理開始 1:エラー表示 2:終了処理を完了
		
		public long joyKeyOld;	// 前回のキー情報
		public long joy;	// リアルタイムにキーを押されているか
		public long joyTrg;	// キーを押した瞬間
		/// <summary>
		/// joyAdd, joyAddTrg and joyAddOld form a second current/trigger/previous triple beside
		/// joy, joyTrg and joyOld. The two triples are independent storage.
		/// </summary>
		public long joyAdd;
		public long joyAddTrg;
		public long joyAddOld;
		public long joy_wait;
		public long joyOld;	// 1つ前に押されていたキー
		public int mnuFlg;	// 共通メニューを開いているか
		public int gamPha;	// 共通ゲーム内フェーズ
		public short not_flip_cnt;	// 前回から何回同じキー情報が続いているか
		/// <summary>
		/// A short like next_not_flip_cnt and not_flip_cnt, so the same 32767 ceiling and wrap
		/// apply to this count.
		/// </summary>
		public short not_flip_cnt_w;	// 前々回から何回同じキー情報が続いているか
		public short btl_ply_max;
		public int dialogFlg;	// メッセージウィンドウを開いている時フラグ
		public sbyte sys_key_req_hosei_flg;
		/// <summary>
		/// Both bools start false and keep their last assigned value until code assigns them again.
		/// </summary>
		public bool gamIniFlg;
		public bool gamIniFlg2;
		
		public long joyOffTrg;
		public long joyNowTrg;
		
		// マップ関連
		public short map_size_x;
		public short map_size_y;
		public short map_put_size_x;
		public short map_put_size_y;
		/// <summary>
		/// Products of these short sizes, such as map_size_x * map_cel_size, are computed as int
		/// and don't overflow there. Storing such a product back into a short needs a cast and
		/// wraps above 32767; for example 200 * 200 = 40000 becomes -25536.
		/// </summary>
		public short map_cel_size;
		public short map_cel_line_x;
		public short mini_map_put_size_x;
		public short mini_map_put_size_y;
		public short mini_map_pos;
		public sbyte mini_map_wait;
		
		public short map_emy_flg;
		public int map_rewrite_flg;
		public int map_reload_flg;
		
		public int scr_tobi_flg;
		public int scr_loop_flg;
		
		public int scr_x;
		public int scr_y;
		public int scr_min_x;
		public int scr_min_y;
		public int scr_max_x;
		/// <summary>
		/// scr_min_x/scr_max_x and scr_min_y/scr_max_y all start at 0. Until they are assigned, min
		/// equals max, and clamping scr_x or scr_y between them gives 0.
		/// </summary>
		public int scr_max_y;
		public int scr_put_size_x;
		public int scr_put_size_y;
		
		
		public short map_addx;
		public short map_addy;
		public short map_next_x;
		public short map_next_y;
		/// <summary>
		/// An sbyte counter, so values above 127 cannot be held without wrapping.
		/// </summary>
		public sbyte map_mov_cnt;
		public sbyte map_ask_flg;
		public int map_tim_cnt;
		public sbyte enco_chk_flg;
		
		public int scr_put_dot_size_x;
		public int scr_put_dot_size_y;
		
		public int scr_ofs_x;	// ウィンドウオフセット
		public int scr_ofs_y;
		public int btl_scr_mode;
		
		public int mini_scr_x;
		public int mini_scr_y;
		public int mini_scr_put_size_x;
		public int mini_scr_put_size_y;
		public int mini_scr_put_dot_size_x;
		public int mini_scr_put_dot_size_y;
		
		
		public int v2_scr_idx;
		public int v2_scr_chr;
		public sbyte scr_stop_cnt;	// スクロール停止カウンタ
		
		public sbyte genFlg;	// セーブデータ読み込み
		public sbyte delFlg;
		public int genCnt;
		public int ONKeyBuff;	// キーのOn
		public int KeyBuff;	// 現在のキー状態
		/// <summary>
		/// ONKeyBuff, KeyBuff and UNKeyBuff are int, unlike the long joy fields. Comparing an int
		/// with a long promotes the int to long, but assigning a long to an int needs a cast.
		/// </summary>
		public int UNKeyBuff;	// キーのOff
		
		public short draw_gage_flg;
		public short draw_gage_len;
		
		/// <summary>
		/// _init_flg and init_flg, declared further down, are separate ints. Setting one leaves the
		/// other at its own value.
		/// </summary>
		public int _init_flg;	// 起動直後フォントを設定できないための処理
		public int sysTim;
		public int curTim;
		public int curTim2;
		public int gamMod;
		/// <summary>
		/// gamMod and gamModNext are two plain ints. Copying gamModNext into gamMod is an ordinary
		/// assignment, and nothing here performs it automatically.
		/// </summary>
		public int gamModNext;
		public int errNum;
		
		public int bk_gamPha;	// 戦闘はフィールドに戻るけどメモリ配置はそのままであるのでメインのフェーズは変えないように
		public int bk_bgm;
		public int bk_bgm2;
		
		public string _jump_url;
		/// <summary>
		/// Both strings start null. Code that opens, compares or measures them has to allow for
		/// null until they are assigned.
		/// </summary>
		public string _jump_url2;
		
		public int mov_vec;
		public int mov_joy_old;
		/// <summary>
		/// An sbyte count, limited to 127 before wrapping.
		/// </summary>
		public sbyte joyCnt_cnt;
		public int key_stat;	// キー反応処理状況
		
		public bool intFlg;
		public bool _intEve;
		
		// 文字色処理
		public int now_col;	// 現在の文字色
		public int huti_col;	// 縁取り色
		/// <summary>
		/// now_col, huti_col and shadow_col are three independent int colour values. Changing the
		/// text colour does not change the outline or shadow colour.
		/// </summary>
		public int shadow_col; // 影色
		public int paint_flg;
		public int paint_mode;
		
		public bool now_not_flip_flg;
		
		/// <summary>
		/// Differs from _pause_flg only in case and underscore. C# treats them as two separate
		/// fields.
		/// </summary>
		public int Pause_flg;	// ポーズ可能かどうか
		
		public int ret_title;
		
		public sbyte paint_sub_flg;	// 煙などを歩いた時自分も歩いたことにして表示した時にBGをぼかす表示
		
		public sbyte spr_trew_flg;	// 選択時の仮描画フラグ spr2自体をオフにして下のSPRを表示させる (パレットエディターにも影響)
		
		public sbyte key_pause_flg;	// キー入力制限フラグ
		public sbyte quick_save_flg;
		public sbyte quick_save_cansel;
		
		public sbyte dialog_disp_flg;
		
		public int btl_pause_flg;	// 戦闘画面でのポーズフラグ
		
		public int dia_sub_str_col_num;
		
		public int diaTim;
		
		public int selNum;	// 選択ウィンドウ選択肢
		/// <summary>
		/// Each sel* field from selNum to selLoopMode has a bk_ twin of the same int type. Saving
		/// and restoring all five pairs carries a full selection state; restoring only some leaves
		/// the rest at their current values.
		/// </summary>
		public int bk_selNum;
		
		public int selMax;
		public int bk_selMax;
		
		public int selVec;
		public int bk_selVec;
		
		public int selXlen;	// 種類
		public int bk_selXlen;
		
		public int selLoopMode;	// ループ制御
		public int bk_selLoopMode;
		
		public int selOpt;
		/// <summary>
		/// selOpt and selOptSta have no bk_ copies, unlike the sel* fields above them.
		/// </summary>
		public int selOptSta;
		
		public int menu_sel;	// ソフト側のみで使用するメニューカーソル
		public int snd_wait;
		public int pause_bgm_flg;	// 戦闘時決着がつきそうならBGMを止める処理
		public int vib_time_cnt;
		
		public int offWidth;
		public int offHeight;
		
		public long startGameTime;	// ゲーム開始時間
		/// <summary>
		/// startGameTime and suspendTime are long. The difference of two such times is also long,
		/// and casting it to int drops the upper bits once it exceeds 2147483647.
		/// </summary>
		public long suspendTime;	// ゲームサスペンド時の時間
		
		public bool snow_btl_map_flg;
		
		public int draw_tex_scale;
		
		/// <summary>
		/// The condition in the comment is not enforced by this field; it is only an sbyte flag
		/// that starts at 0.
		/// </summary>
		public sbyte taiken_save_flg;	// 体験版データをスマホに保存できるか(保存できるのはゲーム進行度60%経過後)
		
		// シフトキー処理
		public int sftKeyChg;
		public int sftKeyNum;
		public int sftKeyChg2;
		public int sftKeyNum2;
		
		public int bk_sftKeyChg;
		/// <summary>
		/// bk_sftKeyChg and bk_sftKeyChg2 save only the Chg values. sftKeyNum and sftKeyNum2 have
		/// no saved copies.
		/// </summary>
		public int bk_sftKeyChg2;
		
		// セーブデータ読み込み
		public sbyte shpFlg;	// セーブデータがあるか調べる
		/// <summary>
		/// shpFlg, datLodFlg and ttlDsp are sbyte flags that start at 0.
		/// </summary>
		public sbyte datLodFlg;
		public sbyte ttlDsp;
		
		public bool cut_cen_data_flg;
		public sbyte cut_cancel_flg;
		
		public bool map_op_del_flg;
		
		public sbyte get_res_mode;
		public sbyte get_res_mode_idx;
		
		
		// 演出系
		public int efe_draw_time;
		public int efe_draw_st_time;
		public int efe_draw_flg;
		public int efe_draw_spd;
		public int efe_draw_next_bg;
		public int efe_draw_key_wait;
		/// <summary>
		/// The efe_draw_* values are int, while map_effect_mode is short. Assigning an int into it
		/// needs a cast and wraps above 32767.
		/// </summary>
		public short map_effect_mode;
		
		// 画像シェーダー以外の変数
		public short draw_req_alpha;
		
		// クレジット
		public int credit_timer;
		/// <summary>
		/// credit_timer and credit_idx are int, while credit_img_idx and credit_img_idx2 are sbyte
		/// and so hold at most 127.
		/// </summary>
		public int credit_idx;
		public sbyte credit_img_idx;
		public sbyte credit_img_idx2;
		
		public int mapNum;
		public int fldNum;
		/// <summary>
		/// mapNum, fldNum and plaNum are int. The short mapNumDsp and plaNumDsp further down need
		/// casts to receive them and hold only up to 32767.
		/// </summary>
		public int plaNum;
		
		// セーブ処理
		public sbyte proPha;	// プログレスバーフェーズ
		/// <summary>
		/// pro_fill_ht and pro_str_idx are short, and proPha is sbyte, so each is bounded by its
		/// type.
		/// </summary>
		public short pro_fill_ht;	// プログレスバー高さ
		public short pro_str_idx;	// プログレスバー枠の揺らす変数
		/// <summary>
		/// An int total. Summing prices past 2147483647 wraps to a negative value in unchecked
		/// arithmetic.
		/// </summary>
		public int shop_all_price;
		
		public sbyte datIni;
		
		public short have_item_list_max;
		public short now_list_cnt_max;
		
		public sbyte continue_flg;
		public sbyte con_mst_flg;	// つづきから
		
		// ワープ
		public sbyte worpFlg;
		/// <summary>
		/// The warp destination spans int worpPosX/Y/Z, sbyte worpMuki, int worpMap and sbyte
		/// worpWalk. worpPosXSub, worpPosYSub and worpMukiSub further down form a second,
		/// independent set.
		/// </summary>
		public int worpPosX;
		public int worpPosY;
		public int worpPosZ;
		public sbyte worpMuki;
		public int worpMap;
		public sbyte worpWalk;
		public sbyte map_worp_cnt;
		public sbyte map_worp_make_flg;
		
		public sbyte help_idx;
		public sbyte help_sub_idx;
		public short help_idx_sta;	// ヘルプ
		public short save_item_hp;	// 中断時状態
		/// <summary>
		/// save_item_hp and save_item_hp_max are both short, so a value above 32767 cannot be kept
		/// here without wrapping.
		/// </summary>
		public short save_item_hp_max;
		public short save_item_stat;
		public short save_item_chr_idx;
		public sbyte clr_save_flg;
		
		
		public int scrn_width;
		/// <summary>
		/// Separate from width and height above; see the note there.
		/// </summary>
		public int scrn_height;
		
		public int k_skl_idx;
		
		public int bh_item_list_max;	// BHで表示する際のリストの数
		
		public sbyte btbg_kousei_tbl_idx;
		
		public short input_chr_no;	// 名前入力
		public short name_input_idx;	// 名前入力
		public short name_input_mode;
		public short name_input_cnt;
		public short name_input_csr_x;
		public short name_input_csr_y;
		/// <summary>
		/// The name-input cursor position and state are short values that all start at 0.
		/// </summary>
		public short name_input_on_flg;
		public sbyte leader_kouka;
		
		// 画像表示関連
		public sbyte efe_wait_pha;
		public sbyte efe_wait_worp_muki;
		public short efe_wait_worp_x;
		public short efe_wait_worp_y;
		public sbyte ply_stat_draw_flg;	// パーティステータスを描画するかどうか
		public sbyte gage_disp_flg;
		
		public bool atk_hit_draw_flg;
		public bool atk_hit_draw_flg2;
		public bool atk_hit_draw_flg_chk;
		/// <summary>
		/// Four independent bools; the _chk variants are not derived from the plain flags.
		/// </summary>
		public bool atk_hit_draw_flg_chk2;
		
		public sbyte camera_num;
		public int tex_draw_mode;	// グラフィック描画方法
		
		// 画像カメラ処理
		public int efe_cam_idx;
		public int efe_cam_time;
		
		// グラフィック表示関連
		public short trans_mode;	// 汎用パーティクルの透過方法
		/// <summary>
		/// An int despite holding a yes/no meaning in its comment. Any nonzero value is distinct
		/// from 0, and no bool conversion happens automatically.
		/// </summary>
		public int nearest_mode;	// 最近傍判定するかどうか
		public short color_kye_mode;	// 透過処理指定
		
		
		public int logo_idx;
		public int logo_cnt;
		public int fade_cnt;
		
		// 処理落ち考慮
		public int sync_time;
		/// <summary>
		/// Separate from _init_flg; see the note there.
		/// </summary>
		public int init_flg;
		
		public long srnd_x;
		public long srnd_y;
		public long srnd_z;
		public long srnd_w;
		
		// 通信エラー時用
		public short recordstore_err;	// セーブ、ロード時のフラグ
		
		public int crc_table_computed;
		
		public int gamPhaMem;
		
		public int debIdx;
		
		public int debExpFlg;
		public int debSklExpFlg;
		public int debBtlFlg;
		public int debGldNum;
		public int debBsklNum;
		public int debComIdx;
		public int debRituMax;
		public int debItemMax;
		
		public int debIdxSta;
		
		// ゲームメイン関連
		public int player_walk_end_flg;
		/// <summary>
		/// A short, while related counts such as eve_chr_num further down are int.
		/// </summary>
		public short eveChrCnt;
		public int pshChr;
		public short scr_btl_field;
		public short keep_btl_field;
		public short gousei_kekka_item;
		public short gousei_kingaku;
		public sbyte keep_data_chk_start;
		
		
		// 戦闘関連
		public sbyte btl_chart_draw_cnt;	// 行動表しか描画しないモードなど
		
		public int btl_pha;
		/// <summary>
		/// btl_pha and kepp_btl_pha are separate ints. Saving a phase into kepp_btl_pha copies the
		/// value, and later changes to btl_pha do not affect it.
		/// </summary>
		public int kepp_btl_pha;
		
		public int ret_btl_pha_idx;
		public int btl_get_exp;
		public int btl_get_gold;
		public int btl_get_exp_bonus;
		/// <summary>
		/// Experience and gold rewards with their bonuses are int, but the skill-point reward and
		/// its bonus are short. Adding an int amount to the short fields requires a cast and wraps
		/// above 32767.
		/// </summary>
		public int btl_get_gold_bonus;
		public int btl_effect;
		
		public int skillIdxSta;
		
		public int moji_time;	// 文字の表示時間用
		public int dam_ani_time;
		
		public int btl_damage_point;
		
		public int all_damage_point;
		
		public short btl_get_skill_point;
		public short btl_get_skill_point_bonus;
		public short keep_get_sp;
		public short btl_mst_max;	// モンスター数
		/// <summary>
		/// Attack_Target and keep_Target are short indices, so a negative value read as an array
		/// index throws IndexOutOfRangeException.
		/// </summary>
		public short Attack_Target;	// 攻撃対象
		public short keep_Target;
		
		public short renkei_chr_idx;
		public short now_turn_chr;
		public short btl_chr_death;
		public short btl_ply_death;
		public short btl_act_stn_time;
		public short other_flg;
		
		public sbyte emy_takara_num;
		public sbyte emy_iwa_num;
		
		public short battle_efe_idx;
		
		public bool emy_escape_off;
		public bool revival_cancel_flg;
		public bool heal_chansel_flg;
		
		public short loop_exp_point;
		public short rare_percentage_up;
		/// <summary>
		/// btl_total_dam is long, while btl_damage_point and all_damage_point are int. Adding an
		/// int to it widens implicitly, but copying the total into an int needs a cast and drops
		/// bits above 2147483647.
		/// </summary>
		public long btl_total_dam;
		public short btl_toppa_klv;
		public bool ren_efe_req_flg;
		
		public short speak_tbl_idx;
		
		public short btl_shouhi_hp;
		public short btl_shouhi_ep;
		
		public short btl_all_trun;
		public short advice_str_max;
		public short result_ani_time;
		
		public short get_bskill_num;
		
		public short skl_combo_num;
		public short skl_combo_draw_num;
		public short skl_combo_draw_num_sub;
		
		public short keep_use_item_no;
		public short keep_use_item_chr;
		
		public short act_chr_idx;
		public short dam_req_idx_max;
		public short dam_req_idx_max_kp;
		
		public short tag_set_idx_max;
		
		public short snd_set_idx_max;
		
		public short skl_combo_draw_num_max;
		public short stan_chk_dam_idx;
		
		public sbyte stan_skill_list_idx;
		
		public sbyte btl_acm_mov_wait;
		public sbyte keep_atk_wait;
		public sbyte keep_snd_wait;
		
		public sbyte keep_act_chr_idx;
		/// <summary>
		/// Indices kept as sbyte, such as keep_act_chr_idx and dam_req_idx, can address at most 127
		/// positions. They convert to int implicitly when used as array indices, and a negative
		/// value throws.
		/// </summary>
		public sbyte dam_req_idx;
		
		public sbyte btlaniTime;
		public sbyte btlaniTime2;
		public sbyte btlemyTime;
		public sbyte startbtlaniTime;
		public sbyte btldeathTime;
		public sbyte result_wait;
		public sbyte get_item_wait;
		public sbyte win_ani_wait;
		public sbyte com_ani_wait;
		public sbyte sys_win_tim;
		/// <summary>
		/// The wait and time counters here are sbyte, so a countdown can start at most at 127, and
		/// decrementing below -128 wraps to 127.
		/// </summary>
		public sbyte atk_btl_wait;
		
		public sbyte forward_cnt;
		public sbyte back_cnt;
		public sbyte get_item_cnt;
		public sbyte area_check;
		public sbyte skl_fast_area;	// スキル開始判定（レイヤー判定不具合対策）
		
		public sbyte keep_ev_no;
		public sbyte keep_ev_chr;
		
		public sbyte result_phase;
		public sbyte btl_renkei_target;
		public sbyte ran_move_tag_tbl_idx;
		public sbyte ran_move_mode;
		
		public sbyte btl_move_wait;
		public sbyte dam_draw_position;
		
		public sbyte double_atk_death_time;
		public sbyte reflect_cnt;
		public sbyte reflect_cnt_keep;
		
		public sbyte atk_dam_late;
		public sbyte sub_win_idx;
		
		public sbyte kakuri_chr_idx;
		public short efe_chk_cnt;	// リソース読み込み失敗で止まる対策
		public sbyte mov_chk_cnt;
		
		public sbyte btl_warp_flg;
		
		public sbyte dice_set_num;
		
		public sbyte get_exp_late;
		public sbyte get_gold_late;
		public sbyte get_exp_late2;
		public sbyte get_gold_late2;
		
		public sbyte tate_fast_tag;
		
		public sbyte damage_wait;
		public sbyte keep_bgm_no;
		/// <summary>
		/// The only float in this run of sbyte fields. Mixing it with them in arithmetic produces a
		/// float, which needs a cast to go back into an sbyte.
		/// </summary>
		public float atk_pos_z_kp;
		public sbyte keep_bgm_wait;
		public sbyte sp_win_flg;
		public sbyte bcombo_num_max;
		public sbyte bcombo_num_idx;
		public sbyte rand_inori_no;
		
		public sbyte livera_draw_idx;
		public sbyte livera_chr_idx;
		public sbyte takara_num;
		public sbyte takara_op_ani_wait;
		public sbyte tag_area_draw_wait;
		public sbyte stan_efe_idx;
		public sbyte dam_draw_num;
		public int keep_skl_no;
		
		public bool stan_moji_draw_flg;
		public bool yell_chr_del_flg;
		public bool drain_cam_set_flg;
		public bool fa_tuika_dam_flg;
		public bool btl_sp_up_flg;
		public bool btl_gold_up_flg;
		public bool btl_exp_up_flg;
		public bool emy_wlong_flg;
		public bool takara_op_end;
		public bool skl_combo_num_flg;
		public bool attack_hit_flg;	// 通常攻撃のダメージ用フラグ
		public bool btl_end_flg;
		public bool back_draw;
		public bool ncall_flg;
		public bool effect_draw_end;
		public bool btl_menu_flg;
		public bool turuhasi_flg;
		public bool death_dam_req_flg;
		public bool btl_esc_flg;
		public bool konran_tag_chg_flg;
		public bool btl_all_esc_flg;	// キャラが全員死んだどうか
		public bool draw_dam_num_chk;
		public bool battle_flg;
		public bool jskl_set_flg;
		public bool btl_auto_flg;
		public bool battle_end_flg;
		public bool btl_auto_chg_flg;
		public bool chr_move_flg;
		public bool flash_req_flg;
		public bool btl_ranaway_flg;
		public bool btl_auto_flg_chg_chk_flg;
		public bool result_start_flg;
		public bool kaiwa_flg;
		public bool inferno_flg;
		public bool draw_name_flg;
		public bool skill_end_keep_flg;
		public bool rengeki_flg;
		public bool esc_win_flg;
		public bool death_set_flg;
		public bool kakure_end_flg;
		public bool emy_attack_flg;
		public bool non_act_flg;
		public bool mahi_sleep_flg;
		public bool sensei_flg;
		public bool fuiuchi_flg;
		public bool boss_cam_flg;
		public bool dam_limit_flg;
		public bool kabau_flg;
		public bool dam_ref_flg;
		public bool atk_auto_flg;
		public bool action_two_flg;
		public bool heel_flg;
		public bool kakuri_chk_flg;
		public bool ran_dam_flg;
		public bool nor_atk_heel_flg;
		public bool tag_set_flg;
		public bool win_ret_ani_flg;
		public bool nakama_kougeki_flg;
		public bool btl_result_flg;
		public bool res_bonus_end_flg;
		public bool act_chr_flg;
		public bool bcombo_ply_flg;
		public bool hoshoku_flg;
		/// <summary>
		/// Every battle flag in this block is an independent bool starting false. None is computed
		/// from another, and each keeps its last value until code assigns it again.
		/// </summary>
		public bool semi_auto_flg;
		
		public bool stan_skill_list_draw_flg;
		public bool jakuten_zoku_hit;
		
		public bool repeat_flg;
		public bool repeat_end_flg;
		public bool she_hit_flg;
		public bool she_miss_flg;
		public bool jyogai_flg;
		public bool zenmetu_flg;
		public bool subsuteyu_flg;
		public bool skill_execute_flg;
		public bool skill_eisyou_flg;
		public bool non_pos_reset_flg;
		
		public bool auto_lock_flg;
		public bool btl_main_loop_flg;	// 次行動を待つ間のループ
		
		public bool skill_dam_up_flg;	// スキルによるダメージ上昇フラグ（排除２のため）
		public bool atk_critical_flg;	// 弱点属性クリティカルフラグ
		public bool repeat_cancel_flg;	// 連撃セリフ不可フラグ
		
		public sbyte steal_msg_idx;
		public sbyte steal_msg_draw_idx;
		/// <summary>
		/// steal_msg_idx and steal_msg_draw_idx are sbyte, and steal_msg_flg is a bool. The three
		/// are set separately.
		/// </summary>
		public bool steal_msg_flg; //武器強奪を披露フラグ
		
		public sbyte btl_retry_flg;	// 戦闘リトライ
		
		/// <summary>
		/// A short average level; an average computed in int arithmetic truncates toward zero
		/// before being stored, so 7 / 2 gives 3.
		/// </summary>
		public short ply_lv_ave;
		public sbyte skill_exec_pha;
		public short dam_ref_cnt;
		
		public short btl_jinkei_type;
		
		public short btl_item_show_flg;
		
		public short result_skill_get_time;
		
		public short btl_turn_cnt;
		
		public sbyte senjyutu_efe_draw_flg;
		
		public short command_ini_wait_time;
		
		// 各抵抗用ダメージ限界値
		public int btl_damage_sp_point;	// sp
		
		public bool death_fast_flg;
		
		// ブラックローズ専用
		public short ncall_idx;
		/// <summary>
		/// bikubiku_flg is a short, not a bool, so code checking it compares against numbers rather
		/// than true or false.
		/// </summary>
		public short bikubiku_flg;
		public bool tokkou_flg; //ブラックローズ特攻に専用のカウントフラグ
		public short tokkou_call_idx;
		public short tokkou_skill_no;
		public short tokkou_escape_per;
		
		// 囲い文字
		public int btl_moji_flg;
		
		public int btl_com_dat;
		public int btl_short_cut_num;
		public sbyte fast_make_emy_cnt;	// 逃げられないモンスター
		
		// ルシフェリン・シャーマン（創世記戦闘エフェクト）処理変数
		public GameObject lboss_gokou_id;	// ルシフェリンシャーマンの足をカットするIDを保持しておく変数
		
		public short use_zoku_max;
		
		public bool skl_effect_on;
		
		public sbyte ambient_light_chg_tim;
		
		// 最強魔法×２討伐時
		public short yell_skill2;
		/// <summary>
		/// yell_skill2/3 and yell_tag2/3 are four independent short values.
		/// </summary>
		public short yell_skill3;
		public short yell_tag2;
		public short yell_tag3;
		
		public short yell_tag_keep;
		
		public short btl_emy_max;
		
		public short btl_chr_max;
		
		// 無限護符連続使用時キャンセル処理変数
		public sbyte senjyutu_cancel_flg;
		
		public bool atk_tuigeki_flg;
		public sbyte keep_tuigeki_idx;
		public sbyte top_tag_idx;
		public sbyte dam_req_num;
		public bool btl_efe_cam_roll_flg;
		
		public short btl_in_voi_idx;	// 入場時のセリフ出力IDx
		public sbyte btl_voi_road_idx;	// 入場時のセリフ道路ID
		public sbyte btl_voi_road_idx2;	// 入場時のセリフ道路ID
		public sbyte btl_voi_boss_idx;	// 入場時のセリフ個別ID
		public short btl_voi_boss_no;	// ボスならあの娘か
		/// <summary>
		/// The entry-voice request is a bool. The road, boss and index values beside it are sbyte
		/// or short and start at 0.
		/// </summary>
		public bool btl_in_voi_req_flg;	// 入場ボイスするかどうかのフラグ
		
		public sbyte fast_emy_num;
		
		public short btl_counter_use_idx;
		
		public int btl_emy_sum_damage;
		public short btl_act_chr_idx;	// 行動するキャラ（敵）
		public short btl_skill_idx_bak;
		public string btl_msg_log_tbl;
		/// <summary>
		/// Single string fields that start null. Appending with + works from null, but member calls
		/// need an assigned value.
		/// </summary>
		public string btl_msg_log_tbl2;
		
		public int btl_shouhi_agp_num;
		public short btl_msg_log_time;
		public short btl_msg_log_time2;
		
		public bool btl_skl_msg_flg;
		public bool half_dam_hit_flg;
		public bool rand_dam_req_flg;
		public bool big_emy_flg;
		public bool leader_emy_flg;
		public bool emy_heni_flg;
		public bool emy_taru_iwa_flg;
		public bool btl_in_boss_voi_flg;
		public bool atk_rot_req_flg;
		
		public sbyte btl_start_mov_wait;
		public sbyte btl_com_roll;
		public sbyte btl_com_roll_time;
		
		/// <summary>
		/// An int copy of skill points. Because it is a value copy, later changes to the source do
		/// not reach it.
		/// </summary>
		public int btl_keep_sp;	// スキルポイントをリザレクトで復活させないように待避させる用
		
		public int ref_dam_pt;
		public int move_chr_cnt;
		public int move_act_flg;
		public int move_lop_chr;
		public int move_aft_eve;
		public int npc_eve_req;
		
		public sbyte time_stop_flg;		// 時間止めの規定フラグ
		public short time_stop_idx;		// 時間止めの初期値
		public short time_stop_idx_max;	// 時間止めの指定回数
		public short tag_cur_pos_max;	// タグを規定の位置に戻すだけの処理になっているので、全てのタグを戻したら抜け出す処理
		public short turn_command_pha;
		public short turn_command_idx;
		public short turn_stat_chk_cnt;	// 行動できないカウント
		public short turn_command_ret_flg;
		/// <summary>
		/// turn_command_ret_flg and turn_end_flg are short rather than bool, so any nonzero value,
		/// not just 1, differs from 0.
		/// </summary>
		public short turn_end_flg;
		
		public float gcam_angle;
		/// <summary>
		/// A float angle and its addend. Adding gcam_angle_add repeatedly without reducing the sum
		/// makes it grow without bound and lose fractional precision as its magnitude rises.
		/// </summary>
		public float gcam_angle_add;
		
		public int btl_gcam_type;
		
		public bool btl_start_mov;
		
		public short bk_HenMsgGamNum;
		
		public short btl_dth_chr;
		
		public int btl_eve_jmp_label;
		public short scr_btl_wait_idx;

		public short btl_act_ring_ico;
		public short scr_btl_sakusen_lock;
		
		public short btl_skl_use_select;
		
		public int btl_chr_no_death;	// 1～32(5bit)
		public int btl_chr_one_death;	// 1～32(5bit)
		
		public short btl_tut_flg;
		public short btl_last_flg;
		public int btl_end_chr;
		
		public short btl_eve_target;
		
		public int btl_menu_sel_chr;
		
		public short unipar_tenmetu_flg;	// 点滅するかどうか
		/// <summary>
		/// unipar_tenmetu_flg and unipar_tenmetu_cnt are short values that start at 0.
		/// </summary>
		public short unipar_tenmetu_cnt;	// エフェクトエディターで指定した点滅するタイミングを保存しておく変数
		
		public short gpst_disp_flg;
		
		public sbyte que_irekae_lock;
		public sbyte efe_tame_lock;
		
		public short btl_toki_end_ok;
		public short btl_skl_exe_sel;
		public short bk_btl_act_ring_ico;
		public short bk_btl_skl_use_select;
		
		public short ply_old_x;	// マップ切り替え用
		/// <summary>
		/// ply_old_x and ply_old_y are short, while the int worpPosX and worpPosY need casts to be
		/// stored here.
		/// </summary>
		public short ply_old_y;	// マップ切り替え用
		
		public int draw_chr_line;	// HD 戦闘キャラ描画判定用
		public int mag_atk_cnt;
		
		public int cptDrw;
		public short msgFlg;
		
		public int selMnu;
		public int selItm;
		public int selUse;
		public int selSys;
		public int selAsk;
		public int selBtl;
		public int selBtlBk;
		public int selEqu;
		public int selOdr;
		public int selSubMnu;
		/// <summary>
		/// The sel* menu cursors here are int and have no bk_ twins, except selBtl with selBtlBk.
		/// </summary>
		public int selGrp;
		
		public short sub_menu_flg;
		
		public short map_ply_x;
		public short map_ply_y;
		public short map_ship_x;
		public short map_ship_y;
		public short map_airship_x;
		public short map_airship_y;
		public short map_rikka_x;
		public short map_rikka_y;
		public sbyte map_jump_flg;
		/// <summary>
		/// map_scale is an int, separate from the float map_scale_f and map_scale_f2 further down.
		/// Integer division on it truncates, so 3 / 2 is 1, which the float fields avoid.
		/// </summary>
		public int map_scale;
		
		public sbyte title_jump;
		public sbyte btl_jump;
		public sbyte zukan_jump;
		
		public sbyte menu_act_time;
		
		public sbyte scut_save_flg;
		
		public short bup_active_num;
		
		public sbyte face_type;
		public sbyte mouth_type;
		public sbyte tere_type;
		
		public int tboxIdx;
		public int map_tbox_idx;
		
		public int itemIdx;	// アイテム選択カーソル
		public int itemIdxSta;	// リストの描画開始位
		public sbyte item_csr_mode;	// どちらを移動させるか
		public int itemIdxKeep;
		public int itemIdxStaKeep;
		public int itemIdxBk;	// 売却や装備を示す前に位置を記憶しておく
		/// <summary>
		/// itemIdx and itemIdxSta each have two saved copies, the Keep pair and the Bk pair. Saving
		/// into one pair does not touch the other, so each can hold a different earlier position.
		/// </summary>
		public int itemIdxStaBk;	// 売却や装備を示す前に位置を記憶しておく
		public sbyte item_use_mode;	// 使用可能アイテムか調べるため
		public short use_item_num;	// 使用アイテム番号（戦闘用）
		public short use_item_chr;	// 使用アイテムチャラ
		public short use_item_wait_cnt;	// 誰に使用するかアニメーションしている間に待機しておく時間
		public sbyte item_show_mode;
		
		/// <summary>
		/// An sbyte, so a party count above 127 cannot be held.
		/// </summary>
		public sbyte player_max;
		public short selCurPos;
		public short selCurSubPos;
		public short selPos;
		public short selSubPos;
		
		// マップE
		public int eve_chr_num;
		public short air_ship_ofy;
		public sbyte air_ship_addy;
		
		public sbyte movKey;
		public sbyte magTrg;
		
		// 戦闘クリア時の描画プロトで仮処理した変数保持用
		public sbyte iniMesFlg;
		
		public int ply_atr_now_eve;
		public bool ply_atr_now_eve_set_flg;
		
		public int cur_col;
		/// <summary>
		/// cur_col and last_cur_col are separate ints. Keeping the previous value requires copying
		/// cur_col before overwriting it.
		/// </summary>
		public int last_cur_col;
		public sbyte kaiwa_sel_flg;
		public int kaiwa_time;
		public short kaiwa_time_add;
		
		public sbyte show_stat_sel;
		public sbyte show_chr;
		public sbyte show_skill_flg;
		public sbyte show_chr_sel;
		public sbyte show_equ_sel;
		public sbyte show_quest;
		public sbyte show_item_sel;
		public sbyte show_quest_sel;
		
		public sbyte command_sel_flg;
		public sbyte item_chg_flg;
		public sbyte keep_mon_idx;
		public short item_chg_sel;
		
		public sbyte name_win_idx;
		public sbyte name_win_cod;
		
		// 立ち絵描画処理用
		public int worp_chr_idx;
		public int worp_chr_cnt;
		public int worp_hit_idx;
		public sbyte worp_snd_flg;
		public int mst_chr_idx;
		public int mst_chr_cnt;
		public int obj_chr_idx;
		public int obj_chr_cnt;
		
		public short jinkei_sel;
		
		public int zukan_hp;
		public int zukan_mp;
		public int zukan_gold;
		public int zukan_mst_wh;
		public int zukan_mst_ht;
		public short zukan_weak;
		public short zukan_item;
		/// <summary>
		/// The zukan_ stats are int, while weak, item and rare are short.
		/// </summary>
		public short zukan_rare;
		
		// 宝箱
		public bool kibako_set_flg;
		public bool kibako_open_flg;
		
		public short now_turn_death;
		public sbyte kibako_idx;
		
		// 戦闘画面やめるフラグ（テストプレイでのゴールドコピー防止対策）
		public bool ev_atk_flg;
		public int zukan_emy_no;
		
		public sbyte map_half_poly_flg;
		public int map_half_poly_col;
		
		public sbyte encounter_init_flg;
		
		public sbyte niku_reset_cancel_flg;
		
		public short hitX;
		public short hitY;
		public int item_chk_cnt;
		public int view_x;
		public int view_y;
		public int view_object_x;
		public int view_object_y;
		/// <summary>
		/// view_x/view_y and view_object_x/view_object_y are separate int pairs; view_spd is a
		/// plain int with no unit defined here.
		/// </summary>
		public int view_spd;
		
		public short map_name_x;
		public short map_name_x2;
		public short map_name_y;
		
		public int map_disp_col;	// 暗転表示
		public short map_disp_col_time;
		
		public short map_name_pos_x;	// 文字表示中だけ変更する
		public short map_name_pos_x2;	// 文字表示中だけ変更する
		public int map_name_idx;
		public sbyte map_name_pha;
		public sbyte map_name_cnt;
		public sbyte map_name_cancel;
		public short map_name_width;
		/// <summary>
		/// map_name_alpha is an sbyte, so only 0 to 127 is available as a non-negative value.
		/// </summary>
		public sbyte map_name_alpha;
		
		// エフェクト描画用
		public short makFlgCnt;
		public int makWorpCnt;
		public int makMstCnt;
		public int makObjCnt;
		public int makMedalCnt;
		public int chkChrHit;
		public int makParCnt;
		/// <summary>
		/// chrMakChk is a bool, while the other mak counters beside it are int or short.
		/// </summary>
		public bool chrMakChk;
		
		public bool mov_next_chk;
		public bool mov_next_flg;
		public int set_par_flg;
		
		public sbyte chr_mov_flg;
		public sbyte chr_mov_num;
		public sbyte chr_mov_cod;
		public sbyte chr_mov_ply;
		public sbyte chr_mov_spd;
		public short chr_mov_dis;
		public int chr_mov_idx;
		
		public bool q_save_flg;	// セーブ＆ロード判定
		public short q_active;
		public short q_active2;
		/// <summary>
		/// q_selAsk is sbyte and separate from the int selAsk above.
		/// </summary>
		public sbyte q_selAsk;
		
		public short mem_scr_btl_field;	// 開始時リターン処理用
		
		public int scr_idx;
		public int scr_idxw;
		public int scr_msg_idx;
		public int scr_msg_idx_mem;
		public int scr_msg_line;
		public int scr_msg_wait_cnt;
		public int scr_msg_wait;
		/// <summary>
		/// scr_msg_wait, old_scr_msg_wait and scr_msg_wait_mem further down are three independent
		/// int fields.
		/// </summary>
		public int old_scr_msg_wait;
		public int scr_msg_spd;
		public int scr_msg_x;
		public int scr_msg_y;
		public int scr_msg_draw_flg_cnt;
		public int scr_msg_draw_flg_cnt_max;
		public int ret_cnt;
		public short uin_cnt;
		public short uin_cnt_max;
		public short uin_sindo;
		/// <summary>
		/// The uin_ counters are short and wrap past 32767 when incremented.
		/// </summary>
		public short uin_cnt_copy;
		public short sel_idx;
		public short cur_center_flg;
		public short cur_msg_len;
		public int scr_now_chk_msg;	// 文字数カウント初期化判定
		
		public int can_idx;
		public int sel_cnt;
		
		public int rnd_line_sta;
		public int rnd_line_end;
		public int rnd_idx;
		
		public int mes_flg_cnt;
		public int mes_flg_bit;
		public int mes_hen_cnt;
		public int mes_hen_bit;
		public int mes_befe_cnt;
		public int mes_befe_bit;
		public int mes_fuki_cnt;
		/// <summary>
		/// The *_bit fields are int. If used as bit sets they offer 32 positions, and C# masks an
		/// int shift count to its low five bits, so 1 &lt;&lt; 32 equals 1, not 0.
		/// </summary>
		public int mes_fuki_bit;
		public int mes_worp_flg;
		public sbyte mes_vib_flg;
		public sbyte mes_gold_flg;
		public sbyte mes_medal_flg;
		public sbyte mes_kakin_point_flg;
		public short scr_snd_req_flg;
		public short scr_bgm_req_flg;
		public short scr_voice_req_flg;
		public int msg_null_flg;
		public int item_set_flg;
		public int item_clr_flg;
		public int top_msg_set_flg;
		public int tefe_set_flg;
		public int item_set_cnt;
		public int item_clr_cnt;
		public int top_msg_set_cnt;
		public int tefe_set_cnt;
		
		public sbyte tefe_lock_cnt;
		public sbyte fairy_end_flg;
		public sbyte yad_plate_flg;
		
		public sbyte top_msg_tbl_cnt;
		public sbyte top_msg_flg;
		public sbyte top_msg_id;
		
		public int str_num_idx;	// 数値表記用
		public int str_num_dec;
		public int str_num_car;
		/// <summary>
		/// A char field that starts as '\0'.
		/// </summary>
		public char str_end_cod;
		
		// スクリプトジャンプ処理
		public sbyte msg_jmp_flg;
		public int msg_jmp_lavel;
		public int msg_jmp_map;
		public int msg_jmp_x;
		public int msg_jmp_y;
		public int msg_jmp_muki;
		/// <summary>
		/// Starts null like every string field here.
		/// </summary>
		public string msg_cmd_str;
		public int msg_num_cnt;
		public int msg_if_jmp_cnt; 	// If用
		public int msg_if_jyoken;
		
		public int map_msg_eve;
		public int scr_msg_cnt_max;
		public int scr_msg_put_cnt;
		/// <summary>
		/// scr_msg_put_cnt and bk_scr_msg_put_cnt are separate ints. The bk_ copy only changes when
		/// assigned.
		/// </summary>
		public int bk_scr_msg_put_cnt;
		public int scr_msg_cnt_add;
		public int scr_msg_disp_up_flg;
		public sbyte scr_msg_up_flg;
		public sbyte bk_scr_msg_up_flg;
		public sbyte scr_msg_win_put_flg;
		public sbyte scr_msg_shop_msg_flg;
		
		// ボロン王子救出時のセーブ情報保持用
		public sbyte mes_clear_save_flg;
		
		public sbyte scr_msg_fuki_cancel_flg;
		public short scr_msg_fuki_pos_x;
		
		public sbyte scr_yad_flg;
		public sbyte scr_tp_add_flg;	// トルネコを動かして瞬き描画するかどうか
		
		public int get_w;
		public int get_w2;
		public int get_lidx;
		public string get_cmd;
		/// <summary>
		/// get_cmd is a string that starts null, while the other get_ values are int.
		/// </summary>
		public int get_dat;
		
		public int item_col_idx2;
		
		public int item_col_idx;
		
		public sbyte shop_mode;
		public sbyte shop_sel_flg;
		public sbyte shop_sel_wait;
		
		public int menu_csr;
		public int menu_idx_start;
		/// <summary>
		/// menu_csr is int and mnuMax is short. Comparing them promotes mnuMax to int.
		/// </summary>
		public short mnuMax;
		
		public int next_control_free;
		
		// エフェクトエディター用
		public bool linesrotor_flg;

		// 移動系共通
		public short efe_mov_ani_Fx;
		public short efe_mov_ani_Fy;
		public short efe_mov_ani_Ex;
		public short efe_mov_ani_Ey;
		public short efe_mov_ani_Upx;
		public short efe_mov_ani_Upy;
		public sbyte efe_mov_ani_UpStart;
		public sbyte efe_mov_ani_koma;
		public short efe_mov_ani_Hang;
		/// <summary>
		/// Sang and AngStart are sbyte while Hang is short. A value such as 180 assigned to Sang
		/// with a cast becomes -76.
		/// </summary>
		public sbyte efe_mov_ani_Sang;
		public sbyte efe_mov_ani_AngStart;
		public short efe_mov_ani_sstd;
		public short efe_mov_ani_estd;
		public short efe_mov_ani_scale;
		public short efe_mov_ani_Fs;
		public short efe_mov_ani_Es;
		public short efe_mov_kaiten_ang;
		public short efe_mov_kaiten_Up;
		/// <summary>
		/// The efe_mov_ fields are mostly short. Any int intermediate assigned back needs a cast
		/// and wraps above 32767.
		/// </summary>
		public short efe_mov_kaiten_KUp;
		
		// ロール系共通
		public short efe_rol_ani_Fx;
		public short efe_rol_ani_Fy;
		public short efe_rol_ani_FHan;
		public short efe_rol_ani_FKaku;
		public short efe_rol_ani_UpHan;
		public short efe_rol_ani_UpKaku;
		public short efe_rol_ani_UpKHan;
		public short efe_rol_ani_UpKKaku;
		public sbyte efe_rol_ani_UpHStart;
		public sbyte efe_rol_ani_UpKStart;
		public sbyte efe_rol_ani_koma;
		public short efe_rol_ani_sstd;
		public short efe_rol_ani_scale;
		public short efe_rol_kaiten_ang;
		public short efe_rol_kaiten_Up;
		/// <summary>
		/// efe_rol_ani_koma and the two Start fields are sbyte, while the rest of this group is
		/// short.
		/// </summary>
		public short efe_rol_kaiten_KUp;
		
		// 円用
		public sbyte efe_en_ani_rflg;
		public short efe_en_ani_FHan;
		public sbyte efe_en_ani_UpHan;
		public sbyte efe_en_ani_UpKHan;
		public sbyte efe_en_ani_Thi;
		public sbyte efe_en_ani_R;
		public sbyte efe_en_ani_G;
		/// <summary>
		/// R, G and B are sbyte, holding -128 to 127. Assigning a byte above 127 needs an explicit
		/// cast and gives a negative value; for example (sbyte)200 is -56.
		/// </summary>
		public sbyte efe_en_ani_B;
		public sbyte efe_en_ani_koma;
		public sbyte efe_en_ani_nflg;
		
		// 四角用
		public sbyte efe_si_ani_rflg;
		public short efe_si_ani_FHaba;
		public short efe_si_ani_FTaka;
		public short efe_si_ani_EHaba;
		public short efe_si_ani_ETaka;
		public sbyte efe_si_ani_UpSoku;
		public sbyte efe_si_ani_Thi;
		public sbyte efe_si_ani_R1;
		public sbyte efe_si_ani_G1;
		public sbyte efe_si_ani_B1;
		public sbyte efe_si_ani_R2;
		public sbyte efe_si_ani_G2;
		/// <summary>
		/// The same sbyte range applies to R1/G1/B1 and R2/G2/B2 here.
		/// </summary>
		public sbyte efe_si_ani_B2;
		public sbyte efe_si_ani_gflg;
		public sbyte efe_si_ani_koma;
		public sbyte efe_si_ani_nflg;
		
		// ライン用
		public sbyte efe_li_ani_rflg;
		public sbyte efe_li_ani_R1;
		public sbyte efe_li_ani_G1;
		public sbyte efe_li_ani_B1;
		public sbyte efe_li_ani_koma;
		/// <summary>
		/// efe_li_ani_R1/G1/B1 are sbyte as well, with the same range.
		/// </summary>
		public sbyte efe_li_ani_line_num;
		
		public short ptn_data_x_len;
		public short ptn_data_y_len;
		
		// エフェクトエディターで使う変数
		public short mptn_data_x_len;
		public short mptn_data_y_len;
		public short rptn_data_x_len;
		public short rptn_data_y_len;
		public short eptn_data_x_len;
		public short eptn_data_y_len;
		public short liptn_data_x_len;
		public short liptn_data_y_len;
		public short enptn_data_x_len;
		public short enptn_data_y_len;
		public short siptn_data_x_len;
		public short siptn_data_y_len;
		public short kmptn_data_x_len;
		public short kmptn_data_y_len;
		public short lipptn_data_x_len;
		/// <summary>
		/// Each x_len/y_len pair is short and starts at 0.
		/// </summary>
		public short lipptn_data_y_len;
		
		public sbyte pmx;
		public sbyte pmy;
		/// <summary>
		/// An sbyte, so only 0 to 127 are non-negative values.
		/// </summary>
		public sbyte now_buff_no;	// 描写バッファー指定
		
		public sbyte oku_flg;
		public sbyte tenmetu_draw_flg;
		public sbyte effect_req_cnt;
		public sbyte now_sstd;
		public sbyte img_alpha_level;
		public sbyte img_hanten_mode;
		public bool tag_chg_flg;
		public sbyte img_chg_flg;
		/// <summary>
		/// img_kaiten_ang is short, unlike the sbyte Sang field above, so it can hold values above
		/// 127.
		/// </summary>
		public short img_kaiten_ang;
		
		public short ply_rol_len;
		public short ply_mov_len;
		public short ply_rol_bun;
		public short ply_en_len;
		public short ply_li_len;
		public short ply_si_len;
		/// <summary>
		/// The ply_*_len counts are short and start at 0.
		/// </summary>
		public short ply_km_len;
		
		public short mov_samx;
		public short mov_samy;
		
		public short img_scale_level;
		public short spr_turn_x;
		public short spr_turn_y;
		
		public short keep_efe_idx;
		public short efe_num_max;
		
		public short keep_img_no;
		
		public bool non_draw_flg;
		public bool roll_bun_data_flg;
		public bool draw_3d_flg;
		
		public short efe_req_idx_start;
		
		public sbyte scr_unprotect_flg;
		
		// Ｅｘエラー修正
		public sbyte map_stop_err_flg;
		public short map_stop_err_sizex;
		/// <summary>
		/// map_stop_err_flg is sbyte, while the size and offset beside it are short.
		/// </summary>
		public short map_stop_err_ofx;
		
		public short sys_sc_flg;
		
		public short emy_draw_add_cnt;
		
		public short btl_emy_efe_idx;
		
		public short map_write_ofx;
		public short map_write_ofy;
		
		// 2D描画と3D描画を同じにすると動作が遅すぎて実機でバグる件
		public Vector3 _cam;	// カメラの配置と真上方向
		/// <summary>
		/// default(Quaternion) is (0,0,0,0), not Quaternion.identity. _rot and kp_qua need an
		/// assigned rotation before use, because an all-zero quaternion is not a unit rotation.
		/// </summary>
		public Quaternion _rot;
		public Vector3 _up;
		/// <summary>
		/// Vector3 is a struct, so reading _cam or kp_cam yields a copy. Changing a component of
		/// that copy leaves the field unchanged, and kp_cam = _cam stores an independent snapshot.
		/// </summary>
		public Vector3 kp_cam;
		public Vector3 kp_ye_cam;
		public Quaternion kp_qua;
		/// <summary>
		/// Starts at 0.0f like every float field here.
		/// </summary>
		public float field_of_view;	// 描画の距離感
		
		// 文字色制御用フラグ
		public int clrDrw; // ステータス側フォント側と日本語文字を引き算した色文字（仕様上指定できるのは255まで2回引くことはできない）
		
		public int scr_font_size;
		
		public int scr_msg_user_x;
		public int scr_msg_user_y;
		public int bk_scr_msg_user_x;
		/// <summary>
		/// The bk_ pair saves scr_msg_user_x and scr_msg_user_y only when assigned. Later changes
		/// to the originals do not reach it.
		/// </summary>
		public int bk_scr_msg_user_y;
		
		// オプション処理
		public int selOption;	// オプション項目カーソル
		public int selOptIdx;	// オプション行
		/// <summary>
		/// selOption, selOptIdx and selOptNum are int and independent of selOpt and selOptSta
		/// above.
		/// </summary>
		public int selOptNum;	// オプションで行う数
		
		public sbyte title_menu_end_flg;	// タイトル画面からの移行時処理に必要なフラグ
		
		public short sys_menu_pha;

		/// <summary>
		/// A byte, unsigned, so decrementing from 0 wraps to 255.
		/// </summary>
		public byte sub_cock_draw_cancel_flg;	// メインではなくサブ戦闘などなら顔グラを描画しないフラグ
		
		public short help_idx_ana_y;	// ヘルプを閉じて戻った時の位置保存
		public short help_idx_sta_bk;
		
		public sbyte worp_name_bk;	// 立ち絵演出時の顔グラ番号と口グラ番号の一時保存
		public sbyte worp_bit_bk;
		public sbyte cock_half_wait;
		/// <summary>
		/// cock_draw_alpha is sbyte, so only 0 to 127 are non-negative values.
		/// </summary>
		public sbyte cock_draw_alpha;
		
		public sbyte scr_tbox_msg_flg;		// トルネコのほこらでの処理フラグ
		
		public short ply_next_pos_wait;
		
		public short ply_next_pos_x;
		public short ply_next_pos_y;
		
		public short ply_next_pos_disp_x;
		public short ply_next_pos_disp_y;
		
		public short ply_next_talk_id;
		/// <summary>
		/// A long like the joy key fields, so a key value copied from them fits without a cast.
		/// </summary>
		public long ply_next_pos_key;
		
		public short efe_end_next_pha;
		
		public float map_scale_f;
		public float map_scale_f2;
		
		// フィールド内処理
		public sbyte map_top_obj_on;		// マップ内に中に配置して滝を描画するかどうか
		public short map_top_obj_make_time;
		public short map_top_obj_make_time_max;
		public short map_top_obj_type;
		/// <summary>
		/// The starting 0 is none of the three listed codes, so a fresh instance holds no listed
		/// mode until assigned.
		/// </summary>
		public sbyte map_top_obj_wind;	// 1 右へ移動 2 左へ移動 3 移動して描画しない
		/// <summary>
		/// Here the starting 0 is the first listed state.
		/// </summary>
		public sbyte map_top_obj_wind_flg;	// 0 横に広がって消える 1 通常描画 2 縮んで消える
		
		public int scr_work32;	// 作業用
		
		public int title_bg_cnt;
		public int title_bg_add;
		public short title_bg_cnt2;
		
		public int ship_btn_ctrl_typ;
		public int ship_chk_cancel;
		
		public int kakoi_cnt;
		
		public short air_ship_obj_x;	// アイテム描画にかぶせないように位置変更する変数
		public short air_ship_obj_y;	// アイテム描画にかぶせないように位置変更する変数
		
		public short kotei_flo_cnt;
		public short top_draw_cnt;
		
		public int keep_kakin_point;		// 課金ポイント保持変数
		/// <summary>
		/// keep_kakin_point is int, while kakin_jump_flg is short.
		/// </summary>
		public short kakin_jump_flg;	        // 課金画面へ飛ばすタイミングを指定する変数
		
		public sbyte review_flg;
		
		public float bk_layer_zoom;

		/// <summary>
		/// A byte; kakin_shop_flg, game_load_flg and ply_fbx_load_idx are all unsigned, 0 to 255.
		/// </summary>
		public byte kakin_shop_flg;	// 課金ショップのフラグ
		
		public byte game_load_flg;
		public byte ply_fbx_load_idx;
		
		public short scr_msg_sel_wait;
		
		public short jewel_gousei_no;
		
		public int scr_msg_draw_chk;	// リセットされる時に保存しておく
		public int scr_msg_record;
		/// <summary>
		/// A string that starts null.
		/// </summary>
		public string keep_scr_name;
		
		public short scr_keep_msg_idx;
		public short scr_keep_msg_idx2;
		
		public byte rireki_disp_flg;
		
		public short jewel_type_sizex;
		public short jewel_type_sizey;
		public byte jewel_type_rotate;
		public byte jewel_type_idx;
		public short jewel_type_base_x;
		public short jewel_sel_no;
		public short jewel_sel_pos;
		public byte jewel_drag_flg;
		public short jewel_drag_pos_ofs;
		public short hurts_size_x;
		/// <summary>
		/// The jewel and hurts sizes are short, while jewel_type_rotate, jewel_type_idx and
		/// jewel_drag_flg are byte.
		/// </summary>
		public short hurts_size_y;
		
		public byte zukan_jump_flg;
		
		public short yuka_dam_posx;
		public short yuka_dam_posy;
		public short yuka_dam_ptn;
		
		public sbyte jidou_muki;
		
		public sbyte max_use_mode;
		
		public short key_pad_chg_draw;
		public short pad_chg_wait;
		
		/// <summary>
		/// A float has about seven significant digits. If this accumulates, it loses resolution as
		/// it grows; at 16777216, adding 1 has no effect.
		/// </summary>
		public float time_f;
		
		public int eat_keep_max;
		
		public sbyte dmg_yuka_chk;
		public sbyte encount_chk;
		
		public sbyte list_camera_cancel;
		public sbyte move_btn_hide_cnt;
		
		public short reset_cnt;
		
		public short view_char;
		
		public int make_scr_x;
		public int make_scr_y;
		
		/// <summary>
		/// An array reference that starts null. Indexing it or reading Length throws until an array
		/// is assigned, and assigning another array variable shares the same array rather than
		/// copying it.
		/// </summary>
		public string[] memo_dialog_str;
		public short memo_dialog_mode;
		public short jouhou_act;
		public short scr_go_pause_mode;
		public short scr_go_pause_kill;
		
		public short ship_chr_idx;
		public short ship_chk_hit;
		public short ship_exit_x;
		public short ship_exit_y;
		public short ship_ori_x;
		public short ship_ori_y;
		public short ship_ori_idx;
		
		public short bomb_chr_idx;	// 爆弾の投げ先コモンチャラ配列番号
		public short bom_throw_ofs;
		public short bom_act_num;
		public short bom_act_pha;
		public short bom_act_time_out;
		public short bom_act_ach_cnt;
		/// <summary>
		/// The bom_ counters and limits are short, while bomb_chr_idx is a short array index.
		/// </summary>
		public short bom_act_ach_max;
		
		public long chg_key_flg;
		/// <summary>
		/// Two long fields, matching the width of the joy key values.
		/// </summary>
		public long chg_key_flgw;
		
		public int plyIdx; // プレイヤーノマップ上イチ
		public int ply_sub_num;
		public int ply_npc_num;	// 吹き出し描画用
		public int ply_npc_img;	// 吹き出し顔グラフィック指定
		public int ply_npc_muki;	// 吹き出し顔グラフィック指定
		public int now_mov_flg;
		
		public short chr_make_pos_typ;	// マップ作成処理のチャラ生成を→上や↑下
		
		public int map_haba;
		
		public int spc_load_flg;	// 特殊なマップロード
		
		public int game_think_cnt;	// カウントが合わない時に演算部分をスキップする部分
		
		public int map_fade_cnt;
		public int local_map_jmp;
		
		public int worp_on_flg;	// ループされない処理変数
		
		public int chg_not_cnt;
		
		public int worpPosAddX;
		public int worpPosAddY;
		
		public int mapLvl;
		/// <summary>
		/// OldmapNum is separate from mapNum. Keeping the previous map number requires copying
		/// mapNum here before overwriting it.
		/// </summary>
		public int OldmapNum;
		public int map_continue_flg;
		public int diaMod;
		public int last_move_cnt;
		public int scr_unlock;	// フラグのみで操作
		public int player_walk_end_flg_bk;	// シーン演出時にワープ床やオブジェクト、宝箱などの反応を戻す処理
		
		// ゲームメイン関連
		public int gchr_talk_id;
		public int move_masu_flg;
		public int worp_ret;
		public int omori_wit;
		public int omori_wit_old;
		public int brkChrIdx;
		public int squ_hit_cnt;
		public int pshCnt;
		/// <summary>
		/// An int kept apart from gchr_talk_id, so it only changes when assigned.
		/// </summary>
		public int bk_talk_id;	// おりてこない
		
		public int boots_time;
		public int spike_time;
		public int not_srip_cnt;
		public int old_speed;
		public int chr_ind_spd;
		
		public short chr_mov_num_sub;
		public short chr_mov_x;
		public short chr_mov_y;
		
		public int throw_ofs;
		public int cntStp;
		
		/// <summary>
		/// A third wait value alongside scr_msg_wait and old_scr_msg_wait; all three are separate
		/// ints.
		/// </summary>
		public int scr_msg_wait_mem;
		public int scr_msg_next_cnt;	// 処理が間にあってない時は次の文字までボタン押し連打されても待機させる（特に改行時連続）
		
		public int yes_no_flg;
		public int title_wait;
		
		public int scr_now_x;
		public int scr_now_y;
		public int scr_now_xw;
		public int scr_now_yw;
		public int add_scr_x;
		public int add_scr_y;
		public int add_scr_x_work;
		/// <summary>
		/// scr_now_x/y, scr_now_xw/yw, add_scr_x/y and their _work copies are separate int pairs
		/// that start at 0.
		/// </summary>
		public int add_scr_y_work;
		
		public int scr_stop_idx;
		public int next_sroll_init;
		
		public int deathMapCnt;
		public int deathMapNum;
		public int deathPlaNum;
		
		public int ms_lock_cnt;
		public int ms_lock_work;
		
		public int ply_nor_skill_button;
		public int ply_nor_skill;
		public int ply_nor_skill_mode;
		public int ply_nor_skill_muki;
		public int ply_nor_skill_x;
		public int ply_nor_skill_y;
		public int ply_nor_skill_x_old;
		public int ply_nor_skill_y_old;
		public int ply_nor_skill_x_old2;
		/// <summary>
		/// The current position, the _old pair and the _old2 pair give three stored positions. A
		/// two-step history needs _old copied into _old2 before _old is overwritten, or the older
		/// value is lost.
		/// </summary>
		public int ply_nor_skill_y_old2;
		public int ply_nor_skill_add_x;
		public int ply_nor_skill_add_y;
		public int ply_nor_skill_talk_id;
		
		public int ply_hit_mv_cnt;
		public int nuru_vec;
		public short nuru_xw;
		public short nuru_yw;
		
		public int now_worp_hit;
		
		public short mapNumDsp;
		/// <summary>
		/// Short copies of values that are int in mapNum and plaNum. They need casts and hold only
		/// up to 32767.
		/// </summary>
		public short plaNumDsp;
		
		public short null_parts_map_num;
		public short magSelFlg;
		public short scr_move_flg;
		public short scr_sel_idx;
		public int worpPosXSub;
		public int worpPosYSub;
		public short worpMukiSub;
		public short now_chr_worp_flg;
		public short now_hit_worp_idx;
		public short hit_worp_idx_cancel;
		public short now_hit_chr_num;
		public short chr_disp_off_x;
		public short chr_disp_off_y;
		
		public short last_sepa_cnt;
		public short hpAdd;
		
		public short gchr_up_disp_cnt;
		public short egg_mon_make_flg;
		
		public short mini_map_zoom;
		public short mini_map_put_w;
		public short mini_map_put_h;
		
		public short mini_map_png_act;
		public short mini_map_png_px;
		public short mini_map_png_py;
		public short mini_map_png_w;
		public short mini_map_png_h;
		/// <summary>
		/// The mini-map PNG and object fields are short and start at 0.
		/// </summary>
		public short mini_map_png_siz;
		
		public short mini_map_obj_act;
		public short mini_map_obj_px;
		public short mini_map_obj_py;
		
		public short msg_next_lock;
		
		public short eve_mag_chr;
		
		public short door_op_msg_wait;
		
		public short snd_wait_cnt;
		
		public short scr_eve_move_suikomi_eve;	// 吸い込み移動しているコモンイベの番号
		/// <summary>
		/// Both indices are short; a negative value used as an array index throws.
		/// </summary>
		public short scr_eve_move_suikomi_chr;	// 吸い込み移動しているコモンチャラの番号
		
		public short map_floor_num_flo;
		public short map_floor_num_nam;
		public short map_floor_num_typ;
		public short map_floor_num_idx;
		
		public sbyte worpMuki2;
		public sbyte worpWalkOld;
		public sbyte spc_key_on;
		public sbyte move_add_lock;
		public sbyte move_add_muki;
		public sbyte separate_flg;
		public sbyte map_png_num;
		public sbyte first_suberi_flg;
		public sbyte not_worp_dialog_flg;
		public sbyte mst_lok_fall;
		public sbyte play_lock_cnt;
		public sbyte plyDth;
		public sbyte chr_ind_muki;
		public sbyte mapEV_clr_cansel;
		public sbyte spd_mul;
		public sbyte gchr_main_sub_flg;
		public sbyte dashAtk;
		public sbyte spCnt;
		public sbyte spFlg;
		public sbyte hpCnt;
		/// <summary>
		/// These sbyte flags and counters are each limited to 127 before wrapping.
		/// </summary>
		public sbyte msg_qsv_set;
		
		public sbyte kaiwa_add_idx;
		
		public sbyte map_stop_no;
		
		public sbyte map_scroll_hosei_flg;	// ビャイー対応シーン停止時のスクロール補正
		
		public short scr_msg_bom_tim;
		public short scr_msg_bom_x;
		public short scr_msg_bom_y;
		public short scr_msg_efeAge_act;
		public short scr_msg_efeAge_idx;
		public short scr_msg_efeAge_cnt;
		public short scr_msg_efeAge_x;
		public short scr_msg_efeAge_y;
		public short scr_mag_act;

		public int ply_efe_num;	// プレイヤー描画用演出判別のための汎用変数
		public int ply_efe_cnt;
		public int ply_efe_dis;	// ギャザ用のために移動値を保存する変数
		public sbyte ply_efe_vec;
		public sbyte ply_efe_level;
		
		public sbyte ply_rec_moreCnt;	// コマンド選択アイテム使用可能

		/// <summary>
		/// The stated range of 5 to 30 is not enforced by the int field; it starts at 0, outside
		/// that range.
		/// </summary>
		public int chr_eve_num;	// コモンチャラには存在する番号 5～30
		public int chr_eve_num_sub;	// サブ武器で当たる番号
		public short chr_eve_pos_x;	// 引き寄せ
		public short chr_eve_pos_y;	// 引き寄せ
		public short chr_eve_fal_siz;	// 引き寄せ距離
		/// <summary>
		/// chr_eve_fal_siz is short while inhala_dis is int, so copying between them needs a cast
		/// in one direction.
		/// </summary>
		public int inhala_dis;	// 引き寄せ距離
		
		public sbyte town_in_flg;	// フィールドで立ち絵などを解除するため(メモリ対策)
		
		public sbyte ply_fal_flg;
		public sbyte ply_acc_flg;
		public sbyte ply_plt_cnt;
		public sbyte ply_plt_efe;
		public int efe_ptn_idx;
		
		public int ply_act_flg;
		public int ply_act_num;
		public int old_ply_act_num;
		public int ply_act_time_out;
		
		public short ply_now_x;
		public short ply_now_y;
		public sbyte ply_act_ach_cnt;
		/// <summary>
		/// ply_act_ach_cnt is sbyte, up to 127, while ply_act_ach_max is int. Comparing them
		/// promotes the counter to int.
		/// </summary>
		public int ply_act_ach_max;
		
		public int next_magic_flg;
		public int not_mag_cnt;
		public int select_cnt;
		
		public int ply_up_cnt;
		
		public sbyte mst_eve_cnt;
		public sbyte mst_eve_suc;
		
		public int ply_srp_cnt;	// すり抜け状態
		public int ply_sub_srp_cnt;	// 重なり
		/// <summary>
		/// ply_srp_cnt, ply_sub_srp_cnt and ply_wit_cnt are independent ints, separate from the
		/// sbyte ply_srp_flg and ply_sub_srp_flg further down.
		/// </summary>
		public int ply_wit_cnt;	// すり抜けが解除できない状態
		public int ply_hit_mst;
		
		public int ply_sub_jmp_flg_wait;
		
		public sbyte ply_sub_jmp_flg;
		public sbyte ply_sub_mov_flg;
		public sbyte ply_sub_jmp_vec;
		public sbyte ply_chg_flg;
		public sbyte ply_ent_flg;
		public sbyte ply_srp_flg;
		public sbyte ply_sub_srp_flg;
		
		public sbyte ply_ara_cnt;
		public sbyte ply_jmp_cnt;
		public sbyte ply_buf_chk;
		
		public short mst_idx_sta;
		public short mst_idx_max;
		public short brk_idx_sta;
		public short brk_idx_max;
		/// <summary>
		/// flo_start_idx is int while flo_idx_max is short; the mst_ and brk_ start/max pairs are
		/// all short.
		/// </summary>
		public int flo_start_idx;
		public short flo_idx_max;
		public sbyte flo_ply_sub_flg;
		public sbyte lif_idx_max;
		public sbyte lif_thw_flg;
		
		public sbyte sikake_idx_max;
		
		public short put_uin_num;
		
		public int hako_nose_cnt;
		
		public short bosWarItemGetNum;
		public short bosWarItemGetTim;
		/// <summary>
		/// bosWarItemGetTim and bosWarItemGetTimMax are separate shorts. Nothing here keeps the
		/// time at or below the max.
		/// </summary>
		public short bosWarItemGetTimMax;
		
		//勇者侵入時帰還
		public short atrWlkStiStart;
		
		// サブウェポン表示用ディレイ
		public short chgWlkCnt;
		
		public int atrCnt_hedge_hit;
		
		public int atrCnt_L_hit;
		
		public int atrCnt_blk_hit;
		
		// フィールドのキャラ拡大率上下
		public int draw_chr_zoom;
		public int draw_chr_zoom_idx;	// 0なら１チャラでは縮小しない 1はサブを出す １もじゅん
		/// <summary>
		/// The two zoom indices are int, independent of each other and of draw_chr_zoom.
		/// </summary>
		public int draw_chr_zoom_idx_sub;	// 0なら１チャラでは縮小しない 1はサブを出す
		
		public int draw_fall_line;
		
		/// <summary>
		/// An int that starts at 0.
		/// </summary>
		public int map_hit_umi;
	}
}
