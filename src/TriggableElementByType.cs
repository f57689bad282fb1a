/*
 * A triggable element whose full one-time reaction needs the matching Damage_Type. Hits of any
 * other type only replay the highlight, camera shake and hit particles. SetTrigged sets hitBefore
 * directly, which makes base.Hit skip its reaction and starts the screen timing in Update.
 */
using static CombatSystem;
using UnityEngine;

public class TriggableElementByType : TriggableElement {
	public Damage_Type typeToActivate;

	public void SetTrigged() {
		hitBefore = true;
	}
	
	public override void Hit(Vector3 position, int damage, Hit_Strength strength, Damage_Type type){
		// While a highlight is running, every hit is ignored whatever its type.
		if (!highlighting && type == typeToActivate) {
			base.Hit(position, damage, strength, type);
		}else if (!highlighting){
			originalPosition = transformToScale.localPosition;
			originalScale = transformToScale.localScale;
			highlighting = true;
			// The timer is reset so the squash and flash start again from zero.
			highlightTimer = 0;
			Level_Controller.ShakeCam(shake, transform.position);
			if (particles) {
				GameObject particlesObject = (GameObject)GameObject.Instantiate(particles);
				particlesObject.SetActive(true);
				if (!fixedParticles) {
					particlesObject.transform.position = transform.position + (position - transform.position) / 2;
				} else {
					particlesObject.transform.position = transform.position;
					particlesObject.transform.rotation = transform.rotation;
				}
				ParticleSystem particles2 = particlesObject.GetComponent<ParticleSystem>();
				particles2.Simulate(0.0005f, true);
				particles2.Play();
			}
		}
	}
}
