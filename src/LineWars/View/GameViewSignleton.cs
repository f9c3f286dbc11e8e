/*
 * Publishes the view as a static Instance when Init runs; Instance is null before that.
 */
namespace LineWars.View
{
	public class GameViewSignleton<T>: GameView where T: GameView
	{
		public static T Instance { get; private set; }
		
		protected override void OnInit()
		{
			Instance = GetComponent<T>();
		}
	}
}
