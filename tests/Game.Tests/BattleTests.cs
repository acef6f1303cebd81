using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Battles from the state encounter_chk (or a script's \G0) leaves: a new game's party (character
// 0), the monster group in scr_hensu[317], phase 32. They are played as a player would: a tap on
// a command button, the select key in the lists and target choices, taps on the result and on
// the retry question.
[Collection("engine")]
public class BattleTests {

	static gameSystem.GameLib Start(GameRun run, int group, bool script) {
		run.Run("200 touch 480 490", "203 release", "260 touch 480 490", "263 release", "420 print");
		gameSystem.GameLib app = GameRun.Game.gameLibWork;
		GameRun.Call("game_data_init", app);
		GameRun.Call("btl_eve_work_init", app);	// as a map's load does
		app.scr_hensu[317] = (short)group;
		if (script) app.scr_hensu[276] = 1;
		app.gamPha = 32;
		return app;
	}

	// The select key, pressed until the game takes it (the phase, or the list row, changes).
	static void Select(gameSystem.GameLib app) {
		int gam = app.gamPha, pha = app.btl_pha, sys = app.selSys;
		for (int i = 0; i < 6 && app.gamPha == gam && app.btl_pha == pha && app.selSys == sys; i++) {
			GameRun.Key(KeyCode.Y, 1, 1);
			GameRun.Key(KeyCode.T, 1, 1);
			EngineHost.Run(3);
		}
	}

	internal static string Screen() {
		MethodInfo m = typeof(Program).GetMethod("screen_text", BindingFlags.NonPublic | BindingFlags.Static);
		return string.Join(" | ", (List<string>)m.Invoke(null, null));
	}

	// Plays until done holds (or the frames run out), giving command button cmd() on each of
	// the party's turns; collects what the screen showed.
	internal static string Play(gameSystem.GameLib app, Func<int> cmd, Func<bool> done, int frames) {
		string seen = "";
		for (int f = 0; f < frames && !done(); f++) {
			if (app.gamPha == 34 && app.btl_pha == 2 && app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[0] & 4) == 0 && !app.btl_start_mov && f % 10 == 0) {
				int c = cmd();
				if (c == 6) GameRun.Tap(852, 16); else GameRun.Tap(22 + 166 * c, 475);
			} else if (app.gamPha == 34 && app.btl_pha >= 6 && app.btl_pha <= 9) {
				Select(app);
			} else if (app.gamPha == 34 && app.btl_pha == 19 && f % 20 == 0) {
				GameRun.Tap(480, 300);
			} else {
				EngineHost.Step();
			}
			string s = Screen();
			if (s.Length > 0 && !seen.EndsWith(s + "\n")) seen += s + "\n";
		}
		return seen;
	}

	static int Gold(gameSystem.GameLib app) {
		return (ushort)app.scr_hensu[308] | app.scr_hensu[309] << 16;
	}

	[Fact]
	public void Attacking_wins_a_random_battle_and_pays_its_exp_and_gold() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 0, false);
			string seen = Play(app, () => 0, () => app.gamPha == 13, 3000);

			// Back on the field; what the result showed was paid.
			Assert.Equal(13, app.gamPha);
			Assert.Contains("Victory!", seen);
			Assert.Contains("Exp 9   Gold 7   SP", seen);
			Assert.Equal(999999 + 7, Gold(app));
			Assert.Equal(10 - 9, app.scr_hensu[778]);
		}
	}

	[Fact]
	public void A_level_up_is_shown_written_and_the_result_ends() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 0, false);
			app.scr_hensu[778] = 1;
			int hp = (int)GameRun.Call("chr_para_get", app, 0, 8);
			string seen = Play(app, () => 0, () => app.gamPha == 13, 3000);

			Assert.Contains("chr 0   Lv 2   Level up!", seen);
			Assert.Equal(13, app.gamPha);
			Assert.Equal(1, app.scr_hensu[770]);
			Assert.True((int)GameRun.Call("chr_para_get", app, 0, 8) > hp);
			Assert.Equal(0, GameRun.Call("party_lvup_ani_end_chk", app, -1));
		}
	}

	[Fact]
	public void Escaping_says_so_and_leaves_with_nothing_won() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 0, false);
			string seen = Play(app, () => 6, () => app.gamPha == 13, 1000);

			Assert.Contains("The party got away!", seen);
			Assert.DoesNotContain("Exp", seen);
			Assert.Equal(999999, Gold(app));
			Assert.Equal(10, app.scr_hensu[778]);

			// The boss can't be escaped: its escape button is not there, and the repeat button
			// (slot 5), which now holds the escape, says so and gives the command back.
			app = Start(run, 121, true);
			app.scr_hensu[984] = 6;
			seen = Play(app, () => 5, () => false, 300);
			Assert.Contains("There is no escape from this battle!", seen);
			Assert.Equal(34, app.gamPha);
		}
	}

	[Fact]
	public void A_lost_boss_battle_retries_then_returns_to_the_title() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 121, true);
			app.scr_hensu[394] = 1;
			Play(app, () => 3, () => app.gamPha == 39 && app.q_active == 1, 2000);
			Assert.Equal(3, app.keep_bgm_no);	// the boss track
			Assert.Contains("Retry | Return to title", Screen());

			// Retry: a tap moves the cursor, a second one chooses; the battle is built again
			// from its start, the boss at full HP.
			GameRun.Tap(480, 332);
			GameRun.Tap(480, 332);
			Play(app, () => 3, () => app.gamPha == 34, 200);
			Assert.Equal(100, app.btl_chr_hp[app.btl_ply_max]);

			Play(app, () => 3, () => app.gamPha == 39 && app.q_active == 1, 2000);
			GameRun.Tap(480, 394);
			GameRun.Tap(480, 394);
			Play(app, () => 3, () => app.gamPha == 7, 600);
			Assert.Equal(7, app.gamPha);
		}
	}

	// Steps to the party's next command (phase 2 on character 0's turn); gives the highest HP
	// character 0 had on the way.
	static int Turn(gameSystem.GameLib app) {
		int hp = app.btl_chr_hp[0];
		EngineHost.Step();
		for (int f = 0; f < 1500 && !(app.btl_pha == 2 && app.btl_act_que_tbl[0] == 0 && (app.btl_chr_flg[0] & 4) == 0 && !app.btl_start_mov); f++) {
			EngineHost.Step();
			hp = Math.Max(hp, app.btl_chr_hp[0]);
		}
		EngineHost.Run(10);
		return hp;
	}

	[Fact]
	public void Skill_item_and_guard_reach_their_lists_and_steps() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 122, false);
			app.scr_flg[590] = 2;	// two of item 0
			Turn(app);
			GameRun.Tap(22 + 166 * 2, 475);
			Assert.Equal(9, app.btl_pha);	// the skill list: the group row, then its skills
			Select(app);
			app.btl_chr_hp[0] = 30;
			Select(app);
			Assert.Equal(6, app.btl_pha);	// skill 0 heals: the party choice
			Select(app);
			Assert.True(Turn(app) > 30);	// healed
			Assert.Equal(8, app.btl_chr_sp[0]);	// its 2 SP

			GameRun.Tap(22 + 166 * 4, 475);
			Assert.Equal(8, app.btl_pha);	// the item list
			Select(app);
			Assert.Equal(6, app.btl_pha);	// a heal: the party choice
			Select(app);
			Turn(app);
			Assert.Equal(1, app.scr_flg[590]);

			GameRun.Tap(22 + 166 * 3, 475);
			Assert.Equal(5, app.btl_pha);	// guard ends the turn at once
			Assert.Equal(1, app.btl_chr_flg[0] & 1);
		}
	}

	[Fact]
	public void A_scripted_wait_shows_its_event_message_and_the_battle_goes_on() {
		using (GameRun run = new GameRun()) {
			gameSystem.GameLib app = Start(run, 122, true);
			// The script's battle message and, after it, event message 11 (as %c(SLWAIT=99,2,11)%
			// arms it: at the second turn of anyone).
			byte[] msg = System.Text.Encoding.ASCII.GetBytes("\\10\0Fight!\\G0\\11\0Watch out!\\K\\G7");
			for (int i = 0; i < msg.Length; i++) app.scr_data[i] = (sbyte)msg[i];
			app.scr_data[msg.Length] = -1;
			app.scr_data[msg.Length + 1] = -4;
			app.scr_msg_idx = 0;
			GameRun.Call("scr_msg_clr", app);	// as op 16 opens the battle's message
			app.msg_if_jyoken = -1;
			app.scr_idx = msg.Length + 3;	// the script goes on after the battle's message: op 0s
			((int[])typeof(gameSystem).GetField("btl_wait_jyoken_typ", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameRun.Game))[0] = 1;
			app.scr_btl_wait_chr[0] = 99;
			app.scr_btl_wait[0] = 2;
			app.scr_btl_wait_label[0] = 11;
			app.scr_btl_wait_idx = 0;
			Play(app, () => 3, () => app.gamPha == 56, 1500);
			Assert.Equal(56, app.gamPha);
			Assert.Equal(-1, app.scr_btl_wait_label[0]);

			// The select key shows the whole page, and again goes on: \G7 gives the battle back,
			// nobody hurt by it.
			int hp = app.btl_chr_hp[0];
			for (int i = 0; i < 6 && !Screen().Contains("Watch out!"); i++) {
				GameRun.Key(KeyCode.Y, 1, 1);
				GameRun.Key(KeyCode.T, 1, 1);
				EngineHost.Run(3);
			}
			Assert.Contains("Watch out!", Screen());
			Assert.Equal(56, app.gamPha);
			Select(app);
			Assert.Equal(34, app.gamPha);
			Assert.Equal(hp, app.btl_chr_hp[0]);
		}
	}
}
