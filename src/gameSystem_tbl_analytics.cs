public partial class gameSystem
{
	// Item analytics: rows of { item no, divisor, send index (-1 = not sent) }, ended by a -1 row.
	private readonly int[][] analytics_item_send_idx_tbl = {
		new int[] { -1, 1, -1 },
	};

	// { category, action, label } for each send index 0..78.
	private readonly string[][] analytics_send_str = name_tbl2_make("send", 79, 3);

	// Consent dialog: message lines, the two answers and the privacy page.
	private readonly string[] analytics_qes_msg_str = name_tbl_make("analytics", 3);
	private readonly string[] e_analytics_qes_msg_str = name_tbl_make("analytics", 3);
	private readonly string[] analytics_qes_str = name_tbl_make("answer", 2);
	private readonly string[] e_analytics_qes_str = name_tbl_make("answer", 2);
	private readonly string analytics_privacy_url = "http://privacy.example/";
	private readonly string e_analytics_privacy_url = "http://privacy.example/";

	// Additional data files: file numbers to fetch, and the extension of each file number.
	private readonly int[] data_download_tbl = { 0 };
	private readonly string[] download_file_ext_tbl = { "bin" };
}
