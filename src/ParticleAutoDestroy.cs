/*
 * Keeps a particle object on the shared end-camera layer and destroys it once its particle system
 * has finished.
 */
using UnityEngine;
public class ParticleAutoDestroy : MonoBehaviour {
	private ParticleSystem ps;					// ParticleSystemオブジェクト

     // Use this for initialization
    void Start () {								// 初期化
		ps = (ParticleSystem) GetComponent("ParticleSystem");
    }

    void Update () 
	{
	    // This is checked every frame, so a later change to end_cam_layer is still applied.
	    if (gameObject.layer != Glb.Wk.game_system.end_cam_layer) 
		{
		    gameObject.layer = Glb.Wk.game_system.end_cam_layer;
		}
		
		if (ps != null && !ps.IsAlive())			// ps.time >= 再生中の最大
		{
		    Destroy(gameObject);
		}
	}
}
