/*
 * Runs a level's on-screen UI: it owns seven child panels and an optional full-screen vignette
 * sprite, builds them lazily in Create, forwards each frame's update, draw and touch calls to
 * them, and hides them again in Reset. Every forward is guarded by a null check, so show, hide and
 * item calls do nothing until Create has run. An overlay coefficient ramps between 0 and 1 toward
 * the m_showOverlay flag. Item removal drives the plant-first flow: once no unused items remain,
 * the world and this screen's OnReadyToPlay are notified.
 */
using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace TractorTrails
{
		public class LevelUIScreen : UIPanel
		{
				// members
				protected LevelUIMovementPanel m_pMovementPanel = null;
				protected LevelUIMenuRightPanel m_pMenuRightPanel = null;
				protected LevelUIMenuLeftPanel m_pMenuLeftPanel = null;
				protected LevelUIMessagePanel m_pMessagePanel = null;
				protected StarPanel m_pStarPanel = null;
				protected CoinPanel m_pCoinPanel = null;
				protected ItemPanel m_pItemPanel = null;
				/// <summary>
				/// Set in RemoveItem the first time plant-first mode runs out of unused items, so
				/// that transition fires at most once until Reset clears it.
				/// </summary>
				protected bool m_allTreesPlanted = false;

				protected bool m_showOverlay = false;
				/// <summary>
				/// Kept in [0, 1] by Update, which moves it 0.25 per second toward m_showOverlay.
				/// </summary>
				protected float m_overlayCoef = 0;
				protected GameObjectSprite m_pVignette = null;
				/// <summary>
				/// While true, Update fetches the vignette texture again and stretches the sprite
				/// to the screen size; set when the sprite is spawned.
				/// </summary>
				protected bool m_updateVignetteTexture = true;

				// constructor
				public LevelUIScreen() : base()
				{
				}

				// destructor
				public override void Dispose()
				{
						// Each child is nulled after disposal, so a second Dispose or any later
						// forwarding call skips it.
						if (m_pMovementPanel != null) { m_pMovementPanel.Dispose(); m_pMovementPanel = null; }
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.Dispose(); m_pMenuRightPanel = null; }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.Dispose(); m_pMenuLeftPanel = null; }
						if (m_pMessagePanel != null) { m_pMessagePanel.Dispose(); m_pMessagePanel = null; }
						if (m_pStarPanel != null) { m_pStarPanel.Dispose(); m_pStarPanel = null; }
						if (m_pCoinPanel != null) { m_pCoinPanel.Dispose(); m_pCoinPanel = null; }
						if (m_pItemPanel != null) { m_pItemPanel.Dispose(); m_pItemPanel = null; }

						// The vignette is an engine object, so it is released through the engine's
						// ObjectDestroy.
						if (m_pVignette != null) { MelbeTor.Engine.ObjectDestroy(m_pVignette); m_pVignette = null; }

						// The base is disposed only after every child has been released.
						base.Dispose();
				}

				// methods
				public void Reset()
				{
						// Reset hides panels without disposing them, so the same instances serve
						// the next attempt.
						if (m_pMovementPanel != null) { m_pMovementPanel.Hide(true); }
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.Hide(); }
						// The left menu is the only panel that also gets its own Reset.
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.Reset(); m_pMenuLeftPanel.Hide(); }
						if (m_pMessagePanel != null) { m_pMessagePanel.Hide(); }
						if (m_pStarPanel != null) { m_pStarPanel.Hide(); }
						if (m_pCoinPanel != null) { m_pCoinPanel.Hide(); }
						if (m_pItemPanel != null) { m_pItemPanel.Hide(); }
						m_allTreesPlanted = false;
						m_showOverlay = false;
						// The overlay snaps straight to 0 instead of ramping down.
						m_overlayCoef = 0;
				}

				public override void Create()
				{
						// Read up front because the vignette is centred on the screen dimensions.
						OEConfig cfg = MelbeTor.Config;

						// Each block runs only while its field is null, so calling Create again
						// does not duplicate panels; every panel is parented, created, then hidden
						// until a Show call.
						if (m_pMovementPanel == null)
						{
								m_pMovementPanel = new LevelUIMovementPanel();
								m_pMovementPanel.SetParent(this);
								m_pMovementPanel.Create();
								m_pMovementPanel.Hide(true);
						}

						if (m_pMenuRightPanel == null)
						{
								m_pMenuRightPanel = new LevelUIMenuRightPanel();
								m_pMenuRightPanel.SetParent(this);
								m_pMenuRightPanel.Create();
								m_pMenuRightPanel.Hide();
						}

						if (m_pMenuLeftPanel == null)
						{
								m_pMenuLeftPanel = new LevelUIMenuLeftPanel();
								m_pMenuLeftPanel.SetParent(this);
								m_pMenuLeftPanel.Create();
								m_pMenuLeftPanel.Hide();
						}

						if (m_pMessagePanel == null)
						{
								m_pMessagePanel = new LevelUIMessagePanel();
								m_pMessagePanel.SetParent(this);
								m_pMessagePanel.Create();
								m_pMessagePanel.Hide();
						}

						if (m_pStarPanel == null)
						{
								m_pStarPanel = new StarPanel();
								m_pStarPanel.SetParent(this);
								m_pStarPanel.Create();
								m_pStarPanel.Hide();
						}

						if (m_pCoinPanel == null)
						{
								m_pCoinPanel = new CoinPanel();
								m_pCoinPanel.SetParent(this);
								m_pCoinPanel.Create();
								m_pCoinPanel.Hide();
						}

						if (m_pItemPanel == null)
						{
								m_pItemPanel = new ItemPanel();
								m_pItemPanel.SetParent(this);
								m_pItemPanel.Create();
								m_pItemPanel.Hide();
						}

						// Without a level config no vignette is made.
						LevelConfig cfgLevel = Globals.g_pGameManager.GetLevelConfig();
						if (cfgLevel != null)
						{
								// The vignette is made only when bit 64 of the current pack's flag
								// is set; packIndex is used as given.
								if ((GameDefines.g_gamePackList.list[cfgLevel.packIndex].flag&64) == 64)
								{
										if (m_pVignette == null)
										{
												// Centre of the screen, e.g. a 960 by 544 screen
												// puts it at (480, 272).
												OEVector3 v = new OEVector3();
												v.x = cfg.screenWidth*0.5f;
												v.y = cfg.screenHeight*0.5f;
												v.z = 0;

												// load the texture
												DataTexture pTexture = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Vignette);

												// spawn the object
												m_pVignette = MelbeTor.Engine.ObjectSpawnSprite(pTexture, eObjectCategory.UI, GameDefines.LAYER_UI_FRAMES2, 0);
												m_pVignette.SetApplyHalfTexelFix(true);
												m_pVignette.SetPosition(v);
												// Starts invisible; Update raises it once the fader
												// allows.
												m_pVignette.SetAlpha(0);
												m_updateVignetteTexture = true;
										}
								}
						}
				}

				public override void Update(float TElapse)
				{
						// Base first, then the children in a fixed order.
						base.Update(TElapse);

						if (m_pMovementPanel != null) { m_pMovementPanel.Update(TElapse); }
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.Update(TElapse); }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.Update(TElapse); }
						if (m_pMessagePanel != null) { m_pMessagePanel.Update(TElapse); }
						if (m_pStarPanel != null) { m_pStarPanel.Update(TElapse); }
						if (m_pCoinPanel != null) { m_pCoinPanel.Update(TElapse); }
						if (m_pItemPanel != null) { m_pItemPanel.Update(TElapse); }

						if (m_showOverlay)
						{
								if (m_overlayCoef < 1)
								{
										// At 0.25 per second a full ramp takes four seconds; a 0.5
										// second frame from 0 gives 0.125, and a step from 0.9
										// that would reach 1.025 is clamped to 1.
										m_overlayCoef += TElapse*0.25f;

										if (m_overlayCoef >= 1)
										{
												m_overlayCoef = 1;
										}
								}
						}
						else
						{
								// Ramps down at the same rate while the flag is false.
								if (m_overlayCoef > 0)
								{
										m_overlayCoef -= TElapse*0.25f;

										if (m_overlayCoef <= 0)
										{
												m_overlayCoef = 0;
										}
								}
						}

						// update the vignette
						if (m_pVignette != null)
						{
								// If there is no fader, or it is fading to opaque, the vignette
								// keeps its current alpha, which is 0 right after spawning.
								Fader pFader = Globals.g_pGameManager.GetFader();
								if (pFader != null && pFader.IsFadingToOpaque() == false)
								{
										if (m_updateVignetteTexture == true)
										{
												// load the texture
												DataTexture pTexture = Globals.g_pAsset.GetTexture(AssetDefines.Texture.Vignette);
												if (pTexture != null)
												{
														m_updateVignetteTexture = true;
														OEConfig cfg = MelbeTor.Config;

														m_pVignette.SetTexture(pTexture);
														m_pVignette.SetDisplayedRegion(0, false);
														// Stretched to the full screen, matching the centred
														// position set in Create.
														m_pVignette.SetSize(cfg.screenWidth, cfg.screenHeight);
												}
										}

										// half visible
										m_pVignette.SetAlpha(0.5f);
								}
						}
				}

				/// <summary>
				/// Left empty: no matrix work is done from this screen.
				/// </summary>
				public override void UpdateMatrix()
				{
						// nothing
				}

				/// <summary>
				/// Only these two panels are drawn from here, message panel first.
				/// </summary>
				public override void UIDraw(int layer)
				{
						if (m_pMessagePanel != null) { m_pMessagePanel.UIDraw(layer); }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.UIDraw(layer); }
				}

				/// <summary>
				/// Touches go to the right menu, left menu and item panel in that order; the other
				/// panels receive none.
				/// </summary>
				public override void TouchAdded(int index, OEVector2 pPos)
				{
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.TouchAdded(index, pPos); }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.TouchAdded(index, pPos); }
						if (m_pItemPanel != null) { m_pItemPanel.TouchAdded(index, pPos); }
				}

				public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
				{
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.TouchBtnPressed(pBtn); }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.TouchBtnPressed(pBtn); }
						if (m_pItemPanel != null) { m_pItemPanel.TouchBtnPressed(pBtn); }
				}

				public override void TouchBtnTouched(GameObjectSpriteBtn pBtn)
				{
						// Only the item panel handles this event.
						if (m_pItemPanel != null) { m_pItemPanel.TouchBtnTouched(pBtn); }
				}

				// play
				public void ShowPlay(bool show)
				{
						// Showing play leaves the movement panel alone (ShowMovements controls
						// it), while hiding play hides it too.
						if (show)
						{
								if (m_pMenuRightPanel != null) { m_pMenuRightPanel.Show(); }
								if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.Show(); ; }
								if (m_pItemPanel != null) { m_pItemPanel.Show(); }
						}
						else
						{
								if (m_pMovementPanel != null) { m_pMovementPanel.Hide(true); }
								if (m_pMenuRightPanel != null) { m_pMenuRightPanel.Hide(); }
								if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.Hide(); }
								if (m_pItemPanel != null) { m_pItemPanel.Hide(); }
						}
				}

				// level cleared
				public void ShowLevelCleared(bool show)
				{
						if (m_pMessagePanel != null) { m_pMessagePanel.ShowLevelCleared(show); }

						// The overlay ramp starts whatever show is; only Reset clears the flag.
						m_showOverlay = true;
				}

				// game over
				public void ShowGameOver(bool show)
				{
						if (m_pMessagePanel != null) { m_pMessagePanel.ShowGameOver(show); }

						m_showOverlay = true;
				}

				// stars
				public void ShowStars(bool autoHide = true)
				{
						// autoHide is passed straight to the panel.
						if (m_pStarPanel != null) { m_pStarPanel.Show(autoHide); }
				}

				// coins
				public void ShowCoins(bool autoHide = true)
				{
						if (m_pCoinPanel != null) { m_pCoinPanel.Show(autoHide); }
				}

				// movements
				public void ShowMovements(bool show)
				{
						if (show)
						{
								if (m_pMovementPanel != null) { m_pMovementPanel.Show(); }
						}
						else
						{
								if (m_pMovementPanel != null) { m_pMovementPanel.Hide(false); }
						}
				}

				public void RemoveItem(int index)
				{
						if (m_pItemPanel != null) { m_pItemPanel.RemoveItem(index); }

						// show message
						GamePackModeType modeType = Globals.g_pGameManager.GetPackModeType();
						// Normal mode only removes the item.
						if (modeType == GamePackModeType.Normal) { return; }
						if (modeType == GamePackModeType.PlantFirst && m_allTreesPlanted == false)	// the first time
						{
								// Fires only when the last unused item has just been removed.
								if (m_pItemPanel != null && m_pItemPanel.GetUnsusedItemCount() == 0)
								{
										m_allTreesPlanted = true;

										World pWorld = Globals.LevelManager_GetWorld();
										// The world is told first, then the item panel is switched
										// to use mode.
										if (pWorld != null) { pWorld.OnReadyToPlay(); }

										// go back to play mode
										ItemUIConfig cfg = new ItemUIConfig();
										// Copies the equipped setup, then forces Use mode before
										// applying it.
										m_pItemPanel.GetConfigFromEquipped(cfg, true);
										cfg.modeType = ItemUIModeType.Use;
										m_pItemPanel.SetConfig(cfg);

										// Virtual, so a subclass's version runs here; the base one
										// forwards to the item panel.
										OnReadyToPlay();
								}
						}
				}

				public void CancelItem(int index)
				{
						if (m_pItemPanel != null) { m_pItemPanel.CancelItem(index); }
				}

				public bool AreAllTreesPlanted()
				{
						return m_allTreesPlanted;
				}

				public void CreateDialogButton()
				{
						if (m_pMenuRightPanel != null) { m_pMenuRightPanel.CreateDialogButton(); }
				}

				public void SetCanCountdown(bool canCountdown)
				{
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.SetCanCountdown(canCountdown); }
				}

				/// <summary>
				/// Also called from RemoveItem once plant-first placement is complete.
				/// </summary>
				public virtual void OnReadyToPlay()
				{
						// the two steps are completed
						if (m_pItemPanel != null) { m_pItemPanel.OnReadyToPlay(); }
				}

				public virtual void OnVehicleMove()
				{
						// the vehicle is moving
						if (m_pItemPanel != null) { m_pItemPanel.OnVehicleMove(); }
				}

				/// <summary>
				/// Undo is forwarded to the item panel first, then to the left menu.
				/// </summary>
				public virtual void OnUndo()
				{
						// some item were enabled/disabled
						if (m_pItemPanel != null) { m_pItemPanel.OnUndo(); }
						if (m_pMenuLeftPanel != null) { m_pMenuLeftPanel.OnUndo(); }
				}

				/// <summary>
				/// Returns null before Create and after Dispose.
				/// </summary>
				public ItemPanel GetItemPanel()
				{
						return m_pItemPanel;
				}
		}
}
