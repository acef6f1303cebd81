/*
 * Adapts a set of drawing, sound, save-file, random-number and string-formatting calls to the
 * engine's own primitives. Most drawing calls follow the same path: positions are doubled when
 * draw_pos_bai_flg is set, source rectangles are doubled when draw_cut_bai_flg is set, then
 * shared_data.sys_2d_ofs_x/y is added before drawImage or fillRect_halfRGB is called. Shared state
 * carries settings between calls: shared_data.alpha_mode picks additive blending inside
 * fillRectRGB, and sprite_hanten_flg is passed to every sprite draw. Image loaders fill
 * shared_data.all_img with texture handles and app.all_idx/all_ptn with pattern rectangles, which
 * draw_ptn_sub2 later reads back.
 */
using System;
using UnityEngine;

public partial class gameSystem{

	//------------------------------
	//	メソッドを定義
	//------------------------------

	//	描画命令（これはなぜか2種類あったので統合）
	void drawAtPointMapBuff_WriteScale(int tex_idx,int x,int y,int wx,int wy,int szx,int szy,int dsx,int dsy,int mode) {
		if(draw_pos_bai_flg!=0)
		{
			x<<=1;
			y<<=1;
		}	//<<はシフト演算	//x=x*2

		if(draw_cut_bai_flg!=0)
		{
			wx<<=1;
			wy<<=1;
			szx<<=1;
			szy<<=1;
		}

		if(mode!=0)
		{
			x+=shared_data.sys_2d_ofs_x+shared_data.offwidth;
			y+=shared_data.sys_2d_ofs_y+shared_data.offheight;
		}

		if(tex_idx!=-1)
		{
			float zoomx	= 1.0f;
			float zoomy	= 1.0f;
			// The sizes are compared after any doubling, so with draw_cut_bai_flg set, szx 32 and
			// dsx 32 become 64 against 32, which gives zoom 0.5. With szx 32 and dsx 64 and no
			// doubling, zoom is 2.0.
			if(szx!=dsx||szy!=dsy)
			{
				zoomx=(float)dsx/(float)szx;
				zoomy=(float)dsy/(float)szy;
			}
			Color color = new Color(1f,1f,1f,1f);
			drawImage(tex_idx,x,y,wx,wy,szx,szy,zoomx,zoomy,0,0,0,color,color,color,color,0,0);
		}
	}

	void drawRoundRect(int x,int y,int sx,int sy,int aw,int ah) {
		drawRoundRectPoly(sx,sy,aw,ah, x,y,0,shared_data.now_col,1);
	}

	void fillRectPolyAng(int x,int y,int z,int wh,int ht,int color,int flg,int ang){
		// Keeps only the low 24 RGB bits and adds an alpha byte. For example, color 0x123456
		// becomes 0x80123456, and fillRectRGB then splits that into rgb 0x123456 and alpha 128.
		// Any flg other than 1 or 2 draws nothing.
		if(flg==1)fillRectRGB(x,y,wh,ht,color&0xff&0xff|(color>> 8&0xff&0xff)<<8|(color>>16&0xff&0xff)<<16|unchecked((int)0x80000000),0,1);
		else if(flg==2)
		{
			// alpha_mode is read inside fillRectRGB, so it must be set before that call and
			// cleared after it, or later fills would also draw additively.
			shared_data.alpha_mode = 1;
			fillRectRGB(x,y,wh,ht,color&0xff&0xff|(color>> 8&0xff&0xff)<<8|(color>>16&0xff&0xff)<<16|unchecked((int)0xFF000000),0,1);
			shared_data.alpha_mode = 0;
		}
	}


	/// <summary>
	/// Only col[0] is used, and the rectangle is axis-aligned. blend_mode 1 gives alpha 0x80, and 2
	/// gives opaque additive drawing. Any other value draws nothing.
	/// </summary>
	void drawPoly_col(int x,int y,int szx,int szy,int deg,int[] col,int col_cnt,int blend_mode) {
		if(blend_mode==1)	//α
		{
			fillRectRGB(x,y,szx,szy,col[0]&0xff&0xff|(col[0]>> 8&0xff&0xff)<<8|(col[0]>>16&0xff&0xff)<<16|unchecked((int)0x80000000),0,1);
		}
		else if(blend_mode==2)	//加算	bomb効果
		{
			shared_data.alpha_mode = 1;
			fillRectRGB(x,y,szx,szy,col[0]&0xff&0xff|(col[0]>> 8&0xff&0xff)<<8|(col[0]>>16&0xff&0xff)<<16|unchecked((int)0xFF000000),0,1);
			shared_data.alpha_mode = 0;
		}
	}

	void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode) {
		int loop;
		int alpha=100;
		int blendmode = Glb.Def.SPR_BLEND_NORMAL;
	
		// The caller's point array is doubled in place, so reusing the same array in a second call
		// would double it again.
		if(draw_pos_bai_flg!=0) {
			for(loop = 0; loop<point_cnt; loop++) {
				point[loop] <<= 1;
			}
		}	//<<はシフト演算
		if(blend_mode==1) {	//α
			alpha = KEY_DIR_ANA_ALL;
		} else if(blend_mode==2) {	//加算	bomb効果
			blendmode = Glb.Def.SPR_BLEND_ADD;
		}
		// Red is taken from the bits at shift KEY_DIR_4, green from bits 8-15 and blue from the
		// low byte, each divided by 255. alpha is a percentage, so 100 gives 1.0.
		Color col1 = new Color(((col[0]>>KEY_DIR_4)&0xff)/ (float)255, ((col[0]>> 8)&0xff)/ (float)255, ((col[0]    )&0xff)/ (float)255, alpha/(float)100);
		fillTriangle((float)point[0],(float)point[1],(float)point[2],(float)point[3],(float)point[4],(float)point[5],blendmode,col1,col1,col1);
	}

	//	色セット
	void setColor(int r, int g, int b, int a) {
		// Packs the color into 0xRRGGBB and drops the alpha. For example, (255,128,0,a) becomes
		// 0xFF8000.
		setColor((r&0xff)<<16|(g&0xff)<<8|b&0xff);
	}
	
	
	public long currentTimeMillis(){		//ミリ秒単位の現在時刻
		// Counts from application start, not wall-clock time. For example, 2.5 seconds gives 2500.
		return (long)(Time.realtimeSinceStartup * 1000);
	}

	//	フォントセット
	void setFont(int fno, int size){
		// The font number is ignored. When japan is false, the size is reduced by 2.
		if(japan==false)size-=2;
		set_font_type2(size);
	}

	/// <summary>
	/// A mode of 0 fills label slot 0, and any other mode fills slot 1. The message is searched for
	/// among the first KEY_DIR_SC_UP entries of the language's soft-key table.
	/// </summary>
	void _setSoftLabel(GameLib app, int mode, String msg){
		if(mode==0){
			app.soft_label[0] = msg;
			for	(int loop=0; loop<gameSystem.KEY_DIR_SC_UP; loop++) {
				String softkey;
				if(japan) {
					softkey = gameSystem.sftKeyTbl[loop];
				} else {
					softkey = gameSystem.e_sftKeyTbl[loop];
				}
				// C# string == compares contents. If nothing matches, c_menu_return keeps its
				// earlier value.
				if(msg==softkey) {
					app.c_menu_return[0] = (sbyte)loop;
					break;
				}
			}
		} else	{
			app.soft_label[1] = msg;
			for	(int loop=0; loop<gameSystem.KEY_DIR_SC_UP; loop++) {
				String softkey;
				if(japan) {
					softkey = gameSystem.sftKeyTbl[loop];
				} else {
					softkey = gameSystem.e_sftKeyTbl[loop];
				}
				if(msg==softkey) {
					app.c_menu_return[1] = (sbyte)loop;
					break;
				}
			}
		}
	}

	void snd_req_sub(GameLib app, int no, int ch) {
		// The BGM channel is gated by sys_save[2] and every other channel by sys_save[KEY_DIR_14].
		// Both also require sys_save[KEY_DIR_8] to be zero.
		int work = 2;
		if(ch != Slb.AudioTable.CH_BGM) {
			work = gameSystem.KEY_DIR_14;
		}
		if(app.sys_save[work] != 0 && app.sys_save[gameSystem.KEY_DIR_8] == 0) {
			Slb.SndDrv.se_req(no,ch);
		}
	}
	
	public void fillRectRGB(int sx,int sy,int szx,int szy,int col,int pri,int buff_mode) {
		// Only an exact 960x640 fill at the origin is widened to the whole screen, starting at
		// -screen_ofx. This happens before doubling, so the widened values are doubled too.
		if(screen_ofx!=0 && sx==0 && sy==0 && szx==960 && szy==640)
		{
			sx = (int)(0-screen_ofx);
			szx = (int)screen_width;
		}
		if(draw_pos_bai_flg!=0){
			sx<<=1;
			sy<<=1;
			szx<<=1;
			szy<<=1;
		}
		sx+=shared_data.sys_2d_ofs_x;
		sy+=shared_data.sys_2d_ofs_y;
		//	塗りつぶし
		if(shared_data.alpha_mode==1)	//	加算
			fillRect_halfRGB(sx,sy,szx,szy,col&0xffffff,col>>24&0xff,Glb.Def.SPR_BLEND_ADD);
		else							//	通常
			fillRect_halfRGB(sx,sy,szx,szy,col&0xffffff,col>>24&0xff,Glb.Def.SPR_BLEND_NORMAL);
	}


	void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec) {	//パラメータメーターゲージに使用
		if(draw_pos_bai_flg!=0){
			sx<<=1;
			sy<<=1;
			szx<<=1;
			szy<<=1;
		}
		sx+=shared_data.sys_2d_ofs_x;
		sy+=shared_data.sys_2d_ofs_y;
		//	塗りつぶし
		if(shared_data.alpha_mode==1)	//	加算
			fill_gradation(sx,sy,szx,szy,rgb0,rgb1,alpha0,alpha1,Glb.Def.SPR_BLEND_ADD,vec);
		else							//	通常
			fill_gradation(sx,sy,szx,szy,rgb0,rgb1,alpha0,alpha1,Glb.Def.SPR_BLEND_NORMAL,vec);
	}

	void java_string_field_get(string field_name, int static_flg, string data) {
	}

	void snd_stop(GameLib app, int ch){
		Slb.SndDrv.se_stop(ch);
	}

	void bgm_req(GameLib app, int no) {
		// sys_save[2] is the same flag that gates the BGM channel in snd_req_sub.
		if(app.sys_save[2] != 0 && app.sys_save[gameSystem.KEY_DIR_8] == 0) {	//音楽ボタンメニューのon・off
			Slb.SndDrv.bgm_req(no);
		}
		// bgm_no is recorded even when playback is gated off, so it reflects the requested track
		// rather than what is playing.
		shared_data.bgm_no = no;
	}
	void btl_voi_all_release() {
	}
	void btl_voi_data_set(GameLib app, int btl_no) {
	}
	void voice_req(int no) {
	}
	void voi_stop(GameLib app) {
	}
	void voice_req_trans(String name, int no) {
	}
	void btl_voi_data_set2(GameLib app, int voi_no) {
	}

	//	文字列の表示
	void _drawString(String str, int x, int y){
		if(draw_pos_bai_flg != 0) {
			x<<=1;
			y<<=1;
		}	//<<はシフト演算
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		drawString(str,x,y);
	}
	
	//	文字列を中央に表示
	void drawStringCenter(String str, int x, int y){
		if(draw_pos_bai_flg != 0)
		{
			x<<=1;
			y<<=1;
		}	//<<はシフト演算
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		_drawStringCenter(str,x,y);
	}
	
	void str_canvas_flush() {
	}


	//	XorShift(疑似乱数)
	int NextRandom(GameLib app) {
		// This is a four-word XorShift generator whose state lives in app.srnd_x/y/z/w. Those
		// fields must be seeded before use, and if all four are zero every result stays 0.
		long t; t = app.srnd_x ^ (app.srnd_x << 11);
		app.srnd_x = app.srnd_y; app.srnd_y = app.srnd_z; app.srnd_z = app.srnd_w;
		app.srnd_w = app.srnd_w ^ (app.srnd_w >> 19) ^ (t ^ (t >> 8));
		// Masking off the sign bit keeps the result non-negative.
		return (int)(app.srnd_w & 0x7fffffff);
	}

	//	音を止める
	void bgm_stop(GameLib app){
		// BGM is stopped through the sound-effect stop call on the BGM channel. bgm_no is set to
		// -1 to mark that nothing is playing.
		Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
	}
	
	//	長さを求める
	int get_str_width(String str){
		return str_getWidth(str);
	}
	
	//	平方根を求める
	int get_sqrt(GameLib app, long r){
		return get_sqrt(r);
	}

	//	byte型ずつの配列をコピー
	void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size){
		int loop;
		int work = dofs;
		// Copies size bytes from sbuf[sofs..] to dbuf[dofs..]. Nothing is copied when size is 0 or
		// less.
		for(loop=sofs; loop<sofs+size; loop++) {
			dbuf[work++] = sbuf[loop];
		}
		return;
	}

	//	short型byte型への配列をコピー
	void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size){
		int loop;
		int work = bofs;
		for(loop=sofs; loop<sofs+size; loop++) {
			// Writes each short little-endian, low byte first, so size shorts fill 2*size bytes
			// starting at bofs.
			bbuf[work++] = (sbyte)(sbuf[loop] & 0xff);
			bbuf[work++] = (sbyte)((sbuf[loop]>>8) & 0xff);
		}
		return;
	}

	//	byte型short型への配列をコピー
	void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size){
		int loop;
		int work = bofs;
		for(loop=sofs; loop<sofs+size; loop++) {
			// C# evaluates operands left to right, so the first byte read is the low byte. For
			// example, bytes 0x34,0x12 give 0x1234. Here sofs indexes the short array and bofs the
			// byte array.
			sbuf[loop] = (short)((bbuf[work++]&0xff) + (bbuf[work++]&0xff)*256);
		}
		return;
	}

	//	設定データ書き込み（データ番号,データ,サイズ）
	int setRecord(GameLib app, int num,sbyte[] data,int len)
	{
		System.IO.FileStream	fp = null;
		byte[] datax=new byte[len];
		int retries;
		int error;
		// Record num is stored as file "savedata"+num under mem_path.
		string file = string.Format("savedata{0}",num);

		System.Buffer.BlockCopy(data,0,datax,0,len);
		// Up to 5 attempts are made. Any exception while opening, writing or closing counts as a
		// failed attempt.
		for(retries=0;retries<5;retries++) {
			error = 0;
			try{
				fp	= new System.IO.FileStream(mem_path+file,System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.Write); 
				fp.Write(datax,0,len); 
			}catch(Exception){
				error = 1;
			}finally{
				try {
					if(fp != null) {
						fp.Close();
						fp.Dispose();
					}
				}catch(Exception) {
					error = 1;
				}
			}
			if(error == 0) break;
		}
		// The method returns -1 only after all 5 attempts fail. Otherwise it returns len.
		if(retries>=5)   return -1;
		return len;
		}

	//	設定データ読み込み（データ番号,データ,サイズ）
	int getRecord(GameLib app, int num,sbyte[] data,int len)
	{
		System.IO.FileStream	fp = null;
		byte[] readdat = null;
		int retries;
		int error;
		string file = string.Format("savedata{0}",num);

		for(retries=0;retries<5;retries++) {
			error = 0;
			try{
				fp	= new System.IO.FileStream(mem_path+file,System.IO.FileMode.Open,System.IO.FileAccess.Read); 
				int flen = (int)fp.Length;
				if(readdat!=null)readdat = null;
				readdat=new byte[flen];
				int rc;
				int offset=0;
				// Read may return fewer bytes than asked, so the loop runs until the whole file
				// length has been read.
				while (flen>0)	 {
					rc = fp.Read(readdat, offset, flen);
					offset += rc;
					flen -= rc;
				}
			}catch(Exception){
				error = 1;
			}finally{
				if(fp != null) {
					fp.Close();
					fp.Dispose();
				}
			}
			if(error == 0) break;
		}
		if(retries>=5)   return -1;
		// Copies no more than the file holds, and returns the number of bytes actually placed in
		// data.
		if(len>readdat.Length) len = readdat.Length;
		System.Buffer.BlockCopy(readdat,0,data,0,len);
		return len;
		}

	int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs){
		return 0;
	}
	
	/// <summary>
	/// Same path as drawAtPointMapBuff_WriteScale, but always drawn at scale 1.
	/// </summary>
	void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y,int wx,int wy,int szx,int szy,int mode){
		if(draw_pos_bai_flg!=0)
		{
			x<<=1;
			y<<=1;
		}	//<<はシフト演算

		if(draw_cut_bai_flg!=0)
		{
			wx<<=1;
			wy<<=1;
			szx<<=1;
			szy<<=1;
		}

		if(mode!=0)
		{
			x+=shared_data.sys_2d_ofs_x+shared_data.offwidth;
			y+=shared_data.sys_2d_ofs_y+shared_data.offheight;
		}
		if(tex_idx!=-1)
		{
			Color color = new Color(1f,1f,1f,1f);
			drawImage(tex_idx,x,y,wx,wy,szx,szy,1f,1f,0,0,0,color,color,color,color,0,0);
		}
	}


	void _drawRect(int x, int y, int sx, int sy){
		if(draw_pos_bai_flg != 0)
		{
			x<<=1;
			y<<=1;
			sx<<=1;
			sy<<=1;
		}	//<<はシフト演算
		x+=shared_data.sys_2d_ofs_x;
		y+=shared_data.sys_2d_ofs_y;
		drawRect(x, y, sx, sy);

	}

	void Iimage_free(int num){
		// A slot holding -1 is empty, so freeing it again does nothing. Textures made from PNG
		// files (load type 1) are released with deleteTexture2, and all others with deleteTexture.
		if(shared_data.all_img[num]!=-1){
			if(img_load_type[num] == 1){
				deleteTexture2(shared_data.all_img[num]);
			} else {
				deleteTexture(shared_data.all_img[num]);
			}
			shared_data.all_img[num]=-1;
			img_load_type[num] = 0;
			// Sets the flag that requests unloading of released resources.
			GSYS.res_unload_req_flg = 1;
		}
	}


	void spr_req_font_set(int no) {
	}

	void set_tex_pofs(float _pofs) {
		pofs = _pofs;
	}

	void tex_req_start(int num) {
	}

	void tex_req_end() {
	}

	void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg){
	}

	int java_image_set(sbyte[] buf,int imgIdx,int size){
		// Frees the slot first, so loading into an occupied index releases the old texture.
		// img_load_type stays 0, so a later free uses deleteTexture.
		Iimage_free(imgIdx);
		byte[] buff = new byte[size];	//sbyte＞＞＞byte変換
		System.Buffer.BlockCopy(buf,0,buff,0,size);	//コピー
		shared_data.all_img[imgIdx] = makeTexture(imgIdx,buff,1);	//	ファイル名じゃなく画像情報をセット
		return shared_data.all_img[imgIdx];
	}

	int Iget_image_width(int no) {
		if(no != -1) return tex_getWidth(no);	//	テクスチャのX幅
		return 0;
	}

	int Iget_image_height(int no) {
		if(no != -1) return tex_getHeight(no);	//	テクスチャのY幅
		return 0;
	}

	/// <summary>
	/// zoomx and zoomy are percentages, so 150 gives 1.5. A cutx of -1 means the whole texture,
	/// with its size read from the texture itself.
	/// </summary>
	void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		if(no != -1) {
			if(cutx == -1) {
				cutx = 0; cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0) {
				cutx <<= 1; cuty <<= 1;
				sizex <<= 1; sizey <<= 1;
				cenx <<= 1; ceny <<= 1;
			}
			Color color = new Color(1f,1f,1f,1f);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100f,zoomy/100f,0,0,0,color,color,color,color,0,shared_data.sprite_hanten_flg);
		}
	}

	void SprReqSub(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg,int alpha,int rgb_alpha) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		if(no != -1) {
			if(cutx == -1) {
				cutx = 0; cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0) {
				cutx <<= 1; cuty <<= 1;
				sizex <<= 1; sizey <<= 1;
				cenx <<= 1; ceny <<= 1;
			}
			float col_weight = 1f; float col_red = 1f; float col_grn = 1f; float col_blu = 1f;
			// Percentages below 100 darken the sprite and alpha below 100 fades it. Each channel
			// always holds the same value, so the order of channels in the Color constructor has
			// no visible effect.
			if(rgb_alpha != 100) {
				float rgb = rgb_alpha/100f;
				col_red = rgb; col_grn = rgb; col_blu = rgb;
			}
			if(alpha != 100) {
				col_weight = alpha/100f;
			}
			// flg 4096 is passed on as 16, and 8192 scales every channel to 0.3. Any value other
			// than these two is cleared to 0.
			if(flg==4096)	flg= 16;
			else if(flg==8192)	{				//セピア
				col_red = 0.3f; col_grn = 0.3f; col_blu = 0.3f;
			} else	flg = 0;
			Color col_left = new Color(col_blu,col_grn,col_red,col_weight);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100f,zoomy/100f,turn,sizex/2,sizey/2,col_left,col_left,col_left,col_left,flg,shared_data.sprite_hanten_flg);
		}
	}
	void SprReqSubF(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,int pri,int flg,int alpha,int rgb_alpha) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		if(no != -1) {
			if(cutx == -1) {
				cutx = 0; cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0) {
				cutx <<= 1; cuty <<= 1;
				sizex <<= 1; sizey <<= 1;
				cenx <<= 1; ceny <<= 1;
			}
			float col_weight = 1f; float col_red = 1f; float col_grn = 1f; float col_blu = 1f;
			if(rgb_alpha != 100) {
				float rgb = rgb_alpha/100f;
				col_red = rgb; col_grn = rgb; col_blu = rgb;
			}
			// Unlike SprReqSub, the flag is remapped only when alpha is 100. When alpha differs,
			// flg reaches drawImage unchanged.
			if(alpha != 100) {
				col_weight = alpha/100f;
			} else {
				if(flg==4096)	flg= 16;
				else if(flg==8192)	{
					col_red = 0.3f; col_grn = 0.3f; col_blu = 0.3f;
				} else	flg = 0;
			}
			Color col_left = new Color(col_blu,col_grn,col_red,col_weight);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,col_left,col_left,col_left,col_left,flg,shared_data.sprite_hanten_flg);
		}
	}

	void SprReqSubRGB(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,float zoomx,float zoomy,int turn,int pri,int flg,int alpha,int rgb) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		if(no != -1) {
			if(cutx == -1) {
				cutx = 0; cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0) {
				cutx <<= 1; cuty <<= 1;
				sizex <<= 1; sizey <<= 1;
				cenx <<= 1; ceny <<= 1;
			}
			// Unpacks 0xRRGGBB into 0..1 channels. For example, 0xFF8000 gives (1, 0.502, 0).
			float weight=1f,red=(rgb>>16 & 0xff)/255f,grn=(rgb>>8 & 0xff)/255f,blu=(rgb & 0xff)/255f;
			if(alpha != 100) {
				weight = alpha/100f;
			} else {
				if(flg==4096)	flg= 16;
				else	flg = 0;
			}
			Color col_left = new Color(red,grn,blu,weight);
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx,zoomy,turn,sizex/2,sizey/2,col_left,col_left,col_left,col_left,flg,shared_data.sprite_hanten_flg);
		}
	}

	void SprReqSubGrad(int no,int x,int y,int cutx,int cuty,int sizex,int sizey,int cenx,int ceny,int zoomx,int zoomy,int turn,int pri,int flg,int alpha,int alpha2,int rgb_alpha,int rgb_alpha2) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		if(no != -1) {
			if(cutx == -1) {
				cutx = 0; cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}
			if(draw_cut_bai_flg != 0) {
				cutx <<= 1; cuty <<= 1;
				sizex <<= 1; sizey <<= 1;
				cenx <<= 1; ceny <<= 1;
			}
			float col_weight = 1f; float col_weight2 = 1f;
			float col_red = 1f; float col_grn = 1f; float col_blu = 1f;
			float col_red2 = 1f; float col_grn2 = 1f; float col_blu2 = 1f;
			if(rgb_alpha != 100) {
				float rgb = rgb_alpha/100f;
				col_red = rgb; col_grn = rgb; col_blu = rgb;
			}
			if(rgb_alpha2 != 100) {
				float rgb2 = rgb_alpha2/100f;
				col_red2 = rgb2; col_grn2 = rgb2; col_blu2 = rgb2;
			}
			// alpha2 is used only when alpha is not 100. When alpha is 100, both ends of the
			// gradient are fully opaque.
			if(alpha != 100) {
				col_weight = alpha/100f;
				col_weight2 = alpha2/100f;
			} else {
				if(flg==4096)	flg= 16;
				else if(flg==8192)	{				//セピア
					col_red = 0.3f; col_grn = 0.3f; col_blu = 0.3f;
					col_red2 = 0.3f; col_grn2 = 0.3f; col_blu2 = 0.3f;
				} else	flg = 0;
			}
			Color col_start = new Color(col_red,col_grn,col_blu,col_weight);
			Color col_end = new Color(col_red2,col_grn2,col_blu2,col_weight2);
			// The first two corner colors get col_start and the last two get col_end, which blends
			// the sprite from one tint to the other.
			drawImage(no,x,y,cutx,cuty,sizex,sizey,zoomx/100f,zoomy/100f,turn,sizex/2,sizey/2,col_start,col_start,col_end,col_end,flg,shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// num is an all_img slot index rather than a texture handle.
	/// </summary>
	void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy) {
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}
		if(draw_cut_bai_flg != 0) {
			px <<= 1; py <<= 1;
			sx <<= 1; sy <<= 1;
		}
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		int ang;
		int cenx = 0;
		int ceny = 0;
		// The low two bits of trans_mode select a rotation in steps of 90 degrees about the
		// region's center. For example, 3 gives 270.
		ang = gameLibWork.trans_mode & 3;
		if(ang != 0) {
			ang *= 90;
			cenx = sx/2;
			ceny = sy/2;
		}
		if(shared_data.all_img[num] != -1) {
			Color color = new Color(1f,1f,1f,1f);
			drawImage(shared_data.all_img[num],x,y,px,py,sx,sy,1f,1f,ang,cenx,ceny,color,color,color,color,0,shared_data.sprite_hanten_flg);
		}
	}

	void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg) {
		int loop, size, idx, ptn, len;
		int cen = shared_data.cut_cen_idx;
		try {
			Iimage_free(imgIdx);
			byte[] buff = sysFile.fread_buff(file, out len);
			if(len > 0) {
				// Unless pal equals KEY_ALL_WORK_IDX, a second file's bytes overwrite the image
				// data starting at offset KEY_DIR_29.
				if(pal != KEY_ALL_WORK_IDX) {
					string pal_file = string.Format("set_{0:D3}", 9999 + pal);
					byte[] pal_buff = sysFile.fread_buff(pal_file, out len);
					if(len > 0) {
						for(loop = 0; loop < len; loop++) {
							buff[KEY_DIR_29 + loop] = pal_buff[loop];	//	パレット差し替え
						}
					}
				}
				shared_data.all_img[imgIdx] = makeTexture(imgIdx, buff, 1);
				// Patterns are registered only if the texture was created and a table was given.
				// ptnIdx must be below 1482.
				if(shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1482) {
					idx = ptnIdx;
					ptn = ptnIdx * 4;
					size = ptnTbl.Length;
					for(loop = 0; loop < size; loop++) {
						// With cen_flg set, each pattern takes 6 shorts: 4 rectangle values go to
						// all_ptn, and 2 center values are halved into efe_tex_center. Otherwise
						// each pattern takes 4 shorts. For example, 12 shorts with cen_flg and
						// ptnIdx 5 fill patterns 5 and 6, write all_ptn[20..27], and add two
						// center pairs.
						if(cen_flg != 0) {
							if(loop % 6 == 0) app.all_idx[idx++] = (sbyte)imgIdx;
							if(loop % 6 < 4) {
								app.all_ptn[ptn++] = ptnTbl[loop];
							} else {
								// cen is a local copy, so shared_data.cut_cen_idx itself stays
								// unchanged and the next load starts writing centers from the same
								// index.
								shared_data.efe_tex_center[cen++] = (short)(ptnTbl[loop] / 2);
							}
						} else {
							if(loop % 4 == 0) app.all_idx[idx++] = (sbyte)imgIdx;
							app.all_ptn[ptn++] = ptnTbl[loop];
						}
					}
				}
			}
		} catch(Exception) {
		}
	}

	void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg) {
		int loop, size, idx, ptn;
		int cen = shared_data.cut_cen_idx;
		try {
			Iimage_free(imgIdx);
			shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
			// Marks the slot as PNG-loaded so Iimage_free releases it with deleteTexture2.
			img_load_type[imgIdx] = 1;
			if(shared_data.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1482) {
				idx = ptnIdx;
				ptn = ptnIdx * 4;
				size = ptnTbl.Length;
				for(loop = 0; loop < size; loop++) {
					if(cen_flg != 0) {
						if(loop % 6 == 0) app.all_idx[idx++] = (sbyte)imgIdx;
						if(loop % 6 < 4) {
							app.all_ptn[ptn++] = ptnTbl[loop];
						} else {
							shared_data.efe_tex_center[cen++] = (short)(ptnTbl[loop] / 2);
						}
					} else {
						if(loop % 4 == 0) app.all_idx[idx++] = (sbyte)imgIdx;
						app.all_ptn[ptn++] = ptnTbl[loop];
					}
				}
			}
		} catch(Exception) {
		}
	}

	void vib_set() {
		// Sets vib_cnt to 1.
		gameLibWork.vib_cnt = 1;
	}

	void java_effect_data_set(int mode) {
		// Always runs on the global game_system's work object, not on any passed-in instance.
		effect_data_set(Glb.Wk.game_system.gameLibWork, mode);
	}

	bool drawAtPointMapBuff_Write_id_init() {
		return true;
	}

	void drawAtPointMapBuff_Write_id_end() {
	}

	void SprReqSort(int st, int ed){
		return ;
	}
	
	void SprReqTrans(int st, int ed, int mode){
	}
	
	void set_glLight(int mode) {
	}

	//ゲームメソッド
	
	//桁数を揃える
	String StrKeta(GameLib app, string str, int keta){
		int loop;
		int f = 0;
		// A keta of 10 or more means pad on the right (left-align) to width keta%10. Otherwise
		// padding is added on the left. For example, ("ab", 13) gives "ab ", and ("ab", 3) gives "
		// ab". Longer strings are returned as they are.
		if(keta>=10){f=1;keta%=10;}
		for(loop=str.Length; loop<keta; loop++)	if(f!=0) str+=" ";else str=" "+str;
		return str;
	}
	
   //	数値表示(数値[-]に対応)
	String NumKeta(GameLib app, int num, int keta){
		int f = 0;
		if(keta>=10) {
			f = 1;
			keta %= 10;
		}
		String wk_str;
		// Adds num_keta_tbl[keta] to the value and drops its first character to get a fixed-width
		// string. For negative numbers, one digit of width is given up and the leading character
		// is replaced with '-'.
		if(f==0) {
			if(num<0) {
				num *= -1;
				// A negative number with width 0 is returned as plain "-" followed by its digits.
				if(keta == 0) return "-"+num;
				keta--;
				wk_str = string.Empty+(num+num_keta_tbl[keta]);
				wk_str = "-"+wk_str.Substring(1);
			} else {
				wk_str = string.Empty+(num+num_keta_tbl[keta]);
				if(keta != 0) {
					wk_str = wk_str.Substring(1);
				}
			}
		} else {
			if(num<0) keta--;
			wk_str = nums + num;
			// With a keta of 10 or more, the value is appended to nums and the characters from
			// index 9-keta to the end are kept.
			wk_str = wk_str.Substring(9-keta);
		}
		return wk_str;
	}

	//キー入力
	void key_make(GameLib app){
	}

	//	文字列の表示
	void drawString(string str, int x, int y, int pri, int buff_mode){
		// pri and buff_mode are ignored. The text goes through the same doubling and offset as
		// _drawString.
		if(draw_pos_bai_flg != 0) {
			x <<= 1; y <<= 1;
		}	//<<はシフト演算
		x += shared_data.sys_2d_ofs_x; y += shared_data.sys_2d_ofs_y;
		drawString(str, x, y);
	}

	public void image_set_tbl(int idx) {
		string fname = texture_tbl[idx];
		// Index 11 gets an "e" prefix when not Japanese and a suffix of 1 to 3 chosen from the
		// current second. For example, second 47 gives 47/10 = 4, 4%3 = 1, and suffix "2".
		if(idx==11) {
			if(japan == false) {
				String wk_str = "e"+fname;
				fname = wk_str;
			}
			fname	+= (DateTime.Now.Second/10%3+1).ToString();
		}
		// The texture goes into texture slot 60+idx, and its handle is kept in sys_tex_font[idx].
		shared_data.sys_tex_font[idx]	= makeTexture_png(60+idx,fname,1);
			}
		
	void app_image_load(){
		// Loads indices 0-10 only. Index 11 and its special naming are reached only by calling
		// image_set_tbl directly.
		for(int	loop = 0;loop < 11;loop++)	image_set_tbl(loop);
	}

	void app_image_delate(GameLib app){
		for(int loop = 0; loop < 11; loop++) {
			// Every handle is released with deleteTexture2, matching the PNG loading in
			// image_set_tbl.
			deleteTexture2(shared_data.sys_tex_font[loop]);
			shared_data.sys_tex_font[loop] = -1;
			GSYS.res_unload_req_flg = 1;
		}
	}
	
   
	//	フォントリクエスト	テクスチャの空きを探して有効なものを返す
	int FontReq(int idx) {
		int loop	= 0;
		int dnum	= -1;
		//fontreqの番号範囲
		for(loop = 60; loop < 198; loop++) {
			if(TextureTable[loop] == null)	break;	}
		if(loop < 198) {
			dnum = makeTexture(loop,texture_tbl[idx],1);
		}
		return dnum;
	}
 
    //	フォント解放
	void FontFree(int no) {
		deleteTexture(no);
	}
	
	//	エフェクトのデータセット
	void effect_data_set(GameLib app, int mode) {
		int work;
		// efe_num has a single entry, so only mode 0 is in range and any other mode throws an
		// index exception.
		int[] efe_num = {9999};
		
		work = efe_num[mode];
		string work_str = string.Format("set1_{0:D3}",work);
		// Reads up to 512 KiB (524288 bytes) into app.any_buff. The buffer is then reset and the
		// data parsed, in that order.
		file_read(work_str,app.any_buff,0,1024*512);
		efe_buff_reset();
		readb_efe_data(app.any_buff,0,0);
	}

	void drawTex3D_old(GameLib _p_app,int	img_idx,int	x,int	y,int	z,int	alpha_flg,int	size,int	ang,int hanten,int pri){
		int	index = _p_app.all_idx[img_idx];
		int alpha = 100;
		int flg = 0;
	
		// alpha_flg 1 draws at KEY_DIR_ANA_ALL percent alpha, and 2 sets flag 4096, which
		// SprReqSub turns into 16. size is used as the zoom percentage for both axes.
		if(alpha_flg==1)alpha = KEY_DIR_ANA_ALL;
		if(alpha_flg==2)flg = 4096;
		if(hanten != 0) shared_data.sprite_hanten_flg = 1;
		draw_ptn_sub2(_p_app,img_idx,x,y,size,size,flg,alpha,100,0,0,0,0,ang,pri);
		// The mirror flag is cleared to 0 afterwards rather than restored, so an earlier nonzero
		// value is lost.
		if(hanten != 0) shared_data.sprite_hanten_flg = 0;
	}
	/// <summary>
	/// ptn is a pattern index. all_idx maps it to an image slot, and all_ptn[ptn*4..ptn*4+3] holds
	/// the source x, y, width and height, to which ofx/ofy/ofw/ofh are added.
	/// </summary>
	void draw_ptn_sub2(GameLib _p_app,int	ptn,int	x,int	y,int	zoomx,int	zoomy,int	flg,int	alpha,int	rgb_alpha,int	ofx,int	ofy,int	ofw,int	ofh,int	deg,int pri){
		int k;
		int	@base, x2, y2, wx, hy;
			int ptr		= _p_app.all_idx[ptn];
		
		// Draws nothing when the pattern's slot has been freed (-1).
		if(shared_data.all_img[ptr] != -1) {
			@base		= ptn*4;
			k			= 1;
			x2			= _p_app.all_ptn[@base]		+ ofx;
			y2			= _p_app.all_ptn[@base+1]	+ ofy;
			wx			= _p_app.all_ptn[@base+2]	+ ofw;
			hy			= _p_app.all_ptn[@base+3]	+ ofh;
			
			SprReqSub(shared_data.all_img[ptr],x,y,x2,y2,wx,hy,0,0,zoomx * k,zoomy * k,deg,pri,flg,alpha,rgb_alpha);
		}
	}

}
