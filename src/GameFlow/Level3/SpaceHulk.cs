/*
 * Moves a decorative object straight along Y at distance / time units per second, by default -2000
 * / 20 = -100. A coroutine fades its renderers in over the first tenth of time, keeps them opaque
 * until nine tenths, fades them out over the last tenth and then destroys the object. For example,
 * at ratio 0.05 the alpha is 0.5.
 */
using UnityEngine;
using System.Collections;

namespace GameFlow.Level3
{
	public class SpaceHulk : MonoBehaviour
	{
		[SerializeField]
		private float distance = -2000;
		[SerializeField]
		private float time = 20;
		private float DistancePerSecond
		{
			get
			{
				return distance / time;
			}
		}

		void Start()
		{
			StartCoroutine(Displacement());
		}

		void Update()
		{
			transform.position += new Vector3(0, DistancePerSecond * Time.deltaTime, 0);
		}

		IEnumerator Displacement()
		{
			SetAlpha(0);
			float runTime = 0;
			float ratio = 0;
			while (ratio < 0.1f)
			{
				SetAlpha(ratio * 10);
				yield return null;
				runTime += Time.deltaTime;
				ratio = runTime / time;
			}
			SetAlpha(1);
			while (ratio < 0.9f)
			{
				yield return null;
				runTime += Time.deltaTime;
				ratio = runTime / time;
			}
			while (ratio < 1)
			{
				SetAlpha((1 - ratio) * 10);
				yield return null;
				runTime += Time.deltaTime;
				ratio = runTime / time;
			}
			SetAlpha(0);
			Destroy(gameObject);
		}

		private void SetAlpha(float alpha)
		{
			foreach (var rend in GetComponentsInChildren<Renderer>())
			{
				// Only materials with a _Color property are touched. Reading material gives each
				// renderer its own material instance.
				if (rend.material.HasProperty("_Color"))
				{
					var color = rend.material.color;
					color.a = alpha;
					rend.material.color = color;
				}
			}
		}
	}
}
