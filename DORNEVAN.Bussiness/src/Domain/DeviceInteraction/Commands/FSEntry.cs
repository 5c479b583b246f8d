/*
 * Immutable description of one file-system entry: its kind, name and length.
 */
using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands
{
	public sealed class FSEntry
	{
		public FSEntryType Type { get; init; }
		public string Name { get; init; }
		public int Length { get; init; }
	}
}
