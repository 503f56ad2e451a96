/*
 * Declares logging of text, lines, warnings and errors, a timestamp switch and saving to a file.
 */
namespace AuxClasses
{
    public interface ILogging
    {
        void LogText(string text);
        void LogTextLine(string text);
        void LogWarning(string text);
        void LogError(string text);
        bool AddTimeStamp { get; set; }
        void SaveToFile(string Filename);
    }
}
