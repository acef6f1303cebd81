using System.Reflection;
using UnityEngine;
using Xunit;

// Slb.SndDrv through the game's calls: the title's music (bgm_req 0, "snd/bgm00") on the music
// channel, the confirm sound of New Game (snd_req_sub 22 on channel 1, "snd/se022"), and the stops.
[Collection("engine")]
public class SoundTests {

	[Fact]
	public void Title_music_and_confirm_sound_play_on_their_channels_and_stop() {
		using (GameRun run = new GameRun()) {
			run.Run();
			gameSystem.GameLib app = GameRun.Game.gameLibWork;
			Assert.Equal(57, app.gamPha);
			AudioSource[] ch = (AudioSource[])typeof(Slb.SndDrv).GetField("src", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.True(ch[0].isPlaying && ch[0].loop);
			Assert.Equal("bgm00", ch[0].clip.name);
			Assert.True(ch[1].isPlaying && !ch[1].loop);
			Assert.Equal("se022", ch[1].clip.name);

			GameRun.Call("snd_stop", app, 1);
			Assert.False(ch[1].isPlaying);
			Assert.True(ch[0].isPlaying);

			// Stopped music starts again at the phase's next request, unless sound is off.
			GameRun.Call("bgm_stop", app);
			EngineHost.Run(2);
			Assert.True(ch[0].isPlaying);
			app.sys_save[gameSystem.KEY_DIR_8] = 1;
			GameRun.Call("bgm_stop", app);
			EngineHost.Run(2);
			Assert.False(ch[0].isPlaying);
		}
	}
}
