using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace SwiftSpriteAnimator
{
    /// <summary>
    /// A simple sprite animator
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class SpriteAnimator : MonoBehaviour
    {
        #region Public fields
        
        public bool IgnoreGlobalSettings;

        [SerializeField] private bool _sendEvents;
        
        public bool IsPlaying = true;

        // Event to be raised when the current animation finishes.
        [SerializeField] private AnimatorEvent    _onAnimationFinished;
        #endregion

        #region Public properties

        [SerializeField] private List<SpriteAnimation> _animations    = new List<SpriteAnimation>();
        public                  List<SpriteAnimation> Animations { get { return _animations; } }


        /// <summary>
        /// Hides Component.transform; it stays null until Init runs.
        /// </summary>
        public new Transform transform { get; private set; } // Cached transform

        public int CurrentAnimationHash { get; private set; }

        [SerializeField]
        private SpriteAnimation _currentAnimation;
        /// <summary>
        /// The animation currently being played.
        /// Setting this value restarts the animation.
        /// </summary>
        public SpriteAnimation CurrentAnimation
        {
            get { return _currentAnimation; }
            set
            {
                // Assigning the animation that is already playing does not restart it.
                if (_currentAnimation != value && value != null)
                {
                    _frameIndex = 0;
                    if (value.Frames.Count > 0)
                        _spriteRenderer.sprite = value.Frames[0];

                    if (_reverseAnimationsDict.ContainsKey(value))
                    {
                        CurrentAnimationHash = _reverseAnimationsDict[value];
                    }
                    else
                    {
                        CurrentAnimationHash = GetHash(value.Id);
                    }
                }

                _currentAnimation = value;
                _hasAnimation     = _currentAnimation != null;
                if (_hasAnimation)
                    _frameCount = _currentAnimation.Frames.Count;
                else
                    CurrentAnimationHash = 0;
            }
        }

        /// <summary>
        /// Is sprite flipped on X axis?
        /// </summary>
        private bool _flipped = false;
        public bool Flipped
        {
            get { return _flipped; }
            set
            {
                if (_flipped != value)
                {
                    _spriteRenderer.flipX = value;
                    _flipped              = value;
                }
            }
        }

        [SerializeField, HideInInspector] private int _frameIndex;
        /// <summary>
        /// The currently displayed frame of this animator.
        /// </summary>
        public int Frame
        {
            get { return _frameIndex; }
            set
            {
                // An index past the last frame, or no animation, clears the sprite.
                _spriteRenderer.sprite = _hasAnimation && value < _frameCount ? _currentAnimation.Frames[value] : null;
                _frameIndex            = value;
            }
        }

        #endregion

        #region Private variables

        private Dictionary<int, SpriteAnimation> _animationsDict;
        private Dictionary<SpriteAnimation, int> _reverseAnimationsDict;

        private SpriteRenderer _spriteRenderer;
        
        private int _overallFrame; //frames since the beginning of the animation
        private int _frameCount;   //amount of frames in the current animation
        private bool _hasAnimation; //is there an animation on the animator

        private bool _disabled;

        #endregion

        #region Unity methods

        public void Awake()
        {
           Init();
        }
        
        public void AddListener(UnityAction<SpriteAnimator> action)
        {
            _onAnimationFinished.AddListener(action);
        }

        private void OnValidate()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();

            // The current animation is always kept in the list; nulls are removed afterwards.
            if (!_animations.Contains(_currentAnimation))
            {
                _animations.Add(_currentAnimation);
            }

            _animations.RemoveAll(a => a == null);
        }
        
        #endregion

        #region Functions

        /// <summary>
        /// Each call registers the animator with the manager again, so calling it a second time
        /// makes it update twice per tick.
        /// </summary>
        public void Init()
        {
            OnValidate();
            SpriteAnimatorManager.Instance.Register(this);
            if (_hasAnimation && _currentAnimation.Frames.Count > 0)
                _spriteRenderer.sprite = _currentAnimation.Frames[0];
            
            if (_currentAnimation != null && !_animations.Contains(_currentAnimation))
            {
                _animations.Add(_currentAnimation);
            }
            _animations.RemoveAll(a => a == null);
            _animationsDict        = new Dictionary<int, SpriteAnimation>(_animations.Count);
            _reverseAnimationsDict = new Dictionary<SpriteAnimation, int>(_animations.Count);
            for (int i = 0; i < _animations.Count; i++)
            {
                var animHash = GetHash(_animations[i].Id);
                // Only the first animation with a given Id is kept; later duplicates cannot be
                // played by name.
                if (!_animationsDict.ContainsKey(animHash))
                {
                    _animationsDict.Add(animHash, _animations[i]);
                    _reverseAnimationsDict.Add(_animations[i], animHash);
                }
            }
            _flipped  = _spriteRenderer.flipX;
            transform = base.transform;
            // Reassigning the same value skips the restart but recomputes _hasAnimation and
            // _frameCount.
            CurrentAnimation = _currentAnimation;
        }

        public static int GetHash(string animName)
        {
            // string.GetHashCode is not guaranteed stable between runtimes, so these hashes must
            // never be saved.
            return animName.GetHashCode();
        }

        /// <summary>
        /// Play an animation by its id
        /// </summary>
        public void PlayAnimation(string name)
        {
            int hash = GetHash(name);
            PlayAnimation(hash);
        }

        public void PlayAnimation(SpriteAnimation anim)
        {
            // A finished one-shot animation played again starts over.
            if (anim == _currentAnimation && anim != null && !anim.Loop && _frameIndex >= _frameCount - 1)
                Frame = 0;
            CurrentAnimation = anim;
            IsPlaying = true;
        }

        public void Play()
        {
            Frame = 0;
            _frameIndex = 0;
            IsPlaying = true;
        }

        /// <summary>
        /// Start playing an animation (if it exists). 
        /// If this animator is disabled because it had the "disable on finish" flag enabled, it will be reactivated.
        /// </summary>
        /// <param name="nameHash">Id of the animation to play</param>
        public void PlayAnimation(int nameHash)
        {
            // Unknown ids are ignored without any message.
            if (!_animationsDict.ContainsKey(nameHash)) //so there's no error messages if the animation we're trying to play is not in the animator (yet). This can be very useful if you want to play animations occasionally without adding all of them to an animator.
                return;

            SpriteAnimation anim = _animationsDict[nameHash];
            if (_disabled)
            {
                gameObject.SetActive(true);
                _disabled = false;
            }

            PlayAnimation(anim);
        }

        public void UpdateAnimation()
        {
            //update current animation
            if (_hasAnimation && _overallFrame % _currentAnimation.Rate == 0)
            {
                // For an animation with no frames, _frameCount - 1 is -1, so every step counts as
                // finished.
                if (_frameIndex >= _frameCount - 1)
                {
                    if (_sendEvents)
                    {
                        _onAnimationFinished.Invoke(this);
                    }

                    // Only one end action runs, in this order: loop, fallback, disable, hide; with
                    // none the animation stops on its last frame.
                    if (_currentAnimation.Loop)
                    {
                        Frame = 0;
                    }
                    else if (_currentAnimation.FallbackAnimation != null)
                    {
                        PlayAnimation(_currentAnimation.FallbackAnimation);
                    }
                    else if (_currentAnimation.DisableOnFinish)
                    {
                        _disabled = true;
                        gameObject.SetActive(false);
                        IsPlaying = false;
                    }
                    else if(_currentAnimation.HideOnFinish)
                    {
                        _spriteRenderer.sprite = null;
                        IsPlaying              = false;
                    }
                    else
                    {
                        IsPlaying = false;
                    }

                    _overallFrame++;
                    return;
                }
                else
                {
                    Frame++;
                }
            }

            _overallFrame++;
        }
        #endregion
        
        #region Nested types

        [Serializable]
        public class AnimatorEvent : UnityEvent<SpriteAnimator>
        {}
        #endregion
    }
}
