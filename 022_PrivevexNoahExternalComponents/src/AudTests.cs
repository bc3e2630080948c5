/*
 * Describes one audiogram test definition as a set of int arrays, one per measurement attribute,
 * together with an ear, a ComplexTestType and a masking function. Two Validate overloads take the
 * attributes of a measured point, one shaped for tone points and one for speech points. Static
 * helpers take masking values together with the masking signal type and output arrays.
 */
using System.Xml.Schema;

namespace Privevex.Noah.ExternalComponents
{
	public class AudTests
	{

		public TMaskingFunc maskingtest;

		public int[] tpointstatus;
		public int[] tStimulusSignalType;
		public int[] tStimulusSignalOutput;
		public int[] tpresenttype;
		public int[] tauxparam1;
		public int[] tspeechthresholdtype;
		public int[] tMaskingSignalType;
		public int[] tMaskingSignalOutput;
		public int[] thiconditions1;
		public Ear ear;
		public ComplexTestType tt;
	

		
		/// <summary>
		/// Tone overload: takes the point status, the stimulus and masking signal type and output,
		/// the presentation type, a THICondition, a dB weighting for each signal, and the masking
		/// frequency and level.
		/// </summary>
		public bool Validate(TPointStatus tps, TSignalType tst1, TSignalOutput tso1, TPresentType tpt1, TSignalType tst2,
									TSignalOutput tso2, THICondition hic, TdBWeighting stimulusdBWeighting, TdBWeighting maskingdBWeighting,
									int MaskFreq, int MaskLevel)
		{
			return true;
		}
		
		/// <summary>
		/// Speech overload: a score percentage and a TAUXParm take the place of the point status
		/// and presentation type, and two intensities take the place of the masking frequency and
		/// level.
		/// </summary>
		public bool Validate(int ScorePct, TSignalType tst1, TSignalOutput tso1, TAUXParm tap1, TSignalType tst2,
									TSignalOutput tso2, THICondition hic, TdBWeighting stimulusdBWeighting, TdBWeighting maskingdBWeighting,
									int Intensity1, int Intencity2)
		{
			return true;
		}


		private static bool IsValid(int e, int[] vals)
		{
			return true;
		}

		/// <summary>
		/// All four helpers share one shape: two level values, then the masking signal type and
		/// output, each paired with an int array. The speech pair takes intensities where the tone
		/// pair takes masking frequency and level.
		/// </summary>
		internal static bool HasMaskingValues(int MaskFreq, int MaskLevel,
														  int tst2, int[] MaskingSignalType,
														  int tso2, int[] tMaskingSignalOutput)
		{
			return true;
		}

		internal static bool HasNoMaskingValues(int MaskFreq, int MaskLevel,
																int tst2, int[] MaskingSignalType,
																int tso2, int[] tMaskingSignalOutput)
		{
			return true;
		}

		internal static bool HasSpeechMaskingValues(int Intensity1, int Intensity2,
														  int tst2, int[] MaskingSignalType,
														  int tso2, int[] tMaskingSignalOutput)
		{
			return true;
		}

		internal static bool HasNoSpeechMaskingValues(int Intensity1, int Intensity2,
																int tst2, int[] MaskingSignalType,
																int tso2, int[] tMaskingSignalOutput)
		{
			return true;
		}

	}
}
