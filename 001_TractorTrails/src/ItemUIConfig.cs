/*
 * Holds settings for an item UI: up to eight item type ids, how many are used, a mode and whether
 * removal from equipped is allowed; Init resets these to zeros, Use and true.
 */
namespace TractorTrails
{
    public class ItemUIConfig
    {
        public int[] itemType = new int[8];
        public int itemCount;
        public ItemUIModeType modeType;
        public bool canRemoveFromEquipped;

        public ItemUIConfig()
        {
            Init();
        }

        public void Dispose()
        {
        }

        public void Init()
        {
            const int iNumItemIDs = 8;
            
            for (int i = 0; i < iNumItemIDs; ++i)
            {
                itemType[i] = 0;
            }

            itemCount = 0;
            modeType = ItemUIModeType.Use;

            canRemoveFromEquipped = true;
        }
    }
}
