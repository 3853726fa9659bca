/*
 * Runs an end-of-level score panel made of two boxes: the left one shows a running total, and the
 * right one shows a per-category amount beside a small icon. Show starts a timed sequence. Update
 * fades and bounces the panel in, then for each of the star, tree and time categories ShowState
 * loads an amount into the right box and Update drains it into the left total a few points per
 * tick. ShowState(3) then puts the level score on the left and the super score on the right.
 * UpdateUIFromData rewrites the number texts only when the values change, and UpdateMatrix lays
 * out all eight objects against the panel matrix, whose scale carries the pop-in and bounce.
 */
using GarnoLio;

namespace TractorTrails
{
    /// <summary>
    /// Create must run before any display object exists; every other method null-checks the
    /// objects, except the state 3 branch of ShowState.
    /// </summary>
    public class LevelEndScorePanel : UIPanel
    {
        protected GameObjectSprite m_pLeftBack;
        protected GameObjectText m_pLeftScoreText;
        protected GameObjectText m_pLeftScoreNumText;
        protected GameObjectSprite m_pRightBack;
        protected GameObjectText m_pRightScoreText1;
        protected GameObjectText m_pRightScoreText2;
        protected GameObjectText m_pRightScoreNumText;
        protected GameObjectSprite m_pMiniIcon;

        /// <summary>
        /// m_show requests the fade-in, and m_showCoef is its progress from 0 to 1, which drives
        /// both alpha and scale.
        /// </summary>
        protected bool m_show;
        protected float m_showCoef;
        /// <summary>
        /// m_tick is the phase fed to Sin for the bounce, and m_bounceMax is its amplitude, which
        /// decays to zero.
        /// </summary>
        protected float m_tick;
        protected float m_bounceMax;

        /// <summary>
        /// m_countScore enables the category sequence, and m_state indexes it: 0 stars, 1 trees, 2
        /// time, 3 final totals.
        /// </summary>
        protected bool m_countScore;
        protected int m_state;
        /// <summary>
        /// m_stateTime is the pause before the next ShowState call fires. While it is above zero,
        /// no points are transferred.
        /// </summary>
        protected float m_stateTime;
        /// <summary>
        /// m_scoreDelay holds the counting back after a new category appears. m_updateScoreTime
        /// spaces transfers 0.025 s apart, and m_scoreAddMul sets how many points each transfer
        /// moves.
        /// </summary>
        protected float m_scoreDelay;
        protected float m_updateScoreTime;
        protected float m_scoreAddMul;
        /// <summary>
        /// m_score is the left-hand total and m_detailScore the amount still waiting in the right
        /// box; points move from the second into the first.
        /// </summary>
        protected uint m_score;
        protected uint m_detailScore;
        /// <summary>
        /// m_canPlaySound is switched on when state 0's timer expires, and nothing in this class
        /// clears it afterwards. m_soundTime is a cooldown that keeps score ticks at least 0.06 s
        /// apart.
        /// </summary>
        protected bool m_canPlaySound;
        protected float m_soundTime;

        /// <summary>
        /// m_cachedScore and m_cachedDetailScore hold the last values written as text. They start
        /// at 0, matching the "0" set in Create, so no text is rewritten until a value changes.
        /// </summary>
        protected uint m_cachedScore;
        protected uint m_cachedDetailScore;

        public LevelEndScorePanel()
        {
            m_pLeftBack = null;
            m_pLeftScoreText = null;
            m_pLeftScoreNumText = null;
            m_pRightBack = null;
            m_pRightScoreText1 = null;
            m_pRightScoreText2 = null;
            m_pRightScoreNumText = null;
            m_pMiniIcon = null;

            m_show = false;
            m_showCoef = 0.0f;
            m_tick = 0.0f;
            m_bounceMax = 0.0f;

            m_countScore = false;
            m_state = 0;
            m_stateTime = 0.0f;
            m_scoreDelay = 0.0f;
            m_updateScoreTime = 0.0f;
            m_scoreAddMul = 0.0f;
            m_score = 0;
            m_detailScore = 0;
            m_canPlaySound = false;
            m_soundTime = 0.0f;

            m_cachedScore = 0;
            m_cachedDetailScore = 0;
        }

        /// <summary>
        /// Each object is destroyed and its field nulled, so a second Dispose does nothing and a
        /// later Create spawns fresh objects. The base class is disposed last.
        /// </summary>
        public override void Dispose()
        {
            if (m_pLeftBack != null) {
                MelbeTor.Engine.ObjectDestroy(m_pLeftBack);
                m_pLeftBack = null;
            }

            if (m_pLeftScoreText != null) {
                MelbeTor.Engine.ObjectDestroy(m_pLeftScoreText);
                m_pLeftScoreText = null;
            }

            if (m_pLeftScoreNumText != null) {
                MelbeTor.Engine.ObjectDestroy(m_pLeftScoreNumText);
                m_pLeftScoreNumText = null;
            }

            if (m_pRightBack != null) {
                MelbeTor.Engine.ObjectDestroy(m_pRightBack);
                m_pRightBack = null;
            }

            if (m_pRightScoreText1 != null) {
                MelbeTor.Engine.ObjectDestroy(m_pRightScoreText1);
                m_pRightScoreText1 = null;
            }

            if (m_pRightScoreText2 != null) {
                MelbeTor.Engine.ObjectDestroy(m_pRightScoreText2);
                m_pRightScoreText2 = null;
            }

            if (m_pRightScoreNumText != null) {
                MelbeTor.Engine.ObjectDestroy(m_pRightScoreNumText);
                m_pRightScoreNumText = null;
            }

            if (m_pMiniIcon != null) {
                MelbeTor.Engine.ObjectDestroy(m_pMiniIcon);
                m_pMiniIcon = null;
            }

            base.Dispose();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Each spawn is guarded by a null check, so calling Create again only fills in missing
        /// objects and never duplicates them. All objects go on the same UI layer.
        /// </summary>
        public override void Create()
        {
            if (m_pLeftBack == null) {
                m_pLeftBack = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);

                m_pLeftBack.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.ScorePanel, true);
                m_pLeftBack.SetApplyHalfTexelFix(true);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pLeftBack,
                    (int)AssetDefines.UICommon_TextureRegion.ScorePanel, 1.0f);
            }
            if (m_pLeftScoreText == null) {
                m_pLeftScoreText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pLeftScoreText.SetText(GameUtils.MLT("SCORE"));
                m_pLeftScoreText.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pLeftScoreText, 1.0f);
            }
            if (m_pLeftScoreNumText == null) {
                // The number texts draw with the UICommon texture rather than UIFont and are
                // left-justified, so digits grow to the right of their anchor.
                m_pLeftScoreNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pLeftScoreNumText.SetText("0");
                m_pLeftScoreNumText.SetJustification(eTextJustifyType.Left);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pLeftScoreNumText, 0.75f);
            }
            if (m_pRightBack == null) {
                m_pRightBack = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);

                m_pRightBack.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.ScorePanel, true);
                m_pRightBack.SetApplyHalfTexelFix(true);
                GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pRightBack,
                    (int)AssetDefines.UICommon_TextureRegion.ScorePanel, 1.0f);
            }
            if (m_pRightScoreText1 == null) {
                m_pRightScoreText1 = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pRightScoreText1.SetText(GameUtils.MLT("SUPER"));
                m_pRightScoreText1.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pRightScoreText1, 0.75f);
            }
            if (m_pRightScoreText2 == null) {
                m_pRightScoreText2 = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UIFont),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pRightScoreText2.SetText(GameUtils.MLT("SCORE"));
                m_pRightScoreText2.SetJustification(eTextJustifyType.Centre);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pRightScoreText2, 0.75f);
            }
            if (m_pRightScoreNumText == null) {
                m_pRightScoreNumText = MelbeTor.Engine.ObjectSpawnText(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2);

                m_pRightScoreNumText.SetText("0");
                m_pRightScoreNumText.SetJustification(eTextJustifyType.Left);
                GameUtils.ApplyGameObjectTextToScaleFactor(m_pRightScoreNumText, 0.75f);
            }
            // The mini icon is spawned with no region; ShowState picks the star, tree or clock
            // region for each category.
            if (m_pMiniIcon == null) {
                m_pMiniIcon = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture(AssetDefines.Texture.UICommon),
                    eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0);
            }
        }

        /// <summary>
        /// Runs four steps per frame: the fade and bounce animation, the score-counting state
        /// machine, the text refresh, and a throttled sound. Base Update runs last.
        /// </summary>
        public override void Update(float TElapse)
        {
            bool playSound = false;

            m_soundTime -= TElapse;
            if (m_soundTime <= 0.0f) {
                m_soundTime = 0.0f;
            }

            // At 8 per second the fade-in reaches 1 after 0.125 s. It is clamped so the equality
            // test below can become true.
            if (m_show == true && m_showCoef < 1.0f) {
                m_showCoef += (TElapse * 8.0f);
                if (m_showCoef >= 1.0f) {
                    m_showCoef = 1.0f;
                }

                m_update = true;
            }

            // The bounce runs only once the fade is complete. The phase advances 15 radians per
            // second, and the amplitude falls 0.35 per second, so Show's 0.1 dies out after about
            // 0.29 s.
            if (m_showCoef == 1.0f) {
                m_tick += (TElapse * 15.0f);

                if (m_bounceMax > 0.0f) {
                    m_bounceMax -= (TElapse * 0.35f);
                    if (m_bounceMax <= 0.0f) {
                        m_bounceMax = 0.0f;
                    }

                    m_update = true;
                }
            }

            // Only the two boxes and the left label and numbers follow m_showCoef. The right-hand
            // captions and the mini icon get their alpha from ShowState and Hide.
            if (m_update == true) {
                if (m_pLeftBack != null) {
                    m_pLeftBack.SetAlpha(m_showCoef);
                }
                if (m_pLeftScoreText != null) {
                    m_pLeftScoreText.SetAlpha(m_showCoef);
                }
                if (m_pLeftScoreNumText != null) {
                    m_pLeftScoreNumText.SetAlpha(m_showCoef);
                }

                if (m_pRightBack != null) {
                    m_pRightBack.SetAlpha(m_showCoef);
                }
                if (m_pRightScoreNumText != null) {
                    m_pRightScoreNumText.SetAlpha(m_showCoef);
                }
            }


            // Each category runs in two phases. First m_stateTime counts down and then calls
            // ShowState to load the category. Next m_stateTime stays at zero while the else branch
            // drains m_detailScore into m_score. When the drain finishes, m_stateTime returns to
            // 0.5 and m_state advances.
            if (m_countScore == true) {
                if (m_stateTime > 0.0f) {
                    m_stateTime -= TElapse;
                    if (m_stateTime <= 0.0f) {
                        m_stateTime = 0.0f;
                    }

                    if (m_stateTime == 0.0f) {
                        // State 0 was already shown by Show. Calling ShowState(0) again here
                        // reloads the star amount after the opening pause, and this is also the
                        // point where sounds become allowed.
                        if (m_state == 0) {
                            ShowState(m_state);
                            m_scoreDelay = 0.4f;
                            m_scoreAddMul = 1.0f;
                            m_canPlaySound = true;
                        }
                        else if (m_state == 1) {
                            ShowState(m_state);
                            m_scoreDelay = 0.4f;
                            m_scoreAddMul = 1.0f;
                        }
                        else if (m_state == 2) {
                            ShowState(m_state);
                            m_scoreDelay = 0.4f;
                            m_scoreAddMul = 1.0f;
                        }
                        else if (m_state == 3) {
                            ShowState(m_state);
                            m_countScore = false;
                        }
                    }
                }
                else {
                    // The else branch runs only when m_stateTime is zero. The 0.4 s delay set when
                    // a category appears has to elapse before any points move.
                    m_scoreDelay -= TElapse;
                    if (m_scoreDelay <= 0.0f) {
                        m_scoreDelay = 0.0f;
                    }

                    if (m_scoreDelay == 0.0f) {
                        m_updateScoreTime -= TElapse;
                        // Transfers happen every 0.025 s. The first one after the delay fires on
                        // the frame the delay ends, because the timer was left at or below zero.
                        if (m_updateScoreTime <= 0.0f) {
                            m_updateScoreTime = 0.025f;

                            if (m_detailScore > 0) {
                                // The step size is the truncated multiplier, which grows 0.25 per
                                // transfer. Starting from 1.0, the steps go 1, 1, 1, 1, 2, 2, 2,
                                // 2, 3, and so on, which speeds up large counts. The last step is
                                // capped at what remains.
                                uint addScore = (uint)(1.0f * m_scoreAddMul);
                                m_scoreAddMul += 0.25f;
                                if (m_detailScore < addScore) {
                                    addScore = m_detailScore;
                                }
                                m_detailScore -= addScore;
                                m_score += addScore;
                                playSound = true;
                            }

                            // A category worth zero points skips the drain: on the first transfer
                            // tick it schedules the next state.
                            if (m_detailScore == 0) {
                                m_stateTime = 0.5f;
                                m_state += 1;
                            }
                        }
                    }
                }
            }

            UpdateUIFromData();

            // A sound plays only on frames where points actually moved and the cooldown has run
            // out.
            if (m_canPlaySound == true) {
                if (playSound == true && m_soundTime == 0.0f) {
                    m_soundTime = 0.06f;

                    CommonSoundManager commonSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
                    if (commonSoundManager != null) {
                        commonSoundManager.Play(CommonSoundType.UIScore);
                    }
                }
            }

            base.Update(TElapse);
        }

        /// <summary>
        /// Positions the panel and then every child. Children get offsets relative to the panel
        /// matrix, so the panel's scale also spreads them apart.
        /// </summary>
        public override void UpdateMatrix()
        {
            float scaleFactor = GameUtils.GetScreenScaleFactor();
            OEVector3 tempVector = new OEVector3();
            tempVector.Set(0.0f, 0.0f, 0.0f);

            // Without a parent, the panel sits at the origin. With one, it sits at the parent's
            // centre, shifted 50 scaled units in y.
            if (m_pParent != null) {
                tempVector.x = m_pParent.GetWidth() * 0.5f;
                tempVector.y = m_pParent.GetHeight() * 0.5f - (50.0f * scaleFactor);
            }

            OEMaths.Matrix43_SetPosition(ref m_mat, tempVector);

            // The scale grows from 0.75 to 1.0 during the fade, then oscillates by up to
            // m_bounceMax. For example, with showCoef 1, bounceMax 0.1 and Sin equal to 1, the
            // scale is 1.1. Only the two diagonal entries are written, after the position is set.
            float scale = 0.75f + (m_showCoef * 0.25f) + (OEMaths.Sin(m_tick) * m_bounceMax);
            m_mat.M[0, 0] = scale;
            m_mat.M[1, 1] = scale;

            OEMatrix43 translationMat = new OEMatrix43(true);

            OEMaths.Matrix43_SetIdentity(ref translationMat);
            // The offsets are built up in tempVector from one block to the next, so each block
            // depends on the ones before it. In scaled units the left side comes out as back
            // (-100, 0), label (-108, 0) and number (-100, 0).
            if (m_pLeftBack != null) {
                tempVector.x = -100.0f * scaleFactor;
                tempVector.y = 0.0f * scaleFactor;
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pLeftBack, translationMat, m_mat);
            }

            if (m_pLeftScoreText != null) {
                tempVector.x -= (8.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pLeftScoreText, translationMat, m_mat);
            }

            if (m_pLeftScoreNumText != null) {
                tempVector.x += (8.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pLeftScoreNumText, translationMat, m_mat);
            }

            // The right side resets to (100, 0) for its back. The captions go to (92, 8) and (92,
            // -8), the number to (100, 0), and the mini icon to (84, 0), left of the number.
            if (m_pRightBack != null) {
                tempVector.x = 100.0f * scaleFactor;
                tempVector.y = 0.0f * scaleFactor;
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pRightBack, translationMat, m_mat);
            }

            if (m_pRightScoreText1 != null) {
                tempVector.x -= (8.0f * scaleFactor);
                tempVector.y += (8.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pRightScoreText1, translationMat, m_mat);
            }

            if (m_pRightScoreText2 != null) {
                tempVector.y -= (16.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pRightScoreText2, translationMat, m_mat);
            }

            if (m_pRightScoreNumText != null) {
                tempVector.x += (8.0f * scaleFactor);
                tempVector.y = 0.0f * scaleFactor;
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pRightScoreNumText, translationMat, m_mat);
            }

            if (m_pMiniIcon != null) {
                tempVector.x -= (16.0f * scaleFactor);
                OEMaths.Matrix43_SetPosition(ref translationMat, tempVector);

                Utils.Matrix43_MultMatrix43(m_pMiniIcon, translationMat, m_mat);
            }
        }

        public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
        {
        }

        /// <summary>
        /// Hides everything at once instead of fading it, and stops the sequence. m_showCoef is not
        /// reset, so the fade only replays after Show.
        /// </summary>
        public void Hide()
        {
            if (m_pLeftBack != null) {
                m_pLeftBack.SetAlpha(0.0f);
            }
            if (m_pLeftScoreText != null) {
                m_pLeftScoreText.SetAlpha(0.0f);
            }
            if (m_pLeftScoreNumText != null) {
                m_pLeftScoreNumText.SetAlpha(0.0f);
            }

            if (m_pRightBack != null) {
                m_pRightBack.SetAlpha(0.0f);
            }
            if (m_pRightScoreText1 != null) {
                m_pRightScoreText1.SetAlpha(0.0f);
            }
            if (m_pRightScoreText2 != null) {
                m_pRightScoreText2.SetAlpha(0.0f);
            }
            if (m_pRightScoreNumText != null) {
                m_pRightScoreNumText.SetAlpha(0.0f);
            }

            if (m_pMiniIcon != null) {
                m_pMiniIcon.SetAlpha(0.0f);
            }

            m_show = false;
            m_countScore = false;
        }

        /// <summary>
        /// Leaves both boxes, labels and numbers at their current alpha so the final figures stay
        /// visible. Only the icon is hidden, and counting stops.
        /// </summary>
        public void HideAllExceptScore()
        {
            if (m_pMiniIcon != null) {
                m_pMiniIcon.SetAlpha(0.0f);
            }

            m_show = false;
            m_countScore = false;
        }

        /// <summary>
        /// Restarts the whole sequence. The total goes to zero, and the fade, bounce and state
        /// timers are rewound. ShowState(0) loads the star amount immediately, so it is visible
        /// during the 0.5 s opening pause.
        /// </summary>
        public void Show()
        {
            m_countScore = true;
            m_state = 0;
            m_stateTime = 0.5f;
            m_show = true;
            m_showCoef = 0.0f;
            m_tick = 0.0f;
            m_bounceMax = 0.1f;
            m_score = 0;
            ShowState(m_state);
        }

        /// <summary>
        /// Formats a number and rewrites its text only when the value differs from the cached one.
        /// Values above 9999 switch that text to a 0.5 scale so the wider number still fits.
        /// </summary>
        protected void UpdateUIFromData()
        {
            string textString = new string(new char[64]);

            if (m_cachedScore != m_score) {
                m_cachedScore = m_score;
                textString = string.Format("{0:D}", m_cachedScore);
                if (m_pLeftScoreNumText != null) {
                    m_pLeftScoreNumText.SetText(textString);
                    if (m_cachedScore > 9999) {
                        GameUtils.ApplyGameObjectTextToScaleFactor(m_pLeftScoreNumText, 0.5f);
                    }
                }
            }

            if (m_cachedDetailScore != m_detailScore) {
                m_cachedDetailScore = m_detailScore;
                textString = string.Format("{0:D}", m_cachedDetailScore);
                if (m_pRightScoreNumText != null) {
                    m_pRightScoreNumText.SetText(textString);
                    if (m_cachedDetailScore > 9999) {
                        GameUtils.ApplyGameObjectTextToScaleFactor(m_pRightScoreNumText, 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the amount for one category into m_detailScore and switches the icon to match.
        /// States 1 and 2 fall back to zero when the world or level manager is missing.
        /// </summary>
        protected void ShowState(int state)
        {
            if (state == 0) {
                if (m_pMiniIcon != null) {
                    m_pMiniIcon.SetAlpha(1.0f);
                }

                m_detailScore = Globals.g_pGameManager.GetStarScore();

                if (m_pMiniIcon != null) {
                    m_pMiniIcon.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.Star, true);
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMiniIcon,
                        (int)AssetDefines.UICommon_TextureRegion.Star, 1.0f);
                }
            }
            else if (state == 1) {
                m_detailScore = 0;

                World world = Globals.LevelManager_GetWorld();
                if (world != null) {
                    // The tree amount is computed by the game manager from the number of grown
                    // trees in the current world.
                    int numTreeGrown = world.GetNumberOfGrownTrees();
                    m_detailScore = Globals.g_pGameManager.GetTreeScore(numTreeGrown);
                }

                if (m_pMiniIcon != null) {
                    m_pMiniIcon.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.IconTree, true);
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMiniIcon,
                        (int)AssetDefines.UICommon_TextureRegion.IconTree, 1.0f);
                }
            }
            else if (state == 2) {
                m_detailScore = 0;

                LevelManager levelManager = Globals.g_pLevelManager;
                World world = Globals.LevelManager_GetWorld();
                if (levelManager != null && world != null) {

                    // The time amount is computed by the game manager from the level's cleared
                    // time and the world's time to beat.
                    double actualTime = levelManager.GetClearedTime();
                    double scoreTime = world.GetTimeToBeat();
                    m_detailScore = Globals.g_pGameManager.GetTimeScore(actualTime, scoreTime);
                }

                if (m_pMiniIcon != null) {
                    m_pMiniIcon.SetDisplayedRegion((int)AssetDefines.UICommon_TextureRegion.IconClock, true);
                    GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pMiniIcon,
                        (int)AssetDefines.UICommon_TextureRegion.IconClock, 1.0f);
                }
            }
            else if (state == 3) {
                // State 3 stops counting and sets the totals directly: the left shows the level
                // score, the right shows the super score converted to uint, and the two right-hand
                // captions appear.
                if (m_pMiniIcon != null) {
                    m_pMiniIcon.SetAlpha(0.0f);
                }

                m_score = Globals.g_pGameManager.GetLevelScore();
                m_detailScore = (uint)Globals.g_pGameManager.GetSuperScore(-1, -1);

                m_pRightScoreText1.SetAlpha(1.0f);
                m_pRightScoreText2.SetAlpha(1.0f);
            }
        }
    }
}
