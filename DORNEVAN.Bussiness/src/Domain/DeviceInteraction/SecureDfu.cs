/*
 * Holds the parts of a Secure DFU package, keyed by DfuType. SecureDfuManifest keeps up to three
 * optional SecureDfuContent entries, one each for SoftDevice, Bootloader and Application, set once
 * by its internal constructor. Callers test for a part with Has and fetch it with Get, which
 * throws when the part is missing.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

/// <summary>
/// One package part: its DfuType plus the Init and Firmware strings. All three must be given when
/// the object is created and cannot change afterwards.
/// </summary>
public sealed class SecureDfuContent
{
    #region C#11

    public required DfuType Type { get; init; }
    public required String Init { get; init; }
    public required String Firmware { get; init; }

    #endregion
}

/*
Manifest example:
    {
        "manifest": {
            "application": {
                "bin_file": "application.bin",
                "dat_file": "application.dat"
            },
            "bootloader": {
                "bin_file": "bootloader.bin",
                "dat_file": "bootloader.dat"
            },
            "softdevice": {
                "bin_file": "softdevice.bin",
                "dat_file": "softdevice.dat"
            },
            "softdevice_bootloader": {
                "bin_file": "softdevice_bootloader.bin",
                "dat_file": "softdevice_bootloader.dat"
            }
        }
    }
*/
public sealed class SecureDfuManifest
{
    #region Fields

    /// <summary>
    /// Each slot is null when the package lacks that part.
    /// </summary>
    private readonly SecureDfuContent? softDevice;
    private readonly SecureDfuContent? bootloader;
    private readonly SecureDfuContent? application;

    #endregion

    #region ~Ctors

    internal SecureDfuManifest( SecureDfuContent? softDevice, SecureDfuContent? bootloader, SecureDfuContent? application)
    {
        this.softDevice = softDevice;
        this.bootloader = bootloader;
        this.application = application;
    }

    #endregion

    #region Methods

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Boolean Has(DfuType type)
    {
        // A DfuType value outside the three handled ones throws instead of returning false.
        var answer = type switch
        {
            DfuType.SoftDevice => this.softDevice is not null,
            DfuType.Bootloader => this.bootloader is not null,
            DfuType.Application => this.application is not null,
            _ => throw new InvalidOperationException("Unknown DFU type")
        };
        return answer;
    }

    public SecureDfuContent Get(DfuType type)
    {
        var answer = type switch
        {
            DfuType.SoftDevice => this.softDevice,
            DfuType.Bootloader => this.bootloader,
            DfuType.Application => this.application,
            _ => throw new InvalidOperationException("Unknown DFU type")
        };

        // A missing part throws with the type named in the message, so call Has first when a part
        // is optional.
        if(answer is null)
            throw new InvalidOperationException($"DFU Package doesn't have: {type}");

        return answer;
    }

    #endregion
}
