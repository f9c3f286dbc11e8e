/*
 * Plays back a SimulationRecord with play, pause, speed and a time slider. SetUp sets the slider
 * range to the record's frames, reapplies the current speed and starts playing. While playing,
 * Update moves the slider to the simulation frame without counting it as a drag. Dragging forward
 * steps the simulation through the record to the slider frame. Releasing the mouse more than 5
 * frames behind the current frame restarts the game and replays up to that frame.
 */
using System;
using LineWars.Model;
using LineWars.View;
using SwiftSpriteAnimator;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    public class RecordPlayerWindow : Window
    {
        [SerializeField]
        private Button _playButton;
        [SerializeField]
        private Button _pauseButton;
        [SerializeField]
        private Button _speedUpButton;
        [SerializeField]
        private Button _speedDownButton;

        [SerializeField]
        private TextMeshProUGUI _speedText;
        [SerializeField]
        private GameObject _sliderHandle;
        [SerializeField]
        private Slider _timeSlider;

        private SimulationRecord _record;
        private bool _isPlaying;
        /// <summary>
        /// Set by BeginDragSlider and by any slider change not made through MoveSliderTo; while
        /// true, Update seeks instead of following playback.
        /// </summary>
        private bool _isDraggingSlider;
        /// <summary>
        /// Kept across SetUp calls, so a reopened player keeps the last chosen speed.
        /// </summary>
        private float _currentSpeed = 1;
        private float _maxSpeed = 10;
        private float _minSpeed = 0.25f;

        protected override Type GetWindowType()
        {
            return typeof(RecordPlayerWindow);
        }

        /// <summary>
        /// Listener for slider value changes; the value itself is read from the slider in Update.
        /// </summary>
        public void DragSlider(float value)
        {
            _isDraggingSlider = true;
        }

        public void SetUp(SimulationRecord record)
        {
            _isPlaying = false;
            _record = record;

            _timeSlider.minValue = 0;
            _timeSlider.maxValue = record.FinalFrame;
            _timeSlider.wholeNumbers = true;

            MoveSliderTo(0);
            SetSpeed(_currentSpeed);
            _isDraggingSlider = false;
            // _isPlaying was set false above, so this toggle always starts playback.
            TogglePlay();
        }

        /// <summary>
        /// Restores normal sprite animation speed and playing state, which SetSpeed and TogglePlay
        /// change globally.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            SpriteAnimatorManager.Speed = 1;
            SpriteAnimatorManager.IsPlaying = true;
        }

        private void Update()
        {
            if (_isDraggingSlider)
            {
                // Seeking forward steps the simulation one update at a time from the record until
                // its frame reaches the slider value, then snaps all units to their target
                // positions.
                if(Game.Current.Simulation.Frame < _timeSlider.value)
                {
                    while (Game.Current.Simulation.Frame < _timeSlider.value)
                    {
                        Game.Current.Simulation.Update(_record);
                    }

                    GameViewSignleton<BattleView>.Instance.SnapAllUnitsToTargetPositions();
                }


                if(Input.GetMouseButtonUp(0))
                {
                    // Update only steps forward, so a backward seek restarts the game and replays
                    // to the target; gaps of 5 frames or fewer are ignored. Example: at frame 300
                    // a slider at 200 restarts and replays 200 frames, while a slider at 296
                    // leaves playback at 300.
                    if(Game.Current.Simulation.Frame - _timeSlider.value > 5)
                    {
                        var targetValue = (int)_timeSlider.value;
                        Game.Current.Restart();
                        Show();

                        while (Game.Current.Simulation.Frame < targetValue)
                        {
                            Game.Current.Simulation.Update(_record);
                        }

                        GameViewSignleton<BattleView>.Instance.SnapAllUnitsToTargetPositions();

                        MoveSliderTo(targetValue);
                    }

                    _isDraggingSlider = false;
                }
            }
            else if(_isPlaying && Game.Current != null)
            {
                MoveSliderTo(Game.Current.Simulation.Frame);
            }

        }

        /// <summary>
        /// Detaching the listener while setting the value keeps playback-driven moves from setting
        /// _isDraggingSlider.
        /// </summary>
        private void MoveSliderTo(int frame)
        {
            _timeSlider.onValueChanged.RemoveListener(DragSlider);
            _timeSlider.value = frame;
            _timeSlider.onValueChanged.AddListener(DragSlider);
        }

        /// <summary>
        /// The stored speed, label and button states use the value clamped to 0.25 through 10.
        /// </summary>
        private void SetSpeed(float speed)
        {
            _currentSpeed = Mathf.Clamp(speed, _minSpeed, _maxSpeed);
            _speedText.text = _currentSpeed.ToString("0.00");
            _speedUpButton.interactable = _currentSpeed < _maxSpeed;
            _speedDownButton.interactable = _currentSpeed > _minSpeed;
            Game.Current.SimulationSpeed = speed;
            SpriteAnimatorManager.Speed = speed;
        }

        public void Stop()
        {
            Game.Current.Restart();
        }

        public void BeginDragSlider()
        {
            _isDraggingSlider = true;
        }

        public void EndDragSlider()
        {
            _isDraggingSlider = false;
        }

        /// <summary>
        /// Pauses or resumes both the simulation and the global sprite animator, and shows
        /// whichever of the play and pause buttons fits the new state.
        /// </summary>
        public void TogglePlay()
        {
            _isPlaying = !_isPlaying;
            _playButton.gameObject.SetActive(!_isPlaying);
            _pauseButton.gameObject.SetActive(_isPlaying);
            if (!_isPlaying)
            {
                Game.Current.PauseSimulation();
            }
            else
            {
                Game.Current.ResumeSimulation();
            }

            SpriteAnimatorManager.IsPlaying = _isPlaying;
        }

        /// <summary>
        /// Steps by 1 at or above 1 and by 0.25 below it: 1 becomes 2, 0.5 becomes 0.75.
        /// </summary>
        public void SpeedUp()
        {
            SetSpeed(_currentSpeed >= 1 ? _currentSpeed + 1 : _currentSpeed + 0.25f);
        }

        /// <summary>
        /// Steps by 1 above 1 and by 0.25 at or below it: 2 becomes 1, 1 becomes 0.75.
        /// </summary>
        public void SpeedDown()
        {
            SetSpeed(_currentSpeed > 1 ? _currentSpeed - 1 : _currentSpeed - 0.25f);
        }
    }
}
