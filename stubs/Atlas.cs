// Stand-in for the Atlas scene loader: it keeps the scene paths that plugins register and reads no scene file.
using System.Collections.Generic;

namespace Atlas
{
    public static class AtlasPlugin
    {
        public static readonly List<string> RegisteredScenes = new List<string>();

        public static void RegisterScene(string path) => RegisteredScenes.Add(path);
    }
}
