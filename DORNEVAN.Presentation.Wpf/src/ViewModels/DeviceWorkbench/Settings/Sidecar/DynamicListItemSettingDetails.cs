/*
 * Defines descriptors that tell the settings UI how to present a device parameter and which
 * converter to use for its raw value. Most derive from BaseSettingDetails with a fixed
 * presentation type and converter, and several keep one static instance that their Create methods
 * return to every caller. DynamicListItemSettingDetails instead holds items filled at runtime: a
 * subclass's DownloadFromDevice adds to Items and Cleanup empties it. IglaxConfigurationSetting
 * reads a JSON dictionary parameter through the mediator and adds one item per hexadecimal key it
 * has not seen before.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Author;
using System.Text;
using System.Reactive.Linq;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Collections;
using System;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;

public abstract class DynamicListItemSettingDetails<TInt> : ISettingDetails
    where TInt : struct
{
    public ISettingsHelperConverter Converter { get; }
    public PresentAsDataType Type => PresentAsDataType.List;
    /// <summary>
    /// Subclasses change this collection only through its OnScheduler methods, and it is built with
    /// the main-thread context.
    /// </summary>
    public ObservableTwoWayCollection<ITextAndValueObject<TInt>> Items { get; }

    protected DynamicListItemSettingDetails(ISettingsHelperConverter converter)
    {
        Converter = converter;

        Items = new ObservableTwoWayCollection<ITextAndValueObject<TInt>>(TaskEx.MainThreadContext);
    }

    /// <summary>
    /// Subclasses fill Items here from the device; Cleanup must undo that so a later download
    /// starts empty.
    /// </summary>
    public abstract Task DownloadFromDevice(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct);
    public abstract void Cleanup();
}

public class TriggerSettingDetails : BaseSettingDetails
{
    /// <summary>
    /// The only instance built here passes false, so Create always yields a descriptor that
    /// disallows the default value; the true variant is reachable only through a subclass
    /// constructor.
    /// </summary>
    private static readonly TriggerSettingDetails triggerSettingDetails = new(false);

    public IReadOnlyList<byte> Values { get; }
    public bool AllowDefaultValue { get; }

    protected TriggerSettingDetails(bool withAllowedDefaultValue)
        : base(PresentAsDataType.Trigger, SettingConverters.Uint8SettingsHelperConverter.Default)
    {
        // The three raw byte values offered for this setting; the uint8 converter maps them.
        Values = new List<byte> { 0, 1, 2 };
        AllowDefaultValue = withAllowedDefaultValue;
    }

    public static TriggerSettingDetails Create()
    {
        return triggerSettingDetails;
    }
}

public class BooleanTriggerSettingDetails : BaseSettingDetails
{
    private static readonly BooleanTriggerSettingDetails booleanTriggerSettingDetails = new();

    public IReadOnlyList<byte> Values { get; }

    protected BooleanTriggerSettingDetails()
        : base(PresentAsDataType.BooleanTrigger, SettingConverters.Uint8SettingsHelperConverter.Default)
    {
        // Two raw byte values, unlike the three of TriggerSettingDetails.
        Values = new List<byte> { 0, 1 };
    }

    public static BooleanTriggerSettingDetails Create()
    {
        return booleanTriggerSettingDetails;
    }
}

public class PanicButtonStateSettingDetails : BaseSettingDetails
{
    private static readonly PanicButtonStateSettingDetails panicButtonStateSettingDetails = new();

    protected PanicButtonStateSettingDetails()
        : base(PresentAsDataType.PanicButtonState, null!)
    {
    }

    public static PanicButtonStateSettingDetails Create()
    {
        return panicButtonStateSettingDetails;
    }
}

public class InvertedDynamicBooleanTriggerSettingDetails : BaseSettingDetails
{
    public byte InvalidValue { get; }
    /// <summary>
    /// Not cached, because the byte differs per setting; it shares the DynamicBooleanTrigger type
    /// with DynamicBooleanTriggerSettingDetails and differs only by storing the invalid byte rather
    /// than the valid one.
    /// </summary>
    public InvertedDynamicBooleanTriggerSettingDetails(byte invalidValue)
        : base(PresentAsDataType.DynamicBooleanTrigger, null!)
    {
        this.InvalidValue = invalidValue;
    }
}

public class DynamicBooleanTriggerSettingDetails : BaseSettingDetails
{
    public byte ValidValue { get; }
    public DynamicBooleanTriggerSettingDetails(byte validValue)
        : base(PresentAsDataType.DynamicBooleanTrigger, null!)
    {
        this.ValidValue = validValue;
    }
}

/// <summary>
/// The list is fixed at construction, and its values pass through the seconds-from-milliseconds
/// converter.
/// </summary>
public class SecondsSettingDetails : ListItemSettingDetails<uint>
{
    public SecondsSettingDetails(IReadOnlyList<ITextAndValueObject<uint>> list)
        : base(SettingConverters.SecondsFromMillisecondsUint32Converter.Default, list, PresentAsDataType.SecondsFromMilliseconds)
    {
    }
}

public class TimeSpanDetails : BaseSettingDetails
{
    public bool HasMinutes { get; }

    public TimeSpanDetails(bool hasMinutes)
        : base(PresentAsDataType.TimeSpan, SettingConverters.TimeSpanFromMillisecondsConverter.Default)
    {
        HasMinutes = hasMinutes;
    }
}

public class SpecialCaseSettingDetails : BaseSettingDetails
{
    protected SpecialCaseSettingDetails(PresentAsDataType type, ISettingsHelperConverter conv)
        : base(type, conv)
    {
    }


    /// <summary>
    /// Each static descriptor is shared by all callers of its Create method; the two NumericVersion
    /// descriptors differ only in converter.
    /// </summary>
    private static readonly SpecialCaseSettingDetails timestampSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.Timestamp, SettingConverters.ByteArrayIglaXUnixTimestampConverter.Default);
    public static SpecialCaseSettingDetails CreateTimestamp() { return timestampSettingDetails; }

    private static readonly SpecialCaseSettingDetails dateTimeSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.DateTime, SettingConverters.ByteArrayIglaFirmwareBuildDataConverter.Default);
    public static SpecialCaseSettingDetails CreateDateTime() { return dateTimeSettingDetails; }

    private static readonly SpecialCaseSettingDetails numericVersionSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.NumericVersion, SettingConverters.ByteArrayIglaVersionStringConverter.IglaVersionString);
    public static SpecialCaseSettingDetails CreateNumericVersion() { return numericVersionSettingDetails; }

    private static readonly SpecialCaseSettingDetails numericVersionBootSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.NumericVersion, SettingConverters.ByteArrayIglaBootVersionStringConverter.IglaVersionString);
    public static SpecialCaseSettingDetails CreateNumericVersionBoot() { return numericVersionBootSettingDetails; }

    private static readonly SpecialCaseSettingDetails firmwarePreambuleSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.FirmwarePreambule, SettingConverters.ByteArrayIglaPreambuleConverter.Default);
    private static readonly SpecialCaseSettingDetails firmwarePreambuleFlippedSettingDetails = new SpecialCaseSettingDetails(PresentAsDataType.FirmwarePreambule, SettingConverters.ByteArrayIglaPreambuleConverter.DefaultFlipped);
    /// <summary>
    /// Picks between two cached preamble descriptors by converter byte order, e.g. true returns the
    /// one using DefaultFlipped.
    /// </summary>
    public static SpecialCaseSettingDetails CreateFirmwarePreambule(bool flippedBytes)
    {
        return flippedBytes
            ? firmwarePreambuleFlippedSettingDetails
            : firmwarePreambuleSettingDetails;
    }
}

public class IglaxConfigurationSetting : DynamicListItemSettingDetails<uint>
{
    /// <summary>
    /// Remembers hashes already added, so repeated downloads do not duplicate items until Cleanup
    /// clears it.
    /// </summary>
    private readonly ConcurrentHashSet<uint> hashCache;

    public IglaxConfigurationSetting()
        : base(SettingConverters.Uint32SettingsHelperConverter.Default)
    {
        hashCache = new ConcurrentHashSet<uint>();
    }

    public override async Task DownloadFromDevice(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct)
    {
        var resp = await mediator.GetParamAsync(GlobalConf.SERVER_CODE_TYPE.VT_BL, GlobalConf.PARAM_ID_TYPE.User_Named_Dictionary, ct);
        // Secured or missing parameters leave Items unchanged.
        if (resp.ParamSecuredOrNotExist)
            return;

        // Trailing NUL characters are stripped so a padded buffer parses; an empty result means no
        // entries.
        var respStr = Encoding.UTF8.GetString(resp.ParamData).TrimEnd('\0');
        if (respStr.Length == 0)
            return;

        try
        {
            // The root must be an array; a non-array root or malformed text throws and lands in
            // the catch below.
            var jDoc = JsonDocument.Parse(respStr);

            var jArr = jDoc.RootElement.EnumerateArray();

            foreach (var jle in jArr)
            {
                if (jle.ValueKind != JsonValueKind.Object)
                    continue;

                var jEn = jle.EnumerateObject();

                foreach (var jp in jEn)
                {
                    // The first two characters of the name are skipped and the rest is read as
                    // hex, e.g. name "0x1A2B" gives 6699. A name shorter than two characters
                    // throws from the range and aborts the whole parse; more than eight hex digits
                    // fails TryParse and is skipped.
                    if (!uint.TryParse(jp.Name[2..], NumberStyles.HexNumber, null, out var nameHash))
                        continue;

                    if (jp.Value.ValueKind != JsonValueKind.String)
                        continue;

                    var nameStr = jp.Value.GetString();

                    // Add returns false for a hash already present, so the first text seen for a
                    // hash wins.
                    if (hashCache.Add(nameHash))
                    {
                        // Each item goes in as its own one-element batch, with its text as an
                        // observable that emits a single fixed value.
                        Items.AddRangeOnScheduler(new ITextAndValueObject<uint>[]
                        {
                            new TextAndValueObject<uint>(nameHash, Observable.Return(nameStr)),
                        });
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any error ends the download silently; items added before it stay in Items and in
            // hashCache.
            return;
        }
    }

    public override void Cleanup()
    {
        // The cache is cleared along with Items, so the next download adds every entry again.
        hashCache.Clear();
        Items.ClearOnScheduler();
    }
}
