/*
 * Declares an empty camera class and an empty CSharpCommon namespace.
 */
namespace GarnoLio
{
	public class SimpleCamera
	{
	}
}

namespace CSharpCommon
{
}
