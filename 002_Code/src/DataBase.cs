/*
 * Base type with an empty virtual Dispose, and a plain record of texture-animation frame range and
 * looping.
 */
namespace GarnoLio
{
	public class DataBase
	{
		public virtual void Dispose()
		{
		}
	}

	public class DataTextureAnim : DataBase
	{
		public int frameIDFrom;
		public int frameIDTo;
		public float animTimeMax;
		public bool loop;
		public int loopCount;
		public bool loopReverse;
		public int loopReverseCount;
	}
}
