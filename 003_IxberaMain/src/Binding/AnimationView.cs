using System;
using System.Collections;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Binding
{
	/// <summary>
	/// Plays the frames laid out in a texture, each of FrameResolution pixels, at FrameRate frames
	/// per second; Frame is the one shown.
	/// </summary>
	public sealed class AnimationView : Feature
	{
		private UInt64 _frame;

		private Boolean _playing;

		public ITexture2d Texture { get; }

		public Natural2 FrameResolution { get; }

		public UInt64 FrameCount { get; }

		public UInt64 FrameRate { get; }

		public Double Scale { get; }

		public UInt64 Frame
		{
			get => _frame;
			private set => Set(ref _frame, value);
		}

		public Boolean Playing
		{
			get => _playing;
			private set => Set(ref _playing, value);
		}

		/// <summary>
		/// Plays on from the frame shown; a routine still running from before a pause goes on.
		/// </summary>
		public void Start()
		{
			if (Playing) return;

			Playing = true;
			if (_playback == null)
			{
				_playback = Coroutine.Run(PlaybackRoutine, nameof(PlaybackRoutine));
			}
		}

		public void Pause()
		{
			Playing = false;
		}

		public void Stop()
		{
			Playing = false;
			Frame = 0;
		}

		private CoroutineTask _playback;

		private IEnumerator PlaybackRoutine(ICoroutineExecution execution)
		{
			while (Playing)
			{
				yield return Coroutine.Wait(1000 / System.Math.Max(FrameRate, 1ul));

				if (Playing && (FrameCount > 0))
				{
					Frame = (Frame + 1) % FrameCount;
				}
			}
			_playback = null;
		}

		public AnimationView(ITexture2d texture, Natural2 frameResolution, UInt64 frameCount, UInt64 frameRate, Double scale)
		{
			Texture = texture;
			FrameResolution = frameResolution;
			FrameCount = frameCount;
			FrameRate = frameRate;
			Scale = scale;
		}
	}
}
