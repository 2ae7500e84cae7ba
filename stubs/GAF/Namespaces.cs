// Stand-in for the GAF player: its interface namespace and the extension namespaces that the game's files name.
namespace GAFInternal.Core
{
    public interface IGAFMovieClip
    {
        bool isPlaying();
        void play();
        void pause();
        void stop();
    }
}

namespace GAF.Extensions { internal static class Marker { } }

namespace GAF.Rush { internal static class Marker { } }
