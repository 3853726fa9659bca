/*
 * Two panels for the pack select screen. PackSelectCenterPanel owns a scrolling pack list and a
 * shop button panel. As it is shown, it slides up into place from one parent height below, and it
 * forwards presses and touches other than releases only once fully shown. PackSelectShopPanel
 * places a shop button with a centred label and wags them from time to time: a one-second rotation
 * burst, then a fade and a five-second rest. Update advances the animation values, calling
 * SetUpdate only while they change, and UpdateMatrix turns them into transforms.
 */
namespace TractorTrails
{
  public class PackSelectShopPanel : UIPanel
  {
    protected GarnoLio.GameObjectSpriteBtn m_pButton;
    protected GarnoLio.GameObjectText      m_pText;

    /// <summary>
    /// Seconds left before the next wag burst. Starting at 0 means the first Update begins a burst
    /// at once.
    /// </summary>
    protected float m_rotSleepTime;
    protected bool  m_shopRotOn;
    /// <summary>
    /// Wag amplitude weight in 0..1. It rises at 1 per second during a burst and falls at 0.5 per
    /// second afterwards.
    /// </summary>
    protected float m_shopRotCoef;
    /// <summary>
    /// Phase of the wag sine. It advances at 8 radians per second and is reset to 0 when a burst
    /// starts.
    /// </summary>
    protected float m_shopTick;

    public PackSelectShopPanel()
    {
      m_pButton = null;
      m_pText   = null;
      m_rotSleepTime  = 0.0f;
      m_shopRotOn     = false;
      m_shopRotCoef   = 0.0f;
      m_shopTick      = 0.0f;
    }

    public override void Dispose()
    {
      if(m_pButton != null)
      {
        GarnoLio.MelbeTor.Engine.ObjectDestroy(m_pButton);
        m_pButton = null;
      }
      if(m_pText != null)
      {
        GarnoLio.MelbeTor.Engine.ObjectDestroy(m_pText);
        m_pText = null;
      }

      base.Dispose();
    }

    public override void Create()
    {
      if(m_pButton == null)
      {
        m_pButton = GarnoLio.MelbeTor.Engine.ObjectSpawnSpriteBtn(null,GarnoLio.eObjectCategory.UI,6,0,null,0);
        m_pButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 60);
        m_pButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFrontendA), 61);
        m_pButton.SetAutoSizeToRegion(false);
        GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pButton,60,1.0f);
      }

      if(m_pText == null)
      {
        m_pText = GarnoLio.MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont), GarnoLio.eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
        m_pText.SetText(GameUtils.MLT("Shop"));
        m_pText.SetJustification(GarnoLio.eTextJustifyType.Centre);
        GameUtils.ApplyGameObjectTextToScaleFactor(m_pText, 1.0f);
      }
    }

    public override void Update(float TElapse)
    {
      // During a burst the weight climbs by TElapse, about 0.0167 per frame at 60 fps, and the
      // burst ends with the weight clamped at exactly 1.
      if(m_shopRotOn == true)
      {
        m_shopRotCoef += TElapse;
        if(m_shopRotCoef >= 1.0f)
        {
          m_shopRotCoef = 1.0f;
          m_shopRotOn = false;
        }
        SetUpdate();
      }
      else
      {
        // SetUpdate is requested before subtracting, so the frame on which the weight reaches 0
        // still rebuilds the matrix. From 1, the fade takes two seconds.
        if(m_shopRotCoef > 0.0f)
        {
          SetUpdate();
        }
        m_shopRotCoef -= TElapse * 0.5f;
        if(m_shopRotCoef <= 0.0f)
        {
          m_shopRotCoef = 0.0f;
        }
      }

      m_shopTick += TElapse * 8;

      // The rest timer only runs between bursts, so bursts start about 6 seconds apart: the
      // one-second rise plus 5 seconds of rest.
      if(m_shopRotOn == false)
      {
        m_rotSleepTime -= TElapse;
        if(m_rotSleepTime <= 0)
        {
          m_rotSleepTime = 5.0f;
          m_shopRotOn = true;
          m_shopTick = 0.0f;
          m_shopRotCoef = 0.0f;
        }
      }

      base.Update(TElapse);
    }

    public override void UpdateMatrix()
    {
      float screenScaleFactor = GameUtils.GetScreenScaleFactor();
      GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();      
      pos.Set(0,0,0);

      GarnoLio.OEMatrix43 matrix = new GarnoLio.OEMatrix43(true);
      GarnoLio.OEMaths.Matrix43_SetIdentity(ref matrix);
      if(m_pParent != null)
      {
        // The panel origin sits at the parent's horizontal centre, 24 scaled units up in y. At
        // scale 2 that is y = 48.
        pos.x = m_pParent.GetWidth() * 0.5f;
        pos.y = 24.0f * screenScaleFactor;
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(ref m_mat,matrix,m_pParent.GetMatrix());
      }

      if(m_pButton != null)
      {
        pos.Set(0,0,0);
        // The wag angle is sin(tick) times weight times 0.05, so its magnitude never exceeds 0.05.
        // At weight 0.5 and tick π/2 it is 0.025.
        float shopWag = GarnoLio.OEMaths.Sin(m_shopTick) * (m_shopRotCoef * 0.05f);
        GarnoLio.OEMaths.Matrix43_RotateZ(ref matrix, shopWag);
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(m_pButton,matrix,m_mat);
      }    
      if(m_pText != null)
      {
        // When the button exists, the label reuses the rotated matrix built for it, so it wags
        // together with the button.
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(m_pText,matrix,m_mat);
      }
    }

    public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
    {
      // Opens the shop and plays the standard button sound. The sound plays even if the frontend
      // manager is missing.
      if(pBtn == m_pButton)
      {
        FrontendManager frontEndManager = Globals.g_pFrontendManager;
        if(frontEndManager != null)
        {
          frontEndManager.ShowShopScreen();
        }
        CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
        if(commonSoundManager != null)
        {
          commonSoundManager.Play(CommonSoundType.UIButton);
        }
      }
    }
  }

  public class PackSelectCenterPanel : UIPanel
  {
    protected PackSelectScrollPanel   m_pScrollPanel;
    protected PackSelectShopPanel     m_pShopPanel;

    protected bool  m_show;
    /// <summary>
    /// Slide progress in 0..1. m_show sets the direction, and the value moves at 2 per second, so a
    /// full slide takes half a second.
    /// </summary>
    protected float m_showCoef;

    public PackSelectCenterPanel()
    {
      m_pScrollPanel    = null;
      m_pShopPanel      = null;
      m_show            = false;
      m_showCoef        = 0;
    }

    public override void Dispose()
    {
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.Dispose();
        m_pScrollPanel = null;
      }
      if(m_pShopPanel != null)
      {
        m_pShopPanel.Dispose();
        m_pShopPanel = null;
      }

      base.Dispose();
    }

    public override void Create()
    {
      if(m_pScrollPanel == null)
      {
        // The scroll panel takes this panel's width and height, which its scroll limits are
        // computed from. This panel's dimensions must therefore be set before Create.
        m_pScrollPanel = new PackSelectScrollPanel();
        m_pScrollPanel.SetParent(this);
        m_pScrollPanel.SetDimension(m_width,m_height);
        m_pScrollPanel.Create();
      }
      if(m_pShopPanel == null)
      {
        m_pShopPanel = new PackSelectShopPanel();
        m_pShopPanel.SetParent(this);
        m_pShopPanel.Create();
      }
    }

    /// <summary>
    /// SetUpdate is requested only while the coefficient is still moving. The children update after
    /// the base on every frame.
    /// </summary>
    public override void Update(float TElapse)
    {
      if(m_show)
      {
        if(m_showCoef < 1)
        {
          m_showCoef+=TElapse * 2;
          if(m_showCoef >= 1.0f)
          {
            m_showCoef = 1.0f;
          }          
          SetUpdate();
        }
      }
      else
      {
        if(m_showCoef > 0)
        {
          m_showCoef-= TElapse * 2;
          if(m_showCoef <= 0)
          {
            m_showCoef = 0 ;
          }
          SetUpdate();
        }
      }

      base.Update(TElapse);

      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.Update(TElapse);
      }
      if(m_pShopPanel != null)
      {
        m_pShopPanel.Update(TElapse);
      }
    }

    public override void UpdateMatrix()
    {  
      GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();
      pos.Set(0,0,0);

      GarnoLio.OEMatrix43 matrix = new GarnoLio.OEMatrix43(true);
      GarnoLio.OEMaths.Matrix43_SetIdentity(ref matrix);

      GarnoLio.OEVector3 pos1 = new GarnoLio.OEVector3(),pos2 = new GarnoLio.OEVector3();
      // Eases y from one parent height below (pos1) to the parent origin (pos2) as the coefficient
      // runs from 0 to 1, while x stays 0. Without a parent m_mat is not rebuilt.
      if(m_pParent != null)
      {
        pos1.x = 0;
        pos1.y = -m_pParent.GetHeight();
        pos1.z = 0;
        pos2.x = 0;
        pos2.y = 0;
        pos2.z = 0;
        pos.x   = Utils.QuadEaseInOutTween(m_showCoef,1,pos1.x,(pos2.x-pos1.x));
        pos.y   = Utils.QuadEaseInOutTween(m_showCoef,1,pos1.y,(pos2.y-pos1.y));
        pos.z   = 0;

        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(ref m_mat,matrix,m_pParent.GetMatrix());
        
      }  
      // Children are only flagged here. Each one builds its own matrix from this panel's matrix,
      // so m_mat has to be set first.
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.SetUpdate();
      }
      if(m_pShopPanel != null)
      {
        m_pShopPanel.SetUpdate();
      }
    }

    public override void TouchAdded(int index, GarnoLio.OEVector2 pPos)
    {
      // Touches are ignored whenever the coefficient is below 1, which includes the whole slide-in
      // and any hide.
      if(m_showCoef < 1.0f)
      {
        return;
      }
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.TouchAdded(index,pPos);
      }
    }
    
    public override void TouchMoved(int index, GarnoLio.OEVector2 pFrom, GarnoLio.OEVector2 pTo)
    {
      if(m_showCoef < 1.0f)
      {
        return;
      }
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.TouchMoved(index,pFrom,pTo);
      }
    }
    
    /// <summary>
    /// Releases are passed on even during a slide. This lets the scroll panel always clear its
    /// touch-down state and re-enable its buttons.
    /// </summary>
    public override void TouchRemoved(int index, GarnoLio.OEVector2 pPos)
    {
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.TouchRemoved(index,pPos);
      }
    }

    public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
    {
      // Both children receive each press, and the shop panel reacts only to its own button.
      if(m_showCoef < 1.0f)
      {
        return;
      }
      if(m_pScrollPanel != null)
      {
        m_pScrollPanel.TouchBtnPressed(pBtn);
      }
      if(m_pShopPanel != null)
      {
        m_pShopPanel.TouchBtnPressed(pBtn);
      }
    }

    /// <summary>
    /// packIndex is 1-based and maps to scroll slot packIndex - 1, so packIndex 3 scrolls to slot
    /// 2. Values of 0 or below, such as the default -1, and hiding both leave the scroll position
    /// unchanged.
    /// </summary>
    public void ShowScrollPanel(bool show, int packIndex = -1)
    {
      m_show = show;
      if(m_show && packIndex > 0 && m_pScrollPanel != null)
      {
        m_pScrollPanel.ScrollToPackButton(packIndex - 1);
      }
    }
  }
}
