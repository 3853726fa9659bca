/*
 * A back button that returns from level selection to the pack select screen. Create spawns the
 * sprite button once. UpdateMatrix anchors the panel at the parent's height and offsets the button
 * from it. TouchBtnPressed, given that button, changes screen, logs the press under the current
 * pack and plays the back sound.
 */
namespace TractorTrails
{
  public class LevelSelectBackPanel : UIPanel
  {
    protected GarnoLio.GameObjectSpriteBtn m_pBackButton;

    public LevelSelectBackPanel()
    {
      m_pBackButton = null;
    }

    /// <summary>
    /// Destroys the engine button and clears the field before base cleanup, so a repeated Dispose
    /// or a later Create starts from null.
    /// </summary>
    public override void Dispose()
    {
      if(m_pBackButton != null)
      {
        GarnoLio.MelbeTor.Engine.ObjectDestroy(m_pBackButton);
        m_pBackButton = null;
      }

      base.Dispose();
    }

    public override void Create()
    {
      // The null check makes Create safe to call repeatedly, because the button is only spawned
      // the first time.
      if(m_pBackButton == null)
      {
        m_pBackButton = GarnoLio.MelbeTor.Engine.ObjectSpawnSpriteBtn(null,GarnoLio.eObjectCategory.UI,6,0,null,0);
        m_pBackButton.SetNormalTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 78);
        m_pBackButton.SetSelectedTexture(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon), 48);
        m_pBackButton.SetAutoSizeToRegion(false);
        // With auto sizing turned off above, this call sets the button size from texture region 78
        // at scale 1.0.
        GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pBackButton,78,1.0f);
      }
    }

    public override void UpdateMatrix()
    {
      GarnoLio.OEVector3 pos = new GarnoLio.OEVector3();      
      pos.Set(0,0,0);

      GarnoLio.OEMatrix43 matrix = new GarnoLio.OEMatrix43(true);
      GarnoLio.OEMaths.Matrix43_SetIdentity(ref matrix);
      // Without a parent m_mat is left as it was. With one, the panel origin is offset by the
      // parent's height, so a 480-high parent gives a local offset of (0, 480).
      if(m_pParent != null)
      {
        pos.x = 0.0f;
        pos.y = m_pParent.GetHeight();
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(ref m_mat,matrix,m_pParent.GetMatrix());
      }

      if(m_pBackButton != null)
      {
        // The button is offset by half its scaled size, positive in x and negative in y, so a
        // 64x32 scaled button sits at (32, -16) in panel space.
        pos.x = m_pBackButton.GetUVScaledWidth() * 0.5f;
        pos.y = -m_pBackButton.GetUVScaledHeight() * 0.5f;
        GarnoLio.OEMaths.Matrix43_SetPosition(ref matrix,pos);
        Utils.Matrix43_MultMatrix43(m_pBackButton,matrix,m_mat);
      }
    }


    public override void TouchBtnPressed(GarnoLio.GameObjectSpriteBtn pBtn)
    {
      if(pBtn == m_pBackButton)
      {
        FrontendManager frontEndManager = Globals.g_pFrontendManager;
        if(frontEndManager != null)
        {
          frontEndManager.ShowPackSelectScreen(-1);
        }
    
        LevelConfig levelConfig = Globals.g_pGameManager.GetLevelConfig();
        LogisticManager logisticManager = Globals.g_pGameManager.GetLogisticManager();
        // Logging needs both managers. Pack indices 1 to 5 map to LevelUI1 to LevelUI5, and any
        // other index logs nothing.
        if(levelConfig != null && logisticManager != null)
        {
          if(levelConfig.packIndex == 1)
          {
            logisticManager.LogEventParam(LogisticType.LevelUI1,"PRESS","BACK");
          }
          else if(levelConfig.packIndex == 2)
          {
            logisticManager.LogEventParam(LogisticType.LevelUI2,"PRESS","BACK");
          }
          else if(levelConfig.packIndex == 3)
          {
            logisticManager.LogEventParam(LogisticType.LevelUI3,"PRESS","BACK");
          }
          else if(levelConfig.packIndex == 4)
          {
            logisticManager.LogEventParam(LogisticType.LevelUI4,"PRESS","BACK");
          }
          else if(levelConfig.packIndex == 5)
          {
            logisticManager.LogEventParam(LogisticType.LevelUI5,"PRESS","BACK");
          }
        }

        // The back sound plays even when the frontend manager was missing and no screen change
        // happened.
        CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
        if(commonSoundManager != null)
        {
          commonSoundManager.Play(CommonSoundType.UIButtonBack);
        }
      }
    }
  }
}
