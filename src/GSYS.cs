using UnityEngine;

// Game system globals of gameSystem and the effect behaviours: the 3D model slots, the battle
// texture flags, the resource unload request and the web view.
public static class GSYS {
	// Model slots 0 to 49: the model read from Resources, its copy in the scene and the path read.
	public static GameObject[] gobj3d_tbl = new GameObject[50];
	public static GameObject[] cobj_data_obj = new GameObject[50];
	public static string[] keep_read_fbx_name = new string[50];

	public static bool game_btl_flg;			// a battle is on
	public static bool btl_release_tex_flg;		// btl_fbx_tex_release ran; btl_fbx_tex_reset rebuilds
	public static bool btl_release_tex_flg2;	// monster textures are to be read again
	public static bool emy_tex_png_flg;
	public static int res_unload_req_flg;		// 1 asks the start class for Resources.UnloadUnusedAssets

	private static string web_view_url;			// the page of the web view, null when closed

	// Reads the model at Resources path name into slot idx and puts a copy of it in the scene. A slot
	// that still holds this model keeps it; another model in the slot is removed first.
	public static void fbx_data_read(int idx, string name) {
		if (cobj_data_obj[idx] != null && keep_read_fbx_name[idx] == name) {
			return;
		}
		if (cobj_data_obj[idx] != null) {
			Object.Destroy(cobj_data_obj[idx]);
		}
		gobj3d_tbl[idx] = Resources.Load(name) as GameObject;
		cobj_data_obj[idx] = (GameObject)Object.Instantiate(gobj3d_tbl[idx]);
		keep_read_fbx_name[idx] = name;
	}

	// Hangs the model of slot child_idx, named name (e.g. "shadow"), under the model of slot
	// parent_idx. It keeps its own offset, so it moves, turns and scales with the parent.
	public static void obj_parent_set(int parent_idx, int child_idx, string name) {
		cobj_data_obj[child_idx].name = name;
		cobj_data_obj[child_idx].transform.SetParent(cobj_data_obj[parent_idx].transform, false);
	}

	// Puts texture tex_idx of gameSystem's TextureTable on every renderer of the model in slot
	// obj_idx, through a material of gameSystem.makeMaterial: blend mode dblend, depth write flg,
	// and reset_mode 1 to build the material again after the texture was read again.
	public static void set_material(int obj_idx, int tex_idx, int dblend, int flg, int reset_mode) {
		Material mtl = Glb.Wk.game_system.makeMaterial(0, flg, dblend, 1, 1, 0, 0, tex_idx, reset_mode);
		Renderer[] rens = cobj_data_obj[obj_idx].GetComponentsInChildren<Renderer>();
		for (int i = 0; i < rens.Length; i++) {
			rens[i].material = mtl;
		}
	}

	// There is no web view on a desktop: the page is only named in the log, and counts as open
	// until webViewExit. ml, mt, mr, md are its margins in screen pixels.
	public static void webViewReq(string url, int ml, int mt, int mr, int md) {
		web_view_url = url;
		Debug.Log("web view: " + url + " (margins " + ml + ", " + mt + ", " + mr + ", " + md + ")");
	}

	public static void webViewExit() {
		Debug.Log("web view closed: " + web_view_url);
		web_view_url = null;
	}

	public static void webViewPageUp() {
		Debug.Log("web view page up: " + web_view_url);
	}

	public static void webViewPageDown() {
		Debug.Log("web view page down: " + web_view_url);
	}
}
