/*
 * A notification that reports download progress as a percentage, the total size and the bytes read
 * so far, plus a SkipData flag. The constructor stores every value without checking it.
 */
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.AppUpdate;

public class DownloadProgressCommand : INotification
{
    public uint Percentage { get; }
    public long TotalDownloadSize { get; }
    public long TotalBytesRead { get; }
    public bool SkipData { get; }
    
    public DownloadProgressCommand(uint percentage, long totalDownloadSize, long totalBytesRead, bool skipData)
    {
        Percentage = percentage;
        TotalDownloadSize = totalDownloadSize;
        TotalBytesRead = totalBytesRead;
        SkipData = skipData;
    }
}
