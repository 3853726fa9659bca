/*
 * Small integer table: two counts and a fixed 64-entry data array, all of which Init sets back to
 * zero.
 */
namespace TractorTrails
{
    public class TileTable
    {
        public int xCount;
        public int yCount;
        public int[] data = new int[64];
        public void Init()
        {
            xCount = 0;
            yCount = 0;
            for ( int i = 0; i < 64; i++ )
            {
                data[i] = 0;
            }
        }
    }
}
