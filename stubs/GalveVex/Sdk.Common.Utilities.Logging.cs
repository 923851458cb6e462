// Stand-in for the GalveVex agent's SDK: the plug-in log, written to standard error.
namespace Torritix.GalveVex.Sdk.Common.Utilities.Logging;

public interface IDtpLog
{
    IDtpLog Error(string message);
    IDtpLog Error(Exception exception, string message);
    IDtpLog Debug(string message);
    IDtpLog Trace(string message);
}

public class DtpLog(string logId) : IDtpLog
{
    public IDtpLog Error(string message)                      => Write("Error", message);
    public IDtpLog Error(Exception exception, string message) => Write("Error", $"{message}: {exception.Message}");
    public IDtpLog Debug(string message)                      => Write("Debug", message);
    public IDtpLog Trace(string message)                      => Write("Trace", message);

    private IDtpLog Write(string level, string message)
    {
        Console.Error.WriteLine($"[{logId}] {level}: {message}");
        return this;
    }
}
