using UnityEngine;
using Xunit;

namespace Tests
{
	public class Tk2dTests : EngineTest
	{
		const float Texel = tk2dSpriteDefinition.DefaultTexel;

		[Fact]
		public void ALocalizedSpriteShowsItsNamedSpriteWithItsSizeAndCollider()
		{
			tk2dSpriteCollectionData.Register(new tk2dSpriteCollectionData("Buttons_EN",
				new tk2dSpriteDefinition("Play", 200, 100, Texel), new tk2dSpriteDefinition("Quit", 160, 80, Texel)));
			GameObject button = new GameObject("QuitButton", typeof(BoxCollider));
			button.transform.position = new Vector3(1f, 1f, 0f);
			tk2dSprite sprite = new Localizedtk2dSprite("Menu_Quit", "Buttons_EN", "Quit", "Localization/EN").AddSpriteToObject(button);
			Assert.Equal(1, sprite.spriteId);
			Assert.Equal("Quit", sprite.CurrentSprite.name);
			Assert.Equal(new Vector3(0.5f, 0.25f, 0f), sprite.GetBounds().size);
			Bounds box = button.collider.bounds;
			Assert.Equal(new Vector2(0.75f, 0.875f), new Vector2(box.min.x, box.min.y));
			sprite.scale = new Vector3(2f, 2f, 1f);
			Assert.Equal(1f, button.collider.bounds.size.x, 4);
		}

		[Fact]
		public void TextFormerWrapsATextToItsColliderByTheFontsAdvances()
		{
			GameObject hint = new GameObject("Hint", typeof(BoxCollider));
			((BoxCollider)hint.collider).size = new Vector3(105f * Texel, 1f, 1f);	// the placeholder font: 10 texels a char
			tk2dTextMesh text = hint.AddComponent<tk2dTextMesh>();
			text.text = "Find the old key under the bed";
			TextFormer.CreateTextFromCollider(ref text, hint.collider);
			Assert.Equal("Find the\nold key\nunder the\nbed", text.text);
			Vector2 size = text.GetMeshDimensionsForString(text.text);
			Assert.Equal(90f * Texel, size.x, 5);
			Assert.Equal(-4f * text.font.lineHeight, size.y, 5);
		}
	}
}
