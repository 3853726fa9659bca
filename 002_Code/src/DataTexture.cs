/*
 * Holds a texture's pixel size and its atlas regions, built either as an even grid or from XML
 * sprite nodes. Both paths clear the list and feed AddRegion, which turns pixel rectangles into
 * UVs, sizes and a centre offset. m_Width and m_Height must be set first, since every UV divides
 * by them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace GarnoLio
{
	// One region of a texture atlas: a trimmed rectangle inside an untrimmed source frame
	public class sTextureRegion
	{
		public float[] coord = new float[8];	// UVs: left,bottom, right,bottom, left,top, right,top
		public float width;
		public float height;
		public float sourceWidth;
		public float sourceHeight;
		public OEVector2 offset;				// trimmed centre from source centre, y up
	}

	public class DataTexture : DataBase
	{
		protected int m_Width;
		protected int m_Height;
		protected List<sTextureRegion> m_Regions = new List<sTextureRegion>();

		/// <summary>
		/// Returned for out-of-range indices, so the region getters give zeros instead of throwing;
		/// one instance is shared by every texture.
		/// </summary>
		private static sTextureRegion s_NoRegion = new sTextureRegion();

		public int GetWidth()
		{
			return m_Width;
		}

		public int GetHeight()
		{
			return m_Height;
		}

		public float GetMaxU()
		{
			return 1.0f;
		}

		public float GetMaxV()
		{
			return 1.0f;
		}

		public int GetNumRegions()
		{
			return m_Regions.Count;
		}

		/// <summary>
		/// Cells go row by row from the top and are untrimmed. Example: 256x128 split 4x2 gives
		/// 64x64 cells, with region 5 at (64,64). A count of 0 leaves no regions.
		/// </summary>
		public void SetAutoRegions(int countX, int countY)
		{
			m_Regions.Clear();
			float w = (float)m_Width / countX;
			float h = (float)m_Height / countY;
			for (int y = 0; y < countY; ++y)
			{
				for (int x = 0; x < countX; ++x)
				{
					AddRegion(x * w, y * h, w, h, 0, 0, w, h);
				}
			}
		}

		// TexturePacker generic XML: <TextureAtlas><sprite x= y= w= h= [oX= oY= oW= oH=]/>... in region order
		public void SetRegionsFromXML(XmlDocument doc)
		{
			m_Regions.Clear();
			// Document order sets the region indices. Missing oW/oH default to w/h, so an
			// untrimmed sprite gets a zero offset.
			foreach (XmlNode pNode in doc.SelectNodes("//sprite"))
			{
				float w = GetXMLFloat(pNode, "w", 0);
				float h = GetXMLFloat(pNode, "h", 0);
				AddRegion(GetXMLFloat(pNode, "x", 0), GetXMLFloat(pNode, "y", 0), w, h, GetXMLFloat(pNode, "oX", 0), GetXMLFloat(pNode, "oY", 0), GetXMLFloat(pNode, "oW", w), GetXMLFloat(pNode, "oH", h));
			}
		}

		public bool GetRegionCoords(int region, float[] coords)
		{
			if (region < 0 || region >= m_Regions.Count)
			{
				return false;
			}
			// The caller's array needs at least 8 slots.
			m_Regions[region].coord.CopyTo(coords, 0);
			return true;
		}

		public float GetRegionWidth(int region)
		{
			return GetRegion(region).width;
		}

		public float GetRegionHeight(int region)
		{
			return GetRegion(region).height;
		}

		public float GetRegionSourceWidth(int region)
		{
			return GetRegion(region).sourceWidth;
		}

		public float GetRegionSourceHeight(int region)
		{
			return GetRegion(region).sourceHeight;
		}

		public OEVector2 GetRegionOffset(int region)
		{
			return GetRegion(region).offset;
		}

		private sTextureRegion GetRegion(int region)
		{
			if (region < 0 || region >= m_Regions.Count)
			{
				return s_NoRegion;
			}
			return m_Regions[region];
		}

		// x,y,w,h: trimmed rectangle in the texture; oX,oY: its top left in the source frame oW x oH (pixels, y down)
		private void AddRegion(float x, float y, float w, float h, float oX, float oY, float oW, float oH)
		{
			sTextureRegion pRegion = new sTextureRegion();
			float u0 = x / m_Width;
			float u1 = (x + w) / m_Width;
			float vTop = y / m_Height;
			float vBottom = (y + h) / m_Height;
			pRegion.coord = new float[] { u0, vBottom, u1, vBottom, u0, vTop, u1, vTop };
			pRegion.width = w;
			pRegion.height = h;
			pRegion.sourceWidth = oW;
			pRegion.sourceHeight = oH;
			// Example: a 100x100 source with a 40x60 trim at oX=10, oY=5 gives x = 10 + (40-100)/2
			// = -20 and y = (100-60)/2 - 5 = 15.
			pRegion.offset.Set(oX + (w - oW) / 2, (oH - h) / 2 - oY);
			m_Regions.Add(pRegion);
		}

		private static float GetXMLFloat(XmlNode pNode, string name, float defaultValue)
		{
			XmlAttribute pAttr = pNode.Attributes[name];
			if (pAttr == null)
			{
				return defaultValue;
			}
			// Invariant culture keeps "1.5" readable on any device locale; malformed text throws
			// here rather than falling back to the default.
			return float.Parse(pAttr.Value, CultureInfo.InvariantCulture);
		}
	}
}
