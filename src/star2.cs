/*
 * Controls a spawned particle effect. It reads the request parameters from the shared game_system
 * when it is created and applies their speed and size to every child particle system. It can hold
 * playback for a delay, and it forwards child "shake" and "flush" systems to the camera shake and
 * flash slots once they start. If a child material matches a name list, the acting object is moved
 * to layer 20 while the effect runs and is restored afterwards. game_system.chr_del_flg counts how
 * many such effects are active.
 */
using UnityEngine;
using System.Threading;
public class star2 : MonoBehaviour 
{
	private ParticleSystem ps;					// ParticleSystemオブジェクト
	private ParticleSystem ps2;					// ParticleSystemオブジェクト
	/// <summary>
	/// Holds up to three "flush" children; flush_dat_set_flg[i] marks slot i as filled and not yet
	/// forwarded.
	/// </summary>
	private ParticleSystem[] psf = new ParticleSystem[3];			// ParticleSystemオブジェクト
	private int pr_id;
	private bool shake_dat_set_flg;
	private bool[] flush_dat_set_flg = new bool[3];
	private float now_time;
	private float d_time;
	private float e_delay;
	/// <summary>
	/// Counts consecutive LateUpdate frames in which ps.time did not change; at 75 the effect is
	/// treated as finished.
	/// </summary>
	private byte non_mov_time_cnt;
	/// <summary>
	/// chr_del_flg_set means this effect has already added itself to game_system.chr_del_flg.
	/// </summary>
	private bool chr_del_flg_set;
	private bool chr_del_flg_chk;
	private bool stop_flg2;
	/// <summary>
	/// The acting object captured at spawn; its layer and render queue are switched while the
	/// effect is active.
	/// </summary>
	private GameObject kp_act_obj;
	
	// Use this for initialization
	void Awake() 
	{
		// The values are read here, so the request that was current at spawn is what is captured.
		pr_id = Glb.Wk.game_system.req_efe_idx;
		e_delay = Glb.Wk.game_system.req_efe_delay;
		
		chr_del_flg_set = false;
		chr_del_flg_chk = false;
		kp_act_obj = Glb.Wk.game_system.now_act_ply_obj;
	}
	
	// Use this for initialization
	void Start () 
	{
		int i; int j;
		// Material names whose presence sets chr_del_flg_chk.
		string[] eff_err_str = new string[]{"efe_28 (Instance)","efe_29 (Instance)","efe_35 (Instance)","efe_36 (Instance)","efe_37 (Instance)","efe_38 (Instance)","efe_38_2 (Instance)","efe_38_3 (Instance)","efe_39 (Instance)","efe_40 (Instance)","efe_50 (Instance)","efe_51 (Instance)","efe_52 (Instance)","sol_1 (Instance)","cha03_a (Instance)"};
		
		ps = (ParticleSystem) GetComponent("ParticleSystem");
		ps.playbackSpeed = Glb.Wk.game_system.req_efe_speed;

		stop_flg2 = false;
		shake_dat_set_flg = false;
		flush_dat_set_flg[0] = flush_dat_set_flg[1] = flush_dat_set_flg[2] = false;
		
        Renderer[] MatObj1;
		MatObj1 = this.gameObject.GetComponentsInChildren<Renderer>();
		int cnt1 = MatObj1.Length;
      	// Scans every material on this object and its children; any name match sets
      	// chr_del_flg_chk.
      	for(int j2=0;j2<cnt1;j2++)
		{
		    for (i = 0; i < MatObj1[j2].materials.Length; i++ )
			{
  				int str_cnt = eff_err_str.Length;
				for(int j3=0;j3<str_cnt;j3++)
				{
					if (eff_err_str[j3] == MatObj1[j2].materials[i].name)
					{
						chr_del_flg_chk = true;
					}
				}
		    }
		}
		
		// GetComponentsInChildren also returns this object's own Transform, so the root system is
		// rescaled too.
		Transform[] obj = this.gameObject.GetComponentsInChildren<Transform>();
		int cnt = obj.Length;
      	for(int j1=0;j1<cnt;j1++)
		{
			if(string.Compare(obj[j1].gameObject.name,"shake") == 0)
			{
				ps2 = (ParticleSystem) obj[j1].gameObject.GetComponent("ParticleSystem");
				shake_dat_set_flg = true;
			}
			else if(string.Compare(obj[j1].gameObject.name,"flush") == 0)
			{
				// Each "flush" child takes the first free slot of three; any further ones are
				// ignored.
				for (j = 0; j < 3; j++ )
				{
					if(!flush_dat_set_flg[j])
					{
						psf[j] = (ParticleSystem) obj[j1].gameObject.GetComponent("ParticleSystem");
						flush_dat_set_flg[j] = true;
						break;
					}
				}
			}
			else
			{
				// The material scan is repeated from other children only while no match has been
				// found yet.
				if (!chr_del_flg_chk)
				{
			        MatObj1 = obj[j1].gameObject.GetComponentsInChildren<Renderer>();
					cnt1 = MatObj1.Length;
			      	for(int j2=0;j2<cnt1;j2++)
					{
					    for (i = 0; i < MatObj1[j2].materials.Length; i++ )
						{
		  					int str_cnt = eff_err_str.Length;
							for(int j3=0;j3<str_cnt;j3++)
							{
								if (eff_err_str[j3] == MatObj1[j2].materials[i].name)
								{
									chr_del_flg_chk = true;
								}
							}
					    }
					}
				}
			}
			
			ParticleSystem parti_system = (ParticleSystem) obj[j1].gameObject.GetComponent("ParticleSystem");
			parti_system.playbackSpeed = Glb.Wk.game_system.req_efe_speed;
			// The size is multiplied, so startSize 2 with req_efe_size 1.5 becomes 3.
			parti_system.startSize *= Glb.Wk.game_system.req_efe_size;
			
			// With a delay, every system is paused here and restarted in LateUpdate once d_time
			// reaches e_delay.
			if(e_delay != 0f)
			{
				parti_system.Pause();
			}
		}
		
		if(e_delay != 0f)
		{
			ps.Pause();
		}

		now_time = d_time = 0f;
		non_mov_time_cnt = 0;
	}

	void LateUpdate () 
	{
		int i;
		for (i = 0; i < 3; i++ )
		{
			// A flush slot is forwarded once its system has moved past time zero, then cleared so
			// it fires only once.
			if(flush_dat_set_flg[i] && psf[i].time != 0f)
			{
				Glb.Wk.game_system.cam_flush_col[i] = psf[i].startColor;
				// startSize is truncated to a byte with a minimum of 1, so 0.4 becomes 0 and is
				// raised to 1.
				Glb.Wk.game_system.cam_flush_num[i] = (byte)psf[i].startSize;
				if (Glb.Wk.game_system.cam_flush_num[i] <= 0)
				{
					Glb.Wk.game_system.cam_flush_num[i] = 1;
				}
				Glb.Wk.game_system.cam_flush_tim[i] = 0;
				Glb.Wk.game_system.cam_flush_flg[i] = true;
				flush_dat_set_flg[i] = false;
			}
		}
		
		if(shake_dat_set_flg && ps2.time != 0f)
		{
			Glb.Wk.game_system.cam_shake_set_id = pr_id;
			Glb.Wk.game_system.cam_shake_flg = true;
			Glb.Wk.game_system.cam_shake_time = 0;
			shake_dat_set_flg = false;
		}
		
		// The camera shake is cleared only if this effect still owns it, matched by pr_id.
		if(ps2 != null && !ps2.IsAlive())			// ps.time >= 再生中の最大
		{
			if(Glb.Wk.game_system.cam_shake_set_id == pr_id)
			{
				Glb.Wk.game_system.cam_shake_set_id = -1;
				Glb.Wk.game_system.cam_shake_flg = false;
				Glb.Wk.game_system.cam_shake_time = 0;
			}
		}
		
		// Registration waits until the delay is over, unless another effect has already
		// registered.
		if((e_delay == 0f) || (Glb.Wk.game_system.chr_del_flg != 0))
		{
			if(chr_del_flg_chk && !chr_del_flg_set)
			{
				// Only the first registering effect switches the acting object; later ones just
				// increment the count.
				if(Glb.Wk.game_system.chr_del_flg == 0 && kp_act_obj != null)
				{
					kp_act_obj.layer = 20;		// EndCam
					
			        Transform[] obj = kp_act_obj.GetComponentsInChildren<Transform>();
					int cnt = obj.Length;
			      	for(i=0;i<cnt;i++)
					{
						obj[i].gameObject.layer = 20;	// EndCam
					}
					
			        Renderer[] MatObj1;
			        MatObj1 = kp_act_obj.GetComponentsInChildren<Renderer>();
					int cnt1 = MatObj1.Length;
			      	for(i=0;i<cnt1;i++)
					{
					    for (int j = 0; j < MatObj1[i].materials.Length; j++ )
						{
					        MatObj1[i].materials[j].renderQueue = 200;
					    }
					}
				}
				
				Glb.Wk.game_system.chr_del_flg++;
				chr_del_flg_set = true;
			}
		}
		
		if(e_delay != 0f)
		{
			// d_time is added after this check, so with e_delay 0.1 and 0.016 s frames, playback
			// starts on the eighth frame.
			if(d_time >= e_delay)
			{
				ParticleSystem parti_system;
		        Transform[] obj = this.gameObject.GetComponentsInChildren<Transform>();
				int cnt = obj.Length;
				for(i=0;i<cnt;i++)
				{
					parti_system = (ParticleSystem) obj[i].gameObject.GetComponent("ParticleSystem");
					parti_system.Play();
				}
				
                // Clearing e_delay sends later frames to the finish-detection branch.
                e_delay = d_time = 0f;
                ps.Play();
				
			}
			
			d_time += Time.deltaTime;
		}
		else
		{
			if(now_time != ps.time)
			{
				now_time = ps.time;
				non_mov_time_cnt = 0;
			}
			else
			{
				non_mov_time_cnt++;
			}
			
			// On the first frame the main system stops playing or stalls, the count is released
			// and the frame ends.
			if(ps != null && (!ps.isPlaying || non_mov_time_cnt >= 75))			// ps.time >= 再生中の最大
			{
				if(stop_flg2 == false)
				{
					if(chr_del_flg_chk)
					{
						if(Glb.Wk.game_system.chr_del_flg > 0)
						{
							Glb.Wk.game_system.chr_del_flg--;
							// The last effect to release restores the acting object's camera layer
							// and gives it a fresh render queue from g3d_req_cnt, which is then
							// incremented.
							if(Glb.Wk.game_system.chr_del_flg == 0 && kp_act_obj != null)
							{
								kp_act_obj.layer = Glb.Wk.game_system.cam_layer;
						        Transform[] obj = kp_act_obj.GetComponentsInChildren<Transform>();
								int cnt = obj.Length;
						      	for(i=0;i<cnt;i++)
								{
									obj[i].gameObject.layer = Glb.Wk.game_system.cam_layer;
								}
								
						        Renderer[] MatObj1;
						        MatObj1 = kp_act_obj.GetComponentsInChildren<Renderer>();
								int cnt1 = MatObj1.Length;
						      	for(i=0;i<cnt1;i++)
								{
								    for (int j = 0; j < MatObj1[i].materials.Length; j++ )
									{
								        MatObj1[i].materials[j].renderQueue = Glb.Wk.game_system.g3d_req_cnt;
								    }
								}
								
								Glb.Wk.game_system.g3d_req_cnt++;
								kp_act_obj = null;
								
								Glb.Wk.game_system.gameLibWork.not_flip_cnt = 3;
								Thread.Sleep(10);
							}
							chr_del_flg_chk = false;
						}
					}
					
					stop_flg2 = true;
					return;
				}
			}
			
			// On a later frame, when no particles remain or the stall limit holds, shake ownership
			// is cleared, req_efe_idx is decremented, the object is destroyed and a resource
			// unload is requested.
			if(ps != null && (!ps.IsAlive() || non_mov_time_cnt >= 75))			// ps.time >= 再生中の最大
			{
				if(Glb.Wk.game_system.cam_shake_set_id == pr_id)
				{
					Glb.Wk.game_system.cam_shake_set_id = -1;
					Glb.Wk.game_system.cam_shake_flg = false;
					Glb.Wk.game_system.cam_shake_time = 0;
				}
				
				Glb.Wk.game_system.req_efe_idx--;
				Destroy(gameObject);
				GSYS.res_unload_req_flg = 1;
			}
		}
	}
	
	
	void Update () 
	{
	}
}
