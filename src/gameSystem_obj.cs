using System.Collections.Generic;

// The objects gameSystem keeps: the game state, the frame work, the shared data and the Shift-JIS
// table.
public partial class gameSystem {
	public GameLib gameLibWork = new GameLib();
	private GameWork gameWork = new GameWork();
	private SHARED_DATA shared_data = new SHARED_DATA();
	private Dictionary<int, char> uni = new Dictionary<int, char>();	// Shift-JIS code -> character, filled by sjis_tbl_set
	private string nums = "         ";	// NumKeta's padding: nine spaces, one per place
}
