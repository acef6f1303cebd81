using UnityEngine;

// Places the battle effects. efe_particle_set copies an effect from Resources and hands it to this
// behaviour of the scene object "Particle2"; star2 on the effect then holds it for its delay.
public class ParticleScript2 : MonoBehaviour {
	// child: the copied effect. x, y, z: its place; sx, sy, sz: its size; rot_y: its turn about y in
	// degrees; z_vec: 1, or -1 to mirror it along z. wait: its delay in seconds. tag, tag2: where its
	// moving parts (Move) start and end. par_name: a name to find it by (GameObject.Find), or empty.
	// se_vol: the sound effect volume, 0 to 1. ren: one of the repeated effects of a random-target
	// skill, which stay silent.
	public void make_particle2(GameObject child, float x, float y, float z, float sx, float sy, float sz, float rot_y, float z_vec, float wait, Vector3 tag, Vector3 tag2, string par_name, float se_vol, bool ren) {
		int i;
		if (par_name != string.Empty) {
			child.name = par_name;
		}
		child.transform.position = new Vector3(x, y, z);
		child.transform.rotation = Quaternion.Euler(0f, rot_y, 0f);
		child.transform.localScale = new Vector3(sx, sy, sz * z_vec);
		// Parts with bothTagflg fly from tag to tag2; parts with worldFlg leave the effect, so the
		// place Move gives them is a world place.
		Move[] mov = child.GetComponentsInChildren<Move>();
		for (i = 0; i < mov.Length; i++) {
			if (mov[i].bothTagflg != 0) {
				mov[i].trigger = tag;
				mov[i].target = tag2;
			}
			if (mov[i].worldFlg != 0) {
				mov[i].transform.parent = null;
			}
		}
		// SeWait plays the sounds once its pro_wait leaves 99: after the effect's delay.
		if (!ren) {
			SeWait[] se = child.GetComponentsInChildren<SeWait>();
			for (i = 0; i < se.Length; i++) {
				se[i].pro_wait = wait;
			}
		}
		AudioSource[] snd = child.GetComponentsInChildren<AudioSource>();
		for (i = 0; i < snd.Length; i++) {
			snd[i].volume = se_vol;
		}
		ParticleSystem[] ps = child.GetComponentsInChildren<ParticleSystem>();
		for (i = 0; i < ps.Length; i++) {
			ps[i].Play();
		}
	}
}
