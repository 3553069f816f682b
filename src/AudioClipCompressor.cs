using UnityEngine;
using System;
using System.IO;
using Ionic.Zlib;

/// <summary>
/// Packs a voice clip for the wire: 8000 Hz mono, 16-bit little-endian PCM, gzipped. The packed
/// bytes carry no header, so the reader must know the rate and channel count.
/// </summary>
public class AudioClipCompressor
{
	/// <summary>
	/// Rate and channel count of the packed PCM.
	/// </summary>
	private const int FREQUENCY	= 8000;
	private const int CHANNELS	= 1;

	/// <summary>
	/// The clip is mixed down to mono and resampled to 8000 Hz when it is not already, then each
	/// sample is multiplied by gain and clipped to the 16-bit range.
	/// </summary>
	public static byte[] CompressAudioClip(AudioClip clip, float gain)
	{
		if (!clip)
		{
			throw new NullReferenceException("clip");
		}

		float[] aryData = new float[clip.samples * clip.channels];
		clip.GetData(aryData, 0);

		float[] aryMono = ToMono(aryData, clip.channels);
		float[] arySample = Resample(aryMono, clip.frequency, FREQUENCY);

		byte[] aryPCM = new byte[arySample.Length * 2];
		for (int i = 0; i < arySample.Length; ++i)
		{
			short value = ToShort(arySample[i] * gain);
			aryPCM[i * 2] = (byte)(value & 0xFF);
			aryPCM[i * 2 + 1] = (byte)((value >> 8) & 0xFF);
		}

		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress, CompressionLevel.BestCompression, true))
			{
				gzip.Write(aryPCM, 0, aryPCM.Length);
			}
			return output.ToArray();
		}
	}

	/// <summary>
	/// Unpacks bytes made by CompressAudioClip into a clip of the given channel count and rate,
	/// each sample multiplied by gain. Interleaved samples are read as they are, so channels and
	/// frequency must be what the sender packed (1 and 8000).
	/// </summary>
	public static AudioClip DecompressAudioClip(byte[] data, int channels, bool threeD, int frequency, float gain)
	{
		if (data == null || data.Length == 0)
		{
			throw new ArgumentException("no sound data");
		}
		if (channels < 1)
		{
			throw new ArgumentException("channels");
		}

		byte[] aryPCM;
		using (MemoryStream input = new MemoryStream(data))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (MemoryStream output = new MemoryStream())
		{
			gzip.CopyTo(output);
			aryPCM = output.ToArray();
		}

		// A trailing half sample or half frame is dropped.
		int nFrames = aryPCM.Length / 2 / channels;
		float[] arySample = new float[nFrames * channels];
		for (int i = 0; i < arySample.Length; ++i)
		{
			short value = (short)(aryPCM[i * 2] | (aryPCM[i * 2 + 1] << 8));
			arySample[i] = Clamp(value / 32768f * gain);
		}

		AudioClip clip = AudioClip.Create("voice", nFrames, channels, frequency, threeD, false);
		clip.SetData(arySample, 0);
		return clip;
	}

	private static float[] ToMono(float[] aryData, int nChannels)
	{
		if (nChannels <= 1)
		{
			return aryData;
		}

		float[] aryMono = new float[aryData.Length / nChannels];
		for (int i = 0; i < aryMono.Length; ++i)
		{
			float sum = 0f;
			for (int c = 0; c < nChannels; ++c)
			{
				sum += aryData[i * nChannels + c];
			}
			aryMono[i] = sum / nChannels;
		}
		return aryMono;
	}

	/// <summary>
	/// Linear interpolation between neighbouring samples.
	/// </summary>
	private static float[] Resample(float[] arySample, int nFrom, int nTo)
	{
		if (nFrom == nTo || nFrom <= 0 || arySample.Length == 0)
		{
			return arySample;
		}

		int nCount = (int)((long)arySample.Length * nTo / nFrom);
		float[] aryOut = new float[nCount];
		double step = (double)nFrom / nTo;
		for (int i = 0; i < nCount; ++i)
		{
			double pos = i * step;
			int n = (int)pos;
			float t = (float)(pos - n);
			float a = arySample[Math.Min(n, arySample.Length - 1)];
			float b = arySample[Math.Min(n + 1, arySample.Length - 1)];
			aryOut[i] = a + (b - a) * t;
		}
		return aryOut;
	}

	private static float Clamp(float value)
	{
		return value > 1f ? 1f : (value < -1f ? -1f : value);
	}

	private static short ToShort(float value)
	{
		return (short)Math.Round(Clamp(value) * 32767f);
	}
}
