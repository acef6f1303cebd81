/*
 * Holds the shared working state of the nested GameLib class as public arrays, each created at a
 * fixed size by a field initializer when a GameLib is constructed. The arrays cover loading and
 * general buffers, battle-character tables, field-character tables, movement-reservation tables
 * with their work copies, script variables and messages, effect buffers and single-slot projectile
 * tables. No method here reads or writes them; other code indexes the fields directly, so the
 * array lengths are the only limits this code sets. Arrays sharing a prefix and a length, such as
 * the 11-entry btl_chr_* tables or the 115-entry gchr_* tables, form parallel groups in which one
 * slot index is valid across every member. Jagged arrays get only their outer level here, so every
 * inner slot starts null, while numeric, bool, Vector3 and rectangular arrays start fully
 * allocated and zeroed.
 */
using UnityEngine;
using System.Text;

public partial class gameSystem {
    public partial class GameLib
    {
        /// <summary>
        /// Entries are sbyte, so they range from -128 to 127. A raw byte value of 200 written here
        /// with an unchecked cast reads back as -56, and code that needs the unsigned value has to
        /// mask it with &amp; 0xFF to get 200 again.
        /// </summary>
        public sbyte[]
                    local_buff = new sbyte[1024];					//	ファイル読み込み用ローカルバッファ
        /// <summary>
        /// Both entries start null rather than empty, so reading soft_label[0].Length before any
        /// assignment throws NullReferenceException.
        /// </summary>
        public string[] soft_label = new string[2];		//	武器装備時		の 立ち絵 ラベル（ソフト名）
        /// <summary>
        /// One declaration creates three separate two-entry sbyte arrays, and all six values start
        /// at 0. The arrays are independent, so writing menu_return[1] leaves menu_end[1] and
        /// c_menu_return[1] untouched.
        /// </summary>
        public sbyte[]
                    menu_return = new sbyte[2],						//	メニューでのキー操作戻り
                  menu_end = new sbyte[2],							//	メニューでのキー操作終了
                  c_menu_return = new sbyte[2];						//	C_MENU_ARRANGEでのキー操作戻り

        /*================================================================================*/
        //	キー操作用補助
        public long[] _joyCnterOld = new long[6];					//  最後にキーが離された瞬間の時間(フレーム数依存)

        /*================================================================================*/
        //	文字列用変数
        public bool[] texture_load_flg = new bool[200];	// テクスチャーロード完了判定
        /// <summary>
        /// The collection initializer fills all five slots, so unlike soft_label or scr_msg these
        /// entries are non-null from construction and can be concatenated or measured at once.
        /// </summary>
        public string[] dia_sub_str = new string[5] { "", "", "", "", "" };			// message 装飾

        /*================================================================================*/
        //	セーブ用ファイル
        public sbyte[] sys_save = new sbyte[256];				//	ステージセレクトセーブ用

        /*================================================================================*/
        //	戦闘処理用
        public short[] btl_act_que_tbl = new short[11],				// バトル キャラクター行動順テーブル
                  btl_chr_pos = new short[11];					// バトル キャラクター配置テーブル
        /// <summary>
        /// One declaration creates eight more 11-entry short arrays. With btl_act_que_tbl and
        /// btl_chr_pos they share the 11-slot length, so a battle slot index from 0 to 10 fits each
        /// of them, and coordinates stored here must stay within -32768..32767.
        /// </summary>
        public short[] btl_chr_area = new short[11],					// バトル キャラクターしている領域
                  btl_chr_down_x = new short[11],				// バトル キャラクターの下の部分ｘ位置
                  btl_chr_down_y = new short[11],				// バトル キャラクターの下の部分ｙ位置
                  btl_chr_top_y = new short[11],				// バトル キャラクターの上の部分ｙ位置
                  btl_chr_cen_x = new short[11],				// バトル キャラクターの中心位置ｘ
                  btl_chr_cen_y = new short[11],				// バトル キャラクターの中心位置ｙ
                  btl_chr_move_x = new short[11],				// バトル キャラクターの移動位置ｘ
                  btl_chr_move_y = new short[11];				// バトル キャラクターの移動位置ｙ

        //	マップデータ
        public sbyte[][] map_emy_data = new sbyte[250][];
        /// <summary>
        /// Only the 250-entry outer array is created, so map_ex_data[i][j] throws
        /// NullReferenceException until map_ex_data[i] is assigned. map_emy_data, map_ex_data_hit,
        /// map_data, map_data_put, map_atr_cnt and map_dat_height share the same 250-entry outer
        /// length.
        /// </summary>
        public sbyte[][] map_ex_data = new sbyte[250][];
        /// <summary>
        /// Same 250-slot outer shape as map_ex_data but with short inner elements, so values beyond
        /// the sbyte range -128..127 fit here.
        /// </summary>
        public short[][] map_ex_data_hit = new short[250][];

        /*================================================================================*/
        //	画面スクロールサイズ
        public int[] v2_scr_x = new int[2];						// スクリーン左上Ｘ
        /// <summary>
        /// Each v2_scr_* array has exactly two entries, so 0 and 1 are the only valid indexes. The
        /// v2_mini_scr_* arrays below, and v2_scr_now, v2_add_scr and v2_old_scr further down, use
        /// the same two-slot shape, so one index addresses the matching slot in all of them.
        /// </summary>
        public int[] v2_scr_y = new int[2];						// スクリーン左上Ｙ
        public int[] v2_scr_min_x = new int[2];						// スクリーン左上Ｘ（最小）
        public int[] v2_scr_min_y = new int[2];						// スクリーン左上Ｙ（最小）
        /// <summary>
        /// All entries start at 0, so until they are written the minimum and maximum pairs are
        /// equal, and a value clamped between v2_scr_min_x[i] and v2_scr_max_x[i] at that point
        /// would come out 0.
        /// </summary>
        public int[] v2_scr_max_x = new int[2];						// スクリーン左上Ｘ（最大）
        public int[] v2_scr_max_y = new int[2];						// スクリーン左上Ｙ（最大）
        public int[] v2_scr_put_size_x = new int[2];				// 画面に収まるＸ
        public int[] v2_scr_put_size_y = new int[2];				// 画面に収まるＹ
        /// <summary>
        /// Offsets start at 0, so adding one to a position before it is set leaves that position
        /// unchanged.
        /// </summary>
        public int[] v2_scr_ofs_x = new int[2];						// 画面ハミダシ補正用Ｘ
        public int[] v2_scr_ofs_y = new int[2];						// 画面ハミダシ補正用Ｙ
        public int[] v2_scr_put_dot_size_x = new int[2];			// 画面サイズＸ
        public int[] v2_scr_put_dot_size_y = new int[2];			// 画面サイズＹ

        /// <summary>
        /// The mini-screen set repeats the main set's position and size fields but declares no
        /// minimum, maximum or offset arrays of its own.
        /// </summary>
        public int[] v2_mini_scr_x = new int[2];						// スクリーン左上Ｘ
        public int[] v2_mini_scr_y = new int[2];						// スクリーン左上Ｙ
        public int[] v2_mini_scr_put_size_x = new int[2];				// 画面に収まるＸ
        public int[] v2_mini_scr_put_size_y = new int[2];				// 画面に収まるＹ
        public int[] v2_mini_scr_put_dot_size_x = new int[2];			// 画面サイズＸ
        public int[] v2_mini_scr_put_dot_size_y = new int[2];			// 画面サイズＹ

        /*================================================================================*/
        //	マップスクロール停止判定
        public short[][] scr_stop = new short[50][];							// 各スクリーンでの、スクロール停止情報

        /*================================================================================*/
        //	セーブ用の文字列関連
        public string[] any_str = new string[4];

        /*================================================================================*/
        //	フォーカス用メッセージデータ本体
        public string diaStr = "",							// 本文のメッセージ
                      diaSubStr = "";						// 装飾文字のメッセージ

        /*================================================================================*/
        //	メモリ確保（ファイル読み込み用）
        public short[] all_ptn = new short[5928];		// 全パーツパターンデータ
        /// <summary>
        /// all_ptn is exactly four times as long as all_idx (4 × 1482 = 5928). Both hold shorts, so
        /// together they take (5928 + 1482) × 2 = 14820 bytes.
        /// </summary>
        public short[] all_idx = new short[1482];		// 全Ｘ、Ｙパーツパターンデータ
        /// <summary>
        /// Holds 60 sbyte entries; as with local_buff, a value above 127 wraps negative when
        /// stored.
        /// </summary>
        public sbyte[] img_type_tbl = new sbyte[60];		//	画像アドレスとタイプ

        /// <summary>
        /// Holds 1200 sbyte entries, all zero at construction.
        /// </summary>
        public sbyte[] resDat = new sbyte[1200];		// ＳＹＳＦＬＧ広がり


        //  エフェクト スライド構造体
        //	インデックス番号別参照
        public short[] efe_draw_slide_x = new short[32];
        /// <summary>
        /// Has the same 32 entries as efe_draw_slide_x, so an index from 0 to 31 addresses a
        /// matching position and speed pair.
        /// </summary>
        public short[] efe_draw_slide_spd = new short[32];

        //  移動床関連
        public short[] mov_yuka_x = new short[2];			//  移動床移動結果Ｘ
        /// <summary>
        /// mov_yuka_x, mov_yuka_y and mov_yuka_chk_chr each hold two short entries, so index 0 or 1
        /// selects the same slot in all three.
        /// </summary>
        public short[] mov_yuka_y = new short[2];			//  移動床移動結果Ｙ
        public short[] mov_yuka_chk_chr = new short[2];		//  移動床キャラ判定移動結果

        // 罠歩き状態
        public sbyte[] trwWlk = new sbyte[2];

        /*================================================================================*/
        //	メモリ確保（汎用用）
        public sbyte[]
                    any_buff = new sbyte[524288];
        /// <summary>
        /// shop_item_list, shop_price_list, shop_buy_num_list and have_item_list all hold 450
        /// entries, as does menu_one_page_data, so an index from 0 to 449 fits each list.
        /// </summary>
        public short[] shop_item_list = new short[450];   //	ショップのアイテムリスト
        /// <summary>
        /// Prices are int while the item numbers beside them are short, so a price such as 50000
        /// fits here but would overflow a short, whose maximum is 32767.
        /// </summary>
        public int[] shop_price_list = new int[450];  //	ショップのアイテムリスト	某当て
        /// <summary>
        /// Purchase counts are sbyte, so 127 is the largest count that fits; adding 1 to 127 in
        /// unchecked arithmetic wraps to -128.
        /// </summary>
        public sbyte[] shop_buy_num_list = new sbyte[450];  //	ショップのアイテムリスト	購入数
        public short[] have_item_list = new short[450];		//	ショップのアイテムリスト	某当て

        //	ワールド//	ワールドマップ
        public sbyte[][] map_worp = new sbyte[100][];



        /*================ セーブ・ユーザー環境設定などに差し込む変数　ココカラ	================*/

        public short[] tmp_hensu = new short[342];  //	セーブ用テンポラリ変数

        //	セーブ用
        public short[][] sav_tmp_dat = new short[3][];
        /// <summary>
        /// Has three outer slots, matching sav_tmp_dat, and its inner arrays also start null, so
        /// sav_tmp_dat_name[k][n] cannot be read until sav_tmp_dat_name[k] is assigned.
        /// </summary>
        public string[][] sav_tmp_dat_name = new string[3][];

        //	複数対応でのテンポラリ
        public short[] bh_item_list = new short[149];											// 保障アイテムテンポラリ		2003/06/11

        //	エディタ・モード用
        public sbyte[] opt_cur = new sbyte[14];		//	オプションカーソル		某当て
        /// <summary>
        /// auto_brain_hosei_chk and brain_action_time each hold five sbyte entries. The
        /// job_brain_tbl further down is rectangular instead, with 6 × 14 = 84 entries allocated
        /// and zeroed at once.
        /// </summary>
        public sbyte[] auto_brain_hosei_chk = new sbyte[5];		//	オート脳みそ設定補正
        public sbyte[] brain_action_time = new sbyte[5];			//	脳みぞを決めた時間

        //	スキット
        public short[] btbg_act_koma = new short[20];							// 絵芝居系コマ時間テンポラリ	2003. 9. 1

        //	キャラクター名
        public string[] ply_name_tbl = new string[8];

        //	脳みそ
        public sbyte[,] job_brain_tbl = new sbyte[6, 14];					//	職業別アクション選択確率テーブル

        //	クエスト
        public sbyte[] sort_chr_tbl = new sbyte[5];		//	キャラクター並び番号テーブル
        /// <summary>
        /// Holds ten short entries, while sort_chr_tbl above holds five sbyte entries.
        /// </summary>
        public short[] input_name = new short[10];

        //  宝箱チェック
        public sbyte[][] map_item_max_keep_tbl = new sbyte[4][];			//	100個宝箱コンテナ
        /// <summary>
        /// Holds 32 sbyte entries. The map_item_max_keep_tbl above has four outer slots whose inner
        /// arrays start null.
        /// </summary>
        public sbyte[] tbox_map_idx_tbl = new sbyte[32];		//	宝箱の状態を参照するメモリ


        //	モンスター配置用テンポラリ
        public short[][] map_mon_put_dat = new short[6][];
        /// <summary>
        /// map_mon_use_img and map_mon_pat_tbl each have three outer entries, whereas
        /// map_mon_put_dat above has six. The inner arrays of map_mon_pat_tbl start null.
        /// </summary>
        public short[] map_mon_use_img = new short[3];
        public short[][] map_mon_pat_tbl = new short[3][];

        //	モンスター出現用テンポラリ
        public int[][] monster_dat_tbl = new int[6][];
        /// <summary>
        /// Has seven outer slots, one more than monster_dat_tbl, so index 6 is valid here but
        /// throws IndexOutOfRangeException on monster_dat_tbl.
        /// </summary>
        public int[][] monster_dat_tbl_uni = new int[7][];
        /// <summary>
        /// Holds six entries, matching monster_dat_tbl rather than monster_dat_tbl_uni.
        /// </summary>
        public short[] now_monster_group_tbl = new short[6];

        /*================ セーブ・ユーザー環境設定などに差し込む変数　ココマデ	================*/


        /*================================================================================*/
        //	エフェクト調整用パラメーター

        public int[] efe_para_fix = new int[4];		//	エフェクト調整パラメータ
        /// <summary>
        /// Holds two int entries that start at 0, while efe_para_fix above holds four.
        /// </summary>
        public int[] e_pos = new int[2];			//	エフェクトで使用する戦闘キャラ位置バックアップ

        /// <summary>
        /// Has 300 outer slots that stay null until assigned; reading _tex_size[i][0] before then
        /// throws NullReferenceException.
        /// </summary>
        public short[][] _tex_size = new short[300][];

        /// <summary>
        /// Holds 256 entries of 64-bit long, all zero at construction, so an index taken from an
        /// unsigned byte value 0..255 always fits.
        /// </summary>
        public long[] crc_table = new long[256];

        /*================================================================================*/
        //	戦闘終了ポップ用
        public short[] getItem = new short[18];			//	獲得アイテム保存用

        /// <summary>
        /// Holds 95 short entries, all zero at construction.
        /// </summary>
        public short[] image_ptn = new short[95];		//	フェイス画像No.テーブル

        /*================================================================================*/
        //	戦闘シーン描写用
        public short[] keep_wep_tbl = new short[6];		//	装備ソフト数保存用
        /// <summary>
        /// keep_wep_tbl, keep_amr_tbl and keep_ace_tbl each hold six entries, so one index from 0
        /// to 5 fits all three.
        /// </summary>
        public short[] keep_amr_tbl = new short[6];		//	装備ソフト数保存用
        public short[] keep_ace_tbl = new short[6];		//	装備ソフト数保存用

        /// <summary>
        /// Holds five int entries that start at 0.
        /// </summary>
        public int[] ret_btl_pha = new int[5];		// リターン位置

        /// <summary>
        /// Holds 18 entries, the same length as getItem and steal_msg, so an index from 0 to 17
        /// fits all three.
        /// </summary>
        public short[] steal_item_no = new short[18];		//	アイテム取得番号保存用
        public short[] kasan_sp_num = new short[5];		//	減少SP値保存用

        public sbyte[] guilty_amr_cnt = new sbyte[5];		//	有罪状態になったアーマー数保存用

        /// <summary>
        /// btl_emy_lv and btl_emy_no each hold six entries, so one enemy index from 0 to 5 fits
        /// both. The same index fits btl_mon_name and the six-entry btl_mst_* arrays.
        /// </summary>
        public short[] btl_emy_lv = new short[6];		//	モンスターのレベル保存用
        public short[] btl_emy_no = new short[6];		//	戦闘敵キャラクター番号保存用

        /// <summary>
        /// Has six outer slots whose inner short arrays start null.
        /// </summary>
        public short[][] btl_emy_pos_ofs = new short[6][];		//	首切れ用テンポラリ		2004. 1.18

        /// <summary>
        /// The five takara_* arrays each hold six entries. takara_item_idx_kp and
        /// takara_kara_flg_kp share the element types of takara_item_idx and takara_kara_flg, so a
        /// slot's value copies one to one within each pair.
        /// </summary>
        public short[] takara_spd = new short[6];		//	宝の守護モンスターと遭遇後、宝箱用速度
        public short[] takara_item_idx = new short[6];		//	宝の守護モンスターと遭遇後、宝箱用アイテムインデックス番号
        public short[] takara_item_idx_kp = new short[6];		//	宝の守護モンスターと遭遇後、アイテムインデックス番号
        /// <summary>
        /// bool entries start false.
        /// </summary>
        public bool[] takara_kara_flg = new bool[6];		//	宝の守護モンスターと遭遇後、宝箱用判定フラグ
        public bool[] takara_kara_flg_kp = new bool[6];		//	宝の守護モンスターと遭遇後、判定フラグ

        /// <summary>
        /// Has five outer slots with null inner arrays. get_skill_tbl_idx further down also holds
        /// five entries, so one index from 0 to 4 fits both.
        /// </summary>
        public short[][] btl_get_skill = new short[5][];		//	倒して新しく覚えた技の番号保存用

        /// <summary>
        /// Has seven outer slots, the same count as ran_move_wait, so an index from 0 to 6 fits
        /// both.
        /// </summary>
        public short[][] ran_move_tag_pos = new short[7][];		//	対象位置補正回数カウント

        /// <summary>
        /// kabau_chr_idx, kabau_target_idx and kabau_dam_draw_wait each hold five entries, so one
        /// index from 0 to 4 fits all three.
        /// </summary>
        public short[] kabau_chr_idx = new short[5];		//	カバーリーダーの時戦闘にカバーしに戻ってくるインデックス番号保存用

        public short[] get_mon_img_idx = new short[2];		//	戻ってきた時に一番近い画像データを取得するためのテンポラリ

        public short[] mon_set_area_tbl = new short[6];		// エリア別モンスター登場確率	タイトル色設定のみ参照

        public short[] stan_skill_list = new short[5];		//	感電状態になったスキルを保存
        /// <summary>
        /// Holds two sbyte entries, both zero at construction.
        /// </summary>
        public sbyte[] req_sound = new sbyte[2];		// 同時復活音ならし用

        /// <summary>
        /// lvup_cnt and lvup_ani each have four outer slots whose inner sbyte arrays start null.
        /// </summary>
        public sbyte[][] lvup_cnt = new sbyte[4][];															//	レベルアップ時のカウント数	2004. 4.30
        public sbyte[][] lvup_ani = new sbyte[4][];

        public sbyte[] get_skill_tbl_idx = new sbyte[5];			//	倒して新しく覚えた技の番号保存用

        /// <summary>
        /// Has six outer slots with null inner arrays, the same count as btl_mon_ev_chk, so an
        /// index from 0 to 5 fits both outer arrays.
        /// </summary>
        public sbyte[][] btl_mon_ev_cnt = new sbyte[6][];						// 倒した時のイベント表示回数バックアップ用	2004. 9.28
        /// <summary>
        /// Nests three levels deep, and only the 200 outer slots exist at construction. Both
        /// btl_dam_moji[i] and btl_dam_moji[i][j] must be assigned before btl_dam_moji[i][j][k] can
        /// be read.
        /// </summary>
        public sbyte[][][] btl_dam_moji = new sbyte[200][][];		//	ダメージ表示用バッファ

        public sbyte[] ran_move_wait = new sbyte[7];		//	対象位置補正回数カウント
        public sbyte[] kabau_target_idx = new sbyte[5];		//	カバーリーダーの時戦闘にカバーしに戻ってくるインデックス番号保存用

        public sbyte[] kabau_dam_draw_wait = new sbyte[5];		//	カバーリーダーの時ダメージを表示する間隔待ち時間カウント
        public sbyte[] eishou_efe_buf_keep = new sbyte[5];		//	詠唱エフェクト発動用テンポラリ

        /// <summary>
        /// Holds six sbyte entries, so a count kept here wraps from 127 to -128 in unchecked
        /// arithmetic.
        /// </summary>
        public sbyte[] btl_emy_atk_tag = new sbyte[6];		//	モンスター攻撃回数記録		2003/05/09
        public sbyte[] keep_chr_narabi = new sbyte[5];		//	アーマーの受け渡し直前の位置保存
        public sbyte[] stat_icon_draw_time = new sbyte[6];		//	ステータスアイコン描写カウンタ 2004.9.18

        /// <summary>
        /// Holds 11 entries, the battle-slot length, unlike the five- and six-entry arrays around
        /// it.
        /// </summary>
        public short[] edri_efe_buf_keep = new short[11];		//	味方フレンドリーファイアエフェクト発動用

        /// <summary>
        /// Has six outer slots whose inner bool arrays start null, so steal_end_chk[i][j] throws
        /// NullReferenceException until steal_end_chk[i] is assigned.
        /// </summary>
        public bool[][] steal_end_chk = new bool[6][];
        public bool[][] btl_mon_ev_chk = new bool[6][];						// 倒した時のイベント終了判定		2004.10.19

        /// <summary>
        /// dam_bar_write_flg and dam_tenmetu_flg each hold six bool entries, all false at
        /// construction.
        /// </summary>
        public bool[] dam_bar_write_flg = new bool[6];		//	Bar表示用判定フラグ
        public bool[] dam_tenmetu_flg = new bool[6];		//	戦闘中に付いて居ないと死亡してしまうキャラの判定フラグ

        /// <summary>
        /// All 18 entries start null, so calling a member such as Length on an unassigned entry
        /// throws NullReferenceException. keep_res_msg below behaves the same for its 11 entries.
        /// </summary>
        public string[] steal_msg = new string[18];		//	アイテム取得時表示メッセージ保存用
        public string[] keep_res_msg = new string[11];		//	リザルトスクリーン表示メッセージ保存用

        /// <summary>
        /// Holds five int entries, so values above the 32767 limit of short fit here.
        /// </summary>
        public int[] get_exp_over = new int[5];		//	最高到達経験値保存用
        public short[] mst_img_tbl = new short[9];		//	戦闘モンスター画像テーブル		2004. 9.13


        //	ＢＴＬキャラクター状態記憶バッファー
        public int[] btl_chr_ptn = new int[11];							// パーツパターンＮｏ
        /// <summary>
        /// Battle HP and SP values are int, so they can exceed 32767. The strength, defence and
        /// other stat arrays below are short and stay within -32768..32767.
        /// </summary>
        public int[] btl_chr_hp = new int[11];							// 現在ＨＰ
        /// <summary>
        /// Pairs with btl_chr_hp by index. Both start at 0, so until a slot is written its two HP
        /// values are equal.
        /// </summary>
        public int[] btl_chr_hp_write = new int[11];						// 減らした後のＨＰ
        public int[] btl_chr_hp_max = new int[11];						// 最大ＨＰ
        public int[] btl_chr_sp = new int[11];							// 現在ＳＰ
        public int[] btl_chr_sp_max = new int[11];						// 最大ＳＰ
        public int[] btl_chr_sp_write = new int[11];						// 減らした後のＳＰ
        /// <summary>
        /// btl_chr_flg, btl_chr_flg2 and btl_chr_flg3 are int, giving each slot 32 bits in each
        /// array, all cleared at construction.
        /// </summary>
        public int[] btl_chr_flg = new int[11];							// フラグ
        public int[] btl_chr_flg2 = new int[11];							// フラグ２
        public int[] btl_chr_flg3 = new int[11];							// フラグ３
        public int[] dam_keep_tbl = new int[11];							// ダメージ保存テーブル
        /// <summary>
        /// Every stat array from btl_chr_str to btl_chr_img_idx holds 11 short entries, except
        /// btl_chr_stat, which is int.
        /// </summary>
        public short[] btl_chr_str = new short[11];							// 力
        public short[] btl_chr_str2 = new short[11];							// 力２
        public short[] btl_chr_atk2 = new short[11];						// 攻撃２
        public short[] btl_chr_def = new short[11];							// 防御力
        public short[] btl_chr_def2 = new short[11];							// 防２
        public short[] btl_chr_vit = new short[11];							// 体力
        public short[] btl_chr_mnd = new short[11];							// 精神力
        public short[] btl_chr_mnd2 = new short[11];							// 精２
        public short[] btl_chr_mdef = new short[11];							// 魔防
        public short[] btl_chr_mdef2 = new short[11];						// 魔防２
        public short[] btl_chr_agl = new short[11];							// 素早さ
        public short[] btl_chr_agl2 = new short[11];							// 素２
        public int[] btl_chr_stat = new int[11];							// ステータス
        public short[] btl_chr_size = new short[11];							// ターゲット用サイズ
        public short[] btl_chr_turn = new short[11];							// ターン数測定用カウンター
        public short[] btl_chr_skill = new short[11];						// スキル番号
        public short[] btl_chr_img_no = new short[11];						// 画像番号
        public short[] btl_chr_col_no = new short[11];						// カラー番号
        public short[] btl_chr_img_idx = new short[11];						// 画像パーツインデックス番号

        /// <summary>
        /// The add arrays match the base stat arrays at 11 short entries each. Each starts at 0, so
        /// adding one to its base stat before it is written changes nothing.
        /// </summary>
        public short[] btl_chr_add_str = new short[11];						// 力 加算
        public short[] btl_chr_add_def = new short[11];						// 防御力 加算
        public short[] btl_chr_add_agl = new short[11];						// 素早さ 加算
        public short[] btl_chr_add_mnd = new short[11];						// 精神力 加算
        public short[] btl_chr_add_mdef = new short[11];						// 魔防 加算

        public short[] btl_chr_add_str2 = new short[11];						// 力 加算２
        public short[] btl_chr_add_def2 = new short[11];						// 防御力 加算２
        public short[] btl_chr_add_agl2 = new short[11];						// 素早さ 加算２
        /// <summary>
        /// Agility gets this third addition array, which the other stats here lack.
        /// </summary>
        public short[] btl_chr_add_agl3 = new short[11];					// 素早さ 加算３
        public short[] btl_chr_add_mnd2 = new short[11];						// 精神力 加算２
        public short[] btl_chr_add_mdef2 = new short[11];					// 魔防 加算２

        /// <summary>
        /// The _keep arrays repeat five of the base stats with the same 11-entry short shape, so a
        /// value copies from btl_chr_str[i] to btl_chr_str_keep[i] without conversion.
        /// </summary>
        public short[] btl_chr_str_keep = new short[11];						// 力
        public short[] btl_chr_def_keep = new short[11];						// 防御力
        public short[] btl_chr_mnd_keep = new short[11];						// 精神力
        public short[] btl_chr_mdef_keep = new short[11];					// 魔防
        public short[] btl_chr_agl_keep = new short[11];                        // 素早さ

        public short[] btl_chr_width = new short[11];						// 横幅
        public short[] btl_chr_height = new short[11];						// 縦幅
        /// <summary>
        /// float entries start at 0.0f.
        /// </summary>
        public float[] btl_chr_pos_ofsz = new float[11];						// キャラ立ち位置補正用		2004. 4.28
        public short[] btl_chr_alpha = new short[11];						// 色の濃度
        /// <summary>
        /// btl_chr_alpha is short while btl_chr_alpha_now is float, so moving a value between them
        /// needs a cast, and a float copied back to short loses its fraction.
        /// </summary>
        public float[] btl_chr_alpha_now = new float[11];					// 現在の濃度
        /// <summary>
        /// Each rectangular 11 × 3 array is fully allocated at construction, 33 floats at 0.0f.
        /// btl_chr_scale and btl_chr_scale_kp therefore start as a zero scale on every axis until
        /// written.
        /// </summary>
        public float[,] btl_chr_col = new float[11, 3];					// カラー
        public float[,] btl_chr_scale = new float[11, 3];					// スケール値
        public float[,] btl_chr_scale_kp = new float[11, 3];				// 現在のスケール値

        public short[] btl_chr_keep_move_x = new short[11];					// 一時保存用 移動x座標
        public short[] btl_chr_keep_move_y = new short[11];					// 一時保存用 移動y座標
        /// <summary>
        /// Has 11 outer slots whose inner short arrays start null.
        /// </summary>
        public short[][] btl_chr_move_req_pos = new short[11][];				// モンスター戦闘位置移動用保存バッファ		2003. 9. 4

        public short[] btl_chr_ptn_chg = new short[11];					// パターン変更		2004. 9.13

        public short[] emy_req_use_item = new short[6];			// アイテム使用フラグ			2004. 9.24		現在はサモナーのみ

        /// <summary>
        /// Both GameObject arrays start with null entries. A Unity object stored here also compares
        /// equal to null once it has been destroyed.
        /// </summary>
        public GameObject[]	btl_efe_obj_id = new GameObject[8];			// バトルエフェクトオブジェクトIDテーブル その２
        public GameObject[]	btl_efe_obj_id_emy = new GameObject[6];					// バトルエフェクトオブジェクトIDテーブル その３

        /// <summary>
        /// Holds 18 bool entries, all false, a different length from the 11-slot battle tables.
        /// </summary>
        public bool[] btl_chr_tag_area_flg = new bool[18];			// 対象指定を行ったか判定(ロックオン解除時に使用)

        /*================================================================================*/
        //	Ｂｔｌ・エフェクト・サウンド関連【ＢＹＴＥ単位】
        public sbyte[][] btl_chr_move_req_mode = new sbyte[11][];   // 位置予約する際の動作内容保存バッファ
        /// <summary>
        /// Like btl_chr_move_req_mode, these 11-slot jagged arrays start with null inner arrays,
        /// and no inner length is set here.
        /// </summary>
        public sbyte[][] btl_chr_req_mov_dat = new sbyte[11][];     // 予約カウンタ
        public sbyte[][] btl_chr_stat_counter = new sbyte[11][];					// 20 state counters
        public sbyte[][] btl_stat_chk_start_cnt = new sbyte[11][];				// 20 state counters
        public sbyte[][] btl_stat_chk_max_cnt = new sbyte[11][];

        /// <summary>
        /// The sbyte battle arrays from btl_chr_skill_tag through skill_fore_use_flg hold values in
        /// -128..127, so a level above 127 cannot be stored in btl_chr_lv.
        /// </summary>
        public sbyte[] btl_chr_skill_tag = new sbyte[11];					// キャラクター毎の次回スキル使用テンポラリ

        public sbyte[] btl_chr_lv = new sbyte[11];							// バトル中のレベル

        /// <summary>
        /// btl_mst_tag_thk, btl_mst_zoku and btl_mst_skl_tbl_no each have six entries. That matches
        /// btl_mst_thk and the other enemy tables rather than the 11 battle slots.
        /// </summary>
        public sbyte[] btl_mst_tag_thk = new sbyte[6];						// モンスター移動指定位置読み込み記録テーブル
        public sbyte[] btl_mst_zoku = new sbyte[6];							// モンスター属性テーブル
        public sbyte[] btl_mst_skl_tbl_no = new sbyte[6];						// モンスター魔法テーブル番号テーブル

        public sbyte[] btl_ref_draw_time = new sbyte[11];					// リフレクション描写時間			2003/06/17

        /// <summary>
        /// Holds six sbyte entries, all zero at construction.
        /// </summary>
        public sbyte[] skill_fore_use_flg = new sbyte[6];					// 技使用フラグ		2003/07/18

        /*================================================================================*/
        //	Ｂｔｌ・パーティ用【ＢＹＴＥ単位】
        public sbyte[] btl_chr_vector = new sbyte[11];						// ベクター記録
        /// <summary>
        /// Holds 11 sbyte entries, so a count that passes 127 wraps negative in unchecked
        /// arithmetic.
        /// </summary>
        public sbyte[] over_kill_num = new sbyte[11];						// オーバーキル人数バッファ

        //	Ｂｔｌ・行動パターン用【ＢＹＴＥ単位】
        public sbyte[] btl_chr_ptn_chg_req = new sbyte[11];					// パターン変更		2004. 9.13
        /// <summary>
        /// renkei_atk_chr_idx and skl_count hold 11 sbyte entries, like btl_chr_ptn_chg_req above
        /// them.
        /// </summary>
        public sbyte[] renkei_atk_chr_idx = new sbyte[11];					// リンク攻撃時にリンク対象のバッファ保存用
        public sbyte[] skl_count = new sbyte[11];							// キャラクターが行ったスキル使用回数

        /*================================================================================*/
        //	Ｂｔｌ・連携用【ＢＹＴＥ単位】
        public bool[] nor_atk_hit_flg = new bool[11];						// 通常攻撃ヒット
        /// <summary>
        /// All four 11-entry bool arrays here start false.
        /// </summary>
        public bool[] nor_atk_cri_flg = new bool[11];						// 通常攻撃クリティカル
        public bool[] renkei_atk_hit_flg = new bool[11];						// 連携（複数人攻撃）攻撃ヒットフラグ
        public bool[] renkei_atk_clr_flg = new bool[11];					// 連携を経由する情報をクリアするフラグ

        /*================================================================================*/
        //	ストーリーコマンド・戦闘用【ＢＹＴＥ単位】
        public sbyte[] now_ani_ptn_idx = new sbyte[11];						//	現在のパーツパターンインデックス(行動終了判定用)		2004. 9.13

        /// <summary>
        /// Holds five short entries.
        /// </summary>
        public short[] use_zoku_tbl = new short[5];		//	使用した属性を保存するテーブル
        /// <summary>
        /// Has 30 rows of 5 shorts, 150 values allocated and zeroed together. btl_chr_trans_req,
        /// btl_chr_rotate_req and btl_chr_scale_req below also have 30 rows, so a row index from 0
        /// to 29 fits all of them.
        /// </summary>
        public short[,] btl_chr_alpha_req = new short[30, 5];	//	0 / 1:Add/Sub 2:param 3:times 4:time
        /// <summary>
        /// Has seven columns per row, so for row r the listed fields run from btl_chr_trans_req[r,
        /// 0] to btl_chr_trans_req[r, 6].
        /// </summary>
        public short[,] btl_chr_trans_req = new short[30, 7];	//	0 / 1:Add/Sub 2/3/4:param 5:times 6:time
        /// <summary>
        /// Has 30 rows of two Vector3 values, all starting at (0, 0, 0).
        /// </summary>
        public UnityEngine.Vector3[,] btl_chr_trans_reqf = new UnityEngine.Vector3[30, 2];
        public short[,] btl_chr_rotate_req = new short[30, 4];
        /// <summary>
        /// Entries start as the all-zero quaternion (0, 0, 0, 0), not Quaternion.identity, so a
        /// slot has to be written before it is applied as a rotation.
        /// </summary>
        public UnityEngine.Quaternion[,] btl_chr_rotate_reqf = new UnityEngine.Quaternion[30, 2];
        /// <summary>
        /// Has six short columns per row, 180 values in all.
        /// </summary>
        public short[,] btl_chr_scale_req = new short[30, 6];
        /// <summary>
        /// A 6 × 6 float table of 36 values, zeroed at construction.
        /// </summary>
        public float[,] btl_chr_pos_dat = new float[6, 6];		//	戦闘中　キャラクターの位置を保存する為のバッファー

        /// <summary>
        /// Holds 11 Vector3 entries, matching the battle-slot count, each starting at (0, 0, 0).
        /// </summary>
        public UnityEngine.Vector3[] btl_chr_def_trans = new UnityEngine.Vector3[11];	//	デフォルトトランスフォーム

        /*================================================================================*/
        //	自キャラ合体技用【ＢＹＴＥ単位】【ＨＷＯＲＤ単位】
        public short[][] btl_chr_jskill_per = new short[5][];		//	キャラクターの個人的なスキル発動率保存用		2004.10. 2

        /*================================================================================*/
        //	自キャラ合体技専門【ＢＹＴＥ単位】
        public short[] btl_chr_senjyutu_set = new short[5];	//	戦術変更時テンポラリ 2003. 9.22

        /*================================================================================*/
        //	【ＢＹＴＥ単位】
        public short[] btl_chr_ofs_y = new short[5];		//	Ｙ補正値
        /// <summary>
        /// btl_chr_ofs_x and btl_chr_ofs_y hold five entries, not 11, so a battle index above 4
        /// fits the 11-entry btl_chr_* tables but throws here.
        /// </summary>
        public short[] btl_chr_ofs_x = new short[5];		//	Ｘ補正値

        /*================================================================================*/
        //	ＢＴＬストーリーコマンド処理用【ＢＹＴＥ単位】

        public int[] req_dam_tbl_num = new int[200];		//	バトル　位置予約指定ＮＯ ダメージ記録テーブル

        /// <summary>
        /// Has 200 outer slots with null inner arrays, matching req_dam_tbl_num and
        /// btl_tag_set_tbl, so an index from 0 to 199 fits all three.
        /// </summary>
        public short[][] req_dam_tbl = new short[200][];		//	バトル　位置予約指定
        public short[] btl_tag_set_tbl = new short[200];		//	バトル　位置予約指定ＮＯ

        /// <summary>
        /// Has six outer slots whose inner arrays start null.
        /// </summary>
        public short[][] btl_emy_skill = new short[6][];		//	敵がつかう魔力　番号		2004. 9.25

        /// <summary>
        /// Holds six sbyte entries despite the btl_chr_ prefix.
        /// </summary>
        public sbyte[] btl_chr_death_turn = new sbyte[6];		//	死にターン残り	2003.6.21
        /// <summary>
        /// All six names start null.
        /// </summary>
        public string[] btl_mon_name = new string[6];		//	モンスター名	2003/04/23

        /*================================================================================*/
        //	【ＨＷＯＲＤ単位】
        public int[] btl_chr_drain_damage = new int[11];						// ドレイン用一時保存エリア

        /// <summary>
        /// Holds five short entries despite the btl_chr_ prefix.
        /// </summary>
        public short[] btl_chr_ptn_cancel_cnt = new short[5];				// パターン変更を中断するカウンタ

        /*================================================================================*/
        //【ＷＯＲＤ】
        public short[] btl_chr_stat_chg_flg = new short[11];					// ステータスを変化させたか判定 2004. 6.23

        // 確立変動数値
        public sbyte[] btl_chr_rijene_per = new sbyte[11];					// リジェネ確立
        /// <summary>
        /// Rates are sbyte in -128..127, so a value of 100 fits but 200 does not.
        /// </summary>
        public sbyte[] btl_chr_mrijene_per = new sbyte[11];					// マインドリジェネ確立（ＳＰはＨＰよりも少しだけ多く回復する）

        /*================================================================================*/
        //	ＷＯＲＤ・ＧＲＯＵＰ単位
        public short[] btl_mst_thk = new short[6];							// モンスター移動指定テーブル

        /*================================================================================*/
        //	バトルカウントアップ用
        public int[] btl_act_que_time_cnt = new int[11];						// バトル キャラクター行動順

        //	状態退避用【ＷＯＲＤ単位】
        public short[,] keep_act_que_tbl = new short[11, 2];					// バトル キャラの状態記録 0:行動順位 1:フラグ判定
        /// <summary>
        /// Has the same 11 entries as btl_act_que_tbl, so Array.Copy(btl_act_que_tbl,
        /// btl_act_que_tbl_back, 11) fits exactly. keep_act_que_tbl above stores two values per
        /// slot in an 11 × 2 rectangular array.
        /// </summary>
        public short[] btl_act_que_tbl_back = new short[11];					// バトル キャラクター行動順テーブル

        //	移動位置確定【ＢＹＴＥ単位】
        public bool[] kp_big_emy_flg = new bool[6];							// 大キャラ判定バッファ
        /// <summary>
        /// kp_big_emy_flg, kp_leader_emy_flg and kp_small_emy_flg each hold six bool entries, all
        /// false at construction.
        /// </summary>
        public bool[] kp_leader_emy_flg = new bool[6];						// ボスキャラ判定バッファ
        public bool[] kp_small_emy_flg = new bool[6];						// 小キャラ判定バッファ


        //  キャラクター別移動位置テンポラリ
        public int[] MoveChr = new int[16];						//  移動中キャラクター料
        public int[] move_pos_idx = new int[16];					//  指定位置 INDEX
        public int[] move_pos_cnt = new int[16];					//  指定位置最大値
        public int[] move_lop_flg = new int[16];					//  ループ指定
        public int[] move_wait_time = new int[16];				//  ウエイト時間
        /// <summary>
        /// Short speed entries that start at 0.
        /// </summary>
        public short[] move_chr_spd_mem = new short[16];					//  移動位置速度バッファ

        /// <summary>
        /// Each of the 16 outer slots from move_pos_x through move_ang_cnt starts null and no inner
        /// length is set here, so move_pos_x[s][n] throws until move_pos_x[s] is assigned.
        /// </summary>
        public short[][] move_pos_x = new short[16][];					//  目的地Ｘ
        public short[][] move_pos_y = new short[16][];					//  目的地Ｙ
        public short[][] move_spd = new short[16][];					//  速度
        public short[][] move_wait = new short[16][];					//  待ち時間
        public sbyte[][] move_muki = new sbyte[16][];					//  向き
        public sbyte[][] move_jmp = new sbyte[16][];					//  Ｙジャンプ力
        public sbyte[][] move_pyon_cnt = new sbyte[16][];				//  ぴょんぴょんカウンタ
        /// <summary>
        /// Set and clear flags are int, so each step entry holds 32 bits where the sbyte fields
        /// beside it hold 8.
        /// </summary>
        public int[][] move_flg_set = new int[16][];                  //  セットフラグ
        public int[][] move_flg_clr = new int[16][];					//  クリアーフラグ
        public sbyte[][] move_pyon_rot = new sbyte[16][];				//  ぴょんぴょん回転角度
        public sbyte[][] move_ang = new sbyte[16][];					//  回転角度
        public sbyte[][] move_ang_cnt = new sbyte[16][];				//  回転角度カウント

        /// <summary>
        /// move_alpha and move_alpha_time are jagged sbyte arrays per slot. move_alpha_obj,
        /// move_alpha_now and move_alpha_spd below are flat int arrays with one value per slot.
        /// </summary>
        public sbyte[][] move_alpha = new sbyte[16][];					// アルファ値
        public sbyte[][] move_alpha_time = new sbyte[16][];				// アルファ値変更速度

        public sbyte[][] move_pyon_rot_frame = new sbyte[16][];			//  ぴょんぴょん回転フレーム（　機能無効　）
        public sbyte[][] move_draw_ofx = new sbyte[16][];				//  描写補正用Ｘ（ディフォルト基準）
        public sbyte[][] move_draw_ofy = new sbyte[16][];				//  描写補正用Ｙ（ディフォルト基準）
        public sbyte[][] move_blend_add = new sbyte[16][];				//  加算合成フラグ
        public sbyte[][] move_blend_add_cnt = new sbyte[16][];				//  点滅カウンタ
        public sbyte[][] move_blend_add_time = new sbyte[16][];				//  点滅時間カウンタ
        /// <summary>
        /// Flat int arrays with one value per move slot, zero at construction.
        /// </summary>
        public int[] move_alpha_obj = new int[16];						// アルファ値を適応するオブジェクト番号
        public int[] move_alpha_now = new int[16];						// アルファ値バッファ
        public int[] move_alpha_spd = new int[16];						// アルファ値変更速度

        /// <summary>
        /// move_blend_add_base is one sbyte per slot, while the blend counters after it are int.
        /// </summary>
        public sbyte[] move_blend_add_base = new sbyte[16];				//  ベース加算合成フラグ
        public int[] move_blend_add_cnt_max = new int[16];				//  点滅最大カウンタ
        public int[] move_blend_add_cnt_now = new int[16];				//  点滅時間カウント
        public int[] move_blend_add_spd = new int[16];					//  点滅時間バッファ


        //	ワーク用退避バッファ【ＷＯＲＤ単位】
        public short[] wk_move_pos_x = new short[20];					//  目的地Ｘ
        /// <summary>
        /// These wk_move_* work copies hold 20 entries each, four more than the 16 move slots. They
        /// are flat arrays rather than jagged ones, so they need no inner allocation.
        /// </summary>
        public short[] wk_move_pos_y = new short[20];					//  目的地Ｙ
        public short[] wk_move_spd = new short[20];					//  速度
        public short[] wk_move_wait = new short[20];					//  待ち時間
        public sbyte[] wk_move_muki = new sbyte[20];					//  向き
        public sbyte[] wk_move_jmp = new sbyte[20];					//  Ｙジャンプ力
        public sbyte[] wk_move_pyon_cnt = new sbyte[20];				//  ぴょんぴょんカウンタ
        /// <summary>
        /// The element type is int, matching the inner arrays of move_flg_set, so values copy
        /// across without conversion.
        /// </summary>
        public int[] wk_move_flg_set = new int[20];					//  セットフラグ
        public int[] wk_move_flg_clr = new int[20];					//  クリアーフラグ
        public sbyte[] wk_move_pyon_rot = new sbyte[20];				//  ぴょんぴょん回転角度

        /// <summary>
        /// Has 16 null outer slots, while wk_move_pru_cnt beside it is a flat 20-entry work array.
        /// </summary>
        public sbyte[][] move_pru_cnt = new sbyte[16][];
        public sbyte[] wk_move_pru_cnt = new sbyte[20];				//  ぷるぷるカウンタバッファ

        public sbyte[] wk_move_ang = new sbyte[20];					//  回転角度
        public sbyte[] wk_move_ang_cnt = new sbyte[20];				//  回転角度カウント

        public sbyte[] wk_move_alpha = new sbyte[20];					//  アルファ値
        public sbyte[] wk_move_alpha_time = new sbyte[20];					//  アルファ値変更速度

        public sbyte[] wk_move_pyon_rot_frame = new sbyte[20];			//  ぴょんぴょん回転フレーム（　機能無効　）
        public sbyte[] wk_move_draw_ofx = new sbyte[20];				//  描写補正用Ｘ（ディフォルト基準）
        public sbyte[] wk_move_draw_ofy = new sbyte[20];				//  描写補正用Ｙ（ディフォルト基準）
        public sbyte[] wk_move_blend_add = new sbyte[20];				//  加算合成フラグ

        /// <summary>
        /// These two work arrays hold 16 entries, not 20 like wk_move_blend_add and the other
        /// wk_move_* arrays. An index from 16 to 19 that fits those throws IndexOutOfRangeException
        /// here.
        /// </summary>
        public sbyte[] wk_move_blend_add_cnt = new sbyte[16];				//  点滅カウンタ
        public sbyte[] wk_move_blend_add_time = new sbyte[16];				//  点滅時間カウンタ

        /// <summary>
        /// Has eight outer slots whose inner short arrays start null.
        /// </summary>
        public short[][] time_stop_data = new short[8][];						//  停止判定用データテーブル

        /// <summary>
        /// Holds 33 short entries.
        /// </summary>
        public short[] tag_cur_pos = new short[33];				//	カーソル位置情報テンポラリ

        /*================================================================================*/
        //	ターンコマンド
        public short[] turn_command_set_chr = new short[5];						//	ターンコマンド実行キャラクター

        /*================================================================================*/
        //	位置予約用配列
        public sbyte[][][] move_efe_para = new sbyte[16][][];				//	エフェクト登録
        /// <summary>
        /// Has 20 outer slots with null inner arrays, matching the 20-entry work arrays.
        /// move_efe_para above is one level deeper, with 16 outer slots and two null levels below
        /// them.
        /// </summary>
        public sbyte[][] wk_move_efe_para = new sbyte[20][];				//	エフェクト登録ワーク用

        public sbyte[][][] move_snd_para = new sbyte[16][][];				//	サウンド登録
        public sbyte[][] wk_move_snd_para = new sbyte[20][];				//	サウンド登録ワーク用

        /// <summary>
        /// Nests four levels deep, and only the 16 outer slots exist at construction.
        /// move_fset_para[s], [s][a] and [s][a][b] must each be assigned before an element can be
        /// read; wk_move_fset_para is one level shallower, with 20 outer slots.
        /// </summary>
        public short[][][][] move_fset_para = new short[16][][][];					//	フラグ登録
        public short[][][] wk_move_fset_para = new short[20][][];					//	フラグ登録ワーク用

        /// <summary>
        /// Has the same 16-slot four-level shape as move_fset_para, with a 20-slot three-level work
        /// copy.
        /// </summary>
        public short[][][][] move_hset_para = new short[16][][][];					//	ヒット登録
        public short[][][] wk_move_hset_para = new short[20][][];					//	ヒット登録ワーク用

        public short[][][][] move_cmd_para = new short[16][][][];					//	コマンド登録
        public short[][][] wk_move_cmd_para = new short[20][][];					//	コマンド登録ワーク用

        /// <summary>
        /// Has 16 outer slots with null inner arrays, while wk_move_ptn_num is a flat 20-entry
        /// array.
        /// </summary>
        public short[][] move_ptn_num = new short[16][];						//	パターン登録
        public short[] wk_move_ptn_num = new short[20];						//	パターン登録ワーク用

        /*================================================================================*/
        //	停止カウント待ち用
        public short[] scr_btl_wait = new short[4];		//  SLWait		停止時間
        /// <summary>
        /// scr_btl_wait, scr_btl_wait_chr, scr_btl_wait_dat and scr_btl_wait_label hold four
        /// entries each, so one index from 0 to 3 fits all of them.
        /// </summary>
        public short[] scr_btl_wait_chr = new short[4];	//  SLWait		停止キャラ
        public int[] scr_btl_wait_dat = new int[4];		//  SLWait		停止現在番号
        public int[] scr_btl_wait_label = new int[4];	//  SLWait		停止後移動ラベル


        //	キュー専用配置計算用
        public int[] btl_que_chr_pos_ini = new int[11];						// バトル キャラクター配置テーブル

        //	アイコン化
        public short[] toki_btl_act_ring_ico = new short[11];				// バトル中アクションリング出現情報
        /// <summary>
        /// Holds 11 entries, matching toki_btl_act_ring_ico and the battle-slot tables.
        /// </summary>
        public short[] toki_btl_skl_use_select = new short[11];				// 行動選択で「スキルを使う」を選択したか判定


        /*================================================================================*/
        //	キャラクターモード（複数凝ったキャラ扱いが可能）
        public int[] gchr_atr_size_x = new int[115];					//  アトリビュートサイズＸ
        /// <summary>
        /// The 115-entry gchr_* arrays from gchr_atr_size_x through gchr_blend_add_num, and again
        /// from gchr_spd_x through gchr_height further down, share one slot index from 0 to 114.
        /// </summary>
        public int[] gchr_atr_size_y = new int[115];					//  アトリビュートサイズＹ
        /// <summary>
        /// int flags give each character slot 32 bits.
        /// </summary>
        public int[] gchr_flg = new int[115];							//  フラグ
        public int[] gchr_flg2 = new int[115];							//  フラグ２
        public short[] gchr_x = new short[115];						//  現在地Ｘ
        public short[] gchr_y = new short[115];						//  現在地Ｙ
        /// <summary>
        /// x and y are short, limited to -32768..32767, while z is int. Copying gchr_z into a short
        /// field would need a cast that drops the high bits.
        /// </summary>
        public int[] gchr_z = new int[115];							//  現在地Ｚ
        /// <summary>
        /// The old, object, bef and make position sets repeat the same layout of short x, short y
        /// and int z, so a whole position copies between sets field by field without conversion.
        /// </summary>
        public short[] gchr_old_x = new short[115];					//  前回現在地Ｘ
        public short[] gchr_old_y = new short[115];					//  前回現在地Ｙ
        public int[] gchr_old_z = new int[115];						//  前回現在地Ｚ
        public short[] gchr_object_x = new short[115];					//  オブジェクト座標Ｘ
        public short[] gchr_object_y = new short[115];					//  オブジェクト座標Ｙ
        public int[] gchr_object_z = new int[115];						//  オブジェクト座標Ｚ
        public short[] gchr_bef_x = new short[115];					//  退避座標Ｘ
        public short[] gchr_bef_y = new short[115];					//  退避座標Ｙ
        public int[] gchr_bef_z = new int[115];						//  退避座標Ｚ
        /// <summary>
        /// gchr_add_pru is short but its counter gchr_add_pru_cnt is sbyte, so the counter wraps
        /// after 127.
        /// </summary>
        public short[] gchr_add_pru = new short[115];					//  画面加速度
        public sbyte[] gchr_add_pru_cnt = new sbyte[115];				//  画面加速度カウンタ
        public sbyte[] gchr_rot_add = new sbyte[115];					//  回転加算値
        public sbyte[] gchr_rot_muki = new sbyte[115];					//  回転方向フラグ
        /// <summary>
        /// Image numbers are sbyte, so a number above 127 cannot be stored.
        /// </summary>
        public sbyte[] gchr_image_num = new sbyte[115];           //  キャラクター画像番号
        public sbyte[] gchr_char_type = new sbyte[115];				//  キャラクタータイプ
        public sbyte[] gchr_muki = new sbyte[115];						//  キャラクター向き
        public sbyte[] gchr_move_muki = new sbyte[115];				//  キャラクター移動向き
        public sbyte[] gchr_move_type = new sbyte[115];				//  キャラクター移動タイプ
        public sbyte[] gchr_atr_type = new sbyte[115];					//  キャラクター判定タイプ
        public sbyte[] gchr_ofs_x = new sbyte[115];					//  オフセットＸ
        public sbyte[] gchr_ofs_y = new sbyte[115];					//  オフセットＹ
        public short[] gchr_make_x = new short[115];					//  作成位置Ｘ
        public short[] gchr_make_y = new short[115];					//  作成位置Ｙ
        public int[] gchr_make_z = new int[115];						//  作成Ｚ
        /// <summary>
        /// gchr_spd is short per slot, while the gchr_spd_x and gchr_spd_y additions further down
        /// are int.
        /// </summary>
        public short[] gchr_spd = new short[115];						//  移動スピード
        public sbyte[] gchr_ptn_cnt = new sbyte[115];					//  パターンカウンタ
        public sbyte[] gchr_make_muki = new sbyte[115];				//  作成時向き
        public sbyte[] gchr_old_move = new sbyte[115];					//  過去の移動結果
        public sbyte[] gchr_think_cnt = new sbyte[115];				//  思考用カウンタ
        public sbyte[] gchr_act_cnt = new sbyte[115];					//  アクション用カウンタ
        public sbyte[] gchr_muki_chg = new sbyte[115];					//  向き入れ替えフラグ
        public sbyte[] gchr_eve = new sbyte[115];						//  イベント内容
        public sbyte[] gchr_fuk = new sbyte[115];						//  動きの向き
        public sbyte[] gchr_fuk_mode = new sbyte[115];					//  動きモード
        public sbyte[] gchr_fuk_move_cnt = new sbyte[115];				//  移動量カウント
        public sbyte[] gchr_ang_cnt = new sbyte[115];					//  角度カウンタ
        public sbyte[] gchr_ang_idx = new sbyte[115];					//  角度Ｉｄｘ
        public sbyte[] gchr_ang = new sbyte[115];						//  角度
        public sbyte[] gchr_make_ang = new sbyte[115];					//  作成時角度
        /// <summary>
        /// gchr_hp_max and gchr_hp are short, so field HP is limited to 32767, unlike the int
        /// btl_chr_hp used in battle.
        /// </summary>
        public short[] gchr_hp_max = new short[115];					//  最大ＨＰ
        public short[] gchr_bas_spd = new short[115];					//  基本速度
        public sbyte[] gchr_rot_add_frame = new sbyte[115];			//  回転フレーム加算値
        public sbyte[] gchr_rot_add_frame_add = new sbyte[115];				//  回転フレーム加算バッファ
        public sbyte[] gchr_stp_cnt = new sbyte[115];					//  停止カウンタ
        public short[] gchr_hp = new short[115];						//  ＨＰ
        public sbyte[] gchr_blend_add_cnt = new sbyte[115];				//  加算ブレンド数値
        public sbyte[] gchr_blend_add_num = new sbyte[115];

        /// <summary>
        /// bupNum through bupChr hold three entries each and mix short and sbyte types, so one
        /// index from 0 to 2 fits all seven.
        /// </summary>
        public short[] bupNum = new short[3];
        public short[] bupPosX = new short[3];
        public short[] bupPosY = new short[3];
        public sbyte[] bupOldNum = new sbyte[3];
        public sbyte[] bupImg = new sbyte[3];
        public short[] bupCnt = new short[3];
        public short[] bupChr = new short[3];

        /// <summary>
        /// Holds eight short entries.
        /// </summary>
        public short[] mimic_idx_tbl = new short[8];

        //  ワープポイント
        public sbyte[] worp_flg = new sbyte[100];
        /// <summary>
        /// worp_flg through worp_bit_num hold 100 entries each, as do map_worp, makWorpIdx,
        /// worp_x_ofs and worp_y_ofs, so a warp index from 0 to 99 fits all of them.
        /// </summary>
        public short[] worp_x = new short[100];
        public short[] worp_y = new short[100];
        /// <summary>
        /// Attribute sizes are int while worp_x and worp_y are short.
        /// </summary>
        public int[] worp_atr_size_x = new int[100];
        public int[] worp_atr_size_y = new int[100];
        public sbyte[] worp_image_num = new sbyte[100];
        public sbyte[] worp_muki = new sbyte[100];
        public sbyte[] worp_height = new sbyte[100];
        public sbyte[] worp_para_cnt = new sbyte[100];
        /// <summary>
        /// Has 100 outer slots with null inner int arrays. worp_para_cnt beside it is sbyte, so a
        /// count above 127 cannot be stored.
        /// </summary>
        public int[][] worp_para = new int[100][];
        public sbyte[] worp_map_name = new sbyte[100];
        public sbyte[] worp_bit_num = new sbyte[100];

        /// <summary>
        /// jinkei_pos_buf and jinkei_mov_add have five outer slots each, and their inner arrays
        /// stay null until assigned.
        /// </summary>
        public short[][] jinkei_pos_buf = new short[5][];
        public short[][] jinkei_mov_add = new short[5][];
        public bool[] kibako_open_chr_flg = new bool[6];
        /// <summary>
        /// Holds 11 sbyte entries, one per battle slot.
        /// </summary>
        public sbyte[] btl_req_wait_time = new sbyte[11];
        /// <summary>
        /// Starts non-null, unlike the string array entries in this class.
        /// </summary>
        public string menu_title = "";

        /// <summary>
        /// makFlgIdx has 115 entries like the gchr_* tables, and makWorpIdx has 100 like the worp_*
        /// tables. makMedalIdx has a single entry, so only index 0 is valid.
        /// </summary>
        public int[] makFlgIdx = new int[115];
        public int[] makWorpIdx = new int[100];
        public int[] makMstIdx = new int[10];
        public int[] makObjIdx = new int[60];
        public int[] makMedalIdx = new int[1];
        /// <summary>
        /// Holds 64 int entries.
        /// </summary>
        public int[] makParDat = new int[64];

        //  スクリプト
        public sbyte[] scr_data = new sbyte[150000];
        /// <summary>
        /// scr_data above is a 150000-entry sbyte buffer, about 146 KiB, and scr_label holds 200
        /// int entries.
        /// </summary>
        public int[] scr_label = new int[200];
        /// <summary>
        /// scr_hensu, mem_hensu, mem_hensu_q and mem_hensu_btl are 2000-entry short arrays, and the
        /// four matching flag arrays are 2000-entry sbyte arrays. Array.Copy of all 2000 entries
        /// between any two arrays of the same type therefore fits exactly.
        /// </summary>
        public short[] scr_hensu = new short[2000];
        /// <summary>
        /// Each short set takes 2000 × 2 = 4000 bytes, and each sbyte flag set takes 2000 bytes.
        /// </summary>
        public short[] mem_hensu = new short[2000];
        public sbyte[] scr_flg = new sbyte[2000];
        public sbyte[] mem_flg = new sbyte[2000];
        /// <summary>
        /// The _q pair repeats mem_hensu and mem_flg with identical lengths and element types.
        /// </summary>
        public short[] mem_hensu_q = new short[2000];
        public sbyte[] mem_flg_q = new sbyte[2000];
        /// <summary>
        /// The _btl pair also repeats mem_hensu and mem_flg with identical lengths and element
        /// types.
        /// </summary>
        public short[] mem_hensu_btl = new short[2000];
        public sbyte[] mem_flg_btl = new sbyte[2000];
        /// <summary>
        /// Holds four int entries, while scr_msg, bk_scr_msg and bk_a_msg below hold three strings
        /// each.
        /// </summary>
        public int[] scr_msg_draw_flg = new int[4];
        /// <summary>
        /// All three entries start null. a_msg further down instead holds three StringBuilder
        /// instances created at construction.
        /// </summary>
        public string[] scr_msg = new string[3];
        public string[] bk_scr_msg = new string[3];
        public string[] bk_a_msg = new string[3];
        /// <summary>
        /// Holds eight int entries.
        /// </summary>
        public int[] ret_idx = new int[8];
        /// <summary>
        /// Has four outer slots with null inner arrays.
        /// </summary>
        public short[][] uin_posi = new short[4][];
        /// <summary>
        /// Holds four strings, all null at construction.
        /// </summary>
        public string[] rnd_msg_tmp = new string[4];
        /// <summary>
        /// Holds 100 short entries, the same count as the efe_buff_* arrays.
        /// </summary>
        public short[] tefe_lock_tbl = new short[100];
        /// <summary>
        /// Has 30 outer slots, matching top_msg, so an index from 0 to 29 fits both; the inner
        /// short arrays start null.
        /// </summary>
        public short[][] top_msg_tbl = new short[30][];
        public string[] top_msg = new string[30];
        /// <summary>
        /// Holds three int entries, matching scr_msg_cnt.
        /// </summary>
        public int[] msg_num = new int[3];
        /// <summary>
        /// The six msg_if_jmp_* arrays hold two entries each; msg_if_jmp_lavel_adr is short and the
        /// rest are int.
        /// </summary>
        public int[] msg_if_jmp_map = new int[2];
        public int[] msg_if_jmp_lavel = new int[2];
        public int[] msg_if_jmp_x = new int[2];
        public int[] msg_if_jmp_y = new int[2];
        public int[] msg_if_jmp_muki = new int[2];
        public short[] msg_if_jmp_lavel_adr = new short[2];
        public int[] scr_msg_cnt = new int[3];
        /// <summary>
        /// code_put_work and code_put_work_str each hold ten entries, so one index from 0 to 9
        /// pairs an int with a string, which starts null.
        /// </summary>
        public int[] code_put_work = new int[10];
        public string[] code_put_work_str = new string[10];
        /// <summary>
        /// Holds 450 strings, the same length as the shop lists, all null at construction.
        /// </summary>
        public string[] menu_one_page_data = new string[450];

        //  エフェクト
        public short[][][] ply_efe_data = new short[1][][];
        /// <summary>
        /// Each ply_*_data and ply_*_size array, plus line_cnt_keep and the efe_ani_* arrays, has
        /// an outer length of 1. Index 0 is the only valid first index, and both deeper levels
        /// start null.
        /// </summary>
        public short[][][] ply_img_data = new short[1][][];
        public short[][][] ply_mov_data = new short[1][][];
        public short[][][] ply_rol_data = new short[1][][];
        public short[][][] ply_li_data = new short[1][][];
        public short[][][] ply_en_data = new short[1][][];
        public short[][][] ply_si_data = new short[1][][];
        public short[][][] ply_km_data = new short[1][][];
        public short[][][] ply_lip_data = new short[1][][];
        public sbyte[][][] ply_img_no = new sbyte[1][][];
        public sbyte[][][] ply_cut_no = new sbyte[1][][];
        public short[][][] line_cnt_keep = new short[1][][];
        public sbyte[][][] ply_efe_size = new sbyte[1][][];
        public sbyte[][][] ply_img_size = new sbyte[1][][];
        public sbyte[][][] ply_mov_size = new sbyte[1][][];
        public sbyte[][][] ply_rol_size = new sbyte[1][][];
        public sbyte[][][] ply_li_size = new sbyte[1][][];
        public sbyte[][][] ply_en_size = new sbyte[1][][];
        public sbyte[][][] ply_si_size = new sbyte[1][][];
        public sbyte[][][] ply_km_size = new sbyte[1][][];
        public sbyte[][][] ply_lip_size = new sbyte[1][][];
        /// <summary>
        /// efe_buff_data_efe_no through efe_ply_mode hold 100 entries each, so one effect index
        /// from 0 to 99 fits all of them.
        /// </summary>
        public short[] efe_buff_data_efe_no = new short[100];
        public short[] efe_buff_data_efe_file_no = new short[100];
        public sbyte[] efe_buff_data_wait_cnt = new sbyte[100];
        public sbyte[] efe_buff_data_end_flg = new sbyte[100];
        public sbyte[] efe_buff_data_efe_ani_end_idx = new sbyte[100];
        public sbyte[] efe_buff_data_mode = new sbyte[100];
        public short[] efe_buff_data_mk_wait = new short[100];
        /// <summary>
        /// efe_buff_hatudou_pos and efe_buff_target_pos start at (0, 0, 0) in every entry.
        /// </summary>
        public UnityEngine.Vector3[] efe_buff_hatudou_pos = new UnityEngine.Vector3[100];
        public UnityEngine.Vector3[] efe_buff_target_pos = new UnityEngine.Vector3[100];
        public sbyte[] efe_buff_data_shake_cnt = new sbyte[100];
        /// <summary>
        /// Times are short, so they cap at 32767.
        /// </summary>
        public short[] all_efe_time = new short[100];
        public sbyte[] efe_ply_mode = new sbyte[100];
        /// <summary>
        /// Has an outer length of 1 with two null levels below it.
        /// </summary>
        public sbyte[][][] efe_ani_cnt = new sbyte[1][][];
        public sbyte[][][] efe_ani_idx = new sbyte[1][][];
        /// <summary>
        /// Each of the eight *PtnDataCnt arrays holds a single short, so [0] is the only valid
        /// index.
        /// </summary>
        public short[] PtnDataCnt = new short[1];
        public short[] MPtnDataCnt = new short[1];
        public short[] RPtnDataCnt = new short[1];
        public short[] EPtnDataCnt = new short[1];
        public short[] LiPtnDataCnt = new short[1];
        public short[] EnPtnDataCnt = new short[1];
        public short[] SiPtnDataCnt = new short[1];
        public short[] KmPtnDataCnt = new short[1];
        /// <summary>
        /// img_req_data, li_req_data and req_chk_buff have 100 outer slots, si_req_data has 64, and
        /// en_req_data, li_chk_buff and li_other_data have 90. All of their inner arrays start
        /// null.
        /// </summary>
        public short[][] img_req_data = new short[100][];
        public short[][] si_req_data = new short[64][];
        public short[][] li_req_data = new short[100][];
        public short[][] en_req_data = new short[90][];
        public short[][] li_chk_buff = new short[90][];
        public short[][] li_other_data = new short[90][];
        public short[][] req_chk_buff = new short[100][];

        /// <summary>
        /// Holds nine sbyte entries.
        /// </summary>
        public sbyte[] area_emy_idx_tbl = new sbyte[9];
        /// <summary>
        /// Unlike the string arrays, all three entries are StringBuilder objects created here, so
        /// a_msg[i].Append works from construction without a null check.
        /// </summary>
        public StringBuilder[] a_msg = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
        /// <summary>
        /// Holds six short entries.
        /// </summary>
        public short[] tokkou_exec_idx = new short[6];
        /// <summary>
        /// Holds three sbyte entries.
        /// </summary>
        public sbyte[] opt_sound_chg_flg = new sbyte[3];

        //  マップ上オブジェクト
        public sbyte[] map_top_obj_use = new sbyte[400];
        /// <summary>
        /// The seven map_top_obj_* arrays hold 400 entries each, so one object index from 0 to 399
        /// fits all of them. map_top_obj_use is sbyte, while the positions, pattern, speeds and
        /// time are int.
        /// </summary>
        public int[] map_top_obj_x = new int[400];
        public int[] map_top_obj_y = new int[400];
        public int[] map_top_obj_ptn = new int[400];
        public int[] map_top_obj_spdx = new int[400];
        public int[] map_top_obj_spdy = new int[400];
        public int[] map_top_obj_time = new int[400];

        //  タイトル背景
        public int[] title_bg_x = new int[10];
        /// <summary>
        /// title_bg_x, title_bg_y, title_bg_use and title_bg_spd hold ten entries each.
        /// </summary>
        public int[] title_bg_y = new int[10];
        public sbyte[] title_bg_use = new sbyte[10];
        public int[] title_bg_spd = new int[10];

        /// <summary>
        /// Holds five int entries.
        /// </summary>
        public int[] kakoi_num = new int[5];
        /// <summary>
        /// kotei_flo_num through kotei_flo_sy hold 16 short entries each.
        /// </summary>
        public short[] kotei_flo_num = new short[16];
        public short[] kotei_flo_x = new short[16];
        public short[] kotei_flo_y = new short[16];
        public short[] kotei_flo_sx = new short[16];
        public short[] kotei_flo_sy = new short[16];

        /// <summary>
        /// The eight top_draw_* arrays hold two entries each; top_draw_pat and top_draw_mode are
        /// short and the rest are int.
        /// </summary>
        public int[] top_draw_idx = new int[2];
        public int[] top_draw_x = new int[2];
        public int[] top_draw_y = new int[2];
        public short[] top_draw_pat = new short[2];
        public int[] top_draw_alpha = new int[2];
        public int[] top_draw_rgb_alpha = new int[2];
        public int[] top_draw_kage = new int[2];
        public short[] top_draw_mode = new short[2];

        /// <summary>
        /// Holds 20 short entries.
        /// </summary>
        public short[] kakin_hensu = new short[20];
        public short[] keep_msg_game = new short[3];
        /// <summary>
        /// A 5 × 2 rectangular array, with ten values allocated at construction.
        /// </summary>
        public short[,] ply_pos_bk = new short[5, 2];
        /// <summary>
        /// A 2 × 2 rectangular array of four shorts.
        /// </summary>
        public short[,] jewel_gousei_sozai_no = new short[2, 2];
        /// <summary>
        /// now_scr_msg and save_now_scr_msg hold four strings each, all null, so a copy between
        /// them fits exactly.
        /// </summary>
        public string[] now_scr_msg = new string[4];
        public string[] save_now_scr_msg = new string[4];
        /// <summary>
        /// scr_keep_msg and scr_keep_name_idx both hold 50 entries, so one index from 0 to 49 pairs
        /// a message with a name index; scr_keep_msg_line has only four.
        /// </summary>
        public string[] scr_keep_msg = new string[50];
        public int[] scr_keep_msg_line = new int[4];
        public short[] scr_keep_name_idx = new short[50];
        /// <summary>
        /// The element type is byte rather than sbyte, so entries range 0..255 and a value of 200
        /// stays 200 instead of reading as -56.
        /// </summary>
        public byte[] jewel_type_area = new byte[25];
        /// <summary>
        /// A 6 × 2 rectangular int array.
        /// </summary>
        public int[,] eat_keep_data = new int[6, 2];

        //  マップ
        public int[][] map_data = new int[250][];
        /// <summary>
        /// Has 250 outer slots with null inner int arrays, matching map_data.
        /// </summary>
        public int[][] map_data_put = new int[250][];
        /// <summary>
        /// map_atr_cnt and map_dat_height share the 250-slot outer length of map_data but have
        /// sbyte inner elements.
        /// </summary>
        public sbyte[][] map_atr_cnt = new sbyte[250][];
        public sbyte[][] map_dat_height = new sbyte[250][];
        /// <summary>
        /// ply_pos_buf and bk_ply_pos_buf each have 12 outer slots with null inner arrays.
        /// </summary>
        public short[][] ply_pos_buf = new short[12][];
        public short[][] bk_ply_pos_buf = new short[12][];
        /// <summary>
        /// Holds six short entries.
        /// </summary>
        public short[] ply_sub_jmp_pos = new short[6];

        /// <summary>
        /// The per-slot speed additions are int, unlike gchr_spd, which is short.
        /// </summary>
        public int[] gchr_spd_x = new int[115];						// 移動スピードｘ軸加算量
        public int[] gchr_spd_y = new int[115];						// 移動スピードｙ軸加算量

        /// <summary>
        /// Holds 115 short entries, like the other gchr_* tables.
        /// </summary>
        public short[] gchr_stat_idx = new short[115];					// 対応するステータスインデックスＮＯ

        /// <summary>
        /// The short damage fields cap at 32767, so gchr_dam_acm goes negative if a running total
        /// passes that value in unchecked arithmetic.
        /// </summary>
        public short[] gchr_dmg = new short[115];						// モンスターダメージ量
        public short[] gchr_dam_acm = new short[115];					// ダメージ受け量累計
        public short[] gchr_str = new short[115];						// 力
        public short[] gchr_def = new short[115];						// 防御力
        public short[] gchr_change = new short[115];					// モンスター種類
        public short[] gchr_wait_cnt = new short[115];					// アクション制御用カウンタ
        /// <summary>
        /// mst_mov_par1 and mst_mov_par2 hold 115 entries like the gchr_* tables, despite the mst_
        /// prefix.
        /// </summary>
        public short[] mst_mov_par1 = new short[115];					// モンスター動作パラメータ
        public short[] mst_mov_par2 = new short[115];					// モンスター動作パラメータ
        public short[] gchr_think_val = new short[115];					// モンスター思考用変数

        /// <summary>
        /// gchr_bur_chr through gchr_rot_cnt are 115-entry sbyte arrays, so each value is limited
        /// to -128..127.
        /// </summary>
        public sbyte[] gchr_bur_chr = new sbyte[115];					// 飛ばすキャラ
        public sbyte[] gchr_talk_flg = new sbyte[115];					// しゃべるかどうか
        public sbyte[] gchr_spc = new sbyte[115];						// その他の特殊な動作を行うモンスター指定
        public sbyte[] gchr_alpha = new sbyte[115];					// 透明度
        public sbyte[] gchr_think_dat = new sbyte[115];				// モンスター思考調査用データ
        public sbyte[] gchr_dam_cnt = new sbyte[115];					// モンスターダメージカウンタ
        public sbyte[] gchr_mtk_cnt = new sbyte[115];					// モンスター点滅カウンタ
        public sbyte[] gchr_atk_cnt = new sbyte[115];					// モンスター攻撃カウンタ
        public sbyte[] gchr_out_cnt = new sbyte[115];					// モンスター注意カウンタ
        public sbyte[] gchr_dam_sub = new sbyte[115];					// ダメージ計算補助
        public sbyte[] gchr_weight = new sbyte[115];					// 打ち負けるかどうか等の判定補助
        public sbyte[] gchr_dam_atb = new sbyte[115];					// モンスターダメージ属性
        /// <summary>
        /// mst_nxt_stp, mst_mov_typ and mst_mov_tim are 115-entry sbyte arrays, indexed like the
        /// gchr_* tables.
        /// </summary>
        public sbyte[] mst_nxt_stp = new sbyte[115];					// モンスター移動ステップ保存用
        public sbyte[] mst_mov_typ = new sbyte[115];					// モンスター移動タイプ
        public sbyte[] mst_mov_tim = new sbyte[115];					// モンスター移動時間
        public sbyte[] gchr_rot_cnt = new sbyte[115];					// 回転カウンタ
        /// <summary>
        /// Has 115 outer slots with null inner arrays.
        /// </summary>
        public sbyte[][] gchr_height = new sbyte[115][];				// 各地点での高さ保存用

        /*================================================================================*/
        //	プレイヤー特殊処理用
        public int[] ply_fmov_x = new int[2];				//	強制移動Ｘ
        /// <summary>
        /// The ply_fmov_* arrays hold two entries each, like the v2_scr_* arrays; ply_fmov_muki is
        /// sbyte and the rest are int.
        /// </summary>
        public int[] ply_fmov_y = new int[2];				//	強制移動Ｙ
        public int[] ply_fmov_spd = new int[2];				//	強制移動実速度
        public int[] ply_fmov_spd_x = new int[2];		//	強制移動速度Ｘ
        public int[] ply_fmov_spd_y = new int[2];		//	強制移動速度Ｙ
        public sbyte[] ply_fmov_muki = new sbyte[2];		//	強制移動向き
        /// <summary>
        /// suberi_key and chr_ptn_lock are 64-bit long arrays with two entries each.
        /// </summary>
        public long[] suberi_key = new long[2];
        public long[] chr_ptn_lock = new long[2];
        public short[] chr_ptn_lock_wait = new short[2];
        /// <summary>
        /// ply_spd_chg and ply_dam hold two short entries each, so damage is limited to 32767.
        /// </summary>
        public short[] ply_spd_chg = new short[2];			//	移動速度変更補正値
        public short[] ply_dam = new short[2];				//	プレイヤーダメージ量
        public int[] v2_scr_now_x = new int[2];					// 現在のスクリーン位置Ｘ（移動用）
        public int[] v2_scr_now_y = new int[2];					// 現在のスクリーン位置Ｙ（移動用）
        public int[] v2_add_scr_x = new int[2];					// 移動量Ｘ
        public int[] v2_add_scr_y = new int[2];					// 移動量Ｙ
        public int[] v2_old_scr_x = new int[2];					// 旧スクリーン位置Ｘ
        public int[] v2_old_scr_y = new int[2];					// 旧スクリーン位置Ｙ

        //  ワールド強制移動
        public int[] worp_x_ofs = new int[100];					//  ワープポイントＸ
        /// <summary>
        /// worp_x_ofs and worp_y_ofs are int with 100 entries, like worp_x and worp_y, which are
        /// short.
        /// </summary>
        public int[] worp_y_ofs = new int[100];					//  ワープポイントＹ

        //  リフト用
        public int[] lift_chr_num = new int[10];				//  リフト移動量
        /// <summary>
        /// lift_chr_num and lift_chr_flg hold ten int entries each.
        /// </summary>
        public int[] lift_chr_flg = new int[10];				//  リフト上フラグ

        //  キャラクター上表示系
        public short[] gchr_up_disp_img = new short[8];	//  表示画像番号
        /// <summary>
        /// The gchr_up_disp_* arrays hold eight entries, not the 115 of the other gchr_* tables, so
        /// a character slot index above 7 throws here.
        /// </summary>
        public short[] gchr_up_disp_pat = new short[8];	//  表示パターン
        public short[] gchr_up_disp_x = new short[8];	//  画面上表示Ｘ
        public short[] gchr_up_disp_y = new short[8];	//  画面上表示Ｙ
        public short[] gchr_up_disp_pri = new short[8];	//  描写プライオリティ
        public short[] gchr_up_disp_alp = new short[8];	//  アルファ値
        public short[] gchr_up_disp_zom = new short[8];	//  ズーム値
        /// <summary>
        /// bom_act_mov_pos, bom_act_mov_sub and throw_chk_pos hold two entries each.
        /// </summary>
        public short[] bom_act_mov_pos = new short[2];			//  爆発爆発爆弾アクションループ防止補助
        public short[] bom_act_mov_sub = new short[2];			//  爆発爆弾アクションループ条件
        public short[] throw_chk_pos = new short[2];				//  持ち上げてループ防止補助
        /// <summary>
        /// ply_efe_zan_x, ply_efe_zan_y and ply_efe_zan_vec hold two entries each, with the
        /// direction stored as sbyte.
        /// </summary>
        public short[] ply_efe_zan_x = new short[2];				//  プレイヤー残像エフェクトＸ
        public short[] ply_efe_zan_y = new short[2];				//  プレイヤー残像エフェクトＹ
        public sbyte[] ply_efe_zan_vec = new sbyte[2];			//  プレイヤー残像エフェクト向き

        //	リジェネ記憶バッファ
        public short[] ply_rec_hp = new short[2];
        /// <summary>
        /// The eight ply_rec_* and ply_fsh_* arrays hold two entries each. Amounts are short and
        /// counters are sbyte, so a counter wraps after 127.
        /// </summary>
        public short[] ply_rec_mp = new short[2];
        public short[] ply_rec_hpDec = new short[2];
        public short[] ply_rec_mpDec = new short[2];
        public sbyte[] ply_rec_hpCnt = new sbyte[2];
        public sbyte[] ply_rec_mpCnt = new sbyte[2];
        public sbyte[] ply_fsh_hpCnt = new sbyte[2];
        public sbyte[] ply_fsh_mpCnt = new sbyte[2];

        /// <summary>
        /// chr_eve_pos_fall_x and chr_eve_pos_fall_y hold two short entries each.
        /// </summary>
        public short[] chr_eve_pos_fall_x = new short[2];	// キャライベント発動位置記録テンポラリＸ
        public short[] chr_eve_pos_fall_y = new short[2];	// キャライベント発動位置記録テンポラリＹ

        /// <summary>
        /// ply_act_mov_pos and ply_act_mov_sub hold six entries, three times as many as the
        /// two-entry player arrays around them.
        /// </summary>
        public short[] ply_act_mov_pos = new short[6];		//  プレイヤーアクションループ防止補助
        public short[] ply_act_mov_sub = new short[6];        //  プレイヤーアクションループ条件

        /// <summary>
        /// oldMapX and oldMapY hold two int entries each.
        /// </summary>
        public int[] oldMapX = new int[2];					//  マップ参照を記憶
        public int[] oldMapY = new int[2];					//  マップ参照を記憶

        /// <summary>
        /// mst_eve_thk, mst_eve_num and mst_eve_pat hold 20 entries each, so one index from 0 to 19
        /// fits all three.
        /// </summary>
        public sbyte[] mst_eve_thk = new sbyte[20];					// モンスター戦闘発動条件テーブル
        public int[] mst_eve_num = new int[20];					// モンスター戦闘発動ＮＯテーブル
        public int[] mst_eve_pat = new int[20];					// モンスター戦闘発動パターンテーブル

        /// <summary>
        /// The four brk_* arrays hold ten entries each.
        /// </summary>
        public sbyte[] brk_hit_atr = new sbyte[10];					// 壊れるブロック用判定保存
        public sbyte[] brk_hit_cnt = new sbyte[10];					// 壊れるブロック用ヒットカウンタ
        public short[] brk_chr_x = new short[10];						// 壊れるブロック用判定スペースＸ
        public short[] brk_chr_y = new short[10];						// 壊れるブロック用判定スペースＹ

        /// <summary>
        /// ply_slw_efe_cnt is sbyte while ply_slw_cnt is int, and both hold two entries.
        /// </summary>
        public sbyte[] ply_slw_efe_cnt = new sbyte[2];				//  プレイヤー移動量エフェクト用カウンタ
        public int[] ply_slw_cnt = new int[2];					//  プレイヤー移動量

        public short[] ply_rep_pos_flg = new short[2];				//  プレイヤー繰り返し防止フラグ

        /// <summary>
        /// sikake_num and sikake_chk_y hold two entries each.
        /// </summary>
        public sbyte[] sikake_num = new sbyte[2];					//  マップチップ仕掛けロック用
        public short[] sikake_chk_y = new short[2];					//  マップチップ仕掛けロック用Ｙ

        /// <summary>
        /// Has two outer slots with null inner arrays.
        /// </summary>
        public sbyte[][] hako_nose_chr = new sbyte[2][];				//  箱乗せキャラ

        /// <summary>
        /// The ten itemDsp* arrays hold eight entries each, so one index from 0 to 7 fits all of
        /// them. Positions and bases are int; speeds, counters, effects and indexes are short.
        /// </summary>
        public sbyte[] itemDspTch = new sbyte[8];				//  アイテム表示
        public short[] itemDspCnt = new short[8];				//  アイテム表示カウンタ
        public short[] itemDspEfe = new short[8];				//  アイテム出現エフェクト
        public short[] itemDspIdx = new short[8];				//  アイテムインデックスＮＯ
        public int[] itemDspPosX = new int[8];					//  アイテム表示Ｘ軸
        public int[] itemDspPosY = new int[8];					//  アイテム表示Ｙ軸
        public int[] itemDspBseX = new int[8];					//  アイテム表示基準Ｘ軸
        public int[] itemDspBseY = new int[8];					//  アイテム表示基準Ｙ軸
        public short[] itemDspSpdX = new short[8];				//  アイテム表示速度Ｘ
        public short[] itemDspSpdY = new short[8];				//  アイテム表示速度Ｙ

        /// <summary>
        /// atrWlk, atrWlkCnt and chgWlk hold 600 short entries each.
        /// </summary>
        public short[] atrWlk = new short[600];						// 歩いた箇所のアトリビュートを記録
        public short[] atrWlkCnt = new short[600];					// 歩いたカウンタ
        public short[] chgWlk = new short[600];						// 歩いた箇所のアトリビュートを記録

        /// <summary>
        /// The four draw_*_fall arrays hold two int entries each.
        /// </summary>
        public int[] draw_chr_line_fall = new int[2];
        public int[] draw_chr_zoom_fall = new int[2];
        public int[] draw_chr_zoom_idx_fall = new int[2];
        public int[] draw_fall_line_fall = new int[2];

        //  弾
        public int[] tama_sch = new int[1];
        /// <summary>
        /// Every tama_* array, from tama_sch through tama_next_fre, holds a single entry, so index
        /// 0 is the only valid slot and any index of 1 or more throws IndexOutOfRangeException.
        /// </summary>
        public int[] tama_ofs_chr = new int[1];
        public int[] tama_flg = new int[1];
        public int[] tama_x = new int[1];
        public int[] tama_y = new int[1];
        public int[] tama_spd = new int[1];
        public int[] tama_spd_x = new int[1];
        public int[] tama_spd_y = new int[1];
        public int[] tama_spd_add = new int[1];
        public int[] tama_han = new int[1];
        public int[] tama_han_add = new int[1];
        public int[] tama_zan_x = new int[1];
        public int[] tama_zan_y = new int[1];
        public int[] tama_zan2_x = new int[1];
        public int[] tama_zan2_y = new int[1];
        public int[] tama_bef_zan_x = new int[1];
        public int[] tama_bef_zan_y = new int[1];
        public int[] tama_bef_zan2_x = new int[1];
        public int[] tama_bef_zan2_y = new int[1];
        public short[] tama_zof_x = new short[1];
        public short[] tama_zof_y = new short[1];
        public short[] tama_size_x = new short[1];
        public short[] tama_size_y = new short[1];
        public short[] tama_str = new short[1];
        public short[] tama_tim = new short[1];
        public short[] tama_deg = new short[1];
        public short[] tama_deg_add = new short[1];
        public short[] tama_near_search_deg = new short[1];
        public short[] tama_img = new short[1];
        public short[] tama_img_pat = new short[1];
        public short[] tama_img_pat_base = new short[1];
        public short[] tama_zan_pat = new short[1];
        public short[] tama_zan_pat2 = new short[1];
        public short[] tama_next_spd = new short[1];
        public short[] tama_next_deg = new short[1];
        public short[] tama_wait = new short[1];
        public short[] tama_life_cnt = new short[1];
        public short[] tama_make_chr = new short[1];
        public short[] tama_alpha = new short[1];
        public short[] tama_zoom = new short[1];
        public short[] tama_search_wait = new short[1];
        public short[] tama_search_dis = new short[1];
        public short[] tama_think_wait = new short[1];
        public short[] tama_data = new short[1];
        public sbyte[] tama_map_not_hit_cnt = new sbyte[1];
        public sbyte[] tama_cnt = new sbyte[1];
        public sbyte[] tama_near_search_cnt = new sbyte[1];
        public sbyte[] tama_lv = new sbyte[1];
        public sbyte[] tama_efe = new sbyte[1];
        public sbyte[] tama_blink = new sbyte[1];
        public sbyte[] tama_height = new sbyte[1];
        public sbyte[] tama_ani_cnt = new sbyte[1];
        public sbyte[] tama_next = new sbyte[1];
        public sbyte[] tama_next_cnt = new sbyte[1];
        public sbyte[] tama_next_fre = new sbyte[1];

        /// <summary>
        /// The body is empty because C# runs every field initializer above before the constructor
        /// body. Each new GameLib therefore allocates all of these arrays at once, including the
        /// 524288-entry any_buff and the 150000-entry scr_data.
        /// </summary>
        public GameLib()
        {
        }
    }
}
