/*
 * Writes an asset list with defines in groups 0 and 1 to a temporary XML file and loads it with
 * only group 0 requested, so the group 1 texture must stay unloaded while the group 0 texture,
 * animation and sound load and are counted.
 */
using System.IO;
using Xunit;

namespace TractorTrails.Tests
{
	public class AssetLoaderTests
	{
		[Fact]
		public void LoadFromXMLLoadsTheDefinesOfItsGroupsOnly()
		{
			GameBoot.Start();
			string dir = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(dir, "TestAssets.xml"),
				"<root><AssetLoader>" +
				"<AssetTextureDefine ID=\"2\" groupIndex=\"0\" name=\"UICommon\" ext=\"png\" regXCount=\"16\" regYCount=\"16\"/>" +
				"<AssetTextureDefine ID=\"3\" groupIndex=\"1\" name=\"UIFrontendA\" ext=\"png\"/>" +
				"<AssetTextureAnimDefine ID=\"46\" groupIndex=\"0\" frameIDFrom=\"8\" frameIDTo=\"15\" animTimeMax=\"0.1\" loop=\"1\"/>" +
				"<AssetSoundDefine ID=\"1\" groupIndex=\"0\" name=\"UIClick\" ext=\"wav\"/>" +
				"</AssetLoader></root>");
			AssetLoaderSettings settings = new AssetLoaderSettings();
			settings.AddLoadGroupIndex(0);
			AssetLoader pLoader = new AssetLoader();

			pLoader.LoadFromXML("../.." + dir + "/TestAssets", "xml", settings);
			pLoader.Update(0.0f);

			Assert.Equal(1024, pLoader.GetTexture(2).GetWidth());
			// A 1024-pixel wide texture cut into regXCount 16 gives regions 1024 / 16 = 64 wide;
			// 255 is the last of the 16 x 16 regions.
			Assert.Equal(64.0f, pLoader.GetTexture(2).GetRegionWidth(255));
			Assert.Null(pLoader.GetTexture(3));
			Assert.Equal(15, pLoader.GetTextureAnim(46).frameIDTo);
			Assert.NotNull(pLoader.GetSound(1));
			AssetStateInfo info = pLoader.GetStateInfo();
			Assert.Equal(new[] { 1, 1, 1, 3 }, new[] { info.textureCount, info.textureAnimCount, info.soundCount, info.totalCount });
		}
	}
}
