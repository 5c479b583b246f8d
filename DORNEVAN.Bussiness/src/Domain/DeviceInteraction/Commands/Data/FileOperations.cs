/*
 * Immutable records holding the arguments of device file commands: open a named file with a mode,
 * read a byte count, write bytes, find entries and remove a path.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

public readonly record struct FileOpenData(string FileName, FOpenMode Mode);
public readonly record struct FileReadData(int Bytes);
public readonly record struct FileWriteData(System.ReadOnlyMemory<byte> Data);

public readonly record struct FSFindEntryData(string Path, bool FindFirst);
public readonly record struct FSRemoveFileData(string Path);
