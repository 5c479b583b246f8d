/*
 * Loads a firmware file through FirmwareLoaderService and turns the loaded model into a
 * CheckFirmwareRequirementsResponse with its version, date, descriptor, device type and minimum
 * NRF and flasher versions. A loader validation failure is passed straight on. Otherwise the
 * firmware type and model class pick one of three builders, for XBin, Nordic DFU and classic
 * models. XBin files are also checked against the device hardware revision taken from the request
 * parameters. A model that matches no branch yields InvalidFileType.
 */
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Bussiness.Logic.Firmware;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using IglaLib;
using IglaLib.StmX;

namespace DORNEVAN.Bussiness.Api.Firmware.Handlers;

sealed internal class CheckFirmwareRequirementsHandler : IQueryHandler<CheckFirmwareRequirementsRequest, CheckFirmwareRequirementsResponse>
{
    public async ValueTask<CheckFirmwareRequirementsResponse> HandleAsync(CheckFirmwareRequirementsRequest request, CancellationToken ct = default)
    {
        var proccessingResult = await FirmwareLoaderService.RunAsync(request.Path, ct).FreeContext();

        // A loader failure is returned as is, paired with the CreateInvalid placeholder model,
        // before any type is looked at.
        if (proccessingResult.Validation != FirmwareValidation.Valid)
        {
            return new CheckFirmwareRequirementsResponse(proccessingResult.Validation, CheckFirmwareModel.CreateInvalid());
        }

        // An XBin type whose model is of another class falls through to InvalidFileType; for all
        // other types the model class alone picks the builder.
        if (proccessingResult.Type == FirmwareType.XBin)
        {
            if (proccessingResult.Model is XBinFirmwareModel xbinFileModel)
            {
                return FromXBinFileModel(xbinFileModel, request.Parameters);
            }
        }
        else
        { 
            if (proccessingResult.Model is NordicDFUFirmwareModel nordicDfuModel)
            {
                return FromNordicDFUFileModel(nordicDfuModel);
            }
            else if (proccessingResult.Model is ClassicFirmwareModel classicModel)
            {
                return FromClassicFileModel(classicModel);
            }
        }

        // Reached when no branch matched; the model here is default rather than the CreateInvalid
        // placeholder.
        return new CheckFirmwareRequirementsResponse(FirmwareValidation.InvalidFileType, default);
    }

    /// <summary>
    /// Reads display values from the XBin metadata section, keeping "n/a" or InvalidVersion for any
    /// missing piece, and returns early on a hardware revision mismatch. The file counts as valid
    /// only if the metadata revision is above zero.
    /// </summary>
    private static CheckFirmwareRequirementsResponse FromXBinFileModel(
        XBinFirmwareModel xbinFirmwareModel,
        Parameters parameters)
    {
        var versionDate = "n/a";
        var version = "n/a";
        var deviceType = "n/a";
        FirmwareNumericVersion nrfMinVersion = FirmwareNumericVersion.InvalidVersion;
        FirmwareNumericVersion flasherMinVersion = FirmwareNumericVersion.InvalidVersion;
        var deviceTypeEnum = DEVICE.UNKNOWN;
        // Nothing in this method changes flashingStatus, so a returned model always reports a
        // supported revision; a mismatch returns early instead.
        bool flashingStatus = true;
        int revision = 0;

        // With no metadata section every field keeps its default and revision stays 0, so the
        // result is FileIntegrityCheckFailed.
        if (xbinFirmwareModel.Metadata is MetadataSection metadataSection)
        {
            var firmwareVersionDate = metadataSection.VersionDate;

            if (firmwareVersionDate is not null)
                versionDate = firmwareVersionDate.Date.ToString("dd.MM.yyyy");

            var versionString = metadataSection.VersionString;

            if (versionString is not null)
                version = versionString.ToStringOrDefault("n/a");

            var descriptorName = metadataSection.DescriptorName;

            if (descriptorName is not null)
                deviceType = descriptorName.ToStringOrDefault("n/a");

            var nrfMinVersionMaybe = metadataSection.NRFMinVersion;

            if (nrfMinVersionMaybe is not null)
                nrfMinVersion = FirmwareNumericVersion.FromNumericVersion(nrfMinVersionMaybe);

            var flasherMinVersionMaybe = metadataSection.FlasherMinVersion;

            if (flasherMinVersionMaybe is not null)
                flasherMinVersion = FirmwareNumericVersion.FromNumericVersion(flasherMinVersionMaybe);

            deviceTypeEnum = metadataSection.DeviceType;

            // The revision check runs only when the parameter and the file setting both exist; if
            // either is absent (a revision-0 section has no settings) the file passes. The setting
            // is read as a byte: device 3 with file 3 passes, device 3 with file 4 fails.
            if (parameters.TryGetValue<int>("igla.parameters.hwrevision".AsSpan(), out int deviceHwRevision) &&
                metadataSection.Settings?.TryGetById(PARAM_ID.PAR_STM32_HW_REVISION, out var hwRevSetting) == true)
            {
                var fileHwRevision = hwRevSetting.AsU8();
                
                if (deviceHwRevision != fileHwRevision)
                {
                    // On a mismatch the error goes with the placeholder model from CreateInvalid.
                    return CheckFirmwareRequirementsResponse.CreateInvalid(FirmwareValidation.ErrorUnsupportedHardwareRevision);
                }
            }

            // Read only after the revision check has passed.
            revision = metadataSection.Revision;
        }

        var firmwareModel = new CheckFirmwareModel(
            isOutdated: false,
            descriptor: deviceType,
            firmwareVersionDate: versionDate,
            firmwareVersion: version,
            nrfMinVersion: nrfMinVersion,
            minSupportedFlasher: flasherMinVersion,
            firmwareType: deviceTypeEnum,
            isSupportedHardwareRevision: flashingStatus);

        // A filled model still comes back as FileIntegrityCheckFailed when revision is 0 or less;
        // e.g. revision 2 gives Valid, revision 0 does not.
        return new CheckFirmwareRequirementsResponse(revision > 0 ? FirmwareValidation.Valid : FirmwareValidation.FileIntegrityCheckFailed, firmwareModel);
    }

    /// <summary>
    /// Builds the same display fields for classic firmware from STMFirmwareInfo. Classic files
    /// always count as Valid and as a supported hardware revision, since no revision check is made
    /// here.
    /// </summary>
    private static CheckFirmwareRequirementsResponse FromClassicFileModel(
        ClassicFirmwareModel classicFirmwareModel)
    {
        var versionDate = "n/a";
        var version = "n/a";
        var deviceType = "n/a";
        FirmwareNumericVersion nrfMinVersion = FirmwareNumericVersion.InvalidVersion;
        FirmwareNumericVersion flasherMinVersion = FirmwareNumericVersion.InvalidVersion;
        var deviceTypeEnum = DEVICE.UNKNOWN;

        if (classicFirmwareModel.FirmwareInfo is STMFirmwareInfo stmFirmwareInfo)
        {
            var versionString = stmFirmwareInfo.VersionString;

            if (versionString is not null)
                version = versionString.Text;

            var versionDateMaybe = stmFirmwareInfo.Version;

            // The date comes from the Version value and is formatted like the XBin date.
            if (versionDateMaybe is not null)
                versionDate = versionDateMaybe.Date.ToString("dd.MM.yyyy");

            var descriptorName = stmFirmwareInfo.DescriptorName;

            if (descriptorName is not null)
                deviceType = descriptorName.ToStringOrDefault("n/a");

            var nRFMinVersion = stmFirmwareInfo.NRFMinVersion;
            
            if (nRFMinVersion is not null)
                nrfMinVersion = FirmwareNumericVersion.FromNumericVersion(nRFMinVersion);

            var flasherMinVersionMaybe = stmFirmwareInfo.FlasherMinVersion;

            if (flasherMinVersionMaybe is not null)
                flasherMinVersion = FirmwareNumericVersion.FromNumericVersion(flasherMinVersionMaybe);

            deviceTypeEnum = stmFirmwareInfo.DeviceType;
        }

        // isOutdated is true only when FirmwareInfo is null. Info of any other type than
        // STMFirmwareInfo leaves the defaults and isOutdated false.
        var firmwareModel = new CheckFirmwareModel(
            isOutdated: classicFirmwareModel.FirmwareInfo is null,
            descriptor: deviceType,
            firmwareVersionDate: versionDate,
            firmwareVersion: version,
            nrfMinVersion: nrfMinVersion,
            minSupportedFlasher: flasherMinVersion,
            firmwareType: deviceTypeEnum,
            isSupportedHardwareRevision: true);

        return new CheckFirmwareRequirementsResponse(FirmwareValidation.Valid, firmwareModel);
    }

    /// <summary>
    /// Nordic DFU files yield no display fields: the check model is left empty, and validity rests
    /// only on the manifest holding an Application image.
    /// </summary>
    private static CheckFirmwareRequirementsResponse FromNordicDFUFileModel(
        NordicDFUFirmwareModel firmwareModel)
    {
        var nrfCheckModel = new NRFFirmwareCheckModel();
        
        // A manifest without an Application entry is reported as ErrorParsing.
        if (!firmwareModel.Manifest.Has(Domain.DeviceInteraction.DfuType.Application))
        {
            return new CheckFirmwareRequirementsResponse(FirmwareValidation.ErrorParsing, nrfCheckModel);
        }

        return new CheckFirmwareRequirementsResponse(FirmwareValidation.Valid, nrfCheckModel);
    }
}
