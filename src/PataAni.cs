/*
 * Plays a flipbook animation by stepping the main texture offset of every material on the listed
 * renderers through a grid of frames. Update turns time elapsed after wait into a frame index,
 * then either holds the last frame or restarts from the first, depending on loop_type.
 */
using UnityEngine;

//equip list              
//name          Argument list            functional
//all_koma			: 全体のコマ数
//yoko_koma		: 横の列のコマ数
//tate_koma		: 縦の列のコマ数

//change_koma	: 何秒で次コマ
//loop_type		: type.0->最後のコマで終了、type.1->時間をリセットして最初のコマ
//ren.Lengh : 子要素の付いた個数ぶん回す
//ren.material.Lengh : 子要素のマテリアル数ぶん回す


[System.Serializable]
public class PataAni : MonoBehaviour{

	public float wait = 0.0f;

	public int all_koma = 1;
	public int yoko_koma = 1;
	public int tate_koma = 1;
	
	public float change_koma = 0.0f;
	public int loop_type = 0;
	
	public Renderer[] ren;
	
	[System.NonSerialized] private int r_len;
	[System.NonSerialized] private float time2 = 0.0f;
	[System.NonSerialized] private int fast_updat_flg = 0;
	
	public virtual void Start(){
	
		fast_updat_flg = 0;
		
		if( !(wait>=0)) wait = 0;
		
	}
	
	public virtual void Update () {
	
		int j;
		int i;
		float elapsed_time;
		int n;
		
		if(fast_updat_flg == 0){
			// The renderer count is read once, on the first Update.
			r_len = ren.Length;
			fast_updat_flg = 1;
		}
		
	
		// Frame index is elapsed seconds divided by seconds per frame, rounded down.
		if (wait <= time2) {
			// 動いた時間
			elapsed_time = time2 - wait;
			// 何コマ目か
			n =  (int)Mathf.Floor(elapsed_time / change_koma);
			//最大コマの値を超えたら
			if(n >= all_koma){
				if(loop_type==0) {
					n = all_koma-1; 
				}
				else {
					// Resetting time2 to wait restarts the timeline at frame 0.
					time2 = wait;
					n = 0;
				}
			}
			//時間で変化させる
			for( i = 0; i < r_len; i++ ){
				for( j = 0; j < ren[i].materials.Length; j++ )
					ren[i].materials[j].mainTextureOffset = new Vector2( ((float)(n%yoko_koma))*(1f/((float)yoko_koma)),  //x
																							 ((float)(n/yoko_koma))*(-1f/((float)tate_koma)) );//y
			}
		}
				//経過時間取る
		time2 += Time.deltaTime;
	
	}
	
	public virtual void Main () {}
}
