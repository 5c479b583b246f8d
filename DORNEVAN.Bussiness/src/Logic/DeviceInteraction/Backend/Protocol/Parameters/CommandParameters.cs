namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;

/// <summary>Source the setting commands send from.</summary>
internal readonly record struct GenericCommandParameters(SOURCE_CODE Source);

/// <summary>Source and destination of a session command.</summary>
internal readonly record struct SessionParameters(SourcePart Source, DestinationPart Destination);

/// <summary>Source of a UIMP 1.0 GetParam, and whether the NRF 7.2 request form (id + 0) is needed.</summary>
internal readonly record struct SettingReadCommandLegacyParameters(SOURCE_CODE Source, bool UseNRF7dot2Workaround);
