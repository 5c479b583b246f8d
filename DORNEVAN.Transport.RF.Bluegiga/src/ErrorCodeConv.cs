/*
 * Turns a raw or typed BLED status code into a readable English message for logs and exception
 * texts. The ushort overload only casts and forwards to the enum overload. There, a switch
 * expression picks a fixed message for each known member and falls back to a message carrying the
 * number for anything else, so every input yields a non-null string.
 */
using System;
using System.Linq;

namespace DORNEVAN.Transport.RF.Bluegiga
{
    /// <summary>
    /// Holds no state. ToString(ushort) and ToString(BledErrorCodes) are this class's own static
    /// overloads and are called through the class name, not on an instance.
    /// </summary>
    internal static class ErrorCodeConv
    {
        /// <summary>
        /// Takes the code as received. In C#, casting an integer to an enum never checks range or
        /// fails, so a value with no declared member still reaches the switch and lands in its
        /// default arm.
        /// </summary>
        public static string ToString(ushort codes)
        {
            return ToString((BledErrorCodes)codes);
        }

        /// <summary>
        /// Judging by their texts, the messages span several layers: command and device-state
        /// errors, link and connection errors, pairing (SMP) errors and attribute (ATT) errors.
        /// Some members read alike, such as InvalidParameter, InvalidCommandParameters and
        /// InvalidParameters. When the layer matters, keep the numeric code next to the text.
        /// </summary>
        public static string ToString(BledErrorCodes codes)
        {
            // Each arm matches one enum member. UnknownError has its own fixed text, which differs
            // from the default arm. The default arm prints the code as a decimal ushort, so a
            // value n with no member gives "Unknown error [n] that cannot be specified". A member
            // added to BledErrorCodes without an arm here silently gets that default text, and the
            // compiler gives no warning because the discard arm covers every value.
            return codes switch
            {
                BledErrorCodes.Success => "No error",
                BledErrorCodes.InvalidParameter => "Command contained invalid parameter",
                BledErrorCodes.DeviceWrongState => "Device is in wrong state to receive command",
                BledErrorCodes.OutOfMemory => "Device has run out of memory",
                BledErrorCodes.FeatureNotImplemented => "Feature is not implemented",
                BledErrorCodes.CommandNotRecognized => "Command was not recognized",
                BledErrorCodes.Timeout => "Command or Procedure failed due to timeout",
                BledErrorCodes.NotConnected => "Connection handle passed is to command is not a valid handle",
                BledErrorCodes.Flow => "Command would cause either underflow or overflow error",
                BledErrorCodes.UserAttribute => "User attribute was accessed through API which is not supported",
                BledErrorCodes.InvalidLicenseKey => "No valid license key found",
                BledErrorCodes.CommandTooLong => "Command maximum length exceeded",
                BledErrorCodes.OutOfBonds => "Bonding procedure can't be started because device has no space left for bond",
                BledErrorCodes.AuthenticationFailure => "Pairing or authentication failed due to incorrect results in the pairing or authentication procedure. This could be due to an incorrect PIN or Link Key",
                BledErrorCodes.PinOrKeyMissing => "Pairing failed because of missing PIN, or authentication failed because of missing Key",
                BledErrorCodes.MemoryCapacityExceeded => "Controller is out of memory",
                BledErrorCodes.ConnectionTimeout => "Link supervision timeout has expired",
                BledErrorCodes.ConnectionLimitExceeded => "Controller is at limit of connections it can support",
                BledErrorCodes.CommandDisallowed => "Command requested cannot be executed because the Controller is in a state where it cannot " +
"process this command at this time",
                BledErrorCodes.InvalidCommandParameters => "Command contained invalid parameters",
                BledErrorCodes.RemoteUserTerminatedConnection => "User on the remote device terminated the connection",
                BledErrorCodes.ConnectionTerminatedByLocalHost => "Local device terminated the connection",
                BledErrorCodes.LLResponseTimeout => "Connection terminated due to link-layer procedure timeout",
                BledErrorCodes.LLInstantPassed => "Received link-layer control packet where instant was in the past",
                BledErrorCodes.ControllerBusy => "Operation was rejected because the controller is busy and unable to process the request",
                BledErrorCodes.UnacceptableConnectionInterval => "The Unacceptable Connection Interval error code indicates that the remote device terminated " +
"the connection because of an unacceptable connection interval",
                BledErrorCodes.DirectedAdvertisingTimeout => "Directed advertising completed without a connection being created",
                BledErrorCodes.MessageIntegrityCheckFailure => "Connection was terminated because the Message Integrity Check (MIC) failed on a received packet",
                BledErrorCodes.ConnectionFailedToBeEstablished => "LL initiated a connection but the connection has failed to be established. Controller did not " +
"receive any packets from remote end",
                BledErrorCodes.PasskeyEntryFailed => "The user input of passkey failed, for example, the user cancelled the operation",
                BledErrorCodes.OOBDataNotAvailable => "Out of Band data is not available for authentication",
                BledErrorCodes.AuthenticationRequirements => "The pairing procedure cannot be performed as authentication requirements cannot be met due " +
"to IO capabilities of one or both devices",
                BledErrorCodes.ConfirmValueFailed => "The confirm value does not match the calculated compare value",
                BledErrorCodes.PairingIsNotSupported => "Pairing is not supported by the device",
                BledErrorCodes.EncryptionKeySize => "The resultant encryption key size is insufficient for the security requirements of this device",
                BledErrorCodes.CommandNotSupported => "The SMP command received is not supported on this device",
                BledErrorCodes.UnspecifiedReason => "Pairing failed due to an unspecified reason",
                BledErrorCodes.RepeatedAttempts => "Pairing or authentication procedure is disallowed because too little time has elapsed " +
"since last pairing request or security request",
                BledErrorCodes.InvalidParameters => "The Invalid Parameters error code indicates: the command length is invalid or a parameter is " +
"outside of the specified range",
                BledErrorCodes.InvalidHandle => "The attribute handle given was not valid on this server",
                BledErrorCodes.ReadNotPermitted => "The attribute cannot be read",
                BledErrorCodes.WriteNotPermitted => "The attribute cannot be written",
                BledErrorCodes.InvalidPDU => "The attribute PDU was invalid",
                BledErrorCodes.InsufficientAuthentication => "The attribute requires authentication before it can be read or written",
                BledErrorCodes.RequestNotSupported => "Attribute Server does not support the request received from the client",
                BledErrorCodes.InvalidOffset => "Offset specified was past the end of the attribute",
                BledErrorCodes.InsufficientAuthorization => "The attribute requires authorization before it can be read or written",
                BledErrorCodes.PrepareQueueFull => "Too many prepare writes have been queueud",
                BledErrorCodes.AttributeNotFound => "No attribute found within the given attribute handle range",
                BledErrorCodes.AttributeNotLong => "The attribute cannot be read or written using the Read Blob Request",
                BledErrorCodes.InsufficientEncryptionKeySize => "The Encryption Key Size used for encrypting this link is insufficient",
                BledErrorCodes.InvalidAttributeValueLength => "The attribute value length is invalid for the operation",
                BledErrorCodes.UnlikelyError => "The attribute request that was requested has encountered an error that was unlikely, and therefore " +
"could not be completed as requested",
                BledErrorCodes.InsufficientEncryption => "The attribute requires encryption before it can be read or written",
                BledErrorCodes.UnsupportedGroupType => "The attribute type is not a supported grouping attribute as defined by a higher layer specification",
                BledErrorCodes.InsufficientResources => "Insufficient Resources to complete the request",
                BledErrorCodes.ApplicationErrorCodes => "Application error code defined by a higher layer specification",
                BledErrorCodes.UnknownError => "Unknown error or not specified by BLED",
                _ => "Unknown error [" + ((ushort)codes).ToString() + "] that cannot be specified",
            };
        }
    }
}
