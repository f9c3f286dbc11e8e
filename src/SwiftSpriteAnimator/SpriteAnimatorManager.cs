using System.Collections.Generic;
using UnityEngine;

namespace SwiftSpriteAnimator
{
	/// <summary>
	/// Manages all sprite animators and gives you a few options to play with them.
	/// </summary>
	public class SpriteAnimatorManager : MonoBehaviour
	{
		#region Private fields

		private static SpriteAnimatorManager     _instance;
		/// <summary>
		/// Static and never cleared; animators stay listed after they are destroyed.
		/// </summary>
		private static readonly  List<SpriteAnimator> _animators = new List<SpriteAnimator>(100);

		#endregion
		
		#region Public fields / properties
		
		/// <summary>
		/// Animation speed. 
		/// </summary>
		public static   float Speed     = 1.0f;
		public static bool IsPlaying = true;
		
		/// <summary>
		/// The manager instance; created if there's none in the scene.
		/// </summary>
		public static SpriteAnimatorManager Instance
		{
			get
			{
				// Instantiate the manager if there's none in the scene
				if (_instance == null)
				{
					_instance = FindObjectOfType<SpriteAnimatorManager>();
					if (_instance == null)
					{
						_instance = new GameObject("SpriteAnimatorManager").AddComponent<SpriteAnimatorManager>();
					}
					if (Application.isPlaying)
						DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}
		#endregion

		#region Animation methods

		public void Register(SpriteAnimator anim)
		{
			_animators.Add(anim);
		}

		#endregion
		
		#region Unity methods

		void Awake()
		{
			// Steps are counted from the time the manager starts, not from the game's start.
			_stepTime = Time.time;
		}

		void Update()
		{
			// Time between each global update step.
			float ts = (1.0f / 30.0f) / Speed;

			// Catch up with the game time.
			while (Time.time - _stepTime >= ts)
			{
				// The count is taken once, so animators registered during this pass wait for the
				// next tick.
				for (int i = 0, count = _animators.Count; i < count; i++)
				{
					var animator = _animators[i];
					if (!animator.IsPlaying)
						continue;
					// The global pause flag does not stop animators that ignore global settings.
					if (!animator.IgnoreGlobalSettings && !IsPlaying)
						continue;

					animator.UpdateAnimation();
				}
				
				// Increment step time by fixed amount.
				_stepTime += ts;
			}
		}
		#endregion
		
		#region Private fields
		private float _stepTime;
        #endregion
    }
}
