/*
 * Creates scripted dialogs one frame after they are asked for. Show stores a single pending
 * request. The next Update loads Dialogs.xml, finds the matching Dialog entry and queues one
 * message per Character child on the MessageScreen. Clear empties that screen and drops the
 * pending request.
 */
using System;
using System.IO;
using System.Xml;
using GarnoLio;

namespace TractorTrails
{
	public class DialogManager
	{
		/// <summary>
		/// The pending request. DialogID.None means nothing is waiting.
		/// </summary>
		protected DialogID		m_cachedDialogID;
		protected float			m_cachedDelayTime;
		protected bool			m_cachedForceCanClose;
		
		public DialogManager()
		{
			m_cachedDialogID = DialogID.None;
			m_cachedDelayTime = 0;
			m_cachedForceCanClose = false;
		}
		
		public virtual void Dispose()
		{
			
		}
		
		public void Clear()
		{
			// If there is no message screen, this returns before the pending request is dropped,
			// so the next Update still creates it.
			MessageScreen pScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pScreen == null ) return;

			pScreen.ClearAllDialogImmediately();
			
			m_cachedDialogID = DialogID.None;
			m_cachedDelayTime = 0;
		}
		
		public void Update( float TElapse )
		{
			// Uses up the pending request, so each Show produces at most one CreateDialog.
			if ( m_cachedDialogID != DialogID.None )
			{
				CreateDialog( m_cachedDialogID, m_cachedDelayTime, m_cachedForceCanClose );
				m_cachedDialogID = DialogID.None;
				m_cachedDelayTime = 0;
			}
		}
		
		public DialogID GetCurrentDialogID()
		{
			MessageScreen pScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pScreen != null )
			{
				return pScreen.GetCurrentDialogID();
			}
			
			return DialogID.None;
		}
		
		public void Show( DialogID dialogID, float delayTime, bool forceCanClose = false )
		{
			// Only stores the request. A second call before the next Update replaces the first.
			m_cachedDialogID = dialogID;
			m_cachedDelayTime = delayTime;
			m_cachedForceCanClose = forceCanClose;
		}
		
		/// <summary>
		/// Reads the XML file again on every call, with no caching. Each Character of the first
		/// Dialog whose ID matches becomes one queued dialog on the message screen.
		/// </summary>
		protected void CreateDialog( DialogID dialogID, float delayTime, bool forceCanClose )
		{
			if ( Globals.g_pGameManager == null ) 
			{
				return;
			}
			
			MessageScreen pScreen = Globals.g_pGameManager.GetMessageScreen();
			if ( pScreen == null ) 
			{
				return;
			}

			string path = null;

			System pSystem = Globals.g_pGameManager.GetSystem();
			if ( pSystem != null )
			{
				pSystem.GetFilePath( "Dialogs", "xml", out path );
			}
			else 
			{
				OEUtils.Log( "DialogManager: System doesn't exist!" );
				return;
			}
			
			if ( !File.Exists( path ) )
			{
				OEUtils.Log( "DialogManager: {0} doesn't exist!", path );
				return;
			}
			
			XmlDocument	doc = new XmlDocument();
			// With no resolver, the document does not fetch external DTDs or entities.
			doc.XmlResolver = null;
			doc.Load( path );
			
			XmlNode node = null;
			XmlAttribute att = null;
			XmlNodeList nodeList = null, nodeBubble = null;
			
			nodeList = doc.SelectNodes( "/Dialogs" );
			int dialog_ID = 0;
			
			// The file must have a root Dialogs element.
			XmlNodeList dialogList = nodeList[ 0 ].SelectNodes( "Dialog" );
		
			for ( int i = 0; i < dialogList.Count; i++ )
			{
				node = dialogList[ i ];
				
				att = node.Attributes[ "ID" ];
				if ( att != null )
				{
					// A Dialog with no ID attribute is compared using the ID read from the one
					// before it, or 0 if it is the first.
					dialog_ID = Convert.ToInt32( att.Value );
				}
				
				if ( dialog_ID == (int)dialogID )
				{
					MessageDialogTexts texts = new MessageDialogTexts();
				
					XmlNodeList dialogCharList = node.SelectNodes( "Character" );
					
					for ( int j = 0; j < dialogCharList.Count; j++ )
					{
						node = dialogCharList[ j ];
						
						// These are the values used when an attribute is missing.
						MessageCharType charType = MessageCharType.None;
						int charRegion = -1;
						bool showQuestion = false;
						bool canNext = true;
						bool canClose = true;
						
						att = node.Attributes[ "charType"];
						if ( att != null )
						{
							charType = (MessageCharType)Convert.ToInt32( att.Value );
						}
						
						att = node.Attributes[ "charRegion" ];
						if ( att != null )
						{
							charRegion = Convert.ToInt32( att.Value );
						}
						
						att = node.Attributes[ "showQuestion" ];
						if ( att != null )
						{
							// Flags are stored as integers: "0" means false and any other number
							// means true.
							showQuestion = Convert.ToBoolean( Convert.ToInt32( att.Value ) );
						}	
						
						att = node.Attributes[ "canNext" ];
						if ( att != null )
						{
							canNext = Convert.ToBoolean( Convert.ToInt32( att.Value ) );
						}
						
						att = node.Attributes[ "canClose" ];
						if ( att != null )
						{
							canClose = Convert.ToBoolean( Convert.ToInt32( att.Value ) );
						}
						
						// At most 8 Bubble texts are read per Character. A Bubble with no text
						// attribute still counts toward textCount.
						int j_text = 0;
						nodeBubble = node.SelectNodes( "Bubble" );
					
						for ( int k = 0; k < nodeBubble.Count; k++ )
						{
							node = nodeBubble[ k ];
						
							att = node.Attributes[ "text" ];
							if ( att != null )
							{
								texts.text[ j_text ] = string.Format( "{0}", att.Value );
							}
					
							j_text++;
							if ( j_text >= 8 ) break;
						}
						
						// forceCanClose forces only canNext to true. canClose keeps the value from
						// the XML.
						if ( forceCanClose )
						{
							canNext = true;
						}
	
						texts.textCount = j_text;
						pScreen.AddDialog( delayTime, (int)dialogID, texts, charType, charRegion, showQuestion, canNext, canClose );
						
						// Only the first Character waits for the delay. For example, with
						// delayTime 2 and three Characters, the delays are 2, 0 and 0.
						delayTime = 0;
					}
				
					break;
				}
			}
		}
	}
}
