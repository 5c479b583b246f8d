/*
 * Extension methods on IglaSession that read and reset autostart settings on the UIM destination.
 * Most methods build a SettingReadRequest or SettingWriteRequest and pass it to the session's
 * GetParamAsync or SetParamAsync. The IN, OUT and STD triggers share two private helpers: one
 * reads the raw bytes, the other writes the one-byte EmptyData payload to reset them.
 * GetAutostartOutV2B skips those session calls: it reconnects, sends a GetStatusV2 command on the
 * device, takes the next queued response, and turns the decoded TRG value into a bool or an error.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Transport;
using Author.GlobalConf;
using DORNEVAN.Common;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal static class IglaSessionAutostartService
    {
        /// <summary>
        /// A one-element array whose only byte is 0, sent as the payload of every reset; by
        /// SetAutostartOut's description, a zero first byte is the case that clears the cached
        /// OUTPUT flag.
        /// </summary>
        private static readonly byte[] EmptyData = new byte[1];

        /// <summary>
        /// Reads the autostart descriptor as a UInt32 parameter from the UIM destination.
        /// </summary>
        public static async ValueTask<Result<UInt32>> GetAutostartDescriptorId(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            var request = new SettingReadRequest<UInt32>()
            {
                Destination = DEST_CODE.UIM,
                Parameter = PARAM_ID.PARAM_ID_UIM_CCD_Autostart
            };

            var result = await session.GetParamAsync(request, cancellationToken).ConfigureAwait(false);

            // Both branches rely on implicit conversions to Result<UInt32>: the value on success,
            // the read's exception on failure.
            return result
                ? result.Value.Data
                : result.Exception;
        }

        /// <summary>
        /// Получает состояние INPUT
        /// </summary>
        public static ValueTask<Result<byte[]>> GetAutostartIn(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            // Any read failure reaches the caller as an empty array, not as an error (see
            // GetAutostartStatusByParam).
            return GetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_IN, cancellationToken);
        }

        /// <summary>
        /// Сбрасывает состояние INPUT
        /// </summary>
        public static ValueTask<Result> ResetAutostartIn(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            // Resets by writing the single zero byte of EmptyData to the TRG_IN parameter; the
            // write's Result is returned unchanged.
            return SetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_IN, cancellationToken);
        }

        /// <summary>
        /// Получает состояние OUTPUT
        /// </summary>
        public static ValueTask<Result<byte[]>> GetAutostartOut(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            return GetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_OUT, cancellationToken);
        }

        /// <summary>
        /// Сбрасывает состояние OUTPUT
        /// </summary>
        public static ValueTask<Result> ResetAutostartOut(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            return SetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_OUT, cancellationToken);
        }

        /// <summary>
        /// Получает состояние STD
        /// </summary>
        public static ValueTask<Result<byte[]>> GetAutostartStd(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            return GetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_STD, cancellationToken);
        }

        /// <summary>
        /// Сбрасывает состояние STD
        /// </summary>
        public static ValueTask<Result> ResetAutostartStd(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            return SetAutostartStatusByParam(session, PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_STD, cancellationToken);
        }

        /// <summary>
        /// Получение режима ОЗ
        /// </summary>
        public static async ValueTask<Result<AZ_CTL_MODE>> GetAzCtlMode(
            this IglaSession session,
            CancellationToken cancellationToken = default)
        {
            var request = new SettingReadRequest<AZ_CTL_MODE>()
            {
                Destination = DEST_CODE.UIM,
                Parameter = PARAM_ID.PARAM_ID_UIM_AUTOSTART_MODE
            };

            // Unlike the other awaits here, this one omits ConfigureAwait(false), so the rest of
            // the method resumes on the captured context if there is one.
            var result = await session.GetParamAsync(request, cancellationToken);

            // The failure branch wraps the exception explicitly with Result.Error<AZ_CTL_MODE>,
            // where the other methods use implicit conversion.
            return result
                ? result.Value.Data
                : Result.Error<AZ_CTL_MODE>(result.Exception);
        }

        /// <summary>
        /// Устанавливает значение OUTPUT:
        /// если 1й байт равен 0, то сбрасывает кэшированный в памяти признак,
        /// чтобы для следующей серии контролей на ОЗ взять со входа ОЗ
        /// любое другое значение будет записано в область памяти под OUTPUT;
        /// пользователю рекомендуется заполнить этот регистр нулями
        /// </summary>
        public static async ValueTask<Result> SetAutostartOut(
            this IglaSession session,
            byte[] input,
            CancellationToken cancellationToken = default)
        {
            // A token that is already cancelled becomes a failed Result carrying
            // OperationCanceledException, so nothing is sent and nothing is thrown.
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }

            // The caller's bytes are sent as they are, with no length or content check here; the
            // documented reset case depends on the caller passing 0 as the first byte.
            var request = new SettingWriteRequest()
            {
                Destination = DEST_CODE.UIM,
                Parameter = PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_OUT,
                Data = input
            };

            return await session.SetParamAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the OUTPUT trigger through a direct UIMP20 GetStatusV2 exchange and returns true
        /// for set, false for reset, or a failed Result for any other device answer. The bytes
        /// parameter is not read by this method.
        /// </summary>
        public static async ValueTask<Result<bool>> GetAutostartOutV2B(
            this IglaSession session,
            byte[] bytes,
            CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }

            // Задействуем технику протокола UIMP20 на операцию геттер 
            var reconnectResult = await session.ReconnectAsync(false, cancellationToken);
            // A failed reconnect becomes an InvalidOperationException, with the reconnect's
            // exception kept as the inner exception.
            if (!reconnectResult)
            {
                return new InvalidOperationException(
                    "Unable to connect to device",
                    reconnectResult.Exception);
            }

            // Source and destination come from the session's overrides, with UIM as the
            // destination when OverrideDestType is null; the command is addressed to the DEBUG
            // group and asks for the TRG_OUT parameter.
            var commandBody = new GetStatusV2<PARAM_ID>(
                sourceId: new(session.OverrideSourceCode),
                destId: new(session.OverrideDestType ?? DEST_CODE.UIM),
                devId: CMD_GROUP_ID.DEBUG,
                paramId: PARAM_ID.PARAM_ID_UIM_AUTOSTART_TRG_OUT);

            var dev = session.Device;

            var sendCommand = PrepareCommand.FromStruct(dev, commandBody);
            // The send is bounded by DeviceTimings.Default.SendTimeout; a failure is wrapped with
            // the send exception as its inner exception.
            var commandResult = await dev.SendPreparedCommandAsync(
                sendCommand,
                DeviceTimings.Default.SendTimeout,
                cancellationToken);

            if (!commandResult)
            {
                return new InvalidOperationException(
                    "Packet lost while sending request to device",
                    commandResult.Exception);
            }

            // This takes the next response in the device's queue within WaitResponseTimeout. It is
            // treated as the reply to this command, so any other message arriving first would be
            // parsed in its place. The wait's exception is not carried into the error.
            var responseResult = await dev.Responses
                .WaitNextAsync(DeviceTimings.Default.WaitResponseTimeout, cancellationToken);
            if (!responseResult)
            {
                return new InvalidOperationException("Packet lost while waiting for response from device");
            }

            // The prepass is built from the header of the command just sent, so the response
            // header is processed against that request. ByteMappedParser then maps the payload to
            // a TRG value, and any failure in either stage surfaces through response.Exception.
            var response = new DeserializationPipeline<
                        UIMP20HeaderPrepass<PARAM_ID>,
                        ByteMappedParser<TRG>,
                        TRG>(
                new UIMP20HeaderPrepass<PARAM_ID>(in commandBody.Header),
                default)
                .Deserialize((Span<byte>)responseResult.Value);

            if (!response)
            {
                return Result.Error<bool>(response.Exception);
            }

            // Only CHECK_SET and CHECK_RESET give a value. Other TRG members, or any unmapped
            // byte, become NotSupportedException or InvalidOperationException.
            return response.Value switch
            {
                TRG.CHECK_SET => true,
                TRG.CHECK_RESET => false,
                TRG.CHECK_UNVAILABLE_ON_PLATFORM => new NotSupportedException(
                    "Unable to read status because, it's unavalilable on current platform"),
                TRG.ERROR => new InvalidOperationException(
                    "Unable to read status, because of some weird error on device"),
                _ => new InvalidOperationException("Unknown error while reading status")
            };
        }

        /// <summary>
        /// Shared reset path: writes EmptyData to the given trigger parameter on UIM.
        /// </summary>
        private static async ValueTask<Result> SetAutostartStatusByParam(
            IglaSession session,
            PARAM_ID paramId,
            CancellationToken cancellationToken)
        {
            var request = new SettingWriteRequest()
            {
                Destination = DEST_CODE.UIM,
                Parameter = paramId,
                Data = EmptyData
            };

            return await session.SetParamAsync(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared read path for the trigger parameters. It uses the untyped SettingReadRequest, so
        /// Data is the raw byte payload.
        /// </summary>
        private static async ValueTask<Result<byte[]>> GetAutostartStatusByParam(
            IglaSession session,
            PARAM_ID paramId,
            CancellationToken cancellationToken)
        {
            var request = new SettingReadRequest()
            {
                Destination = DEST_CODE.UIM,
                Parameter = paramId
            };

            var result = await session.GetParamAsync(request, cancellationToken).ConfigureAwait(false);
            // On failure this returns a successful Result holding an empty array, so callers
            // cannot tell a failed read apart from an empty payload.
            return result
                ? result.Value.Data
                : Array.Empty<byte>();
        }
    }
}
