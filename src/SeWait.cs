/*
 * Schedules delayed playback of each audio source on this object and its children, with 99 in
 * pro_wait acting as an idle marker. When pro_wait holds another value, Start or Update plays each
 * source found once, then restores 99.
 */
using UnityEngine;

[System.Serializable]
public class SeWait : MonoBehaviour{

	public float[] wait;
	public float pro_wait = 99.0f;
	
		public virtual void Start () {
			if( pro_wait != 99){
				Component[] c = gameObject.GetComponentsInChildren(typeof(Transform));
				AudioSource a = null;
				int len = 0;
				int j = 0;
				int fre = 0;
				int i;
				
				len = c.Length;
				
				for(i = 0; i < len; i++) {
					a = (AudioSource)c[i].gameObject.GetComponent(typeof(AudioSource));
					if( a != null) {
						fre = a.clip.frequency;
						// Delay is seconds times clip frequency: 44100 Hz, wait 0.5 and pro_wait 1
						// give 66150.
						a.Play((ulong)(fre * wait[j] + fre * pro_wait));
						// wait entries pair with audio sources in child-search order.
						j = j + 1;
					}
						
				}
				pro_wait = 99;
			}
		}

		public virtual void Update () {
			if( pro_wait != 99){
				Component[] c = gameObject.GetComponentsInChildren(typeof(Transform));
				AudioSource a = null;
				int len = 0;
				int j = 0;
				int fre = 0;
				int i;
				
				len = c.Length;
				
				for(i = 0; i < len; i++) {
					a = (AudioSource)c[i].gameObject.GetComponent(typeof(AudioSource));
					if( a != null) {
						fre = a.clip.frequency;
						a.Play((ulong)(fre * wait[j] + fre * pro_wait));
						j = j + 1;
					}
						
				}
				pro_wait = 99;
			}
		}
	
	public virtual void Main () {}
}
