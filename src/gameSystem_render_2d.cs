/*
 * Collects 2D draw requests (textured quads, filled rectangles and triangles, lines and font
 * glyphs) into per-slot arrays indexed by req_cnt. req_flush then packs them into one mesh on
 * gobj2d, with one submesh for each run of requests that share flags and texture. makeMaterial
 * builds the materials for those submeshes from ShaderLab text and caches them under a decimal
 * key. TextureTable slots are filled from files, byte buffers or Resources, and slot 199 holds the
 * font texture. Offsets and the clip rectangle are applied when each request is queued, and
 * req_flush resets req_cnt so the next frame starts again at slot zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem {

	/// <summary>
	/// Returns a cached Material for one combination of table indices and texture number, and
	/// builds it from ShaderLab text the first time. The key packs each index into one decimal
	/// digit and tno into the last three digits, so indices above 9 or tno above 999 can collide.
	/// Example: zwrite 1, dblend 2, cull 1, bind 1, tno 5 gives (10+200+1000+10000)*1000+5 =
	/// 11210005. When reset_mode is nonzero, the cached entry is dropped and rebuilt into its old
	/// mtl_tbl slot instead of a new one.
	/// </summary>
	public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode) {
		Material mtl;
		int old_idx;
		long index = ((int)properties_idx + (int)zwrite_idx * 10 + (int)dblend_idx * 100 + (int)cull_idx * 1000 + (int)bind_idx * 10000 + (int)combine_idx * 100000 + (int)light_idx * 1000000) * 1000L + tno;

		old_idx = -1;
		if (reset_mode != 0 && mtl_dict.ContainsKey(index)) {
			old_idx = mtl_dict[index];
			mtl_tbl[old_idx] = null;
			mtl_dict.Remove(index);
		}
		if (mtl_dict.ContainsKey(index)) {
			int i = mtl_dict[index];

			mtl = mtl_tbl[i];
		}
		else {
			string shader_text = "Shader \"Material\" {";
			// Properties and the SetTexture stage are emitted only for bind_idx 1, the textured
			// case; untextured shaders carry only the vertex and colour bindings.
			if (bind_idx == 1) {
				shader_text += "\tProperties {"
					+ "\t\t_MainTex (\"Texture\", 2D) = \"white\" {}"
					+ "\t" + properties_tbl[properties_idx]
					+ "\t}";
			}
			shader_text += "\tSubShader {"
				+ "\t\tPass {"
				+ "\t\t" + zwrite_tbl[zwrite_idx]
				+ "\t\t" + blend_tbl[dblend_idx]
				+ "\t\t" + cull_tbl[cull_idx]
				+ "\t\t" + lighting_tbl[light_idx]
				+ "\tZTest Less"
				+ "\tAlphaTest Greater 0"
				+ "\t\t\tBindChannels {"
				+ "\t\t\t\tBind \"Vertex\", vertex"
				+ "\t\t\t\tBind \"Color\", color"
				+ "\t\t\t" + bind_tbl[bind_idx]
				+ "\t\t\t}";
			if (bind_idx == 1) {
				shader_text += "\t\t\tSetTexture [_MainTex] {"
					+ "\t\t\t" + combine_tbl[combine_idx]
					+ "\t\t\t}";
			}
			shader_text += "} } }";

			// A new key takes the next mtl_idx slot; deleteMaterial only walks the first 200
			// slots.
			if (old_idx == -1) {
				mtl_dict.Add(index, mtl_idx);
				mtl = mtl_tbl[mtl_idx] = new Material(shader_text);
				++mtl_idx;
			}
			else {
				mtl_dict.Add(index, old_idx);
				mtl = mtl_tbl[old_idx] = new Material(shader_text);
			}
		}
		// The texture is reassigned on every call, cache hits included, so a reloaded texture slot
		// is picked up without rebuilding the shader.
		if (bind_idx == 1) {
			mtl.mainTexture = TextureTable[tno];
		}
		return mtl;
	}

	public void deleteGameObjectRec(int no) {
		// These only mark the entry; GameMain deletes it after the frame.
		if (GSYS.cobj_data_obj[no] != null) {
			cobj_data_del_flg[no] = true;
		}
	}

	public void deleteTexRec(int no) {
		if (no >= 0 && TextureTable[no] != null) {
			cobj_tex_del_flg[no] = true;
		}
	}

	/*
	 * materialの削除
	 */
	private void deleteMaterial() {
		for (int i = 0; i < 200; i++) {
			if (mtl_tbl[i] != null) {
				UnityEngine.Object.Destroy(mtl_tbl[i]);
				mtl_tbl[i] = null;
			}
		}
	}

	/// <summary>
	/// Turns every pending request into one mesh on gobj2d and assigns one material per submesh.
	/// Three passes run in order: group requests into material runs while counting vertices and
	/// indices, fill the vertex, UV, colour and index arrays, then set each submesh's triangles and
	/// material. Mode 0 draws in sorted order; any other mode keeps submission order and splits
	/// only where neighbouring requests differ.
	/// </summary>
	public void req_flush(int mode) {
		int i, j, l;
		int nxt_req;

		nxt_req = 0;

		MeshRenderer obj_renderer = gobj2d.GetComponent<MeshRenderer>();
		MeshFilter obj_mf = gobj2d.GetComponent<MeshFilter>();
		Mesh mesh = obj_mf.mesh;

		Vector3[] vertices;
		Vector2[] uvs;
		Color[] colors;
		int[][] triangles;
		Material[] mtl;

		/*** クリア ***/
		int total_vertex_cnt = 0;
		int total_triangles_cnt = 0;
		int max_mtl_cnt = 0;
		int last_mtl = -1;
		int vert_base = 0;
		int v_idx = 0;
		int[] tbl = new int[1];

		dynamic_font_pos_recalc();

		mesh.Clear();
		/*** ソートデータ作成 ***/
		if (mode == 0) {
			// Each sort key holds the request index in its low 12 bits. Bit 25 marks a translucent
			// colour or the additive colour kind, and bit 24 plus the shifted texture number mark
			// a textured request. An ascending sort therefore puts opaque before translucent and
			// untextured before textured within each, and submission order breaks ties. Request
			// indexes must fit in 0xFFF for the mask below to recover them.
			tbl = new int[req_cnt];
			for (i = 0; i < req_cnt; i++) {
				int s;
				int kind = req_flg[i] & KEY_DIR_3;
				int color_kind = req_flg[i] & 0xF0;

				s = 0;
				for (j = 0; j < req_vcnt[i]; j++) {
					// One vertex whose alpha is not exactly 1 is enough to put the whole request
					// in the translucent bucket.
					if (req_col[i][j].a != 1.0f) {
						s |= 1 << 25;
						break;
					}
				}
				if (color_kind == KEY_DIR_4) {
					s |= 1 << 25;
				}
				if (kind == 1) {
					s |= 1 << 24;
					s |= req_tno[i] << (KEY_DIR_0 + 0);
				}
				s |= i;
				tbl[i] = s;
			}
			Array.Sort(tbl);
		}

		/*** コマンドグループ化 ***/
		for (l = 0; l < req_cnt; l++) {
			if (mode == 0) {
				// In mode 0, nxt_req looks one entry ahead in sorted order. On the last entry it
				// keeps its old value, but the l == req_cnt - 1 test short-circuits before it is
				// read.
				i = tbl[l] & 0xFFF;
				if (l < req_cnt - 1) {
					nxt_req = tbl[l + 1] & 0xFFF;
				}
			}
			else {
				i = l;
				nxt_req = l + 1;
			}
			int kind = req_flg[i] & KEY_DIR_3;

			/* Material */
			req_mtl[i] = max_mtl_cnt;

			/* Material内 */
			total_vertex_cnt += req_vcnt[i];
			// A request with n vertices is drawn as a fan of n-2 triangles: 4 vertices give 6
			// indices, and 3 give 3.
			total_triangles_cnt += (req_vcnt[i] - 2) * 3;

			/*** 変わり目 ***/
			if (l == req_cnt - 1
			|| (req_flg[i] != req_flg[nxt_req])
			|| (kind == 1 && req_tno[i] != req_tno[nxt_req])) {
				// A run closes when the next request in draw order has different flags or, for
				// textured requests, a different texture. Its index count, flags, texture and key
				// bits then become one submesh.
				mtl_tcnt[max_mtl_cnt] = total_triangles_cnt;
				mtl_flg[max_mtl_cnt] = req_flg[i];
				mtl_tno[max_mtl_cnt] = req_tno[i];
				if (mode == 0) {
					mtl_s[max_mtl_cnt] = tbl[l] & 0x7F000000;
				}
				else {
					// With no sort key, unsorted mode marks every submesh translucent, which
					// selects zwrite_mode 1 below.
					mtl_s[max_mtl_cnt] = 1 << 25;
				}
				max_mtl_cnt++;
				total_triangles_cnt = 0;
			}
		}
		mesh.subMeshCount = max_mtl_cnt;

		vertices = new Vector3[total_vertex_cnt];
		uvs = new Vector2[total_vertex_cnt];
		colors = new Color[total_vertex_cnt];
		triangles = new int[max_mtl_cnt][];
		for (j = 0; j < max_mtl_cnt; j++) {
			triangles[j] = new int[mtl_tcnt[j]];
		}
		mtl = new Material[max_mtl_cnt];

		/*** 情報書き込み ***/
		for (l = 0; l < req_cnt; l++) {
			if (mode == 0) {
				i = tbl[l] & 0xFFF;
			}
			else {
				i = l;
			}
			int kind = req_flg[i] & KEY_DIR_3;
			int color_kind = req_flg[i] & 0xF0;

			// v_idx restarts at each new submesh because index arrays are per submesh, while
			// vert_base keeps growing because all submeshes share one vertex array. This relies on
			// the write pass visiting requests in the same order as the grouping pass, so each
			// submesh's requests arrive together.
			if (last_mtl != req_mtl[i]) {
				v_idx = 0;
				last_mtl = req_mtl[i];
			}

			for (j = 0; j < req_vcnt[i]; j++) {
				vertices[vert_base + j] = req_vert[i][j];
			}
			// Only textured requests write UVs; the others keep the zeroed defaults of the new
			// array.
			if (kind == 1) {
				for (j = 0; j < req_vcnt[i]; j++) {
					uvs[vert_base + j] = req_uv[i][j];
				}
			}
			for (j = 0; j < req_vcnt[i]; j++) {
				colors[vert_base + j] = req_col[i][j];
			}
			// Indices 0-1-2 and, for quads, 2-3-0 split the quad along the diagonal from
			// set_vert's (x,y) corner to its (x2,y2) corner.
			triangles[last_mtl][v_idx + 0] = vert_base;
			triangles[last_mtl][v_idx + 1] = vert_base + 1;
			triangles[last_mtl][v_idx + 2] = vert_base + 2;
			if (req_vcnt[i] == 4) {
				triangles[last_mtl][v_idx + 3] = vert_base + 2;
				triangles[last_mtl][v_idx + 4] = vert_base + 3;
				triangles[last_mtl][v_idx + 5] = vert_base + 0;
			}
			vert_base += req_vcnt[i];
			v_idx += (req_vcnt[i] - 2) * 3;
		}

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;

		/*** コマンド発行 ***/
		for (i = 0; i < max_mtl_cnt; i++) {
			int kind = mtl_flg[i] & KEY_DIR_3;
			int color_kind = mtl_flg[i] & 0xF0;
			// The colour-kind nibble (flags & 0xF0) shifted down by 4 selects the blend_tbl entry.
			int dblend_idx = color_kind >> 4;
			Material m;

			/* Index */
			mesh.SetTriangles(triangles[i], i);
			/* 描画 */
			int zwrite_mode;
			// Opaque submeshes (bit 25 clear) use zwrite_tbl entry 0, and translucent ones use
			// entry 1.
			if ((mtl_s[i] & (1 << 25)) == 0) {
				zwrite_mode = 0;
			}
			else {
				zwrite_mode = 1;
			}

			if (kind == 1) {
				/* texture */
				int use_mtex;
				// Slot 199 holds the font texture set by tex_font_init, and it gets combine_tbl
				// entry 1 instead of 0.
				if (mtl_tno[i] != 199) {
					use_mtex = 0;
				}
				else {
					use_mtex = 1;
				}
				m = makeMaterial(0, zwrite_mode, dblend_idx, 1, 1, use_mtex, 0, mtl_tno[i], 0);
			}
			else {
				/* color */
				m = makeMaterial(0, zwrite_mode, dblend_idx, 1, 0, 0, 0, 0, 0);
			}
			mtl[i] = m;
		}
		// Assigning the array replaces all renderer materials at once; its order matches the
		// submesh indices.
		obj_renderer.materials = mtl;

		/* リクエストクリア */
		if (req_cnt > 0 || g3d_req_cnt > 0) {
			req_cnt = 0;
			g3d_req_cnt = 0;
			cam_layer++;
		}
	}

	/// <summary>
	/// Replaces slot no with an image read from a file; type 0 uses point filtering and any other
	/// type uses bilinear. The 4x4 size is a placeholder that LoadImage resizes to the image. Any
	/// exception is swallowed and -1 is returned, so callers must check the result. On success the
	/// slot's pending delete flag is cleared.
	/// </summary>
	private int makeTexture(int no, string name, int type) {
		int ret_code = -1;

		try {
			deleteTexture(no);
			if (type == 0) {
				TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				TextureTable[no].filterMode = FilterMode.Point;	//ドット絵専用で良くね？
			}
			else {
				TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				TextureTable[no].filterMode = FilterMode.Bilinear;
			}
			int size;
			TextureTable[no].LoadImage(sysFile.fread_buff(name, out size));

			cobj_tex_del_flg[no] = false;

			ret_code = no;
		}
		catch (Exception) {
		}
		return ret_code;
	}
	/// <summary>
	/// Same as the file overload, but decodes an in-memory image buffer.
	/// </summary>
	private int makeTexture(int no, byte[] buff, int type) {
		int ret_code = -1;

		try {
			deleteTexture(no);
			if (type == 0) {
				TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				TextureTable[no].filterMode = FilterMode.Point;
			}
			else {
				TextureTable[no] = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				TextureTable[no].filterMode = FilterMode.Bilinear;
			}
			TextureTable[no].LoadImage(buff);

			cobj_tex_del_flg[no] = false;
			ret_code = no;
		}
		catch (Exception) {
		}
		return ret_code;
	}

	/// <summary>
	/// Reuses a texture already loaded under the same name by scanning keep_read_tex_name. Only on
	/// a miss is tex_name loaded into slot tex_idx and recorded there. The material is then set for
	/// obj_idx using whichever slot holds the texture, so objects naming the same image share one
	/// slot.
	/// </summary>
	private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode) {
		int i;
		int keep_idx = -1;

		for (i = 0; i < 200; i++) {
			if (string.Compare(keep_read_tex_name[i], tex_name) == 0) {
				keep_idx = i;
				break;
			}
		}
		if (keep_idx == -1) {
			makeTexture_png(tex_idx, tex_name, 1);
			keep_read_tex_name[tex_idx] = tex_name;
			keep_idx = tex_idx;
		}
		GSYS.set_material(obj_idx, keep_idx, dblend, flg, reset_mode);
	}
	/// <summary>
	/// Loads from Resources instead of a file, so the old slot is released with UnloadAsset rather
	/// than Destroy; type is not used. If the resource is missing or is not a Texture2D, the
	/// as-cast leaves the slot null and drawImage skips it.
	/// </summary>
	private int makeTexture_png(int no, string name, int type) {
		int ret_code = -1;

		try {
			deleteTexture2(no);
			TextureTable[no] = Resources.Load(name) as Texture2D;

			cobj_tex_del_flg[no] = false;
			ret_code = no;
		}
		catch (Exception) {
		}
		return ret_code;
	}
	/// <summary>
	/// Destroy suits textures created at runtime, while deleteTexture2's UnloadAsset suits ones
	/// loaded from Resources. Negative or empty slots are ignored.
	/// </summary>
	public void deleteTexture(int no) {
		if (no >= 0 && TextureTable[no] != null) {
			UnityEngine.Object.Destroy(TextureTable[no]);
			TextureTable[no] = null;
		}
	}
	public void deleteTexture2(int no) {
		if (no >= 0 && TextureTable[no] != null) {
			Resources.UnloadAsset(TextureTable[no]);
			TextureTable[no] = null;
		}
	}
	/// <summary>
	/// Empty or negative slots report 0 rather than throwing; ptn_getWidth passes plain texture
	/// numbers here.
	/// </summary>
	private int tex_getWidth(int no) {
		if (no >= 0 && TextureTable[no] != null) {
			return TextureTable[no].width;
		}
		return 0;
	}
	private int tex_getHeight(int no) {
		if (no >= 0 && TextureTable[no] != null) {
			return TextureTable[no].height;
		}
		return 0;
	}

	/// <summary>
	/// pofs insets UVs in set_uv; it is separate from draw_pofs, which shifts drawn positions.
	/// </summary>
	private void set_pofs(float ofs) {
		pofs = ofs;
	}

	private void set_draw_ofs(float ofx, float ofy) {
		draw_ofx = ofx;
		draw_ofy = ofy;
	}

	/// <summary>
	/// Loads the font from Resources and places its texture in slot 199. If 'A' already has glyph
	/// info, font_render_flg becomes 1. Otherwise it stays 0, and tex_font_req and str_getWidth
	/// request each character into the texture before looking it up.
	/// </summary>
	private void tex_font_init() {
		dynamic_font_tex_dict = new Dictionary<int, string>();
		font_str_req_dict = new Dictionary<int, FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;
		tex_font_res = Resources.Load("font/ume-pgc5") as Font;
		TextureTable[199] = (Texture2D)tex_font_res.material.mainTexture;//通常テクスチャ取得
		font_render_flg = 0;
		CharacterInfo cinfo;
		if(tex_font_res.GetCharacterInfo('A', out cinfo)){
			font_render_flg = 1;
		}
	}

	/// <summary>
	/// Queues one glyph request per character and advances x by each glyph's width scaled by
	/// font_size/19; for example, font_size 38 gives ratio 2. The ideographic space U+3000 advances
	/// a full 19 units times the ratio instead of its reported width.
	/// </summary>
	private void tex_font_req(string str, float x, float y, Color col) {
		int i;
		float ratio = font_size / (float)19f;

		for(i = 0; i < str.Length; i++){
			if(font_render_flg == 0){
				tex_font_res.RequestCharactersInTexture(str.Substring(i,1));
			}
			/*フォント情報を取得*/
			CharacterInfo cinfo;
			if(tex_font_res.GetCharacterInfo(str[i], out cinfo)){
				draw_dynamic_str_tex(199, x, y, ratio, ratio, col, 0, cinfo);
				if (str[i] == '\u3000') {
					x += 19 * ratio;
				}
				else {
					x += cinfo.width * ratio;
				}
			}
			else {
				x += cinfo.width * ratio;
			}
		}
	}

	/// <summary>
	/// Measures like tex_font_req, but sums the unscaled widths first and scales once, rounding to
	/// nearest by adding 0.5 before truncating. Characters without glyph info add nothing. Example:
	/// widths 10 and 9 at font_size 10 give 19*10/19 = 10.
	/// </summary>
	int str_getWidth(string str) {
		int i;
		float ratio = font_size / (float)19f;
		float width = 0;

		for(i = 0; i < str.Length; i++){
			if(font_render_flg == 0){
				tex_font_res.RequestCharactersInTexture(str.Substring(i,1));
			}
			/*フォント情報を取得*/
			CharacterInfo cinfo;
			if(tex_font_res.GetCharacterInfo(str[i], out cinfo)){
				width += cinfo.width;
			}
		}
		return (int)(width * ratio + 0.5f);
	}

	/// <summary>
	/// Line height is the 19-unit base scaled the same way; for example, font_size 14 gives
	/// (int)14.5 = 14.
	/// </summary>
	int str_getHeight() {
		float ratio = font_size / (float)19f;

		return (int)(19 * ratio + 0.5f);
	}

	/// <summary>
	/// Each vertex takes the draw offset and a z equal to the current request count, so every
	/// request gets a distinct z that rises with submission order.
	/// </summary>
	private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3) {
		vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
		vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
		vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
		vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
	}

	/// <summary>
	/// Rotates the four vertices about (rcx, rcy), which is first moved by the draw offset because
	/// set_vert already applied it to the vertices. Example: roll 90 sends a point at offset (1, 0)
	/// from the centre to offset (0, -1).
	/// </summary>
	private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy) {
		int i;
		float xx, yy;

		rcx += draw_ofx;
		rcy += draw_ofy;
		for(i = 0; i < 4; i++){
			xx = vert[i].x - rcx;
			yy = vert[i].y - rcy;
			float nx = (float)(rcx + (xx * Math.Cos(toRadians(roll)) + yy * Math.Sin(toRadians(roll))));
			float ny = (float)(rcy - (xx * Math.Sin(toRadians(roll)) - yy * Math.Cos(toRadians(roll))));
			vert[i] = new Vector3(nx, ny, vert[i].z);
		}
	}

	/// <summary>
	/// UVs are texel positions divided by the texture size, with v flipped because texture v runs
	/// from the bottom, and pofs pulls every edge inward. hanten swaps u0 and u1 to mirror
	/// horizontally. Example: x 0, w 32 and pofs 0.5 on a 64-wide texture give u0 0.0078 and u1
	/// 0.4922.
	/// </summary>
	private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten) {
		float u0 = (x + pofs) / TextureTable[tno].width;
		float v0 = 1.0f - (y + pofs) / TextureTable[tno].height;
		float u1 = (w + x - pofs) / TextureTable[tno].width;
		float v1 = 1.0f - (h + y - pofs) / TextureTable[tno].height;

		if (hanten == 0) {
			uv[0] = new Vector2(u0, v0);
			uv[1] = new Vector2(u1, v0);
			uv[2] = new Vector2(u1, v1);
			uv[3] = new Vector2(u0, v1);
		}
		else {
			uv[0] = new Vector2(u1, v0);
			uv[1] = new Vector2(u0, v0);
			uv[2] = new Vector2(u0, v1);
			uv[3] = new Vector2(u1, v1);
		}
	}

	/// <summary>
	/// Queues one textured quad. The source rectangle (u, v, w, h) in texels is scaled by sx and sy
	/// at x, y and rotated by roll degrees about (rcx, rcy), given in source pixels. Empty texture
	/// slots draw nothing.
	/// </summary>
	private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten) {

		if (TextureTable[tno] == null) return;

		/*** 補正 ***/
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;

		/*** クリッピング ***/
		if (clip_enable_flg && roll == 0.0f) {
			if (x < clip_x) {
				w -= (clip_x - x) / sx;
				if (hanten == 0) {
					u += (clip_x - x) / sx;
				}
				x = clip_x;
			}
			if (y < clip_y) {
				h -= (clip_y - y) / sy;
				v += (clip_y - y) / sy;
				y = clip_y;
			}
			if (x + w * sx > clip_x + clip_w) {
				if (hanten != 0) {
					u += w - (clip_x + clip_w - x) / sx;
				}
				w = (clip_x + clip_w - x) / sx;
			}
			if (y + h * sy > clip_y + clip_h) {
				h = (clip_y + clip_h - y) / sy;
			}
			// A rectangle clipped to nothing queues no request.
			if (w <= 0.0f || h <= 0.0f) return;
		}

		float x2 = x + w * sx;
		float y2 = y + h * sy;

		/* Texture ID */
		req_tno[req_cnt] = tno;

		/* Vertex */
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);
		if (roll != 0) {
			// roll is turned into 360 minus roll before rotating, which reverses the direction
			// roll_vert would otherwise turn.
			roll = 360.0f - roll;
			roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
		}

		/* UV */
		set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);

		/* Color */
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;

		/* Get */
		req_vcnt[req_cnt] = 4;
		// OR-ing in 1 marks the request as textured, which req_flush reads through KEY_DIR_3 as
		// kind 1; fillRect and the line and triangle calls store flg without it.
		req_flg[req_cnt] = flg | 1;
		req_cnt++;
	}

	/// <summary>
	/// Queues an untextured quad with one colour per corner in set_vert order: (x,y), (x2,y),
	/// (x2,y2), (x,y2). Clipping trims in screen pixels with no scale, and UVs are never set.
	/// </summary>
	private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3) {

		/*** クリッピング ***/
		if (clip_enable_flg) {
			if (x < clip_x) {
				w -= clip_x - x;
				x = clip_x;
			}
			if (y < clip_y) {
				h -= clip_y - y;
				y = clip_y;
			}
			if (x + w > clip_x + clip_w) {
				w = clip_x + clip_w - x;
			}
			if (y + h > clip_y + clip_h) {
				h = clip_y + clip_h - y;
			}
			if (w <= 0.0f || h <= 0.0f) return;
		}

		float x2 = x + w;
		float y2 = y + h;

		/* Vertex */
		set_vert(req_vert[req_cnt], x, y, x2, y, x2, y2, x, y2);

		/* Color */
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;

		/* Get */
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}

	private void drawRect(float x, float y, float w, float h, Color col) {
		drawLine(x, y, x + w, y, col);
		drawLine(x, y + h, x + w, y + h, col);
		drawLine(x, y, x, y + h, col);
		drawLine(x + w, y, x + w, y + h, col);
	}

	/// <summary>
	/// Additive blend is translated to the KEY_DIR_4 colour kind, which req_flush sorts as
	/// translucent. The fourth vertex is written but ignored because req_vcnt is 3.
	/// </summary>
	private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2) {
		if (flg == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}

		/* Vertex */
		set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);

		/* Color */
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;

		/* Get */
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg | 0x0;
		req_cnt++;
	}

	private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col) {
		if (flg == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}
		drawLine(x0, y0, x1, y1, col, 1, flg);
		drawLine(x1, y1, x2, y2, col, 1, flg);
		drawLine(x0, y0, x2, y2, col, 1, flg);
	}

	/// <summary>
	/// Builds a horizontal bar starting at x0, of length distance+1.4 and height h, centred on the
	/// line by shifting y by h/2 minus 0.5, then rotates it by the line's angle. The constant is
	/// pi/180, which converts the Atan2 radians to degrees. Example: (0,0) to (10,0) with h 1 keeps
	/// y at 0 and spans x 0 to 11.4, unrotated. Lines are not clipped.
	/// </summary>
	private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg) {

		y0 = y0 - h / 2 + 0.5f;
		y1 = y1 - h / 2 + 0.5f;
		float dx = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
		float x2 = x0 + dx;
		float y2 = y0 + h;

		float roll = (float)(Math.Atan2(y0 - y1, x1 - x0) / 0.017453292519943295);

		set_vert(req_vert[req_cnt], x0, y0, x2, y0, x2, y2, x0, y2);
		if (roll != 0) {
			roll_vert(req_vert[req_cnt], roll, x0 + 0.5f, y0 + h / 2);
		}

		for (int l = 0; l < 4; l++) {
			req_col[req_cnt][l] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg | 0;
		req_cnt++;
	}

	private void drawLine(float x0, float y0, float x1, float y1, Color col) {
		drawLine(x0, y0, x1, y1, col, 1, 0);
	}

	/// <summary>
	/// Clamps the clip rectangle to the screen, whose left edge is -screen_ofx rather than 0; width
	/// and height shrink by whatever is cut off. setClip2 stores its arguments unclamped.
	/// </summary>
	private void setClip(int x, int y, int sx, int sy) {

		if (x < -screen_ofx) {
			sx += x - -screen_ofx;
			x = -screen_ofx;
		}
		if (y < 0) {
			sy += y;
			y = 0;
		}
		if (x + sx > screen_width) {
			sx = screen_width - x;
		}
		if (y + sy > screen_height) {
			sy = screen_height - y;
		}

		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	private void setClip2(int x, int y, int sx, int sy) {
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}

	/// <summary>
	/// Clip rectangles nest: push saves the current one, and pop restores it through setClip, so
	/// the restored rectangle is clamped again. Each pop must match an earlier push.
	/// </summary>
	private void setClipPush() {
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}

	private void setClipPop() {
		save_clip_idx--;
		setClip(save_clip[save_clip_idx][0],
				save_clip[save_clip_idx][1],
				save_clip[save_clip_idx][2],
				save_clip[save_clip_idx][3]);
	}

	/// <summary>
	/// end_cam_layer gets cam_layer minus one when cam_layer is above 1; otherwise it gets
	/// cam_layer unchanged.
	/// </summary>
	public void req_end() {
		int end_layer = cam_layer;
		if (end_layer > 1) {
			end_layer--;
		}
		end_cam_layer = end_layer;
	}

	/// <summary>
	/// Sets the colour used by the int-argument draw helpers. Green comes from bits 8-15, blue from
	/// bits 0-7 and red from the value shifted by KEY_DIR_4, with alpha 1; the two-argument form
	/// takes alpha from 0 to 255.
	/// </summary>
	private void setColor(int rgb) {
		req_col2 = new Color((rgb >> KEY_DIR_4 & 0xff) / 255.0f,
					(rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, 1.0f);
	}

	private void setColor(int rgb, int a) {
		req_col2 = new Color((rgb >> KEY_DIR_4 & 0xff) / 255.0f,
					(rgb >> 8 & 0xff) / 255.0f, (rgb & 0xff) / 255.0f, a / 255.0f);
	}

	/// <summary>
	/// Numbers of 200 and up name entry num-200 of all_ptn, which stores four ints per entry: u, v,
	/// width and height. Smaller numbers are whole texture slots.
	/// </summary>
	private int ptn_getWidth(int num) {
		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 2];
		}
		return tex_getWidth(num);
	}

	private int ptn_getHeight(int num) {
		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num * 4 + 3];
		}
		return tex_getHeight(num);
	}

	private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha) {
		int tno;
		float u, v, wf, hf;

		// Pattern entries draw a sub-rectangle of the image found through all_idx and all_img,
		// while plain slots draw the whole texture from 0,0.
		if (num >= 200) {
			num -= 200;
			tno = shared_data.all_img[gameLibWork.all_idx[num]];
			wf = gameLibWork.all_ptn[num * 4 + 2];
			hf = gameLibWork.all_ptn[num * 4 + 3];
			u = gameLibWork.all_ptn[num * 4];
			v = gameLibWork.all_ptn[num * 4 + 1];
		}
		else {
			tno = num;
			wf = ptn_getWidth(num);
			hf = ptn_getHeight(num);
			u = 0;
			v = 0;
		}
		Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
		drawImage(tno, x, y, u, v, wf, hf, perx, pery, 0, 0, 0, col, col, col, col, 0, 0);
	}

	/// <summary>
	/// Percentages become factors: perx 50 halves the width, alpha 100 is opaque, and rgb_alpha
	/// below 100 darkens all channels equally.
	/// </summary>
	private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha) {
		_drawImage_f(num, x, y, perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}

	private void _drawImage(int num, int x, int y, int perx, int pery) {
		_drawImage(num, x, y, perx, pery, 100, 100);
	}
	private void _drawImage(int num, int x, int y) {
		_drawImage(num, x, y, 100, 100);
	}

	/// <summary>
	/// Centres horizontally only; y stays the top edge.
	/// </summary>
	private void _drawImageCenter(int num, int x, int y) {
		x -= ptn_getWidth(num) / 2;
		_drawImage(num, x, y);
	}

	private void fillRect(int x, int y, int w, int h, int flg) {
		fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
	}

	private void __fillRect(int x, int y, int w, int h) {
		fillRect(x, y, w, h, 0);
	}

	/// <summary>
	/// Alpha here is a percentage from 0 to 100, while fillRect_halfRGB below takes 0 to 255.
	/// </summary>
	private void fillRect_half(int x, int y, int w, int h, int alpha) {
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha / 100.0f);
		fillRect(x, y, w, h, 0, col, col, col, col);
	}

	private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend) {
		float red = (rgb >> KEY_DIR_4 & 0xFF) / 255.0f;
		float green = (rgb >> 8 & 0xFF) / 255.0f;
		float blue = (rgb & 0xFF) / 255.0f;
		Color col = new Color(red, green, blue, alpha / 255.0f);
		int flg = 0;

		if (blend == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}
		fillRect(x, y, w, h, flg, col, col, col, col);
	}

	/// <summary>
	/// Draws a two-colour gradient. vec 0 puts col0 along row y and col1 along row y+h; any other
	/// vec puts col0 at column x and col1 at column x+w. Alphas are percentages.
	/// </summary>
	private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec) {
		float red0 = (rgb0 >> KEY_DIR_4 & 0xFF) / 255.0f;
		float green0 = (rgb0 >> 8 & 0xFF) / 255.0f;
		float blue0 = (rgb0 & 0xFF) / 255.0f;
		Color col0 = new Color(red0, green0, blue0, alpha0 / 100.0f);
		float red1 = (rgb1 >> KEY_DIR_4 & 0xFF) / 255.0f;
		float green1 = (rgb1 >> 8 & 0xFF) / 255.0f;
		float blue1 = (rgb1 & 0xFF) / 255.0f;
		Color col1 = new Color(red1, green1, blue1, alpha1 / 100.0f);
		int flg = 0;

		if (blend == Glb.Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_4;
		}
		if (vec == 0) {
			fillRect(x, y, w, h, flg, col0, col0, col1, col1);
		}
		else {
			fillRect(x, y, w, h, flg, col0, col1, col1, col0);
		}
	}

	private void drawRect(int x, int y, int w, int h) {
		drawRect(x, y, w, h, req_col2);
	}
	private void drawLine(int x0, int y0, int x1, int y1) {
		drawLine(x0, y0, x1, y1, req_col2);
	}

	/// <summary>
	/// Subtracting 1 makes the endpoint inclusive, so w pixels are covered.
	/// </summary>
	private void drawLineWidth(int x, int y, int w) {
		drawLine(x, y, x + w - 1, y);
	}

	private void drawLineHeight(int x, int y, int h) {
		drawLine(x, y, x, y + h - 1);
	}

	private void font_init() {
		set_font_type(0);
	}

	private void set_font_type(int type)
	{
		// Types other than 0 and 1 leave font_size unchanged.
		switch(type){
		case 0:
			if (japan) {
				font_size = KEY_DIR_8;
			}
			else {
				font_size = KEY_DIR_6;
			}
			break;
		case 1:
			if (japan) {
				font_size = 14;
			}
			else {
				font_size = KEY_DIR_1;
			}
			break;
		}
	}

	private void set_font_type_eng(int size)
	{
		if (!japan) {
			font_size = size;
		}
	}

	private void set_font_type2(int size)
	{
		font_size = size;
	}

	/// <summary>
	/// Copies at most moji_max characters, draws them when write_flg is true, and returns x
	/// advanced by their measured width, so write_flg false only measures. A null string returns 0
	/// rather than x, and an empty one returns x unchanged. req_col2 is restored afterwards.
	/// </summary>
	private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max) {
		string str2 = string.Empty;
		int count = 0;
		Color temp = req_col2;

		if (str == null) {
			return 0;
		}
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];

			if (count >= moji_max) {
				continue;
			}
			str2 += c;
			count++;
			if (count >= moji_max) {
				break;
			}
		}

		if (str2 != string.Empty) {
			if (write_flg) {
				drawString_wt(str2, x, y);
			}
			x += str_getWidth(str2);
		}

		req_col2 = temp;
		return x;
	}

	private void drawString(string str, int x, int y) {
		drawString_sub(str, x, y, true, 255);
	}

	/// <summary>
	/// fonty shifts the text down. With bold type 1, the text is first drawn four times in bold_col
	/// (red in bits 16-23), one pixel left, right, up and down, then once on top in req_col2.
	/// Outlined text therefore costs five glyph requests per character.
	/// </summary>
	private void drawString_wt(string str, int x, int y) {
		y += fonty;
		if (bold_flg && bold_type == 1) {
			Color temp = new Color((bold_col >> 16 & 0xff) / 255.0f, (bold_col >> 8 & 0xff) / 255.0f, (bold_col & 0xff) / 255.0f, 1.0f);

			tex_font_req(str, x - 1, y, temp);
			tex_font_req(str, x + 1, y, temp);
			tex_font_req(str, x, y - 1, temp);
			tex_font_req(str, x, y + 1, temp);
		}
		tex_font_req(str, x, y, req_col2);
	}

	private void _drawStringCenter(string str, int x, int y) {
		x -= str_getWidth(str) / 2;
		drawString(str, x, y);
	}

	private void drawStringRight(string str, int x, int y) {
		x -= str_getWidth(str);
		drawString(str, x, y);
	}

	/// <summary>
	/// Records one glyph in font_str_req_dict under the current req_cnt instead of filling the
	/// vertex arrays, using the glyph's vert rectangle scaled by sx and sy, with y decreased by
	/// vert.y and vert.height. When clipping is off, the clip fields get 9999. Dictionary.Add
	/// throws on a repeated key, so entries must be cleared before req_cnt reuses an index.
	/// </summary>
	private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy
								, Color col, int flg, CharacterInfo cinfo) {
		float x2, y2;
		/*** 補正 ***/
		x -= draw_pofs;
		y -= draw_pofs;

		Rect vert = cinfo.vert;
		x = x + (vert.x * sx);
		y = y - (vert.y * sy);
		x2 = x + (vert.width * sx);
		y2 = y - (vert.height * sy);

		FontStrReqPos pos = new FontStrReqPos();
		pos.x = x;
		pos.y = y;
		pos.r = x2;
		pos.b = y2;
		pos.col = col;
		pos.flg = flg;
		pos.str = ((char)cinfo.index).ToString();

		/*** クリッピング ***/
		if (clip_enable_flg) {
			pos.cx = clip_x;
			pos.cy = clip_y;
			pos.cw = clip_w;
			pos.ch = clip_h;
		}
		else {
			pos.cx = 9999;
			pos.cy = 9999;
			pos.cw = 9999;
			pos.ch = 9999;
		}

		font_str_req_dict.Add(req_cnt, pos);

		req_cnt++;
	}
}
