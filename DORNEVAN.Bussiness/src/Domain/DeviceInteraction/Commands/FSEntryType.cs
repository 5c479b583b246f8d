/*
 * Marks a filesystem entry as a file (zero) or a folder.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;

public enum FSEntryType
{
    File = 0,
    Folder
}
