using UnityEngine;
public class star3 : MonoBehaviour {
	private ParticleSystem ps;					// ParticleSystemオブジェクト

     // Use this for initialization
    void Start () {								// 初期化
		ps = (ParticleSystem) GetComponent("ParticleSystem");
    }
	
	void Update () 
	{
		// Unlike ParticleAutoDestroy, this leaves the layer alone and raises res_unload_req_flg.
		if (ps != null && !ps.IsAlive())			// ps.time >= 再生中の最大
		{
		    Destroy(gameObject);
			GSYS.res_unload_req_flg = 1;
		}
	}
}
