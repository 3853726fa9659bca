/*
 * Runs two separate queues of up to 8 entries each, one for story dialogs and one for
 * notifications. Each queue is shown one entry at a time through a single panel. Add methods write
 * at the head. Update creates a panel when it is needed, moves to the next entry once the previous
 * panel has hidden and its showTime has reached 0, and disposes the panel when the queue is empty.
 * Only the dialog panel receives input.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;


namespace TractorTrails
{
	public class MessageScreen : FrontendScreen
	{
		protected MessageDialogPanel    	m_pMessageDialog;
		/// <summary>
		/// A ring buffer. Head is the next slot to write, tail is the next slot to read, and count
		/// is how many are queued. Both indexes wrap from 7 to 0.
		/// </summary>
		protected MessageDialogInfo[] 		m_pMessageDialogInfo = new MessageDialogInfo[ 8 ];
		protected int						m_msgDialogHead;
		protected int						m_msgDialogTail;
		protected int						m_msgDialogCount;
		
		protected MessageNotifyPanel    	m_pMessageNotify;
		/// <summary>
		/// A notification ring buffer with the same head, tail and count rules as the dialog queue.
		/// </summary>
		protected MessageNotifyInfo[] 		m_pMessageNotifyInfo = new MessageNotifyInfo[ 8 ];
		protected int						m_msgNotifyHead;
		protected int						m_msgNotifyTail;
		protected int						m_msgNotifyCount;
		
		/// <summary>
		/// Set by SetClearAllDialog so that the clear happens at the start of the next Update.
		/// </summary>
		protected bool						m_clearAllDialog;

		public MessageScreen()
		{
			m_pMessageDialog = null;
			
			for ( int i = 0; i < 8; i++ )
			{
				m_pMessageDialogInfo[ i ] = null;
			}
			
			m_msgDialogHead = 0;
			m_msgDialogTail = 0;
			m_msgDialogCount = 0;
			
			m_pMessageNotify = null;
			
			for ( int i = 0; i < 8; i++ )
			{
				m_pMessageNotifyInfo[ i ] = null;
			}
			
			m_msgNotifyHead = 0;
			m_msgNotifyTail = 0;
			m_msgNotifyCount = 0;
			
			m_clearAllDialog = false;
		}
		
		public override void Dispose()
		{
			if ( m_pMessageDialog != null )
			{
				m_pMessageDialog.Dispose();
				m_pMessageDialog = null;
			}
			
			for ( int i = 0; i < 8; i++ )
			{
				if ( m_pMessageDialogInfo[ i ] != null )
				{
					m_pMessageDialogInfo[ i ].Dispose();
					m_pMessageDialogInfo[ i ] = null;
				}
			}
			
			if ( m_pMessageNotify != null )
			{
				m_pMessageNotify.Dispose();
				m_pMessageNotify = null;
			}
			
			for ( int i = 0; i < 8; i++ )
			{
				if ( m_pMessageNotifyInfo[ i ] != null )
				{
					m_pMessageNotifyInfo[ i ].Dispose();
					m_pMessageNotifyInfo[ i ] = null;
				}
			}		
			
			base.Dispose();
		}
		
		
		public override void Update( float TElapse )
		{
			base.Update( TElapse );
			
			// The deferred clear runs before the queues are looked at, so nothing queued before it
			// gets shown.
			if ( m_clearAllDialog )
			{
				m_clearAllDialog = false;
				ClearAllDialogImmediately();
			}
			
			////////	Update Message Dialog	////////
			if ( m_msgDialogCount > 0 )
			{
				// An entry is taken either when the panel has just been created or when the
				// current panel is hidden and its showTime has run down to exactly 0. So a new
				// dialog never replaces one that is still visible or still fading.
				bool createDialog = false;
				
				if ( m_pMessageDialog == null ) 
				{
					m_pMessageDialog = new MessageDialogPanel();			
					m_pMessageDialog.SetParent( this );
					m_pMessageDialog.Create();

					createDialog = true;				
				}
				else if ( m_pMessageDialog != null && !m_pMessageDialog.m_show )
				{
					if ( m_pMessageDialog.m_showTime == 0.0f )
					{
						createDialog = true;
					}
				}
				
				if ( createDialog )
				{
					MessageDialogInfo pInfo = null;
					PopDialog( out pInfo );
			
					if ( m_pMessageDialog != null )
					{
						m_pMessageDialog.Setup( pInfo );
						m_pMessageDialog.Show();
					}
				}
			}
			else
			{
				// When the queue is empty, the panel is kept until it has hidden and finished,
				// then it is disposed.
				if ( m_pMessageDialog != null )
				{
					if ( m_pMessageDialog.m_show == false )
					{
						if ( m_pMessageDialog.m_showTime == 0.0f )
						{
							m_pMessageDialog.Dispose();
							m_pMessageDialog = null;
						}
					}
				}
			}
			
			////////	Update Message Notify	////////
			if ( m_msgNotifyCount > 0 )
			{
				// Follows the same rules as the dialog block above.
				bool createNotify = false;
				
				if ( m_pMessageNotify == null ) 
				{
					m_pMessageNotify = new MessageNotifyPanel();			
					m_pMessageNotify.SetParent( this );
					m_pMessageNotify.Create();

					createNotify = true;				
				}
				else if ( m_pMessageNotify != null && !m_pMessageNotify.m_show )
				{
					if ( m_pMessageNotify.m_showTime == 0.0f )
					{
						createNotify = true;
					}
				}
				
				if ( createNotify )
				{
					MessageNotifyInfo pInfo = null;
					PopNotify( out pInfo );
			
					if ( m_pMessageNotify != null )
					{
						m_pMessageNotify.Setup( pInfo );
						m_pMessageNotify.Show();
					}
				}
			}
			else
			{
				if ( m_pMessageNotify != null )
				{
					if ( m_pMessageNotify.m_show == false )
					{
						if ( m_pMessageNotify.m_showTime == 0.0f )
						{
							if ( m_pMessageNotify != null )
							{
								m_pMessageNotify.Dispose();
							}
							m_pMessageNotify = null;
						}
					}
				}
			}
			
			// The panels are updated after any Setup and Show from this frame, so a newly shown
			// entry starts animating right away.
			if ( m_pMessageNotify != null )
			{
				m_pMessageNotify.Update( TElapse );
			}
			
			if ( m_pMessageDialog != null )
			{
				m_pMessageDialog.Update( TElapse );
			}
		}
		
		public override void UpdateMatrix()
		{
			if ( m_pMessageDialog != null )
			{
				m_pMessageDialog.SetUpdate();
			}
			
			if ( m_pMessageNotify != null )
			{
				m_pMessageNotify.SetUpdate();
			}			
		}
		
		public override void UIDraw( int layer )
		{
			// Each panel draws only on its own layer: dialogs on DIALOG_FRAMES and notifications
			// on SOCIAL_FRAMES.
			if ( layer == GameDefines.LAYER_UI_DIALOG_FRAMES )
			{
				if ( m_pMessageDialog != null )
				{
					m_pMessageDialog.DrawFrame();
				}
			}
			else if ( layer == GameDefines.LAYER_UI_SOCIAL_FRAMES )
			{
				if ( m_pMessageNotify != null )
				{
					m_pMessageNotify.DrawFrame();
				}
			}
		}
		
		public override void TouchRemoved( int index, OEVector2 pPos )
		{
			// Notifications get no touch input. Only the dialog panel does.
			if ( m_pMessageDialog != null )
			{
				m_pMessageDialog.TouchRemoved( index, pPos );
			}
		}
		
		public override void TouchBtnPressed( GameObjectSpriteBtn pBtn )
		{
			if ( m_pMessageDialog != null )
			{
				m_pMessageDialog.TouchBtnPressed( pBtn );
			}			
		}
		
		///////////////////////////////////////////////////////////////////////////
		///////////////////////	Message Dialog	///////////////////////////////
		///////////////////////////////////////////////////////////////////////////
		public bool IsShowingDialog()
		{
			// Returns true as long as the panel object exists, which includes after it hides and
			// until Update disposes it.
			if ( m_pMessageDialog != null )
			{
				return true;
			}
			
			return false;
		}
		
		public DialogID GetCurrentDialogID()
		{
			if ( m_pMessageDialog != null )
			{
				MessageDialogInfo pDialogInfo = m_pMessageDialog.GetDialogInfo();
				if ( pDialogInfo != null )
				{
					return (DialogID)( pDialogInfo.ID );
				}
			}
			
			return DialogID.None;
		}
		
		public bool AddDialog( float delayTime, int ID, MessageDialogTexts pDialog, MessageCharType charType, int charRegion, bool showQuestion, bool canNext, bool canClose )
		{
			// When 8 entries are already queued, the dialog is rejected and false is returned.
			if ( m_msgDialogCount >= 8 ) return false;
			
			if ( m_pMessageDialogInfo[ m_msgDialogHead ]	== null )
			{
				MessageDialogInfo pInfo = new MessageDialogInfo();
			
				pInfo.ID = ID;
				pInfo.delayTime = delayTime;
			
				// All 8 text slots are copied, not just textCount of them.
				for ( int i = 0; i < 8; i++ )
				{
					pInfo.dialog.text[ i ] = pDialog.text[ i ];
				}
				pInfo.dialog.textCount = pDialog.textCount;

				pInfo.charType = charType;
				pInfo.charRegion = charRegion;
				pInfo.showQuestion = showQuestion;
				pInfo.canNext = canNext;
				pInfo.canClose = canClose;
							
				m_pMessageDialogInfo[ m_msgDialogHead ] = pInfo;
				// For example, writing at slot 7 moves head to 8, which wraps to 0.
				m_msgDialogHead++;
				
				if ( m_msgDialogHead >= 8 )
				{
					m_msgDialogHead = 0;
				}
				
				m_msgDialogCount++;
			}
			
			return true;
		}
		
		public bool PopDialog( out MessageDialogInfo pInfoOut )
		{
			// Returns false with a null output when the queue is empty. Otherwise it takes the
			// tail entry, calls Dispose on it, clears the slot and moves tail forward with the
			// same wrap.
			pInfoOut = null;
			
			if ( m_msgDialogCount == 0 ) return false;
			
			////	!< Pop the dialog
			if ( m_pMessageDialogInfo[ m_msgDialogTail ]	!= null )
			{
				pInfoOut = m_pMessageDialogInfo[ m_msgDialogTail ];
				m_pMessageDialogInfo[ m_msgDialogTail ].Dispose();
				m_pMessageDialogInfo[ m_msgDialogTail ] = null;
				
				m_msgDialogTail++;
				
				if ( m_msgDialogTail >= 8 )
				{
					m_msgDialogTail = 0;
				}
				
				m_msgDialogCount--;
				if ( m_msgDialogCount < 0 )
				{
					m_msgDialogCount = 0;
					OEUtils.Log( "MessageScreen: m_msgDialogCount < 0!" );
				}
			}
			
			return true;
		}
		
		public void SetClearAllDialog()
		{
			// Only sets the flag. The clear itself happens in the next Update.
			m_clearAllDialog = true;
		}
		
		public void ClearAllDialogImmediately()
		{
			// Disposes the dialog panel and every queued dialog and resets the ring to empty.
			// Notifications are left alone.
			if ( m_pMessageDialog != null )
			{
				if ( m_pMessageDialog != null )
				{
					m_pMessageDialog.Dispose();
				}
				m_pMessageDialog = null;
			}
			
			for ( int i = 0; i < 8; i++ )
			{
				if ( m_pMessageDialogInfo[ i ] != null )
				{
					m_pMessageDialogInfo[ i ].Dispose();
					m_pMessageDialogInfo[ i ] = null;
				}
			}
			
			m_msgDialogHead = 0;
			m_msgDialogTail = 0;
			m_msgDialogCount = 0;
		}		
		
		///////////////////////////////////////////////////////////////////////////
		///////////////////////	Message Notify	///////////////////////////////
		//////////////////////////////////////////////////////////////////////////
		public bool AddNotify( string message, int iconRegion, MessageNotifyType type )
		{
			// Follows the same ring rules as AddDialog. Returns false when 8 notifications are
			// queued.
			if ( m_msgNotifyCount >= 8 ) return false;
			
			if ( m_pMessageNotifyInfo[ m_msgNotifyHead ]	== null )
			{
				MessageNotifyInfo pInfo = new MessageNotifyInfo();
				pInfo.message = string.Format( "{0}", message );
				pInfo.iconRegion = iconRegion;
				pInfo.type = type;
				m_pMessageNotifyInfo[ m_msgNotifyHead ] = pInfo;
				m_msgNotifyHead++;
				
				if ( m_msgNotifyHead >= 8 )
				{
					m_msgNotifyHead = 0;
				}
				
				m_msgNotifyCount++;
			}
			
			return true;
		}
		
		public bool PopNotify( out MessageNotifyInfo pInfoOut )
		{
			// Empties the notification queue in the same order and way as PopDialog.
			pInfoOut = null;
			
			if ( m_msgNotifyCount == 0 ) return false;
			
			////	!< Pop the notify
			if ( m_pMessageNotifyInfo[ m_msgNotifyTail ]	!= null )
			{
				pInfoOut = m_pMessageNotifyInfo[ m_msgNotifyTail ];
				m_pMessageNotifyInfo[ m_msgNotifyTail ].Dispose();
				m_pMessageNotifyInfo[ m_msgNotifyTail ] = null;
				
				m_msgNotifyTail++;
				
				if ( m_msgNotifyTail >= 8 )
				{
					m_msgNotifyTail = 0;
				}
				
				m_msgNotifyCount--;
				if ( m_msgNotifyCount < 0 )
				{
					m_msgNotifyCount = 0;				
					OEUtils.Log( "MessageScreen: m_msgNotifyCount < 0!" );
				}
			}
			
			return true;
		}
	}
}
