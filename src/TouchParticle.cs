using UnityEngine;

// The spark left where the screen is touched (while sys_save[KEY_DIR_SC_UP] is on). It is
// Glb.Wk.touch_particle; each make_particle puts a copy of the effect "efe/touch" at the touch and
// plays it, and ParticleAutoDestroy moves the copy to the top layer and removes it when done.
public class TouchParticle : MonoBehaviour {
	private GameObject particle;

	void Awake () {
		particle = Resources.Load("efe/touch") as GameObject;
		Glb.Wk.touch_particle = this;
	}

	// x, y: the touch as key_newx and key_newy give it, pixels of the game screen with y growing
	// downward, which are the world units of the 2D layer cameras.
	public void make_particle(int x, int y) {
		GameObject obj = (GameObject)Instantiate(particle, new Vector3(x, y, 0f), particle.transform.rotation);
		obj.AddComponent<ParticleAutoDestroy>();
		ParticleSystem[] ps = obj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < ps.Length; i++) {
			ps[i].Play();
		}
	}
}
