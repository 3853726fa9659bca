/*
 * Builds the level-select screen's scrolling pack view and a panel holding a back button.
 * LevelSelectCenterPanel owns one LevelSelectScrollPanel sized to itself. It slides that panel in
 * from the parent's right edge and passes update, draw and touch calls to it, with touches passed
 * only once the slide has finished. The scroll panel holds a pack name label and four part panels.
 * It turns first-finger drags into a clamped scroll offset with a short fling afterwards, and asks
 * the frontend manager to show or hide the key as the offset passes the thresholds of locked
 * parts. Each UpdateMatrix builds on the parent's matrix, so SetParent and SetDimension must come
 * before Create.
 */
using System;
using GarnoLio;

namespace TractorTrails
{
public class LevelSelectScrollPanel : UIPanel
{
	protected GameObjectText m_pPackName;
	protected OEVector3 m_scrollPosition = new OEVector3();
	/// <summary>
	/// Offsets of the four part panels inside this panel, filled by SetPartPositions; their
	/// vertical span also sets the scroll range.
	/// </summary>
	protected OEVector3[] m_partPosition = new OEVector3[4];
	/// <summary>
	/// Scroll y thresholds, one per part; at or past a threshold whose part is locked, Update shows
	/// the key.
	/// </summary>
	protected float[] m_keyYPosition = new float[4];
	protected LevelSelectPartPanel[] m_pPartPanel = new LevelSelectPartPanel[4];

	//	control
	protected int m_packIndex;
	protected bool m_touchDown;
	protected bool m_touchMove;
	/// <summary>
	/// Scroll position minus the first touch point, so the content keeps its place under the finger
	/// while dragging.
	/// </summary>
	protected OEVector2 m_touchOffset = new OEVector2();
	/// <summary>
	/// Last drag step (pTo - pFrom); after release it is reused as the per-frame velocity of the
	/// fling.
	/// </summary>
	protected OEVector2 m_moveDifference = new OEVector2();
	/// <summary>
	/// Fling strength: set to 1 on a fast release, then decayed to 0 in Update.
	/// </summary>
	protected float m_acceleration;
	/// <summary>
	/// Whether the key was last shown, so ShowKey is called only when the state changes.
	/// </summary>
	protected bool m_showKey;

	public LevelSelectScrollPanel()
	{
		m_scrollPosition.Set (0,0,0);
		m_pPackName = null;

		for (int i=0; i<4; i++) {
			m_partPosition[i].Set (0,0,0);
			m_keyYPosition[i] = 0;
			m_pPartPanel[i] = null;
		}

		m_packIndex = 0;
		m_touchDown = false;
		m_touchMove = false;
		m_touchOffset.Set (0,0);
		m_moveDifference.Set (0,0);
		m_acceleration = 0;
		m_showKey = false;
	}

	public override void Dispose ()
	{
		if (m_pPackName != null) {
			MelbeTor.Engine.ObjectDestroy (m_pPackName);
			m_pPackName = null;
		}

		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] != null) {
				m_pPartPanel[i].Dispose ();
				m_pPartPanel[i] = null;
			}
		}

		base.Dispose ();
	}

	public virtual void Create (int packIndex)
	{
		// Only pack indices 0 to 5 are accepted; any other value returns early and leaves the
		// panel empty.
		if (packIndex < 0 || packIndex >= 6) return;

		m_packIndex = packIndex;

		String text = new String (new char[128]);
		// The null guards here and on the part panels let a repeated Create reuse existing
		// children instead of spawning duplicates.
		if (m_pPackName == null) {
			text = string.Format ("{0} {1}", GameUtils.MLT (GameDefines.g_gamePackList.list [packIndex].name[0]), GameUtils.MLT (GameDefines.g_gamePackList.list [packIndex].name[1]));
			m_pPackName = MelbeTor.Engine.ObjectSpawnText (Globals.g_pAsset.GetTexture (AssetDefines.Texture.UIFont), eObjectCategory.UI, GameDefines.LAYER_UI_MID2);
			m_pPackName.SetText (text);
			m_pPackName.SetJustification (eTextJustifyType.Centre);
			GameUtils.ApplyGameObjectTextToScaleFactor (m_pPackName, 1.0f);
		}

		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] == null) {
				m_pPartPanel[i] = new LevelSelectPartPanel ();
				m_pPartPanel[i].SetParent (this);
				m_pPartPanel[i].Create (m_packIndex, i);
			}
		}

		// Part positions are computed from m_width and m_height, so the dimension must be set
		// before Create.
		SetPartPositions ();

		if (Globals.g_pGameManager != null) {
			OEVector2 minPos = new OEVector2 ();
			minPos.Set (0, 0);
			// Clamping (0,0) into the scroll range starts the view at the lowest allowed offset,
			// which is the centred position.
			CapWithMinMaxArea (ref minPos);
			m_scrollPosition.Set (minPos.x, minPos.y, 0);
			SetUpdate ();
		}
	}

	public override void Update (float TElapse)
	{
		if (m_acceleration > 0) {
			OEVector3 oldpos = new OEVector3 ();
			OEVector2 newpos = new OEVector2 ();
			oldpos = m_scrollPosition;

			// Decays at 2 per second, so a fling from 1 lasts half a second; e.g. with a 10 unit
			// step and TElapse 0.1 the factor becomes 0.8 and the panel moves 8 units that frame.
			m_acceleration -= TElapse*2.0f;
			if (m_acceleration < 0) m_acceleration = 0;
			float frictionCoeff = m_acceleration;
			newpos.x = oldpos.x + m_moveDifference.x*frictionCoeff;
			newpos.y = oldpos.y + m_moveDifference.y*frictionCoeff;
			CapWithMinMaxArea (ref newpos);
			m_scrollPosition.Set (newpos.x, newpos.y, 0);

			SetUpdate ();
		}

		base.Update (TElapse);

		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] != null) {
				m_pPartPanel[i].Update (TElapse);
			}
		}

		// Parts are tested in order, and the first one whose threshold is reached and which is
		// still locked shows the key; if none matches, the key is hidden.
		if (m_scrollPosition.y >= m_keyYPosition[0] && !Globals.g_pGameManager.IsPackUnlocked (m_packIndex, 0)) {
			if (!m_showKey) {
				FrontendManager pManager = Globals.g_pFrontendManager;
				if (pManager != null) pManager.ShowKey (true);
			}
			m_showKey = true;
		} else if (m_scrollPosition.y > m_keyYPosition[1] && !Globals.g_pGameManager.IsPackUnlocked (m_packIndex, 1)) {
			if (!m_showKey) {
				FrontendManager pManager = Globals.g_pFrontendManager;
				if (pManager != null) pManager.ShowKey (true);
			}
			m_showKey = true;
		} else if (m_scrollPosition.y >= m_keyYPosition[2] && !Globals.g_pGameManager.IsPackUnlocked (m_packIndex, 2)) {
			if (!m_showKey) {
				FrontendManager pManager = Globals.g_pFrontendManager;
				if (pManager != null) pManager.ShowKey (true);
			}
			m_showKey = true;
		} else if (m_scrollPosition.y >= m_keyYPosition[3] && !Globals.g_pGameManager.IsPackUnlocked (m_packIndex, 3)) {
			if (!m_showKey) {
				FrontendManager pManager = Globals.g_pFrontendManager;
				if (pManager != null) pManager.ShowKey (true);
			}
			m_showKey = true;
		} else {
			if (m_showKey) {
				FrontendManager pManager = Globals.g_pFrontendManager;
				if (pManager != null) pManager.ShowKey (false);
			}
			m_showKey = false;
		}
	}

	public override void UpdateMatrix ()
	{
		float screenScale = GameUtils.GetScreenScaleFactor ();

		// update matrix by itself
		OEVector3 oldpos = new OEVector3 ();
		oldpos.Set (0, 0, 0);
		// Own transform is the scroll offset applied on top of the parent's matrix; with no
		// parent, m_mat keeps its previous value.
		OEMatrix43 pSetMatrix = new OEMatrix43 (true);	OEMaths.Matrix43_SetIdentity (ref pSetMatrix);
		if (m_pParent != null) {
			OEMaths.Matrix43_SetPosition (ref pSetMatrix, m_scrollPosition);
			Utils.Matrix43_MultMatrix43 (ref m_mat, pSetMatrix, m_pParent.GetMatrix ());
		}

		// update sub-objects
		if (m_pPackName != null) {
			if (m_pParent != null) {
				// Pack name is centred horizontally, 16 scaled units below the parent's top edge.
				oldpos.x = m_pParent.GetWidth()*0.5f;
				oldpos.y = m_pParent.GetHeight()-16*screenScale;
			}
			OEMaths.Matrix43_SetPosition (ref pSetMatrix, oldpos);
			Utils.Matrix43_MultMatrix43 (m_pPackName, pSetMatrix, m_mat);
		}

		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] != null) {
				oldpos = m_partPosition[i];
				OEMaths.Matrix43_SetPosition (ref pSetMatrix, oldpos);
				OEMatrix43 mat = m_pPartPanel[i].GetMatrix ();
				Utils.Matrix43_MultMatrix43 (ref mat, pSetMatrix, m_mat);

				// Each part panel is flagged to rebuild its children from the new matrix.
				m_pPartPanel[i].SetUpdate ();
			}
		}
	}

	public virtual void DrawFrames ()
	{
		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] != null) {
				m_pPartPanel[i].DrawFrame ();
			}
		}
	}

	public override void TouchAdded(int index, OEVector2 pPos)
	{
			// Only the first touch index scrolls the panel; other fingers are ignored.
			if (index == 0) {
				m_touchMove = false;
				// A new touch stops any fling in progress.
				m_acceleration = 0;
				if (!m_touchDown) {
					m_touchDown = true;
					OEVector3 oldpos = new OEVector3 ();
					oldpos = m_scrollPosition;
					m_touchOffset.x = oldpos.x - pPos.x;
					m_touchOffset.y = oldpos.y - pPos.y;
				}
			}
	}

	public override void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
	{
			if (index == 0) {
				m_touchMove = true;
				m_acceleration = 0;
				if (m_touchDown) {
					OEVector2 newpos = new OEVector2 ();
					// The position follows the touch through the stored offset and is clamped to
					// the scroll range.
					newpos = pFrom + m_touchOffset;
					CapWithMinMaxArea (ref newpos);
					m_scrollPosition.Set (newpos.x, newpos.y, 0);
					SetUpdate ();
				
					m_moveDifference = pTo - pFrom;
				}

				// Level buttons in every part are disabled while dragging, so a finger lifted over
				// a button after a drag does not pick a level; TouchRemoved enables them again.
				for (int i=0; i<4; i++) {
					if (m_pPartPanel[i] != null) {
						for (int k=0; k<26; k++) {
							if (m_pPartPanel[i].m_pLevelButton[k] != null) {
								if (m_pPartPanel[i].m_pLevelButton[k].m_pButton != null) {
									m_pPartPanel[i].m_pLevelButton[k].m_pButton.SetEnabled (false);
								}
							}
						}
					}
				}
			}
	}

	public override void TouchRemoved(int index, OEVector2 pPos)
	{
		float screenScale = GameUtils.GetScreenScaleFactor ();
			if (index == 0) {
				m_touchDown = false;

				if (m_touchMove) {
					float dsq = OEMaths.Vector2_Length2 (m_moveDifference);

					// The threshold is screenScale*16 in squared units; e.g. at scale 1 a last
					// step of (0,5) gives 25 > 16 and starts a fling, while (0,3) gives 9 and does
					// not.
					float MINSQ = screenScale*4*4;
					if (dsq > MINSQ) {
						m_acceleration = 1.0f;
					}
				}

				for (int i=0; i<4; i++) {
					if (m_pPartPanel[i] != null) {
						for (int k=0; k<26; k++) {
							if (m_pPartPanel[i].m_pLevelButton[k] != null) {
								if (m_pPartPanel[i].m_pLevelButton[k].m_pButton != null) {
									m_pPartPanel[i].m_pLevelButton[k].m_pButton.SetEnabled (true);
								}
							}
						}
					}
				}
			}
	}

	public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
	{
		// m_touchMove stays set after a drag until the next TouchAdded, so a press that ends a
		// drag is not passed to the parts.
		if (m_touchMove) return;

		for (int i=0; i<4; i++) {
			if (m_pPartPanel[i] != null) {
				m_pPartPanel[i].TouchBtnPressed (pBtn);
			}
		}
	}

	protected void GetMinMaxArea (ref OEVector2 pMin, ref OEVector2 pMax)
	{
		// Large opposite sentinels, so the first part position sets every bound.
		float minX = 3.4e+37f;
		float maxX = -3.4e+37f;
		float minY = 3.4e+37f;
		float maxY = -3.4e+37f;

		int i;
		for (i=0; i<4; i++) {
			if (m_partPosition [i].x < minX)
				minX = m_partPosition [i].x;
			if (m_partPosition [i].x > maxX)
				maxX = m_partPosition [i].x;
			if (m_partPosition [i].y < minY)
				minY = m_partPosition [i].y;
			if (m_partPosition [i].y > maxY)
				maxY = m_partPosition [i].y;
		}

		// Only the vertical span of the parts is used; at scale 1 the parts span 350 units, which
		// gives a scroll range of 280 (80%).
		float height = maxY - minY;
		if (m_pParent != null) {
			// Both x limits are the same centred value, so horizontal scrolling is locked; without
			// a parent, the caller's vectors stay unchanged.
			pMin.x = m_pParent.GetWidth () * 0.5f - m_width * 0.5f;
			pMin.y = m_pParent.GetHeight () * 0.5f - m_height * 0.5f;
		}
		if (m_pParent != null) {
			pMax.x = m_pParent.GetWidth () * 0.5f - m_width * 0.5f;
			pMax.y = m_pParent.GetHeight () * 0.5f - m_height * 0.5f + height * 0.8f;
		}
	}

	protected void CapWithMinMaxArea (ref OEVector2 pPositionOut)
	{
		OEVector2 pMin = new OEVector2 ();
		OEVector2 pMax = new OEVector2 ();
		GetMinMaxArea (ref pMin, ref pMax);

		// Each axis is clamped on its own into [min, max].
		if (pPositionOut.x < pMin.x) pPositionOut.x = pMin.x;
		else if (pPositionOut.x > pMax.x) pPositionOut.x = pMax.x;
		if (pPositionOut.y < pMin.y) pPositionOut.y = pMin.y;
		else if (pPositionOut.y > pMax.y) pPositionOut.y = pMax.y;
	}

	protected void SetPartPositions ()
	{
		float screenScale = GameUtils.GetScreenScaleFactor ();

		OEVector3 pos = new OEVector3 ();
		pos.x = m_width*0.5f;
		// Parts are stacked downward starting 96 scaled units below the top, with gaps of 145, 115
		// and 90, so part 0 is the highest.
		pos.y = m_height-96*screenScale;
		pos.z = 0;

		m_partPosition[0] = pos;
		pos.y -= 145*screenScale;
		m_partPosition[1] = pos;
		pos.y -= 115*screenScale;
		m_partPosition[2] = pos;
		pos.y -= 90*screenScale;
		m_partPosition[3] = pos;

		float yKey;
		yKey = 0;
		// Part 0's threshold is 0, so a locked first part shows the key at any non-negative
		// offset.
		m_keyYPosition[0] = yKey;
		yKey = 76* screenScale;
		m_keyYPosition[1] = yKey;
		yKey = 202* screenScale;
		m_keyYPosition[2] = yKey;
		yKey = 236* screenScale;
		m_keyYPosition[3] = yKey;
	}
}



public class LevelSelectCenterPanel : UIPanel
{
	/// <summary>
	/// Created once in Create and given this panel's size.
	/// </summary>
	protected LevelSelectScrollPanel m_pScrollPanel;

	// show and animation
	protected bool m_show;
	/// <summary>
	/// Slide progress from 0 (hidden) to 1 (fully shown), moved by Update toward m_show.
	/// </summary>
	protected float m_showCoef;
	
	public LevelSelectCenterPanel ()
	{
		m_pScrollPanel = null;

		m_show = false;
		m_showCoef = 0;
	}

	public override void Dispose ()
	{
		if (m_pScrollPanel != null) {
			m_pScrollPanel.Dispose ();
			m_pScrollPanel = null;
		}

		base.Dispose ();
	}

	public virtual void Create (int packIndex)
	{
		if (m_pScrollPanel == null) {
			m_pScrollPanel = new LevelSelectScrollPanel ();
			m_pScrollPanel.SetParent (this);
			m_pScrollPanel.SetDimension (m_width, m_height);
			m_pScrollPanel.Create (packIndex);
		}
	}

	public override void Update (float TElapse)
	{
		if (m_show) {
			if (m_showCoef < 1) {
				// Moves at 2 per second, so sliding in or out takes half a second; SetUpdate is
				// requested only while it is moving.
				m_showCoef += TElapse*2.0f;
				if (m_showCoef >= 1) m_showCoef = 1;
				SetUpdate ();
			}
		} else {
			if (m_showCoef > 0) {
				m_showCoef -= TElapse*2.0f;
				if (m_showCoef <= 0) m_showCoef = 0;
				SetUpdate ();
			}
		}
		
		base.Update (TElapse);

		if (m_pScrollPanel != null) {
			m_pScrollPanel.Update (TElapse);
		}
	}

	public virtual void DrawFrames ()
	{
		if (m_pScrollPanel != null) {
			m_pScrollPanel.DrawFrames ();
		}
	}

	public override void UpdateMatrix ()
	{
		OEVector3 pos = new OEVector3 ();
		pos.Set (0, 0, 0);
		OEMatrix43 pSetMatrix = new OEMatrix43 (true);	OEMaths.Matrix43_SetIdentity (ref pSetMatrix);
		OEVector3 from = new OEVector3 ();
		OEVector3 to = new OEVector3 ();

		if (m_pParent != null) {
			from.x = m_pParent.GetWidth ();
			from.y = 0;
			from.z = 0;

			to.x = 0;
			to.y = 0;
			to.z = 0;

			// Eases x from the parent's width (off to the right) to 0 as m_showCoef goes from 0 to
			// 1; y stays 0.
			pos.x = Utils.QuadEaseInOutTween (m_showCoef, 1, from.x, to.x-from.x);
			pos.y = Utils.QuadEaseInOutTween (m_showCoef, 1, from.y, to.y-from.y);
			pos.z = 0;
			OEMaths.Matrix43_SetPosition (ref pSetMatrix, pos);
			Utils.Matrix43_MultMatrix43 (ref m_mat, pSetMatrix, m_pParent.GetMatrix ());
		}

		if (m_pScrollPanel != null) {
			m_pScrollPanel.SetUpdate ();
		}
	}

	public override void TouchAdded(int index, OEVector2 pPos)
	{
		// Touches are ignored until the slide-in finishes.
		if (m_showCoef < 1.0f) return;
		if (m_pScrollPanel != null) m_pScrollPanel.TouchAdded (index, pPos);
	}
	
	public override void TouchMoved(int index, OEVector2 pFrom, OEVector2 pTo)
	{
		if (m_showCoef < 1.0f) return;
		if (m_pScrollPanel != null) m_pScrollPanel.TouchMoved (index, pFrom, pTo);
	}
	
	public override void TouchRemoved(int index, OEVector2 pPos)
	{
		// Release is always passed on, so the scroll panel clears its touch state and enables the
		// level buttons again even if hiding began during a drag.
		if (m_pScrollPanel != null) m_pScrollPanel.TouchRemoved (index, pPos);
	}

	public override void TouchBtnPressed (GameObjectSpriteBtn pBtn)
	{
		if (m_showCoef < 1.0f) return;
		if (m_pScrollPanel != null) m_pScrollPanel.TouchBtnPressed (pBtn);
	}

	public void ShowScrollPanel (bool show)
	{
		// Only sets the target; Update animates m_showCoef toward it.
		m_show = show;
	}
}



public class AchievementBackPanel : UIPanel
{
	protected GameObjectSpriteBtn m_pBackButton;

	public AchievementBackPanel ()
	{
		m_pBackButton = null;
	}

	public override void Dispose ()
	{
		if (m_pBackButton != null) {
			MelbeTor.Engine.ObjectDestroy (m_pBackButton);
			m_pBackButton = null;
		}

		base.Dispose ();
	}

	public override void Create ()
	{
		if (m_pBackButton == null) {
			// Spawned once; Dispose destroys it through the engine.
			m_pBackButton = MelbeTor.Engine.ObjectSpawnSpriteBtn (null, eObjectCategory.UI, GameDefines.LAYER_UI_MID2, 0, null, 0);
			m_pBackButton.SetNormalTexture (Globals.g_pAsset.GetTexture (AssetDefines.Texture.UICommon), 78);
			m_pBackButton.SetSelectedTexture (Globals.g_pAsset.GetTexture (AssetDefines.Texture.UICommon), 48);
			m_pBackButton.SetAutoSizeToRegion (false);
			GameUtils.ApplyGameObjectSpriteToScaleFactor (m_pBackButton, 78, 1.0f);
		}
	}

	public override void UpdateMatrix ()
	{
		OEVector3 pos = new OEVector3 ();
		pos.Set (0, 0, 0);
		OEMatrix43 pSetMatrix = new OEMatrix43 (true);	OEMaths.Matrix43_SetIdentity (ref pSetMatrix);
		if (m_pParent != null) {
			pos.x = 0;
			// The panel origin is placed at the parent's top edge.
			pos.y = m_pParent.GetHeight ();
			OEMaths.Matrix43_SetPosition (ref pSetMatrix, pos);
			Utils.Matrix43_MultMatrix43 (ref m_mat, pSetMatrix, m_pParent.GetMatrix ());
		}

		if (m_pBackButton != null) {
			// The button centre is offset by half its size to the right and downward, putting its
			// corner at the parent's top-left.
			pos.x = m_pBackButton.GetUVScaledWidth () * 0.5f;
			pos.y = -m_pBackButton.GetUVScaledHeight () * 0.5f;
			OEMaths.Matrix43_SetPosition (ref pSetMatrix, pos);
			Utils.Matrix43_MultMatrix43 (m_pBackButton, pSetMatrix, m_mat);
		}
	}

	public override void TouchBtnPressed (GameObjectSpriteBtn pBtn)
	{
		// Reacts only to its own button: it switches to the profile screen and plays the back
		// sound.
		if (pBtn == m_pBackButton) {
			FrontendManager pManager = Globals.g_pFrontendManager;
			if (pManager != null) pManager.ShowProfileScreen ();
			CommonSoundManager pSndManager = Globals.g_pGameManager.GetCommonSoundManager ();
			if (pSndManager != null) pSndManager.Play (CommonSoundType.UIButtonBack);
		}
	}

}
}
