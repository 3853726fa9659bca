/*
 * Acts as a purchase backend that does nothing: every virtual member is empty or reports false. A
 * caller therefore sees purchases as unsupported, nothing as purchased and no price, unless a
 * derived class overrides these members.
 */
using GarnoLio;

namespace TractorTrails
{
    public class IAPManager
    {
        public IAPManager()
        {
        }

        public virtual void         Dispose()
		{
		}

        public virtual bool         CanSupportIAP()
        {
            return false;
        }

        public virtual void         Update( float TElapse )
        {
        }

        public virtual void         ActivatePurchase( int productID )
        {
        }

        public virtual bool         IsPurchased( int productID )
        {
            return false;
        }

        public virtual void         RestorePurchases()
        {
        }

        public virtual void         GetProductInfo()
        {
        }

		public virtual bool			GetProductCost( int productID, out string pPriceOut )
		{
            // The out price is set to a 64-character string of '\0' before returning false, so
            // callers get a non-null value here.
            pPriceOut = new string( new char[ 64 ] );
			return false;
		}

        public virtual void         ProductChangedState( string pProductID, int newState )
        {
        }

        public virtual void         Error( string pProductID, int requestType, int errorCode )
        {
        }
    }
}
