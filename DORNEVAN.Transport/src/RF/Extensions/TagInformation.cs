namespace DORNEVAN.Transport.RF.Extensions;

/// <summary>
/// Represents the information of a RF tag broadcasted from the reader
/// </summary>
public readonly record struct TagInformation(int Number, sbyte Rssi, int Battery, int TagType);
