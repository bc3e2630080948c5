/*
 * Holds two short sentinels: UndefInt is short.MinValue + 1, which is -32767, and UnKnown is 0.
 */
namespace Privevex.Noah.ExternalComponents
{
	public class Constants
	{

		public const short UndefInt = short.MinValue + 1;

		public const short UnKnown = 0;
	}
}
