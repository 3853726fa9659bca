using System.Collections.Generic;

namespace GarnoLio
{
	// The engine: spawned objects by category and layer, external objects, touch, sound and music
	public class MelbeTor
	{
		/// <summary>
		/// Both are set by the constructor, so the last engine created replaces them.
		/// </summary>
		public static MelbeTor Engine { get; private set; }
		public static OEConfig Config { get; private set; }

		protected List<GameObject>[][] m_Objects;
		protected List<IExternalObject> m_UpdateObjects = new List<IExternalObject>();
		protected List<IExternalObject>[] m_DrawObjects;
		protected List<IExternalObject>[] m_DrawUIObjects;
		protected IExternalObject m_pTouchHandler;
		protected OEVector2[] m_TouchPos = new OEVector2[OEDefines.TOUCH_NUM_MAX];
		protected PSSAudio m_pAudio;
		protected List<SoundObjectPSS> m_SoundObjects = new List<SoundObjectPSS>();

		protected MelbeTor(OEConfig config)
		{
			Config = config;
			Engine = this;
			// Indexed by the eObjectCategory value. None gets zero layers, so spawning into None
			// with any layer throws IndexOutOfRangeException.
			m_Objects = new List<GameObject>[4][];
			m_Objects[(int)eObjectCategory.None] = CreateLayers<GameObject>(0, 0);
			// The per-layer number is only a starting capacity, and lists grow past it.
			m_Objects[(int)eObjectCategory.Background] = CreateLayers<GameObject>(config.bgObjectsNumLayers, config.bgObjectsNumPerLayer);
			m_Objects[(int)eObjectCategory.Game] = CreateLayers<GameObject>(config.gameObjectsNumLayers, config.gameObjectsNumPerLayer);
			m_Objects[(int)eObjectCategory.UI] = CreateLayers<GameObject>(config.uiObjectsNumLayers, 0);
			// External draw layers match the game and UI layer counts. A layer passed to a
			// Register call must be below that count.
			m_DrawObjects = CreateLayers<IExternalObject>(config.gameObjectsNumLayers, 0);
			m_DrawUIObjects = CreateLayers<IExternalObject>(config.uiObjectsNumLayers, 0);
			for (int i = 0; i < m_TouchPos.Length; ++i)
			{
				// (-1,-1) marks a free touch slot.
				m_TouchPos[i].Set(-1.0f, -1.0f);
			}
		}

		private static List<T>[] CreateLayers<T>(int numLayers, int numPerLayer)
		{
			List<T>[] layers = new List<T>[numLayers];
			for (int i = 0; i < numLayers; ++i)
			{
				layers[i] = new List<T>(numPerLayer);
			}
			return layers;
		}

		public GameObjectSprite ObjectSpawnSprite(DataTexture tex, eObjectCategory category = eObjectCategory.UI, int layer = 0, int region = 0)
		{
			GameObjectSprite pObject = new GameObjectSpritePSS(tex);
			pObject.SetDisplayedRegion(region, true);
			// The layer must exist in the category, otherwise this throws
			// IndexOutOfRangeException.
			m_Objects[(int)category][layer].Add(pObject);
			return pObject;
		}

		public GameObjectSpriteBtn ObjectSpawnSpriteBtn(DataTexture normalTex = null, eObjectCategory category = eObjectCategory.UI, int layer = 0, int normalRegion = 0, DataTexture selectedTex = null, int selectedRegion = 0)
		{
			GameObjectSpriteBtn pObject = new GameObjectSpriteBtnPSS();
			pObject.SetNormalTexture(normalTex, normalRegion);
			pObject.SetSelectedTexture(selectedTex, selectedRegion);
			m_Objects[(int)category][layer].Add(pObject);
			return pObject;
		}

		public GameObjectText ObjectSpawnText(DataTexture fontTex, eObjectCategory category, int layer)
		{
			GameObjectText pObject = new GameObjectTextPSS(fontTex);
			m_Objects[(int)category][layer].Add(pObject);
			return pObject;
		}

		public void ObjectDestroy(GameObject pObject)
		{
			// Removes at most one occurrence from each layer list. Dispose runs even if the object
			// was in none of them.
			foreach (List<GameObject>[] layers in m_Objects)
			{
				foreach (List<GameObject> objects in layers)
				{
					objects.Remove(pObject);
				}
			}
			pObject.Dispose();
		}

		// The top-most clickable UI sprite at a screen point (pixels, y up), or null
		public GameObject UIObjectGetFromPoint(OEVector2 pos)
		{
			List<GameObject>[] layers = m_Objects[(int)eObjectCategory.UI];
			// Later layers, and later objects within a layer, draw on top, so they are tested
			// first.
			for (int layer = layers.Length - 1; layer >= 0; --layer)
			{
				for (int i = layers[layer].Count - 1; i >= 0; --i)
				{
					GameObjectSprite pSprite = layers[layer][i] as GameObjectSprite;
					if (pSprite != null && pSprite.IsClickedAt(pos))
					{
						return pSprite;
					}
				}
			}
			return null;
		}

		protected void ObjectsUpdate(float TElapse)
		{
			foreach (List<GameObject>[] layers in m_Objects)
			{
				foreach (List<GameObject> objects in layers)
				{
					// Count is re-read on each pass, so objects spawned during an update are
					// updated in the same frame.
					for (int i = 0; i < objects.Count; ++i)
					{
						objects[i].Update(TElapse);
					}
				}
			}
			// External update objects run after every spawned object.
			for (int i = 0; i < m_UpdateObjects.Count; ++i)
			{
				m_UpdateObjects[i].Update(TElapse);
			}
		}

		protected void ObjectsDraw(eObjectCategory category, int layer)
		{
			List<GameObject> objects = m_Objects[(int)category][layer];
			for (int i = 0; i < objects.Count; ++i)
			{
				objects[i].Draw();
			}
		}

		public DataTexture DataLoadTexture(string name, string ext)
		{
			return new DataTexturePSS(name, ext);
		}

		public void DataReleaseObject(DataBase pData)
		{
			pData.Dispose();
		}

		public SoundObject SoundObjectSpawn(DataSound pSound)
		{
			// Only DataSoundPSS is accepted; any other DataSound throws InvalidCastException.
			SoundObjectPSS pSoundObject = new SoundObjectPSS((DataSoundPSS)pSound);
			m_SoundObjects.Add(pSoundObject);
			return pSoundObject;
		}

		public void SoundObjectDestroy(SoundObject pSoundObject)
		{
			// Taken out of the list first so a later master volume change skips it.
			m_SoundObjects.Remove((SoundObjectPSS)pSoundObject);
			((SoundObjectPSS)pSoundObject).Destroy();
		}

		public void SoundSetMasterVolume(float volume)
		{
			m_pAudio.SFXSetVolume(volume);
			// Live sound objects recompute their volume from the new master value.
			foreach (SoundObjectPSS pSoundObject in m_SoundObjects)
			{
				pSoundObject.UpdateGlobalVolume();
			}
		}

		public float SoundGetMasterVolume()
		{
			return m_pAudio.SFXGetVolume();
		}

		public void MusicPlay(string name, string ext, bool bLoop = true)
		{
			m_pAudio.MusicPlay(name, ext, bLoop);
		}

		public void MusicStop()
		{
			m_pAudio.MusicStop();
		}

		public void MusicSetVolume(float volume)
		{
			m_pAudio.MusicSetVolume(volume);
		}

		public void RegisterExternalUpdateObject(IExternalObject pObject)
		{
			m_UpdateObjects.Add(pObject);
		}

		public void DeRegisterExternalUpdateObject(IExternalObject pObject)
		{
			m_UpdateObjects.Remove(pObject);
		}

		public void RegisterExternalDrawObject(IExternalObject pObject, int layer)
		{
			m_DrawObjects[layer].Add(pObject);
		}

		/// <summary>
		/// Removes only the first registration found, searching from layer 0 up.
		/// </summary>
		public void DeRegisterExternalDrawObject(IExternalObject pObject)
		{
			RemoveFirst(m_DrawObjects, pObject);
		}

		public void RegisterExternalDrawUIObject(IExternalObject pObject, int layer)
		{
			m_DrawUIObjects[layer].Add(pObject);
		}

		// One registration removed per call
		public void DeRegisterExternalDrawUIObject(IExternalObject pObject)
		{
			RemoveFirst(m_DrawUIObjects, pObject);
		}

		private static void RemoveFirst(List<IExternalObject>[] layers, IExternalObject pObject)
		{
			foreach (List<IExternalObject> objects in layers)
			{
				if (objects.Remove(pObject))
				{
					return;
				}
			}
		}

		public void RegisterExternalTouchHandler(IExternalObject pObject)
		{
			m_pTouchHandler = pObject;
		}

		/// <summary>
		/// Clears the handler whatever object is passed.
		/// </summary>
		public void DeRegisterExternalTouchHandler(IExternalObject pObject)
		{
			m_pTouchHandler = null;
		}

		// Touch slot position in screen pixels (y up), (-1,-1) when no finger is down
		public OEVector2 TouchGetPosition(int index)
		{
			return m_TouchPos[index];
		}

		public void TouchSendBtnTouchedEvent(GameObjectSpriteBtn pBtn)
		{
			if (m_pTouchHandler != null)
			{
				m_pTouchHandler.TouchBtnTouched(pBtn);
			}
		}

		public void TouchSendBtnPressedEvent(GameObjectSpriteBtn pBtn)
		{
			if (m_pTouchHandler != null)
			{
				m_pTouchHandler.TouchBtnPressed(pBtn);
			}
		}

		public string GetSoftwareVersionNumber()
		{
			// The executing assembly's version, formatted by Version.ToString.
			return typeof(MelbeTor).Assembly.GetName().Version.ToString();
		}
	}
}
