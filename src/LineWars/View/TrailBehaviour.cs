/*
 * Pooled particle trail: Place attaches it to a trail point and restarts the particles, and Return
 * detaches it and hides it.
 */
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
	public class TrailBehaviour : PooledObject<TrailBehaviour>
	{
		private ParticleSystem _trail;

		public override TrailBehaviour Object => this;

		public override void Init()
		{
			// Init must run before Place, because Place uses this cached child ParticleSystem.
			_trail = GetComponentInChildren<ParticleSystem>();
		}

		public void Return()
		{
			transform.SetParent(null);
			gameObject.SetActive(false);
		}

		public void Place(Transform trailPoint)
		{
			_trail.Stop();
			transform.SetParent(trailPoint);
			transform.localPosition = Vector3.zero;
			_trail.Play();
		}
	}
}
