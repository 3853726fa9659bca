using GarnoLio;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace TractorTrails
{
	public class FakeTree : Furniture
	{
		public FakeTree()
		{
		}
		
		public override void Dispose()
		{	
			base.Dispose();
		}
		
		public override WorldObjectType GetWorldObjectType()
		{
			return WorldObjectType.FakeTree;
		}
		
		public override float GetRealWidth()
		{
			return 64.0f;
		}
		
		public override float GetRealHeight()
		{
			return 64.0f;
		}
		
		public override int GetTexture()
		{
			return (int)TextureID.TRUNK;
		}
		
		public override void PlayAnimIdle()
		{
			base.PlayAnimIdle();

			int rdm = OEMaths.IRand()%3;
			switch(rdm)
			{
			case 0:
			default:
				PlayAnim((int)TextureAnimID.TRUNK_GLOW_1);
				break;
			case 1:
				PlayAnim((int)TextureAnimID.TRUNK_GLOW_2);
				break;
			case 2:
				PlayAnim((int)TextureAnimID.TRUNK_GLOW_3);
				break;
			}
		}
	}
}
