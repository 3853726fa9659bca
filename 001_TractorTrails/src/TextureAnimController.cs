/*
 * Steps a frame index through a DataTextureAnim's range over time and reports when playback ends.
 * A caller assigns data with SetDataTextureAnim, starts it with Play or PlayReverse, then calls
 * Update each tick; every animTimeMax of accumulated time moves one frame, and passing an end
 * either wraps, turns round or stops. Stopping sets STOPPING and fires the delegate with STOPPED,
 * and the next Update turns that into STOP. Loop counts are decremented on the DataTextureAnim
 * object itself, so controllers sharing one object share its remaining counts.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using GarnoLio;

namespace TractorTrails
{
	public enum TextureAnimEvent
	{
		STOPPED = 1,
	} 
	
	public delegate void OnAnimDelegate( CallbackData pData );
	
	public enum TextureAnimControllerState
	{			
		STOP = 1,
		PLAY = 2,
		PLAY_REVERSE = 3,		
		STOPPING = 4,
		STOPPED = 5,
	}
	
	public class TextureAnimController
	{		
		/// <summary>
		/// Shared animation data; its loopCount and loopReverseCount are used up in place as loops
		/// happen.
		/// </summary>
		public DataTextureAnim m_animSys;
		public float m_animTime;		
		/// <summary>
		/// Absolute frame number, while m_frame is the offset from frameIDFrom; range 4 to 7 at
		/// frame 6 gives 6 and 2.
		/// </summary>
		public int m_frameID;		
		public int m_frame;		
		public TextureAnimControllerState m_state;		
		public int m_animID;
		protected OnAnimDelegate m_pOnAnimDelegate;
		
		public TextureAnimController()
		{	
			m_pOnAnimDelegate = null;
			Reset();
		}
		
		public void Dispose()
		{
		}
		
		public void Update( float tElapse )
		{
			// A stop raised in the previous Update becomes STOP here, so IsPlaying stays true
			// until this next call.
			if( this.m_state == TextureAnimControllerState.STOPPING ) {
				this.m_state = TextureAnimControllerState.STOP;
			}
			
			if( this.m_state == TextureAnimControllerState.PLAY ) {
				// With animTimeMax not above zero the frame never changes.
				if( this.m_animSys.animTimeMax > 0.0f ) {
					this.m_animTime += tElapse;
					// Catches up several frames in one call: animTimeMax 0.1 and tElapse 0.25 step
					// twice and keep 0.05. The test is strict, so exactly 0.1 waits for more time.
					while( this.m_animTime > this.m_animSys.animTimeMax ) {
						this.m_animTime -= this.m_animSys.animTimeMax;
						
						this.m_frameID += 1;
						this.m_frame += 1;
						if( this.m_frameID > this.m_animSys.frameIDTo ) {
							// Plain looping wins when both kinds are set; loop true repeats
							// forever, otherwise each wrap uses one loopCount.
							if( this.m_animSys.loop == true || this.m_animSys.loopCount > 0 ) {
								this.m_frameID = this.m_animSys.frameIDFrom;
								this.m_frame = 0;
								if( this.m_animSys.loopCount > 0 ) {
									this.m_animSys.loopCount -= 1;
								}
							}
							else if( this.m_animSys.loopReverse == true || this.m_animSys.loopReverseCount > 0 ) {
								// The end frame is reused as the first reverse frame, so stepping
								// once per Update over 0 to 3 shows 0,1,2,3,3,2 and frameIDTo
								// lasts two intervals.
								this.m_frameID = this.m_animSys.frameIDTo;
								this.m_frame = this.m_animSys.frameIDTo - this.m_animSys.frameIDFrom;
								this.m_state = TextureAnimControllerState.PLAY_REVERSE;
								if( this.m_animSys.loopReverseCount > 0 ) {
									this.m_animSys.loopReverseCount -= 1;
								}
							}
							else {
								// Clamped to the last frame so IsFinished, which compares with
								// frameIDTo, reports true once the state reaches STOP.
								this.m_frameID = this.m_animSys.frameIDTo;
								this.m_frame = this.m_animSys.frameIDTo - this.m_animSys.frameIDFrom;
								this.m_state = TextureAnimControllerState.STOPPING;
								OnEvent( TextureAnimEvent.STOPPED, m_animID );
								// Leaves the loop so the leftover time is kept and no frame is
								// stepped after the event.
								break;
							}
						}
					}
				}		
			}
			else if( this.m_state == TextureAnimControllerState.PLAY_REVERSE ) {
				if( this.m_animSys.animTimeMax > 0.0f ) {
					this.m_animTime += tElapse;					
					while( this.m_animTime > this.m_animSys.animTimeMax ) {						
						this.m_animTime -= this.m_animSys.animTimeMax;
						
						this.m_frameID -= 1;
						this.m_frame -= 1;
						if( this.m_frameID < this.m_animSys.frameIDFrom ) {
							if( this.m_animSys.loop == true || this.m_animSys.loopCount > 0 ) {
								this.m_frameID = this.m_animSys.frameIDTo;
								this.m_frame = this.m_animSys.frameIDTo - this.m_animSys.frameIDFrom;
								if( this.m_animSys.loopCount > 0 ) {
									this.m_animSys.loopCount -= 1;
								}								
							}
							else if( this.m_animSys.loopReverse == true || this.m_animSys.loopReverseCount > 0 ) {
								this.m_frameID = this.m_animSys.frameIDFrom;
								this.m_frame = 0;								
								this.m_state = TextureAnimControllerState.PLAY;
								if( this.m_animSys.loopReverseCount > 0 ) {
									this.m_animSys.loopReverseCount -= 1;
								}
							}
							else {
								// A reverse run stops at frameIDFrom, so IsFinished stays false
								// here unless frameIDFrom equals frameIDTo.
								this.m_frameID = this.m_animSys.frameIDFrom;
								this.m_frame = 0;								
								this.m_state = TextureAnimControllerState.STOPPING;
								OnEvent( TextureAnimEvent.STOPPED, m_animID );								
								break;
							}
						}
					}
				}		
			}
		}
		
		/// <summary>
		/// Play needs SetDataTextureAnim after this, since the playing branches of Update read
		/// m_animSys; in STOP, Update touches nothing.
		/// </summary>
		public void Reset()
		{
			this.m_animSys = null;
			
			this.m_animTime = 0.0f;			
			this.m_frameID = 0;
			this.m_frame = 0;			
			this.m_state = TextureAnimControllerState.STOP;
			
			this.m_animID = 0;
		}
			
		/// <summary>
		/// Rewinds to frameIDFrom and stays stopped; a null argument is logged and leaves the
		/// previous setup as it was.
		/// </summary>
		public void SetDataTextureAnim(DataTextureAnim pDataTextureAnim, int animID)
		{
			if( pDataTextureAnim == null ) {
				OEUtils.Log("TextureAnimController: pDataTextureAnim==NULL!");
				return;
			}			
			
			m_animSys = pDataTextureAnim;			
			m_frameID = m_animSys.frameIDFrom;
			m_frame = 0;			
			m_animTime = 0.0f;
			m_state = TextureAnimControllerState.STOP;
			m_animID = animID;
		}
		
		public void Play()
		{
			this.m_state = TextureAnimControllerState.PLAY;
		}
		
		public void PlayReverse()
		{
			this.m_state = TextureAnimControllerState.PLAY_REVERSE;
		}
		
		public int GetFrameID()
		{
			return this.m_frameID;
		}
		
		public int GetFrame()
		{
			return this.m_frame;
		}
		
		public int GetAnimID()
		{
			return this.m_animID;
		}
		
		/// <summary>
		/// Every state other than STOP counts as playing, including STOPPING.
		/// </summary>
		public bool IsPlaying()
		{
			if( m_state == TextureAnimControllerState.STOP ) {
				return false;
			}
			return true;
		}
		
		public bool IsFinished()
		{
			if( IsPlaying() == false && m_frameID==m_animSys.frameIDTo ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Moves only m_frameID; m_frame and the time remainder keep their old values.
		/// </summary>
		public void SetFrameID(int frameID)
		{
			this.m_frameID = frameID;
		}
		
		public void SetOnAnimDelegate(OnAnimDelegate pOnAnimDelegate)
		{
			m_pOnAnimDelegate = pOnAnimDelegate;
		}
		
		/// <summary>
		/// Calls the delegate synchronously with param1 as the event number, 1 for STOPPED, and
		/// param2 as animID; with no delegate set the event is dropped.
		/// </summary>
		public void OnEvent(TextureAnimEvent eventID, int animID)
		{
			if( m_pOnAnimDelegate != null ) {
				CallbackData tData = new CallbackData();
				tData.pSenderObj = this; 
				tData.param1 = ((int)eventID);
				tData.param2 = animID;
				
				m_pOnAnimDelegate( tData );
			}
		}
	}
}
