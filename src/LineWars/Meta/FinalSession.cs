/*
 * BasicSession subclass that hands its messages, deck-forcing flag and card names straight to the
 * base and adds no behaviour of its own.
 */
using LineWars.Model;
using LineWars.View;

namespace LineWars.Meta
{
    public class FinalSession : BasicSession
    {
        public FinalSession(string castleMessage, string battleMessage, bool forceDeck, params string[] cards) : base(castleMessage, battleMessage, forceDeck, cards)
        {
        }

        public override void OnLoadingStarted()
        {
            base.OnLoadingStarted();
        }
    }
}
