using System.IO;
using System.Threading.Tasks;

namespace AuxClasses
{
    public static class FileSystemTools
    {
        /// <summary>
        /// File.Exists that gives up after timeoutMs, so an unreachable network path cannot block the caller.
        /// </summary>
        public static bool FileExists(string filename, int timeoutMs)
        {
            Task<bool> task = Task.Run(() => File.Exists(filename));
            return task.Wait(timeoutMs) && task.Result;
        }
    }
}
