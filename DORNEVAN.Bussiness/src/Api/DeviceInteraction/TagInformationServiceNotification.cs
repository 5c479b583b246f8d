/*
 * Mediator notification carrying four integer readings for one tag: number, RSSI, battery and
 * type. All four are readonly and set together in the constructor.
 */
using DORNEVAN.Mediator;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class TagInformationServiceNotification : INotification
{
    public readonly int Number;
    public readonly int Rssi;
    public readonly int Battery;
    public readonly int TagType;

    public TagInformationServiceNotification(int number, int rssi, int battery, int tagType)
    {
        Number = number;
        Rssi = rssi;
        Battery = battery;
        TagType = tagType;
    }
}
