/*
 * Products numbered implicitly from 0 to 3; MAX, at 4, is their count.
 */
namespace TractorTrails
{
	public enum IAP_PRODUCT
		{
			COINPACK1 = 0,
			COINPACK2,
			COINPACK3,
			UNLOCKLEVELS,
			MAX,
		};
}
