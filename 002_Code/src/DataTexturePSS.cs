/*
 * Wraps a platform texture loaded from the asset folder by name and extension, copying its size
 * into the base width and height fields and reading regions from a same-named XML file, or calling
 * SetAutoRegions(1, 1) when no such file exists; an instance built empty can instead be handed an
 * existing texture.
 */
using System.IO;
using System.Xml;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace GarnoLio
{
	public class DataTexturePSS : DataTexture
	{
		private Texture2D m_Tex2D;
		public DataTexturePSS()
		{}
		public override void Dispose()
		{
			if(m_Tex2D != null)
			{
				OEUtils.Log("Texture disposed");
				m_Tex2D.Dispose();
				m_Tex2D = null;
			}
			base.Dispose();
		}
		public DataTexturePSS(string name, string extension)
		{
			string texFilename = "/Application/Assets/" + name + "." + extension;
		    m_Tex2D = new Texture2D(texFilename, false);
			
			
			m_Width = m_Tex2D.Width;
			m_Height = m_Tex2D.Height;
			
			//Xml filename for getting region stuff
			string filename = "/Application/Assets/" + name + ".xml";
			if(File.Exists(filename))
			{
				XmlDocument xmlContext = new XmlDocument();
				xmlContext.Load(filename);
				
				SetRegionsFromXML(xmlContext);
			}
			else
			{
				SetAutoRegions(1, 1);
			}
		}
		public Texture2D Tex2D
		{
			get
			{
				return m_Tex2D;
			}
		}
		/// <summary>
		/// Replaces only the texture reference; m_Width and m_Height keep whatever values they had
		/// before.
		/// </summary>
		public void SetTex2D(Texture2D tex2D)
		{
			m_Tex2D = tex2D;
		}
	}
}
