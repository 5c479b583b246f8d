/*
 * Immutable outcome of a device read or write: a success flag, the raw bytes, an access right and
 * a data type. InvalidResult builds a failure with empty data, disabled access and the STRING
 * type.
 */
using System;
using System.Linq;
using Author.GlobalConf;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class InteropResult
	{
		public bool Success { get; }
		public byte[]Data { get; }
		public PARAM_ACCESS_TYPE Access { get; }
		public PARAM_DATA_TYPE Type { get; }

		public InteropResult(bool success, byte[] data, PARAM_ACCESS_TYPE access, PARAM_DATA_TYPE type)
		{
			Success = success;
			Data = data;
			Access = access;
			Type = type;
		}

		public static InteropResult InvalidResult()
		{
			return new InteropResult(false, Array.Empty<byte>(), PARAM_ACCESS_TYPE.ACCESS_DISABLE, PARAM_DATA_TYPE.STRING);
		}

		public static InteropResult ValidResult(byte[] data, PARAM_ACCESS_TYPE access, PARAM_DATA_TYPE type)
		{
			return new InteropResult(true, data, access, type);
		}

		/// <summary>
		/// Returns false when either array is null. Otherwise the two arrays are compared byte by
		/// byte, so their lengths must match, and two empty arrays count as the same.
		/// </summary>
		public bool IsSameData(byte[] data)
		{
			if(data == null)
			{
				return false;
			}

			if(Data == null)
			{
				return false;
			}

			return Data.SequenceEqual(data);
		}
	}
}
