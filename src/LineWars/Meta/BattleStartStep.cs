/*
 * Step that pauses the simulation when it begins and, once its message is dismissed, resumes it,
 * marks itself done and runs the optional follow-up action. A null message skips the message and
 * takes that resume-and-run path at once.
 */
using LineWars.View;
using System;

namespace LineWars.Meta
{
    public class BattleStartStep : TutorialStep
    {
        private readonly string _message;
        private readonly Action _afterMessageAction;
        private readonly float _delay;

        /// <summary>
        /// Set only on the resume path, either in the message callback or at once when there is no
        /// message; IsCompleted just reports it.
        /// </summary>
        private bool _done;

        public BattleStartStep(TutorialSession session, string message, Action afterMessageAction = null, float delay = 0.5f) : base(session)
        {
            _message = message;
            _afterMessageAction = afterMessageAction;
            _delay = delay;
        }

        public override void OnStepStart()
        {
            Game.Current.PauseSimulation();
            if (_message != null)
            {
                TutorialMessage tutMsg = new TutorialMessage(_message, _delay, () => { Game.Current.ResumeSimulation(); _done = true; _afterMessageAction?.Invoke(); });
                Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
            }
            else
            {
                _done = true;
                Game.Current.ResumeSimulation();
                _afterMessageAction?.Invoke();
            }
        }

        public override bool IsCompleted()
        {
            return _done;
        }
    }
}
