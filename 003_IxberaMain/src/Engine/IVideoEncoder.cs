/*
 * Declares an encoder entity with frame rate, resolution, thread, codec, quality and argument
 * settings, Start, AddFrame and End calls, RetrieveData taking a caller-supplied byte array, and
 * ErrorFlag and LastError for failures.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Engine
{
	public interface IVideoEncoder:
		IEntity
	{
		UInt64 Framerate { get; set; }
		Natural2 Resolution { get; set; }
		UInt64 ThreadCount { get; set; }
		VideoCodecType Codec { get; set; }
		VideoEncoderQuality Quality { get; set; }
		String Arguments { get; set; }
		UInt64 DataSize { get; }
		Boolean Started { get; }
		Boolean ErrorFlag { get; }
		String LastError { get; }

		void RetrieveData(Byte[] data);
		void AddFrame(ITexture2d texture);
		void Start();
		void End();
	}
}
