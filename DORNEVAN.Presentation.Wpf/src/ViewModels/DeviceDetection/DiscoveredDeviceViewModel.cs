/*
 * Wraps one discovered device's IDeviceProperties as bindable properties that raise change
 * notifications on the main thread. Each raw property's WatchChanges stream feeds a mirrored
 * property. Derived properties (address text, signal text, readiness, version text, the batmobile
 * flag and connectability) are built with Select or CombineLatest over those mirrors, so they
 * recompute whenever an input changes. Subscriptions passed to DisposeWithin(RegisterSubscription)
 * end with the view model. Connect closes the chain: CanConnect enables it and it yields the
 * device address.
 */
using System;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common;
using DORNEVAN.I18N;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using IglaLib;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection;

public class DiscoveredDeviceViewModel : ObservableViewModel
{
    /// <summary>
    /// Substring searched for inside Descriptor to set IsBatmobile; the match is case-sensitive.
    /// </summary>
    private const string BatmobileDescriptor = "batmobile";
    
    public DiscoveredDeviceViewModel(IDeviceProperties deviceProperties)
    {
        Address = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DeviceAddress.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        // Built from the Address mirror rather than the raw stream, so the text follows every
        // address change.
        AddressString = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(Address.Select(DeviceAddressAsStringSelector))
            .DisposeWithin(RegisterSubscription);
        
        BootloaderMode = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.BootloaderMode.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        Device = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.NRFDeviceType.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        ManufactoryInfo = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.ManufactoryInfo.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        Name = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DeviceAdvertisingName.WatchChanges)
            .DisposeWithin(RegisterSubscription);
       
        // True only for a non-empty descriptor that does not contain "n/a". For example, "n/a" and
        // "" give false, and "batmobile-x" gives true.
        IsDescriptorAvailable = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
            deviceProperties.DescriptorName.WatchChanges.Select(e => !e.Contains("n/a") && !string.IsNullOrEmpty(e)));
            
        Descriptor = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DescriptorName.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        IsSerialNumberAvailable = PropertyFactory.CreateLightweightOneWayPropertyNotifyOnMain(
            deviceProperties.NRFDeviceType.WatchChanges.Select(CanShowSerialNumber));
        
        SerialNumber = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DeviceSerialNumber.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        FirmwareVersion = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.STMVersion.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        FirmwareDateTime = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.STMRevision.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        RadioVersion = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.NRFVersion.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        RadioRevision = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.NRFRevision.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        QualityOfSignal = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.QualityOfSignal.WatchChanges)
            .DisposeWithin(RegisterSubscription);
        
        QoSOffline = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DeviceOffline.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        // CombineLatest emits once both inputs have a value and again on each later change.
        // Offline takes precedence and shows the localized offline title instead of the number.
        QoSString = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(
                QualityOfSignal.CombineLatest(QoSOffline, QueryQoSForDevice))
            .DisposeWithin(RegisterSubscription);

        CurrentDeviceStatus = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(deviceProperties.DeviceStatus.WatchChanges)
            .DisposeWithin(RegisterSubscription);

        IsDeviceReady = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(CurrentDeviceStatus.Select(DeviceReadySelector))
            .DisposeWithin(RegisterSubscription);
        
        // Shows the text "bootloader" while in bootloader mode, otherwise the short date of the
        // STM revision.
        CurrentStmVersion = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(
                BootloaderMode.CombineLatest(FirmwareDateTime, DeviceStmVersionSelector))
            .DisposeWithin(RegisterSubscription);

        // Requires both a descriptor that contains "batmobile" and a ready device.
        IsBatmobile = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(
            Descriptor.Select(e => e.Contains(BatmobileDescriptor)).CombineLatest(IsDeviceReady, Functors.BinaryAndOperator))
            .DisposeWithin(RegisterSubscription);
        
        // Recomputed whenever any of the five inputs changes; the rule itself is in
        // CanConnectoDeviceSelector.
        CanConnect = PropertyFactory.CreateLightweightTwoWayPropertyNotifyOnMain(IsDeviceReady
                .CombineLatest(BootloaderMode, FirmwareDateTime, RadioVersion, Name, CanConnectoDeviceSelector))
            .DisposeWithin(RegisterSubscription);

        // The lambda reads Address.Value when it runs, so the command yields the address that is
        // current at that moment.
        Connect = CommandFactory.FromFunc(CanConnect, () => Address.Value).DisposeWithin(RegisterSubscription);
    }

    public IObservableOneWayProperty<PhysicalAddress> Address { get; }
    
    public IObservableOneWayProperty<string> AddressString { get; }
    
    public IObservableOneWayProperty<bool> BootloaderMode { get; }
    
    public IObservableOneWayProperty<DeviceTypeIdentity> Device { get; }
    
    public IObservableOneWayProperty<string> ManufactoryInfo { get; }

    public IObservableOneWayProperty<string> Name { get; }
    
    public IObservableOneWayProperty<bool> IsDescriptorAvailable { get; }
    
    public IObservableOneWayProperty<string> Descriptor { get; }

    public IObservableOneWayProperty<bool> IsSerialNumberAvailable { get; }
    
    public IObservableOneWayProperty<string> SerialNumber { get; }

    public IObservableOneWayProperty<FirmwareNumericVersion> FirmwareVersion { get; }
    
    public IObservableOneWayProperty<DateTime> FirmwareDateTime { get; }

    public IObservableOneWayProperty<FirmwareNumericVersion> RadioVersion { get; }
    
    public IObservableOneWayProperty<DateTime> RadioRevision { get; }
    
    public IObservableOneWayProperty<sbyte> QualityOfSignal { get; }
    
    public IObservableOneWayProperty<bool> QoSOffline { get; }
    
    public IObservableOneWayProperty<string> QoSString { get; }

    public IObservableOneWayProperty<DeviceStatusDesc> CurrentDeviceStatus { get; }
    
    public IObservableOneWayProperty<bool> IsDeviceReady { get; }
    
    public IObservableOneWayProperty<string> CurrentStmVersion { get; }
    
    public IObservableOneWayProperty<bool> IsBatmobile { get; }

    public IObservableOneWayProperty<bool> CanConnect { get; }
    
    public IAsyncRelayCommand<Unit, PhysicalAddress> Connect { get; }

    /// <summary>
    /// Reads the address bytes as UTF-8 text, not as hex. For example, bytes 0x41 0x42 give "AB".
    /// </summary>
    private static string DeviceAddressAsStringSelector(PhysicalAddress e)
        => Encoding.UTF8.GetString(e.GetAddressBytes());
    
    private static bool DeviceReadySelector(DeviceStatusDesc e)
        => e == DeviceStatusDesc.DeviceIsReady;
    
    /// <summary>
    /// For example, bootloader=false with a revision on 5 March gives that date in the current
    /// culture's short format; bootloader=true gives "bootloader" whatever the date.
    /// </summary>
    private static string DeviceStmVersionSelector(bool bootloader, DateTime revision) 
        => !bootloader ? revision.ToShortDateString() : "bootloader";
        
    /// <summary>
    /// For example, qos -67 while online gives "-67"; any qos while offline gives the localized
    /// offline title.
    /// </summary>
    private static string QueryQoSForDevice(sbyte qos, bool offline)
        => !offline ? qos.ToString() : AppBase.DeviceDetection.DeviceDetectorQualityOfSignalOfflineTitle;
    
    /// <summary>
    /// The first arm matches any bool but is guarded by bootloader, so bootloader mode allows a
    /// connection unconditionally. Otherwise the device must be ready, have a non-default STM
    /// firmware date and have a non-blank name. For example, ready=true with
    /// stmFw=default(DateTime) gives false.
    /// </summary>
    private static bool CanConnectoDeviceSelector(bool isDeviceReady, bool bootloader, DateTime stmFw, FirmwareNumericVersion nrfFw, string name)
        => bootloader switch
        {
            { } _ when bootloader => true, 
            _ => isDeviceReady && stmFw != default && !string.IsNullOrWhiteSpace(name)
        };

    /// <summary>
    /// Shows the serial number only for nRF52 devices outside the Zond, Igla100 and IglaC families.
    /// </summary>
    private static bool CanShowSerialNumber(DeviceTypeIdentity deviceType)
        => deviceType.IsNRF52Device() && !(deviceType.IsZondFamilyDecriptor() ||
                                         deviceType.IsIgla100FamilyDevice() ||
                                         deviceType.IsIglaCFamilyDevice()); 
}
