/*
 * Moves the object in a straight line from trigger to target after a delay, and spins it by fixed
 * angles every frame. Start can swap the two endpoints and places the object at the start point.
 * Update then interpolates using its own accumulated clock.
 */
using UnityEngine;

//equip list                                              
//name          Argument list               functional  
//wait       移動開始までの待ち時間
//moveTime    移動にかかる時間
//xRot        x軸の回転量（毎フレーム）
//yRot        
//zRot

[System.Serializable]
public class Move : MonoBehaviour {

	[System.NonSerialized] private int fast_updat_flg = 0;

	public float wait = 0.0f;
	public float moveTime = 2.0f;	
	private float time2 = 0.0f;

	public float xRot = 0.0f;
	public float yRot = 0.0f;
	public float zRot = 0.0f; 

	public int drainFlg = 0;
	public int worldFlg = 0;
	public int bothTagflg = 0;

	public Vector3 trigger = new Vector3(0,0,0);
	public Vector3 target  = new Vector3(0,0,0);
	
	public virtual void Start () {
		
		fast_updat_flg = 0;
		
		if((fast_updat_flg) == 0){
			// With drainFlg set, the path runs backwards, from the original target to trigger.
			if ( drainFlg != 0) {
				Vector3 w = new Vector3();	
				w = target;
				target = trigger;
				trigger = w;
			}
			transform.position = trigger;	
			fast_updat_flg = 1;
		}
		
		// The negated test also resets NaN, not only negative values.
		if( !(wait>=0)) wait = 0;

	}
	
	public virtual void Update () {

		//移動時間が０じゃなかったら
		if(moveTime != 0) {
			Vector3 p = new Vector3( );
			//経過時間
			time2 += Time.deltaTime;
			if (wait <= time2) {
				// Example: wait 1, moveTime 2 and time2 2 give t 0.5, halfway; clamping then holds
				// the object at target.
				float t = ((time2-wait) / moveTime);	
				//下の式の時間のパラメータを時間で動いた割合で止める
				if(t>1) t = 1.0f;
				p = Vector3.Lerp(trigger, target, t);
			//値の更新
			transform.localPosition = p;	
			}
		}
		
		// Angles are applied per frame, so spin speed follows frame rate.
		transform.Rotate( xRot,yRot,zRot);
	
	}

	public virtual void Main () {}
}
