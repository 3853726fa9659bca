/*
 * A horizontally draggable strip of pack buttons, with a gift button when the system allows one.
 * Create builds the buttons, lays them out and restores the last scroll position saved in game
 * data. Touch index 0 drags the strip, and releasing after a fast enough last step starts a
 * momentum glide. ScrollToPackButton starts an eased glide towards one button instead. Update
 * advances whichever glide is active, and UpdateMatrix turns the scroll position into child
 * transforms and saves it back to game data. Positions set by drags, momentum, restores and glide
 * targets pass through CapWithMinMaxArea, whose limits come from the stored slot positions of the
 * created buttons.
 */
namespace TractorTrails
{
  public class PackSelectScrollPanel : UIPanel
  {
    /// <summary>
    /// Capacity of the button arrays. Slots not filled by Create stay null and are skipped by every
    /// loop.
    /// </summary>
    protected const int MAX_PACK_BUTTONS = 20;
    protected const int MAX_PACKS        = 6;

    protected PackSelectGiftButtonPanel m_pGiftButton;

    protected bool    m_touchDown;
    protected bool    m_touchMove;
    /// <summary>
    /// Momentum weight. It is set to 1 on a flick release and reduced by 2 per second, so a glide
    /// lasts at most half a second.
    /// </summary>
    protected float   m_acceleration;
    /// <summary>
    /// Offset of this panel from its parent. It drives m_mat and is persisted in game data.
    /// </summary>
    protected GarnoLio.OEVector3   m_scrollPosition  = new GarnoLio.OEVector3();
    /// <summary>
    /// Local offsets for each slot. SetButtonPositions computes them for all 20 slots, even slots
    /// without a button.
    /// </summary>
    protected GarnoLio.OEVector3[] m_buttonPosition  = new GarnoLio.OEVector3[MAX_PACK_BUTTONS];
    protected PackSelectButtonPanel[]     m_pPackButton     = new PackSelectButtonPanel[MAX_PACK_BUTTONS];
    protected GarnoLio.OEVector3   m_giftButtonPosition = new GarnoLio.OEVector3();
    /// <summary>
    /// Scroll position minus the touch point at touch-down, so the strip keeps the same point under
    /// the finger while dragging.
    /// </summary>
    protected GarnoLio.OEVector2   m_touchOffset     = new GarnoLio.OEVector2();
    /// <summary>
    /// The last drag step (pTo - pFrom), reused on every frame as the momentum velocity.
    /// </summary>
    protected GarnoLio.OEVector2   m_moveDifference  = new GarnoLio.OEVector2();

    /// <summary>
    /// State for the eased glide used by ScrollToPackButton. Any new touch or drag cancels it.
    /// </summary>
    protected bool    m_lerping;
    protected GarnoLio.OEVector2 m_lerpTo = new GarnoLio.OEVector2();

    public PackSelectScrollPanel()
    {
      m_scrollPosition.Set(0,0,0);
      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
      {
        m_buttonPosition[i].Set(0,0,0);
        m_pPackButton[i] = null;
      }
      m_giftButtonPosition.Set(0,0,0);
      m_pGiftButton = null;

      m_touchDown = false;
      m_touchMove = false;
      m_touchOffset.Set(0,0);
      m_moveDifference.Set(0,0);
      m_acceleration = 0.0f;

      m_lerping = false;
    }

    public override void Dispose()
    {
      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
      {
        if(m_pPackButton[i] != null)
        {
          m_pPackButton[i].Dispose();
          m_pPackButton[i] = null;
        }
      }
      if(m_pGiftButton != null)
	    {
		    m_pGiftButton.Dispose();
		    m_pGiftButton = null;
	    }
      base.Dispose();
    }

    public override void Create()
    {
      int numPacks = MAX_PACKS;
      int index    = 1;
      
      // remove this as first pack not for sale
      numPacks -= 1;
      index = 1;
      
      if(numPacks > MAX_PACK_BUTTONS)
      {
        numPacks = MAX_PACK_BUTTONS;
      }

      // With MAX_PACKS 6 and one removed, slots 0 to 4 get buttons created with pack indices 1 to
      // 5, so slot i shows pack i + 1.
      for(int i = 0; i < numPacks; ++i)      
      {
        if(index >= 0 && index < MAX_PACKS)
        {
          if(m_pPackButton[i] == null)      
          {
            m_pPackButton[i] = new PackSelectButtonPanel();
            m_pPackButton[i].SetParent(this);
            m_pPackButton[i].Create(index);
          }
          index++;
        }
      }
      System systemFunctions = Globals.g_pGameManager.GetSystem();
      // The gift button is created only when the system object exists and reports that the store
      // can be launched to gift.
      if(systemFunctions != null && systemFunctions.CanLaunchStoreToGift())
	    {
		    if(m_pGiftButton == null)
		    {
			    m_pGiftButton = new PackSelectGiftButtonPanel();
			    m_pGiftButton.SetParent(this);
			    m_pGiftButton.Create();
		    }
	    }
      // Slot positions must be set before the saved position is clamped, because the limits are
      // computed from them.
      SetButtonPositions();
      if(Globals.g_pGameManager != null)
      {
        GarnoLio.OEVector2 pos = new GarnoLio.OEVector2();
        GameData gameData = Globals.g_pGameManager.GetGameData();
        if(gameData != null)
        {
          pos.x = gameData.lastPackSelectX;
          pos.y = gameData.lastPackSelectY;
        }
        // Restores the saved scroll position, or (0,0) when there is no game data, then clamps it
        // to the current limits.
        CapWithMinMaxArea(ref pos);      
        m_scrollPosition.Set(pos.x,pos.y,0);
        SetUpdate();
      }
    }

    public override void Update(float TElapse)
    {
      // Momentum glide: each frame moves by the last drag step times the decaying weight. At 60
      // fps with a step of 10, the first frame moves about 9.7, and motion stops after half a
      // second.
      if(m_acceleration > 0.0f)
      {
        GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();
        GarnoLio.OEVector2 newPosition = new GarnoLio.OEVector2();
        pos = m_scrollPosition;

        m_acceleration -= TElapse * 2.0f;
        if(m_acceleration < 0.0f)
        {
          m_acceleration = 0.0f;
        }
        float val = m_acceleration;

        newPosition.x = pos.x + m_moveDifference.x * val;
        newPosition.y = pos.y + m_moveDifference.y * val;

        CapWithMinMaxArea(ref newPosition);
        m_scrollPosition.Set(newPosition.x,newPosition.y,0);
        SetUpdate();
      }

      // Eased glide: each frame closes 10 × TElapse of the remaining gap, about a sixth at 60 fps.
      // It snaps to the target once within 0.05, a squared distance below 0.0025.
      if(m_lerping == true)
      {
        GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();
        GarnoLio.OEVector2 newPosition = new GarnoLio.OEVector2();
        pos = m_scrollPosition;

        newPosition.x = pos.x + (m_lerpTo.x - pos.x) * TElapse * 10.0f;
        newPosition.y = pos.y + (m_lerpTo.y - pos.y) * TElapse * 10.0f;

        float dist = GarnoLio.OEMaths.Vector2_Dist2(newPosition,m_lerpTo);
        if(dist < (0.05f * 0.05f))
        {
          m_lerping = false;
          newPosition.x = m_lerpTo.x;
          newPosition.y = m_lerpTo.y;
        }
        m_scrollPosition.Set(newPosition.x,newPosition.y,0);
        SetUpdate();
      }


      base.Update(TElapse);

      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)      
      {
        if(m_pPackButton[i] != null)
        {
          m_pPackButton[i].Update(TElapse);
        }
      }
      if(m_pGiftButton != null)
	    {
		    m_pGiftButton.Update(TElapse);
	    }
    }

    public override void UpdateMatrix()
    {
      GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();
      GarnoLio.OEVector3 pos2 = new GarnoLio.OEVector3();
      pos.Set(0,0,0);

      GarnoLio.OEMatrix43 matrix = new GarnoLio.OEMatrix43(true);
      GarnoLio.OEMaths.Matrix43_SetIdentity(ref matrix);
      
      // m_mat is the parent matrix translated by the scroll position. Each child then gets its
      // stored slot offset on top of m_mat.
      if(m_pParent != null)
      {
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,m_scrollPosition);
        Utils.Matrix43_MultMatrix43(ref m_mat,matrix,m_pParent.GetMatrix());
      }
      GarnoLio.OEMaths.Matrix43_SetIdentity(ref matrix);

      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)      
      {
        if(m_pPackButton[i] != null)
        {
          pos2 = m_buttonPosition[i];
          GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos2);
          GarnoLio.OEMatrix43 packMatrix = m_pPackButton[i].GetMatrix();
          Utils.Matrix43_MultMatrix43(ref packMatrix,matrix,m_mat);
          m_pPackButton[i].SetUpdate();
        }
      }

      if(m_pGiftButton != null)
	    {
		    pos2 = m_giftButtonPosition;
		    GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos2);
		    GarnoLio.OEMatrix43 giftMatrix = m_pGiftButton.GetMatrix();
		    Utils.Matrix43_MultMatrix43(ref giftMatrix,matrix,m_mat);
		    m_pGiftButton.SetUpdate();
	    }
      // Writes the scroll position to game data on every matrix rebuild, and Create reads it back
      // on the next build.
      if(Globals.g_pGameManager != null)
      {
        pos = m_scrollPosition;
        GameData gameData = Globals.g_pGameManager.GetGameData();
        if(gameData != null)
        {
          gameData.lastPackSelectX = pos.x;
          gameData.lastPackSelectY = pos.y;
        }
      }
    }
    
    public override void TouchAdded(int index, GarnoLio.OEVector2 pPos)
    {
      // Only the first touch (index 0) scrolls. A new touch stops any glide and clears the moved
      // flag, so a tap without movement can still press a button.
      if(index == 0)
      {
        m_touchMove = false;
        m_acceleration = 0;
        m_lerping = false;
        // The offset is taken only on the first touch-down. A repeated TouchAdded without a
        // release keeps the original offset.
        if(m_touchDown == false)
        {
          m_touchDown = true;

          GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();
          pos = m_scrollPosition;
          m_touchOffset.x = pos.x - pPos.x;
          m_touchOffset.y = pos.y - pPos.y;
        }
      }
    }

    public override void TouchMoved(int index, GarnoLio.OEVector2 pFrom, GarnoLio.OEVector2 pTo)
    {
      if(index == 0)
      {
        m_touchMove = true;
        m_acceleration = 0;
        m_lerping = false;
        if(m_touchDown == true)
        {
          GarnoLio.OEVector2 newPos = new GarnoLio.OEVector2();
          // The position follows pFrom, the previous touch point, so the strip trails the finger
          // by one step. pTo - pFrom is kept for momentum.
          newPos = pFrom + m_touchOffset;

          CapWithMinMaxArea(ref newPos);
          m_scrollPosition.Set(newPos.x,newPos.y, 0);
          SetUpdate();

          m_moveDifference = pTo - pFrom;
        }
        // All buttons are disabled for the rest of the drag, so lifting the finger over one does
        // not press it. TouchRemoved re-enables them.
        for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
        {
          if(m_pPackButton[i] != null && m_pPackButton[i].m_pButton != null)
          {
            m_pPackButton[i].m_pButton.SetEnabled(false);
          }
        } 
        if(m_pGiftButton != null && m_pGiftButton.m_pButton != null)
	      {
		      m_pGiftButton.m_pButton.SetEnabled(false);
	      }
      }
    }

    public override void TouchRemoved(int index, GarnoLio.OEVector2 pPos)
    {
      float screenScaleFactor = GameUtils.GetScreenScaleFactor();

      if(index == 0)
      {
        m_touchDown = false;
        if(m_touchMove == true)
        {
          // Momentum starts only if the squared last step exceeds 16 times the screen scale. At
          // scale 1 that means a step longer than 4 units.
          float len2 = GarnoLio.OEMaths.Vector2_Length2(m_moveDifference);
          float moveThreshold = screenScaleFactor * 4 * 4;
          if(len2 > moveThreshold)
          {
            m_acceleration = 1.0f;
          }
        }
        for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
        {
          if(m_pPackButton[i] != null && m_pPackButton[i].m_pButton != null)
          {
            m_pPackButton[i].m_pButton.SetEnabled(true);
          }
        }
        if(m_pGiftButton != null && m_pGiftButton.m_pButton != null)
	      {
		      m_pGiftButton.m_pButton.SetEnabled(true);
	      }
      }
    }

    public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
    {
      // After a drag, presses are ignored until the next touch-down clears m_touchMove.
      if(m_touchMove == true)
      {
        return;
      }

      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
      {
        if(m_pPackButton[i] != null)
        {
          m_pPackButton[i].TouchBtnPressed(pBtn);
        }
      }      
      if(m_pGiftButton != null)
	    {
		    m_pGiftButton.TouchBtnPressed(pBtn);
	    }
    }

    public void ScrollToPackButton(int index)
    {
      // Indices outside 0..19 are ignored. Slots without buttons still have computed positions and
      // can be scrolled to.
      if(index < 0 || index >= MAX_PACK_BUTTONS)
      {
        return;
      }
      GarnoLio.OEVector2 pos = new GarnoLio.OEVector2();

      if(m_pParent != null)
      {
        // The target x puts the slot at the parent's horizontal centre. At scale 1, slot 2 is at
        // parentW/2 + 310, which gives x = -310 before clamping. Y is kept, and without a parent
        // the target is (0,0).
        pos.x = m_pParent.GetWidth() * 0.5f - m_buttonPosition[index].x;
        pos.y = m_scrollPosition.y;
      }
      CapWithMinMaxArea(ref pos);
      LerpTo(pos);      
    }

    /// <summary>
    /// The x range spans the created buttons. The maximum is the parent centre minus half this
    /// panel's width, and the minimum is that value minus the spread from first to last button, 620
    /// for five buttons at scale 1. Y has a single allowed value, so vertical scrolling is locked.
    /// The gift position does not widen the range, and without a parent both outputs are left
    /// unchanged.
    /// </summary>
    protected void GetMinMaxArea(ref GarnoLio.OEVector2 pMin, ref GarnoLio.OEVector2 pMax)
    {
      float minX = 3.4e+37f;
      float maxX = -3.4e+37f;
      float minY = 3.4e+37f;
      float maxY = -3.4e+37f;
      for(int i = 0; i < MAX_PACK_BUTTONS; ++i)
      {
        if(m_pPackButton[i] != null)
        {
          if(m_buttonPosition[i].x < minX)
          {
            minX = m_buttonPosition[i].x;
          }
          if(m_buttonPosition[i].x > maxX)
          {
            maxX = m_buttonPosition[i].x;
          }

          if(m_buttonPosition[i].y < minY)
          {
            minY = m_buttonPosition[i].y;
          }
          if(m_buttonPosition[i].y > maxY)
          {
            maxY = m_buttonPosition[i].y;
          }
        }
      }

      float overHang = maxX - minX;
      if(m_pParent != null)
      {
        pMin.x = m_pParent.GetWidth() * 0.5f - m_width * 0.5f - overHang;
        pMin.y = m_pParent.GetHeight() * 0.5f - m_height * 0.5f;
      }
      if(m_pParent != null)
      {
        pMax.x = m_pParent.GetWidth() * 0.5f - m_width * 0.5f;
        pMax.y = m_pParent.GetHeight() * 0.5f - m_height * 0.5f;
      }
    }

    /// <summary>
    /// Clamps each axis on its own against GetMinMaxArea. The glide target is clamped when it is
    /// set, not on every step.
    /// </summary>
    protected void CapWithMinMaxArea(ref GarnoLio.OEVector2 pPositionOut)
    {
      GarnoLio.OEVector2 pMin = new GarnoLio.OEVector2();
      GarnoLio.OEVector2 pMax = new GarnoLio.OEVector2();
      GetMinMaxArea(ref pMin, ref pMax);
      
      if(pPositionOut.x < pMin.x)
      {
        pPositionOut.x = pMin.x;
      }
      else if(pPositionOut.x > pMax.x)
      {
        pPositionOut.x = pMax.x;
      }
      if(pPositionOut.y < pMin.y)
      {
        pPositionOut.y = pMin.y;
      }
      else if(pPositionOut.y > pMax.y)
      {
        pPositionOut.y = pMax.y;
      }
    }

    /// <summary>
    /// Only records the target. Update performs the motion.
    /// </summary>
    protected void LerpTo(GarnoLio.OEVector2 pPosition)
    {
      m_lerping = true;
      m_lerpTo  = pPosition;
    }

    protected void SetButtonPositions()
    {
	  // set button positions - store in here instead of UI buttons
	  float screenScaleFactor = GameUtils.GetScreenScaleFactor();
	  float spacing	= 54.0f * screenScaleFactor;
      float w		= 256.0f * screenScaleFactor;

	  GarnoLio.OEVector2 pos			= new GarnoLio.OEVector2();
	  pos.Set( 0, 0 );

	  // store gift position
	  if(m_pParent != null)
	  {
		  pos.x += m_pParent.GetWidth() * 0.5f;
		  pos.y += m_pParent.GetHeight() * 0.5f;
	  }
	  // The gift button sits 160 scaled units left of the parent centre.
	  m_giftButtonPosition.x = pos.x - 320.0f * 0.5f * screenScaleFactor;
	  m_giftButtonPosition.y = pos.y;
    
	  // Slots step right from the parent centre by half of width plus spacing, which is 155 scaled
	  // units, so at scale 1 slot i is at centre + 155i.
	  for(int i=0;i<MAX_PACK_BUTTONS;++i)
      {
        m_buttonPosition[i].x = pos.x;
        m_buttonPosition[i].y = pos.y;
        pos.x += (w + spacing) * 0.5f;
	  }
  }
};
}
