using UnityEngine;

// The program's start: the behaviour that Unity calls on the scene's main camera. It puts the
// gameSystem on its object, sets Glb.Wk's globals, steps through GameMode, then runs one game frame
// per Update and answers the requests the game leaves for it (coroutines, models and textures to
// delete, resource unloading, movie).
public class GameMain : MonoBehaviour {

	// gamPha values of paint_sub: the battle board (btl_main), the field map and the field menu.
	public const int GAMEPHA_BOARD = 34;
	public const int GAMEPHA_MAP = 13;
	public const int GAMEPHA_TOWN = 10;

	public GameMode mode = GameMode.GameModeinit;
	private gameSystem game_sys;

	void Awake () {
		game_sys = gameObject.AddComponent<gameSystem>();
		Glb.Wk.game_system = game_sys;
		Glb.Wk.main_camear = GetComponent<Camera>();
	}

	void Update () {
		switch (mode) {
		case GameMode.GameModeinit:
			gameSystem.japan = Application.systemLanguage == SystemLanguage.Japanese;
			game_sys.set_screen_size();
			mode = GameMode.GameModeInitStart;
			break;
		case GameMode.GameModeInitStart:
			game_sys.game_sys_init();
			mode = GameMode.GameModeStart;
			break;
		default:
			// The frame's drawing requests start on layer 1 and are flushed into the layer meshes.
			game_sys.req_init();
			game_sys.g2d_req_init(game_sys.layer_zoom[game_sys.cam_layer]);
			game_sys.not_flip_cnt_ctrl();
			game_sys.game_exec();
			game_sys.req_flush(0);
			game_sys.req_end();
			// 1 loads the map's resources, 2 (a warp within the same map) only finishes the load.
			if (game_sys.coroutine_make_flg != 0) {
				game_sys.coroutine_pha = game_sys.coroutine_make_flg;
				game_sys.coroutine_make_flg = 0;
				StartCoroutine(game_sys.coroutine_map_res_read(game_sys.gameLibWork));
			}
			// Models and textures the game marked for deletion (deleteGameObjectRec, deleteTexRec)
			// go now; their slots are free again.
			for (int i = 0; i < game_sys.cobj_data_del_flg.Length; i++) {
				if (game_sys.cobj_data_del_flg[i]) {
					game_sys.cobj_data_del_flg[i] = false;
					Object.Destroy(GSYS.cobj_data_obj[i]);
					GSYS.cobj_data_obj[i] = null;
					GSYS.gobj3d_tbl[i] = null;
					GSYS.keep_read_fbx_name[i] = null;
				}
			}
			for (int i = 0; i < game_sys.cobj_tex_del_flg.Length; i++) {
				if (game_sys.cobj_tex_del_flg[i]) {
					game_sys.cobj_tex_del_flg[i] = false;
					game_sys.deleteTexture2(i);
				}
			}
			if (GSYS.res_unload_req_flg != 0) {
				GSYS.res_unload_req_flg = 0;
				Resources.UnloadUnusedAssets();
			}
			// The movie plays to its end inside PlayFullScreenMovie.
			Glb.Wk.mv_req_flg = 0;
			break;
		}
	}
}
