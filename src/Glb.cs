global using Def = Glb.Def;
using UnityEngine;

// The program's globals. Wk holds what gameSystem and the effect behaviours share, Def the drawing
// constants. Def is also reached unqualified (the global using above), as the files without
// "using Glb;" name it.
namespace Glb {
	public static class Wk {
		public static gameSystem game_system;		// the game, set by the start class
		public static Camera main_camear;			// the main camera, set by the start class
		public static int mv_req_flg;				// 1 while a movie plays (play_movie)
		public static TouchParticle touch_particle;	// the touch effect, set by TouchParticle itself
	}

	public static class Def {
		// Blend modes of the draw calls. drawLine puts the mode straight into the request flags, so
		// ADD is the additive colour kind 0x10 (KEY_DIR_4) that fillTriangle and fillRect_halfRGB
		// set, and NORMAL adds no bit.
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 0x10;
		// Colours as __setColor takes them: 0xRRGGBB.
		public const int COL_WHITE = 0xffffff;
		public const int COL_BLACK = 0x000000;
		public const int COL_YELW = 0xffff00;
		// The steps of map_img_set, in order: map font, common images, the map's own images.
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;
	}
}
