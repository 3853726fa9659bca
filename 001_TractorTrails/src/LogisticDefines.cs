/*
 * Declares an empty LogisticDefines class with only a parameterless constructor.
 */
namespace TractorTrails
{
	public class LogisticDefines
	{
		public LogisticDefines()
		{	
		}
	}
}
