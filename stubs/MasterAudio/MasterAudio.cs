// Stand-in for the DarkTonic MasterAudio plug-in: only its namespace, since the project calls none
// of it and there is no sound here.
namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
    }
}
