/*
 * A 64 by 64 furniture prop drawn from the tile-prop texture. Each idle call picks one of three
 * tree idle animations at random, and it inherits sway, billboarding and drawing from Furniture.
 */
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
			return (int)AssetDefines.Texture.TileProp;
		}
		
		public override void PlayAnimIdle()
		{
			base.PlayAnimIdle();

			// This takes a random integer modulo 3. Any result outside 0 to 2, such as a negative
			// remainder, falls to the default first animation.
			int rdm = OEMaths.IRand()%3;
			switch(rdm)
			{
			case 0:
			default:
				PlayAnim((int)AssetDefines.TextureAnim.Tree_Idle1);
				break;
			case 1:
				PlayAnim((int)AssetDefines.TextureAnim.Tree_Idle2);
				break;
			case 2:
				PlayAnim((int)AssetDefines.TextureAnim.Tree_Idle3);
				break;
			}
		}
	}
}
