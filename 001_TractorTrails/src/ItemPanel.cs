/*
 * Drives a row of up to eight item slots on a UI panel, plus a selection highlight and a slide
 * toggle; each slot is a button with an icon sprite drawn on top. Create spawns the sprites
 * hidden, and SetConfig decides which slots appear from an ItemUIConfig, which
 * GetConfigFromEquipped can fill from the equipped-item list. Update tweens the panel in or out
 * while UpdateMatrix lays the slots side by side. In Equip mode a tap records the chosen slot in
 * the shared GameData, and UpdateUIFromData reads it back every frame. In Use mode a tap hands the
 * item to the World and locks the panel until RemoveItem or CancelItem is called.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using GarnoLio;

namespace TractorTrails
{
	public class ItemPanel : UIPanel
	{
		/// <summary>
		/// The slot arrays are indexed 0 to 7, and the icon, button and item type at the same index
		/// belong together.
		/// </summary>
		protected GameObjectSprite[] m_pItem = new GameObjectSprite[8];
		protected GameObjectSprite m_pItemSelect;
		protected GameObjectSpriteBtn[] m_pItemButtons = new GameObjectSpriteBtn[8];
		protected GameObjectSpriteBtn m_pSlideButton;
	
		/// <summary>
		/// Number of slots SetConfig made visible; UpdateMatrix lays out only the first this many
		/// indices.
		/// </summary>
		protected int m_shownItemCount;
		protected int[] m_itemType = new int[8];
		protected ItemUIConfig m_config = new ItemUIConfig();
		/// <summary>
		/// m_show is the target state; m_showTime runs from 0 (resting at m_moveFrom) to 0.3 s
		/// (resting at m_moveTo).
		/// </summary>
		protected bool m_show;
		protected float m_showTime;
		protected OEVector3 m_moveFrom = new OEVector3();
		protected OEVector3 m_moveTo = new OEVector3();
		/// <summary>
		/// Set after a Use-mode tap hands an item to the World; further taps are ignored while it
		/// is set, until RemoveItem or CancelItem clears it.
		/// </summary>
		protected bool m_buttonSelected;
		/// <summary>
		/// Slot where the highlight is drawn; it mirrors GameData.itemSlotEquipIndex, and the
		/// GameData value wins when they differ.
		/// </summary>
		protected int m_buttonSelectedIndex;
		/// <summary>
		/// True only when the current touch began on one of this panel's buttons; both touch-button
		/// handlers return early otherwise.
		/// </summary>
		protected bool m_pressedInside;

		/// <summary>
		/// m_slideOut is the target state; m_slideTime runs from 0 (collapsed) to 1 (slid out).
		/// </summary>
		protected bool m_slideOut;
		protected float m_slideTime;
		protected int m_cachedItemSlotEquipIndex;
	
		public ItemPanel()
			: base()
		{
			for (int i = 0; i < 8; ++i)
			{
				m_pItem[i] = null;
				m_pItemButtons[i] = null;
				m_itemType[i] = 0;
			}
			m_pItemSelect = null;
			m_pSlideButton = null;
			m_shownItemCount = 0;

			m_show = false;
			m_showTime = 0.0f;
			m_moveFrom.Set(0.0f, 0.0f, 0.0f);
			m_moveTo.Set(0.0f, 0.0f, 0.0f);

			m_buttonSelected = false;
			m_buttonSelectedIndex = 0;
			m_pressedInside = false;
			m_slideOut = false;
			m_slideTime = 0.0f;
			m_cachedItemSlotEquipIndex = -1;
		}
	
		/// <summary>
		/// Each sprite is destroyed through the engine and its reference cleared before the base
		/// panel is disposed.
		/// </summary>
		public override void Dispose()
		{
			for (int i = 0; i < 8; ++i)
			{
				if (m_pItem[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pItem[i]);
					m_pItem[i] = null;
				}
				if (m_pItemButtons[i] != null)
				{
					MelbeTor.Engine.ObjectDestroy(m_pItemButtons[i]);
					m_pItemButtons[i] = null;
				}
			}
			if (m_pItemSelect != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pItemSelect);
				m_pItemSelect = null;
			}
			if (m_pSlideButton != null)
			{
				MelbeTor.Engine.ObjectDestroy(m_pSlideButton);
				m_pSlideButton = null;
			}
			
			base.Dispose();
		}
	
		/// <summary>
		/// Rebuilds visibility from pConfig: every slot is hidden first and then the first
		/// itemCount slots are reconsidered, so slots shown by an earlier, larger config do not
		/// linger.
		/// </summary>
		public void SetConfig(ItemUIConfig pConfig)
		{
			m_config = pConfig;

			float factor = GameUtils.GetScreenScaleFactor();

			for (int i = 0; i < 8; ++i)
			{
				if (m_pItemButtons[i] != null)
				{
					m_pItemButtons[i].SetAlpha(0.0f);
				}
				if (m_pItem[i] != null)
				{
					m_pItem[i].SetAlpha(0.0f);
				}
			}

			m_shownItemCount = 0;
			for (int i = 0; i < m_config.itemCount; ++i)
			{
				m_itemType[i] = m_config.itemType[i];

				// m_shownItemCount counts only slots whose button exists, so calling SetConfig
				// before Create shows nothing.
				if (m_pItemButtons[i] != null)
				{
					// Use mode shows only filled slots; Equip mode also shows empty slots as
					// enabled buttons.
					if (m_itemType[i] != (int)ItemType.None)
					{
						m_pItemButtons[i].SetAlpha(1.0f);
						m_pItemButtons[i].SetEnabled(true);
						++m_shownItemCount;
					}
					else if (m_config.modeType == ItemUIModeType.Equip)
					{
						m_pItemButtons[i].SetAlpha(1.0f);
						m_pItemButtons[i].SetEnabled(true);
						++m_shownItemCount;
					}

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pItemButtons[i], 24);
				}
				if (m_pItem[i] != null)
				{
					if (m_itemType[i] != (int)ItemType.None)
					{
						// The icon's texture region comes from the item's entry in the global item
						// info table.
						m_pItem[i].SetDisplayedRegion(GameDefines.g_itemInfoList.list[m_itemType[i]].buttonRegion);
						m_pItem[i].SetAlpha(1.0f);
					}

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pItem[i], GameDefines.g_itemInfoList.list[m_itemType[i]].buttonRegion);
				}
			}
			if (m_pItemSelect != null)
			{
				m_pItemSelect.SetAlpha(0.0f);
				// The highlight is visible only in Equip mode.
				if (m_config.modeType == ItemUIModeType.Equip)
				{
					m_pItemSelect.SetAlpha(1.0f);
				}
			}

			if (m_pSlideButton != null)
			{
				m_pSlideButton.SetAlpha(0.0f);
				// The slide toggle appears only in Use mode and only when at least one slot is
				// visible.
				if (m_config.modeType == ItemUIModeType.Use && m_shownItemCount > 0)
				{
					m_pSlideButton.SetAlpha(1.0f);
				}
			}

			// This is half the 48-unit slot spacing. With factor 1 the panel rests at (26, 26)
			// when shown and at (26, -26.5) when hidden, so the tween moves it only vertically.
			float distance = 48.0f / 2.0f;
			m_moveFrom.x = (distance + 2.0f) * factor;
			m_moveFrom.y = -(distance + 2.5f) * factor;
			m_moveTo.x = (distance + 2.0f) * factor;
			m_moveTo.y = (distance + 2.0f) * factor;

			// Snaps to the hidden position only when the panel is fully hidden; a panel that is
			// shown or mid-tween keeps animating from where it is.
			if (!m_show && m_showTime == 0.0f)
			{
				SetPosition(m_moveFrom);
			}
			
			SetUpdate();
		}
	
		/// <summary>
		/// Fills pConfigOut from the equipped-item list in GameData. When sort is true it first
		/// compacts that list in place. It returns silently if the config is null or there is no
		/// game data.
		/// </summary>
		public void GetConfigFromEquipped(ItemUIConfig pConfigOut, bool sort = true)
		{
			if (pConfigOut == null)
			{
				return;
			}
	
			GameData data = Globals.g_pGameManager.GetGameData();
			if (data == null)
			{
				return;
			}
	
			// SORT
			if (sort)
			{
				// Seven passes, each shifting non-None entries into an empty slot just before
				// them, push every None to the end and keep the order of the rest. For example,
				// [None, A, None, B] becomes [A, B, None, None]. This writes into
				// data.itemEquipped itself.
				for (int i = 0; i < 7; ++i)
				{
					for (int j = 0; j < 7; ++j)
					{
						if (data.itemEquipped[j] == (int)ItemType.None)
						{
							data.itemEquipped[j] = data.itemEquipped[j + 1];
							data.itemEquipped[j + 1] = (int)ItemType.None;
						}
					}
				}
			}
	
			// SETUP CONFIG
			int itemCount = Globals.g_pGameManager.GetItemSlotCount();
			// Copies at most the first eight equipped entries.
			for (int i = 0; i < itemCount; ++i)
			{
				if (i < 8)
				{
					pConfigOut.itemType[i] = data.itemEquipped[i];
				}
			}
			pConfigOut.itemCount = itemCount;
			// Marks the config as backed by the equipped list, so RemoveItem also calls
			// RemoveEquippedItem on the game manager.
			pConfigOut.canRemoveFromEquipped = true;
		}
	
		/// <summary>
		/// Spawns only the sprites that are still missing, so calling it again does not duplicate
		/// them; every sprite starts fully transparent until SetConfig reveals it.
		/// </summary>
		public override void Create()
		{
			for (int i = 0; i < 8; ++i)
			{
				if (m_pItemButtons[i] == null)
				{
					m_pItemButtons[i] = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_MID3, 0, null, 0);
					m_pItemButtons[i].SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 24);
					m_pItemButtons[i].SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 24);
					m_pItemButtons[i].SetAlpha(0.0f);
					m_pItemButtons[i].SetAutoSizeToRegion(false);

					GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pItemButtons[i], 24);
				}
				if (m_pItem[i] == null)
				{
					m_pItem[i] = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0);
					m_pItem[i].SetAlpha(0.0f);
					m_pItem[i].SetClickable(false);
				}
			}
			if (m_pItemSelect == null)
			{
				m_pItemSelect = MelbeTor.Engine.ObjectSpawnSprite(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0);
				m_pItemSelect.SetDisplayedRegion(56);
				m_pItemSelect.SetAlpha(0.0f);
				m_pItemSelect.SetClickable(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pItemSelect, 56);
			}
			if (m_pSlideButton == null)
			{
				m_pSlideButton = MelbeTor.Engine.ObjectSpawnSpriteBtn(null, eObjectCategory.UI, GameDefines.LAYER_UI_INFO, 0, null, 0);
				// Starts with the same texture regions that SlideOut(false) uses, matching the
				// initial false value of m_slideOut.
				m_pSlideButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 127);
				m_pSlideButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 128);
				m_pSlideButton.SetAlpha(0.0f);
				m_pSlideButton.SetAutoSizeToRegion(false);

				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSlideButton, 125);
			}

			// The selection resets to slot 0 and is written to GameData as well; otherwise
			// UpdateUIFromData would pull the old index back on the next frame.
			m_buttonSelectedIndex = 0;
			GameData data = Globals.g_pGameManager.GetGameData();
			if (data != null)
			{
				data.itemSlotEquipIndex = m_buttonSelectedIndex;
			}
		}
	
		/// <summary>
		/// Advances two timers and clamps each to its range. The show timer covers 0.3 s, and the
		/// slide timer runs at eight times real speed, so a slide takes 0.125 s. Hiding runs the
		/// same timers backwards.
		/// </summary>
		public override void Update(float TElapse)
		{
			bool updated = false;

			if (m_show)
			{
				if (m_showTime < 0.3f)
				{
					m_showTime += TElapse;
					if (m_showTime >= 0.3f)
						m_showTime = 0.3f;
					updated = true;
				}
			}
			else
			{
				if (m_showTime > 0.0f)
				{
					m_showTime -= TElapse;
					if (m_showTime <= 0.0f)
						m_showTime = 0.0f;
					updated = true;
				}
			}

			if (m_slideOut)
			{
				if (m_slideTime < 1.0f)
				{
					m_slideTime += TElapse * 8.0f;
					if (m_slideTime >= 1.0f)
						m_slideTime = 1.0f;
					updated = true;
				}
			}
			else
			{
				if (m_slideTime > 0.0f)
				{
					m_slideTime -= TElapse * 8.0f;
					if (m_slideTime <= 0.0f)
						m_slideTime = 0.0f;
					updated = true;
				}
			}

			// Position is recomputed only while a timer moved; the tween is given the elapsed show
			// time, the 0.3 s duration, the start coordinate and the total change.
			if (updated)
			{
				OEVector3 moveTo = new OEVector3();
				moveTo.x = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.x, m_moveTo.x - m_moveFrom.x);
				moveTo.y = Utils.QuadEaseInOutTween(m_showTime, 0.3f, m_moveFrom.y, m_moveTo.y - m_moveFrom.y);
				moveTo.z = 0.0f;
				SetPosition(moveTo);
			}
			
			base.Update(TElapse);

			// Try to keep data and UI in sync
			UpdateUIFromData();
		}
	
		/// <summary>
		/// Places each visible slot 48 * factor apart relative to the panel transform m_mat; one
		/// scratch matrix is reused, with its translation reset for every sprite.
		/// </summary>
		public override void UpdateMatrix()
		{
			float factor = GameUtils.GetScreenScaleFactor();
			OEVector3 pos = new OEVector3();
			pos.Set(0.0f, 0.0f, 0.0f);

			OEMatrix43 mat = new OEMatrix43(true);

			float distance = 48.0f * factor; 
			// In Use mode the row starts shifted left by its whole width times (1 - m_slideTime).
			// With 3 slots, factor 1 and slideTime 0, the slots sit at -144, -96 and -48; at
			// slideTime 1 they sit at 0, 48 and 96.
			if (m_config.modeType == ItemUIModeType.Use)
			{
				pos.x -= m_shownItemCount * distance * (1.0f - m_slideTime);
			}
			for (int i = 0; i < m_shownItemCount; ++i)
			{
				if (m_pItem[i] != null)
				{
					OEMaths.Matrix43_SetPosition(ref mat, pos);
					// Only the icons also get Utils.GetUIMatrix43() applied in front; the buttons
					// and the highlight do not.
					m_pItem[i].Matrix43Set(Utils.GetUIMatrix43() * m_mat * mat);
				}
				if (m_pItemButtons[i] != null)
				{
					OEMaths.Matrix43_SetPosition(ref mat, pos);
					m_pItemButtons[i].Matrix43Set(m_mat * mat);
				}
				// The highlight follows the selected slot; if that index is not among the shown
				// slots, its matrix is left unchanged.
				if (m_pItemSelect != null)
				{
					if (m_buttonSelectedIndex == i)
					{
						OEMaths.Matrix43_SetPosition(ref mat, pos);
						m_pItemSelect.Matrix43Set(m_mat * mat);
					}
				}
				pos.x += distance;
			}
			if (m_pSlideButton != null)
			{
				// After the loop pos.x sits one spacing past the last slot, and the toggle is
				// drawn 6 * factor before that point. In the 3-slot example it sits at -6 when
				// collapsed and at 138 when slid out.
				pos.x -= 6.0f * factor;
				OEMaths.Matrix43_SetPosition(ref mat, pos);
				m_pSlideButton.Matrix43Set(m_mat * mat);
			}
		}
	
		/// <summary>
		/// Records whether a new touch landed on one of this panel's buttons; the touch index is
		/// not used.
		/// </summary>
		public override void TouchAdded(int index, OEVector2 pPos)
		{
			GameObject pObj = MelbeTor.Engine.UIObjectGetFromPoint(pPos);
			m_pressedInside = false;

			for (int i = 0; i < 8; ++i)
			{
				if (m_pItemButtons[i] != null)
				{
					if (pObj == m_pItemButtons[i])
					{
						m_pressedInside = true;
					}
				}
			}

			if (m_pSlideButton != null)
			{
				if (pObj == m_pSlideButton)
				{
					m_pressedInside = true;
				}
			}
		}
	
		/// <summary>
		/// Handles a tap on an item slot. Equip mode only moves the selection and stores it in
		/// GameData.itemSlotEquipIndex. In Use mode, for a filled slot with an existing World, it
		/// passes the item type and slot to World.SetSelectedItem, dims the icon to half and locks
		/// further taps.
		/// </summary>
		public override void TouchBtnTouched(GameObjectSpriteBtn pBtn)
		{
			if (!m_pressedInside)
				return;

			// ALREADY SELECTED?
			if (m_buttonSelected)
				return;

			for (int i = 0; i < 8; ++i)
			{
				if (pBtn == m_pItemButtons[i])
				{
					// SELECTED INDEX
					m_buttonSelectedIndex = i;

					if (m_config.modeType == ItemUIModeType.Equip)
					{
						GameData data = Globals.g_pGameManager.GetGameData();
						if (data != null)
						{
							data.itemSlotEquipIndex = m_buttonSelectedIndex;
						}
						
						m_update = true;
					}
					else if (m_config.modeType == ItemUIModeType.Use)
					{
						if (m_itemType[i] != (int)ItemType.None)
						{
							World pWorld = Globals.LevelManager_GetWorld();
							if (pWorld != null)
							{
								pWorld.SetSelectedItem((ItemType)m_itemType[i], i);

								if (m_pItem[i] != null)
								{
									m_pItem[i].SetAlpha(0.5f);
								}
								
								m_buttonSelected = true;
							}
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Only the slide toggle reacts here: a press flips the slide state and plays the common UI
		/// button sound if a sound manager exists.
		/// </summary>
		public override void TouchBtnPressed(GameObjectSpriteBtn pBtn)
		{

			if (!m_pressedInside)
				return;
	
			if (m_pSlideButton != null && pBtn == m_pSlideButton)
			{
				if (m_slideOut)
				{
					SlideOut(false);
				}
				else
				{
					SlideOut(true);
				}

				CommonSoundManager pSoundManager = Globals.g_pGameManager.GetCommonSoundManager();
				if (pSoundManager != null)
				{
					pSoundManager.Play(CommonSoundType.UIButton);
				}
			}
		}
	
		/// <summary>
		/// Hiding also collapses the slide-out row, so the next Show starts collapsed.
		/// </summary>
		public void Hide()
		{
			m_show = false;
			m_slideOut = false;
		}
	
		public void Show()
		{
			m_show = true;
		}
	
		/// <summary>
		/// Consumes the item in a slot after use. Out-of-range indices and the
		/// DEBUG__DONT_DECREMENT_ITEM flag make it return early, and in that case m_buttonSelected
		/// stays set.
		/// </summary>
		public void RemoveItem(int index)
		{
			if (index < 0)
				return;
			if (index >= 8)
				return;
				
			if (GameDefines.DEBUG__DONT_DECREMENT_ITEM)
				return;
			
			// REMOVE
			if (m_config.canRemoveFromEquipped)
			{
				if (Globals.g_pGameManager != null)
				{
					GameData data = Globals.g_pGameManager.GetGameData();
					if (data != null)
					{
						// Removes the item from GameData only if the equipped entry still holds
						// the same item type this panel shows.
						if (data.itemEquipped[index] == m_itemType[index])
						{
							Globals.g_pGameManager.RemoveEquippedItem(index);
						}
					}
				}
			}
	
			// UPDATE UI
			m_itemType[index] = (int)ItemType.None;
			// The slot becomes empty locally and its icon vanishes, but its button stays visible.
			if (m_pItem[index] != null)
			{
				m_pItem[index].SetAlpha(0.0f);
			}
			
			m_buttonSelected = false;
		}
	
		/// <summary>
		/// Reverses the half-dim from a Use-mode tap: a filled slot's icon returns to full alpha,
		/// and taps are unlocked.
		/// </summary>
		public void CancelItem(int index)
		{
			if (index < 0)
				return;
			if (index >= 8)
				return;

			if (m_itemType[index] != (int)ItemType.None)
			{
				if (m_pItem[index] != null)
				{
					m_pItem[index].SetAlpha(1.0f);
				}
			}

			m_buttonSelected = false;
		}

		/// <summary>
		/// Counts filled slots among the first itemCount; the count falls as RemoveItem empties
		/// slots.
		/// </summary>
		public int GetUnsusedItemCount()
		{
			int count = 0;

			for (int i = 0; i < m_config.itemCount; ++i)
			{
				if (m_itemType[i] != (int)ItemType.None)
				{
					++count;
				}
			}

			return count;
		}
	
		/// <summary>
		/// Undo items start disabled and dimmed to 0.25; OnVehicleMove enables them once the World
		/// reports a move.
		/// </summary>
		public virtual void OnReadyToPlay()
		{
			for (int i = 0; i < m_config.itemCount; ++i)
			{
				if (m_itemType[i] == (int)ItemType.Undo)
				{
					if (m_pItemButtons[i] != null)
					{
						m_pItemButtons[i].SetEnabled(false);
					}
					if (m_pItem[i] != null)
					{
						m_pItem[i].SetAlpha(0.25f);
					}
				}
			}
		}
	
		/// <summary>
		/// Once the World reports at least one vehicle move, hint items are disabled and dimmed,
		/// and undo items are enabled at full alpha. Without a World, moveCount stays 0 and nothing
		/// changes.
		/// </summary>
		public virtual void OnVehicleMove()
		{
			int moveCount = 0;
			World pWorld = Globals.LevelManager_GetWorld();
			if (pWorld != null)
			{
				moveCount = pWorld.GetVehicleMoveCount();
			}

			for (int i = 0; i < m_config.itemCount; ++i)
			{
				if (m_itemType[i] == (int)ItemType.Hint || m_itemType[i] == (int)ItemType.SuperHint)
				{
					if (moveCount > 0)
					{
						if (m_pItemButtons[i] != null)
						{
							m_pItemButtons[i].SetEnabled(false);
						}
						if (m_pItem[i] != null)
						{
							m_pItem[i].SetAlpha(0.25f);
						}
					}
				}
				else if (m_itemType[i] == (int)ItemType.Undo)
				{
					if (moveCount > 0)
					{
						if (m_pItemButtons[i] != null)
						{
							m_pItemButtons[i].SetEnabled(true);
						}
						if (m_pItem[i] != null)
						{
							m_pItem[i].SetAlpha(1.0f);
						}
					}
				}
			}
		}
	
		/// <summary>
		/// Reverses OnVehicleMove, but only when undoing brings the move count back to 0: hints are
		/// re-enabled, and undo is disabled and dimmed to 0.5.
		/// </summary>
		public virtual void OnUndo()
		{
			int moveCount = 0;
			World pWorld = Globals.LevelManager_GetWorld();
			if (pWorld != null)
			{
				moveCount = pWorld.GetVehicleMoveCount();
			}

			for (int i = 0; i < m_config.itemCount; ++i)
			{
				if (m_itemType[i] == (int)ItemType.Hint || m_itemType[i] == (int)ItemType.SuperHint)
				{ 
					if (moveCount == 0)
					{
						if (m_pItemButtons[i] != null)
						{
							m_pItemButtons[i].SetEnabled(true);
						}
						if (m_pItem[i] != null)
						{
							m_pItem[i].SetAlpha(1.0f);
						}
					}
				}
				else if (m_itemType[i] == (int)ItemType.Undo)
				{
					if (moveCount == 0)
					{
						if (m_pItemButtons[i] != null)
						{
							m_pItemButtons[i].SetEnabled(false);
						}
						if (m_pItem[i] != null)
						{
							m_pItem[i].SetAlpha(0.5f);
						}
					}
				}
			}
		}

		/// <summary>
		/// Hit-tests pPos against the item buttons and the slide toggle, the same set of buttons
		/// TouchAdded checks.
		/// </summary>
		public bool IsInsideItemSlots(OEVector2 pPos)
		{
			for (int i = 0; i < 8; ++i)
			{
				if (m_pItemButtons[i] != null)
				{
					if (m_pItemButtons[i] == MelbeTor.Engine.UIObjectGetFromPoint(pPos))
					{
						return true;
					}
				}
			}
			
			if (m_pSlideButton != null)
			{
				if (m_pSlideButton == MelbeTor.Engine.UIObjectGetFromPoint(pPos))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Sets the target slide state and swaps the toggle's texture regions to match, while
		/// Update animates the movement. m_pSlideButton must already exist, so Create has to run
		/// first.
		/// </summary>
		public void SlideOut(bool slideOut)
		{
			m_slideOut = slideOut;

			if (m_slideOut)
			{
				m_pSlideButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 125);
				m_pSlideButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 126);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSlideButton, 125);
			}
			else
			{
				m_pSlideButton.SetNormalTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 127);
				m_pSlideButton.SetSelectedTexture(Globals.g_pAsset.GetTexture((int)AssetDefines.Texture.UICommon), 128);
				GameUtils.ApplyGameObjectSpriteToScaleFactor(m_pSlideButton, 125);
			}
		}

		/// <summary>
		/// GameData.itemSlotEquipIndex decides which slot is highlighted. Any difference is copied
		/// in and a relayout requested, so a change made elsewhere shows up on the next Update.
		/// </summary>
		protected void UpdateUIFromData()
		{
			GameData data = Globals.g_pGameManager.GetGameData();
			if (data == null)
			{
				return;
			}

			if (m_buttonSelectedIndex != data.itemSlotEquipIndex)
			{
				m_buttonSelectedIndex = data.itemSlotEquipIndex;

				SetUpdate();
			}
		}
	}
}
