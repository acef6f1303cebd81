using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The field events of the map-0 script, played with the example's script (examples/Title/events.txt).
[Collection("engine")]
public class EventTests {

	static string At(string[] frames, int frame) {
		return frames.Single(f => f.StartsWith(frame + "  gamPha 13:"));
	}

	[Fact]
	public void A_choice_answered_no_says_so_and_yes_lets_a_member_join() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 876));
			Assert.Contains("party 0 items", At(frames, 700));
			Assert.Contains("Maybe another time, then.", At(frames, 700));
			Assert.Contains("party 0,1 items", At(frames, 876));
		}
	}

	[Fact]
	public void The_inn_heals_a_hurt_member_and_takes_its_price() {
		using (GameRun run = new GameRun()) {
			run.Run(GameRun.Example("events.txt", 1030));	// the inn's rows, the room first
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			app.scr_hensu[394] = 1;	// character 0's HP
			GameRun.Key(KeyCode.Y, 1, 2);
			GameRun.Key(KeyCode.T, 1, 2);
			EngineHost.Run(40);
			Assert.Equal(50, app.scr_hensu[394]);	// a new game's full HP
			Assert.Equal(999989, (app.scr_hensu[308] & 0xffff) + app.scr_hensu[309] * 0x10000);
		}
	}

	[Fact]
	public void The_inn_keeps_the_gold_when_it_is_too_little() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 1260));
			Assert.Contains("gold 999989 ", At(frames, 1096));	// the room paid
			Assert.Contains("gold 999989 ", At(frames, 1260));	// the royal suite refused
		}
	}

	[Fact]
	public void A_gift_gives_items_and_gold() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 1440));
			Assert.Contains("gold 1000089 party 0,1 items 3x2 hp", At(frames, 1440).Replace("\r", ""));
			Assert.Contains("You got 2 of item 3 and 100 gold.", At(frames, 1440));
		}
	}

	[Fact]
	public void A_chest_gives_its_items_once() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 1620));
			Assert.Contains("You found item 5 x2.", At(frames, 1540));
			Assert.Contains("The chest is empty.", At(frames, 1620));
			Assert.Contains("items 3x2,5x2 hp", At(frames, 1620).Replace("\r", ""));
		}
	}

	[Fact]
	public void The_name_entry_takes_a_name() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 1990));
			Assert.Contains("A fine name, dan.", At(frames, 1990));
			Assert.Equal("dan", GameRun.Game.gameLibWork.ply_name_tbl[0]);
		}
	}

	[Fact]
	public void A_step_on_cell_shows_its_message() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 2098));
			Assert.Contains("You stepped on a strange stone.", At(frames, 2098));
		}
	}

	// An item's %i leaves item_chk's answer in scr_flg[1]; the camera keeps following the player
	// (the fixed view is scr_flg[KEY_DIR_1]), so the warp cell is reached on screen and warps.
	[Fact]
	public void After_a_gift_the_warp_still_changes_place() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 2600));
			Assert.Contains("place 1 cell 5,5", At(frames, 2600));
		}
	}

	[Fact]
	public void The_jewel_colosseum_and_quests_people_open_their_screens() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 2800));
			Assert.Contains("Select 1st jewel to synthesize.", At(frames, 2310));
			Assert.Contains("Battle Arena", At(frames, 2420));
			Assert.Contains("Come again.", At(frames, 2460));
			Assert.Contains("Available", At(frames, 2760));
			Assert.Contains("Good luck.", At(frames, 2800));
		}
	}

	// The boss at 12,1 opens his battle.
	[Fact]
	public void The_boss_person_opens_his_battle() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt", 2812).Concat(new[] { "2820 key RightArrow 12", "2840 key UpArrow 36",
				"2880 key RightArrow 4", "2890 key UpArrow 2", "2900 key Y", "2902 key T", "2940 print" }).ToArray());
			Assert.StartsWith("2940  gamPha 34:", frames.Last());
		}
	}

	// The event battle person at 10,1 (the example's end): the battle, the event the message arms
	// (%c(SLWAIT=...)%) at its second turn, then the message goes on after the battle and closes.
	[Fact]
	public void The_event_battle_shows_its_scripted_event_and_its_message_goes_on_after_it() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("events.txt"));
			Assert.Contains(frames, f => f.StartsWith("2940  gamPha 34:"));
			Assert.Contains("The monsters call for help!", frames.Single(f => f.StartsWith("3050  gamPha 56:")));
			Assert.Contains("That was close.", At(frames, 4370));
			Assert.DoesNotContain("That was close.", At(frames, 4420));
		}
	}

	// The colosseum person at 12,7 (examples/Title/colosseum.txt): cup 0's first level paid for,
	// its four rounds won, the prize, and the next level entered with its own fee.
	[Fact]
	public void A_colosseum_cup_is_fought_round_by_round_and_its_prize_opens_the_next_level() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("colosseum.txt"));
			Assert.Contains("gold 999899", At(frames, 745));
			Assert.Contains("Round 1! Fight!", At(frames, 752));
			Assert.Contains("Round 2! Fight!", At(frames, 1910));
			Assert.Contains("Round 3! Fight!", At(frames, 3070));
			Assert.Contains("The final round! Fight!", At(frames, 4230));
			Assert.Contains("You won the cup!", At(frames, 5390));
			Assert.Contains("items 40x1", At(frames, 5480));
			Assert.Contains("gold 999699", At(frames, 5675));	// level 1's fee
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			Assert.Equal(1, app.scr_flg[120]);	// cup 0's first level cleared
			Assert.Equal(1, app.scr_hensu[19]);
		}
	}

	// A round lost (the hero at 1 HP guards) ends the cup: no prize, no level cleared.
	[Fact]
	public void A_lost_colosseum_round_ends_the_cup_without_a_prize() {
		using (GameRun run = new GameRun()) {
			run.Run(GameRun.Example("colosseum.txt", 762));	// round 1 called and chosen
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			app.scr_hensu[394] = 1;
			string seen = BattleTests.Play(app, () => 3, () => app.gamPha == 13 && app.scr_flg[137] == 0, 3000);	// guard
			EngineHost.Run(60);
			Assert.Contains("The party was defeated...", seen);
			Assert.Contains("You lost. The cup is over.", BattleTests.Screen());
			Assert.Equal(0, app.scr_flg[120]);
			Assert.Equal(0, app.scr_flg[590 + 40]);
			Assert.Equal(1, app.scr_hensu[28]);	// the one round fought
		}
	}

	// Before cup 0's first level is cleared the next one is shut: a step right still enters the
	// first level, for its fee.
	[Fact]
	public void A_colosseum_level_stays_shut_until_the_one_before_is_cleared() {
		using (GameRun run = new GameRun()) {
			string[] frames = run.Run(GameRun.Example("colosseum.txt", 632)
				.Concat(new[] { "650 key RightArrow", "670 key Y", "672 key T", "710 key Y", "712 key T", "745 print" }).ToArray());
			Assert.Contains("gold 999899", At(frames, 745));
			Assert.Equal(0, GameRun.Game.gameLibWork.scr_hensu[19]);
		}
	}
}
