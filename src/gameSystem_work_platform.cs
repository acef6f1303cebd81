// State of the data download, the web view, the news window, paid points and analytics.
public partial class gameSystem
{
	//************************************************************/
	//	ダウンロード
	//************************************************************/
	public string sdcard_path;
	public string mem_path;
	public int storage_mode;		// 1: files go to sdcard_path
	public int ios_flg;
	public string dl_fname;
	public int data_download_idx;
	public int data_download_max;
	public int data_download_end_flg;
	public short data_download_progress_add;	// percent of the current file
	public int coroutine_make_flg;		// coroutine GameMain is asked to start
	public int coroutine_pha;

	//************************************************************/
	//	WebView・お知らせ・お問い合わせ
	//************************************************************/
	public int web_view_ctrl_pha;
	public int web_view_window_x;
	public int web_view_window_y;
	public int web_view_window_w;
	public int web_view_window_h;
	public int web_view_ml;		// margins in device pixels
	public int web_view_mt;
	public int web_view_mr;
	public int web_view_md;
	public bool network_act;
	public int news_flg;
	public int otoiawase_wait;
	public int movie_loop_cnt;

	//************************************************************/
	//	課金・アナリティクス
	//************************************************************/
	public int kakin_req_flg;
	public int kakin_ans_flg;
	public int kakin_cancel_flg;
	public int analytics_item_cnt;
	public int[] analytics_item_req_idx = new int[79];
	public int[] analytics_item_req_val = new int[79];
	public static int code_analytics_value;
	public string ver_str = string.Empty;
	public string web_view_url = string.Empty;
	public string model_name = string.Empty;
}
