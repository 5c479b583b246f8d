/*
 * Receives read bytes as a span valid only during the call.
 */
using System;

namespace DORNEVAN.Common;

public interface IDataStream
{
  public void ReceiveData(ReadOnlySpan<byte> bytesRead);
}
