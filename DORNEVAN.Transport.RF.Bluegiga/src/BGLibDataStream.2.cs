/*
 * Adapts a BGLib instance to IDataStream so bytes read from the port are handed straight to its
 * parser; disposal does nothing.
 */
using System;
using DORNEVAN.Common;
using Bluegiga;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal class BGLibDataStream : IDataStream
{
	private readonly BGLib bglib;

	public BGLibDataStream(BGLib bglib)
	{
		this.bglib = bglib ?? throw new ArgumentNullException("bglib");
	}

	public void ReceiveData(ReadOnlySpan<byte> bytesRead)
	{
		bglib.Parse(bytesRead);
	}

	public void Dispose()
	{
	}
}
