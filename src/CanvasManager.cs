/// <summary>
/// Holds two assignable Canvas references, one named for gameplay and one for windows, on a
/// Singleton subclass.
/// </summary>
public class CanvasManager : Singleton<CanvasManager>
{
    public UnityEngine.Canvas GamePlayCanvas;
    public UnityEngine.Canvas WindowsCanvas;
}
