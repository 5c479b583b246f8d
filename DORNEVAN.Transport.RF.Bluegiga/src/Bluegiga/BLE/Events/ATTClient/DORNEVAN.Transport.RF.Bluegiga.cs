using System.ComponentModel;

namespace DORNEVAN.Transport.RF.Bluegiga {
    /// <summary>
    /// Same names and values as DeviceDisconnectReason. A cast between the two keeps member meaning
    /// only while both stay aligned.
    /// </summary>
    internal enum ConnectionStatusFlag {
        /// <summary>Not connected</summary>
		NotConnected = 0,
        /// <summary>Connection is timeout</summary>
        ConnectionTimeout = 1,
        /// <summary>Unspecified or unknown reason</summary>
        UnspecifiedReason = 2,
        /// <summary>Can&#39;t do this on current state of device</summary>
        DeviceWrongState = 3,
        /// <summary>Disconnect by host</summary>
        DisconnectedByHost = 4
	}
    /// <summary>
    /// The high byte groups the codes the way the summaries describe: 0x01xx for command and stack
    /// errors, 0x02xx for link and controller errors, 0x03xx for pairing (SMP) errors, and 0x04xx
    /// for attribute protocol errors. For example, 0x0401 InvalidHandle is group 0x04, code 0x01.
    /// Casting a raw code that is not listed gives an unnamed value rather than an exception, so
    /// handle the default case when switching on it.
    /// </summary>
    internal enum BledErrorCodes : ushort {
        /// <summary>Command was successfully executed.</summary>
        Success = 0x0000,
        /// <summary>The command contained an invalid parameter.</summary>
        InvalidParameter = 0x0180,
	    /// <summary>The device is not in the correct state for this command.</summary>
        DeviceWrongState = 0x0181,
        /// <summary>Out of memory.</summary>
        OutOfMemory = 0x0182,
        /// <summary>Feature not currently implemented.</summary>
        FeatureNotImplemented = 0x0183,
        /// <summary>The command is not recognized.</summary>
        CommandNotRecognized = 0x0184,
	    /// <summary>Operation timed out.</summary>
	    Timeout = 0x0185,
	    /// <summary>For some commands, a connection has to be established.</summary>
        NotConnected = 0x0186,
	    /// <summary>The procedure is currently in progress.</summary>
	    Flow = 0x0187,
	    /// <summary>Invalid user attribute type is given</summary>
	    UserAttribute = 0x0188,
	    /// <summary>Invalid or incompatible license key was used during firmware upload.</summary>
	    InvalidLicenseKey = 0x0189,
	    /// <summary>The command length was too large.</summary>
	    CommandTooLong = 0x018A,
	    /// <summary>Bond table is full, can‟t add more space</summary>
	    OutOfBonds = 0x018B,
	    /// <summary>Pairing or authentication failed due to incorrect results in the pairing or authentication procedure.
	    /// This could be due to an incorrect PIN being used by one of the devices.</summary>
	    AuthenticationFailure = 0x0205,
	    /// <summary>Pairing failed because of missing PIN, or authentication failed because of missing Key</summary>
	    PinOrKeyMissing = 0x0206,
	    /// <summary>Controller is out of memory.</summary>
	    MemoryCapacityExceeded = 0x0207,
	    /// <summary>Link supervision timeout has expired.</summary>
	    ConnectionTimeout = 0x0208,
	    /// <summary>Controller is at limit of connections it can support.</summary>
	    ConnectionLimitExceeded = 0x0209,
	    /// <summary>Command requested cannot be executed because the Controller is in a state where it cannot process this command at this time.</summary>
	    CommandDisallowed = 0x020C,
	    /// <summary>One or more of the Host input parameters was invalid.</summary>
	    InvalidCommandParameters = 0x0212,
	    /// <summary>User on the remote device terminated the connection.</summary>
	    RemoteUserTerminatedConnection = 0x0213,
	    /// <summary>The local device terminated the connection.</summary>
	    ConnectionTerminatedByLocalHost = 0x0216,
	    /// <summary>Link layer response to a PDU timed out</summary>
	    LLResponseTimeout = 0x0222,
	    /// <summary>LL Procedure has collided with the same transaction or procedure that is already in progress.</summary>
	    LLInstantPassed = 0x0228,
	    /// <summary>Controller is busy and unable to complete the request.</summary>
	    ControllerBusy = 0x023A,
	    /// <summary>Requested connection interval was unacceptable.</summary>
	    UnacceptableConnectionInterval = 0x023B,
	    /// <summary>Low Duty Cycle Directed Advertising failed to create a connection in the allowed duration.</summary>
	    DirectedAdvertisingTimeout = 0x023C,
	    /// <summary>A received packet has failed the Message Integrity Check (MIC).</summary>
	    MessageIntegrityCheckFailure = 0x023D,
	    /// <summary>Link layer found a connection event for which it is unable to assign an Anchor point within the required timings.</summary>
	    ConnectionFailedToBeEstablished = 0x023E,
	    /// <summary>User input of passkey failed, for example, the user cancelled the operation.</summary>
	    PasskeyEntryFailed = 0x0301,
	    /// <summary>Out of Band data is not available for authentication.</summary>
	    OOBDataNotAvailable = 0x0302,
	    /// <summary>The pairing procedure cannot be performed as authentication requirements cannot be met due to IO capabilities of one or both devices.</summary>
	    AuthenticationRequirements = 0x0303,
	    /// <summary>Confirm value does not match calculated compare value.</summary>
	    ConfirmValueFailed = 0x0304,
	    /// <summary>Pairing is not supported by the device.</summary>
	    PairingIsNotSupported = 0x0305,
	    /// <summary>The resultant encryption key size is insufficient for the security requirements of this device.</summary>
	    EncryptionKeySize = 0x0306,
	    /// <summary>Indicates that the SMP command received is not supported on this device.</summary>
	    CommandNotSupported = 0x0307,
	    /// <summary>Pairing failed due to an unspecified reason.</summary>
	    UnspecifiedReason = 0x0308,
	    /// <summary>Pairing or authentication procedure is disallowed because too little time has elapsed since last pairing or security request attempt.</summary>
	    RepeatedAttempts = 0x0309,
	    /// <summary>The Invalid Parameters error code indicates that the command length is invalid or that a parameter is outside of the specified range.</summary>
	    InvalidParameters = 0x030A,
	    /// <summary>The attribute handle given was not valid on this server.</summary>
	    InvalidHandle = 0x0401,
	    /// <summary>The attribute cannot be read.</summary>
	    ReadNotPermitted = 0x0402,
	    /// <summary>The attribute cannot be written.</summary>
	    WriteNotPermitted = 0x0403,
	    /// <summary>The attribute PDU was invalid.</summary>
	    InvalidPDU = 0x0404,
	    /// <summary>The attribute requires authentication before it can be read or written.</summary>
	    InsufficientAuthentication = 0x0405,
	    /// <summary>Attribute server does not support the request received from the client.</summary>
	    RequestNotSupported = 0x0406,
	    /// <summary>Offset specified was past the end of the attribute.</summary>
	    InvalidOffset = 0x0407,
	    /// <summary>The attribute requires authorization before it can be read or written.</summary>
	    InsufficientAuthorization = 0x0408,
	    /// <summary>Too many prepare writes have been queued.</summary>
	    PrepareQueueFull = 0x0409,
	    /// <summary>No attribute found within the given attribute handle range.</summary>
	    AttributeNotFound = 0x040A,
	    /// <summary>The attribute cannot be read or written using the Read Blob Request.</summary>
	    AttributeNotLong = 0x040B,
	    /// <summary>The Encryption Key Size used for encrypting this link is insufficient.</summary>
	    InsufficientEncryptionKeySize = 0x040C,
	    /// <summary>The attribute value length is invalid for the operation.</summary>
	    InvalidAttributeValueLength = 0x040D,
	    /// <summary>The attribute request that was requested has encountered an error that was unlikely,
        /// and therefore could not be completed as requested.</summary>
        UnlikelyError = 0x040E,
	    /// <summary>The attribute requires encryption before it can be read or written.</summary>
	    InsufficientEncryption = 0x040F,
	    /// <summary>The attribute type is not a supported grouping attribute as defined by a higher layer specification.</summary>
	    UnsupportedGroupType = 0x0410,
	    /// <summary>Insufficient Resources to complete the request.</summary>
	    InsufficientResources = 0x0411,
	    /// <summary>Application error code defined by a higher layer specification.</summary>
        ApplicationErrorCodes = 0x0480,
	    /// <summary>An unknown error occurred.</summary>
	    UnknownError = 0x0481
    }
    /// <summary>
    /// Only Starting has an explicit value. The others count up in declaration order (NotPresent =
    /// 1 to Closed = 6), so inserting a member renumbers every member after it.
    /// </summary>
    internal enum BluegigaModuleStatus {
        /// <summary>
        /// Zero, and therefore the value of default(BluegigaModuleStatus).
        /// </summary>
        Starting = 0,
        NotPresent,
        Lost,
        Found,
        Ready,
        Closing,
        Closed,
        NotFound
    }
    /// <summary>Client Characteristic Configuration values</summary>
    internal enum CccValue : ushort {
		/// <summary>
		/// A None of zero is the default value of the type.
		/// </summary>
		None = 0x0000,
		/// <summary>
		/// The DFU commands request this value before writing to the secure DFU control point.
		/// </summary>
		Notify = 0x0100,
        Indicate = 0x0200
    }
    /// <summary>
    /// Members after Unknown get implicit values in declaration order. Reordering or inserting a
    /// member changes their numbers.
    /// </summary>
    internal enum CharacteristicType : int {
        /// <summary>
        /// Zero, so default(CharacteristicType) is Unknown.
        /// </summary>
        Unknown,
        DeviceName,
        Tx, Rx,
        SerialNumber, SoftVersion, SoftRevision,
        /// <summary>
        /// SecureDfuControlPoint carries the select and PRN requests and their replies.
        /// SecureDfuPacket carries the raw firmware chunks.
        /// </summary>
        ButtonlessDfu, SecureDfuControlPoint, SecureDfuPacket,
        Sls, 
        Bls,
        TisNumber, TisRssi, TisBattery, TisTagType,
        Custom
    }
	/// <summary>
	/// Unknown is zero and the default value. The rest count up from 1 in declaration order.
	/// </summary>
	internal enum ServiceType : int {
		Unknown = 0,
		NordicUART,
		DeviceInformation,
		DFU
	}
}
namespace DORNEVAN.Transport.RF.Bluegiga.DFU.Commands {
    /// <summary>
    /// The values match SelectCommandType, but the underlying type here is int. It needs a (byte)
    /// cast to go into a one-byte field, and keeping values within 0..255 keeps that cast lossless.
    /// </summary>
    internal enum CreateCommandType {
        CommmandObject = 0x01,
        DataObject = 0x02
    }
}
