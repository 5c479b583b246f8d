/*
 * Deserialization stages for device bytes: a pre-pass takes a mutable span and yields a read-only
 * one, user-data processors parse that span, and pipelines deserialize a whole buffer.
 */
using System;

using DORNEVAN.Common;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization;

interface IPrePassProcessor
{
    OptimizedResult<ReadOnlySpan<byte>> Execute(Span<byte> bytes);
}

interface IUserDataProcessor
{
    Result Execute(ReadOnlySpan<byte> bytes);
}

interface IUserDataProcessor<TStruct>
{
    Result<TStruct> Execute(ReadOnlySpan<byte> bytes);
}

interface IDeserailizationPipeline
{
    Result Deserialize(Span<byte> data);
}

interface IDeserailizationPipeline<TResult>
{
    Result<TResult> Deserialize(Span<byte> data);
}
