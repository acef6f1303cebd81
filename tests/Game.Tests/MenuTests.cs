using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The in-game menu and its screens, and the screens the map-0 people open, played with keys from
// the first field frame of a new game (the start of examples/Title/field.txt); the warp and
// escape items bought at the shop person first, as examples/Title/items.txt buys them.
[Collection("engine")]
public class MenuTests {

	static readonly string[] NewGame = { "200 touch 480 490", "203 release", "260 touch 480 490", "263 release",
		"440 touch 300 440", "443 release", "470 key Y", "472 key T", "500 print" };

	static gameSystem.GameLib App { get { return GameRun.Game.gameLibWork; } }

	// The text the example would print for the frame just run.
	static string Screen() {
		return string.Join("\n", (List<string>)typeof(Program).GetMethod("screen_text", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
	}

	// The pad's select: Y pressed, T let go.
	static void Select() {
		GameRun.Key(KeyCode.Y, 1, 1);
		GameRun.Key(KeyCode.T, 1, 20);
	}

	// Opens the menu with the Menu key and selects slot n (two rows of five).
	static void Menu(int n) {
		GameRun.Key(KeyCode.Menu, 1, 20);
		for (int i = 0; i < n % 5; i++) GameRun.Key(KeyCode.RightArrow);
		if (n >= 5) GameRun.Key(KeyCode.DownArrow);
		Select();
	}

	static int Hp(int chr) { return (int)GameRun.Call("sint_get", App, App.scr_hensu, 394 + chr * 2); }

	static string Cell() { return App.gchr_x[App.plyIdx] / 60 + "," + App.gchr_y[App.plyIdx] / 60; }

	// From 3,3 to 10,8, facing the jewel person at 10,7, who gives jewels 264 and 265.
	static void ToTheJewelPerson() {
		GameRun.Key(KeyCode.DownArrow, 20);
		GameRun.Key(KeyCode.RightArrow, 28);
		GameRun.Key(KeyCode.UpArrow, 6);
	}

	[Fact]
	public void A_potion_heals_a_hurt_member_and_is_used_up() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			App.scr_flg[590 + 3] = 2;	// two of item 3, a heal of 500
			GameRun.Call("sint_set", App, App.scr_hensu, 394, 5);
			Menu(0);
			Assert.Contains("item 3", Screen());
			Select();	// into the list
			Select();	// use item 3
			Select();	// on member 0
			Assert.Equal(GameRun.Call("chr_para_get", App, 0, 8), Hp(0));
			Assert.Equal(1, App.scr_flg[590 + 3]);
		}
	}

	[Fact]
	public void The_warp_item_takes_the_party_to_its_place_on_map_0() {
		using (GameRun run = new GameRun()) {
			run.Run(GameRun.Example("items.txt", 845));	// items 20 and 21 bought at the shop person
			Assert.Equal(1, App.scr_flg[590 + 20]);
			Menu(0);
			Select();
			Select();	// the warp map with map 0's one place
			Select();
			Assert.Contains("place 0 is the destination?", Screen());
			Select();	// yes
			EngineHost.Run(60);
			Assert.Equal(13, App.gamPha);
			Assert.Equal("10,12", Cell());
			Assert.Equal(0, App.scr_flg[590 + 20]);
		}
	}

	[Fact]
	public void The_escape_item_leaves_by_the_map_exit() {
		using (GameRun run = new GameRun()) {
			run.Run(GameRun.Example("items.txt", 845));	// items 20 and 21 bought at the shop person
			Assert.Equal(1, App.scr_flg[590 + 21]);
			Menu(0);
			Select();
			GameRun.Key(KeyCode.RightArrow);	// item 21, beside item 20
			Select();
			Select();	// the one use of the escape item; the script's message
			Select();
			EngineHost.Run(60);
			Assert.Equal("2,11", Cell());
			Assert.Equal(0, App.scr_flg[590 + 21]);
		}
	}

	[Fact]
	public void A_healing_skill_heals_from_the_menu() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Call("sint_set", App, App.scr_hensu, 394, 5);
			int sp = App.scr_hensu[426];
			Menu(1);
			Select();	// member 0's skills
			Select();	// into the list
			Select();	// the heal
			Select();	// on member 0
			Assert.True(Hp(0) > 5);
			Assert.True(App.scr_hensu[426] < sp);
		}
	}

	[Fact]
	public void Status_shows_the_member_and_equipping_changes_his_attack() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			Menu(5);
			Select();
			Assert.Contains("Status\nchr 0\nitem 90\nitem 198\nitem 257", Screen());
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			App.scr_flg[590 + 91] = 1;
			int atk = (int)GameRun.Call("chr_para_get", App, 0, 0);
			Menu(6);
			Select();
			Assert.Contains("Equip", Screen());
			Select();	// into the weapons: take off, item 91
			GameRun.Key(KeyCode.DownArrow);
			Select();
			Assert.Equal(91, App.scr_hensu[530]);
			Assert.Equal(atk + 3, GameRun.Call("chr_para_get", App, 0, 0));
			Select();
			Select();	// take off
			Assert.Equal(-1, App.scr_hensu[530]);
			Assert.Equal(atk - 5, GameRun.Call("chr_para_get", App, 0, 0));
		}
	}

	[Fact]
	public void Formation_moves_a_member_to_another_row() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			App.scr_hensu[270] = 1;	// member 1 joins at cell 8
			App.scr_hensu[555] = 8;
			Menu(7);
			Assert.Contains("Please select a character to move.", Screen());
			Select();	// member 0, at cell 0
			GameRun.Key(KeyCode.DownArrow);
			Select();
			Assert.Equal(3, App.scr_hensu[554]);
			Assert.Equal(8, App.scr_hensu[555]);
			GameRun.Key(KeyCode.Escape, 1, 20);	// leaving frees the models
			Assert.Null(GSYS.cobj_data_obj[1]);
		}
	}

	[Fact]
	public void Two_jewels_combine_into_a_third_at_the_jewel_person() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			ToTheJewelPerson();
			Select();
			Assert.Contains("Select 1st jewel to synthesize.", Screen());
			Select();	// 264
			GameRun.Key(KeyCode.RightArrow);
			Select();	// 265
			Assert.Contains("item 266", Screen());
			Select();
			Select();	// yes
			Assert.Contains("item 266 was synthesized!", Screen());
			Assert.Equal(new sbyte[] { 0, 0, 1 }, App.scr_flg.Skip(590 + 264).Take(3));
		}
	}

	// Two of a rank-1 jewel give the next jewel, of rank 2, for a fee that is taken from the gold.
	[Fact]
	public void A_rank_2_result_costs_its_fee() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			((int[][])GameRun.Get(GameRun.Game, "item_dat_tbl"))[264][1] = 1;
			ToTheJewelPerson();
			App.scr_flg[590 + 264] = 2;	// two more, with the two the jewel person gives
			Select();
			int gold = (int)GameRun.Call("sint_get", App, App.scr_hensu, 308);
			Select();	// 264
			Select();	// 264 again
			Assert.Contains("item 265", Screen());
			Select();
			Select();	// yes
			Assert.Equal(gold - 1000, GameRun.Call("sint_get", App, App.scr_hensu, 308));
		}
	}

	[Fact]
	public void A_jewel_is_set_into_the_members_hurts_from_the_menu() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			App.scr_flg[590 + 264] = 1;
			Menu(2);
			Select();	// member 0, with hurts 257
			Assert.Contains("Set jewels", Screen());
			Select();	// jewel 264
			Select();
			Select();	// at the grid's first cell
			Assert.Equal(0, App.scr_hensu[1650] >> 6 & 127);
			Assert.Equal(0, App.scr_flg[590 + 264]);
		}
	}

	[Fact]
	public void The_menu_lists_the_missions_and_one_is_taken_from_its_person() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			App.scr_hensu[21] = 15;	// the story step from which the menu shows missions
			Menu(3);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();
			Assert.Contains("mission 0   0x   Available", Screen());
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			// From 3,3 to 7,10, into the quests person at 8,10.
			GameRun.Key(KeyCode.DownArrow, 28);
			GameRun.Key(KeyCode.RightArrow, 22);
			Select();
			Assert.Contains("monster 30", Screen());
			Select();
			Select();	// accept mission 0
			Assert.Equal(0, App.scr_hensu[98]);
			Assert.Equal(1, App.scr_flg[991]);
		}
	}

	[Fact]
	public void A_finished_mission_is_ended_at_its_person_and_shows_done() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Key(KeyCode.DownArrow, 28);
			GameRun.Key(KeyCode.RightArrow, 22);
			Select();
			Select();
			Select();	// accept mission 0
			Select();	// the message's end
			App.scr_hensu[99] = 99;	// as a battle counts the last monster of the mission
			Select();
			Select();
			Select();
			Assert.Equal(-1, App.scr_hensu[98]);
			Assert.Equal(100, App.scr_hensu[255]);	// the reward, in medals
			Menu(3);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();
			Assert.Contains("mission 0   1x   Available", Screen());
		}
	}

	[Fact]
	public void The_encyclopedia_lists_a_monster_met_in_battle() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Call("mon_zukan_set", App, 30, 0);	// as a battle does
			Menu(9);
			GameRun.Key(KeyCode.DownArrow);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();
			Assert.Contains("Monster Guide", Screen());
			GameRun.Tap(790, 25);	// the next heading, twice
			EngineHost.Run(10);
			GameRun.Tap(790, 25);
			EngineHost.Run(10);
			for (int i = 0; i < 5; i++) GameRun.Key(KeyCode.DownArrow);
			Assert.Contains("monster 30", Screen());
			GameRun.Key(KeyCode.Escape, 1, 20);	// leaving frees the model
			Assert.Null(GSYS.cobj_data_obj[8]);
		}
	}

	[Fact]
	public void The_colosseum_takes_the_fee_of_the_cup_entered() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			// From 3,3 to 12,8, facing the colosseum person at 12,7.
			GameRun.Key(KeyCode.DownArrow, 20);
			GameRun.Key(KeyCode.RightArrow, 36);
			GameRun.Key(KeyCode.UpArrow, 6);
			Select();
			Assert.Contains("Which course will you challenge?", Screen());
			Select();	// cup 0
			Select();	// its first level
			Select();	// yes
			Assert.Equal(999899, GameRun.Call("sint_get", App, App.scr_hensu, 308));
			Assert.Equal(new short[] { 0, 0 }, App.scr_hensu.Skip(18).Take(2));
			Assert.Equal(1, App.scr_flg[137]);
		}
	}

	[Fact]
	public void A_menu_save_is_loaded_from_the_title_with_its_place_gold_and_items() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Key(KeyCode.DownArrow, 8);
			App.scr_flg[590 + 3] = 2;
			GameRun.Call("sint_set", App, App.scr_hensu, 308, 1234);
			Menu(9);
			Select();	// save
			Assert.Contains("DATA.1\nNO DATA", Screen());
			Select();
			Select();	// yes
			Assert.Contains("Saved to File 1.", Screen());
			Select();
			GameRun.Key(KeyCode.Escape, 1, 20);
			App.scr_flg[590 + 3] = 0;
			GameRun.Call("sint_set", App, App.scr_hensu, 308, 5);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();	// back to the title
			Select();
			EngineHost.Run(60);
			Assert.Equal(7, App.gamPha);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();	// Load Game
			Select();
			Select();
			EngineHost.Run(30);
			Assert.Equal(13, App.gamPha);
			Assert.Equal("3,5", Cell());
			Assert.Equal(1234, GameRun.Call("sint_get", App, App.scr_hensu, 308));
			Assert.Equal(2, App.scr_flg[590 + 3]);
		}
	}

	[Fact]
	public void The_save_button_saves_and_continue_goes_on_where_the_party_last_stopped() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Key(KeyCode.DownArrow, 8);
			GameRun.Tap(870, 20);	// the field's save button
			EngineHost.Run(20);
			Select();	// the cursor shows
			Select();
			Select();	// yes
			Assert.Contains("Saved to File 1.", Screen());
			Select();
			GameRun.Key(KeyCode.Escape, 1, 20);
			Assert.Equal(0, App.mnuFlg);
			GameRun.Key(KeyCode.UpArrow, 8, 20);	// a stop on the field writes the quick save
			Menu(9);
			GameRun.Key(KeyCode.RightArrow);
			GameRun.Key(KeyCode.RightArrow);
			Select();	// back to the title
			Select();
			EngineHost.Run(60);
			Assert.Contains("Continue", Screen());
			Select();	// Continue
			EngineHost.Run(30);
			Assert.Equal(13, App.gamPha);
			Assert.Equal("3,3", Cell());
		}
	}

	[Fact]
	public void History_options_and_help_show_their_rows() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			Menu(9);
			GameRun.Key(KeyCode.DownArrow);
			Select();
			Assert.Contains("rireki 0", Screen());
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.RightArrow);
			Select();
			Assert.Contains("option 0", Screen());
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			GameRun.Key(KeyCode.Escape, 1, 20);
			Menu(8);
			Assert.Contains("help 0   help 1", Screen());
		}
	}

	[Fact]
	public void The_paid_points_menu_stays_shut_behind_the_crack_check() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			Menu(4);
			Assert.Equal(32, App.mnuFlg);	// the main page only
			Assert.Equal(0, App.kakin_shop_flg);
		}
	}

	// The map person at 4,9 gives the world map (examples/Title/worldmap.txt): the field's button
	// opens it, Escape goes back; before that the button's place is only the field.
	[Fact]
	public void The_world_map_shows_map_0s_place_and_back_returns_to_the_field() {
		using (GameRun run = new GameRun()) {
			run.Run(NewGame);
			GameRun.Tap(870, 130);
			EngineHost.Run(40);
			Assert.Equal(13, App.gamPha);

			string[] frames = run.Run(GameRun.Example("worldmap.txt"));
			Assert.Contains("A map button is on the field now.", frames.Single(f => f.StartsWith("640 ")));
			Assert.Contains("place 0\n    Location", frames.Single(f => f.StartsWith("760  gamPha 41:")).Replace("\r", ""));
			Assert.StartsWith("850  gamPha 13:", frames.Last());
		}
	}
}
