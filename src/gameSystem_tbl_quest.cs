public partial class gameSystem
{
	// Quests: name, and { client, location, text, text, clear condition }.
	private readonly string[] e_quest_name_tbl = name_tbl_make("quest", 120);
	private readonly string[][] e_quest_setumei_tbl = name_tbl2_make("quest", 120, 5);

	// Guild missions: name, and { location, text, text, reward, reward while item 429 is held }.
	private readonly string[] e_mission_name_tbl = name_tbl_make("mission", 20);
	private readonly string[][] e_mission_setumei_tbl = name_tbl2_make("mission", 20, 5);
}
